using System;

namespace Renneren
{
   /// <summary>
   /// This abstract class implements works with BaseInternalFluid class to calculate the properties of a biphasic internal fluid.
   /// </summary>
   public abstract class BiphaseInternalFluid : BaseInternalFluid
   {
      /// <summary>
      /// This is a dead band in the same units as temperature. Within 0.5 of a saturation line, the
      /// superheated and subcooled correlations are skipped and the saturation mix is used instead,
      /// so the branches do not switch back and forth at the boundary.
      /// </summary>
      private const double SATURATION_TEMP_TOL = 0.5;      

      /// <summary>
      /// Gets the fluid's saturation pressure for a given liquid temperature (monophasic).
      /// </summary>
      /// <param name="t">The temperature.</param>
      /// <returns></returns>
      public abstract double GetLiquidSatPressure(double t);

      /// <summary>
      /// Gets the fluid's saturation pressure for a given vapor temperature (monophasic).
      /// </summary>
      /// <param name="t">The temperature.</param>
      /// <returns></returns>
      public abstract double GetVaporSatPressure(double t);

      /// <summary>
      /// Gets the fluid's saturation temperature for a given pressure (monophasic).
      /// </summary>
      /// <param name="p">The pressure.</param>
      /// <returns></returns>
      public abstract double GetLiquidSatTemperature(double p);

      /// <summary>
      /// Gets the fluid's saturation temperature for a given pressure (monophasic).
      /// </summary>
      /// <param name="p">The pressure.</param>
      /// <returns></returns>
      public abstract double GetVaporSatTemperature(double p);

      /// <summary>
      /// Gets the fluid's density for a given pressure (monophasic: saturated liquid state).
      /// </summary>
      /// <param name="p">The pressure.</param>
      /// <returns></returns>
      internal abstract double GetLiquidDensity(double p);

      /// <summary>
      /// Gets the fluid's specific heat for a given pressure (monophasic: saturated liquid state).
      /// </summary>
      /// <param name="p">The pressure.</param>
      /// <returns></returns>
      internal abstract double GetLiquidSpecificHeat(double p);
      
      /// <summary>
      /// Gets the fluid's thermal conductivity for a given pressure (monophasic: saturated liquid state).
      /// </summary>
      /// <param name="p">The pressure.</param>
      /// <returns></returns>
      internal abstract double GetLiquidThermalConductivity(double p);
      
      /// <summary>
      /// Gets the fluid's dynamic viscosity for a given pressure (monophasic: saturated liquid state).
      /// </summary>
      /// <param name="p">The pressure.</param>
      /// <returns></returns>
      internal abstract double GetLiquidDynamicViscosity(double p);
      
      /// <summary>
      /// Gets the fluid's enthalpy for a given pressure (monophasic: saturated liquid state).
      /// </summary>
      /// <param name="p">The pressure.</param>
      /// <returns></returns>
      internal abstract double GetLiquidEnthalpy(double p);

      /// <summary>
      /// Gets the fluid's surface tension for a given pressure (monophasic: saturated liquid state).
      /// </summary>
      /// <param name="p">The pressure.</param>
      /// <returns></returns>
      internal abstract double GetLiquidSurfaceTension(double p);

      /// <summary>
      /// Gets the fluid's density for a given pressure (monophasic: saturated vapor state).
      /// </summary>
      /// <param name="p">The pressure.</param>
      /// <returns></returns>
      internal abstract double GetVaporDensity(double p);

      /// <summary>
      /// Gets the fluid's specific heat for a given pressure (monophasic: saturated vapor state).
      /// </summary>
      /// <param name="p">The pressure.</param>
      /// <returns></returns>
      internal abstract double GetVaporSpecificHeat(double p);

      /// <summary>
      /// Gets the fluid's thermal conductivity for a given pressure (monophasic: saturated vapor state).
      /// </summary>
      /// <param name="p">The pressure.</param>
      /// <returns></returns>
      internal abstract double GetVaporThermalConductivity(double p);

