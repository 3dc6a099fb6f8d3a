using System;

namespace QuareTro
{
    /// <summary>
    /// A box measured in mm: Length, Height, Depth. AreaA is the Length × Height face, AreaC the
    /// Height × Depth face.
    /// </summary>
    [Serializable]
    public sealed class Dimension
    {
        public double Length { get; set; }
        public double Height { get; set; }
        public double Depth { get; set; }

        public double AreaA => Length * Height;
        public double AreaC => Height * Depth;
        public double Volume => Length * Height * Depth;

        public Dimension() { }

        public Dimension(double length, double height, double depth)
        {
            Length = length;
            Height = height;
            Depth = depth;
        }

        /// <summary>
        /// A flat blank: Length × Height, no depth.
        /// </summary>
        public Dimension(double length, double height) : this(length, height, 0) { }

        public Dimension(Dimension other) : this(other.Length, other.Height, other.Depth) { }

        public override bool Equals(object obj) => obj is Dimension other && (Length, Height, Depth).Equals((other.Length, other.Height, other.Depth));

        public override int GetHashCode() => (Length, Height, Depth).GetHashCode();

        /// <summary>
        /// Length x Height x Depth, as the reports print overall sizes ("[LxHxP]").
        /// </summary>
        public override string ToString() => $"{Length}x{Height}x{Depth}";
    }
}
