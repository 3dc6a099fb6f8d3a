/*
 * Computes thermodynamic and transport properties of a two-component mixture from temperature T,
 * pressure P and composition X, for the AFLUID interface. Enthalpy, entropy and volume come from
 * reduced Gibbs-energy expressions for each pure component, using coefficients in the shared
 * D_AMMWAT instance. These are weighted by mole fraction, given an excess term in the liquid, and
 * divided by the mixture molar mass. Bubble and dew temperatures, bubble pressure and equilibrium
 * compositions come from SMinPack.hybrd1, which adjusts two unknowns until the liquid and gas
 * chemical potentials from the mu*L/mu*G helpers match. The residual callbacks read their fixed
 * inputs from the static D_AMMWAT.holder array, so each get* method fills holder just before its
 * solve, and a solve started inside another one's callback would overwrite those inputs.
 * Compositions are searched as unbounded numbers that boundC maps into (0, 1), and UnboundC
 * inverts it to build starting guesses.
 */
using System;
using ELTERIA;
using ELTERIA.Zenvono;

namespace ELTERIA.Zenvono
{
    /// <summary>
    /// Every helper is static, so the instance adds only the Category passed in; all property
    /// methods read D_AMMWAT.
    /// </summary>
    internal class TYPE_AMMWAT : AFLUID
    {
        /// <summary>
        /// Shared instance built with category TPBM.
        /// </summary>
        internal static readonly TYPE_AMMWAT AMMWAT = new TYPE_AMMWAT(FluidCategory.TPBM);

        /// <summary>
        /// Holds every coefficient array, reference point, range limit and the mutable holder array
        /// that the solver callbacks read; it is static, so every instance and caller uses the same
        /// one.
        /// </summary>
        internal static readonly DATA_AMMWAT D_AMMWAT = new DATA_AMMWAT();

        internal TYPE_AMMWAT(FluidCategory Category)
        {
            this.Category = Category;
        }

        /// <summary>
        /// Both beta methods return the constant 1.0 for every T, P and X.
        /// </summary>
        internal override double betaG(double T, double P, double X)
        {
            return 1.0;
        }

        internal override double betaL(double T, double P, double X)
        {
            return 1.0;
        }

        /// <summary>
        /// Forward difference of hG over a step of 1 in T, so the result is per unit of T and
        /// reflects the slope between T and T+1; e.g. hG values of 1000 and 1002.5 give 2.5. Each
        /// call evaluates hG twice.
        /// </summary>
        internal override double CpG(double T, double P, double X)
        {
            return hG(T + 1.0, P, X) - hG(T, P, X);
        }

        /// <summary>
        /// Same one-sided difference on hL, so the liquid excess enthalpy is included.
        /// </summary>
        internal override double CpL(double T, double P, double X)
        {
            return hL(T + 1.0, P, X) - hL(T, P, X);
        }

        /// <summary>
        /// Gas enthalpy as an ideal mixture: each pure component contributes its reference enthalpy
        /// plus temperature and pressure terms measured from its own reference point (Tra0, Pra0 or
        /// Trw0, Prw0), so each bracket equals its reference value at that point.
        /// </summary>
        internal override double hG(double T, double P, double X)
        {
            double Ra;
            double Rw;
            double Tv, Pa;
            double Wv, A;

            // Tv and Pa are reduced by TB and PB after flooring T at 1 and P/100 at 1e-5, so
            // neither reduced value is zero when the input is zero or negative.
            Tv = Math.Max(T, 1.0) / D_AMMWAT.TB;
            Pa = Math.Max(P / 100.0, 1.0e-05) / D_AMMWAT.PB;

            // Turns the mass fraction X into the mole fraction of the a-component, treating Ma and
            // Mw as molar masses; it equals (X/Ma)/(X/Ma + (1-X)/Mw). With Mw/Ma = 0.5, X = 0.5
            // gives 0.25/0.75 = 1/3; X = 0 gives 0 and X = 1 gives 1.
            Wv = X * (D_AMMWAT.Mw / D_AMMWAT.Ma) / (1.0 - X * (1.0 - D_AMMWAT.Mw / D_AMMWAT.Ma));

            // The pressure terms use the same Ca coefficients and powers of Tv as vG, so this
            // enthalpy and that volume come from one Gibbs expression.
            Ra = D_AMMWAT.Rgas * D_AMMWAT.TB * (D_AMMWAT.hra0G + D_AMMWAT.Da[1] * (Tv - D_AMMWAT.Tra0) + D_AMMWAT.Da[2] / 2.0 * (Tv * Tv - D_AMMWAT.Tra0 * D_AMMWAT.Tra0) + D_AMMWAT.Da[3] / 3.0 * (Tv * Tv * Tv - D_AMMWAT.Tra0 * D_AMMWAT.Tra0 * D_AMMWAT.Tra0) + D_AMMWAT.Ca[1] * (Pa - D_AMMWAT.Pra0) + 4 * D_AMMWAT.Ca[2] * (Pa * Math.Pow(Tv, -3) - D_AMMWAT.Pra0 * Math.Pow(D_AMMWAT.Tra0, -3)) + 12 * D_AMMWAT.Ca[3] * (Pa * Math.Pow(Tv, -11) - D_AMMWAT.Pra0 * Math.Pow(D_AMMWAT.Tra0, -11)) + 4 * D_AMMWAT.Ca[4] * (Pa * Pa * Pa * Math.Pow(Tv, -11) - D_AMMWAT.Pra0 * D_AMMWAT.Pra0 * D_AMMWAT.Pra0 * Math.Pow(D_AMMWAT.Tra0, -11)));

            Rw = D_AMMWAT.Rgas * D_AMMWAT.TB * (D_AMMWAT.hrw0G + D_AMMWAT.Dw[1] * (Tv - D_AMMWAT.Trw0) + D_AMMWAT.Dw[2] / 2.0 * (Tv * Tv - D_AMMWAT.Trw0 * D_AMMWAT.Trw0) + D_AMMWAT.Dw[3] / 3.0 * (Tv * Tv * Tv - D_AMMWAT.Trw0 * D_AMMWAT.Trw0 * D_AMMWAT.Trw0) + D_AMMWAT.Cw[1] * (Pa - D_AMMWAT.Prw0) + 4 * D_AMMWAT.Cw[2] * (Pa * Math.Pow(Tv, -3) - D_AMMWAT.Prw0 * Math.Pow(D_AMMWAT.Trw0, -3)) + 12 * D_AMMWAT.Cw[3] * (Pa * Math.Pow(Tv, -11) - D_AMMWAT.Prw0 * Math.Pow(D_AMMWAT.Trw0, -11)) + 4 * D_AMMWAT.Cw[4] * (Pa * Pa * Pa * Math.Pow(Tv, -11) - D_AMMWAT.Prw0 * D_AMMWAT.Prw0 * D_AMMWAT.Prw0 * Math.Pow(D_AMMWAT.Trw0, -11)));

            // Mole-weighted molar enthalpy divided by the mole-weighted molar mass gives a
            // per-mass value; at X = 0 only Rw/Mw remains.
            A = (Wv * Ra + (1.0 - Wv) * Rw) / (Wv * D_AMMWAT.Ma + (1.0 - Wv) * D_AMMWAT.Mw);

            // hL, sG and sL apply the same factor of 1000; vG and vL do not.
            return 1000.0 * A;
        }

