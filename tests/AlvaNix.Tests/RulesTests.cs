using System;
using System.Collections.Generic;
using System.Linq;
using AlvaNix;
using Xunit;

namespace AlvaNix.Tests
{
    public class RulesTests
    {
        [Fact]
        public void Circuits_TwoRowsOfFourTubes_GiveOneTwoAndFourBalancedCircuits()
        {
            var combinations = CircuitRules.GetAllowableCircuitsCombinations(2, 4, 4, 1000, 100000, true, true).ToList();

            Assert.Equal(new[] { 1, 2, 4 }, combinations.Select(c => c.TotalCircuitsCount));
            Assert.Equal(new[] { 8, 4, 2 }, combinations.Select(c => c.Type1CircuitTubesCount));
            Assert.All(combinations, c => Assert.Equal(0, c.EmptyTubesCount));
        }

        [Fact]
        public void Circuits_ThreeCircuitsOnEightTubes_AreNotFeasible()
        {
            // 8 tubes / 3 circuits = 2 tubes each, leaving 2 tubes: not less than one circuit.
            Assert.False(CircuitRules.TryComputeCircuitData(2, 4, 3, 4, 1000, 100000, true, true, out var combination));
            Assert.Equal(2, combination.EmptyTubesCount);
            Assert.True(CircuitRules.TryComputeCircuitData(2, 4, 2, 4, 1000, 100000, true, true, out combination));
        }

        [Fact]
        public void Circuits_MoreThanTheFedLinesHold_AreNotFeasible()
        {
            // 28 tubes / 9 circuits = 3 tubes each, but 9 circuits over 4 tubes per row need 3 fed lines, not 2.
            Assert.False(CircuitRules.TryComputeCircuitData(7, 4, 9, 2, 1000, 100000, false, true, out _));
        }

        [Theory]
        [InlineData(0, 38)]   // folds 15 + 15: (1000 - 30) / 25 = 38.8
        [InlineData(1, 37)]   // a drip tray adds 30 on the right: (1000 - 60) / 25 = 37.6
        public void Frame_TubesNumber_SubtractsShoulderFolders(int withTray, int expected)
        {
            var tray = withTray == 0 ? DripTrayType.NONE : DripTrayType.Type1;
            Assert.Equal(expected, FrameRules.GetTubesNumber(1000, 1000, 25, 50, tray, false, 0));
        }

        [Theory]
        [InlineData(MaterialGroupType.Copper, true, true, 3)]
        [InlineData(MaterialGroupType.Copper, false, false, 4)]
        [InlineData(MaterialGroupType.CuNi, true, false, 2)]
        [InlineData(MaterialGroupType.StainlessSteel, false, true, 3)]
        [InlineData(MaterialGroupType.Polymer, false, false, 0)]
        public void Headers_MaximumFedLines_DependOnMaterialAndLayout(MaterialGroupType group, bool steam, bool opposite, int expected)
        {
            Assert.Equal(expected, HeaderRules.GetMaximumFedLines(group, steam, opposite));
        }

        [Fact]
        public void Headers_And_GasCircuits_SplitFedLinesAndSizeCapillars()
        {
            Assert.Equal(2, HeaderRules.GetFedLinesPerHeader(12, 4, 2, 1));       // 12 / 8 = 1.5 -> 2
            Assert.Equal(950, GasCircuitRules.GetCapillarsLength(6, 3000, 2));    // 1500 * 0.5 + 200
            Assert.Equal(3, GasCircuitRules.GetEstimatedFedLinesCount(10, 4, 2)); // ceil(10 / 4)
        }

        [Theory]
        [InlineData(PackingCode.Pallet, 1290)] // 1234 + 50 rounded to 10
        [InlineData(PackingCode.Box, 1300)]    // rounded to 100
        public void Packing_InternalLength_RoundsByPackingCode(PackingCode code, double expected)
        {
            Assert.Equal(expected, PackingRules.GetInternalLength(1234, 100, false, code));
        }

        [Fact]
        public void Packing_PalletConstraints_ReportEveryViolation()
        {
            Assert.False(PackingRules.CheckConstraintsPallet(300, 1300, 900, out var errors));
            Assert.Equal(new[] { "ErrorExcessiveWidth", "ErrorExcessiveWeight", "ErrorLengthTooLow" }, errors);
            Assert.True(PackingRules.CheckConstraintsPallet(1000, 1000, 500, out errors));
            Assert.Empty(errors);
        }

        [Theory]
        // 20 bar x 10 L = 200 > 50 -> table 2 (not dangerous) -> category I.
        [InlineData(1000.0, AssesmentTableNumber.Table2, PedCategory.ClassI)]
        // At the flash point the fluid counts as dangerous -> table 1 -> 200 > 50 -> category II.
        [InlineData(40.0, AssesmentTableNumber.Table1, PedCategory.ClassII)]
        public void Ped_VesselClassification(double flashPoint, AssesmentTableNumber table, PedCategory category)
        {
            var ped = PedRules.GetPedClassification(PedApplication.HVACorRefr, GoverningLaws.Ped, 10, 2, 50, 20, 50,
                PedFluidGroup.NotDangerous, 0, flashPoint, false);

            Assert.Equal(new PedClassification(table, PedTypology.Vessel, category), ped);
            Assert.True(ped.Category > PEDRule.NoDirectives);
        }

