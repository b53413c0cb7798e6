/*
 * Stores and queries pending prescription messages in the PendingPrescriptionMessages table, and
 * most operations find a message by its refill request GUID. Insert records a message together
 * with copies of the provider, facility, patient and medication details. UpdateByRefillRequestGuid
 * later writes the response onto that message, and DeleteByRefillRequestGuid hides a row by
 * setting Deleted instead of removing it. Listing and counting for the logged-in user both filter
 * on Deleted = 0 and on the joined Providers row. Every method builds a parameter dictionary whose
 * keys match the ?-placeholders in its SQL and passes both to Client.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PendingPrescriptionMessages : DataAccessObject, IPendingPrescriptionMessages
    {
        /// <summary>
        /// Writes one new row from seventeen values and returns whatever Client.Execute returns.
        /// Provider, location and patient names are stored next to their ids, so GetByUserId can
        /// fall back to these copies when a joined master row gives NULL. PharmacyNCPDPID, which
        /// GetByUserId joins on, is not among the inserted columns.
        /// </summary>
        public int Insert(
            DateTime dtMessageDate, string strMessageTypeName, int nProviderId, string strProvider,
            int nServiceFacilityId, string strLocation, int nPatientId, string strPatientLastName,
            string strPatientFirstName, DateTime dtPatientDOB, string strMedicationName, string strPharmacyGuid,
            string strPrescriptionGuid, string strRefillRequestGuid, string strStatus, string strDispense, string strRefills)
        {
            const string cQuery = "INSERT INTO PendingPrescriptionMessages(" +
                                    "MessageDate, MessageTypeName, ProviderId, Provider, ServiceFacilityId, Location, PatientId, " + 
                                    "PatientLastName, PatientFirstName, PatientDOB, MedicationName, PharmacyGuid, PrescriptionGuid, RefillRequestGuid, Status, Dispense, Refills) " +
                                    "VALUES (?MessageDate, ?MessageTypeName, ?ProviderId, ?Provider, ?ServiceFacilityId, ?Location, ?PatientId, " +
                                    "?PatientLastName, ?PatientFirstName, ?PatientDOB, ?MedicationName, ?PharmacyGuid, ?PrescriptionGuid, ?RefillRequestGuid, ?Status, ?Dispense, ?Refills);";
            // Keys repeat the placeholder names in cQuery, question mark included, so a column
            // added to the INSERT needs a matching key here as well.
            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?MessageDate", dtMessageDate },
                { "?MessageTypeName", strMessageTypeName },
                { "?ProviderId", nProviderId },
                { "?Provider", strProvider },
                { "?ServiceFacilityId", nServiceFacilityId },
                { "?Location", strLocation },
                { "?PatientId", nPatientId },
                { "?PatientLastName", strPatientLastName },
                { "?PatientFirstName", strPatientFirstName },
                { "?PatientDOB", dtPatientDOB },
                { "?MedicationName", strMedicationName },
                { "?PharmacyGuid", strPharmacyGuid },
                { "?PrescriptionGuid", strPrescriptionGuid },
                { "?RefillRequestGuid", strRefillRequestGuid },
                { "?Status", strStatus },
                { "?Dispense", strDispense },
                { "?Refills", strRefills }
            };

            return Client.Execute(cQuery, cParameters);
        }
        /// <summary>
        /// Writes the response onto every row with this refill GUID and discards the Execute
        /// result. strSentStatus goes into the Status column and overwrites the status that Insert
        /// stored. A null dtResponseDateTime is passed on to the client as a null value.
        /// </summary>
        public void UpdateByRefillRequestGuid(string strRefillRequestGuid,
            string strResponseCode, string strResponseFreeText, DateTime? dtResponseDateTime, string strSentStatus, string strSentStatusMessage)
        {
            const string cQuery = "UPDATE PendingPrescriptionMessages " +
                                    "SET ResponseCode = ?ResponseCode, ResponseFreeText = ?ResponseFreeText, ResponseDateTime = ?ResponseDateTime, Status = ?Status, SentStatusMessage = ?SentStatusMessage " +
                                    "WHERE RefillRequestGuid = ?RefillRequestGuid;";
            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?ResponseCode", strResponseCode },
                { "?ResponseFreeText", strResponseFreeText },
                { "?ResponseDateTime", dtResponseDateTime },
                { "?Status", strSentStatus },
                { "?SentStatusMessage", strSentStatusMessage },
                { "?RefillRequestGuid", strRefillRequestGuid }
            };

            Client.Execute(cQuery, cParameters);
        }
        /// <summary>
        /// Soft delete that sets Deleted to 1 and keeps the row. That alone drops the message from
        /// GetByUserId and CountByUserId, because both require Deleted = 0. GetByRefillRequestGuid,
        /// GetIdByRefillRequestGuid and GetByDate do not test Deleted, so they still see the row.
        /// </summary>
        public void DeleteByRefillRequestGuid(string strRefillRequestGuid)
        {
            const string cQuery = "UPDATE PendingPrescriptionMessages SET Deleted=1 WHERE RefillRequestGuid = ?RefillRequestGuid;";
            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?RefillRequestGuid", strRefillRequestGuid }
            };

            Client.Execute(cQuery, cParameters);
        }
        /// <summary>
        /// Reads PendingMessageId for the GUID, which is the id that UpdatePatientIdById expects.
        /// The query itself does not choose among several rows that share a GUID.
        /// </summary>
        public int GetIdByRefillRequestGuid(string strRefillRequestGuid)
        {
            const string cQuery = "SELECT PendingMessageId FROM PendingPrescriptionMessages WHERE RefillRequestGuid = ?RefillRequestGuid;";
            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?RefillRequestGuid", strRefillRequestGuid }
            };

            return Client.GetValue<int>(cQuery, cParameters);
        }
        /// <summary>
        /// Links a message to a patient after it was stored. Once PatientId matches a Patients row,
        /// GetByUserId shows that patient's name, id and DOB instead of the copies saved by Insert.
        /// </summary>
        public void UpdatePatientIdById(int nPendingMessageId, int nPatientId)
        {
            const string cQuery = "UPDATE PendingPrescriptionMessages SET PatientId = ?patientid WHERE PendingPrescriptionMessages.PendingMessageId = ?pendingmessageid;";
            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?patientid", nPatientId },
                { "?pendingmessageid", nPendingMessageId }
            };

            Client.Execute(cQuery, cParameters);
        }
        /// <summary>
        /// Returns every column of the matching message as a single DataRow, whether or not the
        /// message is marked Deleted.
        /// </summary>
        public DataRow GetByRefillRequestGuid(string strRefillRequestGuid)
        {
            const string cQuery =
                "SELECT * " +
                "FROM PendingPrescriptionMessages WHERE PendingPrescriptionMessages.RefillRequestGuid = ?RefillRequestGuid;";
            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?RefillRequestGuid", strRefillRequestGuid },
            };

            return Client.GetDataRow(cQuery, cParameters);
        }
        /// <summary>
        /// Lists messages for Client.LoggedUserId, not for a passed-in id, with the oldest
        /// MessageDate first. Each display column prefers the joined master row and falls back to
        /// the text stored at insert. For example, when PatientId matches no Patients row,
        /// PatientName becomes the stored PatientFirstName, a space and PatientLastName, and Tag4
        /// becomes 0.
        /// </summary>
        public DataSet GetByUserId()
        {
            // Although Providers is a LEFT JOIN, it acts like an inner join here: the WHERE clause
            // tests Providers.UserId, and a missing provider yields NULL, which never equals the
            // user id. Pharmacy name and phone come first from PharmaciesFromPrescribeService by
            // PharmacyGuid, then from Pharmacies by NCPDPID, and otherwise ''. The NCPDPID != ''
            // test stops empty ids from matching each other. Tag10 falls back to the fixed
            // '1900-01-01' rather than to the stored PatientDOB.
            const string cQuery =
                @"
                SELECT
                    PendingPrescriptionMessages.PendingMessageId,
                    DATE_FORMAT(PendingPrescriptionMessages.MessageDate,'%m-%d-%Y %H:%i') AS MessageDate,
                    PendingPrescriptionMessages.MessageTypeName,
                    IFNULL(Providers.Provider, PendingPrescriptionMessages.Provider) AS Provider,
                    IFNULL(ServiceFacilities.Name, PendingPrescriptionMessages.Location) AS Location,
                    IFNULL(CONCAT(Patients.FirstName, ' ', Patients.LastName), CONCAT(PendingPrescriptionMessages.PatientFirstName, ' ', PendingPrescriptionMessages.PatientLastName)) AS PatientName,
                    PendingPrescriptionMessages.MedicationName,
                    IFNULL(IFNULL(PharmaciesFromPrescribeService.Pharmacy_StoreName, Pharmacies.PharmName), '') AS PharmacyName,
                    IFNULL(IFNULL(PharmaciesFromPrescribeService.Pharmacy_Telephone1, Pharmacies.PharmPhone), '') AS PharmacyPhone,
                    PendingPrescriptionMessages.ProviderId AS Tag2,                    
                    PendingPrescriptionMessages.ServiceFacilityId AS Tag3,
                    IFNULL(Patients.PatientId, 0) AS Tag4,
                    PendingPrescriptionMessages.RefillRequestGuid AS Tag5,
                    IFNULL(Patients.FirstName, PendingPrescriptionMessages.PatientFirstName) AS Tag8,
                    IFNULL(Patients.LastName, PendingPrescriptionMessages.PatientLastName) AS Tag9,
                    IFNULL(Patients.DOB, '1900-01-01') AS Tag10
                FROM PendingPrescriptionMessages
                    LEFT JOIN Providers ON(Providers.ProviderId = PendingPrescriptionMessages.ProviderId)
                    LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PendingPrescriptionMessages.ServiceFacilityId)
                    LEFT JOIN Patients ON(Patients.PatientId = PendingPrescriptionMessages.PatientId)
                    LEFT JOIN PharmaciesFromPrescribeService ON(PendingPrescriptionMessages.PharmacyGuid = PharmaciesFromPrescribeService.PharmacyGuid)
                    LEFT JOIN Pharmacies ON (Pharmacies.NCPDPID != '' AND Pharmacies.NCPDPID = PendingPrescriptionMessages.PharmacyNCPDPID)
                WHERE PendingPrescriptionMessages.Deleted = 0
                    AND Providers.UserId = ?userid
                ORDER BY PendingPrescriptionMessages.MessageDate;";
            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?userid", Client.LoggedUserId },
            };

            return Client.GetDataSet(cQuery, cParameters);
        }
        /// <summary>
        /// Returns refill GUIDs in three cases. The first is any message with an empty
        /// ResponseCode, with no date limit. The other two need a Prescriptions row with the same
        /// non-empty GUID, ResponseCode 'A' and a PrescribedDate whose calendar day is on or after
        /// dtDate, and that row must either have an empty PrescriptionGuid or have no
        /// PrescriptionDetails rows. A message row appears once even when it meets several cases.
        /// </summary>
        public DataSet GetByDate(DateTime dtDate)
        {
            const string cQuery =
                @"SELECT RefillRequestGuid
                            FROM PendingPrescriptionMessages
                            WHERE ResponseCode = ''
                                OR RefillRequestGuid IN (SELECT RefillRequestGuid FROM Prescriptions WHERE RefillRequestGuid <> '' AND ResponseCode = 'A' AND DATE(PrescribedDate) >= DATE(?dtDate) AND PrescriptionGuid = '')
                                OR RefillRequestGuid IN (SELECT RefillRequestGuid FROM Prescriptions WHERE RefillRequestGuid <> '' AND ResponseCode = 'A' AND DATE(PrescribedDate) >= DATE(?dtDate) AND PrescriptionId NOT IN(SELECT PrescriptionId FROM PrescriptionDetails))";
            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?dtDate", dtDate }
            };

            return Client.GetDataSet(cQuery, cParameters);
        }
        /// <summary>
        /// Counts the same rows that GetByUserId lists, using the same Deleted and Providers.UserId
        /// filters. The two WHERE clauses must be changed together to keep the count and the list
        /// in step.
        /// </summary>
        public int CountByUserId()
        {
            const string cQuery =
                @"
                SELECT
                    COUNT(PendingPrescriptionMessages.PendingMessageId)
                FROM PendingPrescriptionMessages
                LEFT JOIN Providers ON(Providers.ProviderId = PendingPrescriptionMessages.ProviderId)
                WHERE PendingPrescriptionMessages.Deleted = 0
                    AND Providers.UserId = ?userid
                ORDER BY PendingPrescriptionMessages.MessageDate;";
            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?userid", Client.LoggedUserId },
            };

            return Client.GetValue<int>(cQuery, cParameters);
        }

    }
}
