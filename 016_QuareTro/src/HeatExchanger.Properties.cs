/*
 * Derives read-only figures for a heat exchanger from its tube, fin, frame, circuit and
 * thermodynamic data, and holds the main constructor. Each property is recomputed on every read;
 * nothing is cached. VaporHeaderVelocity delegates to InletsFluidVelocity or OutletsFluidVelocity,
 * which both take the velocity of the header with the smallest outer diameter. The constructor
 * chains to the shorter overload first, then sets identity fields, adds circuits and headers, and
 * only then picks a connection end for every header, so the header list must be filled before that
 * loop.
 */
using AlvaNix;
using System;
using System.Linq;

namespace QuareTro
{
    public partial class HeatExchanger : ObservableObject
    {
        /// <summary>
        /// True only when the tube is stainless and every optional part is either absent (null) or
        /// stainless. Fins also pass when tubes are bare, and the drop eliminator passes when its
        /// type is Without even if a frame is set.
        /// </summary>
        public bool IsFullStainlessSteel
        {
            get
            {
                if (TubesData.Tube.MaterialGroup ==  MaterialGroupType.Stainless_Steel 
                    &&
                    (FinsData.HasBareTubes || FinsData.Fin.MaterialGroup == MaterialGroupType.Stainless_Steel)
                    &&
                    (FrameData.Shoulders == null || FrameData.Shoulders.MaterialGroup == MaterialGroupType.Stainless_Steel)
                    &&
                    (FrameData.Plates == null || FrameData.Plates.MaterialGroup == MaterialGroupType.Stainless_Steel)
                    &&
                    (DropEliminatorData.Frame == null || DropEliminatorData.Type == DropEliminatorType.Without || DropEliminatorData.Frame.MaterialGroup == MaterialGroupType.Stainless_Steel)
                    &&
                    (FrameData.CoverBox == null || FrameData.CoverBox.MaterialGroup == MaterialGroupType.Stainless_Steel)
                    &&
                    (FrameData.DripTray == null || FrameData.DripTray.MaterialGroup == MaterialGroupType.Stainless_Steel)
                    &&
                    (FrameData.IntermediateTray == null || FrameData.IntermediateTray.MaterialGroup == MaterialGroupType.Stainless_Steel)
                    &&
                    (FrameData.HorizontalSupport == null || FrameData.HorizontalSupport.MaterialGroup == MaterialGroupType.Stainless_Steel)
                    &&
                    (FrameData.VerticalSupport == null || FrameData.VerticalSupport.MaterialGroup == MaterialGroupType.Stainless_Steel)
                    &&
                    (FrameData.CornerStiffener == null || FrameData.CornerStiffener.MaterialGroup == MaterialGroupType.Stainless_Steel)
                    )
                    return true;

                return false;
            }
        }
        /// <summary>
        /// True for any status other than the two running phases, so done does not mean successful;
        /// IsCalculationSuccessful checks for Completed.
        /// </summary>
        public bool IsCalculationDone
        {
            get { return CalculationStatus != CalculationStatus.RunningPhase1 && CalculationStatus != CalculationStatus.RunningPhase2; }
        }
        public bool IsCalculationSuccessful
        {
            get { return CalculationStatus == CalculationStatus.Completed; }
        }
        public double ExchangeSurface
        {
            get
            {
                // Correction subtracted from the tube surface, zero for bare tubes; e.g. 0.2
                // thickness, 100 fins, 4 rows, 10 tubes per row gives 0.2/1000*100*4*10 = 0.8.
                double woFeatures = FinsData.HasBareTubes ? 0.0 :
                    FinsData.Fin.Thickness / 1000.0 * FinsData.GetFinsCount(FinnedLength) * RowsCount * TubesPerRowCount;
                return (FinsData.GetExchangeSurface(Geometry, FinnedDimensions) +
                    (TubesData.GetSurface(Geometry, FinnedDimensions, FinsData.HasBareTubes) - woFeatures));
            }
        }
        public double VaporHeaderVelocity
        {
            get
            {
                // Checked before the AC/Condenser test, so a condensing coil always reports inlet
                // velocity; any other type yields 0.
                if (Type.IsCondensingCoil)
                    return InletsFluidVelocity;

                if (Type.Code == HeatExchangerCode.AC || Type.Code == HeatExchangerCode.Condenser)
                    return OutletsFluidVelocity;

                return 0.0;
            }
        }
        public double InletsFluidVelocity
        {
            get
            {
                if (InletsCount > 0)
                {
                    TubesThermodynamicData tubesTherm = ThermodynamicData.TubesSide;
                    double density;

                    if (Type.IsCondensingCoil)
                        density = tubesTherm.GetFluidDensity(Type, true);
                    else
                        density = tubesTherm.GetFluidDensity(Type, false);

                    // Mass flow is split evenly across inlets (e.g. 2.0 over 4 inlets gives 0.5
                    // per header), and the velocity reported is that of the smallest-OD header;
                    // OrderBy is stable, so equal diameters keep list order.
                    return InletsData.OrderBy(v => v.Header.OD).Select(v => v.ComputeHeaderVelocity(density, tubesTherm.MassFlowRate / InletsCount)).First();
                }

                return 0.0;
            }
        }
        public double OutletsFluidVelocity
        {
            get
            {
                if (OutletsCount > 0)
                {
                    TubesThermodynamicData tubesTherm = ThermodynamicData.TubesSide;
                    double density;

                    // AC and Condenser types ask for density with the flag set to true, mirroring
                    // the condensing-coil choice on the inlet side.
                    if (Type.Code == HeatExchangerCode.AC || Type.Code == HeatExchangerCode.Condenser)
                        density = tubesTherm.GetFluidDensity(Type, true);
                    else
                        density = tubesTherm.GetFluidDensity(Type, false);

                    return OutletsData.OrderBy(v => v.Header.OD).Select(v => v.ComputeHeaderVelocity(density, tubesTherm.MassFlowRate / OutletsCount)).First();
                }

                return 0.0;
            }
        }
        public double FinsSideFaceVelocity
        {
            get
            {
                // A zero face area skips the fins-side call and returns 0.
                if (FinnedLength * FinnedHeight == 0.0)
                    return 0.0;

                return ThermodynamicData.FinsSide.GetFaceActualVelocity(FinnedLength, FinnedHeight);
            }
        }
        public double TubesSideVelocity
        {
            get
            {
                // With no circuits the tubes-side call is skipped and 0 is returned.
                if (CircuitsCount == 0)
                    return 0.0;

                return ThermodynamicData.TubesSide.GetTubesActualVelocity(CircuitsCount, TubesData.Tube.InnerDiamAfterExpansion,
                    ThermodynamicData.TubesSide.MassFlowRate, ThermodynamicData.TubesSide.TemperatureForDensity);
            }
        }
        public int EmptyTubes
        {
            get
            {
                // No circuit assigned counts as no empty tubes.
                if (CircuitData.Circuit == null)
                    return 0;

                return CircuitData.Circuit.EmptyTubesCount;
            }
        }
        public double CircuitLength
        {
            // Multiplies the type-1 circuit tube count by the finned length and divides by 1000,
            // e.g. 12 tubes and 1500 give 18.
            get { return CircuitData.Circuit.Type1CircuitTubesCount * FinnedLength / 1000.0; }
        }
        
