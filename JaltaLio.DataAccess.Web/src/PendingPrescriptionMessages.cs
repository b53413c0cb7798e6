/*
 * Queries and updates pending prescription messages through Client, with each method building a
 * parameter dictionary for a named sub-route. The two getters return a DataSet from GetDataSet
 * using GET, and the patient update uses PUT. No method here touches the cache.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PendingPrescriptionMessages : DataAccessObject, IPendingPrescriptionMessages
    {
        public void UpdatePatientIdById(int nPendingMessageId, int nPatientId)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "nPendingMessageId", nPendingMessageId }, 
                        { "nPatientId", nPatientId }, 
                    };
            Client.Execute("PendingPrescriptionMessages/UpdatePatientIdById", "PUT", param);
        }

        public DataSet GetByUserId()
        {
            // The dictionary is empty, so this call supplies no arguments and the request is
            // distinguished from others only by its route.
            var param = new Dictionary<string, object> 
                    { 
                    };
            var result = Client.GetDataSet("PendingPrescriptionMessages/GetByUserId", "GET", param);
            return result;
        }

        public DataSet GetByDate(DateTime dtDate)
        {
            var param = new Dictionary<string, object> 
                    { 
                        { "dtDate", dtDate }, 
                    };
            var result = Client.GetDataSet("PendingPrescriptionMessages/GetByDate", "GET", param);
            return result;
        }
    }
}
