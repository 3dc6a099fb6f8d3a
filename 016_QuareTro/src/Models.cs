/*
 * Holds model types for heat-exchanger graphs, transport limits, user data and circuit data.
 * RsGraphData is a node keyed by position and sub-position that owns a collection of HeatExchanger
 * children and builds supply or exhaust labels from its numbers. RsGraphId is a value key for one
 * side and position, and TransportType maps one data-reader row to dimension limits. UserData
 * carries login details with email checking. CircuitData extends HeatExchanger:
 * SetGeometryForCircuitation fills rows, circuits and tubes through CircuitLogic, and
 * SetCircuitation auto-generates CircuitsData, trying common-flag patterns in turn.
 */
using DBMCommon.Algorithms;
using DBMDAO.Structures;
using AlvaNix;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace QuareTro
{
    #region ELTERIA Only
    [Serializable]
    public sealed class RsGraphData
    {
        public string Id { get; }
        public string IdGroup { get; }
        public int Position { get; }
        public int SubPosition { get; }
        public ICollection<HeatExchanger> Children { get; }

        public int SectionsCount { get; set; }
        public int GroupRowsCount { get; set; }

        /// <summary>
        /// A node with sub-position 1 is the root of its position, and several nodes can share a
        /// position with higher sub-positions.
        /// </summary>
        public bool IsRoot => this.SubPosition == 1;

        /// <summary>
        /// Chains to the full constructor with sectionsCount fixed at 1, so callers that omit both
        /// counts get 0 group rows and 1 section.
        /// </summary>
        internal RsGraphData(int position, int subPosition, ICollection<HeatExchanger> children, bool isExhaust, int groupRowsCount = 0) : this(position, subPosition, children, isExhaust, groupRowsCount, 1)
        { }

        internal RsGraphData(int position, int subPosition, ICollection<HeatExchanger> children, bool isExhaust, int groupRowsCount, int sectionsCount)
        {
            this.Position = position;
            this.SubPosition = subPosition;
            this.Children = children;
            this.GroupRowsCount = groupRowsCount;
            this.SectionsCount = sectionsCount;

            // For example, isExhaust true with position 3 and subPosition 2 gives Id "E-03.2" and
            // IdGroup "EXHAUST-03". The position is zero-padded to two digits, while the
            // sub-position is not padded, so 12 prints as "12".
            this.Id = isExhaust ? string.Format("E-{0:00}.{1:0}", position, subPosition) : string.Format("S-{0:00}.{1:0}", position, subPosition);
            this.IdGroup = isExhaust ? string.Format("EXHAUST-{0:00}", position) : string.Format("SUPPLY-{0:00}", position);
        }

        public override bool Equals(object obj)
        {
            if (obj is RsGraphData that)
            {
                // The four scalars are compared first as one tuple, and the child counts are
                // compared next. Only then are both child sets sorted by Id and compared pairwise
                // with SequenceEqual, which uses HeatExchanger's own Equals. Insertion order of
                // Children therefore does not matter.
                if ((this.Position, this.SubPosition, this.GroupRowsCount, this.SectionsCount).Equals((that.Position, that.SubPosition, that.GroupRowsCount, that.SectionsCount)) && this.Children.Count == that.Children.Count)
                {
                    IEnumerable<HeatExchanger> thisChildren = this.Children.OrderBy(v => v.Id);
                    IEnumerable<HeatExchanger> thatChildren = that.Children.OrderBy(v => v.Id);
                    return thisChildren.SequenceEqual(thatChildren);
                }
            }
            return false;
        }

        public bool CheckIfModified(RsGraphData original)
        {
            // Unlike Equals, this compares children by FirstVersionId rather than Id. The sorted
            // sequences are lazy and are only enumerated inside the Zip below. original must be
            // non-null, because original.Children is read here.
            IEnumerable<Guid> thisFirstVersionIdsOrdered = this.Children.OrderBy(v => v.FirstVersionId).Select(v => v.FirstVersionId);
            IEnumerable<Guid> originalFirstVersionIdsOrdered = original.Children.OrderBy(v => v.FirstVersionId).Select(v => v.FirstVersionId);

            // Any difference in the four scalars counts as a modification. When they match, a
            // different child count or any FirstVersionId that differs at the same sorted index
            // also counts as one.
            if (this.Position == original.Position && this.SubPosition == original.SubPosition && this.GroupRowsCount == original.GroupRowsCount && this.SectionsCount == original.SectionsCount)
            {
                if (this.Children.Count != original.Children.Count)
                    return true;
                foreach (var item in thisFirstVersionIdsOrdered.Zip(originalFirstVersionIdsOrdered, (thisFirstGuid, originalFirstGuid) => new { thisFirstGuid, originalFirstGuid }))
                {
                    if (item.originalFirstGuid != item.thisFirstGuid)
                        return true;
                }
                return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            // Hashes only position and sub-position, which equal nodes always share, so the hash
            // stays consistent with Equals. Nodes that differ only in children or counts collide.
            return (this.Position, this.SubPosition).GetHashCode();
        }

        public override string ToString()
        {
            return this.Id;
        }
    }

    public readonly struct RsGraphId : IEquatable<RsGraphId>
    {
        /// <summary>
        /// The text form is shorter than RsGraphData.Id: supply at position 3 prints "S-3", not
        /// "S-03.1".
        /// </summary>
        public readonly bool isSupply;
        public readonly int position;

        internal RsGraphId(bool isSupply, int position)
        {
            this.isSupply = isSupply;
            this.position = position;
        }

        public override bool Equals(object obj)
        {
            return obj is RsGraphId id && this.Equals(id);
        }

        public override int GetHashCode()
        {
            return (this.isSupply, this.position).GetHashCode();
        }

        public override string ToString() => (this.isSupply ? "S-" : "E-") + this.position.ToString();

        public bool Equals(RsGraphId that)
        {
            return this.isSupply == that.isSupply && this.position == that.position;
        }

        public static bool operator ==(RsGraphId a, RsGraphId b) => a.Equals(b);

        public static bool operator !=(RsGraphId a, RsGraphId b) => !(a == b);
    }

    [Serializable]
    public sealed class TransportType
    {
        public TransportCode Type { get; }
        public string Sign { get; }
        public double MaxHeight { get; }
        public double MaxLength { get; }
        public double MaxDepth { get; }
        public double EntranceHeight { get; }
        public ApplicationTypes Usage { get; }

        /// <summary>
        /// This sentinel uses infinite limits, so any finite dimension compares below every maximum
        /// it holds.
        /// </summary>
        public static readonly TransportType NONE = new TransportType();

        private TransportType()
        {
            this.Type = TransportCode.None;
            this.Usage = ApplicationTypes.All;
            this.Sign = "None";
            this.MaxLength = double.PositiveInfinity;
            this.MaxHeight = double.PositiveInfinity;
            this.MaxDepth = double.PositiveInfinity;
            this.EntranceHeight = double.PositiveInfinity;
        }

        public TransportType(IDataReader reader)
        {
            // Column names differ from property names: Length, Height and Depth fill MaxLength,
            // MaxHeight and MaxDepth.
            this.Type = reader["IdTransportVectorType"].ConvertTo<TransportCode>();
            this.Usage = reader["Usage"].ConvertTo<ApplicationTypes>();
            this.Sign = reader["Sign"].ConvertTo<string>();
            this.MaxLength = reader["Length"].ConvertTo<double>();
            this.MaxHeight = reader["Height"].ConvertTo<double>();
            this.MaxDepth = reader["Depth"].ConvertTo<double>();
            this.EntranceHeight = reader["EntranceHeight"].ConvertTo<double>();
        }

        public override string ToString()
        {
            return Sign;
        }

        public override bool Equals(object obj)
        {
            // Identity comes from the transport code alone. Two rows with the same code but a
            // different Sign or different limits compare equal, which matches the hash below.
            return obj is TransportType type && (ReferenceEquals(this, type) || this.Type == type.Type);
        }

        public override int GetHashCode()
        {
            return this.Type.GetHashCode();
        }

        public static bool operator ==(TransportType a, TransportType b)
        {
            // If a is null, the result is true only when b is also null. If a is not null, Equals
            // returns false for a null b because the type pattern fails.
            return a?.Equals(b) ?? b is null;
        }

        public static bool operator !=(TransportType a, TransportType b) => !(a == b);
    }

    [Serializable]
    public sealed class UserData
    {
        private static readonly Regex MAIL_REGEX = new Regex("^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,})+)$");
        public string SoftwareName { get; set; }

        public Version SoftwareVersion { get; set; }

        public string Name { get; set; }
        public string Lastname { get; set; }
        public string Email { get; set; }

        public bool KeepsLogin { get; set; }

        /// <summary>
        /// Takes the first character of each name. An empty name contributes the default char, and
        /// a null name throws from FirstOrDefault.
        /// </summary>
        public string Initials => $"{this.Name.FirstOrDefault()}{this.Lastname.FirstOrDefault()}";

        /// <summary>
        /// Valid only when all three fields are non-blank and the email matches MAIL_REGEX.
        /// </summary>
        public bool IsValid => !(string.IsNullOrWhiteSpace(this.Name) || string.IsNullOrWhiteSpace(this.Lastname) || string.IsNullOrWhiteSpace(this.Email) || !MAIL_REGEX.IsMatch(this.Email));

        public UserData(string name, string lastName, string email, string softwareName, Version softwareVersion)
        {
            this.Name = name;
            this.Lastname = lastName;
            this.Email = email;
            // New instances start with KeepsLogin set to true, and it is excluded from Equals
            // below.
            this.KeepsLogin = true;
            this.SoftwareName = softwareName;
            this.SoftwareVersion = softwareVersion;
        }

        public override string ToString() => this.Name + " " + this.Lastname;

        public override bool Equals(object obj)
        {
            // The tuple == compares each element with its own ==, so the strings compare by value
            // and Version compares by its components.
            if (obj is UserData otherUserData)
                return ReferenceEquals(this, otherUserData) || (this.Name, this.Lastname, this.Email, this.SoftwareName, this.SoftwareVersion) == (otherUserData.Name, otherUserData.Lastname, otherUserData.Email, otherUserData.SoftwareName, otherUserData.SoftwareVersion);
            else return false;
        }

        public override int GetHashCode()
        {
            // A constant hash keeps equal instances together even though every compared property
            // is settable. The cost is that all instances share one bucket.
            return 0;
        }
    }
    #endregion ELTERIA Only

    #region Personalizzazione RS
    [Serializable]
    public sealed class CircuitData : DBMDAO.Structures.HeatExchanger
    {
        public bool IsHighEfficiencyCircuitation { get; set; }

        public CircuitCombination Circuit { get; private set; }

        public CircuitData()
        {
            this.IsHighEfficiencyCircuitation = false;
            this.Circuit = CircuitCombination.EMPTY;
        }

        public CircuitData(IDataReader heReader, CircuitCombination circuit)
        {
            try
            {
                // The column may be absent from the reader, so any exception while reading it
                // falls back to false instead of failing construction.
                this.IsHighEfficiencyCircuitation = heReader["IsHighEfficiencyCircuitation"].ConvertTo(false);
            }
            catch (Exception)
            {
                this.IsHighEfficiencyCircuitation = false;
            }
            this.Circuit = circuit;
        }

        /// <summary>
        /// Copies only the two properties declared here. Inherited HeatExchanger members are set by
        /// the base parameterless constructor, not copied from other.
        /// </summary>
        public CircuitData(CircuitData other)
        {
            this.IsHighEfficiencyCircuitation = other.IsHighEfficiencyCircuitation;
            this.Circuit = other.Circuit;
        }

        public void SetCircuit(CircuitCombination circuit)
        {
            this.Circuit = circuit;
        }

        public void SetGeometryForCircuitation(Geometry geometry, int rowsCount, int tubesCount, int circuitsCount, bool isHighEffCirc)
        {
            // The frame width is the finned depth for the given row count plus 40.
            this.FrameWidth = geometry.GetFinnedDepth(rowsCount) + 40;

            this.RowsNumber = rowsCount;

            this.CircuitsNumber = circuitsCount;

            // Zeller is enabled only when it is requested and CircuitRules allows it for this
            // tube, circuit and row combination.
            this.Zeller = isHighEffCirc && CircuitRules.IsHighEffCircuitsAvailable(tubesCount, circuitsCount, rowsCount);

            CircuitLogic.SetStartHigh(this);
            // For high-efficiency circuiting, HighRow is forced to true and then adjusted by
            // working position only when the row count is even. For example, 4 rows at working
            // position 2 gives false, while 3 rows always keeps true.
            if (isHighEffCirc)
            {
                this.HighRow = true;
                if (this.RowsNumber % 2 == 0)
                {
                    if (this.IdWorkingPosition == 1)
                    {
                        this.HighRow = true;
                    }
                    else if (this.IdWorkingPosition == 2)
                    {
                        this.HighRow = false;
                    }
                }
            }
            // Tubes must be generated first, because TubesList is rebuilt from Tubes on the next
            // line. Cast throws if any tube is not a TubeDetails.
            CircuitLogic.GenerateGeometry(this, false, true);

            this.TubesList = this.Tubes.Cast<TubeDetails>().ToList();
        }

        /// <summary>
        /// Returns eight patterns of eight flags each. The list order is the order SetCircuitation
        /// tries them in, and every entry is a separate array, so later edits to one do not affect
        /// the others.
        /// </summary>
        public static List<bool[]> SetCommonFlagForCircs()
        {
            int tubesNum = 8;
            bool[] val = new bool[tubesNum];
            // 1. common head, common tail
            List<bool[]> flag = new List<bool[]> { val };

            // 2. common head, separate tails
            val = new bool[tubesNum];
            val[0] = true;
            flag.Add(val);

            // 3. separate head, common tails
            val = new bool[tubesNum];
            val[1] = true;
            flag.Add(val);

            // 4. separate heads, separate tails
            val = new bool[tubesNum];
            val[2] = true;
            flag.Add(val);

            // 5. separate heads, separate tails shifted to 1 position
            val = new bool[tubesNum];
            val[3] = true;
            flag.Add(val);

            // 6. common head, common tail, shifted to 1 position
            val = new bool[tubesNum];
            val[4] = true;
            flag.Add(val);

            // 7. common central outlets
            val = new bool[tubesNum];
            val[1] = true;
            val[2] = true;
            flag.Add(val);

            // 10. central common head
            val = new bool[tubesNum];
            val[7] = true;
            flag.Add(val);
            return flag;
        }

        public void SetCircuitation(bool isHighEff)
        {
            List<bool[]> flag = SetCommonFlagForCircs();

            if (isHighEff)
            {
                this.CircuitsData = CircuitLogic.CircuitsAutoGen(this, true, true);
            }
            else
            {
                // Tries each pattern in list order and keeps the first one that yields a non-empty
                // CircuitsData. If none does, CircuitsData stays as the last attempt left it.
                foreach (bool[] commonFlag in flag)
                {
                    CircuitLogic.SetHeAndCircuitsAutoGen(this, true, true, commonFlag);
                    if (this.CircuitsData != null && this.CircuitsData.Count != 0)
                        break;
                }
            }
        }

        public override bool Equals(object obj)
        {
            // Only the high-efficiency flag is compared. Circuit and all inherited data are
            // ignored, so the constant hash below stays consistent with this.
            return obj is CircuitData && this.IsHighEfficiencyCircuitation == (obj as CircuitData).IsHighEfficiencyCircuitation;
        }

        public override int GetHashCode()
        {
            return 0;
        }
    }
    #endregion
}
