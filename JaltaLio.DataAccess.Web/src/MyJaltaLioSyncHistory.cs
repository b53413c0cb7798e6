/*
 * Records a sync history entry for a patient by posting the patient id and returning the POST's
 * Int32 result; no cache is cleared.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    public class MyJaltaLioSyncHistory : DataAccessObject, IMyJaltaLioSyncHistory
    {
        public Int32 Insert(Int32 nPatientId)
        {
            var parameters = new Dictionary<String, object> {
                {"nPatientId", nPatientId}
            };

            var nResult = Client.Execute<Int32>("MyJaltaLioSyncHistory", "POST", parameters);

            return nResult;
        }

    }
}
