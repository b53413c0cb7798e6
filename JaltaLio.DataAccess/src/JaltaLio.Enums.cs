/*
 * Gathers shared int enums, one class of string constants and one delegate. Every enum here gives
 * each member an explicit number, so reordering declarations changes no value. Several reserve 0
 * for a NONE or None member. BILL_TYPE, CancelPatientMembershipPlanAction,
 * DataPointSnippetObjectId, EmailServerType and Exclusion_Column_Type start at 1 and leave 0
 * unnamed.
 */
namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Values 0 through 19 and 100 through 105 are explicit, and 20 through 99 are unused. Keep the
    /// explicit numbers because they may be stored as integers. 200 and up are the steps of a
    /// charge-line change handed to the invoice recalculations; they are not stored.
    /// </summary>
    public enum Actions
    {
        ActionAdd = 0,
        ActionView = 1,
        ActionEdit = 2,
        ActionDelete = 3,
        ActionPrint = 4,
        ActionFax = 5,
        ActionEmail = 6,
        ActionExport = 7,
        ActionExportMxRelease = 8,
        ActionRestore = 9,
        ActionDisable = 10,
        ActionEnable = 11,
        ActionExportMyJaltaLio = 12,
        ActionDeclined = 13,
        ActionDirectSending = 14,
        ActionDirectSent = 15,
        ActionDirectError = 16,
        ActionPrintPreview = 17,
        ActionSentMyJaltaLio = 18,
        ActionCleared = 19,
        ActionMyJaltaLioView = 100,
        ActionMyJaltaLioDownload = 101,
        ActionMyJaltaLioDirectSending = 102,
        ActionMyJaltaLioPrint = 103,
        ActionMyJaltaLioDirectSent = 104,
        ActionMyJaltaLioDirectError = 105,
        /// <summary>
        /// None is 200, not 0, so default(Actions) and an unset Actions field read as ActionAdd.
        /// </summary>
        None = 200,
        Insert = 201,
        Update = 202,
        Delete = 203,
        DeleteItem = 204,
        BeforeInsert = 205,
        AfterInsert = 206
    }

    /// <summary>
    /// Starts at 1, so default(BILL_TYPE) is 0, which matches no member. Enum.IsDefined returns
    /// false for it and ToString gives "0".
    /// </summary>
    public enum BILL_TYPE
    {
        INSURANCE = 1,
        MEDICARE = 2,
        MEDICAID = 3,
        PATIENT = 4,
        CLIENT = 5,
        SECONDARY_INSURANCE = 6,
        HMO = 7,
        PPO = 8
    }

    /// <summary>
    /// Each constant's value equals its own name. Because these are const, their values are copied
    /// into calling assemblies at compile time, and a change needs those callers rebuilt.
    /// </summary>
    public static class BillingPatientFinancialHistoryTransactionTypes
    {
        public const string InvoicesWithBalanceDue = "InvoicesWithBalanceDue";
        public const string OpenQuotes = "OpenQuotes";
        public const string InvoicesPaid = "InvoicesPaid";
        public const string ConvertedQuotes = "ConvertedQuotes";
    }

    /// <summary>
    /// NONE is 0 and so the default; the four modes run 1 to 4.
    /// </summary>
    public enum CCDDocumentMode
    {
        NONE = 0,
        TRANSITION_OF_CARE_SUMMARY = 1,
        PATIENT_HEALTH_INFORMATION = 2,
        CLINICAL_SUMMARY = 3,
        Immunizations = 4
    }

    /// <summary>
    /// No member is 0, so an unset value is neither Refund nor Forfeit.
    /// </summary>
    public enum CancelPatientMembershipPlanAction
    {
        Refund = 1,
        Forfeit = 2
    }

    /// <summary>
    /// Sections run 1 to 21 with no gaps; 0 is unnamed.
    /// </summary>
    public enum ClinicalSummaryType
    {
        DEMOGRAPHICS = 1,
        PROVIDER = 2,
        APPOINTMENT_LOCATION = 3,
        REASON_FOR_VISIT_CHIEF_COMPLAINT = 4,
        SOCIAL_HISTORY = 5,
        MEDICATION_ALLERGIES = 6,
        MEDICATIONS_ADMINISTERED_DURING_VISIT = 7,
        ACTIVE_MEDICATIONS = 8,
        PROBLEM_LIST_DIAGNOSES = 9,
        PROCEDURES = 10,
        VITAL_SIGNS = 11,
        LAB_RESULTS = 12,
        IMMUNIZATIONS = 13,
        CARE_PLAN = 14,
        CLINICAL_INSTRUCTIONS = 15,
        DIAGNOSTIC_TESTS_PENDING = 16,
        FUTURE_SCHEDULED_TESTS = 17,
        FUTURE_APPOINTMENTS = 18,
        REFERRALS_OTHER_PROVIDERS = 19,
        RECOMMENDED_PATIENT_DECISION_AIDS = 20,
        COGNITIVE_FUNCTIONING_STATUS = 21
    }

    /// <summary>
    /// Numbered 0 to 75 with no gaps, and the x-prefixed members take 57 through 75. The next free
    /// number is 76.
    /// </summary>
    public enum ConversionQueries
    {
        Inquiries = 0,
        InquiryToConsult = 1,
        InquiryToConsultSameDay = 2,
        InquiryToConsultDuringTimePeriod = 3,
        InquiryToConsultAfterTimePeriod = 4,
        InquiryToConsultTotal = 5,
        InquiryToSurgeryProcedure = 6,
        InquiryToSurgeryProcedureSameDay = 7,
        InquiryToSurgeryProcedureDuringTimePeriod = 8,
        InquiryToSurgeryProcedureAfterTimePeriod = 9,
        InquiryToSurgeryProcedureTotal = 10,
        ConsultAppointmentsScheduled = 11,
        ConsultAppointmentsCompleted = 12,
        ConsultToProcedureSurgery = 13,
        ConsultToProcedureSurgerySameDay = 14,
        ConsultToProcedureSurgeryDuringTimePeriod = 15,
        ConsultToProcedureSurgeryAfterTimePeriod = 16,
        ConsultToProcedureSurgeryTotal = 17,
        ProcedureAppointmentsScheduled = 18,
        ProcedureAppointmentsCompleted = 19,
        SurgeryAppointmentsScheduled = 20,
        SurgeryAppointmentsCompleted = 21,
        LeadCount = 22,
        ConsultCount = 23,
        SetsCount = 24,
        WinsCount = 25,
        LostsCount = 26,
        UpsidesCount = 27,
        DownsidesCount = 28,
        WinLostsCountConsult = 29,
        OverallUpsidesCount = 30,
        Surgeries1yCount = 31,
        Surgeries30dCount = 32,
        Surgeries10To1yCount = 33,
        LostsBadTargetYytCount = 34,
        LostsBadTargetNytCount = 35,
        LostsShortSellCount = 36,
        PendingCount = 37,
        ConsultsSummary = 38,
        ConsultsInterval = 39,
        SurgeriesIntervalExclSugProc = 40,
        ConsultsSameDay = 41,
        NextDayConsults = 42,
        ConsultDelayed = 43,
        SameDaySurgeries = 44,
        NextDaySurgeries = 45,
        DelayedSurgeries = 46,
        ConsultsImmediateSurgery = 47,
        ConsultsJoinSurgery = 48,
        ConsultsImmediateSurgeryAttempt = 49,
        ConsultImmediateSurgerySameDay = 50,
        ConsultImmediateSurgeryNextDay = 51,
        ConsultImmediateSurgeryDelayed = 52,
        AppointmentsByStatus = 53,
        AppointmentsCompletedByStatus = 54,
        SurgeryeventByStatus = 55,
        SurgeryCompletedEventByStatus = 56,
        xIndividualComunityAppo = 57,
        xConsultCovertedProcedures = 58,
        xIndividualComunityASPAppo = 59,
        xASPConsultCovertedProcedures = 60,
        xODPCASSurgConvertedCasesConsultVaried = 61,
        xODPCASSurgConvertedCasesSurgVaried = 62,
        xODPAppointments = 63,
        xEvaluationAppo = 64,
        xASPApplicationAppointments = 65,
        xEvaluationASPAppo = 66,
        xODPCASSurgConvertedCasesData = 67,
        xODPCASSurgConvertedCases = 68,
        xConversionCount = 69,
        xConsultWithoutProceduresOrSurgery = 70,
        xAppoWithProcedures = 71,
        xEvaluationConsult = 72,
        xIndividualComunityConsult = 73,
        xEvaluationBackToBack = 74,
        xIndividualComunityBackToBack = 75
    }

    /// <summary>
    /// No_Column is -1 and marks the absence of a column. Concept through End_120_More run from 0
    /// to 11 in order; All (12) asks for every column at once.
    /// </summary>
    public enum Cosmetic_Columns
    {
        No_Column = -1,
        Concept = 0,
        Beginning_AR = 1,
        Charges = 2,
        Payments = 3,
        Adjustments = 4,
        Refunds = 5,
        End_AR = 6,
        Current = 7,
        End_31_60 = 8,
        End_61_90 = 9,
        End_91_120 = 10,
        End_120_More = 11,
        /// <summary>
        /// All equals the count of real columns: Concept through End_120_More cover twelve values,
        /// 0 to 11.
        /// </summary>
        All = 12
    }

    /// <summary>
    /// None is 0 and the default for an unset value.
    /// </summary>
    public enum Cosmetic_Items
    {
        None = 0,
        Total = 1,
        Surgery = 2
    }

    /// <summary>
    /// Values neither follow declaration order nor cover every number. 0, 21, 22 and 24 are
    /// unassigned, so casting one of those ints gives an unnamed value.
    /// </summary>
    public enum DataPointSnippetObjectId
    {
        Appointment = 1,
        VitalSigns = 2,
        Allergies = 3,
        PreOpMeasurements = 4,
        PostOpMeasurements = 5,
        TEFillVolumeRecords = 6,
        Diagnoses = 7,
        Procedure = 8,
        Prescriptions = 9,
        // The chief complaint and problem list ids are the ones DataPointControls reads their snippets by;
        // the others take ids that no snippet read by number uses.
        ChiefComplaint = 25,
        ProductsInventory = 10,
        ProblemList = 14,
        Injectables = 11,
        LaserProcedures = 12,
        LaserAreas = 13,
        PatientImmunization = 15,
        PatientHospitalization = 16,
        Implant = 17,
        Massage = 18,
        Facial = 19,
        MicroDerm = 20,
        Peel = 23,
        Waxing = 26
    }

    /// <summary>
    /// Each member is a distinct power of two, so members combine by bitwise OR. For example, Diag1
    /// | Diag3 is 1 | 4 = 5, and (flags &amp; DiagCodeBitFlag.Diag3) != 0 tests for Diag3. The enum
    /// has no [Flags] attribute, so ToString on 5 gives "5" rather than member names. All eight
    /// members together give 255.
    /// </summary>
    public enum DiagCodeBitFlag
    {
        DiagNone = 0,
        Diag1 = 1,
        Diag2 = 2,
        Diag3 = 4,
        Diag4 = 8,
        Diag5 = 16,
        Diag6 = 32,
        Diag7 = 64,
        Diag8 = 128
    }

    /// <summary>
    /// Members 1 to 4 are also nonzero, so a check for success has to compare with SUCCESS (5)
    /// rather than test for nonzero.
    /// </summary>
    public enum DownloadPatientRefillRequestResponse
    {
        NONE = 0,
        REFILL_RESPONSE_NOT_RETRIEVED = 1,
        REFILL_RESPONSE_EMPTY = 2,
        REFILL_RESPONSE_NOT_ACCEPTED = 3,
        MEDICATION_NOT_ADDED = 4,
        SUCCESS = 5
    }

    /// <summary>
    /// Starts at 1; 0 is unnamed.
    /// </summary>
    public enum EmailServerType
    {
        SMTP = 1,
        Gmail = 2,
        Microsoft = 3
    }

    /// <summary>
    /// ASCII is 0 and therefore the value when none is set.
    /// </summary>
    public enum EncodingTypes
    {
        ASCII = 0,
        UTF8 = 1
    }

    /// <summary>
    /// Numbered 1 to 13 with no gaps; 0 is unnamed.
    /// </summary>
    public enum Exclusion_Column_Type
    {
        String = 1,
        Numeric = 2,
        Boolean = 3,
        Text = 4,
        Textbox = 5,
        label = 6,
        Input = 7,
        NumberFromQueryAndInput = 8,
        Checkbox_NumberFromQueryAndTextbox = 9,
        Checkbox_And_Disable = 10,
        NoExclusion = 11,
        Exclusion = 12,
        CheckBoxAndText = 13
    }

    /// <summary>
    /// Lets a caller pass any method that maps a name to a System.Data.DataSet; the delegate fixes
    /// only that signature.
    /// </summary>
    public delegate System.Data.DataSet GetDataSetByNameDelegate(string name);

    /// <summary>
    /// Numbered 0 to 10 with no gaps; Create is 0 and so the default for an unset value.
    /// </summary>
    public enum GiftCardHistoryAction
    {
        Create = 0,
        Purchase = 1,
        Add_Funds = 2,
        Delete = 3,
        Activate = 4,
        Edited = 5,
        Refund = 6,
        Refund_Undo = 7,
        Balance_Reduced_Payment_Deleted = 8,
        Balance_Increased_Payment_Edited = 9,
        Balance_Increased_Payment_Added = 10
    }

    /// <summary>
    /// None is 0 and the default; the four statuses run 1 to 4.
    /// </summary>
    public enum GoToMeetingUserStatus
    {
        None = 0,
        Invited = 1,
        Enrolled = 2,
        Disabled = 3,
        DisabledPractice = 4
    }

    /// <summary>
    /// None is 0, so an unset value is neither Sync nor Remove.
    /// </summary>
    public enum GoogleCalendarSyncProcessType
    {
        None = 0,
        Sync = 1,
        Remove = 2
    }

    /// <summary>
    /// None is 0, so an unset value names neither program.
    /// </summary>
    public enum GoogleCalendarSyncProgram
    {
        None = 0,
        JaltaLio = 1,
        ReminderService = 2
    }

    /// <summary>
    /// NONE (0) is distinct from NO (1), so an unset value, which is 0, does not read as NO.
    /// </summary>
    public enum HISTOLOGY_CLINICAL_PHOTO_ATTACHED
    {
        NONE = 0,
        NO = 1,
        YES = 2
    }

    /// <summary>
    /// NONE is 0 and the default; the three statuses run 1 to 3.
    /// </summary>
    public enum HOSPITAL_PATIENT_STATUS
    {
        NONE = 0,
        IN_PATIENT = 1,
        OUT_PATIENT = 2,
        NON_PATIENT = 3
    }
}
