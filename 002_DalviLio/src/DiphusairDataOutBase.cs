using System;
namespace DalviLio
{
    /// <summary>
    /// Output values that are common to all Diphusair
    /// </summary>
    [Serializable]
    public abstract class DiphusairDataOutBase
    {
        #region Fields

        ///<summary>error dll output code (0=calcolo corretto)</summary>
        private int fieldErrorCode;
        ///<summary>description dell'errore se viene generato un errore (0 = calcolo corretto)</summary>
        private string fieldErrorDescription;

        ///<summary>codice identificativo completo (output)</summary>
        private string fieldProductCode;
        ///<summary>distanza di assorbimento (output) (mm)</summary>
        private double fieldAbsorptionDistance;
        ///<summary>portata aria di calcolo (output) (l/s)</summary>
        private double fieldAirflow;
        ///<summary>perdita di carico del flusso d’aria (output) (Pa)</summary>
        private double fieldAirPressureDrop;
        ///<summary>velocità dell’aria in corrispondenza della sezione utile del canister (output) (m/s</summary>
        private double fieldAirVelocity;
        ///<summary>carico di vapore nominale prodotto (output) (kg/h)</summary>
        private double fieldLoadValueKgph;
        ///<summary>carico di vapore nominale prodotto compresi i condensati (output) (kg/h)</summary>
        private double fieldLoadValueWithCondensatesKgph;
        ///<summary>tipo di Diphusair (output)</summary>
        private string fieldDiphusairType;
        ///<summary>spazio utile in larghezza in ahu (output) (mm)</summary>
        private double fieldAvailableWidth;
        ///<summary>spazio utile in altezza in ahu (output) (mm)</summary>
        private double fieldAvailableHeight;
        ///<summary>incremento di temperatura in condotta (output) (degC)</summary>
        private double fieldTemperatureIncrease;
        ///<summary>altitudine sede (output) (m)</summary>
        private double fieldAltitude;
        ///<summary>tbs all’ingresso del diphusair (output) (degC)</summary>
        private double fieldInletDryBulbTemp;
        ///<summary>tbu all’ingresso del diphusair (output) (degC)</summary>
        private double fieldInletWetBulbTemp;
        ///<summary>umidità relativa all’ingresso del diphusair (output) (%)</summary>
        private double fieldInletRelativeHumidity;
        ///<summary>umidità assoluta all’ingresso del diphusair (output) (g/kg)</summary>
        private double fieldInletAbsoluteHumidity;
        ///<summary>umidità relativa in uscita dal diphusair (output) (%)</summary>
        private double fieldOutletRelativeHumidity;
        ///<summary>umidità assoluta in uscita dal diphusair (output) (g/kg)</summary>
        private double fieldOutletAbsoluteHumidity;
        ///<summary>tbs in uscita dal diphusair (output) (degC)</summary>
        private double fieldOutletDryBulbTemp;
        ///<summary>tbu in uscita dal diphusair (output) (degC)</summary>
        private double fieldOutletWetBulbTemp;
        ///<summary>considera maggiorazione di carico a causa delle perdite per irraggiamento(output)</summary>
        private bool fieldCompensateForDispersionLosses;
		///<summary>Codice filtro (output)</summary>
		private string fieldFilterCode;
        ///<summary>dimensione A1 (output)</summary>
        private double fieldDimA1;
        ///<summary>dimensione A2 (output)</summary>
        private double fieldDimA2;
        ///<summary>dimensione B1 (output)</summary>
        private double fieldDimB1;
        ///<summary>dimensione B2 (output)</summary>
        private double fieldDimB2;
        ///<summary>dimensione B3 (output)</summary>
        private double fieldDimB3;
        ///<summary>dimensione B4 (output)</summary>
        private double fieldDimB4;