      /// <summary>
      /// Gets the fluid's dynamic viscosity for a given pressure (monophasic: saturated vapor state).
      /// </summary>
      /// <param name="p">The pressure.</param>
      /// <returns></returns>
      internal abstract double GetVaporDynamicViscosity(double p);

      /// <summary>
      /// Gets the fluid's enthalpy for a given pressure (monophasic: saturated vapor state).
      /// </summary>
      /// <param name="p">The pressure.</param>
      /// <returns></returns>
      internal abstract double GetVaporEnthalpy(double p);

      /// <summary>
      /// Gets the fluid's surface tension for a given pressure (monophasic: saturated vapor state).
      /// </summary>
      /// <param name="p">The pressure.</param>
      /// <returns></returns>
      internal abstract double GetVaporSurfaceTension(double p);

      /// <summary>
      /// Gets the fluid's critycial pressure.
      /// </summary>
      /// <returns></returns>
      internal abstract double GetCriticalPressure();

      /// <summary>
      /// Gets the fluid's molar mass.
      /// </summary>
      /// <returns></returns>
      internal abstract double GetMolarMass();

      /// <summary>
      /// Initializes a new instance of the <see cref="BiphaseInternalFluid"/> class.
      /// </summary>
      /// <param name="category">The category.</param>
      /// <param name="type">The type.</param>
      internal BiphaseInternalFluid(InternalFluidCategory category, InternalFluidType type)
         : base(category, type)
      {

      }

      #region analytical correlations
      // superheated vapour correlation grid
      protected virtual double[,] SHVaporGrid => null;
      /// <summary>
      /// A null grid or null coefficients turns the correlation off for that property, so
      /// subclasses only override the tables they actually have.
      /// </summary>
      protected virtual double[,] SHVaporSpecificHeatCoeff => null;
      protected virtual double[,] SHVaporDensityCoeff => null;
      protected virtual double[,] SHVaporThermalConductivityCoeff => null;
      protected virtual double[,] SHVaporDynamicViscosityCoeff => null;
      // subcooled liquid correlation grid
      protected virtual double[,] SCLiquidGrid => null;
      protected virtual double[,] SCLiquidSpecificHeatCoeff => null;
      protected virtual double[,] SCLiquidDensityCoeff => null;
      protected virtual double[,] SCLiquidThermalConductivityCoeff => null;
      protected virtual double[,] SCLiquidDynamicViscosityCoeff => null;
      #endregion analytical correlations
      /// <summary>
      /// Gets the density (kg/m3).
      /// </summary>
      /// <param name="p">The pressure.</param>
      /// <param name="t">The temperature.</param>
      /// <param name="x">The vapor quality.</param>
      /// <returns></returns>
      public override double GetDensity(double p, double t = double.NaN, double x = 0.0)
      {
         // The default t is NaN. Any comparison with NaN is false, so a call without a temperature
         // always falls through to the saturation mix.
         if (HasCorrelation(SHVaporGrid, SHVaporDensityCoeff) && t >= GetVaporSatTemperature(p) + SATURATION_TEMP_TOL)
         {
            // The argument order is (t, p) here, while EvaluatePressurePolynomial takes (p, t).
            return GetSHVaporDensity(t, p);
         }
         if (HasCorrelation(SCLiquidGrid, SCLiquidDensityCoeff) && t <= GetLiquidSatTemperature(p) - SATURATION_TEMP_TOL)
         {
            return GetSCLiquidDensity(t, p);
         }
         // Density mixes specific volumes, not densities. With x = 0.5, a liquid density of 1000
         // and a vapor density of 10, the result is 1/(0.0005 + 0.05), about 19.8. The saturation
         // lookups take t, not p.
         return 1.0 / ((1.0 - x) / GetLiquidDensity(t) + x / GetVaporDensity(t));
      }

