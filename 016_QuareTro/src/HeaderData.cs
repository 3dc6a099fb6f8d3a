/*
 * Models one heat-exchanger header: the pipe, its top and bottom caps, its norm, its length and
 * its connection set. It can be built three ways: picked from the catalogue for a new design,
 * loaded from a data reader, or copied from another header. ToKeyValuePairs writes out the same
 * column names that the reader constructor reads back. Volume, weight and cost are each summed
 * from cap, pipe and ConnectionData parts. ReplaceExpiredStockItems swaps deprecated stock for its
 * replacements as it is enumerated, and FilterConnections uses the stored project date to narrow
 * the connection choices.
 */
using AlvaNix;
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using static AlvaNix.Utils;

namespace QuareTro {
    [Serializable()]
    public class HeaderData : ObservableObject
    {
        /// <summary>
        /// Has no public property and is set only by constructors. It takes part in Equals and is
        /// passed as the date to the connection filter in FilterConnections.
        /// </summary>
        DateTime projectDate;
        /// <summary>
        /// In this class it is only stored and handed on by CopyAndSwapInOut, so a swapped copy
        /// keeps the same tube data.
        /// </summary>
        TubesData tubesData;
        StockPipe header;
        ConnectionData connectionData;
        ProductNorm norm;
        JointedItem<StockCap> topCap, bottomCap;
        double length;

        /// <summary>
        /// Has a private setter, so outside the constructors it changes only through the object
        /// initializer in CopyAndSwapInOut.
        /// </summary>
        public bool IsInlet { get; private set; }

        public ProductNorm Norm {
            get => norm;
            set => SetField(ref norm, value);
        }

        public ConnectionData ConnectionData {
            get => connectionData;
            set => SetField(ref connectionData, value);
        }

        public StockPipe Header {
            get => header;
            set => SetField(ref header, value);
        }

        public JointedItem<StockCap> TopCap {
            get => topCap;
            set => SetField(ref topCap, value);
        }

        public JointedItem<StockCap> BottomCap {
            get => bottomCap;
            set => SetField(ref bottomCap, value);
        }

        public double Length {
            get => length;
            set => SetField(ref length, value);
        }

        public HeaderData(
            HeatExchangerType heType,
            NormsData normsData,
            OperatingConditions operatingConditions,
            TubesData tubesData,
            int circuitsCount,
            bool isInlet,
            Dimension finnedDimensions,
            WpHeadersOrientation wpHeadersOrientation,
            int stackedSectionsCount,
            DateTime prjDate) {
            this.tubesData = tubesData;
            JointedItem<StockPipe> mainJoint;
            // The first search passes the tube's material so the header can match the tubes. If it
            // yields no item, the second search drops the material constraint and takes the first
            // header that meets the other criteria.
            DoubleJointedItem<StockPipe> headerInfo = tubesData.FilterHeaders(
                    heType,
                    normsData,
                    operatingConditions,
                    tubesData.Tube.Material,
                    circuitsCount: circuitsCount).FirstOrDefault();

            headerInfo = headerInfo.Item == null ?
                tubesData.FilterHeaders(
                    heType,
                    normsData,
                    operatingConditions,
                    circuitsCount: circuitsCount).FirstOrDefault() : headerInfo;

            IsInlet = isInlet;
            Header = headerInfo.Item;
            // FirstOrDefault leaves Norm null when the pipe lists no norms. Both caps start as the
            // pipe's first supported cap.
            Norm = Header.Norms.FirstOrDefault();
            TopCap = Header.SupportedCaps.FirstOrDefault();
            BottomCap = Header.SupportedCaps.FirstOrDefault();
            // The main joint is the pipe's supported connection whose item is the header pipe
            // itself. First throws InvalidOperationException when no such entry exists.
            mainJoint = Header.SupportedConnections.Where((v) => v.Item == Header).First();
            
            ConnectionData = new ConnectionData(mainJoint, 150.0, 40.0, prjDate);
            // Runs after TopCap and BottomCap are set, because GetHeaderLength reads their joint
            // types to add the closure allowances.
            Length = GetHeaderLength(finnedDimensions, wpHeadersOrientation, stackedSectionsCount);
            projectDate = prjDate;
        }

