/*
 * Sizes finned-tube water-to-air heating coils. The data constructor copies the request and builds
 * the row/flow-cycle table eilrat. Automatinis sweeps fin pitch and water share, and each
 * Skaiciavimas pass computes heat transfer, outlet states and pressure drops for every table cell,
 * both for the full tube count and for a variant with two fewer tubes. Passing cells become
 * WaterHeaterResults through the select methods, while back_* fields keep the closest candidate
 * for getBackUp. State is shared through instance fields, so results accumulate and the delEiliu
 * row cap persists across passes.
 */
using System;
using System.Collections.Generic;
using BradeRio.Calculations.DataObjects;
using BradeRio.Calculations.DataObjects.WaterHeater;
using System.Linq;

namespace BradeRio.Calculations.Calculators
{
    public class WaterHeaterCalculator : BaseCalculator
    {
        /// <summary>
        /// Caps both the iteration count passed to integral in the constructor and the number of
        /// halvings in Bisect.
        /// </summary>
        const int maxIterations = 100;

        /// <summary>
        /// Static, so every calculator instance shares them; CalculateOuterMass overwrites both
        /// with the tube count and plate weight of the geometry it last weighed.
        /// </summary>
        public static double totaltubesPC;
        public static double plateweightPC;

        /// <summary>
        /// Created by the data constructor for the water-heater coil type; the scan removes errors
        /// from it and GetCalculationErrors returns what remains.
        /// </summary>
        CalculationErrorManager error_manager;

        /// <summary>
        /// Passed unchanged to GenerateModel by both select methods and getBackUp, as is
        /// modelDNValue below.
        /// </summary>
        public bool DeprecatedModelFlag = false;
        /// <summary>
        /// True while automatinisIsoriniaiMatmenys is stepping through collector lengths, which
        /// makes Automatinis skip emitting the backup result; it is cleared before the final length
        /// so the last pass may emit it.
        /// </summary>
        private bool CalculatingOutter = false;

        /// <summary>
        /// Each flag lets its error be removed from error_manager once, on the first scanned cell
        /// that meets the condition; neither flag is reset, so later passes on this instance skip
        /// the removal.
        /// </summary>
        private bool waterVelocityFlag = true;
        private bool pressureLowFlag = true;

        /// <summary>
        /// deltaMIN is a water pressure drop in Pa (the constructor multiplies the kPa input by
        /// 1000); VMIN is compared with V1ByFlowCycles / 3.6, the m³/h flow expressed in litres per
        /// second.
        /// </summary>
        private double deltaMIN = 30.0, VMIN = 0.01;

        public string modelDNValue = "";

        /// <summary>
        /// Snapshot of the backup candidate picked by SelectionCapacity or SelectionDefault and
        /// turned into a result by getBackUp. The 1000 starts make the first comparison see a very
        /// large backup deviation; back_inner_length stays 0 until a snapshot is taken, which is
        /// how callers tell whether a backup exists.
        /// </summary>
        private double back_qopt, back_deltaP1opt, back_v2opt;
        private double back_T2opt = 1000, back_T2optB = 1000, back_T2optP = 1000;
        private double back_T1opt = 1000;
        private int back_k, back_m;
        private double back_md1, back_water_percentage_divided100;
        private int back_Ntopt, back_Passopt, back_Nopt;
        private double back_v1opt, back_RHopt, back_deltaP2opt, back_Re1opt, back_Re2opt, back_h1opt, back_h2opt, back_UA1opt;
        private double back_plotas, back_plotas1;
        private double back_inner_length, back_TARPELIS;
        private double back_V1, back_KVS;

        private double back_water_usage;

        /// <summary>
        /// Collector length entries (allowance leistinasIlgis and flow-cycle count ratukuSk) loaded
        /// in automatinisIsoriniaiMatmenys; Skaiciavimas reads them only when atimtasIlgis is
        /// nonzero and RATAI is 0.
        /// </summary>
        private List<CollectorLength> duom;

        //Klase skirta šilumokaičio parametrų skaičiavimui.
        //Jai į argumentus bus perduodami įėjimo duomenys.

        double altitude;

        /// <summary>
        /// For each row index (the outer list) the list of flow-cycle counts, turned into
        /// zero-based indices after FlowcycleManager returns them. In the 2D tables the flow-cycle
        /// index is the first dimension and the row index the second, as in deltaP1[eilrat[i][j],
        /// i].
        /// </summary>
        private List<List<int>> eilrat;

        string kolektoriausTipas = "T";

        /// <summary>
        /// 500 marks "no stored range". The select methods store the flow-cycle scan bounds here
        /// while a collector allowance is active, and Skaiciavimas reuses them once both differ
        /// from 500 and a result has been found.
        /// </summary>
        int nuo1 = 500;
        int iki1 = 500;

        /// <summary>
        /// "Standart" fixes the inlet air density at ro2standart, the pressure at 101325 Pa and the
        /// air viscosity at a constant; any other value uses altitude or moist-air density.
        /// </summary>
        string air_density_type = "Standart";

        /// <summary>
        /// Collector length allowance for the current pass, copied from duom in
        /// automatinisIsoriniaiMatmenys; a nonzero value narrows the flow-cycle scan and enables
        /// storing nuo1/iki1.
        /// </summary>
        public double atimtasIlgis = 0;
        /// <summary>
        /// Added to the row count when the delEiliu cap is tightened after an accepted result.
        /// </summary>
        public int eilesplus = 0;

        protected CalculationObject data;

        /// <summary>
        /// Minimum fin pitch in mm; Automatinis starts from it when it exceeds 1.8 and no pitch is
        /// given.
        /// </summary>
        public double MINTARPELIS = 1.8;

        public int count = 0;
        /// <summary>
        /// Number of flow-cycle slots: sizes every per-flow-cycle array and clamps the upper
        /// flow-cycle bound of the scan.
        /// </summary>
        private int ratuMAX = 140;

        /// <summary>
        /// slegioK2 is the per-flow-cycle loss factor in the water pressure drop, zingsnis the
        /// water-percentage step of Automatinis, kco the tube conductivity in the wall resistance,
        /// kal the fin conductivity in the fin parameter mf, and cp2 the air specific heat in
        /// J/(kg·K).
        /// </summary>
        public double slegioK2 = 0.06;
        public double zingsnis = 5, kco = 385, kal = 240, cpg = 1840, cp2 = 1012;
        public double alfa = 0.4;
        /// <summary>
        /// Water velocity window in m/s: v1min sets the floor of the water mass flow per flow-cycle
        /// area, and candidates must stay under v1max.
        /// </summary>
        public double v1min = 0.4, v1max = 5;

        /// <summary>
        /// Values of the last accepted candidate, written by selectFirstTable or selectSecondTable;
        /// -1 until the constructor or a selection overwrites them.
        /// </summary>
        public double deltaP1opt = -1, T2opt = -1, v2opt = -1;
        public double v1opt = -1, qopt = -1;
        public double RHopt = -1;
        public double T1opt = -1, deltaP2opt = -1, Re1opt = -1, Re2opt = -1, h1opt = -1, h2opt = -1, UA1opt = -1;
        public double ro2standart = 1.2;

        /// <summary>
        /// plotas is the fin area sent to UpdatePlateArea; plotasMasei is the Af1 area multiplied
        /// by 0.54 for the plate weight and passed to CalculateOuterMass.
        /// </summary>
        private double plotas = 0;
        private double plotasMasei = 0;
        /// <summary>
        /// Compared with "Propilen", "Etilen", "Ethylen" and "Etanol" in initCalculation; any other
        /// text falls through to the ethylene tables.
        /// </summary>
        public string GlikolioTipas;

        public string nuorinimoJungtis = "X";

        /// <summary>
        /// Lengths in metres and temperatures in °C: L1 finned length, L3 finned height trimmed to
        /// whole tube pitches, T1i/T1o water in and out, T2i air in, T2o the air outlet target of
        /// the acceptance tests, T2o11 the estimated air outlet used for the water mass flow and
        /// RHoPercent, T2 the inlet air in kelvin.
        /// </summary>
        public double L1, L3, T1i, T2o, T2o1, T2o11, T2i, T2, T1o;

        public double RHi, RHio;

        /// <summary>
        /// V is air flow and Vvandens water flow, both in m³/h (Vvandens 0 when not given), C
        /// glycol concentration, GALIA desired capacity in kW, TARPELIS fin pitch in mm.
        /// </summary>
        public double V, Vvandens, C, GALIA, TARPELIS, Toro, TURIS, Tvand, T1oro, CTvand;

        /// <summary>
        /// q1 is GALIA converted to W by initCalculation.
        /// </summary>
        public double q1, RHs, Cv;
        public double ro21, ro11, CP1, K11, M1, miu1;
        public double w, ro10, cp10, k10, miu10, Pr10;
        public double ro2, k2, miu2;

        /// <summary>
        /// Pakl and Paklm are the upper and lower air outlet tolerances as fractions of T2o; Paklv
        /// and Paklvm bound the water share in percent.
        /// </summary>
        public double Pakl, Paklm, Paklv, Paklvm;
        /// <summary>
        /// deltaPv is the water pressure-drop limit in Pa that gates tightening of delEiliu.
        /// </summary>
        public double deltaPv, deltaPo;
        /// <summary>
        /// Final water-side properties after blending glycol and pure-water values in
        /// initCalculation.
        /// </summary>
        public double ro1, cp1, k1;

        /// <summary>
        /// md2 is the air mass flow in kg/s; Pr1 and Pr2 are the water and air Prandtl numbers.
        /// </summary>
        public double md2, Pr2, Pr1, mdg;

        /// <summary>
        /// N holds the row count tried at each row index: EILES in every slot when rows are fixed,
        /// otherwise 1 through NN.
        /// </summary>
        public int[] N;
        public double[] Pf1;
        public int[] N1, N2;

        /// <summary>
        /// Tube and fin geometry in metres: di/d0 inner and outer tube diameter, Pt tube pitch
        /// across the height, Pc pitch between rows, delta fin thickness, L0 depth per row. Rv
        /// enters as π·Rv per tube return and Lv as extra length per tube; Lt is taken off L1 in
        /// the fin area.
        /// </summary>
        public double md1, md11, V1, di, d0, Pt, Pc, delta, lambda, a, L0;
        public double Rv;
        public double Lv, Lt, Llambda;

        /// <summary>
        /// Per-row-option arrays (index = row count − 1) holding geometry, air-side heat transfer
        /// and fin efficiency for the full tube count Nt.
        /// </summary>
        public double[] L2;
        public double[] Nf;
        public double[] s;
        public double[] Nt1;
        public int[] Nt;
        public double[] Ap;
        public double[] Af;
        public double[] Af1;
        public double[] A2;
        public double[] Ac2;
        public double[] Dh2;
        public double[] G2;
        public double[] Re2;
        public double[] J;
        public double[] j2;
        public double[] h2;
        public double[] JP;

        /// <summary>
        /// Flow-cycle count tried at each flow-cycle index: RATAI in every slot when fixed,
        /// otherwise 1 through ratuMAX.
        /// </summary>
        public int[] Pass;
        public int[] Pass1, Pass2;

        /// <summary>
        /// r0 is the tube outer radius and re the equivalent circular fin radius used in the
        /// fin-efficiency formula.
        /// </summary>
        public double r0, re;
        public double[] mf;
        public double[] mr1;
        public double[] mr2;
        public double[] Ca;
        public double[] etaf;
        public double[] etao;

        /// <summary>
        /// Water-side arrays indexed by zero-based flow-cycle count; their values depend on the
        /// flow-cycle count alone, not on the row.
        /// </summary>
        public double[] Ac1;
        public double[] G1;
        public double[] v1;
        public double[] Re1;
        public double[] f1;
        public double[] Nu1;
        public double[] h1;

        /// <summary>
        /// Kk1 is the loss factor per tube return in the water pressure drop.
        /// </summary>
        public double Kk1, Kk2;

        /// <summary>
        /// Share of the base water mass flow used in the current pass; Automatinis sets it from its
        /// percentage loop before each Skaiciavimas.
        /// </summary>
        public double water_percentage_divided100 = 1;

        /// <summary>
        /// Arrays ending in L repeat the main chain for NtL, which is two tubes fewer than Nt at
        /// the same row count; they form the second candidate table read by selectSecondTable. The
        /// 1D arrays have 14 slots, of which the first NN are written.
        /// </summary>
        private double[] NtL = new double[14];
        private double[] ApL = new double[14];
        private double[] AfL = new double[14];
        private double[] A2L = new double[14];
        private double[] Ac2L = new double[14];
        private double[] Dh2L = new double[14];
        private double[] G2L = new double[14];
        private double[] Re2L = new double[14];
        private double[] j2L = new double[14];
        private double[] h2L = new double[14];

        private double[] mfL = new double[14];
        private double[] mr1L = new double[14];
        private double[] mr2L = new double[14];
        private double[] CaL = new double[14];
        private double[] etafL = new double[14];
        private double[] etaoL = new double[14];

        /// <summary>
        /// 2D tables are [flow-cycle index, row index]; 140 × 12 matches ratuMAX × NN.
        /// </summary>
        private double[,] deltaP1L = new double[140, 12];

        private double[] A1L = new double[14];
        private double[] RwL = new double[14];

        private double[,] U1L = new double[140, 12];
        private double[,] UA1L = new double[140, 12];
        private double[,] NTUL = new double[140, 12];
        private double[,] epshxL = new double[140, 12];
        private double[,] qL = new double[140, 12];
        private double[,] T1outL = new double[140, 12];
        private double[,] T2outL = new double[140, 12];
        private double[,] RHoL = new double[140, 12];

        private double[] fRBL = new double[14];
        private double[] f2L = new double[14];
        private double[] sigmaL = new double[14];
        private double[] sigma1L = new double[14];
        private double[] alfL = new double[14];
        private double[] KeL = new double[14];
        private double[] KcL = new double[14];
        private double[] G21L = new double[14];
        private double[,] ro2oL = new double[140, 12];
        private double[,] romL = new double[140, 12];
        private double[,] deltaP2L = new double[140, 12];
        private double[,] v2L = new double[140, 12];
        private double[,] SantykisL = new double[140, 12];
        private int[,] LyginisL = new int[140, 12];

        /// <summary>
        /// Per flow cycle: water mass flow in kg/s after the minimum-velocity floor and the
        /// percentage scaling, and the same flow in m³/h.
        /// </summary>
        private double[] md111 = new double[140];
        private double[] V1ByFlowCycles = new double[140];

        /// <summary>
        /// Valve coefficient Kv in m³/h for each cell of the main and NtL tables; RemoveBadCoils
        /// keeps the lowest per model.
        /// </summary>
        private double[,] KVS;
        private double[,] KVSL;

        public double[] A1;
        public double[] Rw;
        public double[] Rk;

        /// <summary>
        /// Inputs handed to the one-argument residual functions passed to Bisect: the outlet
        /// temperatures whose humidity is being solved.
        /// </summary>
        private double T2outLForRH, T2outForRH, tempT2outPercentage;
        /// <summary>
        /// Coefficients of the saturation vapour pressure ln Pws = C/T + … + C·ln T with T in
        /// kelvin and Pws in Pa: CC1–CC7 apply at or below 0 °C, CC8–CC13 above 0 °C.
        /// </summary>
        private readonly double CC1 = -5674.5359, CC2 = 6.3925247, CC3 = -9.677843E-03, CC4 = 6.2215701E-07,
                       CC5 = 2.0747825E-09, CC6 = -9.484024E-13, CC7 = 4.1635019;
        private readonly double CC8 = -5800.2206, CC9 = 1.3914993, CC10 = -4.8640239E-02, CC11 = 4.1764768E-05,
                       CC12 = -1.4452093E-08, CC13 = 6.5459673;
        /// <summary>
        /// Ratio in the humidity ratio w = B·Pw/(P − Pw).
        /// </summary>
        double B = 0.621945;
        double Pw_2;
        double Pws_T2;
        double Patm = 101325;

