/*
 * Holds the result and state records shared by the coil calculation: external-side result values,
 * external and internal fluid property snapshots, fin temperature summaries, and the pipe-like
 * items whose inner diameter and section feed the pressure-drop solver. Fluid states cannot change
 * once built. ExternalFluidState either reads each property from a BaseExternalFluid at given
 * conditions, or mixes two states by a dry-air mass balance and then re-reads the properties at
 * the mixed point. Copy constructors and CopyFrom duplicate snapshots, while Average and the
 * area-weighted FinTempState constructor blend two states field by field.
 */
using System;

namespace Renneren
{
	#region ====================== EXTERNAL RESULT CLASSES ======================
	/// <summary>
	/// Mutable holder of external-side results. Every property has a public setter, and CopyFrom
	/// and Clear update it in place, which lets one instance be refilled.
	/// </summary>
	public sealed class ExternalParameters
	{
		public double JFactor { get; set; }
		public bool IsJFactorValid { get; set; }
		public double FrictionFactor { get; set; }
		public double FinParameter { get; set; }
		public double FinEfficiency { get; set; }
		public double FinSurfaceEfficiency { get; set; }
		public double HeatTransfCoeff { get; set; }
		public double Capacity { get; set; }
		public double Effectiveness { get; set; }
		public double NTU { get; set; }
		public double Ci { get; set; }
		public double Co { get; set; }
		public double CMin { get; set; }
		public double CMax { get; set; }

		public double PressureDrop { get; set; }

		/// <summary>
		/// May be null; CopyFrom and Clear both handle that case.
		/// </summary>
		public FinTempState FinTemperature { get; set; }

		public ExternalParameters() { }

		/// <summary>
		/// Copies every value from other, and a null other leaves this instance unchanged.
		/// FinTemperature gets a fresh FinTempState so the two objects never share one; a null
		/// source sets it to null.
		/// </summary>
		public void CopyFrom(ExternalParameters other)
		{
			if (other == null)
				return;

			this.JFactor = other.JFactor;
			this.IsJFactorValid = other.IsJFactorValid;
			this.FrictionFactor = other.FrictionFactor;
			this.FinParameter = other.FinParameter;
			this.FinEfficiency = other.FinEfficiency;
			this.FinSurfaceEfficiency = other.FinSurfaceEfficiency;
			this.HeatTransfCoeff = other.HeatTransfCoeff;
			this.Capacity = other.Capacity;
			this.Effectiveness = other.Effectiveness;
			this.NTU = other.NTU;
			this.Ci = other.Ci;
			this.Co = other.Co;
			this.CMin = other.CMin;
			this.CMax = other.CMax;
			this.PressureDrop = other.PressureDrop;
			this.FinTemperature = other.FinTemperature != null ? new FinTempState(other.FinTemperature) : null;
		}

		/// <summary>
		/// Sets every number to zero, the validity flag to false and FinTemperature to null. These
		/// match the values of a newly constructed instance.
		/// </summary>
		public void Clear()
		{
			this.JFactor = 0.0;
			this.IsJFactorValid = false;
			this.FrictionFactor = 0.0;
			this.FinParameter = 0.0;
			this.FinEfficiency = 0.0;
			this.FinSurfaceEfficiency = 0.0;
			this.HeatTransfCoeff = 0.0;
			this.Capacity = 0.0;
			this.Effectiveness = 0.0;
			this.NTU = 0.0;
			this.Ci = 0.0;
			this.Co = 0.0;
			this.CMin = 0.0;
			this.CMax = 0.0;
			this.PressureDrop = 0.0;
			this.FinTemperature = null;
		}
	}