        internal override double hL(double T, double P, double X)
        {
            double Ra;
            double Rw;
            double Gc;
            double Tv, Pa;
            double Wv, A;

            Tv = Math.Max(T, 1.0) / D_AMMWAT.TB;
            Pa = Math.Max(P / 100.0, 1.0e-05) / D_AMMWAT.PB;

            Wv = X * (D_AMMWAT.Mw / D_AMMWAT.Ma) / (1.0 - X * (1.0 - D_AMMWAT.Mw / D_AMMWAT.Ma));

            // Liquid pressure term (Aa[1] - Aa[4]·Tv²)(Pa - Pra0) is G - Tv·dG/dTv of the pressure
            // part of the liquid Gibbs expression in muH2OL, which is why Aa[3] cancels out here.
            Ra = D_AMMWAT.TB * D_AMMWAT.Rgas * (D_AMMWAT.hra0L + D_AMMWAT.Ba[1] * (Tv - D_AMMWAT.Tra0) + D_AMMWAT.Ba[2] / 2.0 * (Tv * Tv - D_AMMWAT.Tra0 * D_AMMWAT.Tra0) + D_AMMWAT.Ba[3] / 3.0 * (Tv * Tv * Tv - D_AMMWAT.Tra0 * D_AMMWAT.Tra0 * D_AMMWAT.Tra0) + (D_AMMWAT.Aa[1] - D_AMMWAT.Aa[4] * (Tv * Tv)) * (Pa - D_AMMWAT.Pra0) + D_AMMWAT.Aa[2] / 2.0 * (Pa * Pa - D_AMMWAT.Pra0 * D_AMMWAT.Pra0));

            Rw = D_AMMWAT.TB * D_AMMWAT.Rgas * (D_AMMWAT.hrw0L + D_AMMWAT.Bw[1] * (Tv - D_AMMWAT.Trw0) + D_AMMWAT.Bw[2] / 2.0 * (Tv * Tv - D_AMMWAT.Trw0 * D_AMMWAT.Trw0) + D_AMMWAT.Bw[3] / 3.0 * (Tv * Tv * Tv - D_AMMWAT.Trw0 * D_AMMWAT.Trw0 * D_AMMWAT.Trw0) + (D_AMMWAT.Aw[1] - D_AMMWAT.Aw[4] * (Tv * Tv)) * (Pa - D_AMMWAT.Prw0) + D_AMMWAT.Aw[2] / 2.0 * (Pa * Pa - D_AMMWAT.Prw0 * D_AMMWAT.Prw0));

            // Excess enthalpy from the same E polynomial that muH2OL uses as G_E, taken as G -
            // Tv·dG/dTv; that removes E[3], E[4], E[9], E[10] and gives E[5], E[6] the factors 2
            // and 3. It is zero at Wv = 0 and Wv = 1.
            Gc = D_AMMWAT.TB * D_AMMWAT.Rgas * Wv * (1.0 - Wv) * (D_AMMWAT.E[1] + D_AMMWAT.E[2] * Pa + 2.0 * D_AMMWAT.E[5] / Tv + 3.0 * D_AMMWAT.E[6] / (Tv * Tv) + (2.0 * Wv - 1.0) * (D_AMMWAT.E[7] + D_AMMWAT.E[8] * Pa + 2.0 * D_AMMWAT.E[11] / Tv + 3.0 * D_AMMWAT.E[12] / (Tv * Tv)) + Math.Pow(2.0 * Wv - 1.0, 2.0) * (D_AMMWAT.E[13] + D_AMMWAT.E[14] * Pa + 2.0 * D_AMMWAT.E[15] / Tv + 3.0 * D_AMMWAT.E[16] / (Tv * Tv)));

            A = (Wv * Ra + (1.0 - Wv) * Rw + Gc) / (Wv * D_AMMWAT.Ma + (1.0 - Wv) * D_AMMWAT.Mw);

            return 1000.0 * A;
        }

        /// <summary>
        /// Enthalpy across both phases, chosen by where T lies between the bubble and dew
        /// temperatures at this P and X.
        /// </summary>
        internal override double hLG(double T, double P, double X, double q)
        {
            double XVAPD, XVAPB;

            // Each of these runs its own hybrd1 solve.
            XVAPD = Td(P, X);
            XVAPB = Tb(P, X);
            // At or below the bubble temperature the result is all liquid, at or above the dew
            // temperature all gas; only strictly between them is the two-phase branch used.
            if (T <= XVAPB)
            {
                return hL(T, P, X);
            }
            else if (T >= XVAPD)
            {
                return hG(T, P, X);
            }
            else
            {
                // XL and XG each run getCLCG separately, so this branch makes four solver calls in
                // total.
                double XLv = XL(T, P);
                double XGv = XG(T, P);
                // Lever rule: xt is the gas share of the mass; e.g. X = 0.5, XL = 0.3, XG = 0.9
                // give xt = 0.2/0.6 = 1/3, so the result is 2/3·hL + 1/3·hG, each evaluated at its
                // own equilibrium composition.
                double xt = (X - XLv) / (XGv - XLv);
                return hL(T, P, XLv) * (1.0 - xt) + hG(T, P, XGv) * xt;
            }
        }

        /// <summary>
        /// Gas conductivity from a two-component mixing rule: each component value is weighted by
        /// its fraction and divided by that fraction plus the other fraction times a factor built
        /// from the square-root ratio of the two values and the fourth root of M_r or MOL.
        /// </summary>
        internal override double lamG(double T, double P, double X)
        {
            double X_t, M_r, MOL, omega_1, muG_r, K, Mt_over_M1, lamG_t;

            // X_t is its own weighting of X with the 0.984 term, not Wv; X = 0 gives X_t = 0, so
            // only the omega_1 term remains.
            X_t = D_AMMWAT.Mw * X / (D_AMMWAT.Ma + 0.984 * X);
            M_r = D_AMMWAT.Ma / D_AMMWAT.Mw;
            MOL = 1.0 / M_r;
            // Both component values are cubic polynomials in T itself, not in the reduced Tv.
            omega_1 = 0.013046 - 0.000037561908 * T + 0.00000022179639 * (T * T) - 0.00000000011115621 * (T * T * T);
            muG_r = 0.0003811 + 0.00005389 * T + 0.0000001227 * (T * T) - 0.00000000003635 * (T * T * T);
            K = Math.Pow(muG_r / omega_1, 0.5) * Math.Pow(M_r, 0.25);
            Mt_over_M1 = (1.0 + K) * (1.0 + K) / Math.Pow(8.0 * (1.0 + M_r), 0.5);
            lamG_t = X_t * muG_r / (X_t + (1.0 - X_t) * Mt_over_M1);

            // K and Mt_over_M1 are overwritten with the roles swapped (omega_1 over muG_r, MOL
            // instead of M_r), so lamG_t must be formed before this line.
            K = Math.Pow(omega_1 / muG_r, 0.5) * Math.Pow(MOL, 0.25);
            Mt_over_M1 = (1.0 + K) * (1.0 + K) / Math.Pow(8.0 * (1.0 + MOL), 0.5);

            return lamG_t + (1.0 - X_t) * omega_1 / (1.0 - X_t + X_t * Mt_over_M1);
        }

        /// <summary>
        /// Each component is a quadratic in T; X = 0 returns lamL_2 and X = 1 returns lamL_1. In
        /// between, the linear blend is shifted by -0.72·X·(1-X)·(lamL_2 - lamL_1); e.g. X = 0.5
        /// gives the mean minus 0.18·(lamL_2 - lamL_1).
        /// </summary>
        internal override double lamL(double T, double P, double X)
        {
            double lamL_1, lamL_2;

            lamL_1 = 1.068 - 0.001577 * T - 0.000001229 * (T * T);
            lamL_2 = -0.3838 + 0.005254 * T - 0.000006369 * (T * T);
            return (1.0 - X) * lamL_2 + X * lamL_1 - 0.72 * X * (1.0 - X) * (lamL_2 - lamL_1);
        }

        /// <summary>
        /// Gas viscosity with the same mixing structure as lamG, using X_t as the weight.
        /// </summary>
        internal override double muG(double T, double P, double X)
        {
            double X_t, M_r, MOL, muG_1, muG_2, muG_t, phi2_V, phi2_A;

            X_t = D_AMMWAT.Mw * X / (D_AMMWAT.Ma + 0.984 * X);
            M_r = D_AMMWAT.Ma / D_AMMWAT.Mw;
            MOL = 1.0 / M_r;

            muG_1 = -0.00000056051877 + 0.000000035783246 * T + 0.0000000000011860609 * (T * T);
            muG_2 = -0.0000030769864 + 0.000000040698422 * T - 7.6276581e-18 * (T * T);

            // Cross factors of the mixing rule; with equal component values and M_r = 1 each is
            // (1+1)²/√16 = 1, and the result reduces to X_t·muG_1 + (1 - X_t)·muG_2.
            phi2_V = Math.Pow(1.0 + Math.Pow(muG_1 / muG_2, 0.5) * Math.Pow(MOL, 0.25), 2.0) / Math.Pow(8.0 * (1.0 + M_r), 0.5);

            phi2_A = Math.Pow(1.0 + Math.Pow(muG_2 / muG_1, 0.5) * Math.Pow(M_r, 0.25), 2.0) / Math.Pow(8.0 * (1.0 + MOL), 0.5);

            muG_t = X_t * muG_1 / (X_t + (1.0 - X_t) * phi2_V) + (1.0 - X_t) * muG_2 / (1.0 - X_t + X_t * phi2_A);
            return muG_t;
        }

        /// <summary>
        /// U0 and U37 are exponential correlations in T with 1/T terms, so T must be nonzero.
        /// </summary>
        internal override double muL(double T, double P, double X)
        {
            double U0, U37;

            U0 = 0.001 * Math.Exp(-19.78 + 2018 / T + 0.06173 * T - 0.00008317 * (T * T));
            U37 = 0.001 * Math.Exp(-24.71 + 4209 / T + 0.04527 * T - 0.000033760 * (T * T));
            // Log-linear blend by X plus an interaction term in the exponent whose coefficient
            // falls linearly with T; X = 0 returns U37 exactly and X = 1 returns U0.
            return Math.Exp((1.0 - X) * Math.Log(U37) + X * Math.Log(U0) + (4.19 - 0.02 * (T - 273.15 - 10)) * X * (1 - X));
        }

        internal override double Pb(double T, double X)
        {
            return getPb(T, X);
        }

        /// <summary>
        /// Linear in X between 22064 at X = 0 and 11333 at X = 1; e.g. X = 0.5 gives 16698.5.
        /// </summary>
        internal override double Pcr(double X)
        {
            return 11333 * X + (1.0 - X) * 22064;
        }

        /// <summary>
        /// Returns 0 for every T and X.
        /// </summary>
        internal override double Pd(double T, double X)
        {
            return (0.0);
        }

        /// <summary>
        /// mu·Cp/lambda from the gas methods; through CpG this evaluates hG twice per call.
        /// </summary>
        internal override double PrG(double T, double P, double X)
        {
            return muG(T, P, X) * CpG(T, P, X) / lamG(T, P, X);
        }

