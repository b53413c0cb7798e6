/*
 * Computes what an invoice still owes from insurance and patient payments, locks invoices one at a
 * time or in a batch, and generates the next membership invoices and their sales packages, all
 * through the shared Client data layer. GetPatientInsuranceDue builds one result row from several
 * inputs: active plan counts, insurance totals in the shape GetInsurancePaymentsDue returns,
 * patient payments, credits and write-offs. The batch lock and the single lock both go through
 * lockPatientBill, which locks the bill before touching award points, lock info, received flags
 * and inventory. AddMonthlyMemberships creates an invoice per due membership, adds its membership
 * charge and plan through insertPatientBillQuoteMembershipDetail, then refreshes totals, balance
 * and projected income in that order.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.ServiceModel;
using System.ComponentModel;

namespace JaltaLio.DataAccess.Database
{
    public partial class PatientBills : DataAccessObject, IPatientBills, IDataAccessObject
    {
        /// <summary>
        /// Splits an invoice into a patient amount (TotalDue) and a remaining amount
        /// (TotalAllowedAfterPJ), then reports their sum floored at zero as TotalPrice. Example
        /// with one active plan: the last insurance payment has allowed 200, and the bill has
        /// deductible 50, copay 20, coinsurance 10, benefits paid 100, no credit, 30 paid by the
        /// patient and no write-offs. That gives primary 120, patient portion 80, due 80 - 30 = 50,
        /// remainder 120 - 100 = 20 and TotalPrice 70.
        /// </summary>
        public DataRow GetPatientInsuranceDue(int nPatientBillId)
        {
            #region VARIABLES
            string sQuery = "";
            Dictionary<string, object> dReplacements = new Dictionary<string, object>();

            double dTotalPaid = 0;
            double dTotalDue = 0;

            double dAllowed = 0;
            double dDiscount = 0;
            double dIJBenefitsPaid = 0;
            double dIJDeductible = 0;
            double dIJCopay = 0;
            double dIJCoinsurance = 0;
            double dPJSame = 0;
            double dPJDifferent = 0;
            double dOtherRefundIns = 0;
            double dTotalPrimary = 0;
            double dTotalInvoice = 0;

            int nInsurancePlans = 0;
            bool bBillToPatient = false;
            #endregion

            // When the bill is not found, the plan count stays 0, BillToPatient stays false and
            // the invoice total stays 0, so every later branch treats the bill as uninsured.
            DataRow drPatientBill = Client.PatientBills.GetById(nPatientBillId);
            if (drPatientBill != null)
            {
                int nPatientId = Convert.ToInt32(drPatientBill["PatientId"]);
                bBillToPatient = Convert.ToBoolean(drPatientBill["BillToPatient"]);
                dTotalInvoice = Convert.ToDouble(drPatientBill["totalcost"]);

                // The query counts plans whose expiry year is 1900 or earlier together with plans
                // expiring today or later. Only the count is used: more than one selects the
                // multiple-plan branch, and zero sends write-offs and the remainder down the
                // patient-billed path.
                if (nPatientId > 0)
                {
                    // **** VALIDATE PLANS
                    sQuery = @"SELECT IFNULL(COUNT(PatientInsuranceId), 0) AS Total
                            FROM PatientInsurance
                            WHERE PatientId = ?PatientId
                            AND ( YEAR(ExpiresDt) <= 1900
                                OR DATE(ExpiresDt) >= CURDATE() );";
                    dReplacements = new Dictionary<string, object>
                {
                    { "?PatientId", nPatientId }
                };

                    nInsurancePlans = Client.GetValue<int>(sQuery, dReplacements);
                }
            }

            // Bill-wide insurance totals with both filters set to -1. The keys read here match the
            // columns GetInsurancePaymentsDue builds, where benefitsPaid is already net of
            // insurance refunds. Without a row, every value stays 0.
            DataRow drInsurancePaymentValues = Client.PatientBills.GetInsurancePaymentsDue(nPatientBillId, -1, -1);
            if (drInsurancePaymentValues != null)
            {
                dAllowed = Convert.ToDouble(drInsurancePaymentValues["allowed"]);
                dDiscount = Convert.ToDouble(drInsurancePaymentValues["discount"]);
                dIJBenefitsPaid = Convert.ToDouble(drInsurancePaymentValues["benefitsPaid"]);
                dIJDeductible = Convert.ToDouble(drInsurancePaymentValues["deductible"]);
                dIJCopay = Convert.ToDouble(drInsurancePaymentValues["copay"]);
                dIJCoinsurance = Convert.ToDouble(drInsurancePaymentValues["coinsurance"]);
            }

            // *** OTHER INSURANCE REFUNDS             ****
            //      They are always as primary as the result
            //      is a subtraction to the Allowed
            dOtherRefundIns = Client.PatientBillPaymentDetailAdjustments.GetAdjustmentByPatientBillId(nPatientBillId);

            // This count decides how the primary amount is taken below, and whether the remainder
            // is recalculated or left at the bill's totalcost.
            int nPatientBillPaymentsCount = Client.PatientBillPayments.GetPatientBillInsurancePaymentsCount(nPatientBillId);
            // With several active plans the patient portion stays 0, so the patient side of
            // TotalDue comes only from credit used minus patient payments.
            if (nInsurancePlans > 1)    // *** MULTIPLE PLANS         ****
            {
                // With at most one insurance payment, the bill-wide allowed amount is primary.
                // With more, primary is the invoice total minus the other-insurance adjustments,
                // e.g. 500 - 40 = 460.
                if (nPatientBillPaymentsCount <= 1)
                {
                    // *** PAID AT SAME TIME...EXACTLY AT THE SAME TIME      ****
                    dTotalPrimary = dAllowed;
                    dPJSame = 0;
                }
                else
                {
                    dTotalPrimary = dTotalInvoice - dOtherRefundIns;
                    dPJSame = 0;
                }
            }
            else            // *** SINGLE PLAN            ****
            {
                // *** I MUST USE THE LAST PAYMENT PATIENT BILL      ****
                int nPatientBillPaymentId = Client.PatientBillPayments.GetLastInsurancePatientBillPaymentId(nPatientBillId);

                // ** TAKE PJ BASED ON LAST PAYMENT ****
                double dLPTotalPrice = 0;
                // A single plan takes the allowed amount from the last insurance payment only. If
                // that payment has no detail row, the allowed amount stays 0 and primary becomes
                // negative.
                DataRow drInsurancePaymentValuesPJ = Client.PatientBillPaymentDetail.GetInsurancePaymentsDueByPaymentId(nPatientBillPaymentId, 0);
                if (drInsurancePaymentValuesPJ != null)
                {
                    dLPTotalPrice = Convert.ToDouble(drInsurancePaymentValuesPJ["Allowed"]);
                    Convert.ToDouble(drInsurancePaymentValuesPJ["Discount"]);
                    Convert.ToDouble(drInsurancePaymentValuesPJ["Deductible"]);
                    Convert.ToDouble(drInsurancePaymentValuesPJ["Copay"]);
                    Convert.ToDouble(drInsurancePaymentValuesPJ["Coinsurance"]);
                }

                Client.PatientBillPaymentDetailAdjustments.GetAdjustmentByPatientBillPaymentId(nPatientBillPaymentId);

                // The allowed amount comes from the last payment, but deductible, copay and
                // coinsurance are bill-wide totals. Example: 200 - (50 + 20 + 10) = 120 primary,
                // with 80 kept as the patient portion.
                dTotalPrimary = dLPTotalPrice - (dIJDeductible + dIJCopay + dIJCoinsurance);
                dPJSame = dIJDeductible + dIJCopay + dIJCoinsurance;
            }

            // ******************* SECONDARY     ********************

            // ** PATIENT PAYMENTS ****
            dTotalPaid = Client.PatientBillPayments.GetPatientBillPatientPaymentsTotal(nPatientBillId);

            #region NEW VERSION
            // Credit used on this bill counts toward what the patient owes. Example: credit 0 +
            // portion 80 - patient payments 30 = 50 due.
            double dDiscountCreditUsed = Client.PatientCreditDetail.GetCreditUsedByPatientBillId(nPatientBillId);

            dTotalDue = dDiscountCreditUsed + dPJSame - dTotalPaid;

            dPJDifferent = dIJBenefitsPaid;

            // Only when insurance payments exist does the remainder become primary minus net
            // benefits paid, e.g. 120 - 100 = 20. Otherwise it keeps the bill's totalcost read at
            // the top.
            if (nPatientBillPaymentsCount > 0)
            {
                dTotalInvoice = dTotalPrimary - dPJDifferent;
            }
            #endregion

            #region WRITE OFFS
            double dPatientWriteOff = 0;
            double dInsuranceWriteOff = 0;

            // Both write-off totals stay 0 when no row comes back.
            DataRow drWriteOffs = Client.PatientBillPayments.GetPatientBillWriteOffs(nPatientBillId);
            if (drWriteOffs != null)
            {
                dPatientWriteOff = Convert.ToDouble(drWriteOffs["PatientWriteOff"]);
                dInsuranceWriteOff = Convert.ToDouble(drWriteOffs["InsuranceWriteOff"]);

            }
            #endregion

            #region VALIDATE WRITE OFFS
            // On the patient-billed or no-active-plan path, the insurance write-off lowers
            // TotalDue and the patient write-off lowers the remainder. Otherwise the two are
            // applied the other way round.
            if (bBillToPatient || nInsurancePlans <= 0)
            {
                dTotalDue -= dInsuranceWriteOff;
                dTotalInvoice -= dPatientWriteOff;
            }
            else
            {
                dTotalDue -= dPatientWriteOff;
                dTotalInvoice -= dInsuranceWriteOff;
            }

            // On the patient-billed or uninsured path, the whole remainder moves into TotalDue and
            // TotalAllowedAfterPJ is reported as 0. Example: due 50 and remainder 20 become due 70
            // and remainder 0.
            if (bBillToPatient || nInsurancePlans <= 0)
            {
                dTotalDue += dTotalInvoice;
                dTotalInvoice = 0;
            }

            #region ROUND
            // Both parts are rounded to cents before they are summed, so TotalPrice is built from
            // two-decimal values.
            dTotalDue = Math.Round(dTotalDue, 2);
            dTotalInvoice = Math.Round(dTotalInvoice, 2);
            #endregion

            // Only the sum is floored. TotalDue and TotalAllowedAfterPJ can still be returned
            // negative, e.g. due -15 and remainder 5 give a sum of -10, reported as TotalPrice 0.
            double dTotalDueReal = dTotalDue + dTotalInvoice;
            if (dTotalDueReal < 0)
            {
                dTotalDueReal = 0;
            }
            #endregion

            DataSet dsReturn = new DataSet();
            DataTable dtReturn;

            // OriginalTotalPaid carries the patient portion from deductible, copay and
            // coinsurance, not a payment sum. AllowedPJ is the primary amount and BenefitsPaidPJ
            // is the net benefits paid.
            dtReturn = new[] { new
            {
                OriginalTotalPaid = dPJSame,
                TotalPaid = dTotalPaid,
                TotalDue = dTotalDue,
                AllowedPJ = dTotalPrimary,
                BenefitsPaidPJ = dPJDifferent,
                TotalAllowedAfterPJ = dTotalInvoice,
                TotalPrice = dTotalDueReal
            }}.ToDataTable();

            // The one-row table is placed in a DataSet before its first row is returned, so the
            // row's Table and DataSet stay reachable from the caller.
            dsReturn.Tables.Add(dtReturn);
            return dtReturn.Rows[0];
        }

        /// <summary>
        /// Reads insurance payment totals for a bill, optionally narrowed by insurance and charge
        /// detail ids, and nets refunds out of BenefitsPaid only. Allowed, discount and
        /// responsibility amounts are returned as read. Example: benefits 300 with refunds 50 gives
        /// BenefitsPaid 250. With no detail row every column is 0, and a refund alone can make
        /// BenefitsPaid negative.
        /// </summary>
        public DataRow GetInsurancePaymentsDue(int nPatientBillId, int nPatientInsuranceId, int nPatientChargeDetailId)
        {
            double dAllowed = 0;
            double dDiscount = 0;
            double dBenefitsPaid = 0;
            double dDeductible = 0;
            double dCopay = 0;
            double dCoinsurance = 0;

            DataRow drInsurancePayments = Client.PatientBillPaymentDetail.GetInsurancePaymentsDueByPatientBillId(nPatientBillId, nPatientInsuranceId, nPatientChargeDetailId);
            if (drInsurancePayments != null)
            {
                dAllowed = Convert.ToDouble(drInsurancePayments["Allowed"]);
                dDiscount = Convert.ToDouble(drInsurancePayments["Discount"]);
                dBenefitsPaid = Convert.ToDouble(drInsurancePayments["BenefitsPaid"]);
                dDeductible = Convert.ToDouble(drInsurancePayments["Deductible"]);
                dCopay = Convert.ToDouble(drInsurancePayments["Copay"]);
                dCoinsurance = Convert.ToDouble(drInsurancePayments["Coinsurance"]);
            }

            // *** INSURANCE REFUNDS          **********
            DataRow drInsurancePaymentRefunds = Client.PatientBillPayments.GetInsurancePaymentRefund(nPatientBillId, nPatientInsuranceId);
            if (drInsurancePaymentRefunds != null)
            {
                double dRefunds = Convert.ToDouble(drInsurancePaymentRefunds["Refunds"]);

                dBenefitsPaid -= dRefunds;
            }

            DataSet dsReturn = new DataSet();
            DataTable dtReturn;

            dtReturn = new[] { new
            {
                Allowed = dAllowed,
                Discount = dDiscount,
                BenefitsPaid = dBenefitsPaid,
                Deductible = dDeductible,
                Copay = dCopay,
                Coinsurance = dCoinsurance
            }}.ToDataTable();

            dsReturn.Tables.Add(dtReturn);
            return dtReturn.Rows[0];
        }

        /// <summary>
        /// Returns 0 when the bill does not exist, so callers cannot tell a missing bill from a
        /// bill without a membership plan.
        /// </summary>
        public int GetPatientMembershipPlanIdById(int nPatientBillId)
        {
            int nPatientMembershipPlanId = 0;
            DataRow dr = Client.PatientBills.GetById(nPatientBillId);
            if (dr != null)
            {
                nPatientMembershipPlanId = Convert.ToInt32(dr["PatientMembershipPlanId"]);
            }
            return nPatientMembershipPlanId;
        }

        /// <summary>
        /// Batch-locks every invoice that GetUnlockedInvoices selects, acting for the given service
        /// user and computer. Each lock also adds clinical products for the listed invoice types,
        /// writes a lock log entry and flags the bill for due recalculation. An invoice that fails
        /// the CoverWell check is skipped and stays unlocked for a later run.
        /// </summary>
        public void AutoLockInvoicesProcess(int nServiceUserId, bool bUpdateAwardPoints, bool bBillAwardPointsEnabled, string strComputerName, string strUserName, bool bAwardPointsForInsuranceInvoices)
        {
            int nPatientBillId = 0;
            int nPatientId = 0;
            DateTime dtInvoiceDate = new DateTime(1900, 1, 1);
            int nInvoiceType = 0;
            DataSet dsInvoices = GetUnlockedInvoices();
            if (dsInvoices != null && dsInvoices.Tables.Count > 0)
            {
                foreach (DataRow dr in dsInvoices.Tables[0].Rows)
                {
                    nPatientBillId = Convert.ToInt32(dr["PatientBillId"]);
                    nPatientId = Convert.ToInt32(dr["PatientId"]);
                    dtInvoiceDate = Convert.ToDateTime(dr["BillDate"]);
                    nInvoiceType = Convert.ToInt32(dr["InvoiceType"]);

                    bool bLock = true;
                    // Only invoices containing a CoverWell bill item are gated by the patient's
                    // CoverWell requirements. All others lock unconditionally.
                    if (Client.PatientChargeDetail.HasCoverWellItem(nPatientBillId, BillQuoteFlags.Bill))
                    {
                        bLock = Client.PatientCoverWell.ValidateRequerimentsToLock(nPatientId);
                    }

                    if (bLock)
                    {
                        // Inventory is not limited to unreceived items here, matching the default
                        // single-lock path.
                        lockPatientBill(nPatientBillId, nServiceUserId, nInvoiceType, dtInvoiceDate,
                            bUpdateAwardPoints, bBillAwardPointsEnabled, strComputerName, strUserName,
                                bAwardPointsForInsuranceInvoices, false);

                        // Clinical products are recorded only for invoice types 0, 1, 2 and 6, the
                        // same set LockInvoiceProcess uses.
                        if (nInvoiceType == 0 || nInvoiceType == 1 
                            || nInvoiceType == 2 || nInvoiceType == 6)
                        {
                            Client.ClinicalProducts.InsertFromInvoice(nPatientId, nPatientBillId, dtInvoiceDate, nServiceUserId);
                        }

                        //Insert the autolock log
                        Client.PatientBillsLocksLog.Insert(nPatientBillId, strComputerName, (int)PatientBillsLocksLogAction.Locked);

                        // CalculateDues is set only by this batch path. LockInvoiceProcess updates
                        // total paid instead.
                        UpdateCalculateDues(nPatientBillId, true);
                    }
                }
            }
        }

        /// <summary>
        /// Performs the lock itself for both lock paths. It marks the bill locked, handles bill
        /// award points, stamps lock info on the charges, marks them received and, for invoice type
        /// 0, adjusts inventory. The order matters: LockById runs first so the balance read next
        /// reflects the locked bill, and the product snapshot is taken before setAsReceived changes
        /// the charge rows.
        /// </summary>
        private void lockPatientBill(int nPatientBillId, int nUserId, int nInvoiceType, DateTime dtInvoiceDate,
                bool bUpdateAwardPoints, bool bBillAwardPointsEnabled, string strComputerName, string strUserName,
                    bool bAwardPointsForInsuranceInvoices, bool bUpdateInventoryOnlyForUnreceivedItems)
        {
            LockById(nPatientBillId, nInvoiceType, dtInvoiceDate);

            // DataRow column lookup ignores case here, so "balancedue" is read back as
            // "BalanceDue". The award description looks like "Invoice 42: Name $1,250.00".
            DataRow drInvoice = GetFieldsValuesById(nPatientBillId, "balancedue, BillName, TotalCost");
            double dBalanceDue = Convert.ToDouble(drInvoice["BalanceDue"]);
            string strAwardDescription = "Invoice " + nPatientBillId.ToString() + ": " + drInvoice["BillName"].ToString()
                + " $" + Convert.ToDouble(drInvoice["TotalCost"]).ToString("#,##0.00");

            // *** BILL INVOICE AWARD POINTS INSERT       ****
            if (bBillAwardPointsEnabled)
            {
                int nPatientId = GetPatientIdById(nPatientBillId);

                // The existence check keeps repeated locks of the same bill from inserting a
                // second bill award points row.
                if (!Client.PatientAwardPoints.HasPatientBillAwardPoints(nPatientBillId, nPatientId))
                {
                    Client.PatientAwardPoints.InsertPatientBill(nPatientId, nPatientBillId, String.Empty, dtInvoiceDate, 0, true);
                }
            }

            // *** AWARD POINTS      ****
            if (bUpdateAwardPoints)
            {
                // *** UPDATE PATIENT BILL AWARD POINTS       ****
                UpdatePatientBillAwardPoints(nPatientBillId, strAwardDescription, dtInvoiceDate,
                        dBalanceDue, true, nInvoiceType, bAwardPointsForInsuranceInvoices);

            }

            // Lock info is stamped on every bill charge before received flags or inventory change.
            Client.PatientChargeDetail.SetLockInfo(nPatientBillId, BillQuoteFlags.Bill, nInvoiceType, dtInvoiceDate);
            DataSet dsProductItemsBefore = null;
            if (nInvoiceType == 0)
            {
                // The product snapshot exists only for type 0 invoices and is taken before
                // setAsReceived runs, so changes that call makes are not in it. For other types
                // the snapshot stays null and inventory is left alone.
                dsProductItemsBefore = Client.PatientChargeDetail.GetProductItemsByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill, bUpdateInventoryOnlyForUnreceivedItems);
            }

            Client.PatientChargeDetail.setAsReceived(nPatientBillId, BillQuoteFlags.Bill, nInvoiceType, dtInvoiceDate);

            // *** UPDATE INVENTORY ONLY IF INVOICE ****
            if (nInvoiceType == 0)
            {
                // *** GET REASONS ****
                int nLockInvoiceReason = Client.AdjOnHandReasons.InsertIfNeeded("Lock Invoice", true, false);
                int nRefundReason = Client.AdjOnHandReasons.InsertIfNeeded("Refund", true, false);

                Client.PatientChargeDetail.UpdateInventory(nPatientBillId, dsProductItemsBefore, true, nLockInvoiceReason, nRefundReason, true, strComputerName, strUserName);
            }
        }

        /// <summary>
        /// Creates the next invoice or quote for each membership due on or before dtEndDate. Each
        /// new bill copies the provider, facilities, nurse, seller and treatment plan of the prior
        /// invoice. A new membership period starts the day after the prior one ended, with the plan
        /// sequence number raised by one. After the charge and plan rows are inserted, charge
        /// totals, bill totals, account balance and projected income are refreshed in that order.
        /// </summary>
        public void AddMonthlyMemberships(DateTime dtEndDate, int nBillQuoteFlags, bool bAwardPointsForInsuranceInvoices)
        {
            // Every generated invoice carries one unit of charge type 6, a patient write-off of -1
            // and is not marked as sent to collections.
            int nQuantity = 1;
            int nChargeTypeId = 6;
            int nPatientWriteOff = -1;
            int nSentToCollections = 0;
            int nSentToCollectionsUserId = 0;
            DataSet dsToAdd = Client.PatientMembershipPlans.GetToAddMonthlyInvoices(dtEndDate, nBillQuoteFlags);
            if (dsToAdd != null && dsToAdd.Tables.Count > 0)
            {
                foreach (DataRow dr in dsToAdd.Tables[0].Rows)
                {
                    int nPatientId = Convert.ToInt32(dr["PatientId"]);
                    int nMembershipPlanId = Convert.ToInt32(dr["MembershipPlanId"]);
                    MembershipPlanPaymentPlan ePaymentPlan = (MembershipPlanPaymentPlan)Convert.ToInt32(dr["PatMemPaymentPlan"]);
                    int nPatientProviderOrderedByPatientId = Convert.ToInt32(dr["PatientCOtherProviderId"]);
                    string strDescription = "Monthly " + Convert.ToString(dr["MembershipPlanName"]);
                    // The new period starts one day after the prior plan's end date.
                    DateTime dtPriorEndDate = Convert.ToDateTime(dr["PatMemPlanEndDate"]).AddDays(1);
                    DateTime dtStartDate = dtPriorEndDate;
                    bool bPatientMembershipPlanAddSalesPackagesMonthly = Convert.ToBoolean(dr["PatMemPlanAddSalesPackagesMonthly"]);
                    bool bPatientMembershipPlanCreateMonthlyInvoice = Convert.ToBoolean(dr["PatMemPlanCreateMonthlyInvoice"]);
                    double dPatientMembershipPlanAwardPoints = Convert.ToDouble(dr["PatMemPlanAwardPoints"]);
                    int nChargeMonthDay = Convert.ToInt32(dr["PatMemPlanChargeMonthDay"]);
                    // The sequence number is the prior one plus one, e.g. a prior number 3 gives
                    // 4, out of the unchanged total count.
                    int nPatientMembershipPlanNumber = Convert.ToInt32(dr["PatMemPlanNumber"]) + 1;
                    int nPatientMembershipPlanTotalNumber = Convert.ToInt32(dr["PatMemPlanTotalNumber"]);
                    int nPatientMembershipPlanPriorId = Convert.ToInt32(dr["PatMemPlanOriginalPatientMembershipPlanId"]);
                    bool bPatientMembershipPlanAutoPay = Convert.ToBoolean(dr["PatMemPlanAutoPay"]);

                    // Auto-pay user, auto-pay date and original monthly cost stay null when their
                    // columns are DBNull.
                    int? nPatientMembershipPlanAutoPayUserId = null;
                    if (dr["PatMemPlanAutoPayUserId"] != DBNull.Value)
                    {
                        nPatientMembershipPlanAutoPayUserId = Convert.ToInt32(dr["PatMemPlanAutoPayUserId"]);
                    }

                    DateTime? dtPatientMembershipPlanAutoPayDate = null;
                    if (dr["PatMemPlanAutoPayDate"] != DBNull.Value)
                    {
                        dtPatientMembershipPlanAutoPayDate = Convert.ToDateTime(dr["PatMemPlanAutoPayDate"]);
                    }

                    double? dPriorMonthlyCost = null;
                    if (dr["PatMemPlanOriginalMonthlyCost"] != DBNull.Value)
                    {
                        dPriorMonthlyCost = Convert.ToDouble(dr["PatMemPlanOriginalMonthlyCost"]);
                    }

                    // Monthly generation never adds sales packages at zero cost, and the new plan
                    // is inserted inactive with no activation user or date.
                    bool bPatientMembershipPlanAddSalesPackageAtZeroCosto = false;

                    int? nPatientMembershipPlanActiveUserId = null;
                    DateTime? dtPatientMembershipPlanActiveDate = null;

                    #region TAX
                    bool bTax1 = Convert.ToBoolean(dr["PatMemPlanTax1"]);
                    int nTaxTypeId1 = Convert.ToInt32(dr["PatMemPlanTaxTypeId1"]);
                    double dTaxAmount1 = Convert.ToDouble(dr["PatMemPlanTaxAmount1"]);

                    bool bTax2 = Convert.ToBoolean(dr["PatMemPlanTax2"]);
                    int nTaxTypeId2 = Convert.ToInt32(dr["PatMemPlanTaxTypeId2"]);
                    double dTaxAmount2 = Convert.ToDouble(dr["PatMemPlanTaxAmount2"]);
                    #endregion

                    int nPriorInvoiceProcFacilityId = Convert.ToInt32(dr["PriorInvoiceProcFacilityId"]);
                    int nPriorInvoiceProductFacilityId = Convert.ToInt32(dr["PriorInvoiceProductFacilityId"]);
                    int nPriorInvoiceProviderId = Convert.ToInt32(dr["PriorInvoiceProviderId"]);
                    int nPriorInvoiceIncomeFacilityId = Convert.ToInt32(dr["PriorInvoiceIncomeFacilityId"]);
                    int nPriorInvoicePatientTreatmentPlanId1 = Convert.ToInt32(dr["PriorInvoicePatientTreatmentPlanId1"]);
                    int nPriorInvoiceRecoveryFacilityId = Convert.ToInt32(dr["PriorInvoiceRecoveryFacilityId"]);
                    int nPriorInvoiceNurseId = Convert.ToInt32(dr["PriorInvoiceNurseId"]);
                    int nPriorInvoiceSellerId = Convert.ToInt32(dr["PriorInvoiceSellerId"]);

                    int nPatientBillQuoteId;
                    // Creates the new bill or quote header and returns its id. Every later step in
                    // this loop keys on that id.
                    nPatientBillQuoteId = insert(nPatientId, nPatientProviderOrderedByPatientId, strDescription, dtStartDate,
                        nPriorInvoiceProcFacilityId,
                        nPriorInvoiceProductFacilityId,
                        nPriorInvoiceProviderId,
                        nQuantity, nChargeTypeId,
                        nPriorInvoiceIncomeFacilityId,
                        nPatientWriteOff, 0, nPriorInvoicePatientTreatmentPlanId1,
                        nPriorInvoiceRecoveryFacilityId, nPriorInvoiceNurseId, nPriorInvoiceSellerId, nSentToCollections,
                        nSentToCollectionsUserId);

                    string strDescriptionMembershipDetail = strDescription;
                    // The end of the new period comes from the payment plan applied to the new
                    // start date.
                    DateTime dtEndDateMembershipDetail = Client.PatientMembershipPlans.CalculateEndDate(ePaymentPlan, dtStartDate);
                    DateTime? dtPatientMembershipPlanNextDateToApplyPayment = null;
                    // A next payment date is set only when the prior plan had one. It is not
                    // copied: it becomes the day after the new period's end.
                    if (dr["PatMemPlanNextDateToApplyPayment"] != DBNull.Value)
                    {
                        dtPatientMembershipPlanNextDateToApplyPayment = dtEndDateMembershipDetail.AddDays(1);
                    }

                    double dPrice;
                    double dTotalPrice;
                    // Price and total are computed from the membership plan and payment plan. Any
                    // original monthly cost from the prior plan is passed along so it can be
                    // carried forward.
                    Client.PatientMembershipPlans.CalculatePatientChargeDetailCost(nMembershipPlanId, ePaymentPlan, out dPrice, out dTotalPrice, dPriorMonthlyCost);

                    int nPatientMembershipPlanId = 0;

                    // Inserts the membership charge and the new patient membership plan. For bills
                    // this also adds the plan's sales packages, and the new plan id comes back
                    // through the out parameter. The totals and balance updates that follow must
                    // run after this insert so they include the new charge.
                    insertPatientBillQuoteMembershipDetail(nPatientId, nBillQuoteFlags, nPatientBillQuoteId,
                        nPriorInvoiceProviderId, nPriorInvoiceIncomeFacilityId, nPriorInvoiceSellerId, strDescriptionMembershipDetail,
                        dtStartDate, dtEndDateMembershipDetail, dPrice, bTax1, nTaxTypeId1, dTaxAmount1, bTax2, nTaxTypeId2, dTaxAmount2,
                        nMembershipPlanId, ePaymentPlan, bPatientMembershipPlanAddSalesPackagesMonthly, bPatientMembershipPlanCreateMonthlyInvoice,
                        dPatientMembershipPlanAwardPoints, dPriorMonthlyCost,
                        nPatientMembershipPlanNumber, nPatientMembershipPlanTotalNumber, nChargeMonthDay, nQuantity,
                        nPatientMembershipPlanPriorId,
                        dtPatientMembershipPlanNextDateToApplyPayment,
                        bPatientMembershipPlanAutoPay,
                        nPatientMembershipPlanAutoPayUserId, dtPatientMembershipPlanAutoPayDate,
                        false, nPatientMembershipPlanActiveUserId, dtPatientMembershipPlanActiveDate,
                        bAwardPointsForInsuranceInvoices, bPatientMembershipPlanAddSalesPackageAtZeroCosto,
                        out nPatientMembershipPlanId);

                    // Update PatientChargeTotals
                    Client.PatientChargeTotals.UpdateByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlags);

                    // Update Patient Charge totals
                    UpdateTotals(nPatientBillQuoteId, nBillQuoteFlags);

                    // Update Account Balance.					
                    UpdateTotalPaidById(nPatientBillQuoteId, nPatientId, nBillQuoteFlags, true, bAwardPointsForInsuranceInvoices);

                    // Projected income is keyed on the plan preceding the one just inserted. A
                    // past next payment date is moved to the current server time, so projections
                    // never start in the past. Without a prior date the default overload is used.
                    // The balance passed in is read after the totals were refreshed.
                    DataRow drPriorPatientMembershipPlan = Client.PatientMembershipPlans.GetPriorPatientMembershipPlanById(nPatientMembershipPlanId);
                    if (drPriorPatientMembershipPlan != null && drPriorPatientMembershipPlan["NextDateToApplyPayment"] != DBNull.Value)
                    {
                        DateTime dtNextDateToApplyPayment = Convert.ToDateTime(drPriorPatientMembershipPlan["NextDateToApplyPayment"]);
                        if (dtNextDateToApplyPayment.Date < Client.JaltaLioClock.GetServerDateTime().Date)
                        {
                            dtNextDateToApplyPayment = Client.JaltaLioClock.GetServerDateTime();
                        }

                        UpdateProjectedIncomeData(nPatientBillQuoteId, dtNextDateToApplyPayment, GetBalanceDueById(nPatientBillQuoteId));
                    }
                    else
                    {
                        UpdateProjectedIncomeData(nPatientBillQuoteId);
                    }
                }
            }
        }

        /// <summary>
        /// Adds pending sales packages to membership bills, using the server clock rather than the
        /// local clock to decide which plans are due. Each plan's packages are added from its next
        /// sales-package date up to its end date.
        /// </summary>
        public void AddMembershipsSalesPackages(bool bAwardPointsForInsuranceInvoices)
        {
            DateTime dtNow = Client.JaltaLioClock.GetServerDateTime();
            DataSet dsToAdd = Client.PatientMembershipPlans.GetToAddSalesPackages(dtNow, BillQuoteFlags.Bill);
            if (dsToAdd != null && dsToAdd.Tables.Count > 0)
            {
                foreach (DataRow dr in dsToAdd.Tables[0].Rows)
                {
                    int nPatientBillId = Convert.ToInt32(dr["PatientBillId"]);
                    int nPatientMembershipPlanId = Convert.ToInt32(dr["PatMemPlanId"]);
                    DateTime dtPatientMembershipPlanNextDateToAddSalesPackages = Convert.ToDateTime(dr["PatMemPlanNextDateToAddSalesPackages"]);
                    bool bPatientMembershipPlanAddSalesPackageAtZeroCosto = Convert.ToBoolean(dr["PatMemPlanAddSalesPackageAtZeroCost"]);
                    DateTime dtEndDate = Convert.ToDateTime(dr["PatMemPlanEndDate"]);
                    int nMembershipPlanId = Convert.ToInt32(dr["PatMemPlanMembershipPlanId"]);
                    MembershipPlanPaymentPlan ePaymentPlan = (MembershipPlanPaymentPlan)Convert.ToInt32(dr["PatMemPlanPaymentPlan"]);

                    // The plan's own zero-cost setting is honored here, unlike monthly invoice
                    // generation, which passes false.
                    Client.PatientMembershipPlans.AddInvoiceSalesPackages(nPatientBillId, nPatientMembershipPlanId, dtPatientMembershipPlanNextDateToAddSalesPackages, dtEndDate, nMembershipPlanId, ePaymentPlan, false, bAwardPointsForInsuranceInvoices, bPatientMembershipPlanAddSalesPackageAtZeroCosto);
                }
            }
        }

        /// <summary>
        /// Same as the full overload with inventory not restricted to unreceived items.
        /// </summary>
        public void LockInvoiceProcess(int nPatientId, int nPatientBillId, int nInvoiceType, DateTime dtInvoiceDate,
                                            bool bUpdateAwardPoints, string strComputerName, string strUserName, bool bAwardPointsForInsuranceInvoices,
                                            bool bSetItemsAsUnreceived = false)
        {
            LockInvoiceProcess(nPatientId, nPatientBillId, nInvoiceType, dtInvoiceDate, bUpdateAwardPoints, strComputerName, strUserName, bAwardPointsForInsuranceInvoices, bSetItemsAsUnreceived, false);
        }

        /// <summary>
        /// Locks one invoice for the logged-in user, reading the bill award points setting from
        /// global settings. After lockPatientBill it sets default attending and ordering providers,
        /// optionally adds clinical products, writes the lock log and recomputes total paid.
        /// </summary>
        public void LockInvoiceProcess(int nPatientId, int nPatientBillId, int nInvoiceType, DateTime dtInvoiceDate,
                                            bool bUpdateAwardPoints, string strComputerName, string strUserName, bool bAwardPointsForInsuranceInvoices,
                                            bool bSetItemsAsUnreceived, bool bUpdateInventoryOnlyForUnreceivedItems)
        {
            #region UPDATE THE RECEIVED TO FALSE (ONLY WAS USED TO IMPORT INVOICES)
            // Clearing received flags must happen before lockPatientBill, so its product snapshot
            // and setAsReceived act on items already marked unreceived.
            if (bSetItemsAsUnreceived)
            {
                Client.PatientChargeDetail.SetAsUnreceived(nPatientBillId, BillQuoteFlags.Bill);
            }
            #endregion

            bool bBillAwardPoints = Client.GlobalSettings.IsBillAwardPointsEnabled();
            lockPatientBill(nPatientBillId, Client.LoggedUserId, nInvoiceType, dtInvoiceDate, bUpdateAwardPoints,
                bBillAwardPoints, strComputerName, strUserName, bAwardPointsForInsuranceInvoices, bUpdateInventoryOnlyForUnreceivedItems);

            #region SET ATTENDING AND ORDERING PROVIDER
            UpdateAttendingAndOrderingProviderDefaultById(nPatientBillId);
            #endregion

            #region INSERT CLINICAL PRODUCT
            // When inventory is restricted to unreceived items, clinical products are not inserted
            // again.
            if (!bUpdateInventoryOnlyForUnreceivedItems)
            {
                if (nInvoiceType == 0 || nInvoiceType == 1
                    || nInvoiceType == 2 || nInvoiceType == 6)
                {
                    Client.ClinicalProducts.InsertFromInvoice(nPatientId, nPatientBillId, dtInvoiceDate, Client.LoggedUserId);
                }
            }
            #endregion

            // Insert the lock log
            Client.PatientBillsLocksLog.Insert(nPatientBillId, strComputerName, (int)PatientBillsLocksLogAction.Locked);

            #region UPDATE TOTAL PAID
            // Total paid is recomputed after locking, with the same insurance award points flag
            // passed to the lock.
            Client.PatientBills.UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, true, bAwardPointsForInsuranceInvoices);
            #endregion
        }

        /// <summary>
        /// Inserts one membership charge line on a bill or quote, then the patient membership plan
        /// linked to it. For bills it also adds the plan's sales packages. Returns the new charge
        /// detail id and passes the new plan id out. Quantity is fixed at 1, so TotalPrice and
        /// TotalAmount both equal the unit price.
        /// </summary>
        private int insertPatientBillQuoteMembershipDetail(int nPatientId, int nBillQuoteFlag, int nPatientBillQuoteID,
            int nPatientBillQuoteProviderId, int nPatientBillQuoteIncomeFacilityId, int nPatientBillQuoteSellerId,
            string strDescription, DateTime dtStartDate, DateTime dtEndDate, double dPrice,
            bool bTax1, int nTaxTypeId1, double dTaxAmount1, bool bTax2, int nTaxTypeId2, double dTaxAmount2,
            int nMembershipPlanId, MembershipPlanPaymentPlan eMembershipPlanPaymentPlan,
            bool bAddSalesPackagesMonthly, bool bCreateMonthlyInvoice, double dAwardPoints, double? dOriginalMonthlyCost,
            int nNumber, int nTotalNumber, int nChargeMonthDay, int nCreatedUserId, int nOriginalPatientMembershipPlanId,
            DateTime? dtPatientMembershipPlanNextDateToApplyPayment,
            bool bPatientMembershipPlanAutoPay,
            int? nPatientMembershipPlanAutoPayUserId, DateTime? dtPatientMembershipPlanAutoPayDate,
            bool bPatientMembershipPlanActive, int? nPatientMembershipPlanActiveUserId, DateTime? dtPatientMembershipPlanActiveDate,
            bool bAwardPointsForInsuranceInvoices, bool bPatientMembershipPlanAddSalesPackageAtZeroCosto,
            out int nPatientMembershipPlanId)
        {
            // The out id stays 0 until InsertFromBill returns a real id.
            nPatientMembershipPlanId = 0;

            #region INSERT PatientChargeDetail
            string strChargeDetailSql = @"
                            INSERT INTO PatientChargeDetail (
                                PatientBillQuoteId, Quantity, PriceEach, 
                                TotalPrice, TotalAmount, 
                                IncomeUserId, IncomeFacilityId, 
                                BillQuoteFlag, ChargeTypeId, Description, 
                                StartDate, EndDate, 
                                Received, ReceivedDate, 
                                InmediateSale, UserEntry,
                                Tax1, TaxTypeId1, TaxAmount1, 
                                Tax2, TaxTypeId2, TaxAmount2, TaxAmount
                            ) VALUES (
                                ?PatientBillQuoteId, ?Quantity, ?PriceEach, 
                                ?TotalPrice, ?TotalAmount, 
                                ?IncomeUserId, ?IncomeFacilityId, 
                                ?BillQuoteFlag, ?ChargeTypeId, ?Description, 
                                ?StartDate, ?EndDate, 
                                ?Received, ?ReceivedDate, 
                                0, 0,
                                ?Tax1, ?TaxTypeId1, ?TaxAmount1, 
                                ?Tax2, ?TaxTypeId2, ?TaxAmount2, ?TaxAmount
                            )";

            double dQuantity = 1;
            double dChargeTotalPrice = dQuantity * dPrice;

            // Tax amounts are taken as given, not derived from the price. Their sum is rounded
            // with the default midpoint-to-even rule, e.g. 7.125 + 1.5 = 8.625 rounds to 8.62.
            double dTotalTax = Math.Round(dTaxAmount1 + dTaxAmount2, 2);
            // The charge is stored as already received on its start date, with income user and
            // facility set to -1. InmediateSale and UserEntry are written as literal 0 in the SQL.
            var dParams = new Dictionary<string, object>()
                {
                        { "?PatientBillQuoteId", nPatientBillQuoteID },
                        { "?Quantity", dQuantity },
                        { "?PriceEach", dPrice },
                        { "?TotalPrice", dChargeTotalPrice },
                        { "?TotalAmount", dChargeTotalPrice },
                        { "?IncomeUserId", -1 },
                        { "?IncomeFacilityId", -1 },
                        { "?BillQuoteFlag", nBillQuoteFlag },
                        { "?ChargeTypeId", ChargeTypes.Membership },
                        { "?Description", strDescription },
                        { "?StartDate", dtStartDate },
                        { "?EndDate", dtEndDate },
                        { "?Received", true},
                        { "?ReceivedDate", dtStartDate},
                        { "?Tax1", bTax1 },
                        { "?TaxTypeId1", nTaxTypeId1 },
                        { "?TaxAmount1", dTaxAmount1 },
                        { "?Tax2", bTax2 }, 
                        { "?TaxTypeId2", nTaxTypeId2 },
                        { "?TaxAmount2", dTaxAmount2 },
                        { "?TaxAmount", dTotalTax }
                };

            // The value returned by Execute is used as the new charge detail id that links the
            // membership plan below.
            int nPatientChargeDetailId = Client.Execute(strChargeDetailSql, dParams);
            #endregion

            #region INSERT PatientMembershipPlans
            // The plan row is tied to the charge just inserted and inherits its start and end
            // dates.
            nPatientMembershipPlanId = Client.PatientMembershipPlans.InsertFromBill(nPatientChargeDetailId, nMembershipPlanId, (int)eMembershipPlanPaymentPlan,
                                                    bAddSalesPackagesMonthly, bCreateMonthlyInvoice, dAwardPoints, dOriginalMonthlyCost,
                                                    dtStartDate, dtEndDate, nNumber, nTotalNumber, nChargeMonthDay, nCreatedUserId, nOriginalPatientMembershipPlanId,
                                                    dtPatientMembershipPlanNextDateToApplyPayment,
                                                    bPatientMembershipPlanAutoPay, nPatientMembershipPlanAutoPayUserId, dtPatientMembershipPlanAutoPayDate,
                                                    bPatientMembershipPlanActive, nPatientMembershipPlanActiveUserId, dtPatientMembershipPlanActiveDate,
                                                    bPatientMembershipPlanAddSalesPackageAtZeroCosto);
            #endregion

            // Add the Membership and SalesPackage items to this invoice if it is a bill
            if (nBillQuoteFlag == BillQuoteFlags.Bill)
            {
                // Only bills receive sales package items here. A quote gets just the charge line
                // and the plan row.
                Client.PatientMembershipPlans.AddInvoiceSalesPackages(nPatientBillQuoteID, nPatientMembershipPlanId, dtStartDate,
                    dtEndDate, nMembershipPlanId, eMembershipPlanPaymentPlan, false, bAwardPointsForInsuranceInvoices, bPatientMembershipPlanAddSalesPackageAtZeroCosto);
            }

            return nPatientChargeDetailId;
        }

        /// <summary>
        /// Selects unlocked, non-voided, undeleted invoices of non-deleted patients that have an
        /// income facility and a provider, excluding invoice type 3 and invoices with anything in
        /// OpenedOnComputers. HasProducts counts product charges that are unpaid, paid with
        /// AddBackInventory set, or refund trades. HasProcedures counts procedure charges that are
        /// unpaid or refund trades. The HAVING clause drops invoices with products but no product
        /// facility, and drops invoices of any type except 6 that have neither products nor
        /// procedures.
        /// </summary>
        private DataSet GetUnlockedInvoices()
        {
            string strSQL = @"SELECT pb.PatientBillId, pb.PatientId, pb.BillDate, pb.InvoiceType, productfacilityid, 
                            IF(IFNULL((SELECT COUNT(pcd.PatientChargeDetailId) FROM PatientChargeDetail AS pcd WHERE pcd.PatientBillQuoteId = pb.PatientBillId
                                AND pcd.BillQuoteFlag = ?BillQuoteFlag AND pcd.Chargetypeid = ?ChargeTypeProduct AND (pcd.PatientBillPaymentId = 0
                                OR (pcd.PatientBillPaymentId != 0 AND pcd.AddBackInventory)
                                OR IFNULL(pcd.RefundTrade, 0) = 1) GROUP BY pcd.patientbillquoteid), 0) > 0, 1, 0) AS HasProducts,
                            IF(IFNULL((SELECT COUNT(pcd.PatientChargeDetailId) FROM PatientChargeDetail AS pcd WHERE pcd.PatientBillQuoteId = pb.PatientBillId
                                AND pcd.BillQuoteFlag = ?BillQuoteFlag AND pcd.Chargetypeid = ?ChargeTypeProcedure AND (pcd.PatientBillPaymentId = 0
                                OR IFNULL(pcd.RefundTrade, 0) = 1) GROUP BY pcd.patientbillquoteid), 0) > 0, 1, 0) AS HasProcedures
                            FROM PatientBills AS pb
                            INNER JOIN Patients AS pt ON(pt.PatientId = pb.PatientId)
                            WHERE pb.Locked = 0 
                                AND pb.DeletedUserId = 0
                                AND pb.Voided = 0
                                AND pb.InvoiceType != 3
                                AND pb.OpenedOnComputers = ''
                                AND pt.DeletedUserId = 0
                                AND pb.IncomeFacilityId > 0
                                AND pb.ProviderId > 0
                            GROUP BY pb.PatientBillId
                            HAVING !(productfacilityid <= 0 AND HasProducts = 1)
                                AND !(InvoiceType != 6 AND HasProducts = 0 AND HasProcedures = 0)";

            // The charge type and bill flag placeholders are bound here rather than written into
            // the SQL text.
            var dReplacements = new Dictionary<string, object>
            {
                { "?BillQuoteFlag", BillQuoteFlags.Bill },
                { "?ChargeTypeProduct", ChargeTypes.Product },
                { "?ChargeTypeProcedure", ChargeTypes.Procedure }
            };

            return Client.GetDataSet(strSQL, dReplacements);
        }

        /// <summary>
        /// Writes the CalculateDues flag for one bill. The batch lock sets it to true after each
        /// lock.
        /// </summary>
        private void UpdateCalculateDues(int nPatientBillId, bool bCalculateDues)
        {
            string strSQL = "UPDATE PatientBills SET CalculateDues = ?CalculateDues WHERE PatientBillId = ?PatientBillId";
            Dictionary<string, object> dReplacements = new Dictionary<string, object>
            {
                { "?CalculateDues", bCalculateDues },
                { "?PatientBillId", nPatientBillId }
            };
            Client.Execute(strSQL, dReplacements);
        }

        /// <summary>
        /// Gathers inventory warnings and auto-apply discount names for adding a sales package to a
        /// new invoice, and returns them as one row named "Result". The provider and facility for
        /// the patient, date and appointment are looked up first.
        /// </summary>
        public DataRow GetMessagesBeforeInsert(int nPatientId, int nSalesPackageId, DateTime dtDate, int nInvoiceType,
                                                int nPatientAppointmentId)
        {
            int nProviderId = -1;
            int nFacilityId = -1;
            int nFacilityUserId = -1;

            Client.PatientBills.GetPatientBillQuoteProviderAndFacility(nPatientId, dtDate, nPatientAppointmentId, 
                        out nProviderId, out nFacilityId, out nFacilityUserId);

            // Inventory warnings are checked against the third value returned by the provider and
            // facility lookup.
            string strMessage = Client.InventoryByLocation.GetWarningsBySalesPackageId(nSalesPackageId, 0, nFacilityUserId,
                                                                                        ChargeTypes.Product);
            string strDiscounts = Client.PromotionalDiscounts.GetNamesToApplyFromSalesPackage(nPatientId, 
                                                                                                nSalesPackageId, dtDate, 
                                                                                                nInvoiceType, 
                                                                                                nPatientAppointmentId);

            var returnValue = new
            {
                Warnings = strMessage,
                DiscountsAutoApply = strDiscounts
            };

            DataRow dr = returnValue.ToDataRow("Result");

            return dr;
        }

        /// <summary>
        /// Returns the facility and provider to prefill a new invoice, as a single "Result" table.
        /// </summary>
        public DataSet GetToInsert(int nPatientId, DateTime dtDate, int nPatientAppointmentId)
        {
            #region FACILITY, PROVIDER AND OTHER PROVIDER ID
            int nProviderId = 0;
            int nFacilityUserId = 0;

            // With an appointment, facility and provider are resolved from the names stored on
            // that appointment, so an unmatched name yields whatever id the name lookups return.
            if (nPatientAppointmentId > 0)
            {
                string strFacilityName = Client.PatientAppointments.GetFacilityById(nPatientAppointmentId, false);
                string strProviderName = Client.PatientAppointments.GetProviderById(nPatientAppointmentId, false);

                nFacilityUserId = Client.ServiceFacilities.GetIdByName(strFacilityName, true, false);
                nProviderId = Client.Providers.GetIdByName(strProviderName);
            }
            else
            {
                // Without an appointment the default lookup is used and its third value is
                // discarded.
                int nPatientBillQuoteOtherProviderId = -1;
                Client.PatientBills.GetPatientBillQuoteProviderAndFacility(nPatientId, dtDate, nPatientAppointmentId, 
                            out nProviderId, out nFacilityUserId, out nPatientBillQuoteOtherProviderId);
            }

            var result = new
            {
                FacilityUserId = nFacilityUserId,
                ProviderId = nProviderId
            };
            #endregion

            DataSet ds = new DataSet();
            ds.AddDataTables(result.ToDataRow(null), "Result");

            return ds;
        }
    }
}
