/*
 * Relays Cherry configuration reads and per-patient Cherry record changes to a remote service
 * through the inherited Client. Each call names its action by passing the method name to
 * WebUrl.Action. The two writes both go out as POST, with their arguments in a dictionary keyed by
 * the parameter names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Web version of <see cref="Cherry"/>
    /// </summary>
    public class Cherry : DataAccessObject, ICherry
    {
        /// <summary>
        /// Web version of <see cref="ICherry.GetConfiguration()"/>
        /// </summary>
        public DataSet GetConfiguration()
        {
            // No request dictionary is built because this read takes no arguments, so the shorter
            // GetDataSet overload is called.
            return Client.GetDataSet(WebUrl.Action("GetConfiguration"), HttpMethods.GET);
        }

        /// <summary>
        /// Web version of <see cref="ICherry.InsertCherryPatient(int, string, string, string, double, string, DateTime, int)"/>
        /// </summary>
        public int InsertCherryPatient(int nPatientId, string strCherryPatientId, string strPhoneNumber, string strPatientStatus,
                                       double dBalance, string strBalanceStatus, DateTime dtBalanceValidUntil, int nUserId)
        {
            // All eight values, including the balance valid-until date and the acting user id,
            // travel in one dictionary with no local checks.
            var requestDictionary = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "strCherryPatientId", strCherryPatientId },
                { "strPhoneNumber", strPhoneNumber },
                { "strPatientStatus", strPatientStatus },
                { "dBalance", dBalance },
                { "strBalanceStatus", strBalanceStatus },
                { "dtBalanceValidUntil", dtBalanceValidUntil },
                { "nUserId", nUserId }
            };
            // The int produced by Execute<int> is returned unchanged.
            return Client.Execute<int>(WebUrl.Action("InsertCherryPatient"), HttpMethods.POST, requestDictionary);
        }

        /// <summary>
        /// Web version of <see cref="ICherry.DeleteCherryPatient(int)"/>
        /// </summary>
        /// <param name="nPatientId">Patient id</param>
        public void DeleteCherryPatient(int nPatientId)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId }
            };
            // Deletion goes out as POST rather than DELETE, and only the patient id is sent.
            Client.Execute(WebUrl.Action("DeleteCherryPatient"), HttpMethods.POST, requestDictionary);
        }
    }
}
