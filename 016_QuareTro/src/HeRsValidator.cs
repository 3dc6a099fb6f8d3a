/*
 * Validates a heat exchanger for a RichSelect request. After the base checks it adds outcomes for
 * fin-side air flow, for inlet humidity against limits derived from inlet temperature and
 * pressure, and for air temperature against freezing point and operating limits. It also checks
 * frame thickness once a calculation has completed. The result is false if the base fails or if
 * any Error is in the collection, including errors added before the call. A separate method checks
 * the relative humidity of each additional working point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlvaNix;
using Renneren;
using CyreLix;

namespace QuareTro
{
    public sealed class HeRsValidator : BaseHeatExchangerValidator
    {
        #region Attributes

        /// <summary>
        /// Created on the first read of Instance, and the private constructor makes that property
        /// the only source.
        /// </summary>
        private static HeRsValidator instance;
        #endregion

        #region Public properties

        public static HeRsValidator Instance
        {
            get
            {
                if (instance == null)
                    instance = new HeRsValidator();
                return instance;
            }
        }
        #endregion

        #region Constructor

        private HeRsValidator() { }
        #endregion

        #region Public methods

        /// <summary>
        /// Validates the data of the specified heat exchanger for which a RichSelect validation 
        /// request was issued.
        /// </summary>
        /// <param name="he">HeatExchanger containing the data to validate.</param>
        /// <param name="outcomes">List that needs to be filled with the type of outcome (see ValidationOutcome for strings) with all the messages 
        /// and errors encountered during validation (containg message code and formatters string array). This list might contain warnings 
        /// despite the heat exchanger being valid (if the boolean returned is true). These strings will be eventually used to create alert messages 
        /// for the user.</param>
        public override bool Validate(HeatExchanger he, ICollection<ValidationOutcome> outcomes, Func<string> heIdentifierGetter)
        {
            bool result = base.Validate(he, outcomes, heIdentifierGetter);
            // The identifier is read once and reused for most outcomes; only the frame check calls
            // the getter again.
            string heIdentifier = heIdentifierGetter?.Invoke();

            #region Flow rate

            FinsThermodynamicData finModel = he.ThermodynamicData.FinsSide;
            
            // A zero or negative dry air flow rate is an error.
            if (he.ThermodynamicData.FinsSide.DryAirFlowRate <= 0)
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationAirFlowRateZero", heIdentifier));
            #endregion

            #region Inlet humidity

            // Defaults to 1 and is replaced by a temperature-dependent value when the inlet
            // temperature is 87 or more. It feeds only the upper humidity-ratio bound.
            double minHredOfMaxGasHumidity = 1;

            if (finModel.InletTemp >= 87)
                minHredOfMaxGasHumidity = 19055.766 * Math.Pow(0.9732, finModel.InletTemp + Constants.KELVIN);

            // The upper bound is multiplied by 1000. The lower value, computed with 0.01 in the
            // same argument position, is left unscaled and is used only for the dew point limit.
            double maxGasHumidity = Thermodynamics.GetGasXofTPr(finModel.Fluid.Id, finModel.InletTemp + Constants.KELVIN, finModel.WorkPressure, minHredOfMaxGasHumidity, double.NaN, double.NaN, double.NaN, double.NaN) * 1000;
            double minGasHumidity = Thermodynamics.GetGasXofTPr(finModel.Fluid.Id, finModel.InletTemp + Constants.KELVIN, finModel.WorkPressure, 0.01, double.NaN, double.NaN, double.NaN, double.NaN);

            //Check coherence of humidity depending on humidity type
            switch (he.ThermodynamicData.FinsSide.InletHumidityType)
            {
                case HumidityInputType.RelHumidity:
                    // Each humidity type is checked against its own range with its own tolerance
                    // argument, and a type not listed here is not checked at all.
                    if (!Utils.IsBetween(finModel.InletHumidity, 0, 100.0, 0.01))
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationRelHumidityOutOfRange", heIdentifier));
                    break;
                case HumidityInputType.HumidityRatio:
                    if (!Utils.IsBetween(finModel.InletHumidity, 0, maxGasHumidity, 0.1))
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationAbsHumidityOutOfRange", heIdentifier));
                    break;
                case HumidityInputType.DewPointTemp:
                    // The lower dew point bound is the dew point at minGasHumidity, converted back
                    // from Kelvin, and the upper bound is the inlet temperature.
                    double minTemp = Thermodynamics.GetGasTdp(finModel.Fluid.Id, finModel.WorkPressure, minGasHumidity, double.NaN, double.NaN, double.NaN, double.NaN) - Constants.KELVIN;
                    if (!Utils.IsBetween(finModel.InletHumidity, minTemp, finModel.InletTemp, 0.01))
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationDewPointOutOfRange", heIdentifier));
                    break;
                case HumidityInputType.WetBulbTemp:
                    // The wet bulb value must lie between the wet bulb temperature computed for
                    // the inlet temperature with 1 as the second argument and the inlet
                    // temperature itself.
                    double minWBT = ThermoUtilities.GetWetBulbTemperature(finModel.InletTemp, 1);
                    if (!Utils.IsBetween(finModel.InletHumidity, minWBT, finModel.InletTemp, 0.01))
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationWetBulbOutOfRange", heIdentifier));
                    break;
            }
            #endregion

            #region Air Temperature

            // Air colder than the tube fluid's freezing point only warns, whereas air outside the
            // operating temperature range is an error.
            if (he.ThermodynamicData.FinsSide.InletTemp < he.ThermodynamicData.TubesSide.FluidFreezingPoint)
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "ValidationFreezingPointOutOfRange", heIdentifier));

            if (he.ThermodynamicData.FinsSide.InletTemp < he.OperatingConditions.MinTemp ||
                he.ThermodynamicData.FinsSide.InletTemp > he.OperatingConditions.MaxTemp)
                outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationTemperatureOutOfRange", heIdentifier));
            #endregion

            #region Frame General Size Validation

            // Frame thickness is checked only after a completed calculation with a positive
            // weight, and then only when thickness is automatic.
            if (he.CalculationStatus == CalculationStatus.Completed && he.Weight > 0)
            {
                (double minShoulderThickness, double minPlateThickness) = he.FrameData.GetMinimumFrameThickness(he.TubesData.Tube.Material.Type, he.Weight, he.FinnedLength, he.RowsCount);

                if (he.FrameData.IsFrameAutoThickness)
                {
                    if (he.FrameData.Plates.Thickness < minPlateThickness || he.FrameData.Shoulders.Thickness < minShoulderThickness)
                        outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "FrameThicknessTooSmallAuto",
                            heIdentifierGetter?.Invoke()));
                }
            }
            #endregion

            return result && outcomes.All(v => v.Outcome != ValidationOutcomeCode.Error);
        }

        /// <summary>
        /// Does not call the base validator. Each additional working point whose relative humidity
        /// is outside 0 to 100 adds its own error and makes the result false. An empty list returns
        /// true.
        /// </summary>
        public override bool ValidateWorkingPoints(HeatExchanger he, ICollection<ValidationOutcome> outcomes, Func<string> heIdentifierGetter)
        {
            bool result = true;
            string heIdentifier = heIdentifierGetter?.Invoke();

            foreach (var item in he.AdditionalWorkingPoints)
            {
                if (!Utils.IsBetween(item.InletRelHumidity, 0, 100.0, 0.01))
                {
                    outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "ValidationRelHumidityOutOfRange", heIdentifier));
                    result = false;
                }
            }

            return result;
        }
        #endregion
    }
}
