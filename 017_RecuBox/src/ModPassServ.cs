/*
 * Loads one client record from a random-access data file into ModInterfaccia.CliePass and checks
 * the request password against it. VerificaPassword turns the first three characters of
 * dataInp.Password into a record number through RitornoRecord and Lettera_Numero, then loads that
 * record with LeggeClienteInElenco. It XOR-decodes the stored Password field with
 * ModInterfaccia.chiaveFileDat and requires an exact match with the input. LeggeClienteInElenco
 * keeps each loaded record in MemoryCache.Default for one hour, keyed by record number, while
 * LeggeClienteInElencoNew reads ClieData21.dat with no cache. Both loaders pick the folder from
 * dataInp.ForAdr and leave their result in the shared CliePass.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;
using System.Runtime.Caching;

namespace RecuBox
{
    [StandardModule]
    internal sealed class ModPassServ
    {
        /// <summary>
        /// The record number is appended to this prefix, so record 7 is stored under
        /// "FileDataCache7". The key does not include the file path, so for an hour a cached record
        /// is returned whichever folder dataInp.ForAdr selects.
        /// </summary>
        private const string CacheKey = "FileDataCache";
        /// <summary>
        /// This is the process-wide default cache, shared with any other code that uses
        /// MemoryCache.Default.
        /// </summary>
        private static readonly MemoryCache cache = MemoryCache.Default;

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public static bool LeggeClienteInElenco(int NumInElenco)
        {
            ProjectData.ClearProjectError();
            bool left;
            try
            {
                int num;
                // When ForAdr equals ModConst.COD_PCLIE, the file is looked up in
                // dataInp.PathClie; otherwise it is looked up in ModConst.DATA_DIR. The file name
                // is appended with no separator, so the folder value must already end with one.
                string path = Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.ForAdr, ModConst.COD_PCLIE, false) ? (ModInterfaccia.dataInp.PathClie + "ClieData25.dat") : Conversions.ToString(Operators.AddObject(ModConst.DATA_DIR, "ClieData25.dat"));

                if (!cache.Contains(CacheKey + NumInElenco.ToString(), null))
                {
                    if (ModPassServ.Exist(path))
                    {
                        num = FileSystem.FreeFile();
                        left = true;
                        // The record length is Strings.Len(CliePass), the size of one t_PassWord21
                        // as VB file I/O stores it. Record n therefore starts (n - 1) record
                        // lengths into the file.
                        FileSystem.FileOpen(num, path, Microsoft.VisualBasic.OpenMode.Random, OpenAccess.ReadWrite, OpenShare.Default, Strings.Len(ModInterfaccia.CliePass));
                        int fileNumber = num;
                        // FileGet fills its argument by reference as a ValueType, so the struct is
                        // boxed here and unboxed back into CliePass on the next line.
                        System.ValueType value = ModInterfaccia.CliePass;
                        FileSystem.FileGet(fileNumber, ref value, (long)NumInElenco);
                        ModInterfaccia.CliePass = (value == null) ? default(ModInterfaccia.t_PassWord21) : (ModInterfaccia.t_PassWord21)RuntimeHelpers.GetObjectValue(value);
                        FileSystem.FileClose(new int[]
                        {
                            num
                        });

                        // The entry expires one hour after loading, regardless of later use. Until
                        // then, changes to the file are not seen for that record. Storing the
                        // struct boxes a copy, so later changes to CliePass do not alter the
                        // cached value.
                        CacheItemPolicy policy = new CacheItemPolicy();
                        policy.AbsoluteExpiration = DateTimeOffset.Now.AddHours(1);
                        cache.Set(CacheKey + NumInElenco.ToString(), ModInterfaccia.CliePass, policy);
                    }
                    else
                    {
                        left = false;
                    }
                }
                else
                {
                    // On a cache hit, the method returns true without opening the file and copies
                    // the cached record into CliePass.
                    left = true;
                    object cached = cache.Get(CacheKey + NumInElenco.ToString(), null);
                    ModInterfaccia.CliePass = (cached == null) ? default(ModInterfaccia.t_PassWord21) : (ModInterfaccia.t_PassWord21)cached;
                }
            }
            catch (Exception exc)
            {
                ProjectData.SetProjectError(exc);
                left = false;
                ProjectData.ClearProjectError();
            }

            return left;
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public static bool LeggeClienteInElencoNew(int NumInElenco)
        {
            bool left;
            try
            {
                int num;
                string path = Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.ForAdr, ModConst.COD_PCLIE, false) ? (ModInterfaccia.dataInp.PathClie + "ClieData21.dat") : Conversions.ToString(Operators.AddObject(ModConst.DATA_DIR, "ClieData21.dat"));
                if (ModPassServ.Exist(path))
                {
                    num = FileSystem.FreeFile();
                    left = true;
                    FileSystem.FileOpen(num, path, Microsoft.VisualBasic.OpenMode.Random, OpenAccess.ReadWrite, OpenShare.Default, Strings.Len(ModInterfaccia.CliePass));
                    int fileNumber = num;
                    System.ValueType value = ModInterfaccia.CliePass;
                    FileSystem.FileGet(fileNumber, ref value, (long)NumInElenco);
                    ModInterfaccia.CliePass = (value == null) ? default(ModInterfaccia.t_PassWord21) : (ModInterfaccia.t_PassWord21)RuntimeHelpers.GetObjectValue(value);
                    FileSystem.FileClose(new int[]
                    {
                        num
                    });
                }
                else
                {
                    left = false;
                }
            }
            catch (Exception exc)
            {
                ProjectData.SetProjectError(exc);
                left = false;
                Interaction.MsgBox(Information.Err().Description, MsgBoxStyle.OkOnly, null);
                ProjectData.ClearProjectError();
            }

            return left;
        }

        /// <summary>
        /// For an input starting with "A05", RitornoRecord gives 1005. Record 1005 is then loaded,
        /// and its Password field is XOR-decoded and compared case-sensitively with the whole
        /// input. A record number of zero or below, or a failed load, returns false without any
        /// comparison.
        /// </summary>
        public static bool VerificaPassword()
        {
            int num = ModPassServ.RitornoRecord(ModInterfaccia.dataInp.Password);
            bool result;
            if (num <= 0)
            {
                result = false;
            }
            else
            {
                bool flag = ModPassServ.LeggeClienteInElenco(num);
                if (flag)
                {
                    string text = ModPassServ.XOREncryption(Conversions.ToString(ModInterfaccia.chiaveFileDat), ModInterfaccia.CliePass.Password);
                    if (Operators.CompareString(text, ModInterfaccia.dataInp.Password, false) == 0)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
                else
                {
                    result = false;
                }
            }
            return result;
        }

        public static int RitornoRecord(string Str)
        {
            string text = Strings.Left(Str, 3);
            return ModPassServ.Lettera_Numero(text);
        }

        /// <summary>
        /// A leading digit sends the whole string to Val, so "123" gives 123; Val stops at the
        /// first character that cannot be part of a number. A leading letter is replaced by a
        /// number and joined to the last two characters: A to Z become 10 to 35 and a to z become
        /// 36 to 61, so "A05" becomes "1005" and then 1005. Codes 91 to 96 become 0. Codes below 65
        /// go negative, so "#05" gives "-2005", which VerificaPassword rejects. An empty string
        /// makes Strings.Asc throw.
        /// </summary>
        public static int Lettera_Numero(string Str)
        {
            string text = Strings.Left(Str, 1);
            string text2 = Strings.Right(Str, 2);
            string text3;
            if (!Versioned.IsNumeric(text))
            {
                int num = Strings.Asc(text);
                bool flag = num <= 90;
                int num2 = 0;
                if (flag)
                {
                    num2 = Strings.Asc(text) - 55;
                }
                else
                {
                    flag = (num >= 97);
                    if (flag)
                    {
                        num2 = Strings.Asc(text) - 61;
                    }
                }
                text = Conversions.ToString(num2);
                text3 = text + text2;
            }
            else
            {
                text3 = Str;
            }
            return checked((int)Math.Round(Conversion.Val(text3)));
        }

        /// <summary>
        /// Data character i (counting from 1) is XORed with key character (i mod key length) + 1.
        /// With a four-character key, data characters 1 to 5 therefore use key characters 2, 3, 4,
        /// 1 and 2. The output has the same length as the input, and applying the function twice
        /// with the same key gives the input back, which is how VerificaPassword decodes the stored
        /// field.
        /// </summary>
        public static string XOREncryption(string strCodeKey, string strDataIn)
        {
            string text = "";
            long num = (long)Strings.Len(strDataIn);
            for (long num2 = 1L; num2 <= num; num2 += 1L)
            {
                int num3 = Strings.Asc(Strings.Mid(strDataIn, (int)num2, 1));
                int num4 = Strings.Asc(Strings.Mid(strCodeKey, (int)(unchecked(num2 % (long)Strings.Len(strCodeKey) + 1L)), 1));
                text += Conversions.ToString(Strings.Chr(num3 ^ num4));
            }
            return text;
        }

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        public static bool Exist(string File)
        {
            object left = FileSystem.Dir(File, Microsoft.VisualBasic.FileAttribute.Normal);
            bool result;
            if (Operators.ConditionalCompareObjectEqual(left, "", false))
            {
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }
    }
}
