/*
 * COM contract: a request string goes in, and a JSON reply string comes back through the ref
 * outStr.
 */
using System;
using System.Runtime.InteropServices;

namespace LccWrapper
{
    [ComVisible(true), Guid("A71C1EE2-A699-4967-8260-E7506E0B74E4")]
    public interface ILccWrapper
    {
        int ExecuteRequest(string inStr, ref string outStr, string path);
    }
}