        internal override double PrL(double T, double P, double X)
        {
            return muL(T, P, X) * CpL(T, P, X) / lamL(T, P, X);
        }

        /// <summary>
        /// Reciprocal of vG; rhoL below does the same with vL.
        /// </summary>
        internal override double rhoG(double T, double P, double X)
        {
            return 1.0 / vG(T, P, X);
        }

        internal override double rhoL(double T, double P, double X)
        {
            return 1.0 / vL(T, P, X);
        }
        /// <summary>
        /// Gas entropy: each pure part is its reference entropy plus temperature terms minus
        /// pressure terms, combined by Wv with the ideal mixing entropy and divided by the mixture
        /// molar mass.
        /// </summary>
        internal override double sG(double T, double P, double X)
        {
            double R, Ra, Rw, RL, Tv, Pa, Wv;

            Tv = Math.Max(T, 1.0) / D_AMMWAT.TB;
            Pa = Math.Max(P / 100.0, 1.0e-05) / D_AMMWAT.PB;

            Wv = X * (D_AMMWAT.Mw / D_AMMWAT.Ma) / (1.0 - X * (1.0 - D_AMMWAT.Mw / D_AMMWAT.Ma));

            // The Math.Log(Pa / Pra0) term is the pressure dependence of an ideal gas; the
            // remaining Ca terms are -dG/dTv of the virial terms in muNH3G.
            Ra = -D_AMMWAT.Rgas * (-D_AMMWAT.sra0G - D_AMMWAT.Da[1] * Math.Log(Tv / D_AMMWAT.Tra0) - D_AMMWAT.Da[2] * (Tv - D_AMMWAT.Tra0) - D_AMMWAT.Da[3] / 2.0 * (Tv * Tv - D_AMMWAT.Tra0 * D_AMMWAT.Tra0) + Math.Log(Pa / D_AMMWAT.Pra0) + 3.0 * D_AMMWAT.Ca[2] * (-Pa * Math.Pow(Tv, -4.0) + D_AMMWAT.Pra0 * Math.Pow(D_AMMWAT.Tra0, -4.0)) + 11.0 * D_AMMWAT.Ca[3] * (-Pa * Math.Pow(Tv, -12.0) + D_AMMWAT.Pra0 * Math.Pow(D_AMMWAT.Tra0, -12.0)) + 11.0 * D_AMMWAT.Ca[4] / 3.0 * (Math.Pow(-Pa, 3.0) * Math.Pow(Tv, -12.0) + Math.Pow(D_AMMWAT.Pra0, 3.0) * Math.Pow(D_AMMWAT.Tra0, -12.0)));

            Rw = -D_AMMWAT.Rgas * (-D_AMMWAT.srw0G - D_AMMWAT.Dw[1] * Math.Log(Tv / D_AMMWAT.Trw0) - D_AMMWAT.Dw[2] * (Tv - D_AMMWAT.Trw0) - D_AMMWAT.Dw[3] / 2.0 * (Tv * Tv - D_AMMWAT.Trw0 * D_AMMWAT.Trw0) + Math.Log(Pa / D_AMMWAT.Prw0) + 3.0 * D_AMMWAT.Cw[2] * (-Pa * Math.Pow(Tv, -4.0) + D_AMMWAT.Prw0 * Math.Pow(D_AMMWAT.Trw0, -4.0)) + 11.0 * D_AMMWAT.Cw[3] * (-Pa * Math.Pow(Tv, -12.0) + D_AMMWAT.Prw0 * Math.Pow(D_AMMWAT.Trw0, -12.0)) + 11.0 * D_AMMWAT.Cw[4] / 3.0 * (Math.Pow(-Pa, 3.0) * Math.Pow(Tv, -12.0) + Math.Pow(D_AMMWAT.Prw0, 3.0) * Math.Pow(D_AMMWAT.Trw0, -12.0)));

            // This is the ideal entropy of mixing. Each term is taken as zero at its limit Wv=0 or
            // 1, since 0*log(0) would yield NaN in IEEE arithmetic.
            RL = -D_AMMWAT.Rgas * ((Wv < 1.0 ? (1.0 - Wv) * Math.Log(1.0 - Wv) : 0.0) + (Wv > 0.0 ? Wv * Math.Log(Wv) : 0.0));
            // Same weighting as hG, with the mixing entropy added before dividing by the molar
            // mass.
            R = (Wv * Ra + (1.0 - Wv) * Rw + RL) / (Wv * D_AMMWAT.Ma + (1.0 - Wv) * D_AMMWAT.Mw);

            return 1000.0 * R;
        }

        /// <summary>
        /// ag and bg each fall to their floor of 1e-6 once T reaches 404.72 and 647.096
        /// respectively, because the clamped difference becomes 0.
        /// </summary>
        internal override double sigma(double T, double X)
        {
            double ag, bg, pi;

            ag = Math.Max(1.0e-06, 0.0912 * Math.Pow(Math.Max(404.72 - T, 0.0) / 404.72, 1.1028));
            bg = Math.Max(1.0e-06, 0.2358 * (1.0 - 0.625 * ((Math.Max(647.096 - T, 0.0) / 647.096))) * Math.Pow(Math.Max(647.096 - T, 0.0) / 647.096, 1.256));
            // pi is 0 at X = 0 and at X = 1, so there the result is bg and ag; in between it
            // lowers the linear blend by (bg - ag)·pi.
            pi = 1.442 * (1.0 - X) * (1.0 - Math.Exp(-2.5 * (X * X * X * X))) + 1.106 * X * (1.0 - Math.Exp(-2.5 * Math.Pow(1.0 - X, 6.0)));

            // The final floor keeps the result at 1e-5 or more.
            return Math.Max(1.0e-05, X * ag + (1.0 - X) * bg - (bg - ag) * pi);
        }

        /// <summary>
        /// Liquid entropy: pure parts, excess entropy and ideal mixing entropy, combined like sG.
        /// </summary>
        internal override double sL(double T, double P, double X)
        {
            double R, Ra, Rw, R_E, RL;
            double Tv, Pa, Wv;

            Tv = Math.Max(T, 1.0) / D_AMMWAT.TB;
            Pa = Math.Max(P / 100.0, 1.0e-05) / D_AMMWAT.PB;

            Wv = X * (D_AMMWAT.Mw / D_AMMWAT.Ma) / (1.0 - X * (1.0 - D_AMMWAT.Mw / D_AMMWAT.Ma));

            // (Aa[3] + 2·Aa[4]·Tv)(Pa - Pra0) is -dG/dTv of the pressure part of the liquid Gibbs
            // expression used in muH2OL.
            Ra = -D_AMMWAT.Rgas * (-D_AMMWAT.sra0L - D_AMMWAT.Ba[1] * Math.Log(Tv / D_AMMWAT.Tra0) - D_AMMWAT.Ba[2] * (Tv - D_AMMWAT.Tra0) - D_AMMWAT.Ba[3] / 2.0 * (Tv * Tv - D_AMMWAT.Tra0 * D_AMMWAT.Tra0) + (D_AMMWAT.Aa[3] + 2.0 * D_AMMWAT.Aa[4] * Tv) * (Pa - D_AMMWAT.Pra0));

            Rw = -D_AMMWAT.Rgas * (-D_AMMWAT.srw0L - D_AMMWAT.Bw[1] * Math.Log(Tv / D_AMMWAT.Trw0) - D_AMMWAT.Bw[2] * (Tv - D_AMMWAT.Trw0) - D_AMMWAT.Bw[3] / 2.0 * (Tv * Tv - D_AMMWAT.Trw0 * D_AMMWAT.Trw0) + (D_AMMWAT.Aw[3] + 2.0 * D_AMMWAT.Aw[4] * Tv) * (Pa - D_AMMWAT.Prw0));

            // Excess entropy -dG_E/dTv of the E polynomial, so E[1], E[2], E[7], E[8], E[13] and
            // E[14] drop out.
            R_E = -D_AMMWAT.Rgas * Wv * (1.0 - Wv) * (D_AMMWAT.E[3] + D_AMMWAT.E[4] * Pa - D_AMMWAT.E[5] / Math.Pow(Tv, 2.0) - 2.0 * D_AMMWAT.E[6] / Math.Pow(Tv, 3.0) + (2.0 * Wv - 1.0) * (D_AMMWAT.E[9] + D_AMMWAT.E[10] * Pa - D_AMMWAT.E[11] / Math.Pow(Tv, 2.0) - 2.0 * D_AMMWAT.E[12] / Math.Pow(Tv, 3.0)) + Math.Pow(2.0 * Wv - 1.0, 2.0) * (-D_AMMWAT.E[15] / Math.Pow(Tv, 2.0) - 2.0 * D_AMMWAT.E[16] / Math.Pow(Tv, 3.0)));

            // Same zero-limit guards as in sG, so pure components give 0 rather than NaN.
            RL = -D_AMMWAT.Rgas * ((Wv < 1.0 ? (1.0 - Wv) * Math.Log(1.0 - Wv) : 0.0) + (Wv > 0.0 ? Wv * Math.Log(Wv) : 0.0));

            R = (Wv * Ra + (1.0 - Wv) * Rw + R_E + RL) / (Wv * D_AMMWAT.Ma + (1.0 - Wv) * D_AMMWAT.Mw);

            return 1000.0 * R;
        }

