/*
 * Stores incoming Cherry webhook payloads as rows and works them through a two-stage queue.
 * Process reads pending rows whose PracticeId is 0, parses each JSON body and dispatches on its
 * event field: patient events update the patient record and mark the row processed, while payment
 * events only look up the owning practice and stamp its id on the row, leaving it pending.
 * ProcessPractice later picks up the pending rows of the logged-in practice and applies the
 * payment updates. An exception on a row marks it processed with the error text, so that row
 * leaves every pending query. Delete purges old processed rows.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Dynamic;
using JaltaLio.DataAccess;
using JaltaLio.Log;

namespace JaltaLio.DataAccess.Database
{
    /*
     * CREATE  TABLE `CherryEvents` (
      `Id` INT NOT NULL AUTO_INCREMENT ,
      `Content` MEDIUMTEXT NULL ,
      `CreatedDate` DATETIME NOT NULL ,
      `Processed` TINYINT(1) NOT NULL DEFAULT 0 ,
      `ProcessedDate` DATETIME NULL ,
      `Error` TINYINT(1) NOT NULL DEFAULT 0 ,
      `ErrorMessage` VARCHAR(300) NULL ,
      `PracticeId` INT NULL DEFAULT 0 ,
      PRIMARY KEY (`Id`) ,
      INDEX `idx_CreatedDate`  (`CreatedDate` ASC) ,
      INDEX `idx_Processed`  (`Processed` ASC) ,
      INDEX `idx_ProcessedDate`  (`ProcessedDate` ASC) ,
      INDEX `idx_Error`  (`Error` ASC) );
     * */

    public class CherryEvents : DataAccessObject, ICherryEvents
    {
        public DataTable GetPendingWithoutPracticeId()
        {
            var sql = @"SELECT * FROM {PracticesPrefix}CherryEvents WHERE Processed = 0 AND PracticeId = 0;";

            return Client.GetDataTable(sql, null);
        }

        /// <summary>
        /// Returns one row per distinct practice that still has pending, practice-stamped events,
        /// with that practice's user name and its cluster's connection parameters; the inner joins
        /// drop events whose practice or cluster row is missing.
        /// </summary>
        public DataTable GetPendingWithPracticeId()
        {
            var sql = @"SELECT DISTINCT 
	                            CherryEvents.PracticeId,
                                Practices.MembershipUserName,
	                            DBClusters.ConnectionStringParam, 
                                DBClusters.ReadOnlyConnectionStringParam
                            FROM {PracticesPrefix}CherryEvents
                            INNER JOIN {PracticesPrefix}Practices ON CherryEvents.PracticeId = Practices.PracticeId
                            INNER JOIN {PracticesPrefix}DBClusters ON Practices.DBClusterId = DBClusters.Id
                            WHERE CherryEvents.Processed = 0 AND CherryEvents.PracticeId > 0;";

            return Client.GetDataTable(sql, null);
        }

        /// <summary>
        /// Scoped by Client.LoggedPracticeId, so it returns the rows that Process stamped with the
        /// current practice's id, for ProcessPractice to finish.
        /// </summary>
        public DataTable GetPendingByLoggedPractice()
        {
            var sql = @"SELECT * FROM {PracticesPrefix}CherryEvents WHERE Processed = 0 AND PracticeId = ?practiceId;";

            var parameters = new Dictionary<string, object> {
                { "?practiceId", Client.LoggedPracticeId }
            };

            return Client.GetDataTable(sql, parameters);
        }

        /// <summary>
        /// Returns whatever Client.Execute reports for the insert.
        /// </summary>
        public int Insert(string content)
        {
            var sql = @"INSERT INTO {PracticesPrefix}CherryEvents (Content, CreatedDate, Processed, ProcessedDate) VALUES (?Content, NOW(), 0, NOW())";

            var parameters = new Dictionary<string, object> {
                { "?content", content }
            };

            return Client.Execute(sql, parameters);
        }

        /// <summary>
        /// Setting a non-zero PracticeId moves a still-pending row out of
        /// GetPendingWithoutPracticeId and into the per-practice queries.
        /// </summary>
        public void UpdatePracticeId(int id, int practiceId)
        {
            var sql = @"UPDATE {PracticesPrefix}CherryEvents SET PracticeId = ?practiceId WHERE Id = ?id";

            var parameters = new Dictionary<string, object> {
                { "?practiceId", practiceId },
                { "?id", id }
            };

            Client.Execute(sql, parameters);
        }

        public void UpdateAsProcessed(int id)
        {
            var sql = @"UPDATE {PracticesPrefix}CherryEvents SET Processed = 1, ProcessedDate = NOW() WHERE Id = ?id";

            var parameters = new Dictionary<string, object> {
                { "?id", id }
            };

            Client.Execute(sql, parameters);
        }

        public void UpdateAsError(int id, string errorMessage)
        {
            // Sets Processed = 1 along with Error = 1, so a failed row is never picked up again by
            // any of the pending queries.
            var sql = @"UPDATE {PracticesPrefix}CherryEvents SET Processed = 1, ProcessedDate = NOW(), Error = 1, ErrorMessage = ?errorMessage  WHERE Id = ?id";

            var parameters = new Dictionary<string, object> {
                { "?id", id },
                { "?errorMessage", errorMessage }
            };

            Client.Execute(sql, parameters);
        }

        public void Delete()
        {
            // Removes only processed rows, errored ones included, created more than fifteen days
            // ago; run at day 20, rows created before day 5 go.
            var sql = @"DELETE FROM {PracticesPrefix}CherryEvents WHERE Processed = 1 AND CreatedDate < DATE_ADD(NOW(), INTERVAL -15 DAY)";

            Client.Execute(sql, null, 1800);
        }

        public void Process()
        {
            var events = GetPendingWithoutPracticeId();

            // Each row has its own try block, so one malformed or unsupported event is recorded as
            // an error and the loop goes on to the next row.
            foreach (DataRow row in events.Rows)
            {
                var id = Convert.ToInt32(row["Id"]);
                var content = Convert.ToString(row["Content"]);

                try
                {

                    // Deserializing to ExpandoObject gives dynamic member access; a member missing
                    // from the JSON throws at runtime and lands in the catch below.
                    dynamic json = JsonConvert.DeserializeObject<ExpandoObject>(content);

                    // The @ escapes the C# keyword so the JSON property named event can be read.
                    string cherryEvent = json.@event;

                    switch (cherryEvent)
                    {
                        case "patient_created":
                        case "patient_refresh":
                            processPatient(id, json);
                            break;
                        case "payment_processing":
                        case "payment_successful":
                        case "payment_cancelled":
                        case "payment_failed":
                        case "payment_expired":
                        case "payment_refunded":
                            processPayment(id, json);
                            break;
                        default:
                            // An unknown event type is turned into an exception so the catch
                            // records it on the row instead of leaving it pending forever.
                            throw new Exception("Event type " + cherryEvent + " not supported.");
                    }
                }
                catch (Exception ex)
                {
                    this.UpdateAsError(id, ex.Message);
                }
            }
        }

        private void processPatient(int id, dynamic data)
        {
            var cherryPatientId = (string)data.data.patient.id;
            var phone = (string)data.data.patient.phone;
            var status = (string)data.data.patient.status;
            var balanceStatus = (string)data.data.patient.balance.status;
            // A null amount in the payload becomes 0 rather than failing the conversion to double.
            double balance = data.data.patient.balance.amount ?? 0;
            // A null expiry date falls back to 1 January 2000 so the update always receives a
            // date.
            DateTime expireAt = data.data.patient.balance.expireAt ?? new DateTime(2000, 1, 1);

            // Matching by Cherry patient id comes first; a result of zero or less is taken as no
            // match and the update is retried by phone number.
            var i = Client.Cherry.UpdateCherryPatientByCherryPatientId(cherryPatientId, status, balance, balanceStatus, expireAt, 1);

            if (i <= 0)
            {
                Client.Cherry.UpdateCherryPatientByPhoneNumber(cherryPatientId, phone, status, balance, balanceStatus, expireAt, 1);
            }

            // Only reached when neither update threw, so the row is marked processed only after
            // the patient data was written.
            this.UpdateAsProcessed(id);
        }

        private void processPayment(int id, dynamic data)
        {
            var cherryPaymentId = (string)data.data.patient.payment.id;
            // A result of zero or less means the payment is unknown or has no practice, which
            // fails the row.
            var cherryPracticeId = Client.Cherry.GetCherryPaymentPracticeIdByCherryPaymentId(cherryPaymentId);

            if (cherryPracticeId <= 0)
            {
                throw new Exception("Cherry payment with id " + cherryPaymentId + " not found or not associated to a practice.");
            }

            // The row is deliberately left with Processed = 0; it now carries the practice id and
            // waits for ProcessPractice under that practice's login.
            Client.CherryEvents.UpdatePracticeId(id, cherryPracticeId);
        }

        public void ProcessPractice()
        {
            var events = GetPendingByLoggedPractice();

            foreach (DataRow row in events.Rows)
            {
                var id = Convert.ToInt32(row["Id"]);
                var content = Convert.ToString(row["Content"]);

                try
                {
                    dynamic json = JsonConvert.DeserializeObject<ExpandoObject>(content);

                    string cherryEvent = json.@event;

                    switch (cherryEvent)
                    {
                        // Only payment events are handled at this stage; any other event found in
                        // the practice's queue is recorded as an error.
                        case "payment_processing":
                        case "payment_successful":
                        case "payment_cancelled":
                        case "payment_failed":
                        case "payment_expired":
                        case "payment_refunded":
                            processPracticePayment(id, json);
                            break;
                        default:
                            throw new Exception("Event type " + cherryEvent + " not supported.");
                    }
                }
                catch (Exception ex)
                {
                    this.UpdateAsError(id, ex.Message);
                }
            }
        }

        private void processPracticePayment(int id, dynamic data)
        {
            var cherryPaymentId = (string)data.data.patient.payment.id;
            DateTime dateCreated = data.data.patient.payment.dateCreated ?? new DateTime(2000, 1, 1);
            string amount = Convert.ToString(data.data.patient.payment.amount);
            var status = (string)data.data.patient.payment.status;
            // The display status is derived from the raw status before any record is touched, so a
            // failure here writes nothing.
            var formattedStatus = CherryExtensions.FormatPaymentStatus(Client.Cherry, status, "");
            DateTime statusDate = data.data.patient.payment.statusDate ?? new DateTime(2000, 1, 1);
            var cherryContractId = (string)data.data.patient.payment.cherryContractId;

            // Converts the UTC date to the logged-in practice's time zone; if conversion throws,
            // the date is kept as parsed and processing continues.
            try
            {
                dateCreated = Client.JaltaLioClock.GetDateTimeFromUniversalTime(dateCreated, Client.LoggedPracticeTimeZone);
            }
            catch { }

            try
            {
                statusDate = Client.JaltaLioClock.GetDateTimeFromUniversalTime(statusDate, Client.LoggedPracticeTimeZone);
            }
            catch { }

            // The payment must already exist locally; events for unknown payments fail the row
            // instead of creating one.
            var existingPayment = Client.Cherry.GetCherryPaymentByCherryPaymentId(cherryPaymentId);
            if (existingPayment == null)
            {
                throw new Exception("Cherry payment with id " + cherryPaymentId + " not found.");
            }

            var paymentId = Convert.ToInt32(existingPayment["Id"]);

            // The service id is passed as null, while the stored CherryPractice value is read back
            // from the existing payment and passed unchanged.
            string serviceId = null;
            string cherryPractice = Convert.ToString(existingPayment["CherryPractice"]);
            // The Cherry payment, then the bill payment status, then the event row are updated in
            // that order; if either earlier write throws, the row is marked as an error instead of
            // processed.
            Client.Cherry.UpdateCherryPayment(paymentId, serviceId, cherryPractice, dateCreated, amount, status, statusDate, cherryContractId, 1);
            Client.PatientBillPayments.UpdateCherryStatus(paymentId, formattedStatus);
            this.UpdateAsProcessed(id);
        }
    }
}
