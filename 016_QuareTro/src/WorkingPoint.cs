/*
 * Holds one heat exchanger operating point: the inputs (air inlet state, dry air flow, liquid-side
 * settings, calculation goal) and the results of a calculation, tied together by an IsCalculated
 * flag. Instances come from a data reader row, a WorkingPointInputs object, two partial
 * constructors or an internal copy. SetResults fills the results from fin and tube thermodynamic
 * data and marks the point calculated. Every input setter clears that flag, so any edit after
 * SetResults marks the results stale until SetResults runs again. ToKeyValuePairs writes the same
 * column names the reader constructor reads, and ToWorkingPointInputs pairs with the inputs
 * constructor.
 */
using AlvaNix;
using CyreLix;
using Renneren;
using System;
using System.Collections.Generic;
using System.Data;
using ELTERIA.Interop;

namespace QuareTro {

    /// <summary>
    /// Serializable point whose input properties raise change notification through SetField from
    /// the ObservableObject base. Most result properties have private setters and change only in
    /// the constructors and SetResults.
    /// </summary>
    [Serializable]
    public sealed class WorkingPoint : ObservableObject {

        /// <summary>
        /// GroupId and Type are fixed at construction and are the only values GetHashCode uses.
        /// </summary>
        public int GroupId { get; }
        public WorkingPointType Type { get; }

        private HeCalculationGoal calcGoal;
        /// <summary>
        /// Every input setter follows this pattern: IsCalculated is cleared before SetField and
        /// unconditionally, so even assigning the current value marks the point as needing
        /// recalculation.
        /// </summary>
        public HeCalculationGoal CalcGoal { get => calcGoal; set { IsCalculated = false; SetField(ref calcGoal, value); } }

        private double inletTemperature;
        public double InletTemperature { get => inletTemperature; set { IsCalculated = false; SetField(ref inletTemperature, value); } }

        private double inletRelHumidity;
        public double InletRelHumidity { get => inletRelHumidity; set { IsCalculated = false; SetField(ref inletRelHumidity, value); } }

        private double dryAirFlowRate;
        public double DryAirFlowRate { get => dryAirFlowRate; set { IsCalculated = false; SetField(ref dryAirFlowRate, value); } }

        private double liquidInletTemp;
        public double LiquidInletTemp { get => liquidInletTemp; set { IsCalculated = false; SetField(ref liquidInletTemp, value); } }

        private double capacity;
        /// <summary>
        /// Capacity also raises a notification for SensibleHeatRatio, because that property is
        /// derived from it and has no setter of its own.
        /// </summary>
        public double Capacity { get => capacity; set { IsCalculated = false; SetField(ref capacity, value);
            Notify(nameof(SensibleHeatRatio)); } }

        private double outletAirTemp;
        public double OutletAirTemp { get => outletAirTemp; set { IsCalculated = false; SetField(ref outletAirTemp, value); } }

        private double liquidCondTemp;
        public double LiquidCondTemp { get => liquidCondTemp; set { IsCalculated = false; SetField(ref liquidCondTemp, value); } }

        private double liquidCondPress;
        public double LiquidCondPress { get => liquidCondPress; set { IsCalculated = false; SetField(ref liquidCondPress, value); } }

        private double liquidSubcooling;
        public double LiquidSubcooling { get => liquidSubcooling; set { IsCalculated = false; SetField(ref liquidSubcooling, value); } }

        private double liquidSuperheating;
        public double LiquidSuperheating { get => liquidSuperheating; set { IsCalculated = false; SetField(ref liquidSuperheating, value); } }

        private InputType liquidInputType;
        public InputType LiquidInputType { get => liquidInputType; set { IsCalculated = false; SetField(ref liquidInputType, value); } }

        private double liquidOutletTemp;
        public double LiquidOutletTemp { get => liquidOutletTemp; set { IsCalculated = false; SetField(ref liquidOutletTemp, value); } }

        private double liquidFlowRate;
        public double LiquidFlowRate { get => liquidFlowRate; set { IsCalculated = false; SetField(ref liquidFlowRate, value); } }

        /// <summary>
        /// Computed on each read, e.g. CapacitySens 3.2 over Capacity 4.0 gives 0.8; with Capacity
        /// at 0 the double division yields infinity or NaN rather than throwing.
        /// </summary>
        public double SensibleHeatRatio => CapacitySens / Capacity;

