/*
 * Models a drop eliminator option as a blade stock item, an optional metal-sheet frame and a
 * DropEliminatorType, and turns a finned length and height into weight and cost. Blade, comb and
 * frame-section figures are computed per part, and GetWeight, GetGrossWeight and GetCost add them
 * up, counting each frame part twice per section in both directions. Every calculation returns
 * zero when Type is None or no drop eliminator is set, and the comb and frame methods also return
 * zero when their own stock item is missing. When loading from a data reader, stock references
 * come from an IDataProvider. ReplaceExpiredStockItems can swap a deprecated blade item for its
 * replacement.
 */
using System;
using System.Collections.Generic;
using System.Data;

using AlvaNix;

namespace QuareTro
{
    [Serializable]
    public class DropEliminatorData : ObservableObject
    {
        private StockDropEliminator dropEliminator;

        private StockMetalSheet frame;

        private DropEliminatorType type;

        public DropEliminatorType Type { get => type; set => SetField(ref type, value); }

        public StockDropEliminator DropEliminator { get => dropEliminator; set => SetField(ref dropEliminator, value); }

        public StockMetalSheet Frame { get => frame; set => SetField(ref frame, value); }

        public DropEliminatorData()
        {
            this.Type = DropEliminatorType.None;
        }

        /// <summary>
        /// Loads from the current row of heReader. A null stock code leaves DropEliminator or Frame
        /// null instead of looking it up in dataProvider.
        /// </summary>
        public DropEliminatorData(IDataProvider dataProvider, IDataReader heReader)
        {
            var stockCode = heReader["DropEliminatorStockCode"].ConvertTo<string>();
            var frameStockCode = heReader["DropEliminatorFrameStockCode"].ConvertTo<string>();
            this.DropEliminator = stockCode == null ? null : dataProvider.DropEliminators[stockCode];
            this.Frame = frameStockCode == null ? null : dataProvider.MetalSheets[frameStockCode];
            this.Type = heReader["DropEliminatorType"].ConvertTo<DropEliminatorType>();
        }

        public DropEliminatorData(DropEliminatorData other)
        {
            this.DropEliminator = other.DropEliminator;
            this.Frame = other.Frame;
            this.Type = other.Type;
        }

        /// <summary>
        /// Yields the frame, then the drop eliminator, then its comb, skipping any that is null, so
        /// the sequence holds zero to three items.
        /// </summary>
        public IEnumerable<StockItem> GetStockItems()
        {
            if (Frame != null)
                yield return Frame;

            if (DropEliminator != null)
                yield return DropEliminator;

            if (DropEliminator?.Comb != null)
                yield return DropEliminator.Comb;
        }

        /// <summary>
        /// This is a lazy iterator. The (old, replacement) pair is yielded first, and
        /// DropEliminator is reassigned only when the caller asks for the next element, so the
        /// result must be enumerated to the end (for example with ToList) for the swap to happen.
        /// An item qualifies only if it is deprecated, its DeprecationDate is on or before prjDate,
        /// and it has a Replacement. The cast throws if that replacement is not a
        /// StockDropEliminator.
        /// </summary>
        public IEnumerable<(StockItem, StockItem)> ReplaceExpiredStockItems(DateTime prjDate)
        {
            if (DropEliminator != null && DropEliminator.IsDeprecated && DropEliminator.DeprecationDate <= prjDate &&
            DropEliminator.Replacement != null)
            {
                yield return (this.DropEliminator, this.DropEliminator.Replacement);
                this.DropEliminator = (StockDropEliminator)this.DropEliminator.Replacement;
            }

        }
        /// <summary>
        /// Blade weight is the blade count times the blade length divided by 1000 times
        /// BladeWeight, and the count depends on the vertical sections for the height. Example: 10
        /// blades of length 500 with BladeWeight 2 give 10 * 500 / 1000 * 2 = 10.
        /// </summary>
        public double GetBladesWeight(double finnedLength, double finnedHeight)
        {
            if (this.Type == DropEliminatorType.None || this.DropEliminator == null) return 0;

            var verticalSections = this.DropEliminator.GetVerticalSections(finnedHeight);
            var bladesCount = this.DropEliminator.GetBladesCount(finnedLength, verticalSections);
            var bladesWeight = bladesCount * this.DropEliminator.GetBladesLength(finnedHeight) / 1000.0 * this.DropEliminator.BladeWeight;
            return bladesWeight;
        }

