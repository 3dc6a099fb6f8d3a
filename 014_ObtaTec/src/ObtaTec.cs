/*
 * Exposes one COM-callable entry point that turns a JSON request into a semicolon-separated field
 * list for HolEngine, runs the engine, and returns its results as JSON. ExecuteRequest
 * deserializes the request into SymetiaInput, starts the engine with inDir and I_Key, then calls
 * AddField once per input field to build text like "I_Family=X;I_Product=Y". Calculate runs on
 * that text, and each result string is split back into name/value pairs and collected in an array
 * that ends with a wrapper version object. When I_Debug is 1, LogMessageToFile records each stage
 * in a text file. Calculate, result reading and ServiceEnd run only after ServiceStart returns 0.
 */
using System;
using System.Linq;
using System.Text;
using braretia.Eng.Hol;
using System.IO;
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ObtaTec
{
    internal class Item
    {
        public String Field = "";
        public String Value = "";
    }

    /// <summary>
    /// Shape of the JSON request. Properties missing from the JSON keep their empty default, and
    /// I_Debug defaults to "0" so logging stays off. Every field except I_Key and I_Debug is
    /// forwarded to the engine, and I_Key goes to ServiceStart instead.
    /// </summary>
    internal class SymetiaInput
    {
        public string I_Family = "";
        public string I_Product = "";
        public string I_BaseSea = "";
        public string I_BaseBar = "";
        public string I_BaseDens = "";
        public string I_BaseMode = "";
        public string I_Active1 = "";
        public string I_AirflowZL1 = "";
        public string I_AirflowAL1 = "";
        public string I_AirmassZL1 = "";
        public string I_AirmassAL1 = "";
        public string I_AirTleZL1 = "";
        public string I_AirRfeZL1 = "";
        public string I_AirTleAL1 = "";
        public string I_AirRfeAL1 = "";
        public string I_EtaZL1 = "";
        public string I_AirPaZL1 = "";
        public string I_AirPaAL1 = "";
        public string I_Active2 = "";
        public string I_AirflowZL2 = "";
        public string I_AirflowAL2 = "";
        public string I_AirmassZL2 = "";
        public string I_AirmassAL2 = "";
        public string I_AirTleZL2 = "";
        public string I_AirRfeZL2 = "";
        public string I_AirTleAL2 = "";
        public string I_AirRfeAL2 = "";
        public string I_EtaZL2 = "";
        public string I_AirPaZL2 = "";
        public string I_AirPaAL2 = "";
        public string I_Serie = "";
        public string I_Bypass = "";
        public string I_PTQta = "";
        public string I_MatPlate = "";
        public string I_MatFra = "";
        public string I_PTSize = "";
        public string I_PTLen = "";
        public string I_BypDmp = "";
        public string I_BypWidth = "";
        public string I_BypVelo = "";
        public string I_Key = "";
        public string I_Debug = "0";
    }


    /// <summary>
    /// O_Family and O_Product start as "TS" and every other field starts as an empty string.
    /// </summary>
    internal class SymetiaOutput
    {
        public string O_Family = "TS";
        public string O_Product = "TS";
        public string O_AirflowZL1 = "";
        public string O_AirflowAL1 = "";
        public string O_AirmassZL1 = "";
        public string O_AirmassAL1 = "";
        public string O_BaseSpwZL1 = "";
        public string O_BaseSpwAL1 = "";
        public string O_AirTleZL1 = "";
        public string O_AirRfeZL1 = "";
        public string O_AirTleAL1 = "";
        public string O_AirRfeAL1 = "";
        public string O_AirTlaZL1 = "";
        public string O_AirTlaAL1 = "";
        public string O_AirRfaZL1 = "";
        public string O_AirRfaAL1 = "";
        public string O_DpatZL1 = "";
        public string O_DpatAL1 = "";
        public string O_VeloZL1 = "";
        public string O_VeloAL1 = "";
        public string O_EtatZL1 = "";
        public string O_EtatAL1 = "";
        public string O_EtafZL1 = "";
        public string O_EtafAL1 = "";
        public string O_DpafZL1 = "";
        public string O_DpafAL1 = "";
        public string O_PSenZL1 = "";
        public string O_PLatZL1 = "";
        public string O_PTotZL1 = "";
        public string O_Water1 = "";
        public string O_Waterm1 = "";
        public string O_AirTfrz1 = "";
        public string O_PSenAL1 = "";
        public string O_PLatAL1 = "";
        public string O_PTotAL1 = "";
        public string O_BypVel1 = "";
        public string O_BypDpa1 = "";
        public string O_AirflowZL2 = "";
        public string O_AirflowAL2 = "";
        public string O_AirmassZL2 = "";
        public string O_AirmassAL2 = "";
        public string O_BaseSpwZL2 = "";
        public string O_BaseSpwAL2 = "";
        public string O_AirTleZL2 = "";
        public string O_AirRfeZL2 = "";
        public string O_AirTleAL2 = "";
        public string O_AirRfeAL2 = "";
        public string O_AirTlaZL2 = "";
        public string O_AirTlaAL2 = "";
        public string O_AirRfaZL2 = "";
        public string O_AirRfaAL2 = "";
        public string O_DpatZL2 = "";
        public string O_DpatAL2 = "";
        public string O_VeloZL2 = "";
        public string O_VeloAL2 = "";
        public string O_EtatZL2 = "";
        public string O_EtatAL2 = "";
        public string O_EtafZL2 = "";
        public string O_EtafAL2 = "";
        public string O_DpafZL2 = "";
        public string O_DpafAL2 = "";
        public string O_PSenZL2 = "";
        public string O_PLatZL2 = "";
        public string O_PTotZL2 = "";
        public string O_Water2 = "";
        public string O_WaterM2 = "";
        public string O_BypVel2 = "";
        public string O_BypDpa2 = "";
        public string O_PSenAL2 = "";
        public string O_PLatAL2 = "";
        public string O_PTotAL2 = "";
        public string O_PTLen = "";
        public string O_PTSize = "";
        public string O_BypWidth = "";
        public string O_PTLamMM = "";
        public string O_PTLam = "";
        public string O_PTDimA = "";
        public string O_PTDimB = "";
        public string O_PTDimC = "";
        public string O_PTDimD = "";
        public string O_PTDimE = "";
        public string O_Code = "";
        public string O_Serie = "";
        public string O_Price = "";
        public string O_Weight = "";
        public string O_Calc = "";
        public string O_Warning = "";
        public string O_Error = "";
        public string O_DPN11 = "";
        public string O_DPN12 = "";
        public string O_DPN21 = "";
        public string O_DPN22 = "";
    }

    /// <summary>
    /// ClassInterfaceType.None means COM clients see only IObtaTec, and MarshalByRefObject lets the
    /// object be called by reference across application domains.
    /// </summary>
    [Guid("DBF0E6E9-BAFE-4D2C-B0FF-576B4EF60274")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class ObtaTec : MarshalByRefObject, IObtaTec
    {

        /// <summary>
        /// Implementation of IObtaTec.ExecuteRequest.
        /// </summary>
        public Int32 ExecuteRequest(String inStr ,ref String outStr ,String inDir)
        {
            // Returns 1 for an empty argument, a null request or a failed engine start, and
            // otherwise the last engine code seen, so 0 means Calculate and the final GetResult
            // both succeeded. outStr is left untouched on the first three early returns.
            bool bdbg = false;
            string ver = "1.0.0.2"; // versione di wrapper
            int ret;

            // Empty request or directory strings return before any engine object is created.
            if (inStr == "")
            {
                return 1;
            }

            if (inDir == "")
            {
                return 1;
            }

            HolEngine oHol = new HolEngine();
            StringBuilder engineInput = new StringBuilder();

            SymetiaInput OSymetiaInput = JsonConvert.DeserializeObject<SymetiaInput>(inStr); // deserializza json

            // DeserializeObject yields null for the JSON literal null, which is handled like an
            // empty request.
            if (OSymetiaInput == null) {
                return 1;
            }

            // Only the value 1 turns on logging, and the text must parse as an integer.
            if (Convert.ToInt32(OSymetiaInput.I_Debug) == 1)
            {
                bdbg = true;
            }

            ret = oHol.ServiceStart(inDir, OSymetiaInput.I_Key);
            JObject jResultObject = new JObject();

            if (ret != 0)
            {
                if (bdbg)
                {
                    LogMessageToFile("dll initialize error");
                }

                // Gives e.g. {"critical_error": "initialize error  <engine message>",
                // "critical_code": "9999"}, with two spaces because the literal already ends in
                // one.
                jResultObject.Add(new JProperty("critical_error", 
                    String.Format("{0} {1}", "initialize error ", oHol.SystemMessage.ToString())));

                jResultObject.Add(new JProperty("critical_code", Convert.ToString(9999)));

                outStr = jResultObject.ToString();

                return 1;
            }

            // Fields are appended in this fixed order, with I_BaseDens and I_BaseMode sent before
            // I_BaseBar. For a request of {} every value is empty, giving
            // "I_Family=;I_Product=;...".
            AddField(engineInput, "I_Family", OSymetiaInput.I_Family);
            AddField(engineInput, "I_Product", OSymetiaInput.I_Product);
            AddField(engineInput, "I_BaseSea", OSymetiaInput.I_BaseSea);
            AddField(engineInput, "I_BaseDens", OSymetiaInput.I_BaseDens);      
            AddField(engineInput, "I_BaseMode", OSymetiaInput.I_BaseMode);      
            AddField(engineInput, "I_BaseBar", OSymetiaInput.I_BaseBar);
            AddField(engineInput, "I_Active1", OSymetiaInput.I_Active1);
            AddField(engineInput, "I_AirflowZL1", OSymetiaInput.I_AirflowZL1);
            AddField(engineInput, "I_AirflowAL1", OSymetiaInput.I_AirflowAL1);
            AddField(engineInput, "I_AirmassZL1", OSymetiaInput.I_AirmassZL1);
            AddField(engineInput, "I_AirmassAL1", OSymetiaInput.I_AirmassAL1);
            AddField(engineInput, "I_AirTleZL1", OSymetiaInput.I_AirTleZL1);
            AddField(engineInput, "I_AirRfeZL1", OSymetiaInput.I_AirRfeZL1);
            AddField(engineInput, "I_AirTleAL1", OSymetiaInput.I_AirTleAL1);
            AddField(engineInput, "I_AirRfeAL1", OSymetiaInput.I_AirRfeAL1);
            AddField(engineInput, "I_EtaZL1", OSymetiaInput.I_EtaZL1);
            AddField(engineInput, "I_AirPaZL1", OSymetiaInput.I_AirPaZL1);
            AddField(engineInput, "I_AirPaAL1", OSymetiaInput.I_AirPaAL1);
            AddField(engineInput, "I_Active2", OSymetiaInput.I_Active2);
            AddField(engineInput, "I_AirflowZL2", OSymetiaInput.I_AirflowZL2);
            AddField(engineInput, "I_AirflowAL2", OSymetiaInput.I_AirflowAL2);
            AddField(engineInput, "I_AirmassZL2", OSymetiaInput.I_AirmassZL2);
            AddField(engineInput, "I_AirmassAL2", OSymetiaInput.I_AirmassAL2);
            AddField(engineInput, "I_AirTleZL2", OSymetiaInput.I_AirTleZL2);
            AddField(engineInput, "I_AirRfeZL2", OSymetiaInput.I_AirRfeZL2);
            AddField(engineInput, "I_AirTleAL2", OSymetiaInput.I_AirTleAL2);
            AddField(engineInput, "I_AirRfeAL2", OSymetiaInput.I_AirRfeAL2);
            AddField(engineInput, "I_EtaZL2", OSymetiaInput.I_EtaZL2);
            AddField(engineInput, "I_AirPaZL2", OSymetiaInput.I_AirPaZL2);
            AddField(engineInput, "I_AirPaAL2", OSymetiaInput.I_AirPaAL2);

            AddField(engineInput, "I_Serie", OSymetiaInput.I_Serie);
            AddField(engineInput, "I_Bypass", OSymetiaInput.I_Bypass);
            AddField(engineInput, "I_PTQta", OSymetiaInput.I_PTQta);
            AddField(engineInput, "I_MatPlate", OSymetiaInput.I_MatPlate);
            AddField(engineInput, "I_MatFra", OSymetiaInput.I_MatFra);
            // I_PTSize alone goes through Convert.ToInt32 unless it is empty, in which case it is
            // sent empty, while every other field is passed as text. "012" is sent as "12".
            AddField(engineInput, "I_PTSize", String.IsNullOrEmpty(OSymetiaInput.I_PTSize) ? (object)"" : Convert.ToInt32(OSymetiaInput.I_PTSize));
            AddField(engineInput, "I_PTLen", OSymetiaInput.I_PTLen);
            AddField(engineInput, "I_BypDmp", OSymetiaInput.I_BypDmp);
            AddField(engineInput, "I_BypWidth", OSymetiaInput.I_BypWidth);
            AddField(engineInput, "I_BypVelo", OSymetiaInput.I_BypVelo);

            // The whole request, I_Key included, is stored under "input" as a JSON-encoded string
            // rather than a nested object, so readers must parse it a second time.
            jResultObject.Add(new JProperty("input", JsonConvert.SerializeObject(OSymetiaInput)));

            if (bdbg)
            {
                LogMessageToFile(engineInput.ToString());
            }

            ret = oHol.Calculate(engineInput.ToString());

            if (ret != 0)
            {
                if (bdbg)
                {
                    LogMessageToFile(HolEngine.MessageText(ret));
                    LogMessageToFile(oHol.SystemMessage);
                }

                // MessageText is called on the type, so this text depends only on the code, while
                // SystemMessage goes only to the log.
                jResultObject.Add(new JProperty("critical_error", HolEngine.MessageText(ret)));

                jResultObject.Add(new JProperty("critical_code", Convert.ToString(ret)));

                outStr = jResultObject.ToString();
            }
            else
            {
                int iNumberOfResults = oHol.NumberOfResults();

                if (bdbg)
                {
                    LogMessageToFile(Convert.ToString(iNumberOfResults));
                }

                string strDataOutput = "";
                JArray jResultObjectOut = new JArray();

                // Result indexes are 1-based, from 1 through NumberOfResults inclusive.
                for (int i = 1; i <= iNumberOfResults; i++)
                {
                    // ret is overwritten here, so the method returns the code of the last
                    // GetResult call. Results with a non-zero code are left out of the array
                    // without any entry.
                    ret = oHol.GetResult(i, ref strDataOutput);
                    if (bdbg)
                    {
                        LogMessageToFile("GetRezult:" + Convert.ToString(ret) + " " + strDataOutput);
                    }
                    if (ret == 0)
                    {
                        //Crea Json di uscita
                        string[] fieldPairs = strDataOutput.Split(';');
                        if (bdbg)
                        {
                            LogMessageToFile("asX:" + fieldPairs.ToString());
                        }

                        JObject jOutObject = new JObject();

                        // Only the text before the first '=' and the text between the first and
                        // second '=' are kept, so "A=1=2" becomes A:"1". A segment with no '=',
                        // such as an empty one after a trailing ';', throws on index 1, and a
                        // repeated field name makes JObject.Add throw.
                        for (int oi = 0; oi < fieldPairs.Length; oi++)
                        {
                            String[] fieldAndValue = fieldPairs[oi].Split('=');
                            jOutObject.Add(new JProperty(fieldAndValue[0], fieldAndValue[1]));
                        }

                        jResultObjectOut.Add(jOutObject);
                    }
                }

                JObject oversOggetto = new JObject();
                oversOggetto.Add(new JProperty("WrapperVer", ver));
                jResultObjectOut.Add(oversOggetto);


                jResultObject.Add(new JProperty("output", jResultObjectOut));
                outStr = jResultObject.ToString();
                // The key is masked only in the logged copy, and outStr itself still holds it
                // inside "input". The empty check is there because Replace throws on an empty
                // search string.
                if (bdbg)
                    LogMessageToFile(String.IsNullOrEmpty(OSymetiaInput.I_Key) ? outStr : outStr.Replace(OSymetiaInput.I_Key, "***"));
            }

            outStr = jResultObject.ToString();
            // Reached after both Calculate outcomes, but not when ServiceStart failed.
            oHol.ServiceEnd();

            return ret;
        }


        /// <summary>
        /// Appends one line like "&lt;date time&gt;: &lt;msg&gt;." to MyTest.txt in the process's
        /// current directory, not inDir, creating the file if needed. The timestamp uses the
        /// current culture's general format, and the finally block closes the writer even when
        /// WriteLine throws.
        /// </summary>
        public void LogMessageToFile(string msg)
        {
            StreamWriter sw = System.IO.File.AppendText(Path.Combine(Directory.GetCurrentDirectory(), "MyTest.txt"));
            try
            {
                sw.WriteLine(String.Format("{0:G}: {1}.", System.DateTime.Now, msg));
            }
            finally
            {
                sw.Close();
            }
       
        }

        /// <summary>
        /// Puts a ';' before every field but the first, so an empty builder plus (I_Family, " TS ")
        /// gives "I_Family=TS", and a following (I_PTSize, 12) adds ";I_PTSize=12". Non-string
        /// values go through Convert.ToString with the current culture. oValue must not be null
        /// because GetType is called on it, and values are not escaped, so a ';' or '=' inside one
        /// reaches the engine unchanged.
        /// </summary>
        public void AddField(StringBuilder sData, string sField, object oValue)
        {
            string sValue;

            if (oValue.GetType() == typeof(System.String))
            {
                sValue = oValue.ToString();
            }
            else
            {
                sValue = Convert.ToString(oValue);
            }
            if (sData.Length > 0) sData.Append(";");
            sData.Append(sField); sData.Append("="); sData.Append(sValue.Trim());
        }

    }
}
