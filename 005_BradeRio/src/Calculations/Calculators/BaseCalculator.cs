using System;
using System.Collections.Generic;
using BradeRio.Calculations.DataObjects;
using MathNet.Numerics;

namespace BradeRio.Calculations.Calculators
{
    /// <summary>
    /// Calculation core shared by the water heater and water cooler calculators: the search state
    /// and tube geometry the cooler reads, unit conversions, fin-efficiency Bessel functions, a
    /// numeric integral and the glycol property tables with their lookup.
    /// </summary>
    public abstract class BaseCalculator
    {
        protected Handler Handler;

        public delegate double Function(double x);

        // Tube and fin geometry in metres: inner and outer tube diameter, transverse and
        // longitudinal tube pitch, row depth, collector allowance of the fin pack, tube extension
        // and return-bend radius (the heater's di, d0, Pt, Pc, L0, Lt, Lv, Rv).
        protected double ak = 0.0127, al = 0.0132, ag = 0.03333, aj = 0.02887, ai = 0.02887, ap = 0.01, ao = 0.0270, an = 0.01667;

        protected int SelRow, SelFlowCycle;
        protected int MAX_ROWS = Constants.MAX_ROWS;
        protected List<List<int>> PFlowCycles = new List<List<int>>();

        protected double L1, L3, C, V, delta, TARPELIS, Vvandens;
        protected double SelectedWater, MinWater, MaxWater, WaterStep;
        protected double T1i, t1i, T1o, t1o, T2i, t2i, T2o, t2o;
        protected double RHi, deltaPo, deltaPv, ae;
        protected string densityType = "Standart", glycolType = "";

        public abstract void Automatinis(string Mode);
        public abstract void AutomatinisOutter();
        public abstract void Skaiciavimas();
        public abstract List<BaseResult> OrderByModel(List<BaseResult> duom);
        public abstract List<BaseResult> RemoveBadCoils(List<BaseResult> list);
        public abstract int GetOptimalCoil(List<BaseResult> list);
        public abstract CalculationObject GetResults();
        public abstract List<ERRORS> GetCalculationErrors();

        public static double CtoK(double celsius)
        {
            return celsius + 273.15;
        }

        public static double KtoC(double kelvin)
        {
            return kelvin - 273.15;
        }

        /// <summary>
        /// Water volume flow in m³/h from a value given in l/s or m³/h.
        /// </summary>
        public static double ConvertToM3h(double value, string type)
        {
            return type == "l/s" ? value * 3.6 : value;
        }

        /// <summary>
        /// Density of the inlet air in kg/m³ at t2i °C and relative humidity RHi (0..1).
        /// </summary>
        protected virtual double RO21()
        {
            return MoistAirDensity(t2i, RHi);
        }

        protected static double MoistAirDensity(double celsius, double relativeHumidity)
        {
            return (352.987 - 0.8043 * relativeHumidity * Math.Pow(10.0, 7.5 * celsius / (celsius + 237.3))) / (celsius + 273.15);
        }

        public static double I0(double x) { return SpecialFunctions.BesselI0(x); }
        public static double I1(double x) { return SpecialFunctions.BesselI1(x); }
        public static double K0(double x) { return SpecialFunctions.BesselK0(x); }
        public static double K1(double x) { return SpecialFunctions.BesselK1(x); }

        /// <summary>
        /// Arc-length integrand of the wavy fin y = a sin(2πx/λ) with the heater's amplitude
        /// a = 1.25 mm and wavelength λ = 14.4 mm.
        /// </summary>
        protected double funkcija(double x)
        {
            double a = 0.00125, lambda = 0.0144;
            double slope = 2 * Math.PI * a / lambda * Math.Cos(2 * Math.PI * x / lambda);
            return Math.Sqrt(1 + slope * slope);
        }

        /// <summary>
        /// Composite Simpson integral of f over [a, b] with n intervals (rounded up to even).
        /// </summary>
        protected double integral(Function f, double a, double b, int n)
        {
            if (n % 2 == 1) n++;
            double h = (b - a) / n;
            double sum = f(a) + f(b);
            for (int i = 1; i < n; i++)
            {
                sum += f(a + i * h) * (i % 2 == 1 ? 4 : 2);
            }
            return sum * h / 3;
        }

