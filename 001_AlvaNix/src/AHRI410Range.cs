using System;

namespace AlvaNix
{
    /// <summary>
    /// A range of values. Ends are included.
    /// </summary>
    public readonly struct AHRI410Range
    {
        /// <summary>
        /// Minimum value.
        /// </summary>
        public double Minimum { get; }

        /// <summary>
        /// Maximum value.
        /// </summary>
        public double Maximum { get; }

        /// <summary>
        /// Returns a new instance of <see cref="AHRI410Range"/>.
        /// </summary>
        /// <param name="minimum">Minimum value.</param>
        /// <param name="maximum">Maximum value.</param>
        public AHRI410Range(
            double minimum,
            double maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        /// <summary>
        /// Returns true if the provided <paramref name="value"/> belongs to current range, false otherwise.
        /// </summary>
        /// <param name="value">The value to be checked.</param>
        public bool Includes(double value)
        {
            // Both ends count as inside, so a value equal to Minimum or Maximum passes. A NaN
            // value or bound makes every comparison false, so nothing is included.
            return Minimum <= value && value <= Maximum;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return $"{Minimum}...{Maximum}";
        }

        /// <summary>
        /// Checks whether current instance is equal to the other one.
        /// </summary>
        public bool Equals(AHRI410Range other)
        {
            // Uses double.Equals, so two NaN bounds compare equal here, unlike the == operator.
            return Minimum.Equals(other.Minimum) && Maximum.Equals(other.Maximum);
        }
    }
}
