/*
 * Builds billing screen responses from DataSets returned by `Client`: the practice's service
 * locations, patients scheduled on a date (plus an optional paged list of other patients), one
 * patient's appointment, and the patient's stored Payrix card. Each public read maps the first
 * table of a DataSet row by row into response objects. Location state initials are resolved
 * against a states table, and patient photo storage ids are turned into thumbnail URLs. The
 * card-on-file methods check two practice roles and the patient's existence, then call the private
 * reader `GetPatientCardOnFileWithoutValidations`. Set and remove write first and read the card
 * back, so the response reflects what is stored after the change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;

namespace JaltaLio.DataAccess.Database
{
    using JaltaLio.Cryptography;
    using JaltaLio.Log;

    public partial class Billing : DataAccessObject, IBilling, IDataAccessObject
    {
        #region Real Versioning

        /// <summary>
        /// Returns an empty `Locations` list when the facilities DataSet is null, has no tables or
        /// has no rows; the states lookup is skipped in that case.
        /// </summary>
        public BillingLocationsResponse GetLocations(string practiceMembershipUserName)
        {
            BillingLocationsResponse response = new BillingLocationsResponse();

            System.Data.DataSet locations = Client.ServiceFacilities.GetNotDisabled();
            if(locations != null && locations.Tables.Count > 0 && locations.Tables[0].Rows.Count > 0)
            {
                // Loaded once outside the loop and reused for every location row, rather than
                // queried per location.
                System.Data.DataSet states = Client.States.GetNamesAndInitials();

                foreach (System.Data.DataRow dataRowLocation in locations.Tables[0].Rows)
                {
                    // `State` and `StateInitials` both start from the same `state` column. A later
                    // lookup may replace `State` with a full name while `StateInitials` keeps the
                    // raw value; with no match, both keep the raw column value. The integer column
                    // must not be DBNull, because `Convert.ToInt32` throws on it, while string
                    // columns become "" instead.
                    BillingLocation location = new BillingLocation
                    {
                        Id = Convert.ToInt32(dataRowLocation["ServiceFacilityId"]),
                        Code = Convert.ToString(dataRowLocation["LocationCode"]),
                        Name = Convert.ToString(dataRowLocation["name"]),
                        Address = Convert.ToString(dataRowLocation["address"]),
                        City = Convert.ToString(dataRowLocation["city"]),
                        State = Convert.ToString(dataRowLocation["state"]),
                        StateInitials = Convert.ToString(dataRowLocation["state"]),
                        Zip = Convert.ToString(dataRowLocation["zip"]),
                        Zip4 = Convert.ToString(dataRowLocation["zip4"]),
                        Phone = Convert.ToString(dataRowLocation["phone"])
                    };

                    // A DBNull state column converts to "" and so skips the lookup, as does a
                    // missing or empty states table.
                    if(location.StateInitials != "" && states != null && states.Tables.Count > 0 && states.Tables[0].Rows.Count > 0)
                    {
                        // Compares the `Initials` column with ordinal string equality, so case
                        // must match exactly; when several state rows share the initials,
                        // `FirstOrDefault` takes the first one.
                        var filteredStates = states.Tables[0].AsEnumerable().Where(x => x.Field<string>("Initials") == location.StateInitials).FirstOrDefault();
                        if(filteredStates != null)
                        {
                            location.State = Convert.ToString(filteredStates["State"]);
                        }
                    }

                    response.Locations.Add(location);
                }
            }

            return response;
        }

        /// <summary>
        /// Fills `ScheduledPatients` from the appointment query, optionally fills
        /// `AllOtherPatients` from a paged name query, then attaches thumbnail URLs to both lists
        /// in one batch call.
        /// </summary>
        public BillingPatientsResponse GetPatients(string practiceMembershipUserName, DateTime appointmentDate, int appointmentLocationId, bool showAll, string searchPatientFilter, bool includeAllOtherPatients, int allOtherPatientsPage, int allOtherPatientsLimit)
        {
            BillingPatientsResponse response = new BillingPatientsResponse();

            // `showAll` drives both the location-cancelled flag and the cancelled flag passed to
            // the appointment query.
            bool locationCanceled = showAll;
            bool cancelled = showAll;
            System.Collections.Generic.List<int> patientIdsAdded = new System.Collections.Generic.List<int>();

            // The location filter is passed only when no search text is given. For example, a
            // filter of "Smi" sends a null location id, while an empty or null filter sends
            // `appointmentLocationId`.
            int? apptLocationId = null;
            if (String.IsNullOrEmpty(searchPatientFilter))
            {
                apptLocationId = appointmentLocationId;
            }

            System.Data.DataSet scheduledPatients = Client.PatientAppointments.GetScheduledPatientsByDate2(appointmentDate, apptLocationId, locationCanceled, cancelled, searchPatientFilter);
            if(scheduledPatients != null && scheduledPatients.Tables.Count > 0 && scheduledPatients.Tables[0].Rows.Count > 0)
            {
                // Each row becomes one scheduled-patient entry pairing patient fields with
                // appointment fields. The integer, date and boolean columns must be non-null,
                // since `Convert` throws on DBNull.
                foreach(System.Data.DataRow dataRowScheduledPatient in scheduledPatients.Tables[0].Rows)
                {
                    BillingScheduledPatient scheduledPatient = new BillingScheduledPatient
                    {
                        Patient = new BillingPatient
                        {
                            Id = Convert.ToInt32(dataRowScheduledPatient["PatientId"]),
                            PhotoStorageId = Convert.ToInt32(dataRowScheduledPatient["PatientPhotoStorageId"]),
                            FirstName = Convert.ToString(dataRowScheduledPatient["PatientFirstName"]),
                            LastName = Convert.ToString(dataRowScheduledPatient["PatientLastName"]),
                            FullName = Convert.ToString(dataRowScheduledPatient["PatientFullName"]),
                            DateOfBirth = Convert.ToDateTime(dataRowScheduledPatient["PatientDob"]),
                            Age = Convert.ToInt32(dataRowScheduledPatient["PatientAge"]),
                            Sex = Convert.ToString(dataRowScheduledPatient["PatientSex"]),
                            Transgender = Convert.ToBoolean(dataRowScheduledPatient["PatientTransgender"]),
                            CellPhone = Convert.ToString(dataRowScheduledPatient["PatientCellPhone"]),
                            CellPhoneValid = Sms.IsValidCellPhone(Convert.ToString(dataRowScheduledPatient["PatientCellPhone"])),
                            HomePhone = Convert.ToString(dataRowScheduledPatient["PatientHomePhone"]),
                            Email = Convert.ToString(dataRowScheduledPatient["PatientEmail"]),
                            EmailValid = JaltaLio.DataAccess.Database.Email.IsValidEmail(Convert.ToString(dataRowScheduledPatient["PatientEmail"])),
                            ReferallSource = Convert.ToString(dataRowScheduledPatient["PatientReferralSource"]),
                            ScheduledAppointments = Convert.ToInt32(dataRowScheduledPatient["PatientAppointmentsCount"])
                        },
                        Appointment = new BillingAppointment
                        {
                            Id = Convert.ToInt32(dataRowScheduledPatient["PatApptId"]),
                            ApptDateTime = Convert.ToDateTime(dataRowScheduledPatient["PatApptDate"]),
                            CategoryId = Convert.ToInt32(dataRowScheduledPatient["PatApptCategoryId"]),
                            Category = Convert.ToString(dataRowScheduledPatient["PatApptCategory"]),
                            TypeId = Convert.ToInt32(dataRowScheduledPatient["PatApptEventTypeId"]),
                            Type = Convert.ToString(dataRowScheduledPatient["PatApptEventTypeName"]),
                            LocationId = Convert.ToInt32(dataRowScheduledPatient["PatApptServiceFacilityId"]),
                            LocationCode = Convert.ToString(dataRowScheduledPatient["PatApptServiceFacilityLocationCode"]),
                            LocationName = Convert.ToString(dataRowScheduledPatient["PatApptServiceFacilityName"]),
                            Provider = Convert.ToString(dataRowScheduledPatient["PatApptProvider"]),
                            TreatmentPathwayId = Convert.ToInt32(dataRowScheduledPatient["PatApptPatientTreatmentPlanId"]),
                            Status = Convert.ToString(dataRowScheduledPatient["PatApptStatus"])
                        }
                    };

                    response.ScheduledPatients.Add(scheduledPatient);
                    // Collects one id per scheduled row, so an id can appear more than once if the
                    // query returns several rows for a patient. The list is handed to the
                    // all-other-patients query.
                    patientIdsAdded.Add(scheduledPatient.Patient.Id);
                }                
            }

            if(includeAllOtherPatients)
            {
                // Pages are numbered from zero: page 0 with limit 25 gives offset 0, and page 2
                // with limit 25 gives offset 50. The product is plain int arithmetic and wraps on
                // overflow.
                int offset = allOtherPatientsPage * allOtherPatientsLimit;
                System.Data.DataSet allPatients = Client.Patients.GetByFullName(searchPatientFilter, patientIdsAdded, offset, allOtherPatientsLimit);
                if(allPatients != null && allPatients.Tables.Count > 0 && allPatients.Tables[0].Rows.Count > 0)
                {
                    foreach (System.Data.DataRow dataRowAllPatient in allPatients.Tables[0].Rows)
                    {
                        // Same patient mapping as the scheduled rows, except
                        // `ScheduledAppointments` is fixed at 0 and no appointment is built.
                        BillingPatient allPatient = new BillingPatient
                        {
                            Id = Convert.ToInt32(dataRowAllPatient["PatientId"]),
                            PhotoStorageId = Convert.ToInt32(dataRowAllPatient["PatientPhotoStorageId"]),
                            FirstName = Convert.ToString(dataRowAllPatient["PatientFirstName"]),
                            LastName = Convert.ToString(dataRowAllPatient["PatientLastName"]),
                            FullName = Convert.ToString(dataRowAllPatient["PatientFullName"]),
                            DateOfBirth = Convert.ToDateTime(dataRowAllPatient["PatientDob"]),
                            Age = Convert.ToInt32(dataRowAllPatient["PatientAge"]),
                            Sex = Convert.ToString(dataRowAllPatient["PatientSex"]),
                            Transgender = Convert.ToBoolean(dataRowAllPatient["PatientTransgender"]),
                            CellPhone = Convert.ToString(dataRowAllPatient["PatientCellPhone"]),
                            CellPhoneValid = Sms.IsValidCellPhone(Convert.ToString(dataRowAllPatient["PatientCellPhone"])),
                            HomePhone = Convert.ToString(dataRowAllPatient["PatientHomePhone"]),
                            Email = Convert.ToString(dataRowAllPatient["PatientEmail"]),
                            EmailValid = JaltaLio.DataAccess.Database.Email.IsValidEmail(Convert.ToString(dataRowAllPatient["PatientEmail"])),
                            ReferallSource = Convert.ToString(dataRowAllPatient["PatientReferralSource"]),
                            ScheduledAppointments = 0
                        };

                        response.AllOtherPatients.Add(allPatient);
                    }
                }
            }

            // Storage ids of 0 or below are left out, so patients without a positive id never get
            // a URL. Ids from both lists are combined, and duplicates are kept.
            System.Collections.Generic.List<int> patientPhotoStorageIds = new System.Collections.Generic.List<int>();
            patientPhotoStorageIds.AddRange(response.ScheduledPatients.Where(p => p.Patient.PhotoStorageId > 0).Select(s => s.Patient.PhotoStorageId).ToList());
            patientPhotoStorageIds.AddRange(response.AllOtherPatients.Where(p => p.PhotoStorageId > 0).Select(s => s.PhotoStorageId).ToList());
            if (patientPhotoStorageIds.Count>0)
            {
                // Called only when at least one positive id exists; `GetPatient` uses the same
                // numeric arguments for its single thumbnail.
                var thumbnailPhotoFiles = Client.PatientPhotos.GetPresignedThumbnailUrlsByStorageIds(patientPhotoStorageIds, 64, 64, 10);

                if(thumbnailPhotoFiles != null && thumbnailPhotoFiles.Count > 0)
                {
                    // Each returned key is matched in both lists independently. `List.Find` sets
                    // the URL on the first match only, so a second entry with the same storage id
                    // keeps no URL.
                    foreach(System.Collections.Generic.KeyValuePair<int, string> thumbnailPhotoFile in thumbnailPhotoFiles)
                    {
                        BillingScheduledPatient scheduledPatientMatchPhotoStorageId = response.ScheduledPatients.Find(p => p.Patient.PhotoStorageId == thumbnailPhotoFile.Key);
                        if (scheduledPatientMatchPhotoStorageId != null)
                        {
                            scheduledPatientMatchPhotoStorageId.Patient.PhotoDownloadUrl = thumbnailPhotoFile.Value;
                        }

                        BillingPatient allPatientMatchPhotoStorageId = response.AllOtherPatients.Find(p => p.PhotoStorageId == thumbnailPhotoFile.Key);
                        if (allPatientMatchPhotoStorageId != null)
                        {
                            allPatientMatchPhotoStorageId.PhotoDownloadUrl = thumbnailPhotoFile.Value;
                        }
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Throws `BadRequestException` with code "InvalidId" before any query when the patient
        /// does not exist. If the existence check passes but no appointment row comes back, the
        /// response is returned with `Patient` and `Appointment` unset.
        /// </summary>
        public BillingPatientResponse GetPatient(string practiceMembershipUserName, DateTime appointmentDate, int appointmentLocationId, bool showAll, int patientId)
        {
            if(!Client.Patients.Exists2(patientId))
            {
                throw new BadRequestException("InvalidId", string.Format("Patient Id {0} not found", patientId));
            }

            BillingPatientResponse response = new BillingPatientResponse();

            bool locationCanceled = showAll;
            bool cancelled = showAll;
            System.Data.DataSet scheduledPatient = Client.PatientAppointments.GetScheduledApptsByDateAndPatientId(appointmentDate, appointmentLocationId, locationCanceled, cancelled, patientId);
            if (scheduledPatient != null && scheduledPatient.Tables.Count > 0 && scheduledPatient.Tables[0].Rows.Count > 0)
            {
                // Only the first row is read; any further rows for the same date and patient are
                // ignored.
                System.Data.DataRow row = scheduledPatient.Tables[0].Rows[0];

                BillingPatient patient = new BillingPatient
                {
                    Id = Convert.ToInt32(row["PatientId"]),
                    PhotoStorageId = Convert.ToInt32(row["PatientPhotoStorageId"]),
                    FirstName = Convert.ToString(row["PatientFirstName"]),
                    LastName = Convert.ToString(row["PatientLastName"]),
                    FullName = Convert.ToString(row["PatientFullName"]),
                    DateOfBirth = Convert.ToDateTime(row["PatientDob"]),
                    Age = Convert.ToInt32(row["PatientAge"]),
                    Sex = Convert.ToString(row["PatientSex"]),
                    Transgender = Convert.ToBoolean(row["PatientTransgender"]),
                    CellPhone = Convert.ToString(row["PatientCellPhone"]),
                    CellPhoneValid = Sms.IsValidCellPhone(Convert.ToString(row["PatientCellPhone"])),
                    HomePhone = Convert.ToString(row["PatientHomePhone"]),
                    Email = Convert.ToString(row["PatientEmail"]),
                    EmailValid = JaltaLio.DataAccess.Database.Email.IsValidEmail(Convert.ToString(row["PatientEmail"])),
                    ReferallSource = Convert.ToString(row["PatientReferralSource"]),
                    ScheduledAppointments = Convert.ToInt32(row["PatientAppointmentsCount"])
                };
                // Fetches a single thumbnail only for a positive storage id; otherwise
                // `PhotoDownloadUrl` keeps its default.
                if (patient.PhotoStorageId > 0)
                {
                    patient.PhotoDownloadUrl = Client.Storage.GetPresignedThumbnailUrl(patient.PhotoStorageId, 64, 64, 10);
                }
                response.Patient = patient;

                // The appointment is built only when the row's appointment count is above zero, so
                // a count of 0 leaves `Appointment` unset even though a row exists.
                if (patient.ScheduledAppointments > 0)
                {
                    BillingAppointment appointment = new BillingAppointment
                    {
                        Id = Convert.ToInt32(row["PatApptId"]),
                        ApptDateTime = Convert.ToDateTime(row["PatApptDate"]),
                        CategoryId = Convert.ToInt32(row["PatApptCategoryId"]),
                        Category = Convert.ToString(row["PatApptCategory"]),
                        TypeId = Convert.ToInt32(row["PatApptEventTypeId"]),
                        Type = Convert.ToString(row["PatApptEventTypeName"]),
                        LocationId = Convert.ToInt32(row["PatApptServiceFacilityId"]),
                        LocationCode = Convert.ToString(row["PatApptServiceFacilityLocationCode"]),
                        LocationName = Convert.ToString(row["PatApptServiceFacilityName"]),
                        Provider = Convert.ToString(row["PatApptProvider"]),
                        TreatmentPathwayId = Convert.ToInt32(row["PatApptPatientTreatmentPlanId"]),
                        Status = Convert.ToString(row["PatApptStatus"])
                    };
                    response.Appointment = appointment;
                }                
            }

            return response;
        }

        /// <summary>
        /// Get information about card on file for payment
        /// </summary>
        /// <remarks>
        /// Validate that the credit card service is enabled to run the request
        /// </remarks>
        public BillingPatientCardOnFileResponse GetPatientCardOnFile(string practiceMembershipUserName, string user, int patientId) 
        {
            // Both role checks throw a plain `System.Exception` and run before the patient lookup,
            // so a practice without these roles sees that error even for an unknown patient id.
            if (!Client.Practices.HasCreditCardSecurePayNowRole()) { throw new System.Exception("SecurePayNOW is not enabled"); }
            if (!Client.Practices.HasCreditCardSecurePayNowPayrixRole()) { throw new System.Exception("SecurePayNOW Payrix is not enabled"); }

            if (!Client.Patients.Exists2(patientId))
            {
                throw new BadRequestException("InvalidId", string.Format("Patient Id {0} not found", patientId));
            }

            // Validation lives here in the public method; the shared reader does none, so any new
            // caller must repeat these checks.
            return GetPatientCardOnFileWithoutValidations(patientId);
        }
        /// <summary>
        /// Shared reader behind the get, set and remove paths; it performs no role or patient
        /// checks of its own.
        /// </summary>
        private BillingPatientCardOnFileResponse GetPatientCardOnFileWithoutValidations(int patientId)
        {
            BillingPatientCardOnFileResponse response = new BillingPatientCardOnFileResponse();

            System.Data.DataRow patientCreditCard = Client.PayrixCreditCards.Get(patientId);

            // No card row yields a response whose `PatientCardOnFile` is left at its default.
            if (patientCreditCard == null)
            {
                return response;
            }

            string numberMasked = Convert.ToString(patientCreditCard["NumberMasked"]);
            // Takes the last four characters of the masked number, so "****1111" gives "1111". A
            // null, empty or shorter-than-four value gives "".
            string last4 = !string.IsNullOrEmpty(numberMasked) && numberMasked.Length >= 4 ? numberMasked.Substring(numberMasked.Length - 4, 4) : "";

            // A fresh culture built from the current LCID is changed here, rather than
            // `CurrentCulture` itself, so the year window set next stays local to this parse.
            System.Globalization.CultureInfo cultureInfo = new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.LCID);
            // With `TwoDigitYearMax` at 2099, a "yy" value maps into 2000–2099; for example, "35"
            // becomes 2035 rather than 1935.
            cultureInfo.Calendar.TwoDigitYearMax = 2099;

            // The expiration is parsed as "MMyy", then moved to the last minute of that month. For
            // example, "0327" parses to 2027-03-01 00:00, adding one month gives 2027-04-01 00:00,
            // and subtracting one minute gives 2027-03-31 23:59. A stored value that isn't exactly
            // four "MMyy" digits makes `ParseExact` throw `FormatException`.
            response = new BillingPatientCardOnFileResponse
            {
                PatientCardOnFile = new BillingPatientCardOnFile
                {
                    PatientId = Convert.ToInt32(patientCreditCard["PatientId"]),
                    ThirdParty = "Payrix",
                    CardType = Convert.ToString(patientCreditCard["Type"]),
                    Last4 = last4,
                    ExpirationDate = DateTime.ParseExact(Convert.ToString(patientCreditCard["ExpirationDate"]), "MMyy", cultureInfo).AddMonths(1).AddMinutes(-1), // get last day of month
                    NameOnCard = Convert.ToString(patientCreditCard["NameOnCard"])
                }
            };

            return response;
        }

        /// <summary>
        /// Add/Edit the information about card on file for payment
        /// </summary>
        /// <remarks>
        /// Validate that the credit card service is enabled to run the request
        /// </remarks>
        public BillingPatientCardOnFileResponse SetPatientCardOnFile(string practiceMembershipUserName, string user, int patientId, string cardType, string cardNumber, string expiration, string cvv, string nameOnCard, string postalCode, string email)
        {
            // Same role gate and order as the get and remove methods.
            if (!Client.Practices.HasCreditCardSecurePayNowRole()) { throw new System.Exception("SecurePayNOW is not enabled"); }
            if (!Client.Practices.HasCreditCardSecurePayNowPayrixRole()) { throw new System.Exception("SecurePayNOW Payrix is not enabled"); }

            // The name lookup doubles as the existence check; a null row throws
            // `BadRequestException` with code "InvalidId", and the names found are passed to the
            // update.
            System.Data.DataRow patient = Client.Patients.GetFirstNameAndLastNameById(patientId);
            if (patient == null)
            {
                throw new BadRequestException("InvalidId", string.Format("Patient Id {0} not found", patientId));
            }

            string patientFirstName = Convert.ToString(patient["FirstName"]);
            string patientLastName = Convert.ToString(patient["LastName"]);

            // The argument order here differs from this method's own parameter order (names and
            // email come first, and cvv comes before expiration), so match positions carefully
            // when editing.
            Client.PayrixCreditCards.Update(patientId, patientFirstName, patientLastName, email, cardType, cardNumber, cvv, expiration, postalCode, nameOnCard);

            // Reads the card back after the update, so the caller receives the stored, masked data
            // rather than the submitted card number.
            return GetPatientCardOnFileWithoutValidations(patientId);
        }

        /// <summary>
        /// Remove information about card on file for payment
        /// </summary>
        /// <remarks>
        /// Validate that the credit card service is enabled to run the request
        /// 
        /// Normal user validations:
        ///     Cannot remove for a patient on Membership Auto Pay
        /// </remarks>
        public BillingPatientCardOnFileResponse RemovePatientCardOnFile(string practiceMembershipUserName, string user, int patientId)
        {
            if (!Client.Practices.HasCreditCardSecurePayNowRole()) { throw new System.Exception("SecurePayNOW is not enabled"); }
            if (!Client.Practices.HasCreditCardSecurePayNowPayrixRole()) { throw new System.Exception("SecurePayNOW Payrix is not enabled"); }

            if (!Client.Patients.Exists2(patientId))
            {
                throw new BadRequestException("InvalidId", string.Format("Patient Id {0} not found", patientId));
            }

            // The auto-pay block applies only when the practice has the memberships role. A
            // patient with auto-pay then causes a plain exception before anything is deleted.
            if (Client.Practices.HasMembershipsRole())
            {
                if (Client.PatientMembershipPlans.IsThereAutoPayByPatientId(patientId))
                {
                    throw new System.Exception("Configured for membership auto-pay");
                }
            }

            // After the delete, the shared reader is called again; if no card row remains, it
            // returns the empty response described above.
            Client.PayrixCreditCards.Delete(patientId);

            return GetPatientCardOnFileWithoutValidations(patientId);
        }
        #endregion
    }
}
