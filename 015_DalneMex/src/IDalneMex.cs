/*
 * Declares a COM-visible interface, under a fixed GUID, with one request method.
 */
using System;
using System.Runtime.InteropServices;

namespace DalneMex
{
    [ComVisible(true)]
    [Guid("8F4E2A10-9C3B-4D5E-A1F2-3B4C5D6E7F80")]
    public interface IDalneMex
    {
        /// <summary>
        /// Output text comes back through the ref parameter, separate from the int result.
        /// </summary>
        int ExecuteRequest(string inStr, ref string outStr, string inDir);
    }
}
