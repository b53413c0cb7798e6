/*
 * Declares a data-access class with no members of its own, extending DataAccessObject.
 */
using JaltaLio.DataAccess.Web.Common;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Web
{
    public class PatientTreatReasonSurgCancel : DataAccessObject, IPatientTreatReasonSurgCancel
    {
    }
}
