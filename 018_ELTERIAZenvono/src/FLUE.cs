/*
 * Models moist flue gas: a dry mixture of O2, N2 and CO2 plus water vapour, whose amount X is a
 * mass ratio of water to dry gas. Enthalpy integrates polynomial molar heat capacities of each
 * species from 273.15 K and adds X times a fixed latent heat. The water saturation pressure Pws
 * links X to relative humidity r through XofTPr and rofTPX. The inverse functions pass their fixed
 * inputs to error callbacks through tmp1–tmp3 and solve with FZero2.FZEROL2, over 250–373 K or
 * over X from 0 to saturation. Composition comes from the static D_Flue mole amounts.
 */
using System;
using System.ComponentModel;

namespace ELTERIA.Zenvono
{
    /// <summary>
    /// O2, N2 and CO2 amounts define the dry gas in Hflue, Mw_Ma and vG; nH2O is read only by
    /// rFLUE.
    /// </summary>
    sealed class DATA_FLUE
    {
        internal double nO2;
        internal double nN2;
        internal double nCO2;
        internal double nH2O;
    }

    sealed class TYPE_FLUE : AGAS
    {
        internal static readonly TYPE_FLUE Flue = new TYPE_FLUE(GasCategory.WETGAS);
        internal static readonly DATA_FLUE D_Flue = new DATA_FLUE();

        //
        // we suppose to flue can virtually be considered as always saturated with
        // H2O vapour in the range of operations [250K 373K]
        //

        const double P_Tmin = 250.0;
        const double P_Tmax = 373.0;
        /// <summary>
        /// Coefficients for Pws: slots 1–7 serve T below TK and slots 8–13 serve T at or above it;
        /// slot 0 is never read.
        /// </summary>
        static readonly double[] C = {
          Double.NaN, 
          -5674.5359, 6.3925247, -0.0096778430, 
          0.00000062215701, 0.0000000020747825, -0.0000000000009484024, 
          4.1635019, 
          -5800.2206, 1.3914993, -0.048640239, 
          0.000041764768, -0.000000014452093, 6.5459673
          };
        /// <summary>
        /// Coefficients of a1 + a2*T + a3*T^2 + a4*T^3 per species, which DHgas integrates; slot 0
        /// is never read.
        /// </summary>
        static readonly double[] aO2 =  { 
          Double.NaN, 25.48,    0.0152, -0.000007155,      0.000000001312 };
        static readonly double[] aN2 = { 
          Double.NaN, 28.9,    -0.001571, 0.000008081,     -0.000000002873 };
        static readonly double[] aCO2 = { 
          Double.NaN, 22.26,    0.05981,     -0.00003501,  0.000000007469 };
        static readonly double[] aH2O = { 
          Double.NaN, 32.24,    0.001923,     0.00001055, -0.000000003595 };
        const double Rgas = 8.314472;
        const double TK  = 273.15;  // (K) reference temperature
        const double wCO2 = 44.01;  // (kg/kmol)
        const double wH2O = 18.01528; // (kg/kmol)
        const double wN2 = 28.0134; // (kg/kmol)
        const double wO2 = 32.0;    // (kg/kmol)
        /// <summary>
        /// Inputs handed from a solving method to its error callback. Slot meanings differ per
        /// method (Tdp: tmp1 = P, tmp2 = X; TofhsP: tmp1 = hs, tmp2 = P), so each method fills them
        /// just before its solve.
        /// </summary>
        double tmp1;
        double tmp2;
        double tmp3; 

        internal TYPE_FLUE(GasCategory Category)
        {
            this.Category = Category;
        }

        /// <summary>
        /// Converts X to water moles: X/Mw_Ma is moles of water per mole of dry gas, times the dry
        /// mole total. Each species adds n times its enthalpy change from TK to T, and the sum is
        /// divided by the dry-gas mass, so the result is per unit dry mass and zero at T = TK.
        /// </summary>
        double Hflue(double T, double X)
        {

            // molar amount of dry flue
            double nFlue = D_Flue.nO2 + D_Flue.nN2 + D_Flue.nCO2;

            // ratio between water vapour and dry flue
            double mwRatio = Mw_Ma();

            double r = X / mwRatio;
            double nH2O = nFlue * r;


            return (D_Flue.nCO2 * (DHgas(aCO2, T) - DHgas(aCO2, TK) ) + 
                    nH2O * (DHgas(aH2O, T) - DHgas(aH2O, TK)) + 
                    D_Flue.nN2 * (DHgas(aN2, T) - DHgas(aN2, TK)) + 
                    D_Flue.nO2 * (DHgas(aO2, T) - DHgas(aO2, TK))) / 
                    (D_Flue.nO2 * wO2 + D_Flue.nN2 * wN2 + D_Flue.nCO2 * wCO2);
        }

