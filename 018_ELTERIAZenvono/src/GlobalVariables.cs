using System;

namespace ELTERIA.Zenvono
{
    /// <summary>
    /// Geometry, inlet conditions, correlation inputs and computed results for one heat exchanger,
    /// all in one mutable object; the other types here read it through Common.HXDATA for their loop
    /// bounds and node coordinates.
    /// </summary>
    internal class TYPE_HXDATA
    {
        internal int GAShfCorr;   // gas-side heat transfer correlation code.
        internal int NH;          // number of tubes in a row.
        /// <summary>
        /// Upper bound of the row index j in the node layout; TYPE_GAS.Tout and Xout read only row
        /// NL as the gas outlet.
        /// </summary>
        internal int NL;          // number of tube rows.
        /// <summary>
        /// Used as the third loop bound in the gas outlet averages, and by CloseLoop as the number
        /// of trailing nodes flagged as the final tube.
        /// </summary>
        internal int NW;          // number of gas passes in the heat exchanger.
        internal int NMI;
        internal int NMO;
        internal int flowType;
        /// <summary>
        /// When 0, AddNodes computes row-to-row neighbour offsets (i2, j2) for rows above the
        /// first; any other value leaves both offsets at zero.
        /// </summary>
        internal int tubeArr;
        /// <summary>
        /// AddNodes uses the parity of row + evenRow both to pick the neighbour direction and to
        /// decide which rows get the half-pitch x shift.
        /// </summary>
        internal int evenRow;     // 1 - odd rows; 2 - even rows.
        internal double p;         // pitch, m.
        internal double t;         // height, m.
        internal double sc;
        internal double dc;
        internal double W;        // width of the coil.
        /// <summary>
        /// Multiplies the column position into each node's x coordinate in AddNodes.
        /// </summary>
        internal double XH;       // distance between in-line tubes along width.
        /// <summary>
        /// Multiplies the row position into each node's y coordinate in AddNodes, so y is the row
        /// centre.
        /// </summary>
        internal double XL;       // distance between tube rows.
        internal double XW;       // distance between gas passes.
        internal double d0;       // nominal (outside) diameter f the tubes.
        internal double s;        // wall thickness of the tubes.
        internal double di;       // inner diameter of the tubes.
        internal double dMi;
        internal double dMo;
        internal double e;
        internal double lam_p;    // thermal conductivity of the tube wall material.
        internal double lam_t;
        internal double A_corr;
        internal double ice_t;
        internal double ice_lam;
        internal double T_gas_i;   // inlet gas temperature.
        internal double r_gas_i;
        internal double X_gas_i;
        internal double P_gas_i;
        internal double m_gas_i;   // inlet gas mass flow rate.
        internal double h_fld_i;
        internal double T_fld_i;
        internal double X_fld_i;
        internal double P_fld_i;
        internal double q_fld_i;
        internal double m_fld_i;
        internal double jColbAdry;
        internal double jColbBdry;
        internal double DpCdry;
        internal double DpDdry;
        internal double jColbAwet;
        internal double jColbBwet;
        internal double DpCwet;
        internal double DpDwet;
        internal double Rfi;
        internal double Rfo;
        internal double re;        // finned tube radius.
        internal double Ab;        // area of naked tube, including wall thickness.
        internal double Ap;        // area of the fin         
        internal double A0;
        internal double Amin;      // minimum free flow cross-section.
        internal double Gmax;
        internal double curveNofD;  // number ot D for each bend of the fluid circuit.
        internal double curveR;    // fluid side dimensionless radius. It is the ratio of the 180-deg bend radius to the inside coil radius.
        internal double Np;
        internal double L;         // length of the tubes.
        internal double H;         // height of the bundle.
        internal int FldInlet;    // 0 - top; 2 - side.
        /// <summary>
        /// Fixed at four entries; the readonly modifier fixes the array reference, but its elements
        /// can still be written.
        /// </summary>
        internal readonly double[] I_Pipe_Len = new double[4];
        internal readonly double[] O_Pipe_Len = new double[4];
        internal double dPipei;    // diameter of the fluid inlet line.
        internal double dPipeo;
        internal double zPipes;
        internal double Q_ex;     // balance error.
        internal double Q_sens;    // sensible heat transfer rate.
        internal double Q_lat;     // latent heat transfer rate.
        internal double DP_gas;    // gas-side pressure drop.
        internal double DP_gas_dry;
        internal double DP_fld;    // fluid-side pressure drop.
        internal double T_gas_o;   // outlet gas temperature.
        internal double P_gas_o;
        internal double r_gas_o;
        internal double X_gas_o;
        internal double T_fld_o;   // outlet fluid temperature.
        internal double P_fld_o;
        internal double q_fld_o;
        internal double X_fld_o;
        internal double T_sat_o;   // apparent fluid saturation temperature at the HXDATA outlet.
        internal double DT_sc_o;   // apparent outlet subcooling temperature.
        internal double DT_sh_o;   // apparent outlet superheat temperature.
        internal double GASv;     // avg. gas-side velocity.
        internal double FLDv;     // avg. fluid-side velocity.
        internal double hGAS_dry;  // gas-side heat transfer coeff.
        internal double hGAS_wet;  // gas-side heat transfer coeff.
        internal double hFLD;      // fluid-side heat transfer coeffi.
        internal double KA;       // global heat exchanger conductance.
    }

