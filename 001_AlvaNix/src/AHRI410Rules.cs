using System.Collections.Generic;
using System.Collections.ObjectModel;
using static AlvaNix.InternalVectorCode;
using static AlvaNix.MaterialType;
using static AlvaNix.AHRI410OperatingParameter;
using System;
using System.Linq;

namespace AlvaNix
{
    /// <summary>
    /// A construction group within the certifiable range of a geometry type. This includes material types
    /// and thickness/pitch values (in millimeters).
    /// </summary>
    public sealed class AHRI410ConstructionGroup
    {
        /// <summary>
        /// Certifiable tube material.
        /// </summary>
        public MaterialType TubeMaterial { get; }

        /// <summary>
        /// Certifiable tube thicknesses (in millimeters).
        /// </summary>
        public IReadOnlyList<double> TubeThicknessesMm { get; }

        /// <summary>
        /// Certifiable fin material.
        /// </summary>
        public MaterialType FinMaterial { get; }

        /// <summary>
        /// Certifiable fin thicknesses (in millimeters).
        /// </summary>
        public IReadOnlyList<double> FinThicknessesMm { get; }

        /// <summary>
        /// Certifiable fin pitches (in millimeters).
        /// </summary>
        public IReadOnlyList<double> FinPitchesMm { get; }

        /// <summary>
        /// Creates a new instance of <see cref="AHRI410ConstructionGroup"/>.
        /// </summary>
        /// <param name="tubeMaterial">The tube material.</param>
        /// <param name="tubeThicknessesMm">List of tube thicknesses (in millimeters).</param>
        /// <param name="finMaterial">The fin material.</param>
        /// <param name="finThicknessesMm">List of fin thicknesses (in millimeters).</param>
        /// <param name="finPitchesMm">List of fin pitches (in millimeters).</param>
        public AHRI410ConstructionGroup(
            MaterialType tubeMaterial,
            IEnumerable<double> tubeThicknessesMm,
            MaterialType finMaterial,
            IEnumerable<double> finThicknessesMm,
            IEnumerable<double> finPitchesMm)
        {
            TubeMaterial = tubeMaterial;
            // Copying to an array snapshots the input, so later changes to the caller's sequence
            // do not alter the group. A null sequence throws here.
            TubeThicknessesMm = Array.AsReadOnly(tubeThicknessesMm.ToArray());
            FinMaterial = finMaterial;
            FinThicknessesMm = Array.AsReadOnly(finThicknessesMm.ToArray());
            FinPitchesMm = Array.AsReadOnly(finPitchesMm.ToArray());
        }
    }

    /// <summary>
    /// Provides ZALRIRO validations for a subset of operational ranges, materials and construction.
    /// </summary>
    public static class AHRI410Rules
    {
        /// <summary>
        /// The AHRI 410 edition that the rules are based on.
        /// </summary>
        public const string STANDARD_EDITION = "AHRI 410-2023";

        /// <summary>
        /// The fixed dry air density (in kilograms per cubic meter) that is required for calculating the rated capacity.
        /// </summary>
        public const double STANDARD_DRY_AIR_DENSITY = 1.2;

        /// <summary>
        /// The minimum sensible heat ratio required for the dry rating of heat exchangers cooling the air.
        /// </summary>
        public const double DRY_RATING_MIN_SENSIBLE_HEAT_RATIO = 0.95;

        /// <summary>
        /// The maximum temperature the air can reach according to 4.2.3.2.5 section.
        /// </summary>
        public const double MAX_COOLING_AIR_WET_BULB = 29.4;

        /// <summary>
        /// The minimum liquid Reynolds number required for heat exchangers cooled or heated water.
        /// </summary>
        public const double MIN_LIQUID_REYNOLDS = 700;

        /// <summary>
        /// The minimum superheat required for heat exchangers using DX.
        /// </summary>
        public const double MIN_DX_OUTLET_SUPERHEAT = 3.3;

        /// <summary>
        /// The maximum inlet superheat required for heat exchangers using steam.
        /// </summary>
        public const double MAX_STEAM_INLET_SUPERHEAT = 27.8;

        /// <summary>
        /// The maximum static pressure accepted for air.
        /// </summary>
        public const double MAX_MEAN_AIR_STATIC_PRESSURE = 110.316;