        private TubesFlowRateUnit liquidFlowRateUnit;
        public TubesFlowRateUnit LiquidFlowRateUnit { get => liquidFlowRateUnit; set { IsCalculated = false; SetField(ref liquidFlowRateUnit, value); } }

        /// <summary>
        /// Settable only from within the assembly; it is loaded by the reader constructor and
        /// copied by the copy constructor, but SetResults does not touch it.
        /// </summary>
        public double RevSafetyMargin { get; internal set; }

        /// <summary>
        /// Treats RevSafetyMargin as a percentage: a margin of 15 gives a ratio of 0.15.
        /// </summary>
        public double RevSafetyMarginRatio => RevSafetyMargin / 100;

        /// <summary>
        /// True after SetResults, or when a loaded record has nonzero Capacity; cleared by any
        /// input setter.
        /// </summary>
        public bool IsCalculated { get; private set; }

        /// <summary>
        /// Results of a calculation, filled by SetResults, the reader constructor or the copy
        /// constructor, and left at 0 by the other constructors.
        /// </summary>
        public double OutletRelHumidity { get; private set; }
        public double CapacitySens { get; private set; }
        public double AirPressureDrop { get; private set; }
        public double LiquidPressureDrop { get; private set; }
        public double Efficiency { get; private set; }
        public double LiquidEvapTemp { get; private set; }
        public double LiquidEvapPress { get; private set; }
        public double AirPressureDropDry { get; private set; }
        public double AirCondensate { get; private set; }
        public double LiquidTemperatureDrop { get; private set; }
        public double TubesVaporVelocity { get; private set; }
        public double TubesLiquidVelocity { get; private set; }

        public WorkingPoint(IDataReader reader) {
            // Column names here must match those produced by ToKeyValuePairs, including IdGroup
            // and CalculationGoal, which differ from the property names.
            GroupId = reader["IdGroup"].ConvertTo<int>();
            Type = reader["Type"].ConvertTo<WorkingPointType>(WorkingPointType.Custom);
            calcGoal = reader["CalculationGoal"].ConvertTo<HeCalculationGoal>();
            inletTemperature = reader["InletTemperature"].ConvertTo<double>();
            inletRelHumidity = reader["InletRelHumidity"].ConvertTo<double>();
            dryAirFlowRate = reader["DryAirFlowRate"].ConvertTo<double>();
            liquidSubcooling = reader["LiquidSubcooling"].ConvertTo<double>();
            liquidSuperheating = reader["LiquidSuperheating"].ConvertTo<double>();
            // From this column on, each value is read with an explicit second argument to
            // ConvertTo (0 or a chosen enum member), unlike the columns above.
            liquidInletTemp = reader["LiquidInletTemp"].ConvertTo<double>(0);
            capacity = reader["Capacity"].ConvertTo<double>(0);
            outletAirTemp = reader["OutletAirTemp"].ConvertTo<double>(0);
            liquidCondTemp = reader["LiquidCondTemp"].ConvertTo<double>(0);
            liquidCondPress = reader["LiquidCondPress"].ConvertTo<double>(0);
            liquidInputType = reader["LiquidInputType"].ConvertTo<InputType>(InputType.OutletTemp);
            liquidFlowRateUnit = reader["LiquidFlowRateUnit"].ConvertTo<TubesFlowRateUnit>(TubesFlowRateUnit.KgPerHour);
            liquidOutletTemp = reader["LiquidOutletTemp"].ConvertTo<double>(0);
            liquidFlowRate = reader["LiquidFlowRate"].ConvertTo<double>(0);
            OutletRelHumidity = reader["OutletRelHumidity"].ConvertTo<double>(0);
            CapacitySens = reader["CapacitySens"].ConvertTo<double>(0);
            AirPressureDrop = reader["AirPressureDrop"].ConvertTo<double>(0);
            LiquidPressureDrop = reader["LiquidPressureDrop"].ConvertTo<double>(0);
            Efficiency = reader["Efficiency"].ConvertTo<double>(0);
            RevSafetyMargin = reader["RevSafetyMargin"].ConvertTo<double>(0);
            LiquidEvapTemp = reader["LiquidEvapTemp"].ConvertTo<double>(0);
            LiquidEvapPress = reader["LiquidEvapPress"].ConvertTo<double>(0);
            AirPressureDropDry = reader["AirPressureDropDry"].ConvertTo<double>(0);
            AirCondensate = reader["AirCondensate"].ConvertTo<double>(0);
            // LiquidTemperatureDrop is stored under the column FreonPressureDropInC, and
            // ToKeyValuePairs writes it back under that same name.
            LiquidTemperatureDrop = reader["FreonPressureDropInC"].ConvertTo<double>(0);
            TubesVaporVelocity = reader["TubesVaporVelocity"].ConvertTo<double>(0);
            TubesLiquidVelocity = reader["TubesLiquidVelocity"].ConvertTo<double>(0);
            // A stored point counts as calculated when its Capacity is not similar to 0 within
            // 0.01, so a record saved with Capacity 0 loads as not calculated. The flag is set
            // last, after all fields have been written directly.
            IsCalculated = !Capacity.AreSimilar(0, 0.01, true);
        }

