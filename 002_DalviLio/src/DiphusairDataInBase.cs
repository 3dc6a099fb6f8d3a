using System;

namespace DalviLio
{
    /// <summary>
    /// Condition that are common to all Diphusair
    /// </summary>
    [Serializable]
    public abstract class DiphusairDataInBase
    {
        #region Fields

        ///<summary>Site height above sea level (m)</summary>
        private double fieldAltitude;
        ///<summary>Required airflow rate (l/s)</summary>
        private double fieldAirflow;
        ///<summary>Inlet air dry bulb temperature (degC)</summary>
        private double fieldInletDryBulbTemp;
        ///<summary>Inlet air relative humidity (%)</summary>
        private double fieldInletRelativeHumidity;
        ///<summary>Inlet air absolute humidity (g/kg)</summary>
        private double fieldInletAbsoluteHumidity;
        ///<summary>Inlet air absolute humidity used f/o relative humidity (bool)</summary>
        private bool fieldUseInletAbsoluteHumidity;
        ///<summary>Consider load increase due to dispersion losses (bool)</summary>
        private bool fieldCompensateForDispersionLosses;

        ///<summary>Target load value (kg/h or kW)</summary>
        private double fieldTargetLoadValue;
        ///<summary>Target air relative humidity (%)</summary>
        private double fieldTargetRelativeHumidity;
        ///<summary>Target air absolute humidity (g/kg)</summary>
        private double fieldTargetAbsoluteHumidity;
        ///<summary>Load calculation mode (see LoadCalcModeCode)</summary>
        private string fieldLoadCalculationMode;

        ///<summary>Humidifier model code (see DiphusairModelCode)</summary>
        private string fieldHumidifierModel;

        ///<summary>Required tubes spacing (mm)</summary>
        private int fieldTubeSpacing;
        ///<summary>Available width in ahu (mm)</summary>
        private double fieldAvailableWidth;
        ///<summary>Available height in ahu (mm)</summary>
        private double fieldAvailableHeight;
        ///<summary>Maximum absorption distance</summary>
        ///<remarks>the duct dimensions determined by this dimension are A1 and A2</remarks>
        private double fieldMaxAbsorptionDistance;

