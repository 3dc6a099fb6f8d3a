/*
 * Holds the shared static state of a two-stream heat exchanger model: a gas side on an [i, j, k]
 * grid and a fluid side that flows through node paths grouped in loops. It also provides the
 * routines that seed and iterate both sides. Each side has Clear, Initialize and Update variants
 * that differ by which 3-D arrays they carry: dry or wet gas; and fluid with T and P, with h and q
 * added, or with X added as well. Initialize lays down straight-line guesses from the HXDATA inlet
 * values, Q_ex and the pressure drops. Update stores the largest temperature change since the
 * previous pass in Err, copies T_new into T_old and refreshes the outlet values in HXDATA.
 * UpdateNode, pGAS, the DP delegates, LOOPS and HXDATA must all be set before any Update runs.
 */
using System;
using System.Linq;

namespace ELTERIA.Zenvono
{
    internal static class Common
    {

        internal const int MAX_MANYFOLDS = 20;// ‚?? MAX. ALLOWED NUMBER OF DISTINCT TYPES OF MANIFOLDS.
        internal const int MAX_LOOPS = 512;   // ‚?? MAX. ALLOWED NUMBER OF LOOPS 
        internal const int MAX_NODES = 10000; // ‚?? MAX. ALLOWED NUMBER OF NODES PER LOOP
        internal const int ROW_MULT = 1000;   // ‚?? USED TO ENSURE THAT ROW INDICES WILL BE +VE INTEGERS

        /// <summary>
        /// These are single shared instances created when the type loads. The Initialize and Update
        /// methods read and write them directly, so only one model can be in progress at a time.
        /// </summary>
        internal static TYPE_PAR_GAS XGAS = new TYPE_PAR_GAS();
        internal static TYPE_PAR_FLD XFLD = new TYPE_PAR_FLD();
        internal static TYPE_HXDATA HXDATA = new TYPE_HXDATA();
        internal static TYPE_GAS GAS = new TYPE_GAS();
        internal static TYPE_FLD FLD = new TYPE_FLD();
        internal static TYPE_LOOPS LOOPS = new TYPE_LOOPS();

        internal static int MAX_ITER;
        internal const double Pi = 3.141617;
        internal const double g = 9.81;
        internal const int nNodeCall = 0;
        /// <summary>
        /// DPGASFun and DPGASDRYFun are invoked by both gas Update methods without a null check, so
        /// they must be assigned before the first gas update.
        /// </summary>
        internal static Func<double> jColbFun, jColbFunWet, DPGASFun, DPGASDRYFun, hFLDFun, fFLDFun;
        internal static int nIter;
        internal static bool isFirstTube;
        internal static string SolverName;
        /// <summary>
        /// pGAS supplies rhoG to both gas updates and rofTPX to the wet-gas update, so it must be
        /// set before either one runs.
        /// </summary>
        internal static AGAS pGAS;
        internal static AFLUID pFLD;

        /// <summary>
        /// Invoked once per loop node by every fluid Update, with the node and its 1-based loop
        /// index. It must be assigned before those calls, or the first call throws.
        /// </summary>
        internal static Action<TYPE_NODE, int> UpdateNode;

        /// <summary>
        /// Fin efficiency from parameter m and radii r1 and r2, built from products of the besi and
        /// besk values at m·r1 and m·r2. When HXDATA.GAShfCorr is -1 it returns the closed-form
        /// etacf2 instead. The prefactor 2·r1/(m·(r2² − r1²)) needs r2 ≠ r1 and m ≠ 0, or it
        /// divides by zero.
        /// </summary>
        internal static double etacf(double m, double r1, double r2)
        {
            if (HXDATA.GAShfCorr == -1) { return etacf2(m, r1, r2); }

            return 2.0 * r1 / (m * (r2 * r2 - r1 * r1)) * (Math77.besk1(m * r1) * Math77.besi1(m * r2) - Math77.besi1(m * r1) * Math77.besk1(m * r2)) / (Math77.besk0(m * r1) * Math77.besi1(m * r2) + Math77.besi0(m * r1) * Math77.besk1(m * r2));
        }

        /// <summary>
        /// Approximates the same efficiency as tanh(x)/x with x = m·r1·H, where H = (r2/r1 − 1)·(1
        /// + 0.35·ln(r2/r1)). Example: r2/r1 = 2 gives H ≈ 1 × 1.243 = 1.243; with m·r1 = 1,
        /// tanh(1.243) ≈ 0.846, so the result is ≈ 0.681. When r2 == r1 or m == 0, x is 0 and 0/0
        /// yields NaN.
        /// </summary>
        internal static double etacf2(double m, double r1, double r2)
        {
            var H = (r2 / r1 - 1.0) * (1.0 + 0.35 * Math.Log(r2 / r1));
            return Math.Tanh(m * r1 * H) / (m * r1 * H);
        }

        /// <summary>
        /// Returns the x = m·r1·H argument that etacf2 passes to tanh, using the same H formula. If
        /// H is changed in one method and not the other, the two disagree.
        /// </summary>
        internal static double mH(double m, double r1, double r2)
        {
            var H = (r2 / r1 - 1.0) * (1.0 + 0.35 * Math.Log(r2 / r1));
            return m * r1 * H;
        }



