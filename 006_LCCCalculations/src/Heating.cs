/*
 * Estimates the heating load for every hour of a year of weather, weighting hours 6–17 by topD and
 * the rest by topN. Calculate fills QhArray [month][day][hour], calling calculateQhD or
 * calculateQhN for each hour. Each runs adjustVariables and then calculatePh, passing values
 * through the private fields tsa, p and Ph. Day and night sums grow in QhD and QhN and are added
 * into Qh at the end. Nothing resets them, so a second Calculate adds onto them.
 */
using System;
using System.Linq;


namespace LCC_Calculations
{
    public class Heating
    {
        private float tsa = 0.0f; // obinect temperature [C]
        private float Ph = 0.0f; // [kW]
        private float p = 0.0f;
        private float nt = 0.0f;
        private const float R = 287.05f;
        private float cp = 1.005f; // J/kg K
        private const float K = 273.15f;
        private const int P = 101325;


        WeatherNorm _weather;
        public WeatherNorm weather
        {
            get { return _weather; }
            set { _weather = value; }
        }

        float _tsaMin;
        public float tsaMin
        {
            get { return _tsaMin; }
            set { _tsaMin = value; }
        }

        float _tsaMax;
        public float tsaMax
        {
            get { return _tsaMax; }
            set { _tsaMax = value; }
        }

        int _topD;
        public int topD
        {
            get { return _topD; }
            set { _topD = value; }
        }

        int _topN;
        public int topN
        {
            get { return _topN; }
            set { _topN = value; }
        }

        float _qv;
        public float qv
        {
            get { return _qv; }
            set { _qv = value; }
        }

        float _tMax;
        public float tMax
        {
            get { return _tMax; }
            set { _tMax = value; }
        }

        float _tea;
        public float tea
        {
            get { return _tea; }
            set { _tea = value; }
        }

        float _nVAV;
        public float nVAV
        {
            get { return _nVAV; }
            set { _nVAV = value; }
        }

        float _qhD;
        public float QhD
        {
            get { return _qhD; }
            set { _qhD = value; }
        }

        float _qhN;
        public float QhN
        {
            get { return _qhN; }
            set { _qhN = value; }
        }

        float _qh;
        public float Qh
        {
            get { return _qh; }
            set { _qh = value; }
        }

        float _snt;
        public float snt // external heat index %
        {
            get { return _snt; }
            set { _snt = value; }
        }

        float[][][] _qhArray;
        public float[][][] QhArray
        {
            get { return _qhArray; }
            set { _qhArray = value; }
        }

        public Heating(WeatherNorm weather)
        {
            this.weather = weather;
            QhArray = new float[12][][];
        }

        /// <summary>
        /// tsa falls linearly from tsaMax at −10 to tsaMin at tMax. With tsaMax 20, tsaMin 16, tMax
        /// 10 and t 0, tsa is 20 − (4/20)·10 = 18. Below −10 it stays at tsaMax. Above tMax it
        /// keeps its last value, but the callers return before using it there. A tMax of −10
        /// divides by zero.
        /// </summary>
        private void adjustVariables(float t)
        {
            if (t < -10)
                tsa = tsaMax;
            else if (t >= -10 && t <= tMax)
                tsa = tsaMax - ((tsaMax - tsaMin) / (tMax+10)) * (t+10);

            // p uses the same P/(R·(t+K)) term as the cooling calculation, about 1.204 at 20.
            p = P / (R * (t + K));
            nt = ((tsa - t) / (tea - t)) * (snt/100.0f);
        }

        /// <summary>
        /// Ph = nVAV·cp·p·qv·(tsa − 1 − t − max(0, tea − t)·snt/100) when the bracket is positive,
        /// and 0 otherwise. With tea 20, t 0, snt 50 and tsa 18, the bracket is 18 − 1 − 0 − 10 =
        /// 7.
        /// </summary>
        private void calculatePh(float t)
        {
            Ph = 0.0f;
            float et = tea - t;

            if (et < 0.0f) et = 0.0f;

            et *= snt / 100.0f;

            et = tsa - 1.0f - t - et;

            if (et > 0.0f)
                Ph = nVAV * cp * p * qv * et;
            else et = 0.0f;
        }

        /// <summary>
        /// Hours warmer than tMax return 0 and add nothing. Otherwise Ph is weighted by topD/4380,
        /// added to QhD and returned; calculateQhN does the same with topN and QhN.
        /// </summary>
        private float calculateQhD(float t)
        {
            
                if (t > tMax) return 0.0f;

                adjustVariables(t);
                calculatePh(t);

                QhD += Ph * (((float)topD) / 4380.0f);

                return Ph * (((float)topD) / 4380.0f);
            
        }

        private float calculateQhN(float t)
        {
            
                if (t > tMax) return 0.0f;

                adjustVariables(t);
                calculatePh(t);

                QhN += Ph * (((float)topN)/ 4380.0f);

                return Ph * (((float)topN) / 4380.0f);
            
        }

        public void Calculate()
        {
            for (int i = 0; i < 12; i++)
            {
                QhArray[i] = new float[weather.temp[i].Count()][];
                for (int j = 0; j < weather.temp[i].Count(); j++)
                {
                    QhArray[i][j] = new float[24];
                    // Each day row needs at least 24 hourly entries in weather.temp. Hours 0–5 and
                    // 18–23 use the night method and hours 6–17 the day method.
                    for (int h = 0; h < 6; h++)
                    {
                        QhArray[i][j][h] = calculateQhN(weather.temp[i][j][h]);
                    }

                    for (int h = 6; h < 18; h++)
                    {
                        QhArray[i][j][h] = calculateQhD(weather.temp[i][j][h]);
                    }

                    for (int h = 18; h < 24; h++)
                    {
                        QhArray[i][j][h] = calculateQhN(weather.temp[i][j][h]);
                    }
                }
            }
            Qh = QhD + QhN;
        }
    }
}
