using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JaltaLio.Cryptography;
using JaltaLio.DataAccess.Database.Common;
using JaltaLio.DataAccess.Database.MyJaltaLioMyJaltaLioSyncService;
using JaltaLio.Log;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Data;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Security;
using System.Text;
using System.Threading;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Implements IMyJaltaLio on top of DataAccessObject, whose Client property reaches the
    /// database tables and switches between practice contexts. No fields are declared in this
    /// class; all data is read and written through Client.
    /// </summary>
    public class MyJaltaLio : DataAccessObject, IMyJaltaLio, IDataAccessObject
    {
        /// <summary>
        /// Matches the portal patient to one record in the practice database or creates one, and
        /// returns the same object with JaltaLioId filled in (and MyJaltaLioId on the exact-match
        /// path). Matching uses up to four GetByMatchCriteria lookups that differ only in their
        /// three trailing flags, and the first lookup that settles the case returns. A failure
        /// thrown inside the try comes back as Error = true with ErrorMessage prefixed "Unexpected
        /// exception: ", even for the validation messages, for example "Unexpected exception: The
        /// patient's first name can't be empty".
        /// </summary>
        public MyJaltaLioPatient InsertPatient(MyJaltaLioPatient patient)
        {
            try
            {
                // Validation runs first, so an incomplete request makes no context switch and no
                // database call.
                if (patient == null)
                {
                    throw new Exception("The patient is null");
                }

                if (String.IsNullOrEmpty(patient.FirstName))
                {
                    throw new Exception("The patient's first name can't be empty");
                }

                if (String.IsNullOrEmpty(patient.LastName))
                {
                    throw new Exception("The patient's last name can't be empty");
                }

                if (String.IsNullOrEmpty(patient.Email))
                {
                    throw new Exception("The patient's email can't be empty");
                }

                // Strips parentheses, dashes and spaces so the usual formats store as plain
                // digits: "(123) 456-7890" becomes "1234567890". Other characters, such as dots or
                // a leading plus, are left in place.
                string cellphone = patient.CellPhone.Replace("(", "").Replace(")", "").Replace("-", "").Replace(" ", "");

                // Resolves the practice's membership user from the portal practice id and switches
                // Client to it; every lookup and write below runs in that practice, so this has to
                // stay ahead of the first GetByMatchCriteria call.
                string sJaltaLioPracticeMemberName = Client.Practices.GetMembershipUserNameByMyJaltaLioPracticeId(patient.PracticeId);
                Client.ChangeTo(sJaltaLioPracticeMemberName, "admin");

                // The first lookup passes true only in the last flag position. A single hit means
                // the patient is already known: the id comes from column 0, the cell number is
                // refreshed, and the object is returned without MyJaltaLioId being set from the
                // row.
                DataSet dataset = Client.Patients.GetByMatchCriteria(patient.FirstName, patient.LastName, patient.DateOfBirth, patient.Email, false, false, true);

                // Two or more hits cannot be narrowed to one record, so the request stops with an
                // error rather than picking one of them.
                if (dataset.Tables[0].Rows.Count > 1)
                {
                    throw new Exception("There is more than one matching patient, contact the practice");
                }
                else if (dataset.Tables[0].Rows.Count == 1)
                {
                    // Found patient by email matching criteria
                    patient.JaltaLioId = Convert.ToInt32(dataset.Tables[0].Rows[0][0]);

                    Client.PatientPresentAddress.UpdateCell(patient.JaltaLioId, cellphone);

                    return patient;
                }

                // Runs only when the caller asks for it, before the exact lookup. Either near-miss
                // hit sets IsThreeMatchMessage and UnMatchedField and then throws, so the caller
                // gets those fields together with Error = true and the prefixed message.
                if (patient.ThreeMatchCriteria)
                {
                    // Fifth flag true: the rows returned carry an "UnmatchedField" column, and
                    // only the first row's value is copied onto the patient.
                    DataSet dataSetUnmatchedFields = Client.Patients.GetByMatchCriteria(patient.FirstName, patient.LastName, patient.DateOfBirth, patient.Email, true, false, false);
                    if (dataSetUnmatchedFields.Tables[0].Rows.Count > 0)
                    {
                        patient.IsThreeMatchMessage = true;
                        patient.UnMatchedField = dataSetUnmatchedFields.Tables[0].Rows[0]["UnmatchedField"].ToString();
                        throw new Exception("Search criteria matched on 3 of 4 fields");
                    }

                    // Sixth flag true: a hit here means date of birth and email agree while the
                    // names do not, so the unmatched field list is set to the fixed text
                    // "FirstName,LastName".
                    DataSet dataSetMatchesDOBAndEmail = Client.Patients.GetByMatchCriteria(patient.FirstName, patient.LastName, patient.DateOfBirth, patient.Email, 
                        false /*match 4*/, true /*match 2*/, false /*no email*/);
                    if (dataSetMatchesDOBAndEmail.Tables[0].Rows.Count > 0)
                    {
                        patient.IsThreeMatchMessage = true;
                        patient.UnMatchedField = "FirstName,LastName";
                        throw new Exception("Search criteria matched only on DOB and Email");
                    }
                }

                // Exact lookup with all three flags false. Unlike the first lookup, a single hit
                // here also reads MyJaltaLioId from column 1, so a patient who is already linked
                // to the portal gets both ids back.
                dataset = Client.Patients.GetByMatchCriteria(patient.FirstName, patient.LastName, patient.DateOfBirth, patient.Email, false, false, false);

                // Two or more exact hits are reported as already registered and are not picked
                // from.
                if (dataset.Tables[0].Rows.Count > 1)
                {
                    throw new Exception("The patient is already registered");
                }
                else if (dataset.Tables[0].Rows.Count == 1)
                {
                    // Found patient by matching criteria
                    patient.JaltaLioId = Convert.ToInt32(dataset.Tables[0].Rows[0][0]);
                    patient.MyJaltaLioId = Convert.ToInt32(dataset.Tables[0].Rows[0][1]);

                    // Writes the same digit-stripped number as the cellphone local computed above.
                    Client.PatientPresentAddress.UpdateCell(patient.JaltaLioId, patient.CellPhone.Replace("(", "").Replace(")", "").Replace("-", "").Replace(" ", ""));

                    return patient;
                }

                // Reaching this point means no lookup found a usable record. A new record is
                // created only when the caller allows creation and does not require a perfect
                // match; otherwise the object returns with the contact-the-practice message.
                if (patient.PerfectMatchRequired || !patient.PatientCreationEnabled)
                {
                    throw new Exception("We were unable to match your information with an existing patient. Please contact the practice for assistance.");
                }

                // The global settings row decides how the new patient's internal id is generated,
                // and both flags go to Patients.Insert. With no settings row nothing is created
                // and the request fails with "Could not find GlobalSettings".
                DataRow dataRow = Client.GlobalSettings.GetById();
                if (dataRow != null)
                {
                    Boolean bChartIdBasedInternalId = System.Convert.ToBoolean(dataRow["ChartIdBasedInternalId"]);
                    Boolean bPatientNumberBasedInternalId = System.Convert.ToBoolean(dataRow["PatientNumberBasedInternalId"]);

                    // Insert patient
                    patient.JaltaLioId = Client.Patients.Insert(patient.LastName, patient.FirstName, patient.DateOfBirth, bChartIdBasedInternalId, bPatientNumberBasedInternalId);
                    // Email and cell are written with the JaltaLioId that Patients.Insert just
                    // returned, so they cannot move above the insert.
                    Client.PatientPersonalInfo.UpdateEmail(patient.JaltaLioId, patient.Email);
                    Client.PatientPresentAddress.UpdateCell(patient.JaltaLioId, cellphone);

                    // The creation trigger fires last, after the email and cell are stored.
                    Client.Triggers.PatientCreated(patient.JaltaLioId);
                    return patient;
                }
                throw new Exception("Could not find GlobalSettings");
            }
            catch (Exception ex)
            {
                // The catch changes and returns the caller's own object. On the near-miss paths
                // IsThreeMatchMessage and UnMatchedField stay set next to Error.
                patient.Error = true;
                patient.ErrorMessage = "Unexpected exception: " + ex.Message;

                return patient;
            }
        }

        /// <summary>
        /// Links the existing JaltaLio patient to its portal id. There is no try/catch here, so
        /// errors reach the caller.
        /// </summary>
        public void UpdatePatient(MyJaltaLioPatient patient)
        {
            // The context switch comes first so UpdateMyJaltaLioId runs in the practice chosen
            // here; the JaltaLioId used is the one on the object as given, for example the one
            // InsertPatient filled in.
            string sJaltaLioPracticeMemberName = Client.Practices.GetMembershipUserNameByMyJaltaLioPracticeId(patient.PracticeId);
            Client.ChangeTo(sJaltaLioPracticeMemberName, "admin");

            Client.Patients.UpdateMyJaltaLioId(patient.JaltaLioId, patient.MyJaltaLioId);
        }

        /// <summary>
        /// Builds an HL7 ADT message for an already linked patient and returns it in
        /// patient.HL7Message; the message is not sent from here. Both ids must be positive, and
        /// zero or negative values come back as an error on the object.
        /// DoNotRequireEmailAuthentication on the patient is passed through to the message builder.
        /// </summary>
        public MyJaltaLioPatient SyncPatient(MyJaltaLioPatient patient)
        {
            try
            {
                if (patient == null)
                {
                    throw new Exception("The patient is null");
                }

                if (patient.JaltaLioId <= 0)
                {
                    throw new Exception("JaltaLioId should be greater than 0");
                }

                if (patient.MyJaltaLioId <= 0)
                {
                    throw new Exception("MyJaltaLioId should be greater than 0");
                }

                string sJaltaLioPracticeMemberName = Client.Practices.GetMembershipUserNameByMyJaltaLioPracticeId(patient.PracticeId);
                Client.ChangeTo(sJaltaLioPracticeMemberName, "admin");
                // Finds the message server registered under service type 9.
                // loadHL7MessageServersConfig fills the config through ref, and the same config
                // object then goes both to the HL7ADTData constructor and to GetHL7Message.
                Int32 nServerId = Client.HL7MessageServers.GetIdByServiceType(9);
                HL7MessageServerConfig hl7MessageServerConfig = new HL7MessageServerConfig();
                HL7Data.loadHL7MessageServersConfig(ref hl7MessageServerConfig, nServerId, Client);
                string hl7Message = new HL7ADTData(patient.JaltaLioId, hl7MessageServerConfig, Client).GetHL7Message(hl7MessageServerConfig, true, patient.DoNotRequireEmailAuthentication);

                patient.HL7Message = hl7Message;

                return patient;
            }
            catch (Exception ex)
            {
                // Failures come back on the object with the same "Unexpected exception: " prefix
                // that InsertPatient uses.
                patient.Error = true;
                patient.ErrorMessage = "Unexpected exception: " + ex.Message;

                return patient;
            }
        }

        /// <summary>
        /// Returns appointments for sync, looked up through the portal id. The patient must already
        /// be linked, since the JaltaLio id on the object is not used here.
        /// </summary>
        public DataSet GetAppointments(MyJaltaLioPatient patient)
        {
            // MyJaltaLioPracticeMemberName
            string sJaltaLioPracticeMemberName = Client.Practices.GetMembershipUserNameByMyJaltaLioPracticeId(patient.PracticeId);
            Client.ChangeTo(sJaltaLioPracticeMemberName, "admin");

            // No check is made on nPatientId; whatever GetIdByMyJaltaLioId returns is used as the
            // key for the sync query, whose data set is returned unchanged.
            int nPatientId = Client.Patients.GetIdByMyJaltaLioId(patient.MyJaltaLioId);

            return Client.PatientAppointments.GetForSyncByPatientId(nPatientId);
        }

        /// <summary>
        /// Returns one page of free appointment slots and stores each returned slot as an online
        /// appointment row for the patient with reason 2. Earlier rows for the patient are deleted
        /// first, so only the latest page stays stored. The search is asked for one row past the
        /// page end, which lets the method tell whether more slots exist: ResultsFinished becomes
        /// true only when the last fetched row falls inside the page.
        /// </summary>
        public MyJaltaLioAvailableApptTimesResponse GetAvailableApptTimes(MyJaltaLioPatient patient, MyJaltaLioAvailableApptTimesRequest request)
        {
            try
            {
                if (patient == null)
                {
                    throw new Exception("The patient is null");
                }

                if (request == null)
                {
                    throw new Exception("The request is null");
                }

                // MyJaltaLioPracticeMemberName
                string sJaltaLioPracticeMemberName = Client.Practices.GetMembershipUserNameByMyJaltaLioPracticeId(patient.PracticeId);
                Client.ChangeTo(sJaltaLioPracticeMemberName, "admin");

                // Clears the patient's earlier online appointment rows, keyed on MyJaltaLioId,
                // before new ones are added below; without this each page request would add to the
                // rows stored for the previous page.
                Client.OnlineAppointments.DeleteByJaltaLioPatientId(patient.MyJaltaLioId);

                MyJaltaLioAvailableApptTimesResponse response = new MyJaltaLioAvailableApptTimesResponse
                {
                    AppointmentTimes = new List<MyJaltaLioAppointmentTime>()
                };

                // Zero-based paging: PageSize 10 and Page 2 give nRecordStart 20 and nRecordEnd
                // 30, so rows 20 to 29 are returned, and the search is asked for 31 rows.
                int nRecordStart = request.PageSize * request.Page;
                int nRecordEnd = request.PageSize * (request.Page + 1);

                DataSet dataset = null;
                // Databases at or above 205.28 by isVersionOrMajor use the search that checks
                // links to the appointment type and extra resources; older ones use the original
                // search.
                if (isVersionOrMajor("205.28"))
                {
                    dataset = getAvailableApptTimes2(request, nRecordEnd + 1);
                }
                else
                {
                    dataset = getAvailableApptTimes(request, nRecordEnd + 1);
                }
                if (dataset != null && dataset.Tables.Count > 0 && dataset.Tables[0].Rows.Count > 0)
                {
                    int nRecords = dataset.Tables[0].Rows.Count;

                    // When the search returned nRecordStart rows or fewer, the page lies past the
                    // end, so the response has no times and ResultsFinished is left unset.
                    if (nRecords > nRecordStart)
                    {
                        // Walks at most PageSize rows. With 31 rows fetched for rows 20 to 29, the
                        // loop ends at row 29 without reaching the last row, so ResultsFinished
                        // stays unset and the caller can ask for the next page; with 25 rows it
                        // stops at row 24 and sets ResultsFinished.
                        for (int nRecord = nRecordStart; nRecord < nRecordEnd; nRecord++)
                        {
                            DataRow dataRow = dataset.Tables[0].Rows[nRecord];

                            MyJaltaLioAppointmentTime time = new MyJaltaLioAppointmentTime();
                            // These column names must match buildAvailableTimesDataTable; renaming
                            // a column there breaks these reads.
                            time.DateAndTime = Convert.ToDateTime(dataRow["DateAndTime"]);
                            time.ServiceFacilityId = Convert.ToInt32(dataRow["ServiceFacilityId"]);
                            time.ServiceFacilityName = Convert.ToString(dataRow["ServiceFacilityName"]);
                            time.AppointmentResourceId = Convert.ToInt32(dataRow["AppointmentResourceId"]);
                            time.AppointmentResourceName = Convert.ToString(dataRow["AppointmentResourceName"]);
                            time.AppointmentTypeId = Convert.ToInt32(dataRow["AppointmentTypeId"]);
                            time.AppointmentTypeName = Convert.ToString(dataRow["AppointmentTypeName"]);
                            time.AppointmentDuration = Convert.ToInt32(dataRow["AppointmentDuration"]);

                            response.AppointmentTimes.Add(time);

                            // Stores the offered slot for this patient with reason 2, using the
                            // requested appointment type and the slot's own resource, facility,
                            // date, time and duration.
                            Client.OnlineAppointments.Insert(patient.JaltaLioId, patient.MyJaltaLioId, time.AppointmentResourceId, time.ServiceFacilityId, request.AppointmentTypeId, time.DateAndTime.Date, time.DateAndTime, time.AppointmentDuration, "", 2);

                            if (nRecord + 1 == nRecords)
                            {
                                response.ResultsFinished = true;
                                break;
                            }
                        }
                    }
                }

                return response;
            }
            catch (Exception ex)
            {
                MyJaltaLioAvailableApptTimesResponse response = new MyJaltaLioAvailableApptTimesResponse
                {
                    AppointmentTimes = new List<MyJaltaLioAppointmentTime>(),
                    Error = true
                };
                // Messages containing "is not allowed" come from the facility and provider checks
                // in getAvailableApptTimes2 and are returned without the "Unexpected exception: "
                // prefix; ToLower makes the test case-insensitive.
                if (ex.Message.ToLower().Contains("is not allowed"))
                {
                    response.ErrorMessage = ex.Message;
                }
                else
                {
                    response.ErrorMessage = "Unexpected exception: " + ex.Message;
                }

                return response;
            }
        }

        /// <summary>
        /// Checks one chosen slot again and, if it is still free, stores it as the patient's only
        /// online appointment row. Deletion comes before the check, so the patient's own earlier
        /// rows are no longer in the data the check reads, and a failed check leaves the patient
        /// with no stored rows. A slot that is no longer free sets Error with a plain message and
        /// no prefix; thrown failures get the "Unexpected exception: " prefix.
        /// </summary>
        public MyJaltaLioPatient LockApptTime(MyJaltaLioPatient patient, MyJaltaLioAppointmentTime request)
        {
            try
            {
                if (patient == null)
                {
                    throw new Exception("The patient is null");
                }

                if (request == null)
                {
                    throw new Exception("The request is null");
                }

                // MyJaltaLioPracticeMemberName
                string sJaltaLioPracticeMemberName = Client.Practices.GetMembershipUserNameByMyJaltaLioPracticeId(patient.PracticeId);
                Client.ChangeTo(sJaltaLioPracticeMemberName, "admin");

                Client.OnlineAppointments.DeleteByJaltaLioPatientId(patient.MyJaltaLioId);

                // The single-slot overload rebuilds the check from the request's resource,
                // facility, type and time. Duration is read from row 0, which that overload fills
                // from the appointment type's default duration, so any duration sent by the caller
                // is not used.
                DataSet dataset = getAvailableApptTimes(request);
                if (dataset != null && dataset.Tables.Count > 0 && dataset.Tables[0].Rows.Count > 0)
                {
                    int nDuration = Convert.ToInt32(dataset.Tables[0].Rows[0]["AppointmentDuration"]);

                    int nTimeLockedReason = 2; // At the time we don't implement the part for verifying insurance credentials. When we implement that part, we have to change this for 4
                    // A card payment on the request changes the stored reason from 2 to 5.
                    if (request.CreditCard)
                    {
                        nTimeLockedReason = 5;
                    }
                    Client.OnlineAppointments.Insert(patient.JaltaLioId, patient.MyJaltaLioId, request.AppointmentResourceId, request.ServiceFacilityId, request.AppointmentTypeId, request.DateAndTime.Date, request.DateAndTime, nDuration, "", nTimeLockedReason);
                }
                else
                {
                    patient.Error = true;
                    patient.ErrorMessage = "This appointment time is not available anymore.";
                }

                return patient;
            }
            catch (Exception ex)
            {
                patient.Error = true;
                patient.ErrorMessage = "Unexpected exception: " + ex.Message;

                return patient;
            }
        }

        /// <summary>
        /// Removes every online appointment row stored for the patient under MyJaltaLioId, the same
        /// cleanup that GetAvailableApptTimes, LockApptTime and InsertAppointment run before their
        /// own work.
        /// </summary>
        public void DeleteOnlineAppointments(MyJaltaLioPatient patient)
        {
            // MyJaltaLioPracticeMemberName
            string sJaltaLioPracticeMemberName = Client.Practices.GetMembershipUserNameByMyJaltaLioPracticeId(patient.PracticeId);
            Client.ChangeTo(sJaltaLioPracticeMemberName, "admin");

            Client.OnlineAppointments.DeleteByJaltaLioPatientId(patient.MyJaltaLioId);
        }

        /// <summary>
        /// Books a scheduled appointment in the practice database for a portal patient and links it
        /// to a resource, a treatment plan and the patient's next appointment. Newer databases are
        /// handed to InsertAppointment2 with the same arguments, and the body below runs only for
        /// older ones. The order of writes matters: InsertScheduled produces the appointment id
        /// that every later call is keyed on.
        /// </summary>
        public void InsertAppointment(int nMyJaltaLioPracticeId, int nMyJaltaLioPatientId, int nMyJaltaLioAppointmentId, int nAppointmentId, DateTime dtApptDateTime, int nServiceFacilityId, int nApptResourceId, int nEventTypeId, string strComments, string strReason)
        {
            if (isVersionOrMajor("205.28"))
            {
                InsertAppointment2(nMyJaltaLioPracticeId, nMyJaltaLioPatientId, nMyJaltaLioAppointmentId, nAppointmentId, dtApptDateTime, nServiceFacilityId, nApptResourceId, nEventTypeId, strComments, strReason);
                return;
            }

            // MyJaltaLioPracticeMemberName
            string sJaltaLioPracticeMemberName = Client.Practices.GetMembershipUserNameByMyJaltaLioPracticeId(nMyJaltaLioPracticeId);
            Client.ChangeTo(sJaltaLioPracticeMemberName, "admin");

            // Maps the portal patient id to the local patient id; every insert below uses this
            // local id.
            int nPatientId = Client.Patients.GetIdByMyJaltaLioId(nMyJaltaLioPatientId);

            // Get EventType Duration
            int nDuration = Client.EventType.GetDefaultDurationById(nEventTypeId);

            // Get Provider Name
            string sDoctorName = Client.Providers.GetNameByApptResourceId(nApptResourceId);
            // Provider name fallback: the name behind the resource; else the default provider from
            // global settings when its id is positive; else the first provider name that Providers
            // returns.
            if (sDoctorName == null)
            {
                int nDefaultProviderId = Client.GlobalSettings.GetDefaultProviderIdById();
                if (nDefaultProviderId > 0)
                {
                    sDoctorName = Client.Providers.GetNameById(nDefaultProviderId);
                }
                else
                {
                    sDoctorName = Client.Providers.GetFirstProviderName();
                }
            }

            //Get Service Facility Name
            string sFacilityName = Client.ServiceFacilities.GetNameById(nServiceFacilityId);

            const bool bComplete = true;
            const string sCodeForSchedule = "";

            // The patient's stored online rows are removed before the scheduled appointment is
            // written.
            Client.OnlineAppointments.DeleteByJaltaLioPatientId(nMyJaltaLioPatientId);

            // bComplete true and an empty schedule code are fixed, null comments become an empty
            // string, and the portal appointment id is passed to InsertScheduled together with the
            // facility and event type.
            int nPatientAppointmentId = Client.PatientAppointments.InsertScheduled(nPatientId, "", dtApptDateTime, nDuration, sDoctorName, strReason, bComplete, sCodeForSchedule, strComments ?? "", sFacilityName, nEventTypeId, nServiceFacilityId, nMyJaltaLioAppointmentId);

            Client.PatientApptResources.Insert(nPatientAppointmentId, nApptResourceId);

            int nTreatmentPlanId;
            // InsertHubInfo returns the treatment plan id through out; the treatment plan update
            // at the end of the method uses it.
            Client.PatientAppointmentProcedureOfInterests.InsertHubInfo(nPatientAppointmentId, nPatientId, nApptResourceId, nServiceFacilityId, out nTreatmentPlanId);

            Client.PatientAppointments.UpdateCreatedTreatmentStage(nPatientAppointmentId, "System", "Administrator");
            // getNextAppointmentId may return this new appointment's own id, and that id is
            // written with the treatment plan id in one call.
            int nNextAppointmentId = getNextAppointmentId(nPatientId, nEventTypeId, nPatientAppointmentId, dtApptDateTime);
            Client.PatientAppointments.updateNextAppointmentTreatmentPlan(nPatientId, nPatientAppointmentId, nEventTypeId, nNextAppointmentId, nTreatmentPlanId);
        }

        /// <summary>
        /// Same booking steps as InsertAppointment, plus extra resources: before the insert it asks
        /// setRequiredAndOptionalAppointmentResources for the other persons, rooms and equipment
        /// the appointment type needs at the chosen facility and time, and links each returned id
        /// after the appointment row exists. Only the returned id list is used here.
        /// </summary>
        public void InsertAppointment2(int nMyJaltaLioPracticeId, int nMyJaltaLioPatientId, int nMyJaltaLioAppointmentId, int nAppointmentId, DateTime dtApptDateTime, int nServiceFacilityId, int nApptResourceId, int nEventTypeId, string strComments, string strReason)
        {
            // MyJaltaLioPracticeMemberName
            string sJaltaLioPracticeMemberName = Client.Practices.GetMembershipUserNameByMyJaltaLioPracticeId(nMyJaltaLioPracticeId);
            Client.ChangeTo(sJaltaLioPracticeMemberName, "admin");

            int nPatientId = Client.Patients.GetIdByMyJaltaLioId(nMyJaltaLioPatientId);

            // Get EventType Duration
            int nDuration = Client.EventType.GetDefaultDurationById(nEventTypeId);

            // Get Provider Name
            string sDoctorName = Client.Providers.GetNameByApptResourceId(nApptResourceId);
            if (sDoctorName == null)
            {
                int nDefaultProviderId = Client.GlobalSettings.GetDefaultProviderIdById();
                if (nDefaultProviderId > 0)
                {
                    sDoctorName = Client.Providers.GetNameById(nDefaultProviderId);
                }
                else
                {
                    sDoctorName = Client.Providers.GetFirstProviderName();
                }
            }

            //Get Service Facility Name
            string sFacilityName = Client.ServiceFacilities.GetNameById(nServiceFacilityId);

            const bool bComplete = true;
            const string sCodeForSchedule = "";

            Client.OnlineAppointments.DeleteByJaltaLioPatientId(nMyJaltaLioPatientId);

            bool bAvailablePerson;
            bool bAvailableRoom;
            bool bAvailableEquipment;
            // dtApptDateTime is passed as both day and time; the callee truncates the day to
            // midnight itself.
            List<int> allocatedApptResources = setRequiredAndOptionalAppointmentResources(nServiceFacilityId, nEventTypeId, dtApptDateTime, dtApptDateTime, nDuration, nApptResourceId, out bAvailablePerson, out bAvailableRoom, out bAvailableEquipment);

            int nPatientAppointmentId = Client.PatientAppointments.InsertScheduled(nPatientId, "", dtApptDateTime, nDuration, sDoctorName, strReason, bComplete, sCodeForSchedule, strComments ?? "", sFacilityName, nEventTypeId, nServiceFacilityId, nMyJaltaLioAppointmentId);

            // Puts the chosen resource first so it is linked before the extra ones. When the list
            // comes back empty, only the chosen resource is linked.
            allocatedApptResources.Insert(0, nApptResourceId);
            foreach (int apptResourceId in allocatedApptResources)
            {
                Client.PatientApptResources.Insert(nPatientAppointmentId, apptResourceId);
            }

            int nTreatmentPlanId;
            Client.PatientAppointmentProcedureOfInterests.InsertHubInfo(nPatientAppointmentId, nPatientId, nApptResourceId, nServiceFacilityId, out nTreatmentPlanId);

            Client.PatientAppointments.UpdateCreatedTreatmentStage(nPatientAppointmentId, "System", "Administrator");
            int nNextAppointmentId = getNextAppointmentId(nPatientId, nEventTypeId, nPatientAppointmentId, dtApptDateTime);
            Client.PatientAppointments.updateNextAppointmentTreatmentPlan(nPatientId, nPatientAppointmentId, nEventTypeId, nNextAppointmentId, nTreatmentPlanId);
        }

        /// <summary>
        /// Picks the appointment id stored as the next appointment for a new booking. Without an
        /// event type (id 0 or less) the answer is the new appointment itself. Otherwise the event
        /// type gives an appointment type and a treatment plan, the patient's plan instance is
        /// found, PatientAppointments.GetNextAppointmentId gives a candidate, and a row for that
        /// candidate, patient and appointment type confirms it. Returns -1 when a positive
        /// candidate has no confirming row.
        /// </summary>
        private int getNextAppointmentId(int nPatientId, int nEventTypeId, int nCurrentAppointmentId, DateTime dtCurrentAppointmentDateTime)
        {
            int nNextAppointmentId = -1;

            DateTime? dteNextApptDateTime = default(DateTime?);

            if (nEventTypeId > 0)
            {
                // -1 and 0 stay in place when the event type row is missing, and the lookups below
                // run with them.
                int nNextAppointmentAppType = -1;
                int nNextAppointmentTreatmentPlanId = 0;

                DataRow eventTypeDataRow = Client.EventType.GetById(nEventTypeId);
                if (eventTypeDataRow != null)
                {
                    nNextAppointmentAppType = Convert.ToInt32(eventTypeDataRow["appttype"]);
                    nNextAppointmentTreatmentPlanId = Convert.ToInt32(eventTypeDataRow["TreatmentPlanId"]);
                }

                int nPatientTreatmentPlanId = 0;
                DataSet patientTreatmentPlansDataSet = Client.PatientTreatmentPlans.GetByPatientIdIdAndTreatmentPlanId(nPatientId, nNextAppointmentTreatmentPlanId);
                if (patientTreatmentPlansDataSet != null && patientTreatmentPlansDataSet.Tables.Count > 0)
                {
                    // With several plan rows the last row's PatientTreatmentPlanId wins; with none
                    // it stays 0.
                    foreach (DataRow patientTreatmentPlansDataRow in patientTreatmentPlansDataSet.Tables[0].Rows)
                    {
                        nPatientTreatmentPlanId = Convert.ToInt32(patientTreatmentPlansDataRow["PatientTreatmentPlanId"]);
                    }
                }

                int nNextApptId = Client.PatientAppointments.GetNextAppointmentId(nEventTypeId, nPatientTreatmentPlanId);
                // No candidate: fall back to the current appointment. The row lookup below still
                // runs with this id and replaces the fallback if it finds a row.
                if (nNextApptId <= 0)
                {
                    nNextAppointmentId = nCurrentAppointmentId;
                    dteNextApptDateTime = dtCurrentAppointmentDateTime;
                }

                DataRow dataRow = Client.PatientAppointments.GetByIdPatientIdAppType(nNextApptId, nPatientId, nNextAppointmentAppType);
                if (dataRow != null)
                {
                    nNextAppointmentId = Convert.ToInt32(dataRow["apptid"]);
                    dteNextApptDateTime = Convert.ToDateTime(dataRow["ApptDate"]);
                }
            }
            else
            {
                nNextAppointmentId = nCurrentAppointmentId;
                dteNextApptDateTime = dtCurrentAppointmentDateTime;
            }

            // Worked case: current appointment 500 on day 10; confirmed candidate 480 on day 12 is
            // later, so 500 is returned; candidate 480 on day 8 with server time on day 5 is kept;
            // the same candidate with server time on day 9 is already past, so 500 is returned. A
            // null date makes both comparisons false, and ids 0 and 1 are never replaced.
            if (nNextAppointmentId > -1)
            {
                if (nNextAppointmentId > 1 && (dteNextApptDateTime <= Client.JaltaLioClock.GetServerDateTime() || dtCurrentAppointmentDateTime < dteNextApptDateTime))
                {
                    nNextAppointmentId = nCurrentAppointmentId;
                }
            }

            return nNextAppointmentId;
        }

        /// <summary>
        /// Throws with a specific message when the chosen appointment type is a telehealth type and
        /// the setup cannot support it, and returns normally otherwise, including for every
        /// non-telehealth type. The checks run in order and stop at the first failure: unknown
        /// type, telehealth disabled for the practice, no provider behind the resource, provider
        /// without a user, user not enrolled.
        /// </summary>
        public void IsValidForTelehealth(int nMyJaltaLioPracticeId, int nEventTypeId, int nApptResourceId)
        {
            // MyJaltaLioPracticeMemberName
            string sJaltaLioPracticeMemberName = Client.Practices.GetMembershipUserNameByMyJaltaLioPracticeId(nMyJaltaLioPracticeId);
            Client.ChangeTo(sJaltaLioPracticeMemberName, "admin");

            DataRow dataRow = Client.EventType.GetById(nEventTypeId);
            if (dataRow == null)
            {
                throw new Exception("Appointment type not found");
            }

            if (Convert.ToBoolean(dataRow["Telehealth"]))
            {
                if (!Client.Practices.IsTelehealthEnabled())
                {
                    throw new Exception("Telehealth is disabled");
                }

                int nProviderId = Client.Providers.GetIdByApptResourceId(nApptResourceId);
                if (nProviderId <= 0)
                {
                    throw new Exception("Provider is required");
                }

                int nUserId = Client.Providers.GetUserIdById(nProviderId);
                if (nUserId <= 0)
                {
                    throw new Exception("The selected provider is not linked to an user");
                }

                bool bIsEnrolled = false;
                DataRow userGoToMeetingDataRow = Client.UsersGoToMeeting.GetByUserId(nUserId);
                // Enrollment counts only when the user's meeting row exists and its Status is 2;
                // any other status or a missing row fails the last check.
                if (userGoToMeetingDataRow != null && Convert.ToInt32(userGoToMeetingDataRow["Status"]) == 2)
                {
                    bIsEnrolled = true;
                }
                if (!bIsEnrolled)
                {
                    throw new Exception("The selected provider is not enrolled in GoToMeeting");
                }
            }
        }

        /// <summary>
        /// Original slot search. It builds the lists of resources and facilities to try, then walks
        /// each day of the range and each slot of the day, and for every resource and facility pair
        /// asks ScheduleManagement.GetConflicts whether the slot is free; each free pair adds one
        /// row. nRecordEnd here is the row count the caller needs (page end plus one), and the
        /// loops stop once the table holds that many. The table can end a few rows past nRecordEnd,
        /// because the count is tested only after all facilities for a resource.
        /// </summary>
        private DataSet getAvailableApptTimes(MyJaltaLioAvailableApptTimesRequest request, int nRecordEnd)
        {
            DataSet dataset = new DataSet();

            int nAllResourcesId = request.AppointmentResourceId;
            int nAllFacilitiesId = request.ServiceFacilityId;
            int appointmentTypeId = request.AppointmentTypeId;
            string sEventTypeName = Client.EventType.GetNameById(appointmentTypeId);

            // Get EventType Duration
            int nDuration = Client.EventType.GetDefaultDurationById(appointmentTypeId);

            // The end date moves to the next midnight and the day loop runs while the start is
            // before it, so both dates are included: StartDate on day 3 and EndDate on day 5 give
            // days 3, 4 and 5.
            DateTime dtStartDate = request.StartDate.Date;
            DateTime dtEndDate = request.EndDate.Date;
            dtEndDate = dtEndDate.AddDays(1);

            int iBufferInHours = request.BufferInHours;

            ArrayList lstApptResourceIds = new ArrayList();
            Dictionary<int, string> dApptResourceName = new Dictionary<int, string>();
            ArrayList lstServiceFacilityId = new ArrayList();
            Dictionary<int, string> dFacilityName = new Dictionary<int, string>();

            // Service Facility Id
            if (nAllFacilitiesId == 0)
            {	//ALL
                // A facility id of 0 means every facility this query returns. Dictionary.Add
                // throws on a repeated id, so the query result must not list a facility twice.
                DataRowCollection rows = Client.ServiceFacilities.GetIdAndNameBySyncToMyApptNowAndDisabled().Tables[0].Rows;
                foreach (DataRow row in rows)
                {
                    int nServiceFacilityId = Convert.ToInt32(row["ServiceFacilityId"]);
                    string sName = row["Name"].ToString();

                    lstServiceFacilityId.Add(nServiceFacilityId);
                    dFacilityName.Add(nServiceFacilityId, sName);
                }
            }
            else
            {
                // A specific facility is used as given, with no check against the appointment
                // type.
                lstServiceFacilityId.Add(nAllFacilitiesId);
                dFacilityName.Add(nAllFacilitiesId, Client.ServiceFacilities.GetNameById(nAllFacilitiesId));
            }

            // Appointment Resource Id
            if (nAllResourcesId == 0)
            {	//ALL
                // Resource id 0 likewise means every resource its query returns; a repeated
                // resource id would throw from Dictionary.Add in the same way.
                DataRowCollection rows = Client.ApptResources.GetIdAndNameBySyncToMyApptNowAndDisabled().Tables[0].Rows;
                foreach (DataRow row in rows)
                {
                    int nApptResourceId = Convert.ToInt32(row["ApptResourceId"]);
                    string sResourceName = row["ResourceName"].ToString();

                    lstApptResourceIds.Add(nApptResourceId);
                    dApptResourceName.Add(nApptResourceId, sResourceName);
                }
            }
            else
            {
                lstApptResourceIds.Add(nAllResourcesId);
                dApptResourceName.Add(nAllResourcesId, Client.ApptResources.GetNameById(nAllResourcesId));
            }

            DataTable dataTable = buildAvailableTimesDataTable();

            // No resources, or an appointment type without a positive default duration, yields an
            // empty table; a zero duration would otherwise never advance the slot loop.
            if (lstApptResourceIds.Count > 0 && nDuration > 0)
            {
                ArrayList lstApptResourceIdsForDB = new ArrayList();
                lstApptResourceIdsForDB.AddRange(lstApptResourceIds);

                // lstConflictAppointmentType collects the candidate resources that are also linked
                // to the appointment type and is passed to every GetConflicts call below.
                List<int> allowApptResourceIds = Client.EventTypeResources.GetByEventTypeId(appointmentTypeId);
                List<int> lstConflictAppointmentType = new List<int>();
                foreach (int apptResourceId in lstApptResourceIds)
                {
                    if (allowApptResourceIds.Contains(apptResourceId))
                    {
                        lstConflictAppointmentType.Add(apptResourceId);  // Error conflict with the allowed Resources
                    }
                }

                // The office and online appointment range queries take resource ids as one
                // comma-joined string.
                string sApptResourceIds = String.Join(",", lstApptResourceIds.ToArray());
                string sFacilities = String.Join(",", lstServiceFacilityId.ToArray());

                // Cache variables that we use to fetch data that has not changed
                DataSet dataSetPatientAppointmentsForDateRange = Client.PatientAppointments.GetByDatesAndResourceIds(dtStartDate, dtEndDate, lstApptResourceIds);
                // Patient appointments and the resource table are loaded once for the whole range
                // and reused for every slot.
                DataTable dataTableAllResources = Client.ApptResources.GetAllForScheduleConflicts();
                lstApptResourceIds = lstApptResourceIdsForDB;

                // Loop through every day
                while (dtStartDate < dtEndDate)
                {
                    // Days outside request.DaysOfWeek are skipped but still advance the day loop
                    // below.
                    if (ScheduleManagement.IsValidDay(dtStartDate, request.DaysOfWeek))
                    {
                        // Loop through every n minute interval per day.
                        DateTime dtTempTime = dtStartDate;

                        // Slots start at midnight and step by the type's duration until the date
                        // rolls over: a 45-minute type gives 00:00, 00:45 and so on up to 23:15,
                        // which is 32 slots per day.
                        while (dtTempTime.Day == dtStartDate.Day)
                        {
                            // Server time is read again for every slot, then the lead is added: 30
                            // minutes when BufferInHours is 0, otherwise that many hours. A slot
                            // must be strictly later than the result and inside
                            // request.TimesOfDay.
                            DateTime dtCallTime = Client.JaltaLioClock.GetServerDateTime();

                            if (iBufferInHours == 0)
                            {
                                dtCallTime = dtCallTime.AddMinutes(30);
                            }
                            else
                            {
                                dtCallTime = dtCallTime.AddHours(iBufferInHours);
                            }
                            if (ScheduleManagement.IsValidTime(dtTempTime, request.TimesOfDay) && dtTempTime > dtCallTime)
                            {
                                foreach (int apptResourceId in lstApptResourceIds)
                                {
                                    foreach (int serviceFacilityId in new List<int>(lstServiceFacilityId.Cast<int>().ToList()))
                                    {
                                        List<int> lstPossibleApptResourceIds2 = null;
                                        // apptResourceIds holds the facility id and goes to
                                        // GetConflicts as its second argument.
                                        var apptResourceIds = new List<int>() { serviceFacilityId };
                                        ArrayList lstFacilities = new ArrayList();
                                        lstFacilities.Add(serviceFacilityId);

                                        // Schedule, blocks, office and online appointments are
                                        // fetched for the whole date range with only the current
                                        // facility, and here that happens again for every slot,
                                        // resource and facility; getAvailableApptTimes2 loads the
                                        // same data once per facility before its loops.
                                        DataSet dataSetScheduleForDateRange = Client.Schedule.GetByRange(dtStartDate, dtEndDate, lstApptResourceIds, lstFacilities);
                                        DataSet dataSetScheduleBlockForDateRange = Client.ScheduleBlock.GetByRange(dtStartDate, dtEndDate, lstApptResourceIds, lstFacilities);
                                        DataSet dataSetOfficeAppointmentsForDateRange = Client.OfficeAppointments.GetByRangeResourceFacility(dtStartDate, dtEndDate, sApptResourceIds, serviceFacilityId.ToString());
                                        DataSet dataSetOnlineAppointmentsForDateRange = Client.OnlineAppointments.GetByRange(dtStartDate, dtEndDate, sApptResourceIds, serviceFacilityId.ToString());

                                        // GetConflicts returning false means the pair is free, and
                                        // the pair becomes a row with the resource, facility and
                                        // type names looked up from the dictionaries built above.
                                        if (!Client.ScheduleManagement.GetConflicts(apptResourceId, apptResourceIds, appointmentTypeId, dtTempTime.Date, dtTempTime, nDuration, dataSetScheduleForDateRange, dataSetScheduleBlockForDateRange, dataSetPatientAppointmentsForDateRange, dataSetOfficeAppointmentsForDateRange, dataSetOnlineAppointmentsForDateRange, lstConflictAppointmentType, dataTableAllResources, out lstPossibleApptResourceIds2, false))
                                        {
                                            if (lstPossibleApptResourceIds2 == null)
                                            {
                                                // No conflict
                                                lstPossibleApptResourceIds2 = new List<int>(lstServiceFacilityId.Cast<int>().ToList());
                                            }
                                            if (lstServiceFacilityId.Contains(serviceFacilityId))
                                            {
                                                DataRow dataRow = dataTable.NewRow();
                                                dataRow["DateAndTime"] = dtTempTime;
                                                dataRow["ServiceFacilityId"] = serviceFacilityId;
                                                dataRow["ServiceFacilityName"] = dFacilityName[serviceFacilityId];
                                                dataRow["AppointmentResourceId"] = apptResourceId;
                                                dataRow["AppointmentResourceName"] = dApptResourceName[apptResourceId];
                                                dataRow["AppointmentTypeId"] = appointmentTypeId;
                                                dataRow["AppointmentTypeName"] = sEventTypeName;
                                                dataRow["AppointmentDuration"] = nDuration;
                                                dataTable.Rows.Add(dataRow);
                                            }
                                        }
                                    }
                                    // Early stop after each resource; the same test after each
                                    // slot and after each day ends the outer loops too.
                                    if (dataTable.Rows.Count >= nRecordEnd)
                                    {
                                        // Return earlier if we already have the page that we need
                                        break;
                                    }
                                }
                            }

                            dtTempTime = dtTempTime.AddMinutes(nDuration);

                            if (dataTable.Rows.Count >= nRecordEnd)
                            {
                                // Return earlier if we already have the page that we need
                                break;
                            }
                        }
                    }

                    dtStartDate = dtStartDate.AddDays(1);

                    if (dataTable.Rows.Count >= nRecordEnd)
                    {
                        // Return earlier if we already have the page that we need
                        break;
                    }
                }
            }
            dataset.Tables.Add(dataTable);
            return dataset;
        }

        /// <summary>
        /// Newer slot search with the same loops and early stop as getAvailableApptTimes, with
        /// three differences. Facility and resource lists are queried with the appointment type,
        /// and a specific facility or provider must be linked to the type or an "is not allowed"
        /// exception is thrown. Each resource carries its own facility id and is tried only at
        /// matching facilities. Per-facility data is loaded once before the loops, and a
        /// conflict-free pair becomes a row only when setRequiredAndOptionalAppointmentResources
        /// reports persons, rooms and equipment all available.
        /// </summary>
        private DataSet getAvailableApptTimes2(MyJaltaLioAvailableApptTimesRequest request, int nRecordEnd)
        {
            DataSet dataset = new DataSet();

            int nAllResourcesId = request.AppointmentResourceId;
            int nAllFacilitiesId = request.ServiceFacilityId;
            int appointmentTypeId = request.AppointmentTypeId;
            string sEventTypeName = Client.EventType.GetNameById(appointmentTypeId);

            // Get EventType Duration
            int nDuration = Client.EventType.GetDefaultDurationById(appointmentTypeId);

            DateTime dtStartDate = request.StartDate.Date;
            DateTime dtEndDate = request.EndDate.Date;
            dtEndDate = dtEndDate.AddDays(1);

            int iBufferInHours = request.BufferInHours;

            ArrayList lstApptResourceIds = new ArrayList();
            Dictionary<int, string> dApptResourceName = new Dictionary<int, string>();
            // Resource id to its facility id, kept as text and converted when read; a value of 0
            // or less lets the resource be tried at every facility.
            Dictionary<int, string> dApptResourceServiceFacilityIds = new Dictionary<int, string>();
            ArrayList lstServiceFacilityId = new ArrayList();
            Dictionary<int, string> dFacilityName = new Dictionary<int, string>();

            // Service Facility Id
            if (nAllFacilitiesId == 0)
            {	//ALL
                // The all-facilities query here takes the appointment type as an argument, unlike
                // the original search.
                DataRowCollection rows = Client.ServiceFacilities.GetIdAndNameBySyncToMyApptNowAndDisabled(appointmentTypeId).Tables[0].Rows;
                foreach (DataRow row in rows)
                {
                    int nServiceFacilityId = Convert.ToInt32(row["ServiceFacilityId"]);
                    string sName = row["Name"].ToString();

                    lstServiceFacilityId.Add(nServiceFacilityId);
                    dFacilityName.Add(nServiceFacilityId, sName);
                }
            }
            else
            {
                // A specific facility must pass EventTypeServiceFacilities.Exists for the type;
                // otherwise the search stops with the message GetAvailableApptTimes passes through
                // unprefixed.
                if (Client.EventTypeServiceFacilities.Exists(appointmentTypeId, nAllFacilitiesId))
                {
                    lstServiceFacilityId.Add(nAllFacilitiesId);
                    dFacilityName.Add(nAllFacilitiesId, Client.ServiceFacilities.GetNameById(nAllFacilitiesId));
                }
                else
                {
                    throw new Exception("Location is not allowed for the Appointment Type");
                }
            }

            // Appointment Resource Id
            if (nAllResourcesId == 0)
            {	//ALL
                DataRowCollection rows = Client.ApptResources.GetIdAndNameBySyncToMyApptNowAndDisabled(appointmentTypeId).Tables[0].Rows;
                foreach (DataRow row in rows)
                {
                    int nApptResourceId = Convert.ToInt32(row["ApptResourceId"]);
                    string sResourceName = row["ResourceName"].ToString();

                    lstApptResourceIds.Add(nApptResourceId);
                    dApptResourceName.Add(nApptResourceId, sResourceName);
                    dApptResourceServiceFacilityIds.Add(nApptResourceId, row["ServiceFacilityId"].ToString());
                }
            }
            else
            {
                if (Client.EventTypeResources.Exists(appointmentTypeId, nAllResourcesId))
                {
                    // A linked resource without a name-and-facility row is left out without an
                    // error, which leaves the resource list and the result table empty.
                    DataRow dataRow = Client.ApptResources.GetNameAndServiceFacilityIdById(nAllResourcesId);
                    if (dataRow != null)
                    {
                        lstApptResourceIds.Add(nAllResourcesId);
                        dApptResourceName.Add(nAllResourcesId, dataRow["ResourceName"].ToString());
                        dApptResourceServiceFacilityIds.Add(nAllResourcesId, dataRow["ServiceFacilityId"].ToString());
                    }
                }
                else
                {
                    throw new Exception("Provider is not allowed for the Appointment Type");
                }
            }

            DataTable dataTable = buildAvailableTimesDataTable();

            if (lstApptResourceIds.Count > 0 && nDuration > 0)
            {
                string sApptResourceIds = String.Join(",", lstApptResourceIds.ToArray());

                // Cache variables that we use to fetch data that has not changed
                DataSet dataSetPatientAppointmentsForDateRange = Client.PatientAppointments.GetByDatesAndResourceIds(dtStartDate, dtEndDate, lstApptResourceIds);
                DataTable dataTableAllResources = Client.ApptResources.GetAllForScheduleConflicts();
                // Facilities and resource info for the appointment type do not depend on the slot
                // and are loaded once.
                DataTable dataTableEventTypeServiceFacilities = Client.ServiceFacilities.GetIdsByEventTypeId(appointmentTypeId);
                DataTable dataTableEventTypeResourcesInfo = Client.EventTypeResources.GetInfoByEventTypeId(appointmentTypeId);

                // Cache variables that we have to fetch for a specific service facility
                Dictionary<int, DataSet> dictionaryDataSetScheduleForDateRange = new Dictionary<int, DataSet>();
                Dictionary<int, DataSet> dictionaryDataSetScheduleBlockForDateRange = new Dictionary<int, DataSet>();
                Dictionary<int, DataSet> dictionaryDataSetOfficeAppointmentsForDateRange = new Dictionary<int, DataSet>();
                Dictionary<int, DataSet> dictionaryDataSetOnlineAppointmentsForDateRange = new Dictionary<int, DataSet>();
                Dictionary<int, DataTable> dictionaryDataTableEventTypeResourcesNotInFacility = new Dictionary<int, DataTable>();
                // Per-facility caches: each facility's schedule, blocks, office and online
                // appointments, and the resources not in that facility, are fetched once here,
                // keyed by facility id, and read inside the slot loop. Every facility in the list
                // gets an entry, so the lookups below always find one.
                List<int> lstServiceFacilityIds = new List<int>(lstServiceFacilityId.Cast<int>().ToList());
                foreach (int facilityId in lstServiceFacilityIds)
                {
                    ArrayList lstFacilities = new ArrayList();
                    lstFacilities.Add(facilityId);
                    DataSet dataSetScheduleForDateRange = Client.Schedule.GetByRange(dtStartDate, dtEndDate, lstApptResourceIds, lstFacilities);
                    DataSet dataSetScheduleBlockForDateRange = Client.ScheduleBlock.GetByRange(dtStartDate, dtEndDate, lstApptResourceIds, lstFacilities);
                    DataSet dataSetOfficeAppointmentsForDateRange = Client.OfficeAppointments.GetByRangeResourceFacility(dtStartDate, dtEndDate, sApptResourceIds, facilityId.ToString());
                    DataSet dataSetOnlineAppointmentsForDateRange = Client.OnlineAppointments.GetByRange(dtStartDate, dtEndDate, sApptResourceIds, facilityId.ToString());
                    DataTable dataTableEventTypeResourcesNotInFacility = Client.EventTypeResources.GetNotInFacility(facilityId);

                    dictionaryDataSetScheduleForDateRange[facilityId] = dataSetScheduleForDateRange;
                    dictionaryDataSetScheduleBlockForDateRange[facilityId] = dataSetScheduleBlockForDateRange;
                    dictionaryDataSetOfficeAppointmentsForDateRange[facilityId] = dataSetOfficeAppointmentsForDateRange;
                    dictionaryDataSetOnlineAppointmentsForDateRange[facilityId] = dataSetOnlineAppointmentsForDateRange;
                    dictionaryDataTableEventTypeResourcesNotInFacility[facilityId] = dataTableEventTypeResourcesNotInFacility;
                }

                // Loop through every day
                while (dtStartDate < dtEndDate)
                {
                    if (ScheduleManagement.IsValidDay(dtStartDate, request.DaysOfWeek))
                    {
                        // Loop through every n minute interval per day.
                        DateTime dtTempTime = dtStartDate;

                        while (dtTempTime.Day == dtStartDate.Day)
                        {
                            // Same lead rule as the original search: server time for each slot,
                            // plus 30 minutes when BufferInHours is 0, otherwise plus that many
                            // hours.
                            DateTime dtCallTime = Client.JaltaLioClock.GetServerDateTime();

                            if (iBufferInHours == 0)
                            {
                                dtCallTime = dtCallTime.AddMinutes(30);
                            }
                            else
                            {
                                dtCallTime = dtCallTime.AddHours(iBufferInHours);
                            }
                            if (ScheduleManagement.IsValidTime(dtTempTime, request.TimesOfDay) && dtTempTime > dtCallTime)
                            {
                                foreach (int apptResourceId in lstApptResourceIds)
                                {
                                    // Both branches above add to this dictionary whenever they add
                                    // to lstApptResourceIds, so every resource in the loop has an
                                    // entry.
                                    int serviceFacilityIdForProvider = Convert.ToInt32(dApptResourceServiceFacilityIds[apptResourceId]);
                                    foreach (int serviceFacilityId in lstServiceFacilityIds)
                                    {
                                        // Worked case: a resource tied to facility 4 is tried only
                                        // at facility 4; a resource with facility 0 is tried at
                                        // every facility in the list.
                                        if (serviceFacilityIdForProvider <= 0 || serviceFacilityIdForProvider == serviceFacilityId)
                                        {
                                            List<int> lstPossibleApptResourceIds2 = null;
                                            var apptResourceIds = new List<int>() { serviceFacilityId };

                                            // Cached data
                                            DataSet dataSetScheduleForDateRange = dictionaryDataSetScheduleForDateRange[serviceFacilityId];
                                            DataSet dataSetScheduleBlockForDateRange = dictionaryDataSetScheduleBlockForDateRange[serviceFacilityId];
                                            DataSet dataSetOfficeAppointmentsForDateRange = dictionaryDataSetOfficeAppointmentsForDateRange[serviceFacilityId];
                                            DataSet dataSetOnlineAppointmentsForDateRange = dictionaryDataSetOnlineAppointmentsForDateRange[serviceFacilityId];

                                            // Passes an empty conflict-type list, unlike the
                                            // original search.
                                            if (!Client.ScheduleManagement.GetConflicts(apptResourceId, apptResourceIds, appointmentTypeId, dtTempTime.Date, dtTempTime, nDuration, dataSetScheduleForDateRange, dataSetScheduleBlockForDateRange, dataSetPatientAppointmentsForDateRange, dataSetOfficeAppointmentsForDateRange, dataSetOnlineAppointmentsForDateRange, new List<int>(), dataTableAllResources, out lstPossibleApptResourceIds2, false))
                                            {
                                                if (lstPossibleApptResourceIds2 == null)
                                                {
                                                    // No conflict
                                                    lstPossibleApptResourceIds2 = new List<int>(lstServiceFacilityId.Cast<int>().ToList());
                                                }
                                                if (lstServiceFacilityId.Contains(serviceFacilityId))
                                                {
                                                    bool bAvailablePerson = true, bAvailableRoom = true, bAvailableEquipment = true;

                                                    // Cached data
                                                    DataSet eventTypeInfoDataSet = new DataSet();
                                                    // The DataSet overload of
                                                    // setRequiredAndOptionalAppointmentResources reads
                                                    // Tables[0], [1] and [2] as resource info, resources
                                                    // not in the facility, and facilities, which is the
                                                    // order of these three calls.
                                                    eventTypeInfoDataSet.AddDataTables(dataTableEventTypeResourcesInfo, "EventTypeResourcesInfo");
                                                    eventTypeInfoDataSet.AddDataTables(dictionaryDataTableEventTypeResourcesNotInFacility[serviceFacilityId], "EventTypeResourcesNotInFacility");
                                                    eventTypeInfoDataSet.AddDataTables(dataTableEventTypeServiceFacilities, "EventTypeFacilities");
                                                    setRequiredAndOptionalAppointmentResources(appointmentTypeId, eventTypeInfoDataSet, dtTempTime.Date, dtTempTime, nDuration, apptResourceId, out bAvailablePerson, out bAvailableRoom, out bAvailableEquipment);
                                                    // Only a pair whose person, room and equipment flags
                                                    // are all true becomes a row.
                                                    if (bAvailablePerson && bAvailableRoom && bAvailableEquipment)
                                                    {
                                                        DataRow dataRow = dataTable.NewRow();
                                                        dataRow["DateAndTime"] = dtTempTime;
                                                        dataRow["ServiceFacilityId"] = serviceFacilityId;
                                                        dataRow["ServiceFacilityName"] = dFacilityName[serviceFacilityId];
                                                        dataRow["AppointmentResourceId"] = apptResourceId;
                                                        dataRow["AppointmentResourceName"] = dApptResourceName[apptResourceId];
                                                        dataRow["AppointmentTypeId"] = appointmentTypeId;
                                                        dataRow["AppointmentTypeName"] = sEventTypeName;
                                                        dataRow["AppointmentDuration"] = nDuration;
                                                        dataTable.Rows.Add(dataRow);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    if (dataTable.Rows.Count >= nRecordEnd)
                                    {
                                        // Return earlier if we already have the page that we need
                                        break;
                                    }
                                }
                            }

                            dtTempTime = dtTempTime.AddMinutes(nDuration);

                            if (dataTable.Rows.Count >= nRecordEnd)
                            {
                                // Return earlier if we already have the page that we need
                                break;
                            }
                        }
                    }

                    dtStartDate = dtStartDate.AddDays(1);

                    if (dataTable.Rows.Count >= nRecordEnd)
                    {
                        // Return earlier if we already have the page that we need
                        break;
                    }
                }
            }
            dataset.Tables.Add(dataTable);
            return dataset;
        }

        /// <summary>
        /// Checks one exact slot for one resource at one facility and returns a table with one row
        /// when it is free and no rows otherwise. The day loop covers only the slot's own date,
        /// every day of the week and time of day is accepted, and the lead is a fixed 30 minutes
        /// with no buffer setting. Conflicts come from a shorter GetConflicts overload that takes 0
        /// where the other searches pass a list.
        /// </summary>
        private DataSet getAvailableApptTimes(MyJaltaLioAppointmentTime request)
        {
            DataSet dataset = new DataSet();

            int nAllResourcesId = request.AppointmentResourceId;
            string sProviderName = Client.ApptResources.GetNameById(nAllResourcesId);
            int nAllFacilitiesId = request.ServiceFacilityId;
            string sServiceFacilityName = Client.ServiceFacilities.GetNameById(nAllFacilitiesId);
            int appointmentTypeId = request.AppointmentTypeId;
            string sEventTypeName = Client.EventType.GetNameById(appointmentTypeId);

            // Get EventType Duration
            int nDuration = Client.EventType.GetDefaultDurationById(appointmentTypeId);

            // Start and end are the slot's date and the next midnight, so the day loop body runs
            // exactly once.
            DateTime dtStartDate = request.DateAndTime.Date;
            DateTime dtEndDate = request.DateAndTime.Date;
            dtEndDate = dtEndDate.AddDays(1);

            // Assuming this call will be done close to the appointment time selected by the patient
            DateTime dtTime = request.DateAndTime;

            ArrayList lstApptResourceIds = new ArrayList() { nAllResourcesId };
            ArrayList lstServiceFacilityId = new ArrayList() { nAllFacilitiesId };

            DataTable dataTable = buildAvailableTimesDataTable();

            if (lstApptResourceIds.Count > 0 && nDuration > 0)
            {
                string sApptResourceIds = String.Join(",", lstApptResourceIds.ToArray());
                string sFacilities = String.Join(",", lstServiceFacilityId.ToArray());

                // Cache variables that we use to fetch data that has not changed 
                DataSet dataSetScheduleForDateRange = Client.Schedule.GetByRange(dtStartDate, dtEndDate, lstApptResourceIds, lstServiceFacilityId);
                // All conflict data is loaded for this one resource and facility over that single
                // day.
                DataSet dataSetScheduleBlockForDateRange = Client.ScheduleBlock.GetByRange(dtStartDate, dtEndDate, lstApptResourceIds, lstServiceFacilityId);
                DataSet dataSetPatientAppointmentsForDateRange = Client.PatientAppointments.GetByDatesAndResourceIds(dtStartDate, dtEndDate, lstApptResourceIds);

                // Cache variables that we have to fetch for a specific facility
                DataSet dataSetOfficeAppointmentsForDateRange = Client.OfficeAppointments.GetByRangeResourceFacility(dtStartDate, dtEndDate, sApptResourceIds, sFacilities);
                DataSet dataSetOnlineAppointmentsForDateRange = Client.OnlineAppointments.GetByRange(dtStartDate, dtEndDate, sApptResourceIds, sFacilities);

                // Loop through every day
                while (dtStartDate < dtEndDate)
                {
                    if (ScheduleManagement.IsValidDay(dtStartDate, MyJaltaLioDaysOfWeek.Sunday | MyJaltaLioDaysOfWeek.Monday | MyJaltaLioDaysOfWeek.Tuesday | MyJaltaLioDaysOfWeek.Wednesday | MyJaltaLioDaysOfWeek.Thursday | MyJaltaLioDaysOfWeek.Friday | MyJaltaLioDaysOfWeek.Saturday))
                    {
                        DateTime dtCallTime = Client.JaltaLioClock.GetServerDateTime();

                        // dtTime is the requested slot itself, not a stepped time, so a slot 30
                        // minutes or less ahead of server time is reported as no longer available.
                        if (ScheduleManagement.IsValidTime(dtTime, MyJaltaLioTimesOfDay.MORNING | MyJaltaLioTimesOfDay.AFTERNOON | MyJaltaLioTimesOfDay.NIGHT) && dtTime > dtCallTime.AddMinutes(30))
                        {
                            if (!Client.ScheduleManagement.GetConflicts(nAllResourcesId, 0, appointmentTypeId, dtTime.Date, dtTime, nDuration, dataSetScheduleForDateRange, dataSetScheduleBlockForDateRange, dataSetPatientAppointmentsForDateRange, dataSetOfficeAppointmentsForDateRange, dataSetOnlineAppointmentsForDateRange))
                            {
                                DataRow dataRow = dataTable.NewRow();
                                dataRow["DateAndTime"] = dtTime;
                                dataRow["ServiceFacilityId"] = nAllFacilitiesId;
                                dataRow["ServiceFacilityName"] = sServiceFacilityName;
                                dataRow["AppointmentResourceId"] = nAllResourcesId;
                                dataRow["AppointmentResourceName"] = sProviderName;
                                dataRow["AppointmentTypeId"] = appointmentTypeId;
                                dataRow["AppointmentTypeName"] = sEventTypeName;
                                dataRow["AppointmentDuration"] = nDuration;
                                dataTable.Rows.Add(dataRow);
                            }
                        }
                    }

                    dtStartDate = dtStartDate.AddDays(1);
                }
            }
            dataset.Tables.Add(dataTable);
            return dataset;
        }

        /// <summary>
        /// Column set shared by the three search methods; GetAvailableApptTimes and LockApptTime
        /// read these columns by name.
        /// </summary>
        private DataTable buildAvailableTimesDataTable()
        {
            return new DataTable()
            {
                Columns =
                {
                    { "DateAndTime", typeof(DateTime) },	// Date and time.
                    { "ServiceFacilityId", typeof(int) },	// Service facility where appointment could be scheduled
                    { "ServiceFacilityName", typeof(string) }, // Service facility where appointment could be scheduled name
                    { "AppointmentResourceId", typeof(int) },	// Doctor for whom we are scheduling recall
                    { "AppointmentResourceName", typeof(string) },	// Doctor for whom we are scheduling recall name
                    { "AppointmentTypeId", typeof(int) },	// Event type
                    { "AppointmentTypeName", typeof(string) },	// Event type name
                    { "AppointmentDuration", typeof(int) }
                }
            };
        }

        /// <summary>
        /// Creates a sync service client from the cloud account row with id 1: the endpoint URL
        /// plus the membership user name and password. A missing row or an empty URL throws
        /// EndpointNotFoundException, which callers other than DownloadPatients catch as the
        /// cannot-be-reached message. The caller owns the client and disposes it with using.
        /// </summary>
        private MyJaltaLioMyJaltaLioSyncServiceClient GetMyJaltaLioMyJaltaLioSyncServiceClient()
        {
            string MyJaltaLioMyJaltaLioSyncServiceUrl = "";
            string MembershipUserName = "";
            string MembershipPassword = "";
            DataRow accountInfoDataRow = Client.JaltaLioCloud.GetById(1);
            if (accountInfoDataRow != null)
            {
                MyJaltaLioMyJaltaLioSyncServiceUrl = Convert.ToString(accountInfoDataRow["MyJaltaLioMyJaltaLioSyncServiceUrl"]);
                MembershipUserName = Convert.ToString(accountInfoDataRow["MembershipUserName"]);
                MembershipPassword = Convert.ToString(accountInfoDataRow["MembershipPassword"]);
            }
            if (String.IsNullOrEmpty(MyJaltaLioMyJaltaLioSyncServiceUrl))
            {
                throw new EndpointNotFoundException();
            }

            return new MyJaltaLioMyJaltaLioSyncServiceClient()
            {
                Endpoint = { Address = new EndpointAddress(new Uri(MyJaltaLioMyJaltaLioSyncServiceUrl)) },
                ClientCredentials =
                {
                    UserName =
                    {
                        UserName = MembershipUserName,
                        Password = MembershipPassword
                    }
                }
            };
        }

        /// <summary>
        /// Asks the sync service for the practice member id that matches a user name and password.
        /// The password arrives encrypted and is decrypted with Crypto.DecryptString before the
        /// call, and the cloud account user name from the client credentials goes along as the
        /// third argument. Any failure, including a decryption error, is turned into one message
        /// and rethrown as a plain Exception, so callers never see the WCF exception types.
        /// </summary>
        public int GetPracticeMemberId(string strUserName, string strPassword)
        {
            int nPracticeMemberId = 0;

            string strError = "";
            try
            {
                using (MyJaltaLioMyJaltaLioSyncServiceClient myJaltaLioService = GetMyJaltaLioMyJaltaLioSyncServiceClient())
                {
                    string strPasswordPlainText = Crypto.DecryptString(strPassword);
                    nPracticeMemberId = myJaltaLioService.GetPracticeMemberId(strUserName, strPasswordPlainText, myJaltaLioService.ClientCredentials.UserName.UserName);
                }
            }
            catch (EndpointNotFoundException)
            {
                strError = "The following services cannot be reached. Please check your network connection. If the problem persists, contact JaltaLio Support at 1-800-555-0100 x2" + Environment.NewLine + "MyJaltaLio MyJaltaLioSync Service";
            }
            catch (FaultException<JaltaLio.DataAccess.Database.MyJaltaLioMyJaltaLioSyncService.ArgumentFault> ex)
            {
                // ArgumentFault and UnexpectedFault details carry their own Message, shown after
                // the fault reason.
                strError = string.Format("MyJaltaLio MyJaltaLioSync Service call failed: {0}\nMessage: {1}", ex.Reason, ex.Detail.Message);
            }
            catch (FaultException<JaltaLio.DataAccess.Database.MyJaltaLioMyJaltaLioSyncService.UnexpectedFault> ex)
            {
                strError = string.Format("MyJaltaLio MyJaltaLioSync Service call failed: {0}\nMessage: {1}", ex.Reason, ex.Detail.Message);
            }
            catch (MessageSecurityException ex)
            {
                strError = string.Format("A security error happened. It is possible your computer's date and time is out of sync or the provided Username and Password for JaltaLio Cloud is incorrect. Please contact JaltaLio for assistance. \n\nMessage: {0}", ex.Message);
            }
            catch (Exception ex)
            {
                // C# rejects a catch for a derived type placed after a catch for its base, so this
                // general handler has to stay last.
                strError = string.Format("Unexpected error: {0}\nMessage: {1}", ex.GetType().Name, ex.Message);
            }

            // strError stays empty only when no handler ran, so any text here means the call
            // failed.
            if (strError.Length > 0)
            {
                throw new Exception(strError);
            }

            return nPracticeMemberId;
        }

        /// <summary>
        /// Works out which other resources an appointment type needs at a facility and time, and
        /// whether they are free. Table 0 of the event-type data gives each linked resource's
        /// resourcetype (0, 1 or 2, feeding the provider, room and equipment lists) and whether it
        /// is required; table 1 lists resources not in the facility, which are skipped. For each
        /// kind, the required resources are checked and the flag goes false when not all are free;
        /// when none was taken, one free optional resource is picked, unless the chosen resource is
        /// itself of that kind. Returns the ids to link besides nApptResourceId.
        /// </summary>
        private List<int> setRequiredAndOptionalAppointmentResources(int nServiceFacilityId, int nApptTypeId, DateTime dtDay, DateTime dtTime, int nDuration, int nApptResourceId, out bool bAvailablePerson, out bool bAvailableRoom, out bool bAvailableEquipment)
        {
            bAvailablePerson = true;
            bAvailableRoom = true;
            bAvailableEquipment = true;
            List<int> lstApptResources = new List<int>();

            // Reset the day so no extra hour or minute effects the query
            DateTime dtDayStart = new DateTime(dtDay.Year, dtDay.Month, dtDay.Day, 0, 0, 0);

            DataSet eventTypeInfoDataSet = Client.EventTypeResources.GetByEventTypeIdAndServiceFacilityId(nApptTypeId, nServiceFacilityId);
            // Facility ids for the appointment type; every resource check below runs against each
            // of them.
            DataTable eventTypeFacilitiesDataTable = Client.ServiceFacilities.GetIdsByEventTypeId(nApptTypeId);

            if (eventTypeInfoDataSet != null && eventTypeInfoDataSet.Tables.Count > 0)
            {
                EnumerableRowCollection<DataRow> allTypes = eventTypeInfoDataSet.Tables[0].AsEnumerable();
                EnumerableRowCollection<DataRow> missingTypes = eventTypeInfoDataSet.Tables[1].AsEnumerable();

                // nPrimaryResourceType stays 0 when the chosen resource has no row, which then
                // counts as the provider kind and turns off the optional provider pick.
                int nPrimaryResourceType = 0;
                IEnumerable<int> primaryResourceType = allTypes.Where(row => Convert.ToInt32(row["apptresourceid"]) == nApptResourceId).Select(row => Convert.ToInt32(row["resourcetype"]));
                if (primaryResourceType != null && primaryResourceType.Count() > 0)
                {
                    nPrimaryResourceType = primaryResourceType.ToList()[0];
                }

                // These are lazy LINQ queries, so each Count() or ToList() below runs the filter
                // again over the rows.
                IEnumerable<int> notInFacility = missingTypes.Where(row => Convert.ToInt32(row["apptresourceid"]) > 0).Select(row => Convert.ToInt32(row["apptresourceid"]));
                // Every list leaves out nApptResourceId, so the chosen resource is never checked
                // against itself.
                IEnumerable<int> requiredProviders = allTypes.Where(row => (Convert.ToInt32(row["resourcetype"]) == 0 && Convert.ToInt32(row["required"]) == 1) && Convert.ToInt32(row["apptresourceid"]) != nApptResourceId).Select(row => Convert.ToInt32(row["apptresourceid"]));
                IEnumerable<int> optionalProviders = allTypes.Where(row => (Convert.ToInt32(row["resourcetype"]) == 0 && Convert.ToInt32(row["required"]) == 0) && Convert.ToInt32(row["apptresourceid"]) != nApptResourceId).Select(row => Convert.ToInt32(row["apptresourceid"]));
                IEnumerable<int> requiredRooms = allTypes.Where(row => (Convert.ToInt32(row["resourcetype"]) == 1 && Convert.ToInt32(row["required"]) == 1) && Convert.ToInt32(row["apptresourceid"]) != nApptResourceId).Select(row => Convert.ToInt32(row["apptresourceid"]));
                IEnumerable<int> optionalRooms = allTypes.Where(row => (Convert.ToInt32(row["resourcetype"]) == 1 && Convert.ToInt32(row["required"]) == 0) && Convert.ToInt32(row["apptresourceid"]) != nApptResourceId).Select(row => Convert.ToInt32(row["apptresourceid"]));

                IEnumerable<int> requiredEquipment = allTypes.Where(row => (Convert.ToInt32(row["resourcetype"]) == 2 && Convert.ToInt32(row["required"]) == 1) && Convert.ToInt32(row["apptresourceid"]) != nApptResourceId).Select(row => Convert.ToInt32(row["apptresourceid"]));
                IEnumerable<int> optionalEquipment = allTypes.Where(row => (Convert.ToInt32(row["resourcetype"]) == 2 && Convert.ToInt32(row["required"]) == 0) && Convert.ToInt32(row["apptresourceid"]) != nApptResourceId).Select(row => Convert.ToInt32(row["apptresourceid"]));

                List<int> lstApptResources2 = new List<int>();

                // Worked case: with required persons 12 and 13 and only 12 free, the returned list
                // gets 12 and bAvailablePerson becomes false because 2 differs from 1.
                if (requiredProviders.Count() > 0)
                {
                    List<int> test = setRequiredAppointmentResources(nApptTypeId, dtDayStart, dtTime, nDuration, requiredProviders.ToList(), notInFacility.ToList(), eventTypeFacilitiesDataTable);
                    if (test.Count > 0)
                        lstApptResources2.AddRange(test);
                    if (requiredProviders.Count() != lstApptResources2.Count)
                    {
                        // Return Person Not Available
                        bAvailablePerson = false;
                    }
                }
                // Optional persons are tried only when no required person was taken; a failed
                // optional pick leaves the person flag unchanged.
                if (lstApptResources2.Count > 0)
                {
                    lstApptResources.AddRange(lstApptResources2);
                }
                else if (nPrimaryResourceType != 0 && optionalProviders.Count() > 0)
                {
                    int nTemp = setOptionalAppointmentResources(nApptTypeId, dtDayStart, dtTime, nDuration, optionalProviders.ToList(), notInFacility.ToList(), eventTypeFacilitiesDataTable);
                    if (nTemp > 0)
                        lstApptResources.Add(nTemp);
                }

                List<int> lstApptResources3 = new List<int>();

                if (requiredRooms.Count() > 0)
                {
                    List<int> test = setRequiredAppointmentResources(nApptTypeId, dtDayStart, dtTime, nDuration, requiredRooms.ToList(), notInFacility.ToList(), eventTypeFacilitiesDataTable);
                    if (test.Count > 0)
                        lstApptResources3.AddRange(test);
                    if (requiredRooms.Count() != lstApptResources3.Count)
                    {
                        // Return Room Not Available
                        bAvailableRoom = false;
                    }
                }
                if (lstApptResources3.Count > 0)
                {
                    lstApptResources.AddRange(lstApptResources3);
                }
                else if (nPrimaryResourceType != 1)
                {
                    if (optionalRooms.Count() > 0)
                    {
                        // Only one optional room is taken, the first free one in list order; none
                        // free makes the room flag false.
                        int nTemp = setOptionalAppointmentResources(nApptTypeId, dtDayStart, dtTime, nDuration, optionalRooms.ToList(), notInFacility.ToList(), eventTypeFacilitiesDataTable);
                        if (nTemp > 0)
                        {
                            lstApptResources.Add(nTemp);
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

                List<int> lstApptResources4 = new List<int>();
                // Equipment follows the room rules, using resourcetype 2 and the equipment flag.
                if (requiredEquipment.Count() > 0)
                {
                    List<int> test = setRequiredAppointmentResources(nApptTypeId, dtDayStart, dtTime, nDuration, requiredEquipment.ToList(), notInFacility.ToList(), eventTypeFacilitiesDataTable);
                    if (test.Count > 0)
                        lstApptResources4.AddRange(test);
                    if (requiredEquipment.Count() != lstApptResources4.Count)
                    {
                        // Return Equip Not Available
                        bAvailableEquipment = false;
                    }
                }
                if (lstApptResources4.Count > 0)
                {
                    lstApptResources.AddRange(lstApptResources4);
                }
                else if (nPrimaryResourceType != 2)
                {
                    if (optionalEquipment.Count() > 0)
                    {
                        int nTemp = setOptionalAppointmentResources(nApptTypeId, dtDayStart, dtTime, nDuration, optionalEquipment.ToList(), notInFacility.ToList(), eventTypeFacilitiesDataTable);
                        if (nTemp > 0)
                        {
                            lstApptResources.Add(nTemp);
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

            return lstApptResources;
        }

        /// <summary>
        /// Returns each resource from allowedResources that is free at the given time in every
        /// facility of dtAllFacilities; a resource is dropped at its first facility with a
        /// conflict. Resources listed as not in the facility are skipped without a check and left
        /// out, so the caller's count comparison treats them as unavailable. An exception from
        /// GetConflicts for one facility counts as no conflict there.
        /// </summary>
        private List<int> setRequiredAppointmentResources(int nApptTypeId, DateTime dtDay, DateTime dtTime, int nDuration, List<int> allowedResources, List<int> lstApptResourcesNotInFacility, DataTable dtAllFacilities)
        {
            List<int> lstApptResources = new List<int>();
            foreach (int nApptResourceToCheckForConflicts in allowedResources)
            {
                if (!lstApptResourcesNotInFacility.Contains(nApptResourceToCheckForConflicts)) //EventTypeResources not in Facility were auto-turned on. Check if the apptResourceId is in EventTypeResourcesNotInFacility and skip if so. 
                {
                    var apptResourceIds = new List<int>();

                    apptResourceIds.Add(nApptResourceToCheckForConflicts);

                    bool bConflictFound = false;
                    foreach (DataRow facilityRow in dtAllFacilities.Rows)
                    {
                        int nFacilityId = Convert.ToInt32(facilityRow["servicefacilityid"]);
                        bool bConflict = false;
                        List<Conflict> lstConflicts = new List<Conflict>();
                        // For couple of events the time can be greater than the Schedule time.  Therefore Catch the Exception and continue
                        try
                        {
                            bConflict = Client.ScheduleManagement.GetConflicts(0, 0, apptResourceIds, nFacilityId, nApptTypeId, dtDay, dtTime, nDuration, ref lstConflicts);
                        }
                        catch (Exception)
                        {

                        }
                        if (bConflict)
                        {
                            bConflictFound = true;
                            break;
                        }
                    }

                    if (!bConflictFound)
                    {
                        lstApptResources.Add(nApptResourceToCheckForConflicts);
                    }
                }
            }
            return lstApptResources;
        }

        /// <summary>
        /// Returns the first resource from allowedResources that is free in every facility of
        /// dtAllFacilities, or 0 when none is. The walk matches setRequiredAppointmentResources
        /// except for one rule: a result whose only conflict text contains "this service facility
        /// is not in the assigned service facilities", compared in lower case, does not count as a
        /// conflict.
        /// </summary>
        public int setOptionalAppointmentResources(int nApptTypeId, DateTime dtDay, DateTime dtTime, int nDuration, List<int> allowedResources, List<int> lstApptResourcesNotInFacility, DataTable dtAllFacilities)
        {
            foreach (int nApptResourceToCheckForConflicts in allowedResources)
            {
                if (!lstApptResourcesNotInFacility.Contains(nApptResourceToCheckForConflicts)) //EventTypeResources not in Facility were auto-turned on. Check if the apptResourceId is in EventTypeResourcesNotInFacility and skip if so. 
                {
                    var apptResourceIds = new List<int>();

                    apptResourceIds.Add(nApptResourceToCheckForConflicts);

                    bool bConflictFound = false;
                    foreach (DataRow facilityRow in dtAllFacilities.Rows)
                    {
                        int nFacilityId = Convert.ToInt32(facilityRow["servicefacilityid"]);
                        bool bConflict = false;
                        List<Conflict> lstConflicts = new List<Conflict>();
                        // For couple of events the time can be greater than the Schedule time.  Therefore Catch the Exception and continue
                        try
                        {
                            bConflict = Client.ScheduleManagement.GetConflicts(0, 0, apptResourceIds, nFacilityId, nApptTypeId, dtDay, dtTime, nDuration, ref lstConflicts);
                            if (bConflict && lstConflicts.Count == 1 && lstConflicts[0].Text.ToLower().Contains("this service facility is not in the assigned service facilities"))
                            {
                                bConflict = false;
                            }
                        }
                        catch (Exception)
                        {

                        }
                        if (bConflict)
                        {
                            bConflictFound = true;
                            break;
                        }
                    }

                    if (!bConflictFound)
                    {
                        return nApptResourceToCheckForConflicts;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Compares the logged practice database version with a two-part version: the database
        /// version's third and fourth dot-separated parts are compared as numbers with the
        /// argument's first and second parts. For "205.28": 206 and 0 give true, 205 and 30 give
        /// true, 205 and 27 give false, and 204 with anything gives false. The database version
        /// needs at least four numeric parts for the indexing and Convert.ToInt32 calls.
        /// </summary>
        private bool isVersionOrMajor(string version)
        {
            // Returns true if Db version is greater or equal than Version
            var dbVersion = Client.LoggedPracticeVersion;
            var inVersionSplit = version.Split(new char[] { '.' });
            var dbVersionSplit = dbVersion.Split(new char[] { '.' });

            if (Convert.ToInt32(dbVersionSplit[2]) >= Convert.ToInt32(inVersionSplit[0]))
            {
                if (Convert.ToInt32(dbVersionSplit[2]) == Convert.ToInt32(inVersionSplit[0]))
                {
                    if (Convert.ToInt32(dbVersionSplit[3]) >= Convert.ToInt32(inVersionSplit[1]))
                    { return true; }
                    else
                        return false;
                }
                else
                    return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Calls UpdatePracticeConfigRequired with 502 and false for the portal practice id found
        /// on the service-type-9 message server; a practice id of 0 or less skips the call.
        /// Cancellation is checked once, before any work. Caught failures are formatted into
        /// strError, and the method then returns normally.
        /// </summary>
        public void SyncFromUpgrade(int nId, CancellationToken cancellationToken)
        {
            string strError = "";
            try
            {
                if (cancellationToken.IsCancellationRequested)
                    return;
                int nMyJaltaLioPracticeId = Client.HL7MessageServers.GetMyJaltaLioPracticeIdByServiceType(9);
                if (nMyJaltaLioPracticeId > 0)
                {
                    using (MyJaltaLioMyJaltaLioSyncServiceClient myJaltaLioService = GetMyJaltaLioMyJaltaLioSyncServiceClient())
                    {
                        myJaltaLioService.UpdatePracticeConfigRequired(nMyJaltaLioPracticeId, 502, false);
                    }
                }
            }
            catch (EndpointNotFoundException)
            {
                strError = "The following services cannot be reached. Please check your network connection. If the problem persists, contact JaltaLio Support at 1-800-555-0100 x2" + Environment.NewLine + "MyJaltaLio MyJaltaLioSync Service";
            }
            catch (FaultException<JaltaLio.DataAccess.Database.MyJaltaLioMyJaltaLioSyncService.ArgumentFault> ex)
            {
                strError = string.Format("MyJaltaLio MyJaltaLioSync Service call failed: {0}\nMessage: {1}", ex.Reason, ex.Detail.Message);
            }
            catch (FaultException<JaltaLio.DataAccess.Database.MyJaltaLioMyJaltaLioSyncService.UnexpectedFault> ex)
            {
                strError = string.Format("MyJaltaLio MyJaltaLioSync Service call failed: {0}\nMessage: {1}", ex.Reason, ex.Detail.Message);
            }
            catch (MessageSecurityException ex)
            {
                strError = string.Format("A security error happened. It is possible your computer's date and time is out of sync or the provided Username and Password for JaltaLio Cloud is incorrect. Please contact JaltaLio for assistance. \n\nMessage: {0}", ex.Message);
            }
            catch (Exception ex)
            {
                strError = string.Format("Unexpected error: {0}\nMessage: {1}", ex.GetType().Name, ex.Message);
            }
        }

        /// <summary>
        /// Same selection rules as the facility overload above, but it reads resource info,
        /// not-in-facility rows and facilities from the three tables of dataSetEventTypeInfo
        /// instead of querying them; getAvailableApptTimes2 fills that set from its per-facility
        /// caches. The set must have at least three tables, and only tables 0 and 1 are checked for
        /// null.
        /// </summary>
        private List<int> setRequiredAndOptionalAppointmentResources(int nApptTypeId, DataSet dataSetEventTypeInfo, DateTime dtDay, DateTime dtTime, int nDuration, int nApptResourceId, out bool bAvailablePerson, out bool bAvailableRoom, out bool bAvailableEquipment)
        {
            bAvailablePerson = true;
            bAvailableRoom = true;
            bAvailableEquipment = true;
            List<int> lstApptResources = new List<int>();

            // Reset the day so no extra hour or minute effects the query
            DateTime dtDayStart = new DateTime(dtDay.Year, dtDay.Month, dtDay.Day, 0, 0, 0);

            // Tables are read by position, so the order in which the caller adds them is what
            // gives each table its meaning.
            DataTable resfacDataTable = dataSetEventTypeInfo.Tables[0];
            DataTable nisDataTable = dataSetEventTypeInfo.Tables[1];
            DataTable facDataTable = dataSetEventTypeInfo.Tables[2];

            if (resfacDataTable != null && nisDataTable != null)
            {
                EnumerableRowCollection<DataRow> allTypes = resfacDataTable.AsEnumerable();
                EnumerableRowCollection<DataRow> missingTypes = nisDataTable.AsEnumerable();

                int nPrimaryResourceType = 0;
                IEnumerable<int> primaryResourceType = allTypes.Where(row => Convert.ToInt32(row["apptresourceid"]) == nApptResourceId).Select(row => Convert.ToInt32(row["resourcetype"]));
                if (primaryResourceType != null && primaryResourceType.Count() > 0)
                {
                    nPrimaryResourceType = primaryResourceType.ToList()[0];
                }

                IEnumerable<int> notInFacility = missingTypes.Where(row => Convert.ToInt32(row["apptresourceid"]) > 0).Select(row => Convert.ToInt32(row["apptresourceid"]));
                IEnumerable<int> requiredProviders = allTypes.Where(row => (Convert.ToInt32(row["resourcetype"]) == 0 && Convert.ToInt32(row["required"]) == 1) && Convert.ToInt32(row["apptresourceid"]) != nApptResourceId).Select(row => Convert.ToInt32(row["apptresourceid"]));
                IEnumerable<int> optionalProviders = allTypes.Where(row => (Convert.ToInt32(row["resourcetype"]) == 0 && Convert.ToInt32(row["required"]) == 0) && Convert.ToInt32(row["apptresourceid"]) != nApptResourceId).Select(row => Convert.ToInt32(row["apptresourceid"]));
                IEnumerable<int> requiredRooms = allTypes.Where(row => (Convert.ToInt32(row["resourcetype"]) == 1 && Convert.ToInt32(row["required"]) == 1) && Convert.ToInt32(row["apptresourceid"]) != nApptResourceId).Select(row => Convert.ToInt32(row["apptresourceid"]));
                IEnumerable<int> optionalRooms = allTypes.Where(row => (Convert.ToInt32(row["resourcetype"]) == 1 && Convert.ToInt32(row["required"]) == 0) && Convert.ToInt32(row["apptresourceid"]) != nApptResourceId).Select(row => Convert.ToInt32(row["apptresourceid"]));

                IEnumerable<int> requiredEquipment = allTypes.Where(row => (Convert.ToInt32(row["resourcetype"]) == 2 && Convert.ToInt32(row["required"]) == 1) && Convert.ToInt32(row["apptresourceid"]) != nApptResourceId).Select(row => Convert.ToInt32(row["apptresourceid"]));
                IEnumerable<int> optionalEquipment = allTypes.Where(row => (Convert.ToInt32(row["resourcetype"]) == 2 && Convert.ToInt32(row["required"]) == 0) && Convert.ToInt32(row["apptresourceid"]) != nApptResourceId).Select(row => Convert.ToInt32(row["apptresourceid"]));

                List<int> lstApptResources2 = new List<int>();

                if (requiredProviders.Count() > 0)
                {
                    // Required persons, rooms and equipment are checked against facDataTable, the
                    // facilities linked to the appointment type, not only the facility being
                    // searched.
                    List<int> test = setRequiredAppointmentResources(nApptTypeId, dtDayStart, dtTime, nDuration, requiredProviders.ToList(), notInFacility.ToList(), facDataTable);
                    if (test.Count > 0)
                        lstApptResources2.AddRange(test);
                    if (requiredProviders.Count() != lstApptResources2.Count)
                    {
                        // Return Person Not Available
                        bAvailablePerson = false;
                    }
                }
                if (lstApptResources2.Count > 0)
                {
                    lstApptResources.AddRange(lstApptResources2);
                }
                else if (nPrimaryResourceType != 0 && optionalProviders.Count() > 0)
                {
                    int nTemp = setOptionalAppointmentResources(nApptTypeId, dtDayStart, dtTime, nDuration, optionalProviders.ToList(), notInFacility.ToList(), facDataTable);
                    if (nTemp > 0)
                        lstApptResources.Add(nTemp);
                }

                List<int> lstApptResources3 = new List<int>();

                if (requiredRooms.Count() > 0)
                {
                    List<int> test = setRequiredAppointmentResources(nApptTypeId, dtDayStart, dtTime, nDuration, requiredRooms.ToList(), notInFacility.ToList(), facDataTable);
                    if (test.Count > 0)
                        lstApptResources3.AddRange(test);
                    if (requiredRooms.Count() != lstApptResources3.Count)
                    {
                        // Return Room Not Available
                        bAvailableRoom = false;
                    }
                }
                if (lstApptResources3.Count > 0)
                {
                    lstApptResources.AddRange(lstApptResources3);
                }
                else if (nPrimaryResourceType != 1)
                {
                    if (optionalRooms.Count() > 0)
                    {
                        int nTemp = setOptionalAppointmentResources(nApptTypeId, dtDayStart, dtTime, nDuration, optionalRooms.ToList(), notInFacility.ToList(), facDataTable);
                        if (nTemp > 0)
                        {
                            lstApptResources.Add(nTemp);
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

                List<int> lstApptResources4 = new List<int>();
                if (requiredEquipment.Count() > 0)
                {
                    List<int> test = setRequiredAppointmentResources(nApptTypeId, dtDayStart, dtTime, nDuration, requiredEquipment.ToList(), notInFacility.ToList(), facDataTable);
                    if (test.Count > 0)
                        lstApptResources4.AddRange(test);
                    if (requiredEquipment.Count() != lstApptResources4.Count)
                    {
                        // Return Equip Not Available
                        bAvailableEquipment = false;
                    }
                }
                if (lstApptResources4.Count > 0)
                {
                    lstApptResources.AddRange(lstApptResources4);
                }
                else if (nPrimaryResourceType != 2)
                {
                    if (optionalEquipment.Count() > 0)
                    {
                        int nTemp = setOptionalAppointmentResources(nApptTypeId, dtDayStart, dtTime, nDuration, optionalEquipment.ToList(), notInFacility.ToList(), facDataTable);
                        if (nTemp > 0)
                        {
                            lstApptResources.Add(nTemp);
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

            return lstApptResources;
        }


        /// <summary>
        /// Sets the portal's enabled flag for a practice through the sync service and returns true
        /// once the call completes. A practice id of 0 or less returns false without a call.
        /// Failures are caught and formatted into strError, and the method then returns false
        /// without throwing.
        /// </summary>
        public bool UpdateEnabledNewMyJaltaLio(int nMyJaltaLioPracticeId, bool bEnabled)
        {
            bool bUpdated = false;
            string strError = "";

            try
            {
                if (nMyJaltaLioPracticeId > 0)
                {
                    using (MyJaltaLioMyJaltaLioSyncServiceClient myJaltaLioService = GetMyJaltaLioMyJaltaLioSyncServiceClient())
                    {
                        myJaltaLioService.UpdateEnabledNewMyJaltaLio(nMyJaltaLioPracticeId, bEnabled);
                        bUpdated = true;
                    }
                }
            }
            catch (EndpointNotFoundException)
            {
                strError = "The following services cannot be reached. Please check your network connection. If the problem persists, contact JaltaLio Support at 1-800-555-0100 x2" + Environment.NewLine + "MyJaltaLio MyJaltaLioSync Service";
            }
            catch (FaultException<JaltaLio.DataAccess.Database.MyJaltaLioMyJaltaLioSyncService.ArgumentFault> ex)
            {
                strError = string.Format("MyJaltaLio MyJaltaLioSync Service call failed: {0}\nMessage: {1}", ex.Reason, ex.Detail.Message);
            }
            catch (FaultException<JaltaLio.DataAccess.Database.MyJaltaLioMyJaltaLioSyncService.UnexpectedFault> ex)
            {
                strError = string.Format("MyJaltaLio MyJaltaLioSync Service call failed: {0}\nMessage: {1}", ex.Reason, ex.Detail.Message);
            }
            catch (MessageSecurityException ex)
            {
                strError = string.Format("A security error happened. It is possible your computer's date and time is out of sync or the provided Username and Password for JaltaLio Cloud is incorrect. Please contact JaltaLio for assistance. \n\nMessage: {0}", ex.Message);
            }
            catch (Exception ex)
            {
                strError = string.Format("Unexpected error: {0}\nMessage: {1}", ex.GetType().Name, ex.Message);
            }

            return bUpdated;
        }

        /// <summary>
        /// Pulls patients changed on the portal since dtLastDownload and queues each one's HL7
        /// update for the given message server. Updates are processed oldest first, and after each
        /// one whose LastUpdated is later than the running maximum that maximum is saved at once,
        /// so a failure part way through leaves the saved point at the last update that was
        /// processed. No separate endpoint catch exists: an unreachable service lands in the
        /// general handler, and every failure is rethrown as one Exception with the formatted text.
        /// </summary>
        public void DownloadPatients(int nPracticeId, DateTime dtLastDownload, int nHL7MessageServerId)
        {
            string strError = "";
            try
            {
                using (MyJaltaLioMyJaltaLioSyncServiceClient myJaltaLioService = GetMyJaltaLioMyJaltaLioSyncServiceClient())
                {
                    DateTime maxLastUpdated = dtLastDownload;
                    foreach (JaltaLio.DataAccess.Database.MyJaltaLioMyJaltaLioSyncService.PatientSync p in myJaltaLioService.GetUpdates(nPracticeId, dtLastDownload).OrderBy(p => p.LastUpdated))
                    {
                        int nMyJaltaLioId = p.PatientId;
                        // Local patient id for the portal id; GetPatientUpdates is asked with this
                        // local id, while the queue entry below uses the id parsed from the
                        // message.
                        int nPatientId = Client.Patients.GetIdByMyJaltaLioId(nMyJaltaLioId);

                        DateTime dt = p.LastUpdated;
                        int nJaltaLioId = 0;
                        string strSendingPatientId = "";
                        string strSendingPatientIdAuthority = "";
                        // Starts at a fixed default and is passed by ref to getPatientInfo with
                        // the other parsed fields.
                        DateTime dtPatientDOB = new DateTime(1900, 1, 1);

                        string strPatientInfo = myJaltaLioService.GetPatientUpdates(nPracticeId, nPatientId);
                        // Only updates whose HL7 parses are queued. An existing queue entry for
                        // the patient is refreshed, not duplicated, and the raw message is stored
                        // as UTF-8 bytes.
                        if (HL7Data.getPatientInfo(strPatientInfo, ref strSendingPatientId, ref strSendingPatientIdAuthority, ref dtPatientDOB, ref nJaltaLioId))
                        {
                            DateTime dtPatientLastUpdated = HL7Data.getPatientLastUpdated(strPatientInfo);

                            int nHL7MessageServerQueueMessagesId = Client.HL7MessageServerQueueMessages.GetIdByHL7MessageServerIdAndPatientId(nHL7MessageServerId, nJaltaLioId);
                            if (nHL7MessageServerQueueMessagesId <= 0)
                            {
                                // A new queue entry stores the message's own last-updated time,
                                // while a refresh of an existing entry stores p.LastUpdated from
                                // the service list.
                                nHL7MessageServerQueueMessagesId = Client.HL7MessageServerQueueMessages.Insert(nHL7MessageServerId, nJaltaLioId, strSendingPatientId, strSendingPatientIdAuthority, dtPatientDOB, dtPatientLastUpdated);
                            }
                            else
                            {
                                Client.HL7MessageServerQueueMessages.Update(nHL7MessageServerQueueMessagesId, dt);
                            }

                            int nHL7MessageServerQueueMessagesStorageId = Client.HL7MessageServerQueueMessages.GetStorageIdById(nHL7MessageServerQueueMessagesId);

                            byte[] bPatientInfo = Encoding.UTF8.GetBytes(strPatientInfo);
                            Client.Storage.Upload(nHL7MessageServerQueueMessagesStorageId, bPatientInfo);
                        }

                        // Worked case: updates at 10:00, 10:05 and 10:05 save 10:00 and then 10:05
                        // once; the equal third value does not save again.
                        if (maxLastUpdated < dt)
                        {
                            maxLastUpdated = dt;
                            Client.HL7MessageServers.UpdateMyJaltaLioLastPatientsDownload(nHL7MessageServerId, maxLastUpdated);
                        }
                    }
                }
            }
            catch (FaultException<JaltaLio.DataAccess.Database.MyJaltaLioMyJaltaLioSyncService.ArgumentFault> ex)
            {
                strError = string.Format("MyJaltaLioMyJaltaLioSync Service call failed: {0}\nMessage: {1}", ex.Reason, ex.Detail.Message);
            }
            catch (FaultException<JaltaLio.DataAccess.Database.MyJaltaLioMyJaltaLioSyncService.UnexpectedFault> ex)
            {
                strError = string.Format("MyJaltaLioMyJaltaLioSync Service call failed: {0}\nMessage: {1}", ex.Reason, ex.Detail.Message);
            }
            catch (MessageSecurityException ex)
            {
                strError = string.Format("A security error happened. It is possible your computer's date and time is out of sync or the provided Username and Password for JaltaLio Cloud is incorrect. Please contact JaltaLio for assistance. \n\nMessage: {0}", ex.Message);
            }
            catch (Exception ex)
            {
                strError = string.Format("Unexpected error: {0}\nMessage: {1}", ex.GetType().Name, ex.Message);
            }

            if (strError.Length > 0)
            {
                throw new Exception(strError);
            }
        }

        /// <summary>
        /// Forwards a sync-info update for a practice and a portal patient id to the sync service
        /// and returns its boolean answer. Failures are rethrown as one Exception with the same
        /// messages GetPracticeMemberId uses.
        /// </summary>
        public bool UpdatePatientSyncInfo(int nPracticeId, int nMyJaltaLioId)
        {
            bool bRetVal = false;
            string strError = "";

            try
            {
                using (MyJaltaLioMyJaltaLioSyncServiceClient myJaltaLioService = GetMyJaltaLioMyJaltaLioSyncServiceClient())
                {
                    bRetVal = myJaltaLioService.UpdatePatientSyncInfo(nPracticeId, nMyJaltaLioId);
                }
            }
            catch (EndpointNotFoundException)
            {
                strError = "The following services cannot be reached. Please check your network connection. If the problem persists, contact JaltaLio Support at 1-800-555-0100 x2" + Environment.NewLine + "MyJaltaLio MyJaltaLioSync Service";
            }
            catch (FaultException<JaltaLio.DataAccess.Database.MyJaltaLioMyJaltaLioSyncService.ArgumentFault> ex)
            {
                strError = string.Format("MyJaltaLio MyJaltaLioSync Service call failed: {0}\nMessage: {1}", ex.Reason, ex.Detail.Message);
            }
            catch (FaultException<JaltaLio.DataAccess.Database.MyJaltaLioMyJaltaLioSyncService.UnexpectedFault> ex)
            {
                strError = string.Format("MyJaltaLio MyJaltaLioSync Service call failed: {0}\nMessage: {1}", ex.Reason, ex.Detail.Message);
            }
            catch (MessageSecurityException ex)
            {
                strError = string.Format("A security error happened. It is possible your computer's date and time is out of sync or the provided Username and Password for JaltaLio Cloud is incorrect. Please contact JaltaLio for assistance. \n\nMessage: {0}", ex.Message);
            }
            catch (Exception ex)
            {
                strError = string.Format("Unexpected error: {0}\nMessage: {1}", ex.GetType().Name, ex.Message);
            }

            if (strError.Length > 0)
            {
                throw new Exception(strError);
            }

            return bRetVal;
        }

        /// <summary>
        /// Sets the portal patient's DoNotRequireEmailAuthentication flag through the sync service
        /// and returns the service's answer; errors are rethrown the same way as in
        /// UpdatePatientSyncInfo.
        /// </summary>
        public bool UpdatePatientDoNotRequireEmailAuthentication(int nPracticeId, int nMyJaltaLioId, bool bDoNotRequireEmailAuthentication)
        {
            bool bRetVal = false;
            string strError = "";

            try
            {
                using (MyJaltaLioMyJaltaLioSyncServiceClient myJaltaLioService = GetMyJaltaLioMyJaltaLioSyncServiceClient())
                {
                    bRetVal = myJaltaLioService.UpdatePatientDoNotRequireEmailAuthentication(nPracticeId, nMyJaltaLioId, bDoNotRequireEmailAuthentication);
                }
            }
            catch (EndpointNotFoundException)
            {
                strError = "The following services cannot be reached. Please check your network connection. If the problem persists, contact JaltaLio Support at 1-800-555-0100 x2" + Environment.NewLine + "MyJaltaLio MyJaltaLioSync Service";
            }
            catch (FaultException<JaltaLio.DataAccess.Database.MyJaltaLioMyJaltaLioSyncService.ArgumentFault> ex)
            {
                strError = string.Format("MyJaltaLio MyJaltaLioSync Service call failed: {0}\nMessage: {1}", ex.Reason, ex.Detail.Message);
            }
            catch (FaultException<JaltaLio.DataAccess.Database.MyJaltaLioMyJaltaLioSyncService.UnexpectedFault> ex)
            {
                strError = string.Format("MyJaltaLio MyJaltaLioSync Service call failed: {0}\nMessage: {1}", ex.Reason, ex.Detail.Message);
            }
            catch (MessageSecurityException ex)
            {
                strError = string.Format("A security error happened. It is possible your computer's date and time is out of sync or the provided Username and Password for JaltaLio Cloud is incorrect. Please contact JaltaLio for assistance. \n\nMessage: {0}", ex.Message);
            }
            catch (Exception ex)
            {
                strError = string.Format("Unexpected error: {0}\nMessage: {1}", ex.GetType().Name, ex.Message);
            }

            if (strError.Length > 0)
            {
                throw new Exception(strError);
            }

            return bRetVal;
        }

        #region JaltaLioCloud
        /// <summary>
        /// Fetches the portal's online information for a local patient id. The portal practice id
        /// comes from the MyJaltaLioPracticeId column of the service-type-9 message server row.
        /// With no such row a BadRequestException is thrown inside the try and turned into the
        /// rethrown message like any other failure. On success the service result replaces the
        /// empty object created at the start.
        /// </summary>
        public MyJaltaLioMyJaltaLioSyncService.PatientOnlineInformation GetPatientOnlineInfo(int jaltaLioId)
        {
            MyJaltaLioMyJaltaLioSyncService.PatientOnlineInformation res = new MyJaltaLioMyJaltaLioSyncService.PatientOnlineInformation();

            string strError = "";

            int nMyJaltaLioPracticeId = 0;
            try
            {
                var dataRow = Client.HL7MessageServers.GetByServiceType(9 /* MyJaltaLio real-time online appointment updates - Sync to MyJaltaLio */);
                if (dataRow != null)
                {
                    nMyJaltaLioPracticeId = Convert.ToInt32(dataRow["MyJaltaLioPracticeId"]);
                }
                else
                {
                    throw new BadRequestException("InvalidId", "Could not find message server configuration.");
                }

                using (MyJaltaLioMyJaltaLioSyncServiceClient myJaltaLioService = GetMyJaltaLioMyJaltaLioSyncServiceClient())
                {
                    res = myJaltaLioService.GetPatientOnlineInformation(nMyJaltaLioPracticeId, jaltaLioId);
                }
            }
            catch (EndpointNotFoundException)
            {
                strError = "The following services cannot be reached. Please check your network connection. If the problem persists, contact JaltaLio Support at 1-800-555-0100 x2" + Environment.NewLine + "MyJaltaLio MyJaltaLioSync Service";
            }
            catch (FaultException<MyJaltaLioMyJaltaLioSyncService.ArgumentFault> ex)
            {
                strError = string.Format("MyJaltaLio MyJaltaLioSync Service call failed: {0}\nMessage: {1}", ex.Reason, ex.Detail.Message);
            }
            catch (FaultException<MyJaltaLioMyJaltaLioSyncService.UnexpectedFault> ex)
            {
                strError = string.Format("MyJaltaLio MyJaltaLioSync Service call failed: {0}\nMessage: {1}", ex.Reason, ex.Detail.Message);
            }
            catch (MessageSecurityException ex)
            {
                strError = string.Format("A security error happened. It is possible your computer's date and time is out of sync or the provided Username and Password for JaltaLio Cloud is incorrect. Please contact JaltaLio for assistance. \n\nMessage: {0}", ex.Message);
            }
            catch (Exception ex)
            {
                strError = string.Format("Unexpected error: {0}\nMessage: {1}", ex.GetType().Name, ex.Message);
            }

            if (strError.Length > 0)
            {
                throw new Exception(strError);
            }

            return res;
        }

        /// <summary>
        /// Asks the sync service to reset the portal password of a local patient id, finding the
        /// practice id the same way as GetPatientOnlineInfo, and returns the service's boolean. Any
        /// failure, including a missing message server row, is rethrown as one Exception with
        /// formatted text.
        /// </summary>
        public bool SendPasswordReset(int jaltaLioId)
        {
            bool res = false;

            string strError = "";

            int nMyJaltaLioPracticeId = 0;
            try
            {
                var dataRow = Client.HL7MessageServers.GetByServiceType(9 /* MyJaltaLio real-time online appointment updates - Sync to MyJaltaLio */);
                if (dataRow != null)
                {
                    nMyJaltaLioPracticeId = Convert.ToInt32(dataRow["MyJaltaLioPracticeId"]);
                }
                else
                {
                    throw new BadRequestException("InvalidId", "Could not find message server configuration.");
                }

                using (MyJaltaLioMyJaltaLioSyncServiceClient myJaltaLioService = GetMyJaltaLioMyJaltaLioSyncServiceClient())
                {
                    res = myJaltaLioService.ResetPatientPassword(nMyJaltaLioPracticeId, jaltaLioId);
                }
            }
            catch (EndpointNotFoundException)
            {
                strError = "The following services cannot be reached. Please check your network connection. If the problem persists, contact JaltaLio Support at 1-800-555-0100 x2" + Environment.NewLine + "MyJaltaLio MyJaltaLioSync Service";
            }
            catch (FaultException<MyJaltaLioMyJaltaLioSyncService.ArgumentFault> ex)
            {
                strError = string.Format("MyJaltaLio MyJaltaLioSync Service call failed: {0}\nMessage: {1}", ex.Reason, ex.Detail.Message);
            }
            catch (FaultException<MyJaltaLioMyJaltaLioSyncService.UnexpectedFault> ex)
            {
                strError = string.Format("MyJaltaLio MyJaltaLioSync Service call failed: {0}\nMessage: {1}", ex.Reason, ex.Detail.Message);
            }
            catch (MessageSecurityException ex)
            {
                strError = string.Format("A security error happened. It is possible your computer's date and time is out of sync or the provided Username and Password for JaltaLio Cloud is incorrect. Please contact JaltaLio for assistance. \n\nMessage: {0}", ex.Message);
            }
            catch (Exception ex)
            {
                strError = string.Format("Unexpected error: {0}\nMessage: {1}", ex.GetType().Name, ex.Message);
            }

            if (strError.Length > 0)
            {
                throw new Exception(strError);
            }

            return res;
        }
        #endregion
    }
}
