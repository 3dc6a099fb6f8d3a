/*
 * Turns coil geometry, flow rates and fluid properties into heat-transfer coefficients, Nusselt
 * numbers, friction factors, pressure drops, effectiveness, capillary drops and superheat for a
 * finned-coil heat exchanger model. The class keeps no fields, so each method depends only on its
 * arguments and on the geometry and fluid-state objects it reads. Several methods chain. The
 * single-phase tube, bend and connection drops go through ComputeFrictionFactor, which for most
 * Reynolds numbers calls SolveColebrookWhite and its root finder. The two-phase bend drop scales
 * the Müller-Steinhagen–Heck tube drop, and the capillary drop bisects over the capillary length
 * method.
 */
using AlvaNix;
using System;
using System.Linq;

namespace Renneren
{
    /// <summary>
    /// Holds only static methods and no fields. Each correlation's coefficients are literals inside
    /// its own method, so changing one correlation leaves the others untouched.
    /// </summary>
    internal static class Correlations
    {
        /// <summary>
        /// Inverts the Colburn definition j = h·Pr^(2/3)/(Cp·G) to get h. Example: J = 0.01, Cp =
        /// 1006, GMax = 3 and Pr = 0.71 give 30.18 / 0.796 ≈ 37.9.
        /// </summary>
        internal static double ComputeDryExternalHeatTransfCoeff(double J, double Cp, double GMax, double Pr)
        {
            return J * (Cp * GMax) / Math.Pow(Pr, 2.0 / 3.0);
        }

        internal static double ComputeWetExternalHeatTransfCoeff(double J, double Cp, double GMax, double Pr, double condensateLayer)
        {
            // A NaN, zero or negative layer counts as no film, so the result then equals the dry
            // coefficient exactly.
            if (double.IsNaN(condensateLayer) || condensateLayer <= 0)
                condensateLayer = 0;

            // The film conductivity is fixed at 0.1 W/(m K) whatever the fluid. R_cond is the
            // film's conduction resistance, added in series with the dry resistance.
            double liquidConductivity = 0.1;    //W/(m K)
            double R_cond = condensateLayer / liquidConductivity; //m2.K/W
            double dryTerm = ComputeDryExternalHeatTransfCoeff(J, Cp, GMax, Pr);

            // Series combination, so a film can only lower the value. Example: dry 37.9 with a
            // 0.0001 m film (R_cond = 0.001) gives 1 / (0.0264 + 0.001) ≈ 36.5.
            return 1.0 / (1.0 / dryTerm + R_cond);
        }

        /// <summary>
        /// Gets a bare tube-bank air coefficient from a single-tube Nusselt number that combines
        /// laminar and turbulent parts, then scales it by an arrangement factor spread over the
        /// rows. Pitches are made dimensionless by the tube OD, and the streamed length D_SN is
        /// π/2·OD. The mass flux is massFlow over tubesPerRowCount·tubesPitch·tubeLength, and the
        /// Reynolds number divides it by the void factor S.
        /// </summary>
        internal static double ComputeBareExternalHeatTransfCoeff(double tubeOD, double tubesPitch, double rowsPitch, bool isInline, double rowsCount, double tubesPerRowCount, double tubeLength,
            double massFlow, double prandtlNr, double density, double conductivity, double viscosity)
        {
            // N = NL, S1 = Dp, S2 = Lp
            double A1 = tubesPitch / tubeOD;
            double A2 = rowsPitch / tubeOD;

            double A;
            double D_SN;

            if (rowsCount == 1)
            {
                // N=1 case
                double S;
                // For one row, S = 1 − π/(4·A1). With A1 = 2 this is 1 − 0.393 = 0.607.
                S = (1 - Math.PI / 4 / A1);
                D_SN = Math.PI / 2 * tubeOD;

                // Reynolds 
                double freeAreaPerRow = tubesPerRowCount * tubesPitch * tubeLength;
                double G = massFlow / freeAreaPerRow;//kg/(s.m2)
                // Dividing by S raises the Reynolds number as the tubes get closer together.
                double Re = G * D_SN / (S * viscosity);

                // Nusselt initial
                double A_P1 = 0.644 * Math.Sqrt(Re) * Math.Pow(prandtlNr, 1.0 / 3);
                double A_P2 = 0.037 * Math.Pow(Re, 0.8) * prandtlNr / (1 + 2.443 * Math.Pow(Re, -0.1) * (Math.Pow(prandtlNr, 2.0 / 3) - 1));
                // The laminar part (√Re) and the turbulent part (Re^0.8) are each passed through
                // Pow2, summed, square-rooted and offset by 0.3, so whichever part dominates at
                // the given Re sets the value.
                A = 0.3 + Math.Sqrt(A_P1.Pow2() + A_P2.Pow2());
            }
            else
            {
                // N!=1 case
                double S;
                // With several rows, a row-pitch ratio A2 below 1 puts both pitches into S as 1 −
                // π/(4·A1·A2). Otherwise S uses the transverse ratio only, as in the single-row
                // case.
                S = A2 < 1 ? (1 - Math.PI / 4 / (A1 * A2)) : (1 - Math.PI / 4 / A1);
                D_SN = Math.PI / 2 * tubeOD;

                // Reynolds
                double freeAreaPerRow = tubesPerRowCount * tubesPitch * tubeLength;
                double G = massFlow / freeAreaPerRow;//kg/(s.m2)
                double Re = G * D_SN / (S * viscosity);

                double A_P1 = 0.644 * Math.Sqrt(Re) * Math.Pow(prandtlNr, 1.0 / 3);
                double A_P2 = 0.037 * Math.Pow(Re, 0.8) * prandtlNr / (1 + 2.443 * Math.Pow(Re, -0.1) * (Math.Pow(prandtlNr, 2.0 / 3) - 1));

                double A_1 = 0.3 + Math.Sqrt(A_P1.Pow2() + A_P2.Pow2());
                // Arrangement factor. Inline banks use the pitch-ratio expression weighted by
                // S^1.5. Staggered banks use 1 + 2/(3·A2), so A2 = 1.5 gives 1.444.
                double A_2 = isInline ? 1 + 0.7 * ((A2 / A1 - 0.3) / (Math.Pow(S, 1.5) * ((A2 / A1 + 0.7).Pow2()))) : 1 + 2 / (3 * A2);

                // The first row keeps the single-tube value and every later row gets A_2. Example:
                // N = 4 and A_2 = 1.2 give (1 + 3.6)/4 = 1.15 times A_1.
                A = (1 + (rowsCount - 1) * (A_2)) / rowsCount * A_1;
            }

            // Nusselt
            double J = 0.9;
            // The Nusselt number becomes h over D_SN and is then reduced by the fixed factor J =
            // 0.9, for every arrangement and row count.
            double h = (A * conductivity / D_SN) * J;

            return h;
        }

