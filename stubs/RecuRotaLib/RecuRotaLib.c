/* Stand-in for the outside rotary heat-wheel engine RecuRotaLib.dll, which cannot be had.
   Only the entries RecuBox calls: Torna_OACF_EATR, GeoRotaNew, SeleRota. Simplest honest model:
   a wheel of diameter D and depth 200 mm, channels of hydraulic diameter set by the spacing code,
   laminar channel flow (Hagen-Poiseuille, Nu = 3.66), counter-flow effectiveness for the two
   half-faces, carry-over from the rotating void volume and seal leakage driven by the pressure
   difference; weight and list cost from matrix volume and casing. Built by RecuBox.csproj with cc. */
#include <math.h>
#include <string.h>

#define PROF 0.2          /* matrix depth, m */
#define PORO 0.9          /* open fraction of the matrix */
#define MU 1.81e-5
#define KARIA 0.026
#define CP 1006.0
#define NCOL_R 68
#define DIA_MAX 2500.0

static double dh_passo(int k) { return (1.2 + 0.2 * (k > 0 ? k : 1)) / 1000.0; }
static double rho(double t, double patm) { return (patm > 0 ? patm : 1013.25) * 100.0 / (287.05 * (t + 273.15)); }
static double pws(double t) { return 610.94 * exp(17.625 * t / (t + 243.04)); }
static double xum(double t, double ur, double p) { double pw = pws(t) * ur / 100.0; return 0.622 * pw / (p * 100.0 - pw); }
static double urx(double t, double x, double p) { double u = x * p * 100.0 / (0.622 + x) / pws(t) * 100.0; return u > 100 ? 100 : u; }

static void oacf_eatr(double dia, double qr, double dp, int rpm, int purge, double *oacf, double *eatr)
{
    double d = dia / 1000.0;
    double leak = 3600.0 * 0.6 * ((M_PI * d + 2 * d) * 0.0005) * sqrt(2.0 * fabs(dp) / 1.2);
    double carry = M_PI / 4 * d * d * PROF * PORO * rpm / 60.0 * 3600.0;
    double spurgo = purge ? carry : 0.0, resto = purge ? 0.1 * carry : carry;
    if (dp >= 0) { *oacf = (qr + leak + spurgo) / qr; *eatr = resto / qr * 100.0; }
    else { *oacf = (qr - leak + spurgo) / qr; *eatr = (resto + leak) / qr * 100.0; }
}

int Torna_OACF_EATR(double Dia, double Qr, double DP, int velocita, int Purge, double *OACF, double *EATR)
{
    if (Dia <= 0 || Qr <= 0) return 1;
    oacf_eatr(Dia, Qr, DP, velocita, Purge, OACF, EATR);
    return 0;
}

static double peso_rotore(double dia, int mat) { double d = dia / 1000.0; return M_PI / 4 * d * d * PROF * (mat == 5 ? 90.0 : 70.0); }

int GeoRotaNew(int CodClie, int Opz_RuotaSect, double Dia, int mMat, int kPasso, int kTelaio, int kMatTel, int OpzTP, int kDrive, int opzMC,
               int Installazione, double HData, double LData, int PowerBelt, double *Peso, double *AltExt, double *LargExt, double *ProfExt,
               double *Listino, double *P_Drive, double *A_Drive, int *V_Drive, int *F_Drive)
{
    if (Dia <= 0) return 1;
    double h = Dia + 100 > HData ? Dia + 100 : HData, l = Dia + 100 > LData ? Dia + 100 : LData;
    double casing = 2 * (h + l) / 1000.0 * 4.0;                 /* kg, 4 kg/m of frame */
    double pr = peso_rotore(Dia, mMat);
    double d = Dia / 1000.0;
    *Peso = pr + (kTelaio ? casing : 0);
    *AltExt = kTelaio ? h : 0; *LargExt = kTelaio ? l : 0; *ProfExt = PROF * 1000 + 80;
    *P_Drive = 0.04 + 0.06 * d * d;                              /* kW: bearing and seal friction grow with the face */
    *A_Drive = *P_Drive * 1000.0 / (400.0 * 1.732 * 0.8);
    *V_Drive = 400; *F_Drive = 50;
    *Listino = pr * (mMat == 5 ? 14.0 : 9.0) + (kTelaio ? casing * 6.0 : 0) + *P_Drive * 900.0;
    return 0;
}

typedef struct { double eps, tr, te, urr, ure, vr, ve, dpr, dpe, q, dxe; } stato;

static stato ruota(double dia, int kPasso, double rpm, double qr, double tr, double urr, double qe, double te, double ure, double patm)
{
    stato s; memset(&s, 0, sizeof s);
    double d = dia / 1000.0, area = M_PI / 4 * d * d * 0.95 / 2, dh = dh_passo(kPasso);
    double rr = rho(tr, patm), re = rho(te, patm), p = patm > 0 ? patm : 1013.25;
    s.vr = qr / 3600 / area; s.ve = qe / 3600 / area;
    s.dpr = 32 * MU * PROF * (s.vr / PORO) / (dh * dh) + 0.5 * rr * s.vr * s.vr;
    s.dpe = 32 * MU * PROF * (s.ve / PORO) / (dh * dh) + 0.5 * re * s.ve * s.ve;
    double h = 3.66 * KARIA / dh, A = area * PROF * (4 * PORO / dh);
    double cr = rr * qr / 3600 * CP, ce = re * qe / 3600 * CP, cmin = cr < ce ? cr : ce, cmax = cr < ce ? ce : cr;
    if (cmin <= 0) return s;
    double ntu = 1.0 / (1.0 / (h * A) + 1.0 / (h * A)) / cmin, c = cmin / cmax;
    double eps = fabs(1 - c) < 1e-9 ? ntu / (1 + ntu) : (1 - exp(-ntu * (1 - c))) / (1 - c * exp(-ntu * (1 - c)));
    eps *= 1 - 1.0 / (9 * pow(rpm > 1 ? rpm : 1, 1.93));        /* finite rotation speed */
    s.eps = eps; s.q = eps * cmin * (te - tr);
    s.tr = tr + s.q / cr; s.te = te - s.q / ce;
    double xr = xum(tr, urr, p), xe = xum(te, ure, p), xs = xum(s.te, 100, p);
    s.urr = urx(s.tr, xr, p);
    if (xe > xs) { s.dxe = (xe - xs) * re * qe; s.ure = 100; } else s.ure = urx(s.te, xe, p);
    return s;
}

