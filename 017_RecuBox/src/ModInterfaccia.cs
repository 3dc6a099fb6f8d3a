/*
 * Holds the process-wide state and the native calculation entry point shared by the rest of the
 * program. CalcIEC is a P/Invoke into IEC_Calc.dll that takes twenty values by value and writes
 * nine doubles back through ref parameters. t_PassWord21 is a fixed-layout record that ModPassServ
 * reads from a random-access file into CliePass. t_inputData holds the request whose ForAdr,
 * PathClie and Password fields ModPassServ uses to find that file and to check the password
 * against the loaded record.
 */
using System.Runtime.InteropServices;

using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;
using PLT_CALCLib;

namespace RecuBox
{
    [StandardModule]
    internal sealed class ModInterfaccia
    {
        /// <summary>
        /// The native side matches arguments only by position and type. The twenty inputs must
        /// therefore stay in this order: all are doubles except Find_Tsetpoint, NrApp_AHU,
        /// AC_Configuration and Orientamento, which are ints. The nine ref doubles that follow
        /// receive the results. ExactSpelling stops the runtime from probing for A or W suffixed
        /// names, and SetLastError lets a caller read the native error code with
        /// Marshal.GetLastWin32Error straight after the call.
        /// </summary>
        [DllImport("IEC_Calc.dll", EntryPoint = "CalcIEC", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        public static extern int CalcIEC(double Pat, double TPR, double UmidRelPRin, double TEX, double UmidRelEXin, double AC_h2o_spruzzata, double AC_T_setpoint, int Find_Tsetpoint, double ProfModelloScelto, double lungAle, double Passo_eff_mm, double AltModelloScelto, double QuotaD, int NrApp_AHU, double VVPR, double VVEX, double Calc_DryEta_bal_designT, double Eta_dry_Qae_bal, int AC_Configuration, int Orientamento, ref double TPR_out, ref double TEX_out, ref double UREX_out, ref double URPR_out, ref double AC_eta_wet, ref double PotRaffreddamento, ref double ExcessWater, ref double AC_AcquaSpruzzata, ref double RtWet);

        /// <summary>
        /// This is the record layout of the client data file. ModPassServ opens the file in Random
        /// mode with a record length of Strings.Len of this struct and reads one record with
        /// FileGet. Fields are therefore read in declaration order, and the fixed string lengths
        /// set the size of every record. Adding, removing, reordering or resizing a field shifts
        /// every later field and every record after the first, so existing files would no longer
        /// read correctly.
        /// </summary>
        public struct t_PassWord21
        {
            /// <summary>
            /// VBFixedString pads or truncates the field to 50 characters whenever VB file I/O
            /// reads or writes it, which keeps the record length constant.
            /// </summary>
            [VBFixedString(50)]
            public string RagioneSociale;
            public int NumeMktArch;
            /// <summary>
            /// VerificaPassword XOR-decodes this field with ModInterfaccia.chiaveFileDat and
            /// compares the result to dataInp.Password with a binary compare. The decoded text
            /// keeps the field's fixed nine characters, so only an input of exactly nine characters
            /// can match.
            /// </summary>
            [VBFixedString(9)]
            public string Password;
            public double Sc_F_SL1;
            public double Sc_F_SL2;
            public double Sc_F_SL3;
            public double Sc_F_SLX;
            public double Sc_F_SLY;
            public double Sc_F_SLZ;
            public double Sc_Z_SL1;
            public double Sc_Z_SL2;
            public double Sc_Z_SL3;
            public double Sc_X_SL1;
            public double Sc_X_SL2;
            public double Sc_X_SL3;
            public double Sc_A_SL1;
            public double Sc_A_SLX;
            public double Sc_B_SL1;
            public double Sc_B_SLX;
            public double Sc_E_SL1;
            public double Sc_E_SL2;
            public double Sc_E_SL3;
            public double Sc_E_SLX;
            public double Sc_E_SLY;
            public double Sc_E_SLZ;
            public double Sc_WR_SL1;
            public double Sc_WR_SL2;
            public double Sc_WR_SLX;
            public double Sc_WR_SLY;
            public double Sc_WS_SL1;
            public double Sc_WS_SL2;
            public double Sc_WS_SLX;
            public double Sc_WS_SLY;
            public double Sc_WA_SL1;
            public double Sc_WA_SL2;
            public double Sc_WA_SLX;
            public double Sc_WA_SLY;
            public int Gruppo;
            public int Valuta;
            public int Lingua;
            public int KN;
            public double Moltiplica;
            public int NumeElenco;
            [VBFixedString(12)]
            public string Codice;
            [VBFixedString(55)]
            public string Nome;
            [VBFixedString(55)]
            public string Indirizzo;
            [VBFixedString(55)]
            public string Citta;
            [VBFixedString(30)]
            public string Telefono;
            [VBFixedString(30)]
            public string TelefonoDue;
            [VBFixedString(30)]
            public string Telefax;
            [VBFixedString(55)]
            public string Contat;
            [VBFixedString(55)]
            public string Agente;
            [VBFixedString(10)]
            public string sValuta;
            [VBFixedString(55)]
            public string email;
            [VBFixedString(55)]
            public string sito;
            [VBFixedString(30)]
            public string sGruppo;
            public double CodVa;
            public double CodGr;
            [VBFixedString(55)]
            public string Pagam;
            [VBFixedString(55)]
            public string Resa;
            public double C_Trasporto;
            public int kCodice;
            public bool MktArch;
            public bool Perm_1;
            public bool Perm_2;
            public bool Perm_3;
            public bool RecSupervisore;
            public double Moltiplicatore;
            public bool ForUpDate;
            public bool Calc_KK;
            public bool Calc_YY;
            public bool Calc_XX;
            public bool Calc_HH;
            public bool Calc_ZZ;
            public bool Calc_WW;
        }
        /// <summary>
        /// The shown code reads only three fields of this request, all through the static dataInp.
        /// ForAdr, compared to ModConst.COD_PCLIE, picks either PathClie or ModConst.DATA_DIR as
        /// the folder of the client file. The first three characters of Password select the record
        /// number.
        /// </summary>
        public struct t_inputData
        {
            public string Password;
            public int ForAdr;
            public string PathClie;
            public string PathLog;
            public int ModoCalcolo;
            public int NumeroApparecchiInSerie;
            public double Patm;
            public int Serie;
            public int CodeTempRange;
            public int materiale;
            public double DPmax;
            public double RendimentoMin;
            public int TipoRendimentoMinimo;
            public int TipoPortata;
            public double Altitudine;
            public double PortataAriaRinnovoStd;
            public double SecondPortataAriaRinnovo;
            public double TempAriaRinnovoIN;
            public double SecondTempAriaRinnovoIN;
            public double UmidRelRinnovoIN;
            public double SecondUmidRelRinnovoIN;
            public double PortataAriaEspulsaStd;
            public double SecondPortataAriaEspulsa;
            public double TempAriaEspulsaIN;
            public double SecondTempAriaEspulsaIN;
            public double UmidRelEspulsaIN;
            public double SecondUmidRelEspulsaIN;
            public double AltezzaEsterna;
            public double LunghezzaEsterna;
            public int Passo;
            public int FiancoScelto;
            public int TipoLunghezzaScelta;
            public int AltezzaLatoDiago;
            public double LunghezzaScelta;
            public int SigillaturaSuppl;
            public int TestH2O;
            public int OpzAZ;
            public int OpzAR;
            public int OpzAE;
            public int OpzAF;
            public int OpzCD;
            public int OpzCS;
            public int OpzNS;
            public int OpzRF;
            public int OpzTV;
            public int OpzXS;
            public int TipoByPass;
            public double LunghezzaByPass;
            public int LatoBypass;
            public int PosizioneAlbero;
            public int SporgenzaAlbero;
            public int SezioneAlbero;
            public int CodiceMaterialeSerranda;
            public int DiametroAlbero;
            public int FattoreSicurezza;
            public int StepCento;
            public int NoCalSecond;
            public int UtenteUsa;
            public int iTaglio_E;
            public string iTariffNumber;
            public int iModelloScelto;
            public double iQar;
            public double iQae;
            public double iPmmHg;
            public double iDP_Diff;
            public int Calc_IEC;
            public double InpuCalc_IEC;
            public int TipoCalc_IEC;
            public int InfoSpedModuli;
            public int NumPezziRota;
            public double dia_mm;
            public int mate_rota;
            public double Hmax_mm;
            public double Lmax_mm;
            public double Hmin_mm;
            public double Lmin_mm;
            public int passo_rota;
            public int kTel;
            public int Tel_TP;
            public int kMatTel;
            public int Purge;
            public int kDrive;
            public int kCab;
            public double RPM;
            public int posFlussi;
            public int kGruppo;
            public double kMolt;
            public int kClie;
            public double kSc_WR_SL1;
            public double kSc_WR_SL2;
            public double kSc_WS_SL1;
            public double kSc_WS_SL2;
            public double kSc_WA_SL1;
            public double kSc_WA_SL2;
            public int PLT_ROTA;
            public int CodValuta;
            public int Tel_TS;
            public double H_Select;
            public double L_Select;
            public int PowerBelt;
            public int Opz_RuotaSettorized;
            public string Descri_Porto;
            public double DP_Fix;
            public double dTrasporto;
            public int Lung_Matrix;
            public int Rotary_PassoR;
        }

        /// <summary>
        /// This is the current client record, shared by every caller. Each successful load in
        /// ModPassServ overwrites it, from either file or cache. Its size, as measured by
        /// Strings.Len, also serves as the record length when the file is opened.
        /// </summary>
        public static ModInterfaccia.t_PassWord21 CliePass;

        /// <summary>
        /// This static struct is the single copy the whole program reads. Callers must change it in
        /// place through ModInterfaccia.dataInp, because changes made to a local copy would not be
        /// seen by other code.
        /// </summary>
        public static ModInterfaccia.t_inputData dataInp;

        public static Piastre IPLTCalc;

        /// <summary>
        /// This is the key passed to ModPassServ.XOREncryption. It is typed as object, so
        /// VerificaPassword converts it with Conversions.ToString first. Because XOR with a fixed
        /// key is its own inverse, this must be the same key that encoded the stored passwords.
        /// </summary>
        public static object chiaveFileDat = "<FILE_KEY_PLACEHOLDER>";
    }
}
