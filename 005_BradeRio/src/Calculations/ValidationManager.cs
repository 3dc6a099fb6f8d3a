/*
 * Runs input validation for a given coil type. Each Validate or GetWarnings call builds a fresh
 * heater or cooler validator for the data passed in, so no validator state carries over between
 * calls. Validate appends the validator's errors to the ErrorManager from the constructor, which
 * is cleared only there, so errors from repeated Validate calls accumulate.
 */
using BradeRio.Calculations.Validators;
using System;
using System.Collections.Generic;

namespace BradeRio.Calculations
{
    public class ValidationManager
    {
        /// <summary>
        /// The user input validator.
        /// </summary>
        private BaseInputValidator Validator;

        /// <summary>
        /// The error manager.
        /// </summary>
        private ErrorManager error_manager;

        public ValidationManager(ErrorManager error_manager)
        {
            this.error_manager = error_manager;
            error_manager.Clear();
        }

        /// <summary>
        /// Loads up the validator.
        /// </summary>
        private void Load(CalculationObject Data, Handler handler, COIL_TYPES CoilType, bool need_to_validate_model = false)
        {
            switch (CoilType)
            {
                case COIL_TYPES.WATER_HEATER:
                    Validator = new WaterHeaterInputValidator(Data, handler, need_to_validate_model);
                    break;
                case COIL_TYPES.WATER_COOLER:
                    Validator = new WaterCoolerInputValidator(Data, handler, need_to_validate_model);
                    break;
                default:
                    // An unknown coil type throws here, before any validation runs or any error is
                    // recorded.
                    throw new Exception("Unknown coil type");
            }
        }

		/// <summary>
		/// Validates the input by specified coil type.
		/// </summary>
		/// <param name="Data"></param>
		/// <param name="handler"></param>
		/// <param name="CoilType"></param>
		/// <param name="model_error"></param>
		/// <returns></returns>
		public bool Validate(CalculationObject Data, Handler handler, COIL_TYPES CoilType, bool model_error = false)
        {
            Load(Data, handler, CoilType, model_error);
            bool result = Validator.Validate();
            error_manager.Add(Validator.GetErrors());

            return result;
        }

		public List<int> GetWarnings(CalculationObject Data, Handler handler, COIL_TYPES coilType)
		{
			Load(Data, handler, coilType, false);
			// Warnings are checked with model validation off, and nothing is added to the error
			// manager.
			return Validator.CheckWarnings();
		}
    }
}