/* Selects wheels: the given diameter, or 500..2500 mm in 100 mm steps within the size limits, that meet the
   minimum efficiency and maximum pressure drop. One row of Sel_R (101 x 68) per wheel; returns the count. */
int SeleRota(int Perm_passoR, double DPFix, int codClie, char *strKling, int PosFlussi, int OpzTP, int opzMC, int CodAhri, int Opz_RuotaSect,
             int PowerBelt, int MododiCalcolo, int SecondCalc, int TipoRendimento, int kDrive, int kTel, int Tel_TS, int kPasso, int Mate,
             int Purge, int kMatTel, int Installazione, double DiaRotor, double NrGiri, double Qr, double Tr, double URr, double Qe, double Te,
             double URe, double patm, double Etamin, double DPmax, double Qr2, double Tr2, double URr2, double Qe2, double Te2, double URe2,
             double H_min, double L_min, double H_max, double L_max, double H_Select, double L_Select, double RQ_Peso, double *Sel_R, double *Sel_S)
{
    int n = 0;
    double rpm = NrGiri > 0 ? NrGiri : 12;
    double p = patm > 0 ? patm * 133.322 / 100 : 1013.25;       /* caller passes mmHg */
    if (Qr <= 0 || Qe <= 0) return 0;
    for (double dia = DiaRotor > 0 ? DiaRotor : 500; dia <= (DiaRotor > 0 ? DiaRotor : DIA_MAX) && n < 100; dia += 100) {
        double lato = dia + 100;
        if ((H_max > 0 && lato > H_max) || (L_max > 0 && lato > L_max) || lato < H_min || lato < L_min) continue;
        stato s = ruota(dia, kPasso, rpm, Qr, Tr, URr, Qe, Te, URe, p);
        double eta = Te != Tr ? (s.tr - Tr) / (Te - Tr) * 100 : 0;
        if (eta < Etamin || (DPmax > 0 && (s.dpr > DPmax || s.dpe > DPmax))) continue;
        double *r = Sel_R + n * NCOL_R, o, e;
        memset(r, 0, NCOL_R * sizeof(double));
        r[0] = r[1] = s.q / 1000; r[2] = eta; r[3] = 0;
        r[4] = s.tr; r[5] = s.urr; r[6] = s.te; r[7] = s.ure; r[8] = s.vr; r[9] = s.ve; r[10] = s.dpr; r[11] = s.dpe;
        r[13] = s.dxe; r[14] = eta >= 73 ? 1 : 0;
        oacf_eatr(dia, Qr, 250, (int)rpm, 0, &r[15], &r[17]); oacf_eatr(dia, Qr, 250, (int)rpm, 1, &r[16], &r[18]);
        oacf_eatr(dia, Qr, 500, (int)rpm, 0, &r[19], &e); oacf_eatr(dia, Qr, 750, (int)rpm, 0, &r[20], &e);
        r[21] = s.te < 0 && s.dxe > 0 ? 1 : 0;
        r[23] = s.dpr * 1.2 / rho(Tr, p); r[24] = s.dpe * 1.2 / rho(Te, p);
        r[25] = dia; r[26] = kPasso; r[27] = 1;
        if (SecondCalc == 1 && Qr2 > 0 && Qe2 > 0) {
            stato t = ruota(dia, kPasso, rpm, Qr2, Tr2, URr2, Qe2, Te2, URe2, p);
            r[28] = r[29] = t.q / 1000; r[30] = Te2 != Tr2 ? (t.tr - Tr2) / (Te2 - Tr2) * 100 : 0;
            r[32] = t.tr; r[33] = t.urr; r[34] = t.te; r[35] = t.ure; r[36] = t.vr; r[37] = t.ve; r[38] = t.dpr; r[39] = t.dpe;
            r[41] = t.dxe; r[42] = t.te < 0 && t.dxe > 0 ? 1 : 0; r[43] = t.dpr * 1.2 / rho(Tr2, p); r[44] = t.dpe * 1.2 / rho(Te2, p);
            r[45] = r[30] >= 73 ? 1 : 0;
        }
        double pw, al, la, pr, pd, ad; int vd, fd;
        GeoRotaNew(codClie, Opz_RuotaSect, dia, Mate, kPasso, kTel, kMatTel, OpzTP, kDrive, opzMC, Installazione, H_Select, L_Select, PowerBelt,
                   &pw, &al, &la, &pr, &o, &pd, &ad, &vd, &fd);
        r[46] = pw; r[47] = al; r[48] = la; r[49] = pr; r[50] = o; r[65] = 1;
        oacf_eatr(dia, Qr, DPFix, (int)rpm, Purge, &r[67], &r[66]);
        n++;
    }
    return n;
}
