/*
 * Configures the simulation for one of six gas/fluid model pairs by assigning the shared delegates
 * in Common: gas-side and fluid-side Initialize, Update, PrintOut and Clear routines, the per-node
 * routine UpdateNode, and the correlations for gas heat transfer, gas pressure drop and fluid heat
 * transfer and friction. SetSolver must run before those delegates are invoked, and
 * HXDATA.GAShfCorr must already hold its final value because it is read here; changing it later
 * has no effect until SetSolver runs again. Nothing is returned; the whole effect lies in Common's
 * static state.
 */
namespace ELTERIA.Zenvono
{
    /// <summary>
    /// Holds only the static SetSolver and an empty constructor; there is no instance state.
    /// </summary>
    class Solvers
    {
        public Solvers()
        {

        }

        /// <summary>
        /// The solver type fixes three things together: the gas model (DG_ or WG_ routines), the
        /// fluid model (PS_, TP_ or BM_ routines) and the node routine matching both; within each
        /// case the gas correlation set then depends on GAShfCorr.
        /// </summary>
        internal static void SetSolver(SolverType solverType)
        {
            switch (solverType)
            {
                // A value matching no case leaves SolverName and every delegate as they were, so a
                // configuration from an earlier call stays active.
                default:
                    break;
                // Dry gas with the PS fluid routines and the fluid correlations hSP and fPetukhov.
                case SolverType.DGPS:
                    Common.SolverName = "Dry gas - incompressible fluid";
                    // The four gas delegates are always assigned as a set from one prefix, so
                    // Initialize, Update, PrintOut and Clear all work on the same gas model.
                    Common.GAS.Initialize = Common.DG_GAS_Initialize;
                    Common.GAS.Update = Common.DG_GAS_Update;
                    Common.GAS.PrintOut = Common.DG_GAS_PrintOut;
                    Common.GAS.Clear = Common.DG_GAS_Clear;

                    // Fluid delegates likewise come as a set from one prefix, chosen by the fluid
                    // model alone.
                    Common.FLD.Initialize = Common.PS_FLD_Initialize;
                    Common.FLD.Update = Common.PS_FLD_Update;
                    Common.FLD.PrintOut = Common.PS_FLD_PrintOut;
                    Common.FLD.Clear = Common.PS_FLD_Clear;
                    // UpdateNode is the routine invoked per node; here it points to the dry-gas PS
                    // node routine.
                    Common.UpdateNode = SolverDGPS.DGPS_NODE_Update;
                    // GAShfCorr 1 and any value outside 1..3 both select the ZALRIRO
                    // correlations, so an out-of-range setting gives the same result as 1.
                    switch (Common.HXDATA.GAShfCorr)
                    {
                        case 1:
                            // Dry-gas cases assign no wet j function, so jColbFunWet keeps
                            // whatever an earlier call set.
                            Common.jColbFun = Correlations.jColbDryGASDBM;
                            Common.DPGASFun = Correlations.DPDryGASDBM;
                            Common.DPGASDRYFun = Correlations.DPDryGASDBM;
                            break;
                        case 2:
                            // Option 2 uses the plain-fin Wang 2000 pair for heat transfer and for
                            // both pressure-drop delegates.
                            Common.jColbFun = Correlations.jPlainDryWang2000;
                            Common.DPGASFun = Correlations.pPlainDryWang2000;
                            Common.DPGASDRYFun = Correlations.pPlainDryWang2000;
                            break;
                        case 3:
                            // Option 3 uses the wavy-fin Wang 2000 pair in the same way.
                            Common.jColbFun = Correlations.jWavyDryWang2000;
                            Common.DPGASFun = Correlations.pWavyDryWang2000;
                            Common.DPGASDRYFun = Correlations.pWavyDryWang2000;
                            break;
                        default:
                            Common.jColbFun = Correlations.jColbDryGASDBM;
                            Common.DPGASFun = Correlations.DPDryGASDBM;
                            Common.DPGASDRYFun = Correlations.DPDryGASDBM;
                            break;
                    }
                    // Fluid-side correlations depend only on the fluid model, not on GAShfCorr;
                    // the PS cases use hSP and fPetukhov.
                    Common.hFLDFun = Correlations.hSP;
                    Common.fFLDFun = Correlations.fPetukhov;
                    break;
                // Wet gas with the PS fluid routines; fluid correlations match DGPS, but a wet j
                // function and a wet pressure-drop delegate are set as well.
                case SolverType.WGPS:
                    Common.SolverName = "Wet gas - incompressible fluid";
                    Common.GAS.Initialize = Common.WG_GAS_Initialize;
                    Common.GAS.Update = Common.WG_GAS_Update;
                    Common.GAS.PrintOut = Common.WG_GAS_PrintOut;
                    Common.GAS.Clear = Common.WG_GAS_Clear;

                    Common.FLD.Initialize = Common.PS_FLD_Initialize;
                    Common.FLD.Update = Common.PS_FLD_Update;
                    Common.FLD.PrintOut = Common.PS_FLD_PrintOut;
                    Common.FLD.Clear = Common.PS_FLD_Clear;
                    Common.UpdateNode = SolverWGPS.WGPS_NODE_Update;
                    switch (Common.HXDATA.GAShfCorr)
                    {
                        case 1:
                            // For option 1 and the default, jColbFun and jColbFunWet point to
                            // separate correlations, so dry and wet gas coefficients can differ.
                            Common.jColbFun = Correlations.jColbDryGASDBM;
                            Common.jColbFunWet = Correlations.jColbWetGASDBM;
                            // ZALRIRO keeps separate wet and dry pressure-drop routines, whereas
                            // the Wang 2000 options below reuse the dry correlation for both.
                            Common.DPGASFun = Correlations.DPWetGASDBM;
                            Common.DPGASDRYFun = Correlations.DPDryGASDBM;
                            break;
                        case 2:
                            // Wang options assign the same correlation to jColbFun and
                            // jColbFunWet, so both return the same j factor.
                            Common.jColbFun = Correlations.jPlainDryWang2000;
                            Common.jColbFunWet = Correlations.jPlainDryWang2000;
                            Common.DPGASFun = Correlations.pPlainDryWang2000;
                            Common.DPGASDRYFun = Correlations.pPlainDryWang2000;
                            break;
                        case 3:
                            Common.jColbFun = Correlations.jWavyDryWang2000;
                            Common.jColbFunWet = Correlations.jWavyDryWang2000;
                            Common.DPGASFun = Correlations.pWavyDryWang2000;
                            Common.DPGASDRYFun = Correlations.pWavyDryWang2000;
                            break;
                        default:
                            Common.jColbFun = Correlations.jColbDryGASDBM;
                            Common.jColbFunWet = Correlations.jColbWetGASDBM;
                            Common.DPGASFun = Correlations.DPWetGASDBM;
                            Common.DPGASDRYFun = Correlations.DPDryGASDBM;
                            break;
                    }
                    Common.hFLDFun = Correlations.hSP;
                    Common.fFLDFun = Correlations.fPetukhov;
                    break;
                // Dry gas with the TP fluid routines and the two-phase correlations hTP and fTP;
                // gas correlations match DGPS option for option.
                case SolverType.DGTP:
                    Common.SolverName = "Dry gas - two-phase quasi-pure substance";
                    Common.GAS.Initialize = Common.DG_GAS_Initialize;
                    Common.GAS.Update = Common.DG_GAS_Update;
                    Common.GAS.PrintOut = Common.DG_GAS_PrintOut;
                    Common.GAS.Clear = Common.DG_GAS_Clear;

                    // TP fluid routines replace PS here and in WGTP.
                    Common.FLD.Initialize = Common.TP_FLD_Initialize;
                    Common.FLD.Update = Common.TP_FLD_Update;
                    Common.FLD.PrintOut = Common.TP_FLD_PrintOut;
                    Common.FLD.Clear = Common.TP_FLD_Clear;
                    Common.UpdateNode = SolverDGTP.DGTP_NODE_Update;
                    switch (Common.HXDATA.GAShfCorr)
                    {
                        case 1:
                            Common.jColbFun = Correlations.jColbDryGASDBM;
                            Common.DPGASFun = Correlations.DPDryGASDBM;
                            Common.DPGASDRYFun = Correlations.DPDryGASDBM;
                            break;
                        case 2:
                            Common.jColbFun = Correlations.jPlainDryWang2000;
                            Common.DPGASFun = Correlations.pPlainDryWang2000;
                            Common.DPGASDRYFun = Correlations.pPlainDryWang2000;
                            break;
                        case 3:
                            Common.jColbFun = Correlations.jWavyDryWang2000;
                            Common.DPGASFun = Correlations.pWavyDryWang2000;
                            Common.DPGASDRYFun = Correlations.pWavyDryWang2000;
                            break;
                        default:
                            Common.jColbFun = Correlations.jColbDryGASDBM;
                            Common.DPGASFun = Correlations.DPDryGASDBM;
                            Common.DPGASDRYFun = Correlations.DPDryGASDBM;
                            break;
                    }
                    Common.hFLDFun = Correlations.hTP;
                    Common.fFLDFun = Correlations.fTP;
                    break;
                // Wet gas with TP fluid routines; gas correlations are identical to WGPS and fluid
                // correlations to DGTP.
                case SolverType.WGTP:
                    Common.SolverName = "Wet gas - two-phase quasi-pure substance";
                    Common.GAS.Initialize = Common.WG_GAS_Initialize;
                    Common.GAS.Update = Common.WG_GAS_Update;
                    Common.GAS.PrintOut = Common.WG_GAS_PrintOut;
                    Common.GAS.Clear = Common.WG_GAS_Clear;

                    Common.FLD.Initialize = Common.TP_FLD_Initialize;
                    Common.FLD.Update = Common.TP_FLD_Update;
                    Common.FLD.PrintOut = Common.TP_FLD_PrintOut;
                    Common.FLD.Clear = Common.TP_FLD_Clear;
                    Common.UpdateNode = SolverWGTP.WGTP_NODE_Update;
                    switch (Common.HXDATA.GAShfCorr)
                    {
                        case 1:
                            Common.jColbFun = Correlations.jColbDryGASDBM;
                            Common.jColbFunWet = Correlations.jColbWetGASDBM;
                            Common.DPGASFun = Correlations.DPWetGASDBM;
                            Common.DPGASDRYFun = Correlations.DPDryGASDBM;
                            break;
                        case 2:
                            Common.jColbFun = Correlations.jPlainDryWang2000;
                            Common.jColbFunWet = Correlations.jPlainDryWang2000;
                            Common.DPGASFun = Correlations.pPlainDryWang2000;
                            Common.DPGASDRYFun = Correlations.pPlainDryWang2000;
                            break;
                        case 3:
                            Common.jColbFun = Correlations.jWavyDryWang2000;
                            Common.jColbFunWet = Correlations.jWavyDryWang2000;
                            Common.DPGASFun = Correlations.pWavyDryWang2000;
                            Common.DPGASDRYFun = Correlations.pWavyDryWang2000;
                            break;
                        default:
                            Common.jColbFun = Correlations.jColbDryGASDBM;
                            Common.jColbFunWet = Correlations.jColbWetGASDBM;
                            Common.DPGASFun = Correlations.DPWetGASDBM;
                            Common.DPGASDRYFun = Correlations.DPDryGASDBM;
                            break;
                    }
                    Common.hFLDFun = Correlations.hTP;
                    Common.fFLDFun = Correlations.fTP;
                    break;
                // Dry gas with the BM fluid routines; fluid heat transfer switches to hTPBM while
                // friction stays fTP.
                case SolverType.DGBM:
                    Common.SolverName = "Dry gas - two-phase binary mixture";
                    Common.GAS.Initialize = Common.DG_GAS_Initialize;
                    Common.GAS.Update = Common.DG_GAS_Update;
                    Common.GAS.PrintOut = Common.DG_GAS_PrintOut;
                    Common.GAS.Clear = Common.DG_GAS_Clear;

                    Common.FLD.Initialize = Common.BM_FLD_Initialize;
                    Common.FLD.Update = Common.BM_FLD_Update;
                    Common.FLD.PrintOut = Common.BM_FLD_PrintOut;
                    Common.FLD.Clear = Common.BM_FLD_Clear;
                    Common.UpdateNode = SolverDGBM.DGBM_NODE_Update;
                    switch (Common.HXDATA.GAShfCorr)
                    {
                        case 1:
                            Common.jColbFun = Correlations.jColbDryGASDBM;
                            Common.DPGASFun = Correlations.DPDryGASDBM;
                            Common.DPGASDRYFun = Correlations.DPDryGASDBM;
                            break;
                        case 2:
                            Common.jColbFun = Correlations.jPlainDryWang2000;
                            Common.DPGASFun = Correlations.pPlainDryWang2000;
                            Common.DPGASDRYFun = Correlations.pPlainDryWang2000;
                            break;
                        case 3:
                            Common.jColbFun = Correlations.jWavyDryWang2000;
                            Common.DPGASFun = Correlations.pWavyDryWang2000;
                            Common.DPGASDRYFun = Correlations.pWavyDryWang2000;
                            break;
                        default:
                            Common.jColbFun = Correlations.jColbDryGASDBM;
                            Common.DPGASFun = Correlations.DPDryGASDBM;
                            Common.DPGASDRYFun = Correlations.DPDryGASDBM;
                            break;
                    }
                    Common.hFLDFun = Correlations.hTPBM;
                    Common.fFLDFun = Correlations.fTP;
                    break;
                // This case configures SolverWGBM.WGBM_NODE_Update, which invokes jColbFun and
                // jColbFunWet for the gas film, hFLDFun for the fluid film and fFLDFun for the
                // pressure gradient, so all four must be set here.
                case SolverType.WGBM:
                    Common.SolverName = "Wet gas - two-phase binary mixture";
                    Common.GAS.Initialize = Common.WG_GAS_Initialize;
                    Common.GAS.Update = Common.WG_GAS_Update;
                    Common.GAS.PrintOut = Common.WG_GAS_PrintOut;
                    Common.GAS.Clear = Common.WG_GAS_Clear;

                    Common.FLD.Initialize = Common.BM_FLD_Initialize;
                    Common.FLD.Update = Common.BM_FLD_Update;
                    Common.FLD.PrintOut = Common.BM_FLD_PrintOut;
                    Common.FLD.Clear = Common.BM_FLD_Clear;
                    Common.UpdateNode = SolverWGBM.WGBM_NODE_Update;
                    switch (Common.HXDATA.GAShfCorr)
                    {
                        // Option 1 and the default give the same assignments, matching the wet
                        // cases WGPS and WGTP.
                        case 1:
                            Common.jColbFun = Correlations.jColbDryGASDBM;
                            Common.jColbFunWet = Correlations.jColbWetGASDBM;
                            Common.DPGASFun = Correlations.DPWetGASDBM;
                            Common.DPGASDRYFun = Correlations.DPDryGASDBM;
                            break;
                        case 2:
                            Common.jColbFun = Correlations.jPlainDryWang2000;
                            Common.jColbFunWet = Correlations.jPlainDryWang2000;
                            Common.DPGASFun = Correlations.pPlainDryWang2000;
                            Common.DPGASDRYFun = Correlations.pPlainDryWang2000;
                            break;
                        case 3:
                            Common.jColbFun = Correlations.jWavyDryWang2000;
                            Common.jColbFunWet = Correlations.jWavyDryWang2000;
                            Common.DPGASFun = Correlations.pWavyDryWang2000;
                            Common.DPGASDRYFun = Correlations.pWavyDryWang2000;
                            break;
                        default:
                            Common.jColbFun = Correlations.jColbDryGASDBM;
                            Common.jColbFunWet = Correlations.jColbWetGASDBM;
                            Common.DPGASFun = Correlations.DPWetGASDBM;
                            Common.DPGASDRYFun = Correlations.DPDryGASDBM;
                            break;
                    }
                    // These delegates take no arguments; WGBM_NODE_Update invokes hFLDFun only
                    // after filling the XFLD fields, so any inputs they use come from shared
                    // state.
                    Common.hFLDFun = Correlations.hTPBM;
                    Common.fFLDFun = Correlations.fTP;
                    break;
            }
        }
    }
}
