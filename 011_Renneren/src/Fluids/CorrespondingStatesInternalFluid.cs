using System;

namespace Renneren.Fluids.Internal
{
   /// <summary>
   /// One property model for every refrigerant (and steam) that no other file computes, driven by
   /// the fluid's published constants: critical point, acentric factor, molar mass, ideal-gas cp,
   /// a liquid density, the temperature glide of a blend and liquid/vapour transport data.
   /// Saturation: Ambrose-Walton; liquid density: Rackett through the reference density; latent
   /// heat: Pitzer; vapour density: Clapeyron; liquid cp: Rowlinson-Bondi; vapour cp: ideal gas
   /// plus the second-virial (Abbott) residual; surface tension: Brock-Bird. Liquid enthalpy
   /// is 200 kJ/kg at 0 C. A blend is taken as a pseudo-pure fluid whose bubble and dew points lie
   /// half the glide below and above, the glide closing towards the critical point. t in C, p in Pa.
   /// </summary>
   internal abstract class CorrespondingStatesInternalFluid : BiphaseInternalFluid
   {
      private const double R = 8.314462618;
      private const double Kelvin = 273.15;

      private readonly double molarMass, tc, pc, omega, cp0, tRef, rhoRef, glide;
      private readonly double muL0, muL40, lamL0, lamL40, muV0, lamV0;
      private readonly double gasConstant, rackettZ, normalBoilingPoint;

      /// <param name="molarMass">g/mol</param>
      /// <param name="tc">Critical temperature [K]</param>
      /// <param name="pc">Critical pressure [Pa]</param>
      /// <param name="omega">Acentric factor</param>
      /// <param name="cp0">Ideal-gas cp at 25 C [J/(kg K)]</param>
      /// <param name="tRef">Temperature of the liquid reference density [C]</param>
      /// <param name="rhoRef">Saturated liquid density at tRef [kg/m3]</param>
      /// <param name="glide">Bubble-dew glide at 1 atm [K]</param>
      /// <param name="transport">Liquid viscosity at 0 and 40 C [Pa s], liquid conductivity at 0 and
      /// 40 C [W/(m K)], saturated vapour viscosity and conductivity at 0 C</param>
      internal CorrespondingStatesInternalFluid(InternalFluidType type, double molarMass, double tc, double pc, double omega,
         double cp0, double tRef, double rhoRef, double glide, params double[] transport)
         : base(InternalFluidCategory.Biphase, type)
      {
         this.molarMass = molarMass;
         this.tc = tc;
         this.pc = pc;
         this.omega = omega;
         this.cp0 = cp0;
         this.tRef = tRef;
         this.rhoRef = rhoRef;
         this.glide = glide;
         (muL0, muL40, lamL0, lamL40, muV0, lamV0) = (transport[0], transport[1], transport[2], transport[3], transport[4], transport[5]);
         gasConstant = R / molarMass * 1000.0;
         rackettZ = Math.Pow(RackettA / rhoRef, 1.0 / (1.0 + Math.Pow(1.0 - (tRef + Kelvin) / tc, 2.0 / 7.0)));
         normalBoilingPoint = MidTemperature(101325.0) + Kelvin;
      }

      public override double MinTemperature => -50.0;
      public override double MaxTemperature => tc - Kelvin - 5.0;

      private double RackettA => pc * molarMass / 1000.0 / (R * tc);

      /// <summary>Reduced distance from the critical point, 1 - T/Tc, kept above zero.</summary>
      private double Tau(double t) => Math.Max(1e-6, 1.0 - (t + Kelvin) / tc);

      /// <summary>Saturation pressure of the pseudo-pure fluid (Ambrose-Walton) [Pa].</summary>
      protected virtual double MidPressure(double t)
      {
         double tau = Tau(t), tr = 1.0 - tau;
         double f0 = (-5.97616 * tau + 1.29874 * Math.Pow(tau, 1.5) - 0.60394 * Math.Pow(tau, 2.5) - 1.06841 * Math.Pow(tau, 5)) / tr;
         double f1 = (-5.03365 * tau + 1.11505 * Math.Pow(tau, 1.5) - 5.41217 * Math.Pow(tau, 2.5) - 7.46628 * Math.Pow(tau, 5)) / tr;
         double f2 = (-0.64771 * tau + 2.41539 * Math.Pow(tau, 1.5) - 4.26979 * Math.Pow(tau, 2.5) + 3.25259 * Math.Pow(tau, 5)) / tr;
         return pc * Math.Exp(f0 + omega * f1 + omega * omega * f2);
      }

