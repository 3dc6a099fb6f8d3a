/*
 * Models Therminol D12 as a single-phase fluid through polynomial fits in absolute temperature.
 * Each public getter converts Celsius t with KelvinOffset, ignores p and x, and calls a private
 * FromKelvin fit. The viscosity result is scaled by 1.0E-3, and specific heat comes from
 * differencing the enthalpy fit. Viscosity is the only property split into several temperature
 * bands.
 */
namespace Renneren;

sealed class TherminolD12InternalFluid : MonoPhaseInternalFluid {

    const double KelvinOffset = 273.15;
    const double MinTemperatureKelvin = 190.0315;
    const double MaxTemperatureKelvin = 498.1185;

    /// <summary>
    /// −83.1185 = 190.0315 − 273.15, and MaxTemperature 224.9685 = 498.1185 − 273.15.
    /// </summary>
    public override double MinTemperature => -83.11849999999998;

    public override double MaxTemperature => 224.968500000000000;

    internal TherminolD12InternalFluid()
        : base(InternalFluidCategory.Monophase, InternalFluidType.TherminolD12, 0) { }

    public override double GetDensity(double p, double t, double x) {
        return GetDensityFromKelvin(t + KelvinOffset);
    }

    public override double GetSpecificHeat(double p, double t, double x) {
        var kelvin = t + KelvinOffset;
        // The enthalpy fit's rise over one kelvin, equal to its slope at some point between kelvin
        // and kelvin + 1.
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
        // Degree-six polynomial. A is the constant, A0 multiplies t and A5 multiplies t⁶.
        const double A5 = -1.004375E-25, A4 = 1.835337E-22, A3 = -1.338180E-19,
                     A2 = -1.549811E-06, A1 = 0.001053752, A0 = -0.929808500, A = 983.5111000;
        var t2 = t * t;
        var t3 = t2 * t;
        var t4 = t3 * t;
        var t5 = t4 * t;
        var t6 = t5 * t;
        return A5 * t6 + A4 * t5 + A3 * t4 + A2 * t3 + A1 * t2 + A0 * t + A;
    }

    double GetThermalConductivityFromKelvin(double t) {
        // A4 multiplies t⁵ and A0 multiplies t; B is the constant.
        const double A4 = 9.779703E-28, A3 = -1.533178E-24, A2 = 4.555712E-12,
                     A1 = -1.655672E-07, A0 = -5.841743E-05, B = 0.141210100;
        var t2 = t * t;
        var t3 = t2 * t;
        var t4 = t3 * t;
        var t5 = t4 * t;
        return A4 * t5 + A3 * t4 + A2 * t3 + A1 * t2 + A0 * t + B;
    }

    double GetDynamicViscosityFromKelvin(double t) {
        // Three fits split at 223.15 K (−50 °C) and 313.15 K (40 °C). Both tests use <=, so
        // exactly 223.15 K takes the quintic and exactly 313.15 K the degree-seven fit.
        if (t <= 223.15) {
            // A5 is the constant and A0 multiplies t⁵, the reverse of the naming in the density
            // fit.
            const double A5 = 6.292776229458778E+07, A4 = -1.5390007827292548E+06, A3 = 15046.723732679762,
                         A2 = -73.50934090171548, A1 = 0.17944192519441665, A0 = -1.7509005111724106E-04;
            var t2 = t * t;
            var t3 = t2 * t;
            var t4 = t3 * t;
            var t5 = t4 * t;
            return A5 + A4 * t + A3 * t2 + A2 * t3 + A1 * t4 + A0 * t5;
        }

        if (t <= 313.15) {
            // Degree seven: A6 is the constant, A5 down to A0 multiply t up to t⁶, and B
            // multiplies t⁷.
            const double A6 = -10770.252557055268, A5 = 276.2838128720148, A4 = -2.461831881178295, A3 = 0.008207975675281462,
                         A2 = 6.328348048407258E-06, A1 = -1.1722867553995847E-07, A0 = 2.9548896979602046E-10,
                         B = -2.467731049653153E-13;
            var t2 = t * t;
            var t3 = t2 * t;
            var t4 = t3 * t;
            var t5 = t4 * t;
            var t6 = t5 * t;
            var t7 = t6 * t;
            return A6 + A5 * t + A4 * t2 + A3 * t3 + A2 * t4 + A1 * t5 + A0 * t6 + B * t7;
        }

        // Above 313.15 K: D6 is the constant and D1 multiplies t⁵.
        const double D6 = 77.02753477130736, D5 = -0.8221875826542445, D4 = 0.0035782687344153505, D3 = -7.861987585631903E-06,
                     D2 = 8.678233508383054E-09, D1 = -3.8394290068699585E-12;
        var kelvin2 = t * t;
        var kelvin3 = kelvin2 * t;
        var kelvin4 = kelvin3 * t;
        var kelvin5 = kelvin4 * t;
        return D6 + D5 * t + D4 * kelvin2 + D3 * kelvin3 + D2 * kelvin4 + D1 * kelvin5;
    }

    double GetEnthalpyFromKelvin(double t) {
        // A0 is the constant and A5 multiplies t⁵.
        const double A5 = -4.241277E-10, A4 = 1.277550E-06, A3 = -0.0007644199,
                     A2 = 2.069026, A1 = 9.639696000E+02, A0 = -4.497486000E+05;
        var t2 = t * t;
        var t3 = t2 * t;
        var t4 = t3 * t;
        var t5 = t4 * t;
        return A5 * t5 + A4 * t4 + A3 * t3 + A2 * t2 + A1 * t + A0;
    }
}
