using System;

namespace braretia.Eng.Renrorix
{
    /// <summary>
    /// Moist-air state (Mollier h-x chart) for the ELH worker: humidity ratio from relative humidity
    /// and back, at temperature T and total pressure P in kPa. Saturation pressure over water (T >= 0 °C)
    /// and over ice (T &lt; 0 °C) after Hyland and Wexler; humidity ratio in g water per kg dry air.
    /// iDigits is the number of decimals the result is rounded to.
    /// </summary>
    internal static class CMollier
    {
        public enum MOL_TEMPERATURE { molCelsius }

        private const double MW_RATIO = 0.621945;   // molar mass water / dry air

        /// <summary>Humidity ratio [g/kg] of air at dT with relative humidity dRH (0..1).</summary>
        public static double HumidRatio(double dT, double dP, int iDigits, double dRH, MOL_TEMPERATURE eUnit)
        {
            double pw = dRH * SaturationPressure(dT + 273.15);
            double p = dP * 1000d;
            return Math.Round(1000d * MW_RATIO * pw / (p - pw), iDigits);
        }

        /// <summary>Relative humidity (0..1) of air at dT holding dX g water per kg dry air.</summary>
        public static double Humidity(double dT, double dP, int iDigits, double dX, MOL_TEMPERATURE eUnit)
        {
            double x = dX / 1000d;
            double pw = dP * 1000d * x / (MW_RATIO + x);
            return Math.Round(pw / SaturationPressure(dT + 273.15), iDigits);
        }

        /// <summary>Saturation vapour pressure [Pa] at dTK [K].</summary>
        private static double SaturationPressure(double dTK)
        {
            if (dTK < 273.15)
                return Math.Exp(-5.6745359e3 / dTK + 6.3925247 - 9.6778430e-3 * dTK + 6.2215701e-7 * dTK * dTK
                    + 2.0747825e-9 * Math.Pow(dTK, 3) - 9.4840240e-13 * Math.Pow(dTK, 4) + 4.1635019 * Math.Log(dTK));
            return Math.Exp(-5.8002206e3 / dTK + 1.3914993 - 4.8640239e-2 * dTK + 4.1764768e-5 * dTK * dTK
                - 1.4452093e-8 * Math.Pow(dTK, 3) + 6.5459673 * Math.Log(dTK));
        }
    }
}
