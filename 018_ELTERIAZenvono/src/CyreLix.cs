/*
 * Gas-side and tube-side heat-transfer and pressure-drop correlations, plus fluid and gas
 * selection by integer id. No method in Correlations takes arguments. Each one reads geometry and
 * coefficients from Common.HXDATA, gas state from Common.XGAS and tube-fluid state from
 * Common.XFLD, so callers must fill those objects before calling. The dispatchers hSP, fTP, hTP
 * and hTPBM pick one correlation, in the two-phase cases by the sign of XFLD.Qex. Fluids assigns a
 * shared property object through a ref parameter and records the chosen id in the static
 * FluidCode, which FluidName later reads.
 */
using System;
using System.Linq;

namespace ELTERIA.Zenvono
{
    /// <summary>
    /// Stateless formula collection. Results depend entirely on the current contents of Common, so
    /// a call made before the gas or fluid state is updated returns values for the previous state.
    /// </summary>
    internal static class Correlations
    {
        /// <summary>
        /// Power law in the gas Reynolds number: jColbAdry * Re^jColbBdry. For example, A = 0.2 and
        /// B = -0.4 at Re = 1000 give 0.2 * 1000^-0.4 ≈ 0.0126.
        /// </summary>
        internal static double jColbDryGASDBM()
        {
            return Common.HXDATA.jColbAdry * Math.Pow(Common.XGAS.Re, Common.HXDATA.jColbBdry);
        }

        /// <summary>
        /// Pressure loss from a power law in Gmax/rho, the ratio of mass velocity to density, times
        /// density. The result is scaled by 0.001, so the coefficients DpCdry and DpDdry must be
        /// fitted to that scaling.
        /// </summary>
        internal static double DPDryGASDBM()
        {
            return 0.001 * Common.XGAS.rho * Common.HXDATA.DpCdry * Math.Pow(Common.XGAS.Gmax / Common.XGAS.rho, Common.HXDATA.DpDdry);
        }

        /// <summary>
        /// Same power-law form as jColbDryGASDBM but with the wet-surface coefficient pair.
        /// </summary>
        internal static double jColbWetGASDBM()
        {
            return Common.HXDATA.jColbAwet * Math.Pow(Common.XGAS.Re, Common.HXDATA.jColbBwet);
        }

        /// <summary>
        /// Uses the dry coefficients when the outlet humidity Xout equals the inlet value X_gas_i
        /// after both are rounded to four decimals, which means no moisture left the gas. For
        /// example, Xout 0.00812 and X_gas_i 0.00808 both round to 0.0081 and take the dry branch.
        /// Math.Round here uses banker's rounding on exact halves.
        /// </summary>
        internal static double DPWetGASDBM()
        {
            if (Math.Round(Common.GAS.Xout() * 10000.0) * 0.0001 == Math.Round(Common.HXDATA.X_gas_i * 10000.0) * 0.0001) return 0.001 * Common.XGAS.rho * Common.HXDATA.DpCdry * Math.Pow(Common.XGAS.Gmax / Common.XGAS.rho, Common.HXDATA.DpDdry);
            else return 0.001 * Common.XGAS.rho * Common.HXDATA.DpCwet * Math.Pow(Common.XGAS.Gmax / Common.XGAS.rho, Common.HXDATA.DpDwet);
        }

        /// <summary>
        /// Two formula sets chosen by the number of rows. A single row uses exponents a and b that
        /// depend on ln Re. Several rows use exponents c through f, which also depend on NL.
        /// </summary>
        internal static double jPlainDryWang2000()
        {
            double Get_jPlainDryWang2000_ReturnValue = default;
            // Length scale 4 * L * Amin / A0, shared with the pressure-drop methods below. A zero
            // A0 makes it infinite and spoils every ratio built from it.
            double barLh = 4 * Common.HXDATA.L * Common.HXDATA.Amin / Common.HXDATA.A0;

            // NL is rounded to an integer only for this test. Convert.ToInt32 uses banker's
            // rounding, so 1.4 takes the single-row branch while 1.6 and 2 take the multi-row
            // branch.
            if (Convert.ToInt32(Common.HXDATA.NL) == 1)
            {
                double a = 1.9 - 0.23 * Math.Log(Common.XGAS.Re);
                double b = -0.236 + 0.126 * Math.Log(Common.XGAS.Re);
                Get_jPlainDryWang2000_ReturnValue = 0.108 * Math.Pow(Common.XGAS.Re, -0.29) * Math.Pow(Common.HXDATA.XH / Common.HXDATA.XL, a) * Math.Pow(Common.HXDATA.p / Common.HXDATA.dc, -1.084) * Math.Pow(Common.HXDATA.p / barLh, -0.786) * Math.Pow(Common.HXDATA.p / Common.HXDATA.XH, b);
            }
            else
            {
                // ln Re sits in several denominators. At Re = 1, ln Re is 0 and these exponents
                // become infinite, so Re must stay above 1.
                double c = -0.361 - 0.042 * Common.HXDATA.NL / Math.Log(Common.XGAS.Re) + 0.158 * Math.Log(Common.HXDATA.NL * Math.Pow(Common.HXDATA.p / Common.HXDATA.dc, 0.41));
                double d = -1.224 - 0.076 * Math.Pow(Common.HXDATA.XL / barLh, 1.42) / Math.Log(Common.XGAS.Re);
                double e = -0.083 + 0.058 * Common.HXDATA.NL / Math.Log(Common.XGAS.Re);
                double f = -5.735 + 1.21 * Math.Log(Common.XGAS.Re / Common.HXDATA.NL);
                Get_jPlainDryWang2000_ReturnValue = 0.086 * Math.Pow(Common.XGAS.Re, c) * Math.Pow(Common.HXDATA.NL, d) * Math.Pow(Common.HXDATA.p / Common.HXDATA.dc, e) * Math.Pow(Common.HXDATA.p / barLh, f) * Math.Pow(Common.HXDATA.p / Common.HXDATA.XH, -0.93);
            }
            return Get_jPlainDryWang2000_ReturnValue;
        }

