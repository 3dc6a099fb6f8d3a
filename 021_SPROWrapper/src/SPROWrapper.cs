/*
 * Exposes a COM class that, under a shared static lock, runs both reference strings through an
 * engine and returns their combined status.
 */
using System;
using System.Runtime.InteropServices;
using braretia.Eng.Renrorix;

namespace SPROWrapper
{
    [ComVisible(true)]
    [Guid("743916A2-DB50-4120-8DFA-4E9E6036DBE6")]
    [ClassInterface(ClassInterfaceType.None)]

    public class SPROWrapper : MarshalByRefObject, ISPROWrapper
    {
        private static RenrorixEngine engine ;
        private static readonly object engineLock = new object();
        
        public int ExecuteRequest(ref string inStr, ref string outStr, ref string status)
        {
            lock (engineLock) {
            if (engine == null){
                engine = new RenrorixEngine();
            }

            // The second status is appended to the first.
            status = engine.ExecuteCommand(ref inStr);
            status = status + engine.ExecuteCommand(ref outStr);

            // Nulling the engine makes each call build a new one. If ExecuteCommand throws, this
            // step is skipped and the engine is kept.
            engine = null;
            // The return value is 0 whatever status holds.
            return 0;
            }
        }
    }
}
