/*
 * Occurrence within a month: None at 0, First to Fourth at 1 to 4, and Last at 5.
 */
namespace JaltaLio.DataAccess
{
    public enum RecurrencePatternOccurrenceOfDayInMonth
    {
        None = 0, 
        First = 1,
        Second = 2,
        Third = 3,
        Fourth = 4,
        Last = 5
    }
}
