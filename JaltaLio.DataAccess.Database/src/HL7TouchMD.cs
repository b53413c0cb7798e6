/*
 * Builds outgoing HL7 ADT and master-file messages for a TouchMD interface from DataSet rows, and
 * files documents received from TouchMD against a patient. Each public event handler picks an ADT
 * event code and hands off to patientProcessed or appointmentProcessed. Those two read the first
 * row of named tables through the HL7 helpers, fill a message object, serialize it and pass the
 * text to Client.HL7.CreateMessage. MasterFileEdited sends lookup lists instead, turning each
 * table into records through getRecords. DocumentReceived works the other way: it resolves the
 * patient with GetPatientId, inserts a clinical document, uploads the decoded content and tags the
 * document with procedure names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using System.Data;

using JaltaLio.Cryptography;
using JaltaLio.DataAccess;

using System.Xml.XPath;
using System.Security.Cryptography;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Declares no fields, so nothing is carried between calls. Every handler works only from its
    /// arguments and from the services reached through Client.
    /// </summary>
    public class HL7TouchMD : DataAccessObject
    {
       
        /// <summary>
        /// Sends A04, the standard HL7 ADT code for registering a patient. It includes the
        /// procedures-of-interest and referral block.
        /// </summary>
        public void PatientCreated(HL7.Config config, DataSet dataSet)
        {
            // The true flag makes patientProcessed attach ProceduresOfInterestInfo alongside the
            // demographics.
            patientProcessed(config, dataSet, "A04", true);
        }

        /// <summary>
        /// Sends A08, the ADT patient-information update, with the same content as a newly created
        /// patient.
        /// </summary>
        public void PatientEdited(HL7.Config config, DataSet dataSet)
        {
            patientProcessed(config, dataSet, "A08", true);
        }

        /// <summary>
        /// Sends A23, the ADT delete-patient-record code.
        /// </summary>
        public void PatientDeleted(HL7.Config config, DataSet dataSet)
        {
            // The false flag leaves out the procedures-of-interest and referral block, so the
            // delete message carries only the header, the event and the patient demographics.
            patientProcessed(config, dataSet, "A23", false);
        }

        /// <summary>
        /// Appointment handlers only choose the event code. The full appointment message is built
        /// the same way every time by appointmentProcessed.
        /// </summary>
        public void AppointmentCreated(HL7.Config config, DataSet dataSet)
        {
            // A14 is the ADT pending-admit code. Created, edited, confirmed and clear-confirm
            // appointments all send it.
            appointmentProcessed(config, dataSet, "A14");
        }

        public void AppointmentEdited(HL7.Config config, DataSet dataSet)
        {
            appointmentProcessed(config, dataSet, "A14");
        }

        /// <summary>
        /// A11 is the ADT cancel-admit code. Deleted, cancelled, no-show, clear-no-show,
        /// clear-cancel and undeleted appointments all send it.
        /// </summary>
        public void AppointmentDeleted(HL7.Config config, DataSet dataSet)
        {
            appointmentProcessed(config, dataSet, "A11");
        }

        public void AppointmentConfirmed(HL7.Config config, DataSet dataSet)
        {
            appointmentProcessed(config, dataSet, "A14");
        }

        /// <summary>
        /// A01 marks the visit or admit, so check-in and clear-check-in both send it. The
        /// checked-in flag and time in the data tell the two apart.
        /// </summary>
        public void AppointmentCheckedIn(HL7.Config config, DataSet dataSet)
        {
            appointmentProcessed(config, dataSet, "A01");
        }

        /// <summary>
        /// A03 is the ADT discharge or end-visit code, used for check-out and for clearing a
        /// check-out.
        /// </summary>
        public void AppointmentCheckedOut(HL7.Config config, DataSet dataSet)
        {
            appointmentProcessed(config, dataSet, "A03");
        }

        public void AppointmentCancelled(HL7.Config config, DataSet dataSet)
        {
            appointmentProcessed(config, dataSet, "A11");
        }

        // Send the master files (appointment types, procedures, providers and other lists)
        public void MasterFileEdited(HL7.Config config, DataSet dataSet, int nTriggerId)
        {
            // Create message
            var masterFileMessage = new JaltaLio.HL7.TouchMD.Outgoing.MasterFileMessage();
            // Each message gets a fresh Guid as MessageControl, so no two sends share a control
            // id, even when the same trigger is sent twice. The timestamp comes from the first row
            // of the Triggers table, and the header EventType is fixed at A11 for master files.
            masterFileMessage.Header = new JaltaLio.HL7.TouchMD.Outgoing.HeaderInfo()
            {
                SendingApplication = config.TouchMDApplicationId,
                SendingFacilityName = config.TouchMDFacilityId,
                RecevingApplication = config.TouchMDThirdPartyApplicationId,
                RecevingFacility = config.TouchMDThirdPartyFacilityId,
                Timestamp = HL7.getDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0)),
                MessageType = "ADT",
                EventType = "A11",
                MessageControl = Guid.NewGuid().ToString()
            };

            // Sends eleven master-file sections in this fixed order, all dated from the same
            // trigger CreatedDate. Each table name passed to getRecords must exactly match one of
            // its switch cases. A table absent from the DataSet yields an empty record list
            // instead of an error.
            masterFileMessage.MasterFile = new List<JaltaLio.HL7.TouchMD.Outgoing.MasterFileInfo>
            {
                new JaltaLio.HL7.TouchMD.Outgoing.MasterFileInfo()
                {
                    // For example, an eventtype row with eventtypeid 5 and name "Consult" becomes
                    // a record with RecordId "5" and RecordName "Consult" under the OMB section.
                    MasterFileId = "OMB",
                    MasterFileName = "Appointment Type",
                    MessageDate = HL7.getDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0)),
                    MasterFileEntry = new JaltaLio.HL7.TouchMD.Outgoing.MasterFileEntryInfo(),
                    MasterFileRecords = getRecords(dataSet, "eventtype")
                },
                new JaltaLio.HL7.TouchMD.Outgoing.MasterFileInfo()
                {
                    MasterFileId = "OME",
                    MasterFileName = "Procedure of Interest",
                    MessageDate = HL7.getDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0)),
                    MasterFileEntry = new JaltaLio.HL7.TouchMD.Outgoing.MasterFileEntryInfo(),
                    MasterFileRecords = getRecords(dataSet, "ProcedureCategories")
                },
                new JaltaLio.HL7.TouchMD.Outgoing.MasterFileInfo()
                {
                    MasterFileId = "PRA",
                    MasterFileName = "Provider",
                    MessageDate = HL7.getDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0)),
                    MasterFileEntry = new JaltaLio.HL7.TouchMD.Outgoing.MasterFileEntryInfo(),
                    MasterFileRecords = getRecords(dataSet, "providers")
                },
                new JaltaLio.HL7.TouchMD.Outgoing.MasterFileInfo()
                {
                    MasterFileId = "OMD",
                    MasterFileName = "Referring Providers",
                    MessageDate = HL7.getDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0)),
                    MasterFileEntry = new JaltaLio.HL7.TouchMD.Outgoing.MasterFileEntryInfo(),
                    MasterFileRecords = getRecords(dataSet, "referringdoctors")
                },
                new JaltaLio.HL7.TouchMD.Outgoing.MasterFileInfo()
                {
                    MasterFileId = "LOC",
                    MasterFileName = "Service Facilities",
                    MessageDate = HL7.getDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0)),
                    MasterFileEntry = new JaltaLio.HL7.TouchMD.Outgoing.MasterFileEntryInfo(),
                    MasterFileRecords = getRecords(dataSet, "servicefacilities")
                },
                new JaltaLio.HL7.TouchMD.Outgoing.MasterFileInfo()
                {
                    MasterFileId = "OMS",
                    MasterFileName = "Race",
                    MessageDate = HL7.getDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0)),
                    MasterFileEntry = new JaltaLio.HL7.TouchMD.Outgoing.MasterFileEntryInfo(),
                    MasterFileRecords = getRecords(dataSet, "races")
                },
                new JaltaLio.HL7.TouchMD.Outgoing.MasterFileInfo()
                {
                    MasterFileId = "OML",
                    MasterFileName = "Language",
                    MessageDate = HL7.getDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0)),
                    MasterFileEntry = new JaltaLio.HL7.TouchMD.Outgoing.MasterFileEntryInfo(),
                    MasterFileRecords = getRecords(dataSet, "patientlanguages")
                },
                new JaltaLio.HL7.TouchMD.Outgoing.MasterFileInfo()
                {
                    MasterFileId = "OMM",
                    MasterFileName = "Marital Status",
                    MessageDate = HL7.getDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0)),
                    MasterFileEntry = new JaltaLio.HL7.TouchMD.Outgoing.MasterFileEntryInfo(),
                    MasterFileRecords = getRecords(dataSet, "MaritalStatus")
                },
                new JaltaLio.HL7.TouchMD.Outgoing.MasterFileInfo()
                {
                    MasterFileId = "OMF",
                    MasterFileName = "Ethnicity",
                    MessageDate = HL7.getDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0)),
                    MasterFileEntry = new JaltaLio.HL7.TouchMD.Outgoing.MasterFileEntryInfo(),
                    MasterFileRecords = getRecords(dataSet, "Ethnics")
                },
                new JaltaLio.HL7.TouchMD.Outgoing.MasterFileInfo()
                {
                    MasterFileId = "OMR",
                    MasterFileName = "Referral Source",
                    MessageDate = HL7.getDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0)),
                    MasterFileEntry = new JaltaLio.HL7.TouchMD.Outgoing.MasterFileEntryInfo(),
                    MasterFileRecords = getRecords(dataSet, "refsource")
                },
                new JaltaLio.HL7.TouchMD.Outgoing.MasterFileInfo()
                {
                    MasterFileId = "OMP",
                    MasterFileName = "Photo Tags",
                    MessageDate = HL7.getDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0)),
                    MasterFileEntry = new JaltaLio.HL7.TouchMD.Outgoing.MasterFileEntryInfo(),
                    MasterFileRecords = getRecords(dataSet, "PhotoTags")
                }
            };

            // Serialize message
            string sMessage = masterFileMessage.Serialize();

            // Send message
            Client.HL7.CreateMessage(sMessage);
        }

        /// <summary>
        /// Restoring a patient sends A04 with the full procedures block, so the receiver sees it
        /// exactly like a newly registered patient.
        /// </summary>
        public void PatientUndeleted(HL7.Config config, DataSet dataSet)
        {
            // Uses the same arguments as PatientCreated, so any change to the registration message
            // also changes the undelete message.
            patientProcessed(config, dataSet, "A04", true);
        }

        /// <summary>
        /// Clearing a confirmation still sends A14. The receiver learns the change from
        /// AppointmentConfirmationDate, which is built from the confirmed date and ConfirmedUserId.
        /// </summary>
        public void AppointmentClearConfirm(HL7.Config config, DataSet dataSet)
        {
            appointmentProcessed(config, dataSet, "A14");
        }

        /// <summary>
        /// Clearing a cancellation sends A11, the same code as cancelling. Only the appointment
        /// data in the DataSet tells the two apart.
        /// </summary>
        public void AppointmentClearCancel(HL7.Config config, DataSet dataSet)
        {
            appointmentProcessed(config, dataSet, "A11");
        }

        /// <summary>
        /// A no-show is sent as a cancellation (A11).
        /// </summary>
        public void AppointmentNoShow(HL7.Config config, DataSet dataSet)
        {
            appointmentProcessed(config, dataSet, "A11");
        }

        public void AppointmentClearNoShow(HL7.Config config, DataSet dataSet)
        {
            appointmentProcessed(config, dataSet, "A11");
        }

        /// <summary>
        /// An undeleted appointment also goes out as A11. AppointmentDeletedDate is built from
        /// DeletedDate and DeletedUserId, so the current row state decides what the receiver sees.
        /// </summary>
        public void AppointmentUndeleted(HL7.Config config, DataSet dataSet)
        {
            appointmentProcessed(config, dataSet, "A11");
        }

        /// <summary>
        /// Sends A01 again. Whether a check-in time appears depends on the checkedin flag passed to
        /// getNullableDateTimeIf.
        /// </summary>
        public void AppointmentClearCheckedIn(HL7.Config config, DataSet dataSet)
        {
            appointmentProcessed(config, dataSet, "A01");
        }

        /// <summary>
        /// Sends A03 again. The check-out time is paired with the checkedout flag.
        /// </summary>
        public void AppointmentClearCheckedOut(HL7.Config config, DataSet dataSet)
        {
            appointmentProcessed(config, dataSet, "A03");
        }

        /**
         * Procedures of Interest
         * 
         * Returns a list of procedures of interest for a
         * dataset specified.
         **/
        List<JaltaLio.HL7.TouchMD.Outgoing.ProcedureOfInterestInfo> getProceduresOfInterest(DataSet dataSet)
        {
            // Always returns a list, never null, so callers can assign it directly into
            // ProceduresOfInterestInfo.
            List<JaltaLio.HL7.TouchMD.Outgoing.ProcedureOfInterestInfo> procs = 
                new List<JaltaLio.HL7.TouchMD.Outgoing.ProcedureOfInterestInfo>();
            // A null DataSet gives an empty list.
            if (dataSet != null)
            {
                // DataTableCollection's string indexer returns null for a missing table, which the
                // next check relies on to give an empty list.
                DataTable tbProcs = dataSet.Tables["ProcedureCategories"];
                if (tbProcs != null)
                {
                    // Adds one entry per row in table order, with no filtering or de-duplication.
                    foreach (DataRow pRow in tbProcs.Rows)
                    {
                        JaltaLio.HL7.TouchMD.Outgoing.ProcedureOfInterestInfo proc = new JaltaLio.HL7.TouchMD.Outgoing.ProcedureOfInterestInfo();
                        // Convert.ToString turns a DBNull cell into an empty string. A missing
                        // column makes the DataRow indexer throw instead.
                        proc.Id = Convert.ToString(pRow["procedurecategoryid"]);
                        proc.Description = Convert.ToString(pRow["name"]);
                        // Reads the same columns as the ProcedureCategories case in getRecords, so
                        // the ids in patient messages match the OME master file.
                        procs.Add(proc);
                    }
                }
            }

            // Returns an empty list when the DataSet or the table is missing.
            return procs;
        }

        /// <summary>
        /// Maps every row of one named table into a master-file record. Which columns become
        /// RecordId and the name fields depends on the table name.
        /// </summary>
        List<JaltaLio.HL7.TouchMD.Outgoing.MasterFileRecordInfo> getRecords(DataSet dataSet, string table)
        {
            // Returns an empty list for a null DataSet or a missing table, so MasterFileEdited can
            // still send a section with no records.
            List<JaltaLio.HL7.TouchMD.Outgoing.MasterFileRecordInfo> recs = new List<JaltaLio.HL7.TouchMD.Outgoing.MasterFileRecordInfo>();
            if (dataSet != null)
            {
                // The table lookup ignores case unless two tables differ only in case, but the
                // switch below is case-sensitive.
                DataTable tbl = dataSet.Tables[table];
                if (tbl != null)
                {
                    // Keeps the DataTable's row order.
                    foreach (DataRow pRow in tbl.Rows)
                    {
                        JaltaLio.HL7.TouchMD.Outgoing.MasterFileRecordInfo rec = new JaltaLio.HL7.TouchMD.Outgoing.MasterFileRecordInfo();
                        // An ordinal string switch. A name that matches no case, for example
                        // "Providers" instead of "providers", still adds a record for each row but
                        // leaves all its fields unset.
                        switch (table)
                        {
                            // Appointment types are keyed by eventtypeid. The same columns feed
                            // AppointmentTypeId and AppointmentTypeDescription in
                            // appointmentProcessed.
                            case "eventtype":
                                rec.RecordId = Convert.ToString(pRow["eventtypeid"]);
                                rec.RecordName = Convert.ToString(pRow["name"]);
                                break;
                            case "ProcedureCategories":
                                rec.RecordId = Convert.ToString(pRow["procedurecategoryid"]);
                                rec.RecordName = Convert.ToString(pRow["name"]);
                                break;
                            // Providers are keyed by NPI, not by a row id. The name is spread over
                            // RecordName, RecordName2 and RecordName3 as first, middle and last.
                            case "providers":
                                rec.RecordId = Convert.ToString(pRow["npi"]);
                                // For example, firstname "Ann", middle "B" and lastname "Lee" give
                                // RecordName "Ann", RecordName2 "B" and RecordName3 "Lee".
                                rec.RecordName = Convert.ToString(pRow["firstname"]);
                                rec.RecordName2 = Convert.ToString(pRow["middle"]);
                                rec.RecordName3 = Convert.ToString(pRow["lastname"]);
                                break;
                            // Referring doctors use the same NPI key and three-part name layout as
                            // providers. This matches the ReferringProvider fields in appointment
                            // messages.
                            case "referringdoctors":
                                rec.RecordId = Convert.ToString(pRow["npi"]);
                                rec.RecordName = Convert.ToString(pRow["firstname"]);
                                rec.RecordName2 = Convert.ToString(pRow["middle"]);
                                rec.RecordName3 = Convert.ToString(pRow["lastname"]);
                                break;
                            // Service facilities are keyed by servicefacilityid here, while
                            // appointment messages send the facility's npinumber.
                            case "servicefacilities":
                                rec.RecordId = Convert.ToString(pRow["servicefacilityid"]);
                                rec.RecordName = Convert.ToString(pRow["name"]);
                                break;
                            // Races use raceId and description, the same pair sent as RaceCode and
                            // RaceDescription on the patient.
                            case "races":
                                rec.RecordId = Convert.ToString(pRow["raceId"]);
                                rec.RecordName = Convert.ToString(pRow["description"]);
                                break;
                            // Languages use PatientLanguageId and Language, matching LanguageCode
                            // and LanguageDescription on the patient.
                            case "patientlanguages":
                                rec.RecordId = Convert.ToString(pRow["PatientLanguageId"]);
                                rec.RecordName = Convert.ToString(pRow["Language"]);
                                break;
                            // Marital status uses MaritalStatusId and Name, as the patient message
                            // does.
                            case "MaritalStatus":
                                rec.RecordId = Convert.ToString(pRow["MaritalStatusId"]);
                                rec.RecordName = Convert.ToString(pRow["Name"]);
                                break;
                            // Ethnicity is keyed by the ethnicValue column, the same value sent as
                            // EthnicGroupCode.
                            case "Ethnics":
                                rec.RecordId = Convert.ToString(pRow["ethnicValue"]);
                                rec.RecordName = Convert.ToString(pRow["description"]);
                                break;
                            // Referral sources use refsourceid and label, matching
                            // ReferralSourceId and ReferralSourceDescription.
                            case "refsource":
                                rec.RecordId = Convert.ToString(pRow["refsourceid"]);
                                rec.RecordName = Convert.ToString(pRow["label"]);
                                break;
                            // Photo tags use phototagid and name.
                            case "PhotoTags":
                                rec.RecordId = Convert.ToString(pRow["phototagid"]);
                                rec.RecordName = Convert.ToString(pRow["name"]);
                                break;
                        }
                        // Added even when no case matched, so the record count always equals the
                        // row count.
                        recs.Add(rec);
                    }
                }
            }

            // The caller gets a new list on each call. MasterFileEdited calls this once per
            // section.
            return recs;
        }

        /// <summary>
        /// Builds and sends one patient ADT message. strEventType goes into both the header and the
        /// event segment. includeProceduresOfInterest decides whether the referral block is
        /// attached. Every value comes from row 0 of its table, so extra rows in a table are
        /// ignored.
        /// </summary>
        private void patientProcessed(HL7.Config config, DataSet dataSet, string strEventType, bool includeProceduresOfInterest)
        {
            // Set HL7 message
            var messagePatient = new JaltaLio.HL7.TouchMD.Outgoing.PatientMessage()
            {
                Header = new JaltaLio.HL7.TouchMD.Outgoing.HeaderInfo()
                {
                    SendingApplication = config.TouchMDApplicationId,
                    SendingFacilityName = config.TouchMDFacilityId,
                    RecevingApplication = config.TouchMDThirdPartyApplicationId,
                    RecevingFacility = config.TouchMDThirdPartyFacilityId,
                    Timestamp = HL7.getDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0)),
                    MessageType = "ADT",
                    EventType = strEventType,
                    MessageControl = Guid.NewGuid().ToString()
                },
                Event = new JaltaLio.HL7.TouchMD.Outgoing.EventInfo()
                {
                    EventType = strEventType,
                    Timestamp = Convert.ToDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0))
                },
                Patient = new JaltaLio.HL7.TouchMD.Outgoing.PatientInfo()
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
                    PatientContact = new List<JaltaLio.HL7.TouchMD.Outgoing.ContactInfo>
                    {
                        new JaltaLio.HL7.TouchMD.Outgoing.PhoneInfo()
                        {
                            // Home phone. AreaCode is left null on every phone entry, so the
                            // stored number goes out whole in Number and the international prefix
                            // goes in CountryCode. The contacts are always sent as home phone,
                            // cell, then email.
                            Code = "PRN",   // Home
                            Type = "PH",    // Phone
                            CountryCode = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "homephoneintl", 0)),
                            AreaCode = null,
                            Number = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "homephone", 0))
                        },
                        new JaltaLio.HL7.TouchMD.Outgoing.PhoneInfo()
                        {
                            Code = "PRS",   // Cell
                            Type = "CP",    // Cell phone
                            CountryCode = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "cellintl", 0)),
                            AreaCode = null,
                            Number = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "cell", 0))
                        },
                        new JaltaLio.HL7.TouchMD.Outgoing.EmailInfo()
                        {
                            Code = "NET",   // Internet
                            Type = "Internet",
                            EmailAddress = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "email", 0))
                        }
                    },
                    PatientWorkPhone = new JaltaLio.HL7.TouchMD.Outgoing.WorkPhoneInfo()
                    {
                        Code = "WPN",   // Work
                        Type = "PH",        // Phone
                        CountryCode = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "phoneintl", 0)),
                        AreaCode = null,
                        Number = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "phone", 0)),
                        Extension = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "ext", 0))
                    },
                    LanguageCode = HL7.getString(HL7.getValue(dataSet, "patientlanguages", "PatientLanguageId", 0)),
                    LanguageDescription = HL7.getString(HL7.getValue(dataSet, "patientlanguages", "Language", 0)),
                    MaritalStatusCode = HL7.getString(HL7.getValue(dataSet, "MaritalStatus", "MaritalStatusId", 0)),
                    MaritalStatusDescription = HL7.getString(HL7.getValue(dataSet, "MaritalStatus", "Name", 0)),
                    EthnicGroupCode = HL7.getString(HL7.getValue(dataSet, "Ethnics", "ethnicValue", 0)),
                    EthnicGroupDescription = HL7.getString(HL7.getValue(dataSet, "Ethnics", "description", 0)),
                    DeathDate = HL7.getNullableDateTime(HL7.getValue(dataSet, "Patients", "DeathDate", 0)),
                    DeathDateIndicator = (HL7.getNullableDateTime(HL7.getValue(dataSet, "Patients", "DeathDate", 0)) != null ? true : false),
                }
            };


            // A23 passes false, so the ProceduresOfInterest property is not set at all for a
            // deleted patient.
            if (includeProceduresOfInterest) {
                // Holds the procedure categories and the referral source and detail. Unlike the
                // appointment version, it has no appointment reason, date, type or confirmation.
                messagePatient.ProceduresOfInterest = new JaltaLio.HL7.TouchMD.Outgoing.ProceduresOfInterestInfo()
                {
                    ProceduresOfInterest = getProceduresOfInterest(dataSet),
                    ReferralSourceId = HL7.getString(HL7.getValue(dataSet, "refsource", "refsourceid", 0)),
                    ReferralSourceDescription = HL7.getString(HL7.getValue(dataSet, "refsource", "label", 0)),
                    ReferralDetailId = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "RefSourceObjId", 0)),
                    ReferralDetailDescription = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "RefSourceDetail", 0)),
                };
            }

            // Serialize message
            string sMessage = messagePatient.Serialize();

            // Send message
            Client.HL7.CreateMessage(sMessage);
        }

        /// <summary>
        /// Builds one appointment ADT message. It carries the same header, event and patient block
        /// as patientProcessed, so a change to patient fields must be made in both methods to keep
        /// the two message kinds in step. It also always attaches the appointment details and the
        /// full procedures block.
        /// </summary>
        private void appointmentProcessed(HL7.Config config, DataSet dataSet, string strEventType)
        {
            // The Event timestamp goes through Convert.ToDateTime directly, while the header uses
            // HL7.getDateTime, so the two conversions of the same CreatedDate value are not the
            // same code path. In the Appointment block, each optional date is handed to
            // getNullableDateTimeIf together with a companion column through HL7.getBoolean:
            // DeletedDate with DeletedUserId, checkintime with checkedin, checkouttime with
            // checkedout, and the confirmed date with ConfirmedUserId.
            var messageAppt = new JaltaLio.HL7.TouchMD.Outgoing.PatientMessage()
            {
                Header = new JaltaLio.HL7.TouchMD.Outgoing.HeaderInfo()
                {
                    SendingApplication = config.TouchMDApplicationId,
                    SendingFacilityName = config.TouchMDFacilityId,
                    RecevingApplication = config.TouchMDThirdPartyApplicationId,
                    RecevingFacility = config.TouchMDThirdPartyFacilityId,
                    Timestamp = HL7.getDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0)),
                    MessageType = "ADT",
                    EventType = strEventType,
                    MessageControl = Guid.NewGuid().ToString()
                },
                Event = new JaltaLio.HL7.TouchMD.Outgoing.EventInfo()
                {
                    EventType = strEventType,
                    Timestamp = Convert.ToDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0))
                },
                Patient = new JaltaLio.HL7.TouchMD.Outgoing.PatientInfo()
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
                    PatientContact = new List<JaltaLio.HL7.TouchMD.Outgoing.ContactInfo>
                    {
                        new JaltaLio.HL7.TouchMD.Outgoing.PhoneInfo()
                        {
                            // Same home, cell and email contact layout as in patientProcessed,
                            // with AreaCode always null.
                            Code = "PRN",   // Home
                            Type = "PH",    // Phone
                            CountryCode = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "homephoneintl", 0)),
                            AreaCode = null,
                            Number = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "homephone", 0))
                        },
                        new JaltaLio.HL7.TouchMD.Outgoing.PhoneInfo()
                        {
                            Code = "PRS",   // Cell
                            Type = "CP",    // Cell phone
                            CountryCode = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "cellintl", 0)),
                            AreaCode = null,
                            Number = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "cell", 0))
                        },
                        new JaltaLio.HL7.TouchMD.Outgoing.EmailInfo()
                        {
                            Code = "NET",   // Internet
                            Type = "Internet",
                            EmailAddress = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "email", 0))
                        }
                    },
                    PatientWorkPhone = new JaltaLio.HL7.TouchMD.Outgoing.WorkPhoneInfo()
                    {
                        Code = "WPN",   // Work
                        Type = "PH",        // Phone
                        CountryCode = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "phoneintl", 0)),
                        AreaCode = null,
                        Number = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "phone", 0)),
                        Extension = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "ext", 0))
                    },
                    LanguageCode = HL7.getString(HL7.getValue(dataSet, "patientlanguages", "PatientLanguageId", 0)),
                    LanguageDescription = HL7.getString(HL7.getValue(dataSet, "patientlanguages", "Language", 0)),
                    MaritalStatusCode = HL7.getString(HL7.getValue(dataSet, "MaritalStatus", "MaritalStatusId", 0)),
                    MaritalStatusDescription = HL7.getString(HL7.getValue(dataSet, "MaritalStatus", "Name", 0)),
                    EthnicGroupCode = HL7.getString(HL7.getValue(dataSet, "Ethnics", "ethnicValue", 0)),
                    EthnicGroupDescription = HL7.getString(HL7.getValue(dataSet, "Ethnics", "description", 0)),
                    DeathDate = HL7.getNullableDateTime(HL7.getValue(dataSet, "Patients", "DeathDate", 0)),
                    DeathDateIndicator = (HL7.getNullableDateTime(HL7.getValue(dataSet, "Patients", "DeathDate", 0)) != null ? true : false),
                },
                Appointment = new JaltaLio.HL7.TouchMD.Outgoing.AppointmentInfo()
                {
                    ProviderNPI = HL7.getString(HL7.getValue(dataSet, "providers", "npi", 0)),
                    ProviderLastName = HL7.getString(HL7.getValue(dataSet, "providers", "lastname", 0)),
                    ProviderFirstName = HL7.getString(HL7.getValue(dataSet, "providers", "firstname", 0)),
                    ProviderMiddleName = HL7.getString(HL7.getValue(dataSet, "providers", "middle", 0)),
                    ProviderSuffix = null,
                    ReferringProviderNPI = HL7.getString(HL7.getValue(dataSet, "referringdoctors", "npi", 0)),
                    ReferringProviderLastName = HL7.getString(HL7.getValue(dataSet, "referringdoctors", "lastname", 0)),
                    ReferringProviderFirstName = HL7.getString(HL7.getValue(dataSet, "referringdoctors", "firstname", 0)),
                    ReferringProviderMiddleName = HL7.getString(HL7.getValue(dataSet, "referringdoctors", "middle", 0)),
                    ReferringProviderSuffix = null,
                    AppointmentDeletedDate = HL7.getNullableDateTimeIf(HL7.getValue(dataSet, "patientappointments", "DeletedDate", 0), HL7.getBoolean(HL7.getValue(dataSet, "patientappointments", "DeletedUserId", 0))),
                    ServiceFacilityNPI = HL7.getString(HL7.getValue(dataSet, "servicefacilities", "npinumber", 0)),
                    ServiceFacilityName = HL7.getString(HL7.getValue(dataSet, "servicefacilities", "name", 0)),
                    AppointmentCheckInDate = HL7.getNullableDateTimeIf(HL7.getValue(dataSet, "patientappointments", "checkintime", 0), HL7.getBoolean(HL7.getValue(dataSet, "patientappointments", "checkedin", 0))),
                    AppointmentCheckOutDate = HL7.getNullableDateTimeIf(HL7.getValue(dataSet, "patientappointments", "checkouttime", 0), HL7.getBoolean(HL7.getValue(dataSet, "patientappointments", "checkedout", 0)))
                }, ProceduresOfInterest = new JaltaLio.HL7.TouchMD.Outgoing.ProceduresOfInterestInfo()
                {
                    ProceduresOfInterest = getProceduresOfInterest(dataSet),
                    AppointmentReason = HL7.getString(HL7.getValue(dataSet, "patientappointments", "reason", 0)),
                    AppointmentDate = HL7.getNullableDateTime(HL7.getValue(dataSet, "patientappointments", "apptdate", 0)),
                    AppointmentTypeId = HL7.getString(HL7.getValue(dataSet, "eventtype", "eventtypeid", 0)),
                    AppointmentTypeDescription = HL7.getString(HL7.getValue(dataSet, "eventtype", "name", 0)),
                    ReferralSourceId = HL7.getString(HL7.getValue(dataSet, "refsource", "refsourceid", 0)),
                    ReferralSourceDescription = HL7.getString(HL7.getValue(dataSet, "refsource", "label", 0)),
                    ReferralDetailId = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "RefSourceObjId", 0)),
                    ReferralDetailDescription = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "RefSourceDetail", 0)),
                    AppointmentConfirmationDate = HL7.getNullableDateTimeIf(HL7.getValue(dataSet, "patientappointments", "confirmed", 0), HL7.getBoolean(HL7.getValue(dataSet, "patientappointments", "ConfirmedUserId", 0))),
                }
            };


            // Serialize message
            string sMessage = messageAppt.Serialize();

            // Send message
            Client.HL7.CreateMessage(sMessage);
        }

        /**
         * DocumentReceived
         * 
         * This is the handler function for when a document is received from
         * T2M via the TouchMD interface.
         **/
        public void DocumentReceived(HL7.Config config, JaltaLio.HL7.TouchMD.Incoming.DocumentMessage messageData, out int nPatientId) {
            // Only the "IM" content kind sets this flag. It decides whether the upload goes to a
            // new page record or to the document's own storage.
            bool isImageFile = false;
            // A null content kind becomes empty, so the comparisons below pick neither template.
            string documentContent = messageData.Document.DocumentContent ?? "";

            // Determine what type (PDF or Image) of document we received.
            // ----------------------------------------------------------------------------------------------------
            string documentTemplateName = "";
            // The comparison ignores case, so "im" and "Im" also choose the photo template.
            if (documentContent.ToUpper() == "IM") {
                // The template name is the key for looking up the document type and tab in the
                // next step.
                documentTemplateName = "TouchMD Photo";
                isImageFile = true;
            } else if (documentContent.ToUpper() == "PDF") {
                // Any content kind other than IM or PDF leaves the template name empty.
                documentTemplateName = "TouchMD Consent";
            }

            // Load the definition record from the document tempate.
            // ----------------------------------------------------------------------------------------------------
            string strType = "";
            // If no template row is found, the type and tab stay empty strings and are passed to
            // the insert like that.
            string strTab = "";

            // Looked up even when the template name is empty. What happens then depends on
            // GetByTemplateName.
            DataRow dr = Client.DocumentTemplates.GetByTemplateName(documentTemplateName);
            if (dr != null)
            {
                // Convert.ToString gives an empty string for a DBNull column, so a template
                // without a type or tab still passes empty values on.
                strType = Convert.ToString(dr["DocumentType"]);
                strTab = Convert.ToString(dr["TabValue"]);
            }

            // Grab the document data
            // ----------------------------------------------------------------------------------------------------
            string strDocumentId = messageData.Document.DocumentDescriptionId ?? "";
            // A null description id or name becomes empty. For example, name "Consent\r" and id
            // "77" become "Consent: TouchMD ID# 77" once the carriage return is removed.
            string strDocumentName = messageData.Document.DocumentName ?? "";

            // Locate the patient from either the internal or external patient IDs
            // ----------------------------------------------------------------------------------------------------
            nPatientId = GetPatientId( messageData.Patient.InternalId ?? "", messageData.Patient.ExternalId ?? "" );

            // Format the doucment name
            // ----------------------------------------------------------------------------------------------------
            string strName = String.Format("{0}: TouchMD ID# {1}", strDocumentName.Replace("\r", ""), strDocumentId);

            // Runs before the patient check, so a DocumentDate that is not exactly 14 digits in
            // yyyyMMddHHmmss form throws FormatException even when the patient would not be found.
            // The null provider means the current culture is used.
            DateTime cDateScanned = DateTime.ParseExact(messageData.Document.DocumentDate, "yyyyMMddHHmmss", null);

            // Upload the document - either a PDF or series of images from TouchMD
            // ----------------------------------------------------------------------------------------------------
            if (nPatientId > 0)   // Did we find the patient yet?
            {
                // Every document filed here is attributed to the user id that GetIdForTouchMD
                // returns.
                int nUserId = Client.Users.GetIdForTouchMD();       // This user is TouchMD and not an actual user we know about
                // Stays 0 when the insert returns no row, which leads to the "not filed" exception
                // below.
                int nDocumentId = 0;

                // Grab the date
                DateTime cNow = Client.JaltaLioClock.GetServerDateTime();


                // Insert a placeholder for the document
                DataRow drDoc = Client.ClinicalDocuments.Insert(nPatientId, strType, strTab, strName, cDateScanned, 0, "", 0, 0, 0, 0, false, false, true, !isImageFile, false, 0, null, "", false, nUserId);

                // Everything after the insert, including storage and tags, needs the CDocumentId
                // from this row.
                if (drDoc != null)
                {
                    // Holds either the document's storage id (PDF) or a new page's storage id
                    // (image), so both paths share one Upload call.
                    int nStorageId = 0;
                    // Read before decoding, so nDocumentId is already set if the Base64 conversion
                    // throws.
                    nDocumentId = Convert.ToInt32(drDoc["CDocumentId"]);
                    // The third document record holds the Base64 payload, so the record list needs
                    // at least three entries. Invalid Base64 makes Convert.FromBase64String throw
                    // FormatException.
                    byte[] imgbytes = Convert.FromBase64String(messageData.DocumentContent.DocumentRecord[2].DocumentContent ?? "");

                    // For PDFs the insert already created storage, whose id is taken from the
                    // returned row.
                    if (isImageFile == false)
                    {
                        // Images instead get a new page 1 with a "jpg" extension, and the bytes go
                        // to that page's storage id.
                        nStorageId = Convert.ToInt32(drDoc["StorageId"]);
                    }
                    else
                    {
                        // Insert a page record
                        int nPageId = Client.ClinicalDocumentsPages.Insert(nDocumentId, 1, cNow, "jpg");

                        // Get a new storage ID for the page
                        nStorageId = Client.ClinicalDocumentsPages.GetPageStorageId(nPageId);
                    }

                    // Upload the document data
                    Client.Storage.Upload(nStorageId, imgbytes);

                    // If there is an error, let's throw an exception - this will allow for cleanup to occur
                    string strError = Convert.ToString(drDoc["Error"]);
                    // The Error column is checked only after the upload. Any text in it aborts the
                    // rest of the filing by throwing to the caller.
                    if (strError.Length > 0)
                    {
                        // Rethrown as a plain Exception carrying the stored message. Tags are not
                        // written in this case.
                        throw new System.Exception(strError);
                    }
                }

                // A zero id means the insert row was null, so the document is reported as not
                // filed.
                if (nDocumentId > 0)
                {
                    // Grab the refences (procedure type andproceduire of the intereset) from the HL7 message
                    string strProcedureType = messageData.DocumentContent.DocumentRecord[0].DocumentContent ?? "";
                    // Record 0 is the procedure type and record 1 is a comma-separated list of
                    // procedures of interest. A null value is treated as empty, and an empty value
                    // adds no tags.
                    string strProceduresOfInterest = messageData.DocumentContent.DocumentRecord[1].DocumentContent ?? "";

                    // Create the photo procedure
                    if ( strProcedureType.Length > 0)
                        Client.ClinicalDocumentTags.Insert(
                                nDocumentId, "Photo Procedure", 
                                strProcedureType.Replace("\r", ""), 0, cNow.Date);

                    // Creat a tag for each procedure of the interest
                    if ( strProceduresOfInterest.Length > 0 ) { 
                        // Carriage returns are removed before splitting, and each item is trimmed,
                        // so "Botox, Filler\r" becomes the two tags "Botox" and "Filler". All tags
                        // are dated with the server date, without the time.
                        string[] vItems = strProceduresOfInterest.Replace("\r", "").Split(',');  // Split on the commas
                        // Inserts one tag per item in list order, with an empty value. The
                        // procedure type tag instead uses the fixed name "Photo Procedure" and
                        // keeps its text as the value.
                        foreach (string strItem in vItems)
                            Client.ClinicalDocumentTags.Insert(nDocumentId, strItem.Trim(), "", 0, cNow.Date);
                    }
                } else {
                    // Reached when the insert row was null. The document id stayed 0, so nothing
                    // was stored or tagged.
                    throw new System.Exception("The document was not filed");
                }
            } else {
                // A patient id of 0 from GetPatientId ends here, before any user, clock, insert or
                // storage call is made.
                throw new System.Exception("The patient was not found");
            }
        }

        /**
         * Get the patient id from either the internal PatientID or the external
         * PatientNumber
         **/
        public int GetPatientId( string strInternalId, string strExternalId )
        {
            // Zero means not found, which callers test with > 0 or < 1.
            int nPatientId = 0;

            // Validate the internal TouchMD patient id to the File@ internal patient id
            // ----------------------------------------------------------------------------------------------------
            int nPatientIdTrore = 0;
            // Both arguments must be non-null, because .Length is read on them. DocumentReceived
            // passes empty strings in place of nulls.
            if (strInternalId.Length > 0) {
                // A value that is not a number or is out of Int32 range is silently ignored,
                // leaving 0. For example, "abc" skips straight to the patient number lookup.
                try { nPatientIdTrore = Convert.ToInt32(strInternalId); } catch { }
                // Zero and negative ids are never looked up.
                if ( nPatientIdTrore > 0 ) {
                    // The id only counts if a patient row actually exists for it. The false
                    // argument is passed to GetByPatientId as is.
                    DataRow drExistingPatient = Client.Patients.GetByPatientId( nPatientIdTrore, false );
                    if ( drExistingPatient != null ) {
                        // Takes the id from the returned row, not the parsed value.
                        nPatientId = Convert.ToInt32(drExistingPatient["PatientId"]);
                    }
                }
            }

            // Validate the external TouchMD patient ID aka patient number to the File@ patient number
            // ----------------------------------------------------------------------------------------------------
            if (nPatientId < 1 && strExternalId.Length > 0) {
                // Used only when the internal id was empty, unparsable or not found. For example,
                // internal "abc" with external "P100" looks up patient number "P100".
                DataRow drExistingPatient = Client.Patients.GetByPatientNumber(strExternalId);
                if (drExistingPatient != null)
                {
                    // A patient found by number replaces the 0 left by the failed internal lookup.
                    nPatientId = Convert.ToInt32(drExistingPatient["PatientId"]);
                }
            }

            // Returns 0 when neither id matched, which DocumentReceived turns into "The patient
            // was not found".
            return nPatientId;
        }
    }
}