      /// <summary>
      /// Gets the specific heat.
      /// </summary>
      /// <param name="p">The pressure.</param>
      /// <param name="t">The temperature.</param>
      /// <param name="x">The vapor quality.</param>
      /// <returns></returns>
      public override double GetSpecificHeat(double p, double t = double.NaN, double x = 0.0)
      {
         if (HasCorrelation(SHVaporGrid, SHVaporSpecificHeatCoeff) && t >= GetVaporSatTemperature(p) + SATURATION_TEMP_TOL)
         {
            return GetSHVaporSpecificHeat(t, p);
         }
         if (HasCorrelation(SCLiquidGrid, SCLiquidSpecificHeatCoeff) && t <= GetLiquidSatTemperature(p) - SATURATION_TEMP_TOL)
         {
            return GetSCLiquidSpecificHeat(t, p);
         }

         // Specific heat is mixed linearly by mass quality between the saturated values at t.
         return (1.0 - x) * GetLiquidSpecificHeat(t) + x * GetVaporSpecificHeat(t);
      }

      /// <summary>
      /// Gets the thermal conductivity (W/(mK)).
      /// </summary>
      public override double GetThermalConductivity(double p, double t = double.NaN, double x = 0.0)
      {
         if (HasCorrelation(SHVaporGrid, SHVaporThermalConductivityCoeff) && t >= GetVaporSatTemperature(p) + SATURATION_TEMP_TOL)
         {
            return GetSHVaporThermalConductivity(t, p);
         }
         if (HasCorrelation(SCLiquidGrid, SCLiquidThermalConductivityCoeff) && t <= GetLiquidSatTemperature(p) - SATURATION_TEMP_TOL)
         {
            return GetSCLiquidThermalConductivity(t, p);
         }

         return (1.0 - x) * GetLiquidThermalConductivity(t) + x * GetVaporThermalConductivity(t);
      }

      /// <summary>
      /// Gets the dynamic viscosity (Pas).
      /// </summary>
      public override double GetDynamicViscosity(double p, double t = double.NaN, double x = 0.0)
      {
         if (HasCorrelation(SHVaporGrid, SHVaporDynamicViscosityCoeff) && t >= GetVaporSatTemperature(p) + SATURATION_TEMP_TOL)
         {
            return GetSHVaporDynamicViscosity(t, p);
         }
         if (HasCorrelation(SCLiquidGrid, SCLiquidDynamicViscosityCoeff) && t <= GetLiquidSatTemperature(p) - SATURATION_TEMP_TOL)
         {
            return GetSCLiquidDynamicViscosity(t, p);
         }

         return (1.0 - x) * GetLiquidDynamicViscosity(t) + x * GetVaporDynamicViscosity(t);
      }


      /// <summary>
      /// Gets the enthalpy (J/kg).
      /// </summary>
      public override double GetEnthalpy(double p, double t, double x = 0.0)
      {
         // Enthalpy has no single-phase branch; it is always the quality mix of the saturated
         // values at t, so t must be a valid saturation temperature.
         return (1 - x) * GetLiquidEnthalpy(t) + x * GetVaporEnthalpy(t);
      }

      /// <summary>
      /// Gets the surface tension.
      /// </summary>
      internal virtual double GetSurfaceTension(double p, double t, double x)
      {
         return (1.0 - x) * GetLiquidSurfaceTension(t) + x * GetVaporSurfaceTension(t);
      }
      
      /// <summary>
      /// Gets the enthalpy (J/kg) for saturation (vapor quality = 0).
      /// </summary>
      internal double GetSatEnthalpy(double p, double t)
      {
         // The pressure is passed on but is not used by GetEnthalpy.
         return GetEnthalpy(p, t, 0.0);
      }

      /// <summary>
      /// Calculates the specific heat of the superheated vapour region.
      /// </summary>
      protected virtual double GetSHVaporSpecificHeat(double t, double p)
      {
         return EvaluatePressurePolynomial(p, t, SHVaporGrid, SHVaporSpecificHeatCoeff, nameof(GetSHVaporSpecificHeat));
      }

      /// <summary>
      /// Calculates the density of the superheated vapour region.
      /// </summary>
      protected double GetSHVaporDensity(double t, double p)
      {
         return EvaluatePressurePolynomial(p, t, SHVaporGrid, SHVaporDensityCoeff, nameof(GetSHVaporDensity));
      }

