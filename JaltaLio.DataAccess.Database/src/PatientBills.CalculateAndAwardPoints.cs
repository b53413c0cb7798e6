/*
 * Creates patient invoices, recalculates their charges and totals, and keeps the loyalty award
 * points tied to each invoice up to date, including points given to the patient who referred the
 * invoice's patient. InsertFromBilling and the long Insert both resolve provider and facility ids,
 * hand the row creation to the lower-level Insert overload, and then fill in details. Insert goes
 * on to add charges by invoice type and ends with Calculate. Calculate reprices and retaxes
 * charges, rebuilds totals and then updates the paid total, passing on its award-point flags.
 * UpdatePatientBillAwardPoints settles the referral row first, then the membership points, then
 * recomputes the patient's own points row from global settings and the invoice's charges.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// PatientBills class.  Represents all bills for a patient.  A patient bill is the ownership of a <see cref="PatientTreatmentPlans" />.
    /// </summary>
    public partial class PatientBills : DataAccessObject, IPatientBills
    {

        /// <summary>
        /// Inserts credit card invoice from billing.
        /// </summary>
        /// <staticId>InsertAndCalculate</staticId>
        /// <currentName>InsertFromBilling</currentName>
        /// <param name="nPatientId"></param>
        /// <param name="dtInvoiceDate"></param>
        /// <param name="nInvoiceType"></param>
        /// <param name="nServiceFacilityId"></param>
        /// <param name="strProvider"></param>
        /// <param name="invoiceName"></param>
        /// <returns>The Identity value for the inserted PatientBill</returns>
        public int InsertFromBilling(int nPatientId, DateTime dtInvoiceDate, int nInvoiceType, int nServiceFacilityId, string strProvider, string invoiceName = "", int providerId = 0)
        {
            //'Static Columns
            int nProviderId = providerId;
            int nLocationId = 0;
            int nFacilityId;
            int nProductFacilityId;
            int nPatientBillId;

            // The bill needs a name before its id exists. With no caller name, the placeholder
            // "Invoice #" is stored first and replaced once the id is known.
            string strBillName = string.IsNullOrEmpty(invoiceName) ? "Invoice #" : invoiceName;

            // The provider is resolved in order. An explicit id above zero wins. Otherwise the
            // provider name is looked up, and only if that also gives no positive id does the
            // quote lookup below decide.
            if (nProviderId <= 0 && !string.IsNullOrEmpty(strProvider))
            {
                nProviderId = Client.Providers.GetIdByName(strProvider);
            }

            if (nProviderId <= 0)
            {
                // Falls back to the provider that GetPatientBillQuoteProviderAndFacility picks for
                // this patient and invoice date, with no appointment (0). Only the provider id
                // from this call is used later in the method.
                GetPatientBillQuoteProviderAndFacility(nPatientId, dtInvoiceDate, 0, out nProviderId, out nFacilityId, out nProductFacilityId);

            }

            // The service facility also becomes the bill's product location, but only when its row
            // exists and its Inventory column is true. Otherwise the location stays 0.
            System.Data.DataRow drFacility = Client.ServiceFacilities.GetDisabledInventoryById(nServiceFacilityId);

            if (drFacility != null && Convert.ToBoolean(drFacility["Inventory"]))
            {
                nLocationId = nServiceFacilityId;
            }

            // Goes through the same Insert overload as the long Insert below, comparing argument
            // slots. nLocationId sits where that method passes the product location. The service
            // facility sits where it passes the location. The logged-in user fills the seller
            // slot. Insurance, treatment plan, recovery facility, nurse and secondary insurance
            // are all 0, and the diagnosis list is empty.
            nPatientBillId = Insert(nPatientId, strBillName, dtInvoiceDate, -1, nLocationId, nProviderId, nInvoiceType, nServiceFacilityId, -1, 0, 0, 0, 0, Client.LoggedUserId, 0, new List<ICD9cm.Diagnosis>(), PatientBillsCreatedSource.InsertFromBilling);

            // Only a default-named bill is renamed. For example, a new id of 1234 yields "Invoice
            // #1234", written by a second UPDATE right after the insert.
            if (string.IsNullOrEmpty(invoiceName))
            {
                strBillName = $"Invoice #{nPatientBillId}";
                UpdateBillName(nPatientBillId, strBillName);
            }
            return nPatientBillId;
        }

        /// <summary>
        /// Overwrites BillName for a single bill through a parameterized UPDATE. It is used only
        /// after the bill row already exists.
        /// </summary>
        private void UpdateBillName(int nPatientBillId, string strBillName)
        {
            const string strSql = "UPDATE PatientBills SET BillName = ?BillName WHERE PatientBillId = ?PatientBillId";
            Dictionary<string, object> DicPars = new Dictionary<string, object>
            {
                { "?BillName", strBillName },
                { "?PatientBillId", nPatientBillId }
            };
            Client.Execute(strSql, DicPars);
        }





        /// <summary>
        /// Insert
        /// </summary>
        /// <staticId>InsertAllToCalc</staticId>
        /// <currentName>Insert</currentName>
        /// <param name="nPatientId"></param>
        /// <param name="dtInvoiceDate"></param>
        /// <param name="strInvoiceName"></param>
        /// <param name="nInvoiceType"></param>
        /// <param name="nSalesPackageId"></param>
        /// <param name="nPatientTreatmentPlanId"></param>
        /// <param name="nSellerId"></param>
        /// <param name="nPatientAppointmentId"></param>
        /// <param name="bAwardPointsForInsuranceInvoices"></param>
        /// <param name="bAddPromotionalDiscounts"></param>
        /// <param name="strComputerName"></param>
        /// <param name="strComputerUserName"></param>
        /// <param name="bAddGiftCard"></param>
        /// <param name="strGiftCardId"></param>
        /// <param name="dGiftCardAmount"></param>
        /// <param name="nGiftCardFor"></param>
        /// <param name="nProviderId"></param>
        /// <param name="nLocationId"></param>
        /// <param name="nProductLocationId"></param>
        /// <param name="bImportProcedures"></param>
        /// <param name="bImportDiagnosis"></param>
        /// <param name="dtImportProceduresDiagnosisStartDate"></param>
        /// <param name="dtImportProceduresDiagnosisEndDate"></param>
        /// <param name="nMembershipPlanId"></param>
        /// <param name="dtMembershipStartDate"></param>
        /// <param name="eMembershipPlanPaymentPlan"></param>
        /// <param name="nMembershipNumber"></param>
        /// <param name="nMembershipTotalNumber"></param>
        /// <param name="nMembershipChargeMonthDay"></param>
        /// <param name="nFromPatientMembershipPlanId"></param>
        /// <returns></returns>
        public int Insert(int nPatientId, DateTime dtInvoiceDate, string strInvoiceName, int nInvoiceType, int nSalesPackageId, int nPatientTreatmentPlanId, int nSellerId, int nPatientAppointmentId, bool bAwardPointsForInsuranceInvoices, bool bAddPromotionalDiscounts, string strComputerName, string strComputerUserName, bool bAddGiftCard, string strGiftCardId, double dGiftCardAmount, int nGiftCardFor, int? nProviderId = default, int? nLocationId = default, int? nProductLocationId = default, bool bImportProcedures = false, bool bImportDiagnosis = false, DateTime? dtImportProceduresDiagnosisStartDate = default, DateTime? dtImportProceduresDiagnosisEndDate = default, int? nMembershipPlanId = default, DateTime? dtMembershipStartDate = default, int? eMembershipPlanPaymentPlan = default, int? nMembershipNumber = default, int? nMembershipTotalNumber = default, int? nMembershipChargeMonthDay = default, int? nFromPatientMembershipPlanId = default)
        {
            List<ICD9cm.Diagnosis> DR;
            int nPatientCOtherProviderId;
            int nAccountUsed;
            DataRow dr;
            int nRecoveryFacilityId;
            int nNurseId;
            int nPatientInsIdForCQuote;
            int nPatientBillId;
            int nPlaceOfServiceVal;
            bool bOutsideLab;
            double dOutsideLabCharges;
            int nMedicaidAgencyId;
            int nMedicareFeeScheduleId;
            int nSalesPackageCreatedUserId;

            // Any of the three ids left null is filled from one quote lookup keyed by patient,
            // invoice date and appointment. Ids the caller supplied, including 0 or -1, are kept
            // as given. If all three are supplied, the lookup is skipped.
            if (!nProviderId.HasValue || !nLocationId.HasValue || !nProductLocationId.HasValue)
            {
                int nQuoteProviderId = -1;
                int nQuoteFacilityId = -1;
                int nQuoteProductFacilityId = -1;
                Client.PatientBills.GetPatientBillQuoteProviderAndFacility(nPatientId, dtInvoiceDate, nPatientAppointmentId, out nQuoteProviderId, out nQuoteFacilityId, out nQuoteProductFacilityId);
                if (!nProviderId.HasValue)
                {
                    nProviderId = nQuoteProviderId;
                }
                if (!nLocationId.HasValue)
                {
                    nLocationId = nQuoteFacilityId;
                }
                if (!nProductLocationId.HasValue)
                {
                    nProductLocationId = nQuoteProductFacilityId;
                }
            }


            // The diagnosis list starts empty, so the Insert call always receives a list. It is
            // filled only when diagnoses are imported.
            DR = new List<ICD9cm.Diagnosis>();
            if (bImportDiagnosis)
            {
                // The import dates are nullable, and .Value throws InvalidOperationException when
                // either is null. Callers asking for diagnosis or procedure import must supply
                // both dates.
                DR = Client.ClinicalDiagnoses.GetToImport(nPatientId, dtImportProceduresDiagnosisStartDate.Value, dtImportProceduresDiagnosisEndDate.Value);
            }

            // The patient's primary default insurance id. It is passed to Insert and is also used
            // later to decide whether fees are looked up as Medicaid.
            nPatientCOtherProviderId = Client.PatientInsurance.GetPrimaryDefautlIdByPatientId(nPatientId);




            // Recovery facility and nurse come from the linked treatment plan. They stay 0 when no
            // plan row is found, for example when the plan id is 0 or -1.
            nRecoveryFacilityId = 0;
            nNurseId = 0;
            dr = Client.PatientTreatmentPlans.GetById(nPatientTreatmentPlanId);
            if (dr != null)
            {
                nRecoveryFacilityId = System.Convert.ToInt32(dr["recoveryfacilityid"]);
                nNurseId = System.Convert.ToInt32(dr["nurseid"]);
            }

            // The secondary default insurance id goes into Insert's second-insurance slot.
            nPatientInsIdForCQuote = Client.PatientInsurance.GetSecondaryDefautlIdByPatientId(nPatientId);
            // After the resolution above, nProductLocationId is never null. Its value becomes the
            // product-location argument.
            nAccountUsed = nProductLocationId.Value;

            // The bill row is created here, and every later step is keyed on nPatientBillId.
            // Charges, claim details and membership data therefore only get added after the row
            // exists.
            nPatientBillId = Insert(nPatientId, strInvoiceName, dtInvoiceDate, -1, nAccountUsed, nProviderId.Value, nInvoiceType, nLocationId.Value, -1, nPatientCOtherProviderId, nPatientTreatmentPlanId, nRecoveryFacilityId, nNurseId, nSellerId, nPatientInsIdForCQuote, DR, PatientBillsCreatedSource.Insert);

            // Defaults used when the service facility row is missing. Place of service -1 then
            // feeds the insurance place-of-service code lookup and the price lookup below.
            nPlaceOfServiceVal = -1;
            bOutsideLab = false;
            dOutsideLabCharges = 0;
            nMedicaidAgencyId = 0;
            nMedicareFeeScheduleId = 0;

            // The location facility supplies place of service, outside-lab settings and the
            // Medicaid agency and Medicare fee schedule used for insurance fee lookups.
            DataRow drService = Client.ServiceFacilities.GetById(nLocationId.Value);
            if (drService != null)
            {
                nPlaceOfServiceVal = System.Convert.ToInt32(drService["PlaceOfServiceId"]);
                bOutsideLab = System.Convert.ToBoolean(drService["OutsideLab"]);
                dOutsideLabCharges = System.Convert.ToDouble(drService["OutsideLabCharges"]);
                nMedicaidAgencyId = System.Convert.ToInt32(drService["MedicaidAgencyId"]);
                nMedicareFeeScheduleId = System.Convert.ToInt32(drService["MedicareFeeScheduleId"]);
            }

            // Claim details start with the outside-lab values from the facility. The invoice date
            // is passed for both date arguments.
            UpdateClaimDetails(nPatientBillId, false, bOutsideLab, dOutsideLabCharges, dtInvoiceDate, dtInvoiceDate, false);

            // A grouped sales package record is always inserted, even when nSalesPackageId is not
            // positive. Its returned id is what CopyFromSalesPackageDetails takes as the
            // package-created user id.
            nSalesPackageCreatedUserId = Client.GroupedSalesPackages.Insert(nPatientBillId, nSalesPackageId, 0);

            // Stays null unless package charges are copied. The promotional-discount step further
            // down checks for null before using it.
            List<int> pcdToUpdate = null;
            if (nSalesPackageId > 0)
            {
                // A missing membership-plan source is sent to the copy as 0.
                if (!(nFromPatientMembershipPlanId.HasValue))
                    nFromPatientMembershipPlanId = 0;
                // Copies the package's detail lines into the bill as charges and returns the ids
                // of the created or changed charge rows, which are later given to the promotional
                // discounts.
                pcdToUpdate = Client.PatientChargeDetail.CopyFromSalesPackageDetails(nPatientBillId, BillQuoteFlags.Bill, nSalesPackageId, nSalesPackageCreatedUserId, true, false, dtInvoiceDate, nFromPatientMembershipPlanId.Value, 1, false, null);
            }

            // Only one branch runs per invoice. A gift card line is added only when the type is
            // GiftCard and bAddGiftCard is set. Insurance types get procedure import and fee
            // repricing, and Membership invoices get a membership plan attached.
            if ((nInvoiceType == InvoiceTypes.GiftCard) & bAddGiftCard)
            {
                Client.PatientChargeDetail.InsertGiftCard(nPatientBillId, dtInvoiceDate, strGiftCardId, dGiftCardAmount, nGiftCardFor);
            }
            else if (nInvoiceType == InvoiceTypes.Insurance || nInvoiceType == InvoiceTypes.InsuranceInstitutional)
            {
                // Clinical procedures in the date range become procedure charges. Diagnoses are
                // linked to those CPT charges only when both import flags are set.
                if (bImportProcedures)
                {
                    Client.PatientChargeDetail.CopyFromClinicalProcedures(nPatientId, dtImportProceduresDiagnosisStartDate.Value, dtImportProceduresDiagnosisEndDate.Value, nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Procedure);
                    if (bImportDiagnosis)
                    {
                        UpdateCPTsRelationsICD9(nPatientId, nPatientBillId, dtImportProceduresDiagnosisStartDate.Value, dtImportProceduresDiagnosisEndDate.Value, DR);
                    }
                }


                // The place-of-service code is looked up once. It selects the fee column for every
                // procedure charge on the bill.
                string strInsuranceCodeByPaceOfServiceId =
                    Client.ListPlaceOfServices.GetCodeById(nPlaceOfServiceVal);
                // Goes through every procedure charge now on the bill, both the imported ones and
                // those copied from a sales package. Columns are read by position: charge id,
                // carrier bill code, code type.
                DataTable drProceduresToAdd = Client.PatientChargeDetail.GetProcedureCodesByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill).Tables[0];
                foreach (DataRow drRow in drProceduresToAdd.Rows)
                {
                    int nPatientChargeDetailId = Convert.ToInt32(drRow[0].ToString());
                    string strCarrierBillCode = drRow[1].ToString();
                    string strCarrierCodeType = drRow[2].ToString();

                    // Find if the Carrier of the Patient is Medicaid
                    bool medicaId = JaltaLio.DataAccess.PatientInsurance.IsMedicaId(Client.PatientInsurance, nPatientCOtherProviderId);

                    double dFee = 0.0;
                    bool isIndicator = false;
                    bool isPercentage = false;
                    double dMultiplier = 0.0;


                    // The base fee depends on code, code type, place of service, Medicaid agency,
                    // Medicare fee schedule and whether the primary carrier is Medicaid.
                    double fee = Client.Cpt.GetFee(strCarrierBillCode, strCarrierCodeType, strInsuranceCodeByPaceOfServiceId, nMedicaidAgencyId, nMedicareFeeScheduleId, medicaId);

                    // The provider/location price rules turn the base fee into the final price and
                    // a multiplier. All three out values are stored on the charge together with
                    // the base fee.
                    Client.BillingPrice.GetProcedureCodePrice(strCarrierBillCode, nProviderId.Value, nLocationId.Value, nPlaceOfServiceVal, fee, out dFee, out isIndicator, out isPercentage, out dMultiplier);

                    Client.PatientChargeDetail.UpdateMultiplierMedicareFeeById(nPatientChargeDetailId, dMultiplier, fee, dFee);
                }
            }
            else if (nInvoiceType == InvoiceTypes.Membership)
            {
                // Every membership argument is read with .Value. A Membership invoice therefore
                // needs plan id, start date, payment plan, number, total number and charge month
                // day, or an InvalidOperationException is thrown.
                Client.PatientMembershipPlans.InsertToPatient(nPatientId,
                                                             BillQuoteFlags.Bill, nPatientBillId, nSellerId, nProviderId.Value, nLocationId.Value,
                                                             dtMembershipStartDate.Value, nMembershipNumber.Value,
                                                             nMembershipTotalNumber.Value, nMembershipPlanId.Value,
                                                             (MembershipPlanPaymentPlan)eMembershipPlanPaymentPlan.Value, nMembershipChargeMonthDay.Value,
                                                             true, bAwardPointsForInsuranceInvoices);
            }

            // Discounts apply only to charges that came from a sales package. Gift card, imported
            // procedure and membership charges are not passed here.
            if (bAddPromotionalDiscounts && pcdToUpdate != null && pcdToUpdate.Count > 0)
            {
                Client.PromotionalDiscounts.AddQuoteInvoicePromotionalDiscounts(BillQuoteFlags.Bill, nPatientBillId, pcdToUpdate);
            }

            // Runs the full recalculation with every fee and tax reset flag off. Only the
            // projected-income update and award-point calculation are switched on, so prices set
            // above are kept.
            Client.PatientBills.Calculate(nPatientBillId, false, false, false, false, false, false, false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);

            return nPatientBillId;
        }


        /// <summary>
        /// Calculates totals for the BillTotalsatPatientBill table. 
        /// </summary>
        /// <staticId>PatientBills_Calculate</staticId>
        /// <currentName>Calculate</currentName>
        /// <param name="nPatientBillId"></param>
        /// <param name="orFees"></param>
        /// <param name="anesthesiaFees"></param>
        /// <param name="assistantFees"></param>
        /// <param name="recoveryFees"></param>
        /// <param name="resetProcedureTaxes"></param>
        /// <param name="resetProductTaxes"></param>
        /// <param name="resetOrTaxes"></param>
        /// <param name="resetRecoveryTaxes"></param>
        /// <param name="bResetPrice"></param>
        /// <param name="bUpdateInvoiceProjectedIncomeData"></param>
        /// <param name="bCalculateAwardPoints"></param>
        /// <param name="bAwardPointsForInsuranceInvoices"></param>
        public void Calculate(int nPatientBillId, bool orFees, bool anesthesiaFees, bool assistantFees, bool recoveryFees, bool resetProcedureTaxes, bool resetProductTaxes, bool resetOrTaxes, bool resetRecoveryTaxes, bool bResetPrice, bool bUpdateInvoiceProjectedIncomeData, bool bCalculateAwardPoints, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            // These defaults are used if the bill row is missing. Invoice type -1 then takes the
            // non-insurance branch with a 1900-01-01 bill date and -1 ids.
            int nPatientId = 0;
            DateTime dtBillDate = new DateTime(1900, 1, 1);
            int nInvoiceType = -1;
            int nProviderId = -1;
            int nProcFacilityId = -1;
            int nRecoveryFacilityId = -1;
            int nNurseId = -1;
            int nIncomeFacilityId = -1;
            int nRecoveryFacilityNights = 0;
            // All ids and dates used below are read from the stored bill, not from the caller.
            // Edits to the bill row must be saved before Calculate runs.
            DataRow drBill = Client.PatientBills.GetById(nPatientBillId);
            if (drBill != null)
            {
                nPatientId = Convert.ToInt32(drBill["patientid"]);
                dtBillDate = Convert.ToDateTime(drBill["billdate"]);
                nInvoiceType = Convert.ToInt32(drBill["InvoiceType"]);
                nProviderId = Convert.ToInt32(drBill["providerid"]);
                nProcFacilityId = Convert.ToInt32(drBill["procfacilityid"]);
                nRecoveryFacilityId = Convert.ToInt32(drBill["recoveryfacilityid"]);
                nNurseId = Convert.ToInt32(drBill["nurseid"]);
                nIncomeFacilityId = Convert.ToInt32(drBill["IncomeFacilityId"]);
                nRecoveryFacilityNights = Convert.ToInt32(drBill["recoveryfacilitynights"]);
            }

            // For insurance invoices only procedure costs are refreshed. The fee, price and tax
            // steps in the else branch never touch them.
            if (nInvoiceType == InvoiceTypes.Insurance || nInvoiceType == InvoiceTypes.InsuranceInstitutional)
            {
                Client.PatientChargeDetail.UpdateProcedureCostsByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);
            }
            else
            {

                // Runs on every non-insurance recalculation, before any repricing.
                Client.PatientChargeDetail.UpdateDontPrintByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Product);

                // Procedure prices are reset against the bill's provider and income facility only
                // when asked. The same flag is passed into the OR and anesthesia updates.
                if (bResetPrice)
                {
                    Client.PatientChargeDetail.UpdatePrice(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Procedure, nProviderId, nIncomeFacilityId);
                }

                // Fee charges are rebuilt in a fixed order: OR, anesthesia, assistant, recovery.
                // Each call also receives the other charge types. Assistant fees use the nurse id,
                // and recovery fees use the recovery facility and its number of nights.
                if (orFees)
                {
                    Client.PatientChargeDetail.UpdateORCost(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Procedure, ChargeTypes.ORFee, nProviderId, nProcFacilityId, bResetPrice, dtBillDate, ChargeTypes.Anesthesia, ChargeTypes.Product, nPatientId, 3, strComputerName, strComputerUserName);
                }

                if (anesthesiaFees)
                {
                    Client.PatientChargeDetail.UpdateAnesthesiaCost(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Procedure, ChargeTypes.Anesthesia, nProviderId, nProcFacilityId, bResetPrice, dtBillDate, ChargeTypes.ORFee, ChargeTypes.Product, nPatientId, 3, strComputerName, strComputerUserName);
                }

                if (assistantFees)
                {
                    Client.PatientChargeDetail.UpdateAssistantCost(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Procedure, ChargeTypes.Assistant, nProviderId, nProcFacilityId, nNurseId, dtBillDate, ChargeTypes.ORFee, ChargeTypes.Anesthesia, ChargeTypes.Product, nPatientId, 3, strComputerName, strComputerUserName);
                }

                if (recoveryFees)
                {
                    Client.PatientChargeDetail.UpdateRecoveryCost(nPatientBillId, BillQuoteFlags.Bill, ChargeTypes.Procedure, ChargeTypes.Recovery, nProviderId, nRecoveryFacilityId, nRecoveryFacilityNights, dtBillDate, ChargeTypes.ORFee, ChargeTypes.Anesthesia, ChargeTypes.Product, nPatientId, 3, strComputerName, strComputerUserName);
                }

                // Gift card invoices always carry zero tax.
                if (nInvoiceType == InvoiceTypes.GiftCard)
                {
                    Client.PatientChargeDetail.UpdateTaxesToZeroByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);
                }
                else
                {
                    // The four reset flags choose which charge groups get their tax recomputed.
                    // All six charge types are passed so each can be taxed by its own rule.
                    Client.PatientChargeDetail.UpdateTaxesByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill, resetProcedureTaxes, resetProductTaxes, resetOrTaxes, resetRecoveryTaxes, ChargeTypes.Procedure, ChargeTypes.Product, ChargeTypes.ORFee, ChargeTypes.Anesthesia, ChargeTypes.Assistant, ChargeTypes.Recovery);
                }
            }
            // The order matters. Charge totals are rebuilt first, bill totals are built from them,
            // and then the paid total and balance are updated. The award-point flags travel with
            // that last step.
            Client.PatientChargeTotals.UpdateByPatientBillQuoteId(nPatientBillId, BillQuoteFlags.Bill);
            Client.PatientBills.UpdateTotals(nPatientBillId, BillQuoteFlags.Bill);
            Client.PatientBills.UpdateTotalPaidById(nPatientBillId, nPatientId, BillQuoteFlags.Bill, bCalculateAwardPoints, bAwardPointsForInsuranceInvoices);

            // Projected income is refreshed last, after totals are final, and only on request.
            if (bUpdateInvoiceProjectedIncomeData)
            {
                Client.PatientBills.UpdateProjectedIncomeData(nPatientBillId);
            }
        }
        #region "Private methods"


        /// <summary>
        /// Writes one PatientBills row. Claim frequency ids are fixed at 1 and hospitalization at
        /// false, and the admission date is the bill date. The value Client.Execute returns is
        /// treated as the new bill id.
        /// </summary>
        private int insert(int nPatientId, int nPatientCOtherProviderId, string strBillName, DateTime dtBillDate, int nProcFacilityId, int nProdFacilityId, int nProviderId, int nUserId, int nInvoiceType, int nIncomeFacilityId, int nEnsAccountId, int nPatientInsuranceId, int nPatientTreatmentPlanId, int nRecoveryFacilityId, int nNurseId, int nSellerId, int nPatientInsuranceId2, int nPatientMembershipPlanId)
        {
            const string strSql = @"INSERT INTO PatientBills 
                                    (PatientId, BillName, BillDate, ProcFacilityId, ProviderId, UserId, InvoiceType, ProductFacilityId, IncomeFacilityId, ENSAccountId, 
                                    PatientInsuranceId, AdmissionDate, ReferringProviderCOtherProviderId, PatientTreatmentPlanId1, RecoveryFacilityId, NurseId, SellerId, 
                                    PatientInsuranceId2, PatientMembershipPlanId, ClaimFrequencyId1, ClaimFrequencyId2, Hospitalization) 
                                VALUES 
                                    (?PatientId, ?BillName, ?BillDate, ?ProcFacilityId, ?ProviderId, ?UserId, ?InvoiceType, ?ProductFacilityId, ?IncomeFacilityId, ?ENSAccountId, 
                                    ?PatientInsuranceId, ?AdmissionDate, ?ReferringProviderCOtherProviderId, ?PatientTreatmentPlanId1, ?RecoveryFacilityId, ?NurseId, ?SellerId, 
                                    ?PatientInsuranceId2, ?PatientMembershipPlanId, ?ClaimFrequencyId1, ?ClaimFrequencyId2, ?Hospitalization)";
            Dictionary<string, object> DicPars = new Dictionary<string, object>
            {
                { "?PatientId", nPatientId },
                { "?BillName", strBillName },
                { "?BillDate", dtBillDate },
                { "?ProcFacilityId", nProcFacilityId },
                { "?ProductFacilityId", nProdFacilityId },
                { "?ProviderId", nProviderId },
                { "?UserId", nUserId },
                { "?InvoiceType", nInvoiceType },
                { "?IncomeFacilityId", nIncomeFacilityId },
                { "?ENSAccountId", nEnsAccountId },
                { "?PatientInsuranceId", nPatientInsuranceId },
                { "?PatientTreatmentPlanId1", nPatientTreatmentPlanId },
                { "?RecoveryFacilityId", nRecoveryFacilityId },
                { "?NurseId", nNurseId },
                { "?SellerId", nSellerId },
                { "?PatientInsuranceId2", nPatientInsuranceId2 },
                { "?PatientMembershipPlanId", nPatientMembershipPlanId },
                { "?AdmissionDate", dtBillDate },
                { "?ReferringProviderCOtherProviderId", nPatientCOtherProviderId },
                { "?ClaimFrequencyId1", 1 },
                { "?ClaimFrequencyId2", 1 },
                { "?Hospitalization", false }
            };
            var id = Client.Execute(strSql, DicPars);
            // Each new bill also gets a claim-processing row with status "Created", so the bill
            // and its claim record are created together.
            Client.PatientBillsClaimProcessing.Insert(id, 0, 0.0, "Success", 0, "", "", "Created", "");
            return id;
        }

        /// <summary>
        /// Used when calculating award points when an invoice is locked.
        /// </summary>
        /// <param name="nId"></param>
        /// <returns></returns>
        private bool includeAwardPointsFromProcedure(int nId)
        {
            // Defaults to true, so a procedure with no row in Procedures still earns points.
            bool strReturn = true;

            string strSql = @"SELECT IncludeAwardPoints FROM Procedures WHERE ProcedureId=?procedureid";
            Dictionary<string, object> DicPars = new Dictionary<string, object>
            {
                { "?procedureid", nId }
            };

            DataRow drRow = Client.GetDataRow(strSql, DicPars);

            // Reads as (drRow == null) == false, meaning the stored flag is used only when a row
            // was found.
            if (drRow == null == false)
            {
                strReturn = Convert.ToBoolean(drRow["IncludeAwardPoints"]);
            }

            return strReturn;
        }

        /// <summary>
        /// Used when calculating award points when an invoice is locked.
        /// </summary>
        /// <param name="nId"></param>
        /// <returns></returns>
        private bool includeAwardPointsFromProducts(int nId)
        {
            // Works like the procedure check, but against Products. A missing product row counts
            // as included.
            bool strReturn = true;

            string strSql = "SELECT IncludeAwardPoints FROM Products WHERE ProductId=?Productid";
            Dictionary<string, object> DicPars = new Dictionary<string, object>
            {
                { "?Productid", nId }
            };

            DataRow drRow = Client.GetDataRow(strSql, DicPars);

            if (drRow == null == false)
            {
                strReturn = Convert.ToBoolean(drRow["IncludeAwardPoints"]);
            }

            return strReturn;
        }

        /// <summary>
        /// Return if the patient bill is already awarded to the Referring source
        /// </summary>
        /// <param name="nPatientBillId"></param>
        /// <returns></returns>
        private bool isPatientBillAwardedToReferring(int nPatientBillId, int nPatientBillPatientId, out int nPatientAwardPointID, out int nPatientAwardPointPatientId)
        {
            // An award-point row on this bill that belongs to a patient other than the bill's
            // patient is taken as the referral award. The out values stay 0 when none is found.
            bool bReturn = false;
            nPatientAwardPointID = 0;
            nPatientAwardPointPatientId = 0;

            string Sql = "SELECT PatientAwardPointID, PatientID FROM PatientAwardPoints WHERE PatientBillID = ?PatientBillID AND PatientID != ?PatientBillPatientId";
            Dictionary<string, object> DicPars = new Dictionary<string, object>
            {
                { "?PatientBillID", nPatientBillId },
                { "?PatientBillPatientId", nPatientBillPatientId }
            };

            DataSet ds = Client.GetDataSet(Sql, DicPars);

            if (ds != null && ds.Tables.Count > 0)
            {
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // Only the first matching row is reported, even if several exist for the bill.
                    DataRow dr = ds.Tables[0].Rows[0];

                    if (dr != null)
                    {
                        bReturn = true;
                        nPatientAwardPointID = Convert.ToInt32(dr["PatientAwardPointID"]);
                        nPatientAwardPointPatientId = Convert.ToInt32(dr["PatientID"]);
                    }
                }
            }

            return bReturn;
        }

        /// <summary>
        /// Returns if the referral award points are enabled on global settings.
        /// </summary>
        /// <param name="nGlobalSettingsId"></param>
        /// <returns></returns>
        private bool isReferralAwardPointsEnabled(int nGlobalSettingsId)
        {
            // Returns false when the settings row is missing.
            bool bReturn = false;

            // Always reads the settings row with id 1.
            string strSql = @"SELECT UseReferral FROM globalsettings WHERE globalsettingsid = 1";

            DataRow drRow = Client.GetDataRow(strSql);

            if (drRow != null)
            {
                return Convert.ToBoolean(drRow["UseReferral"]);
            }

            return bReturn;
        }

        /// <summary>
        /// Insert new patient award points.
        /// </summary>
        /// <param name="PatientID"></param>
        /// <param name="Description"></param>
        /// <param name="PatientBillID"></param>
        /// <param name="PatientTreatmentPlanID"></param>
        /// <param name="Date"></param>
        /// <param name="AwardPoints"></param>
        /// <param name="AwardPointsAmount"></param>
        /// <param name="UserEntry"></param>
        private void insertPatientAwardPoints(Int32 PatientID, string Description, Int32 PatientBillID, Int32 PatientTreatmentPlanID, DateTime Date, Double AwardPoints, Double AwardPointsAmount, Int32 nRefSourcePosition, Double AwardPointsValue, Boolean UserEntry)
        {
            // Inserts a new award-point row with AwardPointsAmountUsed starting at 0 and
            // CreatedUserId stored as 1. Treatment plan, position and value come from the caller.
            const string strSql = "INSERT INTO PatientAwardPoints(PatientID, Description, PatientBillID, PatientTreatmentPlanID, Date, AwardPoints, AwardPointsAmount, AwardPointsAmountUsed, RefSourcePosition, AwardPointsValue, UserEntry, CreatedUserId)\r\n                            VALUES(?PatientID, ?Description, ?PatientBillID, ?PatientTreatmentPlanID, ?Date, ?AwardPoints, ?AwardPointsAmount, 0 , ?RefSourcePosition, ?AwardPointsValue, ?UserEntry, ?CreatedUserId)";

            Dictionary<string, object> DicPars = new Dictionary<string, object>
            {
                { "?PatientID", PatientID },
                { "?Description", Description },
                { "?PatientBillID", PatientBillID },
                { "?PatientTreatmentPlanID", PatientTreatmentPlanID },
                { "?Date", Date },
                { "?AwardPoints", AwardPoints },
                { "?AwardPointsAmount", AwardPointsAmount },
                { "?RefSourcePosition", nRefSourcePosition },
                { "?AwardPointsValue", AwardPointsValue },
                { "?UserEntry", UserEntry },
                { "?CreatedUserId", 1 }            
            };
            Client.Execute(strSql, DicPars);
        }

        /// <summary>
        /// Update patient bill award points
        /// </summary>
        /// <param name="nPatientAwardPointID"></param>
        /// <param name="strDescription"></param>
        /// <param name="dtDate"></param>
        /// <param name="dAwardPoints"></param>
        /// <param name="dAwardPointsValue"></param>
        /// <param name="dAwardPointsAmount"></param>
        private void updatePatientBillAwardPoints(int nPatientAwardPointID, string strDescription, DateTime dtDate, double dAwardPoints, double dAwardPointsValue, double dAwardPointsAmount)
        {
            // Rewrites the stored points, value, amount, description and date of one existing
            // award-point row by its id. The referral path uses it both to zero the row and to set
            // the referral award.
            const string strSql = @"
                UPDATE PatientAwardPoints SET
                    Description = ?Description, 
                    Date = ?Date, 
                    AwardPoints = ?AwardPoints, 
                    AwardPointsValue = ?AwardPointsValue, 
                    AwardPointsAmount = ?AwardPointsAmount
                WHERE
                    PatientAwardPointID = ?PatientAwardPointID";

            Dictionary<string, object> DicPars = new Dictionary<string, object>
            {
                { "?Description", strDescription },
                { "?Date", dtDate },
                { "?AwardPoints", dAwardPoints },
                { "?AwardPointsValue", dAwardPointsValue },
                { "?AwardPointsAmount", dAwardPointsAmount },
                { "?PatientAwardPointID", nPatientAwardPointID }
            };

            Client.Execute(strSql, DicPars);
        }

        #endregion

        /// <summary>
        /// This method replaces update patient award points for patient so it can handle patient bills for insurance company.
        /// </summary>
        /// <staticId>PatientBills_UpdatePatientBillAwardPoints</staticId>
        /// <currentName>UpdatePatientBillAwardPoints</currentName>
        /// <param name="nBillId"></param>
        /// <param name="strDescription"></param>
        /// <param name="dtBillDate"></param>
        /// <param name="balanceDue"></param>
        /// <param name="bLocked"></param>
        /// <param name="nInvoceType"></param>
        /// <param name="bAwardPointsForInsuranceInvoices"></param>
        public void UpdatePatientBillAwardPoints(int nBillId, string strDescription, DateTime dtBillDate, double balanceDue, bool bLocked, int nInvoceType, bool bAwardPointsForInsuranceInvoices)
        {
            //Referral - Need to manage this part first
            int nPatientId = GetPatientIdById(nBillId);

            // The referral award is settled first. It can zero or create a row for the referring
            // patient whatever happens to this patient's own points below.
            updatePatientBillReferringAwardPoints(nPatientId, nBillId, bLocked, balanceDue, nInvoceType, dtBillDate, strDescription, bAwardPointsForInsuranceInvoices);
            // Membership award points are updated on every call, before the early returns below.
            Client.PatientAwardPoints.UpdateMembershipInvoiceAwardPoints(nBillId);

            // When HasPatientBillAwardPoints returns false for this bill and patient, nothing else
            // is changed.
            if (!Client.PatientAwardPoints.HasPatientBillAwardPoints(nBillId, nPatientId))
            {
                return;
            }

            // Gift card invoices never accrue points; their row is kept at zero.
            if (nInvoceType == InvoiceTypes.GiftCard)
            {
                Client.PatientAwardPoints.Update(nPatientId, strDescription, nBillId, dtBillDate, 0.0, 0.0, 0.0, 0);
                return;
            }

            //Just an invoice with pending balance (total balance > total paid) and that is not locked
            if (balanceDue > 0 || !bLocked || !bAwardPointsForInsuranceInvoices && (nInvoceType == InvoiceTypes.Insurance || nInvoceType == InvoiceTypes.InsuranceInstitutional))
            {
                // The && binds tighter than the ||s. Points are zeroed when a balance is due, when
                // the bill is unlocked, or when it is an insurance invoice and insurance invoices
                // don't earn points.
                Client.PatientAwardPoints.Update(nPatientId, strDescription, nBillId, dtBillDate, 0.0, 0.0, 0.0, 0);
                return;
            }

            // With balance due = 0, efective date and lock done false.  Need to check About partial payments for Award Points as the last payment could be credit or cash
            int nAwardPointsPaymentMethodId = Client.PaymentMethods.GetIdOrCreateByLabel("Award Points", "Award Points", true);
            bool bHasAwardPointsPayments = Client.PatientBillPayments.HasAwardPointPayments(nBillId, nAwardPointsPaymentMethodId);

            
            int nWriteOffPaymentMethodId = Client.PaymentMethods.GetIdOrCreateByLabel("Write-Off", "Write-Off", true);
            int nWriteOffPaymentTypeId = Client.PaymentTypes.GetIdOrCreateByLabel("Write-Off");
            // Any write-off on the bill zeros its points. This is checked before settings are
            // read, so it applies whatever the accrual options are.
            if (Client.PatientBillPayments.HasPatientBillWriteOffs(nBillId, nWriteOffPaymentTypeId, nWriteOffPaymentMethodId))
            {
                Client.PatientAwardPoints.Update(nPatientId, strDescription, nBillId, dtBillDate, 0.0, 0.0, 0.0, 0);
                return;
            }



            // Get Award Points
            double dAwardPoints = 0.0;
            // Each charge type has its own divisor (the amount per point) and its own switch. A
            // zero divisor or a false switch means that type earns nothing.
            double awardProductPoints = 0.0;
            double awardprocedurePoints = 0.0;
            double awardOrPoints = 0.0;
            double awardAnesthesiaPoints = 0.0;
            double awardAssistantPoints = 0.0;
            double dAwardRecoveryPoints = 0.0;
            double valueAwordPoint = 0.0;
            bool useAwardprocedurePoints = false;
            bool useAwardproductPoints = false;
            bool useAwardorPoints = false;
            bool useAwardanesthesiaPoints = false;
            bool useAwardassistantPoints = false;
            bool useAwardrecoveryPoints = false;
            bool bAccrueIfPointsUsed = false;

            // If the settings row is missing, every switch stays false, no points accrue, and the
            // row is written with 0.
            DataRow drGlobalSettings = Client.GlobalSettings.GetAwardPointsValues();
            if (drGlobalSettings == null == false)
            {
                awardprocedurePoints = Convert.ToDouble(drGlobalSettings["awardprocedurepoints"]);
                awardProductPoints = Convert.ToDouble(drGlobalSettings["awardproductspoints"]);
                awardOrPoints = Convert.ToDouble(drGlobalSettings["awardorpoints"]);
                awardAnesthesiaPoints = Convert.ToDouble(drGlobalSettings["awardanesthesiapoints"]);
                awardAssistantPoints = Convert.ToDouble(drGlobalSettings["awardassistantpoints"]);
                dAwardRecoveryPoints = Convert.ToDouble(drGlobalSettings["awardrecoverypoints"]);
                valueAwordPoint = Convert.ToDouble(drGlobalSettings["valueawardpoint"]);
                useAwardprocedurePoints = Convert.ToBoolean(drGlobalSettings["useawardprocedurepoints"]);
                useAwardproductPoints = Convert.ToBoolean(drGlobalSettings["useawardproductspoints"]);
                useAwardorPoints = Convert.ToBoolean(drGlobalSettings["useawardorpoints"]);
                useAwardanesthesiaPoints = Convert.ToBoolean(drGlobalSettings["useawardanesthesiapoints"]);
                useAwardassistantPoints = Convert.ToBoolean(drGlobalSettings["useawardassistantpoints"]);
                useAwardrecoveryPoints = Convert.ToBoolean(drGlobalSettings["useawardrecoverypoints"]);
                bAccrueIfPointsUsed = Convert.ToBoolean(drGlobalSettings["AccrueIfPointsUsed"]);
            }

            // A bill partly paid with points earns nothing unless AccrueIfPointsUsed is set.
            if (bHasAwardPointsPayments && !bAccrueIfPointsUsed)
            {
                Client.PatientAwardPoints.Update(nPatientId, strDescription, nBillId, dtBillDate, 0.0, 0.0, 0.0, 0);
                return;
            }
            // With points payments, only the share paid by other means earns points. For example,
            // 60 of other payments on a 100 bill gives 0.6. Payments equal to or above the total
            // keep 1.0.
            double dProportionOfBill = 1.0;
            if (bHasAwardPointsPayments)
            {
                double dNonAwardPointsPayments = Client.PatientBillPayments.GetNonAwardPointPayments(nBillId, nAwardPointsPaymentMethodId);
                double dTotalBillAmount = Client.PatientChargeDetail.GetTotalByPatientBillForAwardPoints(nBillId, BillQuoteFlags.Bill);
                if (dNonAwardPointsPayments < dTotalBillAmount)
                {
                    dProportionOfBill = dNonAwardPointsPayments / dTotalBillAmount;
                }
                // A bill paid only with points has proportion 0 and its row is zeroed.
                if (dProportionOfBill <= 0)
                {
                    Client.PatientAwardPoints.Update(nPatientId, strDescription, nBillId, dtBillDate, 0.0, 0.0, 0.0, 0);
                    return;
                }
            }

            // Each row is one charge with its type, procedure or product id, quantity, amounts and
            // refunds.
            DataTable dt = Client.PatientChargeDetail.GetByPatientBillForAwardPoints(nBillId, BillQuoteFlags.Bill).Tables[0];

            foreach (DataRow drRow in dt.Rows)
            {
                int ChargeTypeId = Convert.ToInt32(drRow["ChargeTypeId"]);
                int ProcedureProductId = Convert.ToInt32(drRow["ProcedureProductId"]);
                double Quantity = Convert.ToDouble(drRow["Quantity"]);
                // The price used for points includes tax.
                double TotalPrice = Convert.ToDouble(drRow["TotalAmount"]) + Convert.ToDouble(drRow["TaxAmount"]);
                double dRefundAmount = Convert.ToDouble(drRow["RefundAmount"]);
                double dRemainingPrice = TotalPrice;

                if (dRefundAmount > 0)
                {
                    double dChargeUnitPrice = TotalPrice / Quantity;
                    // Refunds remove whole units, rounded up. Example: total 100 for quantity 4
                    // with a 30 refund gives a unit price of 25, refunded quantity ceil(1.2)=2 and
                    // a remaining price of 50.
                    double dRefundedQuantity = Math.Ceiling(dRefundAmount / dChargeUnitPrice);//round up the quantity refunded to make sure the remaining price up to 0
                    double dRemainingQuantity = Quantity - dRefundedQuantity;
                    if (dRemainingQuantity <= 0)
                    {
                        dRemainingPrice = 0;
                    }
                    else
                    {
                        dRemainingPrice = Math.Round(dRemainingQuantity * (TotalPrice / Quantity), 2);
                    }
                }
                // The proportion is applied after refunds. In the example above, 50 at a
                // proportion of 0.6 earns on 30.
                double dProportionalRemainingPrice = dRemainingPrice * dProportionOfBill;

                if (dRemainingPrice > 0)
                {
                    // Points are the price divided by the type's divisor. Example: 30 at a
                    // procedure divisor of 10 adds 3 points. Procedures and products also need
                    // their own IncludeAwardPoints flag.
                    if (ChargeTypeId == ChargeTypes.Procedure && useAwardprocedurePoints == true && includeAwardPointsFromProcedure(ProcedureProductId) && awardprocedurePoints != 0)
                    {
                        dAwardPoints += dProportionalRemainingPrice / awardprocedurePoints;
                    }
                    if (ChargeTypeId == ChargeTypes.Product && useAwardproductPoints == true && includeAwardPointsFromProducts(ProcedureProductId) && awardProductPoints != 0)
                    {
                        dAwardPoints += dProportionalRemainingPrice / awardProductPoints;
                    }
                    if (ChargeTypeId == ChargeTypes.ORFee && useAwardorPoints == true && awardOrPoints != 0)
                    {
                        dAwardPoints += dProportionalRemainingPrice / awardOrPoints;
                    }
                    if (ChargeTypeId == ChargeTypes.Anesthesia && useAwardanesthesiaPoints == true && awardAnesthesiaPoints != 0)
                    {
                        dAwardPoints += dProportionalRemainingPrice / awardAnesthesiaPoints;
                    }
                    if (ChargeTypeId == ChargeTypes.Assistant && useAwardassistantPoints == true && awardAssistantPoints != 0)
                    {
                        dAwardPoints += dProportionalRemainingPrice / awardAssistantPoints;
                    }
                    if (ChargeTypeId == ChargeTypes.Recovery && useAwardrecoveryPoints == true && dAwardRecoveryPoints != 0)
                    {
                        dAwardPoints += dProportionalRemainingPrice / dAwardRecoveryPoints;
                    }
                }
            }

            // Rounding happens once after the sum, not per charge.
            dAwardPoints = Math.Round(dAwardPoints, 2);

            // Amount = points × value per point, rounded to cents. For example, 3 points at 0.5
            // each gives 1.5.
            double dAwardPointsAmount = Math.Round(dAwardPoints * valueAwordPoint, 2);
            // The row is always rewritten. Points that shrink, for example after a refund, replace
            // the earlier value.
            Client.PatientAwardPoints.Update(nPatientId, strDescription, nBillId, dtBillDate, dAwardPoints, valueAwordPoint, dAwardPointsAmount, 0);
        }

        /// <summary>
        /// Handles the points a referring patient earns from this bill. An existing referral row is
        /// updated, otherwise one may be inserted. The reward is a fixed number of points from
        /// settings, not a share of the bill amount.
        /// </summary>
        private void updatePatientBillReferringAwardPoints(int nPatientId, int nPatientBillId, bool bLocked, double dBalanceDue, int nInvoceType, DateTime dtBillDate, string strDescription, bool bAwardPointsForInsuranceInvoices)
        {
            // The suffix changes only this local copy, so the caller's description for the
            // patient's own row is unchanged.
            strDescription = strDescription + " (Referral)";
            int nPatientAwardPointID = 0;
            int nPatientAwardPointPatientId = 0;

            // Validate if the Patient Bill is awarded to the Referral Source
            if (isPatientBillAwardedToReferring(nPatientBillId, nPatientId, out nPatientAwardPointID, out nPatientAwardPointPatientId))
            {
                // Check any Write Off on the invoice
                int nWriteOffPaymentMethodId = Client.PaymentMethods.GetIdOrCreateByLabel("Write-Off", "Write-Off", true);
                // Write-offs zero the referral award just as they zero the patient's own points.
                int nWriteOffPaymentTypeId = Client.PaymentTypes.GetIdOrCreateByLabel("Write-Off");
                bool bHasWriteOffs = Client.PatientBillPayments.HasPatientBillWriteOffs(nPatientBillId, nWriteOffPaymentTypeId, nWriteOffPaymentMethodId);

                //Just an invoice with pending balance (total balance > total paid) and there are not write-offs
                if ((dBalanceDue > 0 || !bLocked || !bAwardPointsForInsuranceInvoices && (nInvoceType == InvoiceTypes.Insurance || nInvoceType == InvoiceTypes.InsuranceInstitutional)) || bHasWriteOffs)
                {
                    // Conditions match the patient path. A due balance, an unlocked bill, a
                    // non-earning insurance invoice or any write-off zeros the referral row
                    // without deleting it.
                    updatePatientBillAwardPoints(nPatientAwardPointID, strDescription, dtBillDate, 0, 0, 0);
                    return;
                }

                //Get Award Points
                double dReferralAwwordPoints = 0;
                double dReferralAwordPointsValue = 0;

                DataRow drGlobalSettings = Client.GlobalSettings.GetAwardPointsValues();

                if (drGlobalSettings == null == false)
                {
                    // Referral points are a flat count. Example: 100 points at 0.05 each gives an
                    // amount of 5, written to the existing row.
                    dReferralAwwordPoints = Convert.ToDouble(drGlobalSettings["ReferralAwardPointsValue"]);
                    dReferralAwordPointsValue = Convert.ToDouble(drGlobalSettings["ValueAwardPoint"]);
                }

                updatePatientBillAwardPoints(nPatientAwardPointID, strDescription, dtBillDate, dReferralAwwordPoints, dReferralAwordPointsValue, dReferralAwwordPoints * dReferralAwordPointsValue);
            }
            else
            {
                // These defaults fail the source checks below, so a patient without referral data
                // gets no referral row.
                int nReferringSource = -1;
                int nRefSourceType = -1;
                int nRefObjId = -1;
                string strRefSourceDetail = "";

                // Referral data comes from the bill patient's personal info. RefSourceObjId is the
                // id of the patient who receives the points.
                DataRow drPatient = Client.PatientPersonalInfo.GetReferralSourceByPatientId(nPatientId);

                if (drPatient == null == false)
                {
                    nReferringSource = Convert.ToInt32(drPatient["RefSourceId"]);
                    nRefSourceType = Convert.ToInt32(drPatient["RefSourceType"]);
                    nRefObjId = Convert.ToInt32(drPatient["RefSourceObjId"]);
                    strRefSourceDetail = Convert.ToString(drPatient["RefSourceDetail"]);
                }

                // A new referral award needs a positive source, source type 1, a positive referrer
                // id, and no earlier award to that referrer for this patient. A referred patient
                // therefore pays out at most once across all of their bills.
                if (nReferringSource > 0 && nRefSourceType == 1 && nRefObjId > 0 && !Client.PatientAwardPoints.IsReferringBillAwardedWithThisPatient(nRefObjId, nPatientId))
                {
                    // Check any Write Off on the invoice
                    int nWriteOffPaymentMethodId = Client.PaymentMethods.GetIdOrCreateByLabel("Write-Off", "Write-Off", true);
                    int nWriteOffPaymentTypeId = Client.PaymentTypes.GetIdOrCreateByLabel("Write-Off");
                    bool bHasWriteOffs = Client.PatientBillPayments.HasPatientBillWriteOffs(nPatientBillId, nWriteOffPaymentTypeId, nWriteOffPaymentMethodId);

                    // A new referral row is created only for a bill with no write-offs, nothing
                    // due and locked, with UseReferral enabled, and either a non-insurance type or
                    // insurance awards allowed.
                    if (!bHasWriteOffs && dBalanceDue <= 0 && bLocked == true && isReferralAwardPointsEnabled(1) && ((nInvoceType != InvoiceTypes.Insurance && nInvoceType != InvoiceTypes.InsuranceInstitutional) || bAwardPointsForInsuranceInvoices))
                    {
                        double dReferralAwwordPoints = 0;
                        double dReferralAwordPointsValue = 0;

                        DataRow drGlobalSettings = Client.GlobalSettings.GetAwardPointsValues();

                        if (drGlobalSettings != null)
                        {
                            dReferralAwwordPoints = Convert.ToDouble(drGlobalSettings["ReferralAwardPointsValue"]);
                            dReferralAwordPointsValue = Convert.ToDouble(drGlobalSettings["ValueAwardPoint"]);
                        }

                        // The row belongs to the referrer, not to the bill's patient. It has
                        // treatment plan 0, position 0 and is marked as not a user entry, so
                        // isPatientBillAwardedToReferring finds it on later calls.
                        insertPatientAwardPoints(nRefObjId, strDescription, nPatientBillId, 0, dtBillDate, dReferralAwwordPoints, dReferralAwwordPoints * dReferralAwordPointsValue, 0, dReferralAwordPointsValue, false);
                    }
                }
            }
        }
    }
}
