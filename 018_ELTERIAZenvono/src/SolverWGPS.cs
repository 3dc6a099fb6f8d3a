/*
 * Computes one node of a finned-tube exchanger between a moist gas stream and a tube-side fluid
 * whose properties come from the pFLD liquid correlations. WGPS_NODE_Update takes the gas inlet
 * from the previous-sweep arrays and the fluid inlet from the current ones. It finds a dry-surface
 * and a wet-surface heat duty by effectiveness-NTU and blends them by a wetted fraction. It writes
 * gas outlet T and X, fluid outlet T and a relaxed wall temperature back into the shared Common
 * arrays, and adds to running heat and pressure-drop totals. FindTD and FindTD2 run a bracketed
 * root search whose residuals, ErrTD and ErrTD2, share the Vtmp scratch array.
 */
using System;
using static ELTERIA.Zenvono.Common;

namespace ELTERIA.Zenvono
{
    internal class SolverWGPS
    {
        /// <summary>
        /// Scratch slots for the root searches: slots 1 to 4 are set by FindTD or FindTD2 before
        /// the search starts, and slots 5 and 6 are rewritten by the residual on every evaluation.
        /// </summary>
        private readonly double[] Vtmp = new double[11];

        internal static void WGPS_NODE_Update(TYPE_NODE typeNode, int nLoop)
        {
            #region Declarations

            double Tgin, Xgin, Pgin, Tgair, Tfin, Pfin, Tfo, phiF,
                   mG, hG, mF, hF, hG_new, hG_dry, hG_wet, TG_dry, Xgo, Tgo, XG_dry, XG_wet,
                   AFRS, GmaxF, Aflow, nuF, jColb, jColbF, hC_cond, hC_condW,
                   hFLD, mAF, mC, etaF, etaF_wet, maz, maW, etaC, etaC_w, Ai, KAi, KAdry, KAwet,
                   CG, CF, Cmin, Cmax, Cr, NTU, Q_dry, Q_wet, Q_cond, expM, expW, Ts, Xs, hs, Ts_wet, Xs_wet,
                   yFin, dTfin, dT, dTdX, Xlo, Xhi, wetFrac, dhsdT_w, dhsdT_s, Rwg2,
                   fFLD, Lstraight, Lbend, Lpitch, zeta, pdyn;

            #endregion Declarations

            // The gas inlet is the mean of the two upstream cells (i, j-1) and (i2, j2-1) from the
            // previous sweep. The fluid inlet below reads T_new at ki, where an upstream node
            // stores its outlet, so nodes along a tube must be updated in flow order.
            Tgin = 0.5 * (Common.GAS.T_old[typeNode.i, typeNode.j - 1, typeNode.k] + Common.GAS.T_old[typeNode.i2, typeNode.j2 - 1, typeNode.k]);
            Xgin = 0.5 * (Common.GAS.X_old[typeNode.i, typeNode.j - 1, typeNode.k] + Common.GAS.X_old[typeNode.i2, typeNode.j2 - 1, typeNode.k]);
            Pgin = Common.GAS.P_old[typeNode.i, typeNode.j, typeNode.k];
            hG = pGAS.hG(Tgin, Pgin, Xgin);
            mG = Common.GAS.m_old[typeNode.i, typeNode.j, typeNode.k];
            Tfin = Common.FLD.T_new[typeNode.i, typeNode.j, typeNode.ki];
            Pfin = Common.FLD.P_new[typeNode.i, typeNode.j, typeNode.ki];
            // phiF only sets the humidity used for the fluid-side enthalpy hF. It is 1.0 up to
            // 360.15 and decays exponentially above that; at Tfin = 370 it is about 0.82.
            if (Tfin < 360.15)
                phiF = 1.0;
            else
                phiF = 19055.766 * Math.Pow(0.9732, Tfin);
            hF = pGAS.hG(Tfin, Pgin, pGAS.XofTPr(Tfin, Pgin, phiF));
            mF = Common.FLD.m_new[typeNode.i, typeNode.j, typeNode.ki] * typeNode.kVer;
            Tgair = Common.FLD.T_wall[typeNode.i, typeNode.j, typeNode.ki];

            #region Heat Exchanger geometric data

            // Gmax uses HXDATA.m_gas_i rather than the node flow mG, scaled by (1+Xgin) to include
            // vapour. Re and Cp are written into shared XGAS just before the jColbFun and
            // jColbFunWet calls, which take no arguments.
            Common.HXDATA.Gmax = Common.HXDATA.m_gas_i * (1 + Xgin) / Common.HXDATA.Amin;
            Common.XGAS.Re = Common.HXDATA.Gmax * Common.HXDATA.dc / pGAS.muG(Tgin, Pgin, Xgin);

            // Cp is divided by (1+Xgin) here and multiplied back in CG, so CG is mG times the
            // value CpG returns.
            Common.XGAS.Cp = pGAS.CpG(Tgin, Pgin, Xgin) / (1 + Xgin);

            #endregion Heat Exchanger geometric data

            #region Convective heat-transfer coefficients

            // --  Determine the Colburn j-factor using the function defined in the data sheet.

            jColb = jColbFun(); // Colburn j-factor -- j_dry
            jColbF = jColbFunWet(); // Colburn j-factor -- j_wet
            // Colburn relation h = j·Cp·G/Pr^(2/3), once with the dry j-factor and once with the
            // wet one.
            hC_cond = jColb * Common.XGAS.Cp * Common.HXDATA.Gmax / Math.Pow(pGAS.PrG(Tgin, Pgin, Xgin), 2.0 / 3.0);
            hC_condW = jColbF * Common.XGAS.Cp * Common.HXDATA.Gmax / Math.Pow(pGAS.PrG(Tgin, Pgin, Xgin), 2.0 / 3.0);
            // The reference node (1,1,1) records the coefficients before the ice layer is added,
            // so the reported values exclude that resistance.
            if (typeNode.i == 1 && typeNode.j == 1 && typeNode.k == 1)
            {
                Common.HXDATA.hGAS_dry = hC_cond;
                Common.HXDATA.hGAS_wet = hC_condW;
            }
            // Adds a conductive layer of thickness ice_t in series with the film; with ice_t = 0
            // the coefficient is unchanged.
            hC_cond = 1 / (1 / hC_cond + Common.HXDATA.ice_t / Common.HXDATA.ice_lam);
            hC_condW = 1 / (1 / hC_condW + Common.HXDATA.ice_t / Common.HXDATA.ice_lam);

            // Slope of saturated-air enthalpy at the wall temperature, capped at 353.15. It turns
            // the wet fin parameter mAF into an enthalpy-driven one, while mC stays
            // temperature-driven.
            dhsdT_w = pGAS.dhsdT(Math.Min(Tgair, 353.15), Pgin);
            mAF = Math.Pow(2 * hC_condW / Common.HXDATA.lam_p / Common.HXDATA.t * dhsdT_w / Common.XGAS.Cp, 0.5);
            mC = Math.Pow(2 * hC_cond / Common.HXDATA.lam_p / Common.HXDATA.t, 0.5);
            etaF = Common.etacf(mAF, Common.HXDATA.dc / 2, Common.HXDATA.re);
            etaC = Common.etacf(mC, Common.HXDATA.dc / 2, Common.HXDATA.re);
            // Surface efficiency: only the Ap/A0 share of the area carries the fin loss. For
            // example, Ap/A0 = 0.9 and etaF = 0.8 give 1 − 0.9·0.2 = 0.82.
            etaF_wet = 1 - Common.HXDATA.Ap / Common.HXDATA.A0 * (1 - etaF);
            etaC_w = 1 - Common.HXDATA.Ap / Common.HXDATA.A0 * (1 - etaC);

            // Outer area per node: A0 spread over NH·NL·NW nodes.
            AFRS = Common.HXDATA.A0 / (Common.HXDATA.NH * Common.HXDATA.NL * Common.HXDATA.NW);
            maz = etaC_w * hC_cond * AFRS;

            // Wall resistance of the tube and the fin collar
            Rwg2 = Common.HXDATA.NW * Math.Log(Common.HXDATA.d0 / (Common.HXDATA.d0 - 2 * Common.HXDATA.s)) / (6.283234 * Common.HXDATA.lam_t * Common.HXDATA.W) + Common.HXDATA.NW * Math.Log(Common.HXDATA.dc / Common.HXDATA.d0) / (6.283234 * Common.HXDATA.lam_p * Common.HXDATA.W);

            #endregion Convective heat-transfer coefficients

            #region Fluid heat-transfer coefficient

            // Tube cross-section from di; GmaxF is the mass flux, which is negative if mF is
            // negative.
            Aflow = 0.78540425 * Common.HXDATA.di * Common.HXDATA.di;
            GmaxF = mF / Aflow;
            Common.XFLD.Re = GmaxF * Common.HXDATA.di / pFLD.muL(Tfin, Pfin, 0.0);
            Common.XFLD.Pr = pFLD.PrL(Tfin, Pfin, 0.0);
            Common.XFLD.lam = pFLD.lamL(Tfin, Pfin, 0.0);
            nuF = pFLD.muL(Tfin, Pfin, 0.0) / pFLD.rhoL(Tfin, Pfin, 0.0);
            // Gr takes the absolute value, so the sign of the fluid-to-wall difference does not
            // matter. These XFLD fields are set before hFLDFun, which takes no arguments.
            Common.XFLD.Gr = Math.Abs(pFLD.betaL(Tfin, Pfin, 0.0) * Common.g * (Tfin - Tgair) * (Common.HXDATA.di * Common.HXDATA.di * Common.HXDATA.di) / (nuF * nuF));
            Common.XFLD.mu_b = pFLD.muL(Tfin, Pfin, 0.0);
            Common.XFLD.mu_w = pFLD.muL(Tgair, Pfin, 0.0);
            Common.XFLD.x = Common.FLD.s[typeNode.i, typeNode.j, typeNode.ki];

            hFLD = hFLDFun();
            // Inner tube area for one node length W/NW.
            Ai = Common.HXDATA.W / Common.HXDATA.NW * Common.Pi * Common.HXDATA.di;
            if (typeNode.i == 1 && typeNode.j == 1 && typeNode.k == 1)
            {
                Common.HXDATA.FLDv = GmaxF / pFLD.rhoL(Tfin, Pfin, 0.0);
                Common.HXDATA.hFLD = hFLD;
            }
            hFLD = 1 / (1 / hFLD + Common.HXDATA.ice_t / Common.HXDATA.ice_lam);
            KAi = hFLD * Ai;

            #endregion Fluid heat-transfer coefficient

            #region Dry surface heat exchange

            // Overall dry conductance: the outer film, outer fouling, wall, inner fouling and
            // inner film resistances are summed in series, inverted, then scaled by (1+A_corr).
            KAdry = 1 / (1 / maz + Common.HXDATA.Rfo / AFRS + Rwg2 + Common.HXDATA.Rfi / Ai + 1 / KAi) * (1 + Common.HXDATA.A_corr);
            CG = mG * (1 + Xgin) * Common.XGAS.Cp;
            CF = mF * pFLD.CpL(Tfin, Pfin, 0.0);
            Cmin = Math.Min(CG, CF);
            Cmax = Math.Max(CG, CF);
            Cr = Cmin / Cmax;
            NTU = KAdry / Cmin;
            // Positive when the fluid is warmer than the gas: the gas gains Q_dry, and the fluid
            // loses it.
            Q_dry = eps1row(Cr, Cmin, CG, NTU) * Cmin * (Tfin - Tgin);
            hG_dry = hG + Q_dry / mG;
            TG_dry = pGAS.TofhPX(hG_dry, Pgin, Xgin);
            // Back-solves the effective surface temperature from outlet = Ts + (Tgin − Ts)·expM.
            // For example, Tgin = 300, TG_dry = 290 and expM = 0.5 give Ts = (290 − 150)/0.5 =
            // 280.
            expM = Math.Exp(-maz / CG);
            Ts = (TG_dry - Tgin * expM) / (1 - expM);
            Xs = pGAS.XofTPr(Ts, Pgin, 1.0);
            XG_dry = Xgin;
            // The dry fin temperature spread dTfin only sets the width of the humidity band used
            // for wetFrac.
            yFin = ycf(mC, Common.HXDATA.dc / 2, Common.HXDATA.re);
            dTfin = 2 * (yFin - 1) * (Ts - Tgin) / (yFin + 1);

            #endregion Dry surface heat exchange

            #region Extended wet-surface effectiveness

            // Dividing by Cp makes the outer conductance enthalpy-based. The wall-side resistances
            // in KAwet are multiplied by dhsdT_s to match those units.
            maW = etaF_wet * hC_condW * AFRS / Common.XGAS.Cp;
            dhsdT_s = pGAS.dhsdT(Math.Min(Tgair, 353.15), Pgin);
            KAwet = 1 / (1 / maW + dhsdT_s * (Common.HXDATA.Rfo / AFRS + Rwg2 + Common.HXDATA.Rfi / Ai + 1 / KAi)) * (1 + Common.HXDATA.A_corr);
            if (typeNode.i == 1 && typeNode.j == 1 && typeNode.k == 1)
            {
                Common.HXDATA.KA = KAwet;
            }
            // In enthalpy form the gas capacity is the mass flow mG, and the fluid capacity is
            // CF/dhsdT_s.
            Cmin = Math.Min(mG, CF / dhsdT_s);
            Cmax = Math.Max(mG, CF / dhsdT_s);
            Cr = Cmin / Cmax;
            NTU = KAwet / Cmin;
            // The wet duty is driven by the enthalpy difference between saturated air at the fluid
            // state (hF) and the gas inlet.
            Q_wet = eps1row(Cr, Cmin, mG, NTU) * Cmin * (hF - hG);
            hG_wet = hG + Q_wet / mG;
            expW = Math.Exp(-maW / mG);
            // Same back-solve as Ts, applied to enthalpy with expW.
            hs = (hG_wet - hG * expW) / (1 - expW);
            Ts_wet = pGAS.TofhsP(hs, Pgin);
            Xs_wet = pGAS.XofTPr(Ts_wet, Pgin, 1.0);
            // Condensation is assumed only when the inlet humidity exceeds saturation at the wet
            // surface; otherwise the node is fully dry and Q_wet is dropped.
            if (Xgin > Xs_wet)
            {
                // Humidity moves toward the saturated surface state in step with enthalpy. For
                // example, hG = 50, hs = 20 and hG_wet = 35 give a ratio of 0.5, so with Xgin =
                // 0.010 and Xs_wet = 0.006 the result is XG_wet = 0.008.
                XG_wet = Xs_wet + (hG_wet - hs) / (hG - hs) * (Xgin - Xs_wet);
                dT = Math.Max(Math.Abs(dTfin), 0.1);
                // Central-difference slope of temperature against saturation humidity around Ts.
                // The step has a floor of 0.1 so that the difference is not taken over a near-zero
                // interval.
                dTdX = dT / (pGAS.XofTPr(Ts + 0.5 * dT, Pgin, 1.0) - pGAS.XofTPr(Ts - 0.5 * dT, Pgin, 1.0));
                Xlo = Xs - 0.5 * dTfin / dTdX;
                Xhi = Xs + 0.5 * dTfin / dTdX;
                // Position of Xgin inside the band [Xlo, Xhi], clamped to 0..1, with the band
                // width floored at 1e-5. For example, Xlo = 0.008, Xhi = 0.010 and Xgin = 0.009
                // give wetFrac = 0.5.
                wetFrac = Math.Min(1.0, Math.Max(0.0, Math.Min(1.0, (Xgin - Xlo) / Math.Max(Math.Abs(Xhi - Xlo), 1e-5))));
            }
            else
            {
                XG_wet = Xgin;
                Q_wet = 0.0;
                wetFrac = 0.0;
            }

            #endregion Extended wet-surface effectiveness

            #region Node outlet state

            // Linear blend of the two duties. For example, Q_dry = −100, Q_wet = −300 and wetFrac
            // = 0.5 give −200.
            typeNode.Q_ex = Q_dry * (1 - wetFrac) + Q_wet * wetFrac;
            hG_new = hG + typeNode.Q_ex / mG;
            // The blended humidity is capped at saturation at the temperature TofhsP gives for the
            // new enthalpy.
            Xgo = Math.Min(XG_dry * (1 - wetFrac) + XG_wet * wetFrac, pGAS.XofTPr(pGAS.TofhsP(hG_new, Pgin), Pgin, 1.0));
            // An extra enthalpy term for the condensed water is added before the outlet
            // temperature is found; it is zero when Xgo equals Xgin.
            Q_cond = 4200 * (Ts - pGAS.Tdp(Pgin, Xgin)) * mG * (Xgo - Xgin);
            Tgo = pGAS.TofhPX(hG_new + Q_cond / mG, Pgin, Xgo);
            Common.HXDATA.Q_ex = Common.HXDATA.Q_ex + typeNode.Q_ex;
            // Negative when moisture is removed. The HXDATA totals and the loop totals are only
            // ever added to in this method.
            typeNode.Q_lat = mG * pGAS.hfg() * (Xgo - Xgin);
            Common.HXDATA.Q_lat = Common.HXDATA.Q_lat + typeNode.Q_lat;
            // Fluid energy balance: whatever the gas gains, the fluid loses.
            Tfo = Tfin - typeNode.Q_ex / CF;
            Common.FLD.T_new[typeNode.i, typeNode.j, typeNode.ko] = Tfo;
            Common.GAS.Y1[typeNode.i, typeNode.j, typeNode.k] = wetFrac;
            Common.GAS.T_new[typeNode.i, typeNode.j, typeNode.k] = Tgo;
            Common.GAS.X_new[typeNode.i, typeNode.j, typeNode.k] = Xgo;
            // Under-relaxed wall temperature: half the old value plus half of the mean fluid
            // temperature less the inner-film drop Q_ex/KAi.
            Common.FLD.T_wall[typeNode.i, typeNode.j, typeNode.ki] = 0.5 * Common.FLD.T_wall[typeNode.i, typeNode.j, typeNode.ki] + 0.5 * (0.5 * (Tfin + Tfo) - typeNode.Q_ex / KAi);
            // At a tube end, the outlet is copied into the next tube's inlet. The flow magnitude
            // is taken from mF and the sign from the destination: mF = 0.03 into a cell holding
            // −0.02 gives −0.03, and a cell holding 0 stays 0.
            if (typeNode.isTubeOutlet && typeNode.next_i > 0)
            {
                Common.FLD.T_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = Tfo;
                Common.FLD.m_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = Math.Abs(mF) * Math.Sign(Common.FLD.m_new[typeNode.next_i, typeNode.next_j, typeNode.next_k]);
            }

            #endregion Node outlet state

            #region Straight tube pressure-drop

            fFLD = fFLDFun();
            Lstraight = Common.HXDATA.W / Common.HXDATA.NW;
            zeta = 0.0;
            // A bend adds the distance to Node[seq+1] to the length, so that node must exist. A
            // bend shorter than 1.1·Lpitch gets the smaller coefficient; for XL = 0.02 and XH =
            // 0.03, Lpitch = 0.025 and the threshold is 0.0275.
            if (typeNode.isTubeOutlet && !typeNode.isFinalTube)
            {
                Lbend = Math.Pow(Math.Pow(typeNode.x - Common.LOOPS.Element[nLoop].Node[typeNode.seq + 1].x, 2) + Math.Pow(typeNode.y - Common.LOOPS.Element[nLoop].Node[typeNode.seq + 1].y, 2), 0.5);
                Lstraight += Lbend;
                Lpitch = Math.Pow(Common.HXDATA.XL * Common.HXDATA.XL + 0.25 * Common.HXDATA.XH * Common.HXDATA.XH, 0.5);
                if (Lbend < 1.1 * Lpitch)
                    zeta = 0.1818 * Math.Pow(Common.HXDATA.di, -0.24);
                else
                    zeta = 0.3636 * Math.Pow(Common.HXDATA.di, -0.24);
            }
            else if ((typeNode.isTubeOutlet && typeNode.isFinalTube) || (typeNode.isTubeInlet && typeNode.isFirstTube))
            {
                // The inlet of the first tube and the outlet of the last tube use the fixed
                // coefficient zPipes.
                zeta = Common.HXDATA.zPipes;
            }
            // Friction is applied in the form (pdyn/2)·f·L/di, and bends as (pdyn/2)·zeta.
            pdyn = 0.001 * GmaxF * GmaxF / pFLD.rhoL(Tfin, Pfin, 0.0);
            typeNode.DP_straight = pdyn / 2 * fFLD * Lstraight / Common.HXDATA.di;
            typeNode.DP_curves = pdyn / 2 * zeta;
            typeNode.DP_FLD = typeNode.DP_straight + typeNode.DP_curves;
            Common.LOOPS.Element[nLoop].DP_FLD = Common.LOOPS.Element[nLoop].DP_FLD + typeNode.DP_FLD;
            Common.LOOPS.Element[nLoop].DP_straight = Common.LOOPS.Element[nLoop].DP_straight + typeNode.DP_straight;
            Common.LOOPS.Element[nLoop].DP_curves = Common.LOOPS.Element[nLoop].DP_curves + typeNode.DP_curves;

            #endregion Straight tube pressure-drop
        }

