/*
 * Carries simulation data across an interop boundary in classes with sequential layout, Unicode
 * character marshalling and the Serializable attribute. WorkingPointInputs is a set of optional
 * inputs, most of them NaN until set, and it clones by copying its fields. RecoverySystemOutputs
 * and HeatExchangerOutputs are built internally from a RecoverySystem or a HeatExchanger and copy
 * each figure into readonly fields, so later changes to the source object don't alter those
 * fields. RecoverySystemOutputs builds one HeatExchangerOutputs per exchanger in the system's
 * graph, and each of those builds one WorkingPointOutputs per additional working point. Each child
 * array is held through a Normal GCHandle stored as an nint next to a count; properties turn the
 * handle back into the array, and finalizers free the handle.
 */
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.ComponentModel;
using QuareTro;
using static AlvaNix.Utils;

namespace ELTERIA.Interop
{
    #region Working points

    /// <summary>
    /// The input data about a single working point.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    [Serializable]
    public sealed class WorkingPointInputs : ICloneable
    {
        #region Private members

        /// <summary>
        /// Starts as Custom. Nothing in this class reads the value, so nothing here switches other
        /// fields on or off when it changes.
        /// </summary>
        private WorkingPointType type = WorkingPointType.Custom;
        private HeCalculationGoal calcGoal;
        /// <summary>
        /// Starts negative, so by the GroupId rule an instance whose group is never set counts as a
        /// stand-alone point.
        /// </summary>
        private int groupId = -1;

        // Parametri possibili in ningresso: quelli sotto sono tutti i parametri possibili, poi dal valore di type derivano quelli attivi

        //
        // Fins
        //
        private double inletTemperature = double.NaN;
        /// <summary>
        /// This and every other optional double input in the class start as NaN to mark "not
        /// given". NaN is unequal to everything, itself included, so a consumer has to test these
        /// fields with double.IsNaN; a check such as value == double.NaN is always false.
        /// </summary>
        private double inletRelHumidity = double.NaN;
        private double liquidSubcooling = double.NaN;
        private double liquidSuperheating = double.NaN;
        private double liquidInletTemp = double.NaN;
        private double capacity = double.NaN;
        private double outletAirTemp = double.NaN;

        //
        // Tubes
        //
        private double liquidCondTemp = double.NaN;
        /// <summary>
        /// The tubes-side doubles follow the same NaN convention as the fins side.
        /// </summary>
        private double liquidCondPress = double.NaN;
        /// <summary>
        /// Has no initializer, so a new instance holds the enum's zero value until
        /// LiquidFlowRateUnit is assigned.
        /// </summary>
        private TubesFlowRateUnit liquidFlowRateUnit;
        /// <summary>
        /// Defaults to OutletTemp. Both liquidFlowRate and liquidOutletTemp are kept whatever this
        /// says; the setters never clear the one that is not selected.
        /// </summary>
        private InputType liquidInputType = InputType.OutletTemp;
        private double liquidFlowRate = double.NaN;
        private double liquidOutletTemp = double.NaN;

        /// <summary>
        /// Unlike the other doubles it starts at 0.0 rather than NaN, so an unset dry air flow rate
        /// looks the same as one explicitly set to zero.
        /// </summary>
        private double dryAirFlowRate = 0.0;

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the type of the working point. If not <see cref="WorkingPointType.Custom"/> 
        /// then it provides default parameters according to <see cref="CalcGoal"/>
        /// </summary>
        [Category("01- Thermodynamic Data")]
        public WorkingPointType Type
        {
            // These accessors store and return values as given. No setter in this class checks a
            // range, a sign or NaN, and none of them touches another field.
            get => type;
            set => type = value;
        }

        /// <summary>
        /// Gets or sets the calculation goal to use when <see cref="Type"/> is not <see cref="WorkingPointType.Custom"/>.
        /// </summary>
        [Category("01- Thermodynamic Data")]
        public HeCalculationGoal CalcGoal
        {
            get => calcGoal;
            set => calcGoal = value;
        }

        /// <summary>
        /// Gets or sets the id of the group of points to which this one belongs: all points belonging 
        /// to the same group are directly comparable and they are treated as variants of the same 
        /// working point. If negative, this point will be considered as a stand-alone point and a 
        /// new id group will be created for it.
        /// </summary>
        [Category("01- Thermodynamic Data")]
        public int GroupId
        {
            get => groupId;
            set => groupId = value;
        }

        /// <summary>
        /// Gets or sets the inlet air temperature.
        /// </summary>
        [Category("01- Thermodynamic Data")]
        public double InletTemperature
        {
            get => inletTemperature;
            set => inletTemperature = value;
        }