        /// <summary>
        /// Tb and Td each start a hybrd1 solve through the shared holder array.
        /// </summary>
        internal override double Tb(double P, double X)
        {
            return getTb(P, X);
        }

        internal override double Td(double P, double X)
        {
            return getTd(P, X);
        }

        /// <summary>
        /// Gas volume: the ideal Tv/Pa term plus the Ca or Cw virial terms, each pure value scaled
        /// by TB·Rgas/(100·PB) and then combined per unit mass like hG, without the 1000 factor.
        /// </summary>
        internal override double vG(double T, double P, double X)
        {
            double V, Ra, Rw, Tv, Pa, Wv;

            Tv = Math.Max(T, 1.0) / D_AMMWAT.TB;
            Pa = Math.Max(P / 100.0, 1.0e-05) / D_AMMWAT.PB;

            Wv = X * (D_AMMWAT.Mw / D_AMMWAT.Ma) / (1.0 - X * (1.0 - D_AMMWAT.Mw / D_AMMWAT.Ma));

            // These terms equal dG/dPa of the gas Gibbs expressions in muNH3G and muH2OG.
            Ra = D_AMMWAT.TB * D_AMMWAT.Rgas / (100.0 * D_AMMWAT.PB) * (Tv / Pa + D_AMMWAT.Ca[1] + D_AMMWAT.Ca[2] * Math.Pow(Tv, -3.0) + D_AMMWAT.Ca[3] * Math.Pow(Tv, -11.0) + D_AMMWAT.Ca[4] * (Pa * Pa) * Math.Pow(Tv, -11.0));
            Rw = D_AMMWAT.TB * D_AMMWAT.Rgas / (100.0 * D_AMMWAT.PB) * (Tv / Pa + D_AMMWAT.Cw[1] + D_AMMWAT.Cw[2] * Math.Pow(Tv, -3.0) + D_AMMWAT.Cw[3] * Math.Pow(Tv, -11.0) + D_AMMWAT.Cw[4] * (Pa * Pa) * Math.Pow(Tv, -11.0));
            V = (Wv * Ra + (1.0 - Wv) * Rw) / (Wv * D_AMMWAT.Ma + (1.0 - Wv) * D_AMMWAT.Mw);

            return V;
        }

        internal override double vL(double T, double P, double X)
        {
            double Ra, Rw, Gc, Tv, Pa, Wv;

            Tv = Math.Max(T, 1.0) / D_AMMWAT.TB;
            Pa = Math.Max(P / 100.0, 1.0e-05) / D_AMMWAT.PB;

            Wv = X * (D_AMMWAT.Mw / D_AMMWAT.Ma) / (1.0 - X * (1.0 - D_AMMWAT.Mw / D_AMMWAT.Ma));

            // Each pure liquid volume is linear in Pa and quadratic in Tv, with the same A
            // coefficients that hL and sL use.
            Ra = D_AMMWAT.TB * D_AMMWAT.Rgas / (100.0 * D_AMMWAT.PB) * (D_AMMWAT.Aa[1] + D_AMMWAT.Aa[2] * Pa + D_AMMWAT.Aa[3] * Tv + D_AMMWAT.Aa[4] * (Tv * Tv));
            Rw = D_AMMWAT.TB * D_AMMWAT.Rgas / (100.0 * D_AMMWAT.PB) * (D_AMMWAT.Aw[1] + D_AMMWAT.Aw[2] * Pa + D_AMMWAT.Aw[3] * Tv + D_AMMWAT.Aw[4] * (Tv * Tv));
            // Excess volume dG_E/dPa of the E polynomial: only E[2], E[4], E[8], E[10] and E[14]
            // remain, and it is zero at Wv = 0 and 1.
            Gc = D_AMMWAT.TB * D_AMMWAT.Rgas / (100.0 * D_AMMWAT.PB) * Wv * (1.0 - Wv) * (D_AMMWAT.E[2] + D_AMMWAT.E[4] * Tv + (2.0 * Wv - 1.0) * (D_AMMWAT.E[8] + D_AMMWAT.E[10] * Tv) + Math.Pow(2.0 * Wv - 1.0, 2.0) * D_AMMWAT.E[14]);

            return (Wv * Ra + (1.0 - Wv) * Rw + Gc) / (Wv * D_AMMWAT.Ma + (1.0 - Wv) * D_AMMWAT.Mw);
        }

        /// <summary>
        /// Each call runs a full getCLCG solve and keeps one of its two results, so XL and XG at
        /// the same T and P repeat the same solve.
        /// </summary>
        internal override double XG(double T, double P)
        {
            return getCLCG(T, P, 0)[2];
        }

        internal override double XL(double T, double P)
        {
            return getCLCG(T, P, 0)[1];
        }

        /// <summary>
        /// Bubble pressure at temperature T and liquid composition C: picks a starting pressure
        /// from the PKgetTb correlation, then solves for pressure and gas composition.
        /// </summary>
        private static double getPb(double T, double C, int FL = 0)
        {
            double[] TL = new double[2];
            double[] error = new double[2];
            double[] work = new double[20];

            double eps;

            int lwork;

            int info;

            int i, n;

            n = 2;
            lwork = 20;
            eps = 1.0E-12;
            // FCN_getPbCG reads these back under the names P and T, so its P holds this
            // temperature and its T holds this composition.
            D_AMMWAT.holder[1] = T;
            D_AMMWAT.holder[2] = C;

            // If the estimated bubble temperature at PXmin is already above T, or at PXmax still
            // below it, the start is clamped to that end of the range.
            if (PKgetTb(D_AMMWAT.PXmin, C) > T)
            {
                TL[0] = D_AMMWAT.PXmin;
            }
            else if (PKgetTb(D_AMMWAT.PXmax, C) < T)
            {
                TL[0] = D_AMMWAT.PXmax;
            }
            else
            {
                // Scans multiples of PXmin and stops at the first whose estimated bubble
                // temperature exceeds T, then starts half a step below; e.g. stopping at i = 3
                // gives 2.5·PXmin. If none exceeds T, i ends one past the last multiple.
                for (i = 1; i <= (int)(D_AMMWAT.PXmax / D_AMMWAT.PXmin); i++)
                {
                    if (T < PKgetTb(i * D_AMMWAT.PXmin, C))
                        break;
                }

                TL[0] = D_AMMWAT.PXmin * i - D_AMMWAT.PXmin / 2.0;
            }

            // Unbounded start for the gas composition, which the callback maps through boundC.
            TL[1] = 100.0;
            info = 0;
            // info is not read, so the returned TL[0] is whatever pressure hybrd1 stopped at.
            SMinPack.hybrd1(FCN_getPbCG, n, TL, error, eps, ref info, work, lwork);

            return TL[0];
        }

        /// <summary>
        /// Explicit correlation for bubble temperature, used for starting guesses: aib[1] plus
        /// terms 2 to 14 in powers of (1 - incC) and of Po2, scaled by TB.
        /// </summary>
        private static double PKgetTb(double P, double CL)
        {
            double bib;
            double incC;
            int i;
            double Po2;

            bib = D_AMMWAT.aib[1];
            Po2 = Math.Log(100.0 * D_AMMWAT.Pob / P);

            // Any |Po2| below 1e-5, small negative values included, is replaced by +1e-5, so the
            // powers never see an exact zero when P equals 100·Pob.
            if (Math.Abs(Po2) < 0.00001)
            {
                Po2 = 0.00001;
            }

            // incC is the mole-fraction form of the clamped composition, the same conversion as
            // Wv.
            incC = limitC(CL) * D_AMMWAT.Mw / (D_AMMWAT.Ma - limitC(CL) * (D_AMMWAT.Ma - D_AMMWAT.Mw));
            for (i = 2; i <= 14; i++)
            {
                bib = bib + D_AMMWAT.aib[i] * Math.Pow(1.0 - incC, D_AMMWAT.mib[i]) * Math.Pow(Po2, D_AMMWAT.nib[i]);
            }

            return D_AMMWAT.TB * bib;
        }

        private static double getTb(double P, double C)
        {
            return getTbCG(P, C)[1];
        }

        private static double getTd(double P, double C)
        {
            return getTdCL(P, C)[1];
        }

        /// <summary>
        /// Finds the liquid and gas compositions in equilibrium at T and P; element 1 of the result
        /// is liquid, element 2 is gas, and element 0 stays 0.
        /// </summary>
        private static double[] getCLCG(double T, double P, int ID)
        {
            double[] X = new double[3];
            int info, lwork, n;
            double eps;
            double[] TL = new double[2];
            double[] error = new double[2];
            double[] work = new double[20];

            n = 2;
            // Through boundC these starts become about 0.020 and 0.978, so the liquid starts near
            // 0 and the gas near 1.
            TL[0] = -100.0;
            TL[1] = 100.0;
            info = 0;
            lwork = 20;
            eps = 1.0E-12;
            // FCN_getCLCG reads T and P from holder, so they must be stored before hybrd1 runs.
            D_AMMWAT.holder[1] = T;
            D_AMMWAT.holder[2] = P;
            SMinPack.hybrd1(FCN_getCLCG, n, TL, error, eps, ref info, work, lwork);
            // Unbounded solver values are mapped into (0, 1) by boundC, then clamped to [CXmin,
            // CXmax].
            X[1] = limitC(boundC(TL[0]));
            X[2] = limitC(boundC(TL[1]));

            return X;
        }

