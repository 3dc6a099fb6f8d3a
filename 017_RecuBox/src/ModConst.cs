/*
 * Holds the program's shared codes: series, model, fin spacing, bypass damper, material, unit,
 * country and error codes. It also holds the slot numbers under which calculated results are
 * stored, and a few settings such as the data folders. Most entries are public static object, so
 * their values are boxed and are compared through the Visual Basic late-bound operators, as
 * ModCheck does with NO_BP and ALL_VERNICIATO. None of the static fields are readonly, so if any
 * code reassigns one, every later reader sees the new value. The same number recurs across groups
 * with unrelated meanings, so a code only means something together with the field it is stored in.
 */
using Microsoft.VisualBasic;

namespace RecuBox
{
    internal sealed class ModConst
    {

        // Variabili di ambiente    ==================================
        public static bool DB_APERTO = false;
        /// <summary>
        /// These folder strings have no initializer, so they stay null until some caller assigns
        /// them.
        /// </summary>
        public static string Data_Dir_Clie;
        public static string Data_Dir_Log;

        /// <summary>
        /// These are compile-time int constants, unlike the object fields, so they are inlined into
        /// callers and can be used as switch labels. Each _T entry is its plain counterpart plus 3:
        /// OPZSC 1 goes to 4, OPZDC 2 to 5, OPZSV 3 to 6.
        /// </summary>
        public const int Dll_OPZSM = 0;
        public const int Dll_OPZSC = 1;
        public const int Dll_OPZDC = 2;
        public const int Dll_OPZSV = 3;
        public const int Dll_OPZSC_T = 4;
        public const int Dll_OPZDC_T = 5;
        public const int Dll_OPZSV_T = 6;

        /// <summary>
        /// No initializer, so this stays null until assigned, unlike the numbered SecondOUT slots
        /// further down.
        /// </summary>
        public static object SecondOUTLibero_200;


        // Modo Recuperatore
        public static int NUM_RIGHE = 500;
        /// <summary>
        /// Because these codes are boxed, == between two object values compares references, not
        /// numbers, and two separately boxed 1s are not equal. Compare them with
        /// Operators.CompareObjectEqual or after Conversions.ToInteger.
        /// </summary>
        public static object PRIMO_CALCOLO = 0;
        public static object SECONDO_CALCOLO = 1;

        // Codici clienti
        public static object COD_FOR_AHRI = 840;
        // Tipo Calcolo
        public static object CALC_PIASTRE = 1;

        /// <summary>
        /// CALC_PIASTRE is 1 and CALC_ROTA is 2; neither uses 0.
        /// </summary>
        public static object CALC_ROTA = 2;
        //Fattore di Sicurezza sul dimensionamento (per trovare passo massimo)
        public static object GST = 1.2;
        public static object CPa = 0.24;
        /// <summary>
        /// RINNOVO 1 and ESPULSA 2 are a different coding from OPTION_BP_RINNOVO 0 and
        /// OPTION_BP_ESPULSA 1 further down. ModCheck compares LatoBypass with OPTION_BP_ESPULSA,
        /// so testing it against ESPULSA would look for 2 and miss.
        /// </summary>
        public static object RINNOVO = 1;
        public static object ESPULSA = 2;
        /// <summary>
        /// SINGOLO through CALC_EXP_SERIE_PARALLELO form one run from 0 to 4 without gaps.
        /// </summary>
        public static object SINGOLO = 0;
        public static object PARALLELO = 1;
        public static object DUE_SERIE = 2;
        public static object CALC_RINN_SERIE_PARALLELO = 3;
        public static object CALC_EXP_SERIE_PARALLELO = 4;
        public static object SELEZIONE = 1;
        public static object VERIFICA = 2;


        //Oper	
        public static object OP_NO = 0;
        public static object OP_SI = 1;
        public static object OP_SI_BETA = 2016;

        // SERIE Recuperatori	
        public static object NU_SERIE = 5;
        /// <summary>
        /// Series codes are not contiguous and do not follow letter order: 5, 8, 9 and 13 are
        /// unused up to SERIE_X 14, and SERIE_A is 10 while SERIE_C is 6. A loop from 0 up to a
        /// count will not visit them all.
        /// </summary>
        public static object ALL_SERIE = 0; // Codice libero
        public static object SERIE_F = 1;
        public static object SERIE_B = 2;
        public static object SERIE_Z = 3;
        public static object SERIE_Modu = 4;
        public static object SERIE_A = 10;
        public static object SERIE_C = 6;
        public static object SERIE_D = 7;
        public static object SERIE_L = 11;
        public static object SERIE_E = 12;
        public static object SERIE_X = 14;

