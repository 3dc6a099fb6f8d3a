namespace QuareTro
{
    public partial class BaseCircuitSolver
    {
        /// <summary>
        /// A bend length with how many bends of that length a side has (GetBendsLenghts).
        /// </summary>
        public sealed class Bend
        {
            public int Counter { get; set; }
            public double Length { get; }

            public Bend(int counter, double length)
            {
                Counter = counter;
                Length = length;
            }
        }
    }
}