        /// <summary>
        /// Computes (massFlowRate/minArea)·diameter/viscosity, the Reynolds number based on the
        /// mass flux through the minimum area.
        /// </summary>
        internal static double ComputeReynoldsExternal(double massFlowRate, double minArea, double diameter, double viscosity)
        {
            return massFlowRate / minArea * diameter / viscosity;
        }

        internal static double ComputeInternalHeatTransfCoeff(double nusselt, double thermalConductivity, double innerTubeDiameter)
        {
            // h = Nu·k/D, the inverse of the Nusselt number's definition.
            return nusselt * thermalConductivity / innerTubeDiameter;
        }

        /// <summary>
        /// Returns ρ·v·D/μ. ComputeNusselt calls this first, and its result picks the flow regime.
        /// </summary>
        internal static double ComputeReynoldsInternal(double density, double velocity, double tubeInnerDiameter, double viscosity)
        {
            return density * velocity * tubeInnerDiameter / viscosity;
        }

        /// <summary>
        /// Picks the tube-side Nusselt correlation by Reynolds number: below 2300 a laminar form in
        /// the Graetz number, from 2300 to 3200 a linear blend, and above 3200 a turbulent form
        /// using the Colebrook–White friction factor. finnedLength sets the Graetz number, so a
        /// shorter length gives a larger laminar Nusselt number. rugosity goes straight to the
        /// Colebrook–White solve.
        /// </summary>
        internal static (double Nusselt, InternalFlowType FlowType) ComputeNusselt(double tubeInnerDiameter, double velocity, double density, double viscosity, double Cp, double conductivity, double finnedLength, double rugosity)
        {
            // Reynolds
            double reynolds = ComputeReynoldsInternal(density, velocity, tubeInnerDiameter, viscosity);

            // Prandtl
            double prandtl = (Cp * viscosity) / conductivity;

            // Graetz
            double graetz = reynolds * prandtl * tubeInnerDiameter / finnedLength;

            double nusselt;
            double nusseltLower;
            double nusseltUpper;

            InternalFlowType flowType;

            if (reynolds < 2300) // Laminar
            {
                // 1/Gz > 0.03 means Gz < 33.3, which takes the linear form: Gz = 20 gives 4.364 +
                // 1.444 = 5.81. Gz = 100 takes the cube-root form instead: 1.953·4.64 ≈ 9.07.
                if (1.0 / graetz > 0.03)
                {
                    nusselt = 4.364 + 0.0722 * graetz;
                }
                else
                {
                    nusselt = 1.953 * Math.Pow(graetz, 1.0 / 3.0);
                }

                flowType = InternalFlowType.Laminar;
            }
            else // Turbulent
            {
                // Friction factor
                double frictionFactor = SolveColebrookWhite(reynolds, rugosity);

                // The friction factor above is solved for every non-laminar case, including
                // transition, where only the upper end of the blend uses it. Inside this branch Re
                // is already at least 2300, so only the 3200 limit separates transition from fully
                // turbulent.
                if (reynolds >= 2300 && reynolds <= 3200) // Transition
                {
                    if (1.0 / graetz > 0.03)
                    {
                        nusseltLower = 4.364 + 0.0722 * graetz;
                    }
                    else
                    {
                        nusseltLower = 1.953 * Math.Pow(graetz, 1.0 / 3.0);
                    }
                    nusseltUpper = (frictionFactor / 8) * (reynolds - 1000) * prandtl / (1 + 12.7 * Math.Sqrt(frictionFactor / 8) * (Math.Pow(prandtl, 2.0 / 3.0) - 1));
                    // The weight runs from 0 at Re 2300 to 1 at Re 3200. Re = 2750 gives 0.5, the
                    // midpoint between the laminar and turbulent values.
                    nusselt = nusseltLower + (nusseltUpper - nusseltLower) * ((reynolds - 2300) / 900.0);
                    flowType = InternalFlowType.Transition;
                }
                else // Fully Turbulent
                {
                    // Same turbulent expression as nusseltUpper, built from f/8 and (Re − 1000).
                    nusselt = frictionFactor / 8 * (reynolds - 1000) * prandtl / (1 + 12.7 * Math.Sqrt(frictionFactor / 8) * (Math.Pow(prandtl, 2.0 / 3.0) - 1));
                    flowType = InternalFlowType.Turbulent;
                }
            }

            return (nusselt, flowType);
        }

        /// <summary>
        /// Hands the Colebrook–White residual 1/√f + 2·log10(ε/3.7 + 2.51/(Re·√f)) to
        /// MathUtils.FindRoot. It passes the search range 0.0001 to 0.15 and a step of 0.00001.
        /// relativeRugosity enters only through the ε/3.7 term.
        /// </summary>
        internal static double SolveColebrookWhite(double reynolds, double relativeRugosity)
        {
            double start = 0.0001;
            double end = 0.15;
            double step = 0.00001;

            double Func(double f) => (1.0 / Math.Sqrt(f)) + 2 * Math.Log10((relativeRugosity / 3.7) + 2.51 / (reynolds * Math.Sqrt(f)));

            return Renneren.MathUtils.FindRoot(Func, start, end, step);
        }

        /// <summary>
        /// Cr = 0 reduces to 1 − e^(−NTU). Otherwise the crossflow both-unmixed approximation
        /// applies. Example: NTU = 1 and Cr = 0.5 give the exponent (1/0.5)·1·(e^(−0.5) − 1) =
        /// −0.787 and ε ≈ 0.545. NTU = 0 gives 0 in both branches.
        /// </summary>
        internal static double ComputeEffectiveness(double NTU, double Cr)
        {
            if (Cr == 0)
            {
                return 1 - Math.Exp(-NTU);
            }
            else
            {
                double NTUPower = Math.Pow(NTU, 0.22);
                double fractionTerm = Math.Exp(-Cr * Math.Pow(NTU, 0.78)) - 1;

                return 1 - Math.Exp(1 / Cr * NTUPower * fractionTerm);
            }
        }

        /// <summary>
        /// Power law j = a·Re^b with constants supplied by the caller. Example: a = 0.1, b = −0.4
        /// and Re = 1000 give 0.1·0.0631 = 0.00631.
        /// </summary>
        internal static double ComputeJFactorEmpirical(double reynolds, double a, double b)
        {
            return (a * Math.Pow(reynolds, b));
        }

