namespace AlvaNix
{
    /// <summary>
    /// PED thresholds on <see cref="PedCategory"/>: categories above NoDirectives fall under the directive.
    /// </summary>
    public static class PEDRule
    {
        /// <summary>
        /// Article 4.3 (sound engineering practice): the highest category with no directive duties.
        /// </summary>
        public const PedCategory NoDirectives = PedCategory.Art4_3;
    }
}
