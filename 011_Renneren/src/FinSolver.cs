/*
 * Computes fin efficiency and radial temperature profiles for circular or circular-equivalent fins
 * around tubes, and the tube-skin and fin-base temperatures along a series resistance chain. A
 * caller first obtains a fin parameter m from ComputeDryFinParameter or ComputeWetFinParameter. It
 * then passes m, with the tube and equivalent-fin radii, to CalculateFinEfficiency or to the
 * temperature-distribution methods. The dry and wet profile results are each a FinTempState
 * holding base, tip and area-averaged temperature plus the fraction of fin area below the dew
 * point, and ComputeAverageFinTempDistribution blends the two. All Bessel values come from the
 * private series and polynomial approximations at the end, built on System.Math alone.
 */
using System;

namespace Renneren
{
    /// <summary>
    /// Class for calculating the tubes' surface conditions
    /// </summary>
    internal static class FinSolver
    {
        /// <summary>
        /// Fin efficiency calculation
        /// </summary>
        /// <param name="method">Fin efficiency method</param>
        /// <param name="finParameter">Fin Parameter</param>
        /// <param name="tubesOuterRadius">radius of tube outer</param>
        /// <param name="finsEquivalentRadius">radius of equivalent circular fin  </param>
        public static double CalculateFinEfficiency(FinEfficiencyMethod method, double finParameter, double tubesOuterRadius, double finsEquivalentRadius)
        {
            // Stays 0 for any method other than the three handled below, so an unhandled method
            // returns zero efficiency and raises no error.
            double efficiency = 0;
            if (method == FinEfficiencyMethod.PerrotinClodic || method == FinEfficiencyMethod.HongWebb)
            {
                // Ratio of equivalent fin radius to tube radius. At 1 (no fin) fxe becomes 0 and
                // the tanh(x)/x quotient below is 0/0, giving NaN; a zero finParameter gives NaN
                // the same way.
                double ratio = finsEquivalentRadius / tubesOuterRadius;
                // Empirical correction multiplied by ln(ratio); it depends on the fin length
                // m·r·(ratio−1) and on the radius ratio, and turns the annular fin into an
                // equivalent straight-fin length.
                double richardson = 1.0 + (0.30 + Math.Pow(finParameter * tubesOuterRadius * (ratio - 1) / 2.50, 1.50 - finsEquivalentRadius / (12.0 * tubesOuterRadius))
                                                           * (0.26 * Math.Pow(ratio, 0.30) - 0.30)) * Math.Log(ratio);
                // fxe times the tube radius is the corrected fin length L, so the efficiency below
                // is the straight-fin form tanh(mL)/(mL).
                double fxe = (ratio - 1) * richardson;
                efficiency = Math.Tanh(finParameter * fxe * tubesOuterRadius) / (finParameter * fxe * tubesOuterRadius);
                if (method == FinEfficiencyMethod.HongWebb)
                {
                    // Hong–Webb variant further multiplies by cos(0.1·mL); for mL = 2 that factor
                    // is cos(0.2) ≈ 0.980.
                    efficiency *= Math.Cos(0.1 * finParameter * fxe * tubesOuterRadius);
                }
            }
            else if (method == FinEfficiencyMethod.Analytical)
            {
                efficiency = CalculateAnalyticalFinEfficiency(finParameter, tubesOuterRadius, finsEquivalentRadius);
            }
            return efficiency;
        }
        /// <summary>
        /// Closed-form efficiency of an annular fin with an insulated tip, using modified Bessel
        /// functions of the first (I) and second (K) kind at m·r for the base and m·re for the tip.
        /// </summary>
        private static double CalculateAnalyticalFinEfficiency(double finParameter, double tubesOuterRadius, double finsEquivalentRadius)
        {
            double i_0 = BesselI0(finParameter * tubesOuterRadius);
            double i_1 = BesselI1(finParameter * tubesOuterRadius);
            double i_1e = BesselI1(finParameter * finsEquivalentRadius);
            double k_0 = BesselK0(finParameter * tubesOuterRadius);
            double k_1 = BesselK1(finParameter * tubesOuterRadius);
            double k_1e = BesselK1(finParameter * finsEquivalentRadius);

            // den is zero when finParameter is zero or the two radii are equal, so both must be
            // positive and the radii distinct.
            double num = 2.0 * tubesOuterRadius * (k_1 * i_1e - i_1 * k_1e);
            double den = finParameter * (finsEquivalentRadius * finsEquivalentRadius - tubesOuterRadius * tubesOuterRadius) * (k_0 * i_1e + i_0 * k_1e);
            return num / den;
        }
        /// <summary>
        /// Calculation of dry fin parameter 
        /// </summary>
        /// <param name="heatTransfCoeff">Heat transfer coef.</param>
        /// <param name="finConductivity">Fin thermal cond.</param>
        /// <param name="finThk">Fin Thickness</param>
        public static double ComputeDryFinParameter(double heatTransfCoeff, double finConductivity, double finThk)
        {
            // m = sqrt(2h/(k·t)); for h = 50, k = 200 and t = 0.0002 this is sqrt(100/0.04) =
            // sqrt(2500) = 50.
            return Math.Pow(2.0 * heatTransfCoeff / (finConductivity * finThk), 0.5);
        }
        /// <summary>
        /// Calulation of wet fin parameter 
        /// </summary>
        /// <param name="heatTransfCoeff">Heat transfer coef.</param>
        /// <param name="finConductivity">Fin thermal cond.</param>
        /// <param name="finThk">Fin Thickness</param>
        /// <param name="externalFluid">External fluid</param>
        /// <param name="baseFinTemp">temperature of fin base</param>
        /// <param name="pressure">Barometric press.</param>
        public static double ComputeWetFinParameter(double heatTransfCoeff, double finConductivity, double finThk,
            BaseExternalFluid externalFluid, 
            double baseFinTemp, double pressure)

