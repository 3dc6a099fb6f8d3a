namespace Renneren;

/// <summary>
/// Therminol D12 fitted as polynomials in Kelvin; the public methods take Celsius and ignore
/// pressure and x.
/// </summary>
sealed class TherminolD12InternalFluid : MonoPhaseInternalFluid {

    const double KelvinOffset = 273.15;
    const double MinTemperatureKelvin = 190.0315;
    const double MaxTemperatureKelvin = 498.1185;

    /// <summary>
    /// Equals MinTemperatureKelvin minus 273.15, written as a literal.
    /// </summary>
    public override double MinTemperature => -83.11849999999998;

    /// <summary>
    /// Equals MaxTemperatureKelvin minus 273.15.
    /// </summary>
    public override double MaxTemperature => 224.968500000000000;

    internal TherminolD12InternalFluid()
        : base(InternalFluidCategory.Monophase, InternalFluidType.TherminolD12, 0) { }

    public override double GetDensity(double p, double t, double x) {
        return GetDensityFromKelvin(t + KelvinOffset);
    }

    public override double GetSpecificHeat(double p, double t, double x) {
        var kelvin = t + KelvinOffset;
        // One-kelvin forward difference of the enthalpy fit gives cp in J/(kg K) if enthalpy is in
        // J/kg.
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
        // A is the constant, A0 multiplies t, and A5 multiplies t^6.
        const double A5 = -1.004375E-25, A4 = 1.835337E-22, A3 = -1.338180E-19,
                     A2 = -1.549811E-06, A1 = 0.001053752, A0 = -0.929808500, A = 983.5111000;
        var x = t * t;
        var x2 = x * t;
        var x3 = x2 * t;
        var x4 = x3 * t;
        var x5 = x4 * t;
        return A5 * x5 + A4 * x4 + A3 * x3 + A2 * x2 + A1 * x + A0 * t + A;
    }

    double GetThermalConductivityFromKelvin(double t) {
        // A0 multiplies t and A4 multiplies t^5.
        const double A4 = 9.779703E-28, A3 = -1.533178E-24, A2 = 4.555712E-12,
                     A1 = -1.655672E-07, A0 = -5.841743E-05, B = 0.141210100;
        var x = t * t;
        var x2 = x * t;
        var x3 = x2 * t;
        var x4 = x3 * t;
        return A4 * x4 + A3 * x3 + A2 * x2 + A1 * x + A0 * t + B;
    }

    double GetDynamicViscosityFromKelvin(double t) {
        // Viscosity uses three pieces: up to 223.15 K, up to 313.15 K, and above; the boundaries
        // are inclusive on the lower piece.
        if (t <= 223.15) {
            const double A5 = 6.292776229458778E+07, A4 = -1.5390007827292548E+06, A3 = 15046.723732679762,
                         A2 = -73.50934090171548, A1 = 0.17944192519441665, A0 = -1.7509005111724106E-04;
            var x = t * t;
            var x2 = x * t;
            var x3 = x2 * t;
            var x4 = x3 * t;
            // Ascending order: A5 is the constant and A0 multiplies t^5.
            return A5 + A4 * t + A3 * x + A2 * x2 + A1 * x3 + A0 * x4;
        }

        if (t <= 313.15) {
            const double A6 = -10770.252557055268, A5 = 276.2838128720148, A4 = -2.461831881178295, A3 = 0.008207975675281462,
                         A2 = 6.328348048407258E-06, A1 = -1.1722867553995847E-07, A0 = 2.9548896979602046E-10,
                         B = -2.467731049653153E-13;
            var x = t * t;
            var x2 = x * t;
            var x3 = x2 * t;
            var x4 = x3 * t;
            var x5 = x4 * t;
            var x6 = x5 * t;
            // Ascending order again: A6 is the constant and B multiplies t^7.
            return A6 + A5 * t + A4 * x + A3 * x2 + A2 * x3 + A1 * x4 + A0 * x5 + B * x6;
        }

        const double D6 = 77.02753477130736, D5 = -0.8221875826542445, D4 = 0.0035782687344153505, D3 = -7.861987585631903E-06,
                     D2 = 8.678233508383054E-09, D1 = -3.8394290068699585E-12;
        var kelvin = t * t;
        var kelvin2 = kelvin * t;
        var kelvin3 = kelvin2 * t;
        var kelvin4 = kelvin3 * t;
        // D6 is the constant and D1 multiplies t^5.
        return D6 + D5 * t + D4 * kelvin + D3 * kelvin2 + D2 * kelvin3 + D1 * kelvin4;
    }

    double GetEnthalpyFromKelvin(double t) {
        // A0 is the constant, A1 multiplies t, A5 multiplies t^5.
        const double A5 = -4.241277E-10, A4 = 1.277550E-06, A3 = -0.0007644199,
                     A2 = 2.069026, A1 = 9.639696000E+02, A0 = -4.497486000E+05;
        var x = t * t;
        var x2 = x * t;
        var x3 = x2 * t;
        var x4 = x3 * t;
        return A5 * x4 + A4 * x3 + A3 * x2 + A2 * x + A1 * t + A0;
    }
}
