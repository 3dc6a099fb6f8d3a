/*
 * Handles engine requests: each handler reads a JSON request, works on the shared Singleton
 * instance, and returns a reply string built through JsonHelper. Startup checks the key and data
 * path, decodes the security string through GetSecurity into the expert level, rebates and
 * workbook password, and then calls OpenBaseWorkSheets. OpenBaseWorkSheets loads the selector,
 * step, frame and bar tables and the parameter dictionary from Base{mode}.xlsx into the Singleton.
 * ReadParam, ReadRebates and GetFields then serve from that loaded state, and Shutdown clears most
 * of it again. Most handlers catch exceptions and turn them into an error result-state reply.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Newtonsoft.Json.Linq;
using SpreadsheetGear;
using SpreadsheetGear.Data;

namespace braretia.Eng.Renrorix
{

    internal class EngineHelper
    {
        /// <summary>
        /// Returns the opened workbook, or null, and reports the outcome through sError: "OK",
        /// "ER9011" when the file does not exist, or "ER9100;" followed by the full exception text
        /// when opening fails. Each call creates a new workbook set.
        /// </summary>
        public static IWorkbook OpenWorkBook(string sFileName, string sPassword, ref string sError)
        {
            IWorkbook NameWorkbook;
            IWorkbookSet oWorkbookSet = null;
            IWorkbook oWorkBook = null;
            sError = "OK";
            if (File.Exists(sFileName))
            {
                try
                {
                    oWorkbookSet = Factory.GetWorkbookSet();
                    // Operators.CompareString treats a null string as empty, so a null or empty
                    // password opens the file without a password.
                    if (Operators.CompareString(sPassword, "", false) == 0)
                    {
                        oWorkBook = oWorkbookSet.Workbooks.Open(sFileName);
                    }
                    else
                    {
                        oWorkBook = oWorkbookSet.Workbooks.Open(sFileName, sPassword);
                    }
                    NameWorkbook = oWorkBook;
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    // The code before the semicolon is split off by OpenBaseWorkSheets, which
                    // passes the rest on as message text.
                    sError = $"ER9100;{ex}";
                    NameWorkbook = null;
                    ProjectData.ClearProjectError();
                }
            }
            else
            {
                sError = "ER9011";
                NameWorkbook = null;
            }

            return NameWorkbook;
        }
        /// <summary>
        /// With Key "ALL", writes every entry of ParamRENRORIX as its own property. Otherwise it
        /// writes the value for that one key as ParValue, with "" when the key is absent.
        /// ParamRENRORIX is filled by OpenBaseWorkSheets, so before a successful load the
        /// dictionary access throws and the catch returns ER9999.
        /// </summary>
        public static string ReadParam(JObject oRequest)
        {
            string res;
            try
            {
                string pKey = Conversions.ToString(JsonHelper.GetJValue(oRequest["Key"], ""));
                Conversions.ToString(JsonHelper.GetJValue(oRequest["Mode"], ""));

                object value = "";
                Dictionary<string, object> colParm = null;
                colParm = Singleton.GetInstance().ParamRENRORIX;
                // The comparison is ordinal and case-sensitive, so "all" is looked up as an
                // ordinary parameter key.
                if (Operators.CompareString(pKey, "ALL", false) == 0)
                {
                    JsonHelper oJW = new JsonHelper(true);
                    foreach (string key in colParm.Keys)
                    {
                        oJW.Writer.WritePropertyName(key);
                        var key1 = key;
                        var tryGetValue = colParm.TryGetValue(key1, out value);
                        value = Conversions.ToString(value);
                        if (!tryGetValue) 
                            value = "";
                        oJW.Writer.WriteValue(value);
                    }
                    oJW.SetResultState();
                    res = oJW.GetAndClose(true);
                }
                else
                {
                    Singleton oLic = Singleton.GetInstance();
                    var key  = pKey;
                    var tryGetValue = colParm.TryGetValue(key, out value);
                    value = Conversions.ToString(value);
                    if (!tryGetValue) 
                        value = "";
                    JsonHelper oJW = new JsonHelper(true);
                    oJW.Writer.WritePropertyName("ParValue");
                    oJW.Writer.WriteValue(value);
                    oJW.SetResultState();
                    res = oJW.GetAndClose(true);
                }
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                var e = exception;
                res = JsonHelper.SetRSTate("ER9999", 1, "ReadParam: " + e.Message);
                ProjectData.ClearProjectError();
            }
            return res;
            
        }
        /// <summary>
        /// The serialized base data for the requested Mode is written as one string value under
        /// Table, so it reaches the client as escaped text and not as a nested JSON object.
        /// </summary>
        public static string ReadBaseData(JObject oRequest)
        {
            string reply;
            try
            {
                string sData =
                    JsonHelper.SerializeBaseData(Conversions.ToString(JsonHelper.GetJValue(oRequest["Mode"], "")));
                JsonHelper oJW = new JsonHelper(true);
                oJW.Writer.WritePropertyName("Table");
                oJW.Writer.WriteValue(sData);
                oJW.SetResultState();
                reply = oJW.GetAndClose(true);
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                var e = exception;
                reply = JsonHelper.SetRSTate("ER9999", 1, "ReadBaseData: " + e.Message);
                ProjectData.ClearProjectError();
            }
            return reply;
        }
        /// <summary>
        /// Decodes RebateKey into the Singleton's RebELH array and replies with properties RB0 to
        /// RB9. This method has no catch, so decoding or indexing errors propagate to the caller.
        /// </summary>
        public static string ReadRebates(JObject oRequest)
        {
            string mode = Conversions.ToString(JsonHelper.GetJValue(oRequest["Mode"], ""));
            string sSec = Conversions.ToString(JsonHelper.GetJValue(oRequest["RebateKey"], ""));
            double[] adRebate = new double[10];
            // The field is passed by ref, so GetRebateArray writes straight into the shared array;
            // with a "BRARETIA:" key this call also reloads the base worksheets for the mode.
            GetRebateArray(sSec, ref Singleton.GetInstance().RebELH, mode);
            // adRebate now refers to the shared array, so it holds exactly the values
            // GetRebateArray just wrote.
            adRebate = Singleton.GetInstance().RebELH;
            JsonHelper oJW = new JsonHelper(true);
            // Indices 0 to 9 are read, so RebELH must have at least ten elements.
            int num = 9;
            for (int i = 0, loopTo = num; i <= loopTo; i++)
            {
                oJW.Writer.WritePropertyName("RB" + Conversions.ToString(i));
                oJW.Writer.WriteValue(adRebate[i]);
            }
            oJW.SetResultState();
            return oJW.GetAndClose(true);
        }
        /// <summary>
        /// Builds DataPath\Base{mode}.xlsx (mode "ELH" gives BaseELH.xlsx) and loads its tables
        /// into the Singleton. Returns "OK" on success, or an error result-state reply when the
        /// workbook cannot be opened.
        /// </summary>
        public static string OpenBaseWorkSheets(string sMode)
        {
            string reply;
            string sError = "OK";
            Singleton oLic = Singleton.GetInstance();
            string sFileName = System.IO.Path.Combine(oLic.DataPath, string.Format("Base{0}.xlsx", sMode));
            IWorkbook oWorkBook = OpenWorkBook(sFileName, oLic.PrsPwd, ref sError);
            if (Operators.CompareString(sError, "OK", false) != 0)
            {
                // For "ER9100;<exception>", arr[0] is "ER9100", and Substring(7) drops that
                // seven-character prefix plus the semicolon, leaving only the exception text as
                // the message.
                if (sError.Contains(";"))
                {
                    string[] arr = sError.Split(';');
                    reply = JsonHelper.SetRSTate(arr[0], 1, sError.Substring(7));
                }
                else
                {
                    // A missing file gives the plain code ER9011, and the file name is passed as
                    // an argument for the message.
                    reply = JsonHelper.SetRSTate(sError, 1, "", new object[] { sFileName });
                }
            }
            else
            {
                // A new dictionary replaces the previous one, so selectors from an earlier load do
                // not survive a reload.
                oLic.SelectorExcel = new Dictionary<string, System.Data.DataTable>();
                int num = oWorkBook.Worksheets.Count - 1;
                for (int i = 0, loopTo = num; i <= loopTo; i++)
                {
                    IWorksheet oWorksheet = oWorkBook.Worksheets[i];
                    // Sheet names are matched by prefix ignoring case. Cell B1 of each selector
                    // sheet holds the address of the range that is read into the table.
                    if (oWorksheet.Name.StartsWith("selector", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The workbook set lock is held only while cells are read; the DataTable
                        // is filtered after release because it no longer depends on the workbook.
                        oWorksheet.WorkbookSet.GetLock();
                        string sRange = Conversions.ToString(oWorksheet.Cells["B1"].Value);
                        var dt = oWorksheet.Range[sRange].GetDataTable(GetDataFlags.None);
                        oWorksheet.WorkbookSet.ReleaseLock();
                        if (dt.Rows.Count > 0)
                        {
                            // A row with Ptot equal to 0 is removed only when exactly one such row
                            // exists; with none or several, the table is kept unchanged.
                            var Rows = dt.Select("Ptot=0");
                            if (Rows.Length == 1)
                            {
                                dt.Rows.Remove(Rows[0]);
                            }
                        }
                        // Tables are keyed by lower-cased sheet name, so two sheets whose names
                        // differ only in case make Dictionary.Add throw.
                        oLic.SelectorExcel.Add(oWorksheet.Name.ToLowerInvariant(), dt);
                    }
                }

                // For StepManager, FrameManager and BarManager, cell A1 (Cells[0,0]) holds the
                // address of the data range instead of B1 as on the selector sheets.
                IWorksheet workWorksheet = oWorkBook.Worksheets["StepManager"];
                workWorksheet.WorkbookSet.GetLock();
                string wRange = Conversions.ToString(workWorksheet.Cells[0, 0].Value);
                var wdt = workWorksheet.Range[wRange].GetDataTable(GetDataFlags.None);
                workWorksheet.WorkbookSet.ReleaseLock();
                oLic.StepManager = wdt;
                workWorksheet = oWorkBook.Worksheets["FrameManager"];
                workWorksheet.WorkbookSet.GetLock();
                wRange = Conversions.ToString(workWorksheet.Cells[0, 0].Value);
                wdt = workWorksheet.Range[wRange].GetDataTable(GetDataFlags.None);
                workWorksheet.WorkbookSet.ReleaseLock();
                oLic.FrameManager = wdt;
                workWorksheet = oWorkBook.Worksheets["BarManager"];
                workWorksheet.WorkbookSet.GetLock();
                wRange = Conversions.ToString(workWorksheet.Cells[0, 0].Value);
                wdt = workWorksheet.Range[wRange].GetDataTable(GetDataFlags.None);
                workWorksheet.WorkbookSet.ReleaseLock();
                oLic.BarManager = wdt;
                workWorksheet = oWorkBook.Worksheets["ParamData"];
                workWorksheet.WorkbookSet.GetLock();
                oLic.ParamRENRORIX = Helper.ReadParameter(workWorksheet);
                workWorksheet.WorkbookSet.ReleaseLock();
                // The price workbook is optional: when it fails to open, sError is reset to "OK",
                // the load still succeeds, and PPriceELH keeps whatever it held before.
                sFileName = System.IO.Path.Combine(oLic.DataPath, "BaseELHPr.xlsx");
                oWorkBook = OpenWorkBook(sFileName, oLic.PrsPwd, ref sError);
                if (Operators.CompareString(sError, "OK", false) != 0)
                {
                    workWorksheet = null;
                    sError = "OK";
                }
                else
                {
                    workWorksheet = oWorkBook.Worksheets["Interface"];
                    oLic.PPriceELH = workWorksheet;
                }

                reply = sError;
            }
            return reply;
        }
        /// <summary>
        /// Refuses work with ER0006 until Startup has succeeded, and with ER0007 when the
        /// upper-cased mode is not an ELH exchanger type. Otherwise it returns the field list built
        /// for that mode as one string under SFields.
        /// </summary>
        public static string GetFields(JObject oRequest, bool bStarted)
        {
            string reply;
            try
            {
                string sM = Conversions.ToString(JsonHelper.GetJValue(oRequest["Mode"], ""));
                if (!bStarted)
                {
                    reply = JsonHelper.SetRSTate("ER0006", 1);
                }
                else
                {
                    sM = sM.ToUpper(CultureInfo.InvariantCulture);
                    if (TestInput.ExchangerType(sM) != TestInput.EType.ELH)
                    {
                        reply = JsonHelper.SetRSTate("ER0007", 1);
                    }
                    else
                    {
                        var oFl = new SFields();
                        oFl.CreateFields(sM);
                        JsonHelper oJW = new JsonHelper(true);
                        oJW.Writer.WritePropertyName("SFields");
                        oJW.Writer.WriteValue(oFl.FieldsString(""));
                        oJW.SetResultState();
                        reply = oJW.GetAndClose(true);
                    }
                }
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                var e = exception;
                reply = JsonHelper.SetRSTate("ER9999", 1, "GetFields: " + e.Message);
                ProjectData.ClearProjectError();
            }
            return reply;
        }
        /// <summary>
        /// Builds a success reply with no properties.
        /// </summary>
        private string ClearCache(JObject oRequest)
        {
            string sOut;
            try
            {
                var oJW = new JsonHelper(true);
                oJW.SetResultState();
                sOut = oJW.GetAndClose(true);
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                var e = exception;
                sOut = JsonHelper.SetRSTate("ER9999", 1, "ClearCache: " + e.Message);
                ProjectData.ClearProjectError();
            }
            return sOut;
        }
        /// <summary>
        /// Decrypts the security string into semicolon fields: comma-separated rebates, expert
        /// level, workbook password, and an expiry in yyyymmdd form. Returns 100 when decryption
        /// yields nothing, 101 when the current date is past the expiry, and 0 after filling the
        /// ref outputs. On 100 or 101 no output is changed.
        /// </summary>
        public static int GetSecurity(string sSecurity, ref int iExpert, ref double[] adRebate, ref string sPrsPwd) 
        {
            // GetSecurity = 0, wenn ok; < 100 <= Error
            string sAll = Helper.BraretiaCrypt("D", "CRYPT_KEY_PLACEHOLDER", sSecurity);
            if (sAll.Length == 0)
                return 100;
            string[] sArr = sAll.Split(';');
            string sDate = sArr[3];
            System.DateTime dtNow = DateAndTime.Now;
            // The year, month and day of the expiry are compared in turn, so the expiry day itself
            // still counts as valid; only a later year, a later month in the same year, or a later
            // day in the same month is rejected.
            if (DateAndTime.Year(dtNow) > Conversion.Val(sDate.Substring(0, 4)))
                return 101;
            if (DateAndTime.Year(dtNow) == Conversion.Val(sDate.Substring(0, 4)))
            {
                if (DateAndTime.Month(dtNow) > Conversion.Val(sDate.Substring(4, 2)))
                {
                    return 101;
                }
                if (DateAndTime.Month(dtNow) == Conversion.Val(sDate.Substring(4, 2)))
                {
                    if (DateAndTime.Day(dtNow) > Conversion.Val(sDate.Substring(6, 2)))
                    {
                        return 101;
                    }
                }
            }
            // The do-while fills the first three rebate slots, indices 0 to 2, from the
            // comma-separated first field.
            int i = 0;
            do 
            {
                adRebate[i] = Conversion.Val(sArr[0].Split(',')[i]);
                i++;
            }
            while (i <= 2);
            // Conversion.Val parses the leading number, and Math.Round rounds halves to even, so
            // "2.5" gives 2.
            iExpert = (int)Math.Round(Conversion.Val(sArr[1]));
            sPrsPwd = sArr[2];
            return 0;
        }
        /// <summary>
        /// Accepts two key formats and always writes from index 0 of adRebate. Returns 100 only
        /// when an encrypted key decrypts to nothing, otherwise 0.
        /// </summary>
        public static int GetRebateArray(string sSecurity, ref double[] adRebate, string sType)
        {
            // Plain key: for "BRARETIA:x:1;2;3" the third colon part "1;2;3" gives adRebate[0..2]
            // = 1, 2, 3, and every listed value is copied. The base worksheets for sType are
            // reloaded first, and their result is not checked.
            if (sSecurity.StartsWith("BRARETIA:", StringComparison.InvariantCulture))
            {
                string[] s1 = sSecurity.Split(':')[2].Split(';');
                OpenBaseWorkSheets(sType);
                int loopTo = s1.Length - 1;
                for (int i = 0; i <= loopTo; i++)
                    adRebate[i] = Conversion.Val(s1[i]);
            }
            else
            {
                // Encrypted key: same decryption as GetSecurity, but without the expiry check;
                // only the first three comma values of the first field are copied.
                string sAll1 = Helper.BraretiaCrypt("D", "CRYPT_KEY_PLACEHOLDER", sSecurity);
                if (sAll1.Length == 0)
                {
                    return 100;
                }

                string[] sArr1 = sAll1.Split(';');
                string[] sArr = sArr1[0].Split(',');
                int loopTo1 = 3 - 1;
                for (int i = 0; i <= loopTo1; i++)
                    adRebate[i] = Conversion.Val(sArr[i]);
            }
            return 0;
        }
        /// <summary>
        /// Wraps the supplied version text as the Version property of a success reply.
        /// </summary>
        public static string GetVersion(string sVersion)
        {
            string reply;
            try
            {
                JsonHelper oJW = new JsonHelper(true);
                oJW.Writer.WritePropertyName("Version");
                oJW.Writer.WriteValue(sVersion);
                oJW.SetResultState();
                reply = oJW.GetAndClose(true);
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                var e = exception;
                reply = JsonHelper.SetRSTate("ER9999", 1, "GetVersion: " + e.Message);
                ProjectData.ClearProjectError();
            }
            return reply;
        }
        /// <summary>
        /// Validates the request, stores the data path and modes in the Singleton, decodes the key,
        /// loads the ELH base worksheets and reads the optional debug file. bStarted is set only
        /// when every step up to the end succeeds.
        /// </summary>
        public static string Startup(JObject oRequest, ref bool bStarted)
        {
            string obj;
            try
            {
                
                string sSecurity = Conversions.ToString(JsonHelper.GetJValue(oRequest["ProgKey"], ""));
                Conversions.ToString(JsonHelper.GetJValue(oRequest["UserName"], ""));
                Conversions.ToString(JsonHelper.GetJValue(oRequest["Password"], ""));
                string sFilePath = Conversions.ToString(JsonHelper.GetJValue(oRequest["DataPath"], ""));
                string sInMode = Conversions.ToString(JsonHelper.GetJValue(oRequest["InternValue"], ""));
                // -1 means no Expert value was sent, so the level decoded from the key is kept.
                int iExpert = Conversions.ToInteger(JsonHelper.GetJValue(oRequest["Expert"], -1));
                if (Operators.CompareString(sSecurity, "", false) == 0)
                {
                    obj = JsonHelper.SetRSTate("ER0001", 1);
                    return obj;
                }

                // Both an empty path and a lone backslash are rejected here, before the trailing
                // backslash is stripped below.
                if (Operators.CompareString(sFilePath, "", false) == 0 | Operators.CompareString(sFilePath, "\\", false) == 0)
                {
                    obj = JsonHelper.SetRSTate("ER0002", 1);
                    return obj;
                }

                bool bNoPriceKey = false;
                JsonHelper oJW;
                Singleton oLic = Singleton.GetInstance();
                oLic.DataPath = sFilePath;
                oLic.Col = null;
                if (Operators.CompareString(sInMode, "", false) == 0)
                {
                    oLic.InternMode = 0;
                }
                else if (Operators.CompareString(sInMode, "INTERN_VALUE_1_PLACEHOLDER", false) == 0)
                {
                    oLic.InternMode = 1;
                }
                else if (Operators.CompareString(sInMode, "INTERN_VALUE_2_PLACEHOLDER", false) == 0)
                {
                    oLic.InternMode = 2;
                }
                else
                {
                    oLic.InternMode = 0;
                }

                // Only one trailing backslash is removed, so "C:\Data\" becomes "C:\Data".
                if (oLic.DataPath.EndsWith("\\"))
                    oLic.DataPath = oLic.DataPath.Substring(0, oLic.DataPath.Length - 1);
                // ER0003 means the directory does not exist; ER0004 means the existence check
                // itself threw.
                try
                {
                    if (Directory.Exists(oLic.DataPath))
                    {
                    }
                    else
                    {
                        obj = JsonHelper.SetRSTate("ER0003", 1);
                        return obj;
                    }
                }
                catch (Exception exception)
                {
                    ProjectData.SetProjectError(exception);
                    var e = exception;
                    obj = JsonHelper.SetRSTate("ER0004", 1);
                    ProjectData.ClearProjectError();
                    return obj;
                }

                // GetSecurity writes directly into the Singleton fields, and only when it returns
                // 0.
                int lRet = EngineHelper.GetSecurity(sSecurity, ref oLic.Expert, ref oLic.RebELH, ref oLic.PrsPwd);

                if (iExpert != -1)
                    oLic.Expert = iExpert;
                // An expert level of 1 or lower forces mode 1 whatever InternValue said. After a
                // failed key check, Expert keeps its earlier value or the request override.
                if (oLic.Expert <= 1)
                    oLic.InternMode = 1;
                // A bad or expired key does not stop startup: loading continues and bStarted
                // becomes true, but the reply is ER0005 instead of plain success.
                if (lRet != 0)
                {
                    bNoPriceKey = true;
                    oLic.NoPriceExpiredKey = true;
                }
                // If the base workbook cannot be loaded, its error reply is returned and bStarted
                // stays false.
                string sErr = OpenBaseWorkSheets("ELH");
                if (Operators.CompareString(sErr, "OK", false) != 0)
                {
                    obj = sErr;
                    return obj;
                }
                // Debug file layout: line one is the mode, line two the file, and an optional line
                // three the price setting. A file with fewer than two lines leaves the previous
                // debug settings unchanged.
                string sFile = Path.Combine(sFilePath, "DebugModeRENRORIX.txt");
                if (!File.Exists(sFile))
                {
                    oLic.DebugModeRENRORIX = 0;
                    oLic.DebugPriceRENRORIX = 0;
                }
                else
                {
                    string[] sa = File.ReadAllLines(sFile);
                    if (sa.Length >= 2)
                    {
                        oLic.DebugFileRENRORIX = sa[1];
                        oLic.DebugModeRENRORIX = (int)Math.Round(Conversion.Val(sa[0]));
                        oLic.DebugPriceRENRORIX = sa.Length >= 3 ? (int)Math.Round(Conversion.Val(sa[2])) : 0;
                    }
                }
                // Only the local reference is cleared; the Singleton instance itself stays
                // populated.
                oLic = null;
                bStarted = true;
                oJW = new JsonHelper(true);
                oJW.SetResultState();
                if (!bNoPriceKey)
                    obj = oJW.GetAndClose(true);
                else
                    obj = JsonHelper.SetRSTate("ER0005", 1);
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                var e = exception;
                obj = JsonHelper.SetRSTate("ER9999", 1, $"Startup: {e.Message}");
                ProjectData.ClearProjectError();
            }
            return obj;
        }
        /// <summary>
        /// Resets the credentials, paths, expert level and loaded tables in the Singleton and
        /// returns a success reply. BarManager, PPriceELH, InternMode, the debug settings and
        /// NoPriceExpiredKey keep their values.
        /// </summary>
        public static string Shutdown()
        {
            Singleton oLic = Singleton.GetInstance();

            oLic.PrsPwd = "";
            oLic.DataPath = "";
            oLic.DBPwd = "";
            oLic.DBUser = "";
            oLic.ExchangerType = "";
            oLic.Expert = 0;
            oLic.SelectorExcel?.Clear();
            oLic.SelectorExcel = null;
            oLic.StepManager = null;
            oLic.FrameManager = null;
            oLic.ParamRENRORIX = null;
            oLic.RebELH = null;
            oLic.SystemMessage = "";
            JsonHelper oJW = new JsonHelper(true);
            oJW.SetResultState();
            return oJW.GetAndClose(true);
        }
    }
}
