/*
 * Holds one coil configuration: the tube, an optional bend, leg and capillar socket, the joints
 * between them and the tube, a product norm and a project date. Three constructors fill it: from
 * geometry defaults, from a stored row resolved by codes, or by copying another instance. The
 * calculation methods combine these parts into inner volume, weight, cost and surface. The filters
 * delegate to the tube's compatibility lists to offer valid headers, capillars and joints.
 * Properties change through SetField, and ReplaceExpiredStockItems swaps deprecated parts for
 * their replacements as it is enumerated.
 */
#nullable disable  
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Diagnostics.Contracts;
using AlvaNix;

#pragma warning disable CS1591
// ReSharper disable once CheckNamespace

namespace QuareTro
{
    /// <summary>
    /// Wraps properties that can be set for each header in <see cref="PUModelView"/>
    /// </summary>
    [Serializable]
    public class TubesData : ObservableObject
    {
        /// <summary>
        /// Fixed at construction, compared by Equals and passed to the header and capillar filters;
        /// ReplaceExpiredStockItems takes its own date instead.
        /// </summary>
        private readonly DateTime projectDate;
        private StockBend bend;
        private StockTube tube;
        private StockLeg leg;
        private StockCapillarSocket capillarSocket;
        private Joint bendTubeJoint;
        private Joint legTubeJoint;
        private Joint legHeaderJoint;
        private Joint capillarSocketTubeJoint;
        private Joint capillarSocketCapillarJoint;
        private ProductNorm norm;

        public StockTube Tube
        {
            get => tube;
            set => SetField(ref tube, value);
        }

        public StockBend Bend
        {
            get => bend;
            set => SetField(ref bend, value);
        }

        public StockLeg Leg
        {
            get => leg;
            set => SetField(ref leg, value);
        }

        public StockCapillarSocket CapillarSocket
        {
            get => capillarSocket;
            set => SetField(ref capillarSocket, value);
        }

        public Joint BendTubeJoint
        {
            get => bendTubeJoint;
            set => SetField(ref bendTubeJoint, value);
        }

        public Joint LegTubeJoint
        {
            get => legTubeJoint;
            set => SetField(ref legTubeJoint, value);
        }

        public Joint LegHeaderJoint
        {
            get => legHeaderJoint;
            set => SetField(ref legHeaderJoint, value);
        }

        public Joint CapillarSocketTubeJoint
        {
            get => capillarSocketTubeJoint;
            set => SetField(ref capillarSocketTubeJoint, value);
        }

        public Joint CapillarSocketCapillarJoint
        {
            get => capillarSocketCapillarJoint;
            set => SetField(ref capillarSocketCapillarJoint, value);
        }

        public ProductNorm Norm
        {
            get => norm;
            set => SetField(ref norm, value);
        }

        /// <summary>
        /// Order matters here. Tube must be set first because the default bend, leg and socket are
        /// looked up by tube. Those three must be set before the joint filters run, since each
        /// filter returns nothing when its item is null. Each joint and the norm take the first
        /// compatible value, or null when none fits.
        /// </summary>
        public TubesData(NormsData normsData, Geometry geometry, DateTime prjDate)
        {
            Tube = geometry.DefaultTube;
            Bend = geometry.DefaultBends[Tube];
            Leg = geometry.DefaultLegs[Tube];
            CapillarSocket = geometry.DefaultCapillarSockets[Tube];
            BendTubeJoint = FilterBendTubeJoints(normsData).FirstOrDefault();
            LegTubeJoint = FilterLegTubeJoints(normsData).FirstOrDefault();
            CapillarSocketTubeJoint = FilterCapillarSocketTubeJoints(normsData).FirstOrDefault();
            // Left null because FilterLegHeaderJoint needs a header, which is not known here.
            LegHeaderJoint = null;
            CapillarSocketCapillarJoint = null;
            Norm = Tube.GetCompatibleNorms(normsData).FirstOrDefault();
            projectDate = prjDate;
        }