        // Modelli
        // Costruttivi Serie-F ( F=13 )
        public static object NUM_MOD_F = 13;
        /// <summary>
        /// F models number their slots on their own scheme (MOD_F08 is 5). In the A, B and X
        /// series, the same size shares one slot (MOD_A08, MOD_B08 and MOD_X08 are all 9). A model
        /// code is only meaningful together with its series code.
        /// </summary>
        public static object MOD_F04 = 1;
        // solo ANCONA
        public static object MOD_F05 = 2;
        public static object MOD_F06 = 3;
        public static object MOD_F07 = 4;
        public static object MOD_F08 = 5;
        public static object MOD_F09 = 6;
        public static object MOD_F10 = 7;
        public static object MOD_F12 = 8;
        public static object MOD_F14 = 9;
        public static object MOD_F16 = 10;
        public static object MOD_F18 = 11;
        public static object MOD_F20 = 12;
        public static object MOD_F24 = 13;
        public static object MOD_F27 = 14;
        public static object MOD_F30 = 15;
        public static object MOD_F36 = 16;
        // Costruttivi Serie-A ( A=21 )
        public static object NUM_MOD_A = 5;
        /// <summary>
        /// In the A and B series, half sizes sit between whole ones (MOD_A07 7, MOD_A75 8, MOD_A08
        /// 9), so the slot number is not the size, and neither series uses 13 or 21.
        /// </summary>
        public static object MOD_A02 = 2;
        public static object MOD_A03 = 3;
        public static object MOD_A04 = 4;
        public static object MOD_A05 = 5;
        public static object MOD_A06 = 6;
        public static object MOD_A07 = 7;
        public static object MOD_A75 = 8;
        public static object MOD_A08 = 9;
        public static object MOD_A85 = 10;
        public static object MOD_A09 = 11;
        public static object MOD_A10 = 12;
        public static object MOD_A12 = 14;
        public static object MOD_A14 = 15;
        public static object MOD_A15 = 16;
        public static object MOD_A16 = 17;
        public static object MOD_A17 = 18;
        public static object MOD_A18 = 19;
        public static object MOD_A20 = 20;
        public static object MOD_A24 = 22;

        // Costruttivi Serie-B ( B=22 )
        public static object NUM_MOD_B = 22;
        /// <summary>
        /// MOD_B01 takes slot 1, which the A series leaves empty; otherwise each B size has the
        /// same number as its A twin.
        /// </summary>
        public static object MOD_B01 = 1;
        public static object MOD_B02 = 2;
        public static object MOD_B03 = 3;
        public static object MOD_B04 = 4;
        public static object MOD_B05 = 5;
        public static object MOD_B06 = 6;
        public static object MOD_B07 = 7;
        public static object MOD_B75 = 8;
        public static object MOD_B08 = 9;
        public static object MOD_B85 = 10;
        public static object MOD_B09 = 11;
        public static object MOD_B10 = 12;
        public static object MOD_B12 = 14;
        public static object MOD_B14 = 15;
        public static object MOD_B15 = 16;
        public static object MOD_B16 = 17;
        public static object MOD_B17 = 18;
        public static object MOD_B18 = 19;
        public static object MOD_B20 = 20;
        public static object MOD_B24 = 22;

        // Costruttivi Serie-X ( X=13 )
        public static object MOD_X07 = 7;
        public static object MOD_X08 = 9;
        public static object MOD_X09 = 11;
        public static object MOD_X10 = 12;
        public static object MOD_X11 = 13;
        public static object MOD_X12 = 14;
        public static object MOD_X14 = 15;
        public static object MOD_X16 = 17;
        public static object MOD_X18 = 19;
        public static object MOD_X20 = 20;
        public static object MOD_X22 = 21;
        public static object MOD_X24 = 22;

        // Costruttivi Serie-L ( L=4 )
        public static object NUM_MOD_L = 4;
        /// <summary>
        /// Here the slot equals the size, 3 to 6.
        /// </summary>
        public static object MOD_L03 = 3;
        public static object MOD_L04 = 4;
        public static object MOD_L05 = 5;
        public static object MOD_L06 = 6;

