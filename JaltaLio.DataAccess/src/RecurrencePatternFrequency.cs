/*
 * How often a recurrence repeats, from Daily at 0 to Yearly at 3.
 */
namespace JaltaLio.DataAccess
{
    public enum RecurrencePatternFrequency
    {
        Daily = 0,
        Weekly = 1,
        Monthly = 2,
        Yearly = 3
    }
}
