using Renneren.Utilities;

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
    /// (ASHRAE Fundamentals), handed on to Renneren's AirUtils.
    /// </summary>
    public sealed class Psychrometrics
    {
        public UnitSystem UnitSystem { get; }

        public Psychrometrics(UnitSystem unitSystem)
        {
            UnitSystem = unitSystem;
        }

        public double GetRelHumFromHumRatio(double tDryBulb, double humRatio, double pressure) => AirUtils.GetRelHumFromHumRatio(tDryBulb, humRatio, pressure);

        public double GetTDewPointFromRelHum(double tDryBulb, double relHum) => AirUtils.GetTDewPointFromRelHum(tDryBulb, relHum);

        public double GetTDewPointFromHumRatio(double tDryBulb, double humRatio, double pressure) => AirUtils.GetTDewPointFromHumRatio(tDryBulb, humRatio, pressure);

        public double GetTDewPointFromTWetBulb(double tDryBulb, double tWetBulb, double pressure) => AirUtils.GetTDewPointFromTWetBulb(tDryBulb, tWetBulb, pressure);

        public double GetTWetBulbFromHumRatio(double tDryBulb, double humRatio, double pressure) => AirUtils.GetTWetBulbFromHumRatio(tDryBulb, humRatio, pressure);

        public double GetTWetBulbFromRelHum(double tDryBulb, double relHum, double pressure) => AirUtils.GetTWetBulbFromRelHum(tDryBulb, relHum, pressure);

        public double GetTWetBulbFromTDewPoint(double tDryBulb, double tDewPoint, double pressure) => AirUtils.GetTWetBulbFromTDewPoint(tDryBulb, tDewPoint, pressure);
    }
}