        [Fact]
        public void Ped_DangerousGasPiping_AboveDn100_IsClassII()
        {
            // DN 150 at 5 bar: 750 is not above 1000, yet a DN above 100 alone gives category II in table 6.
            var ped = PedRules.GetPedClassification(PedApplication.HVACorRefr, GoverningLaws.Ped, 10, 2, 150, 5, 50,
                PedFluidGroup.Dangerous, 0, 100, true);
            Assert.Equal(new PedClassification(AssesmentTableNumber.Table6, PedTypology.Piping, PedCategory.ClassII), ped);
        }

        [Fact]
        public void Ped_LowPressure_IsNotApplicable()
        {
            var ped = PedRules.GetPedClassification(PedApplication.HVACorRefr, GoverningLaws.Ped, 10, 2, 50, 0.5, 50,
                PedFluidGroup.Dangerous, 0, 0, false);
            Assert.Equal(PedClassification.Default, ped);
        }

        [Fact]
        public void Prices_And_Coating()
        {
            Assert.Equal(1.2m, PriceRules.ComputeExtraCostsForPiece(100, 250, 100));
            // 1 + 0.05 (copper) + 0 (factor 1.95) + 0.04 (2500 mm) + 0.05 (category II)
            Assert.Equal(1.14m, PriceRules.GetExpectedProfitFactor(1.95m, 2500, MaterialGroupType.Copper, PedCategory.ClassII));
            // headers: 10 x max(90, 60) = 900; frame: 10 x max(90, 140) = 1400; + 15 %
            Assert.Equal(2645m, CoatingRules.GetCoatingCost(2000, 500, 100, 2.5, 0, 10, CoatingType.PaintingEpoxy,
                CoatingApplicability.HeadersBends | CoatingApplicability.Frame, MaterialGroupType.Aluminum));
            Assert.True(CoatingApplicability.FinsBlock.OverlapsWith(CoatingApplicability.Tubes));
            Assert.False(CoatingApplicability.Frame.OverlapsWith(CoatingApplicability.Tubes));
        }

        [Fact]
        public void Delivery_StepsBackOverBusinessDays()
        {
            var friday = new DateTime(2031, 6, 20);
            // ETAM one week plus pickling one week: 10 business days back.
            Assert.Equal(new DateTime(2031, 6, 6), DeliveryRules.GetNeededDeliveryDate(friday, false, CoatingType.ETAM, true));
            Assert.Equal(new DateTime(2031, 6, 18), DeliveryRules.GetExpectedDeliveryDate(friday, DeliveryRules.RuleTypes.DayOfTheWeek, (int)DayOfWeek.Wednesday, 0));
            Assert.Equal(new DateTime(2031, 6, 17), DeliveryRules.GetExpectedDeliveryDate(friday, DeliveryRules.RuleTypes.DaysBackwards, 3, 0));
        }

        [Fact]
        public void Delivery_SkipsHolidaysOfTheDatesOwnYear()
        {
            // New Year's Day and Easter Tuesday 2031 are skipped whatever the current year.
            Assert.Equal(new DateTime(2030, 12, 31), DeliveryRules.GetExpectedDeliveryDate(new DateTime(2031, 1, 2), DeliveryRules.RuleTypes.DaysBackwards, 1, 0));
            Assert.Equal(new DateTime(2031, 4, 11), DeliveryRules.GetExpectedDeliveryDate(new DateTime(2031, 4, 16), DeliveryRules.RuleTypes.DaysBackwards, 1, 0));
        }

        [Fact]
        public void Legs_StainlessFourRows_RoundTubesPerCircuit()
        {
            // 4 rows x 5 tubes over 7 circuits: 2.86 rounds to 3 tubes, so no legs.
            Assert.False(CircuitRules.AreLegsNecessary(4, 7, false, 5, 1.0, MaterialGroupType.StainlessSteel));
            Assert.True(CircuitRules.AreLegsNecessary(4, 10, false, 5, 1.0, MaterialGroupType.StainlessSteel));
        }

        [Fact]
        public void Frame_OverallDepthGrowsPast24RowsAt38_97Pitch()
        {
            Assert.Equal(1000, FrameRules.GetOverallDepth(24, 38.97, 20, 0, 0, 0, false, 0, false, false));
            // Rows past the table extend the last value by the rounded-up pitch.
            Assert.Equal(1039, FrameRules.GetOverallDepth(25, 38.97, 20, 0, 0, 0, false, 0, false, false));
            Assert.Equal(1078, FrameRules.GetOverallDepth(26, 38.97, 100, 0, 0, 0, false, 0, false, false));
        }