        /// <summary>
        /// Adds Waste as a fraction, so a weight of 10 with Waste 0.05 gives 10.5.
        /// </summary>
        public double GetBladesGrossWeight(double finnedLength, double finnedHeight)
        {
            if (this.Type == DropEliminatorType.None || this.DropEliminator == null) return 0;

            return this.GetBladesWeight(finnedLength, finnedHeight) * (1 + this.DropEliminator.Waste);
        }

        /// <summary>
        /// Gross blade weight times Cost.Value, converted to decimal only after the double
        /// arithmetic.
        /// </summary>
        public decimal GetBladesCost(double finnedLength, double finnedHeight)
        {
            if (this.Type == DropEliminatorType.None || this.DropEliminator == null) return 0.0M;

            return (decimal)this.GetBladesGrossWeight(finnedLength, finnedHeight) * this.DropEliminator.Cost.Value;
        }


        /// <summary>
        /// Two combs per group of up to nine blades, for each started 1000 of height. Example: 20
        /// blades at height 1500 give ceil(20/9) = 3 and ceil(1.5) = 2, so 2 * 3 * 2 = 12.
        /// </summary>
        public int GetCombsCount(double finnedLength, double finnedHeight)
        {
            if (this.Type == DropEliminatorType.None || this.DropEliminator == null || this.DropEliminator.Comb == null) return 0;
            var verticalSections = this.DropEliminator.GetVerticalSections(finnedHeight);
            var bladesCount = this.DropEliminator.GetBladesCount(finnedLength, verticalSections);

            return 2 * (int)(Math.Ceiling(bladesCount / 9.0d) * Math.Ceiling(finnedHeight / 1000));
        }

        public double GetCombsWeight(double finnedLength, double finnedHeight)
        {
            if (this.Type == DropEliminatorType.None || this.DropEliminator == null || this.DropEliminator.Comb == null) return 0;

            var combWeight = finnedLength * finnedHeight * 0.0;
            return combWeight;
        }

        public double GetCombsGrossWeight(double finnedLength, double finnedHeight)
        {
            if (this.Type == DropEliminatorType.None || this.DropEliminator == null || this.DropEliminator.Comb == null) return 0;

            return this.GetCombsWeight(finnedLength, finnedHeight) * this.DropEliminator.Comb.Waste;
        }

        /// <summary>
        /// Combs are priced by count rather than by weight: GetCombsCount times the comb's
        /// Cost.Value.
        /// </summary>
        public decimal GetCombsCost(double finnedLength, double finnedHeight)
        {
            if (this.Type == DropEliminatorType.None || this.DropEliminator == null || this.DropEliminator.Comb == null) return 0.0M;

            return (decimal)this.GetCombsCount(finnedLength, finnedHeight) * this.DropEliminator.Comb.Cost.Value;
        }

        /// <summary>
        /// One frame piece spans finnedDimension split evenly over sectionsCount, with a depth of
        /// ExtraDepth plus 80. A sectionsCount of 0 gives an infinite width, because the division
        /// is done in double.
        /// </summary>
        public Dimension GetFrameSectionPartDimensions(double finnedDimension, int sectionsCount)
        {
            if (this.Type == DropEliminatorType.None || this.DropEliminator == null || this.Frame == null)
                return new Dimension(0, 0, 0);

            return new Dimension(finnedDimension / sectionsCount, this.DropEliminator.ExtraDepth + 80, 0);
        }

        public double GetFrameSectionPartVolume(double finnedDimension, int sectionsCount)
        {
            if (this.Type == DropEliminatorType.None || this.DropEliminator == null || this.Frame == null)
                return 0;

            // Area of the piece times the sheet Thickness, scaled down by 1000000.
            return this.GetFrameSectionPartDimensions(finnedDimension, sectionsCount).AreaA * Frame.Thickness / 1000000.0;
        }

        public double GetFrameSectionPartWeight(double finnedDimension, int sectionsCount)
        {
            if (this.Type == DropEliminatorType.None || this.DropEliminator == null || this.Frame == null)
                return 0;

            // Volume times the frame material's Density, divided by 1000.
            return this.GetFrameSectionPartVolume(finnedDimension, sectionsCount) * Frame.Material.Density / 1000.0;
        }

        public double GetFrameSectionPartGrossWeight(double finnedDimension, int sectionsCount)
        {
            if (this.Type == DropEliminatorType.None || this.DropEliminator == null || this.Frame == null)
                return 0;

            return GetFrameSectionPartWeight(finnedDimension, sectionsCount) * (1 + this.Frame.Waste);
        }

