/*
 * Estimates the cooling load for every hour of a year of weather, split into sensible and latent
 * parts and into day and night hours. Calculate walks the month/day/hour temperature and humidity
 * grids in weather. It sends hours 6–17 to calculateQcD and the rest to calculateQcN, and stores
 * each weighted hour in QcArray. Each of those runs adjustVariables, then calculatePcs, then
 * calculatePcl. They pass values through private fields rather than return values, so they work
 * one hour at a time in that order. The setpoint, flow and weighting properties must be set before
 * Calculate.
 */
using System;
using System.Linq;


namespace LCC_Calculations
{
    public class Cooling
    {
        private const float molarMassRatio = (0.62198f);
        private const int P = 101325;
        private const float cp = 1.005f; // J/kg K
        private const float K = 273.15f;
        private const float R = 287.05f;
        private const float cWater = 2500f; // J/kg

        /// <summary>
        /// Scratch values for the hour being processed. adjustVariables overwrites them from t and
        /// hum, and calculatePcs and calculatePcl set pcs and pcl, so they only hold meaning during
        /// one hour's calculation.
        /// </summary>
        private float tsa = 0.0f; // obinect temperature [C]
        private float tea = 0.0f; // output air temperature [C]
        private float tdsa = 0.0f; // dew point [C]

        private float xoa = 0.0f; // (kgw/kgda)
        private float xea = 0.0f; // (kgw/kgda)

        private float ps = 0.0f, p = 0.0f;

        private float pcs = 0.0f; // sensitive cooling heat [kW]
        private float pcl = 0.0f; // latetn cooling heat [kW]


