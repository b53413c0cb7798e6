/*
 * Fetches and updates practice and patient data by posting to remote actions through the inherited
 * Client. Every call uses POST, sends membershipUserName, and asks Client.Execute to turn the
 * reply into the declared return type. The patient-level calls also send thirdPartyId, and
 * GetPatients passes a start and an end patient id.
 */
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Web version of <see cref="PNIntegrations"/>
    /// </summary>
    public class PNIntegrations : DataAccessObject, IPNIntegrations
    {
        /// <summary>
        /// GetPractice is the only call here that sends practiceName, and it sends no thirdPartyId.
        /// </summary>
        public Practice GetPractice(string membershipUserName, string practiceName)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "membershipUserName", membershipUserName}, { "practiceName", practiceName }
            };
            var response = Client.Execute<Practice>(WebUrl.Action("GetPractice"), HttpMethods.POST, requestDictionary);
            return response;
        }

        /// <summary>
        /// Only the membership user name is sent, and the reply is read as a plain int.
        /// </summary>
        public int GetMaxPatientId(string membershipUserName)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "membershipUserName", membershipUserName}
            };
            var response = Client.Execute<int>(WebUrl.Action("GetMaxPatientId"), HttpMethods.POST, requestDictionary);
            return response;
        }

        /// <summary>
        /// Both bounds go out unchanged; this method neither checks that start is at most end nor
        /// splits the range into smaller requests.
        /// </summary>
        public List<PatientOut> GetPatients(string membershipUserName, string thirdPartyId, int startPatientId, int endPatientId)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "membershipUserName", membershipUserName}, { "thirdPartyId", thirdPartyId }, { "startPatientId", startPatientId }, { "endPatientId", endPatientId }
            };
            // The reply is turned into a List<PatientOut> and returned without a null or empty
            // check.
            var response = Client.Execute<List<PatientOut>>(WebUrl.Action("GetPatients"), HttpMethods.POST, requestDictionary);
            return response;
        }

        public PatientOut GetPatient(string membershipUserName, string thirdPartyId, int patientId)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "membershipUserName", membershipUserName}, { "thirdPartyId", thirdPartyId }, { "patientId", patientId }
            };
            var response = Client.Execute<PatientOut>(WebUrl.Action("GetPatient"), HttpMethods.POST, requestDictionary);
            return response;
        }

        /// <summary>
        /// The action string matches the method name letter for letter, GetPatientAppoinment
        /// included.
        /// </summary>
        public PatientOut GetPatientAppoinment(string membershipUserName, string thirdPartyId, int patientId, int appointmentId)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "membershipUserName", membershipUserName}, { "thirdPartyId", thirdPartyId }, { "patientId", patientId }, { "appointmentId", appointmentId }
            };
            var response = Client.Execute<PatientOut>(WebUrl.Action("GetPatientAppoinment"), HttpMethods.POST, requestDictionary);
            return response;
        }

        public void UpdatePatient(string membershipUserName, string thirdPartyId, PatientIn patient)
        {
            // The PatientIn object goes in whole under the key "patient"; no fields are copied out
            // of it here.
            var requestDictionary = new Dictionary<string, object>
            {
                { "membershipUserName", membershipUserName}, { "thirdPartyId", thirdPartyId }, { "patient", patient }
            };

            Client.Execute<PatientOut>(WebUrl.Action("UpdatePatient"), HttpMethods.POST, requestDictionary);
        }
    }
}