        /// <summary>
        /// Stores the target values in Vtmp for ErrTD and searches between getTmin and getTmax,
        /// starting at their midpoint with tolerances of 0.001.
        /// </summary>
        private void FindTD(double TD, double Tref, double Pair, double hair, double Kval)
        {
            double TDmax, TDguess;
            int iflag = 0;
            Vtmp[1] = Tref;
            Vtmp[2] = Pair;
            Vtmp[3] = hair;
            Vtmp[4] = Kval;
            TD = pGAS.getTmin();
            TDmax = pGAS.getTmax();
            TDguess = 0.5 * (TD + TDmax);
            FZero2.FZEROL2(new FZero2.FZero2fn(ErrTD), ref TD, ref TDmax, TDguess, 0.001, 0.001, ref iflag);
        }

        /// <summary>
        /// Residual (TD − Tref)·Kval − (TD − Tdp). The humidity found from (TD, P, h) is floored at
        /// 0.001 before the dew point Tdp is taken.
        /// </summary>
        private void ErrTD(ref double err, double TD)
        {
            Vtmp[6] = Math.Max(pGAS.XofTPh(TD, Vtmp[2], Vtmp[3]), 0.001);
            Vtmp[5] = pGAS.Tdp(Vtmp[2], Vtmp[6]);
            err = (TD - Vtmp[1]) * Vtmp[4] - (TD - Vtmp[5]);
        }

        /// <summary>
        /// Same bracket and start point as FindTD, but paired with the ErrTD2 residual and only
        /// three Vtmp inputs.
        /// </summary>
        private void FindTD2(double TD, double Tsat, double Pair, double hair)
        {
            double TDmax, TDguess;
            int iflag = 0;
            Vtmp[1] = Tsat;
            Vtmp[2] = Pair;
            Vtmp[3] = hair;
            TD = pGAS.getTmin();
            TDmax = pGAS.getTmax();
            TDguess = 0.5 * (TD + TDmax);
            FZero2.FZEROL2(new FZero2.FZero2fn(ErrTD2), ref TD, ref TDmax, TDguess, 0.001, 0.001, ref iflag);
        }

        /// <summary>
        /// Zero when the dew point of the state at TD, P and h equals Tsat.
        /// </summary>
        private void ErrTD2(ref double err, double TD)
        {
            Vtmp[6] = Math.Max(pGAS.XofTPh(TD, Vtmp[2], Vtmp[3]), 0.001);
            Vtmp[5] = pGAS.Tdp(Vtmp[2], Vtmp[6]);
            err = Vtmp[5] - Vtmp[1];
        }
    }
}
