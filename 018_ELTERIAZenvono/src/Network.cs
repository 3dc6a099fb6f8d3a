/*
 * Balances flow across a network in which each LOOPS element belongs to a string, is fed from an
 * inlet manifold and drains into an outlet manifold. setup must run first. It builds one stream
 * per loop, inlet and outlet combination, sorts the streams' manifold positions into segments, and
 * fills 0/±1 incidence vectors (stream_vers) that map stream flows onto every pipe, manifold
 * segment and loop. solve then iterates: element flows come from dot products with mdots, pressure
 * drops and flow slopes come from those flows, and stream.update_mdot moves each stream toward the
 * mean pressure drop while holding the total flow fixed. All state lives in static arrays and the
 * static NTW instance, indexed from 1, and results are written back into LOOPS, FLD and HXDATA.
 */
using System;

using static ELTERIA.Zenvono.Common;

namespace ELTERIA.Zenvono
{
    // *-------------------------------------------------------------------------*
    // *
    // Class NETWORK
    // *
    // *-------------------------------------------------------------------------*
    class Network
    {
        /// <summary>
        /// Type 1 means a single inlet per string, placed just past one end of the inlet manifold.
        /// Types 2 and 3 spread n_of_inlets_per_string inlets evenly along the manifold (see
        /// setup).
        /// </summary>
        internal int manyfold_in_type;
        internal int manyfold_out_type;

        internal int n_of_strings;
        internal int n_of_streams;
        /// <summary>
        /// setup forces this to 1 when the matching manyfold type is 1. Otherwise it must be set
        /// before setup, and it can be at most 3 because inlets_per_string and outlets_per_string
        /// have indices 1..3.
        /// </summary>
        internal int n_of_inlets_per_string;
        internal int n_of_outlets_per_string;
        /// <summary>
        /// setup copies this from HXDATA.FldInlet. It also places a type-1 outlet at the opposite
        /// end.
        /// </summary>
        internal int inlet_pos; // 0: left, 1: right

        /// <summary>
        /// Per-string tables indexed 1..10 by string id. loops_per_string[s, n] holds the LOOPS
        /// index of the n-th loop in string s and is filled by calc_n_of_streams.
        /// </summary>
        internal readonly int[] n_of_loops_per_string = new int[11];
        internal readonly int[] n_of_xi_per_string = new int[11];
        internal readonly int[] n_of_xo_per_string = new int[11];
        internal readonly int[,] loops_per_string = new int[11, 1001];
        /// <summary>
        /// Sorted, distinct manifold positions of each string. Each consecutive pair bounds one
        /// manifold segment.
        /// </summary>
        internal readonly double[,] xi_per_string = new double[11, 1001];
        internal readonly double[,] xo_per_string = new double[11, 1001];

        internal readonly double[] xMinIn = new double[11];
        internal readonly double[] xMaxIn = new double[11];
        internal readonly double[] yMinIn = new double[11];
        internal readonly double[] yMaxIn = new double[11];

        internal readonly double[] xMinOut = new double[11];
        internal readonly double[] xMaxOut = new double[11];
        internal readonly double[] yMinOut = new double[11];
        internal readonly double[] yMaxOut = new double[11];

        /// <summary>
        /// setup treats MIX0 and MILen as the start and length of a string's inlet manifold along x
        /// when it places inlets. MOX0 and MOLen play the same role for the outlet manifold.
        /// </summary>
        internal readonly double[] MILen = new double[11];
        internal readonly double[] MOLen = new double[11];
        internal readonly double[] MIX0 = new double[11];
        internal readonly double[] MOX0 = new double[11];

        public Network()
        {
        }

        /// <summary>
        /// Shared instance. setup and solve read and write fields through NTW, so the instance
        /// methods are meant to run on it.
        /// </summary>
        internal static readonly Network NTW = new Network();
        /// <summary>
        /// Static, so every instance shares these arrays. They are used from index 1 on.
        /// </summary>
        internal static readonly stream[] streams = new stream[1001];
        internal static readonly segment[,] segs_in_per_string = new segment[11, 1001];
        internal static readonly int[] n_of_segs_in_per_string = new int[11];

        internal static readonly segment[,] segs_out_per_string = new segment[11, 1001];
        internal static readonly int[] n_of_segs_out_per_string = new int[101];

        internal static readonly segment[,] inlets_per_string = new segment[11, 4];
        internal static readonly segment[,] outlets_per_string = new segment[11, 4];

        /// <summary>
        /// circuits[i] stands for LOOPS element i and is used only for its stream_vers, which marks
        /// the streams that pass through that loop.
        /// </summary>
        internal static readonly segment[] circuits = new segment[513];
        /// <summary>
        /// mdots[k] is the current flow of stream k and is the unknown the iteration adjusts.
        /// </summary>
        internal static readonly double[] mdots = new double[1001];

        /// <summary>
        /// errDP is the largest |dDP| over all streams from the last stream.update_mdot; solve
        /// stops once it falls below 0.01. exception is set when the iteration runs out of steps or
        /// a flow turns negative, while halt is set only in the latter case and stops the loop.
        /// </summary>
        internal double errDP;
        internal int max_iter;
        internal int iter;
        internal bool exception;
        internal bool halt;

