/*
 * Defines property-only classes that carry patient, scheduling, treatment-plan and billing data,
 * with no behaviour beyond a few constructors and property initializers that start collections
 * empty. The types link to each other only through their property types: the history widget
 * response holds lists of name/value groups, a treatment plan holds stages that hold steps, and
 * each billing response wraps lists of item classes. Classes above the namespace block are in the
 * global namespace, while the billing classes are in JaltaLio.DataAccess. A non-nullable DateTime
 * or int left unset reads as its default value, so only the int? and DateTime? members can express
 * "no value" as null.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// All identifiers here are plain int, so a referral with no source or doctor carries 0 rather than
/// null; each id sits next to a string property (for example ReferringDoctorId with
/// ReferringProvider) that nothing in this class keeps in step with it.
/// </summary>
public class PatientRecordReferralResponse
{
    public int ReferralType { get; set; }
    public int ReferralSourceId { get; set; }
    public string ReferralSource { get; set; }
    public int RefSourceObjId { get; set; }
    public string ReferralDetail { get; set; }
    public int COtherProviderId { get; set; }
    public string ReferringProvider { get; set; }
    public int ReferringDoctorId { get; set; }
}

public class PatientRecordAboutResponse
{
    public string FirstName { get; set; }
    public string MiddleName { get; set; }
    public string LastName { get; set; }
    public string NickName { get; set; }
    public string FormerName { get; set; }
    public string MotherName { get; set; }
    public DateTime DateOfBirth { get; set; }
    /// <summary>
    /// Declared as non-nullable DateTime, so a living patient's record has default(DateTime) here
    /// unless a caller sets something else; checks for "no date of death" must test against that
    /// default, not null.
    /// </summary>
    public DateTime DateOfDeath { get; set; }
    public string Gender { get; set; }
    public string SSN { get; set; }
    public string Type { get; set; }
    public int TypeId { get; set; }
    public int MainProviderId { get; set; }
    public string MainProvider { get; set; }
    public int MainFacilityId { get; set; }
    public string MainFacility { get; set; }
    public int CoordinatorId { get; set; }
    public string Coordinator { get; set; }
    public int PrimaryCareProviderId { get; set; }
    /// <summary>
    /// Unlike the int id fields around it, this one is int?, so null means no referring doctor was
    /// set and 0 stays a distinct value.
    /// </summary>
    public int? ReferringDoctorId { get; set; }
    public string PrimaryCareProvider { get; set; }
    public string EmployeeStatus { get; set; }
    public string Title { get; set; }
    public bool IsTransgender { get; set; }
}

/// <summary>
/// LastSeen and NextVisit are nullable, so a patient with no past or upcoming visit yields null for
/// them, while DOB always holds a value.
/// </summary>
public class PatientRecordPatientResponse
{
    public int PatientId { get; set; }
    public string FirstName { get; set; }
    public string MiddleName { get; set; }
    public string LastName { get; set; }
    public bool Archived { get; set; }
    public string SSN { get; set; }
    public string Gender { get; set; }
    public DateTime DOB { get; set; }
    public string Type { get; set; }
    public DateTime? LastSeen { get; set; }
    public DateTime? NextVisit { get; set; }
    /// <summary>
    /// Balance and GiftCards are numeric doubles, while Rewards, PrePaids and Membership are
    /// carried as strings, so any totals over the latter need parsing first.
    /// </summary>
    public double Balance { get; set; }
    public string Rewards { get; set; }
    public double GiftCards { get; set; }
    public string PrePaids { get; set; }
    public string Membership { get; set; }
    /// <summary>
    /// Age is stored next to DOB and is not derived from it in this class, so the two agree only if
    /// whoever fills the object computes Age from DOB.
    /// </summary>
    public int Age { get; set; }
    public string Cellphone { get; set; }
    public string Email { get; set; }
    public string Picture { get; set; }
}

/// <summary>
/// A generic contact entry: Type names the channel and Value holds the number or address, and the
/// boolean permissions apply to that single entry; nothing here stops more than one entry having
/// PrimaryMethod set.
/// </summary>
public class PatientRecordContactResponse
{
    public string Type { get; set; }
    public string Value { get; set; }
    public bool PrimaryMethod { get; set; }
    public bool PermissionToCall { get; set; }
    public bool PermissionToText { get; set; }
    public bool LeaveVoicemail { get; set; }
    public bool LeaveMessageAnotherPerson { get; set; }
    public bool AppointmentReminder { get; set; }
    public bool MedicalInformation { get; set; }
    public bool SpecialOffers { get; set; }
    public string BestTimeCall { get; set; }
}

/// <summary>
/// The three use flags are independent booleans, so any mix of medical, office and internet use can
/// be recorded for the consent date given in DateOfConsent.
/// </summary>
public class PatientRecordPhotoConsentResponse
{
    public int PatientId { get; set; }
    public DateTime DateOfConsent { get; set; }
    public string PhotoLimitationDetails { get; set; }
    public bool MedicalUse { get; set; }
    public bool OfficeUse { get; set; }
    public bool InternetUse { get; set; }
}

public class OccupationStatusResponse
{
    public string EmployeeStatus { get; set; }
    public string Name { get; set; }
    public bool Disabled { get; set; }
}

public class DeletePatientResponse
{
    public DeletePatientResponse()
    {
        // Starting Errors as an empty list lets callers add messages without a null check; Success
        // starts false, so a response is reported as failed until code sets it.
        Errors = new List<string>();
    }
    public bool Success { get; set; }
    public List<string> Errors { get; set; }
}

/// <summary>
/// StartDate is nullable, but Confirmed and the reminder and cleared dates are not, so an
/// appointment never confirmed or reminded reads default(DateTime) in those fields.
/// </summary>
public class SchedulingAppointmentsResponse
{
    public int Id { get; set; }
    public int PatientId { get; set; }
    public string PatientFirstName { get; set; }
    public string PatientLastName { get; set; }
    public DateTime DOB { get; set; }
    public int EventTypeId { get; set; }
    public string EventTypeName { get; set; }
    public string EventTypeCategoryName { get; set; }
    public string Reason { get; set; }
    public DateTime? StartDate { get; set; }
    public int Duration { get; set; }
    public bool Cancelled { get; set; }
    public bool CheckedIn { get; set; }
    public bool CheckedOut { get; set; }
    public bool NoShow { get; set; }
    public bool Deleted { get; set; }
    public DateTime Confirmed { get; set; }
    public DateTime EmailReminderDate { get; set; }
    public DateTime TextReminderDate { get; set; }
    public DateTime ConfirmationCleared { get; set; }
    public string CancelReason { get; set; }
    public int ProviderId { get; set; }
    public string ProviderName { get; set; }
    public int ServiceFacilityId { get; set; }
    public string LocationName { get; set; }
    public string BackgroundColor { get; set; }
    /// <summary>
    /// Left without an initializer, so this is null until assigned, unlike ScheduleDays and
    /// FacilityIds below, which start as empty lists.
    /// </summary>
    public List<int> ApptResourcesIds { get; set; }
    public string Comments { get; set; }
    public string Status { get; set; }
    public string Cellphone { get; set; }
    public string PatientPhotoUrl { get; set; }
    public string ProviderPhotoUrl { get; set; }
    public string LocationCode { get; set; }
}

public class SchedulingApptResourceSchedule
{
    public int ApptResourceId { get; set; }
    public string ApptResourceName { get; set; }
    /// <summary>
    /// Initialized inline so a freshly built resource schedule can have days added straight away.
    /// </summary>
    public List<SchedulingScheduleDay> ScheduleDays { get; set; } = new List<SchedulingScheduleDay>();
}

public class SchedulingScheduleDay
{
    public int ScheduleId { get; set; }
    public DateTime Day { get; set; }
    public bool IsWorkDay { get; set; }
    /// <summary>
    /// StartTime and EndTime are full DateTime values kept beside Day; the class does not check
    /// that they fall on Day or that EndTime comes after StartTime.
    /// </summary>
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    public bool AllFacilities { get; set; }
    /// <summary>
    /// Initialized empty; with AllFacilities true the list may stay empty, so readers should test
    /// AllFacilities before treating an empty list as "no facilities".
    /// </summary>
    public List<int> FacilityIds { get; set; } = new List<int>();
}

public class SchedulingAppointmentCategoriesResponse
{
    public int Id { get; set; }
    public string Name { get; set; }
    public bool Disabled { get; set; }
}

public class SchedulingAppointmentTypeProvidersResponse
{
    public int Id { get; set; }
    public string Name { get; set; }
    public int AppointmentResourceId { get; set; }
    public bool Disabled { get; set; }
    public bool AppointmentResourceDisabled { get; set; }
    public string PhotoUrl { get; set; }
}

/// <summary>
/// OrderNum is carried with each reason but nothing here sorts by it; callers that show reasons in
/// order must sort on it themselves.
/// </summary>
public class SchedulingReasonApptCancelResponse
{
    public int Id { get; set; }
    public string Label { get; set; }
    public int OrderNum { get; set; }
    public bool Disabled { get; set; }
}

/// <summary>
/// Same shape as the cancel reasons above plus a Color string for each confirm reason.
/// </summary>
public class SchedulingReasonApptConfirmsResponse
{
    public int Id { get; set; }
    public string Label { get; set; }
    public int OrderNum { get; set; }
    public string Color { get; set; }
    public bool Disabled { get; set; }
}

public class SchedulingOfficeAppointmentResponse
{
    public int Id { get; set; }
    public DateTime AppointmentDateTime { get; set; }
    public int Duration { get; set; }
    public string Reason { get; set; }
    public string Comments { get; set; }
    public int LocationId { get; set; }
    public int AppointmentTypeId { get; set; }
    /// <summary>
    /// Resources are split by kind into three lists here, whereas the appointment list responses
    /// carry one combined ApptResourcesIds list; all three lists are null until assigned.
    /// </summary>
    public List<int> PeopleApptResourceIds { get; set; }
    public List<int> RoomApptResourceIds { get; set; }
    public List<int> EquiptmentApptResourceIds { get; set; }
    public bool Deleted { get; set; }
}

/// <summary>
/// Status is a free string while Cancelled, CheckedIn, CheckedOut, NoShow and Deleted are separate
/// flags, so the object itself does not keep them consistent with each other.
/// </summary>
public class PatientAppointment
{
    public int Id { get; set; }
    public DateTime DateTime { get; set; }
    public int Duration { get; set; }
    public int LocationId { get; set; }
    public string LocationName { get; set; }
    public string LocationCode { get; set; }
    public int ProviderId { get; set; }
    public string ProviderName { get; set; }
    public int EventTypeId { get; set; }
    public string Reason { get; set; }
    public int AppointmentCategoryId { get; set; }
    public string AppointmentCategoryName { get; set; }
    public string Status { get; set; }
    public bool Cancelled { get; set; }
    public bool CheckedIn { get; set; }
    public bool CheckedOut { get; set; }
    public bool NoShow { get; set; }
    public bool Deleted { get; set; }
    public DateTime Confirmed { get; set; }
}

public class SchedulingPatientAppointmentChangesResponse
{
    /// <summary>
    /// Each instance records one change to an appointment, copying the appointment's fields at that
    /// time together with the ids and names of the users who created, cancelled, checked in,
    /// checked out, confirmed or deleted it.
    /// </summary>
    public int ApptChangeId { get; set; }
    public int ChangeUserId { get; set; }
    public string ChangeUserFirstName { get; set; }
    public string ChangeUserLastName { get; set; }
    public string Computer { get; set; }
    public string OSUser { get; set; }
    public DateTime ChangeTime { get; set; }
    public int ApptId { get; set; }
    /// <summary>
    /// PatientId is a string here although other classes in this file use int for it, so joining
    /// change records to patient records needs a conversion.
    /// </summary>
    public string PatientId { get; set; }
    public string PatientFirstName { get; set; }
    public string PatientLastName { get; set; }
    public string External_Apptid { get; set; }
    public DateTime ApptDate { get; set; }
    public int ApptDuration { get; set; }
    public string Provider { get; set; }
    public string Reason { get; set; }
    public bool Approved { get; set; }
    public bool Cancelled { get; set; }
    public bool Checkedin { get; set; }
    public DateTime Canceltime { get; set; }
    public DateTime CheckInTime { get; set; }
    public DateTime CheckOutTime { get; set; }
    public bool CheckedOut { get; set; }
    public int CreateUserId { get; set; }
    public string CreateUserFirstName { get; set; }
    public string CreateUserLastName { get; set; }
    public string CreateSystem { get; set; }
    public DateTime CreateDate { get; set; }
    public int CancelUserId { get; set; }
    public string CancelUserFirstName { get; set; }
    public string CancelUserLastName { get; set; }
    public int CheckInUserId { get; set; }
    public string CheckInUserFirstName { get; set; }
    public string CheckInUserLastName { get; set; }
    public int CheckOutUserId { get; set; }
    public string CheckOutUserFirstName { get; set; }
    public string CheckOutUserLastName { get; set; }
    public string Comments { get; set; }
    public string Facility { get; set; }
    /// <summary>
    /// TotalCharge, TotalPaid and AmountCollected are separate doubles; no balance or difference
    /// between them is computed in this class.
    /// </summary>
    public double TotalCharge { get; set; }
    public double TotalPaid { get; set; }
    public double AmountCollected { get; set; }
    public string CollectionMethod { get; set; }
    public string TransactionId { get; set; }
    public int EventTypeId { get; set; }
    public string EventTypeName { get; set; }
    public int PatientTreatmentPlanId { get; set; }
    public string PatientTreatmentPlanName { get; set; }
    public bool NoShow { get; set; }
    public string WFStatus { get; set; }
    public DateTime LastWFChange { get; set; }
    public DateTime Confirmed { get; set; }
    public int DeletedUserId { get; set; }
    public string DeletedUserFirstName { get; set; }
    public string DeletedUserLastName { get; set; }
    public DateTime DeletedDate { get; set; }
    public int ConfirmedUserId { get; set; }
    public string ConfirmedUserFirstName { get; set; }
    public string ConfirmedUserLastName { get; set; }
    public int ReasonApptCancelId { get; set; }
    public string ReasonApptCancelName { get; set; }
    public DateTime EmailReminderDate { get; set; }
    public DateTime TextReminderDate { get; set; }
    public bool IsSync { get; set; }
    public bool MyAppointmentNowEmailSent { get; set; }
    public bool MyAppointmentNowSmsSent { get; set; }
    public string Patient { get; set; }
    public int MyAppointmentNowId { get; set; }
}

public class SchedulingOfficeAppointmentsResponse
{
    public int Id { get; set; }
    public int EventTypeId { get; set; }
    public string EventTypeName { get; set; }
    public string EventTypeCategoryName { get; set; }
    public string Reason { get; set; }
    public DateTime? StartDate { get; set; }
    public int Duration { get; set; }
    public int ServiceFacilityId { get; set; }
    public string ServiceFacilityCode { get; set; }
    public string BackgroundColor { get; set; }
    public List<int> ApptResourcesIds { get; set; }
    public string Comments { get; set; }
    public bool IsRecurring { get; set; }
}

public class SchedulingPatientAppointmentsHistoryWidgetsResponse
{
    /// <summary>
    /// Both lists hold PatientAppointmentHistoryGroup name/value pairs, one grouped by category and
    /// one by status; neither is initialized, so both are null until assigned, and LastVisit is
    /// null when there is no visit.
    /// </summary>
    public List<PatientAppointmentHistoryGroup> AppointmentsByCategory { get; set; }
    public List<PatientAppointmentHistoryGroup> AppointmentsByStatus { get; set; }
    public DateTime? LastVisit { get; set; }
    public int TotalAppointments { get; set; }
    public int CancelledAppointments { get; set; }
    public int NoShowAppointments { get; set; }
}

public class PatientAppointmentHistoryGroup
{
    public string Name { get; set; }
    public int Value { get; set; }
}

public class GetAppointmentsResourcesRequest
{
    /// <summary>
    /// Every member is nullable, so each filter can be left out; null means "not supplied", which
    /// keeps an id of 0 distinct from an absent one.
    /// </summary>
    public int? AppointmentTypeId { get; set; }
    public int? ProviderId { get; set; }
    public DateTime? Date { get; set; }
    public int? Duration { get; set; }
    public int? LocationId { get; set; }
    public int? AppointmentId { get; set; }
}

public class AppointmentsResourcesResponse
{
    public int Id { get; set; }
    public int Type { get; set; }
    public string Name { get; set; }
    public string DownloadPhotoUrl { get; set; }
    /// <summary>
    /// A resource reports its conflicts as two flags plus ConflictCount, and two more flags tell
    /// whether the appointment type or the provider requires it, so one resource can be both
    /// required and in conflict.
    /// </summary>
    public bool AlreadyBookingConflict { get; set; }
    public bool TimeConflict { get; set; }
    public bool RequiredByAppointmentType { get; set; }
    public bool RequiredByProvider { get; set; }
    public int ConflictCount { get; set; }
}

public class TreatmentPlansSource
{
    public int TreatmentPlanId { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public int DefaultProviderId { get; set; }
    public int DefaultAnesthId { get; set; }
    public int DefaultNurseId { get; set; }
    public int DefaultCoordinatorId { get; set; }
    public int DefaultFacilityId { get; set; }
    public int DefaultProcFacilityId { get; set; }
    public int DefaultRecoveryFacilityId { get; set; }
    public int StarterTreatmentStageId { get; set; }
    public bool Disabled { get; set; }
    public bool IsProviderRequired { get; set; }
    public bool IsAnesthRequired { get; set; }
    public bool IsNurseRequired { get; set; }
    public bool IsCoordinatorRequired { get; set; }
    public bool IsFacilityRequired { get; set; }
    public bool IsProcFacilityRequired { get; set; }
    public bool IsRecoveryFacilityRequired { get; set; }
    /// <summary>
    /// StarterTreatmentStageSource is a separate reference from the TreatmentStageSource list, so
    /// the starter stage may also appear in that list, and StarterTreatmentStageId is not checked
    /// against either.
    /// </summary>
    public TreatmentStageSource StarterTreatmentStageSource { get; set; }
    public List<TreatmentStageSource> TreatmentStageSource { get; set; }
}

public class TreatmentStageSource
{
    public int TreatmentStageId { get; set; }
    public string Label { get; set; }
    public string Name { get; set; }
    public bool Disabled { get; set; }
    public int ChangePlanStatus { get; set; }
    public int PlanCancelType { get; set; }
    public bool MarkAsSkipped { get; set; }
    public bool Inquiry { get; set; }
    public int OrderNumAssigned { get; set; }
    /// <summary>
    /// A stage holds its steps here, and each step can point back to its stage through its own
    /// TreatmentStageSource property, so once both links are set the object graph has a cycle that
    /// a recursive walk must stop at.
    /// </summary>
    public List<TreatmentStageStepsSource> TreatmentStageStepsSource { get; set; }
}

public class TreatmentStageStepsSource
{
    public int TreatmentStepId { get; set; }
    public string StepName { get; set; }
    public string DisplayName { get; set; }
    public int StepType { get; set; }
    public int ObjectId { get; set; }
    public int AssignedToId { get; set; }
    public int TreatmentStageId { get; set; }
    public int DaysAfter { get; set; }
    public bool Disabled { get; set; }
    /// <summary>
    /// DaysAfter, DaysRelation, StepType, StepCategory and Type are plain ints with no enum or
    /// range check in this class.
    /// </summary>
    public int DaysRelation { get; set; }
    public int StepCategory { get; set; }
    public bool AutomaticallyPerform { get; set; }
    public bool SkipManualStep { get; set; }
    public int SkipManualStepAfterValue { get; set; }
    public int ObjectId2 { get; set; }
    public string Message { get; set; }
    public int Type { get; set; }
    public int OrderNum { get; set; }
    /// <summary>
    /// Back reference to the owning stage, set apart from TreatmentStageId; the two are not kept in
    /// sync here.
    /// </summary>
    public TreatmentStageSource TreatmentStageSource { get; set; }
}

public class TreatmentStageAdded
{
    /// <summary>
    /// Holds one pair of ids, the TreatmentStageId and a NewTreatmentStageId; a set of these can be
    /// used as a lookup from one id to the other.
    /// </summary>
    public int TreatmentStageId { get; set; }
    public int NewTreatmentStageId { get; set; }
}

public class TreatmentStepAdded
{
    /// <summary>
    /// Same id pairing as TreatmentStageAdded, for steps.
    /// </summary>
    public int TreatmentStepId { get; set; }
    public int NewTreatmentStepId { get; set; }
}

namespace JaltaLio.DataAccess
{
    /// <summary>
    /// SellerId and ProviderId are separate ints, so the seller and the provider of a package item
    /// may differ.
    /// </summary>
    public class BillingInvoiceItemsPackage
    {
        public int Id { get; set; }
        public DateTime ServiceDate { get; set; }
        public int SellerId { get; set; }
        public int ProviderId { get; set; }
    }

    public class BillingGetPatientPrepaidItemsRequest
    {
        /// <summary>
        /// The two identity fields come first in each billing request here, before the request's
        /// own fields, which are separated by a blank line.
        /// </summary>
        public string RequestPracticeMembershipUserName { get; set; }
        public string RequestUser { get; set; }

        public int PatientId { get; set; }
        public int InvoiceId { get; set; }
        public string ItemType { get; set; }
        /// <summary>
        /// Categories is not initialized, so it is null unless the caller fills it.
        /// </summary>
        public List<string> Categories { get; set; }
        public string Name { get; set; }
    }

    public class BillingPatientPrepaidItemsResponse
    {
        public List<BillingPatientPrepaidItem> PatientPrepaidItems { get; set; }

        /// <summary>
        /// The constructor starts the list empty, so a response with no prepaid items serializes or
        /// iterates as an empty collection, not null.
        /// </summary>
        public BillingPatientPrepaidItemsResponse()
        {
            PatientPrepaidItems = new List<BillingPatientPrepaidItem>();
        }
    }

    public class BillingRemoveInvoicePrepaidItemRequest
    {
        public string RequestPracticeMembershipUserName { get; set; }
        public string RequestUser { get; set; }

        public int Id { get; set; }
        /// <summary>
        /// ComputerName and ComputerUserName travel with the removal request next to the item Id.
        /// </summary>
        public string ComputerName { get; set; }
        public string ComputerUserName { get; set; }
    }

    public class BillingUpdateInvoicePrepaidItemRequest
    {
        public string RequestPracticeMembershipUserName { get; set; }
        public string RequestUser { get; set; }

        public int Id { get; set; }
        /// <summary>
        /// Quantity is a double, so fractional quantities can be sent; RedeemDate is non-nullable,
        /// so an unset value goes through as default(DateTime).
        /// </summary>
        public double Quantity { get; set; }
        public DateTime RedeemDate { get; set; }
        public int ProviderId { get; set; }
        public int SellerId { get; set; }
        public string ComputerName { get; set; }
        public string ComputerUserName { get; set; }
    }

    public class BillingLocationsResponse
    {
        public List<BillingLocation> Locations { get; set; }

        /// <summary>
        /// Same empty-list start as the prepaid items response, so callers can add locations at
        /// once.
        /// </summary>
        public BillingLocationsResponse()
        {
            Locations = new List<BillingLocation>();
        }
    }

    public class BillingPatientsResponse
    {
        public List<BillingScheduledPatient> ScheduledPatients { get; set; }
        public List<BillingPatient> AllOtherPatients { get; set; }

        public BillingPatientsResponse()
        {
            // Both lists start empty, so a response can be built by adding scheduled patients to
            // one list and all others to the second without null checks.
            ScheduledPatients = new List<BillingScheduledPatient>();
            AllOtherPatients = new List<BillingPatient>();
        }
    }
}
