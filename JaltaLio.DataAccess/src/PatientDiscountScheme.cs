/*
 * Discount kinds at 2, 4 and 6; 0, the default, is undefined.
 */
namespace JaltaLio.DataAccess
{
    public enum PatientDiscountScheme
    {
        Percent = 2,
        Flat = 4,
        FlatEach = 6
    }
}
