/*
 * Wraps calls to the Fullscript resources of the shared Client. It fetches authorization URLs and
 * exchanges an access code for an authorization, either for the logged-in user or for a given user
 * id. It revokes that authorization in the same two ways, and reads the account, the practitioners
 * and a patient treatment-plan link. Each method builds its named parameters, picks the HTTP
 * method and returns the Client result unchanged.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class Fullscript : DataAccessObject, IFullscript
    {
        public DataRow GetAuthorizationUrls()
            => Client.GetDataRow("Fullscript/GetAuthorizationUrls", HttpMethods.GET);
        /// <summary>
        /// The ByLoggedUserId variants send no user id at all; only the ByUserId variants add
        /// nUserId next to the access code.
        /// </summary>
        public DataRow AuthorizeByLoggedUserId(string strAccessCode)
        {
            var parameters = new Dictionary<string, object>
            {
                { "strAccessCode", strAccessCode }
            };
            return Client.GetDataRow("Fullscript/AuthorizeByLoggedUserId", HttpMethods.POST, parameters);
        }
        public DataRow AuthorizeByUserId(int nUserId, string strAccessCode)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nUserId", nUserId },
                { "strAccessCode", strAccessCode }
            };
            return Client.GetDataRow("Fullscript/AuthorizeByUserId", HttpMethods.POST, parameters);
        }
        public void RevokeByLoggedUserId()
            => Client.Execute("Fullscript/RevokeByLoggedUserId", HttpMethods.POST);
        public void RevokeByUserId(int nUserId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nUserId", nUserId }
            };
            Client.Execute("Fullscript/RevokeByUserId", HttpMethods.POST, parameters);
        }
        public DataRow GetAccount()
            => Client.GetDataRow("Fullscript/GetAccount", HttpMethods.GET);
        public DataSet GetPractitioners()
            => Client.GetDataSet("Fullscript/GetPractitioners", HttpMethods.GET);
        public string GetTreatmentPlanLink(int nPatientId, string strFullscriptPractitionerId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "strFullscriptPractitionerId", strFullscriptPractitionerId }
            };
            // Unlike the other reads here, the link comes back as a plain string through
            // Execute<string>, not as a DataRow or DataSet.
            return Client.Execute<string>("Fullscript/GetTreatmentPlanLink", HttpMethods.GET, parameters);
        }
    }
}
