/*
 * Finds the Monday that starts a date's week.
 */
using System;

namespace Melvanex.Application.Utils
{
    public static class DateUtils
    {
        public static DateTime GetStartWeekDate(DateTime date)
        {
            // Sunday (0) gives 6, Monday (1) gives 0.
            var daysSinceMonday = ((int)date.DayOfWeek + 6) % 7;
            return date.AddDays(-1 * daysSinceMonday);
        }
    }
}