        /// <summary>
        /// Fills both j-factors for the fin-and-tube geometry and returns only the validity flag
        /// from JFactor.ValidateParametersWang1996. The out values are set even when that flag is
        /// false, and the info list is dropped. Callers must check the return value to know whether
        /// the inputs were in range.
        /// </summary>
        internal static bool ComputeJFactorWang1996(GeometryCoil geometry, double reynolds, out double jFactorDry, out double jFactorWet)
        {
            // More than six rows counts as six, both in the fits and in the validation call.
            int n = Math.Min(geometry.RowsCount, 6);
            double ratio = geometry.AreaTotal / geometry.AreaTubes;

            // Four rows have their own wet fit. Every other row count uses the general fit, where
            // n appears both in the Reynolds exponent and as a separate power.
            jFactorWet = n == 4
                ? 0.29773 * Math.Pow(reynolds, -0.364) * Math.Pow(ratio, -0.168)
                : 0.4 * Math.Pow(reynolds, -0.468 + 0.04076 * n) * Math.Pow(ratio, 0.159) * Math.Pow(n, -1.261);

            // The dry fit scales fin thickness and fin pitch by TubeDc. The friction-factor fits
            // scale them by OD plus two fin thicknesses instead.
            jFactorDry = 0.164 * Math.Pow(reynolds, -0.392) *
                         Math.Pow(geometry.Fin.Thickness / geometry.TubeDc, -0.0449) *
                         Math.Pow(n, -0.0897) *
                         Math.Pow(geometry.Fin.Pitch / geometry.TubeDc, -0.212);

            var (jValid, jValidInfoList) = JFactor.ValidateParametersWang1996(reynolds, geometry.Fin.Pitch, n, geometry.Tube.OD, geometry.TubesPitch, geometry.RowsPitch);

            return jValid;
        }

        /// <summary>
        /// Follows the j-factor method's pattern: both friction factors are always assigned, and
        /// the return value is the same range check with its info list dropped.
        /// </summary>
        internal static bool ComputeFrictionFactorWang1996(GeometryCoil geometry, double reynolds, out double fDry, out double fWet)
        {
            int n = Math.Min(geometry.RowsCount, 6);
            double ratio = geometry.AreaTotal / geometry.AreaTubes;

            fWet = 28.209 * Math.Pow(reynolds, -0.5653) *
                   Math.Pow(n, -0.1026) *
                   Math.Pow(geometry.Fin.Pitch / (geometry.Tube.OD + 2 * geometry.Fin.Thickness), -1.3405) *
                   Math.Pow(ratio, -1.3343);

            fDry = 0.818 * Math.Pow(reynolds, -0.418) *
                   Math.Pow(geometry.Fin.Thickness / (geometry.Tube.OD + 2 * geometry.Fin.Thickness), -0.0104) *
                   Math.Pow(n, -0.0935) *
                   Math.Pow(geometry.Fin.Pitch / (geometry.Tube.OD + 2 * geometry.Fin.Thickness), -0.197);

            var (fValid, fValidInfoList) = JFactor.ValidateParametersWang1996(reynolds, geometry.Fin.Pitch, n, geometry.Tube.OD, geometry.TubesPitch, geometry.RowsPitch);

            return fValid;
        }

        /// <summary>
        /// Returns G²/(2ρin) times the sum of two terms. The friction term is f·A·ρin/(Amin·ρmean),
        /// and the acceleration term is (1 + σ²)(ρin/ρout − 1), where σ is the minimum-flow area
        /// over the transverse-section area. Equal inlet and outlet densities make the acceleration
        /// term zero.
        /// </summary>
        internal static double ComputeAirPressureDrop(int flowConfiguration, double tubeSpacing, double finSpacing, double heatExchangerLength, double maxAirMassFlux, double totalHeatTransferArea, double minimumFlowArea, double frictionFactor, double airDensityInlet, double airDensityOutlet)
        {
            double meanAirDensity = 0.5 * (airDensityInlet + airDensityOutlet);
            // flowConfiguration adjusts the tube spacing: 1 leaves it unchanged and 0 adds 0.5.
            double transverseSectionArea = (tubeSpacing + 0.5 * (1 - flowConfiguration)) * finSpacing * heatExchangerLength;
            double contractionExpansionFactor = minimumFlowArea / transverseSectionArea;

            return Math.Pow(maxAirMassFlux, 2) / (2 * airDensityInlet) *
                    (frictionFactor * totalHeatTransferArea * airDensityInlet / (minimumFlowArea * meanAirDensity) +
                    ((1 + contractionExpansionFactor * contractionExpansionFactor) * (airDensityInlet / airDensityOutlet - 1))
                    );
        }

        /// <summary>
        /// The ratio of row count to min(6, N) is 1 up to six rows and then grows linearly, so 12
        /// rows double the drop. The remainder is ρin·C times (G/ρin) raised by FastPow to coeffD.
        /// </summary>
        internal static double ComputeAirPressureDropFullyEmpiric(double maxAirMassFlux, double airDensityInlet, double coeffC, double coeffD, double rowsCount)
        {
            return rowsCount / Math.Min(6, rowsCount) * airDensityInlet * coeffC * (maxAirMassFlux / airDensityInlet).FastPow(coeffD);
        }

        /// <summary>
        /// The outlet humidity approaches the saturation value exponentially in h·A/(ṁ·cp).
        /// Example: a factor of 0.5 with inlet 0.010 and saturation 0.006 gives 0.008. A zero area
        /// returns the inlet value.
        /// </summary>
        internal static double ComputeOutletHumRatioFinnedSurface(double humRatioInlet, double humRatioSat, double heatTrasfCoeffWet, double massFlowRateAir, double specificHeatAir, double areaWet)
        {
            return humRatioSat + (humRatioInlet - humRatioSat) * Math.Exp(-heatTrasfCoeffWet * areaWet / (massFlowRateAir * specificHeatAir));
        }

        /// <summary>
        /// Inverts the same exponential to get the surface saturation enthalpy from known inlet and
        /// outlet enthalpies. Example: e = 0.5, h_in = 50000 and h_out = 40000 give (40000 −
        /// 25000)/0.5 = 30000.
        /// </summary>
        internal static double ComputeSatEnthaplyFinnedSurface(double enthalpyInlet, double enthalpyOutlet, double heatTrasfCoeffWet, double massFlowRateAir, double specificHeatAir, double areaWet)
        {
            double temp = Math.Exp(-heatTrasfCoeffWet * areaWet / (massFlowRateAir * specificHeatAir));

            // When the factor is near 1, the denominator 1 − e is near zero, so the inlet enthalpy
            // is returned instead of a quotient of two tiny numbers.
            if (Utils.AreSimilar(temp, 1, 0.0001, reportRelPercDiff: true, reportAbsPercDiff: true))
            {
                return enthalpyInlet;
            }

            return (enthalpyOutlet - enthalpyInlet * temp) / (1 - temp);
        }

        internal static double ComputeInternalOutletTemp(double massFlowRate, double capacity, double inletTemp, double specificHeatAvg)
        {
            // Energy balance T_out = T_in − Q/(ṁ·cp), so a positive capacity lowers the
            // temperature. Example: 1000 W on 0.1 kg/s at cp 4000 drops it by 2.5 K.
            return -capacity / (massFlowRate * specificHeatAvg) + inletTemp;
        }