        /// <summary>
        /// Friction factor tgnd from ratios of HXDATA, turned into a pressure drop. The loss
        /// combines four terms: friction, acceleration from the density change rho to rho2, and
        /// entry and exit terms weighted by ai and ao.
        /// </summary>
        internal static double pPlainDryWang2000()
        {
            double Get_pPlainDryWang2000_ReturnValue = default;
            // Friction is referred to the mean of the gas densities rho and rho2.
            double tgrho = 0.5 * (Common.XGAS.rho + Common.XGAS.rho2);
            double s;
            // Area ratio s from Amin and the frontal height. tubeArr = 1 leaves NH tube rows,
            // while tubeArr = 0 adds half a row (NH + 0.5). The same expression is repeated in
            // pWavyDryWang2000.
            s = Common.HXDATA.Amin / (Common.HXDATA.W * Common.HXDATA.XH * (Common.HXDATA.NH + 0.5 * (1.0 - Common.HXDATA.tubeArr)));

            {
                double tgna = -0.764 + 0.739 * Common.HXDATA.XH / Common.HXDATA.XL + 0.177 * Common.HXDATA.p / Common.HXDATA.dc - 0.00758 / Common.HXDATA.NL;
                // Exponents tgnb and tgnc depend on 1/ln Re. They change sign near Re ≈ 59.2
                // (tgnb) and Re ≈ 10450 (tgnc), so the fitted range of Re matters.
                double tgnb = -15.689 + 64.021 / Math.Log(Common.XGAS.Re);
                double tgnc = 1.696 - 15.695 / Math.Log(Common.XGAS.Re);
                double tgnd = 0.0267 * Math.Pow(Common.XGAS.Re, tgna) * Math.Pow(Common.HXDATA.XH / Common.HXDATA.XL, tgnb) * Math.Pow(Common.HXDATA.p / Common.HXDATA.dc, tgnc);

                // 0.001 * Gmax²/(2 rho) multiplies the bracket. When rho equals rho2, the
                // acceleration term vanishes and the entry and exit terms reduce to (ai - ao)(1 -
                // s²).
                Get_pPlainDryWang2000_ReturnValue = 0.001 * Common.XGAS.Gmax * Common.XGAS.Gmax / (2.0 * Common.XGAS.rho) * (tgnd * Common.HXDATA.A0 / Common.HXDATA.Amin * Common.XGAS.rho / tgrho + 2.0 * (Common.XGAS.rho / Common.XGAS.rho2 - 1.0) + Common.XGAS.ai * (1.0 - s * s) - Common.XGAS.ao * (1.0 - s * s) * (Common.XGAS.rho / Common.XGAS.rho2));
            }

            return Get_pPlainDryWang2000_ReturnValue;
        }

        /// <summary>
        /// Fixed angle beta = 8.12 degrees, with H = tan(beta) ≈ 0.1427. Formulas split at Re =
        /// 1000, and the result is multiplied by 1.45 on return.
        /// </summary>
        internal static double jWavyDryWang2000()
        {
            double Get_jWavyDryWang2000_ReturnValue = default;
            double beta = 8.12;
            double H;

            {
                H = Math.Tan(Common.Pi / 180 * beta);
                // barTH is p minus t·cos(beta), a spacing reduced by the projected thickness. It
                // divides in several places and must stay positive.
                double barTH = Common.HXDATA.p - Common.HXDATA.t * Math.Cos(Common.Pi / 180 * beta);
                double barLh = 4 * Common.HXDATA.L * Common.HXDATA.Amin / Common.HXDATA.A0;

                double b, c, j, k;
                // Re exactly 1000 takes the upper-range branch.
                if (Common.XGAS.Re < 1000)
                {
                    b = 0.0045 - 0.491 * Math.Pow(Common.XGAS.Re, -0.0316 - 0.017 * Math.Log(Common.HXDATA.NL * H)) * Math.Pow(Common.HXDATA.XL / Common.HXDATA.XH, -0.109 * Math.Log(Common.HXDATA.NL * H)) * Math.Pow(Common.HXDATA.dc / barLh, (0.542 + 0.0471 * Common.HXDATA.NL) * Math.Pow(barTH / Common.HXDATA.dc, 0.984) * Math.Pow(barTH / Common.HXDATA.XH, -0.349));
                    j = -2.72 + 6.84 * H;
                    k = 2.66 * H;
                    Get_jWavyDryWang2000_ReturnValue = 0.882 * Math.Pow(Common.XGAS.Re, b) * Math.Pow(Common.HXDATA.dc / barLh, j) * Math.Pow(barTH / Common.HXDATA.XH, k) * Math.Pow(barTH / Common.HXDATA.dc, -1.58) * Math.Pow(H, -0.2);
                }
                else
                {
                    c = -0.0545 - 0.0538 * H - 0.302 * Math.Pow(Common.HXDATA.NL, -0.24) * Math.Pow(barTH / Common.HXDATA.XL, -1.3) * Math.Pow(Common.HXDATA.XL / Common.HXDATA.XH, 0.379) * Math.Pow(Common.HXDATA.XL / barLh, -1.35) * Math.Pow(H, -0.256);
                    // ln(0.5 * NL) is zero at NL = 2, which makes the last factor equal to 1
                    // there.
                    j = -1.29 * Math.Pow(Common.HXDATA.XL / Common.HXDATA.XH, 1.77 - 9.43 * H) * Math.Pow(Common.HXDATA.dc / barLh, 0.229 - 1.43 * H) * Math.Pow(Common.HXDATA.NL, -0.166 - 1.08 * H) * Math.Pow(barTH / Common.HXDATA.XH, -0.174 * Math.Log(0.5 * Common.HXDATA.NL));
                    Get_jWavyDryWang2000_ReturnValue = 0.0646 * Math.Pow(Common.XGAS.Re, c) * Math.Pow(Common.HXDATA.dc / barLh, j) * Math.Pow(barTH / Common.HXDATA.XH, -1.03) * Math.Pow(Common.HXDATA.XL / Common.HXDATA.dc, 0.432) * Math.Pow(H, -0.692) * Math.Pow(Common.HXDATA.NL, -0.737);
                }
            }

            // The 1.45 multiplier applies to both Re branches.
            return Get_jWavyDryWang2000_ReturnValue * 1.45;
        }

