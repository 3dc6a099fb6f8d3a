/*
 * Rewrites joint part codes inside a project JSON tree in place as one upgrade step between the
 * two versions named on the method's attribute. The single method walks every heat exchanger, both
 * top-level ones and those nested under each recovery system, then every header of each exchanger.
 * It applies the same five-entry replacement table to five joint fields per header. Codes not in
 * the table, including absent fields, are left untouched, and nothing is returned because the
 * caller's JObject is modified directly.
 */
using AlvaNix;
using CyreLix;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Drawing;
using PointF = System.Drawing.PointF;
using SkiaSharp;

namespace QuareTro
{
    public abstract partial class BaseDataManager
    {
        #region 2025-12-19 当覆盖导致升级的时候补充最新升级方式 0.1.85.0->0.2.0.0 

        /// <summary>
        /// 2025-12-19 当覆盖导致升级的时候补充最新升级方式 0.1.85.0->0.2.0.0 
        /// </summary>
        /// <param name="projectJson"></param>
        [ProjectPatcher("0.1.85.0", "0.2.0.0")]
        protected void PatchFrom0_1_85_0To0_2_0_0(JObject projectJson)
        {
            // Top-level exchangers come first, then each recovery system's exchangers flattened in
            // order, so one loop covers both locations. Concat and SelectMany need
            // "HeatExchangers" and "RecoverySystems" to be present, and each recovery system needs
            // its own "HeatExchangers" array.
            foreach (dynamic heatExchanger in projectJson["HeatExchangers"].Concat(projectJson["RecoverySystems"].SelectMany(rs => rs["HeatExchangers"])))
            {
                // Assigning through header writes straight into the shared JObject tree, so the
                // caller sees the upgraded codes without any copy being returned.
                foreach (dynamic header in heatExchanger["Headers"])
                {
                    // A missing key yields null here, and a null string matches no case below, so
                    // that field is skipped rather than rewritten.
                    string topCapJoint = header["TopCapJoint"];
                    string bottomCapJoint = header["BottomCapJoint"];
                    string connectionJoint = header["ConnectionJoint"];
                    string connectionEndJoint = header["ConnectionEndJoint"];
                    string couplingConnectionEndJoint = header["CouplingConnectionEndJoint"];

                    // Each old code maps to exactly one new code, and no new code is itself an old
                    // code. For example, "141-004-I6-02-B-P-A" becomes "141-004-I6-03-B-P-A",
                    // which matches no case on a second pass, so running this patch twice gives
                    // the same result as running it once.
                    switch (topCapJoint)
                    {
                        case "141-001-I4-02-T-F-A":
                            header["TopCapJoint"] = "141-001-I4-03-T-F-A";
                            break;
                        case "141-002-I6-02-B-P-A":
                            header["TopCapJoint"] = "141-002-I6-03-B-P-A";
                            break;
                        // Two entries in the table also change the middle segment of the code, not
                        // only a later one: 141-004 codes with I4-01 and I6-00 move to 141-015
                        // codes.
                        case "141-004-I4-01-F-P-A":
                            header["TopCapJoint"] = "141-015-I4-00-C-F-A";
                            break;
                        case "141-004-I6-00-F-P-A":
                            header["TopCapJoint"] = "141-015-I6-00-C-F-A";
                            break;
                        case "141-004-I6-02-B-P-A":
                            header["TopCapJoint"] = "141-004-I6-03-B-P-A";
                            break;
                    }
                    // The same table is repeated for the bottom cap, so adding or changing a
                    // mapping means editing all five switches alike or the fields will drift
                    // apart.
                    switch (bottomCapJoint)
                    {
                        case "141-001-I4-02-T-F-A":
                            header["BottomCapJoint"] = "141-001-I4-03-T-F-A";
                            break;
                        case "141-002-I6-02-B-P-A":
                            header["BottomCapJoint"] = "141-002-I6-03-B-P-A";
                            break;
                        case "141-004-I4-01-F-P-A":
                            header["BottomCapJoint"] = "141-015-I4-00-C-F-A";
                            break;
                        case "141-004-I6-00-F-P-A":
                            header["BottomCapJoint"] = "141-015-I6-00-C-F-A";
                            break;
                        case "141-004-I6-02-B-P-A":
                            header["BottomCapJoint"] = "141-004-I6-03-B-P-A";
                            break;
                    }
                    // The fields are independent, and each switch tests the value read before any
                    // write, so the order of the five switches does not change the outcome.
                    switch (connectionJoint)
                    {
                        case "141-001-I4-02-T-F-A":
                            header["ConnectionJoint"] = "141-001-I4-03-T-F-A";
                            break;
                        case "141-002-I6-02-B-P-A":
                            header["ConnectionJoint"] = "141-002-I6-03-B-P-A";
                            break;
                        case "141-004-I4-01-F-P-A":
                            header["ConnectionJoint"] = "141-015-I4-00-C-F-A";
                            break;
                        case "141-004-I6-00-F-P-A":
                            header["ConnectionJoint"] = "141-015-I6-00-C-F-A";
                            break;
                        case "141-004-I6-02-B-P-A":
                            header["ConnectionJoint"] = "141-004-I6-03-B-P-A";
                            break;
                    }
                    // The end-joint field uses the same table as the cap and connection fields.
                    switch (connectionEndJoint)
                    {
                        case "141-001-I4-02-T-F-A":
                            header["ConnectionEndJoint"] = "141-001-I4-03-T-F-A";
                            break;
                        case "141-002-I6-02-B-P-A":
                            header["ConnectionEndJoint"] = "141-002-I6-03-B-P-A";
                            break;
                        case "141-004-I4-01-F-P-A":
                            header["ConnectionEndJoint"] = "141-015-I4-00-C-F-A";
                            break;
                        case "141-004-I6-00-F-P-A":
                            header["ConnectionEndJoint"] = "141-015-I6-00-C-F-A";
                            break;
                        case "141-004-I6-02-B-P-A":
                            header["ConnectionEndJoint"] = "141-004-I6-03-B-P-A";
                            break;
                    }
                    // The coupling end-joint field is the last of the five fields that share the
                    // table, and values outside it keep their old code.
                    switch (couplingConnectionEndJoint)
                    {
                        case "141-001-I4-02-T-F-A":
                            header["CouplingConnectionEndJoint"] = "141-001-I4-03-T-F-A";
                            break;
                        case "141-002-I6-02-B-P-A":
                            header["CouplingConnectionEndJoint"] = "141-002-I6-03-B-P-A";
                            break;
                        case "141-004-I4-01-F-P-A":
                            header["CouplingConnectionEndJoint"] = "141-015-I4-00-C-F-A";
                            break;
                        case "141-004-I6-00-F-P-A":
                            header["CouplingConnectionEndJoint"] = "141-015-I6-00-C-F-A";
                            break;
                        case "141-004-I6-02-B-P-A":
                            header["CouplingConnectionEndJoint"] = "141-004-I6-03-B-P-A";
                            break;
                    }
                }
            }
        }

        #endregion 2025-12-19 当覆盖导致升级的时候补充最新升级方式 0.1.85.0->0.2.0.0 
    }
}