        /// <summary>
        /// Gets or sets the inlet air relative humidity.
        /// </summary>
        [Category("01- Thermodynamic Data")]
        public double InletRelHumidity
        {
            get => inletRelHumidity;
            set => inletRelHumidity = value;
        }

        /// <summary>
        /// Gets or sets the subcooling of the working fluid.
        /// </summary>
        [Category("01- Thermodynamic Data")]
        public double LiquidSubcooling
        {
            get => liquidSubcooling;
            set => liquidSubcooling = value;
        }

        /// <summary>
        /// Gets or sets the superheating of the working fluid.
        /// </summary>
        [Category("01- Thermodynamic Data")]
        public double LiquidSuperheating
        {
            get => liquidSuperheating;
            set => liquidSuperheating = value;
        }

        /// <summary>
        /// Gets or sets the inlet temperature of the working fluid.
        /// </summary>
        [Category("01- Thermodynamic Data")]
        public double LiquidInletTemp
        {
            get => liquidInletTemp;
            set => liquidInletTemp = value;
        }

        /// <summary>
        /// Gets or sets the requested capacity.
        /// </summary>
        [Category("01- Thermodynamic Data")]
        public double Capacity
        {
            get => capacity;
            set => capacity = value;
        }

        /// <summary>
        /// Gets or sets the requested temperature of the outlet air.
        /// </summary>
        [Category("01- Thermodynamic Data")]
        public double OutletAirTemp
        {
            get => outletAirTemp;
            set => outletAirTemp = value;
        }

        /// <summary>
        /// Gets or sets the condensing temperature of the working fluid.
        /// </summary>
        [Category("01- Thermodynamic Data")]
        public double LiquidCondTemp
        {
            get => liquidCondTemp;
            set => liquidCondTemp = value;
        }

        /// <summary>
        /// Gets or sets the condensing pressure of the working fluid.
        /// </summary>
        [Category("01- Thermodynamic Data")]
        public double LiquidCondPress
        {
            get => liquidCondPress;
            set => liquidCondPress = value;
        }

        /// <summary>
        /// Has no documentation comment. Like the other setters it only stores the value and
        /// doesn't check it against LiquidOutletTemp or LiquidFlowRate.
        /// </summary>
        [Category("01- Thermodynamic Data")]
        public InputType LiquidInputType
        {
            get => liquidInputType;
            set => liquidInputType = value;
        }

        /// <summary>
        /// Gets or sets the outlet temperature of the working fluid.
        /// </summary>
        [Category("01- Thermodynamic Data")]
        public double LiquidOutletTemp
        {
            get => liquidOutletTemp;
            set => liquidOutletTemp = value;
        }

        /// <summary>
        /// Gets or sets the flow rate of the working fluid.
        /// </summary>
        [Category("01- Thermodynamic Data")]
        public double LiquidFlowRate
        {
            get => liquidFlowRate;
            set => liquidFlowRate = value;
        }

        /// <summary>
        /// Gets or sets the measurement unit of the flow rate of the working fluid.
        /// </summary>
        [Category("01- Thermodynamic Data")]
        public TubesFlowRateUnit LiquidFlowRateUnit
        {
            get => liquidFlowRateUnit;
            set => liquidFlowRateUnit = value;
        }

        /// <summary>
        /// Gets or sets the flow rate of dry air to process (kg/s).
        /// </summary>
        [Category("01- Thermodynamic Data")]
        public double DryAirFlowRate
        {
            get => dryAirFlowRate;
            set => dryAirFlowRate = value;
        }

        #endregion Public properties
        #region ICloneable interface implementation
        /// <summary>
        /// MemberwiseClone copies each field bit for bit. For the double and int fields the clone
        /// is therefore independent: changing a property on the copy leaves the source unchanged.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
        #endregion
    }

    #endregion

    #region Outputs of a simulated working point

    /// <summary>
    /// The calculated thermodynamic data about a single working point.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    [Serializable]
    public sealed class RecoverySystemOutputs
    {
        #region Private members

        // General
        private readonly double price;
        /// <summary>
        /// All figures are readonly and set only by the constructor, so the outputs stay fixed for
        /// the object's lifetime.
        /// </summary>
        private readonly double efficiency;
        private readonly double erpEfficiency;
        private readonly double erpUnbalancedEfficiency;

        // Custom outputs
        private readonly int suppliesCount;
        /// <summary>
        /// Holds a GCHandle turned into an integer rather than the array itself. It starts at Zero,
        /// so if the constructor throws before the handle is stored, the finalizer and the Supplies
        /// property still see "no handle".
        /// </summary>
        private readonly nint nativeSupplies = IntPtr.Zero;
        private readonly int exhaustsCount;
        private readonly nint nativeExhausts = IntPtr.Zero;

