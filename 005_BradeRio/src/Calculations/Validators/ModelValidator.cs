/*
 * Parses a hyphen-separated model code into WHModelParts, checks each field and collects ERRORS
 * codes. CheckModel picks the layout by field count: 13 fields is the current layout and 12 the
 * deprecated one, whose collector field is read by the _old helpers. Parsing order matters:
 * coilType must be set before the fin pitch check, and the collector manager's table must be
 * switched before the flow cycle and DN checks query it. The parsed parts, the deprecated flag and
 * the last selected collector id stay in fields for the getters until the next CheckModel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BradeRio.Calculations.Validators
{
    public class ModelValidator
    {
        /// <summary>
        /// Set by each layout match; it keeps the previous call's value when the code has the wrong
        /// field count.
        /// </summary>
        private bool deprecated_model;
        private CollectorManager collector_manager;
        /// <summary>
        /// Recreated at the start of every CheckModel; helpers append to it, and its first entry
        /// becomes the return value.
        /// </summary>
        List<ERRORS> errors;
        WHModelParts model_parts;
        Handler handler;
        /// <summary>
        /// Only updated by validateModelDN outside COMPACT mode, so it can still hold an id from an
        /// earlier model.
        /// </summary>
        int selected_collector_id;
        public ModelValidator(CollectorManager manager, Handler handler)
        {
            this.handler = handler;
            this.collector_manager = manager;
        }
        /// <summary>
        /// Returns 0 when every field passed, otherwise the numeric value of the first ERRORS code
        /// found. A bad coil type or field count returns at once. Splitting on '-' means a field
        /// that holds a hyphen shifts the count.
        /// </summary>
        public int CheckModel(string model, CALCULATION_MODES mode, CalculationObject data = null)
        {
            errors = new List<ERRORS>();
            string[] split_model = model.Split('-');
            if(split_model.Length == 13)//IF CTW
            {
                deprecated_model = false;
                model_parts = new WHModelParts();
                model_parts.coilType = split_model[1];
                // Set before validateFinPitch runs, because that method picks the WH or WQ pitch
                // table from it.
                if (split_model[1] != "WH" && split_model[1] != "WQ")
                {
                    return (int)ERRORS.INCORRECT_MODEL_COIL_TYPE;
                }
                model_parts.length = ValidateOutterLength(split_model[2]);
                model_parts.height = ValidateOutterHeight(split_model[3]);
                model_parts.width = ValidateOutterWidth(split_model[4]);
                model_parts.rows = ValidateRows(split_model[5]);
                model_parts.tubes = validateTubesPerRow(split_model[6], model_parts.height, mode);
                model_parts.finpitchx10 = validateFinPitch(split_model[7]);
                // Field 9 is read three ways: the second character gives the connection, the third
                // the collector type and the first the side. For example, "RB2" gives side Right,
                // connection L1 and type T2, and the two-character "LT" gives connection T, type
                // T2 and side Left.
                model_parts.collectorcon = validateCollectorConn(split_model[9]);
                model_parts.collectorType = validateCollectorType(split_model[9]);
                model_parts.connectionSide = validateCollectorConnSide(split_model[9]);
                // ParseFlowCycle returns 0 if any earlier field already failed, which makes the
                // later flow cycle check fail too.
                model_parts.flowcycles = ParseFlowCycle(split_model[8]);
                // A T4 collector with a single flow cycle is rejected in this layout; the
                // deprecated layout downgrades it to T2 instead.
                if (model_parts.flowcycles == 1 && model_parts.collectorType == "T4")
                {
                    errors.Add(ERRORS.INCORRECT_MODEL_COLLECTOR_CONNECTION_FOR_1CYCLE);
                }

                // T4 collectors use the T connection when the collector table is chosen and looked
                // up.
                if(model_parts.collectorType == "T4")
                {
                    model_parts.collectorcon = "T";
                }
                // Must run before the two calls below, which select collectors from the table
                // chosen here; field 11 is passed here and also compared as the DN below.
                collector_manager.ChangeSelectedCoilCollectorTable(model_parts.rows, model_parts.flowcycles, model_parts.width, split_model[11], model_parts.collectorcon);
                model_parts.flowcycles = validateModelFlowCycles(model_parts.height, model_parts.rows, model_parts.flowcycles, model_parts.length, model_parts.collectorcon, model_parts.collectorType, mode);
                model_parts.dn = validateModelDN(model_parts.rows, model_parts.flowcycles, split_model[11], model_parts.collectorcon, mode);
                model_parts.nuorcon = validateAirRemovalConnection(split_model[12], mode);
                model_parts.frame_material = FrameMaterial.GetMaterialIndex(split_model[10]);
                // Only "X" passes here, even when the air removal code is in the allowed list, so
                // an unlisted code adds this error twice.
                if (model_parts.nuorcon != "X")
                {
                    errors.Add(ERRORS.INCORRECT_MODEL_AIR_REMOVAL_CONNECTION);
                }
                
            }
            else if (split_model.Length == 12)//IF DEPRECATED
            {
                deprecated_model = true;
                model_parts = new WHModelParts();
                model_parts.coilType = split_model[1];
                if (split_model[1] != "WH" && split_model[1] != "WQ")
                {
                    return (int)ERRORS.INCORRECT_MODEL_COIL_TYPE;
                }
                model_parts.length = ValidateOutterLength(split_model[2]);
                model_parts.height = ValidateOutterHeight(split_model[3]);
                model_parts.width = ValidateOutterWidth(split_model[4]);
                model_parts.rows = ValidateRows(split_model[5]);
                model_parts.tubes = validateTubesPerRow(split_model[6], model_parts.height, mode);
                model_parts.finpitchx10 = validateFinPitch(split_model[7]);
                // Padding to three characters keeps the index reads in the _old helpers in range
                // for one- or two-character fields.
                string collector_field = split_model[9].PadRight(3);
                model_parts.collectorcon = validateCollectorConn_old(collector_field);
                model_parts.collectorType = validateCollectorType_old(collector_field);
                model_parts.connectionSide = validateCollectorConnSide_old(collector_field);
                model_parts.flowcycles = ParseFlowCycle(split_model[8]);
                // A "1x" or "2x" prefix is stripped from the width field; the rest is used as the
                // table key and as the expected DN.
                string collector_width = split_model[10].Replace("1x", "").Replace("2x", "");
                // Older codes with T4 and one flow cycle are accepted and treated as T2.
                if (model_parts.flowcycles == 1 && model_parts.collectorType == "T4")
                {
                    model_parts.collectorType = "T2";
                }

                if (model_parts.collectorType == "T4")
                {
                    model_parts.collectorcon = "T";
                }
                collector_manager.ChangeSelectedCoilCollectorTable(model_parts.rows, model_parts.flowcycles, model_parts.width, collector_width, model_parts.collectorcon);
                model_parts.flowcycles = validateModelFlowCycles(model_parts.height, model_parts.rows, model_parts.flowcycles, model_parts.length, model_parts.collectorcon, model_parts.collectorType, mode);
                model_parts.dn = validateModelDN(model_parts.rows, model_parts.flowcycles, collector_width, model_parts.collectorcon, mode);
                model_parts.nuorcon = validateAirRemovalConnection(split_model[11], mode);
                model_parts.frame_material = FrameMaterial.GetMaterialIndex(split_model[9]);
                if (model_parts.nuorcon != "X")
                {
                    errors.Add(ERRORS.INCORRECT_MODEL_AIR_REMOVAL_CONNECTION);
                }
            }
            else
            {
                return (int)ERRORS.INCORRECT_MODEL;
            }
            // model_parts is filled even when an error code is returned, so callers must check the
            // code before using the parts.
            if (errors.Count > 0) return (int)errors[0];
            return 0;
        }

        public WHModelParts GetModelParts()
        {
            return model_parts;
        }

        public bool GetDeprecatedModelFlag()
        {
            return deprecated_model;
        }

        public int GetLastSelectedCollectorID()
        {
            return selected_collector_id;
        }

        /// <summary>
        /// Returns the parsed value even when it is out of range, or 0 when the text is not a
        /// number.
        /// </summary>
        private int ValidateOutterLength(string part)
        {
            int length = 0;
            // NumberStyles.Number with the invariant culture accepts a leading sign, surrounding
            // spaces and thousands separators such as "1,200", but parsing into an int rejects a
            // non-zero fractional part.
            if (!int.TryParse(part, NumberStyles.Number, CultureInfo.InvariantCulture, out length) || length < Constants.MIN_INNER_LENGTH || length > Constants.MAX_OUTTER_LENGTH)
            {
                errors.Add(ERRORS.INCORRECT_MODEL_LENGTH);
            }
            return length;
        }

        private int ValidateOutterHeight(string part)
        {
            int height = 0;
            if (!int.TryParse(part, NumberStyles.Number, CultureInfo.InvariantCulture, out height) || height < Constants.MIN_OUTTER_HEIGHT || height > Constants.MAX_OUTTER_HEIGHT)
            {
                errors.Add(ERRORS.INCORRECT_MODEL_HEIGHT);
            }
            return height;
        }

        private int ValidateOutterWidth(string part)
        {
            int width = 0;
            // Width is only checked for being a number; no range applies.
            if (!int.TryParse(part, NumberStyles.Number, CultureInfo.InvariantCulture, out width))
            {
                errors.Add(ERRORS.INCORRECT_MODEL_WIDTH);
            }
            return width;
        }

        private int ValidateRows(string part)
        {
            // A count that is not a number, or not positive, is reported and replaced by 5, so
            // later table lookups still get a usable row count. Both "abc" and "-2" give 5, while
            // "99" is reported but returned as 99.
            int row = 5;
            if (!int.TryParse(part, NumberStyles.Number, CultureInfo.InvariantCulture, out row) || row < Constants.MIN_ROWS || row > Constants.MAX_ROWS)
            {
                errors.Add(ERRORS.INCORRECT_MODEL_ROWS);
            }
            if (row <= 0) row = 5;
            return row;
        }

        private int validateModelFlowCycles(int outter_height, int row, int flowcycle, int outter_length, string collector_connection_type, string col_type, CALCULATION_MODES mode)
        {
            // Inner size is derived from the outer size: the height minus 3, and the length minus
            // EXTRA_LENGTH and the selected collector's pipe length.
            int inner_height = outter_height - 3;
            int inner_length = outter_length - Constants.EXTRA_LENGTH - (int)collector_manager.SelectAndGetCollector(row, flowcycle, collector_connection_type).pipelength;
            FlowcycleManager flow_manager = new FlowcycleManager(handler, mode);
            flowcycle = flow_manager.GetFlowcycleIfValid(row, flowcycle, inner_height, inner_length, collector_connection_type, col_type);
            // A zero from the flow cycle manager means the requested count is not valid for this
            // geometry.
            if (flowcycle == 0)
            {
                errors.Add(ERRORS.INCORRECT_MODEL_FLOWCYCLES);
            }
            return flowcycle;
        }

        private int ParseFlowCycle(string part)
        {
            int flowcycle = 0;
            if(!int.TryParse(part, NumberStyles.Number, CultureInfo.InvariantCulture, out flowcycle))
            {
                errors.Add(ERRORS.INCORRECT_MODEL_FLOWCYCLES);
                return flowcycle;
            }
            // Any error from an earlier field zeroes the flow cycle count, even when this field
            // parses.
            if (errors.Count > 0) return 0;
            return flowcycle;
        }

        private int validateTubesPerRow(string part, int height, CALCULATION_MODES mode)
        {
            int tubesPerRow = 0;
            if (!int.TryParse(part, NumberStyles.Number, CultureInfo.InvariantCulture, out tubesPerRow))
            {
                errors.Add(ERRORS.INCORRECT_MODEL_TUBES);
            }
            // The expected number of tubes per row is the height divided by 33.33, rounded down:
            // 500 gives 15 and 1000 gives 30. COMPACT mode skips this comparison. A field that is
            // not a number is compared as 0 and can add the code twice.
            if ((int)Math.Floor(height / 33.33) != tubesPerRow && mode != CALCULATION_MODES.COMPACT)
            {
                errors.Add(ERRORS.INCORRECT_MODEL_TUBES);
            }
            return tubesPerRow;
        }

        private string validateCollectorConn(string collector)
        {
            // Three-character fields take the connection from the second character (T gives T, B
            // gives L1, A gives L2); two-character fields accept only T.
            if(collector.Length == 3)
            {
                if (collector[1] == 'T') return "T";
                if (collector[1] == 'B') return "L1";
                if (collector[1] == 'A') return "L2";
            }
            else if(collector.Length == 2)
            {
                if (collector[1] == 'T') return "T";
            }
            errors.Add(ERRORS.INCORRECT_MODEL_COLLECTOR_CONNECTION);
            return "";
        }

        /// <summary>
        /// Older codes put the connection letter first or second, so both positions are tried. The
        /// caller pads the field to three characters, so missing characters read as spaces.
        /// </summary>
        private string validateCollectorConn_old(string collector)
        {
            if (collector[0] == 'T' || collector[1] == 'T')
            {
                return "T";
            }
            else if (collector[0] == 'L' && collector[1] == '1' || collector[1] == 'L' && collector[2] == '1')
            {
                return "L1";
            }
            else if (collector[0] == 'L' && collector[1] == '2' || collector[1] == 'L' && collector[2] == '2')
            {
                return "L2";
            }
            errors.Add(ERRORS.INCORRECT_MODEL_COLLECTOR_CONNECTION);
            return "";
        }

        private string validateCollectorType(string collector)
        {
            // The third character selects T0, T2 or T4; a two-character field always means T2,
            // without its characters being read.
            if(collector.Length == 3)
            {
                if (collector[2] == '0') return "T0";
                if (collector[2] == '2') return "T2";
                if (collector[2] == '4') return "T4";
            }
            else if(collector.Length == 2)
            {
                return "T2";
            }
            errors.Add(ERRORS.INCORRECT_MODEL_COLLECTOR_CONNECTION);
            return "";
        }

        private string validateCollectorType_old(string collector)
        {
            
             // A field starting with T, L1 or L2 gives T4; L1 or L2 in the second and third places
             // gives T2; any other leading L or R gives T2. For example, "L1 " gives T4, "RL2"
             // gives T2 and "LT " gives T2.
             if (collector[0] == 'T' || ((collector[0] == 'L' && collector[1] == '1') || (collector[0] == 'L' && collector[1] == '2'))) 
            {
                return "T4";
            }
            else if ( (collector[1] == 'L' && collector[2] == '1') || (collector[1] == 'L' && collector[2] == '2') )
            {
                return "T2";
            }
            else if (collector[0] == 'L' || collector[0] == 'R')
            {
                return "T2";
            }
            errors.Add(ERRORS.INCORRECT_MODEL_COLLECTOR_CONNECTION);
            return "";
        }

        private string validateCollectorConnSide(string collector)
        {
            // Only the first character matters: R is Right and L is Left.
            if (collector.Length > 0)
            {
                if (collector[0] == 'R') return "Right";
                if (collector[0] == 'L') return "Left";
            }
            errors.Add(ERRORS.INCORRECT_MODEL_COLLECTOR_CONNECTION);
            return "";
        }

        private string validateCollectorConnSide_old(string collector)
        {
            // A field starting with T, L1 or L2 counts as Right, matching the T4 cases in
            // validateCollectorType_old; other fields starting with L are Left.
            if (collector[0] == 'T' || (collector[0] == 'L' && collector[1] == '1') || (collector[0] == 'L' && collector[1] == '2'))
            {
                return "Right";
            }
            else if(collector[0] == 'L')
            {
                return "Left";
            }
            else if (collector[0] == 'R')
            {
                return "Right";
            }
            errors.Add(ERRORS.INCORRECT_MODEL_COLLECTOR_CONNECTION);
            return "";
        }
        private string validateAirRemovalConnection(string part, CALCULATION_MODES mode)
        {
            // COMPACT mode maps "S" to "X" before the allowed list is checked, so "S" passes there
            // even if it is not listed.
            if(mode == CALCULATION_MODES.COMPACT)
            {
                if(part == "S")
                {
                    return "X";
                }
            }
            if (CollectorConnections.ALLOWED_AIR_REMOVAL_CONNECTIONS.Contains(part))
            {
                return part;
            }
            // A rejected code comes back empty, which then also fails the "X" check in CheckModel.
            errors.Add(ERRORS.INCORRECT_MODEL_AIR_REMOVAL_CONNECTION);
            return "";
        }

        private int validateFinPitch(string part)
        {
            // WQ coils use their own pitch table; any other coil type uses the WH table.
            double[] finpitch_values = Constants.ALLOWED_FIN_PITCH_WH;
            if (model_parts.coilType == "WQ")
                finpitch_values = Constants.ALLOWED_FIN_PITCH_WC;
            int res = 0;
            if (!int.TryParse(part, NumberStyles.Number, CultureInfo.InvariantCulture, out res))
            {
                errors.Add(ERRORS.INCORRECT_MODEL_FIN_PITCH);
                return res;
            }
            for (int i = 0; i < finpitch_values.Length; i++)
            {
                // The model stores the pitch in tenths, so the field "25" matches a table entry of
                // 2.5, since (int)(2.5 * 10) is 25.
                if ((int)(finpitch_values[i] * 10) == res) return res;
            }
            errors.Add(ERRORS.INCORRECT_MODEL_FIN_PITCH);
            return res;

        }
        private string validateModelDN(int rows, int flowcycles, string DN, string collector_connection, CALCULATION_MODES mode)
        {
            // COMPACT mode accepts any DN text without a collector lookup and leaves
            // selected_collector_id unchanged.
            if (mode == CALCULATION_MODES.COMPACT) return DN;
            selected_collector_id = collector_manager.SelectCollector(rows, flowcycles, collector_connection);
            var collector = collector_manager.GetCollectorById(selected_collector_id);
            // When no collector exists for this row, flow cycle and connection combination, it is
            // reported as a flow cycle error rather than a DN error.
            if (collector == null)
            {
                errors.Add(ERRORS.INCORRECT_FLOWCYCLES);
                return "";
            }
            // The DN text must equal the collector's connectionDN exactly.
            if (collector.connectionDN == DN)
            {
                return DN;
            }
            errors.Add(ERRORS.INCORRECT_MODEL_DN_CONNECTION);
            return "";
        }
    }
}