        ///<summary>Ts, optional input connections (output)</summary>
        private int fieldOptionTs;
        ///<summary>Fdt, drain tray (output)</summary>
        private int fieldOptionFdt;
        ///<summary>Hs, steam dispersion device availability (output)</summary>
        private int fieldOptionHs;
        ///<summary>Rs, steam pressure regulator valve availability (output)</summary>
        private int fieldOptionRs;
        ///<summary>Hh, humidifier availability (output)</summary>
        private int fieldOptionHh;
        ///<summary>As, steam absorption cylinder availability (output)</summary>
        private int fieldOptionAs;
        ///<summary>Fc, control board (output)</summary>
        private int fieldOptionFc;
        ///<summary>Fcg, control board with data logger (output)</summary>
        private int fieldOptionFcg;
        ///<summary>Dhs, flanges for steam manifold availability (output)</summary>
        private int fieldOptionDhs;
        ///<summary>Rhs, accessories for steam manifold availability (output)</summary>
        private int fieldOptionRhs;
        ///<summary>Rhh, accessories for humidifier availability (output)</summary>
        private int fieldOptionRhh;
        ///<summary>Oceg, Outside mounting of electric board availability (output)</summary>
        private int fieldOptionOceg;
        ///<summary>Oche, heated cover for humidifier availability (output)</summary>
        private int fieldOptionOche;
        ///<summary>Rpcb, electric circuit surge protector (output)</summary>
        private int fieldOptionRpcb;
        ///<summary>Ovr, phase check relay (output)</summary>
        private int fieldOptionOvr;
        ///<summary>Tc, dry bulb temp. and relative hum. sensor (output)</summary>
        private int fieldOptionTc;
        ///<summary>Tcg, dry bulb temp. and relative hum. sensor for control board with data logger (output)</summary>
        private int fieldOptionTcg;
        ///<summary>Huw, relative humidity limit control (output)</summary>
        private int fieldOptionHuw;
        ///<summary>Fsw, limit switch on fan power failure (output)</summary>
        private int fieldOptionFsw;
        ///<summary>As1, second steam absoption cylinder availability (output)</summary>
        private int fieldOptionAs1;
        ///<summary>total price (output)</summary>
        private double fieldTotalPrice;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Output parameters constructor
		/// </summary>
		protected DiphusairDataOutBase()
        {
            // Results start in the "no error" state. Code 0 is the only value HasError treats as
            // success.
            this.ErrorCode = 0;
            // The description starts as "-" rather than null, so it can be displayed without a
            // null check even when there is no error.
            this.ErrorDescription = "-";
        }

        #endregion Constructors

        #region Methods
        /// <summary>
        ///     Sets the error code and description
        /// </summary>
        /// <param name="errorCode">dll output code (0=calcolo corretto)</param>
        /// <param name="errorDescription">description dell'errore se viene generato un errore (0 = calcolo corretto)</param>
        public void SetError(int errorCode, string errorDescription)
        {
            this.ErrorCode = errorCode;
            this.ErrorDescription = errorDescription;
        }

        /// <summary>
        ///     Informs whether an error has occurred
        /// </summary>
        /// <returns>true se la dll ha riscontrato un errore</returns>
        public bool HasError()
        {
            return (this.ErrorCode != 0);
        }

        #endregion Methods

        #region Properies

		public int ErrorCode
		{
			get { return this.fieldErrorCode; }
			set { this.fieldErrorCode = value; }
		}

		public string ErrorDescription
		{
			get { return this.fieldErrorDescription; }
			set { this.fieldErrorDescription = value; }
		}

		public string ProductCode
		{
			get { return this.fieldProductCode; }
			set { this.fieldProductCode = value; }
		}

		/// <summary>
		/// Reported in mm, the same unit as the input MaxAbsorptionDistance.
		/// </summary>
		public double AbsorptionDistance
		{
			get { return this.fieldAbsorptionDistance; }
			set { this.fieldAbsorptionDistance = value; }
		}

		/// <summary>
		/// This is the airflow actually used in the calculation, in l/s. It may differ from the
		/// input value.
		/// </summary>
		public double Airflow
		{
			get { return this.fieldAirflow; }
			set { this.fieldAirflow = value; }
		}

		public double AirPressureDrop
		{
			get { return this.fieldAirPressureDrop; }
			set { this.fieldAirPressureDrop = value; }
		}

		/// <summary>
		/// The velocity is in m/s through the usable section of the canister.
		/// </summary>
		public double AirVelocity
		{
			get { return this.fieldAirVelocity; }
			set { this.fieldAirVelocity = value; }
		}

		public double LoadValueKgph
		{
			get { return this.fieldLoadValueKgph; }
			set { this.fieldLoadValueKgph = value; }
		}

