/*
 * Constants for a refrigerant in the same layout as the CO2 and R134a data classes: pressure
 * search bounds, critical point, and reference state with gas constant and heat capacity.
 */
using ELTERIA;

namespace ELTERIA.Zenvono
{
    class DATA_R22_CP
    {
        internal readonly double[] holder = new double[11];
        internal double Pmin = 11.0D;
        internal double Pmax = 4740.5D;
        internal double Tc = 369.295D;
        internal double Pc = 4990.0;
        internal double P0 = 483.95D;      // kPa
        internal double T0 = 322.274368;   // K
        internal double s0 = 1873.923796D;
        internal double Rm = 96.157075D;
        internal double Cp0 = 726.20976D;
    }
}
