using System;

namespace Renneren
{
   /// <summary>
   /// Represents the base class for external working fluid models used in heat exchanger calculations.
   /// </summary>
   /// <remarks>
   /// Use this class as a common starting point when you need to represent working fluids that exchange
   /// energy across heat exchangers, compute transport properties with temperature, humidity ratio, and pressure inputs,
   /// or create state objects from known thermodynamic pairs such as temperature and pressure or enthalpy and quality.
   /// </remarks>
   public abstract class BaseExternalFluid
   {
      /// <summary>
      /// Fluids are only created through internal factories; the type is kept so that error
      /// messages can name the fluid.
      /// </summary>
      internal BaseExternalFluid(ExternalFluidType type)
      {
         Type = type;
      }

      /// <summary>
      /// This is the type of external fluid.
      /// </summary>
      internal ExternalFluidType Type { get; }

      /// <summary>
      /// Gets a value indicating whether this external fluid supports psychrometric calculations.
      /// </summary>
      public virtual bool SupportsPsychrometrics => false;

      /// <summary>
      /// Get dew point temperature from temperature, humidity ratio and pressure.
      /// </summary>
      /// <param name="temperature">The temperature.</param>
      /// <param name="humidityRatio">The humidity ratio.</param>
      /// <param name="pressure">The pressure.</param>
      /// <returns></returns>
      public virtual double GetDewPointTemperature(double temperature, double humidityRatio, double pressure)      {
         // The base throws instead of returning a value, so callers should check
         // SupportsPsychrometrics first; only an override gives a result.
         throw CreatePsychrometricsNotSupportedException();
      }

      /// <summary>
      /// Get relative humidity (range: 0 - 1) from temperature, humidity ratio and pressure.
      /// </summary>
      /// <param name="temperature">The temperature.</param>
      /// <param name="humidityRatio">The humidity ratio.</param>
      /// <param name="pressure">The pressure.</param>
      /// <returns></returns>
      public virtual double GetRelativeHumidity(double temperature, double humidityRatio, double pressure)
      {
         throw CreatePsychrometricsNotSupportedException();
      }

      /// <summary>
      /// Gets saturation humidity from temperature and pressure.
      /// </summary>
      /// <param name="temperature">The temperature.</param>
      /// <param name="pressure">The pressure.</param>
      /// <returns></returns>
      public virtual double GetSaturationHumidity(double temperature, double pressure)
      {
         throw CreatePsychrometricsNotSupportedException();
      }

      /// <summary>
      /// Gets saturation pressure from temperature.
      /// </summary>
      /// <param name="temperature">The temperature.</param>
      /// <returns></returns>
      public virtual double GetSaturationPressure(double temperature)
      {
         throw CreatePsychrometricsNotSupportedException();
      }
      
      /// <summary>
      /// Gets humidity ratio from relative humidity, temperature and pressure.
      /// </summary>
      /// <param name="temperature">The temperature.</param>
      /// <param name="relativeHumidity">The relative humidity.</param>
      /// <param name="pressure">The pressure.</param>
      /// <returns></returns>
      public virtual double GetHumRatioFromRelHumidity(double temperature, double relativeHumidity, double pressure)
      {
         throw CreatePsychrometricsNotSupportedException();
      }

      /// <summary>
      /// Gets humidity ratio from wet bulb temperature.
      /// </summary>
      /// <param name="dryBulbTemperature">The dry bulb temperature.</param>
      /// <param name="wetBulbTemperature">The wet bulb temperature.</param>
      /// <param name="pressure">The pressure.</param>
      /// <returns></returns>
      public virtual double GetHumRatioFromWetBulbTemp(double dryBulbTemperature, double wetBulbTemperature, double pressure)
      {
         throw CreatePsychrometricsNotSupportedException();
      }

      /// <summary>
      /// Gets humidity ratio from dew point temperature.
      /// </summary>
      /// <param name="dewPointTemperature">The dew point temperature.</param>
      /// <param name="pressure">The pressure.</param>
      /// <returns></returns>
      public virtual double GetHumRatioFromDewPointTemp(double dewPointTemperature, double pressure)
      {
         throw CreatePsychrometricsNotSupportedException();
      }

