/*
 * Builds indented JSON response text and copies JSON request properties onto objects through
 * Visual Basic late binding. An instance chains a JsonTextWriter to a StringWriter to a
 * StringBuilder. The constructor usually opens the root object. Callers then add content through
 * SetResultState, WriteMessageToArray, WriteDataSetToJsonObject or the Writer property, and finish
 * with GetAndClose, which returns the text and nulls all three fields, so each instance serves one
 * document. Data objects are read through getters named with an "O" prefix and written through
 * setters named with an "I" prefix. Static helpers build one-shot result-state strings and unwrap
 * JSON arrays.
 */
using Microsoft.VisualBasic.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.IO;

namespace braretia.Eng.Renrorix
{
    internal class JsonHelper : IDisposable
    {
        /// <summary>
        /// Receives all text written through msw and moWriter; GetAndClose reads it once and then
        /// clears it.
        /// </summary>
        private StringBuilder msb;
        private StringWriter msw;
        private JsonTextWriter moWriter;

        /// <summary>
        /// Disposes only the StringWriter. After GetAndClose, msw is already null, so calling
        /// Dispose then does nothing.
        /// </summary>
        public void Dispose()
        {
            if (msw != null)
            {
                msw.Dispose();
                msw = null;
            }
        }
        
        /// <summary>
        /// Pass false when the caller must write its own root token, for example an array;
        /// GetAndClose(false) is the matching call.
        /// </summary>
        public JsonHelper(bool bSetStartObject = true)
        {
            msb = null;
            msw = null;
            moWriter = null;
            msb = new StringBuilder();
            msw = new StringWriter(msb);
            moWriter = new JsonTextWriter(msw)
            {
                Formatting = Formatting.Indented
            };
            if (bSetStartObject)
            {
                moWriter.WriteStartObject();
            }
        }
        /// <summary>
        /// Close finishes the writer, and msb is read only after that. Clearing the fields means
        /// any later call on this instance hits a null writer.
        /// </summary>
        internal string GetAndClose(bool bSetEndObject = true)
        {
            if (bSetEndObject)
            {
                moWriter.WriteEndObject();
            }
            moWriter.Close();
            string str = msb.ToString();
            msb.Clear();
            moWriter = null;
            msw = null;
            msb = null;
            return str;
        }
        /// <summary>
        /// For "OK", only the RState property is written, so the empty info and null arguments
        /// passed here never reach the output.
        /// </summary>
        internal void SetResultState()
        {
            this.SetResultState("OK", -1, "", (object[])null);
        }

        /// <summary>
        /// Writes one nested object at the writer's current position, so a property name or array
        /// context must already be open. Each entry from SFields has its last character stripped
        /// before matching against the uppercase names in oPropToIgnore. For example, entry
        /// "O_NAMEx" gives key "O_NAME", property name "NAME" and getter "ONAME". Returns false on
        /// any exception; tokens written before the failure stay in the output.
        /// </summary>
        internal bool WriteDataSetToJsonObject(string sMode, object oDataset, string[] oPropToIgnore, int iExpert)
        {
            bool written;
            string str = "";
            try
            {
                SFields sFields = new SFields();
                sFields.CreateFields(sMode);
                // An empty entry, such as one after a trailing ';', makes Substring(0, -1) throw,
                // so the method returns false.
                string[] fieldEntries = sFields.get_DataString(sMode).Split(new char[] { ';' });
                var writer = this.moWriter;
                writer.WriteStartObject();
                for (int i = 0; i < fieldEntries.Length; i++)
                {
                    str = fieldEntries[i];
                    if (!oPropToIgnore.Contains<string>(str.Substring(0, str.Length - 1).ToUpper(CultureInfo.InvariantCulture)))
                    {
                        // Drops the first two characters and then the trailing character, leaving
                        // the JSON property name that also forms the getter name.
                        str = str.Substring(2);
                        str = str.Substring(0, str.Length - 1);
                        writer.WritePropertyName(str);
                        // The getter is found at runtime, so a missing "O" property throws and
                        // ends the method with false.
                        writer.WriteValue(RuntimeHelpers.GetObjectValue(Microsoft.VisualBasic.CompilerServices.Versioned.CallByName(RuntimeHelpers.GetObjectValue(oDataset), "O" + str, Microsoft.VisualBasic.CallType.Get, new object[0])));
                    }
                    else if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(str.Substring(0, str.Length - 1).ToUpperInvariant(), "O_PLIST", false) == 0 && iExpert <= 1)
                    {
                        this.moWriter.WritePropertyName("OPLIST");
                        this.moWriter.WriteStartArray();
                        // Each item of the late-bound OPlist must be an object[]; it becomes one
                        // inner JSON array, giving an array of arrays.
                        IEnumerator enumerator = ((IEnumerable)Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(oDataset, null, "OPlist", new object[0], null, null, null)).GetEnumerator();
                        try
                        {
                            while (enumerator.MoveNext())
                            {
                                object[] row = (object[])enumerator.Current;
                                this.moWriter.WriteStartArray();
                                int lastIndex = checked(row.Count<object>() - 1);
                                for (int j = 0; j <= lastIndex; j++)
                                {
                                    this.moWriter.WriteValue(RuntimeHelpers.GetObjectValue(row[j]));
                                }
                                this.moWriter.WriteEndArray();
                            }
                        }
                        finally
                        {
                            (enumerator as IDisposable)?.Dispose();
                        }
                        this.moWriter.WriteEndArray();
                    }
                }
                writer.WriteEndObject();
                writer = null;
                written = true;
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                Exception exception1 = exception;
                written = false;
                ProjectData.ClearProjectError();
            }
            return written;
        }

