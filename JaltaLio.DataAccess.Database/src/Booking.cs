/*
 * Runs online booking: it lists free appointment times per provider, holds a chosen slot for a
 * device, finds or creates the patient, and books the appointment with its linked resources.
 * Listing flows from the public availability methods through getAvailableApptTimesByProviderId
 * into getAvailableApptTimes, which walks each day in fixed steps and asks the schedule conflict
 * checker about every candidate time. People, rooms and equipment an appointment type needs are
 * resolved by setRequiredAndOptionalAppointmentResources and its two helpers, used by both listing
 * and saving. Collision data is read through the GetDataSet* helpers, which cache results in
 * instance dictionaries, so InitializeDictionary must run at the start of each public call that
 * reaches them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Public methods return a response object carrying Error and ErrorMessage instead of throwing,
    /// except GetPatient and IsCreditCardSecurePayNowEnabled, which have no catch block and let
    /// lookup exceptions reach the caller.
    /// </summary>
    public class Booking: DataAccessObject, IBooking
    {
        // Store datasets to use on check for collisions
        Dictionary<string, DataSet> dataSetScheduleDict;
        /// <summary>
        /// Schedule-block datasets, keyed the same way as the schedule cache: start and end date,
        /// joined resource ids, joined facility ids.
        /// </summary>
        Dictionary<string, DataSet> dataSetScheduleBlocksDict;
        /// <summary>
        /// Patient appointment datasets, keyed by date range and resource ids only, because that
        /// lookup takes no facility filter.
        /// </summary>
        Dictionary<string, DataSet> dataSetAppointmentsDict;
        /// <summary>
        /// Office appointment datasets, keyed by date range plus the resource and facility id
        /// strings exactly as the caller joined them.
        /// </summary>
        Dictionary<string, DataSet> dataSetOfficeAppointmentsDict;
        /// <summary>
        /// Online appointment datasets, keyed the same way as the office appointment cache.
        /// </summary>
        Dictionary<string, DataSet> dataSetOnlineAppointmentsDict;
        /// <summary>
        /// Resource-rule datasets for an appointment type at a facility, keyed as "type|facility".
        /// </summary>
        Dictionary<string, DataSet> dataSetEventTypeResourcesDict;
        /// <summary>
        /// Facility tables for an appointment type, keyed directly by the type id.
        /// </summary>
        Dictionary<int, DataTable> dataTableServiceFacilitiesDict;

        /// <summary>
        /// This API is used to obtain the slots marked as available times for the selected parameters (location, appointment type, providers).
        /// </summary>
        public BookingAvailabilityResponse GetAvailableApptTimes(string PracticeId, string DeviceId, int LocationId, int AppointmentTypeId, int[] ProviderIds)
        {
            // Every failure inside, including the location check below, becomes an error response.
            // Messages containing "is not allowed" (compared in lower case) are returned
            // unchanged, and all others get the "Unexpected exception: " prefix.
            try
            {
                // Initialize Dictionary
                InitializeDictionary();

                // Delete record for this device, if any exist
                Client.OnlineAppointments.DeleteByDeviceId(DeviceId);

                // Verify LocationId is allowed for this AppointmentTypeId
                if (!Client.EventTypeServiceFacilities.Exists(AppointmentTypeId, LocationId))
                {
                    // The message contains "is not allowed", so the catch block below hands it to
                    // the caller as written rather than prefixing it.
                    throw new Exception("Location is not allowed for the Appointment Type");
                }

                // Get Date Range (if starting in May would be May1-May14)
                DateTime dtStartDate = Client.JaltaLioClock.GetServerDateTime(); // **** Start ... Time/Time Zone (time on server may not be time zone of client) Patterns
                // The window is fourteen days from the server time: a start at 09:30 on the 1st
                // ends at 09:30 on the 15th. getAvailableApptTimes then truncates the start to
                // midnight and moves the end to midnight after the end day, so the 15th is scanned
                // as well.
                DateTime dtEndDate = dtStartDate.AddDays(14);

                // Determine Record Start/End Positions
                int nPageNumber = 0;    // Zero Index Base
                // With page 0 and four per page, nRecordStart is 0 and nRecordEnd is 4. The helper
                // asks the scan for up to five rows, so a fifth row tells it that MoreSlots should
                // be true.
                int nRecordsPerPage = 4;
                BookingAvailabilityResponse result = new BookingAvailabilityResponse();
                // The list starts empty, so a call with an empty ProviderIds array returns a
                // successful response with no entries.
                result.ProviderSlots = new List<BookingProviderSlots>();

                // Start record is zero-index based
                int nRecordStart = nRecordsPerPage * nPageNumber;

                // Get one more record than the page size to allow us to determine if nextpages exist
                int nRecordEnd = nRecordsPerPage * (nPageNumber + 1);

                // Get Buffer
                int nBufferInHours = Client.ConfigMyAppointmentNOW.GetScheduleBufferInHours();

                // All days of week and all times of day
                MyJaltaLioDaysOfWeek DaysOfWeek = MyJaltaLioDaysOfWeek.Sunday
                    | MyJaltaLioDaysOfWeek.Monday
                    | MyJaltaLioDaysOfWeek.Tuesday
                    | MyJaltaLioDaysOfWeek.Wednesday
                    | MyJaltaLioDaysOfWeek.Thursday
                    | MyJaltaLioDaysOfWeek.Friday
                    | MyJaltaLioDaysOfWeek.Saturday;

                // Both filters allow every day and every time, so in this call only the buffer and
                // the conflict checks remove candidate times.
                MyJaltaLioTimesOfDay TimesOfDay = MyJaltaLioTimesOfDay.All;

                // For each selected provider, extract avail times
                foreach (int nProviderId in ProviderIds)
                {
                    // Callers pass provider ids, but the scheduling helpers work on appointment
                    // resource ids, so each provider is mapped first; the helper maps the resource
                    // back to fill ProviderId on its result.
                    int nApptResourceId = Client.Providers.GetApptResourceIdById(nProviderId);

                    // Each provider is scanned on its own with the same window and page limits. A
                    // provider-level failure, such as a provider not allowed for the appointment
                    // type, is caught inside the helper and stored on that provider's entry, so
                    // the loop continues with the next provider.
                    BookingProviderSlots ProviderSlots = getAvailableApptTimesByProviderId(dtStartDate, 
                        dtEndDate, 
                        nApptResourceId, 
                        LocationId, 
                        AppointmentTypeId, 
                        DaysOfWeek, 
                        TimesOfDay, 
                        nBufferInHours,
                        nRecordStart,
                        nRecordEnd);

                    // Entries follow the order of ProviderIds, and a repeated id produces a
                    // repeated entry.
                    result.ProviderSlots.Add(ProviderSlots);
                }

                return result;
            }
            catch (Exception ex)
            {
                BookingAvailabilityResponse error = new BookingAvailabilityResponse();
                // On error ProviderSlots is null here, whereas GetAvailableApptTimesByProvider
                // returns an empty slot list on error.
                error.ProviderSlots = null;
                error.Error = true;

                // ToLower makes the phrase test case-insensitive, so the location message above
                // reaches the caller verbatim while any other exception is labelled unexpected.
                if (ex.Message.ToLower().Contains("is not allowed"))
                {
                    error.ErrorMessage = ex.Message;
                }
                else
                {
                    error.ErrorMessage = "Unexpected exception: " + ex.Message;
                }
                return error;
            }
        }

        /// <summary>
        /// This API is used to verify if the patient associated with the cellphone is a valid unique patient.
        /// </summary>
        public BookingPatientResponse GetPatient(string cellPhoneNumber)
        {
            // Only exactly one matching row fills the response. Zero or several rows leave
            // UniquePatientFound at its default and the other fields unset, so a phone number
            // shared by two patients looks the same as no match.
            BookingPatientResponse response = new BookingPatientResponse();
            DataSet dataSet = Client.Patients.GetPatientByCellPhoneNumber(cellPhoneNumber);
            if (dataSet.Tables[0].Rows.Count == 1)
            {
                response.UniquePatientFound = true;
                // Fields are read by column name from the single row. PatientId must convert to
                // int, while the text fields use ToString, which turns a DBNull into an empty
                // string.
                response.PatientId = Convert.ToInt32(dataSet.Tables[0].Rows[0]["PatientId"]);
                response.FirstName = dataSet.Tables[0].Rows[0]["FirstName"].ToString();
                response.LastName = dataSet.Tables[0].Rows[0]["LastName"].ToString();
                response.Email = dataSet.Tables[0].Rows[0]["Email"].ToString();
                response.Zip = dataSet.Tables[0].Rows[0]["Zip"].ToString();
            }

            return response;
        }

        /// <summary>
        /// This API is used to add Booking Patient.
        /// </summary>
        public BookingPatientResponse AddPatient(string FirstName, string LastName, DateTime DOB, string Gender, bool Transgender, string Cellphone, string Email, string PreferredContactMethod)
        {
            // Patient matching has three outcomes. A single cellphone match is used. Several
            // matches are narrowed by cellphone, last name and birth date. Anything else inserts a
            // new patient. Any exception becomes an error response.
            try
            {
                // Find unique patient by cellphone number
                int nPatientId = 0;
                int[] nPatientIds = Client.PatientPresentAddress.GetIdsByCellNumber(Cellphone, false);
                if (nPatientIds.Length == 1)
                {
                    // One match by cellphone is accepted without comparing the supplied name or
                    // birth date.
                    nPatientId = nPatientIds[0];
                }
                else if (nPatientIds.Length > 1) // If more than two, find unique patient by cellphone number, last name and date of birth
                {
                    var dataTable = Client.Patients.GetPatientForOnlineBooking(Cellphone, LastName, DOB);
                    // A null table, or any row count other than one, leaves nPatientId at 0, which
                    // sends control into the insert branch below.
                    if (dataTable != null && dataTable.Rows.Count == 1)
                    {
                        nPatientId = Convert.ToInt32(dataTable.Rows[0]["PatientId"]);
                    }
                }

                // If still not found, add to the DB
                if (nPatientId == 0)
                {
                    // The global settings row supplies the two flags that decide how the new
                    // patient's internal id is derived; they go straight into Patients.Insert.
                    DataRow drGs = Client.GlobalSettings.GetById();

                    int nPreferredContactMethod = 0; // None
                    // The comparison is case-insensitive, so "Email" or "EMAIL" gives 3 and any
                    // other value, such as "text", gives 0. A null PreferredContactMethod throws
                    // here and ends in the catch block.
                    if (PreferredContactMethod.ToLower() == "email")
                    {
                        nPreferredContactMethod = 3;
                    }

                    nPatientId = Client.Patients.Insert(LastName,
                                                        FirstName,
                                                        DOB,
                                                        Convert.ToBoolean(drGs["ChartIdBasedInternalId"]),
                                                        Convert.ToBoolean(drGs["PatientNumberBasedInternalId"]));
                    // Each update keys off the id returned by Insert, so they must follow it. An
                    // exception partway through still leaves the inserted patient row in place.
                    Client.PatientPersonalInfo.UpdateSexEmailTransgender(nPatientId, Gender, Email, Transgender);
                    Client.PatientPresentAddress.UpdateCell(nPatientId, Cellphone);
                    Client.PatientConsent.UpdatePreferredContactMethod(nPatientId, nPreferredContactMethod);
                    // All nine consent flags are set to true for patients created through this
                    // path.
                    Client.PatientConsent.UpdateSendEmailText(nPatientId,
                                                                true,
                                                                true,
                                                                true,
                                                                true,
                                                                true,
                                                                true,
                                                                true,
                                                                true,
                                                                true);

                    // Update Registration Information ... Doing this due to bug in MPN1 where Patient fields REG... Were not being updated
                    Client.Patients.GetRegistrationInformation(nPatientId);

                    // The creation trigger runs last, after the cellphone, consent and
                    // registration data have been written for the new id.
                    Client.Triggers.PatientCreated(nPatientId);
                }

                // UniquePatientFound is true for both a matched and a newly inserted patient, so
                // this response does not tell the caller which one happened.
                return new BookingPatientResponse() { UniquePatientFound = true, PatientId = nPatientId };
            }
            catch (Exception ex)
            {
                return new BookingPatientResponse()
                {
                    Error = true,
                    ErrorMessage = "Unexpected exception: " + ex.Message
                };
            }
        }

        /// <summary>
        /// This API is used to obtain the slots marked as available times for the selected parameters (location, appointment type, provider).
        /// </summary>
        public BookingAvailabilityByProviderResponse GetAvailableApptTimesByProvider(string PracticeId, string DeviceId, int LocationId, int AppointmentTypeId, int ProviderId, DateTime StartDate)
        {
            // Same flow as GetAvailableApptTimes, but for one provider, a caller-supplied start
            // date and a seven-day window, returning a flat list of times.
            try
            {
                // Initialize Dictionary
                InitializeDictionary();

                // Delete record for this device, if any exist
                Client.OnlineAppointments.DeleteByDeviceId(DeviceId);

                // Verify LocationId is allowed for this AppointmentTypeId
                if (!Client.EventTypeServiceFacilities.Exists(AppointmentTypeId, LocationId))
                {
                    throw new Exception("Location is not allowed for the Appointment Type");
                }

                // Get Date Range
                DateTime dtEndDate = StartDate.AddDays(7);

                // Determine Record Start/End Positions
                int nPageNumber = 0;    // Zero Index Base

                // The page size scales with the window: 7 days × 50 = 350, so nRecordEnd is 350
                // and the scan stops after at most 351 free times.
                int nRecordsPerPage = (dtEndDate - StartDate).Days * 50; // 50 available times per day
                BookingAvailabilityByProviderResponse result = new BookingAvailabilityByProviderResponse();
                result.Slots = new List<DateTime>();

                // Start record is zero-index based
                int nRecordStart = nRecordsPerPage * nPageNumber;

                // Get one more record than the page size to allow us to determine if nextpages exist
                int nRecordEnd = nRecordsPerPage * (nPageNumber + 1);

                // Get Buffer
                int nBufferInHours = Client.ConfigMyAppointmentNOW.GetScheduleBufferInHours();

                // All days of week and all times of day
                MyJaltaLioDaysOfWeek DaysOfWeek = MyJaltaLioDaysOfWeek.Sunday
                    | MyJaltaLioDaysOfWeek.Monday
                    | MyJaltaLioDaysOfWeek.Tuesday
                    | MyJaltaLioDaysOfWeek.Wednesday
                    | MyJaltaLioDaysOfWeek.Thursday
                    | MyJaltaLioDaysOfWeek.Friday
                    | MyJaltaLioDaysOfWeek.Saturday;

                MyJaltaLioTimesOfDay TimesOfDay = MyJaltaLioTimesOfDay.All;

                // Extract avail times for the selected provider
                int nApptResourceId = Client.Providers.GetApptResourceIdById(ProviderId);
                // StartDate is used as given. getAvailableApptTimes truncates it to midnight, so
                // times earlier on the start day are removed only by the buffer check against the
                // server clock.
                var ProviderSlots = getAvailableApptTimesByProviderId(StartDate,
                    dtEndDate,
                    nApptResourceId,
                    LocationId,
                    AppointmentTypeId,
                    DaysOfWeek,
                    TimesOfDay,
                    nBufferInHours,
                    nRecordStart,
                    nRecordEnd);

                // Only the slot times are copied into the response.
                result.Slots.AddRange(ProviderSlots.Slots);

                return result;
            }
            catch (Exception ex)
            {
                BookingAvailabilityByProviderResponse error = new BookingAvailabilityByProviderResponse();
                // On error the slot list is empty rather than null.
                error.Slots = new List<DateTime>();
                error.Error = true;

                if (ex.Message.ToLower().Contains("is not allowed"))
                {
                    error.ErrorMessage = ex.Message;
                }
                else
                {
                    error.ErrorMessage = "Unexpected exception: " + ex.Message;
                }
                return error;
            }
        }

        /// <summary>
        /// This API is used to save a new appointment for unique patient or save a new appointment and new patient for non-unique patient.
        /// </summary>
        public BookingAppointmentResponse SaveAppointment(string PracticeId, string DeviceId, int AppointmentTypeId, string FirstName, string LastName, DateTime DOB, string Gender, bool Transgender, string Cellphone, string Email, string PreferredContactMethod, int LocationId, int ProviderId, DateTime SlotDate)
        {
            // Books in a fixed order: check the appointment type, resolve or create the patient,
            // and choose extra resources. Next it confirms the slot is still free and inserts the
            // appointment. Then it links the resources, writes hub, treatment-stage and
            // treatment-plan data, releases the device hold and reads a telehealth link. Any
            // exception becomes an error response with the "Unexpected exception: " prefix.
            try
            {
                BookingAppointmentResponse result = new BookingAppointmentResponse()
                {
                    Error = false,
                    ErrorMessage = "",
                    TelehealthLink = ""
                };

                // Initialize Dictionary
                InitializeDictionary();

                // A missing appointment type returns an error before any patient or appointment
                // data is written.
                DataRow drEventType = Client.EventType.GetById(AppointmentTypeId);
                if (drEventType == null)
                {
                    result.Error = true;
                    result.ErrorMessage = "Appointment Type does not exist.";
                    return result;
                }

                // Get Values from Slot to save with Booking
                int nApptResourceId = Client.Providers.GetApptResourceIdById(Convert.ToInt32(ProviderId));
                // Duration, type name and default note all come from the appointment type row; the
                // slot supplies only the start time.
                int nDuration = Convert.ToInt32(drEventType["DefaultDuration"]);
                string strApptType = Convert.ToString(drEventType["Name"]);
                string strNote = Convert.ToString(drEventType["DefaultNote"]);

                var strSite = Client.ServiceFacilities.GetNameById(LocationId);
                var strProvider = Client.Providers.GetNameById(ProviderId);

                bool IsSchedule = true;

                int nPatientId = 0;

                // These fixed values label the appointment as coming from online booking and
                // created by a system user.
                string callingSource = "Online Booking";

                string strCreatedByFirstName = "System";
                string strCreatedByLastName = "Administrator";

                int nNextAppointmentId = 0;
                bool bIsTelehealth = Convert.ToBoolean(drEventType["Telehealth"]);

                // Find or Create Patient
                int[] nPatientIds = Client.PatientPresentAddress.GetIdsByCellNumber(Cellphone, false);
                // The patient is resolved or created before the slot is rechecked. A newly
                // inserted patient therefore stays in the database even when the booking then
                // fails as no longer available.
                if (nPatientIds.Length == 1)
                {
                    nPatientId = Convert.ToInt32(nPatientIds[0]);
                }
                else if (nPatientIds.Length > 1) // If more than one, find unique patient by cellphone number, last name and date of birth
                {
                    var dataTable = Client.Patients.GetPatientForOnlineBooking(Cellphone, LastName, DOB);
                    if (dataTable != null && dataTable.Rows.Count == 1)
                    {
                        nPatientId = Convert.ToInt32(dataTable.Rows[0]["PatientId"]);
                    }
                }

                // If still not found, add to the DB
                if (nPatientId == 0)
                {
                    DataRow drGs = Client.GlobalSettings.GetById();

                    int nPreferredContactMethod = 0; // None
                    if (PreferredContactMethod.ToLower() == "email")
                    {
                        nPreferredContactMethod = 3;
                    }

                    nPatientId = Client.Patients.Insert(LastName,
                                                        FirstName,
                                                        DOB,
                                                        Convert.ToBoolean(drGs["ChartIdBasedInternalId"]),
                                                        Convert.ToBoolean(drGs["PatientNumberBasedInternalId"]));
                    Client.PatientPersonalInfo.UpdateSexEmailTransgender(nPatientId, Gender, Email, Transgender);
                    Client.PatientPresentAddress.UpdateCell(nPatientId, Cellphone);
                    Client.PatientConsent.UpdatePreferredContactMethod(nPatientId, nPreferredContactMethod);
                    Client.PatientConsent.UpdateSendEmailText(nPatientId,
                                                                true,
                                                                true,
                                                                true,
                                                                true,
                                                                true,
                                                                true,
                                                                true,
                                                                true,
                                                                true);

                    // Update Registration Information ... Doing this due to bug in MPN1 where Patient fields REG... Were not being updated
                    Client.Patients.GetRegistrationInformation(nPatientId);

                    Client.Triggers.PatientCreated(nPatientId);
                }

                bool bAvailablePerson = true;
                bool bAvailableRoom = true;
                bool bAvailableEquipment = true;

                // The full resource table is loaded once and shared by every conflict check made
                // while choosing resources for this booking.
                var dtAllApptResources = Client.ApptResources.GetAllForScheduleConflicts();

                // SlotDate is passed as both day and time, and the helper strips the time to get
                // the day. The returned list holds the extra people, rooms or equipment to attach.
                // The out flags report whether every required kind could be filled.
                var arResourceIds = setRequiredAndOptionalAppointmentResources(LocationId,
                                                           AppointmentTypeId,
                                                           SlotDate,
                                                           SlotDate,
                                                           nDuration,
                                                           nApptResourceId,
                                                           out bAvailablePerson,
                                                           out bAvailableRoom,
                                                           out bAvailableEquipment,
                                                           dtAllApptResources);

                // The recheck first releases this device's own hold, so a slot held via BlockSlot
                // by the same device does not count against its booking.
                if (isSlotUnavailable(DeviceId, LocationId, AppointmentTypeId, nApptResourceId, SlotDate, nDuration, bAvailablePerson, bAvailableRoom, bAvailableEquipment))
                {
                    result.Error = true;
                    result.ErrorMessage = "The time selected is no longer available for booking";
                    return result;
                }

                // Create appointment
                int nScheduled_PatientAppointmentId = Client.PatientAppointments.InsertScheduled(nPatientId,
                              "",
                              SlotDate,
                              nDuration,
                              strProvider,
                              strApptType,
                              IsSchedule,
                              callingSource,
                              strNote ?? "",
                              strSite,
                              AppointmentTypeId,
                              LocationId,
                              0);


                // Every filter in the resource helper excludes the provider's resource, so it is
                // not in the returned list. It is therefore inserted at index 0 and linked before
                // the extra resources.
                if (!arResourceIds.Contains(nApptResourceId))
                {
                    // Insert provider at first record
                    arResourceIds.Insert(0, nApptResourceId);
                }

                foreach (int nApptResourceId_Appt in arResourceIds)
                {
                    Client.PatientApptResources.Insert(nScheduled_PatientAppointmentId, nApptResourceId_Appt);
                }

                // Set POI, Create Hub
                int nPatientAppointmentProcedureOfInterestId;
                // The out id of the procedure-of-interest record is kept for the treatment-plan
                // update below.
                Client.PatientAppointmentProcedureOfInterests.InsertHubInfo(nScheduled_PatientAppointmentId,
                                                                                                                nPatientId,
                                                                                                                nApptResourceId,
                                                                                                                LocationId,
                                                                                                                out nPatientAppointmentProcedureOfInterestId);

                // Set Create Appointment Treatment Stage
                Client.PatientAppointments.UpdateCreatedTreatmentStage(nScheduled_PatientAppointmentId,
                                                                       strCreatedByFirstName,
                                                                       strCreatedByLastName);

                // Get Next Appointment Id for Patient
                nNextAppointmentId = getNextAppointmentId(nPatientId,
                                                         AppointmentTypeId,
                                                         nScheduled_PatientAppointmentId,
                                                         SlotDate);

                // Save nextappointmentId to TreatmentPlans table for the recent patient and apppointment 
                Client.PatientAppointments.updateNextAppointmentTreatmentPlan(nPatientId, nScheduled_PatientAppointmentId, AppointmentTypeId, nNextAppointmentId, nPatientAppointmentProcedureOfInterestId);

                // Delete OnlineAppointment 
                Client.OnlineAppointments.DeleteByDeviceId(DeviceId);

                // By this point the device hold has been cleared. A link is returned only when the
                // appointment type is flagged Telehealth and a telehealth row exists for the new
                // appointment; otherwise TelehealthLink stays the empty string set at the start.
                if (bIsTelehealth == true) // Add Virtual Link
                {
                    var telehealth = Client.PatientAppointmentTelehealth.GetByPatientAppointmentId(nScheduled_PatientAppointmentId);
                    if (telehealth != null)
                    {
                        var telehealthLink = Convert.ToString(telehealth["JoinURL"]);
                        result.TelehealthLink = telehealthLink;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                return new BookingAppointmentResponse()
                {
                    Error = true,
                    ErrorMessage = "Unexpected exception: " + ex.Message
                };
            }
        }

        /// <summary>
        ///  This API is used to save an appointment for valid patient
        /// </summary>
        public BookingAppointmentResponse SaveAppointmentByCellphone(string PracticeId, string DeviceId, int AppointmentTypeId, string Cellphone, int LocationId, int ProviderId, DateTime SlotDate)
        {
            // Same booking sequence as SaveAppointment, but the patient must already exist and
            // match the cellphone exactly once; no patient is created here.
            try
            {
                BookingAppointmentResponse result = new BookingAppointmentResponse()
                {
                    Error = false,
                    ErrorMessage = "",
                    TelehealthLink = ""
                };

                // Initialize Dictionary
                InitializeDictionary();

                DataRow drEventType = Client.EventType.GetById(AppointmentTypeId);
                if (drEventType == null)
                {
                    result.Error = true;
                    result.ErrorMessage = "Appointment Type does not exist.";
                    return result;
                }

                int nPatientId = 0;

                // Get Patient Id by Cellphone
                int[] nPatientIds = Client.PatientPresentAddress.GetIdsByCellNumber(Cellphone, false);
                if (nPatientIds.Length == 1)
                {
                    nPatientId = Convert.ToInt32(nPatientIds[0]);
                }
                else
                {
                    result.Error = true;
                    // Zero and several matches get different messages. For example, a number
                    // shared by two patients returns "Cellphone is present in more than one
                    // patient".
                    result.ErrorMessage = nPatientIds.Length < 1 ? "Cellphone is not found" : "Cellphone is present in more than one patient";
                    return result;
                }

                // Covers a single match whose id is 0, which the lookup above would otherwise
                // accept.
                if (nPatientId == 0)
                {
                    result.Error = true;
                    result.ErrorMessage = "Patient Id not found";
                    return result;
                }
                // Get Values from Slot to save with Booking
                int nApptResourceId = Client.Providers.GetApptResourceIdById(Convert.ToInt32(ProviderId));
                int nDuration = Convert.ToInt32(drEventType["DefaultDuration"]);
                string strApptType = Convert.ToString(drEventType["Name"]);
                string strNote = Convert.ToString(drEventType["DefaultNote"]);

                var strSite = Client.ServiceFacilities.GetNameById(LocationId);
                var strProvider = Client.Providers.GetNameById(ProviderId);
                bool IsSchedule = true;

                string callingSource = "Online Booking";

                string strCreatedByFirstName = "System";
                string strCreatedByLastName = "Administrator";

                int nNextAppointmentId = 0;
                bool bIsTelehealth = Convert.ToBoolean(drEventType["Telehealth"]);

                bool bAvailablePerson = true;
                bool bAvailableRoom = true;
                bool bAvailableEquipment = true;

                var dtAllApptResources = Client.ApptResources.GetAllForScheduleConflicts();

                var arResourceIds = setRequiredAndOptionalAppointmentResources(LocationId,
                                                           AppointmentTypeId,
                                                           SlotDate,
                                                           SlotDate,
                                                           nDuration,
                                                           nApptResourceId,
                                                           out bAvailablePerson,
                                                           out bAvailableRoom,
                                                           out bAvailableEquipment,
                                                           dtAllApptResources);

                if (isSlotUnavailable(DeviceId, LocationId, AppointmentTypeId, nApptResourceId, SlotDate, nDuration, bAvailablePerson, bAvailableRoom, bAvailableEquipment))
                {
                    result.Error = true;
                    result.ErrorMessage = "The time selected is no longer available for booking";
                    return result;
                }

                // Create appointment
                int nScheduled_PatientAppointmentId = Client.PatientAppointments.InsertScheduled(nPatientId,
                              "",
                              SlotDate,
                              nDuration,
                              strProvider,
                              strApptType,
                              IsSchedule,
                              callingSource,
                              strNote ?? "",
                              strSite,
                              AppointmentTypeId,
                              LocationId,
                              0);


                if (!arResourceIds.Contains(nApptResourceId))
                {
                    // Insert provider at first record
                    arResourceIds.Insert(0, nApptResourceId);
                }

                foreach (int nApptResourceId_Appt in arResourceIds)
                {
                    Client.PatientApptResources.Insert(nScheduled_PatientAppointmentId, nApptResourceId_Appt);
                }

                // Set POI, Create Hub
                int nPatientAppointmentProcedureOfInterestId;
                Client.PatientAppointmentProcedureOfInterests.InsertHubInfo(nScheduled_PatientAppointmentId,
                                                                                                                nPatientId,
                                                                                                                nApptResourceId,
                                                                                                                LocationId,
                                                                                                                out nPatientAppointmentProcedureOfInterestId);

                // Set Create Appointment Treatment Stage
                Client.PatientAppointments.UpdateCreatedTreatmentStage(nScheduled_PatientAppointmentId,
                                                                       strCreatedByFirstName,
                                                                       strCreatedByLastName);

                // Get Next Appointment Id for Patient
                nNextAppointmentId = getNextAppointmentId(nPatientId,
                                                         AppointmentTypeId,
                                                         nScheduled_PatientAppointmentId,
                                                         SlotDate);

                // Save nextappointmentId to TreatmentPlans table for the recent patient and apppointment 
                Client.PatientAppointments.updateNextAppointmentTreatmentPlan(nPatientId, nScheduled_PatientAppointmentId, AppointmentTypeId, nNextAppointmentId, nPatientAppointmentProcedureOfInterestId);

                // Delete OnlineAppointment 
                Client.OnlineAppointments.DeleteByDeviceId(DeviceId);

                if (bIsTelehealth == true) // Add Virtual Link
                {
                    var telehealth = Client.PatientAppointmentTelehealth.GetByPatientAppointmentId(nScheduled_PatientAppointmentId);
                    if (telehealth != null)
                    {
                        var telehealthLink = Convert.ToString(telehealth["JoinURL"]);
                        result.TelehealthLink = telehealthLink;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                return new BookingAppointmentResponse()
                {
                    Error = true,
                    ErrorMessage = "Unexpected exception: " + ex.Message
                };
            }
        }

        /// <summary>
        /// This API is used to save an appointment with existing patientId
        /// </summary>
        public BookingAppointmentResponse SaveAppointmentByPatientId(string PracticeId, string DeviceId, int AppointmentTypeId, int PatientId, int LocationId, int ProviderId, DateTime SlotDate)
        {
            // Same booking sequence, with PatientId taken as given; it is not looked up or checked
            // before the appointment is inserted.
            try
            {
                BookingAppointmentResponse result = new BookingAppointmentResponse()
                {
                    Error = false,
                    ErrorMessage = "",
                    TelehealthLink = ""
                };

                // Initialize Dictionary
                InitializeDictionary();
                DataRow drEventType = Client.EventType.GetById(AppointmentTypeId);
                if (drEventType == null)
                {
                    result.Error = true;
                    result.ErrorMessage = "Appointment Type does not exist.";
                    return result;
                }
                // Get Values from Slot to save with Booking
                int nApptResourceId = Client.Providers.GetApptResourceIdById(Convert.ToInt32(ProviderId));
                int nDuration = Convert.ToInt32(drEventType["DefaultDuration"]);
                string strApptType = Convert.ToString(drEventType["Name"]);
                string strNote = Convert.ToString(drEventType["DefaultNote"]);

                var strSite = Client.ServiceFacilities.GetNameById(LocationId);
                var strProvider = Client.Providers.GetNameById(ProviderId);

                bool IsSchedule = true;

                string callingSource = "Online Booking";

                string strCreatedByFirstName = "System";
                string strCreatedByLastName = "Administrator";

                int nNextAppointmentId = 0;
                bool bIsTelehealth = Convert.ToBoolean(drEventType["Telehealth"]);

                bool bAvailablePerson = true;
                bool bAvailableRoom = true;
                bool bAvailableEquipment = true;

                var dtAllApptResources = Client.ApptResources.GetAllForScheduleConflicts();

                var arResourceIds = setRequiredAndOptionalAppointmentResources(LocationId,
                                                           AppointmentTypeId,
                                                           SlotDate,
                                                           SlotDate,
                                                           nDuration,
                                                           nApptResourceId,
                                                           out bAvailablePerson,
                                                           out bAvailableRoom,
                                                           out bAvailableEquipment,
                                                           dtAllApptResources);

                if (isSlotUnavailable(DeviceId, LocationId, AppointmentTypeId, nApptResourceId, SlotDate, nDuration, bAvailablePerson, bAvailableRoom, bAvailableEquipment))
                {
                    result.Error = true;
                    result.ErrorMessage = "The time selected is no longer available for booking";
                    return result;
                }

                // Create appointment
                int nScheduled_PatientAppointmentId = Client.PatientAppointments.InsertScheduled(PatientId,
                              "",
                              SlotDate,
                              nDuration,
                              strProvider,
                              strApptType,
                              IsSchedule,
                              callingSource,
                              strNote ?? "",
                              strSite,
                              AppointmentTypeId,
                              LocationId,
                              0);


                if (!arResourceIds.Contains(nApptResourceId))
                {
                    // Insert provider at first record
                    arResourceIds.Insert(0, nApptResourceId);
                }

                foreach (int nApptResourceId_Appt in arResourceIds)
                {
                    Client.PatientApptResources.Insert(nScheduled_PatientAppointmentId, nApptResourceId_Appt);
                }

                // Set POI, Create Hub
                int nPatientAppointmentProcedureOfInterestId;
                Client.PatientAppointmentProcedureOfInterests.InsertHubInfo(nScheduled_PatientAppointmentId,
                                                                                                                PatientId,
                                                                                                                nApptResourceId,
                                                                                                                LocationId,
                                                                                                                out nPatientAppointmentProcedureOfInterestId);

                // Set Create Appointment Treatment Stage
                Client.PatientAppointments.UpdateCreatedTreatmentStage(nScheduled_PatientAppointmentId,
                                                                       strCreatedByFirstName,
                                                                       strCreatedByLastName);

                // Get Next Appointment Id for Patient
                nNextAppointmentId = getNextAppointmentId(PatientId,
                                                         AppointmentTypeId,
                                                         nScheduled_PatientAppointmentId,
                                                         SlotDate);

                // Save nextappointmentId to TreatmentPlans table for the recent patient and apppointment 
                Client.PatientAppointments.updateNextAppointmentTreatmentPlan(PatientId, nScheduled_PatientAppointmentId, AppointmentTypeId, nNextAppointmentId, nPatientAppointmentProcedureOfInterestId);

                // Delete OnlineAppointment 
                Client.OnlineAppointments.DeleteByDeviceId(DeviceId);

                if (bIsTelehealth == true) // Add Virtual Link
                {
                    var telehealth = Client.PatientAppointmentTelehealth.GetByPatientAppointmentId(nScheduled_PatientAppointmentId);
                    if (telehealth != null)
                    {
                        var telehealthLink = Convert.ToString(telehealth["JoinURL"]);
                        result.TelehealthLink = telehealthLink;
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                return new BookingAppointmentResponse()
                {
                    Error = true,
                    ErrorMessage = "Unexpected exception: " + ex.Message
                };
            }
        }

        /// <summary>
        /// This API is used to block available time slot for 5-10 minutes
        /// </summary>
        public BookingBlockSlotResponse BlockSlot(string PracticeId, string DeviceId, int LocationId, int AppointmentTypeId, int ProviderId, DateTime SlotDate, int Duration)
        {
            // Holds a slot for a device by writing an online-appointment row with a block length
            // in minutes. The device's previous hold is deleted first, so each call replaces it.
            // The hold is written only when the provider's resource shows no conflict at that
            // time.
            try
            {
                // Duration is the hold length in minutes, inclusive 5 to 10. Values 5 and 10 pass;
                // 4 or 11 are rejected before anything is deleted.
                if (Duration < 5 || Duration > 10)
                {
                    return new BookingBlockSlotResponse
                    {
                        Error = true,

                        ErrorMessage = "Duration range not valid, it must be between 5 and 10"
                    };
                }

                // Delete record for this device, if any exist
                Client.OnlineAppointments.DeleteByDeviceId(DeviceId);

                // The conflict check and the stored row use the appointment type's default
                // duration; the Duration argument only sets how long the slot is held.
                int nDuration = Client.EventType.GetDefaultDurationById(AppointmentTypeId);
                int nApptResourceId = Client.Providers.GetApptResourceIdById(ProviderId);
                var conflicts = new List<Conflict>();

                // Check for conflicts; if there are none, block the slot in the online appointments table
                if (!Client.ScheduleManagement.GetConflicts(0, 0, // Not adding new appt; nPatientAppointmentId, nOfficeAppointmentId
                        new List<int> { nApptResourceId },  // only need to see conflicts with this provider
                        LocationId,  // ServiceFacilityId
                        AppointmentTypeId,  //nEventTypeId,
                        SlotDate.Date,  // Day dt
                        SlotDate,  // Time
                        nDuration,
                        ref conflicts))
                {
                    // Save in OnlineAppointments table
                    Client.OnlineAppointments.Insert(DeviceId,
                        nApptResourceId,    // AppResourceId
                        LocationId, // SiteId
                        AppointmentTypeId,
                        SlotDate.Date,
                        SlotDate,
                        nDuration,  // Duration
                        "",  // Note
                        Duration  // Minutes to block the slot
                    );

                    // Success carries no data beyond Error false. The listing scan passes online
                    // appointment rows into its conflict checks, which is how a hold can affect
                    // later searches.
                    return new BookingBlockSlotResponse
                    {
                        Error = false
                    };
                }
                else
                {
                    return new BookingBlockSlotResponse
                    {
                        Error = true,

                        ErrorMessage = "The time selected is no longer available for booking"
                    };
                }
            }
            catch (Exception ex)
            {
                return new BookingBlockSlotResponse
                {
                    Error = true,
                    ErrorMessage = "Unexpected exception: " + ex.Message
                };
            }
        }

        /// <summary>
        /// Wraps getAvailableApptTimes for one resource and cuts its rows to the page running from
        /// nRecordStart up to, but not including, nRecordEnd. Any exception, including "Provider is
        /// not allowed for the Appointment Type", is caught and stored on the returned entry.
        /// Callers always get an object whose Slots list is non-null.
        /// </summary>
        private BookingProviderSlots getAvailableApptTimesByProviderId(DateTime StartDate,
                                                                        DateTime EndDate,
                                                                        int AppointmentResourceId,
                                                                        int LocationId,
                                                                        int AppointmentTypeId,
                                                                        MyJaltaLioDaysOfWeek DaysOfWeek,
                                                                        MyJaltaLioTimesOfDay TimesOfDay,
                                                                        int BufferInHours,
                                                                        int nRecordStart,
                                                                        int nRecordEnd)
        {
            // Initialize
            BookingProviderSlots providersSlots = new BookingProviderSlots();
            providersSlots.Slots = new List<DateTime>();

            try
            {
                // Get data for this provider
                providersSlots.ProviderId = Client.Providers.GetIdByApptResourceId(AppointmentResourceId);
                // Requests nRecordEnd + 1 rows. With nRecordEnd 4 the scan stops after five free
                // times, and having a fifth row means another page exists.
                var dataSet = getAvailableApptTimes(StartDate,
                    EndDate,
                    AppointmentResourceId,
                    LocationId,
                    AppointmentTypeId,
                    DaysOfWeek,
                    TimesOfDay,
                    BufferInHours,
                    nRecordEnd + 1); // Get the first rows and one more to indicate we have MoreAvailable

                // A missing or empty table leaves Slots empty and MoreSlots at its default.
                if (dataSet != null && dataSet.Tables.Count > 0 && dataSet.Tables[0].Rows.Count > 0)
                {
                    var count = dataSet.Tables[0].Rows.Count;

                    // Set MoreAvailable (when the record count is higher than the page end)
                    providersSlots.MoreSlots = (count > nRecordEnd);

                    // If there are records on this page
                    if (count > nRecordStart)
                    {
                        // Display slots
                        for (int row = nRecordStart; row < nRecordEnd; row++)
                        {
                            // Copies rows nRecordStart through nRecordEnd − 1 and stops after the
                            // last existing row. For example, a count of 3 with range 0–4 adds
                            // rows 0, 1 and 2 and breaks at row 2. A count of 5 adds rows 0–3, and
                            // MoreSlots is true.
                            DateTime slot = Convert.ToDateTime(dataSet.Tables[0].Rows[row]["DateAndTime"]);

                            providersSlots.Slots.Add(slot);

                            if (row + 1 == count)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                providersSlots.Error = true;
                if (ex.Message.ToLower().Contains("is not allowed"))
                {
                    providersSlots.ErrorMessage = ex.Message;
                }
                else
                {
                    providersSlots.ErrorMessage = "Unexpected exception: " + ex.Message;
                }
            }

            return providersSlots;
        }

        /// <summary>
        /// Builds a table of free start times for one resource at one facility. It walks each day
        /// of the range in fixed steps and keeps each time that is past the buffer, has no schedule
        /// conflict and has every required extra resource free. Scanning stops once nRecordEnd rows
        /// are collected, so the result holds the earliest free times in order.
        /// </summary>
        private DataSet getAvailableApptTimes(DateTime StartDate,
                                              DateTime EndDate,
                                              int AppointmentResourceId,
                                              int ServiceFacilityId,
                                              int AppointmentTypeId,
                                              MyJaltaLioDaysOfWeek DaysOfWeek,
                                              MyJaltaLioTimesOfDay TimesOfDay,
                                              int BufferInHours,
                                              int nRecordEnd)
        {
            DataSet dsSchedTimesArb = new DataSet();

            string strApptType = Client.EventType.GetNameById(AppointmentTypeId);
            // A duration of 0 or less skips the whole scan and returns an empty table.
            int nDuration = Client.EventType.GetDefaultDurationById(AppointmentTypeId);

            // Convert Input Dates to corrrect values
            DateTime dtStartDate = StartDate.Date;
            // Truncating both ends and adding a day makes the range half-open over whole days. For
            // example, a start at 09:30 on the 1st and an end at 09:30 on the 15th become the 1st
            // 00:00 up to the 16th 00:00.
            DateTime dtEndDate = EndDate.Date.AddDays(1);

            // Create valid lists of ids
            ArrayList alApptResourceIds = new ArrayList();
            Dictionary<int, string> dictApptResourceNames = new Dictionary<int, string>();
            Dictionary<int, string> dictApptResourceFacility = new Dictionary<int, string>();

            // Facilities
            ArrayList alServiceFacilityIds = new ArrayList();
            Dictionary<int, string> dictServiceFacilityNames = new Dictionary<int, string>();
            // Only the requested facility is scanned; keeping it in list form feeds the
            // per-facility loop below.
            alServiceFacilityIds.Add(ServiceFacilityId);
            dictServiceFacilityNames.Add(ServiceFacilityId, Client.ServiceFacilities.GetNameById(ServiceFacilityId));

            // Set Resource if allowed for appointmenttype
            if (Client.EventTypeResources.Exists(AppointmentTypeId, AppointmentResourceId))
            {
                var apptResourceNameAndFacility = Client.ApptResources.GetNameAndServiceFacilityIdById(AppointmentResourceId);

                if (apptResourceNameAndFacility != null)
                {
                    alApptResourceIds.Add(AppointmentResourceId);
                    dictApptResourceNames.Add(AppointmentResourceId, apptResourceNameAndFacility["ResourceName"].ToString());
                    // The resource's facility id is stored as text and converted back to int when
                    // facilities are filtered below.
                    dictApptResourceFacility.Add(AppointmentResourceId, apptResourceNameAndFacility["ServiceFacilityId"].ToString());
                }
            }
            else
            {
                throw new Exception("Provider is not allowed for the Appointment Type");
            }

            // Build data table for available appointments
            DataTable dtAvailableTimes = buildAvailableTimesDataTable();

            // Verify Resource were found
            if (alApptResourceIds.Count > 0 && nDuration > 0)
            {
                // With one resource this is just its id as text; it is the resource filter for the
                // office and online appointment lookups.
                string strApptIds = string.Join(",", alApptResourceIds.ToArray());

                // Get Schedule Collision Data for Conflict Checking
                DataSet dataSetAppointmentsTmp = GetDataSetAppointments(dtStartDate, dtEndDate, alApptResourceIds);

                // Get all appointment resources for conflict checking
                var dataSetAppt = Client.ApptResources.GetAllForScheduleConflicts();

                // dtStartDate advances one day per pass, so it is both the day cursor and the
                // start of every cache key built below. Each new day therefore causes fresh
                // lookups covering that day through the end of the range.
                while (dtStartDate < dtEndDate)
                {
                    // Days excluded by DaysOfWeek produce no times but still advance the cursor.
                    if (ScheduleManagement.IsValidDay(dtStartDate, DaysOfWeek)) // Only show valid days of week
                    {
                        DateTime dtTime = dtStartDate;
                        // dtTime starts at midnight and moves forward until it crosses into the
                        // next calendar day.
                        while (dtTime.Day == dtStartDate.Day)
                        {
                            // The cutoff is recomputed from the server clock for every candidate
                            // time. With BufferInHours 0 it is now + 30 minutes, and with 2 it is
                            // now + 2 hours. A time must be strictly later than the cutoff to
                            // qualify.
                            DateTime dtCurrentDateTime = Client.JaltaLioClock.GetServerDateTime();
                            if (BufferInHours == 0)
                            {
                                // Add 30-Minute Block By Default
                                dtCurrentDateTime = dtCurrentDateTime.AddMinutes(30);
                            }
                            else
                            {
                                dtCurrentDateTime = dtCurrentDateTime.AddHours(BufferInHours);
                            }


                            // The TimesOfDay filter is checked together with the cutoff, and only
                            // times that pass both reach the conflict checks.
                            if (ScheduleManagement.IsValidTime(dtTime, TimesOfDay) && dtTime > dtCurrentDateTime)
                            {

                                foreach (int nApptResourceId in alApptResourceIds)
                                {

                                    foreach (int nServiceFacilityId in alServiceFacilityIds.Cast<int>().ToList())  // For Each applicable location
                                    {
                                        // A resource tied to a facility (id above 0) is tried only
                                        // at that facility; an id of 0 or below lets it be tried
                                        // at any facility.
                                        int nApptResourceFacilityId = Convert.ToInt32(dictApptResourceFacility[nApptResourceId]);
                                        if (nApptResourceFacilityId > 0 && nApptResourceFacilityId != nServiceFacilityId)
                                        {
                                            continue;
                                        }

                                        List<int> lstNewNotIn = null;
                                        var lstServiceFacilityIds = new List<int>();

                                        lstServiceFacilityIds.Add(nServiceFacilityId);

                                        var alApptResourceIdsTmp = new ArrayList();


                                        // This list carries the facility id being tried. It is
                                        // passed as the facility filter for the schedule and
                                        // schedule-block lookups.
                                        alApptResourceIdsTmp.Add(nServiceFacilityId);


                                        // Get Schedule Collision Data for Conflict Checking

                                        var arScheduleDataSet = GetDataSetSchedule(dtStartDate, dtEndDate, alApptResourceIds, alApptResourceIdsTmp);
                                        // These lookups are cached by key, so later candidate
                                        // times on the same day reuse the first fetch instead of
                                        // querying again.
                                        var dataSetScheduleBlocksTmp = GetDataSetScheduleBlocks(dtStartDate, dtEndDate, alApptResourceIds, alApptResourceIdsTmp);
                                        var dataSetOfficeAppointmentsTmp = GetDataSetOfficeAppointments(dtStartDate, dtEndDate, strApptIds, nServiceFacilityId.ToString());
                                        var dataSetOnlineAppointmentsTmp = GetDataSetOnlineAppointments(dtStartDate, dtEndDate, strApptIds, nServiceFacilityId.ToString());

                                        // If no conflict add to results datatable                                 
                                        if (!Client.ScheduleManagement.GetConflicts(nApptResourceId,
                                            lstServiceFacilityIds,
                                            AppointmentTypeId,  //nEventTypeId,
                                            dtTime.Date,  // Day dt
                                            dtTime,  // Time
                                            nDuration,
                                            arScheduleDataSet,  // dataSetSchedule
                                            dataSetScheduleBlocksTmp,  // Check for schedule blocks
                                            dataSetAppointmentsTmp,
                                            dataSetOfficeAppointmentsTmp,
                                            dataSetOnlineAppointmentsTmp,
                                            new List<int>(),
                                            dataSetAppt,
                                            out lstNewNotIn,
                                            false
                                            ))
                                        {
                                            if (lstNewNotIn == null)
                                            {
                                                lstNewNotIn = alServiceFacilityIds.Cast<int>().ToList();
                                            }

                                            if (alServiceFacilityIds.Contains(nServiceFacilityId))
                                            {
                                                // Only the out flags of the resource helper are used
                                                // here; its list of chosen resources is discarded.
                                                // Resources are chosen again when the booking is
                                                // saved.
                                                bool bAvailablePerson = true;
                                                bool bAvailableRoom = true;
                                                bool bAvailableEquipment = true;

                                                setRequiredAndOptionalAppointmentResources(
                                                            nServiceFacilityId,
                                                            AppointmentTypeId,
                                                            dtTime.Date,
                                                            dtTime,
                                                            nDuration,
                                                            nApptResourceId,
                                                            out bAvailablePerson,
                                                            out bAvailableRoom,
                                                            out bAvailableEquipment,
                                                            dataSetAppt);

                                                // A time is kept only if every required person, room
                                                // and equipment kind can be covered. For example,
                                                // one of two required rooms being busy drops that
                                                // time.
                                                if (bAvailablePerson & bAvailableRoom & bAvailableEquipment)
                                                {
                                                    DataRow drNewTime = dtAvailableTimes.NewRow();
                                                    drNewTime["DateAndTime"] = dtTime;
                                                    drNewTime["ServiceFacilityId"] = nServiceFacilityId;
                                                    drNewTime["ServiceFacilityName"] = dictServiceFacilityNames[nServiceFacilityId];
                                                    drNewTime["AppointmentResourceId"] = nApptResourceId;
                                                    drNewTime["AppointmentResourceName"] = dictApptResourceNames[nApptResourceId];
                                                    drNewTime["AppointmentTypeId"] = AppointmentTypeId;
                                                    drNewTime["AppointmentTypeName"] = strApptType;
                                                    drNewTime["AppointmentDuration"] = nDuration;

                                                    dtAvailableTimes.Rows.Add(drNewTime);
                                                }
                                            }
                                        }
                                    }

                                    // When the cap is reached, the resource loop, the time loop
                                    // and the day loop each break in turn, ending the scan early.
                                    if (dtAvailableTimes.Rows.Count >= nRecordEnd)
                                    {
                                        break;
                                    }
                                }
                            }

                            // Candidate times step by 30 minutes when the duration is a multiple
                            // of 30, otherwise by the duration itself. A 60-minute type gives
                            // 30-minute steps. A 45-minute type gives 00:00, 00:45, 01:30 and so
                            // on. A 20-minute type steps by 20.
                            int tmpDuration = ((nDuration % 30) == 0) ? 30 : nDuration;
                            dtTime = dtTime.AddMinutes(tmpDuration);
                            if (dtAvailableTimes.Rows.Count >= nRecordEnd)
                            {
                                break;
                            }
                        }
                    }

                    dtStartDate = dtStartDate.AddDays(1);
                    if (dtAvailableTimes.Rows.Count >= nRecordEnd)
                    {
                        break;
                    }
                }
            }

            // The table is wrapped in a new DataSet; the caller reads it as Tables[0].
            dsSchedTimesArb.Tables.Add(dtAvailableTimes);

            return dsSchedTimesArb;
        }

        /// <summary>
        /// Only DateAndTime is read by getAvailableApptTimesByProviderId; the other columns
        /// describe each row's facility, resource and appointment type.
        /// </summary>
        private DataTable buildAvailableTimesDataTable()
        {
            DataTable dtAvailableTimes =
            new DataTable
            {
                Columns = {
                        { "DateAndTime", typeof(DateTime) },
                        { "ServiceFacilityId", typeof(int) },
                        { "ServiceFacilityName", typeof(string) },
                        { "AppointmentResourceId", typeof(int) },
                        { "AppointmentResourceName", typeof(string) },
                        { "AppointmentTypeId", typeof(int) },
                        { "AppointmentTypeName", typeof(string) },
                        { "AppointmentDuration", typeof(int) }
                  }
            };

            return dtAvailableTimes;
        }

        /// <summary>
        /// Returns true without touching the database when any resource flag is false. Otherwise it
        /// deletes the device's hold before checking, so that hold is gone even when the check then
        /// finds another conflict.
        /// </summary>
        private bool isSlotUnavailable(string DeviceId, int LocationId, int AppointmentTypeId, int nApptResourceId, DateTime SlotDate, int nDuration, bool bAvailablePerson, bool bAvailableRoom, bool bAvailableEquipment)
        {
            if (!(bAvailablePerson && bAvailableRoom && bAvailableEquipment))
            {
                return true;
            }

            // Release this device's held slot so it is not counted as a conflict
            Client.OnlineAppointments.DeleteByDeviceId(DeviceId);

            var conflicts = new List<Conflict>();
            // Patient and office appointment ids of 0 tell the checker this is a new booking; any
            // conflict for the provider's resource makes the slot unavailable.
            return Client.ScheduleManagement.GetConflicts(0, 0,
                    new List<int> { nApptResourceId },
                    LocationId,
                    AppointmentTypeId,
                    SlotDate.Date,
                    SlotDate,
                    nDuration,
                    ref conflicts);
        }

        /// <summary>
        /// Reads the resource rules for the appointment type at the facility and handles each kind:
        /// 0 person, 1 room, 2 equipment. For each kind it tries the required resources first,
        /// otherwise one optional resource. It returns the ids to attach and sets an out flag false
        /// when a kind cannot be filled. Optional resources of a kind are skipped when the provider
        /// itself is of that kind.
        /// </summary>
        private List<int> setRequiredAndOptionalAppointmentResources(int nServiceFacilityId,
                                                                       int nApptTypeId,
                                                                       DateTime dtDay,
                                                                       DateTime dtTime,
                                                                       int nDuration,
                                                                       int nApptResourceId,
                                                                       out bool bAvailablePerson,
                                                                       out bool bAvailableRoom,
                                                                       out bool bAvailableEquipment,
                                                                       DataTable dtAllApptResources)
        {
            // The flags start true, so a missing dataset or a kind with no rules counts as
            // available.
            bAvailablePerson = true;
            bAvailableRoom = true;
            bAvailableEquipment = true;

            var arResourceIds = new List<int>();

            // Remove time of day
            var dt = new DateTime(dtDay.Year, dtDay.Month, dtDay.Day, 0, 0, 0);

            // Get all resources by type for event type and service facility
            DataSet dsEventResources = GetDataSetEventTypeResources(nApptTypeId, nServiceFacilityId);
            // Get datatable with faciltiies with this appteventtype id
            DataTable dtAllFacilities = GetDataTableServiceFacilities(nApptTypeId);

            // Tables[0] lists the resources configured for the type and facility, with
            // resourcetype and required columns. Tables[1] supplies ids above 0 that both
            // selection helpers skip and never return.
            if (dsEventResources != null && dsEventResources.Tables.Count > 0)
            {
                var dataTableResources = dsEventResources.Tables[0].AsEnumerable();
                var dataTableMainResource = dsEventResources.Tables[1].AsEnumerable();

                int ProviderType = 0;

                // ProviderType is the resourcetype of the provider's own row. With no such row it
                // stays 0, so the provider is treated as a person when deciding whether optional
                // people are tried.
                var providerTypeArray = dataTableResources
                    .Where(row => Convert.ToInt32(row["apptresourceid"]) == nApptResourceId)
                    .Select(row => Convert.ToInt32(row["resourcetype"]));


                if (providerTypeArray != null && providerTypeArray.Count() > 0)
                {
                    ProviderType = providerTypeArray.ToList()[0];
                }

                var nMainResourceIds = dataTableMainResource
                                            .Where(row => Convert.ToInt32(row["apptresourceid"]) > 0)
                                            .Select(row => Convert.ToInt32(row["apptresourceid"]));

                // Each list excludes the provider's resource, so the provider is never chosen as
                // its own extra resource. These queries are deferred and re-run on every Count()
                // or ToList().
                var nRequiredPerson = dataTableResources
                                            .Where(row => (Convert.ToInt32(row["resourcetype"]) == 0 // Person
                                                && Convert.ToInt32(row["required"]) == 1 // Required
                                                && Convert.ToInt32(row["apptresourceid"]) != nApptResourceId))
                                             .Select(row => Convert.ToInt32(row["apptresourceid"]));

                var nOptionalPerson = dataTableResources
                                            .Where(row => (Convert.ToInt32(row["resourcetype"]) == 0 // Person
                                                && Convert.ToInt32(row["required"]) == 0 // Optional
                                                && Convert.ToInt32(row["apptresourceid"]) != nApptResourceId))
                                            .Select(row => Convert.ToInt32(row["apptresourceid"]));


                var nRequiredRoom = dataTableResources
                                            .Where(row => (Convert.ToInt32(row["resourcetype"]) == 1 // Room
                                                && Convert.ToInt32(row["required"]) == 1 // Required
                                                && Convert.ToInt32(row["apptresourceid"]) != nApptResourceId))
                                            .Select(row => Convert.ToInt32(row["apptresourceid"]));

                var nOptionalRoom = dataTableResources
                                            .Where(row => (Convert.ToInt32(row["resourcetype"]) == 1 // Room
                                                && Convert.ToInt32(row["required"]) == 0 // Optional
                                                && Convert.ToInt32(row["apptresourceid"]) != nApptResourceId))
                                            .Select(row => Convert.ToInt32(row["apptresourceid"]));


                var nRequiredEquipment = dataTableResources
                                             .Where(row => (Convert.ToInt32(row["resourcetype"]) == 2 // Equipment
                                                 && Convert.ToInt32(row["required"]) == 1 // Required
                                                 && Convert.ToInt32(row["apptresourceid"]) != nApptResourceId))
                                             .Select(row => Convert.ToInt32(row["apptresourceid"]));

                var nOptionalEquipment = dataTableResources
                                             .Where(row => (Convert.ToInt32(row["resourcetype"]) == 2 // Equipment
                                                 && Convert.ToInt32(row["required"]) == 0 // Optional
                                                 && Convert.ToInt32(row["apptresourceid"]) != nApptResourceId))
                                             .Select(row => Convert.ToInt32(row["apptresourceid"]));

                var nApptResouceIds = new List<int>();

                // Required Person
                List<int> nApptResourceIdPersonArray;

                if (nRequiredPerson.Count() > 0)
                {
                    nApptResourceIdPersonArray = setRequiredAppointmentResources(nApptTypeId,
                        dt,
                        dtTime,
                        nDuration,
                        nRequiredPerson.ToList(),
                        nMainResourceIds.ToList(),
                        dtAllFacilities,
                        dtAllApptResources);

                    if (nApptResourceIdPersonArray.Count > 0)
                    {
                        nApptResouceIds.AddRange(nApptResourceIdPersonArray);
                    }

                    // Every required person must be free. For example, three required and two free
                    // gives 3 ≠ 2, so bAvailablePerson becomes false, although the two free ones
                    // are still added to the result.
                    if (nRequiredPerson.Count() != nApptResouceIds.Count)
                    {
                        bAvailablePerson = false;
                    }
                }

                // Optional people are tried only when no required person was added and the
                // provider is not a person. If none is free, nothing is added and bAvailablePerson
                // keeps its value.
                if (nApptResouceIds.Count > 0)
                {
                    arResourceIds.AddRange(nApptResouceIds);
                }
                else if (ProviderType != 0)
                {
                    if (nOptionalPerson.Count() > 0)
                    {
                        int nApptResourceIdPerson = setOptionalAppointmentResources(nApptTypeId,
                                dt,
                                dtTime,
                                nDuration,
                                nOptionalPerson.ToList(),
                                nMainResourceIds.ToList(),
                                dtAllFacilities,
                                dtAllApptResources);

                        if (nApptResourceIdPerson > 0)
                        {
                            arResourceIds.Add(nApptResourceIdPerson);
                        }
                    }
                }

                // Required Room
                List<int> nApptResourceIdRoomArray;

                var nApptResouceIdRoom = new List<int>();

                // Rooms repeat the person logic with resourcetype 1, collecting into their own
                // list so the count comparison covers rooms only.
                if (nRequiredRoom.Count() > 0)
                {
                    nApptResourceIdRoomArray = setRequiredAppointmentResources(nApptTypeId,
                        dt,
                        dtTime,
                        nDuration,
                        nRequiredRoom.ToList(),
                        nMainResourceIds.ToList(),
                        dtAllFacilities,
                        dtAllApptResources);


                    if (nApptResourceIdRoomArray.Count > 0)
                    {
                        nApptResouceIdRoom.AddRange(nApptResourceIdRoomArray);
                    }

                    if (nRequiredRoom.Count() != nApptResouceIdRoom.Count)
                    {
                        bAvailableRoom = false;
                    }
                }

                // Optional rooms are tried only when no required room was added and the provider
                // is not a room. Unlike people, if optional rooms exist and none is free,
                // bAvailableRoom becomes false.
                if (nApptResouceIdRoom.Count > 0)
                {
                    arResourceIds.AddRange(nApptResouceIdRoom);
                }
                else if (ProviderType != 1)
                {
                    if (nOptionalRoom.Count() > 0)
                    {
                        int nApptResourceIdRoom1 = setOptionalAppointmentResources(nApptTypeId,
                                dt,
                                dtTime,
                                nDuration,
                                nOptionalRoom.ToList(),
                                nMainResourceIds.ToList(),
                                dtAllFacilities,
                                dtAllApptResources);

                        if (nApptResourceIdRoom1 > 0)
                        {
                            arResourceIds.Add(nApptResourceIdRoom1);
                        }
                        else
                        {
                            bAvailableRoom = false;
                        }
                    }
                    else
                    {
                        bAvailableRoom = true;
                    }
                }

                // Required Equipment
                List<int> nApptResourceIdEquipmentArray;

                var nApptResouceIdEquipment = new List<int>();

                if (nRequiredEquipment.Count() > 0)
                {
                    nApptResourceIdEquipmentArray = setRequiredAppointmentResources(nApptTypeId,
                        dt,
                        dtTime,
                        nDuration,
                        nRequiredEquipment.ToList(),
                        nMainResourceIds.ToList(),
                        dtAllFacilities,
                        dtAllApptResources);

                    if (nApptResourceIdEquipmentArray.Count > 0)
                    {
                        nApptResouceIdEquipment.AddRange(nApptResourceIdEquipmentArray);
                    }

                    // Required equipment follows the same rule: the number of free items must
                    // equal the number required, otherwise bAvailableEquipment is false.
                    if (nRequiredEquipment.Count() != nApptResouceIdEquipment.Count)
                    {
                        bAvailableEquipment = false;
                    }
                }

                // With no required equipment added and a provider that is not equipment, the first
                // free optional item is attached; if optional items exist but all are busy,
                // bAvailableEquipment becomes false.
                if (nApptResouceIdEquipment.Count > 0)
                {
                    arResourceIds.AddRange(nApptResouceIdEquipment);
                }
                else if (ProviderType != 2)
                {
                    if (nOptionalEquipment.Count() > 0)
                    {
                        int nApptResourceIdEquipmentVal = setOptionalAppointmentResources(nApptTypeId,
                            dt,
                            dtTime,
                            nDuration,
                            nOptionalEquipment.ToList(),
                            nMainResourceIds.ToList(),
                            dtAllFacilities,
                            dtAllApptResources);

                        if (nApptResourceIdEquipmentVal > 0)
                        {
                            arResourceIds.Add(nApptResourceIdEquipmentVal);
                        }
                        else
                        {
                            bAvailableEquipment = false;
                        }
                    }
                    else
                    {
                        bAvailableEquipment = true;
                    }
                }
            }

            return arResourceIds;
        }

        /// <summary>
        /// Returns the subset of allowedResources that show no conflict at any facility allowed for
        /// the appointment type, on the given day and time. Ids in lstApptResourcesNotInFacility
        /// are skipped outright and never returned.
        /// </summary>
        private List<int> setRequiredAppointmentResources(int nApptTypeId,
                                                        DateTime dtDay,
                                                        DateTime dtTime,
                                                        int nDuration,
                                                        List<int> allowedResources,
                                                        List<int> lstApptResourcesNotInFacility,
                                                        DataTable dtAllFacilities, DataTable dtAllApptResources)
        {
            var arResourceIds = new List<int>();

            string strOfficeIds = "";

            // Verify
            foreach (int nApptResourceId in allowedResources)
            {
                if (!lstApptResourcesNotInFacility.Contains(nApptResourceId))
                {
                    var plstApptResourcesInFacility = new List<int> { nApptResourceId };

                    bool bPersonAvailableAnywhere = false;

                    var alApptResourceIdsTmp = new ArrayList();

                    foreach (var tmp in plstApptResourcesInFacility)
                    {
                        alApptResourceIdsTmp.Add(tmp);
                    }

                    var arLstCombinedSchedulingFacilityIds = new ArrayList();

                    // Collision data is fetched for this one resource and this one day, with empty
                    // facility and office filters. The caches key on these values, so checking the
                    // same resource for another time that day reuses the fetch.
                    string plstApptResouceIds = string.Join(",", plstApptResourcesInFacility);

                    // Get Collision Data
                    var dataSetSchedule = GetDataSetSchedule(dtDay, dtDay, alApptResourceIdsTmp, arLstCombinedSchedulingFacilityIds);
                    var dataSetScheduleBlocks = GetDataSetScheduleBlocks(dtDay, dtDay, alApptResourceIdsTmp, arLstCombinedSchedulingFacilityIds);
                   
                    var dataSetAppointments = GetDataSetAppointments(dtDay, dtDay, alApptResourceIdsTmp);
                    var dataSetOfficeAppointments = GetDataSetOfficeAppointments(dtDay, dtDay, plstApptResouceIds, strOfficeIds);
                    var dataSetOnlineAppointments = GetDataSetOnlineAppointments(dtDay, dtDay, plstApptResouceIds, strOfficeIds);

                    // Each row of dtAllFacilities is tried. The first facility reporting a
                    // conflict sets bPersonAvailableAnywhere and stops the loop, which keeps the
                    // resource out of the result. A resource is added only when every facility is
                    // conflict-free.
                    foreach (var nServiceFacilityId in dtAllFacilities.Rows) // For Each applicable facility
                    {
                        // Check the resource against this facility
                        bool bConflict = false;
                        List<Conflict> conflicts = new List<Conflict>();
                        try
                        {
                            bConflict = GetConflicts(
                                                        0, 0, // Not existing appt, nPatientAppointmentId, nOfficeAppointmentId
                                                        plstApptResourcesInFacility, // List of ApptResources to see as potential conflicts
                                                        Convert.ToInt32(((DataRow)nServiceFacilityId)["servicefacilityid"]),  // ServiceFacilityIds ... try all resource types in this facility and exit if found
                                                        nApptTypeId,  //nEventTypeId,
                                                        dtDay,  // Day dt
                                                        dtTime,  // Time
                                                        nDuration,
                                                        ref conflicts,
                                                        dataSetSchedule,  // dataSetSchedule
                                                        dataSetScheduleBlocks,
                                                        dataSetAppointments,
                                                        dataSetOfficeAppointments,
                                                        dataSetOnlineAppointments,
                                                        dtAllApptResources);
                        }
                        catch (Exception)
                        {
                        }

                        if (bConflict) // Conflict found at this facility
                        {
                            bPersonAvailableAnywhere = true;
                            break; // From scheduling at each facility loop
                        }
                    }

                    if (!bPersonAvailableAnywhere)
                    {
                        // Resource is available, add
                        arResourceIds.Add(nApptResourceId);
                    }
                }
            }

            return arResourceIds;
        }

        // Method to return the first available resource of the given resources for a given day/time of an appointment type
        public int setOptionalAppointmentResources(int nApptTypeId,
                                                DateTime dtDay,
                                                DateTime dtTime,
                                                int nDuration,
                                                List<int> allowedResources,
                                                List<int> lstApptResourcesNotInFacility,
                                                DataTable dtAllFacilities, DataTable dtAllApptResources)
        {
            // Verify
            foreach (int nApptResourceId in allowedResources)
            {
                // Resources are tried in list order, and the first one free at every facility is
                // returned. A return of 0 means none qualified, which callers test with > 0.
                if (!lstApptResourcesNotInFacility.Contains(nApptResourceId))
                {
                    var plstApptResourcesInFacility = new List<int> { nApptResourceId };

                    bool bPersonAvailableAnywhere = false;

                    var alApptResourceIdsTmp = new ArrayList();

                    foreach (var tmp in plstApptResourcesInFacility)
                    {
                        alApptResourceIdsTmp.Add(tmp);
                    }

                    var arLstCombinedSchedulingFacilityIds = new ArrayList();

                    string plstApptResouceIds = string.Join(",", plstApptResourcesInFacility);
                    // Uses the same per-resource fetch and facility loop as
                    // setRequiredAppointmentResources.
                    string strOfficeIds = "";

                    // Get Collision Data
                    var dataSetSchedule = GetDataSetSchedule(dtDay, dtDay, alApptResourceIdsTmp, arLstCombinedSchedulingFacilityIds);
                    var dataSetScheduleBlocks = GetDataSetScheduleBlocks(dtDay, dtDay, alApptResourceIdsTmp, arLstCombinedSchedulingFacilityIds);

                    var dataSetAppointments = GetDataSetAppointments(dtDay, dtDay, alApptResourceIdsTmp);
                    var dataSetOfficeAppointments = GetDataSetOfficeAppointments(dtDay, dtDay, plstApptResouceIds, strOfficeIds);
                    var dataSetOnlineAppointments = GetDataSetOnlineAppointments(dtDay, dtDay, plstApptResouceIds, strOfficeIds);

                    foreach (var nServiceFacilityId in dtAllFacilities.Rows) // For Each applicable facility
                    {
                        // Check the resource against this facility
                        bool bConflict = false;
                        List<Conflict> conflicts = new List<Conflict>();
                        try
                        {
                            bConflict = GetConflicts(
                                                        0, 0, // Not existing appt, nPatientAppointmentId, nOfficeAppointmentId
                                                        plstApptResourcesInFacility, // List of ApptResources to see as potential conflicts
                                                        Convert.ToInt32(((DataRow)nServiceFacilityId)["servicefacilityid"]),  // ServiceFacilityIds ... try all resource types in this facility and exit if found
                                                        nApptTypeId,  //nEventTypeId,
                                                        dtDay,  // Day dt
                                                        dtTime,  // Time
                                                        nDuration,
                                                        ref conflicts,
                                                        dataSetSchedule,  // dataSetSchedule
                                                        dataSetScheduleBlocks,
                                                        dataSetAppointments,
                                                        dataSetOfficeAppointments,
                                                        dataSetOnlineAppointments,
                                                        dtAllApptResources);

                            // Ignore a lone conflict about the service facility assignment
                            if (bConflict && conflicts.Count == 1 && conflicts[0].Text.ToLower().Contains("this service facility is not in the assigned service facilities"))
                            {
                                // Only a single conflict carrying that text is ignored. Two
                                // conflicts, even if one of them is that facility message, still
                                // count as a conflict.
                                bConflict = false;
                            }


                        }
                        catch (Exception)
                        {
                        }


                        if (bConflict) // Conflict found at this facility
                        {
                            bPersonAvailableAnywhere = true;
                            break; // From scheduling at each facility loop
                        }
                    }

                    if (!bPersonAvailableAnywhere)
                    {
                        return nApptResourceId;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Picks the appointment id to record as the patient's next appointment for the treatment
        /// plan. A type id of 0 or below returns the new appointment at once. Otherwise it reads
        /// the type's appttype and treatment plan, the patient's plan id and a candidate next
        /// appointment. It falls back to the new appointment when the candidate is already past or
        /// later than the new one.
        /// </summary>
        private int getNextAppointmentId(int nPatientId, int nEventTypeId, int nCurrentAppointmentId, DateTime dtCurrentAppointmentDateTime)
        {
            int nCalculatedNextAppointmentId = -1;
            DateTime? nCalculatedNextAppointmentDateTime = null;

            if (nEventTypeId <= 0) // Return current appointment id
            {
                nCalculatedNextAppointmentId = nCurrentAppointmentId;
                nCalculatedNextAppointmentDateTime = dtCurrentAppointmentDateTime;
                return nCalculatedNextAppointmentId;
            }

            // Get Variables for the appointment type
            int nEventType_ApptType = -1;
            int nEventTreatMentPlanId = 0;
            DataRow drEventType = Client.EventType.GetById(nEventTypeId);
            if (drEventType != null)
            {
                nEventType_ApptType = Convert.ToInt32(drEventType["appttype"]);
                nEventTreatMentPlanId = Convert.ToInt32(drEventType["TreatmentPlanId"]);
            }

            // get the Patient TreatmentPlan Id
            int nPatientTreatmentPlanId = 0;
            DataSet dsPatientTreatmentPlan = Client.PatientTreatmentPlans.GetByPatientIdIdAndTreatmentPlanId(nPatientId, nEventTreatMentPlanId);
            if (dsPatientTreatmentPlan != null && dsPatientTreatmentPlan.Tables.Count > 0 && dsPatientTreatmentPlan.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in dsPatientTreatmentPlan.Tables[0].Rows)
                {
                    // When several plan rows match, the loop keeps the last row's id; with no rows
                    // it stays 0.
                    nPatientTreatmentPlanId = Convert.ToInt32(dr["PatientTreatmentPlanId"]);
                }
            }

            int nTempAppointmentId;

            // Get Next Appointment Id by Event Type
            nTempAppointmentId = Client.PatientAppointments.GetNextAppointmentId(nEventTypeId, nPatientTreatmentPlanId);
            // A candidate id of 0 or below makes the new appointment the result, but the lookup
            // below still runs with that id and overwrites the result if it returns a row.
            if (nTempAppointmentId <= 0)
            {
                nCalculatedNextAppointmentId = nCurrentAppointmentId;
                nCalculatedNextAppointmentDateTime = dtCurrentAppointmentDateTime;
            }

            // Get Patient Id And AppType For This AppointmentId
            DataRow drPatientAppointment = Client.PatientAppointments.GetByIdPatientIdAppType(nTempAppointmentId, nPatientId, nEventType_ApptType);
            // A found row supplies both id and date. With no row and no fallback above, the result
            // stays −1 and is returned as is.
            if (drPatientAppointment != null)
            {
                nCalculatedNextAppointmentId = Convert.ToInt32(drPatientAppointment["apptid"]);
                nCalculatedNextAppointmentDateTime = Convert.ToDateTime(drPatientAppointment["ApptDate"]);
            }

            // Use the current appointment when the next one is already past or later than the current one
            if ((nCalculatedNextAppointmentId > -1) && (nCalculatedNextAppointmentId > 1))
            {
                // Only results above 1 reach this test. For example, with the new appointment on
                // the 20th and the candidate on the 25th, the 20th is earlier, so the new
                // appointment id is returned. A candidate on the 18th that is still in the future
                // is kept.
                if (nCalculatedNextAppointmentDateTime <= Client.JaltaLioClock.GetServerDateTime()
                    || dtCurrentAppointmentDateTime < nCalculatedNextAppointmentDateTime)
                {
                    nCalculatedNextAppointmentId = nCurrentAppointmentId;
                }

            }

            return nCalculatedNextAppointmentId;
        }

        /// <summary>
        /// Runs the conflict checker against datasets the caller already loaded, rather than
        /// querying. It reports true when the conflicts list is non-empty after the call. The list
        /// is passed by ref, and every caller here passes a freshly created list.
        /// </summary>
        public bool GetConflicts(
                                int nPatientAppointmentId,
                                int nOfficeAppointmentId,
                                List<int> nApptResourceIds,
                                int nServiceFacilityId,
                                int nApptTypeId,
                                DateTime dtDay,
                                DateTime dtTime,
                                int nDuration,
                                ref List<Conflict> conflicts,
                                DataSet dataSetSchedule,
                                DataSet dataSetScheduleBlocks,
                                DataSet dataSetAppointments,
                                DataSet dataSetOfficeAppointments,
                                DataSet dataSetOnlineAppointments,
                                DataTable dtAllApptResources
            )
        {

            Client.ScheduleManagement.GetConflicts(
                              nPatientAppointmentId,
                              nOfficeAppointmentId,
                              nApptResourceIds,
                              nServiceFacilityId,
                              nApptTypeId,
                              dtDay,
                              dtTime,
                              nDuration,
                              dataSetSchedule,
                              dataSetScheduleBlocks,
                              dataSetAppointments,
                              dataSetOfficeAppointments,
                              dataSetOnlineAppointments,
                              dtAllApptResources,
                              ref conflicts);

            return conflicts.Count > 0;
        }

        /// <summary>
        /// Replaces all seven caches with empty dictionaries. Calling it in the middle of a scan
        /// would only force the next lookups to refetch.
        /// </summary>
        private void InitializeDictionary()
        {
            dataSetScheduleDict = new Dictionary<string, DataSet>();
            dataSetScheduleBlocksDict = new Dictionary<string, DataSet>();
            dataSetAppointmentsDict = new Dictionary<string, DataSet>();
            dataSetOfficeAppointmentsDict = new Dictionary<string, DataSet>();
            dataSetOnlineAppointmentsDict = new Dictionary<string, DataSet>();
            dataSetEventTypeResourcesDict = new Dictionary<string, DataSet>();
            dataTableServiceFacilitiesDict = new Dictionary<int, DataTable>();
        }

        /// <summary>
        /// The key joins, with "|", the start and end in the sortable "s" format
        /// (year-month-dayThour:minute:second), the comma-joined resource ids and the comma-joined
        /// facility ids. The same ranges and ids in the same order share one entry; the same ids in
        /// another order form a separate entry.
        /// </summary>
        private DataSet GetDataSetSchedule(DateTime dtStartDate, DateTime dtEndDate, ArrayList lstResources, ArrayList lstFacilties)
        {
            var IEnResources = lstResources.Cast<object>().Select(o => o.ToString());
            var IEnFacilities = lstFacilties.Cast<object>().Select(o => o.ToString());

            string dictKey = dtStartDate.ToString("s") + "|" + dtEndDate.ToString("s") + "|" + string.Join(",", IEnResources.ToArray()) + "|" + string.Join(",", IEnFacilities.ToArray());

            if (!dataSetScheduleDict.ContainsKey(dictKey))
            {
                dataSetScheduleDict[dictKey] = Client.Schedule.GetByRange(dtStartDate, dtEndDate, lstResources, lstFacilties);
            }

            return dataSetScheduleDict[dictKey];
        }

        /// <summary>
        /// Same key scheme as GetDataSetSchedule, kept in its own dictionary so schedule and block
        /// results never mix.
        /// </summary>
        private DataSet GetDataSetScheduleBlocks(DateTime dtStartDate, DateTime dtEndDate, ArrayList lstResources, ArrayList lstFacilties)
        {
            var IEnResources = lstResources.Cast<object>().Select(o => o.ToString());
            var IEnFacilities = lstFacilties.Cast<object>().Select(o => o.ToString());

            string dictKey = dtStartDate.ToString("s") + "|" + dtEndDate.ToString("s") + "|" + string.Join(",", IEnResources.ToArray()) + "|" + string.Join(",", IEnFacilities.ToArray());

            if (!dataSetScheduleBlocksDict.ContainsKey(dictKey))
            {
                dataSetScheduleBlocksDict[dictKey] = Client.ScheduleBlock.GetByRange(dtStartDate, dtEndDate, lstResources, lstFacilties);
            }

            return dataSetScheduleBlocksDict[dictKey];
        }

        /// <summary>
        /// Keyed on the dates and resource ids only, matching a lookup that has no facility filter.
        /// </summary>
        private DataSet GetDataSetAppointments(DateTime dtStartDate, DateTime dtEndDate, ArrayList lstResources)
        {
            var IEnResources = lstResources.Cast<object>().Select(o => o.ToString());

            string dictKey = dtStartDate.ToString("s") + "|" + dtEndDate.ToString("s") + "|" + string.Join(",", IEnResources.ToArray());

            if (!dataSetAppointmentsDict.ContainsKey(dictKey))
            {
                dataSetAppointmentsDict[dictKey] = Client.PatientAppointments.GetByDatesAndResourceIds(dtStartDate, dtEndDate, lstResources);
            }

            return dataSetAppointmentsDict[dictKey];
        }

        /// <summary>
        /// Takes ids already joined into strings and uses them in the key as given, so an empty
        /// facility string forms its own key.
        /// </summary>
        private DataSet GetDataSetOfficeAppointments(DateTime dtStartDate, DateTime dtEndDate, string strResourceIds, string strFacilityIds)
        {
            string dictKey = dtStartDate.ToString("s") + "|" + dtEndDate.ToString("s") + "|" + strResourceIds + "|" + strFacilityIds;

            if (!dataSetOfficeAppointmentsDict.ContainsKey(dictKey))
            {
                dataSetOfficeAppointmentsDict[dictKey] = Client.OfficeAppointments.GetByRangeResourceFacility(dtStartDate, dtEndDate, strResourceIds, strFacilityIds);
            }

            return dataSetOfficeAppointmentsDict[dictKey];
        }

        /// <summary>
        /// Same caching as the office appointment lookup, stored in a separate dictionary.
        /// </summary>
        private DataSet GetDataSetOnlineAppointments(DateTime dtStartDate, DateTime dtEndDate, string strResourceIds, string strFacilityIds)
        {
            string dictKey = dtStartDate.ToString("s") + "|" + dtEndDate.ToString("s") + "|" + strResourceIds + "|" + strFacilityIds;

            if (!dataSetOnlineAppointmentsDict.ContainsKey(dictKey))
            {
                dataSetOnlineAppointmentsDict[dictKey] = Client.OnlineAppointments.GetByRange(dtStartDate, dtEndDate, strResourceIds, strFacilityIds);
            }

            return dataSetOnlineAppointmentsDict[dictKey];
        }

        /// <summary>
        /// One fetch per appointment type and facility pair for the life of the current request.
        /// </summary>
        private DataSet GetDataSetEventTypeResources(int nApptTypeId, int nServiceFacilityId)
        {
            string dictKey = nApptTypeId.ToString() + "|" + nServiceFacilityId.ToString();

            if (!dataSetEventTypeResourcesDict.ContainsKey(dictKey))
            {
                dataSetEventTypeResourcesDict[dictKey] = Client.EventTypeResources.GetByEventTypeIdAndServiceFacilityId(nApptTypeId, nServiceFacilityId);
            }

            return dataSetEventTypeResourcesDict[dictKey];
        }

        /// <summary>
        /// The cached table's rows carry the servicefacilityid column that both resource selection
        /// helpers loop over.
        /// </summary>
        private DataTable GetDataTableServiceFacilities(int nApptTypeId)
        {
            // Use the object as the key
            if (!dataTableServiceFacilitiesDict.ContainsKey(nApptTypeId))
            {
                dataTableServiceFacilitiesDict[nApptTypeId] = Client.ServiceFacilities.GetIdsByEventTypeId(nApptTypeId);
            }

            return dataTableServiceFacilitiesDict[nApptTypeId];
        }

        /// <summary>
        /// This API is used to check if SecurePayNow theme opiton has been enabled in the setup. The theme has to be enabled to allow the patient to make credit card payment.
        /// </summary>
        public CreditCardSecurePayNowEnabledResponse IsCreditCardSecurePayNowEnabled(string PracticeId)
        {
            // Both roles must be present. If the first is missing, the response reports
            // "SecurePayNOW is not enabled" without checking the second. If the first is present
            // but the second is missing, it reports the second message.
            CreditCardSecurePayNowEnabledResponse response = new CreditCardSecurePayNowEnabledResponse();
            response.IsCreditCardEnabled = true;
            response.ErrorMessage = "";

            if (!Client.Practices.HasCreditCardSecurePayNowRole())
            {
                response.IsCreditCardEnabled = false;
                response.ErrorMessage = "SecurePayNOW is not enabled";
            }
            else if (!Client.Practices.HasCreditCardSecurePayNowPayrixRole())
            {
                response.IsCreditCardEnabled = false;
                response.ErrorMessage = "SecurePayNOW Payrix is not enabled";
            }

            return response;
        }
    }
}