        /// <summary>
        /// Bubble temperature at pressure P and liquid composition C; the unknowns are temperature
        /// and the unbounded gas composition.
        /// </summary>
        private static double[] getTbCG(double P, double C)
        {
            double[] X = new double[3];
            int info, lwork, n;
            double eps;
            double[] TL = new double[2];
            double[] error = new double[2];
            double[] work = new double[20];

            info = 0;
            n = 2;
            D_AMMWAT.holder[1] = P;
            D_AMMWAT.holder[2] = C;
            // Temperature starts at the correlation estimate. The gas composition starts at
            // UnboundC(C) shifted by 500·C; e.g. C = 0.5 gives 3.33 + 250 = 253.3, which boundC
            // maps to about 0.9915.
            TL[0] = PKgetTb(P, C);
            TL[1] = UnboundC(limitC(C)) + 500.0 * C;
            lwork = 20;
            eps = 1.0E-12;
            SMinPack.hybrd1(FCN_getTb, n, TL, error, eps, ref info, work, lwork);
            // X[1] is the bubble temperature and X[2] the gas composition in equilibrium with it.
            X[1] = TL[0];
            X[2] = limitC(boundC(TL[1]));

            return X;
        }

        /// <summary>
        /// Dew temperature at pressure P and gas composition C; the unknowns are temperature and
        /// the unbounded liquid composition.
        /// </summary>
        private static double[] getTdCL(double P, double C)
        {
            int info = 0;

            double[] X = new double[3];
            int n, lwork;
            double eps;
            double[] TL = new double[2];
            double[] error = new double[2];
            double[] work = new double[20];

            n = 2;
            D_AMMWAT.holder[1] = P;
            D_AMMWAT.holder[2] = C;
            // PKgetTd seeds the temperature. The liquid composition starts 500 below UnboundC(C);
            // e.g. C = 0.5 gives about -496.7, which boundC maps to about 0.0042.
            TL[0] = PKgetTd(P, C);
            TL[1] = UnboundC(limitC(C)) - 500.0;
            lwork = 20;
            eps = 1.0E-12;
            SMinPack.hybrd1(FCN_getTd, n, TL, error, eps, ref info, work, lwork);
            X[1] = TL[0];
            X[2] = limitC(boundC(TL[1]));
            return X;
        }

        /// <summary>
        /// Clamps a composition into [CXmin, CXmax].
        /// </summary>
        private static double limitC(double varC)
        {
            return Math.Max(Math.Min(D_AMMWAT.CXmax, varC), D_AMMWAT.CXmin);
        }

        /// <summary>
        /// Maps any real number into the open interval (0, 1) as 0.5 + atan(0.15·v - 0.5)/π, with
        /// HalfPi = 2·atan(1); v = 10/3 gives exactly 0.5, and large |v| approaches 0 or 1 without
        /// reaching them.
        /// </summary>
        private static double boundC(double varC)
        {
            double HalfPi = Math.Atan(1.0) * 2.0;
            double k = 0.15;

            return 0.5 + 0.5 / HalfPi * Math.Atan(k * varC - 0.5);
        }

        /// <summary>
        /// Clamps a pressure into [PXmin, PXmax].
        /// </summary>
        private static double limitP(double varP)
        {
            return Math.Max(Math.Min(D_AMMWAT.PXmax, varP), D_AMMWAT.PXmin);
        }

        /// <summary>
        /// Exact inverse of boundC on (0, 1); e.g. c = 0.5 gives 0.5/0.15 ≈ 3.333, and
        /// boundC(3.333) = 0.5. Near c = 0 or 1 the tangent approaches ±π/2 and the result becomes
        /// extreme, so the callers clamp c first.
        /// </summary>
        private static double UnboundC(double varC)
        {
            double HalfPi = Math.Atan(1.0) * 2.0;
            double k = 0.15;

            return (1.0 / k) * (0.5 + Math.Tan(2.0 * HalfPi * (varC - 0.5)));
        }

        /// <summary>
        /// Clamps a temperature into [TXmin, TXmax].
        /// </summary>
        private static double limitT(double varT)
        {
            return Math.Max(Math.Min(D_AMMWAT.TXmax, varT), D_AMMWAT.TXmin);
        }

        /// <summary>
        /// Dew-temperature correlation built like PKgetTb: aid[1] plus terms 2 to 17, with exponent
        /// mid[i]/4 on (1 - incC) and powers of Po4, scaled by TB.
        /// </summary>
        private static double PKgetTd(double P, double CG)
        {
            double aid;
            double incC;
            double Po4;
            int i;

            aid = D_AMMWAT.aid[1];
            Po4 = Math.Log(100.0 * D_AMMWAT.Pod / P);

            if (Math.Abs(Po4) < 0.00001)
            {
                Po4 = 0.00001;
            }

            incC = limitC(CG) * D_AMMWAT.Mw / (D_AMMWAT.Ma - limitC(CG) * (D_AMMWAT.Ma - D_AMMWAT.Mw));
            for (i = 2; i <= 17; i++)
            {
                aid = aid + D_AMMWAT.aid[i] * Math.Pow(1.0 - incC, D_AMMWAT.mid[i] / 4.0) * Math.Pow(Po4, D_AMMWAT.nid[i]);
            }

            return D_AMMWAT.TB * aid;
        }

        /// <summary>
        /// Residuals for getPb: X[0] is the pressure and X[1] the unbounded gas composition; hybrd1
        /// drives both residuals to zero.
        /// </summary>
        private static void FCN_getPbCG(int N, double[] X, double[] FVEC, ref int IFLAG)
        {
            double CG_L;

            double P, T;

            // Names are swapped relative to content: P holds the temperature and T holds the
            // liquid composition that getPb stored.
            P = D_AMMWAT.holder[1];
            T = D_AMMWAT.holder[2];
            // Places the gas composition strictly between the liquid composition and 1; e.g. a
            // composition of 0.4 with boundC = 0.5 gives 0.7.
            CG_L = T + (1.0 - T) * boundC(X[1]);

            // At or above CXmax the first residual pins the gas composition to CXmax, and only the
            // NH3 potentials are matched.
            if (T >= D_AMMWAT.CXmax)
            {
                FVEC[0] = CG_L - D_AMMWAT.CXmax;
                FVEC[1] = muNH3L(P, X[0], D_AMMWAT.CXmax) - muNH3G(P, X[0], D_AMMWAT.CXmax);
            }
            else
            {
                // Inside the range, both components' liquid and gas potentials must match.
                if (CG_L < D_AMMWAT.CXmax && CG_L > D_AMMWAT.CXmin)
                {
                    FVEC[0] = muH2OL(P, X[0], limitC(T)) - muH2OG(P, X[0], CG_L);
                    FVEC[1] = muNH3L(P, X[0], limitC(T)) - muNH3G(P, X[0], CG_L);
                }
                else
                {
                    // Gas composition at or below CXmin: only the H2O potentials are matched, with
                    // gas taken at CXmin.
                    if (CG_L <= D_AMMWAT.CXmin)
                    {
                        FVEC[0] = muH2OL(P, X[0], limitC(T)) - muH2OG(P, X[0], D_AMMWAT.CXmin);
                        {
                            FVEC[1] = 0.0;
                            return;
                        }
                    }

                    // Remaining case, gas at or above CXmax: only the NH3 potentials are matched,
                    // with gas clamped to CXmax.
                    FVEC[0] = 0.0;
                    FVEC[1] = muNH3L(P, X[0], limitC(T)) - muNH3G(P, X[0], D_AMMWAT.CXmax);
                }
            }

            return;
        }

        /// <summary>
        /// Residuals for getTbCG: X[0] is temperature, X[1] the unbounded gas composition;
        /// holder[2] is the liquid composition despite the name T.
        /// </summary>
        private static void FCN_getTb(int N, double[] X, double[] FVEC, ref int IFLAG)
        {
            double CG_L;

            double P, T;

            P = limitP(D_AMMWAT.holder[1]);
            T = D_AMMWAT.holder[2];
            CG_L = boundC(X[1]);

            // At either clamp only one component's potentials are matched and the other residual
            // is 0; X[1] does not enter these branches.
            if (T >= D_AMMWAT.CXmax)
            {
                FVEC[0] = 0.0;
                FVEC[1] = muNH3L(X[0], P, D_AMMWAT.CXmax) - muNH3G(X[0], P, D_AMMWAT.CXmax);
                return;
            }
            else if (T <= D_AMMWAT.CXmin)
            {
                FVEC[0] = muH2OL(X[0], P, D_AMMWAT.CXmin) - muH2OG(X[0], P, D_AMMWAT.CXmin);
                FVEC[1] = 0.0;
                return;
            }
            else
            {
                FVEC[0] = muH2OL(X[0], P, limitC(T)) - muH2OG(X[0], P, CG_L);
                FVEC[1] = muNH3L(X[0], P, limitC(T)) - muNH3G(X[0], P, CG_L);
            }

            return;
        }

