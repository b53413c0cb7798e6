/*
 * Whether a recurrence is Explicit (0) or Calculated (1).
 */
namespace JaltaLio.DataAccess
{
    public enum RecurrencePatternType
    {
        Explicit = 0,
        Calculated = 1
    }
}
