/*
 * Reads a practice's phone numbers, a patient's marketing and correspondence consent, and a
 * patient's phone number from the service. Each method builds a new argument dictionary, posts it
 * with WebExecuteType.BLL through the Client that DataAccessClient assigned, and returns whatever
 * Execute<T> produces as the requested type.
 */
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Practice phone numbers and patient consents, posted to the "Communications/..." routes
    /// like the other calls that name the practice membership user and the acting user.
    /// </summary>
    public class Communications : DataAccessObject, ICommunications
    {
        /// <summary>
        /// Both name arguments are sent as given, with no check for null before the request is
        /// made.
        /// </summary>
        public string GetPracticePhoneNumbers(string practiceMembershipUserName, string user)
        {
            var args = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName },
                { "user", user }
            };
            // A read that still goes out as POST, to a route written as a literal string rather
            // than built with WebUrl.Action.
            return this.Client.Execute<string>("Communications/GetPracticePhoneNumbers", HttpMethods.POST, args, WebExecuteType.BLL);
        }

        public PatientMarketingConsent GetPatientMarketingConsent(string practiceMembershipUserName, string user, int patientId)
        {
            var args = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName },
                { "user", user },
                { "patientId", patientId }
            };
            // The consent object is returned exactly as Execute<T> gives it; no null check or
            // mapping is done here.
            return this.Client.Execute<PatientMarketingConsent>("Communications/GetPatientMarketingConsent", HttpMethods.POST, args, WebExecuteType.BLL);
        }

        public PatientCorrespondenceConsent GetPatientCorrespondenceConsent(string practiceMembershipUserName, string user, int patientId)
        {
            var args = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName },
                { "user", user },
                { "patientId", patientId }
            };
            return this.Client.Execute<PatientCorrespondenceConsent>("Communications/GetPatientCorrespondenceConsent", HttpMethods.POST, args, WebExecuteType.BLL);
        }

        /// <summary>
        /// patientId travels as an int next to the two names, and the phone number comes back as a
        /// plain string.
        /// </summary>
        public string GetPatientPhoneNumber(string practiceMembershipUserName, string user, int patientId)
        {
            var args = new Dictionary<string, object>
            {
                { "practiceMembershipUserName", practiceMembershipUserName },
                { "user", user },
                { "patientId", patientId }
            };
            return this.Client.Execute<string>("Communications/GetPatientPhoneNumber", HttpMethods.POST, args, WebExecuteType.BLL);
        }
    }
}
