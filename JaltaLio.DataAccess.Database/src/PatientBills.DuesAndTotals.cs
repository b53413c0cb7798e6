/*
 * Reads and writes invoice rows in the PatientBills table, and the charge, discount, credit and
 * payment rows linked to them, through the shared Client. Every query runs through Client, and all
 * but the screening check pass their values as ?-named parameters. UpdateTotals sums charge detail
 * rows into TotalTax and TotalCost. UpdateDuesById stores computed dues and clears the
 * CalculateDues flag that GetIdsForCalculateDues selects on. UpdateProjectedIncomeData derives a
 * projected date and amount from BalanceDue, and DeleteById marks an invoice deleted before
 * unwinding gift cards, credits, batch checks, clinical products and award points through other
 * Client accessors. InsertFromBill copies an invoice with its charges and discounts, then either
 * recalculates the copy or refreshes its projected income.
 */
using JaltaLio.Tracing;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Class that handles the PatientBills table
    /// </summary>
    public partial class PatientBills : DataAccessObject, IPatientBills
    {
        #region Public methods

        /// <summary>
        /// Checks if in the invoice exists Cervical Cancer Screening Code (91.46, V72.32) 
        /// </summary>
        /// <param name="iPatientID">Patient id</param>
        /// <param name="iProvider">Provider id</param>
        /// <param name="dtApptDate">Invoice date</param>
        /// <returns>True if in the invoice exists Cervical Cancer Screening Code. False otherwise</returns>
        public bool HadCervicalCancerScreening(int iPatientID, int iProvider, DateTime dtApptDate)
        {
            // Only the calendar day of dtApptDate is kept, as yyyy-MM-dd text, so any time of day
            // on the same date yields the same string; the time bounds are appended to it below.
            var fApptNote = string.Format("{0:yyyy-MM-dd}", dtApptDate);
            // Only whether any row comes back matters to the result; the selected columns are
            // never read.
            var strSQL = "SELECT CD.StartDate, CD.proccode,CD.diagcode, PB.patientid,PB.diagcode1,PB.diagcode2,PB.diagcode3,PB.diagcode5,PB.diagcode6,PB.diagcode7,PB.diagcode8";
            strSQL += " FROM patientbills PB INNER JOIN patientchargedetail CD ON PB.patientbillid = CD.Patientbillquoteid";
            // Only invoices whose InvoiceType is 4 are searched.
            strSQL += " WHERE PB.InvoiceType=4";
            strSQL += " AND ";
            strSQL += "PB.providerid=";
            // Provider and patient ids are ints, so they are concatenated straight into the SQL
            // text rather than bound as parameters.
            strSQL += iProvider.ToString();
            strSQL = strSQL + " AND PB.patientid = " + iPatientID.ToString();
            // The StartDate window runs from 00:00:00 to 23:59:59 of the appointment day with both
            // ends inclusive, so a charge at any whole second of that day matches.
            strSQL += " AND CD.StartDate>='";
            strSQL += fApptNote;
            strSQL += " 00:00:00'";
            strSQL += " AND CD.StartDate<='";
            strSQL += fApptNote;
            strSQL += " 23:59:59'";
            strSQL += " AND ";
            strSQL += "(";

            // Builds one IN test per diagnosis column, diagcode1 through diagcode8, so a code in
            // any one of the eight columns qualifies the row.
            for (var datevar = 1; datevar <= 8; datevar++)
            {
                strSQL = strSQL + "PB.diagcode" + datevar.ToString();
                strSQL += " IN(\"91.46\", \"V72.32\")";
                // No OR is appended after the eighth test, so the group ends as "...diagcode8
                // IN(...)" with no dangling operator before the closing parenthesis.
                if (datevar < 8)
                {
                    strSQL += " OR ";
                }
            }

            // Closes the parenthesis opened before the loop, so the OR group is evaluated as one
            // condition and is not split apart by the ANDs before it.
            strSQL += ")";
            // No parameter dictionary is passed because every value is already written into the
            // SQL text.
            DataSet dataSet = Client.GetDataSet(strSQL, null, 30);
            // A single matching row is enough for true; a null data set or one with no tables
            // counts as no screening found.
            return dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0;
        }

        #endregion

        #region -- Dues Calculation methods --

        /// <summary>
        /// Gets the invoices for calculation
        /// </summary>
        /// <param name="nPatientId">Patient id</param>
        /// <returns>DataTable with the Ids for calculation</returns>
        private DataTable GetIdsForCalculateDues(int nPatientId)
        {
            // Returns only invoices flagged for recalculation that are neither deleted
            // (DeletedUserId 0) nor voided. UpdateDuesById clears CalculateDues, so an invoice
            // drops out of this list once its dues have been written.
            string strSQL = "SELECT PatientBillId FROM PatientBills WHERE PatientId = ?PatientId AND CalculateDues = 1 " +
                            "AND DeletedUserId = 0 AND Voided = 0;";
            Dictionary<string, object> dictSQLParameters = new Dictionary<string, object>();
            dictSQLParameters.Add("?PatientId", nPatientId);
            return Client.GetDataTable(strSQL, dictSQLParameters);
        }

        /// <summary>
        /// Updates the invoice totals
        /// </summary>
        /// <param name="nPatientBillId">Invoice id</param>
        /// <param name="nBillQuoteFlag">Invoice flag</param>
        public void UpdateTotals(int nPatientBillId, int nBillQuoteFlag)
        {
            // Both totals stay 0 when no row comes back, and the invoice is then written with zero
            // tax and zero cost.
            double dTotalTax = 0;
            double dTotalCost = 0;

            // The invoice type decides which of the two sums below is used.
            int nType = Client.PatientBills.GetInvoiceTypeById(nPatientBillId);
            string strSQL = "";

            // For types 4 and 5, only charge rows with PatientBillPaymentId 0 are summed; rows
            // tied to a payment are left out entirely.
            if (nType == 4 || nType == 5)
            {
                strSQL = @"SELECT IFNULL(SUM(taxamount), 0) AS totaltax, IFNULL(SUM(totalamount), 0) AS cost
                            FROM patientchargedetail WHERE patientbillquoteid = ?patientbillid AND billquoteflag = ?billquoteflag AND PatientBillPaymentId = 0";
            }
            else
            {
                // For every other type, all charge rows are summed, but a row tied to a payment
                // through either payment id column counts as totalamount minus taxamount. For
                // example, rows of 100 (tax 8) and 50 (tax 4), where only the second is tied to a
                // payment, give cost 100 + 46 = 146.
                strSQL = @"SELECT IFNULL(SUM(taxamount), 0) AS totaltax, IFNULL(SUM(IF(PatientBillPaymentId > 0 OR PatientBillPaymentIdDetail > 0, totalamount - taxamount, totalamount)), 0) AS cost
                            FROM patientchargedetail WHERE patientbillquoteid = ?patientbillid AND billquoteflag = ?billquoteflag";
            }


            Dictionary<string, object> dictSQLParameters = new Dictionary<string, object>();
            dictSQLParameters.Add("?patientbillid", nPatientBillId);
            dictSQLParameters.Add("?billquoteflag", nBillQuoteFlag);

            DataRow drResult = Client.GetDataRow(strSQL, dictSQLParameters);

            if (drResult != null)
            {
                dTotalTax = Convert.ToDouble(drResult["totaltax"]);
                // TotalCost is the tax sum plus the cost sum. For example, with rows of 100 (tax
                // 8) and 50 (tax 4) and no payments, totaltax is 12, cost is 150, and TotalCost is
                // 162.
                dTotalCost = Convert.ToDouble(drResult["totaltax"]) + Convert.ToDouble(drResult["cost"]);
            }

            // A negative cost is clamped to 0; TotalTax is not clamped, so it can stay negative
            // while TotalCost reads 0.
            if (dTotalCost < 0)
                dTotalCost = 0;

            // Overwrites both stored totals on every call, even when the sums came back as zero.
            strSQL = @"UPDATE patientbills SET TotalTax = ?totaltax, TotalCost = ?totalcost WHERE patientbillid = ?patientbillid;";

            dictSQLParameters = new Dictionary<string, object>();
            dictSQLParameters.Add("?totaltax", dTotalTax);
            dictSQLParameters.Add("?totalcost", dTotalCost);
            dictSQLParameters.Add("?patientbillid", nPatientBillId);

            Client.Execute(strSQL, dictSQLParameters);
        }

        /// <summary>
        /// Updates the invoice due fields
        /// </summary>
        /// <param name="nPatientBillId">Invoice id</param>
        /// <param name="dBalanceDue">Balance due</param>
        /// <param name="dPatientDue">Patient due</param>
        /// <param name="dInsuranceDue">Insurance due</param>
        public void UpdateDuesById(int nPatientBillId, double dBalanceDue, double dPatientDue, double dInsuranceDue)
        {
            // The dues and the cleared CalculateDues flag are written in one statement, so
            // GetIdsForCalculateDues stops returning this invoice until something sets the flag
            // again.
            string strSQL = "UPDATE PatientBills SET BalanceDue = ?BalanceDue, PatientDue = ?PatientDue, InsuranceDue = ?InsuranceDue," +
                            " CalculateDues = ?CalculateDues WHERE PatientBillId = ?PatientBillId;";

            Dictionary<string, object> dictSQLParameters = new Dictionary<string, object>();
            dictSQLParameters.Add("?BalanceDue", dBalanceDue);
            dictSQLParameters.Add("?PatientDue", dPatientDue);
            dictSQLParameters.Add("?InsuranceDue", dInsuranceDue);
            dictSQLParameters.Add("?CalculateDues", false);
            dictSQLParameters.Add("?PatientBillId", nPatientBillId);

            Client.Execute(strSQL, dictSQLParameters);
        }

        /// <summary>
        /// Calculate the invoice gratuity
        /// </summary>
        /// <param name="nPatientBillId">Invoice id</param>
        public void CalculateGratuity(int nPatientBillId)
        {
            // The subquery sums Gratuity over this invoice's non-deleted payments, and IFNULL
            // makes it 0 when there are none, so a stale value is reset rather than left in place.
            // The same ?PatientBillId value is used in both the inner and the outer WHERE clauses.
            string strSQL = "UPDATE PatientBills SET Gratuity = (SELECT IFNULL(SUM(Gratuity), 0) AS TotalGratuity FROM PatientBillPayments " +
                            "WHERE PatientBillId = ?PatientBillId AND DeletedUserId = 0) WHERE PatientBillId = ?PatientBillId";

            Dictionary<string, object> dictSQLParameters = new Dictionary<string, object>();
            dictSQLParameters.Add("?PatientBillId", nPatientBillId);

            Client.Execute(strSQL, dictSQLParameters);
        }

        #endregion

        #region -- Projected income methods --

        /// <summary>
        /// Updates the invoice projected income
        /// </summary>
        /// <param name="nPatientBillId">Invoice id</param>
        public void UpdateProjectedIncomeData(int nPatientBillId)
        {
            // Reads only the fields needed to decide whether projected income should be cleared or
            // recomputed; nothing is written when the invoice id matches no row.
            string strSQL = "SELECT BillDate, InvoiceType, BalanceDue, Voided, ProjectedIncomeDate, ProjectedIncomeAmount FROM PatientBills WHERE PatientBillId = ?PatientBillId;";

            Dictionary<string, object> dictSQLParameters = new Dictionary<string, object>();
            dictSQLParameters.Add("?PatientBillId", nPatientBillId);

            DataRow drRecord = Client.GetDataRow(strSQL, dictSQLParameters);
            if (drRecord != null)
            {
                DateTime dtBillDate = Convert.ToDateTime(drRecord["BillDate"]);
                int nInvoiceType = Convert.ToInt32(drRecord["InvoiceType"]);
                double dBalanceDue = Convert.ToDouble(drRecord["BalanceDue"]);
                bool bVoided = Convert.ToBoolean(drRecord["Voided"]);

                // An invoice that is paid off, overpaid or voided has both projected income
                // columns set to null through the overload, and the method stops there.
                if (dBalanceDue <= 0 | bVoided)
                {
                    this.UpdateProjectedIncomeData(nPatientBillId, null, null);
                    return;
                }

                // When the stored date is null, 1900-01-01 is used instead, which is earlier than
                // any server date, so the check below always assigns a fresh date.
                DateTime dProjectedIncomeDate = new DateTime(1900, 01, 01);
                double dProjectedIncomeAmount = 0;

                if (!drRecord.IsNull("ProjectedIncomeDate"))
                    dProjectedIncomeDate = Convert.ToDateTime(drRecord["ProjectedIncomeDate"]);

                if (!drRecord.IsNull("ProjectedIncomeAmount"))
                    dProjectedIncomeAmount = Convert.ToDouble(drRecord["ProjectedIncomeAmount"]);

                // The comparison uses the database server's clock from JaltaLioClock rather than
                // the local machine's clock.
                DateTime serverDate = this.Client.JaltaLioClock.GetServerDateTime();

                // Only a stored date earlier than today, compared by calendar day, is replaced; a
                // date of today or later is kept. Type 6 invoices take their bill date, which can
                // itself be in the past; every other type gets the server time plus 7 days, so a
                // run on the 10th yields the 17th.
                if (dProjectedIncomeDate.Date < serverDate.Date)
                {
                    if (nInvoiceType == 6)
                        dProjectedIncomeDate = dtBillDate;
                    else
                        dProjectedIncomeDate = serverDate.AddDays(7);
                }

                // The amount is always reset to the current BalanceDue, whatever amount was stored
                // before.
                dProjectedIncomeAmount = dBalanceDue;
                this.UpdateProjectedIncomeData(nPatientBillId, dProjectedIncomeDate, dProjectedIncomeAmount);
            }
        }

        /// <summary>
        /// Updates the invoice projected income
        /// </summary>
        /// <param name="nPatientBillId">Invoice id</param>
        /// <param name="dtProjectedIncomeDate">Projected income date</param>
        /// <param name="dProjectedIncomeAmount">Projected income amount</param>
        public void UpdateProjectedIncomeData(int nPatientBillId, DateTime? dtProjectedIncomeDate, double? dProjectedIncomeAmount)
        {
            // Both columns are written together; passing null for both clears the projected
            // income, as the other overload does for paid or voided invoices.
            string strSQL = "UPDATE PatientBills SET ProjectedIncomeDate = ?ProjectedIncomeDate, ProjectedIncomeAmount = ?ProjectedIncomeAmount WHERE PatientBillId = ?PatientBillId;";

            Dictionary<string, object> dictSQLParameters = new Dictionary<string, object>();
            dictSQLParameters.Add("?ProjectedIncomeDate", dtProjectedIncomeDate);
            dictSQLParameters.Add("?ProjectedIncomeAmount", dProjectedIncomeAmount);
            dictSQLParameters.Add("?PatientBillId", nPatientBillId);

            Client.Execute(strSQL, dictSQLParameters);
        }

        #endregion

        #region Delete methods

        /// <summary>
        /// Gets the earliest bill date by a patient id
        /// </summary>
        /// <param name="nPatientId">Patient id</param>
        /// <returns>Bill date</returns>
        public DateTime GetEarliestBillDateByPtientId(int nPatientId)
        {
            // This default is returned when no row comes back or when the conversion below throws.
            DateTime dtBillDate = new DateTime(1900, 01, 01);
            // IFNULL returns 1900-01-01 when the patient has no non-deleted, non-voided invoice,
            // so callers get the same value whether the data is missing or the read fails.
            string strSQL = "SELECT IFNULL(MIN(BillDate), DATE('1900-01-01')) AS mindate FROM PatientBills WHERE PatientId = ?PatientId AND DeletedUserId = 0 AND Voided = 0;";

            Dictionary<string, object> dictSQLParameters = new Dictionary<string, object>();
            dictSQLParameters.Add("?PatientId", nPatientId);

            DataRow drRecord = Client.GetDataRow(strSQL, dictSQLParameters);
            if (drRecord != null)
            {
                // Any exception from the conversion is swallowed, and the default date stays in
                // place.
                try
                {
                    dtBillDate = Convert.ToDateTime(drRecord["mindate"]);
                }
                catch { }
            }

            return dtBillDate;
        }

        /// <summary>
        /// Deletes the invoice information
        /// </summary>
        /// <param name="nPatientBillId">Invoice id</param>    
        /// <param name="bAwardPointsForInsuranceInvoices">This value determine to award points when apply payment to an invoice with insurance as the payer.</param>
        /// <param name="strComputerName">Computer name</param>
        /// <param name="strComputerUserName">Computer user name</param>
        public void DeleteById(int nPatientBillId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            // Throws before anything is changed when the invoice id matches no row.
            DataRow drBill = Client.PatientBills.GetById(nPatientBillId);

            if (drBill == null)
                throw new Exception("Invoice not found");

            // An invoice with any applied payments is refused; this check also runs before any
            // write.
            if(Client.PatientBillPayments.GetPatientBillPaymentsCount(nPatientBillId) > 0)
                throw new Exception("Invoice has payments applied");

            // These values are read before the invoice is marked deleted, because the gift card,
            // clinical product and award point steps below need them.
            int nPatientId = Convert.ToInt32(drBill["PatientId"]);
            DateTime dtBillDate = Convert.ToDateTime(drBill["BillDate"]);
            int nInvoiceType = Convert.ToInt32(drBill["InvoiceType"]);

            // The award point payment method id is looked up by its label and passed in so that
            // award point balances tied to this invoice can be adjusted.
            Client.PatientBillPayments.UpdateAwardPointBalance(nPatientBillId, Client.PaymentMethods.GetIdByLabel("Award Points", "Award Points", false, false, true));

            // This is a soft delete: the row stays in the table with its deleted fields set.
            // strComputerName must not be null here, because ToUpper is called on it.
            Client.PatientBills.UpdateAsDeleted(nPatientBillId, strComputerName.ToUpper());

            DataSet dsBillPaymentDetails;

            // Gift card invoices remove the gift card itself through its charge detail id. Every
            // other invoice type instead removes the gift card payments tied to the invoice.
            if (nInvoiceType == InvoiceTypes.GiftCard) 
            {
                int nPatientGiftCardChargeDetailId = Client.GiftCards.GetPatientChargeDetailIdByPatientBillId(nPatientBillId);
                Client.GiftCards.Delete(0, nPatientGiftCardChargeDetailId, Client.LoggedUserId , nPatientId, InvoiceTypes.GiftCard);
            }
            else
                Client.PatientBillPayments.DeleteGiftCardsBillPayments(0, nPatientBillId, bAwardPointsForInsuranceInvoices,strComputerName, strComputerUserName);

            Client.PatientCreditDetail.Delete(nPatientBillId);

            // The invoices that had credit from this invoice applied are read before
            // DeleteByPatientBillIdApplied removes those rows, so the affected invoices are still
            // known afterwards.
            dsBillPaymentDetails = Client.PatientCreditDetail.GetPatientBillIdByPatientBillIdApplied(nPatientBillId);

            Client.PatientCreditDetail.DeleteByPatientBillIdApplied(nPatientBillId);
            
            // Each invoice that lost applied credit has its total paid recomputed as a bill.
            foreach (DataRow drBillPaymentDetails in dsBillPaymentDetails.Tables[0].Rows)
            {
                int nPatientBillIdApplied = Convert.ToInt32(drBillPaymentDetails["PatientBillId"]);
                int nPatientIdApplied = Client.PatientBills.GetPatientIdById(nPatientBillIdApplied);
                Client.PatientBills.UpdateTotalPaidById(nPatientBillIdApplied, nPatientIdApplied, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);
            }
            
            // The same variable is reused to hold the batch payment rows for this invoice.
            dsBillPaymentDetails = Client.PatientBillPayments.GetByPatientBillIdForBatchPayments(nPatientBillId);

            // Each batch check named in the rows has its amount changed by the negative of that
            // row's Amount.
            foreach (DataRow drBillDetails in dsBillPaymentDetails.Tables[0].Rows)
            {
                int nBatchCheckId = Convert.ToInt32(drBillDetails["BatchCheckId"]);
                double dAmount = Convert.ToDouble(drBillDetails["Amount"]);

                if (Convert.ToInt32(drBillDetails["refund"]) > 0)
                    Client.BatchChecks.UpdateAmount(nBatchCheckId, -dAmount);
                else
                    Client.BatchChecks.UpdateAmount(nBatchCheckId, -dAmount);
            }

            // The batch payment data set is cleared and disposed once its rows are processed.
            dsBillPaymentDetails.Clear();
            dsBillPaymentDetails.Dispose();
            dsBillPaymentDetails = null;

            // Clinical products are removed using the patient id and bill date read before the
            // soft delete.
            Client.ClinicalProducts.DeleteByPatientBillId(nPatientBillId, nPatientId, dtBillDate);
            Client.PatientAwardPoints.DeletePatientTreatmentPlanID(nPatientBillId, 0, 0);

            #region Update Patrient Totla Points
            // Award points are posted again with a note naming the deleted invoice id, using the
            // bill date and invoice type read earlier.
            Client.PatientBills.UpdatePatientBillAwardPoints(nPatientBillId, "Deleted invoice: " + nPatientBillId.ToString(), dtBillDate,
                            0, false, nInvoiceType, bAwardPointsForInsuranceInvoices);
            #endregion

            // Gift card balances tied to the invoice are updated using the payment method id found
            // by the "Gift Card" label.
            Client.GiftCards.UpdateBalanceByPatientBillId(nPatientBillId, Client.PaymentMethods.GetIdByLabel("Gift Card", "Gift Card", false, false, true), nPatientId, 1);


            
        }

        /// <summary>
        /// Updates the invoice as deleted
        /// </summary>
        /// <param name="nPatientBillId">Invoice id</param>
        /// <param name="strComputerName">Computer name</param>
        private void UpdateAsDeleted(int nPatientBillId, string strComputerName)
        {
            // DeletedDate comes from the database's NOW() and DeletedUserId from
            // Client.LoggedUserId, so the caller only supplies the computer name.
            string strSQL = "UPDATE PatientBills SET DeletedUserId = ?userid, DeletedDate = NOW(), DeletedPc = ?namepc " +
                            " WHERE PatientBillId = ?patientbillid;";

            Dictionary<string, object> dictSQLParameters = new Dictionary<string, object>();
            dictSQLParameters.Add("?userid", Client.LoggedUserId);
            dictSQLParameters.Add("?namepc", strComputerName);
            dictSQLParameters.Add("?patientbillid", nPatientBillId);

            Client.Execute(strSQL, dictSQLParameters);
        }
        #endregion

        #region -- Get Methods --

        /// <summary>
        /// Gets the total cost for this invoice
        /// </summary>
        /// <param name="nPatientBillId">Invoice Id</param>
        /// <returns>Total cost</returns>
        public double GetTotalCostById(int nPatientBillId)
        {
            // Returns 0 when the invoice is not found; otherwise the stored cost is rounded to two
            // decimals, so 10.236 becomes 10.24.
            double dTotalCost = 0;

            DataRow drRecord = Client.PatientBills.GetById(nPatientBillId);
            if (drRecord != null)
                dTotalCost = System.Math.Round(Convert.ToDouble(drRecord["totalcost"]), 2);

            return dTotalCost;
        }

        /// <summary>
        /// Gets the balance due for this invoice
        /// </summary>
        /// <param name="nPatientBillId">Invoice id</param>
        /// <returns>Balance due</returns>
        public double GetBalanceDueById(int nPatientBillId)
        {
            // Returns 0 when the invoice is not found; unlike GetTotalCostById, the value is
            // returned without rounding.
            double dBalanceDue = 0;

            DataRow drRecord = Client.PatientBills.GetById(nPatientBillId);
            if (drRecord != null)
                dBalanceDue = Convert.ToDouble(drRecord["balancedue"]);

            return dBalanceDue;
        }

        /// <summary>
        /// Gets the total paid for this invoice
        /// </summary>
        /// <param name="nPatientBillId">Invoice id</param>
        /// <returns>Total paid</returns>
        public double GetTotalPaidById(int nPatientBillId)
        {
            // Returns 0 when the invoice is not found; the value is returned unrounded, read from
            // the same full row that GetById returns.
            double dTotalPaid = 0;

            DataRow drRecord = Client.PatientBills.GetById(nPatientBillId);
            if (drRecord != null)
                dTotalPaid = Convert.ToDouble(drRecord["totalpaid"]);

            return dTotalPaid;
        }

        /// <summary>
        /// Gets the bill name of an invoice by id
        /// </summary>
        /// <param name="nPatientBillId">Invoice id</param>
        /// <returns>Bill name</returns>
        public string GetInvoiceNameById(int nPatientBillId)
        {
            string strSQL = "SELECT BillName FROM PatientBills WHERE PatientBillId = ?patientbillid;";

            Dictionary<string, object> dictSQLParameters = new Dictionary<string, object>();
            dictSQLParameters.Add("?patientbillid", nPatientBillId);

            return Client.GetValue<string>(strSQL, dictSQLParameters);
        }

        /// <summary>
        /// Gets the invoice type of an invoice by Id
        /// </summary>
        /// <param name="nPatientBillId">Invoice Id</param>
        /// <returns>Invoice type</returns>
        public int GetInvoiceTypeById(int nPatientBillId)
        {
            // UpdateTotals relies on this value to choose between its two ways of summing charges.
            string strSQL = "SELECT InvoiceType FROM PatientBills WHERE PatientBillId = ?patientbillid;";

            Dictionary<string, object> dictSQLParameters = new Dictionary<string, object>();
            dictSQLParameters.Add("?patientbillid", nPatientBillId);

            return Client.GetValue<int>(strSQL, dictSQLParameters);
        }

        /// <summary>
        /// Sames to GetInvoiceTypeById but returns the full row instead of just the type.
        /// </summary>
        /// <param name="nPatientBillId">Patient bill iD</param>
        /// <returns></returns>
        public DataRow GetInvoiceTypeByIdDataRow(int nPatientBillId)
        {
            // Runs the same query as GetInvoiceTypeById but returns the DataRow from GetDataRow,
            // leaving the caller to inspect the row instead of receiving a converted int.
            string strSQL = "SELECT InvoiceType FROM PatientBills WHERE PatientBillId = ?patientbillid;";

            Dictionary<string, object> dictSQLParameters = new Dictionary<string, object>();
            dictSQLParameters.Add("?patientbillid", nPatientBillId);

            return Client.GetDataRow(strSQL, dictSQLParameters);
        }

        /// <summary>
        /// Gets the ProductFacilityId of an invoice by Id
        /// </summary>
        /// <param name="nPatientBillId">Invoice Id</param>
        /// <returns>Product Facility Id</returns>
        public int GetProductFacilityIdById(int nPatientBillId)
        {
            string strSQL = "SELECT ProductFacilityId FROM PatientBills WHERE PatientBillId = ?nPatientBillId";

            Dictionary<string, object> dictSQLParameters = new Dictionary<string, object>();
            dictSQLParameters.Add("?nPatientBillId", nPatientBillId);

            return Client.GetValue<int>(strSQL, dictSQLParameters);
        }

        /// <summary>
        /// Returns the DataRow version of GetProductFacilityIdById's query, so the caller reads
        /// ProductFacilityId from the row itself.
        /// </summary>
        public DataRow GetProductFacilityIdDataRowById(int nPatientBillId)
        {
            string strSQL = "SELECT ProductFacilityId FROM PatientBills WHERE PatientBillId = ?nPatientBillId";

            Dictionary<string, object> dictSQLParameters = new Dictionary<string, object>();
            dictSQLParameters.Add("?nPatientBillId", nPatientBillId);

            return Client.GetDataRow(strSQL, dictSQLParameters);
        }

        /// <summary>
        /// Gets invoice information
        /// </summary>
        /// <param name="nPatientBillId">Invoice id</param>
        /// <returns>Row with invoice data</returns>
        public DataRow GetForPayment(int nPatientBillId)
        {
            // Returns the columns a payment step reads: who and what the invoice is for, where its
            // income goes, its balance, and its projected income fields.
            string strSQL = "SELECT PatientId, BillName, InvoiceType, ProviderId, IncomeFacilityId, BalanceDue, " +
                            "ProjectedIncomeDate, ProjectedIncomeAmount " +
                            "FROM PatientBills WHERE PatientBillId = ?PatientBillId;";

            Dictionary<string, object> dictSQLParameters = new Dictionary<string, object>();
            dictSQLParameters.Add("?PatientBillId", nPatientBillId);

            return Client.GetDataRow(strSQL, dictSQLParameters);
        }

        #endregion

        #region -- Insert methods --

        /// <summary>
        ///  Inserts a new invoice from a existing invoice
        /// </summary>
        /// <param name="strBillName">Bill name</param>
        /// <param name="dtBill">Date of invoice</param>
        /// <param name="nPatientBillId">Reference Invoice</param>
        /// <param name="nBillQuoteFlag">Flag</param>
        /// <returns></returns>
        public int InsertFromBill(string strBillName, DateTime dtBill, int nPatientBillId, int nBillQuoteFlag)
        {
            // Passing -1 keeps the source invoice type, null copies every charge detail, and false
            // skips the full recalculation, so only projected income is refreshed on the copy.
            return InsertFromBill(strBillName, dtBill, nPatientBillId, nBillQuoteFlag, -1, null, false);
        }

        /// <summary>
        ///  Inserts a new invoice from a existing invoice
        /// </summary>
        /// <param name="strBillName">Bill name</param>
        /// <param name="dtBill">Date of invoice</param>
        /// <param name="nPatientBillId">Reference Invoice</param>
        /// <param name="nBillQuoteFlag">Flag</param>
        /// <param name="nNewInvoiceType">
        /// New invoice type. This is added as an optional param since some places do not pass
        ///  this information (for instance deposits) and we have overloadings in DAOs.
        ///  If nNewInvoiceType is <0 we keep the current code, otherwise, we pass the type.
        /// </param>
        /// <returns></returns>
        public int InsertFromBill(string strBillName, DateTime dtBill, int nPatientBillId, int nBillQuoteFlag, int nNewInvoiceType, List<int> lstPatientChargeDetailsToCopy, bool bCalculateNewInvoice)
        {
            // Maps each source charge detail id to the id of its copy, so skipped-discount links
            // can be moved onto the new charges once invoice-level discounts are copied.
            Dictionary<int, int> dictOldChargeNewChargeIdMap = new Dictionary<int, int>();

            // Copies the source row with INSERT…SELECT. A NULL patientbillid lets the database
            // assign the new id; name, date and user come from parameters. BalanceDue starts as
            // the source totalcost, while totalpaid, locked and lockeduserid start at 0 and
            // lockeddate at a fixed date.
            string strSQL = @"INSERT INTO patientbills(
                    patientbillid, patientid, billname, billdate, userid, procfacilityid, recoveryfacilityid,
                    recoveryfacilitynights, deleteduserid, deleteddate, procedurecost, procdiscountschemeid,
                    procdiscountpctid, orcost, ortax, ordiscountschemeid, ordiscountpctid, anesthesiacost,
                    anesthesiatax, anesthesiadiscountschemeid, anesthesiadiscountpctid, productcost, producttax,
                    productdiscountschemeid, productdiscountpctid, totaltax, totalcost, consultcredit, deposit,
                    other, balancedue, discountreasonid, discountnote, lastprinted, recoverycost, recoverytax,
                    recoverydiscountschemeid, recoverydiscountpctid, nurseid, insurance, assistantcost, assistanttax,
                    assistantdiscountschemeid, assistantdiscountpctid,
                    diagcode1, diagcode2, diagcode3, diagcode4, diagcode5, diagcode6, diagcode7, diagcode8,
                    totalpaid, providerid, anesthesiologistid, locked, comments, lockeduserid, lockeddate,
                    totalprocedurecost, totalproductcost, totalorcost, totalanesthesiacost, totalrecoverycost,
                    totalassistantcost, patienttreatmentplanid1, deletedpc, TotalTax1, TotalTax2, productfacilityid, 
                    invoicetype, incomefacilityid, EnsAccountId, PatientInsuranceId, PatientInsuranceId2, PlaceOfServiceId, 
                    AdmissionDate, EmergencyBasis, PatientPrecertificationId, AcceptAssignment, HappenedAtWork, 
                    HappenedAtWorkDate, CProblemId, AccidentAuto, AccidentAutoStateId, AccidentOther, 
                    ReferringProviderCOtherProviderId, AttendingPhysicianCOtherProviderId, OrderingPhysicianCOtherProviderId, 
                    UsePhysicianForCMS1500, AccidentDate, OutsideLab, OutsideLabCharges, 
                    diagCode1IcdVersion, diagCode2IcdVersion, diagCode3IcdVersion, diagCode4IcdVersion, diagCode5IcdVersion, diagCode6IcdVersion, diagCode7IcdVersion, diagCode8IcdVersion, 
                    diagCode1Description, diagCode2Description, diagCode3Description, diagCode4Description, diagCode5Description, diagCode6Description, diagCode7Description, diagCode8Description) 
                SELECT
                    NULL, patientid, ?billname, ?billdate, ?userid, procfacilityid, recoveryfacilityid,
                    recoveryfacilitynights, deleteduserid, deleteddate, procedurecost, procdiscountschemeid,
                    procdiscountpctid, orcost, ortax, ordiscountschemeid, ordiscountpctid, anesthesiacost,
                    anesthesiatax, anesthesiadiscountschemeid, anesthesiadiscountpctid, productcost, producttax,
                    productdiscountschemeid, productdiscountpctid, totaltax, totalcost, consultcredit, deposit,
                    other, totalcost, discountreasonid, discountnote, lastprinted, recoverycost, recoverytax,
                    recoverydiscountschemeid, recoverydiscountpctid, nurseid, insurance, assistantcost, assistanttax,
                    assistantdiscountschemeid, assistantdiscountpctid,
                    diagcode1, diagcode2, diagcode3, diagcode4, diagcode5, diagcode6, diagcode7, diagcode8,
                    0, providerid, anesthesiologistid, 0, comments, 0, '2000-01-01',
                    totalprocedurecost, totalproductcost, totalorcost, totalanesthesiacost, totalrecoverycost,
                    totalassistantcost, patienttreatmentplanid1, deletedpc, TotalTax1, TotalTax2, productfacilityid, 
                    ?invoicetypeParameter, incomefacilityid, EnsAccountId, PatientInsuranceId, PatientInsuranceId2, PlaceOfServiceId, 
                    AdmissionDate, EmergencyBasis, PatientPrecertificationId, AcceptAssignment, HappenedAtWork, 
                    HappenedAtWorkDate, CProblemId, AccidentAuto, AccidentAutoStateId, AccidentOther, 
                    ReferringProviderCOtherProviderId, AttendingPhysicianCOtherProviderId, OrderingPhysicianCOtherProviderId, 
                    UsePhysicianForCMS1500, AccidentDate, OutsideLab, OutsideLabCharges, 
                    diagCode1IcdVersion, diagCode2IcdVersion, diagCode3IcdVersion, diagCode4IcdVersion, diagCode5IcdVersion, diagCode6IcdVersion, diagCode7IcdVersion, diagCode8IcdVersion, 
                    diagCode1Description, diagCode2Description, diagCode3Description, diagCode4Description, diagCode5Description, diagCode6Description, diagCode7Description, diagCode8Description 
                FROM patientbills
                WHERE patientbillid = ?patientbillid;";

            Dictionary<string, object> dictSQLParameters = new Dictionary<string, object>();
            dictSQLParameters.Add("?billname", strBillName);
            dictSQLParameters.Add("?billdate", dtBill);
            dictSQLParameters.Add("?userid", Client.LoggedUserId);
            dictSQLParameters.Add("?patientbillid", nPatientBillId);

            // A negative type replaces the placeholder text with the invoicetype column name, so
            // the source's own type is copied. Any other value is bound as the new type. The
            // replacement happens before execution, so the placeholder is never left without a
            // value.
            if (nNewInvoiceType < 0)
            {
                strSQL = strSQL.Replace("?invoicetypeParameter", "invoicetype");
            }
            else
            {
                dictSQLParameters.Add("?invoicetypeParameter", nNewInvoiceType);
            }

            // The value returned by Execute is used as the new invoice's id here, and the same
            // pattern gives the new charge and discount ids below.
            int nNewPatientBillId = Client.Execute(strSQL, dictSQLParameters);

            // Charge totals of the source bill and flag are copied onto the new invoice.
            Client.PatientChargeTotals.InsertByPatientBillQuoteId(nPatientBillId, nNewPatientBillId, nBillQuoteFlag);

            # region PatientChargeDetails insert and discounts 
            // In case of multiple items from different discounts those ids are not kept when inserting charge detail discounts copies.
            // We keep in a dictionary the OldPatientChargeDetailIds (key) and NewPatientChargeDetailIds (Value). Post insert we use
            // them to copy the skipped discounts to the new charge details.

            strSQL = @"SELECT PatientChargeDetailId FROM PatientChargeDetail WHERE PatientBillQuoteId = ?patientbillid AND BillQuoteFlag = ?billquoteflag";

            dictSQLParameters = new Dictionary<string, object>();
            dictSQLParameters.Add("?patientbillid", nPatientBillId);
            dictSQLParameters.Add("?billquoteflag", nBillQuoteFlag);

            // A non-empty list limits the copy to those charge detail ids. A null or empty list
            // copies every charge of the source bill with this flag.
            if (lstPatientChargeDetailsToCopy != null && lstPatientChargeDetailsToCopy.Count > 0)
            {
                strSQL += " AND PatientChargeDetailId IN(??PatientChargeDetailIds)";
                dictSQLParameters.Add("??PatientChargeDetailIds", lstPatientChargeDetailsToCopy);
            }

            DataSet dsPatientCharges = Client.GetDataSet(strSQL, dictSQLParameters);

            // When no charges match, the id map stays empty, and the skipped-discount copying
            // further down does nothing.
            if (dsPatientCharges != null && dsPatientCharges.Tables.Count > 0 && dsPatientCharges.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow drPatientCharge in dsPatientCharges.Tables[0].Rows)
                {
                    int nPatientChargeDetailId = Convert.ToInt32(drPatientCharge["patientchargedetailid"]);

                    // Each charge is copied onto the new invoice with the same flag; every other
                    // column, StartDate included, keeps the source value.
                    strSQL = @"INSERT INTO PatientChargeDetail(
                                    PatientBillQuoteId, ProcedureProductId, Quantity, Cost,
                                    TaxAmount, PriceEach, TotalPrice, TotalDiscount, TotalAmount,
                                    ExpNumHours, DiagCode, PackageId, IncomeUserId, BillQuoteFlag, ChargeTypeId,
                                    UserEntry, Tax1, Tax2, TaxAmount1, TaxAmount2, salespackageid, salespackagedetailid, InmediateSale, ProcCode, Description,
                                    TaxTypeId1, TaxTypeId2, StartDate, EndDate,GroupedSalesPackageId,
                                    orcost, ordiscount, anesthesiacost, anesthesiadiscount)
                                SELECT
                                    ?patientbillid, ProcedureProductId, Quantity, Cost,
                                    TaxAmount, PriceEach, TotalPrice, TotalDiscount, TotalAmount,
                                    ExpNumHours, DiagCode, PackageId, IncomeUserId, ?billquoteflag, ChargeTypeId,
                                    UserEntry, Tax1, Tax2, TaxAmount1, TaxAmount2, salespackageid, salespackagedetailid, InmediateSale, ProcCode, Description,
                                    TaxTypeId1, TaxTypeId2, StartDate, EndDate,GroupedSalesPackageId,
                                    orcost, ordiscount, anesthesiacost, anesthesiadiscount
                                FROM PatientChargeDetail
                                WHERE PatientChargeDetailId = ?patientchargedetail;";

                    dictSQLParameters = new Dictionary<string, object>();
                    dictSQLParameters.Add("?patientbillid", nNewPatientBillId);
                    dictSQLParameters.Add("?billquoteflag", nBillQuoteFlag);
                    dictSQLParameters.Add("?patientchargedetail", nPatientChargeDetailId);
                    int nNewPatientChargeDetailId = Client.Execute(strSQL, dictSQLParameters);//key is the old, value is the new

                    // Records the pair that the invoice-level discount loop below uses to copy
                    // skip links.
                    dictOldChargeNewChargeIdMap.Add(nPatientChargeDetailId, nNewPatientChargeDetailId);

                    // Discounts attached to the old charge detail are copied onto its new copy.
                    // These inserts do not set PatientBillQuoteId or BillQuoteFlag, unlike the
                    // invoice-level discounts copied below.
                    strSQL = @"  INSERT INTO PatientDiscounts (PatientChargeDetailId, DiscountSchemeId, DiscountValue, DiscountReasonId, DiscountNote, salespackageid, salespackagedetailid, UserEntry, PatientMembershipPlanId, PromotionalDiscountId)
                                    SELECT ?newpatientchargedetailid, DiscountSchemeId, DiscountValue, DiscountReasonId, DiscountNote, salespackageid, salespackagedetailid, UserEntry, PatientMembershipPlanId, PromotionalDiscountId
                                FROM PatientDiscounts
                                WHERE PatientChargeDetailId = ?patientchargedetailid";

                    dictSQLParameters = new Dictionary<string, object>();
                    dictSQLParameters.Add("?newpatientchargedetailid", nNewPatientChargeDetailId);
                    dictSQLParameters.Add("?patientchargedetailid", nPatientChargeDetailId);
                    Client.Execute(strSQL, dictSQLParameters);
                }
            }

            # endregion

            #region PatientDiscounts insert

            // Invoice-level discounts are found by bill id and flag rather than by charge detail.
            strSQL = @"SELECT PatientDiscountId FROM PatientDiscounts WHERE PatientBillQuoteId = ?PatientBillId AND BillQuoteFlag = ?BillQuoteFlag;";

            dictSQLParameters = new Dictionary<string, object>();
            dictSQLParameters.Add("?PatientBillId", nPatientBillId);
            dictSQLParameters.Add("?BillQuoteFlag", nBillQuoteFlag);

            DataSet dsPatientDiscounts = Client.GetDataSet(strSQL, dictSQLParameters);

            if (dsPatientDiscounts != null && dsPatientDiscounts.Tables.Count > 0 && dsPatientDiscounts.Tables[0].Rows.Count > 0)
            {
                // The copied discount keeps the source row's PatientChargeDetailId but is attached
                // to the new invoice id and the given flag.
                strSQL = @"  INSERT INTO PatientDiscounts (
                                       PatientChargeDetailId, DiscountSchemeId, DiscountValue, DiscountReasonId, DiscountNote, PatientBillQuoteid, BillQuoteflag, UserEntry, PatientMembershipPlanId, PromotionalDiscountId)
                                SELECT PatientChargeDetailId, DiscountSchemeId, DiscountValue, DiscountReasonId, DiscountNote, ?PatientBillID    , ?BillFlag    , UserEntry, PatientMembershipPlanId, PromotionalDiscountId
                                FROM PatientDiscounts
                                WHERE PatientDiscountId = ?OldPatientDiscountId;";

                foreach (DataRow drPatientDiscount in dsPatientDiscounts.Tables[0].Rows)
                {
                    int nOldPatientDiscountId = Convert.ToInt32(drPatientDiscount["PatientDiscountId"]);

                    dictSQLParameters = new Dictionary<string, object>();
                    dictSQLParameters.Add("?PatientBillID", nNewPatientBillId);
                    dictSQLParameters.Add("?BillFlag", nBillQuoteFlag);
                    dictSQLParameters.Add("?OldPatientDiscountId", nOldPatientDiscountId);
                    int nNewPatientDiscountId = Client.Execute(strSQL, dictSQLParameters);

                    // For every old-to-new charge pair, the skip entry linking the old charge to
                    // the old discount is copied to the new charge and new discount, so the work
                    // grows as discounts times charges.
                    foreach (KeyValuePair<int, int> oldChargeNewChargeId in dictOldChargeNewChargeIdMap)
                    {
                        Client.PatientChargeDetailSkipPatientDiscounts.Copy(oldChargeNewChargeId.Key, nOldPatientDiscountId, oldChargeNewChargeId.Value, nNewPatientDiscountId);
                    }
                }
            }
            #endregion

            // When bCalculateNewInvoice is true, a full Calculate runs on the copy with fixed
            // flags. Otherwise only projected income is refreshed, and its amount equals the
            // copied BalanceDue, which is the source's totalcost.
            if (bCalculateNewInvoice)
            {
                Client.PatientBills.Calculate(nNewPatientBillId, false, false, false, false, false, false, false, false, false, true, true, false, "", "");
            }
            else
            {
                this.UpdateProjectedIncomeData(nNewPatientBillId);
            }


            // Every copied invoice gets a claim processing row marked "Success" and "Created".
            Client.PatientBillsClaimProcessing.Insert(nNewPatientBillId, 0, 0, "Success", 0,
                "", "", "Created", "");

            return nNewPatientBillId;
        }

        #endregion
    }
}
