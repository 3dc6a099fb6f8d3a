/*
 * Static helpers for parsing, converting, rounding, encoding, air-value derivation, interpolation
 * and worksheet parameter loading, built mostly on the Visual Basic runtime conversion and
 * comparison routines. The methods do not depend on each other, with two exceptions: InterPol
 * rounds its result through RMe, and GetParam looks up keys in the dictionary that ReadParameter
 * returns. Nothing is stored between calls; the only shared members are the two public static
 * values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
namespace braretia.Eng.Renrorix
{
    class Helper
    {

        public const string pVERSION = "01.00.000";
        /// <summary>
        /// The readonly modifier fixes only the array reference, so callers can still overwrite
        /// individual entries of this shared array.
        /// </summary>
        public readonly static int[] FRQ = new int[] { 63, 125, 250, 500, 1000, 2000, 4000, 8000 } ;
        /// <summary>
        /// Splits sData on the first character of sSplit and returns a double[] for type code "D",
        /// an int[] for "I", or the raw string[] otherwise. The type code is compared
        /// case-sensitively, so "d" falls through to the string case. Example: ("1;2.5;x", "I",
        /// ";") gives {1, 2, 0}.
        /// </summary>
        public static object Str2Arr(string sData, string sType, string sSplit)
        {
            object Result;
            string[] oSplit;
            oSplit = sData.Split(new char[] { Conversions.ToChar(sSplit) });
            if (Operators.CompareString(sType, "D", false) == 0)
            {
                double[] dResult;
                int i;
                int loopTo;
                dResult = new double[oSplit.Length];
                loopTo = oSplit.Length - 1;
                for (i = 0; i <= loopTo; i++)
                    dResult[i] = Conversion.Val(oSplit[i]);
                Result = dResult;
            }
            else if (Operators.CompareString(sType, "I", false) == 0)
            {
                int[] iResult;
                int i;
                int loopTo1;
                iResult = new int[oSplit.Length];
                loopTo1 = oSplit.Length - 1;
                for (i = 0; i <= loopTo1; i++)
                    iResult[i] = (int)Math.Round(Conversion.Val(oSplit[i]));
                Result = iResult;
            }
            else
                Result = oSplit;
            return Result;
        }
        /// <summary>
        /// Compares with late-bound VB semantics, so the arguments can be numbers or strings. On a
        /// tie the first argument is returned; IIf evaluates both values before choosing.
        /// </summary>
        public static object Max(object oVal1, object oVal2)
        {
            return Interaction.IIf(Operators.ConditionalCompareObjectLess(oVal1, oVal2, false), oVal2, oVal1);
        }

        /// <summary>
        /// Mirror of Max: returns oVal2 only when oVal1 is strictly greater, so ties return oVal1.
        /// </summary>
        public static object Min(object oVal1, object oVal2)
        {
            return Interaction.IIf(Operators.ConditionalCompareObjectGreater(oVal1, oVal2, false), oVal2, oVal1);
        }


        public static double GetNum(object oVal)
        {
            double Result;
            if (Information.VarType(oVal) == VariantType.String)
                Result = Conversion.Val(oVal);
            else
                Result = Conversions.ToDouble(oVal);
            return Result;
        }
        /// <summary>
        /// Rounds to iDezimal places with halves going away from zero. The absolute value is
        /// scaled, 0.5 is added, the result is truncated with Fix, then scaled back and re-signed.
        /// Example: (1.25, 1) gives Fix(12.5 + 0.5) / 10 = 1.3, and (-1.25, 1) gives -1.3.
        /// </summary>
        public static double RMe(double dValue, int iDezimal)
        {
            double Result = 0d;
            // Zero is returned directly because Math.Sign(0) would zero the result anyway.
            if (dValue == 0d)
                Result = dValue;
            else
            {
                Result = Conversion.Fix(Math.Abs(dValue) * Math.Pow(10d, iDezimal) + 0.5) /
                    Math.Pow(10d, iDezimal) * Math.Sign(dValue);
            }
            return Result;
        }

        /// <summary>
        /// Reversible key-based encoding. For "E" it emits a random start byte as two hex digits,
        /// then for each character adds the previous coded value modulo 255, XORs with the next key
        /// character (cycling through the key), and appends two hex digits. For "D" it undoes these
        /// steps. Any other action code returns "". Example with key "A" (65), start 16, text "B"
        /// (66): (66+16)%255 = 82, and 82 XOR 65 = 19, giving "1013".
        /// </summary>
        public static string BraretiaCrypt(string sAction, string sKey, string sSrcO)
        {
            int iCount = 0;
            int iKeyLength;
            int iCodedLetter;
            string sResult;
            int i;
            int iPrevASCII;
            int iOrgCodedLetter;
            string sSrc = sSrcO;
            iKeyLength = Strings.Len(sKey);
            sResult = "";
            if (Operators.CompareString(sAction, "E", false) == 0)
            {
                Microsoft.VisualBasic.VBMath.Randomize();
                iPrevASCII = (int)Math.Round(Microsoft.VisualBasic.VBMath.Rnd() * 10000f % 255f + 1);
                // Pads single-digit hex values with a leading zero so every value occupies exactly
                // two characters, which lets the decoder read in fixed pairs.
                sResult = Conversions.ToString((Conversion.Hex(iPrevASCII).Length == 1) ? "0" + Conversion.Hex(iPrevASCII) : Conversion.Hex(iPrevASCII));
                {
                    int loopTo = Strings.Len(sSrc);
                    for (i = 1; i <= loopTo; i++)
                    {
                        iCodedLetter = (Strings.Asc(Strings.Mid(sSrc, i, 1)) + iPrevASCII) % 255;
                        // iCount cycles through 1..key length, matching the 1-based indexing used
                        // by Mid.
                        if (iCount < iKeyLength)
                            iCount += 1;
                        else
                            iCount = 1;
                        iCodedLetter = (int)Microsoft.VisualBasic.Conversion.Fix(iCodedLetter ^ Strings.Asc(Strings.Mid(sKey, iCount, 1)));
                        sResult = Conversions.ToString(sResult + ((Conversion.Hex(iCodedLetter).Length == 1) ? "0" + Conversion.Hex(iCodedLetter) : Conversion.Hex(iCodedLetter)));
                        // Chains each coded value into the next character's addition. Identical
                        // characters therefore produce different output, and decoding must run in
                        // the same order.
                        iPrevASCII = iCodedLetter;
                    }
                }
                // Replaces every space in the output with "G"; the "D" branch reverses this before
                // it parses the hex.
                do
                {
                    i = Strings.InStr(sResult, " ", CompareMethod.Binary);
                    if (i != 0)
                        sResult = sResult.Substring(0, i - 1) + "G" + sResult.Substring(i, sResult.Length - i);
                }
                while (i != 0) ;
            }
            else if (Operators.CompareString(sAction, "D", false) == 0)
            {
                do
                {
                    i = Strings.InStr(sSrc, "G", CompareMethod.Binary);
                    if (i != 0)
                        sSrc = sSrc.Substring(0, i - 1) + " " + sSrc.Substring(i, sSrc.Length - i);
                }
                while (i != 0) ;
                // The first two hex digits hold the start value that encoding wrote first.
                iPrevASCII = (int)Math.Round(Conversion.Val("&H" + sSrc.Substring(0, 2)));
                {
                    int loopTo1 = Strings.Len(sSrc);
                    // Reads the remaining text in two-digit hex steps starting at 1-based position
                    // 3, so each step takes exactly one encoded character.
                    for (i = 3; i <= loopTo1; i += 2)
                    {
                        iCodedLetter = (int)Math.Round(Conversion.Val("&H" + Strings.Trim(Strings.Mid(sSrc, i, 2))));
                        if (iCount < iKeyLength)
                            iCount += 1;
                        else
                            iCount = 1;
                        iOrgCodedLetter = (int)Microsoft.VisualBasic.Conversion.Fix(iCodedLetter ^ Strings.Asc(Strings.Mid(sKey, iCount, 1)));
                        // Undoes the addition modulo 255. In the example above, 19 XOR 65 = 82 and
                        // 82 > 16, so 82 - 16 = 66, which is "B"; a value at or below the previous
                        // one is first lifted by 255.
                        if (iOrgCodedLetter <= iPrevASCII)
                            iOrgCodedLetter = 255 + iOrgCodedLetter - iPrevASCII;
                        else
                            iOrgCodedLetter = iOrgCodedLetter - iPrevASCII;
                        sResult = Conversions.ToString(sResult + Strings.Chr(iOrgCodedLetter));
                        // Chains with the coded value, not the decoded character, exactly as the
                        // encoder did.
                        iPrevASCII = iCodedLetter;
                    }
                }
            }
            return sResult;
        }
        /// <summary>
        /// Derives pressure dBar, height dH and factor dKG from one another, using fixed references
        /// of 1013 and 20 degrees. A nonzero dKG fixes dBar and dH. Otherwise a zero dBar is
        /// computed from dH, or a given dBar is turned into dH, and dKG is then computed. All six
        /// arguments are in/out; dRf is reset to 0 on entry.
        /// </summary>
        public static void GetBaseData(ref double dH, ref double dT, ref double dRf, ref double dBar, ref double dKG, ref double dF)
        {
            double dt_ND = 20d;
            double dp_N, po, pw;
            object dt = 0; // int
            dRf = 0d;
            double dH_N;
            double pwd;
            double my;
            double vs_ND;
            dp_N = 1013d;
            dH_N = 0d;
            // Because dH_N is 0, the base becomes 1 and pwd equals dp_N, which is 1013.
            pwd = (dp_N * Math.Pow(1 - 6.5 * dH_N / 1000 / (273 + dt_ND), 5.255));

            // dRf has just been zeroed, so this test depends on dT alone; a zero temperature is
            // replaced by the reference 20.
            if ((dT == 0) & (dRf == 0))
            {
                dRf = Conversions.ToDouble(dt);
                dT = dt_ND;
            }
            // SÄTTIGUNGSDAMPFDRUCK bei Bezugswert
            vs_ND = 141200.1 * Math.Exp(-3928.5 / (231.667 + dT));
            // Below zero, a polynomial replaces the exponential formula.
            if (dT<0d) // Eis ?
                vs_ND = (0.009232001 * Math.Pow(dT, 2) + 0.429485 * dT + 5.979772) / 1000;

            // ABSOLUTE LUFTFEUCHTIGKEIT
            my = 0.00622 * dRf * vs_ND / ((dp_N) / 1000 - (vs_ND * dRf / 100));
            my *= 1000; // Einheit: g/cbm
            // -----------------------------------------------------------
            if (dKG != 0d)
            {
                // Exact floating equality: only the literal 1.2 selects the reference pressure and
                // zero height.
                if (dKG == 1.2) // -> ICAO
                {
                    dBar = pwd;
                    dH = dH_N;
                }
                else
                {
                    // ' KG geg.
                    dBar = Conversion.Fix(dKG * (273.15 + dT) / 0.34847);
                    // Inverts the 5.255 power law to turn the pressure ratio against dp_N into a
                    // height, truncated to whole units.
                    dH = Conversion.Fix((273 + dT) * (Math.Exp(Math.Log(dp_N)/5.255) - Math.Exp(Math.Log(dBar) / 5.255)) / (6.5 * Math.Exp(Math.Log(dBar) / 5.255)) * 1000);
                }
            }
            else
            {
                // With neither dKG nor dBar given, pressure follows from height; dH 0 and dT 20
                // give 1013.
                if (dBar == 0d)
                {
                    dBar = Conversion.Fix(dp_N * Math.Pow(1 - 6.5 * dH / 1000 / (273 + dT), 5.255));
                }
                else
                    dH = Conversion.Fix((273 + dT) * (Math.Exp(Math.Log(pwd) / 5.255) - Math.Exp(Math.Log(dBar) / 5.255)) / (6.5 * Math.Exp(Math.Log(dBar) / 5.255)) * 1000);
                // Example: dBar 1013 and dT 20 give 0.34847 * 1013 / 293.15 ≈ 1.204.
                dKG = 0.34847 * dBar / (273.15 + dT);

                // For the pure reference state the computed value is snapped to exactly 1.2, so a
                // later call passes the ICAO test.
                if ((dH== 0) & (dT== 20)) // Berechnet
                    dKG = 1.2;
            }
            // Falls back to the reference pressure if the branches above produced zero.
            if (dBar == 0)
                dBar = pwd;
            // Berechung Nahbezogene Feuchte FE geändert 23.02.2016
            pw = dBar / pwd;
            po = (1 + dt_ND / 273) / (1 + dT / 273);
            dF = pw * po * dKG;
            dF = dKG;

        }
        /// <summary>
        /// Linear interpolation through (nS1, nD1) and (nS2, nD2), evaluated at nVgl. The ref
        /// arguments are only read. Example: nVgl 3, nS1 4, nS2 2, nD1 10, nD2 6 gives (3-2) *
        /// (4/2) + 6 = 8. Equal x values return nD2.
        /// </summary>
        public static int InterPol(ref int nVgl, ref int nS1, ref int nS2, ref int nD1, ref int nD2)
        {
            int bResult;
            double dResult;
            double dVgl = nVgl;
            double dS1 = nS1;
            double dS2 = nS2;
            double dD1 = nD1;
            double dD2 = nD2;
            if ((dS1 - dS2) != 0)
                dResult = (dVgl - dS2) * ((dD1 - dD2) / (dS1 - dS2)) + dD2;
            else
                dResult = dD2;
            // Negative results are clamped to zero before rounding half away from zero through
            // RMe.
            if (dResult < 0d)
                dResult = 0d;
            bResult = (int)Math.Round(RMe(dResult, 0));
            return bResult;
        }
        /// <summary>
        /// Builds a case-insensitive map from column 0 (key) to column 1 (value) of the sheet's
        /// used range. Row 0 is skipped, and keys are stored upper-cased.
        /// </summary>
        public static Dictionary<string, object> ReadParameter(SpreadsheetGear.IWorksheet oWS)
        {
            Dictionary<string, object> oParResult = new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);
            string sHelp = "";
            var oUR = oWS.UsedRange;

            for (int i = 1; i < oUR.RowCount; i++)
            {
                // Concatenating with "" turns a null cell into "", so blank and empty key cells
                // are both skipped.
                if (Operators.ConditionalCompareObjectNotEqual(Operators.ConcatenateObject("", oUR.Cells[i, 0].Value), "", false))
                {
                    var hValue = (object)oUR.Cells[i, 1].Value;
                    sHelp = oUR.Cells[i, 0].Value.ToString().ToUpper(CultureInfo.InvariantCulture);
                    try
                    {
                        // On a duplicate key, Add throws; the first value is kept and the user
                        // sees a message box naming the key.
                        oParResult.Add(sHelp, hValue);
                    }
                    catch (Exception ex)
                    {
                        ProjectData.SetProjectError(ex);
                        Interaction.MsgBox("Double Key on parameters: " + sHelp, MsgBoxStyle.OkOnly);
                        ProjectData.ClearProjectError();
                    }

                }

            }
            return oParResult;
        }
        /// <summary>
        /// Prefers an expert-specific entry over the plain one. Example: sKey "GAP" with iExpert 2
        /// tries "GAP_2" first, then "GAP", and returns null if neither exists.
        /// </summary>
        public static object GetParam(int iExpert, string sKey, Dictionary<string, object> oPar)
        {
            object oResult;
            if (oPar.ContainsKey(sKey + "_" + Conversions.ToString(iExpert)))
                oResult = oPar[sKey + "_" + Conversions.ToString(iExpert)];
            else if (oPar.ContainsKey(key: sKey))
                oResult = oPar[sKey];
            else
                oResult = null;
            return oResult;
        }

    }
}