        /// <summary>
        /// Rebuilds a saved configuration from a reader row. Every optional part whose code column
        /// is null stays null, and any other code is looked up in the provider's collections. The
        /// tube code has no null check, so the row must name a tube.
        /// </summary>
        public TubesData(IDataProvider dataProvider, IDataReader heReader, DateTime prjDate)
        {
            var bendCode = heReader["BendStockCode"].ConvertTo<string>();
            var legCode = heReader["LegStockCode"].ConvertTo<string>();
            var capillarSocketCode = heReader["CapillarSocketStockCode"].ConvertTo<string>();
            var bendJointCode = heReader["BendTubeJoint"].ConvertTo<string>();
            var legJointCode = heReader["LegTubeJoint"].ConvertTo<string>();
            var legHeaderJointCode = heReader["LegHeaderJoint"].ConvertTo<string>();
            var csJointCode = heReader["CapillarSocketTubeJoint"].ConvertTo<string>();
            var csCapJointCode = heReader["CapillarSocketCapillarJoint"].ConvertTo<string>();
            var normId = heReader["IdTubeNorm"].ConvertTo<int?>();

            Tube = dataProvider.Tubes[heReader["TubeStockCode"].ConvertTo<string>()];
            Bend = bendCode == null ? null : dataProvider.Bends[bendCode];
            Leg = legCode == null ? null : dataProvider.Legs[legCode];
            CapillarSocket = capillarSocketCode == null ? null : dataProvider.CapillarSockets[capillarSocketCode];
            BendTubeJoint = bendJointCode == null ? null : dataProvider.Joints[bendJointCode];
            LegTubeJoint = legJointCode == null ? null : dataProvider.Joints[legJointCode];
            CapillarSocketTubeJoint = csJointCode == null ? null : dataProvider.Joints[csJointCode];
            LegHeaderJoint = legHeaderJointCode == null ? null : dataProvider.Joints[legHeaderJointCode];
            CapillarSocketCapillarJoint = csCapJointCode == null ? null : dataProvider.Joints[csCapJointCode];
            Norm = normId == null ? null : dataProvider.ProductNorms[normId.Value];
            projectDate = prjDate;
        }

        /// <summary>
        /// Copies the eleven values into a new instance. The copy shares the same stock item, joint
        /// and norm objects, so only later reassignments stay independent.
        /// </summary>
        public TubesData(TubesData other)
        {
            Tube = other.Tube;
            Bend = other.Bend;
            Leg = other.Leg;
            CapillarSocket = other.CapillarSocket;
            BendTubeJoint = other.BendTubeJoint;
            LegTubeJoint = other.LegTubeJoint;
            CapillarSocketTubeJoint = other.CapillarSocketTubeJoint;
            LegHeaderJoint = other.LegHeaderJoint;
            CapillarSocketCapillarJoint = other.CapillarSocketCapillarJoint;
            Norm = other.Norm;
            projectDate = other.projectDate;
        }

        public override string ToString()
        {
            // Formats bend, leg and socket through JointedItem and DoubleJointedItem, so missing
            // parts print as "null".
            return $"{Tube} {Norm} {new JointedItem<StockBend>(Bend, BendTubeJoint)}" + 
                   $" {new DoubleJointedItem<StockLeg>(Leg, LegTubeJoint, LegHeaderJoint)}" + 
                   $" {new DoubleJointedItem<StockCapillarSocket>(CapillarSocket, CapillarSocketTubeJoint, capillarSocketCapillarJoint)}";
        }

        public override bool Equals(object obj)
        {
            // Tuple equality compares each of the eleven values with its default equality
            // comparer. Two instances with the same parts and project date are therefore equal
            // even when they are distinct objects.
            return obj is TubesData other &&
                (ReferenceEquals(this, other) ||
                        (Tube, Norm, Bend, Leg, CapillarSocket, BendTubeJoint, LegTubeJoint, CapillarSocketTubeJoint, LegHeaderJoint, CapillarSocketCapillarJoint, projectDate).Equals(
                        (other.Tube, other.Norm, other.Bend, other.Leg, other.CapillarSocket, other.BendTubeJoint, other.LegTubeJoint, other.CapillarSocketTubeJoint, other.LegHeaderJoint, other.CapillarSocketCapillarJoint, other.projectDate)));
        }

        /// <summary>
        /// A constant hash stays consistent with Equals however the settable properties change, at
        /// the price of putting every instance in the same hash bucket.
        /// </summary>
        public override int GetHashCode() => 0;

