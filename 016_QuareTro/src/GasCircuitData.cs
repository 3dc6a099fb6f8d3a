namespace QuareTro
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using AlvaNix;

    /// <summary>
    /// Represent a gas excursion circuit.
    /// </summary>
    [Serializable]
    public class GasCircuitData : ObservableObject
    {
        private readonly DateTime projectDate;
        private readonly TubesData tubesData;
        private StockCapillar capillar;
        private JointedItem<StockDistributor> distributor1;
        private JointedItem<StockDistributor> distributor2;
        private double capillarsLength;
        private int fedCircuitsCount;
        #region Properties

        /// <summary>
        /// Capillars
        /// </summary>
        public StockCapillar Capillar
        {
            get => this.capillar; set => this.SetField(ref this.capillar, value);
        }

        /// <summary>
        /// Distributors
        /// </summary>
        public JointedItem<StockDistributor> Distributor1
        {
            get => this.distributor1; set => this.SetField(ref this.distributor1, value);
        }

        /// <summary>
        /// Distributors
        /// </summary>
        public JointedItem<StockDistributor> Distributor2
        {
            get => this.distributor2; set => this.SetField(ref this.distributor2, value);
        }

        /// <summary>
        /// Capillars
        /// </summary>
        public double CapillarsLength
        {
            get => this.capillarsLength; set => this.SetField(ref this.capillarsLength, value);
        }

        /// <summary>
        /// Fed circuits count.
        /// </summary>
        /// <remarks>
        /// This count is the sum of the fed circuits count of each vertical section.
        /// </remarks>
        public int FedCircuitsCount
        {
            get => this.fedCircuitsCount; set => this.SetField(ref this.fedCircuitsCount, value);
        }

        /// <summary>
        /// Gets the distributors count. <see cref="DistributorsCount"/> refers to <see cref="Distributor1"/> and <see cref="Distributor2"/> properties.
        /// </summary>
        public int DistributorsCount => this.Distributor2.Item is not null ? 2 : this.Distributor1.Item is not null ? 1 : 0;
        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GasCircuitData"/> class.
        /// </summary>
        /// <param name="normsData">Norms data</param>
        /// <param name="operatingConditions">Operating conditions</param>
        /// <param name="tubesData">Tubes data</param>
        /// <param name="capillarsLength">Capillars length</param>
        /// <param name="prjDate">Project date</param>
        public GasCircuitData(NormsData normsData, OperatingConditions operatingConditions, TubesData tubesData, double capillarsLength, DateTime prjDate)
        {
            var tube = tubesData.Tube;
            this.tubesData = tubesData;
            // Prefer an in-stock capillar of the tube's own material; if none is found, fall back
            // to the first capillar of any material, stocked or not.
            var capillarItem = this.FilterCapillars(normsData, operatingConditions, tube.Material).FirstOrDefault(c => c.Item.IsOnStock);
            // Comparing with default detects an empty result from FirstOrDefault; when both
            // searches are empty, Capillar becomes the item of a default value.
            capillarItem = capillarItem == default ? this.FilterCapillars(normsData, operatingConditions).FirstOrDefault() : capillarItem;
            this.Capillar = capillarItem.Item;
            this.FedCircuitsCount = 0;
            this.CapillarsLength = capillarsLength;

            // The project date is set before the search, because FilterDistributors reads it
            // during the search below.
            this.projectDate = prjDate;

            // FedCircuitsCount was set to zero just above, so the first distributor search asks
            // for zero capillar holes and never takes the two-distributor branch.
            var (d1, d2) = this.FindDistributorsPair(normsData, operatingConditions, this.Capillar?.OD ?? 0.0, this.FedCircuitsCount);
            this.Distributor1 = d1;
            this.Distributor2 = d2;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GasCircuitData"/> class.
        /// </summary>
        /// <param name="tubesData">Tubes data</param>
        /// <param name="dataProvider">Data provider</param>
        /// <param name="reader">Data reader</param>
        /// <param name="prjDate">The project date</param>
        public GasCircuitData(TubesData tubesData, IDataProvider dataProvider, IDataReader reader, DateTime prjDate)
        {
            var dist1StockCode = reader["Distributor1StockCode"].ConvertTo<string>();
            var dist2StockCode = reader["Distributor2StockCode"].ConvertTo<string>();
            var joint1WpsBps = reader["Distributor1Joint"].ConvertTo<string>();
            var joint2WpsBps = reader["Distributor2Joint"].ConvertTo<string>();
            this.tubesData = tubesData;
            // The indexer lookups assume the stored stock codes and joints still exist in the data
            // provider's catalogs.
            this.Capillar = dataProvider.Capillars[reader["CapillarsStockCode"].ConvertTo<string>()];
            this.FedCircuitsCount = reader["FedCircuitsCount"].ConvertTo<int>();
            this.CapillarsLength = reader["CapillarsLength"].ConvertTo<double>();
            // A distributor is restored only when both its stock code and its joint are stored; if
            // either one is null, the field keeps the default empty item.
            this.Distributor1 = dist1StockCode is not null && joint1WpsBps is not null ? new(dataProvider.Distributors[dist1StockCode], dataProvider.Joints[joint1WpsBps]) : default;
            this.Distributor2 = dist2StockCode is not null && joint2WpsBps is not null ? new(dataProvider.Distributors[dist2StockCode], dataProvider.Joints[joint2WpsBps]) : default;
            this.projectDate = prjDate;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GasCircuitData"/> class from another one.
        /// </summary>
        /// <param name="other">The other instance.</param>
        /// <param name="otherTubesData">Tubes data</param>
        public GasCircuitData(GasCircuitData other, TubesData otherTubesData)
        {
            this.tubesData = otherTubesData;
            this.Capillar = other.Capillar;
            this.FedCircuitsCount = other.FedCircuitsCount;
            this.CapillarsLength = other.CapillarsLength;
            this.Distributor1 = other.Distributor1;
            this.Distributor2 = other.Distributor2;
            // The copy shares the same stock item and distributor values as the source; only the
            // tubes data is swapped.
            this.projectDate = other.projectDate;
        }
        #endregion
        /// <summary>
        /// Returns a <see cref="string"/> that represents the current object.
        /// </summary>
        /// <returns>
        /// A <see cref="string"/> that represents the current object.
        /// </returns>
        public override string ToString() => $"{this.Capillar} - Length: {this.CapillarsLength} - {this.Distributor1} - {this.Distributor2}";

        /// <summary>
        /// Checks whether this <see cref="GasCircuitData"/> object is equal to another specified object.
        /// </summary>
        /// <param name="obj">The object to compare with this one.</param>
        /// <returns><c>true</c> if the specified object is equal to this one; <c>false</c>, otherwise.</returns>
        public override bool Equals(object obj)
        {
            return obj is GasCircuitData other
                && (ReferenceEquals(this, other)
                    || (this.CapillarsLength.AreSimilar(other.CapillarsLength) // Prevent tiny errors.
                    && (this.FedCircuitsCount, this.Capillar, this.Distributor1, this.Distributor2, this.projectDate)
                        .Equals((other.FedCircuitsCount, other.Capillar, other.Distributor1, other.Distributor2, other.projectDate))));
        }

        /// <summary>
        /// Returns a HashCode for this instance.
        /// </summary>
        /// <returns>int - Hashcode of the <see cref="GasCircuitData"/> class.</returns>
        public override int GetHashCode() => 0;

        /// <summary>
        /// Gets <see cref="StockItem"/>s.
        /// </summary>
        /// <returns>An enumeration of <see cref="StockItem"/> instances.</returns>
        public IEnumerable<StockItem> GetStockItems()
        {
            yield return this.Capillar;
            // Distributor1.Item is returned only when it holds an item.
            if (this.Distributor1.HasItem)
            {
                yield return this.Distributor1.Item;
            }

            if (this.Distributor2.HasItem)
            {
                yield return this.Distributor2.Item;
            }
        }

        /// <summary>
        /// Replaces the expired stock items with their replacement if any.
        /// </summary>
        /// <param name="prjDate">Project date</param>
        /// <returns>An <see cref="IEnumerable{T}" /> of tuple that represents the expired stock item paired with its replacement that has been used in this object.</returns>
        public IEnumerable<(StockItem deprecatedItem, StockItem replacementItem)> ReplaceExpiredStockItems(DateTime prjDate)
        {
            if (this.Capillar.IsDeprecated && this.Capillar.DeprecationDate <= prjDate && this.Capillar.Replacement is not null)
            {
                yield return (this.Capillar, this.Capillar.Replacement);
                // The swap happens after the yield, so it only takes effect when the caller pulls
                // the next element; the sequence must be enumerated to the end for every
                // replacement to be applied.
                this.Capillar = (StockCapillar)this.Capillar.Replacement;
            }

            var distributor1 = this.Distributor1.HasItem ? this.Distributor1.Item : null;
            // Like Distributor2, a missing item is mapped to null and the check skips it.
            if ((distributor1?.IsDeprecated ?? false) && distributor1.DeprecationDate <= prjDate && distributor1.Replacement is not null)
            {
                yield return (distributor1, distributor1.Replacement);
                // The replacement is looked up with no norms or operating conditions, so only the
                // date and the capillar's supported list apply; First throws if the replacement is
                // not in that list.
                this.Distributor1 = this.FilterDistributors(null, null).First(v => v.Item == distributor1.Replacement);
            }

            // Distributor2 is optional, so a missing item is mapped to null and the
            // null-conditional check skips the replacement.
            var distributor2 = this.Distributor2.HasItem ? this.Distributor2.Item : null;
            if ((distributor2?.IsDeprecated ?? false) && distributor2.DeprecationDate <= prjDate && distributor2.Replacement is not null)
            {
                yield return (distributor2, distributor2.Replacement);
                this.Distributor2 = this.FilterDistributors(null, null).First(v => v.Item == distributor2.Replacement);
            }
        }

        #region Compute methods

        /// <summary>
        /// Gets the <see cref="Capillar"/> length.
        /// </summary>
        /// <param name="finnedHeight">Finned height</param>
        /// <param name="stackedSectionsCount">Stacked sections count</param>
        /// <returns>The <see cref="Capillar"/> length in cm</returns>
        public double GetCapillarsLength(double finnedHeight, int stackedSectionsCount) => this.Capillar is not null ? GasCircuitRules.GetCapillarsLength(this.Capillar.OD, finnedHeight, stackedSectionsCount) : 0.0;

        /// <summary>
        /// Gets the <see cref="Capillar"/> inner volume.
        /// </summary>
        /// <returns>The <see cref="Capillar"/> volume in ml</returns>
        public double GetCapillarsInnerVolume()
        {
            if (this.Capillar is not null)
            {
                // This is the inner radius (outer radius minus wall thickness), not a diameter,
                // which is why it is squared with PI.
                var innerDiameter = (this.Capillar.OD / 2.0) - this.Capillar.Thickness;
                // Lengths are in mm here, so mm³ divided by 1e6 gives litres. Example: radius 2
                // mm, length 1000 mm, 10 circuits gives 4 × 3.1416 × 1000 × 10 / 1e6 ≈ 0.126.
                return innerDiameter * innerDiameter * Math.PI * this.CapillarsLength * this.FedCircuitsCount / 1e6;
            }

            return 0.0;
        }

        /// <summary>
        /// Gets the <see cref="Capillar"/> weight.
        /// </summary>
        /// <returns>The <see cref="Capillar"/> weight in kg</returns>
        public double GetCapillarsWeight()
        {
            if (this.Capillar is not null)
            {
                var occupiedByGasVolume = this.GetCapillarsInnerVolume();
                var r = this.Capillar.OD / 2.0;
                // Metal volume is the full outer cylinder minus the bore; multiplying by density
                // and dividing by 1000 gives the weight in kg.
                return ((r * r * Math.PI * this.CapillarsLength * this.FedCircuitsCount / 1e6) - occupiedByGasVolume) * this.Capillar.Material.Density / 1000.0;
            }

            return 0.0;
        }

        /// <summary>
        /// Gets the <see cref="Capillar"/> cost.
        /// </summary>
        /// <returns>The <see cref="Capillar"/> cost in currency.</returns>
        public decimal GetCapillarsCost()
        {
            if (this.Capillar is not null)
            {
                var kg = this.GetCapillarsWeight();
                // Waste is a fraction of the net weight added on top, so 2 kg with a waste of 0.1
                // is costed as 2.2 kg.
                var waste = kg * this.Capillar.Waste;
                // The null-forgiving operator only silences the warning; a capillar without a cost
                // throws InvalidOperationException here.
                return (decimal)(kg + waste) * this.Capillar.Cost!.Value;
            }

            return 0.0m;
        }

        /// <summary>
        /// Gets the <see cref="Distributor1"/> and <see cref="Distributor2"/> inner volume.
        /// </summary>
        /// <returns>The <see cref="Distributor1"/> and <see cref="Distributor2"/> volume in ml.</returns>
        public double GetDistributorsInnerVolume() => this.DistributorsCount switch
        {
            1 => this.Distributor1.Item.Volume,
            2 => this.Distributor1.Item.Volume + this.Distributor2.Item.Volume,
            _ => 0.0
        };

        /// <summary>
        /// Gets the <see cref="Distributor1"/> and <see cref="Distributor2"/> weight.
        /// </summary>
        /// <returns>The <see cref="Distributor1"/> and <see cref="Distributor2"/> weight in kg.</returns>
        public double GetDistributorsWeight() => this.DistributorsCount switch
        {
            1 => this.Distributor1.Item.Weight,
            2 => this.Distributor1.Item.Weight + this.Distributor2.Item.Weight,
            _ => 0.0
        };

        /// <summary>
        /// Gets the <see cref="Distributor1"/> and <see cref="Distributor2"/> cost.
        /// </summary>
        /// <returns>The <see cref="Distributor1"/> cost in currency.</returns>
        public decimal GetDistributorsCost()
        {
            var distributor1 = this.Distributor1.Item;
            // Reading Distributor2.Item is not guarded; the switch below uses it only when
            // DistributorsCount is 2.
            var distributor2 = this.Distributor2.Item;
            return this.DistributorsCount switch
            {
                1 => distributor1.Cost!.Value * (1m + (decimal)distributor1.Waste),
                2 => (distributor1.Cost!.Value * (1m + (decimal)distributor1.Waste)) + (distributor2.Cost!.Value * (1m + (decimal)distributor2.Waste)),
                _ => 0.0m
            };
        }

        /// <summary>
        /// Gets the capillars and distributors combined inner volume.
        /// </summary>
        /// <returns>The capillars and distributors combined inner volume in ml.</returns>
        public double GetInnerVolume() => this.GetCapillarsInnerVolume() + this.GetDistributorsInnerVolume();

        /// <summary>
        /// Gets the capillars and distributors combined weight.
        /// </summary>
        /// <returns>Gets the capillars and distributors combined weight in kg.</returns>
        public double GetWeight() => this.GetCapillarsWeight() + this.GetDistributorsWeight();

        /// <summary>
        /// Gets the capillars and distributors combined cost.
        /// </summary>
        /// <returns>Gets the capillars and distributors combined cost in currency.</returns>
        public decimal GetCost() => this.GetCapillarsCost() + this.GetDistributorsCost();
        #endregion
        #region ISerializable related

        /// <summary>
        /// Gets a <see cref="IEnumerable{T}"/> of <see cref="Tuple"/> of <see cref="Type"/>, <see cref="string"/> and <see cref="object"/> which represents the serialization information.
        /// </summary>
        /// <returns>A <see cref="IEnumerable{T}"/> of <see cref="Tuple"/> of <see cref="Type"/>, <see cref="string"/> and <see cref="object"/></returns>
        public virtual IEnumerable<(Type type, string key, object value)> ToKeyValuePairs()
        {
            // The keys must match the column names read by the data-reader constructor. Null
            // distributor fields are written as null, which that constructor reads back as no
            // distributor.
            yield return new(typeof(string), "CapillarsStockCode", this.Capillar.StockCode);
            yield return new(typeof(double), "CapillarsLength", this.CapillarsLength);
            yield return new(typeof(string), "Distributor1StockCode", this.Distributor1.Item?.StockCode);
            yield return new(typeof(string), "Distributor1Joint", this.Distributor1.Joint?.WpsBps);
            yield return new(typeof(int), "FedCircuitsCount", this.FedCircuitsCount);
            yield return new(typeof(string), "Distributor2StockCode", this.Distributor2.Item?.StockCode);
            yield return new(typeof(string), "Distributor2Joint", this.Distributor2.Joint?.WpsBps);
        }
        #endregion

        /// <summary>
        /// Filters capillars
        /// </summary>
        /// <param name="normsData">Norms data</param>
        /// <param name="operatingConditions">Operating conditions</param>
        /// <param name="material">Material</param>
        /// <param name="od">Outer diameter</param>
        /// <param name="thickness">Thickness</param>
        /// <returns>A <see cref="IEnumerable{T}" /> of capillars</returns>
        /// <exception cref="System.ArgumentNullException">normsData is null.</exception>
        /// <remarks>
        /// If material is null, the one referenced by the tube is taken.
        /// </remarks>
        public IEnumerable<DoubleJointedItem<StockCapillar>> FilterCapillars(NormsData normsData, OperatingConditions operatingConditions, Material material = null, double? od = null, double? thickness = null)
            => this.tubesData.FilterCapillars(normsData, operatingConditions, material, od, thickness);

        /// <summary>
        /// Filters distributors
        /// </summary>
        /// <param name="normsData">Norms data</param>
        /// <param name="operatingConditions">Operating conditions</param>
        /// <param name="od">Outer diameter</param>
        /// <param name="capillarHolesCount">Capillar holes count</param>
        /// <returns>A <see cref="IEnumerable{T}" /> of distributors</returns>
        /// <exception cref="System.ArgumentNullException">normsData is null.</exception>
        public IEnumerable<JointedItem<StockDistributor>> FilterDistributors(NormsData normsData, OperatingConditions operatingConditions, double? od = null, int? capillarHolesCount = null)
        {
            if (this.Capillar is not null)
            {
                // Filtering on the project date means that which distributors are allowed depends
                // on when the project was dated.
                var allowedMaterials = this.Capillar.SupportedDistributors.FilterBy(this.projectDate, normsData, operatingConditions, od, capillarHolesCount);
                // OrderByDescending on a bool puts distributors of the tube's material type first,
                // and the sort is stable, so the filter's order is kept within each group.
                return allowedMaterials.OrderByDescending(v => v.Item.MaterialType == this.tubesData.Tube.MaterialType);
            }

            return Enumerable.Empty<JointedItem<StockDistributor>>();
        }

        /// <summary>
        /// Finds the distributors that fit the capillarHolesCount circuits.
        /// </summary>
        /// <param name="normsData">Norms data</param>
        /// <param name="operatingConditions">Operating conditions</param>
        /// <param name="od">Outer diameter</param>
        /// <param name="capillarHolesCount">Capillar holes count</param>
        /// <returns>The <see cref="JointedItem{T}"/> of <see cref="StockDistributor"/>, <see cref="JointedItem{T}"/> of <see cref="StockDistributor"/></returns>
        public (JointedItem<StockDistributor> distributor1, JointedItem<StockDistributor> distributor2) FindDistributorsPair(NormsData normsData, OperatingConditions operatingConditions, double od, int capillarHolesCount)
        {
            if (this.Capillar is not null)
            {
                // Max throws InvalidOperationException when the filtered sequence is empty, so a
                // capillar with no matching distributor at this diameter fails here rather than
                // returning an empty pair.
                var maxHoles = this.FilterDistributors(normsData, operatingConditions, od).Max(v => v.Item.CapillarHolesCount);
                if (capillarHolesCount > maxHoles)
                {
                    // Integer division puts the odd circuit on the first distributor: for 7 holes,
                    // halfCount is 3, so the second gets 3 and the first gets the rest.
                    var halfCount = capillarHolesCount / 2;
                    // The first share is taken from capillarHolesCount, so the two shares add up
                    // to capillarHolesCount.
                    var fed1 = capillarHolesCount - halfCount;
                    var fed2 = halfCount;
                    var src1 = this.FilterDistributors(normsData, operatingConditions, od, fed1).FirstOrDefault();
                    var src2 = this.FilterDistributors(normsData, operatingConditions, od, fed2).FirstOrDefault();
                    // The pair is kept whenever the first distributor is found, even if the second
                    // search found nothing; callers see that through DistributorsCount and
                    // HasItem.
                    return src1.HasItem ? (src1, src2) : (default, default);
                }
                else
                {
                    var src1 = this.FilterDistributors(normsData, operatingConditions, od, capillarHolesCount).FirstOrDefault();
                    return src1.HasItem ? (src1, default) : (default, default);
                }
            }

            return (default, default);
        }

        #region Records
        /// <summary>
        /// Represents capillars information.
        /// </summary>
        /// <param name="OD">The outer diameter.</param>
        /// <param name="Thk">The thickness.</param>
        public record CapillarsInfo(double OD, double Thk);
        #endregion
    }
}
