namespace AlvaNix
{
    /// <summary>
    /// The constructor accepts any pair, including Min &gt; Max. The default value has both set to
    /// 0.
    /// </summary>
    public readonly struct AHRI410Range
    {
        public double Min { get; }
        public double Max { get; }

        public AHRI410Range(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }
}
