/*
 * Records and reads an audit trail of bill payments. InsertByPatientBillPaymentId reads the
 * current payment row through Client.PatientBillPayments and passes its fields to Insert. Insert
 * writes one history row stamped with the logged-in user and the database's NOW().
 * GetByPatientBillPaymentId returns the history rows for one payment, together with the bill the
 * payment belongs to and the patient's name, each in its own named table of one DataSet. All
 * database access goes through the inherited Client.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PatientBillPaymentsHistory : DataAccessObject, IPatientBillPaymentsHistory
    {
        /// <summary>
        /// Builds a DataSet of three tables: "PatientBillPaymentsHistory" with every history row
        /// for the payment, "PatientBills" with the bill that payment belongs to, and
        /// "AdditionalFields" with a single row holding PatientName.
        /// </summary>
        public DataSet GetByPatientBillPaymentId(int nPatientBillPaymentId)
        {
            DataSet dataSet = new DataSet();
            // The LEFT JOINs keep history rows whose type, method or gift card id has no matching
            // lookup row, and those joined columns come back null. Rows are ordered by the history
            // id, so they appear in the order they were inserted.
            string sql = @"SELECT paymentdate, PaymentTypes.label, PaymentMethods.label, amount, transactionid, insnumber, comments, userid, patientbillpaymentshistory.createddate,
                                    paymentprocessingid, patientbillpaymentshistory.patientmoneygiftcertificateid, GiftCards.moneygiftcertificateid
                            FROM patientbillpaymentshistory
                                LEFT JOIN PaymentTypes ON patientbillpaymentshistory.paymenttypeid = PaymentTypes.paymenttypeid
                                LEFT JOIN PaymentMethods ON patientbillpaymentshistory.paymentmethodid = PaymentMethods.paymentmethodid
                                LEFT JOIN GiftCards ON patientbillpaymentshistory.patientmoneygiftcertificateid = GiftCards.patientmoneygiftcertificateid
                            WHERE patientbillpaymentid = ?patientbillpaymentid
                            ORDER BY patientbillpaymenthistoryid;";
            var parameters = new Dictionary<string, object>
            {
                {"?patientbillpaymentid", nPatientBillPaymentId}
            };
            dataSet.AddDataTables(Client.GetDataSet(sql, parameters), "PatientBillPaymentsHistory");

            // The bill is found in two lookups: first from payment id to bill id, then from bill
            // id to the bill row.
            DataRow row = Client.PatientBills.GetById(Client.PatientBillPayments.GetPatientBillIdById(nPatientBillPaymentId));
            dataSet.AddDataTables(row, "PatientBills");

            // The patient id is read from the bill row fetched above, so this lookup depends on
            // that row. The anonymous object is turned into a one-row table by ToDataRow, with
            // PatientName as its column.
            var additionalFields = new { PatientName = Client.Patients.GetNameById(Convert.ToInt32(row["PatientId"])) };
            dataSet.AddDataTables(additionalFields.ToDataRow(), "AdditionalFields");

            return dataSet;
        }

        /// <summary>
        /// Snapshots the payment as it is currently stored, because the fields are read from the
        /// saved payment row rather than taken from the caller. Call it after the payment change
        /// has been written. The row must contain each column read below.
        /// </summary>
        public void InsertByPatientBillPaymentId(int nPatientBillPaymentId)
        {
            DataRow patientBillPaymentDataRow = Client.PatientBillPayments.GetForPatientBillPaymentsHistoryById(nPatientBillPaymentId);
            Insert(nPatientBillPaymentId,
                   Convert.ToInt32(patientBillPaymentDataRow["PaymentProcessingId"]),
                   Convert.ToInt32(patientBillPaymentDataRow["PatientBillId"]),
                   Convert.ToDateTime(patientBillPaymentDataRow["PaymentDate"]),
                   Convert.ToInt32(patientBillPaymentDataRow["PaymentTypeId"]),
                   Convert.ToInt32(patientBillPaymentDataRow["PaymentMethodId"]),
                   Convert.ToDouble(patientBillPaymentDataRow["Amount"]),
                   Convert.ToString(patientBillPaymentDataRow["Comments"]),
                   Convert.ToInt32(patientBillPaymentDataRow["PatientMoneyGiftCertificateId"]),
                   Convert.ToInt32(patientBillPaymentDataRow["BatchCheckID"]),
                   Convert.ToString(patientBillPaymentDataRow["CareCreditTransactionId"]));
        }

        /// <summary>
        /// Appends one history row. UserId is filled from Client.LoggedUserId and CreatedDate by
        /// the database's NOW(), so neither is passed in. The return value is whatever
        /// Client.Execute returns.
        /// </summary>
        public int Insert(int nPatientBillPaymentId,
                          int nPaymentProcessingId,
                          int nPatientBillId,
                          DateTime dtPaymentDate,
                          int nPaymentTypeId,
                          int nPaymentMethodId,
                          double dAmount,
                          string strComments,
                          int nGiftCardId,
                          int nBatchCheckId,
                          string strCareCreditTransactionId)
        {
            string sql = @"INSERT INTO PatientBillPaymentsHistory (PatientBillPaymentId, PaymentProcessingID, PatientBillId, PaymentDate, PaymentTypeID, PaymentMethodID, Amount, Comments, UserId, CreatedDate, patientmoneygiftcertificateid, batchcheckID, CareCreditTransactionId) VALUES (?patientbillpaymentid, ?paymentprocessingid, ?patientbillid, ?paymentdate, ?paymenttypeid, ?paymentmethodid, ?amount, ?comments, ?userid, NOW(), ?patientmoneygiftcertificateid, ?batchcheckID, ?CareCreditTransactionId);";
            var parameters = new Dictionary<string, object>
            {
                {"?patientbillpaymentid", nPatientBillPaymentId},
                {"?paymentprocessingid", nPaymentProcessingId},
                {"?patientbillid", nPatientBillId},
                {"?paymentdate", dtPaymentDate},
                {"?paymenttypeid", nPaymentTypeId},
                {"?paymentmethodid", nPaymentMethodId},
                {"?amount", dAmount},
                {"?comments", strComments},
                {"?userid", Client.LoggedUserId},
                {"?patientmoneygiftcertificateid", nGiftCardId},
                {"?batchcheckID", nBatchCheckId},
                {"?CareCreditTransactionId", strCareCreditTransactionId}
            };
            return Client.Execute(sql, parameters);
        }
    }
}
