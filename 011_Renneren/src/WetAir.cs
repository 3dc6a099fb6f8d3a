using Renneren.Utilities;

namespace Renneren
{
   /// <summary>
   /// Provides transport-property calculations for moist air used by external Renneren fluid models.
   /// </summary>
   /// <remarks>
   /// Moist air properties are correlated as functions of air temperature and humidity ratio.
   /// The humidity ratio is the fourth state variable required to distinguish dry air from moist air.
   /// <para>Example: calculate moist air density at 35 °C... dryAir.GetDensity(35.0, 0.013, 101325)</para>
   /// <para>Example: psychrometric air properties at 35 °C... dryAir.GetHumRatioFromDewPointTemp(30.0, 101325)</para>
   /// </remarks>
   internal sealed class WetAir : BaseExternalFluid
   {
      /// <summary>
      /// This class requires temperature you want to compute the transport property of, humidity ratio and pressure.
      /// </summary>
      internal WetAir()
         : base(ExternalFluidType.Air)
      {
      }

      /// <summary>
      /// Gets a value indicating whether this external fluid supports psychrometric calculations.
      /// </summary>
      public override bool SupportsPsychrometrics => true;

      #region Abstract methods

      /// <summary>
      /// Gets moist air density (kg/m3) from temperature, humidity ratio and pressure.
      /// </summary>
      /// <param name="temp">The temperature.</param>
      /// <param name="humRatio">The humidity ratio.</param>
      /// <param name="press">The pressure.</param>
      /// <returns></returns>
      public override double GetDensity(double temp, double humRatio, double press)
      {
         // Density is the only property here that depends on humidity ratio and pressure together.
         double airDensity = AirUtils.GetMoistAirDensity(temp, humRatio, press);

         return airDensity;
      }

      /// <summary>
      /// Gets the moist-air specific heat.
      /// </summary>
      public override double GetSpecificHeat(double temp, double humRatio, double press)
      {
         // Specific heat is the central difference of enthalpy over plus and minus 0.01, so it
         // always stays consistent with GetEnthalpy. For a linear enthalpy such as 1006·t per kg
         // of dry air the result is exactly 1006.
         double deltaTemp = 0.01;
         double enthalpyHigh = AirUtils.GetMoistAirEnthalpy(temp + deltaTemp, humRatio);
         double enthalpyLow = AirUtils.GetMoistAirEnthalpy(temp - deltaTemp, humRatio);
         // Dividing by 1 + humRatio turns a value per kg of dry air into one per kg of moist air.
         // With W = 0.01, a slope of 1026 J/kgK becomes about 1015.8. Pressure is not used.
         double specificHeat = (enthalpyHigh - enthalpyLow) / (2.0 * deltaTemp) / (1.0 + humRatio);

         return specificHeat;
      }

      /// <summary>
      /// Gets thermal conductivity (W/mK) for moist air from temperature, humidity ratio and pressure.
      /// </summary>
      public override double GetThermalConductivity(double temp, double humRatio, double press)
      {
         // Conductivity here depends on temperature only; humidity ratio and pressure are accepted
         // but ignored.
         double thermalConductivity = AirUtils.GetThermalConductivity(temp);

         return thermalConductivity;
      }

      /// <summary>
      /// Gets dynamic viscosity (Pa.s) for moist air from temperature, humidity ratio and pressure.
      /// </summary>
      public override double GetDynamicViscosity(double temp, double humRatio, double press)
      {
         // Viscosity likewise depends on temperature only, which keeps the Prandtl number
         // independent of humidity apart from cp.
         double dynamicViscosity = AirUtils.GetDynamicViscosity(temp);

         return dynamicViscosity;
      }

      /// <summary>
      /// Gets enthalpy of moist air from temperature, humidity ratio and pressure.
      /// </summary>
      /// <param name="temp">The temperature.</param>
      /// <param name="humRatio">The humidity ratio.</param>
      /// <param name="press">The pressure.</param>
      /// <returns></returns>
      public override double GetEnthalpy(double temp, double humRatio, double press)
      {
         // Enthalpy ignores pressure, so states at different pressures with the same temperature
         // and humidity ratio give the same value.
         double enthalpy = AirUtils.GetMoistAirEnthalpy(temp, humRatio);

         return enthalpy;
      }
      #endregion

      #region Psychrometric methods

      /// <summary>
      /// Gets dew point temperature from temperature, humidity ratio and pressure.
      /// </summary>
      /// <param name="temp">The temperature.</param>
      /// <param name="humRatio">The humidity ratio.</param>
      /// <param name="press">The pressure.</param>
      /// <returns></returns>
      public override double GetDewPointTemperature(double temp, double humRatio, double press)
      {
         return AirUtils.GetTDewPointFromHumRatio(temp, humRatio, press);
      }

      /// <summary>
      /// Gets relative humidity (range: 0 - 1) from temperature, humidity ratio and pressure.
      /// </summary>
      /// <param name="temp">The temperature.</param>
      /// <param name="humRatio">The humidity ratio.</param>
      /// <param name="press">The pressure.</param>
      /// <returns></returns>
      public override double GetRelativeHumidity(double temp, double humRatio, double press)
      {
         return AirUtils.GetRelHumFromHumRatio(temp, humRatio, press);
      }

      /// <summary>
      /// Gets saturation humidity from temperature and pressure.
      /// </summary>
      /// <param name="temp">The temperature.</param>
      /// <param name="press">The pressure.</param>
      /// <returns></returns>
      public override double GetSaturationHumidity(double temp, double press)
      {
         return AirUtils.GetSatHumRatio(temp, press);
      }

