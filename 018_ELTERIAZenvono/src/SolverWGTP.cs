/*
 * Performs the same per-node moist-gas update as the WGPS solver, for a tube-side fluid tracked by
 * enthalpy, temperature, pressure and q. The fluid-side capacity and outlet state come from
 * TpMethod. The gas side runs the same dry/wet effectiveness-NTU blend. The fluid outlet enthalpy
 * comes from an energy balance, and TPPSsetTout turns it into temperature and q. Each node writes
 * h, T, q and P at its outlet index and, at a tube end, into the next tube's inlet, and adds to
 * the shared heat and pressure-drop totals.
 */
using System;
using static ELTERIA.Zenvono.Common;

namespace ELTERIA.Zenvono
{
    internal class SolverWGTP
    {
        internal static void WGTP_NODE_Update(TYPE_NODE typeNode, int nLoop)
        {
            #region Declarations

            double Tgin, Xgin, Pgin, Twall, Tfin, Pfin, Pfo, qin, qout, hFin, hFo,
                   mG, hG, mF, hF, hG_new, hG_dry, hG_wet, TG_dry, Xgo, Tgo, XG_dry, XG_wet,
                   AFRS, GmaxF, Aflow, jColb, jColbF, hC_cond, hC_condW,
                   hFLD, mAF, mC, etaF, etaF_wet, maz, maW, etaC, etaC_w, Ai, KAi, KAdry, KAwet,
                   CG, CF, Cmin, Cmax, Cr, NTU, Q_dry, Q_wet, Q_cond, expM, expW, Ts, Xs, hs, Ts_wet, Xs_wet,
                   yFin, dTfin, dT, dTdX, Xlo, Xhi, wetFrac, dhsdT_w, dhsdT_s, Rwg2, dTsign,
                   fFLD, Lstraight, Lbend, Lpitch, zeta, pdyn;
            double Tfo = 0.0;
            int status;

            #endregion Declarations

            // The gas side reads the previous sweep. The fluid side reads values that upstream
            // nodes wrote this sweep, so update order along the tube matters.
            Tgin = 0.5 * (Common.GAS.T_old[typeNode.i, typeNode.j - 1, typeNode.k] + Common.GAS.T_old[typeNode.i2, typeNode.j2 - 1, typeNode.k]);
            Xgin = 0.5 * (Common.GAS.X_old[typeNode.i, typeNode.j - 1, typeNode.k] + Common.GAS.X_old[typeNode.i2, typeNode.j2 - 1, typeNode.k]);
            Pgin = Common.GAS.P_old[typeNode.i, typeNode.j, typeNode.k];
            hG = pGAS.hG(Tgin, Pgin, Xgin);
            mG = Common.GAS.m_old[typeNode.i, typeNode.j, typeNode.k];
            Tfin = Common.FLD.T_new[typeNode.i, typeNode.j, typeNode.ki];
            // The fluid enthalpy comes from the stored h_new, not from Tfin. hFin is used only as
            // the wet-surface driving potential.
            hF = Common.FLD.h_new[typeNode.i, typeNode.j, typeNode.ki];
            Pfin = Common.FLD.P_new[typeNode.i, typeNode.j, typeNode.ki];
            // The outlet pressure is read here, before the outlet pressure is overwritten near the
            // end of this method, so TPPSsetTout sees the previous value.
            Pfo = Common.FLD.P_new[typeNode.i, typeNode.j, typeNode.ko];
            qin = Common.FLD.q_new[typeNode.i, typeNode.j, typeNode.ki];
            mF = Common.FLD.m_new[typeNode.i, typeNode.j, typeNode.ki] * typeNode.kVer;
            hFin = pGAS.hG(Tfin, Pgin, pGAS.XofTPr(Tfin, Pgin, 1.0));  // saturated gas enthalpy at the fluid temperature
            Twall = Common.FLD.T_wall[typeNode.i, typeNode.j, typeNode.ki];

            #region Heat Exchanger geometric data

            // The mass flux uses the exchanger gas flow plus vapour. Re and Cp are written to
            // shared XGAS ahead of the j-factor calls, which take no arguments.
            Common.HXDATA.Gmax = Common.HXDATA.m_gas_i * (1 + Xgin) / Common.HXDATA.Amin;
            Common.XGAS.Re = Common.HXDATA.Gmax * Common.HXDATA.dc / pGAS.muG(Tgin, Pgin, Xgin);

            Common.XGAS.Cp = pGAS.CpG(Tgin, Pgin, Xgin) / (1 + Xgin);

            #endregion Heat Exchanger geometric data

            #region Convective heat-transfer coefficients

            // --  Determine the Colburn j-factor using the function defined in the data sheet.

            jColb = jColbFun(); // Colburn j-factor -- j_dry
            jColbF = jColbFunWet(); // Colburn j-factor -- j_wet
            // Colburn relation for the dry and wet j-factors.
            hC_cond = jColb * Common.XGAS.Cp * Common.HXDATA.Gmax / Math.Pow(pGAS.PrG(Tgin, Pgin, Xgin), 2.0 / 3.0);
            hC_condW = jColbF * Common.XGAS.Cp * Common.HXDATA.Gmax / Math.Pow(pGAS.PrG(Tgin, Pgin, Xgin), 2.0 / 3.0);
            // The reference node stores the film coefficients before the ice term is added.
            if (typeNode.i == 1 && typeNode.j == 1 && typeNode.k == 1)
            {
                Common.HXDATA.hGAS_dry = hC_cond;
                Common.HXDATA.hGAS_wet = hC_condW;
            }
            // Ice layer added as a series resistance on the outer side.
            hC_cond = 1 / (1 / hC_cond + Common.HXDATA.ice_t / Common.HXDATA.ice_lam);
            hC_condW = 1 / (1 / hC_condW + Common.HXDATA.ice_t / Common.HXDATA.ice_lam);

            // The wall temperature is capped at 353.15 before taking the saturated-enthalpy slope.
            dhsdT_w = pGAS.dhsdT(Math.Min(Twall, 353.15), Pgin);
            mAF = Math.Pow(2 * hC_condW / Common.HXDATA.lam_p / Common.HXDATA.t * dhsdT_w / Common.XGAS.Cp, 0.5);
            mC = Math.Pow(2 * hC_cond / Common.HXDATA.lam_p / Common.HXDATA.t, 0.5);
            etaF = Common.etacf(mAF, Common.HXDATA.dc / 2, Common.HXDATA.re);
            etaC = Common.etacf(mC, Common.HXDATA.dc / 2, Common.HXDATA.re);
            // Only the Ap/A0 share of the outer area carries fin inefficiency.
            etaF_wet = 1 - Common.HXDATA.Ap / Common.HXDATA.A0 * (1 - etaF);
            etaC_w = 1 - Common.HXDATA.Ap / Common.HXDATA.A0 * (1 - etaC);

            // Outer area per node.
            AFRS = Common.HXDATA.A0 / (Common.HXDATA.NH * Common.HXDATA.NL * Common.HXDATA.NW);
            maz = etaC_w * hC_cond * AFRS;

            // Wall resistance of the tube and the fin collar
            Rwg2 = Common.HXDATA.NW * Math.Log(Common.HXDATA.d0 / (Common.HXDATA.d0 - 2 * Common.HXDATA.s)) / (6.283234 * Common.HXDATA.lam_t * Common.HXDATA.W) + Common.HXDATA.NW * Math.Log(Common.HXDATA.dc / Common.HXDATA.d0) / (6.283234 * Common.HXDATA.lam_p * Common.HXDATA.W);

            #endregion Convective heat-transfer coefficients

            #region Fluid heat-transfer coefficient

            Aflow = 0.78540425 * Common.HXDATA.di * Common.HXDATA.di;
            GmaxF = mF / Aflow;
            // Liquid and vapour properties, the latent heat hLG, the reduced pressure and the wall
            // superheat are loaded into XFLD for hFLDFun, which takes no arguments.
            Common.XFLD.rhoL = pFLD.rhoL(Tfin, Pfin, 0.0);
            Common.XFLD.rhoG = pFLD.rhoG(Tfin, Pfin, 0.0);
            Common.XFLD.muL = pFLD.muL(Tfin, Pfin, 0.0);
            Common.XFLD.muG = pFLD.muG(Tfin, Pfin, 0.0);
            Common.XFLD.q = qin;
            Common.XFLD.sigma = pFLD.sigma(Tfin, 0.0);
            Common.XFLD.G = GmaxF;
            Common.XFLD.q = qin;
            Common.XFLD.hLG = pFLD.hG(Tfin, Pfin, 0.0) - pFLD.hL(Tfin, Pfin, 0.0);
            Common.XFLD.CpL = pFLD.CpL(Tfin, Pfin, 0.0);
            Common.XFLD.lamL = pFLD.lamL(Tfin, Pfin, 0.0);
            Common.XFLD.CpG = pFLD.CpG(Tfin, Pfin, 0.0);
            Common.XFLD.lamG = pFLD.lamG(Tfin, Pfin, 0.0);
            Common.XFLD.Pred = Pfin / pFLD.Pcr(0.0);
            // Q_ex still holds this node's previous result here, because it is overwritten later
            // in this method.
            Common.XFLD.Qex = typeNode.Q_ex;
            Common.XFLD.DTwall = Twall - Tfin;

            hFLD = hFLDFun();
            if (typeNode.i == 1 && typeNode.j == 1 && typeNode.k == 1)
            {
                Common.HXDATA.FLDv = GmaxF / pFLD.rhoL(Tfin, Pfin, 0.0);
                Common.HXDATA.hFLD = hFLD;
            }
            // Ice resistance is also added to the fluid-side film.
            hFLD = 1 / (1 / hFLD + Common.HXDATA.ice_t / Common.HXDATA.ice_lam);

            #endregion Fluid heat-transfer coefficient

            #region KUA calculation

            Ai = Common.HXDATA.W / Common.HXDATA.NW * Common.Pi * Common.HXDATA.di;
            KAi = hFLD * Ai;

            KAdry = 1 / (1 / maz + Common.HXDATA.Rfo / AFRS + Rwg2 + Common.HXDATA.Rfi / Ai + 1 / KAi) * (1 + Common.HXDATA.A_corr);

            // The ±0.1 passed to TPPS_CpLG is positive when the gas is warmer than the fluid.
            if (Tgin > Tfin)
                dTsign = 0.1;
            else
                dTsign = -0.1;
            // The fluid capacity comes from TpMethod using the inlet q, instead of a liquid Cp.
            CF = mF * TpMethod.TPPS_CpLG(Tfin, Pfin, qin, dTsign);
            CG = mG * (1 + Xgin) * Common.XGAS.Cp;
            Cmin = Math.Min(CG, CF);
            Cmax = Math.Max(CG, CF);
            Cr = Cmin / Cmax;
            NTU = KAdry / Cmin;
            // Positive duty means the fluid is warmer and the gas gains heat.
            Q_dry = eps1row(Cr, Cmin, CG, NTU) * Cmin * (Tfin - Tgin);
            hG_dry = hG + Q_dry / mG;
            TG_dry = pGAS.TofhPX(hG_dry, Pgin, Xgin);
            expM = Math.Exp(-maz / CG);
            // Effective surface temperature from outlet = Ts + (Tgin − Ts)·expM. For example, Tgin
            // = 280, TG_dry = 285 and expM = 0.75 give Ts = 300.
            Ts = (TG_dry - Tgin * expM) / (1 - expM);
            Xs = pGAS.XofTPr(Ts, Pgin, 1.0);
            XG_dry = Xgin;
            yFin = ycf(mC, Common.HXDATA.dc / 2, Common.HXDATA.re);
            dTfin = 2 * (yFin - 1) * (Ts - Tgin) / (yFin + 1);

            #endregion KUA calculation

            #region Extended wet-surface effectiveness

            // The enthalpy-based outer conductance is in series with the wall-side resistances
            // scaled by dhsdT_s.
            maW = etaF_wet * hC_condW * AFRS / Common.XGAS.Cp;
            dhsdT_s = pGAS.dhsdT(Math.Min(Twall, 353.15), Pgin);
            KAwet = 1 / (1 / maW + dhsdT_s * (Common.HXDATA.Rfo / AFRS + Rwg2 + Common.HXDATA.Rfi / Ai + 1 / KAi)) * (1 + Common.HXDATA.A_corr);
            if (typeNode.i == 1 && typeNode.j == 1 && typeNode.k == 1)
            {
                Common.HXDATA.KA = KAwet;
            }
            // The capacities are in enthalpy units: mG for the gas and CF/dhsdT_s for the fluid.
            Cmin = Math.Min(mG, CF / dhsdT_s);
            Cmax = Math.Max(mG, CF / dhsdT_s);
            Cr = Cmin / Cmax;
            NTU = KAwet / Cmin;
            // Driven by saturated-air enthalpy at the fluid temperature minus the gas inlet
            // enthalpy.
            Q_wet = eps1row(Cr, Cmin, mG, NTU) * Cmin * (hFin - hG);
            hG_wet = hG + Q_wet / mG;
            expW = Math.Exp(-maW / mG);
            hs = (hG_wet - hG * expW) / (1 - expW);
            Ts_wet = pGAS.TofhsP(hs, Pgin);
            Xs_wet = pGAS.XofTPr(Ts_wet, Pgin, 1.0);
            // Wet only if the inlet humidity is above saturation at the wet surface temperature.
            if (Xgin > Xs_wet)
            {
                XG_wet = Xs_wet + (hG_wet - hs) / (hG - hs) * (Xgin - Xs_wet);
                dT = Math.Max(Math.Abs(dTfin), 0.1);
                dTdX = dT / (pGAS.XofTPr(Ts + 0.5 * dT, Pgin, 1.0) - pGAS.XofTPr(Ts - 0.5 * dT, Pgin, 1.0));
                Xlo = Xs - 0.5 * dTfin / dTdX;
                Xhi = Xs + 0.5 * dTfin / dTdX;
                // Clamped to 0..1. For example, Xlo = 0.006, Xhi = 0.008 and Xgin = 0.009 give
                // 1.5, which is clamped to 1.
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

            // Blends the dry and wet duties by the wetted fraction.
            typeNode.Q_ex = Q_dry * (1 - wetFrac) + Q_wet * wetFrac;
            hG_new = hG + typeNode.Q_ex / mG;
            // The outlet humidity is capped at saturation for the new enthalpy.
            Xgo = Math.Min(XG_dry * (1 - wetFrac) + XG_wet * wetFrac, pGAS.XofTPr(pGAS.TofhsP(hG_new, Pgin), Pgin, 1.0));
            Q_cond = 4200 * (Ts - pGAS.Tdp(Pgin, Xgin)) * mG * (Xgo - Xgin);
            Tgo = pGAS.TofhPX(hG_new + Q_cond / mG, Pgin, Xgo);
            Common.HXDATA.Q_ex = Common.HXDATA.Q_ex + typeNode.Q_ex;
            // Latent share: negative when water condenses out of the gas.
            typeNode.Q_lat = mG * pGAS.hfg() * (Xgo - Xgin);
            Common.HXDATA.Q_lat = Common.HXDATA.Q_lat + typeNode.Q_lat;
            Common.GAS.Y1[typeNode.i, typeNode.j, typeNode.k] = wetFrac;
            Common.GAS.T_new[typeNode.i, typeNode.j, typeNode.k] = Tgo;
            Common.GAS.X_new[typeNode.i, typeNode.j, typeNode.k] = Xgo;

            // Fluid energy balance per unit mass. For example, Q_ex = 100 and mF = 0.05 lower the
            // enthalpy by 2000.
            hFo = hF - typeNode.Q_ex / mF;
            // Converts the outlet enthalpy at Pfo into the outlet temperature and q.
            TpMethod.TPPSsetTout(typeNode.Q_ex, Tfin, hFo, Pfo, out Tfo, out qout, out status);
            Common.FLD.h_new[typeNode.i, typeNode.j, typeNode.ko] = hFo;
            Common.FLD.T_new[typeNode.i, typeNode.j, typeNode.ko] = Tfo;
            Common.FLD.q_new[typeNode.i, typeNode.j, typeNode.ko] = qout;
            // Half-and-half relaxation toward the mean fluid temperature minus the inner-film
            // drop.
            Common.FLD.T_wall[typeNode.i, typeNode.j, typeNode.ki] = 0.5 * Common.FLD.T_wall[typeNode.i, typeNode.j, typeNode.ki] + 0.5 * (0.5 * (Tfin + Tfo) - typeNode.Q_ex / KAi);
            // Passes h, T, q and the flow magnitude to the next tube's inlet, keeping the sign
            // already stored there.
            if (typeNode.isTubeOutlet && typeNode.next_i > 0)
            {
                Common.FLD.h_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = hFo;
                Common.FLD.T_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = Tfo;
                Common.FLD.q_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = qout;
                Common.FLD.m_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = Math.Abs(mF) * Math.Sign(Common.FLD.m_new[typeNode.next_i, typeNode.next_j, typeNode.next_k]);
            }

            #endregion Node outlet state

            #region Straight tube pressure-drop

            fFLD = fFLDFun();
            Lstraight = Common.HXDATA.W / Common.HXDATA.NW;
            zeta = 0.0;
            // A bend's length is the distance to the next node in the loop, and its coefficient
            // depends on how it compares with 1.1 times the diagonal pitch.
            if (typeNode.isTubeOutlet && !typeNode.isFinalTube)
            {
                Lbend = Math.Pow(Math.Pow(typeNode.x - Common.LOOPS.Element[nLoop].Node[typeNode.seq + 1].x, 2) + Math.Pow(typeNode.y - Common.LOOPS.Element[nLoop].Node[typeNode.seq + 1].y, 2), 0.5);
                Lstraight += Lbend;
                Lpitch = Math.Pow(Common.HXDATA.XL * Common.HXDATA.XL + 0.25 * (Common.HXDATA.XH * Common.HXDATA.XH), 0.5);
                if (Lbend < 1.1 * Lpitch)
                    zeta = 0.1818 * Math.Pow(Common.HXDATA.di, -0.24);
                else
                    zeta = 0.3636 * Math.Pow(Common.HXDATA.di, -0.24);
            }
            pdyn = 0.001 * GmaxF * GmaxF / pFLD.rhoL(Tfin, Pfin, 0.0);
            // Here fFLD is multiplied by length only, so it acts as a pressure drop per unit
            // length.
            typeNode.DP_straight = fFLD * Lstraight;
            typeNode.DP_curves = pdyn / 2 * zeta * 0.0;
            typeNode.DP_FLD = typeNode.DP_straight + typeNode.DP_curves;
            // The outlet pressure falls by the straight-tube drop. The next tube's inlet gets Pfin
            // minus the full node drop.
            Common.FLD.P_new[typeNode.i, typeNode.j, typeNode.ko] = Pfin - typeNode.DP_straight;
            if (typeNode.isTubeOutlet && typeNode.next_i > 0)
            {
                Common.FLD.P_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = Pfin - typeNode.DP_FLD;
            }
            // The loop totals are only ever added to in this method.
            Common.LOOPS.Element[nLoop].DP_FLD = Common.LOOPS.Element[nLoop].DP_FLD + typeNode.DP_FLD;
            Common.LOOPS.Element[nLoop].DP_straight = Common.LOOPS.Element[nLoop].DP_straight + typeNode.DP_straight;
            Common.LOOPS.Element[nLoop].DP_curves = Common.LOOPS.Element[nLoop].DP_curves + typeNode.DP_curves;

            #endregion Straight tube pressure-drop
        }
    }
}