    /// <summary>
    /// Gas-side field state held in 3D arrays indexed [i column, j row, k pass], 1-based, with
    /// separate new and old copies; the Action fields are set from outside, and each takes this
    /// instance as its argument.
    /// </summary>
    internal class TYPE_GAS
    {
        internal double mC;
        internal double Err;               // energy error in spatial discretization.
        internal double[,,] T_new;        // temperature matrix.
        internal double[,,] T_old;
        internal double[,,] X_new;        // humidity ratio matrix.
        internal double[,,] X_old;
        internal double[,,] P_new;        // total pressure matrix. 
        internal double[,,] P_old;
        internal double[,,] m_new;        // mass flow rate matrix.
        internal double[,,] m_old;
        internal double[,,] Y1;
        internal double[,,] Y2;
        internal double[,,] Y3;
        internal double[,,] Y4;
        internal Action<TYPE_GAS> Initialize;
        internal Action<TYPE_GAS> Update;
        internal Action<TYPE_GAS> PrintOut;
        internal Action<TYPE_GAS> Clear;
        
        /// <summary>
        /// Plain arithmetic mean of T_new over every column and pass of the last row NL, not
        /// weighted by mass flow; e.g. NH = 2, NW = 1 with 300 and 310 gives 305. The arrays must
        /// extend to at least index NH, NL and NW, and if NH or NW is zero the double division 0/0
        /// returns NaN.
        /// </summary>
        internal double Tout()
        {
            double result = 0;
            for (int i = 1; i <= Common.HXDATA.NH; i++)
            {
                for (int j = 1; j <= Common.HXDATA.NW; j++)
                {
                    result = result + T_new[i, Common.HXDATA.NL, j];
                }
            }
            return result / (Common.HXDATA.NH * Common.HXDATA.NW);
        }
        /// <summary>
        /// Same unweighted outlet-row mean as Tout but over X_new; when X_new is null the sum stays
        /// 0 and the result is 0, as long as NH * NW is not zero.
        /// </summary>
        internal double Xout()
        {
            double result = 0;
            if (X_new != null)
            {
                for (int i = 1; i <= Common.HXDATA.NH; i++)
                {
                    for (int j = 1; j <= Common.HXDATA.NW; j++)
                    {
                        result = result + X_new[i, Common.HXDATA.NL, j];
                    }
                }
            }
            return result / (Common.HXDATA.NH * Common.HXDATA.NW);
        }
    }

