using System;
using System.Collections.Generic;
using System.Linq;

namespace QuareTro
{
    /// <summary>
    /// Lazily created singleton; the null check is not locked, so two threads racing on first
    /// access can each build an instance.
    /// </summary>
    [Serializable]
    public sealed class LooseItemValidator
    {
        static private LooseItemValidator instance;

        static public LooseItemValidator Instance
        {
            get
            {
                if (instance == null) { instance = new LooseItemValidator(); }
                return instance;
            }
        }

        private LooseItemValidator() { }

        /// <summary>
        /// Checks for loose item errors, returning False if any error is found
        /// (see returned outcomes).
        /// </summary>
        /// <param name="li">Loose item to check.</param>
        /// <param name="outcomes">Outcome list to be enriched.</param>
        /// <returns></returns>
        public bool Validate(LooseItem li, ICollection<ValidationOutcome> outcomes)
        {
            #region Basic checks for valid loose item
            // Uploaded items skip every check, so the result then only reflects errors already in
            // outcomes.
            if (!li.IsUploaded)
            {
                // Zero counts as an error too, although the code name mentions only "less than
                // zero".
                if (li.Quantity <= 0)
                    outcomes?.Add(new ValidationOutcome(ValidationOutcomeCode.Error, "QuantityLessThanZeroError", li.OrderLineId.ToString()));
                if (string.IsNullOrWhiteSpace(li.Notes))
                    outcomes?.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "EmptyNotesWarning", li.OrderLineId.ToString()));
                if (li.UnitPrice == 0.0m)
                    outcomes?.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "UnitPriceZeroWarning", li.OrderLineId.ToString()));
                // Compares against local time, so a date earlier today already raises the warning.
                // Like the lines above, this Add is null guarded.
                if (li.DeliveryDate != null && li.DeliveryDate < DateTime.Now)
                    outcomes?.Add(new ValidationOutcome(ValidationOutcomeCode.Warning, "InvalidDeliveryDate", li.OrderLineId.ToString()));
            }
            #endregion

            // Reads the whole collection, so errors added by earlier validators also make this
            // return false.
            return outcomes?.All(v => v.Outcome != ValidationOutcomeCode.Error) ?? (li.IsUploaded || li.Quantity > 0);
        }
    }
}
