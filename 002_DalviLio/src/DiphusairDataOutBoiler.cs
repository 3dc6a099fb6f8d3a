using System;
namespace DalviLio
{
    /// <summary>
    /// Output values of boiler fed Diphusair
    /// </summary>
    [Serializable]
    public class DiphusairDataOutBoiler : DiphusairDataOutBase
    {
        #region Fields
        ///<summary>Codice valvola (output)</summary>
        private string fieldValveKitCode;
        ///<summary>Steam generation type (see BoilerTypeCode)</summary>
        private string fieldSteamType;
        ///<summary>Steam pressure (bar g)</summary>
        private double fieldSteamPressure;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Output parameters constructor
        /// </summary>
        public DiphusairDataOutBoiler()
        {
        }

        #endregion Constructors

        #region Properties
        /// <summary>
        /// Only boiler-fed results carry a valve kit code. It stays null unless the calculation
        /// sets it.
        /// </summary>
        public string ValveKitCode
        {
            get { return this.fieldValveKitCode; }
            set { this.fieldValveKitCode = value; }
        }
        /// <summary>
        /// SteamType and SteamPressure give back the boiler input values used, with pressure in bar
        /// g.
        /// </summary>
        public string SteamType
        {
            get { return this.fieldSteamType; }
            set { this.fieldSteamType = value; }
        }

        public double SteamPressure
        {
            get { return this.fieldSteamPressure; }
            set { this.fieldSteamPressure = value; }
        }

        #endregion

    }
}
