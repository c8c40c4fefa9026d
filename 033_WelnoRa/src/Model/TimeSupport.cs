/*
 * Decides whether at least a given number of calendar days have passed since a stored date, using
 * its own day-of-year arithmetic with Gregorian leap years.
 */
using System;

namespace WelnoRa.Model
{
    class TimeSupport
    {
        /// <summary>
        /// Same month: absolute day difference. Same year: absolute difference of day-of-year
        /// values. Otherwise it adds the days left in the last year, today's day of year, and every
        /// full year in between. Example: from day 364 of a 365-day year to day 2 of the next year
        /// gives (365-364)+2+0 = 3.
        /// </summary>
        private static int DaysBetween2Date(int yearLast, int monthLast, int dayLast, int yearNow, int monthNow, int dayNow)
        {
            if ((yearLast == yearNow) && (monthLast == monthNow))
            {
                return (dayLast > dayNow) ? (dayLast - dayNow) : (dayNow - dayLast);
            }
            else if ((yearLast == yearNow))
            {
                int dayInYearLast = 0;
                int dayInYearNow = 0;
                dayInYearLast = DayInYear(yearLast, monthLast, dayLast);
                dayInYearNow = DayInYear(yearNow, monthNow, dayNow);
                return (dayInYearLast > dayInYearNow) ? (dayInYearLast - dayInYearNow) : (dayInYearNow - dayInYearLast);
            }
            else
            {
                int dayInLastYear = 0;
                int dayInNowYear = 0;
                int dayInBetweenYear = 0;
                if (IsLeap(yearLast))
                {
                    dayInLastYear = 366 - DayInYear(yearLast, monthLast, dayLast);
                }
                else
                {
                    dayInLastYear = 365 - DayInYear(yearLast, monthLast, dayLast);
                }
                dayInNowYear = DayInYear(yearNow, monthNow, dayNow);

                dayInBetweenYear = 0;
                for (int i = yearLast + 1; i < yearNow; i++)
                {
                    if (IsLeap(i))
                    {
                        dayInBetweenYear += 366;
                    }
                    else
                    {
                        dayInBetweenYear += 365;
                    }
                }

                return dayInLastYear + dayInNowYear + dayInBetweenYear;
            }
        }

        private static bool IsLeap(int year)
        {
            return (((year % 4 == 0) && (year % 100 != 0)) || (year % 400 == 0));
        }

        /// <summary>
        /// Gives the 1-based day of the year by adding the lengths of the earlier months to day.
        /// March 1 in a leap year is 31+29+1 = 61.
        /// </summary>
        private static int DayInYear(int year, int month, int day)
        {
            int[] monthDays = new int[] { 31, 28, 31, 30, 31, 30, 31, 31, 30, 31, 30, 31 };
            if (IsLeap(year))
            {
                monthDays[1] = 29;
            }

            for (int i = 0; i < month - 1; i++)
            {
                day += monthDays[i];
            }

            return day;
        }

        /// <summary>
        /// True when the count from the stored date to today's local date is at least dayCheck. A
        /// dayCheck of 0 always gives true.
        /// </summary>
        public static bool IsOnTimeNow(int dayCheck, int yearLast, int monthLast, int dayLast)
        {
            DateTime time = System.DateTime.Now;

            int year = time.Year;
            int month = time.Month;
            int day = time.Day;

            int length = DaysBetween2Date(yearLast, monthLast, dayLast, year, month, day);

            if (length < dayCheck)
            {
                return false;
            }

            return true;
        }
    }
}
