/*
 * Picks a settings template for a CalculationObject, which then writes its values onto the object.
 * The coil type is cast straight to SETTING_TYPES, except that a water heater in AVS mode gets the
 * AVS template. A setting type with no matching template adds warning 13 to the target instead of
 * throwing.
 */
using BradeRio.Calculations.SettingTemplates;

namespace BradeRio.Calculations
{
	class SettingsProvider
	{
		public void LoadSettingsOnTarget(CalculationObject target)
		{
			SETTING_TYPES settings = (SETTING_TYPES) target.coil_type;

			if(IsWaterHeaterAVS(target))
			{
				settings = SETTING_TYPES.WATER_HEATER_AVS;
			}

			LoadSettingsOnTarget(target, settings);
		}

		public void LoadSettingsOnTarget(CalculationObject target, SETTING_TYPES settings)
		{
			switch(settings)
			{
				case SETTING_TYPES.WATER_HEATER_DEFAULT:
					new WaterHeaterDefault().Load(target);
					break;
				case SETTING_TYPES.WATER_COOLER_DEFAULT:
					new WaterCoolerDefault().Load(target);
					break;
				case SETTING_TYPES.WATER_HEATER_AVS:
					new WaterHeaterAVS().Load(target);
					break;
				case SETTING_TYPES.WATER_HEATER_MANUAL:
					new WaterHeaterManualCalculationSettings().Load(target);
					break;
				default:
					target.warnings.Add(new Errors(13, "Failed to load settings"));
					break;
			}
		}

		private bool IsWaterHeaterAVS(CalculationObject target)
		{
			return (target.calculation_mode == CALCULATION_MODES.AVS) && (target.coil_type == COIL_TYPES.WATER_HEATER);
		}
	}
}
