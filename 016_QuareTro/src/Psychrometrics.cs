using System;
using Renneren;

namespace QuareTro
{
    /// <summary>
    /// SI psychrometric units: temperatures in °C, pressures in Pa, humidity ratio in kg of water
    /// per kg of dry air, relative humidity 0-1. SI_D names the same units (humidity on the dry-air
    /// basis).
    /// </summary>
    public enum UnitSystem { SI, SI_D }

    /// <summary>
    /// Moist-air conversions between relative humidity, humidity ratio, dew point and wet bulb
    /// (ASHRAE Fundamentals), on the saturation pressure Renneren uses.
    /// </summary>
    public sealed class Psychrometrics
    {
        private const double MolarMassRatio = 0.621945;

        public UnitSystem UnitSystem { get; }

        public Psychrometrics(UnitSystem unitSystem)
        {
            UnitSystem = unitSystem;
        }

        private static double GetSatVapPres(double t) => ThermoUtilities.GetMoistAirPSat_inKpa(t + 273.15) * 1000.0;

        private static double GetHumRatioFromVapPres(double pw, double p) => MolarMassRatio * pw / (p - pw);

        private static double GetVapPresFromHumRatio(double w, double p) => p * w / (MolarMassRatio + w);

        private static double GetTDewPointFromVapPres(double pw) => Bisect(t => Math.Log(GetSatVapPres(t) / pw), -100.0, 200.0);

        private static double GetHumRatioFromTWetBulb(double t, double tWet, double p)
        {
            double wsStar = GetHumRatioFromVapPres(GetSatVapPres(tWet), p);
            return tWet >= 0.0
                ? ((2501.0 - 2.326 * tWet) * wsStar - 1.006 * (t - tWet)) / (2501.0 + 1.86 * t - 4.186 * tWet)
                : ((2830.0 - 0.24 * tWet) * wsStar - 1.006 * (t - tWet)) / (2830.0 + 1.86 * t - 2.1 * tWet);
        }

        /// <summary>
        /// Root of an increasing function between two bounds, to 1e-8.
        /// </summary>
        private static double Bisect(Func<double, double> f, double low, double high)
        {
            for (int i = 0; i < 200 && high - low > 1e-8; i++)
            {
                double mid = (low + high) / 2.0;
                if (f(mid) > 0.0)
                    high = mid;
                else
                    low = mid;
            }
            return (low + high) / 2.0;
        }

        public double GetRelHumFromHumRatio(double tDryBulb, double humRatio, double pressure) => GetVapPresFromHumRatio(humRatio, pressure) / GetSatVapPres(tDryBulb);

        public double GetTDewPointFromRelHum(double tDryBulb, double relHum) => GetTDewPointFromVapPres(relHum * GetSatVapPres(tDryBulb));

        public double GetTDewPointFromHumRatio(double tDryBulb, double humRatio, double pressure) => GetTDewPointFromVapPres(GetVapPresFromHumRatio(humRatio, pressure));

        public double GetTDewPointFromTWetBulb(double tDryBulb, double tWetBulb, double pressure) => GetTDewPointFromHumRatio(tDryBulb, GetHumRatioFromTWetBulb(tDryBulb, tWetBulb, pressure), pressure);

        /// <summary>
        /// The wet bulb lies between the dew point and the dry bulb.
        /// </summary>
        public double GetTWetBulbFromHumRatio(double tDryBulb, double humRatio, double pressure)
        {
            double tDew = Math.Min(tDryBulb, GetTDewPointFromHumRatio(tDryBulb, humRatio, pressure));
            return Bisect(tw => GetHumRatioFromTWetBulb(tDryBulb, tw, pressure) - humRatio, tDew - 0.01, tDryBulb + 0.01);
        }

        public double GetTWetBulbFromRelHum(double tDryBulb, double relHum, double pressure) => GetTWetBulbFromHumRatio(tDryBulb, GetHumRatioFromVapPres(relHum * GetSatVapPres(tDryBulb), pressure), pressure);

        public double GetTWetBulbFromTDewPoint(double tDryBulb, double tDewPoint, double pressure) => GetTWetBulbFromHumRatio(tDryBulb, GetHumRatioFromVapPres(GetSatVapPres(tDewPoint), pressure), pressure);
    }
}
