/*
 * Exposes a COM-visible class that passes a request string to a calculation library and returns
 * its integer result, with the reply in a ref string. One method calls the referenced library
 * directly; the other loads the library from a folder by reflection and returns a distinct code
 * for each failed check.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace SolleVioWrapper
{
    [Guid("7D599F20-DFFF-462A-A609-7B1E3690000E")]
    [ComVisible(true)]
    public interface ISolleVioWrapper
    {
        int ExecuteRequest(string inStr, ref string outStr);

        int ExecuteRequestWithFolder(string inDir, string inStr, ref string outStr);
    }

    [Guid("76C3EA0D-54D0-468D-9AFD-CDB71DB00B69")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class SolleVioWrapper : MarshalByRefObject, ISolleVioWrapper
    {
        public int ExecuteRequest(string inStr, ref string outStr)
        {
            SolleVioLib.SolleVioCalculator calculator = new SolleVioLib.SolleVioCalculator();
            return calculator.ExecuteRequest(inStr, ref outStr);
        }

        public int ExecuteRequestWithFolder(string inDir, string inStr, ref string outStr)
        {

            if(!Directory.Exists(inDir))
            {
                return 12;
            }
            // Path.GetFileName strips the leading slashes, so for inDir C:\lib the path becomes
            // C:\lib\SolleVioLib.dll.
            string dllPath = Path.Combine(inDir, Path.GetFileName($"//SolleVioLib.dll"));
            if(!File.Exists(dllPath))
            {
                return 8;
            }
            Assembly libraryAssembly = Assembly.LoadFrom(dllPath);

            Type jsonType = libraryAssembly.GetType("SolleVioLib.SolleVioJSON");
            if(jsonType == null)
            {
                return 9;
            }
            object[] parameter;
            object jsonCalculator = Activator.CreateInstance(jsonType);
            MethodInfo executeRequest = jsonType.GetMethod("ExecuteRequest");
            MethodInfo setDatabasePath = jsonType.GetMethod("SetDatabasePath");
            if(setDatabasePath == null)
            {
                return 10;
            }
            // The database path is set to the DLL file path itself, and this runs before the
            // request method is invoked.
            setDatabasePath.Invoke(jsonCalculator, new Object[] { dllPath });
            if (executeRequest == null)
            {
                return 11;
            }
            parameter = new object[2];
            parameter[0] = inStr;
            parameter[1] = outStr;
            // Invoke writes the ref argument back into the array, which is why the reply is read
            // from parameter[1] afterwards.
            int result = Convert.ToInt32(executeRequest.Invoke(jsonCalculator, parameter).ToString());
            outStr = parameter[1].ToString();
            return result;
        }
    }

}
