/*
 * Builds outgoing HL7 messages for the DravaRen interface from practice events, and files the
 * patients and documents DravaRen sends back. Each public trigger handler reads the DataSet loaded
 * for its trigger and assembles a typed message from the shared helpers header, eventInfo,
 * patient, proceduresOfInterest and records. It then serializes the message and passes the text to
 * Client.HL7.CreateMessage. Every value is read through HL7.getValue with index 0, so the data set
 * must carry the named tables for the trigger. On the incoming side, PatientReceived and
 * DocumentReceived both resolve the patient through GetPatientId: PatientReceived falls back to a
 * name and birth date match and then to an insert, while DocumentReceived throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JaltaLio.HL7.DravaRen.Outgoing;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// The DravaRen interface: patients, appointments, master files and paid bills go out as HL7
    /// messages built like the TouchMD ones (HL7TouchMD), from the data sets HL7 loads for the
    /// trigger; patients and documents DravaRen sends are filed in the practice.
    /// </summary>
    public class HL7DravaRen : DataAccessObject
    {
        /// <summary>
        /// The bool decides whether the procedures-of-interest block is attached: create, edit and
        /// undelete send it, delete (A23) sends the patient without it. Create and undelete share
        /// A04, so a receiver cannot tell them apart by event type.
        /// </summary>
        public void PatientCreated(HL7.Config config, DataSet dataSet) { patientProcessed(config, dataSet, "A04", true); }
        public void PatientEdited(HL7.Config config, DataSet dataSet) { patientProcessed(config, dataSet, "A08", true); }
        public void PatientDeleted(HL7.Config config, DataSet dataSet) { patientProcessed(config, dataSet, "A23", false); }
        public void PatientUndeleted(HL7.Config config, DataSet dataSet) { patientProcessed(config, dataSet, "A04", true); }

        /// <summary>
        /// Every appointment trigger goes through appointmentProcessed and differs only in the
        /// event code. Created, edited, confirmed and clear-confirm all send A14, so the state a
        /// receiver sees comes from the appointment dates in the message, not from the event type.
        /// </summary>
        public void AppointmentCreated(HL7.Config config, DataSet dataSet) { appointmentProcessed(config, dataSet, "A14"); }
        public void AppointmentEdited(HL7.Config config, DataSet dataSet) { appointmentProcessed(config, dataSet, "A14"); }
        /// <summary>
        /// Delete, undelete, cancel, no-show and each of their clears all send A11.
        /// </summary>
        public void AppointmentDeleted(HL7.Config config, DataSet dataSet) { appointmentProcessed(config, dataSet, "A11"); }
        public void AppointmentUndeleted(HL7.Config config, DataSet dataSet) { appointmentProcessed(config, dataSet, "A11"); }
        public void AppointmentConfirmed(HL7.Config config, DataSet dataSet) { appointmentProcessed(config, dataSet, "A14"); }
        public void AppointmentClearConfirm(HL7.Config config, DataSet dataSet) { appointmentProcessed(config, dataSet, "A14"); }
        /// <summary>
        /// Setting and clearing check-in both send A01. The check-in date in the message is filled
        /// only while the appointment's checked-in flag reads true.
        /// </summary>
        public void AppointmentCheckedIn(HL7.Config config, DataSet dataSet) { appointmentProcessed(config, dataSet, "A01"); }
        public void AppointmentClearCheckedIn(HL7.Config config, DataSet dataSet) { appointmentProcessed(config, dataSet, "A01"); }
        /// <summary>
        /// Setting and clearing check-out both send A03. The check-out date depends on the
        /// checked-out flag in the same way.
        /// </summary>
        public void AppointmentCheckedOut(HL7.Config config, DataSet dataSet) { appointmentProcessed(config, dataSet, "A03"); }
        public void AppointmentClearCheckedOut(HL7.Config config, DataSet dataSet) { appointmentProcessed(config, dataSet, "A03"); }
        public void AppointmentCancelled(HL7.Config config, DataSet dataSet) { appointmentProcessed(config, dataSet, "A11"); }
        public void AppointmentClearCancel(HL7.Config config, DataSet dataSet) { appointmentProcessed(config, dataSet, "A11"); }
        public void AppointmentNoShow(HL7.Config config, DataSet dataSet) { appointmentProcessed(config, dataSet, "A11"); }
        public void AppointmentClearNoShow(HL7.Config config, DataSet dataSet) { appointmentProcessed(config, dataSet, "A11"); }

        /// <summary>
        /// The practice's lists, one master file each, as for TouchMD.
        /// </summary>
        public void MasterFileEdited(HL7.Config config, DataSet dataSet, int nTriggerId)
        {
            // The trigger's creation time is stamped on every master file. It is read from the
            // same Triggers column that header() uses for the message timestamp.
            DateTime? dtCreated = HL7.getDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0));
            // Each entry is { master file id, master file name, data set table }. The third
            // element is also the key into records()' column map. A table missing from the data
            // set yields no records, but a table that is present with no entry in that map throws
            // KeyNotFoundException.
            var lists = new[]
            {
                new[] { "OMB", "Appointment Type", "eventtype" }, new[] { "OME", "Procedure of Interest", "ProcedureCategories" },
                new[] { "PRA", "Provider", "providers" }, new[] { "OMD", "Referring Providers", "referringdoctors" },
                new[] { "LOC", "Service Facilities", "servicefacilities" }, new[] { "OMS", "Race", "races" },
                new[] { "OML", "Language", "patientlanguages" }, new[] { "OMM", "Marital Status", "MaritalStatus" },
                new[] { "OMF", "Ethnicity", "Ethnics" }, new[] { "OMR", "Referral Source", "refsource" }
            };
            // One M13 message carries all ten lists, in the order above, each with an empty
            // MasterFileEntry.
            var message = new MasterFileMessage
            {
                Header = header(config, dataSet, "MFN", "M13"),
                MasterFile = lists.Select(list => new MasterFileInfo
                {
                    MasterFileId = list[0],
                    MasterFileName = list[1],
                    MessageDate = dtCreated,
                    MasterFileEntry = new MasterFileEntryInfo(),
                    MasterFileRecords = records(dataSet, list[2])
                }).ToList()
            };
            // The whole message is serialized once and handed on as a single text.
            Client.HL7.CreateMessage(message.Serialize());
        }

        /// <summary>
        /// The patient with the charge lines of the paid bill and the bill's provider.
        /// </summary>
        public void PatientBillPaid(HL7.Config config, DataSet dataSet)
        {
            // SeqId is taken from Count + 1 before each Add, so charge rows are numbered "1", "2",
            // "3" in table order.
            var lstCharges = new List<ChargeDetailInfo>();
            DataTable dtCharges = dataSet.Tables["PatientChargeDetail"];
            // Without a PatientChargeDetail table the DFT message is still sent, with an empty
            // ChargeDetails list.
            if (dtCharges != null)
            {
                foreach (DataRow row in dtCharges.Rows)
                {
                    lstCharges.Add(new ChargeDetailInfo
                    {
                        SeqId = (lstCharges.Count + 1).ToString(),
                        ChargeId = Convert.ToString(row["Patientchargedetailid"]),
                        ChargeDate = HL7.getNullableDateTime(row["ReceivedDate"]),
                        ChargeAmount = Convert.ToDouble(row["Totalamount"]).ToString("0.00"),
                        ProviderNPI = HL7.getString(HL7.getValue(dataSet, "providers", "npi", 0)),
                        ProviderLastName = HL7.getString(HL7.getValue(dataSet, "providers", "lastname", 0)),
                        ProviderFirstName = HL7.getString(HL7.getValue(dataSet, "providers", "firstname", 0)),
                        ProviderMiddleName = HL7.getString(HL7.getValue(dataSet, "providers", "middle", 0))
                    });
                }
            }
            // The bill reuses the same patient block as the ADT messages, with a P03 header and
            // event.
            var message = new PatientBillPaidMessage
            {
                Header = header(config, dataSet, "DFT", "P03"),
                Event = eventInfo(dataSet, "P03"),
                Patient = patient(dataSet),
                ChargeDetails = lstCharges
            };
            Client.HL7.CreateMessage(message.Serialize());
        }

        /// <summary>
        /// Files a patient DravaRen sends: found by the ids it carries (see GetPatientId) or by
        /// name and birth date, else created; the names, dates and address are then taken from the
        /// message where it gives them.
        /// </summary>
        public void PatientReceived(HL7.Config config, JaltaLio.HL7.DravaRen.Incoming.PatientMessage messageData, out int nPatientId)
        {
            var p = messageData.Patient;
            // 1900-01-01 stands for "no death date" in the rest of this method. It drives the
            // death-date flag on update and is the value stored for a new patient.
            DateTime dtDeathDate = new DateTime(1900, 1, 1);
            // A date is taken only when the indicator is set and the text has at least 8
            // characters. Only the first 8 are parsed, so a value with a time part is cut to its
            // date. ParseExact throws FormatException when those 8 characters are not a valid
            // yyyyMMdd date.
            if (p.DeathDateIndicator && (p.DeathDate ?? "").Length >= 8)
            {
                dtDeathDate = DateTime.ParseExact(p.DeathDate.Substring(0, 8), "yyyyMMdd", null);
            }

            // Null ids become "" so GetPatientId skips that lookup instead of failing on Length.
            nPatientId = GetPatientId(p.InternalId ?? "", p.ExternalId ?? "");
            if (nPatientId < 1)
            {
                // Reached only when neither id matched; GetPatientId returns 0 in that case.
                nPatientId = Client.Patients.GetIdByLastNameAndFirstNameAndDob(p.LastName, p.FirstName, p.DateOfBirth);
            }
            if (nPatientId < 1)
            {
                // With no settings row, both numbering flags passed to Insert are false. The new
                // patient is recorded under the DravaRen user.
                DataRow drGlobalSettings = Client.GlobalSettings.GetById();
                nPatientId = Client.Patients.Insert(p.LastName, p.FirstName, p.DateOfBirth,
                    drGlobalSettings != null && Convert.ToBoolean(drGlobalSettings["ChartIdBasedInternalId"]),
                    drGlobalSettings != null && Convert.ToBoolean(drGlobalSettings["PatientNumberBasedInternalId"]),
                    Client.Users.GetIdForDravaRen());
                // Runs for every new patient, so the 1900 placeholder is written when the message
                // has no death date.
                Client.Patients.UpdateDeathDate(nPatientId, dtDeathDate);
            }
            else
            {
                // Only non-empty names, a birth date later than 1900 and a parsed death date are
                // flagged as changed. The first flag is always set. A message with blank fields
                // therefore does not mark those fields.
                bool[] arrFieldChanged = { true, (p.LastName ?? "").Length > 0, (p.FirstName ?? "").Length > 0, p.DateOfBirth.Year > 1900, dtDeathDate.Year > 1900 };
                Client.Patients.UpdateNamesAndDates(nPatientId, p.LastName, p.FirstName, p.DateOfBirth, dtDeathDate, arrFieldChanged, false, null, null, null);
            }

            string strZip = p.Zip ?? "", strZip4 = "";
            // Only a 9-character ZIP is split, into 5 and 4 characters: "123456789" gives zip
            // "12345" and zip4 "6789". Any other length goes whole into zip with an empty zip4.
            if (strZip.Length == 9)
            {
                strZip4 = strZip.Substring(5, 4);
                strZip = strZip.Substring(0, 5);
            }
            string strAddress = p.Address ?? "", strCity = p.City ?? "", strState = p.State ?? "", strHomePhone = p.HomePhone ?? "", strCell = p.Cell ?? "", strCountry = p.Country ?? "";
            // Flags follow the argument order of UpdateChanged. The first and last three are
            // always false; the rest are set only for non-empty values, so address parts missing
            // from the message are not flagged.
            bool[] arrAddressChanged = { false, strAddress.Length > 0, strAddress.Length > 0, strCity.Length > 0, strState.Length > 0, strZip.Length > 0, strZip4.Length > 0,
                strHomePhone.Length > 0, strCell.Length > 0, strCountry.Length > 0, false, false, false };
            Client.PatientPresentAddress.UpdateChanged(nPatientId, strAddress, p.Apt ?? "", strCity, strState, strZip, strZip4, strHomePhone, strCell, strCountry, "", "", 0, arrAddressChanged);
        }

        /// <summary>
        /// Files a document DravaRen sends for a known patient, as TouchMD documents are filed: "IM"
        /// is an image stored as page 1, "PDF" a document file; the last content record holds the
        /// file in base64 and the date is yyyyMMddHHmmss.
        /// </summary>
        public void DocumentReceived(HL7.Config config, JaltaLio.HL7.DravaRen.Incoming.DocumentMessage messageData, out int nPatientId)
        {
            // The content type is upper-cased before comparing, so "im" and "IM" both mean an
            // image.
            string strContentType = (messageData.Document.DocumentContent ?? "").ToUpper();
            bool isImageFile = strContentType == "IM";
            // When no template row comes back, the document type and tab are left as empty
            // strings.
            DataRow drTemplate = Client.DocumentTemplates.GetByTemplateName(isImageFile ? "DravaRen Photo" : strContentType == "PDF" ? "DravaRen Document" : "");
            string strType = drTemplate != null ? Convert.ToString(drTemplate["DocumentType"]) : "";
            string strTab = drTemplate != null ? Convert.ToString(drTemplate["TabValue"]) : "";

            // The date is parsed before the patient check. A DocumentDate that is not exactly 14
            // digits in yyyyMMddHHmmss throws FormatException even for an unknown patient.
            nPatientId = GetPatientId(messageData.Patient.InternalId ?? "", messageData.Patient.ExternalId ?? "");
            DateTime dtDocument = DateTime.ParseExact(messageData.Document.DocumentDate, "yyyyMMddHHmmss", null);
            // Unlike PatientReceived, no patient is created here; an unmatched document is
            // rejected.
            if (nPatientId < 1)
            {
                throw new Exception("The patient was not found");
            }

            // Carriage returns are removed from the name. For example, name "Scan\r" and id "42"
            // give "Scan: DravaRen ID# 42". Null parts become "".
            string strName = String.Format("{0}: DravaRen ID# {1}", (messageData.Document.DocumentName ?? "").Replace("\r", ""), messageData.Document.DocumentDescriptionId ?? "");
            // Only the !isImageFile argument differs between images and PDFs; every other argument
            // is fixed.
            DataRow drDoc = Client.ClinicalDocuments.Insert(nPatientId, strType, strTab, strName, dtDocument, 0, "", 0, 0, 0, 0, false, false, true, !isImageFile, false, 0, null, "", false, Client.Users.GetIdForDravaRen());
            if (drDoc == null)
            {
                throw new Exception("The document was not filed");
            }

            int nDocumentId = Convert.ToInt32(drDoc["CDocumentId"]);
            // An image gets a page 1 row stamped with the server clock and a jpg extension, and
            // the file goes to that page's storage. A PDF goes to the StorageId on the document
            // row itself.
            int nStorageId = isImageFile
                ? Client.ClinicalDocumentsPages.GetPageStorageId(Client.ClinicalDocumentsPages.Insert(nDocumentId, 1, Client.JaltaLioClock.GetServerDateTime(), "jpg"))
                : Convert.ToInt32(drDoc["StorageId"]);
            // Only the last content record is uploaded, so earlier records have no effect. An
            // empty record list makes the index -1 and throws ArgumentOutOfRangeException. Null
            // content decodes to an empty byte array.
            var records = messageData.DocumentContent.DocumentRecord;
            Client.Storage.Upload(nStorageId, Convert.FromBase64String(records[records.Count - 1].DocumentContent ?? ""));

            // The Error column is read only after the upload, so a row that reports an error still
            // has its file stored before the exception is thrown.
            string strError = Convert.ToString(drDoc["Error"]);
            if (strError.Length > 0)
            {
                throw new Exception(strError);
            }
        }

        /// <summary>
        /// The patient by the internal id (the practice's patient id), else by the external id (the
        /// patient number); 0 when neither matches.
        /// </summary>
        public int GetPatientId(string strInternalId, string strExternalId)
        {
            // The internal id must parse as a positive integer. "123" looks up patient 123, while
            // "", "0" or "abc" fall through to the patient number.
            if (int.TryParse(strInternalId, out int nInternalId) && nInternalId > 0)
            {
                DataRow drPatient = Client.Patients.GetByPatientId(nInternalId, false);
                if (drPatient != null) return Convert.ToInt32(drPatient["PatientId"]);
            }
            // Callers pass "" for a missing external id, which skips this lookup.
            if (strExternalId.Length > 0)
            {
                DataRow drPatient = Client.Patients.GetByPatientNumber(strExternalId);
                if (drPatient != null) return Convert.ToInt32(drPatient["PatientId"]);
            }
            // Callers test the result with < 1, so 0 means not found.
            return 0;
        }

        private HeaderInfo header(HL7.Config config, DataSet dataSet, string strMessageType, string strEventType)
        {
            // MessageControl is a new GUID on every call, so no two messages share a control id,
            // even messages built from the same trigger.
            return new HeaderInfo
            {
                SendingApplication = config.DravaRenApplicationId,
                SendingFacilityName = config.DravaRenFacilityId,
                RecevingApplication = config.DravaRenThirdPartyApplicationId,
                RecevingFacility = config.DravaRenThirdPartyFacilityId,
                Timestamp = HL7.getDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0)),
                MessageType = strMessageType,
                EventType = strEventType,
                MessageControl = Guid.NewGuid().ToString()
            };
        }

        /// <summary>
        /// The event timestamp is the same trigger creation time used in the header.
        /// </summary>
        private EventInfo eventInfo(DataSet dataSet, string strEventType)
        {
            return new EventInfo { EventType = strEventType, Timestamp = HL7.getDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0)) };
        }

        /// <summary>
        /// Assembles the patient from Patients, PatientPersonalInfo, PatientPresentAddress,
        /// PatientEmployerAddress and the race, language, marital-status and ethnicity tables. The
        /// contacts are, in order, home phone (PRN), cell (PRS) and email (NET). DeathDateIndicator
        /// is true exactly when a death date was read.
        /// </summary>
        private PatientInfo patient(DataSet dataSet)
        {
            DateTime? dtDeathDate = HL7.getNullableDateTime(HL7.getValue(dataSet, "Patients", "DeathDate", 0));
            return new PatientInfo
            {
                ExternalId = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "patientnumber", 0)),
                InternalId = HL7.getString(HL7.getValue(dataSet, "Patients", "patientid", 0)),
                LastName = HL7.getString(HL7.getValue(dataSet, "Patients", "lastname", 0)),
                FirstName = HL7.getString(HL7.getValue(dataSet, "Patients", "firstname", 0)),
                MiddleName = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "middleinitial", 0)),
                Title = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "title", 0)),
                DateOfBirth = HL7.getNullableDateTime(HL7.getValue(dataSet, "Patients", "dob", 0)),
                Sex = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "sex", 0)),
                RaceCode = HL7.getString(HL7.getValue(dataSet, "races", "raceId", 0)),
                RaceDescription = HL7.getString(HL7.getValue(dataSet, "races", "description", 0)),
                Address = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "address", 0)),
                Apt = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "apt", 0)),
                City = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "city", 0)),
                State = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "state", 0)),
                Zip = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "zip", 0)),
                Zip4 = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "zip4", 0)),
                PatientContact = new List<ContactInfo>
                {
                    new PhoneInfo { Code = "PRN", Type = "PH", CountryCode = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "homephoneintl", 0)), Number = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "homephone", 0)) },
                    new PhoneInfo { Code = "PRS", Type = "CP", CountryCode = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "cellintl", 0)), Number = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "cell", 0)) },
                    new EmailInfo { Code = "NET", Type = "Internet", EmailAddress = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "email", 0)) }
                },
                PatientWorkPhone = new WorkPhoneInfo
                {
                    Code = "WPN",
                    Type = "PH",
                    CountryCode = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "phoneintl", 0)),
                    Number = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "phone", 0)),
                    Extension = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "ext", 0))
                },
                LanguageCode = HL7.getString(HL7.getValue(dataSet, "patientlanguages", "PatientLanguageId", 0)),
                LanguageDescription = HL7.getString(HL7.getValue(dataSet, "patientlanguages", "Language", 0)),
                MaritalStatusCode = HL7.getString(HL7.getValue(dataSet, "MaritalStatus", "MaritalStatusId", 0)),
                MaritalStatusDescription = HL7.getString(HL7.getValue(dataSet, "MaritalStatus", "Name", 0)),
                EthnicGroupCode = HL7.getString(HL7.getValue(dataSet, "Ethnics", "ethnicValue", 0)),
                EthnicGroupDescription = HL7.getString(HL7.getValue(dataSet, "Ethnics", "description", 0)),
                DeathDate = dtDeathDate,
                DeathDateIndicator = dtDeathDate != null
            };
        }

        /// <summary>
        /// Every ProcedureCategories row becomes one procedure, in table order. With no table (or a
        /// null data set) the list is empty, but the block is still returned with its referral
        /// fields filled.
        /// </summary>
        private ProceduresOfInterestInfo proceduresOfInterest(DataSet dataSet)
        {
            var lstProcedures = new List<ProcedureOfInterestInfo>();
            DataTable dtProcedures = dataSet?.Tables["ProcedureCategories"];
            if (dtProcedures != null)
            {
                foreach (DataRow row in dtProcedures.Rows)
                    lstProcedures.Add(new ProcedureOfInterestInfo { Id = Convert.ToString(row["procedurecategoryid"]), Description = Convert.ToString(row["name"]) });
            }
            return new ProceduresOfInterestInfo
            {
                ProceduresOfInterest = lstProcedures,
                ReferralSourceId = HL7.getString(HL7.getValue(dataSet, "refsource", "refsourceid", 0)),
                ReferralSourceDescription = HL7.getString(HL7.getValue(dataSet, "refsource", "label", 0)),
                ReferralDetailId = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "RefSourceObjId", 0)),
                ReferralDetailDescription = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "RefSourceDetail", 0))
            };
        }

        /// <summary>
        /// The ProceduresOfInterest block is null only when the caller passes false, which is the
        /// delete trigger.
        /// </summary>
        private void patientProcessed(HL7.Config config, DataSet dataSet, string strEventType, bool includeProceduresOfInterest)
        {
            var message = new PatientMessage
            {
                Header = header(config, dataSet, "ADT", strEventType),
                Event = eventInfo(dataSet, strEventType),
                Patient = patient(dataSet),
                ProceduresOfInterest = includeProceduresOfInterest ? proceduresOfInterest(dataSet) : null
            };
            Client.HL7.CreateMessage(message.Serialize());
        }

        private void appointmentProcessed(HL7.Config config, DataSet dataSet, string strEventType)
        {
            // The appointment message reuses the procedures-of-interest block and adds the
            // appointment's reason, date, type, id and confirmation date to it.
            ProceduresOfInterestInfo procedures = proceduresOfInterest(dataSet);
            procedures.AppointmentReason = HL7.getString(HL7.getValue(dataSet, "patientappointments", "reason", 0));
            procedures.AppointmentDate = HL7.getNullableDateTime(HL7.getValue(dataSet, "patientappointments", "apptdate", 0));
            procedures.AppointmentTypeId = HL7.getString(HL7.getValue(dataSet, "eventtype", "eventtypeid", 0));
            procedures.AppointmentTypeDescription = HL7.getString(HL7.getValue(dataSet, "eventtype", "name", 0));
            procedures.AppointmentId = HL7.getString(HL7.getValue(dataSet, "patientappointments", "apptid", 0));
            // Each ...If call pairs a date column with a flag column from the same appointment
            // row: confirmed with ConfirmedUserId here, and DeletedDate, checkintime and
            // checkouttime with theirs below.
            procedures.AppointmentConfirmationDate = HL7.getNullableDateTimeIf(HL7.getValue(dataSet, "patientappointments", "confirmed", 0), HL7.getBoolean(HL7.getValue(dataSet, "patientappointments", "ConfirmedUserId", 0)));

            var message = new PatientMessage
            {
                Header = header(config, dataSet, "ADT", strEventType),
                Event = eventInfo(dataSet, strEventType),
                Patient = patient(dataSet),
                Appointment = new AppointmentInfo
                {
                    ProviderNPI = HL7.getString(HL7.getValue(dataSet, "providers", "npi", 0)),
                    ProviderLastName = HL7.getString(HL7.getValue(dataSet, "providers", "lastname", 0)),
                    ProviderFirstName = HL7.getString(HL7.getValue(dataSet, "providers", "firstname", 0)),
                    ProviderMiddleName = HL7.getString(HL7.getValue(dataSet, "providers", "middle", 0)),
                    ReferringProviderNPI = HL7.getString(HL7.getValue(dataSet, "referringdoctors", "npi", 0)),
                    ReferringProviderLastName = HL7.getString(HL7.getValue(dataSet, "referringdoctors", "lastname", 0)),
                    ReferringProviderFirstName = HL7.getString(HL7.getValue(dataSet, "referringdoctors", "firstname", 0)),
                    ReferringProviderMiddleName = HL7.getString(HL7.getValue(dataSet, "referringdoctors", "middle", 0)),
                    ReferralSourceId = HL7.getString(HL7.getValue(dataSet, "refsource", "refsourceid", 0)),
                    ReferralDetail = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "RefSourceDetail", 0)),
                    ReferralSourceDescription = HL7.getString(HL7.getValue(dataSet, "refsource", "label", 0)),
                    AppointmentDeletedDate = HL7.getNullableDateTimeIf(HL7.getValue(dataSet, "patientappointments", "DeletedDate", 0), HL7.getBoolean(HL7.getValue(dataSet, "patientappointments", "DeletedUserId", 0))),
                    ServiceFacilityNPI = HL7.getString(HL7.getValue(dataSet, "servicefacilities", "npinumber", 0)),
                    ServiceFacilityName = HL7.getString(HL7.getValue(dataSet, "servicefacilities", "name", 0)),
                    AppointmentCheckInDate = HL7.getNullableDateTimeIf(HL7.getValue(dataSet, "patientappointments", "checkintime", 0), HL7.getBoolean(HL7.getValue(dataSet, "patientappointments", "checkedin", 0))),
                    AppointmentCheckOutDate = HL7.getNullableDateTimeIf(HL7.getValue(dataSet, "patientappointments", "checkouttime", 0), HL7.getBoolean(HL7.getValue(dataSet, "patientappointments", "checkedout", 0)))
                },
                ProceduresOfInterest = procedures
            };
            // The serialized text is handed on the same way as the patient messages.
            Client.HL7.CreateMessage(message.Serialize());
        }

        /// <summary>
        /// Each row of the list as a record: id and up to three name parts; people by NPI.
        /// </summary>
        private List<MasterFileRecordInfo> records(DataSet dataSet, string table)
        {
            // Gives each table's columns as id first, then name parts. Providers and referring
            // doctors use the NPI as id and fill RecordName, RecordName2 and RecordName3 with
            // first, middle and last name; the other tables fill only RecordName.
            var columns = new Dictionary<string, string[]>
            {
                { "eventtype", new[] { "eventtypeid", "name" } }, { "ProcedureCategories", new[] { "procedurecategoryid", "name" } },
                { "providers", new[] { "npi", "firstname", "middle", "lastname" } }, { "referringdoctors", new[] { "npi", "firstname", "middle", "lastname" } },
                { "servicefacilities", new[] { "servicefacilityid", "name" } }, { "races", new[] { "raceId", "description" } },
                { "patientlanguages", new[] { "PatientLanguageId", "Language" } }, { "MaritalStatus", new[] { "MaritalStatusId", "Name" } },
                { "Ethnics", new[] { "ethnicValue", "description" } }, { "refsource", new[] { "refsourceid", "label" } }
            };
            // A missing table, or a null data set, gives an empty record list before the column
            // map is consulted.
            DataTable dt = dataSet?.Tables[table];
            if (dt == null) return new List<MasterFileRecordInfo>();
            string[] names = columns[table];
            return dt.AsEnumerable().Select(row => new MasterFileRecordInfo
            {
                RecordId = Convert.ToString(row[names[0]]),
                RecordName = Convert.ToString(row[names[1]]),
                RecordName2 = names.Length > 2 ? Convert.ToString(row[names[2]]) : null,
                RecordName3 = names.Length > 3 ? Convert.ToString(row[names[3]]) : null
            }).ToList();
        }
    }
}
