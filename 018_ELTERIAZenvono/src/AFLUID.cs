/*
 * Abstract contract for a two-phase working fluid, with every property a function of temperature
 * T, pressure P and composition X, and paired liquid (L) and vapour (G) variants. Beyond the
 * single-phase properties it covers saturation relations (Tb/Td give a temperature from P, Pb/Pd a
 * pressure from T), phase compositions XL/XG, surface tension sigma, and the top pressure Pcr of
 * the two-phase zone. Implementations tag themselves through Category.
 */
using System.ComponentModel;

namespace ELTERIA.Zenvono
{
    abstract class AFLUID
    {
        /// <summary>
        /// Set from the constructor argument in each shown subclass; the CO2 and R134a singletons
        /// both pass FluidCategory.TPPS.
        /// </summary>
        internal FluidCategory Category;
        internal abstract double CpL(double T, double P, double X);
        internal abstract double CpG(double T, double P, double X);
        internal abstract double muL(double T, double P, double X);
        internal abstract double muG(double T, double P, double X);
        //
        // thermal conductivity
        //
        internal abstract double lamL(double T, double P, double X);
        internal abstract double lamG(double T, double P, double X);
        //
        // pritdl
        //
        internal abstract double PrL(double T, double P, double X);
        internal abstract double PrG(double T, double P, double X);
        internal abstract double rhoL(double T, double P, double X);
        internal abstract double rhoG(double T, double P, double X);
        internal abstract double betaL(double T, double P, double X);
        internal abstract double betaG(double T, double P, double X);
        internal abstract double hL(double T, double P, double X);
        internal abstract double hG(double T, double P, double X);

        /// <summary>
        /// In the shown implementations q weights the mix as hL*(1 - q) + hG*q.
        /// </summary>
        internal abstract double hLG(double T, double P, double X, double q);
        internal abstract double XL(double T, double P);
        internal abstract double XG(double T, double P);
        internal abstract double sL(double T, double P, double X);
        internal abstract double sG(double T, double P, double X);

        internal abstract double vL(double T, double P, double X);
        internal abstract double vG(double T, double P, double X);
        /// <summary>
        /// The shown implementations solve Pb and Pd numerically against these and return -1 when
        /// the solve fails.
        /// </summary>
        internal abstract double Tb(double P, double X);
        internal abstract double Td(double P, double X);
        internal abstract double Pb(double T, double X);
        internal abstract double Pd(double T, double X);
        internal abstract double sigma(double T, double X);

        //
        // max pressure of the 2phase zone
        //
        internal abstract double Pcr(double X);
    }
}
