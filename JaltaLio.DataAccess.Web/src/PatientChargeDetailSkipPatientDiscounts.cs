/*
 * Declares a class that adds no members of its own to DataAccessObject.
 */
namespace JaltaLio.DataAccess.Web
{
    public class PatientChargeDetailSkipPatientDiscounts : DataAccessObject, IPatientChargeDetailSkipPatientDiscounts
    {
        #region Constructors


        #endregion
    }
}
