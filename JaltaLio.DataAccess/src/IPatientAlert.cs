/*
 * Declares setting the check value of one patient alert, or of a list of alerts in one call.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
    public interface IPatientAlert : IDataAccessObject, IDataAccessCacheObject
    {
        void UpdateCheckByPatientAlertId(int nPatientAlertId, int nCheck);
        void UpdateCheckByPatientAlertIds(List<int> nPatientAlertIds, int nCheck);
    }
}
