/*
 * Estimates the supply-air heating energy needed hour by hour over a year of weather data.
 * Calculate walks weather.temp by month, day and hour, sending night hours to calculateQhN and
 * daytime hours to calculateQhD. Both call adjustVariables before calculatePh, because calculatePh
 * reads the tsa and p fields that adjustVariables sets. Each hourly result goes into QhArray and
 * is also added to the QhD or QhN total, and Calculate sums those into Qh. All input properties
 * must be set before Calculate runs.
 */
using System;
using System.Linq;

namespace LCC_Calculations
{
    class PreHeating
    {
        private WeatherNorm weather_;

        /// <summary>
        /// R is the specific gas constant of dry air, K converts Celsius to Kelvin and P is
        /// standard atmospheric pressure; together they give air density.
        /// </summary>
        private const float R = 287.05f;
        private const float K = 273.15f;
        private const int P = 101325;
        private float cp = 1.005f;

        private float tsaMin_;
        private float tsaMax_;
        private float tsa;
        private float Ph;
        private float p;
        private int topD_;
        private int topN_;
        private float qv_;
        private float tMax_;
        private float tea_;
        private float nVAV_;
        private float nt;
        private float snt_;
        private float QhD_;
        private float QhN_;
        private float Qh_;

        private float[][][] QhArray_;

        public WeatherNorm weather { get => weather_; set => weather_ = value; }
        public float tsaMin { get => tsaMin_; set => tsaMin_ = value; }
        public float tsaMax { get => tsaMax_; set => tsaMax_ = value; }
        public int topD { get => topD_; set => topD_ = value; }
        public int topN { get => topN_; set => topN_ = value; }
        public float qv { get => qv_; set => qv_ = value; }
        public float tMax { get => tMax_; set => tMax_ = value; }
        public float tea { get => tea_; set => tea_ = value; }
        public float nVAV { get => nVAV_; set => nVAV_ = value; }
        public float QhD { get => QhD_; set => QhD_ = value; }
        public float QhN { get => QhN_; set => QhN_ = value; }
        public float Qh { get => Qh_; set => Qh_ = value; }
        public float snt { get => snt_; set => snt_ = value; }
        public float[][][] QhArray { get => QhArray_; set => QhArray_ = value; }

        public PreHeating(WeatherNorm weather)
        {   
            this.weather = weather;
            // Only the 12 month slots exist here; Calculate sizes each month's day arrays from the
            // weather data.
            QhArray = new float[12][][];
        }

        private void adjustVariables(float t)
        {
            if (t < -10)
            {
                tsa = tsaMax;
            }
            else if (t >= -10 && t <= tMax)
            {
                // This is a linear ramp from tsaMax at -10 down to tsaMin at tMax. For example,
                // tsaMax 20, tsaMin 16, tMax 10 and t 0 give 20 - 4/20*10 = 18.
                tsa = tsaMax - (tsaMax - tsaMin) / (tMax + 10) * (t + 10);
            }

            p = P / (R * (t + K));
            nt = (tsa - t) / (tea - t) * (snt/100);
        }

        private void calculatePh(float t)
        {
            Ph = 0;

            float tDifference = tea - t;
            if (tDifference < 0)
                tDifference = 0;

            // Heat recovery covers snt percent of the gap between tea and the outdoor air, clamped
            // at zero. For example, tea 21, t -5 and snt 60 recover 15.6, and with tsa 20 the
            // remaining rise is 20 - 1 + 5 - 15.6 = 8.4; if the rise is not positive, Ph stays 0.
            tDifference = tDifference * snt / 100;

            tDifference = tsa - 1 - t - tDifference;
            
            if (tDifference > 0)
                Ph = nVAV * cp * p * qv * tDifference;
        }

        private float calculateQhD(float t)
        {
            if (t > tMax) return 0;
            adjustVariables(t);
            calculatePh(t);
            // The hourly power is scaled by topD/4380, so topD 2190 gives 0.5. QhD is never reset,
            // so a second Calculate adds onto the first totals.
            QhD += Ph * (topD / 4380f);
            return Ph * (topD / 4380f);
        }

        private float calculateQhN(float t)
        {
            if (t > tMax) return 0;
            adjustVariables(t);
            calculatePh(t);
            QhN += Ph * (topN / 4380f);
            return Ph * (topN / 4380f);
        }

        public void Calculate()
        {
            for (int month = 0; month < 12; month++)
            {
                QhArray[month] = new float[weather.temp[month].Count()][];
                for (int day = 0; day < weather.temp[month].Count(); day++)
                {
                    QhArray[month][day] = new float[24];
                    // Hours 0-5 and 18-23 count as night and 6-17 as day, so each day's
                    // temperature row must hold at least 24 values.
                    for (int hour = 0; hour < 6; hour++)
                    {
                        QhArray[month][day][hour] = calculateQhN(weather.temp[month][day][hour]);
                    }
                    for (int hour = 6; hour < 18; hour++)
                    {
                        QhArray[month][day][hour] = calculateQhD(weather.temp[month][day][hour]);
                    }
                    for (int hour = 18; hour < 24; hour++)
                    {
                        QhArray[month][day][hour] = calculateQhN(weather.temp[month][day][hour]);
                    }
                }
            }
            Qh = QhD + QhN;
        }
    }
}
