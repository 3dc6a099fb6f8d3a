using System;
using System.Collections.Generic;
using System.Linq;
using AlvaNix;
using DBMDAO.Structures;

namespace DBMCommon.Algorithms
{
    /// <summary>
    /// One tube of the grid: its indexes (from 1, as the solvers encode them) and its centre in
    /// mm, Y from the bottom of the finned height.
    /// </summary>
    [Serializable]
    public sealed class TubeDetails
    {
        public int TubePosition { get; set; }
        public int RowPosition { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    /// <summary>
    /// One circuit: the header it is fed from and its tubes in flow order.
    /// </summary>
    [Serializable]
    public sealed class CircuitDetails
    {
        public int IdHeader { get; set; }
        public List<TubeDetails> TubesData { get; set; } = new List<TubeDetails>();
    }

    /// <summary>
    /// Circuit logic of the older design chain: tube grid, circuit counts per type (through
    /// AlvaNix.CircuitRules) and the circuits' tube paths.
    /// </summary>
    public static class CircuitLogic
    {
        /// <summary>
        /// A staggered grid starts with a high row; an in-line grid has no high rows.
        /// </summary>
        public static void SetStartHigh(HeatExchanger he)
        {
            he.HighRow = !he.Geometry.IsLinear;
        }

        /// <summary>
        /// Builds the tube grid from the geometry's pitches. In a staggered grid the high rows sit
        /// half a tube pitch above the low ones.
        /// </summary>
        public static void GenerateGeometry(HeatExchanger he, bool invertRows, bool computeFinnedHeight)
        {
            double tubePitch = he.Geometry.TubePitch, rowPitch = he.Geometry.RowPitch;
            he.Tubes = new TubeDetails[he.TubesNumber, he.RowsNumber];
            for (int row = 0; row < he.RowsNumber; row++)
            {
                bool isHigh = !he.Geometry.IsLinear && ((row % 2 == 0) == he.HighRow);
                double offset = he.Geometry.IsLinear ? 0.5 : (isHigh ? 0.75 : 0.25);
                for (int tube = 0; tube < he.TubesNumber; tube++)
                {
                    he.Tubes[tube, row] = new TubeDetails
                    {
                        TubePosition = tube + 1,
                        RowPosition = (invertRows ? he.RowsNumber - row - 1 : row) + 1,
                        X = (row + 0.5) * rowPitch,
                        Y = (tube + offset) * tubePitch,
                    };
                }
            }
            if (computeFinnedHeight)
                he.FinnedHeigth = he.TubesNumber * tubePitch;
        }

        /// <summary>
        /// Splits the circuits into type 1 and type 2 as CircuitRules allows for the grid. False
        /// when no split exists. A split without type-1 tubes cannot be high efficiency.
        /// </summary>
        public static bool CalcTubesInCircuits(HeatExchanger he)
        {
            if (!CircuitRules.TryComputeCircuitData(he.RowsNumber, he.TubesNumber, he.CircuitsNumber, 4, he.FinnedLength, double.PositiveInfinity,
                    !(he.WpType?.HasOppositeHeaders ?? false), false, out CircuitCombination combination))
                return false;

            he.CircuitsNumber = combination.TotalCircuitsCount;
            he.CircuitsType1 = combination.Type1CircuitsCount;
            he.TubesCircuitsType1 = combination.Type1CircuitTubesCount;
            he.CircuitsType2 = combination.Type2CircuitsCount;
            he.TubesCircuitsType2 = combination.Type2CircuitTubesCount;
            if (he.TubesCircuitsType1 <= 0)
                he.Zeller = false;
            return true;
        }

        /// <summary>
        /// Lays the circuits along one serpentine path through the grid (across the rows, then up
        /// one tube, back across the rows), cut into the type-1 circuits then the type-2 ones, so
        /// consecutive tubes of a circuit are always neighbours. Tubes left over stay empty.
        /// </summary>
        public static List<CircuitDetails> CircuitsAutoGen(HeatExchanger he, bool generatePrank, bool testWithoutTimeOut)
        {
            if (he.Tubes == null)
                GenerateGeometry(he, he.InvertRowOrder, true);
            if (he.CircuitsType1 + he.CircuitsType2 == 0 && !CalcTubesInCircuits(he))
                return new List<CircuitDetails>();

            List<TubeDetails> path = new List<TubeDetails>(he.TubesNumber * he.RowsNumber);
            for (int tube = 0; tube < he.TubesNumber; tube++)
                for (int i = 0; i < he.RowsNumber; i++)
                    path.Add(he.Tubes[tube, tube % 2 == 0 ? i : he.RowsNumber - 1 - i]);

            IEnumerable<int> lengths = Enumerable.Repeat(he.TubesCircuitsType1, he.CircuitsType1).Concat(Enumerable.Repeat(he.TubesCircuitsType2, he.CircuitsType2));
            List<CircuitDetails> circuits = new List<CircuitDetails>();
            int start = 0;
            foreach (int length in lengths.Where(v => v > 0))
            {
                if (start + length > path.Count)
                    return new List<CircuitDetails>();
                circuits.Add(new CircuitDetails { IdHeader = 1, TubesData = path.GetRange(start, length) });
                start += length;
            }
            return circuits;
        }

        /// <summary>
        /// Rebuilds the grid and the circuits of the heat exchanger. The common head and tail
        /// flags only choose how the circuits are fed, which this layout keeps on one header.
        /// </summary>
        public static bool SetHeAndCircuitsAutoGen(HeatExchanger he, bool generatePrank, bool testWithoutTimeOut, bool[] commonFlags)
        {
            GenerateGeometry(he, he.InvertRowOrder, true);
            he.CircuitsData = CircuitsAutoGen(he, generatePrank, testWithoutTimeOut);
            return he.CircuitsData.Count > 0;
        }
    }
}
