using System;
using CyreLix;

namespace Renneren.Fluids.Internal
{
   /// <summary>
   /// A refrigerant whose saturation curve and saturated-phase properties are computed by the
   /// CyreLix fluid library (fluid code of ELTERIA.Zenvono.Fluids.SetFLD, temperatures in K and
   /// pressures in kPa there); here t is in C and p in Pa. Bubble values are read at the bubble
   /// pressure of t and dew values at the dew pressure of t.
   /// </summary>
   internal abstract class CyreLixBiphaseInternalFluid : BiphaseInternalFluid
   {
      /// <summary>The library keeps its fluid choice and search state in static fields, so calls are serialised.</summary>
      private static readonly object LibraryLock = new object();

      internal static double Locked(Func<double> call)
      {
         lock (LibraryLock)
         {
            return call();
         }
      }
      private readonly int fluidCode;
      private readonly double molarMass;

      public override double MinTemperature { get; }
      public override double MaxTemperature { get; }

      internal CyreLixBiphaseInternalFluid(InternalFluidType type, int fluidCode, double molarMass, double minTemperature, double maxTemperature)
         : base(InternalFluidCategory.Biphase, type)
      {
         this.fluidCode = fluidCode;
         this.molarMass = molarMass;
         MinTemperature = minTemperature;
         MaxTemperature = maxTemperature;
      }

      /// <summary>
      /// One property through the library's 16-slot layout: selector in slot 11, its inputs from
      /// slot 12 on (see IntVectPropertyId). A state out of the library's range (an answer of zero
      /// or below, e.g. its -1 for no saturation pressure) answers NaN, and so does a NaN input,
      /// which the library's root searches do not take.
      /// </summary>
      private double Prop(AlvaNix.IntVectPropertyId property, double a, double b = 0.0, double c = 0.0)
      {
         if (double.IsNaN(a) || double.IsNaN(b))
            return double.NaN;
         var input = new double[16];
         var output = new double[1];
         input[0] = fluidCode;
         input[11] = (int)property;
         input[12] = a;
         input[13] = b;
         input[14] = c;
         Locked(() => { Thermodynamics.GetFluidProp(input, output); return output[0]; });
         return output[0] > 0.0 || property == AlvaNix.IntVectPropertyId.hL || property == AlvaNix.IntVectPropertyId.hG ? output[0] : double.NaN;
      }

      private static double K(double t) => t + 273.15;
      private double Pb(double t) => Prop(AlvaNix.IntVectPropertyId.Pb, K(t));
      private double Pd(double t) => Prop(AlvaNix.IntVectPropertyId.Pd, K(t));
      private double Liquid(AlvaNix.IntVectPropertyId property, double t) => Prop(property, K(t), Pb(t), 0.0);
      private double Vapor(AlvaNix.IntVectPropertyId property, double t) => Prop(property, K(t), Pd(t), 1.0);

      public override double GetLiquidSatPressure(double t) => Pb(t) * 1000.0;
      public override double GetVaporSatPressure(double t) => Pd(t) * 1000.0;
      public override double GetLiquidSatTemperature(double p) => Prop(AlvaNix.IntVectPropertyId.Tb, p / 1000.0) - 273.15;
      public override double GetVaporSatTemperature(double p) => Prop(AlvaNix.IntVectPropertyId.Td, p / 1000.0) - 273.15;
      internal override double GetLiquidDensity(double t) => Liquid(AlvaNix.IntVectPropertyId.rhoL, t);
      internal override double GetLiquidSpecificHeat(double t) => Liquid(AlvaNix.IntVectPropertyId.CpL, t);
      internal override double GetLiquidThermalConductivity(double t) => Liquid(AlvaNix.IntVectPropertyId.lamL, t);
      internal override double GetLiquidDynamicViscosity(double t) => Liquid(AlvaNix.IntVectPropertyId.muL, t);
      internal override double GetLiquidEnthalpy(double t) => Liquid(AlvaNix.IntVectPropertyId.hL, t);
      internal override double GetLiquidSurfaceTension(double t) => Prop(AlvaNix.IntVectPropertyId.sigma, K(t));
      internal override double GetVaporDensity(double t) => Vapor(AlvaNix.IntVectPropertyId.rhoG, t);
      internal override double GetVaporSpecificHeat(double t) => Vapor(AlvaNix.IntVectPropertyId.CpG, t);
      internal override double GetVaporThermalConductivity(double t) => Vapor(AlvaNix.IntVectPropertyId.lamG, t);
      internal override double GetVaporDynamicViscosity(double t) => Vapor(AlvaNix.IntVectPropertyId.muG, t);
      internal override double GetVaporEnthalpy(double t) => Vapor(AlvaNix.IntVectPropertyId.hG, t);
      internal override double GetVaporSurfaceTension(double t) => GetLiquidSurfaceTension(t);