	/// <summary>
	/// Snapshot of an external fluid at one state. All values are fixed at construction; only
	/// HumidityRatioGrams is derived on read, e.g. 0.008 kg/kg reads as 8 g/kg.
	/// </summary>
	public sealed class ExternalFluidState
	{
		/// <summary>
		/// [°C] Temperature.
		/// </summary>
		public double Temperature { get; }
		/// <summary>
		/// [kg/kg] Humidity ratio.
		/// </summary>
		public double HumidityRatio { get; }
		/// <summary>
		/// [g/kg] Humidity ratio.
		/// </summary>
		public double HumidityRatioGrams => HumidityRatio * 1000;
		/// <summary>
		/// [Pa] Pressure.
		/// </summary>
		public double Pressure { get; }
		/// <summary>
		/// [kg/m³] Density.
		/// </summary>
		public double Density { get; }
		/// <summary>
		/// [Pa·s] Dynamic viscosity.
		/// </summary>
		public double DynamicViscosity { get; }
		/// <summary>
		/// [W/(m·K)] Thermal conductivity.
		/// </summary>
		public double Conductivity { get; }
		/// <summary>
		/// [J/(kg·K)] Specific heat.
		/// </summary>
		public double SpecificHeat { get; }
		/// <summary>
		/// [kg/kg] Saturation humidity ratio.
		/// </summary>
		public double SatHumidityRatio { get; }
		/// <summary>
		/// [-] Relative Humidity.
		/// </summary>
		public double RelativeHumidity { get; }
		/// <summary>
		/// [J/kg] Specific enthalpy.
		/// </summary>
		public double Enthalpy { get; }
		/// <summary>
		/// [°C] Dew point temperature.
		/// </summary>
		public double DewTemperature { get; }
		/// <summary>
		/// [-] Prandtl number (Pr = μ·cp/k).
		/// </summary>
		public double PrandtlNumber { get; }

		// -------- Low-level ctor: single fluid, no mix --------
		internal ExternalFluidState(
			BaseExternalFluid fluid,
			double temp,
			double humRatio,
			double press)
		{
			// Reads each bulk property from the fluid at the given temperature, humidity ratio and
			// pressure. It then derives Prandtl from the stored viscosity, specific heat and
			// conductivity, so a zero conductivity makes it infinite or NaN.
			Temperature = temp;
			Pressure = press;
			Density = fluid.GetDensity(temp, humRatio, press);
			DynamicViscosity = fluid.GetDynamicViscosity(temp, humRatio, press);
			Conductivity = fluid.GetThermalConductivity(temp, humRatio, press);
			SpecificHeat = fluid.GetSpecificHeat(temp, humRatio, press);
			Enthalpy = fluid.GetEnthalpy(temp, humRatio, press);
			PrandtlNumber = DynamicViscosity * SpecificHeat / Conductivity;

			// Psychrometric-only
			if (fluid.SupportsPsychrometrics)
			{
				HumidityRatio = humRatio;
				RelativeHumidity = fluid.GetRelativeHumidity(temp, humRatio, press);
				DewTemperature = fluid.GetDewPointTemperature(temp, humRatio, press);
				SatHumidityRatio = fluid.GetSaturationHumidity(temp, press);
			}
			else
			{
				// Without psychrometrics, the humidity input is still passed to the property calls
				// above but is stored as zero, and the dew point is set equal to the temperature.
				HumidityRatio = 0;
				RelativeHumidity = 0;
				DewTemperature = Temperature;
				SatHumidityRatio = 0;
			}
		}
		// -------- Copy constructor --------
		internal ExternalFluidState(ExternalFluidState other)
		{
			// Field-by-field copy; a null source throws before any field is set.
			if (other == null)
				throw new ArgumentNullException(nameof(other));

			Temperature = other.Temperature;
			HumidityRatio = other.HumidityRatio;
			Pressure = other.Pressure;
			Density = other.Density;
			DynamicViscosity = other.DynamicViscosity;
			Conductivity = other.Conductivity;
			SpecificHeat = other.SpecificHeat;
			SatHumidityRatio = other.SatHumidityRatio;
			RelativeHumidity = other.RelativeHumidity;
			Enthalpy = other.Enthalpy;
			DewTemperature = other.DewTemperature;
			PrandtlNumber = other.PrandtlNumber;
		}

