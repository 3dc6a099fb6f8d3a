using System;

namespace DalviLio
{
    /// <summary>
    /// Condition that are common to heat exchanger Diphusair
    /// </summary>
    [Serializable]
    public class DiphusairDataInHeatExchanger : DiphusairDataInBase
    {
        #region Fields
        ///<summary>Heat exchanger Type (see HeatExchangerTypeCode)</summary>
        private string fieldHeatExchangerType;
        ///<summary>Heat exchanger water type (see HeatExchangerWaterTypeCode)</summary>
        private string fieldHeatExchangerWaterType;
        ///<summary>Acs, required steam condensation temperature (degC)</summary>
        private int fieldAscWorkingTemp;
        ///<summary>Vxv, required steam pressure (bar g)</summary>
        private int fieldVxvWorkingPressure;
        #endregion Fields

        #region Constructors

        /// <summary>
        /// Class constructor
        /// </summary>
        public DiphusairDataInHeatExchanger()
        {
            // The defaults are codes from HeatExchangerTypeCode and HeatExchangerWaterTypeCode.
            // The property name VxVworkingPressure differs in case from its field.
            this.HeatExchangerType = "Asc";
            this.HeatExchangerWaterType = "Conductive";
            // The condensation temperature is in degC. It goes with the Asc exchanger type, while
            // VxVworkingPressure goes with Vxv.
            this.AscWorkingTemp = 125;
            this.VxVworkingPressure = 50;
        }
        #endregion Constructors

        #region Properties
        public string HeatExchangerType
        {
            get { return this.fieldHeatExchangerType; }
            set { this.fieldHeatExchangerType = value; }
        }

        public string HeatExchangerWaterType
        {
            get { return this.fieldHeatExchangerWaterType; }
            set { this.fieldHeatExchangerWaterType = value; }
        }

        public int AscWorkingTemp
        {
            get { return this.fieldAscWorkingTemp; }
            set { this.fieldAscWorkingTemp = value; }
        }

        /// <summary>
        /// Per its field, this is in bar g and is stored as an int, so fractional pressures cannot
        /// be given.
        /// </summary>
        public int VxVworkingPressure
        {
            get { return this.fieldVxvWorkingPressure; }
            set { this.fieldVxvWorkingPressure = value; }
        }

        #endregion

    }
}
