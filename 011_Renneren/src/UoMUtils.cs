namespace Renneren {

  /// <summary>
  /// A collection of utilities for dealing with unit conversions.
  /// </summary>
  internal static class UoMUtils {

    /// <summary>
    /// For example, 25 °C gives 298.15 K, and the reverse subtracts the same constant.
    /// </summary>
    private const double ZERO_CELSIUS_AS_KELVIN = 273.15;

    internal static double GetTempCelsiusToKelvin(double tC) {
      return tC + ZERO_CELSIUS_AS_KELVIN;
    }

    internal static double GetTempKelvinToCelsius(double tK) {
      return tK - ZERO_CELSIUS_AS_KELVIN;
    }

  }

}