        /// <summary>
        /// Uses the same denominator as etacf, but its numerator evaluates both besi/besk products
        /// at m·r2. When r1 equals r2 the numerator and denominator are the same expression, so the
        /// result is 1.
        /// </summary>
        internal static double ycf(double m, double r1, double r2)
        {
            return (Math77.besi0(m * r2) * Math77.besk1(m * r2) + Math77.besk0(m * r2) * Math77.besi1(m * r2)) / (Math77.besi0(m * r1) * Math77.besk1(m * r2) + Math77.besk0(m * r1) * Math77.besi1(m * r2));
        }



        /// <summary>
        /// Chooses between the two one-stream-mixed cross-flow effectiveness forms. The test is
        /// exact double equality, so the first form applies only when Cmin is the very value Cgas.
        /// The first form is (1/Cr)·(1 − exp(−Cr·(1 − exp(−NTU)))); otherwise the result is 1 −
        /// exp(−(1 − exp(−Cr·NTU))/Cr). Example with Cr = 0.5 and NTU = 1: the first gives (1 −
        /// exp(−0.316))/0.5 ≈ 0.542, the second 1 − exp(−0.787) ≈ 0.545. Cr = 0 gives NaN in both
        /// branches.
        /// </summary>
        internal static double eps1row(double Cr, double Cmin, double Cgas, double NTU)
        {
            if (Cmin == Cgas) { return (1.0 / Cr) * (1.0 - Math.Exp(-Cr * (1.0 - Math.Exp(-NTU)))); }
            return 1.0 - Math.Exp(-(1.0 - Math.Exp(-NTU * Cr)) / Cr);
        }

        /// <summary>
        /// Effectiveness from the approximation 1 − exp((NTU^0.22/Cr)·(exp(−Cr·NTU^0.78) − 1)).
        /// Example with Cr = 0.5 and NTU = 1: both powers of NTU are 1, exp(−0.5) − 1 ≈ −0.393,
        /// multiplying by 2 gives −0.787, so the result is ≈ 0.545. Cr = 0 divides by zero.
        /// </summary>
        internal static double epsNrow(double Cr, double Cmin, double Cgas, double NTU)
        {
            return 1.0 - Math.Exp(1.0 / Cr * Math.Pow(NTU, 0.22) * (Math.Exp(-Cr * Math.Pow(NTU, 0.78)) - 1.0));
        }


        internal static void WriteToLog(double[] arr, int n)
        {
        }

        internal static void WriteToLog2(double[] arr, int n)
        {
        }

        internal static void WriteToLog3(double[] arr)
        {
        }

        internal static void WriteToLog4(double val)
        {
        }

        /// <summary>
        /// Releases the six dry-gas arrays. DG_GAS_Initialize must run again before DG_GAS_Update,
        /// because the update would otherwise throw at T_new.GetLength.
        /// </summary>
        internal static void DG_GAS_Clear(TYPE_GAS typeGas)
        {
            typeGas.T_new = null;
            typeGas.T_old = null;
            typeGas.P_new = null;
            typeGas.P_old = null;
            typeGas.m_new = null;
            typeGas.m_old = null;
        }

        internal static void DG_GAS_Initialize(TYPE_GAS typeGas)
        {
            // Each dimension gets one extra slot. The loops use i and k from 1, but j from 0, so j
            // = 0 holds exactly T_gas_i and P_gas_i and j = NL holds the end of the profile. Index
            // 0 of i and k stays 0.
            typeGas.T_new = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeGas.T_old = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeGas.P_new = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeGas.P_old = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeGas.m_new = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeGas.m_old = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            // Fills every used cell with a straight line along j: temperature rises by Q_ex/mC
            // over NL steps, and pressure falls by DP_gas. Example: T_gas_i = 20, Q_ex = 1000, mC
            // = 100 and NL = 4 give 25 at j = 2 and 30 at j = 4. Q_ex, DP_gas and typeGas.mC must
            // already hold values; an mC of zero gives infinite or NaN temperatures.
            for (int i = 1; i < typeGas.T_new.GetLength(0); i++)
            {
                for (int j = 0; j < typeGas.T_new.GetLength(1); j++)
                {
                    for (int k = 1; k < typeGas.T_new.GetLength(2); k++)
                    {
                        typeGas.T_new[i, j, k] = HXDATA.T_gas_i + HXDATA.Q_ex / typeGas.mC * j / HXDATA.NL;
                        typeGas.T_old[i, j, k] = HXDATA.T_gas_i + HXDATA.Q_ex / typeGas.mC * j / HXDATA.NL;
                        typeGas.P_new[i, j, k] = HXDATA.P_gas_i - HXDATA.DP_gas * j / HXDATA.NL;
                        typeGas.P_old[i, j, k] = HXDATA.P_gas_i - HXDATA.DP_gas * j / HXDATA.NL;
                        // The inlet gas flow is split equally over NW columns and NH + 0.5·(1 −
                        // tubeArr) rows. Example with m_gas_i = 2, NH = 10 and NW = 4: tubeArr = 1
                        // gives 2/10/4 = 0.05 per cell, while tubeArr = 0 gives 2/10.5/4 ≈ 0.0476.
                        typeGas.m_new[i, j, k] = HXDATA.m_gas_i / (HXDATA.NH + 0.5 * (1 - HXDATA.tubeArr)) / HXDATA.NW;
                        typeGas.m_old[i, j, k] = HXDATA.m_gas_i / (HXDATA.NH + 0.5 * (1 - HXDATA.tubeArr)) / HXDATA.NW;
                    }
                }
            }
        }