        /// <summary>
        /// Computes the pressure drop across a straight section of tubing
        /// </summary>
        /// <param name="count">Number of tubes in parallel</param>
        /// <param name="length">Length of each tube through which air passes</param>
        /// <param name="id">Internal diameter of the tube</param>
        /// <param name="rugosity">Internal surface roughness- obtained from the <see cref="MaterialType.Rugosity"/> property</param>
        /// <param name="velocity">Running fluid velocity</param>
        /// <param name="reynolds">Running fluid Reynolds number</param>
        /// <param name="fluidDensity">Intermediary fluid density, which depends on the state in which it enters the connection</param>
        /// <returns></returns>
        public static double ComputeStraightTubePressureDrop(double count, double length, double id, double rugosity, double velocity, double reynolds, double fluidDensity)
        {
            // A zero count returns before the friction factor is solved.
            if (count == 0)
                return 0;

            double frictionFactor = Correlations.ComputeFrictionFactor(reynolds, rugosity);
            // Darcy–Weisbach form f·ρ·v²·L/(2·ID) per tube, multiplied by the number of parallel
            // tubes.
            return count * (frictionFactor * velocity * velocity * length * fluidDensity / (2 * id));
        }

        /// <summary>
        /// Computes the pressure drop across a bending of tubing
        /// </summary>
        /// <param name="count">Number of tubes in parallel</param>
        /// <param name="tubesPitch">Center-to-center distance between tubes- obtained from <see cref="GeometryCoil.TubesPitch"/></param>
        /// <param name="tubeOD">Outer diameter of the tube- obtained from <see cref="GeometryTube.OD"/></param>
        /// <param name="bendLength">The length of the 180º bending</param>
        /// <param name="bendID">The bending internal diameter</param>
        /// <param name="bendThickness">The bending thickness- obtained from <see cref="GeometryTube.Thickness"/></param>
        /// <param name="bendRugosity">The bending internal surface roughness- obtained from the <see cref="MaterialType.Rugosity"/> property</param>
        /// <param name="fluidDensity">Intermediary fluid density, which depends on the state in which it enters the connection</param>
        /// <param name="velocity">Running fluid velocity</param>
        /// <param name="reynolds">Running fluid Reynolds number</param>
        /// <returns></returns>
        public static double ComputeBendPressureDrop(double count, double tubesPitch, double tubeOD, double bendLength, double bendID, double bendThickness, double bendRugosity, double fluidDensity, double velocity, double reynolds)
        {
            if (count == 0)
                return 0;

            double frictionFactor = Correlations.ComputeFrictionFactor(reynolds, bendRugosity);
            // Friction along the bend length. pressDrop2 below adds a local loss of k·ρ·v²/2.
            double pressDrop1 = frictionFactor * velocity * velocity * bendLength * fluidDensity / (2 * bendID);
            // Not very important
            double pitchRatio = (tubesPitch / 2) / (tubeOD - 2 * bendThickness);
            // pitchRatio is half the tube pitch over the tube's internal diameter, and smaller
            // ratios get larger k. Example: pitch 25 mm, OD 10 mm and wall 0.5 mm give 12.5/9 =
            // 1.39, so k = 1.3.
            double k;
            if (pitchRatio < 1)
                k = 1.5;
            else if (pitchRatio < 1.5)
                k = 1.3;
            else if (pitchRatio < 2)
                k = 0.8;
            else
                k = 0.5;
            double pressDrop2 = k * velocity * velocity * fluidDensity / 2;
            double pressDrop = (pressDrop1 + pressDrop2);
            return count * pressDrop;
        }

        /// <summary>
        /// Computes the pressure drop across a connection between circuits
        /// </summary>
        /// <param name="count">Number of connections of the same kind</param>
        /// <param name="length">Length of the connection</param>
        /// <param name="id">Internal diameter of the tube</param>
        /// <param name="rugosity">Internal surface roughness- obtained from the <see cref="MaterialType.Rugosity"/> property</param>
        /// <param name="velocity">Running fluid velocity</param>
        /// <param name="reynolds">Running fluid Reynolds number</param>
        /// <param name="fluidDensity">Intermediary fluid density, which depends on the state in which it enters the connection</param>
        /// <returns></returns>
        public static double ComputeBranchConnection(double count, double length, double id, double rugosity, double velocity, double reynolds, double fluidDensity)
        {
            if (count == 0)
                return 0;

            double frictionFactor = Correlations.ComputeFrictionFactor(reynolds, rugosity);
            // Not very important
            double k = 3;
            // Friction over the connection length, plus a fixed local loss of three velocity heads
            // per connection.
            return count * (frictionFactor * velocity * velocity * length * fluidDensity / (2 * id) +
                k * velocity * velocity * fluidDensity / 2);
        }

        /// <summary>
        /// Above Re 3000 returns the Colebrook–White value, and below 2300 returns 1.5·64/Re (Re =
        /// 2300 gives 0.0417). In between it takes the Colebrook–White value and adds |cw −
        /// laminar|·(3000 − Re)/700, which is zero at 3000 and the full gap at 2300.
        /// </summary>
        public static double ComputeFrictionFactor(double reynolds, double rugosity)
        {
            // Fanning friction factor
            if (reynolds > 3000)
                return SolveColebrookWhite(reynolds, rugosity);
            if (reynolds < 2300)
                return 1.5 * (64 / reynolds);
            double cwFrictionFactor = SolveColebrookWhite(reynolds, rugosity);
            double laminarFrictionFactor = 1.5 * (64 / reynolds);
            return cwFrictionFactor + (Math.Abs(cwFrictionFactor - laminarFrictionFactor) / 700 * (3000 - reynolds));
        }

