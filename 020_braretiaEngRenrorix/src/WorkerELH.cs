/*
 * Runs one selection calculation for an ELH heater dataset. It fills in a default barometric
 * pressure, checks the request through LimitTester and derives the outlet temperature or the
 * required capacity. It then takes the lowest-power selector row that covers that capacity and
 * derives frame sizes, internal dimensions, air velocity, bar cut lengths and their packing into
 * rows. After that it chooses a power-step split, computes a pressure drop, builds a product key
 * string, and fills a shared pricing worksheet to read back price and weight. Every stage reads
 * and writes fields on the same IDatasetELH object, so each depends on outputs set by the stages
 * before it, and Startup must run first to load the parameters used by every Helper.GetParam
 * lookup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace braretia.Eng.Renrorix
{
    /// <summary>
    /// Keeps no calculation state between runs other than the parameter snapshot taken in Startup
    /// and the result list, which Calculate replaces on every call.
    /// </summary>
    class WorkerELH
    {
        #region Objects
        /// <summary>
        /// Reset to a new list at the start of each Calculate, so after a call it holds either
        /// nothing or the one dataset that passed every stage; read it before the next call.
        /// </summary>
        public List<IDatasetELH> pResults;
        /// <summary>
        /// Parameter dictionary taken from the singleton in Startup; every GetParam lookup in this
        /// class reads from it, so it is null until Startup has run.
        /// </summary>
        Dictionary<string, object> moParam;
        /// <summary>
        /// Value copied from Singleton.Expert and passed unchanged as the first argument of every
        /// Helper.GetParam call.
        /// </summary>
        int miExpert;
        #endregion

        #region Class constructor
        public WorkerELH()
        {
            pResults = new List<IDatasetELH>();
            moParam = null;
        }
        #endregion

        /// <summary>
        /// Copies the parameter dictionary reference and the expert value from the singleton and
        /// always returns true; calling it again picks up whatever the singleton holds at that
        /// moment.
        /// </summary>
        public bool Startup()
        {
            moParam = Singleton.GetInstance().ParamRENRORIX;
            miExpert = Singleton.GetInstance().Expert;

            return true;
        }

        /// <summary>
        /// Runs the stages in a fixed order and stops at the first one that returns false. The
        /// order matters: sizing needs OCapT from the air stage, steps need OCap and OSteps from
        /// sizing, the pressure drop needs OVel, and the key and price need all of them. oData is
        /// changed in place even when a later stage fails, so partial outputs can remain on it.
        /// </summary>
        public bool Calculate(IDatasetELH oData)
        {
            pResults = new List<IDatasetELH>();

            // A zero pressure is replaced by the standard-atmosphere barometric formula applied to
            // the altitude IBSea, times 10, which is the unit the air stages divide by 10 to get
            // kPa. IBSea 0 gives 1013.25 and IBSea 1000 gives about 898.7; a non-zero pressure is
            // used as given.
            if (oData.IBPres == 0)
                oData.IBPres = Math.Round(10 * (101.325 * Math.Pow((1 - 0.0000225577 * oData.IBSea), (5.2559))), 2);

            // Mise à jour de la version du logiciel sur les datas en sortie
            oData.OVersion = Helper.pVERSION;
            
            bool rv;  // valeur de retour

            // VM: Family must exist
            if (!LimitTester.TestFamily(oData, moParam))
                rv = false;
            // VM: Options must exists in Options table
            else if (!LimitTester.TestOptions(oData, moParam))
                rv = false;
            // VM: Dimensions must exists in the Dimensions table
            else if (!LimitTester.TestDimensions(oData, moParam))
                rv = false;
            // VM: Air Data limits must be verified
            else if (!LimitTester.TestAirData(ref oData, moParam))
                rv = false;
            // VM: Air Outlet Temperature or capacity
            else if (!CalculateAirOutletDataOrCapacity(oData))
                rv = false;
            // VM: Real returned capacity and the sheet sizes
            else if (!CalculateRealCapacityAndSizes(oData))
                rv = false;
            else if (!CalculateSteps(oData))
                rv = false;
            else if (!CalculateDropEliminator(oData))
                rv = false;
            // VM: Calculate the ELH key
            else
            {
                // The key is built before pricing and does not depend on its result, so OPKey is
                // set even when pricing then fails.
                CreateELHKey(oData);

                // Retrieve Price and Weight
                if (!GetPriceAndWeight(ref oData))
                    rv = false;
                else
                {

                    // VM: Calculate Happened!
                    oData.OCalc = 1;

                    // Safeguard in case prices are too old
                    if (Singleton.GetInstance().NoPriceExpiredKey)
                    {
                        // With the expired-price flag the run still counts as a success and is
                        // added to the results; only the state, type and info fields carry the
                        // warning.
                        oData.ORType = 2;
                        oData.ORState = "W1";
                        oData.ORInfo = "Prices outdated, please ask for new a new key";
                    }
                    else
                    {
                        oData.ORState = "OK";
                        oData.ORType = 0; // No Real Message
                    }

                    // Add result into the Results list
                    pResults.Add(oData);

                    rv = true;
                }
            }

            // renvoi la valeur de retour
            return rv;
        }
        
        /// <summary>
        /// Calculates the input or output temperature based on the given capacity
        /// </summary>
        /// <param name="oData"></param>
        /// <returns></returns>
        private bool CalculateAirOutletDataOrCapacity(IDatasetELH oData)
        {
            // Uses the capacity when ICap is non-zero and otherwise the requested outlet
            // temperature, checks both against parameter ranges and derives the outlet humidity.
            // It writes only OT1, OT2T, OF1, OF2T and OCapT; the real capacity of the chosen row
            // is applied later by CalculateAirOutletDataMax.
            IDatasetELH _with1 = oData;
            double dIT1 = _with1.IT1;
            double dIF1 = _with1.IF1;
            double dIT2 = _with1.IT2;
            double dIF2 = 0;
            double dICap = _with1.ICap;
            double dM = _with1.OM;
            double dIP = _with1.IBPres / 10d;  // Convert to Kpa
            double dOV = _with1.OV;      // Flowrate in m3/h

            // The two branches are inverses: the temperature rise is ICap·1000·1.2 / (0.36·OM).
            // With ICap 10 and OM 3600, 0.36·3600/1.2 = 1080 and 10000/1080 gives a rise of 9.26,
            // so IT1 20 yields IT2 29.26; feeding IT2 29.26 back gives 9.26·3600/1.2·0.36/1000 =
            // 10.0.
            if (dICap != 0)
            {
                // Mode "Outlet T"
                dIT2 = Math.Round(((dICap * 1000) / (0.36 * dM / 1.2)) + dIT1, 2);
            }
            else
            {
                // Mode "Capacity"
                dICap = Math.Round((dIT2 - dIT1) * dM / 1.2 * 0.36 / 1000, 2);
            }

            // Verify Out T Limits
            double[] arrPar = (double[])Helper.Str2Arr(Helper.GetParam(miExpert, "TempLimit", moParam).ToString(), "D", ";");
            // TempLimit is a semicolon pair read as minimum then maximum; a value outside it fails
            // the stage with ER3004 before any humidity work is done.
            if (dIT2 < arrPar[0] | dIT2 > arrPar[1])
            {
                Messages.GetInstance().Add("ER3004", "TESTAIR2", "", "IT2", new object[] { "°C", dIT1 + 0.5, arrPar[1] });
                return false;
            }

            // Verify ICap Limits
            arrPar = (double[])Helper.Str2Arr(Helper.GetParam(miExpert, "CapacityRange", moParam).ToString(), "D", ";");
            // The capacity range is checked in both modes, so a temperature request that implies
            // too much or too little power is also rejected here with ER3006.
            if (dICap < arrPar[0] | dICap > arrPar[1])
            {
                Messages.GetInstance().Add("ER3006", "CALC", "", "ICAP", new object[] { "kW", arrPar[0], arrPar[1] });
                return false;
            }

            // Conversion HR to RH
            double inletHumidRatio = CMollier.HumidRatio(dIT1, dIP, 3, dIF1 / 100, CMollier.MOL_TEMPERATURE.molCelsius);
            // The inlet relative humidity, a percentage and hence divided by 100, becomes a
            // humidity ratio; that ratio is held constant while the relative humidity is
            // recomputed at the outlet temperature and scaled back to a percentage.
            dIF2 = Math.Round(CMollier.Humidity(dIT2, dIP, 5, inletHumidRatio, CMollier.MOL_TEMPERATURE.molCelsius) * 100, 2);

            _with1.OT1 = dIT1;
            _with1.OT2T = dIT2;
            _with1.OF1 = dIF1;
            _with1.OF2T = dIF2;
            _with1.OCapT = dICap;

            _with1 = null;

            return true;
        }

        /// <summary>
        /// Recalculate the Output data in case the user wants to maximize power
        /// </summary>
        /// <param name="oData"></param>
        /// <returns></returns>
        private bool CalculateAirOutletDataMax(IDatasetELH oData)
        {
            // Same temperature and humidity calculation as the capacity branch above, but driven
            // by OCap, the power of the selected table row, and writing OT2 and OF2. Only the
            // temperature limit is checked here; the capacity range was checked against the
            // requested value.
            IDatasetELH _with2 = oData;
            double dOT1 = _with2.OT1;
            double dOF1 = _with2.OF1;
            double dOT2 = 0;
            double dOF2 = 0;
            double dOCap = _with2.OCap;
            double dM = _with2.OM;
            double dP = _with2.IBPres / 10d;  // Convert to Kpa

            // Mode "Capacity"
            dOT2 = Math.Round(((dOCap * 1000) / (0.36 * dM / 1.2)) + dOT1, 2);

            // Verify Out T Limits
            double[] arrPar = (double[])Helper.Str2Arr(Helper.GetParam(miExpert, "TempLimit", moParam).ToString(), "D", ";");
            if (dOT2 < arrPar[0] | dOT2 > arrPar[1])
            {
                Messages.GetInstance().Add("ER3004", "TESTAIR2", "", "IT2", new object[] { "°C", dOT1 + 0.5, arrPar[1] });
                return false;
            }

            // Convert HR to RH
            double inletHumidRatio = CMollier.HumidRatio(dOT1, dP, 3, dOF1 / 100, CMollier.MOL_TEMPERATURE.molCelsius);
            dOF2 = Math.Round(CMollier.Humidity(dOT2, dP, 5, inletHumidRatio, CMollier.MOL_TEMPERATURE.molCelsius) * 100, 2);

            _with2.OT2 = dOT2;
            _with2.OF2 = dOF2;

            _with2 = null;

            return true;
        }

        /// <summary>
        /// Select the Capacity and Size of the ELH based on the calculated capacity using requested options.
        /// </summary>
        /// <param name="oData"></param>
        /// <returns></returns>
        private bool CalculateRealCapacityAndSizes(IDatasetELH oData)
        {
            // Looks up the selector table for the supply, takes the lowest-power row that covers
            // OCapT, and derives all sizing from that row and from the frame and bar tables in the
            // singleton. Each lookup that finds nothing returns false with a message; outputs
            // written before such a return stay on the dataset.
            bool rv;  // valeur de retour
            
            // On positionne oData
            IDatasetELH _with3 = oData;

            // Il faut déjà charger le bon tableau
            string[] arrPar = (string[])Helper.Str2Arr(Helper.GetParam(miExpert, "Supply_" + Conversions.ToString(_with3.ISupID), moParam).ToString(), "S", ";");
            DataTable sel_xls_table = null;  // le tableau qui contient les dimensions et la puissance

            // Only the first entry of the Supply_<ISupID> parameter is used, lower-cased, as the
            // key into SelectorExcel; the same entry, not lower-cased, is later matched against
            // SelName in the frame table.
            if (!Singleton.GetInstance().SelectorExcel.TryGetValue(arrPar[0].ToLowerInvariant(), out sel_xls_table))  // s'il n'est pas trouvé
            {
                Messages.GetInstance().Add("ER9102", "SELECTOR", "", arrPar[0], null); // "Table not found"
                rv = false;
            }
            else
            {
                // Conversion.Str writes a period as decimal separator and a leading space for
                // non-negative values, so the filter reads the same under any culture, for example
                // "Ptot>= 12.5".
                string DriSel = "Ptot>=" + Conversion.Str(_with3.OCapT);

                // ISteps 0 restricts the search to standard rows (StdOpt=1); any other value
                // requires exactly that number of steps.
                if (_with3.ISteps == 0)
                    DriSel = DriSel + " AND StdOpt=1";
                else
                    DriSel = DriSel + " AND Steps=" + Conversions.ToString(_with3.ISteps);

                // On lance les recherches sur le tableau de sélection (ELH, EJS, ...)
                DataRow[] FilRes = sel_xls_table.Select(DriSel, "PTot");
                // Rows are sorted by PTot ascending, so FilRes[0] is the smallest capacity not
                // below the requirement: for 10.0 and rows of 9, 12 and 15, the 12 row is chosen.
                if (FilRes.Count() == 0)
                {
                    Messages.GetInstance().Add("ER3008", "CALC", "", "", null);
                    return false;
                }

                // D'abord déterminer la puissance et le nombre de barrettes
                double dOPH = Conversions.ToDouble(FilRes[0]["Ptot"]);
                // Counts for the eight bar types come from columns ElmA to ElmH of the chosen row,
                // in the same order as barTypes; that order is reused for every eight-slot array
                // below.
                int[] iNBtab = { 0, 0, 0, 0, 0, 0, 0, 0 };
                string[] barTypes = { "A", "B", "C", "D", "E", "F", "G", "H" };
                int x = 0;
                foreach (string sBar in barTypes)
                {
                    iNBtab[x] = Conversions.ToInteger(FilRes[0]["Elm" + sBar]);
                    x += 1;
                }

                // OCap is the row's capacity, not the requested one. Once these fields are set,
                // CalculateAirOutletDataMax recomputes outlet temperature and humidity from OCap,
                // and a temperature outside TempLimit ends the stage there.
                _with3.OStepStd = Conversions.ToInteger(FilRes[0]["StdOpt"]);
                _with3.OSteps = Conversions.ToInteger(FilRes[0]["Steps"]);
                _with3.OProduct = _with3.IProduct;
                _with3.OFamily = _with3.IFamily;
                _with3.OCap = dOPH;
                _with3.ONoElmA = iNBtab[0];
                _with3.ONoElmB = iNBtab[1];
                _with3.ONoElmC = iNBtab[2];
                _with3.ONoElmD = iNBtab[3];
                _with3.ONoElmE = iNBtab[4];
                _with3.ONoElmF = iNBtab[5];
                _with3.ONoElmG = iNBtab[6];
                _with3.ONoElmH = iNBtab[7];

                // Sous-traitance du calcul des sorties en T et en Hr
                if (!CalculateAirOutletDataMax(oData))
                    return false;

                // Calcul des dimensions (frame épaisseur, dimension Hors Tout, etc.)
                // Arrondis
                if (_with3.IFrameTp == 0)
                    _with3.OFrameTp = (int)Math.Round(Conversion.Val(Helper.GetParam(miExpert, "StandardFrameTp_" + _with3.OProduct, moParam).ToString()));
                else
                    _with3.OFrameTp = _with3.IFrameTp;

                // Sizes for MFrame
                if (Operators.CompareString(_with3.IFamily, "EJS", false) != 0)
                {
                    // For family EJS the MFrame sizes start from MFrameSize_W and MFrameSize_H and
                    // are overridden by non-zero inputs; other families get zero. Both fields are
                    // rewritten further down by a rule based on OProduct instead.
                    _with3.OMFrameH = 0;
                    _with3.OMFrameW = 0;
                }
                else
                {
                    _with3.OMFrameW = Conversion.Val(Helper.GetParam(miExpert, "MFrameSize_W", moParam).ToString());
                    _with3.OMFrameH = Conversion.Val(Helper.GetParam(miExpert, "MFrameSize_H", moParam).ToString());

                    if (_with3.IMFrameW != 0)
                        _with3.OMFrameW = _with3.IMFrameW;
                    if (_with3.IMFrameH != 0)
                        _with3.OMFrameH = _with3.IMFrameH;
                }
                string sFilterMode = "";

                // The control type picks the mode letter used both for the frame table and for the
                // Dim columns of the chosen row. Type 0 uses C when lightweight or pressure switch
                // is set and D otherwise, types 1 to 3 use B, and any other value leaves the mode
                // empty, so the frame lookup can only match rows with an empty CMode.
                switch (_with3.ICtrlType)
                {
                    case 0: // "Aucun"
                        if (_with3.IOptB == 1 | _with3.IOptPS == 1) // Lightweight ou PS
                            sFilterMode = "C";
                        else
                            sFilterMode = "D";
                        break;

                    case 1: // "NV"
                    case 2: // "Triac Separate"
                    case 3: // "Triac Integrated"
                        sFilterMode = "B";
                        break;
                }

                // The first frame row for this selector and mode supplies LFR and LLR, which later
                // go into the depth, and WCB, which is added to or taken off the width.
                DataRow[] FilterFilRes = Singleton.GetInstance().FrameManager.Select("SelName like '" + arrPar[0] + "' AND CMode like '" + sFilterMode + "'");
                if (FilterFilRes.Count() == 0)
                {
                    Messages.GetInstance().Add("ER9103", "CALC", "", "CMode=" + sFilterMode, null);
                    return false;
                }

                double dLFR = Conversions.ToDouble(FilterFilRes[0]["LFR"]);
                double dLLR = Conversions.ToDouble(FilterFilRes[0]["LLR"]);
                double dWCB = Conversions.ToDouble(FilterFilRes[0]["WCB"]);

                // Lecture des dimensions minimales pour l'élément chauffant sélectionné
                double dlDimMax1 = Conversions.ToDouble(FilRes[0]["Dim" + sFilterMode + "1"]);
                double dlDimMax2 = Conversions.ToDouble(FilRes[0]["Dim" + sFilterMode + "2"]);
                double dlDimMin1 = Conversions.ToDouble(FilRes[0]["Dim" + sFilterMode + "3"]);
                double dlDimMin2 = Conversions.ToDouble(FilRes[0]["Dim" + sFilterMode + "4"]);
                // iPTC ends up in OHSink: it stays 0 outside mode B and becomes 1 or 2 inside it.
                int iPTC = 0;
                int iShortL = 0;
                // In mode B iPTC starts at 1 when IShortL is 0 and at 2 otherwise, and flips to
                // the other value when the row's DimA1 (for 1) or DimA5 (for 2) is zero. LLR is
                // then read from DimA7 for 2 or DimA3 for 1 instead of the frame table.
                if (Operators.CompareString(sFilterMode, "B", false) == 0)
                {
                    // Lightweight dimensions - Manage Short and Standard lengths
                    iPTC = Conversions.ToInteger(Interaction.IIf(_with3.IShortL == 0, 1, 2));

                    if (iPTC == 1)
                    {
                        // LightWeight Standard Length
                        if (Operators.ConditionalCompareObjectEqual(FilRes[0]["DimA1"], 0, false))
                        {
                            iPTC = 2;
                            iShortL = 0;
                        }
                    }
                    else
                    {
                        // LightWeight Short Length
                        if (Operators.ConditionalCompareObjectEqual(FilRes[0]["DimA5"], 0, false))
                        {
                            iPTC = 1;
                            iShortL = 1;
                        }
                    }

                    dLLR = Conversions.ToDouble(FilRes[0][(string)Interaction.IIf(iPTC == 2, "DimA7", "DimA3")]);
                }

                // Calcul des dimensions Hors Tout pour Width et Height
                double dDimWext = 0;
                double dDimHext = 0;

                // Raw dimensions
                dDimHext = _with3.IDimH;
                if (Operators.CompareString(_with3.OProduct, "EJS", false) == 0)
                    dDimWext = _with3.IDimW;
                else
                    dDimWext = _with3.IDimW;

                // Read Frame Top info
                double dFrameT = _with3.IFrameT;
                double dFrameB = _with3.IFrameB;
                double dFrameS = _with3.IFrameS;
                double dMFrameW = _with3.IMFrameW;
                double dMFrameH = _with3.IMFrameH;

                // Correct the MFrame sizes
                if (Operators.CompareString(_with3.OProduct, "EJS", false) == 0)
                {
                    // Zero inputs fall back to the MFrameSize parameters only for product EJS;
                    // other products keep the input values, which may be zero.
                    if (dMFrameW == 0)
                        dMFrameW = Conversion.Val(Helper.GetParam(miExpert, "MFrameSize_W", moParam).ToString());
                    if (dMFrameH == 0)
                        dMFrameH = Conversion.Val(Helper.GetParam(miExpert, "MFrameSize_H", moParam).ToString());
                }


                // Calculates the Frame Tops
                arrPar = (string[])Helper.Str2Arr(Helper.GetParam(miExpert, "FrameSizesTB" + Conversions.ToString(_with3.OFrameTp), moParam).ToString(), "S", ";");
                // FrameSizesTB<type> is a list of "limit,size" pairs; the first pair whose limit
                // is at least the width raises top and bottom to that size, so non-zero inputs act
                // as minimums. With "600,40;1200,50" and width 1000, a bottom input of 45 becomes
                // 50; if no pair fits, the inputs stay unchanged.
                for (int i = 0; i < arrPar.Length; i++)
                {
                    double[] arrFrame = (double[])Helper.Str2Arr(arrPar[i], "D", ",");
                    if (dDimWext <= arrFrame[0])
                    {
                        // Calculates the bottom frame
                        if (dFrameB < arrFrame[1])
                            dFrameB = arrFrame[1];

                        // Calculates the general top 
                        if (dFrameT < arrFrame[1])
                            dFrameT = arrFrame[1];
                        break;
                    }
                }

                // Calculate the side frames
                arrPar = (string[])Helper.Str2Arr(Helper.GetParam(miExpert, "FrameSizesS" + Conversions.ToString(_with3.OFrameTp), moParam).ToString(), "S", ";");
                // Side frames follow the same first-fit rule, but keyed on the height and read
                // from the FrameSizesS<type> list.
                for (int i = 0; i < arrPar.Length; i++)
                {
                    double[] arrFrame = (double[])Helper.Str2Arr(arrPar[i], "D", ",");
                    if (dDimHext <= arrFrame[0])
                    {
                        if (dFrameS < arrFrame[1])
                            dFrameS = arrFrame[1];

                        break;
                    }
                }

                // Calculates Internal dimensions: Width, Height
                _with3.OFrameB = dFrameB;
                _with3.OFrameT = dFrameT;
                _with3.OFrameS = dFrameS;
                // These replace the MFrame values set earlier from IFamily with the OProduct-based
                // ones computed above.
                _with3.OMFrameH = dMFrameH;
                _with3.OMFrameW = dMFrameW;

                _with3.ODimHext = _with3.IDimH;
                // OFrameTp is the input frame type, or StandardFrameTp_<product> when that input
                // is 0. Type 2 adds WCB to the outside width and takes nothing off the height;
                // other types keep the outside width and remove top, bottom, side and WCB. For
                // example, W 1000, H 800, top and bottom 50, side 40 and WCB 100 give an internal
                // size of 860 by 700.
                if (_with3.OFrameTp == 2)
                {
                    _with3.ODimWext = dDimWext + dWCB;
                    _with3.ODimHint = _with3.ODimHext;
                    _with3.ODimWint = _with3.ODimWext - dWCB;
                }
                else
                {
                    _with3.ODimWext = dDimWext;
                    _with3.ODimHint = _with3.ODimHext - _with3.OFrameB - _with3.OFrameT;
                    _with3.ODimWint = _with3.ODimWext - dWCB - dFrameS;
                }
                _with3.ODimCB = dWCB;

                // Calculate air speed
                _with3.OVel = Math.Round((_with3.OV / 3600 / (_with3.ODimWint * _with3.ODimHint * 0.000001)), 2);

                // Verify if Vel passes the valid range
                double[] arrVel = (double[])Helper.Str2Arr(Helper.GetParam(miExpert, "VelocityLimit", moParam).ToString(), "D", ";");
                // OV is divided by 3600 and by the internal area times 0.000001: OV 3600 with 860
                // by 700 gives 1 / 0.602 = 1.66. A velocity outside VelocityLimit only posts
                // ER3014 and the calculation goes on.
                if (arrVel[0] > _with3.OVel | arrVel[1] < _with3.OVel)
                    Messages.GetInstance().Add("ER3014", "TESTAIR2", "", "OVel", new double[] { arrVel[0], arrVel[1] });

                // Converting ODimHint => Select if it is a short length
                if (_with3.ODimHint >= dlDimMax1)
                    iShortL = 1;
                else if (_with3.ODimHint >= dlDimMin1)
                    iShortL = 0;
                else
                {
                    // An internal height of at least Dim<mode>1 counts as short length (OShortL 1)
                    // and one between Dim<mode>3 and Dim<mode>1 as standard (0); anything lower
                    // fails here, and the message carries the larger of the two limits.
                    Messages.GetInstance().Add("ER3401", "CALC", "", "", new object[] { Interaction.IIf((dlDimMax1 > dlDimMin1), dlDimMax1, dlDimMin1) });
                    return false;
                }
                // Sauvegarder le type de bord latéral dans la sortie
                _with3.OShortL = iShortL;

                // Sauvegarder le type de dissipateur dans la sortie
                _with3.OHSink = iPTC;

                // Calculates the barrettes
                double dBARDistS = Conversion.Val(Helper.GetParam(miExpert, "BARDistS", moParam).ToString());
                // By their use below, BARDistS is taken off the internal width, BARDistTB off each
                // end of the internal height, BARDistRH is the pitch of height rows and of cut
                // lengths, and BARDistRD is added to the depth for each extra depth row.
                double dBARDistTB = Conversion.Val(Helper.GetParam(miExpert, "BARDistTB", moParam).ToString());
                double dBARDistRD = Conversion.Val(Helper.GetParam(miExpert, "BARDistRD", moParam).ToString());
                double dBARDistRH = Conversion.Val(Helper.GetParam(miExpert, "BARDistRH", moParam).ToString());

                DataTable tableBar = Singleton.GetInstance().BarManager;
                double dLWidthMin = _with3.ODimWint - dBARDistS;
                // The number of height rows is the free height divided by the pitch, truncated,
                // plus one, then made even. Height 700 with clearance 50 and pitch 40 gives 600/40
                // = 15, plus one is 16, which is kept; 680 gives 14.5, truncated to 14, plus one
                // is 15, which drops to 14.
                int iNR = (int)Math.Round(Conversion.Fix((_with3.ODimHint - (dBARDistTB * 2)) / dBARDistRH) + 1);
                if (iNR / 2 != (iNR / (double)2))
                    iNR = (iNR - 1);

                _with3.OCuElmA = 0;
                _with3.OCuElmB = 0;
                _with3.OCuElmC = 0;
                _with3.OCuElmD = 0;
                _with3.OCuElmE = 0;
                _with3.OCuElmF = 0;
                _with3.OCuElmG = 0;
                _with3.OCuElmH = 0;

                iNBtab = new int[] { _with3.ONoElmA, _with3.ONoElmB, _with3.ONoElmC, _with3.ONoElmD, _with3.ONoElmE, _with3.ONoElmF, _with3.ONoElmG, _with3.ONoElmH };
                int[] iCutLoaps = { 0, 0, 0, 0, 0, 0, 0, 0 };
                int tabVal = 0;
                int iTmpTotalBars = 0;

                // Actualisation des Cutouts
                foreach (string tmpBarType in barTypes)
                {
                    // Each type with bars takes the smallest Loops value among BarManager rows of
                    // that type whose Lmin fits the usable width; a type with no such row fails
                    // with ER9106. Types with a zero count keep 0 loops and add nothing to the bar
                    // total.
                    if (iNBtab[tabVal] == 0)
                        tabVal += 1;
                    else
                    {
                        DataRow[] BarRes = tableBar.Select("BarTp like '" + tmpBarType + "' AND Lmin <= " + Conversion.Str(dLWidthMin), "Loops");
                        if (BarRes.Count() == 0)
                        {
                            Messages.GetInstance().Add("ER9106", "CALC", "", "", null);
                            return false;
                        }
                        else
                        {
                            // Giving loop number
                            iCutLoaps[tabVal] = Conversions.ToInteger(BarRes[0]["Loops"]);
                            iTmpTotalBars = iTmpTotalBars + iNBtab[tabVal];
                            tabVal += 1;
                        }
                    }
                }
                _with3.OCuElmA = iCutLoaps[0];
                _with3.OCuElmB = iCutLoaps[1];
                _with3.OCuElmC = iCutLoaps[2];
                _with3.OCuElmD = iCutLoaps[3];
                _with3.OCuElmE = iCutLoaps[4];
                _with3.OCuElmF = iCutLoaps[5];
                _with3.OCuElmG = iCutLoaps[6];
                _with3.OCuElmH = iCutLoaps[7];

                RowOptimizer aOpt;

                // Préparation calcul du dimensionnement
                aOpt = new RowOptimizer();
                // One slot per bar, filled in type order A to H; each bar's cut length is its
                // type's loop count times the row pitch, rounded, so 3 bars with 10 loops at pitch
                // 40 add three elements of 400.
                int[] tmpElements = new int[(iTmpTotalBars - 1 + 1)];
                double[] tmpCutLens = new double[8];
                tabVal = 0;
                int i1 = 0;
                do
                {
                    tmpCutLens[i1] = iCutLoaps[i1] * dBARDistRH;
                    if (tmpCutLens[i1] != 0)
                    {
                        for (int j = 1, loopTo = iNBtab[i1]; j <= loopTo; j++)
                        {
                            tmpElements[tabVal] = (int)Math.Round(tmpCutLens[i1]);
                            tabVal += 1;
                        }
                    }
                    i1 += 1;
                }
                while (i1 <= 7);

                // Each packing bin is one depth row holding the span of the height rows, (iNR - 1)
                // times the pitch, with one pitch as the gap; 16 rows at pitch 40 give a bin of
                // 600.
                aOpt.CutGap = (int)Math.Round(dBARDistRH);
                aOpt.BinHeight = (int)Math.Round(((iNR - 1) * dBARDistRH));

                aOpt.Elements = tmpElements;

                // Résolution n°1
                int[][][] dResults = new int[4][][];
                int optAlgo = 0;
                int tmpRows = -1;

                // Try all algorithms
                for (int i = 0; i <= 3; i++)
                {
                    // All four algorithm values are run on the same elements and the one giving
                    // the fewest rows is kept; the strict comparison keeps the earlier algorithm
                    // on a tie.
                    aOpt.Algorithm = (RowOptimizer.BinPackingAlgorithm)i;
                    aOpt.Go();
                    dResults[i] = aOpt.Result;

                    // Verify if it is better
                    if (tmpRows == -1)
                    {
                        optAlgo = i;
                        tmpRows = dResults[i].Length;
                    }
                    else
                    {
                        if (tmpRows > dResults[i].Length)
                        {
                            optAlgo = i;
                            tmpRows = dResults[i].Length;
                        }
                    }
                }

                // Cleanup
                aOpt = null;

                // ORowsH holds the number of height rows and ORowsD the number of depth rows the
                // bars were packed into.
                int iElmRows = dResults[optAlgo].Length;

                _with3.ORowsH = iNR;
                _with3.ORowsD = iElmRows;

                string[] parOut;
                parOut = new string[(iElmRows - 1 + 1)];
                // Combine each row to its cutting list (e.g. 2x500+2x450)
                for (int i = 0; i < iElmRows; i++)
                {
                    ArrayList tmpA;
                    tmpA = new ArrayList();
                    {
                        // Count the number of same cutting lenght
                        var loopTo2 = dResults[optAlgo][i].Count() - 1;
                        // Equal lengths within a row are merged into {count, length} pairs in the
                        // order they first appear, so a row {400, 400, 360} becomes 2x400 and
                        // 1x360.
                        for (int j = 0; j <= loopTo2; j++)
                        {
                            bool addVal;
                            addVal = true;
                            var loopTo3 = tmpA.Count - 1;
                            for (int k = 0; k <= loopTo3; k++)
                            {
                                int[] tmpB = (int[])tmpA[k];
                                if (dResults[optAlgo][i][j] == tmpB[1])
                                {
                                    tmpB[0] += 1;
                                    addVal = false;
                                    break;
                                }
                            }
                            if (addVal)
                                tmpA.Add(new int[] { 1, dResults[optAlgo][i][j] });
                        }
                    }

                    parOut[i] = "";
                    foreach (int[] row in tmpA)
                    {
                        if (Operators.CompareString(parOut[i], "", false) != 0)
                            parOut[i] = parOut[i] + "+";
                        parOut[i] = parOut[i] + row[0] + "x" + row[1];
                    }
                }
                // Rows are joined with semicolons, giving for example "2x400+1x360;3x400".
                _with3.ODimInfo = String.Join(";", parOut);

                // Calcul de la longueur externe (facile) et de la profondeur
                double dDim_Dext = dLLR + (iElmRows - 1) * dBARDistRD + dLFR;
                double dMinH = Conversion.Val(Helper.GetParam(miExpert, "MinimalDepth", moParam).ToString());
                // Depth is LLR plus one BARDistRD per extra depth row plus LFR, raised to
                // MinimalDepth when smaller; with LLR 100, LFR 80, 3 rows and pitch 60 it is 300.
                _with3.ODimDext = Conversions.ToDouble(Interaction.IIf((dDim_Dext >= dMinH), dDim_Dext, dMinH));

                // Get the supply name
                string[] stmpString = (string[])Helper.Str2Arr(Helper.GetParam(miExpert, "KEY_TSNAME", moParam).ToString(), "S", ";");
                // IOptTS is 1-based here: IOptTS 1 selects the first KEY_TSNAME entry.
                _with3.OOptTS = stmpString[_with3.IOptTS - 1];

                _with3 = null;

                rv = true;
            }

            return rv;
        }

        // Sélection du type de régulation en fonction de la puissance trouvée
        private bool CalculateSteps(IDatasetELH oData)
        {
            
            // Picks the step split for the chosen capacity from StepManager, sorted by Steps so
            // the match with the fewest steps wins. A non-zero OSteps from the selector row must
            // match exactly, while 0 accepts any; the method always returns true.
            IDatasetELH _with4 = oData;

            // Get all the steps controls for the requested capacity
            DataRow[] FilRes = Singleton.GetInstance().StepManager.Select("PTot=" + Conversion.Str(_with4.OCap) + (Interaction.IIf(_with4.OSteps == 0, "", " AND Steps=" + Conversions.ToString(_with4.OSteps))), "Steps");
            // Without a match the heater gets a single step carrying the whole capacity, and the
            // other step powers are zeroed.
            if (FilRes.Count() == 0)
            {
                _with4.OSteps = 1;
                _with4.OStepP1 = _with4.OCap;
                _with4.OStepP2 = 0;
                _with4.OStepP3 = 0;
                _with4.OStepP4 = 0;
                _with4.OStepP5 = 0;
            }
            else
            {
                _with4.OSteps = Conversions.ToInteger(FilRes[0]["Steps"]);
                _with4.OStepP1 = Conversions.ToDouble(FilRes[0]["P1"]);
                _with4.OStepP2 = Conversions.ToDouble(FilRes[0]["P2"]);
                _with4.OStepP3 = Conversions.ToDouble(FilRes[0]["P3"]);
                _with4.OStepP4 = Conversions.ToDouble(FilRes[0]["P4"]);
                _with4.OStepP5 = Conversions.ToDouble(FilRes[0]["P5"]);
            }


            _with4 = null;
            
            return true;
        }

        /// <summary>
        /// Calculates the pressure drops
        /// </summary>
        /// <param name="oData"></param>
        /// <returns></returns>
        private bool CalculateDropEliminator(IDatasetELH oData)
        {
            // The first PressDropF value selects the model: 0 takes the second value as a fixed
            // drop, and 1 evaluates a + b·OVel + c·OVel² with the next three values, rounded to a
            // whole number. With "1;100;2;3" and OVel 2 that is 100 + 4 + 12 = 116. Any other mode
            // leaves ODp as it was; the method always returns true.
            IDatasetELH _with5 = oData;

            string[] arrPar = Helper.GetParam(miExpert, "PressDropF", moParam).ToString().Split(';');
            double dCorrType = Conversion.Val(arrPar[0]);

            if (dCorrType ==0)
                _with5.ODp = Conversion.Val(arrPar[1]);
            else if (dCorrType == 1)
            {
                // Sum(ai * Val^i) so we can use this formula  = ...
                // 105.2729 + dA * Val + db * Val^2.
                _with5.ODp = Math.Round((Conversion.Val(arrPar[1]) + Conversion.Val(arrPar[2]) * _with5.OVel + Conversion.Val(arrPar[3]) * Math.Pow(_with5.OVel, 2)), 0);
            }

            _with5 = null;

            return true;
        }


        /// <summary>
        /// Create the ELH key based on the selected options
        /// </summary>
        /// <param name="oData"></param>
        private void  CreateELHKey(IDatasetELH oData)
        {
            // Construction de la clé du produit
            var partKEY = new StringBuilder();

            // Builds OPKey from sections mostly separated by spaces: product, control, outside
            // sizes, power and steps, supply, optional flags, timer supply, frame material, type
            // and sizes, heat sink and rows, cut list, gland type and position, IP class and
            // connection side. List lookups use 0-based indexes, except the supply (ISupID) and
            // the frame type (OFrameTp), which are 1-based.
            IDatasetELH _with6 = oData;

            // Structure de la clé Produit(Production réel à modifier)
            partKEY.Append(Helper.GetParam(miExpert, "KEY_PROD_" + _with6.OProduct, moParam).ToString());

            // Control Type
            partKEY.Append(" ");
            partKEY.Append(Helper.GetParam(miExpert, "KEY_CTRL", moParam).ToString().Split(';')[_with6.ICtrlType]);

            // Dimensions
            partKEY.Append(" ");
            // Each outside size is padded to four digits, so 1000, 800 and 350 become
            // "1000x0800x0350".
            partKEY.Append(Strings.Format(_with6.ODimWext, "0000"));
            partKEY.Append("x");
            partKEY.Append(Strings.Format(_with6.ODimHext, "0000"));
            partKEY.Append("x");
            partKEY.Append(Strings.Format(_with6.ODimDext, "0000"));

            // Power & stages
            partKEY.Append(" ");
            partKEY.Append(Strings.Format(_with6.OCap, "00") + "kW");
            // The S and P groups both show OSteps unless ISupTp is non-zero, in which case P is
            // fixed at 1; 9 kW in 3 steps with ISupTp 0 gives "09kW(S3)(P3)".
            partKEY.Append("(S" + Conversions.ToString(_with6.OSteps) + ")");

            if (_with6.ISupTp == 0)
                partKEY.Append("(P" + Conversions.ToString(_with6.OSteps) + ")");
            else
                partKEY.Append("(P1)");

            // Power supply
            partKEY.Append(" ");
            partKEY.Append(Helper.GetParam(miExpert, "KEY_SUPP", moParam).ToString().Split(';')[_with6.ISupID - 1]);

            // Optional supply
            if (_with6.IOptTFA != 0)
            {
                // Each optional flag adds its token only when set, so a key holds anywhere from
                // none to all seven of TFA, PTC, PS, K, AL, REI and HR, always in this order.
                partKEY.Append(" ");
                partKEY.Append("TFA");
            }

            // Anticipation control
            if (_with6.IOptPTC != 0)
            {
                partKEY.Append(" ");
                partKEY.Append("PTC");
            }

            // Pressure switch
            if (_with6.IOptPS != 0)
            {
                partKEY.Append(" ");
                partKEY.Append("PS");
            }

            // Lightweight
            if (_with6.IOptB != 0)
            {
                partKEY.Append(" ");
                partKEY.Append("K");
            }

            // aluminium sheet
            if (_with6.IOptAC != 0)
            {
                partKEY.Append(" ");
                partKEY.Append("AL");
            }

            // REI caution = smaller internal Height
            if (_with6.IOptRei != 0)
            {
                partKEY.Append(" ");
                partKEY.Append("REI");
            }

            // Security aux hall
            if (_with6.IOptHr != 0)
            {
                partKEY.Append(" ");
                partKEY.Append("HR");
            }

            // Impulse timer supply
            partKEY.Append(" ");
            partKEY.Append(_with6.OOptTS);

            // Frame Material (ICA, IFS)
            partKEY.Append(" ");
            partKEY.Append(Helper.GetParam(miExpert, "KEY_FRAMEMAT", moParam).ToString().Split(';')[_with6.IFrameMat]);

            // Frame Type
            partKEY.Append("-");
            partKEY.Append(Helper.GetParam(miExpert, "KEY_FRAMETP", moParam).ToString().Split(';')[_with6.OFrameTp - 1]);

            // Size of the top, Bottom, sides
            partKEY.Append("-");
            // Frame sizes use two digits and CB three, so top 50, bottom 50, side 40 and CB 100
            // give "-50-50-40-100".
            partKEY.Append(Strings.Format(_with6.OFrameT, "00"));
            partKEY.Append("-");
            partKEY.Append(Strings.Format(_with6.OFrameB, "00"));
            partKEY.Append("-");
            partKEY.Append(Strings.Format(_with6.OFrameS, "00"));

            // Size of the CB
            partKEY.Append("-");
            partKEY.Append(Strings.Format(_with6.ODimCB, "000"));

            // The MFrame is different for EJS: iW, iH
            if (_with6.OMFrameW != 0)
            {
                // The MFrame pair is written only when its width is non-zero, so keys for such
                // products carry two extra fields.
                partKEY.Append("-");
                partKEY.Append(Strings.Format(_with6.OMFrameW, "00"));
                partKEY.Append("-");
                partKEY.Append(Strings.Format(_with6.OMFrameH, "00"));
            }

            // Heat sink and rows
            partKEY.Append(" ");
            // Heat sink value, then height rows and depth rows, for example "1-16.3".
            partKEY.Append(_with6.OHSink);
            partKEY.Append("-");
            partKEY.Append(Conversions.ToString(_with6.ORowsH));
            partKEY.Append(".");
            partKEY.Append(Conversions.ToString(_with6.ORowsD));

            // Cut List
            var sbCutLen = new StringBuilder();

            // Each type with bars adds a line "<count><type><loops>", so 3 A bars at 10 loops and
            // 2 B bars at 12 end up as "3A10+2B12" after the join below.
            if (_with6.ONoElmA != 0)
                sbCutLen.AppendLine(Conversions.ToString(_with6.ONoElmA) + "A" + Conversions.ToString(_with6.OCuElmA));

            if (_with6.ONoElmB != 0)
                sbCutLen.AppendLine(Conversions.ToString(_with6.ONoElmB) + "B" + Conversions.ToString(_with6.OCuElmB));

            if (_with6.ONoElmC != 0)
                sbCutLen.AppendLine(Conversions.ToString(_with6.ONoElmC) + "C" + Conversions.ToString(_with6.OCuElmC));

            if (_with6.ONoElmD != 0)
                sbCutLen.AppendLine(Conversions.ToString(_with6.ONoElmD) + "D" + Conversions.ToString(_with6.OCuElmD));

            if (_with6.ONoElmE != 0)
                sbCutLen.AppendLine(Conversions.ToString(_with6.ONoElmE) + "E" + Conversions.ToString(_with6.OCuElmE));

            if (_with6.ONoElmF != 0)
                sbCutLen.AppendLine(Conversions.ToString(_with6.ONoElmF) + "F" + Conversions.ToString(_with6.OCuElmF));

            if (_with6.ONoElmG != 0)
                sbCutLen.AppendLine(Conversions.ToString(_with6.ONoElmG) + "G" + Conversions.ToString(_with6.OCuElmG));

            if (_with6.ONoElmH != 0)
                sbCutLen.AppendLine(Conversions.ToString(_with6.ONoElmH) + "H" + Conversions.ToString(_with6.OCuElmH));

            // Each line ends in the platform newline, so replacing it with "+" leaves one trailing "+",
            // which the next step cuts off. At least one element count must be non-zero, otherwise the
            // length passed to Left is negative.
            string strCuts = sbCutLen.ToString().Replace(Environment.NewLine, "+");

            partKEY.Append(" ");
            partKEY.Append(Strings.Left(strCuts, strCuts.Length - 1));

            // ELH gland
            partKEY.Append(" ");
            // Gland type, IP class and connection side are looked up by 0-based index, while the
            // gland position is appended as its raw value.
            partKEY.Append(Helper.GetParam(miExpert, "KEY_GLANDTP", moParam).ToString().Split(';')[_with6.IGlTp]);

            // ELH gland position
            partKEY.Append(" ");
            partKEY.Append(_with6.IGlPos);

            // ELH IP Class
            partKEY.Append(" ");
            partKEY.Append(Helper.GetParam(miExpert, "KEY_IPCLASS", moParam).ToString().Split(';')[_with6.IIPClass]);

            // ELH IC Side
            partKEY.Append(" ");
            partKEY.Append(Helper.GetParam(miExpert, "KEY_ICONSIDE", moParam).ToString().Split(';')[_with6.IConSide]);

            _with6.OPKey = partKEY.ToString();
            _with6 = null;
        }


        /// <summary>
        /// Fills the shared pricing worksheet for the dataset's family, recalculates it and reads
        /// back price and weight. Only family ELH has a worksheet; any other family gets price and
        /// weight 0 and a false return. The ref parameter is never reassigned, so callers see only
        /// the field changes.
        /// </summary>
        public bool GetPriceAndWeight(ref IDatasetELH oData)
        {
            bool rv=false;

            // On positionne oData
            IDatasetELH _with7 = oData;
            
            SpreadsheetGear.IWorksheet oWks = null;
            string ProductFamily = oData.OFamily;
            double[] tmpReb = null;

            //Family info
            if (Operators.CompareString(ProductFamily, "ELH", false) == 0)
            {
                oWks = Singleton.GetInstance().PPriceELH;
                tmpReb = Singleton.GetInstance().RebELH;
            }
            

            if ((oWks != null))
            {
                // The worksheet comes from the singleton and is shared, so the input writes, the
                // recalculation and the result reads all happen while the workbook set lock is
                // held; the finally block releases it even after an exception.
                try
                {
                    // Get the lock for the price file before executing the Recalculate method
                    oWks.WorkbookSet.GetLock();

                    IDatasetELH _with8 = oData;

                    // VMP Input Integration
                    oWks.Cells["B3"].Value = Helper.GetParam(miExpert, "KEY_PROD_" + _with8.OProduct, moParam).ToString();
                    // Cells B3 to B62 form the sheet's input layout: labels go in as the same
                    // parameter strings used in the product key, and counts, sizes and flags go in
                    // as raw values.
                    oWks.Cells["B4"].Value = Helper.GetParam(miExpert, "KEY_CTRL", moParam).ToString().Split(';')[_with8.ICtrlType];

                    oWks.Cells["B5"].Value = _with8.ISupID;
                    oWks.Cells["B6"].Value = _with8.OHSink;

                    oWks.Cells["B7"].Value = _with8.ONoElmA;
                    oWks.Cells["B8"].Value = _with8.ONoElmB;

                    oWks.Cells["B9"].Value = _with8.OCuElmA;
                    oWks.Cells["B10"].Value = _with8.OCuElmB;

                    oWks.Cells["B11"].Value = _with8.ORowsH;
                    oWks.Cells["B12"].Value = _with8.ORowsD;

                    oWks.Cells["B13"].Value = _with8.ODimWint;
                    oWks.Cells["B14"].Value = _with8.ODimHint;
                    oWks.Cells["B15"].Value = _with8.ODimWext;
                    oWks.Cells["B16"].Value = _with8.ODimHext;
                    oWks.Cells["B17"].Value = _with8.ODimDext;
                    oWks.Cells["B18"].Value = _with8.ODimCB;

                    // The frame type label is indexed by OFrameTp, which is 1-based, as in the product key.
                    oWks.Cells["B19"].Value = Helper.GetParam(miExpert, "KEY_FRAMETP", moParam).ToString().Split(';')[_with8.OFrameTp - 1];
                    oWks.Cells["B20"].Value = _with8.OFrameT;
                    oWks.Cells["B21"].Value = _with8.OFrameB;
                    oWks.Cells["B22"].Value = _with8.OFrameS;
                    oWks.Cells["B23"].Value = Helper.GetParam(miExpert, "KEY_FRAMEMAT", moParam).ToString().Split(';')[_with8.IFrameMat];
                    oWks.Cells["B24"].Value = Helper.GetParam(miExpert, "KEY_BARMAT", moParam).ToString().Split(';')[_with8.IBarMat];

                    oWks.Cells["B25"].Value = _with8.IOptTS;   // Type alimentation ELH
                    oWks.Cells["B26"].Value = _with8.IOptPTC;
                    oWks.Cells["B27"].Value = _with8.IOptPS;
                    oWks.Cells["B28"].Value = _with8.IOptB;
                    oWks.Cells["B29"].Value = _with8.OSteps;
                    oWks.Cells["B30"].Value = _with8.IOptTFA;

                    // ELH gland
                    oWks.Cells["B31"].Value = _with8.IGlPos;
                    oWks.Cells["B32"].Value = Helper.GetParam(miExpert, "KEY_GLANDTP", moParam).ToString().Split(';')[_with8.IGlTp];

                    oWks.Cells["B33"].Value = Helper.GetParam(miExpert, "KEY_IPCLASS", moParam).ToString().Split(';')[_with8.IIPClass];

                    // ELH
                    oWks.Cells["B34"].Value = _with8.ISupTp;

                    oWks.Cells["B35"].Value = _with8.IOptAC;
                    oWks.Cells["B36"].Value = _with8.IOptRei;
                    oWks.Cells["B37"].Value = _with8.IOptHr;

                    double[] arrTempOut = (double[])Helper.Str2Arr(Helper.GetParam(miExpert, "TempOutRanges", moParam).ToString(), "D", ";");
                    double iTempOut = _with8.OT2;
                    int iCnt = arrTempOut.Count();
                    // B38 gets the 1-based index of the first TempOutRanges bound not below OT2,
                    // so bounds 40;60;80 with OT2 55 give 2. If OT2 exceeds every bound, B38 is
                    // not written and keeps whatever the shared sheet held before.
                    for (int i = 1, loopTo = iCnt; i <= loopTo; i++)
                    {
                        if (iTempOut <= arrTempOut[(i - 1)])
                        {
                            oWks.Cells["B38"].Value = i;  // TempRange
                            break;
                        }
                    }

                    oWks.Cells["B39"].Value = Helper.GetParam(miExpert, "KEY_ICONSIDE", moParam).ToString().Split(';')[_with8.IConSide];
                    oWks.Cells["B40"].Value = _with8.OShortL;
                    oWks.Cells["B41"].Value = _with8.OCap;

                    oWks.Cells["B42"].Value = _with8.ONoElmC;
                    oWks.Cells["B43"].Value = _with8.ONoElmD;
                    oWks.Cells["B44"].Value = _with8.ONoElmE;
                    oWks.Cells["B45"].Value = _with8.ONoElmF;
                    oWks.Cells["B46"].Value = _with8.ONoElmG;
                    oWks.Cells["B47"].Value = _with8.ONoElmH;

                    oWks.Cells["B48"].Value = _with8.OCuElmC;
                    oWks.Cells["B49"].Value = _with8.OCuElmD;
                    oWks.Cells["B50"].Value = _with8.OCuElmE;
                    oWks.Cells["B51"].Value = _with8.OCuElmF;
                    oWks.Cells["B52"].Value = _with8.OCuElmG;
                    oWks.Cells["B53"].Value = _with8.OCuElmH;

                    oWks.Cells["B54"].Value = _with8.OStepStd;

                    // Reb ListPrice
                    oWks.Cells["B60"].Value = tmpReb[0];  
                    // The three RebELH values from the singleton go into B60 to B62; tmpReb is set
                    // in the same branch as the worksheet, so it is present whenever this code
                    // runs.
                    oWks.Cells["B61"].Value = tmpReb[1];
                    oWks.Cells["B62"].Value = tmpReb[2];

                    // Cleanup
                    _with8 = null;

                    // Calculate the SpreadSheet
                    oWks.WorkbookSet.CalculateFullRebuild();

                    // Get back recalculated values


                    // > Prices
                    if (oWks.Cells["F3"].ValueType == SpreadsheetGear.ValueType.Error)  // if no valid price, small hack to avoid crash
                        _with7.OPrice = 0;
                    else
                        _with7.OPrice = Conversions.ToDouble(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(null, typeof(Math), "Round", new object[] { oWks.Cells["F3"].Value, 0 }, null, null, null));

                    // Price and weight are rounded to 0 and 1 decimals through a late-bound
                    // Math.Round on the cell values; only the price cell is checked for an error
                    // value, and the weight is converted directly.
                    _with7.OWeight = Conversions.ToDouble(Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(null, typeof(Math), "Round", new object[] { oWks.Cells["F4"].Value, 1 }, null, null, null));

                    // Make the pricer transparent
                    if (Singleton.GetInstance().DebugPriceRENRORIX != 0)
                    {
                        
                        // When price debugging is on, the filled sheet is saved under a fixed
                        // per-family file name in the temp folder. Each run overwrites the previous file.
                        string sDebugFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "RENRORIXTest" + ProductFamily + ".xlsx");

                        if (System.IO.File.Exists(sDebugFile))
                            System.IO.File.Delete(sDebugFile);

                        oWks.SaveAs(sDebugFile, SpreadsheetGear.FileFormat.OpenXMLWorkbook);
                    }

                    // Return value
                    rv = true;
                }
                catch (Exception)
                {
                    // Any exception from cell access, parameter lookup, indexing or conversion
                    // ends pricing with false; fields written before the failure keep their new
                    // values.
                    rv = false;
                }
                finally
                {
                    // Always release the lock on the spreadsheet
                    oWks.WorkbookSet.ReleaseLock();
                }
            }
            else
            {
                // Return default value
                _with7.OPrice = 0;
                // Without a worksheet, price and weight are reset to 0 and rv stays false, so
                // Calculate treats the run as failed and adds nothing to the results.
                _with7.OWeight = 0;
            }

            // Cleanup
            _with7 = null;

            return rv;
        }
    }
}
