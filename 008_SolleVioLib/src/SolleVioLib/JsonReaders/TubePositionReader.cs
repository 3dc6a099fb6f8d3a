/*
 * Extracts only the "model" field from a JSON string. Read stores it for GetModel and always
 * returns null. An empty or absent model is recorded as INCORRECT_MODEL_FORMAT and leaves GetModel
 * returning "". Read must run before GetModel gives anything useful.
 */
using BradeRio;
using BradeRio.Calculations;
using Newtonsoft.Json.Linq;

namespace SolleVioLib.JsonReaders
{
    /// <summary>
    /// This class is used with calculation to read custom data setted by the user
    /// </summary>
    class TubePositionReader : BaseReader
    {

        public string GetModel()
        {
            return this.model;
        }
        private string model = "";
        public TubePositionReader(string data, ErrorManager error_manager) : base(error_manager)
        {
            this.input = JObject.Parse(data);
        }
        public override CalculationObject Read(COIL_TYPES type)
        {
            string model = Utils.GetField(input, "model");
            if (model != "")
            {
                this.model = model;
            }
            else
            {
                error_manager.Add(ERRORS.INCORRECT_MODEL_FORMAT);
            }
            return null;
        }
    }
}
