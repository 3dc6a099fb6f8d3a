namespace Renneren
{
   /// <summary>
   /// Represents an abstract model for internal fluids that operate in a single thermodynamic phase, such as gas or liquid.
   /// </summary>
   /// <remarks>Use this class as a base for implementing properties for internal fluids that do not undergo
   /// phase changes within the context of the application. Derived classes should provide concrete implementations for
   /// all abstract members. This abstraction is suitable for scenarios where only single-phase calculations are
   /// required, such as air or constant-composition liquid systems.</remarks>
   internal abstract class MonoPhaseInternalFluid : BaseInternalFluid
   {
      /// <summary>
      /// This is settable, so a cached instance can change its fraction after the factory has
      /// compared it.
      /// </summary>
      internal double Fraction { get; set; }
      internal MonoPhaseInternalFluid(InternalFluidCategory category, InternalFluidType type, double fraction)
         : base(category, type)
      {
         Fraction = fraction;
      }

      /// <summary>
      /// Gets state from pressure and temperature.
      /// </summary>
      /// <param name="p">The pressure.</param>
      /// <param name="t">The temperature.</param>
      /// <returns></returns>
      public override InternalFluidState GetStateFromPressTemp(double p, double t)
      {
         double temp = t;
         double press = p;

         // NaN is passed for quality because single-phase models do not use it.
         double density = GetDensity(press, temp, double.NaN);
         double specHeat = GetSpecificHeat(press, temp, double.NaN);
         double thermCond = GetThermalConductivity(press, temp, double.NaN);
         double dynVisc = GetDynamicViscosity(press, temp, double.NaN);
         // Quality 0 is passed here and NaN above, so subclasses must ignore x for both calls to
         // stay consistent.
         double prNumber = GetPrandtlNumber(press, temp, 0);
         // Enthalpy is cp times temperature, so it is zero at a temperature of zero on whatever
         // scale t uses. For example, 4180 times 20 gives 83600.
         double enthalpy = specHeat * temp;

         // All saturation, quality, latent heat and fluid-constant fields are NaN, because a
         // single-phase fluid has no saturation state.
         InternalFluidState fluid = new InternalFluidState(Type, temp, press,
            density, specHeat, thermCond, dynVisc, prNumber, enthalpy,
            double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN,
            double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN, double.NaN,
            double.NaN, double.NaN, double.NaN, double.NaN, double.NaN);

         return fluid;
      }
   }
}
