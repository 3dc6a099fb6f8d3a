using AlvaNix;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Renneren
{
    /// <summary>
    /// Represents all of the geometric characteristics of a coil.
    /// This class contains also some geometric calculations.
    /// </summary>
    class GeometryCoil
    {
        #region Properties

        #region Base Configuration
        /// <summary>
        /// Gets the configuration of the tubes.
        /// </summary>
        public TubesArrangement Configuration { get; }

        /// <summary>
        /// Gets the direction of the air flow.
        /// </summary>
        public FlowDirectionType FlowDirection { get; }

        /// <summary>
        /// Gets the tubes length, counting only the parts that have finned surface. [m]
        /// </summary>
        public double FinnedLength { get; }
        #endregion

        #region Tubes pattern
        /// <summary>
        /// Gets the distance between the tubes of the same row (bundle-to-bundle tubes distance). [m]
        /// </summary>
        public double TubesPitch { get; }

        /// <summary>
        /// Gets the number of tubes per row.
        /// </summary>
        public int TubesPerRowCount { get; }

        /// <summary>
        /// Gets the number of rows.
        /// </summary>
        public int RowsCount { get; }

        /// <summary>
        /// Gets the spacing between the rows (bundle-to-bundle distance). [m]
        /// </summary>
        public double RowsPitch { get; }
        #endregion

        #region Circuits configuration
        /// <summary>
        /// Gets the set of possible circuit combinations computed by the full search algorithm. It only contains the admissible ones.
        /// </summary>
        public IEnumerable<CircuitCombination> PossibleCircs { get; }

        /// <summary>
        /// Gets the configuration of the circuits.
        /// </summary>
        public CircuitCombination Circuit { get; }

        /// <summary>
        /// Gets whether a high efficiency circuit needs to be used.
        /// </summary>
        public bool IsHighEfficiencyCircuit { get; }
        #endregion

        #region Headers and Connections
        /// <summary>
        /// Gets the total number of headers.
        /// </summary>
        public int HeadersCount => OutletsCount + InletsCount;

        /// <summary>
        /// Gets the total number of connections.
        /// </summary>
        public int ConnectionsCount => InletsConnCount + OutletsConnCount;

        /// <summary>
        /// Gets whether the tubes have a collar or not.
        /// </summary>
        public bool HasCollar { get; }

        /// <summary>
        /// Gets whether the fins are present or the tube are bare.
        /// </summary>
        public bool IsBareTubes { get; }
        #endregion

        #region Computed geometry properties
        /// <summary>
        /// Gets the radius of the equivalent fin. [m]
        /// </summary>
        public double FinEquivalentRadius { get; }

        /// <summary>
        /// Gets the collar diameter. [m]
        /// </summary>
        public double TubeDc { get; }

        /// <summary>
        /// Gets the fins surface area. [m2]
        /// </summary>
        public double AreaFins { get; }

        /// <summary>
        /// Gets the tubes surface area (taking also into account any collar). [m2]
        /// </summary>
        public double AreaTubes { get; }

        /// <summary>
        /// Gets the tubes surface area (without considering the collars). [m2]
        /// </summary>
        public double AreaTubesInner { get; }

        /// <summary>
        /// Gets the total surface area (both tubes and fins are considered). [m2]
        /// </summary>
        public double AreaTotal => AreaFins + AreaTubes;

        /// <summary>
        /// Gets the method used for the computation of j Factors.
        /// </summary>
        public JFactorMethod JFactorMethod { get; }

        /// <summary>
        /// Gets the internal side fouling factor. [(m2 • K)/W]
        /// </summary>
        internal double InternalFoulingFactor { get; set; }

        /// <summary>
        /// Gets the external side fouling factor. [(m2 • K)/W]
        /// </summary>
        internal double ExternalFoulingFactor { get; set; }
        #endregion

        #region Subcomponents
        /// <summary>
        /// Gets the curve interpolators that are needed to compute fin efficiency.
        /// </summary>
        public FinsEmpiricalCoeff FinsCoeff { get; }

        /// <summary>
        /// Gets the fin.
        /// </summary>
        public Fin Fin { get; }

        /// <summary>
        /// Gets the tube.
        /// </summary>
        public Pipe Tube { get; }

        /// <summary>
        /// Gets the bend.
        /// </summary>
        public Bend Bend { get; }

        /// <summary>
        /// Gets the part of the tube which passes through the whole set of finned tubes.
        /// </summary>
        public Leg Leg { get; }

        #region Headers
        /// <summary>
        /// Gets the total number of inlet headers.
        /// </summary>
        public int InletsCount { get; }

        /// <summary>
        /// Gets the inlet header
        /// </summary>
        public Pipe InletHeader { get; }

        /// <summary>
        /// Gets the total number of inlet connections.
        /// </summary>
        public int InletsConnCount { get; }

        /// <summary>
        /// Gets the inlet connection.
        /// </summary>
        public Pipe InletConnection { get; }

        /// <summary>
        /// Gets the total number of outlet headers.
        /// </summary>
        public int OutletsCount { get; }

        /// <summary>
        /// Gets the outlet header.
        /// </summary>
        public Pipe OutletHeader { get; }

        /// <summary>
        /// Gets the total number of outlet connections.
        /// </summary>
        public int OutletsConnCount { get; }

        /// <summary>
        /// Gets the outlet connection.
        /// </summary>
        public Pipe OutletConnection { get; }
        #endregion

        #region Capillars
        /// <summary>
        /// Gets the capillars category.
        /// </summary>
        public (double Diameter, double Length)[] CapillarsInfo { get; }

        /// <summary>
        /// Gets the minimum capillars length. [m]
        /// </summary>
        public double MinCapillarsLength { get; }

        /// <summary>
        /// Gets the internal specific heat transfer area. [m2/m3]
        /// </summary>
        public double CircuitFactor { get; }
        #endregion
        #endregion

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="GeometryCoil"/> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="flowDirection">The flow direction of the external fluid.</param>
        /// <param name="finnedLength">Length of the finned part of the tube. [m]</param>
        /// <param name="tubeOD">Tube outer diameter. [m]</param>
        /// <param name="tubesPitch">Distance (as tubes distance) between tubes of the same row. [m]</param>
        /// <param name="tubesPerRowCount">Tubes per row count.</param>
        /// <param name="rowsPitch">Distance between rows (as bundles distance). [m]</param>
        /// <param name="rowsCount">The rows count.</param>
        /// <param name="circuit">Configuration of the circuits.</param>
        /// <param name="possibleCircs">The admissible circuit combinations.</param>
        /// <param name="isHighEfficiencyCircuit">Whether the coil is designed with the aim of having a high efficency circuit</param>
        /// <param name="inletsCount">The total number of inlet headers.</param>
        /// <param name="outletsCount">The total number of outlet headers.</param>
        /// <param name="inletsConnCount">The inlet connections count.</param>
        /// <param name="outletsConnCount">The outlet connections count.</param>
        /// <param name="hasCollar">Whether the tubes have a collar (collar: a tubolar part that supports the fin).</param>
        /// <param name="isBareTubes">Whether the the fins are present or the tube are bare.</param>
        /// <param name="finThk">Fin thickness. [m]</param>
        /// <param name="finPitch">Fin pitch. [m]</param>
        /// <param name="finConductivity">Fin conductivity. [W/(m • K)]</param>
        /// <param name="finsShape">Eventual fin shape.</param>
        /// <param name="tubeThk">Tubes thickness. [m]</param>
        /// <param name="tubeConductivity">Tube conductivity. [W/(m • K)]</param>
        /// <param name="tubeRugosity">Tube rugosity. [m]</param>
        /// <param name="bendThk">Bend thickness.</param>
        /// <param name="bendRugosity">Bend rugosity. [m]</param>
        /// <param name="legThk">Leg thickness. [m]</param>
        /// <param name="legRugosity">Leg rugosity. [m]</param>
        /// <param name="inletHeaderOD">Inlet header outer diameter. [m]</param>
        /// <param name="inletHeaderThk">Inlet header thickness. [m]</param>
        /// <param name="inletHeaderConductivity">Inlet header conductivity. [W/(m * K)]</param>
        /// <param name="inletHeaderRugosity">Inlet header rugosity. [m]</param>
        /// <param name="inletHeaderLength">Inlet header length. [m]</param>
        /// <param name="inletConnectionLength">Inlet connections length. [m]</param>
        /// <param name="outletHeaderOD">Outlet header outer diameter. [m]</param>
        /// <param name="outletHeaderThk">Outlet header thickness. [m]</param>
        /// <param name="outletHeaderConductivity">Outlet header conductivity. [W/(m * K)]</param>
        /// <param name="outletHeaderRugosity">Outlet header rugosity. [m]</param>
        /// <param name="outletHeaderLength">Outlet header length. [m]</param>
        /// <param name="outletConnectionLength">Outlet connections length. [m]</param>
        /// <param name="capillarsInfo">The capillar information.</param>
        /// <param name="minCapillarsLength">Minimum length for the capillar tubes. [m]</param>
        /// <param name="jFactorMethod">The method for computation of j factors for dry and wet side.</param>
        /// <param name="aDry">Parameters A for correlations for the computation of dry j factor.</param>
        /// <param name="bDry">Parameters B for correlations for the computation of dry j factor.</param>
        /// <param name="cDry">Parameters C for correlations for the computation of dry j factor.</param>
        /// <param name="dDry">Parameters D for correlations for the computation of dry j factor.</param>
        /// <param name="aWet">Parameters A for correlations for the computation of wet j factor.</param>
        /// <param name="bWet">Parameters B for correlations for the computation of wet j factor.</param>
        /// <param name="cWet">Parameters C for correlations for the computation of wet j factor.</param>
        /// <param name="dWet">Parameters D for correlations for the computation of wet j factor.</param>
        /// <param name="extFoulingFactor">External fouling factor. [(m2 • K)/W]</param>
        /// <param name="intFoulingFactor">Internal fouling factor. [(m2 • K)/W]</param>
        /// <param name="isBiphaseCoil">Whether of biphase kind.</param>
        public GeometryCoil(TubesArrangement configuration, FlowDirectionType flowDirection, double finnedLength, double tubeOD, double tubesPitch, int tubesPerRowCount, double rowsPitch, int rowsCount, CircuitCombination circuit, IEnumerable<CircuitCombination> possibleCircs, bool isHighEfficiencyCircuit,
                            int inletsCount, int outletsCount, int inletsConnCount, int outletsConnCount, bool hasCollar, bool isBareTubes,
                            double finThk, double finPitch, double finConductivity, FinsShape finsShape,
                            double tubeThk, double tubeConductivity, double tubeRugosity,
                            double bendThk, double bendRugosity,
                            double legThk, double legRugosity,
                            double inletHeaderOD, double inletHeaderThk, double inletHeaderConductivity, double inletHeaderRugosity, double inletHeaderLength, double inletConnectionLength,
                            double outletHeaderOD, double outletHeaderThk, double outletHeaderConductivity, double outletHeaderRugosity, double outletHeaderLength, double outletConnectionLength,
                            (double Diameter, double Length)[] capillarsInfo, double minCapillarsLength, JFactorMethod jFactorMethod, double aDry, double bDry, double cDry, double dDry,
                            double aWet, double bWet, double cWet, double dWet, double extFoulingFactor, double intFoulingFactor, bool isBiphaseCoil)
        {
            Configuration = configuration;
            FlowDirection = flowDirection;
            FinnedLength = finnedLength;
            TubesPitch = tubesPitch;
            TubesPerRowCount = tubesPerRowCount;
            RowsPitch = rowsPitch;
            Circuit = circuit;
            PossibleCircs = possibleCircs;
            IsHighEfficiencyCircuit = isHighEfficiencyCircuit;
            RowsCount = rowsCount;
            InletsCount = inletsCount;
            OutletsCount = outletsCount;
            InletsConnCount = inletsConnCount;
            OutletsConnCount = outletsConnCount;
            HasCollar = hasCollar;
            IsBareTubes = isBareTubes;
            JFactorMethod = jFactorMethod;
            ExternalFoulingFactor = extFoulingFactor;
            InternalFoulingFactor = intFoulingFactor;

            // Inline tubes use the inline fin-radius formula; every other arrangement falls to the
            // staggered one, so the ZellerGrewe method is never chosen from here.
            FinEquivalentRadius = ComputeFinEquivalentRadius(rowsPitch, tubesPitch, configuration);

            // The collar adds one fin thickness on each side of the tube, but only when there is
            // both a collar and a fin. Example: OD 9.5 mm and fin 0.12 mm give Dc 9.74 mm.
            TubeDc = hasCollar && !isBareTubes ? tubeOD + 2 * finThk : tubeOD;

            // This is the fraction of tube positions left empty. It must run after RowsCount and
            // TubesPerRowCount are assigned, and the 1.0 forces floating-point division. A zero
            // rows or tubes count yields NaN or Infinity. Example: 4 empty of 4 × 24 = 96
            // positions gives 0.0417, so the areas are scaled by 0.958.
            var emptyPercentage = circuit.EmptyTubesCount / (RowsCount * TubesPerRowCount * 1.0);
            AreaFins = ComputeAreaFins(isBareTubes, TubeDc, tubesPitch, rowsPitch, finnedLength, tubesPerRowCount, rowsCount, finPitch) * (1 - emptyPercentage);
            AreaTubes = ComputeAreaTubes(TubeDc, finnedLength, tubesPerRowCount, rowsCount) * (1 - emptyPercentage);
            // The inner surface uses the bore diameter OD − 2·thickness, so the collar is never
            // included here.
            AreaTubesInner = ComputeAreaTubes((tubeOD - 2 * tubeThk), finnedLength, tubesPerRowCount, rowsCount) * (1 - emptyPercentage);

            Fin = new Fin(finThk, finPitch, finConductivity, finsShape);
            FinsCoeff = new FinsEmpiricalCoeff(aDry, bDry, cDry, dDry, aWet, bWet, cWet, dWet);

            Tube = new Pipe(tubeOD, tubeThk, tubeConductivity, finnedLength, tubeRugosity);
            // The bend length is a fixed 0.08 m plus π·(tubesPitch/2)/2. Example: a 25 mm pitch
            // gives 0.08 + 0.0196 = 0.0996 m.
            Bend = new Bend(tubeOD, bendThk, 0.08 + Math.PI * (tubesPitch / 2.0) / 2.0, bendRugosity);
            Leg = new Leg(tubeOD, legThk, 0.08, legRugosity);

            InletHeader = new Pipe(inletHeaderOD, inletHeaderThk, inletHeaderConductivity, inletHeaderLength, inletHeaderRugosity);
            // Connections reuse the header diameter, thickness, conductivity and rugosity; only
            // the length differs.
            InletConnection = new Pipe(inletHeaderOD, inletHeaderThk, inletHeaderConductivity, inletConnectionLength, inletHeaderRugosity);

            OutletHeader = new Pipe(outletHeaderOD, outletHeaderThk, outletHeaderConductivity, outletHeaderLength, outletHeaderRugosity);
            OutletConnection = new Pipe(outletHeaderOD, outletHeaderThk, outletHeaderConductivity, outletConnectionLength, outletHeaderRugosity);

            CapillarsInfo = capillarsInfo;
            MinCapillarsLength = minCapillarsLength;

            // This must stay last: it reads Circuit, TubesPerRowCount, RowsCount and
            // IsHighEfficiencyCircuit, which are assigned above.
            CircuitFactor = ComputeCircuitFactor(isBiphaseCoil);
        }

        /// <summary>
        /// Computes the minimum face area between two adjacent tubes.
        /// </summary>
        /// <param name="iceThk">Icing thickness.</param>
        public double ComputeAreaMin(double iceThk)
        {
            double distance, diagonal;
            // 1 for any non-staggered arrangement and 0 for staggered. It switches both the
            // tube-count term and the extra pitch term in the result.
            int half = Configuration != TubesArrangement.Staggered ? 1 : 0;
            // With a collar, each side of the gap loses one fin thickness; ice grows on both sides
            // in either case.
            if (HasCollar && !IsBareTubes)
            {
                distance = TubesPitch - Tube.OD - 2 * (Fin.Thickness + iceThk);
                // This is twice the gap along the diagonal to the half-pitch-offset tube in the
                // next row.
                diagonal = 2 * (Math.Sqrt(Math.Pow(TubesPitch, 2.0) / 4.0 + Math.Pow(RowsPitch, 2.0)) - Tube.OD - 2 * (Fin.Thickness + iceThk));
            }
            else
            {
                distance = TubesPitch - Tube.OD - 2 * iceThk;
                diagonal = 2 * (Math.Sqrt(Math.Pow(TubesPitch, 2.0) / 4.0 + Math.Pow(RowsPitch, 2.0)) - Tube.OD - 2 * iceThk);
            }
            // We do not have to consider the separation between the rows.
            return Math.Min(distance, diagonal) * (TubesPerRowCount + (0.5) * (half - 1)) * FinnedLength * (1 - (Fin.Thickness + 2 * iceThk) / Fin.Pitch) +
                (1 - half) * TubesPitch * FinnedLength * (1 - (Fin.Thickness + 2 * iceThk) / Fin.Pitch);
        }

        /// <summary>
        /// Computes the tubes resistance to heat transfer by considering fouling factors.
        /// </summary>
        /// <param name="areaTubes">Area of the tubes.</param>
        /// <param name="isBareTube">Whether the tubes are without fins.</param>
        public double ComputeTubeResistance(double areaTubes, bool isBareTube = false)
        {
            // Bare tubes have only the tube-wall layer; finned tubes add the collar layer of fin
            // material. Both use cylindrical conduction ln(Dout/Din)/k scaled by Dc/2 over the
            // area. A zero area gives Infinity, and OD must exceed 2·thickness for the logarithm
            // to be defined.
            if (isBareTube)
            {
                return 1.0 / Tube.Conductivity * Math.Log(Tube.OD / (Tube.OD - 2 * Tube.Thickness)) * (TubeDc / 2.0 / areaTubes);
            }
            else
            {
                return (1.0 / Tube.Conductivity * Math.Log(Tube.OD / (Tube.OD - 2 * Tube.Thickness)) +
                    (1.0 / Fin.Conductivity) * Math.Log((Tube.OD + 2 * Fin.Thickness) / (Tube.OD))) * (TubeDc / 2.0 / areaTubes);
            }
        }

        /// <summary>
        /// Computes the internal velocity.
        /// </summary>
        /// <param name="massFlowRate">Mass flow rate. [kg/s]</param>
        /// <param name="circuitsCount">Number of circuits.</param>
        /// <param name="density">Fluid density. [kg/m3]</param>
        public double ComputeInternalVelocity(double massFlowRate, double density, int circuitsCount) =>
            massFlowRate / circuitsCount / density / (Math.PI * Math.Pow((Tube.OD / 2.0 - Tube.Thickness), 2.0));

        /// <summary>
        /// Computes the radius of the equivalent fin.
        /// </summary>
        /// <param name="rowsPitch">Rows pitch.</param>
        /// <param name="tubesPitch">Tubes pitch.</param>
        /// <param name="tubesArrangement">Arrangement.</param>
        private double ComputeFinEquivalentRadius(double rowsPitch, double tubesPitch, TubesArrangement tubesArrangement)
        {
            FinsEquivalentRadiusMethod method = tubesArrangement == TubesArrangement.Inline ?
                                                    FinsEquivalentRadiusMethod.Inline : FinsEquivalentRadiusMethod.Staggered;
            return ComputeFinEquivalentRadius(rowsPitch, tubesPitch, method);
        }

        /// <summary>
        /// Computes the radius of the equivalent fin.
        /// </summary>
        /// <param name="rowsPitch">Rows pitch.</param>
        /// <param name="tubesPitch">Tubes pitch.</param>
        /// <param name="method">Method to be used.</param>
        private double ComputeFinEquivalentRadius(double rowsPitch, double tubesPitch, FinsEquivalentRadiusMethod method)
        {
            double r;
            switch (method)
            {
                case FinsEquivalentRadiusMethod.Inline:
                    // The pitch ratio is floored at 1, so the square root argument is never below
                    // 0.8. Example: Pt 25 mm and Pl 21.7 mm give ratio 1, so r = 1.28·12.5·0.894 ≈
                    // 14.3 mm.
                    r = 1.28 * (tubesPitch / 2.0) * Math.Sqrt(Math.Max(rowsPitch / tubesPitch, 1.00) - 0.2);
                    break;
                case FinsEquivalentRadiusMethod.Staggered:
                    // This is the centre distance to the offset tube in the next row. Example: Pt
                    // 25 mm and Pl 21.7 mm give 25.04 mm, so r = 1.27·12.5·√0.7017 ≈ 13.3 mm.
                    var unionPitch = Math.Sqrt(rowsPitch * rowsPitch + tubesPitch * tubesPitch / 4.0);
                    r = 1.27 * (tubesPitch / 2.0) * Math.Sqrt(Math.Max(unionPitch / tubesPitch, 1.00) - 0.3);
                    break;
                case FinsEquivalentRadiusMethod.ZellerGrewe:
                    r = ComputeRadiusZellerGrewe(rowsPitch, tubesPitch);
                    break;
                default:
                    // Reached only by an undefined enum value, since all three defined methods are
                    // handled.
                    throw new ArgumentException("Invalid calculation method specified.");
            }
            return r;
        }

        /// <summary>
        /// Form the equation "p(r,u) = p(r1, u1) + 2 * pi(r, 0)" solve with N-R.
        /// </summary>
        /// <param name="rowsPitch">Rows pitch.</param>
        /// <param name="tubesPitch">Tubes pitch.</param>
        private double ComputeRadiusZellerGrewe(double rowsPitch, double tubesPitch)
        {
            // Newton-Raphson in four unknowns (r, s, a, un). The start guesses are half the tube
            // pitch and half the diagonal pitch, and a starts at a quarter of the tube pitch.
            double r10 = tubesPitch / 2.0;
            double r11 = Math.Sqrt(rowsPitch * rowsPitch + tubesPitch * tubesPitch / 4.0) / 2.0;
            double r = r10;
            double s = r11;
            double a = r10 / 2.0;
            double un = r11;

            const double tolerance = 1e-6;
            const int iterationLimit = 1000;
            int count = 0;

            while (count < iterationLimit)
            {
                count++;

                var knownTerms = new[] { s * s + 2 * r10 * 2 * r10 - un * un,     // row 1
                                        r / 2 * r / 2 + r11 * r11 - un / 2 * un / 2,     // row 2
                                        r11 * r11 + r / 2 * r / 2 - (a + s / 2) * (a + s / 2), // row 3
                                        r * r - a * a - r10 * r10 };                    // row 4

                var coeffs = new[,] { { 0,              2 * s,                              0,              -2 * un },          // row 1
                                    { r / 2,           0,                                  0,              -un / 2 },          // row 2
                                    { r / 2,           -s / 2, -2 * (a + s / 2), 0 },                     // row 3
                                    { 2 * r,           0,                                  -2 * a,         0 } };              // row 4


                // Each step solves J·Δ = F for the residual vector and subtracts Δ from the
                // unknowns.
                var newTerms = LinearAlgebra4.Solve(coeffs, knownTerms);

                r -= newTerms[0];
                s -= newTerms[1];
                a -= newTerms[2];
                un -= newTerms[3];

                // Convergence is judged on the size of the step, not on the residual.
                if (LinearAlgebra4.L2Norm(newTerms) < tolerance)
                {
                    break;
                }
            }
            // Reaching 1000 iterations throws, so callers get no radius rather than an unconverged
            // one.
            if (count >= iterationLimit)
            {
                throw new Exception("Newton-Raphson method did not converge.");
            }
            // This is the radius of the circle whose perimeter equals 4r + 2s.
            return (4.0 * r + 2 * s) / (2 * Math.PI);
        }

        private double ComputeAreaFins(bool isBareTubes, double tubeDc, double tubesPitch, double rowsPitch, double finnedLength, int tubesPerRowCount, int rowsCount, double finPitch)
        {
            if (isBareTubes)
            {
                return 0;
            }
            // Both faces of each fin plate are counted: the frontal rectangle minus the collar
            // holes, times the fin count L/finPitch. Example: 24 × 25 mm by 4 × 21.7 mm with 96
            // holes of Dc 9.74 mm gives 0.0449 m2 per face, and 1 m at 2 mm pitch gives about 44.9
            // m2.
            return 2.0 * (tubesPitch * tubesPerRowCount * rowsPitch * rowsCount - tubesPerRowCount * rowsCount *
                (Math.PI * Math.Pow(tubeDc / 2.0, 2.0))) * finnedLength / finPitch;
        }

        /// <summary>
        /// Each tube contributes π·D·L over every row and tube position; the caller applies any
        /// empty-tube scaling.
        /// </summary>
        private double ComputeAreaTubes(double tubeDc, double finnedlength, int tubesPerRowCount, int rowsCount) =>
            tubeDc * Math.PI * finnedlength * rowsCount * tubesPerRowCount;

        private double ComputeCircuitFactor(bool isBiphaseCoil)
        {
            // Biphase coils and high-efficiency circuits skip the reduction and always use 1.
            if (isBiphaseCoil || IsHighEfficiencyCircuit)
            {
                return 1;
            }

            // Tubes per row per circuit. Only the excess over 2 lowers f1, from 1.0 at b2 = 0
            // toward 0.43653. Zero circuits makes b1 infinite, and f1 then reaches 0.43653.
            var b1 = TubesPerRowCount / (double)Circuit.TotalCircuitsCount;
            var b2 = Math.Max(0, b1 - 2);
            var f1 = 0.43653 + 0.56347 * Math.Exp(-0.48065 * Math.Pow(b2, 0.69386));

            // The row bonus is 0.35 at 1 row and falls to 0 at 12 rows or more. It is capped so f1
            // + f2 never exceeds 1.
            var f2 = 0.35 * (12 - RowsCount) / 11.0;
            f2 = Math.Max(0, Math.Min(0.35, f2));

            f2 = Math.Min(f2, 1 - f1);

            f1 += f2;
            // Example: 24 tubes, 6 circuits and 4 rows give f1 0.6954 and f2 0.2545, so the result
            // is 0.950. The result always lies between 0.45 and 1.
            f1 = Math.Max(0.45, Math.Min(1, f1));

            return f1;
        }
    }
}
