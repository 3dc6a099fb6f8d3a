/*
 * Prices coatings and paint for a coil, with GetCoatingCost as the entry point. The four dip-type
 * coatings go to GetDonelliCoatingCost, which prices the fin surface area through piecewise-linear
 * area bands, a fin-pitch factor and a depth factor. The painting types instead scale the supplied
 * cost by header and frame sizes. Both paths add a 15% markup, and coating types matching neither
 * case cost zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;

#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member

namespace AlvaNix
{
    public static class CoatingRules
    {
        public const double XT_MAX_GUARANTEED_FINNED_DEPTH = 250;

        public const double XT_MAX_GUARANTEED_FIN_PITCH = 2.5;

        private const double POS_INF = double.PositiveInfinity;

        private const double CUSTOMER_DISCOUNT = 1.5;

        private const double P413_RAISINGS_K = 1.0977750;

        private const double XT_RAISINGS_K = 1.17378285;

        /// <summary>
        /// Each band is (upper area bound in m², cost per extra m², cost at the band's lower bound,
        /// lower bound). Each band starts where the previous one ends, for example 135 + (50 − 15)
        /// × 7.4747 ≈ 396.62, so price is continuous in area. The first entry's cost also serves as
        /// the minimum that is subtracted later.
        /// </summary>
        private static readonly Dictionary<CoatingType, (double, double, double, double)[]> COSTS_RANGES =
            new Dictionary<CoatingType, (double, double, double, double)[]>
            {
                {
                    CoatingType.Heresite,
                    new[]
                    {
                        (15.0, 0.000, 135.00000, 0.0),
                        (50.0, 7.474749975, 135.00000, 15.0),
                        (100.0, 6.47797027500, 396.6162500, 50.0),
                        (150.0, 5.25834225000, 720.51476, 100.0),
                        (500.0, 4.39110000000, 983.43188, 150.0),
                        (POS_INF, 3.8422124999999996, 2520.31688, 500.0)
                    }
                },
                {
                    CoatingType.Blygold,
                    new[]
                    {
                        (100.00, 1.93087278825, 75.00000, 0.0),
                        (1000.0, 2.197908386625, 268.08728, 100.000),
                        (POS_INF, 2.14802261550, 2246.20483, 1000.00)
                    }
                },
                {
                    CoatingType.HeresiteUV,
                    new[]
                    {
                        (15.0, 0.000, 135.00000, 0.0),
                        (50.0, 7.474749975, 135.00000, 15.0),
                        (100.0, 6.47797027500, 396.6162500, 50.0),
                        (150.0, 5.25834225000, 720.51476, 100.0),
                        (500.0, 4.39110000000, 983.43188, 150.0),
                        (POS_INF, 3.8422124999999996, 2520.31688, 500.0)
                    }
                },
                {
                    CoatingType.BlygoldBiocides,
                    new[]
                    {
                        (100.00, 1.93087278825, 75.00000, 0.0),
                        (1000.0, 2.197908386625, 268.08728, 100.000),
                        (POS_INF, 2.14802261550, 2246.20483, 1000.00)
                    }
                }
            };

        /// <summary>
        /// The row chosen is the first whose bound is strictly above the pitch. So 2.5 falls in the
        /// 4.0 row and gets 1.05, and the infinite row catches everything larger.
        /// </summary>
        private static readonly (double, double)[] FIN_PITCH_K =
            {
                (2.5, 1.0),
                (4.0, 1.05),
                (6.0, 1.10),
                (8.0, 1.18),
                (10.0, 1.24),
                (POS_INF, 1.30)
            };

        /// <summary>
        /// Looked up the same strict way using the depth ftc. Factors in the first and third tables
        /// fall with depth, while the other two are lowest between 50 and 100.
        /// </summary>
        private static readonly Dictionary<CoatingType, (double, double)[]> DEPTH_K =
            new Dictionary<CoatingType, (double, double)[]>()
            {
                {
                    CoatingType.Heresite,
                    new[]
                    {
                        (50.0, 1.05),
                        (200.0, 1.000),
                        (400.0, 0.97),
                        (600.0, 0.94),
                        (800.0, 0.90),
                        (POS_INF, 0.85)
                    }
                },
                {
                    CoatingType.Blygold,
                    new[]
                    {
                        (50.0, 1.05),
                        (100.0, 1.00),
                        (150.0, 1.03),
                        (200.0, 1.06),
                        (250.0, 1.10),
                        (POS_INF, 1.12)
                    }
                },
                {
                    CoatingType.HeresiteUV,
                    new[]
                    {
                        (50.0, 1.05),
                        (200.0, 1.000),
                        (400.0, 0.97),
                        (600.0, 0.94),
                        (800.0, 0.9),
                        (POS_INF, 0.85)
                    }
                },
                {
                    CoatingType.BlygoldBiocides,
                    new[]
                    {
                        (50.0, 1.05),
                        (100.0, 1.00),
                        (150.0, 1.03),
                        (200.0, 1.06),
                        (250.0, 1.10),
                        (POS_INF, 1.12)
                    }
                }
            };

        /// <summary>
        /// The test is strict, so a depth of exactly 140 is not double tinned.
        /// </summary>
        public static bool IsDoubleTinned(double finnedDepth) => finnedDepth > 140;


        /// <summary>
        /// For dip coatings, a, b, c and finPitch are the fin-pack dimensions. For painting, b
        /// sizes the headers and bends, while a and quoteS size the frame.
        /// </summary>
        public static decimal GetCoatingCost(double a,
            double b,
            double c,
            double finPitch,
            double quoteS,
            decimal cost,
            CoatingType coating,
            CoatingApplicability paintedParts,
            MaterialGroupType finsMaterialGroupType)
        {
            decimal coatingCost = 0.0m;
            decimal tinningMarkUpCost = 0.0m;

            switch (coating)
            {
                case CoatingType.Heresite:
                case CoatingType.Blygold:
                case CoatingType.HeresiteUV:
                case CoatingType.BlygoldBiocides:
                    coatingCost = GetDonelliCoatingCost(a, b, c, finPitch, coating, finsMaterialGroupType);
                    tinningMarkUpCost = 0.15m * coatingCost;
                    break;
                case CoatingType.PaintingEpoxy:
                case CoatingType.PaintingHighTemp:
                case CoatingType.PaintingHighTempZinc:
                    // Each painted part adds cost times a size factor with a floor of 90; for
                    // example, b = 2000 gives max(90, 240) = 240. HasFlag lets both parts add up.
                    if (paintedParts.HasFlag(CoatingApplicability.HeadersBends))
                    {
                        coatingCost += cost * (decimal)(Math.Max(90.0, b / 1000.0 * 120));
                    }

                    if (paintedParts.HasFlag(CoatingApplicability.Frame))
                    {
                        coatingCost += cost * (decimal)(Math.Max(90.0, a / 1000.0 * (1 + quoteS / 1000) * 70));
                    }

                    tinningMarkUpCost = 0.15m * coatingCost;
                    break;
            }

            // The markup is 15% of the running total, so a coating type outside both case groups
            // returns 0.
            return coatingCost + tinningMarkUpCost;
        }

        private static decimal GetDonelliCoatingCost(double fta,
            double ftb,
            double ftc,
            double finPitch,
            CoatingType coating,
            MaterialGroupType finsMaterialGroupType)
        {
            // Indexing throws KeyNotFoundException for a coating without a table, so only the four
            // dip coatings can be priced here.
            var coatingData = COSTS_RANGES[coating];
            (double, double)[] depthKValues = DEPTH_K[coating];

            // Protect from non-positive values of finPitch
            finPitch = finPitch <= 0 ? 10 : finPitch;

            // Undefined fin material is priced as aluminum, which selects the smaller uplift
            // below.
            finsMaterialGroupType =
                finsMaterialGroupType == MaterialGroupType.Undefined
                    ? MaterialGroupType.Aluminum
                    : finsMaterialGroupType;

            double bonusPerSquareMeter = 0;
            double bonusFlat = 0;
            double finPitchK = FIN_PITCH_K.First(v => v.Item1 > finPitch).Item2;
            double depthK = depthKValues.First(v => v.Item1 > ftc).Item2;
            // Counts two faces per fin, with fta / finPitch fins each ftb × ftc, then converts mm²
            // to m². For example, fta 1000, ftb 500, ftc 100 and pitch 2.5 give 400 fins and 40
            // m².
            double finArea = ftb * ftc * 2 * (fta / finPitch) / (1000.0 * 1000.0);

            // Takes the first band whose bound is at least the area. The infinite last bound
            // matches any finite area.
            var areaBand = coatingData.First(v => v.Item1 >= finArea);
            double costPerSquareMeter = areaBand.Item2;
            double fullAreaCost = areaBand.Item3;
            double limitArea = areaBand.Item4;

            // bonusPerSquareMeter is a fractional uplift on the priced amount, and bonusFlat is
            // added afterwards. Non-aluminum fins get an equal or larger uplift in every case.
            switch (coating)
            {
                case CoatingType.HeresiteUV:
                    if (finsMaterialGroupType == MaterialGroupType.Aluminum)
                    {
                        bonusPerSquareMeter = 0.15;
                        bonusFlat = 145;
                    }
                    else
                    {
                        bonusPerSquareMeter = 0.25;
                        bonusFlat = 155;
                    }

                    break;

                case CoatingType.Heresite:
                    if (finsMaterialGroupType == MaterialGroupType.Aluminum)
                    {
                        bonusPerSquareMeter = 0;
                        bonusFlat = 135;
                    }
                    else
                    {
                        bonusPerSquareMeter = 0.15;
                        bonusFlat = 145;
                    }
                    break;

                case CoatingType.Blygold:
                    if (finsMaterialGroupType == MaterialGroupType.Aluminum)
                    {
                        bonusPerSquareMeter = 0;
                        bonusFlat = 75;
                    }
                    else
                    {
                        bonusPerSquareMeter = 0.3;
                        bonusFlat = 80;
                    }
                    break;

                case CoatingType.BlygoldBiocides:
                    if (finsMaterialGroupType == MaterialGroupType.Aluminum)
                    {
                        bonusPerSquareMeter = 0.4;
                        bonusFlat = 80;
                    }
                    else
                    {
                        bonusPerSquareMeter = 0.55;
                        bonusFlat = 80;
                    }
                    break;

                default:
                    throw new NotImplementedException(coating.ToString());
            }
            // Continuing the example with the first table and aluminum fins: band (50, 7.4747,
            // 135, 15) gives 135 + 25 × 7.4747 ≈ 321.87. Subtracting the 135 minimum and adding
            // the 135 flat bonus leaves 321.87.
            double coilPriceNet = fullAreaCost + (finArea - limitArea) * costPerSquareMeter;
            double moq = coatingData[0].Item3;
            double donelliCoatingPriceNet = (coilPriceNet - moq) * (1 + bonusPerSquareMeter) + bonusFlat;
            // Applies the pitch and depth factors and 0.985, then rounds up to a multiple of 5.
            // For example, 1.05 × 1.0 × 321.87 × 0.985 ≈ 332.89 becomes 335.
            return (decimal)(Math.Ceiling(finPitchK * depthK * donelliCoatingPriceNet * 0.985 / 5) * 5);
        }
    }
}