        public HeaderData(TubesData tubesData, IDataProvider dataProvider, System.Data.IDataReader reader, DateTime prjDate) {
            // Column names match the keys that ToKeyValuePairs emits, so a saved header loads back
            // into the same fields. A null stock code or joint code leaves that part of the cap
            // null instead of looking it up.
            int? normId = reader["IdHeaderNorm"].ConvertTo<int?>();
            string topCapCode = reader["TopCapStockCode"].ConvertTo<string>();
            string topCapJoint = reader["TopCapJoint"].ConvertTo<string>();
            string bottomCapCode = reader["BottomCapStockCode"].ConvertTo<string>();
            string bottomCapJoint = reader["BottomCapJoint"].ConvertTo<string>();
            
            this.tubesData = tubesData;
            IsInlet = reader["IsInlet"].ConvertTo<bool>();
            Header = dataProvider.Pipes[reader["HeaderStockCode"].ConvertTo<string>()];
            Norm = normId == null ? null : dataProvider.ProductNorms[normId.Value];
            TopCap = new JointedItem<StockCap>(
                topCapCode == null ? null : dataProvider.Caps[topCapCode],
                topCapJoint == null ? null : dataProvider.Joints[topCapJoint]);
            BottomCap = new JointedItem<StockCap>(
                bottomCapCode == null ? null : dataProvider.Caps[bottomCapCode],
                bottomCapJoint == null ? null : dataProvider.Joints[bottomCapJoint]);
            Length = reader["Length"].ConvertTo<double>();
            ConnectionData = new ConnectionData(dataProvider, reader, prjDate);
            projectDate = prjDate;
        }

        /// <summary>
        /// Header, norm and caps are assigned as they stand. ConnectionData gets its own instance
        /// through its copy constructor, so the copy does not hold the other header's
        /// ConnectionData reference.
        /// </summary>
        public HeaderData(HeaderData other, TubesData otherTubesData) {
            tubesData = otherTubesData;
            Norm = other.Norm;
            IsInlet = other.IsInlet;
            Header = other.Header;
            TopCap = other.TopCap;
            BottomCap = other.BottomCap;
            Length = other.Length;
            projectDate = other.projectDate;
            ConnectionData = new ConnectionData(other.ConnectionData);
        }

        public override string ToString() {
            StringBuilder info = new StringBuilder();
            
            info.Append("TopCap: ").Append(TopCap.ToString()).Append(Environment.NewLine);
            info.Append("BottomCap: ").Append(BottomCap.ToString()).Append(Environment.NewLine);
            info.Append("Header: ").Append(Header.ToString()).Append(Environment.NewLine);
            info.Append("Connections: ").Append(ConnectionData.ToString()).Append(Environment.NewLine);
            
            return info.ToString();
        }

        public override bool Equals(object obj) {
            // Length is compared with Utils.AreSimilar instead of exact equality, so
            // floating-point values that differ only by rounding count as the same. All other
            // members use their own Equals through tuple equality.
            if (obj is HeaderData hd) {
                if (ReferenceEquals(this, hd)) return true;

                return (IsInlet, Header, Norm, TopCap, BottomCap, ConnectionData, projectDate)
                    .Equals((hd.IsInlet, hd.Header, hd.Norm, hd.TopCap, hd.BottomCap, hd.ConnectionData, hd.projectDate))
                        && Utils.AreSimilar(Length, hd.Length);
            }
            else return false;
        }

        /// <summary>
        /// Uses only IsInlet. Headers that are equal under Equals always share IsInlet, so they
        /// also share a hash code.
        /// </summary>
        public override int GetHashCode() {
            return IsInlet.GetHashCode();
        }

        /// <summary>
        /// Lazy sequence that yields the pipe, then the top cap, then the bottom cap (each only if
        /// present), then every stock item that ConnectionData reports.
        /// </summary>
        public IEnumerable<StockItem> GetStockItems() {
            if (Header != null)
                yield return Header;

            if (TopCap.HasItem)
                yield return TopCap.Item;

            if (BottomCap.HasItem)
                yield return BottomCap.Item;

            foreach (StockItem si in ConnectionData.GetStockItems())
                yield return si;
        }

