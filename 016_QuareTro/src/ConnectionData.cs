/*
 * Models a pipe connection (a stock pipe with optional vent, connection end, coupling connection
 * end, counter flange and end norm) and derives its inner volume, weight and cost from those stock
 * items. An instance is built in one of three ways: from explicit values, from one header row
 * whose stock codes are resolved through an IDataProvider, or as a copy of another instance. The
 * filter methods read the candidate lists that the selected Connection item supports, filtered at
 * the stored project date. ReplaceExpiredStockItems swaps deprecated items through those filters,
 * so Connection must be resolved before vents or ends can be replaced. The cost getters build on
 * the weight getters, which build on the volume getters.
 */
using AlvaNix;
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

namespace QuareTro
{
    /// <summary>
    /// Every property setter goes through SetField of ObservableObject. The Has* properties read
    /// Item on Vent, ConnectionEnd and CouplingConnectionEnd, so those three must hold an instance;
    /// the first two constructors always assign one.
    /// </summary>
    [Serializable]
    public class ConnectionData : ObservableObject
    {
        /// <summary>
        /// Set only in the constructors, and passed to every FilterBy call. Equals also compares
        /// it, so two instances with the same parts but different project dates are not equal.
        /// </summary>
        private readonly DateTime projectDate;

        private JointedItem<StockVent> vent;
        private JointedItem<StockPipe> connection;
        private JointedItem<StockConnectionEnd> connectionEnd;
        private JointedItem<StockConnectionEnd> couplingConnectionEnd;
        private StockConnectionEnd counterFlange;
        /// <summary>
        /// Stays null unless the header row carries IdConnectionEndNorm; FilterCounterFlanges
        /// passes it to FilterBy as the norm.
        /// </summary>
        private ProductNorm connectionEndNorm;
        private ConnectionOrientation orientation;
        /// <summary>
        /// Multiplies every per-item volume, weight and cost. The reader constructor gives it no
        /// fallback value, unlike Length and VentPosition.
        /// </summary>
        private int count;
        /// <summary>
        /// Pipe length per connection. The volume formulas multiply it by Count and divide by 1e6,
        /// so one shared unit must be used for it and the pipe diameters.
        /// </summary>
        private double length;
        private double ventPosition;
        private bool hasGasket;
        private bool hasBolts;

        public JointedItem<StockVent> Vent
        {
            get { return vent; }
            set { SetField(ref vent, value); }
        }

        public JointedItem<StockPipe> Connection
        {
            get { return connection; }
            set { SetField(ref connection, value); }
        }

        public JointedItem<StockConnectionEnd> CouplingConnectionEnd
        {
            get { return couplingConnectionEnd; }
            set { SetField(ref couplingConnectionEnd, value); }
        }

        public JointedItem<StockConnectionEnd> ConnectionEnd
        {
            get { return connectionEnd; }
            set { SetField(ref connectionEnd, value); }
        }

        public StockConnectionEnd CounterFlange
        {
            get { return counterFlange; }
            set { SetField(ref counterFlange, value); }
        }

        public ProductNorm ConnectionEndNorm
        {
            get { return connectionEndNorm; }
            set { SetField(ref connectionEndNorm, value); }
        }

        public ConnectionOrientation Orientation
        {
            get { return orientation; }
            set { SetField(ref orientation, value); }
        }

        public int Count
        {
            get { return count; }
            set { SetField(ref count, value); }
        }

        public double Length
        {
            get { return length; }
            set { SetField(ref length, value); }
        }

        public double VentPosition
        {
            get { return ventPosition; }
            set { SetField(ref ventPosition, value); }
        }

        public bool HasGasket
        {
            get { return hasGasket; }
            set { SetField(ref hasGasket, value); }
        }

        public bool HasBolts
        {
            get { return hasBolts; }
            set { SetField(ref hasBolts, value); }
        }

        /// <summary>
        /// The counter flange is held as a bare stock item, not as a JointedItem, so its presence
        /// is a null check on the item itself.
        /// </summary>
        public bool HasCounterFlange
        {
            get { return CounterFlange != null; }
        }