        /// <summary>
        /// Value of a glycol property table at temperature T (°C) and concentration C (%),
        /// interpolated linearly in both and held at the table edges.
        /// </summary>
        public static double paieska(double[,] table, double T, double C)
        {
            int rows = table.GetLength(0), cols = table.GetLength(1);
            int r = 1;
            while (r < rows - 2 && T > table[r + 1, 0]) r++;
            int c = 1;
            while (c < cols - 2 && C > table[0, c + 1]) c++;
            double ft = Fraction(T, table[r, 0], table[r + 1, 0]);
            double fc = Fraction(C, table[0, c], table[0, c + 1]);
            double low = table[r, c] + (table[r, c + 1] - table[r, c]) * fc;
            double high = table[r + 1, c] + (table[r + 1, c + 1] - table[r + 1, c]) * fc;
            return low + (high - low) * ft;
        }

        private static double Fraction(double x, double from, double to)
        {
            return Math.Max(0, Math.Min(1, (x - from) / (to - from)));
        }

        /// <summary>
        /// The glycol value from 10 % concentration on, the plain water value below it.
        /// </summary>
        public static double priskyrimas(double glycolValue, double waterValue, double C)
        {
            return C >= 10 ? glycolValue : waterValue;
        }

        /// <summary>Ethylene glycol solution density, kg/m³. Rows: temperature in °C (first column); columns: concentration 10, 20, 30, 40, 50, 60 %.</summary>
        internal static readonly double[,] TANKIS = new double[,]
        {
            { double.NaN, 10, 20, 30, 40, 50, 60 },
            { -30, 1018.1, 1036.4, 1054.4, 1072.0, 1089.5, 1106.5 },
            { -20, 1018.1, 1035.3, 1052.2, 1068.8, 1085.0, 1101.0 },
            { -10, 1017.5, 1033.7, 1049.5, 1065.1, 1080.4, 1095.3 },
            { 0, 1016.3, 1031.5, 1046.4, 1061.0, 1075.4, 1089.4 },
            { 10, 1014.5, 1028.8, 1042.9, 1056.6, 1070.0, 1083.2 },
            { 20, 1012.1, 1025.6, 1038.9, 1051.8, 1064.5, 1076.8 },
            { 30, 1009.0, 1021.8, 1034.4, 1046.6, 1058.5, 1070.2 },
            { 40, 1005.3, 1017.5, 1029.4, 1041.0, 1052.4, 1063.4 },
            { 50, 1001.0, 1012.7, 1024.0, 1035.1, 1045.9, 1056.3 },
            { 60, 996.1, 1007.3, 1018.2, 1028.8, 1039.0, 1049.0 },
            { 70, 990.6, 1001.4, 1011.9, 1022.0, 1032.0, 1041.5 },
            { 80, 984.4, 994.9, 1005.1, 1015.0, 1024.5, 1033.8 },
            { 90, 977.6, 987.9, 997.8, 1007.5, 1016.9, 1025.9 },
            { 100, 970.2, 980.3, 990.1, 999.6, 1008.9, 1017.8 },
        };

        /// <summary>Ethylene glycol solution specific heat, kJ/(kg·K). Rows: temperature in °C (first column); columns: concentration 10, 20, 30, 40, 50, 60 %.</summary>
        internal static readonly double[,] CP = new double[,]
        {
            { double.NaN, 10, 20, 30, 40, 50, 60 },
            { -30, 3.993, 3.796, 3.591, 3.378, 3.157, 2.928 },
            { -20, 4.000, 3.810, 3.612, 3.406, 3.192, 2.970 },
            { -10, 4.007, 3.824, 3.633, 3.434, 3.227, 3.012 },
            { 0, 4.014, 3.838, 3.654, 3.462, 3.262, 3.054 },
            { 10, 4.021, 3.852, 3.675, 3.490, 3.297, 3.096 },
            { 20, 4.028, 3.866, 3.696, 3.518, 3.332, 3.138 },
            { 30, 4.035, 3.880, 3.717, 3.546, 3.367, 3.180 },
            { 40, 4.042, 3.894, 3.738, 3.574, 3.402, 3.222 },
            { 50, 4.049, 3.908, 3.759, 3.602, 3.437, 3.264 },
            { 60, 4.056, 3.922, 3.780, 3.630, 3.472, 3.306 },
            { 70, 4.063, 3.936, 3.801, 3.658, 3.507, 3.348 },
            { 80, 4.070, 3.950, 3.822, 3.686, 3.542, 3.390 },
            { 90, 4.077, 3.964, 3.843, 3.714, 3.577, 3.432 },
            { 100, 4.084, 3.978, 3.864, 3.742, 3.612, 3.474 },
        };