        /// <summary>
        /// Friction factor by the same Re &lt; 1000 split and fixed angle as jWavyDryWang2000. It
        /// is then converted to pressure drop by the same four-term bracket as pPlainDryWang2000.
        /// </summary>
        internal static double pWavyDryWang2000()
        {
            double Get_pWavyDryWang2000_ReturnValue = default;
            double beta = 8.12;
            double H;

            H = Math.Tan(Common.Pi / 180 * beta);
            double barTH = Common.HXDATA.p - Common.HXDATA.t * Math.Cos(Common.Pi / 180 * beta);
            double barLh = 4 * Common.HXDATA.L * Common.HXDATA.Amin / Common.HXDATA.A0;
            double a, c, d, e;
            if (Common.XGAS.Re < 1000)
            {
                // Math.Pow of a negative base to 0.2054 is NaN. This branch therefore gives a
                // number only for ln Re ≥ 5.26, about Re ≥ 192.
                a = -0.574 - 0.137 * Math.Pow(Math.Log(Common.XGAS.Re) - 5.26, 0.2054) * Math.Pow(Common.HXDATA.XH / Common.HXDATA.dc, -0.765) * Math.Pow(Common.HXDATA.dc / barLh, -0.243) * Math.Pow(barTH / barLh, -0.474) * Math.Pow(H, -0.217) * Math.Pow(Common.HXDATA.NL, 0.035);
                c = -3.05 * H;
                d = -0.192 * Common.HXDATA.NL;
                e = -0.64 * H;
                Get_pWavyDryWang2000_ReturnValue = 4.37 * Math.Pow(Common.XGAS.Re, a) * Math.Pow(barTH / barLh, c) * Math.Pow(Common.HXDATA.XL / Common.HXDATA.XH, d) * Math.Pow(Common.HXDATA.dc / barLh, 0.2054) * Math.Pow(Common.HXDATA.NL, e);
            }
            else
            {
                a = -0.141 * Math.Pow(barTH / Common.HXDATA.XL, 0.0512) * Math.Pow(H, -0.472) * Math.Pow(Common.HXDATA.XL / Common.HXDATA.XH, 0.35) * Math.Pow(Common.HXDATA.XH / barLh, 0.449 * H) * Math.Pow(Common.HXDATA.NL, -0.049 + 0.237 * H);
                c = -0.562 * Math.Pow(Math.Log(Common.XGAS.Re), -0.0923) * Math.Pow(Common.HXDATA.NL, 0.013);
                d = 0.302 * Math.Pow(Common.XGAS.Re, 0.03) * Math.Pow(Common.HXDATA.XH / Common.HXDATA.dc, 0.026);
                e = -0.306 + 3.63 * H;
                Get_pWavyDryWang2000_ReturnValue = 0.228 * Math.Pow(Common.XGAS.Re, a) * Math.Pow(H, c) * Math.Pow(barTH / Common.HXDATA.XL, d) * Math.Pow(Common.HXDATA.XL / Common.HXDATA.dc, e) * Math.Pow(Common.HXDATA.dc / barLh, 0.383) * Math.Pow(Common.HXDATA.XL / Common.HXDATA.XH, -0.247);
            }


            double tgrho = 0.5 * (Common.XGAS.rho + Common.XGAS.rho2);
            double s = Common.HXDATA.Amin / (Common.HXDATA.W * Common.HXDATA.XH * (Common.HXDATA.NH + 0.5 * (1.0 - Common.HXDATA.tubeArr)));

            // 0.00145 is the 0.001 scaling of the plain version times 1.45. The bracket otherwise
            // matches pPlainDryWang2000 term for term, with the wavy friction factor in place of
            // tgnd.
            return 0.00145 * Common.XGAS.Gmax * Common.XGAS.Gmax / (2.0 * Common.XGAS.rho) * (Get_pWavyDryWang2000_ReturnValue * Common.HXDATA.A0 / Common.HXDATA.Amin * Common.XGAS.rho / tgrho + 2.0 * (Common.XGAS.rho / Common.XGAS.rho2 - 1.0) + Common.XGAS.ai * (1.0 - s * s) - Common.XGAS.ao * (1.0 - s * s) * (Common.XGAS.rho / Common.XGAS.rho2));
        }

        /// <summary>
        /// (0.79 ln Re - 1.64)^-2 from the tube-side Reynolds number XFLD.Re. At Re = 10000, ln Re
        /// ≈ 9.210, giving (5.636)^-2 ≈ 0.0315.
        /// </summary>
        internal static double fPetukhov()
        {
            return Math.Pow(0.79 * Math.Log(Common.XFLD.Re) - 1.64, -2.0);
        }

