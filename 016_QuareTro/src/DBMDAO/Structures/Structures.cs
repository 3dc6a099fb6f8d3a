using System;
using System.Collections.Generic;
using DBMCommon.Algorithms;

// The circuit-generation inputs of the older design chain (GenerateCircuit, the TREX solvers):
// the heat exchanger as the circuit logic sees it and the catalogue rows it is built from.
namespace DBMDAO.Structures
{
    [Serializable]
    public class TubeType
    {
    }

    [Serializable]
    public class ConnectionEndType
    {
    }

    [Serializable]
    public class GeometryType
    {
        public string Name { get; set; }
        public int IdGeometryType { get; set; }
        public double TubeOD { get; set; }
        public double TubePitch { get; set; }
        public double RowPitch { get; set; }
        public bool IsLinear { get; set; }
        public double ConfettiODForFins { get; set; }
        public double ConfettiODForFrame { get; set; }
        public double StdHeadersHeightWeld { get; set; }
        public double MinHeadersHeight { get; set; }
        public double StdHeadersHeight { get; set; }
        public bool LouveredFin { get; set; }
        public bool WavyFin { get; set; }
        public int IdHeaderMaterial { get; set; }
        public int IdFrame { get; set; }
        public int IdFin { get; set; }
        public int IdTube { get; set; }
        public int FinsCoeffSet { get; set; }
        public int CertificationType { get; set; }
        public double IncrementedTubeMargin { get; set; }
        public List<TubeType> TubesForGeom { get; set; }
    }

    [Serializable]
    public class HeatExchangerType
    {
        public int IdHeatExchangerType { get; set; }
        public string Description { get; set; }
        public string Sign { get; set; }
        public int TubesMaxPdrop { get; set; }
        public string WpFirstLevelFolder { get; set; }
        public int IdDefaultIntFluid { get; set; }
        public List<ConnectionEndType> ConnectionEndTypes { get; set; }
        public bool IsED_COND_GROUP { get; set; }
        public bool HasInOutHeaders { get; set; }
        public bool HasDistributors { get; set; }
        public bool AlsoForCooling { get; set; }
        public double FinsPitch { get; set; }
        public bool HasWaterCoilWorkingPosition { get; set; }
        public bool AllowDifferentLengths { get; set; }
        public bool HasDoubleHeaders { get; set; }
    }

    [Serializable]
    public class WorkingPositionTypes
    {
        public int IdItem { get; set; }
        public int IdWP { get; set; }
        public string WpFirstLevelFolder { get; set; }
        public double GUIangle { get; set; }
        public int XAir { get; set; }
        public int YIN { get; set; }
        public bool Counterflow { get; set; }
        public bool StandardInlet { get; set; }
        public bool IsInVisibleFromFront { get; set; }
        public bool HasOppositeHeaders { get; set; }
    }

    /// <summary>
    /// The heat exchanger as the circuit logic works on it: frame, tube grid and circuits.
    /// Tubes is indexed [tube position, row position] from 0, tube 0 at the bottom.
    /// </summary>
    [Serializable]
    public class HeatExchanger
    {
        public GeometryType Geometry { get; set; }
        public HeatExchangerType Type { get; set; }
        public WorkingPositionTypes WpType { get; set; }
        public int IdWorkingPosition => WpType?.IdWP ?? 0;

        public double FinnedLength { get; set; }
        public double FinnedHeigth { get; set; }
        public double FrameHeight { get; set; }
        public double FrameWidth { get; set; }
        public double FrameShift { get; set; }
        public double getODDistrOrHeader { get; set; }

        public int RowsNumber { get; set; }
        public int TubesNumber { get; set; }
        public int CircuitsNumber { get; set; }
        public int NotNourishedBottomRowsNumber { get; set; }
        public int NotNourishedTopRowsNumber { get; set; }
        public int NotNourishedMiddleRowsNumber { get; set; }
        public int NotNourishedUntilRowsNumber { get; set; }
        public bool IncrementedTubeMargin { get; set; }
        public bool InvertRowOrder { get; set; }

        public bool Zeller { get; set; }
        public bool HighRow { get; set; }

        public int CircuitsType1 { get; set; }
        public int CircuitsType2 { get; set; }
        public int TubesCircuitsType1 { get; set; }
        public int TubesCircuitsType2 { get; set; }

        public TubeDetails[,] Tubes { get; set; }
        public List<TubeDetails> TubesList { get; set; }
        public List<CircuitDetails> CircuitsData { get; set; }
    }
}
