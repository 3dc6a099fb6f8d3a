// Stand-in for the outside plate heat-exchanger engine PLT_Calc.dll (COM class PLT_CALCLib.Piastre),
// which cannot be had. Only the members RecuBox calls. Simplest honest model: a cross-flow plate pack
// (square plates of side a, stack length L, plate pitch p), fully developed laminar flow between
// parallel plates (f·Re = 96, Nu = 7.54), cross-flow effectiveness with both streams unmixed, and
// list prices from plate area and frame length. Model and pitch tables are this stand-in's own.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace PLT_CALCLib
{
    public class Piastre
    {
        // model code -> plate side (mm); pitch code -> plate pitch (mm)
        static readonly Dictionary<int, double> Lati = new Dictionary<int, double> {
            {3,300},{4,400},{5,500},{6,600},{7,705},{8,805},{9,905},{10,1005},{11,1205},{12,1410},{13,1610},{14,1810},{15,2010},{16,2410}};
        static readonly double[] Passi = { 0, 2.2, 3.0, 4.0, 1.6, 1.9, 5.0, 6.0, 2.5, 3.5, 4.5, 7.0, 2.8 };
        const double Spessore = 0.15, Telaio = 30, Cp = 1006, Mu = 1.81e-5, Karia = 0.026;

        class Ris { public short Serie, Modello, Passo, NRecu; public double Lato, L; }
        readonly List<Ris> ris = new List<Ris>();

        public double AltitudineSulMare { get; set; }
        public short ApparecchiModulari { get; set; }
        public short CodiceCliente { get; set; }
        public short CodiceDelPassoScelto { get; set; }
        public short CodiceTipoByPass { get; set; }
        public double DP_diff_int { get; set; }
        public double DataLunghezzaByPass { get; set; }
        public short DeltaLungh { get; set; }
        public short FiancoForzato { get; set; }
        public short GruppoCommerciale { get; set; }
        public short IsWesp { get; set; }
        public short LatoByPass { get; set; }
        public double LimiteAltezzaRecuperatore { get; set; }
        public double LimiteLunghezzaEsterna { get; set; }
        public double LunghezzaScelta { get; set; }
        public short Materiale { get; set; }
        public double MaxPerditaCaricoAmmessa { get; set; }
        public short ModelloScelto { get; set; }
        public short ModoCalcolo { get; set; }
        public double MoltiplicatorePrezzi { get; set; }
        public short NumeroApparecchiInSerie { get; set; }
        public short NumeroDiSerrande { get; set; }
        public short Opz_AF { get; set; }
        public short OpzioneAZ { get; set; }
        public short OpzioneCD { get; set; }
        public short OpzioneCP { get; set; }
        public short OpzioneCS { get; set; }
        public short OpzioneFiancoCliente { get; set; }
        public short OpzioneNS { get; set; }
        public short OpzioneOspedale { get; set; }
        public short OpzionePV { get; set; }
        public short OpzioneRF { get; set; }
        public short OpzioneSC { get; set; }
        public short OpzioneTV { get; set; }
        public short OpzioneXS { get; set; }
        public short OrigineCliente { get; set; }
        public short PermessoCalcNoSerie { get; set; }
        public short PermessoPassiEstesi { get; set; }
        public double PortataAriaEspulsa { get; set; }
        public double PortataAriaRinnovo { get; set; }
        public short Precision { get; set; }
        public double PressioneAtmosferica { get; set; }
        public double RendimentoMinimo { get; set; }
        public double SafetyFactor { get; set; }
        public short ScMo { get; set; }
        public double Sconto_A03_06 { get; set; }
        public double Sconto_B03_06 { get; set; }
        public double Sconto_E0706_1211 { get; set; }
        public double Sconto_E1413_1614 { get; set; }
        public double Sconto_E1816_2422 { get; set; }
        public double Sconto_F07_12 { get; set; }
        public double Sconto_F14_16 { get; set; }
        public double Sconto_F18_24 { get; set; }
        public double Sconto_XSlot1 { get; set; }
        public double Sconto_XSlot2 { get; set; }
        public double Sconto_XSlot3 { get; set; }
        public double Sconto_Z07_12 { get; set; }
        public double Sconto_Z14_17 { get; set; }
        public double Sconto_Z18_24 { get; set; }
        public short SelezioneVerifica { get; set; }
        public short SerieScelta { get; set; }
        public short SerrandaVerniciata { get; set; }
        public double Taglio { get; set; }
        public double TempInAriaEspulsa { get; set; }
        public double TempInAriaRinnovo { get; set; }
        public short TemperatureRange { get; set; }
        public short TipoAltezzaLimite { get; set; }
        public short TipoLunghezzaScelta { get; set; }
        public short TipoRendimentoMin { get; set; }
        public double UmidRelEspulsaIn { get; set; }
        public double UmidRelRinnovoIN { get; set; }
        public int clabpl { get; set; }
        public double f_cambio { get; set; }
        public double f_trsp { get; set; }
        public double MixTemperature { get; private set; }

        // ---------------- physics ----------------
        static double Pitch(int k) => k > 0 && k < Passi.Length ? Passi[k] : 3.0;
        double Patm => PressioneAtmosferica > 0 ? PressioneAtmosferica : 1013.25;   // mbar
        double Rho(double t) => Patm * 100 / (287.05 * (t + 273.15));
        static double Pws(double t) => 610.94 * Math.Exp(17.625 * t / (t + 243.04));
        double X(double t, double ur) { double pw = Pws(t) * ur / 100; return 0.622 * pw / (Patm * 100 - pw); }
        double UR(double t, double x) => Math.Min(100, x * Patm * 100 / (0.622 + x) / Pws(t) * 100);

        struct Stato { public double Eps, Tr, Te, DPr, DPe, Vr, Ve, Q, Dxr, Dxe, URr, URe, TwMin, TwMax, Hr, He, Cr, Ce; }

        // One unit (or NRecu units in series) with plate side a, stack length L, pitch p.
        Stato Calcola(double lato, double L, double p, int n, double qr, double qe, double tr, double urr, double te, double ure)
        {
            var s = new Stato();
            double a = lato / 1000, l = L / 1000, g = (p - Spessore) / 1000, dh = 2 * g;
            if (a <= 0 || l <= 0 || g <= 0) return s;
            double af = a * l * g / (2 * p / 1000);                       // free flow area per stream
            double rr = Rho(tr), re = Rho(te);
            double ur = qr / 3600 / af, ue = qe / 3600 / af;
            s.DPr = n * (48 * Mu * a * ur / (dh * dh) + 1.5 * rr * ur * ur / 2);
            s.DPe = n * (48 * Mu * a * ue / (dh * dh) + 1.5 * re * ue * ue / 2);
            s.Vr = qr / 3600 / (a * l); s.Ve = qe / 3600 / (a * l);
            double h = 7.54 * Karia / dh, area = n * a * a * l / (p / 1000);
            double ua = area / (1 / h + 1 / h);
            s.Cr = rr * qr / 3600 * Cp; s.Ce = re * qe / 3600 * Cp;
            double cmin = Math.Min(s.Cr, s.Ce), cmax = Math.Max(s.Cr, s.Ce);
            if (cmin <= 0) return s;
            double ntu = ua / cmin, cr = cmin / cmax;
            s.Eps = 1 - Math.Exp(Math.Pow(ntu, 0.22) / cr * (Math.Exp(-cr * Math.Pow(ntu, 0.78)) - 1));
            s.Q = s.Eps * cmin * (te - tr);
            s.Tr = tr + s.Q / s.Cr; s.Te = te - s.Q / s.Ce;
            double xr = X(tr, urr), xe = X(te, ure);
            s.URr = UR(s.Tr, xr);
            double xs = X(s.Te, 100);
            if (xe > xs) { s.Dxe = (xe - xs) * re * qe; s.URe = 100; } else s.URe = UR(s.Te, xe);
            double xsr = X(s.Tr, 100);
            if (xr > xsr) { s.Dxr = (xr - xsr) * rr * qr; s.URr = 100; }
            s.Hr = h; s.He = h;
            s.TwMin = (tr + s.Te) / 2; s.TwMax = (s.Tr + te) / 2;    // equal film coefficients
            return s;
        }

        Stato Calcola(Ris r) => Calcola(r.Lato, r.L, Pitch(r.Passo), Math.Max((int)r.NRecu, 1), PortataAriaRinnovo, PortataAriaEspulsa, TempInAriaRinnovo, UmidRelRinnovoIN, TempInAriaEspulsa, UmidRelEspulsaIn);
        Stato Bilanciato(Ris r, double q) => Calcola(r.Lato, r.L, Pitch(r.Passo), Math.Max((int)r.NRecu, 1), q, q, TempInAriaRinnovo, UmidRelRinnovoIN, TempInAriaEspulsa, UmidRelEspulsaIn);
        static double Eta(Stato s, double tr, double te) => te == tr ? 0 : (s.Tr - tr) / (te - tr) * 100;
        double EtaR(Stato s) => Eta(s, TempInAriaRinnovo, TempInAriaEspulsa);
        Ris R(short i) => i >= 0 && i < ris.Count ? ris[i] : new Ris();
        double Lato(short modello) => Lati.TryGetValue(modello, out double v) ? v : 0;

        // ---------------- selection / verification ----------------
        public short Selezione()
        {
            ris.Clear();
            short n = (short)Math.Max((int)NumeroApparecchiInSerie, 1);
            if (SelezioneVerifica == 2)
            {
                double L = LunghezzaScelta - (TipoLunghezzaScelta == 1 ? 2 * Telaio : 0);
                var r = new Ris { Serie = SerieScelta, Modello = ModelloScelto, Passo = CodiceDelPassoScelto, NRecu = n, Lato = Lato(ModelloScelto), L = L };
                if (r.Lato <= 0 || L <= 0) return 0;
                ris.Add(r);
                return 1;
            }
            double lMax = Math.Abs(LimiteLunghezzaEsterna) > 0 ? Math.Min(Math.Abs(LimiteLunghezzaEsterna), 3000) : 3000;
            foreach (var m in Lati)
            {
                if (LimiteAltezzaRecuperatore > 0 && m.Value * Math.Sqrt(2) > LimiteAltezzaRecuperatore) continue;
                for (short k = 1; k < Passi.Length; k++)
                {
                    if (CodiceDelPassoScelto > 0 && k != CodiceDelPassoScelto) continue;
                    for (double L = 100; L + 2 * Telaio <= lMax && ris.Count < 100; L += 50)
                    {
                        var r = new Ris { Serie = SerieScelta, Modello = (short)m.Key, Passo = k, NRecu = n, Lato = m.Value, L = L };
                        var s = Calcola(r);
                        if (MaxPerditaCaricoAmmessa > 0 && (s.DPr > MaxPerditaCaricoAmmessa || s.DPe > MaxPerditaCaricoAmmessa)) continue;
                        if (EtaR(s) < RendimentoMinimo) continue;
                        ris.Add(r);
                        break;
                    }
                }
            }
            return (short)ris.Count;
        }

        // Pressure drop (Pa, standard air) at flow Q through one unit of side h_Aletta (or model To_PLT), fin length luAle.
        public double TrovaPortata(short To_PLT, short kserie, short kpasso, double luAle, double h_Aletta, double Q)
        {
            double lato = h_Aletta > 0 ? h_Aletta : Lato(To_PLT);
            if (lato <= 0 || luAle <= 0 || Q <= 0) return 0;
            var s = Calcola(lato, luAle, Pitch(kpasso), 1, Q, Q, 20, 50, 20, 50);
            return s.DPr;
        }

        // Bypass flow (m3/h) on the fresh side that keeps the coldest plate above 0 °C; MixTemperature is the mixed supply.
        public double DefrostBP(double LuAl, double Qar, double Qae)
        {
            double lato = Lato(ModelloScelto), p = Pitch(CodiceDelPassoScelto);
            Func<double, Stato> f = fr => Calcola(lato, LuAl, p, 1, Qar * (1 - fr), Qae, TempInAriaRinnovo, UmidRelRinnovoIN, TempInAriaEspulsa, UmidRelEspulsaIn);
            var s0 = f(0);
            MixTemperature = s0.Tr;
            if (s0.TwMin >= 0) return 0;
            double lo = 0, hi = 0.99;
            for (int i = 0; i < 40; i++) { double m = (lo + hi) / 2; if (f(m).TwMin < 0) lo = m; else hi = m; }
            var s = f(hi);
            MixTemperature = (1 - hi) * s.Tr + hi * TempInAriaRinnovo;
            return hi * Qar;
        }

        // ---------------- results ----------------
        public short this[short i] => R(i).NRecu;
        public short NrApp_AHU => (short)Math.Max((int)NumeroApparecchiInSerie, 1);
        public double P_mm => Pitch(ris.Count > 0 ? ris[0].Passo : CodiceDelPassoScelto);
        public double Eta_dry_Qae_bal => ris.Count > 0 ? EtaR(Bilanciato(ris[0], PortataAriaEspulsa)) : 0;
        public short get_CodiceSerie(short i) => R(i).Serie;
        public short get_CodiceModello(short i) => R(i).Modello;
        public short get_CodicePasso(short i) => R(i).Passo;
        public double get_LunghezzaAlettata(short i) => R(i).L;
        public double get_LunghezzaTotale(short i) => R(i).L > 0 ? R(i).L * Math.Max((int)R(i).NRecu, 1) + 2 * Telaio : 0;
        public double get_LunghezzaByPass(short i) => CodiceTipoByPass > 0 ? DataLunghezzaByPass : 0;
        public double AltezzaModelloScelto(short i) => R(i).Lato * Math.Sqrt(2) + 2 * Telaio;
        public double DiagonaleModelloScelto(short i) => R(i).Lato * Math.Sqrt(2);
        public double ProfonditaModelloScelto(short i) => R(i).Lato * Math.Sqrt(2) + 2 * Telaio;
        public double QuotaC(short i) => R(i).Lato * Math.Sqrt(2) / 2;
        public double QuotaD(short i) => R(i).Lato * Math.Sqrt(2) / 2 + Telaio;
        public short get_ModelloDoppio(short i) => (short)(ModoCalcolo == 2 ? 2 : 1);
        public short get_NumeroModuli(short i) => (short)Math.Max(1, Math.Ceiling(R(i).L / 1500));
        public short get_OpzioneFiancoSelected(short i) => OpzioneFiancoCliente;
        public short get_OpzRFselected(short i) => OpzioneRF;
        public double get_TaglioDimensionamento(short i) => Taglio;
        public double get_TempEspulsaOut(short i) => Calcola(R(i)).Te;
        public double get_TempRinnovoOut(short i) => Calcola(R(i)).Tr;
        public double get_UReEspulsaOut(short i) => Calcola(R(i)).URe;
        public double get_UReRinnovoOut(short i) => Calcola(R(i)).URr;
        public double get_VelocitaFrontaleEspulsa(short i) => Calcola(R(i)).Ve;
        public double get_VelocitaFrontaleRinnovo(short i) => Calcola(R(i)).Vr;
        public double get_DPaEspulsa(short i) => Calcola(R(i)).DPe;
        public double get_DPaRinnovo(short i) => Calcola(R(i)).DPr;
        public double get_DPe_std(short i) => Calcola(R(i)).DPe * 1.2 / Rho(TempInAriaEspulsa);
        public double get_DPr_std(short i) => Calcola(R(i)).DPr * 1.2 / Rho(TempInAriaRinnovo);
        public double get_DxEspulsa(short i) => Calcola(R(i)).Dxe;
        public double get_DxRinnovo(short i) => Calcola(R(i)).Dxr;
        public double get_Potenza(short i) => Calcola(R(i)).Q / 1000;
        public double get_Rendimento(short i) => Calcola(R(i)).Eps * 100;
        public double get_TemperatureRatio(short i) => EtaR(Calcola(R(i)));
        public double get_EtaDry(short i) => EtaR(Calcola(R(i)));
        public double get_RTdry(short i) => EtaR(Calcola(R(i)));
        public double get_Calc_DryEta_bal_designT(short i) => EtaR(Bilanciato(R(i), PortataAriaRinnovo));
        public double get_Eta_wet_Qar_bal_designT(short i) => EtaR(Bilanciato(R(i), PortataAriaRinnovo));
        public double get_CalcCOP_DryEta(short i) => EtaR(Bilanciato(R(i), PortataAriaRinnovo));
        public double get_DP_diff_incremento(short i) { double r = Math.Min(0.5, DP_diff_int / 20000 * R(i).Lato / 1000); return Math.Pow(1 / (1 - r), 3) - 1; }

        // Heat recovered per unit of fan power (fan efficiency 0.6).
        public double get_CalcCOP_Eff(short i) { var s = Calcola(R(i)); double w = (PortataAriaRinnovo * s.DPr + PortataAriaEspulsa * s.DPe) / 3600 / 0.6; return w > 0 ? Math.Abs(s.Q) / w : 0; }
        // EN 13053 class H1..H6 from the balanced dry efficiency.
        public double get_CalcCOP_H(short i) { double e = get_CalcCOP_DryEta(i); return e >= 71 ? 1 : e >= 64 ? 2 : e >= 55 ? 3 : e >= 45 ? 4 : e >= 36 ? 5 : 6; }

        public double get_PercentFrostEspulsa(short i)
        {
            var s = Calcola(R(i));
            if (s.TwMin >= 0 || s.Dxe <= 0 && UmidRelEspulsaIn <= 0) return 0;
            return Math.Min(100, -s.TwMin / Math.Max(s.TwMax - s.TwMin, 1e-9) * 100);
        }
        public double get_PercentFrostRinnovo(short i) => 0;
        // Fresh-air inlet temperature at which the coldest plate corner reaches 0 °C (effectiveness kept).
        public double get_TempStartFrost(short i)
        {
            var s = Calcola(R(i));
            if (s.Cr <= 0 || s.Ce <= 0) return -100;
            double k = s.Eps * Math.Min(s.Cr, s.Ce) / s.Ce;          // Te_out = Te - k (Te - Tr)
            double te = TempInAriaEspulsa;                          // 0 = Tr + Te - k (Te - Tr)
            return -(te - k * te) / (1 + k);
        }

        public double get_PesoTotale(short i)
        {
            var r = R(i); double a = r.Lato / 1000, l = r.L / 1000;
            double lastre = a * a * (l / (Pitch(r.Passo) / 1000)) * Spessore / 1000 * 2700;
            return (lastre + 4 * l * 1.5 + 4 * a * 2.0) * Math.Max((int)r.NRecu, 1);
        }
        double Listino(double lato, double L, int passo, int mat)
        {
            double a = lato / 1000, l = L / 1000;
            double area = a * a * l / (Pitch(passo) / 1000);
            double fMat = mat == 2 ? 1.4 : mat == 3 ? 1.6 : 1.0;
            return area * 12 * fMat + 4 * (l + a) * 25;
        }
        public double get_Prezzo(short i)
        {
            var r = R(i);
            double p = Listino(r.Lato, r.L, r.Passo, Materiale) * Math.Max((int)r.NRecu, 1);
            return MoltiplicatorePrezzi > 0 ? p * MoltiplicatorePrezzi : p;
        }
        public double PriceCalc(short NumGr, short kMat, short kSerie, short iArr, short kMod, short kPasso, short kTemp, short nrModuli, short OptSC,
            short iOpzPremuto_0, short iOpzSimm_12, short OptAF, short iMotCablato, short OptZAvanzato, short Serianda, short OptCS, short OptNS, short k_BpDll,
            double LungBP, double kPrezzo, double MyMolt, double LungExt, short OpzCpt, short iNrCl, short SiglaLocale, double f_trsp, double f_cambio)
        {
            double lato = Lato(kMod);
            if (lato <= 0 || LungExt <= 2 * Telaio) return 0;
            double p = Listino(lato, LungExt - 2 * Telaio, kPasso, kMat) * Math.Max((int)nrModuli, 1);
            if (k_BpDll > 0) p += LungBP / 1000 * lato / 1000 * 80;
            if (MyMolt > 0) p *= MyMolt;
            return p * (1 - kPrezzo / 100);
        }

        public short NrApparecchi(short serie, short mat, short modello, short passo, short bp, short az, short rf, short xs, short fianco, double Lext)
        {
            double lMax = 1.5 * Lato(modello);
            return (short)(lMax <= 0 ? 1 : Math.Max(1, Math.Ceiling(Math.Abs(Lext) / lMax)));
        }
        // Bypass damper pressure drop: 1.5 velocity heads through the open bypass section.
        public double get_DP_ByPass(short i)
        {
            double v = NewVelocitaSerranda(R(i).Modello, R(i).Serie, R(i).NRecu, 1, get_LunghezzaByPass(i), Taglio);
            return 1.5 * Rho(TempInAriaRinnovo) * v * v / 2;
        }
        public double NewVelocitaSerranda(short modello, short serie, short nRecu, short nApp, double LBp, double taglio)
        {
            double area = LBp / 1000 * Lato(modello) / 1000 * 0.5;
            return area > 0 ? PortataAriaRinnovo / 3600 / area : 0;
        }
        public int PressDifferenzialeMax(short i)
        {
            double a = R(i).Lato;
            return a <= 600 ? 4 : a <= 1005 ? 3 : a <= 1610 ? 6 : 1;   // 2500, 2000, 1500, 1000 Pa
        }
        public double get_NewGeo_SERIE_E(double taglio, short modello, short quota)
        {
            double d = Lato(modello) * Math.Sqrt(2);
            switch (quota)
            {
                case 0: case 1: return d - taglio;
                case 2: return (d - taglio) / 2;
                case 3: return d / 2;
                case 4: return Lato(modello) - taglio;
                case 5: return (d - taglio) / 2 + Telaio;
                case 6: return taglio;
                case 7: return d / 2;
                default: return 0;
            }
        }
        public int get_Versione_Plt_Calc(short i)
        {
            var v = Assembly.GetExecutingAssembly().GetName().Version;
            return i == 0 ? v.Major : i == 1 ? v.Minor : i == 2 ? v.Build : v.Revision;
        }
    }
}