        /// <summary>
        /// The iterator is lazy, and each replacement is assigned only after its pair is yielded. A
        /// caller that stops enumerating early leaves the later items, and the current one,
        /// unchanged. An item is swapped when it is deprecated, its deprecation date is on or
        /// before prjDate, and it has a replacement. The order is header, bottom cap, top cap, then
        /// connections.
        /// </summary>
        public IEnumerable<(StockItem expiredItem, StockItem suggestedItem)> ReplaceExpiredStockItems(DateTime prjDate) {
            if (Header != null && Header.IsDeprecated && Header.DeprecationDate <= prjDate && Header.Replacement != null) {
                yield return (Header, Header.Replacement);
                Header = (StockPipe)Header.Replacement;
            }

            StockCap bottomCap = BottomCap.HasItem ? BottomCap.Item : null;

            if (bottomCap != null && bottomCap.IsDeprecated && bottomCap.DeprecationDate <= prjDate && bottomCap.Replacement != null) {
                yield return (bottomCap, bottomCap.Replacement);
                // Keeps the existing joint and replaces only the cap item.
                BottomCap = new JointedItem<StockCap>((StockCap)bottomCap.Replacement, BottomCap.Joint);
            }

            StockCap topCap = TopCap.HasItem ? TopCap.Item : null;

            if (topCap != null && topCap.IsDeprecated && topCap.DeprecationDate <= prjDate && topCap.Replacement != null) {
                yield return (topCap, topCap.Replacement);
                TopCap = new JointedItem<StockCap>((StockCap)topCap.Replacement, TopCap.Joint);
            }

            // This runs after any header swap, so FilterConnections offers the new pipe's
            // supported connections with no norms or operating-condition filter.
            foreach ((StockItem expiredItem, StockItem suggestedItem) in ConnectionData.ReplaceExpiredStockItems(prjDate, FilterConnections(null, null)))
                yield return (expiredItem, suggestedItem);
        }

        /// <summary>
        /// Each tuple gives the column type, the key and the value. Nullable parts such as Norm?.Id
        /// or a missing cap yield null even when the declared type is int or string.
        /// </summary>
        public virtual IEnumerable<(Type valueType, string keyName, object value)> ToKeyValuePairs() {
            var connEnd = ConnectionData.ConnectionEnd;
            var couplConnEnd = ConnectionData.CouplingConnectionEnd;

            yield return (typeof(bool), nameof(IsInlet), IsInlet);
            yield return (typeof(string), "HeaderStockCode", Header.StockCode);
            yield return (typeof(int), "IdHeaderNorm", Norm?.Id);
            yield return (typeof(string), "TopCapStockCode", TopCap.Item?.StockCode);
            yield return (typeof(string), "TopCapJoint", TopCap.Joint?.WpsBps);
            yield return (typeof(string), "BottomCapStockCode", BottomCap.Item?.StockCode);
            yield return (typeof(string), "BottomCapJoint", BottomCap.Joint?.WpsBps);
            yield return (typeof(string), "ConnectionStockCode", ConnectionData.Connection.Item.StockCode);
            yield return (typeof(string), "ConnectionJoint", ConnectionData.Connection.Joint.WpsBps);
            yield return (typeof(string), "ConnectionEndStockCode", connEnd.Item?.StockCode);
            yield return (typeof(string), "ConnectionEndJoint", connEnd.Joint?.WpsBps);
            yield return (typeof(int), "IdConnectionEndNorm", ConnectionData.ConnectionEndNorm?.Id);
            yield return (typeof(int), "ConnectionsCount", ConnectionData.Count);
            yield return (typeof(bool), "HasGasket", ConnectionData.HasGasket);
            yield return (typeof(bool), "HasBolts", ConnectionData.HasBolts);
            yield return (typeof(double), "Length", Length);
            yield return (typeof(string), "CounterFlangeStockCode", ConnectionData.CounterFlange?.StockCode);
            yield return (typeof(string), "CouplingConnectionEndStockCode", couplConnEnd.Item?.StockCode);
            yield return (typeof(string), "CouplingConnectionEndJoint", couplConnEnd.Joint?.WpsBps);
            yield return (typeof(string), "VentStockCode", ConnectionData.Vent.Item?.StockCode);
            yield return (typeof(string), "VentJoint", ConnectionData.Vent.Joint?.WpsBps);
            yield return (typeof(double), "ConnectionLength", ConnectionData.Length);
            yield return (typeof(double), "VentPosition", ConnectionData.VentPosition);
            yield return (typeof(int), "ConnectionOrientation", (int)ConnectionData.Orientation);
        }

