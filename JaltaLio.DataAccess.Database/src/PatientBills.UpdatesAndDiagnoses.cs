/*
 * Maintains the header, claim and diagnosis columns of rows in the patientbills table through
 * parameterized statements sent with Client.Execute and Client.GetDataRow. The fuller Update reads
 * the stored bill first and then writes the new values. It then compares old against new column by
 * column and, for each changed field, pushes the change into charge detail rows and reruns
 * Calculate with that field's own flag pattern. Diagnoses are kept in eight numbered slots, each
 * holding a code, an ICD version and a description. AddDiagnosesById fills the first free slot,
 * UpdateDiagnosesById with a table clears and rewrites every slot, and GetDiagCodeBitFlag maps
 * codes back to slot flags. UpdateLockedPatientBill chains narrower writers that leave the billing
 * fields untouched.
 */
namespace JaltaLio.DataAccess.Database
{
    using JaltaLio.DataAccess;
    using System.Data;
    using System;
    using MySql.Data.MySqlClient;
    using System.Collections.Generic;

    public partial class PatientBills : DataAccessObject, IPatientBills
    {
        /// <summary>
        /// Writes the bill header fields in one statement and does nothing more. Unlike the
        /// overload that also takes a deposit, it does not read the previous row, touch charge
        /// details or rerun Calculate, so stored totals stay as they were even when providers or
        /// locations change. The deposit, seller and projected income columns are left as they are.
        /// </summary>
        public void Update(int nPatientBillId, string strBillName, DateTime dtInvoiceDate, int nTreatmentPlanId, string strComments,
                 int nProviderProcedureId, int nProductLocationId, int nORLocationId, int nAnesthesiologistId, int nRecoveryLocationId,
                 int nAssistantId, int nRecoveryFacilityNights,
                 int nInvoiceType, int nIncomeFacilityId, int nENSAccountId, int nPatientInsuranceId, int nPatientInsuranceId2, DateTime dtAdmissionDate,
                 int nENSAccountId2, int nClaimFrequencyId1, int nClaimFrequencyId2)
        {

            // Each ?name placeholder is bound by the dictionary entry with the same key, so a
            // column added here also needs a matching entry below.
            string strQuery = @"  UPDATE patientbills SET
                                billname = ?billname,
                                billdate = ?billdate,
                                patienttreatmentplanid1 = ?patienttreatmentplanid1,
                                comments = ?comments,
                                providerid = ?providerid,
                                procfacilityid = ?procfacilityid,
                                productfacilityid = ?productfacilityid,
                                anesthesiologistid = ?anesthesiologistid,
                                recoveryfacilityid = ?recoveryfacilityid,
                                nurseid = ?nurseid,
                                recoveryfacilitynights = ?recoveryfacilitynights,
                                invoicetype = ?invoicetype,
                                incomefacilityid = ?incomefacilityid,
                                ENSAccountId = ?ENSAccountId,
                                PatientInsuranceId = ?PatientInsuranceId,
                                PatientInsuranceId2 = ?PatientInsuranceId2,
                                AdmissionDate = ?AdmissionDate,
                                ENSAccountId2 = ?ENSAccountId2, 
                                ClaimFrequencyId1 = ?ClaimFrequencyId1, 
                                ClaimFrequencyId2 = ?ClaimFrequencyId2 
                            WHERE patientbillid = ?patientbillid;";

            // Binding is by name, so key order does not matter; that is why ?patientbillid sits
            // among the column values. nORLocationId feeds procfacilityid and nProductLocationId
            // feeds productfacilityid, the same pairing used in the fuller Update.
            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "?billname", strBillName },
                { "?billdate", dtInvoiceDate },
                { "?patienttreatmentplanid1", nTreatmentPlanId },
                { "?comments", strComments },
                { "?providerid", nProviderProcedureId },
                { "?procfacilityid", nORLocationId },
                { "?productfacilityid", nProductLocationId },
                { "?anesthesiologistid", nAnesthesiologistId },
                { "?recoveryfacilityid", nRecoveryLocationId },
                { "?nurseid", nAssistantId },
                { "?recoveryfacilitynights", nRecoveryFacilityNights },
                { "?invoicetype", nInvoiceType },
                { "?incomefacilityid", nIncomeFacilityId },
                { "?ENSAccountId", nENSAccountId },
                { "?PatientInsuranceId", nPatientInsuranceId },
                { "?PatientInsuranceId2", nPatientInsuranceId2 },
                { "?AdmissionDate", dtAdmissionDate },
                { "?patientbillid", nPatientBillId },
                { "?ENSAccountId2", nENSAccountId2 },
                { "?ClaimFrequencyId1", nClaimFrequencyId1 },
                { "?ClaimFrequencyId2", nClaimFrequencyId2 }
            };