    /// <summary>
    /// Fluid-side field state on the same 3D index scheme; its outlet values are mass-flow-weighted
    /// averages over the last node of every loop in Common.LOOPS.
    /// </summary>
    internal class TYPE_FLD
    {
        internal double mC;
        internal double m;
        internal double Err;
        internal double[,,] h_new;          // enthalpy matrix [J/kg]
        internal double[,,] h_old;
        internal double[,,] T_new;          // temperature matrix.
        internal double[,,] T_old;
        internal double[,,] X_new;          // vapor mass fraction matrix.
        internal double[,,] X_old;
        internal double[,,] P_new;          // static pressure matrix. 
        internal double[,,] P_old;
        internal double[,,] q_new;          // vapor mass quality matrix. 
        internal double[,,] q_old;
        internal double[,,] m_new;          // mass flow rate matrix.
        internal double[,,] m_old;
        internal double[,,] s;              // entropy matrix.
        internal double[,,] T_wall;         // tube wall temperature.
        internal Action<TYPE_FLD> Initialize;
        internal Action<TYPE_FLD> Update;
        internal Action<TYPE_FLD> PrintOut;
        internal Action<TYPE_FLD> Clear;
        /// <summary>
        /// For each loop 1..LOOPS.NL takes its last node (index NN), reads |m| at the upstream
        /// index ki and T at the downstream index ko, and returns the |m|-weighted mean. E.g. flows
        /// 0.1 and 0.3 with T 280 and 290 give (28 + 87) / 0.4 = 287.5. Math.Abs keeps
        /// reverse-direction tubes from cancelling, and zero total flow gives NaN.
        /// </summary>
        internal double Tout()
        {
            double result = 0, sumMass = 0;
            for (int nl = 1; nl <= Common.LOOPS.NL; nl++)
            {
                int nn = Common.LOOPS.Element[nl].NN;
                double Gkk = Math.Abs(m_new[Common.LOOPS.Element[nl].Node[nn].i, Common.LOOPS.Element[nl].Node[nn].j, Common.LOOPS.Element[nl].Node[nn].ki]);
                result = result + Gkk * T_new[Common.LOOPS.Element[nl].Node[nn].i, Common.LOOPS.Element[nl].Node[nn].j, Common.LOOPS.Element[nl].Node[nn].ko];
                sumMass = sumMass + Gkk;
            }
            return result / sumMass;
        }
        /// <summary>
        /// Same mass-weighted outlet average as Tout, applied to vapour quality q_new.
        /// </summary>
        internal double qout()
        {
            double result = 0, sumMass = 0;
            for (int nl = 1; nl <= Common.LOOPS.NL; nl++)
            {
                int nn = Common.LOOPS.Element[nl].NN;
                double Gkk = Math.Abs(m_new[Common.LOOPS.Element[nl].Node[nn].i, Common.LOOPS.Element[nl].Node[nn].j, Common.LOOPS.Element[nl].Node[nn].ki]);
                result = result + Gkk * q_new[Common.LOOPS.Element[nl].Node[nn].i, Common.LOOPS.Element[nl].Node[nn].j, Common.LOOPS.Element[nl].Node[nn].ko];
                sumMass = sumMass + Gkk;
            }
            return result / sumMass;
        }
        /// <summary>
        /// Same weighting over X_new; unlike the gas-side Xout, there is no null check here, so
        /// X_new must be allocated.
        /// </summary>
        internal double Xout()
        {
            double result = 0, sumMass = 0;
            for (int nl = 1; nl <= Common.LOOPS.NL; nl++)
            {
                int nn = Common.LOOPS.Element[nl].NN;
                double Gkk = Math.Abs(m_new[Common.LOOPS.Element[nl].Node[nn].i, Common.LOOPS.Element[nl].Node[nn].j, Common.LOOPS.Element[nl].Node[nn].ki]);
                result = result + Gkk * X_new[Common.LOOPS.Element[nl].Node[nn].i, Common.LOOPS.Element[nl].Node[nn].j, Common.LOOPS.Element[nl].Node[nn].ko];
                sumMass = sumMass + Gkk;
            }
            return result / sumMass;
        }
    }

