/*
 * Holds a location plus temperature and humidity data indexed by month, day and hour, as
 * PreHeating.Calculate reads them.
 */
namespace LCC_Calculations
{
    public class WeatherNorm
    {
        private float[][][] temp_;
        private float[][][] humidity_;
        private string location_;
        public string location { get => location_; set => location_ = value; }
        public float[][][] temp { get => temp_; set => temp_ = value; }
        public float[][][] humidity { get => humidity_; set => humidity_ = value; }

        /// <summary>
        /// Only the 12 month slots are allocated; the day arrays and the location stay null until
        /// they are filled.
        /// </summary>
        public WeatherNorm()
        {
            temp = new float[12][][];
            humidity = new float[12][][];
        }

        /// <summary>
        /// Stores the caller's array references without copying them, so later changes to those
        /// arrays show through here.
        /// </summary>
        public WeatherNorm(float[][][] temperature, float[][][] humidity)
        {
            this.temp = temperature;
            this.humidity = humidity;
        }

        public WeatherNorm(string city, float[][][] temperature, float[][][] humidity)
        {
            this.location = city;
            this.temp = temperature;
            this.humidity = humidity;
        }

        
    }
}