      /// <summary>
      /// Gets wet bulb temperature from temperature, humidity ratio and pressure.
      /// </summary>
      /// <param name="temperature">The temperature.</param>
      /// <param name="humidityRatio">The humidity ratio.</param>
      /// <param name="pressure">The pressure.</param>
      /// <returns></returns>
      public virtual double GetWetBulbTemperature(double temperature, double humidityRatio, double pressure)
      {
         throw CreatePsychrometricsNotSupportedException();
      }

      /// <summary>
      /// Gets wet bulb temperature from temperature, relative humidity and pressure.
      /// </summary>
      /// <param name="temperature">The temperature.</param>
      /// <param name="relativeHumidity">The relative humidity.</param>
      /// <param name="pressure">The pressure.</param>
      /// <returns></returns>
      public virtual double GetWetBulbTempFromRelHumidity(double temperature, double relativeHumidity, double pressure)
      {
         throw CreatePsychrometricsNotSupportedException();
      }

      /// <summary>
      /// Gets the wet bulb temp from dew point temperature.
      /// </summary>
      /// <param name="temperature">The temperature.</param>
      /// <param name="dewPointTemperature">The dew point temperature.</param>
      /// <param name="pressure">The pressure.</param>
      /// <returns></returns>
      public virtual double GetWetBulbTempFromDewPointTemp(double temperature, double dewPointTemperature, double pressure)
      {
         throw CreatePsychrometricsNotSupportedException();
      }

      /// <summary>
      /// Gets dew point temperature from temperature and relative humidity.
      /// </summary>
      /// <param name="temperature">The temperature.</param>
      /// <param name="relativeHumidity">The relative humidity.</param>
      /// <returns></returns>
      public virtual double GetDewPointTempFromRelHumidity(double temperature, double relativeHumidity)
      {
         throw CreatePsychrometricsNotSupportedException();
      }
      
      /// <summary>
      /// Gets dew point temperature from temperature and wet bulb temperature.
      /// </summary>
      /// <param name="temperature">The temperature.</param>
      /// <param name="wetBulbTemperature">The wet bulb temperature.</param>
      /// <param name="pressure">The pressure.</param>
      /// <returns></returns>
      public virtual double GetDewPointTempFromWetBulbTemp(double temperature, double wetBulbTemperature, double pressure)
      {
         throw CreatePsychrometricsNotSupportedException();
      }

      /// <summary>
      /// Gets dry bulb temperature from enthalpy and humidity ratio.
      /// </summary>
      /// <param name="enthalpy">The enthalpy.</param>
      /// <param name="humidityRatio">The humidity ratio.</param>
      /// <returns></returns>
      public virtual double GetTemperatureFromEnthalpyAndHumRatio(double enthalpy, double humidityRatio)
      {
         throw CreatePsychrometricsNotSupportedException();
      }
      
      /// <summary>
      /// Gets humidity ratio from enthalpy and temperature.
      /// </summary>
      /// <param name="enthalpy">The enthalpy.</param>
      /// <param name="temperature">The temperature.</param>
      /// <returns></returns>
      public virtual double GetHumRatioFromEnthalpyAndTemp(double enthalpy, double temperature)
      {
         throw CreatePsychrometricsNotSupportedException();
      }

      /// <summary>
      /// Gets Prandtl number from temperature, humidity ratio and pressure.
      /// </summary>
      /// <param name="temperature">The temperature.</param>
      /// <param name="humidityRatio">The humidity ratio.</param>
      /// <param name="pressure">The pressure.</param>
      /// <returns></returns>
      public double GetPrandtlNumber(double temperature, double humidityRatio, double pressure)
      {
         // The three properties are taken at the same state, so the Prandtl number stays
         // consistent with the values a subclass returns. With viscosity 1.8e-5 Pa.s, cp 1006
         // J/kgK and conductivity 0.026 W/mK the result is about 0.70.
         double viscosity = GetDynamicViscosity(temperature, humidityRatio, pressure);
         double cp = GetSpecificHeat(temperature, humidityRatio, pressure);
         double conductivity = GetThermalConductivity(temperature, humidityRatio, pressure);
         // A zero conductivity from a subclass gives infinity or NaN here, not an exception.
         double prNumber = viscosity * cp / conductivity;

         return prNumber;
      }

