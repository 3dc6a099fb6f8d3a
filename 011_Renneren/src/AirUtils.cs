using System;

namespace Renneren.Utilities
{
    /// <summary>
    /// Psychrometrics of moist air in SI units (ASHRAE Fundamentals): temperatures in C, pressures
    /// in Pa, humidity ratio in kg water / kg dry air, relative humidity 0-1, enthalpy in J per kg
    /// of dry air.
    /// </summary>
    public static class AirUtils
    {
        private const double MolarMassRatio = 0.621945;
        private const double DryAirGasConstant = 287.042;
        private const double ZeroCelsius = 273.15;

        /// <summary>Saturation vapour pressure over water or ice (Hyland-Wexler) [Pa].</summary>
        internal static double GetSatVapPres(double t) => ThermoUtilities.GetMoistAirPSat_inKpa(t + ZeroCelsius) * 1000.0;

        internal static double GetSatHumRatio(double t, double p) => GetHumRatioFromVapPres(GetSatVapPres(t), p);

        internal static double GetSatAirEnthalpy(double t, double p) => GetMoistAirEnthalpy(t, GetSatHumRatio(t, p));

        private static double GetHumRatioFromVapPres(double pw, double p) => MolarMassRatio * pw / (p - pw);

        private static double GetVapPresFromHumRatio(double w, double p) => p * w / (MolarMassRatio + w);

        public static double GetRelHumFromHumRatio(double t, double w, double p) => GetVapPresFromHumRatio(w, p) / GetSatVapPres(t);

        internal static double GetHumRatioFromRelHum(double t, double rh, double p) => GetHumRatioFromVapPres(rh * GetSatVapPres(t), p);

        /// <summary>Temperature whose saturation pressure is pw, bracketed between -100 C and 200 C.</summary>
        private static double GetTDewPointFromVapPres(double pw)
        {
            if (!(pw > 0.0) || pw >= GetSatVapPres(200.0))
                throw new ArgumentOutOfRangeException(nameof(pw), pw, "Vapour pressure out of range.");
            return MathUtils.FindRoot(t => Math.Log(GetSatVapPres(t) / pw), -100.0, 200.0, 1e-8);
        }

        public static double GetTDewPointFromHumRatio(double t, double w, double p) => GetTDewPointFromVapPres(GetVapPresFromHumRatio(w, p));

        public static double GetTDewPointFromRelHum(double t, double rh) => GetTDewPointFromVapPres(rh * GetSatVapPres(t));

        internal static double GetHumRatioFromTDewPoint(double tDew, double p) => GetSatHumRatio(tDew, p);

        /// <summary>Humidity ratio from dry and wet bulb (ASHRAE, over water or over ice).</summary>
        internal static double GetHumRatioFromTWetBulb(double t, double tWet, double p)
        {
            double wsStar = GetSatHumRatio(tWet, p);
            return tWet >= 0.0
                ? ((2501.0 - 2.326 * tWet) * wsStar - 1.006 * (t - tWet)) / (2501.0 + 1.86 * t - 4.186 * tWet)
                : ((2830.0 - 0.24 * tWet) * wsStar - 1.006 * (t - tWet)) / (2830.0 + 1.86 * t - 2.1 * tWet);
        }

        /// <summary>Wet bulb lies between the dew point and the dry bulb temperature.</summary>
        public static double GetTWetBulbFromHumRatio(double t, double w, double p)
        {
            double tDew = Math.Min(t, GetTDewPointFromHumRatio(t, w, p));
            return MathUtils.FindRoot(tw => GetHumRatioFromTWetBulb(t, tw, p) - w, tDew - 0.01, t + 0.01, 1e-8);
        }

        public static double GetTWetBulbFromRelHum(double t, double rh, double p) => GetTWetBulbFromHumRatio(t, GetHumRatioFromRelHum(t, rh, p), p);

        public static double GetTWetBulbFromTDewPoint(double t, double tDew, double p) => GetTWetBulbFromHumRatio(t, GetHumRatioFromTDewPoint(tDew, p), p);

        public static double GetTDewPointFromTWetBulb(double t, double tWet, double p) => GetTDewPointFromHumRatio(t, GetHumRatioFromTWetBulb(t, tWet, p), p);

        internal static double GetMoistAirEnthalpy(double t, double w) => (1.006 * t + w * (2501.0 + 1.86 * t)) * 1000.0;

        internal static double GetTDryBulbFromEnthalpyAndHumRatio(double h, double w) => (h / 1000.0 - 2501.0 * w) / (1.006 + 1.86 * w);

        internal static double GetHumRatioFromEnthalpyAndTDryBulb(double h, double t) => (h / 1000.0 - 1.006 * t) / (2501.0 + 1.86 * t);

        /// <summary>Moist air density [kg of moist air / m3].</summary>
        internal static double GetMoistAirDensity(double t, double w, double p)
            => p * (1.0 + w) / (DryAirGasConstant * (t + ZeroCelsius) * (1.0 + 1.607858 * w));

        /// <summary>
        /// Humidity ratio of saturated air of enthalpy h: Newton on the saturation temperature from
        /// tGuess until the step is below tolerance [C].
        /// </summary>
        internal static double GetHumRatioSatFromEnthalpy(double h, double p, double tGuess, double tolerance)
        {
            double t = tGuess;
            for (int i = 0; i < 100; i++)
            {
                double f = GetSatAirEnthalpy(t, p) - h;
                double slope = (GetSatAirEnthalpy(t + 0.01, p) - GetSatAirEnthalpy(t - 0.01, p)) / 0.02;
                double step = f / slope;
                t -= step;
                if (Math.Abs(step) < tolerance)
                    return GetSatHumRatio(t, p);
            }
            throw new ThermoException("Saturated air temperature not convergent.");
        }

        /// <summary>Dry air conductivity (Kannuluik-Carman) [W/(m K)].</summary>
        internal static double GetThermalConductivity(double t)
        {
            double tK = t + ZeroCelsius;
            return 2.646e-3 * Math.Pow(tK, 1.5) / (tK + 245.4 * Math.Pow(10.0, -12.0 / tK));
        }

        /// <summary>Dry air viscosity (Sutherland) [Pa s].</summary>
        internal static double GetDynamicViscosity(double t)
        {
            double tK = t + ZeroCelsius;
            return 1.458e-6 * Math.Pow(tK, 1.5) / (tK + 110.4);
        }
    }
}
