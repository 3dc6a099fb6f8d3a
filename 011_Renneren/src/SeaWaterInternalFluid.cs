/*
 * Gives sea-water properties as closed-form fits in temperature t and salinity, with pressure p
 * accepted but never read. Each property method first passes its salinity argument through
 * ResolveSeaWaterSalinity, so an omitted (NaN) or zero salinity becomes 0.035. Specific heat and
 * thermal conductivity then convert it with ToPracticalSalinity, and specific heat also rescales t
 * through ToT68. No method checks t against a range, which fits the ±9999 limits.
 */
using System;

namespace Renneren {

    class SeaWaterInternalFluid : MonoPhaseInternalFluid {

        const double DefaultSeaWaterSalinity = 0.035;

        public override double MinTemperature {
            // No physical minimum temperature exists because we do not check for freezing temperature.
            // This is why property functions accept temperatures outside their validity range [-2 C, 180 C].
            get { return -9999; }
        }
        public override double MaxTemperature {
            // No physical maximum temperature exists because we do not check for vaporization temperature.
            // This is why property functions accept temperatures outside their validity range [-2 C, 180 C].
            get { return 9999; }
        }

        internal SeaWaterInternalFluid() : base(InternalFluidCategory.Monophase, InternalFluidType.SeaWater, 0) { }

        /// <summary>
        /// NaN and exactly zero both map to the default, so pure water (s = 0) cannot be requested.
        /// Every other value, negative ones too, passes through unchanged.
        /// </summary>
        double ResolveSeaWaterSalinity(double x) {
            if (double.IsNaN(x) || x == 0d)
                return DefaultSeaWaterSalinity;
            return x;
        }

        /// <summary>
        /// Example: the default 0.035 becomes 35 / 1.00472 ≈ 34.836.
        /// </summary>
        double ToPracticalSalinity(double s) { return s * 1000 / 1.00472; }
        /// <summary>
        /// Example: t = 25 gives about 25.00625.
        /// </summary>
        double ToT68(double t) { return t / 0.99975; }

        public override double GetDensity(double p, double t, double x = double.NaN) {
            double s = ResolveSeaWaterSalinity(x);
            // Polynomial in t up to the fourth power, plus salt terms linear in s and one s²t²
            // term. At t = 0 only 999.92293295 + 802.00240891 s remains, about 1027.99 for the
            // default s.
            return 999.92293295
                + 0.020341179217 * t
                - 0.0061624591598 * MathUtils.Pow2(t)
                + 0.000022614664708 * MathUtils.Pow3(t)
                - 0.000000046570659168 * MathUtils.Pow4(t)
                + 802.00240891 * s
                - 2.0005183488 * s * t
                + 0.016771024982 * s * MathUtils.Pow2(t)
                - 0.000030600536746 * s * MathUtils.Pow3(t)
                - 0.000016132224742 * MathUtils.Pow2(s) * MathUtils.Pow2(t);
        }

        public override double GetEnthalpy(double p, double t, double x = double.NaN) {
            // Worked example at t = 0 and the default s = 0.035: h2o = 141.355 and sal ≈ −9637.8,
            // so the result is 141.355 + 337.32 ≈ 478.68.
            double s = ResolveSeaWaterSalinity(x);

            // H2O Part
            double h2o = 141.355 + 4202.07 * t - 0.535 * Math.Pow(t, 2) + 0.004 * Math.Pow(t, 3);
            // SeaWater part (without Humid Air and Gas Hydrates)
            double sal = -23482.5 + 315183 * s + 2802690 * Math.Pow(s, 2) - 14460600 * Math.Pow(s, 3) +
                7826.07 * t - 44.1733 * Math.Pow(t, 2) + 0.21394 * Math.Pow(t, 3) - 19910.8 * s * t +
                27784.6 * s * s * t + 97.2801 * s * Math.Pow(t, 2);
            // total
            double result = h2o - (s * sal);

            return result;
        }

        public override double GetSpecificHeat(double p, double t, double x = double.NaN) {
            double s = ResolveSeaWaterSalinity(x);
            double salinity = ToPracticalSalinity(s);
            double t68 = ToT68(t);
            // Absolute temperature from the rescaled t. Each of a0..a3 below is a quadratic in
            // practical salinity and weights one power of this T.
            double T = t68 + 273.15;

            double a0 = 5.328 - 0.0976 * salinity + 0.000404 * MathUtils.Pow2(salinity);
            double a1 = -0.006913 + 0.0007351 * salinity - 0.00000315 * MathUtils.Pow2(salinity);
            double a2 = 0.000009600 - 0.000001927 * salinity + 0.00000000823 * MathUtils.Pow2(salinity);
            double a3 = 0.0000000025 + 0.000000001666 * salinity - 0.000000000007125 * MathUtils.Pow2(salinity);

            double cp_kJperKgK = a0 + a1 * T + a2 * MathUtils.Pow2(T) + a3 * MathUtils.Pow3(T);
            // Multiplies by 1000 to convert from the per-kJ value that the variable name states.
            return cp_kJperKgK * 1000;
        }

        public override double GetThermalConductivity(double p, double t, double x = double.NaN) {
            // Same rescaling as ToT68, plus 273.15.
            double T95 = (t / 0.99975) + 273.15;
            double L1 = 240 + 0.0002 * ToPracticalSalinity(ResolveSeaWaterSalinity(x));
            double L2 = 343.5 + 0.037 * ToPracticalSalinity(ResolveSeaWaterSalinity(x));
            // The cube root goes through Math.Pow, which returns NaN for a negative base. Once T95
            // exceeds 647 + 0.03 × practical salinity (about 648.05 K, roughly t = 374.8, at the
            // default salinity), the result is NaN.
            double K = Math.Log10(L1)
                + 0.434 * (2.3 - L2 / T95)
                * Math.Pow(1 - T95 / (647 + 0.03 * ToPracticalSalinity(ResolveSeaWaterSalinity(x))), 1d / 3);

            return Math.Pow(10, K) / 1000;
        }

        public override double GetDynamicViscosity(double p, double t, double x = double.NaN) {
            double s = ResolveSeaWaterSalinity(x);
            // The denominator 0.157(t + 64.993)² − 91.296 reaches zero near t ≈ −40.9 and t ≈
            // −89.1, where L1 grows without bound. No temperature range is enforced to keep t away
            // from these points.
            double L1 = 0.000042844 + 1 / (0.157 * Math.Pow(t + 64.993, 2) - 91.296);
            double L2 = 1.541 + 0.01998 * t - 0.0000952 * Math.Pow(t, 2);
            double L3 = 7.974 - 0.07561 * t + 0.0004724 * Math.Pow(t, 2);
            // L1 depends only on t; the factor 1 + L2 s + L3 s² scales it for salinity.
            return L1 * (1 + L2 * s + L3 * Math.Pow(s, 2));
        }

    }


}
