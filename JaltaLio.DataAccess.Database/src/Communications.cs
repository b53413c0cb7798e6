/*
 * Reads a patient's text-message consent for two purposes, correspondence and marketing, and
 * passes phone-number reads and updates through to Client. Each consent method first requires the
 * practice to have SMS enabled. It then takes a sender number from the practice's SMS settings and
 * a receiver from the patient's cell number, and looks up an unsubscribe record for that pair in a
 * shared table. Last, it reads the patient's own consent flag from PatientConsent. The returned
 * object carries both sources side by side, and neither overrides the other.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class Communications : DataAccessObject, ICommunications, IDataAccessObject
    {
        public PatientCorrespondenceConsent GetPatientCorrespondenceConsent(string practiceMembershipUserName, string user, int patientId)
        {
            // Checked before any lookup, so a practice without SMS gets an exception rather than
            // an empty consent object.
            if (!Client.Practices.IsSmsEnabled())
            {
                throw new Exception("Practice is not allowed to send text messages.");
            }

            // The sender is the correspondence number, while the marketing method uses the
            // marketing number, so one patient cell can hold separate unsubscribe rows for each
            // purpose.
            string sender = Client.Sms.GetCorrespondencePhoneNumber(false);
            string receiver = Client.PatientPresentAddress.GetPatientCellNumber(patientId, true);

            // Sent with pointToMain set, while the PatientConsent query below is not; the
            // {SharedTablesPrefix} token goes to Client.GetDataTable as written.
            var sCommand = @"SELECT 
                        Unsuscribed as CorrespondenceUnsubscribed,
                        UnsubscribedDate as CorrespondenceUnsubscribedDateTime FROM {SharedTablesPrefix}TextPageUnsuscribed WHERE Sender = ?sender AND Receiver = ?receiver";

            var oParameters = new Dictionary<string, object>
            {
                { "?sender", sender },
                { "?receiver", receiver }
            };

            var dtResults = Client.GetDataTable(sCommand, oParameters, pointToMain: true);

            var result = new PatientCorrespondenceConsent();

            // With no matching row the unsubscribe fields stay as the new object holds them; with
            // several rows, only the first is read.
            if (dtResults.Rows.Count > 0)
            {
                result.CorrespondenceUnsubscribed = Convert.ToBoolean(dtResults.Rows[0]["CorrespondenceUnsubscribed"]);
                result.CorrespondenceUnsubscribedDateTime = Convert.ToDateTime(dtResults.Rows[0]["CorrespondenceUnsubscribedDateTime"]);
            }

            sCommand = @"SELECT
	                        PatientConsent.TextPage AS Correspondence
                        FROM PatientConsent
                        WHERE PatientConsent.patientId = ?patientId";

            oParameters = new Dictionary<string, object>() { { "?patientId", patientId } };

            dtResults = Client.GetDataTable(sCommand, oParameters);

            // If the patient has no PatientConsent row, Correspondence is left as the new object
            // holds it.
            if (dtResults.Rows.Count > 0)
            {
                result.Correspondence = Convert.ToBoolean(dtResults.Rows[0]["Correspondence"]);
            }

            return result;
        }

        /// <summary>
        /// Follows the same steps as GetPatientCorrespondenceConsent, but with the marketing sender
        /// number and the TextPageMarketing column.
        /// </summary>
        public PatientMarketingConsent GetPatientMarketingConsent(string practiceMembershipUserName, string user, int patientId)
        {
            if (!Client.Practices.IsSmsEnabled())
            {
                throw new Exception("Practice is not allowed to send text messages.");
            }

            string sender = Client.Sms.GetMarketingPhoneNumber(false);
            string receiver = Client.PatientPresentAddress.GetPatientCellNumber(patientId, true);

            var sCommand = @"SELECT 
                        Unsuscribed as MarketingUnsubscribed,
                        UnsubscribedDate as MarketingUnsubscribedDateTime FROM {SharedTablesPrefix}TextPageUnsuscribed WHERE Sender = ?sender AND Receiver = ?receiver";

            var oParameters = new Dictionary<string, object>
            {
                { "?sender", sender },
                { "?receiver", receiver }
            };

            var dtResults = Client.GetDataTable(sCommand, oParameters, pointToMain: true);

            var result = new PatientMarketingConsent();

            if (dtResults.Rows.Count > 0)
            {
                result.MarketingUnsubscribed = Convert.ToBoolean(dtResults.Rows[0]["MarketingUnsubscribed"]);
                result.MarketingUnsubscribedDateTime = Convert.ToDateTime(dtResults.Rows[0]["MarketingUnsubscribedDateTime"]);
            }

            sCommand = @"SELECT
	                        PatientConsent.TextPageMarketing AS Marketing
                        FROM PatientConsent
                        WHERE PatientConsent.patientId = ?patientId";

            oParameters = new Dictionary<string, object>() { { "?patientId", patientId } };

            dtResults = Client.GetDataTable(sCommand, oParameters);

            if (dtResults.Rows.Count > 0)
            {
                result.Marketing = Convert.ToBoolean(dtResults.Rows[0]["Marketing"]);
            }

            return result;
        }

        public string GetPracticePhoneNumbers(string practiceMembershipUserName, string user)
        {
            return Client.Sms.GetPhoneNumbers();
        }

        public string GetPatientPhoneNumber(string practiceMembershipUserName, string user, int patientId)
        {
            // Called without the second argument that the consent methods pass as true.
            return Client.PatientPresentAddress.GetPatientCellNumber(patientId);
        }

        public void UpdatePatientPhoneNumber(int patientId, string patientPhone)
        {
            Client.PatientPresentAddress.UpdateCell(patientId, patientPhone);
        }
    }
}