      /// <summary>
      /// Gets saturation pressure from temperature.
      /// </summary>
      /// <param name="temp">The temperature.</param>
      /// <returns></returns>
      public override double GetSaturationPressure(double temp)
      {
         return AirUtils.GetSatVapPres(temp);
      }
      
      /// <summary>
      /// Gets humidity ratio from relative humidity, temperature and pressure.
      /// </summary>
      /// <param name="temp">The temperature.</param>
      /// <param name="relativeHumidity">Relative humidity (range: 0 - 1).</param>
      /// <param name="press">The pressure.</param>
      /// <returns></returns>
      public override double GetHumRatioFromRelHumidity(double temp, double relativeHumidity, double press)
      {
         return AirUtils.GetHumRatioFromRelHum(temp, relativeHumidity, press);
      }

      /// <summary>
      /// Gets humidity ratio from wet bulb temperature.
      /// </summary>
      /// <param name="dryBulbTemp">The dry bulb temperature.</param>
      /// <param name="wetBulbTemp">The wet bulb temperature.</param>
      /// <param name="press">The pressure.</param>
      /// <returns></returns>
      public override double GetHumRatioFromWetBulbTemp(double dryBulbTemp, double wetBulbTemp, double press)
      {
         return AirUtils.GetHumRatioFromTWetBulb(dryBulbTemp, wetBulbTemp, press);
      }

      /// <summary>
      /// Gets humidity ratio from dew point temperature.
      /// </summary>
      /// <param name="dewPointTemp">The dew point temperature.</param>
      /// <param name="press">The pressure.</param>
      /// <returns></returns>
      public override double GetHumRatioFromDewPointTemp(double dewPointTemp, double press)
      {
         return AirUtils.GetHumRatioFromTDewPoint(dewPointTemp, press);
      }

      /// <summary>
      /// Gets wet bulb temperature from temperature, humidity ratio and pressure.
      /// </summary>
      /// <param name="temp">The temperature.</param>
      /// <param name="humRatio">The humidity ratio.</param>
      /// <param name="press">The pressure.</param>
      /// <returns></returns>
      public override double GetWetBulbTemperature(double temp, double humRatio, double press)
      {
         return AirUtils.GetTWetBulbFromHumRatio(temp, humRatio, press);
      }

      /// <summary>
      /// Gets wet bulb temperature from temperature, relative humidity and pressure.
      /// </summary>
      /// <param name="temp">The temperature.</param>
      /// <param name="relativeHumidity">Relative humidity (range: 0 - 1).</param>
      /// <param name="press">The pressure.</param>
      /// <returns></returns>
      public override double GetWetBulbTempFromRelHumidity(double temp, double relativeHumidity, double press)
      {
         return AirUtils.GetTWetBulbFromRelHum(temp, relativeHumidity, press);
      }

      /// <summary>
      /// Gets the wet bulb temp from dew point temperature.
      /// </summary>
      /// <param name="temp">The temperature.</param>
      /// <param name="dewPointTemp">The dew point temperature.</param>
      /// <param name="press">The pressure.</param>
      /// <returns></returns>
      public override double GetWetBulbTempFromDewPointTemp(double temp, double dewPointTemp, double press)
      {
         return AirUtils.GetTWetBulbFromTDewPoint(temp, dewPointTemp, press);
      }

      /// <summary>
      /// Gets dew point temperature from temperature and relative humidity.
      /// </summary>
      /// <param name="temp">The temperature.</param>
      /// <param name="relativeHumidity">Relative humidity (range: 0 - 1).</param>
      /// <returns></returns>
      public override double GetDewPointTempFromRelHumidity(double temp, double relativeHumidity)
      {
         // Unlike the other dew point conversions, this one takes no pressure.
         return AirUtils.GetTDewPointFromRelHum(temp, relativeHumidity);
      }

      /// <summary>
      /// Gets dew point temperature from temperature and wet bulb temperature.
      /// </summary>
      /// <param name="temp">The temperature.</param>
      /// <param name="wetBulbTemp">The wet bulb temperature.</param>
      /// <param name="press">The pressure.</param>
      /// <returns></returns>
      public override double GetDewPointTempFromWetBulbTemp(double temp, double wetBulbTemp, double press)
      {
         return AirUtils.GetTDewPointFromTWetBulb(temp, wetBulbTemp, press);
      }

      /// <summary>
      /// Gets dry bulb temperature from enthalpy and humidity ratio.
      /// </summary>
      /// <param name="enthalpy">The enthalpy.</param>
      /// <param name="humRatio">The humidity ratio.</param>
      /// <returns></returns>
      public override double GetTemperatureFromEnthalpyAndHumRatio(double enthalpy, double humRatio)
      {
         // This inversion is what GetStateFromEnthalpyHumRatio in the base class depends on.
         return AirUtils.GetTDryBulbFromEnthalpyAndHumRatio(enthalpy, humRatio);
      }
      
      /// <summary>
      /// Gets humidity ratio from enthalpy and temperature.
      /// </summary>
      /// <param name="enthalpy">The enthalpy.</param>
      /// <param name="temp">The temperature.</param>
      /// <returns></returns>
      public override double GetHumRatioFromEnthalpyAndTemp(double enthalpy, double temp)
      {
         return AirUtils.GetHumRatioFromEnthalpyAndTDryBulb(enthalpy, temp);
      }

      #endregion
   }
}
