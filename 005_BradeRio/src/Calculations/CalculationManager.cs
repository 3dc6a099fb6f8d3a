/*
 * Runs one coil calculation for a CalculationObject. Calculate clears old results, builds a heater
 * or cooler calculator for the coil type, runs it on inner or outer dimensions depending on
 * whether outter_length is zero, and copies the calculator's errors into the handler's
 * ErrorManager. GetResults orders and filters the calculator's output, then picks the optimal
 * coil; in COMPACT mode it also overwrites that coil's geometry from the model handler. Calculator
 * and SelectedCoilIndex persist between calls, so GetResults and GetSelectedCoil depend on an
 * earlier Calculate.
 */
using BradeRio.Calculations.Calculators;
using BradeRio.Calculations.DataObjects;

namespace BradeRio.Calculations
{
    public class CalculationManager
    {
        /// <summary>
        /// Instance of the initiator handler.
        /// </summary>
        private Handler Handler;

        /// <summary>
        /// Base calculator.
        /// </summary>
        private BaseCalculator Calculator;

        /// <summary>
        /// Selected coil index.
        /// </summary>
        private int SelectedCoilIndex = -1;

        public CalculationManager(Handler handler)
        {
            Handler = handler;
            // Errors left in the handler's ErrorManager by earlier work are dropped whenever a
            // manager is created.
            Handler.ErrorManager.Clear();
        }

        public void Calculate(CalculationObject data, COIL_TYPES index = COIL_TYPES.WATER_HEATER)
        {
            data.Results.Clear();
            data.coil_type = index;

            // InitiateCalculator must run first: it creates the Calculator that ExecuteCalculation
            // uses. It also throws on an unknown coil type, so ExecuteCalculation's switch never
            // sees one.
            InitiateCalculator(data, data.coil_type);
            ExecuteCalculation(data, data.coil_type);

            ReadCalculatorErrorsFromCalculator();

            // Called so that SelectedCoilIndex reflects this run for GetSelectedCoil; the returned
            // object is not kept here.
            GetResults();
        }

        public CalculationObject GetResults()
        {
            CalculationObject calculation = Calculator.GetResults();

            // Ordering and filtering come before selection, so the index from GetOptimalCoil
            // refers to the final list that is returned.
            calculation.Results = Calculator.OrderByModel(calculation.Results);
            calculation.Results = Calculator.RemoveBadCoils(calculation.Results);


            SelectedCoilIndex = Calculator.GetOptimalCoil(calculation.Results);

            // If the chosen coil reports a water temperature below -1000, the whole result list is
            // dropped and the selection reset to -1, so the caller sees no results.
            if (SelectedCoilIndex != -1 && calculation.Results[SelectedCoilIndex].Water.temperature < -1000)
            {
                calculation.Results.Clear();
                SelectedCoilIndex = -1;
            }

            // selected_coil must be set before calculation.GetSelectedCoil below reads it; with -1
            // that call returns null and the COMPACT override is skipped.
            calculation.selected_coil = SelectedCoilIndex;

            /**
             * This small chunk of code overrides dimensions and stuff for COMPACT models.
             * We have to do that, because when we switch on schema view, the default dimensions are calculated.
             */
            BaseResult coil = calculation.GetSelectedCoil();
            if (calculation.calculation_mode == CALCULATION_MODES.COMPACT && coil != null)
            {
                // checkModel runs before GetCurrentModelParts, which takes no model argument, so
                // the parts read are the ones current after this check.
                Handler.ModelHandler.checkModel(calculation.model, calculation.calculation_mode);
                WHModelParts modelParts = Handler.ModelHandler.GetCurrentModelParts();

                coil.Geometry.model = calculation.model;
                coil.Geometry.rows = modelParts.rows;
                coil.Geometry.flowcycles = modelParts.flowcycles;
                // The integer parts value is divided by ten, e.g. finpitchx10 of 25 gives a fin
                // pitch of 2.5.
                coil.Geometry.fin_pitch = modelParts.finpitchx10 / 10.0;
                coil.Geometry.outter_width = modelParts.width;
                coil.Geometry.outter_height = modelParts.height;
                coil.Geometry.outter_length = modelParts.length;
                coil.Geometry.connection_dn = modelParts.dn;
                coil.Geometry.connection_inches = DiameterConverter.ToInches(modelParts.dn);
            }

            return calculation;
        }

        public int GetSelectedCoil()
        {
            return SelectedCoilIndex;
        }

        private void InitiateCalculator(CalculationObject data, COIL_TYPES coil_type)
        {
            switch (coil_type)
            {
                case COIL_TYPES.WATER_HEATER:
                    Calculator = new WaterHeaterCalculator(data, Handler);
                    break;
                case COIL_TYPES.WATER_COOLER:
                    Calculator = new WaterCoolerCalculator(data, Handler);
                    break;
                default:
                    throw new System.Exception("Unknown coil type");
            }
        }

        private void ReadCalculatorErrorsFromCalculator()
        {
            Handler.ErrorManager.Add(Calculator.GetCalculationErrors());
        }

        private void ExecuteCalculation(CalculationObject data, COIL_TYPES coil_type)
        {
            switch (coil_type)
            {
                case COIL_TYPES.WATER_HEATER:
                    if (CalculateByInnerGeometrySettings(data))
                    {
                        Calculator.Automatinis("");
                    }
                    else
                    {
                        Calculator.AutomatinisOutter();
                    }

                    break;
                case COIL_TYPES.WATER_COOLER:
                    if (CalculateByInnerGeometrySettings(data))
                    {
                        Calculator.Automatinis("inner");
                    }
                    else
                    {
                        Calculator.Automatinis("outer");
                    }

                    break;
            }
        }

        private bool CalculateByInnerGeometrySettings(CalculationObject data)
        {
            // Only an outter_length of exactly zero selects the inner-dimension path; any other
            // value, negative included, uses outer dimensions.
            return data.outter_length == 0;
        }
    }
}