        /// <summary>
        /// Friction factor from relative roughness e/di and XFLD.Re. di must be non-zero, and the
        /// logarithm's argument must stay positive.
        /// </summary>
        internal static double fFang()
        {
            return 1.613 * Math.Pow(Math.Log(0.234 * Math.Pow(Common.HXDATA.e / Common.HXDATA.di, 1.1007) - 60.525 / Math.Pow(Common.XFLD.Re, 1.1105) + 56.291 / Math.Pow(Common.XFLD.Re, 1.0712)), -2.0);
        }

        /// <summary>
        /// Single-phase friction factor. Below Re 2300 it is 96/Re; above 3000 it is fFang. Between
        /// the two it interpolates linearly. For example, at Re = 2650 the weight is 350/700 = 0.5,
        /// so the result is the average of 96/2650 ≈ 0.0362 and fFang at 2650.
        /// </summary>
        internal static double fSP()
        {
            double Get_fSP_ReturnValue = default;
            double da, db;
            da = 96D / Common.XFLD.Re;
            // fFang is evaluated on every call, even when the laminar value is returned.
            db = fFang();
            if (Common.XFLD.Re < 2300)
            {
                Get_fSP_ReturnValue = da;
            }
            else if (Common.XFLD.Re > 3000)
            {
                Get_fSP_ReturnValue = db;
            }
            else
                Get_fSP_ReturnValue = da + (db - da) / (3000D - 2300D) * (Common.XFLD.Re - 2300D);

            return Get_fSP_ReturnValue;
        }

        /// <summary>
        /// 0.023 Re^0.8 Pr^0.4, converted from a dimensionless group to a coefficient by lam/di.
        /// </summary>
        internal static double hDittus()
        {
            return 0.023 * Math.Pow(Common.XFLD.Re, 0.8) * Math.Pow(Common.XFLD.Pr, 0.4) * Common.XFLD.lam / Common.HXDATA.di;
        }

        /// <summary>
        /// Blends a laminar expression ha and a turbulent one hb. Their limits move with the
        /// clamped length ratio xdi, and the result is a dimensionless group converted by lam/di on
        /// return.
        /// </summary>
        internal static double hTamGhajar()
        {
            double Get_hTamGhajar_ReturnValue = default;
            double ha, hb;
            // x/di is clamped to [3, 192]. For example, x/di = 1 becomes 3 and x/di = 500 becomes
            // 192, so both entrance effects and the thresholds below stay bounded.
            double xdi = Math.Min(Math.Max(3.0, Common.XFLD.x / Common.HXDATA.di), 192.0);

            ha = 1.24 * Math.Pow(Common.XFLD.Re * Common.XFLD.Pr / xdi + 0.025 * Math.Pow(Common.XFLD.Gr * Common.XFLD.Pr, 0.75), 1.0 / 3.0) * Math.Pow(Common.XFLD.mu_b / Common.XFLD.mu_w, 0.14);
            hb = 0.023 * Math.Pow(Common.XFLD.Re, 0.8) * Math.Pow(Common.XFLD.Pr, 0.385) * Math.Pow(xdi, -0.0054) * Math.Pow(Common.XFLD.mu_b / Common.XFLD.mu_w, 0.14);

            double xdid;
            xdid = 192.0 - xdi;
            // With xdi = 192 (xdid = 0) the limits are Re 2157 and 8475. With xdi = 3 (xdid = 189)
            // they drop to 2157 - 122.85 = 2034.15 and 8475 - 1753.92 = 6721.08.
            if (Common.XFLD.Re < 2157.0 - 0.65 * xdid)
            {
                Get_hTamGhajar_ReturnValue = ha;
            }
            else if (Common.XFLD.Re > 8475.0 - 9.28 * xdid)
            {
                Get_hTamGhajar_ReturnValue = hb;
            }
            else
            {
                double Res, dRes, r;
                Res = 1766.0;
                dRes = 276.0;
                r = -0.955;

                // Transition form built from ha, hb and the constants Res = 1766, dRes = 276 and r
                // = -0.955.
                Get_hTamGhajar_ReturnValue = ha + Math.Pow(Math.Exp((Res - Common.XFLD.Re) / dRes) + Math.Pow(hb, r), r);
            }
            return Get_hTamGhajar_ReturnValue * Common.XFLD.lam / Common.HXDATA.di;
        }

        /// <summary>
        /// Single-phase tube-side coefficient, delegated to hTamGhajar. hDittus is not used here.
        /// </summary>
        internal static double hSP()
        {
            return hTamGhajar();
        }

        /// <summary>
        /// Two-phase pressure gradient, delegated to Friedel79.
        /// </summary>
        internal static double fTP()
        {
            return Friedel79();
        }

        /// <summary>
        /// A positive Qex selects TEC2003_cond; zero or negative Qex selects Padova_boil.
        /// </summary>
        internal static double hTP()
        {
            if (Common.XFLD.Qex > 0) return TEC2003_cond();
            else return Padova_boil();
        }

        /// <summary>
        /// Same Qex test as hTP, but a positive Qex selects Shah79ext instead of TEC2003_cond.
        /// </summary>
        internal static double hTPBM()
        {
            if (Common.XFLD.Qex > 0) return Shah79ext();
            else return Padova_boil();
        }

