/*
 * Stores insurance batch checks and tracks how much of each check has been applied to patient bill
 * payments. Insert creates a row and Update corrects it. Delete soft-deletes a row by stamping
 * deleteduserid instead of removing it, so the listing queries filter on deleteduserid = 0.
 * UpdateAmount raises appliedamount and keeps the stored remainingamount equal to checkamount
 * minus appliedamount. The read queries work out the remaining figure themselves from those two
 * columns.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class BatchChecks : DataAccessObject, IBatchChecks
    {
        public DataSet Get()
        {
            // Joins each check to its insurance plan through the WHERE clause and returns money as
            // display text. FORMAT adds thousands separators and two decimals, so 1234.5 comes
            // back as "$1,234.50"; callers needing numbers should use GetById instead. Remain is
            // computed here, so a check of 500 with 120 applied gives "$380.00".
            string sql = @"SELECT batchcheckID, insuranceplans.company, checkdate, checknumber, CONCAT('$', FORMAT(checkamount, 2)) AS checkamount, CONCAT('$', FORMAT(appliedamount, 2)) AS appliedamount, CONCAT('$', FORMAT(checkamount - appliedamount, 2)) AS Remain FROM batchchecks, insuranceplans WHERE batchchecks.InsuranceplanID = insuranceplans.insuranceplanid AND batchchecks.deleteduserid = 0 ORDER BY company ASC;";
            return Client.GetDataSet(sql);
        }

        public DataSet GetInvoicesById(int nBatchCheckId)
        {
            // Although the joins are LEFT, the pb.deleteduserid = 0 test drops payments whose bill
            // row is missing, because a NULL never equals 0. The tag6 and tag7 aliases carry the
            // bill id and the payment id.
            const string sql = @"SELECT p.patientID, CONCAT(p.LastName,', ', p.FirstName) AS Patient, pb.billname, pb.billdate, pb.totalcost, pbp.paymentdate, pbp.amount, pbp.patientbillid AS tag6, pbp.PatientBillPaymentId AS tag7 FROM patientbillpayments pbp LEFT JOIN patientbills pb ON (pb.patientbillid = pbp.patientbillid) LEFT JOIN Patients p ON (p.patientID = pb.PatientID) WHERE pbp.batchcheckID = ?nBatchCheckID AND pbp.deleteduserid = 0 AND pb.deleteduserid = 0;";

            var parameters = new Dictionary<string, object>
            {
                { "?nBatchCheckID", nBatchCheckId },
            };

            return Client.GetDataSet(sql, parameters);
        }

        public int Insert(int nInsurancePlanId, DateTime dtCheckDate, double dCheckAmount, string nCheckNumber)
        {
            // appliedamount and remainingamount are not set here, so they take the table defaults.
            // The creating user comes from Client.LoggedUserId and the creation time from the
            // database clock.
            const string sql = @"INSERT INTO batchchecks (InsuranceplanID, checkdate, checkamount, checknumber, userid, createddate) VALUES (?nInsurancePlanID, ?dtCheckDate, ?dCheckAmount, ?nCheckNumber, ?nUserID, NOW());";

            var parameters = new Dictionary<string, object>
                                 {
                                     { "?nInsurancePlanID", nInsurancePlanId },
                                     { "?dtCheckDate", dtCheckDate },
                                     { "?dCheckAmount", dCheckAmount },
                                     { "?nCheckNumber", nCheckNumber },
                                     { "?nUserID", Client.LoggedUserId }
                                 };

            return Client.Execute(sql, parameters);
        }

        public void Update(int nBatchCheckId, int nInsurancePlanId, DateTime dtCheckDate, double dCheckAmount, string nCheckNumber)
        {
            // Recomputes remainingamount from the new check amount and the stored appliedamount: a
            // check changed from 500 to 600 with 120 applied is left with 480 remaining.
            const string sql = @"UPDATE batchchecks SET InsuranceplanID = ?nInsurancePlanID, checkdate = ?dtCheckDate, checkamount = ?dCheckAmount, checknumber = ?nCheckNumber, remainingamount = ?dCheckAmount - appliedamount WHERE batchcheckID = ?nBatchCheckID;";

            var parameters = new Dictionary<string, object>
                                 {
                                     { "?nInsurancePlanID", nInsurancePlanId },
                                     { "?dtCheckDate", dtCheckDate },
                                     { "?dCheckAmount", dCheckAmount },
                                     { "?nCheckNumber", nCheckNumber },
                                     { "?nBatchCheckID", nBatchCheckId }
                                 };

            Client.Execute(sql, parameters);
        }
        public void UpdateAmount(int nBatchCheckId, double dAmount)
        {
            // The two statements run in order in one call, so the second sees the appliedamount
            // just raised by the first. A 500 check with 100 applied and dAmount 50 ends at 150
            // applied and 350 remaining, and a negative dAmount lowers the applied total.
            const string sql = @"UPDATE BatchChecks SET appliedamount = appliedamount + ?amount WHERE BatchcheckID = ?nBatchcheckID;
                            UPDATE BatchChecks SET remainingamount = checkamount - appliedamount WHERE BatchcheckID = ?nBatchcheckID;";

            var parameters = new Dictionary<string, object>
                                 {
                                     { "?amount", dAmount },
                                     { "?nBatchCheckID", nBatchCheckId }
                                 };

            Client.Execute(sql, parameters);
        }

        public void Delete(int nBatchCheckId)
        {
            // The row stays in the table and is only marked with the deleting user and the time,
            // which hides it from Get.
            const string sql = @"UPDATE batchchecks SET deleteduserid = ?nDeleteUserID, deleteddate = NOW() WHERE batchcheckID = ?nBatchCheckID;";

            var parameters = new Dictionary<string, object>
                                 {
                                     { "?nDeleteUserID", Client.LoggedUserId },
                                     { "?nBatchCheckID", nBatchCheckId }
                                 };

            Client.Execute(sql, parameters);
        }

        public DataRow GetById(int nBatchCheckId)
        {
            // Returns the raw numeric amounts, unlike Get. It does not test deleteduserid, so a
            // soft-deleted check is still found by its id.
            const string sql = @"SELECT batchcheckID, batchchecks.InsuranceplanID, insuranceplans.company, checkdate, checkamount, checknumber, appliedamount, (checkamount - appliedamount) as Remain FROM batchchecks, insuranceplans WHERE batchchecks.InsuranceplanID = insuranceplans.insuranceplanid AND batchcheckID = ?nBatchCheckID;";

            var parameters = new Dictionary<string, object>
                                 {
                                     { "?nBatchCheckID", nBatchCheckId }
                                 };

            return Client.GetDataRow(sql, parameters);
        }

        public int GetInsurancePlanIdById(int nBatchCheckId)
        {
            // Stays 0 when no check row matches the id.
            var nInsurancePlanId = 0;

            var dr = GetById(nBatchCheckId);
            if (dr != null)
            {
                nInsurancePlanId = Convert.ToInt32(dr["InsuranceplanID"]);
            }

            return nInsurancePlanId;
        }

        public int GetIdByPatientBillPaymentId(int nPatientBillPaymentId)
        {
            // Reads the check id straight from the payment row, without joining batchchecks.
            const string sql = @"SELECT batchcheckid FROM patientbillpayments WHERE PatientBillPaymentID = ?PatientBillPaymentID;";
            var parameters = new Dictionary<string, object>
                                 {
                                     { "?PatientBillPaymentID", nPatientBillPaymentId }
                                 };
            return Client.GetValue<int>(sql, parameters);
        }
    }
}
