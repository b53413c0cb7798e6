/*
 * Row kinds for a report grid: none, patient, insurance and total.
 */
namespace JaltaLio.DataAccess
{
    public enum Insurance_Items
    {
        None = 0,
        Patient = 1,
        Insurance = 2,
        Total = 3
    }
}