        #endregion

        #region Constructors

        /// <summary>
        /// Copies the system's headline figures, then walks the exchangers in the graph's key
        /// order. Each exchanger is numbered and converted to HeatExchangerOutputs, then sorted by
        /// purpose into a supply list or an exhaust list. Both lists are then snapshotted into
        /// arrays behind GC handles. The constructor changes the source exchangers, because it
        /// writes their OrderLineId.
        /// </summary>
        internal RecoverySystemOutputs(RecoverySystem rs)
        {
            // Counts every exchanger visited, supply and exhaust alike; it feeds the OrderLineId
            // numbering below.
            int index = 0;

            efficiency = (rs.Efficiency);
            erpEfficiency = (rs.ERPEfficiency);
            erpUnbalancedEfficiency = (rs.ERPUnbalancedEfficiency);
            price = (double)(rs.TotalCost);

            // Each list reserves room for the whole graph because either list could hold every
            // exchanger; only the filled part is copied out later.
            var supplies = new List<HeatExchangerOutputs>(rs.Graph.Count);
            var exhausts = new List<HeatExchangerOutputs>(rs.Graph.Count);

            foreach (var he in rs.Graph.Keys)
            {
                // Numbering starts at 1000 and runs over supplies and exhausts together. For
                // example, with keys exhaust, supply, supply, the numbers are 1000, 1001 and 1002.
                // The id is written before the purpose check, so an exchanger that triggers the
                // exception below has already been renumbered.
                he.OrderLineId = index + 1000;
                switch (he.Purpose)
                {
                    case OperationalPurpose.Exhaust:
                        exhausts.Add(he.ToHeatExchangerOutputs());
                        break;
                    case OperationalPurpose.Supply:
                    // Conditioning exchangers go to the supply side, so Supplies can hold both
                    // purposes.
                    case OperationalPurpose.Conditioning:
                        supplies.Add(he.ToHeatExchangerOutputs());
                        break;
                    default:
                        // Any other purpose aborts the whole construction; no partial outputs
                        // object is returned.
                        throw new HeatExchangerException("HeatExchangerNotSupplyOrExhaust");
                }

                index++;
            }

            // The counts are stored separately so the properties can return an empty array without
            // reading a handle.
            suppliesCount = supplies.Count;
            exhaustsCount = exhausts.Count;

            // ToArray snapshots the lists. A Normal handle keeps each array reachable without
            // pinning it until Free is called, and ToIntPtr gives the integer form kept in the
            // readonly field. A handle is allocated even when a list is empty.
            nativeSupplies = GCHandle.ToIntPtr(GCHandle.Alloc(supplies.ToArray(), GCHandleType.Normal));
            nativeExhausts = GCHandle.ToIntPtr(GCHandle.Alloc(exhausts.ToArray(), GCHandleType.Normal));
        }


        /// <summary>
        /// Frees each handle this object allocated. The arrays stay reachable for at least as long
        /// as this object lives. Any exception from FromIntPtr or Free is swallowed, so a bad
        /// handle value can't fail the finalizer.
        /// </summary>
        ~RecoverySystemOutputs()
        {
            if (nativeSupplies != IntPtr.Zero)
                try { GCHandle.FromIntPtr(nativeSupplies).Free(); } catch { }

            if (nativeExhausts != IntPtr.Zero)
                try { GCHandle.FromIntPtr(nativeExhausts).Free(); } catch { }

        }

        #endregion

        #region Public Properties

        #region General data

        /// <summary>
        /// The getters return the values captured in the constructor; they are not read again from
        /// the RecoverySystem.
        /// </summary>
        [Category("01- General Data")]
        public double Price => price;

        [Category("01- General Data")]
        public double Efficiency => efficiency;

        [Category("01- General Data")]
        public double ErpEfficiency => erpEfficiency;

        [Category("01- General Data")]
        public double ErpUnbalancedEfficiency => erpUnbalancedEfficiency;

        #endregion

        #region Heat exchangers

        /// <summary>
        /// With a zero count or no handle it returns the shared empty array. Otherwise it returns
        /// the same array instance held by the handle, not a copy, so replacing an element through
        /// the result changes what later calls return.
        /// </summary>
        [Category("02- Heat Exchangers")]
        public HeatExchangerOutputs[] Supplies => suppliesCount == 0 || nativeSupplies == IntPtr.Zero ?
                                                    Array.Empty<HeatExchangerOutputs>() :
                                                    (HeatExchangerOutputs[])GCHandle.FromIntPtr(nativeSupplies).Target;

