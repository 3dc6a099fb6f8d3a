using System;

namespace QuareTro
{
    /// <summary>
    /// A point of the fin outline in the circuit generator's frame coordinates (mm).
    /// </summary>
    [Serializable]
    public sealed class DakarPoint
    {
        public double X { get; set; }
        public double Y { get; set; }

        public DakarPoint(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
