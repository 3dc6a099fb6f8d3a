/*
 * String codes for air removal connections; getAccessoryValues prices "1" to "3", and any other
 * code gets zero.
 */
namespace BradeRio
{
    public class AIR_REMOVAL_CONNECTION_TYPES
	{
		public const string X = "X";
		public const string ONE = "1";
		public const string TWO = "2";
		public const string THREE = "3";
	}
}
