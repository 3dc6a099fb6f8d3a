/*
 * Plain data holder: a double, an integer code and a three-entry array whose first entry is NaN.
 */
namespace ELTERIA.Zenvono
{
	#region DATA
	internal class DATA_WATER
	{
		internal double VolX;
		internal int GlycolCode;
		internal readonly double[] GlycolSG = { double.NaN, 1.1, 1.035 };
	}
	#endregion
}
