using System;
namespace DalviLio
{
    /// <summary>
    /// Condition that are common to electric Diphusair
    /// </summary>
    [Serializable]
    public class DiphusairDataInElectric : DiphusairDataInBase
    {
        #region Fields
        ///<summary>Type of steam generator (see SteamGeneratorTypeCode)</summary>
        private string fieldSteamGeneratorType;
        ///<summary>Steam hose length (m) (see SteamHoseLengthCode)</summary>
        private int fieldSteamHoseLength;
        ///<summary>Type of steam dispersion into the plant (see ApplicationTypeCode)</summary>
        private string fieldDispersionType;
        ///<summary>Auto selection of number and diameters of steam socket (bool)</summary>
        private bool fieldAutoSteamInletsSelection;
        ///<summary>Required number of steam inlet (ignored if AutoSteamInletsSelection is true)</summary>
        private int fieldRequiredSteamInletsNumber;
        ///<summary>Diameter of steam inlets (ignored if AutoSteamInletsSelection is true) (DN)</summary>
        private int fieldRequiredSteamInletsDiameter;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Class constructor
        /// </summary>
        public DiphusairDataInElectric()
        {
            // The defaults are code strings from SteamGeneratorTypeCode and ApplicationTypeCode.
            // They must match those names exactly.
            this.SteamGeneratorType = "ElectrodeBasic";
            // The hose length is in metres and is an int step from SteamHoseLengthCode, not a free
            // measurement.
            this.SteamHoseLength = 2;
            this.DispersionType = "AhuDuct";
            // With auto selection on, RequiredSteamInletsNumber and RequiredSteamInletsDiameter
            // are ignored, so leaving them at 0 is harmless. Turning auto selection off without
            // setting them would pass 0 inlets of DN 0.
            this.AutoSteamInletsSelection = true;
        }

        #endregion Constructors

        #region Properties

        public string SteamGeneratorType
        {
            get { return this.fieldSteamGeneratorType; }
            set { this.fieldSteamGeneratorType = value; }
        }

        public int SteamHoseLength
        {
            get { return this.fieldSteamHoseLength; }
            set { this.fieldSteamHoseLength = value; }
        }

        public string DispersionType
        {
            get { return this.fieldDispersionType; }
            set { this.fieldDispersionType = value; }
        }

        public bool AutoSteamInletsSelection
        {
            get { return this.fieldAutoSteamInletsSelection; }
            set { this.fieldAutoSteamInletsSelection = value; }
        }

        /// <summary>
        /// This is only read when AutoSteamInletsSelection is false.
        /// </summary>
        public int RequiredSteamInletsNumber
        {
            get { return this.fieldRequiredSteamInletsNumber; }
            set { this.fieldRequiredSteamInletsNumber = value; }
        }

        /// <summary>
        /// This is a DN size, not mm, and is only read when AutoSteamInletsSelection is false.
        /// </summary>
        public int RequiredSteamInletsDiameter
        {
            get { return this.fieldRequiredSteamInletsDiameter; }
            set { this.fieldRequiredSteamInletsDiameter = value; }
        }

        #endregion Properties
    }
}
