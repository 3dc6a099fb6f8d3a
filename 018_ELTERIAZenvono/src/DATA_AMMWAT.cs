/*
 * Holds fixed numbers as fields of one instance, with no methods: bounds, reference values and
 * coefficient tables. Most tables leave index 0 as a NaN or int.MaxValue placeholder, so element k
 * is term k. Parallel tables share a length and must be edited together.
 */
namespace ELTERIA.Zenvono
{
    internal class DATA_AMMWAT
    {

        /// <summary>
        /// Eleven zeros until a caller writes into it. readonly fixes only the array reference; its
        /// elements can still be changed.
        /// </summary>
        internal readonly double[] holder = new double[11];
        /// <summary>
        /// The min/max fields form lower and upper bounds. They are not readonly, so any code in
        /// the assembly may reassign them.
        /// </summary>
        internal double CXmin = 1.0E-05;
        internal double CXmax = 0.99999;
        internal double DCX = 1.0E-05;
        internal double PXmin = 100.0;
        internal double PXmax = 5000.0;
        internal double TXmin = 233.14999999999998;
        internal double TXmax = 523.15;
        /// <summary>
        /// mib, nib and aib are parallel, each 15 long, holding 14 terms at indices 1 to 14. For
        /// example, term 10 pairs mib 4 and nib 0 with aib 7.85041.
        /// </summary>
        internal readonly int[] mib = new int[] { 2147483647, 0, 0, 0, 0, 0, 1, 1, 1, 2, 4, 5, 5, 6, 13 };
        internal readonly int[] nib = new int[] { 2147483647, 0, 1, 2, 3, 4, 0, 1, 2, 3, 0, 0, 1, 0, 1 };
        internal readonly double[] aib = new double[] { double.NaN, 3.22302, -0.384206, 0.0460965, -0.00378945, 0.00013561, 0.487775, -0.120108, 0.0106154, -0.000533589, 7.85041, -11.5941, -0.052315, 4.89596, 0.0421059 };
        internal double Pob = 20.0;
        /// <summary>
        /// mid, nid and aid are a second parallel set, with 18 entries and 17 terms. The index
        /// columns are doubles here, unlike the int columns mib and nib.
        /// </summary>
        internal readonly double[] mid = new double[] { double.NaN, 0.0, 0.0, 0.0, 0.0, 1.0, 1.0, 1.0, 2.0, 2.0, 3.0, 3.0, 4.0, 4.0, 5.0, 5.0, 6.0, 7.0 };
        internal readonly double[] nid = new double[] { double.NaN, 0.0, 1.0, 2.0, 3.0, 0.0, 1.0, 2.0, 0.0, 1.0, 0.0, 1.0, 0.0, 2.0, 0.0, 2.0, 0.0, 2.0 };
        internal readonly double[] aid = new double[] { double.NaN, 3.24004, -0.39592, 0.0435624, -0.00218943, -1.43526, 1.05256, -0.0719281, 12.2362, -2.24368, -20.178, 1.108344, 14.5399, 0.644312, -2.21246, -0.756266, -1.35529, 0.183541 };
        internal double Pod = 20.0;
        internal double Rgas = 8.314;
        internal double Ma = 17.032;
        /// <summary>
        /// Aa/Ba/Ca/Da and Aw/Bw/Cw/Dw are matching sets with 4, 3, 4 and 3 usable entries. Cw[4]
        /// is 0.0 where Ca[4] is not, but the slot keeps both sets the same length.
        /// </summary>
        internal readonly double[] Aa = new double[] { double.NaN, 0.03971423, -1.790557E-05, -0.01308905, 0.003752836 };
        internal readonly double[] Ba = new double[] { double.NaN, 16.34519, -6.508119, 1.448937 };
        internal readonly double[] Ca = new double[] { double.NaN, -0.01049377, -8.288224, -664.7257, -3045.352 };
        internal readonly double[] Da = new double[] { double.NaN, 3.673647, 0.09989629, 0.03617622 };
        internal double hra0L = 4.878573;
        internal double hra0G = 26.468873;
        internal double sra0L = 1.644773;
        internal double sra0G = 8.339026;
        internal double Tra0 = 3.2252;
        internal double Pra0 = 2.0;
        internal double Mw = 18.016;
        internal readonly double[] Aw = new double[] { double.NaN, 0.02748796, -1.01667E-05, -0.004452025, 0.0008389246 };
        internal readonly double[] Bw = new double[] { double.NaN, 12.14557, -1.898065, 0.2911966 };
        internal readonly double[] Cw = new double[] { double.NaN, 0.02136131, -31.69291, -46346.11, 0.0 };
        internal readonly double[] Dw = new double[] { double.NaN, 4.01917, -0.0517555, 0.01951939 };
        internal double hrw0L = 21.821141;
        internal double hrw0G = 60.955058;
        internal double srw0L = 5.733498;
        internal double srw0G = 13.45343;
        internal double Trw0 = 5.0705;
        internal double Prw0 = 3.0;
        /// <summary>
        /// E has 16 usable coefficients, at indices 1 to 16.
        /// </summary>
        internal readonly double[] E = new double[] { double.NaN, -46.26129, 0.02060225, 7.292369, -0.01032613, 80.74824, -84.61214, 24.52882, 0.009598767, -1.475383, -0.005038107, -96.40398, 122.6973, -7.582637, 0.0006012445, 54.87018, -76.67596 };
        internal double TB = 100.0;
        internal double PB = 10.0;
    }
}