        /// <summary>
        /// Two-phase pressure gradient built as a liquid-only friction gradient times the
        /// multiplier K. K uses vapour quality q, the densities, the viscosities and the
        /// homogeneous density rhoTP. At q = 0, F1 is 0 and E is 1, so K = 1.
        /// </summary>
        internal static double Friedel79()
        {
            double rhoTP = 1.0 / (Common.XFLD.q / Common.XFLD.rhoG + (1.0 - Common.XFLD.q) / Common.XFLD.rhoL);
            double Wef = Common.XFLD.G * Common.XFLD.G * Common.HXDATA.di / (Common.XFLD.sigma * rhoTP);
            double Frl = Common.XFLD.G * Common.XFLD.G / (Common.g * Common.HXDATA.di * (rhoTP * rhoTP));
            double ReL = Common.XFLD.G * Common.HXDATA.di / Common.XFLD.muL;
            double ReG = Common.XFLD.G * Common.HXDATA.di / Common.XFLD.muG;
            double fL = 0.079 / Math.Pow(ReL, 0.25);
            double fG = 0.079 / Math.Pow(ReG, 0.25);
            double E = (1.0 - Common.XFLD.q) * (1.0 - Common.XFLD.q) + Common.XFLD.q * Common.XFLD.q * Common.XFLD.rhoL * fG / (Common.XFLD.rhoG * fL);
            double F1 = Math.Pow(Common.XFLD.q, 0.78) * Math.Pow(1.0 - Common.XFLD.q, 0.224);
            double F2 = Math.Pow(Common.XFLD.rhoL / Common.XFLD.rhoG, 0.91) * Math.Pow(Common.XFLD.muG / Common.XFLD.muL, 0.19) * Math.Pow(1.0 - Common.XFLD.muG / Common.XFLD.muL, 0.7);
            double K = E + 3.24 * F1 * F2 / (Math.Pow(Frl, 0.045) * Math.Pow(Wef, 0.035));
            // The leading factor depends on di. For di = 0.01 the tanh argument is about -4.993,
            // so tanh ≈ -1 and the factor is about 1. For di well below 0.0055, tanh approaches +1
            // and the factor approaches 1 + 1/(54q + 2), which is 1.5 at q = 0.
            return (1.0 + 1.0 / (54.0 * Common.XFLD.q + 2.0) * 0.5 * (1.0 + Math.Tanh(-(Common.HXDATA.di - 0.0055) / 0.0009 + 0.007))) * 1.0E-3 * 4.0 * fL / Common.HXDATA.di * (Common.XFLD.G * Common.XFLD.G) / 2.0 / Common.XFLD.rhoL * K;
        }

        /// <summary>
        /// Below q 0.01 the fluid is treated as all liquid and above 0.99 as all vapour, each with
        /// the 0.023 Re^0.8 Pr^0.4 form on that phase's properties. In between, the liquid-only
        /// value is multiplied by a factor in q and the reduced pressure Pred.
        /// </summary>
        internal static double Shah79ext()
        {
            double ReL;

            double PrL;
            if (Common.XFLD.q < 0.01)
            {
                ReL = Common.XFLD.G * Common.HXDATA.di / Common.XFLD.muL;
                PrL = Common.XFLD.muL * Common.XFLD.CpL / Common.XFLD.lamL;
                return 0.023 * Math.Pow(ReL, 0.8) * Math.Pow(PrL, 0.4) * Common.XFLD.lamL / Common.HXDATA.di;
            }

            if (Common.XFLD.q > 0.99)
            {
                ReL = Common.XFLD.G * Common.HXDATA.di / Common.XFLD.muG;
                PrL = Common.XFLD.muG * Common.XFLD.CpG / Common.XFLD.lamG;
                return 0.023 * Math.Pow(ReL, 0.8) * Math.Pow(PrL, 0.4) * Common.XFLD.lamG / Common.HXDATA.di;
            }
            ReL = Common.XFLD.G * Common.HXDATA.di / Common.XFLD.muL;
            PrL = Common.XFLD.CpL * Common.XFLD.muL / Common.XFLD.lamL;
            // For example, q = 0.5 and Pred = 0.2 give a multiplier of 0.574 + 3.8 * 0.574 / 0.543
            // ≈ 4.60 on the liquid-only coefficient.
            return Common.XFLD.lamL / Common.HXDATA.di * 0.023 * Math.Pow(ReL, 0.8) * Math.Pow(PrL, 0.4) * (Math.Pow(1.0 - Common.XFLD.q, 0.8) + 3.8 * Math.Pow(Common.XFLD.q, 0.76) * Math.Pow(1.0 - Common.XFLD.q, 0.04) / Math.Pow(Common.XFLD.Pred, 0.38));
        }

