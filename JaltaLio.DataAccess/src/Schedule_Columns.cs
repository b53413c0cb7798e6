/*
 * Column positions 0 to 8 of a schedule report; each _Num column is followed by its matching _Perc
 * column.
 */
namespace JaltaLio.DataAccess
{
    public enum Schedule_Columns
    {
        Concept = 0,
        Scheduled_Any_Date = 1,
        Scheduled_Date_Range = 2,
        Completed_Num = 3,
        Completed_Perc = 4,
        Cancelled_Num = 5,
        Cancelled_Perc = 6,
        No_Show_Num = 7,
        No_Show_Perc = 8
    }
}
