/*
 * How a recurrence ends: never, after a count, or at a date.
 */
namespace JaltaLio.DataAccess
{
    public enum RecurrenceRangeLimit
    {
        NoLimit = 0,
        LimitByNumberOfOccurrences = 1,
        LimitByDate = 2
    }
}
