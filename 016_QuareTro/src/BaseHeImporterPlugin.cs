using System;
using System.Collections.Generic;
using System.IO;
using ELTERIA.Interop;

namespace QuareTro
{
    /// <summary>
    /// Base of a customer's heat-exchanger importer, loaded from the plugin folders
    /// (BaseDataManager.LoadHeImporterPlugins): it parses the customer's own input format into
    /// HeatExchangerInputs with the customer's defaults applied.
    /// </summary>
    [Serializable]
    public abstract class BaseHeImporterPlugin
    {
        /// <summary>
        /// The customers this importer serves; one instance is registered per id.
        /// </summary>
        public abstract string[] CustomerIds { get; }

        protected string CustomerId { get; private set; }

        protected SystemData SystemData { get; private set; }

        internal void SetInstanceCustomerId(string customerId) => CustomerId = customerId;

        internal void SetSystemData(SystemData systemData) => SystemData = systemData;

        public abstract HeatExchangerInputs[] ImportAndApplyDefaults(string heParams);

        public abstract IEnumerable<HeatExchangerInputs> ImportAndApplyDefaults(Stream input);
    }
}
