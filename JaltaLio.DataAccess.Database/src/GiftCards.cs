/*
 * Keeps gift card balances in the giftcards table and records each change through
 * GiftCardsHistory. Every method runs parameterized MySQL through Client, which also reaches
 * PatientBills, PatientChargeDetail, PatientBillPayments and PaymentMethods. One certificate
 * number can own several rows, so balance queries sum RemainingAmount across them and skip rows
 * whose DeletedUserId is nonzero; the available-balance queries also skip inactive rows. Most
 * mutating methods read the current amounts, compute the new value in C#, write it with an UPDATE
 * and then insert a history row, often with a balance that is re-read after the UPDATE, so the
 * write must come before the history call. Deletion only stamps DeletedUserId and DeletedDate.
 */
using MySql.Data.MySqlClient;
using System;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Calls to its own methods go through Client.GiftCards rather than directly, so every call
    /// takes the same path as calls from other data objects.
    /// </summary>
    public class GiftCards : DataAccessObject, IGiftCards
    {
        /// <summary>
        /// Sums RemainingAmount over the patient's active, non-deleted rows without looking at
        /// PatientBills, so rows whose bill was deleted still count here but not in
        /// GetAvailableBalanceByPatientId. IFNULL turns the NULL that SUM gives over no rows into
        /// 0.
        /// </summary>
        public double GetBalanceAllByPatientId(int nPatientId)
        {
            string strSQLCommand = "SELECT IFNULL(SUM(remainingamount),0) AS balance " +
                                   "FROM " +
                                   "  giftcards " +
                                   "WHERE " +
                                   "  patientid = ?patientid " +
                                   "AND DeletedUserId = 0 " +
                                   "AND Active = 1;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?patientid", nPatientId);

            return Client.GetValue<double>(strSQLCommand, oParameters);
        }

        /// <summary>
        /// The INNER JOIN drops any card row with no matching PatientBills row, and the bill must
        /// also be non-deleted. Negative RemainingAmount values are included. Example: active rows
        /// of 40 and -10 on live bills give 30.
        /// </summary>
        public double GetAvailableBalanceByPatientId(int nPatientId)
        {
            string strSQLCommand = @"
                        SELECT 
                            IFNULL(SUM(gc.RemainingAmount), 0) AS balance 
                        FROM GiftCards AS gc
                            INNER JOIN PatientBills AS pb ON gc.PatientBillId = pb.PatientBillId
                        WHERE 
                            gc.Active = 1 AND 
                            gc.deleteduserid = 0 AND 
                            pb.DeletedUserId = 0 AND 
                            gc.PatientId = ?PatientId;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?PatientId", nPatientId);

            return Client.GetValue<double>(strSQLCommand, oParameters);
        }

        /// <summary>
        /// Sums only rows with PatientId 0, which other queries treat as cards not tied to one
        /// patient. Unlike the per-patient sums, RemainingAmount &gt; 0 is required here, so rows
        /// of 30 and -10 give 30 rather than 20.
        /// </summary>
        public double GetAvailableBalanceForAllPatients()
        {
            string strSQLCommand = @"
                            SELECT
                                IFNULL(SUM(gc.RemainingAmount), 0)
                            FROM GiftCards AS gc
                                INNER JOIN PatientBills AS pb ON gc.PatientBillId = pb.PatientBillId
                            WHERE
                                gc.RemainingAmount > 0 AND 
                                gc.Active = 1 AND 
                                gc.deleteduserid = 0 AND 
                                pb.DeletedUserId = 0 AND 
                                gc.PatientId = 0;";

            return Client.GetValue<double>(strSQLCommand);
        }

        /// <summary>
        /// There is no DeletedUserId filter, so a soft-deleted row is still found; Delete depends
        /// on this when it resolves an id from a charge detail.
        /// </summary>
        public System.Data.DataRow GetByPatientChargeDetailId(int nPatientChargeDetailId)
        {

            string strSQLCommand = "SELECT * FROM giftcards WHERE patientchargedetailid = ?patientchargedetailid;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?patientchargedetailid", nPatientChargeDetailId);

            return Client.GetDataRow(strSQLCommand, oParameters);
        }
        /// <summary>
        /// Returns 0 when no row matches; Delete reads 0 as nothing to delete.
        /// </summary>
        public int GetIdByPatientChargeDetailId(int nPatientChargeDetailId)
        {
            int nReturn = 0;

            DataRow drGiftCard = Client.GiftCards.GetByPatientChargeDetailId(nPatientChargeDetailId);
            if (drGiftCard != null)
            {
                nReturn = Convert.ToInt32(drGiftCard["patientmoneygiftcertificateid"]);
            }

            return nReturn;
        }

        /// <summary>
        /// The WHERE test on PatientBills.DeletedUserID turns the LEFT JOIN into a required match,
        /// because a missing bill gives NULL and NULL = 0 is not true. The card row's own
        /// DeletedUserId is not checked.
        /// </summary>
        public int GetIdByMoneyGiftCertificateId(string strMoneyGiftCerticateId)
        {
            string strSQLCommand = "SELECT giftcards.patientmoneygiftcertificateid FROM giftcards " +
                                   "  LEFT JOIN PatientBills ON giftcards.PatientBillID = PatientBills.PatientBillID " +
                                   "WHERE (moneygiftcertificateid = ?moneygiftcerticateid AND PatientBills.DeletedUserID = 0);";

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?moneygiftcerticateid", strMoneyGiftCerticateId);

            return Client.GetValue<int>(strSQLCommand, oParameters);
        }

        /// <summary>
        /// Has no deleted or active filter, so Delete can still read a row it has just
        /// soft-deleted. PatientName is an empty string when no patient matches, because CONCAT
        /// with a NULL part yields NULL and IFNULL replaces it.
        /// </summary>
        public DataRow GetById(int nPatientMoneyGiftCertificateId)
        {
            string strSQLCommand = @"SELECT
                            gc.*,
                            IFNULL(CONCAT(pt.lastname, ', ', pt.firstname), '') AS PatientName
                        FROM giftcards AS gc
                        LEFT JOIN Patients AS pt ON(pt.PatientId = gc.PatientId)
                        WHERE
                            gc.patientmoneygiftcertificateid = ?patientmoneygiftcertificateid";

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?patientmoneygiftcertificateid", nPatientMoneyGiftCertificateId);

            return Client.GetDataRow(strSQLCommand, oParameters);
        }

        /// <summary>
        /// nAddSub 0 subtracts dAmount from the card and any other value adds it, while the history
        /// amount is logged with the opposite sign to the balance change. Example: a balance of 50
        /// and an amount of 20 give 30 with history 20 when nAddSub is 0, or 70 with history -20
        /// when it is 1. If the row is missing, the start balance is 0 and the number is empty, and
        /// the UPDATE changes nothing.
        /// </summary>
        public void UpdateBalance(int nPatientId, int nPatientBillId, double dAmount, int nUserId, int nPatientMoneyGiftCertificateId, int nAddSub, int nHistoryAction)
        {
            double dCurrentBalance = 0;
            double dNewBalance = 0;
            string strMoneyGiftCertificateId = "";
            double dHistoryAmount = dAmount;

            // The read must come before the UPDATE, because the new balance is computed from the
            // stored RemainingAmount.
            DataRow dr = Client.GiftCards.GetById(nPatientMoneyGiftCertificateId);
            if (dr != null)
            {
                dCurrentBalance = Convert.ToDouble(dr["remainingamount"]);
                strMoneyGiftCertificateId = dr["moneygiftcertificateid"].ToString();
            }

            // To subtract
            if (nAddSub == 0)
            {
                dNewBalance = dCurrentBalance - dAmount;
            }
            // To add
            else
            {
                // Only the add branch negates the history amount, so additions are logged negative
                // and subtractions positive.
                dHistoryAmount = -dHistoryAmount;
                dNewBalance = dCurrentBalance + dAmount;
            }

            string strSQLCommand = "UPDATE giftcards SET remainingamount = ?giftcardbalance WHERE patientmoneygiftcertificateid = ?giftcardid;";
            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?giftcardbalance", dNewBalance);
            oParameters.Add("?giftcardid", nPatientMoneyGiftCertificateId);

            Client.Execute(strSQLCommand, oParameters);

            // No history row is written when there is no bill to attach it to, that is, when
            // nPatientBillId is 0 or negative.
            if (nPatientBillId > 0)
            {
                // Read after the UPDATE, so the logged balance is the certificate-wide sum that
                // already includes this card's new RemainingAmount.
                double dFullBalance = Client.GiftCards.GetFullBalanceById(nPatientMoneyGiftCertificateId);
                Client.GiftCardsHistory.Insert(strMoneyGiftCertificateId, dHistoryAmount, dFullBalance, nPatientId, nPatientBillId, nHistoryAction, nUserId);
            }
        }

        /// <summary>
        /// The UPDATE matches on the certificate number and has no DeletedUserId filter, so every
        /// row with that number is reassigned, including soft-deleted ones. The lookup that follows
        /// reads only non-deleted rows; if none remain, no history row is written.
        /// </summary>
        public void UpdatePatientId(string strMoneyGiftCertificateId, int nPatientId, int nHistoryAction)
        {
            string strSQLCommand = "UPDATE GiftCards SET PatientId = ?PatientId WHERE MoneyGiftCertificateId = ?MoneyGiftCertificateId;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?PatientId", nPatientId);
            oParameters.Add("?MoneyGiftCertificateId", strMoneyGiftCertificateId);

            Client.Execute(strSQLCommand, oParameters);

            int nPatientMoneyGiftCertificateId = 0;
            int nOriginalPurchasedByPatientId = 0;
            int nPatientBillId = 0;

            // The changed PatientId is not read back from this row; only the id, the original
            // purchaser and the bill are used.
            DataRow dr = Client.GiftCards.GetByMoneyGiftCertificateId(strMoneyGiftCertificateId);
            if (dr != null)
            {
                nPatientMoneyGiftCertificateId = Convert.ToInt32(dr["PatientMoneyGiftCertificateId"]);
                nOriginalPurchasedByPatientId = Convert.ToInt32(dr["PurchasedByPatientId"]);
                nPatientBillId = Convert.ToInt32(dr["PatientBillId"]);
            }

            if (nPatientMoneyGiftCertificateId > 0)
            {
                double dFullBalance = Client.GiftCards.GetFullBalanceByMoneyGiftCertificateId(strMoneyGiftCertificateId);
                // Logs an amount of 0 because only the owner changed. The history patient is the
                // original purchaser, not the new nPatientId, and the balance is the sum over
                // every non-deleted row with this number.
                Client.GiftCardsHistory.Insert(strMoneyGiftCertificateId, 0, dFullBalance, nOriginalPurchasedByPatientId, nPatientBillId, nHistoryAction, Client.LoggedUserId);
            }
        }

        /// <summary>
        /// Sums InitialAmount over the bill's non-deleted cards whatever their Active state; IFNULL
        /// gives 0 for a bill with no cards.
        /// </summary>
        public double GetAmountByPatientBillId(int nPatientBillId)
        {
            string strSQLCommand = "SELECT IFNULL(SUM(InitialAmount), 0) AS amount FROM GiftCards WHERE PatientBillId = ?PatientBillId AND DeletedUserId = 0;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?PatientBillId", nPatientBillId);

            return Client.GetValue<double>(strSQLCommand, oParameters);
        }

        /// <summary>
        /// Same filter as GetAmountByPatientBillId, but sums RemainingAmount, so the two differ by
        /// what has been spent from the bill's cards.
        /// </summary>
        public double GetBalanceByPatientBillId(int nPatientBillId)
        {
            string strSQLCommand = "SELECT IFNULL(SUM(RemainingAmount), 0) AS balance FROM GiftCards WHERE PatientBillId = ?PatientBillId AND DeletedUserId = 0;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?PatientBillId", nPatientBillId);

            return Client.GetValue<double>(strSQLCommand, oParameters);
        }

        /// <summary>
        /// With bExcludeDeleted false every row of the bill is returned. The query has no ORDER BY,
        /// so the first and last rows that callers depend on follow whatever order MySQL returns.
        /// </summary>
        public DataSet GetByPatientBillId(int nPatientBillId, bool bExcludeDeleted)
        {
            string strSQLCommand = "SELECT * FROM GiftCards WHERE PatientBillId = ?PatientBillId";

            if (bExcludeDeleted)
            {
                strSQLCommand += " AND DeletedUserId = 0;";
            }

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?PatientBillId", nPatientBillId);

            return Client.GetDataSet(strSQLCommand, oParameters);
        }

        /// <summary>
        /// Spreads a reduction across the bill's non-deleted cards in row order. Each card with a
        /// positive balance gives up as much as it holds. The last row is always processed, even at
        /// zero or below, and takes any shortfall as a negative balance. Example: cards of 30, 20
        /// and 0 with 70 to reduce end at 0, 0 and -20, with history amounts of -30, -20 and -20.
        /// </summary>
        public void UpdateReduceRemainingAmount(int nPatientBillId, int nPatientId, double dAmount, int nHistoryAction)
        {
            DataSet ds = Client.GiftCards.GetByPatientBillId(nPatientBillId, true);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                DataTable dtbl = ds.Tables[0];

                // Counts down as each card absorbs part of the amount; once it reaches zero the
                // loop stops early.
                double dAmountToReduce = dAmount;
                int nRowCount = dtbl.Rows.Count;
                int nRowIndex = 0;

                foreach (DataRow dr in dtbl.Rows)
                {
                    nRowIndex++;

                    int nPatientMoneyGiftCertificateId = Convert.ToInt32(dr["PatientMoneyGiftCertificateId"]);
                    string strMoneyGiftCertificateId = Convert.ToString(dr["MoneyGiftCertificateId"]);
                    double dRemainingAmount = Convert.ToDouble(dr["RemainingAmount"]);

                    // Cards at zero or below are skipped unless they are last, so the shortfall
                    // always has a row to land on.
                    if (dRemainingAmount > 0 || nRowIndex == nRowCount)
                    {
                        double dUpdatedRemainingAmount = dRemainingAmount;
                        double dHistoryAmount = 0;

                        // Increase the remaining amount if needed to prevent negative values
                        if (dAmountToReduce > dRemainingAmount)
                        {
                            // Put the remaining balance in the last gift card
                            if (nRowIndex == nRowCount)
                            {
                                // On the last card, the shortfall beyond this card's balance is
                                // written as a negative RemainingAmount, and history logs the whole
                                // remaining amount. Example: 70 still owed and 20 remaining gives
                                // a stored RemainingAmount of -50 and a history amount of 70.
                                dUpdatedRemainingAmount = dRemainingAmount - dAmountToReduce;
                                dHistoryAmount = dAmountToReduce;
                            }
                            else
                            {
                                // A card that is not last is emptied, never driven below zero, and
                                // the rest moves on to the next card. Example: 40 owed against 25
                                // sets this card to 0, logs 25 and leaves 15.
                                dUpdatedRemainingAmount = 0;
                                dHistoryAmount = dRemainingAmount;
                            }

                            // On the last card this leaves a positive remainder, for example 70 -
                            // 20 = 50, but the loop ends anyway because no rows follow.
                            dAmountToReduce -= dRemainingAmount;
                        }
                        else
                        {
                            // The whole remaining amount fits on this card. Example: 15 against 50
                            // leaves 35, logs 15 and sets the amount to reduce to 0, which
                            // triggers the break below.
                            dUpdatedRemainingAmount = dRemainingAmount - dAmountToReduce;
                            dHistoryAmount = dAmountToReduce;
                            dAmountToReduce = 0;
                        }

                        string strSQLCommand = "UPDATE GiftCards SET RemainingAmount = ?RemainingAmount WHERE PatientMoneyGiftCertificateId = ?PatientMoneyGiftCertificateId;";

                        Dictionary<string, object> oParameters = new Dictionary<string, object>();
                        oParameters.Add("?RemainingAmount", dUpdatedRemainingAmount);
                        oParameters.Add("?PatientMoneyGiftCertificateId", nPatientMoneyGiftCertificateId);

                        Client.Execute(strSQLCommand, oParameters);

                        // The history amount is negated so reductions show as negative, and the
                        // balance logged is this card's own new RemainingAmount rather than the
                        // certificate-wide sum that UpdateBalance logs.
                        Client.GiftCardsHistory.Insert(strMoneyGiftCertificateId, -dHistoryAmount, dUpdatedRemainingAmount, nPatientId, nPatientBillId, nHistoryAction, Client.LoggedUserId);

                        if (dAmountToReduce <= 0)
                        {
                            break;
                        }
                    }
                }
            }

            // The DataSet is cleared and disposed whether or not any row was processed.
            if (ds != null)
            {
                ds.Tables[0].Clear();
                ds.Clear();
                ds.Dispose();
                ds = null;
            }
        }

        /// <summary>
        /// When a bill's total cost exceeds what has been paid, the gap is taken out of the
        /// InitialAmount of the bill's cards in row order through
        /// PatientChargeDetail.UpdateGiftCard. Nothing happens when paid is greater than or equal
        /// to cost. Example: cost 100 and paid 60 give 40; cards of 25 and 50 become 0 and 35.
        /// </summary>
        public void DecreaseAmountAsTotalPaidByPatientBillId(int nPatientBillId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            double dTotalCost = Client.PatientBills.GetTotalCostById(nPatientBillId);
            double dTotalPaid = Client.PatientBills.GetTotalPaidById(nPatientBillId);

            if (dTotalCost > dTotalPaid)
            {
                double dAmountReduce = dTotalCost - dTotalPaid;

                DataSet ds = Client.GiftCards.GetByPatientBillId(nPatientBillId, true);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    int nRowCount = ds.Tables[0].Rows.Count;
                    int nRowIndex = 0;

                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        nRowIndex++;

                        double dInitialAmount = Convert.ToDouble(dr["InitialAmount"]);

                        // Cards with no initial amount are skipped unless they are last, so the
                        // last row always takes whatever is left.
                        if (dInitialAmount > 0 || nRowIndex == nRowCount)
                        {
                            int nPatientChargeDetailId = Convert.ToInt32(dr["PatientChargeDetailId"]);
                            string strMoneyGiftCertificateId = Convert.ToString(dr["MoneyGiftCertificateId"]);
                            int nPatientId = Convert.ToInt32(dr["PatientId"]);
                            double dUpdateInitialAmount = dInitialAmount;

                            // A card that can absorb the whole gap, or the last card in every
                            // case, takes all of it; the last card can therefore end with a
                            // negative InitialAmount. Otherwise the card drops to 0 and the gap
                            // shrinks by its InitialAmount.
                            if (dInitialAmount - dAmountReduce > 0 || nRowIndex == nRowCount)
                            {
                                dUpdateInitialAmount = dInitialAmount - dAmountReduce;
                                dAmountReduce = 0;
                            }
                            else
                            {
                                dUpdateInitialAmount = 0;
                                dAmountReduce = dAmountReduce - dInitialAmount;
                            }

                            // The amount change goes through the charge detail object instead of a
                            // direct UPDATE here, and it also receives the award-point and
                            // computer details.
                            Client.PatientChargeDetail.UpdateGiftCard(nPatientChargeDetailId, strMoneyGiftCertificateId,
                                                                        dUpdateInitialAmount, nPatientId, false, bAwardPointsForInsuranceInvoices,
                                                                        strComputerName, strComputerUserName);

                            if (dAmountReduce <= 0)
                            {
                                break;
                            }
                        }
                    }

                    // Disposal happens only inside the branch where rows were found; the other
                    // paths leave the DataSet for the garbage collector.
                    ds.Clear();
                    ds.Dispose();
                    ds = null;
                }
            }
        }

        /// <summary>
        /// Only the first row of the bill is changed: InitialAmount and RemainingAmount both rise
        /// by dAmount, the history logs dAmount with that card's new balance, and the card's charge
        /// detail price columns are set to the new InitialAmount. PatientBills.Calculate then
        /// recomputes the bill. Example: initial 50, remaining 20 and an increase of 30 give 80 and
        /// 50, and the charge detail is priced at 80.
        /// </summary>
        public void UpdateIncreaseAmount(int nPatientBillId, int nPatientId, double dAmount, int nHistoryAction, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            DataSet ds = Client.GiftCards.GetByPatientBillId(nPatientBillId, true);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                DataTable dtbl = ds.Tables[0];

                double dAmountIncrease = dAmount;

                int nPatientMoneyGiftCertificateId = Convert.ToInt32(dtbl.Rows[0]["PatientMoneyGiftCertificateId"]);
                string strMoneyGiftCertificateId = Convert.ToString(dtbl.Rows[0]["MoneyGiftCertificateId"]);
                double dInitialAmount = Convert.ToDouble(dtbl.Rows[0]["InitialAmount"]);
                double dRemainingAmount = Convert.ToDouble(dtbl.Rows[0]["RemainingAmount"]);
                int nPatientChargeDetailId = Convert.ToInt32(dtbl.Rows[0]["PatientChargeDetailId"]);

                double dUpdatedInitialAmount = dInitialAmount + dAmountIncrease;
                double dUpdatedRemainingAmount = dRemainingAmount + dAmountIncrease;

                // Update GiftCards
                string strSQLCommand = "UPDATE GiftCards SET InitialAmount = ?InitialAmount, RemainingAmount = ?RemainingAmount WHERE PatientMoneyGiftCertificateId = ?PatientMoneyGiftCertificateId;";

                Dictionary<string, object> oParameters = new Dictionary<string, object>();
                oParameters.Add("?InitialAmount", dUpdatedInitialAmount);
                oParameters.Add("?RemainingAmount", dUpdatedRemainingAmount);
                oParameters.Add("?PatientMoneyGiftCertificateId", nPatientMoneyGiftCertificateId);

                Client.Execute(strSQLCommand, oParameters);

                Client.GiftCardsHistory.Insert(strMoneyGiftCertificateId, dAmount, dUpdatedRemainingAmount, nPatientId, nPatientBillId, nHistoryAction, Client.LoggedUserId);

                // Update PatientBills and PatientChargeDetail
                string strSQLCommand2 = "UPDATE PatientChargeDetail SET PriceEach = ?PriceEach, TotalPrice = ?TotalPrice, TotalAmount = ?TotalAmount WHERE PatientChargeDetailId = ?PatientChargeDetailId;";

                // PriceEach, TotalPrice and TotalAmount all get the same value, which keeps the
                // charge line equal to the card's new InitialAmount.
                Dictionary<string, object> oParameters2 = new Dictionary<string, object>();
                oParameters2.Add("?PriceEach", dUpdatedInitialAmount);
                oParameters2.Add("?TotalPrice", dUpdatedInitialAmount);
                oParameters2.Add("?TotalAmount", dUpdatedInitialAmount);
                oParameters2.Add("?PatientChargeDetailId", nPatientChargeDetailId);

                Client.Execute(strSQLCommand2, oParameters2);

                // Runs after both UPDATEs, so the recalculation sees the changed charge detail.
                Client.PatientBills.Calculate(nPatientBillId, false, false, false, false, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
            }

            if (ds != null)
            {
                ds.Tables[0].Clear();
                ds.Clear();
                ds.Dispose();
                ds = null;
            }
        }

        /// <summary>
        /// The counterpart of DecreaseAmountAsTotalPaidByPatientBillId for overpayment: the whole
        /// surplus goes onto the first card's InitialAmount through
        /// PatientChargeDetail.UpdateGiftCard. Example: cost 80 and paid 100 raise a first card of
        /// 50 to 70. Nothing happens when paid does not exceed cost.
        /// </summary>
        public void IncreaseAmountAsTotalPaidByPatientBillId(int nPatientBillId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            double dTotalCost = Client.PatientBills.GetTotalCostById(nPatientBillId);
            double dTotalPaid = Client.PatientBills.GetTotalPaidById(nPatientBillId);

            if (dTotalPaid > dTotalCost)
            {
                double dAmountIncrease = dTotalPaid - dTotalCost;

                DataSet ds = Client.GiftCards.GetByPatientBillId(nPatientBillId, true);
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables[0].Rows[0];

                    int nPatientChargeDetailId = Convert.ToInt32(dr["PatientChargeDetailId"]);
                    string strMoneyGiftCertificateId = Convert.ToString(dr["MoneyGiftCertificateId"]);
                    double dInitialAmount = Convert.ToDouble(dr["InitialAmount"]);
                    int nPatientId = Convert.ToInt32(dr["PatientId"]);
                    double dUpdateInitialAmount = dInitialAmount + dAmountIncrease;

                    Client.PatientChargeDetail.UpdateGiftCard(nPatientChargeDetailId, strMoneyGiftCertificateId,
                                                                dUpdateInitialAmount, nPatientId, false, bAwardPointsForInsuranceInvoices,
                                                                strComputerName, strComputerUserName);

                    ds.Clear();
                    ds.Dispose();
                    ds = null;
                }
            }
        }

        /// <summary>
        /// Refills the bill's non-deleted cards whose RemainingAmount differs from InitialAmount,
        /// in row order, capping each at its InitialAmount and carrying the rest to the next card.
        /// Whatever is left after the last row is not applied anywhere. Example: cards of (50
        /// initial, 10 remaining), (40, 40) and (30, 0) with 50 to add become 50, unchanged and 10,
        /// with history amounts of 40 and 10.
        /// </summary>
        public void UpdateIncreaseRemainingAmountAsInitialAmount(int nPatientBillId, int nPatientId, double dAmount, int nHistoryAction)
        {
            DataSet ds = Client.GiftCards.GetByPatientBillId(nPatientBillId, true);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                DataTable dtbl = ds.Tables[0];

                double dAmountIncrease = dAmount;

                foreach (DataRow dr in dtbl.Rows)
                {
                    int nPatientMoneyGiftCertificateId = Convert.ToInt32(dr["PatientMoneyGiftCertificateId"]);
                    string strMoneyGiftCertificateId = Convert.ToString(dr["MoneyGiftCertificateId"]);
                    double dInitialAmount = Convert.ToDouble(dr["InitialAmount"]);
                    double dRemainingAmount = Convert.ToDouble(dr["RemainingAmount"]);

                    // If there is any gift card that has a remaining amount, we have to update it first
                    if (dInitialAmount != dRemainingAmount)
                    {
                        double dUpdatedRemainingAmount = dRemainingAmount;
                        double dHistoryAmount = 0;

                        // The cap branch also applies when RemainingAmount is above InitialAmount.
                        // In that case the card is lowered to InitialAmount, the logged amount is
                        // negative and the excess is added to what is still to be applied.
                        if (dRemainingAmount + dAmountIncrease > dInitialAmount)
                        {
                            dUpdatedRemainingAmount = dInitialAmount;
                            dHistoryAmount = dInitialAmount - dRemainingAmount;
                            dAmountIncrease = dAmountIncrease - dHistoryAmount;
                        }
                        else
                        {
                            dHistoryAmount = dAmountIncrease;
                            dUpdatedRemainingAmount = dRemainingAmount + dHistoryAmount;
                            dAmountIncrease = 0;
                        }

                        string strSQLCommand = "UPDATE GiftCards SET RemainingAmount = ?RemainingAmount WHERE PatientMoneyGiftCertificateId = ?PatientMoneyGiftCertificateId;";

                        Dictionary<string, object> oParameters = new Dictionary<string, object>();
                        oParameters.Add("?RemainingAmount", dUpdatedRemainingAmount);
                        oParameters.Add("?PatientMoneyGiftCertificateId", nPatientMoneyGiftCertificateId);

                        Client.Execute(strSQLCommand, oParameters);

                        // Logs the positive amount actually added and the card's own new balance,
                        // not the certificate-wide sum.
                        Client.GiftCardsHistory.Insert(strMoneyGiftCertificateId, dHistoryAmount, dUpdatedRemainingAmount, nPatientId, nPatientBillId, nHistoryAction, Client.LoggedUserId);

                        if (dAmountIncrease <= 0)
                        {
                            break;
                        }
                    }
                }
            }

            if (ds != null)
            {
                ds.Tables[0].Clear();
                ds.Clear();
                ds.Dispose();
                ds = null;
            }
        }

        /// <summary>
        /// Each gift card payment on the bill that uses the given payment method is added to that
        /// card's RemainingAmount through UpdateBalance with nAddSub 1. Because the bill id is
        /// passed through, UpdateBalance writes a history row whenever it is positive, logged with
        /// the negated amount under the logged-in user.
        /// </summary>
        public void UpdateBalanceByPatientBillId(int nPatientBillId, int nPaymentMethodId, int nPatientId, int nHistoryAction)
        {
            DataSet ds = Client.PatientBillPayments.GetGiftCardIdsAndAmount(nPatientBillId, nPaymentMethodId);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    int nPatientMoneyGiftCertificateId = Convert.ToInt32(dr["patientmoneygiftcertificateid"]);
                    double dAmount = Convert.ToDouble(dr["amount"]);

                    Client.GiftCards.UpdateBalance(nPatientId, nPatientBillId, dAmount, Client.LoggedUserId, nPatientMoneyGiftCertificateId, 1, nHistoryAction);
                }
            }

            if (ds != null)
            {
                ds.Tables[0].Clear();
                ds.Clear();
                ds.Dispose();
                ds = null;
            }
        }

        /// <summary>
        /// Uses the same filter as GetAvailableByPatientId: positive balance, non-deleted, active,
        /// on a non-deleted bill, and either unassigned (PatientId 0) or assigned to this patient.
        /// True therefore means that list would not be empty. The WHERE test on ptb also drops
        /// cards with no bill row.
        /// </summary>
        public bool AreThereAvailableByPatientId(int nPatientId)
        {
            string strSQLCommand = @"
                        SELECT
                            COUNT(gc.PatientMoneyGiftCertificateId) AS count
                        FROM giftcards AS gc
                            LEFT JOIN PatientBills ptb ON gc.PatientBillID = ptb.PatientBillID
                            LEFT JOIN Patients pt ON gc.purchasedbypatientid = pt.patientID
                        WHERE
                            gc.remainingamount > 0 AND
                            gc.deleteduserid = 0 AND
                            gc.active = 1 AND
                            ptb.DeletedUserID = 0 AND
                            (gc.PatientId = 0 OR gc.PatientId = ?PatientId);";

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?PatientId", nPatientId);

            return Client.GetValue<int>(strSQLCommand, oParameters) > 0;
        }

        /// <summary>
        /// Returns one row per card row, not per certificate number, so a number holding several
        /// funded rows appears several times. OriginalPurchaser is NULL when the purchaser is not
        /// found, because there is no IFNULL around the CONCAT here.
        /// </summary>
        public DataTable GetAvailableByPatientId(int nPatientId)
        {
            string strSQLCommand = @"
                            SELECT
                                gc.PatientMoneyGiftCertificateId,
                                CONCAT(pt.lastname, ', ', pt.firstname) AS OriginalPurchaser,
                                gc.CreatedDate,
                                gc.InitialAmount,
                                gc.RemainingAmount,
                                gc.moneygiftcertificateid
                            FROM giftcards AS gc
                                LEFT JOIN PatientBills ptb ON gc.PatientBillID = ptb.PatientBillID
                                LEFT JOIN Patients pt ON gc.purchasedbypatientid = pt.patientID
                            WHERE 
                                gc.remainingamount > 0 AND
                                gc.deleteduserid = 0 AND
                                gc.active = 1 AND
                                ptb.DeletedUserID = 0 AND
                                (gc.PatientId = 0 OR gc.PatientId = ?PatientId);";

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?PatientId", nPatientId);

            return Client.GetDataTable(strSQLCommand, oParameters);
        }

        /// <summary>
        /// The same availability filter as GetAvailableByPatientId, narrowed to one certificate
        /// number; the number itself is not among the returned columns.
        /// </summary>
        public DataSet GetByMoneyGiftCertificateIdAndPatientId(string strMoneyGiftCertificateId, int nPatientId)
        {
            string strSQLCommand = @"
                            SELECT
                                gc.PatientMoneyGiftCertificateId,
                                CONCAT(pt.lastname, ', ', pt.firstname) AS OriginalPurchaser,
                                gc.CreatedDate,
                                gc.InitialAmount,
                                gc.RemainingAmount
                            FROM giftcards AS gc
                                LEFT JOIN PatientBills ptb ON gc.PatientBillID = ptb.PatientBillID
                                LEFT JOIN Patients pt ON gc.purchasedbypatientid = pt.patientID
                            WHERE 
                                gc.moneygiftcertificateid = ?moneygiftcertificateid AND
                                gc.remainingamount > 0 AND
                                gc.deleteduserid = 0 AND
                                gc.active = 1 AND
                                ptb.DeletedUserID = 0 AND
                                (gc.PatientId = 0 OR gc.PatientId = ?PatientId);";

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?moneygiftcertificateid", strMoneyGiftCertificateId);
            oParameters.Add("?PatientId", nPatientId);

            return Client.GetDataSet(strSQLCommand, oParameters);
        }

        /// <summary>
        /// Applies no deleted, active or balance filter, so it returns a row even for a spent or
        /// deleted card; the PatientBills join adds no condition.
        /// </summary>
        public DataRow GetByIdForPayment(int nPatientMoneyGiftCertificateId)
        {
            string strSQLCommand = @"
                            SELECT
                                gc.PatientMoneyGiftCertificateId,
                                gc.MoneyGiftCertificateId,
                                CONCAT(pt.lastname, ', ', pt.firstname) AS OriginalPurchaser,
                                gc.CreatedDate,
                                gc.InitialAmount,
                                gc.RemainingAmount
                            FROM giftcards AS gc
                                LEFT JOIN PatientBills ptb ON gc.PatientBillID = ptb.PatientBillID
                                LEFT JOIN Patients pt ON gc.purchasedbypatientid = pt.patientID
                            WHERE 
                                gc.PatientMoneyGiftCertificateId = ?PatientMoneyGiftCertificateId;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?PatientMoneyGiftCertificateId", nPatientMoneyGiftCertificateId);

            return Client.GetDataRow(strSQLCommand, oParameters);
        }

        /// <summary>
        /// Only non-deleted rows match. A number can own several rows, and the SQL sets no order,
        /// so the single row returned is not tied to any particular one of them.
        /// </summary>
        public DataRow GetByMoneyGiftCertificateId(string strMoneyGiftCertificateId)
        {
            string strSQLCommand = "SELECT * FROM GiftCards WHERE moneygiftcertificateid=?moneygiftcertificateid AND DeletedUserId=0;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?moneygiftcertificateid", strMoneyGiftCertificateId);

            return Client.GetDataRow(strSQLCommand, oParameters);
        }

        /// <summary>
        /// Groups by certificate number, so each number gives one line whose sumremainingamount
        /// adds its non-deleted rows. The other plain columns, such as createddate and
        /// initialamount, come from whichever grouped row MySQL picks. GiftCardForName is empty
        /// when the card is assigned to no existing patient.
        /// </summary>
        public System.Data.DataTable GetAllGiftCards()
        {
            string strSQLCommand = @"SELECT 
                            CONCAT(p.lastname, ', ', p.firstname) AS patientname,
                            gc.createddate, 
                            gc.initialamount, 
                            SUM(gc.remainingamount) AS sumremainingamount, 
                            gc.moneygiftcertificateid, 
                            p.patientID, 
                            gc.PatientId AS GiftCardFor, 
                            IFNULL(CONCAT(PatGiftCardFor.LastName, ', ', PatGiftCardFor.FirstName), '') AS GiftCardForName
                        FROM giftcards gc 
                        LEFT JOIN patients p on gc.purchasedbypatientid = p.patientID 
                        LEFT JOIN patients AS PatGiftCardFor ON(PatGiftCardFor.PatientId = gc.PatientId)
                        WHERE gc.deleteduserid = 0 
                        GROUP BY moneygiftcertificateid;";

            return Client.GetDataTable(strSQLCommand);
        }

        /// <summary>
        /// Reads PatientId from a non-deleted row; a value of 0 is what the availability queries
        /// treat as a card not tied to one patient.
        /// </summary>
        public int GetPatientIdByMoneyGiftCertificateId(string strMoneyGiftCertificateId)
        {
            string strSQLCommand = "SELECT PatientId FROM GiftCards WHERE MoneyGiftCertificateId = ?MoneyGiftCertificateId AND DeletedUserId = 0;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?MoneyGiftCertificateId", strMoneyGiftCertificateId);

            return Client.GetValue<int>(strSQLCommand, oParameters);
        }

        /// <summary>
        /// Active and DeletedUserId are not in the column list, so the new row gets the table
        /// defaults for them, and createddate comes from the server's NOW(). The history row logs
        /// both amounts under the purchaser, not nPatientId. The method returns whatever Execute
        /// returns.
        /// </summary>
        public int Insert(int nPatientId, string strMoneyGiftCertificateId, double dInitialAmount, double dRemainingAmount,
                          int nCreatedUserId, int nPurchasedByPatientId, int nPatientBillId, int nPatientChargeDetailId, int nHistoryAction)
        {
            string strSQLCommand = "INSERT INTO GiftCards(patientid, moneygiftcertificateid, initialamount, remainingamount, createduserid, createddate, purchasedbypatientid, patientbillid, PatientChargeDetailId) VALUES(?patientid, ?moneygiftcertificateid, ?initialamount, ?remainingamount, ?createduserid, NOW(), ?purchasedbypatientid, ?patientbillid, ?PatientChargeDetailId);";

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?patientid", nPatientId);
            oParameters.Add("?moneygiftcertificateid", strMoneyGiftCertificateId);
            oParameters.Add("?initialamount", dInitialAmount);
            oParameters.Add("?remainingamount", dRemainingAmount);
            oParameters.Add("?createduserid", nCreatedUserId);
            oParameters.Add("?purchasedbypatientid", nPurchasedByPatientId);
            oParameters.Add("?patientbillid", nPatientBillId);
            oParameters.Add("?PatientChargeDetailId", nPatientChargeDetailId);

            int n = Client.Execute(strSQLCommand, oParameters);

            Client.GiftCardsHistory.Insert(strMoneyGiftCertificateId, dInitialAmount, dRemainingAmount, nPurchasedByPatientId, nPatientBillId, nHistoryAction, nCreatedUserId);

            return n;
        }

        /// <summary>
        /// Rewrites the owner, number and InitialAmount (set to dAmount) and derives a new
        /// RemainingAmount. When dAmount equals the stored InitialAmount, the remaining balance is
        /// left as it is.
        /// </summary>
        public void Update(int nPatientMoneyGiftCertificateId, int nPatientBillId, double dAmount, int nPatientId, string strMoneyGiftCertificateId, int nPaymentMethodId, int nUserId, int nHistoryAction)
        {
            double dCurrentInitialAmount = 0;
            double dCurrentRemainingAmount = 0;

            DataRow dr = Client.GiftCards.GetById(nPatientMoneyGiftCertificateId);
            if (dr != null)
            {
                dCurrentInitialAmount = Convert.ToDouble(dr["InitialAmount"]);
                dCurrentRemainingAmount = Convert.ToDouble(dr["RemainingAmount"]);
            }

            double dRemainingAmountToUpdate = dCurrentRemainingAmount;

            if (dCurrentInitialAmount != dAmount)
            {
                // Update with new remaing amount if it's a new gift card that was used once
                if (!Client.PatientBillPayments.HasPatientBillGiftCardBeenUsed(nPatientBillId, nPaymentMethodId) && dCurrentRemainingAmount < dCurrentInitialAmount)
                {
                    // If the bill's gift card payment has not been used yet and part of the card
                    // is already spent, the balance is reset to the full new amount. Example:
                    // initial 100, remaining 40 and a new amount of 120 give 120.
                    dRemainingAmountToUpdate = dAmount;
                }
                else if (dAmount > dCurrentInitialAmount)
                {
                    // Otherwise the balance moves by the change in InitialAmount. Example: initial
                    // 100 and remaining 40 raised to 120 give 60.
                    dRemainingAmountToUpdate = dRemainingAmountToUpdate + (dAmount - dCurrentInitialAmount);
                }
                else if (dAmount < dCurrentInitialAmount)
                {
                    // Example: initial 100 and remaining 40 lowered to 70 give 10; a larger cut
                    // can drive the balance negative.
                    dRemainingAmountToUpdate = dRemainingAmountToUpdate - (dCurrentInitialAmount - dAmount);
                }
            }

            string strSQLCommand = "UPDATE GiftCards SET PatientId = ?PatientId, MoneyGiftCertificateId = ?MoneyGiftCertificateId, InitialAmount = ?InitialAmount, RemainingAmount = ?RemainingAmount WHERE PatientMoneyGiftCertificateId = ?PatientMoneyGiftCertificateId;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?PatientId", nPatientId);
            oParameters.Add("?MoneyGiftCertificateId", strMoneyGiftCertificateId);
            oParameters.Add("?InitialAmount", dAmount);
            oParameters.Add("?RemainingAmount", dRemainingAmountToUpdate);
            oParameters.Add("?PatientMoneyGiftCertificateId", nPatientMoneyGiftCertificateId);

            Client.Execute(strSQLCommand, oParameters);

            // Logs dAmount together with the certificate-wide balance, read after the UPDATE so it
            // includes this row's new value.
            double dFulRemainingAmount = Client.GiftCards.GetFullBalanceById(nPatientMoneyGiftCertificateId);
            Client.GiftCardsHistory.Insert(strMoneyGiftCertificateId, dAmount, dFulRemainingAmount, nPatientId, nPatientBillId, nHistoryAction, nUserId);
        }

        /// <summary>
        /// When the id is 0 or negative it is resolved from the charge detail, and if that also
        /// yields 0 nothing happens. The soft delete is followed by a re-read through GetById,
        /// which still finds the row. The logged full balance is read through GetFullBalanceById,
        /// which skips deleted rows, so it already leaves this card out. Example: rows of 30 and 20
        /// sharing a number, deleting the 20 one, log an amount of 20 and a full balance of 30.
        /// </summary>
        public void Delete(int nPatientMoneyGiftCertificateId, int nPatientChargeDetailId, int nDeletedUserId, int nPatientId, int nHistoryAction)
        {
            if (nPatientMoneyGiftCertificateId <= 0)
            {
                nPatientMoneyGiftCertificateId = Client.GiftCards.GetIdByPatientChargeDetailId(nPatientChargeDetailId);
            }

            if (nPatientMoneyGiftCertificateId > 0)
            {
                string strSQLCommand = "UPDATE GiftCards SET DeletedUserId = ?DeletedUserId, DeletedDate = NOW() WHERE PatientMoneyGiftCertificateId = ?PatientMoneyGiftCertificateId;";

                Dictionary<string, object> oParameters = new Dictionary<string, object>();
                oParameters.Add("?DeletedUserId", nDeletedUserId);
                oParameters.Add("?PatientMoneyGiftCertificateId", nPatientMoneyGiftCertificateId);

                Client.Execute(strSQLCommand, oParameters);

                string strMoneyGiftCertificateId = "";
                int nPatientBillId = 0;
                double dRemainingAmount = 0;

                // Read after the UPDATE, so the amount logged is the card's RemainingAmount at the
                // moment it was deleted.
                DataRow dr = Client.GiftCards.GetById(nPatientMoneyGiftCertificateId);
                if (dr != null)
                {
                    strMoneyGiftCertificateId = dr["moneygiftcertificateid"].ToString();
                    nPatientBillId = Convert.ToInt32(dr["patientbillid"]);
                    dRemainingAmount = Convert.ToDouble(dr["RemainingAmount"]);
                }

                double dFulRemainingAmount = Client.GiftCards.GetFullBalanceById(nPatientMoneyGiftCertificateId);
                Client.GiftCardsHistory.Insert(strMoneyGiftCertificateId, dRemainingAmount, dFulRemainingAmount, nPatientId, nPatientBillId, nHistoryAction, Client.LoggedUserId);
            }
        }

        /// <summary>
        /// Sets Active = 1 only on the bill's non-deleted cards that are inactive, logging each
        /// one's RemainingAmount and certificate-wide balance. Cards that are already active get no
        /// UPDATE and no history, so a second call logs nothing.
        /// </summary>
        public void ActivateByPatientBillId(int nPatientBillId, int nPatientId, int nHistoryAction)
        {
            DataSet ds = Client.GiftCards.GetByPatientBillId(nPatientBillId, true);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    if (!Convert.ToBoolean(dr["Active"]))
                    {
                        int nPatientMoneyGiftCertificateId = Convert.ToInt32(dr["PatientMoneyGiftCertificateId"]);

                        string strSQLCommand = "UPDATE GiftCards SET Active = 1 WHERE PatientMoneyGiftCertificateId = ?PatientMoneyGiftCertificateId;";

                        Dictionary<string, object> oParameters = new Dictionary<string, object>();
                        oParameters.Add("?PatientMoneyGiftCertificateId", nPatientMoneyGiftCertificateId);

                        Client.Execute(strSQLCommand, oParameters);

                        string strMoneyGiftCertificateId = Convert.ToString(dr["MoneyGiftCertificateId"]);
                        double dRemainingAmount = Convert.ToDouble(dr["RemainingAmount"]);

                        // GetFullBalanceById filters only on deleted rows, so the logged balance
                        // includes other inactive rows with the same number.
                        double dFullBalance = Client.GiftCards.GetFullBalanceById(nPatientMoneyGiftCertificateId);

                        Client.GiftCardsHistory.Insert(strMoneyGiftCertificateId, dRemainingAmount, dFullBalance, nPatientId, nPatientBillId, nHistoryAction, Client.LoggedUserId);
                    }
                }
            }

            if (ds != null)
            {
                // Unlike the other cleanups, this empties the Tables collection itself before
                // clearing and disposing the DataSet.
                ds.Tables.Clear();
                ds.Clear();
                ds.Dispose();
                ds = null;
            }
        }

        /// <summary>
        /// There is no DeletedUserId filter, and a bill with several cards has several candidate
        /// values with no order set.
        /// </summary>
        public int GetPatientChargeDetailIdByPatientBillId(int nPatientBillId)
        {
            string strSQLCommand = "SELECT PatientChargeDetailId FROM GiftCards WHERE PatientBillId = ?PatientBillId;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?PatientBillId", nPatientBillId);

            return Client.GetValue<int>(strSQLCommand, oParameters);
        }

        /// <summary>
        /// Order of steps: create a Paid bill titled "Gift Card" plus the short date, add the funds
        /// charge line, add the bill's gift card payments to the matching cards with history action
        /// 1, recalculate the bill, then lock it. The recalculation runs after the charge and
        /// balance writes, and the lock comes last. Returns the new bill id.
        /// </summary>
        public int AddFundsByMoneyGiftCardCertificateId(string strMoneyGiftCardCertificateId, int nPatientId, DateTime dtDate, double dFundsAmount,
                                                        bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            int nBillTypeId_Paid = 3; // Paid

            // Holds the PatientId stored on the card, as returned by
            // GetPatientIdByMoneyGiftCertificateId, and is passed as the last argument of
            // InsertGiftCardFunds.
            int nPatientMoneyGiftCertificateId = Client.GiftCards.GetPatientIdByMoneyGiftCertificateId(strMoneyGiftCardCertificateId);
            // The payment method id is found by its label text, so it depends on the exact "Gift
            // Card" strings stored in the data.
            int nGiftCardPaymentMethodId = Client.PaymentMethods.GetIdByLabel("Gift Card", "Gift Card", false, false, true);

            int nPatientBillId = Client.PatientBills.Insert(
                                    nPatientId,
                                    dtDate,
                                    "Gift Card " + dtDate.ToShortDateString(),
                                    nBillTypeId_Paid,
                                    0,
                                    0,
                                    Client.LoggedUserId,
                                    0,
                                    bAwardPointsForInsuranceInvoices,
                                    false,
                                    strComputerName,
                                    strComputerUserName,
                                    false,
                                    "",
                                    0,
                                    0
                                );

            Client.PatientChargeDetail.InsertGiftCardFunds(nPatientBillId, strMoneyGiftCardCertificateId, dFundsAmount, nPatientMoneyGiftCertificateId);

            Client.GiftCards.UpdateBalanceByPatientBillId(
                                                            nPatientBillId,
                                                            nGiftCardPaymentMethodId,
                                                            nPatientId,
                                                            1
                                                         );

            Client.PatientBills.Calculate(
                                            nPatientBillId,
                                            false, false, false, false, false, false, false, false, false,
                                            bUpdateInvoiceProjectedIncomeData: true,
                                            bCalculateAwardPoints: true,
                                            bAwardPointsForInsuranceInvoices: bAwardPointsForInsuranceInvoices,
                                            strComputerName: strComputerName,
                                            strComputerUserName: strComputerUserName
                                         );

            Client.PatientBills.LockInvoiceProcess(
                                                nPatientId,
                                                nPatientBillId,
                                                nBillTypeId_Paid,
                                                dtDate,
                                                bUpdateAwardPoints: true,
                                                strComputerName: strComputerName,
                                                strUserName: strComputerUserName,
                                                bAwardPointsForInsuranceInvoices: bAwardPointsForInsuranceInvoices
                                              );

            return nPatientBillId;
        }

        /// <summary>
        /// Runs the same INSERT as Insert, but logs a history balance read through
        /// GetFullBalanceById. The value returned by Execute is used both as the id for that lookup
        /// and as the method's result.
        /// </summary>
        public int InsertFund(int nPatientId, string strMoneyGiftCertificateId, double dInitialAmount, double dRemainingAmount,
                              int nCreatedUserId, int nPurchasedByPatientId, int nPatientBillId, int nPatientChargeDetailId, int nHistoryAction)
        {
            string strSQLCommand = "INSERT INTO GiftCards(patientid, moneygiftcertificateid, initialamount, remainingamount, createduserid, createddate, purchasedbypatientid, patientbillid, PatientChargeDetailId) VALUES(?patientid, ?moneygiftcertificateid, ?initialamount, ?remainingamount, ?createduserid, NOW(), ?purchasedbypatientid, ?patientbillid, ?PatientChargeDetailId);";

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?patientid", nPatientId);
            oParameters.Add("?moneygiftcertificateid", strMoneyGiftCertificateId);
            oParameters.Add("?initialamount", dInitialAmount);
            oParameters.Add("?remainingamount", dRemainingAmount);
            oParameters.Add("?createduserid", nCreatedUserId);
            oParameters.Add("?purchasedbypatientid", nPurchasedByPatientId);
            oParameters.Add("?patientbillid", nPatientBillId);
            oParameters.Add("?PatientChargeDetailId", nPatientChargeDetailId);

            int n = Client.Execute(strSQLCommand, oParameters);

            double dFulRemainingAmount = Client.GiftCards.GetFullBalanceById(n);
            Client.GiftCardsHistory.Insert(strMoneyGiftCertificateId, dInitialAmount, dFulRemainingAmount, nPurchasedByPatientId, nPatientBillId, nHistoryAction, nCreatedUserId);

            return n;
        }

        /// <summary>
        /// The subquery finds the certificate number of the given row without a deleted filter, so
        /// a deleted row still resolves its number. The outer sum then covers every non-deleted row
        /// with that number, including inactive and negative ones. Example: rows of 40 and -10 plus
        /// a deleted 25 give 30.
        /// </summary>
        public double GetFullBalanceById(int nPatientMoneyGiftCertificateId)
        {

            string strSQLCommand = @"SELECT SUM(remainingamount) AS balance, moneygiftcertificateid FROM giftcards 
                            WHERE moneygiftcertificateid = (SELECT moneygiftcertificateid FROM giftcards WHERE patientmoneygiftcertificateid = ?patientmoneygiftcertificateid ) 
                                AND deleteduserid = 0 
                            GROUP BY moneygiftcertificateid;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?patientmoneygiftcertificateid", nPatientMoneyGiftCertificateId);

            return Client.GetValue<double>(strSQLCommand, oParameters);
        }

        /// <summary>
        /// The same as GetFullBalanceById except that inactive rows are also left out, so rows of
        /// 40 (active) and 15 (inactive) give 40 here but 55 there.
        /// </summary>
        public double GetAvailableBalanceById(int nPatientMoneyGiftCertificateId)
        {
            string strSQLCommand = @"SELECT SUM(RemainingAmount), MoneyGiftCertificateId FROM GiftCards 
                            WHERE MoneyGiftCertificateId = (SELECT MoneyGiftCertificateId FROM GiftCards 
                                                                WHERE PatientMoneyGiftCertificateId = ?PatientMoneyGiftCertificateId ) 
                                AND Active = 1 AND DeletedUserId = 0
                            GROUP BY MoneyGiftCertificateId;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?PatientMoneyGiftCertificateId", nPatientMoneyGiftCertificateId);

            return Client.GetValue<double>(strSQLCommand, oParameters);
        }

        /// <summary>
        /// Sums by number directly, skipping only deleted rows; with GROUP BY, a number with no
        /// such rows yields no result row at all.
        /// </summary>
        public double GetFullBalanceByMoneyGiftCertificateId(string strMoneyGiftCertificateId)
        {
            string strSQLCommand = "SELECT SUM(RemainingAmount) FROM GiftCards WHERE MoneyGiftCertificateId = ?MoneyGiftCertificateId AND DeletedUserId = 0 GROUP BY MoneyGiftCertificateId;";

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?MoneyGiftCertificateId", strMoneyGiftCertificateId);

            return Client.GetValue<double>(strSQLCommand, oParameters);
        }

        /// <summary>
        /// The aliases with spaces become the column headings of the returned table. Only active,
        /// non-deleted rows with a positive balance for this patient are summed, one line per
        /// certificate number, so spent or negative rows never raise a warning.
        /// </summary>
        public DataTable GetForDeletePatientWarning(int nPatientId)
        {
            string strSQLCommand = "SELECT gc.MoneyGiftCertificateId AS 'Gift Card Number', SUM(gc.RemainingAmount) AS 'Gift Card Balance' FROM GiftCards AS gc WHERE gc.PatientId = ?PatientId AND gc.Active = 1 AND gc.DeletedUserId = 0 AND gc.RemainingAmount > 0 GROUP BY gc.MoneyGiftCertificateId";

            Dictionary<string, object> oParameters = new Dictionary<string, object>();
            oParameters.Add("?PatientId", nPatientId);

            return Client.GetDataTable(strSQLCommand, oParameters);
        }
    }
}