        /// <summary>
        /// Residuals for getTdCL: X[0] is temperature, X[1] the unbounded liquid composition; C is
        /// the fixed gas composition.
        /// </summary>
        private static void FCN_getTd(int N, double[] X, double[] FVEC, ref int IFLAG)
        {
            double CL_L;

            double P, C;

            P = limitP(D_AMMWAT.holder[1]);
            C = D_AMMWAT.holder[2];
            CL_L = boundC(X[1]);

            // holder[3] records which branch ran last: 1 at or above CXmax, 2 at or below CXmin, 3
            // otherwise.
            if (C >= D_AMMWAT.CXmax)
            {
                FVEC[0] = 0.0;
                FVEC[1] = muNH3L(X[0], P, D_AMMWAT.CXmax) - muNH3G(X[0], P, D_AMMWAT.CXmax);
                D_AMMWAT.holder[3] = 1.0;
            }
            else if (C <= D_AMMWAT.CXmin)
            {
                FVEC[0] = muH2OL(X[0], P, D_AMMWAT.CXmin) - muH2OG(X[0], P, D_AMMWAT.CXmin);
                FVEC[1] = 0.0;
                D_AMMWAT.holder[3] = 2.0;
            }
            else
            {
                FVEC[0] = muH2OL(X[0], P, CL_L) - muH2OG(X[0], P, limitC(C));
                FVEC[1] = muNH3L(X[0], P, CL_L) - muNH3G(X[0], P, limitC(C));

                D_AMMWAT.holder[3] = 3.0;
            }

            return;
        }

        /// <summary>
        /// Residuals for getCLCG: both unknowns are unbounded compositions, while T and P come from
        /// holder clamped to their ranges.
        /// </summary>
        private static void FCN_getCLCG(int N, double[] X, double[] FVEC, ref int IFLAG)
        {
            double CL_R, CG_R;
            double T, P;

            T = limitT(D_AMMWAT.holder[1]);
            P = limitP(D_AMMWAT.holder[2]);
            CL_R = boundC(X[0]);
            CG_R = boundC(X[1]);

            // This test comes first, so when one composition is above CXmax and the other below
            // CXmin, only the NH3 potentials are matched, with the liquid clamped.
            if (CG_R > D_AMMWAT.CXmax || CL_R > D_AMMWAT.CXmax)
            {
                FVEC[0] = 0.0;
                FVEC[1] = 1.0 * (muNH3L(T, P, limitC(CL_R)) - muNH3G(T, P, CG_R));
                return;
            }
            else
            {
                // Below CXmin only the H2O potentials are matched, with the gas clamped; CL_R is
                // used unclamped, but boundC already keeps it above 0.
                if (CL_R < D_AMMWAT.CXmin || CG_R < D_AMMWAT.CXmin)
                {
                    FVEC[0] = 1.0 * (muH2OL(T, P, CL_R) - muH2OG(T, P, limitC(CG_R)));
                    FVEC[1] = 0.0;
                }
                else
                {
                    FVEC[0] = 1.0 * (muH2OL(T, P, CL_R) - muH2OG(T, P, CG_R));
                    FVEC[1] = 1.0 * (muNH3L(T, P, CL_R) - muNH3G(T, P, CG_R));
                }
            }

            return;
        }

        /// <summary>
        /// Potential of the component named H2O in the liquid, from the mixture molar Gibbs energy
        /// G and its slope G' with respect to Ce: the result is G - Ce·G'.
        /// </summary>
        private static double muH2OL(double T, double P, double CL)
        {
            double Tv, Pa, Ce, hgG, slG;

            Tv = Math.Max(T, 1.0) / D_AMMWAT.TB;
            // The pressure floor here is 1e-9, not the 1e-5 used by the property methods.
            Pa = Math.Max(P / 100.0, 0.000000001) / D_AMMWAT.PB;
            // Ce must lie strictly inside (0, 1), or the logarithms below give infinity or NaN.
            Ce = CL * D_AMMWAT.Mw / (D_AMMWAT.Ma - CL * (D_AMMWAT.Ma - D_AMMWAT.Mw));

            double hl;
            // Reduced Gibbs function of the a-component: enthalpy part minus Tv times entropy
            // part, plus the pressure integral of the vL volume form. hg below is the same for the
            // w-component, despite its name.
            hl = D_AMMWAT.hra0L - Tv * D_AMMWAT.sra0L + (D_AMMWAT.Ba[1] * (Tv - D_AMMWAT.Tra0) + D_AMMWAT.Ba[2] / 2.0 * (Tv * Tv - D_AMMWAT.Tra0 * D_AMMWAT.Tra0) + D_AMMWAT.Ba[3] / 3.0 * (Tv * Tv * Tv - D_AMMWAT.Tra0 * D_AMMWAT.Tra0 * D_AMMWAT.Tra0)) - Tv * (D_AMMWAT.Ba[1] * Math.Log(Tv / D_AMMWAT.Tra0) + D_AMMWAT.Ba[2] * (Tv - D_AMMWAT.Tra0) + D_AMMWAT.Ba[3] / 2.0 * (Tv * Tv - D_AMMWAT.Tra0 * D_AMMWAT.Tra0)) + (D_AMMWAT.Aa[1] + D_AMMWAT.Aa[3] * Tv + D_AMMWAT.Aa[4] * (Tv * Tv)) * (Pa - D_AMMWAT.Pra0) + D_AMMWAT.Aa[2] * (Pa * Pa - D_AMMWAT.Pra0 * D_AMMWAT.Pra0) / 2.0;

            double hlG;
            hlG = hl * D_AMMWAT.Rgas * D_AMMWAT.TB;

            double hg;
            hg = D_AMMWAT.hrw0L - Tv * D_AMMWAT.srw0L + (D_AMMWAT.Bw[1] * (Tv - D_AMMWAT.Trw0) + D_AMMWAT.Bw[2] / 2.0 * (Tv * Tv - D_AMMWAT.Trw0 * D_AMMWAT.Trw0) + D_AMMWAT.Bw[3] / 3.0 * (Tv * Tv * Tv - D_AMMWAT.Trw0 * D_AMMWAT.Trw0 * D_AMMWAT.Trw0)) - Tv * (D_AMMWAT.Bw[1] * Math.Log(Tv / D_AMMWAT.Trw0) + D_AMMWAT.Bw[2] * (Tv - D_AMMWAT.Trw0) + D_AMMWAT.Bw[3] / 2.0 * (Tv * Tv - D_AMMWAT.Trw0 * D_AMMWAT.Trw0)) + (D_AMMWAT.Aw[1] + D_AMMWAT.Aw[3] * Tv + D_AMMWAT.Aw[4] * (Tv * Tv)) * (Pa - D_AMMWAT.Prw0) + D_AMMWAT.Aw[2] * (Pa * Pa - D_AMMWAT.Prw0 * D_AMMWAT.Prw0) / 2.0;

            hgG = hg * D_AMMWAT.Rgas * D_AMMWAT.TB;
            double CpL;
            // CpL, CpLv and CpLvv are the three coefficient groups of G_E = Ce(1-Ce)[CpL +
            // CpLv(2Ce-1) + CpLvv(2Ce-1)²]; hL, sL and vL use the Tv and Pa derivatives of this
            // same polynomial.
            CpL = D_AMMWAT.E[1] + D_AMMWAT.E[2] * Pa + (D_AMMWAT.E[3] + D_AMMWAT.E[4] * Pa) * Tv + D_AMMWAT.E[5] / Tv + D_AMMWAT.E[6] / (Tv * Tv);

            double CpLv;
            CpLv = D_AMMWAT.E[7] + D_AMMWAT.E[8] * Pa + (D_AMMWAT.E[9] + D_AMMWAT.E[10] * Pa) * Tv + D_AMMWAT.E[11] / Tv + D_AMMWAT.E[12] / (Tv * Tv);

            double CpLvv;
            CpLvv = D_AMMWAT.E[13] + D_AMMWAT.E[14] * Pa + D_AMMWAT.E[15] / Tv + D_AMMWAT.E[16] / (Tv * Tv);

            double G_E;
            G_E = Ce * (1.0 - Ce) * (CpL + CpLv * (2.0 * Ce - 1.0) + CpLvv * Math.Pow(2.0 * Ce - 1.0, 2.0));

            // Molar Gibbs energy of the mixture: mole-weighted pure parts, ideal mixing Tv·(x·ln x
            // summed), and G_E.
            slG = ((1.0 - Ce) * hg + Ce * hl + Tv * ((1.0 - Ce) * Math.Log(1.0 - Ce) + Ce * Math.Log(Ce)) + G_E) * D_AMMWAT.Rgas * D_AMMWAT.TB;

            double dCpLdC;
            // dG_E/dCe; e.g. at Ce = 0.5 the first product vanishes and this reduces to
            // 0.25·2·CpLv = 0.5·CpLv.
            dCpLdC = (1.0 - 2.0 * Ce) * (CpL + CpLv * (2.0 * Ce - 1.0) + CpLvv * Math.Pow(2.0 * Ce - 1.0, 2.0)) + Ce * (1.0 - Ce) * (2.0 * CpLv + 8.0 * Ce * CpLvv - 4.0 * CpLvv);

            double G_prime;
            // The log term is the slope of the ideal mixing term: Rgas·T equals Rgas·TB·Tv
            // whenever T is at least 1.
            G_prime = -hgG + hlG + D_AMMWAT.Rgas * T * Math.Log(Ce / (1.0 - Ce)) + D_AMMWAT.Rgas * D_AMMWAT.TB * (dCpLdC);

            return slG - Ce * G_prime;
        }