        static Network()
        {
            // Fills every slot from index 1 with a new object, so later code can write fields
            // directly. Index 0 stays null because every loop in this file starts at 1.
            for (int i = 1; i < segs_in_per_string.GetLength(0); i++)
            {
                for (int j = 1; j < segs_in_per_string.GetLength(1); j++)
                {
                    segs_in_per_string[i, j] = new segment();
                }
            }

            for (int i = 1; i < segs_out_per_string.GetLength(0); i++)
            {
                for (int j = 1; j < segs_out_per_string.GetLength(1); j++)
                {
                    segs_out_per_string[i, j] = new segment();
                }
            }

            for (int i = 1; i < inlets_per_string.GetLength(0); i++)
            {
                for (int j = 1; j < inlets_per_string.GetLength(1); j++)
                {
                    inlets_per_string[i, j] = new segment();
                }
            }

            for (int i = 1; i < outlets_per_string.GetLength(0); i++)
            {
                for (int j = 1; j < outlets_per_string.GetLength(1); j++)
                {
                    outlets_per_string[i, j] = new segment();
                }
            }

            for (int i = 1; i < streams.Length; i++)
            {
                streams[i] = new stream();
            }

            for (int i = 1; i < circuits.Length; i++)
            {
                circuits[i] = new segment();
            }
        }

        // *--------------------------------------------------------------------------
        internal int calc_n_of_streams()
        {
            int calc_n_of_streams_result;

            // Cleared because the counts are incremented below. Without this, a second setup call
            // would add onto the old counts.
            System.Array.Clear(n_of_loops_per_string, 0, n_of_loops_per_string.Length);
            for (int i = 1; i <= LOOPS.NL; i++)
            {
                // A loop whose String_Id exceeds n_of_strings is still listed here, but it adds no
                // streams below.
                n_of_loops_per_string[LOOPS.Element[i].String_Id] = n_of_loops_per_string[LOOPS.Element[i].String_Id] + 1;
                loops_per_string[LOOPS.Element[i].String_Id, n_of_loops_per_string[LOOPS.Element[i].String_Id]] = i;
            }

            int ns = 0;
            for (int i = 1; i <= n_of_strings; i++)
            {
                // Each loop gets one stream per inlet-outlet pair. Example: two strings with 3 and
                // 4 loops, 2 inlets and 1 outlet give (3+4)*2*1 = 14 streams.
                ns = ns + n_of_loops_per_string[i] * n_of_inlets_per_string * n_of_outlets_per_string;
            }
            calc_n_of_streams_result = ns;

            return calc_n_of_streams_result;
        }

        // *--------------------------------------------------------------------------
        internal void calc_xi_per_string()
        {
            {
                int ntot;

                var nStrings = n_of_strings;
                // xv is a scratch list that add_to_stack keeps sorted from index 1. It is reused
                // for each string, and resetting ntot makes its old entries irrelevant.
                double[] xv = new double[1001];
                for (int i = 1; i <= nStrings; i++)
                {
                    ntot = 0;
                    // Reads its own n_of_strings but NTW.n_of_streams, which is consistent only
                    // when called on NTW, as setup does.
                    var nStreams = NTW.n_of_streams;
                    for (int k = 1; k <= nStreams; k++)
                    {
                        if (streams[k].string_id == i)
                        {
                            // Both the loop entry and its inlet are added, so the list holds every
                            // point where flow joins or leaves the manifold. Equal positions are
                            // kept once.
                            add_to_stack(ref ntot, xv, streams[k].x_in);
                            add_to_stack(ref ntot, xv, streams[k].x_inlet);
                        }
                    }
                    n_of_xi_per_string[i] = ntot;
                    for (int j = 1; j <= ntot; j++)
                    {
                        xi_per_string[i, j] = xv[j];
                    }
                    // ntot points bound ntot-1 segments. With 0 or 1 points the loop below does
                    // nothing.
                    n_of_segs_in_per_string[i] = ntot - 1;
                    var nSegs = ntot - 1;
                    for (int j = 1; j <= nSegs; j++)
                    {
                        // Example: points 0.0, 0.5 and 1.2 give segments with x 0.25 and 0.85 and
                        // len 0.5 and 0.7. x is later tested against stream spans in
                        // streams_vs_segments.
                        segs_in_per_string[i, j].x = 0.5 * (xi_per_string[i, j] + xi_per_string[i, j + 1]);
                        segs_in_per_string[i, j].len = Math.Abs(xi_per_string[i, j] - xi_per_string[i, j + 1]);
                    }
                }
            }
        }

