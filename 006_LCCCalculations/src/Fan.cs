/*
 * Computes a fan's power from qv, nVAV, Pin, Pout and efficiency ne, and multiplies it by top into
 * kWTotal. It can also append timestamped lines to a text log.
 */
using System;
using System.IO;

namespace LCC_Calculations
{
    public class Fan
    {
        float _p;
        public float P
        {
            get { return _p; }
            set { _p = value; }
        }

        float _qv;
        public float qv
        {
            get { return _qv; }
            set { _qv = value; }
        }

        float _ne;
        public float ne
        {
            get { return _ne; }
            set { _ne = value; }
        }

        float _pin;
        public float Pin
        {
            get { return _pin; }
            set { _pin = value; }
        }

        float _pout;
        public float Pout
        {
            get { return _pout; }
            set { _pout = value; }
        }

        float _pdiff;
        public float Pdiff
        {
            get { return _pdiff; }
            set { _pdiff = value; }
        }


        float _top;
        public float top
        {
            get { return _top; }
            set { _top = value; }
        }

        float _kWTotal;
        public float kWTotal
        {
            get { return _kWTotal; }
            set { _kWTotal = value; }
        }

        float _nVAV;
        public float nVAV
        {
            get { return _nVAV; }
            set { _nVAV = value; }
        }

        public Fan()
        {

        }

        public void CalculateP()
        {
            // The formula is P = nVAV²·qv·(Pin + Pout)/(ne/100·1000). With nVAV 1, qv 2, Pin +
            // Pout 500 and ne 50, P is 2. An ne of 0 divides by zero.
            P = nVAV  * qv * (nVAV * (Pin + Pout)) / (ne / 100.0f * 1000.0f);
        }

        public float CalcTotal()
        {
            // P is only recomputed while it is 0, so inputs changed after the first call need an
            // explicit CalculateP.
            if (P == 0)
                CalculateP();
            kWTotal = top * P;
            return kWTotal;
        }

        public void LogMessageToFile(String msg)
        {
            // Appends to a file in the current working directory, creating it if it is absent.
            // Each call writes one line with the time in general format.
            using (StreamWriter sw = File.AppendText("My Log File.txt"))
            {
                try
                {
                    string logLine = String.Format("{0:G}: {1}.", System.DateTime.Now, msg);
                    sw.WriteLine(logLine);
                }
                finally
                {
                    sw.Close();
                }
            }
        }
    }
}
