/*
 * These are [Flags] day bits from Sunday = 1. AllWeekdays (62) is Monday through Friday, and
 * AllWeekendDays (65) is Sunday plus Saturday.
 */
using System;

namespace JaltaLio.DataAccess
{
    [Flags]
    public enum RecurrencePatternDaysOfWeek
    {
        None = 0,
        Sunday = 1,
        Monday = 2,
        Tuesday = 4,
        Wednesday = 8,
        Thursday = 16,
        Friday = 32,
        AllWeekdays = 62,
        Saturday = 64,
        AllWeekendDays = 65,
        All = 127
    }
}