        // *--------------------------------------------------------------------------
        internal void calc_xo_per_string()
        {
            {
                int ntot;

                var nStrings = n_of_strings;
                double[] xv = new double[1001];

                for (int i = 1; i <= nStrings; i++)
                {
                    ntot = 0;

                    var nStreams = NTW.n_of_streams;
                    for (int k = 1; k <= nStreams; k++)
                    {
                        if (streams[k].string_id == i)
                        {
                            // Same procedure as calc_xi_per_string, but on loop exits and outlet
                            // positions, and it feeds segs_out_per_string.
                            add_to_stack(ref ntot, xv, streams[k].x_out);
                            add_to_stack(ref ntot, xv, streams[k].x_outlet);
                        }
                    }

                    n_of_xo_per_string[i] = ntot;

                    for (int j = 1; j <= ntot; j++)
                    {
                        xo_per_string[i, j] = xv[j];
                    }

                    n_of_segs_out_per_string[i] = ntot - 1;

                    var nSegs = ntot - 1;

                    for (int j = 1; j <= nSegs; j++)
                    {
                        segs_out_per_string[i, j].x = 0.5 * (xo_per_string[i, j] + xo_per_string[i, j + 1]);
                        segs_out_per_string[i, j].len = Math.Abs(xo_per_string[i, j] - xo_per_string[i, j + 1]);
                    }
                }
            }
        }
        //
        // *--------------------------------------------------------------------------
        internal void setup()
        {

            // The order below matters: counts first, then streams, then the sorted positions and
            // segments, then the incidence vectors, and last the element data.
            NTW.inlet_pos = HXDATA.FldInlet;
            // Type 1 forces a single inlet; other types keep the preset n_of_inlets_per_string.
            if (NTW.manyfold_in_type == 1)
            {
                NTW.n_of_inlets_per_string = 1;
            }
            if (NTW.manyfold_out_type == 1)
            {
                NTW.n_of_outlets_per_string = 1;
            }
            // calc_n_of_streams also refills n_of_loops_per_string and loops_per_string, which the
            // loop below reads.
            NTW.n_of_streams = NTW.calc_n_of_streams();


            // k numbers streams string by string, then loop, then inlet, then outlet. This matches
            // the count from calc_n_of_streams, so k ends at n_of_streams.
            int k = 0;

            for (int i = 1; i <= NTW.n_of_strings; i++)
            {
                for (int j = 1; j <= NTW.n_of_loops_per_string[i]; j++)
                {
                    for (int ni = 1; ni <= NTW.n_of_inlets_per_string; ni++)
                    {
                        for (int no = 1; no <= NTW.n_of_outlets_per_string; no++)
                        {

                            k++;
                            streams[k].string_id = i;
                            streams[k].circuit_id = NTW.loops_per_string[i, j];
                            streams[k].inlet_id = ni;
                            streams[k].outlet_id = no;
                            // Reset because streams_vs_segments increments these counts, and the
                            // static streams may still hold values from an earlier setup.
                            streams[k].n_seg_in = 0;
                            streams[k].n_seg_out = 0;
                            // dm is the previous correction that stream.update_mdot relaxes
                            // against, so it starts at zero.
                            streams[k].dm = 0.0;
                            // Starts with an even split of HXDATA.m_fld_i over all streams.
                            // stream.update_mdot keeps this total.
                            mdots[k] = HXDATA.m_fld_i / NTW.n_of_streams;

                            // A stream enters at the loop's first node and leaves at its last
                            // node, Node[NN].
                            streams[k].x_in = LOOPS.Element[streams[k].circuit_id].Node[1].x;
                            streams[k].x_out = LOOPS.Element[streams[k].circuit_id].Node[LOOPS.Element[streams[k].circuit_id].NN].x;

                            if (NTW.manyfold_in_type == 2 || NTW.manyfold_in_type == 3)
                            {
                                // Example: MIX0 = 0, MILen = 1 and 3 inlets place the inlets at
                                // 0.25, 0.5 and 0.75.
                                streams[k].x_inlet = NTW.MIX0[i] + ni * NTW.MILen[i] / (NTW.n_of_inlets_per_string + 1);
                            }
                            else if (NTW.manyfold_in_type == 1)
                            {
                                // The single inlet sits 0.1 past the left or right end of the
                                // manifold. For any other type or inlet_pos value, x_inlet keeps
                                // whatever the stream already held.
                                if (NTW.inlet_pos == 0) // left
                                {
                                    streams[k].x_inlet = -0.1 + NTW.MIX0[i];
                                }
                                else if (NTW.inlet_pos == 1) // right
                                {
                                    streams[k].x_inlet = 0.1 + NTW.MIX0[i] + NTW.MILen[i];
                                }
                            }

                            if (NTW.manyfold_out_type == 2 || NTW.manyfold_out_type == 3)
                            {
                                // This uses the outlet index and outlet count to place the drain
                                // points.
                                streams[k].x_outlet = NTW.MOX0[i] + no * NTW.MOLen[i] / (NTW.n_of_outlets_per_string + 1);
                            }
                            else if (NTW.manyfold_out_type == 1)
                            {
                                // The single outlet goes to the end opposite inlet_pos. A right
                                // inlet puts it 0.1 before MOX0; a left inlet puts it 0.1 past
                                // MOX0 + MOLen.
                                if (NTW.inlet_pos == 1) // right
                                {
                                    streams[k].x_outlet = -0.1 + NTW.MOX0[i];
                                }
                                else if (NTW.inlet_pos == 0) // left
                                {
                                    streams[k].x_outlet = 0.1 + NTW.MOX0[i] + NTW.MOLen[i];
                                }
                            }


                        }
                    }
                }
            }

            // These two calls must follow the stream loop, because they sort the x_in, x_inlet,
            // x_out and x_outlet values just set.
            NTW.calc_xi_per_string();
            NTW.calc_xo_per_string();

            // streams_vs_segments needs the segment midpoints from the two calls above. The other
            // two builders need the finished stream list.
            streams_vs_segments();

            inlets_and_outlets();
            network_circuits();

            for (int i = 1; i <= NTW.n_of_strings; i++)
            {
                for (int j = 1; j <= NTW.n_of_inlets_per_string; j++)
                {
                    // Pipe j of every string takes the length HXDATA.I_Pipe_Len[j]. A is computed
                    // as a fixed factor times di squared.
                    inlets_per_string[i, j].di = HXDATA.dPipei;
                    inlets_per_string[i, j].len = HXDATA.I_Pipe_Len[j];
                    inlets_per_string[i, j].A = 0.78540425 * Math.Pow(inlets_per_string[i, j].di, 2.0);
                    // Inlet-side parts take rho from the HXDATA *_fld_i values, and outlet-side
                    // parts from the *_fld_o values.
                    inlets_per_string[i, j].rho = pFLD.rhoL(HXDATA.T_fld_i, HXDATA.P_fld_i, HXDATA.X_fld_i);
                }
                for (int j = 1; j <= NTW.n_of_outlets_per_string; j++)
                {
                    outlets_per_string[i, j].di = HXDATA.dPipeo;
                    outlets_per_string[i, j].len = HXDATA.O_Pipe_Len[j];
                    outlets_per_string[i, j].A = 0.78540425 * Math.Pow(outlets_per_string[i, j].di, 2.0);
                    outlets_per_string[i, j].rho = pFLD.rhoL(HXDATA.T_fld_o, HXDATA.P_fld_o, HXDATA.X_fld_o);
                }

                // Manifold segments keep the len set in calc_xi_per_string and calc_xo_per_string;
                // only di, A and rho are set here.
                for (int j = 1; j <= n_of_segs_in_per_string[i]; j++)
                {
                    segs_in_per_string[i, j].di = HXDATA.dMi;
                    segs_in_per_string[i, j].A = 0.78540425 * Math.Pow(segs_in_per_string[i, j].di, 2.0);
                    segs_in_per_string[i, j].rho = pFLD.rhoL(HXDATA.T_fld_i, HXDATA.P_fld_i, HXDATA.X_fld_i);
                }
                for (int j = 1; j <= n_of_segs_out_per_string[i]; j++)
                {
                    segs_out_per_string[i, j].di = HXDATA.dMo;
                    segs_out_per_string[i, j].A = 0.78540425 * Math.Pow(segs_out_per_string[i, j].di, 2.0);
                    segs_out_per_string[i, j].rho = pFLD.rhoL(HXDATA.T_fld_o, HXDATA.P_fld_o, HXDATA.X_fld_o);
                }
            }
        }

