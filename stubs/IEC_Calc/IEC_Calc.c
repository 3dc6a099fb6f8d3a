/* Stand-in for the outside indirect evaporative cooling engine IEC_Calc.dll (CalcIEC), which cannot be had.
   Simplest honest model: water sprayed into the exhaust side of the plate pack cools it towards its wet-bulb
   temperature (saturation efficiency 0.85); the fresh air is then cooled with the plate's wet efficiency,
   taken as the dry balanced efficiency raised by the sprayed share. Set point given as a temperature
   (Find_Tsetpoint 0) or as a water flow (1). Returns 0; 1/2 when the water is above/below reach, 5/6 when the set point temperature is.
   Built by RecuBox.csproj with cc. */
#include <math.h>

static double pws(double t) { return 610.94 * exp(17.625 * t / (t + 243.04)); }
static double xum(double t, double ur, double p) { double pw = pws(t) * ur / 100.0; return 0.622 * pw / (p - pw); }
static double urx(double t, double x, double p) { double u = x * p / (0.622 + x) / pws(t) * 100.0; return u > 100 ? 100 : u; }
static double tbu(double t, double ur, double p)
{   /* wet bulb by bisection on the adiabatic saturation balance */
    double x = xum(t, ur, p), lo = -30, hi = t;
    for (int i = 0; i < 60; i++) { double m = (lo + hi) / 2; double r = 1006 * (t - m) - 2501000 * (xum(m, 100, p) - x); if (r > 0) lo = m; else hi = m; }
    return (lo + hi) / 2;
}

int CalcIEC(double Pat, double TPR, double UmidRelPRin, double TEX, double UmidRelEXin, double AC_h2o_spruzzata, double AC_T_setpoint,
            int Find_Tsetpoint, double ProfModelloScelto, double lungAle, double Passo_eff_mm, double AltModelloScelto, double QuotaD,
            int NrApp_AHU, double VVPR, double VVEX, double Calc_DryEta_bal_designT, double Eta_dry_Qae_bal, int AC_Configuration,
            int Orientamento, double *TPR_out, double *TEX_out, double *UREX_out, double *URPR_out, double *AC_eta_wet,
            double *PotRaffreddamento, double *ExcessWater, double *AC_AcquaSpruzzata, double *RtWet)
{
    double p = (Pat > 0 ? Pat : 1.0) * 101325.0;                   /* caller passes atmospheres */
    double eta = (Eta_dry_Qae_bal > 0 ? Eta_dry_Qae_bal : Calc_DryEta_bal_designT) / 100.0;
    double rho = p / (287.05 * (TEX + 273.15));
    double mex = rho * VVEX / 3600.0, mpr = rho * VVPR / 3600.0;
    double twb = tbu(TEX, UmidRelEXin, p);
    double tsat = TEX - 0.85 * (TEX - twb);                         /* exhaust after spraying */
    double xin = xum(TEX, UmidRelEXin, p), xsat = xum(tsat, 100, p);
    double wmax = (xsat - xin) * mex * 3600.0;                      /* kg/h evaporated at full spraying */
    double tmin = TPR - eta * (TPR - tsat), tdry = TPR - eta * (TPR - TEX);
    double frac;
    if (eta <= 0 || mex <= 0 || mpr <= 0) return 3;
    if (Find_Tsetpoint == 0) {                                      /* reach the set point temperature */
        if (AC_h2o_spruzzata < tmin) { *TPR_out = tmin; return 5; }
        if (AC_h2o_spruzzata > tdry) { *TPR_out = tdry; return 6; }
        frac = (tdry - AC_h2o_spruzzata) / (tdry - tmin);
    } else {                                                        /* given sprayed water, kg/h */
        if (AC_T_setpoint <= 0) { *AC_AcquaSpruzzata = 0; return 2; }
        frac = AC_T_setpoint * 0.85 / wmax;
        if (frac > 1) { *AC_AcquaSpruzzata = wmax / 0.85; return 1; }
    }
    double tex_w = TEX - frac * (TEX - tsat);
    *TPR_out = TPR - eta * (TPR - tex_w);
    double q = mpr * 1006.0 * (TPR - *TPR_out);
    *TEX_out = tex_w + q / (mex * 1006.0);
    double xex = xin + frac * (xsat - xin);
    *UREX_out = urx(*TEX_out, xex, p);
    *URPR_out = urx(*TPR_out, xum(TPR, UmidRelPRin, p), p);
    *AC_eta_wet = (TPR - *TPR_out) / (TPR - twb) * 100.0;
    *RtWet = (TPR - *TPR_out) / (TPR - TEX) * 100.0;
    *PotRaffreddamento = q / 1000.0;
    *AC_AcquaSpruzzata = frac * wmax / 0.85;
    *ExcessWater = *AC_AcquaSpruzzata - frac * wmax;
    return 0;
}
