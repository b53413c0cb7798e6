/*
 * Groups patient, practice, appointment, insurance, messaging and treatment pathway values into
 * one object graph. The top-level class has 33 properties, and each is typed by its own nested
 * class named with a leading underscore. There are no methods, constructors or defaults, so
 * whoever fills the graph must create every group it needs. An unset group stays null, and reading
 * a field through it throws NullReferenceException. The nested classes share no base type, even
 * where their fields match, so values can only move between them field by field.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Carries values only. Every property can be read and written, and nothing checks that the
	/// groups agree with each other.
	/// </summary>
	public class MergeTagsData
	{
		/// <summary>
		/// Each group property starts null. Check it before reading its fields, because, for
		/// example, TreatmentPathwayNextAppt.DateTime throws when that group was never assigned.
		/// </summary>
		public _PracticeCulture PracticeCulture { get; set; }
		/// <summary>
		/// Inside MergeTagsData, the simple name System in an expression binds to this property,
		/// not to the namespace. Code added to this class must write global::System to reach the
		/// namespace.
		/// </summary>
		public _System System { get; set; }
		public _PersonalInfo PersonalInfo { get; set; }
		public _PresentAddress PresentAddress { get; set; }
		public _PermanentAddress PermanentAddress { get; set; }
		public _EmployerAddress EmployerAddress { get; set; }
		public _EmergencyContact EmergencyContact { get; set; }
		public _PrimaryInsurance PrimaryInsurance { get; set; }
		public _SecondaryInsurance SecondaryInsurance { get; set; }
		public _ResponsibleParty ResponsibleParty { get; set; }
		public _ResponsiblePartyEmployer ResponsiblePartyEmployer { get; set; }
		public _TreatmentPathwayPrevAppt TreatmentPathwayPrevAppt { get; set; }
		public _TreatmentPathwayNextAppt TreatmentPathwayNextAppt { get; set; }
		public _TreatmentPathwayProcAppt TreatmentPathwayProcAppt { get; set; }
		public _TreatmentPathwayProvider TreatmentPathwayProvider { get; set; }
		public _TreatmentPathwayOthers TreatmentPathwayOthers { get; set; }
		public _TreatmentPathwayOffice TreatmentPathwayOffice { get; set; }
		public _TreatmentPathwayProcLocation TreatmentPathwayProcLocation { get; set; }
		public _TreatmentPathwayRecoveryFacility TreatmentPathwayRecoveryFacility { get; set; }
		public _TreatmentPathwayReferral TreatmentPathwayReferral { get; set; }
		public _TreatmentPathwayAppointments TreatmentPathwayAppointments { get; set; }
		public _Appointment Appointment { get; set; }
		public _ReminderActionEmail ReminderActionEmail { get; set; }
		public _MyJaltaLio MyJaltaLio { get; set; }
		public _MyAppointmentNow MyAppointmentNow { get; set; }
		public _TextNow TextNow { get; set; }
		public _TotalAwardPoints TotalAwardPoints { get; set; }
		public _PatientMembershipPlan PatientMembershipPlan { get; set; }
		public _RampLead RampLead { get; set; }
		public _Practice Practice { get; set; }
		public _Telehealth Telehealth { get; set; }
		public _AppointmentReminderActions AppointmentReminderActions { get; set; }
		public _DataPoint DataPoint { get; set; }

		/// <summary>
		/// Holds the appointment's own time, length, provider, reason and comments. It also holds a
		/// separate set for a cancelled appointment, where the time appears both inside
		/// CancelledAppointmentDateTime and as the string CancelledAppointmentTime. Nothing here
		/// keeps those two in step.
		/// </summary>
		public class _Appointment
		{
			/// <summary>
			/// This DateTime is non-nullable. If it is never set it holds DateTime.MinValue
			/// (0001-01-01 00:00), which cannot be told apart from a real value by type alone.
			/// </summary>
			public DateTime DateTime { get; set; }
			/// <summary>
			/// Duration is a bare int with no unit recorded here, and an unset value reads as 0.
			/// </summary>
			public int Duration { get; set; }
			public string Provider { get; set; }
			public string Reason { get; set; }
			public string Comments { get; set; }
			public DateTime CancelledAppointmentDateTime { get; set; }
			public string CancelledAppointmentProvider { get; set; }
			public string CancelledAppointmentTime { get; set; }
			public string CancelledAppointmentReason { get; set; }
			/// <summary>
			/// The facility address is split like the other address groups, with Zip and Zip4 as
			/// separate strings. This class enforces no format on any of them.
			/// </summary>
			public string FacilityName { get; set; }
			public string FacilityAddress { get; set; }
			public string FacilityCity { get; set; }
			public string FacilityState { get; set; }
			public string FacilityZip { get; set; }
			public string FacilityZip4 { get; set; }
			public string FacilityPhone { get; set; }
			public string FacilityFax { get; set; }
		}

		/// <summary>
		/// Four string slots, one per action. The class does not constrain what they contain.
		/// </summary>
		public class _AppointmentReminderActions
		{
			public string Confirm { get; set; }
			public string ReferToFriend { get; set; }
			public string MapWithGoogle { get; set; }
			public string AddToCalendar { get; set; }
		}

		/// <summary>
		/// Every field is a string. Allergies, diagnoses, measurements, prescriptions and vital
		/// signs all arrive here as text, and any structure is left to whoever builds the string.
		/// </summary>
		public class _DataPoint
		{
			public string AllAllergies { get; set; }
			public string MRAllergies { get; set; }
			public string CurrentAllergies { get; set; }
			public string MRAppointment { get; set; }
			public string AllDiagnosis { get; set; }
			public string CurrentDiagnosis { get; set; }
			public string MRDiagnosis { get; set; }
			public string MRLeftTEFillVolumeRecords { get; set; }
			public string MRPostopMeasurements { get; set; }
			public string MRPreopMeasurements { get; set; }
			public string AllProcedures { get; set; }
			public string MRPrescription { get; set; }
			public string MRProcedure { get; set; }
			public string MRRightTEFillVolumeRecords { get; set; }
			public string MRVitalSigns { get; set; }
		}

		/// <summary>
		/// Holds a contact's name, address, three phone numbers and relationship. Unlike
		/// _PresentAddress, the street line is named ContactAddress.
		/// </summary>
		public class _EmergencyContact
		{
			public string FirstName { get; set; }
			public string MiddleInitial { get; set; }
			public string LastName { get; set; }
			public string NickName { get; set; }
			public string ContactAddress { get; set; }
			public string Apt { get; set; }
			public string City { get; set; }
			public string State { get; set; }
			public string Zip { get; set; }
			public string Zip4 { get; set; }
			public string HomePhone { get; set; }
			public string WorkPhone { get; set; }
			public string Cellphone { get; set; }
			public string Relationship { get; set; }
		}

		/// <summary>
		/// Has the same field set as _ResponsiblePartyEmployer but is a distinct type, so one
		/// cannot be assigned to the other without copying each field.
		/// </summary>
		public class _EmployerAddress
		{
			public string Employer { get; set; }
			public string Address { get; set; }
			public string City { get; set; }
			public string State { get; set; }
			public string Zip { get; set; }
			public string Zip4 { get; set; }
			public string Phone { get; set; }
			public string Fax { get; set; }
			public string Occupation { get; set; }
		}

		public class _MyAppointmentNow
		{
			public string Url { get; set; }
		}

		/// <summary>
		/// Holds three invite URL strings side by side. Which one is used is decided outside this
		/// class.
		/// </summary>
		public class _MyJaltaLio
		{
			public string UrlInvite { get; set; }
			public string LegacyUrlInvite { get; set; }
			public string NewMyJaltaLioUrlInvite { get; set; }
		}

		/// <summary>
		/// ChargeAmount is a double, so amounts carry binary floating-point rounding; for example,
		/// 0.1 + 0.2 yields 0.30000000000000004. ChargeDate reads DateTime.MinValue when unset.
		/// </summary>
		public class _PatientMembershipPlan
		{
			public string Name { get; set; }
			public DateTime ChargeDate { get; set; }
			public double ChargeAmount { get; set; }
			public string ChargeCard { get; set; }
		}

		/// <summary>
		/// Mirrors _PresentAddress, except that its phones are PermanentPhone and AlternateNumber
		/// rather than HomePhone and CellPhone.
		/// </summary>
		public class _PermanentAddress
		{
			public string Address { get; set; }
			public string Apt { get; set; }
			public string City { get; set; }
			public string State { get; set; }
			public string Zip { get; set; }
			public string Zip4 { get; set; }
			public string PermanentPhone { get; set; }
			public string AlternateNumber { get; set; }
		}

		/// <summary>
		/// DOB is non-nullable, so an unknown birth date shows as DateTime.MinValue. FaceShot is
		/// raw image bytes and stays null unless set. Interpreter defaults to false, and BalanceDue
		/// is a double that defaults to 0.
		/// </summary>
		public class _PersonalInfo
		{
			public string LastName { get; set; }
			public string FirstName { get; set; }
			public DateTime DOB { get; set; }
			public string MiddleInitial { get; set; }
			public string NickName { get; set; }
			public string Title { get; set; }
			public string EmailAddress { get; set; }
			public string PatientID { get; set; }
			public string ChartNumber { get; set; }
			public string SSN { get; set; }
			public string Sex { get; set; }
			public string MaritalStatus { get; set; }
			public string Religion { get; set; }
			public string Language { get; set; }
			public bool Interpreter { get; set; }
			public byte[] FaceShot { get; set; }
			public string Race { get; set; }
			public double BalanceDue { get; set; }
			public string ReferralSource { get; set; }
		}

		public class _Practice
		{
			public string Name { get; set; }
			public string PhoneNumber { get; set; }
		}

		/// <summary>
		/// Holds the culture code and the phone and date format patterns as plain strings. No
		/// parsing or validation happens here.
		/// </summary>
		public class _PracticeCulture
		{
			public string Code { get; set; }
			public string PhoneFormat { get; set; }
			public string DateFormat { get; set; }
		}

		public class _PresentAddress
		{
			public string Address { get; set; }
			public string Apt { get; set; }
			public string City { get; set; }
			public string State { get; set; }
			public string Zip { get; set; }
			public string Zip4 { get; set; }
			public string HomePhone { get; set; }
			public string CellPhone { get; set; }
		}

		/// <summary>
		/// Carries the insured person's names, relationship and employer, which _SecondaryInsurance
		/// lacks; otherwise the two classes have the same fields. Copays are doubles that default
		/// to 0, so a missing copay reads as zero.
		/// </summary>
		public class _PrimaryInsurance
		{
			public string InsuranceCompany { get; set; }
			public string InsuranceCode { get; set; }
			public string PolicyNumber { get; set; }
			public string GroupNumber { get; set; }
			public string ClaimsAddress { get; set; }
			public string City { get; set; }
			public string State { get; set; }
			public string Zip { get; set; }
			public string Zip4 { get; set; }
			public string Phone { get; set; }
			public string Fax { get; set; }
			public double InNetworkCopay { get; set; }
			public double OutofNetworkCopay { get; set; }
			public string InsuredLastName { get; set; }
			public string InsuredFirstName { get; set; }
			public string InsuredRelationship { get; set; }
			public string InsuredEmployerName { get; set; }
		}

		/// <summary>
		/// ReceivedDateTime and DOB both read DateTime.MinValue when unset. ProceduresofInterest is
		/// a single string, not a list.
		/// </summary>
		public class _RampLead
		{
			public DateTime ReceivedDateTime { get; set; }
			public string FirstName { get; set; }
			public string MiddleName { get; set; }
			public string LastName { get; set; }
			public DateTime DOB { get; set; }
			public string Cell { get; set; }
			public string Email { get; set; }
			public string ReferralSource { get; set; }
			public string ReferralDetail { get; set; }
			public string ProceduresofInterest { get; set; }
		}

		public class _ReminderActionEmail
		{
			public string FriendName { get; set; }
			public string MyName { get; set; }
			public string EmailContent { get; set; }
		}

		/// <summary>
		/// Keeps its address inline rather than through a nested address type, and has no Apt
		/// field, unlike _PresentAddress.
		/// </summary>
		public class _ResponsibleParty
		{
			public string Relationship { get; set; }
			public string LastName { get; set; }
			public string FirstName { get; set; }
			public string MiddleInitial { get; set; }
			public string NickName { get; set; }
			public DateTime DOB { get; set; }
			public string SSN { get; set; }
			public string Address { get; set; }
			public string City { get; set; }
			public string State { get; set; }
			public string Zip { get; set; }
			public string Zip4 { get; set; }
			public string HomePhone { get; set; }
			public string CellPhone { get; set; }
		}

		public class _ResponsiblePartyEmployer
		{
			public string Employer { get; set; }
			public string Address { get; set; }
			public string City { get; set; }
			public string State { get; set; }
			public string Zip { get; set; }
			public string Zip4 { get; set; }
			public string Phone { get; set; }
			public string Fax { get; set; }
			public string Occupation { get; set; }
		}

		/// <summary>
		/// Matches _PrimaryInsurance up to OutofNetworkCopay but has no insured-person fields.
		/// </summary>
		public class _SecondaryInsurance
		{
			public string InsuranceCompany { get; set; }
			public string InsuranceCode { get; set; }
			public string PolicyNumber { get; set; }
			public string GroupNumber { get; set; }
			public string ClaimsAddress { get; set; }
			public string City { get; set; }
			public string State { get; set; }
			public string Zip { get; set; }
			public string Zip4 { get; set; }
			public string Phone { get; set; }
			public string Fax { get; set; }
			public double InNetworkCopay { get; set; }
			public double OutofNetworkCopay { get; set; }
		}

		/// <summary>
		/// The DateTime property shares its name with its type, which C# allows. UserSignature is
		/// raw bytes that stay null unless set.
		/// </summary>
		public class _System
		{
			public DateTime DateTime { get; set; }
			public string UserName { get; set; }
			public string UserTitle { get; set; }
			public string UserEmail { get; set; }
			public byte[] UserSignature { get; set; }
		}

		public class _Telehealth
		{
			public string AppointmentJoinURL { get; set; }
		}

		public class _TextNow
		{
			public string Url { get; set; }
		}

		/// <summary>
		/// Both values are doubles defaulting to 0, so an unset total and a zero balance look the
		/// same.
		/// </summary>
		public class _TotalAwardPoints
		{
			public double AwardPoints { get; set; }
			public double ValueofAwardPoints { get; set; }
		}

		/// <summary>
		/// All and Other each have a TF-prefixed counterpart, and all four are plain strings.
		/// </summary>
		public class _TreatmentPathwayAppointments
		{
			public string All { get; set; }
			public string Other { get; set; }
			public string TFAll { get; set; }
			public string TFOther { get; set; }
		}

		/// <summary>
		/// Has the same five fields as _TreatmentPathwayProcAppt. _TreatmentPathwayPrevAppt has
		/// these five plus the coordinator's last and first names.
		/// </summary>
		public class _TreatmentPathwayNextAppt
		{
			public DateTime DateTime { get; set; }
			public int Duration { get; set; }
			public string Provider { get; set; }
			public string Reason { get; set; }
			public string Comments { get; set; }
		}

		/// <summary>
		/// _TreatmentPathwayProcLocation and _TreatmentPathwayRecoveryFacility have this same
		/// eight-field shape, but all three remain separate types.
		/// </summary>
		public class _TreatmentPathwayOffice
		{
			public string Name { get; set; }
			public string Address { get; set; }
			public string City { get; set; }
			public string State { get; set; }
			public string Zip { get; set; }
			public string Zip4 { get; set; }
			public string Phone { get; set; }
			public string Fax { get; set; }
		}

		/// <summary>
		/// Splits each role's name into last and first only, with no middle name or title.
		/// </summary>
		public class _TreatmentPathwayOthers
		{
			public string AssistantLastName { get; set; }
			public string AssistantFirstName { get; set; }
			public string CoordinatorLastName { get; set; }
			public string CoordinatorFirstName { get; set; }
			public string AnesthesiologistLastName { get; set; }
			public string AnesthesiologistFirstName { get; set; }
		}

		public class _TreatmentPathwayPrevAppt
		{
			public DateTime DateTime { get; set; }
			public int Duration { get; set; }
			public string Provider { get; set; }
			public string Reason { get; set; }
			public string Comments { get; set; }
			public string CoordinatorLastName { get; set; }
			public string CoordinatorFirstName { get; set; }
		}

		public class _TreatmentPathwayProcAppt
		{
			public DateTime DateTime { get; set; }
			public int Duration { get; set; }
			public string Provider { get; set; }
			public string Reason { get; set; }
			public string Comments { get; set; }
		}

		public class _TreatmentPathwayProcLocation
		{
			public string Name { get; set; }
			public string Address { get; set; }
			public string City { get; set; }
			public string State { get; set; }
			public string Zip { get; set; }
			public string Zip4 { get; set; }
			public string Phone { get; set; }
			public string Fax { get; set; }
		}

		/// <summary>
		/// Signature is raw bytes and stays null unless set; every other field is a string.
		/// </summary>
		public class _TreatmentPathwayProvider
		{
			public string Name { get; set; }
			public string License { get; set; }
			public string Email { get; set; }
			public string Address { get; set; }
			public string City { get; set; }
			public string State { get; set; }
			public string Zip { get; set; }
			public string Zip4 { get; set; }
			public string Phone { get; set; }
			public string Fax { get; set; }
			public byte[] Signature { get; set; }
		}

		public class _TreatmentPathwayRecoveryFacility
		{
			public string Name { get; set; }
			public string Address { get; set; }
			public string City { get; set; }
			public string State { get; set; }
			public string Zip { get; set; }
			public string Zip4 { get; set; }
			public string Phone { get; set; }
			public string Fax { get; set; }
		}

		/// <summary>
		/// Uses three numbered source and detail pairs rather than a list, so at most three
		/// referrals fit and a fourth has no slot.
		/// </summary>
		public class _TreatmentPathwayReferral
		{
			public string Source1 { get; set; }
			public string Detail1 { get; set; }
			public string Source2 { get; set; }
			public string Detail2 { get; set; }
			public string Source3 { get; set; }
			public string Detail3 { get; set; }
		}
	}
}