      /// <summary>Superheated vapour (x = 1 above the dew point of a given p) is read at (t, p).</summary>
      private bool IsSuperheated(double p, double t, double x) => x >= 1.0 && p > 0.0 && t > GetVaporSatTemperature(p);
      private double Gas(AlvaNix.IntVectPropertyId property, double p, double t) => Prop(property, K(t), p / 1000.0, 1.0);

      public override double GetEnthalpy(double p, double t, double x = 0.0)
         => IsSuperheated(p, t, x) ? Gas(AlvaNix.IntVectPropertyId.hG, p, t) : base.GetEnthalpy(p, t, x);
      public override double GetDensity(double p, double t = double.NaN, double x = 0.0)
         => IsSuperheated(p, t, x) ? Gas(AlvaNix.IntVectPropertyId.rhoG, p, t) : base.GetDensity(p, t, x);
      public override double GetSpecificHeat(double p, double t = double.NaN, double x = 0.0)
         => IsSuperheated(p, t, x) ? Gas(AlvaNix.IntVectPropertyId.CpG, p, t) : base.GetSpecificHeat(p, t, x);
      public override double GetThermalConductivity(double p, double t = double.NaN, double x = 0.0)
         => IsSuperheated(p, t, x) ? Gas(AlvaNix.IntVectPropertyId.lamG, p, t) : base.GetThermalConductivity(p, t, x);
      public override double GetDynamicViscosity(double p, double t = double.NaN, double x = 0.0)
         => IsSuperheated(p, t, x) ? Gas(AlvaNix.IntVectPropertyId.muG, p, t) : base.GetDynamicViscosity(p, t, x);
      internal override double GetCriticalPressure() => Prop(AlvaNix.IntVectPropertyId.Pcr, 0.0) * 1000.0;
      internal override double GetMolarMass() => molarMass;
   }

   internal sealed class R407CInternalFluid : CyreLixBiphaseInternalFluid { internal R407CInternalFluid() : base(InternalFluidType.R407C, 21, 86.20, -40, 75) { } }
   internal sealed class R134AInternalFluid : CyreLixBiphaseInternalFluid { internal R134AInternalFluid() : base(InternalFluidType.R134A, 22, 102.03, -40, 90) { } }
   internal sealed class R410AInternalFluid : CyreLixBiphaseInternalFluid { internal R410AInternalFluid() : base(InternalFluidType.R410A, 23, 72.59, -50, 65) { } }
   internal sealed class R507AInternalFluid : CyreLixBiphaseInternalFluid { internal R507AInternalFluid() : base(InternalFluidType.R507A, 24, 98.86, -50, 65) { } }
   internal sealed class R404AInternalFluid : CyreLixBiphaseInternalFluid { internal R404AInternalFluid() : base(InternalFluidType.R404A, 25, 97.60, -50, 65) { } }
   internal sealed class CO2InternalFluid : CyreLixBiphaseInternalFluid { internal CO2InternalFluid() : base(InternalFluidType.CO2, 26, 44.01, -50, 25) { } }
   internal sealed class R717InternalFluid : CyreLixBiphaseInternalFluid { internal R717InternalFluid() : base(InternalFluidType.R717, 27, 17.03, -50, 100) { } }
}