		// -------- Mixing constructor: A + B, same fluid type --------
		internal ExternalFluidState(
			BaseExternalFluid fluid,
			ExternalFluidState a,
			double mDotA,
			ExternalFluidState b,
			double mDotB,
			bool massFlowIsDryAir = false)
		{
			// Mixes two states of the same fluid. It rejects null inputs before any property call.
			if (fluid == null)
				throw new ArgumentNullException(nameof(fluid));
			if (a == null)
				throw new ArgumentNullException(nameof(a));
			if (b == null)
				throw new ArgumentNullException(nameof(b));
			// Both flows must be strictly positive, which also keeps the dry-air total above zero
			// for the divisions below.
			if (mDotA <= 0 || mDotB <= 0)
				throw new ArgumentOutOfRangeException("Le portate devono essere > 0.");

			// --- Portate di *aria secca* per gestire correttamente l'umidità.
			// Se non hai una fonte esplicita, puoi assumerle già come "secche"
			// e impostare massFlowIsDryAir = true in ingresso.
			double mDotDryA;
			double mDotDryB;

			if (massFlowIsDryAir)
			{
				mDotDryA = mDotA;
				mDotDryB = mDotB;
			}
			else
			{
				// Total flows include water vapour, so dry air is m/(1 + W). For example, 1.01
				// kg/s at W = 0.01 gives 1.0 kg/s.
				mDotDryA = mDotA / (1.0 + a.HumidityRatio);
				mDotDryB = mDotB / (1.0 + b.HumidityRatio);
			}

			double mDotDryTotal = mDotDryA + mDotDryB;

			// --- Bilanci di mescola (ipotesi standard):
			// 1) Umidità: W_mix = (mA*WA + mB*WB) / (mA+mB)  (qui espresso con aria secca)
			// 2) Entalpia: h_mix = (mA*hA + mB*hB) / (mA+mB)
			// 3) Pressione: p_mix = (mA*pA + mB*pB) / (mA+mB) (senza perdite di carico interne)
			double HumidityRatioMix =
				(a.HumidityRatio * mDotDryA + b.HumidityRatio * mDotDryB) / mDotDryTotal;

			double EnthalpyMix =
				(a.Enthalpy * mDotDryA + b.Enthalpy * mDotDryB) / mDotDryTotal;

			// Weighted by dry air like humidity and enthalpy. A at 101000 Pa with 1 kg/s and B at
			// 102000 Pa with 3 kg/s give 101750 Pa.
			double PressureMix =
				(a.Pressure * mDotDryA + b.Pressure * mDotDryB) / mDotDryTotal;

			// Temperatura della miscela: la ricaviamo dall’entalpia e dall’umidità
			double TempMix =
				fluid.GetTemperatureFromEnthalpyAndHumRatio(
					EnthalpyMix,
					HumidityRatioMix);

			// --- Assegnazione campi
			Temperature = TempMix;
			// Keeps the mixed humidity ratio even when the fluid has no psychrometrics, unlike the
			// single-fluid constructor, which stores zero.
			HumidityRatio = HumidityRatioMix;
			Pressure = PressureMix;

			// Proprietà dipendenti da T, p, W
			Density = fluid.GetDensity(TempMix, HumidityRatioMix, PressureMix);
			DynamicViscosity = fluid.GetDynamicViscosity(TempMix, HumidityRatioMix, PressureMix);
			Conductivity = fluid.GetThermalConductivity(TempMix, HumidityRatioMix, PressureMix);
			SpecificHeat = fluid.GetSpecificHeat(TempMix, HumidityRatioMix, PressureMix);
			// Enthalpy is read back from the fluid at the mixed temperature rather than kept as
			// the balance value, so it follows whatever the fluid's enthalpy function returns.
			Enthalpy = fluid.GetEnthalpy(TempMix, HumidityRatioMix, PressureMix);

			// Psicrometria solo se il fluido la supporta
			if (fluid.SupportsPsychrometrics)
			{
				RelativeHumidity =
					fluid.GetRelativeHumidity(TempMix, HumidityRatioMix, PressureMix);
				DewTemperature =
					fluid.GetDewPointTemperature(TempMix, HumidityRatioMix, PressureMix);
				SatHumidityRatio =
					fluid.GetSaturationHumidity(TempMix, PressureMix);
			}
			else
			{
				RelativeHumidity = 0.0;
				DewTemperature = TempMix;
				SatHumidityRatio = 0.0;
			}

			// Computed last because it needs the viscosity, specific heat and conductivity set
			// above.
			PrandtlNumber = DynamicViscosity * SpecificHeat / Conductivity;
		}
	}


	/// <summary>
	/// Property snapshot of the internal fluid that cannot change once built. It holds mixture-wide
	/// values, separate liquid and vapour values, the quality and further constants.
	/// </summary>
	public sealed class InternalFluidState
	{
		public InternalFluidType FluidType { get; }

		// Global 
		public double Temperature { get; }
		public double Pressure { get; }
		public double Density { get; }
		public double SpecificHeat { get; }
		public double ThermalConductivity { get; }
		public double DynamicViscosity { get; }
		public double PrandtlNumber { get; }
		public double Enthalpy { get; }

		// Liquid state
		public double LiquidTemperature { get; }
		public double LiquidDensity { get; }
		public double LiquidSpecificHeat { get; }
		public double LiquidThermalConductivity { get; }
		public double LiquidDynamicViscosity { get; }
		public double LiquidPrandtlNumber { get; }
		public double LiquidEnthalpy { get; }

