/*
 * Abstract contract for a gas that carries moisture, given as X, with properties in T, P and X. It
 * adds conversions between X, relative humidity r and enthalpy: XofTPr and rofTPX go both ways
 * between X and r, TofhPX, TofhsP and XofTPh invert enthalpy, and Tdp gives the temperature at
 * which the moisture saturates. getTmin and getTmax report the temperature range the inverse
 * solves search.
 */
using System.ComponentModel;

namespace ELTERIA.Zenvono
{
    abstract class AGAS
    {
        internal GasCategory Category;

        //  Cp Heat capacity
        internal abstract double CpG(double T, double P, double X);

        internal abstract double muG(double T, double P, double X);
        //
        // thermal conductivity
        //
        internal abstract double lamG(double T, double P, double X);
        //
        //  Prandtl
        //
        internal abstract double PrG(double T, double P, double X);
        internal abstract double rhoG(double T, double P, double X);
        internal abstract double betaG(double T, double P, double X);
        internal abstract double XofTPr(double T, double P, double r);
        //
        // Needed for Moisture expansion zone on FLUE
        //
        internal abstract double XofTPh(double T, double P, double h);
        internal abstract double rofTPX(double T, double P, double X);
        internal abstract double dhsdT(double T, double P);
        //
        // Enthalpy (vapour phase)
        //      
        internal abstract double hG(double T, double P, double X);
        internal abstract double Tdp(double P, double X);
        internal abstract double TofhPX(double h, double P, double X);
        internal abstract double TofhsP(double hs, double P);
        //
        // latent heat, needed for the wet flue gas
        //
        internal abstract double hfg();
        /// <summary>
        /// TYPE_FLUE also uses this pair as the search bracket for its temperature solves.
        /// </summary>
        internal abstract double getTmin();
        internal abstract double getTmax();
    }
}