        /// <summary>
        /// Builds a flow-boiling Nusselt number from the mass flux G = ṁ/(πD²/4), the boiling
        /// number q/(G·h_fg), and the Froude and Weber numbers. The largest of cbf, zeta and cvf is
        /// scaled by a Weber and boiling-number factor of at least 1. That product multiplies a
        /// liquid-only Dittus–Boelter term.
        /// </summary>
        public static double ComputeNusseltShah2022(bool isHorizontal, bool isCO2, InternalFluidState fluidState, double heatFlux, double massFlowRate, double innerDiameter)
        {
            double massFluxRatio = massFlowRate / (Math.PI * Math.Pow(innerDiameter, 2) * 0.25);

            // ReynoldsLiquidPhase multiplies its second argument by D/μ. Passing the mass flux
            // therefore gives G(1 − x)D/μL, using the uncapped quality.
            double reynoldsL = Correlations.ReynoldsLiquidPhase(fluidState, massFluxRatio, innerDiameter);

            double density = fluidState.LiquidDensity;
            double vaporDensity = fluidState.VaporDensity;

            double hFg = fluidState.VaporLatentHeat;
            double conductivity = fluidState.LiquidThermalConductivity;
            double surfaceTension = fluidState.SurfaceTension;

            // Capping quality at 0.995 keeps (1 − x)/x above zero, so xi and psi stay positive and
            // zeta = 2/psi^0.8 stays finite.
            double quality = Math.Min(fluidState.Quality, 0.995);
            double prandtlL = fluidState.LiquidPrandtlNumber;

            double boilNumber = heatFlux / (massFluxRatio * hFg);

            // For CO2, the factor 1 + 560·Bo^0.65 is replaced by 1820·Bo^0.68.
            double cbf = isCO2 ? 1820 * Math.Pow(boilNumber, 0.68) : 1 + 560 * Math.Pow(boilNumber, 0.65);

            double froudeNumber = Math.Pow(massFluxRatio, 2) / (9.81 * innerDiameter * Math.Pow(density, 2));
            double xi = Math.Pow((1 - quality) / quality, 0.8) * Math.Sqrt(vaporDensity / density);

            // eiho is used as an exponent. A value of 1 applies the 0.38·Fr^(−0.3) factor, and 0
            // turns that factor into 1. Only horizontal tubes with a Froude number below 0.04 get
            // the correction.
            double eiho = isHorizontal && froudeNumber < 0.04 ? 1 : 0;
            double psi = Math.Pow(0.38 * Math.Pow(froudeNumber, -0.3), eiho) * xi;
            double zeta = 2 / Math.Pow(psi, 0.8);

            double cvf = cbf * (1 + 0.16 * Math.Pow(psi, -0.87));

            // Holds 0.023·Re^0.8·Pr^0.4 times k/D. The final expression divides by k/D again, so
            // the returned value is dimensionless.
            double nuLiq = 0.023 * Math.Pow(reynoldsL, 0.8) * Math.Pow(prandtlL, 0.4) * (conductivity / innerDiameter);

            // The Weber number here uses vapor density.
            double weberNumber = Math.Pow(massFluxRatio, 2) * innerDiameter / (vaporDensity * surfaceTension);

            double nusselt = Math.Max(1, 2.1 - 0.008 * weberNumber - 110 * boilNumber) * new[] { cbf, zeta, cvf }.Max()
                       * nuLiq / (conductivity / innerDiameter);
            return nusselt;
        }

        /// <summary>
        /// Evaluates a power-law flow-boiling Nusselt number. Its factors are molar mass, the
        /// boiling, Froude and Eötvös numbers, the density ratio, the log of the bulk-to-wall
        /// viscosity ratio and a reduced-pressure factor, all multiplied by fluidFactor. Density
        /// comes from fluidState.Density, not LiquidDensity.
        /// </summary>
        public static double ComputeNusseltFang2017(InternalFluidState fluidState, double heatFlux, double massFlowRate, double innerDiameter, double viscosityAtWall, double fluidFactor)
        {
            double density = fluidState.Density;
            double vaporDensity = fluidState.VaporDensity;

            double hFg = fluidState.VaporLatentHeat;
            double viscosity = fluidState.DynamicViscosity;
            double surfaceTension = fluidState.SurfaceTension;
            double molarMass = fluidState.MolarMass;
            double criticalPressure = fluidState.CriticalPressure;
            double gamma = fluidState.Pressure;

            double areaInner = Math.PI * Math.Pow(innerDiameter, 2) / 4;
            double massFluxRatio = massFlowRate / areaInner;

            double boilNumber = heatFlux / (massFluxRatio * hFg);

            double froudeNumber = Math.Pow(massFluxRatio, 2) / (9.81 * innerDiameter * Math.Pow(density, 2));

            double eotvosNumber = (9.81 * (density - vaporDensity) * Math.Pow(innerDiameter, 2)) / surfaceTension;

            double presRatio = gamma / criticalPressure;

            // Reduced-pressure factor: 1 up to p/pc = 0.43, then 1.38 − (p/pc)^1.15. At 0.43 that
            // gives 1.38 − 0.379 ≈ 1.0, so the two pieces meet and the factor falls as pressure
            // rises.
            double Fr = presRatio <= 0.43 ? 1 : 1.38 - Math.Pow(presRatio, 1.15);

            double wallViscRatio = Math.Log(viscosity / viscosityAtWall);
            // The log enters with power −1, so equal bulk and wall viscosities would divide by
            // zero. Replacing zero with 1e−6 gives a very large but finite result instead.
            if (wallViscRatio == 0)
            {
                wallViscRatio = 0.000001;
            }

            var nusselt = fluidFactor * Math.Pow(molarMass, -0.18) * Math.Pow(boilNumber, 0.98) * Math.Pow(froudeNumber, 0.48) * Math.Pow(eotvosNumber, 0.72) * Math.Pow(density / vaporDensity, 0.29) * Math.Pow(wallViscRatio, -1) * Fr;
            return nusselt;
        }

        /// <summary>
        /// Picks a mixture conductivity by quality band. Below 0.3 it is a quality-weighted average
        /// of the vapor and bulk values. From 0.3 to 0.7 it is the bulk value raised by a
        /// density-ratio factor. At 0.7 and above it is the bulk value times 1 + 1.5·x^0.8.
        /// </summary>
        public static double CalculateEffectiveConductivity(InternalFluidState fluidState)
        {
            double quality = fluidState.Quality;
            double effectiveConductivity;

            if (quality < 0.3)
            {
                effectiveConductivity = quality * fluidState.VaporThermalConductivity + (1 - quality) * fluidState.ThermalConductivity;
            }
            else if (quality < 0.7)
            {
                double densityRatio = fluidState.VaporDensity / fluidState.Density;
                // Example: x = 0.5 and a vapor-to-bulk density ratio of 0.05 give (1 + 1·0.05)^0.3
                // ≈ 1.015.
                double interpolationFactor = Math.Pow((1 + (quality / (1 - quality)) * densityRatio), 0.3);
                effectiveConductivity = fluidState.ThermalConductivity * interpolationFactor;
            }
            else
            {
                effectiveConductivity = fluidState.ThermalConductivity * (1 + 1.5 * Math.Pow(quality, 0.8));
            }

            return effectiveConductivity;
        }

        /// <summary>
        /// Computes ((1−x)/x)^0.9·(ρv/ρl)^0.5·(μl/μv)^0.1. At x = 0.5 the first factor is 1, and x
        /// = 0 gives an infinite value.
        /// </summary>
        public static double CalculateMartinelliParameterXtt(InternalFluidState fluidState, double vaporQuality)
        {
            // Note: liquidQuality = 1 - vaporQuality
            double liquidQuality = 1 - vaporQuality;
            double densityRatio = fluidState.VaporDensity / fluidState.LiquidDensity;
            double viscosityRatio = fluidState.LiquidDynamicViscosity / fluidState.VaporDynamicViscosity;

            return Math.Pow(liquidQuality / vaporQuality, 0.9) * Math.Pow(densityRatio, 0.5) * Math.Pow(viscosityRatio, 0.1);
        }