        {
            // Temperature step for the central difference of saturated-air enthalpy below.
            const double delta = 0.01;
            // Specific heat is taken at the base temperature with air saturated there;
            // saturationHumidity is then reused for the two offset temperatures.
            double saturationHumidity = externalFluid.GetSaturationHumidity(baseFinTemp, pressure);
            double c_pa=externalFluid.GetSpecificHeat(baseFinTemp, saturationHumidity, pressure);

            saturationHumidity = externalFluid.GetSaturationHumidity(baseFinTemp - delta, pressure);
            double i_a1 =externalFluid.GetEnthalpy(baseFinTemp - delta, saturationHumidity, pressure);

            saturationHumidity = externalFluid.GetSaturationHumidity(baseFinTemp + delta, pressure);
            double i_a2 = externalFluid.GetEnthalpy(baseFinTemp + delta, saturationHumidity, pressure);
            
            

            // Slope of saturated enthalpy against temperature by central difference over ±delta, a
            // span of 0.02 in all.
            double deriv = (i_a2 - i_a1) / (2.0 * delta);
            // Scales the dry form 2h/(k·t) by the enthalpy slope divided by c_pa, so m exceeds its
            // dry value whenever that slope exceeds c_pa.
            return Math.Pow(2.0 * heatTransfCoeff / (finConductivity * finThk * c_pa) * deriv, 0.5);
        }
        /// <summary>
        /// Computes fin temperature distribution for dry condition
        /// </summary>
        /// <param name="radiusInner">radius of fin equival circ base</param>
        /// <param name="radiusOuter">radius of fin equival circ tip</param>
        /// <param name="finParameter">Fin parameter</param>
        /// <param name="finOuterTemp">External fluid temperature</param>
        /// <param name="finBaseTemp">temperature of fin base</param>
        public static FinTempState ComputeTempDistributionDry(double radiusInner, double radiusOuter, double finParameter,
            double finOuterTemp, double finBaseTemp, 
            double dewPointTemp, bool isWetAir)
        {
            // c_1 and c_2 make the dimensionless profile c_1·I0(mr) + c_2·K0(mr) equal 1 at
            // radiusInner and give it zero slope at radiusOuter, since c_1·I1(m·ro) − c_2·K1(m·ro)
            // = 0 when c_2 = c_1·I1/K1; that is an insulated tip.
            double i_0 = BesselI0(finParameter * radiusInner);
            double k_0 = BesselK0(finParameter * radiusInner);
            double i_1 = BesselI1(finParameter * radiusOuter);
            double k_1 = BesselK1(finParameter * radiusOuter);
            double c_1 = 1.0 / (i_0 + i_1 * k_0 / k_1);
            double c_2 = c_1 * i_1 / k_1;
            double tempSum = 0.0;
            double areaSum = 0.0;
            double wetSum = 0.0;
            const int numberDivs = 50;
            // Sums over 50 equal radial strips, each sampled at its inner radius and weighted by
            // the ring area 2πr·Δr, so radiusOuter itself is never sampled inside the loop.
            for (int i = 0; i < numberDivs; i++)
            {
                double rad = radiusInner + (radiusOuter - radiusInner) * i / numberDivs;
                double temp = TemperatureDistribution(rad, finParameter, finOuterTemp, finBaseTemp, c_1, c_2);
                double deltaRad = (radiusOuter - radiusInner) / numberDivs;
                double area = 2.0 * Math.PI * rad * deltaRad;
                tempSum += temp * area;
                areaSum += area;
                // A strip counts as wet only when it is colder than the dew point and isWetAir is
                // true; with isWetAir false the wet ratio is 0.
                if (temp < dewPointTemp & isWetAir)
                {
                    wetSum += area;
                }
            }
            // Tip temperature is evaluated separately at radiusOuter. Average and wet ratio divide
            // by the summed strip area, which is zero, giving NaN, when the two radii are equal.
            return new FinTempState(finBaseTemp, TemperatureDistribution(radiusOuter, finParameter, finOuterTemp, finBaseTemp, c_1, c_2), tempSum / areaSum, wetSum / areaSum);
        }
        /// <summary>
        /// Computes fin temperature distribution for wet condition
        /// </summary>
        public static FinTempState ComputeTempDistributionWet(
                double ri, double ro, double m_o, double T_o, double T_b, bool isWet,
                double w_a, double w_sb, double w_sdp, double T_dp,
                double i_fg = 2.50e6, double c_pa = 1006, double Le = 1.0, int numPoints = 100)
        {
            // Distribuição radial
            var radii = new double[numPoints];
            // Points include both ri and ro, so the spacing uses numPoints − 1 intervals;
            // numPoints must be at least 2 for dr to be finite.
            var dr = (ro - ri) / (numPoints - 1);

            for (var i = 0; i < numPoints; i++)
            {
                radii[i] = ri + i * dr;
            }

            // Parâmetro modificado da aleta
            var B = m_o;
            // Bt shifts the profile when condensation adds a heat sink. When isWet is false, Bt
            // stays 0 and B stays m_o, and the profile reduces to the dry solution.
            var Bt = 0.0;

            if (isWet)
            {
                // F converts a humidity difference into an equivalent temperature difference; with
                // the defaults 2.5e6/(1006·1.0) ≈ 2485.
                var F = i_fg / (c_pa * Le);
                // Saturation humidity is taken as linear in temperature between base and dew
                // point, w = K + S·T, with slope S and intercept K; T_dp must differ from T_b or S
                // divides by zero.
                var S = (w_sdp - w_sb) / (T_dp - T_b);
                var K = w_sb - S * T_b;
                // Excess of the air humidity over the linearised saturation humidity at the air
                // temperature T_o.
                var w_om = w_a - K - S * T_o;

                Bt = F * w_om / (1 + S * F);
                // Effective fin parameter grows by the factor sqrt(1 + F·S) as the latent load
                // adds to the sensible one.
                B = Math.Sqrt(m_o * m_o * (1 + F * S));
            }

            // Funções de Bessel modificadas
            var I1_rb = BesselI1(B * ro);
            var K1_rb = BesselK1(B * ro);
            var I0_ra = BesselI0(B * ri);
            var K0_ra = BesselK0(B * ri);
            // D is D_r evaluated at ri, so the profile equals T_b at the base; the I1/K1 tip terms
            // make its derivative vanish at ro.
            var D = I0_ra * K1_rb + I1_rb * K0_ra;

            var temps = new double[numPoints];
            var areaSum = 0.0;
            var tempSum = 0.0;
            var wetSum = 0.0;

            for (int i = 0; i < numPoints; i++)
            {
                double r = radii[i];
                double I0_r = BesselI0(B * r);
                double K0_r = BesselK0(B * r);
                double D_r = I0_r * K1_rb + I1_rb * K0_r;

                // At r = ri the ratio D_r/D is 1, and the expression reduces to T_o − (T_o − T_b +
                // Bt) + Bt = T_b.
                temps[i] = T_o - (T_o - T_b + Bt) * (D_r / D) + Bt;

                // Área infinitesimal
                double dA = 2 * Math.PI * r * dr;

                // Integral da temperatura
                tempSum += temps[i] * dA;

                // Integral da área total
                areaSum += dA;

                // The area colder than the dew point is returned as the ratio field.
                if (temps[i] < T_dp)
                {
                    // Unlike the dry method, no moisture flag gates this test, so the ratio is
                    // nonzero whenever part of the fin lies below T_dp, even with isWet false.
                    wetSum += dA;
                }
            }

 
            // Every point, both ends included, is weighted by 2πr·dr, so areaSum equals π(ro² −
            // ri²)·numPoints/(numPoints − 1); averages divide by that same sum.
            return new FinTempState(T_b, temps[numPoints - 1], tempSum / areaSum,
                 wetSum / areaSum);
        }

