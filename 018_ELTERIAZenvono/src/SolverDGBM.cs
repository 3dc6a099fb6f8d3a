using System;

namespace ELTERIA.Zenvono
{
  /// <summary>
  /// Node solvers for dry gas flowing across finned tubes. Each DGxx_NODE_Update computes one node:
  /// the gas-side and fluid-side conductances, the overall UA, the heat exchanged by the
  /// effectiveness-NTU method, the outlet states, and the fluid pressure loss. SolverDGBM is the
  /// variant that goes through TpMethod with fluid quality X.
  /// </summary>
  internal class SolverDGBM
  {
    //==============================================================================
    /// <summary> Обновление значений функции узла (Subroutine DGBM_NODE_Update) </summary>
    /// <param name="typeNode"> Тип узла </param>
    /// <param name="nLoop"> Номер петли </param>
    /// <remarks> [RW-Tubeoil RU] : 2835-2938 / [RW-Tubeoil EN] : 2704-2814 </remarks>
    internal static void DGBM_NODE_Update(TYPE_NODE typeNode, int nLoop)
    {
      double Tg, Pg, Gg, hj, hj1, mj, Tj, Tj1, Xj, Pj, Pj1, sj, sj1, qj, qj1, ti, Rg, Pr, hgj1;
      double ni, nj, Dhp, dm, ntu, Rw, Ph, Psi1, Psi, Rho, Dpj, M, x;
      int ier;

      //
      // DRY GAS
      //
      Tg = 0.5 * (Common.GAS.T_old[typeNode.i, typeNode.j - 1, typeNode.k] + Common.GAS.T_old[typeNode.i2, typeNode.j2 - 1, typeNode.k]);
      Pg = Common.GAS.P_old[typeNode.i, typeNode.j, typeNode.k];
      Gg = Common.GAS.m_old[typeNode.i, typeNode.j, typeNode.k];
      Tj = Common.FLD.T_new[typeNode.i, typeNode.j, typeNode.ki];

      //
      // Ось в данных исследуемого программиста выбрана таким образом, что при чтении
      // узлов от первого к последнему минус появится в узле ko за счет kVer = -1
      //
      Tj1 = Tj;
      hj = Common.FLD.h_new[typeNode.i, typeNode.j, typeNode.ki];
      Xj = Common.FLD.X_new[typeNode.i, typeNode.j, typeNode.ki];
      Dpj = 0.0;
      sj1 = 0.0;
      Pj = Common.FLD.P_new[typeNode.i, typeNode.j, typeNode.ki];
      Pj1 = Common.FLD.P_new[typeNode.i, typeNode.j, typeNode.ko];
      qj = Common.FLD.q_new[typeNode.i, typeNode.j, typeNode.ki];
      // kVer carries the sign, so mj is signed by the reading direction of the nodes. Everything
      // divided by mj below (dm, hj1) takes that sign.
      mj = Common.FLD.m_new[typeNode.i, typeNode.j, typeNode.ki] * typeNode.kVer;
      ti = Common.FLD.T_wall[typeNode.i, typeNode.j, typeNode.ki];
      //
      // Use tube dimensions without deviations because they are unknown for gas tubing
      // hGAS in FLD (tube fin) for WET=0
      // Re number for GAS flow to apply with der. Colburn relation in GASprop
      //
      Common.XGAS.Re = (Common.HXDATA.Gmax * Common.HXDATA.dc) / Common.pGAS.muG(Tg, Pg, 0);
      // XGAS.Re is assigned on the line before, so it is current when the Colburn delegate runs.
      // Rg = j * Cp * Gmax / Pr^(2/3) is the gas-side coefficient.
      Rg = Common.jColbFun.Invoke() * Common.pGAS.CpG(Tg, Pg, 0) * Common.HXDATA.Gmax / Math.Pow(Common.pGAS.PrG(Tg, Pg, 0), 2.0 / 3);
      // Only node (1,1,1) writes the report values in HXDATA. Every other node leaves them
      // unchanged.
      if (typeNode.i == 1 && typeNode.j == 1 && typeNode.k == 1)
      {
        Common.HXDATA.hGAS_dry = Rg;
        Common.HXDATA.hGAS_wet = 0;
      }
      // The fin parameter is m = sqrt(2h / (lam_p * t)). etacf turns it into fin efficiency using
      // the collar radius dc/2 and re.
      Pr = Common.etacf(Math.Pow(2 * Rg / Common.HXDATA.lam_p / Common.HXDATA.t, 0.5), Common.HXDATA.dc / 2, Common.HXDATA.re);
      // This is surface efficiency, 1 - Ap/A0 * (1 - eta_fin). For example, Ap/A0 = 0.8 and
      // eta_fin = 0.7 give 1 - 0.8 * 0.3 = 0.76.
      Dhp = 1 - Common.HXDATA.Ap / Common.HXDATA.A0 * (1 - Pr);
      // nj is the average outside area per tube segment, A0 split over NH*NL*NW. It is reused for
      // other quantities further down.
      nj = Common.HXDATA.A0 / (Common.HXDATA.NH * Common.HXDATA.NL * Common.HXDATA.NW);
      Psi1 = Dhp * Rg * nj;
      //
      // Psi1 = In/Outside Surface Area Ratio * Pr * hGass * Surface Area [W/K] - GAS side heat transfer
      // Interpipe surface area per one pipe in the tube bundle layer HxE is not known. Use average value
      // nj = Ln *  Wn * Hn / (Nl * Nh * Nw)
      // Ln, Wn, Hn - Heat exchanger dimensions [M] from File #4
      //
      Rw = (Common.HXDATA.NW * Math.Log(Common.HXDATA.d0 / (Common.HXDATA.d0 - 2 * Common.HXDATA.s)) / (6.283234 * Common.HXDATA.lam_t * Common.HXDATA.W) + Common.HXDATA.NW * Math.Log(Common.HXDATA.dc / Common.HXDATA.d0) / (6.283234 * Common.HXDATA.lam_p * Common.HXDATA.W));
      // 0.78540425 is taken as pi/4, so Psi is the bore cross-section and dm is the signed mass
      // flux.
      Psi = 0.78540425 * Common.HXDATA.di * Common.HXDATA.di;
      dm = mj / Psi;

      //
      // SET CIRFULATION RATE
      //
      Common.XFLD.rhoL = Common.pFLD.rhoL(Tj, Pj, Xj);
      Common.XFLD.rhoG = Common.pFLD.rhoG(Tj, Pj, Xj);
      Common.XFLD.muL = Common.pFLD.muL(Tj, Pj, Xj);
      Common.XFLD.muG = Common.pFLD.muG(Tj, Pj, Xj);
      Common.XFLD.q = qj;
      Common.XFLD.sigma = Common.pFLD.sigma(Tj, Xj);
      Common.XFLD.G = dm;
      Common.XFLD.q = qj;
      Common.XFLD.hLG = Common.pFLD.hG(Tj, Pj, Xj) - Common.pFLD.hL(Tj, Pj, Xj);
      Common.XFLD.CpL = Common.pFLD.CpL(Tj, Pj, Xj);
      Common.XFLD.lamL = Common.pFLD.lamL(Tj, Pj, Xj);
      Common.XFLD.CpG = Common.pFLD.CpG(Tj, Pj, Xj);
      Common.XFLD.lamG = Common.pFLD.lamG(Tj, Pj, Xj);
      Common.XFLD.Pred = Pj / Common.pFLD.Pcr(Xj);
      Common.XFLD.Qex = typeNode.Q_ex;
      // Tj1 still equals Tj here, so the mean fluid temperature in DTwall works out to Tj.
      Common.XFLD.DTwall = 0.5 * (Tj + Tj1) - ti;
      // All XFLD fields are filled in first, so they are current when the fluid heat transfer
      // delegate runs.
      hj1 = Common.hFLDFun.Invoke();
      if (typeNode.i == 1 && typeNode.j == 1 && typeNode.k == 1)
      {
        Common.HXDATA.FLDv = dm / Common.pFLD.rhoL(Tj, Pj, Xj);
        Common.HXDATA.hFLD = Rg;
      }
      // Adds the ice layer resistance ice_t/ice_lam in series with the film coefficient.
      hj1 = 1 / (1 / hj1 + Common.HXDATA.ice_t / Common.HXDATA.ice_lam);
      // Ph is the inner wetted area of one segment, pi*di*W/NW. From here on ti holds the
      // conductance h*A in W/K, not the wall temperature.
      Ph = Common.HXDATA.W / Common.HXDATA.NW * Common.Pi * Common.HXDATA.di;
      ti = hj1 * Ph;

      // THERMAL RESISTANCE
      // Psi1 * [ 1/t_fin * ln(d/(d - 2*s)) * 1/2*pi*W/Ns ]+ Rfo * 1/(Ln*Ln * mt) +
      // + Rfi * pi * W/Ns * 1 / (pi*d*W/Ns) + Ice * 1 / Ice_lam * 1 / (pi*di*W/Ns)
      //

      sj = 1 / (1 / Psi1 + Common.HXDATA.Rfo / nj + Rw + Common.HXDATA.Rfi / Ph + 1 / ti) * (1 + Common.HXDATA.A_corr);
      ni = Gg * Common.pGAS.CpG(Tg, Pg, 0);
      // The sign of x follows whether the gas is hotter than the fluid.
      if (Tg > Tj) { x = 0.5; } else { x = -0.5; }
      nj = mj * TpMethod.TPBM_CpLG(Tj, Pj, Xj, x);
      Psi = Math.Min(ni, nj);
      Ph = Math.Max(ni, nj);
      nj = Psi / Ph;
      // NTU = UA / Cmin. nj now holds the ratio Cmin/Cmax, which is in the range 0 to 1.
      ntu = sj / Psi;
      Psi1 = Common.eps1row(nj, Psi, ni, ntu);
      // Q_ex is positive when the fluid is hotter than the gas. For example, eps = 0.5, Cmin = 100
      // W/K, Tj = 80 and Tg = 20 give Q_ex = 3000 W.
      typeNode.Q_ex = Psi1 * Psi * (Tj - Tg);
      Common.HXDATA.Q_ex = Common.HXDATA.Q_ex + typeNode.Q_ex;
      // Outlet enthalpy comes from the energy balance on the signed flow. mj = 0 divides by zero.
      hj1 = hj - typeNode.Q_ex / mj;
      Tj1 = Tj;
      qj1 = qj;
      TpMethod.TPBMsetTout(typeNode.Q_ex, Tj, Xj, hj1, Pj1, out Tj1, out sj1, out Dpj, out qj1, out ier);



      //
      // REGULAR_NODE
      //
      hgj1 = Tg + typeNode.Q_ex / ni;

      //
      // DATA__NEXT_NODE
      //
      Common.FLD.h_new[typeNode.i, typeNode.j, typeNode.ko] = hj1;
      Common.FLD.T_new[typeNode.i, typeNode.j, typeNode.ko] = Tj1;
      Common.FLD.q_new[typeNode.i, typeNode.j, typeNode.ko] = qj1;
      Common.GAS.T_new[typeNode.i, typeNode.j, typeNode.k] = hgj1;
      // Wall temperature is the mean fluid temperature minus Q_ex / (h*A).
      Common.FLD.T_wall[typeNode.i, typeNode.j, typeNode.ki] = 0.5 * (Tj + Tj1) - typeNode.Q_ex / ti;
      //
      // Entrance data for the first node of the next Tube Element
      //
      if (typeNode.isTubeOutlet && typeNode.next_i > 0)
      {
        Common.FLD.h_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = hj1;
        Common.FLD.T_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = Tj1;
        Common.FLD.q_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = qj1;
        // The magnitude comes from this node, while the next node keeps its own stored sign. A
        // zero stored flow stays zero.
        Common.FLD.m_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = Math.Abs(mj) * Math.Sign(Common.FLD.m_new[typeNode.next_i, typeNode.next_j, typeNode.next_k]);
      }

      //
      // DP_FLD_Updating
      //
      Ph = Common.fFLDFun.Invoke();
      Psi1 = Common.HXDATA.W / Common.HXDATA.NW;
      Psi = 0.0;

      if (typeNode.isTubeOutlet && !typeNode.isFinalTube)
      {
        // Straight-line distance to the next node adds the bend length to the segment length W/NW.
        x = Math.Pow(Math.Pow(typeNode.x - Common.LOOPS.Element[nLoop].Node[typeNode.seq + 1].x, 2) + Math.Pow(typeNode.y - Common.LOOPS.Element[nLoop].Node[typeNode.seq + 1].y, 2), 0.5);
        Psi1 = Psi1 + x;
        // M is the diagonal tube pitch. A step shorter than 1.1*M uses the lower bend coefficient.
        M = Math.Pow(Common.HXDATA.XL * Common.HXDATA.XL + 0.25 * Common.HXDATA.XH * Common.HXDATA.XH, 0.5);
        if (x < 1.1 * M)
        {
          Psi = 0.1818 * Math.Pow(Common.HXDATA.di, -0.24);
        }
        else
        {
          Psi = 0.3636 * Math.Pow(Common.HXDATA.di, -0.24);
        }
      }
      Rho = Common.pFLD.rhoL(Tj, Pj, 0);
      // Dpj/2 is the dynamic head G^2/(2*rho), scaled by 0.001.
      Dpj = 0.001 * dm * dm / Rho;
      typeNode.DP_straight = Ph * Psi1;
      typeNode.DP_curves = Dpj / 2 * Psi * 0;
      typeNode.DP_FLD = typeNode.DP_straight + typeNode.DP_curves;
      // The next node inside this tube gets only the straight loss. The next tube's inlet, set
      // below, gets the total.
      Common.FLD.P_new[typeNode.i, typeNode.j, typeNode.ko] = Pj - typeNode.DP_straight;
      if (typeNode.isTubeOutlet && typeNode.next_i > 0)
      {
        Common.FLD.P_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = Pj - typeNode.DP_FLD;
      }
      // Loop totals are accumulated, so calling this twice for the same node adds its losses
      // twice.
      Common.LOOPS.Element[nLoop].DP_FLD = Common.LOOPS.Element[nLoop].DP_FLD + typeNode.DP_FLD;
      Common.LOOPS.Element[nLoop].DP_straight = Common.LOOPS.Element[nLoop].DP_straight + typeNode.DP_straight;
      Common.LOOPS.Element[nLoop].DP_curves = Common.LOOPS.Element[nLoop].DP_curves + typeNode.DP_curves;
    }

  }
}
