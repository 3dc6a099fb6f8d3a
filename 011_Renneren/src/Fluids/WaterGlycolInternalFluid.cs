using AlvaNix;
using CyreLix;

namespace Renneren.Fluids.Internal
{
   /// <summary>
   /// Water with an ethylene or propylene glycol share (Fraction, percent by mass). The liquid
   /// properties come from the CyreLix water-glycol model, which takes the share by volume; t is in
   /// C and p in Pa (NaN means atmospheric: the liquid model does not depend on pressure).
   /// </summary>
   internal class WaterGlycolInternalFluid : MonoPhaseInternalFluid
   {
      private const double AtmosphericPressure = 101325.0;

      internal WaterGlycolInternalFluid(InternalFluidType type, double fraction)
         : base(InternalFluidCategory.Monophase, type, fraction)
      {
      }

      private bool IsPropylene => Type == InternalFluidType.WaterPropylene;

      private InternalVectorCode Code => IsPropylene ? InternalVectorCode.PropilGlycol : InternalVectorCode.EthilGlycol;

      /// <summary>
      /// Share by volume from the share by mass and the glycol specific gravity: 30 % by mass of
      /// ethylene glycol (1.1) gives 100 * 30 / (30 + 70 * 1.1) = 28.04 %.
      /// </summary>
      private double VolumePercentage => Fraction > 0 ? 100.0 * Fraction / (Fraction + (100.0 - Fraction) * (IsPropylene ? 1.035 : 1.1)) : 0.0;

      public override double MinTemperature => Fraction > 0
         ? ThermoUtilities.GetFreezingPointWaterGlycol(Fraction, IsPropylene ? InternalVectorCode.WatProp : InternalVectorCode.WatEth)
         : 0.0;

      public override double MaxTemperature => 150.0;

      private static double KPa(double p) => (double.IsNaN(p) ? AtmosphericPressure : p) / 1000.0;

      public override double GetDensity(double p, double t, double x)
         => CyreLixBiphaseInternalFluid.Locked(() => Thermodynamics.GetFluidRhoL(Code, t + 273.15, KPa(p), Fraction / 100.0, VolumePercentage));

      public override double GetSpecificHeat(double p, double t, double x)
         => CyreLixBiphaseInternalFluid.Locked(() => Thermodynamics.GetFluidCpL(Code, t + 273.15, KPa(p), Fraction / 100.0, VolumePercentage));

      public override double GetThermalConductivity(double p, double t, double x)
         => CyreLixBiphaseInternalFluid.Locked(() => Thermodynamics.GetFluidLamL(Code, t + 273.15, KPa(p), Fraction / 100.0, VolumePercentage));

      public override double GetDynamicViscosity(double p, double t, double x)
         => CyreLixBiphaseInternalFluid.Locked(() => Thermodynamics.GetFluidMuL(Code, t + 273.15, KPa(p), Fraction / 100.0, VolumePercentage));

      /// <summary>
      /// cp times t, as in MonoPhaseInternalFluid.GetStateFromPressTemp.
      /// </summary>
      public override double GetEnthalpy(double p, double t, double x) => GetSpecificHeat(p, t, x) * t;
   }

   /// <summary>
   /// Pure water: the water-glycol model with no glycol.
   /// </summary>
   internal sealed class WaterInternalFluid : WaterGlycolInternalFluid
   {
      internal WaterInternalFluid() : base(InternalFluidType.Water, 0) { }
   }
}