        /// <summary>
        /// Rows are {DN, collector outer diameter mm, wall thickness mm, factor};
        /// CalculateCoilVolume takes the header bore from the diameter and wall, and
        /// CalculateOuterMass multiplies the last column into its collector term.
        /// </summary>
        double[,] diameters = { {15,22,1,0.587}, {20,22,1,0.9}, {25,28,1,0.755}, {32,35,1.5,1.41}, {40,42,1.5,1.7}, {50,54,2,2.91}, {80,89,4,8.38}};

        /// <summary>
        /// Main candidate tables [flow-cycle index, row index]. U1 is the overall conductance in
        /// W/K and UA1 that value per air-side area; T2outB keeps the raw effectiveness outlet and
        /// T2outP the capacity-based outlet; Lyginis is 1 when tubes per flow cycle aren't an even
        /// whole number.
        /// </summary>
        public double[,] U1;
        public double[,] UA1;
        public double[,] NTU;
        public double[,] epshx;
        public double[,] q;
        public double[,] T1out;
        public double[,] T2out;
        public double[,] T2outB;
        public double[,] T2outP;
        public double[,] RHo;
        public double[,] ro2o;
        public double[,] rom;
        public double[,] deltaP1;
        public double[,] deltaP2;
        public double[,] v2;
        public double[,] Santykis;
        public int[,] Lyginis;

        public double[] Rk1;
        public double[] sigma;
        public double[] sigma1;
        public double[] alf;
        public double[] G21;
        public double[] Ke;
        public double[] Kc;
        public double[] fRB;
        public double[] f2;

        public double[] Out;
        /// <summary>
        /// C1 and C2 are the water and air capacity rates in W/K of the current cell, Cr their
        /// ratio, Pd the diagonal tube pitch.
        /// </summary>
        public double C1, C2, Cmin, Cmax, koef, Cr, Pd;
        public double ro2i;

        /// <summary>
        /// Passopt and Nopt are the 1-based flow cycles and rows of the last accepted candidate; k
        /// and m below are its row and flow-cycle indices.
        /// </summary>
        public int Nopt = 0, Passopt = 0;
        public double qmax = 0, T2outmax, koef1;

        public int k = 0;
        public int m = 0;

        public int Ntopt;
        public double JJ = 0;
        public double v1m;
        /// <summary>
        /// EILES and RATAI are the requested rows and flow cycles, 0 meaning every option is
        /// scanned; NN is the number of row options.
        /// </summary>
        public int EILES;
        public int RATAI;
        public int NN;
        /// <summary>
        /// Set when a select method accepts a candidate; it also gates reuse of nuo1/iki1 in
        /// Skaiciavimas.
        /// </summary>
        public bool automatinisRasta = false;
        public int jjj = 0;
        public int iii = 1;
        public int iijj = 0;
        /// <summary>
        /// Row cap for accepted candidates; 100 means no cap yet. After an accepted result whose
        /// water pressure drop is under deltaPv it drops to Nopt + eilesplus when that is lower, so
        /// later cells with more rows are rejected.
        /// </summary>
        public double delEiliu = 100, delRatu = 100;
        /// <summary>
        /// skirtv is the allowed deviation of the water outlet temperature in °C.
        /// </summary>
        public double skirt, skirtv;
        public double Pakls, Paklms, Paklvs, Paklvms;

        public int eill, ratl;
        public double qop, deltaP1op, T2op, v2op;
        public double kop, mop, Ntop, Passop, Nop, v1op, deltaP2op, Re1op, Re2op, h1op, h2op, UA1op, tarpop, RHop, T1op;
        public double vvandop;

        /// <summary>
        /// Current-culture decimal separator; display strings replace it with '.'.
        /// </summary>
        private char culture = '.';

        /// <summary>
        /// Sets default geometry and temperatures and allocates every array for NN = 12 row options
        /// and ratuMAX = 140 flow cycles; the data constructor chains to it and overwrites the
        /// inputs.
        /// </summary>
        public WaterHeaterCalculator()
        {

            NN = 12;
            //Pirmos lygties koeficientai.
            T1i = 80; T1o = 60; T2i = 0; T2o1 = 20;

            RHs = 1; Cv = 0.0;
            RHi = 0.90;
            L1 = 1.11; L3 = 0.525;

            deltaPv = 85000;
            deltaPo = 120;
            Pf1 = new double[NN];
            N1 = new int[NN];
            N2 = new int[NN];
            N = new int[NN];
            // Fixed tube pattern in metres: 12.7 mm inner and 13.2 mm outer tube, 33.33 mm pitch
            // across the height, 28.87 mm per row, 0.2 mm fins until the data constructor sets the
            // thickness.
            di = 0.0127; d0 = 0.0132; Pt = 0.03333; Pc = 0.02887;
            delta = 0.0002; lambda = 0.0144; a = 0.00125; L0 = 0.02887;
            Rv = 0.01667;
            Lv = 0.0270; Lt = 0.01;
            Function Integralas = new Function(funkcija);
            Llambda = integral(Integralas, 0, lambda, maxIterations);

            L2 = new double[N.Length];
            Nf = new double[N.Length];
            Nt1 = new double[N.Length];
            Nt = new int[N.Length];
            s = new double[N.Length];

            Ap = new double[N.Length];
            Af = new double[N.Length];
            Af1 = new double[N.Length];
            A2 = new double[N.Length];
            Ac2 = new double[N.Length];
            Dh2 = new double[N.Length];
            G2 = new double[N.Length];
            Re2 = new double[N.Length];
            J = new double[N.Length];
            JP = new double[N.Length];
            j2 = new double[N.Length];
            h2 = new double[N.Length];
            mf = new double[N.Length];
            mr1 = new double[N.Length];
            mr2 = new double[N.Length];
            Ca = new double[N.Length];
            etaf = new double[N.Length];
            etao = new double[N.Length];

            r0 = d0 / 2;

            Pass1 = new int[this.ratuMAX];
            Pass2 = new int[this.ratuMAX];

            Pass = new int[this.ratuMAX];

            Ac1 = new double[Pass.Length];
            G1 = new double[Pass.Length];
            v1 = new double[Pass.Length];
            Re1 = new double[Pass.Length];
            f1 = new double[Pass.Length];
            Nu1 = new double[Pass.Length];
            h1 = new double[Pass.Length];

            koef = 0.5E-9;
            deltaP1 = new double[Pass.Length, N.Length];
            A1 = new double[N.Length];
            Rw = new double[N.Length];

            Rk = new double[N.Length];
            U1 = new double[Pass.Length, N.Length];
            UA1 = new double[Pass.Length, N.Length];
            NTU = new double[Pass.Length, N.Length];
            epshx = new double[Pass.Length, N.Length];
            q = new double[Pass.Length, N.Length];
            T1out = new double[Pass.Length, N.Length];
            T2out = new double[Pass.Length, N.Length];
            T2outP = new double[Pass.Length, N.Length];
            T2outB = new double[Pass.Length, N.Length];
            RHo = new double[Pass.Length, N.Length];

            KVS = new double[Pass.Length, N.Length];
            KVSL = new double[Pass.Length, N.Length];

            Rk1 = new double[N.Length];
            sigma = new double[N.Length];
            sigma1 = new double[N.Length];
            alf = new double[N.Length];
            G21 = new double[Pf1.Length];
            Santykis = new double[Pass.Length, N.Length];
            Lyginis = new int[Pass.Length, N.Length];

            Ke = new double[N.Length];
            Kc = new double[N.Length];
            fRB = new double[N.Length];
            f2 = new double[N.Length];
            ro2o = new double[Pass.Length, N.Length];
            rom = new double[Pass.Length, N.Length];
            deltaP2 = new double[Pass.Length, N.Length];
            v2 = new double[Pass.Length, N.Length];
            // Starts the selection fields at zero; the first accepted candidate overwrites them.
            Nopt = 0; Passopt = 0;
            deltaP1opt = 0;
            T2opt = 0; k = 0;
            v2opt = 0; m = 0;
        }

        /// <summary>
        /// Copies the request into fields, derives T1o and the trimmed height, loosens the limits
        /// in non-automatic modes and builds the row and flow-cycle option tables; Skaiciavimas,
        /// Automatinis or AutomatinisOutter are called afterwards.
        /// </summary>
        public WaterHeaterCalculator(CalculationObject dat, Handler handler) : this()
        {
            this.Handler = handler;
            this.flowcycle_manager = new FlowcycleManager(handler, dat.calculation_mode);
            this.error_manager = new CalculationErrorManager(COIL_TYPES.WATER_HEATER);
            data = dat;

            culture = Convert.ToChar(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);

            // Fin thickness arrives in mm and is stored in metres.
            delta = dat.plate_thickness / 1000;

            GlikolioTipas = dat.glycol_type;
            C = dat.glycol_concentration;
            L1 = dat.inner_length / 1000;
            L3 = dat.inner_height / 1000;
            // Trims the height down to a whole number of tube pitches. Example: 500 mm gives D =
            // 15.0015, ND = 15 and L3 = 15 × 0.03333 = 0.49995 m.
            double D = L3 / Pt;
            double ND = Math.Floor(D);
            L3 -= ((D - ND) * Pt);
            V = dat.air_flow_rate;
            T1i = dat.supply_water_temperature;
            T1o = dat.requested_water_temperature;
            T2i = dat.supply_air_temperature;
            T2 = T2i + 273.15;
            T2o1 = dat.requested_air_temperature; RHi = dat.supply_humidity / 100;
            Vvandens = ConvertToM3h(data.desired_water_volume, data.water_volume_type);
            GALIA = dat.desired_capacity;
            v1max = dat.max_water_flow_velocity;

            // With both capacity and water volume given, the water outlet follows from Q = m·cp·ΔT
            // using the water density and cp correlations of initCalculation. Example: 1 m³/h at
            // 80 °C is about 0.2705 kg/s with cp ≈ 4197, so 1135 W/K, and 10 kW gives T1o ≈ 80 −
            // 8.8 = 71.2 °C.
            if (dat.desired_capacity > 0 && dat.desired_water_volume > 0)
            {
                double p = (Vvandens * 995.7 / (0.984 + 0.000483 * T1i)) / 3600.0 * (0.00108800000000000024 * Math.Pow(T1i, 2.309) + 4170.0);
                T1o = T1i - GALIA * 1000 / p;
            }

            TARPELIS = dat.fin_pitch;
            RATAI = dat.flowcycles;
            EILES = dat.rows;
            MINTARPELIS = dat.min_fin_pitch; nuorinimoJungtis = CollectorConnections.GetAirRemovalConnectionType(dat.air_removal_connection_type, "");
            kolektoriausTipas = CollectorConnections.GetCollectorConnectionType(dat.collector_connection);
            skirtv = dat.max_water_deviation_celcius;
            // Air outlet tolerances arrive as percentages and are stored as fractions; the water
            // share Paklvm..Paklv stays in percent and the start fraction is Paklvm/100.
            Pakl = dat.max_air_temperature_deviation_plus / 100; Paklm = dat.max_air_temperature_deviation_minus / 100;
            deltaMIN = dat.min_water_pressure_drop_kpa * 1000; Paklv = dat.max_water_capacity_in;
            Paklvm = dat.min_water_capacity_in; water_percentage_divided100 = Paklvm * 0.01;
            zingsnis = dat.water_step;
            v1min = data.min_water_flow_velocity;
            air_density_type = dat.density_type;
            Kk1 = dat.water_loss_correction;
            JJ = dat.jfactor;

            deltaPv = dat.max_pressure_drop_water;
            deltaPo = dat.max_pressure_drop_air;
            eilesplus = dat.extra_rows;
            altitude = dat.altitude_Z;

            // Manual, water-flow and water-temperature modes open the limits: 0.5 % water steps,
            // an air tolerance factor of 100, water share 1 to 1000 %, no minimum velocity or
            // pressure drop, and a 0.01 °C water tolerance.
            if (dat.IsManualCalculationActive() || data.calculation_mode_by == CALCULATION_MODES_BY.WATER_FLOW || data.calculation_mode_by == CALCULATION_MODES_BY.WATER_TEMP)
            {
                zingsnis = 0.5; Pakl = 100; Paklm = 100; Paklv = 1000; Paklvm = 1; water_percentage_divided100 = Paklvm * 0.01;
                v1min = 0; deltaMIN = 0; skirtv = 0.01;
            }

            if (L3 > 0.133)
            {
                // eilrat is filled here only when the trimmed height exceeds 0.133 m. Skaiciavimas
                // produces no candidates while eilrat is null; automatinisIsoriniaiMatmenys builds
                // its own table.
                eilrat = flowcycle_manager.Calculate((int)(L3 * 1000), (int)dat.inner_length, EILES, RATAI, dat.collector_connection, 0, Constants.MAX_FLOWCYCLES, dat.collector_type == "T4");
            }

            // FlowcycleManager returns 1-based flow-cycle counts; they become array indices here,
            // and Skaiciavimas adds 1 back wherever it needs the count.
            if (eilrat != null)
            {
                for (int i = 0; i < eilrat.Count; i++)
                {
                    for (int j = 0; j < eilrat[i].Count; j++)
                    {
                        eilrat[i][j] = eilrat[i][j] - 1;
                    }
                }
            }

            // A positive RATAI fills every slot with it and 0 fills 1 through 140; a negative
            // value leaves the slots at 0.
            for (int i = 0; i < Pass.Length; i++)
            {
                Pass1[i] = i + 1;
                Pass2[i] = RATAI;

                if (RATAI > 0)
                {
                    Pass[i] = Pass2[i];
                }
                else if (RATAI == 0)
                {
                    Pass[i] = Pass1[i];
                }
            }

            // Same rule for rows: a positive EILES goes into every slot, 0 gives 1 through NN.
            for (int i = 0; i < N.Length; i++)
            {
                N1[i] = i + 1; N2[i] = EILES;

                if (EILES > 0)
                {
                    N[i] = N2[i];
                }
                else if (EILES == 0)
                {
                    N[i] = N1[i];
                }
            }
        }

        /// <summary>
        /// Recreated for each collector length in automatinisIsoriniaiMatmenys.
        /// </summary>
        private FlowcycleManager flowcycle_manager;

        // The heater keeps the inlet air temperature in °C in its own T2i.
        protected override double RO21()
        {
            return MoistAirDensity(T2i, RHi);
        }

        #region Skaičiavimas