        /// <summary>
        /// Takes the velocity head G²/(2ρ) and scales it by a two-phase multiplier 1 + C·Xtt +
        /// Xtt², where C is 20 above G = 2000 and 5 otherwise. It is also scaled by a curvature
        /// factor 1.5 + 0.2·(R/D)^−0.3.
        /// </summary>
        public static double CalculateTwoPhaseBendPressureDropOLD(InternalFluidState fluidState, double massFlowRate, double vaporQuality, double innerDiameter, double bendRadius)
        {
            double massFlux = massFlowRate / (Math.PI * Math.Pow(innerDiameter, 2) * 0.25);

            double xtt = Correlations.CalculateMartinelliParameterXtt(fluidState, vaporQuality);
            double C = (massFlux > 2000) ? 20 : 5;

            double section5 = 1 + C * xtt + Math.Pow(xtt, 2);

            return (1.5 + 0.2 * Math.Pow(bendRadius / innerDiameter, -0.3)) * section5 * Math.Pow(massFlux, 2) / (2 * fluidState.Density);
        }

        /// <summary>
        /// Multiplies the Müller-Steinhagen–Heck straight-tube drop over an equivalent length by an
        /// enhancement factor. That factor is a fixed prefactor times power laws of a vapor
        /// Reynolds term, the quality term, the liquid-to-vapor density ratio and 2R/D.
        /// </summary>
        public static double CalculateTwoPhaseBendPressureDrop(InternalFluidState fluidState, double massFlowRate, double vaporQuality, double innerDiameter, double bendRadius)
        {
            const double UNITS_CONVERSION = 0.0052;
            const double A = 0.59;
            const double B = 0.22;
            const double C = 0.27;
            const double E = -0.69;

            double area = Math.PI * innerDiameter * innerDiameter / 4;

            double massFlux = massFlowRate / area;

            double flowQualityTerm = Math.Pow(massFlux * vaporQuality * innerDiameter / fluidState.VaporDynamicViscosity, A);

            // This is (1 - x)/x. x = 0 divides by zero, and x = 1 gives 0, which
            // zeroes the whole enhancement factor.
            double liquidToVaporQuality = 1 / vaporQuality - 1;
            double qualityTerm = Math.Pow(liquidToVaporQuality, B);

            double densityRatioTerm = Math.Pow(fluidState.LiquidDensity / fluidState.VaporDensity, C);

            double bendRadiusTerm = Math.Pow(2 * bendRadius / innerDiameter, E);

            double enhancementFactor = UNITS_CONVERSION * flowQualityTerm * qualityTerm * densityRatioTerm * bendRadiusTerm;

            // The equivalent length is 0.06 plus π·D/2. Example: D = 0.008 gives 0.0726.
            var length = 0.06 + 0.5 * innerDiameter * Math.PI;

            return ComputePressDropTubeMullerSteinhagenHeck(fluidState, massFlowRate, vaporQuality, innerDiameter, length) * enhancementFactor;
        }

        /// <summary>
        /// Computes pressure gradients as if the whole mass flux were all liquid (A) and all vapor
        /// (B), using 64/Re below Re 2000 and 0.3164·Re^−0.25 above. It blends them as (A + 2(B −
        /// A)x)(1 − x)^(1/3) + B·x³, which equals A at x = 0 and B at x = 1, then multiplies by
        /// length.
        /// </summary>
        public static double ComputePressDropTubeMullerSteinhagenHeck(InternalFluidState internalFluidState, double massFlowRate, double vaporQuality, double innerDiameter, double length)
        {
            double massFlux = massFlowRate / (Math.PI * innerDiameter * innerDiameter * 0.25);

            double reLiquid = massFlux * innerDiameter / internalFluidState.LiquidDynamicViscosity;
            double reVapour = massFlux * innerDiameter / internalFluidState.VaporDynamicViscosity;

            double friLiquid = reLiquid < 2000 ? 64 / reLiquid : 0.3164 * Math.Pow(reLiquid, -0.25);
            double friVapour = reVapour < 2000 ? 64 / reVapour : 0.3164 * Math.Pow(reVapour, -0.25);

            double liqDpPerLength = friLiquid * (massFlux * massFlux) / (2 * internalFluidState.LiquidDensity * innerDiameter);
            double vapDpPerLength = friVapour * (massFlux * massFlux) / (2 * internalFluidState.VaporDensity * innerDiameter);

            double pressureDrop = (liqDpPerLength + 2 * (vapDpPerLength - liqDpPerLength) * vaporQuality)
                                  * Math.Pow(1 - vaporQuality, 1.0 / 3)
                                  + vapDpPerLength * Math.Pow(vaporQuality, 3);

            return pressureDrop * length;
        }

        /// <summary>
        /// Bisects the capillary pressure drop between 0 and condPress − evapPress − pressDropHe.
        /// It stops when GetCapillarsLengthZilioLongo returns a length within 1 of capillarsLength,
        /// or after 100 tries. The first try is 3·pressDropHe rather than the midpoint.
        /// </summary>
        public static double GetCapillarsPressureDropZilioLongo(double evapPress, double condPress, double pressDropHe, double capillarsLength, double massFlowRate, int circuitsCount,
            double capillarsInternalDiameter, double liquidViscosity, double vaporViscosity, double vaporQuality, double specificVolume)
        {
            double minimumPressureDrop = 0;
            double maximumPressureDrop = condPress - evapPress - pressDropHe;
            double pressureDropCap = pressDropHe * 3;    // Initial guess

            int iter = 0;
            double length;
            double guessPressureDrop;
            do
            {
                guessPressureDrop = pressureDropCap;
                // A computed length shorter than the target raises the lower bound, so a longer
                // capillary is matched by a larger drop.
                length = GetCapillarsLengthZilioLongo(evapPress, condPress, pressDropHe, pressureDropCap, massFlowRate, circuitsCount, capillarsInternalDiameter, liquidViscosity, vaporViscosity, vaporQuality, specificVolume);

                if (length < capillarsLength)
                    minimumPressureDrop = pressureDropCap;
                else
                    maximumPressureDrop = pressureDropCap;

                pressureDropCap = (minimumPressureDrop + maximumPressureDrop) / 2;

                iter++;
            }
            while (Math.Abs(length - capillarsLength) > 1 && iter < 100);

            // A run that ends outside the length tolerance reports NaN here.
            if (Math.Abs(length - capillarsLength) > 1) // Cannot converge
            {
                return double.NaN;
            }

            // Returns the drop actually tested in the last pass, not the new midpoint computed
            // after it.
            return guessPressureDrop;
        }