        /// <summary>
        /// Walks the top-level properties of oRequest and assigns each one to a setter named "I"
        /// plus the lowercased property name. Ignore matching uppercases that name, so
        /// oPropToIgnore must hold uppercase names. Returns an empty string on success, or the
        /// lowercased name of the property being handled when an exception occurred.
        /// </summary>
        internal string WriteJsonInputToDataset(JObject oRequest, ref object oDataset, string[] oPropToIgnore)
        {
            string str;
            string lower = "";
            try
            {
                IEnumerator<JToken> enumerator = oRequest.Children().GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        // The children of a JObject are JProperty tokens, so this cast holds for
                        // any JObject.
                        JProperty current = (JProperty)enumerator.Current;
                        lower = current.Name.ToLowerInvariant();
                        // JSON null values are skipped, which leaves the target property
                        // unchanged.
                        if (!oPropToIgnore.Contains<string>(lower.ToUpper(CultureInfo.InvariantCulture)) && current.Value.Type != JTokenType.Null)
                        {
                            object obj;
                            if (current.Value.Type == JTokenType.Float)
                            {
                                obj = current.Value.Value<double>();
                            }
                            else if (current.Value.Type == JTokenType.Integer)
                            {
                                // Value<int> throws for integers outside the Int32 range. The
                                // catch then reports this property name.
                                obj = current.Value.Value<int>();
                            }
                            else if (current.Value.Type == JTokenType.Boolean)
                            {
                                obj = current.Value.Value<bool>();
                            }
                            else if (current.Value.Type == JTokenType.Date)
                            {
                                obj = current.Value.Value<DateTime>();
                            }
                            else if (current.Value.Type == JTokenType.String)
                            {
                                obj = current.Value.Value<string>();
                            }
                            else
                            {
                                // Objects, arrays and other token types are passed to the setter
                                // as the JToken itself, not converted.
                                obj = current.Value;
                            }
                            Microsoft.VisualBasic.CompilerServices.Versioned.CallByName(RuntimeHelpers.GetObjectValue(oDataset), "I" + lower, Microsoft.VisualBasic.CallType.Set, new object[] { obj });
                        }
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
                str = "";
            }
            catch (Exception exception)
            {
                ProjectData.SetProjectError(exception);
                Exception exception1 = exception;
                // If the failure happens before the first property is read, lower is still empty,
                // and the result is the same as for success.
                str = lower;
                ProjectData.ClearProjectError();
            }
            return str;
        }
        /// <summary>
        /// Writes one complete message object at the current writer position: RState holds the
        /// message ID, RType is fixed at 1 and RInfo holds the text. When the first argument is
        /// itself an array, its elements are written flat into RArgs; otherwise every argument is
        /// written in order.
        /// </summary>
        internal void WriteMessageToArray(Message oMsg)
        {
            JsonTextWriter jsonTextWriter = this.moWriter;
            jsonTextWriter.WriteStartObject();
            this.moWriter.WritePropertyName("RState");
            this.moWriter.WriteValue(oMsg.ID);
            this.moWriter.WritePropertyName("RType");
            this.moWriter.WriteValue(1);
            this.moWriter.WritePropertyName("RInfo");
            this.moWriter.WriteValue(oMsg.Text);
            // Uses late binding to read the arguments' "length", so RArgs is left out when the
            // arguments are null or report a length of 0.
            if (oMsg.Arguments != null && Microsoft.VisualBasic.CompilerServices.Operators.ConditionalCompareObjectNotEqual(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(oMsg.Arguments, (System.Type)null, "length", new object[0], (string[])null, (System.Type[])null, (bool[])null), 0, false))
            {
                this.moWriter.WritePropertyName("RArgs");
                this.moWriter.WriteStartArray();
                if (!Microsoft.VisualBasic.Information.IsArray(RuntimeHelpers.GetObjectValue(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateIndexGet(oMsg.Arguments, new object[] { 0 }, (string[])null))))
                {
                    IEnumerator enumerator = ((IEnumerable)oMsg.Arguments).GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        object objectValue = RuntimeHelpers.GetObjectValue(enumerator.Current);
                        moWriter.WriteValue(RuntimeHelpers.GetObjectValue(objectValue));
                    }
                    
                }
                else
                {
                    IEnumerator enumerator = ((IEnumerable)Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateIndexGet(oMsg.Arguments, new object[] { 0 }, (string[])null)).GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        object objectValue = RuntimeHelpers.GetObjectValue(enumerator.Current);
                        moWriter.WriteValue(RuntimeHelpers.GetObjectValue(objectValue));
                    }
                }
                this.moWriter.WriteEndArray();
            }
            jsonTextWriter.WriteEndObject();
            jsonTextWriter = null;
        }
        /// <summary>
        /// Adds result properties to the object that is already open. Only a state that exactly and
        /// case-sensitively equals "OK" writes RState alone. Any other state also writes RType,
        /// RInfo and, when arguments exist, RArgs. For example, state "E1" with arguments ({1,2})
        /// gives RArgs [1,2], because an array in the first slot is flattened and any further
        /// arguments are ignored.
        /// </summary>
        internal void SetResultState(string sRState, int iRType, string sRInfo, params Object[] oRArgs)
        {
            this.moWriter.WritePropertyName("RState");
            this.moWriter.WriteValue(sRState);
            if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(sRState, "OK", false) != 0)
            {
                this.moWriter.WritePropertyName("RType");
                this.moWriter.WriteValue(iRType);
                this.moWriter.WritePropertyName("RInfo");
                this.moWriter.WriteValue(sRInfo);
                if (oRArgs != null && oRArgs.Count<object>() != 0)
                {
                    this.moWriter.WritePropertyName("RArgs");
                    this.moWriter.WriteStartArray();
                    if (!Microsoft.VisualBasic.Information.IsArray(RuntimeHelpers.GetObjectValue(oRArgs[0])))
                    {
                        object[] objArray = oRArgs;

                        
                        for (int i = 0; i < objArray.Length; i++)
                        {
                            object objectValue = RuntimeHelpers.GetObjectValue(objArray[i]);
                            this.moWriter.WriteValue(RuntimeHelpers.GetObjectValue(objectValue));
                        }
                    }
                    else
                    {
                        IEnumerator enumerator = ((IEnumerable)oRArgs[0]).GetEnumerator();
                        while (enumerator.MoveNext())
                        {
                            object objectValue = RuntimeHelpers.GetObjectValue(enumerator.Current);
                            this.moWriter.WriteValue(RuntimeHelpers.GetObjectValue(objectValue));
                        }
                        
                    }
                    this.moWriter.WriteEndArray();
                    
                }
            }
        }

        /// <summary>
        /// Returns a complete JSON object string in one call. When sRInfo is empty, RInfo is looked
        /// up in the message store by the state string. For "OK", the output is just {"RState":
        /// "OK"} in indented form.
        /// </summary>
        public static string SetRSTate(string sRState, int iRType, string sRInfo = "", params object[] oRArgs)
        {
            JsonHelper jsonHelper = new JsonHelper(true);
            if (Microsoft.VisualBasic.CompilerServices.Operators.CompareString(sRInfo, "", false) == 0)
            {
                jsonHelper.SetResultState(sRState, iRType, Messages.GetInstance().MessageStore(sRState), oRArgs);
            }
            else
            {
                jsonHelper.SetResultState(sRState, iRType, sRInfo, oRArgs);
            }
            return jsonHelper.GetAndClose(true);
        }
        /// <summary>
        /// Turns a JArray into an object[] of the children's raw values, returns oDefault for null,
        /// and returns any other value unchanged; a JValue is not unwrapped.
        /// </summary>
        public static object GetJValue(object oVal, object oDefault)
        {
            object objectValue;
            if (oVal is JArray)
            {
                if (oVal == null)
                {
                    objectValue = oDefault;
                }
                else
                {
                    JArray jArray = (JArray)oVal;
                    // First throws on an empty array, and every child must be a JValue or the cast
                    // fails, so only flat arrays of primitives are accepted.
                    JValue jValue = (JValue)((JContainer)jArray).Children().First<JToken>();
                    // The size equals the child count: for ["a", 2], values has length 2 and
                    // receives "a" and 2.
                    object[] values = new object[checked(((JContainer)jArray).Children().Count<JToken>() - 1 + 1)];
                    int index = 0;

                    IEnumerator<JToken> enumerator = ((JContainer)jArray).Children().GetEnumerator();
                    try
                    {
                        while (enumerator.MoveNext())
                        {
                            JValue jValue1 = (JValue)enumerator.Current;
                            values[index] = RuntimeHelpers.GetObjectValue(jValue1.Value);
                            index = checked(index + 1);
                        }
                    }
                    finally
                    {
                        if (enumerator != null)
                        {
                            enumerator.Dispose();
                        }
                    }

                    objectValue = values;
                }
            }
            else if (oVal == null)
            {
                objectValue = oDefault;
            }
            else
            {
                objectValue = oVal;
            }

            return objectValue;
        }


        /// <summary>
        /// Lets callers write their own properties between construction and GetAndClose; it returns
        /// null after GetAndClose.
        /// </summary>
        internal JsonTextWriter Writer
        {
            get
            {
                return this.moWriter;
            }
        }

        public static string SerializeBaseData(string sMode)
        {

            DataTable dataTable = null;
            string jsonstring = "";

            if (dataTable != null)
            {
                jsonstring = JsonConvert.SerializeObject(dataTable);
            }

            return jsonstring;

        }

    }
}