        /// <summary>
        /// Same single-phase cut-offs as Shah79ext. In the two-phase range it estimates void
        /// fraction, a dry angle of the tube wall and a liquid film thickness. It then mixes a film
        /// coefficient chf on the dry angle with a convective coefficient chc on the rest.
        /// </summary>
        internal static double TEC2003_cond()
        {
            if (Common.XFLD.q < 0.01)
            {
                double ReL = Common.XFLD.G * Common.HXDATA.di / Common.XFLD.muL;
                double PrL = Common.XFLD.muL * Common.XFLD.CpL / Common.XFLD.lamL;
                return 0.023 * Math.Pow(ReL, 0.8) * Math.Pow(PrL, 0.4) * Common.XFLD.lamL / Common.HXDATA.di;
            }
            else if (Common.XFLD.q > 0.99)
            {
                double ReG = Common.XFLD.G * Common.HXDATA.di / Common.XFLD.muG;
                double PrG = Common.XFLD.muG * Common.XFLD.CpG / Common.XFLD.lamG;
                return 0.023 * Math.Pow(ReG, 0.8) * Math.Pow(PrG, 0.4) * Common.XFLD.lamG / Common.HXDATA.di;
            }

            double cAi = Common.Pi / 4.0 * Common.HXDATA.di * Common.HXDATA.di;
            double ca = Common.XFLD.hLG;
            double cDTwall = Common.XFLD.DTwall;
            double cG = Common.XFLD.G;
            // Quality is clamped to [0.0001, 0.9999]. The divisions by cq, (1 - cq) and ceps below
            // then stay finite.
            double cq = Math.Min(0.9999, Math.Max(Common.XFLD.q, 0.0001));
            double cDihyd = Common.HXDATA.di;
            double crhoL = Common.XFLD.rhoL;
            double crhoG = Common.XFLD.rhoG;
            double cCp = Common.XFLD.CpL;
            double cmuL = Common.XFLD.muL;
            double clam = Common.XFLD.lamL;
            double cSigma = Common.XFLD.sigma;

            // Void fraction ceps is the logarithmic mean of the homogeneous value cepsHom and the
            // drift-type value cepsRA. The zero check skips Log(0) when cepsHom is 0.
            double cepsHom = cq * crhoL / (cq * crhoL + (1.0 - cq) * crhoG);
            double cepsRA = cq / crhoG / ((1.0 + 0.12 * (1.0 - cq)) * (cq / crhoG + (1.0 - cq) / crhoL) + 1.18 * (1.0 - cq) / cG * Math.Pow(Common.g * cSigma * (crhoL - crhoG) / (crhoL * crhoL), 0.25));

            double ceps;
            if (cepsHom == 0.0)
            {
                ceps = 0.0;
            }
            else
            {
                ceps = (cepsHom - cepsRA) / Math.Log(cepsHom / cepsRA);
            }

            double cAL = cAi * (1.0 - ceps);
            // cthetaStrat is a stratified angle that depends only on ceps. It is computed before
            // the flow-pattern limits that decide how much of it is used.
            double cthetaStrat = 6.283234 - 2.0 * (Common.Pi * (1.0 - ceps) + Math.Pow(4.7124255, 1.0 / 3.0) * (1.0 - 2.0 * (1.0 - ceps) + Math.Pow(1.0 - ceps, 1.0 / 3.0) - Math.Pow(ceps, 1.0 / 3.0)) - 0.005 * (1.0 - ceps) * ceps * (1.0 - 2.0 * (1.0 - ceps)) * (1.0 + 4.0 * ((1.0 - ceps) * (1.0 - ceps) + ceps * ceps)));
            double cALD = cAi * (1.0 - ceps) / (cDihyd * cDihyd);
            double cAGD = cAi * ceps / (cDihyd * cDihyd);
            // chLD is floored at 0.0001 because it appears squared in a denominator of cGwavy.
            double chLD = Math.Max(0.5 * (1.0 - Math.Cos((6.283234 - cthetaStrat) / 2.0)), 0.0001);
            double cF1 = 0.0;
            double cF2 = 1.023;
            double cGwavy = Math.Pow(16.0 * (cAGD * cAGD * cAGD) * Common.g * cDihyd * crhoL * crhoG / (cq * cq * (Common.Pi * Common.Pi) * Math.Pow(1.0 - (2.0 * chLD - 1.0) * (2.0 * chLD - 1.0), 0.5)) * (Common.Pi * Common.Pi / (25.0 * chLD * chLD) * Math.Pow(1.0 - cq, -cF1) * Math.Pow(Common.g * cDihyd * cDihyd * crhoL / cSigma, -cF2) + 1.0), 0.5) + 50.0 - 75.0 * Math.Exp(-(Math.Pow(cq * cq - 0.97, 2.0) / (Math.Max(cq, -3.0) * (1.0 - cq))));
            double cGstrat = Math.Pow(51211.69 * cALD * cAGD * cAGD * crhoG * (crhoL - crhoG) * cmuL * Common.g / (cq * cq * (1.0 - cq) * Common.Pi * Common.Pi * Common.Pi), 1.0 / 3.0) + 20.0 * cq;

            // Interpolates between the cGstrat and cGwavy mass-velocity limits. When cG is outside
            // that band, the square root may be NaN, but the checks that follow overwrite it with
            // 0 above cGwavy or with cthetaStrat below cGstrat.
            double cthetaDry = cthetaStrat * Math.Pow((cGwavy - cG) / (cGwavy - cGstrat), 0.5);
            if (cG > cGwavy)
            {
                cthetaDry = 0.0;
            }
            else if (cG < cGstrat)
            {
                cthetaDry = cthetaStrat;
            }

            // Film thickness comes from spreading liquid area cAL over the wetted angle. A
            // non-positive root, or a value above di/2, falls back to di/2.
            double cRoot = cDihyd * cDihyd - 8.0 * cAL / (6.283234 - cthetaDry);
            double cdelta;
            if (cRoot > 0.0)
            {
                cdelta = Math.Min(cDihyd / 2.0, (cDihyd - Math.Pow(cRoot, 0.5)) / 2.0);
            }
            else
            {
                cdelta = cDihyd / 2.0;
            }

            double cReL = 4.0 * cG * (1.0 - cq) * cdelta / ((1.0 - ceps) * cmuL);
            double cPrL = cCp * cmuL / clam;
            // The last factor cG / Max(cG, cGstrat) is 1 when cG ≥ cGstrat and shrinks linearly
            // below it.
            double cfi = 1.0 + Math.Pow(cq / (1.0 - cq) * (1.0 - ceps) / ceps * crhoL / crhoG, 0.5) * Math.Pow((crhoL - crhoG) * Common.g * cdelta * cdelta / cSigma, 0.25) * (cG / Math.Max(cG, cGstrat));
            double chc = 0.003 * Math.Pow(cReL, 0.74) * Math.Pow(cPrL, 0.5) * clam / cdelta * cfi;
            // |DTwall| is floored at 0.001, so a zero wall temperature difference does not divide
            // by zero.
            double chf = 0.728 * Math.Pow(crhoL * (crhoL - crhoG) * Common.g * ca * clam * clam * clam / (cmuL * cDihyd * Math.Max(Math.Abs(cDTwall), 0.001)), 0.25);

            // Angle-weighted mean. cthetaDry = 0 returns chc alone, and cthetaDry equal to
            // 6.283234 would return chf alone.
            return (cthetaDry * chf + (6.283234 - cthetaDry) * chc) / 6.283234;
        }