        /// <summary>
        /// Copies only the input values, so the results and RevSafetyMargin stay at 0 and
        /// IsCalculated stays false. ToWorkingPointInputs produces the matching object for a round
        /// trip.
        /// </summary>
        public WorkingPoint(WorkingPointInputs wpInputs) {
            GroupId = wpInputs.GroupId;
            Type = wpInputs.Type;
            calcGoal = wpInputs.CalcGoal;
            inletTemperature = wpInputs.InletTemperature;
            inletRelHumidity = wpInputs.InletRelHumidity;
            dryAirFlowRate = wpInputs.DryAirFlowRate;
            liquidSubcooling = wpInputs.LiquidSubcooling;
            liquidSuperheating = wpInputs.LiquidSuperheating;
            liquidInletTemp = wpInputs.LiquidInletTemp;
            capacity = wpInputs.Capacity;
            outletAirTemp = wpInputs.OutletAirTemp;
            liquidCondTemp = wpInputs.LiquidCondTemp;
            liquidCondPress = wpInputs.LiquidCondPress;
            liquidInputType = wpInputs.LiquidInputType;
            liquidFlowRate = wpInputs.LiquidFlowRate;
            liquidOutletTemp = wpInputs.LiquidOutletTemp;
            liquidFlowRateUnit = wpInputs.LiquidFlowRateUnit;
        }

        /// <summary>
        /// Builds a Rating point from the air inlet state alone, leaving all other numeric inputs
        /// at 0. CalcGoal is assigned through its property, which clears IsCalculated and goes
        /// through SetField, while the other values go straight to the fields.
        /// </summary>
        public WorkingPoint(int groupId, WorkingPointType workingPointType, double inletTemperature, double inletHR) {
            GroupId = groupId;
            Type = workingPointType;
            CalcGoal = HeCalculationGoal.Rating;
            this.inletTemperature = inletTemperature;
            inletRelHumidity = inletHR;
            liquidInputType = InputType.OutletTemp;
            IsCalculated = false;
        }

        /// <summary>
        /// Creates a point with GroupId -1, a Temperature goal, outlet-temperature liquid input and
        /// all numeric inputs at 0.
        /// </summary>
        public WorkingPoint(WorkingPointType type) {
            GroupId = -1;
            Type = type;
            CalcGoal = HeCalculationGoal.Temperature;
            IsCalculated = false;
            liquidInputType = InputType.OutletTemp;
        }