      private double MidTemperature(double p) => SolveTemperature(MidPressure, p);

      private double SolveTemperature(Func<double, double> pressure, double p)
      {
         if (!(p > 0.0) || p >= pc)
            throw new ArgumentOutOfRangeException(nameof(p), p, $"{Type}: pressure outside the saturation range.");
         return MathUtils.FindRoot(t => Math.Log(pressure(t) / p), -150.0, tc - Kelvin - 1e-3, 1e-9);
      }

      /// <summary>Glide at t, closing linearly in 1 - T/Tc from its normal-boiling value.</summary>
      private double Glide(double t) => glide == 0.0 ? 0.0 : glide * Tau(t) / Tau(normalBoilingPoint - Kelvin);

      private void CheckRange(double t)
      {
         if (double.IsNaN(t) || t < MinTemperature - 30.0 || t > MaxTemperature + 4.0)
            throw new ArgumentOutOfRangeException(nameof(t), t, $"{Type}: temperature outside {MinTemperature} to {MaxTemperature} C.");
      }

      public override double GetLiquidSatPressure(double t) { CheckRange(t); return MidPressure(t + Glide(t) / 2.0); }
      public override double GetVaporSatPressure(double t) { CheckRange(t); return MidPressure(t - Glide(t) / 2.0); }
      public override double GetLiquidSatTemperature(double p) => glide == 0.0 ? MidTemperature(p) : SolveTemperature(t => MidPressure(t + Glide(t) / 2.0), p);
      public override double GetVaporSatTemperature(double p) => glide == 0.0 ? MidTemperature(p) : SolveTemperature(t => MidPressure(t - Glide(t) / 2.0), p);

      internal override double GetLiquidDensity(double t) { CheckRange(t); return RackettA / Math.Pow(rackettZ, 1.0 + Math.Pow(Tau(t), 2.0 / 7.0)); }

      /// <summary>Pitzer latent heat [J/kg].</summary>
      private double LatentHeat(double t) => gasConstant * tc * (7.08 * Math.Pow(Tau(t), 0.354) + 10.95 * omega * Math.Pow(Tau(t), 0.456));

      internal override double GetVaporDensity(double t)
      {
         double slope = (MidPressure(t + 0.01) - MidPressure(t - 0.01)) / 0.02;
         return 1.0 / (1.0 / GetLiquidDensity(t) + LatentHeat(t) / ((t + Kelvin) * slope));
      }

      private double IdealGasSpecificHeat(double t) => cp0 * Math.Pow((t + Kelvin) / 298.15, 0.7);

      internal override double GetLiquidSpecificHeat(double t)
      {
         CheckRange(t);
         double tau = Tau(t), tr = 1.0 - tau;
         return IdealGasSpecificHeat(t) + gasConstant * (1.586 + 0.49 / tau + omega * (4.2775 + 6.3 * Math.Pow(tau, 1.0 / 3.0) / tr + 0.4355 / tau));
      }

      internal override double GetVaporSpecificHeat(double t) => GetVaporSpecificHeat(MidPressure(t), t);

      /// <summary>Vapour cp at (p, t): ideal gas plus the second-virial residual.</summary>
      internal double GetVaporSpecificHeat(double p, double t)
      {
         double tr = 1.0 - Tau(t);
         return IdealGasSpecificHeat(t) + gasConstant * p / pc * (1.75552 / Math.Pow(tr, 3.6) + 3.75648 * omega / Math.Pow(tr, 5.2));
      }