        /// <summary>
        /// Scales the dimensionless profile c_1·I0 + c_2·K0 between the air temperature (value 0)
        /// and the base temperature (value 1) at the given radius.
        /// </summary>
        private static double TemperatureDistribution(double radius, double finParameter, 
            double finOuterTemp, double finBaseTemp,
            double C1, double C2)
        {
            double i_0 = BesselI0(finParameter * radius);
            double k_0 = BesselK0(finParameter * radius);
            double expFun = C1 * i_0 + C2 * k_0;
            return finOuterTemp + expFun * (finBaseTemp - finOuterTemp);
        }

        public static FinTempState ComputeAverageFinTempDistribution(FinTempState dryFinTemp, FinTempState wetFinTemp)
        {
            // The wet solution's ratio weights the blend: ratio 0.25 with dry tip 10 and wet tip 8
            // gives 0.75·10 + 0.25·8 = 9.5. The dry state's own ratio is not read.
            double dryZoneRatio = wetFinTemp.WetZoneRatio;

            double tempBase = dryFinTemp.TempBase * (1.0 - dryZoneRatio) + wetFinTemp.TempBase * dryZoneRatio;
            double tempTip = dryFinTemp.TempTip * (1.0 - dryZoneRatio) + wetFinTemp.TempTip * dryZoneRatio;
            double tempAv = dryFinTemp.TempAverage * (1.0 - dryZoneRatio) + wetFinTemp.TempAverage * dryZoneRatio;

            return new FinTempState(tempBase, tempTip, tempAv, dryZoneRatio);
        }