        WeatherNorm _weather;
        public WeatherNorm weather
        {
            get { return _weather; }
            set { _weather = value; }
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

        float _teaMin;
        public float teaMin
        {
            get { return _teaMin; }
            set { _teaMin = value; }
        }

        float _teaMax;
        public float teaMax
        {
            get { return _teaMax; }
            set { _teaMax = value; }
        }

        float _humsa;
        public float humsa
        {
            get { return _humsa; }
            set { _humsa = value; }
        }

        float _xsa;
        public float xsa
        {
            get { return _xsa; }
            set { _xsa = value; }
        }

        float _pssa;
        public float pssa
        {
            get { return _pssa; }
            set { _pssa = value; }
        }

        float _phre;
        public float phre
        {
            get { return _phre; }
            set { _phre = value; }
        }

        float _phreD;
        public float phreD
        {
            get { return _phreD; }
            set { _phreD = value; }
        }

        float _phreN;
        public float phreN
        {
            get { return _phreN; }
            set { _phreN = value; }
        }

        float _phreTotal;
        public float phreTotal
        {
            get { return _phreTotal; }
            set { _phreTotal = value; }
        }

        float _qcS;
        public float QcS
        {
            get { return _qcS; }
            set { _qcS = value; }
        }

        float _qcL;
        public float QcL
        {
            get { return _qcL; }
            set { _qcL = value; }
        }

        float _qcDS;
        public float QcDS
        {
            get { return _qcDS; }
            set { _qcDS = value; }
        }
        float _qcNS;
        public float QcNS
        {
            get { return _qcNS; }
            set { _qcNS = value; }
        }

        float _qcDL;
        public float QcDL
        {
            get { return _qcDL; }
            set { _qcDL = value; }
        }
        float _qcNL;
        public float QcNL
        {
            get { return _qcNL; }
            set { _qcNL = value; }
        }

        float _qcD;
        public float QcD
        {
            get { return _qcD; }
            set { _qcD = value; }
        }
        float _qcN;
        public float QcN
        {
            get { return _qcN; }
            set { _qcN = value; }
        }

        float _qc;
        public float Qc
        {
            get { return _qc; }
            set { _qc = value; }
        }

        float _nVAV;
        public float nVAV
        {
            get { return _nVAV; }
            set { _nVAV = value; }
        }

        float _qv;
        public float qv
        {
            get { return _qv; }
            set { _qv = value; }
        }

        public float snt // external heat index %
        {
            get { return _snt; }
            set { _snt = value; }
        }
        float _snt;

        public float snx // external humidity index %
        {
            get { return _snx; }
            set { _snx = value; }
        }
        float _snx;

        bool _operationMode;
        public bool operationMode
        {
            get { return _operationMode; }
            set { _operationMode = value; }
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

        /// <summary>
        /// Per-hour results indexed [month][day][hour]. Each month gets as many day rows as
        /// weather.temp[month].Count(), and each day gets 24 slots.
        /// </summary>
        float[][][] _qcArray;
        public float[][][] QcArray
        {
            get { return _qcArray; }
            set { _qcArray = value; }
        }

        /// <summary>
        /// Only QcD and QcN are zeroed here; the other sums start at the default 0. Calculate
        /// resets none of them, so calling it again adds a second year onto the totals.
        /// </summary>
        public Cooling(WeatherNorm weather)
        {
            this.weather = weather;

            snx = 0;

            phre = 1;

            QcD = 0.0f;
            QcN = 0.0f;
            operationMode = false;

            QcArray = new float[12][][];
        }

        /// <summary>
        /// Sets tsa and tea by linear interpolation between tMin and tMax. With tMin 20, tMax 30,
        /// tsaMax 18, tsaMin 14, teaMin 22, teaMax 26 and t 25, tsa is 16 and tea is 24. Above tMax
        /// they take tsaMin and teaMax. Below tMin they keep their last values. tMax equal to tMin
        /// divides by zero.
        /// </summary>
        private void adjustVariables(float t, float hum)
        {
            if (t > tMax)
                tsa = tsaMin;
            else if (t >= tMin && t <= tMax)
                tsa = tsaMax - ((t - tMin) / (tMax - tMin)) * (tsaMax - tsaMin);

            if (t > tMax)
                tea = teaMax;
            else if (t >= tMin && t <= tMax)
                tea = teaMin + ((t - tMin) / (tMax - tMin)) * (teaMax - teaMin);

            // ps follows a power law in t: t = 20 gives about 2338. xoa then turns hum, in
            // percent, into a moisture ratio: hum 50 at 20 gives 0.62198·1169/(101325−1169) ≈
            // 0.0073.
            ps = 288.68f * (float)Math.Pow(1.098f + (t / 100.0f), 8.02f);
            xoa = molarMassRatio * ((hum / 100) * ps) / (P - (hum / 100.0f) * ps);
               
            // xea sits a fixed 0.001 above xsa; calculatePcl scales the gap xoa − xea by snx.
            xea = xsa + 0.001f;
            // With humsa 100 the log term is 0, so phi becomes t/(237.3+t) and tdsa equals t.
            // humsa must be above 0, because 0 makes the log infinite.
            float phi = ((float)Math.Log(humsa / 100d) + (17.27f * t) / (237.3f + t)) / 17.27f;
            tdsa = 237.3f * phi / (1 - phi);

            // p is P/(R·(t+K)); at t = 20 it is 101325/(287.05·293.15) ≈ 1.204, and it multiplies
            // every load.
            p = P / (R * (t + K));
        }

        /// <summary>
        /// Computes et = max(0, t − tea)·cp·snt/100, then pcs = max(0, t − et −
        /// subValue)·nVAV·p·qv·cp. With t 30, tea 26, snt 50 and subValue 15, et is 2.01 and the
        /// bracket is 12.99.
        /// </summary>
        private void calculatePcs(float t, float hum, float subValue)
        {
            adjustVariables(t, hum);

            pcs = 0.0f;

            float et = t - tea;

            if (et < 0.0f)
                et = 0.0f;

            et *= cp * (snt / 100.0f);

            pcs = t - et - subValue;

            if (pcs < 0.0f)
                pcs = 0.0f;

            pcs *= nVAV * p * qv * cp;
        }

        /// <summary>
        /// Computes xxo = max(0, (xoa − xea)·snx/100), then pcl = max(0, xoa − xxo −
        /// xsa)·nVAV·p·qv·cWater. With the constructor's snx of 0, pcl is just the excess of xoa
        /// over xsa. Outdoor air drier than xsa gives 0.
        /// </summary>
        private void calculatePcl(float t, float hum)
        {
            adjustVariables(t, hum);

            pcl = 0.0f;

            float xxo = (xoa - xea) * (snx / 100.0f);
            if (xxo < 0.0f)
                xxo = 0.0f;

            pcl = xoa - xxo - xsa;

            if (pcl < 0.0f)
                pcl = 0.0f;

            pcl *= nVAV * p * qv * cWater;
        }

        /// <summary>
        /// Reads tsa and tdsa already set by adjustVariables; t and hum are not used. The bracket
        /// equals (tsa − 1) − (tdsa + 0.5), the gap between the two subtrahends calculateQcD can
        /// pass to calculatePcs.
        /// </summary>
        private void calculatePhre(float t, float hum)
        {
            phre = 0.0f;
            phre = nVAV * p * qv * (tsa - 1.0f - tdsa + 0.5f);
        }

        /// <summary>
        /// Hours below tMin return 0 and touch no sum. Otherwise pcs + pcl is weighted by
        /// topD/4380, added to QcDS, QcDL and QcD, and returned for QcArray.
        /// </summary>
        private float calculateQcD(float t, float hum)
        {
            if (tMin > t) return 0.0f;

            adjustVariables(t, hum);

            float subtr;

            // With operationMode set, pcs is taken against tdsa + 0.5 instead of tsa − 1. The phre
            // gap is then summed into phreD with the same topD weighting.
            if (operationMode)
            {
                subtr = tdsa + 0.5f;
                calculatePhre(t, hum);
                phreD += phre * (((float)topD)/4380.0f);
            }
            else
                subtr = tsa - 1.0f;

            calculatePcs(t, hum, subtr);
            calculatePcl(t, hum);

            if (pcs < 0)
            {
                pcs = 0;
            }

            if (pcl < 0)
            {
                pcl = 0;
            }

            QcDL += pcl * (((float)topD) / 4380.0f);
            QcDS += pcs * (((float)topD) / 4380.0f);
            QcD += ((pcs + pcl) * (((float)topD) / 4380.0f));

            return (pcs + pcl) * (((float)topD) / 4380.0f);
        }

        /// <summary>
        /// Night counterpart of calculateQcD, weighted by topN.
        /// </summary>
        private float calculateQcN(float t, float hum)
        {
            if (tMin > t) return 0.0f;

            adjustVariables(t, hum);

            float subtr;

            if (operationMode)
            {
                subtr = tdsa + 0.5f;
                calculatePhre(t, hum);
                phreN += phre * (((float)topN) / 4380.0f);
            }
            else
                subtr = tsa - 1.0f;

            calculatePcs(t, hum, subtr);
            calculatePcl(t, hum);

            if (pcs < 0)
            {
                pcs = 0;
            }

            if (pcl < 0)
            {
                pcl = 0;
            }

            QcNL += pcl * (((float)topN) / 4380.0f);
            QcNS += pcs * (((float)topN) / 4380.0f);
            QcN += ((pcs + pcl) * (((float)topN) / 4380.0f));

            return (pcs + pcl) * (((float)topN) / 4380.0f);
        }

        /// <summary>
        /// Each day row needs at least 24 hourly entries in both weather.temp and weather.humidity
        /// at matching indices, or the indexing throws.
        /// </summary>
        public void Calculate()
        {
            for (int i = 0; i < 12; i++)
            {
                QcArray[i] = new float[weather.temp[i].Count()][];
                for (int j = 0; j < weather.temp[i].Count(); j++)
                {
                    QcArray[i][j] = new float[24];
                    // Hours 0–5 and 18–23 go to the topN method and hours 6–17 to the topD method,
                    // so each hour is handled by exactly one of them.
                    for (int h = 0; h < 6; h++)
                    {
                        QcArray[i][j][h] = calculateQcN(weather.temp[i][j][h], weather.humidity[i][j][h]);
                    }

                    for (int h = 6; h < 18; h++)
                    {
                        QcArray[i][j][h] = calculateQcD(weather.temp[i][j][h], weather.humidity[i][j][h]);
                    }

                    for (int h = 18; h < 24; h++)
                    {
                        QcArray[i][j][h] = calculateQcN(weather.temp[i][j][h], weather.humidity[i][j][h]);
                    }
                }
            }
            // Combines the day and night sums. phreTotal is only updated when operationMode is on;
            // otherwise it keeps its previous value.
            QcL = QcDL + QcNL;
            QcS = QcDS + QcNS;
            Qc = QcD + QcN;

            if(operationMode)
                phreTotal = phreD + phreN;
        }
    }
}