        /// <summary>
        /// Derives air density, humidity ratio and water or glycol properties from the current
        /// inputs; Skaiciavimas calls it first, so each pass starts from fresh properties.
        /// </summary>
        private void initCalculation()
        {

            Tvand = T1i;
            // CTvand rounds the water temperature up to the next multiple of 5 for the table
            // lookups; 72 °C gives 75.
            T1oro = (T2i + T2o1) / 2; CTvand = 5 * Math.Ceiling(Tvand / 5);

            q1 = GALIA * 1000;


            // Three density cases: "Standart" uses 1.2 kg/m³ at 101325 Pa; a nonzero altitude uses
            // the barometric formula and the dry-air gas law; otherwise RO21 gives the moist-air
            // density at sea-level pressure.
            if (this.air_density_type.Equals("Standart"))
            {

                this.Patm = 101325;
                this.ro21 = this.ro2standart;

            }
            else if (altitude != 0)
            {

                double R = 287.05;
                // Example: 1000 m gives (1 − 0.02256)^5.2559 ≈ 0.887, so Patm ≈ 89 870 Pa and ro21
                // ≈ 1.146 kg/m³ at 0 °C.
                this.Patm = (101325 * Math.Pow(1 - (2.25577 * altitude) * Math.Pow(10.0, -5.0), 5.2559));

                this.ro21 = this.Patm / ((T2i + 273.15) * R);

            }
            else
            {

                this.Patm = 101325;
                this.ro21 = RO21();

            }

            //Calculation of our recommended power
            double WeightA = (this.ro21) * data.air_flow_rate / 3600;

            // Recommended capacity in kW from the air mass flow, cp 1005 and the requested air
            // rise, rounded to 2 decimals. Example: 1.2 kg/m³ and 3600 m³/h give 1.2 kg/s, and a
            // 20 K rise gives 24.12 kW.
            data.recommended_capacity = Utils.RoundToDecimal((WeightA * 1005 * (data.requested_air_temperature - data.supply_air_temperature) / 1000), 2);

            // Glycol properties come from the tables at concentration C; the propylene CP value is
            // divided by 1000 before cp1 = CP1 × 1000 below. Ethanol has fixed values only at
            // exactly 35 %, and every other case, including concentrations under 10 %, reads the
            // ethylene tables.
            if (C >= 10 && GlikolioTipas.Equals("Propilen"))
            {
                ro11 = paieska(TANKIS_P, CTvand, C);
                CP1 = paieska(CP_P, CTvand, C) / 1000;
                K11 = paieska(K_P, CTvand, C);
                M1 = paieska(DINAMINIS_P, CTvand, C);
            }
            else if ((C >= 10 && GlikolioTipas.Equals("Etilen")) || (C >= 10 && GlikolioTipas.Equals("Ethylen")))
            { //Etilen
                ro11 = paieska(TANKIS, CTvand, C);
                CP1 = paieska(CP, CTvand, C);
                K11 = paieska(K, CTvand, C);
                M1 = paieska(DINAMINIS, CTvand, C);
            }
            else if (C == 35 && GlikolioTipas.Equals("Etanol"))
            {
                ro11 = 961.6;
                CP1 = 4.03;
                K11 = 0.4;
                M1 = 9.07;
            }
            else
            {
                ro11 = paieska(TANKIS, CTvand, C);
                CP1 = paieska(CP, CTvand, C);
                K11 = paieska(K, CTvand, C);
                M1 = paieska(DINAMINIS, CTvand, C);
            }

            // Saturation pressure of the inlet air over water above 0 °C and over ice otherwise;
            // T2 was set in kelvin by the data constructor.
            if (T2i > 0)
            {
                Pws_T2 = Math.Exp((CC8 / T2) + CC9 + CC10 * T2 + CC11 * T2 * T2 + CC12 * T2 * T2 * T2 + CC13 * Math.Log(T2));
            }
            else
            {
                Pws_T2 = Math.Exp((CC1 / T2) + CC2 + CC3 * T2 + CC4 * T2 * T2 + CC5 * T2 * T2 * T2 + CC6 * T2 * T2 * T2 * T2 + CC7 * Math.Log(T2));
            }

            // Example: 20 °C gives Pws ≈ 2339 Pa; at RH 0.9 Pw ≈ 2105 Pa and w = 0.621945 × 2105 /
            // 99 220 ≈ 0.0132 kg/kg.
            Pw_2 = Pws_T2 * RHi; w = B * Pw_2 / (Patm - Pw_2);

            // With a capacity, the inlet plus the expected air rise is halved here, and T2o11 = 2
            // × Toro later restores the estimated outlet. Example: 24 120 W, 3600 m³/h, 1.2 kg/m³
            // and cp 1012 give a 19.9 K rise, so Toro ≈ 9.9 and T2o11 ≈ 19.9 for a 0 °C inlet.
            if (GALIA > 0)
            {
                Toro = ((3600.0 * q1 / V / ro21 / cp2) + T2i) / 2.0;
            }
            else if (GALIA == 0)
            {
                Toro = T1oro;
            }

            // Pure-water correlations in Tvand (°C) for density, cp, viscosity, conductivity and
            // Prandtl number.
            ro10 = 995.7 / (0.984 + 0.000483 * Tvand);

            RHio = w / 0.038 / RHs / 100 / Math.Exp(0.06235 * T2i);

            cp10 = 0.00108800000000000024 * Math.Pow(Tvand, 2.309) + 4170.0; miu10 = 0.00914 * Math.Pow(Tvand, -0.734);
            k10 = 0.087 * Math.Pow(Tvand, 0.239) + 0.418; Pr10 = 79.187 * Math.Pow(Tvand, -0.804);
            ro2 = ((352.987 - 0.8043 * RHio * Math.Pow(10.0, 7.5 * Toro / (Toro + 237.3))) / (Toro + 273.15));
            k2 = 0.0244 * Math.Pow((T2i + 273.2) / 273.0, 0.82);

            if (air_density_type.Equals("Standart") || air_density_type == "Standart")
                miu2 = 0.00001789;
            else
                miu2 = 0.00001717 * Math.Pow((T2i + 273.0) / 273.0, 0.683);

            // Each property goes through priskyrimas with the glycol value, the pure-water value
            // and C; CP1 and M1 are scaled by 1000 and 0.001 to match the units of the water
            // correlations.
            ro1 = priskyrimas(ro11, ro10, C);
            cp1 = priskyrimas(CP1 * 1000, cp10, C);
            k1 = priskyrimas(K11, k10, C);
            miu1 = priskyrimas(M1 * 0.001, miu10, C);

            // Air mass flow rounded to 3 decimals; the air-side mass velocity and C2 use this
            // rounded value.
            md2 = ro21 * V / 3600; md2 = Utils.RoundToDecimal(md2, 3);
            Pr1 = cp1 * miu1 / k1;
            Pr2 = cp2 * miu2 / k2;

            mdg = ro2 * V * w * 0.001 / 3600;

            if (GALIA > 0)
            {
                T2o11 = 2 * Toro;
            }
            else if (GALIA == 0)
            {
                T2o11 = T2o1;
            }

        }
        /// <summary>
        /// Fin surface counting both faces: fins per metre times finned length times the plate area
        /// L2·L3 plus its edge, minus the tube holes.
        /// </summary>
        public double GetArea1(double _nf, double _l1, double _lt, double _l2, double _l3, double _delta, double _d0, double _nt)
        {
            return 2 * _nf * (_l1 - _lt) * (_l2 * _l3 + _delta * _l3 - (Math.PI * _d0 * _d0 / 4) * _nt);
        }
        /// <summary>
        /// Plate area for weight with fixed allowances: 5 mm off the length, factor 0.03125 per row
        /// and 10 mm holes per tube; Skaiciavimas stores it in Af1.
        /// </summary>
        public double GetArea2(double _nf, double _l1, double _n, double _l3, double _possibletubes)
        {
            return _nf * (_l1 - 0.005) * (_n * (0.03125 * _l3 - _possibletubes * Math.PI * 0.01 * 0.01 / 4));
        }

