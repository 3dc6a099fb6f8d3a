/*
 * Groups the fin-side and tube-side data of one exchanger with a capacity reserve and three depth
 * series, and derives outlet design values for the fin-side air. XOutDesign and HOutDesign feed
 * each other without looping. Under the Capacity and Rating goals the humidity comes from the
 * enthalpy; otherwise the enthalpy comes from the humidity. The psychrometric outlet values all
 * build on XOutDesign. The copy constructor builds new side objects and new series arrays.
 */
using System;
using System.Collections.Generic;
using System.Data;
using AlvaNix;
using CyreLix;

namespace QuareTro
{
    /// <summary>
    /// Valori termodinamici
    /// </summary>
    [Serializable]
    public sealed class ThermodynamicData : ObservableObject
    {
        private FinsThermodynamicData finsSide;
        private TubesThermodynamicData tubesSide;
        private double capacityReserve;
        private (double depth, double capacity, double temperature)[] capacityOnDepthChart;
        private (double depth, double capacity, double temperature)[] temperatureOnDepthChart;
        private (double depth, double capacity, double temperature)[] qualityOnDepthChart;
        private bool isAdvancedMode;

        /// <summary>
        /// A single static instance using the SI_D unit system serves the psychrometric conversions
        /// of every instance.
        /// </summary>
        private static readonly Psychrometrics psychro = new Psychrometrics(UnitSystem.SI_D);

        /// <summary> Valori termodinamici del lato aria </summary>
        public FinsThermodynamicData FinsSide
        {
            get => finsSide;
            internal set => SetField(ref finsSide, value);
        }

        /// <summary> Valori termodinamici di mandata </summary>
        public TubesThermodynamicData TubesSide
        {
            get => tubesSide;
            internal set => SetField(ref tubesSide, value);
        }

        /// <summary> Riserva sulla capacità di lavoro (%) </summary> 
        public double CapacityReserve
        {
            get => capacityReserve;
            internal set => SetField(ref capacityReserve, value);
        }

        /// <summary>
        /// Indica se siamo in riscaldamento (es.: condensatore water)
        /// </summary>
        public bool IsFinHeated => FinsSide.InletTemp < TubesSide.FirstInput;

        public bool IsAdvancedMode
        {
            get => isAdvancedMode;
            set => SetField(ref isAdvancedMode, value);
        }

        #region [ convenience properties ]

        public double XOutDesign
        {
            get
            {
                // IsFinHeated compares the fin inlet temperature with TubesSide.FirstInput. When
                // it holds, the inlet humidity is returned before any goal-specific rule runs.
                if (IsFinHeated)
                {
                    /// capacità insufficiente per calcolo hOut/xOut, interpretiamo la temperatura out lato alette come l'ingresso
                    return FinsSide.XIn;
                }

                switch (FinsSide.CalcGoal)
                {
                    case HeCalculationGoal.Temperature:
                        // The target outlet enthalpy is HIn plus CapacityTubesDesign×1000 divided
                        // by DryAirFlowRate/3600. It is passed with the outlet design temperature
                        // and with the pressure lowered by PressureDrop/1000.
                        var tubesDeltaHout = FinsSide.HIn + (FinsSide.CapacityTubesDesign * 1000) / (FinsSide.DryAirFlowRate / 3600);
                        // Capping the absolute value at XIn keeps the computed outlet humidity
                        // from exceeding the inlet humidity.
                        return Math.Min(FinsSide.XIn, Math.Abs(Thermodynamics.GetGasProp(ExtVectPropertyId.X, FinsSide.Fluid.Id, FinsSide.OutletTempDesign + Constants.KELVIN, FinsSide.WorkPressure - (FinsSide.PressureDrop) / 1000.0, double.NaN, double.NaN, tubesDeltaHout, FinsSide.Fluid.MolarFractionO2, FinsSide.Fluid.MolarFractionN2, FinsSide.Fluid.MolarFractionCO2, FinsSide.Fluid.MolarFractionH2O)));
                    case HeCalculationGoal.Capacity:
                        // Without a converged dry mass flow this goal throws rather than falling
                        // back to the default below.
                        if (FinsSide.HasDryMassFlowRateConverged)
                        {
                            // Humidity follows the enthalpy drop along SlopeCurrent. For example,
                            // XIn 0.010, HIn 50, HOutDesign 40 and SlopeCurrent 2.5 give (10 −
                            // 10/1000/2.5)/1000 = 0.009996.
                            return (FinsSide.XIn * 1000 - ((FinsSide.HIn - HOutDesign) / 1000 / FinsSide.SlopeCurrent)) / 1000;
                        }
                        else
                        {
                            throw new ArgumentException("XOutDesign non ha senso se non chiamato dopo la convergenza della portata massica lato alette");
                        }
                    case HeCalculationGoal.Rating:
                        // Unlike Capacity, a Rating that has not converged or has a NaN
                        // CapacityDesign does not throw.
                        if (FinsSide.HasDryMassFlowRateConverged && !double.IsNaN(FinsSide.CapacityDesign))
                        {
                            return (FinsSide.XIn * 1000 - ((FinsSide.HIn - HOutDesign) / 1000 / FinsSide.SlopeCurrent)) / 1000;
                        }
                        // Breaking out leads to the shared fallback, the smaller of XoutMax and
                        // XOutCurrent, which also serves any goal not listed.
                        break;
                }

                // default case
                return Math.Min(FinsSide.XoutMax, FinsSide.XOutCurrent);
            }
        }

