namespace QuareTro
{
    /// <summary>
    /// Keys of the engine's localized messages. An exception carries the key (nameof) as its
    /// message; T1000Exception and the front door map the key to a code and a text.
    /// </summary>
    public static class Languages
    {
        public static class Phrases
        {
            public const string NoHeadersFoundForFlowrate = nameof(NoHeadersFoundForFlowrate);
            public const string InvalidHeaderMaterial = nameof(InvalidHeaderMaterial);
            public const string ConvergenceMethodFailed = nameof(ConvergenceMethodFailed);
            public const string PressureDropTooHigh = nameof(PressureDropTooHigh);
        }

        public static class T1000Resource
        {
            public const string CustomerNotFound = nameof(CustomerNotFound);
            public const string ExpiredCustomer = nameof(ExpiredCustomer);
            public const string OrderLineIDLessThanHeMin = nameof(OrderLineIDLessThanHeMin);
            public const string OrderLineIDLessThanLooseItemsMin = nameof(OrderLineIDLessThanLooseItemsMin);
        }
    }

    /// <summary>
    /// Physical constants the validators use.
    /// </summary>
    public static class Constants
    {
        /// <summary>0 °C in K.</summary>
        public const double KELVIN = 273.15;

        public const double ONE_THOUSAND = 1000.0;
    }
}