        /// <summary>
        /// One pass at the current fin pitch and water share. It fills per-row air-side arrays,
        /// per-flow-cycle water-side arrays and the [flow cycle, row] tables for both tube counts,
        /// then scans the chosen ranges, updates the backup and hands passing cells to the select
        /// methods. When eilrat is null it returns after the per-row step.
        /// </summary>
        public override void Skaiciavimas()
        {
            initCalculation();

            for (int i = 0; i < Pf1.Length; i++)
            {
                Pf1[i] = 0.001 * TARPELIS;
            }

            // Tubes per row; L0 equals Pc, so this is L3/Pt. Example: L3 = 0.49995 m gives 15.
            double tubes_per_row_factor = L0 / Pc * L3 / Pt;

            for (int i = 0; i < N.Length; i++) //eiles
            {
                L2[i] = L0 * N[i];
                // Fins per metre: a 2.5 mm pitch with 0.2 mm fins gives 1/0.0027 ≈ 370.
                Nf[i] = 1.0 / (Pf1[i] + delta);

                Nt1[i] = Math.Round(tubes_per_row_factor * N[i]);

                // Total tubes minus one per row, and one more when an odd row count has an even
                // total. Example: 15 per row and 3 rows give 45 → 42, while 14 per row and 3 rows
                // give 42 → 38. NtL below is the same minus 2.
                if (((double)N[i] % 2 > 0) && (Nt1[i] % 2 == 0))
                {
                    Nt[i] = (int)Nt1[i] - N[i] - 1;
                }
                else
                {
                    Nt[i] = (int)Nt1[i] - N[i];
                }

                if (((double)N[i] % 2 > 0) && (Nt1[i] % 2 == 0))
                {
                    NtL[i] = (int)Nt1[i] - N[i] - 3;
                }
                else
                {
                    NtL[i] = (int)Nt1[i] - N[i] - 2;
                }
            }

            // Pd is the diagonal pitch of the staggered pattern; re turns it into the equivalent
            // circular fin radius for the efficiency formula.
            Pd = Math.Sqrt((Pt * Pt / 4) + (Pc * Pc));
            re = (Pd / 2) * Math.Sqrt(2 * Math.Sqrt(3) / Math.PI);


            for (int i = 0; i < N.Length; i++) //eiles
            {
                Ap[i] = Math.PI * d0 * (L1 - delta * Nf[i] * L1) * Nt[i];
                Af[i] = GetArea1(Nf[i], L1, Lt, L2[i], L3, delta, d0, Nt[i]);

                // Local int that shadows the G1 field: tubes per row from the rounded-up height in
                // mm over 33.33.
                int G1 = (int)(Math.Ceiling(L3 * 1000) / 33.33);
                Af1[i] = GetArea2(Nf[i], L1, N[i], L3, G1);

                A2[i] = Ap[i] + Af[i];

                // Minimum free-flow area for the air between tubes and fins; Dh2, G2 and Re2
                // follow from it.
                Ac2[i] = L3 * (L1 - Lt) / Pt * (Pt - d0) * (1 - delta * Nf[i]);

                Dh2[i] = 4 * Ac2[i] * L0 * N[i] / A2[i];

                G2[i] = md2 / Ac2[i];

                Re2[i] = G2[i] * Dh2[i] / miu2;

                // The j-factor input is scaled by Reynolds band: at least 1000 ×0.8, 800–1000
                // ×0.75, 500–800 ×0.7, 300–500 ×0.8, below 300 ×0.9.
                if (Re2[i] >= 1000)
                {
                    JJ = data.jfactor * 0.8;
                }

                if ((Re2[i] < 1000) && (Re2[i] >= 800))
                {
                    JJ = data.jfactor * 0.75;
                }

                if ((Re2[i] < 800) && (Re2[i] >= 500))
                {
                    JJ = data.jfactor * 0.7;
                }

                if ((Re2[i] < 500) && (Re2[i] >= 300))
                {
                    JJ = data.jfactor * 0.8;
                }

                if (Re2[i] < 300)
                {
                    JJ = data.jfactor * 0.9;
                }

                // For a single row JJ is cut further and Kk1 becomes 1.2 × the input. Kk1 is a
                // field and isn't reset for later rows or passes, so the raised value stays in the
                // water pressure drop of every row once row count 1 has been reached.
                if (N[i] == 1)
                {
                    JJ = JJ * 0.8942;
                    Kk1 = data.water_loss_correction * 1.2;
                }

                // Colburn j factor for the air side; the spacing ratio uses Pt − 2·d0 below Re
                // 1000 and Pt/2 from 1000 up.
                if (Re2[i] < 1000)
                {
                    j2[i] = JJ * 0.134 * Math.Pow(Re2[i], -0.319) * Math.Pow(Pf1[i] / (Pt - 2 * d0), 0.2) * Math.Pow(Pf1[i] / delta, 0.1134);

                }
                else
                {
                    j2[i] = JJ * 0.134 * Math.Pow(Re2[i], -0.319) * Math.Pow(Pf1[i] / (Pt / 2), 0.2) * Math.Pow(Pf1[i] / delta, 0.1134);
                }

                // Air-side coefficient from j = h·Pr^(2/3)/(G·cp).
                h2[i] = j2[i] * G2[i] * cp2 / (Math.Pow(Pr2, 2.0 / 3.0));

                // Fin parameter m = sqrt(2h/(k·t)) feeds the Bessel-function efficiency of an
                // annular fin between r0 and re; etao then weights it by the fin share of the
                // air-side area.
                mf[i] = Math.Sqrt(2 * h2[i] / kal / delta);

                mr1[i] = mf[i] * r0;

                mr2[i] = mf[i] * re;

                Ca[i] = 2 * r0 / mf[i] / ((re * re) - (r0 * r0));

                etaf[i] = Ca[i] * (K1(mr1[i]) * I1(mr2[i]) - I1(mr1[i]) * K1(mr2[i])) / (I0(mr1[i]) * K1(mr2[i]) + K0(mr1[i]) * I1(mr2[i]));

                etao[i] = 1 - (Af[i] / A2[i]) * (1 - etaf[i]);


                // -2
                ApL[i] = Math.PI * d0 * (L1 - delta * Nf[i] * L1) * NtL[i];
                // Same chain for NtL tubes; the free-flow area formula doesn't depend on tube
                // count, so G2L equals G2 and h2L can use G2.
                AfL[i] = 2 * Nf[i] * (L1 - Lt) * (L2[i] * L3 + delta * L3 - (Math.PI * d0 * d0 / 4) * NtL[i]);
                A2L[i] = ApL[i] + AfL[i];

                Ac2L[i] = L3 * (L1 - Lt) / Pt * (Pt - d0) * (1 - delta * Nf[i]);

                Dh2L[i] = 4 * Ac2L[i] * L0 * N[i] / A2L[i];

                G2L[i] = md2 / Ac2L[i];

                Re2L[i] = G2L[i] * Dh2L[i] / miu2;

                if ((Re2[i] < 1000))
                {
                    j2L[i] = JJ * 0.134 * Math.Pow(Re2L[i], -0.319) * Math.Pow(Pf1[i] / (Pt - 2 * d0), 0.2) * Math.Pow(Pf1[i] / delta, 0.1134);
                }
                else
                {
                    j2L[i] = JJ * 0.134 * Math.Pow(Re2L[i], -0.319) * Math.Pow(Pf1[i] / (Pt / 2), 0.2) * Math.Pow(Pf1[i] / delta, 0.1134);
                }

                h2L[i] = j2L[i] * G2[i] * cp2 / (Math.Pow(Pr2, 2.0 / 3.0));

                mfL[i] = Math.Sqrt(2 * h2L[i] / kal / delta);

                mr1L[i] = mfL[i] * r0;

                mr2L[i] = mfL[i] * re;

                CaL[i] = 2 * r0 / mfL[i] / ((re * re) - (r0 * r0));

                etafL[i] = CaL[i] * (K1(mr1L[i]) * I1(mr2L[i]) - I1(mr1L[i]) * K1(mr2L[i])) / (I0(mr1L[i]) * K1(mr2L[i]) + K0(mr1L[i]) * I1(mr2L[i]));

                etaoL[i] = 1 - (AfL[i] / A2L[i]) * (1 - etafL[i]);
                // -2
            }

            // Without a flow-cycle table the pass ends here, leaving the cell tables and
            // data.Results untouched.
            if (eilrat == null)
            {
                return;
            }

            // Water side per flow cycle: Ac1 is the flow area of index + 1 parallel tubes.
            // Example: 4 flow cycles give 4 × π × 0.0127²/4 ≈ 5.07 × 10⁻⁴ m².
            for (int i = 0; i < eilrat.Count; i++) // ratai
            {
                for (int j = 0; j < eilrat[i].Count; j++) // eiles
                {
                    Ac1[eilrat[i][j]] = Math.PI * di * di / 4 * (eilrat[i][j] + 1);

                    // Without a water volume, the mass flow balances the air heat gain C2·(T2o11 −
                    // T2i) against the water drop T1i − T1o.
                    if (Vvandens == 0)
                    {
                        md1 = (md2 * cp2 * (T2o11 - T2i)) / cp1 / (T1i - T1o);
                    }
                    else if (Vvandens > 0)
                    {
                        md1 = (Vvandens * ro1) / 3600;
                    }

                    // The minimum-velocity flow is the floor, replaced by md1 when larger or
                    // whenever a water volume is given; the percentage is applied afterwards.
                    // Example: 974 kg/m³, 0.4 m/s and 5.07 × 10⁻⁴ m² give 0.197 kg/s.
                    md111[eilrat[i][j]] = ro1 * v1min * Ac1[eilrat[i][j]];

                    if (md1 > md111[eilrat[i][j]] || (Vvandens != 0))
                    {
                        md111[eilrat[i][j]] = md1;
                    }

                    md111[eilrat[i][j]] = md111[eilrat[i][j]] * water_percentage_divided100;
                    md111[eilrat[i][j]] = Utils.RoundToDecimal(md111[eilrat[i][j]], 3);


                    // Flow per flow cycle in m³/h, rounded to 3 decimals; it feeds KVS, the VMIN
                    // check and the reported flow.
                    V1ByFlowCycles[eilrat[i][j]] = Utils.RoundToDecimal((md111[eilrat[i][j]] * 3600) / ro1, 3);


                    G1[eilrat[i][j]] = md111[eilrat[i][j]] / Ac1[eilrat[i][j]];
                    v1[eilrat[i][j]] = G1[eilrat[i][j]] / ro1;
                    Re1[eilrat[i][j]] = G1[eilrat[i][j]] * di / miu1;

                    // Above Re 2300 a turbulent friction factor and Nusselt correlation apply;
                    // otherwise f = 16/Re and a laminar Nusselt number that grows with
                    // di·Re·Pr/L1.
                    if (Re1[eilrat[i][j]] > 2300)
                    {
                        f1[eilrat[i][j]] = Math.Pow(1.58 * Math.Log(Re1[eilrat[i][j]]) - 3.28, -2);
                        Nu1[eilrat[i][j]] = (f1[eilrat[i][j]] / 2) * (Re1[eilrat[i][j]] - 1000) * Pr1 / (1 + 12.7 * Math.Pow(f1[eilrat[i][j]] / 2, 0.5) * (Math.Pow(Pr1, 2.0 / 3.0) - 1));
                    }
                    else
                    {
                        f1[eilrat[i][j]] = 16 / Re1[eilrat[i][j]];
                        Nu1[eilrat[i][j]] = 1.88 * Math.Pow(di * Re1[eilrat[i][j]] * Pr1 / L1, 1.0 / 3.0);
                    }
                    h1[eilrat[i][j]] = Nu1[eilrat[i][j]] * k1 / di;
                }
            }

            // Water pressure drop per cell in Pa: friction along tubes and returns, Kk1 per tube
            // return and slegioK2 per flow cycle, where Nt/(index + 1) is the number of tubes per
            // flow cycle. The NtL version repeats it with NtL.
            for (int i = 0; i < eilrat.Count; i++)//eiles
            {
                for (int j = 0; j < eilrat[i].Count; j++)
                {
                    double DeltaP1P = (4 * f1[eilrat[i][j]] * G1[eilrat[i][j]] * G1[eilrat[i][j]] * ((L1 + Lv) * Nt[i] + Math.PI * Rv * (Nt[i] - (eilrat[i][j] + 1)) / (eilrat[i][j] + 1)) / 2 / ro1 / di / (eilrat[i][j] + 1));
                    double DeltaP1K = Kk1 * (Nt[i] - (eilrat[i][j] + 1)) / (eilrat[i][j] + 1) * G1[eilrat[i][j]] * G1[eilrat[i][j]] / 2 / ro1;
                    double DeltaP1T2 = slegioK2 * (eilrat[i][j] + 1) * G1[eilrat[i][j]] * G1[eilrat[i][j]] / 2 / ro1;

                    deltaP1[eilrat[i][j], i] = DeltaP1P; deltaP1[eilrat[i][j], i] += DeltaP1K; deltaP1[eilrat[i][j], i] += DeltaP1T2;

                    deltaP1L[eilrat[i][j], i] = 4 * f1[eilrat[i][j]] * G1[eilrat[i][j]] * G1[eilrat[i][j]] * ((L1 + Lv) * NtL[i] + Math.PI * Rv * (NtL[i] - (eilrat[i][j] + 1)) / (eilrat[i][j] + 1)) / 2 / ro1 / di / (eilrat[i][j] + 1); deltaP1L[eilrat[i][j], i] += Kk1 * (NtL[i] - (eilrat[i][j] + 1)) / (eilrat[i][j] + 1) * G1[eilrat[i][j]] * G1[eilrat[i][j]] / 2 / ro1; deltaP1L[eilrat[i][j], i] += slegioK2 * (eilrat[i][j] + 1) * G1[eilrat[i][j]] * G1[eilrat[i][j]] / 2 / ro1;

                    // Kv in m³/h: Q·sqrt(ρ/(Δp/100)) is the flow at 1 bar drop for relative
                    // density ρ/1000, with Δp in Pa.
                    KVS[eilrat[i][j],i] = ((V1ByFlowCycles[eilrat[i][j]])) * Math.Sqrt(ro1 / (10 * deltaP1[eilrat[i][j], i] / 1000));
                    KVSL[eilrat[i][j], i] = ((V1ByFlowCycles[eilrat[i][j]])) * Math.Sqrt(ro1 / (10 * deltaP1L[eilrat[i][j], i] / 1000));
                }
            }

            // Conduction resistance of one tube wall, ln(d0/di)/(2π·k·L1), divided below by the
            // tube count because tubes act in parallel.
            double tube_wall_resistance = 0; tube_wall_resistance = (Math.Log((d0 / di))) / (2 * Math.PI * kco * L1);

            for (int i = 0; i < N.Length; i++) //eiles
            {
                A1[i] = Nt[i] * Math.PI * di * L1; Rw[i] = tube_wall_resistance / Nt[i];

                A1L[i] = NtL[i] * Math.PI * di * L1; RwL[i] = tube_wall_resistance / NtL[i]; // 2
            }

            // ε-NTU per cell: U1 is 1/(water film + wall + air film resistances) in W/K, NTU =
            // U1/Cmin, and ε uses the cross-flow both-unmixed relation. Example: Cmin 1214 W/K, Cr
            // 0.964 and NTU 2 give ε ≈ 0.62, so with water at 80 °C and air at 0 °C q ≈ 60.6 kW
            // and T2out ≈ 49.9 °C.
            for (int i = 0; i < eilrat.Count; i++) //eiles
            {
                for (int j = 0; j < eilrat[i].Count; j++) //ratai
                {
                    C1 = md111[eilrat[i][j]] * cp1;
                    C2 = md2 * cp2;
                    Cmin = Math.Min(C1, C2);
                    Cmax = Math.Max(C1, C2);
                    Cr = Cmin / Cmax;

                    // 2
                    U1L[eilrat[i][j], i] = 1 / (1 / etaoL[i] / h1[eilrat[i][j]] / A1L[i] + RwL[i] + 1 / etaoL[i] / h2L[i] / A2L[i]);
                    UA1L[eilrat[i][j], i] = U1L[eilrat[i][j], i] / A2L[i];
                    NTUL[eilrat[i][j], i] = U1L[eilrat[i][j], i] / Cmin;
                    epshxL[eilrat[i][j], i] = 1 - Math.Exp((1 / Cr) * Math.Pow(NTUL[eilrat[i][j], i], 0.22) * (Math.Exp(-Cr * Math.Pow(NTUL[eilrat[i][j], i], 0.78)) - 1));
                    qL[eilrat[i][j], i] = Utils.RoundToDecimal((epshxL[eilrat[i][j], i] * Cmin * (T1i - T2i)), 1);
                    T1outL[eilrat[i][j], i] = T1i - epshxL[eilrat[i][j], i] * Cmin / C1 * (T1i - T2i);
                    T2outL[eilrat[i][j], i] = Utils.RoundToDecimal((T2i + epshxL[eilrat[i][j], i] * Cmin / C2 * (T1i - T2i)), 1);
                    T2outLForRH = T2outL[eilrat[i][j], i];
                    // Solves for the RH fraction in [-1, 1] at which the outlet saturation
                    // pressure gives back the inlet humidity ratio w; T2outLForRH must be set
                    // first because RHoRealL reads it, and Bisect returns -1000 when the residual
                    // has no sign change.
                    RHoL[eilrat[i][j], i] = Bisect(RHoRealL, -1, 1, target: 0);
                    // 2

                    U1[eilrat[i][j], i] = 1 / (1 / etao[i] / h1[eilrat[i][j]] / A1[i] + Rw[i] + 1 / etao[i] / h2[i] / A2[i]);
                    UA1[eilrat[i][j], i] = U1[eilrat[i][j], i] / A2[i];
                    NTU[eilrat[i][j], i] = U1[eilrat[i][j], i] / Cmin;
                    epshx[eilrat[i][j], i] = 1 - Math.Exp((1 / Cr) * Math.Pow(NTU[eilrat[i][j], i], 0.22) * (Math.Exp(-Cr * Math.Pow(NTU[eilrat[i][j], i], 0.78)) - 1));


                    q[eilrat[i][j], i] = Utils.RoundToDecimal((epshx[eilrat[i][j], i] * Cmin * (T1i - T2i)), 1);
                    T1out[eilrat[i][j], i] = (T1i - epshx[eilrat[i][j], i] * Cmin / C1 * (T1i - T2i));


                    double temp;
                    temp = T2i + epshx[eilrat[i][j], i] * Cmin / C2 * (T1i - T2i);
                    T2outB[eilrat[i][j], i] = temp;
                    // When percentages are shown with a desired capacity, T2out takes T2i plus
                    // capacity over air mass flow instead of the ε result; T2outB keeps the ε
                    // result and T2outP this value for getBackUp.
                    tempT2outPercentage = 0;

                    if (data.desired_capacity > 0 && data.display_percentage)
                    {

                        tempT2outPercentage = T2i + data.desired_capacity / ((ro21 * data.air_flow_rate / 3600));
                        temp = tempT2outPercentage;

                    }


                    T2out[eilrat[i][j], i] = Utils.RoundToDecimal((temp), 1);
                    T2outP[eilrat[i][j], i] = tempT2outPercentage;

                    T2outForRH = T2out[eilrat[i][j], i];

                    RHo[eilrat[i][j], i] = Bisect(RHoReal, -1, 1, target: 0);
                }
            }

            // Air-side friction and the entrance/exit loss coefficients Kc and Ke for the air
            // pressure drop; each is a quadratic in sigma blended by alf, with separate sets above
            // and below Re 2000.
            for (int i = 0; i < N.Length; i++)//eiles 
            {
                fRB[i] = 9.465 * Math.Pow(Re2[i], -0.316) * Math.Pow(Pt / d0, -0.927) * Math.Pow(Pt / Pd, 0.515);
                f2[i] = fRB[i] * Dh2[i] / 2 / Pc;
                sigma[i] = Ac2[i] / L3 / L1;
                sigma1[i] = 1 - Nf[i] * delta; alf[i] = Pf1[i] / (Pt - d0);
                if (Re2[i] > 2000)
                {
                    Ke[i] = (1 - alf[i]) * (1 - 2.083 * sigma[i] + 1.005 * sigma[i] * sigma[i])
                    + alf[i] * (1 - 2.125 * sigma[i] + 0.976 * sigma[i] * sigma[i]);
                    Kc[i] = (1 - alf[i]) * (0.48 - 0.029 * sigma[i] - 0.43 * sigma[i] * sigma[i])
                        + alf[i] * (0.56 + 0.030 * sigma[i] - 0.383 * sigma[i] * sigma[i]);
                }
                else
                {
                    Ke[i] = (1 - alf[i]) * (1 - 2.400 * sigma[i] + 1.00 * sigma[i] * sigma[i])
                + alf[i] * (1 - 2.800 * sigma[i] + 1.00 * sigma[i] * sigma[i]);
                    Kc[i] = (1 - alf[i]) * (0.80 - 0.029 * sigma[i] - 0.43 * sigma[i] * sigma[i])
                        + alf[i] * (1.19 + 0.011 * sigma[i] - 0.389 * sigma[i] * sigma[i]);
                }

                fRBL[i] = 9.465 * Math.Pow(Re2L[i], -0.316) * Math.Pow(Pt / d0, -0.927) * Math.Pow(Pt / Pd, 0.515);
                f2L[i] = fRBL[i] * Dh2L[i] / 2 / Pc;
                sigmaL[i] = Ac2L[i] / L3 / L1;
                sigma1L[i] = 1 - Nf[i] * delta; alfL[i] = Pf1[i] / (Pt - d0);
                if (Re2L[i] > 2000)
                {
                    KeL[i] = (1 - alfL[i]) * (1 - 2.083 * sigmaL[i] + 1.005 * sigmaL[i] * sigmaL[i])
                    + alfL[i] * (1 - 2.125 * sigmaL[i] + 0.976 * sigmaL[i] * sigmaL[i]);
                    KcL[i] = (1 - alfL[i]) * (0.48 - 0.029 * sigmaL[i] - 0.43 * sigmaL[i] * sigmaL[i])
                        + alfL[i] * (0.56 + 0.030 * sigmaL[i] - 0.383 * sigmaL[i] * sigmaL[i]);
                }
                else
                {
                    KeL[i] = (1 - alfL[i]) * (1 - 2.400 * sigmaL[i] + 1.00 * sigmaL[i] * sigmaL[i])
                + alfL[i] * (1 - 2.800 * sigmaL[i] + 1.00 * sigmaL[i] * sigmaL[i]);
                    KcL[i] = (1 - alfL[i]) * (0.80 - 0.029 * sigmaL[i] - 0.43 * sigmaL[i] * sigmaL[i])
                        + alfL[i] * (1.19 + 0.011 * sigmaL[i] - 0.389 * sigmaL[i] * sigmaL[i]);
                }

            }

            for (int i = 0; i < Pf1.Length; i++) 
            {
                G21[i] = (G2[i]) * sigma[i] / sigma1[i];
                G21L[i] = (G2L[i]) * sigmaL[i] / sigma1L[i];
            }

            // Inlet air density for the pressure drop: fixed in "Standart", otherwise from T2i and
            // RHi.
            if (air_density_type.Equals("Standart") || air_density_type.Equals("Standart"))
            {
                ro2i = ro2standart;
            }
            else
            {
                ro2i = ((352.987 - 0.8043 * RHi * Math.Pow(10.0, 7.5 * T2i / (T2i + 237.3))) / (T2i + 273.15));
            }

            // Reallocated each pass, so cells not filled this pass read 0.
            Lyginis = new int[140, 12];

            for (int i = 0; i < eilrat.Count; i++) // ratai
            {
                for (int j = 0; j < eilrat[i].Count; j++) // eiles
                {
                    // Outlet air density from T2out and the solved RHo; a -1000 RHo from Bisect
                    // goes into it unchanged.
                    ro2o[eilrat[i][j], i] = ((352.987 - 0.8043 * RHo[eilrat[i][j], i] * Math.Pow(10.0, 7.5 * T2out[eilrat[i][j], i] / (T2out[eilrat[i][j], i] + 237.3))) / (T2out[eilrat[i][j], i] + 273.15));
                    rom[eilrat[i][j], i] = 0.5 * (1 / ro2i + 1 / ro2o[eilrat[i][j], i]);


                    // Air pressure drop: acceleration from the density change, core friction over
                    // L2 with mean specific volume, and entrance/exit losses.
                    deltaP2[eilrat[i][j], i] = ((G2[i]) * (G2[i])) / 2 / ro2i * (2 * (ro2i / ro2o[eilrat[i][j], i] - 1) + 4 * f2[i] * L2[i] / Dh2[i] * ro2i * (0.5 * (1 / ro2i + 1 / ro2o[eilrat[i][j], i])))
                    + ((G2[i]) * (G2[i])) / 2 / ro2i * (1 - sigma[i] * sigma[i] + Kc[i] - (1 - sigma[i] * sigma[i] - Ke[i]) * ro2i / ro2o[eilrat[i][j], i]);


                    v2[eilrat[i][j], i] = ((G2[i]) / 1.8 / ro2i);
                    // Tubes per flow cycle; Lyginis becomes 1 when it isn't an even whole number.
                    // Example: 42 tubes over 4 flow cycles is 10.5 → 1, over 3 it is 14 → 0; the
                    // acceptance test for this table requires 0.
                    Santykis[eilrat[i][j], i] = (Nt[i] * 1.0) / (eilrat[i][j] + 1);

                    if ((Santykis[eilrat[i][j], i] % 2) > 0)
                    {
                        Lyginis[eilrat[i][j], i] = 1;
                    }
                    else
                    {
                        Lyginis[eilrat[i][j], i] = 0;
                    }
                }
            }


            LyginisL = new int[140, 12];

            for (int i = 0; i < eilrat.Count; i++) // ratai
            {
                for (int j = 0; j < eilrat[i].Count; j++) // eilese
                {
                    ro2oL[eilrat[i][j], i] = ((352.987 - 0.8043 * RHoL[eilrat[i][j], i] * Math.Pow(10.0, 7.5 * T2outL[eilrat[i][j], i] / (T2outL[eilrat[i][j], i] + 237.3))) / (T2outL[eilrat[i][j], i] + 273.15));
                    romL[eilrat[i][j], i] = 0.5 * (1 / ro2i + 1 / ro2oL[eilrat[i][j], i]);


                    deltaP2L[eilrat[i][j], i] = ((G2L[i]) * (G2L[i])) / 2 / ro2i * (2 * (ro2i / ro2oL[eilrat[i][j], i] - 1) + 4 * f2L[i] * L2[i] / Dh2L[i] * ro2i * (0.5 * (1 / ro2i + 1 / ro2oL[eilrat[i][j], i])))
                    + ((G2L[i]) * (G2L[i])) / 2 / ro2i * (1 - sigmaL[i] * sigmaL[i] + KcL[i] - (1 - sigmaL[i] * sigmaL[i] - KeL[i]) * ro2i / ro2oL[eilrat[i][j], i]);


                    v2L[eilrat[i][j], i] = ((G2L[i]) / 1.8 / ro2i);
                    SantykisL[eilrat[i][j], i] = (NtL[i] * 1.0) / (eilrat[i][j] + 1);

                    if ((SantykisL[eilrat[i][j], i] % 2) > 0)
                    {
                        LyginisL[eilrat[i][j], i] = 1;
                    }
                    else
                    {
                        LyginisL[eilrat[i][j], i] = 0;
                    }
                }
            }

            // Target air outlet: inlet plus the rise the capacity needs, to 0.1 °C, or the
            // requested outlet when no capacity is given.
            if (GALIA > 0)
            {
                T2o = (3600.0 * q1) / V / ro21 / cp2 + T2i; T2o = Utils.RoundToDecimal(T2o, 1);
            }
            else if (GALIA == 0)
            {
                T2o = T2o1;
            }

            int ratai1op;
            int ratai2op;

            // A fixed flow-cycle or row count scans that one index; 0 scans the whole table
            // dimension.
            if (RATAI > 0)
            {
                ratai1op = RATAI - 1; ratai2op = RATAI;
            }
            else
            {
                ratai1op = 0; ratai2op = deltaP1.GetLength(0);
            }

            int eiles1op;
            int eiles2op;

            if (EILES > 0)
            {
                eiles1op = EILES - 1; eiles2op = EILES;
            }
            else
            {
                eiles1op = 0; eiles2op = deltaP1.GetLength(1);
            }

            // With a collector allowance and free flow cycles, the scan is narrowed to the counts
            // between the previous duom entry and the one whose allowance matches, or from 0 when
            // the first entry matches. Example: a match on duom[2] scans from duom[1].ratukuSk up
            // to duom[2].ratukuSk.
            if ((atimtasIlgis != 0) && (RATAI == 0))
            {
                for (int i = 0; i < duom.Count; i++)
                {
                    if (atimtasIlgis == duom[0].leistinasIlgis)//nuo 0
                    {
                        ratai1op = 0; ratai2op = (int)duom[0].ratukuSk;
                        break;
                    }
                    else if (atimtasIlgis == duom[i].leistinasIlgis)
                    {
                        ratai1op = (int)duom[i - 1].ratukuSk; ratai2op = (int)duom[i].ratukuSk;
                        break;
                    }
                }

                // Once a result was found for this allowance, the stored nuo1/iki1 range replaces
                // the range just derived.
                if (((nuo1 != 500) && (iki1 != 500)) && ((atimtasIlgis != 0) && automatinisRasta))
                {
                    ratai1op = nuo1; ratai2op = iki1;
                }
            }

            int idxop = eiles1op, idyop = ratai1op;
            bool closer_than_backup = false;

            // Keeps a collector-derived upper bound inside the 140-slot tables.
            if (ratai2op > ratuMAX)
            {
                ratai2op = ratuMAX;
            }


            // Rows are scanned in the outer loop and flow cycles in the inner one over the ranges
            // set above.
            for (int j = eiles1op; j < eiles2op; j++) // eiles
            {
                for (int i = ratai1op; i < ratai2op; i++) // ratai
                {

                    // The low-pressure-drop error is cleared as soon as either table exceeds
                    // deltaMIN, the high-velocity error as soon as a nonzero velocity is under
                    // v1max; WATER_VELOCITY_TOO_LOW is removed on every scanned cell.
                    if (deltaP1L[i, j] > deltaMIN || deltaP1[i, j] > deltaMIN)
                    {
                        if (pressureLowFlag)
                        {
                            pressureLowFlag = false;
                            this.error_manager.Remove(ERRORS.TOO_LOW_WATER_PRESSURE_DROP);
                        }
                    }

                    if (v1[i] < v1max && waterVelocityFlag && v1[i] != 0)
                    {
                        waterVelocityFlag = false;
                        this.error_manager.Remove(ERRORS.WATER_VELOCITY_TOO_HIGH);

                    }

                    this.error_manager.Remove(ERRORS.WATER_VELOCITY_TOO_LOW);

                    // With both capacity and water volume given, backup closeness is judged on
                    // capacity; otherwise on outlet temperatures.
                    if (GALIA > 0 && Vvandens > 0)
                    {
                        closer_than_backup = SelectionCapacity(i, j);
                    }
                    else
                    {
                        closer_than_backup = SelectionDefault(i, j);
                    }

                    // Takes the cell as the new backup: main-table values when its tubes per flow
                    // cycle are even.
                    if (closer_than_backup)
                    {
                        plotas = 0;
                        back_TARPELIS = TARPELIS;
                        closer_than_backup = false;
                        back_water_usage = water_percentage_divided100 * 100;

                        if (Lyginis[i, j] == 0)
                        {
                            back_inner_length = L1;
                            back_qopt = q[i, j];

                            back_deltaP1opt = deltaP1[i, j];
                            back_T2opt = T2out[i, j];
                            back_T2optP = T2outP[i, j];
                            back_T2optB = T2outB[i, j];

                            back_v2opt = v2[i, j];
                            back_k = j;
                            back_m = i;
                            back_Ntopt = Nt[back_k];
                            back_Passopt = i + 1;
                            back_Nopt = back_k + 1;
                            back_v1opt = v1[back_m];
                            back_RHopt = RHo[i, j];
                            back_T1opt = T1out[i, j];
                            back_deltaP2opt = deltaP2[i, j];
                            back_Re1opt = Re1[back_m];
                            back_Re2opt = Re2[j];
                            back_h1opt = h1[i];
                            back_h2opt = h2[j];
                            back_UA1opt = UA1[i, j];
                            back_plotas = Utils.RoundToDecimal(Af[back_k], 2);
                            back_plotas1 = Utils.RoundToDecimal(Af1[back_k], 2);
                            back_md1 = md111[i];
                            back_water_percentage_divided100 = water_percentage_divided100;
                            back_V1 = V1ByFlowCycles[i];
                            back_KVS = KVS[i, j];
                        }

                        // When only the NtL table has even tubes per flow cycle, its values
                        // replace the main-table snapshot.
                        if ((LyginisL[i, j] == 0 && Lyginis[i, j] == 1))
                        {
                            back_inner_length = L1;
                            back_qopt = qL[i, j];

                            back_deltaP1opt = deltaP1L[i, j];
                            back_T2opt = T2outL[i, j];
                            back_T2optP = T2outP[i, j];
                            back_T2optB = T2outB[i, j];

                            back_v2opt = v2[i, j];
                            back_k = j;
                            back_m = i;
                            back_Ntopt = (int)NtL[back_k];
                            back_Passopt = i + 1;
                            back_Nopt = back_k + 1;
                            back_v1opt = v1[back_m];
                            back_RHopt = RHoL[i, j];
                            back_T1opt = T1outL[i, j];
                            back_deltaP2opt = deltaP2L[i, j];
                            back_Re1opt = Re1[back_m];
                            back_Re2opt = Re2L[j];
                            back_h1opt = h1[i];
                            back_h2opt = h2L[j];
                            back_UA1opt = UA1L[i, j];
                            back_plotas = Utils.RoundToDecimal(AfL[back_k], 2);
                            back_plotas1 = Utils.RoundToDecimal(Af1[back_k], 2);
                            back_md1 = md111[i];
                            back_water_percentage_divided100 = water_percentage_divided100;
                            back_V1 = V1ByFlowCycles[i];
                            back_KVS = KVSL[i, j];

                        }
                    }

                    bool four;
                    bool threeB;

                    // Acceptance for the main table: outlet within the band around T2o, velocity
                    // under v1max, pressure drop above deltaMIN, even tubes per flow cycle,
                    // capacity rounded to 0.1 kW at least the desired one, and flow above VMIN.
                    // Example: T2o 20 with Paklm 0.05 and Pakl 0.1 gives 19 to 22 °C; T2o −10
                    // gives −10.5 to −9; at 0 the fractions act as absolute degrees.
                    if (T2o < 0)
                    {
                        four = (T2out[i, j] <= T2o * (1 - Pakl) && T2out[i, j] >= T2o * (1 + Paklm) && v1[i] < v1max
                        && (deltaP1[i, j] > deltaMIN) && Lyginis[i, j] == 0 && (Utils.RoundToDecimal(q[i, j] / 1000, 1) >= data.desired_capacity) && ((V1ByFlowCycles[i] / 3.6) > VMIN));
                    }
                    else if (T2o == 0)
                    {
                        four = (T2out[i, j] >= T2o - Paklm && T2out[i, j] <= T2o + Pakl && v1[i] < v1max
                        && (deltaP1[i, j] > deltaMIN) && Lyginis[i, j] == 0 && (Utils.RoundToDecimal(q[i, j] / 1000, 1) >= data.desired_capacity) && ((V1ByFlowCycles[i] / 3.6) > VMIN));
                    }
                    else
                    {
                        four = (T2out[i, j] >= T2o * (1 - Paklm) && T2out[i, j] <= T2o * (1 + Pakl) && v1[i] < v1max
                        && (deltaP1[i, j] > deltaMIN) && Lyginis[i, j] == 0 && (Utils.RoundToDecimal(q[i, j] / 1000, 1) >= data.desired_capacity) && ((V1ByFlowCycles[i] / 3.6) > VMIN));
                    }


                    if (T2o < 0)
                    {
                        threeB = (T2outL[i, j] <= T2o * (1 - Pakl) && T2outL[i, j] >= T2o * (1 + Paklm) && v1[i] < v1max
                                 && (deltaP1L[i, j] > deltaMIN) && LyginisL[i, j] == 0 && (Utils.RoundToDecimal(qL[i, j] / 1000, 1) >= data.desired_capacity) && ((V1ByFlowCycles[i] / 3.6) > VMIN));
                    }
                    else if (T2o == 0)
                    {
                        threeB = (T2outL[i, j] >= T2o - Paklm && T2outL[i, j] <= T2o + Pakl && v1[i] < v1max
                                 && (deltaP1L[i, j] > deltaMIN) && LyginisL[i, j] == 0 && (Utils.RoundToDecimal(qL[i, j] / 1000, 1) >= data.desired_capacity) && ((V1ByFlowCycles[i] / 3.6) > VMIN));
                    }
                    else
                    {
                        threeB = (T2outL[i, j] >= T2o * (1 - Paklm) && T2outL[i, j] <= T2o * (1 + Pakl) && v1[i] < v1max
                                 && (deltaP1L[i, j] > deltaMIN) && LyginisL[i, j] == 0 && (Utils.RoundToDecimal(qL[i, j] / 1000, 1) >= data.desired_capacity) && ((V1ByFlowCycles[i] / 3.6) > VMIN));
                    }


                    // A cell passing in both tables is reported from the main table; the NtL table
                    // is used only when the main one fails.
                    if ((four && (!threeB)) || (four && threeB))
                    {
                        selectFirstTable(i, j, ratai1op, ratai2op, idyop, idxop);
                    }

                    if ((threeB && (!four)))
                    {
                        selectSecondTable(i, j, ratai1op, ratai2op, idyop, idxop);
                    }
                }
            }
        }

