/*
 * Converts between the application's patient, charge and insurance records and an HL7 message
 * model, in both directions. Outgoing, the public event methods take a configuration and a DataSet
 * of named tables, fill one message object from those tables through shared builders for
 * guarantor, insurance, charge, diagnosis and modifier data, serialize it and pass the text to
 * Client.HL7.CreateMessage. Incoming, three receive methods apply an already parsed message to the
 * database through Client calls, turn any exception into an error flag and text, and end with
 * AckProcessed, which stores an accept or error acknowledgement as the response to the received
 * message id. The patient path runs a fixed chain: CreatePatient resolves or creates the patient,
 * then each Update method writes one area of the record, mostly with flag arrays so that only
 * fields that carry a value overwrite stored data. CleanText strips phone punctuation for the
 * insurance-plan path and the patient path alike.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

using JaltaLio.HL7;
using JaltaLio.HL7.Compass;
using JaltaLio.HL7.Compass.Outgoing;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Holds no fields of its own. Each outgoing method builds and sends one message from its
    /// arguments alone, and the incoming methods share state only through the database reached via
    /// Client, which is why PatientReceived runs its steps in a fixed order and the other receive
    /// methods are independent of each other.
    /// </summary>
    public class HL7Compass : DataAccessObject
    {
        // Outgoing

        public void PatientCreated(HL7.Config config, DataSet dataSet)
        {
            // Create, edit and delete all send the same A08 update event.
            patientProcessed(config, dataSet, "A08");
        }
        /// <summary>
        /// Edits go through the same builder as creation, so a new patient field added to
        /// patientProcessed reaches all three patient events at once. ChargeProcessed fills its own
        /// copy of the patient segment and needs the same change made separately.
        /// </summary>
        public void PatientEdited(HL7.Config config, DataSet dataSet)
        {
            patientProcessed(config, dataSet, "A08");
        }
        /// <summary>
        /// A deletion is reported with the same event type and the same field set as an edit, built
        /// from whatever rows the dataset holds, so the receiving side gets it in the form of an
        /// update.
        /// </summary>
        public void PatientDeleted(HL7.Config config, DataSet dataSet)
        {
            patientProcessed(config, dataSet, "A08");
        }
        /// <summary>
        /// Charges use a separate builder that sends a financial DFT message with event P03 instead
        /// of an ADT message, and it adds charge details in place of guarantor and insurance data.
        /// </summary>
        public void ChargeCreated(HL7.Config config, DataSet dataSet)
        {
            ChargeProcessed(config, dataSet);
        }

        /// <summary>
        /// Every lookup in this builder passes row index 0, so a table with several rows
        /// contributes only its first row. strEventType is written both to the header and to the
        /// event segment, which keeps the two in step. A new Guid is taken as the message control
        /// id on each call, so sending the same trigger twice yields two messages with different
        /// control ids.
        /// </summary>
        private void patientProcessed(HL7.Config config, DataSet dataSet, string strEventType)
        {
            string strMessage;
            // The header and event timestamps read the same Triggers CreatedDate column but
            // convert it differently: the header goes through HL7.getDateTime, the event through
            // Convert.ToDateTime.
            JaltaLio.HL7.Compass.Outgoing.PatientMessage patientMessage = new JaltaLio.HL7.Compass.Outgoing.PatientMessage
            {
                Header = new JaltaLio.HL7.Compass.Outgoing.HeaderInfo
                {
                    SendingApplication = config.CompassApplicationId,
                    SendingFacilityName = config.CompassFacilityId,
                    RecevingApplication = config.CompassThirdPartyApplicationId,
                    RecevingFacility = config.CompassThirdPartyFacilityId,
                    Timestamp = HL7.getDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0)),
                    MessageType = "ADT",
                    EventType = strEventType,
                    MessageControl = Guid.NewGuid().ToString(),
                },
                Event = new JaltaLio.HL7.Compass.Outgoing.EventInfo
                {
                    EventType = strEventType,
                    Timestamp = Convert.ToDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0)),
                },
                Patient = new JaltaLio.HL7.Compass.Outgoing.PatientInfo
                {
                    ExternalId = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "patientnumber", 0)),
                    InternalId = HL7.getString(HL7.getValue(dataSet, "Patients", "patientid", 0)),
                    LastName = HL7.getString(HL7.getValue(dataSet, "Patients", "lastname", 0)),
                    FirstName = HL7.getString(HL7.getValue(dataSet, "Patients", "firstname", 0)),
                    MiddleName = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "middleinitial", 0)),
                    Title = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "title", 0)),
                    DateOfBirth = HL7.getNullableDateTime(HL7.getValue(dataSet, "Patients", "dob", 0)),
                    Sex = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "sex", 0)),
                    RaceCode = HL7.getString(HL7.getValue(dataSet, "races", "CompassCode", 0)),
                    RaceDescription = HL7.getString(HL7.getValue(dataSet, "races", "description", 0)),
                    Address = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "address", 0)),
                    Apt = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "apt", 0)),
                    City = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "city", 0)),
                    State = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "state", 0)),
                    Zip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "zip", 0)), HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "zip4", 0))),

                    PatientContact = new List<ContactInfo>
					{
						new ContactInfo
						{
							// The contact list order is fixed: the first entry holds the home
							// phone together with the e-mail, the second only the cell.
							// UpdatePatientPresentAddress, on the incoming side, likewise takes
							// the cell from the second '~'-separated repetition of its phone
							// field.
							Number = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "homephone", 0)),
							EmailAddress = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "email", 0)),
						},
						new ContactInfo
						{
							Number = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "cell", 0)),
						}
					},

                    WorkPhone = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "phone", 0)),
                    LanguageCode = HL7.getString(HL7.getValue(dataSet, "patientlanguages", "ISO_Code639_2b", 0)),
                    LanguageDescription = HL7.getString(HL7.getValue(dataSet, "patientlanguages", "Language", 0)),
                    MaritalStatusCode = HL7.getString(HL7.getValue(dataSet, "MaritalStatus", "Code", 0)),
                    MaritalStatusDescription = HL7.getString(HL7.getValue(dataSet, "MaritalStatus", "Name", 0)),
                    SocialSecurityNumber = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "SSN", 0)),
                    EthnicGroupCode = HL7.getString(HL7.getValue(dataSet, "Ethnics", "CompassCode", 0)),
                    EthnicGroupDescription = HL7.getString(HL7.getValue(dataSet, "Ethnics", "description", 0)),
                    DeathDate = HL7.getNullableDateTime(HL7.getValue(dataSet, "Patients", "DeathDate", 0)),
                    DeathDateIndicator = (HL7.getNullableDateTime(HL7.getValue(dataSet, "Patients", "DeathDate", 0)) != null) ? true : false, 

				},
                Provider = new JaltaLio.HL7.Compass.Outgoing.ProviderInfo
                {
                    Code = "O",
                    ServiceFacilityExternalId = HL7.getString(HL7.getValue(dataSet, "servicefacilities", "external_Id", 0)),
                    ServiceFacilityName = HL7.getString(HL7.getValue(dataSet, "servicefacilities", "name", 0)),
                    ProviderExternalId = HL7.getString(HL7.getValue(dataSet, "providers", "external_Id", 0)),
                    ProviderLastName = HL7.getString(HL7.getValue(dataSet, "providers", "lastname", 0)),
                    ProviderFirstName = HL7.getString(HL7.getValue(dataSet, "providers", "firstname", 0)),
                    ProviderMiddleName = HL7.getString(HL7.getValue(dataSet, "providers", "middle", 0)),
                    ProviderNPI = HL7.getString(HL7.getValue(dataSet, "providers", "npi", 0)),
                    ProviderCode = "NPI",
                    ReferringProviderNPI = HL7.getString(HL7.getValue(dataSet, "referringdoctors", "npi", 0)),
                    ReferringProviderLastName = HL7.getString(HL7.getValue(dataSet, "referringdoctors", "lastname", 0)),
                    ReferringProviderFirstName = HL7.getString(HL7.getValue(dataSet, "referringdoctors", "firstname", 0)),
                    ReferringProviderMiddleName = HL7.getString(HL7.getValue(dataSet, "referringdoctors", "middle", 0)),
                },
                PatientGeneral = GetGeneralInfo(dataSet),
                Insurance = GetInsurance(dataSet)
            };
            // Serializes the message and queues it for sending. The trigger row is expected to
            // have a CreatedDate, because Convert.ToDateTime on a null value gives
            // DateTime.MinValue.
            strMessage = patientMessage.Serialize();
            Client.HL7.CreateMessage(strMessage);
        }

        /// <summary>
        /// Builds a DFT P03 message whose patient and provider segments copy the ones in
        /// patientProcessed field for field. The guarantor and insurance parts are never set here;
        /// GetChargeInfo supplies the charge lines instead. Because the two builders are copies
        /// rather than shared code, a change to the patient or provider segment has to be made in
        /// both places to keep the two message kinds consistent.
        /// </summary>
        private void ChargeProcessed(HL7.Config config, DataSet dataSet)
        {
            string strMessage;
            // Unlike the patient builder, the message type and event type are not passed in but
            // fixed to DFT and P03, so every charge, whatever its nature, is sent as the same
            // event.
            JaltaLio.HL7.Compass.Outgoing.PatientMessage patientMessage = new JaltaLio.HL7.Compass.Outgoing.PatientMessage
            {
                Header = new JaltaLio.HL7.Compass.Outgoing.HeaderInfo
                {
                    SendingApplication = config.CompassApplicationId,
                    SendingFacilityName = config.CompassFacilityId,
                    RecevingApplication = config.CompassThirdPartyApplicationId,
                    RecevingFacility = config.CompassThirdPartyFacilityId,
                    Timestamp = HL7.getDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0)),
                    MessageType = "DFT",
                    EventType = "P03",
                    MessageControl = Guid.NewGuid().ToString(),
                },
                Event = new JaltaLio.HL7.Compass.Outgoing.EventInfo
                {
                    EventType = "P03",
                    Timestamp = Convert.ToDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0)),
                },
                Patient = new JaltaLio.HL7.Compass.Outgoing.PatientInfo
                {
                    ExternalId = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "patientnumber", 0)),
                    InternalId = HL7.getString(HL7.getValue(dataSet, "Patients", "patientid", 0)),
                    LastName = HL7.getString(HL7.getValue(dataSet, "Patients", "lastname", 0)),
                    FirstName = HL7.getString(HL7.getValue(dataSet, "Patients", "firstname", 0)),
                    MiddleName = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "middleinitial", 0)),
                    Title = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "title", 0)),
                    DateOfBirth = HL7.getNullableDateTime(HL7.getValue(dataSet, "Patients", "dob", 0)),
                    Sex = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "sex", 0)),
                    RaceCode = HL7.getString(HL7.getValue(dataSet, "races", "CompassCode", 0)),
                    RaceDescription = HL7.getString(HL7.getValue(dataSet, "races", "description", 0)),
                    Address = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "address", 0)),
                    Apt = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "apt", 0)),
                    City = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "city", 0)),
                    State = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "state", 0)),
                    Zip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "zip", 0)), HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "zip4", 0))),

                    PatientContact = new List<ContactInfo>
					{
						new ContactInfo
						{
							// Same two-entry order as in the patient message: home phone with
							// e-mail first, cell phone second.
							Number = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "homephone", 0)),
							EmailAddress = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "email", 0)),
						},
						new ContactInfo
						{
							Number = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "cell", 0)),
						}
					},

                    WorkPhone = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "phone", 0)),
                    LanguageCode = HL7.getString(HL7.getValue(dataSet, "patientlanguages", "ISO_Code639_2b", 0)),
                    LanguageDescription = HL7.getString(HL7.getValue(dataSet, "patientlanguages", "Language", 0)),
                    MaritalStatusCode = HL7.getString(HL7.getValue(dataSet, "MaritalStatus", "Code", 0)),
                    MaritalStatusDescription = HL7.getString(HL7.getValue(dataSet, "MaritalStatus", "Name", 0)),
                    SocialSecurityNumber = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "SSN", 0)),
                    EthnicGroupCode = HL7.getString(HL7.getValue(dataSet, "Ethnics", "CompassCode", 0)),
                    EthnicGroupDescription = HL7.getString(HL7.getValue(dataSet, "Ethnics", "description", 0)),
                    DeathDate = HL7.getNullableDateTime(HL7.getValue(dataSet, "Patients", "DeathDate", 0)),
                    DeathDateIndicator = (HL7.getNullableDateTime(HL7.getValue(dataSet, "Patients", "DeathDate", 0)) != null) ? true : false,
                },

                Provider = new JaltaLio.HL7.Compass.Outgoing.ProviderInfo
                {
                    Code = "O",
                    ServiceFacilityExternalId = HL7.getString(HL7.getValue(dataSet, "servicefacilities", "external_Id", 0)),
                    ServiceFacilityName = HL7.getString(HL7.getValue(dataSet, "servicefacilities", "name", 0)),
                    ProviderExternalId = HL7.getString(HL7.getValue(dataSet, "providers", "external_Id", 0)),
                    ProviderLastName = HL7.getString(HL7.getValue(dataSet, "providers", "lastname", 0)),
                    ProviderFirstName = HL7.getString(HL7.getValue(dataSet, "providers", "firstname", 0)),
                    ProviderMiddleName = HL7.getString(HL7.getValue(dataSet, "providers", "middle", 0)),
                    ProviderNPI = HL7.getString(HL7.getValue(dataSet, "providers", "npi", 0)),
                    ProviderCode = "NPI",
                    ReferringProviderNPI = HL7.getString(HL7.getValue(dataSet, "referringdoctors", "npi", 0)),
                    ReferringProviderLastName = HL7.getString(HL7.getValue(dataSet, "referringdoctors", "lastname", 0)),
                    ReferringProviderFirstName = HL7.getString(HL7.getValue(dataSet, "referringdoctors", "firstname", 0)),
                    ReferringProviderMiddleName = HL7.getString(HL7.getValue(dataSet, "referringdoctors", "middle", 0)),
                },

                ChargeInfo = GetChargeInfo(dataSet),
            };
            strMessage = patientMessage.Serialize();
            // Charge messages are handed to the same Client.HL7.CreateMessage call as patient
            // messages; the method returns nothing and the caller gets no copy of the text.
            Client.HL7.CreateMessage(strMessage);
        }

        /// <summary>
        /// Builds one charge detail per procedure row. SeqId counts from 1, while bill id, date and
        /// name come from the first PatientCharges row.
        /// </summary>
        private List<ChargeInfoDetail> GetChargeInfo(DataSet dataSet)
        {
            // Starts empty, so a null dataset or a dataset without a PatientChargeProcedures table
            // yields an empty list and the DFT message then carries no charge lines instead of
            // failing here.
            List<ChargeInfoDetail> listChargeRecords = new List<ChargeInfoDetail>();

            if (dataSet != null)
            {
                // The name indexer of DataTableCollection returns null for an absent table, which
                // is what the next check relies on.
                DataTable dataTableChargeProcedures = dataSet.Tables["PatientChargeProcedures"];
                if (dataTableChargeProcedures != null)
                {
                    // One charge detail per procedure row. With three procedure rows the SeqIds
                    // come out as "1", "2" and "3", in the row order of the table.
                    for (int nRow = 0; nRow < dataTableChargeProcedures.Rows.Count; nRow++)
                    {
                        // Only Quantity, Amount, ProcCode, Diags and Modifiers change with nRow.
                        // Bill id, bill date, bill name, patient type, facility name and timestamp
                        // repeat the same charge-level values in every detail, so all lines of one
                        // message belong to one bill. Diags and Modifiers both receive the current
                        // procedure row fetched through HL7.getDataRow.
                        ChargeInfoDetail recordCharge = new ChargeInfoDetail
                        {
                            SeqId = (nRow + 1).ToString(),
                            PatientBillId = HL7.getString(HL7.getValue(dataSet, "PatientCharges", "patientchargeid", 0)),
                            BillDate = HL7.getNullableDateTime(HL7.getValue(dataSet, "PatientCharges", "chargedate", 0)),
                            Timestamp = HL7.getDateTime(HL7.getValue(dataSet, "Triggers", "CreatedDate", 0)),
                            Code = "CG",
                            BillName = HL7.getString(HL7.getValue(dataSet, "PatientCharges", "chargename", 0)),
                            Quantity = HL7.getString(HL7.getValue(dataSet, "PatientChargeProcedures", "units", nRow)),
                            Amount = HL7.getString(HL7.getValue(dataSet, "PatientChargeProcedures", "Amount", nRow)),
                            FacilityName = HL7.getString(HL7.getValue(dataSet, "servicefacilities", "name", 0)),
                            PatientType = HL7.getString(HL7.getValue(dataSet, "PatientCharges", "PatientType", 0)),
                            Diags = GetDiags(dataSet, HL7.getDataRow(dataSet, "PatientChargeProcedures", nRow)),
                            ProcCode = HL7.getString(HL7.getValue(dataSet, "PatientChargeProcedures", "proccode", nRow)),
                            Modifiers = GetModifiers(HL7.getDataRow(dataSet, "PatientChargeProcedures", nRow)),
                        };
                        listChargeRecords.Add(recordCharge);
                    }
                }
            }

            return listChargeRecords;
        }

        /// <summary>
        /// Builds the guarantor segment either from the patient or from the responsible party.
        /// SetId is always "1" because only one guarantor is sent.
        /// </summary>
        private PatientGeneralInfo GetGeneralInfo(DataSet dataSet)
        {
            bool bPatientSameAsGuarantor = true;
            // Only the first PatientRespParty row is looked at; any further rows do not change
            // which branch is taken.
            DataRow dataRowRespParty = dataSet.FirstOrDefaultByTableName("PatientRespParty");
            if (dataRowRespParty != null)
            {
                // No relationship or "SELF" means the patient is their own guarantor, and the GT1
                // data then comes from the patient's own records. This is also the case when there
                // is no responsible party row at all.
                bPatientSameAsGuarantor = dataRowRespParty["RelationShip"].ToString().ToUpper() == "" || dataRowRespParty["RelationShip"].ToString().ToUpper() == "SELF";
            }
            // The relationship is upper-cased before the comparison, so "self", "Self" and "SELF"
            // all choose the patient branch. The text is not trimmed, so a value with surrounding
            // spaces, and any other text, chooses the responsible-party branch.
            if (bPatientSameAsGuarantor)
            {
                // Patient branch: names, address, phones, birth date, sex and SSN come from the
                // patient tables, but RelationShip and Employer are still read from
                // PatientRespParty. The employer's address, phone, extension, status and
                // occupation come from PatientEmployerAddress, and the home country code from its
                // own PatientPresentAddressCountryCode table.
                return new JaltaLio.HL7.Compass.Outgoing.PatientGeneralInfo
                {
                    SetId = "1",
                    LastName = HL7.getString(HL7.getValue(dataSet, "Patients", "LastName", 0)),
                    FirstName = HL7.getString(HL7.getValue(dataSet, "Patients", "FirstName", 0)),
                    MiddleName = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "MiddleInitial", 0)),
                    Address = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "Address", 0)),
                    Apt = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "Apt", 0)),
                    City = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "City", 0)),
                    State = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "State", 0)),
                    Zip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "Zip", 0)), HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "Zip4", 0))),
                    CountryCode = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddressCountryCode", "CountryCode", 0)),
                    PatientHomePhone = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "HomePhone", 0)),
                    PatientCellPhone = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "Cell", 0)),
                    DateOfBirth = HL7.getNullableDateTime(HL7.getValue(dataSet, "Patients", "dob", 0)),
                    Sex = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "Sex", 0)),
                    RelationShip = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "RelationShip", 0)),
                    SSN = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "SSN", 0)),
                    Employer = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Employer", 0)),
                    EmployerAddress = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "Address", 0)),
                    EmployerCity = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "City", 0)),
                    EmployerState = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "State", 0)),
                    EmployerZip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "Zip", 0)), HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "Zip4", 0))),
                    EmployerCountryCode = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "CountryCode", 0)),
                    EmployerPhone = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "Phone", 0)),
                    Ext1 = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "Ext", 0)),
                    EmployeeStatusText = HL7.GetEmployeeStatusText(HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "EmployeeStatus", 0))),
                    Occupation = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "Occupation", 0)),
                };
            }
            else
            {
                // Responsible-party branch: every field is read from the first PatientRespParty
                // row, except the two country codes, which come from their own tables,
                // PatientRespPartyCountryCode and PatientRespPartyEmployerCountryCode.
                return new JaltaLio.HL7.Compass.Outgoing.PatientGeneralInfo
                {
                    SetId = "1",
                    LastName = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "LastName", 0)),
                    FirstName = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "FirstName", 0)),
                    MiddleName = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "MiddleInitial", 0)),
                    Address = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Address", 0)),
                    Apt = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Apt", 0)),
                    City = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "City", 0)),
                    State = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "State", 0)),
                    Zip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Zip", 0)), HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Zip4", 0))),
                    CountryCode = HL7.getString(HL7.getValue(dataSet, "PatientRespPartyCountryCode", "CountryCode", 0)),
                    PatientHomePhone = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "HomePhone", 0)),
                    PatientCellPhone = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Cell", 0)),
                    DateOfBirth = HL7.getNullableDateTime(HL7.getValue(dataSet, "PatientRespParty", "dob", 0)),
                    Sex = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Sex", 0)),
                    RelationShip = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "RelationShip", 0)),
                    SSN = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "SSN", 0)),
                    Employer = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Employer", 0)),
                    EmployerAddress = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "EmployerAddress", 0)),
                    EmployerCity = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "EmployerCity", 0)),
                    EmployerState = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "EmployerState", 0)),
                    EmployerZip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "EmployerZip", 0)), HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "EmployerZip4", 0))),
                    EmployerCountryCode = HL7.getString(HL7.getValue(dataSet, "PatientRespPartyEmployerCountryCode", "CountryCode", 0)),
                    EmployerPhone = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "EmployerPhone", 0)),
                    Ext1 = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Ext1", 0)),
                    EmployeeStatusText = HL7.GetEmployeeStatusText(HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "EmployeeStatus", 0))),
                    Occupation = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Occupation", 0)),
                };
            }
        }

        /// <summary>
        /// Produces the insurance records for the patient message. Each insurance row that passes
        /// the filters adds exactly two list entries, an IN1 record followed by an IN2 record, so
        /// the returned list always has an even length.
        /// </summary>
        private List<InsuranceInfo> GetInsurance(DataSet dataSet)
        {
            // Returned empty for a null dataset, for a dataset without a PatientInsurance table
            // and for a table with no rows; the message then carries no insurance segments.
            List<InsuranceInfo> listInsuranceRecords = new List<InsuranceInfo>();

            if (dataSet != null)
            {
                DataTable dataTableInsurance = dataSet.Tables["PatientInsurance"];
                // Fetched once per call and consulted only inside the loop, for the type filter.
                DataTable dataTableListPatientInsuranceTypes = dataSet.Tables["ListPatientInsuranceTypes"];
                if (dataTableInsurance != null)
                {
                    if (dataTableInsurance.Rows.Count > 0)
                    {
                        // Rows are visited in table order, and that order fixes both the SeqIds
                        // and the order of the IN1/IN2 pairs in the message.
                        for (int nRow = 0; nRow < dataTableInsurance.Rows.Count; nRow++)
                        {
                            // Insured type 0 means the patient is the insured, 1 means the
                            // responsible party and 2 means a separately stored insured. These
                            // values decide which tables the insured fields are read from.
                            int nInsuredType = Convert.ToInt32(dataTableInsurance.Rows[nRow]["InsuredType"]);
                            // InsuranceType is the key into ListPatientInsuranceTypes, both for
                            // the filter below and for the coordination-of-benefits priority. For
                            // a type of 3 the Select filter reads "PatientInsuranceTypeId = 3".
                            // Like InsuredType, it goes through Convert.ToInt32, which throws on
                            // DBNull, so every row needs both columns filled.
                            int nInsuranceType = Convert.ToInt32(dataTableInsurance.Rows[nRow]["InsuranceType"]);

                            // The type table is used without a null check, so a dataset that has
                            // PatientInsurance rows but no ListPatientInsuranceTypes table throws
                            // here.
                            DataRow dataRowListPatientInsuranceTypes = dataTableListPatientInsuranceTypes.Select("PatientInsuranceTypeId = " + nInsuranceType.ToString()).FirstOrDefault();
                            // Rows whose insurance type has no entry in the type list are sent
                            // only when the patient is the insured. This keeps the description
                            // test below from dereferencing null.
                            if (dataRowListPatientInsuranceTypes != null || nInsuredType == 0)
                            {
                                // Types whose description contains "old" are left out, unless the
                                // patient is the insured.
                                if(nInsuredType == 0 || !dataRowListPatientInsuranceTypes["Description"].ToString().ToLower().Contains("old"))
                                { 
                                    // Insured type 2: every insured field comes from the
                                    // i-prefixed columns of the same insurance row nRow. The plan
                                    // classification fields are found in two steps: the row's
                                    // InsuranceId selects an InsurancePlans row, whose
                                    // PlanClassificationId then selects a
                                    // ListInsurancePlanClassifications row.
                                    // CoordinationOfBenefitsPriority is derived from the insurance
                                    // type's Code; on the way back in, UpdatePatientInsurance
                                    // turns "1", "2" and "3" into "P", "S" and "T".
                                    if (nInsuredType == 2)
                                    {
                                        // Each sent policy is added as an IN1/IN2 pair that shares
                                        // the row-based SeqId. This means SeqIds can skip numbers
                                        // where rows were filtered out.
                                        InsuranceInfo1 recordInsurance1 = new InsuranceInfo1
                                        {
                                            SeqId = (nRow + 1).ToString(),
                                            Code = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Code", nRow)),
                                            IngenixId = HL7.getString(HL7.getValueById(dataSet, "InsurancePlans", "InsurancePlanId", dataTableInsurance.Rows[nRow]["InsuranceId"].ToString(), "IngenixPlanId")),
                                            Company = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Company", nRow)),
                                            Address = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Address", nRow)),
                                            City = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "City", nRow)),
                                            State = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "State", nRow)),
                                            Zip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "zip", nRow)), HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "zip4", nRow))),
                                            Phone = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Phone", nRow)),
                                            InsGroup = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "InsGroup", nRow)),
                                            GroupName = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "GroupName", nRow)),
                                            EffectiveDate = HL7.getDateTime(HL7.getValue(dataSet, "PatientInsurance", "EffectiveDt", nRow)),
                                            ExpiresDate = HL7.getDateTime(HL7.getValue(dataSet, "PatientInsurance", "ExpiresDt", nRow)),
                                            PlanClassificationCode = HL7.getString(HL7.getValueById(dataSet, "ListInsurancePlanClassifications", "InsurancePlanClassificationId", HL7.getString(HL7.getValueById(dataSet, "InsurancePlans", "InsurancePlanId", dataTableInsurance.Rows[nRow]["InsuranceId"].ToString(), "PlanClassificationId")), "Description")),
                                            PlanClassification = HL7.getString(HL7.getValueById(dataSet, "ListInsurancePlanClassifications", "InsurancePlanClassificationId", HL7.getString(HL7.getValueById(dataSet, "InsurancePlans", "InsurancePlanId", dataTableInsurance.Rows[nRow]["InsuranceId"].ToString(), "PlanClassificationId")), "Code")),
                                            iLastname = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iLastname", nRow)),
                                            iFirstname = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iFirstname", nRow)),
                                            iMiddleInitial = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iMiddleInitial", nRow)),
                                            iRelationship = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iRelationship", nRow)),
                                            iDateOfBirth = HL7.getNullableDateTime(HL7.getValue(dataSet, "PatientInsurance", "iDob", nRow)),
                                            iAddress = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iAddress", nRow)),
                                            iApt = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iApt", nRow)),
                                            iCity = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iCity", nRow)),
                                            iState = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iState", nRow)),
                                            iZip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iZip", nRow)), HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iZip4", nRow))),
                                            CoordinationOfBenefits = HL7.getString(HL7.getValue(dataSet, "CoordinationOfBenefits", "CoordinationOfBenefits", 0)),
                                            CoordinationOfBenefitsPriority = HL7.GetCoordinationOfBenefitsPriority(HL7.getString(HL7.getValueById(dataSet, "ListPatientInsuranceTypes", "PatientInsuranceTypeId", dataTableInsurance.Rows[nRow]["InsuranceType"].ToString(), "Code"))), 
                                            Policy = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Policy", nRow)),
                                            EmployeeStatusText = HL7.GetEmployeeStatusText(HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "EmployeeStatus", nRow))),
                                            Sex = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Sex", nRow)),
                                            iEmployerAddress = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iEmployerAddress", nRow)),
                                            iEmployerCity = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iEmployerCity", nRow)),
                                            iEmployerState = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iEmployerState", nRow)),
                                            iEmployerZip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iEmployerZip", nRow)), HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iEmployerZip4", nRow))),
                                            PatientInsuranceId = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "PatientInsuranceId", nRow)),
                                        };
                                        // The IN2 half carries only the insured's SSN, employer
                                        // and home phone, here from the same row's i-prefixed
                                        // columns, and shares the SeqId of its IN1 half.
                                        InsuranceInfo2 recordInsurance2 = new InsuranceInfo2
                                        {
                                            SeqId = (nRow + 1).ToString(),
                                            iSsn = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iSsn", nRow)),
                                            iEmployer = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iEmployer", nRow)),
                                            iHomePhone = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "iHomePhone", nRow)),
                                        };

                                        // IN1 is added before IN2, so the list alternates IN1, IN2
                                        // for each policy that is sent.
                                        listInsuranceRecords.Add(recordInsurance1);
                                        listInsuranceRecords.Add(recordInsurance2);
                                    }
                                    else if (nInsuredType == 1)
                                    {
                                        // Insured type 1: company, plan, group, dates, policy and
                                        // classification still come from the insurance row nRow,
                                        // but every insured person field is read from row 0 of
                                        // PatientRespParty. Several policies with this type
                                        // therefore all name the same insured person.
                                        InsuranceInfo1 recordInsurance1 = new InsuranceInfo1
                                        {
                                            SeqId = (nRow + 1).ToString(),
                                            Code = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Code", nRow)),
                                            IngenixId = HL7.getString(HL7.getValueById(dataSet, "InsurancePlans", "InsurancePlanId", dataTableInsurance.Rows[nRow]["InsuranceId"].ToString(), "IngenixPlanId")),
                                            Company = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Company", nRow)),
                                            Address = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Address", nRow)),
                                            City = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "City", nRow)),
                                            State = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "State", nRow)),
                                            Zip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "zip", nRow)), HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "zip4", nRow))),
                                            Phone = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Phone", nRow)),
                                            InsGroup = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "InsGroup", nRow)),
                                            GroupName = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "GroupName", nRow)),
                                            EffectiveDate = HL7.getDateTime(HL7.getValue(dataSet, "PatientInsurance", "EffectiveDt", nRow)),
                                            ExpiresDate = HL7.getDateTime(HL7.getValue(dataSet, "PatientInsurance", "ExpiresDt", nRow)),
                                            PlanClassificationCode = HL7.getString(HL7.getValueById(dataSet, "ListInsurancePlanClassifications", "InsurancePlanClassificationId", HL7.getString(HL7.getValueById(dataSet, "InsurancePlans", "InsurancePlanId", dataTableInsurance.Rows[nRow]["InsuranceId"].ToString(), "PlanClassificationId")), "Description")),
                                            PlanClassification = HL7.getString(HL7.getValueById(dataSet, "ListInsurancePlanClassifications", "InsurancePlanClassificationId", HL7.getString(HL7.getValueById(dataSet, "InsurancePlans", "InsurancePlanId", dataTableInsurance.Rows[nRow]["InsuranceId"].ToString(), "PlanClassificationId")), "Code")),
                                            iLastname = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Lastname", 0)),
                                            iFirstname = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Firstname", 0)),
                                            iMiddleInitial = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "MiddleInitial", 0)),
                                            iRelationship = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Relationship", 0)),
                                            iDateOfBirth = HL7.getNullableDateTime(HL7.getValue(dataSet, "PatientRespParty", "dob", 0)),
                                            iAddress = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Address", 0)),
                                            iApt = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Apt", 0)),
                                            iCity = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "city", 0)),
                                            iState = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "state", 0)),
                                            iZip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Zip", 0)), HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Zip4", 0))),
                                            CoordinationOfBenefits = HL7.getString(HL7.getValue(dataSet, "CoordinationOfBenefits", "CoordinationOfBenefits", 0)),
                                            CoordinationOfBenefitsPriority = HL7.GetCoordinationOfBenefitsPriority(HL7.getString(HL7.getValueById(dataSet, "ListPatientInsuranceTypes", "PatientInsuranceTypeId", dataTableInsurance.Rows[nRow]["InsuranceType"].ToString(), "Code"))), 
                                            Policy = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Policy", nRow)),
                                            EmployeeStatusText = HL7.GetEmployeeStatusText(HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "EmployeeStatus", 0))),
                                            Sex = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Sex", 0)),
                                            iEmployerAddress = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "EmployerAddress", 0)),
                                            iEmployerCity = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "EmployerCity", 0)),
                                            iEmployerState = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "EmployerState", 0)),
                                            iEmployerZip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "EmployerZip", 0)), HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "EmployerZip4", 0))),
                                            PatientInsuranceId = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "PatientInsuranceId", nRow)),
                                        };
                                        // The insured SSN, employer and home phone also come from
                                        // the first responsible-party row.
                                        InsuranceInfo2 recordInsurance2 = new InsuranceInfo2
                                        {
                                            SeqId = (nRow + 1).ToString(),
                                            iSsn = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "ssn", 0)),
                                            iEmployer = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "Employer", 0)),
                                            iHomePhone = HL7.getString(HL7.getValue(dataSet, "PatientRespParty", "HomePhone", 0)),
                                        };

                                        listInsuranceRecords.Add(recordInsurance1);
                                        listInsuranceRecords.Add(recordInsurance2);
                                    }
                                    else if (nInsuredType == 0)
                                    {
                                        // Insured type 0: the insured person is the patient, so
                                        // names, birth date, address and sex come from the patient
                                        // tables, employer data from PatientEmployerAddress, and
                                        // the relationship is the fixed text "Self" rather than a
                                        // stored value.
                                        InsuranceInfo1 recordInsurance1 = new InsuranceInfo1
                                        {
                                            SeqId = (nRow + 1).ToString(),
                                            Code = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Code", nRow)),
                                            IngenixId = HL7.getString(HL7.getValueById(dataSet, "InsurancePlans", "InsurancePlanId", dataTableInsurance.Rows[nRow]["InsuranceId"].ToString(), "IngenixPlanId")),
                                            Company = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Company", nRow)),
                                            Address = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Address", nRow)),
                                            City = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "City", nRow)),
                                            State = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "State", nRow)),
                                            Zip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "zip", nRow)), HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "zip4", nRow))),
                                            Phone = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Phone", nRow)),
                                            InsGroup = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "InsGroup", nRow)),
                                            GroupName = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "GroupName", nRow)),
                                            EffectiveDate = HL7.getDateTime(HL7.getValue(dataSet, "PatientInsurance", "EffectiveDt", nRow)),
                                            ExpiresDate = HL7.getDateTime(HL7.getValue(dataSet, "PatientInsurance", "ExpiresDt", nRow)),
                                            PlanClassificationCode = HL7.getString(HL7.getValueById(dataSet, "ListInsurancePlanClassifications", "InsurancePlanClassificationId", HL7.getString(HL7.getValueById(dataSet, "InsurancePlans", "InsurancePlanId", dataTableInsurance.Rows[nRow]["InsuranceId"].ToString(), "PlanClassificationId")), "Description")),
                                            PlanClassification = HL7.getString(HL7.getValueById(dataSet, "ListInsurancePlanClassifications", "InsurancePlanClassificationId", HL7.getString(HL7.getValueById(dataSet, "InsurancePlans", "InsurancePlanId", dataTableInsurance.Rows[nRow]["InsuranceId"].ToString(), "PlanClassificationId")), "Code")),
                                            iLastname = HL7.getString(HL7.getValue(dataSet, "Patients", "Lastname", 0)),
                                            iFirstname = HL7.getString(HL7.getValue(dataSet, "Patients", "Firstname", 0)),
                                            iMiddleInitial = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "MiddleInitial", 0)),
                                            iRelationship = "Self",
                                            iDateOfBirth = HL7.getNullableDateTime(HL7.getValue(dataSet, "Patients", "dob", 0)),
                                            iAddress = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "Address", 0)),
                                            iApt = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "Apt", 0)),
                                            iCity = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "city", 0)),
                                            iState = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "state", 0)),
                                            iZip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "Zip", 0)), HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "Zip4", 0))),
                                            CoordinationOfBenefits = HL7.getString(HL7.getValue(dataSet, "CoordinationOfBenefits", "CoordinationOfBenefits", 0)),
                                            CoordinationOfBenefitsPriority = HL7.GetCoordinationOfBenefitsPriority(HL7.getString(HL7.getValueById(dataSet, "ListPatientInsuranceTypes", "PatientInsuranceTypeId", dataTableInsurance.Rows[nRow]["InsuranceType"].ToString(), "Code"))), 
                                            Policy = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "Policy", nRow)),
                                            EmployeeStatusText = HL7.GetEmployeeStatusText(HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "EmployeeStatus", 0))),
                                            Sex = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "Sex", 0)),
                                            iEmployerAddress = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "Address", 0)),
                                            iEmployerCity = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "City", 0)),
                                            iEmployerState = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "State", 0)),
                                            iEmployerZip = HL7.getZip9(HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "Zip", 0)), HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "Zip4", 0))),
                                            PatientInsuranceId = HL7.getString(HL7.getValue(dataSet, "PatientInsurance", "PatientInsuranceId", nRow)),
                                        };
                                        // For the patient as insured, the SSN comes from
                                        // PatientPersonalInfo, the employer from
                                        // PatientEmployerAddress and the home phone from
                                        // PatientPresentAddress.
                                        InsuranceInfo2 recordInsurance2 = new InsuranceInfo2
                                        {
                                            SeqId = (nRow + 1).ToString(),
                                            iSsn = HL7.getString(HL7.getValue(dataSet, "PatientPersonalInfo", "ssn", 0)),
                                            iEmployer = HL7.getString(HL7.getValue(dataSet, "PatientEmployerAddress", "Employer", 0)),
                                            iHomePhone = HL7.getString(HL7.getValue(dataSet, "PatientPresentAddress", "HomePhone", 0)),
                                        };

                                        listInsuranceRecords.Add(recordInsurance1);
                                        listInsuranceRecords.Add(recordInsurance2);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // An InsuredType other than 0, 1 or 2 passes the filters above but matches no branch,
            // so such a row adds nothing to the list.
            return listInsuranceRecords;
        }

        /// <summary>
        /// Builds the diagnosis list for one procedure row. The codes and their ICD version columns
        /// are read from the first PatientCharges row, because the procedure row only holds the
        /// selection mask.
        /// </summary>
        private List<DiagInfo> GetDiags(DataSet dataSet, DataRow dataRowPatientChargeProcedures)
        {
            // Diagnoses are added in ascending DiagCode order, because the loop runs from bit 1
            // upward, regardless of the order in which codes were entered.
            List<DiagInfo> listDiagInfo = new List<DiagInfo>();

            // Convert.ToInt32 throws on a DBNull "diagnosis" value, so every procedure row is
            // expected to carry a mask. A mask of 0 yields an empty list.
            int nDiagsPatientCharges = Convert.ToInt32(dataRowPatientChargeProcedures["diagnosis"]);

            // The procedure row's "diagnosis" value is a bit mask over the eight charge-level
            // codes DiagCode1..DiagCode8. Bit n-1 selects code n. For example, a mask of 5 (binary
            // 101) picks DiagCode1 and DiagCode3, in that order.
            for (int nBit = 1; nBit <= 8; nBit++)
            {
                // Math.Pow gives 1, 2, 4, ... 128 for nBit 1..8, so only the low eight bits of the
                // mask are ever looked at.
                if ((nDiagsPatientCharges & Convert.ToInt32(Math.Pow(2, nBit - 1))) != 0)
                {
                    // For nBit 3 the two column names are "DiagCode3" and "diagcode3icdversion";
                    // both are read from the same charge row.
                    string strDiagCode = string.Format("DiagCode{0}", nBit);
                    string strDiagCodeVersion = string.Format("diagcode{0}icdversion", nBit);
                    // Code and ICD version come from charge row 0, so two procedures with the same
                    // mask list identical diagnoses.
                    DiagInfo record = new DiagInfo
                    {
                        DiagCode = HL7.getString(HL7.getValue(dataSet, "PatientCharges", strDiagCode, 0)),
                        DiagCodeVersion = HL7.getString(HL7.getValue(dataSet, "PatientCharges", strDiagCodeVersion, 0)),
                    };
                    listDiagInfo.Add(record);
                    // At most four diagnoses are kept per procedure. Set bits above the fourth one
                    // found are ignored, even when they are set.
                    if (listDiagInfo.Count >= 4)
                    {
                        break;
                    }
                }
            }

            // Example: a mask of 255 sets all eight bits, yet only DiagCode1 to DiagCode4 are
            // returned because of the limit above. A mask of 6 gives DiagCode2 and DiagCode3.
            return listDiagInfo;
        }

        /// <summary>
        /// Always returns exactly four entries, one per Modifier1..Modifier4 column, so the
        /// positions in the message stay fixed. A blank column becomes a null Modifier rather than
        /// being left out.
        /// </summary>
        private List<ModifierInfo> GetModifiers(DataRow dataRowPatientChargeProcedures)
        {
            List<ModifierInfo> listModifierInfo = new List<ModifierInfo>();

            // The count of four is fixed by the loop, independent of how many columns the row
            // holds.
            for (int nIndex = 1; nIndex <= 4; nIndex++)
            {
                // The names run "Modifier1" to "Modifier4", and each must exist on the row,
                // because the DataRow name indexer throws ArgumentException for an unknown column.
                string strModifier = string.Format("Modifier{0}", nIndex);
                // A DBNull value becomes an empty string through ToString, so a database null and
                // an empty text both end as a null Modifier.
                ModifierInfo record = new ModifierInfo
                {
                    Modifier = dataRowPatientChargeProcedures[strModifier].ToString() != "" ? dataRowPatientChargeProcedures[strModifier].ToString() : null,
                };
                listModifierInfo.Add(record);
            }

            return listModifierInfo;
        }

        /// <summary>
        /// Sends the acknowledgement as the response to the stored incoming message nMessageId.
        /// </summary>
        private void AckProcessed(HL7.Config config, int nMessageId, DateTime dtTimestamp, string strMessageControl, bool bError, string strError)
        {
            // "AA" accepts the message and "AE" reports an application error. An error segment is
            // added only in the "AE" case.
            string strResult = (!bError ? "AA" : "AE");
            // The received control id is written twice, into the header and into the
            // acknowledgement segment, and the header's event type is left empty. The sending and
            // receiving identifiers come from the same configuration values the outgoing messages
            // use.
            JaltaLio.HL7.Compass.Outgoing.AckMessage messageAck = new JaltaLio.HL7.Compass.Outgoing.AckMessage
            {
                Header = new JaltaLio.HL7.Compass.Outgoing.HeaderAckInfo
                {
                    SendingApplication = config.CompassApplicationId,
                    SendingFacilityName = config.CompassFacilityId,
                    RecevingApplication = config.CompassThirdPartyApplicationId,
                    RecevingFacility = config.CompassThirdPartyFacilityId,
                    Timestamp = dtTimestamp,
                    MessageType = "ACK",
                    EventType = "",
                    MessageControl = strMessageControl,
                },
                Ack = new JaltaLio.HL7.Compass.Outgoing.AckInfo
                {
                    Result = strResult,
                    MessageControl = strMessageControl,
                },
            };
            if (bError)
            {
                // Only the error text is set on the error segment; with bError false the segment
                // stays unset and the serialized acknowledgement carries none.
                messageAck.AckError = new JaltaLio.HL7.Compass.Outgoing.AckErrorInfo
                {
                    ErrorText = strError,
                };
            }
            string strMessage = messageAck.Serialize();
            // Unlike the outgoing methods, which call CreateMessage, this passes nMessageId to
            // CreateResponse so the acknowledgement is stored against the message it answers.
            Client.HL7.CreateResponse(nMessageId, strMessage);
        }

        // Incoming

        public void PatientReceived(HL7.Config config, int nMessageId, JaltaLio.HL7.Compass.Incoming.PatientMessage messageData, out int nPatientId, out bool bError, out string strErrorText)
        {
            // The out values start as success with no patient, so a run without exceptions returns
            // bError false and empty error text.
            bError = false;
            strErrorText = "";
            // -1 is the no-patient value that CreatePatient also starts from and that the check
            // below tests.
            nPatientId = -1;

            // All processing steps sit inside this try, so an exception from any of them does not
            // leave the method; it becomes error text for the acknowledgement instead.
            try
            {
                // The steps run in a fixed order against one patient id. An exception in any of
                // them stops the remaining ones, and the updates already applied stay in place.
                CreatePatient(messageData, out nPatientId);
                // A patient id of -1 skips all detail updates, but an acknowledgement is still
                // sent below.
                if (nPatientId != -1)
                {
                    // Each step receives the same patient id and reads its own part of
                    // messageData; none of them passes a result on to the next.
                    UpdatePatientPersonalInfo(messageData, nPatientId);
                    UpdatePatientPresentAddress(messageData, nPatientId);
                    UpdatePatientEmployerAddress(messageData, nPatientId);
                    UpdatePatientEmergencyContact(messageData, nPatientId);
                    // The responsible party is written before the insurance, so when
                    // UpdatePatientInsurance falls back to the stored responsible party, any GT1
                    // fields written by this step are already stored.
                    UpdatePatientRespParty(messageData, nPatientId);
                    UpdatePatientInsurance(messageData, nPatientId);
                }
            }
            catch (Exception ex)
            {
                // nPatientId keeps whatever CreatePatient assigned before the failure, because an
                // out argument writes straight through to the caller's variable, so an error can
                // come back together with a valid patient id.
                bError = true;
                // CR/LF pairs are replaced by spaces so the error text stays on one line inside
                // the acknowledgement segment.
                strErrorText = ex.Message.Replace("\r\n", " ");
            }

            // The acknowledgement always goes out, whether processing succeeded or failed. It
            // reuses the sender's timestamp and message control id so the sender can pair it with
            // its original message.
            AckProcessed(config, nMessageId, messageData.Header.Timestamp, messageData.Header.MessageControl, bError, strErrorText);
        }

        /// <summary>
        /// Applies the balance records one by one; there is no patient lookup beyond the numeric
        /// PatientId each record carries.
        /// </summary>
        public void BalancesReceived(HL7.Config config, int nMessageId, JaltaLio.HL7.Compass.Incoming.BalancesMessage messageData, out bool bError, out string strErrorText)
        {
            bError = false;
            strErrorText = "";

            // A failure part way through leaves earlier balance updates stored and skips all later
            // records; the acknowledgement then reports the message of the exception that stopped
            // the loop.
            try
            {
                // If BalanceInfo or its record list is null, the resulting exception is caught
                // below and reported as an error acknowledgement, so no balances are written.
                foreach (JaltaLio.HL7.Compass.Incoming.BalanceRecord record in messageData.BalanceInfo.BalanceRecord)
                {
                    // Records whose patient id is 0 or negative are skipped. A non-numeric id
                    // throws, which aborts the rest of the batch and is reported in the
                    // acknowledgement.
                    if (Convert.ToInt32(record.PatientId) > 0)
                    {
                        // ThirdPartyNote.ToString() throws when the note is null, and this also
                        // ends the batch.
                        Client.Patients.UpdatePatientBalance(Convert.ToInt32(record.PatientId), Convert.ToDouble(record.InsuranceBalanceDue), Convert.ToDouble(record.PatientBalanceDue), Convert.ToDouble(record.DelinquentBalanceDue), record.ThirdPartyNote.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                bError = true;
                strErrorText = ex.Message.Replace("\r\n", " ");
            }

            // The balance message carries its header under BalanceHeader, whose timestamp and
            // control id are echoed back.
            AckProcessed(config, nMessageId, messageData.BalanceHeader.Timestamp, messageData.BalanceHeader.MessageControl, bError, strErrorText);
        }

        /// <summary>
        /// Synchronises insurance plans from the received list. Each record is handled on its own;
        /// an exception on one record stops the loop, plan writes already made stay stored, and the
        /// failure is reported in the acknowledgement.
        /// </summary>
        public void InsuranceReceived(HL7.Config config, int nMessageId, JaltaLio.HL7.Compass.Incoming.InsurancesMessage messageData, out bool bError, out string strErrorText)
        {
            bError = false;
            strErrorText = "";

            try
            {
                foreach (JaltaLio.HL7.Compass.Incoming.InsuranceRecord record in messageData.Insurance.InsuranceRecord)
                {
                    // Null address parts and a null ZIP become empty strings so that the length
                    // tests below can run; Company, City and State are passed on as received.
                    string strAddress = record.Address1 ?? "";
                    string strAddress2 = record.Address2 ?? "";
                    // Punctuation is stripped from the phone; a null phone stays null, because
                    // CleanText returns null for null input.
                    string strPhone = CleanText(record.Phone);
                    string strZip = record.Zip ?? "";
                    string strZip4 = "";

                    // The second address line is appended to the first with a single space,
                    // because the plan record has only one address field.
                    if (strAddress2.Length > 0)
                    {
                        // For example "12 Main St" and "Suite 4" are stored as "12 Main St Suite
                        // 4".
                        strAddress = strAddress + " " + strAddress2;
                    }

                    // A nine-digit ZIP is split into the five-digit code and the four-digit
                    // extension, so "123456789" becomes "12345" and "6789". Any other length is
                    // stored whole, with an empty extension.
                    if (strZip.Length == 9)
                    {
                        // The four-digit extension is cut first, while strZip still holds all nine
                        // characters; reversing the two lines would make the second Substring fail
                        // on the shortened value.
                        strZip4 = strZip.Substring(5, 4);
                        strZip = strZip.Substring(0, 5);
                    }

                    // An insurance plan is identified only by its code. A matching plan has its
                    // name, address and phone overwritten, and an unknown code creates a new plan.
                    int nInsurancePlanId = Client.InsurancePlans.GetInsurancePlanIdByCode(record.Code);

                    if (nInsurancePlanId > 0)
                    {
                        // The update sends the cleaned address, ZIP parts and phone plus an empty
                        // last argument. The plan's code and IngenixPlanId are not part of the
                        // update, so they keep their stored values.
                        Client.InsurancePlans.Update(
                            nInsurancePlanId,
                            record.Company,
                            strAddress,
                            record.City,
                            record.State,
                            strZip,
                            strZip4,
                            strPhone,
                            "");
                    }
                    else
                    {
                        // Only the insert stores record.Code and record.IngenixPlanId; every
                        // argument after the phone, except IngenixPlanId, is a fixed empty, false
                        // or zero value.
                        Client.InsurancePlans.Insert(
                            record.Company,
                            record.Code,
                            strAddress,
                            record.City,
                            record.State,
                            strZip,
                            strZip4,
                            strPhone,
                            "",
                            false,
                            "",
                            "",
                            "",
                            false,
                            false,
                            record.IngenixPlanId,
                            0,
                            0,
                            0,
                            0,
                            false,
                            false,
                            "");
                    }
                }
            }
            catch (Exception ex)
            {
                bError = true;
                strErrorText = ex.Message.Replace("\r\n", " ");
            }

            AckProcessed(config, nMessageId, messageData.InsuranceHeader.Timestamp, messageData.InsuranceHeader.MessageControl, bError, strErrorText);
        }

        /// <summary>
        /// Resolves the message to a local patient id, creating the patient if needed. The id is
        /// returned through nPatientId and is -1 only if nothing sets it.
        /// </summary>
        private void CreatePatient(JaltaLio.HL7.Compass.Incoming.PatientMessage messageData, out int nPatientId)
        {
            // Starts at -1 and is then refined by up to three lookups; each later lookup runs only
            // while the id is still below 1.
            nPatientId = -1;

            DateTime dtDeathDate = new DateTime(1900, 1, 1);

            string strDeathDate = messageData.Patient.DeathDate;
            // A death date is applied only when the indicator is also set. The string is read as
            // yyyyMMdd by position, so a value shorter than 8 characters throws. 1900-01-01 stands
            // for "no death date".
            if ((strDeathDate != null) && (strDeathDate != "") && (messageData.Patient.DeathDateIndicator == true))
            {
                // The first four characters become the year, the next two the month and the next
                // two the day, joined with hyphens for DateTime.Parse. Anything after the eighth
                // character, such as a time part, is ignored.
                dtDeathDate = DateTime.Parse(strDeathDate.Substring(0, 4) + "-" + strDeathDate.Substring(4, 2) + "-" + strDeathDate.Substring(6, 2));
            }

            // Stays 0 when the external id is empty or not numeric, and the test below treats 0 as
            // no usable external id.
            int nExternalPatientId = 0;
            DataRow dataRowPatient;
            // The patient is matched in order by the external id, read as a numeric patient id,
            // then by the internal id, read as a patient number, then by last name, first name and
            // date of birth. A new patient is created only when all three lookups fail.
            if (messageData.Patient.ExternalId.Length > 0)
            {
                try
                {
                    // A non-numeric external id is ignored rather than treated as an error, and
                    // the lookup moves on to the internal id.
                    nExternalPatientId = Convert.ToInt32(messageData.Patient.ExternalId);
                }
                catch { }
                // Zero and negative numbers are not looked up at all.
                if (nExternalPatientId > 0)
                {
                    dataRowPatient = Client.Patients.GetByPatientId(nExternalPatientId, false);
                    if (dataRowPatient != null)
                    {
                        // The patient id is taken from the returned row rather than reused from
                        // the external id.
                        nPatientId = Convert.ToInt32(dataRowPatient["PatientId"]);
                    }
                }
            }

            if (nPatientId < 1)
            {
                string strInternalId = messageData.Patient.InternalId;
                // Length is read without a null check, so a message without an internal id throws
                // at this point if the external id did not match.
                if (strInternalId.Length > 0)
                {
                    dataRowPatient = Client.Patients.GetByPatientNumber(strInternalId);
                    if (dataRowPatient != null)
                    {
                        nPatientId = Convert.ToInt32(dataRowPatient["PatientId"]);
                    }
                }
            }

            if (nPatientId < 1)
            {
                // Names and date of birth are passed as received; any id of 1 or more returned
                // here ends the search and counts as a match.
                nPatientId = Client.Patients.GetIdByLastNameAndFirstNameAndDob(messageData.Patient.LastName, messageData.Patient.FirstName, messageData.Patient.DateOfBirth);
            }

            if (nPatientId < 1)
            {
                // Both settings default to false when no settings row is returned.
                bool bChartIdBasedInternalId = false;
                bool bPatientNumberBasedInternalId = false;
                DataRow dataRowGlobalSettings = Client.GlobalSettings.GetById();
                if (dataRowGlobalSettings != null)
                {
                    bChartIdBasedInternalId = Convert.ToBoolean(dataRowGlobalSettings["ChartIdBasedInternalId"]);
                    bPatientNumberBasedInternalId = Convert.ToBoolean(dataRowGlobalSettings["PatientNumberBasedInternalId"]);
                }
                // For a new patient, names and date of birth are stored only through this insert,
                // which also receives the two settings. The returned id becomes the out value,
                // which lets the detail updates in PatientReceived proceed.
                nPatientId = Client.Patients.Insert(messageData.Patient.LastName, messageData.Patient.FirstName, messageData.Patient.DateOfBirth, bChartIdBasedInternalId, bPatientNumberBasedInternalId);
                // The default value 1900-01-01 is written here too when the message carries no
                // death date.
                Client.Patients.UpdateDeathDate(nPatientId, dtDeathDate);
            }
            else
            {
                // Flags line up with the arguments of UpdateNamesAndDates. Names are overwritten
                // only when they are non-empty, and dates only when they are after 1900.
                bool[] arrFieldChanged =
                    {
					    true,
					    (messageData.Patient.LastName.Length > 0),
					    (messageData.Patient.FirstName.Length > 0),
					    (messageData.Patient.DateOfBirth.Year > 1900),
					    (dtDeathDate.Year > 1900),
				    };
                // For a matched patient, a message without a death date leaves the stored one as
                // it is, because the default 1900 date fails its flag. The four trailing arguments
                // are fixed to false and nulls.
                Client.Patients.UpdateNamesAndDates(nPatientId,
                    messageData.Patient.LastName,
                    messageData.Patient.FirstName,
                    messageData.Patient.DateOfBirth,
                    dtDeathDate,
                    arrFieldChanged,
                    false, null, null, null);
            }
        }

        /// <summary>
        /// Writes the patient's personal details, race links, primary and other provider links and,
        /// when the settings call for them, a generated patient number, ending with one UpdateInfo
        /// call whose flags leave empty fields untouched.
        /// </summary>
        private void UpdatePatientPersonalInfo(JaltaLio.HL7.Compass.Incoming.PatientMessage messageData, int nPatientId)
        {
            // Each optional text is turned from null into an empty string so that the length tests
            // in the flag array run without null checks.
            string strMiddleInitial = messageData.Patient.MiddleName ?? "";
            string strSex = messageData.Patient.Sex ?? "";
            string strChartId = "";
            // The message's internal id is what is stored as the patient number.
            string strPatientNumber = messageData.Patient.InternalId ?? "";
            string strTitle = messageData.Patient.Title ?? "";
            string strRace = messageData.Patient.RaceDescription ?? "";
            string strEmail = messageData.Patient.Email ?? "";
            if ((strEmail != null) && (strEmail.Length > 0))
            {
                try
                {
                    // Only the first '~'-separated repetition of the e-mail field is kept. Split
                    // always returns at least one element, so this index cannot fail for a
                    // non-empty string.
                    strEmail = strEmail.Split('~')[0];
                }
                catch
                {
                    strEmail = "";
                }
            }
            string strPrimaryLanguage = messageData.Patient.LanguageDescription ?? "";
            string strMaritalStatusCode = messageData.Patient.MaritalStatusCode ?? "";
            string strReligion = messageData.Patient.Religion ?? "";
            string strEthnicGroup = messageData.Patient.EthnicGroupDescription ?? "";

            // Starts as the raw code, so the checks below only replace known letters. For example
            // "M" becomes "Married", while an unlisted "X" is stored as "X".
            string strMaritalStatusDescription = strMaritalStatusCode;
            // Single-letter marital status codes are expanded to the descriptions that are stored.
            // An unknown code is stored as received.
            if (strMaritalStatusCode == "U")
            {
                strMaritalStatusDescription = "Unknown";
            }
            if (strMaritalStatusCode == "S")
            {
                strMaritalStatusDescription = "Single";
            }
            if (strMaritalStatusCode == "M")
            {
                strMaritalStatusDescription = "Married";
            }
            if (strMaritalStatusCode == "D")
            {
                strMaritalStatusDescription = "Divorced";
            }
            if (strMaritalStatusCode == "W")
            {
                strMaritalStatusDescription = "Widowed";
            }
            if (strMaritalStatusCode == "E")
            {
                strMaritalStatusDescription = "Legally Separated";
            }

            strChartId = messageData.Patient.ChartId ?? "";
            string strSSN = messageData.Patient.SSN ?? "";

            string strPrimaryCareProviderExternalId = messageData.Provider.ProviderExternalId ?? "";
            string strPrimaryCareProviderLastName = messageData.Provider.ProviderLastName ?? "";
            string strPrimaryCareProviderFirstName = messageData.Provider.ProviderFirstName ?? "";
            // 0 stands for no provider found and keeps the provider flag false, so the stored
            // provider is left unchanged.
            int cPrimaryCareProviderId = 0;
            int nServiceFacilityId = 0;
            if (strPrimaryCareProviderExternalId != "")
            {
                cPrimaryCareProviderId = Client.Providers.GetIdByExternalId(strPrimaryCareProviderExternalId);
            }
            // A provider name, when present, takes priority over a match found by external id,
            // because it is looked up second and its result replaces the earlier one.
            if ((strPrimaryCareProviderLastName != "") || (strPrimaryCareProviderFirstName != ""))
            {
                cPrimaryCareProviderId = Client.Providers.GetIdByLastNameAndFirstName(strPrimaryCareProviderLastName, strPrimaryCareProviderFirstName);
            }

            string strServiceFacilityExternalId = messageData.Provider.ServiceFacilityExternalId ?? "";
            string strServiceFacilityExternalName = messageData.Provider.ServiceFacilityName ?? "";
            // nServiceFacilityId is still 0 at this point. The facility is looked up first by
            // external id, then by name if that finds nothing.
            if (nServiceFacilityId <= 0)
            {
                if (strServiceFacilityExternalId != "")
                {
                    nServiceFacilityId = Client.ServiceFacilities.GetIdByExternalId(strServiceFacilityExternalId);
                }
            }
            if (nServiceFacilityId <= 0)
            {
                if (strServiceFacilityExternalName != "")
                {
                    // The name lookup runs only when no external id was sent or the external-id
                    // lookup returned 0 or less.
                    nServiceFacilityId = Client.ServiceFacilities.GetIdByName(strServiceFacilityExternalName, true, false);
                }
            }

            // The first three values belong to the PV1 referring provider, used near the end; the
            // next two belong to the PD1 primary care provider and are combined into one name
            // below.
            string strPrimaryCareReferringProviderExternalId = messageData.Provider.ExtReferringProviderId ?? "";
            string strPrimaryCareReferringLastName = messageData.Provider.ReferringProviderLastName ?? "";
            string strPrimaryCareReferringFirstName = messageData.Provider.ReferringProviderFirstName ?? "";
            string strPrimaryCareReferringProviderLastName = messageData.PrimaryCareProvider.PrimaryCareProviderLastName ?? "";
            string strPrimaryCareReferringProviderFirstName = messageData.PrimaryCareProvider.PrimaryCareProviderFirstName ?? "";
            string strPrimaryCareReferringProviderName = "";

            // Builds "Last, First" from the PD1 primary care provider, leaving out the comma when
            // there is no last name.
            if ((strPrimaryCareReferringProviderLastName.Trim() != "") || (strPrimaryCareReferringProviderFirstName.Trim() != ""))
            {
                // Example: last name " Last " and first name "First" give "Last, First"; with only
                // a first name the result is just "First".
                strPrimaryCareReferringProviderName = strPrimaryCareReferringProviderLastName.Trim();
                if (strPrimaryCareReferringProviderName.Length > 0)
                {
                    strPrimaryCareReferringProviderName += ", ";
                }
                strPrimaryCareReferringProviderName += strPrimaryCareReferringProviderFirstName.Trim();
            }

            // The stored chart id and patient number are read only to decide whether new ones must
            // be generated; they are not written back.
            string oldChartID = "";
            string oldPatientNumber = "";
            if (nPatientId > 0)
            {
                DataRow oldDataRow = Client.PatientPersonalInfo.GetChartIdAndPatientNumberByPatientId(nPatientId);
                if (oldDataRow != null)
                {
                    oldChartID = Convert.ToString(oldDataRow["ChartId"]);
                    oldPatientNumber = Convert.ToString(oldDataRow["PatientNumber"]);
                }
            }

            // The settings row is indexed directly, so a missing settings row throws here, unlike
            // the null-checked read in CreatePatient.
            DataRow dataRowGlobalSettings = Client.GlobalSettings.GetById();
            bool bChartIdBasedInternalId = false;
            bool bPatientNumberBasedInternalId = false;
            // An internal chart id is generated only when the setting is on, the patient has no
            // stored chart id and the message brings none. In that case the id is the patient id
            // padded to nine digits, so 42 becomes "000000042".
            if (Convert.ToBoolean(dataRowGlobalSettings["ChartIdBasedInternalId"]) && (oldChartID.Length == 0) && (strChartId.Length == 0))
            {
                bChartIdBasedInternalId = true;
            }
            // In the same way, a patient number is generated only when none is stored or received.
            // It is padded to eight digits, so 42 becomes "00000042".
            if (Convert.ToBoolean(dataRowGlobalSettings["PatientNumberBasedInternalId"]) && (oldPatientNumber.Length == 0) && (strPatientNumber.Length == 0))
            {
                bPatientNumberBasedInternalId = true;
            }

            // Existing races are cleared before the received one is added. The received race is
            // tried both as a description and as a race value, so up to two links can be inserted.
            if (strRace != "")
            {
                // Deletion runs before either lookup, so race text that matches neither a
                // description nor a race value leaves the patient with no race links, while the
                // text itself is still written through UpdateInfo.
                Client.PatientRaces.Delete(nPatientId);
                int nRaceId = Client.Races.GetRaceIdByDescription(strRace);
                if (nRaceId > 0)
                {
                    Client.PatientRaces.Insert(nPatientId, nRaceId);
                }
                nRaceId = Client.Races.GetRaceIdByRaceValue(strRace);
                if (nRaceId > 0)
                {
                    Client.PatientRaces.Insert(nPatientId, nRaceId);
                }
            }

            // Runs only when a PD1 name was built above, so a message without one leaves the
            // primary provider link as it is.
            if (strPrimaryCareReferringProviderName.Length > 0)
            {
                string arylastname = "";
                string aryfirstname = "";
                int arywNpi = 0;
                if (strPrimaryCareReferringProviderName.Contains(","))
                {
                    // The combined name is split back at the comma. The part before the comma is
                    // passed as the first-name argument to the lookup and insert below.
                    string[] strarr = strPrimaryCareReferringProviderName.Split(',');
                    if (strarr.Length >= 2)
                    {
                        // Example: "Last, First" splits into "Last" and " First", so aryfirstname
                        // holds the last name and arylastname the first name with the leading
                        // space kept. A name without a comma goes entirely into aryfirstname.
                        aryfirstname = strarr[0];
                        arylastname = strarr[1];
                    }
                    else
                    {
                        aryfirstname = strPrimaryCareReferringProviderName;
                    }
                }
                else
                {
                    aryfirstname = strPrimaryCareReferringProviderName;
                }
                // After the split, the lookup receives the last name first and the first name
                // second, the same order the PV1 block below uses for its doctor lookup.
                arywNpi = Client.ReferringDoctors.GetIdByLastNameFirstName(aryfirstname, arylastname);
                // An unknown doctor is added to the doctor list and linked to the patient. A known
                // doctor is linked only if this patient does not already have that link. Either
                // way, the id passed on is the link id, not the doctor id.
                if (arywNpi < 1)
                {
                    // A new doctor is stored with the combined "Last, First" text as its first
                    // argument, the same form the PV1 block builds, and the new doctor id is at
                    // once replaced by the id of the link created for this patient.
                    arywNpi = Client.ReferringDoctors.Insert(strPrimaryCareReferringProviderName, "", "", "", "", "", "", "", "", "", "", false, arylastname, "", aryfirstname, "", "", "", "", "", "", false, 0, 0, 0);
                    arywNpi = Client.ClinicalOtherProviders.Insert(nPatientId, arywNpi, false, "", "");
                }
                else
                {
                    int otherProviderID = Client.ClinicalOtherProviders.GetIdByReferringDoctorId(nPatientId, arywNpi, true);
                    if (otherProviderID < 1)
                    {
                        arywNpi = Client.ClinicalOtherProviders.Insert(nPatientId, arywNpi, false, "", "");
                    }
                    else
                    {
                        arywNpi = otherProviderID;
                    }
                }
                Client.PatientPersonalInfo.UpdatePrimaryProvider(nPatientId, arywNpi);
            }

            if (bChartIdBasedInternalId)
            {
                strChartId = nPatientId.ToString("000000000");
            }

            // The number is generated after the provider links but before the flags are built, so
            // a generated patient number counts as a value and is written through UpdateInfo.
            if (bPatientNumberBasedInternalId)
            {
                strPatientNumber = nPatientId.ToString("00000000");
            }

            // The PV1 referring provider is handled separately from the primary care provider
            // above and is stored as the patient's other provider.
            if ((strPrimaryCareReferringLastName != "") || (strPrimaryCareReferringFirstName != ""))
            {
                // Both ids start at 0 and are replaced on every path: the doctor id by lookup or
                // insert, the link id by lookup or insert.
                int m_referringDoctorId = 0;
                int m_clinicalOtherProviderId = 0;
                m_referringDoctorId = Client.ReferringDoctors.GetIdByLastNameFirstName(strPrimaryCareReferringLastName, strPrimaryCareReferringFirstName);
                if (m_referringDoctorId < 1)
                {
                    // This is the only doctor insert that passes an external id, taken from the
                    // PV1 referring provider, and its display name is built as "Last, First".
                    m_referringDoctorId = Client.ReferringDoctors.Insert(strPrimaryCareReferringLastName + ", " + strPrimaryCareReferringFirstName, "", "", "", "", "", "", "", "", "", "", false, strPrimaryCareReferringFirstName, "", strPrimaryCareReferringLastName, strPrimaryCareReferringProviderExternalId, "", "", "", "", "", false, 0, 0, 0);
                    m_clinicalOtherProviderId = Client.ClinicalOtherProviders.Insert(nPatientId, m_referringDoctorId, false, "", "");
                }
                else
                {
                    //ok, this referring doctor already exist in doc's list.
                    m_clinicalOtherProviderId = Client.ClinicalOtherProviders.GetIdByReferringDoctorId(nPatientId, m_referringDoctorId, true);

                    if (m_clinicalOtherProviderId < 1)
                    {
                        m_clinicalOtherProviderId = Client.ClinicalOtherProviders.Insert(nPatientId, m_referringDoctorId, false, "", "");
                    }
                }

                // The link id, not the doctor id, is stored as the patient's other provider.
                Client.PatientPersonalInfo.UpdateOtherProvider(nPatientId, m_clinicalOtherProviderId);
            }

            // The flags must follow the argument order of UpdateInfo. The first flag is always
            // true, and every other field is written only when it has a value.
            bool[] arrFieldChanged =
            {
				true,
				(strMiddleInitial.Length > 0),
				(strEmail.Length > 0),
				(strPatientNumber.Length > 0),
				(strSSN.Length > 0),
				(strSex.Length > 0),
				(strRace.Length > 0),
				(strMaritalStatusDescription.Length > 0),
				(strReligion.Length > 0),
				(strPrimaryLanguage.Length > 0),
				(strTitle.Length > 0),
				(strEthnicGroup.Length > 0),
				(cPrimaryCareProviderId > 0),
				(nServiceFacilityId > 0)
			};
            // cPrimaryCareProviderId and nServiceFacilityId are 0 when nothing matched, which
            // keeps their flags false so the stored provider and facility stay as they are.
            Client.PatientPersonalInfo.UpdateInfo(nPatientId, strMiddleInitial, strEmail, strPatientNumber, strSSN, strSex, strRace, strMaritalStatusDescription, strReligion, strPrimaryLanguage, strTitle, strEthnicGroup, cPrimaryCareProviderId,
                nServiceFacilityId, arrFieldChanged);
        }

        /// <summary>
        /// Writes the patient's address, ZIP, country and phones to the present-address record
        /// through UpdateChanged, leaving each field that arrives empty unchanged.
        /// </summary>
        private void UpdatePatientPresentAddress(JaltaLio.HL7.Compass.Incoming.PatientMessage messageData, int nPatientId)
        {
            string strAddress = messageData.Patient.Address ?? "";
            string strApt = messageData.Patient.Apt ?? "";
            string strCity = messageData.Patient.City ?? "";
            string strState = messageData.Patient.State ?? "";
            string strZip = messageData.Patient.Zip ?? "";
            string strZip4 = "";
            // A nine-character ZIP is split into five and four, so "123456789" gives "12345" and
            // "6789"; any other length is kept whole with an empty extension, whose flag then
            // stays false.
            if (strZip.Length == 9)
            {
                strZip4 = strZip.Substring(5, 4);
                strZip = strZip.Substring(0, 5);
            }
            else
            {
                strZip4 = "";
            }
            // The country is stored as received text here, while the guarantor path converts a
            // two-letter code into a country name first.
            string strCountry = messageData.Patient.Country ?? "";
            // The home phone is cleaned but not split, so the whole cleaned field, including any
            // '~' part, is stored as the home phone.
            string strHomePhone = CleanText(messageData.Patient.HomePhone1 ?? "");
            string strCell = CleanText(messageData.Patient.Cell ?? "");
            if ((strCell != null) && (strCell.Length > 0))
            {
                try
                {
                    // The cell number is taken as the second '~'-separated repetition of the phone
                    // field. A value without '~' throws IndexOutOfRangeException, which is caught
                    // and turns the cell into an empty string. An empty cell then leaves the
                    // stored cell untouched, since its change flag stays false.
                    strCell = strCell.Split('~')[1];
                }
                catch
                {
                    strCell = "";
                }
            }

            // The flags follow the argument order of UpdateChanged. The leading flag and the last
            // three are fixed at false, so those columns are never written from this message.
            bool[] arrFieldChanged =
            {
				false,
				(strAddress.Length > 0),
				(strAddress.Length > 0),
				(strCity.Length > 0),
				(strState.Length > 0),
				(strZip.Length > 0),
				(strZip4.Length > 0),
				(strHomePhone.Length > 0),
				(strCell.Length > 0),
				(strCountry.Length > 0),
				false,
				false,
				false, 
            };
            Client.PatientPresentAddress.UpdateChanged(nPatientId, strAddress, strApt, strCity, strState, strZip, strZip4, strHomePhone, strCell, strCountry, "", "", 0, arrFieldChanged);
        }

        /// <summary>
        /// Stores one value from the message, CellPhone1, as the employer phone; the other employer
        /// fields keep their stored values.
        /// </summary>
        private void UpdatePatientEmployerAddress(JaltaLio.HL7.Compass.Incoming.PatientMessage messageData, int nPatientId)
        {
            // CellPhone1 is stored as the employer phone, and only when it is non-empty.
            string strCellPhone = CleanText(messageData.Patient.CellPhone1 ?? "");
            if ((strCellPhone != null) && (strCellPhone.Length > 0))
            {
                Client.PatientEmployerAddress.UpdatePhone(nPatientId, strCellPhone);
            }
        }

        /// <summary>
        /// Writes the emergency contact from PatientEmergencyContact, using the same rule as the
        /// other update methods that empty fields leave stored values unchanged.
        /// </summary>
        private void UpdatePatientEmergencyContact(JaltaLio.HL7.Compass.Incoming.PatientMessage messageData, int nPatientId)
        {
            // The emergency contact segment is optional. When it is absent, the stored contact is
            // left as it is.
            if (messageData.PatientEmergencyContact != null)
            {
                string strLastName = messageData.PatientEmergencyContact.LastName ?? "";
                string strFirstName = messageData.PatientEmergencyContact.FirstName ?? "";
                string strMiddleInitial = messageData.PatientEmergencyContact.MiddleName ?? "";
                string strNickname = messageData.PatientEmergencyContact.NickName ?? "";
                string strRelationship = messageData.PatientEmergencyContact.RelationShip ?? "";
                string strAddress = messageData.PatientEmergencyContact.Address ?? "";
                string strApt = messageData.PatientEmergencyContact.Apt ?? "";
                string strCity = messageData.PatientEmergencyContact.City ?? "";
                string strState = messageData.PatientEmergencyContact.State ?? "";
                // The ZIP is passed whole, without the five-and-four split used for the patient
                // and guarantor addresses.
                string strZip = messageData.PatientEmergencyContact.Zip ?? "";
                // Punctuation is stripped from all three phones before storage.
                string strHomePhone = CleanText(messageData.PatientEmergencyContact.HomePhone ?? "");
                string strCell = CleanText(messageData.PatientEmergencyContact.CellPhone ?? "");
                string strWorkPhone = CleanText(messageData.PatientEmergencyContact.WorkPhone ?? "");
                // The flags follow the argument order of Update. The positions set to false match
                // arguments passed as constants and are never written.
                bool[] arrFieldChanged =
                {
                     false,
                     (strRelationship.Length > 0),
                     (strNickname.Length > 0),
                     (strLastName.Length > 0),
                     (strFirstName.Length > 0),
                     (strMiddleInitial.Length > 0),
                     (strAddress.Length > 0),
                     (strApt.Length > 0),
                     (strCity.Length > 0),
                     (strState.Length > 0),
                     (strZip.Length > 0),
                     false,
                     (strHomePhone.Length > 0),
                     (strWorkPhone.Length > 0),
                     false,
                     false,
                     false,
                     false,
                     false,
                     (strCell.Length > 0),
                };

                Client.PatientEmergencyContact.Update(nPatientId, strRelationship, strNickname, strLastName, strFirstName, strMiddleInitial, strAddress, strApt, strCity, strState, strZip, "", strHomePhone, strWorkPhone, "", "", "", 0, "", strCell, arrFieldChanged);
            }
        }

        /// <summary>
        /// Writes the guarantor segment to the responsible-party record, converting dates, ZIPs,
        /// country codes and employment status text into their stored forms. A malformed date of
        /// birth or retirement date throws, which fails the rest of PatientReceived's steps.
        /// </summary>
        private void UpdatePatientRespParty(JaltaLio.HL7.Compass.Incoming.PatientMessage messageData, int nPatientId)
        {
            string strNickname = messageData.PatientGeneral.NickName ?? "";
            string strLastName = messageData.PatientGeneral.LastName ?? "";
            string strFirstName = messageData.PatientGeneral.FirstName ?? "";
            string strMiddleInitial = messageData.PatientGeneral.MiddleName ?? "";
            int nRelationshipId = -1;
            string strRelationship = messageData.PatientGeneral.RelationShip1 ?? "";
            // An empty or "self" relationship is given id 0. Any other relationship is set to 1
            // further down.
            if ((strRelationship == "") || (strRelationship.ToLower() == "self"))
            {
                nRelationshipId = 0;
            }
            // The default DateTime has year 1, so an absent date of birth fails the year test in
            // the flags and is not written.
            DateTime dtDateOfBirth = new DateTime();
            try
            {
                string strDob = messageData.PatientGeneral.DateOfBirth ?? "";
                if (strDob.Trim().Length > 0)
                {
                    // The guarantor date of birth must be yyyyMMdd. A bad value fails the whole
                    // message with a labelled error instead of being skipped.
                    dtDateOfBirth = DateTime.ParseExact(strDob.Trim(), "yyyyMMdd", null);
                }
            }
            catch (Exception e)
            {
                throw new Exception("Parse message default error (GT1 DOB): " + e.Message, e);
            }
            string strSSN = messageData.PatientGeneral.SSN ?? "";
            string strAddress = messageData.PatientGeneral.Address ?? "";
            string strApt = messageData.PatientGeneral.Apt ?? "";
            string strCity = messageData.PatientGeneral.City ?? "";
            string strState = messageData.PatientGeneral.State ?? "";
            // The two-letter ISO 3166 code is turned into a country name; a null result becomes
            // empty text, which is not written.
            string strCountry = Client.Countries.GetCountryNameByIso3166Alpha2(messageData.PatientGeneral.CountryCode ?? "") ?? "";
            string strZip = messageData.PatientGeneral.Zip ?? "";
            string strZip4 = "";
            if (strZip.Length == 9)
            {
                // Both parts are cut from the original Zip property, which holds the same nine
                // characters as strZip at this point.
                strZip = messageData.PatientGeneral.Zip.Substring(0, 5);
                strZip4 = messageData.PatientGeneral.Zip.Substring(5, 4);
            }
            else
            {
                strZip4 = "";
            }
            string strPatientHomePhone = CleanText(messageData.PatientGeneral.PatientHomePhone1 ?? "");
            // Only the first '~' repetition of the guarantor home phone is used. CleanText has
            // already removed spaces and punctuation, so what remains is the first number in its
            // bare digit form.
            if (strPatientHomePhone.Contains("~"))
            {
                strPatientHomePhone = strPatientHomePhone.Split('~')[0];
            }
            // The cell phone is cleaned but not split on '~', unlike the home phone above.
            string strPatientCellPhone = CleanText(messageData.PatientGeneral.PatientCellPhone1 ?? "");
            string strEmployer = messageData.PatientGeneral.Employer ?? "";
            string strEmployerAddress = messageData.PatientGeneral.EmployerAddress ?? "";
            string strEmployerCity = messageData.PatientGeneral.EmployerCity ?? "";
            string strEmployerState = messageData.PatientGeneral.EmployerState ?? "";
            string strEmployerCountry = Client.Countries.GetCountryNameByIso3166Alpha2(messageData.PatientGeneral.EmployerCountryCode ?? "") ?? "";
            string strEmployerZip = messageData.PatientGeneral.EmployerZip ?? "";
            string strEmployerZip4 = "";
            if ((strEmployerZip != null) && (strEmployerZip.Length == 9))
            {
                strEmployerZip = messageData.PatientGeneral.EmployerZip.Substring(0, 5);
                strEmployerZip4 = messageData.PatientGeneral.EmployerZip.Substring(5, 4);
            }
            else
            {
                strEmployerZip4 = "";
            }
            // The employer phone, extension and fax are stored without CleanText, so their
            // punctuation is kept.
            string strEmployerPhone = messageData.PatientGeneral.EmployerPhone1 ?? "";
            string strExt1 = messageData.PatientGeneral.Ext1 ?? "";
            string strEmployerFax = messageData.PatientGeneral.EmployerFax ?? "";
            string strOccupation = messageData.PatientGeneral.Occupation ?? "";
            // The occupation id is looked up even for empty text; it is written only when
            // positive.
            int nOccupationId = Client.Occupation.GetIdByDescription(strOccupation);
            string strEmployeeStatusText = messageData.PatientGeneral.EmployeeStatusText ?? "";
            string strEmployeeStatus = "";
            // Employment status text is turned into the local code. Matching ignores case, and any
            // text not listed becomes "9".
            if (strEmployeeStatusText.Length > 0)
            {
                // Example: "Part-Time" is lower-cased to "part-time" and stored as "2"; an empty
                // status text skips the whole chain and leaves the status empty, so it is not
                // written.
                if (strEmployeeStatusText.ToLower() == "active duty military")
                {
                    strEmployeeStatus = "6";
                }
                else if (strEmployeeStatusText.ToLower() == "full-time")
                {
                    strEmployeeStatus = "1";
                }
                else if (strEmployeeStatusText.ToLower() == "full time student")
                {
                    strEmployeeStatus = "F";
                }
                else if (strEmployeeStatusText.ToLower() == "not employed")
                {
                    strEmployeeStatus = "3";
                }
                else if (strEmployeeStatusText.ToLower() == "part-time")
                {
                    strEmployeeStatus = "2";
                }
                else if (strEmployeeStatusText.ToLower() == "part time student")
                {
                    strEmployeeStatus = "P";
                }
                else if (strEmployeeStatusText.ToLower() == "self employed")
                {
                    strEmployeeStatus = "4";
                }
                else if (strEmployeeStatusText.ToLower() == "retired")
                {
                    strEmployeeStatus = "5";
                }
                else if (strEmployeeStatusText.ToLower() == "unknown")
                {
                    strEmployeeStatus = "9";
                }
                else
                {
                    strEmployeeStatus = "9";
                }
            }
            string strGender = messageData.PatientGeneral.Sex ?? "";
            // Like the date of birth, an absent retirement date keeps year 1 and is not written,
            // while a malformed one fails the whole message.
            DateTime dtRetirementDate = new DateTime();
            string strRetirementDate = messageData.PatientGeneral.RetiredDate ?? "";
            if ((strRetirementDate != null) && (strRetirementDate.Length > 0))
            {
                try
                {
                    dtRetirementDate = DateTime.ParseExact(strRetirementDate, "yyyyMMdd", null);
                }
                catch (Exception e)
                {
                    throw new Exception("Parse message default error (GT1 Retired date): " + e.Message, e);
                }
            }

            // The relationship text is also resolved to a list id, written only when positive and
            // independent of the 0/1 id below.
            int nRelationshipListId = Client.ListRelationships.GetIdByDescription(strRelationship);

            // Because its flag needs a positive id, a self or empty relationship (0) leaves the
            // stored relationship id as it is, while any other relationship writes 1.
            if (nRelationshipId == -1)
            {
                nRelationshipId = 1;
            }

            // The flags must follow the argument order of UpdateChanged. Address is listed twice,
            // one flag for the address line and one for the apartment, and both follow the address
            // line.
            bool[] arrFieldChanged =
                {
					false,
					(strRelationship.Length > 0),
					(strNickname.Length > 0),
					(strLastName.Length > 0),
					(strFirstName.Length > 0),
					(strMiddleInitial.Length > 0),
					(dtDateOfBirth.Year > 1900),
					(strSSN.Length > 0),
					(strAddress.Length > 0),
					(strAddress.Length > 0),
					(strCity.Length > 0),
					(strState.Length > 0),
					(strZip.Length > 0),
					(strZip4.Length > 0),
					(strPatientHomePhone.Length > 0),
					(strPatientCellPhone.Length > 0),
					(strEmployer.Length > 0),
					(strEmployerAddress.Length > 0),
					(strEmployerCity.Length > 0),
					(strEmployerState.Length > 0),
					(strEmployerZip.Length > 0),
					(strEmployerZip4.Length > 0),
					(strEmployerPhone.Length > 0),
					(strEmployerFax.Length > 0),
					(strOccupation.Length > 0),
					(strExt1.Length > 0),
					(strCountry.Length > 0),
					(strEmployerCountry.Length > 0),
					false,
					false,
					false,
					false,
					(strEmployeeStatus.Length > 0),
					(nRelationshipListId > 0),
					(strGender.Length > 0),
					(dtRetirementDate.Year > 1900),
					(nRelationshipId > 0),
					(nOccupationId > 0),
				};
            // dtDateOfBirth and dtRetirementDate are passed even when still at the default; their
            // flags keep them from being written.
            Client.PatientRespParty.UpdateChanged(nPatientId, strRelationship, strNickname, strLastName, strFirstName, strMiddleInitial, dtDateOfBirth, strSSN, strAddress, strApt, strCity, strState, strZip, strZip4,
                strPatientHomePhone, strPatientCellPhone, strEmployer, strEmployerAddress, strEmployerCity, strEmployerState, strEmployerZip, strEmployerZip4, strEmployerPhone, strEmployerFax, strOccupation, strExt1, strCountry, strEmployerCountry,
                "", "", "", "", strEmployeeStatus, nRelationshipListId, strGender, dtRetirementDate, nRelationshipId, nOccupationId, arrFieldChanged);
        }

        /// <summary>
        /// Inserts or updates one patient insurance row per IN1 record. Related data comes from the
        /// IN2 list at the same position and from the guarantor segment.
        /// </summary>
        private void UpdatePatientInsurance(JaltaLio.HL7.Compass.Incoming.PatientMessage messageData, int nPatientId)
        {
            // Shared index into InsuranceRecord2, advanced at the end of every iteration.
            int nInsuranceSequence = 0;
            // Each IN1 record in the message is processed in order; if Insurance1 is null the
            // exception is reported by PatientReceived in the acknowledgement, and no insurance is
            // written.
            foreach (JaltaLio.HL7.Compass.Incoming.InsuranceInfo1 record in messageData.Insurance1.InsuranceRecord1)
            {
                string strCompanyName = record.Company ?? "";
                string strCode = record.Code ?? "";
                string strPolicyNumber = record.Policy ?? "";
                string strAddress = record.Address ?? "";
                string strCity = record.City ?? "";
                string strState = record.State ?? "";
                string strZip = record.Zip ?? "";
                string strZip4 = "";
                // Same nine-character split as in the other handlers; other lengths are kept
                // whole.
                if (strZip.Length == 9)
                {
                    strZip = record.Zip.Substring(0, 5);
                    strZip4 = record.Zip.Substring(5, 4);
                }
                else
                {
                    strZip4 = "";
                }
                // EffectiveDate already arrives as a DateTime and is written only when its year is
                // after 1900.
                DateTime dtCoverageEffectiveDate = record.EffectiveDate;
                DateTime dtCoverageEndDate;
                try
                {
                    // The coverage end date is accepted as either a full timestamp or a date only.
                    // Anything else becomes the default DateTime, which the change flag then
                    // treats as absent.
                    dtCoverageEndDate = DateTime.ParseExact(record.ExpiresDate, "yyyyMMddHHmmss", null);
                }
                catch
                {
                    try
                    {
                        // A null ExpiresDate makes both ParseExact calls throw, so it also ends at
                        // the default value.
                        dtCoverageEndDate = DateTime.ParseExact(record.ExpiresDate, "yyyyMMdd", null);
                    }
                    catch
                    {
                        dtCoverageEndDate = new DateTime();
                    }
                }

                double cDeductibleAmount = 0;
                // A deductible that does not parse as a number is silently taken as 0, and 0 is
                // never written over a stored value.
                if (((record.Deductible != null) && (record.Deductible != "")))
                {
                    try
                    {
                        cDeductibleAmount = Convert.ToDouble(record.Deductible);
                    }
                    catch { }
                }

                DateTime dtVerifyDate;
                try
                {
                    // Unlike the end date, the verify date is accepted only as a 14-character
                    // timestamp, so a date-only value becomes the default and is not written.
                    dtVerifyDate = DateTime.ParseExact(record.VerifyDate, "yyyyMMddHHmmss", null);
                }
                catch
                {
                    dtVerifyDate = new DateTime();
                }

                string strVerifyStaff = record.VerifyStaff ?? "";
                string strNotes = record.Notes ?? "";
                string strPhoneNumber = record.Phone ?? "";
                string strGroupNumber = record.InsGroup ?? "";
                string strGroupName = record.GroupName ?? "";
                // This is the PatientInsuranceId that GetInsurance puts into outgoing IN1 records.
                string strPatientInsuranceId = record.PatientInsuranceId ?? "";

                int nPatientInsuranceId = 0;
                try
                {
                    // An empty or non-numeric id throws FormatException and leaves the id at 0.
                    nPatientInsuranceId = Convert.ToInt32(strPatientInsuranceId);
                }
                catch { }
                // The id sent back by the other side is trusted only if it belongs to this
                // patient. Otherwise the code falls through to matching by insurance code, then by
                // company name.
                if ((nPatientInsuranceId > 0) && (!Client.PatientInsurance.Exists(nPatientId, nPatientInsuranceId)))
                {
                    nPatientInsuranceId = 0;
                }

                // Lookup order for an existing insurance row is: the echoed PatientInsuranceId,
                // then the insurance code, then the company name with insurance id 0. The first
                // step that finds a row wins, and if none does, a new row is inserted further
                // down.
                if ((nPatientInsuranceId == 0) && (strCode != ""))
                {
                    nPatientInsuranceId = Client.PatientInsurance.GetIdByPatientIdAndCode(nPatientId, strCode);
                }

                if (nPatientInsuranceId == 0)
                {
                    // This company-name lookup also runs when the code lookup was tried and found
                    // nothing, and also for an empty company name.
                    nPatientInsuranceId = Client.PatientInsurance.GetIdByPatientIdAndInsuranceId(nPatientId, 0, strCompanyName);
                }

                int nInsuranceType = 0;
                string strInsuranceTypeCode = "";
                if (nPatientInsuranceId > 0)
                {
                    // The current type and its code are read only for an existing row; a new row
                    // starts with no stored code, so any non-empty received code is looked up.
                    nInsuranceType = Client.PatientInsurance.GetInsuranceTypeByPatientIdAndId(nPatientId, nPatientInsuranceId);
                    strInsuranceTypeCode = Client.ListPatientInsuranceTypes.GetCodeById(nInsuranceType);
                }

                string strInsuranceTypeCodeReceived = record.CoordinationOfBenefitsPriority ?? "";
                // The received coordination-of-benefits priority "1", "2" or "3" is turned into
                // the local type code "P", "S" or "T". Any other value passes through unchanged
                // and is then looked up as a code directly.
                switch (strInsuranceTypeCodeReceived)
                {
                    case "1":
                        strInsuranceTypeCodeReceived = "P";
                        break;
                    case "2":
                        strInsuranceTypeCodeReceived = "S";
                        break;
                    case "3":
                        strInsuranceTypeCodeReceived = "T";
                        break;
                }

                // The stored insurance type is replaced only when the received code is present and
                // differs from the stored code. An empty priority keeps the existing type.
                if ((strInsuranceTypeCode != strInsuranceTypeCodeReceived) && (strInsuranceTypeCodeReceived.Length > 0))
                {
                    // Example: a row stored as "P" with a received priority "2" maps to "S", which
                    // differs, so the type id for "S" is looked up and written.
                    nInsuranceType = Client.ListPatientInsuranceTypes.GetPatientInsuranceTypeIdByCode(strInsuranceTypeCodeReceived);
                }

                string strInsuredLastname = record.iLastname ?? "";
                string strInsuredFirstname = record.iFirstname ?? "";
                string strInsuredMiddleInitial = record.iMiddleInitial ?? "";
                string strInsuredRelationship = record.iRelationship ?? "";

                int nInsuredType = 0;
                int nInsuredRelationship = 0;
                // An empty or "SELF" relationship marks the patient as the insured, with type 0
                // and relationship 0. The name comparison below can still overwrite nInsuredType
                // with 1 or 2.
                if ((strInsuredRelationship.Trim() == "") || (strInsuredRelationship.Trim().ToUpper() == "SELF"))
                {
                    nInsuredType = 0;
                    nInsuredRelationship = 0;
                }
                else
                {
                    // A relationship not found in the list gives whatever GetIdByDescription
                    // returns; only a positive id is written.
                    nInsuredRelationship = Client.ListRelationships.GetIdByDescription(strInsuredRelationship);
                }
                // Insured type 1 means the insured matches the guarantor, and type 2 means some
                // other person. This method does not set type 0 once the comparison has run. The
                // guarantor is taken from the incoming GT1 names when both are present, otherwise
                // from the stored responsible party.
                if ((messageData.PatientGeneral.LastName.ToUpper() != "") && (messageData.PatientGeneral.FirstName.ToUpper() != ""))
                {
                    // Example: GT1 names present, insured names equal to them apart from case, and
                    // insured relationship "Self" against a GT1 relationship "SELF" gives type 1,
                    // even though the check above set type 0.
                    if (
                        strInsuredLastname.ToUpper() == messageData.PatientGeneral.LastName.ToUpper() &&
                        strInsuredFirstname.ToUpper() == messageData.PatientGeneral.FirstName.ToUpper() &&
                        strInsuredRelationship.ToUpper() == (messageData.PatientGeneral.RelationShip1 ?? "").ToUpper())
                    {
                        nInsuredType = 1;
                    }
                    else
                    {
                        nInsuredType = 2;
                    }
                }
                else
                {
                    string respartylast = "";
                    string respartyfirst = "";
                    string respartyrelationship = "";

                    // Used only when GT1 lacks a last or first name. With no stored responsible
                    // party the comparison is against empty strings, so an insured without names
                    // or relationship is classed as type 1.
                    var piRespParty = Client.PatientRespParty.GetByPatientId(nPatientId, false);
                    if (piRespParty != null)
                    {
                        respartylast = piRespParty["lastname"].ToString();
                        respartyfirst = piRespParty["firstname"].ToString();
                        respartyrelationship = piRespParty["relationship"].ToString();
                    }

                    if (
                        strInsuredLastname.ToUpper() == respartylast.ToUpper() &&
                        strInsuredFirstname.ToUpper() == respartyfirst.ToUpper() && strInsuredRelationship.ToUpper() == respartyrelationship.ToUpper())
                    {
                        nInsuredType = 1;
                    }
                    else
                    {
                        nInsuredType = 2;
                    }

                }

                DateTime dtInsuredDateOfBirth = new DateTime();
                // An insured date of birth that is missing or not in yyyyMMdd form is left at the
                // default value and is not written.
                try
                {
                    // ParseExact throws for a null value as well as for a bad format; both cases
                    // leave year 1, which keeps the flag false.
                    dtInsuredDateOfBirth = DateTime.ParseExact(record.iDateOfBirth, "yyyyMMdd", null);
                }
                catch
                { }
                string strInsuredAddress = record.iAddress ?? "";
                string strInsuredApt = record.iApt ?? "";
                string strInsuredCity = record.iCity ?? "";
                string strInsuredState = record.iState ?? "";
                string strInsuredZip = record.iZip ?? "";
                string strInsuredZip5 = "";
                string strInsuredZip4 = "";
                // A ZIP of five characters or fewer goes entirely into the five-digit part. A
                // longer one is split at position 5, and the rest, of any length, becomes the
                // extension.
                if ((strInsuredZip != null) && (strInsuredZip != ""))
                {
                    // Example: "1234567" gives "12345" and "67"; "12345" stays whole with an empty
                    // extension.
                    if (strInsuredZip.Length <= 5)
                    {
                        strInsuredZip5 = strInsuredZip;
                    }
                    else if (strInsuredZip.Length > 5)
                    {
                        strInsuredZip5 = strInsuredZip.Substring(0, 5);
                        strInsuredZip4 = strInsuredZip.Substring(5);
                    }
                }

                string strInsuredEmploymentStatus = "";
                // The status text first passes through HL7.getSCMEmployeeStatus; only a non-empty
                // result is turned into a code by HL7.GetEmployeeStatusByText, so an empty result
                // leaves the status unwritten.
                string strInsuredEmploymentStatusText = HL7.getSCMEmployeeStatus(record.EmployeeStatusText ?? "");
                if (strInsuredEmploymentStatusText != "")
                {
                    strInsuredEmploymentStatus = HL7.GetEmployeeStatusByText(strInsuredEmploymentStatusText);
                }

                string strInsuredGender = record.Sex ?? "";
                string strInsuredEmployerAddress = record.iEmployerAddress ?? "";
                string strInsuredEmployerCity = record.iEmployerCity ?? "";
                string strInsuredEmployerState = record.iEmployerState ?? "";
                string strInsuredEmployerZip = record.iEmployerZip ?? "";
                string strInsuredEmployerZip5 = "";
                string strInsuredEmployerZip4 = "";
                // Same five-and-rest split for the insured employer ZIP.
                if ((strInsuredEmployerZip != null) && (strInsuredEmployerZip != ""))
                {
                    if (strInsuredEmployerZip.Length <= 5)
                    {
                        strInsuredEmployerZip5 = strInsuredEmployerZip;
                    }
                    else if (strInsuredEmployerZip.Length > 5)
                    {
                        strInsuredEmployerZip5 = strInsuredEmployerZip.Substring(0, 5);
                        strInsuredEmployerZip4 = strInsuredEmployerZip.Substring(5);
                    }
                }

                // InsuranceRecord2 entries are matched to InsuranceRecord1 entries by position,
                // using nInsuranceSequence as the shared index. When the second list is shorter,
                // the insured SSN, employer and home phone fall back to empty strings, and their
                // change flags then stay false.
                bool bSecondaryInformation = (messageData.Insurance2.InsuranceRecord2.Count > nInsuranceSequence);
                // A missing SSN, employer or home phone in the matching secondary entry is taken
                // as an empty string, so its change flag stays false.
                string strInsuredSSN = (bSecondaryInformation) ? (messageData.Insurance2.InsuranceRecord2[nInsuranceSequence].SSN ?? "") : "";
                string strInsuredEmployer = (bSecondaryInformation) ? (messageData.Insurance2.InsuranceRecord2[nInsuranceSequence].Employer ?? "") : "";
                // The home phone is cleaned first; CleanText returns null for a null phone, which
                // ?? then turns into an empty string.
                string strInsuredHomePhone = (bSecondaryInformation) ? (CleanText(messageData.Insurance2.InsuranceRecord2[nInsuranceSequence].HomePhone) ?? "") : "";

                // The record carries none of these values, so they stay empty or 0: on update
                // their flags are false and stored values remain, on insert they are stored as
                // empty or 0.
                string strInsuredCountry = "";
                string strInsuredEmployerCountry = "";
                string strInsuredEmployerPhone = "";
                string strHomePhone = "";
                string strFaxNumber = "";
                int cNphRequired = 0;

                // An id from any of the three lookups means update; 0 means a new row is inserted.
                if (nPatientInsuranceId > 0)
                {
                    // The flags follow the Update argument order after nPatientId and
                    // nPatientInsuranceId. nInsuredType is 1 or 2 by this point, so its flag is
                    // always true.
                    bool[] arrFieldChanged =
                    {
					false,
					(nInsuredType > 0),
					(strInsuredRelationship.Length > 0),
					(nInsuredRelationship > 0),
					(strInsuredLastname.Length > 0),
					(strInsuredFirstname.Length > 0),
					(strInsuredMiddleInitial.Length > 0),
					(dtInsuredDateOfBirth.Year > 1900),
					(strInsuredGender.Length > 0),
					(strInsuredSSN.Length > 0),
					(strInsuredAddress.Length > 0),
					(strInsuredAddress.Length > 0),
					(strInsuredCity.Length > 0),
					(strInsuredState.Length > 0),
					(strInsuredZip5.Length > 0),
					(strInsuredZip4.Length > 0),
					(strInsuredHomePhone.Length > 0),
					(strInsuredCountry.Length > 0),
					(strInsuredEmploymentStatus.Length > 0),
					(strInsuredEmployer.Length > 0),
					(strInsuredEmployerAddress.Length > 0),
					(strInsuredEmployerCity.Length > 0),
					(strInsuredEmployerState.Length > 0),
					(strInsuredEmployerZip5.Length > 0),
					(strInsuredEmployerZip4.Length > 0),
					(strInsuredEmployerCountry.Length > 0),
					(strInsuredEmployerPhone.Length > 0),
					(strCompanyName.Length > 0),
					(strCode.Length > 0),
					(strPolicyNumber.Length > 0),
					(strGroupNumber.Length > 0),
					(strAddress.Length > 0),
					(strCity.Length > 0),
					(strState.Length > 0),
					(strHomePhone.Length > 0),
					(strZip.Length > 0),
					(strZip4.Length > 0),
					(strPhoneNumber.Length > 0),
					(strFaxNumber.Length > 0),
					(dtCoverageEffectiveDate.Year > 1900),
					(dtCoverageEndDate.Year > 1900),
					(cDeductibleAmount > 0),
					(dtVerifyDate.Year > 1900),
					(strVerifyStaff.Length > 0),
					(cNphRequired > 0),
					(strNotes.Length > 0),
					(strGroupName.Length > 0),
					(nInsuranceType > 0)
				};
                    Client.PatientInsurance.Update(nPatientId, nPatientInsuranceId, nInsuredType, strInsuredRelationship, nInsuredRelationship, strInsuredLastname, strInsuredFirstname, strInsuredMiddleInitial, dtInsuredDateOfBirth, strInsuredGender, strInsuredSSN, strInsuredAddress, strInsuredApt, strInsuredCity,
                        strInsuredState, strInsuredZip5, strInsuredZip4, strInsuredHomePhone, strInsuredCountry, strInsuredEmploymentStatus, strInsuredEmployer, strInsuredEmployerAddress, strInsuredEmployerCity, strInsuredEmployerState, strInsuredEmployerZip5, strInsuredEmployerZip4, strInsuredEmployerCountry, strInsuredEmployerPhone, strCompanyName, strCode, strPolicyNumber, strGroupNumber, strAddress, strCity, strState,
                        strHomePhone, strZip, strZip4, strPhoneNumber, strFaxNumber, dtCoverageEffectiveDate, dtCoverageEndDate, cDeductibleAmount, dtVerifyDate, strVerifyStaff, cNphRequired, strNotes, strGroupName, nInsuranceType, arrFieldChanged);
                }
                else
                {
                    // Insert takes no flag array, so a new row stores every value as given,
                    // including empty text and default dates.
                    Client.PatientInsurance.Insert(nPatientId, nInsuredType, strInsuredRelationship, nInsuredRelationship, strInsuredLastname, strInsuredFirstname,
                    strInsuredMiddleInitial, dtInsuredDateOfBirth, strInsuredGender, strInsuredSSN, strInsuredAddress, strInsuredApt, strInsuredCity,
                    strInsuredState, strInsuredZip5, strInsuredZip4, strInsuredHomePhone, strInsuredCountry, strInsuredEmploymentStatus, strInsuredEmployer, strInsuredEmployerAddress, strInsuredEmployerCity, strInsuredEmployerState, strInsuredEmployerZip5, strInsuredEmployerZip4, strInsuredEmployerCountry, strInsuredEmployerPhone,
                    strCompanyName, strCode, strPolicyNumber, strGroupNumber, strAddress, strCity, strState,
                    strHomePhone, strZip, strZip4, strPhoneNumber, strFaxNumber, dtCoverageEffectiveDate, dtCoverageEndDate, cDeductibleAmount, dtVerifyDate, strVerifyStaff, cNphRequired, strNotes, strGroupName, nInsuranceType);
                }

                // The counter advances once per InsuranceRecord1 entry, including entries that
                // were inserted rather than updated, so the positional pairing with
                // InsuranceRecord2 holds for every record.
                nInsuranceSequence++;
            }
        }

        /// <summary>
        /// Strips parentheses, hyphens, spaces and line breaks, so "(555) 123-4567" becomes
        /// "5551234567". Any other character is kept as is, including the '~' separator that
        /// callers later split on. A null input is returned as null and an empty string as empty.
        /// </summary>
        public string CleanText(string strText)
        {
            if (strText != null)
            {
                if (strText.Length > 0)
                {
                    // Example: "555.123.4567 ~ 555 987 6543" becomes "555.123.4567~5559876543",
                    // because periods are not among the removed characters.
                    strText = strText.Replace("(", "");
                    strText = strText.Replace(")", "");
                    strText = strText.Replace("-", "");
                    strText = strText.Replace(" ", "");
                    strText = strText.Replace("\r", "");
                    strText = strText.Replace("\n", "");
                }
            }

            return strText;
        }
    }
}
