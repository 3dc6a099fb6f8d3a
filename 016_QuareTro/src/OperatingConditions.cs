/*
 * Holds the operating limits of a heat exchanger: temperature range, maximum and test pressure,
 * testing method and an automatic flag. Each change goes through the base class's SetField. Values
 * come from explicit arguments, from a data reader row, or from a copy of another instance.
 * Equality treats temperatures and pressures as equal within a tolerance, and AllowsParameters
 * checks whether a given range and pressure cover these limits.
 */
using System;
using System.Data;
using AlvaNix;

namespace QuareTro
{
    [Serializable]
    public class OperatingConditions : ObservableObject
    {
        #region private fields
        private bool isAuto;
        private double minTemp;
        private double maxTemp;
        private double maxPressure;
        private double testPressure;
        private TestingMethod testingMethod;
        #endregion

        #region properties
        public bool IsAuto { get => isAuto; set => SetField(ref isAuto, value); }
        public double MinTemp { get => minTemp; set => SetField(ref minTemp, value); }
        public double MaxTemp { get => maxTemp; set => SetField(ref maxTemp, value); }
        public double MaxPressure { get => maxPressure; set => SetField(ref maxPressure, value); }
        public double TestPressure { get => testPressure; set => SetField(ref testPressure, value); }
        public TestingMethod TestingMethod { get => testingMethod; set => SetField(ref testingMethod, value); }
        #endregion

        #region ctor
        public OperatingConditions(
            double minTemp,
            double maxTemp,
            double maxPressure,
            double testPressure,
            bool isAutoOpConds,
            TestingMethod testingMethod)
        {
            MinTemp = minTemp;
            MaxTemp = maxTemp;
            MaxPressure = maxPressure;
            TestPressure = testPressure;
            TestingMethod = testingMethod;
            IsAuto = isAutoOpConds;
        }
        public OperatingConditions(IDataReader heReader)
        {
            try
            {
                // Any exception while reading this column, for example when the row lacks it,
                // leaves IsAuto false; the columns below have no such guard and their failures
                // propagate to the caller.
                IsAuto = heReader["IsAutoOpConds"].ConvertTo<bool>();
            }
            catch (Exception)
            {
                IsAuto = false;
            }
            MinTemp = heReader["MinTemp"].ConvertTo<double>();
            MaxTemp = heReader["MaxTemp"].ConvertTo<double>();
            MaxPressure = heReader["MaxPressure"].ConvertTo<double>();
            TestPressure = heReader["TestPressure"].ConvertTo<double>();
            TestingMethod = heReader["TestingMethod"].ConvertTo<TestingMethod>();
        }
        internal OperatingConditions(OperatingConditions original)
        {
            IsAuto = original.IsAuto;
            MinTemp = original.MinTemp;
            MaxTemp = original.MaxTemp;
            MaxPressure = original.MaxPressure;
            TestPressure = original.TestPressure;
            TestingMethod = original.TestingMethod;
        }
        #endregion

        #region object override
        public override string ToString()
        {
            return $"MinTemp: {MinTemp}, MaxTemp: {MaxTemp}, MaxPressure: {MaxPressure}, TestPressure: {TestPressure}, TestingMethod: {TestingMethod}, IsAuto: {IsAuto}";
        }
        public override bool Equals(object obj)
        {
            // Reference identity short-circuits; otherwise the testing method and flag must match
            // exactly, and the four numbers are compared by Utils.AreSimilar with a tolerance of
            // 0.01.
            return
                obj is OperatingConditions conditions
                && (ReferenceEquals(this, conditions)
                    || (TestingMethod == conditions.TestingMethod
                        && IsAuto == conditions.IsAuto
                        && Utils.AreSimilar(MinTemp, conditions.MinTemp, 0.01, true, true)
                        && Utils.AreSimilar(MaxTemp, conditions.MaxTemp, 0.01, true, true)
                        && Utils.AreSimilar(MaxPressure, conditions.MaxPressure, 0.01, true, true)
                        && Utils.AreSimilar(TestPressure, conditions.TestPressure, 0.01, true, true)));
        }
        public override int GetHashCode()
        {
            // Values that are equal within a tolerance cannot be given matching hashes reliably,
            // so a constant keeps the hash consistent with Equals.
            return 0;
        }
        #endregion

        #region methods
        /// <summary>
        /// True when the given range encloses this object's range and the pressure is at least
        /// MaxPressure; the default of positive infinity makes the pressure test always pass. With
        /// MinTemp -10, MaxTemp 90 and MaxPressure 20, a call with -20, 100, 25 returns true, while
        /// a call with 0, 100 returns false because 0 is above -10.
        /// </summary>
        public bool AllowsParameters(double minTemp, double maxTemp, double pressure = double.PositiveInfinity)
        {
            return minTemp <= MinTemp
                && maxTemp >= MaxTemp
                && pressure >= MaxPressure;
        }
        #endregion
    }
}
