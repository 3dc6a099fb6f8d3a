/*
 * Exposes a heat-recovery calculation to COM clients. A client sets the input properties on a
 * MiviRia instance, then calls ExecuteRequest, which copies those values into a new Recuperator.
 * It runs either the combined or the standard calculator on that object and returns the processed
 * object as JSON through outStr. The properties are the only state shared between the client and
 * the calculation, so they must be set before the call.
 */
using System;
using System.Runtime.InteropServices;
using RekPlus;
using Newtonsoft.Json;

namespace MiviRia
{
    /// <summary>
    /// The fixed GUID gives COM clients a stable interface identity. Changing it, or reordering
    /// members, alters the contract that already-built clients bind to.
    /// </summary>
    [ComVisible(true)]
    [Guid("B80B4C47-EEA1-4345-BBB0-32E20D5C42E1")]
    public interface IMiviRia {
        //method exposed to COM
        int ExecuteRequest(string inStr, ref string outStr);

        /// <summary>
        /// These are input values only. ExecuteRequest reads them at call time, so any that are
        /// left unset stay at their default of zero or false.
        /// </summary>
        double plateDistance { get; set; }
        int packageHeight { get; set; }
        int packageLength { get; set; }
        int packageD { get; set; }
        double packageF { get; set; }
        bool si { get; set; }
        double airPressure { get; set; }
        double altitude { get; set; }
        int TType { get; set; }
        bool Combi { get; set; }
        double packageWidth { get; set; }
        double temperature_supplyIn { get; set; }
        double temperature_exhaustIn { get; set; }
        bool uiAirVolume_supply { get; set; }
        bool uiAbsHumidity_supply { get; set; }
        bool uiAirVolume_exhaust { get; set; }
        bool uiAbsHumidity_exhaust { get; set; }
        double stdAirVolume_supplyIn { get; set; }
        double airVolume_supplyIn { get; set; }
        double stdAirVolume_exhaustIn { get; set; }
        double airVolume_exhaustIn { get; set; }
        double relHumidity_supplyIn { get; set; }
        double absHumidity_supplyIn { get; set; }
        double relHumidity_exhaustIn { get; set; }
        double absHumidity_exhaustIn { get; set; }
        double faceAirVelocity_supplyIn { get; set; }
        double faceAirVelocity_exhaustIn { get; set; }
        double enthalpy_supplyIn { get; set; }
        double enthalpy_exhaustIn { get; set; }
    }
    
    /// <summary>
    /// ClassInterfaceType.None exposes only IMiviRia to COM clients. Members added to the class
    /// must also be declared on the interface to be reachable.
    /// </summary>
    [ComVisible(true)]
    [Guid("3DC1F35B-88A0-467A-9FD6-73977A02755D")]
    [ClassInterface(ClassInterfaceType.None)]
    public class MiviRia : MarshalByRefObject, IMiviRia
    {
        /// <summary>
        /// Plain auto-properties whose values persist on the instance between calls. A second
        /// ExecuteRequest reuses every value the client did not overwrite.
        /// </summary>
        public double plateDistance { get; set; }
        public int packageHeight { get; set; }
        public int packageLength { get; set; }
        public int packageD { get; set; }
        public double packageF { get; set; }
        public bool si { get; set; }
        public double airPressure { get; set; }
        public double altitude { get; set; }
        public int TType { get; set; }
        public bool Combi { get; set; }
        public double packageWidth { get; set; }
        public double temperature_supplyIn { get; set; }
        public double temperature_exhaustIn { get; set; }
        public bool uiAirVolume_supply { get; set; }
        public bool uiAbsHumidity_supply { get; set; }
        public bool uiAirVolume_exhaust { get; set; }
        public bool uiAbsHumidity_exhaust { get; set; }
        public double stdAirVolume_supplyIn { get; set; }
        public double airVolume_supplyIn { get; set; }
        public double stdAirVolume_exhaustIn { get; set; }
        public double airVolume_exhaustIn { get; set; }
        public double relHumidity_supplyIn { get; set; }
        public double absHumidity_supplyIn { get; set; }
        public double relHumidity_exhaustIn { get; set; }
        public double absHumidity_exhaustIn { get; set; }
        public double faceAirVelocity_supplyIn { get; set; }
        public double faceAirVelocity_exhaustIn { get; set; }
        public double enthalpy_supplyIn { get; set; }
        public double enthalpy_exhaustIn { get; set; }

        /// <summary>
        /// Builds its result entirely from the current property values. outStr is passed by ref so
        /// COM clients receive the JSON text back.
        /// </summary>
        public int ExecuteRequest(string inStr, ref string outStr) {
            int ret = 0;

            // A fresh Recuperator on each call keeps results from an earlier request from leaking
            // into this one.
            Recuperator recu = new Recuperator();
            recu.stdAirVolume_supplyIn = stdAirVolume_supplyIn;
            recu.stdAirVolume_exhaustIn = stdAirVolume_exhaustIn;
            recu.airVolume_exhaustIn = airVolume_exhaustIn;
            recu.airVolume_supplyIn = airVolume_supplyIn;

            recu.temperature_exhaustIn = temperature_exhaustIn;
            recu.temperature_supplyIn = temperature_supplyIn;
            recu.relHumidity_exhaustIn = relHumidity_exhaustIn;
            recu.relHumidity_supplyIn = relHumidity_supplyIn;

            recu.absHumidity_exhaustIn = absHumidity_exhaustIn;
            recu.absHumidity_supplyIn = absHumidity_supplyIn;
            // TType is carried over under the name type on the Recuperator.
            recu.type = TType;
            recu.airPressure = airPressure;

            recu.packageWidth = packageWidth;
            recu.si = si;
            recu.plateDistance = plateDistance;

            // Combi selects which calculator runs. Both receive the same recu and are expected to
            // fill it in place, because recu itself is what gets serialized afterwards.
            if (Combi) {
                RekCalculatorCombi calc = new RekCalculatorCombi();
                calc.process(recu);
            } else {
                RekCalculator calc = new RekCalculator();
                calc.process(recu);
            }

            // Newtonsoft serializes recu with default settings, so the JSON holds the
            // Recuperator's public members as the calculator left them.
            outStr = JsonConvert.SerializeObject(recu);

            // ret is 0 whenever the method completes. Exceptions from the calculators or the
            // serializer are not caught here, so COM interop reports them to the client as a
            // failure HRESULT.
            return ret;
        }
    }
}