        /// <summary>
        /// Picks one of two exponential correlations by whether T is below TK, then scales by
        /// 0.001.
        /// </summary>
        double Pws(double T)
        {
            if (T < TK)
            {
                return 0.001 * Math.Exp(C[1] / T + C[2] + C[3] * T + C[4] * 
                    Math.Pow(T, 2) + C[5] * Math.Pow(T, 3) + C[6] * Math.Pow(T, 4) + C[7] * 
                    Math.Log(T));
            }
            else
            {
                return 0.001 * Math.Exp(C[8] / T + C[9] + C[10] * T + C[11] * 
                    Math.Pow(T, 2) + C[12] * Math.Pow(T, 3) + C[13] * Math.Log(T));
            }
        }

        /// <summary>
        /// Scales P/Pws(T) by the stored nH2O, not by an X argument.
        /// </summary>
        internal double rFLUE(double T, double P)
        {
            return P / Pws(T) * D_Flue.nH2O;
        }

        /// <summary>
        /// Water molar mass over the mole-weighted mean molar mass of the dry gas. Example: pure N2
        /// (nN2 = 1, others 0) gives 18.01528/28.0134 ≈ 0.6431. If all dry amounts are zero the
        /// result is NaN.
        /// </summary>
        double Mw_Ma()
        {
            double nFlue = D_Flue.nO2 + D_Flue.nN2 + D_Flue.nCO2;

            return wH2O / ((wN2 * D_Flue.nN2 + wO2 * D_Flue.nO2 + wCO2 * D_Flue.nCO2) / nFlue);

        }
        /// <summary>
        /// Integral of the a-polynomial from TRef = 298.15 to T; Hflue only takes differences of
        /// two calls, so the TRef part cancels and its zero sits at TK.
        /// </summary>
        double DHgas(double[] a, double T)
        {
            const double TRef = 298.15;
            return a[1] * T + a[2] / 2.0 * System.Math.Pow(T, 2.0) + a[3] / 3.0
                * System.Math.Pow(T, 3.0) + a[4] / 4.0 * System.Math.Pow(T, 4.0) - (a[1] * TRef + a[2] / 
                2.0 * System.Math.Pow(TRef, 2.0) + a[3] / 3.0 * System.Math.Pow(TRef, 3.0) + a[4] / 4.0 * 
                System.Math.Pow(TRef, 4.0));
        }

        /// <summary>
        /// (mwRatio + X)/wH2O is moles per unit dry mass, the dry part plus X/wH2O of water;
        /// dividing by 1 + X makes it per unit moist mass, and Rgas*T/P turns moles into volume.
        /// </summary>
        double vG(double T, double P, double X)
        {
            double mwRatio = Mw_Ma();
            double rR = mwRatio + X;
            double rwH2O = wH2O * (1.0 + X);
            return rR / rwH2O * (Rgas * T / P);
        }

        internal override double betaG(double T, double P, double X)
        {
            return 1.0 / T ;
        }

        /// <summary>
        /// Forward difference over a step of 0.01 in T, multiplied by 100 to give the slope per
        /// unit T.
        /// </summary>
        internal override double CpG(double T, double P, double X)
        {
            return 100.0 * (hG(T + 0.01, P, X) - hG(T, P, X));
        }

        /// <summary>
        /// Central difference of saturated enthalpy over T ± 1: X is recomputed at r = 1 on each
        /// side, so the slope includes the extra water held at the higher T.
        /// </summary>
        internal override double dhsdT(double T, double P)
        {
            double Tx = T + 1;
            double Ty = T - 1;
            double X1 = XofTPr(Tx, P, 1.0);
            double X2 = XofTPr(Ty, P, 1.0);

            double hx = hG(Tx, P, X1);
            double hy = hG(Ty, P, X2);

            return 1.0 *(hx - hy) / 2.0;
        }

        internal override double getTmax()
        {
            return P_Tmax;
        }

        internal override double getTmin()
        {
            return P_Tmin;
        }

        internal override double hfg()
        {
            return 2501.0E+3;
        }

        /// <summary>
        /// Hflue is scaled by 1000, and the latent term uses the same 2501e3 that hfg returns.
        /// </summary>
        internal override double hG(double T, double P, double X)
        {
            return 1000.0 * Hflue(T, X) + X * 2501.0E+3;
        }