        // *--------------------------------------------------------------------------
        internal void solve(int nIter)
        {
            // Runs the balancing iteration up to max_iter times, then writes loop flows and node
            // pressures back into FLD and each stream's inlet and outlet pressure drops back into
            // LOOPS.
            NTW.errDP = 1.0e+09;




            NTW.max_iter = 10;
            NTW.exception = false;
            NTW.halt = false;

            int i;
            // calc start K factors
            for (i = 1; i <= LOOPS.NL; i++)
            {
                // Each loop's K is fixed here from the DP_FLD and m_fld_i it holds on entry, so
                // update_DP can later compute DP_FLD = K * m_fld_i^2 for new flows. m_fld_i must
                // be nonzero.
                LOOPS.Element[i].K = LOOPS.Element[i].DP_FLD / Math.Pow(LOOPS.Element[i].m_fld_i, 2.0);
            }

            for (i = 1; i <= NTW.max_iter; i++)
            {
                NTW.iter = i;
                // Each step computes element flows and f from the current mdots, then pressure
                // drops and K values from those, then the flow correction, which also recomputes
                // errDP.
                update_mdot();
                update_DP();
                stream.update_mdot();

                // halt is raised by stream.update_mdot when a flow goes negative. The loop then
                // stops with that flow already stored.
                if (Math.Abs(NTW.errDP) < 1.0e-02 || NTW.halt) break;
            }

            // A for loop that ends without break leaves i at max_iter + 1, so this test marks
            // non-convergence.
            if (i > NTW.max_iter)
            {
                NTW.exception = true;
            }

            for (i = 1; i <= LOOPS.NL; i++)
            {
                // Recomputed from the final mdots, because the last stream.update_mdot changed
                // them after update_mdot set m_fld_i.
                LOOPS.Element[i].m_fld_i = DOT_PRODUCT(mdots, circuits[i].stream_vers, NTW.n_of_streams);
                for (int j = 1; j <= LOOPS.Element[i].NN; j++)
                {
                    // Each node's flow is the loop flow times the node's kVer, and m_old is set to
                    // the same value.
                    FLD.m_new[LOOPS.Element[i].Node[j].i, LOOPS.Element[i].Node[j].j, LOOPS.Element[i].Node[j].ki] = LOOPS.Element[i].m_fld_i * LOOPS.Element[i].Node[j].kVer;
                    FLD.m_old[LOOPS.Element[i].Node[j].i, LOOPS.Element[i].Node[j].j, LOOPS.Element[i].Node[j].ki] = FLD.m_new[LOOPS.Element[i].Node[j].i, LOOPS.Element[i].Node[j].j, LOOPS.Element[i].Node[j].ki];
                }
                for (int j = 1; j <= LOOPS.Element[i].NN; j++)
                {
                    // Nodes are walked in order, and each node's ko pressure is its ki pressure
                    // minus its DP_FLD. A node's ki cell must therefore hold a pressure before the
                    // walk reaches it.
                    FLD.P_new[LOOPS.Element[i].Node[j].i, LOOPS.Element[i].Node[j].j, LOOPS.Element[i].Node[j].ko] = FLD.P_new[LOOPS.Element[i].Node[j].i, LOOPS.Element[i].Node[j].j, LOOPS.Element[i].Node[j].ki] - LOOPS.Element[i].Node[j].DP_FLD;

                    if (LOOPS.Element[i].Node[j].isTubeOutlet && !LOOPS.Element[i].Node[j].isFinalTube)
                    {
                        // At a tube outlet that is not the final tube, the pressure is copied to
                        // the cell named by next_i, next_j and next_k, so the chain continues into
                        // the next tube.
                        FLD.P_new[LOOPS.Element[i].Node[j].next_i, LOOPS.Element[i].Node[j].next_j, LOOPS.Element[i].Node[j].next_k] = FLD.P_new[LOOPS.Element[i].Node[j].i, LOOPS.Element[i].Node[j].j, LOOPS.Element[i].Node[j].ko];
                    }

                }
            }

            for (i = 1; i <= NTW.n_of_streams; i++)
            {
                // With several inlets or outlets per string, several streams share one circuit,
                // and the last stream written sets its values.
                LOOPS.Element[streams[i].circuit_id].DP_inlet = streams[i].DP_inlet;
                LOOPS.Element[streams[i].circuit_id].DP_outlet = streams[i].DP_outlet;
            }
        }