        /// <summary>
        /// Follows the same rules as Supplies, applied to the exhaust array.
        /// </summary>
        [Category("02- Heat Exchangers")]
        public HeatExchangerOutputs[] Exhausts => exhaustsCount == 0 || nativeExhausts == IntPtr.Zero ?
                                                    Array.Empty<HeatExchangerOutputs>() :
                                                    (HeatExchangerOutputs[])GCHandle.FromIntPtr(nativeExhausts).Target;

        #endregion

        #endregion
    }

    #endregion

    #region Outputs of a heat exchanger

    /// <summary>
    /// The calculated data about a single heat exchanger.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    [Serializable]
    public sealed class HeatExchangerOutputs
    {
        #region Private members

        // General
        private readonly double price;
        private readonly double weight;
        private readonly double innerVolume;
        private readonly double exchangeSurface;
        private readonly PedCategory pedCategory;
        /// <summary>
        /// When marshalled, the string travels as a pointer to a null-terminated UTF-16 string. The
        /// empty-string initializer is replaced by he.Sign in the constructor.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        private readonly string sign = "";
        private readonly int tubesPerRowCount;
        private readonly int rowsCount;
        private readonly int circuitsCount;
        private readonly double finsPitch;
        private readonly double finnedLength;
        private readonly double finnedHeight;
        private readonly double finnedDepth;
        private readonly double overallLength;
        private readonly double overallHeight;
        private readonly double overallDepth;
        private readonly double platesThickness;
        private readonly double shouldersThickness;
        private readonly double quoteD;
        private readonly double tubesThickness;
        private readonly double finsThickness;
        /// <summary>
        /// The two interaxis values are not copied from the exchanger; the constructor computes
        /// them from the frame data.
        /// </summary>
        private readonly double interaxisX;
        private readonly double interaxisY;
        private readonly double bendsPlateFolderLength;
        private readonly double topFolderLength;
        private readonly double bottomFolderLength;
        private readonly double maxWorkingPressure;
        private readonly double maxWorkingTemperature;
        private readonly double minWorkingTemperature;

        // Headers
        private readonly int inletsCount;
        private readonly int inletsConnectionsCount;
        private readonly double inletsOD;
        private readonly int outletsCount;
        private readonly int outletsConnectionsCount;
        private readonly double outletsOD;


        // Gas circuits
        private readonly int gasCircuitsCount;
        private readonly double capillarsOD;
        private readonly double capillarsLength;
        private readonly double capillarsPressureDrop;
        private readonly double capillarsThickness;
        private readonly double distributorConnectionOD;


        // Thermodynamic data
        private readonly double finsOutletTemp;
        private readonly double finsCapacity;
        private readonly double finsCapacitySensible;
        private readonly double finsOutletHumidity;
        private readonly double finsXOutCurrent;
        private readonly double finsPressureDrop;
        private readonly double finsPressureDropDry;
        private readonly double finsDryMassFlowRate;
        private readonly double finsVelocity;
        private readonly double finsCondensate;
        private readonly double finsSensibleHeatRatio;
        private readonly double finsCapacityReserve;
        private readonly double finsDropElimPressDrop;
        private readonly double tubesPressureDrop;
        private readonly double tubesInletTemp;
        private readonly double tubesOutletTemp;
        private readonly double tubesVolFlowRate;
        private readonly double tubesMassFlowRate;
        private readonly double tubesVelocity;
        private readonly double tubesSubcooling;
        private readonly double tubesSuperHeating;
        private readonly double tubesCondensingTemp;
        private readonly double tubesCondensingPress;
        private readonly double tubesEvaporatingTemp;
        private readonly double tubesEvaporatingPress;
        private readonly double inletsFluidVelocity;
        private readonly double outletsFluidVelocity;
        private readonly double tubesVaporVelocity;
        private readonly double tubesLiquidVelocity;
        private readonly double tubesFreonPressDropInC;

        // Custom outputs
        private readonly int workingPointsCount;
        /// <summary>
        /// Uses the same handle-as-integer scheme as in RecoverySystemOutputs. It starts at Zero
        /// until the constructor stores the working-point array.
        /// </summary>
        private readonly nint nativeWorkingPoints = IntPtr.Zero;

        #endregion

        #region Constructors