        // Serie-E
        public static object NUM_MOD_E = 14;
        /// <summary>
        /// E models sit on the slots of the matching X sizes: MOD_E0706 and MOD_X07 are both 7, and
        /// MOD_E1210_11 and MOD_X12 are both 14.
        /// </summary>
        public static object MOD_E0706 = 7;
        public static object MOD_E0806_07 = 9;
        public static object MOD_E0907_08 = 11;
        public static object MOD_E1008_09 = 12;
        public static object MOD_E1210_11 = 14;
        public static object MOD_E12XM = 17;
        public static object MOD_E14XM = 19;
        public static object MOD_E16XM = 20;
        public static object MOD_E20XM = 22;

        //Passo Lamelle
        //var
        public static object PASSO_LIBERO = 0;
        //Tipi di Passo    
        public static object PASSO_C = 1;
        /// <summary>
        /// The spacing types run 1 to 12 without gaps; PASSO_LIBERO holds 0 apart from them.
        /// </summary>
        public static object PASSO_M = 2;
        public static object PASSO_L = 3;
        public static object PASSO_CCC = 4;
        public static object PASSO_CC = 5;
        public static object PASSO_LL = 6;
        public static object PASSO_LLL = 7;
        public static object PASSO_R = 8;
        public static object PASSO_U = 9;

        /// <summary>
        /// The last three spacing types continue after PASSO_U 9, at 10, 11 and 12.
        /// </summary>
        public static object PASSO_X = 10;
        public static object PASSO_T = 11;
        public static object PASSO_E = 12;

        // Temperature
        // Var
        public static object TEMP_N = 0;
        // Tipi di Temperature

        public static object TEMP_D = 1;
        /// <summary>
        /// Temperature types run 1 to 3, with TEMP_N holding 0.
        /// </summary>
        public static object TEMP_V = 2;
        public static object TEMP_X = 3;

        // Es. di ActiveX parametrici
        public static object COD_APP = 2013;

        public static object COD_PCLIE = 1;
        /// <summary>
        /// DATA_DIR is a relative folder name, and its escaped backslash makes it end in a
        /// separator. DATA_DIR_WEB is a verbatim interpolated string with no placeholders, so its
        /// single backslashes are literal, and it also ends in a separator.
        /// </summary>
        public static object DATA_DIR = "Files.Dat\\";
        public static object DATA_DIR_WEB = $@"C:\inetpub\wwwroot\RecamB\bin\Files.dat\"; //Impostato a livello applicativo

        //Gestione FILE
        public static object LEGGE = 1;
        public static object SCRIVE = 2;


        // Costanti per verifica azione effettuata
        public static object IDOK = 1;
        /// <summary>
        /// IDOK to IDNO carry the values 1 to 7 that Windows message boxes return for the OK,
        /// Cancel, Abort, Retry, Ignore, Yes and No buttons.
        /// </summary>
        public static object IDCANCEL = 2;
        public static object IDABORT = 3;
        public static object IDRETRY = 4;
        public static object IDIGNORE = 5;
        public static object IDYES = 6;
        public static object IDNO = 7;


        // SCELTA dell'unità di misura
        // Utilizzare le per MDLUTENTI per scambiare opzioni tra primo modo e secondo
        // In DBSQL sono di tipo K_NMR per il rimanente si fa un map visto che sono diverse da DBSQL
        public static object U_METRICHE = 1;
        public static object U_SI = 2;
        public static object U_SIORE = 3;

        // Panoramico di input
        // Materiale del by-pass
        public static object BP_LIBERO = 0;
        /// <summary>
        /// BP_LIBERO 0 and BP_FISSATO 1 follow the pattern seen elsewhere in this class, where 0 is
        /// the free choice.
        /// </summary>
        public static object BP_FISSATO = 1;
        public static object LB_MAX = 100;

        //NumeroTipiByPass 

        public static object BB_BP = 9;
        // Vecchie Cod. Serranda
        public static object NO_BP = 0;
        /// <summary>
        /// ModCheck uses these bypass types in two ways. VerificaLunghezzaBypass length-checks any
        /// TipoByPass above NO_BP 0. Check_SerraLatoEspulsa rules out NO_BP, BS_BP 1 and BZ_BP 4.
        /// The numbers are not contiguous: BB_BP is 9 and 13 to 19 are unused.
        /// </summary>
        public static object BS_BP = 1;
        public static object BP_BP = 2;
        public static object BC_BP = 3;
        //' vecchio valore
        public static object BZ_BP = 4;
        public static object BD_BP = 5;
        public static object BE_BP = 6;
        public static object BN_BP = 7;
        public static object BA_BP = 8;
        public static object BX_BP = 10;
        public static object BF_BP = 11;
        public static object BY_BP = 12;
        public static object BR_BP = 20;
        public static object BI_BP = 21;
        public static object BG_BP = 22;

