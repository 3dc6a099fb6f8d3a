using System;
using System.Linq;

namespace AlvaNix;

public static class DeliveryRules
{
    public enum RuleTypes
    {
        NoRules,
        DaysBackwards,
        DayOfTheWeek,
        DayOfTheWeekDAP
    }

    private const int ONE_WEEK = 5;
    private const int TWO_WEEKS = 10;
    private const int TWO_AND_HALF_WEEKS = 12;
    private const int THREE_WEEKS = 15;

    /// <summary>
    /// Dates are built for the given year; the last two entries are the Monday and Tuesday after
    /// Easter.
    /// </summary>
    private static DateTime[] Holidays(int year) => new DateTime[]
    {
        new DateTime(year, 1, 1),
        new DateTime(year, 1, 6),
        new DateTime(year, 4, 25),
        new DateTime(year, 5, 1),
        new DateTime(year, 6, 2),
        new DateTime(year, 8, 15),
        new DateTime(year, 11, 1),
        new DateTime(year, 12, 8),
        new DateTime(year, 12, 25),
        new DateTime(year, 12, 26),
        new DateTime(EasterSunday(year).AddDays(1).Year, EasterSunday(year).AddDays(1).Month, EasterSunday(year).AddDays(1).Day),
        new DateTime(EasterSunday(year).AddDays(2).Year, EasterSunday(year).AddDays(2).Month, EasterSunday(year).AddDays(2).Day)
    };

    /// <summary>
    /// The DayOfTheWeek rules cast deliveryDays to DayOfWeek, so for them it must be 0 (Sunday) to
    /// 6 (Saturday), not a count of days. travelDays is used only by DayOfTheWeekDAP.
    /// </summary>
    public static DateTime GetExpectedDeliveryDate(DateTime esternalDate, RuleTypes rule, int deliveryDays, int travelDays)
    {
        switch (rule)
        {
            case RuleTypes.DaysBackwards:
                return SubtractBusinessDays(esternalDate, deliveryDays);
            case RuleTypes.DayOfTheWeek:
                return GetPreviousDayOfWeek(esternalDate, (DayOfWeek)deliveryDays);
            case RuleTypes.DayOfTheWeekDAP:
                // DAP first steps back over the travel days, then to the weekday, so the weekday
                // is looked for before the goods leave.
                var calculationDate = SubtractBusinessDays(esternalDate, travelDays);
                return GetPreviousDayOfWeek(calculationDate, (DayOfWeek)deliveryDays);               
            default:
                return esternalDate;
        }
    }

    /// <summary>
    /// Order matters: intercompany Wednesday first, then coating lead days, then one more week for
    /// pickling. Each step skips weekends and holidays. Example: Heresite with pickling steps back
    /// 15 then 5 business days.
    /// </summary>
    public static DateTime GetNeededDeliveryDate(DateTime internalDate, bool isIntercompany, CoatingType coatingType, bool needPickling)
    {
        DateTime neededDate = internalDate;
        if(isIntercompany)
        {
            neededDate = GetPreviousDayOfWeek(neededDate, DayOfWeek.Wednesday);
        }

        var leadDays = 0;
        switch(coatingType)
        {
            case CoatingType.Heresite:
                leadDays = THREE_WEEKS;
                break;
            case CoatingType.Blygold:
                leadDays = TWO_AND_HALF_WEEKS;
                break;
            case CoatingType.ETAM:
                leadDays = ONE_WEEK;
                break;
            case CoatingType.Cataphoresis:
                leadDays = TWO_WEEKS;
                break;
            default:
                leadDays = 0;
                break;
        }
        neededDate = SubtractBusinessDays(neededDate, leadDays);

        if (needPickling)
        {
            neededDate = SubtractBusinessDays(neededDate, ONE_WEEK);
        }

        return neededDate;
    }

    /// <summary>
    /// Returns the date itself if it already falls on that day. A holiday moves back to the
    /// business day before, which is then no longer the requested weekday.
    /// </summary>
    private static DateTime GetPreviousDayOfWeek(DateTime date, DayOfWeek day)
    {
        while (date.DayOfWeek != day)
        {
            date = date.AddDays(-1.0);
        }
        if(IsHoliday(date))
        {
            return SubtractBusinessDays(date, 1);
        }
        return date;
    }

    /// <summary>
    /// Each counted day moves at least one calendar day, then keeps moving until it reaches a
    /// weekday that is not a holiday. With zero days the date is returned as it is, even on a
    /// weekend or holiday.
    /// </summary>
    private static DateTime AddBusinessDays(this DateTime current, int days)
    {
        var sign = Math.Sign(days);
        var unsignedDays = Math.Abs(days);
        for (var i = 0; i < unsignedDays; i++)
        {
            do
            {
                current = current.AddDays(sign);
            } while (current.DayOfWeek == DayOfWeek.Saturday ||
                     current.DayOfWeek == DayOfWeek.Sunday ||
                     IsHoliday(current));
        }
        return current;
    }

    private static DateTime SubtractBusinessDays(this DateTime current, int days)
    {
        return current.AddBusinessDays(-days);
    }

    private static bool IsHoliday(DateTime date)
    {        
        // The time of day is dropped before comparing, because the table holds midnight dates.
        return Holidays(date.Year).Contains(date.Date);
    }


    /// <summary>
    /// Calculates Easter Sunday for a given year using the Gregorian calendar.
    /// </summary>
    /// <param name="year">
    /// Year between 1583(inclusive) = Gregorian reforms and 4099(inclusive),
    /// where computations technically stop working
    /// </param>
    /// <returns>The date Easter Sunday falls on for the given year.</returns>
    private static DateTime EasterSunday(int year)
    {

        //EASTER SUNDAY (Most usual calculation.)
        //Also know as the first Sunday after the first full moon after the vernal (spring) equinox.
        var a = year % 19;        
        var century =  year / 100;
        //  century (note integer divide)
        // (a) leap year fraction year/4 ignore remainder - this gives the number of leap years since AD thru
        //                                                  before this century
        // (b) correction. This increments every 3rd century and skips a leap on every 4th
        //                     suppress leap day 3 times in 400 years
        // (c) corrects for the lunar orbit around the earth. Masks a 19 year cycle that repeats on the
        //                      same day, month every 19 years.
        // (e) Calculates lunar cycle based on the Sunday corrected Equinox       
        var calc = (century - (century / 4) - ((8 * century + 13) / 25) + 19 * a + 15) % 30;        
        // Handles the two edge cases of the lunar step (calc 28 and 29) so that Easter stays
        // inside its usual window.
        var g =  calc - (calc / 28) * (1 - (calc / 28) * (29 / (calc + 1)) * ((21 - a) / 11));
        
        // Day counted from March 1st and "Sunday corrected";
        // past March 31st it rolls over into April
        var iDay = g - ((year + year / 4 + g + 2 - century + (century / 4)) % 7) + 28;
        // Example: 2024 gives iDay 31, March 31; a value of 32 or more becomes April 1 onwards.
        var iMonth = 3;
        if (iDay > 31)
        {
            iMonth += 1;
            iDay -= 31;
        }
        return new DateTime(year, iMonth, iDay);
    }
}