      /// <summary>
      /// Gets state from temperature, humidity ratio and pressure.
      /// </summary>
      /// <param name="temp">The temperature.</param>
      /// <param name="humRatio">The humidity ratio.</param>
      /// <param name="press">The pressure.</param>
      /// <returns></returns>
      public ExternalFluidState GetStateFromTemperature(double temp, double humRatio, double press)
      {
         // The state is built directly from the given inputs, with no range check here.
         ExternalFluidState state = new ExternalFluidState(this, temp, humRatio, press);

         return state;
      }

      /// <summary>
      /// Gets state from enthalpy, humidity ratio and pressure.
      /// </summary>
      /// <param name="enthalpy">The enthalpy.</param>
      /// <param name="humRatio">The humidity ratio.</param>
      /// <param name="press">The pressure.</param>
      /// <returns></returns>
      public ExternalFluidState GetStateFromEnthalpyHumRatio(double enthalpy, double humRatio, double press)
      {
         // Temperature is solved from enthalpy first, so this throws NotSupportedException for any
         // fluid without psychrometric support.
         double temp = GetTemperatureFromEnthalpyAndHumRatio(enthalpy, humRatio);
         ExternalFluidState state = new ExternalFluidState(this, temp, humRatio, press);

         return state;
      }

      /// <summary>
      /// Gets state from enthalpy, temperature and pressure.
      /// </summary>
      /// <param name="enthalpy">The enthalpy.</param>
      /// <param name="temp">The temperature.</param>
      /// <param name="press">The pressure.</param>
      /// <returns></returns>
      public ExternalFluidState GetStateFromEnthalpyTemperature(double enthalpy, double temp, double press)
      {
         // Only the humidity ratio is derived from enthalpy; the given temperature is kept as it
         // is, and pressure is not used in the inversion.
         double humRatio = GetHumRatioFromEnthalpyAndTemp(enthalpy, temp);
         ExternalFluidState state = new ExternalFluidState(this, temp, humRatio, press);

         return state;
      }

      /// <summary>
      /// A single helper keeps every unsupported psychrometric call throwing the same exception
      /// type with the fluid type in its message.
      /// </summary>
      private NotSupportedException CreatePsychrometricsNotSupportedException()
      {
         return new NotSupportedException(string.Format(
            "Psychrometric calculations are not supported for external fluid '{0}'.",
            Type));
      }

      /// <summary>
      /// Gets density (kg/m3) from temperature, humidity ratio and pressure.
      /// </summary>
      /// <param name="temperature">The temperature.</param>
      /// <param name="humidityRatio">The humidity ratio.</param>
      /// <param name="pressure">The pressure.</param>
      /// <returns></returns>
      public abstract double GetDensity(double temperature, double humidityRatio, double pressure);

      /// <summary>
      /// Gets specific heat (J/kgK) from temperature, humidity ratio and pressure.
      /// </summary>
      /// <param name="temperature">The temperature.</param>
      /// <param name="humidityRatio">The humidity ratio.</param>
      /// <param name="pressure">The pressure.</param>
      /// <returns></returns>
      public abstract double GetSpecificHeat(double temperature, double humidityRatio, double pressure);

      /// <summary>
      /// Gets thermal conductivity (W/mK) from temperature, humidity ratio and pressure.
      /// </summary>
      /// <param name="temperature">The temperature.</param>
      /// <param name="humidityRatio">The humidity ratio.</param>
      /// <param name="pressure">The pressure.</param>
      /// <returns></returns>
      public abstract double GetThermalConductivity(double temperature, double humidityRatio, double pressure);
      
      /// <summary>
      /// Gets dynamic viscosity (Pa.s) from temperature, humidity ratio and pressure.
      /// </summary>
      /// <param name="temperature">The temperature.</param>
      /// <param name="humidityRatio">The humidity ratio.</param>
      /// <param name="pressure">The pressure.</param>
      /// <returns></returns>
      public abstract double GetDynamicViscosity(double temperature, double humidityRatio, double pressure);

      /// <summary>
      /// Gets enthalpy from temperature, humidity ratio and pressure.
      /// </summary>
      /// <param name="temperature">The temperature.</param>
      /// <param name="humidityRatio">The humidity ratio.</param>
      /// <param name="pressure">The pressure.</param>
      /// <returns></returns>
      public abstract double GetEnthalpy(double temperature, double humidityRatio, double pressure);
   }
}