        /// <summary>
        /// Outer-dimension search with automatic fin pitch, starting from the request's outer
        /// length and height.
        /// </summary>
        public override void AutomatinisOutter()
        {

            automatinisIsoriniaiMatmenys(data.outter_length, data.outter_height, true);

        }

        /// <summary>
        /// For each collector length the finned length is the outer length minus the collector
        /// allowance and 35 mm; the flow-cycle table is rebuilt for it and Automatinis or
        /// Skaiciavimas runs, so results from all lengths accumulate in data.Results.
        /// </summary>
        public void automatinisIsoriniaiMatmenys(double isorinisIlgis, double isorinisAukstis, bool automatinisneautomatinis)
        {

            this.CalculatingOutter = true;

            // Outer height minus 3 mm, trimmed to whole tube pitches as in the constructor.
            // Example: 503 mm gives 0.49995 m.
            double finned_height = (isorinisAukstis - 3) / 1000.0, ff = finned_height / Pt;
            double ND = Math.Floor(ff);
            L3 = finned_height - ((ff - ND) * Pt);
            double start_fin_pitch = TARPELIS;

            automatinisRasta = false;

            this.duom = this.Handler.ModelHandler.GetCollectorManager().GetCollectorLengthsByType(data.collector_connection);

            double max_inner_length_temp = this.Handler.ModelHandler.GetCollectorManager().GetMaxCollectorLength(duom, Constants.EXTRA_LENGTH);

            double leftover_inner_length = (Constants.MAX_OUTTER_LENGTH / 1000) - max_inner_length_temp;

            // The bound is a local count that shadows the field. With fixed flow cycles the first
            // entry offering at least RATAI is picked and count is set to 0, so the loop runs for
            // that entry alone.
            for (int count = duom.Count, i = 0; i < count; i++)
            {
                automatinisRasta = false;
                TARPELIS = start_fin_pitch;

                if (RATAI > 0)
                {
                    for (int j = 0; j < duom.Count; j++)
                    {
                        if (RATAI <= duom[j].ratukuSk)
                        {
                            count = 0;
                            i = j;
                            break;
                        }
                    }
                }

                L1 = (isorinisIlgis - duom[i].leistinasIlgis - 35) / 1000.0;

                // Stops when the finned length exceeds what the longest collector leaves of the
                // maximum outer length, or the height exceeds 2.5 m; with no results yet and a
                // snapshot taken, the backup is emitted first.
                if (L1 > leftover_inner_length || (L3 > 2.5))
                {

                    if (this.data.Results.Count == 0 && this.back_inner_length != 0)
                    {
                        this.getBackUp();
                        data.found_coil_count = this.data.Results.Count();
                    }

                    return;
                }

                flowcycle_manager = new FlowcycleManager(Handler, this.data.calculation_mode);
                // Unlike the constructor, rows and flow cycles go in as 0 and the upper flow-cycle
                // bound as 140.
                eilrat = flowcycle_manager.Calculate((int)(L3 * 1000), (int)(L1 * 1000), 0, 0, data.collector_connection, 0, 140, data.collector_type == "T4");

                if (eilrat != null)
                {
                    for (int i2 = 0; i2 < eilrat.Count; i2++)
                    {
                        for (int j = 0; j < eilrat[i2].Count; j++)
                        {
                            eilrat[i2][j] = eilrat[i2][j] - 1;
                        }
                    }
                }

                // On the last length CalculatingOutter is cleared so Automatinis may emit the
                // backup.
                if (count == 0 || i == count - 1)
                {
                    this.CalculatingOutter = false;
                }

                data.outter_length = isorinisIlgis;
                data.outter_height = isorinisAukstis;
                atimtasIlgis = duom[i].leistinasIlgis;

                if (automatinisneautomatinis)
                {
                    Automatinis("");
                }
                else
                {
                    Skaiciavimas();
                }
            }

            if (data.Results.Count > 0)
            {
                automatinisRasta = true;
            }
        }

