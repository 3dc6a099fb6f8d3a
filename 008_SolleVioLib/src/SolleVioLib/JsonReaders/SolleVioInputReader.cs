/*
 * Parses a JSON request once, works out which coil kind it describes, and hands the parsed object
 * to the matching reader, which builds the calculation input. The constructor must parse before it
 * picks the coil kind, because that choice reads "model", "action" and "coil_type" from the parsed
 * object. Read, GetAction and GetDatabasePath all work from that same object. Problems found while
 * reading are recorded in the shared ErrorManager rather than thrown.
 */
using BradeRio;
using BradeRio.Calculations;
using Newtonsoft.Json.Linq;

namespace SolleVioLib.JsonReaders
{
    internal class SolleVioInputReader
    {
        private JObject input = null;
        /// <summary>
        /// Set once, in the constructor. Read switches on it to pick the reader.
        /// </summary>
        private COIL_TYPES coil_type;
        public SolleVioInputReader(string inStr, ErrorManager error_manager)
        {
            this.error_manager = error_manager;
            this.Parse(inStr);
            this.DeterminateCoilType();
        }
        private ErrorManager error_manager = null;
        /// <summary>
        /// Returns null and records INCORRECT_COIL_TYPE for any coil kind other than water heater
        /// or water cooler.
        /// </summary>
        public CalculationObject Read()
        {
            // The coil kind chosen at construction is passed on to the reader's Read, which
            // creates the CalculationObject with it.
            switch (this.coil_type)
            {
                case COIL_TYPES.WATER_HEATER:
                    WaterHeaterReader water_heater_reader = new WaterHeaterReader(input, error_manager);
                    return water_heater_reader.Read(this.coil_type);
                case COIL_TYPES.WATER_COOLER:
                    WaterCoolerReader water_cooler_reader = new WaterCoolerReader(input, error_manager);
                    return water_cooler_reader.Read(this.coil_type);
                default:
                    this.error_manager.Add(ERRORS.INCORRECT_COIL_TYPE);
                    break;
            }
            return null;
        }
        public string GetAction()
        {
            if (input == null)
            {
                return "";
            }
            return Utils.GetField(input, "action");
        }
        public string GetDatabasePath()
        {
            if (input == null) { return ""; }
            return Utils.GetField(input, "database_path");
        }
        /// <summary>
        /// Internal methods
        /// </summary>
        private void Parse(string inStr)
        {
            input = JObject.Parse(inStr);
        }
        /// <summary>
        /// With action "select" and a non-empty model, the model string decides the kind. Otherwise
        /// "coil_type" decides it, and an absent or empty value is read as "0", which the parse
        /// below casts to the enum member whose value is 0.
        /// </summary>
        private void DeterminateCoilType()
        {
            string model = Utils.GetField(input, "model");
            string action = Utils.GetField(input, "action");
            if (model != "" && action == "select")
            {
                this.coil_type = this.GetCoilTypeByModel(model);
                return;
            }
            string ct = Utils.GetField(input, "coil_type");
            if (ct == "")
            {
                ct = "0";
            }
            this.coil_type = this.GetCoilTypeByString(ct);
        }
        /// <summary>
        /// "WH" is tested before "WQ", so a model containing both becomes a water heater. A model
        /// with neither becomes UNKNOWN, which Read reports as INCORRECT_COIL_TYPE.
        /// </summary>
        private COIL_TYPES GetCoilTypeByModel(string model)
        {
            if (model != null)
            {
                if (model.Contains("WH"))
                {
                    return COIL_TYPES.WATER_HEATER;
                }
                if (model.Contains("WQ"))
                {
                    return COIL_TYPES.WATER_COOLER;
                }
            }
            return COIL_TYPES.UNKNOWN;
        }
        private COIL_TYPES GetCoilTypeByString(string type)
        {
            if (type == "Water heater")
            {
                return COIL_TYPES.WATER_HEATER;
            }
            if (type == "Water cooler")
            {
                return COIL_TYPES.WATER_COOLER;
            }
            // An integer such as "1" is cast straight to the enum without checking that it names a
            // member. Text that is neither a known label nor an integer, such as "heater", falls
            // through to WATER_HEATER.
            int val = 99;
            bool result = int.TryParse(type, out val);
            if (result)
            {
                return (COIL_TYPES)val;
            }
            return COIL_TYPES.WATER_HEATER;
        }
    }
}
