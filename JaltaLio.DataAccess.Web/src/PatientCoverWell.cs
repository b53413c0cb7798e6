/*
 * Forwards two bill-related requests to routes under PatientCoverWell through the inherited
 * Client, and the class keeps no state of its own. SendData posts a bill id and an event string
 * and returns nothing. IsSentByPatientBillId sends a patient bill id with GET and returns the bool
 * the call yields.
 */
using System.Collections.Generic;
using JaltaLio.DataAccess.Server;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    [DataAccessObject(typeof(IPatientCoverWell))]
    public class PatientCoverWell : DataAccessObject, IPatientCoverWell
    {
        public void SendData(int nBillId, string strEvent)
        {
            var dictionaryParams = new Dictionary<string, object>
                {
                     {"nBillId", nBillId},
                     {"strEvent", strEvent},
                };

            // This uses the untyped Execute, so nothing comes back; any exception from the Client
            // call reaches the caller because nothing is caught here.
            this.Client.Execute($"PatientCoverWell/SendData", HttpMethods.POST, dictionaryParams);
        }
        public bool IsSentByPatientBillId(int nPatientBillId)
        {
            var dictionaryParams = new Dictionary<string, object>
                {
                     {"nPatientBillId", nPatientBillId},
                };

            // The key here is nPatientBillId, not the nBillId used by SendData, so each dictionary
            // keeps its own spelling.
            return this.Client.Execute<bool>($"PatientCoverWell/IsSentByPatientBillId", HttpMethods.GET, dictionaryParams);
        }

    }
}