        [Theory]
        [InlineData(3000, 1000, 800, true, 1)]
        [InlineData(12000, 1000, 800, false, 2)]
        public void OperatingConditions_ImmersionTank(double a, double b, double c, bool expected, int exceeding)
        {
            Assert.Equal(expected, OperatingConditionsRules.CanUseImmersionTankTest(a, b, c, out int n));
            Assert.Equal(exceeding, n);
            Assert.Equal(22.0, OperatingConditionsRules.GetMinimumTestingPressure(20), 6);
        }

        [Fact]
        public void DropEliminator_PressureDrop()
        {
            // 16.1089523712 x 2.5^2 - 2.356892928 x 2.5 at the reference density
            Assert.Equal(94.78872, DropEliminatorRules.GetPressureDrop(MaterialType.Steel_9_10, 3, 2.5, 1.17), 4);
            Assert.Throws<ArgumentOutOfRangeException>(() => DropEliminatorRules.GetPressureDrop(6, 2.5, 1.17));
        }

        [Theory]
        [InlineData(false, false, 20)] // one bend per return
        [InlineData(true, false, 8)]   // hairpins make 12 of the 20 returns
        [InlineData(true, true, 10)]
        public void Hairpins_BendsCount(bool hairpins, bool oppositeHeaders, int expected)
        {
            Assert.Equal(expected, TubeRules.GetBendsCount(24, 4, hairpins, oppositeHeaders));
        }

        [Fact]
        public void Hairpins_LengthAndSupport()
        {
            Assert.Equal(1019, HairpinsRules.GetHairpinLength(1000, 2, 0, true, 10, 5, 25, 9.52, 0));
            Assert.True(TubeRules.AreHairpinsSupportedEverywhere(GeometryType.P40, MaterialType.Copper, 0.4, GoverningLaws.Ped, PedCategory.ClassI,
                MaterialType.Aluminum, 2000, 12, 6, false, 2, 2, HeatExchangerCode.Ac));
            // 24 tubes over 8 circuits: 3 tubes per circuit cannot pair into hairpins.
            Assert.False(TubeRules.AreHairpinsSupportedEverywhere(GeometryType.P40, MaterialType.Copper, 0.4, GoverningLaws.Ped, PedCategory.ClassI,
                MaterialType.Aluminum, 2000, 12, 8, false, 2, 2, HeatExchangerCode.Ac));
        }

        [Fact]
        public void Ahri410_Certification()
        {
            Assert.True(AHRI410Rules.IsConstructionCertifiable(GeometryType.P40, MaterialType.Copper, 0.4, MaterialType.Aluminum, 0.11, 5.0));
            Assert.False(AHRI410Rules.IsConstructionCertifiable(GeometryType.P3012, MaterialType.Copper, 0.35, MaterialType.Aluminum, 0.11, 5.0));
            Assert.True(AHRI410Rules.IsFluidCertifiable(InternalVectorCode.R134A));
            Assert.True(AHRI410Rules.OPERATING_RANGES[AHRI410OperatingParameter.DryAirFaceVelocity].Includes(7.62));
            Assert.False(AHRI410Rules.OPERATING_RANGES[AHRI410OperatingParameter.DryAirFaceVelocity].Includes(7.63));
        }

        [Theory]
        [InlineData(true, null, MaterialGroupType.CarbonSteel, PicklingTypes.Bath)]
        [InlineData(false, MaterialGroupType.StainlessSteel, MaterialGroupType.StainlessSteel, PicklingTypes.Local)]
        [InlineData(false, null, MaterialGroupType.StainlessSteel, PicklingTypes.None)]
        public void Pickling_DefaultType(bool fullStainless, MaterialGroupType? tubes, MaterialGroupType frame, PicklingTypes expected)
        {
            Assert.Equal(expected, PicklingRules.GetDefaultPicklingType(fullStainless, tubes, frame));
        }

        [Fact]
        public void Utils_SecantSolver_FindsSquareRootOfTwo()
        {
            var result = Utils.SecantSolver.Solve(x => x * x - 2, 1, 2);
            Assert.True(result.Converged);
            Assert.Equal(Math.Sqrt(2), result.FinalX, 3);

            var refused = Utils.SecantSolver.Solve(x => x * x - 2, -1, 2);
            Assert.False(refused.Converged);
        }

        [Fact]
        public void Utils_Similarity()
        {
            Assert.True(1.0.AreSimilar(1.005));
            Assert.False(1.0.AreSimilar(1.02));
            Assert.True(double.NaN.AreSimilar(double.NaN));
            Assert.False(Utils.AreSimilar(1.0, 2.0, 0.1, reportRelPercDiff: true, reportAbsPercDiff: true));
            Assert.True(((decimal?)null).AreSimilar(null));
            Assert.Equal(PackingCode.NONE, DBNull.Value.ConvertTo((PackingCode)17));
        }
    }
}