        /// <summary>
        /// Computes the capillary length for a given drop. The diameter is divided by 1000, and the
        /// area by a further 1e6. Pressure sums are multiplied by 100000, and the mass flow is
        /// split evenly over circuitsCount.
        /// </summary>
        internal static double GetCapillarsLengthZilioLongo(double evapPress, double condPress, double pressDropHe, double pressDropCapillar, double massFlowRate, int circuitsCount,
            double capillarsInternalDiameter, double liquidViscosity, double vaporViscosity, double vaporQuality, double specificVolume)
        {
            double massFlowRateCap = massFlowRate / circuitsCount;
            double capillarsArea = Math.PI * Math.Pow(capillarsInternalDiameter / 2, 2) / 1000000;   //m²
            double capillarsPressureOutBar = (evapPress + pressDropHe + pressDropCapillar) * 100000;

            // FLASH RATE calculation
            double k = 163000 / Math.Pow(capillarsPressureOutBar, 0.72);
            double z = condPress / capillarsPressureOutBar * 100000;
            // k falls with the outlet pressure to the power 0.72. Combined with the pressure ratio
            // z, it gives u, which the three length terms below depend on.
            double u = k * z / (1 + k * (z - 1));

            double massFlux = massFlowRateCap / capillarsArea;  // kg / (s.m²)
            double gOut = massFlux * Math.Sqrt(specificVolume / capillarsPressureOutBar);
            // The quality-weighted harmonic mean of the phase viscosities.
            // Example: x = 0.1, μv = 1e-5, μl = 2e-4 gives 1 / (1e4 + 4500) ≈ 6.9e-5.
            double mixtureViscosity = 1.0 / (vaporQuality / vaporViscosity + (1 - vaporQuality) / liquidViscosity);
            // Friction factor 0.23·Re^−0.216, using the mixture viscosity and the diameter divided
            // by 1000.
            double fLip = 0.23 * Math.Pow(massFlux * capillarsInternalDiameter / 1000 / mixtureViscosity, -0.216);

            double capillarsPressure = (evapPress + pressDropHe) / capillarsPressureOutBar * 100000;
            double term1 = 2 * capillarsInternalDiameter / 1000 / fLip * Math.Log(capillarsPressure / (u + (1 - u) * capillarsPressure));
            double term2 = 2 * (capillarsInternalDiameter / 1000 / (fLip * gOut * gOut * (1 - u)));
            double term3 = capillarsPressure - 1 - (u / (1 - u)) * Math.Log(u + (1 - u) * capillarsPressure);
            // The length is the log term minus the mass-flux term times the pressure expression
            // term3.
            double lengthM = term1 - term2 * term3;

            // Scaled by 1000, the same units as capillarsLength and the tolerance of 1 in the
            // bisection.
            return lengthM * 1000;
        }

        /// <summary>
        /// Computes the Reynolds number of only the liquid phase.
        /// </summary>
        /// <param name="fluidState">Fluid state providing the vapour quality and the liquid dynamic viscosity</param>
        /// <param name="totalMassFlowRate">Total mass flow rate</param>
        /// <param name="innerDiameter">The internal diameter</param>
        /// <returns></returns>
        public static double ReynoldsLiquidPhase(InternalFluidState fluidState, double totalMassFlowRate, double innerDiameter)
        {
            // Multiplies the given flow by (1 − x)·D/μL. With a mass flux, as
            // ComputeNusseltShah2022 passes, this is the liquid-only Reynolds number.
            return totalMassFlowRate * (1 - fluidState.Quality) * innerDiameter / fluidState.LiquidDynamicViscosity;
        }

        /// <summary>
        /// Computes the Reynolds number of only the vapour phase.
        /// </summary>
        /// <param name="fluidState">Fluid state providing the vapour quality and the vapour dynamic viscosity</param>
        /// <param name="totalMassFlowRate">Total mass flow rate</param>
        /// <param name="innerDiameter">The internal diameter</param>
        /// <returns></returns>
        public static double ReynoldsVaporPhase(InternalFluidState fluidState, double totalMassFlowRate, double innerDiameter)
        {
            // Vapor counterpart of the liquid method: flow·x·D/μv.
            return totalMassFlowRate * (fluidState.Quality) * innerDiameter / fluidState.VaporDynamicViscosity;
        }

        /// <summary>
        /// Finds the temperature at which getHG(pressure, T) reaches hOut and returns it minus
        /// tDew. It first expands a bracket upward from tDew, then bisects. An enthalpy at or below
        /// hSatVap returns 0.
        /// </summary>
        public static double ComputeSuperheating(double hOut, double pressure, double hSatVap, double tDew, Func<double, double, double> getHG, double enthalpyTol = 50, int maxExpand = 50)
        {
            // hOut < hg?
            if (hOut <= hSatVap)
            {
                return 0.0;     // two-phase or saturated
            }

            // 1) Bracket:   lo  = tDew         (always inside two-phase region → hgLo < hOut)
            //               hi  = tDew + 60°C  (start value; expand if necessary)
            double lo = tDew;
            double hi = tDew + 60.0;
            int expand = 0;

            // The bracket grows by 50 K per pass while hg at hi is still below hOut, at most
            // maxExpand times. With 50 expansions, hi can reach tDew + 2560.
            while (getHG(pressure, hi) < hOut && expand++ < maxExpand)
            {
                lo = hi;                    // now hgLo < hOut
                hi += 50.0;                 // enlarge bracket by 50 K
            }

            // 2) Bisection
            double mid = 0.0;
            for (int i = 0; i < 100; ++i)
            {
                mid = 0.5 * (lo + hi);
                double hgMid = getHG(pressure, mid);

                // Stops once hg is within enthalpyTol of hOut (50 by default). Otherwise the loop
                // ends after 100 halvings and keeps the last midpoint. Example: with tDew = 5, a
                // first midpoint of 35 already within tolerance returns 30 K.
                if (Math.Abs(hgMid - hOut) < enthalpyTol)
                    break;

                if (hgMid < hOut)
                    lo = mid;               // root lies in the superheated part
                else
                    hi = mid;
            }

            // 3) superheating in K
            return mid - tDew;
        }