        /// <summary>
        /// Closes a gas pass in three steps. Err becomes the largest |T_new − T_old| over i ≥ 1, j
        /// ≥ 0 and k ≥ 1. T_new is then copied into T_old, so the next pass compares against this
        /// one. Finally the derived results in XGAS and HXDATA are recomputed. Err reflects
        /// temperature only, and P_old and m_old are not touched here.
        /// </summary>
        internal static void DG_GAS_Update(TYPE_GAS typeGas)
        {
            int i, j, k;
            int n1 = 0, n2 = 0, n3 = 0;
            typeGas.Err = 0.0;
            // After the loops, n1, n2 and n3 hold the full array lengths and size the copy below.
            // n2 and n3 are set only once the outer loop body runs, so with NH = 0 the copy length
            // is zero.
            for (i = 1, n1 = typeGas.T_new.GetLength(0); i < n1; i++)
            {
                for (j = 0, n2 = typeGas.T_new.GetLength(1); j < n2; j++)
                {
                    for (k = 1, n3 = typeGas.T_new.GetLength(2); k < n3; k++)
                    {
                        typeGas.Err = Math.Max(typeGas.Err, Math.Abs(typeGas.T_new[i, j, k] - typeGas.T_old[i, j, k]));
                    }
                }
            }
            // Array.Copy treats two rank-3 arrays of the same shape as flat row-major sequences,
            // so n1·n2·n3 elements copy the whole field.
            Array.Copy(typeGas.T_new, typeGas.T_old, n1 * n2 * n3);
            XGAS.ai = 1.0;
            XGAS.ao = 1.0;
            // Densities are taken with 0.0 as the third argument, where the wet-gas update passes
            // X values. rho2 reads T_gas_o and P_gas_o before they are recomputed below, so it
            // reflects the previous pass.
            XGAS.rho = pGAS.rhoG(HXDATA.T_gas_i, HXDATA.P_gas_i, 0.0);
            XGAS.rho2 = pGAS.rhoG(HXDATA.T_gas_o, HXDATA.P_gas_o, 0.0);
            XGAS.Gmax = HXDATA.Gmax;
            // Example: Gmax = 6 and rho = 1.2 give GASv = 5. DPGASFun and DPGASDRYFun run after
            // XGAS and GASv are refreshed, so anything they read from those sees this pass's
            // values.
            HXDATA.GASv = HXDATA.Gmax / XGAS.rho;
            HXDATA.DP_gas = DPGASFun();
            HXDATA.DP_gas_dry = DPGASDRYFun();
            // P_gas_o depends on DP_gas, so it must follow the DPGASFun call. The dry model sets
            // r_gas_o to 0.
            HXDATA.T_gas_o = GAS.Tout();
            HXDATA.P_gas_o = HXDATA.P_gas_i - HXDATA.DP_gas;
            HXDATA.r_gas_o = 0.0;
        }


        internal static void DG_GAS_PrintOut(TYPE_GAS typeGas)
        {
        }


        /// <summary>
        /// Like the dry variant, but it also releases X and Y1–Y4. WG_GAS_Initialize must run
        /// before WG_GAS_Update can be called again.
        /// </summary>
        internal static void WG_GAS_Clear(TYPE_GAS typeGas)
        {
            typeGas.T_new = null;
            typeGas.T_old = null;
            typeGas.X_new = null;
            typeGas.X_old = null;
            typeGas.P_new = null;
            typeGas.P_old = null;
            typeGas.m_new = null;
            typeGas.m_old = null;
            typeGas.Y1 = null;
            typeGas.Y2 = null;
            typeGas.Y3 = null;
            typeGas.Y4 = null;
        }


        /// <summary>
        /// Uses the same grid and the same T, P and m guesses as DG_GAS_Initialize. It adds X, set
        /// uniformly to X_gas_i, and Y1–Y4, which start at zero. Q_ex, DP_gas and mC must be set
        /// first.
        /// </summary>
        internal static void WG_GAS_Initialize(TYPE_GAS typeGas)
        {
            typeGas.T_new = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeGas.T_old = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeGas.X_new = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeGas.X_old = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeGas.P_new = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeGas.P_old = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeGas.m_new = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeGas.m_old = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeGas.Y1 = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeGas.Y2 = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeGas.Y3 = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeGas.Y4 = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            for (int i = 1; i < typeGas.T_new.GetLength(0); i++)
            {
                for (int j = 0; j < typeGas.T_new.GetLength(1); j++)
                {
                    for (int k = 1; k < typeGas.T_new.GetLength(2); k++)
                    {
                        typeGas.T_new[i, j, k] = HXDATA.T_gas_i + HXDATA.Q_ex / typeGas.mC * j / HXDATA.NL;
                        typeGas.T_old[i, j, k] = HXDATA.T_gas_i + HXDATA.Q_ex / typeGas.mC * j / HXDATA.NL;
                        typeGas.X_new[i, j, k] = HXDATA.X_gas_i;
                        typeGas.X_old[i, j, k] = HXDATA.X_gas_i;
                        typeGas.P_new[i, j, k] = HXDATA.P_gas_i - HXDATA.DP_gas * j / HXDATA.NL;
                        typeGas.P_old[i, j, k] = HXDATA.P_gas_i - HXDATA.DP_gas * j / HXDATA.NL;
                        typeGas.m_new[i, j, k] = HXDATA.m_gas_i / (HXDATA.NH + 0.5 * (1 - HXDATA.tubeArr)) / HXDATA.NW;
                        typeGas.m_old[i, j, k] = HXDATA.m_gas_i / (HXDATA.NH + 0.5 * (1 - HXDATA.tubeArr)) / HXDATA.NW;
                        typeGas.Y1[i, j, k] = 0.0;
                        typeGas.Y2[i, j, k] = 0.0;
                        typeGas.Y3[i, j, k] = 0.0;
                        typeGas.Y4[i, j, k] = 0.0;
                    }
                }
            }
        }

