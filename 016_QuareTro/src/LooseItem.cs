using AlvaNix;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace QuareTro
{
    /// <summary>
    /// Loose item models a loose (a.k.a. 'buy in') component in a pressure vessel.
    /// </summary>
    /// <remarks>
    /// A loose item is a supply of a certain variable quantity of a certain component 
    /// with known essential commercial information.
    /// </remarks>
    /// <seealso cref="QuareTro.ObservableObject" />
    public sealed class LooseItem : ObservableObject
    {
        #region fields

        private string reference;
        private string notes;
        private double quantity;
        private decimal unitPrice;
        private DateTime? deliveryDate;
        private ProjectStatus status;

        #endregion fields

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LooseItem"/> class.
        /// </summary>
        /// <param name="looseItemInfo">The loose item information.</param>
        /// <param name="orderLineId">The ID of the <see cref="OrderLine"/> this <see cref="LooseItem"/> belongs to.</param>
        /// <param name="deliveryDate"></param>
        public LooseItem(LooseItemInfo looseItemInfo, int orderLineId, DateTime? deliveryDate)
            : base()
        {
            reference = "";
            notes = "";
            quantity = 1;
            unitPrice = 0.1m;
            this.deliveryDate = deliveryDate;
            Id = Guid.NewGuid();
            Info = looseItemInfo;
            FirstVersionId = Id;
            CreationDate = DateTime.UtcNow;
            OrderLineId = Math.Max(0, orderLineId);
            Status = ProjectStatus.None;
            DirtyStatus = DirtyStatus.NotChecked;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LooseItem"/> class from a database reader.
        /// </summary>
        /// <param name="reader">The database reader.</param>
        public LooseItem(IDataReader reader)
        {
            var stockCode = Utils.ConvertTo<string>(reader["StockCode"]);
            notes = Utils.ConvertTo<string>(reader["Notes"]);
            reference = Utils.ConvertTo<string>(reader["Reference"]);
            unitPrice = Utils.ConvertTo<decimal>(reader["UnitPrice"]);
            quantity = Utils.ConvertTo<double>(reader["Quantity"]);
            deliveryDate = Utils.ConvertTo<DateTime?>(reader["DeliveryDate"]);
            Id = Utils.ConvertTo<Guid>(reader["IdLooseItem"]);
            Info = new LooseItemInfo(Utils.ConvertTo<string>(reader["StockCode"]),
                                                                Utils.ConvertTo<string>(reader["Description"]));
            CreationDate = Utils.ConvertTo<DateTime>(reader["CreationDate"]);
            OrderLineId = Utils.ConvertTo<int>(reader["IdOrderLine"]);
            Status = Utils.ConvertTo<ProjectStatus>(reader["Status"]);
            DirtyStatus = DirtyStatus.NotDirty;
            FirstVersionId = Id;
        }

        #endregion constructors

        #region properties

        #region public properties

        /// <summary>
        /// Gets the loose item basic information.
        /// </summary>
        /// <value>The loose item info.</value>
        public LooseItemInfo Info { get; }

        /// <summary>
        /// Gets the identifier of the <see cref="OrderLine"/> this <see cref="LooseItem"/> belongs to.
        /// </summary>
        /// <value>The order line identifier.</value>
        public int OrderLineId { get; }

        /// <summary>
        /// Gets the identifier of the first version the loose item.
        /// </summary>
        /// <value>The first version identifier.</value>
        public Guid FirstVersionId { get; }

        /// <summary>
        /// Gets the date this version of the loose item has been created.
        /// </summary>
        /// <value>The creation date.</value>
        public DateTime CreationDate { get; private set; }

        /// <summary>
        /// Gets the unique identifier of the loose item in the database.
        /// </summary>
        /// <value>The unique identifier.</value>
        public Guid Id { get; private set; }

        /// <summary>
        /// Gets a status flag for this project item.
        /// </summary>
        /// <value>The status.</value>
        public ProjectStatus Status
        {
            get { return status; }

            private set { SetField(ref status, value, nameof(Status)); }
        }

        /// <summary>
        /// Gets or sets the unit price of the loose item in euro.
        /// </summary>
        /// <remarks>If changed and the object was uploaded in the database, 
        /// it is marked as dirty and a new version of it is expected to be uploaded.</remarks>
        /// <value>The unit price.</value>
        public decimal UnitPrice
        {
            get { return unitPrice; }

            set
            {
                if (value != unitPrice)
                {
                    DirtyStatus = DirtyStatus.NewRevision;
                    IsUploaded = false;
                }
                SetField(ref unitPrice, value, nameof(UnitPrice));
                Validate();
            }
        }

        /// <summary>
        /// Gets or sets the delivery date.
        /// </summary>
        /// <value>The delivery date.</value>
        public DateTime? DeliveryDate
        {
            get { return deliveryDate; }
            set
            {
                if (value != deliveryDate)
                {
                    DirtyStatus = DirtyStatus.NewRevision;
                    IsUploaded = false;
                }
                SetField(ref deliveryDate, value, nameof(DeliveryDate));
                Validate();
            }
        }

        /// <summary>
        /// Gets or sets the free notes; these will be saved as is in the database and are printed 
        /// in the technical specifications
        /// in the required fields.
        /// </summary>
        /// <remarks>Required field for validation.</remarks>
        /// <value>The notes.</value>
        public string Notes
        {
            // Whitespace-only notes read back as empty; otherwise each stored line is trimmed, so
            // the 35-character padding written by the setter never reaches callers.
            get => string.IsNullOrWhiteSpace(notes) ? "" : string.Join("\n", notes.Split('\n').Select(line => line.Trim()));

            set
            {
                // Null is treated as empty, so clearing the notes still yields a stored value of
                // 70 spaces.
                value = value ?? "";
                // Blank lines are dropped before layout, so "a\n\nb" is laid out the same as
                // "a\nb".
                var lines = value.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).
                    Select(line => line.Trim()).ToArray();

                string firstLine = "";
                string secondLine = "";

                if (lines.Length > 0)
                {
                    // A first line longer than 35 characters is cut into 35-character chunks that
                    // become the leading lines; for example a 80-character line gives chunks of
                    // 35, 35 and 10.
                    if (lines[0].Length > 35)
                    {
                        lines = Enumerable.Range(0, ((lines[0].Length + 35 - 1) / 35))
                        .Select(i => lines[0].Substring(i * 35, Math.Min(35, lines[0].Length - i * 35)))
                        .Concat(lines.Skip(1)).ToArray();
                    }

                    // The first line is padded or cut to exactly 35 characters, with a newline
                    // only when a second line follows.
                    firstLine = lines[0].PadRight(35).Substring(0, 35) + (lines.Length > 1 ? "\n" : "");
                    // All remaining lines are joined with spaces into one second line of exactly
                    // 35 characters, so any text past 70 characters in total is lost.
                    secondLine = (lines.Length > 1 ? string.Join(" ", (lines.Skip(1))).PadRight(35).Substring(0, 35) : "".PadRight(35));

                }
                // The stored value is always at least 70 characters: two 35-character lines plus a
                // separating newline when there are two.
                value = (firstLine + secondLine).PadRight(70);

                // The comparison is made against the laid-out value, so assigning text that lays
                // out the same does not start a new revision.
                if (value != notes)
                {
                    DirtyStatus = DirtyStatus.NewRevision;
                    IsUploaded = false;
                }
                SetField(ref notes, value, nameof(Notes));
                IsUploaded = false;
                Validate();
            }
        }

        /// <summary>
        /// Gets or sets the reference for the manufactured item to be inserted on the BOM.
        /// </summary>
        /// <value>The reference.</value>
        public string Reference
        {
            get { return reference; }
            set
            {
                // References are cut to 35 characters before comparing, so two inputs sharing
                // their first 35 characters count as the same value.
                if (value?.Length > 35)
                {
                    value = value.Substring(0, 35);
                }

                if (value != reference)
                {
                    DirtyStatus = DirtyStatus.NewRevision;
                    IsUploaded = false;
                }
                SetField(ref reference, value, nameof(Reference));
                IsUploaded = false;
                Validate();
            }
        }

        /// <summary>
        /// Gets or sets the quantity to be manufactured of the specified item.
        /// </summary>
        /// <remarks>If changed and the object was uploaded in the database, 
        /// it is marked as dirty and a new version of it is expected to be uploaded.</remarks>
        public double Quantity
        {
            get { return quantity; }
            set
            {
                if (value != quantity)
                {
                    DirtyStatus = DirtyStatus.NewRevision;
                    IsUploaded = false;
                }
                // Negative quantities are stored as zero, but the change check above uses the raw
                // value, so assigning -5 when the quantity is already 0 still starts a new
                // revision.
                SetField(ref quantity, Math.Max(0, value), nameof(Quantity));
                IsUploaded = false;
                Validate();
            }
        }

        /// <summary>
        /// Gets the dirty status for this version of the loose item. E.g. is it a new revision?
        /// </summary>
        /// <value>The dirty status.</value>
        public DirtyStatus DirtyStatus { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance has been uploaded in the database.
        /// </summary>
        /// <value><c>true</c> if this instance is uploaded; otherwise, <c>false</c>.</value>
        public bool IsUploaded
        {
            get => Status.HasFlag(ProjectStatus.Uploaded);
            internal set
            {
                // Clearing the uploaded flag also restamps the creation date, because the next
                // upload is expected to be a new version.
                Status = value ? Status | ProjectStatus.Uploaded : Status & ~ProjectStatus.Uploaded;
                if (!value)
                {
                    CreationDate = DateTime.UtcNow;
                }

                Notify(nameof(IsUploaded));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has been validated in its 
        /// ProjectStatus in the database. Which means no further modifications are allowed.
        /// </summary>
        /// <value><c>true</c> if this instance is validated; otherwise, <c>false</c>.</value>
        public bool IsLocked
        {
            get => Status.HasFlag(ProjectStatus.T1000Locked);
            private set
            {
                Status = value ? Status | ProjectStatus.T1000Locked : Status & ~ProjectStatus.T1000Locked;
                Notify(nameof(IsLocked));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has been validated in its 
        /// ProjectStatus in the database. Which means no further modifications are allowed.
        /// </summary>
        /// <value><c>true</c> if this instance is validated; otherwise, <c>false</c>.</value>
        public bool IsPriceLocked
        {
            get => Status.HasFlag(ProjectStatus.PriceLocked);
            private set
            {
                Status = value ? Status | ProjectStatus.PriceLocked : Status & ~ProjectStatus.PriceLocked;
                Notify(nameof(IsPriceLocked));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has been validated.
        /// </summary>
        /// <value><c>true</c> if this instance is validated; otherwise, <c>false</c>.</value>
        public bool IsValidated
        {
            get => Status.HasFlag(ProjectStatus.Validated);
            private set
            {
                Status = value ? Status | ProjectStatus.Validated : Status & ~ProjectStatus.Validated;
                Notify(nameof(IsValidated));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is invalid.
        /// </summary>
        /// <value><c>true</c> if this instance is invalid; otherwise, <c>false</c>.</value>
        public bool IsInvalid
        {
            get => Status.HasFlag(ProjectStatus.Invalid);
            private set
            {
                Status = value ? Status | ProjectStatus.Invalid : Status & ~ProjectStatus.Invalid;
                Notify(nameof(IsInvalid));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="LooseItem" /> is deprecated.
        /// </summary>
        /// <value><c>true</c> if deprecated; otherwise, <c>false</c>.</value>
        public bool IsDeprecated
        {
            get => Status.HasFlag(ProjectStatus.Deprecated);
            set
            {
                // Deprecating also sets the validated flag, and undeprecating clears both flags
                // together.
                Status = value ? Status | ProjectStatus.Deprecated | ProjectStatus.Validated :
                                               Status & ~(ProjectStatus.Deprecated | ProjectStatus.Validated);
                Notify(nameof(IsDeprecated));
            }
        }

        #endregion

        #endregion

        #region public methods

        public LooseItem Clone()
        {
            // The clone is shallow: it shares Info and keeps FirstVersionId, so it counts as a
            // revision of the same item while getting its own Id.
            var clone = (LooseItem)MemberwiseClone();
            clone.Id = Guid.NewGuid();
            clone.CreationDate = DateTime.UtcNow;
            return clone;
        }

        /// <summary>
        /// Prepares for upload.
        /// </summary>
        public void PrepareForUpload()
        {
            // Only an item that passed validation is marked as uploaded; an invalid item keeps its
            // current flag.
            if (IsValidated)
            {
                IsUploaded = true;
            }
        }

        /// <summary>
        /// Checks if this version of the loose item has been modified w.r.t. the specified version. 
        /// Also sets the <see cref="DirtyStatus"/>.
        /// </summary>
        /// <param name="original">The original version.</param>
        public bool CheckIfModified(LooseItem original)
        {
            if (original == null)
            {
                DirtyStatus = DirtyStatus.NewRevision;
                return true;
            }
            // Comparison is only defined between revisions of one item; items from different
            // version chains throw instead of reporting a difference.
            if (FirstVersionId != original.FirstVersionId)
            {
                throw new ArgumentException("The specified LooseItem is not a revision of the current one.");
            }
            // Identical Ids count as unmodified without comparing fields; otherwise every
            // persisted field, including the full status flags, must match.
            var modified = !(Equals(original) ||
                (OrderLineId == original.OrderLineId &&
                Info == original.Info &&
                Notes == original.Notes &&
                Reference == original.Reference &&
                quantity == original.quantity &&
                UnitPrice == original.unitPrice &&
                DeliveryDate == original.DeliveryDate &&
                Status == original.Status));
            // A null original or any difference means a new revision is expected.
            DirtyStatus = modified ? DirtyStatus.NewRevision : DirtyStatus.NotDirty;
            return modified;
        }

        public override string ToString()
        {
            return Reference + " - " + Notes;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Identity is the Id of the version, so two revisions of one item with equal content
            // are still unequal.
            return obj is LooseItem item && Id == item.Id;
        }

        public string ToJsonString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendAsJson(ToKeyValuePairs());

            return builder.ToString();
        }

        /// <summary>
        /// Validates this the specified <see cref="LooseItem" />.
        /// </summary>
        /// <param name="outcomes">The optional validation outcomes.</param>
        /// <returns>True if the object is valid.</returns>
        public bool Validate(ICollection<ValidationOutcome> outcomes = null)
        {
            if (outcomes == null)
            {
                // When no collection is passed, outcomes go to a throwaway set and only the
                // returned flag is kept.
                outcomes = new HashSet<ValidationOutcome>();
            }
            IsValidated = LooseItemValidator.Instance.Validate(this, outcomes);
            // Validated and invalid are always written as opposites after each validation.
            IsInvalid = !IsValidated;

            return IsValidated;
        }

        public IEnumerable<(Type type, string name, object value)> ToKeyValuePairs()
        {
            yield return (typeof(Guid), "IdLooseItem", Id.ToString());
            // The creation date written is the time of serialisation, not the CreationDate
            // property.
            yield return (typeof(DateTime), "CreationDate", DateTime.UtcNow);
            yield return (typeof(int), "IdOrderLine", OrderLineId);
            yield return (typeof(string), "Description", Info.Description);
            yield return (typeof(decimal), "UnitPrice", UnitPrice);
            yield return (typeof(int), "Status", (int)Status);
            yield return (typeof(double), "Quantity", Quantity);
            yield return (typeof(string), "StockCode", Info.Code);
            yield return (typeof(string), "Notes", Notes);
            yield return (typeof(string), "Reference", Reference);
            yield return (typeof(DateTime), "DeliveryDate", DeliveryDate);
        }

        #endregion public methods
    }
}