        public override void Automatinis(string Mode)
        {
            // With a given water volume the percentage loop runs once, at 100 %.
            if (Vvandens > 0)
            {
                Paklvm = 100;
                Paklv = 100;
            }

            // Fin-pitch sweep in 0.1 mm steps. The pitch is lowered by 0.1 before the loop so the
            // first pass uses the start value. With TARPELIS = 0 and the minimum at 1.8 the sweep
            // runs 1.8 through about 6.0. With a given pitch of 1.8 or more, fin_pitch_sweep_limit = pitch −
            // 0.1, so only that single pitch is calculated. Floating-point accumulation can shift
            // the last step.
            double fin_pitch_sweep_limit = 5.9;

            // A minimum pitch above 1.8 mm replaces an unset pitch and keeps the 5.9 limit;
            // otherwise the start is clamped to 1.8–6.0 mm.
            if ((this.MINTARPELIS > 1.8) && (TARPELIS == 0))
            {
                TARPELIS = MINTARPELIS;
            }
            else
            {
                if (TARPELIS >= 1.8)
                {
                    fin_pitch_sweep_limit = TARPELIS - 0.1;
                }
                if (TARPELIS <= 1.7)
                {
                    TARPELIS = 1.8;
                }
                if (TARPELIS >= 6.1)
                {
                    TARPELIS = 6.0;
                }
            }

            // qopt was just set to -1, so the sweep below runs on every call.
            qopt = -1; iii = 1; jjj = 0;

            TARPELIS -= 0.1;

            if (qopt == -1)
            {
                while (TARPELIS <= fin_pitch_sweep_limit)
                {
                    TARPELIS += 0.1;

                    // Inner loop over water share. Example: Paklvm 80, Paklv 120 and zingsnis 5
                    // give 9 Skaiciavimas calls per fin pitch.
                    for (double i3 = (int)Paklvm; i3 <= (int)Paklv; i3 += zingsnis)
                    {
                        this.water_percentage_divided100 = i3 * 0.01;
                        this.Skaiciavimas();
                    }
                }
            }

            // A standalone run emits the backup after the sweep, and only when no result passed
            // and a snapshot exists.
            if((!this.CalculatingOutter) && (this.data.Results.Count == 0) && this.back_inner_length != 0)
            {
                this.getBackUp();
            }

            data.found_coil_count = this.data.Results.Count();
        }

        /// <summary>
        /// True when either table's capacity is closer to the desired kW than the backup's by more
        /// than 0.05 kW. Before the first snapshot back_qopt is 0, so the backup deviation equals
        /// the desired capacity. A cell with no positive capacity in either table returns false.
        /// </summary>
        private bool SelectionCapacity(int i, int j)
        {
            if((q[i, j] > 0 || qL[i, j] > 0))
            {


                double deviation = Math.Abs((q[i, j] / 1000) - data.desired_capacity);
                double deviationL = Math.Abs((qL[i, j] / 1000) - data.desired_capacity);

                double backupDeviation = Math.Abs((this.back_qopt / 1000) - data.desired_capacity);

                if ((backupDeviation > deviation) && (Math.Abs(backupDeviation - deviation) > 0.05))
                {
                    return true;
                }


                if ((backupDeviation > deviationL) && (Math.Abs(backupDeviation - deviationL) > 0.05))
                {
                    return true;
                }

            }
            return false;


        }

        /// <summary>
        /// Decides by outlet temperatures whether the cell replaces the backup; each table is
        /// tested only when its tubes per flow cycle are even and its water pressure drop is
        /// positive.
        /// </summary>
        private bool SelectionDefault(int i, int j)
        {
                    // For negative air targets the 1000 start marker is flipped to -1000.
                    if (T2o < 0 && this.back_T2opt == 1000)
                    {
                        this.back_T2opt = -1000;
                    }

                    if ((Lyginis[i, j] == 0 && deltaP1[i, j] > 0))
                    {
                        double airDeviation = Math.Abs(T2out[i, j] - T2o);
                        double backupAirDeviation = Math.Abs(this.back_T2opt - T2o);

                        double waterDeviation = Math.Abs(T1out[i, j] - data.requested_water_temperature);
                        double backupWaterDeviation = Math.Abs(this.back_T1opt - data.requested_water_temperature);

                        // While the backup's water outlet is within skirtv, a cell replaces it
                        // only if its air outlet is closer to T2o and its own water outlet is also
                        // within skirtv; otherwise a cell wins when its water deviation, rounded
                        // to 0.1 °C, is smaller.
                        if(backupWaterDeviation < skirtv)
                        {
                            bool candidate_in_water_tolerance = Math.Abs(T1out[i, j] - data.requested_water_temperature) < skirtv;

                            if (backupAirDeviation > airDeviation && (candidate_in_water_tolerance))
                            {
                                return true;
                            }
                        }else if(Utils.RoundToDecimal(waterDeviation,1) < Utils.RoundToDecimal(backupWaterDeviation, 1))
                        {
                            return true;
                        }
                    }

                    if ((LyginisL[i, j] == 0 && deltaP1L[i, j] > 0))
                    {
                        double airDeviation = Math.Abs(T2outL[i, j] - T2o);
                        double backupAirDeviation = Math.Abs(this.back_T2opt - T2o);

                        double waterDeviation = Math.Abs(T1outL[i, j] - data.requested_water_temperature);
                        double backupWaterDeviation = Math.Abs(this.back_T1opt - data.requested_water_temperature);

                        if(backupWaterDeviation < skirtv)
                        {
                            bool candidate_in_water_tolerance = Math.Abs(T1outL[i, j] - data.requested_water_temperature) < skirtv;

                            if (backupAirDeviation > airDeviation && (candidate_in_water_tolerance))
                            {
                                return true;
                            }
                        }else if(Utils.RoundToDecimal(waterDeviation,1) < Utils.RoundToDecimal(backupWaterDeviation, 1))
                        {
                            return true;
                        }
                    }
                    return false;
        }

        /// <summary>
        /// Copies the NtL-table values of the cell into the *opt fields and, if the water outlet is
        /// within skirtv of T1o and the row count is within delEiliu, builds a WaterHeaterResults
        /// from them and adds it to data.Results.
        /// </summary>
        private void selectSecondTable(int i , int j, int inuo, int iiki, int idi, int idj)
        {
            qopt = qL[i, j]; deltaP1opt = deltaP1L[i, j]; T2opt = T2outL[i, j]; v2opt = v2[i, j];
            k = j; m = i; Ntopt = (int)(NtL[k]); Passopt = i + 1; Nopt = k + 1; v1opt = v1[m];
            RHopt = RHoL[i, j];
            T1opt = T1outL[i, j]; deltaP2opt = deltaP2L[i, j]; Re1opt = Re1[m];
            Re2opt = Re2L[j]; h1opt = h1[i]; h2opt = h2L[j]; UA1opt = UA1L[i, j]; plotas = Utils.RoundToDecimal(AfL[k], 2);
            bool water_outlet_in_tolerance = Math.Abs(T1opt - T1o) < skirtv;


            // A requested water temperature of exactly 0 skips the water outlet check.
            if ((data.requested_water_temperature) == 0)
            {
                water_outlet_in_tolerance = true;
            }

            if ((water_outlet_in_tolerance) && Nopt <= delEiliu)
            {
                automatinisRasta = true;
                // Stores the scan bounds for reuse on this collector allowance.
                if (atimtasIlgis > 0)
                {
                    nuo1 = inuo; iki1 = iiki;
                }

                // Tubes per row from the rounded-up height in mm, as in Skaiciavimas.
                int pl = (int)(Math.Ceiling(L3 * 1000.0) / 33.33);

                string model = this.Handler.ModelHandler.GenerateModel(Passopt, Nopt, L3 * 1000, L1 * 1000, pl, TARPELIS, nuorinimoJungtis, kolektoriausTipas, data.frame_material, data.collector_type, data.collector_connection_side, DeprecatedModelFlag, modelDNValue, "WH", data.model, data.calculation_mode);

                int no = Ntopt / Nopt;

                // Pipe length, width and connection come from the model handler's currently
                // selected coil, read right after GenerateModel.
                int pipelength = (int)this.Handler.ModelHandler.GetCurrentlySelectedCoil().pipelength;
                int width = (int)this.Handler.ModelHandler.GetCurrentlySelectedCoil().width;
                string connectionDN = this.Handler.ModelHandler.GetCurrentlySelectedCoil().connectionDN;
                string connectionInches = this.Handler.ModelHandler.GetCurrentlySelectedCoil().connection;
                plotasMasei = Af1[k];
                WaterHeaterResults temp1l = new WaterHeaterResults();
                Air air0 = new Air();
                Water water0 = new Water();
                Geometry geometry0 = new Geometry();

                air0.temperature = T2opt;
                air0.pressure_drop = deltaP2opt;
                air0.humidity = RHopt * 100;
                air0.velocity = v2opt;
                air0.reynolds_number = Re2opt;
                air0.heat_transmition_factor = h2opt;

                water0.temperature = T1opt;
                water0.used_mass = md111[i];
                water0.used_mass_m3h = V1ByFlowCycles[i];
                water0.pressure_drop = (deltaP1opt / 1000);

                water0.percentage_divided100 = this.water_percentage_divided100;
                water0.usage_percent = (int)(this.water_percentage_divided100 * 100);
                water0.velocity = v1opt;
                // Internal water volume in litres from the tube count, flow cycles and connection
                // DN.
                water0.inner_volume = CalculateCoilVolume(Ntopt, Passopt, this.Handler.ModelHandler.GetCurrentlySelectedCoil().connectionDN);
                water0.reynolds_number = Re1opt;
                water0.heat_transmition_factor = h1opt;

                geometry0.model = model;
                geometry0.inner_length = (int)(L1 * 1000);
                geometry0.inner_height = (int)(Math.Ceiling(L3 * 1000));
                geometry0.outter_length = (int)((L1 * 1000) + Constants.EXTRA_LENGTH + pipelength);
                geometry0.outter_height = (int)(Math.Ceiling(L3 * 1000) + 3);
                geometry0.rows = Nopt;
                geometry0.flowcycles = Passopt;
                geometry0.tubes_per_row = no;
                geometry0.fin_pitch = Math.Round((TARPELIS), 1, MidpointRounding.AwayFromZero);
                geometry0.outter_width = width;
                geometry0.UpdatePlateArea(plotas);
                geometry0.connection_dn = connectionDN;
                geometry0.connection_inches = connectionInches;
                geometry0.total_tubes = Ntopt;
                geometry0.LoadCollectorTubes(this.Handler, this.data.collector_connection, this.data.air_removal_connection_type, this.data.frame_material);
                // Tubes per flow cycle, truncated.
                geometry0.nr_of_water_passes = (int)((double)geometry0.total_tubes / geometry0.flowcycles);
                geometry0.UpdatePlateWeigth((plotasMasei) * 0.54);
                // Box volume in m³, with 130 mm added to the outer length.
                geometry0.total_volume = (geometry0.outter_width / 1000.0) * ((geometry0.outter_length + 130) / 1000.0) * (geometry0.outter_height / 1000.0);

                temp1l.capacity = qopt / 1000;

                if (data.desired_capacity != 0)
                {
                    temp1l.desired_capacity = data.desired_capacity;
                }
                else
                {
                    temp1l.desired_capacity = data.recommended_capacity;
                }

                // Price from fin thickness, tube count and plate weight, rounded to 2 decimals.
                temp1l.price = Math.Round((Double)this.Handler.ModelHandler.calculatePrice(Convert.ToDouble(delta), Convert.ToInt32(geometry0.total_tubes), Convert.ToDouble(geometry0.plate_weight)), 2, MidpointRounding.AwayFromZero);
                temp1l.total_heat_transmition_factor = UA1opt;
                temp1l.KVS = KVSL[i, j];

                // In percentage display, strings show the requested values and the capacity as a
                // percentage of the desired or recommended capacity; against the recommended
                // capacity a shortfall ("-" in the string) shows the computed values instead.
                if (this.data.display_percentage)
                {

                    double capacity = 0;

                    if (data.desired_capacity != 0)
                    {
                        air0.display_string = air0.temperature.ToString();
                        water0.display_string = data.requested_water_temperature.ToString();

                        temp1l.display_capacity_string = Utils.CalculatePercentage(data.desired_capacity, temp1l.capacity);
                        temp1l.percentage_capacity = Utils.RoundToDecimal(Utils.CalculateDeviation(data.desired_capacity, temp1l.capacity), 2);

                        capacity = data.desired_capacity;

                    }
                    else
                    {
                        capacity = data.recommended_capacity;

                        temp1l.display_capacity_string = Utils.CalculatePercentage(Convert.ToDouble(data.recommended_capacity), temp1l.capacity);
                        temp1l.percentage_capacity = Utils.RoundToDecimal(Utils.CalculateDeviation(Convert.ToDouble(data.recommended_capacity), temp1l.capacity), 2);

                        if (temp1l.display_capacity_string.Contains("-"))
                        {
                            temp1l.percentage_capacity = 0;
                            temp1l.display_capacity_string = Utils.RoundToDecimal(temp1l.capacity, 2).ToString();
                            air0.display_string = Utils.RoundToDecimal(air0.temperature, 1).ToString();
                            water0.display_string = Utils.RoundToDecimal(water0.temperature, 1).ToString();
                        }
                        else
                        {
                            // Humidity at the estimated outlet T2o11, solved through RHoPercent.
                            air0.humidity = Bisect(RHoPercent, -1, 1, target: 0) * 100;
                            air0.display_string = data.requested_air_temperature.ToString();
                            water0.display_string = data.requested_water_temperature.ToString();
                        }

                    }


                    if ((data.requested_water_temperature) == 0)
                    {
                        water0.display_string = Math.Round(water0.temperature, 1, MidpointRounding.AwayFromZero).ToString();
                    }

                    // Water mass flow that delivers the reference capacity over the requested
                    // water drop; equal supply and requested water temperatures divide by zero and
                    // give infinity or NaN.
                    double water_mass = (capacity * (1000.0)) / (cp1 * (data.supply_water_temperature - data.requested_water_temperature));
                    water0.used_mass = water_mass;
                    water0.used_mass_m3h = Utils.RoundToDecimal((water_mass * 3600) / ro1, 3);

                    // Puts '.' in place of the culture's decimal separator.
                    air0.display_string = air0.display_string.Replace(this.culture, '.');
                    water0.display_string = water0.display_string.Replace(this.culture, '.');

                    temp1l.display_capacity_string = temp1l.display_capacity_string.Replace(this.culture, '.');

                }
                else
                {

                    temp1l.percentage_capacity = 0;
                    // Without percentage display, the computed values are formatted with 1 and 2
                    // decimals.
                    air0.display_string = String.Format("{0:F1}", air0.temperature);
                    water0.display_string = String.Format("{0:F1}", water0.temperature);
                    temp1l.display_capacity_string = String.Format("{0:F2}", temp1l.capacity);

                }

                // Mass uses the Af1 plate area; the call also overwrites the static totaltubesPC
                // and plateweightPC.
                geometry0.coil_weight = CalculateOuterMass(geometry0, plotasMasei);

                temp1l.Air = air0;
                temp1l.Water = water0;
                temp1l.Geometry = geometry0;
                data.Results.Add(temp1l);

                // Example: a first accepted 3-row result with eilesplus 1 and water pressure drop
                // under deltaPv sets delEiliu to 4, so 5-row cells are rejected from then on.
                if (((delEiliu == 100) || ((Nopt + eilesplus) < delEiliu)))
                {
                    if (this.deltaP1opt < this.deltaPv)
                    {
                        delEiliu = (Nopt + eilesplus);
                    }
                }

                iii++;
                jjj++;
            }
        }


