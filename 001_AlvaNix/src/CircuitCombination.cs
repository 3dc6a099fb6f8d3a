/*
 * Immutable description of a circuit layout: a total circuit count, the counts of two circuit
 * types with their tube counts, an empty-tube count and a standard flag. Instances compare by
 * value across all seven fields.
 */
namespace AlvaNix
{
    public sealed class CircuitCombination
    {
        public int TotalCircuitsCount { get; }
        public int Type1CircuitsCount { get; }
        public int Type1CircuitTubesCount { get; }
        public int EmptyTubesCount { get; }
        public int Type2CircuitsCount { get; }
        public int Type2CircuitTubesCount { get; }
        public bool IsStandardCircuit { get; }

        /// <summary>
        /// Shared all-zero, non-standard instance. Because equality is by value, any other all-zero
        /// non-standard combination compares equal to it.
        /// </summary>
        public static readonly CircuitCombination EMPTY = new CircuitCombination(0, 0, 0, 0, 0, 0, false);

        /// <summary>
        /// Parameter order differs from the order of the properties: both type 2 counts come before
        /// the empty-tube count.
        /// </summary>
        internal CircuitCombination(int totalCircuitsCount, int type1CircuitsCount, int type1CircuitTubesCount, int type2CircuitsCount, int type2CircuitTubesCount, int emptyTubesCount, bool isStandardCircuit)
        {
            TotalCircuitsCount = totalCircuitsCount;
            Type1CircuitsCount = type1CircuitsCount;
            Type1CircuitTubesCount = type1CircuitTubesCount;
            Type2CircuitsCount = type2CircuitsCount;
            Type2CircuitTubesCount = type2CircuitTubesCount;
            EmptyTubesCount = emptyTubesCount;
            IsStandardCircuit = isStandardCircuit;
        }

        public override string ToString()
        {
            // Prints in yet another order: total, empty tubes, type 1 and type 2 circuit counts,
            // type 1 and type 2 tube counts, then the flag.
            return string.Format("[{0}, {1}, {2}, {3}, {4}, {5}, {6}]",
                TotalCircuitsCount, EmptyTubesCount,
                Type1CircuitsCount, Type2CircuitsCount,
                Type1CircuitTubesCount, Type2CircuitTubesCount,
                IsStandardCircuit
            );
        }

        public override bool Equals(object obj)
        {
            if (!(obj is CircuitCombination other))
                return false;

            return TotalCircuitsCount == other.TotalCircuitsCount &&
                EmptyTubesCount == other.EmptyTubesCount &&
                Type1CircuitsCount == other.Type1CircuitsCount &&
            Type2CircuitsCount == other.Type2CircuitsCount &&
                Type1CircuitTubesCount == other.Type1CircuitTubesCount &&
                Type2CircuitTubesCount == other.Type2CircuitTubesCount &&
                IsStandardCircuit == other.IsStandardCircuit;
        }

        public override int GetHashCode()
        {
            // XOR keeps equal instances on equal hashes. Counts swapped between fields, such as 2
            // and 3, also collide.
            return TotalCircuitsCount ^
                EmptyTubesCount ^
                Type1CircuitsCount ^
                Type2CircuitsCount ^
                Type1CircuitTubesCount ^
                Type2CircuitTubesCount ^
                IsStandardCircuit.GetHashCode();
        }

        public static bool operator ==(CircuitCombination a, CircuitCombination b)
        {
            // Null-aware: two nulls are equal, and a null left side equals only null. Otherwise
            // Equals decides, and its type pattern returns false for a null right side.
            if (a is not null)
                return a.Equals(b);

            return b is null;
        }

        public static bool operator !=(CircuitCombination a, CircuitCombination b) => !(a == b);
    }
}
