/*
 * Reads and writes patient data for an integration keyed by a third-party id. Reads run SQL or
 * Client helpers and pass the resulting DataRow or DataTable to private converters, which build
 * Practice, PatientOut and PatientAppointmentOut objects and return null for a missing row. Writes
 * go through UpdatePatient. GetPatientId first resolves or creates the patient and records its
 * external id mapping. Then name, personal info, present address and referral source are written,
 * and finally a created or edited trigger fires depending on whether a patient was inserted.
 */
using MySql.Data.MySqlClient;
using JaltaLio.DataAccess.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public class PNIntegrations : DataAccessObject, IPNIntegrations
    {
        public DataAccess.Practice GetPractice(string membershipUserName, string practiceName)
        {
            // Returns null when no practice row matches, because ToPractice passes a null row
            // through.
            var practiceDataRow = Client.Practices.GetByMembershipUserNameOrCloudPracticeId(membershipUserName, practiceName);
            return ToPractice(practiceDataRow);
        }

        public int GetMaxPatientId(string membershipUserName)
        {
            // The maximum covers every row of patients, with no filter on deleted patients.
            string selectSql = "SELECT MAX(PatientId) FROM patients";
            return Client.GetValue<int>(selectSql);
        }


        public List<PatientOut> GetPatients(string membershipUserName, string thirdPartyId, int startPatientId, int endPatientId)
        {
            // The third-party id sits in the join condition rather than the WHERE clause, so a
            // patient with no mapping for that third party is still returned, with ExternalId
            // NULL. Deleted patients (DeletedUserId not 0) are skipped. Both ends of the id range
            // are inclusive, so 100 to 199 reads up to 100 patients, in id order.
            var selectSql = @"
                SELECT
                    Patients.PatientId,
                    PNIntegrationsPatients.ExternalId,
                    Patients.FirstName,
                    PatientPersonalInfo.MiddleInitial,
                    Patients.LastName,
                    Patients.DOB,
                    PatientPersonalInfo.Sex,
                    PatientPersonalInfo.Email,
                    PatientPresentAddress.Cell,
                    PatientPresentAddress.Address,
                    PatientPresentAddress.Apt,
                    PatientPresentAddress.City,
                    PatientPresentAddress.State,
                    PatientPresentAddress.Zip,
                    PatientPresentAddress.Zip4,
                    RefSource.Label AS RefSource,
                    RefSource.RefSourceType AS RefSourceType,
                    PatientPersonalInfo.RefSourceDetail                    
                FROM Patients
                    LEFT JOIN PatientPersonalInfo ON (Patients.PatientId = PatientPersonalInfo.PatientId)
                    LEFT JOIN PatientPresentAddress ON (Patients.PatientId = PatientPresentAddress.PatientId)
                    LEFT JOIN PNIntegrationsPatients ON (Patients.PatientId = PNIntegrationsPatients.PatientId AND ThirdPartyId = ?thirdPartyId)
                    LEFT JOIN RefSource ON (PatientPersonalInfo.RefSourceId = RefSource.RefSourceId)
                WHERE Patients.DeletedUserId = 0
                    AND Patients.PatientId BETWEEN ?startPatientId AND ?endPatientId
                ORDER BY Patients.PatientId
                ";

            var selectParameters = new Dictionary<string, object>
            {
                { "?thirdPartyId", thirdPartyId },
                { "?startPatientId", startPatientId },
                { "?endPatientId", endPatientId },
            };

            var patientDataTable = Client.GetDataTable(selectSql, selectParameters); ;
            // An empty result gives an empty list, not null.
            return ToPatientOutList(patientDataTable);
        }

        public PatientOut GetPatient(string membershipUserName, string thirdPartyId, int patientId)
        {
            // Same columns and joins as GetPatients, but it selects one id and has no
            // DeletedUserId filter, so a deleted patient is still returned.
            var selectSql = @"
                SELECT
                    Patients.PatientId,
                    PNIntegrationsPatients.ExternalId,
                    Patients.FirstName,
                    PatientPersonalInfo.MiddleInitial,
                    Patients.LastName,
                    Patients.DOB,
                    PatientPersonalInfo.Sex,
                    PatientPersonalInfo.Email,
                    PatientPresentAddress.Cell,
                    PatientPresentAddress.Address,
                    PatientPresentAddress.Apt,
                    PatientPresentAddress.City,
                    PatientPresentAddress.State,
                    PatientPresentAddress.Zip,
                    PatientPresentAddress.Zip4,
                    RefSource.Label AS RefSource,
                    RefSource.RefSourceType AS RefSourceType,
                    PatientPersonalInfo.RefSourceDetail
                FROM Patients
                    LEFT JOIN PatientPersonalInfo ON (Patients.PatientId = PatientPersonalInfo.PatientId)
                    LEFT JOIN PatientPresentAddress ON (Patients.PatientId = PatientPresentAddress.PatientId)
                    LEFT JOIN PNIntegrationsPatients ON (Patients.PatientId = PNIntegrationsPatients.PatientId AND ThirdPartyId = ?thirdPartyId)
                    LEFT JOIN RefSource ON (PatientPersonalInfo.RefSourceId = RefSource.RefSourceId)
                WHERE Patients.PatientId = ?patientId
                ";

            var selectParameters = new Dictionary<string, object>
            {
                { "?patientId", patientId },
                { "?thirdPartyId", thirdPartyId },
            };

            var patientDataRow = Client.GetDataRow(selectSql, selectParameters); ;
            // ToPatientOut returns null when no row came back.
            return ToPatientOut(patientDataRow);
        }

        public PatientAppointmentOut GetPatientAppoinment(int appointmentId)
        {
            // The left join keeps appointments whose EventTypeId has no EventType row; ApptType is
            // then NULL and ToAppointmentOut leaves SubType empty.
            var selectSql = @"
                SELECT
                    PatientAppointments.ApptId,
                    EventType.ApptType,
                    PatientAppointments.ConfirmedUserId,
                    PatientAppointments.CheckedIn,
                    PatientAppointments.CheckedOut,
                    PatientAppointments.NoShow,
                    PatientAppointments.Cancelled,
                    PatientAppointments.DeletedUserId
                FROM PatientAppointments
                    LEFT JOIN EventType ON PatientAppointments.EventTypeId = EventType.EventTypeId
                WHERE PatientAppointments.ApptId = ?appointmentId
                ";

            var selectParameters = new Dictionary<string, object>
            {
                { "?appointmentId", appointmentId },
            };

            var appointmentDataRow = Client.GetDataRow(selectSql, selectParameters); ;
            return ToAppointmentOut(appointmentDataRow);
        }

        public PatientOut GetPatientAppoinment(string membershipUserName, string thirdPartyId, int patientId, int appointmentId)
        {
            var patientOut = GetPatient(membershipUserName, thirdPartyId, patientId);
            // The appointment is looked up by appointmentId alone and attached to whatever patient
            // GetPatient returned.
            patientOut.Appointment = GetPatientAppoinment(appointmentId);
            return patientOut;
        }


        #region ConvertDataRow

        private DataAccess.Practice ToPractice(DataRow dataRow)
        {
            if (dataRow == null)
                return null;

            // Disabled goes through Convert.ToBoolean, so a numeric column maps 0 to false and any
            // other value to true.
            return new DataAccess.Practice
            {
                MembershipUserName = Convert.ToString(dataRow["MembershipUserName"]),
                CloudPracticeId = Convert.ToString(dataRow["CloudPracticeId"]),
                Disabled = Convert.ToBoolean(dataRow["Disabled"]),
            };
        }

        private PatientOut ToPatientOut(DataRow dataRow)
        {
            if (dataRow == null)
                return null;

            // NULL text columns become empty strings through Convert.ToString. MiddleInitial is
            // stored in MiddleName.
            var output = new PatientOut();
            output.PatientId = Convert.ToInt32(dataRow["PatientId"]);
            output.ExternalId = Convert.ToString(dataRow["ExternalId"]);
            output.FirstName = Convert.ToString(dataRow["FirstName"]);
            output.LastName = Convert.ToString(dataRow["LastName"]);
            output.MiddleName = Convert.ToString(dataRow["MiddleInitial"]);
            output.DateOfBirth = Convert.ToDateTime(dataRow["DOB"]);
            output.Sex = Convert.ToString(dataRow["Sex"]);
            output.Email = Convert.ToString(dataRow["Email"]);
            output.CellPhone = Convert.ToString(dataRow["Cell"]);

            // Address Info
            output.Address = new PatientAddressOut();
            // The address object is always created, even when the patient has no present-address
            // row; its fields are then empty strings.
            output.Address.Address = Convert.ToString(dataRow["Address"]);
            output.Address.Apt = Convert.ToString(dataRow["Apt"]);
            output.Address.City = Convert.ToString(dataRow["City"]);
            output.Address.State = Convert.ToString(dataRow["State"]);
            output.Address.Zip = Convert.ToString(dataRow["Zip"]);
            output.Address.Zip4 = Convert.ToString(dataRow["Zip4"]);


            // Referral Source
            if (dataRow["RefSource"] != DBNull.Value)
            {
                // A referral source is attached only when the joined RefSource label is not NULL;
                // otherwise ReferralSource stays unset.
                output.ReferralSource = new PatientReferralSourceOut();
                output.ReferralSource.Name = Convert.ToString(dataRow["RefSource"]);
                var refSourceType = Convert.ToInt32(dataRow["RefSourceType"]);

                // Maps the numeric type code to a display label. A code outside 0 to 5 leaves Type
                // unset.
                switch (refSourceType)
                {
                    case 0:
                        output.ReferralSource.Type = "Free Text";
                        break;
                    case 1:
                        output.ReferralSource.Type = "Patient";
                        break;
                    case 2:
                        output.ReferralSource.Type = "Other Provider";
                        break;
                    case 3:
                        output.ReferralSource.Type = "Insurance";
                        break;
                    case 4:
                        output.ReferralSource.Type = "Item List / Free Text";
                        break;
                    case 5:
                        output.ReferralSource.Type = "Item List Only";
                        break;
                }

                // Detail is copied only for the free-text and item-list types (0, 4, 5), and only
                // when it is not NULL. For Patient, Other Provider or Insurance sources it stays
                // unset.
                switch (refSourceType)
                {
                    // If Free Text Referral or Item List Type
                    case 0:
                    case 4:
                    case 5:
                        if (dataRow["RefSourceDetail"] != DBNull.Value)
                        {
                            output.ReferralSource.Detail = Convert.ToString(dataRow["RefSourceDetail"]);
                        }
                        break;
                }
            }




            return output;
        }

        private List<PatientOut> ToPatientOutList(DataTable dataTable)
        {
            var returnList = new List<PatientOut>();
            // Builds one PatientOut per row, in table order, which GetPatients sorts by PatientId.
            foreach (DataRow dataRow in dataTable.Rows)
            {
                var patientOut = ToPatientOut(dataRow);
                returnList.Add(patientOut);
            }
            return returnList;
        }

        private PatientAppointmentOut ToAppointmentOut(DataRow dataRow)
        {
            if (dataRow == null)
                return null;

            var output = new PatientAppointmentOut();
            // Flags are checked in a fixed priority and the first true one wins: deleted,
            // cancelled, no-show, checked out, checked in, confirmed, else Scheduled. A row that
            // is both cancelled and checked in reports Cancelled. DeletedUserId and
            // ConfirmedUserId are user ids read as booleans, so any non-zero id counts as set.
            output.Status = "Scheduled";
            if (Convert.ToBoolean(dataRow["DeletedUserId"]))
                output.Status = "Deleted";
            else if (Convert.ToBoolean(dataRow["Cancelled"]))
                output.Status = "Cancelled";
            else if (Convert.ToBoolean(dataRow["NoShow"]))
                output.Status = "NoShow";
            else if (Convert.ToBoolean(dataRow["CheckedOut"]))
                output.Status = "CheckedOut";
            else if (Convert.ToBoolean(dataRow["CheckedIn"]))
                output.Status = "CheckedIn";
            else if (Convert.ToBoolean(dataRow["ConfirmedUserId"]))
                output.Status = "Confirmed";

            // SubType stays empty for a NULL ApptType or for any code other than 0, 1 or 2.
            output.SubType = "";
            if (dataRow["ApptType"] != DBNull.Value)
            {
                if (Convert.ToInt32(dataRow["ApptType"]) == 0)
                    output.SubType = "Appointment";
                else if (Convert.ToInt32(dataRow["ApptType"]) == 1)
                    output.SubType = "Procedure";
                else if (Convert.ToInt32(dataRow["ApptType"]) == 2)
                    output.SubType = "Office";
            }
            return output;
        }

        #endregion



        public void UpdatePatient(string membershipUserName, string thirdPartyId, PatientIn patient)
        {
            int patientId;
            bool created;

            // GetPatientId may already insert a new patient and its external id mapping before any
            // field is written; created records which case happened.
            patientId = GetPatientId(thirdPartyId, patient, out created);
            Client.Patients.Update(patientId, patient.LastName, patient.FirstName, patient.DateOfBirth);
            Client.PatientPersonalInfo.UpdateMiddleInitialSexEmail(patientId, patient.MiddleName, patient.Sex, patient.Email);
            this.UpdatePatientAddress(patientId, patient);
            this.UpdatePatientRefSource(patientId, patient);

            // The created flag picks the trigger, so a newly inserted patient fires PatientCreated
            // only after all its fields have been written.
            if (created)
                Client.Triggers.PatientCreated(patientId);
            else
                Client.Triggers.PatientEdited(patientId, false);

        }

        public void UpdatePatientAddress(int patientId, PatientIn patient)
        {
            // Missing address parts become empty strings, so a request without an address writes
            // blanks over the stored city, state, zip and cell phone.
            var address = patient.Address?.Address ?? "";
            var apt = patient.Address?.Apt ?? "";
            var city = patient.Address?.City ?? "";
            var state = patient.Address?.State ?? "";
            var zipCode = patient.Address?.Zip ?? "";
            var zip4 = patient.Address?.Zip4 ?? "";
            var cellPhone = patient.CellPhone ?? "";

            // Get current present address from DB.
            var currentPresentAddressDataRow = Client.PatientPresentAddress.GetByPatientId(patientId, false);
            // The current address and apt stay empty when the patient has no present-address row,
            // which turns off the apt carry-over below.
            var currentAddress = "";
            var currentAptNumber = "";
            if (currentPresentAddressDataRow != null)
            {
                currentAddress = Convert.ToString(currentPresentAddressDataRow["Address"]);
                currentAptNumber = Convert.ToString(currentPresentAddressDataRow["Apt"]);
            }

            // Fix "Apt" issue. If address is not changed and apt is not filled to the request, fill it from db data to prevent the apt being cleared.
            if (!string.IsNullOrEmpty(currentAddress) && currentAddress == address && string.IsNullOrEmpty(apt))
            {
                // Example: the stored address is '12 Main St' with apt '4B', and a request sends
                // the same address with no apt, so '4B' is kept. If the request's address differs,
                // or no address is stored, a blank apt is written as blank.
                apt = currentAptNumber;
            }

            // Update Address
            Client.PatientPresentAddress.Update(patientId, address, apt, city, state, zipCode, zip4, cellPhone);
        }

        public void UpdatePatientRefSource(int patientId, PatientIn patient)
        {
            // Nothing changes when the request has no referral source name or uses the
            // integration's own label.
            var refSourceName = patient.ReferralSource?.Name;
            var inputRefSourceDetail = patient.ReferralSource?.Detail;

            // Check input refSource name.
            if (string.IsNullOrEmpty(refSourceName))
                return;

            // Exclude Ref and refDetail from integration to prevent creating new ref source
            if (refSourceName == "JaltaLio Integration")
                return;


            // Get current ref source info.
            var currRefSourceId = 0;
            // Current values default to 0 and an empty detail when the patient has no referral
            // record. The comparison below uses them to decide whether the incoming source is the
            // patient's current one.
            var currRefSourceObjId = 0;
            var currentRefSourceDetail = "";
            var patientRefSourceRecord = Client.PatientPersonalInfo.GetReferralSourceByPatientId(patientId);
            if (patientRefSourceRecord != null)
            {
                currRefSourceId = Convert.ToInt32(patientRefSourceRecord["RefSourceId"]);
                var currRefSourceType = Convert.ToInt32(patientRefSourceRecord["RefSourceType"]);
                currRefSourceObjId = Convert.ToInt32(patientRefSourceRecord["RefSourceObjId"]);
                currentRefSourceDetail = Convert.ToString(patientRefSourceRecord["RefSourceDetail"]);
            }


            // Find input ref source info from db by name
            var refSourceId = Client.RefSource.GetIdByLabel(refSourceName);

            // Process input ref source info for the currently same ref source case.
            var refSourceType = 5/*Item List Only*/;
            // The incoming source is looked up by its label. Type defaults to 5 (Item List Only),
            // which is the type given to a source created here. Object id defaults to 0 and detail
            // to the patient's current detail, and these defaults are what get saved for a source
            // of type 1, 2 or 3 that arrives with a detail.
            var refSourceObjId = 0;
            var refSourceDetail = currentRefSourceDetail;

            // If doesn't not exist, create with 'Item List Only' type
            if (refSourceId <= 0)
            {
                // An id of zero or less means the label was not found, so a new source is inserted
                // under the incoming name with type 5.
                refSourceId = Client.RefSource.Insert(refSourceName, refSourceName, refSourceType, false);
            }
            else
            {
                // For an existing source, its stored type drives the detail handling below.
                refSourceType = Client.RefSource.GetTypeById(refSourceId);
            }
                        
            // If ref detail is empty, set it to Free Text value
            if (string.IsNullOrEmpty(inputRefSourceDetail) || inputRefSourceDetail == "Not Applicable")
            {
                // If same ref source doesn't exist, use empty value. If ref source is the currently same, use the curreut value.
                if (refSourceId != currRefSourceId)
                {
                    // An empty detail or 'Not Applicable' clears both detail and item when the
                    // source differs from the current one. When the source is unchanged, the
                    // current detail and item are kept.
                    refSourceObjId = 0;
                    refSourceDetail = "";
                }
                else
                {
                    refSourceObjId = currRefSourceObjId;
                    refSourceDetail = currentRefSourceDetail;
                }
            }
            else
            {
                // Text Ref source type
                if (refSourceType == 0/*Free Text*/)
                {
                    // A free-text source stores the incoming detail as plain text, with no item
                    // id.
                    refSourceObjId = 0;
                    refSourceDetail = inputRefSourceDetail;
                }
                // Item List Type
                else if (refSourceType == 4/*Item List / Free Text*/ || refSourceType == 5/*Item List Only*/)
                {
                    // For item-list types the detail names an item of this source. A missing item
                    // is inserted, so the same detail sent twice reuses the item created the first
                    // time. UpdateRefSource then writes source id, detail and item id together.
                    refSourceObjId = Client.RefSourceItems.GetIdByRefSourceIdAndItemName(refSourceId, inputRefSourceDetail);
                    if (refSourceObjId <= 0)
                        refSourceObjId = Client.RefSourceItems.Insert(refSourceId, inputRefSourceDetail, 0, false, 0, "");
                    refSourceDetail = inputRefSourceDetail;
                }
            }

            // Update Ref Source
            Client.PatientPersonalInfo.UpdateRefSource(patientId, refSourceId, refSourceDetail, refSourceObjId);
        }


        #region private method

        /// <summary>
        /// Resolution order: the mapped external id, then the given PatientId, then name plus DOB,
        /// then name only when the DOB is unknown, and finally insert. The first positive id wins.
        /// </summary>
        private int GetPatientId(string thirdPartyId, PatientIn patient, out bool created)
        {

            // mappingExternalId marks that the external id was already mapped, which stops a
            // second mapping from being inserted at the end.
            var patientId = 0;
            var mappingExternalId = false;
            if (!string.IsNullOrEmpty(patient.ExternalId))
            {
                patientId = Client.PNIntegrationsPatients.GetPatientId(thirdPartyId, patient.ExternalId);
                // An external id already mapped to one patient, while the request names another,
                // is rejected rather than remapped. For example, a mapping to 57 with PatientId 60
                // throws.
                if (patientId > 0 && patient.PatientId > 0 && patientId != patient.PatientId)
                {
                    throw new Exception(string.Format("Patient with ExternalId {0}-{1} is already mapped to PatientId {2} not {3}",
                        thirdPartyId, patient.ExternalId, patientId, patient.PatientId));
                }

                if (patientId > 0)
                {
                    mappingExternalId = true;
                }
            }

            // An explicit PatientId is used only when the external id gave no match, and it must
            // name an existing patient or the call throws.
            if (patientId <= 0 && patient.PatientId > 0)
            {
                patientId = patient.PatientId;
                if (!Client.Patients.Exists(patientId))
                {
                    throw new Exception(string.Format("Patient with PatientId {0} not exists", patientId));
                }
            }

            if (patientId <= 0 && !string.IsNullOrEmpty(patient.LastName) && !string.IsNullOrEmpty(patient.FirstName))
            {
                // A year of 1900 or earlier, including an unset DateTime (year 1), counts as no
                // known DOB. This lookup is then skipped and the name-only one below applies
                // instead.
                if (patient.DateOfBirth.Year > 1900)
                {
                    patientId = Client.PNIntegrationsPatients.GetIdByLastNameAndFirstNameAndDob(thirdPartyId, patient.LastName, patient.FirstName, patient.DateOfBirth);
                }
            }

            // The name-only fallback is for a patient sent without a known DOB; one with a DOB that
            // matched nobody is a new patient, not another patient of the same name.
            if (patientId <= 0 && patient.DateOfBirth.Year <= 1900 && !string.IsNullOrEmpty(patient.LastName) && !string.IsNullOrEmpty(patient.FirstName))
            {
                patientId = Client.PNIntegrationsPatients.GetIdByLastNameAndFirstName(thirdPartyId, patient.LastName, patient.FirstName);
            }

            if (patientId <= 0)
            {
                var globalSettings = Client.GlobalSettings.GetById();
                // Reached when every lookup failed, including when a name part is empty. The two
                // global settings flags are passed through to Insert.
                patientId = Client.Patients.Insert(patient.LastName, patient.FirstName, patient.DateOfBirth,
                    Convert.ToBoolean(globalSettings["ChartIdBasedInternalId"]), Convert.ToBoolean(globalSettings["PatientNumberBasedInternalId"]));
                created = true;
            }
            else
            {
                created = false;
            }

            // Map ExternalId
            if (!string.IsNullOrEmpty(patient.ExternalId) && !mappingExternalId)
            {
                // A mapping is added for a patient found by PatientId or by name, or just
                // inserted. Example: external id 'A1' is unmapped, no PatientId is given, and name
                // plus DOB match patient 57, so 57 is returned with created false and 'A1' is
                // mapped to 57.
                Client.PNIntegrationsPatients.Insert(patientId, thirdPartyId, patient.ExternalId);
            }

            return patientId;
        }

        #endregion
    }
}