        /// <summary>
        /// Same convergence step as the dry update, and Err is still measured on temperature only,
        /// but both T and X are copied from new into old. Gmax is derived here as m_gas_i·(1 +
        /// X_gas_i)/Amin rather than copied from HXDATA.Gmax, and GASv uses that XGAS.Gmax.
        /// Example: m_gas_i = 1, X_gas_i = 0.01 and Amin = 0.5 give Gmax = 2.02.
        /// </summary>
        internal static void WG_GAS_Update(TYPE_GAS typeGas)
        {
            int i, j, k;
            int n1 = 0, n2 = 0, n3 = 0;
            typeGas.Err = 0.0;

            for (i = 1, n1 = typeGas.T_new.GetLength(0); i < n1; i++)
            {
                for (j = 0, n2 = typeGas.T_new.GetLength(1); j < n2; j++)
                {
                    for (k = 1, n3 = typeGas.T_new.GetLength(2); k < n3; k++)
                    {
                        typeGas.Err = Math.Max(typeGas.Err, Math.Abs(typeGas.T_new[i, j, k] - typeGas.T_old[i, j, k]));
                    }
                }
            }

            Array.Copy(typeGas.T_new, typeGas.T_old, n1 * n2 * n3);
            Array.Copy(typeGas.X_new, typeGas.X_old, n1 * n2 * n3);

            XGAS.ai = 1.0;
            XGAS.ao = 1.0;
            // Both densities use the X values. rho2 reads the outlet T, P and X left from the
            // previous pass, before they are recomputed below.
            XGAS.rho = pGAS.rhoG(HXDATA.T_gas_i, HXDATA.P_gas_i, HXDATA.X_gas_i);
            XGAS.rho2 = pGAS.rhoG(HXDATA.T_gas_o, HXDATA.P_gas_o, HXDATA.X_gas_o);
            XGAS.Gmax = HXDATA.m_gas_i * (1 + HXDATA.X_gas_i) / HXDATA.Amin;
            HXDATA.GASv = XGAS.Gmax / XGAS.rho;
            HXDATA.DP_gas = DPGASFun();
            HXDATA.DP_gas_dry = DPGASDRYFun();
            HXDATA.T_gas_o = GAS.Tout();
            HXDATA.P_gas_o = HXDATA.P_gas_i - HXDATA.DP_gas;
            // X_gas_o must be refreshed before rofTPX reads it. r_gas_o is then evaluated from the
            // new outlet T and X at the inlet pressure P_gas_i.
            HXDATA.X_gas_o = GAS.Xout();
            HXDATA.r_gas_o = pGAS.rofTPX(HXDATA.T_gas_o, HXDATA.P_gas_i, HXDATA.X_gas_o);
        }

        internal static void WG_GAS_PrintOut(TYPE_GAS typeGas)
        {
        }


        /// <summary>
        /// Releases the fluid arrays, including s and T_wall. PS_FLD_Initialize must run before
        /// PS_FLD_Update, whose T_new.GetLength would otherwise throw.
        /// </summary>
        internal static void PS_FLD_Clear(TYPE_FLD typeFld)
        {
            typeFld.T_new = null;
            typeFld.T_old = null;
            typeFld.P_new = null;
            typeFld.P_old = null;
            typeFld.m_new = null;
            typeFld.m_old = null;
            typeFld.s = null;
            typeFld.T_wall = null;
        }


