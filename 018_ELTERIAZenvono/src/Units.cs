/*
 * Three linear conversions: add 273.15, multiply by 100, divide by 3600. For example 25 gives
 * 298.15, 2 gives 200, and 7200 gives 2.
 */
namespace ELTERIA.Zenvono
{
    internal static class Units
    {
        internal static double T_C2K(double t)
        {
            return t + 273.15;
        }

        internal static double P_bar2kPa(double p)
        {
            return p * 100;
        }

        internal static double m_h2s(double m)
        {
            return m / 3600.0;
        }
    }
}