        /// <summary>
        /// Copies every input, every result, RevSafetyMargin and IsCalculated from the original,
        /// writing fields and private setters directly so no setter clears the copied flag.
        /// </summary>
        internal WorkingPoint(WorkingPoint original) {
            inletTemperature = original.inletTemperature;
            inletRelHumidity = original.inletRelHumidity;
            dryAirFlowRate = original.dryAirFlowRate;
            calcGoal = original.calcGoal;
            liquidSubcooling = original.liquidSubcooling;
            liquidSuperheating = original.liquidSuperheating;
            liquidInletTemp = original.liquidInletTemp;
            capacity = original.capacity;
            outletAirTemp = original.outletAirTemp;
            liquidCondTemp = original.liquidCondTemp;
            liquidCondPress = original.liquidCondPress;
            liquidInputType = original.liquidInputType;
            liquidFlowRate = original.liquidFlowRate;
            liquidFlowRateUnit = original.liquidFlowRateUnit;
            liquidOutletTemp = original.liquidOutletTemp;
            GroupId = original.GroupId;
            Type = original.Type;
            CapacitySens = original.CapacitySens;
            OutletRelHumidity = original.OutletRelHumidity;
            Efficiency = original.Efficiency;
            AirPressureDrop = original.AirPressureDrop;
            LiquidPressureDrop = original.LiquidPressureDrop;
            RevSafetyMargin = original.RevSafetyMargin;
            LiquidEvapTemp = original.LiquidEvapTemp;
            LiquidEvapPress = original.LiquidEvapPress;
            AirPressureDropDry = original.AirPressureDropDry;
            AirCondensate = original.AirCondensate;
            LiquidTemperatureDrop = original.LiquidTemperatureDrop;
            TubesVaporVelocity = original.TubesVaporVelocity;
            TubesLiquidVelocity = original.TubesLiquidVelocity;
            IsCalculated = original.IsCalculated;
        }

        /// <summary>
        /// A newId of -1 means keep this point's GroupId. Only Type, InletTemperature and
        /// InletRelHumidity carry over, through the four-argument constructor, so the clone has a
        /// Rating goal, outlet-temperature input, zero for all other inputs and no results.
        /// </summary>
        public WorkingPoint CloneInputs(int newId = -1) {
            if(newId == -1)
                newId = GroupId;
            return new WorkingPoint(newId, Type, InletTemperature, InletRelHumidity);
        }

        /// <summary>
        /// Returns false at once unless the code's numeric value is 1, 2 or 3; because &amp;&amp;
        /// short-circuits, other is not read in that case. Otherwise the air inlet, liquid inlet
        /// and air flow values must agree within 0.01 and the liquid input types must match. Only
        /// the value that type selects is then compared: outlet temperature for OutletTemp, or flow
        /// rate plus its unit for FlowRate. Any other input type yields false.
        /// </summary>
        public bool AreInputsEquals(WorkingPoint other, HeatExchangerCode code) =>
            (int)code >= 1 && (int)code <= 3 && InletTemperature.AreSimilar(other.InletTemperature, 0.01, true) && InletRelHumidity.AreSimilar(other.InletRelHumidity, 0.01, true)
            && LiquidInletTemp.AreSimilar(other.LiquidInletTemp, 0.01, true) && DryAirFlowRate.AreSimilar(other.DryAirFlowRate, 0.01, true)
            && LiquidInputType == other.LiquidInputType && ((LiquidInputType == InputType.OutletTemp && LiquidOutletTemp.AreSimilar(other.LiquidOutletTemp, 0.01, true)) ||
            (LiquidInputType == InputType.FlowRate && LiquidFlowRate.AreSimilar(other.LiquidFlowRate, 0.01, true) && LiquidFlowRateUnit == other.LiquidFlowRateUnit));

        /// <summary>
        /// eff defaults to -100 when the caller gives none. Most values go to backing fields or
        /// private setters, but LiquidOutletTemp and LiquidFlowRate go through their public
        /// setters, which clear IsCalculated. Setting IsCalculated to true must therefore stay the
        /// last step.
        /// </summary>
        public void SetResults(FinsThermodynamicData fspd, TubesThermodynamicData tspd, double eff = -100) {
            OutletRelHumidity = fspd.RHOutCurrent;
            CapacitySens = fspd.CapacitySensibleCurrent;
            AirPressureDrop = fspd.PressureDrop;
            LiquidOutletTemp = tspd.OutletTempCurrent;
            LiquidFlowRate = tspd.MassFlowRate;
            LiquidPressureDrop = tspd.PressureDrop;
            Efficiency = eff;
            LiquidEvapPress = tspd.EvaporatingPressure;
            LiquidEvapTemp = tspd.EvaporatingTemperature;
            AirCondensate = fspd.CondensateCurrent;
            AirPressureDropDry = fspd.PressureDropDry;
            LiquidTemperatureDrop = tspd.TemperatureDrop;
            TubesVaporVelocity = tspd.TubesVaporVelocity;
            TubesLiquidVelocity = tspd.TubesLiquidVelocity;
            liquidInletTemp = tspd.InletTemp;
            outletAirTemp = fspd.OutletTempCurrent;
            capacity = fspd.CapacityCurrent;
            liquidCondPress = tspd.CondensingPressure;
            liquidCondTemp = tspd.CondensingTemperature;
            IsCalculated = true;
        }