        // Nuove cod serranda
        public static object BT_BP = 23;
        /// <summary>
        /// These continue the numbering after BG_BP 22, at 23, 24 and 25.
        /// </summary>
        public static object BH_BP = 24;
        public static object BK_BP = 25;

        // Spessore e Oscillazione del By-pass
        public static object SPORG_P60 = 0;
        /// <summary>
        /// The overhang codes are not in size order: SPORG_P90 is 5 and SPORG_P180 is 6, both after
        /// SPORG_P250 4. Compare them by equality, not by less or greater.
        /// </summary>
        public static object SPORG_P100 = 1;
        public static object SPORG_P150 = 2;
        public static object SPORG_P200 = 3;
        public static object SPORG_P250 = 4;
        public static object SPORG_P90 = 5;
        public static object SPORG_P180 = 6;

        // Posizione perno
        //Serranda Modello A,B,C
        public static object POS_PA = 0;
        /// <summary>
        /// Pin positions for dampers A, B and C run 0 to 9, with J and K skipped. The SDS set below
        /// is a separate list, even where names and numbers coincide, as POS_PL and SDS_PL both
        /// being 9.
        /// </summary>
        public static object POS_PB = 1;
        public static object POS_PC = 2;
        public static object POS_PD = 3;
        public static object POS_PE = 4;
        public static object POS_PF = 5;
        public static object POS_PG = 6;
        public static object POS_PH = 7;
        public static object POS_PI = 8;
        public static object POS_PL = 9;

        // Caratteristiche perno
        public static object P_QUADRO = 0;
        public static object P_TONDO = 1;

        // Diametri disponobili
        public static object DIA_12 = 0;
        /// <summary>
        /// The diameter codes are not in size order: DIA_08 is 2, after DIA_16 at 1.
        /// </summary>
        public static object DIA_16 = 1;
        public static object DIA_08 = 2;
        public static object DIA_15 = 3;

        // Serranda Modello D,E,F
        public static object SDS_PA = 0;
        /// <summary>
        /// Pin positions for dampers D, E and F run 0 to 14 without gaps.
        /// </summary>
        public static object SDS_PB = 1;
        public static object SDS_PC = 2;
        public static object SDS_PD = 3;
        public static object SDS_PE = 4;
        public static object SDS_PF = 5;
        public static object SDS_PG = 6;
        public static object SDS_PH = 7;
        public static object SDS_PM = 8;
        public static object SDS_PL = 9;
        public static object SDS_PN = 10;
        public static object SDS_PO = 11;
        public static object SDS_PP = 12;
        public static object SDS_PR = 13;
        public static object SDS_PS = 14;
        // Serranda Modello L  Utilizzo al posto di all
        // Serranda Modello O  Utilizzo al posto di all

        // Opzione Bypass in funzione del Recuperatore
        public static object OPTION_BP_RINNOVO = 0;
        /// <summary>
        /// ModCheck.Check_SerraLatoEspulsa compares dataInp.LatoBypass with this value, so changing
        /// it changes which side that check accepts.
        /// </summary>
        public static object OPTION_BP_ESPULSA = 1;

        // Materiale Serranda
        public static object ALLUMINIO = 0;
        /// <summary>
        /// Check_SerraLatoEspulsa accepts any material code up to ALL_VERNICIATO, that is ALLUMINIO
        /// 0 and ALL_VERNICIATO 1. Renumbering these, or giving a new material a code of 1 or less,
        /// changes which dampers pass. ALL_NOPP 2 and every code above it fail that test.
        /// </summary>
        public static object ALL_VERNICIATO = 1;
        public static object ALL_NOPP = 2;
        public static object ALL_VERNICIATO_NOPP = 3;
        public static object ALL_ATEX = 4;
        public static object QuotaV = 125;
        public static object QuotaV_NP_Atex = 140;

        //Materiale Recuperatore
        public static object K_ALUM = 0;
        /// <summary>
        /// K_ALUM to K_HT count from 0, while MATE_AL to MATE_AB count from 1. They are two
        /// separate codings that share the numbers 1 and 2 (K_AISI and MATE_AL are both 1), so do
        /// not mix them.
        /// </summary>
        public static object K_AISI = 1;
        public static object K_HT = 2;
        public static object MATE_AL = 1;
        public static object MATE_AC = 2;
        public static object MATE_AB = 3;