		// Vapor state
		public double VaporTemperature { get; }
		public double VaporDensity { get; }
		public double VaporSpecificHeat { get; }
		public double VaporThermalConductivity { get; }
		public double VaporDynamicViscosity { get; }
		public double VaporPrandtlNumber { get; }
		public double VaporEnthalpy { get; }
		public double Quality { get; }
		/// <summary>
		/// Quality-weighted density. Quality 0.25 with vapour 30 and liquid 1100 gives 0.25·30 +
		/// 0.75·1100 = 832.5.
		/// </summary>
		public double MixedDensity => Quality * VaporDensity + (1.0 - Quality) * LiquidDensity;

		// Other
		public double VaporLatentHeat { get; }
		public double SurfaceTension { get; }
		public double CriticalPressure { get; }
		public double MolarMass { get; }

		// ---------- Copy ctor (JUST LIKE ExternalFluidState) ----------
		internal InternalFluidState(InternalFluidState other)
		{
			// Copies every field, FluidType included; a null source throws.
			if (other == null)
				throw new ArgumentNullException(nameof(other));

			FluidType = other.FluidType;

			// Global values
			Temperature = other.Temperature;
			Pressure = other.Pressure;
			Density = other.Density;
			SpecificHeat = other.SpecificHeat;
			ThermalConductivity = other.ThermalConductivity;
			DynamicViscosity = other.DynamicViscosity;
			PrandtlNumber = other.PrandtlNumber;
			Enthalpy = other.Enthalpy;

			// Liquid state
			LiquidTemperature = other.LiquidTemperature;
			LiquidDensity = other.LiquidDensity;
			LiquidSpecificHeat = other.LiquidSpecificHeat;
			LiquidThermalConductivity = other.LiquidThermalConductivity;
			LiquidDynamicViscosity = other.LiquidDynamicViscosity;
			LiquidPrandtlNumber = other.LiquidPrandtlNumber;
			LiquidEnthalpy = other.LiquidEnthalpy;

			// Vapor state
			VaporTemperature = other.VaporTemperature;
			VaporDensity = other.VaporDensity;
			VaporSpecificHeat = other.VaporSpecificHeat;
			VaporThermalConductivity = other.VaporThermalConductivity;
			VaporDynamicViscosity = other.VaporDynamicViscosity;
			VaporPrandtlNumber = other.VaporPrandtlNumber;
			VaporEnthalpy = other.VaporEnthalpy;

			Quality = other.Quality;
			VaporLatentHeat = other.VaporLatentHeat;
			SurfaceTension = other.SurfaceTension;
			CriticalPressure = other.CriticalPressure;
			MolarMass = other.MolarMass;
		}

		// Constructor
		public InternalFluidState(
			InternalFluidType fluidType,

			// Global
			double temperature,
			double pressure,
			double density,
			double specificHeat,
			double thermalConductivity,
			double dynamicViscosity,
			double prandtlNumber,
			double enthalpy,

			// Liquid
			double liquidTemperature,
			double liquidDensity,
			double liquidSpecificHeat,
			double liquidThermalConductivity,
			double liquidDynamicViscosity,
			double liquidPrandtlNumber,
			double liquidEnthalpy,

			// Vapor
			double vaporTemperature,
			double vaporDensity,
			double vaporSpecificHeat,
			double vaporThermalConductivity,
			double vaporDynamicViscosity,
			double vaporPrandtlNumber,
			double vaporEnthalpy,

			// Additional
			double quality,
			double vaporLatentHeat,
			double surfaceTension,
			double criticalPressure,
			double molarMass)
		{
			// Stores each argument as given, with no checks. Prandtl and the mixture-wide values
			// are not derived from the phase values.
			FluidType = fluidType;

			// Global
			Temperature = temperature;
			Pressure = pressure;
			Density = density;
			SpecificHeat = specificHeat;
			ThermalConductivity = thermalConductivity;
			DynamicViscosity = dynamicViscosity;
			PrandtlNumber = prandtlNumber;
			Enthalpy = enthalpy;

			// Liquid
			LiquidTemperature = liquidTemperature;
			LiquidDensity = liquidDensity;
			LiquidSpecificHeat = liquidSpecificHeat;
			LiquidThermalConductivity = liquidThermalConductivity;
			LiquidDynamicViscosity = liquidDynamicViscosity;
			LiquidPrandtlNumber = liquidPrandtlNumber;
			LiquidEnthalpy = liquidEnthalpy;

			// Vapor
			VaporTemperature = vaporTemperature;
			VaporDensity = vaporDensity;
			VaporSpecificHeat = vaporSpecificHeat;
			VaporThermalConductivity = vaporThermalConductivity;
			VaporDynamicViscosity = vaporDynamicViscosity;
			VaporPrandtlNumber = vaporPrandtlNumber;
			VaporEnthalpy = vaporEnthalpy;

			// Additional
			Quality = quality;
			VaporLatentHeat = vaporLatentHeat;
			SurfaceTension = surfaceTension;
			CriticalPressure = criticalPressure;
			MolarMass = molarMass;
		}

