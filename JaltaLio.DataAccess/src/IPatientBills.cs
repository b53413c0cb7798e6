/*
 * Declares the data-access contract for patient bills (invoices) and their insurance claims,
 * alongside IDataAccessObject. Reads return ADO.NET DataSet, DataTable or DataRow objects, or
 * single scalars. The insert members return an int. Other members then take a bill id as
 * nPatientBillId. Many writes also pass through the calling computer's name, the user name and the
 * bAwardPointsForInsuranceInvoices flag. Claim members work either on one bill or on a List<int>
 * of bill ids, and tracing attributes on selected members bind the traced current bill or patient
 * to a named parameter or to the returned id.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IPatientBills : IDataAccessObject
    {
        DataSet GetOpenInvoices(bool bLimitProviders, bool bLimitFacilities);
        DataSet GetInvoicesBalanceDue(bool bLimitProviders, bool bLimitFacilities);
        DataSet GetByPatientId(int nPatientId, bool bHideNonInsuranceInvoices, bool bAwardPointsForInsuranceInvoices);
        /// <summary>
        /// Open and closed bills are read by separate members, and only the open query takes a bill
        /// flag, so a delete-patient warning built from both needs both results.
        /// </summary>
        DataTable GetOpenInvoicesForDeletePatientWarning(int nPatientId, int nBillFlag);
        DataTable GetClosedInvoicesForDeletePatientWarning(int nPatientId);
        DataSet GetTotalsByPatientId(int nPatientId);
        DataSet GetPrecertification(int nPatientId, int nPatientPrecertificationId);
        int GetPatientIdById(int nPatientBillId);
        /// <summary>
        /// GetMessagesBeforeInsert and GetToInsert take the same patient, date and appointment id,
        /// so both can be read with the values later given to Insert.
        /// </summary>
        DataRow GetMessagesBeforeInsert(int nPatientId, int nSalesPackageId, DateTime dtDate, int nInvoiceType, int nPatientAppointmentId);
        DataSet GetToInsert(int nPatientId, DateTime dtDate, int nPatientAppointmentId);
        /// <summary>
        /// Tracing takes the returned id as the current bill and the patient from nPatientId.
        /// Parameters after nGiftCardFor are optional, and a null leaves that
        /// field unset.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentPatientBillId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, DateTime dtInvoiceDate, string strInvoiceName, int nInvoiceType, int nSalesPackageId, int nPatientTreatmentPlanId, int nSellerId,
            int nPatientAppointmentId, bool bAwardPointsForInsuranceInvoices, bool bAddPromotionalDiscounts, string strComputerName, string strComputerUserName, 
            bool bAddGiftCard, string strGiftCardId, double dGiftCardAmount, int nGiftCardFor, int? nProviderId = null, int? nLocationId = null, int? nProductLocationId = null,
            bool bImportProcedures = false, bool bImportDiagnosis = false, DateTime? dtImportProceduresDiagnosisStartDate = null, DateTime? dtImportProceduresDiagnosisEndDate = null,
            int? nMembershipPlanId = null, DateTime? dtMembershipStartDate = null, int? eMembershipPlanPaymentPlan = null, 
            int? nMembershipNumber = null, int? nMembershipTotalNumber = null, int? nMembershipChargeMonthDay = null,
            int? nFromPatientMembershipPlanId = null);
        /// <summary>
        /// Unlike Insert, the membership payment plan here is the MembershipPlanPaymentPlan enum
        /// defaulting to None rather than an int? defaulting to null, and the membership options
        /// come in a different order. Named arguments keep callers from mixing them up. No tracing
        /// attribute is applied here, so the returned id is not set as the current bill the way
        /// Insert's is.
        /// </summary>
        int InsertFromQuote(int nPatientQuoteId, DateTime dtInvoiceDate, string strInvoiceName, int nInvoiceType,
            int nPatientTreatmentPlanId, int nIncomeFacilityId, int nProviderId, bool bAwardPointsForInsuranceInvoices,
            int? nMembershipPlanId = null, MembershipPlanPaymentPlan eMembershipPlanPaymentPlan = MembershipPlanPaymentPlan.None, DateTime? dtMembershipStartDate = null, 
            int? nMembershipNumber = null, int? nMembershipTotalNumber = null, int? nMembershipChargeMonthDay = null);
        /// <summary>
        /// Takes the same bill fields as InsertFromQuote, with a precertification id as the source,
        /// but offers no membership options.
        /// </summary>
        int InsertFromPrecertification(int nPreCertificationId, DateTime dtInvoiceDate, string strInvoiceName, int nInvoiceType,
            int nPatientTreatmentPlanId, int nIncomeFacilityId, int nProviderId, bool bAwardPointsForInsuranceInvoices);
        /// <summary>
        /// Tracing of the update-style members in this contract is keyed by nPatientBillId.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        void UnlockById(int nPatientBillId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);
        DataRow GetById(int nPatientBillId);
        /// <summary>
        /// The bill id and computer name here match the arguments of ClosePatientBillOnComputer, so
        /// keep the computer name identical across both calls.
        /// </summary>
        DataSet GetForSelectionById(int nPatientBillId, bool bAwardPointsForInsuranceInvoices, bool bAddComputerToOpenedOnComputers, string strComputerName);
        int GetVersionById(int nPatientBillId);
        /// <summary>
        /// The attribute string repeats the parameter name nPatientBillId, so renaming the
        /// parameter means changing the string as well; the same holds for every
        /// TracingParameterReplace in this contract.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        void UpdateBillToPatientById(int nPatientBillId, bool bBillToPatient, bool bAwardPointsForInsuranceInvoices);
        /// <summary>
        /// bCalculateAwardPoints is a separate argument from bAwardPointsForInsuranceInvoices, so
        /// both must be supplied on each call.
        /// </summary>
        DataRow GetPatientBalancesByPatientId(int nPatientId, bool bCalculateAwardPoints, bool bAwardPointsForInsuranceInvoices);
        DataRow GetPatientWeightCounceling(int iPatientID, int iProvider, DateTime dtApptDate);
        DataRow GetPatientHyperTensionDiagnosesFromInvoiceData(int iPatientID, int iProvider, DateTime dtApptDate);
        DataSet GetInitialPatientPopulationByInvoice(int nProviderId, DateTime dtStart, DateTime dtEnd, int iAgeMin, int iAgeMax);
        bool HadCervicalCancerScreening(int iPatientID, int iProvider, DateTime dtApptDate);
        /// <summary>
        /// Takes the same nBillQuoteFlag as InsertFromBill, LockInvoices, SendClaims, PrintClaims
        /// and the longer CheckClaimStatus overload.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        void UpdateTotals(int nPatientBillId, int nBillQuoteFlag);
        /// <summary>
        /// Takes the three dues directly as doubles, whereas UpdateTotals takes only the id and a
        /// flag, so with this member the caller supplies the amounts.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        void UpdateDuesById(int nPatientBillId, double dBalanceDue, double dPatientDue, double dInsuranceDue);
        /// <summary>
        /// Unlike the bill-keyed members, tracing here is keyed by the patient. The return type is
        /// a non-nullable DateTime.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        DateTime GetEarliestBillDateByPtientId(int nPatientId);
        /// <summary>
        /// Deletion takes the same computer name and user name pair as UnlockById and Update.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        void DeleteById(int nPatientBillId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);
        int GetInvoiceTypeById(int nPatientBillId);
        /// <summary>
        /// Marked with TracingParameterSet like Insert, so the returned id, not the nPatientBillId
        /// passed in, becomes the traced current bill.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentPatientBillId)]
        int InsertFromBill(string strBillName, DateTime dtBill, int nPatientBillId, int nBillQuoteFlag);
        [TracingParameterReplace(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        DataRow GetMessagesBeforeUpdate(int nPatientBillId);
        /// <summary>
        /// All parameters are required, so a caller changing one field must still supply a value
        /// for each of the others. Only the projected income date and amount are nullable.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        void Update(int nPatientBillId, string strBillName, DateTime dtInvoiceDate, int nTreatmentPlanId, string strComments,
            int nProviderProcedureId, int nProductLocationId, int nORLocationId, int nAnesthesiologistId, int nRecoveryLocationId, int nAssistantId,
            int nRecoveryFacilityNights, double dDeposit, int nInvoiceType, int nIncomeFacilityId, int nENSAccountId,
            int nPatientInsuranceId, int nPatientInsuranceId2, DateTime dtAdmissionDate, int nENSAccountId2,
            int nClaimFrequencyId1, int nClaimFrequencyId2, int nSellerId, DateTime? dtProjectedIncomeDate, double? dProjectedIncomeAmount, 
            bool bUpdatePromotionalDiscounts, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);
        /// <summary>
        /// Takes a narrower set than Update: treatment plan, comments, insurance, ENS accounts,
        /// admission date, claim frequencies and projected income, plus the patient id and both
        /// award-point flags. It has no bill name, deposit or locations.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        void UpdateLockedPatientBill(int nPatientBillId, int nPatientId, bool bCalculateAwardPoints, bool bAwardPointsForInsuranceInvoices, int nPatientTreatmentPlanId1,
            string strComments, int nENSAccountId, int nPatientInsuranceId, int nPatientInsuranceId2, DateTime dtAdmissionDate, int nENSAccountId2, 
            int nClaimFrequencyId1, int nClaimFrequencyId2, DateTime? dtProjectedIncomeDate, double? dProjectedIncomeAmount);
        DataRow GetDiagnosesById(int nPatientBillId);
        /// <summary>
        /// The date parameters are non-nullable DateTime, so a caller must pass some value even
        /// when the matching flag, such as HappenedAtWork or bHospitalization, is false.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        void UpdateClaimDetails(int nPatientBillId, bool EmergencyBasis, int PatientPrecertificationId, bool AcceptAssignment, bool HappenedAtWork,
            DateTime HappenedAtWorkDate, int CProblemId, bool AccidentAuto, int AccidentAutoStateId, bool AccidentOther,
            int ReferringProviderCOtherProviderId, int AttendingPhysicianCOtherProviderId, int OrderingPhysicianCOtherProviderId,
            int UsePhysicianForCMS1500, DateTime AccidentDate, bool bOutsideLab, double dOutsideLabCharges,
            DateTime dtHospitalizationDateFrom, DateTime dtHospitalizationDateTo, bool bHospitalization, bool bForTrackingPurposesOnly);
        /// <summary>
        /// Drops the assignment, work, problem and accident fields of UpdateClaimDetails. It adds a
        /// claim note, delay reason, note reference code, two claim numbers and place of service.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        void UpdateClaimDetails2(int nPatientBillId, bool EmergencyBasis, int PatientPrecertificationId, 
            int ReferringProviderCOtherProviderId, int AttendingPhysicianCOtherProviderId, int OrderingPhysicianCOtherProviderId,
            int UsePhysicianForCMS1500, bool bOutsideLab, double dOutsideLabCharges,
            DateTime dtHospitalizationDateFrom, DateTime dtHospitalizationDateTo, bool bHospitalization,
            string strClaimNote, bool bForTrackingPurposesOnly, int nDelayReasonCodeId, int nClaimNoteReferenceCodeId,
            string strClaimNumber1, string strClaimNumber2, int nPlaceOfServiceId);
        int GetMostRecentOpenInvoiceByPatientId(int nPatientId, int nPatientTreatmentPlanId);
        /// <summary>
        /// Sent claims are filtered by a date window, while unsent and error claims take no filter
        /// arguments.
        /// </summary>
        DataSet GetSentClaims(DateTime dtStartIn, DateTime dtEndIn);
        DataSet GetUnsentClaims();
        /// <summary>
        /// Takes a list of bill ids, so the ids of many claims are marked in one call.
        /// </summary>
        void MarkClaimAsSentByIds(List<int> lstPatientBillIds);
        DataSet GetErrorClaims();
        void MarkClaimAsProcessedByIds(List<int> lstPatientBillIds);
        double GetTotalRevenue(DateTime dtStart, DateTime dtEnd);
        double GetTotalRevenueBySalesPackageId(DateTime dtStart, DateTime dtEnd, int nSalesPackageId);
        /// <summary>
        /// The only member here that takes both the traced bill and the traced patient from its own
        /// parameters.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void LockInvoiceProcess(int nPatientId, int nPatientBillId, int nInvoiceType, DateTime dtInvoiceDate,
            bool bUpdateAwardPoints, string strComputerName, string strUserName, bool bAwardPointsForInsuranceInvoices, bool bSetItemsAsUnreceived);
        [TracingParameterReplace(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        void ClosePatientBillOnComputer(int nPatientBillId, string strComputerName);
        /// <summary>
        /// Returns a single bool for the whole list, so the result alone cannot tell which of the
        /// bill ids were affected.
        /// </summary>
        bool LockInvoices(List<int> lstPatientBillId, int nBillQuoteFlag, bool bUpdateAwardPoints, string strComputerName, string strUserName,
            bool bAwardPointsForInsuranceInvoices);
        /// <summary>
        /// CanBeLockedById and CanBeLockedById2 have identical parameters and return types, so
        /// callers choose between them only by name.
        /// </summary>
        DataRow CanBeLockedById(int nPatientBillId, string strComputerName);
        DataRow CanBeLockedById2(int nPatientBillId, string strComputerName);
        DataRow CanPrintClaimById(int nPatientBillId);
        void UpdateAsClaimPrintedById(int nPatientBillId, int nInsuranceType);
        /// <summary>
        /// The two CheckClaimStatus overloads differ in shape. This one names an insurance number,
        /// while the other takes a patient, a bill flag and a claim-processing record id, plus
        /// award-point and computer arguments.
        /// </summary>
        DataSet CheckClaimStatus(int nPatientBillId, int nInsuranceNumber, int nDefaultEnsAccountId);
        DataSet CheckClaimStatus(int nPatientId, int nPatientBillId, int nBillQuoteFlag, bool bUpdateAwardPoints,
           int nPatientBilClaimProcessingId, int nDefaultEnsAccountId, string strComputerName, bool bAwardPointsForInsuranceInvoices);
        /// <summary>
        /// SendClaim works on one bill and one insurance number. SendClaims takes a list and no
        /// insurance number, and ResendClaims returns a DataTable rather than a DataSet.
        /// </summary>
        DataSet SendClaim(int nPatientBillId, int nInsuranceNumber, bool bSendAsOriginalClaim, int nDefaultEnsAccountId,
            bool bRenameProblemsTab, string strComputerName);
        DataSet SendClaims(List<int> lstPatientBillIds, int nBillQuoteFlag, bool bUpdateAwardPoints, int nDefaultEnsAccountId,
            bool bRenameProblemsTab, string strComputerName, string strUserName, bool bAwardPointsForInsuranceInvoices);
        DataTable ResendClaims(List<int> lstPatientBillIds, int nDefaultEnsAccountId,
            bool bRenameProblemsTab, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);
        /// <summary>
        /// Reading print data and marking claims as printed are separate calls, each taking a list
        /// of bill ids.
        /// </summary>
        DataSet PrintClaims(List<int> lstPatientBillIds, int nBillQuoteFlag, bool bUpdateAwardPoints, string strComputerName, bool bAwardPointsForInsuranceInvoices);
        void MarkClaimsAsPrinted(List<int> lstPatientBillIds);
        /// <summary>
        /// Among the three sales-package members, only one takes bAddPromotionalDiscounts, and only
        /// the WithMultiplier one takes a multiplier, as its last argument.
        /// </summary>
        void AddSalesPackage(int nPatientBillId, DateTime dtStartDate, int nSalePackageId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);
        DataRow GetGiftCardsDataById(int nPatientBillId);
        DataSet GetDataToPrintClaim(int nPatientBillId);
        DataSet GetPatientBillsByDateRange(DateTime dtStartDate, DateTime dtEndDate, bool bIncludePatientDelete, bool bIncludeInvoiceDelete);
        DataSet GetUnreceivedItems(int nPatientId);
        /// <summary>
        /// Takes the received items as a DataTable for a patient id, the same key that
        /// GetUnreceivedItems reads by.
        /// </summary>
        void SetReceivedItems(int nPatientId, DataTable table);
        string GetReceiptToken(int nPatientBillId);
        void AddSalesPackageWithMultiplier(int nPatientBillId, DateTime dtStartDate, int nSalePackageId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName, int multiplier);
        void AddSalesPackage(int nPatientBillId, DateTime dtStartDate, int nSalePackageId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName, bool bAddPromotionalDiscounts);
        double GetBalanceDueById(int nPatientBillId);
    }
}