        // *--------------------------------------------------------------------------
        private static double DOT_PRODUCT(double[] a, double[] b, int lastIndex)
        {
            // Sums a[i]*b[i] for i = 1..lastIndex, skipping index 0 to match the 1-based arrays.
            // With stream_vers as b, it gives the net signed flow through an element.
            double DOT_PRODUCT_result = 0;

            for (int i = 1; i <= lastIndex; i++)
            {
                DOT_PRODUCT_result = DOT_PRODUCT_result + a[i] * b[i];
            }

            return DOT_PRODUCT_result;
        }

        // *--------------------------------------------------------------------------
        private static void update_mdot()
        {
            {
                for (int i = 1; i <= NTW.n_of_strings; i++)
                {
                    for (int j = 1; j <= NTW.n_of_inlets_per_string; j++)
                    {
                        inlets_per_string[i, j].mdot = DOT_PRODUCT(mdots, inlets_per_string[i, j].stream_vers, NTW.n_of_streams);
                        // XFLD.Re and XFLD.Pr are shared fields set right before each fFLDFun()
                        // call, so each element's f follows from the values set just above it.
                        XFLD.Re = inlets_per_string[i, j].mdot / inlets_per_string[i, j].A * inlets_per_string[i, j].di / pFLD.muL(HXDATA.T_fld_i, HXDATA.P_fld_i, HXDATA.X_fld_i);
                        XFLD.Pr = pFLD.PrL(HXDATA.T_fld_i, HXDATA.P_fld_i, HXDATA.X_fld_i);
                        inlets_per_string[i, j].f = fFLDFun();
                    }
                    for (int j = 1; j <= NTW.n_of_outlets_per_string; j++)
                    {
                        outlets_per_string[i, j].mdot = DOT_PRODUCT(mdots, outlets_per_string[i, j].stream_vers, NTW.n_of_streams);
                        XFLD.Re = outlets_per_string[i, j].mdot / outlets_per_string[i, j].A * outlets_per_string[i, j].di / pFLD.muL(HXDATA.T_fld_o, HXDATA.P_fld_o, HXDATA.X_fld_o);
                        XFLD.Pr = pFLD.PrL(HXDATA.T_fld_o, HXDATA.P_fld_o, HXDATA.X_fld_o);
                        outlets_per_string[i, j].f = fFLDFun();
                    }
                    // incoming manyfold elements
                    for (int j = 1; j <= n_of_segs_in_per_string[i]; j++)
                    {
                        segs_in_per_string[i, j].mdot = DOT_PRODUCT(mdots, segs_in_per_string[i, j].stream_vers, NTW.n_of_streams);
                        // A manifold segment's flow can be negative because stream_vers holds −1
                        // entries. Its magnitude is therefore used, and the value is held at no
                        // less than 10.
                        XFLD.Re = Math.Abs(segs_in_per_string[i, j].mdot) / segs_in_per_string[i, j].A * segs_in_per_string[i, j].di / pFLD.muL(HXDATA.T_fld_i, HXDATA.P_fld_i, HXDATA.X_fld_i);
                        XFLD.Re = Math.Max(XFLD.Re, 10.0);
                        XFLD.Pr = pFLD.PrL(HXDATA.T_fld_i, HXDATA.P_fld_i, HXDATA.X_fld_i);
                        segs_in_per_string[i, j].f = fFLDFun();
                    }
                    // outgoing manyfold elements
                    for (int j = 1; j <= n_of_segs_out_per_string[i]; j++)
                    {
                        segs_out_per_string[i, j].mdot = DOT_PRODUCT(mdots, segs_out_per_string[i, j].stream_vers, NTW.n_of_streams);
                        XFLD.Re = Math.Abs(segs_out_per_string[i, j].mdot) / segs_out_per_string[i, j].A * segs_out_per_string[i, j].di / pFLD.muL(HXDATA.T_fld_o, HXDATA.P_fld_o, HXDATA.X_fld_o);
                        XFLD.Re = Math.Max(XFLD.Re, 10.0);
                        XFLD.Pr = pFLD.PrL(HXDATA.T_fld_o, HXDATA.P_fld_o, HXDATA.X_fld_o);
                        segs_out_per_string[i, j].f = fFLDFun();
                    }
                    for (int j = 1; j <= LOOPS.NL; j++)
                    {
                        // m_fld_i set here feeds DP_FLD in update_DP. It sits inside the string
                        // loop, so it is recomputed once per string with the same result.
                        LOOPS.Element[j].m_fld_i = DOT_PRODUCT(mdots, circuits[j].stream_vers, NTW.n_of_streams);
                    }
                }
            }
        }