        //Symbols option values
        ///<summary>Ts, optional input connections (see SteamConnectionCode)</summary>
        private int fieldOptionTs;
        ///<summary>Fdt, drain tray (see YesNoCode)</summary>
        private int fieldOptionFdt;
        ///<summary>Hs, steam dispersion device availability (see LtsCode)</summary>
        private int fieldOptionHs;
        ///<summary>Rs, steam pressure regulator valve availability (see LtsCode)</summary>
        private int fieldOptionRs;
        ///<summary>Hh, humidifier availability (see LtsCode)</summary>
        private int fieldOptionHh;
        ///<summary>As, steam absorption cylinder availability (see LtsCode)</summary>
        private int fieldOptionAs;
        ///<summary>Fc, control board (see YesNoCode)</summary>
        private int fieldOptionFc;
        ///<summary>Fcg, control board with data logger (see YesNoCode)</summary>
        private int fieldOptionFcg;
        ///<summary>Dhs, flanges for steam manifold availability (see YesNoCode)</summary>
        private int fieldOptionDhs;
        ///<summary>Rhs, accessories for steam manifold availability (see YesNoCode)</summary>
        private int fieldOptionRhs;
        ///<summary>Rhh, accessories for humidifier availability (see YesNoCode)</summary>
        private int fieldOptionRhh;
        ///<summary>Oceg, Outside mounting of electric board availability (see YesNoCode)</summary>
        private int fieldOptionOceg;
        ///<summary>Oche, heated cover for humidifier availability (see YesNoCode)</summary>
        private int fieldOptionOche;
        ///<summary>Rpcb, electric circuit surge protector (see YesNoCode)</summary>
        private int fieldOptionRpcb;
        ///<summary>Ovr, phase check relay (see YesNoCode)</summary>
        private int fieldOptionOvr;
        ///<summary>Tc, dry bulb temp. and relative hum. sensor (see LtsCode)</summary>
        private int fieldOptionTc;
        ///<summary>Tcg, dry bulb temp. and relative hum. sensor for control board with data logger (see LtsCode)</summary>
        private int fieldOptionTcg;
        ///<summary>Huw, relative humidity limit control (see YesNoCode)</summary>
        private int fieldOptionHuw;
        ///<summary>Fsw, limit switch on fan power failure (see YesNoCode)</summary>
        private int fieldOptionFsw;
        ///<summary>As1, second steam absoption cylinder availability (see LtsCode)</summary>
        private int fieldOptionAs1;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Input parameters constructor
        /// </summary>
        protected DiphusairDataInBase()
        {
            // Defaults give a complete sea-level case that can be calculated without the caller
            // setting anything. Altitude is in metres above sea level, so 0 means standard
            // sea-level pressure.
            this.Altitude = 0;
            // The airflow is in l/s, so 3000 l/s is 3 m3/s, or 10800 m3/h.
            this.Airflow = 3000;
            this.InletDryBulbTemp = 22;
            // The inlet state starts as 22 degC and 30 % relative humidity. InletAbsoluteHumidity
            // stays 0 because UseInletAbsoluteHumidity is false.
            this.InletRelativeHumidity = 30;
            // While false, InletRelativeHumidity describes the inlet air. InletAbsoluteHumidity is
            // only the chosen input when this is set true.
            this.UseInletAbsoluteHumidity = false;
            this.CompensateForDispersionLosses = false;
            // The mode is a plain string, not an enum. It has to match one of the LoadCalcModeCode
            // names exactly, because nothing here checks it.
            this.LoadCalculationMode = "OutputRelativeHumidity";
            // The default mode works from a target relative humidity, so TargetLoadValue and
            // TargetAbsoluteHumidity are left at 0.
            this.TargetRelativeHumidity = 60;
            // The 700 x 700 mm space in the unit sets the starting limit for the humidifier size.
            this.AvailableWidth = 700;
            this.AvailableHeight = 700;
            // This is the upper limit on absorption distance. Per the field remarks, it is the
            // value that determines duct dimensions A1 and A2.
            this.MaxAbsorptionDistance = 2000;
            // The value -1 is not a real spacing in mm, so it marks that no spacing was given. All
            // option fields stay at 0 because the constructor never sets them.
            this.TubeSpacing = -1;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Site height in metres. It affects air density and therefore the psychrometric results.
        /// </summary>
        public double Altitude
        {
            get { return this.fieldAltitude; }
            set { this.fieldAltitude = value; }
        }

        /// <summary>
        /// Airflow in l/s. The output Airflow property reports back the value used in the
        /// calculation.
        /// </summary>
        public double Airflow
        {
            get { return this.fieldAirflow; }
            set { this.fieldAirflow = value; }
        }

        public double InletDryBulbTemp
        {
            get { return this.fieldInletDryBulbTemp; }
            set { this.fieldInletDryBulbTemp = value; }
        }

        public double InletRelativeHumidity
        {
            get { return this.fieldInletRelativeHumidity; }
            set { this.fieldInletRelativeHumidity = value; }
        }

        /// <summary>
        /// This value is only meaningful when UseInletAbsoluteHumidity is true. Otherwise it can be
        /// left at its default of 0.
        /// </summary>
        public double InletAbsoluteHumidity
        {
            get { return this.fieldInletAbsoluteHumidity; }
            set { this.fieldInletAbsoluteHumidity = value; }
        }
        public bool UseInletAbsoluteHumidity
        {
            get { return this.fieldUseInletAbsoluteHumidity; }
            set { this.fieldUseInletAbsoluteHumidity = value; }
        }
        /// <summary>
        /// When true, the load is raised to cover steam dispersion losses. The flag is echoed in
        /// DiphusairDataOutBase.CompensateForDispersionLosses.
        /// </summary>
        public bool CompensateForDispersionLosses
        {
            get { return this.fieldCompensateForDispersionLosses; }
            set { this.fieldCompensateForDispersionLosses = value; }
        }

        /// <summary>
        /// The unit depends on LoadCalculationMode: it is kg/h or kW. The number on its own does
        /// not say which.
        /// </summary>
        public double TargetLoadValue
        {
            get { return this.fieldTargetLoadValue; }
            set { this.fieldTargetLoadValue = value; }
        }

        public double TargetRelativeHumidity
        {
            get { return this.fieldTargetRelativeHumidity; }
            set { this.fieldTargetRelativeHumidity = value; }
        }

        public double TargetAbsoluteHumidity
        {
            get { return this.fieldTargetAbsoluteHumidity; }
            set { this.fieldTargetAbsoluteHumidity = value; }
        }

        /// <summary>
        /// This is compared as a string code (see LoadCalcModeCode). A different spelling or letter
        /// case is not the same value.
        /// </summary>
        public string LoadCalculationMode
        {
            get { return this.fieldLoadCalculationMode; }
            set { this.fieldLoadCalculationMode = value; }
        }

        /// <summary>
        /// The base constructor leaves this null, and each derived input class supplies its own
        /// default.
        /// </summary>
        public string HumidifierModel
        {
            get { return this.fieldHumidifierModel; }
            set { this.fieldHumidifierModel = value; }
        }

        /// <summary>
        /// A value of -1 means no required spacing. Positive values are in mm.
        /// </summary>
        public int TubeSpacing
        {
            get { return this.fieldTubeSpacing; }
            set { this.fieldTubeSpacing = value; }
        }
        public double AvailableWidth
        {
            get { return this.fieldAvailableWidth; }
            set { this.fieldAvailableWidth = value; }
        }
        public double AvailableHeight
        {
            get { return this.fieldAvailableHeight; }
            set { this.fieldAvailableHeight = value; }
        }
        /// <summary>
        /// Given in mm, the same unit as the output AbsorptionDistance.
        /// </summary>
        public double MaxAbsorptionDistance
        {
            get { return this.fieldMaxAbsorptionDistance; }
            set { this.fieldMaxAbsorptionDistance = value; }
        }

        /// <summary>
        /// Every option is an int code from the enum named on its field, such as
        /// SteamConnectionCode, YesNoCode or LtsCode. The value 0 is whatever those enums define as
        /// 0.
        /// </summary>
        public int OptionTs
        {
            get { return this.fieldOptionTs; }
            set { this.fieldOptionTs = value; }
        }

        public int OptionFdt
        {
            get { return this.fieldOptionFdt; }
            set { this.fieldOptionFdt = value; }
        }

        public int OptionHs
        {
            get { return this.fieldOptionHs; }
            set { this.fieldOptionHs = value; }
        }

        public int OptionRs
        {
            get { return this.fieldOptionRs; }
            set { this.fieldOptionRs = value; }
        }

        public int OptionHh
        {
            get { return this.fieldOptionHh; }
            set { this.fieldOptionHh = value; }
        }

        public int OptionAs
        {
            get { return this.fieldOptionAs; }
            set { this.fieldOptionAs = value; }
        }

        public int OptionFc
        {
            get { return this.fieldOptionFc; }
            set { this.fieldOptionFc = value; }
        }

        public int OptionFcg
        {
            get { return this.fieldOptionFcg; }
            set { this.fieldOptionFcg = value; }
        }

        public int OptionDhs
        {
            get { return this.fieldOptionDhs; }
            set { this.fieldOptionDhs = value; }
        }

        public int OptionRhs
        {
            get { return this.fieldOptionRhs; }
            set { this.fieldOptionRhs = value; }
        }

        public int OptionRhh
        {
            get { return this.fieldOptionRhh; }
            set { this.fieldOptionRhh = value; }
        }

        public int OptionOceg
        {
            get { return this.fieldOptionOceg; }
            set { this.fieldOptionOceg = value; }
        }

        public int OptionOche
        {
            get { return this.fieldOptionOche; }
            set { this.fieldOptionOche = value; }
        }

        public int OptionRpcb
        {
            get { return this.fieldOptionRpcb; }
            set { this.fieldOptionRpcb = value; }
        }

        public int OptionOvr
        {
            get { return this.fieldOptionOvr; }
            set { this.fieldOptionOvr = value; }
        }

        public int OptionTc
        {
            get { return this.fieldOptionTc; }
            set { this.fieldOptionTc = value; }
        }

        public int OptionTcg
        {
            get { return this.fieldOptionTcg; }
            set { this.fieldOptionTcg = value; }
        }

        public int OptionHuw
        {
            get { return this.fieldOptionHuw; }
            set { this.fieldOptionHuw = value; }
        }

        public int OptionFsw
        {
            get { return this.fieldOptionFsw; }
            set { this.fieldOptionFsw = value; }
        }

        public int OptionAs1
        {
            get { return this.fieldOptionAs1; }
            set { this.fieldOptionAs1 = value; }
        }

        #endregion

    }
}
