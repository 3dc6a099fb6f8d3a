using System;
using System.Collections.Generic;
using System.Data;

namespace QuareTro {
    [Serializable]
    public class DefrostResistorsData : ObservableObject {

        StockDefrostResistor defrostResistor;
        int resistorsCount;

        /// <summary>
        /// Defrost resistor stock code
        /// </summary>
        public StockDefrostResistor DefrostResistor {
            get => defrostResistor;
            set => SetField(ref defrostResistor, value);
        }

        /// <summary>
        /// Gets true if <see cref="ResistorsCount"/> is greater than zero
        /// </summary>
        public bool HasResistors => resistorsCount > 0;
        /// <summary>
        /// Number of PAIRS of defrost resistors
        /// </summary>
        public int ResistorsCount {
            get => resistorsCount;
            set {
                // Pair count is rounded up to a multiple of the resistor's minimum pairs; with no
                // resistor set the multiple is 0. Setting this before DefrostResistor skips that
                // rounding.
                int roundedNumber = (int)Math.Round(AlvaNix.Utils.CeilingToMultiple(value, DefrostResistor?.MinPairsCount ?? 0));
                SetField(ref resistorsCount, roundedNumber);
            }
        }
        /// <summary>
        /// Gets the total number of units to be purchased (considering minimum quantity and multiples)
        /// </summary>
        public int QuantityToBuy {
            get {
                if (HasResistors) {
                    // Pairs are rounded up to whole batches. Example: 7 pairs, batch 4 gives 8.
                    return (int)Math.Ceiling((double)ResistorsCount / DefrostResistor.BatchSize) * DefrostResistor.BatchSize;
                }

                return 0;
            }
        }
        public DefrostResistorsData() {
            resistorsCount = 0;
            defrostResistor = null;
        }

        /// <summary>
        /// Can be used only for T-Victory heat exchangers
        /// </summary>        
        public DefrostResistorsData(IDataProvider dataProvider, IDataReader heReader) {
            resistorsCount = AlvaNix.Utils.ConvertTo<int>(heReader["DefrostResistorsCount"]);
            // Resistor is looked up only when the count is non-zero, so a zero count always leaves
            // it null.
            defrostResistor = resistorsCount == 0 ? null : dataProvider.DefrostResistors[AlvaNix.Utils.ConvertTo<string>(heReader["DefrostResistorStockCode"])];
        }

        /// <summary>
        /// Old copy constructor
        /// </summary>               
        public DefrostResistorsData(DefrostResistorsData other) {
            resistorsCount = other.resistorsCount;
            defrostResistor = other.defrostResistor;
        }

        public IEnumerable<StockItem> GetStockItems() {
            if (DefrostResistor != null)
                yield return DefrostResistor;
        }

        /// <summary>
        /// Replaces expired stock items (if HP is older than its expiration date) and returns a colleciton of changed items
        /// </summary>
        public IEnumerable<(StockItem, StockItem)> ReplaceExpiredStockItems(DateTime prjDate) {
            // Replacement happens only once the deprecation date is on or before the project date
            // and a replacement exists.
            if (DefrostResistor != null && DefrostResistor.IsDeprecated && DefrostResistor.DeprecationDate <= prjDate && DefrostResistor.Replacement != null) {
                yield return (DefrostResistor, DefrostResistor.Replacement);
                // Setter runs after the yield, so the property changes only when the caller moves
                // past the first item.
                DefrostResistor = (StockDefrostResistor)DefrostResistor.Replacement;
            }
        }

        /// <summary>
        /// Gets a string representation of the object
        /// </summary>
        public override string ToString() {
            if (!HasResistors) {
                return "N/A";
            }

            return $"{DefrostResistor}x{ResistorsCount} pairs";
        }

        /// <summary>
        /// Determines whether the specified DefrostResistorsData is equal to the current DefrostResistorsData
        /// </summary>
        public override bool Equals(object obj) {
            if (obj is DefrostResistorsData other) {
                return this == other || (DefrostResistor, ResistorsCount).Equals((other.DefrostResistor, other.ResistorsCount));
            }

            return false;
        }

        /// <summary>
        /// Returns the hash code for this DefrostResistorsData
        /// </summary>
        public override int GetHashCode() {
            // Constant hash keeps Equals consistent with hashing while the compared fields can
            // change.
            return 0;
        }

        /// <summary>
        /// Gets the total weight (in kg.) of defrost resistors
        /// </summary>
        public double GetWeight(double finnedLength) {
            if (HasResistors) {
                //defrost resistors weight is equal to the weight/meter * (finnedLength + 10cm) / 1000 * n° of resistors
                return DefrostResistor.Weight * (finnedLength + 10) / 1000 * ResistorsCount;
            }

            return 0;
        }

        /// <summary>
        /// Gets the total cost of defrost resistors
        /// </summary>
        public decimal GetCost(double finnedLength) {
            if (HasResistors) {
                // Cost is charged on the bought quantity, while weight and power use the installed
                // pair count.
                return DefrostResistor.GetCost(finnedLength) * QuantityToBuy;
            }

            return 0.0M;
        }

        /// <summary>
        /// Gets the total power consumption (in kW) of defrost resistors
        /// </summary>
        public double GetPowerConsumption(double finnedLength) {
            if (HasResistors) {
                // Divided by 1000 to get kW.
                return DefrostResistor.GetPowerConsumption(finnedLength) * ResistorsCount / 1000;
            }

            return 0;
        }

        /// <summary>
        /// Given the total HE tube count, calcalculates the suggested number of defrost resistors as the closest upper resistors number
        /// used for the calculation of power consumption of the He, given the number of resistors is calculated, it is rounded with respect to the minimum quantity
        /// </summary>
        public int GetSuggestedResistorsNumber(int tubesCount) {
            if (DefrostResistor != null) {
                int minPairs = DefrostResistor.MinPairsCount;

                // One pair per 12 tubes, rounded up to a multiple of MinPairsCount. Example: 100
                // tubes, min 4: 8 stays 8; 110 tubes: 9 becomes 12.
                int rem = (tubesCount / 12) % minPairs;
                int res = ((tubesCount / 12) % minPairs == 0) ? (tubesCount / 12) : ((tubesCount / 12) + minPairs) - rem;

                int remainder = rem == 0 ? res % defrostResistor.BatchSize : ((res - minPairs + rem) % defrostResistor.BatchSize);

                // When the part beyond a whole batch is at most 15% of the result, the count is
                // rounded down to whole batches. A result of 0 (fewer than 12 tubes) divides 0 by
                // 0 here, the comparison is false and 0 is returned.
                if ((double)remainder / res <= 0.15) {
                    return res + (-(res % defrostResistor.BatchSize));
                }

                return res;
            }

            return 0;
        }
    }
}