        /// <summary>
        /// Builds a result from the back_* snapshot with the same field mapping as the select
        /// methods, but its display rules choose the shown air temperature by the sign of the
        /// capacity deviation; the height is taken from the current L3.
        /// </summary>
        private void getBackUp()
        {

            int pl = (int)(Math.Ceiling(L3 * 1000.0) / 33.33);

            int no = back_Ntopt / back_Nopt;
            string model = this.Handler.ModelHandler.GenerateModel(back_Passopt, back_Nopt, L3 * 1000, back_inner_length * 1000, pl, this.back_TARPELIS, nuorinimoJungtis, kolektoriausTipas, data.frame_material, data.collector_type, data.collector_connection_side, DeprecatedModelFlag, modelDNValue, "WH", data.model, data.calculation_mode);

            int pipelength = (int)this.Handler.ModelHandler.GetCurrentlySelectedCoil().pipelength;
            int width = (int)this.Handler.ModelHandler.GetCurrentlySelectedCoil().width;
            string connectionDN = this.Handler.ModelHandler.GetCurrentlySelectedCoil().connectionDN;
            string connectionInches = this.Handler.ModelHandler.GetCurrentlySelectedCoil().connection;
            plotasMasei = Af1[k];

            WaterHeaterResults temp1l = new WaterHeaterResults();
            Air air0 = new Air();
            Water water0 = new Water();
            Geometry geometry0 = new Geometry();

            air0.temperature = back_T2opt;
            air0.pressure_drop = back_deltaP2opt;
            air0.humidity = back_RHopt * 100;
            air0.velocity = back_v2opt;
            air0.reynolds_number = back_Re2opt;
            air0.heat_transmition_factor = back_h2opt;

            water0.temperature = back_T1opt;
            water0.used_mass = back_md1;
            water0.used_mass_m3h = back_V1;
            water0.pressure_drop = (back_deltaP1opt / 1000);

            water0.percentage_divided100 = back_water_percentage_divided100;
            water0.usage_percent = (int)(back_water_percentage_divided100 * 100);
            water0.velocity = back_v1opt;
            water0.inner_volume = CalculateCoilVolume(back_Ntopt, back_Passopt, this.Handler.ModelHandler.GetCurrentlySelectedCoil().connectionDN);
            water0.reynolds_number = back_Re1opt;
            water0.heat_transmition_factor = back_h1opt;

            geometry0.model = model;
            geometry0.inner_length = (int)(back_inner_length * 1000);
            geometry0.inner_height = (int)(Math.Ceiling(L3 * 1000));
            geometry0.outter_length = (int)((back_inner_length * 1000) + Constants.EXTRA_LENGTH + pipelength);
            geometry0.outter_height = (int)(Math.Ceiling(L3 * 1000) + 3);
            geometry0.rows = back_Nopt;
            geometry0.flowcycles = back_Passopt;
            geometry0.tubes_per_row = no;
            geometry0.fin_pitch = Math.Round((back_TARPELIS), 1, MidpointRounding.AwayFromZero);
            geometry0.outter_width = width;
            geometry0.UpdatePlateArea(back_plotas);
            geometry0.connection_dn = connectionDN;
            geometry0.connection_inches = connectionInches;
            geometry0.total_tubes = back_Ntopt;
            geometry0.LoadCollectorTubes(this.Handler, this.data.collector_connection, this.data.air_removal_connection_type, this.data.frame_material);
            geometry0.nr_of_water_passes = (int)((double)geometry0.total_tubes / geometry0.flowcycles);
            geometry0.UpdatePlateWeigth((back_plotas1) * 0.54);
            geometry0.total_volume = (geometry0.outter_width / 1000.0) * ((geometry0.outter_length + 130) / 1000.0) * (geometry0.outter_height / 1000.0);

            temp1l.capacity = back_qopt / 1000;

            if (data.desired_capacity != 0)
            {
                temp1l.desired_capacity = data.desired_capacity;
            }
            else
            {
                temp1l.desired_capacity = data.recommended_capacity;
            }

            temp1l.price = Math.Round((Double)this.Handler.ModelHandler.calculatePrice(Convert.ToDouble(delta), Convert.ToInt32(geometry0.total_tubes), Convert.ToDouble(geometry0.plate_weight)), 2, MidpointRounding.AwayFromZero);
            temp1l.total_heat_transmition_factor = back_UA1opt;
            temp1l.KVS = back_KVS;

            geometry0.coil_weight = CalculateOuterMass(geometry0, back_plotas1);

            if (this.data.display_percentage)
            {
                double capacity = 0;

                if (data.desired_capacity != 0)
                {
                    air0.display_string = air0.temperature.ToString();
                    water0.display_string = data.requested_water_temperature.ToString();

                    temp1l.display_capacity_string = Utils.CalculatePercentage(data.desired_capacity, temp1l.capacity);
                    temp1l.percentage_capacity = Utils.RoundToDecimal(Utils.CalculateDeviation(data.desired_capacity, temp1l.capacity), 2);

                    capacity = data.desired_capacity;

                    // A shortfall against the desired capacity shows the result's own capacity and
                    // uses it for the water mass below.
                    if (temp1l.display_capacity_string.Contains("-"))
                    {
                        temp1l.display_capacity_string = temp1l.capacity.ToString("0.##");
                        capacity = temp1l.capacity;
                    }
                    else
                    {
                        temp1l.display_capacity_string = Utils.CalculatePercentage(data.desired_capacity, temp1l.capacity);
                    }

                    string capacity_percentage = Utils.CalculatePercentage(data.desired_capacity, temp1l.capacity);

                    // A shortfall shows the raw ε outlet back_T2optB and an excess the
                    // capacity-based back_T2optP; both are skipped while back_T2optB still holds
                    // its 1000 start.
                    if(capacity_percentage.Contains("-") && (this.back_T2optB != 1000))
                    {
                        air0.temperature = Utils.RoundToDecimal(this.back_T2optB,1);
                        air0.display_string = air0.temperature.ToString();
                    }

                    if (capacity_percentage.Contains("+") && (this.back_T2optB != 1000))
                    {
                        air0.temperature = Utils.RoundToDecimal(this.back_T2optP, 1);
                        air0.display_string = air0.temperature.ToString();
                    }

                }else if(air0.temperature > this.data.requested_air_temperature)
                {
                    temp1l.display_capacity_string = Utils.CalculatePercentage(Convert.ToDouble(data.recommended_capacity), temp1l.capacity);
                    temp1l.percentage_capacity = Utils.RoundToDecimal(Utils.CalculateDeviation(Convert.ToDouble(data.recommended_capacity), temp1l.capacity), 2);

                    if (temp1l.display_capacity_string.Contains("-"))
                    {
                        temp1l.display_capacity_string = Utils.RoundToDecimal(temp1l.capacity, 2).ToString();
                        air0.display_string = Utils.RoundToDecimal(air0.temperature, 1).ToString();
                        water0.display_string = Utils.RoundToDecimal(water0.temperature, 1).ToString();

                        capacity = temp1l.capacity;
                    }
                    else
                    {
                        air0.humidity = Bisect(RHoPercent, -1, 1, target: 0) * 100;
                        air0.display_string = data.requested_air_temperature.ToString();
                        water0.display_string = data.requested_water_temperature.ToString();
                        capacity = data.recommended_capacity;
                    }

                }else
                {
                    temp1l.display_capacity_string = Utils.RoundToDecimal(temp1l.capacity, 2).ToString();
                    air0.display_string = Utils.RoundToDecimal(air0.temperature, 1).ToString();
                    water0.display_string = Utils.RoundToDecimal(water0.temperature, 1).ToString();
                    capacity = temp1l.capacity;
                }

                if ((data.requested_water_temperature) == 0)
                {
                    water0.display_string = water0.temperature.ToString();
                }

                // Same water mass rule as the select methods, with capacity possibly switched to
                // the result's own value above.
                double water_mass = (capacity * (1000.0)) / (cp1 * (data.supply_water_temperature - data.requested_water_temperature));

                water0.used_mass = water_mass;
                water0.used_mass_m3h = Utils.RoundToDecimal((water_mass * 3600) / ro1, 3);

                air0.display_string = air0.display_string.Replace(this.culture, '.');
                water0.display_string = water0.display_string.Replace(this.culture, '.');
                temp1l.display_capacity_string = temp1l.display_capacity_string.Replace(this.culture, '.');

            }
            else
            {
                temp1l.percentage_capacity = 0;
                air0.display_string = String.Format("{0:F1}", air0.temperature);
                water0.display_string = String.Format("{0:F1}", water0.temperature);
                temp1l.display_capacity_string = String.Format("{0:F2}", temp1l.capacity);
            }

            temp1l.Air = air0;
            temp1l.Water = water0;
            temp1l.Geometry = geometry0;
            data.Results.Add(temp1l);

        }

        /// <summary>
        /// Main-table counterpart of selectSecondTable: same checks, result fields and delEiliu
        /// update, reading the Nt tables, the unrounded Af area and KVS.
        /// </summary>
        private void selectFirstTable(int i, int j, int inuo, int iiki, int idi, int idj)
        {
            qopt = q[i, j]; deltaP1opt = deltaP1[i, j];
            T2opt = T2out[i, j];
            v2opt = v2[i, j];
            k = j;
            m = i;
            Ntopt = Nt[k]; Passopt = i + 1; Nopt = k + 1;
            v1opt = v1[m]; RHopt = RHo[i, j];
            T1opt = T1out[i, j]; deltaP2opt = deltaP2[i, j]; Re1opt = Re1[m];
            Re2opt = Re2[j]; h1opt = h1[i]; h2opt = h2[j]; UA1opt = UA1[i, j]; plotas = Af[k];
            plotasMasei = Af1[k];
            // Compared with T1o, which the data constructor may have derived from capacity and
            // water volume, not with the requested water temperature used by SelectionDefault.
            bool water_outlet_in_tolerance = Math.Abs(T1opt - T1o) < skirtv;

            if ((data.requested_water_temperature) == 0)
            {
                water_outlet_in_tolerance = true;
            }

            if ((water_outlet_in_tolerance) && Nopt <= delEiliu)
            {
                automatinisRasta = true;
                if (atimtasIlgis > 0)
                {
                    nuo1 = inuo; iki1 = iiki;
                }

                int pl = (int)(Math.Ceiling(L3 * 1000.0) / 33.33);

                string model = this.Handler.ModelHandler.GenerateModel(Passopt, Nopt, L3 * 1000, L1 * 1000, pl, TARPELIS, nuorinimoJungtis, kolektoriausTipas, data.frame_material, data.collector_type, data.collector_connection_side, DeprecatedModelFlag, modelDNValue, "WH", data.model, data.calculation_mode);

                int no = Ntopt / Nopt;

                int pipelength = (int)this.Handler.ModelHandler.GetCurrentlySelectedCoil().pipelength;
                int width = (int)this.Handler.ModelHandler.GetCurrentlySelectedCoil().width;
                string connectionDN = this.Handler.ModelHandler.GetCurrentlySelectedCoil().connectionDN;
                string connectionInches = this.Handler.ModelHandler.GetCurrentlySelectedCoil().connection;

                WaterHeaterResults temp1l = new WaterHeaterResults();
                Air air0 = new Air();
                Water water0 = new Water();
                Geometry geometry0 = new Geometry();

                air0.temperature = T2opt;
                air0.pressure_drop = deltaP2opt;
                air0.humidity = RHopt * 100;
                air0.velocity = v2opt;
                air0.reynolds_number = Re2opt;
                air0.heat_transmition_factor = h2opt;

                water0.temperature = T1opt;
                water0.used_mass = md111[i];
                water0.used_mass_m3h = V1ByFlowCycles[i];
                water0.pressure_drop = (deltaP1opt / 1000);

                water0.percentage_divided100 = this.water_percentage_divided100;
                water0.usage_percent = (int)(this.water_percentage_divided100 * 100);
                water0.velocity = v1opt;
                water0.inner_volume = CalculateCoilVolume(Ntopt, Passopt, this.Handler.ModelHandler.GetCurrentlySelectedCoil().connectionDN);
                water0.reynolds_number = Re1opt;
                water0.heat_transmition_factor = h1opt;

                geometry0.model = model;
                geometry0.inner_length = (int)(L1 * 1000);
                geometry0.inner_height = (int)(Math.Ceiling(L3 * 1000));
                geometry0.outter_length = (int)((L1 * 1000) + Constants.EXTRA_LENGTH + pipelength);
                geometry0.outter_height = (int)(Math.Ceiling(L3 * 1000) + 3);
                geometry0.rows = Nopt;
                geometry0.flowcycles = Passopt;
                geometry0.tubes_per_row = no;
                geometry0.fin_pitch = Math.Round((TARPELIS), 1, MidpointRounding.AwayFromZero);
                geometry0.outter_width = width;
                geometry0.UpdatePlateArea(plotas);
                geometry0.connection_dn = connectionDN;
                geometry0.connection_inches = connectionInches;
                geometry0.total_tubes = Ntopt;
                geometry0.LoadCollectorTubes(this.Handler, this.data.collector_connection, this.data.air_removal_connection_type, this.data.frame_material);
                geometry0.nr_of_water_passes = (int)((double)geometry0.total_tubes / geometry0.flowcycles);
                geometry0.UpdatePlateWeigth((plotasMasei) * 0.54);
                geometry0.total_volume = (geometry0.outter_width / 1000.0) * ((geometry0.outter_length + 130) / 1000.0) * (geometry0.outter_height / 1000.0);

                temp1l.capacity = qopt / 1000;

                if (data.desired_capacity != 0)
                {
                    temp1l.desired_capacity = data.desired_capacity;
                }
                else
                {
                    temp1l.desired_capacity = data.recommended_capacity;
                }

                temp1l.price = Math.Round((Double)this.Handler.ModelHandler.calculatePrice(Convert.ToDouble(delta), Convert.ToInt32(geometry0.total_tubes), Convert.ToDouble(geometry0.plate_weight)), 2, MidpointRounding.AwayFromZero);
                temp1l.total_heat_transmition_factor = UA1opt;
                temp1l.KVS = KVS[i, j];

                if (this.data.display_percentage)
                {
                    double capacity = 0;

                    if (data.desired_capacity != 0)
                    {

                        air0.display_string = air0.temperature.ToString();
                        water0.display_string = data.requested_water_temperature.ToString();

                        temp1l.display_capacity_string = Utils.CalculatePercentage(data.desired_capacity, temp1l.capacity);
                        temp1l.percentage_capacity = Utils.RoundToDecimal(Utils.CalculateDeviation(data.desired_capacity, temp1l.capacity), 2);
                        capacity = data.desired_capacity;

                    }
                    else
                    {
                        capacity = data.recommended_capacity;

                        temp1l.display_capacity_string = Utils.CalculatePercentage(Convert.ToDouble(data.recommended_capacity), temp1l.capacity);
                        temp1l.percentage_capacity = Utils.RoundToDecimal(Utils.CalculateDeviation(Convert.ToDouble(data.recommended_capacity), temp1l.capacity), 2);

                        if (temp1l.display_capacity_string.Contains("-"))
                        {
                            temp1l.display_capacity_string = Utils.RoundToDecimal(temp1l.capacity, 2).ToString();
                            air0.display_string = Utils.RoundToDecimal(air0.temperature, 1).ToString();
                            water0.display_string = Utils.RoundToDecimal(water0.temperature, 1).ToString();
                        }
                        else
                        {
                            air0.humidity = Bisect(RHoPercent, -1, 1, target: 0) * 100;
                            air0.display_string = data.requested_air_temperature.ToString();
                            water0.display_string = data.requested_water_temperature.ToString();
                        }

                    }

                    if ((data.requested_water_temperature) == 0)
                    {
                        water0.display_string = water0.temperature.ToString();
                    }

                    double water_mass = (capacity * (1000.0)) / (cp1 * (data.supply_water_temperature - data.requested_water_temperature));
                    water0.used_mass = water_mass;
                    water0.used_mass_m3h = Utils.RoundToDecimal((water_mass * 3600) / ro1, 3);

                    air0.display_string = air0.display_string.Replace(this.culture, '.');
                    water0.display_string = water0.display_string.Replace(this.culture, '.');
                    temp1l.display_capacity_string = temp1l.display_capacity_string.Replace(this.culture, '.');
                }
                else
                {
                    temp1l.percentage_capacity = 0;
                    air0.display_string = String.Format("{0:F1}", air0.temperature);
                    water0.display_string = String.Format("{0:F1}", water0.temperature);
                    temp1l.display_capacity_string = String.Format("{0:F2}", temp1l.capacity);
                }

                geometry0.coil_weight = CalculateOuterMass(geometry0, plotasMasei);

                temp1l.Air = air0;
                temp1l.Water = water0;
                temp1l.Geometry = geometry0;
                data.Results.Add(temp1l);



                if (((delEiliu == 100) || ((Nopt + eilesplus) < delEiliu)))
                {
                    if (this.deltaP1opt < this.deltaPv)
                    {
                        delEiliu = (Nopt + eilesplus);
                    }
                }

                iii++;
                jjj++;
            }
        }

