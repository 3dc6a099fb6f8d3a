using System;
using System.Collections.Generic;
using System.Linq;

namespace QuareTro
{
    /// <summary>
    /// Sorted with the most important outcomes first; equality includes Parameters, but the hash
    /// code covers only OutcomeCode and Identifier.
    /// </summary>
    public readonly struct ValidationOutcome : IComparable<ValidationOutcome>, IEquatable<ValidationOutcome>
    {
        public ValidationOutcomeCode Outcome { get; }
        public string OutcomeCode { get; }
        public string Identifier { get; }
        public int Priority { get; }
        public IEnumerable<object> Parameters { get; }

        /// <summary>
        /// Lets the caller set a priority apart from the severity; the other constructors use the
        /// enum's numeric value.
        /// </summary>
        public ValidationOutcome(ValidationOutcomeCode outcome, string outcomeCode, int priority, string identifier)
        {
            Outcome = outcome;
            OutcomeCode = outcomeCode;
            Priority = priority;
            Identifier = identifier;
            Parameters = Enumerable.Empty<object>();
        }

        public ValidationOutcome(ValidationOutcomeCode outcome, string outcomeCode, string identifier)
        {
            Outcome = outcome;
            OutcomeCode = outcomeCode;
            Priority = (int)Outcome;
            Identifier = identifier;
            Parameters = Enumerable.Empty<object>();
        }

        /// <summary>
        /// Parameters are kept by reference. A null array would make the SequenceEqual calls below
        /// throw.
        /// </summary>
        public ValidationOutcome(ValidationOutcomeCode outcome, string outcomeCode, string identifier, params object[] parameters)
        {
            Outcome = outcome;
            OutcomeCode = outcomeCode;
            Priority = (int)Outcome;
            Identifier = identifier;
            Parameters = parameters;
        }

        public override string ToString() => OutcomeCode;

        /// <summary>
        /// Comparison between two ValidationOutcome instances, where the picked value is compared with "that" value.
        /// </summary>
        /// <param name="that">"Other" ValidationOutcome value to compare with the instance it is called upon.</param>
        /// <returns></returns>
        public int CompareTo(ValidationOutcome that)
        {
            //https://stackoverflow.com/questions/2490244/c-sharp-sort-a-listt-by-2-properties

            int p = that.Priority.CompareTo(this.Priority); // Sort by priority DESC (higher - more important - value first - such as 3 - Error, 2 - Warning and so on)
            if (p == 0)
            {
                // A null Identifier sorts before any non-null Identifier; two nulls fall through
                // to the next keys.
                int i = string.Compare(this.Identifier, that.Identifier); // Sort by Identifier ASC (Identifier string - Aa1, 2Bb,...)
                if (i == 0)
                {
                    // Reversed operands put higher severity first, matching the Priority order.
                    int v1 = that.Outcome.CompareTo(Outcome);
                    if (v1 == 0)
                    {
                        int i1 = OutcomeCode.CompareTo(that.OutcomeCode); // Sort by OutcomeCode ASC
                        if (i1 == 0)
                        {
                            // Unequal parameters always return 1, so a.CompareTo(b) and
                            // b.CompareTo(a) can both be 1 and sorting is not strictly consistent.
                            return !Parameters.SequenceEqual(that.Parameters) ? 1 : 0;
                        }
                        return i1;
                    }
                    return v1;
                }
                return i;
            }
            return p;
        }

        public bool Equals(ValidationOutcome that)
        {
            return (Outcome, OutcomeCode, Priority, Identifier).Equals((that.Outcome, that.OutcomeCode, that.Priority, that.Identifier))
                                    && (Parameters ?? Enumerable.Empty<object>()).SequenceEqual(that.Parameters ?? Enumerable.Empty<object>());
        }

        /// <summary>
        /// Fewer fields than Equals is allowed: equal values still get equal hashes.
        /// </summary>
        public override int GetHashCode() => (OutcomeCode, Identifier).GetHashCode();

        /// <summary>
        /// We're giving as much info as possible to make easier to find duplicates
        /// </summary>
        /// <param name="obj">ValidationOutcome object we want to compare to the one we're calling the method on.</param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (obj is ValidationOutcome v) { return Equals(v); }
            return false;
        }

        public static bool operator ==(ValidationOutcome a, ValidationOutcome b) => a.Equals(b);

        public static bool operator !=(ValidationOutcome a, ValidationOutcome b) => !a.Equals(b);
    }
}