        /// <summary>
        /// The base length is the finned dimension along the header's orientation, divided among
        /// the stacked sections. Horizontal uses Length, Vertical uses Depth, and any other
        /// orientation uses Height. Each cap joined by a Saldobordatura joint adds the pipe's
        /// ConvexClosureLength. For example, a Length of 2000 with 2 sections gives 1000, plus
        /// twice the closure length if both caps use that joint. A missing pipe gives 0.
        /// </summary>
        public double GetHeaderLength(Dimension finnedDimensions, WpHeadersOrientation wpHeadersOrientation, int stackedSectionsCount) {
            double headerLength = 0;

            if (Header != null) {
                if (wpHeadersOrientation == WpHeadersOrientation.Horizontal)
                    headerLength = finnedDimensions.Length / stackedSectionsCount;
                else if (wpHeadersOrientation == WpHeadersOrientation.Vertical)
                    headerLength = finnedDimensions.Depth / stackedSectionsCount;
                else
                    headerLength = finnedDimensions.Height / stackedSectionsCount;

                bool topCapSaldobordatura = TopCap.Joint?.Type == JointType.Saldobordatura;
                bool botCapSaldobordatura = BottomCap.Joint?.Type == JointType.Saldobordatura;

                if (topCapSaldobordatura)
                    headerLength += Header.ConvexClosureLength;

                if (botCapSaldobordatura)
                    headerLength += Header.ConvexClosureLength;
            }

            return headerLength;
        }
        /// <summary>
        /// OD, thickness and length are in millimetres, and dividing mm³ by 1e6 gives litres. For
        /// example, OD 60, thickness 2 and length 1000 give an inner radius of 28 and
        /// 28²·π·1000/1e6 ≈ 2.463 L.
        /// </summary>
        public double GetHeaderInnerVolume() {
            if (Header != null) {
                double length = Length;
                double innerRadiusMM = Header.OD / 2.0 - Header.Thickness;
                return innerRadiusMM * innerRadiusMM * Math.PI * length / 1e6;
            }

            return 0;
        }
        /// <summary>
        /// Metal volume is the full outer cylinder minus the bore. Density in kg/m³ divided by 1000
        /// gives kg/L, which matches the litre volumes. Continuing the example: the outer radius of
        /// 30 gives ≈2.827 L, leaving ≈0.364 L of metal, and at 7850 kg/m³ that is ≈2.86 kg.
        /// </summary>
        public double GetHeaderWeight() {
            if (Header != null) {
                double length = Length;
                double innerRadiusMM = Header.OD / 2.0;
                double volume = innerRadiusMM * innerRadiusMM * Math.PI * length / 1e6;

                return (volume - GetHeaderInnerVolume()) * Header.Material.Density / 1000 /* kg/m3 */; // in kg
            }

            return 0;
        }
        /// <summary>
        /// Waste is a fraction added on top of the net weight; for example, a Waste of 0.05 turns
        /// 2.86 kg into about 3.0 kg.
        /// </summary>
        public double GetHeaderGrossWeight() {
            if (Header != null)
                return GetHeaderWeight() * (1.0 + Header.Waste);

            return 0;
        }
        /// <summary>
        /// The gross weight in kilograms is multiplied by Cost.Value, so the pipe's cost acts as a
        /// price per kilogram.
        /// </summary>
        public decimal GetHeaderCost() {
            if (Header != null)
                return (decimal)GetHeaderGrossWeight() * Header.Cost.Value;

            return 0.0m;
        }
        /// <summary>
        /// Returns the cap's own Volume, or 0 when there is no cap. The other cap getters below
        /// follow the same rule.
        /// </summary>
        public double GetTopCapInnerVolume() {
            if (!TopCap.HasItem)
                return 0;

            return TopCap.Item.Volume;
        }
        public double GetBottomCapInnerVolume() {
            if (!BottomCap.HasItem)
                return 0;

            return BottomCap.Item.Volume;
        }
        public double GetTopCapWeight() {
            if (!TopCap.HasItem)
                return 0;

            return TopCap.Item.Weight;
        }
        public double GetBottomCapWeight() {
            if (!BottomCap.HasItem)
                return 0;

            return BottomCap.Item.Weight;
        }
        /// <summary>
        /// Cap cost is the unit cost plus its Waste fraction of that cost; for example, a cost of
        /// 10 with a Waste of 0.05 gives 10.5.
        /// </summary>
        public decimal GetTopCapCost() {
            if (TopCap.HasItem) {
                decimal curCost = TopCap.Item.Cost.Value;
                decimal cost = curCost * (decimal)TopCap.Item.Waste;
                return curCost + cost;
            }

            return 0.0m;
        }
        public decimal GetBottomCapCost() {
            if (BottomCap.HasItem) {
                decimal curCost = BottomCap.Item.Cost.Value;
                decimal cost = curCost * (decimal)BottomCap.Item.Waste;
                return curCost + cost;
            }

            return 0.0m;
        }
        /// <summary>
        /// Each total adds both caps, the pipe and the ConnectionData contribution.
        /// </summary>
        public double GetInnerVolume() => GetTopCapInnerVolume() + GetBottomCapInnerVolume() + GetHeaderInnerVolume() + ConnectionData.GetInnerVolume();
        public double GetWeight() => GetTopCapWeight() + GetBottomCapWeight() + GetHeaderWeight() + ConnectionData.GetWeight();
        public decimal GetCost() => GetTopCapCost() + GetBottomCapCost() + GetHeaderCost() + ConnectionData.GetCost();
        /// <summary>
        /// Flow in kg/h is divided by 3600 to get kg/s and by density to get m³/s, then shared
        /// across ConnectionData.Count and divided by the bore area in m². For example, 3600 kg/h
        /// of a 1000 kg/m³ fluid gives 0.001 m³/s. With one connection and OD 60.3 mm, thickness
        /// 2.9 mm, the bore is 0.0545 m, the area is ≈0.002333 m², and the velocity is ≈0.43 m/s.
        /// </summary>
        public double ComputeHeaderVelocity(double fluidDensity, double massFlowRate) {
            return (massFlowRate / 3600.0 /* convert to kg/s */ / fluidDensity /* in m3/s */)
                    / ConnectionData.Count / (Math.PI * Math.Pow(Header.OD / 1000.0 - 2.0 * Header.Thickness / 1000.0, 2) / 4.0);
        }

