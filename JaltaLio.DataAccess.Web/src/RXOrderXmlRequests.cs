/*
 * Wraps three remote operations on prescription XML request records. Each method packs its
 * arguments into a name-keyed dictionary and hands it to the Client inherited from
 * DataAccessObject, along with a route string and an HTTP method name. The two insert methods
 * return the single DataRow the client produces. The update method takes a request id and sends
 * response text and error details, returning nothing.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class RXOrderXmlRequests : DataAccessObject, IRXOrderXmlRequests
    {
        public DataRow InsertPrescriptionScript(int nProviderId, int nLocationId, int nPatientId)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nProviderId", nProviderId },
                { "nLocationId", nLocationId },
                { "nPatientId", nPatientId },
            };

            // The row from the client is returned unchanged. All three ids are ints, so there is
            // no null case to handle here.
            DataRow result = Client.GetDataRow("RXOrderXmlRequests/InsertPrescriptionScript", "GET", parameters);
            return result;
        }

        public DataRow InsertRefillResponseNewCropScript(int nProviderId, int nLocationId, int nPatientId, string strRefillRequestGuid)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nProviderId", nProviderId },
                { "nLocationId", nLocationId },
                { "nPatientId", nPatientId },
                { "strRefillRequestGuid", strRefillRequestGuid },
            };

            // Same route family as InsertPrescriptionScript, with the refill request GUID added as
            // a string. It is stored in the dictionary as given, so a null or empty value reaches
            // the client as is.
            DataRow result = Client.GetDataRow("RXOrderXmlRequests/InsertRefillResponseNewCropScript", "GET", parameters);
            return result;
        }

        public void UpdatePrescriptionScript(int nRxOrderXmlRequestId, string strReponseText, bool bErrorReceived, string strErrorText)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "nRxOrderXmlRequestId", nRxOrderXmlRequestId },
                { "strReponseText", strReponseText },
                { "bErrorReceived", bErrorReceived },
                { "strErrorText", strErrorText }
            };

            // Plain Execute gives this method no result. The keys, including strReponseText, are
            // literal strings, so renaming a parameter leaves the sent name unchanged.
            Client.Execute("RXOrderXmlRequests/UpdatePrescriptionScript", "PUT", parameters);
        }
    }
}
