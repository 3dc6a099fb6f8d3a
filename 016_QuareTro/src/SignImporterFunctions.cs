/*
 * Parses a text block of heat exchanger designations, one per line, into an array of
 * HeatExchangerInputs in line order. Each line holds a designation before its first ';', then
 * optional positional fields after it. The designation is uppercased and normalized, then cut into
 * three pieces: a base part (materials, geometry with type, rows, tubes per row, finned length,
 * fin pitch), circuit groups ending in 'C', and header connection sizes. The static tables turn
 * material aliases into MaterialType values, turn nominal header sizes into diameters, and give
 * each geometry a tube-header diameter. Any failure stops the whole import and is rethrown as a
 * HeatExchangerParserException carrying the index of the failing line.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ELTERIA.Interop;

namespace QuareTro
{
    /// <summary>
    /// Holds the lookup tables and the single parsing method; every value the parser builds lives
    /// in locals of that method, so no state passes from one call to the next.
    /// </summary>
    public static class SignImporterFunctions
    {
        /// <summary>
        /// Tube-header diameter per geometry, used only when a single-circuit coil with copper
        /// tubes names a 1/2 header size. For example, a p27 coil with a 1/2 inlet gets 9.52 here
        /// instead of the 22 from PIPES_OD_MAP. Three geometries share 15.5, and a geometry missing
        /// from this table makes that case throw InvalidInletsOD or InvalidOutletsOD.
        /// </summary>
        public static readonly Dictionary<GeometryType, double> TUBES_HEADER_MAP = new Dictionary<GeometryType, double>()
        {
            { GeometryType.p27, 9.52 },
            { GeometryType.p12_7, 11.5 },
            { GeometryType.p10, 15.5 },
            { GeometryType.p15_875, 15.5 },
            { GeometryType.p12_5_15, 15.5 },
        };

        /// <summary>
        /// Header outer diameter by nominal size text and header material. Keys must match the
        /// normalized text exactly, with one space between the whole number and the fraction, as in
        /// "1 1/4"; the parser produces this form by expanding ¼ ½ ¾ and collapsing whitespace.
        /// Sizes 6 and 7 exist only for the stainless grades, so ("6", CU) fails the lookup.
        /// </summary>
        public static readonly Dictionary<(string DN, MaterialType MatType), double> PIPES_OD_MAP = new Dictionary<(string DN, MaterialType MatType), double>()
        {
            { ("1/2", MaterialType.CU), 22 },
            { ("3/4", MaterialType.CU), 28 },
            { ("1", MaterialType.CU), 35 },
            { ("1 1/4", MaterialType.CU), 42 },
            { ("1 1/2", MaterialType.CU), 48 },
            { ("2", MaterialType.CU), 60 },
            { ("2 1/2", MaterialType.CU), 76.1 },
            { ("3", MaterialType.CU), 88.9 },
            { ("4", MaterialType.CU), 108 },
            { ("5", MaterialType.CU), 133 },
            { ("1/2", MaterialType.CUNI9010), 20 },
            { ("3/4", MaterialType.CUNI9010), 25 },
            { ("1", MaterialType.CUNI9010), 30 },
            { ("1 1/4", MaterialType.CUNI9010), 38 },
            { ("1 1/2", MaterialType.CUNI9010), 44.5 },
            { ("2", MaterialType.CUNI9010), 57 },
            { ("2 1/2", MaterialType.CUNI9010), 76.1 },
            { ("3", MaterialType.CUNI9010), 88.9 },
            { ("4", MaterialType.CUNI9010), 108 },
            { ("5", MaterialType.CUNI9010), 133 },
            { ("1/2", MaterialType.SS304), 21.3 },
            { ("3/4", MaterialType.SS304), 26.9 },
            { ("1", MaterialType.SS304), 33.7 },
            { ("1 1/4", MaterialType.SS304), 42.4 },
            { ("1 1/2", MaterialType.SS304), 48.3 },
            { ("2", MaterialType.SS304), 60.3 },
            { ("2 1/2", MaterialType.SS304), 76.1 },
            { ("3", MaterialType.SS304), 88.9 },
            { ("4", MaterialType.SS304), 114.3 },
            { ("5", MaterialType.SS304), 139.7 },
            { ("6", MaterialType.SS304), 168.3 },
            { ("7", MaterialType.SS304), 219.1 },
            { ("1/2", MaterialType.SS316), 21.3 },
            { ("3/4", MaterialType.SS316), 26.9 },
            { ("1", MaterialType.SS316), 33.7 },
            { ("1 1/4", MaterialType.SS316), 42.4 },
            { ("1 1/2", MaterialType.SS316), 48.3 },
            { ("2", MaterialType.SS316), 60.3 },
            { ("2 1/2", MaterialType.SS316), 76.1 },
            { ("3", MaterialType.SS316), 88.9 },
            { ("4", MaterialType.SS316), 114.3 },
            { ("5", MaterialType.SS316), 139.7 },
            { ("6", MaterialType.SS316), 168.3 },
            { ("7", MaterialType.SS316), 219.1 },
            { ("1/2", MaterialType.CS), 21.3 },
            { ("3/4", MaterialType.CS), 26.7 },
            { ("1", MaterialType.CS), 33.4 },
            { ("1 1/4", MaterialType.CS), 42.2 },
            { ("1 1/2", MaterialType.CS), 48.3 },
            { ("2", MaterialType.CS), 60.3 },
            { ("2 1/2", MaterialType.CS), 73 },
            { ("3", MaterialType.CS), 88.9 },
            { ("4", MaterialType.CS), 114.3 },
            { ("5", MaterialType.CS), 141.3 },
        };

        /// <summary>
        /// Variant keyed by an integer size and a material, holding a list of diameters per key;
        /// (15, CU) lists three values and every other entry lists one. SS316 and CUNI9010 start at
        /// 20, and CUNI9010 stops at 100.
        /// </summary>
        public static readonly Dictionary<(int DN, MaterialType MatType), IReadOnlyList<double>> DN_OD_MAP = new Dictionary<(int DN, MaterialType MatType), IReadOnlyList<double>>()
        {
            { (15, MaterialType.CU), new double[]{ 22, 18, 15.5} },
            { (20, MaterialType.CU), new double[]{ 28} },
            { (25, MaterialType.CU), new double[]{35} },
            { (32, MaterialType.CU), new double[]{42} },
            { (40, MaterialType.CU), new double[]{48} },
            { (50, MaterialType.CU), new double[]{60} },
            { (65, MaterialType.CU), new double[]{76.1} },
            { (80, MaterialType.CU), new double[]{88.9} },
            { (100, MaterialType.CU), new double[]{108} },
            { (125, MaterialType.CU), new double[]{133} },

            { (15, MaterialType.SS304), new double[]{ 21.3} },
            { (20, MaterialType.SS304), new double[]{26.9} },
            { (25, MaterialType.SS304), new double[]{33.7} },
            { (32, MaterialType.SS304), new double[]{42.4} },
            { (40, MaterialType.SS304), new double[]{48.3} },
            { (50, MaterialType.SS304), new double[]{60.3} },
            { (65, MaterialType.SS304), new double[]{76.1} },
            { (80, MaterialType.SS304), new double[]{88.9} },
            { (100, MaterialType.SS304), new double[]{114.3} },
            { (125, MaterialType.SS304), new double[]{139.7} },

            { (20, MaterialType.SS316), new double[]{26.9} },
            { (25, MaterialType.SS316), new double[]{33.7} },
            { (32, MaterialType.SS316), new double[]{42.4} },
            { (40, MaterialType.SS316), new double[]{48.3} },
            { (50, MaterialType.SS316), new double[]{60.3} },
            { (65, MaterialType.SS316), new double[]{76.1} },
            { (80, MaterialType.SS316), new double[]{88.9} },
            { (100, MaterialType.SS316), new double[]{114.3} },
            { (125, MaterialType.SS316), new double[]{139.7} },

            { (15, MaterialType.CS), new double[]{ 21.3} },
            { (20, MaterialType.CS), new double[]{26.7} },
            { (25, MaterialType.CS), new double[]{33.4} },
            { (32, MaterialType.CS), new double[]{42.2} },
            { (40, MaterialType.CS), new double[]{48.3} },
            { (50, MaterialType.CS), new double[]{60.3} },
            { (65, MaterialType.CS), new double[]{73} },
            { (80, MaterialType.CS), new double[]{88.9} },
            { (100, MaterialType.CS), new double[]{114.3} },
            { (125, MaterialType.CS), new double[]{141.3} },

            { (20, MaterialType.CUNI9010), new double[]{25} },
            { (25, MaterialType.CUNI9010), new double[]{30} },
            { (32, MaterialType.CUNI9010), new double[]{38} },
            { (40, MaterialType.CUNI9010), new double[]{44.5} },
            { (50, MaterialType.CUNI9010), new double[]{57} },
            { (65, MaterialType.CUNI9010), new double[]{76.1} },
            { (80, MaterialType.CUNI9010), new double[]{88.9} },
            { (100, MaterialType.CUNI9010), new double[]{108} },
        };

        /// <summary>
        /// Fin material aliases, tried after Enum.TryParse fails. Keys are uppercase and the
        /// dictionary compares them exactly, which works because the designation is uppercased
        /// before any lookup. Several spellings share one value, e.g. "INOX316" and "SS316L" both
        /// give SS316. Of the three tables, only this one knows the ALMG, ALHI and ALPR alias
        /// groups.
        /// </summary>
        public static readonly Dictionary<string, MaterialType> FINS_MAT_MAP = new Dictionary<string, MaterialType>()
        {
            {"CU", MaterialType.CU },
            {"AL", MaterialType.ALUM },
            {"ALUM", MaterialType.ALUM },
            {"FEZN", MaterialType.GALVANIZED },
            {"GALV", MaterialType.GALVANIZED },
            {"FE", MaterialType.CS },
            {"CS", MaterialType.CS },
            {"CUNI9010", MaterialType.CUNI9010 },
            {"CUNI", MaterialType.CUNI9010 },
            {"TI", MaterialType.TI },
            {"CUSN", MaterialType.CUSN },
            {"SS304", MaterialType.SS304 },
            {"SS304L", MaterialType.SS304 },
            {"INOX304", MaterialType.SS304 },
            {"SS316", MaterialType.SS316 },
            {"SS316L", MaterialType.SS316 },
            {"INOX316", MaterialType.SS316 },
            {"ALMG", MaterialType.ALMG },
            {"ALMG2.5", MaterialType.ALMG },
            {"ALMG2,5", MaterialType.ALMG },
            {"ALHI", MaterialType.ALHI },
            {"ALBLUEFIN", MaterialType.ALHI },
            {"ALPRGREY", MaterialType.ALPR },
            {"ALPR", MaterialType.ALPR },
        };

        /// <summary>
        /// Tube material aliases: the fin table without the ALMG, ALHI and ALPR groups. A tube
        /// string such as "ALBLUEFIN" therefore resolves only if it is itself a MaterialType name.
        /// </summary>
        public static readonly Dictionary<string, MaterialType> TUBES_MAT_MAP = new Dictionary<string, MaterialType>()
        {
            {"CU", MaterialType.CU },
            {"AL", MaterialType.ALUM },
            {"ALUM", MaterialType.ALUM },
            {"FEZN", MaterialType.GALVANIZED },
            {"GALV", MaterialType.GALVANIZED },
            {"FE", MaterialType.CS },
            {"CS", MaterialType.CS },
            {"CUNI9010", MaterialType.CUNI9010 },
            {"CUNI", MaterialType.CUNI9010 },
            {"TI", MaterialType.TI },
            {"CUSN", MaterialType.CUSN },
            {"SS304", MaterialType.SS304 },
            {"SS304L", MaterialType.SS304 },
            {"INOX304", MaterialType.SS304 },
            {"SS316", MaterialType.SS316 },
            {"SS316L", MaterialType.SS316 },
            {"INOX316", MaterialType.SS316 },
        };

        /// <summary>
        /// Frame material aliases. Unlike the fin and tube tables, "AL" and "ALUM" lead to ALMG
        /// here. There is no "ALMG2,5" spelling, so the comma form resolves only as a fin material.
        /// </summary>
        public static readonly Dictionary<string, MaterialType> FRAMES_MAT_MAP = new Dictionary<string, MaterialType>()
        {
             {"CU", MaterialType.CU },
             {"AL", MaterialType.ALMG },
             {"ALUM", MaterialType.ALMG },
             {"ALMG", MaterialType.ALMG },
             {"ALMG2.5", MaterialType.ALMG },
             {"FEZN", MaterialType.GALVANIZED },
             {"GALV", MaterialType.GALVANIZED },
             {"FE", MaterialType.CS },
             {"CS", MaterialType.CS },
             {"CUNI9010", MaterialType.CUNI9010 },
             {"CUNI", MaterialType.CUNI9010 },
             {"TI", MaterialType.TI },
             {"CUSN", MaterialType.CUSN },
             {"SS304", MaterialType.SS304 },
             {"SS304L", MaterialType.SS304 },
             {"INOX304", MaterialType.SS304 },
             {"SS316", MaterialType.SS316 },
             {"SS316L", MaterialType.SS316 },
             {"INOX316", MaterialType.SS316 },
        };

        /// <summary>
        /// Converts each non-blank line into a HeatExchangerInputs, or throws for the whole input.
        /// Blank lines are dropped before counting, so the returned array and the reported index
        /// follow non-blank lines only: with "A\n\nB" the second designation is index 1. Every
        /// failure inside the loop becomes a HeatExchangerParserException carrying that index,
        /// whether it is a HeatExchangerException from a check or an exception from indexing or
        /// parsing, and no partial result is returned.
        /// </summary>
        public static HeatExchangerInputs[] ImportHeatExchangersFromCalc98String(string heParamsString)
        {
            HeatExchangerInputs heatExchangerInputs;
            string signPart;
            int extraParamsOffset;
            // Separates the designation (field 0) from the optional positional fields, so the
            // designation itself cannot contain a ';'.
            char[] extraParamsSplitChars = new char[] { ';' };
            // Finds where the pitch number in the geometry token ends and the type letters begin.
            char[] digitChars = new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };
            // Used twice: to trim the ends of the designation and to split the base sign into
            // tokens, so '-', '_', '/' and the other characters here all act as token separators
            // in the base part.
            char[] stringTrimChars = new char[] { ' ', '-', '_', '|', '\\', '/', '+', '*', ':', ';', '\t' };
            // Only space and hyphen separate circuit groups and trim the header text, so the '/'
            // in sizes like "1/2" survives.
            char[] extensionTrimChars = new char[] { ' ', '-' };
            // Splits a circuit part such as "2X4" into multiplier and holes; the text is already
            // uppercase by then.
            char[] circuitSplitChars = new char[] { 'X' };
            // Header sizes end with "MM" or an inch mark, so splitting on both leaves one chunk
            // per connection.
            string[] MMSplitChars = new string[] { "MM", "\"" };
            // Reset for each line. It is set only when all three materials read FEZN, and later
            // selects the galvanized coating.
            bool isSpecialFEZN = false;

            // A null argument fails here, before the try, so it is not wrapped in a
            // HeatExchangerParserException. Both CRLF and LF line endings are accepted.
            string[] lines = heParamsString.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            HeatExchangerInputs[] heatExchangers = new HeatExchangerInputs[lines.Length];
            // Declared outside the loop and the try so the catch can report which line failed.
            int i = 0;

            try
            {
                for (; i < heatExchangers.Length; i++)
                {
                    // A fresh instance for each line, so values from one line never carry into the
                    // next.
                    heatExchangerInputs = new HeatExchangerInputs();
                    isSpecialFEZN = false;

                    // Field 0 is the designation. The fields are not trimmed, so later checks
                    // compare them as written.
                    var lineParts = lines[i].Split(extraParamsSplitChars);
                    // Only the designation is uppercased; the reference and notes fields keep
                    // their case.
                    signPart = lineParts[0].Trim(stringTrimChars).ToUpperInvariant();

                    StringBuilder signPartSB = new StringBuilder(signPart);
                    // Matched on the text before the replacements below. It is then used to drop
                    // the space between the bare-tube 'L' and the first type letter, so "P27L RE"
                    // becomes "P27LRE" and geometry and type stay one token when the base sign is
                    // split on spaces.
                    Match pgMatch = Regex.Match(signPart, @"P\d+L\s+[A-Z]");
                    // Fraction glyphs become spaced fractions, so "1½" reads "1 1/2", the form
                    // PIPES_OD_MAP uses.
                    signPartSB.Replace("¼", " 1/4")
                      .Replace("½", " 1/2")
                      .Replace("¾", " 3/4");
                    // Removes the hyphen from the four split-type codes, because '-' is a token
                    // separator and would cut the type in two. The joined forms are matched by the
                    // type switch further down.
                    signPartSB.Replace("REH-S", "REHS")
                      .Replace("REH-E", "REHE")
                      .Replace("RES-S", "RESS")
                      .Replace("RES-E", "RESE");

                    if (pgMatch.Success)
                        signPartSB.Replace(pgMatch.Value, pgMatch.Value.Replace(" ", ""));
                    signPart = signPartSB.ToString();

                    // The base sign runs through the last 'A' of the designation. The first
                    // argument of Max never exceeds the second when a "PA" exists, because the 'A'
                    // of the last "PA" is itself an 'A'. With "... 1000A 2,5PA 4X4C ..." the base
                    // therefore ends at "PA", and the circuits and headers follow it.
                    var baseSign = signPart.Substring(0, Math.Max(signPart.LastIndexOf("PA") + 2, signPart.LastIndexOf("A") + 1)).Trim(stringTrimChars);
                    // Empty entries are dropped, so doubled separators such as " - " between
                    // tokens do not add tokens.
                    var baseParts = baseSign.Split(stringTrimChars, StringSplitOptions.RemoveEmptyEntries);
                    // A coil counts as bare-tube when the base has six tokens, or when the third
                    // token looks like a geometry ending in 'L'; the count test runs first. With
                    // fewer than three tokens the index throws, and the catch reports it for this
                    // line.
                    var isBareTube = baseParts.Length == 6 || (baseParts[2].StartsWith("P") && baseParts[2].EndsWith("L"));
                    // Bare-tube signs have no fin material token, so every later position shifts
                    // left by one. Finned signs expect tubes, fins, frame, geometry, rows, tubes
                    // per row, length and fin pitch.
                    extraParamsOffset = isBareTube ? 0 : 1;
                    // Allows at most seven tokens for bare tubes and eight for finned coils. Too
                    // few tokens surface later as index errors inside the try.
                    if (baseParts.Length > (7 + extraParamsOffset))
                        throw new HeatExchangerException("InvalidSign");

                    string tubesMatStr = baseParts[0];
                    string finsMatStr = isBareTube ? "" : baseParts[1];
                    // The frame material is position 1 for bare tubes and position 2 for finned
                    // coils.
                    string framesMatStr = baseParts[1 + extraParamsOffset];

                    //Handling a special case regarding specific heat exchangers that have "FEZN" as materials for tubes, fins and frames (i.e FEZN FEZN FEZN).

                    if (tubesMatStr == "FEZN")
                    {
                        if (isBareTube || finsMatStr == "FEZN")
                        {
                            if (framesMatStr == "FEZN")
                            {
                                // All three materials become plain FE, and the galvanizing moves
                                // to the coating set near the end. A mix such as FEZN tubes with
                                // CU fins keeps FEZN, which the maps turn into GALVANIZED.
                                tubesMatStr = "FE";
                                finsMatStr = isBareTube ? "" : "FE";
                                framesMatStr = "FE";
                                isSpecialFEZN = true;
                            }
                        }
                    }
                    var geometryStr = baseParts[2 + extraParamsOffset].Replace("P40AI", "P40").Replace("P40FE", "P40"); // Handles wrongly designed shortcuts p40a
                    // Cuts after the last digit, so "P27LRE" gives "P27" as the geometry and "LRE"
                    // as the type part. A token without digits gives an empty geometry, which
                    // fails the enum parse with InvalidGeometry.
                    var geometrySuffix = geometryStr.Substring(0, geometryStr.LastIndexOfAny(digitChars) + 1);
                    var heatExchTypeStr = geometryStr.Substring(geometrySuffix.Length);
                    // The leading 'L' must agree with the bare-tube decision: finned coils must
                    // not have it and bare tubes must.
                    if (!isBareTube && heatExchTypeStr.StartsWith("L")
                        || isBareTube && !heatExchTypeStr.StartsWith("L"))
                    {
                        throw new HeatExchangerException("InconsistentSignForBareTubes");
                    }

                    // TrimStart removes every leading 'L', leaving "RE" from "LRE".
                    heatExchTypeStr = heatExchTypeStr.TrimStart('L');
                    // Rows and tubes per row each drop their one-letter suffix, e.g. "4R" gives
                    // "4". A one-character token leaves an empty string, which fails int.TryParse.
                    var rowsStr = baseParts[3 + extraParamsOffset].Substring(0, baseParts[3 + extraParamsOffset].Length - 1);
                    var tubesPerRowStr = baseParts[4 + extraParamsOffset].Substring(0, baseParts[4 + extraParamsOffset].Length - 1);
                    // The comma becomes a decimal point before the suffix is cut. The replace
                    // keeps the string length, so cutting with the original token length is still
                    // correct: "1000,5A" gives "1000.5".
                    var finnedLengthStr = baseParts[5 + extraParamsOffset].Replace(',', '.').Substring(0, baseParts[5 + extraParamsOffset].Length - 1);
                    // Fin pitch loses its "PA" suffix, e.g. "2,5PA" gives "2.5"; bare tubes have
                    // no pitch token and get an empty string.
                    var finsPitchStr = isBareTube ? "" : baseParts[6 + extraParamsOffset].Replace(',', '.').Replace("PA", "");
                    signPart = signPart.Remove(0, baseSign.Length).Trim(stringTrimChars);

                    // Circuit groups end at the last 'C' of the remainder. The IN, OUT and MM
                    // markers after it contain no 'C', so this split holds as long as the header
                    // sizes carry none.
                    var circuitComponentsEndIndex = signPart.LastIndexOf('C');
                    if (circuitComponentsEndIndex <= -1)
                        throw new HeatExchangerException("InvalidCircuitsCount");

                    // Removes every 'C' and splits on space and hyphen, so "2X4C 1X3C" yields
                    // "2X4" and "1X3", and "6C" yields "6".
                    var circuitComponentsStr = signPart.Substring(0, circuitComponentsEndIndex + 1);
                    var circuitComponents = circuitComponentsStr.Replace("C", "").Split(extensionTrimChars, StringSplitOptions.RemoveEmptyEntries);
                    signPart = signPart.Remove(0, circuitComponentsStr.Length).TrimStart(extensionTrimChars);

                    // With more than one group, every group must carry an explicit multiplier.
                    // "2X4C 1X3C" passes, while "4C 3C" or "2X4C 3C" throws InvalidCircuitsCount.
                    // A single group such as "6C" needs no 'X'.
                    if (circuitComponentsStr.Contains(" "))
                    {
                        if (!circuitComponentsStr.ToLower().Contains("x"))
                            throw new HeatExchangerException("InvalidCircuitsCount");

                        bool hasMissingMx = circuitComponents.Any(c => !c.ToLower().Contains("x"));
                        if (hasMissingMx)
                            throw new HeatExchangerException("InvalidCircuitsCount");
                    }

                    // IN and OUT become spaces so the two sizes separate. "OUT" does not contain
                    // "IN", so the order of the two replacements has no effect.
                    var headersDimsStr = signPart.Replace("IN", " ").Replace("OUT", " ").Replace(',', '.').ToString();
                    // One flag covers the whole header text. Any "MM" makes both ends numeric
                    // diameters read directly; otherwise both ends are nominal sizes looked up in
                    // the tables.
                    var isInlet_or_Outlet_StringDN = !headersDimsStr.Contains("MM");
                    // A "(X2)" marker anywhere sets two connections for the inlet and for the
                    // outlet. The marker is removed before splitting.
                    var hasInletOutlet2Conncs = headersDimsStr.Contains("(X2)");

                    // For example, '1/2" IN 1 1/2" OUT' splits into "1/2" and "  1 1/2", plus a
                    // blank chunk that the filter drops. "22MM IN 28MM OUT" gives "22" and "
                    // 28".
                    var headersDimsParts = headersDimsStr.Replace("(X2)", "")
                                                        .Split(MMSplitChars, StringSplitOptions.RemoveEmptyEntries)
                                                        .Where(v => !string.IsNullOrWhiteSpace(v)).ToArray();

                    // The reference is field 1 as written, neither trimmed nor uppercased.
                    heatExchangerInputs.Reference = lineParts.Length > 1 ? lineParts[1] : "";
                    // These defaults may be overridden by the optional fields: a batch of one, and
                    // automatic frame depth and thickness.
                    heatExchangerInputs.BatchCount = 1;
                    heatExchangerInputs.HasBareTubes = isBareTube;
                    heatExchangerInputs.IsFrameAutoDepth = true;
                    heatExchangerInputs.IsFrameAutoThickness = true;
                    heatExchangerInputs.IsManualHeadersSelection = true;

                    // Enum names match case-insensitively, so "P27" gives p27.
                    if (Enum.TryParse(geometrySuffix, true, out GeometryType geomType))
                        heatExchangerInputs.GeometryType = geomType;
                    else
                        throw new HeatExchangerException("InvalidGeometry");


                    // A type that parses as a HeatExchangerCode name is used directly. Any other
                    // type falls to the switch, which handles the four joined codes made earlier:
                    // it sets type RE and derives purpose and circuitation from the letters. The
                    // switch rejects everything else.
                    if (Enum.TryParse(heatExchTypeStr, true, out HeatExchangerCode heatExchType))
                        heatExchangerInputs.HeatExchangerType = heatExchType;
                    else
                    {
                        switch (heatExchTypeStr)
                        {
                            case "REHS":
                                heatExchangerInputs.HeatExchangerType = HeatExchangerCode.RE;
                                heatExchangerInputs.OperationalPurpose = OperationalPurpose.Supply;
                                heatExchangerInputs.NeedsHighEffCircuitation = true;
                                break;

                            case "REHE":
                                heatExchangerInputs.HeatExchangerType = HeatExchangerCode.RE;
                                heatExchangerInputs.OperationalPurpose = OperationalPurpose.Exhaust;
                                heatExchangerInputs.NeedsHighEffCircuitation = true;
                                break;

                            case "RESS":
                                heatExchangerInputs.HeatExchangerType = HeatExchangerCode.RE;
                                heatExchangerInputs.OperationalPurpose = OperationalPurpose.Supply;
                                heatExchangerInputs.NeedsHighEffCircuitation = false;
                                break;

                            case "RESE":
                                heatExchangerInputs.HeatExchangerType = HeatExchangerCode.RE;
                                heatExchangerInputs.OperationalPurpose = OperationalPurpose.Exhaust;
                                heatExchangerInputs.NeedsHighEffCircuitation = false;
                                break;

                            default:
                                throw new HeatExchangerException("InvalidHeatExchangerType");
                        }
                    }

                    //Fins Material
                    MaterialType finsMatType = default(MaterialType);
                    // Bare tubes skip both lookups and store default(MaterialType). Enum names win
                    // over aliases: when Enum.TryParse fails it resets the out value, and the map
                    // lookup then fills it.
                    if (isBareTube || Enum.TryParse(finsMatStr, true, out finsMatType)
                        || FINS_MAT_MAP.TryGetValue(finsMatStr, out finsMatType))
                        heatExchangerInputs.FinsMaterialType = finsMatType;
                    else
                        throw new HeatExchangerException("InvalidFinsMaterial");

                    //Tubes Material
                    if (Enum.TryParse(tubesMatStr, true, out MaterialType tubesMatType)
                        || TUBES_MAT_MAP.TryGetValue(tubesMatStr, out tubesMatType))
                        heatExchangerInputs.TubesMaterialType = tubesMatType;
                    else
                        throw new HeatExchangerException("InvalidTubesMaterial");

                    //Frame Material
                    // The aliases the frames map sends to ALMG win over the enum names, so "ALUM"
                    // gives ALMG; other names are tried as enum names first, then through the map.
                    if ((FRAMES_MAT_MAP.TryGetValue(framesMatStr, out MaterialType frames_headersMatType) && frames_headersMatType == MaterialType.ALMG)
                        || Enum.TryParse(framesMatStr, true, out frames_headersMatType)
                        || FRAMES_MAT_MAP.TryGetValue(framesMatStr, out frames_headersMatType))
                        heatExchangerInputs.FrameMaterialType = frames_headersMatType;
                    else
                        throw new HeatExchangerException("InvalidFrameMaterial");

                    // Headers follow the tube material, except that CUSN tubes get CU headers.
                    // This headers material, not the tube material, keys the pipe table below.
                    heatExchangerInputs.HeadersMaterialType = heatExchangerInputs.TubesMaterialType == MaterialType.CUSN ? MaterialType.CU : heatExchangerInputs.TubesMaterialType;
                    // ALPR fins on p15_875 geometry are stored as ALDuraPlusFresh; on any other
                    // geometry ALPR stays.
                    heatExchangerInputs.FinsMaterialType = heatExchangerInputs.FinsMaterialType == MaterialType.ALPR && heatExchangerInputs.GeometryType == GeometryType.p15_875 ? MaterialType.ALDuraPlusFresh : heatExchangerInputs.FinsMaterialType;

                    // Receives the fin pitch despite its name. It stays 0 for bare tubes, so their
                    // FinsPitch is 0.
                    double rowsPitch = 0;

                    if (int.TryParse(rowsStr, out int rows))
                        heatExchangerInputs.RowsCount = rows;
                    else
                        throw new HeatExchangerException("InvalidRowsCount");

                    // Finned height is tubes per row times a factor that depends on the geometry:
                    // p27 with 10 tubes gives 250, and p12_5_15 with 10 gives 600. A geometry not
                    // listed gets 0 without an error.
                    if (int.TryParse(tubesPerRowStr, out int tubesCountPerRow))
                    {
                        switch (heatExchangerInputs.GeometryType)
                        {
                            case GeometryType.p10: heatExchangerInputs.FinnedHeight = 40 * tubesCountPerRow; break;
                            case GeometryType.p12_5_15: heatExchangerInputs.FinnedHeight = 60 * tubesCountPerRow; break;
                            case GeometryType.p12_7: heatExchangerInputs.FinnedHeight = 30 * tubesCountPerRow; break;
                            case GeometryType.p15_875: heatExchangerInputs.FinnedHeight = 45 * tubesCountPerRow; break;
                            case GeometryType.p27: heatExchangerInputs.FinnedHeight = 25 * tubesCountPerRow; break;

                            default: heatExchangerInputs.FinnedHeight = 0; break;
                        }
                    }
                    else
                        throw new HeatExchangerException("InvalidTubesPerRowCount");

                    // Invariant culture, with the comma already turned into a point, so "1000.5"
                    // parses the same whatever the machine culture is.
                    if (double.TryParse(finnedLengthStr, NumberStyles.Any, CultureInfo.InvariantCulture, out double finnedLength))
                        heatExchangerInputs.FinnedLength = finnedLength;
                    else
                        throw new HeatExchangerException("InvalidFinnedLength");

                    // Bare tubes skip the parse and keep 0.
                    if (isBareTube || double.TryParse(finsPitchStr, NumberStyles.Any, CultureInfo.InvariantCulture, out rowsPitch))
                        heatExchangerInputs.FinsPitch = rowsPitch;
                    else
                        throw new HeatExchangerException("InvalidFinsPitch");

                    // Circuits are summed over all groups and their comma-separated parts, and
                    // added onto the value CircuitsCount holds in the new instance.
                    foreach (var circuitComponent in circuitComponents)
                    {
                        var convsPartStrs = circuitComponent.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                        //We accept only mx, and circuitsCountIn_mx values.
                        foreach (var convsPart in convsPartStrs)
                        {
                            // A part is either "m" (one piece, multiplier 1) or "nXm". "2X4" adds
                            // 8, so "2X4C 1X3C" totals 11. An empty side is dropped, so "X4"
                            // counts as 1 times 4, and a part like "2X3X4" throws.
                            var components = convsPart.Split(circuitSplitChars, StringSplitOptions.RemoveEmptyEntries);
                            if (components.Length == 0 || components.Length > 2)
                                throw new HeatExchangerException("InvalidCircuitsCount");

                            if (!int.TryParse(components.Length == 1 ? "1" : components[0], out int circuitsCountIn_mx))
                                throw new HeatExchangerException("InvalidGasCircuitsCount");

                            if (!int.TryParse(components.Length == 1 ? components[0] : components[1], out int distribHoles_m))
                                throw new HeatExchangerException("InvalidDistribHolesCount");

                            heatExchangerInputs.CircuitsCount += circuitsCountIn_mx * distribHoles_m;
                        }
                    }

                    // Only a coil with exactly one circuit and copper tubes uses the tube-header
                    // table, and only for a size of "1/2".
                    var useInletOD = heatExchangerInputs.CircuitsCount == 1 && heatExchangerInputs.TubesMaterialType == MaterialType.CU;

                    // CU and EU types have no inlet header, so their only size chunk is the
                    // outlet. For other types the first chunk is the inlet and the last chunk is
                    // the outlet, so with a single chunk both ends read the same size. With no
                    // chunk at all, reading the inlet throws on the index.
                    var hasInlet = heatExchangerInputs.HeatExchangerType != HeatExchangerCode.CU && heatExchangerInputs.HeatExchangerType != HeatExchangerCode.EU;
                    var hasOutlet = headersDimsParts.Length > 0;

                    var inletDimStr = hasInlet ? headersDimsParts[0].Trim() : "";
                    var outletDimStr = hasOutlet ? headersDimsParts[headersDimsParts.Length - 1].Trim() : "";

                    // A size like "2X1 1/2" gives count 2 and size "1 1/2". Without an 'X', the
                    // count is 1 when that end exists and 0 when it does not.
                    string finnedInletsCountStr = inletDimStr.Contains("X") ? inletDimStr.Split('X')[0] : (hasInlet ? "1" : "0");
                    string finnedOutletsCountStr = outletDimStr.Contains("X") ? outletDimStr.Split('X')[0] : (hasOutlet ? "1" : "0");


                    string inletDN = inletDimStr.Contains("X") ? inletDimStr.Split('X')[1] : inletDimStr;
                    string outletDN = outletDimStr.Contains("X") ? outletDimStr.Split('X')[1] : outletDimStr;

                    // Collapses runs of whitespace to one space, so "1   1/2" matches the "1 1/2"
                    // key.
                    inletDN = string.Join(" ", inletDN.Split(null as char[], StringSplitOptions.RemoveEmptyEntries));
                    outletDN = string.Join(" ", outletDN.Split(null as char[], StringSplitOptions.RemoveEmptyEntries));

                    if (int.TryParse(finnedInletsCountStr, out int inletsCount))
                        heatExchangerInputs.InletsCount = inletsCount;
                    else
                        throw new HeatExchangerException("InvalidInletsCount");

                    if (int.TryParse(finnedOutletsCountStr, out int outletsCount))
                        heatExchangerInputs.OutletsCount = outletsCount;
                    else
                        throw new HeatExchangerException("InvalidOutletsCount");

                    // The inlet diameter comes one of three ways. It comes from TUBES_HEADER_MAP
                    // for a single-circuit copper coil with size "1/2", or from PIPES_OD_MAP by
                    // size and headers material, or it is parsed directly when the header text
                    // used MM. For example, ("1 1/2", SS304) gives 48.3, while size "6" with CU
                    // headers throws InvalidInletsOD.
                    if (hasInlet)
                    {
                        if (isInlet_or_Outlet_StringDN)
                        {
                            if (useInletOD && inletDN == "1/2")
                            {
                                if (TUBES_HEADER_MAP.TryGetValue(heatExchangerInputs.GeometryType, out double inletOD))
                                    heatExchangerInputs.InletsOD = inletOD;
                                else
                                    throw new HeatExchangerException("InvalidInletsOD");
                            }
                            else
                            {
                                if (PIPES_OD_MAP.TryGetValue((inletDN, heatExchangerInputs.HeadersMaterialType), out double inletOD))
                                    heatExchangerInputs.InletsOD = inletOD;
                                else
                                    throw new HeatExchangerException("InvalidInletsOD");
                            }
                        }
                        else
                        {
                            if (double.TryParse(inletDN.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out double inletOD))
                                heatExchangerInputs.InletsOD = inletOD;
                            else
                                throw new HeatExchangerException("InvalidInletsOD");
                        }

                        // Set only when an inlet exists.
                        heatExchangerInputs.InletsConnectionsCount = hasInletOutlet2Conncs ? 2 : 1;
                    }

                    // The outlet diameter follows the same three paths as the inlet, using the
                    // same flags.
                    if (hasOutlet)
                    {
                        if (isInlet_or_Outlet_StringDN)
                        {
                            if (useInletOD && outletDN == "1/2")
                            {
                                if (TUBES_HEADER_MAP.TryGetValue(heatExchangerInputs.GeometryType, out double outletOD))
                                    heatExchangerInputs.OutletsOD = outletOD;
                                else
                                    throw new HeatExchangerException("InvalidOutletsOD");
                            }
                            else
                            {
                                if (PIPES_OD_MAP.TryGetValue((outletDN, heatExchangerInputs.HeadersMaterialType), out double outletOD))
                                    heatExchangerInputs.OutletsOD = outletOD;
                                else
                                    throw new HeatExchangerException("InvalidOutletsOD");
                            }
                        }
                        else
                        {
                            if (double.TryParse(outletDN.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out double outletOD))
                                heatExchangerInputs.OutletsOD = outletOD;
                            else
                                throw new HeatExchangerException("InvalidOutletsOD");
                        }
                    }

                    // For CU and EU types the gas circuits equal the outlet count; other types
                    // store 0.
                    heatExchangerInputs.GasCircuitsCount = heatExchangerInputs.HeatExchangerType == HeatExchangerCode.CU || heatExchangerInputs.HeatExchangerType == HeatExchangerCode.EU ? heatExchangerInputs.OutletsCount : 0;
                    // Set even when there is no outlet chunk.
                    heatExchangerInputs.OutletsConnectionsCount = hasInletOutlet2Conncs ? 2 : 1;

                    // Galvanized only for the all-FEZN case rewritten above. In other cases FEZN
                    // stays a material and maps to GALVANIZED.
                    heatExchangerInputs.MetallicCoatingType = isSpecialFEZN ? CoatingType.GALVANIZED : CoatingType.NONE;

                    // NumberStyles.Any allows leading and trailing white space, so a field like "
                    // 0.4" still parses even though the fields are not trimmed.
                    if (lineParts.Length > 2 && lineParts[2] != "")
                    {
                        // Optional fields after ';' are positional: 2 tubes, 3 fins, 4 frame
                        // thickness, 5 frame depth, 6 position, 7 and 8 cover plates, 9 notes, 11
                        // batch size; an empty field keeps the default.
                        if (double.TryParse(lineParts[2], NumberStyles.Any, CultureInfo.InvariantCulture, out double tubesThickness))
                            heatExchangerInputs.TubesThickness = tubesThickness;
                        else
                            throw new HeatExchangerException("InvalidTubesThickness");
                    }

                    if (lineParts.Length > 3 && lineParts[3] != "")
                    {
                        if (double.TryParse(lineParts[3], NumberStyles.Any, CultureInfo.InvariantCulture, out double finsThickness))
                            heatExchangerInputs.FinsThickness = finsThickness;
                        else
                            throw new HeatExchangerException("InvalidFinsThickness");
                    }

                    if (lineParts.Length > 4 && lineParts[4] != "")
                    {
                        // A given frame thickness turns off automatic thickness; a given frame
                        // depth below does the same for depth.
                        if (double.TryParse(lineParts[4], NumberStyles.Any, CultureInfo.InvariantCulture, out double frameThickness))
                            heatExchangerInputs.FrameThickness = frameThickness;
                        else
                            throw new HeatExchangerException("InvalidFrameThickess");

                        heatExchangerInputs.IsFrameAutoThickness = false;
                    }

                    if (lineParts.Length > 5 && lineParts[5] != "")
                    {
                        if (double.TryParse(lineParts[5], NumberStyles.Any, CultureInfo.InvariantCulture, out double frameDepth))
                            heatExchangerInputs.FrameDepth = frameDepth;
                        else
                            throw new HeatExchangerException("InvalidFrameDepth");

                        heatExchangerInputs.IsFrameAutoDepth = false;
                    }

                    if (lineParts.Length > 6 && lineParts[6] != "")
                    {
                        WorkingPositionType workingPositionType;
                        bool isCounterFlow = false,
                             isSupply = false;

                        switch (lineParts[6])
                        {
                            case "V1":
                                workingPositionType = WorkingPositionType.W;
                                isCounterFlow = true;
                                isSupply = false;
                                break;
                            case "V2":
                                workingPositionType = WorkingPositionType.WT;
                                isCounterFlow = true;
                                isSupply = false;
                                break;
                            case "V3":
                                workingPositionType = WorkingPositionType.W;
                                isCounterFlow = false;
                                isSupply = false;
                                break;
                            case "V4":
                                workingPositionType = WorkingPositionType.WT;
                                isCounterFlow = false;
                                isSupply = false;
                                break;
                            case "I1":
                                workingPositionType = WorkingPositionType.Q;
                                isCounterFlow = true;
                                isSupply = true;
                                break;
                            case "I2":
                                workingPositionType = WorkingPositionType.QT;
                                isCounterFlow = true;
                                isSupply = true;
                                break;
                            case "I3":
                                workingPositionType = WorkingPositionType.Q;
                                isCounterFlow = false;
                                isSupply = true;
                                break;
                            case "I4":
                                workingPositionType = WorkingPositionType.QT;
                                isCounterFlow = false;
                                isSupply = true;
                                break;
                            case "H1":
                                workingPositionType = WorkingPositionType.L;
                                isCounterFlow = true;
                                isSupply = true;
                                break;
                            case "H2":
                                workingPositionType = WorkingPositionType.LT;
                                isCounterFlow = true;
                                isSupply = true;
                                break;
                            case "H3":
                                workingPositionType = WorkingPositionType.L;
                                isCounterFlow = false;
                                isSupply = true;
                                break;
                            case "H4":
                                workingPositionType = WorkingPositionType.LT;
                                isCounterFlow = false;
                                isSupply = true;
                                break;
                            default:
                                workingPositionType = WorkingPositionType.UNKNOWN;
                                break;
                        }
                        heatExchangerInputs.WorkingPositionType = workingPositionType;
                        heatExchangerInputs.IsCounterFlow = isCounterFlow;
                        // The inlet is at the top for supply positions, and for CU, MC, EU and RM
                        // types whatever the position.
                        heatExchangerInputs.IsTopInlet = isSupply
                            || heatExchangerInputs.HeatExchangerType == HeatExchangerCode.CU
                            || heatExchangerInputs.HeatExchangerType == HeatExchangerCode.MC
                            || heatExchangerInputs.HeatExchangerType == HeatExchangerCode.EU
                            || heatExchangerInputs.HeatExchangerType == HeatExchangerCode.RM;

                        // Orientation is set only when a position field is present: vertical for
                        // RM, horizontal otherwise.
                        heatExchangerInputs.HeadersOrientation = heatExchangerInputs.HeatExchangerType == HeatExchangerCode.RM ?
                                                                                    WpHeadersOrientation.VERTICAL : WpHeadersOrientation.HORIZONTAL;
                    }

                    if (lineParts.Length > 7 && lineParts[7] != "")
                    {
                        // Any non-empty text in field 7 or field 8 turns that cover plate on; the
                        // text itself is not read.
                        heatExchangerInputs.HasInletSideCoverPlate = true;
                    }

                    if (lineParts.Length > 8 && lineParts[8] != "")
                    {
                        heatExchangerInputs.HasOutletSideCoverPlate = true;
                    }

                    if (lineParts.Length > 9 && lineParts[9] != "")
                    {
                        // Stored as written.
                        heatExchangerInputs.Notes = lineParts[9];
                    }

                    if (lineParts.Length > 11 && lineParts[11] != "")
                    {
                        // Replaces the default batch of one. int.TryParse accepts 0 and negative
                        // numbers, and they are stored as given.
                        if (int.TryParse(lineParts[11], out int batchCount))
                            heatExchangerInputs.BatchCount = batchCount;
                        else
                            throw new HeatExchangerException("InvalidBatchCount");
                    }

                    // Stored only after every check has passed, so no slot holds a partly parsed
                    // coil.
                    heatExchangers[i] = heatExchangerInputs;
                }
            }
            catch (Exception ex)
            {
                // Wraps the failure with its message and the index of the failing non-blank line,
                // keeping the original as the inner exception. Lines parsed before it are
                // discarded.
                throw new HeatExchangerParserException(ex.Message, i, ex);
            }
            // Reached only when every line parsed, so each slot is filled.
            return heatExchangers;
        }
    }
}