        public static double ComputeTubeSkinTemperature(double externalTemp, double internalTemp,
            double innerConvectiveResistance, double outerConvectiveResistance, double conductiveResistance)
        {
            // One flux crosses inner convection, wall conduction and outer convection in series.
            double heatFlux = (internalTemp - externalTemp) / (innerConvectiveResistance + outerConvectiveResistance + conductiveResistance);
            // Adds to the external temperature the drop across outer convection and conduction.
            // For external 20, internal 5 and inner, outer, conductive resistances 1, 2, 1, the
            // flux is −15/4 = −3.75 and the result is 20 − 3.75·3 = 8.75, which also equals 5 +
            // 3.75·1.
            return externalTemp + heatFlux * (conductiveResistance + outerConvectiveResistance);
        }

        public static double ComputeFinBaseTemperature(double internalTemp, double heatFlux, double resistance)
        {
            // Subtracts the drop across the given resistance; internal 5, flux 10 and resistance
            // 0.2 give 3.
            return internalTemp - heatFlux * resistance;
        }
        private static double BesselI0(double x)
        {
            // Power series I0(x) = Σ (x²/4)^k/(k!)², truncated after 50 terms; halfX holds x²/4,
            // and each term is the previous one times x²/4 divided by i².
            double sum = 1.0;
            double term = 1.0;
            double halfX = x * x / 4.0;

            for (var i = 1; i < 50; i++)
            {
                term *= halfX / (i * i);
                sum += term;
            }

            return sum;
        }

