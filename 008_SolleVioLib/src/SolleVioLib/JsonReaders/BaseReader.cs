/*
 * Reads a parsed JSON request field by field and reports missing required fields to a shared
 * ErrorManager. It also translates collector connection codes. BaseReader holds the JObject and
 * the error manager and returns -1 for a missing or unreadable number; a subclass must set input
 * before any field is read. FlowcyclesInputReader parses the request in its constructor. Its Read
 * fills private fields that FlowCyclesAction then reads through getters, and it reads missing
 * numbers as 0 instead of -1. convert_model and convert_connection are static and rewrite
 * collector codes with a fixed table.
 */
using BradeRio;
using BradeRio.Calculations;
using Newtonsoft.Json.Linq;
using System;
using System.Globalization;
using System.Reflection;

namespace SolleVioLib.JsonReaders
{
    /// <summary>
    /// Derived readers must assign input before calling the Read*Field helpers, which pass it to
    /// Utils.GetField.
    /// </summary>
    abstract class BaseReader
    {
        protected ErrorManager error_manager;
        protected JObject input;

        public BaseReader(ErrorManager error_manager)
        {
            this.error_manager = error_manager;
        }
        public abstract CalculationObject Read(COIL_TYPES type);
        /// <summary>
        /// Builds the error JSON for the error the error manager reports through GetError, with the
        /// text from message_manager. Returns that error's numeric code.
        /// </summary>
        public int GetFirstError(InputJsonMessages message_manager, ref string outputResultJSONString)
        {
            OutputError error = new OutputError(message_manager, error_manager.GetError());
            return error.GetCodeAndMessage(ref outputResultJSONString);
        }

        /// <summary>
        /// Returns -1 when the field is empty or is not a number. Only an empty required field adds
        /// err_code to the error manager, so an unparseable required field returns -1 silently. The
        /// text is parsed as a double and then truncated: "2.7" gives 2 and "3,9" gives 3. A real
        /// value of -1 cannot be told apart from a missing field.
        /// </summary>
        protected virtual int ReadIntField(string fieldname, bool required = false, ERRORS err_code = ERRORS.UNKNOWN_ERROR)
        {
            string text = Utils.GetField(input, fieldname);
            if (required)
            {
                if (text == "")
                {
                    error_manager.Add(err_code);
                    return -1;
                }
            }
            else
            {
                if (text == "")
                {
                    return -1;
                }
            }
            double d = -1;
            // Commas are turned into points so "1,5" and "1.5" both parse under the invariant culture.
            if (!Double.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return -1;
            }
            return (int)d;
        }
        /// <summary>
        /// Same rules as ReadIntField without the truncation, so "1,5" gives 1.5. An empty or
        /// unparseable field gives -1.
        /// </summary>
        protected virtual double ReadDoubleField(string fieldname, bool required = false, ERRORS err_code = ERRORS.UNKNOWN_ERROR)
        {
            string text = Utils.GetField(input, fieldname);
            if (required)
            {
                if (text == "")
                {
                    error_manager.Add(err_code);
                    return -1;
                }
            }
            else
            {
                if (text == "")
                {
                    return -1;
                }
            }
            double d = -1;
            if (!Double.TryParse(text.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return -1;
            }
            return d;
        }

        /// <summary>
        /// Expects exactly twelve '-' separated parts; null, empty or any other count is returned
        /// unchanged. Part 9 is split into a collector code and a zinc suffix, part 10 loses a
        /// leading "1x" or "2x", and the zinc suffix is inserted between them, so the result has
        /// thirteen parts. For example, part 9 "LTALZN" becomes "LT2" followed by "ALZN", and part
        /// 10 "2x..." drops its "2x".
        /// </summary>
        public static string convert_model(string model)
        {
            if (model == null) { return model; }
            if (model == "") { return model; }

            string[] parts = model.Split('-');

            if (parts.Length != 12) { return model; }

            string collector_number = parts[8];
            string collector_type = parts[9];

            string sql_mod = parts[10];

            if (sql_mod.StartsWith("1x") || sql_mod.StartsWith("2x"))
            {
                sql_mod = sql_mod.Substring(2);
            }

            // "ALZN" is tested before "ZN" because it also ends in "ZN". In the other order, "AL"
            // would be left on the collector code. With no suffix, the zinc part defaults to "ZN"
            // and the code is kept whole.
            string zinc = "";
            if (collector_type.EndsWith("ALZN"))
            {
                zinc = "ALZN";
                collector_type = collector_type.Substring(0, collector_type.Length - 4);
            } else if (collector_type.EndsWith("ZN"))
            {
                zinc = "ZN";
                collector_type = collector_type.Substring(0, collector_type.Length - 2);
            }
            else
            {
                zinc = "ZN";
            }

            // Same table as convert_connection, except that here "T" depends on collector number
            // "01" instead of a cycle count. Codes not listed pass through unchanged.
            switch (collector_type)
            {
                case "T":
                    collector_type = collector_number == "01" ? "RT2" : "RT4";
                    break;
                case "LT":
                    collector_type = "LT2";
                    break;
                case "RT":
                    collector_type = "RT2";
                    break;
                case "L1":
                    collector_type = "RB4";
                    break;
                case "LL1":
                    collector_type = "LB2";
                    break;
                case "RL1":
                    collector_type = "RB2";
                    break;
                case "L2":
                    collector_type = "RA4";
                    break;
                case "LL2":
                    collector_type = "LA2";
                    break;
                case "RL2":
                    collector_type = "RA2";
                    break;
            }
            string newmodel = parts[0] + "-" + parts[1] + "-" + parts[2] + "-" + parts[3] + "-" + parts[4] + "-" + parts[5] + "-" + parts[6] + "-" + parts[7] + "-" + parts[8] + "-" + collector_type + "-" + zinc + "-" + sql_mod + "-" + parts[11];
            return newmodel;
        }
        /// <summary>
        /// "T" becomes "RT2" when cycles is 1 and "RT4" for any other value, including 0. Null,
        /// empty and unknown codes are returned as given.
        /// </summary>
        public static string convert_connection(string connection, int cycles)
        {
            if (connection == null) { return connection; }
            if (connection == "") { return connection; }
            switch (connection)
            {
                case "T":
                    return cycles == 1 ? "RT2" : "RT4";
                case "LT":
                    return "LT2";
                case "RT":
                    return "RT2";
                case "L1":
                    return "RB4";
                case "LL1":
                    return "LB2";
                case "RL1":
                    return "RB2";
                case "L2":
                    return "RA4";
                case "LL2":
                    return "LA2";
                case "RL2":
                    return "RA2";
                default:
                    return connection;
            }
        }
    }
    /// <summary>
    /// Reader for the getflowcycles request. Read must run before the getters; until then they
    /// return the defaults below.
    /// </summary>
    class FlowcyclesInputReader: BaseReader
    {
        private int rows = 0;
        private int flowcycles = 0;
        private int inner_height = 0;
        private int inner_length = -1;

