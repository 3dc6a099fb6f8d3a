/*
 * Models Therminol 66 as a single-phase fluid through polynomial fits in absolute temperature.
 * Each public getter adds KelvinOffset to t, ignores p and x, and calls a private FromKelvin fit.
 * The viscosity fit is scaled by 1.0E-3 on the way out, and specific heat is derived from the
 * enthalpy fit rather than fitted separately.
 */
namespace Renneren;

sealed class Therminol66InternalFluid : MonoPhaseInternalFluid {

    const double KelvinOffset = 273.15;
    const double MinTemperatureKelvin = 275.8815;
    const double MaxTemperatureKelvin = 646.6185;

    /// <summary>
    /// MinTemperatureKelvin − KelvinOffset: 275.8815 − 273.15 = 2.7315. MaxTemperature is 646.6185
    /// − 273.15 = 373.4685.
    /// </summary>
    public override double MinTemperature => 2.7315000000000396;

    public override double MaxTemperature => 373.46850000000006;

    internal Therminol66InternalFluid()
        : base(InternalFluidCategory.Monophase, InternalFluidType.Therminol66, 0) { }

    public override double GetDensity(double p, double t, double x) {
        return GetDensityFromKelvin(t + KelvinOffset);
    }

    public override double GetSpecificHeat(double p, double t, double x) {
        var kelvin = t + KelvinOffset;
        // h(T + 1) − h(T) is the enthalpy fit's rise over one kelvin, which equals its slope at
        // some point inside that interval.
        return GetEnthalpyFromKelvin(kelvin + 1) - GetEnthalpyFromKelvin(kelvin);
    }

    public override double GetThermalConductivity(double p, double t, double x) {
        return GetThermalConductivityFromKelvin(t + KelvinOffset);
    }

    public override double GetDynamicViscosity(double p, double t, double x) {
        return GetDynamicViscosityFromKelvin(t + KelvinOffset) * 1.0E-3; // from cP to Pa.s
    }

    public override double GetEnthalpy(double p, double t, double x) {
        return GetEnthalpyFromKelvin(t + KelvinOffset);
    }

    // The pressure argument is intentionally ignored.

    double GetDensityFromKelvin(double t) {
        // Degree-six polynomial. A is the constant, A0 multiplies t and A5 multiplies t⁶, so each
        // coefficient name sits one below its power.
        const double A5 = -1.826858E-25, A4 = 4.941878E-22, A3 = -5.499821E-19,
                     A2 = -7.434511E-07, A1 = 0.0006938379, A0 = -0.882522, A = 1226.233000;
        var t2 = t * t;
        var t3 = t2 * t;
        var t4 = t3 * t;
        var t5 = t4 * t;
        var t6 = t5 * t;
        return A5 * t6 + A4 * t5 + A3 * t4 + A2 * t3 + A1 * t2 + A0 * t + A;
    }

    double GetThermalConductivityFromKelvin(double t) {
        // Here A0 multiplies t and A4 multiplies t^5 through t5.
        const double A4 = -4.903373E-28, A3 = 1.156905E-24, A2 = 1.361587E-11,
                     A1 = -1.762916E-07, A0 = 6.274885E-05, B = 0.113984200;
        var t2 = t * t;
        var t3 = t2 * t;
        var t4 = t3 * t;
        var t5 = t4 * t;
        return A4 * t5 + A3 * t4 + A2 * t3 + A1 * t2 + A0 * t + B;
    }

    double GetDynamicViscosityFromKelvin(double t) {
        // Two fits meet at 323.15 K (50 °C): a quintic below it and a degree-six polynomial at and
        // above it. Editing one branch alone can open a step at that boundary.
        if (t < 323.15) {
            // In this branch the names run backwards: A5 is the constant and A0 multiplies t⁵.
            const double A5 = 1.3888334139688724E+08, A4 = -2.295108046925629E+06, A3 = 15166.584850637955,
                         A2 = -50.09596142784335, A1 = 0.08270613871353619, A0 = -5.459763622056577E-05;
            var t2 = t * t;
            var t3 = t2 * t;
            var t4 = t3 * t;
            var t5 = t4 * t;
            return A5 + A4 * t + A3 * t2 + A2 * t3 + A1 * t4 + A0 * t5;
        }

        // Each Bn multiplies tⁿ, with B0 the constant.
        const double B6 = 7.983006623352761E-13, B5 = -2.4278533686467743E-09,
                     B4 = 3.0560108018217407E-06, B3 = -2.0379197773521514E-03,
                     B2 = 0.7594629882709596, B1 = -150.01324707732562,
                     B0 = 12277.671347484298;
        var kelvin2 = t * t;
        var kelvin3 = kelvin2 * t;
        var kelvin4 = kelvin3 * t;
        var kelvin5 = kelvin4 * t;
        var kelvin6 = kelvin5 * t;
        return B0 + B1 * t + B2 * kelvin2 + B3 * kelvin3 + B4 * kelvin4 + B5 * kelvin5 + B6 * kelvin6;
    }

    double GetEnthalpyFromKelvin(double t) {
        // A0 is the constant and A5 multiplies t⁵.
        const double A5 = -4.230883E-11, A4 = 3.475657E-07, A3 = -0.0002438763,
                     A2 = 1.749221, A1 = 5.661026000E+02, A0 = -3.126883000E+05;
        var t2 = t * t;
        var t3 = t2 * t;
        var t4 = t3 * t;
        var t5 = t4 * t;
        return A5 * t5 + A4 * t4 + A3 * t3 + A2 * t2 + A1 * t + A0;
    }
}