        private static double BesselI1(double x)
        {
            // Series I1(x) = (x/2)·Σ (x²/4)^k/(k!(k+1)!), so each term gains the factor
            // x²/4/(i(i+1)); 50 terms in all, as in BesselI0.
            double sum = x / 2.0;
            double term = x / 2.0;
            double halfX = x * x / 4.0;

            for (var i = 1; i < 50; i++)
            {
                term *= halfX / (i * (i + 1));
                sum += term;
            }

            return sum;
        }

        private static double BesselK0(double x)
        {
            // Up to 2, K0 is −ln(x/2)·I0(x) plus a polynomial in x²/4; x must be positive, since
            // zero makes the log infinite and a negative value gives NaN.
            if (x <= 2.0)
            {
                var halfX = x * x / 4.0;
                var part1 = -Math.Log(x / 2.0) * BesselI0(x);
                var part2 = -0.57721566 + halfX * (0.42278420 + halfX* (0.23069756 + halfX * (0.03488590 + halfX*(0.00262698 + halfX*(0.00010750+halfX*0.00000740)))));
                return part1 + part2;
            }
            // Above 2, the decay e^−x/√x is multiplied by a polynomial in 2/x.
            var inv = 2.0 / x;
            return Math.Exp(-x) / Math.Sqrt(x) * (1.25331414 + inv* (-0.07832358 + inv* (0.02189568 + inv* (-0.01062446 + inv* (0.00587872 + inv* (-0.00251540 + inv* 0.00053208))))));
        }
        private static double BesselK1(double x)
        {
            // Same split at 2 as BesselK0: small arguments use ln(x/2)·I1(x) plus a 1/x-led
            // polynomial in x²/4, large ones e^−x/√x times a polynomial in 2/x.
            if (x <= 2.0)
            {
                var halfX = x * x / 4.0;
                var part1 = Math.Log(x / 2.0) * BesselI1(x);
                var part2 = 1.0 / x * (1.0 + halfX * (0.15443144 + halfX * (-0.67278579 + halfX * (-0.18156897 + halfX * (-0.01919402 + halfX * (-0.00110404 + halfX * (-0.00004686)))))));
                return part1 + part2;
            }
            var inv = 2.0 / x;
            return Math.Exp(-x) / Math.Sqrt(x) * (1.25331414 + inv*(0.23498619 + inv*(-0.03655620 + inv*(0.01504268 + inv*(-0.00780353 + inv*(0.00325614 + inv*(-0.00068245))))))); 
        }
    }
}
