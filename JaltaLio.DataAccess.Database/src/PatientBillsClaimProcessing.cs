/*
 * Keeps a log of claim submissions for each patient bill in PatientBillsClaimProcessing and reads
 * it back. Insert stamps the send time with the database NOW() and the logged-in user, and Update
 * rewrites the outcome and resets the send time. The single-field getters return an empty string
 * or 0 when the row is missing. GetByPatientBillId returns a bill's log newest first and can also
 * add the bill, patient and provider rows.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PatientBillsClaimProcessing : DataAccessObject, IPatientBillsClaimProcessing
    {
        /// <summary>
        /// UserId is never taken from the caller but always from Client.LoggedUserId, while
        /// DateSent comes from the database clock.
        /// </summary>
        public int Insert(int PatientBillId, int PatientInsuranceId, double Amount, string Result, int EnsAccountId, string Request, string Response, string Action, string ErrorMessage )
        {
            var mysql = "INSERT INTO PatientBillsClaimProcessing(PatientBillId, DateSent, PatientInsuranceId, Amount, Result, EnsAccountId, Request, Response, Action, ErrorMessage, UserId) VALUES (?PatientBillId, NOW(), ?PatientInsuranceId, ?Amount, ?Result, ?EnsAccountId, ?Request, ?Response, ?Action, ?ErrorMessage, ?UserId);";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?PatientBillId", PatientBillId },
                { "?PatientInsuranceId", PatientInsuranceId },
                { "?Amount", Amount },
                { "?Result", Result },
                { "?EnsAccountId", EnsAccountId },
                { "?Request", Request },
                { "?Response", Response },
                { "?Action", Action },
                { "?ErrorMessage", ErrorMessage },
                { "?UserId", Client.LoggedUserId }
            };

            return Client.Execute(mysql, parameters);
        }

        /// <summary>
        /// DateSent is overwritten with NOW(), so after an update the row shows the time of the
        /// latest attempt. PatientInsuranceId, Amount, EnsAccountId and UserId keep their inserted
        /// values.
        /// </summary>
        public void Update(int nPatientBillsClaimProcessingId, string Result, string Request, string Response, string Action, string ErrorMessage)
        {
            var mysql = "UPDATE PatientBillsClaimProcessing SET DateSent = NOW(), Result = ?Result, Request = ?Request, Response = ?Response, Action = ?Action, ErrorMessage = ?ErrorMessage WHERE PatientBillsClaimProcessingId = ?PatientBillsClaimProcessingId;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?Result", Result },
                { "?Request", Request },
                { "?Response", Response },
                { "?Action", Action },
                { "?ErrorMessage", ErrorMessage },
                { "?PatientBillsClaimProcessingId", nPatientBillsClaimProcessingId }
            };

            Client.Execute(mysql, parameters);
        }

        public DataRow GetById(int nPatientBillsClaimProcessingId)
        {
            var mysql = "SELECT * FROM PatientBillsClaimProcessing WHERE PatientBillsClaimProcessingId = ?PatientBillsClaimProcessingId;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?PatientBillsClaimProcessingId", nPatientBillsClaimProcessingId }
            };

            return Client.GetDataRow(mysql, parameters);
        }

        /// <summary>
        /// The lookup goes through Client.PatientBillsClaimProcessing rather than calling GetById
        /// directly, and an empty string is returned when no row is found.
        /// </summary>
        public string GetRequestById(int nPatientBillsClaimProcessingId)
        {
            var request = "";
            DataRow row = Client.PatientBillsClaimProcessing.GetById(nPatientBillsClaimProcessingId);
            if (row != null)
            {
                request = row["Request"].ToString();
            }

            return request;
        }

        public string GetResponseById(int nPatientBillsClaimProcessingId)
        {
            var response = "";
            DataRow row = Client.PatientBillsClaimProcessing.GetById(nPatientBillsClaimProcessingId);
            if (row != null)
            {
                response = row["Response"].ToString();
            }

            return response;
        }

        public DataSet GetByPatientBillId(int nPatientBillId, bool bIncludeSecondaryTables)
        {
            DataSet dataset = new DataSet();
            // DateSent is shown as month-day-year with 12-hour time and an AM/PM marker. Entries
            // sent within the same second are ordered by descending id, so the newest comes first.
            // A missing insurance company, account name or user name becomes an empty string.
            var query = @"
                    SELECT  PatientBillsClaimProcessingId, DATE_FORMAT(DateSent,'%m-%d-%Y %h:%i %p'),
                            Action, Result, Amount, IFNULL(PatientInsurance.Company,''), IFNULL(EnsAccounts.Name, ''), ErrorMessage, IFNULL(Users.Username, '') AS User
                    FROM PatientBillsClaimProcessing
                        LEFT JOIN PatientInsurance ON PatientBillsClaimProcessing.PatientInsuranceId = PatientInsurance.PatientInsuranceId
                        LEFT JOIN EnsAccounts ON PatientBillsClaimProcessing.EnsAccountId = EnsAccounts.EnsAccountId
                        LEFT JOIN Users ON PatientBillsClaimProcessing.UserId = Users.UserId
                    WHERE patientbillsclaimprocessing.PatientBillId = ?PatientBillId
                    ORDER BY DateSent DESC, PatientBillsClaimProcessingId DESC;";

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?PatientBillId", nPatientBillId }
            };

            dataset.AddDataTables(Client.GetDataSet(query, parameters).Tables[0], "PatientBillsClaimProcessing");

            // The extra tables come from the bill's PatientId and ProviderId and are added under
            // the names PatientBills, Patients and Providers.
            if(bIncludeSecondaryTables)
            {
                DataRow row = Client.PatientBills.GetById(nPatientBillId);
                int nPatientId = Convert.ToInt32(row["PatientId"]); 
                int nProviderId = Convert.ToInt32(row["ProviderId"]);

                dataset.AddDataTables(row, "PatientBills");
                dataset.AddDataTables(Client.Patients.GetById(nPatientId, true), "Patients");
                dataset.AddDataTables(Client.Providers.GetById(nProviderId), "Providers");
            }

            return dataset;
                    
        }

        /// <summary>
        /// Returns 0 when the log entry does not exist.
        /// </summary>
        public int GetPatientBillIdById(int nPatientBillsClaimProcessingId)
        {
            var patientBillId = 0;
            DataRow row = Client.PatientBillsClaimProcessing.GetById(nPatientBillsClaimProcessingId);
            if (row != null)
            {
                patientBillId = Convert.ToInt32(row["PatientBillId"]);
            }

            return patientBillId;
        }

    }
}