        /// <summary>
        /// These defaults remain unless collector_connection is exactly three characters long.
        /// </summary>
        private string collector_connection = "T";
        private string collector_type = "T4";

        public FlowcyclesInputReader(string data, ErrorManager error_manager) : base(error_manager)
        {
            input = JObject.Parse(data);
        }

        public string GetCollectorConnection() { return collector_connection; }
        public string GetCollectorType() { return collector_type; }

        public int GetInnerHeight()
        {
            return inner_height;
        }

        public int GetInnerLength()
        {
            return inner_length;
        }

        public int GetRows()
        {
            return rows;
        }

        public int GetFlowcycles()
        {
            return flowcycles;
        }

        public override CalculationObject Read(COIL_TYPES type)
        {
            // A missing rows adds INCORRECT_ROWS and, through the override below, reads as 0.
            rows = ReadIntField("rows", true, ERRORS.INCORRECT_ROWS);
            // Optional; a missing value reads as 0.
            flowcycles = ReadIntField("flow_cycles");

            inner_length = ReadIntField("finned_length");
            // A missing, zero or negative length is replaced by int.MaxValue before GetInnerLength
            // hands it on.
            if (inner_length <= 0) { inner_length = int.MaxValue; }
            inner_height = ReadIntField("finned_height");
            // Without a finned height, outer height minus 3 is used: outer 600 gives 597. If both
            // are missing, 0 minus 3 is negative and MISSING_INNER_HEIGHT is added.
            if (inner_height <= 0) { inner_height = ReadIntField("outer_height") - 3; }
            if (inner_height <= 0) { error_manager.Add(ERRORS.MISSING_INNER_HEIGHT); }

            // An empty field has length 0 and keeps the defaults.
            string connection = (Utils.GetField(input, "collector_connection"));

            // The first character is ignored. The middle letter picks the connection (T gives "T",
            // B gives "L1", A gives "L2") and the last digit picks the type. For example, "RB4"
            // gives "L1" and "T4". convert_connection maps "L1" back to "RB4". An unexpected
            // character leaves that default in place.
            if (connection.Length == 3)
            {
                if (connection[1] == 'T') { collector_connection = "T"; }
                else if (connection[1] == 'B') { collector_connection = "L1"; }
                else if (connection[1] == 'A') { collector_connection = "L2"; }

                if(connection[2] == '0') { collector_type = "T0"; }
                else if (connection[2] == '2') { collector_type = "T2"; }
                else if (connection[2] == '4') { collector_type = "T4"; }
            }

            // The values read are exposed only through the getters; no calculation object is
            // built.
            return null;
        }
        /// <summary>
        /// Turns the base -1 sentinel into 0. A genuine -1 in the request therefore also reads as
        /// 0.
        /// </summary>
        protected override int ReadIntField(string fieldname, bool required = false, ERRORS err_code = ERRORS.UNKNOWN_ERROR)
        {
            int result = base.ReadIntField(fieldname, required, err_code);

            if (result == -1)
            {
                return 0;
            }

            return result;
        }
    }
}
