using System;

namespace DalviLio.OpenHVAC
{
    /// <summary>
    /// Moist-air relations (ASHRAE Fundamentals) used by the pad and steam sizing.
    /// Temperatures in degC, pressures in Pa, humidity ratio in kg water / kg dry air.
    /// </summary>
    internal static class Psychrometrics
    {
        /// <summary>Standard atmospheric pressure at an altitude in metres.</summary>
        public static double Pressure(double altitude) => 101325.0 * Math.Pow(1 - 2.25577e-5 * altitude, 5.2559);

        /// <summary>Saturation vapour pressure (Magnus, over water).</summary>
        public static double SaturationPressure(double t) => 610.94 * Math.Exp(17.625 * t / (t + 243.04));

        public static double HumRatio(double t, double relativeHumidity, double p)
        {
            var pw = relativeHumidity / 100.0 * SaturationPressure(t);
            return 0.621945 * pw / (p - pw);
        }

        public static double RelativeHumidity(double t, double w, double p) => 100.0 * (p * w / (0.621945 + w)) / SaturationPressure(t);

        public static double HumRatioFromWetBulb(double t, double twb, double p)
        {
            var ws = HumRatio(twb, 100, p);
            return ((2501 - 2.326 * twb) * ws - 1.006 * (t - twb)) / (2501 + 1.86 * t - 4.186 * twb);
        }

        /// <summary>Wet-bulb temperature by bisection on the psychrometric equation.</summary>
        public static double WetBulb(double t, double w, double p)
        {
            double lo = -40, hi = t;
            for (int i = 0; i < 60; i++)
            {
                var mid = (lo + hi) / 2;
                if (HumRatioFromWetBulb(t, mid, p) > w) hi = mid; else lo = mid;
            }
            return (lo + hi) / 2;
        }

        /// <summary>Moist-air density, kg/m3.</summary>
        public static double Density(double t, double w, double p) => p * (1 + w) / (287.042 * (t + 273.15) * (1 + 1.607858 * w));

        /// <summary>Enthalpy, kJ/kg dry air.</summary>
        public static double Enthalpy(double t, double w) => 1.006 * t + w * (2501 + 1.86 * t);

        public static double TemperatureFromEnthalpy(double h, double w) => (h - 2501 * w) / (1.006 + 1.86 * w);
    }
}