        // Dimensioni del recuperatore (solo per la serie F) da usare al posto LUNGRECUPE
        public static object LUNG_ALE = 0;
        //Lunghezza Aletta
        public static object LUNG_EXT = 1;
        //Lunghezza Recuperatore
        // posizione hart
        public static object k_FIANCO_LIBERO = 0;
        public static object k_FIANCO_AZ = 1;
        public static object k_FIANCO_AR = 2;
        public static object k_FIANCO_AE = 3;

        // Condizioni Aria | Acqua in Ingresso
        // Var
        public static object DATA_H = 1;
        /// <summary>
        /// These inlet condition kinds run 1 to 5; none uses 0.
        /// </summary>
        public static object DATA_Pb = 2;
        public static object DATA_Pm = 3;
        public static object DATA_Pp = 4;
        public static object DATA_Pa = 5;

        // Standard
        public static object P_STD_1225 = 1.225;
        public static object P_STD_12 = 1.2;
        public static object P_STD_115 = 1.15;
        public static object P_EFF = 0;

        // Densità aria a 20° e 101300 Pa, utile per verifica con standard
        public static object P_NORM = 1.29;
        public static object P_PESO = 1;

        // Pesi Specifici
        // Var 
        public static object PORTATA_STD_12 = 0;
        /// <summary>
        /// The flow reference codes 0 to 5 are a separate list from the densities above:
        /// PORTATA_STD_1225 is 1, not 1.225.
        /// </summary>
        public static object PORTATA_STD_1225 = 1;
        public static object PORTATA_STD_115 = 2;
        public static object PORTATA_EFFETTIVA = 3;
        public static object PORTATA_NORMALE = 4;
        public static object PORTATA_PESO = 5;

        // Temperatura sonda trasmettitore
        // var
        public static object TEL_LZ = 0;
        /// <summary>
        /// The probe temperature codes run 0 to 3.
        /// </summary>
        public static object TEL_TV = 1;
        public static object TEL_TA = 2;
        public static object TEL_TW = 3;

        //   Dpmax pannelli
        public static object DPM_1000 = 1;
        //  1000 Pa
        public static object DPM_1200 = 2;
        /// <summary>
        /// The codes are not in pressure order: DPM_2000 is 3, DPM_1500 is 6, DPM_1600 is 7 and
        /// DPM_3000 is 10. A larger code does not mean a larger limit, so map each code explicitly.
        /// </summary>
        public static object DPM_1600 = 7; 
        public static object DPM_1800 = 8;
        public static object DPM_1700 = 9; 
        public static object DPM_2000 = 3; 
        public static object DPM_2500 = 4; 
        public static object DPM_3000 = 10;
        public static object DPM_4500 = 5;
        public static object DPM_1500 = 6;

        // Efficienze Max in funzione del passo
        public static object E_E = 0;
        /// <summary>
        /// The efficiency codes run 0 to 9 without gaps.
        /// </summary>
        public static object E_E4 = 1;
        public static object E_B1 = 2;
        public static object E_B = 3;
        public static object E_E3 = 4;
        public static object E_D = 5;
        public static object E_D1 = 6;
        public static object E_C = 7;
        public static object E_PESO = 8;
        public static object E_A1 = 9;

        // Delta pressione max
        public static object DELTA_50 = 50;
        /// <summary>
        /// DELTA_50 and DELTA_100 hold the same numbers as their names, unlike most codes in this
        /// class.
        /// </summary>
        public static object DELTA_100 = 100;

        // Gestione grafici
        //var
        public static object GR_ITALIA = 1;
        /// <summary>
        /// The chart country codes run 1 to 28 without gaps.
        /// </summary>
        public static object GR_INGHILTERRA = 2;
        public static object GR_CANADA = 3;
        // 900 serie "A"
        public static object GR_GERMANIA = 4;
        public static object GR_AUSTRIA = 5;
        public static object GR_SVIZZERA = 6;
        public static object GR_FRANCIA_PD = 7;
        public static object GR_FRANCIA_SOLVIRIA = 8;
        public static object GR_DANIMARCA = 9;
        public static object GR_NORVEGIA_AGENTE = 10;
        public static object GR_NORVEGIA_CLIENTI = 11;
        public static object GR_SVEZIA_AGENTE = 12;
        //       nuovo sarà il 500
        // nuovo 100 serie "A"
        public static object GR_SVEZIA_CLIENTI = 13;

        public static object GR_DANIMARCA_EURO = 14;
        //nuovo 10 serie "A" inserito su
        public static object GR_FINLANDIA = 15;
        //nuovo 50
        public static object GR_OLANDA = 16;
        //nuovo 118
        public static object GR_SPAGNA = 17;

