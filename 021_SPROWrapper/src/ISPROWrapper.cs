/*
 * COM-visible contract for one method that exchanges three strings by reference.
 */
using System;
using System.Runtime.InteropServices;

namespace SPROWrapper
{
    [ComVisible(true)]
    [Guid("07E5964C-6B48-49DE-8D22-BD7E8E83367A")]
    public interface ISPROWrapper
    {
        int ExecuteRequest(ref string inStr, ref string outStr, ref string status);
       
    }
}