        /// <summary>
        /// Gives an empty sequence when there is no header pipe. Otherwise it filters the pipe's
        /// supported connections by the stored project date plus the optional norm and size limits.
        /// </summary>
        public IEnumerable<JointedItem<StockPipe>> FilterConnections(NormsData normsData, OperatingConditions operatingConditions, ProductNorm norm = null, double? od = null, double? thickness = null) {
            if (Header != null)
                return Header.SupportedConnections.FilterBy(projectDate, normsData, operatingConditions, norm: norm, od: od, thickness: thickness);

            return Enumerable.Empty<JointedItem<StockPipe>>();
        }
        /// <summary>
        /// A null cap gives an empty sequence; otherwise it returns the joints the pipe supports
        /// for that cap, filtered by the given norms and conditions.
        /// </summary>
        public IEnumerable<Joint> FilterHeaderCapJoint(StockCap cap, NormsData normsData = null, OperatingConditions operatingConditions = null) {
            if (cap != null)
                return Header.GetSupportedJoints(cap).FilterBy(normsData, operatingConditions);

            return Enumerable.Empty<Joint>();
        }
        public IEnumerable<Joint> FilterHeaderConnectionJoint(StockPipe connection, NormsData normsData = null, OperatingConditions operatingConditions = null) {
            if (Header != null && connection != null)
                return Header.GetSupportedJoints(connection).FilterBy(normsData, operatingConditions);

            return Enumerable.Empty<Joint>();
        }

        /// <summary>
        /// Performs no filtering and returns every value of the enum.
        /// </summary>
        public IEnumerable<ConnectionOrientation> FilterConnectionsOrientations() => (ConnectionOrientation[])Enum.GetValues(typeof(ConnectionOrientation));
        
        /// <summary>
        /// The copy keeps this header's tube data and every other member, with only the
        /// inlet/outlet role flipped.
        /// </summary>
        public HeaderData CopyAndSwapInOut() =>  new HeaderData(this, tubesData) { IsInlet = !IsInlet };
    }
}
