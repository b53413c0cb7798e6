/*
 * Reads and writes invoice payment rows in PatientBillPayments and, on saves, edits and deletes of
 * payments, refunds and write-offs, applies the knock-on changes through the shared Client:
 * gratuity splits, credit rows, award points, gift card balances, batch check totals, cash drawer
 * movements, invoice totals and the claim log. Edits and deletes first call Restore or
 * RestoreRefund to reverse the old money movement; these return -1 on success and 0 on failure,
 * and deletes and refund edits stop on 0. The screen deletes stamp DeletedUserId rather than
 * removing rows, and most reads filter on it. Screen loaders return DataSets of named tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MySql.Data.MySqlClient;
using JaltaLio.Identity.MySql;
using JaltaLio.Log;
using JaltaLio.DataAccess;
using JaltaLio.Cryptography;
using JaltaLio.Cda;
using JaltaLio.MailExtension;
using JaltaLio.HL7;
using JaltaLio.OAuthEmails;
using System.Data.SqlTypes;
using System.Net.Http.Formatting;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data Access Layer for the PatientBillPayments entity.
    /// </summary>
    public class PatientBillPayments : DataAccessObject, IPatientBillPayments
    {
        #region Gifts Cards helpers
        /// <summary>
        /// Returns the gift card id stored on the payment row. Zero or another default comes from
        /// the client when no row matches.
        /// </summary>
        public int GetGiftCardIdById(int nPatientBillPaymentId)
        {
            // The card id is read straight from the payment row without joining GiftCards, so the
            // id comes back even when the card row has since been marked deleted, and deleted
            // payments are read too. Elsewhere in this class a card id of 0 or below on a payment
            // means no card was used, as the > 0 filters in GetGiftCardIdsAndAmount and in the
            // refund code show.
            const string strSql = "SELECT PatientMoneyGiftCertificateId FROM PatientBillPayments WHERE PatientBillPaymentId = ?PatientBillPaymentId;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?PatientBillPaymentId", nPatientBillPaymentId }
            };
            return Client.GetValue<int>(strSql, parameters);
        }

        /// <summary>
        /// Lists the gift cards and amounts applied to an invoice through one payment method.
        /// Deleted rows and rows without a card (id 0 or below) are left out.
        /// </summary>
        public DataSet GetGiftCardIdsAndAmount(int nPatientBillId, int nPaymentMethodId)
        {
            // The INNER JOIN drops payments whose card id has no GiftCards row, on top of the > 0
            // filter. There is no GROUP BY, so a card used in two payments through this method
            // gives two rows, one per payment, and a caller that wants one total per card has to
            // add them up. Unlike HasGiftCardBeenUsed, neither refunds nor write-offs are filtered
            // out, so a refund stored with the same card and method is listed as well.
            const string strSql = @"SELECT giftcards.patientmoneygiftcertificateid, amount
                            FROM patientbillpayments
                                INNER JOIN giftcards ON(patientbillpayments.patientmoneygiftcertificateid = giftcards.patientmoneygiftcertificateid)
                WHERE patientbillpayments.PatientBillId = ?PatientBillId
                    AND patientbillpayments.deleteduserid = 0
                    AND patientbillpayments.patientmoneygiftcertificateid > 0
                    AND patientbillpayments.paymentmethodid = ?paymentmethodid;";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientBillId", nPatientBillId },
                { "?paymentmethodid", nPaymentMethodId }
            };
            return Client.GetDataSet(strSql, parameters);
        }

        /// <summary>
        /// True when any live, non-refund, non-write-off payment was made with a gift card that was
        /// issued on this invoice. The join is on the card's own invoice (gc.PatientBillId), not on
        /// the invoice the payment went to.
        /// </summary>
        public bool HasPatientBillGiftCardBeenUsed(int nPatientBillId, int nPaymentMethodId)
        {
            // A card stays used after its spending is refunded, because a refund is a separate row
            // and the original payment keeps Refund = 0 and DeletedUserId = 0; only deleting that
            // original payment makes the card count as unused again. Both the payment and the card
            // must be live. The selected id is never read: the query only has to return some row
            // for the answer to be true.
            const string strSql = @"SELECT pbp.PatientBillPaymentId
                            FROM PatientBillPayments AS pbp
                                INNER JOIN GiftCards AS gc ON (gc.PatientMoneyGiftCertificateId = pbp.PatientMoneyGiftCertificateId)
                            WHERE gc.PatientBillId = ?PatientBillId AND pbp.PaymentMethodId = ?PaymentMethodId 
                                AND pbp.DeletedUserId = 0 AND pbp.Refund = 0 AND pbp.WriteOff = 0 AND gc.DeletedUserId = 0";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientBillId", nPatientBillId },
                { "?PaymentMethodId", nPaymentMethodId }
            };
            bool bExists = false;
            // A null DataSet, or one with no tables, is treated the same as no rows, so the method
            // answers false in those cases instead of reading a missing table.
            DataSet dsRead = Client.GetDataSet(strSql, parameters);
            if (dsRead != null && dsRead.Tables.Count > 0 && dsRead.Tables[0].Rows.Count > 0)
            {
                bExists = true;
            }
            return bExists;
        }

        /// <summary>
        /// strGiftCards is a comma-separated list of gift card ids. Returns true as soon as one of
        /// them has a live payment through the given method. An empty or blank list returns false
        /// without querying.
        /// </summary>
        public bool HaveAllPatientBillGiftCardBeenUsed(string strGiftCards, int nPaymentMethodId)
        {
            bool bExists = false;
            if (!string.IsNullOrEmpty(strGiftCards.Trim()))
            {
                // GROUP BY returns each used card once however many payments it has, so the loop
                // below sees at most one row per card id. The ?GiftCards token is only a
                // placeholder: it is replaced with the generated parameter names before the text
                // reaches the database and is never bound itself.
                string strSql = @"SELECT pbp.PatientMoneyGiftCertificateId
                            FROM PatientBillPayments AS pbp
                            WHERE pbp.PatientMoneyGiftCertificateId IN(?GiftCards)
                                AND pbp.PaymentMethodId = ?PaymentMethodId AND pbp.DeletedUserId = 0
                                        AND pbp.Refund = 0 AND pbp.WriteOff = 0
                            GROUP BY pbp.PatientMoneyGiftCertificateId;";

                // Each id gets its own named parameter so the IN list stays parameterised. For
                // example, "12, 15" becomes "?GiftCard0, ?GiftCard1" with the values 12 and 15.
                string[] strGiftArray = strGiftCards.Split(',');
                Dictionary<string, object> parameters = new Dictionary<string, object>()
                {
                    { "?PaymentMethodId", nPaymentMethodId }
                };
                List<string> lstGiftCardParameters = new List<string>();
                for (int nIndex = 0; nIndex < strGiftArray.Length; nIndex++)
                {
                    string strParameterName = "?GiftCard" + nIndex;
                    lstGiftCardParameters.Add(strParameterName);
                    // Each value is bound as the trimmed text from the list, not parsed to a
                    // number, and MySQL converts it when comparing with the numeric id column. For
                    // example, ' 15' is bound as '15' and matches card 15. An empty entry, as in
                    // '12,,15', still gets its own parameter, holding an empty string.
                    parameters.Add(strParameterName, strGiftArray[nIndex].Trim());
                }
                // The single ?GiftCards placeholder is swapped for the generated parameter names
                // before the query runs.
                strSql = strSql.Replace("?GiftCards", string.Join(", ", lstGiftCardParameters));

                DataSet dsRead = Client.GetDataSet(strSql, parameters);
                if (dsRead != null && dsRead.Tables.Count > 0 && dsRead.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow drRow in dsRead.Tables[0].Rows)
                    {
                        // The returned id is matched against the split entries after trimming.
                        if (strGiftArray.Select(s => s.Trim()).Contains(drRow["PatientMoneyGiftCertificateId"].ToString()))
                        {
                            bExists = true;
                            break;
                        }
                    }
                }
            }
            return bExists;
        }

        /// <summary>
        /// True when the card has a live payment through the given method that is neither a refund
        /// nor a write-off.
        /// </summary>
        public bool HasGiftCardBeenUsed(int nPatientMoneyGiftCertificateId, int nPaymentMethodId)
        {
            // Unlike HasPatientBillGiftCardBeenUsed there is no join to GiftCards, so spending
            // stays counted even after the card row is marked deleted. The payment must be live
            // and be neither a refund nor a write-off; one such payment through the given method
            // is enough, whichever invoice it paid.
            const string strSql = @"SELECT pbp.PatientBillPaymentId
                                FROM PatientBillPayments AS pbp
                                WHERE pbp.PatientMoneyGiftCertificateId = ?PatientMoneyGiftCertificateId AND pbp.PaymentMethodId = ?PaymentMethodId
                                    AND pbp.DeletedUserId = 0 AND pbp.Refund = 0 AND pbp.WriteOff = 0;";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientMoneyGiftCertificateId", nPatientMoneyGiftCertificateId },
                { "?PaymentMethodId", nPaymentMethodId }
            };
            bool bExists = false;
            DataSet dsRead = Client.GetDataSet(strSql, parameters);
            if (dsRead != null && dsRead.Tables.Count > 0 && dsRead.Tables[0].Rows.Count > 0)
            {
                bExists = true;
            }
            return bExists;
        }
        #endregion

        #region patient bill helpers
        /// <summary>
        /// Returns the highest-numbered live insurance payment that is not a refund, or 0 when
        /// there is none.
        /// </summary>
        public int GetLastInsurancePatientBillPaymentId(int nPatientBillId)
        {
            // Live here means DeletedUserId of 0 or below, whereas many methods in this class
            // require exactly 0; both accept the usual 0. MAX picks the highest payment id, not
            // the latest PaymentDate, which is what sets this apart from
            // GetPatientBillLastInsurancePaymentId. IFNULL turns the NULL that MAX gives over no
            // rows into 0, so an invoice without insurance payments returns 0 rather than a null
            // value.
            const string strSql = "SELECT IFNULL(MAX(PatientBillPaymentId), 0) AS PatientBillPaymentId FROM PatientBillPayments WHERE PatientBillId = ?PatientBill AND InsurancePayment = 1 AND deleteduserid <= 0 AND Refund = 0;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?PatientBill", nPatientBillId } };
            return Client.GetValue<int>(strSql, parameters);
        }

        /// <summary>
        /// Net patient (non-insurance) payments on an invoice. It adds live payment amounts, except
        /// write-off types, subtracts rows typed "refund", then subtracts refunds of patient
        /// payments.
        /// </summary>
        public double GetPatientBillPatientPaymentsTotal(int nPatientBillId)
        {
            double dRetVal = 0;

            // One row per payment comes back: the LEFT JOIN to PatientBillPaymentDetail would
            // repeat a payment once per detail row, and GROUP BY on the payment id folds those
            // copies back into one, so a payment with three detail rows is still added only once.
            // Rows with Refund = 1 are excluded here and brought in by
            // GetPatientBillPatientPaymentsRefunds afterwards, and InsurancePayment = 0 leaves
            // insurance payments out.
            const string strSqlQuery = @"SELECT
                            PatientBillPayments.PatientBillPaymentId, 
                            IFNULL(PaymentTypes.Label, '') AS PaymentType, 
                            PatientBillPayments.Amount, 
                            PatientBillPayments.UnearnedIncome, 
                            COUNT(PatientBillPaymentDetail.PatientBillPaymentDetailId) AS PaymentDetails 
                        FROM 
                            PatientBillPayments 
                        LEFT JOIN PaymentTypes ON ( 
                            PatientBillPayments.PaymentTypeId = PaymentTypes.PaymentTypeId) 
                        LEFT JOIN PatientBillPaymentDetail ON ( 
                            PatientBillPayments.PatientBillPaymentId = PatientBillPaymentDetail.PatientBillPaymentId) 
                        WHERE 
                            PaymentTypes.Label != 'write-off' AND 
                            PatientBillPayments.PatientBillId = ?PatientBillId AND 
                            PatientBillPayments.InsurancePayment = 0 AND 
                            PatientBillPayments.deleteduserid <= 0 AND 
                            PatientBillPayments.Refund = 0 
                        GROUP BY PatientBillPayments.PatientBillPaymentId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientBillId", nPatientBillId }
            };
            DataSet dsResult = Client.GetDataSet(strSqlQuery, parameters);
            if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
            {
                string strPaymentType = "";
                double dAmount = 0;
                double dUnearnedIncome = 0;
                int nPaymentDetails = 0;
                // The type label reaches this loop already defaulted to an empty string by IFNULL
                // in the query, so ToString works on text for every row.
                foreach (DataRow drRow in dsResult.Tables[0].Rows)
                {
                    // The type label is lower-cased so that "Refund" and "refund" both match the
                    // check below.
                    strPaymentType = drRow["PaymentType"].ToString().Trim().ToLower();
                    dAmount = Convert.ToDouble(drRow["Amount"]);
                    dUnearnedIncome = Convert.ToDouble(drRow["UnearnedIncome"]);
                    nPaymentDetails = Convert.ToInt32(drRow["PaymentDetails"]);

                    // Only the type label decides the sign here. For example, rows of 100 and 40
                    // and a row typed refund of 30 give 100 + 40 - 30 = 110 before the refund
                    // total is taken off below.
                    if (strPaymentType == "refund")
                    {
                        dRetVal -= dAmount;
                    }
                    else
                    {
                        dRetVal += dAmount;
                    }
                }
            }

            // Refund rows carry Refund = 1 and are excluded by the query above. This call brings
            // them back in, as a positive total of refunds against original payments with
            // InsurancePayment = 0.
            double dPaymentsRefunds = Client.PatientBillPayments.GetPatientBillPatientPaymentsRefunds(nPatientBillId, false);
            // Continuing the example, a loop total of 110 and refunds of 25 return 85. The refunds
            // total is positive, so subtracting it lowers the net, and passing false asks only for
            // refunds whose original payment was a patient payment, not an insurance one.
            dRetVal -= dPaymentsRefunds;

            return dRetVal;
        }

        /// <summary>
        /// Sums live refund rows whose original payment matches the insurance flag. The result is
        /// returned as a positive number.
        /// </summary>
        public double GetPatientBillPatientPaymentsRefunds(int nPatientBillId, bool bInsuranceRefunds)
        {
            double dRetVal = 0;

            // The INNER JOIN on PatientBillPaymentIdOriginal keeps only refunds that point at an
            // existing original with the requested InsurancePayment flag, so a refund with no
            // original payment is not counted here. The NOT IN subquery drops refunds of write-off
            // payments. IFNULL maps an original with no type to 0, so the NOT IN test yields true
            // instead of NULL, which would otherwise drop the refund from the result.
            string strSqlQuery = @"SELECT
                            PatientBillPayments.PatientBillPaymentId,
                            PatientBillPayments.PatientBillPaymentIdOriginal,
                            PatientBillPayments.Amount
                        FROM
                            PatientBillPayments
                        LEFT JOIN PaymentTypes ON (
                            PatientBillPayments.PaymentTypeId = PaymentTypes.PaymentTypeId
                            AND PaymentTypes.Label != 'write-off' )
                        INNER JOIN PatientBillPayments AS PatientBillPaymentsOriginal ON (
                            PatientBillPayments.PatientBillPaymentIdOriginal = PatientBillPaymentsOriginal.PatientBillPaymentId
                            AND PatientBillPaymentsOriginal.InsurancePayment = ?InsurancePayment )
                        WHERE
                            PatientBillPayments.PatientBillId = ?PatientBillId AND
                            IFNULL(PatientBillPaymentsOriginal.PaymentTypeId, 0) NOT IN (SELECT WriteOffTypes.PaymentTypeId FROM PaymentTypes AS WriteOffTypes WHERE WriteOffTypes.Label = 'write-off') AND
                            PatientBillPayments.deleteduserid <= 0 AND
                            PatientBillPayments.Refund = 1;";

            // The flag is written into the SQL as a literal 1 or 0 rather than bound, so the query
            // text only ever carries one of those two values.
            if (bInsuranceRefunds)
            {
                strSqlQuery = strSqlQuery.Replace("?InsurancePayment", "1");
            }
            else
            {
                strSqlQuery = strSqlQuery.Replace("?InsurancePayment", "0");
            }

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientBillId", nPatientBillId }
            };
            DataSet dsResult = Client.GetDataSet(strSqlQuery, parameters);
            if (dsResult != null && dsResult.Tables.Count > 0 && dsResult.Tables[0].Rows.Count > 0)
            {
                double dAmount = 0;
                foreach (DataRow drRow in dsResult.Tables[0].Rows)
                {
                    // Refund amounts are stored negative. Negating them gives a positive total;
                    // for example, rows of -20 and -5 return 25.
                    dAmount = Convert.ToDouble(drRow["Amount"]) * -1;
                    dRetVal += dAmount;
                }
            }
            return dRetVal;
        }

        /// <summary>
        /// Net insurance amount: live insurance payments plus the live refunds of those same
        /// payments. Because refunds are stored negative, the SUM already nets them out.
        /// </summary>
        public double GetInsurancePatientBillPaymentsTotalAmount(int nPatientBillId)
        {
            // The subquery limits refunds to those whose original is a live, non-refund insurance
            // payment on this same invoice, so refunds of patient payments and refunds of deleted
            // insurance payments stay out. For example, insurance payments of 300 and 200 plus a
            // refund stored as -50 against the 300 give a total of 450. IFNULL returns 0 for an
            // invoice with no matching rows.
            const string strSql = @"SELECT IFNULL(SUM(PatientBillPayments.Amount),0) AS TotalAmount
                                FROM PatientBillPayments
                                WHERE PatientBillId = ?PatientBillId AND DeletedUserid <= 0 AND
                                    (
                                        (
                                            InsurancePayment = 1 AND
                                            Refund = 0
                                        )
                                        OR
                                        (
                                            Refund = 1 AND
                                            PatientBillPaymentIdOriginal IN (SELECT PatientBillPaymentId FROM PatientBillPayments WHERE PatientBillId = ?PatientBillId AND InsurancePayment = 1 AND Refund = 0 AND DeletedUserid <= 0)
                                        )
                                    );";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?PatientBillId", nPatientBillId } };
            return Client.GetValue<double>(strSql, parameters);
        }

        /// <summary>
        /// True when the invoice has any live payment with both the given type and the given
        /// method.
        /// </summary>
        public bool HasPatientBillWriteOffs(int nPatientBillId, int nPaymentTypeId, int nPaymentMethodId)
        {
            // The payment type and method ids come from the caller; nothing in the query looks up
            // a write-off label, so any type and method pair can be tested. Refund rows are not
            // excluded, so a refund stored with the same type and method also makes this true.
            // COUNT gives one row in every case, and any count above 0 means true.
            const string strSql = "SELECT COUNT(PatientBillPaymentId) AS count FROM PatientBillPayments WHERE PatientBillId = ?PatientBillId AND PaymentTypeId = ?PaymentTypeId AND PaymentMethodId = ?PaymentMethodId AND DeletedUserId = 0;";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientBillId", nPatientBillId },
                { "?PaymentTypeId", nPaymentTypeId },
                { "?PaymentMethodId", nPaymentMethodId }
            };
            return Client.GetValue<int>(strSql, parameters) > 0;
        }

        /// <summary>
        /// Sums live rows paid through the Write-Off method whose type is Write-Off or Refund.
        /// Write-off refunds are negative, so they reduce the sum.
        /// </summary>
        public double GetPatientBillWriteOffsSum(int nPatientBillId)
        {
            // Both joins are INNER and carry their label tests in the ON clause, so a payment with
            // no type, no method or other labels drops out entirely. A refund made through a
            // method other than Write-Off is not counted even when its type is Refund. For
            // example, write-offs of 40 and 10 and a write-off refund stored as -10 sum to 40.
            // Deleted rows are excluded by DeletedUserId = 0.
            const string strSql = @"SELECT
                                IFNULL(SUM(Amount), 0) AS SumWriteOffs
                            FROM
                            PatientBillPayments
                                INNER JOIN PaymentTypes ON PatientBillPayments.PaymentTypeId = PaymentTypes.PaymentTypeId AND (PaymentTypes.Label = 'Write-Off' OR PaymentTypes.Label = 'Refund')
                                INNER JOIN PaymentMethods ON PatientBillPayments.PaymentMethodId = PaymentMethods.PaymentMethodId AND PaymentMethods.Label = 'Write-Off'
                            WHERE PatientBillPayments.PatientBillId = ?PatientBillId AND PatientBillPayments.DeletedUserId = 0;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?PatientBillId", nPatientBillId } };
            return Client.GetValue<double>(strSql, parameters);
        }

        /// <summary>
        /// Returns one row holding the patient and insurance write-off totals from the detail
        /// table, for live write-off payments only. Both totals are 0 when there are none.
        /// </summary>
        public DataRow GetPatientBillWriteOffs(int nPatientBillId)
        {
            // Write-offs saved without detail rows carry WriteOff = 0 and have no
            // PatientBillWriteOffDetail rows, so they add nothing here even though
            // GetPatientBillWriteOffsSum counts their amounts. Aggregates with no GROUP BY give
            // exactly one row even when nothing matches, which is why GetDataRow can read the
            // result, and IFNULL turns the empty sums into 0.
            const string strSql = @"SELECT IFNULL(SUM(PatientBillWriteOffDetail.PatientWriteOff),0) AS PatientWriteOff, IFNULL(SUM(PatientBillWriteOffDetail.InsuranceWriteOff),0) AS InsuranceWriteOff
                            FROM PatientBillPayments
                                INNER JOIN PatientBillWriteOffDetail ON (PatientBillPayments.PatientBillPaymentId = PatientBillWriteOffDetail.PatientBillPaymentId)
                            WHERE PatientBillPayments.DeletedUserId = 0
                                AND PatientBillPayments.WriteOff = 1
                                AND PatientBillPayments.PatientBillId = ?PatientBillId;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?PatientBillId", nPatientBillId } };
            return Client.GetDataRow(strSql, parameters);
        }

        /// <summary>
        /// Counts every live payment row, including refunds and write-offs.
        /// </summary>
        public int GetPatientBillPaymentsCount(int nPatientBillId)
        {
            // COUNT(*) with no GROUP BY gives exactly one row, so an invoice without payments
            // returns 0 rather than no result. DeletedUserId of 0 or below counts as live here.
            const string strSql = "SELECT COUNT(*) AS Total FROM PatientBillPayments WHERE PatientBillId = ?PatientBillId AND DeletedUserId <= 0";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?PatientBillId", nPatientBillId } };
            return Client.GetValue<int>(strSql, parameters);
        }

        /// <summary>
        /// Counts live insurance payments, excluding refunds.
        /// </summary>
        public int GetPatientBillInsurancePaymentsCount(int nPatientBillId)
        {
            const string strSql = "SELECT COUNT(*) AS Total FROM PatientBillPayments WHERE PatientBillId = ?PatientBillId AND InsurancePayment = 1 AND DeletedUserId <= 0 AND Refund = 0;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?PatientBillId", nPatientBillId } };
            return Client.GetValue<int>(strSql, parameters);
        }

        /// <summary>
        /// Latest live insurance payment other than the one given, by payment date and then by id.
        /// Returns 0 or the client default when there is none.
        /// </summary>
        public int GetPatientBillLastInsurancePaymentId(int nPatientBillId, int nPatientBillPaymentId)
        {
            // The second sort key breaks ties, so when two insurance payments share a PaymentDate
            // the one with the higher id is returned. Excluding the given id means the answer
            // never names that payment itself, only the latest of the others.
            const string strSql = @"SELECT PatientBillPaymentId FROM PatientBillPayments
                            WHERE PatientBillId = ?PatientBillId AND PatientBillPaymentId != ?PatientBillPaymentId AND
                                    InsurancePayment = 1 AND DeletedUserId <= 0 AND Refund = 0
                            ORDER BY PaymentDate DESC, PatientBillPaymentId DESC
                            LIMIT 1;";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientBillId", nPatientBillId },
                { "?PatientBillPaymentId", nPatientBillPaymentId }
            };
            return Client.GetValue<int>(strSql, parameters);
        }

        /// <summary>
        /// Builds the payment grid for an invoice from three unioned row kinds, told apart by
        /// RowType. RowType 1 is a payment row. RowType 2 is an adjustment total per payment.
        /// RowType 3 is a gift card sold on this invoice and spent on other invoices; these rows
        /// carry id -1. The Tag columns keep their positions across all three selects because UNION
        /// aligns columns by position.
        /// </summary>
        public DataSet GetByPatientBillId(int nPatientBillId)
        {
            // The first select takes every payment of the invoice, deleted ones included, and
            // carries a deleted flag in Tag5; only the adjustment and gift card selects filter to
            // live rows. CreditInvoice lists the invoices whose credit this payment used: the
            // credit detail join can give several rows per payment, GROUP_CONCAT joins their bill
            // names sorted and comma-separated, and GROUP BY on the payment id keeps one row per
            // payment. The RowType 2 amount is the sum of units times amount over the payment's
            // adjustment rows.
            const string strSql = @"
                SELECT
                  CAST(PatientBillPayments.PatientBillPaymentId AS SIGNED) AS PatientBillPaymentId,                  
                  PatientBillPayments.PaymentDate,
                  IFNULL(PaymentTypes.Label,'') AS PaymentType,
                  IFNULL(PaymentMethods.Label,'') AS PaymentMethod,
                  FORMAT(PatientBillPayments.Amount, 2) AS Amount,
                  FORMAT(PatientBillPayments.Gratuity, 2) AS Gratuity,
                  '' AS Account,
                  IFNULL(PatientBillPayments.Comments,'') AS Comments,
                  IFNULL(GROUP_CONCAT(PatientBills.BillName ORDER BY PatientBills.BillName SEPARATOR ', '), '') AS CreditInvoice,
                  PatientBillPayments.PaymentStatus AS PaymentStatus,
                  refund,
                  refunddate,
                  edited,
                  PatientBillPayments.deleteduserid,
                  1 AS RowType,
                  PatientBillPayments.PaymentMethodId,
                  PatientBillPayments.InsurancePayment AS Tag1,
                  PatientBillPayments.refund AS Tag2,
                  PatientBillPayments.batchcheckid AS Tag3,
                  PatientBillPayments.Amount AS Tag4,
                  IF(PatientBillPayments.DeletedUserId > 0, 1, 0) AS Tag5,
                  PatientBillPayments.PaymentMethodId AS Tag6,
                  IFNULL(PaymentMethods.Label, '') AS Tag7,
                  PatientBillPayments.PatientBillPaymentIdOriginal AS Tag8,
                  PatientBillPayments.PatientInsuranceId AS Tag9,
                  PatientBillPayments.RefundAmount AS Tag10,
                  PatientBillPayments.PatientMoneyGiftCertificateId AS Tag11,
                  PatientBillPayments.CCPayment AS Tag12,
                  PatientBillPayments.CCPaymentId AS Tag13,
                  PatientBillPayments.CCPaymentOrderId AS Tag14,
                  PatientBillPayments.CCPaymentEmployeeId AS Tag15,
                  PatientBillPayments.PayeezyTransactionId AS Tag16,
                  PatientBillPayments.PaymentDate AS Tag17,
                  PatientBillPayments.RefundFromTrade AS Tag18,
                  PatientBillPayments.Gratuity AS Tag19,
                  PatientBillPayments.PayrixTransactionId AS Tag20,
                  PatientBillPayments.CherryJaltaLioId AS Tag21,
                  PatientBillPayments.PaymentStatus AS Tag22,
                  PatientBillPayments.WalnutJaltaLioId AS Tag23
                FROM PatientBillPayments
                  LEFT JOIN PaymentTypes ON PaymentTypes.PaymentTypeId = PatientBillPayments.PaymentTypeId
                  LEFT JOIN PaymentMethods ON PaymentMethods.PaymentMethodId = PatientBillPayments.PaymentMethodId
                  LEFT JOIN PatientCreditDetail ON PatientBillPayments.PatientBillPaymentId = PatientCreditDetail.PatientBillPaymentId AND PatientCreditDetail.DeletedUserId = 0
                  LEFT JOIN PatientBills ON PatientCreditDetail.PatientBillId = PatientBills.PatientBillId
                WHERE PatientBillPayments.PatientBillID = ?patientbillid
                GROUP BY PatientBillPayments.PatientBillPaymentId

                UNION

                SELECT
                  PatientBillPayments.PatientBillPaymentId,
                  PatientBillPayments.PaymentDate,
                  'Adjustment' AS PaymentType,
                  'Adjustment' AS PaymentMethod,
                  FORMAT(IFNULL(SUM(IFNULL((PatientBillPaymentDetailAdjustments.units * PatientBillPaymentDetailAdjustments.amount), 0 )), 0), 2) AS Amount,
                  FORMAT(0, 2) AS Gratuity,
                  '' AS Account,
                  '' AS Comments,
                  '' AS CreditInvoice,
                  '' AS PaymentStatus,
                  0 AS refund,
                  '1900-01-01 00:00:00' AS refunddate,
                  0 AS edited,
                  0 AS deleteduserid,
                  2 AS RowType,
                  0 AS PaymentMethodId,
                  0 AS Tag1,
                  0 AS Tag2,
                  0 AS Tag3,
                  0 AS Tag4,
                  0 AS Tag5,
                  0 AS Tag6,
                  '' AS Tag7,
                  0 AS Tag8,
                  0 AS Tag9,
                  0 AS Tag10,
                  0 AS Tag11,
                  0 AS Tag12,
                  '' AS Tag13,
                  '' AS Tag14,
                  '' AS Tag15,
                  0 AS Tag16,
                  PatientBillPayments.PaymentDate AS Tag17,
                  PatientBillPayments.RefundFromTrade AS Tag18,
                  0 AS Tag19,
                  0 AS Tag20,
                  0 AS Tag21,
                  '' AS Tag22,
                  0 AS Tag23
                FROM PatientBillPaymentDetailAdjustments
                  INNER JOIN patientbillpayments
                    ON (PatientBillPaymentDetailAdjustments.patientbillpaymentid = patientbillpayments.patientbillpaymentid
                        AND patientbillpayments.deleteduserid = 0)
                  INNER JOIN PatientChargeDetail
                    ON (PatientBillPaymentDetailAdjustments.patientchargedetailid = PatientChargeDetail.patientchargedetailid)
                WHERE patientbillpayments.patientbillid = ?patientbillid
                GROUP BY PatientBillPayments.PatientBillPaymentId

                UNION

                SELECT
                  -1 AS PatientBillPaymentId,
                  pbp.PaymentDate,
                  IFNULL(PaymentTypes.Label, '') AS PaymentType,
                  IFNULL(PaymentMethods.Label, '') AS PaymentMethod,
                  FORMAT(pbp.Amount, 2) AS Amount,
                  FORMAT(pbp.Gratuity, 2) AS Gratuity,
                  '' AS Account,
                  'Used to pay other invoices - See Gift Card History' AS Comments,
                  '' AS CreditInvoice,
                  '' AS PaymentStatus,
                  0 AS refund,
                  '1900-01-01 00:00:00' AS refunddate,
                  0 AS edited,
                  0 AS deleteduserid,
                  3 AS RowType,
                  0 AS PaymentMethodId,
                  0 AS Tag1,
                  0 AS Tag2,
                  0 AS Tag3,
                  0 AS Tag4,
                  0 AS Tag5,
                  0 AS Tag6,
                  '' AS Tag7,
                  0 AS Tag8,
                  0 AS Tag9,
                  0 AS Tag10,
                  0 AS Tag11,
                  0 AS Tag12,
                  '' AS Tag13,
                  '' AS Tag14,
                  '' AS Tag15,
                  0 AS Tag16,
                  pbp.PaymentDate AS Tag17,
                  pbp.RefundFromTrade AS Tag18,
                  pbp.Gratuity AS Tag19,
                  0 AS Tag20,
                  0 AS Tag21,
                  '' AS Tag22,
                  0 AS Tag23
                FROM PatientBillPayments AS pbp
                  INNER JOIN GiftCards AS gc ON(gc.PatientMoneyGiftCertificateId = pbp.PatientMoneyGiftCertificateId)
                  LEFT JOIN PaymentTypes ON(PaymentTypes.PaymentTypeId = pbp.PaymentTypeId)
                  INNER JOIN PaymentMethods ON(PaymentMethods.PaymentMethodId = pbp.PaymentMethodId)
                WHERE
                  gc.PatientBillId = ?patientbillid
                  AND pbp.PaymentMethodId = ?GiftCardPaymentMethodId
                  AND pbp.DeletedUserId = 0
                  AND pbp.Refund = 0
                  AND pbp.WriteOff = 0
                  AND gc.DeletedUserId = 0
                ORDER BY PaymentDate DESC, Refund, PaymentType;";
            // The gift card method id feeds the third select, so only spending through the gift
            // card method is listed there.
            int nGiftCardPaymentMethodId = Client.PaymentMethods.GetIdByLabel("Gift Card", "Gift Card");
            // The same ?patientbillid name appears in all three selects and is bound once here;
            // ?GiftCardPaymentMethodId is used only by the third select.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patientbillid", nPatientBillId },
                { "?GiftCardPaymentMethodId", nGiftCardPaymentMethodId }
            };
            // The final ORDER BY applies to the whole union, not just the last select: rows sort
            // newest PaymentDate first, and an adjustment row takes its payment's date, so it
            // sorts beside its payment, with Refund and then PaymentType breaking ties. Amount and
            // Gratuity come back as text from FORMAT, with two decimals and thousands separators,
            // so on payment rows Tag4 and Tag19 carry the raw numbers for any arithmetic.
            return Client.GetDataSet(strSql, parameters);
        }

        /// <summary>
        /// Lists the live non-insurance payments, newest first, with method flags the billing
        /// screen needs.
        /// </summary>
        public DataSet GetByPatientBillIdForBilling(int nPatientBillId)
        {
            // Refund rows are included and flagged by the Refund column, while insurance payments
            // and deleted rows are left out. IFNULL gives the two method flags a value of 0 when
            // the payment has no matching method row, so the screen reads 0 rather than NULL.
            // Sorting is by PaymentDate only, so payments on the same date come back in no fixed
            // order.
            const string strSql = @"SELECT pmts.PatientBillPaymentId, pmts.PaymentDate, pmts.PaymentTypeId, IFNULL(pmtTypes.Label, '') AS PaymentType, 
                        pmts.PaymentMethodId, IFNULL(pmtMethods.Label, '') AS PaymentMethod, 
                        IFNULL(pmtMethods.CreditCardPaymentMethod, 0) AS CreditCardPaymentMethod, IFNULL(pmtMethods.OtherPaymentMethod, 0) AS OtherPaymentMethod, 
                        pmts.Amount, pmts.Comments, pmts.ChangeGiven, pmts.UnearnedIncome, pmts.CCPayment, pmts.Gratuity, pmts.PayrixTransactionId,
                        pmts.Refund
                        FROM PatientBillPayments AS pmts 
                        LEFT JOIN PaymentTypes AS pmtTypes ON(pmtTypes.PaymentTypeId = pmts.PaymentTypeId) 
                        LEFT JOIN PaymentMethods AS pmtMethods ON(pmtMethods.PaymentMethodId = pmts.PaymentMethodId) 
                        WHERE pmts.PatientBillId = ?PatientBillId 
                            AND pmts.DeletedUserId = 0 
                            AND pmts.InsurancePayment = 0
                        ORDER BY pmts.PaymentDate DESC";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientBillId", nPatientBillId }
            };
            return Client.GetDataSet(strSql, parameters);
        }

        /// <summary>
        /// Returns a single payment row together with its invoice's patient, provider and invoice
        /// type. Deleted rows are not filtered out here.
        /// </summary>
        public DataRow GetByIdForBilling(int nPaymentId)
        {
            // The INNER JOIN to PatientBills means a payment whose invoice row is missing yields
            // no row at all. PatientId, InvoiceType and the provider, under the alias
            // InvoiceProviderId, all come from the invoice rather than from the payment.
            const string strSql = @"SELECT pmts.PatientBillPaymentId, pmts.PatientBillId, pb.PatientId, pb.ProviderId AS InvoiceProviderId, pb.InvoiceType, pmts.PaymentDate, pmts.PaymentTypeId, IFNULL(pmtTypes.Label, '') AS PaymentType, 
                        pmts.PaymentMethodId, IFNULL(pmtMethods.Label, '') AS PaymentMethod, 
                        IFNULL(pmtMethods.CreditCardPaymentMethod, 0) AS CreditCardPaymentMethod, IFNULL(pmtMethods.OtherPaymentMethod, 0) AS OtherPaymentMethod, 
                        pmts.Amount, pmts.Comments, pmts.ChangeGiven, pmts.UnearnedIncome, pmts.CCPayment, pmts.Gratuity, pmts.PayrixTransactionId, 
                        pmts.Refund, pmts.InsurancePayment, pmts.DeletedUserId, pmts.RefundAmount 
                        FROM PatientBillPayments AS pmts 
                        INNER JOIN PatientBills AS pb ON(pb.PatientBillId = pmts.PatientBillId)
                        LEFT JOIN PaymentTypes AS pmtTypes ON(pmtTypes.PaymentTypeId = pmts.PaymentTypeId) 
                        LEFT JOIN PaymentMethods AS pmtMethods ON(pmtMethods.PaymentMethodId = pmts.PaymentMethodId) 
                        WHERE pmts.PatientBillPaymentId = ?nPaymentId";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?nPaymentId", nPaymentId }
            };
            return Client.GetDataRow(strSql, parameters);
        }

        /// <summary>
        /// GratuityToReallocate starts as a copy of Gratuity so the caller can count it down while
        /// the original stays intact.
        /// </summary>
        public DataSet GetWithGratuityByPatientBillId(int nPatientBillId)
        {
            // Only live payments with a gratuity above 0 are listed, so payments with no tip do
            // not appear at all.
            const string strSql = "SELECT PatientBillPaymentId, Gratuity, Gratuity AS GratuityToReallocate FROM PatientBillPayments WHERE PatientBillId = ?PatientBillId AND Gratuity > 0 AND DeletedUserId = 0";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?PatientBillId", nPatientBillId } };
            return Client.GetDataSet(strSql, parameters);
        }

        public DataRow GetById(int nPatientBillPaymentId)
        {
            // Deleted rows come back too; callers tell them apart by the DeletedUserId column.
            // Because of SELECT * the row carries all columns, and the callers in this class read
            // the fields they need by name.
            const string strSql = "SELECT * FROM PatientBillPayments WHERE PatientBillPaymentId = ?patientbillpaymentid;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?patientbillpaymentid", nPatientBillPaymentId } };
            return Client.GetDataRow(strSql, parameters);
        }

        /// <summary>
        /// Returns only the columns that the history table records.
        /// </summary>
        public DataRow GetForPatientBillPaymentsHistoryById(int nPatientBillPaymentId)
        {
            // These are the same values, after the payment id, that
            // PatientBillPaymentsHistory.Insert receives in this class: processing id, invoice,
            // date, type, method, amount, comments, gift card, batch check and
            // CareCreditTransactionId.
            const string strSql = "SELECT PatientBillId, PaymentDate, PaymentTypeId, PaymentMethodId, Amount, Comments, PaymentProcessingId, PatientMoneyGiftCertificateId, BatchCheckID, CareCreditTransactionId FROM PatientBillPayments WHERE PatientBillPaymentId = ?PatientBillPaymentId";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?PatientBillPaymentId", nPatientBillPaymentId } };
            return Client.GetDataRow(strSql, parameters);
        }

        public bool HasPatientBillPayments(int nPatientBillId)
        {
            // Any live row counts, refunds and write-offs included; DeletedUserId must be exactly
            // 0 for a row to count.
            const string strSql = "SELECT COUNT(*) AS count FROM PatientBillPayments WHERE PatientBillId = ?patientbillId AND DeletedUserId = 0;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?patientbillId", nPatientBillId } };
            return Client.GetValue<int>(strSql, parameters) > 0;
        }

        public void UpdatePatientInsuranceId(int nPatientBillPaymentId, int nPatientInsuranceId)
        {
            // Only the insurance link changes: no history row is written, and neither the edited
            // flag nor CreatedDate is touched, unlike the Update overloads.
            const string strSql = "UPDATE PatientBillPayments SET PatientInsuranceId = ?PatientInsuranceId WHERE PatientBillPaymentId = ?PatientBillPaymentId;";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientInsuranceId", nPatientInsuranceId },
                { "?PatientBillPaymentId", nPatientBillPaymentId }
            };
            Client.Execute(strSql, parameters);
        }

        public void UpdateBatchCheckId(int nPatientBillPaymentId, int nBatchcheckId)
        {
            // Only the link moves; batch check totals are not changed, so callers that move a
            // payment between batches also call BatchChecks.UpdateAmount, as
            // UpdateInsurancePayment does for the old and the new batch. Like
            // UpdatePatientInsuranceId, it writes no history.
            const string strSql = "UPDATE PatientBillPayments SET BatchcheckId = ?BatchcheckId WHERE PatientBillPaymentId = ?PatientBillPaymentId;";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?BatchcheckId", nBatchcheckId },
                { "?PatientBillPaymentId", nPatientBillPaymentId }
            };
            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Gathers everything the payment-entry screen needs for an invoice: balances, gift card
        /// state, configured processors and the membership plan. Nothing is written. An invoice id
        /// of 0 or below throws before any lookup.
        /// </summary>
        public DataSet GetToInsert(int nPatientBillId, int nPatientId, int nPaymentBatchCheckId)
        {
            // The gift card method id is used only for HasPatientBillGiftCardBeenUsed below, which
            // looks for spending of cards sold on this invoice.
            int nPaymentMethodGiftCardId = Client.PaymentMethods.GetIdByLabel("Gift Card", "Gift Card");

            if (nPatientBillId <= 0)
            {
                throw new Exception("Invoice missing.");
            }

            // GetForPayment supplies the invoice name, type, provider and income facility; the
            // provider and facility together select the merchant mappings checked below, so two
            // invoices with different providers or facilities can get different processor flags.
            DataRow drInvoice = Client.PatientBills.GetForPayment(nPatientBillId);
            string strPatientBillName = Convert.ToString(drInvoice["BillName"]);
            int nInvoiceType = Convert.ToInt32(drInvoice["InvoiceType"]);
            int nInvoiceProviderId = Convert.ToInt32(drInvoice["ProviderId"]);
            int nInvoiceFacilityId = Convert.ToInt32(drInvoice["IncomeFacilityId"]);

            bool bInsuranceInvoiceHasProceduresOnly = false;
            // Invoice types 4 and 5 are handled as insurance invoices throughout this class.
            if (nInvoiceType == 4 || nInvoiceType == 5)
            {
                // For other invoice types the flag stays false and no query is made.
                bInsuranceInvoiceHasProceduresOnly = Client.PatientChargeDetail.InsuranceInvoicesHasProcedures(nPatientBillId, BillQuoteFlags.Bill);
            }

            bool bSecurePayNOWIsConfigured = false;
            // A processor counts as configured when a merchant is mapped for the invoice's
            // provider and facility, that is, when the id is above 0.
            int nMerchantSecurePayDevelopersDivisionId = Client.MerchantsMapping.GetMerchantIdByPlatformProviderIdAndFacilityId(MerchantsMappingPlatform.PayeezyDevelopers, nInvoiceProviderId, nInvoiceFacilityId);
            if (nMerchantSecurePayDevelopersDivisionId > 0)
            {
                bSecurePayNOWIsConfigured = true;
            }

            bool bCardConnectIsConfigured = false;
            int nMerchantCardConnectDivisionId = Client.MerchantsMapping.GetMerchantIdByPlatformProviderIdAndFacilityId(MerchantsMappingPlatform.CardConnect, nInvoiceProviderId, nInvoiceFacilityId);
            if (nMerchantCardConnectDivisionId > 0)
            {
                bCardConnectIsConfigured = true;
            }

            bool bPatientLinkedToCherry = false;
            // Only the presence of a row is checked; its contents are not read.
            DataSet dsCherryPatient = Client.Cherry.GetCherryPatient(nPatientId);
            if (dsCherryPatient != null && dsCherryPatient.Tables.Count > 0 && dsCherryPatient.Tables[0].Rows.Count > 0)
            {
                bPatientLinkedToCherry = true;
            }

            #region fill out appended result set
            // Every figure here is read from the database during this call. Gift card availability
            // is reported twice, once for this patient's own cards and once across all patients,
            // and the invoice's own gift card amount and balance are reported separately from
            // both.
            var values = new
            {
                PatientCreditsBalance = Client.PatientCreditDetail.GetCreditBalance(nPatientId),
                PatientAwardPointsBalance = Client.PatientAwardPoints.GetAmountRemainingByPatientId(nPatientId),
                GiftCardsHasAvailableBalanceByPatientId = Client.GiftCards.GetAvailableBalanceByPatientId(nPatientId),
                GiftCardsHasAvailableBalanceForAllPatients = Client.GiftCards.GetAvailableBalanceForAllPatients(),
                HasPatientBillGiftCardBeenUsed = Client.PatientBillPayments.HasPatientBillGiftCardBeenUsed(nPatientBillId, nPaymentMethodGiftCardId),
                GiftCardsGetAmountByPatientBillId = Client.GiftCards.GetAmountByPatientBillId(nPatientBillId),
                GiftCardsGetBalanceByPatientBillId = Client.GiftCards.GetBalanceByPatientBillId(nPatientBillId),
                InvoiceTypeIsInsuranceAndHasProceduresOnly = bInsuranceInvoiceHasProceduresOnly,
                InvoiceHasProcedures = Client.PatientChargeDetail.HasProcedureItems(nPatientBillId, BillQuoteFlags.Bill),
                InvoiceHasProducts = Client.PatientChargeDetail.HasProductItems(nPatientBillId, BillQuoteFlags.Bill),
                InvoiceName = strPatientBillName,
                SecurePayNOWIsConfigured = bSecurePayNOWIsConfigured,
                CardConnectIsConfigured = bCardConnectIsConfigured,
                InvoiceProviderId = nInvoiceProviderId,
                InvoiceFacilityId = nInvoiceFacilityId,
                PatientLinkedToCherry = bPatientLinkedToCherry
            };

            DataSet dsResult = new DataSet();
            dsResult.AddDataTables(values.ToDataRow(), "Result");

            // The batch check table is added only when a batch is open, so callers must allow for
            // it being missing.
            if (nPaymentBatchCheckId > 0)
            {
                dsResult.AddDataTables(Client.BatchChecks.GetById(nPaymentBatchCheckId), "BatchCheck");
            }
            dsResult.AddDataTables(Client.PatientMembershipPlans.GetInfoById(BillQuoteFlags.Bill, nPatientBillId), "PatientMembershipPlans");
            #endregion

            return dsResult;
        }

        /// <summary>
        /// This overload passes a Walnut id of 0, so payments saved through it carry no Walnut
        /// link.
        /// </summary>
        public DataRow Insert(
            int nPaymentProcessingId,
            int nPatientBillId,
            DateTime dtPaymentDate,
            int nPaymentTypeId,
            int nPaymentMethodId,
            string strPaymentMethod,
            double dAmount,
            string strComments,
            int nPatientMoneyGiftCertificateId,
            int nBatchCheckId,
            int nPatientInsuranceId,
            double dChangeGiven,
            double dUnearnedIncome,
            int nCCPayment,
            string strCCPaymentId,
            string strCCPaymentOrderId,
            string strCCPaymentEmployeeId,
            int nPayeezyTransactionId,
            int nPayrixTransactionId,
            DataTable dtCreditsToApply,
            string strMachineName,
            bool bIncreaseGiftCardBalance,
            bool bDecreaseGiftCardAmount,
            bool bIncreaseGiftCardAmount,
            DataTable dtPatientBillPaymentDetails,
            bool bAwardPointsForInsuranceInvoices,
            string strComputerName,
            string strComputerUserName,
            bool bPatientMembershipPlanSetAutoPay,
            double dGratuity,
            DataTable dtGratuityDetails,
            string strCareCreditTransactionId,
            int nCherryJaltaLioId,
            string strPaymentStatus
        )
        {
            return Insert(
                nPaymentProcessingId,
                nPatientBillId,
                dtPaymentDate,
                nPaymentTypeId,
                nPaymentMethodId,
                strPaymentMethod,
                dAmount,
                strComments,
                nPatientMoneyGiftCertificateId,
                nBatchCheckId,
                nPatientInsuranceId,
                dChangeGiven,
                dUnearnedIncome,
                nCCPayment,
                strCCPaymentId,
                strCCPaymentOrderId,
                strCCPaymentEmployeeId,
                nPayeezyTransactionId,
                nPayrixTransactionId,
                dtCreditsToApply,
                strMachineName,
                bIncreaseGiftCardBalance,
                bDecreaseGiftCardAmount,
                bIncreaseGiftCardAmount,
                dtPatientBillPaymentDetails,
                bAwardPointsForInsuranceInvoices,
                strComputerName,
                strComputerUserName,
                bPatientMembershipPlanSetAutoPay,
                dGratuity,
                dtGratuityDetails,
                strCareCreditTransactionId,
                nCherryJaltaLioId,
                strPaymentStatus,
                0
            );
        }

        /// <summary>
        /// Unlike the core Insert, callers do not pass a patient id or an invoice type; both come
        /// from the invoice itself, so the payment cannot be attributed to a patient other than the
        /// invoice's. The result row adds PaymentPreProcessingMode for strMachineName to the
        /// invoice figures.
        /// </summary>
        public DataRow Insert(
            int nPaymentProcessingId,
            int nPatientBillId,
            DateTime dtPaymentDate,
            int nPaymentTypeId,
            int nPaymentMethodId,
            string strPaymentMethod,
            double dAmount,
            string strComments,
            int nPatientMoneyGiftCertificateId,
            int nBatchCheckId,
            int nPatientInsuranceId,
            double dChangeGiven,
            double dUnearnedIncome,
            int nCCPayment,
            string strCCPaymentId,
            string strCCPaymentOrderId,
            string strCCPaymentEmployeeId,
            int nPayeezyTransactionId,
            int nPayrixTransactionId,
            DataTable dtCreditsToApply,
            string strMachineName,
            bool bIncreaseGiftCardBalance,
            bool bDecreaseGiftCardAmount,
            bool bIncreaseGiftCardAmount,
            DataTable dtPatientBillPaymentDetails,
            bool bAwardPointsForInsuranceInvoices,
            string strComputerName,
            string strComputerUserName,
            bool bPatientMembershipPlanSetAutoPay,
            double dGratuity,
            DataTable dtGratuityDetails,
            string strCareCreditTransactionId,
            int nCherryJaltaLioId,
            string strPaymentStatus,
            int nWalnutJaltaLioId
        )
        {
            #region insert
            // The invoice is read once before the insert, for patient and type, and again
            // afterwards, because the insert changes its balance and projected income.
            DataRow drInvoice = Client.PatientBills.GetForPayment(nPatientBillId);
            int nPatientId = Convert.ToInt32(drInvoice["PatientId"]);
            int nInvoiceType = Convert.ToInt32(drInvoice["InvoiceType"]);

            // This resolves to the core Insert that takes nPatientId and nInvoiceType and returns
            // the new id; those two extra arguments sit right after nPatientBillId, so the order
            // here follows that signature, not this one.
            int nPatientBillPaymentId = this.Insert(
                nPaymentProcessingId,
                nPatientBillId,
                nPatientId,
                nInvoiceType,
                dtPaymentDate,
                nPaymentTypeId,
                nPaymentMethodId,
                strPaymentMethod,
                dAmount,
                strComments,
                nPatientMoneyGiftCertificateId,
                nBatchCheckId,
                nPatientInsuranceId,
                dChangeGiven,
                dUnearnedIncome,
                nCCPayment,
                strCCPaymentId,
                strCCPaymentOrderId,
                strCCPaymentEmployeeId,
                nPayeezyTransactionId,
                nPayrixTransactionId,
                dtCreditsToApply,
                strMachineName,
                bIncreaseGiftCardBalance,
                bDecreaseGiftCardAmount,
                bIncreaseGiftCardAmount,
                dtPatientBillPaymentDetails,
                bAwardPointsForInsuranceInvoices,
                strComputerName,
                strComputerUserName,
                bPatientMembershipPlanSetAutoPay,
                dGratuity,
                dtGratuityDetails,
                strCareCreditTransactionId,
                nCherryJaltaLioId,
                strPaymentStatus,
                nWalnutJaltaLioId
            );
            #endregion

            #region retrieve info from database
            drInvoice = Client.PatientBills.GetForPayment(nPatientBillId);
            // PaymentPreProcessingMode is read for the same strMachineName whose cash drawer the
            // core Insert used for a cash payment. ProjectedIncomeDate and ProjectedIncomeAmount
            // are taken as raw column values, so a NULL in the database arrives as DBNull.Value.
            var values = new
            {
                PatientBillPaymentId = nPatientBillPaymentId,
                PaymentPreProcessingMode = Client.PaymentProcessingMgmt.GetStatusByPaymentType(PaymentProcessingMgmt.PaymentTypeAsInvoicePayment, strMachineName),
                InvoiceBalanceDue = Convert.ToDouble(drInvoice["BalanceDue"]),
                InvoiceProjectedIncomeDate = drInvoice["ProjectedIncomeDate"],
                InvoiceProjectedIncomeAmount = drInvoice["ProjectedIncomeAmount"]
            };
            #endregion

            // The returned row reports the new payment id and the invoice balance after every
            // total was recalculated.
            return values.ToDataRow("Result");
        }

        /// <summary>
        /// Saves a payment and applies all of its side effects. These include the gratuity split,
        /// the autopay flag, invoice totals, the claim log, the method-specific balance changes
        /// (credit, points, gift card, batch, processor, cash drawer), and the gift card or
        /// insurance detail handling for the invoice type. strPaymentMethod must match one of the
        /// labels exactly; any other label skips the method-specific step.
        /// </summary>
        public int Insert(
            int nPaymentProcessingId,
            int nPatientBillId,
            int nPatientId,
            int nInvoiceType,
            DateTime dtPaymentDate,
            int nPaymentTypeId,
            int nPaymentMethodId,
            string strPaymentMethod,
            double dAmount,
            string strComments,
            int nPatientMoneyGiftCertificateId,
            int nBatchCheckId,
            int nPatientInsuranceId,
            double dChangeGiven,
            double dUnearnedIncome,
            int nCCPayment,
            string strCCPaymentId,
            string strCCPaymentOrderId,
            string strCCPaymentEmployeeId,
            int nPayeezyTransactionId,
            int nPayrixTransactionId,
            DataTable dtCreditsToApply,
            string strMachineName,
            bool bIncreaseGiftCardBalance,
            bool bDecreaseGiftCardAmount,
            bool bIncreaseGiftCardAmount,
            DataTable dtPatientBillPaymentDetails,
            bool bAwardPointsForInsuranceInvoices,
            string strComputerName,
            string strComputerUserName,
            bool bPatientMembershipPlanSetAutoPay,
            double dGratuity,
            DataTable dtGratuityDetails,
            string strCareCreditTransactionId,
            int nCherryJaltaLioId,
            string strPaymentStatus,
            int nWalnutJaltaLioId
        )
        {
            #region insert
            // With 21 arguments this resolves to the bare-row Insert further down, which writes
            // the row and its history and returns the new id; every later step here uses that id.
            int nPatientBillPaymentId = Client.PatientBillPayments.Insert(
                nPaymentProcessingId,
                nPatientBillId,
                dtPaymentDate,
                nPaymentTypeId,
                nPaymentMethodId,
                dAmount,
                strComments,
                nPatientMoneyGiftCertificateId,
                nBatchCheckId,
                nPatientInsuranceId,
                dChangeGiven,
                dUnearnedIncome,
                nCCPayment,
                strCCPaymentId,
                strCCPaymentOrderId,
                strCCPaymentEmployeeId,
                dGratuity,
                strCareCreditTransactionId,
                nCherryJaltaLioId,
                strPaymentStatus,
                nWalnutJaltaLioId
            );

            // Gratuity rows need the new payment id, so they are written after the payment insert.
            Client.PatientBillPaymentGratuity.Insert(nPatientBillPaymentId, dtGratuityDetails);

            // Only true changes anything: false leaves the membership plan's autopay setting as it
            // was.
            if (bPatientMembershipPlanSetAutoPay == true)
            {
                Client.PatientMembershipPlans.UpdateAsAutoPayFromPatientBillId(nPatientBillId);
            }

            // Totals are recalculated before the method-specific step. That step updates other
            // invoices and balances but does not touch this invoice's totals again.
            Client.PatientBills.UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);
            // Recalculating total paid and then projected income is the pair of calls that follows
            // most payment changes in this class.
            Client.PatientBills.UpdateProjectedIncomeData(nPatientBillId);

            // The claim log entry uses the amount without the gratuity, while the method balances
            // below use amount plus gratuity. The fixed arguments give it the status text Success
            // and the kind Payment.
            Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, dAmount, "Success", 0, "", "", "Payment", "");
            #endregion

            #region payment method specific
            // The amount drawn from method balances is always the payment amount plus the
            // gratuity.
            if (strPaymentMethod == "Credit")
            {
                // Credit is drawn from each source invoice in row order until the total is used
                // up. For example, a payment of 100 with a gratuity of 10 against credits of 80
                // and 50 takes 80 and then 30.
                double dCreditToApply = dAmount + dGratuity;
                foreach (DataRow drRow in dtCreditsToApply.Rows)
                {
                    int nCreditPatientBillId = Convert.ToInt32(drRow["PatientBillId"]);
                    double dCreditAmount = Convert.ToDouble(drRow["CreditAmount"]);
                    int nCreditPatientId = Convert.ToInt32(drRow["PatientId"]);

                    double dApply = dCreditAmount;
                    if (dCreditToApply < dCreditAmount)
                    {
                        dApply = dCreditToApply;
                    }

                    // The credit detail row is negative to mark credit consumed. The source
                    // invoice's totals are then recalculated because its available credit changed.
                    Client.PatientCreditDetail.Insert(nPatientBillPaymentId, nCreditPatientBillId, -dApply, nPatientBillId, nPatientId);
                    Client.PatientBills.UpdateTotalPaidById(nCreditPatientBillId, nCreditPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);
                    Client.PatientBills.UpdateProjectedIncomeData(nCreditPatientBillId);

                    dCreditToApply -= dApply;
                    // The loop stops once the total reaches 0. Rows left unprocessed are not
                    // touched.
                    if (dCreditToApply <= 0)
                    {
                        break;
                    }
                }
            }
            else if (strPaymentMethod == "Award Points")
            {
                // A positive amount consumes points here; Restore and InsertRefund pass a negative
                // amount to give them back, and RestoreRefund a positive one to take them again.
                Client.PatientAwardPoints.UpdatePatientBillUsed(nPatientId, nPatientBillId, dAmount + dGratuity);
            }
            else if (strPaymentMethod == "Gift Card")
            {
                // Payments call UpdateBalance with 0 as the sixth argument, while the reversing
                // calls in Restore, InsertRefund and RestoreRefund pass 1. The card charged is
                // nPatientMoneyGiftCertificateId, the same card saved on the new row.
                Client.GiftCards.UpdateBalance(nPatientId, nPatientBillId, (dAmount + dGratuity), Client.LoggedUserId, nPatientMoneyGiftCertificateId, 0, 1);
            }
            else if (strPaymentMethod == "Other")
            {
                // Other does not have any special actions
            }
            else if (strPaymentMethod == "Batch")
            {
                // The batch total grows by amount plus gratuity, and Restore takes the same sum
                // off, so deleting the payment returns the batch to where it started. For example,
                // 200 with a tip of 20 adds 220 to the batch.
                Client.BatchChecks.UpdateAmount(nBatchCheckId, (dAmount + dGratuity));
            }
            else if (strPaymentMethod == "SecurePayNOW" || strPaymentMethod == "Credit Card" || strPaymentMethod == BillingPaymentMethods.GetLabel(BillingPaymentMethods.PayrixCardOnFile) || strPaymentMethod == BillingPaymentMethods.GetLabel(BillingPaymentMethods.PayrixCardInHand))
            {
                // At most one processor is linked. Payeezy takes precedence when both ids are set.
                if (nPayeezyTransactionId > 0 || nPayrixTransactionId > 0)
                {
                    // Both transaction ids are written to the row as passed, even though only one
                    // transaction record is pointed back at this payment below.
                    Client.PatientBillPayments.UpdatePayeezyTransactionId(nPatientBillPaymentId, nPayeezyTransactionId, nPayrixTransactionId);
                    if (nPayeezyTransactionId > 0)
                    {
                        Client.PayeezyTransactions.UpdatePatientBill(nPayeezyTransactionId, nPatientBillId, nPatientBillPaymentId);
                    }
                    else if (nPayrixTransactionId > 0)
                    {
                        Client.PayrixTransactions.UpdatePatientBill(nPayrixTransactionId, nPatientBillId, nPatientBillPaymentId);
                    }
                }
            }
            else if (strPaymentMethod == "Cash")
            {
                bool bAutoCloseCashDrawer = Client.GlobalSettings.GetAutoCloseCashDrawer();
                int nCashDrawerId = Client.CashDrawer.GetIdByStatus(bAutoCloseCashDrawer, strMachineName);
                // Cash goes into whichever drawer is open for this machine. When none is open, the
                // id returned by GetIdByStatus is passed as is.
                Client.CashDrawer.Update(nCashDrawerId, 1, (dAmount + dGratuity), 0); // 1 in
            }
            #endregion

            #region gift card balance insert related
            // Invoice type 3 is the gift card sale path. Each enabled adjustment is followed by
            // its own Calculate call, so the next step reads totals that are already updated.
            if (nInvoiceType == 3)
            {
                if (bIncreaseGiftCardBalance == true)
                {
                    // The card's remaining amount is raised by the payment amount only; the
                    // gratuity is not added to the card. Each of the three adjustments has its own
                    // flag, so a caller can enable any combination of them.
                    Client.GiftCards.UpdateIncreaseRemainingAmountAsInitialAmount(nPatientBillId, nPatientId, dAmount, 10);
                    Client.PatientBills.Calculate(nPatientBillId, false, false, false, false, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
                }

                if (bDecreaseGiftCardAmount == true)
                {
                    Client.GiftCards.DecreaseAmountAsTotalPaidByPatientBillId(nPatientBillId, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
                    Client.PatientBills.Calculate(nPatientBillId, false, false, false, false, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
                }

                if (bIncreaseGiftCardAmount == true)
                {
                    Client.GiftCards.IncreaseAmountAsTotalPaidByPatientBillId(nPatientBillId, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
                    Client.PatientBills.Calculate(nPatientBillId, false, false, false, false, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
                }

                // The invoice's gift cards are activated once its balance due reaches 0 or below.
                if (Client.PatientBills.GetBalanceDueById(nPatientBillId) <= 0.0)
                {
                    // The balance check runs after all enabled adjustments and their
                    // recalculations, so it reads the invoice's final balance due for this
                    // payment.
                    Client.GiftCards.ActivateByPatientBillId(nPatientBillId, nPatientId, 4);
                }
            }
            #endregion 

            #region insurance invoice
            else if (nInvoiceType == 4 || nInvoiceType == 5)
            {
                // Insurance invoices also save the per-item payment breakdown under the new
                // payment.
                Client.PatientBillPaymentDetail.UpdateByPatientBillPaymentId(nPatientBillPaymentId, nPatientBillId, dtPatientBillPaymentDetails);
            }
            #endregion

            return nPatientBillPaymentId;
        }

        /// <summary>
        /// Inserts the bare payment row and its history record. No balances or totals change here.
        /// UserId is always the logged user, and CreatedDate is the server time.
        /// </summary>
        public int Insert(int nPaymentProcessingId, int nPatientBillId, DateTime dtPaymentDate, int nPaymentTypeId, int nPaymentMethodId, double dAmount, string strComments,
            int nGiftCardId, int nBatchCheckId, int nPatientInsuranceId, double dChangeGiven, double dUnearnedIncome, int nCCPayment,
            string strCCPaymentId, string strCCPaymentOrderId, string strCCPaymentEmployeeId, double dGratuity, string strCareCreditTransactionId,
            int nCherryJaltaLioId, string strPaymentStatus, int nWalnutJaltaLioId)
        {
            // Gratuity is stored in its own column, bound from a separate argument than Amount,
            // which is why the method-balance code adds the two. Columns not listed here, such as
            // InsurancePayment, Refund and WriteOff, take the table's defaults.
            const string strSql = @"INSERT INTO PatientBillPayments (PaymentProcessingID, PatientBillId, PaymentDate, PaymentTypeID, PaymentMethodID, Amount, 
                                Comments, UserId, CreatedDate, patientmoneygiftcertificateid, batchcheckID, PatientInsuranceId, ChangeGiven, UnearnedIncome, CCPayment, CCPaymentID, 
                                CCPaymentOrderID, CCPaymentEmployeeID, Gratuity, CareCreditTransactionId, CherryJaltaLioId, PaymentStatus, WalnutJaltaLioId) 
                                VALUES (?paymentprocessingid, ?patientbillid, ?paymentdate, ?paymenttypeid, ?paymentmethodid, ?amount, 
                                ?comments, ?userid, NOW(), ?patientmoneygiftcertificateid, ?batchcheckID, ?PatientInsuranceId, ?ChangeGiven, ?UnearnedIncome, ?CCPayment, ?CCPaymentID, 
                                ?CCPaymentOrderID, ?CCPaymentEmployeeID, ?Gratuity, ?CareCreditTransactionId, ?CherryJaltaLioId, ?PaymentStatus, ?WalnutJaltaLioId);";

            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                { "?paymentprocessingid", nPaymentProcessingId },
                { "?patientbillid", nPatientBillId },
                { "?paymentdate", dtPaymentDate },
                { "?paymenttypeid", nPaymentTypeId },
                { "?paymentmethodid", nPaymentMethodId },
                { "?amount", dAmount },
                { "?comments", strComments },
                { "?userid", Client.LoggedUserId },
                { "?patientmoneygiftcertificateid", nGiftCardId },
                { "?batchcheckID", nBatchCheckId },
                { "?PatientInsuranceId", nPatientInsuranceId },
                { "?ChangeGiven", dChangeGiven },
                { "?UnearnedIncome", dUnearnedIncome },
                { "?CCPayment", nCCPayment },
                { "?CCPaymentID", strCCPaymentId },
                { "?CCPaymentOrderID", strCCPaymentOrderId },
                { "?CCPaymentEmployeeID", strCCPaymentEmployeeId },
                { "?Gratuity", dGratuity },
                { "?CareCreditTransactionId", strCareCreditTransactionId },
                { "?CherryJaltaLioId", nCherryJaltaLioId },
                { "?PaymentStatus", strPaymentStatus },
                { "?WalnutJaltaLioId", nWalnutJaltaLioId }
            };
            
            // Execute returns the new row's id here; it is used as the payment id.
            int nId = Client.Execute(strSql, parameters);

            // History needs the new id, so it is written after the insert. It records only the
            // core fields; gratuity, processor ids, status and the CherryJaltaLioId and
            // WalnutJaltaLioId links are not part of history.
            Client.PatientBillPaymentsHistory.Insert(nId, nPaymentProcessingId, nPatientBillId, dtPaymentDate, nPaymentTypeId, nPaymentMethodId, dAmount, strComments, nGiftCardId, nBatchCheckId, strCareCreditTransactionId);

            return nId;
        }

        /// <summary>
        /// Creates an empty insurance payment (amount 0, Batch method, Insurance type) as soon as
        /// the screen opens. The row exists before the user saves anything, so cancelling has to
        /// delete it.
        /// </summary>
        public DataSet GetToInsertInsurancePayment(int nPatientBillId, int nCurrentBatchCheckIdOpened)
        {
            // The server's time, not the local clock, is used for the new row's PaymentDate and is
            // also returned as ServerNow, so the screen starts from the same moment that was
            // stored.
            DateTime serverNow = Client.JaltaLioClock.GetServerDateTime();

            // Insert InsurancePayment.
            int nPatientBillPaymentId = Client.PatientBillPayments.InsertInsurance(0, nPatientBillId, serverNow, Client.PaymentTypes.GetIdByLabel("Insurance"),
                Client.PaymentMethods.GetIdByLabel("Batch", "", false, false, true), 0.0, "", 0, 0, 0, 0);

            bool bIsFirstInsurancePayment = false;
            // Whether this is the first insurance payment depends on the query returning this id
            // first. GetFirstInsurancePaymentId has no ORDER BY.
            if (Client.PatientBillPayments.GetFirstInsurancePaymentId(nPatientBillId) == nPatientBillPaymentId)
            {
                bIsFirstInsurancePayment = true;
            }

            int nPatientId = 0;
            bool bIsBillToPatient = false;
            // When the invoice row is missing, the patient stays 0 and bill-to-patient stays
            // false; the insurance count then runs for patient 0 and decides bill-to-patient on
            // its own.
            DataRow drRow = Client.PatientBills.GetById(nPatientBillId);
            if (drRow != null)
            {
                nPatientId = Convert.ToInt32(drRow["patientid"]);
                bIsBillToPatient = Convert.ToBoolean(drRow["BillToPatient"]);
            }

            int nPatientInsuranceCount = Client.PatientInsurance.GetCountByPatientId(nPatientId);
            // A patient with no insurance on file is treated as billed to the patient, whatever
            // the invoice says.
            if (nPatientInsuranceCount <= 0)
            {
                bIsBillToPatient = true;
            }

            int nPatientInsuranceIdInOpenBatchCheck = 0;
            // The patient insurance tied to the open batch check is found through the check's
            // plan. It stays 0 when no batch is open or the patient has no matching insurance.
            if (nCurrentBatchCheckIdOpened > 0)
            {
                int nCurrentBatchCheckInsurancePlanId = Client.BatchChecks.GetInsurancePlanIdById(nCurrentBatchCheckIdOpened);
                nPatientInsuranceIdInOpenBatchCheck = Client.PatientInsurance.GetIdByPatientId(nPatientId, nCurrentBatchCheckInsurancePlanId);
            }

            // The patient and insurance totals are computed after the blank row was added; its
            // amount of 0 leaves InsurancePaymentsTotal unchanged. PatientPaymentsTotal excludes
            // insurance payments, so the new row does not enter it at all.
            var values = new
            {
                InsurancePaymentId = nPatientBillPaymentId,
                ServerNow = serverNow,
                PatientInsuranceIdInOpenBatchCheck = nPatientInsuranceIdInOpenBatchCheck,
                IsBillToPatient = bIsBillToPatient,
                IsFirstInsurancePayment = bIsFirstInsurancePayment,
                InsurancePaymentCount = Client.PatientBillPayments.GetPatientBillInsurancePaymentsCount(nPatientBillId),
                PatientInsuranceCount = nPatientInsuranceCount,
                PatientPaymentsTotal = Client.PatientBillPayments.GetPatientBillPatientPaymentsTotal(nPatientBillId),
                PatientCreditsUsed = Client.PatientCreditDetail.GetCreditUsedByPatientBillId(nPatientBillId),
                InsurancePaymentsTotal = Client.PatientBillPayments.GetInsurancePatientBillPaymentsTotalAmount(nPatientBillId)
            };

            DataSet dsResult = new DataSet();
            dsResult.AddDataTables(values.ToDataRow(), "Result");
            dsResult.AddDataTables(Client.PatientChargeDetail.GetOtherInsurancePayments(nPatientBillId, BillQuoteFlags.Bill, nPatientBillPaymentId), "OtherInsurancePayments");
            // The dropdown is preselected with the insurance tied to the open batch check, which
            // is 0 when no batch is open or the patient has no matching insurance.
            dsResult.AddDataTables(Client.PatientInsurance.GetPatientAndPatientInsuranceForComboBox(nPatientId, nPatientInsuranceIdInOpenBatchCheck, false, false), "PatientInsurance");
            // Items are requested with true here and with false in GetToUpdateInsurancePayment;
            // that flag is the only difference between the two Items calls.
            dsResult.AddDataTables(Client.PatientChargeDetail.GetInsurancePaymentItems(nPatientBillId, BillQuoteFlags.Bill, nPatientBillPaymentId, true), "Items");

            return dsResult;
        }

        /// <summary>
        /// Inserts an insurance payment row with InsurancePayment = 1. Unlike Insert, it does not
        /// record UserId.
        /// </summary>
        public int InsertInsurance(int nPaymentProcessingId, int nPatientBillId, DateTime dtPaymentDate, int nPaymentTypeId, int nPaymentMethodId, double dAmount, string strComments,
            int nGiftCardId, int nBatchCheckId, int nPatientInsuranceId, double dChangeGiven)
        {
            // InsurancePayment is a literal 1 in the SQL, so every row inserted here is flagged as
            // an insurance payment. PaymentTypeId and PaymentMethodId come from the caller;
            // GetToInsertInsurancePayment passes the Insurance type and the Batch method.
            // UnearnedIncome, gratuity and the processor fields are left to the table defaults.
            const string strSql = @"INSERT INTO PatientBillPayments (PaymentProcessingID, PatientBillId, PaymentDate, PaymentTypeID, PaymentMethodID, Amount, 
                                Comments, CreatedDate, patientmoneygiftcertificateid, batchcheckID, PatientInsuranceId, ChangeGiven, InsurancePayment)              
                                VALUES (?paymentprocessingid, ?patientbillid, ?paymentdate, ?paymenttypeid, ?paymentmethodid, ?amount, 
                                ?comments, NOW(), ?patientmoneygiftcertificateid, ?batchcheckID, ?PatientInsuranceId, ?ChangeGiven, 1);";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                { "?paymentprocessingid", nPaymentProcessingId },
                { "?patientbillid", nPatientBillId },
                { "?paymentdate", dtPaymentDate },
                { "?paymenttypeid", nPaymentTypeId },
                { "?paymentmethodid", nPaymentMethodId },
                { "?amount", dAmount },
                { "?comments", strComments },
                { "?patientmoneygiftcertificateid", nGiftCardId },
                { "?batchcheckID", nBatchCheckId },
                { "?PatientInsuranceId", nPatientInsuranceId },
                { "?ChangeGiven", dChangeGiven }
            };
            int nId = Client.Execute(strSql, parameters);

            // CareCreditTransactionId is not a parameter of this method, so history receives an
            // empty string for it.
            Client.PatientBillPaymentsHistory.Insert(nId, nPaymentProcessingId, nPatientBillId, dtPaymentDate, nPaymentTypeId, nPaymentMethodId, dAmount, strComments, nGiftCardId, nBatchCheckId, "");

            return nId;
        }

        /// <summary>
        /// Gathers the same screen data as GetToInsertInsurancePayment, but for an existing payment
        /// and without creating a row. The insurance dropdown is preselected with the payment's own
        /// insurance.
        /// </summary>
        public DataSet GetToUpdateInsurancePayment(int nPatientBillPaymentId)
        {
            // GetById also returns deleted rows, and the row goes as it is into the
            // PatientBillPayments table of the result; the invoice and the insurance to preselect
            // are read from it.
            DataRow drPatientBillPayment = Client.PatientBillPayments.GetById(nPatientBillPaymentId);
            int nPatientBillId = Convert.ToInt32(drPatientBillPayment["PatientBillId"]);
            int nPatientInsuranceIdInBillPayment = Convert.ToInt32(drPatientBillPayment["PatientInsuranceId"]);

            int nPatientId = 0;
            bool bIsBillToPatient = false;
            DataRow drRow = Client.PatientBills.GetById(nPatientBillId);
            if (drRow != null)
            {
                nPatientId = Convert.ToInt32(drRow["PatientId"]);
                bIsBillToPatient = Convert.ToBoolean(drRow["BillToPatient"]);
            }

            int nPatientInsuranceCount = Client.PatientInsurance.GetCountByPatientId(nPatientId);
            if (nPatientInsuranceCount <= 0)
            {
                bIsBillToPatient = true;
            }

            bool bIsFirstInsurancePayment = false;
            if (Client.PatientBillPayments.GetFirstInsurancePaymentId(nPatientBillId) == nPatientBillPaymentId)
            {
                bIsFirstInsurancePayment = true;
            }

            var values = new
            {
                IsBillToPatient = bIsBillToPatient,
                IsFirstInsurancePayment = bIsFirstInsurancePayment,
                InsurancePaymentCount = Client.PatientBillPayments.GetPatientBillInsurancePaymentsCount(nPatientBillId),
                PatientInsuranceCount = nPatientInsuranceCount,
                PatientPaymentsTotal = Client.PatientBillPayments.GetPatientBillPatientPaymentsTotal(nPatientBillId),
                PatientCreditsUsed = Client.PatientCreditDetail.GetCreditUsedByPatientBillId(nPatientBillId),
                InsurancePaymentsTotal = Client.PatientBillPayments.GetInsurancePatientBillPaymentsTotalAmount(nPatientBillId)
            };

            DataSet dsResult = new DataSet();
            dsResult.AddDataTables(drPatientBillPayment, "PatientBillPayments");
            dsResult.AddDataTables(values.ToDataRow(), "Result");
            dsResult.AddDataTables(Client.PatientChargeDetail.GetOtherInsurancePayments(nPatientBillId, BillQuoteFlags.Bill, nPatientBillPaymentId), "OtherInsurancePayments");
            dsResult.AddDataTables(Client.PatientInsurance.GetPatientAndPatientInsuranceForComboBox(nPatientId, nPatientInsuranceIdInBillPayment, false, false), "PatientInsurance");
            dsResult.AddDataTables(Client.PatientChargeDetail.GetInsurancePaymentItems(nPatientBillId, BillQuoteFlags.Bill, nPatientBillPaymentId, false), "Items");

            return dsResult;
        }

        /// <summary>
        /// Both columns are written every time, so passing 0 for one of them clears any id stored
        /// there. The core Insert and the UI Update both call it with the two ids they were given.
        /// </summary>
        public void UpdatePayeezyTransactionId(int nPatientBillPaymentId, int nPayeezyTransactionId, int nPayrixTransactionId)
        {
            const string strSql = "UPDATE PatientBillPayments SET PayeezyTransactionId = ?PayeezyTransactionId, PayrixTransactionId = ?PayrixTransactionId WHERE PatientBillPaymentId = ?PatientBillPaymentId;";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PayeezyTransactionId", nPayeezyTransactionId },
                { "?PayrixTransactionId", nPayrixTransactionId },
                { "?PatientBillPaymentId", nPatientBillPaymentId }
            };
            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Only the void transaction id is stored: amount, status and invoice totals are left
        /// alone, and no history row or edited flag is written.
        /// </summary>
        public void UpdatePayeezyVoidTransactionId(int nPatientBillPaymentId, int nPayeezyVoidTransactionId)
        {
            const string strSql = "UPDATE PatientBillPayments SET PayeezyVoidTransactionId = ?PayeezyVoidTransactionId WHERE PatientBillPaymentId = ?PatientBillPaymentId;";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PayeezyVoidTransactionId", nPayeezyVoidTransactionId },
                { "?PatientBillPaymentId", nPatientBillPaymentId }
            };
            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Same shape as UpdatePayeezyVoidTransactionId, for the PayrixVoidTransactionId column;
        /// nothing else on the row or invoice changes.
        /// </summary>
        public void UpdatePayrixVoidTransactionId(int nPatientBillPaymentId, int nPayrixVoidTransactionId)
        {
            const string strSql = "UPDATE PatientBillPayments SET PayrixVoidTransactionId = ?PayrixVoidTransactionId WHERE PatientBillPaymentId = ?PatientBillPaymentId;";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PayrixVoidTransactionId", nPayrixVoidTransactionId },
                { "?PatientBillPaymentId", nPatientBillPaymentId }
            };
            Client.Execute(strSql, parameters);
        }
        #endregion

        #region cherry
        /// <summary>
        /// Applies a Cherry status to the linked payment. PROCESSING and APPROVED keep it. FAIL,
        /// EXPIRED, CANCELLED and REFUNDED soft-delete it and recalculate the invoice. Any other
        /// status throws before anything is written. Matching ignores case.
        /// </summary>
        public void UpdateCherryStatus(int nCherryJaltaLioId, string strStatus)
        {
            // The row comes back whether or not it is already deleted, so a late status can still
            // be recorded on a payment that was removed earlier.
            DataRow dr = this.GetByCherryJaltaLioId(nCherryJaltaLioId);
            if (dr == null)
            {
                throw new Exception("Invoice payment not found.");
            }
            int nPatientBillPaymentId = Convert.ToInt32(dr["PatientBillPaymentId"]);
            bool bIsDeleted = Convert.ToInt32(dr["DeletedUserId"]) > 0;
            bool bSetAsDeletedInJaltaLio = false;
            // ToUpper is applied on each comparison, so any casing is accepted, but UpdateStatus
            // below stores the string exactly as it arrived; for example, 'approved' is stored in
            // lower case.
            if (strStatus.ToUpper() == "PROCESSING" || strStatus.ToUpper() == "APPROVED")
            {
                bSetAsDeletedInJaltaLio = false;
            }
            else if (strStatus.ToUpper() == "FAIL" || strStatus.ToUpper() == "EXPIRED" || strStatus.ToUpper() == "CANCELLED" || strStatus.ToUpper() == "REFUNDED")
            {
                bSetAsDeletedInJaltaLio = true;
            }
            else
            {
                throw new Exception("Unexpected payment status '" + strStatus + "'.");
            }

            // The status is stored even when the payment is already deleted, so the latest status
            // is always kept.
            this.UpdateStatus(nPatientBillPaymentId, strStatus);

            // Deleting only when the row is not already deleted keeps a repeated failure status
            // from reversing the payment twice.
            if (bSetAsDeletedInJaltaLio && !bIsDeleted)
            {
                // All values for the soft delete and its history row come from the stored payment,
                // not from the caller, so the history records what was actually saved.
                int nPatientBillId = Convert.ToInt32(dr["PatientBillId"]);
                DateTime dtPaymentDate = Convert.ToDateTime(dr["PaymentDate"]);
                int nPaymentTypeId = Convert.ToInt32(dr["PaymentTypeId"]);
                int nPaymentMethodId = Convert.ToInt32(dr["PaymentMethodId"]);
                double dAmount = Convert.ToDouble(dr["Amount"]);
                string strComments = Convert.ToString(dr["Comments"]);
                int nPatientMoneyGiftCertificateId = Convert.ToInt32(dr["PatientMoneyGiftCertificateId"]);
                int nBatchCheckId = Convert.ToInt32(dr["BatchCheckId"]);
                string strCareCreditTransactionId = Convert.ToString(dr["CareCreditTransactionId"]);

                // A processing id of -1 marks the history row written by this automatic delete.
                int nPaymentProcessingId = -1;

                // GetForPayment supplies the patient and invoice type that the delete needs for
                // its gift card and recalculation steps.
                DataRow drInvoice = Client.PatientBills.GetForPayment(nPatientBillId);
                int nPatientId = Convert.ToInt32(drInvoice["PatientId"]);
                int nInvoiceType = Convert.ToInt32(drInvoice["InvoiceType"]);

                string strComputerName = "";
                bool bAwardPointsForInsuranceInvoices = false;
                string strComputerUserName = "System";
                string strLoggedUserUsername = "Administrator";

                // By position, the empty strComputerName fills strMachineName, System fills
                // strComputerName and Administrator fills strComputerUserName of
                // DeleteAndRecalculateInvoice. That method does not run Restore, so the payment's
                // own method balance is not reversed here.
                this.DeleteAndRecalculateInvoice(nPatientBillPaymentId, dtPaymentDate, nPaymentTypeId, nPaymentMethodId, dAmount,
                    strComments, nPaymentProcessingId, nPatientMoneyGiftCertificateId, nBatchCheckId, strCareCreditTransactionId,
                    nPatientBillId, nInvoiceType, nPatientId, strComputerName, bAwardPointsForInsuranceInvoices, strComputerUserName,
                    strLoggedUserUsername);
            }
        }

        /// <summary>
        /// Looks up the payment by its Cherry id. When more than one row matches, GetDataRow
        /// decides which is returned.
        /// </summary>
        private DataRow GetByCherryJaltaLioId(int nCherryJaltaLioId)
        {
            const string strSql = @"SELECT PatientBillPaymentId, PatientBillId, PaymentDate, PaymentTypeId, Amount, PaymentMethodId, Comments, PatientMoneyGiftCertificateId, BatchCheckID, CareCreditTransactionId, DeletedUserId, PaymentStatus 
                        FROM PatientBillPayments
                        WHERE CherryJaltaLioId = ?CherryJaltaLioId";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                { "?CherryJaltaLioId", nCherryJaltaLioId }
            };
            return Client.GetDataRow(strSql, parameters);
        }

        private void UpdateStatus(int nPatientBillPaymentId, string strStatus)
        {
            // Writes only the status: no history row, no edited flag and no CreatedDate change,
            // unlike UpdatePaymentDateAndPaymentStatus.
            const string strSql = "UPDATE PatientBillPayments SET PaymentStatus = ?PaymentStatus WHERE PatientBillPaymentId = ?PatientBillPaymentId";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PaymentStatus", strStatus },
                { "?PatientBillPaymentId", nPatientBillPaymentId }
            };
            Client.Execute(strSql, parameters);
        }

        public DataSet GetCherryPaymentsInProcessing()
        {
            // Only rows with a link id above 0 are read, and deleted rows are not filtered out, so
            // a soft-deleted payment whose stored status is still Processing comes back too.
            const string strSql = "SELECT PatientBillPaymentId, CherryJaltaLioId, PaymentStatus FROM PatientBillPayments WHERE CherryJaltaLioId > 0 AND PaymentStatus = ?PaymentStatusProcessing";
            string strStatusProcessing = "PROCESSING";
            // Produces "Processing", which is the form stored for pending Cherry payments.
            strStatusProcessing = strStatusProcessing.Substring(0, 1).ToUpper() + strStatusProcessing.Substring(1).ToLower();
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?PaymentStatusProcessing", strStatusProcessing } };
            // tableNames gives the single result table the name PatientBillPayments.
            return Client.GetDataSet(strSql, parameters, tableNames: new string[] { "PatientBillPayments" });
        }
        #endregion

        #region batch payment
        /// <summary>
        /// Gathers the edit screen data for an existing payment: the row itself, CareCredit, the
        /// membership plan, gratuity details, balances and gift card figures.
        /// </summary>
        public DataSet GetToUpdate(int nPatientBillPaymentId, int nPatientId)
        {
            // nPatientId comes from the caller rather than from the invoice, and every
            // patient-level figure and patient lookup below uses it.
            DataRow drPatientBillPayment = Client.PatientBillPayments.GetById(nPatientBillPaymentId);
            int nPatientBillId = Convert.ToInt32(drPatientBillPayment["PatientBillId"]);
            // The payment's own card id feeds GiftCardRemainingAmount, the full balance of the
            // card this payment used.
            int nGiftCardId = Convert.ToInt32(drPatientBillPayment["patientmoneygiftcertificateid"]);

            DataSet dsResult = new DataSet();
            dsResult.AddDataTables(drPatientBillPayment, "PatientBillPayments");
            dsResult.AddDataTables(Client.PatientsCareCredit.GetByPatientId( nPatientId), "CareCredit");
            dsResult.AddDataTables(Client.PatientMembershipPlans.GetInfoById(BillQuoteFlags.Bill, nPatientBillId), "PatientMembershipPlans");

            int nGiftCardPaymentMethodId = Client.PaymentMethods.GetIdByLabel("Gift Card", "Gift Card");

            // fill out appended result set
            DataRow drInvoice = Client.PatientBills.GetForPayment(nPatientBillId);
            string strPatientBillName = Convert.ToString(drInvoice["BillName"]);
            int nInvoiceType = Convert.ToInt32(drInvoice["InvoiceType"]);
            int nInvoiceProviderId = Convert.ToInt32(drInvoice["ProviderId"]);
            int nInvoiceFacilityId = Convert.ToInt32(drInvoice["IncomeFacilityId"]);
            // Unlike GetToInsert, the invoice balance due is returned here, and the merchant
            // mapping flags and the BatchCheck table are not.
            double dInvoiceBalanceDue = Convert.ToDouble(drInvoice["BalanceDue"]);

            bool bInsuranceInvoiceHasProceduresOnly = false;
            if (nInvoiceType == 4 || nInvoiceType == 5)
            {
                bInsuranceInvoiceHasProceduresOnly = Client.PatientChargeDetail.InsuranceInvoicesHasProcedures(nPatientBillId, BillQuoteFlags.Bill);
            }

            // The stored split is returned as it is, one row per provider that has a tip;
            // providers without one do not appear, unlike GetToEditByPatientBillPaymentId, which
            // adds zero rows for the bill's eligible providers.
            DataTable dtGratuityDetails = Client.PatientBillPaymentGratuity.GetByPatientBillPaymentId(nPatientBillPaymentId);
            dsResult.AddDataTables(dtGratuityDetails, "GratuityDetails");

            bool bPatientLinkedToCherry = false;
            DataSet dsCherryPatient = Client.Cherry.GetCherryPatient(nPatientId);
            if (dsCherryPatient != null && dsCherryPatient.Tables.Count > 0 && dsCherryPatient.Tables[0].Rows.Count > 0)
            {
                bPatientLinkedToCherry = true;
            }

            // GiftCardsHasAvailableBalanceByPatientId comes from AreThereAvailableByPatientId
            // here, while GetToInsert fills the same property from GetAvailableBalanceByPatientId;
            // that balance is returned here separately as GiftCardAvailableBalance.
            var values = new
            {
                PatientCreditsBalance = Client.PatientCreditDetail.GetCreditBalance(nPatientId),
                PatientAwardPointsBalance = Client.PatientAwardPoints.GetAmountRemainingByPatientId(nPatientId),
                GiftCardsHasAvailableBalanceByPatientId = Client.GiftCards.AreThereAvailableByPatientId(nPatientId),
                GiftCardRemainingAmount = Client.GiftCards.GetFullBalanceById(nGiftCardId),
                GiftCardAvailableBalance = Client.GiftCards.GetAvailableBalanceByPatientId(nPatientId),
                HasPatientBillGiftCardBeenUsed = Client.PatientBillPayments.HasPatientBillGiftCardBeenUsed(nPatientBillId, nGiftCardPaymentMethodId),
                GiftCardsGetAmountByPatientBillId = Client.GiftCards.GetAmountByPatientBillId(nPatientBillId),
                GiftCardsGetBalanceByPatientBillId = Client.GiftCards.GetBalanceByPatientBillId(nPatientBillId),
                InvoiceTypeIsInsuranceAndHasProceduresOnly = bInsuranceInvoiceHasProceduresOnly,
                InvoiceHasProcedures = Client.PatientChargeDetail.HasProcedureItems(nPatientBillId, BillQuoteFlags.Bill),
                InvoiceHasProducts = Client.PatientChargeDetail.HasProductItems(nPatientBillId, BillQuoteFlags.Bill),
                InvoiceBalanceDue = dInvoiceBalanceDue,
                InvoiceName = strPatientBillName,
                InvoiceProviderId = nInvoiceProviderId,
                InvoiceFacilityId = nInvoiceFacilityId,
                PatientLinkedToCherry = bPatientLinkedToCherry
            };
            dsResult.AddDataTables(values.ToDataRow(), "Result");

            return dsResult;
        }

        /// <summary>
        /// Edits a payment by first undoing the old one's side effects through Restore, then saving
        /// the new values and applying the new side effects. The edit always goes ahead, even when
        /// Restore reported a failure (a return of 0); that failure only shows up in Message. The
        /// stored PatientInsuranceId is set to 0.
        /// </summary>
        public DataRow Update(int nPatientBillPaymentId, DateTime dtPaymentDate, int nPaymentTypeId, int nPaymentMethodId, string strPaymentMethod,
            double dAmount, string strComments, int nGiftCardId, int nBatchCheckId, int nPatientInsuranceId, int nCCPayment,
            string strCCPaymentId, string strCCPaymentOrderId, string strCCPaymentEmployeeId, int nPayeezyTransactionId, int nPayrixTransactionId,
            DataTable dtCreditsToApply, string strMachineName, bool bIncreaseGiftCardAmount,
            DataTable dtPatientBillPaymentDetails, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName,
            bool bPatientMembershipPlanSetAutoPay, double dChangeGiven, double dUnearnedIncome, double dGratuity, DataTable dtGratuityDetails, 
            string strCareCreditTransactionId, int nCherryJaltaLioId, string strPaymentStatus)
        {
            // The stored amount is read before Restore and the update, because the reversing claim
            // log entry and the gift card difference below both need the value being replaced.
            DataRow dr = Client.PatientBillPayments.GetById(nPatientBillPaymentId);
            int nPatientBillId = Convert.ToInt32(dr["PatientBillId"]);
            double dOldPaymentAmount = Convert.ToDouble(dr["Amount"]);

            // GetById is used here where Insert uses GetForPayment; only PatientId and InvoiceType
            // are read from it.
            DataRow drInvoice = Client.PatientBills.GetById(nPatientBillId);
            int nPatientId = Convert.ToInt32(drInvoice["PatientId"]);
            int nInvoiceType = Convert.ToInt32(drInvoice["InvoiceType"]);

            #region restore things first
            string strMessage = ""; // Will be used to send to UI to show messagem
            // Restore returns -1 when the old effects were reversed and 0 when they were not. That
            // value is written into PaymentProcessingID by the update below.
            int nPatientMoneyGiftCertificateId = Client.PatientBillPayments.Restore(nPatientBillPaymentId, strMachineName, bAwardPointsForInsuranceInvoices, out strMessage);
            #endregion

            #region update things
            // This overload rewrites every editable column, so each value passed here replaces the
            // stored one; WalnutJaltaLioId, the processor transaction ids, Refund and
            // InsurancePayment are not in its SET list and keep their values.
            Client.PatientBillPayments.Update(nPatientBillPaymentId, nPatientMoneyGiftCertificateId, nPatientBillId, dtPaymentDate, nPaymentTypeId, nPaymentMethodId,
                dAmount, strComments, nGiftCardId, nBatchCheckId, 0, nCCPayment, strCCPaymentId, strCCPaymentOrderId, strCCPaymentEmployeeId, dChangeGiven, dUnearnedIncome, dGratuity, 
                strCareCreditTransactionId, nCherryJaltaLioId, strPaymentStatus);

            // Gratuity rows are replaced rather than merged, so the table passed in must hold the
            // full new split.
            Client.PatientBillPaymentGratuity.DeleteByPatientBillPaymentId(nPatientBillPaymentId);
            Client.PatientBillPaymentGratuity.Insert(nPatientBillPaymentId, dtGratuityDetails);

            if (bPatientMembershipPlanSetAutoPay == true)
            {
                Client.PatientMembershipPlans.UpdateAsAutoPayFromPatientBillId(nPatientBillId);
            }

            Client.PatientBills.UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);
            Client.PatientBills.UpdateProjectedIncomeData(nPatientBillId);

            // The claim log gets a reversing entry for the old amount and a new entry, instead of
            // a single difference.
            Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, -dOldPaymentAmount, "Success", 0, "", "", "Payment", "");
            Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, dAmount, "Success", 0, "", "", "Payment", "");
            #endregion

            #region payment method specific
            // Same method handling as Insert, applied to the new values after Restore reversed the
            // old ones. For processors only the SecurePayNOW label is handled here; Credit Card
            // and the other card labels get no transaction linking on edit.
            if (strPaymentMethod == "Credit")
            {
                // For example, an edit to 60 with a gratuity of 5 against credits of 50 and 30
                // takes 50 from the first invoice and 15 from the second.
                double dTotalToApplyCredits = dAmount + dGratuity;
                foreach (DataRow drRow in dtCreditsToApply.Rows)
                {
                    int nCreditPatientBillId = Convert.ToInt32(drRow["PatientBillId"]);
                    double dCreditAmount = Convert.ToDouble(drRow["CreditAmount"]);
                    int nCreditPatientId = Convert.ToInt32(drRow["PatientId"]);

                    double dCreditToUse = dCreditAmount;
                    if (dTotalToApplyCredits < dCreditAmount)
                    {
                        dCreditToUse = dTotalToApplyCredits;
                    }

                    // When the old payment was also Credit, Restore has already removed its credit
                    // rows, so these rows replace them rather than adding to them.
                    Client.PatientCreditDetail.Insert(nPatientBillPaymentId, nCreditPatientBillId, -dCreditToUse, nPatientBillId, nPatientId);
                    Client.PatientBills.UpdateTotalPaidById(nCreditPatientBillId, nCreditPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);
                    Client.PatientBills.UpdateProjectedIncomeData(nCreditPatientBillId);

                    dTotalToApplyCredits -= dCreditToUse;
                    if (dTotalToApplyCredits <= 0)
                    {
                        break;
                    }
                }
            }
            else if (strPaymentMethod == "Award Points")
            {
                Client.PatientAwardPoints.UpdatePatientBillUsed(nPatientId, nPatientBillId, dAmount + dGratuity);
            }
            else if (strPaymentMethod == "Gift Card")
            {
                // nGiftCardId is the card chosen in the edit, which may differ from the card
                // Restore credited back, so switching cards moves the charge from one card to the
                // other.
                Client.GiftCards.UpdateBalance(nPatientId, nPatientBillId, (dAmount + dGratuity), Client.LoggedUserId, nGiftCardId, 0, 1);
            }
            else if (strPaymentMethod == "Other")
            {
                // Other does not have any special actions
            }
            else if (strPaymentMethod == "Batch")
            {
                // The chosen batch gets the new amount plus gratuity, while Restore took the old
                // sum off the payment's old batch, so moving a payment between batches moves its
                // total too.
                Client.BatchChecks.UpdateAmount(nBatchCheckId, (dAmount + dGratuity));
            }
            else if (strPaymentMethod == "Cash")
            {
                bool bAutoCloseCashDrawer = Client.GlobalSettings.GetAutoCloseCashDrawer();
                int nCashDrawerId = Client.CashDrawer.GetIdByStatus(bAutoCloseCashDrawer, strMachineName);
                Client.CashDrawer.Update(nCashDrawerId, 1, (dAmount + dGratuity), 0); // 1 in
            }
            else if (strPaymentMethod == "SecurePayNOW")
            {
                // Both ids are written; then only the transaction named by nPayeezyTransactionId
                // is pointed at this payment and invoice.
                Client.PatientBillPayments.UpdatePayeezyTransactionId(nPatientBillPaymentId, nPayeezyTransactionId, nPayrixTransactionId);
                Client.PayeezyTransactions.UpdatePatientBill(nPayeezyTransactionId, nPatientBillId, nPatientBillPaymentId);
            }
            #endregion

            #region special handling for specific invoice types
            if (nInvoiceType == 3)
            {
                if (bIncreaseGiftCardAmount == true)
                {
                    // increase gift card amount
                    double dAmountToIncrease = dAmount - dOldPaymentAmount;
                    // For example, an edit from 100 to 150 raises the card amount by 50, and an
                    // edit from 100 to 80 passes -20. Only the amount difference is used; the
                    // gratuity does not enter it.
                    Client.GiftCards.UpdateIncreaseAmount(nPatientBillId, nPatientId, dAmountToIncrease, 9, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
                }
            }
            else if (nInvoiceType == 4 || nInvoiceType == 5)
            {
                Client.PatientBillPaymentDetail.UpdateByPatientBillPaymentId(nPatientBillPaymentId, nPatientBillId, dtPatientBillPaymentDetails);
            }
            #endregion

            #region retrieve info from database
            // The invoice is re-read after all changes; unlike Insert's result, this one carries
            // no balance due.
            drInvoice = Client.PatientBills.GetById(nPatientBillId);
            var values = new
            {
                Message = strMessage,
                PaymentPreProcessingMode = Client.PaymentProcessingMgmt.GetStatusByPaymentType(PaymentProcessingMgmt.PaymentTypeAsInvoicePayment, strMachineName),
                InvoiceProjectedIncomeDate = drInvoice["ProjectedIncomeDate"],
                InvoiceProjectedIncomeAmount = drInvoice["ProjectedIncomeAmount"]
            };
            #endregion

            return values.ToDataRow("Result");
        }

        /// <summary>
        /// Overwrites every editable column and marks the row edited. CreatedDate is reset to now,
        /// so it holds the last edit time.
        /// </summary>
        public void Update(int nPatientBillPaymentId, int nPaymentProcessingId, int nPatientBillId, DateTime dtPaymentDate, int nPaymentTypeId, int nPaymentMethodId, double dAmount, string strComments,
            int nGiftCardId, int nBatchCheckId, int nPatientInsuranceId, int nCCPayment, string strCCPaymentId,
            string strCCPaymentOrderId, string strCCPaymentEmployeeId, double dChangeGiven, 
            double dUnearnedIncome, double dGratuity, string strCareCreditTransactionId, int nCherryJaltaLioId, string strPaymentStatus)
        {
            // UserId becomes the logged user, so the row shows its last editor. PatientBillId is
            // rewritten as well, and the UI Update passes back the invoice it read from the row.
            const string strSql = @"UPDATE PatientBillPayments SET PaymentProcessingID = ?paymentprocessingid, PatientBillId = ?patientbillid, PaymentDate = ?paymentdate, 
                                                PaymentTypeID = ?paymenttypeid, PaymentMethodID = ?paymentmethodid, Amount = ?amount,
                                                Comments = ?comments, UserId = ?userid, edited = 1, CreatedDate = NOW(), 
                                                patientmoneygiftcertificateid = ?patientmoneygiftcertificateid, batchcheckID=?batchcheckID,
                                                PatientInsuranceId=?PatientInsuranceId, CCPayment = ?CCPayment, CCPaymentID = ?CCPaymentID, 
                                                CCPaymentOrderID = ?CCPaymentOrderID, CCPaymentEmployeeID = ?CCPaymentEmployeeID, ChangeGiven = ?ChangeGiven, UnearnedIncome = ?UnearnedIncome, Gratuity = ?Gratuity, CareCreditTransactionId = ?CareCreditTransactionId,
                                                CherryJaltaLioId = ?CherryJaltaLioId, PaymentStatus = ?PaymentStatus
                                            WHERE PatientBillPaymentId=?patientbillpaymentid;";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                { "?paymentprocessingid", nPaymentProcessingId },
                { "?patientbillid", nPatientBillId },
                { "?paymentdate", dtPaymentDate },
                { "?paymenttypeid", nPaymentTypeId },
                { "?paymentmethodid", nPaymentMethodId },
                { "?amount", dAmount },
                { "?comments", strComments },
                { "?userid", Client.LoggedUserId },
                { "?patientmoneygiftcertificateid", nGiftCardId },
                { "?patientbillpaymentid", nPatientBillPaymentId },
                { "?batchcheckID", nBatchCheckId },
                { "?PatientInsuranceId", nPatientInsuranceId },
                { "?CCPayment", nCCPayment },
                { "?CCPaymentID", strCCPaymentId },
                { "?CCPaymentOrderID", strCCPaymentOrderId },
                { "?CCPaymentEmployeeID", strCCPaymentEmployeeId },
                { "?ChangeGiven", dChangeGiven },
                { "?UnearnedIncome", dUnearnedIncome },
                { "?Gratuity", dGratuity },
                { "?CareCreditTransactionId", strCareCreditTransactionId },
                { "?CherryJaltaLioId", nCherryJaltaLioId },
                { "?PaymentStatus", strPaymentStatus }
            };
            Client.Execute(strSql, parameters);

            // History gets the values passed in, not a fresh read of the row, so it matches what
            // was just written.
            Client.PatientBillPaymentsHistory.Insert(nPatientBillPaymentId, nPaymentProcessingId, nPatientBillId, dtPaymentDate, nPaymentTypeId, nPaymentMethodId, dAmount, strComments, nGiftCardId, nBatchCheckId, strCareCreditTransactionId);
        }

        /// <summary>
        /// Short edit used for insurance write-offs. Type, method and gift card are written as 0 in
        /// history.
        /// </summary>
        public void Update(int nPatientBillPaymentId, int nPatientBillId, DateTime dtPaymentDate, double dAmount, string strComments, int nPatientInsuranceId)
        {
            // Type, method, comments, gift card and batch columns are not changed on the row;
            // strComments is written only to the history row.
            const string strSql = "UPDATE PatientBillPayments SET PatientBillId = ?patientbillid, PaymentDate = ?paymentdate, Amount = ?amount, UserId = ?userid, edited = 1, PatientInsuranceId=?PatientInsuranceId WHERE PatientBillPaymentId=?patientbillpaymentid;";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                { "?patientbillid", nPatientBillId },
                { "?paymentdate", dtPaymentDate },
                { "?amount", dAmount },
                { "?userid", Client.LoggedUserId },
                { "?patientbillpaymentid", nPatientBillPaymentId },
                { "?PatientInsuranceId", nPatientInsuranceId }
            };
            Client.Execute(strSql, parameters);

            Client.PatientBillPaymentsHistory.Insert(nPatientBillPaymentId, 0, nPatientBillId, dtPaymentDate, 0, 0, dAmount, strComments, 0, 0, "");
        }

        /// <summary>
        /// Edit for insurance payments, including check date and number. The batch check is left
        /// unchanged.
        /// </summary>
        public void Update(int nPatientBillPaymentId, int nPatientBillId, DateTime dtPaymentDate, double dAmount, string strComments, int nPatientInsuranceId, DateTime dtCheckDate, string strCheckNumber, int nPaymentMethod)
        {
            // Comments again reach history only. The method id goes to a column named
            // PaymentMethod, separate from the PaymentMethodID column that other overloads set.
            const string strSql = "UPDATE PatientBillPayments SET PatientBillId = ?patientbillid, PaymentDate = ?paymentdate, Amount = ?amount, UserId = ?userid, edited = 1, PatientInsuranceId=?PatientInsuranceId, CheckDate=?CheckDate, CheckNumber=?CheckNumber, PaymentMethod = ?PaymentMethod WHERE PatientBillPaymentId = ?patientbillpaymentid;";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patientbillid", nPatientBillId },
                { "?paymentdate", dtPaymentDate },
                { "?amount", dAmount },
                { "?userid", Client.LoggedUserId },
                { "?patientbillpaymentid", nPatientBillPaymentId },
                { "?PatientInsuranceId", nPatientInsuranceId },
                { "?CheckDate", dtCheckDate },
                { "?CheckNumber", strCheckNumber },
                { "?PaymentMethod", nPaymentMethod }
            };
            Client.Execute(strSql, parameters);

            // History records type, method, gift card and batch as 0 whatever the row holds.
            Client.PatientBillPaymentsHistory.Insert(nPatientBillPaymentId, 0, nPatientBillId, dtPaymentDate, 0, 0, dAmount, strComments, 0, 0, "");
        }

        /// <summary>
        /// Same as the overload above but also sets the batch check. It does not set the edited
        /// flag.
        /// </summary>
        public void Update(int nPatientBillPaymentId, int nPatientBillId, DateTime dtPaymentDate, double dAmount, string strComments, int nBatchCheckId, int nPatientInsuranceId, DateTime dtCheckDate, string strCheckNumber, int nPaymentMethod)
        {
            // UpdateInsurancePayment uses this overload only when adding a payment, where the row
            // is still the blank one created by GetToInsertInsurancePayment.
            const string strSql = "UPDATE PatientBillPayments SET PatientBillId = ?patientbillid, PaymentDate = ?paymentdate, Amount = ?amount, UserId = ?userid, batchcheckID=?batchcheckID, PatientInsuranceId=?PatientInsuranceId, CheckDate=?CheckDate, CheckNumber=?CheckNumber, PaymentMethod = ?PaymentMethod WHERE PatientBillPaymentId = ?patientbillpaymentid;";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patientbillid", nPatientBillId },
                { "?paymentdate", dtPaymentDate },
                { "?amount", dAmount },
                { "?userid", Client.LoggedUserId },
                { "?patientbillpaymentid", nPatientBillPaymentId },
                { "?batchcheckID", nBatchCheckId },
                { "?PatientInsuranceId", nPatientInsuranceId },
                { "?CheckDate", dtCheckDate },
                { "?CheckNumber", strCheckNumber },
                { "?PaymentMethod", nPaymentMethod }
            };
            Client.Execute(strSql, parameters);

            // Unlike the overload above, history here carries the batch check id.
            Client.PatientBillPaymentsHistory.Insert(nPatientBillPaymentId, 0, nPatientBillId, dtPaymentDate, 0, 0, dAmount, strComments, 0, nBatchCheckId, "");
        }

        /// <summary>
        /// Saves an insurance payment and keeps batch check totals in step with it. bAddingPayment
        /// is true for the first save of a freshly created row and false for later edits.
        /// </summary>
        public DataRow UpdateInsurancePayment(int nPatientBillPaymentId, bool bAddingPayment,
            DateTime dtPaymentDate, DateTime dtCheckDate, string strCheckNumber, double dAmount,
            int nPatientInsuranceId, int nPaymentMethodId, DataTable dtPatientBillPaymentDetails,
            bool? bUpdatePatientBillAsBillToPatient, bool bWasOKClicked, int nCurrentBatchCheckIdOpened,
            bool bAwardPointsForInsuranceInvoices)
        {
            // The stored amount is read before any change, because both the batch check difference
            // and the reversing claim log entry need it.
            DataRow drPatientBillPayment = Client.PatientBillPayments.GetById(nPatientBillPaymentId);

            int nPatientBillId = Convert.ToInt32(drPatientBillPayment["PatientBillId"]);
            double dOldPaymentAmount = Convert.ToDouble(drPatientBillPayment["Amount"]);

            DataRow drInvoice = Client.PatientBills.GetById(nPatientBillId);
            int nPatientId = Convert.ToInt32(drInvoice["PatientId"]);

            // A null flag leaves the invoice's bill-to-patient setting alone; true or false
            // overwrites it.
            if (bUpdatePatientBillAsBillToPatient.HasValue)
            {
                Client.PatientBills.UpdateBillToPatientById(nPatientBillId, bUpdatePatientBillAsBillToPatient.Value, bAwardPointsForInsuranceInvoices);
            }

            // Detail rows for items no longer on the invoice are removed first. The old detail
            // snapshot therefore only holds current items when it is compared for the claim log.
            Client.PatientBillPaymentDetail.DeleteForNonExistingBillItems(nPatientBillPaymentId);
            DataTable dtOldDetails = Client.PatientBillPaymentDetail.GetAllByPatientBillPaymentId(nPatientBillPaymentId);
            // Each row goes to InsertUpdate with its charge line and this payment; lines missing
            // from the table are not touched here, apart from the ones already removed above.
            foreach (DataRow drRow in dtPatientBillPaymentDetails.Rows)
            {
                int nPatientChargeDetailId = Convert.ToInt32(drRow["PatientChargeDetailId"]);
                double dAllowed = Convert.ToDouble(drRow["Allowed"]);
                double dDiscount = Convert.ToDouble(drRow["Discount"]);
                double dDeductible = Convert.ToDouble(drRow["Deductible"]);
                double dCopay = Convert.ToDouble(drRow["Copay"]);
                double dCoinsurance = Convert.ToDouble(drRow["CoInsurance"]);

                double dPayment = Convert.ToDouble(drRow["Payment"]);
                double dAdjust = Convert.ToDouble(drRow["Adjust"]);

                Client.PatientBillPaymentDetail.InsertUpdate(nPatientBillId, nPatientChargeDetailId, nPatientBillPaymentId, dAllowed, dPayment, dAdjust, dDiscount, dDeductible, dCopay, dCoinsurance);
            }

            // nBatchCheckIdToUse stays 0 unless the condition below holds, and 0 means the payment
            // is put on no batch.
            int nBatchCheckIdToUse = 0;
            int nPatientInsuranceIdInOpenBatchCheck = 0;
            // Same lookup as GetToInsertInsurancePayment: the open batch check's plan is mapped to
            // this patient's insurance.
            if (nCurrentBatchCheckIdOpened > 0)
            {
                int nCurrentBatchCheckInsurancePlanId = Client.BatchChecks.GetInsurancePlanIdById(nCurrentBatchCheckIdOpened);
                nPatientInsuranceIdInOpenBatchCheck = Client.PatientInsurance.GetIdByPatientId(nPatientId, nCurrentBatchCheckInsurancePlanId);
            }

            // The open batch check is used only when the user confirmed with OK and the chosen
            // insurance is the one tied to that batch.
            if ((nPatientInsuranceId > 0) && (nPatientInsuranceIdInOpenBatchCheck > 0) && (nPatientInsuranceId == nPatientInsuranceIdInOpenBatchCheck) && (bWasOKClicked))
            {
                nBatchCheckIdToUse = nCurrentBatchCheckIdOpened;
            }

            if (bAddingPayment)
            {
                // On a first save the row goes straight onto the batch, and the full amount is
                // added to the batch below.
                Client.PatientBillPayments.Update(nPatientBillPaymentId, nPatientBillId, dtPaymentDate, dAmount, "", nBatchCheckIdToUse, nPatientInsuranceId, dtCheckDate, strCheckNumber, nPaymentMethodId);

                // The order is discount, invoice totals, total paid, projected income, then the
                // claim log; the edit branch below keeps the same order.
                Client.PatientChargeDetail.UpdateTotalDiscountByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);
                Client.PatientBills.UpdateTotals(nPatientBillId, BillQuoteFlags.Bill);

                Client.PatientBills.UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);
                Client.PatientBills.UpdateProjectedIncomeData(nPatientBillId);

                Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, dAmount, "Success", 0, "", "", "Payment", "");
                // Both the snapshot taken before the detail save and the new rows go to the claim
                // log helper, together with the chosen insurance and bAddingPayment.
                Client.PatientBillPaymentDetail.InsertPatientBillsClaimProcessingNewValues(nPatientBillId, dtOldDetails, dtPatientBillPaymentDetails, nPatientInsuranceId, bAddingPayment);

                if (nBatchCheckIdToUse > 0)
                {
                    Client.BatchChecks.UpdateAmount(nBatchCheckIdToUse, dAmount);
                }
            }
            else
            {
                // On an edit there are four cases. With no previous batch, the payment may join
                // the open batch. With the same insurance, the batch gets the difference, or the
                // old amount is removed when not confirmed. With a different insurance, the old
                // amount is removed from the old batch and the new amount may go onto the open
                // batch.
                int nOldBatchCheckIdUsed = Client.BatchChecks.GetIdByPatientBillPaymentId(nPatientBillPaymentId);
                // The old batch is found from the batch checks side through
                // GetIdByPatientBillPaymentId, not from the row's BatchCheckId column.
                if (nOldBatchCheckIdUsed <= 0)
                {
                    // old payment was only insurance payment
                    if (nBatchCheckIdToUse > 0)
                    {
                        // For example, a payment of 120 that had no batch and now matches the open
                        // one adds 120 to it and is linked to that batch.
                        Client.BatchChecks.UpdateAmount(nBatchCheckIdToUse, dAmount);
                        Client.PatientBillPayments.UpdateBatchCheckId(nPatientBillPaymentId, nBatchCheckIdToUse);
                    }
                }
                else
                {
                    int nOldBatchCheckInsurancePlanId = Client.BatchChecks.GetInsurancePlanIdById(nOldBatchCheckIdUsed);
                    // The old batch's plan is turned back into this patient's insurance so it can
                    // be compared with the chosen insurance.
                    int nOldPatientInsuranceIdUsed = Client.PatientInsurance.GetIdByPatientId(nPatientId, nOldBatchCheckInsurancePlanId);
                    if (nPatientInsuranceId == nOldPatientInsuranceIdUsed)
                    {
                        // old payment and current selected are the same
                        if (bWasOKClicked)
                        {
                            // The batch gets only the change. For example, an old amount of 200
                            // and a new one of 250 adds 50.
                            Client.BatchChecks.UpdateAmount(nOldBatchCheckIdUsed, (dAmount - dOldPaymentAmount));
                        }
                        else
                        {
                            // removed amount from batch check totals
                            Client.BatchChecks.UpdateAmount(nOldBatchCheckIdUsed, (-dOldPaymentAmount));
                            // For example, with an old amount of 200 and no OK, the batch loses
                            // 200 and the payment's link is cleared.
                            Client.PatientBillPayments.UpdateBatchCheckId(nPatientBillPaymentId, 0);
                        }
                    }
                    else
                    {
                        // old payment and current selected are NOT the same, so handles the old insurance plan
                        Client.BatchChecks.UpdateAmount(nOldBatchCheckIdUsed, (-dOldPaymentAmount));
                        Client.PatientBillPayments.UpdateBatchCheckId(nPatientBillPaymentId, 0);
                        // and then sets the new insurance plan selection
                        if (nBatchCheckIdToUse > 0)
                        {
                            Client.BatchChecks.UpdateAmount(nBatchCheckIdToUse, dAmount);
                            Client.PatientBillPayments.UpdateBatchCheckId(nPatientBillPaymentId, nBatchCheckIdToUse);
                        }
                    }
                }

                // This overload leaves BatchCheckId alone, because it was already set by the
                // branch above.
                Client.PatientBillPayments.Update(nPatientBillPaymentId, nPatientBillId, dtPaymentDate, dAmount, "", nPatientInsuranceId, dtCheckDate, strCheckNumber, nPaymentMethodId);

                Client.PatientChargeDetail.UpdateTotalDiscountByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);
                Client.PatientBills.UpdateTotals(nPatientBillId, BillQuoteFlags.Bill);

                Client.PatientBills.UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);
                Client.PatientBills.UpdateProjectedIncomeData(nPatientBillId);

                Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, -dOldPaymentAmount, "Success", 0, "", "", "Payment", "");
                // Reversing entry then new entry, as in Update: an edit from 75 to 90 logs -75 and
                // then 90.
                Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, dAmount, "Success", 0, "", "", "Payment", "");
                Client.PatientBillPaymentDetail.InsertPatientBillsClaimProcessingNewValues(nPatientBillId, dtOldDetails, dtPatientBillPaymentDetails, nPatientInsuranceId, bAddingPayment);
            }

            drInvoice = Client.PatientBills.GetById(nPatientBillId);
            var values = new
            {
                InvoiceProjectedIncomeDate = drInvoice["ProjectedIncomeDate"],
                InvoiceProjectedIncomeAmount = drInvoice["ProjectedIncomeAmount"]
            };
            return values.ToDataRow("Result");
        }

        /// <summary>
        /// Each of these small edits resets CreatedDate and writes a history snapshot taken from
        /// the stored row.
        /// </summary>
        public void UpdateComments(int nPatientBillPaymentId, string strComments)
        {
            const string strSql = "UPDATE PatientBillPayments SET Comments = ?Comments, edited = 1, CreatedDate = NOW() WHERE PatientBillPaymentId = ?PatientBillPaymentId";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?Comments", strComments },
                { "?PatientBillPaymentId", nPatientBillPaymentId }
            };
            Client.Execute(strSql, parameters);

            Client.PatientBillPaymentsHistory.InsertByPatientBillPaymentId(nPatientBillPaymentId);
        }

        public void UpdatePaymentDateAndPaymentStatus(int nPatientBillPaymentId, DateTime dtPaymentDate, string strPaymentStatus)
        {
            // Unlike UpdateStatus, this marks the row edited, resets CreatedDate and writes
            // history; UpdateWalnutPayment uses it when a bill completes.
            const string strSql = "UPDATE PatientBillPayments SET PaymentDate = ?PaymentDate, PaymentStatus = ?PaymentStatus, edited = 1, CreatedDate = NOW() WHERE PatientBillPaymentId = ?PatientBillPaymentId";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PaymentDate", dtPaymentDate },
                { "?PaymentStatus", strPaymentStatus },
                { "?PatientBillPaymentId", nPatientBillPaymentId }
            };
            Client.Execute(strSql, parameters);

            Client.PatientBillPaymentsHistory.InsertByPatientBillPaymentId(nPatientBillPaymentId);
        }

        public void UpdateAmountPaymentStatusAndComments(int nPatientBillPaymentId, double dAmount, string strPaymentStatus, string strComments)
        {
            // The expiry and cancel paths for WalnutJaltaLioId payments call this with an amount
            // of 0, so the stored amount stops counting toward the invoice's paid total once it is
            // recalculated.
            const string strSql = "UPDATE PatientBillPayments SET Amount = ?Amount, PaymentStatus = ?PaymentStatus, Comments = ?Comments, edited = 1, CreatedDate = NOW() WHERE PatientBillPaymentId = ?PatientBillPaymentId";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?Amount", dAmount },
                { "?PaymentStatus", strPaymentStatus },
                { "?Comments", strComments },
                { "?PatientBillPaymentId", nPatientBillPaymentId }
            };
            Client.Execute(strSql, parameters);

            Client.PatientBillPaymentsHistory.InsertByPatientBillPaymentId(nPatientBillPaymentId);
        }

        /// <summary>
        /// Deletes a payment from the UI. The old side effects are reversed first. When that fails,
        /// for example because no cash drawer is open, nothing is deleted and the returned Message
        /// explains why.
        /// </summary>
        public DataRow Delete(
            int nPatientBillPaymentId,
            string strMachineName,
            bool bAwardPointsForInsuranceInvoices,
            string strComputerName,
            string strComputerUserName
        )
        {
            bool bDeleted = false;

            // Every value for the soft delete and its history is read before Restore runs, because
            // Restore reverses balances from this same row.
            DataRow dr = Client.PatientBillPayments.GetById(nPatientBillPaymentId);
            int nPatientBillId = Convert.ToInt32(dr["PatientBillId"]);
            DateTime dtPaymentDate = Convert.ToDateTime(dr["PaymentDate"]);
            int nPaymentTypeId = Convert.ToInt32(dr["PaymentTypeId"]);
            int nPaymentMethodId = Convert.ToInt32(dr["PaymentMethodId"]);
            double dAmount = Convert.ToDouble(dr["Amount"]);
            string strComments = Convert.ToString(dr["Comments"]);
            int nPatientMoneyGiftCertificateId = Convert.ToInt32(dr["PatientMoneyGiftCertificateId"]);
            int nBatchCheckId = Convert.ToInt32(dr["BatchCheckId"]);
            string strCareCreditTransactionId = Convert.ToString(dr["CareCreditTransactionId"]);

            DataRow drInvoice = Client.PatientBills.GetForPayment(nPatientBillId);
            int nPatientId = Convert.ToInt32(drInvoice["PatientId"]);
            int nInvoiceType = Convert.ToInt32(drInvoice["InvoiceType"]);

            string strDeleteMessage = "";
            // Restore reverses the method balance, gratuity included, before anything is deleted,
            // and its -1 is passed on as the processing id of the delete's history row.
            int nPatientMoneyGiftCertificateIdToUse = Client.PatientBillPayments.Restore(nPatientBillPaymentId, strMachineName, bAwardPointsForInsuranceInvoices, out strDeleteMessage);
            // Restore returns 0 when it could not reverse the payment.
            if (nPatientMoneyGiftCertificateIdToUse == 0) // Failed to restore
            {
                // When Restore gave a reason, such as no open cash drawer, the failure sentence
                // follows it after a blank line; otherwise it stands alone.
                if (strDeleteMessage != "")
                {
                    strDeleteMessage += Environment.NewLine + Environment.NewLine;
                }
                strDeleteMessage += "Payment was NOT deleted successfully.";
            }
            else
            {
                // This resolves to the private Delete, which also takes linked rows off batch
                // checks, deletes refunds of this payment and, on gift card sale invoices, lowers
                // the cards' remaining amount.
                Client.PatientBillPayments.Delete(nPatientBillPaymentId, nPatientMoneyGiftCertificateIdToUse, nPatientBillId, nInvoiceType, nPatientId, dtPaymentDate, nPaymentTypeId, nPaymentMethodId, dAmount, strComments, nPatientMoneyGiftCertificateId, nBatchCheckId, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName, strCareCreditTransactionId);

                // Insurance invoices have their discount recalculated before the totals, in the
                // same order as DeleteAndRecalculateInvoice.
                if ((nInvoiceType == 4) || (nInvoiceType == 5))
                {
                    Client.PatientChargeDetail.UpdateTotalDiscountByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);
                }
                Client.PatientBills.UpdateTotals(nPatientBillId, BillQuoteFlags.Bill);

                Client.PatientBills.UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);
                Client.PatientBills.UpdateProjectedIncomeData(nPatientBillId);

                // The claim log entry here uses the payment's positive amount.
                Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, dAmount, "Success", 0, "", "", "Payment", "");

                bDeleted = true;
            }

            // The invoice is re-read whether or not the delete went ahead, so the result's
            // projected income is current either way.
            dr = Client.PatientBills.GetForPayment(nPatientBillId);
            var values = new
            {
                Deleted = bDeleted,
                Message = strDeleteMessage,
                InvoiceProjectedIncomeDate = dr["ProjectedIncomeDate"],
                InvoiceProjectedIncomeAmount = dr["ProjectedIncomeAmount"]
            };
            return values.ToDataRow("Result");
        }

        /// <summary>
        /// Removes the payment and its detail and adjustment rows for good, with no history entry
        /// and no balance changes.
        /// </summary>
        public void Delete(int nPatientBillPaymentId)
        {
            // Gratuity, credit and write-off detail rows of the payment are not among the tables
            // cleared here.
            const string strSql = @"DELETE FROM PatientBillPayments WHERE PatientBillPaymentId = ?patientbillpaymentid; 
                             DELETE FROM PatientBillPaymentDetail WHERE PatientBillPaymentId = ?patientbillpaymentid; 
                             DELETE FROM PatientBillPaymentDetailAdjustments WHERE PatientBillPaymentId = ?patientbillpaymentid;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?patientbillpaymentid", nPatientBillPaymentId } };
            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Soft delete: the row is stamped with the deleting user and time and stays in the table.
        /// Queries exclude it by DeletedUserId.
        /// </summary>
        public void Delete(int nPatientBillPaymentId, int nPaymentProcessingId, int nPatientBillId, DateTime dtPaymentDate, int nPaymentTypeId, int nPaymentMethodId, double dAmount, string strComments,
            int nGiftCardId, int nBatchCheckId, string strCareCreditTransactionId)
        {
            // DeletedDate is the server time. The amount is written to history exactly as passed;
            // the private Delete passes it negated.
            const string strSql = "UPDATE PatientBillPayments SET DeletedUserId = ?deleteduserid, DeletedDate = NOW() WHERE PatientBillPaymentId = ?patientbillpaymentid;";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?deleteduserid", Client.LoggedUserId },
                { "?patientbillpaymentid", nPatientBillPaymentId }
            };
            Client.Execute(strSql, parameters);

            Client.PatientBillPaymentsHistory.Insert(nPatientBillPaymentId, nPaymentProcessingId, nPatientBillId, dtPaymentDate, nPaymentTypeId, nPaymentMethodId, dAmount, strComments, nGiftCardId, nBatchCheckId, strCareCreditTransactionId);
        }

        /// <summary>
        /// Soft-deletes a payment and everything that hangs off it. That covers batch rows linked
        /// to it as original, its refunds (with their gift card and credit effects), and, on gift
        /// card sale invoices, the card's remaining amount.
        /// </summary>
        private void Delete(
            int nPatientBillPaymentID,
            int nPaymentProcessingID,
            int nPatientBillID,
            int nInvoiceType,
            int nPatientId,
            DateTime dtPaymentDate,
            int nPaymentTypeID,
            int nPaymentMethodID,
            double dAmount,
            string strComments,
            int nGiftCardId,
            int nBatchCheckID,
            bool bAwardPointsForInsuranceInvoices,
            string strComputerName,
            string strComputerUserName,
            string strCareCreditTransactionId
        )
        {
            // History records the deleted amount as negative.
            Client.PatientBillPayments.Delete(nPatientBillPaymentID, nPaymentProcessingID, nPatientBillID, dtPaymentDate, nPaymentTypeID, nPaymentMethodID, -dAmount, strComments, nGiftCardId, nBatchCheckID, strCareCreditTransactionId);
            DataSet dsRead = Client.PatientBillPayments.GetByIdOriginalForBatchPayments(nPatientBillPaymentID);
            // Columns come from GetByIdOriginalForBatchPayments: 1 is BatchCheckId, 2 is Amount
            // and 3 is refund. Both branches take the stored amount off the batch.
            foreach (DataRow drRow in dsRead.Tables[0].Rows)
            {
                int nBatchId = Convert.ToInt32(drRow[1]);
                double dAmountToUpdate = Convert.ToDouble(drRow[2]);
                if (Convert.ToInt32(drRow[3]) > 0)
                { // refund
                    // For example, a refund of this payment stored as -30 on a batch passes 30,
                    // raising the batch back, while a linked payment of 30 passes -30.
                    Client.BatchChecks.UpdateAmount(nBatchId, -dAmountToUpdate);
                }
                else
                { // payment
                    Client.BatchChecks.UpdateAmount(nBatchId, -dAmountToUpdate);
                }
            }
            dsRead.Clear();
            // The DataSet is cleared and disposed before the variable is reused for the refund
            // query.
            dsRead.Dispose();
            dsRead = null;

            dsRead = Client.PatientBillPayments.GetByIdOriginalForRefunds(nPatientBillPaymentID);
            // Rows come from SELECT *, so the numeric indexes depend on the physical column order
            // of PatientBillPayments. Reordering the table's columns changes what is read.
            foreach (DataRow drRow in dsRead.Tables[0].Rows)
            {
                // This calls the private DeleteRefund, which also puts refunded stock back and, on
                // gift card invoices, releases cards. By position, index 15 fills the processing
                // id, 20 the gift card id and 23 the original-payment slot, and the batch check is
                // passed as 0.
                Client.PatientBillPayments.DeleteRefund(Convert.ToInt32(drRow[0]), Convert.ToInt32(drRow[15]), Convert.ToInt32(drRow[1]), Convert.ToDateTime(drRow[2]), Convert.ToInt32(drRow[3])
                    , Convert.ToInt32(drRow[4]), Convert.ToDouble(drRow[5]), Convert.ToString(drRow[8]), Convert.ToInt32(drRow[20]), Convert.ToInt32(drRow[23]), 0, strComputerName, strComputerUserName, Convert.ToString(drRow["CareCreditTransactionId"]));

                // A refund is credited back to its card only when the value passed as its card id
                // above is greater than 0 and index 24 is 0.
                if ((Convert.ToInt32(drRow[20]) > 0) && (Convert.ToInt32(drRow[24]) == 0))
                {
                    Client.GiftCards.UpdateBalance(nPatientId, nPatientBillID, Convert.ToDouble(drRow[5]), Convert.ToInt32(drRow[9]), Convert.ToInt32(drRow[20]), 1, 1);
                }

                // Each refund's credit rows are removed, and the invoice at index 1, the value
                // also passed as the refund's invoice, has its totals and total paid recalculated.
                Client.PatientCreditDetail.DeleteByPatientBillPaymentId(Convert.ToInt32(drRow[0]), bAwardPointsForInsuranceInvoices);
                Client.PatientBills.UpdateTotals(Convert.ToInt32(drRow[1]), BillQuoteFlags.Bill);
                Client.PatientBills.UpdateTotalPaidById(Convert.ToInt32(drRow[1]), Client.PatientBills.GetPatientIdById(Convert.ToInt32(drRow[1])), BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);
            }
            dsRead.Clear();
            dsRead.Dispose();
            dsRead = null;

            // On gift card sale invoices, deleting the payment lowers the remaining amount of the
            // cards that were sold.
            if (nInvoiceType == 3)
            {
                Client.GiftCards.UpdateReduceRemainingAmount(nPatientBillID, nPatientId, dAmount, 8);
            }
        }

        /// <summary>
        /// Soft-deletes a payment without running Restore, then recalculates the invoice. Callers
        /// must already have reversed, or chosen not to reverse, the method balances.
        /// </summary>
        public void DeleteAndRecalculateInvoice(
            int nPatientBillPaymentId,
            DateTime dtPaymentDate,
            int nPaymentTypeId,
            int nPaymentMethodId,
            double dAmount,
            string strComments,
            int nPaymentProcessingId,
            int nGiftCardId,
            int nBatchCheckId,
            string strCareCreditTransactionId,
            int nPatientBillId,
            int nInvoiceType,
            int nPatientId,
            string strMachineName,
            bool bAwardPointsForInsuranceInvoices,
            string strComputerName,
            string strComputerUserName
        )
        {
            // delete payment
            Client.PatientBillPayments.Delete(nPatientBillPaymentId, nPaymentProcessingId, nPatientBillId, nInvoiceType, nPatientId, dtPaymentDate, nPaymentTypeId, nPaymentMethodId, dAmount,
                strComments, nGiftCardId, nBatchCheckId, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName,
                strCareCreditTransactionId);

            // recalculate
            if (nInvoiceType == 4 || nInvoiceType == 5)
            {
                Client.PatientChargeDetail.UpdateTotalDiscountByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);
            }
            Client.PatientBills.UpdateTotals(nPatientBillId, BillQuoteFlags.Bill);

            Client.PatientBills.UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);
            Client.PatientBills.UpdateProjectedIncomeData(nPatientBillId);
            // The claim log receives the positive stored amount, as the UI Delete does.
            Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, dAmount, "Success", 0, "", "", "Payment", "");
        }

        /// <summary>
        /// Rows whose original is the given payment and that sit on a batch check. The column order
        /// is relied on by index in Delete.
        /// </summary>
        public DataSet GetByIdOriginalForBatchPayments(int nPatientBillPaymentIdOriginal)
        {
            const string strSql = "SELECT PatientBillPaymentId, BatchCheckId, Amount, refund FROM PatientBillPayments WHERE DeletedUserId = 0 AND PatientBillPaymentIdOriginal = ?PatientBillPaymentIdOriginal AND BatchCheckId > 0;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?PatientBillPaymentIdOriginal", nPatientBillPaymentIdOriginal } };
            return Client.GetDataSet(strSql, parameters);
        }

        public DataSet GetByIdOriginalForRefunds(int nPatientBillPaymentIdOriginal)
        {
            // Every live row naming this payment as its original comes back, which covers its
            // refunds; the private Delete reads these rows by column position.
            const string strSql = "SELECT * FROM PatientBillPayments WHERE PatientBillPaymentIdOriginal = ?PatientBillPaymentIdOriginal AND DeletedUserId = 0;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?PatientBillPaymentIdOriginal", nPatientBillPaymentIdOriginal } };
            return Client.GetDataSet(strSql, parameters);
        }

        /// <summary>
        /// WriteOffAmount is 0 when a new write-off is being entered (id 0 or below) or when the
        /// row is missing.
        /// </summary>
        public DataSet GetToInsertUpdateInsuranceWriteOff(int nPatientBillPaymentId, int nPatientBillId, int nPatientId)
        {
            double dAmount = 0;
            if (nPatientBillPaymentId > 0)
            {
                DataRow drPatientBillPayment = Client.PatientBillPayments.GetById(nPatientBillPaymentId);
                if (drPatientBillPayment != null)
                {
                    dAmount = Convert.ToDouble(drPatientBillPayment["Amount"]);
                }
            }

            var values = new
            {
                WriteOffAmount = dAmount
            };

            DataSet dsResult = new DataSet();
            // The amount sits in a table named PatientBillPayments, although that table holds only
            // WriteOffAmount.
            dsResult.AddDataTables(values.ToDataRow(), "PatientBillPayments");
            dsResult.AddDataTables(Client.PatientInsurance.GetBalances(nPatientId, nPatientBillId), "InsuranceBalances");
            dsResult.AddDataTables(Client.PatientBills.GetWriteOffItems(nPatientId, nPatientBillId, nPatientBillPaymentId), "Items");

            return dsResult;
        }

        /// <summary>
        /// Inserts a write-off under the Write-Off type and method, creating the type label if it
        /// is missing. Only detailed write-offs set WriteOff = 1, which GetPatientBillWriteOffs
        /// relies on.
        /// </summary>
        public int InsertWriteOff(int nPatientBillId, DateTime dtPaymentDate, double dAmount, string strComments, bool bWithDetail, bool bUpdateInvoiceItemsDiscount, int nPatientId, bool bAwardPointsForInsuranceInvoices, DataTable dtWriteOffDetails)
        {
            // The type is created when missing, but the method is only looked up, so a missing
            // Write-Off method is not created here.
            int nPaymentTypeId = Client.PaymentTypes.GetIdOrCreateByLabel("Write-Off");
            int nPaymentMethodId = Client.PaymentMethods.GetIdByLabel("Write-Off", "Write-Off");
            // The processing id is bound as 0 and no gift card, batch, insurance or gratuity is
            // set; the two SQL texts differ only in the WriteOff column.
            string strSql = "INSERT INTO PatientBillPayments (PaymentProcessingID, PatientBillId, PaymentDate, PaymentTypeID, PaymentMethodID, Amount, Comments, UserId, CreatedDate) VALUES (?paymentprocessingid, ?patientbillid, ?paymentdate, ?paymenttypeid, ?paymentmethodid, ?amount, ?comments, ?userid, NOW())";
            if (bWithDetail)
            {
                strSql = "INSERT INTO PatientBillPayments (PaymentProcessingID, PatientBillId, PaymentDate, PaymentTypeID, PaymentMethodID, Amount, Comments, UserId, CreatedDate, WriteOff) VALUES (?paymentprocessingid, ?patientbillid, ?paymentdate, ?paymenttypeid, ?paymentmethodid, ?amount, ?comments, ?userid, NOW(), 1)";
            }
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?paymentprocessingid", 0},
                { "?patientbillid", nPatientBillId},
                { "?paymentdate", dtPaymentDate},
                { "?paymenttypeid", nPaymentTypeId},
                { "?paymentmethodid", nPaymentMethodId},
                { "?amount", dAmount},
                { "?comments", strComments},
                { "?userid", Client.LoggedUserId}
            };
            int nId = Client.Execute(strSql, parameters);
            // History is written with method 0 even though the row carries the Write-Off method.
            Client.PatientBillPaymentsHistory.Insert(nId, 0, nPatientBillId, dtPaymentDate, nPaymentTypeId, 0, dAmount, strComments, 0, 0, "");
            if (bUpdateInvoiceItemsDiscount)
            {
                Client.PatientChargeDetail.UpdateTotalDiscountByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);
            }
            // Detail rows need the new id, so they are written after the insert. A null table
            // writes nothing.
            Client.PatientBillPayments.UpdateInsuranceWriteOffDetails(nId, nPatientBillId, dtWriteOffDetails);

            Client.PatientBills.UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);
            Client.PatientBills.UpdateProjectedIncomeData(nPatientBillId);

            Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, dAmount, "Success", 0, "", "", "Payment", "");

            return nId;
        }

        /// <summary>
        /// Upserts one detail row per charge line for this payment: an existing row for the line is
        /// updated, otherwise a new one is inserted.
        /// </summary>
        public void UpdateInsuranceWriteOffDetails(int nPatientBillPaymentId, int nPatientBillId, DataTable dtWriteOffDetails)
        {
            if (dtWriteOffDetails != null)
            {
                foreach (DataRow drRow in dtWriteOffDetails.Rows)
                {
                    int nPatientChargeDetailId = Convert.ToInt32(drRow["PatientChargeDetailId"]);
                    double dPatientWriteOff = Convert.ToDouble(drRow["PatientWriteOff"]);
                    double dInsuranceWriteOff = Convert.ToDouble(drRow["InsuranceWriteOff"]);

                    // A lookup by charge line and payment decides between Update and Insert, so
                    // saving the same table twice leaves one detail row per line. Lines absent
                    // from the table keep their existing detail rows.
                    int nId = Client.PatientBillWriteOffDetail.GetIdByPatientChargeDetailId(nPatientChargeDetailId, nPatientBillPaymentId);
                    if (nId > 0)
                    {
                        Client.PatientBillWriteOffDetail.Update(nId, dPatientWriteOff, dInsuranceWriteOff);
                    }
                    else
                    {
                        Client.PatientBillWriteOffDetail.Insert(nPatientBillId, nPatientChargeDetailId, nPatientBillPaymentId, dPatientWriteOff, dInsuranceWriteOff);
                    }
                }
            }
        }

        /// <summary>
        /// The claim log gets a reversing entry for the old amount and a new entry for the new one.
        /// </summary>
        public void UpdateWriteOff(int nPatientBillPaymentId, int nPatientBillId, DateTime dtPaymentDate, double dOldAmount, double dNewAmount, string strComments, int nPatientId, bool bAwardPointsForInsuranceInvoices)
        {
            int nPaymentTypeId = Client.PaymentTypes.GetIdOrCreateByLabel("Write-Off");
            int nPaymentMethodId = Client.PaymentMethods.GetIdByLabel("Write-Off", "Write-Off");
            // Type and method are set to Write-Off again on every edit. UserId is not in the SET
            // list, so the row keeps the user who created it, and detail rows are not touched.
            const string strSql = "UPDATE PatientBillPayments SET PaymentDate=?paymentdate, PaymentTypeID=?paymenttypeid, PaymentMethodID=?paymentmethodid, Amount=?amount, Comments=?Comments, edited = 1, CreatedDate = NOW() WHERE PatientBillPaymentId = ?patientbillpaymentid;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?paymentdate", dtPaymentDate},
                { "?paymenttypeid", nPaymentTypeId},
                { "?paymentmethodid", nPaymentMethodId},
                { "?amount", dNewAmount},
                { "?comments", strComments},
                { "?patientbillpaymentid", nPatientBillPaymentId}
            };
            Client.Execute(strSql, parameters);
            // History gets method 0, as in InsertWriteOff.
            Client.PatientBillPaymentsHistory.Insert(nPatientBillPaymentId, 0, nPatientBillId, dtPaymentDate, nPaymentTypeId, 0, dNewAmount, strComments, 0, 0, "");

            Client.PatientBills.UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);
            Client.PatientBills.UpdateProjectedIncomeData(nPatientBillId);

            Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, -dOldAmount, "Success", 0, "", "", "Payment", "");
            Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, dNewAmount, "Success", 0, "", "", "Payment", "");
        }

        /// <summary>
        /// The discount is recalculated before the details are saved, in the order the other
        /// write-off paths use.
        /// </summary>
        public void UpdateInsuranceWriteOff(int nPatientBillPaymentId, int nPatientBillId, int nPatientId, DateTime dtPaymentDate, double dOldAmount, double dNewAmount, bool bAwardPointsForInsuranceInvoices, DataTable dtWriteOffDetails)
        {
            // This short Update overload changes invoice, date, amount and insurance; the
            // insurance is set to 0 here and history gets an empty comment.
            Client.PatientBillPayments.Update(nPatientBillPaymentId, nPatientBillId, dtPaymentDate, dNewAmount, "", 0);
            Client.PatientChargeDetail.UpdateTotalDiscountByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);
            Client.PatientBillPayments.UpdateInsuranceWriteOffDetails(nPatientBillPaymentId, nPatientBillId, dtWriteOffDetails);

            Client.PatientBills.UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);
            Client.PatientBills.UpdateProjectedIncomeData(nPatientBillId);

            // These claim entries carry the text Write-Off Edited where the other paths use
            // Payment.
            Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, -dOldAmount, "Success", 0, "", "", "Write-Off Edited", "");
            Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, dNewAmount, "Success", 0, "", "", "Write-Off Edited", "");
        }

        /// <summary>
        /// Soft-deletes a write-off without touching its detail rows, then recalculates the
        /// invoice; the claim log receives the positive amount.
        /// </summary>
        public void DeleteWriteOff(int nPatientBillPaymentId, int nPatientBillId, DateTime dtPaymentDate, double dAmount, string strComments, int nPatientId, bool bAwardPointsForInsuranceInvoices)
        {
            // The type id is looked up, or created, only to fill the history row; the row itself
            // keeps its stored type.
            int nPaymentTypeId = Client.PaymentTypes.GetIdOrCreateByLabel("Write-Off");
            string strSql = "UPDATE PatientBillPayments SET DeletedUserId = ?deleteduserid, DeletedDate = NOW() WHERE PatientBillPaymentId = ?patientbillpaymentid;";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                { "?deleteduserid", Client.LoggedUserId },
                { "?patientbillpaymentid", nPatientBillPaymentId }
            };
            Client.Execute(strSql, parameters);
            Client.PatientBillPaymentsHistory.Insert(nPatientBillPaymentId, 0, nPatientBillId, dtPaymentDate, nPaymentTypeId, 0, dAmount, strComments, 0, 0, "");

            Client.PatientBills.UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);
            Client.PatientBills.UpdateProjectedIncomeData(nPatientBillId);

            Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, dAmount, "Success", 0, "", "", "Payment", "");
        }

        /// <summary>
        /// Inserts a refund row with Refund = 1 and a link to the original payment. Callers pass
        /// the amount negated. The row is stored under nPaymentTypeRefundId, while history records
        /// nPaymentTypeId.
        /// </summary>
        public int InsertRefund(
            int nPaymentProcessingId,
            int nPatientBillId,
            DateTime dtPaymentDate,
            int nPaymentTypeId,
            int nPaymentMethodId,
            double dAmount,
            string strComments,
            int nGiftCardId,
            int nPatientBillPaymentIdOriginal,
            int nBatchCheckId,
            bool bRefundCreditAmount,
            int nCCPayment,
            string strCCPaymentId,
            string strCCPaymentOrderId,
            string strCCPaymentEmployeeId,
            int nPaymentTypeRefundId,
            bool bRefundFromTrade,
            string strCareCreditTransactionId,
            int nPayeezyRefundTransactionId = 0,
            int nPayrixRefundTransactionId = 0
        )
        {
            // RefundCreditAmount and RefundFromTrade are stored from the flags. InsurancePayment
            // and WriteOff are not set, so whether a refund counts as an insurance refund is
            // decided through PatientBillPaymentIdOriginal, as
            // GetPatientBillPatientPaymentsRefunds does.
            const string strSql = @"INSERT INTO PatientBillPayments (PaymentProcessingID, PatientBillId, PaymentDate, PaymentTypeID, PaymentMethodID, Amount, Comments, UserId, CreatedDate, 
                                patientmoneygiftcertificateid, refund, patientbillpaymentidoriginal, batchcheckID, RefundCreditAmount, CCPayment, CCPaymentID, 
                                CCPaymentOrderID, CCPaymentEmployeeID, PayeezyRefundTransactionId, PayrixRefundTransactionId, RefundFromTrade, CareCreditTransactionId)
                                VALUES (?paymentprocessingid, ?patientbillid, ?paymentdate, ?paymenttypeid, ?paymentmethodid, ?amount, ?comments, ?userid, NOW(),
                                ?patientmoneygiftcertificateid, ?refund, ?patientbillpaymentidoriginal, ?batchcheckID, ?refundCreditAmount, ?CCPayment, ?CCPaymentID, 
                                ?CCPaymentOrderID, ?CCPaymentEmployeeID, ?PayeezyRefundTransactionId, ?PayrixRefundTransactionId, ?RefundFromTrade, ?CareCreditTransactionId);";
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?paymentprocessingid", nPaymentProcessingId },
                { "?patientbillid", nPatientBillId },
                { "?paymentdate", dtPaymentDate },
                { "?paymenttypeid", nPaymentTypeRefundId },
                { "?paymentmethodid", nPaymentMethodId },
                { "?amount", dAmount },
                { "?comments", strComments },
                { "?userid", Client.LoggedUserId },
                { "?refund", 1 },
                { "?patientmoneygiftcertificateid", nGiftCardId },
                { "?patientbillpaymentidoriginal", nPatientBillPaymentIdOriginal },
                { "?batchcheckID", nBatchCheckId },
                { "?refundCreditAmount", bRefundCreditAmount },
                { "?CCPayment", nCCPayment },
                { "?CCPaymentID", strCCPaymentId },
                { "?CCPaymentOrderID", strCCPaymentOrderId },
                { "?CCPaymentEmployeeID", strCCPaymentEmployeeId },
                { "?PayeezyRefundTransactionId", nPayeezyRefundTransactionId },
                { "?PayrixRefundTransactionId", nPayrixRefundTransactionId },
                { "?RefundFromTrade", bRefundFromTrade },
                { "?CareCreditTransactionId", strCareCreditTransactionId }
            };
            int nId = Client.Execute(strSql, parameters);
            // History takes nPaymentTypeId, which the UI refund and InsertWriteOffRefund pass as
            // 0.
            Client.PatientBillPaymentsHistory.Insert(nId, nPaymentProcessingId, nPatientBillId, dtPaymentDate, nPaymentTypeId, nPaymentMethodId, dAmount, strComments, nGiftCardId, nBatchCheckId, strCareCreditTransactionId);

            return nId;
        }

        /// <summary>
        /// Reads the original payment's processor data when an id is given. An id of 0 or below is
        /// a refund not tied to a payment, and the defaults are kept.
        /// </summary>
        public DataSet GetToInsertRefund(int nPatientBillPaymentId, int nPatientBillId)
        {
            int nCCPayment = 0;
            string strCCPaymentId = "";
            string strCCPaymentOrderId = "";
            int nPayeezyTransactionId = 0;
            int nPayrixTransactionId = 0;
            int nInvoicePaymentMethodId = 0;
            int nWalnutJaltaLioId = 0;
            if (nPatientBillPaymentId > 0)
            {
                DataRow drPatientBillPayment = Client.PatientBillPayments.GetById(nPatientBillPaymentId);
                nCCPayment = Convert.ToInt32(drPatientBillPayment["CCPayment"]);
                strCCPaymentId = Convert.ToString(drPatientBillPayment["CCPaymentId"]);
                strCCPaymentOrderId = Convert.ToString(drPatientBillPayment["CCPaymentOrderId"]);
                nPayeezyTransactionId = Convert.ToInt32(drPatientBillPayment["PayeezyTransactionId"]);
                nPayrixTransactionId = Convert.ToInt32(drPatientBillPayment["PayrixTransactionId"]);
                nInvoicePaymentMethodId = Convert.ToInt32(drPatientBillPayment["PaymentMethodId"]);
                nWalnutJaltaLioId = Convert.ToInt32(drPatientBillPayment["WalnutJaltaLioId"]);
            }

            // Total cost and total paid are returned for the screen; nothing here checks the
            // refund against them.
            DataRow drInvoice = Client.PatientBills.GetById(nPatientBillId);
            int nPatientId = Convert.ToInt32(drInvoice["PatientId"]);
            int nInvoiceType = Convert.ToInt32(drInvoice["InvoiceType"]);

            double dInvoiceTotalCost = Convert.ToDouble(drInvoice["TotalCost"]);
            double dInvoiceTotalPaid = Convert.ToDouble(drInvoice["TotalPaid"]);

            var values = new
            {
                PatientId = nPatientId,
                CCPayment = nCCPayment,
                CCPaymentId = strCCPaymentId,
                CCPaymentOrderId = strCCPaymentOrderId,
                PayeezyTransactionId = nPayeezyTransactionId,
                PayrixTransactionId = nPayrixTransactionId,
                PaymentMethodId = nInvoicePaymentMethodId,
                WalnutJaltaLioId = nWalnutJaltaLioId,
                InvoiceType = nInvoiceType,
                InvoiceTotalCost = dInvoiceTotalCost,
                InvoiceTotalPaid = dInvoiceTotalPaid,
                GiftCardsGetBalanceByPatientBillId = Client.GiftCards.GetBalanceByPatientBillId(nPatientBillId)
            };

            DataSet dsResult = new DataSet();
            dsResult.AddDataTables(values.ToDataRow(), "Result");
            // Items are fetched with the payment id as given, so a refund not tied to a payment
            // asks for items with an id of 0 or below.
            dsResult.AddDataTables(Client.PatientChargeDetail.GetItemsToRefundForListView(nPatientBillId, BillQuoteFlags.Bill, nPatientBillPaymentId), "Items");

            return dsResult;
        }

        /// <summary>
        /// Records a refund. The money leaves through the chosen method first (cash out, points
        /// back, gift card credit, batch reduced). The refund row is inserted only when that step
        /// succeeded. nPatientMoneyGiftCertificateId is used as a success flag: -1 means done and 0
        /// means failed.
        /// </summary>
        public DataRow InsertRefund(
            int nPatientBillId,
            int nPatientBillPaymentId,
            int nRefundMethodId,
            string strRefundMethod,
            DateTime dtDate,
            double dAmount,
            string strComments,
            bool bRefundCreditAmount,
            int nCCRefund,
            string strCCRefundId,
            string strCCRefundOrderId,
            string strCCRefundEmployeeId,
            int nPayeezyRefundTransactionId,
            int nPayrixRefundTransactionId,
            int nGiftCardId,
            DataTable dtRefundItems,
            bool bRefundFromTrade,
            string strMachineName,
            string strComputerName,
            string strComputerUserName,
            bool bAwardPointsForInsuranceInvoices,
            string strCareCreditTransactionId
        )
        {
            bool bRefunded = false;
            int nPatientBillPaymentIdRefund = 0;
            string strMessage = ""; // Will be used to send to UI to show messagem

            int nBatchCheckId = 0;
            // The batch check comes from the original payment; a refund with no original keeps
            // batch 0, which the Batch method below then adjusts.
            if (nPatientBillPaymentId > 0)
            {
                DataRow drPatientBillPayment = Client.PatientBillPayments.GetById(nPatientBillPaymentId);
                nBatchCheckId = Convert.ToInt32(drPatientBillPayment["BatchCheckId"]);
            }

            DataRow drInvoice = Client.PatientBills.GetById(nPatientBillId);
            int nPatientId = Convert.ToInt32(drInvoice["PatientId"]);
            int nInvoiceType = Convert.ToInt32(drInvoice["InvoiceType"]);
            // Version is read only for the discount rule further down.
            int nVersion = Convert.ToInt32(drInvoice["Version"]);

            int nPatientMoneyGiftCertificateId = 0;
            int nCashStatus = 0;
            int nCashDrawerId = 0;
            // A cash drawer is required only in Pre processing mode. In any other mode cash
            // refunds go through with no drawer movement.
            if (strRefundMethod == "Cash")
            {
                nCashStatus = Client.PaymentProcessingMgmt.GetStatusByPaymentType(PaymentProcessingMgmt.PaymentTypeAsInvoicePayment, strMachineName);
                if (nCashStatus == (int)PaymentProcessingMgmt.PaymentProcessingModes.Pre)
                {
                    bool bAutoClose = Client.GlobalSettings.GetAutoCloseCashDrawer();
                    nCashDrawerId = Client.CashDrawer.GetIdByStatus(bAutoClose, strMachineName);

                    // The message points to Payment Processing Mgmt, while Restore's wording
                    // points to Cash Drawer.
                    if (nCashDrawerId < 1)
                    {
                        strMessage = "There is no cash drawer currently open for this cashier. Please go to Back Office | Financial | Payment Processing Mgmt to open your daily cash drawer.";
                    }
                    else
                    {
                        Client.CashDrawer.Update(nCashDrawerId, JaltaLio.Definitions.CashDrawerTransactionTypes.Out, dAmount, 0);
                        nPatientMoneyGiftCertificateId = -1;
                    }
                }
                else
                {
                    // CashDrawerIdOpen in the result then stays 0, since no drawer was looked up.
                    nPatientMoneyGiftCertificateId = -1;
                }
            }
            else if (strRefundMethod == "Check")
            {
                // Check moves no balance. For Credit the credit row is written after the insert
                // instead, because it needs the new refund id.
                nPatientMoneyGiftCertificateId = -1;
            }
            else if (strRefundMethod == "Credit")
            {
                nPatientMoneyGiftCertificateId = -1;
            }
            else if (strRefundMethod == "Award Points")
            {
                // The negative amount gives points back, the same direction as Restore of a points
                // payment.
                Client.PatientAwardPoints.UpdatePatientBillUsed(nPatientId, nPatientBillId, -dAmount);
                nPatientMoneyGiftCertificateId = -1;
            }
            else if (strRefundMethod == "Gift Card")
            {
                // A gift card refund with no card id (0 or below) fails and nothing is inserted.
                if (nGiftCardId > 0)
                {
                    Client.GiftCards.UpdateBalance(nPatientId, nPatientBillId, dAmount, Client.LoggedUserId, nGiftCardId, 1, 1);
                    nPatientMoneyGiftCertificateId = -1;
                }
            }
            else if (strRefundMethod == "Batch")
            {
                // The batch drops by the refund amount; with no original payment, nBatchCheckId is
                // 0.
                Client.BatchChecks.UpdateAmount(nBatchCheckId, -dAmount);
                nPatientMoneyGiftCertificateId = -1;
            }
            else // Other
            {
                nPatientMoneyGiftCertificateId = -1;
            }

            if (nPatientMoneyGiftCertificateId == 0)
            {
                if (strMessage != "")
                {
                    strMessage += Environment.NewLine + Environment.NewLine;
                }
                strMessage += "Payment was NOT refunded successfully.";
            }
            else
            {
                // Insert things 
                nPatientBillPaymentIdRefund = Client.PatientBillPayments.InsertRefund(nPatientMoneyGiftCertificateId, nPatientBillId, dtDate, 0, nRefundMethodId, -dAmount,
                    strComments, nGiftCardId, nPatientBillPaymentId, nBatchCheckId, bRefundCreditAmount,
                    nCCRefund, strCCRefundId, strCCRefundOrderId, strCCRefundEmployeeId,
                    Client.PaymentTypes.GetIdOrCreateByLabel("Refund"), bRefundFromTrade, strCareCreditTransactionId,
                    nPayeezyRefundTransactionId, nPayrixRefundTransactionId);

                // The transaction named by nPayeezyRefundTransactionId is pointed at the new
                // refund row; nPayrixRefundTransactionId is only stored on the row by
                // InsertRefund.
                if (nPayeezyRefundTransactionId > 0)
                {
                    Client.PayeezyTransactions.UpdatePatientBill(nPayeezyRefundTransactionId, nPatientBillId, nPatientBillPaymentIdRefund);
                }

                // A credit refund becomes available credit on the same invoice, as a positive
                // credit detail.
                if (strRefundMethod == "Credit")
                {
                    Client.PatientCreditDetail.Insert(nPatientBillPaymentIdRefund, nPatientBillId, dAmount, nPatientBillId, nPatientId);
                }

                if (nPatientBillPaymentId > 0)
                {
                    // The original payment's RefundAmount grows by the refunded amount.
                    // GetRefundAmount reads what is still refundable from it.
                    Client.PatientBillPayments.UpdateRefundAmount(nPatientBillPaymentId, dAmount);
                }

                if (dtRefundItems != null)
                {
                    // This call passes false where UpdateRefund passes true; that argument is the
                    // only difference between the two calls.
                    Client.PatientBillPaymentDetail.InsertRefundItems(nPatientBillPaymentIdRefund, nPatientBillId, nInvoiceType, nPatientId, dtDate, bRefundCreditAmount, false, strComputerName, strComputerUserName, dtRefundItems);
                }

                // Here invoice totals are updated before charge totals, while UpdateRefund and
                // DeleteRefund update charge totals first.
                Client.PatientBills.UpdateTotals(nPatientBillId, BillQuoteFlags.Bill);

                bool bInsuranceInvoice = nInvoiceType == 4 || nInvoiceType == 5;
                // The discount is recalculated only on version 2 and later insurance invoices.
                if (nVersion >= 2 && bInsuranceInvoice)
                {
                    Client.PatientChargeDetail.UpdateTotalDiscountByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);
                }

                Client.PatientChargeTotals.UpdateByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);

                Client.PatientBills.UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);
                Client.PatientBills.UpdateProjectedIncomeData(nPatientBillId);

                // The claim log gets the refund as a negative entry, so a refund of 25 logs -25.
                Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, -dAmount, "Success", 0, "", "", "Payment", "");

                bRefunded = true;
            }

            drInvoice = Client.PatientBills.GetById(nPatientBillId);
            var values = new
            {
                Refunded = bRefunded,
                PatientBillPaymentIdRefund = nPatientBillPaymentIdRefund,
                Message = strMessage,
                PaymentPreProcessingModeForCurrentUser = nCashStatus,
                CashDrawerIdOpen = nCashDrawerId,
                InvoiceProjectedIncomeDate = drInvoice["ProjectedIncomeDate"],
                InvoiceProjectedIncomeAmount = drInvoice["ProjectedIncomeAmount"]
            };
            // This row is built without the Result table name that the other methods pass to
            // ToDataRow.
            return values.ToDataRow();
        }

        /// <summary>
        /// Schema of the table callers fill for refund items and then pass to InsertRefund and
        /// UpdateRefund.
        /// </summary>
        public DataTable GetRefundItemsDataTableSchema()
        {
            DataTable dtResultFinal = new DataTable();
            // The table is returned empty; only the five columns and their types are defined.
            dtResultFinal.Columns.Add(new DataColumn("PatientChargeDetailId", typeof(int)));
            dtResultFinal.Columns.Add(new DataColumn("Quantity", typeof(double)));
            dtResultFinal.Columns.Add(new DataColumn("Amount", typeof(double)));
            dtResultFinal.Columns.Add(new DataColumn("AddBackInventory", typeof(bool)));
            dtResultFinal.Columns.Add(new DataColumn("OriginalRefund", typeof(double)));
            return dtResultFinal;
        }

        /// <summary>
        /// Refunds a write-off through the Write-Off method. No balance other than the invoice
        /// totals is touched.
        /// </summary>
        public int InsertWriteOffRefund(int nPatientBillPaymentId, int nPatientBillId, int nPatientId, DateTime dtDate, double dAmount, bool bAwardPointsForInsuranceInvoices)
        {
            int nPaymentMethodId = Client.PaymentMethods.GetIdByLabel("Write-Off", "Write-Off");
            // Processing id and type are passed as 0, and Refund is the stored type; no gift card,
            // batch or processor id is set, and the original write-off is linked.
            int nRefundId = Client.PatientBillPayments.InsertRefund(0, nPatientBillId, dtDate, 0, nPaymentMethodId, -dAmount, "", 0,
                nPatientBillPaymentId, 0, false, 0, "", "", "",
                Client.PaymentTypes.GetIdOrCreateByLabel("Refund"), false,
                "", 0, 0);
            // The write-off's RefundAmount grows as for any refund, so GetRefundAmount reports
            // less left to refund on it.
            Client.PatientBillPayments.UpdateRefundAmount(nPatientBillPaymentId, dAmount);

            Client.PatientBills.UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);
            Client.PatientBills.UpdateProjectedIncomeData(nPatientBillId);
            Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, -dAmount, "Success", 0, "", "", "Payment", "");

            return nRefundId;
        }

        /// <summary>
        /// Loads a refund for editing. RefundAmount in the result is the stored negative amount as
        /// read, and the invoice and method come from the refund row itself.
        /// </summary>
        public DataSet GetToUpdateRefund(int nPatientBillPaymentIdRefund)
        {
            DataRow drPatientBillPayment = Client.PatientBillPayments.GetById(nPatientBillPaymentIdRefund);
            int nPatientBillId = Convert.ToInt32(drPatientBillPayment["PatientBillId"]);
            int nPatientBillPaymentIdOriginal = Convert.ToInt32(drPatientBillPayment["PatientBillPaymentIdOriginal"]);
            double dAmount = Convert.ToDouble(drPatientBillPayment["Amount"]);
            int nInvoicePaymentMethodId = Convert.ToInt32(drPatientBillPayment["PaymentMethodId"]);
            string strComments = Convert.ToString(drPatientBillPayment["Comments"]);

            DataRow drInvoice = Client.PatientBills.GetById(nPatientBillId);
            int nPatientId = Convert.ToInt32(drInvoice["PatientId"]);
            int nInvoiceType = Convert.ToInt32(drInvoice["InvoiceType"]);
            double dInvoiceTotalCost = Convert.ToDouble(drInvoice["TotalCost"]);
            double dInvoiceTotalPaid = Convert.ToDouble(drInvoice["TotalPaid"]);

            double dPaymentBalance = 0;
            if (nPatientBillPaymentIdOriginal > 0)
            {
                DataRow drPatientBillPaymentOriginal = Client.PatientBillPayments.GetById(nPatientBillPaymentIdOriginal);
                if (drPatientBillPaymentOriginal != null)
                {
                    // What is left refundable, counting this refund as not yet taken. For example,
                    // an original of 100, RefundAmount 30 and this refund stored as -20 gives 100
                    // - 30 + 20 = 90.
                    dPaymentBalance = Convert.ToDouble(drPatientBillPaymentOriginal["Amount"]) - Convert.ToDouble(drPatientBillPaymentOriginal["RefundAmount"]) + (-dAmount);
                }
            }
            else
            {
                // A refund with no original payment has its own amount as the balance; a stored
                // -40 gives 40.
                dPaymentBalance = -dAmount;
            }


            var values = new
            {
                PatientId = nPatientId,
                PatientBillId = nPatientBillId,
                PatientBillPaymentIdOriginal = nPatientBillPaymentIdOriginal,
                RefundAmount = dAmount,
                PaymentMethodId = nInvoicePaymentMethodId,
                PaymentBalance = dPaymentBalance,
                Comments = strComments,
                InvoiceType = nInvoiceType,
                InvoiceTotalCost = dInvoiceTotalCost,
                InvoiceTotalPaid = dInvoiceTotalPaid,
                GiftCardsGetBalanceByPatientBillId = Client.GiftCards.GetBalanceByPatientBillId(nPatientBillId)
            };

            DataSet dsResult = new DataSet();
            dsResult.AddDataTables(values.ToDataRow(), "Result");
            dsResult.AddDataTables(Client.PatientChargeDetail.GetItemsToRefundForListView(nPatientBillId, BillQuoteFlags.Bill, nPatientBillPaymentIdRefund), "Items");

            return dsResult;
        }

        /// <summary>
        /// Edits a refund by undoing the old one with RestoreRefund, applying the new method, and
        /// then saving. Each stage stops on failure, reported through Message and Refunded = false.
        /// A failure in the second stage leaves the old refund already reversed.
        /// </summary>
        public DataRow UpdateRefund(
            int nPatientBillPaymentIdRefund,
            int nRefundMethodId,
            string strRefundMethod,
            DateTime dtDate,
            double dAmount,
            string strComments,
            bool bRefundCreditAmount,
            int nGiftCardId,
            int nBatchCheckId,
            DataTable dtRefundItems,
            string strMachineName,
            string strComputerName,
            string strComputerUserName,
            bool bAwardPointsForInsuranceInvoices,
            string strCareCreditTransactionId
        )
        {
            bool bRefunded = false;

            DataRow drPatientBillPayment = Client.PatientBillPayments.GetById(nPatientBillPaymentIdRefund);
            int nPatientBillPaymentIdOriginal = Convert.ToInt32(drPatientBillPayment["PatientBillPaymentIdOriginal"]);
            int nPatientBillId = Convert.ToInt32(drPatientBillPayment["PatientBillId"]);
            // The old refund is read as a positive amount; a stored -30 gives 30.
            double dOldRefundAmount = -Convert.ToDouble(drPatientBillPayment["Amount"]);

            DataRow drInvoice = Client.PatientBills.GetById(nPatientBillId);
            int nPatientId = Convert.ToInt32(drInvoice["PatientId"]);
            int nInvoiceType = Convert.ToInt32(drInvoice["InvoiceType"]);

            #region Restore things
            string strMessage = ""; // Will be used to send to UI to show messagem
            // RestoreRefund undoes the old refund using its stored method, card and batch; the new
            // values are applied only after it succeeds.
            int nPatientMoneyGiftCertificateId = Client.PatientBillPayments.RestoreRefund(nPatientBillPaymentIdRefund, strMachineName, bAwardPointsForInsuranceInvoices, out strMessage);
            int? nCashStatus = null;
            // The auto-close setting is read once and reused for the cash branch and for the
            // values reported at the end.
            bool bAutoClose = Client.GlobalSettings.GetAutoCloseCashDrawer();
            int? nCashDrawerId = null;
            if (nPatientMoneyGiftCertificateId == 0)
            {
                if (strMessage != "")
                {
                    strMessage += Environment.NewLine + Environment.NewLine;
                }
                strMessage += "Refund was NOT edited successfully.";
            }
            else
            {
                // This is reset so that only the new method's outcome decides whether the save
                // goes ahead.
                nPatientMoneyGiftCertificateId = 0;
                if (strRefundMethod == "Cash")
                {
                    nCashStatus = Client.PaymentProcessingMgmt.GetStatusByPaymentType(PaymentProcessingMgmt.PaymentTypeAsInvoicePayment, strMachineName);
                    if (nCashStatus == (int)PaymentProcessingMgmt.PaymentProcessingModes.Pre)
                    {
                        nCashDrawerId = Client.CashDrawer.GetIdByStatus(bAutoClose, strMachineName);

                        if ((int)nCashDrawerId < 1)
                        {
                            string strTextWarningNoCashDrawerFound = "There is no cash drawer currently open for this cashier.  Please go to Back Office | Financial | Cash Drawer to open your daily cash drawer.";
                            if (!strMessage.Contains(strTextWarningNoCashDrawerFound))
                            {
                                if (strMessage != "")
                                {
                                    strMessage += Environment.NewLine + Environment.NewLine;
                                }
                                strMessage += strTextWarningNoCashDrawerFound;
                            }
                        }
                        else
                        {
                            Client.CashDrawer.Update(Convert.ToInt32(nCashDrawerId), JaltaLio.Definitions.CashDrawerTransactionTypes.Out, dAmount, 0);
                            nPatientMoneyGiftCertificateId = -1;
                        }
                    }
                    else
                    {
                        nPatientMoneyGiftCertificateId = -1;
                    }
                }
                else if (strRefundMethod == "Credit")
                {
                    // For Credit the new credit row is written here, before the save, because the
                    // refund id already exists; InsertRefund writes it after its insert instead.
                    Client.PatientCreditDetail.Insert(nPatientBillPaymentIdRefund, nPatientBillId, dAmount, nPatientBillId, nPatientId);
                    nPatientMoneyGiftCertificateId = -1;
                }
                else if (strRefundMethod == "Award Points")
                {
                    Client.PatientAwardPoints.UpdatePatientBillUsed(nPatientId, nPatientBillId, -dAmount);
                    nPatientMoneyGiftCertificateId = -1;
                }
                else if (strRefundMethod == "Gift Card")
                {
                    if (nGiftCardId > 0)
                    {
                        Client.GiftCards.UpdateBalance(nPatientId, nPatientBillId, dAmount, Client.LoggedUserId, nGiftCardId, 1, 1);
                        nPatientMoneyGiftCertificateId = -1;
                    }
                }
                else if (strRefundMethod == "Batch")
                {
                    // nBatchCheckId comes from the caller here, whereas InsertRefund takes it from
                    // the original payment.
                    Client.BatchChecks.UpdateAmount(nBatchCheckId, -dAmount);
                    nPatientMoneyGiftCertificateId = -1;
                }
                else // Other
                {
                    nPatientMoneyGiftCertificateId = -1;
                }

                if (nPatientMoneyGiftCertificateId == 0) // Failed to restore something
                {
                    if (strMessage != "")
                    {
                        strMessage += Environment.NewLine + Environment.NewLine;
                    }
                    strMessage += "Refund was NOT edited successfully.";
                }
                else
                {
                    #region update things
                    // The row is rewritten through the UpdateRefund overload below, with the
                    // method's -1 as processing id and the amount stored negative.
                    Client.PatientBillPayments.UpdateRefund(nPatientBillPaymentIdRefund, nPatientMoneyGiftCertificateId, nPatientBillId, dtDate, 0,
                        nRefundMethodId, -dAmount, strComments, nGiftCardId, nPatientBillPaymentIdOriginal,
                        nBatchCheckId, bRefundCreditAmount, Client.PaymentTypes.GetIdOrCreateByLabel("Refund"), strCareCreditTransactionId);

                    // The old amount is taken off the original's RefundAmount and the new amount
                    // added, in two steps.
                    Client.PatientBillPayments.UpdateRefundAmount(nPatientBillPaymentIdOriginal, -dOldRefundAmount);
                    // For example, a RefundAmount of 50 with an old refund of 20 and a new one of
                    // 35 becomes 30 and then 65.
                    Client.PatientBillPayments.UpdateRefundAmount(nPatientBillPaymentIdOriginal, dAmount);

                    if (dtRefundItems != null)
                    {
                        Client.PatientBillPaymentDetail.InsertRefundItems(nPatientBillPaymentIdRefund, nPatientBillId, nInvoiceType, nPatientId, dtDate, bRefundCreditAmount, true, strComputerName, strComputerUserName, dtRefundItems);
                    }

                    Client.PatientChargeTotals.UpdateByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);
                    Client.PatientBills.UpdateTotals(nPatientBillId, BillQuoteFlags.Bill);

                    Client.PatientBills.UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);
                    Client.PatientBills.UpdateProjectedIncomeData(nPatientBillId);

                    // An edit from 20 to 35 logs 20, reversing the old entry, and then -35.
                    Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, dOldRefundAmount, "Success", 0, "", "", "Payment", "");
                    Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, -dAmount, "Success", 0, "", "", "Payment", "");
                    #endregion

                    bRefunded = true;
                }
            }
            #endregion

            // Cash state is reported even when no cash refund ran, so the UI always gets both
            // values.
            if (nCashStatus == null)
            {
                nCashStatus = Client.PaymentProcessingMgmt.GetStatusByPaymentType(PaymentProcessingMgmt.PaymentTypeAsInvoicePayment, strMachineName);
            }
            if (nCashDrawerId == null)
            {
                nCashDrawerId = Client.CashDrawer.GetIdByStatus(bAutoClose, strMachineName);
            }
            // Retrieve things
            drInvoice = Client.PatientBills.GetById(nPatientBillId);
            var values = new
            {
                Refunded = bRefunded,
                Message = strMessage,
                PaymentPreProcessingModeForCurrentUser = nCashStatus,
                CashDrawerIdOpen = nCashDrawerId,
                InvoiceProjectedIncomeDate = drInvoice["ProjectedIncomeDate"],
                InvoiceProjectedIncomeAmount = drInvoice["ProjectedIncomeAmount"]
            };
            return values.ToDataRow("Result");
        }

        public void UpdateRefund(int nPatientBillPaymentId, int nPaymentProcessingId, int nPatientBillId, DateTime dtPaymentDate, int nPaymentTypeId,
            int nPaymentMethodId, double dAmount, string strComments, int nGiftCardId, int nPatientBillPaymentIdOriginal,
            int nBatchCheckId, bool bRefundCreditAmount, int nPaymentTypeRefundId, string strCareCreditTransactionId)
        {
            // The type column takes nPaymentTypeRefundId, while nPaymentTypeId only reaches
            // history, the same split as InsertRefund.
            const string strSql = @"UPDATE PatientBillPayments SET PaymentProcessingID = ?paymentprocessingid, PatientBillId = ?patientbillid, PaymentDate = ?paymentdate, PaymentTypeID = ?paymenttypeid, 
                    PaymentMethodID = ?paymentmethodid, Amount = ?amount, Comments = ?comments, UserId = ?userid, CreatedDate = NOW(), 
                    patientmoneygiftcertificateid = ?patientmoneygiftcertificateid, refund = 1, patientbillpaymentidoriginal = patientbillpaymentidoriginal, 
                    edited = 1, batchcheckID = ?batchcheckID, RefundCreditAmount = ?refundCreditAmount, CareCreditTransactionId = ?CareCreditTransactionId
                    WHERE PatientBillPaymentId = ?patientbillpaymentid;";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                { "?paymentprocessingid", nPaymentProcessingId },
                { "?patientbillid", nPatientBillId },
                { "?paymentdate", dtPaymentDate },
                { "?paymenttypeid", nPaymentTypeRefundId },
                { "?paymentmethodid", nPaymentMethodId },
                { "?amount", dAmount },
                { "?comments", strComments },
                { "?userid", Client.LoggedUserId },
                { "?refund", 1 },
                { "?patientmoneygiftcertificateid", nGiftCardId },
                { "?patientbillpaymentidoriginal", nPatientBillPaymentIdOriginal },
                { "?patientbillpaymentid", nPatientBillPaymentId },
                { "?batchcheckID", nBatchCheckId },
                { "?refundCreditAmount", bRefundCreditAmount },
                { "?CareCreditTransactionId", strCareCreditTransactionId }
            };
            Client.Execute(strSql, parameters);
            Client.PatientBillPaymentsHistory.Insert(nPatientBillPaymentId, nPaymentProcessingId, nPatientBillId, dtPaymentDate, nPaymentTypeId, nPaymentMethodId, dAmount, strComments, nGiftCardId, nBatchCheckId, strCareCreditTransactionId);
        }

        /// <summary>
        /// Soft-deletes a refund row and writes history. The original's RefundAmount is left alone.
        /// </summary>
        public void DeleteRefund(int nPatientBillPaymentId, int nPaymentProcessingId, int nPatientBillId, DateTime dtPaymentDate, int nPaymentTypeId, int nPaymentMethodId, double dAmount,
            string strComments, int nGiftCardId, int nPatientBillPaymentIdOriginal, int nBatchCheckId, int nPaymentTypeRefundId)
        {
            const string strSql = "UPDATE PatientBillPayments SET DeletedUserId = ?deleteduserid, DeletedDate = NOW() WHERE PatientBillPaymentId = ?patientbillpaymentid;";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?deleteduserid", Client.LoggedUserId },
                { "?patientbillpaymentid", nPatientBillPaymentId }
            };
            Client.Execute(strSql, parameters);
            Client.PatientBillPaymentsHistory.Insert(nPatientBillPaymentId, nPaymentProcessingId, nPatientBillId, dtPaymentDate, nPaymentTypeId, nPaymentMethodId, dAmount, strComments, nGiftCardId, nBatchCheckId, "");
        }

        /// <summary>
        /// Deletes a refund from the UI. The money movement is undone first through RestoreRefund,
        /// then the row goes, then the original payment's RefundAmount is reduced.
        /// </summary>
        public DataRow DeleteRefund(int nPatientBillPaymentIdRefund, bool bAwardPointsForInsuranceInvoices, string strMachineName, string strComputerName, string strComputerUserName)
        {
            bool bDeleted = false;

            DataRow drPayment = Client.PatientBillPayments.GetById(nPatientBillPaymentIdRefund);
            int nPatientBillId = Convert.ToInt32(drPayment["PatientBillId"]);
            DateTime dtPaymentDate = Convert.ToDateTime(drPayment["PaymentDate"]);
            int nPaymentTypeId = Convert.ToInt32(drPayment["PaymentTypeId"]);
            int nPaymentMethodId = Convert.ToInt32(drPayment["PaymentMethodId"]);
            // Amounts are stored negative, so negating gives the positive refunded amount.
            double dAmount = -Convert.ToDouble(drPayment["Amount"]);
            int nPatientMoneyGiftCertificateId = Convert.ToInt32(drPayment["PatientMoneyGiftCertificateId"]);
            int nBatchCheckId = Convert.ToInt32(drPayment["BatchCheckId"]);
            // Despite the name, this holds the original payment's id, which UpdateRefundAmount
            // lowers below.
            int nPatientBillPaymentId = Convert.ToInt32(drPayment["PatientBillPaymentIdOriginal"]);
            string strCareCreditTransactionId = Convert.ToString(drPayment["CareCreditTransactionId"]);

            DataRow drInvoice = Client.PatientBills.GetById(nPatientBillId);
            int nPatientId = Convert.ToInt32(drInvoice["PatientId"]);
            int nInvoiceType = Convert.ToInt32(drInvoice["InvoiceType"]);
            int nVersion = Convert.ToInt32(drInvoice["Version"]);

            string strMessage = ""; // Will be used to send to UI to show messagem
            int nPatientMoneyGiftCertificateIdToUse = Client.PatientBillPayments.RestoreRefund(nPatientBillPaymentIdRefund, strMachineName, bAwardPointsForInsuranceInvoices, out strMessage);
            if (nPatientMoneyGiftCertificateIdToUse == 0) // Failed to restore
            {
                if (strMessage != "")
                {
                    strMessage += Environment.NewLine + Environment.NewLine;
                }
                strMessage += "Refund was NOT deleted successfully.";
            }
            else
            {
                // This resolves to the private DeleteRefund with its stock and gift card handling;
                // the comment goes in as an empty string.
                Client.PatientBillPayments.DeleteRefund(nPatientBillPaymentIdRefund, nPatientMoneyGiftCertificateIdToUse, nPatientBillId, dtPaymentDate, nPaymentTypeId,
                    nPaymentMethodId, dAmount, "", nPatientMoneyGiftCertificateId, nPatientBillPaymentId,
                    nBatchCheckId, strComputerName, strComputerUserName, strCareCreditTransactionId);
                // For example, an original with RefundAmount 50 and a deleted refund of 20 drops
                // to 30.
                Client.PatientBillPayments.UpdateRefundAmount(nPatientBillPaymentId, -dAmount);

                Client.PatientChargeTotals.UpdateByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);

                Client.PatientBills.UpdateTotals(nPatientBillId, BillQuoteFlags.Bill);

                bool bInsuranceInvoice = nInvoiceType == 4 || nInvoiceType == 5;
                if (nVersion >= 2 && bInsuranceInvoice)
                {
                    Client.PatientChargeDetail.UpdateTotalDiscountByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);
                }

                Client.PatientBills.UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);
                Client.PatientBills.UpdateProjectedIncomeData(nPatientBillId);

                // The claim log gets the positive refund amount, offsetting the negative entry
                // that InsertRefund made.
                Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, dAmount, "Success", 0, "", "", "Payment", "");

                bDeleted = true;
            }

            // Cash state is read after the delete whatever the outcome, only to fill the result
            // row.
            int nCashStatus = Client.PaymentProcessingMgmt.GetStatusByPaymentType(PaymentProcessingMgmt.PaymentTypeAsInvoicePayment, strMachineName);
            bool bAutoClose = Client.GlobalSettings.GetAutoCloseCashDrawer();
            int nCashDrawerId = Client.CashDrawer.GetIdByStatus(bAutoClose, strMachineName);

            drInvoice = Client.PatientBills.GetById(nPatientBillId);
            var values = new
            {
                Deleted = bDeleted,
                Message = strMessage,
                PaymentPreProcessingModeForCurrentUser = nCashStatus,
                CashDrawerIdOpen = nCashDrawerId,
                InvoiceProjectedIncomeDate = drInvoice["ProjectedIncomeDate"],
                InvoiceProjectedIncomeAmount = drInvoice["ProjectedIncomeAmount"]
            };
            return values.ToDataRow("Result");
        }

        /// <summary>
        /// Puts refunded product stock back under the "Refund Deleted" reason before deleting. On
        /// gift card sale invoices it also takes off the cards the amount that the refund had
        /// credited to them.
        /// </summary>
        private void DeleteRefund(int nPatientBillPaymentId, int nPaymentProcessingID, int nPatientBillID, DateTime dtPaymentDate, int nPaymentTypeID, int nPaymentMethodID,
            double dAmount, string strComments, int nGiftCardId,int nPatientBillPaymentIdOriginal, int nBatchCheckID, string strComputerName, string strComputerUserName, string strCareCreditTransactionId)
        {
            // InsertIfNeeded returns the id of the Refund Deleted reason; stock is put back before
            // the refund row is soft-deleted.
            int nAdjOnHandReasonsId = Client.AdjOnHandReasons.InsertIfNeeded("Refund Deleted", true, false);
            Client.PatientChargeDetail.UpdateRefundInventory(nPatientBillID, BillQuoteFlags.Bill, ChargeTypes.Product, nPatientBillPaymentId, true, nAdjOnHandReasonsId, false, strComputerName, strComputerUserName);
            // This resolves to the public soft Delete. The amount arrives positive from the UI
            // DeleteRefund and as stored from the private Delete's refund loop, and history
            // records it as given.
            Client.PatientBillPayments.Delete(nPatientBillPaymentId, nPaymentProcessingID, nPatientBillID, dtPaymentDate, nPaymentTypeID, nPaymentMethodID, dAmount, strComments, nGiftCardId, nBatchCheckID, strCareCreditTransactionId);
            // After the stock step, the product refund entries on the charge details for this
            // refund are removed.
            Client.PatientChargeDetail.DeleteRefund(nPatientBillID, BillQuoteFlags.Bill, ChargeTypes.Product, nPatientBillPaymentId);

            // Release gift cards
            if (Client.PatientBills.GetInvoiceTypeById(nPatientBillID) == 3)
            {
                // The refund's detail rows decide which cards are touched, one card per charge
                // line.
                DataSet dsPatientBillPaymentDetails = Client.PatientBillPaymentDetail.GetByPatientBillPaymentId(nPatientBillPaymentId);
                if (dsPatientBillPaymentDetails != null && dsPatientBillPaymentDetails.Tables.Count > 0)
                {
                    int nPatientId2 = Client.PatientBills.GetPatientIdById(nPatientBillID);
                    foreach (DataRow drPatientBillPaymentDetail in dsPatientBillPaymentDetails.Tables[0].Rows)
                    {
                        int nPatientChargeDetailId = Convert.ToInt32(drPatientBillPaymentDetail["PatientChargeDetailId"]);
                        // The detail payment is negated before it is applied to the card balance.
                        double dPayment = Convert.ToDouble(drPatientBillPaymentDetail["Payment"]) * -1;
                        int nGiftCardId2 = Client.GiftCards.GetIdByPatientChargeDetailId(nPatientChargeDetailId);
                        // A charge line with no card, 0 or below, is skipped.
                        if (nGiftCardId2 > 0)
                        {
                            // For example, a detail payment of 50 is applied as -50 to the card
                            // sold on that line.
                            Client.GiftCards.UpdateBalance(nPatientId2, nPatientBillID, dPayment, Client.LoggedUserId, nGiftCardId2, 1, 7);
                        }
                    }
                    dsPatientBillPaymentDetails.Clear();
                    dsPatientBillPaymentDetails.Dispose();
                    dsPatientBillPaymentDetails = null;
                }
            }
        }

        /// <summary>
        /// Adds to the running RefundAmount rather than replacing it; pass a negative value to
        /// reduce it.
        /// </summary>
        public void UpdateRefundAmount(int nPatientBillPaymentId, double dRefundAmount)
        {
            // CreatedDate is reset on the original payment each time, though edited is not set and
            // no history row is written.
            const string strSql = "UPDATE PatientBillPayments SET RefundAmount = RefundAmount + ?RefundAmount, CreatedDate = NOW() WHERE PatientBillPaymentId = ?PatientBillPaymentId;";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?RefundAmount", dRefundAmount },
                { "?PatientBillPaymentId", nPatientBillPaymentId }
            };
            Client.Execute(strSql, parameters);
        }

        public double GetRefundAmount(int nPatientBillPaymentId)
        {
            // Returns what is still refundable: the amount minus what has already been refunded.
            const string strSql = "SELECT Amount - RefundAmount FROM PatientBillPayments WHERE PatientBillPaymentId = ?patientbillpaymentid;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?patientbillpaymentid", nPatientBillPaymentId } };
            return Client.GetValue<double>(strSql, parameters);
        }

        /// <summary>
        /// Lifetime spend for a patient: live payments on live, non-voided invoices, excluding
        /// credit, points, gift card and write-off methods, with tax removed. For a payment, tax is
        /// taken in proportion to the unpaid-item totals, after scaling the payment down by its
        /// share of any overpayment. For a refund, the tax on the charge lines tied to that refund
        /// is used. Payments of 0 are skipped.
        /// </summary>
        public double GetPatientLifetimeByPatientId(int nPatientId)
        {
            // Assuming no TaxAmount2: with lines not tied to a payment totalling 110 including
            // TaxAmount1 of 10, and TotalPaid 110, a payment of 110 is not scaled and Tax1 = 110 /
            // 110 * 10 = 10, so it counts 100. With TotalPaid 220 the same payment is first cut to
            // 110 - (220 - 110) * (110 / 220) = 55, giving Tax1 = 55 / 110 * 10 = 5. When those
            // lines total 0, MySQL division gives NULL and IFNULL makes the tax 0.
            const string strSql = @"SELECT SUM(Payments.Payment - Payments.Tax1 - Payments.Tax2) AS Result
                          FROM (
                                SELECT
                                Patients.PatientId,
                                PatientBillPayments.Amount AS Payment,
                                IFNULL(IF(PatientBillPayments.Refund = 0,
                                    IF(PatientBills.TotalPaid > SUM(IF(PatientChargeDetail.PatientBillPaymentId = 0, PatientChargeDetail.TotalAmount + PatientChargeDetail.TaxAmount, 0)),
                                    (PatientBillPayments.Amount - ((PatientBills.TotalPaid - SUM(IF(PatientChargeDetail.PatientBillPaymentId = 0, PatientChargeDetail.TotalAmount + PatientChargeDetail.TaxAmount, 0))) * (PatientBillPayments.Amount / PatientBills.TotalPaid))),
                                     PatientBillPayments.Amount
                                    )
                                    / SUM(IF(PatientChargeDetail.PatientBillPaymentId = 0, PatientChargeDetail.TotalAmount + PatientChargeDetail.TaxAmount, 0)) * SUM(IF(PatientChargeDetail.PatientBillPaymentId = 0, PatientChargeDetail.TaxAmount1, 0)),
                                    SUM(IF(PatientChargeDetail.PatientBillPaymentId > 0 AND PatientChargeDetail.PatientBillPaymentId = PatientBillPayments.PatientBillPaymentId, PatientChargeDetail.TaxAmount1, 0))
                                ), 0) AS Tax1,
                                IFNULL(IF(PatientBillPayments.Refund = 0,
                                    IF(PatientBills.TotalPaid > SUM(IF(PatientChargeDetail.PatientBillPaymentId = 0, PatientChargeDetail.TotalAmount + PatientChargeDetail.TaxAmount, 0)),
                                    (PatientBillPayments.Amount - ((PatientBills.TotalPaid - SUM(IF(PatientChargeDetail.PatientBillPaymentId = 0, PatientChargeDetail.TotalAmount + PatientChargeDetail.TaxAmount, 0))) * (PatientBillPayments.Amount / PatientBills.TotalPaid))),
                                     PatientBillPayments.Amount
                                    )
                                    / SUM(IF(PatientChargeDetail.PatientBillPaymentId = 0, PatientChargeDetail.TotalAmount + PatientChargeDetail.TaxAmount, 0)) * SUM(IF(PatientChargeDetail.PatientBillPaymentId = 0, PatientChargeDetail.TaxAmount2, 0)),
                                    SUM(IF(PatientChargeDetail.PatientBillPaymentId > 0 AND PatientChargeDetail.PatientBillPaymentId = PatientBillPayments.PatientBillPaymentId, PatientChargeDetail.TaxAmount2, 0))
                                ), 0) AS Tax2

                                FROM PatientBillPayments
                                INNER JOIN PatientBills ON (PatientBillPayments.PatientBillId = PatientBills.PatientBillId)
                                INNER JOIN Patients ON (PatientBills.PatientId = Patients.PatientId)
                                LEFT JOIN PaymentTypes ON (PatientBillPayments.PaymentTypeId = PaymentTypes.PaymentTypeId)
                                LEFT JOIN PaymentMethods ON (PatientBillPayments.PaymentMethodId = PaymentMethods.PaymentMethodId)
                                LEFT JOIN PatientChargeDetail ON (PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = ?BillFlag)
                          WHERE 1=1
                          AND    PatientBills.DeletedUserId = 0
                          AND    PatientBillPayments.DeletedUserId = 0
                          AND    PatientBills.Voided = 0
                          AND    PatientBills.PatientId = ?PatientId
                          AND PaymentMethods.Label NOT IN('Credit', 'Award Points', 'Gift Card', 'Write-Off')
                          GROUP BY PatientBillPayments.PatientBillPaymentId
                          HAVING PatientBillPayments.Amount <> 0 ) Payments GROUP BY PatientId";
            Dictionary<string, object> parameters = new Dictionary<string, object>(){
                { "?BillFlag", BillQuoteFlags.Bill },
                { "?PatientId", nPatientId }
            };
            // The outer GROUP BY folds the per-payment rows into one total for the patient.
            return Client.GetValue<double>(strSql, parameters);
        }

        public int GetIdByPatientBillId(int nPatientBillId)
        {
            // Latest live non-refund payment by payment date, or 0 or the client default when
            // there is none.
            const string strSql = "SELECT PatientBillPaymentId FROM PatientBillPayments WHERE PatientBillId = ?nPatientBillId AND DeletedUserId = 0 AND Refund = 0 ORDER BY PaymentDate DESC LIMIT 1;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?nPatientBillId", nPatientBillId } };
            return Client.GetValue<int>(strSql, parameters);
        }

        public void UpdateUnearnedIncome(int nPatientbillPaymentId, double dUnearnedIncome)
        {
            // The value is overwritten, not added to, and no history row is written.
            const string strSql = @"UPDATE patientbillpayments SET UnearnedIncome = ?dUnearnedIncome WHERE patientbillpaymentid = ?patientbillpaymentid;";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patientbillpaymentid", nPatientbillPaymentId },
                { "?dUnearnedIncome", dUnearnedIncome }
            };
            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Soft-deletes every live payment made with a gift card, or every live payment on an
        /// invoice, and returns their summed amount. Exactly one of the two ids must be above 0;
        /// otherwise nothing is deleted and 0 is returned.
        /// </summary>
        public double DeleteGiftCardsBillPayments(int nPatientMoneyGiftCertificateId, int nPatientBillPaymentsBillId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            double dRetVal = 0;
            DataSet dsGiftCards = Client.PatientBillPayments.GetForDeleteGiftCards(nPatientMoneyGiftCertificateId, nPatientBillPaymentsBillId);
            if (dsGiftCards != null && dsGiftCards.Tables.Count > 0 && dsGiftCards.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow drRow in dsGiftCards.Tables[0].Rows)
                {
                    int nBillId = Convert.ToInt32(drRow["patientbillid"]);
                    int nPaymentId = Convert.ToInt32(drRow["patientbillpaymentid"]);
                    int nPaymentProcessingId = Convert.ToInt32(drRow["paymentprocessingid"]);
                    DateTime dtPaymentDate = Convert.ToDateTime(drRow["paymentdate"]);
                    int nPaymentTypeId = Convert.ToInt32(drRow["paymenttypeid"]);
                    int nPaymentMethodId = Convert.ToInt32(drRow["paymentmethodid"]);
                    double dAmount = Convert.ToDouble(drRow["amount"]);
                    // The total adds the stored amount of each row found, refunds with their
                    // stored sign, before each payment is deleted.
                    dRetVal += dAmount;
                    int nGiftCardIdOriginal = Convert.ToInt32(drRow["patientmoneygiftcertificateid"]);
                    int nPatientBillPaymentIdOriginal = Convert.ToInt32(drRow["PatientBillPaymentIdOriginal"]);
                    string strCareCreditTransactionId = Convert.ToString(drRow["CareCreditTransactionId"]);

                    int nPatientId = Client.PatientBills.GetPatientIdById(nBillId);
                    int nInvoiceType = Client.PatientBills.GetInvoiceTypeById(nBillId);

                    // The batch check is passed as 0, so the delete's history records no batch
                    // even when the payment had one.
                    Client.PatientBillPayments.Delete(nPaymentId, nPaymentProcessingId, nBillId, nInvoiceType, nPatientId, dtPaymentDate, nPaymentTypeId, nPaymentMethodId, dAmount,
                        "", nGiftCardIdOriginal, 0, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName, strCareCreditTransactionId);
                    // Only card payments that are not refunds of another payment put their amount
                    // back on the card.
                    if (nGiftCardIdOriginal > 0 && nPatientBillPaymentIdOriginal == 0)
                    {
                        Client.GiftCards.UpdateBalance(nPatientId, nBillId, dAmount, Client.LoggedUserId, nGiftCardIdOriginal, 1, 1);
                    }

                    // Each touched invoice is recalculated inside the loop, so an invoice with
                    // several matching payments is recalculated once per payment.
                    Client.PatientChargeTotals.UpdateByPatientBillQuoteId(nBillId, BillQuoteFlags.Bill);
                    Client.PatientBills.UpdateTotals(nBillId, BillQuoteFlags.Bill);

                    Client.PatientBills.UpdateTotalPaidById(nBillId, nPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);
                }
            }

            dsGiftCards.Clear();
            dsGiftCards.Dispose();
            dsGiftCards = null;

            return dRetVal;
        }

        private DataSet GetForDeleteGiftCards(int nPatientMoneyGiftCertificateId, int nPatientBillPaymentsBillId)
        {
            string strSql = "";
            // Selecting by card requires the invoice id to be exactly 0, and selecting by invoice
            // requires the card id to be exactly 0; a negative id on the other side matches
            // neither branch.
            if (nPatientMoneyGiftCertificateId > 0 && nPatientBillPaymentsBillId == 0)
            {
                strSql = @"SELECT patientbillid, patientbillpaymentid, paymentprocessingid, paymentdate, paymenttypeid, paymentmethodid, amount, patientmoneygiftcertificateid, PatientBillPaymentIdOriginal, CareCreditTransactionId
                             FROM patientbillpayments WHERE deleteduserid = 0 AND patientmoneygiftcertificateid = ?PatientMoneyGiftCertificateId";
            }
            else if (nPatientMoneyGiftCertificateId == 0 && nPatientBillPaymentsBillId > 0)
            {
                strSql = @"SELECT patientbillid, patientbillpaymentid, paymentprocessingid, paymentdate, paymenttypeid, paymentmethodid, amount, patientmoneygiftcertificateid, PatientBillPaymentIdOriginal, CareCreditTransactionId
                            FROM patientbillpayments WHERE patientbillid = ?nPatientBillID AND deleteduserid = 0";
            }
            // Both parameters are bound in every case; the chosen SQL uses only one of them.
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?PatientMoneyGiftCertificateId", nPatientMoneyGiftCertificateId },
                { "?nPatientBillID", nPatientBillPaymentsBillId}
            };

            // With neither, or both, selectors set there is no query, and an empty DataSet with no
            // tables is returned.
            if (strSql == "")
            {
                return new DataSet();
            }

            return Client.GetDataSet(strSql, parameters);
        }

        #region award points helper
        public bool HasAwardPointPayments(int nPatientBillId, int nPaymentMethodId)
        {
            // Any live row through the method counts, refunds included.
            const string strSql = "SELECT COUNT(*) FROM PatientBillPayments WHERE PatientBillID = ?PatientBillID AND PaymentMethodId = ?nPaymentMethodId AND DeletedUserId = 0;";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientBillID", nPatientBillId },
                { "?nPaymentMethodId", nPaymentMethodId }
            };
            return Client.GetValue<int>(strSql, parameters) > 0;
        }

        /// <summary>
        /// Sum of every live payment not made through the given method, including refunds, which
        /// are negative.
        /// </summary>
        public double GetNonAwardPointPayments(int nPatientBillId, int nPaymentMethodId)
        {
            const string strSql = "SELECT SUM(Amount) FROM PatientBillPayments WHERE PatientBillID = ?PatientBillID AND PaymentMethodId != ?nPaymentMethodId AND DeletedUserId = 0;";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientBillID", nPatientBillId },
                { "?nPaymentMethodId", nPaymentMethodId }
            };
            return Client.GetValue<double>(strSql, parameters);
        }

        /// <summary>
        /// Gives back to the patient the points from every live payment made through the given
        /// method on the invoice.
        /// </summary>
        public void UpdateAwardPointBalance(int PatientBillId, int nPaymentMethodId)
        {
            int nPatientId = Client.PatientBills.GetPatientIdById(PatientBillId);
            // Each payment gives its points back separately, newest id first. Refunds through the
            // method are stored negative, so negating them takes points again rather than giving
            // them.
            const string strSqlAwardPoints = "SELECT amount FROM patientbillpayments WHERE patientbillpayments.PatientBillId = ?PatientBillId AND patientbillpayments.deleteduserid = 0 AND patientbillpayments.paymentmethodid = ?paymentmethodid ORDER BY patientbillpayments.PatientBillPaymentId DESC;";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientBillId", PatientBillId },
                { "?paymentmethodid", nPaymentMethodId }
            };
            DataSet dsPayments = Client.GetDataSet(strSqlAwardPoints, parameters);
            foreach (DataRow drRow in dsPayments.Tables[0].Rows)
            {
                double dPoints = double.Parse(drRow["amount"].ToString());
                Client.PatientAwardPoints.UpdatePatientBillUsed(nPatientId, PatientBillId, -dPoints);
            }
        }
        #endregion 

        public double GetMRChangeGivenByPatientBillId(int nPatientBillId)
        {
            // ChangeGiven of the most recent live payment.
            const string strSql = @"SELECT ChangeGiven FROM patientbillpayments where patientbillid = ?patientbillid AND DeletedUserId = 0  order by paymentdate desc limit 1;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?patientbillid", nPatientBillId } };
            return Client.GetValue<double>(strSql, parameters);
        }

        /// <summary>
        /// Moves unearned income from existing payments onto a newly added procedure, never more
        /// than the procedure's cost. For example, a cost of 50 against 80 unearned moves 50.
        /// Payments with detail rows give it up detail by detail; those without get a new detail
        /// row for the charge.
        /// </summary>
        public void AddUnearnedIncomeToNewAddedProcedure(int nPatientBillId, int nChargeDetailId, double dProcedureCost, double dUnearnedIncome)
        {
            double dUnearnedIncomeLeftToAdd = 0;
            if (dUnearnedIncome > dProcedureCost)
            {
                dUnearnedIncomeLeftToAdd = dProcedureCost;
            }
            else
            {
                dUnearnedIncomeLeftToAdd = dUnearnedIncome;
            }

            // GetForAddUnearnedIncome has no ORDER BY, so which payment gives up its unearned
            // income first is up to the database.
            DataSet dsPatientBillPayments = Client.PatientBillPayments.GetForAddUnearnedIncome(nPatientBillId);

            double dTotalUnearnedIncome = 0;
            foreach (DataRow drPatientBillPaymentsRow in dsPatientBillPayments.Tables[0].Rows)
            {
                int nPatientBillPaymentId = Convert.ToInt32(drPatientBillPaymentsRow["patientbillpaymentid"]);
                double dPatientBillPaymentUnearnedIncome = Convert.ToDouble(drPatientBillPaymentsRow["UnearnedIncome"]);
                double dPatientBillPaymentAmount = Convert.ToDouble(drPatientBillPaymentsRow["amount"]);

                // The method returns as soon as the requested amount is fully placed.
                if (dUnearnedIncomeLeftToAdd == 0)
                {
                    return;
                }

                // A payment with detail rows is drawn down one detail at a time, lowering the
                // payment's and the detail's unearned figures by the same amount.
                DataSet dsPatientBillPaymentDetail = Client.PatientBillPaymentDetail.GetUnearnedIncomeByPatientBillPaymentId(nPatientBillPaymentId);
                if (dsPatientBillPaymentDetail.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow drPatientBillPaymentDetailRow in dsPatientBillPaymentDetail.Tables[0].Rows)
                    {
                        if (dUnearnedIncomeLeftToAdd == 0)
                        {
                            break;
                        }

                        int nPatientBillPaymentDetailId = Convert.ToInt32(drPatientBillPaymentDetailRow["patientbillpaymentdetailid"]);
                        double dUnearnedIncome2 = Convert.ToDouble(drPatientBillPaymentDetailRow["UnearnedIncome"]);
                        double dPayment = Convert.ToDouble(drPatientBillPaymentDetailRow["payment"]);

                        double dUnearnedIncomInUse = 0;
                        // For example, 30 still to place against details holding 20 and 15 takes
                        // 20 from the first and 10 from the second.
                        if (dUnearnedIncome2 >= dUnearnedIncomeLeftToAdd)
                        {
                            dUnearnedIncomInUse = dUnearnedIncomeLeftToAdd;
                        }
                        else
                        {
                            dUnearnedIncomInUse = dUnearnedIncome2;
                        }

                        // The running dPatientBillPaymentUnearnedIncome keeps each later detail of
                        // the same payment from writing back a stale payment total.
                        Client.PatientBillPayments.UpdateUnearnedIncome(nPatientBillPaymentId, dPatientBillPaymentUnearnedIncome - dUnearnedIncomInUse);
                        dPatientBillPaymentUnearnedIncome -= dUnearnedIncomInUse;
                        Client.PatientBillPaymentDetail.UpdateUnearned(nPatientBillPaymentDetailId, dUnearnedIncome2 - dUnearnedIncomInUse);

                        dTotalUnearnedIncome += dUnearnedIncomInUse;
                        dUnearnedIncomeLeftToAdd -= dUnearnedIncomInUse;
                    }
                }
                else
                {
                    double dUnearnedIncomInUse = 0;
                    if (dPatientBillPaymentUnearnedIncome >= dUnearnedIncomeLeftToAdd)
                    {
                        dUnearnedIncomInUse = dUnearnedIncomeLeftToAdd;
                    }
                    else
                    {
                        dUnearnedIncomInUse = dPatientBillPaymentUnearnedIncome;
                    }

                    // Without detail rows the amount comes off the payment total and is recorded
                    // as a detail on the new charge through InsertUpdateInfo.
                    Client.PatientBillPayments.UpdateUnearnedIncome(nPatientBillPaymentId, dPatientBillPaymentUnearnedIncome - dUnearnedIncomInUse);
                    Client.PatientBillPaymentDetail.InsertUpdateInfo(nPatientBillId, nChargeDetailId, nPatientBillPaymentId, 0, dUnearnedIncomInUse, 0);
                    dTotalUnearnedIncome += dUnearnedIncomInUse;
                    dUnearnedIncomeLeftToAdd -= dUnearnedIncomInUse;
                }
            }
        }

        public DataSet GetForAddUnearnedIncome(int nPatientBillId)  
        {
            const string strSql = "SELECT * FROM patientbillpayments WHERE patientbillid = ?patientbillid AND deleteduserid = 0 AND UnearnedIncome > 0;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?patientbillid", nPatientBillId } };
            return Client.GetDataSet(strSql, parameters);
        }

        /// <summary>
        /// Positive total of live refunds of live insurance payments. It can be limited to one
        /// patient insurance by splicing an extra condition into the subquery; an id of 0 or below
        /// means all.
        /// </summary>
        public DataRow GetInsurancePaymentRefund(int nPatientBillId, int nPatientInsuranceId)
        {
            // Multiplying by -1 turns the negative stored refunds into a positive total, and with
            // no refunds IFNULL gives 0; an aggregate without GROUP BY gives one row, which suits
            // GetDataRow. The ?PatientInsuranceId token at the end of the subquery is replaced as
            // text below before the query runs.
            string strSql = @"SELECT IFNULL(SUM(PatientBillPayments.Amount), 0) * -1 AS Refunds
                            FROM PatientBillPayments
                            WHERE PatientBillId = ?PatientBillId AND DeletedUserid <= 0 AND Refund = 1 
                                AND PatientBillPaymentIdOriginal IN 
                                    (SELECT PatientBillPaymentId FROM PatientBillPayments 
                                        WHERE PatientBillId = ?PatientBillId AND InsurancePayment = 1 AND Refund = 0 AND DeletedUserid <= 0 ?PatientInsuranceId);";

            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?PatientBillId", nPatientBillId } };
            if (nPatientInsuranceId > 0)
            {
                // For example, an id of 7 appends AND PatientInsuranceId = ?PatientInsuranceId to
                // the subquery and binds 7 to it.
                strSql = strSql.Replace("?PatientInsuranceId", " AND PatientInsuranceId = ?PatientInsuranceId");
                parameters.Add("?PatientInsuranceId", nPatientInsuranceId);
            }
            else
            {
                strSql = strSql.Replace("?PatientInsuranceId", "");
            }

            return Client.GetDataRow(strSql, parameters);
        }

        public int GetPatientBillIdById(int nPatientbillPaymentId)
        {
            int nRetVal = 0;
            // GetById also returns deleted payments, so a deleted payment still reports its
            // invoice; an unknown id returns 0.
            DataRow drPayment = Client.PatientBillPayments.GetById(nPatientbillPaymentId);
            if (drPayment != null)
            {
                nRetVal = Convert.ToInt32(drPayment["patientbillid"]);
            }
            return nRetVal;
        }

        /// <summary>
        /// Returns 1900-01-01 when the payment or its date is missing.
        /// </summary>
        public DateTime GetPaymentDateById(int nPatientbillPaymentId)
        {
            DateTime dtRetVal = new DateTime(1900, 1, 1);
            DataRow drPayment = Client.PatientBillPayments.GetById(nPatientbillPaymentId);
            if (drPayment != null && drPayment["paymentdate"] != DBNull.Value)
            {
                dtRetVal = Convert.ToDateTime(drPayment["paymentdate"]);
            }
            return dtRetVal;
        }

        public int GetPaymentTypeById(int nPatientbillPaymentId)
        {
            int nRetVal = 0;
            DataRow drPayment = Client.PatientBillPayments.GetById(nPatientbillPaymentId);
            if (drPayment != null)
            {
                nRetVal = Convert.ToInt32(drPayment["paymenttypeid"]);
            }
            return nRetVal;
        }

        public double GetGratuityById(int nPatientbillPaymentId)
        {
            double dRetVal = 0;
            // GetToEditByPatientBillPaymentId uses this for the payment's total tip; an unknown id
            // gives 0.
            DataRow drPayment = Client.PatientBillPayments.GetById(nPatientbillPaymentId);
            if (drPayment != null)
            {
                dRetVal = Convert.ToDouble(drPayment["Gratuity"]);
            }
            return dRetVal;
        }

        public DataRow GetGratuityDatarowById(int nPatientbillPaymentId)
        {
            const string strSql = "SELECT Gratuity FROM PatientBillPayments WHERE PatientBillPaymentId = ?patientbillpaymentid;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?patientbillpaymentid", nPatientbillPaymentId } };
            return Client.GetDataRow(strSql, parameters);
        }

        public DataSet GetByPatientBillIdForBatchPayments(int nPatientBillId)
        {
            // Same columns and order as GetByIdOriginalForBatchPayments, selected by invoice
            // instead of by original payment.
            const string strSql = "SELECT PatientBillPaymentId, BatchCheckId, Amount, refund FROM PatientBillPayments WHERE DeletedUserId = 0 AND PatientBillId = ?PatientBillId AND BatchCheckId > 0;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?PatientBillId", nPatientBillId } };
            return Client.GetDataSet(strSql, parameters);
        }

        /// <summary>
        /// Has no ORDER BY, so which insurance payment comes back first is up to the database.
        /// </summary>
        public int GetFirstInsurancePaymentId(int nPatientBillId)
        {
            const string strSql = "SELECT PatientBillPaymentId FROM PatientBillPayments WHERE PatientBillId = ?PatientBillId AND PatientBillPayments.InsurancePayment = 1 AND PatientBillPayments.DeletedUserId <= 0;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?PatientBillId", nPatientBillId } };
            return Client.GetValue<int>(strSql, parameters);
        }

        /// <summary>
        /// Total paid, rounded to cents, excluding write-offs by either type or method. Labels are
        /// compared without regard to case.
        /// </summary>
        public double GetTotalPaidRoundByPatientBillId(int nPatientBillId)
        {
            // IFNULL on both labels keeps payments with no type or method in the sum, since a !=
            // test against NULL would otherwise drop them. Refunds count with their negative
            // amounts; for example, 100.004 and -20 give 80 after rounding.
            const string strSql = @"SELECT ROUND(IFNULL(SUM(Amount), 0),2)
                            FROM 
                                PatientBillPayments 
                                LEFT JOIN PaymentTypes ON PatientBillPayments.PaymentTypeId = PaymentTypes.PaymentTypeId 
                                LEFT JOIN PaymentMethods ON PatientBillPayments.PaymentMethodId = PaymentMethods.PaymentMethodId 
                            WHERE 
                                PatientBillId = ?PatientBillId 
                                AND DeletedUserId = 0
                                AND ( LOWER(IFNULL(PaymentTypes.Label, '')) != LOWER('Write-Off') AND LOWER(IFNULL(PaymentMethods.Label, '')) != LOWER('Write-Off'));";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?PatientBillId", nPatientBillId } };
            return Client.GetValue<double>(strSql, parameters);
        }

        public DataSet GetAllPaymentsByPatientBillId(int nPatientBillId)
        {
            // The labels come from correlated subqueries with LIMIT 1, so a missing type or method
            // gives NULL rather than an empty string.
            const string strSql = @"SELECT pbp.paymentdate, (SELECT label FROM paymenttypes WHERE paymenttypeid = pbp.paymenttypeid LIMIT 1) as paymenttype, 
                            (SELECT label FROM paymentmethods WHERE paymentmethodid = pbp.paymentmethodid LIMIT 1) as paymentmethod, 
                                pbp.amount, pbp.comments 
                            FROM patientbillpayments pbp WHERE patientbillid =?nPatientBillId AND deleteduserid = 0 ORDER BY pbp.paymentdate DESC;";
            Dictionary<string, object> parameters = new Dictionary<string, object>() { { "?nPatientBillId", nPatientBillId } };
            return Client.GetDataSet(strSql, parameters);
        }

        /// <summary>
        /// The invoices are read before the credit rows are deleted, so their totals can be
        /// recalculated afterwards.
        /// </summary>
        public void DeletePatientCreditDetailById(int nPatientBillPaymentId, bool bAwardPointsForInsuranceInvoices)
        {
            DataSet dsPatientBills = Client.PatientCreditDetail.GetPatientBillIdByPatientBillPaymentId(nPatientBillPaymentId);
            Client.PatientCreditDetail.DeleteByPatientBillPaymentId(nPatientBillPaymentId);
            foreach (DataRow drPatientBill in dsPatientBills.Tables[0].Rows)
            {
                int nPatientBillId = Convert.ToInt32(drPatientBill["PatientBillId"]);
                // Each invoice is recalculated with the patient read from that invoice.
                Client.PatientBills.UpdateTotalPaidById(nPatientBillId, Client.PatientBills.GetPatientIdById(nPatientBillId), BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);
            }
            dsPatientBills.Clear();
            dsPatientBills.Dispose();
            dsPatientBills = null;
        }

        /// <summary>
        /// Reverses a payment's effect on its method balance: cash goes out of the drawer, credit
        /// rows are removed, points are returned, the gift card is credited, or the batch is
        /// reduced. Gratuity is included in the amount reversed. Returns -1 on success and 0 on
        /// failure; the only failure is a cash payment in Pre mode with no open drawer.
        /// </summary>
        private int Restore(int nPatientBillPaymentId, string strMachineName, bool bAwardPointsForInsuranceInvoices, out string strMessage)
        {
            // Retrieve things before performing anything
            strMessage = "";
            DataRow drPatientBillPayment = Client.PatientBillPayments.GetById(nPatientBillPaymentId);
            int nPatientBillId = Convert.ToInt32(drPatientBillPayment["PatientBillId"]);

            double dPaymentAmount = Convert.ToDouble(drPatientBillPayment["Amount"]);
            double dGratuity = Convert.ToDouble(drPatientBillPayment["Gratuity"]);
            // For example, a payment of 100 with a gratuity of 15 reverses 115 from the drawer,
            // points, card or batch.
            dPaymentAmount += dGratuity;

            int nPatientBatchCheckId = Convert.ToInt32(drPatientBillPayment["BatchCheckId"]);
            int nOldPatientMoneyGiftCertificates = Convert.ToInt32(drPatientBillPayment["PatientMoneyGiftCertificateId"]);
            // The method is read by label from the stored method id, so the branch follows the
            // method that was saved, not the one an edit is about to apply.
            string strPaymentMethod = Client.PaymentMethods.GetLabelById(Convert.ToInt32(drPatientBillPayment["PaymentMethodId"]));

            int nPatientId = Client.PatientBills.GetPatientIdById(nPatientBillId);
            int nNewPatientMoneyGiftCertificateId = 0;
            if (strPaymentMethod == "Cash")
            {
                int nCashStatus = Client.PaymentProcessingMgmt.GetStatusByPaymentType(PaymentProcessingMgmt.PaymentTypeAsInvoicePayment, strMachineName);
                if (nCashStatus == (int)PaymentProcessingMgmt.PaymentProcessingModes.Pre)
                {
                    bool bAutoClose = Client.GlobalSettings.GetAutoCloseCashDrawer();
                    int nCashDrawerId = Client.CashDrawer.GetIdByStatus(bAutoClose, strMachineName);

                    if (nCashDrawerId < 1)
                    {
                        strMessage = "There is no cash drawer currently open for this cashier. Please go to Back Office | Financial | Cash Drawer to open your daily cash drawer.";
                    }
                    else
                    {
                        Client.CashDrawer.Update(nCashDrawerId, JaltaLio.Definitions.CashDrawerTransactionTypes.Out, dPaymentAmount, 0);
                        nNewPatientMoneyGiftCertificateId = -1;
                    }
                }
                else
                {
                    nNewPatientMoneyGiftCertificateId = -1;
                }
            }
            else if (strPaymentMethod == "Credit")
            {
                // Credit rows are removed rather than offset, and DeletePatientCreditDetailById
                // recalculates the source invoices.
                Client.PatientBillPayments.DeletePatientCreditDetailById(nPatientBillPaymentId, bAwardPointsForInsuranceInvoices);
                nNewPatientMoneyGiftCertificateId = -1;
            }
            else if (strPaymentMethod == "Award Points")
            {
                Client.PatientAwardPoints.UpdatePatientBillUsed(nPatientId, nPatientBillId, -dPaymentAmount);
                nNewPatientMoneyGiftCertificateId = -1;
            }
            else if (strPaymentMethod == "Gift Card")
            {
                // The card stored on the payment is credited with the amount plus gratuity.
                Client.GiftCards.UpdateBalance(nPatientId, nPatientBillId, dPaymentAmount, Client.LoggedUserId, nOldPatientMoneyGiftCertificates, 1, 1);
                nNewPatientMoneyGiftCertificateId = -1;
            }
            else if (strPaymentMethod == "Batch")
            {
                Client.BatchChecks.UpdateAmount(nPatientBatchCheckId, -dPaymentAmount);
                nNewPatientMoneyGiftCertificateId = -1;
            }
            else // (strPaymentMethod == "Other")
            {
                // Every label not matched above, including the card processor methods, lands here
                // and counts as success with no balance change.
                nNewPatientMoneyGiftCertificateId = -1;
            }
            return nNewPatientMoneyGiftCertificateId;
        }

        /// <summary>
        /// Mirror of Restore for refunds: cash goes back into the drawer, points are taken again,
        /// the card is charged again, and the batch goes back up. A gift card refund with no card
        /// id (0 or below) counts as a failure.
        /// </summary>
        private int RestoreRefund(int nPatientBillPaymentIdRefund, string strMachineName, bool bAwardPointsForInsuranceInvoices, out string strMessage)
        {
            // Retrieve things before performing anything
            strMessage = "";
            DataRow drPatientBillPayment = Client.PatientBillPayments.GetById(nPatientBillPaymentIdRefund);
            int nPatientBillId = Convert.ToInt32(drPatientBillPayment["PatientBillId"]);

            // The stored refund is negative, so negating gives a positive amount; unlike Restore,
            // no gratuity is added.
            double dPaymentAmount = -Convert.ToDouble(drPatientBillPayment["Amount"]);
            int nOldPatientMoneyGiftCertificates = Convert.ToInt32(drPatientBillPayment["PatientMoneyGiftCertificateId"]);
            int nPatientBatchCheckId = Convert.ToInt32(drPatientBillPayment["BatchCheckId"]);
            string strRefundMethod = Client.PaymentMethods.GetLabelById(Convert.ToInt32(drPatientBillPayment["PaymentMethodId"]));

            int nPatientId = Client.PatientBills.GetPatientIdById(nPatientBillId);
            int nNewPatientMoneyGiftCertificateId = 0;
            if (strRefundMethod == "Cash")
            {
                int nCashStatus = Client.PaymentProcessingMgmt.GetStatusByPaymentType(PaymentProcessingMgmt.PaymentTypeAsInvoicePayment, strMachineName);
                if (nCashStatus == (int)PaymentProcessingMgmt.PaymentProcessingModes.Pre)
                {
                    bool bAutoClose = Client.GlobalSettings.GetAutoCloseCashDrawer();
                    int nCashDrawerId = Client.CashDrawer.GetIdByStatus(bAutoClose, strMachineName);

                    if (nCashDrawerId < 1)
                    {
                        strMessage = "There is no cash drawer currently open for this cashier.  Please go to Back Office | Financial | Cash Drawer to open your daily cash drawer.";
                    }
                    else
                    {
                        // Cash comes back into the drawer, the opposite of the Out movement a cash
                        // refund made.
                        Client.CashDrawer.Update(nCashDrawerId, JaltaLio.Definitions.CashDrawerTransactionTypes.In, dPaymentAmount, 0);
                        nNewPatientMoneyGiftCertificateId = -1;
                    }
                }
                else
                {
                    nNewPatientMoneyGiftCertificateId = -1;
                }
            }
            else if (strRefundMethod == "Credit")
            {
                // This removes the positive credit row that a Credit refund created.
                Client.PatientBillPayments.DeletePatientCreditDetailById(nPatientBillPaymentIdRefund, bAwardPointsForInsuranceInvoices);
                nNewPatientMoneyGiftCertificateId = -1;
            }
            else if (strRefundMethod == "Award Points")
            {
                // A positive amount takes the points again, undoing the give-back.
                Client.PatientAwardPoints.UpdatePatientBillUsed(nPatientId, nPatientBillId, dPaymentAmount);
                nNewPatientMoneyGiftCertificateId = -1;
            }
            else if (strRefundMethod == "Gift Card")
            {
                if (nOldPatientMoneyGiftCertificates > 0)
                {
                    // The card is charged again with a negative amount and the same two flags the
                    // refund used.
                    Client.GiftCards.UpdateBalance(nPatientId, nPatientBillId, -dPaymentAmount, Client.LoggedUserId, nOldPatientMoneyGiftCertificates, 1, 1);
                    nNewPatientMoneyGiftCertificateId = -1;
                }
            }
            else if (strRefundMethod == "Batch")
            {
                Client.BatchChecks.UpdateAmount(nPatientBatchCheckId, dPaymentAmount);
                nNewPatientMoneyGiftCertificateId = -1;
            }
            else // (strPaymentMethod == "Other")
            {
                nNewPatientMoneyGiftCertificateId = -1;
            }
            return nNewPatientMoneyGiftCertificateId;
        }

        /// <summary>
        /// Returns the invoice's single live payment of type "Payment". It returns null when there
        /// are none or more than one.
        /// </summary>
        public DataRow GetDataToAddInvoiceRefundAfterTrade(int nPatientBillId)
        {
            const string strSql = @"SELECT 
                        pmts.*, pmtmethods.Label AS PaymentMethodLabel
                        FROM PatientBillPayments AS pmts 
                        INNER JOIN PaymentMethods AS pmtmethods ON(pmtmethods.PaymentMethodId = pmts.PaymentMethodId)
                        WHERE pmts.PatientBillId = ?PatientBillId AND 
                        pmts.DeletedUserId = 0 AND 
                        pmts.PaymentTypeId = ?PaymentTypeId
                        ";
            // The type is looked up by the label Payment without creating it, unlike the Refund
            // and Write-Off lookups.
            int nPaymentPaymentTypeId = Client.PaymentTypes.GetIdByLabel("Payment");
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientBillId", nPatientBillId },
                { "?PaymentTypeId", nPaymentPaymentTypeId }
            };
            DataTable dtRead = Client.GetDataTable(strSql, parameters);

            if (dtRead != null && dtRead.Rows.Count == 1)
            {
                return dtRead.Rows[0];
            }

            return null;
        }

        public DataRow GetDataToUpdateInvoiceRefundAfterTrade(int nPatientBillPaymentIdRefund)
        {
            // The LEFT JOIN keeps refunds with no original payment, giving a null
            // OriginalPaymentAmount; the INNER JOINs drop a refund whose invoice or method row is
            // missing.
            const string strSql = @"SELECT Pmts.*, Pb.TotalPaid AS InvoiceTotalPaid, PmtMethods.Label AS RefundMethod, OriginalPayment.Amount AS OriginalPaymentAmount
                        FROM PatientBillPayments AS Pmts
                        INNER JOIN PatientBills AS Pb ON(Pb.PatientBillId = Pmts.PatientBillId) 
                        INNER JOIN PaymentMethods AS PmtMethods ON(PmtMethods.PaymentMethodId = Pmts.PaymentMethodId)
                        LEFT JOIN PatientBillPayments AS OriginalPayment ON(OriginalPayment.PatientBillPaymentId = Pmts.PatientBillPaymentIdOriginal)
                        WHERE Pmts.PatientBillPaymentId = ?PatientBillPaymentId";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientBillPaymentId", nPatientBillPaymentIdRefund }
            };
            return Client.GetDataRow(strSql, parameters);
        }

        /// <summary>
        /// Walnut payments still pending on the invoice, refunds excluded. "Pending" is the stored
        /// status string.
        /// </summary>
        public DataTable GetPendingWalnutPaymentsByPatientBillId(int nPatientBillId)
        {
            // Deleted rows are not filtered out, and the status is matched against the bound
            // string.
            const string strSql = @"SELECT PatientBillPaymentId, WalnutJaltaLioId FROM PatientBillPayments WHERE PatientBillId = ?PatientBillId AND WalnutJaltaLioId > 0 AND PaymentStatus = ?WalnutJaltaLioPaymentStatusPending AND Refund = 0";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientBillId", nPatientBillId },
                { "?WalnutJaltaLioPaymentStatusPending", "Pending" }
            };
            return Client.GetDataTable(strSql, parameters);
        }

        /// <summary>
        /// Syncs a Walnut payment with the bill status from Walnut. Complete sets the payment date
        /// and status. A Pending or Request Cancelled bill that is 72 hours or more past creation
        /// is expired. A still pending bill is first voided at Walnut; when that fails, an
        /// exception is thrown before the payment is touched. The out values report what happened.
        /// </summary>
        public void UpdateWalnutPayment(int nPatientBillPaymentId, int nPracticeId, int nWalnutProviderId, 
            int nWalnutBillId, string strBillWalnutId, string strBillStatus, DateTime dtCreatedDateTime, DateTime? dtCompletedDate, out bool bVoided, out bool? bExpired)
        {
            // bExpired stays null unless the payment is expired below; bVoided is set only after a
            // successful void.
            bVoided = false;
            bExpired = null;

            // One read gives the payment, its invoice's patient and the creating user's names for
            // the comment.
            DataRow drPatientBillPayment = this.GetForUpdateWalnutPayment(nPatientBillPaymentId);
            DateTime dtPaymentDate = Convert.ToDateTime(drPatientBillPayment["PaymentDate"]);
            double dAmount = Convert.ToDouble(drPatientBillPayment["Amount"]);
            string strPaymentStatus = Convert.ToString(drPatientBillPayment["PaymentStatus"]);
            string strCreatedUserName = Convert.ToString(drPatientBillPayment["CreatedUserName"]);
            string strCreatedUserFirstName = Convert.ToString(drPatientBillPayment["CreatedUserFirstName"]);
            string strCreatedUserLastName = Convert.ToString(drPatientBillPayment["CreatedUserLastName"]);
            int nPatientBillId = Convert.ToInt32(drPatientBillPayment["PatientBillId"]);
            int nPatientId = Convert.ToInt32(drPatientBillPayment["PatientId"]);

            // Final states are left untouched, so a repeated sync never changes them.
            if (strPaymentStatus == "Complete" || strPaymentStatus == "Request Cancelled" || strPaymentStatus == "Expired")
            {
                return;
            }

            // Client.Walnut maps the bill status to this system's status strings before any
            // comparison.
            string strJaltaLioPaymentStatus = Client.Walnut.GetJaltaLioPaymentStatus(strBillStatus);

            if (strJaltaLioPaymentStatus == "Complete")
            {
                // When Walnut gives no completion date, the stored payment date is kept.
                if (dtCompletedDate != null)
                {
                    dtPaymentDate = (DateTime)dtCompletedDate;
                }
                // This path marks the row edited and writes history; amount and invoice totals
                // stay as they are.
                UpdatePaymentDateAndPaymentStatus(nPatientBillPaymentId, dtPaymentDate, strJaltaLioPaymentStatus);
            }
            else if (strJaltaLioPaymentStatus == "Pending" || strJaltaLioPaymentStatus == "Request Cancelled")
            {
                // The comparison is in UTC, so dtCreatedDateTime must be UTC. For example, a bill
                // created at 10:00 UTC on a Monday expires from 10:00 UTC on the Thursday.
                if (DateTime.UtcNow >= dtCreatedDateTime.AddHours(72))
                {
                    if (strJaltaLioPaymentStatus == "Pending")
                    {
                        // The void is attempted only for Pending; a Request Cancelled bill is
                        // expired here without calling VoidBill.
                        if (Client.Walnut.VoidBill(nWalnutBillId, nPracticeId, nWalnutProviderId, strBillWalnutId) == false)
                        {
                            throw new Exception("Walnut bill was not voided");
                        }
                        else
                        {
                            bVoided = true;
                        }
                    }

                    DateTime dtDisplayCreatedDateTime = dtCreatedDateTime;
                    // When the time zone conversion fails, the UTC time is shown instead of
                    // stopping the update.
                    try
                    {
                        dtDisplayCreatedDateTime = Client.JaltaLioClock.GetDateTimeFromUniversalTime(dtDisplayCreatedDateTime, Client.LoggedPracticeTimeZone);
                    }
                    catch { }
                    // First and last name are used when either is present; otherwise the user
                    // name, which is empty when the user row is missing.
                    string strUser = strCreatedUserFirstName + " " + strCreatedUserLastName;
                    if (strUser.Trim() == "")
                    {
                        strUser = strCreatedUserName;
                    }

                    DateTime dtDisplayNow = DateTime.UtcNow;
                    try
                    {
                        dtDisplayNow = Client.JaltaLioClock.GetDateTimeFromUniversalTime(dtDisplayNow, Client.LoggedPracticeTimeZone);
                    }
                    catch { }

                    bExpired = true;
                    // The amount format adds thousands separators and two decimals, so 1234.5
                    // becomes 1,234.50, and a negative amount keeps its minus sign.
                    string strComents = "Application for $" + dAmount.ToString("#,##0.00;-#,##0.00") + " sent on " + dtDisplayCreatedDateTime.ToString("MM/dd/yyyy")
                        + " by " + strUser + ". Payment expired on " + dtDisplayNow.ToString("MM/dd/yyyy") + ".";
                    // An expired payment drops to 0 so that it no longer counts toward the invoice
                    // total paid.
                    this.UpdateAmountPaymentStatusAndComments(nPatientBillPaymentId, 0, "Expired", strComents);

                    // Award points for insurance invoices is passed as false on this automatic
                    // path.
                    Client.PatientBills.UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, true, false);
                    Client.PatientBills.UpdateProjectedIncomeData(nPatientBillId);

                    // The claim log gets a reversing entry for the old amount and an entry of 0
                    // for the new one.
                    Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, -dAmount, "Success", 0, "", "", "Payment", "");
                    Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, 0, "Success", 0, "", "", "Payment", "");
                }
            }
        }

        /// <summary>
        /// Marks a Walnut payment as cancelled by the logged user. The amount drops to 0 and the
        /// invoice totals are recalculated.
        /// </summary>
        public void UpdateWalnutPaymentAsCancelled(int nPatientBillPaymentId, DateTime dtCreatedDateTime)
        {
            DataRow drPatientBillPayment = this.GetForUpdateWalnutPayment(nPatientBillPaymentId);
            double dAmount = Convert.ToDouble(drPatientBillPayment["Amount"]);
            string strCreatedUserName = Convert.ToString(drPatientBillPayment["CreatedUserName"]);
            string strCreatedUserFirstName = Convert.ToString(drPatientBillPayment["CreatedUserFirstName"]);
            string strCreatedUserLastName = Convert.ToString(drPatientBillPayment["CreatedUserLastName"]);
            int nPatientBillId = Convert.ToInt32(drPatientBillPayment["PatientBillId"]);
            int nPatientId = Convert.ToInt32(drPatientBillPayment["PatientId"]);

            DateTime dtDisplayCreatedDateTime = dtCreatedDateTime;
            try
            {
                dtDisplayCreatedDateTime = Client.JaltaLioClock.GetDateTimeFromUniversalTime(dtDisplayCreatedDateTime, Client.LoggedPracticeTimeZone);
            }
            catch { }
            string strUser = strCreatedUserFirstName + " " + strCreatedUserLastName;
            if (strUser.Trim() == "")
            {
                strUser = strCreatedUserName;
            }

            DateTime dtDisplayNow = DateTime.UtcNow;
            try
            {
                dtDisplayNow = Client.JaltaLioClock.GetDateTimeFromUniversalTime(dtDisplayNow, Client.LoggedPracticeTimeZone);
            }
            catch { }
            // The cancelling user is named by user name only, while the creating user is named by
            // first and last name when present.
            string strUserCancel = Client.Users.GetUserNameById(Client.LoggedUserId);

            string strComents = "Application for $" + dAmount.ToString("#,##0.00;-#,##0.00") + " sent on " + dtDisplayCreatedDateTime.ToString("MM/dd/yyyy")
                        + " by " + strUser + ". Payment cancelled by " + strUserCancel + " on " + dtDisplayNow.ToString("MM/dd/yyyy") + ".";
            // Request Cancelled is one of the final states that UpdateWalnutPayment skips, so a
            // later sync leaves this row alone.
            this.UpdateAmountPaymentStatusAndComments(nPatientBillPaymentId, 0, "Request Cancelled", strComents);

            Client.PatientBills.UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, true, false);
            Client.PatientBills.UpdateProjectedIncomeData(nPatientBillId);

            Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, -dAmount, "Success", 0, "", "", "Payment", "");
            Client.PatientBillsClaimProcessing.Insert(nPatientBillId, 0, 0, "Success", 0, "", "", "Payment", "");
        }

        /// <summary>
        /// Only the comment changes here. The amount and the invoice totals are left as they were.
        /// </summary>
        public void UpdateWalnutPaymentAsRefunded(int nPatientBillPaymentId, DateTime dtCreatedDateTime)
        {
            DataRow drPatientBillPayment = this.GetForUpdateWalnutPayment(nPatientBillPaymentId);
            double dAmount = Convert.ToDouble(drPatientBillPayment["Amount"]);
            string strCreatedUserName = Convert.ToString(drPatientBillPayment["CreatedUserName"]);
            string strCreatedUserFirstName = Convert.ToString(drPatientBillPayment["CreatedUserFirstName"]);
            string strCreatedUserLastName = Convert.ToString(drPatientBillPayment["CreatedUserLastName"]);

            DateTime dtDisplayCreatedDateTime = dtCreatedDateTime;
            try
            {
                dtDisplayCreatedDateTime = Client.JaltaLioClock.GetDateTimeFromUniversalTime(dtDisplayCreatedDateTime, Client.LoggedPracticeTimeZone);
            }
            catch { }
            string strUser = strCreatedUserFirstName + " " + strCreatedUserLastName;
            if (strUser.Trim() == "")
            {
                strUser = strCreatedUserName;
            }

            DateTime dtDisplayNow = DateTime.UtcNow;
            try
            {
                dtDisplayNow = Client.JaltaLioClock.GetDateTimeFromUniversalTime(dtDisplayNow, Client.LoggedPracticeTimeZone);
            }
            catch { }
            string strUserRefund = Client.Users.GetUserNameById(Client.LoggedUserId);

            string strComents = "Application for $" + dAmount.ToString("#,##0.00;-#,##0.00") + " sent on " + dtDisplayCreatedDateTime.ToString("MM/dd/yyyy")
                        + " by " + strUser + ". Payment refunded by " + strUserRefund + " on " + dtDisplayNow.ToString("MM/dd/yyyy") + ".";
            this.UpdateComments(nPatientBillPaymentId, strComents);
        }

        public DataRow GetForUpdateWalnutPayment(int nPatientBillPaymentId)
        {
            // The INNER JOIN to PatientBills gives no row for a payment whose invoice row is
            // missing; the LEFT JOIN to Users keeps payments whose user is gone, with empty names.
            const string strSql = @"SELECT p.PaymentDate, p.Amount, p.PaymentStatus, p.PatientBillId, b.PatientId, p.UserId AS CreatedUserId, 
                            IFNULL(u.UserName, '') AS CreatedUserName, IFNULL(u.FirstName, '') AS CreatedUserFirstName, IFNULL(u.LastName, '') AS CreatedUserLastName 
                        FROM PatientBillPayments AS p 
                        INNER JOIN PatientBills AS b ON(b.PatientBillId = p.PatientBillId) 
                        LEFT JOIN Users AS u ON(u.UserId = p.UserId) 
                        WHERE p.PatientBillPaymentId = ?PatientBillPaymentId";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?PatientBillPaymentId", nPatientBillPaymentId }
            };
            return Client.GetDataRow(strSql, parameters);
        }

        /// <summary>
        /// Simpler form of the invoice payment list. It has the same three unioned row kinds,
        /// ordered oldest first, with deleted payments excluded from the first two.
        /// </summary>
        public DataTable GetForCoverWell(int nPatientBillId)
        {
            // The union takes its column names from the first select, so callers see PaymentAmt,
            // PaymentMethod, PaymentType and PaymentDate; the Amount aliases in the other two
            // selects are not the names used.
            const string strSql = @"
                SELECT
                  CAST(PatientBillPayments.PatientBillPaymentId AS SIGNED) AS PatientBillPaymentId,
                  FORMAT(PatientBillPayments.Amount, 2) AS PaymentAmt,
                  IFNULL(PaymentMethods.Label,'') AS PaymentMethod,
                  IFNULL(PaymentTypes.Label,'') AS PaymentType,                  
                  PatientBillPayments.PaymentDate
                FROM PatientBillPayments
                  LEFT JOIN PaymentTypes ON PaymentTypes.PaymentTypeId = PatientBillPayments.PaymentTypeId
                  LEFT JOIN PaymentMethods ON PaymentMethods.PaymentMethodId = PatientBillPayments.PaymentMethodId
                WHERE PatientBillPayments.PatientBillID = ?patientbillid
                  AND PatientBillPayments.deleteduserid = 0
                GROUP BY PatientBillPayments.PatientBillPaymentId

                UNION

                SELECT
                  PatientBillPayments.PatientBillPaymentId,
                  FORMAT(IFNULL(SUM(IFNULL((PatientBillPaymentDetailAdjustments.units * PatientBillPaymentDetailAdjustments.amount), 0 )), 0), 2) AS Amount,
                  'Adjustment' AS PaymentMethod,
                  'Adjustment' AS PaymentType,
                  PatientBillPayments.PaymentDate
                FROM PatientBillPaymentDetailAdjustments
                  INNER JOIN patientbillpayments
                    ON (PatientBillPaymentDetailAdjustments.patientbillpaymentid = patientbillpayments.patientbillpaymentid
                        AND patientbillpayments.deleteduserid = 0)
                  INNER JOIN PatientChargeDetail
                    ON (PatientBillPaymentDetailAdjustments.patientchargedetailid = PatientChargeDetail.patientchargedetailid)
                WHERE patientbillpayments.patientbillid = ?patientbillid
                  AND PatientBillPayments.deleteduserid = 0
                GROUP BY PatientBillPayments.PatientBillPaymentId

                UNION

                SELECT
                  -1 AS PatientBillPaymentId,
                  FORMAT(pbp.Amount, 2) AS Amount,
                  IFNULL(PaymentMethods.Label, '') AS PaymentMethod,
                  IFNULL(PaymentTypes.Label, '') AS PaymentType,
                  pbp.PaymentDate
                FROM PatientBillPayments AS pbp
                  INNER JOIN GiftCards AS gc ON(gc.PatientMoneyGiftCertificateId = pbp.PatientMoneyGiftCertificateId)
                  LEFT JOIN PaymentTypes ON(PaymentTypes.PaymentTypeId = pbp.PaymentTypeId)
                  INNER JOIN PaymentMethods ON(PaymentMethods.PaymentMethodId = pbp.PaymentMethodId)
                WHERE
                  gc.PatientBillId = ?patientbillid
                  AND pbp.PaymentMethodId = ?GiftCardPaymentMethodId
                  AND pbp.DeletedUserId = 0
                  AND pbp.Refund = 0
                  AND pbp.WriteOff = 0
                  AND gc.DeletedUserId = 0
                ORDER BY PaymentDate;";
            int nGiftCardPaymentMethodId = Client.PaymentMethods.GetIdByLabel("Gift Card", "Gift Card");
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?patientbillid", nPatientBillId },
                { "?GiftCardPaymentMethodId", nGiftCardPaymentMethodId }
            };
            return Client.GetDataTable(strSql, parameters);
        }
        #endregion
    }
}