        /// <summary>
        /// Same single-phase cut-offs at q 0.01 and 0.99. In the two-phase range it returns the
        /// larger of a convective value hNB1 and a nucleate value hNB2, both scaled from the
        /// liquid-fraction coefficient hLO.
        /// </summary>
        internal static double Padova_boil()
        {
            double boilingNumber;
            if (Common.XFLD.q < 0.01)
            {
                double ReL0 = Common.XFLD.G * Common.HXDATA.di / Common.XFLD.muL;
                double PrL0 = Common.XFLD.muL * Common.XFLD.CpL / Common.XFLD.lamL;
                return 0.023 * Math.Pow(ReL0, 0.8) * Math.Pow(PrL0, 0.4) * Common.XFLD.lamL / Common.HXDATA.di;
            }
            else if (Common.XFLD.q > 0.99)
            {
                double ReG = Common.XFLD.G * Common.HXDATA.di / Common.XFLD.muG;
                double PrG = Common.XFLD.muG * Common.XFLD.CpG / Common.XFLD.lamG;
                return 0.023 * Math.Pow(ReG, 0.8) * Math.Pow(PrG, 0.4) * Common.XFLD.lamG / Common.HXDATA.di;
            }

            // Heat-flux area from di, W and NW. The boiling number divides |Qex| by this area and
            // by G·hLG, then floors the result at 0.0001.
            double A0P_P = Common.Pi * Common.HXDATA.di * Common.HXDATA.W / Common.HXDATA.NW;
            // For example, q = 0.5 and rhoG/rhoL = 0.04 give convectionNumber = 1 * 0.2 = 0.2,
            // which selects the middle exponential branch below.
            double convectionNumber = Math.Pow((1.0 - Common.XFLD.q) / Common.XFLD.q, 0.8) * Math.Pow(Common.XFLD.rhoG / Common.XFLD.rhoL, 0.5);
            boilingNumber = Math.Max(Math.Abs(Common.XFLD.Qex / A0P_P) / (Common.XFLD.G * Common.XFLD.hLG), 0.0001);
            double ReL = Common.XFLD.G * (1.0 - Common.XFLD.q) * Common.HXDATA.di / Common.XFLD.muL;
            double PrL = Common.XFLD.muL * Common.XFLD.CpL / Common.XFLD.lamL;
            double hLO = 0.023 * Math.Pow(ReL, 0.8) * Math.Pow(PrL, 0.4) * (Common.XFLD.lamL / Common.HXDATA.di);
            double hNB1 = 1.8 * hLO * Math.Pow(convectionNumber, -0.8);
            double C2;
            // C2 takes 14.7 above a boiling number of 0.0011 and 15.43 at or below it. It is used
            // only in the two lower convection-number branches.
            if (boilingNumber > 1.1E-3)
            {
                C2 = 14.7;
            }
            else
            {
                C2 = 15.43;
            }
            double hNB2;
            // The convection number selects the nucleate regime. Above 1 the branch depends on the
            // boiling-number threshold 0.003. Between 0.1 and 1, and below 0.1, exponential forms
            // are used that differ only in the exponent -0.1 or -0.15.
            if (convectionNumber > 1)
            {
                if (boilingNumber > 3.0E-3)
                {
                    hNB2 = 230.0 * hLO * Math.Pow(boilingNumber, 0.5);
                }
                else
                {
                    hNB2 = hLO * (1.0 + 46.0 * Math.Pow(boilingNumber, 0.5));
                }
            }
            else if (convectionNumber > 0.1)
            {
                hNB2 = hLO * C2 * Math.Pow(boilingNumber, 0.5) * Math.Exp(2.74 * Math.Pow(convectionNumber, -0.1));
            }
            else
            {
                hNB2 = hLO * C2 * Math.Pow(boilingNumber, 0.5) * Math.Exp(2.74 * Math.Pow(convectionNumber, -0.15));
            }

            // The larger estimate wins, so hNB1 sets a floor when the nucleate form is small.
            return Math.Max(hNB2, hNB1);
        }
    }

    /// <summary>
    /// Maps integer ids to gas and fluid property objects. The last id passed to SetFLD is kept in
    /// FluidCode for FluidName.
    /// </summary>
    internal static class Fluids
    {
        /// <summary>
        /// Shared static written only by SetFLD. FluidName reads it.
        /// </summary>
        internal static int FluidCode;
 
