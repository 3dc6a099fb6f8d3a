/*
 * Defines an exception type derived from HeatExchangerException, whose three constructors pass
 * their arguments unchanged to the base constructors.
 */
using System;
using QuareTro;

namespace QuareTro
{
    [Serializable()]
    public class CircuitNotClosedException : HeatExchangerException
    {
        public CircuitNotClosedException() : base() { }
        public CircuitNotClosedException(string message) : base(message) { }
        /// <summary>
        /// Wraps a lower-level failure while keeping it as the inner exception.
        /// </summary>
        public CircuitNotClosedException(string message, Exception inner) : base(message, inner) { }
    }
}
