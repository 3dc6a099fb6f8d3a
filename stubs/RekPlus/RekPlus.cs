// Stand-in for the outside RekPlus recuperator engine (Recuperator, RekCalculator, RekCalculatorCombi) that
// MiviRia drives: the simplest honest model of a cross-flow plate heat recovery exchanger, in SI units only
// (air volumes m3/h, °C, relative humidity %, absolute humidity g/kg dry air, pressure Pa, lengths mm,
// power kW, condensate kg/h); `si` and `type` are carried through, not used.
// - Package: square plates of side packageWidth stacked to packageWidth, plateDistance apart, channels
//   alternately supply and exhaust; laminar flow between plates, Nu = 7.54 on Dh = 2 * plateDistance.
// - Efficiency by epsilon-NTU for cross flow, both streams unmixed; the Combi runs two such packages in
//   series in counter-flow arrangement.
// - Outlets by energy balance (sensible heat) and mass balance: the plates pass no moisture; exhaust air
//   cooled below its dew point ends on the saturation line and the water condenses.
using System;

namespace RekPlus
{
    public class Recuperator
    {
        public double stdAirVolume_supplyIn, stdAirVolume_exhaustIn, airVolume_supplyIn, airVolume_exhaustIn;
        public double temperature_supplyIn, temperature_exhaustIn;
        public double relHumidity_supplyIn, relHumidity_exhaustIn, absHumidity_supplyIn, absHumidity_exhaustIn;
        public int type;
        public double airPressure, packageWidth, plateDistance;
        public bool si;

        public double efficiency, power, condensate;
        public double temperature_supplyOut, temperature_exhaustOut;
        public double absHumidity_supplyOut, absHumidity_exhaustOut, relHumidity_supplyOut, relHumidity_exhaustOut;
        public double enthalpy_supplyIn, enthalpy_exhaustIn, enthalpy_supplyOut, enthalpy_exhaustOut;
    }

    public class RekCalculator
    {
        private const double Rd = 287.06, StdDensity = 1.2, Lambda = 0.026, Nu = 7.54;

        public void process(Recuperator r)
        {
            double p = r.airPressure > 0 ? r.airPressure : 101325.0;
            double xs = Inlet(p, r.temperature_supplyIn, ref r.relHumidity_supplyIn, ref r.absHumidity_supplyIn);
            double xe = Inlet(p, r.temperature_exhaustIn, ref r.relHumidity_exhaustIn, ref r.absHumidity_exhaustIn);
            double ms = DryAirMass(p, r.temperature_supplyIn, xs, ref r.airVolume_supplyIn, ref r.stdAirVolume_supplyIn);
            double me = DryAirMass(p, r.temperature_exhaustIn, xe, ref r.airVolume_exhaustIn, ref r.stdAirVolume_exhaustIn);

            // heat capacity flows W/K, exchange area and heat transfer coefficient of the package
            double cs = ms * (1006 + 1860 * xs), ce = me * (1006 + 1860 * xe);
            double cmin = Math.Min(cs, ce), cr = cmin / Math.Max(cs, ce);
            double w = r.packageWidth / 1000, s = r.plateDistance / 1000;
            double area = w / s * w * w;
            double h = Nu * Lambda / (2 * s);
            double ntu = h / 2 * area / cmin;
            double eps = Efficiency(ntu, cr);

            double q = eps * cmin * (r.temperature_exhaustIn - r.temperature_supplyIn);
            r.power = q / 1000;
            r.efficiency = 100 * eps * cmin / cs;
            r.temperature_supplyOut = r.temperature_supplyIn + q / cs;
            r.absHumidity_supplyOut = xs * 1000;
            r.relHumidity_supplyOut = RelHumidity(p, r.temperature_supplyOut, xs);
            r.enthalpy_supplyIn = Enthalpy(r.temperature_supplyIn, xs);
            r.enthalpy_supplyOut = Enthalpy(r.temperature_supplyOut, xs);

            r.enthalpy_exhaustIn = Enthalpy(r.temperature_exhaustIn, xe);
            r.enthalpy_exhaustOut = r.enthalpy_exhaustIn - q / 1000 / me;
            double t = (r.enthalpy_exhaustOut - 2501 * xe) / (1.006 + 1.86 * xe), x = xe;
            if (xe > SatHumidity(p, t))
            {
                // below the dew point: the outlet lies on the saturation line at the same enthalpy
                double lo = -60, hi = r.temperature_exhaustIn;
                for (int i = 0; i < 60; i++)
                {
                    t = (lo + hi) / 2;
                    if (Enthalpy(t, SatHumidity(p, t)) > r.enthalpy_exhaustOut) hi = t; else lo = t;
                }
                x = SatHumidity(p, t);
            }
            r.temperature_exhaustOut = t;
            r.absHumidity_exhaustOut = x * 1000;
            r.relHumidity_exhaustOut = RelHumidity(p, t, x);
            r.condensate = me * (xe - x) * 3600;
        }

        /// <summary>Cross flow, both streams unmixed.</summary>
        protected virtual double Efficiency(double ntu, double cr)
        {
            return 1 - Math.Exp(Math.Pow(ntu, 0.22) / cr * (Math.Exp(-cr * Math.Pow(ntu, 0.78)) - 1));
        }

        /// <summary>Absolute humidity kg/kg from the one given (absolute first), filling in the other.</summary>
        private static double Inlet(double p, double t, ref double rel, ref double abs)
        {
            if (abs <= 0)
            {
                double pv = rel / 100 * Saturation(t);
                abs = 1000 * 0.622 * pv / (p - pv);
            }
            rel = RelHumidity(p, t, abs / 1000);
            return abs / 1000;
        }

        /// <summary>Dry air kg/s from the actual air volume, else the standard one; fills in the other.</summary>
        private static double DryAirMass(double p, double t, double x, ref double volume, ref double stdVolume)
        {
            double v = Rd * (t + 273.15) * (1 + 1.6078 * x) / p; // m3 per kg dry air
            double m = volume > 0 ? volume / 3600 / v : stdVolume * StdDensity / (1 + x) / 3600;
            volume = m * v * 3600;
            stdVolume = m * (1 + x) * 3600 / StdDensity;
            return m;
        }

        private static double Saturation(double t) => 611.2 * Math.Exp(17.62 * t / (243.12 + t));

        private static double SatHumidity(double p, double t) => 0.622 * Saturation(t) / (p - Saturation(t));

        private static double RelHumidity(double p, double t, double x) => 100 * x * p / (0.622 + x) / Saturation(t);

        private static double Enthalpy(double t, double x) => 1.006 * t + x * (2501 + 1.86 * t);
    }

    /// <summary>Two packages in series, counter-flow arrangement.</summary>
    public class RekCalculatorCombi : RekCalculator
    {
        protected override double Efficiency(double ntu, double cr)
        {
            double e = base.Efficiency(ntu, cr);
            if (Math.Abs(1 - cr) < 1e-9) return 2 * e / (1 + e);
            double k = Math.Pow((1 - e * cr) / (1 - e), 2);
            return (k - 1) / (k - cr);
        }
    }
}
