/*
 * Collector type codes; calculatePrice in PriceCalculator switches on these same strings.
 */
namespace BradeRio
{
    public class COLLECTOR_TYPES
    {
		public const string TYPE1 = "T4";
		public const string TYPE2 = "T2";
		public const string TYPE0 = "T0";
	}
}
