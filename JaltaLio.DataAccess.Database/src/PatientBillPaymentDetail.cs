/*
 * Reads and writes rows of the PatientBillPaymentDetail table, which tie a bill payment to
 * individual charge detail lines. Each method builds parameterized SQL whose ?-prefixed
 * placeholders are bound from a dictionary, then hands it to Client. The insert-or-update methods
 * look for an existing row by its payment id and charge detail id pair, updating it if found and
 * inserting one otherwise. The insurance totals join PatientBillPayments and count only insurance
 * payments that are not deleted and not refunds. InsertRefundItems rebuilds a refund: it deletes
 * the refund's earlier rows, writes negated rows for each refunded item, then runs an inventory
 * update.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Client object for the PatientBillPaymentDetail table
    /// </summary>
    public class PatientBillPaymentDetail : DataAccessObject, IPatientBillPaymentDetail
    {
        /// <summary>
        /// Get information from PatientBillPaymentDetail table
        /// </summary>
        /// <param name="nPatientBillPaymentId"></param>
        public DataSet GetByPatientBillPaymentId(int nPatientBillPaymentId)
        {
            // Returns only the four columns needed per charge line, with one row for each detail
            // line recorded under the payment.
            string strSQL = @"SELECT PatientChargeDetailId, Allowed, Discount, Payment FROM PatientBillPaymentDetail WHERE PatientBillPaymentId = ?PatientBillPaymentId";

            // Each dictionary key must match its placeholder in the SQL text exactly, prefix
            // included; every method below uses the same pairing.
            Dictionary<string, object> dicParameters = new Dictionary<string, object>
            {
                { "?PatientBillPaymentId", nPatientBillPaymentId }
            };
            return Client.GetDataSet(strSQL, dicParameters);
        }

        /// <summary>
        /// Get information from PatientBillPaymentDetail table
        /// </summary>
        /// <param name="nPatientBillPaymentId"></param>
        public DataTable GetAllByPatientBillPaymentId(int nPatientBillPaymentId)
        {
            // Unlike GetByPatientBillPaymentId, this selects every column and returns a DataTable
            // rather than a DataSet, so callers that need columns such as UnearnedIncome or
            // Deductible use this one.
            string strSQL = @"SELECT * FROM PatientBillPaymentDetail WHERE PatientBillPaymentId = ?PatientBillPaymentId";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>
            {
                { "?PatientBillPaymentId", nPatientBillPaymentId }
            };
            return Client.GetDataTable(strSQL, dicParameters);
        }

        /// <summary>
        /// Lists only the detail lines of a payment that still carry unearned income; lines at zero
        /// or below are filtered out by the SQL. The returned patientbillpaymentdetailid is the key
        /// that UpdateUnearned expects.
        /// </summary>
        public DataSet GetUnearnedIncomeByPatientBillPaymentId(int nPatientBillPaymentId)
        {
            // The placeholder here is named ?nBillPaymentId, so the dictionary below uses that key
            // rather than ?PatientBillPaymentId.
            string strSQL = "SELECT patientbillpaymentdetailid, UnearnedIncome, payment " +
                            "FROM patientbillpaymentdetail " +
                            "WHERE patientbillpaymentid = ?nBillPaymentId " +
                            "AND UnearnedIncome > 0";
            Dictionary<string, object> dicParameters = new Dictionary<string, object>
            {
                { "?nBillPaymentId", nPatientBillPaymentId }
            };

            return Client.GetDataSet(strSQL, dicParameters);
        }

        /// <summary>
        /// Combines two queries over the bill's insurance payments into one synthetic row. Allowed
        /// and Discount come from getPatientBillInsurancePaymentsAllowedDiscount, which takes the
        /// largest value on each charge line and adds those maxima together. BenefitsPaid,
        /// Deductible, Copay and CoInsurance come from getPatientBillInsurancePaymentsDue, which
        /// sums every matching line. A zero nPatientInsuranceId or nPatientChargeDetailId widens
        /// the scope to all insurances or to all charge lines of the bill.
        /// </summary>
        public DataRow GetInsurancePaymentsDueByPatientBillId(int nPatientBillId, int nPatientInsuranceId, int nPatientChargeDetailId)
        {
            // Both accumulators must start at zero because the helper adds to them rather than
            // assigning them.
            double dAllowed = 0;
            double dDiscount = 0;
            getPatientBillInsurancePaymentsAllowedDiscount(nPatientBillId, nPatientInsuranceId, nPatientChargeDetailId,
                ref dAllowed, ref dDiscount);

            // These stay at zero when the due query returns no row, because the helper assigns
            // them only when it gets one.
            double dBenefitsPaid = 0d;
            double dDeductible = 0;
            double dCopay = 0;
            double dCoinsurance = 0;
            getPatientBillInsurancePaymentsDue(nPatientBillId, nPatientInsuranceId, nPatientChargeDetailId, ref dBenefitsPaid,
                                                ref dDeductible, ref dCopay, ref dCoinsurance);

            // The anonymous type's property names become the column names of the returned row:
            // Allowed, Discount, BenefitsPaid, Deductible, Copay, CoInsurance.
            return DataAccessCacheExtensions.ToDataSet(new[] {new {Allowed=dAllowed, Discount=dDiscount, BenefitsPaid=dBenefitsPaid, Deductible=dDeductible, Copay=dCopay, CoInsurance=dCoinsurance}}).Tables[0].Rows[0];
        }

        /// <summary>
        /// Totals the insurance amounts recorded under a single payment. With
        /// nPatientChargeDetailId at its default of 0, the totals span every charge line of the
        /// payment; a positive id narrows them to that one line. Only lines are counted whose
        /// payment is flagged as an insurance payment, has a deleteduserid of zero or below, and is
        /// not a refund.
        /// </summary>
        public DataRow GetInsurancePaymentsDueByPaymentId(int nPatientBillPaymentId, int nPatientChargeDetailId = 0)
        {
            // The inner IFNULL turns null column values into 0 before summing. The outer IFNULL
            // turns the null that SUM gives when no rows match into 0. Each total is therefore a
            // number even for a payment with no qualifying lines.
            string strSQL = @"SELECT
                                PatientChargeDetail.Quantity,
                                IFNULL(SUM(IFNULL(PatientBillPaymentDetail.Allowed, 0 )), 0) AS Allowed,
                                IFNULL(SUM(IFNULL(PatientBillPaymentDetail.Discount, 0 )), 0) AS Discount,
                                IFNULL(SUM(IFNULL(PatientBillPaymentDetail.Deductible, 0 )), 0) AS Deductible,
                                IFNULL(SUM(IFNULL(PatientBillPaymentDetail.Copay, 0 )), 0) AS Copay,
                                IFNULL(SUM(IFNULL(PatientBillPaymentDetail.Coinsurance, 0 )), 0) AS Coinsurance
                            FROM PatientBillPaymentDetail
                            INNER JOIN PatientBillPayments ON (
                                PatientBillPaymentDetail.PatientBillPaymentId = PatientBillPayments.PatientBillPaymentId 
                                AND PatientBillPayments.InsurancePayment = 1
                                AND PatientBillPayments.deleteduserid <= 0
                                AND PatientBillPayments.Refund = 0 )
                            INNER JOIN PatientChargeDetail ON (
                                PatientBillPaymentDetail.PatientChargeDetailId = PatientChargeDetail.PatientChargeDetailId)
                            WHERE
                                PatientBillPayments.PatientBillPaymentId = ?PatientBillPaymentId";

            // The charge-line filter is appended only for a positive id. The dictionary below
            // still carries ?PatientChargeDetailId either way; it is simply not referenced when
            // the filter is absent.
            if (nPatientChargeDetailId > 0)
            {
                strSQL += @" AND PatientChargeDetail.PatientChargeDetailId = ?PatientChargeDetailId";
            }

            Dictionary<string, object> dicParameters = new Dictionary<string, object>
                                                        {
                                                            {"?PatientBillPaymentId", nPatientBillPaymentId },
                                                            {"?PatientChargeDetailId", nPatientChargeDetailId }
                                                        };
            // Without a GROUP BY, the aggregates collapse to a single row, and that row is what is
            // handed back.
            return Client.GetDataRow(strSQL, dicParameters);
        }

        /// <summary>
        /// Returns the Payment column of the detail row keyed by the payment and charge detail
        /// pair, the same pair the upsert methods use to find an existing row.
        /// </summary>
        public double GetPaymentByPatientBillPaymentId(int nPatientBillPaymentId, int nPatientChargeDetailId)
        {
            string strSQL = @"SELECT Payment FROM PatientBillPaymentDetail WHERE PatientBillPaymentId = ?PatientBillPaymentId AND PatientChargeDetailId = ?PatientChargeDetailId";
            Dictionary<string, object> dicParameters = new Dictionary<string, object>
            {
                { "?PatientBillPaymentId", nPatientBillPaymentId },
                { "?PatientChargeDetailId", nPatientChargeDetailId }
            };
            return Client.GetValue<double>(strSQL, dicParameters);
        }

        /// <summary>
        /// Totals what non-insurance payments have put toward one charge detail line. The join
        /// keeps only payments with InsurancePayment 0, a deleteduserid of zero or below, and
        /// Refund 0. The SUM runs over every detail row of that line, across all bills and
        /// payments.
        /// </summary>
        public double GetTotalPatientPaymentsToProcedure(int nPatientChargeDetailId)
        {
            // Sums the payment of every matching detail line into one value for GetValue<double>.
            string strSQL = @"
                                SELECT
                                    IFNULL(SUM(IFNULL(PatientBillPaymentDetail.Payment, 0)), 0) AS TotalPayment
                                FROM
                                    PatientBillPaymentDetail
                                INNER JOIN PatientBillPayments ON (
                                  PatientBillPaymentDetail.PatientBillPaymentId = PatientBillPayments.PatientBillPaymentId
                                  AND PatientBillPayments.InsurancePayment = 0
                                  AND PatientBillPayments.deleteduserid <= 0
                                  AND PatientBillPayments.Refund = 0 )
                                INNER JOIN PatientChargeDetail ON (
                                  PatientBillPaymentDetail.PatientChargeDetailId = PatientChargeDetail.PatientChargeDetailId )
                                LEFT JOIN PaymentTypes ON (
                                    PatientBillPayments.PaymentTypeId = PaymentTypes.PaymentTypeId
                                    AND PaymentTypes.Label != 'write-off' )
                                WHERE
                                    PatientBillPaymentDetail.PatientChargeDetailId = ?PatientChargeDetailId
                                ";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>
            {
                { "?PatientChargeDetailId", nPatientChargeDetailId }
            };


            // Because of the double IFNULL, the scalar is 0 rather than null when no qualifying
            // payment exists, for example for a charge line that has only insurance payments.
            return Client.GetValue<double>(strSQL, dicParameters);
        }

        /// <summary>
        /// Update PatientBillPaymentDetail table
        /// </summary>
        /// <param name="nPatientBillPaymentId">Patient Bill Payment Id</param>
        /// <param name="nPatientBillId">Patient Bill Id</param>
        /// <param name="dtPatientBillPaymentDetails">Payment Details</param>
        public void UpdateByPatientBillPaymentIdVersion1(int nPatientBillPaymentId, int nPatientBillId, DataTable dtPatientBillPaymentDetails, int nPatientInsuranceId)
        {
            // Writes Allowed, Payment and Adjust for each charge line, then stamps the payment
            // with the patient insurance. A null table skips the row loop but still runs the
            // insurance update at the end.
            if (dtPatientBillPaymentDetails != null)
            {
                foreach (DataRow drBillItem in dtPatientBillPaymentDetails.Rows)
                {
                    int nItemId = Convert.ToInt32(drBillItem["PatientChargeDetailId"]);
                    double allowed = Convert.ToDouble(drBillItem["Allowed"]);
                    double payment = Convert.ToDouble(drBillItem["Payment"]);
                    double adjust = Convert.ToDouble(drBillItem["Adjust"]);
   
                    // The arguments follow the order of InsertUpdateInfo below: bill, charge line
                    // and payment ids, then the allowed, payment and adjust amounts.
                    Client.PatientBillPaymentDetail.InsertUpdateInfo(nPatientBillId, nItemId, nPatientBillPaymentId, allowed, payment, adjust);
                }
            }

            // Runs after all detail rows are written, whether or not a table was supplied.
            Client.PatientBillPayments.UpdatePatientInsuranceId(nPatientBillPaymentId, nPatientInsuranceId);
        }

        /// <summary>
        /// Update PatientBillPaymentDetail table
        /// </summary>
        /// <param name="nPatientBillPaymentId">Patient Bill Payment Id</param>
        /// <param name="nPatientBillId">Patient Bill Id</param>
        /// <param name="dtPatientBillPaymentDetails">Payment Details</param>
        public void UpdateByPatientBillPaymentId(int nPatientBillPaymentId, int nPatientBillId, DataTable dtPatientBillPaymentDetails)
        {
            // Only the Payment column is taken from each row; no Allowed or Adjust values are read
            // here.
            if (dtPatientBillPaymentDetails != null)
            {
                foreach (DataRow drBillItem in dtPatientBillPaymentDetails.Rows)
                {
                    int nItemId = Convert.ToInt32(drBillItem["PatientChargeDetailId"]);
                    double payment = Convert.ToDouble(drBillItem["Payment"]);
                    
                    // Allowed and adjust are passed as 0. Going by the upsert signature below,
                    // those columns are set to zero on an existing row as well as on a new one.
                    Client.PatientBillPaymentDetail.InsertUpdateInfo(nPatientBillId, nItemId, nPatientBillPaymentId, 0d, payment, 0d);
                    // Runs after the upsert for the same bill, charge line and payment, with the
                    // same amount, so the detail row for that pair is already written by then.
                    Client.PatientChargeDetail.UpdatePaymentDetailUnearnedIncome(nPatientBillId, nItemId, nPatientBillPaymentId, payment);
                }
            }
        }

        /// <summary>
        /// Insert or Update PatientBillPaymentDetail table
        /// </summary>
        /// <param Name="PatientBillId">Patient Bill Id</param>
        /// <param Name="PatientChargeDetailId">Patient Charge Detail Id</param>
        /// <param Name="PatientBillPaymentId">Patient Bill Payment Id</param>
        /// <param Name="dAllowed">Alowed</param>
        /// <param Name="dPayment">Payment</param>
        /// <param Name="dAdjust">Adjust</param>
        /// <param Name="dDiscount">Discount</param>
        /// <param Name="dDeductible">Deductible</param>
        /// <param Name="dCopay">Copay</param>
        /// <param Name="dCoInsurance">CoInsurance</param>
        public void InsertUpdate(int PatientBillId, int PatientChargeDetailId, int PatientBillPaymentId, double dAllowed, double dPayment, double dAdjust, double dDiscount, double dDeductible, double dCopay, double dCoInsurance)
        {
            // The payment and charge detail pair identifies the row. A returned id of zero or
            // below is taken to mean that no such row exists, and control falls through to the
            // insert.
            int nPatientBillPaymentDetailId = GetIdByPatientBillPaymentId(PatientBillPaymentId, PatientChargeDetailId);

            if (nPatientBillPaymentDetailId > 0) // update
            {
                // The update path rewrites all seven amount columns, so callers must pass every
                // value, not just the changed ones; passing 0 for a field clears it. The bill id
                // is left unchanged on update.
                string strSQL =
                    "UPDATE patientbillpaymentdetail SET " +
                    "allowed=?allowed, " +
                    "payment=?payment, " +
                    "adjustoff=?adjustoff, " +
                    "Discount=?discount, " +
                    "Deductible=?deductible, " +
                    "Copay=?copay, " +
                    "Coinsurance=?coinsurance " +
                    "WHERE PatientBillPaymentDetailID = ?PatientBillPaymentDetailID";

                Dictionary<string, object> dicParameters = new Dictionary<string, object>
                                                            {
                                                              { "?allowed", dAllowed },
                                                              { "?payment", dPayment },
                                                              { "?adjustoff", dAdjust },
                                                              { "?discount", dDiscount },
                                                              { "?deductible", dDeductible },
                                                              { "?copay", dCopay},
                                                              { "?coinsurance", dCoInsurance},
                                                              { "?PatientBillPaymentDetailID", nPatientBillPaymentDetailId }
                                                            };

                // Returns early so that the insert below runs only when no existing row was found.
                Client.Execute(strSQL, dicParameters);
                return;
            }

            //insert
            string strInsertSQL = "INSERT INTO patientbillpaymentdetail(patientbillID, patientbillpaymentid, patientchargedetailid, " +
        		                    "allowed, payment, adjustoff, Discount, Deductible, Copay, Coinsurance) " +
                                        "VALUES (?patientbillID, ?patientbillpaymentid, ?patientchargedetailid, " +
                                        "?allowed, ?payment, ?adjustoff, ?discount, ?deductible, ?copay, ?coinsurance)";
            // A new row gets the three keys plus the seven amounts. The placeholder names here are
            // lower-case, but they match the dictionary keys exactly.
            Dictionary<string, object> dicInsertParameters = new Dictionary<string, object>
                                                        {
                                                            {"?patientbillID", PatientBillId},
                                                            {"?patientbillpaymentid", PatientBillPaymentId},
                                                            {"?patientchargedetailid", PatientChargeDetailId},
                                                            {"?allowed", dAllowed},
                                                            {"?payment", dPayment},
                                                            {"?adjustoff", dAdjust},
                                                            {"?discount", dDiscount},
                                                            {"?deductible", dDeductible},
                                                            {"?copay", dCopay},
                                                            {"?coinsurance", dCoInsurance}
                                                        };

            Client.Execute(strInsertSQL, dicInsertParameters);
        }

        /// <summary>
        /// Insert or Update PatientBillPaymentDetail table
        /// </summary>
        /// <param Name="PatientBillId">Patient Bill Id</param>
        /// <param Name="PatientChargeDetailId">Patient Charge Detail Id</param>
        /// <param Name="PatientBillPaymentId">Patient Bill Payment Id</param>
        /// <param Name="dAllowed">Alowed</param>
        /// <param Name="dPayment">Payment</param>
        /// <param Name="dAdjust">Adjust</param>
        public void InsertUpdateInfo(int PatientBillId, int PatientChargeDetailId, int PatientBillPaymentId, double dAllowed, double dPayment, double dAdjust)
        {
            // Uses the same lookup as InsertUpdate, but writes only allowed, payment and
            // adjustoff. On update, Discount, Deductible, Copay and Coinsurance keep their stored
            // values; on insert, they are left out of the column list.
            int nPatientBillPaymentDetailId = GetIdByPatientBillPaymentId(PatientBillPaymentId, PatientChargeDetailId);

            if (nPatientBillPaymentDetailId > 0) // update
            {
                string strSQL = "UPDATE patientbillpaymentdetail SET allowed=?allowed, payment=?payment, adjustoff=?adjustoff " +
                                "WHERE PatientBillPaymentDetailID = ?PatientBillPaymentDetailID";

                Dictionary<string, object> dicParameters = new Dictionary<string, object>
                                                            {
                                                              { "?allowed", dAllowed },
                                                              { "?payment", dPayment },
                                                              { "?adjustoff", dAdjust },
                                                              { "?PatientBillPaymentDetailID", nPatientBillPaymentDetailId }
                                                            };

                Client.Execute(strSQL, dicParameters);
                // Returns early so that the insert runs only for a pair with no existing row.
                return;
            }
            

            //insert
            string strInsertSQL = "INSERT INTO patientbillpaymentdetail(" +
                                            "patientbillID, " +
                                            "patientbillpaymentid, " +
                                            "patientchargedetailid, " +
                                            "allowed, " +
                                            "payment, " +
                                            "adjustoff)" +
                                       " VALUES (" +
                                            "?patientbillID, " +
                                            "?patientbillpaymentid, " +
                                            "?patientchargedetailid, " +
                                            "?allowed, " +
                                            "?payment, " +
                                            "?adjustoff)";

            Dictionary<string, object> dicInsertParameters = new Dictionary<string, object>
                                                        {
                                                            {"?patientbillID", PatientBillId},
                                                            {"?patientbillpaymentid", PatientBillPaymentId},
                                                            {"?patientchargedetailid", PatientChargeDetailId},
                                                            {"?allowed", dAllowed},
                                                            {"?payment", dPayment},
                                                            {"?adjustoff", dAdjust}
                                                        };

            Client.Execute(strInsertSQL, dicInsertParameters);
        }

        /// <summary>
        /// Records a refunded amount against a charge line as a payment detail row with a negative
        /// Payment. It always inserts rather than upserting, so each call adds a new row.
        /// </summary>
        public void InsertItemRefund(int nPatientBillId, int nPatientBillPaymentId, int nPatientChargeDetailId, double dRefund)
        {
            // Refunds are passed in as positive amounts and stored negated: a refund of 25 is
            // written as Payment -25.
            dRefund = dRefund * -1;
            // Only the three keys and Payment are set; the remaining columns take whatever
            // defaults the table defines.
            string strSQL = @"INSERT INTO PatientBillPaymentDetail (patientbillID, patientbillpaymentid, patientchargedetailid, Payment) VALUES (?patientbillID, ?patientbillpaymentid, ?patientchargedetailid, ?Payment)";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>
                                                        {
                                                            {"?patientbillID", nPatientBillId},
                                                            {"?patientbillpaymentid", nPatientBillPaymentId},
                                                            {"?patientchargedetailid", nPatientChargeDetailId},
                                                            {"?Payment", dRefund},
                                                        };

            Client.Execute(strSQL, dicParameters);
        }

        /// <summary>
        /// Sets UnearnedIncome on every detail row matching the bill, payment and charge line
        /// triple. If no row matches, nothing is written and no row is created.
        /// </summary>
        public void Update(int nPatientBillId, int nPatientBillPaymentId, int nPatientChargeDetailId, double dUnearnedIncome)
        {
            string strSQL = @"UPDATE patientbillpaymentdetail SET UnearnedIncome = ?dUnearned 
                        WHERE patientbillid = ?BillId AND patientbillpaymentid = ?PaymentId AND patientchargedetailid = ?detailId";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>
                                                        {
                                                            {"?dUnearned",dUnearnedIncome},
                                                            {"?BillId",nPatientBillId},
                                                            {"?PaymentId",nPatientBillPaymentId},
                                                            {"?detailId",nPatientChargeDetailId}
                                                        };
            Client.Execute(strSQL, dicParameters);
        }

        public void UpdateUnearned(int nPaymentDetailId, double dUnearned)
        {
            // Sets UnearnedIncome on a single row addressed by its patientbillpaymentdetailid,
            // such as an id returned by GetUnearnedIncomeByPatientBillPaymentId.
            string strSQL = @"UPDATE patientbillpaymentdetail SET UnearnedIncome = ?Unearned WHERE patientbillpaymentdetailid = ?nPaymentDetailId";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>
                                                        {
                                                            {"?Unearned",dUnearned},
                                                            {"?nPaymentDetailId",nPaymentDetailId}
                                                        };

            Client.Execute(strSQL, dicParameters);
        }


        /// <summary>
        /// Delete information on PatientBillPaymentDetail table
        /// </summary>
        /// <param name="nPatientBillId">Patient Bill Id</param>
        /// <param name="nPatientBillPaymentId">Patient Bill Payment Id</param>
        public void DeletePatientBillId(int nPatientBillId, int nPatientBillPaymentId)
        {
            // Removes every detail row of one payment on one bill. InsertRefundItems calls this
            // before rebuilding a refund, so the refund's rows are replaced rather than added to.
            string strSQL = "DELETE FROM PatientBillPaymentDetail WHERE patientbillID = ?patientbillID " +
                                "AND patientbillpaymentid = ?patientbillpaymentid";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>
                                                        {
                                                            {"?patientbillID", nPatientBillId},
                                                            {"?patientbillpaymentid", nPatientBillPaymentId}
                                                        };

            Client.Execute(strSQL, dicParameters);
        }
        /// <summary>
        /// Delete information on PatientBillPaymentDetail table
        /// </summary>
        /// <param name="nPatientChargeDetailId">Charge Detail Id</param>
        public void DeleteByPatientChargeDetailId(int nPatientChargeDetailId)
        {
            // Removes the detail rows for a charge line across all bills and payments.
            string strSQL = "DELETE FROM PatientBillPaymentDetail WHERE PatientChargeDetailId = ?PatientChargeDetailId";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>
            {
                { "?PatientChargeDetailId", nPatientChargeDetailId }
            };

            Client.Execute(strSQL, dicParameters);
        }

        /// <summary>
        /// delete any line item that doesnt exsist in the bill
        /// </summary>
        /// <param name="nPatientBillPaymentId"></param>
        public void DeleteForNonExistingBillItems(int nPatientBillPaymentId)
        {
            // The correlated subquery returns the line's own PatientChargeDetailId only when that
            // PatientChargeDetail row exists. NOT IN is therefore true exactly for detail rows of
            // this payment whose charge line no longer exists.
            string strSQL = @"DELETE pmtdetail FROM PatientBillPaymentDetail AS pmtdetail WHERE pmtdetail.PatientBillPaymentId = ?PatientBillPaymentId AND pmtdetail.PatientChargeDetailId NOT IN( SELECT pcd.PatientChargeDetailId FROM PatientChargeDetail AS pcd WHERE pcd.PatientChargeDetailId = pmtdetail.PatientChargeDetailId )";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>
            {
                { "?PatientBillPaymentId", nPatientBillPaymentId }
            };

            Client.Execute(strSQL, dicParameters);
        }

        /// <summary>
        /// Returns patientbillpaymentdetailid based on payment
        /// </summary>
        /// <param Name="PatientBillPaymentId"></param>
        /// <param Name="PatientChargeDetailId"></param>
        private int GetIdByPatientBillPaymentId(int PatientBillPaymentId, int PatientChargeDetailId)
        {
            // This private key lookup is shared by InsertUpdate and InsertUpdateInfo.
            string strSQL = "SELECT PatientBillPaymentDetailID FROM patientbillpaymentdetail WHERE PatientBillPaymentID = ?PatientBillPaymentID AND PatientChargeDetailID = ?PatientChargeDetailID";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>
                                                        {
                                                            {"?PatientChargeDetailID", PatientChargeDetailId },
                                                            {"?PatientBillPaymentID", PatientBillPaymentId }
                                                        };
            // The result decides insert versus update in both callers, and they treat only a value
            // above zero as an existing row.
            return Client.GetValue<int>(strSQL, dicParameters);
        }

        /// <summary>
        /// For the bill's insurance payments, reads the largest Allowed and Discount recorded on
        /// each charge line and adds those per-line maxima into the ref arguments. For example, two
        /// payments on line A with Allowed 80 and 80, plus one on line B with 50, give 80 + 50 =
        /// 130 rather than 210.
        /// </summary>
        private void getPatientBillInsurancePaymentsAllowedDiscount(int nPatientBillId, int nPatientInsuranceId, int nPatientChargeDetailId, ref double dAllowed, ref double dDiscount)
        {
            // IFNULL on both sides gives 0 for null columns. The aliases MaxAllowed and
            // MaxDiccount are the names the loop below reads, so both places must stay in step.
            string strSQL = @"SELECT
                                IFNULL(MAX(IFNULL(PatientBillPaymentDetail.Allowed, 0)), 0) AS MaxAllowed,
                                IFNULL(MAX(IFNULL(PatientBillPaymentDetail.Discount, 0)), 0) AS MaxDiccount
                            FROM PatientBillPaymentDetail
                            INNER JOIN PatientBillPayments ON(
                                PatientBillPaymentDetail.PatientBillPaymentId = PatientBillPayments.PatientBillPaymentId
                                AND PatientBillPayments.InsurancePayment = 1
                                AND PatientBillPayments.deleteduserid <= 0
                                AND PatientBillPayments.Refund = 0 )
                            INNER JOIN PatientChargeDetail ON(
                                PatientBillPaymentDetail.PatientChargeDetailId = PatientChargeDetail.PatientChargeDetailId)
                            WHERE PatientBillPaymentDetail.PatientBillId = ?PatientBillId";

            // These filters are optional: a positive insurance id restricts the query to that
            // insurance's payments, and a positive charge detail id restricts it to one line. A
            // value of zero or below means no restriction.
            if (nPatientInsuranceId > 0)
            {
                strSQL += @" AND PatientBillPayments.PatientInsuranceId = ?PatientInsuranceId";
            }

            if (nPatientChargeDetailId > 0)
            {
                strSQL += @" AND PatientChargeDetail.PatientChargeDetailId = ?PatientChargeDetailId";
            }

            // The GROUP BY must come after any appended AND clauses. It yields one row per charge
            // line, which is why the loop below adds the rows together.
            strSQL += @" GROUP BY PatientBillPaymentDetail.PatientChargeDetailId";

            Dictionary<string, object> dicParameters = new Dictionary<string, object>
                                                        {
                                                            {"?PatientBillId", nPatientBillId },
                                                            {"?PatientInsuranceId", nPatientInsuranceId },
                                                            {"?PatientChargeDetailId", nPatientChargeDetailId }
                                                        };
            // The dictionary always holds all three parameters; the SQL references only the ones
            // whose filter was appended.
            DataSet dsOut = Client.GetDataSet(strSQL, dicParameters);
            // With no qualifying payments there are no rows, and the ref arguments keep their
            // incoming values.
            if (dsOut != null && dsOut.Tables.Count > 0)
            {
                foreach (DataRow drRow in dsOut.Tables[0].Rows)
                {
                    // Adds to the incoming value rather than assigning, so the caller's starting
                    // value becomes part of the result.
                    dAllowed = dAllowed + Convert.ToDouble(drRow["MaxAllowed"]);
                    dDiscount = dDiscount + Convert.ToDouble(drRow["MaxDiccount"]);
                }
            }
        }

        /// <summary>
        /// Sums Payment, Deductible, Copay and Coinsurance over the same set of insurance payments
        /// as the allowed query, but without grouping. The database therefore returns a single row
        /// of totals for the bill, optionally narrowed to one insurance and one charge line.
        /// </summary>
        private void getPatientBillInsurancePaymentsDue(int nPatientBillId, int nPatientInsuranceId, int nPatientChargeDetailId, ref double dBenefitsPaid, ref double dDeductible, ref double dCopay, ref double dCoinsurance)
        {
            // Payment is exposed under the alias BenefitsPaid; that alias and the others are read
            // by name below.
            string strSQL = @"SELECT
                                IFNULL(SUM(IFNULL(PatientBillPaymentDetail.Payment, 0 )), 0) AS BenefitsPaid,
                                IFNULL(SUM(IFNULL(PatientBillPaymentDetail.Deductible, 0 )), 0) AS Deductible,
                                IFNULL(SUM(IFNULL(PatientBillPaymentDetail.Copay, 0 )), 0) AS Copay,
                                IFNULL(SUM(IFNULL(PatientBillPaymentDetail.Coinsurance, 0 )), 0) AS Coinsurance
                            FROM PatientBillPaymentDetail
                            INNER JOIN PatientBillPayments ON (
                                PatientBillPaymentDetail.PatientBillPaymentId = PatientBillPayments.PatientBillPaymentId 
                                AND PatientBillPayments.InsurancePayment = 1
                                AND PatientBillPayments.deleteduserid <= 0
                                AND PatientBillPayments.Refund = 0 )
                            INNER JOIN PatientChargeDetail ON (
                                PatientBillPaymentDetail.PatientChargeDetailId = PatientChargeDetail.PatientChargeDetailId)
                            WHERE PatientBillPaymentDetail.PatientBillId = ?PatientBillId";

            // The same optional filters as in the allowed query apply: a positive id narrows the
            // totals, and zero or below leaves them unfiltered.
            if (nPatientInsuranceId > 0)
            {
                strSQL += @" AND PatientBillPayments.PatientInsuranceId = ?PatientInsuranceId";
            }

            if (nPatientChargeDetailId > 0)
            {
                strSQL += @" AND PatientChargeDetail.PatientChargeDetailId = ?PatientChargeDetailId";
            }

            Dictionary<string, object> dicParameters = new Dictionary<string, object>
                                                        {
                                                            {"?PatientBillId", nPatientBillId },
                                                            {"?PatientInsuranceId", nPatientInsuranceId },
                                                            {"?PatientChargeDetailId", nPatientChargeDetailId }
                                                        };
            // Unlike the allowed query, these values are assigned rather than added, so whatever
            // the caller passed in is replaced when a row comes back.
            DataRow drBenefitsPaid = Client.GetDataRow(strSQL, dicParameters);
            if (drBenefitsPaid != null)
            {
                dBenefitsPaid = Convert.ToDouble(drBenefitsPaid["BenefitsPaid"]);
                dDeductible = Convert.ToDouble(drBenefitsPaid["Deductible"]);
                dCopay = Convert.ToDouble(drBenefitsPaid["Copay"]);
                dCoinsurance = Convert.ToDouble(drBenefitsPaid["Coinsurance"]);
            }
        }

        /// <summary>
        /// Insert information on PatientBillsClaimProcessing table
        /// </summary>
        /// <param name="nPatientBillId">Patient Bill id</param>
        /// <param name="dtOldPatientBillPaymentDetails">Old values</param>
        /// <param name="dtNewPatientBillPaymentDetails">New Values</param>
        /// <param name="nPatientInsuranceId">Patient Insurance Id</param>
        /// <param name="bAddingPayment">Adding or Editing a payment?</param>
        public void InsertPatientBillsClaimProcessingNewValues(int nPatientBillId, DataTable dtOldPatientBillPaymentDetails, DataTable dtNewPatientBillPaymentDetails,
                                                                    int nPatientInsuranceId, bool bAddingPayment)
        {
            // Writes one PatientBillsClaimProcessing entry for each changed amount, comparing each
            // new row with the old row for the same charge line. Both tables must be non-null and
            // carry PatientChargeDetailId, Discount, Deductible, Copay, CoInsurance and Payment.
            // The new table also needs a Description column.
            string strAction = "Add Insurance Payment";
            if (bAddingPayment == false)
            {
                strAction = "Edit Insurance Payment";
            }

            foreach (DataRow drPaymentDetail in dtNewPatientBillPaymentDetails.Rows)
            {
                int nPatientChargeDetailId = Convert.ToInt32(drPaymentDetail["PatientChargeDetailId"]);
                string sDescription = Convert.ToString(drPaymentDetail["Description"]);

                double dDiscount = Convert.ToDouble(drPaymentDetail["Discount"]);
                double dDeductible = Convert.ToDouble(drPaymentDetail["Deductible"]);
                double dCopay = Convert.ToDouble(drPaymentDetail["Copay"]);
                double dCoInsurance = Convert.ToDouble(drPaymentDetail["CoInsurance"]);
                double dPayment = Convert.ToDouble(drPaymentDetail["Payment"]);

                double dOldDiscount = 0;
                double dOldDeductible = 0;
                double dOldCopay = 0;
                double dOldCoInsurance = 0;
                double dOldPayment = 0;

                // Select builds its filter by concatenating the integer id, for example
                // PatientChargeDetailId = 42. If the old table has several rows for one line, only
                // the first match is used.
                DataRow[] drOldPatientBillPaymentDetails = dtOldPatientBillPaymentDetails.Select("PatientChargeDetailId = " + nPatientChargeDetailId);
                // A charge line absent from the old table keeps all old values at 0, so every
                // nonzero new amount is logged. A newly added line with discount 15 and payment 60
                // gives two entries.
                if (drOldPatientBillPaymentDetails != null && drOldPatientBillPaymentDetails.Length > 0)
                {
                    DataRow drOldPatientBillPaymentDetail = drOldPatientBillPaymentDetails[0];
                    dOldDiscount = Convert.ToDouble(drOldPatientBillPaymentDetail["Discount"]);
                    dOldDeductible = Convert.ToDouble(drOldPatientBillPaymentDetail["Deductible"]);
                    dOldCopay = Convert.ToDouble(drOldPatientBillPaymentDetail["Copay"]);
                    dOldCoInsurance = Convert.ToDouble(drOldPatientBillPaymentDetail["CoInsurance"]);
                    dOldPayment = Convert.ToDouble(drOldPatientBillPaymentDetail["Payment"]);
                }

                // Each field is compared exactly as a double and logged with the new value, not
                // the difference: a discount changed from 10 to 15 writes an entry with 15. A
                // field changed back to 0 is still logged, with amount 0.
                if (dDiscount != dOldDiscount)
                {
                    // The fixed arguments mark the entry with "Success" and the action chosen
                    // above. The description suffix names which amount changed.
                    Client.PatientBillsClaimProcessing.Insert(nPatientBillId, nPatientInsuranceId, dDiscount, "Success", 0, "", "", strAction, sDescription + " Discount");
                }
                if (dDeductible != dOldDeductible)
                {
                    Client.PatientBillsClaimProcessing.Insert(nPatientBillId, nPatientInsuranceId, dDeductible, "Success", 0, "", "", strAction, sDescription + " Applied to Deductible");
                }
                if (dCopay != dOldCopay)
                {
                    Client.PatientBillsClaimProcessing.Insert(nPatientBillId, nPatientInsuranceId, dCopay, "Success", 0, "", "", strAction, sDescription + " Applied to Copayment");
                }
                if (dCoInsurance != dOldCoInsurance)
                {
                    Client.PatientBillsClaimProcessing.Insert(nPatientBillId, nPatientInsuranceId, dCoInsurance, "Success", 0, "", "", strAction, sDescription + " Applied to Coinsurance");
                }
                if (dPayment != dOldPayment)
                {
                    Client.PatientBillsClaimProcessing.Insert(nPatientBillId, nPatientInsuranceId, dPayment, "Success", 0, "", "", strAction, sDescription + " Paid");
                }
            }
        }

        /// <summary>
        /// Rebuilds the refund identified by nPatientBillPaymentIdRefund from dtRefundItems. The
        /// refund's earlier charge rows and payment detail rows are deleted first, then written
        /// again, so repeated calls for the same refund replace its rows instead of duplicating
        /// them. Each refunded item gets a negated charge row, unless bRefundCreditAmount is true,
        /// and a negative payment detail row. The final inventory update runs after all items are
        /// written.
        /// </summary>
        public void InsertRefundItems(int nPatientBillPaymentIdRefund, int nPatientBillId, int nInvoiceType, int nPatientId, DateTime dtRefundDate, bool bRefundCreditAmount, bool bRefundEdited, string strComputerName, string strComputerUserName, DataTable dtRefundItems)
        {
            // For an edited refund, an inventory update runs first with the Refund Modified
            // reason, while the refund's previous rows still exist, before the deletes below
            // remove them.
            if (bRefundEdited)
            {
                int nAdjOnHandReasonId = Client.AdjOnHandReasons.InsertIfNeeded("Refund Modified", true, false);
                Client.PatientChargeDetail.UpdateRefundInventory(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Product, nPatientBillPaymentIdRefund, true, nAdjOnHandReasonId, false, strComputerName, strComputerUserName);
            }
            // The deletes must happen before the loop; otherwise the inserts below would add to
            // the rows from an earlier save of this refund.
            Client.PatientChargeDetail.DeleteRefund(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Product, nPatientBillPaymentIdRefund);
            Client.PatientBillPaymentDetail.DeletePatientBillId(nPatientBillId, nPatientBillPaymentIdRefund);

            DataRow drRefundDetail;
            // Each row must carry non-null PatientChargeDetailId, Quantity, Amount,
            // AddBackInventory and OriginalRefund values.
            for (int i = 0; i < dtRefundItems.Rows.Count; i++)
            {
                drRefundDetail = dtRefundItems.Rows[i];
                int nPatientChargeDetailId = Convert.ToInt32(drRefundDetail["PatientChargeDetailId"]);
                double dQuantity = Convert.ToDouble(drRefundDetail["Quantity"]);
                double dAmount = Convert.ToDouble(drRefundDetail["Amount"]);
                bool bAddBackInventory = Convert.ToBoolean(drRefundDetail["AddBackInventory"]);
                double dOriginalRefund = Convert.ToDouble(drRefundDetail["OriginalRefund"]);

                // This gift card call depends only on the invoice type and OriginalRefund. It
                // therefore runs even for rows that are skipped below because both quantity and
                // amount are zero.
                if (nInvoiceType == 3 && dOriginalRefund != 0)
                {
                    int nGiftCard = Client.GiftCards.GetIdByPatientChargeDetailId(nPatientChargeDetailId);
                    if (nGiftCard > 0)
                    {
                        Client.GiftCards.UpdateBalance(nPatientId, nPatientBillId, dOriginalRefund, Client.LoggedUserId, nGiftCard, 1, 7);
                    }
                }

                // A row with zero quantity and zero amount writes no charge row and no payment
                // detail row.
                if (dQuantity != 0 || dAmount != 0)
                {
                    // These defaults apply when the original charge line can't be read: procedure
                    // charge type, with all totals and taxes at zero. For a non-negative refund
                    // amount, the tax shares and discount below then come out as zero.
                    int nProcedureId = 0, nExpNumHours = 0, nUserId = 0, nFacilityId = 0, nSellerUserId = 0, nChargeTypeId = ChargeTypes.Procedure, nInventoryByConsignmentId=0;
                    bool bTax1 = false, bTax2 = false;
                    string strDescription = "";
                    double dDiscount = 0, dTaxAmount = 0, dTaxAmount1 = 0, dTaxAmount2 = 0, dAmountTotal = 0, dTotalPrice = 0;
                    DataRow drItem = Client.PatientChargeDetail.GetById(nPatientChargeDetailId);
                    if (drItem != null)
                    {
                        nProcedureId = Convert.ToInt32(drItem["ProcedureProductId"]);
                        dTotalPrice = Convert.ToDouble(drItem["TotalPrice"]);
                        dDiscount = Convert.ToDouble(drItem["TotalDiscount"]);
                        dAmountTotal = Convert.ToDouble(drItem["TotalAmount"]);
                        nExpNumHours = Convert.ToInt32(drItem["Expnumhours"]);
                        nUserId = Convert.ToInt32(drItem["IncomeUserId"]);
                        nFacilityId = Convert.ToInt32(drItem["IncomeFacilityId"]);
                        bTax1 = Convert.ToBoolean(drItem["Tax1"]);
                        bTax2 = Convert.ToBoolean(drItem["Tax2"]);
                        dTaxAmount = Convert.ToDouble(drItem["TaxAmount"]);
                        dTaxAmount1 = Convert.ToDouble(drItem["TaxAmount1"]);
                        dTaxAmount2 = Convert.ToDouble(drItem["TaxAmount2"]);
                        nSellerUserId = Convert.ToInt32(drItem["SellerUserId"]);
                        // The negated charge row's description is the original description with
                        // the prefix "Refund: ".
                        strDescription = "Refund: " + drItem["Description"];
                        nChargeTypeId = Convert.ToInt32(drItem["ChargeTypeId"]);
                        nInventoryByConsignmentId = Convert.ToInt32(drItem["InventoryByConsignmentId"]);
                    }
                    

                    double dTaxAmount_ = 0, dTaxAmount1_ = 0, dTaxAmount2_ = 0;
                    // The base for apportioning tax is TotalAmount plus TaxAmount1 and TaxAmount2;
                    // TaxAmount itself is not part of the base.
                    double nAmountTaxTotal = dAmountTotal + dTaxAmount1 + dTaxAmount2;
                    // Refunding at least the full taxed total refunds all of each tax; any smaller
                    // amount refunds each tax in proportion to the base.
                    if (dAmount >= nAmountTaxTotal)
                    {
                        dTaxAmount_ = dTaxAmount;
                        dTaxAmount1_ = dTaxAmount1;
                        dTaxAmount2_ = dTaxAmount2;
                    }
                    else
                    {
                        // Example: TotalAmount 100, TaxAmount1 5, TaxAmount2 5 and TaxAmount 10,
                        // with a refund of 55, give a base of 110 and a ratio of 0.5. The refunded
                        // taxes are then 5, 2.5 and 2.5.
                        dTaxAmount_ = (dAmount / nAmountTaxTotal) * dTaxAmount;
                        dTaxAmount1_ = (dAmount / nAmountTaxTotal) * dTaxAmount1;
                        dTaxAmount2_ = (dAmount / nAmountTaxTotal) * dTaxAmount2;
                    }

                    double dAmountDiscount = 0;
                    // Only a positive discount on the original line is apportioned; a zero or
                    // negative discount leaves dAmountDiscount at 0.
                    if (dDiscount > 0)
                    {
                        // Discount is apportioned by the refunded amount net of tax over the
                        // item's TotalAmount. Example: discount 10, refund 55, tax share 5, total
                        // 100 gives 10 * 50 / 100 = 5. A zero dAmountTotal leaves the discount at zero.
                        if (dAmountTotal != 0)
                        {
                            dAmountDiscount = dDiscount * ((dAmount - dTaxAmount_) / dAmountTotal);
                        }
                    }

                    // When bRefundCreditAmount is true, no negated charge row is written, but the
                    // payment detail row below still is.
                    if (bRefundCreditAmount == false)
                    {
                        // Quantity, amounts, discount and tax shares are passed as negatives of
                        // the computed values. For example, refunding 2 units for 55 is written as
                        // quantity -2 and amount -55.
                        Client.PatientChargeDetail.InsertRefund(nPatientBillId, BillQuoteFlags.Bill, nPatientChargeDetailId, nChargeTypeId, 
                                                                nProcedureId, -dQuantity, -dAmount, -dAmountDiscount, -dAmount, 
                                                                nExpNumHours, nUserId, nFacilityId, dtRefundDate, bTax1, bTax2, 
                                                                -dTaxAmount1_, -dTaxAmount2_, -dTaxAmount_, nSellerUserId, 
                                                                strDescription, nPatientBillPaymentIdRefund, 
                                                                bAddBackInventory, nPatientChargeDetailId, nInventoryByConsignmentId, null, ChargeTypes.Product);
                    }

                    // InsertItemRefund negates the amount itself, so the positive dAmount is
                    // passed here.
                    Client.PatientBillPaymentDetail.InsertItemRefund(nPatientBillId, nPatientBillPaymentIdRefund, nPatientChargeDetailId, dAmount);

                    // Unlike the earlier gift card call, this one runs only for rows that were
                    // refunded, and it passes the refunded amount rather than OriginalRefund.
                    if (nInvoiceType == 3)
                    {
                        int nGiftCard = Client.GiftCards.GetIdByPatientChargeDetailId(nPatientChargeDetailId);
                        if (nGiftCard > 0)
                        {
                            Client.GiftCards.UpdateBalance(nPatientId, nPatientBillId, dAmount, Client.LoggedUserId, nGiftCard, 0, 6);
                        }
                    }
                }
            }

            // Once every item is written, a second inventory update runs with the Refund reason.
            // Its flag arguments differ from those of the Refund Modified call above.
            int nParId = Client.AdjOnHandReasons.InsertIfNeeded("Refund", true, false);
            Client.PatientChargeDetail.UpdateRefundInventory(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Product, nPatientBillPaymentIdRefund, false, nParId, true, strComputerName, strComputerUserName);
        }
    }
}
