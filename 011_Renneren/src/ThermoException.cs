/*
 * Subclass that passes each message straight to RennerenException, so the same message-to-HResult
 * lookup applies.
 */
using System;

namespace Renneren
{
    public class ThermoException : RennerenException
    {
        public ThermoException() { }

        public ThermoException(string message) : base(message) { }

        public ThermoException(string message, Exception innerException) :
            base(message, innerException) { }
    }
}
