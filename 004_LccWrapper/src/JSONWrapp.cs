/*
 * Reply envelope that LccWrapper serializes to JSON, so every value travels to the caller as a
 * plain string.
 */
namespace LccWrapper
{
    public class JSONWrapp
    {
        public string errorMsg
        {
            get; set;
        }

        public string inputJSON
        {
            get; set;
        }

        /// <summary>
        /// Holds already serialized JSON text, so the reply nests encoded JSON inside a string
        /// field.
        /// </summary>
        public string itemL
        {
            get; set;
        }


        public string outputArray
        {
            get; set;
        }

        public string outputJSON
        {
            get; set;
        }


        public string outputLocation
        {
            get; set;
        }

        public string locationPath
        {
            get; set;
        }

    }
}
