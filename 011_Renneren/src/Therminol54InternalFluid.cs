/*
 * Models Therminol 54 as a single-phase fluid whose properties are fits in absolute temperature.
 * Every public getter adds KelvinOffset to its Celsius t, ignores p and x, and hands off to a
 * private FromKelvin fit. Specific heat has no fit of its own; it is taken from the enthalpy fit,
 * so the two always agree.
 */
using System;

namespace Renneren;

sealed class Therminol54InternalFluid : MonoPhaseInternalFluid {

    const double KelvinOffset = 273.15;
    const double MinTemperatureKelvin = 265.7815;
    const double MaxTemperatureKelvin = 646.6185;

    /// <summary>
    /// Equals MinTemperatureKelvin − KelvinOffset: 265.7815 − 273.15 = −7.3685. The maximum below
    /// is likewise 646.6185 − 273.15 = 373.4685.
    /// </summary>
    public override double MinTemperature => -7.368499999999983;

    public override double MaxTemperature => 373.46850000000006;

    internal Therminol54InternalFluid()
        : base(InternalFluidCategory.Monophase, InternalFluidType.Therminol54, 0) { }

    public override double GetDensity(double p, double t, double x) {
        return GetDensityFromKelvin(t + KelvinOffset);
    }

    public override double GetSpecificHeat(double p, double t, double x) {
        var kelvin = t + KelvinOffset;
        // Forward difference of the enthalpy fit over 1 K, which equals the fit's slope at some
        // point between kelvin and kelvin + 1.
        return GetEnthalpyFromKelvin(kelvin + 1) - GetEnthalpyFromKelvin(kelvin);
    }

    public override double GetThermalConductivity(double p, double t, double x) {
        return GetThermalConductivityFromKelvin(t + KelvinOffset);
    }

    public override double GetDynamicViscosity(double p, double t, double x) {
        return GetDynamicViscosityFromKelvin(t + KelvinOffset); // in Pa.s
    }

    public override double GetEnthalpy(double p, double t, double x) {
        return GetEnthalpyFromKelvin(t + KelvinOffset);
    }

    // The pressure argument is intentionally ignored.

    double GetDensityFromKelvin(double t) {
        // Quartic in kelvin with A as the constant term. Powers are built by repeated
        // multiplication rather than Math.Pow.
        const double A4 = -1.1641315014254146E-09, A3 = 1.1280898699718357E-06,
                     A2 = -3.828405074983222E-04, A1 = -0.6218494022162553, A = 1067.1176772961837;
        var t2 = t * t;
        var t3 = t2 * t;
        var t4 = t3 * t;
        return A4 * t4 + A3 * t3 + A2 * t2 + A1 * t + A;
    }

    double GetThermalConductivityFromKelvin(double t) {
        const double A4 = 5.242756632591763E-13, A3 = -8.265960521360387E-10, A2 = 4.780251994297699E-07,
                     A1 = -2.368336993770628E-04, B = 0.17370490568678368;
        var t2 = t * t;
        var t3 = t2 * t;
        var t4 = t3 * t;
        return A4 * t4 + A3 * t3 + A2 * t2 + A1 * t + B;
    }

    double GetDynamicViscosityFromKelvin(double t) {
        // Two fits meet at 373.15 K (100 °C): a sum of three decaying exponentials below it and a
        // quartic at and above it. Changing either branch can leave a step at that boundary.
        if (t < 373.15) {
            return 35.6814 * Math.Exp(-0.0253623 * t)
                + 9.5349E+20 * Math.Exp(-0.198872 * t)
                + 9.119E+08 * Math.Exp(-0.0837309 * t);
        }

        const double B4 = 3.73853839726917E-12, B3 = -7.70764079270605E-09,
                     B2 = 5.96539225733112E-06, B1 = -2.05880174303429E-03,
                     B0 = 2.68453608229597E-01;
        var kelvin2 = t * t;
        var kelvin3 = kelvin2 * t;
        var kelvin4 = kelvin3 * t;
        return B4 * kelvin4 + B3 * kelvin3 + B2 * kelvin2 + B1 * t + B0;
    }

    double GetEnthalpyFromKelvin(double t) {
        // A1 is the constant term and A5 multiplies t⁴, so each coefficient name sits one above
        // its power.
        const double A5 = -6.418955031539759E-07, A4 = 0.0010718928565656735, A3 = 1.1081340854820525,
                     A2 = 1048.422844063754, A1 = -355407.20281393774;
        var t2 = t * t;
        var t3 = t2 * t;
        var t4 = t3 * t;
        return A5 * t4 + A4 * t3 + A3 * t2 + A2 * t + A1;
    }
}
