/*
 * Keeps a record of named, typed engineering values as encoded strings. It also holds process-wide
 * settings in one lazily created shared object and offers small helpers for list membership, a
 * licence-string check and default limits. Each SField stores "<type char><name>\n<value>", where
 * '$' marks text, '#' a double and '%' a long. SFields keeps these in a VB Collection keyed by the
 * upper-cased name. Fields must be declared through CreateFields or AddDirect before
 * set_DataString can fill them, because it skips names that are not already in the collection.
 * Readers decode the type char to return a string, double or long.
 */
using Newtonsoft.Json;
using SpreadsheetGear;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic.MyServices;
namespace braretia.Eng.Renrorix
{
    /// <summary>
    /// One field held as a single string. The first line is the type char followed by the field
    /// name, and the text after the first "\n" is the value.
    /// </summary>
    internal class SField
    {
        public string Value;

        public SField()
        {
        }
    }

    internal class SFields
    {
        /// <summary>
        /// Fields keyed by the upper-cased name, in insertion order. That order decides the output
        /// order of FieldsString, get_DataString and DataStringAll, and numeric lookups use
        /// positions in it.
        /// </summary>
        private Collection mCol;

        /// <summary>
        /// Upper-cases string keys through a late-bound call to Strings.UCase, so "i_v" becomes
        /// "I_V". Any other key type comes back unchanged. Writing array2[0] back into vntIndexKey
        /// only changes the local parameter; the result is the value returned by the call.
        /// </summary>
        private object Ucs(object vntIndexKey)
        {
            object result;
            if (Information.VarType(RuntimeHelpers.GetObjectValue(vntIndexKey)) == VariantType.String)
            {
                Type typeFromHandle = typeof(Strings);
                string text = "UCase";
                object[] array = new object[]
                {
                    RuntimeHelpers.GetObjectValue(vntIndexKey)
                };
                object[] array2 = array;
                bool[] array3 = new bool[]
                {
                    true
                };
                bool[] array4 = array3;
                object obj = NewLateBinding.LateGet(null, typeFromHandle, text, array, null, null, array3);
                if (array4[0])
                {
                    vntIndexKey = RuntimeHelpers.GetObjectValue(array2[0]);
                }
                result = RuntimeHelpers.GetObjectValue(obj);
            }
            else
            {
                result = RuntimeHelpers.GetObjectValue(vntIndexKey);
            }
            return result;
        }

        /// <summary>
        /// Returns the raw encoded string of a field. A missing key makes get_ItemBase return null,
        /// and reading .Value then throws; the catch swallows that, so missing keys and any other
        /// failure both yield "".
        /// </summary>
        private string this[object vntIndexKey]
        {
            get
            {
                string result = "";
                try
                {
                    result = get_ItemBase(RuntimeHelpers.GetObjectValue(vntIndexKey)).Value;
                }
                catch (Exception ex5)
                {
                    ProjectData.SetProjectError(ex5);
                    ProjectData.ClearProjectError();
                }
                return result;
            }
        }

        /// <summary>
        /// Numeric keys are treated as positions and handed to the collection only when they do not
        /// exceed Count. Other keys are upper-cased and looked up by name. Anything not found gives
        /// null.
        /// </summary>
        [SpecialName]
        private SField get_ItemBase(object vntIndexKey)
        {
            SField result = null;
            if (!Versioned.IsNumeric(RuntimeHelpers.GetObjectValue(vntIndexKey)))
            {
                string arg = Conversions.ToString(Ucs(RuntimeHelpers.GetObjectValue(vntIndexKey)));
                if (mCol.Contains(arg))
                {
                    result = (SField)mCol[arg];
                }
            }
            else if (Operators.ConditionalCompareObjectGreaterEqual(mCol.Count, RuntimeHelpers.GetObjectValue(vntIndexKey), false))
            {
                result = (SField)mCol[RuntimeHelpers.GetObjectValue(vntIndexKey)];
            }
            return result;
        }