      /// <summary>Vapour density at (p, t) from the second virial coefficient [kg/m3].</summary>
      internal double GetVaporDensity(double p, double t)
      {
         double tr = 1.0 - Tau(t);
         double z = 1.0 + (0.083 - 0.422 / Math.Pow(tr, 1.6) + omega * (0.139 - 0.172 / Math.Pow(tr, 4.2))) * p / pc / tr;
         return p / (z * gasConstant * (t + Kelvin));
      }

      /// <summary>200 kJ/kg at 0 C plus the integral of the liquid cp (Simpson, 16 steps).</summary>
      internal override double GetLiquidEnthalpy(double t)
      {
         const int steps = 16;
         double h = t / steps, sum = GetLiquidSpecificHeat(0.0) + GetLiquidSpecificHeat(t);
         for (int i = 1; i < steps; i++)
            sum += (i % 2 == 1 ? 4.0 : 2.0) * GetLiquidSpecificHeat(i * h);
         return 200000.0 + sum * h / 3.0;
      }

      internal override double GetVaporEnthalpy(double t) => GetLiquidEnthalpy(t) + LatentHeat(t);

      /// <summary>Superheated vapour: x = 1 above the dew point of a given p below the critical pressure.</summary>
      private bool IsSuperheated(double p, double t, double x) => x >= 1.0 && p > 0.0 && p < pc && t > GetVaporSatTemperature(p);

      /// <summary>
      /// Superheated vapour adds the vapour cp over the superheat to the saturated vapour enthalpy.
      /// </summary>
      public override double GetEnthalpy(double p, double t, double x = 0.0)
      {
         if (IsSuperheated(p, t, x))
         {
            double tDew = GetVaporSatTemperature(p);
            return GetVaporEnthalpy(tDew) + GetVaporSpecificHeat(tDew) * (t - tDew);
         }
         return base.GetEnthalpy(p, t, x);
      }

      /// <summary>Andrade (ln mu linear in 1/T) through the 0 and 40 C values.</summary>
      internal override double GetLiquidDynamicViscosity(double t)
      {
         CheckRange(t);
         double b = Math.Log(muL0 / muL40) / (1.0 / Kelvin - 1.0 / (40.0 + Kelvin));
         return muL0 * Math.Exp(b * (1.0 / (t + Kelvin) - 1.0 / Kelvin));
      }

      internal override double GetLiquidThermalConductivity(double t) { CheckRange(t); return lamL0 + (lamL40 - lamL0) * t / 40.0; }
      internal override double GetVaporDynamicViscosity(double t) { CheckRange(t); return GasViscosity(t); }
      internal override double GetVaporThermalConductivity(double t) { CheckRange(t); return GasConductivity(t); }
      private double GasViscosity(double t) => muV0 * Math.Pow((t + Kelvin) / Kelvin, 1.2);
      private double GasConductivity(double t) => lamV0 * Math.Pow((t + Kelvin) / Kelvin, 2.0);

      /// <summary>Superheated vapour at (t, p): the virial density and cp, the vapour transport laws at t.</summary>
      public override double GetDensity(double p, double t = double.NaN, double x = 0.0)
         => IsSuperheated(p, t, x) ? GetVaporDensity(p, t) : base.GetDensity(p, t, x);
      public override double GetSpecificHeat(double p, double t = double.NaN, double x = 0.0)
         => IsSuperheated(p, t, x) ? GetVaporSpecificHeat(p, t) : base.GetSpecificHeat(p, t, x);
      public override double GetThermalConductivity(double p, double t = double.NaN, double x = 0.0)
         => IsSuperheated(p, t, x) ? GasConductivity(t) : base.GetThermalConductivity(p, t, x);
      public override double GetDynamicViscosity(double p, double t = double.NaN, double x = 0.0)
         => IsSuperheated(p, t, x) ? GasViscosity(t) : base.GetDynamicViscosity(p, t, x);

      /// <summary>Brock-Bird [N/m].</summary>
      internal override double GetLiquidSurfaceTension(double t)
      {
         double pcBar = pc / 1e5, tbr = normalBoilingPoint / tc;
         double q = 0.1196 * (1.0 + tbr * Math.Log(pcBar / 1.01325) / (1.0 - tbr)) - 0.279;
         return Math.Pow(pcBar, 2.0 / 3.0) * Math.Pow(tc, 1.0 / 3.0) * q * Math.Pow(Tau(t), 11.0 / 9.0) / 1000.0;
      }

