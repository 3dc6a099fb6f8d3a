/*
 * Short string codes for straight, side and against-air-flow collector connections.
 */
namespace BradeRio
{
    public class COLLECTOR_CONNECTION_TYPES
	{
		public const string STRAIGHT = "T";
		public const string SIDE = "L1";
		public const string SIDE_AGAINST_AIR_FLOW = "L2";
	}
}
