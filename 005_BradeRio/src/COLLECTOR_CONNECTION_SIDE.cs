/*
 * Two string constants naming the left and right collector connection sides.
 */
namespace BradeRio
{
    public class COLLECTOR_CONNECTION_SIDE
	{
		public const string LEFT = "Left";
		public const string RIGHT = "Right";
	}
}
