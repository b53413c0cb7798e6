/*
 * Fills an NCScript request object one section at a time from practice, location, prescriber,
 * staff and patient records, using extension methods that each build and assign one part of the
 * script. Text fields pass through nullIfNonValid, so blank values become null and ampersands
 * become "and". A caller builds a request by calling the needed Append methods on one script.
 * AppendPatient must run before the allergy and pharmacy methods, because they write into
 * script.Patient. AppendPatientMedications and AppendPrescription each replace the
 * OutsidePrescription list, so whichever runs last wins.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using JaltaLio.Cryptography;
using JaltaLio.DataAccess;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database
{
	public static class NewCropScript
	{
		/// <summary>
		/// Used only for staff IDs in AppendStaff, where it is put in front of the numeric id.
		/// </summary>
		public const string UserIdPrefix = "USER_";

		/// <summary>
		/// Returns null for null, empty or whitespace-only input, so blank record fields reach the
		/// script as null rather than as empty text.
		/// </summary>
		private static string nullIfNonValid(string value)
		{
			if (string.IsNullOrWhiteSpace(value))
			{
				return null;
			}
			// The replacement adds no spaces: "Smith & Sons" becomes "Smith and Sons", but "A&B"
			// becomes "AandB".
			value = value.Replace("&", "and");
			return value;
		}

		/// <summary>
		/// Fills Credentials from the NewCrop settings, picks the user role from which people are
		/// passed, and copies the practice's account ID, name, site and address into Account.
		/// </summary>
		public static void AppendAccount(this NCScript script, Practice practice, Prescriber licensedPrescriber, Prescriber supervisingPrescriber, Prescriber midLevelPrescriber, StaffUser staffUser)
		{
			script.Credentials = new CredentialsType();
			script.Credentials.partnerName = NewCrop.PartnerName;
			script.Credentials.name = NewCrop.Name;
			script.Credentials.password = NewCrop.Password;
			script.Credentials.productName = NewCrop.ProductName;
			script.Credentials.productVersion = NewCrop.ProductVersion;
			script.UserRole = new UserRoleType();
			// Role priority is staff first, then mid-level prescriber, then licensed prescriber as
			// the fallback. For example, if both a staff user and a mid-level prescriber are
			// given, the role is Staff/nurse.
			if (staffUser != null)
			{
				script.UserRole.user = UserType.Staff;
				script.UserRole.role = RoleType.nurse;
			}
			else if (midLevelPrescriber != null)
			{
				script.UserRole.user = UserType.MidlevelPrescriber;
				script.UserRole.role = RoleType.midlevelPrescriber;
			}
			else
			{
				script.UserRole.user = UserType.LicensedPrescriber;
				script.UserRole.role = RoleType.doctor;
			}
			script.Account = new AccountType();
			script.Account.ID = practice.NewCropAccountId;
			script.Account.accountName = practice.NewCropAccountName;
			script.Account.siteID = practice.NewCropSiteId;
			script.Account.AccountAddress = new AddressType();
			script.Account.AccountAddress.address1 = nullIfNonValid(practice.Address);
			script.Account.AccountAddress.address2 = nullIfNonValid(practice.Apt);
			script.Account.AccountAddress.city = nullIfNonValid(practice.City);
			script.Account.AccountAddress.state = nullIfNonValid(practice.State);
			script.Account.AccountAddress.zip = nullIfNonValid(practice.Zip);
			script.Account.AccountAddress.zip4 = nullIfNonValid(practice.Zip4);
			script.Account.AccountAddress.country = nullIfNonValid(practice.Country);
			script.Account.accountPrimaryPhoneNumber = nullIfNonValid(practice.Phone);
			script.Account.accountPrimaryFaxNumber = nullIfNonValid(practice.Fax);
		}

		public static void AppendDestination(this NCScript script, RequestedPageType requestedPage)
		{
			script.Destination = new DestinationType();
			script.Destination.requestedPage = requestedPage;
		}

		public static void AppendLocation(this NCScript script, Location location)
		{
			script.Location = new LocationType();
			// A non-blank override ID is used as is. A null or whitespace override falls back to
			// the numeric JaltaLioId, for example 17 gives "17".
			script.Location.ID = nullIfNonValid(location.JaltaLioIdOverride) ?? location.JaltaLioId.ToString();
			script.Location.locationName = location.Name;
			script.Location.LocationAddress = new AddressType();
			script.Location.LocationAddress.address1 = nullIfNonValid(location.Address);
			script.Location.LocationAddress.city = nullIfNonValid(location.City);
			script.Location.LocationAddress.state = nullIfNonValid(location.State);
			script.Location.LocationAddress.zip = nullIfNonValid(location.Zip);
			script.Location.LocationAddress.zip4 = nullIfNonValid(location.Zip4);
			script.Location.LocationAddress.country = nullIfNonValid(location.Country);
			script.Location.primaryPhoneNumber = nullIfNonValid(location.Phone);
			script.Location.primaryFaxNumber = nullIfNonValid(location.Fax);
			// The pharmacy contact number reuses the location's main phone, so both fields get the
			// same value.
			script.Location.pharmacyContactNumber = nullIfNonValid(location.Phone);
		}

		/// <summary>
		/// Does nothing when licensedPrescriber is null, so any LicensedPrescriber already on the
		/// script is kept.
		/// </summary>
		public static void AppendLicensedPrescriber(this NCScript script, Prescriber licensedPrescriber)
		{
			if (licensedPrescriber != null)
			{
				script.LicensedPrescriber = new LicensedPrescriberType();
				script.LicensedPrescriber.ID = nullIfNonValid(licensedPrescriber.JaltaLioIdOverride) ?? licensedPrescriber.JaltaLioId.ToString();
				script.LicensedPrescriber.LicensedPrescriberName = new PersonNameType();
				script.LicensedPrescriber.LicensedPrescriberName.last = nullIfNonValid(licensedPrescriber.LastName);
				script.LicensedPrescriber.LicensedPrescriberName.first = nullIfNonValid(licensedPrescriber.FirstName);
				script.LicensedPrescriber.LicensedPrescriberName.middle = nullIfNonValid(licensedPrescriber.Middle);
				// When no DEA number is recorded, the literal "NONE" is sent instead of null.
				script.LicensedPrescriber.dea = nullIfNonValid(licensedPrescriber.DeaNumber) ?? "NONE";
				script.LicensedPrescriber.prescriberStatus = PrescriberStatus.Active;
				// The flag marks the value-type prescriberStatus as present. Without it, the
				// Active status would be treated as unset.
				script.LicensedPrescriber.prescriberStatusSpecified = true;
				script.LicensedPrescriber.npi = nullIfNonValid(licensedPrescriber.NpiNumber);
				script.LicensedPrescriber.upin = nullIfNonValid(licensedPrescriber.Upin);
				script.LicensedPrescriber.licenseState = nullIfNonValid(licensedPrescriber.LicenseState);
				script.LicensedPrescriber.licenseNumber = nullIfNonValid(licensedPrescriber.LicenseNumber);
				script.LicensedPrescriber.freeformCredentials = nullIfNonValid(licensedPrescriber.FreeFormCredentials);
			}
		}

		/// <summary>
		/// Fills SupervisingDoctor with the same fields and defaults as AppendLicensedPrescriber,
		/// and skips null input the same way.
		/// </summary>
		public static void AppendSupervisingPrescriber(this NCScript script, Prescriber supervisingPrescriber)
		{
			if (supervisingPrescriber != null)
			{
				script.SupervisingDoctor = new LicensedPrescriberType();
				script.SupervisingDoctor.ID = nullIfNonValid(supervisingPrescriber.JaltaLioIdOverride) ?? supervisingPrescriber.JaltaLioId.ToString();
				script.SupervisingDoctor.LicensedPrescriberName = new PersonNameType();
				script.SupervisingDoctor.LicensedPrescriberName.last = nullIfNonValid(supervisingPrescriber.LastName);
				script.SupervisingDoctor.LicensedPrescriberName.first = nullIfNonValid(supervisingPrescriber.FirstName);
				script.SupervisingDoctor.LicensedPrescriberName.middle = nullIfNonValid(supervisingPrescriber.Middle);
				script.SupervisingDoctor.dea = nullIfNonValid(supervisingPrescriber.DeaNumber) ?? "NONE";
				script.SupervisingDoctor.prescriberStatus = PrescriberStatus.Active;
				script.SupervisingDoctor.prescriberStatusSpecified = true;
				script.SupervisingDoctor.npi = nullIfNonValid(supervisingPrescriber.NpiNumber);
				script.SupervisingDoctor.upin = nullIfNonValid(supervisingPrescriber.Upin);
				script.SupervisingDoctor.licenseState = nullIfNonValid(supervisingPrescriber.LicenseState);
				script.SupervisingDoctor.licenseNumber = nullIfNonValid(supervisingPrescriber.LicenseNumber);
				script.SupervisingDoctor.freeformCredentials = nullIfNonValid(supervisingPrescriber.FreeFormCredentials);
			}
		}

		/// <summary>
		/// Fills MidlevelPrescriber with the same fields and defaults as the licensed prescriber,
		/// including the DEA "NONE" fallback.
		/// </summary>
		public static void AppendMidLevelPrescriber(this NCScript script, Prescriber midLevelPrescriber)
		{
			if (midLevelPrescriber != null)
			{
				script.MidlevelPrescriber = new MidlevelPrescriberType();
				script.MidlevelPrescriber.ID = nullIfNonValid(midLevelPrescriber.JaltaLioIdOverride) ?? midLevelPrescriber.JaltaLioId.ToString();
				script.MidlevelPrescriber.LicensedPrescriberName = new PersonNameType();
				script.MidlevelPrescriber.LicensedPrescriberName.last = nullIfNonValid(midLevelPrescriber.LastName);
				script.MidlevelPrescriber.LicensedPrescriberName.first = nullIfNonValid(midLevelPrescriber.FirstName);
				script.MidlevelPrescriber.LicensedPrescriberName.middle = nullIfNonValid(midLevelPrescriber.Middle);
				script.MidlevelPrescriber.dea = nullIfNonValid(midLevelPrescriber.DeaNumber) ?? "NONE";
				script.MidlevelPrescriber.prescriberStatus = PrescriberStatus.Active;
				script.MidlevelPrescriber.prescriberStatusSpecified = true;
				script.MidlevelPrescriber.npi = nullIfNonValid(midLevelPrescriber.NpiNumber);
				script.MidlevelPrescriber.upin = nullIfNonValid(midLevelPrescriber.Upin);
				script.MidlevelPrescriber.licenseState = nullIfNonValid(midLevelPrescriber.LicenseState);
				script.MidlevelPrescriber.licenseNumber = nullIfNonValid(midLevelPrescriber.LicenseNumber);
				script.MidlevelPrescriber.freeformCredentials = nullIfNonValid(midLevelPrescriber.FreeFormCredentials);
			}
		}

		public static void AppendStaff(this NCScript script, StaffUser staffUser)
		{
			if (staffUser != null)
			{
				script.Staff = new StaffType();
				// Without an override, the ID is "USER_" plus the number, for example 42 gives
				// "USER_42". A staff user and a prescriber that both have id 42 therefore get
				// different IDs.
				script.Staff.ID = nullIfNonValid(staffUser.JaltaLioIdOverride) ?? UserIdPrefix + staffUser.JaltaLioId.ToString();
				script.Staff.StaffName = new PersonNameType();
				script.Staff.StaffName.last = nullIfNonValid(staffUser.LastName);
				script.Staff.StaffName.first = nullIfNonValid(staffUser.FirstName);
			}
		}

		public static void AppendPatient(this NCScript script, Patient patient)
		{
			if (patient != null)
			{
				script.Patient = new PatientType();
				// Patients take no override, so the ID is always the numeric JaltaLioId as text.
				script.Patient.ID = patient.JaltaLioId.ToString();
				script.Patient.PatientName = new PersonNameType();
				script.Patient.PatientName.last = nullIfNonValid(patient.LastName);
				script.Patient.PatientName.first = nullIfNonValid(patient.FirstName);
				script.Patient.PatientName.middle = nullIfNonValid(patient.Middle);
				script.Patient.medicalRecordNumber = nullIfNonValid(patient.PatientNumber);
				script.Patient.memo = nullIfNonValid(patient.Memo);
				script.Patient.PatientAddress = new AddressOptionalType();
				script.Patient.PatientAddress.address1 = nullIfNonValid(patient.Address);
				script.Patient.PatientAddress.address2 = nullIfNonValid(patient.Apt);
				script.Patient.PatientAddress.city = nullIfNonValid(patient.City);
				script.Patient.PatientAddress.state = nullIfNonValid(patient.State);
				script.Patient.PatientAddress.zip = nullIfNonValid(patient.Zip);
				script.Patient.PatientAddress.zip4 = nullIfNonValid(patient.Zip4);
				script.Patient.PatientAddress.country = nullIfNonValid(patient.Country);
				script.Patient.PatientContact = new ContactType();
				script.Patient.PatientContact.homeTelephone = nullIfNonValid(patient.HomePhone);
				script.Patient.PatientContact.workTelephone = nullIfNonValid(patient.WorkPhone);
				script.Patient.PatientContact.cellularTelephone = nullIfNonValid(patient.CellPhone);
				script.Patient.PatientContact.email = nullIfNonValid(patient.Email);
				script.Patient.PatientCharacteristics = new PatientCharacteristicsType();
				// Dates go out as eight digits, for example 7 March 1980 becomes "19800307".
				script.Patient.PatientCharacteristics.dob = patient.DateOfBirth.ToString("yyyyMMdd");
				// Only exactly "F" or "M" is sent. Any other value, including lowercase, leaves
				// genderSpecified false, so no gender is marked.
				if (patient.Gender == "F")
				{
					script.Patient.PatientCharacteristics.gender = GenderType.F;
					script.Patient.PatientCharacteristics.genderSpecified = true;
				}
				else if (patient.Gender == "M")
				{
					script.Patient.PatientCharacteristics.gender = GenderType.M;
					script.Patient.PatientCharacteristics.genderSpecified = true;
				}
				script.Patient.PatientCharacteristics.height = nullIfNonValid(patient.Height);
				script.Patient.PatientCharacteristics.heightUnits = nullIfNonValid(patient.HeightUnits);
				script.Patient.PatientCharacteristics.weight = nullIfNonValid(patient.Weight);
				script.Patient.PatientCharacteristics.weightUnits = nullIfNonValid(patient.WeightUnits);
			}
		}

		public static void AppendPatientAllergies(this NCScript script, Patient patient, PatientAllergy[] allergies)
		{
			// Needs AppendPatient to have run first, because script.Patient is written to
			// directly. A null allergies array leaves the allergy list as it is.
			if (patient != null && allergies != null)
			{
				// A new list is created on each call, so calling again replaces earlier allergies
				// instead of adding to them.
				script.Patient.PatientAllergies = new List<PatientAllergyType>();
				foreach (PatientAllergy allergy in allergies)
				{
					PatientAllergyType patientAllergy = new PatientAllergyType();
					patientAllergy.allergyID = allergy.AllergyId.ToString();
					// "f" in either case maps to FDB. Every other code maps to MULTUM.
					if (allergy.DBTypeId.ToLower() == "f")
					{
						patientAllergy.allergyTypeID = DrugDatabaseType.FDB;
					}
					else 
					{
                        patientAllergy.allergyTypeID = DrugDatabaseType.MULTUM;
					}
					patientAllergy.allergyComment = nullIfNonValid(allergy.Comment);
					// The match is exact and case-sensitive. Any other severity text, such as
					// "mild", leaves the Specified flag false and sends no severity.
					if (allergy.Severity == "Mild")
					{
						patientAllergy.allergySeverityTypeID = AllergySeverityType.Mild;
						patientAllergy.allergySeverityTypeIDSpecified = true;
					}
					else if (allergy.Severity == "Moderate")
					{
						patientAllergy.allergySeverityTypeID = AllergySeverityType.Moderate;
						patientAllergy.allergySeverityTypeIDSpecified = true;
					}
					else if (allergy.Severity == "Severe")
					{
						patientAllergy.allergySeverityTypeID = AllergySeverityType.Severe;
						patientAllergy.allergySeverityTypeIDSpecified = true;
					}
					script.Patient.PatientAllergies.Add(patientAllergy);
				}
			}
		}

		public static void AppendPatientFreeTextAllergies(this NCScript script, Patient patient, PatientFreeTextAllergy[] allergies)
		{
			if (patient != null && allergies != null)
			{
				script.Patient.PatientFreeformAllergy = new List<PatientAllergyFreeformType>();
				foreach (PatientFreeTextAllergy allergy in allergies)
				{
					PatientAllergyFreeformType patientAllergy = new PatientAllergyFreeformType();
					// Free-text allergies use the record's own id as the ID, unlike coded
					// allergies, which use AllergyId.
					patientAllergy.ID = allergy.JaltaLioId.ToString();
					patientAllergy.allergyName = nullIfNonValid(allergy.Allergy);
					patientAllergy.allergyComment = nullIfNonValid(allergy.Comment);
					if (allergy.Severity == "Mild")
					{
						patientAllergy.allergySeverityTypeID = AllergySeverityType.Mild;
						patientAllergy.allergySeverityTypeIDSpecified = true;
					}
					else if (allergy.Severity == "Moderate")
					{
						patientAllergy.allergySeverityTypeID = AllergySeverityType.Moderate;
						patientAllergy.allergySeverityTypeIDSpecified = true;
					}
					else if (allergy.Severity == "Severe")
					{
						patientAllergy.allergySeverityTypeID = AllergySeverityType.Severe;
						patientAllergy.allergySeverityTypeIDSpecified = true;
					}
					script.Patient.PatientFreeformAllergy.Add(patientAllergy);
				}
			}
		}

		public static void AppendPatientMedications(this NCScript script, Patient patient, PatientMedication[] medications)
		{
			if (patient != null && medications != null)
			{
				script.OutsidePrescription = new List<OutsidePrescriptionType>();
				// An empty but non-null array still sends one entry of type "NoCurrentMeds". A
				// null array sends nothing.
				if (medications.Length == 0)
				{
					OutsidePrescriptionType prescription = new OutsidePrescriptionType();
					prescription.prescriptionType = "NoCurrentMeds";
					script.OutsidePrescription.Add(prescription);
				}
				else
				{
					foreach (PatientMedication medication in medications)
					{
						OutsidePrescriptionType prescription = new OutsidePrescriptionType();
						prescription.ID = nullIfNonValid(medication.PrescriptionGuid);
						// ID carries the prescription GUID, if one is set, and externalId always
						// carries the local numeric id.
						prescription.externalId = medication.JaltaLioId.ToString();
						prescription.date = medication.PrescribedDate.ToString("yyyyMMdd");
						prescription.doctorName = nullIfNonValid(medication.PrescriberName);
						prescription.dispenseNumber = nullIfNonValid(medication.Dispense);
						prescription.sig = nullIfNonValid(medication.AdditionalInstructions);
						// RefillCount is sent as plain digits, for example 3 gives "3".
						prescription.refillCount = medication.RefillCount.ToString();
						// A positive DrugId sends a coded drug reference. Zero or a negative value
						// falls back to the free-text drug name.
						if (medication.DrugId > 0)
						{
							prescription.drugIdentifier = medication.DrugId.ToString();
							if (medication.DBTypeId.ToLower() == "f")
							{
								prescription.drugIdentifierType = DrugDatabaseType.FDB;
							}
							else
							{
								prescription.drugIdentifierType = DrugDatabaseType.MULTUM;
							}
							prescription.drugIdentifierTypeSpecified = true;
						}
						else
						{
							prescription.drug = nullIfNonValid(medication.DrugName);
						}
						// Each existing medication is marked "reconcile". Only the empty case uses
						// "NoCurrentMeds".
						prescription.prescriptionType = "reconcile";
						script.OutsidePrescription.Add(prescription);
					}
				}
			}
		}
        
        public static void AppendPatientPharmacy(this NCScript script, string pharmacyNCPDP)
		{
			// A blank pharmacy identifier leaves PatientPharmacies untouched. Otherwise
			// script.Patient must already exist.
			string pharmacy = nullIfNonValid(pharmacyNCPDP);
			if (pharmacy != null)
			{
				script.Patient.PatientPharmacies = new List<PatientPharmacyType>();
				PatientPharmacyType patientPharmacy = new PatientPharmacyType();
				patientPharmacy.pharmacyIdentifier = pharmacy;
				script.Patient.PatientPharmacies.Add(patientPharmacy);
			}
		}

		public static void AppendPrescription(this NCScript script, string prescriptionId)
		{
			// Replaces any list that AppendPatientMedications built with a single entry carrying
			// only the prescription ID.
			script.OutsidePrescription = new List<OutsidePrescriptionType>();
			OutsidePrescriptionType prescription = new OutsidePrescriptionType();
			prescription.ID = prescriptionId;
			script.OutsidePrescription.Add(prescription);
		}

		public static void AppendRefillRequest(this NCScript script, string refillRequestId)
		{
			script.PrescriptionRenewalResponse = new PrescriptionRenewalResponseType();
			script.PrescriptionRenewalResponse.renewalRequestIdentifier = refillRequestId;
			// The renewal response is always sent as Undetermined, with no approve or deny
			// decision set here.
			script.PrescriptionRenewalResponse.responseCode = ResponseCodeType.Undetermined;
		}
	}












}
