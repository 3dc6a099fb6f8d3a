/*
 * Holds standalone static helpers for enum counting, JSON fields, rounding, percentage text, a
 * height conversion and an MD5 hex digest. The deviation and percentage helpers both round through
 * RoundToDecimal.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace BradeRio
{
    public class Utils
    {
        public static IEnumerable<T> GetEnumFieldValues<T>()
        {
            // T must be an enum type, or Enum.GetValues throws ArgumentException.
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        public static int GetEnumFieldCount<T>()
        {
            IEnumerable<T> myEnumFieldValues = GetEnumFieldValues<T>();

            int i = 0;
            foreach (T myEnumField in myEnumFieldValues)
            {
                i++;
            }
            return i;
        }

        public static string GetDLLVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public static string GetField(JObject input, string fieldname)
        {
            var obj = input[fieldname];
            if (obj == null)
                return "";

            return obj.ToString().Trim();
        }

        public static double CalculateDeviation(double start, double number)
        {
            // Only number is rounded and start keeps full precision. For example, start 10 and
            // number 9.876 round to 9.88 and give about 1.2. A start of 0 yields infinity or NaN
            // rather than an exception.
            number = RoundToDecimal(number, 2);
            return Math.Abs((start - number) / start * 100);
        }

        public static string CalculatePercentage(double start, double end)
        {
            start = RoundToDecimal(start, 2);
            end = RoundToDecimal(end, 2);
            // A zero start would divide by zero, so only end is shown.
            if (start == 0)
                return end.ToString();

            string percentage = "";

            // Start 100 and end 90 give "100 - 10 %"; start 80 and end 100 give "80 + 25 %".
            if (start > end)
            {
                percentage = start.ToString() + " - " + string.Format("{0:0.##}", Math.Abs((start - end) / start * 100)) + " %";
            }
            else if (start < end)
            {
                percentage = start.ToString() + " + " + string.Format("{0:0.##}", Math.Abs((start - end) / start * 100)) + " %";
            }
            else
            {
                percentage = end.ToString();
            }

            return percentage;
        }

        public static double RoundToDecimal(double value, int decimalpoint)
        {
            // Midpoints round away from zero, so 0.125 to two places gives 0.13 where banker's
            // rounding gives 0.12.
            return Math.Round(value, decimalpoint, MidpointRounding.AwayFromZero);
        }

        public static string ZeroToEmptyStr(double val)
        {
            // Negative zero also compares equal to 0 and yields an empty string.
            if (val == 0)
                return "";

            return val.ToString();
        }

        public static string ZeroToEmptyStr(int val)
        {
            if (val == 0)
                return "";

            return val.ToString();
        }

        public static double ConvertOutterToInnerHeightMM(double outter_height_mm)
        {
            double pitch = 0.03333;
            // For example, 103 mm gives 0.1 m, about 3.0003 pitches. Dropping the 0.0003 fraction
            // leaves 0.09999 m, so the value is 99.99 + 1 = 100.99, which the int cast truncates
            // to 100.
            double height_m = (outter_height_mm - 3) / 1000;
            double pitch_count = height_m / pitch;
            double whole_pitches = Math.Floor(pitch_count);
            return (int)((height_m - ((pitch_count - whole_pitches) * pitch)) * 1000 + 1);
        }

        public static string CreateMD5(string input)
        {
            // Use input string to calculate MD5 hash
            using (MD5 md5 = MD5.Create())
            {
                // ASCII encoding turns non-ASCII characters into '?', so such inputs hash like
                // their '?'-replaced form.
                byte[] inputBytes = Encoding.ASCII.GetBytes(input);
                byte[] hashBytes = md5.ComputeHash(inputBytes);

                // Convert the byte array to hexadecimal string
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    // "X2" gives two uppercase hex digits per byte, 32 characters in all.
                    sb.Append(hashBytes[i].ToString("X2"));
                }
                return sb.ToString();
            }
        }
    }
}