        /// <summary>Ethylene glycol solution thermal conductivity, W/(m·K). Rows: temperature in °C (first column); columns: concentration 10, 20, 30, 40, 50, 60 %.</summary>
        internal static readonly double[,] K = new double[,]
        {
            { double.NaN, 10, 20, 30, 40, 50, 60 },
            { -30, 0.462, 0.429, 0.398, 0.370, 0.344, 0.320 },
            { -20, 0.483, 0.448, 0.415, 0.384, 0.356, 0.330 },
            { -10, 0.503, 0.465, 0.430, 0.397, 0.367, 0.339 },
            { 0, 0.521, 0.482, 0.444, 0.409, 0.377, 0.347 },
            { 10, 0.538, 0.497, 0.457, 0.421, 0.386, 0.354 },
            { 20, 0.554, 0.510, 0.469, 0.431, 0.395, 0.361 },
            { 30, 0.567, 0.523, 0.480, 0.440, 0.402, 0.367 },
            { 40, 0.580, 0.534, 0.490, 0.448, 0.409, 0.373 },
            { 50, 0.591, 0.543, 0.498, 0.456, 0.415, 0.377 },
            { 60, 0.600, 0.552, 0.506, 0.462, 0.421, 0.382 },
            { 70, 0.608, 0.559, 0.512, 0.467, 0.425, 0.385 },
            { 80, 0.615, 0.564, 0.517, 0.471, 0.429, 0.388 },
            { 90, 0.620, 0.569, 0.521, 0.475, 0.431, 0.390 },
            { 100, 0.623, 0.572, 0.523, 0.477, 0.433, 0.392 },
        };

        /// <summary>Ethylene glycol solution dynamic viscosity, mPa·s. Rows: temperature in °C (first column); columns: concentration 10, 20, 30, 40, 50, 60 %.</summary>
        internal static readonly double[,] DINAMINIS = new double[,]
        {
            { double.NaN, 10, 20, 30, 40, 50, 60 },
            { -30, 7.90, 10.81, 14.94, 20.86, 29.41, 41.88 },
            { -20, 4.90, 6.69, 9.22, 12.83, 18.04, 25.61 },
            { -10, 3.27, 4.43, 6.06, 8.38, 11.71, 16.52 },
            { 0, 2.31, 3.10, 4.20, 5.75, 7.96, 11.13 },
            { 10, 1.70, 2.26, 3.03, 4.11, 5.63, 7.78 },
            { 20, 1.30, 1.71, 2.27, 3.04, 4.11, 5.62 },
            { 30, 1.03, 1.33, 1.74, 2.31, 3.08, 4.16 },
            { 40, 0.83, 1.06, 1.38, 1.80, 2.37, 3.16 },
            { 50, 0.69, 0.87, 1.11, 1.43, 1.86, 2.45 },
            { 60, 0.58, 0.72, 0.91, 1.16, 1.49, 1.93 },
            { 70, 0.49, 0.61, 0.76, 0.95, 1.21, 1.55 },
            { 80, 0.43, 0.52, 0.64, 0.80, 1.00, 1.26 },
            { 90, 0.38, 0.45, 0.55, 0.67, 0.83, 1.04 },
            { 100, 0.33, 0.40, 0.47, 0.57, 0.70, 0.87 },
        };

        /// <summary>Propylene glycol solution density, kg/m³. Rows: temperature in °C (first column); columns: concentration 10, 20, 30, 40, 50, 60 %.</summary>
        internal static readonly double[,] TANKIS_P = new double[,]
        {
            { double.NaN, 10, 20, 30, 40, 50, 60 },
            { -30, 1015.3, 1030.3, 1044.6, 1058.0, 1070.7, 1082.5 },
            { -20, 1015.1, 1028.8, 1041.6, 1053.7, 1065.0, 1075.5 },
            { -10, 1014.2, 1026.6, 1038.2, 1048.9, 1058.9, 1068.1 },
            { 0, 1012.7, 1023.8, 1034.2, 1043.7, 1052.4, 1060.3 },
            { 10, 1010.6, 1020.5, 1029.6, 1038.0, 1045.5, 1052.2 },
            { 20, 1007.8, 1016.6, 1024.6, 1031.8, 1038.2, 1043.8 },
            { 30, 1004.4, 1012.1, 1019.0, 1025.2, 1030.5, 1035.0 },
            { 40, 1000.3, 1007.0, 1013.0, 1018.1, 1022.4, 1025.9 },
            { 50, 995.6, 1001.4, 1006.4, 1010.5, 1013.9, 1016.5 },
            { 60, 990.3, 995.2, 999.2, 1002.5, 1005.0, 1006.7 },
            { 70, 984.3, 988.4, 991.6, 994.0, 995.7, 996.5 },
            { 80, 977.7, 981.0, 983.4, 985.1, 986.0, 986.1 },
            { 90, 970.4, 973.0, 974.8, 975.7, 975.9, 975.3 },
            { 100, 962.5, 964.4, 965.6, 965.9, 965.4, 964.1 },
        };