        public IEnumerable<StockItem> GetStockItems()
        {
            // Tube is always yielded, even when null; the other parts only when set.
            yield return Tube;
            if (Bend != null) yield return Bend;
            if (Leg != null) yield return Leg;
            if (CapillarSocket != null) yield return CapillarSocket;
        }

        /// <summary>
        /// Runs lazily: nothing is checked or replaced until the caller enumerates. Each part is
        /// swapped just after its old and new pair is yielded, so stopping early leaves later parts
        /// unchanged. A part is replaced only when it is deprecated on or before prjDate and a
        /// replacement exists. The cast throws if the replacement is not the same kind of item.
        /// </summary>
        public IEnumerable<(StockItem oldItem, StockItem newItem)> ReplaceExpiredStockItems(DateTime prjDate)
        {
            // Note: if the replacement is deprecated, replace will not be done
            // This can lead to inconsistent situations, where expired tubes are used with new bends or vice-versa.
            // However, if replacing the replacement item is not automatized, the user is allowed to "shoot in his own foot".
            // No warning is shown to the user because material replacement is done after data selection in DBMPU.
            #region Tube
            if (Tube.IsDeprecated && Tube.DeprecationDate <= prjDate && Tube.Replacement != null)
            {
                // Contract.Assert is compiled only when DEBUG or CONTRACTS_FULL is defined, so in
                // other builds this and the other preconditions in this class are not checked.
                Contract.Assert(!Tube.Replacement.IsDeprecated);
                yield return (Tube, Tube.Replacement);
                Tube = (StockTube)Tube.Replacement;
            }
            #endregion
            #region Bend
            if (Bend != null && Bend.IsDeprecated && Bend.DeprecationDate <= prjDate && Bend.Replacement != null)
            {
                Contract.Assert(!Bend.Replacement.IsDeprecated);
                yield return (Bend, Bend.Replacement);
                Bend = (StockBend)Bend.Replacement;
            }
            #endregion
            #region Leg
            if (Leg != null && Leg.IsDeprecated && Leg.DeprecationDate <= prjDate && Leg.Replacement != null)
            {
                Contract.Assert(!Leg.Replacement.IsDeprecated);
                yield return (Leg, Leg.Replacement);
                Leg = (StockLeg)Leg.Replacement;
            }
            #endregion
            #region CapillarSocket
            if (CapillarSocket != null && CapillarSocket.IsDeprecated && CapillarSocket.DeprecationDate <= prjDate && CapillarSocket.Replacement != null)
            {
                Contract.Assert(!CapillarSocket.Replacement.IsDeprecated);
                yield return (CapillarSocket, CapillarSocket.Replacement);
                CapillarSocket = (StockCapillarSocket)CapillarSocket.Replacement;
            }
            #endregion
        }

        /// <summary>
        /// Adds the extra length at both ends and scales by Shortening: finnedLength 1000,
        /// ExtraLength 15 and Shortening 1.02 give (1000 + 30) × 1.02 = 1050.6.
        /// </summary>
        public double GetTubesEffectiveLength(double finnedLength)
        {
            Contract.Assert(finnedLength > 0);
            Contract.Assert(!double.IsNaN(finnedLength));

            return (finnedLength + Tube.ExtraLength * 2) * Tube.Shortening;
        }

        #region Inner Volume
        public double GetTubesInnerVolume(int tubesCount, double tubeLength)
        {
            Contract.Assert(tubesCount >= 0);
            Contract.Assert(tubeLength > 0);

            // Uses the expanded diameter less the wall on one side. ODAfterExpansion 10 and
            // Thickness 0.5 give radius 4.5, so 10 tubes of length 1000 hold 4.5² × π × 1000 × 10
            // / 1,000,000 ≈ 0.636.
            var radiusInside = Tube.ODAfterExpansion / 2 - Tube.Thickness;
            return radiusInside * radiusInside * Math.PI * tubeLength * tubesCount / 1_000_000;
        }

        /// <returns> Volume in dm3</returns>
        public double GetBendsInnerVolume(int tubesCount, int circuitsCount, bool areHairPinsSupported, bool hasOppositeHeaders)
        {
            Contract.Assert(tubesCount >= 0);
            Contract.Assert(circuitsCount >= 0);
            // A missing bend contributes zero; otherwise the bend count from TubeRules is
            // multiplied by the volume of one bend.
            return Bend == null
                ? 0
                : TubeRules.GetBendsCount(tubesCount, circuitsCount, areHairPinsSupported, hasOppositeHeaders) * Bend.Volume;
        }

