/*
 * Runs one calculation request: the input and path go to JSONWrapper, parse runs, and its results
 * are copied into a JSONWrapp envelope that is serialized as the reply.
 */
using System;
using LCC_Calculations;
using Newtonsoft.Json;
using System.Runtime.InteropServices;

namespace LccWrapper
{
    [ComVisible(true), Guid("7D38F63A-59F8-485B-AF46-88E03ABA90EC"), ClassInterface(ClassInterfaceType.None)]
    public class LccWrapper : MarshalByRefObject, ILccWrapper
    {
        public int ExecuteRequest(string inStr, ref string outStr, string path = "")
        {
            JSONWrapper wrapper = new JSONWrapper();
            wrapper.inputJSON = inStr;
            wrapper.locationPath = path;
            wrapper.parse();
            JSONWrapp envelope = new JSONWrapp();
            envelope.errorMsg = wrapper.errorMsg;
            envelope.inputJSON = wrapper.inputJSON;
            // These two values are serialized on their own first, so the final reply carries them
            // as escaped JSON text.
            envelope.itemL = JsonConvert.SerializeObject(wrapper.itemL);
            envelope.outputArray = JsonConvert.SerializeObject(wrapper.outputArray);
            envelope.outputJSON = wrapper.outputJSON;
            envelope.outputLocation = wrapper.outputLocation;
            outStr = JsonConvert.SerializeObject(envelope);
            // Returns 0 on every call that completes; an exception from parse or serialization
            // reaches the caller instead.
            return 0;
        }
    }
}