        /// <summary>
        /// Reads ConnectionEnd.Item directly, so it throws if ConnectionEnd itself has been set to
        /// null.
        /// </summary>
        public bool HasConnectionEnd
        {
            get { return ConnectionEnd.Item != null; }
        }

        public bool HasVent
        {
            get { return Vent.Item != null; }
        }

        public bool HasCouplingConnectionEnd
        {
            get { return CouplingConnectionEnd.Item != null; }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionData"/> class.
        /// </summary>
        /// <param name="connection">The connection and its related joint.</param>
        /// <param name="length">The connection's length in mm.</param>
        /// <param name="ventPosition">The vent position in mm from connection's end.</param>
        public ConnectionData(JointedItem<StockPipe> connection, double length, double ventPosition, DateTime prjDate)
        {
            // New data starts with one vertical connection and empty vent, end and coupling end
            // holders, so the Has* checks return false until items are chosen. No counter flange
            // or norm is selected.
            Count = 1;
            Orientation = ConnectionOrientation.Vertical;
            Length = length;
            VentPosition = ventPosition;

            this.Connection = connection;
            this.Vent = new JointedItem<StockVent>();
            this.ConnectionEnd = new JointedItem<StockConnectionEnd>();
            this.CouplingConnectionEnd = new JointedItem<StockConnectionEnd>();
            ConnectionEndNorm = null;
            HasGasket = false;
            HasBolts = false;
            projectDate = prjDate;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionData"/> class.
        /// </summary>
        /// <param name="headerReader">The header reader elements.</param> 
        public ConnectionData(IDataProvider dataProvider, IDataReader headerReader, DateTime prjDate)
        {
            // Each code is read as a string, so a missing code must come back null; only a null
            // code skips the provider lookup below.
            var ventStockCode = Utils.ConvertTo<string>(headerReader["VentStockCode"]);
            var ventJoint = Utils.ConvertTo<string>(headerReader["VentJoint"]);

            var connectionStockCode = Utils.ConvertTo<string>(headerReader["ConnectionStockCode"]);
            var connectionJoint = Utils.ConvertTo<string>(headerReader["ConnectionJoint"]);

            var connectionEndStockCode = Utils.ConvertTo<string>(headerReader["ConnectionEndStockCode"]);
            var connectionEndJoint = Utils.ConvertTo<string>(headerReader["ConnectionEndJoint"]);

            var counterFlangeStockCode = Utils.ConvertTo<string>(headerReader["CounterFlangeStockCode"]);

            var couplingConnectionEndStockCode = Utils.ConvertTo<string>(headerReader["CouplingConnectionEndStockCode"]);
            var couplingConnectionEndJoint = Utils.ConvertTo<string>(headerReader["CouplingConnectionEndJoint"]);

            var idConnectionEndNorm = Utils.ConvertTo<Int32?>(headerReader["IdConnectionEndNorm"]);

            // Optional parts are looked up only when their code is present, and an absent part
            // becomes a JointedItem holding null. The lookups use the provider's collection
            // indexers.
            var tmpConnectionEnd = connectionEndStockCode == null ? null : dataProvider.ConnectionEnds[connectionEndStockCode];
            var tmpCouplingConnectionEnd = couplingConnectionEndStockCode == null ? null : dataProvider.ConnectionEnds[couplingConnectionEndStockCode];
            var tmpVent = ventStockCode == null ? null : dataProvider.Vents[ventStockCode];
            var tmpConnectionEndJoint = connectionEndJoint == null ? null : dataProvider.Joints[connectionEndJoint];
            var tmpCouplingConnectionEndJoint = couplingConnectionEndJoint == null ? null : dataProvider.Joints[couplingConnectionEndJoint];
            var tmpVentJoint = ventJoint == null ? null : dataProvider.Joints[ventJoint];

            // When a column cannot be converted, the second argument is the fallback: a vertical
            // orientation, length 150.0 and vent position 40.0. Count has no fallback.
            Count = Utils.ConvertTo<int>(headerReader["ConnectionsCount"]);
            Orientation = Utils.ConvertTo<ConnectionOrientation>(headerReader["ConnectionOrientation"], ConnectionOrientation.Vertical);
            Length = Utils.ConvertTo<double>(headerReader["ConnectionLength"], 150.0);
            VentPosition = Utils.ConvertTo<double>(headerReader["VentPosition"], 40.0);

            this.Vent = new JointedItem<StockVent>(tmpVent, tmpVentJoint);

            // The connection pipe and its joint are looked up without a null guard, so every
            // header row must carry ConnectionStockCode and ConnectionJoint.
            this.Connection = new JointedItem<StockPipe>(dataProvider.Pipes[connectionStockCode], dataProvider.Joints[connectionJoint]);
            this.ConnectionEnd = new JointedItem<StockConnectionEnd>(tmpConnectionEnd, tmpConnectionEndJoint);
            this.CouplingConnectionEnd = new JointedItem<StockConnectionEnd>(tmpCouplingConnectionEnd, tmpCouplingConnectionEndJoint);
            this.CounterFlange = counterFlangeStockCode == null ? null : dataProvider.ConnectionEnds[counterFlangeStockCode];
            // The stored id is nullable; it is cast to int only after the null check, and then
            // used as the key into ProductNorms.
            this.ConnectionEndNorm = idConnectionEndNorm == null ? null : dataProvider.ProductNorms[(int)idConnectionEndNorm];
            HasGasket = Utils.ConvertTo<bool>(headerReader["HasGasket"]);
            HasBolts = Utils.ConvertTo<bool>(headerReader["HasBolts"]);
            projectDate = prjDate;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionData"/> class.
        /// </summary>
        /// <param name="other">The other instance to copy.</param>
        public ConnectionData(ConnectionData other)
        {
            // Copies every setting and the private projectDate through the same setters the other
            // constructors use, so Equals is true between the copy and its source.
            Count = other.Count;
            Orientation = other.Orientation;
            Length = other.Length;
            VentPosition = other.VentPosition;
            Vent = other.Vent;
            Connection = other.Connection;
            ConnectionEnd = other.ConnectionEnd;
            CouplingConnectionEnd = other.CouplingConnectionEnd;
            ConnectionEndNorm = other.ConnectionEndNorm;
            CounterFlange = other.CounterFlange;
            HasGasket = other.HasGasket;
            HasBolts = other.HasBolts;
            projectDate = other.projectDate;
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        public override string ToString()
        {
            // The third placeholder starts with a space when a connection end is present, so
            // output looks like "P x2  + E" with two spaces, and "P x2 " without an end.
            string connEnds = string.Format(
                "{0} x{1} {2}",
                Connection,
                Count,
                HasConnectionEnd ? " + " + ConnectionEnd.ToString() : ""
                );

            return connEnds;
        }

        /// <summary>
        /// Determines whether the current instance is equal to another instance.
        /// </summary>
        /// <param name="obj">The object.</param>
        public override bool Equals(object obj)
        {
            // The type pattern makes a null or non-ConnectionData argument fall through to false.
            if (obj is ConnectionData other)
            {
                if (this == other)
                    return true;

                // Length is checked apart through AlvaNix.Utils.AreSimilar with 0.01 rather than
                // inside the tuple. VentPosition, also a double, is compared exactly in the tuple.
                if (!AlvaNix.Utils.AreSimilar(Length, other.Length, 0.01))
                    return false;

                // The last five values sit in an inner tuple, so each side is an eight-element
                // value tuple. Its Equals compares each element in order with the default equality
                // of its type.
                return (
                    Count,
                    Orientation,
                    Connection,
                    ConnectionEnd,
                    CouplingConnectionEnd,
                    ConnectionEndNorm,
                    HasGasket,
                    (HasBolts,
                    CounterFlange,
                    Vent,
                    VentPosition,
                    projectDate)
                ).Equals(
                    (
                        other.Count,
                        other.Orientation,
                        other.Connection,
                        other.ConnectionEnd,
                        other.CouplingConnectionEnd
                        , other.ConnectionEndNorm,
                        other.HasGasket,
                        (other.HasBolts,
                        other.CounterFlange,
                        other.Vent,
                        other.VentPosition,
                        other.projectDate)
                    ));
            }

            return false;
        }

        /// <summary>
        /// Hash function.
        /// </summary>
        public override int GetHashCode() => 0;

        /// <summary>
        /// Gets the stock items.
        /// </summary>
        public IEnumerable<StockItem> GetStockItems()
        {
            // Yields in a fixed order: vent, pipe, coupling end, connection end, counter flange.
            // Empty holders and a null counter flange are skipped, so the sequence may be empty.
            if (Vent.HasItem)
                yield return Vent.Item;
            if (Connection.HasItem)
                yield return Connection.Item;
            if (CouplingConnectionEnd.HasItem)
                yield return CouplingConnectionEnd.Item;
            if (ConnectionEnd.HasItem)
                yield return ConnectionEnd.Item;
            if (HasCounterFlange)
                yield return CounterFlange;
        }


        /// <summary>
        /// A lazy iterator: nothing is checked or replaced until it is enumerated. Each pair is
        /// yielded before its property is reassigned, so the assignment runs only when the caller
        /// asks for the next element. Stopping early leaves the last yielded item unreplaced. An
        /// item is replaced only when it is deprecated, its deprecation date is on or before
        /// prjDate, and it has a replacement.
        /// </summary>
        public IEnumerable<(StockItem oldItem, StockItem replacement)> ReplaceExpiredStockItems(DateTime prjDate, IEnumerable<JointedItem<StockPipe>> availableConnections)
        {
            var connection = Connection.HasItem ? Connection.Item : null;
            if (connection != null)
            {
                if (connection.IsDeprecated && connection.DeprecationDate <= prjDate && connection.Replacement != null)
                {
                    yield return (connection, connection.Replacement);
                    // First throws if the given connections hold no entry whose item is the
                    // replacement.
                    Connection = availableConnections.First(v => v.Item == connection.Replacement);
                }
            }

            var vent = Vent.HasItem ? Vent.Item : null;
            if (vent != null)
            {
                if (vent.IsDeprecated && vent.DeprecationDate <= prjDate && vent.Replacement != null)
                {
                    yield return (vent, vent.Replacement);
                    // The connection swap above has already run, so FilterVents reads the
                    // supported vents of the new pipe. Filtering uses the stored projectDate, not
                    // prjDate, and throws if the replacement is not among the results.
                    Vent = FilterVents().First(v => v.Item == vent.Replacement);
                }
            }

            var couplingConnectionEnd = CouplingConnectionEnd.HasItem ? CouplingConnectionEnd.Item : null;
            if (couplingConnectionEnd != null)
            {
                if (couplingConnectionEnd.IsDeprecated && couplingConnectionEnd.DeprecationDate <= prjDate && couplingConnectionEnd.Replacement != null)
                {
                    yield return (couplingConnectionEnd, couplingConnectionEnd.Replacement);
                    // Coupling and normal connection ends are both matched in the unfiltered
                    // FilterConnectionEnds list of the current pipe, with First throwing when the
                    // replacement is absent.
                    CouplingConnectionEnd = FilterConnectionEnds().First(v => v.Item == couplingConnectionEnd.Replacement);
                }
            }

            var connectionEnd = ConnectionEnd.HasItem ? ConnectionEnd.Item : null;
            if (connectionEnd != null)
            {
                if (connectionEnd.IsDeprecated && connectionEnd.DeprecationDate <= prjDate && connectionEnd.Replacement != null)
                {
                    yield return (connectionEnd, connectionEnd.Replacement);
                    ConnectionEnd = FilterConnectionEnds().First(v => v.Item == connectionEnd.Replacement);
                }
            }

            var counterFlange = CounterFlange;
            if (counterFlange != null)
            {
                if (counterFlange.IsDeprecated && counterFlange.DeprecationDate <= prjDate && counterFlange.Replacement != null)
                {
                    yield return (counterFlange, counterFlange.Replacement);
                    // The counter flange is not wrapped in a joint, so its replacement is cast and
                    // assigned directly without any lookup.
                    CounterFlange = (StockConnectionEnd)counterFlange.Replacement;
                }
            }
        }

        /// <summary>
        /// Gets the connections' overall internal volume.
        /// </summary>
        public double GetConnectionsInnerVolume()
        {
            if (Connection.HasItem)
            {
                var pipe = Connection.Item;
                // Inner radius is half the outer diameter minus the wall thickness.
                var R = pipe.OD / 2 - pipe.Thickness;
                // Worked example: OD 60, Thickness 3 gives R 27; 27 × 27 × π ≈ 2290.2, × Length
                // 150 ≈ 343533, × Count 2 ≈ 687066, / 1e6 ≈ 0.687.
                var connVol = R * R * Math.PI * Length * Count / 1e6;

                return connVol;
            }

            return 0;
        }

        /// <summary>
        /// Gets the connections' overall weight.
        /// </summary>
        public double GetConnectionsWeight()
        {
            if (Connection.HasItem)
            {
                var pipe = Connection.Item;
                // The full cylinder over the outer radius, minus the bore from
                // GetConnectionsInnerVolume, leaves the wall volume. With OD 60, Length 150 and
                // Count 2: 30 × 30 × π × 150 × 2 / 1e6 ≈ 0.848, minus 0.687 ≈ 0.161.
                var Router = pipe.OD / 2;
                var connVol = Router * Router * Math.PI * Length * Count / 1e6;
                var connInnerVol = GetConnectionsInnerVolume();
                // With the 0.161 wall volume and a material density of 7900, this gives 0.161 ×
                // 7900 / 1000 ≈ 1.27.
                var connWeight = (connVol - connInnerVol) * pipe.Material.Density / 1000.0;

                return connWeight;
            }

            return 0;
        }

        /// <summary>
        /// Gets the connections' overall gross weight.
        /// </summary>
        public double GetConnectionsGrossWeight()
        {
            if (Connection.HasItem)
            {
                // Waste is a fraction added on top of the net weight: 1.27 with Waste 0.1 gives
                // about 1.40.
                return GetConnectionsWeight() * (1.0 + Connection.Item.Waste);
            }

            return 0;
        }

        /// <summary>
        /// Gets the connections' overall cost.
        /// </summary>
        public decimal GetConnectionsCost()
        {
            if (Connection.HasItem)
            {
                // The gross weight already includes Length and Count, so the unit cost multiplies
                // the total weight, not a single piece.
                return (decimal)GetConnectionsGrossWeight() * Connection.Item.Cost.Value;
            }

            return 0.0m;
        }

        /// <summary>
        /// Gets the connection ends' overall internal volume.
        /// </summary>
        public double GetConnectionEndsInnerVolume()
        {
            // A connection end's Volume comes straight from the stock item, so no geometry is
            // computed; an absent end counts as 0 whatever Count is.
            return (HasConnectionEnd ? ConnectionEnd.Item.Volume : 0.0) * Count;
        }

        /// <summary>
        /// Gets the connection ends' overall weight.
        /// </summary>
        public double GetConnectionEndsWeight()
        {
            return (HasConnectionEnd ? ConnectionEnd.Item.Weight : 0.0) * Count;
        }

        /// <summary>
        /// Gets the connection ends' overall cost.
        /// </summary>
        public decimal GetConnectionEndsCost()
        {
            // Both stay zero when no end is chosen, so the result is 0. Example: cost 20, Waste
            // 0.05 gives 20 + 1 = 21 per end, 42 for Count 2.
            decimal itemCost = 0.0m;
            decimal itemWaste = 0.0m;

            if (HasConnectionEnd)
            {
                itemCost = ConnectionEnd.Item.Cost.Value;
                itemWaste = itemCost * (decimal)ConnectionEnd.Item.Waste;
            }

            return (itemCost + itemWaste) * Count;
        }

        /// <summary>
        /// Gets the coupling connection ends' overall internal volume.
        /// </summary>
        public double GetCouplingConnectionEndsInnerVolume()
        {
            // Same pattern as the connection-end volume, read from the coupling end's stock item.
            return (HasCouplingConnectionEnd ? CouplingConnectionEnd.Item.Volume : 0.0) * Count;
        }

        /// <summary>
        /// Gets the coupling connection ends' overall weight.
        /// </summary>
        public double GetCouplingConnectionEndsWeight()
        {
            return (HasCouplingConnectionEnd ? CouplingConnectionEnd.Item.Weight : 0.0) * Count;
        }

        /// <summary>
        /// Gets the coupling connection ends' overall cost.
        /// </summary>
        public decimal GetCouplingConnectionEndsCost()
        {
            decimal itemCost = 0.0m;
            decimal itemWaste = 0.0m;

            if (HasCouplingConnectionEnd)
            {
                // The waste fraction is converted to decimal before multiplying, so the cost
                // arithmetic itself stays in decimal.
                itemCost = CouplingConnectionEnd.Item.Cost.Value;
                itemWaste = itemCost * (decimal)CouplingConnectionEnd.Item.Waste;
            }

            return (itemCost + itemWaste) * Count;
        }

        /// <summary>
        /// Gets the vents' overall internal volume.
        /// </summary>
        public double GetVentsInnerVolume()
        {
            if (Vent.HasItem)
            {
                var vent = Vent.Item;
                var R = vent.HoleD / 2;
                // The vent bore is a cylinder of diameter HoleD over Projection, times Count.
                // Like the pipe volume, it is divided by 1e6.
                var ventInnerVol = R * R * Math.PI * vent.Projection * Count / 1e6;

                return ventInnerVol;
            }

            return 0;
        }

        /// <summary>
        /// Gets the vents' overall weight.
        /// </summary>
        public double GetVentsWeight()
        {
            if (Vent.HasItem)
            {
                var vent = Vent.Item;
                var Router = vent.OD / 2;
                // The bore volume already includes Count, so subtracting it from ventVol leaves
                // the solid volume of all vents.
                var ventInnerVol = GetVentsInnerVolume();
                var ventVol = Router * Router * Math.PI * vent.Projection * Count / 1e6;
                // The solid volume here is multiplied by density and divided by 1000, like the
                // pipe weight.
                var ventWeight = (ventVol - ventInnerVol) * vent.Material.Density / 1000.0;

                return ventWeight;
            }
            return 0;
        }

        /// <summary>
        /// Gets the vents' overall cost.
        /// </summary>
        public decimal GetVentsCost()
        {
            if (vent.HasItem)
            {
                var ventItem = Vent.Item;
                // Waste scales the unit cost before Count: Waste 0.1, cost 5 and Count 2 give 1.1
                // × 5 × 2 = 11.
                return (decimal)(1.0 + ventItem.Waste) * ventItem.Cost.Value * Count;
            }

            return 0.0m;
        }

        #region projection methods
        #region overall-values methods

        /// <summary>
        /// Gets the connection data component's overall internal volume.
        /// </summary>
        public double GetInnerVolume()
        {
            // Only the pipe bore and vent bores are summed; the connection-end and coupling-end
            // volumes are not added here.
            return
                GetConnectionsInnerVolume() +
                GetVentsInnerVolume();
        }

        /// <summary>
        /// Gets the connection data component's overall weight.
        /// </summary>
        public double GetWeight()
        {
            // Counter flange weight is not part of this sum; only the pipe, the two end kinds and
            // the vents contribute.
            return
                GetConnectionsWeight() +
                GetConnectionEndsWeight() +
                GetCouplingConnectionEndsWeight() +
                GetVentsWeight();
        }

        /// <summary>
        /// Gets the connection data component's overall cost.
        /// </summary>
        public decimal GetCost()
        {
            // The same four parts as GetWeight; each getter returns 0 when its part is absent, so
            // an empty holder adds nothing.
            return
                GetConnectionsCost() +
                GetConnectionEndsCost() +
                GetCouplingConnectionEndsCost() +
                GetVentsCost();
        }
        #endregion
        #endregion

        /// <summary>
        /// Filters the vents from headers with specified properties, if any.
        /// </summary>
        /// <param name="normsData">The norms' data.</param>
        /// <param name="type">The vent type.</param>
        /// <param name="od">The nominal tube diameter in mm.</param>
        public IEnumerable<JointedItem<StockVent>> FilterVents(NormsData normsData = null, OperatingConditions operatingConditions = null, VentType? type = null, double? od = null)
        {
            // When no pipe is selected, the null-conditional yields null and an empty sequence is
            // returned instead of throwing.
            return
                Connection.Item?.SupportedVents.FilterBy(projectDate, normsData, operatingConditions, type, od) ??
                Enumerable.Empty<JointedItem<StockVent>>();
        }

        /// <summary>
        /// Filters the connection ends from headers with specified properties, if any.
        /// </summary>
        /// <param name="normsData">The norms' data.</param>
        /// <param name="heType">Type of the he.</param>
        /// <param name="type">The connection end type.</param>
        /// <param name="material">The material.</param>
        public IEnumerable<JointedItem<StockConnectionEnd>> FilterConnectionEnds(
            NormsData normsData = null,
            OperatingConditions operatingConditions = null,
            HeatExchangerType heType = null,
            ConnectionEndType? type = null,
            Material material = null,
            ProductNorm norm = null,
            int? pn = null)
        {
            // All filter arguments default to null and are passed through unchanged, together with
            // the stored project date.
            return
                Connection.Item?.SupportedConnectionEnds.FilterBy(projectDate, normsData, operatingConditions, heType, type, material, norm, pn) ??
                Enumerable.Empty<JointedItem<StockConnectionEnd>>();
        }

        /// <summary>
        /// Same as FilterConnectionEnds, but reads the pipe's SupportedFinalConnectionEnds list,
        /// and returns an empty sequence when no pipe is selected.
        /// </summary>
        public IEnumerable<JointedItem<StockConnectionEnd>> FilterFinalConnectionEnds(
            NormsData normsData = null,
            OperatingConditions operatingConditions = null,
            HeatExchangerType heType = null,
            ConnectionEndType? type = null,
            Material material = null,
            ProductNorm norm = null,
            int? pn = null)
        {
            return
                Connection.Item?.SupportedFinalConnectionEnds.FilterBy(projectDate, normsData, operatingConditions, heType, type, material, norm, pn) ??
                Enumerable.Empty<JointedItem<StockConnectionEnd>>();
        }

        /// <summary>
        /// Filters the counter fanges from headers with specified properties, if any.
        /// </summary>
        /// <param name="normsData">The norms' data.</param>
        /// <param name="heType">Type of the he in architecture.</param>
        /// <param name="type">The connection end type.</param>
        /// <param name="material">The material.</param>
        public IEnumerable<StockConnectionEnd> FilterCounterFlanges(
            NormsData normsData = null,
            OperatingConditions operatingConditions = null,
            HeatExchangerType heType = null,
            ConnectionEndType? type = null,
            Material material = null)
        {
            // Candidates come from the chosen connection end, not from the pipe, and are filtered
            // by this instance's ConnectionEndNorm and the end's own PN. Without a connection end
            // the result is empty.
            return
                    HasConnectionEnd ? ConnectionEnd.Item.SupportedCounterFlanges.FilterBy(
                        projectDate,
                        normsData,
                        operatingConditions,
                        heType,
                        type,
                        material,
                        ConnectionEndNorm,
                        ConnectionEnd.Item.PN) : Enumerable.Empty<StockConnectionEnd>();
        }
    }
}