        public double GetLegsInnerVolume(int circuitsCount, int capillarsCount)
        {
            Contract.Assert(circuitsCount >= 0);
            Contract.Assert(capillarsCount >= 0);

            // Legs are counted as two per circuit minus one per capillar: 4 circuits and 2
            // capillars give 4 × 2 − 2 = 6 legs.
            return Leg == null
                    ? 0
                    : (
                        circuitsCount * 2 - capillarsCount
                      ) * Leg.Volume;
        }

        public double GetCapillarSocketsInnerVolume(int capillarsCount)
        {
            // Accepts zero like GetLegsInnerVolume, since GetInnerVolume passes the same count to
            // both and a coil without gas circuits has no capillars.
            Contract.Assert(capillarsCount >= 0);

            return CapillarSocket == null
                    ? 0
                    : capillarsCount * CapillarSocket.Volume;
        }

        #endregion
        #region Weight

        public double GetTubesWeight(int tubesCount, double tubeLength)
        {
            Contract.Assert(tubesCount >= 0);
            Contract.Assert(tubeLength > 0);

            // The wall volume comes from the nominal outer diameter, not the expanded one used for
            // inner volume. The two "Area" values are already volumes because they include the
            // length.
            var outerRadius = Tube.OD / 2;
            var innerRadius = outerRadius - Tube.Thickness;
            var outerArea = outerRadius * outerRadius * Math.PI * tubeLength;
            var innerArea = innerRadius * innerRadius * Math.PI * tubeLength;
            var volume = (outerArea - innerArea) / 1_000_000;
            // Example: OD 10, Thickness 0.5 and length 1000 give π × (25 − 20.25) × 1000 /
            // 1,000,000 ≈ 0.0149 per tube. With Density 8900, 10 tubes weigh 0.149 × 8900 / 1000 ≈
            // 1.33.
            return volume * tubesCount * Tube.Material.Density / 1_000;
        }

        public double GetTubesGrossWeight(int tubesCount, double tubeLength)
        {
            Contract.Assert(tubesCount > 0);
            Contract.Assert(tubeLength > 0);

            // Waste is a fraction of the net weight: 1.33 with Waste 0.1 gives 1.46.
            var weight = GetTubesWeight(tubesCount, tubeLength);
            var waste = weight * Tube.Waste;
            return weight + waste;
        }

        /// <returns> Weight in kg </returns>
        public double GetBendsWeight(int tubesCount, int circuitsCount, bool areHairPinsSupported,
            bool hasOppositeHeaders)
        {
            Contract.Assert(tubesCount >= 0);
            Contract.Assert(circuitsCount >= 0);

            return Bend == null
                    ? 0
                    : TubeRules.GetBendsCount(tubesCount, circuitsCount, areHairPinsSupported, hasOppositeHeaders) *
                      Bend.Weight;
        }

        public double GetBendsGrossWeight(int tubesCount, int circuitsCount, bool areHairPinsSupported, bool hasOppositeHeaders)
        {
            Contract.Assert(tubesCount > 0);
            Contract.Assert(circuitsCount > 0);

            if (Bend == null)
                return 0;

            int count = TubeRules.GetBendsCount(tubesCount, circuitsCount, areHairPinsSupported, hasOppositeHeaders);
            // Waste is rounded to whole bends with Math.Round's default round-half-to-even. At
            // Waste 0.05, 25 bends add 1 (1.25), 30 add 2 (1.5) and 50 add 2 (2.5).
            var waste = (int)Math.Round(count * Bend.Waste);
            return (count + waste) * Bend.Weight;
        }

        /// <summary>
        /// Takes the leg count directly, unlike GetLegsInnerVolume, which derives it from circuits
        /// and capillars.
        /// </summary>
        public double GetLegsWeight(int legsCount)
        {
            Contract.Assert(legsCount >= 0);

            return Leg == null
                    ? 0
                    : legsCount * Leg.Weight;
        }