        /// <summary>
        /// Yields (type, column name, value) triples lazily, so values are read when the sequence
        /// is enumerated, not when the method is called. The names match the columns the reader
        /// constructor reads, and Type and CalcGoal are cast to int.
        /// </summary>
        public IEnumerable<(Type type, string name, object value)> ToKeyValuePairs() {
            yield return (typeof(int), "IdGroup", GroupId);
            yield return (typeof(double), nameof(InletTemperature), InletTemperature);
            yield return (typeof(double), nameof(InletRelHumidity), InletRelHumidity);
            yield return (typeof(int), nameof(Type), (int)Type);
            yield return (typeof(double), nameof(OutletAirTemp), OutletAirTemp);
            yield return (typeof(double), nameof(OutletRelHumidity), OutletRelHumidity);
            yield return (typeof(double), nameof(Capacity), Capacity);
            yield return (typeof(double), nameof(CapacitySens), CapacitySens);
            yield return (typeof(double), nameof(LiquidInletTemp), LiquidInletTemp);
            yield return (typeof(double), nameof(LiquidOutletTemp), LiquidOutletTemp);
            yield return (typeof(double), nameof(LiquidFlowRate), LiquidFlowRate);
            yield return (typeof(double), nameof(AirPressureDrop), AirPressureDrop);
            yield return (typeof(double), nameof(LiquidPressureDrop), LiquidPressureDrop);
            yield return (typeof(double), nameof(Efficiency), Efficiency);
            yield return (typeof(int), "CalculationGoal", (int)CalcGoal);
            yield return (typeof(double), nameof(LiquidCondTemp), LiquidCondTemp);
            yield return (typeof(double), nameof(LiquidCondPress), LiquidCondPress);
            yield return (typeof(double), nameof(LiquidSubcooling), LiquidSubcooling);
            yield return (typeof(double), nameof(LiquidSuperheating), LiquidSuperheating);
            yield return (typeof(double), nameof(RevSafetyMargin), RevSafetyMargin);
            yield return (typeof(double), nameof(LiquidEvapTemp), LiquidEvapTemp);
            yield return (typeof(double), nameof(LiquidEvapPress), LiquidEvapPress);
            yield return (typeof(double), nameof(AirPressureDropDry), AirPressureDropDry);
            yield return (typeof(double), nameof(AirCondensate), AirCondensate);
            // Written under the column name the reader constructor uses for LiquidTemperatureDrop.
            yield return (typeof(double), "FreonPressureDropInC", LiquidTemperatureDrop);
            yield return (typeof(double), nameof(TubesVaporVelocity), TubesVaporVelocity);
            yield return (typeof(double), nameof(TubesLiquidVelocity), TubesLiquidVelocity);
            yield return (typeof(int), nameof(LiquidInputType), LiquidInputType);
            yield return (typeof(int), nameof(LiquidFlowRateUnit), LiquidFlowRateUnit);
            yield return (typeof(double), nameof(DryAirFlowRate), DryAirFlowRate);
        }

        /// <summary>
        /// Carries inputs only, the same set the WorkingPointInputs constructor reads back;
        /// results, RevSafetyMargin and IsCalculated are left out.
        /// </summary>
        public WorkingPointInputs ToWorkingPointInputs() =>
            new WorkingPointInputs() {
                Type = Type,
                CalcGoal = CalcGoal,
                GroupId = GroupId,
                InletTemperature = InletTemperature,
                InletRelHumidity = InletRelHumidity,
                LiquidSubcooling = LiquidSubcooling,
                LiquidSuperheating = LiquidSuperheating,
                LiquidInletTemp = LiquidInletTemp,
                Capacity = Capacity,
                OutletAirTemp = OutletAirTemp,
                LiquidCondTemp = LiquidCondTemp,        
                LiquidCondPress = LiquidCondPress,
                LiquidFlowRateUnit = LiquidFlowRateUnit,
                LiquidOutletTemp = LiquidOutletTemp,
                LiquidFlowRate = LiquidFlowRate,
                LiquidInputType = LiquidInputType,
                DryAirFlowRate = DryAirFlowRate
            };

