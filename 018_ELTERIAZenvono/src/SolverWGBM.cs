/*
 * Advances one node of a finned-tube coil in which humid gas flows across tubes carrying a
 * two-phase binary mixture, using the previous gas state and the current fluid inlet state.
 * Gas-side exchange is solved twice by effectiveness–NTU, once dry on temperature and once wet on
 * enthalpy, and the two heat rates are blended by a wet fraction derived from the surface
 * saturation humidity. Results go to the node (Q_ex, Q_lat, pressure drops), to the GAS and FLD
 * arrays at the outlet index ko, to the next node when this one ends a tube, and into running
 * totals in HXDATA and the loop element.
 */
using System;
using static System.Math;
using static ELTERIA.Zenvono.Common;
using static ELTERIA.Zenvono.TpMethod;

namespace ELTERIA.Zenvono
{
    class SolverWGBM
    {
        /// <summary>
        /// The delegates jColbFun, jColbFunWet, hFLDFun and fFLDFun must be assigned before this
        /// runs. nLoop picks the loop element whose pressure-drop totals grow and whose next node
        /// gives the return length; typeNode is both read and written.
        /// </summary>
        internal static void WGBM_NODE_Update(TYPE_NODE typeNode, int nLoop)
        {
            double
                T__in_i, X__in_i, P__in_i, h_in_i, m__in_i,
                T__out, X__out, P__out, h_Flow,
                T__wall, hGAS, hTP, hFLD, hTUBE, ys, yp, NTU_i,
                Acc_Tot, Com_Tot, A_flow, Gmax,
                x, z, Qfl, Qmx, Qf, Qg, Qgt, Qgx, eps1, Sgn,
                Q_exBM, Q_exBMy, xBP, X__mix, KA_dry, KA_wet;
            double
                tb, xb, Pb, DeltaT;
            int Tout_Status = 0;
            // Gas reaching this node comes from row j-1, averaged over the node's own column and
            // its partner (i2, j2), so tb and xb are the mean inlet temperature and humidity;
            // pressure is read at the node itself.
            tb = 0.5 * (GAS.T_old[typeNode.i, typeNode.j - 1, typeNode.k] 
                + GAS.T_old[typeNode.i2, typeNode.j2 - 1, typeNode.k]);
            xb = 0.5 * (GAS.X_old[typeNode.i, typeNode.j - 1, typeNode.k] 
                + GAS.X_old[typeNode.i2, typeNode.j2 - 1, typeNode.k]);
            Pb = GAS.P_old[typeNode.i, typeNode.j, typeNode.k];
            hGAS = pGAS.hG(tb, Pb, xb);
            m__in_i = GAS.m_old[typeNode.i, typeNode.j, typeNode.k];
            T__in_i = FLD.T_new[typeNode.i, typeNode.j, typeNode.ki];
            T__out = T__in_i;
            X__in_i = FLD.X_new[typeNode.i, typeNode.j, typeNode.ki];
            h_in_i = FLD.h_new[typeNode.i, typeNode.j, typeNode.ki];
            P__in_i = FLD.P_new[typeNode.i, typeNode.j, typeNode.ki];
            P__out = FLD.P_new[typeNode.i, typeNode.j, typeNode.ko];

            Qfl = FLD.q_new[typeNode.i, typeNode.j, typeNode.ki];

            // kVer multiplies the stored fluid mass flow, so Qmx and every capacity rate derived
            // from it follow its sign and scale.
            Qmx = FLD.m_new[typeNode.i, typeNode.j, typeNode.ki] * typeNode.kVer;

            // hTP is the gas enthalpy at the fluid inlet temperature with the humidity XofTPr
            // gives there for third argument 1; hTP - hGAS drives the wet calculation below.
            hTP = pGAS.hG(T__in_i, Pb, pGAS.XofTPr(T__in_i, Pb, 1));
            T__wall = FLD.T_wall[typeNode.i, typeNode.j, typeNode.ki];

            //Определение коэф-та теплоотдачи со стороны газа hG
            HXDATA.Gmax = HXDATA.m_gas_i * (1.0 + xb) / HXDATA.Amin;
            XGAS.Re = HXDATA.Gmax * HXDATA.dc / pGAS.muG(tb, Pb, xb);
            double Ti = GAS.T_old[typeNode.i, typeNode.j, typeNode.k],
                Ti1 = GAS.T_old[typeNode.i2, typeNode.j2, typeNode.k];
            XGAS.Cp = pGAS.CpG(tb, Pb, xb) / (1.0 + xb);

            // Определение коэффициента внешнего теплообмена для сухого и влажного газа по корреляции Коулберна. 
            double hGASd = jColbFun.Invoke() * XGAS.Cp * HXDATA.Gmax / Pow(pGAS.PrG(tb, Pb, xb), 0.66666666666666663);
            double hGASw = jColbFunWet.Invoke() * XGAS.Cp * HXDATA.Gmax / Pow(pGAS.PrG(tb, Pb, xb), 0.66666666666666663);
            // Only node (1,1,1) records its coefficients in HXDATA, and it does so before the ice
            // resistance is added.
            if (typeNode.i == 1 & typeNode.j == 1 & typeNode.k == 1)
            {
                HXDATA.hGAS_dry = hGASd;
                HXDATA.hGAS_wet = hGASw;
            }
            // An ice layer adds ice_t / ice_lam in series; with ice_t zero the coefficient is
            // unchanged. Example: h = 50 and ice_t/ice_lam = 0.01 give 1/(0.02 + 0.01) ≈ 33.3.
            hGASd = 1.0 / (1 / hGASd + HXDATA.ice_t / HXDATA.ice_lam);
            hGASw = 1.0 / (1 / hGASw + HXDATA.ice_t / HXDATA.ice_lam);

            // Wall temperature is capped at 353.15 K before taking the slope of saturated
            // enthalpy; yd scales the fin parameter by that slope over Cp, so a wet fin sees a
            // steeper effective coefficient than ygs.
            double dhvsdT = pGAS.dhsdT(Min(T__wall, 353.15), Pb);
            double yd = Sqrt(2.0 * hGASw / (HXDATA.lam_p * HXDATA.t) * dhvsdT / XGAS.Cp);
            double ygs = Sqrt(2.0 * hGASd / (HXDATA.lam_p * HXDATA.t));

            //Hocevar
            double etacfd = etacf(yd, HXDATA.dc / 2, HXDATA.re);
            double etacfgs = etacf(ygs, HXDATA.dc / 2, HXDATA.re);
            // Overall surface efficiency is 1 - (Ap/A0)(1 - eta); e.g. Ap/A0 = 0.9 and fin
            // efficiency 0.8 give 0.82.
            double a_etacf_d = 1 - HXDATA.Ap / HXDATA.A0 * (1 - etacfd);
            double a_etacf_gs = 1 - HXDATA.Ap / HXDATA.A0 * (1 - etacfgs);

            // Outer area per node is A0 shared over NH·NL·NW nodes, and ys is the dry gas-side
            // conductance for that area.
            Acc_Tot = HXDATA.A0 / (HXDATA.NH * HXDATA.NL * HXDATA.NW);
            ys = a_etacf_gs * hGASd * Acc_Tot;

            // Conduction resistance of the tube wall (d0 - 2s to d0) plus the fin collar (d0 to
            // dc), each ln(ro/ri)/(2πkL) with per-node length L = W/NW.
            Com_Tot = HXDATA.NW * Log(HXDATA.d0 / (HXDATA.d0 - 2 * HXDATA.s)) / (2.0 * Common.Pi * HXDATA.lam_t * HXDATA.W) 
                + HXDATA.NW * Log(HXDATA.dc / HXDATA.d0) / (2.0 * Common.Pi * HXDATA.lam_p * HXDATA.W);
            A_flow = Common.Pi / 4.0 * HXDATA.di * HXDATA.di; //flow cross section area
            Gmax = Qmx / A_flow;

            XFLD.rhoL = pFLD.rhoL(T__in_i, P__in_i, X__in_i);
            XFLD.rhoG = pFLD.rhoG(T__in_i, P__in_i, X__in_i);
            XFLD.muL = pFLD.muL(T__in_i, P__in_i, X__in_i);
            XFLD.muG = pFLD.muG(T__in_i, P__in_i, X__in_i);
            XFLD.q = Qfl;
            XFLD.sigma = pFLD.sigma(T__in_i, X__in_i);
            XFLD.G = Gmax;
            XFLD.q = Qfl;
            XFLD.hLG = pFLD.hG(T__in_i, P__in_i, X__in_i) - pFLD.hL(T__in_i, P__in_i, X__in_i);
            XFLD.CpL = pFLD.CpL(T__in_i, P__in_i, X__in_i);
            XFLD.lamL = pFLD.lamL(T__in_i, P__in_i, X__in_i);
            XFLD.CpG = pFLD.CpG(T__in_i, P__in_i, X__in_i);
            XFLD.lamG = pFLD.lamG(T__in_i, P__in_i, X__in_i);
            XFLD.Pred = P__in_i / pFLD.Pcr(X__in_i); //Reduced Presssure
            XFLD.Qex = typeNode.Q_ex;
            // T__out still equals T__in_i here, so this excess is the wall temperature minus the
            // inlet fluid temperature.
            XFLD.DTwall = T__wall - 0.5 * (T__in_i + T__out);

            hFLD = hFLDFun.Invoke();
            if (typeNode.i == 1 & typeNode.j == 1 & typeNode.k == 1)
            {
                HXDATA.FLDv = Gmax / (pFLD.rhoL(T__in_i, P__in_i, 0));
                HXDATA.hFLD = hFLD;
            }
            //---ЛЕД
            hFLD = 1.0 / (1 / hFLD + HXDATA.ice_t / HXDATA.ice_lam);
            //--
            double Acs_i = HXDATA.W / HXDATA.NW * Common.Pi * HXDATA.di;
            hTUBE = hFLD * Acs_i; //коэффициент внешнего теплообмена (внутренний для труб)
            // Dry overall conductance: gas film, outer fouling, wall, inner fouling and fluid film
            // in series, then scaled by (1 + A_corr).
            KA_dry = 1.0 / (1 / ys + HXDATA.Rfo / Acc_Tot + Com_Tot + HXDATA.Rfi / Acs_i + 1 / hTUBE) * (1 + HXDATA.A_corr);
            // Sgn is +0.1 when the inlet gas is hotter than the fluid and -0.1 otherwise, and is
            // passed to TPPS_CpLG for the fluid capacity.
            if (tb > T__in_i)
                Sgn = 0.1;
            else
                Sgn = -0.1;
            Qf = Qmx * TPPS_CpLG(T__in_i, P__in_i, Qfl, Sgn);
            Qg = m__in_i * (1.0 + xb) * XGAS.Cp;
            // Qgt and Qgx are the smaller and larger capacity rates; eps1 is their ratio and NTU_i
            // is based on the smaller.
            Qgt = Min(Qg, Qf);
            Qgx = Max(Qg, Qf);
            eps1 = Qgt / Qgx;
            NTU_i = KA_dry / Qgt;
            // Q_exBM is positive when the fluid is hotter than the gas, meaning heat flows into
            // the gas, and the gas outlet enthalpy rises by Q_exBM / m.
            Q_exBM = eps1row(eps1, Qgt, Qg, NTU_i) * Qgt * (T__in_i - tb);
            h_Flow = hGAS + Q_exBM / m__in_i;
            double T__outBM = pGAS.TofhPX(h_Flow, Pb, xb);
            // With an exponential approach T_out = Ts + (tb - Ts)·e, e = exp(-ys/Qg), this solves
            // for the surface temperature Ts = (T_out - tb·e)/(1 - e).
            double exGAmax = Exp(-ys / Qg);
            double Texmax = (T__outBM - tb * exGAmax) / (1 - exGAmax);
            double X__outBM = pGAS.XofTPr(Texmax, Pb, 1);
            xBP = xb;
            
            double Nux = ycf(ygs, HXDATA.dc / 2, HXDATA.re);
            // This spread widens the humidity band built around X__outBM further down.
            double DeltaT__outBM = 2 * (Nux - 1) * (Texmax - tb) / (Nux + 1);

            //ПЕРЕСЧЕТ по Хокевару
            yp = a_etacf_d * hGASw * Acc_Tot / XGAS.Cp;
            
            dhvsdT = pGAS.dhsdT(Min(T__wall, 353.15), Pb);

            KA_wet = 1.0 / (1 / yp + dhvsdT * (HXDATA.Rfo / Acc_Tot + Com_Tot + HXDATA.Rfi / Acs_i + 1 / hTUBE)) * (1 + HXDATA.A_corr);
            if (typeNode.i == 1 & typeNode.j == 1 & typeNode.k == 1)
                HXDATA.KA = KA_wet;

            // The fluid capacity is put in enthalpy units as Qf / dhvsdT and compared with the gas
            // mass flow.
            Qgt = Min(m__in_i, Qf / dhvsdT);
            Qgx = Max(m__in_i, Qf / dhvsdT);
            eps1 = Qgt / Qgx;
            NTU_i = KA_wet / Qgt;
            Q_exBMy = eps1row(eps1, Qgt, m__in_i, NTU_i) * Qgt * (hTP - hGAS);
            double h__out_w = hGAS + Q_exBMy / m__in_i; //Энтальпия смеси
            double exGAw = Exp(-yp / m__in_i);
            // Same exponential inversion as the dry pass, giving the surface enthalpy, then its
            // temperature and humidity.
            double h__s = (h__out_w - hGAS * exGAw) / (1 - exGAw);
            double T__s = pGAS.TofhsP(h__s, Pb);
            double X__s = pGAS.XofTPr(T__s, Pb, 1);
            // Condensation is possible only when the inlet humidity exceeds the surface humidity
            // X__s; otherwise the wet heat rate and wet fraction are zeroed.
            if (xb > X__s)
            {
                // X__mix interpolates linearly between X__s and xb by where the outlet enthalpy
                // lies between h__s and hGAS; halfway in enthalpy gives halfway in humidity.
                X__mix = X__s + (h__out_w - h__s) / (hGAS - h__s) * (xb - X__s);
                // A central difference over at least 0.1 K turns the temperature spread into a
                // humidity band [X__out_, X__out_x] around X__outBM.
                double dT_step = Max(Abs(DeltaT__outBM), 0.1);
                double dTdX = dT_step / (pGAS.XofTPr(Texmax + 0.5 * dT_step, Pb, 1) - pGAS.XofTPr(Texmax - 0.5 * dT_step, Pb, 1));
                double X__out_ = X__outBM - 0.5 * DeltaT__outBM / dTdX;
                double X__out_x = X__outBM + 0.5 * DeltaT__outBM / dTdX;
                // The wet fraction is where xb sits in that band, clamped to 0..1 with the width
                // floored at 1e-5. Example: band 0.008..0.012 and xb = 0.010 give 0.5.
                X__out = Min(1, Max(0, Min(1, (xb - X__out_) / Max(Abs(X__out_x - X__out_), 1e-5))));
            }
            else {
                X__mix = xb;
                Q_exBMy = 0;
                X__out = 0;
            }
            // Heat rate is the dry result weighted by 1 - X__out plus the wet result weighted by
            // X__out.
            typeNode.Q_ex = Q_exBM * (1 - X__out) + Q_exBMy * X__out;
            z = hGAS + typeNode.Q_ex / m__in_i;
            // Outlet humidity blends dry and wet humidities the same way, but never exceeds the
            // humidity XofTPr gives at the temperature of enthalpy z.
            double X__gas = Min(xBP * (1 - X__out) + X__mix * X__out, pGAS.XofTPr(pGAS.TofhsP(z, Pb), Pb, 1));
            // DeltaT is zero when humidity is unchanged; it is added as enthalpy per unit gas flow
            // before converting to the outlet gas temperature.
            DeltaT = 4.2 * 1000.0 * (Texmax - pGAS.Tdp(Pb, xb)) * m__in_i * (X__gas - xb);
            double T__gas = pGAS.TofhPX(z + DeltaT / m__in_i, Pb, X__gas);

            HXDATA.Q_ex = HXDATA.Q_ex + typeNode.Q_ex;
            // Latent heat follows the humidity change, so it is negative when moisture leaves the
            // gas.
            typeNode.Q_lat = m__in_i * pGAS.hfg() * (X__gas - xb);

            HXDATA.Q_lat =  HXDATA.Q_lat + typeNode.Q_lat;
            T__out = T__in_i - typeNode.Q_ex / Qf;
            GAS.Y1[typeNode.i, typeNode.j, typeNode.k] = X__out;
            GAS.T_new[typeNode.i, typeNode.j, typeNode.k] = T__gas;
            GAS.X_new[typeNode.i, typeNode.j, typeNode.k] = X__gas;
            // The fluid loses what the gas gains, per unit of Qmx; TPPSsetTout then returns outlet
            // temperature, quality and status for that enthalpy at the outlet pressure.
            h_Flow = h_in_i - typeNode.Q_ex / Qmx;
            T__out = T__in_i;
            x = Qfl;
            TPPSsetTout(typeNode.Q_ex, T__in_i, h_Flow, P__out, out T__out, out x, out Tout_Status);

            FLD.h_new[typeNode.i, typeNode.j, typeNode.ko] = h_Flow;
            FLD.T_new[typeNode.i, typeNode.j, typeNode.ko] = T__out;
            FLD.q_new[typeNode.i, typeNode.j, typeNode.ko] = x;

            // Wall temperature moves halfway toward the mean fluid temperature offset by
            // Q_ex/hTUBE. Example: old 280, mean 275, Q_ex/hTUBE = -2 give 278.5.
            FLD.T_wall[typeNode.i, typeNode.j, typeNode.ki] = 0.5 * FLD.T_wall[typeNode.i, typeNode.j, typeNode.ki] 
                + 0.5 * (0.5 * (T__in_i + T__out) - typeNode.Q_ex / hTUBE);

            if (typeNode.isTubeOutlet == true)
            {
                // next_i > 0 marks an existing successor; it takes this outlet state, and its mass
                // flow takes this magnitude while keeping its own sign.
                if (typeNode.next_i > 0)
                {
                    FLD.h_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = h_Flow;
                    FLD.T_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = T__out;
                    FLD.q_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = x;
                    FLD.m_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = 
                        System.Math.Abs(Qmx) * System.Math.Sign(FLD.m_new[typeNode.next_i, typeNode.next_j, typeNode.next_k]);
                }
            }
            //Определение потерь давления со стороны жидкости Dp_FLD

            hFLD = fFLDFun.Invoke(); //hFLD - Коэффициент трения, Dp_FLD - потери давления
            // Pressure-drop length is the per-node tube length; a tube outlet that is not the last
            // adds the straight distance to the next node in the loop.
            double T_1 = HXDATA.W / HXDATA.NW;
            double Num = 0;
            if (typeNode.isTubeOutlet == true && typeNode.isFinalTube != true)
            {
                double LH;
                LH = Pow(Pow(typeNode.x - LOOPS.Element[nLoop].Node[typeNode.seq+1].x, 2) +
                    Pow(typeNode.y - LOOPS.Element[nLoop].Node[typeNode.seq+1].y, 2), 0.5);
                T_1 = T_1 + LH;
                double D1;
                D1 = Pow(HXDATA.XL * HXDATA.XL + 0.25 * HXDATA.XH * HXDATA.XH, 0.5);
                // Num depends on whether that distance is under 1.1 times the diagonal pitch D1 =
                // sqrt(XL² + XH²/4); both branches scale with di^-0.24.
                if (LH < 1.1 * D1)
                    Num = 0.1818 * Pow(HXDATA.di, -0.24);
                else
                    Num = 0.3636 * Pow(HXDATA.di, -0.24);
            }
            // This is 0.001·G²/ρL, twice the liquid dynamic pressure scaled by 0.001; it is halved
            // again below.
            double Aflow_i = 0.001 * Gmax * Gmax / pFLD.rhoL(T__in_i, P__in_i, 0);
            typeNode.DP_straight = hFLD * T_1;
            typeNode.DP_curves = Aflow_i / 2 * Num * 0.0;
            typeNode.DP_FLD = typeNode.DP_straight + typeNode.DP_curves;
            // The node's own outlet receives only the straight loss, while a successor node
            // receives the inlet pressure minus the full DP_FLD.
            FLD.P_new[typeNode.i, typeNode.j, typeNode.ko] = P__in_i - typeNode.DP_straight;
            if (typeNode.isTubeOutlet == true)
            {
                if (typeNode.next_i > 0)
                    FLD.P_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = P__in_i - typeNode.DP_FLD;
            }
            // Per-loop totals are accumulated, so they hold the sum over every node updated since
            // they were last set.
            LOOPS.Element[nLoop].DP_FLD = LOOPS.Element[nLoop].DP_FLD + typeNode.DP_FLD;
            LOOPS.Element[nLoop].DP_straight = LOOPS.Element[nLoop].DP_straight + typeNode.DP_straight;
            LOOPS.Element[nLoop].DP_curves = LOOPS.Element[nLoop].DP_curves + typeNode.DP_curves;
        }
    }
}
