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
            SolleVioLib.SolleVioCalculator CalcObject = new SolleVioLib.SolleVioCalculator();
            return CalcObject.ExecuteRequest(inStr, ref outStr);
        }

        public int ExecuteRequestWithFolder(string inDir, string inStr, ref string outStr)
        {

            if(!Directory.Exists(inDir))
            {
                return 12;
            }
            string dllPath = Path.Combine(inDir, Path.GetFileName($"//SolleVioLib.dll"));
            if(!File.Exists(dllPath))
            {
                return 8;
            }
            Assembly inA = Assembly.LoadFrom(dllPath);

            Type inType = inA.GetType("SolleVioLib.SolleVioJSON");
            if(inType == null)
            {
                return 9;
            }
            object[] parameter;
            object HRObject = Activator.CreateInstance(inType);
            MethodInfo Meth = inType.GetMethod("ExecuteRequest");
            MethodInfo DBSetter = inType.GetMethod("SetDatabasePath");
            if(DBSetter == null)
            {
                return 10;
            }
            DBSetter.Invoke(HRObject, new Object[] { dllPath });
            if (Meth == null)
            {
                return 11;
            }
            parameter = new object[2];
            parameter[0] = inStr;
            parameter[1] = outStr;
            int result = Convert.ToInt32(Meth.Invoke(HRObject, parameter).ToString());
            outStr = parameter[1].ToString();
            return result;
        }
    }

}