        public WorkingPointOutputs ToWorkingPointOutputs() => new WorkingPointOutputs(this);

        /// <summary>
        /// Shows inlet temperature and relative humidity separated by a space, so 25 and 50 give 25
        /// 50.
        /// </summary>
        public override string ToString() => $"{InletTemperature} {InletRelHumidity}";

        /// <summary>
        /// The same reference is equal, and null or another type is not. Otherwise IsCalculated,
        /// GroupId, Type, CalcGoal, LiquidInputType and LiquidFlowRateUnit must match exactly, and
        /// each numeric input and result, RevSafetyMargin included, must be similar within 0.01 by
        /// AreSimilar.
        /// </summary>
        public override bool Equals(object obj) =>
            obj is WorkingPoint wpObj && (ReferenceEquals(this, wpObj)
            || IsCalculated == wpObj.IsCalculated && GroupId == wpObj.GroupId && Type == wpObj.Type
            && CalcGoal == wpObj.CalcGoal && LiquidInputType == wpObj.LiquidInputType && LiquidFlowRateUnit == wpObj.LiquidFlowRateUnit
            && InletTemperature.AreSimilar(wpObj.InletTemperature, 0.01, true) && InletRelHumidity.AreSimilar(wpObj.InletRelHumidity, 0.01, true)
            && DryAirFlowRate.AreSimilar(wpObj.DryAirFlowRate, 0.01, true) && OutletAirTemp.AreSimilar(wpObj.OutletAirTemp, 0.01, true)
            && OutletRelHumidity.AreSimilar(wpObj.OutletRelHumidity, 0.01, true) && Capacity.AreSimilar(wpObj.Capacity, 0.01, true) && CapacitySens.AreSimilar(wpObj.CapacitySens, 0.01, true) && LiquidInletTemp.AreSimilar(wpObj.LiquidInletTemp, 0.01, true)
            && LiquidOutletTemp.AreSimilar(wpObj.LiquidOutletTemp, 0.01, true) && AirPressureDrop.AreSimilar(wpObj.AirPressureDrop, 0.01, true) && LiquidPressureDrop.AreSimilar(wpObj.LiquidPressureDrop, 0.01, true)
            && Efficiency.AreSimilar(wpObj.Efficiency, 0.01, true) && LiquidFlowRate.AreSimilar(wpObj.LiquidFlowRate, 0.01, true) && LiquidCondTemp.AreSimilar(wpObj.LiquidCondTemp, 0.01, true)
            && LiquidCondPress.AreSimilar(wpObj.LiquidCondPress, 0.01, true) && LiquidSubcooling.AreSimilar(wpObj.LiquidSubcooling, 0.01, true) && LiquidSuperheating.AreSimilar(wpObj.LiquidSuperheating, 0.01, true)
            && RevSafetyMargin.AreSimilar(wpObj.RevSafetyMargin, 0.01, true) && LiquidEvapTemp.AreSimilar(wpObj.LiquidEvapTemp, 0.01, true) && AirCondensate.AreSimilar(wpObj.AirCondensate, 0.01, true)
            && AirPressureDropDry.AreSimilar(wpObj.AirPressureDropDry, 0.01, true) && LiquidEvapPress.AreSimilar(wpObj.LiquidEvapPress, 0.01, true) && TubesVaporVelocity.AreSimilar(wpObj.TubesVaporVelocity, 0.01, true)
            && TubesLiquidVelocity.AreSimilar(wpObj.TubesLiquidVelocity, 0.01, true) && LiquidTemperatureDrop.AreSimilar(wpObj.LiquidTemperatureDrop, 0.01, true));

        /// <summary>
        /// Hashes only GroupId and Type, which Equals compares exactly. The tolerance-compared
        /// doubles are left out, so points that compare equal always share a hash code.
        /// </summary>
        public override int GetHashCode() => (GroupId, Type).GetHashCode();
    }
}
