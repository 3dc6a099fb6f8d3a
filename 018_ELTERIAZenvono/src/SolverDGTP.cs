using System;

namespace ELTERIA.Zenvono
{
  /// <summary>
  /// Dry-gas node solved through the TpMethod TPPS routines. Fluid properties are evaluated at
  /// quality 0, and outlet temperature and q come from outlet enthalpy and pressure.
  /// </summary>
  internal class SolverDGTP
  {
    // Node update (Procedure DGTP_NODE_Update)
    // see section [RW-Tubeoil RU]: 3067-3170 / [RW-Tubeoil EN]: 2946-3063
    internal static void DGTP_NODE_Update(TYPE_NODE typeNode, int nLoop)
    {
      double Tg, Pg, Gg, tj, hj, hj1, mj, tj1, Pj, Pj1, qj, qj1;
      double ti, Rg, Pr, nj, dgj1, Kj, Ph, Phi1, Psi, dg, dm, Rho, Psi1, M, x;
      double muj1, Cj, Cmin, ntu;
      int ier;

      //
      // DRY GAS
      //
      Tg = 0.5 * (Common.GAS.T_old[typeNode.i, typeNode.j - 1, typeNode.k] + Common.GAS.T_old[typeNode.i2, typeNode.j2 - 1, typeNode.k]);
      Pg = Common.GAS.P_old[typeNode.i, typeNode.j, typeNode.k];
      Gg = Common.GAS.m_old[typeNode.i, typeNode.j, typeNode.k];
      tj = Common.FLD.T_new[typeNode.i, typeNode.j, typeNode.ki];

      //
      // Ось в данных исследуемого программиста выбрана таким образом, что при чтении
      // узлов от первого к последнему минус появится в узле kо за счет kVer = -1
      tj1 = 0;
      hj = Common.FLD.h_new[typeNode.i, typeNode.j, typeNode.ki];
      Pj = Common.FLD.P_new[typeNode.i, typeNode.j, typeNode.ki];
      Pj1 = Common.FLD.P_new[typeNode.i, typeNode.j, typeNode.ko];
      qj = Common.FLD.q_new[typeNode.i, typeNode.j, typeNode.ki];
      mj = Common.FLD.m_new[typeNode.i, typeNode.j, typeNode.ki] * typeNode.kVer;
      ti = Common.FLD.T_wall[typeNode.i, typeNode.j, typeNode.ki];
      //
      // Use tube dimensions without deviations because they are unknown for gas tubing
      // hGAS in FLD (tube fin) for wet=0
      // Re number for GAS flow to apply with der. Colburn relation in GASprop
      //
      Common.XGAS.Re = (Common.HXDATA.Gmax * Common.HXDATA.dc) / Common.pGAS.muG(Tg, Pg, 0);
      Rg = Common.jColbFun.Invoke() * Common.pGAS.CpG(Tg, Pg, 0) * Common.HXDATA.Gmax / Math.Pow(Common.pGAS.PrG(Tg, Pg, 0), 2.0 / 3);
      if ((typeNode.i == 1 && typeNode.j == 1 && typeNode.k == 1))
      {
        Common.HXDATA.hGAS_dry = Rg;
        Common.HXDATA.hGAS_wet = 0;
      }
      Pr = Common.etacf(Math.Pow(2 * Rg / Common.HXDATA.lam_p / Common.HXDATA.t, 0.5), Common.HXDATA.dc / 2, Common.HXDATA.re);
      Ph = 1 - Common.HXDATA.Ap / Common.HXDATA.A0 * (1 - Pr);
      nj = Common.HXDATA.A0 / (Common.HXDATA.NH * Common.HXDATA.NL * Common.HXDATA.NW);
      Psi1 = Ph * Rg * nj;
      //
      // Psi1 = In/Outside Surface Area Ratio * Pr * hGass * Surface Area [W/K] - GAS side heat transfer
      // Interpipe surface area per one pipe in the tube bundle layer HxE is not known. Use average value
      // nj = Ln *  Wn * Hn / (Nl * Nh * Nw)
      // Ln, Wn, Hn - Heat exchanger dimensions [M] from File #4
      //
      Phi1 = (Common.HXDATA.NW * Math.Log(Common.HXDATA.d0 / (Common.HXDATA.d0 - 2 * Common.HXDATA.s)) / (6.283234 * Common.HXDATA.lam_t * Common.HXDATA.W) + Common.HXDATA.NW * Math.Log(Common.HXDATA.dc / Common.HXDATA.d0) / (6.283234 * Common.HXDATA.lam_p * Common.HXDATA.W));
      Psi = 0.78540425 * Common.HXDATA.di * Common.HXDATA.di;
      dm = mj / Psi;

      //
      // SET CIRFULATION RATE
      //
      Common.XFLD.rhoL = Common.pFLD.rhoL(tj, Pj, 0);
      Common.XFLD.rhoG = Common.pFLD.rhoG(tj, Pj, 0);
      Common.XFLD.muL = Common.pFLD.muL(tj, Pj, 0);
      Common.XFLD.muG = Common.pFLD.muG(tj, Pj, 0);
      Common.XFLD.q = qj;
      Common.XFLD.sigma = Common.pFLD.sigma(tj, 0);
      Common.XFLD.G = dm;
      Common.XFLD.q = qj;
      Common.XFLD.hLG = Common.pFLD.hG(tj, Pj, 0) - Common.pFLD.hL(tj, Pj, 0);
      Common.XFLD.CpL = Common.pFLD.CpL(tj, Pj, 0);
      Common.XFLD.lamL = Common.pFLD.lamL(tj, Pj, 0);
      Common.XFLD.CpG = Common.pFLD.CpG(tj, Pj, 0);
      Common.XFLD.lamG = Common.pFLD.lamG(tj, Pj, 0);
      Common.XFLD.Pred = Pj / Common.pFLD.Pcr(0);
      Common.XFLD.Qex = typeNode.Q_ex;
      // The sign here is wall minus fluid, the reverse of SolverDGBM. tj1 is not known yet, so the
      // inlet temperature tj stands for the fluid.
      Common.XFLD.DTwall = ti - tj;
      muj1 = Common.hFLDFun.Invoke();
      // Only node (1,4,5) writes FLDv and hFLD, using gas density.
      if ((typeNode.i == 1 && typeNode.j == 4 && typeNode.k == 5))
      {
        Common.HXDATA.FLDv = dm / Common.pFLD.rhoG(tj, Pj, 0);
        Common.HXDATA.hFLD = muj1;
      }

      // Adds the ice layer resistance in series. Below, ti becomes h*A in W/K.
      muj1 = 1 / (1 / muj1 + Common.HXDATA.ice_t / Common.HXDATA.ice_lam);
      Ph = Common.HXDATA.W / Common.HXDATA.NW * Common.Pi * Common.HXDATA.di;
      ti = muj1 * Ph;
      //
      // THERMAL RESISTANCE
      // Psi1 * [ 1/t_fin * ln(d/(d - 2*s)) * 1/2*pi*W/Ns ]+ Rfo * 1/(Ln*Ln * mt) +
      // + Rfi * pi * W/Ns * 1 / (pi*d*W/Ns) + Ice * 1 / Ice_lam * 1 / (pi*di*W/Ns)
      //
      Kj = 1 / (1 / Psi1 + Common.HXDATA.Rfo / nj + Phi1 + Common.HXDATA.Rfi / Ph + 1 / ti) * (1 + Common.HXDATA.A_corr);
      dg = Gg * Common.pGAS.CpG(Tg, Pg, 0);
      // The sign of x follows whether the gas heats or cools the fluid.
      if (Tg > tj) { x = 0.1; } else { x = -0.1; }
      nj = mj * TpMethod.TPPS_CpLG(tj, Pj, qj, x);
      Cmin = Math.Min(dg, nj);
      Phi1 = Math.Max(dg, nj);
      Psi = Cmin / Phi1;
      ntu = Kj / Cmin;
      Psi1 = Common.eps1row(Psi, Cmin, dg, ntu);
      // Q_ex is positive when the fluid is hotter than the gas. The gas outlet temperature then
      // rises by Q_ex/dg.
      typeNode.Q_ex = Psi1 * Cmin * (tj - Tg);
      Common.HXDATA.Q_ex = Common.HXDATA.Q_ex + typeNode.Q_ex;
      // Outlet enthalpy comes from the signed flow. mj = 0 divides by zero.
      hj1 = hj - typeNode.Q_ex / mj;
      tj1 = tj;
      dgj1 = Tg + typeNode.Q_ex / dg;
      qj1 = qj;
      // The preset tj1 and qj1 are replaced by the out values.
      TpMethod.TPPSsetTout(typeNode.Q_ex, tj, hj1, Pj1, out tj1, out qj1, out ier);

      //
      // DATA__NEXT_NODE
      //
      Common.FLD.h_new[typeNode.i, typeNode.j, typeNode.ko] = hj1;
      Common.FLD.T_new[typeNode.i, typeNode.j, typeNode.ko] = tj1;
      Common.FLD.q_new[typeNode.i, typeNode.j, typeNode.ko] = qj1;
      Common.GAS.T_new[typeNode.i, typeNode.j, typeNode.k] = dgj1;
      // Wall temperature is the mean fluid temperature minus Q_ex / (h*A).
      Common.FLD.T_wall[typeNode.i, typeNode.j, typeNode.ki] = 0.5 * (tj + tj1) - typeNode.Q_ex / ti;
      //
      // Entrance data for the first node of the next Tube Element
      //
      if (typeNode.isTubeOutlet && typeNode.next_i > 0)
      {
        Common.FLD.h_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = hj1;
        Common.FLD.T_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = tj1;
        Common.FLD.q_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = qj1;
        // The magnitude comes from this node and the sign from the next node's stored flow. Zero
        // stays zero.
        Common.FLD.m_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = Math.Abs(mj) * Math.Sign(Common.FLD.m_new[typeNode.next_i, typeNode.next_j, typeNode.next_k]);
      }

      //
      // DP_FLD_Updating
      //
      Psi = Common.fFLDFun.Invoke();
      Ph = Common.HXDATA.W / Common.HXDATA.NW;
      Kj = 0;
      if (typeNode.isTubeOutlet && !typeNode.isFinalTube)
      {
        // Distance to the next node lengthens the flow path for the bend.
        x = Math.Pow(Math.Pow(typeNode.x - Common.LOOPS.Element[nLoop].Node[typeNode.seq + 1].x, 2) + Math.Pow(typeNode.y - Common.LOOPS.Element[nLoop].Node[typeNode.seq + 1].y, 2), 0.5);
        Ph = Ph + x;
        M = Math.Pow(Common.HXDATA.XL * Common.HXDATA.XL + 0.25 * Common.HXDATA.XH * Common.HXDATA.XH, 0.5);
        // A step shorter than 1.1 times the diagonal pitch M uses the lower bend coefficient.
        if (x < 1.1 * M)
        {
          Kj = 0.1818 * Math.Pow(Common.HXDATA.di, -0.24);
        }
        else
        {
          Kj = 0.3636 * Math.Pow(Common.HXDATA.di, -0.24);
        }
      }


      Rho = Common.pFLD.rhoL(tj, Pj, 0);

      Cj = 0.001 * dm * dm / Rho;
      // Straight loss is the friction delegate value times the length.
      typeNode.DP_straight = Psi * Ph;
      typeNode.DP_curves = Cj / 2 * Kj * 0;
      typeNode.DP_FLD = typeNode.DP_straight + typeNode.DP_curves;
      // The next node in this tube gets only the straight loss. The next tube's inlet gets the
      // total.
      Common.FLD.P_new[typeNode.i, typeNode.j, typeNode.ko] = Pj - typeNode.DP_straight;
      if (typeNode.isTubeOutlet && typeNode.next_i > 0)
      {
        Common.FLD.P_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = Pj - typeNode.DP_FLD;
      }
      // Loop totals are accumulated, so repeating a call for the same node adds its losses again.
      Common.LOOPS.Element[nLoop].DP_FLD = Common.LOOPS.Element[nLoop].DP_FLD + typeNode.DP_FLD;
      Common.LOOPS.Element[nLoop].DP_straight = Common.LOOPS.Element[nLoop].DP_straight + typeNode.DP_straight;
      Common.LOOPS.Element[nLoop].DP_curves = Common.LOOPS.Element[nLoop].DP_curves + typeNode.DP_curves;
    }
  }
}
