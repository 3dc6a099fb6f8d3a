using System;
using System.Collections.Generic;

namespace AlvaNix
{
    /// <summary>
    /// Rules for the tubes of the coil: hairpins, return bends, legs and their joints.
    /// </summary>
    public static class TubeRules
    {
        /// <summary>
        /// The hairpin maker bends tubes up to this wall thickness (mm).
        /// </summary>
        public const double MAX_HAIRPIN_TUBE_THICKNESS = 1.0;

        /// <summary>
        /// The longest finned length (mm) the hairpin maker and the expander can handle.
        /// </summary>
        public const double MAX_HAIRPIN_FINNED_LENGTH = 6000.0;

        /// <summary>
        /// Maximum tube velocities (m/s) of the single-phase coils: the first for copper-finned tubes,
        /// the second for the other tube materials.
        /// </summary>
        public static readonly IReadOnlyDictionary<HeatExchangerCode, (double liquidMaxTubeVelocity, double vaporMaxTubeVelocity)> MAX_VELOCITY_TUBE_MONOCOIL =
            new Dictionary<HeatExchangerCode, (double, double)>
            {
                { HeatExchangerCode.Mono, (2.4, 3.0) },
                { HeatExchangerCode.MonoMP, (2.4, 3.0) },
                { HeatExchangerCode.MonoHP, (2.4, 3.0) },
                { HeatExchangerCode.MonoPrivate, (2.4, 3.0) },
            };

        /// <summary>
        /// Default joint between tubes and bends, legs or capillar sockets: welded edge for 2G units,
        /// a brazed sleeve otherwise.
        /// </summary>
        public static JointType GetJointType(bool is2G) => is2G ? JointType.Saldobordatura : JointType.JointBySleeve;

        /// <summary>
        /// True when every return on one side of the coil can be made by a hairpin: copper tubes thin
        /// enough for the hairpin maker, a finned length it can handle, a finned coil (hairpins are
        /// pulled through the fins), no PED category III or IV (their bends are brazed and inspected)
        /// and circuits whose tubes all pair up.
        /// </summary>
        public static bool AreHairpinsSupportedEverywhere(GeometryType geometry, MaterialType tubeMaterial, double tubeThickness,
            GoverningLaws governingLaws, PedCategory pedCategory, MaterialType finMaterial, double finnedLength,
            int tubesPerRowCount, int circuitsCount, bool isStraightTubesForced, int rowsCount, int fedLinesCount, HeatExchangerCode heCode)
        {
            if (isStraightTubesForced || circuitsCount <= 0)
                return false;

            bool isCopperTube = tubeMaterial == MaterialType.Copper || tubeMaterial == MaterialType.CU
                || tubeMaterial == MaterialType.TinnedCopper || tubeMaterial == MaterialType.CuFe2P || tubeMaterial == MaterialType.Cu_Int;
            bool isFinned = finMaterial != MaterialType.None && finMaterial != MaterialType.Undefined && finMaterial != MaterialType.NoMaterial;
            bool isHighPedCategory = governingLaws.HasFlag(GoverningLaws.Ped) && pedCategory >= PedCategory.ClassIII;
            int totalTubes = tubesPerRowCount * rowsCount;

            return isCopperTube && isFinned && !isHighPedCategory
                && tubeThickness <= MAX_HAIRPIN_TUBE_THICKNESS
                && finnedLength <= MAX_HAIRPIN_FINNED_LENGTH
                && totalTubes % circuitsCount == 0
                && totalTubes / circuitsCount % 2 == 0;
        }

        /// <summary>
        /// A circuit of n tubes has n - 1 returns. Without hairpins each is a bend; with hairpins the
        /// hairpins make the returns of one side and bends only the others.
        /// </summary>
        public static int GetBendsCount(int tubesCount, int circuitsCount, bool areHairpinsSupported, bool hasOppositeHeaders)
        {
            int returns = tubesCount - circuitsCount;
            if (!areHairpinsSupported)
                return Math.Max(0, returns);

            int hairpins = hasOppositeHeaders ? returns / 2 : tubesCount / 2;
            return Math.Max(0, returns - hairpins);
        }

        public static bool HasBends(GeometryType geometry, HeatExchangerCode heCode, GoverningLaws governingLaws, PedCategory pedCategory,
            MaterialType tubeMaterial, MaterialType finMaterial, double finnedLength, double tubeThickness,
            int tubesPerRowCount, int circuitsCount, int rowsCount, int fedLinesCount, bool hasOppositeHeaders)
        {
            bool hairpins = AreHairpinsSupportedEverywhere(geometry, tubeMaterial, tubeThickness, governingLaws, pedCategory, finMaterial,
                finnedLength, tubesPerRowCount, circuitsCount, false, rowsCount, fedLinesCount, heCode);
            return GetBendsCount(tubesPerRowCount * rowsCount, circuitsCount, hairpins, hasOppositeHeaders) > 0;
        }

        /// <summary>
        /// Each circuit has two ends, and an end fitted with a capillar has no leg.
        /// </summary>
        public static int GetLegsCount(int circuitsCount, int capillarsCount) => Math.Max(0, 2 * circuitsCount - capillarsCount);

        /// <summary>
        /// Legs are needed as <see cref="CircuitRules.AreLegsNecessary"/> says for the tube material's group.
        /// </summary>
        public static bool HasLegs(GeometryType geometry, MaterialType tubeMaterial, double tubeThickness, double finnedLength,
            int tubesPerRowCount, int circuitsCount, double weight, int rowsCount, bool hasOppositeHeaders)
        {
            if (circuitsCount <= 0 || tubesPerRowCount <= 0)
                return false;

            return CircuitRules.AreLegsNecessary(rowsCount, circuitsCount, hasOppositeHeaders, tubesPerRowCount, tubeThickness, GetTubeMaterialGroup(tubeMaterial));
        }

        /// <summary>
        /// Length (mm) of the straight tube a hairpin is bent from: two legs through plates and fins
        /// plus the half circle of the bend.
        /// </summary>
        public static double GetHairpinsStraightLength(double platesThickness, double bendSize, double finnedLength,
            GeometryType geometry, MaterialType tubeMaterial, MaterialType finMaterial)
            => HairpinsRules.GetHairpinTubeLength(true, finnedLength, platesThickness, 0, true, 0, 0, bendSize, 0, 0, 0);

        private static MaterialGroupType GetTubeMaterialGroup(MaterialType material)
        {
            switch (material)
            {
                case MaterialType.SS304:
                case MaterialType.SS304L:
                case MaterialType.SS316:
                case MaterialType.SS316L:
                case MaterialType.AISI304:
                case MaterialType.AISI316:
                case MaterialType.StainlessSteel:
                    return MaterialGroupType.StainlessSteel;
                case MaterialType.CuNi9010:
                    return MaterialGroupType.CuNi;
                case MaterialType.Titanium:
                case MaterialType.TI:
                    return MaterialGroupType.Titanium;
                case MaterialType.Aluminum:
                case MaterialType.ALUM:
                case MaterialType.AlMg:
                    return MaterialGroupType.Aluminum;
                default:
                    return MaterialGroupType.Copper;
            }
        }
    }
}