        /// <summary>
        /// Each _NEW and _EURO variant is a code of its own, not a flag added to the base country:
        /// GR_GERMANIA is 4 but GR_GERMANIA_NEW is 18.
        /// </summary>
        public static object GR_GERMANIA_NEW = 18;
        public static object GR_SVIZZERA_NEW = 19;
        public static object GR_CANADA_EURO = 20;
        public static object GR_SVEZIA_EURO = 21;
        public static object GR_POLONIA = 22;
        public static object GR_TURCHIA = 23;

        public static object GR_NEW_ENGLAND = 24;
        // nuovo
        public static object GR_IRELAND = 25;

        public static object GR_NORVEGIA_EURO = 26;
        public static object GR_TURCHIA_NEW = 27;
        public static object GR_RUSSIA = 28;
        /// <summary>
        /// The error codes sit in the 900 range, and 907 to 912 and 914 are unused in this list.
        /// </summary>
        public static object ERR_LU_FIX_DPMAX = 901;
        public static object ERR_LU_FIX_ETAMIN = 902;
        public static object ERR_LU_MAX_DPMAX = 903;
        public static object ERR_LU_MAX_ETAMIN = 904;
        public static object ERR_LU_FREE_DPMAX = 905;
        public static object ERR_LU_FREE_ETAMIN = 906;
        public static object ERR_PASSO_AMMESSO = 913;
        public static object ERR_LU_ALE_MAX = 915;

        public static object ERR_MODU_BP = 916;
        public static object ERR_DIME_MAX = 917;
        public static object ERR_LU_RTWET_MIN = 918;
        public static object ERR_LU_RTDRY_MIN = 919;
        public static object ERR_LU_ETAWET_MIN = 920;
        public static object ERR_LU_ETADRY_MIN = 921;
        public static object ERR_NO_SERIE = 922;
        public static object ERR_H2O_MAX = 923;
        public static object ERR_H2O_MIN = 924;

        public static object ERR_SETPOINT_MIN = 925;
        public static object ERR_SETPOINT_MAX = 926;

        // Varie
        // Cliente per casi particolari da isolare
        public static object COD_CLIE_FAST = 493;
        /// <summary>
        /// Two names in this group hold 493, so either one tests for the same customer code.
        /// </summary>
        public static object COD_RECUPERATOR = 1;
        public static object COD_IXDAVIO = 3583;
        public static object COD_SOLRIBEX = 1040;
        public static object COD_ZENSARA_SPA = 594;
        public static object COD_EUR_APPARATEBAU = 3141;
        public static object COD_EUR_MILANO = 501;
        public static object COD_EUR_SUISSE = 4553;
        public static object COD_GARVEMEX = 3078;
        public static object COD_FAST = 493;
        public static object COD_FENTARIO = 3801;
        public static object COD_PELVORA = 3519;
        public static object COD_JALREREN_IND = 2516;
        public static object COD_USER = 4079;

        // Taglio Rec tra serranda e recu
        public static object VALO_TAGLIO_1 = 134;
        public static object VALO_TAGLIO_2 = 230;

        //Out				
        //Legenda - Attenzione, queste costanti le controllo in modalita recuperatore e uso in entrambi i modo
        // I-nd
        public static object OUTSingDoppio = 0;

        /// <summary>
        /// The first-calculation result slots run from OUTSingDoppio 0 to OUTLibero_24 69 without
        /// gaps, and the second calculation continues at 70. The two blocks are not a fixed
        /// distance apart: OUTTempAriaRinnovo 1 maps to SecondOUTTempAriaRinnovo 70 (plus 69), but
        /// OUTRendimento 16 and OUTRappTemp 17 map to SecondOUTRendimento 84 and SecondOUTRappTemp
        /// 83. Look up each Second slot by name.
        /// </summary>
        public static object OUTTempAriaRinnovo = 1;

        public static object OUTUmidRelRinnovo = 2;

        public static object OUTVelocitaRinnovo = 3;

        public static object OUTDPrinnovo = 4;

        public static object OUTDPr_std = 5;

        public static object OUTCondensaRinnovo = 6;

        public static object OutPercSupBrinRinnovo  = 7;

        public static object OUTTempAriaEspulsa = 8;

        public static object OUTUmidRelEspulsa = 9;

        public static object OUTVelocitaEspulsa = 10;

        public static object OUTDPespulsa = 11;