		/// <summary>
		/// Arithmetic mean of every numeric field, with FluidType taken from a alone. Quality 0.2
		/// and 0.6 average to 0.4. MixedDensity of the result is then computed from the averaged
		/// quality and densities, not averaged itself.
		/// </summary>
		public static InternalFluidState Average(InternalFluidState a, InternalFluidState b)
		{
			double Avg(double x, double y) => 0.5 * (x + y);

			if (a == null) throw new ArgumentNullException(nameof(a));
			if (b == null) throw new ArgumentNullException(nameof(b));

			return new InternalFluidState(
				a.FluidType,

				// Global
				Avg(a.Temperature, b.Temperature),
				Avg(a.Pressure, b.Pressure),
				Avg(a.Density, b.Density),
				Avg(a.SpecificHeat, b.SpecificHeat),
				Avg(a.ThermalConductivity, b.ThermalConductivity),
				Avg(a.DynamicViscosity, b.DynamicViscosity),
				Avg(a.PrandtlNumber, b.PrandtlNumber),
				Avg(a.Enthalpy, b.Enthalpy),

				// Liquid
				Avg(a.LiquidTemperature, b.LiquidTemperature),
				Avg(a.LiquidDensity, b.LiquidDensity),
				Avg(a.LiquidSpecificHeat, b.LiquidSpecificHeat),
				Avg(a.LiquidThermalConductivity, b.LiquidThermalConductivity),
				Avg(a.LiquidDynamicViscosity, b.LiquidDynamicViscosity),
				Avg(a.LiquidPrandtlNumber, b.LiquidPrandtlNumber),
				Avg(a.LiquidEnthalpy, b.LiquidEnthalpy),

				// Vapor
				Avg(a.VaporTemperature, b.VaporTemperature),
				Avg(a.VaporDensity, b.VaporDensity),
				Avg(a.VaporSpecificHeat, b.VaporSpecificHeat),
				Avg(a.VaporThermalConductivity, b.VaporThermalConductivity),
				Avg(a.VaporDynamicViscosity, b.VaporDynamicViscosity),
				Avg(a.VaporPrandtlNumber, b.VaporPrandtlNumber),
				Avg(a.VaporEnthalpy, b.VaporEnthalpy),

				// Additional
				Avg(a.Quality, b.Quality),
				Avg(a.VaporLatentHeat, b.VaporLatentHeat),
				Avg(a.SurfaceTension, b.SurfaceTension),
				Avg(a.CriticalPressure, b.CriticalPressure),
				Avg(a.MolarMass, b.MolarMass)
			);
		}
	}

	/// <summary>
	/// Fin base, tip and average temperatures plus a wet-zone ratio, fixed at construction.
	/// </summary>
	public sealed class FinTempState
	{
		public double TempBase { get; }
		public double TempTip { get; }
		public double TempAverage { get; }
		public double WetZoneRatio { get; }

		public FinTempState(double tempBase, double tempTip, double tempAverage, double wetZoneRatio)
		{
			TempBase = tempBase;
			TempTip = tempTip;
			TempAverage = tempAverage;
			WetZoneRatio = wetZoneRatio;
		}

		public FinTempState(FinTempState other)
		{
			if (other == null)
				throw new ArgumentNullException(nameof(other), "Cannot copy a null FinTempState instance.");

			TempBase = other.TempBase;
			TempTip = other.TempTip;
			TempAverage = other.TempAverage;
			WetZoneRatio = other.WetZoneRatio;
		}

