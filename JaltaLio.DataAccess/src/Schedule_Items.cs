/*
 * Appointment row kinds from None at 0 up to Total_Appointments at 5.
 */
namespace JaltaLio.DataAccess
{
    public enum Schedule_Items
    {
        None = 0,
        Consults = 1,
        Procedures = 2,
        Surgeries = 3,
        All_Other_Appointments = 4,
        Total_Appointments = 5
    }
}