        public static object OUTDPe_std = 12;

        public static object OUTCondensaEspulsa = 13;

        public static object OutPercSupBrinEspulsa   = 14;

        public static object OUTPotenza = 15;

        public static object OUTRendimento = 16;

        public static object OUTRappTemp = 17;

        public static object OUTDryEta = 18;

        public static object OUTDryRappTemp = 19;

        public static object OUTEfEnergetica = 20;

        public static object OUTClasseRecu = 21;

        public static object OUTDP_Max = 22;

        public static object OUT_DryEta_bal_designT = 23;

        public static object OUT_DryEta_EN13053 = 24;

        public static object OUTBrinaStartTemp = 25;

        public static object OUTnoFrostQBP = 26;

        public static object OUTnoFrostMixTemp = 27;

        public static object OUTPrezzo = 28;

        public static object OUTCodSerie = 29;

        public static object OUTCodSpacing = 30;

        public static object OUTLunghTotale   = 31;

        public static object OUTAltezzaRecup  = 32;

        public static object OUTLunghAlettata = 33;

        /// <summary>
        /// The three bypass result slots, 34 to 36, have HR counterparts further down at 64 to 66.
        /// </summary>
        public static object OUTLunghByPass  = 34;

        public static object OUTVeloByPass  = 35;

        public static object OUTDp_ByPass  = 36;

        public static object OUTAttuatori     = 37;

        public static object OUTTorque     = 38;

        public static object OUTFiancoSelected     = 39;

        public static object OUT_TaglioE     = 40;

        public static object OUTNumeroRecup     = 41;

        public static object OUTNumModul     = 42;

        public static object OUTPeso     = 43;

        public static object OUTPesoLordo     = 44;

        public static object OUTDiagonale     = 45;

        public static object OUTQuotaC     = 46;

        public static object OUTQuotaVSerranda     = 47;

        /// <summary>
        /// The five Serie-E measures fill 48 to 52 in the order H, B7, D, D3, B6.
        /// </summary>
        public static object OUTQuotaH_SerieE     = 48;

        public static object OUTQuotaB7_SerieE     = 49;

        public static object OUTQuotaD_SerieE     = 50;

        public static object OUTQuotaD3_SerieE     = 51;

        public static object OUTQuotaB6_SerieE     = 52;

        public static object DeliveryTime  = 53;

        public static object OUTEtaWet_QarDesignT   = 54;

        public static object OUTkModello = 55;

        public static object OUTExcessWater     = 56;

        public static object OUTOUTDP_diff_incr     = 57;
        
        public static object OUTOUTH2O_Spruzzata   = 58;

        public static object OUT_OACF     = 59;

        public static object OUT_EATR    = 60;

        public static object OUTLibero_XX = 61;

        /// <summary>
        /// OUT_Qr and OUT_Qe have second-calculation counterparts at 94 and 95.
        /// </summary>
        public static object OUT_Qr = 62;
        
        public static object OUT_Qe = 63;

        public static object OUTLunghByPassHR = 64;

        public static object OUTVeloByPassHR = 65;

        public static object OUTDp_ByPassHR = 66;

        public static object OUTLibero_22 = 67;

        public static object OUTLibero_23 = 68;

        public static object OUTLibero_24 = 69;


        // II - nd
        public static object SecondOUTTempAriaRinnovo = 70;

        public static object SecondOUTUmidRelRinnovo = 71;

        public static object SecondOUTVelocitaRinnovo = 72;

        public static object SecondOUTDPrinnovo = 73;

        public static object SecondOUTDPr_std = 74;

        public static object SecondOUTCondensaR = 75;

        public static object SecondOUTTempAriaEspulsa = 76;

        public static object SecondOUTUmidRelEspulsa = 77;

        public static object SecondOUTVelocitaEspulsa = 78;

        public static object SecondOUTDPespulsa = 79;

        public static object SecondOUTDPe_std = 80;

        public static object SecondOUTCondensaE = 81;

        public static object SecondOUTPotenza = 82;

        public static object SecondOUTRappTemp = 83;

        public static object SecondOUTRendimento = 84;

        public static object SecondOUTDryEta = 85;

        public static object SecondOUTDryRappTemp = 86;

        public static object SecondOUT_DryEta_EN13053 = 87;

        public static object SecondOUT_DryEta_bal_designT = 88;

        public static object SecondOUTEtaWet_QarDesignT = 89;

        public static object SecondOUTPercSupBrinRinnovo = 90;

        public static object SecondOUTPercSupBrinEspulsa = 91;