        /// <summary>
        /// Ranges for each type of operating parameters.
        /// </summary>
        public static readonly IReadOnlyDictionary<AHRI410OperatingParameter, AHRI410Range> OPERATING_RANGES =
            new ReadOnlyDictionary
                <AHRI410OperatingParameter, AHRI410Range>(
                    new Dictionary<AHRI410OperatingParameter, AHRI410Range>
                    {
                        { CoolingAirInletTemperature, new AHRI410Range(18.3, 48.9) },
                        { WaterHeatingAirInletTemperature, new AHRI410Range(-17.8, 37.8) },
                        { GlycolOrSteamHeatingAirInletTemperature, new AHRI410Range(-28.9, 37.8) },
                        { CoolingWaterInletTemperature, new AHRI410Range(1.7, 32.2) },
                        { CoolingGlycolInletTemperature, new AHRI410Range(-17.8, 32.2) },
                        { HeatingLiquidInletTemperature, new AHRI410Range(37.8, 121.1) },
                        { DryAirFaceVelocity, new AHRI410Range(0.51, 7.62) },
                        { WetAirFaceVelocity, new AHRI410Range(0.51, 4.06) },
                        { LiquidTubeVelocity, new AHRI410Range(0.15, 2.44) },
                        { AirBarometricPressure, new AHRI410Range(30.139, 104.979) },
                        { GlycolMassConcentration, new AHRI410Range(10, 60) },
                        { DxOutletSaturationTemperature, new AHRI410Range(-1.1, 12.8) },
                        { SteamInletGaugePressure, new AHRI410Range(13.79, 1723.69) },
                        { LiquidTubesFouling, new AHRI410Range(0, 0.00018) },
                        { BiphaseTubesFouling, new AHRI410Range(0, 0) }
                    });

        /// <summary>
        /// The maximum number of rows available for heat exchangers certification.
        /// </summary>
        public const int MAX_ROWS_COUNT = 24;

        /// <summary>
        /// The tolerance in millimeters for matching nominal construction dimensions against AHRI 410 tables.
        /// </summary>
        public const double NOMINAL_DIMENSION_TOLERANCE_MM = 1e-9;

        /// <summary>
        /// HVAC fluids which are currently certified under AHRI 410 and available in the models database.
        /// </summary>
        public static readonly IReadOnlyList<InternalVectorCode> CERTIFIABLE_INTERNAL_FLUIDS =
            Array.AsReadOnly(new[] { Water, WaterEthylene, WaterPropylene, R134A });

        /// <summary>
        /// These lists are shared by several construction groups below. Each group copies them in
        /// its constructor, so groups do not share one array.
        /// </summary>
        private static readonly IReadOnlyList<double> P40_TUBE_THICKNESSES_MM = Array.AsReadOnly(new[] { 0.4, 0.75, 1.0 });
        private static readonly IReadOnlyList<double> P3012_TUBE_THICKNESSES_MM = Array.AsReadOnly(new[] { 0.35, 0.4, 0.6 });
        private static readonly IReadOnlyList<double> COMMON_FIN_PITCHES_MM = Array.AsReadOnly(new[] { 2.0, 2.5, 3.0, 4.0 });
        /// <summary>
        /// Only aluminum fins on P40 reach 5 and 6 mm pitches. Every other fin material is limited
        /// to the common pitches.
        /// </summary>
        private static readonly IReadOnlyList<double> P40_ALUMINUM_FIN_PITCHES_MM =
            Array.AsReadOnly(new[] { 2.0, 2.5, 3.0, 4.0, 5.0, 6.0 });