      /// <summary>
      /// Calculates the thermal conductivity of the superheated vapour region.
      /// </summary>
      protected double GetSHVaporThermalConductivity(double t, double p)
      {
         return EvaluatePressurePolynomial(p, t, SHVaporGrid, SHVaporThermalConductivityCoeff, nameof(GetSHVaporThermalConductivity));
      }

      /// <summary>
      /// Calculates the dynamic viscosity of the superheated vapour region.
      /// </summary>
      protected double GetSHVaporDynamicViscosity(double t, double p)
      {
         return EvaluatePressurePolynomial(p, t, SHVaporGrid, SHVaporDynamicViscosityCoeff, nameof(GetSHVaporDynamicViscosity));
      }

      /// <summary>
      /// Calculates the specific heat of the subcooled liquid region.
      /// </summary>
      protected virtual double GetSCLiquidSpecificHeat(double t, double p)
      {
         return EvaluatePressurePolynomial(p, t, SCLiquidGrid, SCLiquidSpecificHeatCoeff, nameof(GetSCLiquidSpecificHeat));
      }
            
      /// <summary>
      /// Calculates the density of the subcooled liquid region.
      /// </summary>
      protected double GetSCLiquidDensity(double t, double p)
      {
         return EvaluatePressurePolynomial(p, t, SCLiquidGrid, SCLiquidDensityCoeff, nameof(GetSCLiquidDensity));
      }

      /// <summary>
      /// Calculates the thermal conductivity of the subcooled liquid region.
      /// </summary>
      protected double GetSCLiquidThermalConductivity(double t, double p)
      {
         return EvaluatePressurePolynomial(p, t, SCLiquidGrid, SCLiquidThermalConductivityCoeff, nameof(GetSCLiquidThermalConductivity));
      }
            
      /// <summary>
      /// Calculates the dynamic viscosity of the subcooled liquid region.
      /// </summary>
      protected double GetSCLiquidDynamicViscosity(double t, double p)
      {
         return EvaluatePressurePolynomial(p, t, SCLiquidGrid, SCLiquidDynamicViscosityCoeff, nameof(GetSCLiquidDynamicViscosity));
      }
      
      /// <summary>
      /// This gives the quality at the evaporator inlet after throttling subcooled liquid from the
      /// condenser. It is clamped to the range 0 to 1, so liquid colder than evaporator saturation
      /// returns 0, not a negative value.
      /// </summary>
      public virtual double CalculateInletQuality(double evaporationPressure, double condensationPressure, double subcoolingDeltaK)
      {
         double Tsat_cond = GetLiquidSatTemperature(condensationPressure);
         double Tsat_evap = GetVaporSatTemperature(evaporationPressure);
         // A subcooling of zero uses saturated liquid at the condenser.
         double Tl  = Tsat_cond - subcoolingDeltaK;   // actual liquid temperature

         double hl = GetLiquidEnthalpy(Tsat_evap);  // saturated liquid at evap
         double hv = GetVaporEnthalpy(Tsat_evap);  // saturated vapour at evap
         double hIn = GetLiquidEnthalpy(Tl);    // actual liquid enthalpy entering evap (separated by subcoolingDeltaK)

         // If hv equals hl, for example at critical pressure, the division gives infinity or NaN
         // before the clamp.
         return Math.Max(0, Math.Min(1, (hIn - hl) / (hv - hl)));
      }