      internal override double GetVaporSurfaceTension(double t) => GetLiquidSurfaceTension(t);
      internal override double GetCriticalPressure() => pc;
      internal override double GetMolarMass() => molarMass;
   }

   // Published constants: molar mass, Tc [K], Pc [Pa], acentric factor, ideal-gas cp at 25 C,
   // (t, saturated liquid density), glide at 1 atm, then mu_L(0 C), mu_L(40 C), k_L(0 C), k_L(40 C),
   // mu_V(0 C), k_V(0 C).
   internal sealed class R32InternalFluid : CorrespondingStatesInternalFluid { internal R32InternalFluid() : base(InternalFluidType.R32, 52.02, 351.26, 5.782e6, 0.2769, 822, 0, 1055.3, 0, 158e-6, 101e-6, 0.147, 0.118, 11.9e-6, 0.0121) { } }
   internal sealed class R290InternalFluid : CorrespondingStatesInternalFluid { internal R290InternalFluid() : base(InternalFluidType.R290, 44.10, 369.89, 4.2512e6, 0.1521, 1670, 0, 528.6, 0, 130e-6, 87e-6, 0.108, 0.088, 7.5e-6, 0.0157) { } }
   internal sealed class R1234YFInternalFluid : CorrespondingStatesInternalFluid { internal R1234YFInternalFluid() : base(InternalFluidType.R1234YF, 114.04, 367.85, 3.3822e6, 0.276, 880, 0, 1176, 0, 185e-6, 120e-6, 0.069, 0.058, 11.0e-6, 0.0120) { } }
   internal sealed class R1234ZEInternalFluid : CorrespondingStatesInternalFluid { internal R1234ZEInternalFluid() : base(InternalFluidType.R1234ZE, 114.04, 382.51, 3.6349e6, 0.313, 870, 0, 1240, 0, 240e-6, 160e-6, 0.083, 0.071, 11.5e-6, 0.0118) { } }
   internal sealed class R454BInternalFluid : CorrespondingStatesInternalFluid { internal R454BInternalFluid() : base(InternalFluidType.R454B, 62.6, 351.25, 5.267e6, 0.277, 840, 0, 1080, 1.5, 165e-6, 105e-6, 0.125, 0.100, 11.7e-6, 0.0121) { } }
   internal sealed class R454CInternalFluid : CorrespondingStatesInternalFluid { internal R454CInternalFluid() : base(InternalFluidType.R454C, 90.8, 358.85, 4.319e6, 0.28, 860, 0, 1150, 7.8, 180e-6, 118e-6, 0.085, 0.070, 11.3e-6, 0.0121) { } }
   internal sealed class R448AInternalFluid : CorrespondingStatesInternalFluid { internal R448AInternalFluid() : base(InternalFluidType.R448A, 86.3, 356.85, 4.59e6, 0.29, 850, 0, 1205, 6.2, 200e-6, 125e-6, 0.095, 0.080, 11.5e-6, 0.0118) { } }
   internal sealed class R449AInternalFluid : CorrespondingStatesInternalFluid { internal R449AInternalFluid() : base(InternalFluidType.R449A, 87.2, 355.05, 4.45e6, 0.29, 850, 0, 1200, 5.7, 200e-6, 125e-6, 0.095, 0.080, 11.5e-6, 0.0118) { } }
   internal sealed class R513AInternalFluid : CorrespondingStatesInternalFluid { internal R513AInternalFluid() : base(InternalFluidType.R513A, 108.4, 369.65, 3.766e6, 0.29, 865, 0, 1210, 0, 210e-6, 140e-6, 0.078, 0.067, 11.2e-6, 0.0120) { } }
   internal sealed class R407FInternalFluid : CorrespondingStatesInternalFluid { internal R407FInternalFluid() : base(InternalFluidType.R407F, 82.1, 355.85, 4.75e6, 0.29, 840, 0, 1200, 6.4, 190e-6, 125e-6, 0.100, 0.085, 11.6e-6, 0.0119) { } }
}