        /// <summary>
        /// Construction groups corresponding to each geometry type which is certifiable under AHRI 410.
        /// </summary>
        public static readonly IReadOnlyDictionary<GeometryType, IReadOnlyList<AHRI410ConstructionGroup>>
            CERTIFIABLE_CONSTRUCTION_COMBINATIONS =
                new ReadOnlyDictionary<GeometryType, IReadOnlyList<AHRI410ConstructionGroup>>(
                    new Dictionary<GeometryType, IReadOnlyList<AHRI410ConstructionGroup>>
                    {
                        {
                            GeometryType.P40,
                            Array.AsReadOnly(new[]
                            {
                                new AHRI410ConstructionGroup(
                                    Copper,
                                    P40_TUBE_THICKNESSES_MM,
                                    Aluminum,
                                    new[] { 0.11, 0.2, 0.25 },
                                    P40_ALUMINUM_FIN_PITCHES_MM
                                ),
                                new AHRI410ConstructionGroup(
                                    Copper,
                                    P40_TUBE_THICKNESSES_MM,
                                    AlPrGray,
                                    new[] { 0.11 },
                                    COMMON_FIN_PITCHES_MM
                                ),
                                new AHRI410ConstructionGroup(
                                    Copper,
                                    P40_TUBE_THICKNESSES_MM,
                                    Copper,
                                    new[] { 0.1 },
                                    COMMON_FIN_PITCHES_MM
                                ),
                                new AHRI410ConstructionGroup(
                                    Copper,
                                    P40_TUBE_THICKNESSES_MM,
                                    AlMg,
                                    new[] { 0.15 },
                                    COMMON_FIN_PITCHES_MM
                                )
                            })
                        },
                        {
                            GeometryType.P3012,
                            Array.AsReadOnly(new[]
                            {
                                    new AHRI410ConstructionGroup(
                                        Copper,
                                        P3012_TUBE_THICKNESSES_MM,
                                        Aluminum,
                                        new[] { 0.11, 0.2 },
                                        COMMON_FIN_PITCHES_MM
                                    ),
                                    new AHRI410ConstructionGroup(
                                        Copper,
                                        P3012_TUBE_THICKNESSES_MM,
                                        AlPrGray,
                                        new[] { 0.11 },
                                        COMMON_FIN_PITCHES_MM
                                    ),
                                    new AHRI410ConstructionGroup(
                                        Copper,
                                        P3012_TUBE_THICKNESSES_MM,
                                        Copper,
                                        new[] { 0.1 },
                                        COMMON_FIN_PITCHES_MM
                                    ),
                                    new AHRI410ConstructionGroup(
                                        Copper,
                                        P3012_TUBE_THICKNESSES_MM,
                                        AlMg,
                                        new[] { 0.15 },
                                        COMMON_FIN_PITCHES_MM
                                    ),
                            })
                        }
                    });

        /// <summary>
        /// Returns true if <paramref name="fluid"/> is a fluid which is currently certified under AHRI 410.
        /// </summary>
        public static bool IsFluidCertifiable(InternalVectorCode fluid)
        {
            // This is a linear search through four entries, so a fluid code outside the list
            // simply returns false.
            return CERTIFIABLE_INTERNAL_FLUIDS.Contains(fluid);
        }

        /// <summary>
        /// Returns true if the construction of a heat exchanger using
        /// <paramref name="geometry"/>,
        /// <paramref name="tubeMaterial"/> tubes with <paramref name="tubeThicknessMm"/> millimeters nominal wall thickness evenly spaced vertically,
        /// <paramref name="finMaterial"/> fins with <paramref name="finThicknessMm"/> millimeters nominal thickness and <paramref name="finPitchMm"/> millimeters nominal fin pitch
        /// is currently certifiable under AHRI 410.
        /// </summary>
        public static bool IsConstructionCertifiable(
            GeometryType geometry,
            MaterialType tubeMaterial,
            double tubeThicknessMm,
            MaterialType finMaterial,
            double finThicknessMm,
            double finPitchMm)
        {
            // A geometry with no entry in the table is never certifiable, whatever its materials
            // or sizes.
            if (!CERTIFIABLE_CONSTRUCTION_COMBINATIONS.TryGetValue(geometry, out var construction))
                return false;

            foreach (var constructionGroup in construction)
            {
                // All five properties must match within a single group. A tube thickness from one
                // group and a fin pitch from another do not certify together.
                if (tubeMaterial == constructionGroup.TubeMaterial
                    && finMaterial == constructionGroup.FinMaterial
                    && ContainsNominalDimension(constructionGroup.TubeThicknessesMm, tubeThicknessMm)
                    && ContainsNominalDimension(constructionGroup.FinThicknessesMm, finThicknessMm)
                    && ContainsNominalDimension(constructionGroup.FinPitchesMm, finPitchMm))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Doubles are compared with an absolute tolerance rather than ==, so 0.1 + 0.01 still
        /// matches 0.11. An empty list always gives false, and NaN never matches.
        /// </summary>
        private static bool ContainsNominalDimension(IReadOnlyList<double> certifiedValues, double value)
        {
            for (var i = 0; i < certifiedValues.Count; ++i)
            {
                if (Math.Abs(value - certifiedValues[i]) <= NOMINAL_DIMENSION_TOLERANCE_MM)
                    return true;
            }

            return false;
        }
    }
}