        public double GetLegsGrossWeight(int legsCount)
        {
            Contract.Assert(legsCount > 0);

            if (Leg == null)
                return 0;

            // Whole legs of waste, rounded half to even like the bend waste.
            var waste = (int)Math.Round(legsCount * Leg.Waste);
            return (legsCount + waste) * Leg.Weight;
        }

        public double GetCapillarSocketsWeight(int capillarsCount)
        {
            Contract.Assert(capillarsCount >= 0);

            return CapillarSocket == null
                    ? 0
                    : capillarsCount * CapillarSocket.Weight;
        }
        #endregion
        #region Cost

        public decimal GetTubesCost(int tubesCount, double tubeLength)
        {
            Contract.Assert(tubesCount > 0);
            Contract.Assert(tubeLength > 0);
            // Tube cost scales with gross weight, so Tube.Cost is applied per unit of weight,
            // waste included.
            return (decimal)GetTubesGrossWeight(tubesCount, tubeLength) * (decimal)Tube.Cost;
        }

        public decimal GetBendsCost(int tubesCount, int circuitsCount, bool areHairPinsSupported, bool hasOppositeHeaders)
        {
            Contract.Assert(tubesCount > 0);
            Contract.Assert(circuitsCount > 0);
            if (Bend == null)
                return 0;

            var count = TubeRules.GetBendsCount(tubesCount, circuitsCount, areHairPinsSupported, hasOppositeHeaders);
            // Bend, leg and socket costs count whole pieces with the same rounded waste as the
            // gross weights, then multiply by the unit cost converted to decimal.
            var waste = (int)Math.Round(count * Bend.Waste);
            return (count + waste) * (decimal)bend.Cost;
        }

        public decimal GetLegsCost(int legsCount)
        {
            Contract.Assert(legsCount > 0);

            if (Leg == null)
                return 0;

            var waste = (int)Math.Round(legsCount * Leg.Waste);
            return (legsCount + waste) * (decimal)Leg.Cost;
        }

        public decimal GetCapillarSocketsCost(int capillarsCount)
        {
            Contract.Assert(capillarsCount > 0);

            if (CapillarSocket == null)
                return 0;

            // Unlike GetCapillarSocketsWeight, which counts no waste, the cost adds rounded waste
            // sockets.
            var waste = (int)Math.Round(capillarsCount * CapillarSocket.Waste);
            return (capillarsCount + waste) * (decimal)CapillarSocket.Cost;
        }
        #endregion
        #region Aggregators

        /// <summary>
        /// Uses finnedLength plus both extra lengths without Shortening, while GetWeight and
        /// GetCost use the shortened effective length. Bends are counted without hairpins or
        /// opposite headers.
        /// </summary>
        public double GetInnerVolume(int tubesCount, int circuitsCount, int capillarsCount, double finnedLength)
        {
            return GetTubesInnerVolume(tubesCount, finnedLength + 2 * Tube.ExtraLength)
                   + GetBendsInnerVolume(tubesCount, circuitsCount, false, false)
                   + GetLegsInnerVolume(circuitsCount, capillarsCount)
                   + GetCapillarSocketsInnerVolume(capillarsCount);
        }

        public double GetWeight(int tubesCount, int circuitsCount, int capillarsCount, double finnedLength)
        {
            // Same leg count as GetLegsInnerVolume: two per circuit minus one per capillar.
            var legsCount = circuitsCount * 2 - capillarsCount;
            return GetTubesWeight(tubesCount, GetTubesEffectiveLength(finnedLength))
                + GetBendsWeight(tubesCount, circuitsCount, false, false)
                + GetLegsWeight(legsCount)
                + GetCapillarSocketsWeight(capillarsCount);
        }

        /// <summary>
        /// Takes legsCount from the caller instead of deriving it, and adds waste for every part.
        /// In builds that check contracts, a zero count for any part trips an assert before the
        /// null-item check, even when that part is absent.
        /// </summary>
        public decimal GetCost(int tubesCount, int circuitsCount, int legsCount, int capillarsCount, double finnedLength)
        {
            return GetTubesCost(tubesCount, GetTubesEffectiveLength(finnedLength))
                 + GetBendsCost(tubesCount, circuitsCount, false, false)
                 + GetLegsCost(legsCount)
                 + GetCapillarSocketsCost(capillarsCount);
        }

