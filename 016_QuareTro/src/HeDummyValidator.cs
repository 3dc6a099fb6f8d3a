/*
 * Supplies one shared validator that ignores the heat exchanger it is given, records a single Info
 * outcome and always returns true. The pricelist validator assigns it to a cloned exchanger so
 * that revalidating the clone before recosting adds no real checks.
 */
using System;
using AlvaNix;
using System.Collections.Generic;

namespace QuareTro
{
    public sealed class HeDummyValidator : BaseHeatExchangerValidator
    {
        #region Attributes

        /// <summary>
        /// Created on the first read of Instance, and the private constructor makes that property
        /// the only source.
        /// </summary>
        private static HeDummyValidator instance;
        #endregion

        #region Public properties

        public static HeDummyValidator Instance
        {
            get
            {
                if (instance == null)
                    instance = new HeDummyValidator();
                return instance;
            }
        }
        #endregion

        #region Constructor

        private HeDummyValidator() { }
        #endregion

        #region Public methods

        /// <summary>
        /// The heat exchanger is never read, and the identifier getter may be null.
        /// </summary>
        public override bool Validate(HeatExchanger he, ICollection<ValidationOutcome> outcomes, Func<string> heIdentifierGetter)
        {
            outcomes.Add(new ValidationOutcome(ValidationOutcomeCode.Info, "ValidationDummyOk",
                heIdentifierGetter?.Invoke()));
            return true;
        }
        #endregion
    }
}