        /// <summary> Umidità relativa % in uscita in condizioni di progetto </summary> 
        public double RHOutDesign => Math.Min(100, psychro.GetRelHumFromHumRatio(FinsSide.OutletTempDesign, XOutDesign, FinsSide.WorkPressure * 1000 - FinsSide.PressureDrop) * 100);

        /// <summary> Temperatura di bulbo umido out in condizioni di progetto  </summary> 
        public double TWetBulbOutDesign => psychro.GetTWetBulbFromRelHum(FinsSide.OutletTempDesign, RHOutDesign / 100, FinsSide.WorkPressure * 1000 - FinsSide.PressureDrop);

        /// <summary> Temperatura di rugiada out in condizioni di progetto  </summary> 
        public double TDewPointOutDesign => psychro.GetTDewPointFromRelHum(FinsSide.OutletTempDesign, RHOutDesign / 100);

        /// <summary> Entalpia aria while out in kJ/kg in condizioni di progetto </summary>
        public double HOutDesign
        {
            get
            {
                // Capacity and Rating derive the enthalpy from CapacityDesign and need a converged
                // dry mass flow. Any other goal uses the gas enthalpy at the outlet design
                // temperature and XOutDesign.
                if (FinsSide.CalcGoal == HeCalculationGoal.Capacity || FinsSide.CalcGoal == HeCalculationGoal.Rating)
                {
                    if (!FinsSide.HasDryMassFlowRateConverged)
                    {
                        throw new ArgumentException("HOutDesign non ha senso se non chiamato dopo la convergenza della portata massica lato alette");
                    }

                    var capacityToTransfer = FinsSide.CapacityDesign;
                    
                    if (IsFinHeated)
                    {
                        // Math.Abs drops the sign of CapacityDesign, so IsFinHeated alone decides
                        // whether the enthalpy rises or falls. HIn 50, CapacityDesign 10 and
                        // DryAirFlowRate 3,600,000 give 10×1000/3,600,000×3600 = 10, so 60 here
                        // and 40 below.
                        return FinsSide.HIn + (Math.Abs(capacityToTransfer) * 1000) / FinsSide.DryAirFlowRate * 3600;
                    }
                    else
                    {
                        return FinsSide.HIn - (Math.Abs(capacityToTransfer)* 1000) / FinsSide.DryAirFlowRate * 3600;
                    }
                }

                return Thermodynamics.GetGasHG(FinsSide.Fluid.Id, FinsSide.OutletTempDesign + Constants.KELVIN, FinsSide.WorkPressure - (FinsSide.PressureDrop / 1000.0), XOutDesign, FinsSide.Fluid.MolarFractionO2, FinsSide.Fluid.MolarFractionN2, FinsSide.Fluid.MolarFractionCO2, FinsSide.Fluid.MolarFractionH2O);
            }
        }

        #endregion

        public (double depth, double value, double temperature)[] CapacityOnDepthValues
        {
            get => capacityOnDepthChart;
            internal set => SetField(ref capacityOnDepthChart, value);
        }

