using System;

namespace ELTERIA.Zenvono
{
  /// <summary>
  /// Dry-gas node for single-phase liquid. The outlet temperature comes directly from Q_ex /
  /// (m*CpL), with no enthalpy or quality tracking.
  /// </summary>
  internal class SolverDGPS
  {
    /// <summary> Обновление значений функции узла (Subroutine DGPS_NODE_Update) </summary>
    /// <remarks> [RW-Marching] : 1986-2081 / [PVO] : 2314-2418 </remarks>
    internal static void DGPS_NODE_Update(TYPE_NODE typeNode, int nLoop)
    {
      double Tg, Pg, Gg, tj, tj1, ti, muj1, I, Rg, Pr, tgj1, Kj, Psi, Ph, Psi1, dm, Psi2, Fi, ntu;
      double ni, nj, Dpj, M, x, Rho, Pj, mj;

      //
      // DRY GAS
      //
      Tg = 0.5 * (Common.GAS.T_old[typeNode.i, typeNode.j - 1, typeNode.k] + Common.GAS.T_old[typeNode.i2, typeNode.j2 - 1, typeNode.k]);
      Pg = Common.GAS.P_old[typeNode.i, typeNode.j, typeNode.k];
      Gg = Common.GAS.m_old[typeNode.i, typeNode.j, typeNode.k];

      //
      // INITIAL DATA
      //
      tj = Common.FLD.T_new[typeNode.i, typeNode.j, typeNode.ki];
      // Ось в данных исследуемого программиста выбрана таким образом, что при чтении
      // узлов от первого к последнему минус появится в узле kо за счет kVer = -1
      Pj = Common.FLD.P_new[typeNode.i, typeNode.j, typeNode.ki];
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
      Psi = 1 - Common.HXDATA.Ap / Common.HXDATA.A0 * (1 - Pr);
      nj = Common.HXDATA.A0 / (Common.HXDATA.NH * Common.HXDATA.NL * Common.HXDATA.NW);
      I = Psi * Rg * nj;
      //
      // I = In/Outside Surface Area Ratio * Pr * hGass * Surface Area [W/K] - GAS side heat transfer
      // Interpipe surface area per one pipe in the tube bundle layer HxE is not known. Use average value
      // nj = Ln *  Wn * Hn / (Nl * Nh * Nw)
      // Ln, Wn, Hn - Heat exchanger dimensions [M] from File #4
      //
      Ph = (Common.HXDATA.NW * Math.Log(Common.HXDATA.d0 / (Common.HXDATA.d0 - 2 * Common.HXDATA.s)) / (6.283234 * Common.HXDATA.lam_t * Common.HXDATA.W) + Common.HXDATA.NW * Math.Log(Common.HXDATA.dc / Common.HXDATA.d0) / (6.283234 * Common.HXDATA.lam_p * Common.HXDATA.W));
      Psi1 = 0.78540425 * Common.HXDATA.di * Common.HXDATA.di;
      dm = mj / Psi1;
      
      //
      // FLD heat transfer
      //
      Common.XFLD.Re = dm * Common.HXDATA.di / Common.pFLD.muL(tj, Pj, 0);
      Common.XFLD.Pr = Common.pFLD.PrL(tj, Pj, 0);
      Common.XFLD.lam = Common.pFLD.lamL(tj, Pj, 0);
      muj1 = Common.pFLD.muL(tj, Pj, 0) / Common.pFLD.rhoL(tj, Pj, 0);
      // Grashof number |beta * g * dT * di^3 / nu^2|. It uses the wall temperature stored by the
      // previous pass, so the first pass depends on the initial T_wall.
      Common.XFLD.Gr = Math.Abs(Common.pFLD.betaL(tj, Pj, 0) * Common.g * (tj - ti) * Common.HXDATA.di * Common.HXDATA.di * Common.HXDATA.di / (muj1 * muj1));
      Common.XFLD.mu_b = Common.pFLD.muL(tj, Pj, 0);
      Common.XFLD.mu_w = Common.pFLD.muL(ti, Pj, 0);
      // The fluid delegate receives FLD.s at this node as XFLD.x.
      Common.XFLD.x = Common.FLD.s[typeNode.i, typeNode.j, typeNode.ki];
      muj1 = Common.hFLDFun.Invoke();
      if ((typeNode.i == 1 && typeNode.j == 1 && typeNode.k == 1))
      {
        Common.HXDATA.FLDv = dm / Common.pFLD.rhoL(tj, Pj, 0);
        Common.HXDATA.hFLD = Rg;
      }
      //
      muj1 = 1 / (1 / muj1 + Common.HXDATA.ice_t / Common.HXDATA.ice_lam);
      Fi = Common.HXDATA.W / Common.HXDATA.NW * Common.Pi * Common.HXDATA.di;
      ti = muj1 * Fi;
      //
      // THERMAL RESISTANCE
      // I * [ 1/t_fin * ln(d/(d - 2*s)) * 2*pi/Ns ]+ Rfo * 1/(Ln*Ln * mt) +
      // + Rfi * pi * W/Ns * 1 / (pi*d*W/Ns) + Ice * 1 / Ice_lam * 1 / (pi*di*W/Ns)
      //
      Kj = 1 / (1 / I + Common.HXDATA.Rfo / nj + Ph + Common.HXDATA.Rfi / Fi + 1 / ti) * (1 + Common.HXDATA.A_corr);
      ni = Gg * Common.pGAS.CpG(Tg, Pg, 0);
      nj = mj * Common.pFLD.CpL(tj, Pj, 0);
      Ph = Math.Min(ni, nj);
      Psi1 = Math.Max(ni, nj);
      // Psi2 is Cmin/Cmax and ntu is UA/Cmin.
      Psi2 = Ph / Psi1;
      ntu = Kj / Ph;
      Psi = Common.eps1row(Psi2, Ph, ni, ntu);
      typeNode.Q_ex = Psi * Ph * (tj - Tg);
      Common.HXDATA.Q_ex = Common.HXDATA.Q_ex + typeNode.Q_ex;

      // Outlet fluid temperature comes from the energy balance on signed mj*CpL. A zero flow gives
      // division by zero.
      tj1 = tj - typeNode.Q_ex / nj;

      tgj1 = Tg + typeNode.Q_ex / ni;

      //
      // Di_New
      //
      Common.FLD.T_new[typeNode.i, typeNode.j, typeNode.ko] = tj1;
      Common.GAS.T_new[typeNode.i, typeNode.j, typeNode.k] = tgj1;
      Common.FLD.T_wall[typeNode.i, typeNode.j, typeNode.ki] = 0.5 * (tj + tj1) - typeNode.Q_ex / ti;
      //
      // Entrance data for the first node of the next Tube Element
      //
      if (typeNode.isTubeOutlet && typeNode.next_i > 0)
      {
        Common.FLD.T_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = tj1;
        Common.FLD.m_new[typeNode.next_i, typeNode.next_j, typeNode.next_k] = Math.Abs(mj) * Math.Sign(Common.FLD.m_new[typeNode.next_i, typeNode.next_j, typeNode.next_k]);
      }

      // 
      // DP_FLD_Updating
      //
      nj = Common.fFLDFun.Invoke();
      // Here ti is reused as flow length and Kj as the local loss coefficient.
      ti = Common.HXDATA.W / Common.HXDATA.NW;
      Kj = 0;
      if (typeNode.isTubeOutlet && !typeNode.isFinalTube)
      {
        x = Math.Pow(Math.Pow(typeNode.x - Common.LOOPS.Element[nLoop].Node[typeNode.seq + 1].x, 2) + Math.Pow(typeNode.y - Common.LOOPS.Element[nLoop].Node[typeNode.seq + 1].y, 2), 0.5);
        ti = ti + x;
        M = Math.Pow(Common.HXDATA.XL * Common.HXDATA.XL + 0.25 * Common.HXDATA.XH * Common.HXDATA.XH, 0.5);
        if (x < 1.1 * M)
        {
          Kj = 0.1818 * Math.Pow(Common.HXDATA.di, -0.24);
        }
        else
        {
          Kj = 0.3636 * Math.Pow(Common.HXDATA.di, -0.24);
        }
      }
      else if (typeNode.isTubeOutlet && typeNode.isFinalTube || typeNode.isTubeInlet && typeNode.isFirstTube)
      {
        Kj = Common.HXDATA.zPipes;
      }
      Rho = Common.pFLD.rhoL(tj, Pj, 0);
      Dpj = 0.001 * dm * dm / Rho;
      // Darcy form, f * L/di * dynamic head. Unlike the other variants, this routine does not
      // write P_new.
      typeNode.DP_straight = Dpj / 2 * nj * ti / Common.HXDATA.di;
      typeNode.DP_curves = Dpj / 2 * Kj;
      typeNode.DP_FLD = typeNode.DP_straight + typeNode.DP_curves;
      Common.LOOPS.Element[nLoop].DP_FLD = Common.LOOPS.Element[nLoop].DP_FLD + typeNode.DP_FLD;
      Common.LOOPS.Element[nLoop].DP_straight = Common.LOOPS.Element[nLoop].DP_straight + typeNode.DP_straight;
      Common.LOOPS.Element[nLoop].DP_curves = Common.LOOPS.Element[nLoop].DP_curves + typeNode.DP_curves;
    }
    
  }
}
