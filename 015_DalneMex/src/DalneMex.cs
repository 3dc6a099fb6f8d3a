/*
 * Exposes a COM-visible entry point that takes a JSON request string, runs one command against the
 * heat-exchanger engine reached through Managed, and writes a compact JSON reply into a ref
 * string. ExecuteRequest first validates the working folder and deserializes the request into
 * DBMInput. It then switches the process current directory to inDir for the length of the call and
 * dispatches on I_Command to one Run method. INIT must succeed first, because it sets the static
 * _initialized flag that the other four commands check before calling the engine. The Run methods
 * turn string fields into engine inputs through tolerant Parse helpers with per-field defaults,
 * and turn engine outputs back into JSON arrays. Each normal path ends in Done, returning 0, or in
 * Fail, returning 1 with an error text and a numeric code inside the JSON.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using ELTERIA.Interop;
using QuareTro;
using AlvaNix;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DalneMex
{
    /// <summary>
    /// ClassInterfaceType.None means no class interface is generated, so COM clients reach the
    /// object only through IDalneMex. Deriving from MarshalByRefObject makes calls from another
    /// AppDomain go through a proxy to this instance instead of a copy.
    /// </summary>
    [ComVisible(true)]
    [Guid("7E3D1B09-8B2A-4C4D-90E1-2A3B4C5D6E79")]
    [ClassInterface(ClassInterfaceType.None)]
    public class DalneMex : MarshalByRefObject, IDalneMex
    {
        /// <summary>
        /// Stamped as wrapperVersion on replies by both Fail and Done, so a caller can tell which
        /// wrapper produced a reply even when it is an error.
        /// </summary>
        private const string WrapperVersion = "1.0.0.2";
        /// <summary>
        /// Static, so it is shared by every instance in the AppDomain and survives between
        /// requests. InitializeCore sets it to true only after Managed.Initialize returns, and
        /// RunInitialize resets it to false when INIT throws. Every other command stops with code
        /// 11 while it is false.
        /// </summary>
        private static bool _initialized;

        /// <summary>
        /// These are the default customer records passed to the engine when a request gives no
        /// I_CustomersJsonData. The signature field is handed on unchanged, so editing any other
        /// field of this text may cause the engine to reject it. IsCEE, which the engine reads, is
        /// not part of the signed text.
        /// </summary>
        private const string JsonCustomersData =
            "{\"CustomersData\": [{\"IdCustomer\": \"1\",\"CustomerName\": \"DBM RnD Test\",\"ReferenceCompanies\": \"2\",\"PaymentType\": \"62\",\"WarrantyType\": \"24 months\",\"IdPackingType\": 17,\"PackingPressurizationType\": 0,\"IsPackingHeatTreated\": \"False\",\"CostFactor\": 3.000,\"CostReduction\": 0.000,\"OfferValidity\": \"30 giorni\",\"GoodsRendered\": \"126\",\"Delivery\": \"TBD\",\"Reference\": \"DBM RnD Test\",\"Notes\": \"DBM RnD Test Customer. To be used only for demostrative purposes.\",\"IsCEE\": \"True\",\"PriceExpirationDate\": \"9999/12/31\",\"ValidityExpirationDate\": \"9999/12/31\",\"CertificateSign\": \"EObgD6GFcAXlW6rWcZ+kkHSYdrR47Kmp/qiv0B58qBJcl8+0Q8fSjPAHK7A6yiatjMtkpvr9fJo1N4a3xYIDBqw2WeuPm2sxxTUvkc3mAtL8k/GnZKYg7fx29qj25olGRkApbkZISi3clf0UVtqmRXf3gsdP1PQmRFgfJ5yibRHTXYnOLi9v/lHsh6X79aCJuEkmGhQ+yx7U2InNvpG0luMq9z4igHXOsh20yc4g6TBOrFbO2jLMxYAUj4wBCMW+T1+cRFDv4KzVHO8h4TjA7WNo4ofekvcepc2mMa/561hycUZkFPyZWVdVnJ2k9gTGgMRpVL2ClqmGZRjDgIK3PA==\"}]}";

        /// <summary>
        /// Returns 0 on success and 1 on any failure; the specific reason is only in outStr, as
        /// critical_error and critical_code. Known failure codes are 2, 3 and 4 here, the codes set
        /// by each Run method, and 9999 for anything unexpected.
        /// </summary>
        public int ExecuteRequest(string inStr, ref string outStr, string inDir)
        {
            // One JObject collects properties across the whole call. Fail and Done serialize
            // whatever has been added so far, so properties added early, such as command, also
            // appear in error replies.
            JObject response = new JObject();
            bool debug = false;

            try
            {
                // Checked before anything else because inDir becomes the current directory below.
                // A null, blank or missing folder fails with code 2 before the request is parsed,
                // so such a reply has no command property.
                if (string.IsNullOrWhiteSpace(inDir) || !Directory.Exists(inDir))
                {
                    // The failure code travels only in the JSON; the method itself still returns
                    // 1.
                    return Fail(response, ref outStr, "invalid inDir", 2);
                }

                // A null, empty or whitespace request becomes an empty DBMInput and then runs INIT
                // with default fields. Malformed JSON throws here and lands in the outer catch as
                // code 9999, and because debug is still false at that point the reply holds only
                // the top-level exception message.
                DBMInput dataInp = string.IsNullOrWhiteSpace(inStr)
                    ? new DBMInput()
                    : JsonConvert.DeserializeObject<DBMInput>(inStr);

                // DeserializeObject gives null for the JSON literal null, which is reported as
                // code 3 instead of being dereferenced below.
                if (dataInp == null)
                {
                    return Fail(response, ref outStr, "json deserialize failed", 3);
                }

                // Only the exact string "1" turns debug on. It decides whether failures are logged
                // and whether the outer catch also reports the inner exception's message.
                debug = dataInp.I_Debug == "1";

                // The current directory is process-wide, so setting it to inDir makes relative
                // paths opened during the command resolve against inDir. The original value is
                // captured first so the finally block can restore it whatever the command does.
                string originalDir = Directory.GetCurrentDirectory();
                Directory.SetCurrentDirectory(inDir);

                try
                {
                    // A missing command defaults to INIT, and the value is trimmed and upper-cased
                    // with the invariant culture, so " pricelist " dispatches as PRICELIST.
                    string cmd = string.IsNullOrWhiteSpace(dataInp.I_Command)
                        ? "INIT"
                        : dataInp.I_Command.Trim().ToUpperInvariant();

                    // Added before dispatch, so every reply past this point echoes the normalized
                    // command, including the unknown-command failure.
                    response.Add(new JProperty("command", cmd));

                    // Each case returns directly, and the Run method must finish the response with
                    // exactly one Done or Fail. Adding the same property name twice to a JObject
                    // throws.
                    switch (cmd)
                    {
                        case "INIT":
                            return RunInitialize(dataInp, debug, response, ref outStr);

                        case "PRICELIST":
                            return RunPriceList(dataInp, debug, inDir, response, ref outStr);

                        case "RECOVERY_SYSTEM":
                            return RunRecoverySystem(dataInp, debug, inDir, response, ref outStr);

                        case "COMPUTE_PRICE":
                            return RunComputePrice(dataInp, debug, response, ref outStr);

                        case "EXPORT_PROJECT":
                            return RunExportProject(dataInp, inDir, response, ref outStr);

                        default:
                            // The normalized text is put into the message, so a request with
                            // command "foo" gives "unknown command: FOO" and code 4.
                            return Fail(response, ref outStr, "unknown command: " + cmd, 4);
                    }
                }
                finally
                {
                    // Restoring can itself fail, for example if the original folder was removed in
                    // the meantime. The error is only passed to Log, so it cannot replace the
                    // command's return value or reply.
                    try
                    {
                        Directory.SetCurrentDirectory(originalDir);
                    }
                    catch (Exception restoreEx)
                    {
                        Log("Failed to restore working directory to '" + originalDir + "': " + restoreEx.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches anything not handled inside a Run method, including JSON errors and
                // exceptions thrown while building a reply outside a Run method's own try.
                Log(FormatException(ex));

                // In debug mode the reply also carries the first inner exception's message,
                // through FormatException; otherwise only the top-level message is returned.
                if (debug)
                {
                    return Fail(response, ref outStr, FormatException(ex), 9999);
                }

                return Fail(response, ref outStr, ex.Message, 9999);
            }
        }

        /// <summary>
        /// Unlike the other commands, INIT does not check _initialized, so it can be sent again to
        /// rerun Managed.Initialize with other operator or customer data. On success the reply
        /// carries initialized: true.
        /// </summary>
        private static int RunInitialize(DBMInput dataInp, bool debug, JObject response, ref string outStr)
        {
            try
            {
                InitializeCore(dataInp);
                // Added before Done, which stamps the version and serializes.
                response.Add(new JProperty("initialized", true));
                Done(response, ref outStr);
                return 0;
            }
            catch (Exception ex)
            {
                // A previous successful INIT may have left the flag true, and InitializeCore only
                // sets it as its last step. Clearing it here makes later commands stop with code
                // 11 until a new INIT succeeds.
                _initialized = false;

                if (debug)
                {
                    Log("INIT failed: " + FormatException(ex));
                }

                // The reply always includes the inner exception message here, regardless of debug;
                // debug only adds a log entry.
                return Fail(response, ref outStr, FormatException(ex), 10);
            }
        }

        /// <summary>
        /// Prices one coil built from the top-level request fields and returns the engine's total
        /// price and its per-coil output array. The exportPath in the reply is computed here but no
        /// export call is made. RunExportProject is the method that passes a path to
        /// Managed.ExportLastProjectToFile.
        /// </summary>
        private static int RunPriceList(
            DBMInput dataInp,
            bool debug,
            string inDir,
            JObject response,
            ref string outStr)
        {
            // Checked before any input is built, so a request sent without INIT gets code 11 even
            // if its fields are unparsable.
            if (!_initialized)
            {
                return Fail(response, ref outStr, "not initialized - call INIT first", 11);
            }

            // The engine takes an array of inputs, and PRICELIST always sends exactly one coil.
            HeatExchangerInputs[] inputs = new HeatExchangerInputs[]
            {
                BuildPriceListInput(dataInp)
            };

            decimal price = 0M;
            HeatExchangerOutputs[] outputs;
            try
            {
                // price is an out argument, so the engine assigns it on a normal return and the 0M
                // initializer is never reported. The total covers every input sent, which here is
                // the single coil.
                outputs = Managed.ComputePrice(inputs, out price);
            }
            catch (Exception ex)
            {
                if (debug)
                {
                    Log("PRICELIST ComputePrice failed: " + FormatException(ex));
                }

                // Engine failures return code 100, the same code COMPUTE_PRICE uses, with the
                // inner exception message included whether or not debug is set.
                return Fail(response, ref outStr, FormatException(ex), 100);
            }

            // Converted outside the try, so an exception while building the JSON is not reported
            // as code 100. It reaches the outer catch in ExecuteRequest as 9999.
            JArray outputArray = BuildOutputArray(outputs);

            // Written as a plain JSON number without JNum, since decimal has no NaN or infinity.
            response.Add(new JProperty("totalPrice", price));
            response.Add(new JProperty("output", outputArray));

            // A blank I_ExportProjectPath falls back to a fixed file name in inDir; for example,
            // inDir C:\work gives C:\work\ELTERIA_PriceList_Test.t1k. A non-blank value is
            // reported unchanged, even if it is relative.
            string exportPath = string.IsNullOrWhiteSpace(dataInp.I_ExportProjectPath)
                ? Path.Combine(inDir, "ELTERIA_PriceList_Test.t1k")
                : dataInp.I_ExportProjectPath;

            response.Add(new JProperty("exportPath", exportPath));
            Done(response, ref outStr);
            return 0;
        }

        /// <summary>
        /// Computes a heat-recovery system made of supply coils and exhaust coils, each list
        /// required to be non-empty. Every entry is converted by BuildRecoveryCoil, the
        /// system-level settings come from top-level fields with defaults, and one
        /// RecoverySystemInputs is sent to the engine. Only the first returned system is reported.
        /// </summary>
        private static int RunRecoverySystem(
            DBMInput dataInp,
            bool debug,
            string inDir,
            JObject response,
            ref string outStr)
        {
            if (!_initialized)
            {
                return Fail(response, ref outStr, "not initialized - call INIT first", 11);
            }

            // A null list and an empty list are treated alike, so JSON that omits I_Supplies and
            // JSON with an empty I_Supplies array both fail with code 12.
            if (dataInp.I_Supplies == null || dataInp.I_Supplies.Count == 0)
            {
                return Fail(response, ref outStr, "I_Supplies is required", 12);
            }

            if (dataInp.I_Exhausts == null || dataInp.I_Exhausts.Count == 0)
            {
                return Fail(response, ref outStr, "I_Exhausts is required", 13);
            }

            // The arrays keep request order, so supplies[i] is built from I_Supplies[i]. A null
            // list entry is not skipped; it becomes a coil with default values.
            HeatExchangerInputs[] supplies = new HeatExchangerInputs[dataInp.I_Supplies.Count];
            for (int i = 0; i < dataInp.I_Supplies.Count; i++)
            {
                supplies[i] = BuildRecoveryCoil(dataInp.I_Supplies[i]);
            }

            HeatExchangerInputs[] exhausts = new HeatExchangerInputs[dataInp.I_Exhausts.Count];
            for (int i = 0; i < dataInp.I_Exhausts.Count; i++)
            {
                exhausts[i] = BuildRecoveryCoil(dataInp.I_Exhausts[i]);
            }

            // Missing or unparsable system settings fall back to fixed defaults. For example, a
            // blank I_MinimumEfficiency becomes 68.0, and I_RequiresVDI "yes" becomes false
            // because ParseBool only recognizes 1, 0, true and false.
            RecoverySystemInputs recoveryInput = new RecoverySystemInputs
            {
                CalculationGoal = ParseEnum(dataInp.I_CalculationGoal, RsCalculationGoal.CargeProgetto),
                EfficiencyType = ParseEnum(dataInp.I_EfficiencyType, EfficiencyType.Sensibile),
                MinimumEfficiency = ParseDouble(dataInp.I_MinimumEfficiency, 68.0),
                RequiresVDI = ParseBool(dataInp.I_RequiresVDI, false),
                Supplies = supplies,
                Exhausts = exhausts
            };

            decimal totalPrice = 0M;
            RecoverySystemOutputs[] outputs;
            try
            {
                // The single system is wrapped in a one-element array, and totalPrice receives the
                // engine's total for the call.
                outputs = Managed.ComputeRecoverySystems(
                    new RecoverySystemInputs[] { recoveryInput },
                    out totalPrice);
            }
            catch (Exception ex)
            {
                if (debug)
                {
                    Log("RECOVERY_SYSTEM ComputeRecoverySystems failed: " + FormatException(ex));
                }

                return Fail(response, ref outStr, FormatException(ex), 200);
            }

            // Checked because outputs[0] is read next; a null or empty result fails with code 201
            // instead of throwing.
            if (outputs == null || outputs.Length == 0)
            {
                return Fail(response, ref outStr, "ComputeRecoverySystems returned no outputs", 201);
            }

            // Only one system was sent, so only the first output is read and any further elements
            // are ignored.
            RecoverySystemOutputs output = outputs[0];

            response.Add(new JProperty("totalPrice", totalPrice));
            response.Add(new JProperty("efficiency", output.Efficiency));
            response.Add(new JProperty("erpEfficiency", output.ErpEfficiency));
            response.Add(new JProperty("erpUnbalancedEfficiency", output.ErpUnbalancedEfficiency));
            // Uses the same converter as PRICELIST, so the entries have the same shape. Null coils
            // are dropped, so positions in supplies may not match positions in I_Supplies.
            response.Add(new JProperty("supplies", BuildCoilOutputArray(output.Supplies)));
            response.Add(new JProperty("exhausts", BuildCoilOutputArray(output.Exhausts)));

            // Same rule as PRICELIST but with its own default file name; the path is only
            // reported, and no file call is made in this method.
            string exportPath = string.IsNullOrWhiteSpace(dataInp.I_ExportProjectPath)
                ? Path.Combine(inDir, "ELTERIA_RecoverySystem_Test.t1k")
                : dataInp.I_ExportProjectPath;

            response.Add(new JProperty("exportPath", exportPath));
            Done(response, ref outStr);
            return 0;
        }

        /// <summary>
        /// Makes the same engine call as PRICELIST with the same single-coil input, but reports
        /// only totalPrice and output, with no exportPath. The JSON conversion runs inside the try,
        /// so a failure while building the reply is reported as code 100 rather than 9999. Such an
        /// error reply can also carry totalPrice, because that property may already have been
        /// added.
        /// </summary>
        private static int RunComputePrice(DBMInput dataInp, bool debug, JObject response, ref string outStr)
        {
            if (!_initialized)
            {
                return Fail(response, ref outStr, "not initialized - call INIT first", 11);
            }

            HeatExchangerInputs[] inputs = new HeatExchangerInputs[]
            {
                BuildPriceListInput(dataInp)
            };

            decimal price = 0M;
            try
            {
                HeatExchangerOutputs[] outputs = Managed.ComputePrice(inputs, out price);
                response.Add(new JProperty("totalPrice", price));
                response.Add(new JProperty("output", BuildOutputArray(outputs)));
                Done(response, ref outStr);
                return 0;
            }
            catch (Exception ex)
            {
                if (debug)
                {
                    Log("COMPUTE_PRICE failed: " + FormatException(ex));
                }

                return Fail(response, ref outStr, FormatException(ex), 100);
            }
        }

        /// <summary>
        /// Hands the chosen path to Managed.ExportLastProjectToFile and echoes it in the reply. The
        /// default file name matches PRICELIST's default, so a PRICELIST followed by EXPORT_PROJECT
        /// with the same inDir and no path uses the path PRICELIST reported.
        /// </summary>
        private static int RunExportProject(
            DBMInput dataInp,
            string inDir,
            JObject response,
            ref string outStr)
        {
            if (!_initialized)
            {
                return Fail(response, ref outStr, "not initialized - call INIT first", 11);
            }

            string exportPath = string.IsNullOrWhiteSpace(dataInp.I_ExportProjectPath)
                ? Path.Combine(inDir, "ELTERIA_PriceList_Test.t1k")
                : dataInp.I_ExportProjectPath;

            try
            {
                Managed.ExportLastProjectToFile(exportPath);
            }
            catch (Exception ex)
            {
                // Code 101 always includes the inner exception message; this method takes no debug
                // flag and logs nothing.
                return Fail(response, ref outStr, FormatException(ex), 101);
            }

            response.Add(new JProperty("exportPath", exportPath));
            Done(response, ref outStr);
            return 0;
        }

        // =====================================================================
        //  Setup / conversion helpers
        // =====================================================================

        private static void InitializeCore(DBMInput dataInp)
        {
            // Whitespace-only I_CustomersJsonData counts as absent, so the built-in
            // JsonCustomersData is sent. Any other text goes to the engine as is, without being
            // parsed here.
            string customersJson = string.IsNullOrWhiteSpace(dataInp.I_CustomersJsonData)
                ? JsonCustomersData
                : dataInp.I_CustomersJsonData;

            // Operator and customer id fields are passed through unchanged; null or blank values
            // are not replaced with defaults here.
            Managed.Initialize(
                dataInp.I_OperatorName,
                dataInp.I_OperatorLastName,
                dataInp.I_OperatorEmail,
                dataInp.I_CustomerId,
                customersJson);

            // Set only after Initialize returns normally. An exception leaves the flag as it was,
            // and RunInitialize then clears it.
            _initialized = true;
        }

        private static JArray BuildOutputArray(HeatExchangerOutputs[] outputCoils)
        {
            // A plain alias for BuildCoilOutputArray used by the price commands, so both produce
            // the same JSON shape.
            return BuildCoilOutputArray(outputCoils);
        }

        /// <summary>
        /// Builds one JSON object per non-null coil with fixed camelCase keys. A null array gives
        /// an empty array, never null, so the property is always present in the reply. Double
        /// values go through JNum, while counts such as rowsCount are written without it.
        /// pedCategory is written as its ToString text, and each coil's working points are nested
        /// as a further array.
        /// </summary>
        private static JArray BuildCoilOutputArray(HeatExchangerOutputs[] outputCoils)
        {
            JArray output = new JArray();
            if (outputCoils == null)
            {
                return output;
            }

            foreach (HeatExchangerOutputs coil in outputCoils)
            {
                // Skipped rather than written as null, so the JSON array can be shorter than the
                // engine's array, and indices no longer line up with it.
                if (coil == null)
                {
                    continue;
                }

                output.Add(new JObject(
                    new JProperty("sign", coil.Sign),
                    new JProperty("pedCategory", coil.PedCategory.ToString()),
                    new JProperty("price", JNum(coil.Price)),
                    new JProperty("weight", JNum(coil.Weight)),
                    new JProperty("innerVolume", JNum(coil.InnerVolume)),
                    new JProperty("exchangeSurface", JNum(coil.ExchangeSurface)),
                    new JProperty("tubesPerRowCount", coil.TubesPerRowCount),
                    new JProperty("rowsCount", coil.RowsCount),
                    new JProperty("circuitsCount", coil.CircuitsCount),
                    new JProperty("finsPitch", JNum(coil.FinsPitch)),
                    new JProperty("finnedLength", JNum(coil.FinnedLength)),
                    new JProperty("finnedHeight", JNum(coil.FinnedHeight)),
                    new JProperty("finnedDepth", JNum(coil.FinnedDepth)),
                    new JProperty("overallLength", JNum(coil.OverallLength)),
                    new JProperty("overallHeight", JNum(coil.OverallHeight)),
                    new JProperty("overallDepth", JNum(coil.OverallDepth)),
                    new JProperty("platesThickness", JNum(coil.PlatesThickness)),
                    new JProperty("shouldersThickness", JNum(coil.ShouldersThickness)),
                    new JProperty("quoteD", JNum(coil.QuoteD)),
                    new JProperty("tubesThickness", JNum(coil.TubesThickness)),
                    new JProperty("finsThickness", JNum(coil.FinsThickness)),
                    new JProperty("interaxisX", JNum(coil.InteraxisX)),
                    new JProperty("interaxisY", JNum(coil.InteraxisY)),
                    new JProperty("bendsPlateFolderLength", JNum(coil.BendsPlateFolderLength)),
                    new JProperty("topFolderLength", JNum(coil.TopFolderLength)),
                    new JProperty("bottomFolderLength", JNum(coil.BottomFolderLength)),
                    new JProperty("maxWorkingPressure", JNum(coil.MaxWorkingPressure)),
                    new JProperty("maxWorkingTemperature", JNum(coil.MaxWorkingTemperature)),
                    new JProperty("minWorkingTemperature", JNum(coil.MinWorkingTemperature)),
                    new JProperty("inletsCount", coil.InletsCount),
                    new JProperty("inletsConnectionsCount", coil.InletsConnectionsCount),
                    new JProperty("inletsOD", JNum(coil.InletsOD)),
                    new JProperty("outletsCount", coil.OutletsCount),
                    new JProperty("outletsConnectionsCount", coil.OutletsConnectionsCount),
                    new JProperty("outletsOD", JNum(coil.OutletsOD)),
                    new JProperty("gasCircuitsCount", coil.GasCircuitsCount),
                    new JProperty("capillarsOD", JNum(coil.CapillarsOD)),
                    new JProperty("capillarsLength", JNum(coil.CapillarsLength)),
                    new JProperty("capillarsPressureDrop", JNum(coil.CapillarsPressureDrop)),
                    new JProperty("capillarsThickness", JNum(coil.CapillarsThickness)),
                    new JProperty("distributorConnectionOD", JNum(coil.DistributorConnectionOD)),
                    new JProperty("finsOutletTemp", JNum(coil.FinsOutletTemp)),
                    new JProperty("finsCapacity", JNum(coil.FinsCapacity)),
                    new JProperty("finsCapacitySensible", JNum(coil.FinsCapacitySensible)),
                    new JProperty("finsOutletHumidity", JNum(coil.FinsOutletHumidity)),
                    new JProperty("finsXOutCurrent", JNum(coil.FinsXOutCurrent)),
                    new JProperty("finsPressureDrop", JNum(coil.FinsPressureDrop)),
                    new JProperty("finsPressureDropDry", JNum(coil.FinsPressureDropDry)),
                    new JProperty("finsDryMassFlowRate", JNum(coil.FinsDryMassFlowRate)),
                    new JProperty("finsVelocity", JNum(coil.FinsVelocity)),
                    new JProperty("finsCondensate", JNum(coil.FinsCondensate)),
                    new JProperty("finsSensibleHeatRatio", JNum(coil.FinsSensibleHeatRatio)),
                    new JProperty("finsCapacityReserve", JNum(coil.FinsCapacityReserve)),
                    new JProperty("finsDropElimPressDrop", JNum(coil.FinsDropElimPressDrop)),
                    new JProperty("tubesPressureDrop", JNum(coil.TubesPressureDrop)),
                    new JProperty("tubesInletTemp", JNum(coil.TubesInletTemp)),
                    new JProperty("tubesOutletTemp", JNum(coil.TubesOutletTemp)),
                    new JProperty("tubesVolFlowRate", JNum(coil.TubesVolFlowRate)),
                    new JProperty("tubesMassFlowRate", JNum(coil.TubesMassFlowRate)),
                    new JProperty("tubesVelocity", JNum(coil.TubesVelocity)),
                    new JProperty("tubesSubcooling", JNum(coil.TubesSubcooling)),
                    new JProperty("tubesSuperHeating", JNum(coil.TubesSuperHeating)),
                    new JProperty("tubesCondensingTemp", JNum(coil.TubesCondensingTemp)),
                    new JProperty("tubesCondensingPress", JNum(coil.TubesCondensingPress)),
                    new JProperty("tubesEvaporatingTemp", JNum(coil.TubesEvaporatingTemp)),
                    new JProperty("tubesEvaporatingPress", JNum(coil.TubesEvaporatingPress)),
                    new JProperty("inletsFluidVelocity", JNum(coil.InletsFluidVelocity)),
                    new JProperty("outletsFluidVelocity", JNum(coil.OutletsFluidVelocity)),
                    new JProperty("tubesVaporVelocity", JNum(coil.TubesVaporVelocity)),
                    new JProperty("tubesLiquidVelocity", JNum(coil.TubesLiquidVelocity)),
                    new JProperty("tubesFreonPressDropInC", JNum(coil.TubesFreonPressDropInC)),
                    new JProperty("workingPoints", BuildWorkingPointArray(coil.WorkingPoints))
                ));
            }

            return output;
        }

        /// <summary>
        /// Same pattern for one coil's working points: a null array gives an empty array, null
        /// entries are dropped, and every value goes through JNum.
        /// </summary>
        private static JArray BuildWorkingPointArray(WorkingPointOutputs[] workingPoints)
        {
            JArray output = new JArray();
            if (workingPoints == null)
            {
                return output;
            }

            foreach (WorkingPointOutputs wp in workingPoints)
            {
                if (wp == null)
                {
                    continue;
                }

                // Each working point becomes a flat object of thirteen numbers; there is no index
                // or identifier, so order is the only link back to the engine's array.
                output.Add(new JObject(
                    new JProperty("outletAirTemp", JNum(wp.OutletAirTemp)),
                    new JProperty("outletRelHumidity", JNum(wp.OutletRelHumidity)),
                    new JProperty("capacity", JNum(wp.Capacity)),
                    new JProperty("capacitySens", JNum(wp.CapacitySens)),
                    new JProperty("liquidInletTemp", JNum(wp.LiquidInletTemp)),
                    new JProperty("liquidOutletTemp", JNum(wp.LiquidOutletTemp)),
                    new JProperty("liquidFlowRate", JNum(wp.LiquidFlowRate)),
                    new JProperty("airPressureDrop", JNum(wp.AirPressureDrop)),
                    new JProperty("liquidPressureDrop", JNum(wp.LiquidPressureDrop)),
                    new JProperty("efficiency", JNum(wp.Efficiency)),
                    new JProperty("liquidCondTemp", JNum(wp.LiquidCondTemp)),
                    new JProperty("liquidCondPress", JNum(wp.LiquidCondPress)),
                    new JProperty("revSafetyMargin", JNum(wp.RevSafetyMargin))));
            }

            return output;
        }

        /// <summary>
        /// Maps values that standard JSON number syntax cannot express to 0.0. For example,
        /// double.NaN and double.PositiveInfinity both give 0.0, while 12.5 stays 12.5. A 0.0 in
        /// the reply can therefore stand for either case.
        /// </summary>
        private static JValue JNum(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                return new JValue(0.0);
            }

            return new JValue(value);
        }

        /// <summary>
        /// Build a recovery coil (supply / exhaust) HeatExchangerInputs with full defaults.
        /// Fields are filled from the DTO with fallback defaults.
        /// </summary>
        private static HeatExchangerInputs BuildRecoveryCoil(DBMCoilInput c)
        {
            // A null list entry is replaced by a fresh DBMCoilInput, so every property below is
            // read from that object instead of dereferencing null.
            if (c == null)
            {
                c = new DBMCoilInput();
            }

            // Some defaults differ from BuildPriceListInput for the same property:
            // MaxOperatingPressure is 15 against 8, IsTopInlet false against true,
            // HeatExchangerType ACQUA against ACQUA_GLICOLATA, and RowsCount 0 against 10.
            // ParseDoubleOrNaN maps a literal NaN to the default, so I_FrameDepth "NaN" gives
            // double.NaN while I_OverallLength "NaN" gives 0.0. Reference and Notes only replace
            // null; a whitespace string is kept.
            HeatExchangerInputs coil = new HeatExchangerInputs
            {
                Reference = c.I_Reference ?? string.Empty,
                Notes = c.I_Notes ?? string.Empty,
                UserDefinedFluidSign = c.I_UserDefinedFluidSign ?? string.Empty,
                BatchCount = ParseInt(c.I_BatchCount, 1),
                GeometryType = ParseEnum(c.I_GeometryType, AlvaNix.GeometryType.RAD),
                HeatExchangerType = ParseEnum(c.I_HeatExchangerType, AlvaNix.HeatExchangerCode.ACQUA),
                OperationalPurpose = ParseEnum(c.I_OperationalPurpose, OperationalPurpose.HeatRecovery),
                InternalFluidCode = ParseEnum(c.I_InternalFluidCode, AlvaNix.InternalVectorCode.UserDefined),
                ExternalFluidCode = ParseEnum(c.I_ExternalFluidCode, AlvaNix.ExternalVectorCode.ARIA),
                MinOperatingTemperature = ParseInt(c.I_MinOperatingTemperature, -10),
                MaxOperatingTemperature = ParseInt(c.I_MaxOperatingTemperature, 110),
                MaxOperatingPressure = ParseInt(c.I_MaxOperatingPressure, 15),
                WorkingPositionType = ParseEnum(c.I_WorkingPositionType, AlvaNix.WorkingPositionType.Vertical_Lyinglength),
                HeadersOrientation = ParseEnum(c.I_HeadersOrientation, AlvaNix.WpHeadersOrientation.Horizontal),
                IsCounterFlow = ParseBool(c.I_IsCounterFlow, true),
                IsTopInlet = ParseBool(c.I_IsTopInlet, false),
                RowsCount = ParseInt(c.I_RowsCount, 0),
                CircuitsCount = ParseInt(c.I_CircuitsCount, 0),
                SplitSectionsCount = ParseInt(c.I_SplitSectionsCount, 1),
                DimensioningType = ParseEnum(c.I_DimensioningType, DimensioningType.Automatic),
                FinnedLength = ParseDouble(c.I_FinnedLength, 1250.0),
                FinnedHeight = ParseDouble(c.I_FinnedHeight, 1200.0),
                OverallLength = ParseDoubleOrNaN(c.I_OverallLength, 0.0),
                OverallHeight = ParseDoubleOrNaN(c.I_OverallHeight, 0.0),
                TubesMaterialType = ParseEnum(c.I_TubesMaterialType, AlvaNix.MaterialType.Cu_Int),
                TubesThickness = ParseDouble(c.I_TubesThickness, 0.4),
                HasBareTubes = ParseBool(c.I_HasBareTubes, false),
                FinsMaterialType = ParseEnum(c.I_FinsMaterialType, AlvaNix.MaterialType.AlMg_Al),
                FinsShape = ParseEnum(c.I_FinsShape, AlvaNix.FinsShapes.W17x10_9_3),
                FinsThickness = ParseDouble(c.I_FinsThickness, 0.11),
                IsAutoFinsPitch = ParseBool(c.I_IsAutoFinsPitch, false),
                FinsPitch = ParseDouble(c.I_FinsPitch, 3.0),
                FrameMaterialType = ParseEnum(c.I_FrameMaterialType, AlvaNix.MaterialType.GalFe_Fe),
                IsFrameAutoDepth = ParseBool(c.I_IsFrameAutoDepth, true),
                IsFrameAutoThickness = ParseBool(c.I_IsFrameAutoThickness, true),
                IsDuctExecution = ParseBool(c.I_IsDuctExecution, false),
                FrameThickness = ParseDoubleOrNaN(c.I_FrameThickness, double.NaN),
                FrameDepth = ParseDoubleOrNaN(c.I_FrameDepth, double.NaN),
                GasCircuitsCount = ParseInt(c.I_GasCircuitsCount, 0),
                StackedSections = ParseInt(c.I_StackedSections, 1),
                CapillarsOD = ParseDouble(c.I_CapillarsOD, 0.0),
                CapillarsLength = ParseDouble(c.I_CapillarsLength, 0.0),
                CapillarsThickness = ParseDouble(c.I_CapillarsThickness, 0.0),
                HeadersMaterialType = ParseEnum(c.I_HeadersMaterialType, AlvaNix.MaterialType.Cu_Int),
                InletsCount = ParseInt(c.I_InletsCount, 1),
                InletsConnectionsCount = ParseInt(c.I_InletsConnectionsCount, 1),
                InletsOD = ParseDouble(c.I_InletsOD, 60.0),
                InletsThickness = ParseDoubleOrNaN(c.I_InletsThickness, double.NaN),
                OutletsCount = ParseInt(c.I_OutletsCount, 1),
                OutletsConnectionsCount = ParseInt(c.I_OutletsConnectionsCount, 1),
                OutletsOD = ParseDouble(c.I_OutletsOD, 60.0),
                OutletsThickness = ParseDoubleOrNaN(c.I_OutletsThickness, double.NaN),
                UseDefaultConnectionEnd = ParseBool(c.I_UseDefaultConnectionEnd, true),
                ConnectionEndType = ParseEnum(c.I_ConnectionEndType, AlvaNix.ConnectionEndType.Gas00000),
                ConnectionEndMaterialType = ParseEnum(c.I_ConnectionEndMaterialType, AlvaNix.MaterialType.UndefinedMaterial),
                FlangesPN = ParseInt(c.I_FlangesPN, 20),
                CounterFlangeType = ParseEnum(c.I_CounterFlangeType, AlvaNix.ConnectionEndType.Undefined),
                IsAutoHorizontalTraySupportsCount = ParseBool(c.I_IsAutoHorizontalTraySupportsCount, true),
                IsAutoVerticalSupportsCount = ParseBool(c.I_IsAutoVerticalSupportsCount, true),
                HasCornerStiffeners = ParseBool(c.I_HasCornerStiffeners, false),
                HorizontalTraySupportsCount = ParseInt(c.I_HorizontalTraySupportsCount, 0),
                VerticalSupportsCount = ParseInt(c.I_VerticalSupportsCount, 0),
                HorizontalTraySupportsMaterialType = ParseEnum(c.I_HorizontalTraySupportsMaterialType, AlvaNix.MaterialType.NoMaterial),
                VerticalSupportsMaterialType = ParseEnum(c.I_VerticalSupportsMaterialType, AlvaNix.MaterialType.NoMaterial),
                DripTrayType = ParseEnum(c.I_DripTrayType, AlvaNix.DripTrayType.NoDripTray),
                DripTrayMaterialType = ParseEnum(c.I_DripTrayMaterialType, AlvaNix.MaterialType.NoMaterial),
                DropEliminatorType = ParseEnum(c.I_DropEliminatorType, AlvaNix.DropEliminatorType.NoDropEliminators),
                DropEliminatorFrameMaterialType = ParseEnum(c.I_DropEliminatorFrameMaterialType, AlvaNix.MaterialType.NoMaterial),
                DropEliminatorBladesMaterialType = ParseEnum(c.I_DropEliminatorBladesMaterialType, AlvaNix.MaterialType.NoMaterial),
                CoverBoxType = ParseEnum(c.I_CoverBoxType, AlvaNix.CoverBoxType.NoCoverBoxes),
                CoverBoxMaterialType = ParseEnum(c.I_CoverBoxMaterialType, AlvaNix.MaterialType.NoMaterial),
                HasInletSideCoverPlate = ParseBool(c.I_HasInletSideCoverPlate, true),
                HasOutletSideCoverPlate = ParseBool(c.I_HasOutletSideCoverPlate, true),
                PolymericCoatingType = ParseEnum(c.I_PolymericCoatingType, AlvaNix.CoatingType.NoCoating),
                MetallicCoatingType = ParseEnum(c.I_MetallicCoatingType, AlvaNix.CoatingType.NoCoating),
                PicklingType = ParseEnum(c.I_PicklingType, AlvaNix.PicklingTypes.NoPickling),
                IsManualHeadersSelection = ParseBool(c.I_IsManualHeadersSelection, false),
                IsManualGasCircuitsCount = ParseBool(c.I_IsManualGasCircuitsCount, false),
                NeedsHighEffCircuitation = ParseBool(c.I_NeedsHighEffCircuitation, true),
                CirculationsCount = ParseInt(c.I_CirculationsCount, 1),
                FinsVolumTempCondition = ParseEnum(c.I_FinsVolumTempCondition, VolumTemperatureCondition.NotSet),
                FinsDryAirFlowRateUnit = ParseEnum(c.I_FinsDryAirFlowRateUnit, AirFlowRateUnit.SetByModel),
                FinsCalcGoal = ParseEnum(c.I_FinsCalcGoal, HeCalculationGoal.HeadersInOut),
                FinsCapacityTolerance = ParseDouble(c.I_FinsCapacityTolerance, 0.05),
                FinsTemperatureTolerance = ParseDouble(c.I_FinsTemperatureTolerance, 0.35),
                TubesFirstInputType = ParseEnum(c.I_TubesFirstInputType, InputType.TempinTempoutFlowrate),
                TubesSecondInputType = ParseEnum(c.I_TubesSecondInputType, InputType.Evaporatingtemporpressure),
                TubesGlycolPercType = ParseEnum(c.I_TubesGlycolPercType, GlycolPercType.Percentageinvolume),
                TubesFlowRateUnit = ParseEnum(c.I_TubesFlowRateUnit, TubesFlowRateUnit.SetByModel),
                FinsWorkPressureUnit = ParseEnum(c.I_FinsWorkPressureUnit, AirPressureUnit.mbar),
                FinsInletHumidityType = ParseEnum(c.I_FinsInletHumidityType, HumidityInputType.WetBulbTemperature),
                FinsCapacityUnit = ParseEnum(c.I_FinsCapacityUnit, CapacityUnit.Watt),
                FinsInletTemp = ParseDouble(c.I_FinsInletTemp, -7.0),
                FinsInletHumidity = ParseDouble(c.I_FinsInletHumidity, 90.0),
                FinsWorkPressure = ParseDouble(c.I_FinsWorkPressure, 101.325),
                FinsDryAirFlowRate = ParseDouble(c.I_FinsDryAirFlowRate, 12000.0),
                FinsSafetyOnSurface = ParseDouble(c.I_FinsSafetyOnSurface, 0.0),
                FinsSafetyOnCapacity = ParseDoubleOrNaN(c.I_FinsSafetyOnCapacity, double.NaN),
                FinsFouling = ParseDouble(c.I_FinsFouling, 0.0),
                FinsOutletTemp = ParseDoubleOrNaN(c.I_FinsOutletTemp, double.NaN),
                FinsCapacity = ParseDoubleOrNaN(c.I_FinsCapacity, double.NaN),
                TubesPressure = ParseDouble(c.I_TubesPressure, 10.0),
                TubesMaxPressureDrop = ParseDouble(c.I_TubesMaxPressureDrop, 120.0),
                TubesFouling = ParseDouble(c.I_TubesFouling, 0.0),
                TubesMixtureConcentration = ParseDouble(c.I_TubesMixtureConcentration, 25.0),
                TubesInletTemp = ParseDoubleOrNaN(c.I_TubesInletTemp, double.NaN),
                TubesOutletTemp = ParseDoubleOrNaN(c.I_TubesOutletTemp, double.NaN),
                TubesFlowRate = ParseDouble(c.I_TubesFlowRate, 0.0),
                TubesCondensingPressure = ParseDoubleOrNaN(c.I_TubesCondensingPressure, 0.0),
                TubesCondensingTemperature = ParseDoubleOrNaN(c.I_TubesCondensingTemperature, 0.0),
                TubesEvaporatingPressure = ParseDoubleOrNaN(c.I_TubesEvaporatingPressure, 0.0),
                TubesEvaporatingTemperature = ParseDoubleOrNaN(c.I_TubesEvaporatingTemperature, 0.0),
                TubesSubcooling = ParseDoubleOrNaN(c.I_TubesSubcooling, 0.0),
                TubesSuperheating = ParseDoubleOrNaN(c.I_TubesSuperheating, 0.0),
                UserDefinedReferenceTemperature = ParseDouble(c.I_UserDefinedReferenceTemperature, 0.0),
                UserDefinedDensity = ParseDouble(c.I_UserDefinedDensity, 0.0),
                UserDefinedDynamicViscosity = ParseDouble(c.I_UserDefinedDynamicViscosity, 0.0),
                UserDefinedSpecificHeat = ParseDouble(c.I_UserDefinedSpecificHeat, 0.0),
                UserDefinedThermalConductivity = ParseDouble(c.I_UserDefinedThermalConductivity, 0.0),
                WorkingPoints = null
            };

            // A new object is built on every call, so supply and exhaust arrays never share an
            // input instance.
            return coil;
        }

        /// <summary>
        /// Build the PRICELIST single coil with its default values.
        /// </summary>
        private static HeatExchangerInputs BuildPriceListInput(DBMInput dataInp)
        {
            // Reads the coil settings from the top-level request rather than from a coil list.
            // Accessory choices are fixed here and not read from the request: support materials,
            // drip tray, drop eliminator, cover box, coatings and pickling. Reference and Notes
            // fall back to set text when null or whitespace. InletsThickness and OutletsThickness
            // use ParseDouble, so a literal NaN parses to double.NaN instead of taking the 1.0
            // default.
            HeatExchangerInputs hei = new HeatExchangerInputs
            {
                BatchCount = ParseInt(dataInp.I_BatchCount, 1),
                GeometryType = ParseEnum(dataInp.I_GeometryType, AlvaNix.GeometryType.RAD),
                HeatExchangerType = ParseEnum(dataInp.I_HeatExchangerType, AlvaNix.HeatExchangerCode.ACQUA_GLICOLATA),
                InternalFluidCode = ParseEnum(dataInp.I_InternalFluidCode, AlvaNix.InternalVectorCode.ACQUA_GLICOLATA),
                MinOperatingTemperature = ParseInt(dataInp.I_MinOperatingTemperature, -10),
                MaxOperatingTemperature = ParseInt(dataInp.I_MaxOperatingTemperature, 110),
                MaxOperatingPressure = ParseInt(dataInp.I_MaxOperatingPressure, 8),
                WorkingPositionType = ParseEnum(dataInp.I_WorkingPositionType, AlvaNix.WorkingPositionType.Vertical_Lyinglength),
                HeadersOrientation = ParseEnum(dataInp.I_HeadersOrientation, AlvaNix.WpHeadersOrientation.Horizontal),
                IsCounterFlow = ParseBool(dataInp.I_IsCounterFlow, true),
                IsTopInlet = ParseBool(dataInp.I_IsTopInlet, true),
                RowsCount = ParseInt(dataInp.I_RowsCount, 10),
                CircuitsCount = ParseInt(dataInp.I_CircuitsCount, 10),
                DimensioningType = ParseEnum(dataInp.I_DimensioningType, DimensioningType.Automatic),
                FinnedLength = ParseDouble(dataInp.I_FinnedLength, 1000.0),
                FinnedHeight = ParseDouble(dataInp.I_FinnedHeight, 400.0),
                OverallLength = ParseDouble(dataInp.I_OverallLength, 0.0),
                OverallHeight = ParseDouble(dataInp.I_OverallHeight, 0.0),
                TubesMaterialType = ParseEnum(dataInp.I_TubesMaterialType, AlvaNix.MaterialType.Cu_Int),
                TubesThickness = ParseDouble(dataInp.I_TubesThickness, 0.4),
                HasBareTubes = ParseBool(dataInp.I_HasBareTubes, false),
                FinsMaterialType = ParseEnum(dataInp.I_FinsMaterialType, AlvaNix.MaterialType.AlMg_Al),
                FinsShape = ParseEnum(dataInp.I_FinsShape, AlvaNix.FinsShapes.W17x10_9_3),
                FinsThickness = ParseDouble(dataInp.I_FinsThickness, 0.11),
                FinsPitch = ParseDouble(dataInp.I_FinsPitch, 3.0),
                FrameMaterialType = ParseEnum(dataInp.I_FrameMaterialType, AlvaNix.MaterialType.GalFe_Fe),
                IsFrameAutoDepth = ParseBool(dataInp.I_IsFrameAutoDepth, true),
                IsFrameAutoThickness = ParseBool(dataInp.I_IsFrameAutoThickness, true),
                IsDuctExecution = ParseBool(dataInp.I_IsDuctExecution, false),
                FrameThickness = ParseDoubleOrNaN(dataInp.I_FrameThickness, double.NaN),
                FrameDepth = ParseDoubleOrNaN(dataInp.I_FrameDepth, double.NaN),
                GasCircuitsCount = ParseInt(dataInp.I_GasCircuitsCount, 0),
                StackedSections = ParseInt(dataInp.I_StackedSections, 1),
                CapillarsOD = ParseDouble(dataInp.I_CapillarsOD, 0.0),
                HeadersMaterialType = ParseEnum(dataInp.I_HeadersMaterialType, AlvaNix.MaterialType.Cu_Int),
                InletsCount = ParseInt(dataInp.I_InletsCount, 1),
                InletsOD = ParseDouble(dataInp.I_InletsOD, 28.0),
                InletsThickness = ParseDouble(dataInp.I_InletsThickness, 1.0),
                OutletsCount = ParseInt(dataInp.I_OutletsCount, 1),
                OutletsOD = ParseDouble(dataInp.I_OutletsOD, 28.0),
                OutletsThickness = ParseDouble(dataInp.I_OutletsThickness, 1.0),
                UseDefaultConnectionEnd = ParseBool(dataInp.I_UseDefaultConnectionEnd, false),
                ConnectionEndType = ParseEnum(dataInp.I_ConnectionEndType, AlvaNix.ConnectionEndType.Gas00000),
                ConnectionEndMaterialType = ParseEnum(dataInp.I_ConnectionEndMaterialType, AlvaNix.MaterialType.UndefinedMaterial),
                FlangesPN = ParseInt(dataInp.I_FlangesPN, 20),
                CounterFlangeType = ParseEnum(dataInp.I_CounterFlangeType, AlvaNix.ConnectionEndType.Undefined),
                IsAutoHorizontalTraySupportsCount = ParseBool(dataInp.I_IsAutoHorizontalTraySupportsCount, true),
                IsAutoVerticalSupportsCount = ParseBool(dataInp.I_IsAutoVerticalSupportsCount, true),
                HorizontalTraySupportsCount = ParseInt(dataInp.I_HorizontalTraySupportsCount, 0),
                VerticalSupportsCount = ParseInt(dataInp.I_VerticalSupportsCount, 0),
                HorizontalTraySupportsMaterialType = AlvaNix.MaterialType.NoMaterial,
                VerticalSupportsMaterialType = AlvaNix.MaterialType.NoMaterial,
                DripTrayType = AlvaNix.DripTrayType.NoDripTray,
                DripTrayMaterialType = AlvaNix.MaterialType.NoMaterial,
                DropEliminatorType = AlvaNix.DropEliminatorType.NoDropEliminators,
                DropEliminatorFrameMaterialType = AlvaNix.MaterialType.NoMaterial,
                DropEliminatorBladesMaterialType = AlvaNix.MaterialType.NoMaterial,
                CoverBoxType = AlvaNix.CoverBoxType.NoCoverBoxes,
                CoverBoxMaterialType = AlvaNix.MaterialType.NoMaterial,
                HasInletSideCoverPlate = ParseBool(dataInp.I_HasInletSideCoverPlate, true),
                HasOutletSideCoverPlate = ParseBool(dataInp.I_HasOutletSideCoverPlate, true),
                PolymericCoatingType = AlvaNix.CoatingType.NoCoating,
                MetallicCoatingType = AlvaNix.CoatingType.NoCoating,
                PicklingType = AlvaNix.PicklingTypes.NoPickling,
                IsManualHeadersSelection = ParseBool(dataInp.I_IsManualHeadersSelection, true),
                IsManualGasCircuitsCount = ParseBool(dataInp.I_IsManualGasCircuitsCount, true),
                NeedsHighEffCircuitation = ParseBool(dataInp.I_NeedsHighEffCircuitation, true),
                TubesCondensingPressure = ParseDoubleOrNaN(dataInp.I_TubesCondensingPressure, 0.0),
                TubesEvaporatingPressure = ParseDoubleOrNaN(dataInp.I_TubesEvaporatingPressure, 0.0),
                Reference = string.IsNullOrWhiteSpace(dataInp.I_Reference) ? "Pricelist Coil test" : dataInp.I_Reference,
                Notes = string.IsNullOrWhiteSpace(dataInp.I_Notes) ? "This is a test for notes" : dataInp.I_Notes,
                WorkingPoints = null
            };

            // PRICELIST and COMPUTE_PRICE both call this, so the same request fields give the same
            // coil for either command.
            return hei;
        }

        // =====================================================================
        //  Safe parsing helpers
        // =====================================================================

        private static int ParseInt(string value, int defaultValue)
        {
            int parsed;
            // Null, blank, decimal and out-of-range text all yield defaultValue. The invariant
            // culture with NumberStyles.Integer allows surrounding whitespace and a leading sign
            // but no separators, so " -7 " gives -7, while "1,000", "2.5" and "3000000000" give
            // the default.
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out parsed)
                ? parsed
                : defaultValue;
        }

        private static double ParseDouble(string value, double defaultValue)
        {
            double parsed;
            // NumberStyles.Float with the invariant culture accepts a dot decimal point, an
            // exponent and a sign, so "1.25e3" gives 1250 but "3,5" fails and returns
            // defaultValue. The invariant symbols NaN and Infinity parse to those values, which is
            // why callers wanting a default for "NaN" use ParseDoubleOrNaN.
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed)
                ? parsed
                : defaultValue;
        }

        private static double ParseDoubleOrNaN(string value, double defaultValue)
        {
            // The NaN test ignores case and runs before parsing, so "nan" and "NaN" both return
            // defaultValue. Whatever default the caller passes, whether 0.0 or double.NaN, is what
            // an explicit NaN maps to.
            if (string.IsNullOrWhiteSpace(value) || value.Equals("NaN", StringComparison.OrdinalIgnoreCase))
            {
                return defaultValue;
            }

            return ParseDouble(value, defaultValue);
        }

        private static bool ParseBool(string value, bool defaultValue)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return defaultValue;
            }

            // Only exact "1" and "0", and "true" and "false" in any case, are recognized. Values
            // are not trimmed, so " true" or "yes" fall through to defaultValue, just as a blank
            // value does.
            if (value == "1" || value.Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (value == "0" || value.Equals("false", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return defaultValue;
        }

        private static TEnum ParseEnum<TEnum>(string value, TEnum defaultValue)
            where TEnum : struct
        {
            int intValue;
            // Only the numeric value of an enum is accepted: "2" becomes the member with value 2,
            // while a member name such as "Automatic" fails int parsing and returns defaultValue.
            if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
            {
                return defaultValue;
            }

            // Enum.ToObject does not check that the number matches a named member, so an undefined
            // number is passed on as that raw value. If TEnum were a struct that is not an enum,
            // this call would throw, but only when parsing succeeds.
            return (TEnum)Enum.ToObject(typeof(TEnum), intValue);
        }

        // =====================================================================
        //  Output / logging helpers
        // =====================================================================

        private static string FormatException(Exception ex)
        {
            if (ex == null)
            {
                return string.Empty;
            }

            // Only the first inner exception is appended, joined with " | ". An outer "Engine
            // error" wrapping "File not found" gives "Engine error | File not found", and deeper
            // nested messages are dropped.
            string message = ex.Message;
            if (ex.InnerException != null)
            {
                message += " | " + ex.InnerException.Message;
            }

            return message;
        }

        /// <summary>
        /// Adds critical_error, critical_code and wrapperVersion to whatever the response already
        /// holds, serializes it on one line, and returns 1 so callers can write return Fail(...).
        /// The code is stored as a string, so 11 becomes "11". Because JObject.Add rejects
        /// duplicate names, Fail must not run on a response that already went through Done or Fail.
        /// </summary>
        private static int Fail(JObject response, ref string outStr, string message, int code)
        {
            response.Add(new JProperty("critical_error", message));
            response.Add(new JProperty("critical_code", code.ToString(CultureInfo.InvariantCulture)));
            response.Add(new JProperty("wrapperVersion", WrapperVersion));
            outStr = response.ToString(Formatting.None);
            return 1;
        }

        /// <summary>
        /// Success counterpart of Fail: it stamps wrapperVersion and serializes without indentation
        /// but returns nothing, so each Run method returns 0 itself after calling it.
        /// </summary>
        private static void Done(JObject response, ref string outStr)
        {
            response.Add(new JProperty("wrapperVersion", WrapperVersion));
            outStr = response.ToString(Formatting.None);
        }

        private static void Log(string msg)
        {
        }
    }
}