    /// <summary>
    /// One discretisation point on a fluid circuit: (i, j) locate the tube in the bundle and k is
    /// the segment along it, while ki and ko are the k indices used to read flow and state.
    /// </summary>
    internal class TYPE_NODE
    {
        internal int seq;
        internal int i;         // width index of the nodal point.
        internal int j;         // height index of the nodal point.
        internal int k;         // direction index of the nodal point.
        /// <summary>
        /// Set by AddNodes to k - 1 when the tube is walked forward and to k when it is walked
        /// backward.
        /// </summary>
        internal int ki;        // direction index upsream the nodal point.
        /// <summary>
        /// Set to k when walked forward and to k - 1 when walked backward, so a reversed tube with
        /// Nn = 3 gets k 3, 2, 1 and ko 2, 1, 0.
        /// </summary>
        internal int ko;        // direction index downstream the nodal point.
        /// <summary>
        /// Position of a neighbouring tube, i + offset and j + offset, from the offset chosen in
        /// AddNodes.
        /// </summary>
        internal int i2;
        internal int j2;
        /// <summary>
        /// Set only on the last node of a tube that has a following tube, pointing at that tube's
        /// first node; 0 means no link.
        /// </summary>
        internal int next_i;
        internal int next_j;
        internal int next_k;
        /// <summary>
        /// +1 or -1, matching the direction the tube was walked in.
        /// </summary>
        internal double kVer;
        internal double Q_ex;     // balance error.
        internal double Q_lat;
        internal double DP_FLD;
        internal double DP_straight;
        internal double DP_curves;
        internal bool isTubeInlet;
        internal bool isTubeOutlet;
        internal bool isFirstTube;
        internal bool isFinalTube;
        internal double x;        // x coordinate of the node.
        internal double y;        // y coordinate of the node. 
    }

    /// <summary>
    /// One fluid circuit whose nodes sit in a 1-based array of up to 10000 entries. The constructor
    /// fills slots 1 onward, so Node[0] stays null.
    /// </summary>
    internal class TYPE_LOOP
    {
        internal TYPE_LOOP()
        {
            for (int i = 1; i < Node.Length; i++)
            {
                Node[i] = new TYPE_NODE();
            }
        }
        /// <summary>
        /// Appends Nn nodes for one tube, with pos encoded as row * 1000 + column: 3005 gives
        /// column 5, row 3. flag is passed by ref and flipped at the end, so successive calls
        /// alternate the walking direction along k.
        /// </summary>
        internal void AddNodes(int pos, int Nn, ref bool flag)
        {
            int pos1 = pos % 1000;
            var e = pos / 1000;
            int s;
            int s1;
            int i2;
            int j2;
            int kiOffset;
            int koOffset;
            // For rows above the first, the neighbour lies one column over in the row direction
            // chosen by parity, or one row down at the edge column. E.g. evenRow = 1, row 3: (3 +
            // 1) % 2 = 0, so i2 = +1 unless the column is NH.
            if (Common.HXDATA.tubeArr == 0 && e > 1)
            {
                if ((e + Common.HXDATA.evenRow) % 2 == 0)
                {
                    if (pos1 < Common.HXDATA.NH)
                    {
                        i2 = 1;
                        j2 = 0;
                    }
                    else
                    {
                        i2 = 0;
                        j2 = -1;
                    }
                }
                else
                {
                    if (pos1 > 1)
                    {
                        i2 = -1;
                        j2 = 0;
                    }
                    else
                    {
                        i2 = 0;
                        j2 = -1;
                    }
                }
            }
            else
            {
                i2 = 0;
                j2 = 0;
            }
            double s2;
            // Forward walk gives k = 1..Nn with ki = k - 1 and ko = k; backward walk gives k =
            // Nn..1 with ki = k and ko = k - 1.
            if (flag)
            {
                s = 1;
                s1 = 1;
                s2 = 1;
                kiOffset = -1;
                koOffset = 0;
            }
            else
            {
                s = Nn;
                s1 = -1;
                s2 = -1;
                kiOffset = 0;
                koOffset = -1;
            }
            int ss1;
            for (ss1 = 1; ss1 <= Nn; ss1++)
            {
                Node[Active + ss1].seq = Active + ss1;
                Node[Active + ss1].i = pos1;
                Node[Active + ss1].j = e;
                Node[Active + ss1].k = s + (ss1 - 1) * s1;
                Node[Active + ss1].kVer = s2;
                Node[Active + ss1].ki = Node[Active + ss1].k + kiOffset;
                Node[Active + ss1].ko = Node[Active + ss1].k + koOffset;
                Node[Active + ss1].isTubeInlet = false;
                Node[Active + ss1].isTubeOutlet = false;
                Node[Active + ss1].isFirstTube = Common.isFirstTube;
                Node[Active + ss1].isFinalTube = false;
                Node[Active + ss1].i2 = Node[Active + ss1].i + i2;
                Node[Active + ss1].j2 = Node[Active + ss1].j + j2;
                Node[Active + ss1].next_i = 0;
                Node[Active + ss1].next_j = 0;
                Node[Active + ss1].next_k = 0;
                // Rows where (row + evenRow) is odd shift left by half a pitch. E.g. XH = 0.025,
                // column 2, row 2, evenRow = 1: (2 + 1) % 2 * 0.5 = 0.5, so x = 0.025 * 1.5 =
                // 0.0375.
                Node[Active + ss1].x = Common.HXDATA.XH * (pos1 - ((e + Common.HXDATA.evenRow) % 2 * 0.5));
                Node[Active + ss1].y = Common.HXDATA.XL * (e - 0.5);
            }
            // The shared Common.isFirstTube flag lets only the very first tube skip linking. Every
            // later call links the node before this tube, Node[Active] before the increment, to
            // the new first node, so a non-first call must come after at least one node exists.
            if (Common.isFirstTube)
            {
                Common.isFirstTube = false;
            }
            else
            {
                Node[Active].next_i = Node[Active + 1].i;
                Node[Active].next_j = Node[Active + 1].j;
                Node[Active].next_k = Node[Active + 1].ki;
            }
            // The endpoint flags are set after the loop because the loop resets them to false for
            // every node.
            Node[Active + 1].isTubeInlet = true;
            Node[Active + Nn].isTubeOutlet = true;
            Active = Active + Nn;
            // NN and Active both end up as the count of nodes filled so far, and NN is read
            // elsewhere as the last node's index.
            NN = Active;
            flag = !flag;
        }

