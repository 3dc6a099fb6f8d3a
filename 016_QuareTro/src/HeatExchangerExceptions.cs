/*
 * Defines the exception hierarchy for heat exchanger work, rooted in T1000Exception, so every
 * message passed up the chain is also looked up there to set HResult. The thermodynamic branch
 * carries a sorted set of ValidationOutcome values. Each constructor that takes outcomes either
 * copies them or, when the inner exception is of its own class and has outcomes, merges both into
 * one set. Parser failures also record a row index. Constructors without outcomes leave Outcomes
 * null, so callers must check it before reading.
 */
namespace QuareTro
{
    using System;

    [Serializable]
    public class HeatExchangerException : T1000Exception
    {
        public HeatExchangerException()
            : base()
        {
        }

        /// <summary>
        /// The message goes on to T1000Exception, which maps known keys to HResult; for example, a
        /// message of "InvalidGeometry" gives this exception HResult 1007.
        /// </summary>
        public HeatExchangerException(string message)
            : base(message)
        {
        }

        public HeatExchangerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    [Serializable]
    public class HeatExchangerParserException : HeatExchangerException
    {
        /// <summary>
        /// Holds the rowNumber argument as given; the parameterless constructor leaves it at 0,
        /// which looks the same as an explicit row 0.
        /// </summary>
        public int RowIndex { get; }

        public HeatExchangerParserException()
            : base()
        {
        }

        public HeatExchangerParserException(string message, int rowNumber)
            : base(message)
        {
            this.RowIndex = rowNumber;
        }

        public HeatExchangerParserException(string message, int rowNumber, Exception innerException)
            : base(message, innerException)
        {
            this.RowIndex = rowNumber;
        }
    }

    [Serializable]
    public class ThermodynamicException : HeatExchangerException
    {
        /// <summary>
        /// Stays null unless one of the outcome-taking constructors ran; the protected setter lets
        /// derived classes assign it after chaining to the plain message constructors.
        /// </summary>
        public System.Collections.Generic.ICollection<ValidationOutcome> Outcomes { get; protected set; }

        public ThermodynamicException()
            : base()
        {
        }

        public ThermodynamicException(string message)
            : base(message)
        {
        }

        public ThermodynamicException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Passes a null inner exception, so the outcomes are copied without any merge.
        /// </summary>
        public ThermodynamicException(string message, System.Collections.Generic.IEnumerable<ValidationOutcome> outcomes)
            : this(message, null, outcomes)
        {
        }

        /// <summary>
        /// Precondition: outcomes must not be null, because both Enumerable.Concat and the
        /// SortedSet constructor throw ArgumentNullException on a null sequence.
        /// </summary>
        public ThermodynamicException(string message, Exception innerException, System.Collections.Generic.IEnumerable<ValidationOutcome> outcomes)
            : base(message, innerException)
        {
            // A merge happens only when the inner exception is a ThermodynamicException, or a
            // subclass, whose Outcomes were set; any other inner exception is reachable only
            // through InnerException.
            if (innerException is ThermodynamicException te && te.Outcomes != null)
            {
                // The SortedSet orders items by ValidationOutcome's default comparison and keeps
                // one of any items that compare equal; for example, outcomes {A} with an inner set
                // {A, B} give {A, B}, each once.
                this.Outcomes = new System.Collections.Generic.SortedSet<ValidationOutcome>(System.Linq.Enumerable.Concat(outcomes, te.Outcomes));
            }
            else
            {
                this.Outcomes = new System.Collections.Generic.SortedSet<ValidationOutcome>(outcomes);
            }
        }
    }

    [Serializable]
    public class SolutionNotFoundException : ThermodynamicException
    {
        public SolutionNotFoundException() : base()
        {
        }

        public SolutionNotFoundException(string message) : base(message)
        {
        }

        public SolutionNotFoundException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public SolutionNotFoundException(string message, System.Collections.Generic.IEnumerable<ValidationOutcome> outcomes)
            : this(message, null, outcomes)
        {
        }

        /// <summary>
        /// Chains to the two-argument base constructor so ThermodynamicException builds no set of
        /// its own; Outcomes is then assigned here.
        /// </summary>
        public SolutionNotFoundException(string message, Exception innerException, System.Collections.Generic.IEnumerable<ValidationOutcome> outcomes)
            : base(message, innerException)
        {
            // The type test names this class, so the outcomes of an inner plain
            // ThermodynamicException are dropped rather than merged.
            if (innerException is SolutionNotFoundException te && te.Outcomes != null)
            {
                this.Outcomes = new System.Collections.Generic.SortedSet<ValidationOutcome>(System.Linq.Enumerable.Concat(outcomes, te.Outcomes));
            }
            else
            {
                this.Outcomes = new System.Collections.Generic.SortedSet<ValidationOutcome>(outcomes);
            }
        }
    }

    [Serializable]
    public class WorkingPointNotComputableException : SolutionNotFoundException
    {
        public WorkingPointNotComputableException() : base()
        {
        }

        public WorkingPointNotComputableException(string message) : base(message)
        {
        }

        public WorkingPointNotComputableException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public WorkingPointNotComputableException(string message, System.Collections.Generic.IEnumerable<ValidationOutcome> outcomes)
            : this(message, null, outcomes)
        {
        }

        public WorkingPointNotComputableException(string message, Exception innerException, System.Collections.Generic.IEnumerable<ValidationOutcome> outcomes)
            : base(message, innerException)
        {
            // Only an inner WorkingPointNotComputableException is merged; an inner
            // SolutionNotFoundException or InvalidSolutionException keeps its outcomes to itself.
            if (innerException is WorkingPointNotComputableException te && te.Outcomes != null)
            {
                this.Outcomes = new System.Collections.Generic.SortedSet<ValidationOutcome>(System.Linq.Enumerable.Concat(outcomes, te.Outcomes));
            }
            else
            {
                this.Outcomes = new System.Collections.Generic.SortedSet<ValidationOutcome>(outcomes);
            }
        }
    }

    [Serializable]
    public class InvalidSolutionException : SolutionNotFoundException
    {
        public InvalidSolutionException() : base()
        {
        }

        public InvalidSolutionException(string message) : base(message)
        {
        }

        public InvalidSolutionException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public InvalidSolutionException(string message, System.Collections.Generic.IEnumerable<ValidationOutcome> outcomes) 
            : this(message, null, outcomes)
        {
        }

        public InvalidSolutionException(string message, Exception innerException, System.Collections.Generic.IEnumerable<ValidationOutcome> outcomes)
            : base(message, innerException)
        {
            // Uses the same merge rule as its sibling, keyed to InvalidSolutionException, so an
            // inner WorkingPointNotComputableException is not merged even though both share a base
            // class.
            if (innerException is InvalidSolutionException te && te.Outcomes != null)
            {
                this.Outcomes = new System.Collections.Generic.SortedSet<ValidationOutcome>(System.Linq.Enumerable.Concat(outcomes, te.Outcomes));
            }
            else
            {
                this.Outcomes = new System.Collections.Generic.SortedSet<ValidationOutcome>(outcomes);
            }
        }
    }

    /// <summary>
    /// Carries neither outcomes nor row data, only a message, which T1000Exception may map to an
    /// HResult.
    /// </summary>
    public class BillOfMaterialsException : HeatExchangerException
    {
        public BillOfMaterialsException()
            : base()
        {
        }

        public BillOfMaterialsException(string message)
            : base(message)
        {
        }

        public BillOfMaterialsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
