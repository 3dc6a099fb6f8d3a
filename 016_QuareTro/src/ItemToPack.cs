/*
 * Describes one item to be packed: its dimensions, weight, packing group and code, and handling
 * flags, all fixed at creation through init-only properties, plus two index positions that can be
 * set later. The constructor reduces a connection orientation to two flags, and two computed
 * properties scale the dimensions into an area and a volume.
 */
using AlvaNix;
using System;

namespace QuareTro
{
    [Serializable]
    public sealed class ItemToPack
    {
        public int Id { get; init; }
        public AlvaNix.HeatExchangerCode Type { get; init; }
        public bool HasExternalTreatment { get; init; } = false;
        public bool HasSquareConnections { get; init; } = false;
        public bool HasUpConnections { get; init; } = false;
        public bool UseEuroPallet { get; init; } = false;
        public bool UseLoweredSkid { get; init; } = false;
        public double Length { get; init; } = 0;
        public double Height { get; init; } = 0;
        public double Width { get; init; } = 0;
        public double Weight { get; init; } = 0;

        public bool IsSinglePacking { get; init; } = false;
        public PackingStackingMode StackingMode { get; init; } = PackingStackingMode.DualLayerAllowed;

        public int PackingGroup { get; init; } = 0;
        public AlvaNix.PackingCode PackingCode { get; init; } = PackingCode.None;

        /// <summary>
        /// WidthIndex and HeightIndex are the only settable properties, so they can change after
        /// construction; nothing in this class assigns them.
        /// </summary>
        public int WidthIndex { get; set; }
        public int HeightIndex { get; set; }

        public ItemToPack() { }
        /// <summary>
        /// The depth argument is stored as Width. Any orientation other than Square, Square_45 or
        /// Triangular, including the default None, leaves both connection flags false.
        /// </summary>
        public ItemToPack(int id, double length, double height, double depth, double weight,
            bool isSinglePacking, int packingGroup, AlvaNix.PackingCode packingCode,
            AlvaNix.HeatExchangerCode type = AlvaNix.HeatExchangerCode.MonoPipeCircularCode,
            AlvaNix.ConnectionOrientation connectionsOrientation = AlvaNix.ConnectionOrientation.None,
            bool useEuroPallet = false, bool useLoweredSkid = false,
            bool hasExternalTreatment = false, PackingStackingMode stackingMode = PackingStackingMode.DualLayerAllowed)
        {
            Id = id;
            Length = length;
            Height = height;
            Width = depth;
            Weight = weight;
            IsSinglePacking = isSinglePacking;
            PackingGroup = packingGroup;
            PackingCode = packingCode;
            Type = type;
            HasExternalTreatment = hasExternalTreatment;
            HasSquareConnections = connectionsOrientation == AlvaNix.ConnectionOrientation.Square || connectionsOrientation == AlvaNix.ConnectionOrientation.Square_45;
            HasUpConnections = connectionsOrientation == AlvaNix.ConnectionOrientation.Triangular;
            UseEuroPallet = useEuroPallet;
            UseLoweredSkid = useLoweredSkid;
            StackingMode = stackingMode;
        }

        /// <summary>
        /// Example: Length 1200 and Width 800 give 1200 * 800 / 1,000,000 = 0.96.
        /// </summary>
        public double BaseContactArea { get { return Length * Width / 1_000_000; } }
        /// <summary>
        /// Example: 1200 x 1000 x 800 gives 960,000,000 / 1,000,000,000 = 0.96.
        /// </summary>
        public double Volume { get { return Length * Height * Width / 1_000_000_000; } }

        public override string ToString()
        {
            // Example: item 5 at 1200x1000x800, group 2, code None formats as "5: 1200x1000x800 -
            // G2-None".
            return $"{Id}: {Length}x{Height}x{Width} - G{PackingGroup}-{PackingCode}";
        }
    }
}
