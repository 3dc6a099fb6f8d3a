/*
 * Computes heat-recovery selections, prices and a flow search for callers that pass flat arrays.
 * CalcRecuInc is the main entry: it copies password, paths and numeric inputs from sInp and dInp
 * into the shared ModInterfaccia.dataInp. It then runs either the plate path (CalcPiastre, which
 * drives the PLT_CALCLib.Piastre object held in ModInterfaccia.IPLTCalc and fills rows through
 * AssettoOut) or the rotary path (CalcRotativi, which maps the ModInterfaccia_Rota.Sel_R and Sel_S
 * tables filled by SeleRota). These steps read and write static state, so CalcRecuInc and
 * TornaPortataUtile hold a system-wide named mutex for the whole run, and the setup order is input
 * copy, then commercial data, then library settings, then selection. CalcPrezzo and
 * CalcPrezzo_Multi price product codes from a client record or from a d_sc override array.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Threading;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic;

namespace RecuBox
{
    /// <summary>
    /// Instance state is only the mutex name and handle; the calculations read and write static
    /// members of ModInterfaccia and the other modules, which is why the public entry points that
    /// run a whole calculation serialize on the named mutex.
    /// </summary>
    public class CalcBox
    {

        /// <summary>
        /// Name of the operating-system mutex; the Global\ prefix makes it visible across sessions,
        /// so every process and every CalcBox instance that opens this name shares one lock.
        /// </summary>
        private readonly string mutexName;
        /// <summary>
        /// Created lazily by GetMutex and null until the first method that needs the lock calls it.
        /// </summary>
        private Mutex mutexObj;


        /// <summary>
        /// Only records the mutex name; no kernel object is opened here, so constructing a CalcBox
        /// cannot block or fail on the mutex.
        /// </summary>
        public CalcBox()
        {
            //multi-thread control
            mutexName = "Global\\CalcBoxMutex";
            mutexObj = null;
        }

        /// <summary>
        /// Double-checked lazy creation: the outer null test avoids taking the lock on later calls,
        /// and the inner test stops two threads that both saw null from creating two handles. The
        /// lock is on the CalcBox type, so it is shared by all instances even though each instance
        /// keeps its own handle. initiallyOwned false means creation does not acquire the mutex;
        /// callers must call WaitOne and later ReleaseMutex on the same thread, because a Mutex is
        /// owned by the thread that acquired it.
        /// </summary>
        private Mutex GetMutex()
        {
            if (mutexObj == null)
            {
                lock(typeof(CalcBox))
                {
                    if (mutexObj == null)
                    {
                        mutexObj = new Mutex(initiallyOwned:false, name: mutexName);
                    }
                }
            }
            return mutexObj;

        }


        /// <summary>
        /// Searches for the flow rate at which TrovaPortata's computed pressure drop lies within 10
        /// of DPtarget. It first resolves the plate code To_PLT with two table lookups, then moves
        /// Qinit in steps whose size depends on the remaining error. The result is the flow used in
        /// the last evaluation, whichever stop condition ended the search.
        /// </summary>
        public double TornaPortataUtile(int kserie, double kpasso, double luAle, double h_Aletta, double DPtarget, double Qinit)
        {
            //---Funzione per trovare la portata in base al DP target

            // globalize mutex (multi-process)
            GetMutex().WaitOne();
            // The try starts after the wait, so the finally releases only a mutex this thread
            // actually holds; the release also runs when a lookup or the library call throws.
            try
            {
            mdlFunctions.Init();
            double DPcalc; double DiffDP;
            int i;
            // Stays 0 when the second lookup returns null, and 0 is then passed to TrovaPortata as
            // the plate code.
            int To_PLT = 0;
            
            // Set on every pass of the loop below before the loop test reads it.
            bool FINE;
            // Stays empty when the first query returns null; the second query then searches for an
            // empty ID.
            string sIDaletta = "";
            // First lookup: the ID of the Geometria row whose To_PLT equals kserie and whose Tipo
            // is SERIE; only the first column of the first returned row is used.
            string SQL = $"SELECT ID FROM Geometria WHERE To_PLT = {Conversions.ToString(kserie)} AND Tipo = 'SERIE' ";
            string[][] Result = mdlFunctions.DB.ReadFromDB(SQL);
            if (Result != null)
                sIDaletta = Result[0][0];
            // Second lookup: the To_PLT of the GeoAletta row with that ID and fin height. Any
            // single quote in the ID is doubled so it stays inside the SQL string literal;
            // h_Aletta is inserted as text produced by Conversions.ToString.
            SQL = $"SELECT  To_PLT FROM GeoAletta WHERE ID = '{(sIDaletta ?? "").Replace("'", "''")}' AND H_Aletta =  {Conversions.ToString(h_Aletta)} ";
            Result = mdlFunctions.DB.ReadFromDB(SQL);
            if (Result != null)
                To_PLT = Conversions.ToInteger(Result[0][0]);

            // A fresh library instance is stored in the shared ModInterfaccia.IPLTCalc for the
            // loop and cleared afterwards; holding the mutex keeps other calls in this class from
            // replacing it meanwhile.
            ModInterfaccia.IPLTCalc = (PLT_CALCLib.Piastre)Activator.CreateInstance(typeof(PLT_CALCLib.Piastre));


            // A zero starting flow means no starting value was given; the search then starts at
            // 5000.
            if (Qinit == 0.0)
                Qinit = 5000.0;
            i = 0;
            // Each pass evaluates the pressure drop at Qinit, then either stops or moves Qinit. It
            // stops on a non-positive result, after more than 100 passes (at most 101 library
            // calls), at once for series 10 (a single evaluation), or when the error is 10 or
            // less.
            do
            {
                DPcalc = ModInterfaccia.IPLTCalc.TrovaPortata((short)To_PLT, (short)kserie, (short)Math.Round(kpasso), luAle, h_Aletta, Qinit);
                i = i + 1;
                // The non-short-circuit | is used on three side-effect-free comparisons, so the
                // outcome is the same as with ||.
                if (DPcalc <= 0.0 | i > 100 | kserie == 10) { FINE = true; }
                else
                {
                    DiffDP = Math.Abs(DPtarget - DPcalc);
                    if (DiffDP <= 10.0)
                    { FINE = true; }
                    else
                    {
                        FINE = false;
                        // The step size shrinks with the error: above 200 the flow moves 2500,
                        // above 100 it moves 1500, above 50 it moves 1000, otherwise 100. Example:
                        // Qinit 5000, DPtarget 300 and DPcalc 150 give DiffDP 150 and delta 1500,
                        // so the next pass tries 6500.
                        int delta;
                        if (DiffDP > 200.0) { delta = 2500; }
                        else if (DiffDP > 100.0) { delta = 1500; }
                        else if (DiffDP > 50.0) { delta = 1000; }
                        else { delta = 100; }
                        // A computed drop above the target means the flow is too high, so it is
                        // lowered; a drop below the target raises it. Only the sign of DPtarget -
                        // DPcalc is used here, because the size is already in delta.
                        if (DPtarget - DPcalc < 0.0) { Qinit = Qinit - delta; }
                        else { Qinit = Qinit + delta; }
                    }
                }
            } while (FINE == false);
            // Drops the shared reference once the search ends; the plate path of CalcRecuInc
            // creates its own instance.
            ModInterfaccia.IPLTCalc = null;

            // The connection is closed only when the shared flag says it is open; CalcRecuInc
            // clears that flag at its own start.
            if (ModConst.DB_APERTO)
                mdlFunctions.DB.CloseConnection();


            // After a tolerance stop this is the flow that produced the accepted DPcalc; after any
            // other stop it is still the last flow evaluated, not a further adjusted one.
            return Qinit;
            }
            finally
            {
                // globalize mutex (multi-process)
                GetMutex().ReleaseMutex();
            }

        }


        /// <summary>
        /// Runs the evaporative (IEC) calculation with the inlet conditions and standard flows in
        /// dataInp, the geometry of library index 0, and writes into row 0 of dOut. It needs
        /// ModInterfaccia.IPLTCalc to hold a finished selection, so it only makes sense after
        /// Selezione, AssettoOut and the sort in CalcPiastre. It returns the CalcIEC code, which
        /// CalcPiastre maps to its own result values.
        /// </summary>
        public int CalcoloEvaporativo(ref double[,] dOut)
        {
            //---Calcolo evaporativo (Umidificatori adiabatici / isotermici)

            double sTrt = 0.0, sTet = 0.0, sUed = 0.0, sUmd = 0.0, sRend = 0.0, sQevap = 0.0, sExcess = 0.0, sH2O = 0.0, sRappT = 0.0;
            int j;
            // Pressure in atmospheres, 760 mmHg being one atmosphere; for example iPmmHg 745 gives
            // about 0.980.
            double ATMO = ModInterfaccia.dataInp.iPmmHg / 760.0;
            double Trt = ModInterfaccia.dataInp.TempAriaRinnovoIN;
            double Urt = ModInterfaccia.dataInp.UmidRelRinnovoIN;
            double TETE = ModInterfaccia.dataInp.TempAriaEspulsaIN;
            double Uret = ModInterfaccia.dataInp.UmidRelEspulsaIN;

            double setPointT, setPointU;
            int cSetPoint = 0;
            // TipoCalc_IEC 1 makes InpuCalc_IEC a temperature set point with cSetPoint 0; any
            // other value makes it a humidity set point with cSetPoint 1, and the unused set point
            // is passed as 0.
            if (ModInterfaccia.dataInp.TipoCalc_IEC == 1)
            {
                setPointT = ModInterfaccia.dataInp.InpuCalc_IEC;
                setPointU = 0.0;
            }
            else
            {
                setPointT = 0.0;
                setPointU = ModInterfaccia.dataInp.InpuCalc_IEC;
                cSetPoint = 1;
            }

            // Geometry, pitch, unit count and dry efficiencies come from index 0 of the current
            // library selection; the fin length is rounded with Round_PerDifetto as in AssettoOut.
            double AltMod = ModInterfaccia.IPLTCalc.ProfonditaModelloScelto(0);
            double LAle = ModServ.Round_PerDifetto(ModInterfaccia.IPLTCalc.get_LunghezzaAlettata(0));
            double passo = ModInterfaccia.IPLTCalc.P_mm;
            double AltAle = ModInterfaccia.IPLTCalc.AltezzaModelloScelto(0);
            double Dout = ModInterfaccia.IPLTCalc.QuotaD(0);
            int nApp = ModInterfaccia.IPLTCalc.NrApp_AHU;
            double Qar = ModInterfaccia.dataInp.iQar;
            double Qae = ModInterfaccia.dataInp.iQae;
            double EtaDryBalT = ModInterfaccia.IPLTCalc.get_Calc_DryEta_bal_designT(0);
            double EtaDryBalQ = ModInterfaccia.IPLTCalc.Eta_dry_Qae_bal;
            int CtrlModDef = 5; //eta w a T_max
            // Results come back through the ref arguments; the return code decides which of them
            // are copied into dOut.
            int ret = ModInterfaccia.CalcIEC(ATMO, Trt, Urt, TETE, Uret, setPointT, setPointU, cSetPoint, AltMod, LAle, passo, AltAle, Dout, nApp, Qar, Qae, EtaDryBalT, EtaDryBalQ, CtrlModDef, 1, ref sTrt, ref sTet, ref sUed, ref sUmd, ref sRend, ref sQevap, ref sExcess, ref sH2O, ref sRappT);
            j = ret;
            int To_Index = 0;
            // Success writes all nine results into row 0 only, overwriting the values the plate
            // calculation left in those columns.
            if (ret == 0)
            {
                dOut[To_Index, Conversions.ToInteger(ModConst.OUTTempAriaEspulsa)] = sTet;
                dOut[To_Index, Conversions.ToInteger(ModConst.OUTUmidRelEspulsa)] = sUed;
                dOut[To_Index, Conversions.ToInteger(ModConst.OUTTempAriaRinnovo)] = sTrt;
                dOut[To_Index, Conversions.ToInteger(ModConst.OUTUmidRelRinnovo)] = sUmd;
                dOut[To_Index, Conversions.ToInteger(ModConst.OUTPotenza)] = sQevap;
                dOut[To_Index, Conversions.ToInteger(ModConst.OUTRendimento)] = sRend;
                dOut[To_Index, Conversions.ToInteger(ModConst.OUTRappTemp)] = sRappT;
                dOut[To_Index, Conversions.ToInteger(ModConst.OUTExcessWater)] = sExcess;
                dOut[To_Index, Conversions.ToInteger(ModConst.OUTOUTH2O_Spruzzata)] = sH2O;
            }
            else
            {
                // On any error the nine columns are cleared first, so no values from the plate
                // calculation remain; a few codes then restore one value.
                dOut[To_Index, Conversions.ToInteger(ModConst.OUTTempAriaEspulsa)] = 0.0;
                dOut[To_Index, Conversions.ToInteger(ModConst.OUTUmidRelEspulsa)] = 0.0;
                dOut[To_Index, Conversions.ToInteger(ModConst.OUTTempAriaRinnovo)] = 0.0;
                dOut[To_Index, Conversions.ToInteger(ModConst.OUTUmidRelRinnovo)] = 0.0;
                dOut[To_Index, Conversions.ToInteger(ModConst.OUTPotenza)] = 0.0;
                dOut[To_Index, Conversions.ToInteger(ModConst.OUTRendimento)] = 0.0;
                dOut[To_Index, Conversions.ToInteger(ModConst.OUTRappTemp)] = 0.0;
                dOut[To_Index, Conversions.ToInteger(ModConst.OUTExcessWater)] = 0.0;
                dOut[To_Index, Conversions.ToInteger(ModConst.OUTOUTH2O_Spruzzata)] = 0.0;
                switch (ret)
                {
                    // Codes 1 and 2 keep sH2O in the OUTOUTH2O_Spruzzata column; CalcPiastre
                    // reports them as ERR_H2O_MAX and ERR_H2O_MIN.
                    case 1:
                    case 2:
                        {
                            dOut[To_Index, Conversions.ToInteger(ModConst.OUTOUTH2O_Spruzzata)] = sH2O;
                            break;
                        }
                    // Codes 5 and 6, reported by CalcPiastre as set-point errors, write sTrt less
                    // 0.1 into the OUTTempAriaRinnovo column; for example sTrt 18.0 is written as
                    // 17.9.
                    case 5:
                    case 6:
                        {
                            dOut[To_Index, Conversions.ToInteger(ModConst.OUTTempAriaRinnovo)] = sTrt - 0.1;
                            break;
                        }
                }
            }
            // j is a copy of ret, so the caller receives the raw CalcIEC code, including codes
            // without a case above, whose columns stay cleared.
            return j;
        }


        /// <summary>
        /// Pass-through to the rotary module: OACF and EATR are filled by reference and the
        /// module's return value is handed back as an object.
        /// </summary>
        public object Calc_OACF_EATR(double Dia_mm, double Qr, double DP, int Rpm, int kPurge, ref double OACF, ref double EATR)
        {
            return ModInterfaccia_Rota.Torna_OACF_EATR(Dia_mm, Qr, DP, Rpm, kPurge, ref OACF, ref EATR);
        }


        /// <summary>
        /// Prices each code in MtxSigla with CalcPrezzo and collects one row per code in CalOut, so
        /// the row index equals the input index. Rows for empty codes stay null. Only columns 0 to
        /// 4 are written: trimmed description, rounded price, client name, currency name and the
        /// status code.
        /// </summary>
        public int CalcPrezzo_Multi(string[] MtxSigla, string sPassWord, string sPat, double[] d_sc, ref string[,] CalOut)
        {
            int To_Index = 0;
            string sSigla, sclie, sValuta, sOut;
            double dPrice = 0.0;
            int nValuta = 0, ret;
            int N = MtxSigla.Length;
            // Replaces whatever array the caller passed; the extra last row and columns 5 to 10
            // stay null.
            CalOut = new string[N + 1, 11];
            int i;
            var loopTo = N - 1;
            for (i = 0; i <= loopTo; i++)
            {
                sclie = "";
                sValuta = "";
                sOut = "";
                sSigla = MtxSigla[i];
                // Empty entries skip CalcPrezzo; a null entry is skipped too, because the VB
                // string comparison treats null as an empty string.
                if (Operators.CompareString(sSigla, "", false) != 0)
                {
                    // CalcPrezzo resets sclie, sValuta, dPrice and sOut at its start, so values
                    // from the previous code do not carry over; nValuta is only written on its
                    // success path.
                    ret = CalcPrezzo(sPassWord, sPat, sSigla, d_sc, ref sclie, ref sValuta, ref nValuta, ref dPrice, ref sOut);
                    CalOut[i, 0] = Strings.Trim(sOut);
                    // Rounded to whole units with Math.Round, which rounds halves to even: 1234.5
                    // becomes 1234 and 1235.5 becomes 1236.
                    CalOut[i, 1] = Conversions.ToString(Math.Round(dPrice, 0));
                    CalOut[i, 2] = sclie;
                    CalOut[i, 3] = sValuta;
                    // The status code lets the caller tell a priced row from CalcPrezzo's own
                    // codes 2, 3 and 4.
                    CalOut[i, 4] = Conversions.ToString(ret);
                }
            }
            // After the loop i equals N, so the method returns the number of input codes whether
            // or not they were priced.
            To_Index = i;
            return To_Index;
        }


        /// <summary>
        /// Prices one product code. The commercial terms come from the client record checked by
        /// VerificaPassword or, when d_sc[21] is 9999, directly from d_sc. The code is normalized,
        /// classified as rotary or plate from its first character, checked for length and passed to
        /// ModCalcPrice. It returns 2 when the password check fails, 3 when the code is too short,
        /// 4 for the RRU, RRS and RRT prefixes, otherwise the ModCalcPrice result.
        /// </summary>
        public int CalcPrezzo(string sPassWord, string sPat, string sSigla, double[] d_sc, ref string sclie, ref string sValuta, ref int nValuta, ref double dPrice, ref string sOut)
        {
            
            bool ktclie = true;
            bool ForzaPassWord = false;

            // Resets the shared address mode and client path on every call, so a path set by an
            // earlier call is not reused when sPat is empty.
            ModInterfaccia.dataInp.ForAdr = 0;
            ModInterfaccia.dataInp.PathClie = "";
            ModInterfaccia.dataInp.Password = Strings.Trim(sPassWord);

            sclie = "";
            sValuta = "";
            dPrice = 0.0;
            int To_Index = 0;
            sOut = "";

            // 9999 in d_sc[21] selects the override path: no password check, and the terms are
            // read from d_sc[0] (kMktArch), [1] (dGruppo), [2] (currency code), [3] (dSconto) and
            // [22] (dResa).
            if (d_sc[21] == 9999)
            {
                ForzaPassWord = true;
                ktclie = true;
            }
            if (!ForzaPassWord)
            {
                // A non-empty sPat selects address mode 1 with that path, the same pairing
                // CalcRecuInc builds from sInp[1] and sInp[2].
                if (Operators.CompareString(sPat, "", false) != 0)
                {
                    ModInterfaccia.dataInp.ForAdr = 1;
                    ModInterfaccia.dataInp.PathClie = Strings.Trim(sPat);
                }
                // Only this call can make ktclie false; the override path always goes on to
                // pricing.
                ktclie = ModPassServ.VerificaPassword();
            }

            if (ktclie)
            {
                double dGruppo, dSconto, dCambio, dTasso;
                int kMktArch;
                double dResa;
                if (!ForzaPassWord)
                {
                    sclie = ModInterfaccia.CliePass.RagioneSociale;
                    sValuta = ModServ.NomeValutaCPQ(ModInterfaccia.CliePass.Valuta);
                    nValuta = ModInterfaccia.CliePass.Valuta;
                    dGruppo = ModInterfaccia.CliePass.CodGr;
                    dSconto = ModInterfaccia.CliePass.Moltiplicatore;
                    kMktArch = ModInterfaccia.CliePass.NumeMktArch;
                    dResa = ModInterfaccia.CliePass.C_Trasporto;
                }
                else
                {
                    dGruppo = d_sc[1];
                    dSconto = d_sc[3];
                    // The integer terms are rounded with Math.Round before conversion, so a d_sc
                    // value of 2.5 gives 2 and 3.5 gives 4.
                    kMktArch = Conversions.ToInteger(Math.Round(d_sc[0]));
                    sValuta = ModServ.NomeValutaCPQ(Conversions.ToInteger(Math.Round(d_sc[2])));
                    nValuta = Conversions.ToInteger(Math.Round(d_sc[2]));
                    dResa = d_sc[22];
                }
                // The exchange factor and the transport factor are computed once and handed to
                // ModCalcPrice; dTasso depends on both the rounded dResa code and the group.
                dCambio = ModServ.TornaCambio(nValuta);
                dTasso = ModServ.TornaFattoreTrasporto(Conversions.ToInteger(Math.Round(dResa)), dGruppo);
                // After ToglieSpazi the code is upper-cased, so a lower-case r in first position
                // is still recognized as rotary.
                string sSiglaUpper = ModCalcPrice.ToglieSpazi(sSigla);
                string sSiglaPart = Strings.StrConv(sSiglaUpper, VbStrConv.Uppercase);
                string firstChar = Strings.Left(sSiglaPart, 1);
                // nLen is the length before any prefix is removed, and the length checks below use
                // it even after two characters have been dropped.
                int nLen = Strings.Len(sSiglaPart);
                int type;
                int m_iNumeroRecu = 0;
                // A leading digit means a rotary code prefixed by a unit count: the digit becomes
                // m_iNumeroRecu and the first two characters are dropped. Example: a code starting
                // with 2 and one more character keeps the count 2 and is priced from its third
                // character on.
                if (Versioned.IsNumeric(firstChar))
                {
                    type = Conversions.ToInteger(ModConst.CALC_ROTA);
                    m_iNumeroRecu = Conversions.ToInteger(Math.Round(Conversion.Val(firstChar)));
                    sSiglaPart = Strings.Right(sSiglaPart, nLen - 2);
                }
                else if (Operators.CompareString(firstChar, "R", false) == 0)
                {
                    // A leading R is a rotary code with an implicit count of 1, priced as written.
                    type = Conversions.ToInteger(ModConst.CALC_ROTA);
                    m_iNumeroRecu = 1;
                }
                else
                {
                    // Any other first character sends the code down the CALC_PIASTRE path.
                    type = Conversions.ToInteger(ModConst.CALC_PIASTRE);
                }

                // The type is boxed so the VB late-bound comparison with ModConst.CALC_ROTA can be
                // used; that comparison checks values, not references.
                object sigla = type;
                if (Operators.ConditionalCompareObjectEqual(sigla, ModConst.CALC_ROTA, false))
                {
                    string SiglaOrigROTARotEXCO2AL = Strings.Left(sSiglaPart, 3);
                    // These three prefixes return code 4 before any length check or price lookup.
                    if (Operators.CompareString(SiglaOrigROTARotEXCO2AL, "RRU", false) == 0 |
                        Operators.CompareString(SiglaOrigROTARotEXCO2AL, "RRS", false) == 0 |
                        Operators.CompareString(SiglaOrigROTARotEXCO2AL, "RRT", false) == 0)
                    {
                        To_Index = 4;
                    }
                    else if (nLen >= 12)
                        To_Index = ModCalcPrice.CalcPrezzoRotativo(m_iNumeroRecu, kMktArch, sSiglaPart, Conversions.ToInteger(Math.Round(dGruppo)), dSconto, d_sc, dTasso, dCambio, ref dPrice, ref sOut);
                    else
                        To_Index = 3;
                }
                else if (nLen > 13)
                {
                    // Plate codes need more than 13 characters and rotary codes at least 12. The
                    // plate price is then scaled by exchange and transport here, e.g. 1000 × 1.1 ×
                    // (1 + 0.05) = 1155; the rotary path passes dCambio and dTasso into
                    // CalcPrezzoRotativo and nothing is applied after it.
                    To_Index = ModCalcPrice.CalcPrezzoPiastra(sSiglaPart, Conversions.ToInteger(Math.Round(dGruppo)), dSconto, d_sc, dTasso, dCambio, ref dPrice, ref sOut);
                    dPrice = dPrice * dCambio * (1.0 + dTasso);
                }
                else
                {
                    // Plate codes of 13 characters or fewer get code 3, the same as short rotary
                    // codes.
                    To_Index = 3;
                }
            }
            else
            {
                // Password check failed: code 2, with sclie, sValuta and dPrice left as reset
                // above.
                To_Index = 2;
            }
            return To_Index;
        }


        /// <summary>
        /// Main selection entry. sInp carries [0] password, [1] address mode, [2] client path, [3]
        /// log directory, [4] the strKling value used with the fixed password and [5] a log tag;
        /// dInp carries the numeric inputs, with dInp[0] choosing plate or rotary. The named mutex
        /// is held for the whole run because the stages share ModInterfaccia state. It returns the
        /// number of results or an error code, and the calculation paths may replace dOut and
        /// sSigla.
        /// </summary>
        public int CalcRecuInc(string[] sInp, double[] dInp, ref double[,] dOut, ref string[,] sSigla)
        {
            int To_Index = 0;
            try
            {
                // globalize mutex (multi-process)
                GetMutex().WaitOne();
                // Cleared first so a flag left by an earlier run does not trigger the close below
                // unless something in this run sets it again.
                ModConst.DB_APERTO = false;
                bool okPasw = true;
                bool OkLog = false;
                To_Index = 0;
                ModInterfaccia.dataInp.Password = sInp[0];
                // sInp[1] must be numeric text, because Conversions.ToInteger throws on anything
                // else; the finally still releases the mutex.
                ModInterfaccia.dataInp.ForAdr = Conversions.ToInteger(sInp[1]);
                ModInterfaccia.dataInp.PathClie = "";
                ModInterfaccia.dataInp.PathLog = "";
                if (ModInterfaccia.dataInp.ForAdr == 1)
                    ModInterfaccia.dataInp.PathClie = sInp[2];
                // Logging is on only when sInp[3] is neither empty nor "0"; that text is then the
                // log directory.
                if (Operators.CompareString(sInp[3], "", false) != 0)
                {
                    if (Operators.CompareString(sInp[3], "0", false) != 0)
                    {
                        ModInterfaccia.dataInp.PathLog = sInp[3];
                        OkLog = true;
                    }
                }

                // dInp[0] picks the path: it is compared with ModConst.CALC_PIASTRE, and any other
                // value takes the rotary branches below.
                ModInterfaccia.dataInp.PLT_ROTA = Conversions.ToInteger(Math.Round(dInp[0]));

                // Only the plate path uses the PLT_CALCLib object; it is created before the
                // password check and cleared after CalcPiastre.
                if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.PLT_ROTA, ModConst.CALC_PIASTRE, false))
                    ModInterfaccia.IPLTCalc = (PLT_CALCLib.Piastre)Activator.CreateInstance(typeof(PLT_CALCLib.Piastre));



                // The fixed password literal skips VerificaPassword and takes its commercial data
                // from dInp later; any other value must pass VerificaPassword, and later steps
                // read the client terms from ModInterfaccia.CliePass.
                if (Operators.CompareString(ModInterfaccia.dataInp.Password, "0PL-AB-LR", false) != 0)
                    okPasw = ModPassServ.VerificaPassword();

                if (!okPasw)
                    To_Index = Conversions.ToInteger(ModServ.ERR_NO_PASW);
                else
                {
                    if (Operators.CompareString(ModInterfaccia.dataInp.Password, "0PL-AB-LR", false) != 0)  // se non sono io
                    {
                        // Writes into the caller's dInp[50] before AssettoInputDaMatrice reads it,
                        // so for client calls the UtenteUsa setting comes from the Perm_2
                        // permission, not from what the caller passed; the change is visible to
                        // the caller afterwards.
                        dInp[50] = 0;                                 // COD_NOT_FOR_AHRI
                        if (ModInterfaccia.CliePass.Perm_2)
                            dInp[50] = Conversions.ToDouble(ModConst.COD_FOR_AHRI);
                        ModInterfaccia.dataInp.Descri_Porto = ModServ.TornaDescriResa(ModInterfaccia.CliePass.Resa);
                        ModInterfaccia.dataInp.dTrasporto = ModInterfaccia.CliePass.C_Trasporto;
                    }

                    // Copies the numeric inputs into dataInp; it must run before the commercial
                    // setup and the calculation, which read those fields.
                    AssettoInputDaMatrice(dInp, ModInterfaccia.dataInp.PLT_ROTA);

                    // For client calls ControlloInput can report an invalid input through To_Index
                    // and false; the calculation is then skipped and that code returned. The fixed
                    // password skips this check.
                    if (Operators.CompareString(ModInterfaccia.dataInp.Password, "0PL-AB-LR", false) != 0)
                        okPasw = ModServ.ControlloInput(ModInterfaccia.dataInp.PLT_ROTA, ref To_Index);

                    if (okPasw)
                    {
                        // Commercial data: the fixed password reads it from dInp, client calls
                        // copy it from CliePass, with separate plate and rotary variants.
                        if (Operators.CompareString(ModInterfaccia.dataInp.Password, "0PL-AB-LR", false) == 0)
                            Assetto_DatiCommercialiMkt(dInp, ModInterfaccia.dataInp.PLT_ROTA);
                        else
                        {
                            if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.PLT_ROTA, ModConst.CALC_PIASTRE, false))
                                Assetto_DatiCommerciali();
                            else
                            {
                                Assetto_DatiCommercialiRota();
                            }
                        }

                        // Calcolo
                        if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.PLT_ROTA, ModConst.CALC_PIASTRE, false))
                        {
                            // CalcPiastre returns the result count or an error code; after it the
                            // shared library reference is cleared.
                            To_Index = CalcPiastre(ref dOut, ref sSigla);
                            ModInterfaccia.IPLTCalc = null;
                        }
                        else
                        {
                            string strKling;
                            // For client calls the strKling value is derived with XOREncryption
                            // from chiaveFileDat and the client's Telefax field; with the fixed
                            // password it is taken as given from sInp[4].
                            if (Operators.CompareString(ModInterfaccia.dataInp.Password, "0PL-AB-LR", false) != 0)
                                strKling = Strings.Trim(ModPassServ.XOREncryption(Conversions.ToString(ModInterfaccia.chiaveFileDat), ModInterfaccia.CliePass.Telefax));
                            else
                            {
                                strKling = sInp[4];
                            }

                            To_Index = CalcRotativi(strKling, ref dOut, ref sSigla);

                        }
                    }
                }
                // Runs after either path and also after a failed password or input check.
                if (ModConst.DB_APERTO)
                    mdlFunctions.DB.CloseConnection();

                // The client log runs before the CPQ log: it zeroes commercial slots in dInp,
                // which the CPQ log then refills for client calls.
                if (OkLog)
                    AttivoFile_LogClie(okPasw, ModInterfaccia.dataInp.PathLog, To_Index, dInp, sInp, dOut, sSigla);


                // sInp[5] is read on every call, so sInp needs at least six elements; only an
                // exact match with the fixed tag enables the second log.
                if (Operators.CompareString(sInp[5], "CPQ_2024", false) == 0)
                    AttivoFileLog_CPQ(okPasw, ModInterfaccia.dataInp.PathLog, To_Index, dInp, sInp, dOut, sSigla);
            }
            finally
            {
                // globalize mutex (multi-process)
                GetMutex().ReleaseMutex();
            }
            // To_Index is only returned on a normal exit; an exception propagates after the mutex
            // is released.
            return To_Index;
        }

        /// <summary>
        /// Writes the client log only when the password and input checks passed. For client calls
        /// slots 73 to 89 of dInp are zeroed first; the array is the caller's, so the zeros remain
        /// unless the CPQ log refills them.
        /// </summary>
        private void AttivoFile_LogClie(bool okGo, string DirLog, int Err, double[] dInp, string[] sInp, double[,] dOut, string[,] sSigla)
        {
            if (okGo)
            {
                if (Operators.CompareString(ModInterfaccia.dataInp.Password, "0PL-AB-LR", false) != 0)
                    Annullo_dInpCommerciali(ref dInp);

                ModServ.ScrivoLog(DirLog, Err, sInp, dInp, dOut, sSigla);
            }
        }

        /// <summary>
        /// Writes the second log whatever the check results were. With the fixed password the
        /// directory is forced to a Log folder under the application directory and dInp is logged
        /// as received; for client calls the commercial slots are first filled from CliePass in the
        /// plate or rotary layout.
        /// </summary>
        private void AttivoFileLog_CPQ(bool okGo, string DirLog, int Err, double[] dInp, string[] sInp, double[,] dOut, string[,] sSigla)
        {
            if (Operators.CompareString(ModInterfaccia.dataInp.Password, "0PL-AB-LR", false) == 0)
                DirLog = RecuBox.My.MyProject.Application.Info.DirectoryPath + "\\Log\\";
            if (Operators.CompareString(ModInterfaccia.dataInp.Password, "0PL-AB-LR", false) != 0)
            {
                if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.PLT_ROTA, ModConst.CALC_PIASTRE, false))
                    Assetto_dInpCommercialiPia(ref dInp);
                else
                {
                    Assetto_dInpCommercialiRota(ref dInp);
                }
            }
            ModServ.ScrivoLog(DirLog, Err, sInp, dInp, dOut, sSigla);
        }




        /// <summary>
        /// Plate selection: configures the library from dataInp, applies the early rejection
        /// checks, runs Selezione, turns the results into rows with AssettoOut, sorts them, then
        /// optionally runs the second and the evaporative calculation on the sorted rows. It
        /// returns the kept row count or an error constant. dOut and sOut are only reallocated once
        /// the checks pass, so early errors write into the caller's arrays.
        /// </summary>
        private int CalcPiastre(ref double[,] dOut, ref string[,] sOut)
        {

            int NumRis = 0;
            int nOrd = 0;
            int nSecondo = 0;
            int nRecu;
            // Column count of dOut: MTX_100, or MTX_200 when Lung_Matrix is 1, which is also the
            // case in which AssettoOut fills the extra flow columns.
            int MTX = Conversions.ToInteger(ModConst.MTX_100);
            if (ModInterfaccia.dataInp.Lung_Matrix == 1)
                MTX = Conversions.ToInteger(ModConst.MTX_200);
            string geoNotEcono;
            string strSiglaF;
            bool Ok_Calc2Out;
            geoNotEcono = "";
            strSiglaF = "";
            // Fixed values given to the library on every plate run; Taglio starts at 0 and is
            // changed only for series E in verification.
            ModInterfaccia.IPLTCalc.clabpl = 11032013;
            ModInterfaccia.IPLTCalc.Taglio = 0;
            ModInterfaccia.dataInp.iTariffNumber = "8419.50.80";
            int SiglaOrigPiaLib1 = ModPassServ.RitornoRecord(ModInterfaccia.dataInp.Password);
            // SeleVeri chooses between selection and verification and may return a text in
            // strSiglaF. For client calls a non-empty text stops the run and is returned in
            // sOut[0, 1], so the caller's sOut needs at least one row and two columns.
            ModInterfaccia.IPLTCalc.SelezioneVerifica = (short)ModServ.SeleVeri(ref strSiglaF);
            if (Operators.CompareString(ModInterfaccia.dataInp.Password, "0PL-AB-LR", false) != 0)
                if (Operators.CompareString(strSiglaF, "", false) != 0)
                {
                    sOut[0, 1] = strSiglaF;
                    return Conversions.ToInteger(ModServ.ERR_NO_CALC);
                }

            // Common values first, then geometry: the geometry step calls Set_PLTForSele or
            // Set_PLTForVeri, and the latter clears limits that the common step has just set.
            Assetto_LibCalcValoComuni();
            Assetto_LibCalcGeometria();
            ModInterfaccia.IPLTCalc.PermessoCalcNoSerie = 1;
            // Verification checks the bypass length and returns the reason in sOut[0, 1].
            // Selection requires a positive DPmax and, when Check_SerraLatoEspulsa is true,
            // refuses a CodeTempRange of TEMP_V or higher with ERR_BP_EXP_PLASTIC.
            if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.IPLTCalc.SelezioneVerifica, ModConst.VERIFICA, false))
            {
                if (Operators.ConditionalCompareObjectEqual(ModCheck.VerificaLunghezzaBypass(ref geoNotEcono), ModServ.ERR_LUNG_BP, false))
                {
                    sOut[0, 1] = geoNotEcono;
                    return Conversions.ToInteger(ModServ.ERR_NO_CALC);
                }
            }
            else
            {
                if (ModInterfaccia.dataInp.DPmax <= 0.0)
                {
                    return Conversions.ToInteger(ModServ.ERRINPUT_DELTA_PMAX);
                }
                if (ModCheck.Check_SerraLatoEspulsa())
                    if (Operators.ConditionalCompareObjectGreaterEqual(ModInterfaccia.dataInp.CodeTempRange, ModConst.TEMP_V, false))
                    {
                        return Conversions.ToInteger(ModServ.ERR_BP_EXP_PLASTIC);
                    }
            }
            // When ControllaSpedizioneSeNonuplo returns false the result is ERR_SPED and Selezione
            // is not called.
            Ok_Calc2Out = ModCheck.ControllaSpedizioneSeNonuplo("");
            bool CodiceCliente = Ok_Calc2Out;
            if (!CodiceCliente)
                nRecu = Conversions.ToInteger(ModServ.ERR_SPED);
            else
            {
                // With OpzioneTV above TEL_TV, a k_FIANCO_LIBERO side choice in selection mode is
                // replaced by k_FIANCO_AE before selection.
                if (Operators.ConditionalCompareObjectGreater(ModInterfaccia.IPLTCalc.OpzioneTV, ModConst.TEL_TV, false))
                    if (Conversions.ToBoolean(Operators.AndObject(Operators.CompareObjectEqual(ModInterfaccia.IPLTCalc.OpzioneFiancoCliente, ModConst.k_FIANCO_LIBERO, false), Operators.CompareObjectEqual(ModInterfaccia.IPLTCalc.SelezioneVerifica, ModConst.SELEZIONE, false))))
                        ModInterfaccia.IPLTCalc.OpzioneFiancoCliente = Conversions.ToShort(ModConst.k_FIANCO_AE);

                if (Ok_Calc2Out)
                {
                    // Result arrays get one spare row beyond NumRis; sOut has 11 columns.
                    NumRis = ModInterfaccia.IPLTCalc.Selezione();
                    dOut = new double[NumRis + 1, MTX + 1];
                    sOut = new string[NumRis + 1, 11];
                }



                // Counts of 900 or more, and 0 or below, skip the output stage and are returned
                // unchanged through nRecu.
                if (NumRis > 0 & NumRis < 900)
                {
                    // AssettoOut may drop results and lowers NumRis to the number of rows it
                    // wrote.
                    AssettoOut(ref NumRis, ref dOut, ref sOut);
                    // Sort key: the price column when a price multiplier is set, otherwise the
                    // efficiency column; Ordina reports the resulting row count in nOrd, which
                    // replaces NumRis.
                    if (ModInterfaccia.IPLTCalc.MoltiplicatorePrezzi != 0.0)
                        Mod_ForOrdinamento.Ordina(Conversions.ToInteger(ModConst.OUTPrezzo), ref dOut, ref sOut, Conversions.ToInteger(ModConst.OUTPrezzo), NumRis, ref nOrd, false);
                    else
                    {
                        Mod_ForOrdinamento.Ordina(Conversions.ToInteger(ModConst.OUTRendimento), ref dOut, ref sOut, Conversions.ToInteger(ModConst.OUTRendimento), NumRis, ref nOrd, false);
                    }
                    NumRis = nOrd;
                    // The summer recalculation works on the sorted rows with the count from
                    // Ordina.
                    if (ModServ.GoSecondoCalcolo(ref nSecondo))
                        ModServ.RicalcoloEstate(NumRis, ref dOut);

                    // With Calc_IEC 1 only row 0 is completed: success sets the count to 1, and
                    // codes 1, 2, 5 and 6 replace the count with error constants. Other codes
                    // leave NumRis as it was.
                    if (ModInterfaccia.dataInp.Calc_IEC == 1)
                    {
                        switch (CalcoloEvaporativo(ref dOut))
                        {
                            case 0:
                                {
                                    NumRis = 1;
                                    break;
                                }
                            case 1:
                                {
                                    NumRis = Conversions.ToInteger(ModConst.ERR_H2O_MAX);
                                    break;
                                }
                            case 2:
                                {
                                    NumRis = Conversions.ToInteger(ModConst.ERR_H2O_MIN);
                                    break;
                                }
                            case 5:
                                {
                                    NumRis = Conversions.ToInteger(ModConst.ERR_SETPOINT_MIN);
                                    break;
                                }
                            case 6:
                                {
                                    NumRis = Conversions.ToInteger(ModConst.ERR_SETPOINT_MAX);
                                    break;
                                }
                        }
                    }

                }

                nRecu = NumRis;

            }

            // Holds ERR_SPED or the count or error code from the selection branch.
            return nRecu;
        }


        /// <summary>
        /// Plate layout of the client's commercial terms in dInp slots 71 to 89, written for the
        /// CPQ log; the same slot numbers are read by Assetto_DatiCommercialiMkt when the fixed
        /// password supplies terms for plates.
        /// </summary>
        private void Assetto_dInpCommercialiPia(ref double[] dInp)
        {
            dInp[71] = ModInterfaccia.CliePass.NumeMktArch;
            dInp[72] = ModInterfaccia.CliePass.Gruppo;
            dInp[73] = ModInterfaccia.CliePass.Valuta;
            dInp[74] = ModInterfaccia.CliePass.Moltiplica;  // Moltiplicatore Sconto
            dInp[75] = ModInterfaccia.CliePass.Sc_F_SL1;
            dInp[76] = ModInterfaccia.CliePass.Sc_F_SL2;
            dInp[77] = ModInterfaccia.CliePass.Sc_F_SL3;
            dInp[78] = ModInterfaccia.CliePass.Sc_Z_SL1;
            dInp[79] = ModInterfaccia.CliePass.Sc_Z_SL2;
            dInp[80] = ModInterfaccia.CliePass.Sc_Z_SL3;
            dInp[81] = ModInterfaccia.CliePass.Sc_A_SL1;
            dInp[82] = ModInterfaccia.CliePass.Sc_B_SL1;
            dInp[83] = ModInterfaccia.CliePass.Sc_E_SL1;
            dInp[84] = ModInterfaccia.CliePass.Sc_E_SL2;
            dInp[85] = ModInterfaccia.CliePass.Sc_E_SL2;
            dInp[86] = ModInterfaccia.CliePass.C_Trasporto;
            dInp[87] = ModInterfaccia.CliePass.Sc_X_SL1;
            dInp[88] = ModInterfaccia.CliePass.Sc_X_SL2;
            dInp[89] = ModInterfaccia.CliePass.Sc_X_SL3;
        }


        /// <summary>
        /// Zeroes slots 73 to 89 before the client log; slots 71 and 72 keep their values.
        /// </summary>
        private void Annullo_dInpCommerciali(ref double[] dInp)
        {
            
            dInp[73] = 0;
            dInp[74] = 0;
            dInp[75] = 0;
            dInp[76] = 0;
            dInp[77] = 0;
            dInp[78] = 0;
            dInp[79] = 0;
            dInp[80] = 0;
            dInp[81] = 0;
            dInp[82] = 0;
            dInp[83] = 0;
            dInp[84] = 0;
            dInp[85] = 0;
            dInp[86] = 0;
            dInp[87] = 0;
            dInp[88] = 0;
            dInp[89] = 0;
        }


        /// <summary>
        /// Rotary log layout: the terms start at slot 73, the WR, WS and WA discount pairs fill 77
        /// to 82, 86 carries C_Trasporto, and the other slots are set to 0.
        /// Assetto_DatiCommercialiMkt reads rotary input from a different layout starting at slot
        /// 71.
        /// </summary>
        private void Assetto_dInpCommercialiRota(ref double[] dInp)
        {
            dInp[73] = ModInterfaccia.CliePass.NumeMktArch;
            dInp[74] = ModInterfaccia.CliePass.Gruppo;
            dInp[75] = ModInterfaccia.CliePass.Valuta;
            dInp[76] = ModInterfaccia.CliePass.Moltiplica;  // Moltiplicatore Sconto
            dInp[77] = ModInterfaccia.CliePass.Sc_WR_SL1;
            dInp[78] = ModInterfaccia.CliePass.Sc_WR_SL2;
            dInp[79] = ModInterfaccia.CliePass.Sc_WS_SL1;
            dInp[80] = ModInterfaccia.CliePass.Sc_WS_SL2;
            dInp[81] = ModInterfaccia.CliePass.Sc_WA_SL1;
            dInp[82] = ModInterfaccia.CliePass.Sc_WA_SL2;
            dInp[83] = 0;
            dInp[84] = 0;
            dInp[85] = 0;
            dInp[86] = ModInterfaccia.CliePass.C_Trasporto;
            dInp[87] = 0;
            dInp[88] = 0;
            dInp[89] = 0;
        }

        /// <summary>
        /// Copies the client's terms into dataInp and the plate library: group, currency and
        /// transport, the per-series discounts, the price multiplier and the exchange and transport
        /// factors. ScontiDedicati runs before the discount fields of CliePass are read.
        /// </summary>
        private void Assetto_DatiCommerciali()
        {
            ModInterfaccia.dataInp.kGruppo = ModInterfaccia.CliePass.Gruppo;
            ModInterfaccia.dataInp.kClie = ModInterfaccia.CliePass.NumeMktArch;
            ModInterfaccia.dataInp.CodValuta = ModInterfaccia.CliePass.Valuta;
            ModInterfaccia.dataInp.dTrasporto = ModInterfaccia.CliePass.C_Trasporto;

            // Client calls pass 0 as the library's client code; only the fixed-password path sets
            // one, from dInp[71].
            ModInterfaccia.IPLTCalc.CodiceCliente = 0;
            ModInterfaccia.IPLTCalc.PermessoPassiEstesi = 1;
            ModInterfaccia.IPLTCalc.GruppoCommerciale = (short)ModInterfaccia.dataInp.kGruppo;
            // dTrasporto was set from CliePass.C_Trasporto in CalcRecuInc and is rounded to an
            // integer code here, so 2.6 becomes 3.
            var dCambio = ModServ.TornaCambio(ModInterfaccia.dataInp.CodValuta);
            var dTrasPorto = ModServ.TornaFattoreTrasporto(Conversions.ToInteger(Math.Round(ModInterfaccia.dataInp.dTrasporto)), ModInterfaccia.dataInp.kGruppo);
            ModServ.ScontiDedicati(ModInterfaccia.CliePass.NumeMktArch);
            ModInterfaccia.IPLTCalc.Sconto_F07_12 = ModInterfaccia.CliePass.Sc_F_SL1;

                ModInterfaccia.IPLTCalc.Sconto_F14_16 = ModInterfaccia.CliePass.Sc_F_SL2;
                ModInterfaccia.IPLTCalc.Sconto_F18_24 = ModInterfaccia.CliePass.Sc_F_SL3;
                ModInterfaccia.IPLTCalc.Sconto_Z07_12 = ModInterfaccia.CliePass.Sc_Z_SL1;
                ModInterfaccia.IPLTCalc.Sconto_Z14_17 = ModInterfaccia.CliePass.Sc_Z_SL2;
                ModInterfaccia.IPLTCalc.Sconto_Z18_24 = ModInterfaccia.CliePass.Sc_Z_SL3;
                ModInterfaccia.IPLTCalc.Sconto_A03_06 = ModInterfaccia.CliePass.Sc_A_SL1;
                ModInterfaccia.IPLTCalc.Sconto_B03_06 = ModInterfaccia.CliePass.Sc_B_SL1;
                ModInterfaccia.IPLTCalc.Sconto_E0706_1211 = ModInterfaccia.CliePass.Sc_E_SL1;
                ModInterfaccia.IPLTCalc.Sconto_E1413_1614 = ModInterfaccia.CliePass.Sc_E_SL2;
                ModInterfaccia.IPLTCalc.Sconto_E1816_2422 = ModInterfaccia.CliePass.Sc_E_SL2;
                ModInterfaccia.IPLTCalc.Sconto_XSlot1 = ModInterfaccia.CliePass.Sc_X_SL1;
                ModInterfaccia.IPLTCalc.Sconto_XSlot2 = ModInterfaccia.CliePass.Sc_X_SL2;
                ModInterfaccia.IPLTCalc.Sconto_XSlot3 = ModInterfaccia.CliePass.Sc_X_SL3;

                // The price multiplier chosen here also decides in CalcPiastre whether rows are
                // sorted by price or by efficiency.
                ModInterfaccia.IPLTCalc.MoltiplicatorePrezzi = ModInterfaccia.CliePass.Moltiplica;
                ModInterfaccia.IPLTCalc.f_cambio = dCambio;       // cambio
                ModInterfaccia.IPLTCalc.f_trsp = dTrasPorto;       // trasporto

        }


        /// <summary>
        /// Client terms for the rotary path are stored only in dataInp; CalcRotativi reads the
        /// multiplier, currency, group and the WR, WS and WA discounts from there.
        /// </summary>
        private void Assetto_DatiCommercialiRota()
        {
            ModInterfaccia.dataInp.kClie = ModInterfaccia.CliePass.NumeMktArch;
            ModInterfaccia.dataInp.kMolt = ModInterfaccia.CliePass.Moltiplica;
            ModInterfaccia.dataInp.kGruppo = ModInterfaccia.CliePass.Gruppo;
            ModInterfaccia.dataInp.CodValuta = ModInterfaccia.CliePass.Valuta;


            // Replaces the Rotary_PassoR value AssettoInputDaMatrice read from dInp[51]: for
            // client calls only the Calc_YY permission decides it, 1 when set and 0 otherwise.
            ModInterfaccia.dataInp.Rotary_PassoR = 0;
            if (ModInterfaccia.CliePass.Calc_YY)
                ModInterfaccia.dataInp.Rotary_PassoR = 1;

            var dCambio = ModServ.TornaCambio(ModInterfaccia.dataInp.CodValuta);
            var dTrasPorto = ModServ.TornaFattoreTrasporto(Conversions.ToInteger(Math.Round(ModInterfaccia.dataInp.dTrasporto)), ModInterfaccia.dataInp.kGruppo);
            ModInterfaccia.dataInp.kSc_WR_SL1 = ModInterfaccia.CliePass.Sc_WR_SL1;
            ModInterfaccia.dataInp.kSc_WR_SL2 = ModInterfaccia.CliePass.Sc_WR_SL2;
            ModInterfaccia.dataInp.kSc_WS_SL1 = ModInterfaccia.CliePass.Sc_WS_SL1;
            ModInterfaccia.dataInp.kSc_WS_SL2 = ModInterfaccia.CliePass.Sc_WS_SL2;
            ModInterfaccia.dataInp.kSc_WA_SL1 = ModInterfaccia.CliePass.Sc_WA_SL1;
            ModInterfaccia.dataInp.kSc_WA_SL2 = ModInterfaccia.CliePass.Sc_WA_SL2;


        }

        /// <summary>
        /// Fixed-password path: the terms come from dInp, with 71 client code, 72 group, 73
        /// currency, 74 multiplier and 86 transport. Plates also take the discount slots between 75
        /// and 89; rotary units take only the six WR, WS and WA discounts from 75 to 80.
        /// </summary>
        private void Assetto_DatiCommercialiMkt(double[] dInp, int TipoCalc)
        {
            ModInterfaccia.dataInp.kClie = Conversions.ToInteger(Math.Round(dInp[71]));
            ModInterfaccia.dataInp.kMolt = dInp[74];
            ModInterfaccia.dataInp.kGruppo = Conversions.ToInteger(Math.Round(dInp[72]));
            ModInterfaccia.dataInp.CodValuta = Conversions.ToInteger(Math.Round(dInp[73]));
            // Stored as the rounded integer, and the transport factor below is computed from that
            // rounded value.
            ModInterfaccia.dataInp.dTrasporto = Conversions.ToInteger(Math.Round(dInp[86]));
            var dCambio = ModServ.TornaCambio(ModInterfaccia.dataInp.CodValuta);
            var dTrasPorto = ModServ.TornaFattoreTrasporto(Conversions.ToInteger(Math.Round(ModInterfaccia.dataInp.dTrasporto)), ModInterfaccia.dataInp.kGruppo);
            // TipoCalc is the PLT_ROTA value; ScontiDedicati is called with the client code just
            // set on the library.
            if (Operators.ConditionalCompareObjectEqual(TipoCalc, ModConst.CALC_PIASTRE, false))
            {
                ModInterfaccia.IPLTCalc.CodiceCliente = (short)ModInterfaccia.dataInp.kClie;
                ModInterfaccia.IPLTCalc.PermessoPassiEstesi = 1;
                ModInterfaccia.IPLTCalc.GruppoCommerciale = (short)ModInterfaccia.dataInp.kGruppo;
                ModServ.ScontiDedicati(ModInterfaccia.IPLTCalc.CodiceCliente);
                ModInterfaccia.IPLTCalc.Sconto_F07_12 = dInp[75];
                ModInterfaccia.IPLTCalc.Sconto_F14_16 = dInp[76];
                ModInterfaccia.IPLTCalc.Sconto_F18_24 = dInp[77];
                ModInterfaccia.IPLTCalc.Sconto_Z07_12 = dInp[78];
                ModInterfaccia.IPLTCalc.Sconto_Z14_17 = dInp[79];
                ModInterfaccia.IPLTCalc.Sconto_Z18_24 = dInp[80];
                ModInterfaccia.IPLTCalc.Sconto_A03_06 = dInp[81];
                ModInterfaccia.IPLTCalc.Sconto_B03_06 = dInp[82];
                ModInterfaccia.IPLTCalc.Sconto_E0706_1211 = dInp[83];
                ModInterfaccia.IPLTCalc.Sconto_E1413_1614 = dInp[84];
                ModInterfaccia.IPLTCalc.Sconto_E1816_2422 = dInp[84];
                ModInterfaccia.IPLTCalc.Sconto_XSlot1 = dInp[87];
                ModInterfaccia.IPLTCalc.Sconto_XSlot2 = dInp[88];
                ModInterfaccia.IPLTCalc.Sconto_XSlot3 = dInp[89];

                ModInterfaccia.IPLTCalc.MoltiplicatorePrezzi = ModInterfaccia.dataInp.kMolt;
                ModInterfaccia.IPLTCalc.f_cambio = dCambio;       // cambio
                ModInterfaccia.IPLTCalc.f_trsp = dTrasPorto;       // trasporto
            }
            else
            {
                ModInterfaccia.dataInp.kSc_WR_SL1 = dInp[75];
                ModInterfaccia.dataInp.kSc_WR_SL2 = dInp[76];
                ModInterfaccia.dataInp.kSc_WS_SL1 = dInp[77];
                ModInterfaccia.dataInp.kSc_WS_SL2 = dInp[78];
                ModInterfaccia.dataInp.kSc_WA_SL1 = dInp[79];
                ModInterfaccia.dataInp.kSc_WA_SL2 = dInp[80];
            }
        }

        /// <summary>
        /// Passes limits, inlet conditions and flows to the library. SetPressAmb fills PAtm and the
        /// altitude and returns postoUmido, which AdeguoPortataStd uses to fill m_Qar and m_Qae for
        /// the first calculation; these are also stored in dataInp.iQar and iQae, where
        /// CalcoloEvaporativo and AssettoOut read them.
        /// </summary>
        private void Assetto_LibCalcValoComuni()
        {
            ModInterfaccia.IPLTCalc.MaxPerditaCaricoAmmessa = ModInterfaccia.dataInp.DPmax;
            ModInterfaccia.IPLTCalc.TipoRendimentoMin = (short)ModInterfaccia.dataInp.TipoRendimentoMinimo;
            ModInterfaccia.IPLTCalc.RendimentoMinimo = ModInterfaccia.dataInp.RendimentoMin;
            ModInterfaccia.IPLTCalc.TemperatureRange = (short)ModInterfaccia.dataInp.CodeTempRange;


            double m_Qar = 0, m_Qae = 0, PAtm = 0, Altitu = 0;
            double postoUmido;
            postoUmido = ModServ.SetPressAmb(ref PAtm, ref Altitu);
            ModServ.AdeguoPortataStd(Conversions.ToInteger(ModConst.PRIMO_CALCOLO), postoUmido, ref m_Qar, ref m_Qae);
            ModInterfaccia.dataInp.iQar = m_Qar;
            ModInterfaccia.dataInp.iQae = m_Qae;
            ModInterfaccia.IPLTCalc.PressioneAtmosferica = PAtm;
            ModInterfaccia.IPLTCalc.AltitudineSulMare = Altitu;

            ModInterfaccia.IPLTCalc.PortataAriaRinnovo = m_Qar;
            ModInterfaccia.IPLTCalc.TempInAriaRinnovo = ModInterfaccia.dataInp.TempAriaRinnovoIN;
            ModInterfaccia.IPLTCalc.UmidRelRinnovoIN = ModInterfaccia.dataInp.UmidRelRinnovoIN;
            ModInterfaccia.IPLTCalc.PortataAriaEspulsa = m_Qae;
            ModInterfaccia.IPLTCalc.TempInAriaEspulsa = ModInterfaccia.dataInp.TempAriaEspulsaIN;
            ModInterfaccia.IPLTCalc.UmidRelEspulsaIn = ModInterfaccia.dataInp.UmidRelEspulsaIN;

            ModInterfaccia.IPLTCalc.OrigineCliente = (short)ModInterfaccia.dataInp.UtenteUsa;
            ModInterfaccia.IPLTCalc.DP_diff_int = ModInterfaccia.dataInp.iDP_Diff;

        }

        /// <summary>
        /// Selection-mode settings: one unit in series, -12000 for LimiteLunghezzaEsterna when it
        /// is 0, and the AF option off both in the library and in dataInp.
        /// </summary>
        private void Set_PLTForSele()
        {
            ModInterfaccia.IPLTCalc.NumeroApparecchiInSerie = 1;
            if (ModInterfaccia.IPLTCalc.LimiteLunghezzaEsterna == 0.0)
                ModInterfaccia.IPLTCalc.LimiteLunghezzaEsterna = -12000;

            ModInterfaccia.IPLTCalc.Opz_AF = Conversions.ToShort(ModConst.OP_NO);
            ModInterfaccia.dataInp.OpzAF = Conversions.ToInteger(ModConst.OP_NO);

        }
        /// <summary>
        /// Verification-mode settings for a fixed model. Client calls get one unit in series for
        /// SINGOLO and DUE_SERIE and at least two otherwise. At the end the length, height,
        /// pressure-drop and efficiency limits are cleared, so the values set earlier by
        /// Assetto_LibCalcValoComuni and Assetto_LibCalcGeometria do not reach the library in this
        /// mode.
        /// </summary>
        private void Set_PLTForVeri()
        {
            ModInterfaccia.dataInp.iModelloScelto = ModCheck.TornoModelloFissato();

            ModInterfaccia.dataInp.TipoLunghezzaScelta = Conversions.ToInteger(ModConst.LUNG_EXT);

            //--Video Verifica--
            if (Operators.CompareString(ModInterfaccia.dataInp.Password, "0PL-AB-LR", false) != 0)
            {
                var ModoCalcolo = ModInterfaccia.dataInp.ModoCalcolo;
                if (Conversions.ToBoolean(Operators.OrObject(Operators.CompareObjectEqual(ModoCalcolo, ModConst.SINGOLO, false), Operators.CompareObjectEqual(ModoCalcolo, ModConst.DUE_SERIE, false))))
                    ModInterfaccia.dataInp.NumeroApparecchiInSerie = 1;
                else
                {
                    var NumeroApparecchiInSerie = ModInterfaccia.dataInp.NumeroApparecchiInSerie;
                    // Example: a mode other than SINGOLO or DUE_SERIE with 1 unit requested is
                    // raised to 2, while 3 stays 3.
                    if (NumeroApparecchiInSerie < 2)
                        ModInterfaccia.dataInp.NumeroApparecchiInSerie = 2;
                }
            }

            ModInterfaccia.IPLTCalc.NumeroApparecchiInSerie = (short)ModInterfaccia.dataInp.NumeroApparecchiInSerie;
            ModInterfaccia.IPLTCalc.LunghezzaScelta = ModInterfaccia.dataInp.LunghezzaScelta;
            // Series A above model MOD_A06 is switched to series B with pitch PASSO_R on the
            // library only; dataInp.Serie keeps series A.
            if (Conversions.ToBoolean(Operators.AndObject(Operators.CompareObjectGreater(ModInterfaccia.dataInp.iModelloScelto, ModConst.MOD_A06, false), Operators.CompareObjectEqual(ModInterfaccia.dataInp.Serie, ModConst.SERIE_A, false))))
            {
                ModInterfaccia.IPLTCalc.SerieScelta = Conversions.ToShort(ModConst.SERIE_B);
                ModInterfaccia.IPLTCalc.CodiceDelPassoScelto = Conversions.ToShort(ModConst.PASSO_R);
            }

            ModInterfaccia.IPLTCalc.ModelloScelto = (short)ModInterfaccia.dataInp.iModelloScelto;
            ModInterfaccia.IPLTCalc.TipoLunghezzaScelta = (short)ModInterfaccia.dataInp.TipoLunghezzaScelta;

            // Standard Serie z (oltre R) con Min altezza
            if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.IPLTCalc.SerieScelta, ModConst.SERIE_B, false))
                if (ModServ.Is_SerieZ(ModInterfaccia.IPLTCalc.ModelloScelto, ModInterfaccia.IPLTCalc.CodiceDelPassoScelto, ModInterfaccia.IPLTCalc.ApparecchiModulari))
                    ModInterfaccia.IPLTCalc.SerieScelta = Conversions.ToShort(ModConst.SERIE_Z);

            ModInterfaccia.IPLTCalc.DeltaLungh = 1;
            ModInterfaccia.IPLTCalc.LimiteAltezzaRecuperatore = 0;
            ModInterfaccia.IPLTCalc.LimiteLunghezzaEsterna = 0;
            ModInterfaccia.IPLTCalc.MaxPerditaCaricoAmmessa = 0;
            ModInterfaccia.IPLTCalc.RendimentoMinimo = 0;
            ModInterfaccia.IPLTCalc.TipoRendimentoMin = 0;
            ModInterfaccia.IPLTCalc.Precision = 0;

            ModInterfaccia.IPLTCalc.ModoCalcolo = (short)ModInterfaccia.dataInp.ModoCalcolo;
        }


        /// <summary>
        /// Copies geometry, options, bypass and damper settings from dataInp to the library, then
        /// applies the mode-specific settings and the series A and E rules. It must run after
        /// Assetto_LibCalcValoComuni, because Set_PLTForVeri clears limits that method set.
        /// </summary>
        private void Assetto_LibCalcGeometria()
        {

            ModInterfaccia.dataInp.iTaglio_E = 0;
            ModInterfaccia.IPLTCalc.ApparecchiModulari = 0;
            ModInterfaccia.IPLTCalc.NumeroDiSerrande = 0;
            ModInterfaccia.IPLTCalc.IsWesp = 1;
            // Safety factors outside -50..50 become 0: 60 becomes 0, -20 stays -20.
            if (ModInterfaccia.dataInp.FattoreSicurezza >= -50 & ModInterfaccia.dataInp.FattoreSicurezza <= 50)
                ModInterfaccia.IPLTCalc.SafetyFactor = ModInterfaccia.dataInp.FattoreSicurezza;
            else
            {
                ModInterfaccia.IPLTCalc.SafetyFactor = 0;
            }

            // Any StepCento other than 1 gives the DELTA_50 step.
            if (ModInterfaccia.dataInp.StepCento == 1) // step 100 mm
                ModInterfaccia.IPLTCalc.DeltaLungh = Conversions.ToShort(ModConst.DELTA_100);
            else
            {
                ModInterfaccia.IPLTCalc.DeltaLungh = Conversions.ToShort(ModConst.DELTA_50);
            }

            ModInterfaccia.IPLTCalc.SerieScelta = (short)ModInterfaccia.dataInp.Serie;
            ModInterfaccia.IPLTCalc.Materiale = (short)ModInterfaccia.dataInp.materiale;
            ModInterfaccia.IPLTCalc.CodiceDelPassoScelto = (short)ModInterfaccia.dataInp.Passo;

            //Limiti
            //-Aletta-
            ModInterfaccia.dataInp.LunghezzaScelta = ModInterfaccia.dataInp.LunghezzaEsterna;
            // The chosen length is taken from the external length, and the same value is also sent
            // as the length limit.
            ModInterfaccia.IPLTCalc.TipoLunghezzaScelta = (short)ModInterfaccia.dataInp.TipoLunghezzaScelta;
            ModInterfaccia.IPLTCalc.LimiteLunghezzaEsterna = ModInterfaccia.dataInp.LunghezzaEsterna;
            ModInterfaccia.IPLTCalc.LunghezzaScelta = ModInterfaccia.dataInp.LunghezzaScelta;
            // aletta/recu
            ModInterfaccia.IPLTCalc.TipoAltezzaLimite = (short)ModInterfaccia.dataInp.AltezzaLatoDiago;
            ModInterfaccia.IPLTCalc.LimiteAltezzaRecuperatore = ModInterfaccia.dataInp.AltezzaEsterna;
            //-Opzioni-
            ModInterfaccia.IPLTCalc.OpzioneCP = 0; // non usata
            ModInterfaccia.IPLTCalc.OpzionePV = 0; // non usata
            // Replaced below for series A, where the side follows the bypass and the AE option.
            ModInterfaccia.IPLTCalc.OpzioneFiancoCliente = (short)ModServ.FiancoDefinito();
            if (ModInterfaccia.dataInp.FiancoScelto == 0)
                ModInterfaccia.IPLTCalc.FiancoForzato = 0;
            else
            {
                ModInterfaccia.IPLTCalc.FiancoForzato = 1;
            }

            ModInterfaccia.IPLTCalc.Opz_AF = (short)ModInterfaccia.dataInp.OpzAF;
            ModInterfaccia.IPLTCalc.OpzioneAZ = (short)ModInterfaccia.dataInp.OpzAZ;
            ModInterfaccia.IPLTCalc.OpzioneCD = (short)ModInterfaccia.dataInp.OpzCD;
            ModInterfaccia.IPLTCalc.OpzioneCS = (short)ModInterfaccia.dataInp.OpzCS;
            ModInterfaccia.IPLTCalc.OpzioneNS = (short)ModInterfaccia.dataInp.OpzNS;
            ModInterfaccia.IPLTCalc.OpzioneRF = (short)ModInterfaccia.dataInp.OpzRF;
            ModInterfaccia.IPLTCalc.OpzioneTV = (short)ModInterfaccia.dataInp.OpzTV;
            ModInterfaccia.IPLTCalc.OpzioneSC = (short)ModInterfaccia.dataInp.SigillaturaSuppl;
            ModInterfaccia.IPLTCalc.OpzioneXS = (short)ModInterfaccia.dataInp.OpzXS;
            // The XS option forces option SC on when it was off; an SC value already set is kept.
            if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.OpzXS, ModConst.OP_SI, false))
                if (ModInterfaccia.IPLTCalc.OpzioneSC == 0)
                    ModInterfaccia.IPLTCalc.OpzioneSC = Conversions.ToShort(ModConst.OP_SI);

            ModInterfaccia.IPLTCalc.OpzioneOspedale = 0;
            //Dati Bypass
            ModInterfaccia.IPLTCalc.CodiceTipoByPass = (short)ModInterfaccia.dataInp.TipoByPass;
            ModInterfaccia.IPLTCalc.DataLunghezzaByPass = ModInterfaccia.dataInp.LunghezzaByPass;
            ModInterfaccia.IPLTCalc.LatoByPass = (short)ModInterfaccia.dataInp.LatoBypass;
            //Dati Sigillo
            ModInterfaccia.IPLTCalc.SerrandaVerniciata = (short)ModInterfaccia.dataInp.CodiceMaterialeSerranda;
            //Opzioni particolari
            int DiametroAlberoPrima, SporgenzaAlbero;
            DiametroAlberoPrima = ModInterfaccia.dataInp.DiametroAlbero;
            SporgenzaAlbero = ModInterfaccia.dataInp.SporgenzaAlbero;
            if (Operators.ConditionalCompareObjectLess(ModInterfaccia.dataInp.CodiceMaterialeSerranda, ModConst.ALL_NOPP, false))
                ModServ.SceltaOpzioniAlbero(ModInterfaccia.dataInp.SezioneAlbero, ref DiametroAlberoPrima, ref SporgenzaAlbero);


            //--Modo nuovo
            if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.IPLTCalc.SelezioneVerifica, ModConst.SELEZIONE, false))
            {
                // Mode settings are applied after the generic geometry, so their values take
                // precedence.
                Set_PLTForSele();
            }
            else
            {
                Set_PLTForVeri();
            }

            // Series A: a bypass forces side AE and clears AZ; without bypass the AE option keeps
            // side AE, otherwise side AZ is forced. The library and dataInp are updated together.
            int SerieScelta = ModInterfaccia.dataInp.Serie;
            bool bSerie = Operators.ConditionalCompareObjectEqual(SerieScelta, ModConst.SERIE_A, false);
            if (bSerie)
            {
                if (Operators.ConditionalCompareObjectGreater(ModInterfaccia.dataInp.TipoByPass, ModConst.NO_BP, false))
                {
                    ModInterfaccia.IPLTCalc.OpzioneFiancoCliente = Conversions.ToShort(ModConst.k_FIANCO_AE);
                    ModInterfaccia.IPLTCalc.OpzioneAZ = Conversions.ToShort(ModConst.OP_NO);
                    ModInterfaccia.dataInp.OpzAE = Conversions.ToInteger(ModConst.OP_SI);
                    ModInterfaccia.dataInp.OpzAZ = Conversions.ToInteger(ModConst.OP_NO);
                }
                else if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.OpzAE, ModConst.OP_SI, false))
                {
                    ModInterfaccia.IPLTCalc.OpzioneFiancoCliente = Conversions.ToShort(ModConst.k_FIANCO_AE);
                    ModInterfaccia.IPLTCalc.OpzioneAZ = Conversions.ToShort(ModConst.OP_NO);
                    ModInterfaccia.dataInp.OpzAZ = Conversions.ToInteger(ModConst.OP_NO);

                }
                else
                {
                    ModInterfaccia.IPLTCalc.OpzioneFiancoCliente = Conversions.ToShort(ModConst.k_FIANCO_AZ);
                    ModInterfaccia.IPLTCalc.OpzioneAZ = Conversions.ToShort(ModConst.OP_SI);
                    ModInterfaccia.dataInp.OpzAE = Conversions.ToInteger(ModConst.OP_NO);
                    ModInterfaccia.dataInp.OpzAZ = Conversions.ToInteger(ModConst.OP_SI);
                }
            }
            else
            {
                // Series E in verification: the cut from TornoTaglio_SerieE is stored in dataInp
                // and on the library; in selection Taglio stays at the 0 set by CalcPiastre.
                bSerie = Operators.ConditionalCompareObjectEqual(SerieScelta, ModConst.SERIE_E, false);
                if (bSerie)
                {
                    if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.IPLTCalc.SelezioneVerifica, ModConst.VERIFICA, false))
                    {
                        ModInterfaccia.dataInp.iTaglio_E = ModCheck.TornoTaglio_SerieE();
                        ModInterfaccia.IPLTCalc.Taglio = ModInterfaccia.dataInp.iTaglio_E;
                    }

                }
            }


        }

        /// <summary>
        /// Turns the library's NumRis results into rows of dOut and sOut. Results can be skipped,
        /// so the read index i and the write index nRow diverge, and NumRis is set to the number of
        /// rows written. Each row gathers thermal results, geometry, price, energy figures,
        /// optional flow columns, frost data and the composed product code.
        /// </summary>
        private void AssettoOut(ref int NumRis, ref double[,] dOut, ref string[,] sOut)
        {
            int j1, nApp, i, CodSerie, CodModello, Fianco, CodPasso;

            double LunghAletta, LunghTot, AltModello, dQuotaC, Taglio, prezzo_s, prezzo_c, AltSul, MixTemp;
            double postoUmido = 0;

            string strSigl, strAHRI, strValutaCpq;
            int nRow = 0;
            // Replaced by 1 in the bypass branch before its only use.
            nApp = ModInterfaccia.IPLTCalc.NrApp_AHU;
            var loopTo = NumRis - 1;
            for (i = 0; i <= loopTo; i++)
            {

                // Each result is read from the library by its index i cast to short.
                CodSerie = ModInterfaccia.IPLTCalc.get_CodiceSerie((short)i);
                CodModello = ModInterfaccia.IPLTCalc.get_CodiceModello((short)i);
                Fianco = ModServ.FiancoDefinito();
                CodPasso = ModInterfaccia.IPLTCalc.get_CodicePasso((short)i);
                LunghAletta = ModServ.Round_PerDifetto(ModInterfaccia.IPLTCalc.get_LunghezzaAlettata((short)i));
                LunghTot = ModServ.Round_PerDifetto(ModInterfaccia.IPLTCalc.get_LunghezzaTotale((short)i));
                dQuotaC = ModInterfaccia.IPLTCalc.QuotaC((short)i);
                // The side code combines the side from FiancoDefinito with the side the library
                // chose for this result, adjusted by AdeguaFianco.
                strSigl = ModServ.SiglaFianco(ModInterfaccia.dataInp.InfoSpedModuli, CodSerie, ModServ.AdeguaFianco(Fianco, ModInterfaccia.IPLTCalc.get_OpzioneFiancoSelected((short)i), CodSerie, CodModello));
                // Series F results whose model code is 27, 30 or 36 and whose side code starts
                // with A are dropped, and nRow does not advance. Example: of 5 results, dropping
                // result 2 fills rows 0 to 3 from results 0, 1, 3 and 4, and NumRis becomes 4.
                if (Operators.ConditionalCompareObjectEqual(CodSerie, ModConst.SERIE_F, false))
                    if (Operators.CompareString(ModSigla.SiglaModelloF(CodModello), "27", false) == 0 | Operators.CompareString(ModSigla.SiglaModelloF(CodModello), "30", false) == 0 | Operators.CompareString(ModSigla.SiglaModelloF(CodModello), "36", false) == 0)
                        if (strSigl.StartsWith("A"))
                            continue;


                dOut[nRow, Conversions.ToInteger(ModConst.OUTkModello)] = CodModello;
                dOut[nRow, Conversions.ToInteger(ModConst.OUTSingDoppio)] = ModInterfaccia.IPLTCalc.get_ModelloDoppio((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTTempAriaEspulsa)] = ModInterfaccia.IPLTCalc.get_TempEspulsaOut((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTUmidRelEspulsa)] = ModInterfaccia.IPLTCalc.get_UReEspulsaOut((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTTempAriaRinnovo)] = ModInterfaccia.IPLTCalc.get_TempRinnovoOut((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTUmidRelRinnovo)] = ModInterfaccia.IPLTCalc.get_UReRinnovoOut((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTVelocitaEspulsa)] = ModInterfaccia.IPLTCalc.get_VelocitaFrontaleEspulsa((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTDPespulsa)] = ModInterfaccia.IPLTCalc.get_DPaEspulsa((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTVelocitaRinnovo)] = ModInterfaccia.IPLTCalc.get_VelocitaFrontaleRinnovo((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTDPrinnovo)] = ModInterfaccia.IPLTCalc.get_DPaRinnovo((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTCondensaEspulsa)] = ModInterfaccia.IPLTCalc.get_DxEspulsa((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTCondensaRinnovo)] = ModInterfaccia.IPLTCalc.get_DxRinnovo((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTLunghTotale)] = ModServ.Round_PerDifetto(ModInterfaccia.IPLTCalc.get_LunghezzaTotale((short)i));
                AltModello = ModInterfaccia.IPLTCalc.AltezzaModelloScelto((short)i);
                Taglio = 0;
                // Series E reads Taglio from the library in both modes; other series use 0.
                if (Operators.ConditionalCompareObjectEqual(CodSerie, ModConst.SERIE_E, false))
                    if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.IPLTCalc.SelezioneVerifica, ModConst.VERIFICA, false))
                        Taglio = ModInterfaccia.IPLTCalc.get_TaglioDimensionamento((short)i);
                    else
                    {
                        Taglio = ModInterfaccia.IPLTCalc.get_TaglioDimensionamento((short)i);
                    }

                dOut[nRow, Conversions.ToInteger(ModConst.OUT_TaglioE)] = Taglio;
                dOut[nRow, Conversions.ToInteger(ModConst.OUTAltezzaRecup)] = AltModello;
                dOut[nRow, Conversions.ToInteger(ModConst.OUTLunghAlettata)] = LunghAletta;
                dOut[nRow, Conversions.ToInteger(ModConst.OUTLunghByPass)] = ModServ.Round_PerDifetto(ModInterfaccia.IPLTCalc.get_LunghezzaByPass((short)i));
                dOut[nRow, Conversions.ToInteger(ModConst.OUTDp_ByPass)] = ModInterfaccia.IPLTCalc.get_DP_ByPass((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTPotenza)] = ModInterfaccia.IPLTCalc.get_Potenza((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OutPercSupBrinEspulsa)] = ModInterfaccia.IPLTCalc.get_PercentFrostEspulsa((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OutPercSupBrinRinnovo)] = ModInterfaccia.IPLTCalc.get_PercentFrostRinnovo((short)i);
                // Price = library price × exchange × (1 + transport), rounded to whole units: 2000
                // × 1.0 × 1.1 gives 2200.
                double dCambio = ModServ.TornaCambio(ModInterfaccia.dataInp.CodValuta);
                double dTrasPorto = ModServ.TornaFattoreTrasporto(Conversions.ToInteger(Math.Round(ModInterfaccia.dataInp.dTrasporto)), ModInterfaccia.dataInp.kGruppo);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTPrezzo)] = ModInterfaccia.IPLTCalc.get_Prezzo((short)i) * dCambio * (1d + dTrasPorto);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTPrezzo)] = Math.Round(dOut[nRow, Conversions.ToInteger(ModConst.OUTPrezzo)], 0);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTRendimento)] = ModInterfaccia.IPLTCalc.get_Rendimento((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTRappTemp)] = ModInterfaccia.IPLTCalc.get_TemperatureRatio((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTDryEta)] = ModInterfaccia.IPLTCalc.get_EtaDry((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTDryRappTemp)] = ModInterfaccia.IPLTCalc.get_RTdry((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTBrinaStartTemp)] = ModInterfaccia.IPLTCalc.get_TempStartFrost((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTFiancoSelected)] = ModServ.AdeguaFianco(Fianco, ModInterfaccia.IPLTCalc.get_OpzioneFiancoSelected((short)i), CodSerie, CodModello);
                // The library's indexer value goes into OUTNumeroRecup; its rounded copy j1 later
                // feeds NrAttuatori.
                dOut[nRow, Conversions.ToInteger(ModConst.OUTNumeroRecup)] = ModInterfaccia.IPLTCalc[(short)i];
                j1 = Conversions.ToInteger(Math.Round(dOut[nRow, Conversions.ToInteger(ModConst.OUTNumeroRecup)]));
                dOut[nRow, Conversions.ToInteger(ModConst.OUTNumModul)] = ModInterfaccia.IPLTCalc.get_NumeroModuli((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTPeso)] = ModInterfaccia.IPLTCalc.get_PesoTotale((short)i);
                // The rounded total length is used for torque and the product code below.
                LunghTot = ModServ.Round_PerDifetto(dOut[nRow, Conversions.ToInteger(ModConst.OUTLunghTotale)]);

                // --- Quote Serranda
                int TipoByPass = ModInterfaccia.dataInp.TipoByPass;
                // OUTQuotaVSerranda is 0 for no bypass and for the BS and BZ types; otherwise it
                // is QuotaV_NP_Atex for the ALL_ATEX, ALL_NOPP and ALL_VERNICIATO_NOPP materials
                // and QuotaV for the rest.
                if (Conversions.ToBoolean(Operators.OrObject(Operators.OrObject(Operators.CompareObjectEqual(TipoByPass, ModConst.NO_BP, false), Operators.CompareObjectEqual(TipoByPass, ModConst.BS_BP, false)), Operators.CompareObjectEqual(TipoByPass, ModConst.BZ_BP, false))))
                    dOut[nRow, Conversions.ToInteger(ModConst.OUTQuotaVSerranda)] = 0;
                else
                {
                    int SerrandaVerniciata = ModInterfaccia.dataInp.CodiceMaterialeSerranda;
                    if (Conversions.ToBoolean(Operators.OrObject(Operators.OrObject(Operators.CompareObjectEqual(SerrandaVerniciata, ModConst.ALL_ATEX, false), Operators.CompareObjectEqual(SerrandaVerniciata, ModConst.ALL_NOPP, false)), Operators.CompareObjectEqual(SerrandaVerniciata, ModConst.ALL_VERNICIATO_NOPP, false))))
                        dOut[nRow, Conversions.ToInteger(ModConst.OUTQuotaVSerranda)] = Conversions.ToDouble(ModConst.QuotaV_NP_Atex);
                    else
                        dOut[nRow, Conversions.ToInteger(ModConst.OUTQuotaVSerranda)] = Conversions.ToDouble(ModConst.QuotaV);
                }

                // ---- Serie E: ciclo di fattori di verifica
                if (Operators.ConditionalCompareObjectEqual(CodSerie, ModConst.SERIE_E, false))
                {
                    // Series E: each geometry code from E_E to E_C is queried and routed to its
                    // own column; a code without a matching branch is not stored. The E_B1 value
                    // also replaces AltModello, so gross weight, actuator count and torque below
                    // use it instead of the model height.
                    for (object ii = ModConst.E_E; Operators.ConditionalCompareObjectLessEqual(ii, ModConst.E_C, false); ii = Operators.AddObject(ii, 1))
                    {
                        double newGeo = ModInterfaccia.IPLTCalc.get_NewGeo_SERIE_E(Taglio, (short)CodModello, Conversions.ToShort(ii));
                        object E = ii;
                        bool bGeo = Operators.ConditionalCompareObjectEqual(E, ModConst.E_E, false);
                        if (bGeo)
                            dOut[nRow, Conversions.ToInteger(ModConst.OUTDiagonale)] = newGeo;
                        else
                        {
                            bGeo = Operators.ConditionalCompareObjectEqual(E, ModConst.E_E4, false);
                            if (bGeo)
                                dOut[nRow, Conversions.ToInteger(ModConst.OUTAltezzaRecup)] = newGeo;
                            else
                            {
                                bGeo = Operators.ConditionalCompareObjectEqual(E, ModConst.E_B1, false);
                                if (bGeo)
                                {
                                    dOut[nRow, Conversions.ToInteger(ModConst.OUTQuotaB7_SerieE)] = newGeo;
                                    AltModello = dOut[nRow, Conversions.ToInteger(ModConst.OUTQuotaB7_SerieE)];  // !vedi dopo
                                }
                                else
                                {
                                    bGeo = Operators.ConditionalCompareObjectEqual(E, ModConst.E_B, false);
                                    if (bGeo)
                                        dOut[nRow, Conversions.ToInteger(ModConst.OUTQuotaB6_SerieE)] = newGeo;
                                    else
                                    {
                                        bGeo = Operators.ConditionalCompareObjectEqual(E, ModConst.E_E3, false);
                                        if (bGeo)
                                            dOut[nRow, Conversions.ToInteger(ModConst.OUTQuotaH_SerieE)] = newGeo;
                                        else
                                        {
                                            bGeo = Operators.ConditionalCompareObjectEqual(E, ModConst.E_D, false);
                                            if (bGeo)
                                                dOut[nRow, Conversions.ToInteger(ModConst.OUTQuotaD_SerieE)] = newGeo;
                                            else
                                            {
                                                bGeo = Operators.ConditionalCompareObjectEqual(E, ModConst.E_D1, false);
                                                if (bGeo)
                                                    dOut[nRow, Conversions.ToInteger(ModConst.OUTQuotaD3_SerieE)] = newGeo;
                                                else
                                                {
                                                    bGeo = Operators.ConditionalCompareObjectEqual(E, ModConst.E_C, false);
                                                    if (bGeo)
                                                        dOut[nRow, Conversions.ToInteger(ModConst.OUTQuotaC)] = newGeo;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Other series take the diagonal and QuotaC straight from the library.
                    dOut[nRow, Conversions.ToInteger(ModConst.OUTDiagonale)] = ModInterfaccia.IPLTCalc.DiagonaleModelloScelto((short)i);
                    dOut[nRow, Conversions.ToInteger(ModConst.OUTQuotaC)] = ModInterfaccia.IPLTCalc.QuotaC((short)i);
                }
                // ----- ByPass
                if (Operators.ConditionalCompareObjectGreater(ModInterfaccia.dataInp.TipoByPass, ModConst.NO_BP, false))
                {
                    // Bypass velocity is computed for one unit, using this result's model, series,
                    // rounded recuperator count, bypass length and Taglio.
                    nApp = 1;
                    dOut[nRow, Conversions.ToInteger(ModConst.OUTVeloByPass)] = (ModInterfaccia.IPLTCalc.NewVelocitaSerranda((short)CodModello, (short)CodSerie, (short)Math.Round(dOut[nRow, Conversions.ToInteger(ModConst.OUTNumeroRecup)]), (short)nApp, ModInterfaccia.IPLTCalc.get_LunghezzaByPass((short)i), Taglio));
                }
                else
                {
                    dOut[nRow, Conversions.ToInteger(ModConst.OUTVeloByPass)] = 0d;
                }

                // GREEN      
                dOut[nRow, Conversions.ToInteger(ModConst.OUTEfEnergetica)] = ModInterfaccia.IPLTCalc.get_CalcCOP_Eff((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTClasseRecu)] = ModInterfaccia.IPLTCalc.get_CalcCOP_H((short)i);
                // The library returns an index, and TornaDP_Massima maps it to the value written.
                int DP_Max_index = ModInterfaccia.IPLTCalc.PressDifferenzialeMax((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTDP_Max)] = ModServ.TornaDP_Massima(DP_Max_index);


                dOut[nRow, Conversions.ToInteger(ModConst.OUT_DryEta_bal_designT)] = ModInterfaccia.IPLTCalc.get_Calc_DryEta_bal_designT((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTEtaWet_QarDesignT)] = ModInterfaccia.IPLTCalc.get_Eta_wet_Qar_bal_designT((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUT_DryEta_EN13053)] = ModInterfaccia.IPLTCalc.get_CalcCOP_DryEta((short)i);

                dOut[nRow, Conversions.ToInteger(ModConst.OUTDPr_std)] = ModInterfaccia.IPLTCalc.get_DPr_std((short)i);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTDPe_std)] = ModInterfaccia.IPLTCalc.get_DPe_std((short)i);
                // Stored as a percentage: a library value of 0.15 is written as 15.
                dOut[nRow, Conversions.ToInteger(ModConst.OUTOUTDP_diff_incr)] = ModInterfaccia.IPLTCalc.get_DP_diff_incremento((short)i) * 100d;
                dOut[nRow, Conversions.ToInteger(ModConst.DeliveryTime)] = ModServ.TempoConsegna(CodSerie);
                // Gross weight, actuators and torque use AltModello, which for series E may be the
                // E_B1 value.
                dOut[nRow, Conversions.ToInteger(ModConst.OUTPesoLordo)] = Conversions.ToDouble(ModServ.calc_PesoLordo(dOut[nRow, Conversions.ToInteger(ModConst.OUTPeso)], AltModello, dOut[nRow, Conversions.ToInteger(ModConst.OUTLunghTotale)]));
                dOut[nRow, Conversions.ToInteger(ModConst.OUTAttuatori)] = ModServ.NrAttuatori(AltModello, j1, CodSerie);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTTorque)] = ModServ.ValoreTorque(AltModello, LunghTot, CodSerie);
                dOut[nRow, Conversions.ToInteger(ModConst.OUTCodSerie)] = CodSerie;
                dOut[nRow, Conversions.ToInteger(ModConst.OUTCodSpacing)] = CodPasso;
                // 18/10/2022 OACF 
                dOut[nRow, Conversions.ToInteger(ModConst.OUT_OACF)] = 1;
                // Plate rows carry OACF 1 and EATR 0; computed values exist only on the rotary
                // path.
                dOut[nRow, Conversions.ToInteger(ModConst.OUT_EATR)] = 0;
                dOut[nRow, Conversions.ToInteger(ModConst.OUT_Qr)] = ModInterfaccia.IPLTCalc.PortataAriaRinnovo;
                dOut[nRow, Conversions.ToInteger(ModConst.OUT_Qe)] = ModInterfaccia.IPLTCalc.PortataAriaEspulsa;
                // Extended output only with Lung_Matrix 1: mass flows from iQar and iQae times
                // GST, then actual inlet and outlet volume flows. For flow types other than
                // PORTATA_EFFETTIVA the inlet flows are converted with Qeff_Da_Qs at inlet
                // conditions; for PORTATA_EFFETTIVA they are copied as given.
                if (ModInterfaccia.dataInp.Lung_Matrix == 1)
                {
                    dOut[nRow, Conversions.ToInteger(ModConst.OUT_Qs_mass)] = Conversions.ToDouble(Operators.MultiplyObject(ModInterfaccia.dataInp.iQar, ModConst.GST));
                    dOut[nRow, Conversions.ToInteger(ModConst.OUT_Qe_mass)] = Conversions.ToDouble(Operators.MultiplyObject(ModInterfaccia.dataInp.iQae, ModConst.GST));
                    if (Operators.ConditionalCompareObjectNotEqual(ModInterfaccia.dataInp.TipoPortata, ModConst.PORTATA_EFFETTIVA, false))
                    {
                        AltSul = ModInterfaccia.IPLTCalc.AltitudineSulMare;
                        double RTtemp = ModInterfaccia.IPLTCalc.PressioneAtmosferica;
                        // SetPressAmb refreshes postoUmido and the pressure, which is written back
                        // to the library. postoUmido is only set in this branch and starts at 0
                        // before the loop.
                        double postoUmidoLocal = ModServ.SetPressAmb(ref RTtemp, ref AltSul);
                        ModInterfaccia.IPLTCalc.PressioneAtmosferica = RTtemp;
                        postoUmido = postoUmidoLocal;
                        dOut[nRow, Conversions.ToInteger(ModConst.OUT_Qs_inlet_actual)] = ModServ.Qeff_Da_Qs(ModInterfaccia.dataInp.iQar, postoUmido, ModInterfaccia.dataInp.TempAriaRinnovoIN, ModInterfaccia.dataInp.UmidRelRinnovoIN);
                        dOut[nRow, Conversions.ToInteger(ModConst.OUT_Qe_inlet_actual)] = ModServ.Qeff_Da_Qs(ModInterfaccia.dataInp.iQae, postoUmido, ModInterfaccia.dataInp.TempAriaEspulsaIN, ModInterfaccia.dataInp.UmidRelEspulsaIN);
                    }
                    else
                    {
                        dOut[nRow, Conversions.ToInteger(ModConst.OUT_Qs_inlet_actual)] = ModInterfaccia.dataInp.iQar;
                        dOut[nRow, Conversions.ToInteger(ModConst.OUT_Qe_inlet_actual)] = ModInterfaccia.dataInp.iQae;
                    }

                    // prezzo_s and prezzo_c only hold the outlet temperature and humidity; outlet
                    // actual flows use this row's outlet state with the input flow values.
                    prezzo_s = dOut[nRow, Conversions.ToInteger(ModConst.OUTTempAriaRinnovo)];
                    prezzo_c = dOut[nRow, Conversions.ToInteger(ModConst.OUTUmidRelRinnovo)];
                    dOut[nRow, Conversions.ToInteger(ModConst.OUT_Qs_outlet_actual)] = ModServ.Qeff_Da_Qs(ModInterfaccia.dataInp.iQar, postoUmido, prezzo_s, prezzo_c);
                    prezzo_s = dOut[nRow, Conversions.ToInteger(ModConst.OUTTempAriaEspulsa)];
                    prezzo_c = dOut[nRow, Conversions.ToInteger(ModConst.OUTUmidRelEspulsa)];
                    dOut[nRow, Conversions.ToInteger(ModConst.OUT_Qe_outlet_actual)] = ModServ.Qeff_Da_Qs(ModInterfaccia.dataInp.iQae, postoUmido, prezzo_s, prezzo_c);
                }

                // TM
                if (ModInterfaccia.dataInp.TempAriaRinnovoIN < 0)
                    if (dOut[nRow, Conversions.ToInteger(ModConst.OutPercSupBrinEspulsa)] > 0 | dOut[nRow, Conversions.ToInteger(ModConst.OutPercSupBrinRinnovo)] > 0)
                    {
                        // Frost data is added only when TempAriaRinnovoIN is below 0, either side
                        // shows a frost percentage and the start-frost temperature is above -99.9;
                        // SetNoFrostQBP returns the value for OUTnoFrostQBP and updates MixTemp,
                        // which starts as the outlet temperature.
                        MixTemp = dOut[nRow, Conversions.ToInteger(ModConst.OUTTempAriaRinnovo)];
                        if (dOut[nRow, Conversions.ToInteger(ModConst.OUTBrinaStartTemp)] > -99.9)
                        { // in util frost calc
                            dOut[nRow, Conversions.ToInteger(ModConst.OUTnoFrostQBP)] = ModServ.SetNoFrostQBP(nRow, CodSerie, CodModello, CodPasso, LunghAletta, dOut[nRow, Conversions.ToInteger(ModConst.OUT_TaglioE)], ref MixTemp);
                            dOut[nRow, Conversions.ToInteger(ModConst.OUTnoFrostMixTemp)] = MixTemp;
                        }
                    }

                // ----> fondamentale seconda booleana per calcolo bypass evaporativo <------------
                strSigl = Conversions.ToString(ModSigla.TornaSiglaRecuperatore(0, (int)Math.Round(dOut[nRow, Conversions.ToInteger(ModConst.OUTSingDoppio)]), ModInterfaccia.dataInp.ModoCalcolo, CodSerie, ModInterfaccia.dataInp.kGruppo, ModInterfaccia.dataInp.materiale, CodModello, ModInterfaccia.dataInp.CodeTempRange, LunghTot, CodPasso, (int)Math.Round(dOut[nRow, Conversions.ToInteger(ModConst.OUTNumModul)]), (int)Math.Round(dOut[nRow, Conversions.ToInteger(ModConst.OUTNumeroRecup)]), ModInterfaccia.dataInp.OpzTV, ModInterfaccia.dataInp.OpzXS, ModInterfaccia.IPLTCalc.get_OpzRFselected((short)i), strSigl, ModInterfaccia.dataInp.OpzCD, ModInterfaccia.dataInp.OpzCS, ModInterfaccia.dataInp.OpzNS, ModInterfaccia.dataInp.SigillaturaSuppl, ModInterfaccia.dataInp.TipoByPass, dOut[nRow, Conversions.ToInteger(ModConst.OUTLunghByPass)], ModInterfaccia.dataInp.PosizioneAlbero, ModInterfaccia.dataInp.SezioneAlbero, ModInterfaccia.dataInp.SporgenzaAlbero, ModInterfaccia.dataInp.DiametroAlbero, ModInterfaccia.dataInp.CodiceMaterialeSerranda, dQuotaC, Taglio, ModInterfaccia.dataInp.TestH2O));

                // TornaSiglaRecuperatore builds the code from this row's values and receives the
                // side code computed above as an argument before strSigl is replaced by the
                // result.
                sOut[nRow, Conversions.ToInteger(ModConst.OUT_Descri)] = strSigl;
                sOut[nRow, Conversions.ToInteger(ModConst.OUT_NOME_VALUTA)] = ModServ.NomeValutaCPQ(ModInterfaccia.dataInp.CodValuta);
                // Indices 0 to 3 of Definisci_VersioniDll fill the four version columns.
                sOut[nRow, Conversions.ToInteger(ModConst.OUT_VER_ROTALIB)] = ModServ.Definisci_VersioniDll(0);
                sOut[nRow, Conversions.ToInteger(ModConst.OUT_VER_RECUBOX)] = ModServ.Definisci_VersioniDll(1);
                sOut[nRow, Conversions.ToInteger(ModConst.OUT_VER_PLT)] = ModServ.Definisci_VersioniDll(2);
                sOut[nRow, Conversions.ToInteger(ModConst.OUT_VER_KLING)] = ModServ.Definisci_VersioniDll(3);
                sOut[nRow, Conversions.ToInteger(ModConst.OUT_TARIFF_NUMBER)] = "8419.50.80";
                sOut[nRow, Conversions.ToInteger(ModConst.OUT_RESA)] = ModInterfaccia.dataInp.Descri_Porto;
                // The composed currency string combines currency code, OpzTV, temperature range
                // and the TornaAHRI text.
                strAHRI = ModServoInfo.TornaAHRI();
                strValutaCpq = ModServoInfo.TornaStringaComposta(ModInterfaccia.dataInp.CodValuta, 0, ModInterfaccia.dataInp.OpzTV, ModInterfaccia.dataInp.CodeTempRange, strAHRI);
                sOut[nRow, Conversions.ToInteger(ModConst.OUT_VALUTA_CPQ)] = strValutaCpq;
                // Series X rows get a fixed availability notice in front of their code.
                if (Operators.ConditionalCompareObjectEqual(CodSerie, ModConst.SERIE_X, false))
                    sOut[nRow, Conversions.ToInteger(ModConst.OUT_Descri)] = "Available from May 2027 - " + strSigl;
                nRow = nRow + 1;
            }
            // Callers must read this many rows, not the count they passed in.
            NumRis = nRow;
        }



        /// <summary>
        /// Unpacks dInp into dataInp. Slots 1 to 20 and 22 are shared by both paths; from 21 on the
        /// meaning depends on TipoCalc, e.g. dInp[21] is the series for plates but the diameter for
        /// rotary units. Integer fields are rounded with Math.Round before conversion, so 2.5 gives
        /// 2 and 3.5 gives 4.
        /// </summary>
        private void AssettoInputDaMatrice(double[] dInp, int TipoCalc)
        {
            ModInterfaccia.dataInp.PortataAriaRinnovoStd = dInp[1];
            ModInterfaccia.dataInp.TempAriaRinnovoIN = dInp[2];
            ModInterfaccia.dataInp.UmidRelRinnovoIN = dInp[3];
            ModInterfaccia.dataInp.SecondPortataAriaRinnovo = dInp[4];
            ModInterfaccia.dataInp.SecondTempAriaRinnovoIN = dInp[5];
            ModInterfaccia.dataInp.SecondUmidRelRinnovoIN = dInp[6];
            ModInterfaccia.dataInp.PortataAriaEspulsaStd = dInp[7];
            ModInterfaccia.dataInp.TempAriaEspulsaIN = dInp[8];
            ModInterfaccia.dataInp.UmidRelEspulsaIN = dInp[9];
            ModInterfaccia.dataInp.SecondPortataAriaEspulsa = dInp[10];
            ModInterfaccia.dataInp.SecondTempAriaEspulsaIN = dInp[11];
            ModInterfaccia.dataInp.SecondUmidRelEspulsaIN = dInp[12];
            ModInterfaccia.dataInp.TipoPortata = Conversions.ToInteger(Math.Round(dInp[13]));
            ModInterfaccia.dataInp.DPmax = dInp[14];
            ModInterfaccia.dataInp.TipoRendimentoMinimo = Conversions.ToInteger(Math.Round(dInp[15]));
            ModInterfaccia.dataInp.RendimentoMin = dInp[16];
            ModInterfaccia.dataInp.ModoCalcolo = Conversions.ToInteger(Math.Round(dInp[17]));
            ModInterfaccia.dataInp.NumeroApparecchiInSerie = Conversions.ToInteger(Math.Round(dInp[18]));                // Serie
            ModInterfaccia.dataInp.Patm = dInp[19];                 // Patm
            ModInterfaccia.dataInp.Altitudine = dInp[20];             // Altitudine
            ModInterfaccia.dataInp.CodeTempRange = Conversions.ToInteger(Math.Round(dInp[22]));         // Aggiunto per NPP 

            if (Operators.ConditionalCompareObjectEqual(TipoCalc, ModConst.CALC_PIASTRE, false))

            {
                // Zero relative humidity is replaced by 0.01 for all four inlet states on the
                // plate path only; the rotary path passes 0 through.
                if (ModInterfaccia.dataInp.UmidRelRinnovoIN == 0)
                    ModInterfaccia.dataInp.UmidRelRinnovoIN = 0.01d;
                if (ModInterfaccia.dataInp.SecondUmidRelRinnovoIN == 0)
                    ModInterfaccia.dataInp.SecondUmidRelRinnovoIN = 0.01d;
                if (ModInterfaccia.dataInp.UmidRelEspulsaIN == 0)
                    ModInterfaccia.dataInp.UmidRelEspulsaIN = 0.01d;
                if (ModInterfaccia.dataInp.SecondUmidRelEspulsaIN == 0)
                    ModInterfaccia.dataInp.SecondUmidRelEspulsaIN = 0.01d;
                ModInterfaccia.dataInp.Serie = Conversions.ToInteger(Math.Round(dInp[21]));                // Serie
                ModInterfaccia.dataInp.materiale = Conversions.ToInteger(Math.Round(dInp[23]));              // Materiale usato
                ModInterfaccia.dataInp.AltezzaEsterna = dInp[24];           // AltezzaEsterna
                ModInterfaccia.dataInp.LunghezzaEsterna = dInp[25];           // LunghezzaEsterna
                ModInterfaccia.dataInp.Passo = Conversions.ToInteger(Math.Round(dInp[26]));                 // passo
                // Slot 28 is read for both the sealing code and TestH2O.
                int Taglio_Verniciato = Conversions.ToInteger(Math.Round(dInp[27]));           // sigillatura (per ora Taglio e Verniciato daranno lo stesso risultato nel calcolo)
                int Sigillatura = Conversions.ToInteger(Math.Round(dInp[28]));              // sigillatura (per ora Taglio e Verniciato daranno lo stesso risultato nel calcolo)
                ModInterfaccia.dataInp.SigillaturaSuppl = ModServ.AdeguoCodiceSigillatura(Taglio_Verniciato, Sigillatura);
                ModInterfaccia.dataInp.TestH2O = Conversions.ToInteger(Math.Round(dInp[28]));
                ModInterfaccia.dataInp.OpzAZ = Conversions.ToInteger(Math.Round(dInp[29]));                 // azzeramento         
                ModInterfaccia.dataInp.OpzAR = Conversions.ToInteger(Math.Round(dInp[30]));                 // alette senza rivestimento                
                ModInterfaccia.dataInp.OpzAE = Conversions.ToInteger(Math.Round(dInp[31]));                 // alette su Est
                ModInterfaccia.dataInp.OpzAF = Conversions.ToInteger(Math.Round(dInp[32]));                 // alette sul fianco scelto
                ModInterfaccia.dataInp.OpzCD = Conversions.ToInteger(Math.Round(dInp[33]));
                ModInterfaccia.dataInp.OpzCS = Conversions.ToInteger(Math.Round(dInp[34]));
                ModInterfaccia.dataInp.OpzNS = Conversions.ToInteger(Math.Round(dInp[35]));
                ModInterfaccia.dataInp.OpzRF = Conversions.ToInteger(Math.Round(dInp[36]));                 // Resistenza Elettrica
                ModInterfaccia.dataInp.OpzTV = Conversions.ToInteger(Math.Round(dInp[37]));             // x temperature dell'aria dell'aria > 60<140
                ModInterfaccia.dataInp.OpzXS = Conversions.ToInteger(Math.Round(dInp[38]));                 // Extra Slot
                ModInterfaccia.dataInp.TipoByPass = Conversions.ToInteger(Math.Round(dInp[39]));            // tipo by pass
                ModInterfaccia.dataInp.LunghezzaByPass = dInp[40];         // lunghezza  
                ModInterfaccia.dataInp.PosizioneAlbero = Conversions.ToInteger(Math.Round(dInp[42]));       // posizione albero sigillo
                ModInterfaccia.dataInp.SporgenzaAlbero = Conversions.ToInteger(Math.Round(dInp[43]));       // sporgenza
                ModInterfaccia.dataInp.SezioneAlbero = Conversions.ToInteger(Math.Round(dInp[44]));         // sezione albero
                ModInterfaccia.dataInp.DiametroAlbero = Conversions.ToInteger(Math.Round(dInp[45]));        // diametro
                ModInterfaccia.dataInp.CodiceMaterialeSerranda = Conversions.ToInteger(Math.Round(dInp[46])); // materiale serranda
                // LatoBypass comes from slot 41, read here after the later slots; the order of
                // these assignments does not matter.
                ModInterfaccia.dataInp.LatoBypass = Conversions.ToInteger(Math.Round(dInp[41]));            // lato bypass
                ModInterfaccia.dataInp.FattoreSicurezza = Conversions.ToInteger(Math.Round(dInp[47]));
                ModInterfaccia.dataInp.StepCento = Conversions.ToInteger(Math.Round(dInp[48]));             // step aumento lunghezza aletta
                ModInterfaccia.dataInp.NoCalSecond = Conversions.ToInteger(Math.Round(dInp[49]));
                // For client calls this slot was overwritten by CalcRecuInc from the Perm_2
                // permission.
                ModInterfaccia.dataInp.UtenteUsa = Conversions.ToInteger(Math.Round(dInp[50]));
                ModInterfaccia.dataInp.iDP_Diff = Conversions.ToInteger(Math.Round(dInp[51]));
                ModInterfaccia.dataInp.Calc_IEC = Conversions.ToInteger(Math.Round(dInp[52])); // 23/09/20
                ModInterfaccia.dataInp.TipoCalc_IEC = Conversions.ToInteger(Math.Round(dInp[53])); // 23/09/20 
                ModInterfaccia.dataInp.InpuCalc_IEC = dInp[54];
                ModInterfaccia.dataInp.InfoSpedModuli = Conversions.ToInteger(Math.Round(dInp[55])); // 19/01/2021 
                // Lung_Matrix 1 selects the wider output layout in CalcPiastre and AssettoOut.
                ModInterfaccia.dataInp.Lung_Matrix = Conversions.ToInteger(Math.Round(dInp[56]));
            }
            else
            {
                // -------- Rotativi dalla Matrix
                ModInterfaccia.dataInp.dia_mm = dInp[21];                  // 21                
                // Rotary material comes from slot 23, the same slot plates use for materiale.
                ModInterfaccia.dataInp.mate_rota = Conversions.ToInteger(Math.Round(dInp[23]));            // 23

                // Material code MATROTA_AR is mapped to MATROTA_AZ; other codes are kept.
                if (Operators.ConditionalCompareObjectEqual(Conversions.ToInteger(Math.Round(dInp[23])), Mod_RotaConst.MATROTA_AR, false))
                    ModInterfaccia.dataInp.mate_rota = Conversions.ToInteger(Mod_RotaConst.MATROTA_AZ);

                ModInterfaccia.dataInp.Hmax_mm = dInp[24];
                ModInterfaccia.dataInp.Lmax_mm = dInp[25];
                ModInterfaccia.dataInp.Hmin_mm = dInp[26];
                ModInterfaccia.dataInp.Lmin_mm = dInp[27];
                ModInterfaccia.dataInp.passo_rota = Conversions.ToInteger(Math.Round(dInp[28]));
                ModInterfaccia.dataInp.kTel = Conversions.ToInteger(Math.Round(dInp[29]));
                ModInterfaccia.dataInp.Tel_TS = Conversions.ToInteger(Math.Round(dInp[30]));
                ModInterfaccia.dataInp.Tel_TP = Conversions.ToInteger(Math.Round(dInp[31]));
                ModInterfaccia.dataInp.kMatTel = Conversions.ToInteger(Math.Round(dInp[32]));
                ModInterfaccia.dataInp.Purge = Conversions.ToInteger(Math.Round(dInp[33]));
                ModInterfaccia.dataInp.kDrive = Conversions.ToInteger(Math.Round(dInp[34]));
                ModInterfaccia.dataInp.kCab = Conversions.ToInteger(Math.Round(dInp[35]));
                ModInterfaccia.dataInp.RPM = dInp[36];
                ModInterfaccia.dataInp.posFlussi = Conversions.ToInteger(Math.Round(dInp[37]));
                ModInterfaccia.dataInp.NoCalSecond = Conversions.ToInteger(Math.Round(dInp[38]));
                ModInterfaccia.dataInp.H_Select = dInp[39];
                ModInterfaccia.dataInp.L_Select = dInp[40];
                ModInterfaccia.dataInp.PowerBelt = Conversions.ToInteger(Math.Round(dInp[41]));   // PowerBelt; motore non standard (AHRI in disuso)
                ModInterfaccia.dataInp.Opz_RuotaSettorized = Conversions.ToInteger(Math.Round(dInp[42]));
                ModInterfaccia.dataInp.UtenteUsa = 0;
                // UtenteUsa is a flag here: 1 only when dInp[50] equals COD_FOR_AHRI, which
                // CalcRecuInc sets from Perm_2 for client calls.
                if (Operators.ConditionalCompareObjectEqual(dInp[50], ModConst.COD_FOR_AHRI, false))
                    ModInterfaccia.dataInp.UtenteUsa = 1;
                ModInterfaccia.dataInp.DP_Fix = dInp[49];
                // Rotary units read Lung_Matrix from slot 43, not slot 56 as plates do.
                ModInterfaccia.dataInp.Lung_Matrix = Conversions.ToInteger(Math.Round(dInp[43]));
                //new 17/11/2024
                ModInterfaccia.dataInp.Rotary_PassoR = Conversions.ToInteger(Math.Round(dInp[51])); //51
            }
        }

        /// <summary>
        /// Rotary selection: converts the flows, calls SeleRota, which returns a count and fills
        /// ModInterfaccia_Rota.Sel_R and Sel_S, then maps each Sel_R row into dOut with derived
        /// efficiencies, price, product code and flow figures, and sorts by price. Counts of 900 or
        /// more, and 0 or below, leave dOut and sOut untouched and are returned as they are.
        /// </summary>
        private int CalcRotativi(string strKling, ref double[,] dOut, ref string[,] sOut)
        {
            int nAlloc = Conversions.ToInteger(ModConst.MTX_100);
            if (ModInterfaccia.dataInp.Lung_Matrix == 1)
                nAlloc = Conversions.ToInteger(ModConst.MTX_200);
            // Exchange and transport factors are computed once and reused for every row's price.
            double dCambio = ModServ.TornaCambio(ModInterfaccia.dataInp.CodValuta);
            double dTrasPorto = ModServ.TornaFattoreTrasporto(Conversions.ToInteger(Math.Round(ModInterfaccia.dataInp.dTrasporto)), ModInterfaccia.dataInp.kGruppo);
            double PAtmo = 0, Altitu = 0;
            // postoUmido from this call is used for every actual-flow conversion below.
            double postoUmido = ModServ.SetPressAmb(ref PAtmo, ref Altitu);
            double QrVol = 0, QeVol = 0;
            ModServ.AdeguoPortataStd(Conversions.ToInteger(ModConst.PRIMO_CALCOLO), postoUmido, ref QrVol, ref QeVol);
            // Volume flow per hour divided by 3600 and multiplied by GST; the mass-flow columns
            // later multiply by 3600 again, giving QrVol × GST per hour.
            double Qr = Conversions.ToDouble(Operators.MultiplyObject(QrVol / 3600d, ModConst.GST)); //Portata in m3/h convertita in Kg/s
            double TempAriaRinnovoIN = ModInterfaccia.dataInp.TempAriaRinnovoIN;
            double UmidRelRinnovoIN = ModInterfaccia.dataInp.UmidRelRinnovoIN;
            double Qe = Conversions.ToDouble(Operators.MultiplyObject(QeVol / 3600d, ModConst.GST));
            double TempAriaEspulsaIN = ModInterfaccia.dataInp.TempAriaEspulsaIN;
            double UmidRelEspulsaIN = ModInterfaccia.dataInp.UmidRelEspulsaIN;
            // Qm is the smaller of the two mass flows, so Qr / Qm is at least 1 for positive
            // flows: Qr 2.0 and Qe 1.5 give Qm 1.5 and a ratio of about 1.333.
            double Qm = ModRota_Calc.min_D(Qr, Qe);
            //calcolo di verifica
            double QrVolVerifica = 0, QeVolVerifica = 0;
            double QrVerifica = 0, TrVerifica = 0, UrVerifica = 0, QeVerifica = 0, TeVerifica = 0, UeVerifica = 0, Qmvery = 0;
            // Second-condition flows are computed only with NoCalSecond 1; otherwise the
            // verification values stay 0 and are still passed to SeleRota and used in the
            // second-condition columns.
            if (ModInterfaccia.dataInp.NoCalSecond == 1) //se il secondo calcolo è abilitato
            {
                if (ModInterfaccia.dataInp.NoCalSecond == 1)
                    ModServ.AdeguoPortataStd(Conversions.ToInteger(ModConst.SECONDO_CALCOLO), postoUmido, ref QrVolVerifica, ref QeVolVerifica);
                QrVerifica = Conversions.ToDouble(Operators.MultiplyObject(QrVolVerifica / 3600d, ModConst.GST));
                TrVerifica = ModInterfaccia.dataInp.SecondTempAriaRinnovoIN;
                UrVerifica = ModInterfaccia.dataInp.SecondUmidRelRinnovoIN;
                QeVerifica = Conversions.ToDouble(Operators.MultiplyObject(QeVolVerifica / 3600d, ModConst.GST));
                TeVerifica = ModInterfaccia.dataInp.SecondTempAriaEspulsaIN;
                UeVerifica = ModInterfaccia.dataInp.SecondUmidRelEspulsaIN;
                Qmvery = ModRota_Calc.min_D(QrVerifica, QeVerifica);
            }
            // The flow ratio used for the first-condition humidity and temperature efficiencies
            // below.
            double Rapporto_QRQM = Qr / Qm;
            // MATRICE

            int ret = ModInterfaccia_Rota.SeleRota(ModInterfaccia.dataInp.Rotary_PassoR, ModInterfaccia.dataInp.DP_Fix, ModInterfaccia.dataInp.kClie, ref strKling, ModInterfaccia.dataInp.posFlussi, ModInterfaccia.dataInp.Tel_TP, ModInterfaccia.dataInp.kCab, ModInterfaccia.dataInp.UtenteUsa, ModInterfaccia.dataInp.Opz_RuotaSettorized, ModInterfaccia.dataInp.PowerBelt, ModInterfaccia.dataInp.ModoCalcolo, ModInterfaccia.dataInp.NoCalSecond, ModInterfaccia.dataInp.TipoRendimentoMinimo, ModInterfaccia.dataInp.kDrive, ModInterfaccia.dataInp.kTel, ModInterfaccia.dataInp.Tel_TS, ModInterfaccia.dataInp.passo_rota, ModInterfaccia.dataInp.mate_rota, ModInterfaccia.dataInp.Purge, ModInterfaccia.dataInp.kMatTel, ModInterfaccia.dataInp.posFlussi, ModInterfaccia.dataInp.dia_mm, ModInterfaccia.dataInp.RPM, QrVol, TempAriaRinnovoIN, UmidRelRinnovoIN, QeVol, TempAriaEspulsaIN, UmidRelEspulsaIN, PAtmo, ModInterfaccia.dataInp.RendimentoMin, ModInterfaccia.dataInp.DPmax, QrVolVerifica, TrVerifica, UrVerifica, QeVolVerifica, TeVerifica, UeVerifica, ModInterfaccia.dataInp.Hmin_mm, ModInterfaccia.dataInp.Lmin_mm, ModInterfaccia.dataInp.Hmax_mm, ModInterfaccia.dataInp.Lmax_mm, ModInterfaccia.dataInp.H_Select, ModInterfaccia.dataInp.L_Select, Rapporto_QRQM, ModInterfaccia_Rota.Sel_R, ModInterfaccia_Rota.Sel_S);

            int NumRis = ret;
            if (ret > 0 & ret < 900)
            {
                // One spare row beyond the count; dOut rows get nAlloc + 1 columns and sOut 11
                // columns.
                dOut = new double[NumRis + 1, nAlloc + 1];
                sOut = new string[NumRis + 1, 11];
                // Reused across rows; the DUE_SERIE helpers overwrite all four before they are
                // read.
                double R_Temp = 0, R_H = 0, Rend_Temp = 0, Rend_H = 0;
                double prezzo_s, prezzo_c;
                int NumSettori = 0;
                int nFlusso1 = 0, nFlusso2 = 0, nFlusso3 = 0;
                int nOrd = 0;
                string strSiglaRota;
                for (int ii = 0; ii < NumRis; ii++)
                {

                    // Sel_R column mapping for the first condition: 4 to 7 outlet temperatures and
                    // humidities, 8 to 11 velocities and pressure drops, 0 to 2 powers and
                    // temperature ratio; these positions must match what SeleRota writes.
                    dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.OUTROTATempAriaRinnovo)] = ModInterfaccia_Rota.Sel_R[ii,4];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAUmidRelRinnovo)] = ModInterfaccia_Rota.Sel_R[ii,5];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAVelocitaRinnovo)] = ModInterfaccia_Rota.Sel_R[ii,8];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTADPrinnovo)] = ModInterfaccia_Rota.Sel_R[ii,10];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTADPr_std)] = ModInterfaccia_Rota.Sel_R[ii,23];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTATempAriaEspulsa)] = ModInterfaccia_Rota.Sel_R[ii,6];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAUmidRelEspulsa)] = ModInterfaccia_Rota.Sel_R[ii,7];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAVelocitaEspulsa)] = ModInterfaccia_Rota.Sel_R[ii,9];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTADPespulsa)] = ModInterfaccia_Rota.Sel_R[ii,11];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTADPe_std)] = ModInterfaccia_Rota.Sel_R[ii,24];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAPotenza)] = ModInterfaccia_Rota.Sel_R[ii,0];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAPotenzaSensibile)] = ModInterfaccia_Rota.Sel_R[ii,1];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTARappTemp)] = ModInterfaccia_Rota.Sel_R[ii,2];
                    // The flow ratio is applied by diameter. Up to DIA_MAX_RECU, Sel_R[3] is the
                    // efficiency and the humidity ratio is Sel_R[3] divided by Qr / Qm; above it,
                    // Sel_R[3] is the ratio and the efficiency is multiplied. Example with
                    // Sel_R[3] 60 and a ratio of 1.333: 45 and 60 below the limit, 60 and 80
                    // above.
                    if (Operators.ConditionalCompareObjectLessEqual(ModInterfaccia_Rota.Sel_R[ii,25], Mod_RotaConst.DIA_MAX_RECU, false))
                    {
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTARappHumid)] = ModInterfaccia_Rota.Sel_R[ii,3] / Rapporto_QRQM;
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAUmifEfficiency)] = ModInterfaccia_Rota.Sel_R[ii,3];
                    }
                    else
                    {
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTARappHumid)] = ModInterfaccia_Rota.Sel_R[ii,3];
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAUmifEfficiency)] = ModInterfaccia_Rota.Sel_R[ii,3] * Qr / Qm;
                    }

                    // Temperature efficiency is the ratio times Qr / Qm, e.g. 70 × 1.333 gives
                    // about 93.3, unless DUE_SERIE recomputes it next.
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTATempEfficiency)] = dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTARappTemp)] * Qr / Qm;


                    // For DUE_SERIE the four figures are recomputed by AssettoOutEfficienza from
                    // the outlet state and the standard volume flows.
                    if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.ModoCalcolo, ModConst.DUE_SERIE, false))
                    {
                        AssettoOutEfficienza(ii, ModInterfaccia_Rota.Sel_R, ref R_Temp, ref R_H, ref Rend_Temp, ref Rend_H);
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTARappTemp)] = R_Temp;
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTARappHumid)] = R_H;
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTATempEfficiency)] = Rend_Temp;
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAUmifEfficiency)] = Rend_H;
                    }

                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTATransfHumidity)] = ModInterfaccia_Rota.Sel_R[ii,12];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAExc_Water)] = ModInterfaccia_Rota.Sel_R[ii,13];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTABrina)] = ModInterfaccia_Rota.Sel_R[ii,21];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_ERP)] = ModInterfaccia_Rota.Sel_R[ii,14];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAeatr_250PaNoPurge)] = ModInterfaccia_Rota.Sel_R[ii,17];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAeatr_250PaPurge)] = ModInterfaccia_Rota.Sel_R[ii,18];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAoacf_0Pa)] = 0;
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAoacf_250PaNoPurge)] = ModInterfaccia_Rota.Sel_R[ii,15];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAoacf_250PaPurge)] = ModInterfaccia_Rota.Sel_R[ii,16];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAoacf_500PaNoPurge)] = ModInterfaccia_Rota.Sel_R[ii,19];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAoacf_750PaNoPurge)] = ModInterfaccia_Rota.Sel_R[ii,20];
                    // kTel 0 zeroes all EATR and OACF columns, including those just set from
                    // Sel_R.
                    if (ModInterfaccia.dataInp.kTel == 0)
                    {
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAeatr_250PaNoPurge)] = 0;
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAeatr_250PaPurge)] = 0;
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAoacf_0Pa)] = 0;
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAoacf_250PaNoPurge)] = 0;
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAoacf_250PaPurge)] = 0;
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAoacf_500PaNoPurge)] = 0;
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAoacf_750PaNoPurge)] = 0;
                    }
                    dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_EATR_DPFIX)] = ModInterfaccia_Rota.Sel_R[ii,66];
                    dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_OACF_DPFIX)] = ModInterfaccia_Rota.Sel_R[ii,67];
                    // Diameter, pitch code and rotor count of this row come from Sel_R columns 25
                    // to 27.
                    var Diam = ModInterfaccia_Rota.Sel_R[ii,25];
                    var kPasso = Conversions.ToInteger(Math.Round(ModInterfaccia_Rota.Sel_R[ii,26]));
                    var NumRot = Conversions.ToInteger(Math.Round(ModInterfaccia_Rota.Sel_R[ii,27]));
                    double PrezzoBase, Lavoro, Esso, kSconto;
                    double PesoRotore;

                    // PrezzoBase is Sel_R column 50; Lavoro and Esso (columns 47 and 48) go both
                    // into the size columns and into the product code.
                    PrezzoBase = ModInterfaccia_Rota.Sel_R[ii,50];
                    Lavoro = ModInterfaccia_Rota.Sel_R[ii,47];
                    Esso = ModInterfaccia_Rota.Sel_R[ii,48];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_H)] = ModInterfaccia_Rota.Sel_R[ii,47];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_Larg)] = ModInterfaccia_Rota.Sel_R[ii,48];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_Prof)] = ModInterfaccia_Rota.Sel_R[ii,49];
                    if (ModInterfaccia.dataInp.kTel == 0)
                    {
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_H)] = 0;
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_Larg)] = 0;
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_Prof)] = 200; //80+80+40 minimo per cabinet
                    }
                    PesoRotore = ModInterfaccia_Rota.Sel_R[ii,46];
                    // Weight is rotor weight × NumRot in single mode; any other mode overwrites it
                    // with rotor weight × 2.
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAPeso)] = PesoRotore * NumRot;                            // peso moltiplicato per il numero di settori
                    if (Operators.ConditionalCompareObjectNotEqual(ModInterfaccia.dataInp.ModoCalcolo, ModConst.SINGOLO, false)) //di default calcolo raddoppia il peso...
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAPeso)] = PesoRotore * 2d;
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_Diam)] = Diam;
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_kPasso)] = kPasso;
                    // Drive, energy, COP and balanced-efficiency figures are copied from Sel_R
                    // columns 51 to 64 unchanged.
                    dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_PDrive)] = ModInterfaccia_Rota.Sel_R[ii,51];
                    dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_ADrive)] = ModInterfaccia_Rota.Sel_R[ii,52];
                    dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_VDrive)] = ModInterfaccia_Rota.Sel_R[ii,53];
                    dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_FDrive)] = ModInterfaccia_Rota.Sel_R[ii,54];
                    dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_EffEnergetica)] = ModInterfaccia_Rota.Sel_R[ii,57];
                    dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_ClasseRecu)] = ModInterfaccia_Rota.Sel_R[ii,59];
                    dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_PotenzaElet)] = ModInterfaccia_Rota.Sel_R[ii,55];
                    dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_COP)] = ModInterfaccia_Rota.Sel_R[ii,56];
                    dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_QHRS)] = ModInterfaccia_Rota.Sel_R[ii,60];
                    dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_EtaDryBal)] = ModInterfaccia_Rota.Sel_R[ii,61];
                    dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_EtaHumBal)] = ModInterfaccia_Rota.Sel_R[ii,62];
                    dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTA_EtaDryBal)] = ModInterfaccia_Rota.Sel_R[ii,63];
                    dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTA_EtaHumBal)] = ModInterfaccia_Rota.Sel_R[ii,64];
                    int mate_rota = ModInterfaccia.dataInp.mate_rota;
                    // Discount choice: materials MATROTA_AL and MATROTA_AT use the SL1 discounts,
                    // others SL2; above DIA_MAX_RECU the WS discount replaces WR.
                    if (Conversions.ToBoolean(Operators.OrObject(Operators.CompareObjectEqual(mate_rota, Mod_RotaConst.MATROTA_AL, false), Operators.CompareObjectEqual(mate_rota, Mod_RotaConst.MATROTA_AT, false))))
                    {
                        kSconto = ModInterfaccia.dataInp.kSc_WR_SL1;
                        if (Operators.ConditionalCompareObjectGreater(Diam, Mod_RotaConst.DIA_MAX_RECU, false))
                            kSconto = ModInterfaccia.dataInp.kSc_WS_SL1;
                    }
                    else
                    {
                        kSconto = ModInterfaccia.dataInp.kSc_WR_SL2;
                        if (Operators.ConditionalCompareObjectGreater(Diam, Mod_RotaConst.DIA_MAX_RECU, false))
                            kSconto = ModInterfaccia.dataInp.kSc_WS_SL2;
                    }

                    // Price up to DIA_MAX_RECU: base × discount × 5.48 × multiplier × exchange ×
                    // (1 + transport) × NumRot, doubled outside single mode. Example: base 100,
                    // discount 0.5, multiplier 1, exchange 1, transport 0 and NumRot 1 give 274,
                    // or 548 when not single. Above the limit the base price is used as it is.
                    if (Operators.ConditionalCompareObjectLessEqual(Diam, Mod_RotaConst.DIA_MAX_RECU, false))
                    {
                        prezzo_s = PrezzoBase * kSconto;
                        prezzo_s = prezzo_s * 5.48d;
                        prezzo_s = prezzo_s * ModInterfaccia.dataInp.kMolt;
                        prezzo_s = prezzo_s * dCambio * (1d + dTrasPorto);
                        prezzo_s = prezzo_s * NumRot;
                        if (Operators.ConditionalCompareObjectNotEqual(ModInterfaccia.dataInp.ModoCalcolo, ModConst.SINGOLO, false))
                            prezzo_s = prezzo_s * 2d;
                    }
                    else
                    {
                        prezzo_s = PrezzoBase;
                    }

                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAPrezzo)] = Math.Round(prezzo_s, 0);

                    int jj;
                    jj = 1;

                    // Splits posFlussi into its first three decimal digits; a missing digit gives
                    // Val of an empty string, which is 0. Example: 213 gives nFlusso1 2, nFlusso2
                    // 1 and nFlusso3 3.
                    do
                    {
                        strSiglaRota = Strings.Mid(Conversions.ToString(ModInterfaccia.dataInp.posFlussi), jj, 1);
                        switch (jj)
                        {

                            case 1:
                                {
                                    nFlusso1 = Conversions.ToInteger(Math.Round(Conversion.Val(strSiglaRota)));
                                    break;
                                }

                            case 2:
                                {
                                    nFlusso2 = Conversions.ToInteger(Math.Round(Conversion.Val(strSiglaRota)));
                                    break;
                                }

                            case 3:
                                {
                                    nFlusso3 = Conversions.ToInteger(Math.Round(Conversion.Val(strSiglaRota)));
                                    break;
                                }
                        }
                        jj = jj + 1;
                    }
                    while (jj <= 3);
                    strSiglaRota = "";
                    // TornaSiglaRota receives the digits in the order nFlusso1, nFlusso3, nFlusso2
                    // and returns the sector count through NumSettori.
                    if (Operators.ConditionalCompareObjectLessEqual(Diam, Mod_RotaConst.DIA_MAX_RECU, false))
                        strSiglaRota = ModSiglaRota.TornaSiglaRota(ModInterfaccia.dataInp.kGruppo, ModInterfaccia.dataInp.mate_rota, Diam, kPasso, ModInterfaccia.dataInp.kTel, ModInterfaccia.dataInp.kMatTel, ModInterfaccia.dataInp.Tel_TP, ModInterfaccia.dataInp.kDrive, Lavoro, Esso, nFlusso1, nFlusso3, nFlusso2, ModInterfaccia.dataInp.kCab, ModInterfaccia.dataInp.Purge, ModInterfaccia.dataInp.PowerBelt, NumRot, ModInterfaccia.dataInp.Opz_RuotaSettorized, ModInterfaccia.dataInp.ModoCalcolo, ref NumSettori);
                    else
                    {
                        // Above DIA_MAX_RECU the code comes from Sel_S for this row and the sector
                        // count from Sel_R column 65.
                        strSiglaRota = ModSiglaRotaKling.TornaSiglaRotaKling(ii,ModInterfaccia_Rota.Sel_S);
                        NumSettori = Conversions.ToInteger(Math.Round(ModInterfaccia_Rota.Sel_R[ii,65]));
                    }
                    sOut[ii, 0] = Strings.Trim(strSiglaRota);
                    // OUTROTASingDoppio is 2 when the mode is not SINGOLO or two rotors are used,
                    // otherwise 1.
                    if (Conversions.ToBoolean(Operators.OrObject(Operators.CompareObjectNotEqual(ModInterfaccia.dataInp.ModoCalcolo, ModConst.SINGOLO, false), NumRot == 2)))
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTASingDoppio)] = 2d;
                    else
                    {
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTASingDoppio)] = 1d;
                    }
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_NumSettoriCasing)] = 0;
                    // The casing column is a flag, 1 for more than one sector and 0 otherwise; the
                    // rotor column keeps the count.
                    if (NumSettori > 1)
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_NumSettoriCasing)] = 1;
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_NumSettoriRotor)] = NumSettori;

                    //altri dati calcolo
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTATempAriaRinnovo)] = ModInterfaccia_Rota.Sel_R[ii,32];
                    // Second-condition results come from Sel_R columns 28 to 45 and are written
                    // whether or not the second calculation ran.
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTAUmidRelRinnovo)] = ModInterfaccia_Rota.Sel_R[ii,33];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTAVelocitaRinnovo)] = ModInterfaccia_Rota.Sel_R[ii,36];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTADPrinnovo)] = ModInterfaccia_Rota.Sel_R[ii,38];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTADPrin_Std)] = ModInterfaccia_Rota.Sel_R[ii,43];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTATempAriaEspulsa)] = ModInterfaccia_Rota.Sel_R[ii,34];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTAUmidRelEspulsa)] = ModInterfaccia_Rota.Sel_R[ii,35];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTAVelocitaEspulsa)] = ModInterfaccia_Rota.Sel_R[ii,37];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTADPespulsa)] = ModInterfaccia_Rota.Sel_R[ii,39];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTADPesp_Std)] = ModInterfaccia_Rota.Sel_R[ii,44];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTAPotenza)] = ModInterfaccia_Rota.Sel_R[ii,28];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTAPotenzaSens)] = ModInterfaccia_Rota.Sel_R[ii,29];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTARappTemp)] = ModInterfaccia_Rota.Sel_R[ii,30];
                    // Unlike the first condition, the humidity ratio here is divided by QrVerifica
                    // / Qmvery for every diameter, and the humidity efficiency is Sel_R[31] as it
                    // is.
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTARappHumid)] = ModInterfaccia_Rota.Sel_R[ii,31] / (QrVerifica / Qmvery);
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTATempEfficiency)] = dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTARappTemp)] * QrVerifica / Qmvery;
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTAUmifEfficiency)] = ModInterfaccia_Rota.Sel_R[ii,31];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTATransfHumidity)] = ModInterfaccia_Rota.Sel_R[ii,40];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTAExc_Water)] = ModInterfaccia_Rota.Sel_R[ii,41];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTA_Brina)] = ModInterfaccia_Rota.Sel_R[ii,42];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTAErp)] = ModInterfaccia_Rota.Sel_R[ii,45];
                    if (Operators.ConditionalCompareObjectEqual(ModInterfaccia.dataInp.ModoCalcolo, ModConst.DUE_SERIE, false))
                    {
                        // For DUE_SERIE the second-condition figures are recomputed from the
                        // Second* inputs by AssettoOutEfficienza_SecondoCalcolo.
                        AssettoOutEfficienza_SecondoCalcolo(ii, ModInterfaccia_Rota.Sel_R, ref R_Temp, ref R_H, ref Rend_Temp, ref Rend_H);
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTARappTemp)] = R_Temp;
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTARappHumid)] = R_H;
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTATempEfficiency)] = Rend_Temp;
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTAUmifEfficiency)] = Rend_H;
                    }
                    // 18/10/2022 OACF
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_Qr)] = QrVol;     // Aria fresca
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_Qe)] = QeVol;    // Aria calda
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTA_Qr)] = QrVolVerifica;     // Aria fresca
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTA_Qe)] = QeVolVerifica;     // Aria calda
                    // Qr is QrVol / 3600 × GST, so × 3600 gives QrVol × GST per hour.
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_QsMass)] = Qr * 3600d;  // Portata massica aria fresca Kg/h
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_QeMass)] = Qe * 3600d;     // Portata massica aria calda Kg/h
                    // Flow types other than PORTATA_EFFETTIVA convert the inlet flows with
                    // Qeff_Da_Qs at inlet conditions; PORTATA_EFFETTIVA copies the standard inputs
                    // from dataInp instead.
                    if (Operators.ConditionalCompareObjectNotEqual(ModInterfaccia.dataInp.TipoPortata, ModConst.PORTATA_EFFETTIVA, false))
                    {
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_QsInletActual)] = ModServ.Qeff_Da_Qs(QrVol, postoUmido, TempAriaRinnovoIN, UmidRelRinnovoIN); // Qinlet fresca
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_QeInletActual)] = ModServ.Qeff_Da_Qs(QeVol, postoUmido, TempAriaEspulsaIN, UmidRelEspulsaIN); // Qinlet calda
                    }
                    else
                    {
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_QsInletActual)] = ModInterfaccia.dataInp.PortataAriaRinnovoStd;
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_QeInletActual)] = ModInterfaccia.dataInp.PortataAriaEspulsaStd;
                    }
                    // Outlet actual flows use each side's outlet temperature and humidity from
                    // this row; prezzo_s and prezzo_c only hold them.
                    prezzo_s = dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.OUTROTATempAriaRinnovo)];
                    prezzo_c = dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAUmidRelRinnovo)];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_QsOutletActual)] = ModServ.Qeff_Da_Qs(QrVol, postoUmido, prezzo_s, prezzo_c); //Qoutlet fresca
                    prezzo_s = dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.OUTROTATempAriaEspulsa)];
                    prezzo_c = dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAUmidRelEspulsa)];
                    dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.OUTROTA_QeOutletActual)] = ModServ.Qeff_Da_Qs(QeVol, postoUmido, prezzo_s, prezzo_c); //Qoutlet calda
                    // Second-condition flow figures are written only when the second calculation
                    // is on.
                    if (ModInterfaccia.dataInp.NoCalSecond == 1)
                    {
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTA_QsMass)] = QrVerifica * 3600d;
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTA_QeMass)] = QeVerifica * 3600d;
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondQs_inlet_actual)] = ModServ.Qeff_Da_Qs(QrVolVerifica, postoUmido, TrVerifica, UrVerifica); // Qinlet fresca
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondQe_inlet_actual)] = ModServ.Qeff_Da_Qs(QeVolVerifica, postoUmido, TeVerifica, UeVerifica); // Qinlet calda
                        prezzo_s = dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTATempAriaRinnovo)];
                        prezzo_c = dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTAUmidRelRinnovo)];
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondQs_outlet_actual)] = ModServ.Qeff_Da_Qs(QrVolVerifica, postoUmido, prezzo_s, prezzo_c); //Qoutlet fresca
                        prezzo_s = dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTATempAriaEspulsa)];
                        prezzo_c = dOut[ii,Conversions.ToInteger(ModInterfaccia_Rota.SecondOUTROTAUmidRelEspulsa)];
                        dOut[ii, Conversions.ToInteger(ModInterfaccia_Rota.SecondQe_outlet_actual)] = ModServ.Qeff_Da_Qs(QeVolVerifica, postoUmido, prezzo_s, prezzo_c); //Qoutlet calda
                    }
                    // String columns repeat the currency name, version texts and tariff text for
                    // every row.
                    sOut[ii, Conversions.ToInteger(ModConst.OUT_NOME_VALUTA)] = ModServ.NomeValutaCPQ(ModInterfaccia.dataInp.CodValuta);
                    sOut[ii, Conversions.ToInteger(ModConst.OUT_VER_ROTALIB)] = ModServ.Definisci_VersioniDll(0);
                    sOut[ii, Conversions.ToInteger(ModConst.OUT_VER_RECUBOX)] = ModServ.Definisci_VersioniDll(1);
                    sOut[ii, Conversions.ToInteger(ModConst.OUT_VER_PLT)] = ModServ.Definisci_VersioniDll(2);
                    sOut[ii, Conversions.ToInteger(ModConst.OUT_VER_KLING)] = ModServ.Definisci_VersioniDll(3);
                    sOut[ii, Conversions.ToInteger(ModConst.OUT_TARIFF_NUMBER)] = "8419.50.80";
                    // Units above DIA_MAX_RECU get an empty OUT_RESA text; others get
                    // Descri_Porto.
                    if (Operators.ConditionalCompareObjectGreater(Diam, Mod_RotaConst.DIA_MAX_RECU, false))
                        sOut[ii, Conversions.ToInteger(ModConst.OUT_RESA)] = "";
                    else
                        sOut[ii, Conversions.ToInteger(ModConst.OUT_RESA)] = ModInterfaccia.dataInp.Descri_Porto;
                    // OUT_VALUTA_CPQ is first set to the currency name and then overwritten with
                    // the string from TornaStringaCompostaRota; strSiglaRota is only a holder
                    // here.
                    sOut[ii, Conversions.ToInteger(ModConst.OUT_VALUTA_CPQ)] = ModServ.NomeValutaCPQ(ModInterfaccia.dataInp.CodValuta);
                    string strAHRI = ModServoInfo.TornaAHRI();
                    strSiglaRota = ModServoInfo.TornaStringaCompostaRota(ModInterfaccia.dataInp.CodValuta, strAHRI);
                    sOut[ii, Conversions.ToInteger(ModConst.OUT_VALUTA_CPQ)] = strSiglaRota;
                }
                // Sorts the ret rows by the price column; ret, not nOrd, is what the method
                // returns.
                Mod_ForOrdinamento.Ordina(Conversions.ToInteger(ModInterfaccia_Rota.OUTROTAPrezzo), ref dOut, ref sOut, 34, ret, ref nOrd, false);
            }

            return ret;
        }

        /// <summary>
        /// Same computation as AssettoOutEfficienza for the second condition: outlet state from
        /// Sel_R columns 32 and 33, inlet states and flows from the Second* fields of dataInp.
        /// </summary>
        public void AssettoOutEfficienza_SecondoCalcolo(int i, double[,] Sel_R, ref double R_Temp, ref double R_H, ref double Rend_Temp, ref double Rend_H)
        {
            double W4, Hsaga, Hsup, Hinf, vel_prog;
            double R_T;
            //Calcolo Rendimento
            double H_InEta = Sel_R[i, 33];
            double Qr_Eta = ModInterfaccia.dataInp.SecondPortataAriaRinnovo;
            double Qe_Eta = ModInterfaccia.dataInp.SecondPortataAriaEspulsa;
            // Qm is the smaller of the two second-condition volume flows.
            double Qm = ModRota_Calc.min_D(Qr_Eta, Qe_Eta);
            double T1_Eta = Sel_R[i, 32];

            //    Supply Air Spec. Hum Comp.
            H_InEta = ModServ.B_Calc_X(ModInterfaccia.dataInp.Patm / 1000d, T1_Eta, H_InEta / 100d);
            W4 = ModServ.B_Calc_X(ModInterfaccia.dataInp.Patm / 1000d, ModInterfaccia.dataInp.SecondTempAriaRinnovoIN, ModInterfaccia.dataInp.SecondUmidRelRinnovoIN / 100d);
            Hinf = ModServ.B_Calc_X(ModInterfaccia.dataInp.Patm / 1000d, ModInterfaccia.dataInp.SecondTempAriaEspulsaIN, ModInterfaccia.dataInp.SecondUmidRelEspulsaIN / 100d);
            // Temperature ratio for the second condition, in percent, from its outlet and inlet
            // temperatures.
            R_T = Math.Abs(T1_Eta - ModInterfaccia.dataInp.SecondTempAriaRinnovoIN) / Math.Abs(ModInterfaccia.dataInp.SecondTempAriaEspulsaIN - ModInterfaccia.dataInp.SecondTempAriaRinnovoIN) * 100d;
            Hsup = Math.Abs(H_InEta - W4) / Math.Abs(Hinf - W4) * 100d;
            // Scaled by SecondPortataAriaRinnovo / Qm, which is 1 whenever that flow is the
            // smaller one.
            vel_prog = R_T * Qr_Eta / Qm;
            Hsaga = Hsup * Qr_Eta / Qm;
            R_Temp = R_T;
            R_H = Hsup;
            Rend_Temp = vel_prog;
            Rend_H = Hsaga;
        }

        /// <summary>
        /// Recomputes the temperature and humidity ratios of row i from its outlet state and the
        /// inlet states, then scales them by the flow ratio of the standard volume flows. R_Temp
        /// and R_H receive the ratios, Rend_Temp and Rend_H the scaled efficiencies.
        /// </summary>
        public void AssettoOutEfficienza(int i, double[,] Sel_R, ref double R_Temp, ref double R_H, ref double Rend_Temp, ref double Rend_H)
        {
            double W4, Hsaga, Hsup, Hinf, vel_prog;
            double R_T;
            //Calcolo Rendimento
            double H_InEta = Sel_R[i, 5];
            double Qr_Eta = ModInterfaccia.dataInp.PortataAriaRinnovoStd;
            double Qe_Eta = ModInterfaccia.dataInp.PortataAriaEspulsaStd;
            // Uses the standard volume flows from dataInp, not the mass flows CalcRotativi uses
            // for Qr / Qm.
            double Qm = ModRota_Calc.min_D(Qr_Eta, Qe_Eta);
            double T1_Eta = Sel_R[i, 4];

            //    Supply Air Spec. Hum Comp.
            H_InEta = ModServ.B_Calc_X(ModInterfaccia.dataInp.Patm / 1000d, T1_Eta, H_InEta / 100d);
            // B_Calc_X receives Patm / 1000 and relative humidity / 100; H_InEta, W4 and Hinf hold
            // its values for the outlet, the Rinnovo inlet and the Espulsa inlet states.
            W4 = ModServ.B_Calc_X(ModInterfaccia.dataInp.Patm / 1000d, ModInterfaccia.dataInp.TempAriaRinnovoIN, ModInterfaccia.dataInp.UmidRelRinnovoIN / 100d);
            Hinf = ModServ.B_Calc_X(ModInterfaccia.dataInp.Patm / 1000d, ModInterfaccia.dataInp.TempAriaEspulsaIN, ModInterfaccia.dataInp.UmidRelEspulsaIN / 100d);
            // Temperature ratio = |outlet − inlet| / |exhaust inlet − inlet| × 100. Example: inlet
            // −5, exhaust inlet 20 and outlet 15 give 20 / 25 × 100 = 80.
            R_T = Math.Abs(T1_Eta - ModInterfaccia.dataInp.TempAriaRinnovoIN) / Math.Abs(ModInterfaccia.dataInp.TempAriaEspulsaIN - ModInterfaccia.dataInp.TempAriaRinnovoIN) * 100d;
            // Same ratio on the B_Calc_X values, so the humidity ratio is measured between the
            // outlet and both inlet states.
            Hsup = Math.Abs(H_InEta - W4) / Math.Abs(Hinf - W4) * 100d;
            // Flow scaling: with 3000 and 2500 the factor is 1.2, so a ratio of 80 becomes 96.
            vel_prog = R_T * Qr_Eta / Qm;
            Hsaga = Hsup * Qr_Eta / Qm;
            R_Temp = R_T;
            R_H = Hsup;
            Rend_Temp = vel_prog;
            Rend_H = Hsaga;
        }



    }



}