        /// <summary>
        /// Copies geometry, header, circuit and thermodynamic figures from the exchanger and
        /// derives a few values from them. It then computes the X and Y interaxis through the frame
        /// data and converts each additional working point. The converted points are parked behind
        /// a GC handle.
        /// </summary>
        internal HeatExchangerOutputs(HeatExchanger he)
        {
            price = (double)(he.TotalCost);
            weight = (he.Weight);
            exchangeSurface = (he.ExchangeSurface);
            pedCategory = (he.NormsData.PedClassification.Category);
            sign = (he.Sign);
            inletsCount = he.InletsCount;
            // Only the first inlet is read for connection count and OD. The count check avoids
            // First throwing on an empty sequence. An inlet whose Header is null is not guarded
            // here, unlike in the maximum computed further down.
            inletsConnectionsCount = he.InletsCount > 0 ? he.InletsData.First().ConnectionData.Count : 0;
            inletsOD = he.InletsCount > 0 ? he.InletsData.First().Header.OD : 0;
            outletsCount = he.OutletsCount;
            outletsConnectionsCount = he.OutletsCount > 0 ? he.OutletsData.First().ConnectionData.Count : 0;
            outletsOD = he.OutletsCount > 0 ? he.OutletsData.First().Header.OD : 0;
            // Taken before the loop below, so it fixes the working-point array length; the array
            // is indexed against he.AdditionalWorkingPoints.
            workingPointsCount = he.AdditionalWorkingPoints.Count;

            finsOutletTemp = (he.ThermodynamicData.FinsSide.OutletTempCurrent);
            finsCapacity = (he.ThermodynamicData.FinsSide.CapacityDesign);
            finsPitch = (he.FinsData.FinPitch);
            finsCapacitySensible = (he.ThermodynamicData.FinsSide.CapacitySensibleCurrent);
            finsOutletHumidity = (he.ThermodynamicData.FinsSide.RHOutCurrent);
            finsXOutCurrent = (he.ThermodynamicData.FinsSide.XOutCurrent);
            finsPressureDrop = (he.ThermodynamicData.FinsSide.PressureDrop);
            finsPressureDropDry = (he.ThermodynamicData.FinsSide.PressureDropDry);
            tubesInletTemp = (he.ThermodynamicData.TubesSide.InletTemp);
            // Uses the design outlet temperature unless Utils.AreSimilar judges it close to 0.0,
            // in which case the current value is used. For example, design 0.0 and current 12.5
            // give 12.5, while design 7.0 gives 7.0. A design value that really is zero also falls
            // back to the current value.
            tubesOutletTemp = (Utils.AreSimilar(he.ThermodynamicData.TubesSide.OutletTempDesign, 0.0)
                                                                                            ? he.ThermodynamicData.TubesSide.OutletTempCurrent
                                                                                            : he.ThermodynamicData.TubesSide.OutletTempDesign);
            // Mass flow divided by the single-phase liquid density, times 1000. For example, mass
            // flow 2.0 and density 1000.0 give 2.0 / 1000.0 * 1000.0 = 2.0. This is double
            // division, so a zero density yields infinity or NaN instead of throwing.
            tubesVolFlowRate = (he.ThermodynamicData.TubesSide.MassFlowRate / he.ThermodynamicData.TubesSide.MonophaseLiquidDensity * 1000.0);
            tubesMassFlowRate = (he.ThermodynamicData.TubesSide.MassFlowRate);
            tubesPressureDrop = (he.ThermodynamicData.TubesSide.PressureDrop);
            finnedLength = (he.FinnedLength);
            finnedHeight = (he.FinnedHeight);
            finnedDepth = (he.FinnedDepth);
            overallLength = (he.OverallLength);
            overallHeight = he.OverallHeight;
            overallDepth = (he.OverallDepth);
            tubesPerRowCount = he.TubesPerRowCount;
            rowsCount = he.RowsCount;
            circuitsCount = he.CircuitsCount;
            gasCircuitsCount = he.GasCircuitsCount;
            finsDryMassFlowRate = (he.ThermodynamicData.FinsSide.DryAirFlowRate);
            finsVelocity = (he.FinsSideFaceVelocity);
            // The ratio uses design values on both sides. For example, 3.0 sensible over 4.0 total
            // gives 0.75. A zero design capacity gives NaN or infinity instead of an exception.
            finsSensibleHeatRatio = (he.ThermodynamicData.FinsSide.CapacitySensibleDesign / he.ThermodynamicData.FinsSide.CapacityDesign);
            finsCondensate = (he.ThermodynamicData.FinsSide.CondensateDesign);
            // Capillary OD and length come from the first gas circuit only; with no gas circuits
            // both are 0 rather than a call to First on an empty sequence.
            capillarsOD = he.GasCircuitsCount > 0 ? he.GasCircuitsData.First().Capillar.OD : 0;
            capillarsLength = he.GasCircuitsCount > 0 ? he.GasCircuitsData.First().CapillarsLength : 0;
            capillarsPressureDrop = (he.ThermodynamicData.TubesSide.CapillarsPressureDrop);
            tubesVelocity = (he.ThermodynamicData.TubesSide.DllOutputVelocity);
            tubesSubcooling = (he.ThermodynamicData.TubesSide.Subcooling);
            tubesSuperHeating = (he.ThermodynamicData.TubesSide.Superheating);
            tubesCondensingTemp = (he.ThermodynamicData.TubesSide.CondensingTemperature);
            tubesCondensingPress = (he.ThermodynamicData.TubesSide.CondensingPressure);
            tubesEvaporatingTemp = (he.ThermodynamicData.TubesSide.EvaporatingTemperature);
            tubesEvaporatingPress = (he.ThermodynamicData.TubesSide.EvaporatingPressure);
            innerVolume = (he.InnerVolume);
            platesThickness = (he.FrameData.Plates.Thickness);
            shouldersThickness = (he.FrameData.Shoulders.Thickness);
            finsCapacityReserve = (he.ThermodynamicData.CapacityReserve);
            quoteD = (he.QuoteD);
            inletsFluidVelocity = (he.InletsFluidVelocity);
            outletsFluidVelocity = (he.OutletsFluidVelocity);
            tubesVaporVelocity = (he.ThermodynamicData.TubesSide.TubesVaporVelocity);
            tubesLiquidVelocity = (he.ThermodynamicData.TubesSide.TubesLiquidVelocity);
            // Filled from the tubes side's TemperatureDrop, not from a pressure value.
            tubesFreonPressDropInC = (he.ThermodynamicData.TubesSide.TemperatureDrop);
            tubesThickness = (he.TubesData.Tube.Thickness);
            finsThickness = (he.FinsData.Fin.Thickness);
            finsDropElimPressDrop = (he.ThermodynamicData.FinsSide.DropElimPressDrop);
            // The folder length is the standard height of the geometry's default bend for the tube
            // in use.
            bendsPlateFolderLength = he.Geometry.DefaultBends[he.TubesData.Tube].StdHeight;
            topFolderLength = (he.FrameData.TopFolderLength);
            bottomFolderLength = (he.FrameData.BottomFolderLength);
            maxWorkingPressure = (he.OperatingConditions.MaxPressure);
            maxWorkingTemperature = (he.OperatingConditions.MaxTemp);
            minWorkingTemperature = (he.OperatingConditions.MinTemp);

            // These maxima span every inlet or outlet, with a null Header counted as OD 0. For
            // example, inlet ODs 28 and 35 give 35 here while inletsOD holds 28. The count check
            // matters because Max on an empty sequence of doubles throws.
            double maxODInlet = he.InletsCount == 0 ? 0 : he.InletsData.Select(v => v.Header == null ? 0 : v.Header.OD).Max();
            double maxODOutlet = he.OutletsCount == 0 ? 0 : he.OutletsData.Select(v => v.Header == null ? 0 : v.Header.OD).Max();
            // Extra depth is added only when a drop eliminator is fitted; _None contributes 0 to
            // the X interaxis calculation.
            double extraDepth = he.DropEliminatorData.Type == DropEliminatorType._None ? 0 : he.DropEliminatorData.DropEliminator.ExtraDepth;

            // The estimated number of fed lines is an input only to the X interaxis call. Both
            // interaxis calls return three-element tuples, and only the middle element of each is
            // kept.
            int fedCircuits = GasCircuitRules.GetEstimatedFedLinesCount(he.CircuitsCount, he.TubesPerRowCount, he.RowsCount);
            (_, interaxisX, _) = he.FrameData.GetXInteraxis(false, he.Geometry, he.WorkingPosition, he.OverallDepth, extraDepth,
                                                                he.RowsCount, he.TubesPerRowCount, he.InterlacedSectionsCount,
                                                                he.CircuitsCount, fedCircuits, maxODInlet, maxODOutlet, false);

            (_, interaxisY, _) = he.FrameData.GetYInteraxis(false, he.Geometry, he.WorkingPosition, he.RowsCount, he.TubesPerRowCount, he.CircuitsCount, maxODInlet, maxODOutlet);

            // Converts the additional working points in order, so element i here comes from
            // element i of the source list. With no points, an empty array is created and still
            // gets a handle.
            var points = new WorkingPointOutputs[workingPointsCount];
            for (int i = 0; i < points.Length; i++)
                points[i] = new WorkingPointOutputs(he.AdditionalWorkingPoints[i]);

            nativeWorkingPoints = GCHandle.ToIntPtr(GCHandle.Alloc(points, GCHandleType.Normal));
        }

