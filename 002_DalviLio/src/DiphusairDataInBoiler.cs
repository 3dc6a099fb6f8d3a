using System;
namespace DalviLio
{
    /// <summary>
    /// Condition that are common to boiler fed Diphusair
    /// </summary>
    [Serializable]
    public class DiphusairDataInBoiler : DiphusairDataInBase
    {
        #region Fields
        ///<summary>Steam pressure (bar g)</summary>
        private double fieldSteamPressure;
        ///<summary>Steam generation type (see BoilerTypeCode)</summary>
        private string fieldSteamType;
        ///<summary>Input connection type (see ConnectionTypeCode)</summary>
        private string fieldValveConnectionType;
        ///<summary>Control signal tipe of pneumatically piloted regulator (see ActuatorTypeCode)</summary>
        private string fieldValveActuatorSignal;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Class constructor
        /// </summary>
        public DiphusairDataInBoiler()
        {
            // This is the default boiler-fed model code (see DiphusairModelCode). It overrides the
            // null left by the base constructor.
            this.HumidifierModel = "MT2";
            // The pressure is gauge pressure in bar, so 2 bar g is about 3 bar absolute at sea
            // level.
            this.SteamPressure = 2;
            // ValveConnectionType and ValveActuatorSignal are matched as exact code strings.
            // SteamType gets no default and stays null.
            this.ValveConnectionType = "Flanged";
            this.ValveActuatorSignal = "0-10 Vdc, 4-20 mAdc";
        }

        #endregion Constructors

        #region Properties


        /// <summary>
        /// The unit is bar g, meaning above atmospheric pressure, not absolute pressure.
        /// </summary>
        public double SteamPressure
        {
            get { return this.fieldSteamPressure; }
            set { this.fieldSteamPressure = value; }
        }

        public string SteamType
        {
            get { return this.fieldSteamType; }
            set { this.fieldSteamType = value; }
        }

        public string ValveConnectionType
        {
            get { return this.fieldValveConnectionType; }
            set { this.fieldValveConnectionType = value; }
        }

        /// <summary>
        /// This string sets the signal type of the pneumatically piloted regulator (see
        /// ActuatorTypeCode). The whole text, including the commas, is the code.
        /// </summary>
        public string ValveActuatorSignal
        {
            get { return this.fieldValveActuatorSignal; }
            set { this.fieldValveActuatorSignal = value; }
        }

        #endregion Properties
    }
}