            // Only the row whose patientbillid matches is changed; an id with no row updates
            // nothing.
            Client.Execute(strQuery, dictionary);
        }

        /// <summary>
        /// Reports whether a bill involves promotional discounts, either because it already holds
        /// one or because GetQuoteInvoicePromotionalDiscountsToApply returns discounts for it. The
        /// answer comes back as a one-field row, so callers read it like other DataRow results.
        /// </summary>
        public DataRow GetMessagesBeforeUpdate(int nPatientBillId)
        {
            bool result = false;
            // Both checks always run, even when this one is already true; either is enough to set
            // the result, and an empty table from the next call counts as no pending discounts.
            bool bHasPromotionalDiscount = Client.PatientDiscounts.HasPromotionalDiscount(nPatientBillId, BillQuoteFlags.Bill);
            DataTable dtPromotionalDiscounts = Client.PromotionalDiscounts.GetQuoteInvoicePromotionalDiscountsToApply(BillQuoteFlags.Bill, nPatientBillId);

            if (bHasPromotionalDiscount || dtPromotionalDiscounts.Rows.Count > 0)
            {
                result = true;
            }

            // The anonymous object is turned into a DataRow through ToDataRow, with the flag
            // exposed under Result.
            return new { Result = result }.ToDataRow("Result");
        }

        /// <summary>
        /// Writes every header column, including deposit, seller and projected income, and then
        /// propagates the changes to dependent data. Each later block compares against the row read
        /// before the write, so it runs only when its field really changed. Several blocks can fire
        /// in one call, each with its own Calculate run, while unchanged fields add no work.
        /// </summary>
        public void Update(int nPatientBillId, string strBillName, DateTime dtInvoiceDate, int nTreatmentPlanId, string strComments,
                           int nProviderProcedureId, int nProductLocationId, int nORLocationId, int nAnesthesiologistId, int nRecoveryLocationId,
                           int nAssistantId, int nRecoveryFacilityNights, double dDeposit, int nInvoiceType, int nIncomeFacilityId,
                           int nENSAccountId, int nPatientInsuranceId, int nPatientInsuranceId2, DateTime dtAdmissionDate,
                           int nENSAccountId2, int nClaimFrequencyId1, int nClaimFrequencyId2, int nSellerId, DateTime? dtProjectedIncomeDate, double? dProjectedIncomeAmount,
                           bool bUpdatePromotionalDiscounts, bool bAwardPointsForInsuranceInvoices,
                           string strComputerName, string strComputerUserName)
        {
            // Must stay before the UPDATE. After Execute the row would already hold the new
            // values, and every old-versus-new comparison below would see no change. The row must
            // provide the BillDate, IncomeFacilityId, ProviderId, ProductFacilityId,
            // ProcFacilityId, AnesthesiologistId, RecoveryFacilityId, NurseId,
            // recoveryfacilitynights and sellerid columns.
            DataRow drInvoice = Client.PatientBills.GetById(nPatientBillId);

            string strQuery = @"  UPDATE patientbills SET
                                billname = ?billname,
                                billdate = ?billdate,
                                patienttreatmentplanid1 = ?patienttreatmentplanid1,
                                comments = ?comments,
                                providerid = ?providerid,
                                procfacilityid = ?procfacilityid,
                                productfacilityid = ?productfacilityid,
                                anesthesiologistid = ?anesthesiologistid,
                                recoveryfacilityid = ?recoveryfacilityid,
                                nurseid = ?nurseid,
                                recoveryfacilitynights = ?recoveryfacilitynights,
                                deposit = ?deposit,
                                invoicetype = ?invoicetype,
                                incomefacilityid = ?incomefacilityid,
                                ENSAccountId = ?ENSAccountId,
                                PatientInsuranceId = ?PatientInsuranceId,
                                PatientInsuranceId2 = ?PatientInsuranceId2,
                                AdmissionDate = ?AdmissionDate,
                                ENSAccountId2 = ?ENSAccountId2, 
                                ClaimFrequencyId1 = ?ClaimFrequencyId1, 
                                ClaimFrequencyId2 = ?ClaimFrequencyId2, 
                                sellerid = ?sellerid,
                                ProjectedIncomeDate = ?ProjectedIncomeDate, 
                                ProjectedIncomeAmount = ?ProjectedIncomeAmount
                            WHERE patientbillid = ?patientbillid;";

            // As in the shorter overload, keys bind by name; the two projected income values are
            // nullable and go into the dictionary as they are passed.
            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "?billname", strBillName },
                { "?billdate", dtInvoiceDate },
                { "?patienttreatmentplanid1", nTreatmentPlanId },
                { "?comments", strComments },
                { "?providerid", nProviderProcedureId },
                { "?procfacilityid", nORLocationId },
                { "?productfacilityid", nProductLocationId },
                { "?anesthesiologistid", nAnesthesiologistId },
                { "?recoveryfacilityid", nRecoveryLocationId },
                { "?nurseid", nAssistantId },
                { "?recoveryfacilitynights", nRecoveryFacilityNights },
                { "?deposit", dDeposit },
                { "?invoicetype", nInvoiceType },
                { "?incomefacilityid", nIncomeFacilityId },
                { "?ENSAccountId", nENSAccountId },
                { "?PatientInsuranceId", nPatientInsuranceId },
                { "?PatientInsuranceId2", nPatientInsuranceId2 },
                { "?AdmissionDate", dtAdmissionDate },
                { "?patientbillid", nPatientBillId },
                { "?ENSAccountId2", nENSAccountId2 },
                { "?ClaimFrequencyId1", nClaimFrequencyId1 },
                { "?ClaimFrequencyId2", nClaimFrequencyId2 },
                { "?sellerid", nSellerId },
                { "?ProjectedIncomeDate", dtProjectedIncomeDate },
                { "?ProjectedIncomeAmount", dProjectedIncomeAmount }
            };

            // All the propagation below happens after this write; no step here rolls it back if a
            // later call fails.
            Client.Execute(strQuery, dictionary);

            // Only the calendar day is compared, so moving the time within the same day changes
            // nothing downstream; for example, 10:00 to 15:30 on the same date skips this block.
            // Membership invoices keep their charge dates even when the bill date moves.
            if (dtInvoiceDate.Date != Convert.ToDateTime(drInvoice["BillDate"]).Date && nInvoiceType != InvoiceTypes.Membership)
            {
                Client.PatientChargeDetail.UpdateServicesDateByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill, dtInvoiceDate);

                // Received dates follow the bill date only for Bill, CreditMemo, GiftCertificate
                // and Prepayment invoices; other non-membership types get only their service dates
                // moved.
                if (nInvoiceType == InvoiceTypes.Bill || nInvoiceType == InvoiceTypes.CreditMemo
                    || nInvoiceType == InvoiceTypes.GiftCertificate || nInvoiceType == InvoiceTypes.Prepayment)
                {
                    Client.PatientChargeDetail.UpdateReceivedDateByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill, dtInvoiceDate);
                }
            }

            // A change of income facility retargets only procedure charges; product charges are
            // handled by the product location block further down.
            if (nIncomeFacilityId != Convert.ToInt32(drInvoice["IncomeFacilityId"]))
            {
                Client.PatientChargeDetail.UpdateIncomeLocationByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Procedure, nIncomeFacilityId);

                // bOutsideLab stays false on this path, while the new flag and the charge amount
                // come from the new facility; if the facility id has no row, they stay false and
                // 0.
                bool bOutsideLab = false;
                bool bOutsideLabNew = false;
                double dOutsideLabCharges = 0;

                DataRow drFacility = Client.ServiceFacilities.GetById(nIncomeFacilityId);

                if (drFacility != null)
                {
                    bOutsideLabNew = Convert.ToBoolean(drFacility["OutsideLab"]);
                    dOutsideLabCharges = Convert.ToDouble(drFacility["OutsideLabCharges"]);
                }

                Client.PatientBills.UpdateClaimDetails(nPatientBillId, bOutsideLab, bOutsideLabNew, dOutsideLabCharges);

                // Membership invoices have their charge detail taxes reset, and gift certificates
                // have their gift card income facility moved; other types get only the procedure
                // location change above.
                if (nInvoiceType == InvoiceTypes.Membership)
                {
                    Client.PatientMembershipPlans.ResetPatientChargeDetailTaxesByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);
                }
                else if (nInvoiceType == InvoiceTypes.GiftCertificate)
                {
                    Client.PatientChargeDetail.UpdateGiftCardIncomeFacilityId(nPatientBillId, BillQuoteFlags.Bill, nIncomeFacilityId);
                }

                // Every flag of Calculate is a positional bool, so a shifted or swapped argument
                // still compiles. Each changed field below passes its own pattern, and a new
                // branch needs its flags chosen afresh rather than copied.
                Client.PatientBills.Calculate(nPatientBillId, false, false, false, false, true, false, false, false, true, true, true,
                        bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
            }

            // A provider change only reruns Calculate; no charge rows are touched directly here.
            if (nProviderProcedureId != Convert.ToInt32(drInvoice["ProviderId"]))
            {
                Client.PatientBills.Calculate(nPatientBillId, true, true, false, false, false, false, false, false, true, true, true,
                        bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
            }

            // A product location change first moves Product charges to the new income location and
            // then recalculates.
            if (nProductLocationId != Convert.ToInt32(drInvoice["ProductFacilityId"]))
            {
                // Same retargeting call as the income facility block, but limited to
                // ChargeTypes.Product.
                Client.PatientChargeDetail.UpdateIncomeLocationByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Product, nProductLocationId);
                Client.PatientBills.Calculate(nPatientBillId, false, false, false, false, false, true, false, false, false, true, true,
                        bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
            }

            // The OR location is stored in procfacilityid, so it is compared with the previous
            // ProcFacilityId.
            if (nORLocationId != Convert.ToInt32(drInvoice["ProcFacilityId"]))
            {
                Client.PatientBills.Calculate(nPatientBillId, true, true, true, false, false, false, true, false, false, true, true,
                        bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
            }

            // An anesthesiologist change recalculates with only the second position set among the
            // first nine flags.
            if (nAnesthesiologistId != Convert.ToInt32(drInvoice["AnesthesiologistId"]))
            {
                Client.PatientBills.Calculate(nPatientBillId, false, true, false, false, false, false, false, false, false, true, true,
                        bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
            }

            // The recovery facility and the recovery nights branch below both set the fourth flag;
            // a facility change also sets the eighth.
            if (nRecoveryLocationId != Convert.ToInt32(drInvoice["RecoveryFacilityId"]))
            {
                Client.PatientBills.Calculate(nPatientBillId, false, false, false, true, false, false, false, true, false, true, true,
                        bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
            }

            // The assistant is stored as nurseid, hence the comparison with NurseId.
            if (nAssistantId != Convert.ToInt32(drInvoice["NurseId"]))
            {
                Client.PatientBills.Calculate(nPatientBillId, false, false, true, false, false, false, false, false, false, true, true,
                        bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
            }

            if (nRecoveryFacilityNights != Convert.ToInt32(drInvoice["recoveryfacilitynights"]))
            {
                Client.PatientBills.Calculate(nPatientBillId, false, false, false, true, false, false, false, false, false, true, true,
                        bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
            }

            // Discounts are refreshed only when the caller asks, whatever fields changed, and a
            // Calculate run follows the refresh.
            if (bUpdatePromotionalDiscounts)
            {
                Client.PromotionalDiscounts.UpdateQuoteInvoicePromotionalDiscounts(BillQuoteFlags.Bill, nPatientBillId);
                Client.PatientBills.Calculate(nPatientBillId, false, false, false, false, false, false, false, false, false, true, true,
                    bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
            }

            // Seller changes reach charge rows only for membership invoices, and only their
            // Membership-type charges; for other invoice types the new sellerid is stored on the
            // bill alone.
            if (nInvoiceType == InvoiceTypes.Membership && nSellerId != Convert.ToInt32(drInvoice["sellerid"]))
            {
                Client.PatientChargeDetail.UpdateSellerUserIdByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Membership, nSellerId);
            }
        }

        /// <summary>
        /// Changes only the invoice type column; none of the date, location or seller propagation
        /// that the full Update ties to the type runs here.
        /// </summary>
        public void UpdateInvoiceType(int nPatientBillId, int nInvoiceType)
        {
            string strQuery = @"  UPDATE patientbills SET
                                invoicetype = ?invoicetype
                            WHERE patientbillid = ?patientbillid;";

            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "?invoicetype", nInvoiceType },
                { "?patientbillid", nPatientBillId }
            };

            Client.Execute(strQuery, dictionary);
        }

        /// <summary>
        /// Applies the edits allowed on a locked bill. Totals paid are refreshed first, then
        /// comments, insurance, ENS accounts, admission date and claim frequencies, then the
        /// treatment plan and projected income. Bill name, date, providers, locations and deposit
        /// are not written, and this method itself makes no Calculate call.
        /// </summary>
        public void UpdateLockedPatientBill(int nPatientBillId, int nPatientId, bool bCalculateAwardPoints, bool bAwardPointsForInsuranceInvoices,
                                            int nPatientTreatmentPlanId1, string strComments, int nENSAccountId, int nPatientInsuranceId, int nPatientInsuranceId2,
                                            DateTime dtAdmissionDate,
                                            int nENSAccountId2, int nClaimFrequencyId1, int nClaimFrequencyId2, DateTime? dtProjectedIncomeDate, double? dProjectedIncomeAmount)
        {
            UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, bCalculateAwardPoints, bAwardPointsForInsuranceInvoices);

            // Resolves to the nine-argument Update overload near the end of the file.
            Update(nPatientBillId, strComments, nENSAccountId, nPatientInsuranceId, nPatientInsuranceId2, dtAdmissionDate,
                   nENSAccountId2, nClaimFrequencyId1, nClaimFrequencyId2);

            UpdatenPatientTreatmentPlanId1ById(nPatientBillId, nPatientTreatmentPlanId1);

            UpdateProjectedIncomeData(nPatientBillId, dtProjectedIncomeDate, dProjectedIncomeAmount);
        }

        /// <summary>
        /// Sets only PatientTreatmentPlanId1 on the bill; the dictionary keys match the placeholder
        /// text exactly, including its casing.
        /// </summary>
        void UpdatenPatientTreatmentPlanId1ById(int nPatientBillId, int nPatientTreatmentPlanId1)
        {
            string strQuery = @"UPDATE PatientBills SET PatientTreatmentPlanId1 = ?PatientTreatmentPlanId1 WHERE PatientBillId = ?PatientBillId";

            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "?PatientTreatmentPlanId1", nPatientTreatmentPlanId1 },
                { "?PatientBillId", nPatientBillId }
            };

            Client.Execute(strQuery, dictionary);
        }

        /// <summary>
        /// Merges diagnoses into the bill's eight slots without disturbing the ones already there.
        /// An input row is skipped when its code and ICD version already sit in any slot; otherwise
        /// it goes into the lowest empty slot. Once all eight are used, any remaining new codes are
        /// dropped without error. The input table must have Code, Version and Description columns.
        /// </summary>
        public void AddDiagnosesById(int nPatientBillId, DataTable dtDiagnoses)
        {
            // Read once up front and refreshed after each write, so later input rows see the slots
            // filled by earlier ones.
            DataRow drInvoiceDiagnoses = Client.PatientBills.GetDiagnosesById(nPatientBillId);

            foreach (DataRow drDiagnose in dtDiagnoses.Rows)
            {
                string strDiagnose = Convert.ToString(drDiagnose["Code"]);
                int nIcdVersion = Convert.ToInt32(drDiagnose["Version"]);

                // A match needs both the code and the version. For example, slot 2 holding a code
                // with version 9 does not block the same code with version 10.
                bool bDiagnoseFound = false;
                //Validate if the diagnose is repeated
                if (strDiagnose == Convert.ToString(drInvoiceDiagnoses["DiagCode1"]) && nIcdVersion == Convert.ToInt32(drInvoiceDiagnoses["DiagCode1IcdVersion"])
                    || strDiagnose == Convert.ToString(drInvoiceDiagnoses["DiagCode2"]) && nIcdVersion == Convert.ToInt32(drInvoiceDiagnoses["DiagCode2IcdVersion"])
                    || strDiagnose == Convert.ToString(drInvoiceDiagnoses["DiagCode3"]) && nIcdVersion == Convert.ToInt32(drInvoiceDiagnoses["DiagCode3IcdVersion"])
                    || strDiagnose == Convert.ToString(drInvoiceDiagnoses["DiagCode4"]) && nIcdVersion == Convert.ToInt32(drInvoiceDiagnoses["DiagCode4IcdVersion"])
                    || strDiagnose == Convert.ToString(drInvoiceDiagnoses["DiagCode5"]) && nIcdVersion == Convert.ToInt32(drInvoiceDiagnoses["DiagCode5IcdVersion"])
                    || strDiagnose == Convert.ToString(drInvoiceDiagnoses["DiagCode6"]) && nIcdVersion == Convert.ToInt32(drInvoiceDiagnoses["DiagCode6IcdVersion"])
                    || strDiagnose == Convert.ToString(drInvoiceDiagnoses["DiagCode7"]) && nIcdVersion == Convert.ToInt32(drInvoiceDiagnoses["DiagCode7IcdVersion"])
                    || strDiagnose == Convert.ToString(drInvoiceDiagnoses["DiagCode8"]) && nIcdVersion == Convert.ToInt32(drInvoiceDiagnoses["DiagCode8IcdVersion"]))
                    bDiagnoseFound = true;

                if (!bDiagnoseFound)
                {
                    //Validate if there is a empty index left
                    int nDiagCodeEmpty = Client.PatientBills.GetFirstDiagnosesIndexEmpty(drInvoiceDiagnoses);

                    // Zero means no slot is free, and the diagnosis is then skipped.
                    if (nDiagCodeEmpty >= 1)
                    {
                        string strDescription = Convert.ToString(drDiagnose["Description"]);
                        // The re-query that follows makes the next duplicate check include this
                        // code, so a code listed twice in the input is stored once.
                        Client.PatientBills.UpdateDiagnosesById(nPatientBillId, nDiagCodeEmpty, strDiagnose, strDescription, nIcdVersion);

                        //Re-Query the diagnoses
                        drInvoiceDiagnoses = Client.PatientBills.GetDiagnosesById(nPatientBillId);
                    }
                }
            }
        }
        /// <summary>
        /// Scans slots 1 through 8 and returns the first whose code, ICD version and description
        /// are all empty, or 0 when every slot holds something. A slot with a blank code but a
        /// nonzero version or a description counts as used. Example: with slots 1 to 3 filled and
        /// slot 4 blank, it returns 4 even if slot 6 is also blank.
        /// </summary>
        int GetFirstDiagnosesIndexEmpty(DataRow drInvoiceDiagnoses)
        {
            int nDiagCodesEmpty = 8;

            // The bound nDiagCodesEmpty + 1 makes the loop include index 8.
            for (int nDiagCodeIndex = 1; nDiagCodeIndex < nDiagCodesEmpty + 1; nDiagCodeIndex++)
            {
                // Column names are built from the index: index 4 gives DiagCode4,
                // DiagCode4IcdVersion and DiagCode4Description, the columns GetDiagnosesById
                // selects.
                if (Convert.ToString(drInvoiceDiagnoses["DiagCode" + nDiagCodeIndex.ToString()]) == ""
                    && Convert.ToInt32(drInvoiceDiagnoses["DiagCode" + nDiagCodeIndex.ToString() + "IcdVersion"]) == 0
                    && Convert.ToString(drInvoiceDiagnoses["DiagCode" + nDiagCodeIndex.ToString() + "Description"]) == "")
                {
                    return nDiagCodeIndex;
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns the 24 diagnosis columns of one bill in a single row, eight slots of code,
        /// version and description; the other methods here read this row by column name.
        /// </summary>
        public DataRow GetDiagnosesById(int nPatientBillId)
        {
            string strQuery = @"  SELECT 
                                diagcode1, diagcode2, diagcode3, diagcode4, 
                                diagcode5, diagcode6, diagcode7, diagcode8, 
                                diagCode1IcdVersion, diagCode2IcdVersion, diagCode3IcdVersion, diagCode4IcdVersion, 
                                diagCode5IcdVersion, diagCode6IcdVersion, diagCode7IcdVersion, diagCode8IcdVersion, 
                                diagCode1Description, diagCode2Description, diagCode3Description, diagCode4Description, 
                                diagCode5Description, diagCode6Description, diagCode7Description, diagCode8Description 
                            FROM PatientBills WHERE PatientBillId = ?PatientBillId;";

            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "?PatientBillId", nPatientBillId }
            };

            return Client.GetDataRow(strQuery, dictionary);
        }

        /// <summary>
        /// Writes one diagnosis slot. Column names cannot be bound as parameters, so they are
        /// spliced into the text from nDiagIndex while the values stay parameterized; because the
        /// index is an int, only digits enter the SQL text.
        /// </summary>
        public void UpdateDiagnosesById(int nPatientBillId, int nDiagIndex, string strDiagCode, string strDescription, int nIcdVersion)
        {
            string strDiagCodeField = "diagcode" + nDiagIndex.ToString();
            string strDiagCodeIcdVersionField = "diagCode" + nDiagIndex.ToString() + "IcdVersion";
            string strDiagCodeDescrField = "diagCode" + nDiagIndex.ToString() + "Description";

            string strQuery = @"UPDATE PatientBills SET ?diagcodeField = ?diagcode, ?IcdVersionField = ?IcdVersion, ?DescriptionField = ?Description WHERE PatientBillId = ?PatientBillId;";
            // Only the Field markers are replaced. ?diagcode is a prefix of ?diagcodeField, so the
            // markers must be gone from the text before execution, leaving ?diagcode to bind the
            // code value.
            strQuery = strQuery.Replace("?diagcodeField", strDiagCodeField);
            strQuery = strQuery.Replace("?IcdVersionField", strDiagCodeIcdVersionField);
            strQuery = strQuery.Replace("?DescriptionField", strDiagCodeDescrField);

            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "?diagcode", strDiagCode },
                { "?IcdVersion", nIcdVersion },
                { "?Description", strDescription },
                { "?PatientBillId", nPatientBillId }
            };

            Client.Execute(strQuery, dictionary);
        }

        /// <summary>
        /// Replaces all diagnoses with the rows of dtDiagnoses in order, row i going to slot i+1,
        /// after blanking all eight slots. A null or empty table leaves the bill with no diagnoses.
        /// The slot contents from before the change go to UpdateInvoiceProceduresRelatedDiagnoses
        /// at the end.
        /// </summary>
        public void UpdateDiagnosesById(int nPatientBillId, DataTable dtDiagnoses)
        {
            // Must be read before ClearDiagnosesById; afterwards the slots are already blank.
            DataRow drInvoiceDiagnoses = Client.PatientBills.GetDiagnosesById(nPatientBillId);

            Client.PatientBills.ClearDiagnosesById(nPatientBillId);

            if (dtDiagnoses != null && dtDiagnoses.Rows.Count > 0)
            {
                for (int i = 0; i < dtDiagnoses.Rows.Count; i++)
                {
                    DataRow drDiagnose = dtDiagnoses.Rows[i];

                    Client.PatientBills.UpdateDiagnosesById(nPatientBillId, i + 1,
                        Convert.ToString(drDiagnose["Code"]), Convert.ToString(drDiagnose["Description"]), Convert.ToInt32(drDiagnose["Version"]));
                }
            }

            // Receives the pre-change row, not the new diagnoses, along with the bill id.
            Client.PatientChargeDetail.UpdateInvoiceProceduresRelatedDiagnoses(nPatientBillId, drInvoiceDiagnoses);
        }

        /// <summary>
        /// Resets all eight slots to the empty state GetFirstDiagnosesIndexEmpty looks for: blank
        /// code, version 0 and blank description.
        /// </summary>
        void ClearDiagnosesById(int nPatientBillId)
        {
            string strQuery = @"UPDATE PatientBills SET 

                            diagcode1 = '', 
                            diagCode1IcdVersion = 0, 
                            diagCode1Description = '', 

                            diagcode2 = '', 
                            diagCode2IcdVersion = 0, 
                            diagCode2Description = '', 

                            diagcode3 = '', 
                            diagCode3IcdVersion = 0, 
                            diagCode3Description = '', 

                            diagcode4 = '', 
                            diagCode4IcdVersion = 0, 
                            diagCode4Description = '', 

                            diagcode5 = '', 
                            diagCode5IcdVersion = 0, 
                            diagCode5Description = '', 

                            diagcode6 = '', 
                            diagCode6IcdVersion = 0, 
                            diagCode6Description = '', 

                            diagcode7 = '', 
                            diagCode7IcdVersion = 0, 
                            diagCode7Description = '', 

                            diagcode8 = '', 
                            diagCode8IcdVersion = 0, 
                            diagCode8Description = ''

                        WHERE PatientBillId = ?PatientBillId";

            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "?PatientBillId", nPatientBillId }
            };

            Client.Execute(strQuery, dictionary);
        }

        /// <summary>
        /// Maps the given diagnoses to flags for the slots that now hold them, matching on both
        /// code and ICD version. Because the checks form an else-if chain, each input row sets at
        /// most one flag, for the lowest matching slot. Example: inputs matching slots 2 and 5 give
        /// Diag2 | Diag5, and no match at all gives 0.
        /// </summary>
        public DiagCodeBitFlag GetDiagCodeBitFlag(int nPatientBillId, DataTable dtDiagnosesToFind)
        {
            DiagCodeBitFlag eDiagCodeBitFlag = 0;

            // The bill's slots are read once; the input rows are compared against this single
            // snapshot.
            DataRow drInvoice = Client.PatientBills.GetDiagnosesById(nPatientBillId);

            foreach (DataRow drDiagnose in dtDiagnosesToFind.Rows)
            {
                string strDiagCode = Convert.ToString(drDiagnose["Code"]);
                int nIcdVersion = Convert.ToInt32(drDiagnose["Version"]);

                if (strDiagCode == Convert.ToString(drInvoice["DiagCode1"]) && nIcdVersion == Convert.ToInt32(drInvoice["DiagCode1IcdVersion"]))
                {
                    eDiagCodeBitFlag = eDiagCodeBitFlag | DiagCodeBitFlag.Diag1;
                }
                else if (strDiagCode == Convert.ToString(drInvoice["DiagCode2"]) && nIcdVersion == Convert.ToInt32(drInvoice["DiagCode2IcdVersion"]))
                {
                    eDiagCodeBitFlag = eDiagCodeBitFlag | DiagCodeBitFlag.Diag2;
                }
                else if (strDiagCode == Convert.ToString(drInvoice["DiagCode3"]) && nIcdVersion == Convert.ToInt32(drInvoice["DiagCode3IcdVersion"]))
                {
                    eDiagCodeBitFlag = eDiagCodeBitFlag | DiagCodeBitFlag.Diag3;
                }
                else if (strDiagCode == Convert.ToString(drInvoice["DiagCode4"]) && nIcdVersion == Convert.ToInt32(drInvoice["DiagCode4IcdVersion"]))
                {
                    eDiagCodeBitFlag = eDiagCodeBitFlag | DiagCodeBitFlag.Diag4;
                }
                else if (strDiagCode == Convert.ToString(drInvoice["DiagCode5"]) && nIcdVersion == Convert.ToInt32(drInvoice["DiagCode5IcdVersion"]))
                {
                    eDiagCodeBitFlag = eDiagCodeBitFlag | DiagCodeBitFlag.Diag5;
                }
                else if (strDiagCode == Convert.ToString(drInvoice["DiagCode6"]) && nIcdVersion == Convert.ToInt32(drInvoice["DiagCode6IcdVersion"]))
                {
                    eDiagCodeBitFlag = eDiagCodeBitFlag | DiagCodeBitFlag.Diag6;
                }
                else if (strDiagCode == Convert.ToString(drInvoice["DiagCode7"]) && nIcdVersion == Convert.ToInt32(drInvoice["DiagCode7IcdVersion"]))
                {
                    eDiagCodeBitFlag = eDiagCodeBitFlag | DiagCodeBitFlag.Diag7;
                }
                else if (strDiagCode == Convert.ToString(drInvoice["DiagCode8"]) && nIcdVersion == Convert.ToInt32(drInvoice["DiagCode8IcdVersion"]))
                {
                    eDiagCodeBitFlag = eDiagCodeBitFlag | DiagCodeBitFlag.Diag8;
                }
            }

            return eDiagCodeBitFlag;
        }

        /// <summary>
        /// Writes only comments, ENS accounts, insurances, admission date and claim frequencies.
        /// UpdateLockedPatientBill calls it, and like the other short writers it triggers no
        /// recalculation.
        /// </summary>
        public void Update(int nPatientBillId, string strComments,
             int nENSAccountId, int nPatientInsuranceId, int nPatientInsuranceId2, DateTime dtAdmissionDate,
             int nENSAccountId2, int nClaimFrequencyId1, int nClaimFrequencyId2)
        {

            string strQuery = @"
                    UPDATE patientbills SET
                        comments = ?comments,
                        ENSAccountId = ?ENSAccountId,
                        PatientInsuranceId = ?PatientInsuranceId,
                        PatientInsuranceId2 = ?PatientInsuranceId2,
                        AdmissionDate = ?AdmissionDate,
                        ENSAccountId2 = ?ENSAccountId2, 
                        ClaimFrequencyId1 = ?ClaimFrequencyId1, 
                        ClaimFrequencyId2 = ?ClaimFrequencyId2 
                    WHERE patientbillid = ?patientbillid;";

            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "?comments", strComments },
                { "?ENSAccountId", nENSAccountId },
                { "?PatientInsuranceId", nPatientInsuranceId },
                { "?PatientInsuranceId2", nPatientInsuranceId2 },
                { "?AdmissionDate", dtAdmissionDate },
                { "?ENSAccountId2", nENSAccountId2 },
                { "?ClaimFrequencyId1", nClaimFrequencyId1 },
                { "?ClaimFrequencyId2", nClaimFrequencyId2 },
                { "?patientbillid", nPatientBillId }
            };

            Client.Execute(strQuery, dictionary);
        }

        /// <summary>
        /// Stores the quote id on the bill; no other column of the bill or its charges changes.
        /// </summary>
        public void UpdatePatientQuoteIdById(int nPatientBillId, int nPatientQuoteId)
        {
            string strQuery = @"UPDATE patientbills SET PatientQuoteId = ?PatientQuoteId WHERE patientbillid = ?patientbillid;";

            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "?PatientQuoteId", nPatientQuoteId },
                { "?patientbillid", nPatientBillId }
            };

            Client.Execute(strQuery, dictionary);
        }

        /// <summary>
        /// Overwrites every claim detail column of the bill in one statement, so callers must pass
        /// the current values of fields they mean to keep. Every parameter is written as given,
        /// including all date fields.
        /// </summary>
        public void UpdateClaimDetails(int nPatientBillId, bool EmergencyBasis, int PatientPrecertificationId,
                               bool AcceptAssignment, bool HappenedAtWork, DateTime HappenedAtWorkDate,
                               int CProblemId, bool AccidentAuto, int AccidentAutoStateId,
                               bool AccidentOther, int ReferringProviderCOtherProviderId, int AttendingPhysicianCOtherProviderId, 
                               int OrderingPhysicianCOtherProviderId, int UsePhysicianForCMS1500, DateTime AccidentDate, 
                               bool bOutsideLab, double dOutsideLabCharges, DateTime dtHospitalizationDateFrom, DateTime dtHospitalizationDateTo,
                               bool bHospitalization, bool bForTrackingPurposesOnly)
        {

            string strQuery = @"
                        UPDATE patientbills SET
                            EmergencyBasis = ?EmergencyBasis,
                            PatientPrecertificationId = ?PatientPrecertificationId,
                            AcceptAssignment = ?AcceptAssignment,
                            HappenedAtWork = ?HappenedAtWork,
                            HappenedAtWorkDate = ?HappenedAtWorkDate,
                            CProblemId = ?CProblemId,
                            AccidentAuto = ?AccidentAuto,
                            AccidentAutoStateId = ?AccidentAutoStateId,
                            AccidentOther = ?AccidentOther,
                            ReferringProviderCOtherProviderId = ?ReferringProviderCOtherProviderId,
                            AttendingPhysicianCOtherProviderId = ?AttendingPhysicianCOtherProviderId,
                            OrderingPhysicianCOtherProviderId = ?OrderingPhysicianCOtherProviderId,
                            UsePhysicianForCMS1500 = ?UsePhysicianForCMS1500,
                            AccidentDate = ?AccidentDate,
                            OutsideLab = ?OutsideLab,
                            OutsideLabCharges = ?OutsideLabCharges,
                            HospitalizationDateFrom = ?HospitalizationDateFrom,
                            HospitalizationDateTo = ?HospitalizationDateTo,
                            Hospitalization = ?Hospitalization,
                            ForTrackingPurposesOnly = ?ForTrackingPurposesOnly
                        WHERE patientbillid = ?patientbillid;";

            // Keys mirror the column names; bOutsideLab, dOutsideLabCharges, the hospitalization
            // values and bForTrackingPurposesOnly bind to columns named without their prefixes.
            Dictionary<string, object> dictionary = new Dictionary<string, object>
            {
                { "?EmergencyBasis", EmergencyBasis },
                { "?PatientPrecertificationId", PatientPrecertificationId },
                { "?AcceptAssignment", AcceptAssignment },
                { "?HappenedAtWork", HappenedAtWork },
                { "?HappenedAtWorkDate", HappenedAtWorkDate },
                { "?CProblemId", CProblemId },
                { "?AccidentAuto", AccidentAuto },
                { "?AccidentAutoStateId", AccidentAutoStateId },
                { "?AccidentOther", AccidentOther },
                { "?ReferringProviderCOtherProviderId", ReferringProviderCOtherProviderId },
                { "?AttendingPhysicianCOtherProviderId", AttendingPhysicianCOtherProviderId },
                { "?OrderingPhysicianCOtherProviderId", OrderingPhysicianCOtherProviderId },
                { "?UsePhysicianForCMS1500", UsePhysicianForCMS1500 },
                { "?AccidentDate", AccidentDate },
                { "?OutsideLab", bOutsideLab },
                { "?OutsideLabCharges", dOutsideLabCharges },
                { "?HospitalizationDateFrom", dtHospitalizationDateFrom },
                { "?HospitalizationDateTo", dtHospitalizationDateTo },
                { "?Hospitalization", bHospitalization },
                { "?ForTrackingPurposesOnly", bForTrackingPurposesOnly },
                { "?patientbillid", nPatientBillId }
            };

            Client.Execute(strQuery, dictionary);
        }
    }
}