        #endregion

        #region Weight

        /// <summary>
        /// Mass estimate summing tube length, returns, collectors (DN factor × (L3 + 0.13)), plates
        /// and a sheet term built from outer length, width and height minus tube holes.
        /// </summary>
        private double CalculateOuterMass(Geometry geometry, double plotas)
        {
            int G1 = (int)(Math.Ceiling(L3 * 1000) / 33.33);
            double length = geometry.outter_length / 1000.0;
            double width = geometry.outter_width / 1000.0;

            // Strips "DN" and parses the rest, so "DN25" gives 25; a string that doesn't parse
            // throws FormatException, and a DN missing from the table leaves diam at 0.
            double dncol = Double.Parse(geometry.connection_dn.Replace("DN", ""));
            double diam = 0;

            for (int i = 0; i < this.diameters.GetLength(0); i++)
            {
                for (int am = 0; am < this.diameters.GetLength(1); am++)
                {
                    if (diameters[i, 0] == dncol)
                    {
                        diam = diameters[i, 3];
                    }
                }
            }

            double totaltubesP = geometry.total_tubes;
            totaltubesPC = geometry.total_tubes;
            plateweightPC = geometry.plate_weight;
            double flowcyclesP = geometry.flowcycles;
            double rowsP = geometry.rows;
            double plateAreaP = plotas;

            // Handler.testValue scales the whole sum when positive; otherwise the factor is 1.
            return ((this.Handler.testValue > 0 ? this.Handler.testValue : 1.0) *
                    (0.138 * ((L1 + Lv) * totaltubesP) + 0.0093 * (totaltubesP - flowcyclesP)
                    + (2.3 * ((L3 + 0.13)) * diam) + 1.05 * plateAreaP * 0.54 + 13.455 * ((2 * length * width) + width * L3 + 2 * (width * L3 - ((G1 * rowsP) * Math.PI * d0 * d0 / 4)))));
        }

        /// <summary>
        /// Water volume in litres: two headers of length L3 + 0.13 m with the bore from the DN
        /// table, tubes of length L1 + 2·Lv, returns of π·Rv, and 2·(Lv + 0.06) m per flow cycle,
        /// with a 2 % margin.
        /// </summary>
        private double CalculateCoilVolume(double totaltubes, int flowcycles, String dnString)
        {
            double dnStr = Double.Parse(dnString.Replace("DN", ""));
            double outerDiameter = 0, thickness = 0;
            for (int i = 0; i < this.diameters.GetLength(0); i++)
            {
                for (int am = 0; am < this.diameters.GetLength(1); am++)
                {
                    if (diameters[i, 0] == dnStr)
                    {
                        outerDiameter = diameters[i, 1];
                        thickness = diameters[i, 2];
                    }
                }
            }

            // Header bore in metres. Example: DN25 is 28 mm with a 1 mm wall, giving 0.026 m.
            double headInnerDiameter = (outerDiameter - 2 * thickness) / 1000;
            return (2 * (L3 + 0.13) * Math.PI * headInnerDiameter * headInnerDiameter / 4 + Math.PI * di * di / 4 * ((L1 + 2 * Lv) * totaltubes + Math.PI * Rv * (totaltubes - flowcycles) + 2 * (Lv + 0.06) * flowcycles)) * 1000 * 1.02;

        }
        #endregion

        #region Restrictions


        /// <summary>
        /// Null gives an empty list; otherwise a new list sorted by model string, which
        /// RemoveBadCoils relies on.
        /// </summary>
        public override List<BaseResult> OrderByModel(List<BaseResult> duom)
        {
            if (duom == null)
            {
                return new List<BaseResult>();
            }
            else
            {
                return duom.OrderBy(o => o.Geometry.model).ToList();
            }
        }

        /// <summary>
        /// Collapses each run of equal models to the result with the lowest KVS; runs must be
        /// adjacent, so OrderByModel goes first. Example: A(5), A(3), B(4) gives A(3), B(4).
        /// </summary>
        public override List<BaseResult> RemoveBadCoils(List<BaseResult> duom)
        {
            if (duom.Count == 0)
            {
                return new List<BaseResult>();
            }

            BaseResult cached = duom[0];
            bool first = true;
            List<BaseResult> end = new List<BaseResult>();

            if (duom.Count > 1)
            {

                foreach (BaseResult a in duom)
                {

                    if (first)
                    {
                        cached = a;
                        first = false;
                    }
                    else
                    {

                        if (a.Geometry.model.Equals(cached.Geometry.model))
                        {
                            if (a.KVS < cached.KVS)
                            {
                                cached = a;
                            }

                        }
                        else
                        {
                            end.Add(cached);
                            cached = a;
                        }

                    }

                }

                if (end.Count > 0)
                {
                    if (!end[end.Count - 1].Geometry.model.Equals(cached.Geometry.model))
                    {
                        end.Add(cached);
                    }
                }
                else
                {
                    end.Add(cached);
                }

                return end;

            }

            // Reached only with exactly one result, which is returned as the same list.
            return duom;

        }

        #endregion

        public override CalculationObject GetResults()
        {
            return this.data;
        }

        /// <summary>
        /// Returns the index of the preferred result: among results under the water pressure limit
        /// in kPa it favours fewest rows, then larger fin pitch, then lower pressure drop; if none
        /// is under the limit it returns the lowest-pressure result seen among those with few
        /// enough rows. Null or empty input gives -1.
        /// </summary>
        public override int GetOptimalCoil(List<BaseResult> Rezultatai)
        {

            double sleginis = data.max_pressure_drop_water / 1000.0;
            int best_index = 0;
            int minPress = 0;
            double fewest_rows = 0;


            if (Rezultatai == null)
            {
                return -1;
            }

            if (Rezultatai.Count == 0)
            {
                return -1;
            }

            if (Rezultatai.Count > 0)
            {
                fewest_rows = Constants.MAX_ROWS;
            }


            for (int i = 0; i < Rezultatai.Count; i++)
            {
                BaseResult result = Rezultatai[i];

                // A result is considered only when it has no more rows than the best so far;
                // fewest_rows starts at Constants.MAX_ROWS.
                if (fewest_rows >= result.Geometry.rows)
                {
                    if (result.Water.pressure_drop < sleginis)
                    {

                        fewest_rows = result.Geometry.rows;

                        // Equal pitch: lower pressure drop wins; larger pitch wins outright;
                        // smaller pitch wins only when the current best has more rows than the new
                        // minimum and the pressure drop is lower.
                        if (result.Geometry.fin_pitch >= Rezultatai[best_index].Geometry.fin_pitch)
                        {

                            if (result.Geometry.fin_pitch == Rezultatai[best_index].Geometry.fin_pitch)
                            {
                                if (result.Water.pressure_drop < Rezultatai[best_index].Water.pressure_drop)
                                {
                                    best_index = i;
                                }
                            }
                            else
                            {

                                best_index = i;

                            }

                        }
                        else
                        {

                            if ((Rezultatai[best_index].Geometry.rows > fewest_rows && result.Water.pressure_drop < Rezultatai[best_index].Water.pressure_drop))
                            {
                                best_index = i;
                            }

                        }

                    }
                    else if (result.Water.pressure_drop < Rezultatai[minPress].Water.pressure_drop)
                    {

                        minPress = i;

                    }
                }

            }

            // best_index starts at 0, so this check catches the case where no result met the
            // limit.
            if (Rezultatai[best_index].Water.pressure_drop < sleginis)
            {
                return best_index;
            }

            return minPress;
        }

        /// <summary>
        /// Residual for Bisect: inlet humidity ratio w minus the humidity ratio at T2outForRH with
        /// the saturation pressure scaled by val; zero means val is the outlet relative humidity as
        /// a fraction.
        /// </summary>
        private double RHoReal(double val)
        {
            double temp = T2outForRH + 273.15;
            double Psisat_val = 0;

            if (T2outForRH > 0)
            {
                Psisat_val = Math.Exp((CC8 / temp) + CC9 + CC10 * temp + CC11 * temp * temp + CC12 * temp * temp * temp + CC13 * Math.Log(temp)) * val;
            }
            else
            {
                Psisat_val = Math.Exp((CC1 / temp) + CC2 + CC3 * temp + CC4 * temp * temp + CC5 * temp * temp * temp + CC6 * temp * temp * temp * temp + CC7 * Math.Log(temp)) * val;
            }

            return w - B * Psisat_val / (Patm - Psisat_val);
        }

        /// <summary>
        /// Same residual at the NtL table's outlet temperature.
        /// </summary>
        private double RHoRealL(double val)
        {

            double temp = T2outLForRH + 273.15;
            double Psisat_val = 0;

            if (T2outLForRH > 0)
            {
                Psisat_val = Math.Exp((CC8 / temp) + CC9 + CC10 * temp + CC11 * temp * temp + CC12 * temp * temp * temp + CC13 * Math.Log(temp)) * val;
            }
            else
            {
                Psisat_val = Math.Exp((CC1 / temp) + CC2 + CC3 * temp + CC4 * temp * temp + CC5 * temp * temp * temp + CC6 * temp * temp * temp * temp + CC7 * Math.Log(temp)) * val;
            }

            return w - B * Psisat_val / (Patm - Psisat_val);

        }

        /// <summary>
        /// Same residual at the estimated outlet T2o11, converted to kelvin with 273.1.
        /// </summary>
        private double RHoPercent(double val)
        {
            double temp = T2o11 + 273.1;
            double Psisat_val = 0;

            if (T2o11 > 0)
            {
                Psisat_val = Math.Exp((CC8 / temp) + CC9 + CC10 * temp + CC11 * temp * temp + CC12 * temp * temp * temp + CC13 * Math.Log(temp)) * val;
            }
            else
            {
                Psisat_val = Math.Exp((CC1 / temp) + CC2 + CC3 * temp + CC4 * temp * temp + CC5 * temp * temp * temp + CC6 * temp * temp * temp * temp + CC7 * Math.Log(temp)) * val;
            }

            return w - B * Psisat_val / (Patm - Psisat_val);
        }

        public delegate double Function1(double x);

        /// <summary>
        /// Overload with tolerance 1e-6 and target 0 that discards the iteration count and error
        /// estimate.
        /// </summary>
        private double Bisect(Function1 f, double left, double right, double tolerance = 0.000001, double target = 0.0)
        {
            int iterationsUsed;
            double errorEstimate;
            return Bisect(f, left, right, tolerance, target, out iterationsUsed, out errorEstimate);
        }

        /// <summary>
        /// Bisection on [left, right] for f(x) = target.
        /// </summary>
        private double Bisect(Function1 f, double left, double right, double tolerance, double target, out int iterationsUsed, out double errorEstimate)
        {
            if (tolerance <= 0)
            {
                throw new ArgumentOutOfRangeException(string.Format("Tolerance must be positive. Recieved {0}.", tolerance));
            }
            iterationsUsed = 0;

            // Subtracting target turns the search into a root search for zero.
            Function1 shiftedFunction = new Function1((double x) => { return f(x) - target; });

            double fLeft = shiftedFunction(left);
            double fRight = shiftedFunction(right);
            // Without a sign change it returns -1000 with error -1000 instead of throwing; callers
            // store that as the humidity.
            if (fLeft * fRight >= 0)
            {
                errorEstimate = -1000;
                return -1000;
            }

            double intervalSize = right - left;
            iterationsUsed = 0;
            double middle, fMiddle;

            // Each step halves the interval; over [-1, 1] with tolerance 1e-6 the loop stops after
            // 21 halvings (2/2²¹ ≈ 9.5 × 10⁻⁷).
            while (iterationsUsed < maxIterations && intervalSize > tolerance)
            {
                intervalSize = intervalSize * 0.5;
                middle = left + intervalSize;

                if ((fMiddle = shiftedFunction(middle)) == 0)
                {
                    errorEstimate = 0.0;
                    return middle;
                }
                else if (fLeft * fMiddle < 0)
                {
                    // The assignment inside the call moves the bound to middle before its value is
                    // taken.
                    fRight = shiftedFunction(right = middle);
                }
                else
                {
                    fLeft = shiftedFunction(left = middle);
                }

                iterationsUsed++;
            }

            errorEstimate = right - left;
            // Returns the left end of the final interval, so the root lies at most errorEstimate
            // above it.
            return left;
        }

        /// <summary>
        /// Errors still held by the manager after the scan.
        /// </summary>
        public override List<ERRORS> GetCalculationErrors()
        {
            return this.error_manager.GetErrors();
        }
    }
}
