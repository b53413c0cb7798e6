/*
 * Declares an empty data access class whose behavior comes from DataAccessObject.
 */
using JaltaLio.DataAccess.Web.Common;
using TimeZoneConverter;

namespace JaltaLio.DataAccess.Web
{
    public class PatientBillWriteOffDetail : DataAccessObject, IPatientBillWriteOffDetail
    {
    }
}