        /// <summary>
        /// Index of the last filled node; TYPE_FLD outlet averages and CloseLoop rely on it.
        /// </summary>
        internal int NN;
        internal int Active;
        internal int ManyfoldI;
        internal int ManyfoldO;
        internal int String_Id;
        internal double DP_FLD;
        internal double m_fld_i;
        internal double K;
        internal double DP_inlet;
        internal double DP_straight;
        internal double DP_curves;
        internal double DP_outlet;

        internal readonly TYPE_NODE[] Node = new TYPE_NODE[10001];
    }

    /// <summary>
    /// Collection of up to 512 circuits in a 1-based array, with Active naming the circuit
    /// currently being built.
    /// </summary>
    internal class TYPE_LOOPS
    {
        internal int NL;
        internal int Active;
        /// <summary>
        /// Closes the previously active loop before switching to loop n and resetting its node
        /// counter. FirstLoop must be true before the first call, because the field starts false
        /// and Element[0] is never created. Since only the replaced loop is closed, the last loop
        /// needs its own CloseLoop call.
        /// </summary>
        internal void NewElement(int n)
        {
            if (!FirstLoop) CloseLoop(Active);
            FirstLoop = false;
            Active = n;
            Element[n].Active = 0;
        }

        /// <summary>
        /// Flags the last NW nodes, indices NN - NW + 1 through NN, as the final tube; e.g. NN = 30
        /// and NW = 6 flag nodes 25 to 30.
        /// </summary>
        internal void CloseLoop(int n)
        {
            for (int i = Element[n].NN - Common.HXDATA.NW + 1; i <= Element[n].NN; i++)
            {
                Element[n].Node[i].isFinalTube = true;
            }
        }

        internal TYPE_LOOPS()
        {
            for (int i = 1; i < Element.Length; i++)
            {
                Element[i] = new TYPE_LOOP();
            }
        }
        internal bool FirstLoop;
        /// <summary>
        /// Slot 0 is left null by the constructor, so valid loop indices are 1 to 512.
        /// </summary>
        internal readonly TYPE_LOOP[] Element = new TYPE_LOOP[513];
    }

    internal class TYPE_PAR_GAS
    {
        internal double Re;
        internal double Gmax;
        internal double rho;
        internal double rho2;
        internal double ai;
        internal double ao;
        internal double Cp;
    }
    internal class TYPE_PAR_FLD
    {
        internal double Re;
        internal double Pr;
        internal double Gr;
        internal double mu_b;
        internal double mu_w;
        internal double x;
        internal double lam;
        internal double rhoL;
        internal double rhoG;
        internal double muL;
        internal double muG;
        internal double q;
        internal double sigma;
        internal double G;
        internal double CpL;
        internal double CpG;
        internal double lamL;
        internal double lamG;
        internal double Pred;
        internal double Qex;
        internal double hLG;
        internal double DTwall;
    }
}
