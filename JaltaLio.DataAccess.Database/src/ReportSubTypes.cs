/*
 * Holds the numbers that name a report inside DataAccessClient: ReportType picks the category, and
 * that category's subtype enum picks the report, so a report is the pair of both. A subtype number
 * means nothing without its type. For example, subtype 1 is eEmergencyContact under ePatient (1),
 * ePatientAppointmentConfirmation under eAppointment (3) and eSQLQuery under eDeveloper (9).
 */
namespace JaltaLio.DataAccess.Database
{
    public partial class DataAccessClient
    {
        /// <summary>
        /// The ReportType column of Reports35 and the ReportTypeId of ReportTypes; the numbers are
        /// those the cached report list names (Patient, Scheduling, Marketing, Inventory, Clinical,
        /// Data Tables, Financial, Custom).
        /// </summary>
        public enum ReportType : int
        {
            ePatient = 1,
            /// <summary>
            /// No member is 2; casting a stored 2 gives an unnamed ReportType value rather than an
            /// error, and it matches none of the members.
            /// </summary>
            eAppointment = 3,
            ePatientSearch = 4,
            eInventory = 5,
            eClinical = 6,
            ePriceList = 7,
            eBilling = 8,
            eDeveloper = 9,
        }

        /// <summary>
        /// The ReportSubType column of Reports35, one enum per report type. Stored rows hold these
        /// numbers, so each member keeps its explicit value.
        /// </summary>
        public enum ReportDeveloperSubTypes : int
        {
            /// <summary>
            /// The single subtype of eDeveloper (9).
            /// </summary>
            eSQLQuery = 1,
        }

        /// <summary>
        /// Subtypes of ePatient (1), numbered 1 to 14 with no gaps.
        /// </summary>
        public enum ReportPatientSubTypes : int
        {
            eEmergencyContact = 1,
            eNextOfKin = 2,
            ePatient = 3,
            eBirthdays = 4,
            eDemographicSummary = 5,
            eEventType = 6,
            eNewPatients = 7,
            ePatientInsurance = 8,
            ePatientList = 9,
            eProviderChangeRequests = 10,
            eProviderPatientAppointments = 11,
            eReferringDoctorList = 12,
            ePatientReferral = 13,
            /// <summary>
            /// This patient report is distinct from ReportPatientSearchSubTypes, which sits under
            /// the type ePatientSearch (4).
            /// </summary>
            ePatientSearchReport = 14,
        }

        /// <summary>
        /// Subtypes of eAppointment (3), numbered 1 to 9.
        /// </summary>
        public enum ReportAppointmentSubTypes : int
        {
            ePatientAppointmentConfirmation = 1,
            ePatientConfirmationSummary = 2,
            ePatientCancelledAppointments = 3,
            ePatientCheckInReport = 4,
            ePatientCheckOutReport = 5,
            ePatientSignInSheet = 6,
            ePatientDailySchedule = 7,
            eTimeClockReport = 8,
            eScheduleBreakOut = 9,
        }

        /// <summary>
        /// Subtypes of eInventory (5); eInventoryCostSummary is among the billing subtypes instead.
        /// </summary>
        public enum ReportInventorySubTypes : int
        {
            eStockAdjustments = 1,
            eInventoryProductChangeReport = 2,
            eInventoryCurrentStockAndValue = 3,
            eInventoryStockOnHand = 4,
            eInventoryCurrentStockAndValueFifo = 5,
            eInventoryValuation = 6,
        }

        /// <summary>
        /// Subtypes of eClinical (6).
        /// </summary>
        public enum ReportClinicalSubTypes : int
        {
            ePatientProduct = 1,
            ePatientPrescription = 2,
            ePatientWithProduct = 3,
            ePatientWithImplant = 4,
            ePatientInjectable = 5,
            eSurgery = 6,
        }

        /// <summary>
        /// Subtypes of ePriceList (7).
        /// </summary>
        public enum ReportPriceListSubTypes : int
        {
            eMedicareFee = 1,
            eMedicareRelativeValue = 2,
            eProcedurePriceListDefaultTemplate = 3,
        }

        /// <summary>
        /// Subtypes of eBilling (8), numbered 1 to 34 without gaps, the widest range in this file.
        /// </summary>
        public enum ReportBillingSubTypes : int
        {
            eAging = 1,
            eChargeSummaryPerDay = 2,
            eChargeSummaryPerProcedure = 3,
            eCodingExceptions = 4,
            ePaymentFormMissingPaymentMethod = 5,
            ePatientInsuranceCallList = 6,
            ePercentageOfDoctorFeeSchedule = 7,
            ePercentageOfFeeSchedule = 8,
            ePatientProductLedger = 9,
            eRefunds = 10,
            eProcedureChargeSummaryPerFacility = 11,
            eProcedureChargeSummaryPerProvider = 12,
            ePatientPaymentHistory = 13,
            ePatientPaymentSummary = 14,
            eScheduledPatientSummaryAndProductLedger = 15,
            ePatientPaymentActivity = 16,
            ePatientPaymentSummaryCashBased = 17,
            ePatientPaymentsCashBased = 18,
            ePatientPaymentsCashBasedByDate = 19,
            eTaxSummary_0 = 20,
            eTopFiveProceduresByFacility = 21,
            eTopTenProceduresByFacility = 22,
            eVendorPayRollSummary = 23,
            eVendorPayRollDetail = 24,
            eCommissionableItemsWithDetail = 25,
            ePatientBalancesDueByProvider = 26,
            eCoSmePatientPaymentReport = 27,
            ePatientAccountStatement_Cosmetic = 28,
            eInsuranceActivity = 29,
            ePatientAccountStatement = 30,
            eEOB = 31,
            ePreCertificationTracking = 32,
            ePatientPaymentsCollected = 33,
            /// <summary>
            /// Filed under eBilling (8) with number 34, so it is read as a billing report despite
            /// its inventory name.
            /// </summary>
            eInventoryCostSummary = 34,
        }

        /// <summary>
        /// Subtypes of ePatientSearch (4); its one member reuses 1, so only the type tells it apart
        /// from the other first subtypes.
        /// </summary>
        public enum ReportPatientSearchSubTypes : int
        {
            eCoordinatorAppointmentSummary = 1,
        }
    }
}
