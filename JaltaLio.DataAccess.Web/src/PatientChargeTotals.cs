/*
 * Declares a class that adds no members of its own to DataAccessObject.
 */
namespace JaltaLio.DataAccess.Web
{
    public class PatientChargeTotals : DataAccessObject, IPatientChargeTotals
    {
        #region Constructors


        #endregion
    }
}