        /// <summary>
        /// Frees the working-point handle. As in RecoverySystemOutputs, exceptions are swallowed so
        /// the finalizer can't fail on it.
        /// </summary>
        ~HeatExchangerOutputs()
        {
            if (nativeWorkingPoints != IntPtr.Zero)
                try { GCHandle.FromIntPtr(nativeWorkingPoints).Free(); } catch { }

        }

        #endregion

        #region Public Properties

        #region General data

        /// <summary>
        /// These getters return the snapshot taken by the constructor, not live values from the
        /// HeatExchanger.
        /// </summary>
        [Category("01- General Data")]
        public double Price => price;

        [Category("01- General Data")]
        public double Weight => weight;

        [Category("01- General Data")]
        public double InnerVolume => innerVolume;

        [Category("01- General Data")]
        public double ExchangeSurface => exchangeSurface;

        [Category("01- General Data")]
        public PedCategory PedCategory => pedCategory;

        [Category("01- General Data")]
        public string Sign => sign;

        [Category("01- General Data")]
        public double FinnedLength => finnedLength;

        [Category("01- General Data")]
        public double FinsPitch => finsPitch;

        [Category("01- General Data")]
        public double FinnedHeight => finnedHeight;

        [Category("01- General Data")]
        public double FinnedDepth => finnedDepth;

