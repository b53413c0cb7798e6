/*
 * Sends patient synchronisation requests to routes under PatientMyJaltaLioSync through the
 * inherited Client. Each request is a POST that carries a fresh Dictionary<string, object> of
 * named arguments. Sync is the only method that returns a value, a MyJaltaLioSyncResponse. The
 * other two request a string result and discard it. The class holds no fields, so nothing on this
 * side requires the three methods to be called in any order.
 */
using JaltaLio.DataAccess.Server;
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    ///     This class manages patient sync actions.
    /// </summary>
    [DataAccessObject(typeof(IPatientMyJaltaLioSync))]
    public class PatientMyJaltaLioSync : DataAccessObject, IPatientMyJaltaLioSync
    {
        public void UpdateDoNotRequireEmailAuthenticationOnRegistration(int nPatientId, bool bDoNotRequireEmailAuthenticationOnRegistration)
        {
            var dictionaryParams = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId},
                {"bDoNotRequireEmailAuthenticationOnRegistration", bDoNotRequireEmailAuthenticationOnRegistration}
            };

            // The string that Execute<string> yields is dropped, so a caller gets no result from
            // this method; only an exception thrown by the call would reach it.
            this.Client.Execute<string>($"PatientMyJaltaLioSync/UpdateDoNotRequireEmailAuthenticationOnRegistration", HttpMethods.POST, dictionaryParams);
        }

        public MyJaltaLioSyncResponse Sync(string practiceMembershipUserName, int? patientId, int myJaltaLioPatientId)
        {
            // patientId is an int?, so it goes into the dictionary as a boxed int, or as a null
            // value when it has none; Dictionary accepts null values without throwing.
            var dictionaryParams = new Dictionary<string, object>
                                       {
                                           {"practiceMembershipUserName", practiceMembershipUserName},
                                           {"patientId", patientId},
                                           {"myJaltaLioPatientId", myJaltaLioPatientId}
                                       };

            // The MyJaltaLioSyncResponse from Execute is returned as is, with no null check here.
            return this.Client.Execute<MyJaltaLioSyncResponse>($"PatientMyJaltaLioSync/Sync", HttpMethods.POST, dictionaryParams);
        }

        /// <summary>
        /// The keys here are patientId and myJaltaLioPatientId, not the n-prefixed parameter names,
        /// to match the keys Sync uses.
        /// </summary>
        public void SendSync(int nPatientId, int nMyJaltaLioPatientId)
        {
            var dictionaryParams = new Dictionary<string, object>
                                       {
                                           {"patientId", nPatientId},
                                           {"myJaltaLioPatientId", nMyJaltaLioPatientId}
                                       };

            // As in UpdateDoNotRequireEmailAuthenticationOnRegistration, the string result is
            // discarded and the method returns nothing.
            this.Client.Execute<string>($"PatientMyJaltaLioSync/SendSync", HttpMethods.POST, dictionaryParams);
        }
    }
}