        /// <summary>
        /// Linear in T - TK, with P and X ignored, as in muG. Example: T = 373.15 gives 0.001*(7.51
        /// + 24.262) ≈ 0.03177.
        /// </summary>
        internal override double lamG(double T, double P, double X)
        {

            return 0.001 * (0.0751 * (T - TK) + 24.262);

        }

        internal override double muG(double T, double P, double X)
        {

            return 0.000001 * (0.0487 * (T - TK) + 17.132);
        }

        internal override double PrG(double T, double P, double X)
        {
            return muG(T, P, X) * CpG(T, P, X) / lamG(T, P, X);
        }

        internal override double rhoG(double T, double P, double X)
        {
            return 1.0 / vG(T, P, X);
        }

        /// <summary>
        /// Inverse of XofTPr: X = m*Pw/(P - Pw) gives Pw = X*P/(m + X), and dividing by Pws gives
        /// r.
        /// </summary>
        internal override double rofTPX(double T, double P, double X)
        {
            return X * P / (Mw_Ma() + X) / Pws(T);
        }

        /// <summary>
        /// Finds T in 250–373 where rofTPX reaches 1, the temperature at which the given X
        /// saturates; the result is read back from AX.
        /// </summary>
        internal override double Tdp(double P, double X)
        {

            int itz = 0;

            tmp1 = P;
            tmp2 = X;

            double AX = P_Tmin;
            double BX = P_Tmax;
            const double RTOL = 0.00001;
            const double ATOL = 0.00001;
            double XM = (AX + BX) / 2.0;
            FZero2.FZEROL2(ErrTdp, ref AX, ref BX, XM, ATOL, RTOL, ref itz);

          
            return AX;

        }

        /// <summary>
        /// Finds T in 250–373 with hG(T, P, X) = h; the order of tmp1–tmp3 must match ErrTofhPX.
        /// </summary>
        internal override double TofhPX(double h, double P, double X)
        {
            double T1 = P_Tmin;
            double T2 = P_Tmax;
            double TG = 0.5 * (T1 + T2);
            int ITZ = 0;

            tmp1 = P;
            tmp2 = X;
            tmp3 = h;

            FZero2.FZEROL2(ErrTofhPX, ref T1, ref  T2, TG, 0.00001, 0.00001, ref ITZ);

            return T1;
        }

        /// <summary>
        /// Like TofhPX, but X follows saturation at each trial T, so hs is a saturated enthalpy;
        /// tolerances are 0.001 instead of 0.00001.
        /// </summary>
        internal override double TofhsP(double hs, double P)
        {
            tmp1 = hs;
            tmp2 = P;

            double T1 = P_Tmin;
            double T2 = P_Tmax;
            double TG = 0.5 * (T1 + T2);
            int ITZ = 0;

            FZero2.FZEROL2(ErrTofhsP, ref T1, ref T2, TG, 0.001, 0.001, ref ITZ);

            return T1;
        }

        /// <summary>
        /// Searches X between 0 and the saturated value at T for hG(T, P, X) = h; tmp2 holds h and
        /// tmp3 holds P, matching ErrXofTh.
        /// </summary>
        internal override double XofTPh(double T, double P, double h)
        {
            double X1 = 0.0;
            double X2 = XofTPr(T, P, 1.0);
            double TG = 0.5 * (X1 + X2);
            int ITZ = 0;

            tmp1 = T;
            tmp2 = h;
            tmp3 = P;

            FZero2.FZEROL2(ErrXofTh, ref X1, ref X2, TG, 0.00001, 0.00001, ref ITZ);

            return X1;
        }

        /// <summary>
        /// Water partial pressure r*Pws(T) turned into a mass ratio; a Pwd at or above P makes the
        /// denominator zero or negative.
        /// </summary>
        internal override double XofTPr(double T, double P, double r)
        {
            double Pwd = r * Pws(T);
            return Mw_Ma() * Pwd / (P - Pwd);
        }

        void ErrTdp(ref double err, double T)
        {
            err = 1.0D - rofTPX(T, tmp1, tmp2);

        }

        void ErrTofhPX(ref double err, double T)
        {
            err = hG(T, tmp1, tmp2) - tmp3;
        }

        void ErrTofhsP(ref double err, double T)
        {
            err = hG(T, tmp2, XofTPr(T, tmp2, 1.0)) - tmp1;
        }

        void ErrXofTh(ref double err, double X)
        {
            err = hG(tmp1, tmp3, X) - tmp2;
        }
    }
}