        // *--------------------------------------------------------------------------
        private static void update_DP()
        {
            {
                double mdot_net;

                for (int i = 1; i <= NTW.n_of_strings; i++)
                {
                    for (int j = 1; j <= NTW.n_of_inlets_per_string; j++)
                    {
                        // Pipes get HXDATA.zPipes as the extra loss term, while manifold segments
                        // get 0. calc_DP also sets each element's K, which stream.calc_K reads.
                        inlets_per_string[i, j].calc_DP(HXDATA.zPipes);
                    }
                    for (int j = 1; j <= NTW.n_of_outlets_per_string; j++)
                    {
                        outlets_per_string[i, j].calc_DP(HXDATA.zPipes);
                    }
                    for (int j = 1; j <= n_of_segs_in_per_string[i]; j++)
                    {
                        segs_in_per_string[i, j].calc_DP(0.0);
                    }
                    for (int j = 1; j <= n_of_segs_out_per_string[i]; j++)
                    {
                        segs_out_per_string[i, j].calc_DP(0.0);
                    }
                }
                for (int i = 1; i <= LOOPS.NL; i++)
                {
                    // Uses the K fixed at the start of solve, so loop DP scales with the square of
                    // the current flow.
                    LOOPS.Element[i].DP_FLD = LOOPS.Element[i].K * (LOOPS.Element[i].m_fld_i * LOOPS.Element[i].m_fld_i);
                }
                {
                    // calculate total DP[i]
                    mdot_net = 0.0;
                    // Despite its name, mdot_net here collects stream pressure drops, not flows.
                    for (int i = 1; i <= NTW.n_of_streams; i++)
                    {
                        // Passes the stream's own index, which calc_DP uses to read this stream's
                        // sign in each segment's stream_vers.
                        streams[i].calc_DP(i);
                        streams[i].calc_K();
                        mdot_net = mdot_net + streams[i].DP;
                    }
                    // The mean stream DP becomes the common target that every stream is pushed
                    // toward in stream.update_mdot.
                    HXDATA.DP_fld = mdot_net / NTW.n_of_streams;
                }
            }
        }

        // *--------------------------------------------------------------------------
        static void network_circuits()
        {
            {
                for (int i = 1; i <= LOOPS.NL; i++)
                {
                    // Cleared first so a rerun of setup leaves no marks from earlier streams.
                    // Stream k is then marked with 1.0 in the circuit its circuit_id names.
                    System.Array.Clear(circuits[i].stream_vers, 0, circuits[i].stream_vers.Length);
                    for (int k = 1; k <= NTW.n_of_streams; k++)
                    {
                        if (streams[k].circuit_id == i)
                        {
                            circuits[i].stream_vers[k] = 1.0;
                        }
                    }
                }
            }
        }

        // *--------------------------------------------------------------------------
        static void inlets_and_outlets()
        {
            {
                for (int i = 1; i <= NTW.n_of_strings; i++)
                {
                    for (int j = 1; j <= NTW.n_of_inlets_per_string; j++)
                    {
                        // Inlet pipe j of string i collects every stream of that string whose
                        // inlet_id is j; outlets below use outlet_id the same way.
                        System.Array.Clear(inlets_per_string[i, j].stream_vers, 0, inlets_per_string[i, j].stream_vers.Length);
                        for (int k = 1; k <= NTW.n_of_streams; k++)
                        {
                            if (streams[k].string_id == i && streams[k].inlet_id == j)
                            {
                                inlets_per_string[i, j].stream_vers[k] = 1.0;
                            }
                        }
                    }
                    for (int j = 1; j <= NTW.n_of_outlets_per_string; j++)
                    {
                        System.Array.Clear(outlets_per_string[i, j].stream_vers, 0, outlets_per_string[i, j].stream_vers.Length);
                        for (int k = 1; k <= NTW.n_of_streams; k++)
                        {
                            if (streams[k].string_id == i && streams[k].outlet_id == j)
                            {
                                outlets_per_string[i, j].stream_vers[k] = 1.0;
                            }
                        }
                    }
                }
            }
        }