        [Category("01- General Data")]
        public double OverallLength => overallLength;

        [Category("01- General Data")]
        public double OverallHeight => overallHeight;

        [Category("01- General Data")]
        public double OverallDepth => overallDepth;

        [Category("01- General Data")]
        public int TubesPerRowCount => tubesPerRowCount;

        [Category("01- General Data")]
        public int RowsCount => rowsCount;

        [Category("01- General Data")]
        public int CircuitsCount => circuitsCount;

        [Category("01- General Data")]
        public double PlatesThickness => platesThickness;

        [Category("01- General Data")]
        public double ShouldersThickness => shouldersThickness;

        [Category("01- General Data")]
        public double QuoteD => quoteD;

        [Category("01- General Data")]
        public double TubesThickness => tubesThickness;

        [Category("01- General Data")]
        public double FinsThickness => finsThickness;

        /// <summary>
        /// Returns the middle value of the GetXInteraxis tuple computed during construction.
        /// </summary>
        [Category("01- General Data")]
        public double InteraxisX => interaxisX;

        [Category("01- General Data")]
        public double InteraxisY => interaxisY;

        [Category("01- General Data")]
        public double BendsPlateFolderLength => bendsPlateFolderLength;

        [Category("01- General Data")]
        public double TopFolderLength => topFolderLength;

        [Category("01- General Data")]
        public double BottomFolderLength => bottomFolderLength;

        [Category("01- General Data")]
        public double MaxWorkingPressure => maxWorkingPressure;

        [Category("01- General Data")]
        public double MaxWorkingTemperature => maxWorkingTemperature;

        [Category("01- General Data")]
        public double MinWorkingTemperature => minWorkingTemperature;

        #endregion

        #region Headers

        [Category("02- Headers")]
        public int InletsCount => inletsCount;

        [Category("02- Headers")]
        public int InletsConnectionsCount => inletsConnectionsCount;

        [Category("02- Headers")]
        public double InletsOD => inletsOD;

        [Category("02- Headers")]
        public int OutletsCount => outletsCount;

        [Category("02- Headers")]
        public int OutletsConnectionsCount => outletsConnectionsCount;

        [Category("02- Headers")]
        public double OutletsOD => outletsOD;

        #endregion

        #region Gas circuits

        [Category("03- Gas Circuits")]
        public int GasCircuitsCount => gasCircuitsCount;

        [Category("03- Gas Circuits")]
        public double CapillarsOD => capillarsOD;

        /// <summary>
        /// No statement in the constructor assigns this field, so it reads the field's default
        /// value.
        /// </summary>
        [Category("03- Gas Circuits")]
        public double DistributorConnectionOD => distributorConnectionOD;

        [Category("03- Gas Circuits")]
        public double CapillarsLength => capillarsLength;

        /// <summary>
        /// Likewise read from a field that no statement in the constructor assigns.
        /// </summary>
        [Category("03- Gas Circuits")]
        public double CapillarsThickness => capillarsThickness;

        #endregion

        #region ThermodynamicData

        [Category("04- Thermodynamic Data")]
        public double FinsOutletTemp { get { return finsOutletTemp; } }

