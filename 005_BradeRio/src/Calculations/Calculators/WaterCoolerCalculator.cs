/*
 * Sizes a water or glycol air-cooling coil by searching for a water mass flow, and a coil layout,
 * that meet the requested outlet air state and outlet water temperature within pressure-drop and
 * velocity limits. InitDefault fixes the inlet air state and targets. The search then runs a fixed
 * sequence that shares all state through fields: ResetWaterParams sets water properties and
 * dehumidification estimates, SetRow sets geometry and air-side coefficients, SetMD1 sets the
 * capacity rates, and Skaiciavimas solves the dry and wet heat exchange and, if CriticalSelect
 * passes, the outlet air state. CalculateLoopV2 steps rows, flow cycles and fin pitch, bisecting
 * the flow for each layout. Automatinis filters and prices the results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradeRio;
using BradeRio.Calculations.DataObjects;
using COIL_TYPES = BradeRio.COIL_TYPES;
using Air = BradeRio.Calculations.DataObjects.WaterCooler.Air;
using Water = BradeRio.Calculations.DataObjects.WaterCooler.Water;
using Geometry = BradeRio.Calculations.DataObjects.WaterCooler.Geometry;
using WaterCoolerResults = BradeRio.Calculations.DataObjects.WaterCooler.WaterCoolerResults;

namespace BradeRio.Calculations.Calculators
{
	/// <summary>
	/// Each instance serves one CalculationObject and keeps every intermediate value in fields, so
	/// calls on one instance must not interleave and must follow the order set out in InitDefault.
	/// </summary>
	public class WaterCoolerCalculator : BaseCalculator
	{
		/// <summary>
		/// Provides, for each row count, the list of allowed flow-cycle counts (PFlowCycles) and
		/// the total tube count for a row and flow-cycle pair.
		/// </summary>
		private FlowcycleManager flowcycle_manager;
		public CalculationErrorManager error_manager;
		private CalculationObject data;
		/// <summary>
		/// True only while AutomatinisOutter runs; it makes SetLength rebuild the height and
		/// flow-cycle lists for each allowed length.
		/// </summary>
		private bool calculateOutterParamsFlag;
		public int count;
		/// <summary>
		/// Mean water temperature in °C, (t1i + t1o) / 2; all water property polynomials and the
		/// glycol lookup temperature are evaluated at it.
		/// </summary>
		private double Tvand;
		private double cp2;
		private double Pws_IN;
		private double Pw_IN;
		private double W_IN;
		private double ni_IN;
		private double h_IN;
		private double hout;
		private double coil_capacity;
		private double coil_water_temp;
		private double coil_air_temp;
		private double ro21;
		private double ro22;
		private double miu2;
		private double cp10;
		private double ro10;
		private double k10;
		private double miu10;
		private double ro11;
		private double CP1;
		private double K11;
		private double M1;
		private double cp1;
		private double ro1;
		private double k1;
		private double miu1;
		private double Pr1;
		private double Pr2;
		private double alfa;
		private double RH_PROC;
		private double tdew_IN;
		private double Pws_OUT;
		private double Pws_OUT_proc;
		private double Pws_T1i;
		private double Pws_T1o;
		private double Ws_OUT;
		private double Ws_T1i;
		private double Ws_T1o;
		private double mdg;
		private double hs_OUT;
		private double hs_T1i;
		private double hs_T1o;
		private double cpg;
		private double cp_mix;
		private double RHO1;
		private double RH_OUT_proc;
		private double RHO;
		private double Pw_OUT;
		private double Pw_OUT_proc;
		private double W_OUT;
		private double W_OUTSTART;
		private double h_OUT1;
		private double h_OUT;
		private double md1;
		private double md2;
		private double m2_wet;
		private double V1;
		private double Q_LATENT;
		private double IESKOMA_WET;
		private double twet_IN;
		private double cs;
		private double Cf;
		private int RowIterationsMax;
		private double max_water_deviation_celcius;
		private double Pf1;
		private double L2;
		private double Nf;
		private double Nt;
		private double Ap;
		private double Af;
		private double Af1;
		private double A2;
		private double Ac2;
		private double A1;
		private double Rw;
		private double h_OUT11;
		private double Dh2;
		private double G2;
		private double Re2;
		private double Re21;
		private double j4;
		private double j2;
		private double t_surf;
		private double j2_WET;
		private double h2;
		private double h2_dry;
		private double h2_wet;
		private double mf_heat;
		private double mf_wet;
		private double mr1_heat;
		private double mr2_heat;
		private double mr1_wet;
		private double mr2_wet;
		private double Ca_heat;
		private double Ca_wet;
		private double etaf;
		private double etafstar;
		private double etao;
		private double etaostar;
		private double etao_stog;
		private double fRB;
		private double f2;
		private double alf;
		private double sigma;
		private double CC1;
		private double CC2;
		private double Cmin;
		private double Cmax;
		private double Cr;
		private double m1_wet;
		private double m_min;
		private double m_max;
		private double m_star;
		private double Ac1;
		private double G1;
		private double v1;
		private double Re1;
		private double f1;
		private double Nu1;
		private double h1;
		private double deltaP1;
		private double U_heat;
		private double NTU_heat;
		private double epshx;
		private double q;
		private double T1out;
		private double T2out_heat;
		private double U_wet;
		private double NTU_star;
		private double epsx_star;
		private double q_wet;
		private double T1out_wet;
		private double ha_OUT;
		private double hs_sat_eff;
		private double t_eff;
		private double T2out_wet;
		private double v22;
		private double T2out;
		private double Ke;
		private double Kc;
		private double KVS;
		private double T_efekt;
		private double Pws_PAVIRSIUS;
		private double Ws_PAVIRSIUS;
		private double RH_OUT1;
		private double RIBINE;
		private double RH_opt;
		private double h_OUTS;
		private double v_OUT;
		private double ro2o;
		private double deltaP2;
		private double GARU_ISEIGA;
		private double Q_TOTAL;
		private double Q_TOTAL_opt;
		private double deltaP2_WET;
		private double IESKOME_WET_OUT;
		private double twet_OUT;
		private double cp_s_IN;
		private double hw4;
		private double hg4;
		private double hfg4;
		private double W_OUT_proc;
		private double h_OUT_proc;
		private double Q_TOTAL_opt_proc;
		private double Pd;
		private double r0;
		private double re;
		private double Z;
		private double Patm;
		private double Pakl;
		private double Paklm;
		private double v1max;
		private double t2o_with_reserve;
		private int frameMaterial;
		private bool deprecatedModelFlag;
		private double T11surf;
		private double Pws_T1surf;
		private double Ws_T1surf;
		private double galia_constant;
		private double galia_constant2;
		private double W_OUTopt;
		private double Pw_OUTopt;
		private double T2o_proc;
		private double max_pressure_drop_water;
		/// <summary>
		/// Set in InitDefault when desired_capacity is non-zero; the air tests then compare
		/// capacity instead of outlet air temperature.
		/// </summary>
		private bool byCapacity;
		/// <summary>
		/// Set in InitDefault when desired_water_volume is non-zero; the water tests then compare
		/// the volume flow instead of outlet water temperature. Both flags can be true together.
		/// </summary>
		private bool byWaterVolume;
		private double waterT_actual;
		private bool isManual;
		/// <summary>
		/// Whether the maximum-power search must keep condensate, copied from the condensate value
		/// passed to FindMaxPower.
		/// </summary>
		private bool maxWithCondensate;
		private bool pressureLimited;
		/// <summary>
		/// Copied into every mapped result as its negated found flag; set only when a manual
		/// calculation runs out of layouts.
		/// </summary>
		private bool not_found;
		/// <summary>
		/// Water pressure-drop limit used by CheckLimits. CalculateLoopV2 resets it to
		/// max_pressure_drop_water on each pass, and MapResults sets it back to the input limit.
		/// </summary>
		private double max_pressure;
		/// <summary>
		/// Water velocity limit used by CheckLimits and for the upper mass-flow bound of each
		/// search. It is reset together with max_pressure.
		/// </summary>
		private double max_speed;
		/// <summary>
		/// The latest mapped result, even one not added to data.Results. Automatinis falls back to
		/// it when every result is filtered out.
		/// </summary>
		private WaterCoolerResults last_result;
		/// <summary>
		/// Iteration cap for Bisect and FindOptimalFlowRate; BinarySearchByFlowRate takes its own
		/// cap as a parameter.
		/// </summary>
		private const int maxIterations = 100;

		private bool byWaterTemp
		{
			get { return !byWaterVolume; }
		}

		private bool byAirTemp
		{
			get { return !byCapacity; }
		}

		/// <summary>
		/// These defaults are overwritten from the input in InitDefault. RODIKLIS can also be
		/// zeroed in ResetWaterParams.
		/// </summary>
		private double RODIKLIS = 0.28;
		private double Kol = 1.2;
		private double K2 = 0.12;
		private double K3 = 0.4;
		private double J_WET = 0.9;
		private double DAUGIKLIS = 0.6;
		private double what_is_n = 1d;
		/// <summary>
		/// Coefficients of the two exponential-polynomial forms in calculateMathExp: C1 to C7 for
		/// one branch, C8 to C13 for the other. C14 to C18 serve only the dew-point polynomial in
		/// InitDefault.
		/// </summary>
		private readonly double C1 = -5674.535900000001;
		private readonly double C2 = 6.3925247;
		private readonly double C3 = -0.009677843;
		private readonly double C4 = 6.2215701 * Math.Pow(10d, -7d);
		private readonly double C5 = 2.0747825 * Math.Pow(10d, -9d);
		private readonly double C6 = -9.484024 * Math.Pow(10d, -13d);
		private readonly double C7 = 4.1635019;
		private readonly double C8 = -5800.220600000001;
		private readonly double C9 = 1.3914993;
		private readonly double C10 = -0.048640239;
		private readonly double C11 = 4.1764768 * Math.Pow(10d, -5d);
		private readonly double C12 = -1.4452093 * Math.Pow(10d, -8d);
		private readonly double C13 = 6.5459673;
		private readonly double C14 = 6.54;
		private readonly double C15 = 14.526;
		private readonly double C16 = 0.7389;
		private readonly double C17 = 0.09486;
		private readonly double C18 = 0.4569;
		/// <summary>
		/// B turns vapour pressure into humidity ratio, W = B·Pw/(Patm − Pw). Rda turns temperature
		/// and dry-air partial pressure into specific volume.
		/// </summary>
		private readonly double B = 0.6219907;
		private readonly double Rda = 287.042;
		/// <summary>
		/// kco enters the tube-wall resistance Rw, and kal enters the fin parameters mf_heat and
		/// mf_wet in SetRow.
		/// </summary>
		private readonly double kco = 385d;
		private readonly double kal = 200d;
		private double k2 = 0.0255;
		private double J = 0.6;
		private double ro2standart = 1.2;
		/// <summary>
		/// Lower bounds checked by CriticalSelect: water pressure drop (deltaMIN), volume flow
		/// V1/3.6 (VMIN) and velocity (v1min).
		/// </summary>
		private double deltaMIN = 30d;
		private double VMIN = 0.01;
		private double v1min = 0.01;
		/// <summary>
		/// Passed to model generation when results are mapped. modelDNValue stays empty throughout.
		/// </summary>
		private string airRemovalConnType = "";
		private string collectorType = "";
		private string modelDNValue = "";
		/// <summary>
		/// Offset that, multiplied by the inlet relative humidity, is added to the outlet water
		/// temperature to estimate the surface temperature T11surf. The input's TEFFF replaces it.
		/// </summary>
		private double EFFF1 = 6d;
		/// <summary>
		/// Rows are matched on column 0 against the numeric DN of the connection.
		/// CalculateCoilVolume reads columns 1 and 2 as outer diameter and wall thickness in mm,
		/// and CalculateOuterMass reads column 3 as a mass factor for the collector length.
		/// </summary>
		private double[,] diameters = new double[,]
		{
			{ 15d, 22d, 1d, 0.587 },
			{ 20d, 22d, 1d, 0.9 },
			{ 25d, 28d, 1d, 0.755 },
			{ 32d, 35d, 1.5, 1.41 },
			{ 40d, 42d, 1.5, 1.7 },
			{ 50d, 54d, 2d, 2.91 },
			{ 80d, 89d, 4d, 8.38 }
		};
		private Water water_at_perc = new Water();
		private Air air_at_perc = new Air();

		/// <summary>
		/// InitConstants must run before InitDefault, because InitDefault ends in SetRow, which
		/// uses Pd, r0 and re for the fin efficiency.
		/// </summary>
		public WaterCoolerCalculator(CalculationObject dIn = null, Handler handler = null)
		{
			this.Handler = handler;
			flowcycle_manager = new FlowcycleManager(handler, dIn.calculation_mode);
			error_manager = new CalculationErrorManager(COIL_TYPES.WATER_COOLER);
			RowIterationsMax = MAX_ROWS;
			InitConstants();
			InitDefault(dIn);
		}

		/// <summary>
		/// Sets the pitch terms used by SetRow: Pd is the diagonal of ag/2 and aj, r0 is half of
		/// al, and re is Pd/2 scaled by √(2√3/π). These values depend only on base-class dimensions
		/// and do not change during a search.
		/// </summary>
		private void InitConstants()
		{
			Pd = Math.Sqrt(ag * ag / 4d + aj * aj);
			r0 = al / 2d;
			re = Pd / 2d * Math.Sqrt(2d * Math.Sqrt(3d) / Math.PI);
		}

		/// <summary>
		/// Callers treat the return value as saturation vapour pressure in Pa at a Kelvin
		/// temperature: they scale it by relative humidity and subtract it from Patm. The
		/// coefficient set is chosen by the requested outlet air temperature t2o, not by the
		/// argument, so every call in one calculation uses the same set.
		/// </summary>
		private double calculateMathExp(double tempK)
		{
			if (t2o >= 0d)
			{
				return Math.Exp(C8 / tempK + C9 + C10 * tempK + C11 * tempK * tempK + C12 * tempK * tempK * tempK + C13 * Math.Log(tempK));
			}
			return Math.Exp(C1 / tempK + C2 + C3 * tempK + C4 * tempK * tempK + C5 * tempK * tempK * tempK + C6 * tempK * tempK * tempK * tempK + C7 * Math.Log(tempK));
		}

		/// <summary>
		/// Derives every quantity that stays fixed during the search, namely inlet air state,
		/// targets, mass flows and enthalpies. It then seeds the water state, height, row and water
		/// flow, in that order.
		/// </summary>
		private void InitDefault(CalculationObject dIn)
		{
			data = dIn;
			if (data.desired_capacity != 0d)
			{
				byCapacity = true;
			}
			if (data.desired_water_volume != 0d)
			{
				byWaterVolume = true;
			}
			V = data.air_flow_rate;
			t2i = data.supply_air_temperature;
			t2o = data.requested_air_temperature;
			// The target outlet air temperature shrinks by the reserve percentage; for example 12
			// °C with a 5 % reserve gives 12 × 0.95 = 11.4 °C.
			t2o_with_reserve = data.requested_air_temperature * (1d - data.air_temperature_rezerve / 100d);
			T2i = CtoK(t2i);
			T2o = CtoK(t2o);
			RHi = data.supply_humidity / 100d;
			densityType = dIn.density_type;
			deltaPo = data.max_pressure_drop_air;
			Pakl = data.max_air_temperature_deviation_plus / 100d;
			Paklm = data.max_air_temperature_deviation_minus / 100d;
			max_water_deviation_celcius = data.max_water_deviation_celcius;
			t1i = data.supply_water_temperature;
			t1o = data.requested_water_temperature;
			// With a fixed water volume the outlet water temperature is unknown, so it starts at
			// inlet + 5 K and CalculateByFlowRate refines it.
			if (byWaterVolume)
			{
				t1o = t1i + 5d;
			}
			T1i = CtoK(t1i);
			// T1o carries an extra 2 K on top of the Kelvin conversion. ResetWaterParams applies
			// the same offset, so every T1o − T1i is 2 K larger than t1o − t1i.
			T1o = CtoK(t1o) + 2d;
			EFFF1 = data.TEFFF;
			galia_constant = data.galia_constant;
			galia_constant2 = data.galia_constant_2;
			Vvandens = ConvertToM3h(data.desired_water_volume, data.water_volume_type);
			glycolType = dIn.glycol_type;
			C = dIn.glycol_concentration;
			WaterStep = data.water_step;
			MinWater = data.min_water_capacity_in;
			MaxWater = data.max_water_capacity_in;
			Kol = data.water_loss_correction;
			K2 = data.water_loss_correction_two;
			K3 = data.water_loss_currection_three;
			deltaPv = data.max_pressure_drop_water;
			v1max = data.max_water_flow_velocity;
			RODIKLIS = data.rodiklis;
			// Values above 0.02 are read as millimetres, so 0.2 becomes 0.0002 m; smaller values
			// are taken as metres already.
			if (data.plate_thickness > 0.02)
			{
				delta = data.plate_thickness / 1000d;
			}
			else
			{
				delta = data.plate_thickness;
			}
			J_WET = data.jfactor_wet;
			what_is_n = data.what_is_n;
			DAUGIKLIS = data.daugiklis;
			// When no multiplier is given, it becomes RHi^RODIKLIS × what_is_n; for example RHi
			// 0.5, RODIKLIS 0.28 and n 1 give about 0.824.
			if (data.daugiklis == 0d)
			{
				DAUGIKLIS = Math.Pow(RHi, RODIKLIS) * what_is_n;
			}
			J = data.jfactor;
			deprecatedModelFlag = false;
			airRemovalConnType = CollectorConnections.GetAirRemovalConnectionType(data.air_removal_connection_type, "");
			collectorType = CollectorConnections.GetCollectorConnectionType(data.collector_connection);
			modelDNValue = "";
			frameMaterial = data.frame_material;
			isManual = data.IsManualCalculationActive();
			// With a fixed water volume the percentage range collapses to 100, so SetMD1 applies
			// the full Vvandens.
			if (byWaterVolume)
			{
				MinWater = 100;
				MaxWater = 100;
			}
			SelectedWater = MinWater;
			// The altitude branch uses the standard-atmosphere relation; Z = 0 gives 101325 Pa and
			// Z = 1000 gives about 89 875 Pa. Otherwise the input pressure is multiplied by 100,
			// so 1013.25 becomes 101325 Pa.
			if (data.use_altitude)
			{
				Z = data.altitude_Z;
				Patm = 101325d * Math.Pow(1d - 2.25577 * Z * Math.Pow(10d, -5d), 5.2559);
			}
			else
			{
				Patm = data.atmospheric_pressure * 100d;
			}
			// Dry-air specific heat in J/(kg·K) at the inlet temperature; for t2i = 25 the squared
			// term is 98.15² × 0.000275 ≈ 2.65, giving about 1005.2.
			cp2 = 1002.5 + 0.00027499999999999996 * (t2i + 273.1525 - 200d) * (t2i + 273.1525 - 200d);
			// Inlet vapour pressure, humidity ratio and specific volume per kg of dry air follow
			// from the saturation pressure and RHi at Patm.
			Pws_IN = calculateMathExp(T2i);
			Pw_IN = Pws_IN * RHi;
			W_IN = B * Pw_IN / (Patm - Pw_IN);
			ni_IN = Rda * T2i / (Patm - Pw_IN);
			// "Standart" uses the fixed 1.2 kg/m³ for the mass flow; any other density type uses
			// the moist-air density ro22. V is in m³/h, so 3600 m³/h at 1.2 gives md2 = 1.2 kg/s.
			if (densityType.Equals("Standart"))
			{
				ro21 = ro2standart;
			}
			else
			{
				ro21 = RO21();
			}
			ro22 = 1d / ni_IN * (1d + W_IN);
			if (densityType.Equals("Standart"))
			{
				md2 = ro21 * V / 3600d;
			}
			else
			{
				md2 = ro22 * V / 3600d;
			}
			// Inlet enthalpy in kJ per kg dry air; t2i = 25 and W = 0.01 give 25.15 + 0.01 ×
			// 2547.5 ≈ 50.6.
			h_IN = 1.006 * t2i + W_IN * (2501d + 1.86 * t2i);
			alfa = Math.Log(Pw_IN / 1000d);
			miu2 = 1.812 * Math.Pow(10d, -5d);
			// The dew point is a polynomial in the natural log of the vapour pressure in kPa, plus
			// a power term. It is later compared with the surface temperature to choose the dry or
			// the wet regime.
			tdew_IN = C14 + C15 * alfa + C16 * alfa * alfa + C17 * alfa * alfa * alfa + C18 * Math.Pow(Pw_IN / 1000d, 0.1984);
			Pws_OUT = calculateMathExp(T2o);
			// Pws_OUT is overwritten in CalculationAfterSelect with the value at the computed
			// outlet temperature. Pws_OUT_proc keeps the value at the requested outlet temperature
			// for the percentage display.
			Pws_OUT_proc = calculateMathExp(T2o);
			Pws_T1i = calculateMathExp(T1i);
			Ws_OUT = B * Pws_OUT / (Patm - Pws_OUT);
			Ws_T1i = B * Pws_T1i / (Patm - Pws_T1i);
			mdg = ro22 * V / 3600d * W_IN;
			// hs_OUT is saturated air at the requested outlet, h_OUT11 is the outlet temperature
			// with unchanged humidity (pure sensible cooling), and hs_T1i is saturated air at the
			// inlet water temperature.
			hs_OUT = 1.006 * t2o + Ws_OUT * (2501d + 1.86 * t2o);
			h_OUT11 = 1.006 * t2o + W_IN * (2501d + 1.86 * t2o);
			hs_T1i = 1.0061 * t1i + Ws_T1i * (2501d + 1.86 * t1i);
			// Outlet enthalpy implied by a capacity target; 10 kW with md2 1.2 kg/s and h_IN 50.6
			// gives 50.6 − 8.33 ≈ 42.3 kJ/kg.
			hout = h_IN - data.desired_capacity / md2;
			// Vapour contribution to heat capacity per kg dry air; cp_mix adds it to the dry-air
			// value and is used in the wet-coil equations.
			cpg = W_IN * (1000d * (1.85 + 2d * Math.Pow(10d, -4d) * t2i));
			cp_mix = cp2 + cpg;
			m2_wet = md2;
			// Inlet wet-bulb: the Kelvin temperature between 200 and 350 K at which saturated-air
			// enthalpy equals h_IN.
			IESKOMA_WET = Bisect(hs_INF, 200d, 350d, 1e-06, 0d);
			twet_IN = IESKOMA_WET - 273.1525;
			// ResetWaterParams must precede SetHeight, because SetRow uses the cs and Cf it sets.
			// SetMD1 comes last because it needs h_OUTS and the water properties.
			ResetWaterParams(false, 0d);
			SetHeight((int)data.inner_height, (int)data.inner_length, 0, Constants.MAX_FLOWCYCLES);
			SetLength((int)data.inner_length, (int)data.inner_height, 0, 0);
			SetMD1(0d);
		}

		/// <summary>
		/// Recomputes everything that depends on the outlet water temperature. With byTemp true it
		/// replaces t1o first; CalculateByFlowRate and MapResults use that to move the water state
		/// between trials.
		/// </summary>
		private void ResetWaterParams(bool byTemp = false, double outletWaterTemperature = 0d)
		{
			if (byTemp)
			{
				t1o = outletWaterTemperature;
			}
			waterT_actual = outletWaterTemperature;
			T1o = CtoK(t1o) + 2d;
			// Surface temperature estimate in K: outlet water temperature raised by RHi × EFFF1,
			// for example 12 + 0.6 × 6 = 15.6 °C.
			T11surf = t1o + RHi * EFFF1 + 273.15;
			Tvand = (t1i + t1o) / 2d;
			t_surf = Tvand;
			// Property lookup temperature rounded up to the next multiple of 5 °C; a mean of 9.5
			// gives 10, a mean of 10 stays 10.
			ae = 5d * Math.Ceiling(Tvand / 5d);
			// Plain-water cp (kJ/(kg·K)), density, conductivity and viscosity as polynomials in
			// the mean water temperature. SetGlycol either copies them or replaces them with
			// glycol values.
			cp10 = 4.214 - 2.286 * Math.Pow(10d, -3d) * Tvand + 4.991 * Math.Pow(10d, -5d) * Math.Pow(Tvand, 2d) - 4.519 * Math.Pow(10d, -7d) * Math.Pow(Tvand, 3d) + 1.857 * Math.Pow(10d, -9d) * Math.Pow(Tvand, 4d);
			ro10 = 1001.1 - 0.0867 * Tvand - 0.0035 * Tvand * Tvand;
			k10 = 0.5636 + 1.946 * Math.Pow(10d, -3d) * Tvand - 8.151 * Math.Pow(10d, -6d) * Tvand * Tvand;
			miu10 = 1.684 * Math.Pow(10d, -3d) - 4.264 * Math.Pow(10d, -5d) * Tvand + 5.062 * Math.Pow(10d, -7d) * Tvand * Tvand - 2.244 * Math.Pow(10d, -9d) * Math.Pow(Tvand, 3d);
			// SetGlycol must run before the Prandtl numbers, since Pr1 uses the cp1, miu1 and k1
			// it sets.
			SetGlycol();
			Pr1 = cp1 * miu1 / k1;
			Pr2 = cp2 * miu2 / k2;
			Pws_T1surf = calculateMathExp(T11surf);
			Ws_T1surf = B * (Pws_T1surf / (Patm - Pws_T1surf));
			Pws_T1o = calculateMathExp(T1o);
			Ws_T1o = B * Pws_T1o / (Patm - Pws_T1o);
			hs_T1o = 1.0061 * t1o + Ws_T1o * (2501d + 1.86 * t1o);
			// Relative humidity at the requested outlet temperature on the straight line from the
			// inlet state to saturation at T11surf, bracketed in −10…10. Values of 1 or more are
			// capped at 1.
			RHO1 = Bisect(RHO11, -10d, 10d, 1e-06, 0d);
			if (RHO1 < 1d)
			{
				RHO = RHO1;
			}
			else
			{
				RHO = 1d;
			}
			Pw_OUT = Pws_OUT * RHO;
			W_OUTSTART = B * Pw_OUT / (Patm - Pw_OUT);
			// An outlet humidity ratio not below the inlet means no dehumidification. W is held at
			// W_IN and RODIKLIS is zeroed for the rest of this instance's life.
			if (W_OUTSTART >= W_IN)
			{
				W_OUTSTART = W_IN;
				RODIKLIS = 0d;
			}
			h_OUT1 = 1.006 * t2o + W_OUTSTART * (2501d + 1.86 * t2o);
			// Target outlet enthalpy for SetMD1. A capacity target wins; otherwise a dew point
			// below the mean water temperature gives sensible-only cooling; otherwise the capped
			// humidity line is used.
			if (byCapacity)
			{
				h_OUTS = hout;
			}
			else if (tdew_IN < t_surf)
			{
				h_OUTS = h_OUT11;
			}
			else if (RHO <= 1d)
			{
				h_OUTS = h_OUT1;
			}
			else
			{
				h_OUTS = hs_OUT;
			}
			// Initial latent load estimate; CalculationAfterSelect replaces it using the computed
			// outlet humidity and a temperature-dependent latent heat.
			Q_LATENT = md2 * (W_IN - W_OUTSTART) * 2501d;
			// Mean slope of saturated-air enthalpy against water temperature, in J/(kg·K). t1o
			// must differ from t1i or the divisor is zero.
			cs = 1000d * (hs_T1o - hs_T1i) / (t1o - t1i);
			// Ratio used in place of the fin-area fraction in etao_stog: the
			// air-to-mean-saturation enthalpy difference over the air-to-water temperature
			// difference, divided by the slope cs.
			Cf = 1000d / cs * ((h_IN - (hs_T1i + hs_T1o) / 2d) / (t2i - Tvand));
		}

		/// <summary>
		/// L3 is the height rounded down to whole multiples of ag. When no row or flow cycle is
		/// selected yet, both come from the input, if given, before the allowed flow-cycle lists
		/// are built for this height and length.
		/// </summary>
		private void SetHeight(int heightMM, int lengthMM, int minflowcycle = 0, int maxflowcycle = 140)
		{
			L3 = CalcHeight(heightMM);
			if (SelRow == 0 && SelFlowCycle == 0 && data.rows > 0 && data.flowcycles > 0)
			{
				SelRow = data.rows;
				SelFlowCycle = data.flowcycles;
			}
			PFlowCycles = flowcycle_manager.Calculate(heightMM, lengthMM, SelRow, SelFlowCycle, data.collector_connection, minflowcycle, maxflowcycle, data.collector_type == "T4");
			SetRow(SelRow, 0);
		}

		/// <summary>
		/// Only in the outer-dimension mode does a new length rebuild the height and flow-cycle
		/// lists. In every case the row geometry is refreshed.
		/// </summary>
		private void SetLength(int lengthMM, int height, int minflowcycle = 0, int maxflowcycle = 0)
		{
			L1 = lengthMM / 1000d;
			if (calculateOutterParamsFlag)
			{
				if (data.inner_height <= 0d)
				{
					data.inner_height = (int)Utils.ConvertOutterToInnerHeightMM(data.outter_height);
				}
				SetHeight(height, lengthMM, minflowcycle, maxflowcycle);
			}
			SetRow(SelRow, 0);
		}

		/// <summary>
		/// Recomputes every quantity that depends on rows, fin pitch, flow cycles and dimensions:
		/// areas, air-side Reynolds numbers, j-factors, heat-transfer coefficients, fin
		/// efficiencies and friction. With skip 0 it also reseeds the water flow.
		/// </summary>
		private void SetRow(int row, int skip = 0)
		{
			SelRow = row;
			Pf1 = 0.001 * TARPELIS;
			L2 = ai * SelRow;
			// Fins per metre; a 2.5 mm pitch with 0.2 mm fins gives 1 / 0.0027 ≈ 370.
			Nf = 1d / (Pf1 + delta);
			// Without a selected row and flow cycle, the tube count cannot be looked up, so a
			// non-manual calculation keeps the previous geometry. A manual calculation carries on
			// regardless.
			if (SelFlowCycle == 0 || SelRow == 0 || data.IsManualCalculationActive() && data.inner_height == 0d)
			{
				if (!data.IsManualCalculationActive())
				{
					return;
				}
			}
			Nt = flowcycle_manager.GetTotalTubesInCoilAtPosition(SelRow, SelFlowCycle);
			Ap = Math.PI * al * (L1 - delta * Nf * L1) * Nt;
			Af = Nf * (L1 - ap) * (2d * (L2 * L3 + delta * (L3 + L2)) - 2d * Math.PI * al * al / 4d * Nt);
			// Ceiling of the height in mm divided by 33.33 and truncated; 500 mm gives 15.
			int tubesPerRow = (int)(Math.Ceiling(L3 * 1000d) / 33.33);
			Af1 = Nf * (L1 - ap) * (SelRow * (0.03125 * L3 - tubesPerRow * Math.PI * 0.01 * 0.01 / 4d));
			A2 = Ap + Af;
			Ac2 = L3 * (L1 - ap) / ag * (ag - al) * (1d - delta * Nf);
			A1 = Nt * Math.PI * ak * L1;
			// Wall conduction resistance of all tubes in K/W, from the log ratio of al to ak over
			// total tube length L1 × Nt.
			Rw = Math.Log(al / ak) / (2d * Math.PI * kco * L1 * Nt);
			// Air-side hydraulic diameter: 4 × free-flow area × flow depth / total area. Re2 uses
			// it for the dry correlations, and Re21 uses al plus two fin thicknesses for the wet
			// ones.
			Dh2 = 4d * Ac2 * ai * SelRow / A2;
			G2 = md2 / Ac2;
			Re2 = G2 * Dh2 / miu2;
			Re21 = G2 * (al + 2d * delta) / miu2;
			// Dry j-factor for four or more rows, scaled by the input factor J.
			j4 = J * 0.14 * Math.Pow(Re2, -0.328) * Math.Pow(ag / aj, -0.502) * Math.Pow(Pf1 / (al + delta), 0.0312);
			if (SelRow >= 4)
			{
				j2 = j4;
			}
			else
			{
				// For fewer than four rows the four-row value is corrected by a power whose
				// exponent 0.607 × (4 − rows) is 0 at four rows and grows as rows drop.
				j2 = j4 * 0.991 * Math.Pow(2.24 * Math.Pow(Re2, -0.092) * Math.Pow(SelRow / 4d, -0.031), 0.607 * (4 - SelRow));
			}
			// Must follow the areas and Re21, which the wet j-factor reads, and precede h2_wet.
			CalculateJ2_WET();
			h2_dry = j2 * G2 * cp2 / Math.Pow(Pr2, 0.6666666666666666);
			h2_wet = j2_WET * G2 * cp2 / Math.Pow(Pr2, 0.6666666666666666);
			mf_heat = Math.Sqrt(2d * h2_dry / (kal * delta));
			// The wet fin parameter includes cs/cp_mix, so condensation raises it relative to the
			// dry one.
			mf_wet = Math.Sqrt(2d * h2_wet / (kal * delta) * (cs / cp_mix));
			mr1_heat = mf_heat * r0;
			mr2_heat = mf_heat * re;
			mr1_wet = mf_wet * r0;
			mr2_wet = mf_wet * re;
			Ca_heat = 2d * r0 / mf_heat * (1d / (re * re - r0 * r0));
			Ca_wet = 2d * r0 / mf_wet * (1d / (re * re - r0 * r0));
			// Fin efficiency from I0, I1, K0 and K1 evaluated at mf·r0 and mf·re, once with the
			// dry and once with the wet parameter.
			etaf = Ca_heat * (K1(mr1_heat) * I1(mr2_heat) - I1(mr1_heat) * K1(mr2_heat)) / (I0(mr1_heat) * K1(mr2_heat) + K0(mr1_heat) * I1(mr2_heat));
			etafstar = Ca_wet * (K1(mr1_wet) * I1(mr2_wet) - I1(mr1_wet) * K1(mr2_wet)) / (I0(mr1_wet) * K1(mr2_wet) + K0(mr1_wet) * I1(mr2_wet));
			// Overall surface efficiency: only the fin share Af/A2 of the area loses efficiency.
			// etao_stog instead weights the loss by Cf and is selected in Skaiciavimas when
			// data.stog is 0.
			etao = 1d - Af / A2 * (1d - etaf);
			etaostar = 1d - Af / A2 * (1d - etafstar);
			etao_stog = 1d - Cf * (1d - etafstar);
			// Dry friction from Re2 and pitch ratios, rescaled by Dh2/(2·aj) for the dry
			// pressure-drop formula in CalculationAfterSelect.
			fRB = 9.465 * Math.Pow(Re2, -0.316) * Math.Pow(ag / al, -0.927) * Math.Pow(ag / Pd, 0.515);
			f2 = fRB * Dh2 / (2d * aj);
			alf = Pf1 / (ag - al);
			sigma = Ac2 / (L3 * L1);
			// Searches pass skip 1 and set md1 themselves right after. Any other caller gets md1
			// re-derived from the heat balance.
			if (skip == 0)
			{
				SetMD1(0d);
			}
		}

		/// <summary>
		/// A non-zero input factor always wins. Otherwise J_WET grows as inlet humidity falls: RHi
		/// 0.6 gives 0.4 × 1.775 + 0.55 = 1.26 for four or more rows, and 0.4 × 0.875 + 0.75 = 1.1
		/// below four.
		/// </summary>
		private void CalculateJ2_WET()
		{
			if (data.jfactor_wet != 0d)
			{
				J_WET = data.jfactor_wet;
			}
			if (SelRow >= 4)
			{
				if (data.jfactor_wet == 0d)
				{
					J_WET = (1d - RHi) * 1.775 + 0.55;
				}
				// Four or more rows use a fixed Re21 exponent. Fewer rows use an exponent that
				// shifts by 0.04076 per row and an extra rows^−1.261 factor.
				j2_WET = galia_constant * J_WET * 0.29773 * Math.Pow(Re21, -0.364) * Math.Pow(A2 / Ap, -0.168);
				return;
			}
			if (data.jfactor_wet == 0d)
			{
				J_WET = (1d - RHi) * 0.875 + 0.75;
			}
			j2_WET = galia_constant * J_WET * 0.4 * Math.Pow(Re21, -0.468 + 0.04076 * SelRow) * Math.Pow(A2 / Ap, 0.159) * Math.Pow(SelRow, -1.261);
		}

		/// <summary>
		/// md = 0 derives the water mass flow from the fixed water volume or from the air-side
		/// enthalpy drop, then scales it by the SelectedWater percentage; a non-zero md is used as
		/// given. In both cases the capacity and enthalpy rates for the effectiveness equations
		/// follow.
		/// </summary>
		private void SetMD1(double md = 0d)
		{
			if (md == 0d)
			{
				if (byWaterVolume)
				{
					md1 = Vvandens * ro1 / 3600d;
				}
				else
				{
					// Heat balance: md2 1.2 kg/s, a 10 kJ/kg drop, cp1 4200 and T1o − T1i = 5 + 2
					// K give 1.2 × 1000 × 10 / (4200 × 7) ≈ 0.41 kg/s.
					md1 = md2 * 1000d * (h_IN - h_OUTS) / (cp1 * (T1o - T1i));
				}
				md1 = md1 * SelectedWater / 100d;
			}
			else
			{
				md1 = md;
			}
			V1 = md1 * 3600d / ro1;
			CC1 = md1 * cp1;
			// Air capacity rate split into dry air with cp2 and vapour with cpg.
			CC2 = (md2 - mdg) * cp2 + mdg * cpg;
			Cmin = Math.Min(CC1, CC2);
			Cmax = Math.Max(CC1, CC2);
			Cr = Cmin / Cmax;
			// The wet "capacity" of the water is its enthalpy-rate equivalent, md1·cp1/cs, so it
			// can be compared with the air mass flow m2_wet.
			m1_wet = md1 * cp1 / cs;
			m_min = Math.Min(m1_wet, m2_wet);
			m_max = Math.Max(m1_wet, m2_wet);
			m_star = m_min / m_max;
		}

		/// <summary>
		/// Runs only after CriticalSelect passes. It turns the outlet temperature and effective
		/// surface temperature from Skaiciavimas into outlet humidity, pressure drops, condensate
		/// and capacity. The results are read by the result mapping and the search predicates.
		/// </summary>
		private void CalculationAfterSelect()
		{
			T_efekt = CtoK(t_eff);
			Pws_PAVIRSIUS = calculateMathExp(T_efekt);
			Ws_PAVIRSIUS = B * Pws_PAVIRSIUS / (Patm - Pws_PAVIRSIUS);
			Pws_OUT = calculateMathExp(CtoK(T2out));
			Ws_OUT = B * Pws_OUT / (Patm - Pws_OUT);
			// A dew point below the effective surface means a dry coil, so humidity is unchanged.
			// Otherwise W comes from the wet outlet enthalpy ha_OUT at the outlet temperature.
			if (tdew_IN < t_eff)
			{
				W_OUTopt = W_IN;
			}
			else
			{
				W_OUTopt = (ha_OUT - 1.006 * T2out) / (2501d + 1.86 * T2out);
			}
			Pw_OUTopt = W_OUTopt * Patm / (B + W_OUTopt);
			RH_OUT1 = Pw_OUTopt / Pws_OUT;
			// Temperature in K, bracketed in −100…400, at which the line from the inlet state to
			// saturation at the effective surface meets the saturation curve. It is only stored in
			// the result.
			RIBINE = Bisect(RIBINEF, -100d, 400d, 1e-06, 0d);
			if (RH_OUT1 >= 1d)
			{
				Pw_OUT = Pws_OUT;
				RH_opt = 1d;
			}
			else
			{
				Pw_OUT = Pws_OUT * RH_OUT1;
				RH_opt = RH_OUT1;
			}
			if (data.display_percentage)
			{
				// Relative humidity in 0…1 at the requested outlet temperature on the line through
				// the inlet and the computed outlet humidity. It feeds the percentage-mode outlet
				// humidity.
				RH_OUT_proc = Bisect(RH_OUT_PROC1, 0d, 1d, 1e-06, 0d);
				if (RH_OUT_proc >= 1d)
				{
					RH_PROC = 1d;
					Pw_OUT_proc = Pws_OUT_proc;
				}
				else
				{
					RH_PROC = RH_OUT_proc;
					Pw_OUT_proc = Pws_OUT_proc * RH_OUT_proc;
				}
			}
			if (tdew_IN < t_eff)
			{
				W_OUT = W_IN;
			}
			else
			{
				W_OUT = B * Pw_OUT / (Patm - Pw_OUT);
			}
			h_OUT = 1.006 * T2out + W_OUT * (2501d + 1.86 * T2out);
			v_OUT = Rda * CtoK(T2out) / (Patm - Pw_OUT);
			ro2o = 1d / v_OUT * (1d + W_OUT);
			// Dry air pressure drop from acceleration (density change), core friction over depth
			// L2, and entrance and exit losses Kc and Ke, scaled by daugiklis_dry. Kc and Ke come
			// from the previous Skaiciavimas step.
			deltaP2 = data.daugiklis_dry * (G2 * G2 / 2d / ro22 * (2d * (ro22 / ro2o - 1d) + 4d * f2 * L2 / Dh2 * ro22 * (0.5 * (1d / ro22 + 1d / ro2o))) + G2 * G2 / 2d / ro22 * (1d - sigma * sigma + Kc - (1d - sigma * sigma - Ke) * ro22 / ro2o));
			// Condensate in kg/h; md2 1.2 kg/s with a 0.002 kg/kg drop gives 1.2 × 3600 × 0.002 =
			// 8.64.
			GARU_ISEIGA = md2 * 3600d * (W_IN - W_OUT);
			// Capacities in kW (kg/s times kJ/kg). A dry coil reports Q_TOTAL from h_OUT, a wet
			// coil Q_TOTAL_opt from ha_OUT.
			Q_TOTAL = md2 * (h_IN - h_OUT);
			Q_TOTAL_opt = md2 * (h_IN - ha_OUT);
			// The wet drop uses its own friction correlation and multiplier. Its entrance and exit
			// term lies outside the DAUGIKLIS scaling.
			double wetFriction = calculateWetAirPressDrop(SelRow, Pf1, Re21);
			deltaP2_WET = DAUGIKLIS * G2 * G2 / 2d / ro22 * (2d * (ro22 / ro2o - 1d) + 4d * wetFriction * L2 / Dh2 * ro22 * (0.5 * (1d / ro22 + 1d / ro2o))) + G2 * G2 / 2d / ro22 * (1d - sigma * sigma + Kc - (1d - sigma * sigma - Ke) * ro22 / ro2o);
			// Outlet wet-bulb in K, bracketed in −500…500, where saturated enthalpy equals the
			// outlet air enthalpy.
			IESKOME_WET_OUT = Bisect(hs_OUTF, -500d, 500d, 1e-06, 0d);
			twet_OUT = KtoC(IESKOME_WET_OUT);
			// Latent heat for the condensate load: vapour enthalpy at the outlet temperature minus
			// water enthalpy at the inlet dew point.
			cp_s_IN = 4.214 - 0.0022860000000000003 * tdew_IN + 4.991 * Math.Pow(10d, -5d) * tdew_IN * tdew_IN - 4.519 * Math.Pow(10d, -7d) * tdew_IN * tdew_IN * tdew_IN + 1.857 * Math.Pow(10d, -9d) * tdew_IN * tdew_IN * tdew_IN * tdew_IN;
			hw4 = cp_s_IN * tdew_IN;
			hg4 = 2501d + 1.86 * T2out;
			hfg4 = hg4 - hw4;
			Q_LATENT = md2 * (W_IN - W_OUT) * hfg4;
			if (tdew_IN < t_eff)
			{
				coil_capacity = Q_TOTAL;
			}
			else
			{
				coil_capacity = Q_TOTAL_opt;
			}
			// Percentage mode keeps a second capacity based on the target enthalpy h_OUTS, or,
			// without a capacity target on a wet coil, on the requested outlet temperature with
			// the line humidity. The early returns only skip the rest of that branch.
			if (data.display_percentage)
			{
				if (data.desired_capacity > 0d)
				{
					if (tdew_IN < t_eff)
					{
						W_OUT_proc = W_IN;
						Q_TOTAL_opt_proc = md2 * (h_IN - h_OUTS);
						return;
					}
					W_OUT_proc = W_OUT;
					Q_TOTAL_opt_proc = md2 * (h_IN - h_OUTS);
					return;
				}
				if (tdew_IN < t_eff)
				{
					W_OUT_proc = W_IN;
					Q_TOTAL_opt_proc = md2 * (h_IN - h_OUTS);
					return;
				}
				W_OUT_proc = B * Pw_OUT_proc / (Patm - Pw_OUT_proc);
				h_OUT_proc = 1.006 * t2o + W_OUT_proc * (2501d + 1.86 * t2o);
				Q_TOTAL_opt_proc = md2 * (h_IN - h_OUT_proc);
			}
		}

		/// <summary>
		/// Solves the coil for the current md1 and geometry. It covers water-side transfer and
		/// pressure drop, dry effectiveness (temperatures) and wet effectiveness (enthalpies), then
		/// chooses between them by comparing the inlet dew point with the effective surface
		/// temperature. Outlet humidity and capacity follow only if the water limits in
		/// CriticalSelect hold.
		/// </summary>
		public override void Skaiciavimas()
		{
			// Water flows through SelFlowCycle parallel tubes of diameter ak, so mass flux and
			// velocity are per tube.
			Ac1 = Math.PI * ak * ak / 4d * SelFlowCycle;
			G1 = md1 / Ac1;
			v1 = G1 / ro1;
			Re1 = G1 * ak / miu1;
			// Above 2300 the turbulent friction and Nusselt correlations apply. Otherwise the
			// laminar f = 16/Re and a developing-flow Nusselt number are used.
			if (Re1 > 2300d)
			{
				f1 = Math.Pow(1.58 * Math.Log(Re1) - 3.28, -2d);
				Nu1 = f1 / 2d * (Re1 - 1000d) * Pr1 / (1d + 12.7 * Math.Pow(f1 / 2d, 0.5) * (Math.Pow(Pr1, 0.6666666666666666) - 1d));
			}
			else
			{
				f1 = 16d / Re1;
				Nu1 = 1.88 * Math.Pow(ak * Re1 * Pr1 / L1, 0.3333333333333333);
			}
			h1 = Nu1 * k1 / ak;
			// Three loss terms: straight-tube friction over the tube length of one circuit, (L1 +
			// ao) × Nt / SelFlowCycle; bend losses, (Nt − SelFlowCycle)/SelFlowCycle per circuit
			// (60 tubes in 10 circuits give 5); and collector losses scaled by SelFlowCycle. Kol,
			// K2 and K3 are the input corrections.
			deltaP1 = Kol * 4d * f1 * G1 * G1 * ((L1 + ao) * Nt) / 2d / ro1 / ak / SelFlowCycle;
			deltaP1 += K2 * (Nt - SelFlowCycle) / SelFlowCycle * G1 * G1 / 2d / ro1;
			deltaP1 += K3 * SelFlowCycle * G1 * G1 / 2d / ro1;
			// Overall dry conductance (W/K) as water film, wall and fin-efficiency-weighted air
			// film resistances in series. Its NTU and Cr feed the effectiveness correlation.
			U_heat = 1d / (1d / h1 / A1 + Rw + 1d / (etao * h2_dry * A2));
			NTU_heat = U_heat / Cmin;
			epshx = 1d - Math.Exp(1d / Cr * Math.Pow(NTU_heat, 0.22) * (Math.Exp(-Cr * Math.Pow(NTU_heat, 0.78)) - 1d));
			q = epshx * Cmin * (t2i - t1i);
			T2out_heat = t2i - epshx * Cmin / CC2 * (t2i - t1i);
			// Wet conductance in enthalpy terms: the water film is scaled by cs and the air film
			// by cp_mix, so NTU_star is based on m_min rather than Cmin.
			U_wet = 1d / (cs / (h1 * A1) + Rw + cp_mix / (etaostar * h2_wet * A2));
			NTU_star = U_wet / m_min;
			epsx_star = (1d - Math.Exp(-NTU_star * (1d - m_star))) / (1d - m_star * Math.Exp(-NTU_star * (1d - m_star)));
			// Wet heat flow in kW from the maximum enthalpy difference between inlet air and
			// saturated air at the inlet water temperature.
			q_wet = epsx_star * m_min * (h_IN - hs_T1i);
			T1out = t1i + epshx * Cmin / CC1 * (t2i - t1i);
			T1out_wet = t1i + q_wet * 1000d / (md1 * cp1);
			ha_OUT = h_IN - q_wet / md2;
			if (data.stog == 0)
			{
				// Effective saturated surface enthalpy, from the outlet enthalpy approaching it
				// exponentially. data.stog 0 uses the Cf-weighted efficiency and any other value
				// the area-weighted one.
				hs_sat_eff = h_IN + (ha_OUT - h_IN) / (1d - Math.Exp(-etao_stog * h2_wet * A2 / (md2 * cp_mix)));
			}
			else
			{
				hs_sat_eff = h_IN + (ha_OUT - h_IN) / (1d - Math.Exp(-etaostar * h2_wet * A2 / (md2 * cp_mix)));
			}
			// Effective surface temperature in °C, bracketed in 250…300 K. Outside that range
			// Bisect returns a bracket end instead of a root.
			t_eff = Bisect(T_EFF_F, 250d, 300d, 1e-06, 0d) - 273.15;
			if (tdew_IN < t_eff)
			{
				h2 = h2_dry;
			}
			else
			{
				h2 = h2_wet;
			}
			if (tdew_IN >= t_eff)
			{
				T1out = T1out_wet;
			}
			// A non-zero input correction is always used. Otherwise fewer than four rows give
			// 0.945 below 60 % inlet humidity and 0.98 at or above it, and four or more rows give
			// 0.99.
			if (data.galia_constant_2 != 0d)
			{
				galia_constant2 = data.galia_constant_2;
			}
			else
			{
				if (SelRow < 4 && data.supply_humidity < 60d)
				{
					galia_constant2 = 0.945;
				}
				if (SelRow < 4 && data.supply_humidity >= 60d)
				{
					galia_constant2 = 0.98;
				}
				if (SelRow >= 4)
				{
					galia_constant2 = 0.99;
				}
			}
			// Wet outlet air temperature decays from the inlet toward the effective surface
			// temperature and is then scaled by the correction.
			T2out_wet = galia_constant2 * (t_eff + (t2i - t_eff) * Math.Exp(-etao_stog * h2_wet * A2 / (md2 * cp_mix)));
			// Face velocity in m/s over the L1 × L3 face.
			v22 = V / (3600d * L1 * L3);
			if (tdew_IN < t_eff)
			{
				T2out = T2out_heat;
			}
			else
			{
				T2out = T2out_wet;
			}
			// Entrance and exit loss coefficients switch with Re2 at 2000; they are needed by the
			// pressure-drop formulas in CalculationAfterSelect.
			if (Re2 > 2000d)
			{
				Ke = (1d - alf) * (1d - 2.083 * sigma + 1.005 * sigma * sigma) + alf * (1d - 2.125 * sigma + 0.976 * sigma * sigma);
				Kc = (1d - alf) * (0.48 - 0.029 * sigma - 0.43 * sigma * sigma) + alf * (0.56 + 0.03 * sigma - 0.383 * sigma * sigma);
			}
			else
			{
				Ke = (1d - alf) * (1d - 2.4 * sigma + sigma * sigma) + alf * (1d - 2.8 * sigma + sigma * sigma);
				Kc = (1d - alf) * (0.8 - 0.029 * sigma - 0.43 * sigma * sigma) + alf * (1.19 + 0.011 * sigma - 0.389 * sigma * sigma);
			}
			// KVS from volume flow V1 (m³/h) and 10·deltaP1/1000; V1 2, ro1 1000 and deltaP1 20000
			// give 2 × √(1000/200) ≈ 4.47.
			KVS = V1 * Math.Sqrt(ro1 / (10d * deltaP1 / 1000d));
			if (tdew_IN < t_eff)
			{
				coil_air_temp = T2out_heat;
				coil_water_temp = T1out;
			}
			else
			{
				coil_air_temp = T2out_wet;
				coil_water_temp = T1out;
			}
			// Outside the water limits the previous outlet humidity, pressure drops and capacity
			// stay in the fields, so the callers' tests then read a mix of new temperatures and
			// old values.
			if (!CriticalSelect())
			{
				return;
			}
			CalculationAfterSelect();
		}

		private double recalc_houts()
		{
			return h_OUT;
		}

		/// <summary>
		/// Wet friction factor from a fixed set of local dimensions, independent of the coil
		/// fields; only rows, fin pitch pf1 and the wet Reynolds number vary. Each exponent mixes
		/// ln(Re21) with the rows-to-log ratio.
		/// </summary>
		private double calculateWetAirPressDrop(double rows, double pf1, double re21)
		{
			double transversePitch = 0.03333;
			double longitudinalPitch = 0.02887;
			double waveAmplitude = 0.00125;
			double waveLength = 0.0144;
			double finThickness = 0.0002;
			double tubeDiameter = 0.0132;
			double logRe = Math.Log(re21);
			double exponentRe = -0.067 + waveAmplitude / (pf1 - finThickness) * (1.35 / logRe) - 0.15 * (rows / logRe) + 0.0153 * ((pf1 - finThickness) / (tubeDiameter + 2d * finThickness));
			double exponentPitch = 2.981 - 0.082 * logRe + 0.127 * rows / (4.605 - logRe);
			double exponentRows = 0.53 - 0.049 * logRe;
			double exponentWave = 11.91 * Math.Pow(rows / logRe, 0.7);
			double exponentFin = -1.32 + 0.287 * logRe;
			return 0.149 * Math.Pow(re21, exponentRe) * Math.Pow(transversePitch / longitudinalPitch, exponentPitch) * Math.Pow(rows, exponentRows) * Math.Pow(Math.Log(3.1 - waveAmplitude / waveLength), exponentWave) * Math.Pow(pf1 / (tubeDiameter + 2d * finThickness), exponentFin);
		}

		/// <summary>
		/// Below 10 % concentration the water polynomials are used, with cp converted from kJ to J.
		/// Otherwise GlycolCalculator supplies the values at the rounded temperature ae, with cp
		/// scaled by 1000 and viscosity by 0.001.
		/// </summary>
		private void SetGlycol()
		{
			if (C < 10)
			{
				cp1 = cp10 * 1000d;
				ro1 = ro10;
				k1 = k10;
				miu1 = miu10;
				return;
			}
			GlycolCalculator glycolCalculator = new GlycolCalculator();
			ro11 = glycolCalculator.GetGlycolro11(glycolType, C, ae);
			CP1 = glycolCalculator.GetGlycolCP1(glycolType, C, ae);
			K11 = glycolCalculator.GetGlycolK11(glycolType, C, ae);
			M1 = glycolCalculator.GetGlycolM1(glycolType, C, ae);
			cp1 = CP1 * 1000d;
			ro1 = ro11;
			k1 = K11;
			miu1 = M1 * 0.001;
		}

		/// <summary>
		/// Moves to the next row and resets the flow-cycle index to 1. The new limit is the new
		/// row's list count minus one, because PFlowCycles is indexed from zero by row − 1.
		/// </summary>
		public bool doNextRow(ref int flowcycles_max, ref int flowcycle, ref int row, int row_max)
		{
			if (row < row_max)
			{
				row = row + 1;
				flowcycle = 1;
				flowcycles_max = PFlowCycles[row - 1].Count() - 1;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Gaps are fin pitch in tenths of a mm, so TARPELIS = gap/10. Once gap_max is reached it
		/// wraps to the minimum fin pitch (2.5 gives 25) and returns false.
		/// </summary>
		public bool doNextGap(ref int gap, int gap_max)
		{
			if (gap < gap_max)
			{
				gap = gap + 1;
				return true;
			}
			gap = (int)(data.min_fin_pitch * 10d);
			return false;
		}

		/// <summary>
		/// Mirror of doNextGap: steps down to the minimum and, once there, wraps to gap_max and
		/// returns false.
		/// </summary>
		public bool doNextGapNeg(ref int gap, int gap_max)
		{
			if (gap > (int)(data.min_fin_pitch * 10d))
			{
				gap = gap - 1;
				return true;
			}
			gap = gap_max;
			return false;
		}

		/// <summary>
		/// Advances only when the input does not fix the flow-cycle count.
		/// </summary>
		public bool doNextFlowCycle(int row, ref int flowcycle, int flowcycle_max)
		{
			if (flowcycle < flowcycle_max && data.flowcycles == 0)
			{
				flowcycle = flowcycle + 1;
				return true;
			}
			return false;
		}

		public bool checkLoopCondition(int row, int gap, int flowcycle, int row_max, int gap_max, int flowcycles_max)
		{
			return row == row_max && gap == gap_max && flowcycle == flowcycles_max;
		}

		/// <summary>
		/// Fixed-point loop on the outlet water temperature for a fixed water volume. Each pass
		/// reseeds the water state at the current guess, re-solves, then takes the computed outlet
		/// as the next guess. It stops after 10 passes or when temperature and recomputed mass both
		/// agree within 2 % (12 °C allows 0.24 K). The final predicates decide success.
		/// </summary>
		public bool CalculateByFlowRate(Func<bool> testFunction, Func<bool> limitFunction, double Vwater)
		{
			double targetMass = Vvandens * ro1 / 3600d;
			double waterTemperature = t1i + 5d;
			for (int iteration = 0; iteration < 10; iteration++)
			{
				ResetWaterParams(true, waterTemperature);
				SetRow(SelRow, 1);
				SetMD1(0d);
				Skaiciavimas();
				double enthalpyOut = recalc_houts();
				// Mass flow implied by the air-side enthalpy drop over the computed water rise,
				// carrying the same +2 K offset in T1i, compared with the target from the fixed
				// volume.
				double calculatedMass = md2 * 1000d * (h_IN - enthalpyOut) / (cp1 * (CtoK(T1out) - T1i));
				double temperatureDifference = Math.Abs(waterTemperature - T1out);
				double massDifference = Math.Abs(targetMass - calculatedMass);
				if (temperatureDifference < waterTemperature * 0.02 && massDifference < targetMass * 0.02)
				{
					break;
				}
				waterTemperature = T1out;
			}
			return testFunction() && limitFunction();
		}

		/// <summary>
		/// Bisects the water mass flow between minimum and maximum. directionFunction returns 1 to
		/// raise the lower bound (more flow), −1 to lower the upper bound, and anything else stops.
		/// A passing point inside the limits narrows toward the direction until the bracket is
		/// minStep wide. A passing point outside the limits always lowers the maximum. A failing
		/// point moves by direction, stopping at minStep/100.
		/// </summary>
		public bool BinarySearchByFlowRate(Func<bool> testFunction, Func<bool> limitFunction, Func<int> directionFunction, double minimum = 0d, double maximum = 1d, int maxIterations = 50, double minStep = 0.0001)
		{
			FlowRateRange range = new FlowRateRange();
			range.min = minimum;
			range.max = maximum;
			range.mid = (range.min + range.max) / 2d;
			// Starts at the first midpoint, so when no trial passes it still names that point.
			double lastPassed = range.mid;
			for (int iteration = 0; iteration < maxIterations; iteration++)
			{
				SetRow(SelRow, 1);
				SetMD1(range.mid);
				Skaiciavimas();
				bool passed = testFunction();
				bool withinLimits = limitFunction();
				int direction = directionFunction();
				if (passed)
				{
					lastPassed = range.mid;
					if (withinLimits)
					{
						if (range.max - range.min <= minStep)
						{
							break;
						}
						if (direction == 1)
						{
							RaiseMinimum(ref range);
						}
						else
						{
							if (direction != -1)
							{
								break;
							}
							LowerMaximum(ref range);
						}
					}
					else
					{
						LowerMaximum(ref range);
					}
				}
				else
				{
					if (range.max - range.min <= minStep / 100d)
					{
						break;
					}
					if (direction == 1)
					{
						if (withinLimits)
						{
							RaiseMinimum(ref range);
						}
						else
						{
							LowerMaximum(ref range);
						}
					}
					else
					{
						if (direction != -1)
						{
							break;
						}
						LowerMaximum(ref range);
					}
				}
			}
			// Re-solves at the last passing flow so that the fields hold its state when the final
			// state lies within 10 × minStep of it. Otherwise the last trial's state is what the
			// tests and callers read.
			if (Math.Abs(lastPassed - range.mid) < minStep * 10d)
			{
				SetRow(SelRow, 1);
				SetMD1(lastPassed);
				Skaiciavimas();
			}
			return testFunction() && limitFunction();
		}

		/// <summary>
		/// Searches up to the velocity-limited mass flow (max_speed × ro1 × area of all
		/// SelFlowCycle tubes). The direction favours more flow whenever the water test passes. A
		/// trial fails, and is steered, when its condensate presence differs from that of the
		/// original selection. The final state is then copied into Air and Water.
		/// </summary>
		public bool FindMaxPower(ref double Qout, ref Air Air, ref Water Water, double md1min, double condensate)
		{
			double maxMassFlow = max_speed * ro1 * Math.PI * ak * ak * SelFlowCycle / 4d;
			maxWithCondensate = condensate != 0d;
			bool found = BinarySearchByFlowRate(() =>
			{
				bool passed = TestWater();
				if (maxWithCondensate != (GARU_ISEIGA != 0d))
				{
					passed = false;
				}
				return passed;
			}, CheckLimits, () =>
			{
				int direction = CheckEstimationDirectionMAX();
				// Unwanted condensate forces −1, missing wanted condensate forces 1, and a match
				// defers to the water direction.
				int condensateDirection = GARU_ISEIGA != 0d ? (maxWithCondensate ? 0 : -1) : (maxWithCondensate ? 1 : 0);
				if (condensateDirection != 0)
				{
					return condensateDirection;
				}
				return direction;
			}, md1min, maxMassFlow, 50, 0.0001);
			Qout = coil_capacity;
			Air.temperature = Math.Round(coil_air_temp, 1);
			Air.humidity_out_absolute = W_OUT;
			Air.pressure_drop = deltaP2;
			Air.pressure_drop_wet = deltaP2_WET;
			// The wet drop is never reported below the dry one, and with no condensate it equals
			// the dry one.
			if (Air.pressure_drop > Air.pressure_drop_wet || GARU_ISEIGA == 0d)
			{
				Air.pressure_drop_wet = Air.pressure_drop;
			}
			Air.velocity = v22;
			Air.fume_exit = Math.Abs(GARU_ISEIGA);
			Air.reynolds_number = Re21;
			Air.heat_transmition_factor = h2;
			Air.specific_volume_in = ni_IN;
			Air.specific_volume_out = v_OUT;
			Air.humidity_in_absolute_kgkg = W_IN;
			Air.humidity_out_absolute_kgkg = W_OUT;
			Air.humidity = RH_opt * 100d;
			Water.velocity = v1;
			Water.pressure_drop = deltaP1 / 1000d;
			Water.used_mass_m3h = V1;
			Water.used_mass = md1;
			Water.temperature = Math.Round(coil_water_temp, 1);
			Water.reynolds_number = Re1;
			Water.usage_percent = SelectedWater;
			Water.percentage_divided100 = SelectedWater / 100d;
			Water.heat_transmition_factor = h1;
			Water.used_mass_proc = md1;
			return found;
		}

		/// <summary>
		/// Like FindMaxPower, but the search aims for the air target itself (within 0.005) and
		/// steers only by the air direction. This gives the flow that just meets the request.
		/// </summary>
		public bool FindProcPower(ref double Qout, ref Air Air, ref Water Water, double md1min)
		{
			double maxMassFlow = max_speed * ro1 * Math.PI * ak * ak * SelFlowCycle / 4d;
			bool found = BinarySearchByFlowRate(TestAirProc, CheckLimits, CheckEstimationDirectionProc, md1min, maxMassFlow, 50, 0.0001);
			Qout = coil_capacity;
			Air.temperature = Math.Round(coil_air_temp, 1);
			Air.humidity_out_absolute = W_OUT;
			Air.pressure_drop = deltaP2;
			Air.pressure_drop_wet = deltaP2_WET;
			if (Air.pressure_drop > Air.pressure_drop_wet || GARU_ISEIGA == 0d)
			{
				Air.pressure_drop_wet = Air.pressure_drop;
			}
			Air.velocity = v22;
			Air.fume_exit = Math.Abs(GARU_ISEIGA);
			Air.reynolds_number = Re21;
			Air.heat_transmition_factor = h2;
			Air.specific_volume_in = ni_IN;
			Air.specific_volume_out = v_OUT;
			Air.humidity_in_absolute_kgkg = W_IN;
			Air.humidity_out_absolute_kgkg = W_OUT;
			Air.humidity = RH_opt * 100d;
			Water.velocity = v1;
			Water.pressure_drop = deltaP1 / 1000d;
			Water.used_mass_m3h = V1;
			Water.used_mass = md1;
			Water.temperature = Math.Round(coil_water_temp, 1);
			Water.reynolds_number = Re1;
			Water.usage_percent = SelectedWater;
			Water.percentage_divided100 = SelectedWater / 100d;
			Water.heat_transmition_factor = h1;
			Water.used_mass_proc = md1;
			return found;
		}

		/// <summary>
		/// Bisects the flow like BinarySearchByFlowRate, but a single test decides: 0 stops, 1 or
		/// more raises the minimum, and anything else lowers the maximum. It returns the final
		/// midpoint, not a tested passing value.
		/// </summary>
		public double FindOptimalFlowRate(double flowRateMin, double flowRateMax, int rows, int flowCycles, double finPitch, Func<int> testFunction, double minStep = 0.0001)
		{
			OptimalFlowRange range = new OptimalFlowRange();
			range.min = flowRateMin;
			range.max = flowRateMax;
			range.mid = (range.min + range.max) / 2d;
			for (int iteration = 0; iteration < maxIterations; iteration++)
			{
				SetRow(SelRow, 1);
				SetMD1(range.mid);
				Skaiciavimas();
				int result = testFunction();
				bool increase = result >= 1;
				if (result == 0 || range.max - range.min <= minStep)
				{
					break;
				}
				if (increase)
				{
					RaiseMinimum(ref range);
				}
				else
				{
					LowerMaximum(ref range);
				}
			}
			return range.mid;
		}

		public void CalculateV3()
		{
			double waterDeviationPlus = data.max_water_deviation_celcius;
			double waterDeviationMinus = -data.max_water_deviation_celcius;
			double airDeviationPlus = data.max_air_temperature_deviation_plus;
			double airDeviationMinus = -data.max_air_temperature_deviation_minus;
			double targetAirTemperature = 0d;
			double targetWaterTemperature = 0d;
			bool done = false;
			while (!done)
			{
				double airTemperature = 0d;
				double waterTemperature = 0d;
				double waterDifference = waterTemperature - targetWaterTemperature;
				double airDifference = airTemperature - targetAirTemperature;
				if (airDifference > airDeviationPlus || airDifference < airDeviationMinus)
				{
					if (airTemperature > targetAirTemperature || airTemperature < targetAirTemperature)
					{
						continue;
					}
				}
				else if (waterDifference > waterDeviationPlus || waterDifference < waterDeviationMinus)
				{
					if (waterTemperature > targetWaterTemperature || waterTemperature < targetWaterTemperature)
					{
						continue;
					}
				}
				else
				{
					done = true;
				}
			}
		}

		/// <summary>
		/// Walks layouts in this order: for each row and flow cycle, find a flow that passes; on
		/// success, freeze row and flow cycle and step the fin pitch. On failure, move to the next
		/// flow cycle, then the next row, and reset the gap. Results found are mapped and added to
		/// data.Results. It returns false only when a manual calculation runs out of layouts.
		/// </summary>
		public bool CalculateLoopV2(int row_min, int row_max, int gap_min, int gap_max, int flowcycles_min, int flowcycles_max, int length, string Mode)
		{
			bool testFunction()
			{
				return TestResult();
			}
			// Fixed input rows or fin pitch collapse the corresponding range to one value.
			if (data.rows > 0)
			{
				row_min = data.rows;
				row_max = data.rows;
			}
			if (data.fin_pitch > 0d)
			{
				gap_min = (int)(data.fin_pitch * 10d);
				gap_max = (int)(data.fin_pitch * 10d);
			}
			int row = row_min;
			int gap = gap_min;
			int flowcycle = 1;
			int lengthFlowcycle = 0;
			double startWater = MinWater;
			bool finished = false;
			SelRow = 1;
			List<LengthByFlowCycles> allowedLengths = null;
			// Outer mode derives the allowed lengths per flow-cycle range from the collectors and
			// converts the outer height to inner; inner mode uses the inner, or else the input
			// inner, dimensions.
			if (Mode == "outer")
			{
				allowedLengths = GetAllowedFlowCyclesByLen((int)data.outter_length, data.collector_connection);
				L3 = CalcHeight((int)Utils.ConvertOutterToInnerHeightMM(data.outter_height));
				PFlowCycles = flowcycle_manager.Calculate((int)Utils.ConvertOutterToInnerHeightMM(data.outter_height), 777, 0, 0, data.collector_connection, 0, Constants.MAX_FLOWCYCLES, data.collector_type == "T4");
			}
			if (Mode == "inner")
			{
				if (data.inner_length == 0d)
				{
					L1 = data.input_inner_length / 1000d;
				}
				else
				{
					L1 = data.inner_length / 1000d;
				}
				if (data.inner_height == 0d)
				{
					L3 = CalcHeight(data.input_inner_height);
					PFlowCycles = flowcycle_manager.Calculate((int)data.input_inner_height, 777, 0, 0, data.collector_connection, 0, Constants.MAX_FLOWCYCLES, data.collector_type == "T4");
				}
				else
				{
					L3 = CalcHeight(data.inner_height);
					PFlowCycles = flowcycle_manager.Calculate((int)data.inner_height, 777, 0, 0, data.collector_connection, 0, Constants.MAX_FLOWCYCLES, data.collector_type == "T4");
				}
			}
			bool flowcyclesFixed = false;
			bool found = false;
			bool notFound = false;
			int startGap = gap;
			do
			{
				// Each pass restores the input limits and starting water percentage, so nothing
				// carries over from the previous layout.
				pressureLimited = true;
				notFound = false;
				bool closeEnough = false;
				max_pressure = max_pressure_drop_water;
				max_speed = v1max;
				SelRow = row;
				TARPELIS = gap / 10d;
				SelectedWater = startWater;
				if (data.flowcycles > 0)
				{
					SelFlowCycle = data.flowcycles;
				}
				else
				{
					// Until a result fixes the flow cycle, the limit is the full list count for
					// the current row.
					if (!flowcyclesFixed)
					{
						flowcycles_max = PFlowCycles[SelRow - 1].Count();
					}
					SelFlowCycle = PFlowCycles[SelRow - 1][flowcycle - 1];
				}
				// The length depends on the flow-cycle range of the collector. It is looked up
				// again only when the flow-cycle index changes.
				if (lengthFlowcycle != flowcycle && Mode == "outer")
				{
					L1 = allowedLengths.Find(x => SelFlowCycle >= x.min_flowcycle && SelFlowCycle <= x.max_flowcycle).allowed_length_in_mm / 1000d;
					lengthFlowcycle = flowcycle;
				}
				double maxMassFlow = max_speed * ro1 * Math.PI * ak * ak * SelFlowCycle / 4d;
				bool success;
				if (byWaterVolume)
				{
					// A fixed volume uses the fixed-point loop; otherwise the flow is bisected
					// from zero to the velocity-limited maximum. Manual calculations always count
					// as success.
					success = CalculateByFlowRate(testFunction, CheckLimits, 0d);
					if (isManual)
					{
						success = true;
					}
				}
				else
				{
					success = BinarySearchByFlowRate(testFunction, CheckLimits, CheckEstimationDirection, 0d, maxMassFlow, 50, 0.0001);
					if (isManual)
					{
						success = true;
					}
				}
				if (success)
				{
					found = true;
				}
				else
				{
					if (!CheckLimits() && CheckEstimationDirection() < 0)
					{
						pressureLimited = false;
					}
					else
					{
						pressureLimited = true;
					}
					// Both targets met with the water drop less than 10 % above its limit count as
					// close enough: the flow cycle and row stay, and only the gap advances.
					if (TestResult() && (deltaP1 - data.max_pressure_drop_water) / data.max_pressure_drop_water < 0.1)
					{
						closeEnough = true;
					}
					// Short-circuit order matters: a later row is tried only when no further flow
					// cycle remains.
					if (!closeEnough && !doNextFlowCycle(row, ref flowcycle, flowcycles_max) && !doNextRow(ref flowcycles_max, ref flowcycle, ref row, row_max))
					{
						if (isManual)
						{
							found = true;
							notFound = true;
						}
						finished = true;
					}
				}
				if (found)
				{
					not_found = notFound;
					WaterCoolerResults result = MapResults(false);
					last_result = result;
					if (result != null && !notFound)
					{
						data.Results.Add(result);
					}
					// After a success the row and flow-cycle ranges collapse to the current
					// values, so later passes only vary the fin pitch.
					row_max = row;
					flowcycles_min = flowcycle;
					flowcycles_max = flowcycle;
					flowcyclesFixed = true;
				}
				if (closeEnough || found)
				{
					found = false;
					if (!doNextGap(ref gap, gap_max))
					{
						finished = true;
					}
				}
				else
				{
					// A failed layout restarts the gap range for the next flow cycle or row.
					gap = startGap;
				}
				if (!finished)
				{
					finished = checkLoopCondition(row, gap, flowcycle, row_max, gap_max, flowcycles_max);
				}
			} while (!finished);
			if (notFound)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Sets the row range, runs the layout search, and retries with looser water limits while
		/// the loop condition holds. It then drops results beyond the input limits, restores a
		/// fallback if none are left, and generates a model and price for each remaining result.
		/// </summary>
		public override void Automatinis(string Mode)
		{
			if (data.rows != 0 || RowIterationsMax != MAX_ROWS)
			{
				if (data.rows != 0)
				{
					RowIterationsMax = data.rows;
				}
			}
			else
			{
				RowIterationsMax = MAX_ROWS;
			}
			max_pressure_drop_water = data.max_pressure_drop_water;
			v1max = data.max_water_flow_velocity;
			double pressureStep = 10000d;
			bool ignoreWaterPressure = data.water_kpa_ignore == 1;
			while (!CalculateLoopV2(1, 12, (int)(data.min_fin_pitch * 10d), 60, 1, 150, 2000, Mode) && data.Results.Count == 0 && ignoreWaterPressure && !isManual && max_pressure_drop_water <= 200000d)
			{
				// Each retry raises the pressure limit by one 10000 step (20000 becomes 30000) and
				// the velocity limit by a quarter of the input velocity, up to a pressure limit of
				// 200000.
				max_pressure_drop_water = Math.Floor(max_pressure_drop_water) / pressureStep * pressureStep + pressureStep;
				v1max += data.max_water_flow_velocity / 4d;
			}
			BaseResult lastFound = null;
			// Filtering applies only with more than one result. The last one is kept so it can
			// return when all are removed.
			if (data.Results.Count > 1)
			{
				lastFound = data.Results.Last();
				data.Results.RemoveAll(result => result.Water.pressure_drop * 1000d > data.max_pressure_drop_water || result.Water.velocity > data.max_water_flow_velocity);
			}
			if (data.Results.Count == 0 && last_result != null)
			{
				if (lastFound != null)
				{
					data.Results.Add(lastFound);
				}
				else
				{
					data.Results.Add(last_result);
				}
			}
			for (int i = 0; i < data.Results.Count; i++)
			{
				// The price needs the model parts built for that result's geometry, so the model
				// is regenerated first for each entry.
				this.Handler.ModelHandler.GenerateModel(data.Results[i].Geometry.flowcycles, data.Results[i].Geometry.rows, data.Results[i].Geometry.inner_height, data.Results[i].Geometry.inner_length, data.Results[i].Geometry.tubes_per_row_all, data.Results[i].Geometry.fin_pitch, airRemovalConnType, data.collector_connection, frameMaterial, data.collector_type, data.collector_connection_side, deprecatedModelFlag, data.Results[i].Geometry.connection_dn, "WQ", data.Results[i].Geometry.model, data.calculation_mode);
				this.Handler.PriceCalculator.setKnownData(this.Handler.ModelHandler.GetCurrentModelParts(), this.Handler.ModelHandler.getInnerLength(), this.Handler.ModelHandler.getOuterLength(), this.Handler.ModelHandler.getInnerHeight(COIL_TYPES.WATER_COOLER));
				Geometry geometry = (Geometry)data.Results[i].Geometry;
				this.Handler.ModelHandler.calculatePrice(delta, geometry.total_tubes, geometry.plate_weight);
				PriceCalculator priceCalculator = this.Handler.PriceCalculator;
				data.Results[i].price = Convert.ToDouble(priceCalculator.pardavimoKaina);
			}
			data.found_coil_count = data.Results.Count;
		}

		/// <summary>
		/// For each allowed length, runs SetLength in outer mode so that the height and the
		/// flow-cycle lists for that length's range are rebuilt.
		/// </summary>
		public override void AutomatinisOutter()
		{
			calculateOutterParamsFlag = true;
			List<LengthByFlowCycles> allowedLengths = GetAllowedFlowCyclesByLen((int)data.outter_length, data.collector_connection);
			for (int i = 0; i < allowedLengths.Count; i++)
			{
				SelRow = data.rows;
				SelFlowCycle = data.flowcycles;
				RowIterationsMax = MAX_ROWS;
				SetLength(allowedLengths[i].allowed_length_in_mm, (int)Utils.ConvertOutterToInnerHeightMM(data.outter_height), allowedLengths[i].min_flowcycle, allowedLengths[i].max_flowcycle);
			}
			calculateOutterParamsFlag = false;
		}

		/// <summary>
		/// One entry per collector: the coil length is the outer length less EXTRA_LENGTH and that
		/// collector's length. The flow-cycle ranges are contiguous; collector counts 10 and 20
		/// give ranges 1–10 and 11–20.
		/// </summary>
		private List<LengthByFlowCycles> GetAllowedFlowCyclesByLen(int outterlength, string collector_connection)
		{
			List<CollectorLength> collectorLengths = this.Handler.ModelHandler.GetCollectorManager().GetCollectorLengthsByType(collector_connection);
			List<LengthByFlowCycles> allowedLengths = new List<LengthByFlowCycles>();
			for (int i = 0; i < collectorLengths.Count; i++)
			{
				LengthByFlowCycles lengthByFlowCycles = new LengthByFlowCycles();
				lengthByFlowCycles.allowed_length_in_mm = (int)(outterlength - Constants.EXTRA_LENGTH - collectorLengths[i].leistinasIlgis);
				lengthByFlowCycles.collector = (int)collectorLengths[i].leistinasIlgis;
				if (i == 0)
				{
					lengthByFlowCycles.min_flowcycle = 1;
					lengthByFlowCycles.max_flowcycle = (int)collectorLengths[0].ratukuSk;
					allowedLengths.Add(lengthByFlowCycles);
				}
				else
				{
					lengthByFlowCycles.min_flowcycle = (int)collectorLengths[i - 1].ratukuSk + 1;
					lengthByFlowCycles.max_flowcycle = (int)collectorLengths[i].ratukuSk;
					allowedLengths.Add(lengthByFlowCycles);
				}
			}
			return allowedLengths;
		}

		/// <summary>
		/// Checks in order: minimum water pressure drop, minimum velocity, minimum volume flow,
		/// maximum velocity. Each error is cleared only once its check passes, and none is added
		/// here.
		/// </summary>
		private bool CriticalSelect()
		{
			if (deltaP1 < deltaMIN)
			{
				return false;
			}
			error_manager.Remove(ERRORS.TOO_LOW_WATER_PRESSURE_DROP);
			error_manager.Remove(ERRORS.TOO_HIGH_PRESSURE_DROP);
			if (v1 < v1min)
			{
				return false;
			}
			error_manager.Remove(ERRORS.WATER_VELOCITY_TOO_LOW);
			if (V1 / 3.6 < VMIN)
			{
				return false;
			}
			error_manager.Remove(ERRORS.WC_TOO_LOW_USED_WATER_MASS);
			if (v1 > v1max)
			{
				return false;
			}
			error_manager.Remove(ERRORS.WATER_VELOCITY_TOO_HIGH);
			return true;
		}

		private double Bisect(Function1 f, double left, double right, double tolerance = 1e-06, double target = 0d)
		{
			int iterationsUsed;
			double errorEstimate;
			return Bisect(f, left, right, tolerance, target, out iterationsUsed, out errorEstimate);
		}

		/// <summary>
		/// Bisection from the left end: the step halves each pass, and the bracket shrinks toward
		/// the left when the sign changes between left and midpoint. Otherwise the left end moves
		/// up. It returns the left end (or an exact zero), so a bracket without a sign change ends
		/// near the right end. A width of 150 needs about 28 passes to reach 1e-6, well under the
		/// 100-pass cap.
		/// </summary>
		private double Bisect(Function1 f, double left, double right, double tolerance, double target, out int iterationsUsed, out double errorEstimate)
		{
			if (tolerance <= 0d)
			{
				throw new ArgumentOutOfRangeException(string.Format("Tolerance must be positive. Recieved {0}.", tolerance));
			}
			iterationsUsed = 0;
			Function1 shifted = x => f(x) - target;
			double leftValue = shifted(left);
			double step = right - left;
			while (iterationsUsed < maxIterations && step > tolerance)
			{
				step *= 0.5;
				double mid = left + step;
				double midValue = shifted(mid);
				if (midValue == 0d)
				{
					errorEstimate = 0d;
					return mid;
				}
				if (leftValue * midValue < 0d)
				{
					right = mid;
				}
				else
				{
					left = mid;
					leftValue = shifted(left);
				}
				iterationsUsed++;
			}
			errorEstimate = right - left;
			return left;
		}

		/// <summary>
		/// Zero where saturated-air enthalpy at T equals the outlet air enthalpy, giving the outlet
		/// wet-bulb temperature.
		/// </summary>
		private double hs_OUTF(double T)
		{
			double saturationPressure = calculateMathExp(T);
			return 1.006 * KtoC(T) + B * saturationPressure / (Patm - saturationPressure) * (2501d + 1.86 * KtoC(T)) - (1.006 * T2out_wet + W_OUT * (2501d + 1.86 * T2out_wet));
		}

		/// <summary>
		/// Difference between the humidity on the inlet-to-outlet line at the requested outlet
		/// temperature and the humidity at relative humidity RHoo there.
		/// </summary>
		private double RH_OUT_PROC1(double RHoo)
		{
			double vapourPressure = calculateMathExp(T2o) * RHoo;
			return (W_IN - W_OUTopt) / (T2i - CtoK(T2out)) * (t2o - t2i) + W_IN - B * vapourPressure / (Patm - vapourPressure);
		}

		/// <summary>
		/// Zero where saturated-air enthalpy at T equals hs_sat_eff, giving the effective surface
		/// temperature.
		/// </summary>
		private double T_EFF_F(double T)
		{
			double saturationPressure = calculateMathExp(T);
			double sensible = 1.006 * (T - 273.1525);
			double latent = 2501d + 1.86 * (T - 273.1525);
			return sensible + B * saturationPressure / (Patm - saturationPressure) * latent - hs_sat_eff;
		}

		/// <summary>
		/// Difference between the humidity on the inlet-to-surface line at Tk and the saturation
		/// humidity at Tk.
		/// </summary>
		private double RIBINEF(double Tk)
		{
			double saturationPressure = calculateMathExp(Tk);
			return (W_IN - Ws_PAVIRSIUS) / (T2i - T_efekt) * (KtoC(Tk) - t2i) + W_IN - B * saturationPressure / (Patm - saturationPressure);
		}

		/// <summary>
		/// Humidity on the line from the inlet to saturation at T11surf, evaluated at the requested
		/// outlet temperature, minus the humidity at relative humidity RHo there.
		/// </summary>
		private double RHO11(double RHo)
		{
			double lineHumidity = (W_IN - Ws_T1surf) / (T2i - T11surf) * (T2o - 273.1525 - t2i) + W_IN;
			double vapourPressure = calculateMathExp(T2o) * RHo;
			double dryPressure = Patm - vapourPressure;
			double humidity = B * vapourPressure / dryPressure;
			return lineHumidity - humidity;
		}

		/// <summary>
		/// Zero where saturated-air enthalpy at T equals the inlet enthalpy, giving the inlet
		/// wet-bulb temperature.
		/// </summary>
		private double hs_INF(double T)
		{
			double saturationPressure = calculateMathExp(T);
			return 1.006 * (T - 273.1525) + B * saturationPressure / (Patm - saturationPressure) * (2501d + 1.86 * (T - 273.1525)) - (1.006 * t2i + W_IN * (2501d + 1.86 * t2i));
		}

		/// <summary>
		/// Converts mm to metres and drops the fraction of a tube pitch; a height equal to 15.4
		/// pitches keeps 15 × ag.
		/// </summary>
		private double CalcHeight(double val)
		{
			val /= 1000d;
			double tubes = val / ag;
			double wholeTubes = Math.Floor(tubes);
			return val - (tubes - wholeTubes) * ag;
		}

		private void MapPercentageValues(Water water, Air air)
		{
			double fumeExit = md2 * 3600d * (W_IN - W_OUT_proc);
			double usedMass = Q_TOTAL_opt_proc * 1000d / (cp1 * (coil_water_temp - data.supply_water_temperature));
			double usedMassM3h = usedMass * 3600d / ro1;
			double massFlux = usedMass / Ac1;
			double velocity = massFlux / ro1;
			double reynolds = massFlux * ak / miu1;
			double friction;
			if (reynolds > 2300d)
			{
				friction = Math.Pow(1.58 * Math.Log(reynolds) - 3.28, -2d);
			}
			else
			{
				friction = 16d / reynolds;
			}
			double pressureDrop = Kol * 4d * friction * massFlux * massFlux * ((L1 + ao) * Nt) / 2d / ro1 / ak / SelFlowCycle;
			pressureDrop += K2 * (Nt - SelFlowCycle / SelFlowCycle) * massFlux * massFlux / 2d / ro1;
			pressureDrop += K3 * SelFlowCycle * massFlux * massFlux / 2d / ro1;
			air.fume_exit = Math.Abs(fumeExit);
			water.velocity = velocity;
			water.used_mass_m3h = usedMassM3h;
			water.used_mass = usedMass;
			water.reynolds_number = reynolds;
			water.pressure_drop = pressureDrop / 1000d;
			air.humidity = RH_PROC * 100d;
		}

		/// <summary>
		/// Builds a result from the current field state. In percentage mode it runs the
		/// maximum-power and exact-target searches, which overwrite the shared fields, and picks
		/// which of their air and water states to report. It returns null when the outer length
		/// differs from a fixed input outer length.
		/// </summary>
		private WaterCoolerResults MapResults(bool backup = false)
		{
			WaterCoolerResults result = new WaterCoolerResults();
			Air air = new Air();
			Water water = new Water();
			Geometry geometry = new Geometry();
			// The inner height is rounded with +1 before truncation, and the outer height is 3 mm
			// more. The outer length adds EXTRA_LENGTH and the selected collector's pipe length.
			int innerHeight = (int)(L3 * 1000d + 1d);
			int innerLength = (int)Math.Ceiling(L1 * 1000d);
			int tubesPerRowAll = (int)(Math.Ceiling(L3 * 1000d) / 33.33);
			geometry.model = this.Handler.ModelHandler.GenerateModel(SelFlowCycle, SelRow, innerHeight, innerLength, tubesPerRowAll, TARPELIS, airRemovalConnType, collectorType, frameMaterial, data.collector_type, data.collector_connection_side, deprecatedModelFlag, modelDNValue, "WQ", data.model, data.calculation_mode);
			geometry.inner_length = innerLength;
			geometry.inner_height = innerHeight;
			geometry.rows = SelRow;
			geometry.flowcycles = SelFlowCycle;
			geometry.fin_pitch = TARPELIS;
			geometry.total_tubes = Nt;
			geometry.tubes_per_row = (int)(Nt / SelRow);
			geometry.tubes_per_row_all = tubesPerRowAll;
			geometry.outter_width = (int)this.Handler.ModelHandler.GetCurrentlySelectedCoil().width;
			geometry.connection_dn = this.Handler.ModelHandler.GetCurrentlySelectedCoil().connectionDN;
			geometry.connection_inches = this.Handler.ModelHandler.GetCurrentlySelectedCoil().connection;
			geometry.outter_height = geometry.inner_height + 3;
			geometry.outter_length = geometry.inner_length + Constants.EXTRA_LENGTH + (int)this.Handler.ModelHandler.GetCurrentlySelectedCoil().pipelength;
			geometry.UpdatePlateArea(Af);
			geometry.nr_of_water_passes = (int)(geometry.total_tubes / geometry.flowcycles);
			geometry.LoadCollectorTubes(this.Handler, data.collector_connection, data.air_removal_connection_type, data.frame_material);
			geometry.coil_weight = CalculateOuterMass(geometry);
			geometry.UpdatePlateWeigth(Af1 * 0.54);
			geometry.total_volume = geometry.outter_width / 1000d * ((geometry.outter_length + 130) / 1000d) * (geometry.outter_height / 1000d);
			air.temperature = Math.Round(coil_air_temp, 1);
			air.humidity_out_absolute = W_OUT;
			air.pressure_drop = deltaP2;
			air.pressure_drop_wet = deltaP2_WET;
			if (air.pressure_drop > air.pressure_drop_wet || GARU_ISEIGA == 0d)
			{
				air.pressure_drop_wet = air.pressure_drop;
			}
			air.velocity = v22;
			air.fume_exit = Math.Abs(GARU_ISEIGA);
			air.reynolds_number = Re21;
			air.heat_transmition_factor = h2;
			air.specific_volume_in = ni_IN;
			air.specific_volume_out = v_OUT;
			air.humidity_in_absolute_kgkg = W_IN;
			air.humidity_out_absolute_kgkg = W_OUT;
			air.humidity = RH_opt * 100d;
			water.velocity = v1;
			water.pressure_drop = deltaP1 / 1000d;
			water.used_mass_m3h = V1;
			water.used_mass = md1;
			water.temperature = Math.Round(coil_water_temp, 1);
			water.reynolds_number = Re1;
			water.usage_percent = SelectedWater;
			water.percentage_divided100 = SelectedWater / 100d;
			water.heat_transmition_factor = h1;
			water.used_mass_proc = md1;
			result.capacity = coil_capacity;
			result.capacity_sensible = q / 1000d;
			result.capacity_latent = Q_LATENT;
			if (data.desired_capacity != 0d)
			{
				result.desired_capacity = data.desired_capacity;
			}
			result.entalpy_in = h_IN;
			result.entalpy_out = h_OUT;
			result.dew_point_temperature_in = tdew_IN;
			result.wet_termometer_temperature_in = twet_IN;
			result.wet_termometer_temperature_out = twet_OUT;
			result.KVS = KVS;
			result.total_heat_transmition_factor = NTU_heat;
			result.coil_water_volume = CalculateCoilVolume(Nt, SelFlowCycle, geometry.connection_dn);
			result.bisect_IESKOMAWET = IESKOMA_WET;
			result.bisect_RH_OUT1 = RH_OUT1;
			result.bisect_RHO11 = RHO1;
			result.bisect_RIBINE = RIBINE;
			result.found = !not_found;
			if (data.display_percentage)
			{
				Water maxWater = new Water();
				Air maxAir = new Air();
				Water procWater = new Water();
				Air procAir = new Air();
				double procCapacity = coil_capacity;
				double maxCapacity = coil_capacity;
				double foundMaxCapacity = 0d;
				max_pressure = data.max_pressure_drop_water;
				max_speed = data.max_water_flow_velocity;
				if (byWaterVolume)
				{
					// With a fixed volume the water state is reseeded at the outlet temperature
					// found, before the maximum search starts.
					ResetWaterParams(true, water.temperature);
					result.max_found = FindMaxPower(ref foundMaxCapacity, ref maxAir, ref maxWater, 0d, air.fume_exit);
				}
				else
				{
					result.max_found = FindMaxPower(ref foundMaxCapacity, ref maxAir, ref maxWater, 0d, air.fume_exit);
				}
				if (result.max_found)
				{
					maxCapacity = foundMaxCapacity;
				}
				bool procFound = FindProcPower(ref procCapacity, ref procAir, ref procWater, 0d);
				// Percentage is the excess of the maximum over the exact-target capacity; 12 kW
				// against 10 kW gives +20 %.
				double percentage = (maxCapacity - procCapacity) * 100d / procCapacity;
				double difference = maxCapacity - procCapacity;
				// A maximum at least equal to the target, within 0.005, shows the target state
				// with the percentage. Otherwise it falls back to the maximum, then the target
				// search (only for a not-found layout), then the original state.
				if (result.max_found && difference > -0.005)
				{
					air = procAir;
					water = procWater;
					result.percentage_capacity = Math.Round(percentage, 2);
					if (byWaterVolume)
					{
						water.used_mass_m3h = procWater.used_mass_m3h;
						water.used_mass = procWater.used_mass;
					}
					else
					{
						water.temperature = data.requested_water_temperature;
					}
					if (byCapacity)
					{
						result.capacity = procCapacity;
					}
					else
					{
						result.capacity = procCapacity;
						air.temperature = data.requested_air_temperature;
					}
					air.display_string = string.Format("{0:F1}", air.temperature);
					water.display_string = string.Format("{0:F1}", water.temperature);
					result.display_capacity_string = string.Format("{0:F2} +{1:F0}%", result.capacity, Math.Abs(result.percentage_capacity));
				}
				else if (result.max_found)
				{
					air = maxAir;
					water = maxWater;
					result.capacity = maxCapacity;
					result.percentage_capacity = 0d;
					water.display_string = string.Format("{0:F1}", water.temperature);
					air.display_string = string.Format("{0:F1}", air.temperature);
					result.display_capacity_string = string.Format("{0:F2}", result.capacity);
				}
				else if (procFound && !result.found)
				{
					air = procAir;
					water = procWater;
					result.capacity = procCapacity;
					result.percentage_capacity = 0d;
					water.display_string = string.Format("{0:F1}", water.temperature);
					air.display_string = string.Format("{0:F1}", air.temperature);
					result.display_capacity_string = string.Format("{0:F2}", result.capacity);
				}
				else
				{
					result.capacity = maxCapacity;
					result.percentage_capacity = 0d;
					water.display_string = string.Format("{0:F1}", water.temperature);
					air.display_string = string.Format("{0:F1}", air.temperature);
					result.display_capacity_string = string.Format("{0:F2}", result.capacity);
				}
			}
			else
			{
				result.percentage_capacity = 0d;
				air.display_string = string.Format("{0:F1}", air.temperature);
				water.display_string = string.Format("{0:F1}", water.temperature);
				result.display_capacity_string = string.Format("{0:F2}", result.capacity);
			}
			result.Air = air;
			result.Water = water;
			result.Geometry = geometry;
			if (!canSave(result))
			{
				return null;
			}
			return result;
		}

		/// <summary>
		/// Mass estimate from tube length, bends, collector length with the DN factor from the
		/// table ("DN25" gives 0.755), plates and a frame term. The total is multiplied by
		/// Handler.testValue when that is positive.
		/// </summary>
		private double CalculateOuterMass(Geometry geometry)
		{
			int tubesPerRow = (int)(Math.Ceiling(L3 * 1000d) / 33.33);
			double outterLength = geometry.outter_length / 1000d;
			double outterWidth = geometry.outter_width / 1000d;
			double dn = double.Parse(geometry.connection_dn.Replace("DN", ""));
			double collectorMass = 0d;
			double totalTubes = geometry.total_tubes;
			double flowcycles = geometry.flowcycles;
			double rows = geometry.rows;
			for (int i = 0; i < diameters.GetLength(0); i++)
			{
				for (int j = 0; j < diameters.GetLength(1); j++)
				{
					if (dn > 0d && diameters[i, 0] == dn)
					{
						collectorMass = diameters[i, 3];
					}
				}
			}
			return (this.Handler.testValue > 0d ? this.Handler.testValue : 1d) * (0.138 * (L1 + ao) * totalTubes + 0.0093 * (totalTubes - flowcycles) + 2.3 * (L3 + 0.13) * collectorMass + 1.05 * Af1 * 0.54 + 13.454999999999998 * (2d * outterLength * outterWidth + outterWidth * L3 + 2d * (outterWidth * L3 - tubesPerRow * rows * Math.PI * al * al / 4d)));
		}

		private bool canSave(WaterCoolerResults result)
		{
			if (data.outter_length != 0d)
			{
				return data.outter_length == result.Geometry.outter_length;
			}
			return true;
		}

		/// <summary>
		/// Internal volume: two collectors of the table's inner diameter ("DN25" gives 28 − 2 × 1 =
		/// 26 mm), plus straight tubes, bends and connection stubs. The sum is converted to litres
		/// and raised by 2 %. A DN missing from the table contributes no collector volume.
		/// </summary>
		private double CalculateCoilVolume(double totaltubes, int flowcycles, string dnString)
		{
			double dn = double.Parse(dnString.Replace("DN", ""));
			double outerDiameter = 0d;
			double wallThickness = 0d;
			double innerDiameter;
			for (int i = 0; i < diameters.GetLength(0); i++)
			{
				for (int j = 0; j < diameters.GetLength(1); j++)
				{
					if (dn > 0d && diameters[i, 0] == dn)
					{
						outerDiameter = diameters[i, 1];
						wallThickness = diameters[i, 2];
					}
				}
			}
			innerDiameter = (outerDiameter - 2d * wallThickness) / 1000d;
			return (2d * (L3 + 0.13) * Math.PI * innerDiameter * innerDiameter / 4d + Math.PI * ak * ak / 4d * ((L1 + 2d * ao) * totaltubes + Math.PI * an * (totaltubes - flowcycles) + 2d * (ao + 0.06) * flowcycles)) * 1000d * 1.02;
		}

		public override List<BaseResult> OrderByModel(List<BaseResult> duom)
		{
			if (duom != null)
			{
				return duom.OrderBy(o => o.Geometry.model).ToList();
			}
			return new List<BaseResult>();
		}

		/// <summary>
		/// Expects the list sorted by model (see OrderByModel) so equal models sit together. From
		/// each run it keeps the entry with the lowest KVS: A(5), A(3), B(4) gives A(3), B(4).
		/// </summary>
		public override List<BaseResult> RemoveBadCoils(List<BaseResult> list)
		{
			if (list.Count == 0)
			{
				return new List<BaseResult>();
			}
			BaseResult best = list[0];
			bool first = true;
			List<BaseResult> filtered = new List<BaseResult>();
			if (list.Count > 1)
			{
				foreach (BaseResult item in list)
				{
					if (first)
					{
						best = item;
						first = false;
					}
					else if (item.Geometry.model.Equals(best.Geometry.model))
					{
						if (item.KVS < best.KVS)
						{
							best = item;
						}
					}
					else
					{
						filtered.Add(best);
						best = item;
					}
				}
				if (filtered.Count > 0)
				{
					if (!filtered[filtered.Count - 1].Geometry.model.Equals(best.Geometry.model))
					{
						filtered.Add(best);
					}
				}
				else
				{
					filtered.Add(best);
				}
				return filtered;
			}
			return list;
		}

		/// <summary>
		/// Returns the index with the fewest rows and, among those, the largest fin pitch; on equal
		/// pitch the later entry wins. An empty or null list gives −1.
		/// </summary>
		public override int GetOptimalCoil(List<BaseResult> list)
		{
			if (list == null)
			{
				return -1;
			}
			if (list.Count == 0)
			{
				return -1;
			}
			int minRows = Constants.MAX_ROWS;
			int bestIndex = 0;
			int index;
			for (int i = 0; i < list.Count; i++)
			{
				if (minRows > list[i].Geometry.rows)
				{
					minRows = list[i].Geometry.rows;
				}
			}
			index = -1;
			foreach (BaseResult item in list)
			{
				index++;
				if (item.Geometry.rows <= minRows && (list[bestIndex].Geometry.rows > minRows || item.Geometry.fin_pitch >= list[bestIndex].Geometry.fin_pitch))
				{
					bestIndex = index;
				}
			}
			return bestIndex;
		}

		public override CalculationObject GetResults()
		{
			return data;
		}

		public override List<ERRORS> GetCalculationErrors()
		{
			return error_manager.GetErrors();
		}

		/// <summary>
		/// Fixed volume: the flow must be within 0.005 m³/h of the target. Otherwise the outlet
		/// water temperature must be within the allowed deviation.
		/// </summary>
		private bool TestWater()
		{
			if (byWaterVolume)
			{
				if (Math.Abs(md1 * 3600d / ro1 - Vvandens) > 0.005)
				{
					return false;
				}
			}
			else if (Math.Abs(coil_water_temp - data.requested_water_temperature) > max_water_deviation_celcius)
			{
				return false;
			}
			return true;
		}

		private bool TestWaterMax()
		{
			if (byWaterVolume)
			{
				if (Math.Abs(md1 * 3600d / ro1 - Vvandens) > 0.005)
				{
					return false;
				}
			}
			else if (Math.Abs(coil_water_temp - data.requested_water_temperature) > max_water_deviation_celcius)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Capacity mode passes at or above the desired capacity. Temperature mode uses a band
		/// relative to the reserved target: 11.4 °C with +5 % and −5 % allows 10.83 to 11.97.
		/// </summary>
		private bool TestAir()
		{
			if (byCapacity)
			{
				if (coil_capacity < data.desired_capacity)
				{
					return false;
				}
			}
			else
			{
				if (coil_air_temp > t2o_with_reserve * (1d + Pakl))
				{
					return false;
				}
				if (coil_air_temp < t2o_with_reserve * (1d - Paklm))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Stricter than TestAir: the capacity or the outlet air temperature must match the target
		/// within 0.005.
		/// </summary>
		private bool TestAirProc()
		{
			if (byCapacity)
			{
				if (Math.Abs(coil_capacity - data.desired_capacity) > 0.005)
				{
					return false;
				}
			}
			else if (Math.Abs(coil_air_temp - t2o_with_reserve) > 0.005)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// 1 means more water flow is needed: the outlet water is too warm, the volume is under
		/// target, the capacity is short, or the air is too warm. When water and air disagree, the
		/// air direction wins once the water test passes, and the water direction wins otherwise.
		/// </summary>
		private int CheckEstimationDirection()
		{
			int waterDirection;
			if (byWaterVolume)
			{
				waterDirection = md1 * 3600d / ro1 <= Vvandens ? 1 : -1;
			}
			else
			{
				waterDirection = coil_water_temp >= data.requested_water_temperature ? 1 : -1;
			}
			int airDirection;
			if (byCapacity)
			{
				airDirection = coil_capacity <= data.desired_capacity ? 1 : -1;
			}
			else
			{
				airDirection = coil_air_temp >= t2o_with_reserve ? 1 : -1;
			}
			if (waterDirection > 0 && airDirection > 0)
			{
				return 1;
			}
			if (waterDirection < 0 && airDirection < 0)
			{
				return -1;
			}
			if (TestWater())
			{
				return airDirection;
			}
			return waterDirection;
		}

		/// <summary>
		/// Keeps raising the flow while the water test passes, so the search ends at the highest
		/// flow allowed by the water test and limits.
		/// </summary>
		private int CheckEstimationDirectionMAX()
		{
			int waterDirection;
			if (byWaterVolume)
			{
				waterDirection = md1 * 3600d / ro1 <= Vvandens ? 1 : -1;
			}
			else
			{
				waterDirection = coil_water_temp >= data.requested_water_temperature ? 1 : -1;
			}
			if (TestWater())
			{
				return 1;
			}
			return waterDirection;
		}

		private int CheckEstimationDirectionProc()
		{
			int airDirection;
			if (byCapacity)
			{
				airDirection = coil_capacity <= data.desired_capacity ? 1 : -1;
			}
			else
			{
				airDirection = coil_air_temp >= t2o_with_reserve ? 1 : -1;
			}
			return airDirection;
		}

		/// <summary>
		/// Limits are the fields max_pressure and max_speed, not the input values, so retries can
		/// loosen them.
		/// </summary>
		private bool CheckLimits()
		{
			if (deltaP1 > max_pressure)
			{
				return false;
			}
			if (v1 > max_speed)
			{
				return false;
			}
			return true;
		}

		private bool TestResult()
		{
			return TestAir() && TestWater();
		}

		/// <summary>
		/// Bisection step shared by the searches: the midpoint becomes the new bound and a new
		/// midpoint is taken.
		/// </summary>
		private static void RaiseMinimum(ref FlowRateRange range)
		{
			range.min = range.mid;
			range.mid = (range.min + range.max) / 2d;
		}

		private static void LowerMaximum(ref FlowRateRange range)
		{
			range.max = range.mid;
			range.mid = (range.min + range.max) / 2d;
		}

		private static void RaiseMinimum(ref OptimalFlowRange range)
		{
			range.min = range.mid;
			range.mid = (range.min + range.max) / 2d;
		}

		private static void LowerMaximum(ref OptimalFlowRange range)
		{
			range.max = range.mid;
			range.mid = (range.min + range.max) / 2d;
		}

		private struct FlowRateRange
		{
			public double min;
			public double mid;
			public double max;
		}

		private struct OptimalFlowRange
		{
			public double min;
			public double mid;
			public double max;
		}

		public delegate double Function(double x);

		/// <summary>
		/// Signature of the residual functions passed to Bisect.
		/// </summary>
		public delegate double Function1(double x);
	}
}
