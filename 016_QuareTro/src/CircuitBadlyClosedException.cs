/*
 * Defines an exception type derived from HeatExchangerException, whose three constructors forward
 * directly to the matching base constructors.
 */
using System;
using QuareTro;

namespace QuareTro
{
    [Serializable()]
    public class CircuitBadlyClosedException : HeatExchangerException
    {
        public CircuitBadlyClosedException() : base() { }
        public CircuitBadlyClosedException(string message) : base(message) { }
        /// <summary>
        /// Keeps the causing exception attached as the inner exception.
        /// </summary>
        public CircuitBadlyClosedException(string message, Exception inner) : base(message, inner) { }
    }
}