        /// <remarks>
        /// There are no calculations associated with Surface in AlvaNix. Hence, this does not belong in Models.
        /// </remarks>
        public double GetSurface(Geometry geometry, Dimension finnedDimensions, bool isBareTubes)
        {
            // m2 = Tubes per Row * Rows Count * Tube Length(m) * Circonference in m (from Diameter in mm)
            double tubesCountInWidth = geometry.GetTubesPerRow(finnedDimensions.Height);
            double rowsCountInDepth = geometry.GetRows(finnedDimensions.Depth);
            // Bare tubes use the nominal OD and expanded tubes the OD after expansion, both
            // converted from mm to m. Example: 20 tubes per row, 4 rows, OD 10 mm and length 1000
            // mm give 80 × π × 0.01 × 1 ≈ 2.51 m2.
            double d = (isBareTubes ? Tube.OD : Tube.ODAfterExpansion) / 1000.0;
            return tubesCountInWidth * rowsCountInDepth * Math.PI * d * (finnedDimensions.Length / 1000.0);
        }
        #endregion
        #region Filters

        public IEnumerable<DoubleJointedItem<StockPipe>> FilterHeaders(
            HeatExchangerType heType,
            NormsData normsData = null,
            OperatingConditions operatingConditions = null,
            Material material = null,
            ProductNorm norm = null,
            int? circuitsCount = null,
            double? od = default,
            double? thickness = default)
        {
            // With no tube there is nothing to filter. Otherwise the tube's header list is
            // filtered with this instance's project date plus the given criteria.
            if (Tube == null)
                return Enumerable.Empty<DoubleJointedItem<StockPipe>>();
            return Tube.SupportedHeaders.FilterBy(projectDate, heType, normsData, operatingConditions, material, norm, circuitsCount, od, thickness);
        }

        public IEnumerable<DoubleJointedItem<StockCapillar>> FilterCapillars(
            NormsData normsData = null,
            OperatingConditions operatingConditions = null,
            Material material = null,
            double? od = default,
            double? thickness = default)
        {
            // Same pattern as FilterHeaders, applied to the tube's capillar list.
            if (Tube == null)
                return Enumerable.Empty<DoubleJointedItem<StockCapillar>>();
            return Tube.SupportedCapillars.FilterBy(projectDate, normsData, operatingConditions, material, od, thickness);
        }

        public IEnumerable<Joint> FilterBendTubeJoints(NormsData normsData = null, OperatingConditions operatingConditions = null)
        {
            if (Bend == null)
                return Enumerable.Empty<Joint>();
            // The joints come from the tube's compatibility list for this bend, then are narrowed
            // by norms and operating conditions.
            return Tube.GetSupportedJoints(Bend).FilterBy(normsData, operatingConditions);
        }

        public IEnumerable<Joint> FilterLegTubeJoints(NormsData normsData = null, OperatingConditions operatingConditions = null)
        {
            if (Leg == null)
                return Enumerable.Empty<Joint>();
            return Tube.GetSupportedJoints(Leg).FilterBy(normsData, operatingConditions);
        }

        /// <summary>
        /// The first constructor uses the first result of this filter and the two above as the
        /// default joints.
        /// </summary>
        public IEnumerable<Joint> FilterCapillarSocketTubeJoints(NormsData normsData = null, OperatingConditions operatingConditions = null)
        {
            if (CapillarSocket == null)
                return Enumerable.Empty<Joint>();
            return Tube.GetSupportedJoints(CapillarSocket).FilterBy(normsData, operatingConditions);
        }


        /// <remarks>
        /// Trust the caller to not crash the program with null <paramref name="header"/>  
        /// because the only GHE has not leg header joint.
        /// </remarks>
        public IEnumerable<Joint> FilterLegHeaderJoint(StockPipe header, NormsData normsData = null, OperatingConditions operatingConditions = null)
        {
            // Unlike the other joint filters, the lookup goes through the leg's list for the
            // header rather than through the tube's.
            if (Leg == null)
                return Enumerable.Empty<Joint>();
            // header can't be null, except if the data is corrupted somehow, for GHE there is no leg header theorically
            return leg.GetSupportedJoints(header).FilterBy(normsData, operatingConditions);
        }
        #endregion
    }
}