        /// <summary>
        /// Gas counterpart without an excess term; each pure Gibbs function carries Tv·ln(Pa/P0)
        /// and virial terms whose Pa-derivative reproduces vG.
        /// </summary>
        private static double muH2OG(double T, double P, double CG)
        {
            double Tv, Pa, cg, hgG, sgG;

            Tv = Math.Max(T, 1.0) / D_AMMWAT.TB;
            Pa = Math.Max(P / 100.0, 0.000000001) / D_AMMWAT.PB;
            cg = CG * D_AMMWAT.Mw / (D_AMMWAT.Ma - CG * (D_AMMWAT.Ma - D_AMMWAT.Mw));
            double hg;
            // hg here belongs to the a-component (Da, Ca) and hw to the w-component (Dw, Cw).
            hg = D_AMMWAT.hra0G - Tv * D_AMMWAT.sra0G + (D_AMMWAT.Da[1] * (Tv - D_AMMWAT.Tra0) + D_AMMWAT.Da[2] / 2.0 * (Tv * Tv - D_AMMWAT.Tra0 * D_AMMWAT.Tra0) + D_AMMWAT.Da[3] / 3.0 * (Tv * Tv * Tv - D_AMMWAT.Tra0 * D_AMMWAT.Tra0 * D_AMMWAT.Tra0)) - Tv * (D_AMMWAT.Da[1] * Math.Log(Tv / D_AMMWAT.Tra0) + D_AMMWAT.Da[2] * (Tv - D_AMMWAT.Tra0) + D_AMMWAT.Da[3] / 2.0 * (Tv * Tv - D_AMMWAT.Tra0 * D_AMMWAT.Tra0)) + Tv * Math.Log(Pa / D_AMMWAT.Pra0) + D_AMMWAT.Ca[1] * (Pa - D_AMMWAT.Pra0) + D_AMMWAT.Ca[2] * (Pa / (Tv * Tv * Tv) - 4.0 * D_AMMWAT.Pra0 / (D_AMMWAT.Tra0 * D_AMMWAT.Tra0 * D_AMMWAT.Tra0) + 3.0 * D_AMMWAT.Pra0 * Tv / (D_AMMWAT.Tra0 * D_AMMWAT.Tra0 * D_AMMWAT.Tra0 * D_AMMWAT.Tra0)) + D_AMMWAT.Ca[3] * (Pa / Math.Pow(Tv, 11.0) - 12.0 * D_AMMWAT.Pra0 / Math.Pow(D_AMMWAT.Tra0, 11.0) + 11.0 * D_AMMWAT.Pra0 * Tv / Math.Pow(D_AMMWAT.Tra0, 12.0)) + D_AMMWAT.Ca[4] / 3.0 * (Pa * Pa * Pa / Math.Pow(Tv, 11.0) - 12.0 * (D_AMMWAT.Pra0 * D_AMMWAT.Pra0 * D_AMMWAT.Pra0) / Math.Pow(D_AMMWAT.Tra0, 11.0) + 11.0 * (D_AMMWAT.Pra0 * D_AMMWAT.Pra0 * D_AMMWAT.Pra0) * Tv / Math.Pow(D_AMMWAT.Tra0, 12.0));
            hgG = hg * D_AMMWAT.Rgas * D_AMMWAT.TB;

            double hw;
            hw = D_AMMWAT.hrw0G - Tv * D_AMMWAT.srw0G + (D_AMMWAT.Dw[1] * (Tv - D_AMMWAT.Trw0) + D_AMMWAT.Dw[2] / 2.0 * (Tv * Tv - D_AMMWAT.Trw0 * D_AMMWAT.Trw0) + D_AMMWAT.Dw[3] / 3.0 * (Tv * Tv * Tv - D_AMMWAT.Trw0 * D_AMMWAT.Trw0 * D_AMMWAT.Trw0)) - Tv * (D_AMMWAT.Dw[1] * Math.Log(Tv / D_AMMWAT.Trw0) + D_AMMWAT.Dw[2] * (Tv - D_AMMWAT.Trw0) + D_AMMWAT.Dw[3] / 2.0 * (Tv * Tv - D_AMMWAT.Trw0 * D_AMMWAT.Trw0)) + Tv * Math.Log(Pa / D_AMMWAT.Prw0) + D_AMMWAT.Cw[1] * (Pa - D_AMMWAT.Prw0) + D_AMMWAT.Cw[2] * (Pa / (Tv * Tv * Tv) - 4.0 * D_AMMWAT.Prw0 / (D_AMMWAT.Trw0 * D_AMMWAT.Trw0 * D_AMMWAT.Trw0) + 3.0 * D_AMMWAT.Prw0 * Tv / (D_AMMWAT.Trw0 * D_AMMWAT.Trw0 * D_AMMWAT.Trw0 * D_AMMWAT.Trw0)) + D_AMMWAT.Cw[3] * (Pa / Math.Pow(Tv, 11.0) - 12.0 * D_AMMWAT.Prw0 / Math.Pow(D_AMMWAT.Trw0, 11.0) + 11.0 * D_AMMWAT.Prw0 * Tv / Math.Pow(D_AMMWAT.Trw0, 12.0)) + D_AMMWAT.Cw[4] / 3.0 * (Pa * Pa * Pa / Math.Pow(Tv, 11.0) - 12.0 * (D_AMMWAT.Prw0 * D_AMMWAT.Prw0 * D_AMMWAT.Prw0) / Math.Pow(D_AMMWAT.Trw0, 11.0) + 11.0 * (D_AMMWAT.Prw0 * D_AMMWAT.Prw0 * D_AMMWAT.Prw0) * Tv / Math.Pow(D_AMMWAT.Trw0, 12.0));
            double hwG;
            hwG = hw * D_AMMWAT.Rgas * D_AMMWAT.TB;

            sgG = ((1.0 - cg) * hw + cg * hg + Tv * ((1.0 - cg) * Math.Log(1.0 - cg) + cg * Math.Log(cg))) * D_AMMWAT.Rgas * D_AMMWAT.TB;

            double G_prime;
            G_prime = -hwG + hgG + D_AMMWAT.Rgas * T * Math.Log(cg / (1.0 - cg));

            double result = sgG - cg * G_prime;

            return result;
        }