        /// <summary>
        /// True when the field is missing or its value part is empty. For "#I_V\n", the split gives
        /// ["#I_V", ""], so the result is true. The value part is read as element 1, so a stored
        /// string without "\n" cannot reach the false branch.
        /// </summary>
        [SpecialName]
        public bool get_IsEmpty(object vntIndexKey)
        {
            string a = this[RuntimeHelpers.GetObjectValue(vntIndexKey)];
            bool result;
            if (Operators.CompareString(a, "", false) == 0)
            {
                result = true;
            }
            else if (Strings.Split(a, "\n", -1, CompareMethod.Binary)[1].Length == 0)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Falls back to oDef only when the field itself is missing. A declared field with an empty
        /// value is still converted: '#' turns "" into 0 through Val. An unknown type char returns
        /// null.
        /// </summary>
        [SpecialName]
        public object get_ValueDef(object vntIndexKey, object oDef)
        {
            string a = this[RuntimeHelpers.GetObjectValue(vntIndexKey)];
            object result = null;
            if (Operators.CompareString(a, "", false) == 0)
            {
                result = RuntimeHelpers.GetObjectValue(oDef);
            }
            else
            {
                string[] array = Strings.Split(a, "\n", -1, CompareMethod.Binary);
                string a2 = Strings.Left(array[0], 1);
                if (Operators.CompareString(a2, "$", false) != 0)
                {
                    if (Operators.CompareString(a2, "#", false) != 0)
                    {
                        if (Operators.CompareString(a2, "%", false) == 0)
                        {
                            // Val parses the text, and Math.Round uses banker's rounding before
                            // the checked cast to long. So "2.5" gives 2, "3.5" gives 4, and
                            // values beyond the long range throw OverflowException.
                            result = checked((long)Math.Round(Conversion.Val(array[1])));
                        }
                    }
                    else
                    {
                        result = Conversion.Val(array[1]);
                    }
                }
                else
                {
                    result = array[1];
                }
            }
            return result;
        }

        /// <summary>
        /// Same decoding as get_ValueDef, but a missing field yields "" instead of a caller
        /// default.
        /// </summary>
        [SpecialName]
        public object get_Value(object vntIndexKey)
        {
            string a = this[RuntimeHelpers.GetObjectValue(vntIndexKey)];
            object result = null;
            if (Operators.CompareString(a, "", false) == 0)
            {
                result = "";
            }
            else
            {
                string[] array = Strings.Split(a, "\n", -1, CompareMethod.Binary);
                string a2 = Strings.Left(array[0], 1);
                if (Operators.CompareString(a2, "$", false) != 0)
                {
                    if (Operators.CompareString(a2, "#", false) != 0)
                    {
                        if (Operators.CompareString(a2, "%", false) == 0)
                        {
                            result = checked((long)Math.Round(Conversion.Val(array[1])));
                        }
                    }
                    else
                    {
                        result = Conversion.Val(array[1]);
                    }
                }
                else
                {
                    result = array[1];
                }
            }
            return result;
        }

        /// <summary>
        /// Writes a value in encoded form. An existing field keeps its type char and the name
        /// spelling from its header, and only the text after "\n" changes. A new field takes its
        /// name from the key as given and its type char from the value's VarType. For example,
        /// set_Value("Speed", 2.5) on a missing key stores "#Speed\n2.5" under the collection key
        /// "SPEED".
        /// </summary>
        [SpecialName]
        public void set_Value(object vntIndexKey, object value)
        {
            string text = "";
            string text2;
            string text3;
            bool flag;
            SField itemBase = this.get_ItemBase(RuntimeHelpers.GetObjectValue(vntIndexKey));
            if (itemBase != null)
            {
                string value2 = itemBase.Value;
                flag = false;
                string[] array = Strings.Split(value2, "\n", -1, CompareMethod.Binary);
                // Mid from position 2 drops the one-character type prefix and leaves the stored
                // name.
                text3 = Strings.Mid(array[0], 2);
                text2 = Strings.Mid(array[0], 1, 1);
            }
            else
            {
                text3 = Conversions.ToString(vntIndexKey);
                flag = true;
                text2 = "$";
            }
            if (Operators.ConditionalCompareObjectEqual(Information.VarType(RuntimeHelpers.GetObjectValue(value)), VariantType.Integer, false) | Operators.ConditionalCompareObjectEqual(Information.VarType(RuntimeHelpers.GetObjectValue(value)), VariantType.Long, false))
            {
                // Conversion.Str puts a leading space before non-negative numbers, which Trim
                // removes. Str always writes '.' as the decimal separator, so the readers' Val can
                // parse it back regardless of culture.
                text = Strings.Trim(Conversion.Str(RuntimeHelpers.GetObjectValue(value)));
                if (flag)
                {
                    text2 = "%";
                }
            }
            else if (Operators.ConditionalCompareObjectEqual(Information.VarType(RuntimeHelpers.GetObjectValue(value)), VariantType.Double, false) | Operators.ConditionalCompareObjectEqual(Information.VarType(RuntimeHelpers.GetObjectValue(value)), VariantType.Single, false))
            {
                text = Strings.Trim(Conversion.Str(RuntimeHelpers.GetObjectValue(value)));
                if (flag)
                {
                    text2 = "#";
                }
            }
            else
            {
                // Any other value, including the strings passed by set_DataString, is stored as
                // text. An existing '#' or '%' field still decodes that text through Val when
                // read.
                text = Conversions.ToString(value);
                if (flag)
                {
                    text2 = "$";
                }
            }
            if (flag)
            {
                itemBase = new SField();
                itemBase.Value = text2 + text3 + "\n" + text;
                // The collection key is the upper-cased name, matching the key that AddDirect
                // builds. Adding a name that already exists throws from Collection.Add.
                this.mCol.Add(itemBase, Conversions.ToString(Ucs(text3)), null, null);
            }
            else
            {
                itemBase.Value = text2 + text3 + "\n" + text;
            }
        }

        /// <summary>
        /// With a name, returns that field's name as spelled in its header, or "" if the field is
        /// absent. With "", returns every field name joined by ';' in insertion order. Exceptions
        /// are swallowed, and whatever has been built so far is returned.
        /// </summary>
        public string FieldsString(string sFieldName)
        {
            string result = "";
            try
            {
                if (Operators.CompareString(sFieldName, "", false) != 0)
                {
                    string a = this[RuntimeHelpers.GetObjectValue(this.Ucs(sFieldName))];
                    if (Operators.CompareString(a, "", false) != 0)
                    {
                        string[] array = Strings.Split(a, "\n", -1, CompareMethod.Binary);
                        string text = Strings.Mid(array[0], 2);
                        result = string.Format("{0}", text);
                    }
                }
                else
                {
                    checked
                    {
                        foreach (SField sfield in this.mCol)
                        {
                            string text2 = Strings.Mid(Strings.Split(sfield.Value, "\n", -1, CompareMethod.Binary)[0], 2);
                            string text3 = string.Format("{0}", text2);
                            if (result.Length > 0)
                            {
                                result = string.Format("{0};{1}", result, text3);
                            }
                            else
                            {
                                result = text3;
                            }
                        }
                    }
                }
            }
            catch (Exception ex5)
            {
                ProjectData.SetProjectError(ex5);
                ProjectData.ClearProjectError();
            }
            return result;
        }

        /// <summary>
        /// Builds a new SFields from the encoded strings, so the copy has its own SField objects
        /// and rebuilds the same keys through AddDirect. Later changes to either record do not
        /// affect the other.
        /// </summary>
        public SFields CloneMe()
        {
            SFields sfields = new SFields();
            foreach (SField sfield in this.mCol)
            {
                sfields.AddDirect(sfield.Value);
            }
            return sfields;
        }

        /// <summary>
        /// Stores sData as given and keys it by the upper-cased text that follows the type char.
        /// "#I_V\n" is keyed "I_V". A duplicate name throws from Collection.Add.
        /// </summary>
        public void AddDirect(string sData)
        {
            string[] array = Strings.Split(sData, "\n", -1, CompareMethod.Binary);
            SField sfield = new SField();
            sfield.Value = sData;
            this.mCol.Add(sfield, Strings.UCase(Strings.Mid(array[0], 2)), null, null);
        }

        /// <summary>
        /// Emits "name=value" pairs joined by ';' for fields whose name begins with an uppercase
        /// 'O'. When sType is "", fields with an empty value are left out; any non-empty sType
        /// includes them. With "#O_V\n1.5" and "#O_M\n" and sType "", the result is "O_V=1.5".
        /// </summary>
        [SpecialName]
        public string get_DataString(string sType)
        {
            string text = "";
            foreach (SField sfield in this.mCol)
            {
                if (Operators.CompareString(sfield.Value, "", false) != 0)
                {
                    string[] array = Strings.Split(sfield.Value, "\n", -1, CompareMethod.Binary);
                    // Mid(array[0], 2, 1) is the first letter of the name, just after the type
                    // char. The comparison is binary, so it is case-sensitive.
                    if (Operators.CompareString(Strings.Mid(array[0], 2, 1), "O", false) == 0 && (Operators.CompareString(array[1], "", false) != 0 | Operators.CompareString(sType, "", false) != 0))
                    {
                        if (text.Length > 0)
                        {
                            text += ";";
                        }
                        text = string.Format("{0}{1}={2}", text, Strings.Mid(array[0], 2), array[1]);
                    }
                }
            }
            return text;
        }

        /// <summary>
        /// A non-empty sType first resets the record to the fixed field list, which discards all
        /// values. The method then reads "name=value;..." pairs. Empty entries, entries without
        /// '=', and names not already present are skipped.
        /// </summary>
        [SpecialName]
        public void set_DataString(string sType, string sData)
        {
            if (Operators.CompareString(sType, "", false) != 0)
            {
                this.CreateFields(sType);
            }
            if (sData.Length > 0)
            {
                string[] array = Strings.Split(sData, ";", -1, CompareMethod.Binary);
                int upperBound = Information.UBound(array, 1);
                checked
                {
                    for (int i = 0; i <= upperBound; i++)
                    {
                        if (array[i].Length > 0)
                        {
                            string[] array2 = Strings.Split(array[i], "=", -1, CompareMethod.Binary);
                            // Membership is tested on the untrimmed upper-cased name, so a name
                            // with surrounding spaces is skipped even though the set call would
                            // trim it. Text after a second '=' in one entry is dropped, because
                            // only element 1 is used.
                            if (Information.UBound(array2, 1) > 0 && this.mCol.Contains(Strings.UCase(array2[0])))
                            {
                                this.set_Value(Strings.Trim(array2[0]), Strings.Trim(array2[1]));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Like get_DataString but covers every field, including inputs and empty values.
        /// "%I_BMode\n" contributes "I_BMode=". The output uses the same "name=value;" form that
        /// set_DataString reads back.
        /// </summary>
        public string DataStringAll
        {
            get
            {
                string text = "";
                foreach (SField sfield in this.mCol)
                {
                    string value = sfield.Value;
                    if (Operators.CompareString(value, "", false) != 0)
                    {
                        string[] array = Strings.Split(value, "\n", -1, CompareMethod.Binary);
                        if (text.Length > 0)
                        {
                            text += ";";
                        }
                        text = string.Format("{0}{1}={2}", text, Strings.Mid(array[0], 2), array[1]);
                    }
                }
                return text;
            }
        }

        /// <summary>
        /// The collection must exist before any other member runs, since every member reads mCol.
        /// </summary>
        public SFields()
        {
            this.mCol = new Collection();
        }

        /// <summary>
        /// Clears every field, and with them all stored values, and then declares the fixed list.
        /// </summary>
        public void CreateFields(string sMode)
        {
            this.mCol.Clear();
            this.CreateELHFields();
        }

        /// <summary>
        /// Declares each field with its type char and an empty value. The order of these calls is
        /// the order in which fields later appear in the name and data strings. Names starting with
        /// 'O' are the ones get_DataString emits.
        /// </summary>
        private void CreateELHFields()
        {
            this.AddField("I_BMode", "%");
            this.AddField("I_BSea", "#");
            this.AddField("I_BPres", "#");
            this.AddField("I_V", "#");
            this.AddField("I_M", "#");
            this.AddField("I_Rho", "#");
            this.AddField("I_T1", "#");
            this.AddField("I_F1", "#");
            this.AddField("I_T2", "#");
            this.AddField("I_Cap", "#");
            this.AddField("I_Family", "$");
            this.AddField("I_Product", "$");
            this.AddField("I_DimW", "#");
            this.AddField("I_DimH", "#");
            this.AddField("I_FrameTp", "%");
            this.AddField("I_FrameT", "#");
            this.AddField("I_FrameB", "#");
            this.AddField("I_FrameS", "#");
            this.AddField("I_FrameMat", "%");
            this.AddField("I_BarMat", "%");
            this.AddField("I_ShortL", "%");
            this.AddField("I_SupID", "%");
            this.AddField("I_CtrlType", "%");
            this.AddField("I_OptAC", "%");
            this.AddField("I_OptPS", "%");
            this.AddField("I_OptPTC", "%");
            this.AddField("I_OptTS", "%");
            this.AddField("I_OptB", "%");
            this.AddField("I_OptTFA", "%");
            this.AddField("I_OptRei", "%");
            this.AddField("I_OptHr", "%");
            this.AddField("I_GlTp", "%");
            this.AddField("I_GlPos", "$");
            this.AddField("I_SupTp", "%");
            this.AddField("I_IPClass", "%");
            this.AddField("I_ConSide", "%");
            this.AddField("I_Steps", "%");
            this.AddField("O_V", "#");
            this.AddField("O_M", "#");
            this.AddField("O_Rho", "#");
            this.AddField("O_T1", "#");
            this.AddField("O_F1", "#");
            this.AddField("O_T2", "#");
            this.AddField("O_T2T", "#");
            this.AddField("O_F2", "#");
            this.AddField("O_F2T", "#");
            this.AddField("O_Cap", "#");
            this.AddField("O_CapT", "#");
            this.AddField("O_Dp", "#");
            this.AddField("O_Vel", "#");
            this.AddField("O_Tsur", "#");
            this.AddField("O_Steps", "%");
            this.AddField("O_DimWint", "#");
            this.AddField("O_DimHint", "#");
            this.AddField("O_DimWext", "#");
            this.AddField("O_DimHext", "#");
            this.AddField("O_DimDext", "#");
            this.AddField("O_DimInfo", "$");
            this.AddField("O_DimCB", "#");
            this.AddField("O_FrameT", "#");
            this.AddField("O_FrameB", "#");
            this.AddField("O_FrameS", "#");
            this.AddField("O_HSink", "%");
            this.AddField("O_NoElmA", "%");
            this.AddField("O_NoElmB", "%");
            this.AddField("O_NoElmC", "%");
            this.AddField("O_NoElmD", "%");
            this.AddField("O_NoElmE", "%");
            this.AddField("O_NoElmF", "%");
            this.AddField("O_NoElmG", "%");
            this.AddField("O_NoElmH", "%");
            this.AddField("O_CuElmA", "%");
            this.AddField("O_CuElmB", "%");
            this.AddField("O_CuElmC", "%");
            this.AddField("O_CuElmD", "%");
            this.AddField("O_CuElmE", "%");
            this.AddField("O_CuElmF", "%");
            this.AddField("O_CuElmG", "%");
            this.AddField("O_CuElmH", "%");
            this.AddField("O_RowsH", "%");
            this.AddField("O_RowsD", "%");
            this.AddField("O_OptTS", "$");
            this.AddField("O_ShortL", "%");
            this.AddField("O_StepP1", "#");
            this.AddField("O_StepP2", "#");
            this.AddField("O_StepP3", "#");
            this.AddField("O_StepP4", "#");
            this.AddField("O_StepP5", "#");
            this.AddField("O_StepStd", "%");
            this.AddField("O_PKey", "$");
            this.AddField("O_Family", "$");
            this.AddField("O_Product", "$");
            this.AddField("O_Price", "#");
            this.AddField("O_Weight", "#");
            this.AddField("O_Version", "$");
            this.AddField("O_Calc", "%");
            this.AddField("O_RState", "$");
            this.AddField("O_RType", "%");
            this.AddField("O_RInfo", "$");
            this.AddField("O_RArgs", "$");
        }

        /// <summary>
        /// Builds an empty-valued encoded string, for example "#I_V\n" for AddField("I_V", "#").
        /// </summary>
        private void AddField(string sKey, string sDim)
        {
            this.AddDirect(string.Format("{0}{1}{2}", sDim, sKey, "\n"));
        }
    }

    /// <summary>
    /// One shared instance for the whole process. It holds settings in public fields and arbitrary
    /// named values in mGValues.
    /// </summary>
    internal class Singleton
    {
        /// <summary>
        /// Named values read and written through the GValue indexer. Readonly, so the collection
        /// object itself is never replaced.
        /// </summary>
        private readonly Collection mGValues;

        public Collection GValues
        {
            get
            {
                return this.mGValues;
            }
        }

        /// <summary>
        /// The getter returns oValue as a default when the name is absent. The setter removes any
        /// existing entry and then adds the new one, so a replaced value moves to the end of the
        /// collection's order.
        /// </summary>
        [IndexerName("GValue")]
        public object this[string sName, object oValue = null]
        {
            get
            {
                object result = RuntimeHelpers.GetObjectValue(oValue);
                if (this.mGValues.Contains(sName))
                {
                    result = RuntimeHelpers.GetObjectValue(this.mGValues[sName]);
                }
                return result;
            }
            set
            {
                if (this.mGValues.Contains(sName))
                {
                    this.mGValues.Remove(sName);
                }
                this.mGValues.Add(RuntimeHelpers.GetObjectValue(value), sName, null, null);
            }
        }

        /// <summary>
        /// Private so that instances come only from GetInstance. RebELH starts as three zeros.
        /// SelectorExcel is not assigned here and stays null until set elsewhere.
        /// </summary>
        private Singleton()
        {
            this.mGValues = new Collection();
            this.DataPath = "";
            this.Expert = 0;
            this.PrsPwd = "";
            this.DBUser = "";
            this.DBPwd = "";
            this.Results = 0;
            this.Col = null;
            this.RebELH = new double[3];
            this.ExchangerType = "";
            this.SystemMessage = "";
            this.InternMode = 0;
            this.DebugModeRENRORIX = 0;
            this.DebugFileRENRORIX = "";
            this.DebugPriceRENRORIX = 0;
            this.StepManager = null;
            this.FrameManager = null;
            this.BarManager = null;
            this.ParamRENRORIX = null;
            this.NoPriceExpiredKey = false;
            this.PPriceELH = null;
        }

        /// <summary>
        /// Every call takes the lock, so concurrent first calls still create only one instance.
        /// Later calls return the same object.
        /// </summary>
        public static Singleton GetInstance()
        {
            object obj = Singleton.mylock;
            checked
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(obj, ref lockTaken);
                    if (Singleton.instance == null)
                    {
                        Singleton.instance = new Singleton();
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(obj);
                    }
                }
                return Singleton.instance;
            }
        }

        /// <summary>
        /// Drops the reference held in Col and forces a garbage collection. All other settings keep
        /// their values.
        /// </summary>
        public void Shutdown()
        {
            this.Col = null;
            GC.Collect();
        }

        public string DataPath;
        public int Expert;
        public string PrsPwd;
        public string DBUser;
        public string DBPwd;
        public int Results;
        public Collection Col;
        public double[] RebELH;
        public string ExchangerType;
        public string SystemMessage;
        public int InternMode;
        public int DebugModeRENRORIX;
        public string DebugFileRENRORIX;
        public int DebugPriceRENRORIX;
        public Dictionary<string,DataTable> SelectorExcel;
        public DataTable StepManager;
        public DataTable FrameManager;
        public DataTable BarManager;
        public Dictionary<string, object> ParamRENRORIX;
        public bool NoPriceExpiredKey;
        public IWorksheet PPriceELH;

        /// <summary>
        /// Created on the first GetInstance call and kept for the life of the process.
        /// </summary>
        private static Singleton instance = null;

        /// <summary>
        /// Lock object that GetInstance uses to guard creation of the instance.
        /// </summary>
        private static readonly object mylock = RuntimeHelpers.GetObjectValue(new object());
    }

    internal class TestInput
    {
        public TestInput()
        {
        }
        /// <summary>
        /// Late-bound search of oCmp, which can be any object with a Length and an indexer, for an
        /// element equal to oVal. It returns -1 when found, like VB True, and 0 otherwise. An empty
        /// array sets the upper bound to -1, skips the loop and returns 0.
        /// </summary>
        public static int Arr(object oVal, ref object oCmp)
        {
            int result = 0;
            checked
            {
                int num = Conversions.ToInteger(Operators.SubtractObject(NewLateBinding.LateGet(oCmp, null, "Length", new object[0], null, null, null), 1));
                int num2 = 0;
                while (num2 <= num)
                {
                    if (Operators.ConditionalCompareObjectEqual(NewLateBinding.LateIndexGet(oCmp, new object[]
                    {
                        num2
                    }, null), oVal, false))
                    {
                        result = -1;
                        break;
                    }
                    num2++;
                }
                return result;
            }
        }

        /// <summary>
        /// Decodes sSecurity through Helper.BraretiaCrypt in mode "D" and expects three
        /// ';'-separated parts. The parts are a rebate, a password ("NONE" meaning none) and a date
        /// whose characters 0–3, 4–5 and 6–7 are read as year, month and day. Returns 0 when valid,
        /// 100 when the text is empty or does not have exactly three parts, and 101 when today is
        /// after that date. The expiry day itself still returns 0.
        /// </summary>
        public static int GetSecurity(string sSecurity, ref double dRebate, ref string sPrsPwd)
        {
            int result = 0;
            string param = Helper.BraretiaCrypt("D", "<security-key-placeholder>", sSecurity);
            if (param.Length == 0)
            {
                result = 100;
            }
            else
            {
                string[] array = param.Split(new char[]
                {
                    ';'
                }); if (array.Length != 3)
                {
                    result = 100;
                }
                else
                {
                    // The ref outputs are filled before the date check, so a caller also receives
                    // them when the result is 101.
                    dRebate = Conversion.Val(array[0]);
                    sPrsPwd = array[1];
                    if (Operators.CompareString(sPrsPwd, "NONE", false) == 0)
                    {
                        sPrsPwd = "";
                    }
                    DateTime now = DateTime.Now;
                    checked
                    {
                        // Year, then month, then day are compared in turn. A later month or day
                        // counts only when the higher-order parts are equal.
                        if ((long)DateAndTime.Year(now) > Conversion.Val(array[2].Substring(0, 4)))
                        {
                            result = 101;
                        }
                        else if (DateAndTime.Year(now) == Conversion.Val(array[2].Substring(0, 4)) & (long)DateAndTime.Month(now) > Conversion.Val(array[2].Substring(4, 2)))
                        {
                            result = 101;
                        }
                        else if ((DateAndTime.Year(now) == Conversion.Val(array[2].Substring(0, 4)) & DateAndTime.Month(now) == Conversion.Val(array[2].Substring(4, 2))) && (long)DateAndTime.Day(now) > Conversion.Val(array[2].Substring(6, 2)))
                        {
                            result = 101;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Exchanger kinds recognised by ExchangerType.
        /// </summary>
        public enum EType { ELH = 0 }

        /// <summary>
        /// Only the exact, case-sensitive text "ELH" maps to EType.ELH. Any other text returns the
        /// value 1, which has no named member in EType.
        /// </summary>
        public static EType ExchangerType(string sType)
        {
            EType result;
            object types = new string[]
            {
                "ELH"
            };
            if (TestInput.Arr(sType, ref types) == 0)
            {
                result = (EType)1;
            }
            else
            {
                result = EType.ELH;
            }
            return result;
        }
        /// <summary>
        /// Treats zero as "not set" and substitutes the default. GetLimit(0, 5) returns 5, while
        /// GetLimit(-2, 5) returns -2 because only exact zero is replaced.
        /// </summary>
        public static double GetLimit(double dUser, double dDef)
        {
            if (dUser == 0d)
            {
                dUser = dDef;
            }
            return dUser;
        }
    }
}
