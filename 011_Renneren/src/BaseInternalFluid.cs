namespace Renneren
{
   /// <summary>
   /// Represents the base class for internal working fluid property models.
   /// </summary>
   /// <remarks>
   /// Use this class as a common starting point when you need to represent working fluids such as water, oils, or refrigerants,
   /// or create state objects from known thermodynamic pairs such as temperature and pressure, or enthalpy and quality.
   /// </remarks>
   public abstract class BaseInternalFluid
   {
      /// <summary>
      /// Gets the lowest temperature supported by the fluid model.
      /// </summary>
      public abstract double MinTemperature { get; }

      /// <summary>
      /// This is the maximum temperature available for interpolation.
      /// </summary>
      public abstract double MaxTemperature { get; }

      /// <summary>
      /// Gets the internal fluid density for the supplied pressure and optional temperature/quality state input.
      /// </summary>
      public abstract double GetDensity(double p, double t, double x);
      /// <summary>
      /// Gets the internal fluid specific heat for the supplied pressure and optional temperature/quality state input.
      /// </summary>
      public abstract double GetSpecificHeat(double p, double t, double x);
      /// <summary>
      /// Gets the internal fluid thermal conductivity for the supplied pressure and optional temperature/quality state input.
      /// </summary>
      public abstract double GetThermalConductivity(double p, double t, double x);
      /// <summary>
      /// Gets the internal fluid dynamic viscosity for the supplied pressure and optional temperature/quality state input.
      /// </summary>
      public abstract double GetDynamicViscosity(double p, double t, double x);
      /// <summary>
      /// Gets the internal fluid enthalpy for the supplied pressure and optional temperature/quality state input.
      /// </summary>
      public abstract double GetEnthalpy(double p, double t, double x);
      /// <summary>
      /// Builds an internal fluid state for the specified thermodynamic input pair.
      /// </summary>
      public abstract InternalFluidState GetStateFromPressTemp(double p, double t);

      /// <summary>
      /// Category and type are fixed at construction and are only reachable inside the assembly.
      /// </summary>
      internal BaseInternalFluid(InternalFluidCategory category, InternalFluidType type)
      {
         Category = category;
         Type = type;
      }

      internal InternalFluidCategory Category { get; }
      internal InternalFluidType Type { get; }

      /// <summary>
      /// Gets Prandtl number from temperature, quality and pressure.
      /// </summary>
      /// <param name="p">The pressure.</param>
      /// <param name="t">The temperature.</param>
      /// <param name="x">The quality.</param>
      /// <returns></returns>
      public double GetPrandtlNumber(double p, double t, double x)
      {
         // Each property is evaluated at the same (p, t, x), so a biphase fluid picks the same
         // phase branch for all three.
         double viscosity = GetDynamicViscosity(p, t, x);
         double cp = GetSpecificHeat(p, t, x);
         double conductivity = GetThermalConductivity(p, t, x);
         // For two-phase states this combines properties that were each mixed by quality, so the
         // result is not a quality-weighted Prandtl number.
         double prNumber = viscosity * cp / conductivity;

         return prNumber;
      }
   }
}