        /// <summary>
        /// Uses the same G and G' as muH2OL and returns G + (1 - Ce)·G', so (1 - Ce)·muH2OL +
        /// Ce·muNH3L = G at the same inputs.
        /// </summary>
        private static double muNH3L(double T, double P, double CL)
        {
            double Tv, Pa, Ce, hgG, slG;
            double muNH3L;

            Tv = Math.Max(T, 1.0) / D_AMMWAT.TB;
            Pa = Math.Max(P / 100.0, 0.000000001) / D_AMMWAT.PB;
            Ce = CL * D_AMMWAT.Mw / (D_AMMWAT.Ma - CL * (D_AMMWAT.Ma - D_AMMWAT.Mw));
            double hl;
            hl = D_AMMWAT.hra0L - Tv * D_AMMWAT.sra0L + (D_AMMWAT.Ba[1] * (Tv - D_AMMWAT.Tra0) + D_AMMWAT.Ba[2] / 2.0 * (Tv * Tv - D_AMMWAT.Tra0 * D_AMMWAT.Tra0) + D_AMMWAT.Ba[3] / 3.0 * (Tv * Tv * Tv - D_AMMWAT.Tra0 * D_AMMWAT.Tra0 * D_AMMWAT.Tra0)) - Tv * (D_AMMWAT.Ba[1] * Math.Log(Tv / D_AMMWAT.Tra0) + D_AMMWAT.Ba[2] * (Tv - D_AMMWAT.Tra0) + D_AMMWAT.Ba[3] / 2.0 * (Tv * Tv - D_AMMWAT.Tra0 * D_AMMWAT.Tra0)) + (D_AMMWAT.Aa[1] + D_AMMWAT.Aa[3] * Tv + D_AMMWAT.Aa[4] * (Tv * Tv)) * (Pa - D_AMMWAT.Pra0) + D_AMMWAT.Aa[2] * (Pa * Pa - D_AMMWAT.Pra0 * D_AMMWAT.Pra0) / 2.0;

            double hlG;
            hlG = hl * D_AMMWAT.Rgas * D_AMMWAT.TB;

            double hg;
            hg = D_AMMWAT.hrw0L - Tv * D_AMMWAT.srw0L + (D_AMMWAT.Bw[1] * (Tv - D_AMMWAT.Trw0) + D_AMMWAT.Bw[2] / 2.0 * (Tv * Tv - D_AMMWAT.Trw0 * D_AMMWAT.Trw0) + D_AMMWAT.Bw[3] / 3.0 * (Tv * Tv * Tv - D_AMMWAT.Trw0 * D_AMMWAT.Trw0 * D_AMMWAT.Trw0)) - Tv * (D_AMMWAT.Bw[1] * Math.Log(Tv / D_AMMWAT.Trw0) + D_AMMWAT.Bw[2] * (Tv - D_AMMWAT.Trw0) + D_AMMWAT.Bw[3] / 2.0 * (Tv * Tv - D_AMMWAT.Trw0 * D_AMMWAT.Trw0)) + (D_AMMWAT.Aw[1] + D_AMMWAT.Aw[3] * Tv + D_AMMWAT.Aw[4] * (Tv * Tv)) * (Pa - D_AMMWAT.Prw0) + D_AMMWAT.Aw[2] * (Pa * Pa - D_AMMWAT.Prw0 * D_AMMWAT.Prw0) / 2.0;

            hgG = hg * D_AMMWAT.Rgas * D_AMMWAT.TB;

            double CpL;
            CpL = D_AMMWAT.E[1] + D_AMMWAT.E[2] * Pa + (D_AMMWAT.E[3] + D_AMMWAT.E[4] * Pa) * Tv + D_AMMWAT.E[5] / Tv + D_AMMWAT.E[6] / (Tv * Tv);

            double CpLv;
            CpLv = D_AMMWAT.E[7] + D_AMMWAT.E[8] * Pa + (D_AMMWAT.E[9] + D_AMMWAT.E[10] * Pa) * Tv + D_AMMWAT.E[11] / Tv + D_AMMWAT.E[12] / (Tv * Tv);

            double CpLvv;
            CpLvv = D_AMMWAT.E[13] + D_AMMWAT.E[14] * Pa + D_AMMWAT.E[15] / Tv + D_AMMWAT.E[16] / (Tv * Tv);

            double G_E;
            G_E = Ce * (1.0 - Ce) * (CpL + CpLv * (2.0 * Ce - 1.0) + CpLvv * Math.Pow(2.0 * Ce - 1.0, 2.0));

            slG = ((1.0 - Ce) * hg + Ce * hl + Tv * ((1.0 - Ce) * Math.Log(1.0 - Ce) + Ce * Math.Log(Ce)) + G_E) * D_AMMWAT.Rgas * D_AMMWAT.TB;

            double dCpLdC;
            dCpLdC = (1.0 - 2.0 * Ce) * (CpL + CpLv * (2.0 * Ce - 1.0) + CpLvv * Math.Pow(2.0 * Ce - 1.0, 2.0)) + Ce * (1.0 - Ce) * (2.0 * CpLv + 8.0 * Ce * CpLvv - 4.0 * CpLvv);

            double G_prime;
            G_prime = -hgG + hlG + D_AMMWAT.Rgas * T * Math.Log(Ce / (1.0 - Ce)) + D_AMMWAT.Rgas * D_AMMWAT.TB * (dCpLdC);

            // The opposite sign from muH2OL gives the potential of the Ce component.
            muNH3L = slG + (1.0 - Ce) * G_prime;
            return muNH3L;
        }

        /// <summary>
        /// Gas counterpart of muNH3L: G + (1 - cg)·G' from the same expressions as muH2OG. The
        /// pure-component terms repeated in these four methods must change together with hG, hL,
        /// sG, sL, vG and vL to keep the property values and the equilibrium consistent.
        /// </summary>
        private static double muNH3G(double T, double P, double CG)
        {
            double Tv, Pa, cg, hgG, sgG;
            double muNH3G;

            Tv = Math.Max(T, 1.0) / D_AMMWAT.TB;
            Pa = Math.Max(P / 100.0, 0.000000001) / D_AMMWAT.PB;
            cg = CG * D_AMMWAT.Mw / (D_AMMWAT.Ma - CG * (D_AMMWAT.Ma - D_AMMWAT.Mw));
            double hg;
            hg = D_AMMWAT.hra0G - Tv * D_AMMWAT.sra0G + (D_AMMWAT.Da[1] * (Tv - D_AMMWAT.Tra0) + D_AMMWAT.Da[2] / 2.0 * (Tv * Tv - D_AMMWAT.Tra0 * D_AMMWAT.Tra0) + D_AMMWAT.Da[3] / 3.0 * (Tv * Tv * Tv - D_AMMWAT.Tra0 * D_AMMWAT.Tra0 * D_AMMWAT.Tra0)) - Tv * (D_AMMWAT.Da[1] * Math.Log(Tv / D_AMMWAT.Tra0) + D_AMMWAT.Da[2] * (Tv - D_AMMWAT.Tra0) + D_AMMWAT.Da[3] / 2.0 * (Tv * Tv - D_AMMWAT.Tra0 * D_AMMWAT.Tra0)) + Tv * Math.Log(Pa / D_AMMWAT.Pra0) + D_AMMWAT.Ca[1] * (Pa - D_AMMWAT.Pra0) + D_AMMWAT.Ca[2] * (Pa / (Tv * Tv * Tv) - 4.0 * D_AMMWAT.Pra0 / (D_AMMWAT.Tra0 * D_AMMWAT.Tra0 * D_AMMWAT.Tra0) + 3.0 * D_AMMWAT.Pra0 * Tv / (D_AMMWAT.Tra0 * D_AMMWAT.Tra0 * D_AMMWAT.Tra0 * D_AMMWAT.Tra0)) + D_AMMWAT.Ca[3] * (Pa / Math.Pow(Tv, 11.0) - 12.0 * D_AMMWAT.Pra0 / Math.Pow(D_AMMWAT.Tra0, 11.0) + 11.0 * D_AMMWAT.Pra0 * Tv / Math.Pow(D_AMMWAT.Tra0, 12.0)) + D_AMMWAT.Ca[4] / 3.0 * (Pa * Pa * Pa / Math.Pow(Tv, 11.0) - 12.0 * (D_AMMWAT.Pra0 * D_AMMWAT.Pra0 * D_AMMWAT.Pra0) / Math.Pow(D_AMMWAT.Tra0, 11.0) + 11.0 * (D_AMMWAT.Pra0 * D_AMMWAT.Pra0 * D_AMMWAT.Pra0) * Tv / Math.Pow(D_AMMWAT.Tra0, 12.0));
            hgG = hg * D_AMMWAT.Rgas * D_AMMWAT.TB;
            double hw;
            hw = D_AMMWAT.hrw0G - Tv * D_AMMWAT.srw0G + (D_AMMWAT.Dw[1] * (Tv - D_AMMWAT.Trw0) + D_AMMWAT.Dw[2] / 2.0 * (Tv * Tv - D_AMMWAT.Trw0 * D_AMMWAT.Trw0) + D_AMMWAT.Dw[3] / 3.0 * (Tv * Tv * Tv - D_AMMWAT.Trw0 * D_AMMWAT.Trw0 * D_AMMWAT.Trw0)) - Tv * (D_AMMWAT.Dw[1] * Math.Log(Tv / D_AMMWAT.Trw0) + D_AMMWAT.Dw[2] * (Tv - D_AMMWAT.Trw0) + D_AMMWAT.Dw[3] / 2.0 * (Tv * Tv - D_AMMWAT.Trw0 * D_AMMWAT.Trw0)) + Tv * Math.Log(Pa / D_AMMWAT.Prw0) + D_AMMWAT.Cw[1] * (Pa - D_AMMWAT.Prw0) + D_AMMWAT.Cw[2] * (Pa / (Tv * Tv * Tv) - 4.0 * D_AMMWAT.Prw0 / (D_AMMWAT.Trw0 * D_AMMWAT.Trw0 * D_AMMWAT.Trw0) + 3.0 * D_AMMWAT.Prw0 * Tv / (D_AMMWAT.Trw0 * D_AMMWAT.Trw0 * D_AMMWAT.Trw0 * D_AMMWAT.Trw0)) + D_AMMWAT.Cw[3] * (Pa / Math.Pow(Tv, 11.0) - 12.0 * D_AMMWAT.Prw0 / Math.Pow(D_AMMWAT.Trw0, 11.0) + 11.0 * D_AMMWAT.Prw0 * Tv / Math.Pow(D_AMMWAT.Trw0, 12.0)) + D_AMMWAT.Cw[4] / 3.0 * (Pa * Pa * Pa / Math.Pow(Tv, 11.0) - 12.0 * (D_AMMWAT.Prw0 * D_AMMWAT.Prw0 * D_AMMWAT.Prw0) / Math.Pow(D_AMMWAT.Trw0, 11.0) + 11.0 * (D_AMMWAT.Prw0 * D_AMMWAT.Prw0 * D_AMMWAT.Prw0) * Tv / Math.Pow(D_AMMWAT.Trw0, 12.0));
            double hwG;
            hwG = hw * D_AMMWAT.Rgas * D_AMMWAT.TB;
            sgG = ((1.0 - cg) * hw + cg * hg + Tv * ((1.0 - cg) * Math.Log(1.0 - cg) + cg * Math.Log(cg))) * D_AMMWAT.Rgas * D_AMMWAT.TB;

            double G_prime;
            G_prime = -hwG + hgG + D_AMMWAT.Rgas * T * Math.Log(cg / (1.0 - cg));

            muNH3G = sgG + (1.0 - cg) * G_prime;
            return muNH3G;
        }
    }
}