        internal FinsCoeff FinsCoeffsCalibration { get; private set; }

        /// <summary>
        /// Main constructor.
        /// </summary>
        public HeatExchanger(ProjectData project, Guid recoverySystemId, IDataProvider dataProvider, ProjectType projectType, OperationalPurpose purpose = OperationalPurpose.Standalone,
            HeatExchangerCode type = HeatExchangerCode.WET, int orderLineId = 0) : this(project, dataProvider, type)
        {
            RecoverySystemId = recoverySystemId;
            Validator = HeValidatorsFactory.GetInstance(projectType);           
            ProjectType = projectType;
            Purpose = purpose;
            OrderLineId = orderLineId;
            // ThermCalc and Recovery projects start from a fixed entry of WorkingPositions; all
            // other project types start UNDEFINED.
            WorkingPosition = ProjectType == ProjectType.ThermCalc || ProjectType == ProjectType.Recovery ? WorkingPositions["01110111"] : WorkingPosition.UNDEFINED;
            // A gas circuit and an inlet are added only when the type calls for them, while one
            // outlet is always added.
            if (Type.HasDistributors)
                AddGasCircuit();
            if (Type.HasInletHeaders)
                AddInlet();
            AddOutlet();

            // Assigning first connection end for each header.
            HeTypeDefaults hetDef = Type.DefaultsForInternalFluid[ThermodynamicData.TubesSide.Fluid];
            foreach (var item in HeadersData)
            {
                // ConnectionData must be initialized.
                item.ConnectionData.ConnectionEnd = item.ConnectionData.FilterFinalConnectionEnds(NormsData, OperatingConditions, Type,
                    hetDef.ConnectionEndType)
                    .OrderBy(v => v.Item.MaterialType)
                    .FirstOrDefault();
                // The norm is the first norm of the chosen end's item, or null when that item is
                // null.
                item.ConnectionData.ConnectionEndNorm = item.ConnectionData.ConnectionEnd.Item?.Norms.FirstOrDefault();
            }
        }
    }
}