        /// <summary>Propylene glycol solution specific heat, J/(kg·K). Rows: temperature in °C (first column); columns: concentration 10, 20, 30, 40, 50, 60 %.</summary>
        internal static readonly double[,] CP_P = new double[,]
        {
            { double.NaN, 10, 20, 30, 40, 50, 60 },
            { -30, 4087, 3972, 3837, 3682, 3507, 3312 },
            { -20, 4092, 3982, 3852, 3702, 3532, 3342 },
            { -10, 4097, 3992, 3867, 3722, 3557, 3372 },
            { 0, 4102, 4002, 3882, 3742, 3582, 3402 },
            { 10, 4107, 4012, 3897, 3762, 3607, 3432 },
            { 20, 4112, 4022, 3912, 3782, 3632, 3462 },
            { 30, 4117, 4032, 3927, 3802, 3657, 3492 },
            { 40, 4122, 4042, 3942, 3822, 3682, 3522 },
            { 50, 4127, 4052, 3957, 3842, 3707, 3552 },
            { 60, 4132, 4062, 3972, 3862, 3732, 3582 },
            { 70, 4137, 4072, 3987, 3882, 3757, 3612 },
            { 80, 4142, 4082, 4002, 3902, 3782, 3642 },
            { 90, 4147, 4092, 4017, 3922, 3807, 3672 },
            { 100, 4152, 4102, 4032, 3942, 3832, 3702 },
        };

        /// <summary>Propylene glycol solution thermal conductivity, W/(m·K). Rows: temperature in °C (first column); columns: concentration 10, 20, 30, 40, 50, 60 %.</summary>
        internal static readonly double[,] K_P = new double[,]
        {
            { double.NaN, 10, 20, 30, 40, 50, 60 },
            { -30, 0.456, 0.418, 0.381, 0.348, 0.316, 0.288 },
            { -20, 0.478, 0.436, 0.398, 0.362, 0.328, 0.297 },
            { -10, 0.497, 0.454, 0.413, 0.375, 0.339, 0.306 },
            { 0, 0.516, 0.470, 0.427, 0.387, 0.349, 0.314 },
            { 10, 0.532, 0.485, 0.440, 0.398, 0.359, 0.322 },
            { 20, 0.548, 0.499, 0.452, 0.408, 0.367, 0.329 },
            { 30, 0.561, 0.511, 0.463, 0.418, 0.375, 0.335 },
            { 40, 0.574, 0.522, 0.473, 0.426, 0.382, 0.340 },
            { 50, 0.585, 0.532, 0.481, 0.433, 0.388, 0.345 },
            { 60, 0.594, 0.540, 0.488, 0.439, 0.393, 0.349 },
            { 70, 0.602, 0.547, 0.495, 0.445, 0.397, 0.353 },
            { 80, 0.609, 0.553, 0.500, 0.449, 0.401, 0.356 },
            { 90, 0.614, 0.557, 0.504, 0.452, 0.404, 0.358 },
            { 100, 0.617, 0.561, 0.506, 0.455, 0.406, 0.359 },
        };

        /// <summary>Propylene glycol solution dynamic viscosity, mPa·s. Rows: temperature in °C (first column); columns: concentration 10, 20, 30, 40, 50, 60 %.</summary>
        internal static readonly double[,] DINAMINIS_P = new double[,]
        {
            { double.NaN, 10, 20, 30, 40, 50, 60 },
            { -30, 9.46, 15.53, 25.82, 43.42, 73.91, 127.34 },
            { -20, 5.74, 9.20, 14.90, 24.45, 40.59, 68.20 },
            { -10, 3.75, 5.85, 9.22, 14.73, 23.79, 38.91 },
            { 0, 2.60, 3.94, 6.04, 9.37, 14.72, 23.41 },
            { 10, 1.88, 2.77, 4.13, 6.24, 9.53, 14.73 },
            { 20, 1.42, 2.03, 2.94, 4.32, 6.41, 9.63 },
            { 30, 1.10, 1.53, 2.16, 3.09, 4.46, 6.52 },
            { 40, 0.88, 1.19, 1.63, 2.27, 3.19, 4.54 },
            { 50, 0.72, 0.95, 1.26, 1.71, 2.34, 3.24 },
            { 60, 0.60, 0.77, 1.00, 1.32, 1.76, 2.37 },
            { 70, 0.50, 0.63, 0.80, 1.03, 1.35, 1.77 },
            { 80, 0.43, 0.53, 0.66, 0.82, 1.05, 1.35 },
            { 90, 0.37, 0.45, 0.54, 0.67, 0.83, 1.04 },
            { 100, 0.33, 0.38, 0.46, 0.55, 0.67, 0.82 },
        };

    }
}
