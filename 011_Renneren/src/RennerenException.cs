/*
 * Defines an exception whose HResult is looked up from its exact message text, so callers can test
 * a numeric code instead of comparing strings.
 */
using System.Collections.Generic;

namespace Renneren
{
    /// <summary>
    /// Exception that is used in DBM.
    /// </summary>
    [System.Serializable]
    public class RennerenException : System.Exception
    {
        /// <summary>
        /// Keys match case-sensitively; any message not listed here yields HResult 0.
        /// </summary>
        private static readonly Dictionary<string, int> MESSAGE_TO_HRESULT_MAP = new Dictionary<string, int>
        {
            { "PressureDropTooHigh", 1 }
        };

        public RennerenException() { }

        public RennerenException(string message) : base(message)
        {
            // Example: "PressureDropTooHigh" gives 1; a null message skips the lookup and gives 0.
            HResult = message != null && MESSAGE_TO_HRESULT_MAP.TryGetValue(message, out int result) ? result : 0;
        }

        public RennerenException(string message, System.Exception innerException) :
            base(message, innerException)
        {
            HResult = message != null && MESSAGE_TO_HRESULT_MAP.TryGetValue(message, out int result) ? result : 0;
        }
    }
}