        /// <summary>
        /// Computes a crossflow tube-bank pressure drop as 0.55·V·N·ρ·Wmax². V comes from the
        /// transverse and longitudinal pitch ratios, the approach velocity w_f and a wall-to-bulk
        /// viscosity correction.
        /// </summary>
        public static double ComputeBareTubesInternalPressureDrop(double tubesPitch, double rowsPitch, double tubeOD, double rowsCount, bool isInline,
            double w_f, double density, double viscosity, double viscosityWall)
        {
            // Calculate central factors
            double B, D;
            double A1 = tubesPitch / tubeOD;
            double A2 = rowsPitch / tubeOD;
            // A3 is the diagonal pitch ratio.
            double A3 = Math.Sqrt(Math.Pow(A1 / 2, 2) + Math.Pow(A2, 2));
            double Wmax;
            // The maximum velocity is in the transverse gap for inline banks, or when A2 ≥ ½√(2A1
            // + 1); otherwise it is in the diagonal gap. Example: A1 = 2 in the first case gives
            // Wmax = 2·w_f.
            if (isInline || A2 >= 0.5 * Math.Sqrt(2 * A1 + 1))
                Wmax = A1 / (A1 - 1) * w_f; // m/s
            else
                Wmax = A1 / (2 * (A3 - 1)) * w_f; // m/s

            // Reynolds considered
            double Re = Wmax * tubeOD * density / viscosity;
            // Both weights rise towards 1 with Re: Re = 5000 gives fi = 1 − e^−3 = 0.950 and fi2 =
            // 1 − e^−5.2 = 0.994. Inline banks use fi and staggered banks use fi2.
            double fi = 1 - Math.Exp(-((Re + 1000) / 2000));
            double fi2 = 1 - Math.Exp(-((Re + 200) / 1000));

            double C, f, F;

            if (isInline)
            {
                C = 879.645943005142 * (Math.Pow(Math.Sqrt(A2) - 0.6, 2) + 0.75) / ((4 * A1 * A2 - Math.PI) * Math.Pow(A1, 1.6)) / Re;
                f = ((0.22 + 1.2 * Math.Pow(1 - 0.94 / A2, 0.6) / Math.Pow(A1 - 0.85, 1.3)) * Math.Pow(10, 0.47 * (A2 / A1 - 1.5)) + 0.03 * (A1 - 1) * (A2 - 1)) / Math.Pow(Re, 0.1 * (A2 / A1));
                F = 1 / (A1 * A1);
            }
            else
            {
                if (A2 < 0.5 * Math.Sqrt(2 * A1 + 1))
                {
                    D = 879.645943005142 * (Math.Pow(Math.Sqrt(A2) - 0.6, 2) + 0.75) / ((4 * A1 * A2 - Math.PI) * Math.Pow(A3, 1.6));

                    F = Math.Pow(2 * (A3 - 1) / (A1 * (A1 - 1)), 2);
                }
                else
                {
                    D = 879.645943005142 * (Math.Pow(Math.Sqrt(A2) - 0.6, 2) + 0.75) / ((4 * A1 * A2 - Math.PI) * Math.Pow(A1, 1.6));

                    F = 1 / (A1 * A1);
                }

                // C is D divided by Re. The f below falls with Re^0.25.
                C = D / Re;

                f = (2.5 + 1.2 / Math.Pow(A1 - 0.85, 1.08) + 0.4 * Math.Pow(A2 / A1 - 1, 3) - 0.01 * Math.Pow(A1 / A2 - 1, 3)) / Math.Pow(Re, 0.25);
            }

            B = Math.Pow(viscosityWall / viscosity, 0.57 / Math.Pow(((4 * A1 * A2 / Math.PI - 1) * Re), 0.25));
            double NCoef = Math.Pow(viscosityWall / viscosity, 0.14);

            double Csigma, Dsigma;
            // Under ten rows, the viscosity exponent carries (N/10)^0.25 and Dsigma adds F·(1/N −
            // 0.1). At N = 10 these equal B and 0, so the two branches meet.
            if (rowsCount < 10)
            {
                Csigma = Math.Pow(viscosityWall / viscosity, 0.57 * Math.Pow(rowsCount / 10, 0.25) / Math.Pow(((4 * A1 * A2 / Math.PI - 1) * Re), 0.25));
                Dsigma = F * (1 / rowsCount - 0.1);
            }
            else
            {
                Csigma = B;
                Dsigma = 0;
            }

            double V;
            if (isInline)
                V = C * Csigma + (f * NCoef + Dsigma) * fi;
            else
                V = C * Csigma + (f * NCoef + Dsigma) * fi2;

            double Nl = rowsCount;

            return 0.55 * V * Nl * density * Math.Pow(Wmax, 2);
        }


        /// <summary>
        /// Chooses a convective, a film or a combined expression by comparing tempHeating with two
        /// limits that depend on zTerm = ((1/x) − 1)^0.8·(p/pc)^0.4. tempHeating is x·G over
        /// √(g·D·ρv·(ρl − ρv)). The liquid Reynolds number uses averageQuality, while zTerm and
        /// tempHeating use fluidState.Quality.
        /// </summary>
        public static double ComputeHeatTransferBoilingShah2018(InternalFluidState fluidState, double massFlowRate, double innerDiameter, double averageQuality)
        {
            double massFlux = massFlowRate / (Math.PI * Math.Pow(innerDiameter, 2) * 0.25);
            double reLiq = massFlux * (1 - averageQuality) * innerDiameter / fluidState.LiquidDynamicViscosity;

            double pr = fluidState.Pressure / fluidState.CriticalPressure;

            double nuDittusBoelter = 0.023 * Math.Pow(reLiq, 0.8) * Math.Pow(fluidState.LiquidPrandtlNumber, 0.4) * fluidState.LiquidThermalConductivity / innerDiameter;

            double zTerm = Math.Pow((1 / fluidState.Quality) - 1, 0.8) * Math.Pow(pr, 0.4);

            double nusselt;

            double tempHeating = fluidState.Quality * massFlux / Math.Pow(9.81 * innerDiameter * fluidState.VaporDensity * (fluidState.LiquidDensity - fluidState.VaporDensity), 0.5);

            // For zTerm = 1 the upper limit is 0.98·1.263^−0.62 ≈ 0.848 and the lower limit is
            // 0.95/(1.254 + 2.27) ≈ 0.270. Values between the two take the sum of both
            // expressions.
            if (tempHeating >= 0.98 * Math.Pow(zTerm + 0.263, -0.62))
            {
                nusselt = nuDittusBoelter * (1 + 3.8 / Math.Pow(zTerm, 0.95)) * Math.Pow(fluidState.LiquidDynamicViscosity / (14 * fluidState.VaporDynamicViscosity), 0.0058 + 0.557 * pr);
            }
            else if (tempHeating <= 0.95 * Math.Pow(1.254 + 2.27 * Math.Pow(zTerm, 1.249), -1))
            {
                nusselt = 1.32 * Math.Pow(reLiq, -1d / 3) * Math.Pow(fluidState.LiquidDensity * (fluidState.LiquidDensity - fluidState.VaporDensity) * 9.81 * Math.Pow(fluidState.LiquidThermalConductivity, 3) / Math.Pow(fluidState.LiquidDynamicViscosity, 2), 1d / 3);
            }
            else
            {
                double eh_cb = nuDittusBoelter * (1 + 3.8 / Math.Pow(zTerm, 0.95)) * Math.Pow(fluidState.LiquidDynamicViscosity / (14 * fluidState.VaporDynamicViscosity), 0.0058 + 0.557 * pr);
                double nu_fb = 1.32 * Math.Pow(reLiq, -1d / 3) * Math.Pow(fluidState.LiquidDensity * (fluidState.LiquidDensity - fluidState.VaporDensity) * 9.81 * Math.Pow(fluidState.LiquidThermalConductivity, 3) / Math.Pow(fluidState.LiquidDynamicViscosity, 2), 1d / 3);
                nusselt = eh_cb + nu_fb;
            }

            return nusselt;
        }
    }
}