        /// <summary>
        /// Seeds the fluid only along each loop's node path, not over the whole grid, so any cell
        /// that no node names as (i, j, ki) or (i, j, ko) stays 0. Loops and nodes are 1-based:
        /// LOOPS.NL counts loops here, while HXDATA.NL sizes the j dimension.
        /// </summary>
        internal static void PS_FLD_Initialize(TYPE_FLD typeFld)
        {
            typeFld.T_new = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.T_old = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.P_new = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.P_old = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.m_new = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.m_old = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.s = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.T_wall = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            int i, j, k;
            double xFldI, yFldI, zFldI, ssFld, xFld, yFld, zFld;
            for (int il = 1; il <= LOOPS.NL; il++)
            {
                // Total fluid flow is split equally across the loops; for example, m_fld_i = 0.6
                // over 3 loops gives 0.2 per loop.
                LOOPS.Element[il].m_fld_i = HXDATA.m_fld_i / LOOPS.NL;
                for (int inn = 1; inn <= LOOPS.Element[il].NN; inn++)
                {
                    // Only nodes flagged as tube inlets get a temperature on their ki face, set to
                    // the profile value at inn − 1; every node's ko face gets the value at inn.
                    // Example with T_fld_i = 80, Q_ex = 1000, mC = 200 and NN = 4: node 2 gets
                    // 78.75 at ki (if it is an inlet) and 77.5 at ko.
                    if (LOOPS.Element[il].Node[inn].isTubeInlet)
                    {
                        typeFld.T_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = HXDATA.T_fld_i - HXDATA.Q_ex / typeFld.mC * (inn - 1) / LOOPS.Element[il].NN;
                        typeFld.T_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = typeFld.T_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki];
                    }
                    typeFld.T_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko] = HXDATA.T_fld_i - HXDATA.Q_ex / typeFld.mC * (inn + 0.0) / LOOPS.Element[il].NN;
                    typeFld.T_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko] = typeFld.T_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko];
                    // Pressure here is stored on the ki face using the inn fraction, P_fld_i −
                    // DP_fld·inn/NN. Flow is also stored on the ki face, as the loop's flow times
                    // the node's kVer.
                    typeFld.P_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = HXDATA.P_fld_i - HXDATA.DP_fld * (inn + 0.0) / LOOPS.Element[il].NN;
                    typeFld.P_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = typeFld.P_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki];
                    typeFld.m_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = LOOPS.Element[il].m_fld_i * LOOPS.Element[il].Node[inn].kVer;
                    typeFld.m_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = typeFld.m_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki];
                }
            }
            // T_wall starts as a full copy of the seeded temperature field, so its unseeded cells
            // are 0 as well.
            Array.Copy(typeFld.T_new, typeFld.T_wall, (HXDATA.NH + 1) * (HXDATA.NL + 1) * (HXDATA.NW + 1));
            // s holds cumulative path length along each loop. The walk starts at the first node's
            // ki-face position; each node then adds the straight-line distance from the previous
            // point to its own ko-face position and records the running total at (i, j, ko).
            for (int il = 1; il <= LOOPS.NL; il++)
            {
                i = LOOPS.Element[il].Node[1].i;
                j = LOOPS.Element[il].Node[1].j;
                k = LOOPS.Element[il].Node[1].ki;
                // Positions are x = XH·(i − 0.5·((j + evenRow) mod 2)), which shifts every other
                // j-row by half a pitch, y = XL·(j − 0.5) and z = XW·k. Example with evenRow = 0
                // and XH = 0.025: i = 3 gives x = 0.0625 on row j = 1 and 0.075 on row j = 2.
                xFldI = HXDATA.XH * (i - (j + HXDATA.evenRow) % 2 * 0.5);
                yFldI = HXDATA.XL * (j - 0.5);
                zFldI = HXDATA.XW * k;
                ssFld = 0.0;
                xFld = xFldI;
                yFld = yFldI;
                zFld = zFldI;
                for (int inn = 1; inn <= LOOPS.Element[il].NN; inn++)
                {
                    i = LOOPS.Element[il].Node[inn].i;
                    j = LOOPS.Element[il].Node[inn].j;
                    k = LOOPS.Element[il].Node[inn].ko;
                    xFldI = HXDATA.XH * (i - (j + HXDATA.evenRow) % 2 * 0.5);
                    yFldI = HXDATA.XL * (j - 0.5);
                    zFldI = HXDATA.XW * k;
                    // Math.Pow(…, 0.5) is the square root of the squared distance. Example: a
                    // first node running from k = 0 to k = 5 at fixed i and j with XW = 0.1 adds
                    // 0.5, so s = 0.5 at its ko face.
                    ssFld = ssFld + Math.Pow((xFldI - xFld) * (xFldI - xFld) + (yFldI - yFld) * (yFldI - yFld) + (zFldI - zFld) * (zFldI - zFld), 0.5);
                    xFld = xFldI;
                    yFld = yFldI;
                    zFld = zFldI;
                    typeFld.s[i, j, k] = ssFld;
                }
            }
        }

        /// <summary>
        /// Runs one fluid pass. Q_ex, Q_lat and each loop's DP parts are zeroed first. UpdateNode
        /// then sees every node in loop order 1..LOOPS.NL and path order 1..NN, so whatever it adds
        /// to those totals describes this pass alone. Err, the T copy and the HXDATA outlet values
        /// follow.
        /// </summary>
        internal static void PS_FLD_Update(TYPE_FLD typeFld)
        {
            int i, j, k;
            int n1 = 0, n2 = 0, n3 = 0;
            HXDATA.Q_ex = 0.0;
            HXDATA.Q_lat = 0.0;
            for (int il = 1; il <= LOOPS.NL; il++)
            {
                LOOPS.Element[il].DP_FLD = 0.0;
                LOOPS.Element[il].DP_inlet = 0.0;
                LOOPS.Element[il].DP_straight = 0.0;
                LOOPS.Element[il].DP_curves = 0.0;
                LOOPS.Element[il].DP_outlet = 0.0;
                for (int inn = 1; inn <= LOOPS.Element[il].NN; inn++)
                {
                    UpdateNode(LOOPS.Element[il].Node[inn], il);
                }
            }
            typeFld.Err = 0.0;
            // Unlike the gas scan, the fluid Err scan starts j at 1 and k at 0, so the j = 0 plane
            // is skipped and the k = 0 plane is included. The copy length depends on n2 and n3
            // being set, as in the gas update.
            for (i = 1, n1 = typeFld.T_new.GetLength(0); i < n1; i++)
            {
                for (j = 1, n2 = typeFld.T_new.GetLength(1); j < n2; j++)
                {
                    for (k = 0, n3 = typeFld.T_new.GetLength(2); k < n3; k++)
                    {
                        typeFld.Err = Math.Max(typeFld.Err, Math.Abs(typeFld.T_new[i, j, k] - typeFld.T_old[i, j, k]));
                    }
                }
            }
            Array.Copy(typeFld.T_new, typeFld.T_old, n1 * n2 * n3);
            // Q_sens is taken as Q_ex − Q_lat after the node pass. P_fld_o uses HXDATA.DP_fld,
            // which this method does not reset; it resets only the per-loop DP parts.
            HXDATA.Q_sens = HXDATA.Q_ex - HXDATA.Q_lat;
            HXDATA.T_fld_o = FLD.Tout();
            HXDATA.P_fld_o = HXDATA.P_fld_i - HXDATA.DP_fld;
        }

        internal static void PS_FLD_PrintOut(TYPE_FLD typeFld)
        {
        }

        /// <summary>
        /// Also releases the h and q arrays. TP_FLD_Initialize must run before TP_FLD_Update.
        /// </summary>
        internal static void TP_FLD_Clear(TYPE_FLD typeFld)
        {
            typeFld.h_new = null;
            typeFld.h_old = null;
            typeFld.T_new = null;
            typeFld.T_old = null;
            typeFld.P_new = null;
            typeFld.P_old = null;
            typeFld.q_new = null;
            typeFld.q_old = null;
            typeFld.m_new = null;
            typeFld.m_old = null;
            typeFld.s = null;
            typeFld.T_wall = null;
        }

        /// <summary>
        /// Uses the same node-path seeding, loop flow split, T_wall copy and path length as
        /// PS_FLD_Initialize, and adds h and q. Enthalpy falls linearly by Q_ex divided by
        /// typeFld.m, not mC, over the NN nodes. Example: h_fld_i = 400000, Q_ex = 2000, m = 0.1
        /// and NN = 4 give 390000 at node 2's ko face. q is uniform at q_fld_i.
        /// </summary>
        internal static void TP_FLD_Initialize(TYPE_FLD typeFld)
        {
            typeFld.h_new = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.h_old = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.T_new = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.T_old = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.P_new = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.P_old = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.q_new = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.q_old = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.m_new = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.m_old = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.s = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.T_wall = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            int i, j, k;
            double xFldI, yFldI, zFldI, ssFld, xFld, yFld, zFld;
            for (int il = 1; il <= LOOPS.NL; il++)
            {
                LOOPS.Element[il].m_fld_i = HXDATA.m_fld_i / LOOPS.NL;
                for (int inn = 1; inn <= LOOPS.Element[il].NN; inn++)
                {
                    if (LOOPS.Element[il].Node[inn].isTubeInlet)
                    {
                        typeFld.T_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = HXDATA.T_fld_i - HXDATA.Q_ex / typeFld.mC * (inn - 1) / LOOPS.Element[il].NN;
                        typeFld.T_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = typeFld.T_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki];
                        typeFld.h_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = HXDATA.h_fld_i - HXDATA.Q_ex / typeFld.m * (inn - 1) / LOOPS.Element[il].NN;
                        typeFld.h_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = typeFld.h_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki];
                        typeFld.q_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = HXDATA.q_fld_i;
                        typeFld.q_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = typeFld.q_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki];
                        // Tube-inlet nodes here also get pressure on the ki face, at the inn − 1
                        // fraction, while every ko face gets the inn fraction. Example with
                        // P_fld_i = 500, DP_fld = 40 and NN = 4: node 2 holds 490 at ki and 480 at
                        // ko.
                        typeFld.P_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = HXDATA.P_fld_i - HXDATA.DP_fld * (inn - 1) / LOOPS.Element[il].NN;
                        typeFld.P_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = typeFld.P_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki];
                    }
                    typeFld.h_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko] = HXDATA.h_fld_i - HXDATA.Q_ex / typeFld.m * (inn + 0.0) / LOOPS.Element[il].NN;
                    typeFld.h_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko] = typeFld.h_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko];
                    typeFld.T_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko] = HXDATA.T_fld_i - HXDATA.Q_ex / typeFld.mC * (inn + 0.0) / LOOPS.Element[il].NN;
                    typeFld.T_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko] = typeFld.T_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko];
                    typeFld.P_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko] = HXDATA.P_fld_i - HXDATA.DP_fld * (inn + 0.0) / LOOPS.Element[il].NN;
                    typeFld.P_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko] = typeFld.P_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko];
                    typeFld.q_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko] = HXDATA.q_fld_i;
                    typeFld.q_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko] = typeFld.q_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko];
                    // Flow is written only on the ki face, as the loop's flow times kVer.
                    typeFld.m_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = LOOPS.Element[il].m_fld_i * LOOPS.Element[il].Node[inn].kVer;
                    typeFld.m_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = typeFld.m_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki];
                }
            }
            Array.Copy(typeFld.T_new, typeFld.T_wall, (HXDATA.NH + 1) * (HXDATA.NL + 1) * (HXDATA.NW + 1));
            // The path length s is rebuilt here exactly as in PS_FLD_Initialize, from the first
            // node's ki face through each node's ko face.
            for (int il = 1; il <= LOOPS.NL; il++)
            {
                i = LOOPS.Element[il].Node[1].i;
                j = LOOPS.Element[il].Node[1].j;
                k = LOOPS.Element[il].Node[1].ki;
                xFldI = HXDATA.XH * (i - (j + HXDATA.evenRow) % 2 * 0.5);
                yFldI = HXDATA.XL * (j - 0.5);
                zFldI = HXDATA.XW * k;
                ssFld = 0.0;
                xFld = xFldI;
                yFld = yFldI;
                zFld = zFldI;
                for (int inn = 1; inn <= LOOPS.Element[il].NN; inn++)
                {
                    i = LOOPS.Element[il].Node[inn].i;
                    j = LOOPS.Element[il].Node[inn].j;
                    k = LOOPS.Element[il].Node[inn].ko;
                    xFldI = HXDATA.XH * (i - (j + HXDATA.evenRow) % 2 * 0.5);
                    yFldI = HXDATA.XL * (j - 0.5);
                    zFldI = HXDATA.XW * k;
                    ssFld = ssFld + Math.Pow((xFldI - xFld) * (xFldI - xFld) + (yFldI - yFld) * (yFldI - yFld) + (zFldI - zFld) * (zFldI - zFld), 0.5);
                    xFld = xFldI;
                    yFld = yFldI;
                    zFld = zFldI;
                    typeFld.s[i, j, k] = ssFld;
                }
            }
        }


        /// <summary>
        /// Same pass as PS_FLD_Update, and additionally fetches the outlet q through FLD.qout after
        /// the node pass. Err still covers temperature only, and h and q are not copied from new to
        /// old here.
        /// </summary>
        internal static void TP_FLD_Update(TYPE_FLD typeFld)
        {
            int i, j, k;
            int n1 = 0, n2 = 0, n3 = 0;
            HXDATA.Q_ex = 0.0;
            HXDATA.Q_lat = 0.0;
            for (int il = 1; il <= LOOPS.NL; il++)
            {
                LOOPS.Element[il].DP_FLD = 0.0;
                LOOPS.Element[il].DP_inlet = 0.0;
                LOOPS.Element[il].DP_straight = 0.0;
                LOOPS.Element[il].DP_curves = 0.0;
                LOOPS.Element[il].DP_outlet = 0.0;
                for (int inn = 1; inn <= LOOPS.Element[il].NN; inn++)
                {
                    UpdateNode(LOOPS.Element[il].Node[inn], il);
                }
            }
            typeFld.Err = 0.0;
            for (i = 1, n1 = typeFld.T_new.GetLength(0); i < n1; i++)
            {
                for (j = 1, n2 = typeFld.T_new.GetLength(1); j < n2; j++)
                {
                    for (k = 0, n3 = typeFld.T_new.GetLength(2); k < n3; k++)
                    {
                        typeFld.Err = Math.Max(typeFld.Err, Math.Abs(typeFld.T_new[i, j, k] - typeFld.T_old[i, j, k]));
                    }
                }
            }
            Array.Copy(typeFld.T_new, typeFld.T_old, n1 * n2 * n3);
            HXDATA.Q_sens = HXDATA.Q_ex - HXDATA.Q_lat;
            HXDATA.T_fld_o = FLD.Tout();
            HXDATA.q_fld_o = FLD.qout();
            HXDATA.P_fld_o = HXDATA.P_fld_i - HXDATA.DP_fld;
        }

        internal static void TP_FLD_PrintOut(TYPE_FLD typeFld)
        {
        }

        /// <summary>
        /// Also releases X on top of the TP arrays. BM_FLD_Initialize must run before
        /// BM_FLD_Update.
        /// </summary>
        internal static void BM_FLD_Clear(TYPE_FLD typeFld)
        {
            typeFld.h_new = null;
            typeFld.h_old = null;
            typeFld.T_new = null;
            typeFld.T_old = null;
            typeFld.P_new = null;
            typeFld.P_old = null;
            typeFld.X_new = null;
            typeFld.X_old = null;
            typeFld.q_new = null;
            typeFld.q_old = null;
            typeFld.m_new = null;
            typeFld.m_old = null;
            typeFld.s = null;
            typeFld.T_wall = null;
        }

        /// <summary>
        /// Identical to TP_FLD_Initialize with X added. X takes X_fld_i on every seeded ki and ko
        /// face, with no gradient along the path.
        /// </summary>
        internal static void BM_FLD_Initialize(TYPE_FLD typeFld)
        {
            typeFld.h_new = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.h_old = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.T_new = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.T_old = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.P_new = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.P_old = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.X_new = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.X_old = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.q_new = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.q_old = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.m_new = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.m_old = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.s = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            typeFld.T_wall = new double[HXDATA.NH + 1, HXDATA.NL + 1, HXDATA.NW + 1];
            int i, j, k;
            double xFldI, yFldI, zFldI, ssFld, xFld, yFld, zFld;
            for (int il = 1; il <= LOOPS.NL; il++)
            {
                LOOPS.Element[il].m_fld_i = HXDATA.m_fld_i / LOOPS.NL;
                for (int inn = 1; inn <= LOOPS.Element[il].NN; inn++)
                {
                    if (LOOPS.Element[il].Node[inn].isTubeInlet)
                    {
                        typeFld.T_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = HXDATA.T_fld_i - HXDATA.Q_ex / typeFld.mC * (inn - 1) / LOOPS.Element[il].NN;
                        typeFld.T_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = typeFld.T_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki];
                        typeFld.h_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = HXDATA.h_fld_i - HXDATA.Q_ex / typeFld.m * (inn - 1) / LOOPS.Element[il].NN;
                        typeFld.h_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = typeFld.h_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki];
                        typeFld.q_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = HXDATA.q_fld_i;
                        typeFld.q_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = typeFld.q_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki];
                        typeFld.P_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = HXDATA.P_fld_i - HXDATA.DP_fld * (inn - 1) / LOOPS.Element[il].NN;
                        typeFld.P_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = typeFld.P_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki];
                        typeFld.X_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = HXDATA.X_fld_i;
                        typeFld.X_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = typeFld.X_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki];
                    }
                    typeFld.h_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko] = HXDATA.h_fld_i - HXDATA.Q_ex / typeFld.m * (inn + 0.0) / LOOPS.Element[il].NN;
                    typeFld.h_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko] = typeFld.h_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko];
                    typeFld.T_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko] = HXDATA.T_fld_i - HXDATA.Q_ex / typeFld.mC * (inn + 0.0) / LOOPS.Element[il].NN;
                    typeFld.T_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko] = typeFld.T_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko];
                    typeFld.P_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko] = HXDATA.P_fld_i - HXDATA.DP_fld * (inn + 0.0) / LOOPS.Element[il].NN;
                    typeFld.P_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko] = typeFld.P_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko];
                    typeFld.X_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko] = HXDATA.X_fld_i;
                    typeFld.X_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko] = typeFld.X_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko];
                    typeFld.q_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko] = HXDATA.q_fld_i;
                    typeFld.q_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko] = typeFld.q_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ko];
                    typeFld.m_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = LOOPS.Element[il].m_fld_i * LOOPS.Element[il].Node[inn].kVer;
                    typeFld.m_old[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki] = typeFld.m_new[LOOPS.Element[il].Node[inn].i, LOOPS.Element[il].Node[inn].j, LOOPS.Element[il].Node[inn].ki];
                }
            }
            Array.Copy(typeFld.T_new, typeFld.T_wall, (HXDATA.NH + 1) * (HXDATA.NL + 1) * (HXDATA.NW + 1));
            // Rebuilds the cumulative path length s with the same staggered-row positions as the
            // other fluid initializers.
            for (int il = 1; il <= LOOPS.NL; il++)
            {
                i = LOOPS.Element[il].Node[1].i;
                j = LOOPS.Element[il].Node[1].j;
                k = LOOPS.Element[il].Node[1].ki;
                xFldI = HXDATA.XH * (i - (j + HXDATA.evenRow) % 2 * 0.5);
                yFldI = HXDATA.XL * (j - 0.5);
                zFldI = HXDATA.XW * k;
                ssFld = 0.0;
                xFld = xFldI;
                yFld = yFldI;
                zFld = zFldI;
                for (int inn = 1; inn <= LOOPS.Element[il].NN; inn++)
                {
                    i = LOOPS.Element[il].Node[inn].i;
                    j = LOOPS.Element[il].Node[inn].j;
                    k = LOOPS.Element[il].Node[inn].ko;
                    xFldI = HXDATA.XH * (i - (j + HXDATA.evenRow) % 2 * 0.5);
                    yFldI = HXDATA.XL * (j - 0.5);
                    zFldI = HXDATA.XW * k;
                    ssFld = ssFld + Math.Pow((xFldI - xFld) * (xFldI - xFld) + (yFldI - yFld) * (yFldI - yFld) + (zFldI - zFld) * (zFldI - zFld), 0.5);
                    xFld = xFldI;
                    yFld = yFldI;
                    zFld = zFldI;
                    typeFld.s[i, j, k] = ssFld;
                }
            }
        }


        /// <summary>
        /// Same pass as TP_FLD_Update, plus X_fld_o from FLD.Xout. X_new is not copied into X_old
        /// here and does not enter Err.
        /// </summary>
        internal static void BM_FLD_Update(TYPE_FLD typeFld)
        {
            int i, j, k;
            int n1 = 0, n2 = 0, n3 = 0;
            HXDATA.Q_ex = 0.0;
            HXDATA.Q_lat = 0.0;
            for (int il = 1; il <= LOOPS.NL; il++)
            {
                LOOPS.Element[il].DP_FLD = 0.0;
                LOOPS.Element[il].DP_inlet = 0.0;
                LOOPS.Element[il].DP_straight = 0.0;
                LOOPS.Element[il].DP_curves = 0.0;
                LOOPS.Element[il].DP_outlet = 0.0;
                for (int inn = 1; inn <= LOOPS.Element[il].NN; inn++)
                {
                    UpdateNode(LOOPS.Element[il].Node[inn], il);
                }
            }
            typeFld.Err = 0.0;
            for (i = 1, n1 = typeFld.T_new.GetLength(0); i < n1; i++)
            {
                for (j = 1, n2 = typeFld.T_new.GetLength(1); j < n2; j++)
                {
                    for (k = 0, n3 = typeFld.T_new.GetLength(2); k < n3; k++)
                    {
                        typeFld.Err = Math.Max(typeFld.Err, Math.Abs(typeFld.T_new[i, j, k] - typeFld.T_old[i, j, k]));
                    }
                }
            }
            Array.Copy(typeFld.T_new, typeFld.T_old, n1 * n2 * n3);
            HXDATA.Q_sens = HXDATA.Q_ex - HXDATA.Q_lat;
            HXDATA.T_fld_o = FLD.Tout();
            HXDATA.X_fld_o = FLD.Xout();
            HXDATA.q_fld_o = FLD.qout();
            HXDATA.P_fld_o = HXDATA.P_fld_i - HXDATA.DP_fld;
        }


        internal static void BM_FLD_PrintOut(TYPE_FLD typeFld)
        {
        }

    }
}