        // *--------------------------------------------------------------------------
        static void streams_vs_segments()
        {
            {

                for (int i = 1; i <= NTW.n_of_strings; i++)
                {
                    for (int j = 1; j <= n_of_segs_in_per_string[i]; j++)
                    {
                        // A segment lies on a stream's manifold path when its midpoint falls
                        // strictly between the loop entry x_in and the inlet x_inlet. Its id then
                        // goes into seg_in_id for stream.calc_DP.
                        System.Array.Clear(segs_in_per_string[i, j].stream_vers, 0, segs_in_per_string[i, j].stream_vers.Length);
                        for (int k = 1; k <= NTW.n_of_streams; k++)
                        {
                            // Example: an inlet at 0.5 and loop entries at 0.25 and 0.75 give
                            // segments at 0.375 and 0.625. The first gets +1 from the stream
                            // entering at 0.25 and the second gets −1 from the one at 0.75, so the
                            // two flows carry opposite signs in segment mdot.
                            if (streams[k].string_id == i && segs_in_per_string[i, j].x > Math.Min(streams[k].x_in, streams[k].x_inlet) && segs_in_per_string[i, j].x < Math.Max(streams[k].x_in, streams[k].x_inlet))
                            {
                                // inlet in the right direction
                                if (streams[k].x_in < streams[k].x_inlet)
                                {
                                    segs_in_per_string[i, j].stream_vers[k] = 1.0;

                                }
                                // inlet in the wrong direction
                                else
                                {
                                    segs_in_per_string[i, j].stream_vers[k] = -1.0;
                                }
                                streams[k].n_seg_in = streams[k].n_seg_in + 1;
                                // seg_in_id has room for entries 1..512.
                                streams[k].seg_in_id[streams[k].n_seg_in] = j;
                            }
                        }
                    }
                    for (int j = 1; j <= n_of_segs_out_per_string[i]; j++)
                    {
                        System.Array.Clear(segs_out_per_string[i, j].stream_vers, 0, segs_out_per_string[i, j].stream_vers.Length);
                        for (int k = 1; k <= NTW.n_of_streams; k++)
                        {
                            // The sign test is reversed for outlets: the coefficient is +1 when
                            // the loop exit lies to the right of the outlet.
                            if (streams[k].string_id == i && segs_out_per_string[i, j].x > Math.Min(streams[k].x_out, streams[k].x_outlet) && segs_out_per_string[i, j].x < Math.Max(streams[k].x_out, streams[k].x_outlet))
                            {
                                // outlet in the right direction
                                if (streams[k].x_out > streams[k].x_outlet)
                                {
                                    segs_out_per_string[i, j].stream_vers[k] = 1.0;

                                }
                                // outlet in the wrong direction
                                else
                                {
                                    segs_out_per_string[i, j].stream_vers[k] = -1.0;
                                }
                                streams[k].n_seg_out = streams[k].n_seg_out + 1;
                                streams[k].seg_out_id[streams[k].n_seg_out] = j;
                            }
                        }
                    }
                }
            }
        }

        // *--------------------------------------------------------------------------
        static void add_to_stack(ref int ntot, double[] xv, double x)
        {
            // Inserts x into xv[1..ntot], which stays sorted ascending without repeats, and
            // increments ntot only when x is new.
            if (ntot == 0)
            {
                ntot = 1;
                xv[1] = x;
                return;
            }
            if (ntot == 1)
            {
                // With one entry, an x equal to xv[1] falls through both branches and is dropped.
                if (x < xv[1])
                {
                    ntot = 2;
                    xv[2] = xv[1];
                    xv[1] = x;
                }
                else if (x > xv[1])
                {
                    ntot = 2;
                    xv[2] = x;
                }
                return;
            }
            if (x < xv[1])
            {
                // Shifts the entries right by one to free xv[1].
                System.Array.Copy(xv, 1, xv, 2, ntot);

                xv[1] = x;
                ntot = ntot + 1;
                return;
            }
            if (x > xv[ntot])
            {
                xv[ntot + 1] = x;
                ntot = ntot + 1;
                return;
            }
            // Finds the gap where xv[i] < x < xv[i+1]; an x equal to an entry matches no gap and
            // is dropped. Example: xv = 1, 3 with ntot = 2 and x = 2 fits at i = 1, so 3 moves to
            // xv[3], xv[2] becomes 2 and ntot becomes 3.
            for (int i = 1; i <= ntot - 1; i++)
            {
                if (x < xv[i + 1] && x > xv[i])
                {
                    System.Array.Copy(xv, i + 1, xv, i + 2, ntot);

                    xv[i + 1] = x;
                    ntot = ntot + 1;
                    break;
                }
            }
        }
    }

    // *-------------------------------------------------------------------------*
    // *
    // Class STREAM
    // *
    // *-------------------------------------------------------------------------*
    class stream
    {
        internal int string_id;
        internal int circuit_id;
        internal int inlet_id;
        internal int outlet_id;
        internal int n_seg_in;
        internal int n_seg_out;
        readonly internal int[] seg_in_id = new int[513];
        readonly internal int[] seg_out_id = new int[513];
        internal double dm;
        internal double x_in;
        internal double x_inlet;
        internal double x_out;
        internal double x_outlet;
        internal double DP;
        internal double DP_inlet;
        internal double DP_outlet;
        internal double dDP;
        internal double K;

        // *--------------------------------------------------------------------------
        internal void calc_DP(int n)
        {
            // The stream's total DP is the loop DP_FLD plus its inlet and outlet pipe DPs plus the
            // DP of each manifold segment on its path.
            DP = LOOPS.Element[circuit_id].DP_FLD;
            DP_inlet = Network.inlets_per_string[string_id, inlet_id].DP;
            DP_outlet = Network.outlets_per_string[string_id, outlet_id].DP;

            for (int i = 1; i <= n_seg_in; i++)
            {
                // Segment DP comes from mdot squared and so carries no direction, which is why the
                // sign of this stream's signed segment flow is reapplied. A segment whose net flow
                // opposes the stream lowers its DP, and zero flow adds nothing.
                double mdot = Network.segs_in_per_string[string_id, seg_in_id[i]].stream_vers[n] * Network.segs_in_per_string[string_id, seg_in_id[i]].mdot;

                DP_inlet = DP_inlet + Math.Abs(Network.segs_in_per_string[string_id, seg_in_id[i]].DP) * Math.Sign(mdot);

            }
            for (int i = 1; i <= n_seg_out; i++)
            {
                double mdot = Network.segs_out_per_string[string_id, seg_out_id[i]].stream_vers[n] * Network.segs_out_per_string[string_id, seg_out_id[i]].mdot;

                DP_outlet = DP_outlet + Math.Abs(Network.segs_out_per_string[string_id, seg_out_id[i]].DP) * Math.Sign(mdot);

            }

            DP = DP + DP_inlet + DP_outlet;
        }

