/*
 * Empty data access class; any behavior comes from DataAccessObject.
 */
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PatientBillsLocksLog : DataAccessObject, IPatientBillsLocksLog
    {
    }
}
