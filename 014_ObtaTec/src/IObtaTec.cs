/*
 * Declares the COM interface, with a fixed GUID, through which callers submit one JSON request and
 * receive its result.
 */
using System;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace ObtaTec
{
    [ComVisible(true)]
    [Guid("644D3FE3-E06A-428E-AD4C-4004E6E930A8")]
    public interface IObtaTec
    {
        int ExecuteRequest(string inStr,ref string outStr,string inDir );
    }
}
