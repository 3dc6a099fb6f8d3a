/*
 * Defines GeneratePrankException, a HeatExchangerException subtype whose three constructors only
 * forward message and inner-exception arguments to the base.
 */
using System;
using QuareTro;

namespace QuareTro
{
    [Serializable()]
    public class GeneratePrankException : HeatExchangerException
    {
        public GeneratePrankException() : base() { }
        public GeneratePrankException(string message) : base(message) { }
        /// <summary>
        /// Preserves the underlying exception as the inner exception.
        /// </summary>
        public GeneratePrankException(string message, Exception inner) : base(message, inner) { }
    }
}