        public static object SecondOUTLibero_2 = 92;
        
        public static object SecondOUTLibero_3 = 93;

        public static object SecondOUT_Qr = 94;
        
        public static object SecondOUT_Qe = 95;

        /// <summary>
        /// The mass and actual flow slots come after both blocks: the first calculation uses 96 to
        /// 101 and the second 102 to 107, in the same order (Qs mass, inlet, outlet, then Qe mass,
        /// inlet, outlet). Here the second slot is always the first plus 6.
        /// </summary>
        public static object OUT_Qs_mass = 96;

        public static object OUT_Qs_inlet_actual = 97;

        public static object OUT_Qs_outlet_actual = 98;

        public static object OUT_Qe_mass = 99;

        public static object OUT_Qe_inlet_actual = 100;

        public static object OUT_Qe_outlet_actual = 101;

        public static object SecondOUTQs_mass = 102;

        public static object SecondOUTQs_inlet_actual = 103;

        public static object SecondOUTQs_outlet_actual = 104;

        public static object SecondOUTQe_mass = 105;

        public static object SecondOUTQe_inlet_actual = 106;

        public static object SecondOUTQe_outlet_actual = 107;

        //Passo max consentito nel Modo Controllo
        // Vecchio modo uscite stile matrice 
        public static object MTX_100 = 100;
        public static object MTX_200 = 200;

        // Nuovo modo uscite stile array
        //W_X Uscita
        public static object OUT_Descri = 0;
        /// <summary>
        /// These array-style output slots start again from 0. They are a separate index list from
        /// the result slots above, even though the numbers overlap: OUT_NOME_VALUTA and
        /// OUTTempAriaRinnovo are both 1.
        /// </summary>
        public static object OUT_NOME_VALUTA = 1;
        //W_L	Versione Database Rotalib
        public static object OUT_VER_ROTALIB = 2;
        //W_Y Versione Database Recuperatore
        public static object OUT_VER_RECUBOX = 3;
        //W_Z Versione Database Selezione Materiale Plt
        public static object OUT_VER_PLT = 4;
        //W_W Versione Database Kling
        public static object OUT_VER_KLING = 5;
        //Numero tariffario noi salviamo per 01.07.2018 - 42
        public static object OUT_TARIFF_NUMBER = 6;
        public static object OUT_RESA = 7;

        public static object OUT_VALUTA_CPQ = 8;

        public static object OUT_LIBERO_1 = 7;
        public static object OUT_LIBERO_2 = 8;
        public static object OUT_LIBERO_3 = 9;
        public static object OUT_LIBERO_4 = 10;

        // Controllo Database		
        public static object DB_MATERIALE = 0;
        /// <summary>
        /// The database table selectors run 0 to 15 without gaps. The RECUBOX codes below use a
        /// different order, so a code from one list cannot be used as an index into the other.
        /// </summary>
        public static object DB_SERIE = 1;
        public static object DB_MODELLO = 2;
        public static object DB_PASSO = 3;
        public static object DB_TEMPERATURA = 4;
        public static object DB_BYPASS = 5;
        public static object DB_MODO_CALCOLO = 6; // Salvare in DBSQL e le uscite
        public static object DB_SERRANDEMATERIALE = 7;
        public static object DB_POSIZIONEPERNO = 8;
        public static object DB_CARATTERISTICHE_PERNO = 9;
        public static object DB_TELAIO = 10;
        public static object DB_FIANCHI = 11;
        public static object DB_COPRITESTA = 12;
        public static object DB_SIGILLATURA = 13;
        public static object DB_SIGILLANTE = 14;
        public static object DB_SERRANDERICIRCOLO = 15;

        // Per confronto con Tabella RECUBOX
        public static object RB_SERIE = 0;
        /// <summary>
        /// RB_SERIE and RB_MATERIALE swap the DB_ order (DB_SERIE is 1 and DB_MATERIALE 0). Model,
        /// spacing and temperature match at 2, 3 and 4. From RB_FIANCHI on the numbers diverge:
        /// DB_FIANCHI is 11 but RB_FIANCHI is 6.
        /// </summary>
        public static object RB_MATERIALE = 1;
        public static object RB_MODELLO = 2;
        public static object RB_PASSO = 3;
        public static object RB_TEMPERATURA = 4;
        public static object RB_SERRANDA = 5;
        public static object RB_FIANCHI = 6;
        public static object RB_COPRITESTA = 7;
        public static object RB_SIGILLATURA = 8;
    }
}