        public (double depth, double value, double temperature)[] TemperaturesOnDepthValues
        {
            get => temperatureOnDepthChart;
            internal set => SetField(ref temperatureOnDepthChart, value);
        }

        public (double depth, double value, double temperature)[] QualityOnDepthValues
        {
            get => qualityOnDepthChart;
            internal set => SetField(ref qualityOnDepthChart, value);
        }

        #region [ construction ]
        /// <summary>
        /// Starts with zero capacity reserve, advanced mode off and three empty depth series rather
        /// than null ones.
        /// </summary>
        public ThermodynamicData(HeatExchangerType type, ExternalVector externalVector)
        {
            finsSide = new FinsThermodynamicData(externalVector);
            tubesSide = new TubesThermodynamicData(type);

            capacityOnDepthChart = new (double depth, double capacity, double temperature)[0];
            temperatureOnDepthChart = new (double depth, double capacity, double temperature)[0];
            qualityOnDepthChart = new (double depth, double capacity, double temperature)[0];
        }

        /// <summary>
        /// Both sides and the capacity reserve come from the same reader row. The three arrays are
        /// stored as passed, not copied, so later changes the caller makes to them show through
        /// here.
        /// </summary>
        public ThermodynamicData(IDataProvider dataProvider, IDataReader reader, (double, double, double)[] capacityOnDepthChart, (double depth, double capacity, double temperature)[] temperatureOnDepthChart, (double depth, double capacity, double temperature)[] qualityOnDepthChart)
        {
            finsSide = new FinsThermodynamicData(dataProvider, reader);
            tubesSide = new TubesThermodynamicData(dataProvider, reader);
            capacityReserve = Utils.ConvertTo<double>(reader["CapacityReserve"]);
            this.capacityOnDepthChart = capacityOnDepthChart;
            this.temperatureOnDepthChart = temperatureOnDepthChart;
            this.qualityOnDepthChart = qualityOnDepthChart;
        }

        /// <summary>
        /// The sides are rebuilt through their copy constructors and each series is cloned. Because
        /// the tuples are value types, the clones share no state with the source arrays.
        /// </summary>
        public ThermodynamicData(ThermodynamicData other)
        {
            finsSide = new FinsThermodynamicData(other.finsSide);
            tubesSide = new TubesThermodynamicData(other.tubesSide);
            capacityReserve = other.capacityReserve;
            isAdvancedMode = other.isAdvancedMode;

            capacityOnDepthChart = (ValueTuple<double, double, double>[])other.capacityOnDepthChart.Clone();
            temperatureOnDepthChart = (ValueTuple<double, double, double>[])other.temperatureOnDepthChart.Clone();
            qualityOnDepthChart = (ValueTuple<double, double, double>[])other.qualityOnDepthChart.Clone();
        }

        #endregion

        #region [ public methods ]

        public override string ToString() => FinsSide?.ToString() + " " + TubesSide?.ToString();

        /// <summary>
        /// The depth series are not compared, so instances that differ only in those arrays are
        /// equal.
        /// </summary>
        public override bool Equals(object obj) =>
            obj is ThermodynamicData other && (IsAdvancedMode == other.IsAdvancedMode &&
                                               Utils.AreSimilar(capacityReserve, other.capacityReserve) &&
                                               FinsSide.Equals(other.FinsSide) &&
                                               TubesSide.Equals(other.TubesSide));

        /// <summary>
        /// A constant hash agrees with any Equals result but puts every instance in the same hash
        /// bucket.
        /// </summary>
        public override int GetHashCode() => 0;

        /// <summary>
        /// Yields lazily: fin entries first, then tube entries, then CapacityReserve last. The flag
        /// is passed unchanged to both sides.
        /// </summary>
        public IEnumerable<(Type type, string name, object value)> ToKeyValuePairs(bool isAntiLlamaPatch)
        {
            foreach (var item in FinsSide.ToKeyValuePairs(isAntiLlamaPatch))
                yield return item;

            foreach (var item in TubesSide.ToKeyValuePairs(isAntiLlamaPatch))
                yield return item;

            yield return (typeof(double), nameof(CapacityReserve), capacityReserve);
        }

        #endregion
    }
}
