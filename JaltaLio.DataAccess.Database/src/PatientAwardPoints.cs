/*
 * Keeps each patient's award point entries in PatientAwardPoints, where AwardPointsAmount is the
 * value earned and AwardPointsAmountUsed is the part spent. Most reads and writes skip
 * soft-deleted rows, meaning rows whose DeletedUserId is not 0. Delete and
 * DeletePatientTreatmentPlanID do not remove rows; they set DeletedUserId to the logged user and
 * DeletedDate to NOW(). UpdatePatientBillUsed spreads a spent or returned amount across a
 * patient's rows in date order through updateAmountUsed. UpdateMembershipInvoiceAwardPoints keeps
 * one row per membership plan in step with its invoice, using GetByPatientMembershipPlanId,
 * insertInfo, UpdateById and Delete in that order.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class PatientAwardPoints : DataAccessObject, IPatientAwardPoints
    {
        #region Public Functions
        /// <summary>
        /// Skips soft-deleted rows and rows whose earned and used amounts are both zero; bOrderASC
        /// true lists oldest dates first.
        /// </summary>
        public DataSet GetByPatientId(int nPatientID, bool bOrderASC)
        {
            var strOrder = " DESC";

            if (bOrderASC)
            {
                strOrder = " ASC";
            }

            const string query = "SELECT * FROM patientawardpoints WHERE PatientID = ?nPatientID AND (AwardPointsAmount != 0 OR AwardPointsAmountUsed != 0) AND DeletedUserId = 0 ORDER BY Date {0};";

            var dictionary = new Dictionary<string, object> { 
                { "?nPatientID", nPatientID }
            };

            // Only the fixed text " ASC" or " DESC" is placed into {0}; the patient id stays a
            // bound parameter.
            return Client.GetDataSet(string.Format(query, strOrder), dictionary);
        }

        /// <summary>
        /// Unlike most reads here, this one also returns a soft-deleted row.
        /// </summary>
        public DataRow GetById(int nPatientAwardPointId)
        {
            const string query = "SELECT * FROM PatientAwardPoints WHERE PatientAwardPointId=?nPatientAwardPointId";

            var dictionary = new Dictionary<string, object> { 
                { "?nPatientAwardPointId", nPatientAwardPointId }
            };

            return Client.GetDataRow(query, dictionary);
        }

        /// <summary>
        /// IFNULL turns each sum into 0 when the patient has no live rows; the remaining amount is
        /// earned minus used per row, then summed.
        /// </summary>
        public DataRow GetTotalsByPatientId(int PatientID)
        {
            const string strQuery = @"SELECT 
                    IFNULL(SUM(AwardPoints),0) AS AwardPoints,
	                IFNULL(SUM(AwardPointsAmount),0) AS AwardPointsAmount,
	                IFNULL(SUM((AwardPointsAmount - AwardPointsAmountUsed)),0) AS AwardPointsAmountRemaining
                FROM PatientAwardPoints 
                WHERE PatientID=?PatientID
                  AND DeletedUserId = 0";

            var dictionary = new Dictionary<string, object> { 
                { "?PatientID", PatientID }
            };

            return Client.GetDataRow(strQuery, dictionary);
        }

        /// <summary>
        /// The local named AwardPointsAmountUsed ends up holding earned minus used, e.g. total 50
        /// and used 20 return 30; a null row returns 0.
        /// </summary>
        public double GetAmountRemainingByPatientId(int PatientID)
        {
            double AwardPointsAmountUsed = 0;
            string strQuery = @"SELECT IFNULL(SUM(AwardPointsAmountUsed),0) AS AwardPointsAmountUsedTotal, IFNULL(SUM(AwardPointsAmount),0) AS AwardPointsAmountTotal
                        FROM  PatientAwardPoints
                        WHERE PatientID=?PatientID AND DeletedUserId=0";

            var dictionary = new Dictionary<string, object> { 
                { "?PatientID", PatientID }
            };

            DataRow datarow = Client.GetDataRow(strQuery, dictionary);

            if (datarow != null)
            {
                AwardPointsAmountUsed = System.Convert.ToDouble(datarow["AwardPointsAmountTotal"]) - System.Convert.ToDouble(datarow["AwardPointsAmountUsedTotal"]);
            }

            return AwardPointsAmountUsed;
        }

        /// <summary>
        /// Sums the earned value of the live rows tied to one bill, giving 0 when there are none.
        /// </summary>
        public double GetAmountByPatientBillId(int nPatientBillId)
        {
            const string strQuery = @"SELECT IFNULL(SUM(AwardPointsAmount),0) AS AwardPointsAmount
                               FROM  PatientAwardPoints
                               WHERE PatientBillID=?PatientBillID AND DeletedUserId=0";

            var dictionary = new Dictionary<string, object> { 
                { "?PatientBillID", nPatientBillId }
            };

            return Client.GetValue<double>(strQuery, dictionary);
        }

        /// <summary>
        /// Soft-deleted rows count here too, since the query has no DeletedUserId filter.
        /// </summary>
        public bool HasPatientBillAwardPoints(int nPatientBillId, int nPatientId)
        {
            const string strQuery = @"SELECT count(PatientAwardPointID) as count FROM PatientAwardPoints 
                            WHERE PatientBillID = ?PatientBillID 
                                AND PatientId = ?PatientId";

            var dictionary = new Dictionary<string, object> {
                { "?PatientBillID", nPatientBillId },
                { "?PatientId", nPatientId }
            };

            return Client.GetValue<int>(strQuery, dictionary) > 0;
        }

        /// <summary>
        /// nReferringId is matched as PatientID, so this is true when the referring patient holds
        /// any award row tied to a non-deleted bill of nPatientId.
        /// </summary>
        public bool IsReferringBillAwardedWithThisPatient(int nReferringId, int nPatientId)
        {
            const string strQuery = @"SELECT count(PatientAwardPointID) as count FROM PatientAwardPoints WHERE PatientID = ?ReferringId 
                          AND PatientBillID IN(SELECT PatientBillID FROM PatientBills WHERE PatientId = ?PatientId AND DeletedUserId = 0)";

            var dictionary = new Dictionary<string, object> {
                { "?ReferringId", nReferringId },
                { "?PatientId", nPatientId }
            };

            return Client.GetValue<int>(strQuery, dictionary) > 0;
        }


        #endregion

        #region Non-Query Methods
        /// <summary>
        /// New rows start with AwardPointsAmountUsed 0 and record Client.LoggedUserId as creator;
        /// the result is whatever Client.Execute returns.
        /// </summary>
        public int Insert(int PatientID, string Description, int PatientBillID, int PatientTreatmentPlanID, DateTime Date, double AwardPoints, double AwardPointsAmount, int nRefSourcePosition, double AwardPointsValue, bool UserEntry)
        {

            const string strQuery = @"INSERT INTO PatientAwardPoints(PatientID, Description, PatientBillID, PatientTreatmentPlanID, Date, AwardPoints, AwardPointsAmount, AwardPointsAmountUsed, RefSourcePosition, AwardPointsValue, UserEntry, CreatedUserId)
                          VALUES(?PatientID, ?Description, ?PatientBillID, ?PatientTreatmentPlanID, ?Date, ?AwardPoints, ?AwardPointsAmount, 0 , ?RefSourcePosition, ?AwardPointsValue, ?UserEntry, ?CreatedUserId)";

            var dictionary = new Dictionary<string, object> { 
                { "?PatientID", PatientID },
                { "?Description", Description },
                {"?PatientBillID", PatientBillID},
                { "?PatientTreatmentPlanID", PatientTreatmentPlanID},
                { "?Date", Date},
                { "?AwardPoints", AwardPoints},
                { "?AwardPointsAmount", AwardPointsAmount},
                {"?RefSourcePosition", nRefSourcePosition},
                {"?AwardPointsValue", AwardPointsValue},
                { "?UserEntry", UserEntry},
                {"?CreatedUserId", Client.LoggedUserId}
            };

            return Client.Execute(strQuery, dictionary);
        }

        public void InsertPatientBill(int nPatientId, int nBillId, string strDescription, DateTime dtBillDate, double balanceDue, bool bLocked)
        {
            // Creates a row with only patient, description, bill and date set; points, amounts,
            // treatment plan, position and membership plan are all 0.
            insertInfo(nPatientId, strDescription, nBillId, 0, dtBillDate, 0, 0, 0, 0);
        }

        /// <summary>
        /// Changes only the live, non-user-entered rows of this bill and patient that have
        /// treatment plan 0 and position 0.
        /// </summary>
        public void Update(int PatientID, string Description, int PatientBillID, DateTime Date, double AwardPoints, double AwardPointsValue, double AwardPointsAmount, int nRefSourcePosition)
        {
            // In this SQL an integer acts as a boolean, so NOT DeletedUserId holds only when it is
            // 0 and NOT UserEntry only when it is false.
            const string strQuery = @"UPDATE PatientAwardPoints SET
                                Description = ?Description, 
                                Date = ?Date, 
                                AwardPoints = ?AwardPoints, 
                                AwardPointsValue = ?AwardPointsValue, 
                                AwardPointsAmount = ?AwardPointsAmount
                            WHERE PatientBillID = ?PatientBillID 
                                AND PatientID = ?PatientID 
                                AND PatientTreatmentPlanID = 0 
                                AND RefSourcePosition = 0 
                                AND NOT DeletedUserId 
                                AND NOT UserEntry";

            var dictionary = new Dictionary<string, object> { 
                {"?PatientID", PatientID},
                { "?Description", Description},
                { "?Date", Date},
                { "?AwardPoints", AwardPoints},
                { "?AwardPointsValue", AwardPointsValue},
                { "?AwardPointsAmount", AwardPointsAmount},
                {"?PatientBillID", PatientBillID},
                {"?RefSourcePosition", nRefSourcePosition}
            };

            Client.Execute(strQuery, dictionary);
        }


        /// <summary>
        /// A positive dAmount is spent from the oldest rows forward, and a negative one is handed
        /// back from the newest rows backward. Example: oldest row A with amount 10 and used 4,
        /// then row B with amount 20 and used 0, spending 15 adds 6 to A and 9 to B.
        /// </summary>
        public void UpdatePatientBillUsed(int nPatientID, int nPatientBillId, double dAmount)
        {

            // Zero also orders newest first, but then the Abs check below makes no change to any
            // row.
            var bIsFirst = System.Math.Sign(dAmount) == 1;

            var dataset = GetByPatientId(nPatientID, bIsFirst);

            if (dataset != null && dataset.Tables.Count > 0)
            {
                foreach (DataRow datarow in dataset.Tables[0].Rows)
                {
                    var nPatientAwardPointID = System.Convert.ToInt32(datarow["PatientAwardPointID"]);
                    // Rounding both values to two decimals keeps balances in cents, so a float
                    // remainder does not leave a tiny unspent balance.
                    var dAmountTotal = System.Math.Round(System.Convert.ToDouble(datarow["AwardPointsAmount"]), 2);
                    var dAmountUsedTotal = System.Math.Round(System.Convert.ToDouble(datarow["AwardPointsAmountUsed"]), 2);

                    // The loop runs over every row, even after dAmount reaches 0; this check skips
                    // the rest.
                    if (System.Math.Abs(dAmount) > 0)
                    {
                        if (System.Math.Sign(dAmount) == 1)
                        {
                            var dBalance = System.Math.Round(dAmountTotal - dAmountUsedTotal, 2);

                            // When the request is larger than the row's balance, the whole balance
                            // is taken and the rest carries on to the next row; a balance of 0
                            // adds 0.
                            if (System.Math.Abs(dAmount) > dBalance)
                            {
                                updateAmountUsed(nPatientAwardPointID, dBalance);
                                dAmount -= dBalance;
                            }
                            else
                            {
                                updateAmountUsed(nPatientAwardPointID, dAmount);
                                dAmount = 0;
                            }
                        }
                        else 
                        {
                            // On a return, at most the row's used total is given back; e.g. -8
                            // against a row with 5 used adds -5 and carries -3 on. Whatever is
                            // left after the last row is not applied.
                            if (System.Math.Abs(dAmount) > dAmountUsedTotal)
                            {
                                updateAmountUsed(nPatientAwardPointID, -dAmountUsedTotal);
                                dAmount += dAmountUsedTotal;
                            }
                            else
                            {
                                updateAmountUsed(nPatientAwardPointID, dAmount);
                                dAmount = 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites the row's description, points, point value and amount, but leaves a
        /// soft-deleted row unchanged.
        /// </summary>
        public void UpdateById(int nPatientAwardPointId, string strDescription, double dAwardPoints, double dAwardPointsValue, double dAwardPointsAmount)
        {
            const string query = @"UPDATE PatientAwardPoints SET Description = ?Description, AwardPoints = ?AwardPoints, AwardPointsValue = ?AwardPointsValue, AwardPointsAmount = ?AwardPointsAmount WHERE PatientAwardPointId = ?PatientAwardPointId AND DeletedUserId = 0";

            var dictionary = new Dictionary<string, object> { 
                {"?Description", strDescription},
                { "?AwardPoints", dAwardPoints},
                { "?AwardPointsValue", dAwardPointsValue},
                { "?AwardPointsAmount", dAwardPointsAmount},
                {"?PatientAwardPointId", nPatientAwardPointId}
            };

            Client.Execute(query, dictionary);
        }

        /// <summary>
        /// Soft-deletes every live row that matches the bill, treatment plan and position together.
        /// </summary>
        public void DeletePatientTreatmentPlanID(int PatientBillID, int PatientTreatmentPlanID, int nRefSourcePosition)
        {
            const string strQuery = @"UPDATE PatientAwardPoints SET
                                DeletedUserId = ?DeletedUserId,
                                DeletedDate = NOW()
                            WHERE PatientBillID=?PatientBillID 
                                AND PatientTreatmentPlanID=?PatientTreatmentPlanID 
                                AND RefSourcePosition=?RefSourcePosition AND NOT DeletedUserId";

            var dictionary = new Dictionary<string, object> { 
                { "?DeletedUserId", Client.LoggedUserId },
                { "?PatientBillID", PatientBillID },
                { "?PatientTreatmentPlanID", PatientTreatmentPlanID },
                { "?RefSourcePosition", nRefSourcePosition }
            };

            Client.Execute(strQuery, dictionary);
        }

        /// <summary>
        /// The DeletedUserId = 0 filter leaves the deleting user and date of an already-deleted row
        /// untouched.
        /// </summary>
        public void Delete(int nPatientAwardPointId)
        {
            const string strQuery = @"UPDATE PatientAwardPoints SET
                                DeletedUserId = ?DeletedUserId,
                                DeletedDate = NOW()
                            WHERE PatientAwardPointId=?nPatientAwardPointId AND DeletedUserId = 0";

            var dictionary = new Dictionary<string, object> { 
                { "?DeletedUserId", Client.LoggedUserId }, 
                 { "?nPatientAwardPointId", nPatientAwardPointId }
            };

            Client.Execute(strQuery, dictionary);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Unlike Insert, this sets PatientMembershipPlanId and omits AwardPointsValue, UserEntry
        /// and CreatedUserId, so those take the table's defaults;
        /// UpdateMembershipInvoiceAwardPoints treats the returned value as the new row's id.
        /// </summary>
        private int insertInfo(int PatientID, string Description, int PatientBillID, int PatientTreatmentPlanID, DateTime Date, double AwardPoints, double AwardPointsAmount, int nRefSourcePosition, int nPatientMembershipPlanId)
        {
            const string strQuery = @"INSERT INTO PatientAwardPoints(PatientID, Description, PatientBillID, PatientTreatmentPlanID, Date, AwardPoints, AwardPointsAmount, AwardPointsAmountUsed, RefSourcePosition, PatientMembershipPlanId)
                          VALUES(?PatientID, ?Description, ?PatientBillID, ?PatientTreatmentPlanID, ?Date, ?AwardPoints, ?AwardPointsAmount, 0, ?RefSourcePosition, ?PatientMembershipPlanId)";

            var dictionary = new Dictionary<string, object> { 
                { "?PatientID", PatientID },
                { "?Description", Description },
                {"?PatientBillID", PatientBillID},
                { "?PatientTreatmentPlanID", PatientTreatmentPlanID},
                { "?Date", Date},
                { "?AwardPoints", AwardPoints},
                { "?AwardPointsAmount", AwardPointsAmount},
                {"?RefSourcePosition", nRefSourcePosition},
                {"?PatientMembershipPlanId", nPatientMembershipPlanId}
            };

            return Client.Execute(strQuery, dictionary);
        }

        /// <summary>
        /// Adds a delta to the used amount rather than setting it, so a negative value lowers it;
        /// the delta is rounded to two decimals and only live rows change.
        /// </summary>
        private void updateAmountUsed(int nPatientAwardPointID, double AwardPointsAmountUsed)
        {
            const string strQuery = @"UPDATE PatientAwardPoints SET AwardPointsAmountUsed=AwardPointsAmountUsed + ?AwardPointsAmountUsed
                          WHERE PatientAwardPointID=?nPatientAwardPointID AND DeletedUserId=0";

            var dictionary = new Dictionary<string, object> { 
                { "?nPatientAwardPointID", nPatientAwardPointID }, 
                {"?AwardPointsAmountUsed", System.Math.Round(AwardPointsAmountUsed,2)}
            };

            Client.Execute(strQuery, dictionary);
        }

        /// <summary>
        /// Does nothing when CanAwardPointsBeAddedByPatientBillId returns null; otherwise it finds
        /// or creates the plan's row, rewrites it, and soft-deletes it when the plan is cancelled
        /// or the invoice deleted.
        /// </summary>
        public void UpdateMembershipInvoiceAwardPoints(int nPatientBillId)
        {
            DataRow drData = Client.PatientMembershipPlans.CanAwardPointsBeAddedByPatientBillId(nPatientBillId);

            if (drData != null)
            {
                var nPatientId = System.Convert.ToInt32(drData["PatientId"]);
                var nPatientMembershipPlanId = System.Convert.ToInt32(drData["PatientMembershipPlanId"]);
                var dMembershipAwardPoints = System.Convert.ToDouble(drData["PatientMembershipPlanAwardPoints"]);
                var bCancelled = System.Convert.ToBoolean(drData["PatientMembershipPlanCancelled"]);
                var strBillItemDescription = System.Convert.ToString(drData["InvoiceItemDescription"]);
                var dBalanceDue = System.Convert.ToDouble(drData["InvoiceBalanceDue"]);
                var bLocked = System.Convert.ToBoolean(drData["InvoiceLocked"]);
                var bDeleted = System.Convert.ToBoolean(drData["InvoiceDeleted"]);
                var bInvoiceHasAwardPointsPayments = System.Convert.ToBoolean(drData["InvoiceHasAwardPointsPayments"]);
                var bInvoiceHasWriteOffsPayments = System.Convert.ToBoolean(drData["InvoiceHasWriteOffsPayments"]);
                var dtInvoiceBillDate = System.Convert.ToDateTime(drData["StartDate"]);

                var strDescription = string.Format("Membership {0}", strBillItemDescription);
                
                if (bCancelled)
                    strDescription = string.Format("Membership {0} Cancelled", strBillItemDescription);

                // A deleted invoice's description replaces the cancelled one, since this check
                // runs second.
                if (bDeleted)
                    strDescription = string.Format("Membership {0} Deleted invoice: {1}", strBillItemDescription, nPatientBillId.ToString());

                var nIdMembershipPlan = GetByPatientMembershipPlanId(nPatientMembershipPlanId);

                // A result of zero or less is taken to mean the plan has no row yet, so one is
                // created with zero points.
                if (nIdMembershipPlan <= 0)
                {
                    nIdMembershipPlan = insertInfo(nPatientId, strDescription, 0, 0, dtInvoiceBillDate, 0, 0, 0, nPatientMembershipPlanId);
                }

                var dValueAwardPoint = (double)0;
                var dAwardPointsAmount = (double)0;

                // Value is granted only for a locked, fully paid invoice with no award point or
                // write-off payments and no cancel or delete; otherwise the points are stored with
                // value and amount 0.
                if (!bCancelled && !bDeleted && dBalanceDue <= 0 && bLocked && !bInvoiceHasAwardPointsPayments && !bInvoiceHasWriteOffsPayments)
                {
                    dValueAwardPoint = System.Convert.ToDouble(Client.GlobalSettings.GetAwardPointsValues()["ValueAwardPoint"]);
                    // E.g. 100 membership points at a point value of 0.05 give an amount of 5.00.
                    dAwardPointsAmount = System.Math.Round(dMembershipAwardPoints * dValueAwardPoint, 2);
                }

                // UpdateById runs before Delete because it skips soft-deleted rows, so the final
                // description and zeroed amounts must be written first.
                UpdateById(nIdMembershipPlan, strDescription, dMembershipAwardPoints, dValueAwardPoint, dAwardPointsAmount);

                if (bCancelled || bDeleted)
                {
                    Delete(nIdMembershipPlan);
                }
            }
        }

        /// <summary>
        /// Has no DeletedUserId filter, so a soft-deleted row for the plan is also found and
        /// reused.
        /// </summary>
        public int GetByPatientMembershipPlanId(int nPatientMembershipPlanId)
        {
            const string strQuery = "SELECT PatientAwardPointId FROM PatientAwardPoints WHERE PatientMembershipPlanId = ?PatientMembershipPlanId";

            var dictionary = new Dictionary<string, object> { 
                { "?PatientMembershipPlanId", nPatientMembershipPlanId }
            };

            return Client.GetValue<int>(strQuery, dictionary);
        }
        #endregion
    }
}
