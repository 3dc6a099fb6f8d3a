/*
 * Averages and sums over jagged day-by-hour arrays; the monthly versions loop over the days and
 * hand each row to the daily version.
 */
using System;
using System.Linq;


namespace LCC_Calculations
{
    public static class Statistics
    {
        /// <summary>
        /// This is a mean of daily means, so every day weighs equally whatever its hour count. For
        /// example, rows [1,3] and [6] average 2 and 6, giving 4, not 10/3. An empty array gives
        /// 0/0, which is NaN.
        /// </summary>
        public static float calcMonthlyAverage(float[][] array)
        {
            int countDays = array.Count();
            float sum = 0;
            for (int day = 0; day < countDays; day++)
            {
                sum += calcDailyAverage(array[day]);
            }
            return sum / countDays;
        }

        public static float calcDailyAverage(float[] array)
        {
            int countHour = array.Count();
            float sum = 0;
            for (int hour = 0; hour < countHour; hour++)
            {
                sum += array[hour];
            }
            return sum / countHour;
        }

        public static float calcMonthlySum(float[][] array)
        {
            int countDays = array.Count();
            float sum = 0;
            for (int day = 0; day < countDays; day++)
            {
                sum += calcDailySum(array[day]);
            }
            return sum;
        }

        public static float calcDailySum(float[] array)
        {
            int countHour = array.Count();
            float sum = 0;
            for (int hour = 0; hour < countHour; hour++)
            {
                sum += array[hour];
            }
            return sum;
        }
    }
}