        // *--------------------------------------------------------------------------
        internal void calc_K()
        {
            // Sums the slopes of each part of DP with respect to flow. The loop term DP_FLD = K
            // m^2 has slope 2 DP_FLD / m; for example, 2*200/0.5 = 800. Each segment's K already
            // holds |dDP/dmdot| from segment.calc_DP.
            K = 2.0 * LOOPS.Element[circuit_id].DP_FLD / LOOPS.Element[circuit_id].m_fld_i + Network.inlets_per_string[string_id, inlet_id].K + Network.outlets_per_string[string_id, outlet_id].K;
            for (int i = 1; i <= n_seg_in; i++)
            {
                K = K + Network.segs_in_per_string[string_id, seg_in_id[i]].K;
            }
            for (int i = 1; i <= n_seg_out; i++)
            {
                K = K + Network.segs_out_per_string[string_id, seg_out_id[i]].K;
            }
        }

        // *--------------------------------------------------------------------------
        internal static void update_mdot()
        {
            // b is the relaxation weight: each new correction keeps 85% of the previous dm and
            // adds 15% of the step dDP / K.
            double b = 0.85;
            double mdot_net = 0.0;
            Network.NTW.errDP = 0.0;
            for (int i = 1; i <= Network.NTW.n_of_streams; i++)
            {
                // A positive dDP means this stream's DP is below the mean, so its flow is raised.
                Network.streams[i].dDP = HXDATA.DP_fld - Network.streams[i].DP;
                Network.NTW.errDP = Math.Max(Math.Abs(Network.streams[i].dDP), Network.NTW.errDP);
                // Example: a previous dm of 0.02, dDP of 10 and K of 400 give 0.85*0.02 +
                // 0.15*0.025 = 0.02075.
                Network.streams[i].dm = b * Network.streams[i].dm + (1.0 - b) * Network.streams[i].dDP / Network.streams[i].K;
                mdot_net = mdot_net + Network.streams[i].dm;
            }


            // *dm  bilance
            for (int i = 1; i <= Network.NTW.n_of_streams; i++)
            {
                // Subtracts the net correction in proportion to each stream's share of the flow,
                // so the corrections sum to zero and the total stays fixed. Example: mdots 1 and 3
                // with dm 0.2 and 0 give mdot_net 0.2, corrections 0.05 and 0.15, and final dm
                // 0.15 and −0.15.
                Network.streams[i].dm = Network.streams[i].dm - mdot_net * Network.mdots[i] / sum(Network.mdots, Network.NTW.n_of_streams);

            }

            // *m update
            for (int i = 1; i <= Network.NTW.n_of_streams; i++)
            {
                Network.mdots[i] = Network.mdots[i] + Network.streams[i].dm;

                // A negative flow flags the run, and solve stops after this step with the flow
                // left as computed.
                if (Network.mdots[i] < 0.0)
                {
                    Network.NTW.exception = true;
                    Network.NTW.halt = true;
                }
            }
        }

        // *--------------------------------------------------------------------------
        private static double sum(double[] arr, int lastIndex)
        {
            // Adds arr[1..lastIndex]; update_mdot uses it for the total stream flow in the
            // balance.
            double sum_result = 0;

            for (int i = 1; i <= lastIndex; i++)
            {
                sum_result += arr[i];
            }

            return sum_result;
        }
    }

    // *-------------------------------------------------------------------------*
    // *
    // Class SEGMENT
    // *
    // *-------------------------------------------------------------------------*
    class segment
    {
        /// <summary>
        /// Coefficient of each stream, by stream index, in this element's flow: 1 or −1 for streams
        /// passing the element and 0 otherwise. setup fills it.
        /// </summary>
        readonly internal double[] stream_vers = new double[1001];
        internal double len;
        internal double di;
        internal double A;
        internal double f;
        internal double x;
        internal double rho;
        internal double mdot;
        /// <summary>
        /// calc_DP sets DP and K, and stream.calc_K reads K.
        /// </summary>
        internal double DP;
        internal double K;

        // *--------------------------------------------------------------------------
        internal void calc_DP(double K_loc)
        {
            double f2pA;
            // f2pA combines the friction term f*len/di and the extra term K_loc with rho and A, so
            // that DP = 0.001 * f2pA * mdot^2.
            f2pA = 0.5 * (f * len / di + K_loc) / rho / (A * A);
            // K is |dDP/dmdot| with the same 0.001 factor. Example: f2pA = 2000 and mdot = 0.1
            // give DP = 0.02 and K = 0.4.
            K = 0.001 * Math.Abs(2.0 * f2pA * mdot);
            DP = 0.001 * f2pA * (mdot * mdot);
        }
    }
}