        /// <summary>
        /// Returns a fixed name for codes 1 to 11, 21 to 30 and 41. Any other code, including 230,
        /// 270 and 999, which SetFLD accepts, yields an empty string.
        /// </summary>
        internal static string FluidName()
        {
            string Get_FluidName_ReturnValue = default;
            switch (FluidCode)
            {
                case 1:
                    {
                        Get_FluidName_ReturnValue = "H2OGL";
                        break;
                    }

                case 2:
                    {
                        Get_FluidName_ReturnValue = "ES500";
                        break;
                    }

                case 3:
                    {
                        Get_FluidName_ReturnValue = "TH66";
                        break;
                    }

                case 4:
                    {
                        Get_FluidName_ReturnValue = "THD12";
                        break;
                    }

                case 5:
                    {
                        Get_FluidName_ReturnValue = "DWT";
                        break;
                    }

                case 6:
                    {
                        Get_FluidName_ReturnValue = "DWA";
                        break;
                    }

                case 7:
                    {
                        Get_FluidName_ReturnValue = "DWG";
                        break;
                    }

                case 8:
                    {
                        Get_FluidName_ReturnValue = "DWHT";
                        break;
                    }

                case 9:
                    {
                        Get_FluidName_ReturnValue = "DWLF";
                        break;
                    }

                case 10:
                    {
                        Get_FluidName_ReturnValue = "DWQ";
                        break;
                    }

                case 11:
                    {
                        Get_FluidName_ReturnValue = "TH54";
                        break;
                    }

                case 21:
                    {
                        Get_FluidName_ReturnValue = "R407C";
                        break;
                    }

                case 22:
                    {
                        Get_FluidName_ReturnValue = "R134a";
                        break;
                    }

                case 23:
                    {
                        Get_FluidName_ReturnValue = "R410A";
                        break;
                    }

                case 24:
                    {
                        Get_FluidName_ReturnValue = "R507A";
                        break;
                    }

                case 25:
                    {
                        Get_FluidName_ReturnValue = "R404A";
                        break;
                    }

                case 26:
                    {
                        Get_FluidName_ReturnValue = "CO2";
                        break;
                    }

                case 27:
                    {
                        Get_FluidName_ReturnValue = "R717";
                        break;
                    }

                case 28:
                    {
                        Get_FluidName_ReturnValue = "R22";
                        break;
                    }

                case 29:
                    {
                        Get_FluidName_ReturnValue = "R407f";
                        break;
                    }

                case 30:
                    {
                        Get_FluidName_ReturnValue = "R1234ze";
                        break;
                    }

                case 41:
                    {
                        Get_FluidName_ReturnValue = "NH3-H2O";
                        break;
                    }

                default:
                    {
                        Get_FluidName_ReturnValue = "";
                        break;
                    }
            }

            return Get_FluidName_ReturnValue;
        }


        /// <summary>
        /// Ids 1 and 2 assign the air and moist-air objects, and id 3 the flue object. Any other id
        /// leaves pGAS as it was, since the switch has no default.
        /// </summary>
        internal static void SetGAS(ref ELTERIA.Zenvono.AGAS pGAS, int id)
        {
            switch (id)
            {
                case 1:
                    {
                        pGAS = TYPE_AIR.Air;
                        break;
                    }

                case 2:
                    {
                        pGAS = TYPE_AIR.MoistAir;
                        break;
                    }

                case 3:
                    {
                        pGAS = TYPE_FLUE.Flue;
                        break;
                    }




            }

        }



        /// <summary>
        /// Records id in FluidCode before the switch, so the code is updated even for ids with no
        /// case. For those ids pFLD is left unchanged. Several ids share one property object, for
        /// example ids 2, 3 and 5 through 10 all assign T66_CP.
        /// </summary>
        internal static void SetFLD(ref ELTERIA.Zenvono.AFLUID pFLD, int id)
        {
            FluidCode = id;

            switch (id)
            {
                case 1:
                    {
                        pFLD = TYPE_WATER.Water;
                        break;
                    }

                case 2:
                    {
                        pFLD = TYPE_T66_CP.T66_CP;
                        break;
                    }

                case 3:
                    {
                        pFLD = TYPE_T66_CP.T66_CP;
                        break;
                    }

                case 4:
                    {
                        pFLD = TYPE_TD12_CP.TD12_CP;
                        break;
                    }

                case 5:
                    {
                        pFLD = TYPE_T66_CP.T66_CP;
                        break;
                    }

                case 6:
                    {
                        pFLD = TYPE_T66_CP.T66_CP;
                        break;
                    }

                case 7:
                    {
                        pFLD = TYPE_T66_CP.T66_CP;
                        break;
                    }

                case 8:
                    {
                        pFLD = TYPE_T66_CP.T66_CP;
                        break;
                    }

                case 9:
                    {
                        pFLD = TYPE_T66_CP.T66_CP;
                        break;
                    }

                case 10:
                    {
                        pFLD = TYPE_T66_CP.T66_CP;
                        break;
                    }

                case 11:
                    {
                        pFLD = TYPE_T54_CP.T54_CP;
                        break;
                    }

                case 21:
                    {
                        pFLD = TYPE_R407C_CP.R407C_CP;
                        break;
                    }

                case 22:
                    {
                        pFLD = TYPE_R134a_CP.R134a_CP;
                        break;
                    }

                case 23:
                    {
                        pFLD = TYPE_R410A_CP.R410A_CP;
                        break;
                    }

                case 24:
                    {
                        pFLD = TYPE_R507A_CP.R507A_CP;
                        break;
                    }

                case 25:
                    {
                        pFLD = TYPE_R404A_CP.R404A_CP;
                        break;
                    }

                case 26:
                    {
                        pFLD = TYPE_CO2_CP.CO2_CP;
                        break;
                    }

                case 27:
                    {
                        pFLD = TYPE_R717_CP.R717_CP;
                        break;
                    }

                case 28:
                    {
                        pFLD = TYPE_R22_CP.R22_CP;
                        break;
                    }

                case 29:
                    {
                        pFLD = TYPE_R22_CP.R22_CP;
                        break;
                    }

                case 30:
                    {
                        pFLD = TYPE_R22_CP.R22_CP;
                        break;
                    }

                case 41:
                    {
                        pFLD = TYPE_AMMWAT.AMMWAT;
                        break;
                    }

                // Ids 230, 270 and 999 assign property objects but have no entry in FluidName.
                case 230:
                    {
                        pFLD = TYPE_R410A_CP.R410A_CP;
                        break;
                    }

                case 270:
                    {
                        pFLD = TYPE_R717_CP.R717_CP;
                        break;
                    }

                case 999:
                    {
                        pFLD = TYPE_R23_CP.R23_CP;
                        break;
                    }
            }
        }
    }
}