      /// <summary>
      /// Gets state from pressure and temperature.
      /// </summary>
      /// <param name="p">The pressure.</param>
      /// <param name="t">The temperature.</param>
      /// <returns></returns>
      public override InternalFluidState GetStateFromPressTemp(double p, double t)
      {
         double tLiq = GetLiquidSatTemperature(p);
         double tVap = GetVaporSatTemperature(p);

         // Between tLiq and tVap, which includes the glide of zeotropic blends, quality is
         // interpolated linearly across the glide, and it is set to 1 above tVap.
         double liquidQuality = 0.0;

         if (t < tLiq)
         {
            liquidQuality = 0.0;
         }
         else if (t > tVap)
         {
            liquidQuality = 1.0;
         }
         else if (tVap > tLiq)
         {
            liquidQuality = (t - tLiq) / (tVap - tLiq);
         }

         double temp = t;
         double press = p;
         double density = GetDensity(press, temp, liquidQuality);
         double specHeat = GetSpecificHeat(press, temp, liquidQuality);
         double thermCond = GetThermalConductivity(press, temp, liquidQuality);
         double dynVisc = GetDynamicViscosity(press, temp, liquidQuality);
         double prNumber = GetPrandtlNumber(press, temp, liquidQuality);
         double enthalpy = GetEnthalpy(press, temp, liquidQuality);

         // Saturated liquid properties are evaluated at the bubble temperature and saturated vapor
         // properties at the dew temperature. For blends these two differ.
         double liqDensity = GetLiquidDensity(tLiq);
         double liqSpecHeat = GetLiquidSpecificHeat(tLiq);
         double liqThermCond = GetLiquidThermalConductivity(tLiq);
         double liqDynVisc = GetLiquidDynamicViscosity(tLiq);
         double liqPrNum = (liqDynVisc * liqSpecHeat) / liqThermCond;
         double liqEnthalp = GetLiquidEnthalpy(tLiq);

         double vapDensity = GetVaporDensity(tVap);
         double vapSpecHeat = GetVaporSpecificHeat(tVap);
         double vapThermCond = GetVaporThermalConductivity(tVap);
         double vapDynVisc = GetVaporDynamicViscosity(tVap);
         double vapPrNum = (vapDynVisc * vapSpecHeat) / vapThermCond;
         double vapEnthalp = GetVaporEnthalpy(tVap);
         // Latent heat here is the dew vapor enthalpy minus the bubble liquid enthalpy, so for
         // blends it includes the sensible heat over the glide.
         double latHeat = vapEnthalp - liqEnthalp;

         double surTension = GetSurfaceTension(press, temp, liquidQuality);
         double criticalPress = GetCriticalPressure();
         double molarMass = GetMolarMass();

         InternalFluidState fluid = new InternalFluidState(Type, temp, press,
            density, specHeat, thermCond, dynVisc, prNumber, enthalpy,
            tLiq, liqDensity, liqSpecHeat, liqThermCond, liqDynVisc, liqPrNum, liqEnthalp,
            tVap, vapDensity, vapSpecHeat, vapThermCond, vapDynVisc, vapPrNum, vapEnthalp,
            liquidQuality, latHeat, surTension, criticalPress, molarMass);

         return fluid;
      }

      /// <summary>
      /// Gets state from pressure and vapor quality.
      /// </summary>
      /// <param name="p">The pressure.</param>
      /// <param name="x">The vapor quality.</param>
      /// <returns></returns>
      public virtual InternalFluidState GetStateFromPressQuality(double p, double x)
      {
         double tLiq = GetLiquidSatTemperature(p);
         double tVap = GetVaporSatTemperature(p);

         // Temperature is interpolated linearly across the glide. With tLiq at 5, tVap at 10 and x
         // = 0.4, it gives 7. For a pure fluid it equals the saturation temperature.
         double temp = tLiq + x * (tVap - tLiq);
         double press = p;
         double density = GetDensity(press, temp, x);
         double specHeat = GetSpecificHeat(press, temp, x);
         double thermCond = GetThermalConductivity(press, temp, x);
         double dynVisc = GetDynamicViscosity(press, temp, x);
         double prNumber = GetPrandtlNumber(press, temp, x);
         double enthalpy = GetEnthalpy(press, temp, x);

         double liqDensity = GetLiquidDensity(tLiq);
         double liqSpecHeat = GetLiquidSpecificHeat(tLiq);
         double liqThermCond = GetLiquidThermalConductivity(tLiq);
         double liqDynVisc = GetLiquidDynamicViscosity(tLiq);
         double liqPrNum = (liqDynVisc * liqSpecHeat) / liqThermCond;
         double liqEnthalp = GetLiquidEnthalpy(tLiq);

         double vapDensity = GetVaporDensity(tVap);
         double vapSpecHeat = GetVaporSpecificHeat(tVap);
         double vapThermCond = GetVaporThermalConductivity(tVap);
         double vapDynVisc = GetVaporDynamicViscosity(tVap);
         double vapPrNum = (vapDynVisc * vapSpecHeat) / vapThermCond;
         double vapEnthalp = GetVaporEnthalpy(tVap);
         double latHeat = vapEnthalp - liqEnthalp;

         double surTension = GetSurfaceTension(press, temp, x);
         double criticalPress = GetCriticalPressure();
         double molarMass = GetMolarMass();

         InternalFluidState fluid = new InternalFluidState(Type, temp, press,
            density, specHeat, thermCond, dynVisc, prNumber, enthalpy,
            tLiq, liqDensity, liqSpecHeat, liqThermCond, liqDynVisc, liqPrNum, liqEnthalp,
            tVap, vapDensity, vapSpecHeat, vapThermCond, vapDynVisc, vapPrNum, vapEnthalp,
            x, latHeat, surTension, criticalPress, molarMass);

         return fluid;
      }