		/// <summary>
		/// This includes condensate, so it is at least the load without condensate. LoadValueKgph
		/// is the nominal steam produced.
		/// </summary>
		public double LoadValueWithCondensatesKgph
		{
			get { return this.fieldLoadValueWithCondensatesKgph; }
			set { this.fieldLoadValueWithCondensatesKgph = value; }
		}

		public string DiphusairType
		{
			get { return this.fieldDiphusairType; }
			set { this.fieldDiphusairType = value; }
		}

		/// <summary>
		/// The output sizes and states repeat the inputs as the calculation used them, so the
		/// result can be read without the input object.
		/// </summary>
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
		/// The duct temperature rise is in degC. Normally OutletDryBulbTemp is about
		/// InletDryBulbTemp plus this value.
		/// </summary>
		public double TemperatureIncrease
		{
			get { return this.fieldTemperatureIncrease; }
			set { this.fieldTemperatureIncrease = value; }
		}

		public double Altitude
		{
			get { return this.fieldAltitude; }
			set { this.fieldAltitude = value; }
		}

		public double InletDryBulbTemp
		{
			get { return this.fieldInletDryBulbTemp; }
			set { this.fieldInletDryBulbTemp = value; }
		}
        
		/// <summary>
		/// The wet bulb temperature only exists on the output side. It is derived from the dry bulb
		/// temperature, humidity and altitude.
		/// </summary>
		public double InletWetBulbTemp
		{
			get { return this.fieldInletWetBulbTemp; }
			set { this.fieldInletWetBulbTemp = value; }
		}
        
		public double InletRelativeHumidity
		{
			get { return this.fieldInletRelativeHumidity; }
			set { this.fieldInletRelativeHumidity = value; }
		}

		public double InletAbsoluteHumidity
		{
			get { return this.fieldInletAbsoluteHumidity; }
			set { this.fieldInletAbsoluteHumidity = value; }
		}

		public double OutletRelativeHumidity
		{
			get { return this.fieldOutletRelativeHumidity; }
			set { this.fieldOutletRelativeHumidity = value; }
		}

		public double OutletAbsoluteHumidity
		{
			get { return this.fieldOutletAbsoluteHumidity; }
			set { this.fieldOutletAbsoluteHumidity = value; }
		}

		public double OutletDryBulbTemp
		{
			get { return this.fieldOutletDryBulbTemp; }
			set { this.fieldOutletDryBulbTemp = value; }
		}
        
		public double OutletWetBulbTemp
		{
			get { return this.fieldOutletWetBulbTemp; }
			set { this.fieldOutletWetBulbTemp = value; }
		}
        
		public bool CompensateForDispersionLosses
		{
			get { return this.fieldCompensateForDispersionLosses; }
			set { this.fieldCompensateForDispersionLosses = value; }
		}

		public string FilterCode
		{
			get { return this.fieldFilterCode; }
			set { this.fieldFilterCode = value; }
		}

		/// <summary>
		/// DimA1 and DimA2 are the duct dimensions governed by the maximum absorption distance
		/// input. The B dimensions have no stated meaning here.
		/// </summary>
		public double DimA1
		{
			get { return this.fieldDimA1; }
			set { this.fieldDimA1 = value; }
		}

		public double DimA2
		{
			get { return this.fieldDimA2; }
			set { this.fieldDimA2 = value; }
		}

		public double DimB1
		{
			get { return this.fieldDimB1; }
			set { this.fieldDimB1 = value; }
		}

		public double DimB2
		{
			get { return this.fieldDimB2; }
			set { this.fieldDimB2 = value; }
		}

		public double DimB3
		{
			get { return this.fieldDimB3; }
			set { this.fieldDimB3 = value; }
		}

		public double DimB4
		{
			get { return this.fieldDimB4; }
			set { this.fieldDimB4 = value; }
		}

        /// <summary>
        /// These repeat the input option codes as they were resolved for the selected product.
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

        /// <summary>
        /// The total price is a double, so sums of prices can carry binary rounding. Round it
        /// before showing it as money.
        /// </summary>
        public double TotalPrice { get => this.fieldTotalPrice; set => this.fieldTotalPrice = value; }

		#endregion
	}
}