        [Category("04- Thermodynamic Data")]
        public double FinsCapacity { get { return finsCapacity; } }

        [Category("04- Thermodynamic Data")]
        public double FinsCapacitySensible { get { return finsCapacitySensible; } }

        [Category("04- Thermodynamic Data")]
        public double FinsOutletHumidity { get { return finsOutletHumidity; } }

        [Category("04- Thermodynamic Data")]
        public double FinsXOutCurrent { get { return finsXOutCurrent; } }

        [Category("04- Thermodynamic Data")]
        public double FinsPressureDrop { get { return finsPressureDrop; } }

        [Category("04- Thermodynamic Data")]
        public double FinsPressureDropDry { get { return finsPressureDropDry; } }

        [Category("04- Thermodynamic Data")]
        public double FinsDryMassFlowRate { get { return finsDryMassFlowRate; } }

        [Category("04- Thermodynamic Data")]
        public double FinsVelocity { get { return finsVelocity; } }

        [Category("04- Thermodynamic Data")]
        public double FinsSensibleHeatRatio { get { return finsSensibleHeatRatio; } }

        [Category("04- Thermodynamic Data")]
        public double FinsCapacityReserve { get { return finsCapacityReserve; } }

        [Category("04- Thermodynamic Data")]
        public double FinsDropElimPressDrop { get { return finsDropElimPressDrop; } }

        [Category("04- Thermodynamic Data")]
        public double FinsCondensate { get { return finsCondensate; } }

        [Category("04- Thermodynamic Data")]
        public double TubesPressureDrop { get { return tubesPressureDrop; } }

        [Category("04- Thermodynamic Data")]
        public double TubesInletTemp { get { return tubesInletTemp; } }

        /// <summary>
        /// Returns the design-or-current outlet temperature chosen during construction.
        /// </summary>
        [Category("04- Thermodynamic Data")]
        public double TubesOutletTemp { get { return tubesOutletTemp; } }

        [Category("04- Thermodynamic Data")]
        public double TubesVolFlowRate { get { return tubesVolFlowRate; } }

        [Category("04- Thermodynamic Data")]
        public double TubesMassFlowRate { get { return tubesMassFlowRate; } }

        [Category("04- Thermodynamic Data")]
        public double TubesVelocity { get { return tubesVelocity; } }

        [Category("04- Thermodynamic Data")]
        public double CapillarsPressureDrop { get { return capillarsPressureDrop; } }

        [Category("04- Thermodynamic Data")]
        public double TubesSubcooling { get { return tubesSubcooling; } }

        [Category("04- Thermodynamic Data")]
        public double TubesSuperHeating { get { return tubesSuperHeating; } }

        [Category("04- Thermodynamic Data")]
        public double TubesCondensingTemp { get { return tubesCondensingTemp; } }

        [Category("04- Thermodynamic Data")]
        public double TubesCondensingPress { get { return tubesCondensingPress; } }

        [Category("04- Thermodynamic Data")]
        public double TubesEvaporatingTemp { get { return tubesEvaporatingTemp; } }

        [Category("04- Thermodynamic Data")]
        public double TubesEvaporatingPress { get { return tubesEvaporatingPress; } }

        [Category("04- Thermodynamic Data")]
        public double InletsFluidVelocity { get { return inletsFluidVelocity; } }

        [Category("04- Thermodynamic Data")]
        public double OutletsFluidVelocity { get { return outletsFluidVelocity; } }

        [Category("04- Thermodynamic Data")]
        public double TubesVaporVelocity { get { return tubesVaporVelocity; } }

        [Category("04- Thermodynamic Data")]
        public double TubesLiquidVelocity { get { return tubesLiquidVelocity; } }

        /// <summary>
        /// Returns the tubes-side TemperatureDrop captured at construction.
        /// </summary>
        [Category("04- Thermodynamic Data")]
        public double TubesFreonPressDropInC { get { return tubesFreonPressDropInC; } }

        #endregion

        #region Custom outputs

        /// <summary>
        /// Listed under the thermodynamic category. It returns the shared empty array when the
        /// count is zero or there is no handle; otherwise it returns the handle's own array, not a
        /// copy.
        /// </summary>
        [Category("04- Thermodynamic Data")]
        public WorkingPointOutputs[] WorkingPoints => workingPointsCount == 0 || nativeWorkingPoints == IntPtr.Zero ?
                                                        Array.Empty<WorkingPointOutputs>() :
                                                        (WorkingPointOutputs[])GCHandle.FromIntPtr(nativeWorkingPoints).Target;

        #endregion

        #endregion
    }

    #endregion
}