        public decimal GetFrameSectionPartCost(double finnedDimension, int sectionsCount)
        {
            if (this.Type == DropEliminatorType.None || this.DropEliminator == null || this.Frame == null)
                return 0.0M;

            return (decimal)this.GetFrameSectionPartGrossWeight(finnedDimension, sectionsCount) * this.Frame.Cost.Value;
        }

        /// <summary>
        /// Each frame part weight is multiplied by 2 and by the section count in its own direction.
        /// For example, a length of 2000 with 2 horizontal sections gives four pieces of width 1000
        /// along the length. When Frame is null the frame terms are zero, so the total covers
        /// blades and combs only.
        /// </summary>
        public double GetWeight(double finnedLength, double finnedHeight)
        {
            if (this.Type == DropEliminatorType.None || this.DropEliminator == null)
                return 0;

            var weight = 0.0;

            var horizontalSections = this.DropEliminator.GetHorizontalSections(finnedLength);
            var verticalSections = this.DropEliminator.GetVerticalSections(finnedHeight);

            weight += this.GetBladesWeight(finnedLength, finnedHeight);
            weight += this.GetCombsWeight(finnedLength, finnedHeight);

            weight += this.GetFrameSectionPartWeight(finnedLength, horizontalSections) * 2 * horizontalSections;
            weight += this.GetFrameSectionPartWeight(finnedHeight, verticalSections) * 2 * verticalSections;

            return weight;
        }

        /// <summary>
        /// Same sum as GetWeight but built from gross weights, so each part carries its own waste
        /// factor.
        /// </summary>
        public double GetGrossWeight(double finnedLength, double finnedHeight)
        {
            if (this.Type == DropEliminatorType.None || this.DropEliminator == null)
                return 0;

            var grossWeight = 0.0;

            var horizontalSections = this.DropEliminator.GetHorizontalSections(finnedLength);
            var verticalSections = this.DropEliminator.GetVerticalSections(finnedHeight);

            grossWeight += this.GetBladesGrossWeight(finnedLength, finnedHeight);
            grossWeight += this.GetCombsGrossWeight(finnedLength, finnedHeight);

            grossWeight += this.GetFrameSectionPartGrossWeight(finnedLength, horizontalSections) * 2 * horizontalSections;
            grossWeight += this.GetFrameSectionPartGrossWeight(finnedHeight, verticalSections) * 2 * verticalSections;

            return grossWeight;
        }

        /// <summary>
        /// Stock items are costed part by part. Otherwise the price comes from PriceRules, whose
        /// own section counts split the length and height, and the cost of one section is
        /// multiplied by the number of sections. Example: 2 horizontal and 3 vertical sections for
        /// 2000 by 3000 price one 1000 by 1000 section six times.
        /// </summary>
        public decimal GetCost(double finnedLength, double finnedHeight)
        {
            if (this.Type == DropEliminatorType.None || this.DropEliminator == null)
                return 0.0M;

            var cost = 0.0M;

            if (DropEliminator.IsOnStock)
            {
                var horizontalSections = this.DropEliminator.GetHorizontalSections(finnedLength);
                var verticalSections = this.DropEliminator.GetVerticalSections(finnedHeight);

                cost += this.GetBladesCost(finnedLength, finnedHeight);
                cost += this.GetCombsCost(finnedLength, finnedHeight);

                cost += this.GetFrameSectionPartCost(finnedLength, horizontalSections) * 2 * horizontalSections;
                cost += this.GetFrameSectionPartCost(finnedHeight, verticalSections) * 2 * verticalSections;
            }
            else
            {
                var horizontalSections = PriceRules.GetHorizontalSections(finnedLength);
                var verticalSections = PriceRules.GetVerticalSections(finnedHeight);

                cost = horizontalSections * verticalSections * PriceRules.GetCDZDropEliminatorCost(finnedLength / horizontalSections, finnedHeight / verticalSections, DropEliminator.MaterialType);
            }

            return cost;
        }

        public override string ToString()
        {
            // Type None prints "N/A" even when stock items are set.
            if (this.Type == DropEliminatorType.None) return "N/A";

            return $"{this.DropEliminator} - {this.Type} - {this.Frame}";
        }

        public override bool Equals(object obj)
        {
            var drop = obj as DropEliminatorData;
            if (drop == null) return false;
            if (ReferenceEquals(this, drop)) return true;

            // Compares Type, DropEliminator and Frame as a tuple, each with its own Equals.
            return (Type, DropEliminator, Frame).Equals((drop.Type, drop.DropEliminator, drop.Frame));
        }

        public override int GetHashCode()
        {
            return 0;
        }
    }
}
