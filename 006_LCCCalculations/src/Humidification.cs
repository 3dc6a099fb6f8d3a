/*
 * Estimates the energy needed to raise outdoor moisture to xsa for every hour of a year of
 * weather, weighting hours 6–17 by topD and the rest by topN. Calculate fills QHumArray
 * [month][day][hour] through calculatePhumD or calculatePhumN. Each first runs adjustVariables to
 * set the shared fields p, ps, xoa and xea for that hour. Day and night sums collect in pMomD and
 * pMomN and are added into pMom at the end. Nothing resets them between Calculate calls.
 */
using System;
using System.Linq;

namespace LCC_Calculations
{
    public class Humidification
    {
        private const float cp = 1.005f; // J/kg K
        private const float cWater = 2500f; // J/kg
        private const int P = 101325;
        private const float K = 273.15f;
        private const float R = 287.05f;
        private const float molarMassRatio = (0.62198f);
        private float xoa = 0.0f; // (kgw/kgda)
        private float xea = 0.0f; // (kgw/kgda)
        private float p;
        private float ps, pssa;

        WeatherNorm _weather;
        public WeatherNorm weather
        {
            get { return _weather; }
            set { _weather = value; }
        }

        float _tsa;
        public float tsa
        {
            get { return _tsa; }
            set { _tsa = value; }
        }

        float _pMom;
        public float pMom
        {
            get { return _pMom; }
            set { _pMom = value; }
        }

        float _pMomD;
        public float pMomD
        {
            get { return _pMomD; }
            set { _pMomD = value; }
        }

        float _pMomN;
        public float pMomN
        {
            get { return _pMomN; }
            set { _pMomN = value; }
        }

        float _xsa;
        public float xsa
        {
            get { return _xsa; }
            set { _xsa = value; }
        }

        float _xSetpoint;
        public float xSetpoint
        {
            get { return _xSetpoint; }
            set { _xSetpoint = value; }
        }

        float _nVAV;
        public float nVAV
        {
            get { return _nVAV; }
            set { _nVAV = value; }
        }

        float _snx;
        public float snx
        {
            get { return _snx; }
            set { _snx = value; }
        }

        float _qv;
        public float qv
        {
            get { return _qv; }
            set { _qv = value; }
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

        float _humsa;
        public float humsa
        {
            get { return _humsa; }
            set { _humsa = value; }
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

        float _tMin;
        public float tMin
        {
            get { return _tMin; }
            set { _tMin = value; }
        }

        float _tMax;
        public float tMax
        {
            get { return _tMax; }
            set { _tMax = value; }
        }

        float[][][] _qHumArray;
        public float[][][] QHumArray
        {
            get { return _qHumArray; }
            set { _qHumArray = value; }
        }

        public Humidification(WeatherNorm weather)
        {
            this.weather = weather;
            QHumArray = new float[12][][];
        }

        /// <summary>
        /// Uses the same moisture derivation as Cooling. At t 20, ps ≈ 2338; hum 50 then gives xoa
        /// ≈ 0.62198·1169/(101325−1169) ≈ 0.0073, and p is about 1.204. xea sits 0.001 above xsa.
        /// </summary>
        private void adjustVariables(float t, float hum)
        {
            p = P / (R * (t + K));
            ps = 288.68f * (float)Math.Pow(1.098f + (t / 100.0f), 8.02f);
            xoa = molarMassRatio * ((hum / 100) * ps) / (P - (hum / 100.0f) * ps);
            xea = xsa + 0.001f;
        }

        /// <summary>
        /// Load = nVAV·qv·p·cWater·((xsa − xoa) − snx/100·(xea − xoa)), clamped at 0. With xsa
        /// 0.008, xoa 0.003 and snx 50, xea is 0.009 and the bracket is 0.005 − 0.003 = 0.002. With
        /// xoa 0.010 the bracket is −0.0015, so the hour counts as 0. The result is weighted by
        /// topD/4380, added to pMomD and returned.
        /// </summary>
        private float calculatePhumD(float t, float hum)
        {
            adjustVariables(t, hum);

            // This local _pMom hides the field of the same name, so the pMom property is untouched
            // here and only set at the end of Calculate.
            float _pMom = (nVAV * qv * p * cWater * ((xsa - xoa) - snx / 100.0f * (xea - xoa)));

            if (_pMom < 0.0f) _pMom = 0.0f;

            pMomD += _pMom * (((float)topD) / 4380.0f);

            return _pMom * (((float)topD) / 4380.0f);
        }

        /// <summary>
        /// Night counterpart of calculatePhumD: the same formula, weighted by topN and added to
        /// pMomN.
        /// </summary>
        private float calculatePhumN(float t, float hum)
        {
            adjustVariables(t, hum);

            float _pMom = (nVAV * qv * p * cWater * ((xsa - xoa) - snx / 100.0f * (xea - xoa)));

            if (_pMom < 0.0f) _pMom = 0.0f;

            pMomN += _pMom * (((float)topN) / 4380.0f);

            return _pMom * (((float)topN) / 4380.0f);
        }

        /// <summary>
        /// Each day row needs 24 hourly entries in both weather.temp and weather.humidity at
        /// matching indices. Hours 0–5 and 18–23 go to the night method, hours 6–17 to the day
        /// method.
        /// </summary>
        public void Calculate()
        {
            for (int i = 0; i < 12; i++)
            {
                QHumArray[i] = new float[weather.temp[i].Count()][];
                for (int j = 0; j < weather.temp[i].Count(); j++)
                {
                    QHumArray[i][j] = new float[24];
                    for (int h = 0; h < 6; h++)
                    {
                        QHumArray[i][j][h] = calculatePhumN(weather.temp[i][j][h], weather.humidity[i][j][h]);
                    }

                    for (int h = 6; h < 18; h++)
                    {
                        QHumArray[i][j][h] = calculatePhumD(weather.temp[i][j][h], weather.humidity[i][j][h]);
                    }

                    for (int h = 18; h < 24; h++)
                    {
                        QHumArray[i][j][h] = calculatePhumN(weather.temp[i][j][h], weather.humidity[i][j][h]);
                    }
                }
            }
            // pMom is the year's total: the sum of the weighted day and night hours.
            pMom = pMomD + pMomN;
        }
    }
}