		/// <summary>
		/// Blends two fin states, weighting each by fin area, so the area sum must not be zero.
		/// Bases of 10 and 20 with areas 1 and 3 give (10 + 60)/4 = 17.5; equal areas give the
		/// plain mean.
		/// </summary>
		public FinTempState(
			FinTempState first, double areaFinsFirst,
			FinTempState second, double areaFinsSecond)
		{
			if (first == null || second == null)
				throw new ArgumentNullException("Cannot copy a null FinTempState instance.");

			TempBase = (first.TempBase * areaFinsFirst + second.TempBase * areaFinsSecond) / (areaFinsFirst + areaFinsSecond);
			TempTip = (first.TempTip * areaFinsFirst + second.TempTip * areaFinsSecond) / (areaFinsFirst + areaFinsSecond);
			TempAverage = (first.TempAverage * areaFinsFirst + second.TempAverage * areaFinsSecond) / (areaFinsFirst + areaFinsSecond);
			WetZoneRatio = (first.WetZoneRatio * areaFinsFirst + second.WetZoneRatio * areaFinsSecond) / (areaFinsFirst + areaFinsSecond);
		}
	}
	#endregion

	#region ====================== GEOMETRICAL CLASSES & STRUCTS ======================

	/// <summary>
	/// Fin thickness, pitch, conductivity and shape, stored as given.
	/// </summary>
	public sealed class Fin
	{
		public double Thickness { get; }
		public double Pitch { get; }
		public double Conductivity { get; }
		public FinsShape FinsShape { get; }

		public Fin(double thickness, double pitch, double conductivity, FinsShape finsShape)
		{
			Thickness = thickness;
			Pitch = pitch;
			Conductivity = conductivity;
			FinsShape = finsShape;
		}
	}

	/// <summary>
	/// Base for pipe-like parts. It stores outer diameter, wall thickness, length and rugosity, and
	/// derives the inner section from ID, which subclasses may override.
	/// </summary>
	public abstract class PressuredItem
	{
		public double OD { get; }
		public double Thickness { get; }
		public double Length { get; }
		public double Rugosity { get; }

		/// <summary>
		/// The default inner diameter is OD minus both walls: OD 0.01 and thickness 0.0005 give
		/// 0.009.
		/// </summary>
		public virtual double ID => OD - 2.0 * Thickness;
		/// <summary>
		/// Uses the virtual ID, so subclass overrides change the section too. For the example above
		/// this gives π·(0.009/2)² ≈ 6.36e−5.
		/// </summary>
		public double InternalSection => Math.PI * MathUtils.Pow2(ID / 2.0);

		protected PressuredItem(double od, double thickness, double length, double rugosity)
		{
			OD = od;
			Thickness = thickness;
			Length = length;
			Rugosity = rugosity;
		}
	}

	public sealed class Bend : PressuredItem
	{
		public Bend(
			double outerDiam,
			double thickness,
			double length,
			double rugosity
		) : base(outerDiam, thickness, length, rugosity)
		{ }

		/// <summary>
		/// Subtracts three thicknesses, not two: OD 0.01 and thickness 0.0005 give 0.0085.
		/// </summary>
		public override double ID => OD - 3.0 * Thickness;

	}

	public sealed class Leg : PressuredItem
	{
		public Leg(
			double outerDiam,
			double thickness,
			double length,
			double rugosity
		) : base(outerDiam, thickness, length, rugosity)
		{ }

		/// <summary>
		/// Same three-thickness rule as Bend, so Leg and Bend sections come out equal for equal OD
		/// and thickness.
		/// </summary>
		public override double ID => OD - 3.0 * Thickness;
	}

	/// <summary>
	/// Adds wall conductivity to the common fields and keeps the default two-wall ID. Its
	/// constructor takes conductivity before length and rugosity, unlike the other items.
	/// </summary>
	public sealed class Pipe : PressuredItem
	{
		public double Conductivity { get; }

		public Pipe(
			double outerDiam,
			double thickness,
			double conductivity,
			double length,
			double rugosity
		) : base(outerDiam, thickness, length, rugosity)
		{
			Conductivity = conductivity;
		}
	}

	/// <summary>
	/// Two sets of four empirical coefficients, one marked dry and one wet, stored in constructor
	/// order: dry a to d, then wet a to d.
	/// </summary>
	public sealed class FinsEmpiricalCoeff
	{
		public double ADry { get; }
		public double BDry { get; }
		public double CDry { get; }
		public double DDry { get; }
		public double AWet { get; }
		public double BWet { get; }
		public double CWet { get; }
		public double DWet { get; }

		public FinsEmpiricalCoeff(
			double aDry, double bDry, double cDry, double dDry,
			double aWet, double bWet, double cWet, double dWet)
		{
			ADry = aDry; BDry = bDry; CDry = cDry; DDry = dDry;
			AWet = aWet; BWet = bWet; CWet = cWet; DWet = dWet;
		}
	}

	#endregion

}