      /// <summary>
      /// Gets state from pressure, temperature and vapor quality.
      /// </summary>
      /// <param name="p">The pressure.</param>
      /// <param name="t">The temperature.</param>
      /// <param name="x">The vapor quality.</param>
      /// <returns></returns>
      public InternalFluidState GetStateFromPressTempQual(double p, double t, double x)
      {
         // The given t and x are used as they are, with no check that they agree with each other
         // or with p.
         double temp = t;
         double press = p;

         double density = GetDensity(press, temp, x);
         double specHeat = GetSpecificHeat(press, temp, x);
         double thermCond = GetThermalConductivity(press, temp, x);
         double dynVisc = GetDynamicViscosity(press, temp, x);
         double prNumber = GetPrandtlNumber(press, temp, x);
         double enthalpy = GetEnthalpy(press, temp, x);

         double tLiq = GetLiquidSatTemperature(p);
         double liqDensity = GetLiquidDensity(tLiq);
         double liqSpecHeat = GetLiquidSpecificHeat(tLiq);
         double liqThermCond = GetLiquidThermalConductivity(tLiq);
         double liqDynVisc = GetLiquidDynamicViscosity(tLiq);
         double liqPrNum = (liqDynVisc * liqSpecHeat) / liqThermCond;
         double liqEnthalp = GetLiquidEnthalpy(tLiq);

         double tVap = GetVaporSatTemperature(p);
         double vapDensity = GetVaporDensity(tVap);
         double vapSpecHeat = GetVaporSpecificHeat(tVap);
         double vapThermCond = GetVaporThermalConductivity(tVap);
         double vapDynVisc = GetVaporDynamicViscosity(tVap);
         double vapPrNum = (vapDynVisc * vapSpecHeat) / vapThermCond;
         double vapEnthalp = GetVaporEnthalpy(tVap);
         double latHeat = vapEnthalp - liqEnthalp;

         double surTension = GetSurfaceTension(press, temp, x);
         double criticalPress = GetCriticalPressure();
         double molarMass = GetMolarMass();

         InternalFluidState fluid = new InternalFluidState(Type, temp, press,
            density, specHeat, thermCond, dynVisc, prNumber, enthalpy,
            tLiq, liqDensity, liqSpecHeat, liqThermCond, liqDynVisc, liqPrNum, liqEnthalp,
            tVap, vapDensity, vapSpecHeat, vapThermCond, vapDynVisc, vapPrNum, vapEnthalp,
            x, latHeat, surTension, criticalPress, molarMass);

         return fluid;
      }

      private static bool HasCorrelation(double[,] grid, double[,] coefficients)
      {
         // Both tables must be present; one alone disables the correlation instead of failing.
         return grid != null && coefficients != null;
      }

