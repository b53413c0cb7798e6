/*
 * Tracks leads per patient through the "NewLookNowLeads" resource. Insert posts a patient id.
 * Later PUTs fill in the external lead fields, mark results downloaded with a rendered date, or
 * mark a result not received, each keyed by the row id nId. Reads return the not-filed list view
 * and the patient id for a row. None of these calls clears a cache.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    public class NewLookNowLeads : DataAccessObject, INewLookNowLeads
    {
        public Int32 Insert(Int32 nPatientId)
        {
            var parameters = new Dictionary<String, object> {
                {"nPatientId", nPatientId}
            };

            var nResult = Client.Execute<Int32>("NewLookNowLeads", "POST", parameters);

            return nResult;
        }

        /// <summary>
        /// This update uses the plain route, while the two status updates use sub-routes, so the
        /// route string alone decides which server action the PUT runs.
        /// </summary>
        public void updateNewLookNowLeadNewLookNowFields(Int32 nId, Int32 nPNowCloudLeadsId, String strNewLookNowLeadId,
            String strNewlookNowNodeId, String strNewLookNowCompleteLeadOrderUrl)
        {
            var parameters = new Dictionary<String, object> {
                {"nId", nId},
				{"nPNowCloudLeadsId", nPNowCloudLeadsId},
                {"strNewLookNowLeadId", strNewLookNowLeadId},
                {"strNewlookNowNodeId", strNewlookNowNodeId},
                {"strNewLookNowCompleteLeadOrderUrl", strNewLookNowCompleteLeadOrderUrl},
            };

            Client.Execute("NewLookNowLeads", "PUT", parameters);
        }

        public void UpdateAsResultsDownloaded(Int32 nId, DateTime dtNewLookNowRenderedDate)
        {
            var parameters = new Dictionary<String, object> {
                {"nId", nId},
                {"dtNewLookNowRenderedDate", dtNewLookNowRenderedDate},
            };

            Client.Execute("NewLookNowLeads/UpdateAsResultsDownloaded", "PUT", parameters);
        }

        public void UpdateAsResultNotReceived(Int32 nId)
        {
            var parameters = new Dictionary<String, object> {
                {"nId", nId},
            };

            Client.Execute("NewLookNowLeads/UpdateAsResultNotReceived", "PUT", parameters);
        }

        public System.Data.DataSet GetNotFiledForListview()
        {
            // The dictionary has an explicit type because var cannot be initialised with null;
            // this call sends no parameters.
            Dictionary<String, object> parameters = null;

            var result = Client.GetDataSet("NewLookNowLeads/GetNotFiledForListview", "GET", parameters);

            return result;
        }

        public Int32 GetPatientIdById(Int32 nId)
        {
            var parameters = new Dictionary<String, object> {
                {"nId", nId}
            };

            var nResult = Client.Execute<Int32>("NewLookNowLeads/GetPatientIdById", "GET", parameters);

            return nResult;
        }
    }
}
