/*
 * Writes, lists and prunes rows of the CareCreditLog table through the inherited Client. Insert
 * stamps each row with the database server's clock and the logged-in user. GetForUltraGrid reads
 * rows back for a date range, joined to the patient's name. DeleteOldRecords removes rows older
 * than a 30-day window.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// CareCredit log data accessor.
    /// </summary>
    public class CareCreditLog : DataAccessObject, ICareCreditLog
    {
        #region ICareCreditLog interface
    
        /// <summary>
        /// Get data formated for UltraGrid
        /// </summary>
        public DataTable GetForUltraGrid(DateTime dtStartDate, DateTime dtEndDate)
        {
            // Log rows whose PatientId has no match in Patients are dropped by the inner join.
            // RequestType shortens four known method names to labels, so 'GetPrefillReferenceId'
            // becomes 'Prefill', and any other name is shown unchanged. Date and Time come back as
            // text formatted in the query.
            string strSQLCommand = @"SELECT 
                            ccl.Id AS Id, 
                            DATE_FORMAT(ccl.CreatedDateTime, '%m/%d/%Y') AS Date, 
                            TIME_FORMAT(ccl.CreatedDateTime, '%h:%i:%s %p') AS Time, 
                            CONCAT(p.LastName, ', ', p.FirstName) AS Patient, 
                            CASE ccl.Method 
                                WHEN 'RequestNewAuthToken' THEN 'NewToken'
                                WHEN 'GetPullbackResponse' THEN 'Pullback'
                                WHEN 'GetPrefillReferenceId' THEN 'Prefill'
                                WHEN 'GetCareCreditHomeUrl' THEN 'HomeUrl'
                                ELSE ccl.Method 
                            END AS RequestType, 
                            ccl.Request AS RequestDataJSon, 
                            CONCAT(ccl.ResponseStatusCode, ': ', ccl.ResponseReasonPhrase) AS Response, 
                            ccl.Response AS ResponseDataJSon 
                        FROM CareCreditLog AS ccl
                        INNER JOIN Patients AS p ON(p.PatientId = ccl.PatientId)
                        WHERE ccl.CreatedDateTime BETWEEN ?StartDate AND ?EndDate";

            // BETWEEN is inclusive at both ends, so the range runs from midnight of the start day
            // to 23:59:59 of the end day: the end date's midnight, plus one day, minus one second.
            // Equal start and end dates therefore select that one whole day.
            Dictionary<string, object> selectParams = new Dictionary<string, object>()
                {
                    { "?StartDate", dtStartDate.Date },
                    { "?EndDate", dtEndDate.Date.AddDays(1).AddSeconds(-1) },
                };

            return this.Client.GetDataTable(strSQLCommand, selectParams);
        }

        /// <summary>
        /// Insert CareCredit log.
        /// </summary>
        public int Insert(int nPatientId, string strMethod, string strRequestUri, string strService, string strRequest,
            string strResponseStatusCode, string strResponseReasonPhrase, string strResponse, string strReturnedUrl = "")
        {
            // CreatedDateTime comes from the database clock via NOW(), not from the caller's
            // machine.
            const string cmdSQL = "INSERT INTO CareCreditLog (CreatedDateTime, UserId, PatientId, Method, RequestUri, Service, " +
                                    "Request, ResponseStatusCode, ResponseReasonPhrase, Response, ReturnedUrl) " +
                                    "VALUES (NOW(), ?UserId, ?PatientId, ?Method, ?RequestUri, ?Service, ?Request, ?ResponseStatusCode, " +
                                    "?ResponseReasonPhrase, ?Response, ?ReturnedUrl);";

            // UserId comes from the Client's logged-in user rather than from a parameter.
            // ReturnedUrl is an empty string when the caller omits it.
            Dictionary<string, object> insertParams = new Dictionary<string, object>()
                {
                    { "?UserId", this.Client.LoggedUserId },
                    { "?PatientId", nPatientId },
                    { "?Method", strMethod },
                    { "?RequestUri", strRequestUri },
                    { "?Service", strService },
                    { "?Request", strRequest },
                    { "?ResponseStatusCode", strResponseStatusCode },
                    { "?ResponseReasonPhrase", strResponseReasonPhrase },
                    { "?Response", strResponse },
                    { "?ReturnedUrl", strReturnedUrl },
                };

            return this.Client.Execute(cmdSQL, insertParams);
        }
        

        /// <summary>
        /// Delete the log records which has older days than 30.
        /// </summary>
        public void DeleteOldRecords()
        {
            // The difference is taken between calendar dates, so the time of day is ignored. A row
            // dated 31 days before today gives 31 and is deleted; one dated exactly 30 days before
            // gives 30 and is kept.
            const string cmdSQL = "DELETE FROM CareCreditLog WHERE TIMESTAMPDIFF(DAY, DATE(CreatedDateTime), DATE(NOW())) > 30;";

            this.Client.Execute(cmdSQL);
        }

        #endregion
    }
}
