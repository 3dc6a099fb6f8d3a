/*
 * Groups one fluid's constants as mutable instance fields: pressure limits in kPa, critical
 * values, the reference values P0, T0, s0, Rm and Cp0, and an 11-slot scratch array.
 */
namespace ELTERIA.Zenvono
{
    class DATA_R407C_CP
    {
        internal double Pmin = 38.316109;	//kPa
        internal double Pmax = 4400.115;  //kPa
        internal double Tc = 359.345;	//K
        internal double Pc = 4631.7;		//kPa
        internal readonly double[] holder = new double[11];
        internal double P0 = 474.495998;
        internal double T0 = 323.99449;
        internal double s0 = 1930.091298;
        internal double Rm = 96.451564;
        internal double Cp0 = 923.554324;
    }
}
