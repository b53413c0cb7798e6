/*
 * One bit per day from Monday = 1 to Sunday = 64; All = 127 sets all seven.
 */
namespace JaltaLio.DataAccess
{
    public enum MyJaltaLioDaysOfWeek
    {
        None = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thursday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64,
        All = 127
    }
}
