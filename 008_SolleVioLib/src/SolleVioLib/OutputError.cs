/*
 * Builds the error reply: a JSON object whose only key is "error", written to the output string,
 * while the ERRORS value comes back as the integer result. The message is either looked up through
 * InputJsonMessages or passed in directly.
 */
using BradeRio;
using Newtonsoft.Json.Linq;

namespace SolleVioLib
{
    class OutputError
    {
        private InputJsonMessages message_manager;
        private BradeRio.ERRORS error_code;
        private string error_message;

        public OutputError(InputJsonMessages message_manager, BradeRio.ERRORS error)
        {
            this.message_manager = message_manager;
            this.error_code = error;
            // The lookup happens once, in the constructor, so getMessage falls back to the enum
            // name here.
            this.error_message = message_manager.getMessage(error_code);
        }
        public OutputError(string error_message, ERRORS error)
        {
            this.error_code = error;
            this.error_message = error_message;
        }
        public override string ToString()
        {
            JObject obj = new JObject();
            obj.Add("error", this.error_message);

            return obj.ToString();
        }
        public int GetCodeAndMessage(ref string outputResultJSONString)
        {
            outputResultJSONString = ToString();
            return (int)this.error_code;
        }
    }
}
