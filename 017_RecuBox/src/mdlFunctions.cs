/*
 * Builds the path to an Access database file, chooses the folder from a password and an address
 * flag in the shared input data, and opens it through the shared DB object with a password
 * produced by get_MyCrypt. get_MyCrypt and get_MyDeCrypt form a pair: the first interleaves the
 * shifted input characters with shifted characters of MyPersonalPassword and prefixes the length
 * in hex, and the second reads that prefix and walks the interleaving back to recover the input.
 * Both functions show any exception in a message box and return an empty string.
 */
using System;
using System.Data.OleDb;

using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace RecuBox
{
	/// <summary>
	/// Marked as a VB standard module, so its members are used as shared, module-level members.
	/// </summary>
	[StandardModule]
	internal sealed class mdlFunctions
	{

		/// <summary>
		/// One shared instance, created when the class is first used; Init connects it.
		/// </summary>
		public static cDB DB = new cDB();

        /// <summary>
        /// Key mixed into every encrypted string. Changing it makes strings encrypted earlier
        /// decode wrongly.
        /// </summary>
        private static string MyPersonalPassword = "CRYPT_KEY";

		/// <summary>
		/// Must run before DB is used, because it is where the connection is opened.
		/// </summary>
		public static void Init()
		{
			string path;
			// Binary comparison, so case matters; any other password uses the application-files
			// folder or the client path.
			if (Operators.CompareString(ModInterfaccia.dataInp.Password, "MASTER_CODE", false) != 0)
			{
				path = RecuBox.My.MyProject.Application.Info.DirectoryPath + "\\Files.dat\\";
				// With ForAdr equal to 1, PathClie replaces the folder and is used as given; it
				// must end with a separator, because the file name is appended directly.
				if (ModInterfaccia.dataInp.ForAdr == 1)
				{
					path = ModInterfaccia.dataInp.PathClie;
				}
			}
            else
            {
                path = RecuBox.My.MyProject.Application.Info.DirectoryPath + "\\DATABASE\\";
            }
			mdlFunctions.DB.ConnectDB(path + "Geo_IT.mdb", mdlFunctions.get_MyCrypt("DB_PASSWORD"));
		}

        /// <summary>
        /// Accepts inputs of 1 to 16 characters and returns "" otherwise. For example, "AB" with a
        /// three-character key k0 k1 k2 gives "2", then chr(70), chr(k0-3), chr(71), chr(k1-3),
        /// chr(k2-3).
        /// </summary>
        public static string get_MyCrypt(string StringToCrypt)
        {
            // Arithmetic overflow throws inside the try, so it ends in the catch and yields "".
            checked
            {
                string result;
                try
                {
                    if (Operators.CompareString(StringToCrypt, "", false) == 0)
                    {
                        result = "";
                    }
                    else
                    {
                        int num = StringToCrypt.Length;
                        int num2 = MyPersonalPassword.Length;
                        // The length limit keeps the hex prefix small; 16 gives "10".
                        if (num > 16 | num == 0)
                        {
                            result = "";
                        }
                        else
                        {
                            string text = "";
                            int[] array = null;
                            int num3 = num - 1;
                            int num4 = 0;
                            while (num4 <= num3)
                            {
                                // CopyArray keeps the existing values while growing the array by
                                // one, so each character code is appended in order.
                                array = (int[])Utils.CopyArray(array, new int[num4 + 1]);
                                array[num4] = Strings.Asc(Strings.Mid(StringToCrypt, num4 + 1, 1));
                                num4++;
                            }
                            if (array == null)
                            {
                                result = "";
                            }
                            else
                            {
                                int[] array2 = null;
                                int num5 = num2 - 1;
                                int num6 = 0;
                                while (num6 <= num5)
                                {
                                    array2 = (int[])Utils.CopyArray(array2, new int[num6 + 1]);
                                    array2[num6] = Strings.Asc(Strings.Mid(MyPersonalPassword, num6 + 1, 1));
                                    num6++;
                                }
                                if (array2 == null)
                                {
                                    result = "";
                                }
                                else
                                {
                                    // The loop runs to the longer of input and key, so the
                                    // unmatched tail of either is still emitted.
                                    int num7 = num;
                                    if (num2 > num7)
                                    {
                                        num7 = num2;
                                    }
                                    int[] array3 = null;
                                    int num8 = 0;
                                    int num9 = num7 - 1;
                                    int num10 = 0;
                                    while (num10 <= num9)
                                    {
                                        // Input characters are shifted by +5 and key characters by
                                        // -3, alternating while both remain.
                                        if (num10 < num)
                                        {
                                            array3 = (int[])Utils.CopyArray(array3, new int[num8 + 1]);
                                            array3[num8] = array[num10] + 5;
                                            num8++;
                                        }
                                        if (num10 < num2)
                                        {
                                            array3 = (int[])Utils.CopyArray(array3, new int[num8 + 1]);
                                            array3[num8] = array2[num10] - 3;
                                            num8++;
                                        }
                                        num10++;
                                    }
                                    if (array3 == null)
                                    {
                                        result = "";
                                    }
                                    else
                                    {
                                        // The hex prefix records how many input characters were
                                        // mixed in, so decryption knows when to stop.
                                        text = Conversion.Hex(num);
                                        int num11 = Information.UBound(array3, 1);
                                        int i = 0;
                                        while (i <= num11)
                                        {
                                            // A shifted code outside the range Chr accepts throws
                                            // and is caught below.
                                            text += Conversions.ToString(Strings.Chr(array3[i]));
                                            i++;
                                        }
                                        result = text;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ProjectData.SetProjectError(ex);
                    Interaction.MsgBox(Information.Err().Description, MsgBoxStyle.OkOnly, null);
                    result = "";
                    ProjectData.ClearProjectError();
                }
                return result;
            }
        }

        /// <summary>
        /// Reverses get_MyCrypt. It reads only the first character as the hex count, then skips
        /// every key character while inside the key's length.
        /// </summary>
        public static string get_MyDeCrypt(string CriptedString)
        {
            checked
            {
                string result;
                try
                {
                    if (Operators.CompareString(CriptedString, "", false) == 0)
                    {
                        result = "";
                    }
                    else
                    {
                        int num = CriptedString.Length;
                        int num2 = MyPersonalPassword.Length;
                        string text = "";
                        // "&h" makes Val read the character as hexadecimal, so "2" means two
                        // characters to recover.
                        int num3 = (int)Math.Round(Conversion.Val("&h" + Strings.Mid(CriptedString, 1, 1)));
                        int[] array = null;
                        int num4 = num - 1;
                        int i = 1;
                        while (i <= num4)
                        {
                            // Characters after the prefix are collected, with index 0 holding the
                            // second character.
                            array = (int[])Utils.CopyArray(array, new int[i - 1 + 1]);
                            array[i - 1] = Strings.Asc(Strings.Mid(CriptedString, i + 1, 1));
                            i++;
                        }
                        if (array == null)
                        {
                            result = "";
                        }
                        else
                        {
                            int[] array2 = null;
                            int num5 = 0;
                            int num6 = Information.UBound(array, 1);
                            int j = 0;
                            while (j <= num6)
                            {
                                // Stops once the prefix's count is reached, which ignores any
                                // trailing key characters.
                                if (num5 >= num3)
                                {
                                    break;
                                }
                                array2 = (int[])Utils.CopyArray(array2, new int[num5 + 1]);
                                array2[num5] = array[j] - 5;
                                num5++;
                                // While the count is within the key length, an input character is
                                // followed by a key character, so j advances by two. Past the key
                                // length only input characters remain, so it advances by one.
                                // Tracing "2FxGxx" gives 'A' at j=0, then 'B' at j=2.
                                if (num2 >= num5)
                                {
                                    j++;
                                }
                                j++;
                            }
                            // If the prefix is 0, nothing was collected and array2 is null, so
                            // UBound throws and the catch returns "".
                            int num7 = Information.UBound(array2, 1);
                            for (int k = 0; k <= num7; k++)
                            {
                                text += Conversions.ToString(Strings.Chr(array2[k]));
                            }
                            result = text;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The error is shown to the user instead of being passed to the caller.
                    ProjectData.SetProjectError(ex);
                    Interaction.MsgBox(Information.Err().Description, MsgBoxStyle.OkOnly, null);
                    result = "";
                    ProjectData.ClearProjectError();
                }
                return result;
            }
        }
    }
}