      private static double EvaluatePressurePolynomial(double p, double t, double[,] grid, double[,] coefficients, string propertyName)
      {
         // The table shape is checked on every call, so a malformed override fails here with the
         // property name in the message.
         ValidateCorrelationData(grid, coefficients, propertyName);

         if (double.IsNaN(p) || double.IsInfinity(p) || double.IsNaN(t) || double.IsInfinity(t))
         {
            throw new ArgumentOutOfRangeException(propertyName, "Pressure and temperature must be finite.");
         }
         // Pressures of zero or below are rejected even though a first grid row could start lower.
         if (p <= 0.0)
         {
            throw new ArgumentOutOfRangeException(nameof(p), p, "Pressure must be greater than zero.");
         }

         int rowCount = grid.GetLength(0);
         // Pressures above the last row are rejected rather than extrapolated; only the low end is
         // extrapolated.
         if (p > grid[rowCount - 1, 0])
         {
            throw new ArgumentOutOfRangeException(nameof(p), p, $"{propertyName} is above the available pressure range.");
         }
         if (p < grid[0, 0])
         {
            if (rowCount < 2)
            {
               throw new InvalidOperationException($"{propertyName}: at least two pressure rows are required for low-pressure extrapolation.");
            }

            // The fraction is negative, so the first two rows extrapolate linearly. With rows at
            // 100 and 200 and p = 50, the fraction is -0.5.
            double fraction = (p - grid[0, 0]) / (grid[1, 0] - grid[0, 0]);
            double lower = EvaluatePolynomial(coefficients, 0, t);
            double upper = EvaluatePolynomial(coefficients, 1, t);
            return LinearInterpolate(lower, upper, fraction);
         }

         int upperRow = 0;
         // This is a linear search for the first row at or above p. Since p lies between the first
         // and last rows here, upperRow always ends up within range.
         while (upperRow < rowCount && grid[upperRow, 0] < p)
         {
            upperRow++;
         }

         // An exact match, within a relative tolerance, uses that row alone. This also covers p
         // equal to the first row, where lowerRow would otherwise be -1.
         if (upperRow < rowCount && NearlyEqual(p, grid[upperRow, 0]))
         {
            return EvaluatePolynomial(coefficients, upperRow, t);
         }

         int lowerRow = upperRow - 1;
         // Rows at 100 and 200 with p = 150 give a fraction of 0.5, the average of the two
         // polynomials at t.
         double interpolationFraction = (p - grid[lowerRow, 0]) / (grid[upperRow, 0] - grid[lowerRow, 0]);
         double lowerValue = EvaluatePolynomial(coefficients, lowerRow, t);
         double upperValue = EvaluatePolynomial(coefficients, upperRow, t);
         return LinearInterpolate(lowerValue, upperValue, interpolationFraction);
      }

      private static void ValidateCorrelationData(double[,] grid, double[,] coefficients, string propertyName)
      {
         // Only column 0 of the grid, the pressure, is read. Each coefficient row holds c0 to c4
         // of a fourth-degree polynomial in t.
         if (grid == null || coefficients == null ||
             grid.GetLength(0) == 0 || grid.GetLength(1) != 2 ||
             coefficients.GetLength(0) != grid.GetLength(0) || coefficients.GetLength(1) != 5)
         {
            throw new InvalidOperationException($"{propertyName}: grid must be N x 2 and coefficients must be N x 5.");
         }

         for (int row = 1; row < grid.GetLength(0); row++)
         {
            // Pressures must rise strictly, because the search and the interpolation divide by the
            // differences between rows.
            if (grid[row, 0] <= grid[row - 1, 0])
            {
               throw new InvalidOperationException($"{propertyName}: pressures must be increasing.");
            }
         }
      }

      private static double EvaluatePolynomial(double[,] coefficients, int row, double t)
      {
         // This is Horner's form of c0 + c1·t + c2·t² + c3·t³ + c4·t⁴.
         return (((coefficients[row, 4] * t + coefficients[row, 3]) * t + coefficients[row, 2]) * t +
                 coefficients[row, 1]) * t + coefficients[row, 0];
      }

      private static double LinearInterpolate(double lower, double upper, double fraction)
      {
         return lower + fraction * (upper - lower);
      }

      private static bool NearlyEqual(double first, double second)
      {
         // The tolerance is relative for large values and absolute (1e-10) for values below 1. For
         // pressures near 1e5 it allows about 1e-5.
         double scale = Math.Max(1.0, Math.Max(Math.Abs(first), Math.Abs(second)));
         return Math.Abs(first - second) <= 1.0e-10 * scale;
      }
   }

}
