using System;

namespace Renneren.Fluids.Internal
{
   /// <summary>
   /// Water and steam: the shared model with water's constants and the IAPWS-IF97 saturation line;
   /// the saturated liquid is the liquid water model.
   /// </summary>
   internal sealed class SteamInternalFluid : CorrespondingStatesInternalFluid
   {
      internal SteamInternalFluid()
         : base(InternalFluidType.Steam, 18.015, 647.096, 22.064e6, 0.3443, 1865, 100, 958.4, 0, 1792e-6, 653e-6, 0.561, 0.631, 9.2e-6, 0.0135)
      {
      }

      public override double MinTemperature => 1.0;

      /// <summary>IAPWS-IF97 region 4 [Pa].</summary>
      protected override double MidPressure(double t)
      {
         double tk = Math.Min(t + 273.15, 647.096);
         double theta = tk - 0.23855557567849 / (tk - 0.65017534844798e3);
         double a = theta * theta + 0.11670521452767e4 * theta - 0.72421316703206e6;
         double b = -0.17073846940092e2 * theta * theta + 0.12020824702470e5 * theta - 0.32325550322333e7;
         double c = 0.14915108613530e2 * theta * theta - 0.48232657361591e4 * theta + 0.40511340542057e6;
         return Math.Pow(2.0 * c / (-b + Math.Sqrt(b * b - 4.0 * a * c)), 4) * 1e6;
      }

      /// <summary>Saturated water takes the liquid water model's properties.</summary>
      private static BaseInternalFluid Water => InternalFluids.Get(InternalFluidType.Water, 0);

      internal override double GetLiquidDensity(double t) => Water.GetDensity(double.NaN, t, 0.0);
      internal override double GetLiquidSpecificHeat(double t) => Water.GetSpecificHeat(double.NaN, t, 0.0);
      internal override double GetLiquidThermalConductivity(double t) => Water.GetThermalConductivity(double.NaN, t, 0.0);
      internal override double GetLiquidDynamicViscosity(double t) => Water.GetDynamicViscosity(double.NaN, t, 0.0);

      /// <summary>Liquid enthalpy is zero at 0 C for water.</summary>
      internal override double GetLiquidEnthalpy(double t) => base.GetLiquidEnthalpy(t) - 200000.0;
   }
}
