/*
 * Builds outgoing HL7 ADT messages for a patient and runs the two-step import of a received
 * message into the patient's record. Outgoing messages come from HL7ADTData or HL7SIUData objects
 * that are set up from a message-server configuration and the caller's parameter dictionary.
 * GetADTMessage also queues the text and stores it. Import starts with GetDataToImport, which
 * loads the queued message and the current record, pairs their segments for each clinical area,
 * and lists the fields in one DataTable per area. ImportData then rebuilds those tables, applies
 * the rows the caller chose through UpdateHl7Data, and saves the record. It also adds placeholder
 * entries, stores consent forms, and moves the message from the queue to the processed store.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.IO;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Reaches the database, storage and the other services through the Client member inherited
    /// from DataAccessObject. The class declares no fields of its own, so each call works only on
    /// the objects it builds or is given.
    /// </summary>
    public class HL7Messages : DataAccessObject, IHL7Messages
    {
        #region Interface Implementation
        /// <summary>
        /// Builds an HL7SIUData for the patient with appointment id 0 and loads every configured
        /// message server. Its Appointment object then creates the ADT messages for those servers.
        /// </summary>
        public void CreateADTMessagesForMyJaltaLio(Int32 nPatientId)
        {
            HL7SIUData hl7PatientData = new HL7SIUData(nPatientId, 0, Client);

            // The configs must be loaded before the next call because the loaded list,
            // hl7MessageServersConfigs, is passed straight into createADTMessagesForMyJaltaLio.
            hl7PatientData.loadHL7MessageServersConfigs();
            hl7PatientData.Appointment.createADTMessagesForMyJaltaLio(nPatientId,
                hl7PatientData.hl7MessageServersConfigs);

            // Add-in patient if necessary
            if (Client.Practices.IsMyJaltaLioAutoSyncEnabled(Client.LoggedPracticeMembershipUserName))
            {
                // A linked id of 0 or less means the patient has no link. In that case no
                // auto-sync is sent, even when the practice has auto-sync turned on.
                Int32 nMyJaltaLioPatientId = Client.Patients.GetMyJaltaLioIdById(nPatientId);
                if (nMyJaltaLioPatientId > 0)
                {
                    Client.PatientMyJaltaLioSyncInterface.SendAutoSync(Client.LoggedPracticeMembershipUserName, nPatientId, nMyJaltaLioPatientId);
                }
            }
        }
        /// <summary>
        /// New Version that uses the hl7MessageServerConfigId for bidirectional
        /// </summary>
        public string GetADTMessage(Int32 hl7MessageServerId, bool bNewPatient, Int32 nPatientId, Dictionary<string, object> parameters)
        {
            // The config is filled by reference from hl7MessageServerId. It then drives both the
            // HL7ADTData construction and GetHL7Message, so the message follows that server's
            // settings.
            HL7MessageServerConfig hl7MessageServerConfig = new HL7MessageServerConfig();
            HL7Data.loadHL7MessageServersConfig(ref hl7MessageServerConfig, hl7MessageServerId, Client);

            HL7ADTData hl7PatientData = new HL7ADTData(nPatientId, hl7MessageServerConfig, Client);
            
            // Copies the caller's parameter values onto the data object and reloads its server
            // configs. It runs before GetHL7Message so that the message is built with those values
            // already set.
            initializeHL7Variables(parameters, hl7PatientData);
            string strADTMessage = hl7PatientData.GetHL7Message(hl7MessageServerConfig, bNewPatient);

            // An empty result means nothing was generated; it is returned unchanged and nothing is
            // queued. Otherwise the text is recorded as an outgoing message for this server. The
            // new row's storage id is then fetched and the message body is uploaded to that slot,
            // so the queue row and the stored text are tied together through nId.
            if (strADTMessage.Length > 0)
            {
                Int32 nId = Client.HL7MessageServerOutgoingMessages.Insert(hl7MessageServerConfig.hl7messageserverid, strADTMessage);
                Int32 nStorageId = Client.HL7MessageServerOutgoingMessages.GetStorageIdById(nId);

                Client.Storage.UploadString(nStorageId, strADTMessage);
            }

            return strADTMessage;
        }
        /// <summary>
        /// Creates an ADT message without inserting into the queue.
        /// </summary>
        public string GetADTMessage3(Int32 hl7MessageServerId, bool bNewPatient, Int32 nPatientId, bool medicationsAndAllergies, Int32 nProviderId, Int32 nServiceFacilityId,
            Dictionary<string, object> parameters)
        {
            // Uses the same setup as GetADTMessage. This HL7ADTData overload also takes the
            // medications-and-allergies flag, the provider and the service facility. The result is
            // only returned, so a caller that needs it queued must do that itself.
            HL7MessageServerConfig hl7MessageServerConfig = new HL7MessageServerConfig();
            HL7Data.loadHL7MessageServersConfig(ref hl7MessageServerConfig, hl7MessageServerId, Client);

            HL7ADTData hl7PatientData = new HL7ADTData(nPatientId, hl7MessageServerConfig, medicationsAndAllergies, nProviderId, nServiceFacilityId, Client);

            initializeHL7Variables(parameters, hl7PatientData);

            string strADTMessage = hl7PatientData.GetHL7Message(hl7MessageServerConfig, bNewPatient);

            return strADTMessage;
        }
        public string CreateADTMessages(Int32 nPatientId, bool bNewPatient, Int32 nServiceType, bool bAvoidUpdatesForMyPN, Int32 nProviderId, bool bDoNotRequireEmailAuthentication)
        {
            // Uses appointment id 0, like CreateADTMessagesForMyJaltaLio. createADTMessages leaves
            // its output in Appointment.strADTMessage, which is why that field is read after the
            // call instead of taking a return value.
            HL7SIUData hl7PatientData = new HL7SIUData(nPatientId, 0, Client);
            hl7PatientData.loadHL7MessageServersConfigs();

            hl7PatientData.Appointment.createADTMessages(nPatientId, bNewPatient, nServiceType, bAvoidUpdatesForMyPN, nProviderId, bDoNotRequireEmailAuthentication, hl7PatientData.hl7MessageServersConfigs);

            return hl7PatientData.Appointment.strADTMessage;
        }
        public DataRow CreateADTMessage(Int32 hl7MessageServerId, string strEventCode, Int32 nPatientId, bool bSaveFile, bool bHL7SendADTBeforeDFT, bool bHL7ValidateADT, Dictionary<string, object> parameters)
        {
            // -1 stands for no provider. It is replaced by the patient's main provider only when
            // that provider's row exists and is set not to use the default outgoing folder. That
            // is the one case in which createADTMessage checks the provider's own folder.
            Int32 nProviderId = -1;
            // Usamos el provider main segun el paciente
            Int32 nMainProviderId = Client.PatientPersonalInfo.GetMainProviderIdByPatientId( nPatientId );
            DataRow drProvider = Client.Providers.GetById(nMainProviderId);
            if (drProvider != null && !Convert.ToBoolean(drProvider["HL7OutgoingFolderDefault"]))
            {
                nProviderId = nMainProviderId;
            }


            string strADTMessage = "";
            // The success flag and the message text are wrapped in a Pair and turned into a
            // DataRow with ToDataRow(null). When createADTMessage fails on the folder checks, the
            // text stays empty and the flag is false.
            return new Pair<bool, string>(createADTMessage(hl7MessageServerId, strEventCode, nPatientId, ref strADTMessage, false, bHL7SendADTBeforeDFT, bHL7ValidateADT, nProviderId, parameters), strADTMessage).ToDataRow(null);
        }
        /// <summary>
        /// Produces the comparison lists the caller shows before an import; the patient record is
        /// not saved. Two HL7ADTData objects are built against the same server config. One is
        /// loaded from the patient's current record and the other is parsed from the queued
        /// message. Each Show method then compares them segment by segment.
        /// </summary>
        public DataSet GetDataToImport(Int32 hl7MessageServerId, Int32 nHL7QueuedMessageId, Int32 nPatientID, DataTable dataTableTabs, DataTable dataTableRegistrationFields)
        {
            HL7MessageServerConfig hl7MessageServerConfig = new HL7MessageServerConfig();
            HL7Data.loadHL7MessageServersConfig(ref hl7MessageServerConfig, hl7MessageServerId, Client);

            HL7ADTData hl7PatientData = new HL7ADTData(nPatientID, hl7MessageServerConfig, Client);

            // The queue row only points at a storage slot; the raw message bytes are fetched from
            // storage by that id.
            int nStorageId = Client.HL7MessageServerQueueMessages.GetStorageIdById(nHL7QueuedMessageId);
            byte[] binaryContents = Client.Storage.Download(nStorageId);

            // The stored message is decoded as UTF-8, the same way ImportData decodes it.
            HL7ADTData hl7PatientMessageData = new HL7ADTData(Encoding.UTF8.GetString(binaryContents), hl7MessageServerConfig, Client);

            // Both flags are fixed here. Every field is listed, not only the ones that differ, and
            // tagAsString true makes each table's Tag column an untyped column, which DataTable
            // creates as a string column.
            bool bAllFields = true;

            DataSet dataSet = new DataSet();

            // Patient Info
            bool tagAsString = true;
            // Patient info builds its own table. Every other area gets an empty table from
            // GetDataTableImportStructure, which its Show method fills by reference. The names
            // passed to AddDataTables are the same keys ImportData reads from dataSetDataSelected,
            // so a table renamed here must be renamed there as well.
            DataTable patientInfoTable = ShowHL7PatientInfo(bAllFields, hl7MessageServerConfig, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, tagAsString);
            dataSet.AddDataTables(patientInfoTable, "PatientInfo");

            DataTable consentInfoTable = GetDataTableImportStructure(tagAsString);
            // Consent
            ShowHL7ConsentInfo(bAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref consentInfoTable);
            dataSet.AddDataTables(consentInfoTable, "ConsentInfo");

            DataTable insuranceInfoTable = GetDataTableImportStructure(tagAsString);
            // Insurance
            ShowHL7InsuranceInfo(bAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref insuranceInfoTable);
            dataSet.AddDataTables(insuranceInfoTable, "InsuranceInfo");

            DataTable medicationsInfoTable = GetDataTableImportStructure(tagAsString);
            // Medications
            ShowHL7MedicationsInfo(bAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref medicationsInfoTable);
            dataSet.AddDataTables(medicationsInfoTable, "MedicationsInfo");

            DataTable allergiesInfoTable = GetDataTableImportStructure(tagAsString);
            // Allergies
            ShowHL7AllergiesInfo(bAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref allergiesInfoTable);
            dataSet.AddDataTables(allergiesInfoTable, "AllergiesInfo");

            DataTable familyMedicalInfoTable = GetDataTableImportStructure(tagAsString);
            // Family Medical History
            ShowHL7FamMedInfo(bAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref familyMedicalInfoTable);
            dataSet.AddDataTables(familyMedicalInfoTable, "FamilyMedicalInfo");

            DataTable vitalSignsInfoTable = GetDataTableImportStructure(tagAsString);
            // Vital Signs
            ShowHL7VitalSigns(bAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref vitalSignsInfoTable);
            dataSet.AddDataTables(vitalSignsInfoTable, "VitalSignsInfo");

            // ShowHL7Immunizations, ShowHL7Hospitalizations and ShowHL7SurgicalHistory write
            // linked ExternalIds to the database while pairing entries. They also reshape record
            // dates in memory, so building these lists already changes some stored data.
            DataTable immunizationsInfoTable = GetDataTableImportStructure(tagAsString);
            // Immunizations
            ShowHL7Immunizations(bAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref immunizationsInfoTable);
            dataSet.AddDataTables(immunizationsInfoTable, "ImmunizationsInfo");

            DataTable medicalConditionsInfoTable = GetDataTableImportStructure(tagAsString);
            // Medical Conditions
            ShowHL7MedicalConditions(bAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref medicalConditionsInfoTable);
            dataSet.AddDataTables(medicalConditionsInfoTable, "MedicalConditionsInfo");

            DataTable socialHistoryInfoTable = GetDataTableImportStructure(tagAsString);
            // Social History
            ShowHL7SocialHistory(bAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref socialHistoryInfoTable);
            dataSet.AddDataTables(socialHistoryInfoTable, "SocialHistoryInfo");

            DataTable hospitalizationsInfoTable = GetDataTableImportStructure(tagAsString);
            // Hospitalizations
            ShowHL7Hospitalizations(bAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref hospitalizationsInfoTable);
            dataSet.AddDataTables(hospitalizationsInfoTable, "HospitalizationsInfo");

            DataTable surgicalHistoryInfoTable = GetDataTableImportStructure(tagAsString);
            // Surgical History
            ShowHL7SurgicalHistory(bAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref surgicalHistoryInfoTable);
            dataSet.AddDataTables(surgicalHistoryInfoTable, "SurgicalHistoryInfo");

            DataTable consentFormsInfoTable = GetDataTableImportStructure(tagAsString);
            // Consent Forms
            ShowHL7ConsentForms(bAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref consentFormsInfoTable);
            dataSet.AddDataTables(consentFormsInfoTable, "ConsentFormsInfo");

            // The DataSet holds thirteen tables. Apart from the ExternalId updates made while
            // pairing, nothing has been written to the patient record yet.
            return dataSet;
        }
        /// <summary>
        /// Applies the caller's selection to the patient record. dataSetDataSelected must hold
        /// tables named like those returned by GetDataToImport. Each of their rows needs Id,
        /// ItemName, Checked and the list-view colour columns that UpdateHl7Data reads.
        /// dataTableTabs and dataTableRegistrationFields should be the ones used to build the
        /// lists, so that the same rows are produced here.
        /// </summary>
        public string ImportData(Int32 hl7MessageServerId, Int32 nHL7QueuedMessageId, Int32 nPatientID, bool bAllFields, DataSet dataSetDataSelected, DataTable dataTableTabs, DataTable dataTableRegistrationFields)
        {
            // Make the call here to make sure the right values are being passed and no issues arise
            CalvoTia.TE.Tern.TerSetLicenseKey("TER-LICENSE-KEY-PLACEHOLDER");
            CalvoTia.RP.Rpn.RpsSetLicenseInfo("RPS-LICENSE-KEY-PLACEHOLDER", "RPS-LICENSE-ID-PLACEHOLDER", "");
            CalvoTia.HR.Hrn.HrsSetLicenseInfo("HRS-LICENSE-KEY-PLACEHOLDER", "HRS-LICENSE-ID-PLACEHOLDER", "LICENSEE-NAME-PLACEHOLDER");
            CalvoTia.HT.Htn.HtsSetLicenseKey("HTS-LICENSE-KEY-PLACEHOLDER");

            // Loads the same data as GetDataToImport: the current record and the queued message
            // are read again instead of being taken from the caller. The segment objects compared
            // here are therefore new objects tied to this call.
            HL7MessageServerConfig hl7MessageServerConfig = new HL7MessageServerConfig();
            HL7Data.loadHL7MessageServersConfig(ref hl7MessageServerConfig, hl7MessageServerId, Client);

            HL7ADTData hl7PatientData = new HL7ADTData(nPatientID, hl7MessageServerConfig, Client);

            int nStorageId = Client.HL7MessageServerQueueMessages.GetStorageIdById(nHL7QueuedMessageId);
            byte[] binaryContents = Client.Storage.Download(nStorageId);

            // The message is decoded as UTF-8, so accented names and other non-ASCII text are
            // kept as received.
            string strADTMessage = Encoding.UTF8.GetString(binaryContents);

            HL7ADTData hl7PatientMessageData = new HL7ADTData(strADTMessage, hl7MessageServerConfig, Client);

            bool bShowAllFields = true;

            // tagAsString is false here, so the Tag column is typed as ListViewHl7Segments and
            // holds the segment objects themselves. GetSegments casts Tag back to that type when
            // applying a row.
            bool tagAsString = false;
            // The tables are rebuilt in the same order and from the same inputs as in
            // GetDataToImport. GetSegments finds a row by ItemName plus the auto-increment Id, and
            // Ids start at 1 in each new table. The caller's rows therefore map to the right
            // segments only while both passes add rows in the same sequence.
            DataTable patientInfoTable = ShowHL7PatientInfo(bShowAllFields, hl7MessageServerConfig, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, tagAsString);
            DataTable consentInfoTable = GetDataTableImportStructure(tagAsString);
            DataTable insuranceInfoTable = GetDataTableImportStructure(tagAsString);
            DataTable medicationsInfoTable = GetDataTableImportStructure(tagAsString);
            DataTable allergiesInfoTable = GetDataTableImportStructure(tagAsString);
            DataTable familyMedicalInfoTable = GetDataTableImportStructure(tagAsString);
            DataTable vitalSignsInfoTable = GetDataTableImportStructure(tagAsString);
            DataTable immunizationsInfoTable = GetDataTableImportStructure(tagAsString);
            DataTable medicalConditionsInfoTable = GetDataTableImportStructure(tagAsString);
            DataTable socialHistoryInfoTable = GetDataTableImportStructure(tagAsString);
            DataTable hospitalizationsInfoTable = GetDataTableImportStructure(tagAsString);
            DataTable surgicalHistoryInfoTable = GetDataTableImportStructure(tagAsString);
            DataTable consentFormsInfoTable = GetDataTableImportStructure(tagAsString);

            ShowHL7ConsentInfo(bShowAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref consentInfoTable);
            ShowHL7InsuranceInfo(bShowAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref insuranceInfoTable);
            ShowHL7MedicationsInfo(bShowAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref medicationsInfoTable);
            ShowHL7AllergiesInfo(bShowAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref allergiesInfoTable);
            ShowHL7FamMedInfo(bShowAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref familyMedicalInfoTable);
            ShowHL7VitalSigns(bShowAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref vitalSignsInfoTable);
            ShowHL7Immunizations(bShowAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref immunizationsInfoTable);
            ShowHL7MedicalConditions(bShowAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref medicalConditionsInfoTable);
            ShowHL7SocialHistory(bShowAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref socialHistoryInfoTable);
            ShowHL7Hospitalizations(bShowAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref hospitalizationsInfoTable);
            ShowHL7SurgicalHistory(bShowAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref surgicalHistoryInfoTable);
            ShowHL7ConsentForms(bShowAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref consentFormsInfoTable);

            // Always as not modified to begin with.  Only as modified if importing data into the patient's record.
            hl7PatientData.SetAsNotModified();

            StringBuilder sbErrorMessages = new StringBuilder();
            string strMessage = "";

            // Each area is applied by its own call. A failure is only collected as a line of text,
            // and the remaining areas still run. segList is the live list on hl7PatientData that
            // receives whole new segments taken from the message; for patient info it is
            // PatientRaces and for consent info it is PatientFamily.
            if (!UpdateHl7Data(dataSetDataSelected.Tables["PatientInfo"], patientInfoTable, bAllFields, hl7PatientData.PatientRaces, hl7MessageServerConfig, hl7PatientData, hl7PatientMessageData, out strMessage))
            {
                sbErrorMessages.AppendLine("Failed to update patient info: " + strMessage);
            }

            if (!UpdateHl7Data(dataSetDataSelected.Tables["ConsentInfo"], consentInfoTable, bAllFields, hl7PatientData.PatientFamily, hl7MessageServerConfig, hl7PatientData, hl7PatientMessageData, out strMessage))
            {
                sbErrorMessages.AppendLine("Failed to update patient consent info: " + strMessage);
            }

            if (!UpdateHl7Data(dataSetDataSelected.Tables["InsuranceInfo"], insuranceInfoTable, bAllFields, hl7PatientData.PatientInsurances, hl7MessageServerConfig, hl7PatientData, hl7PatientMessageData, out strMessage))
            {
                sbErrorMessages.AppendLine("Failed to update insurance info: " + strMessage);
            }

            if (!UpdateHl7Data(dataSetDataSelected.Tables["MedicationsInfo"], medicationsInfoTable, bAllFields, hl7PatientData.ClinicalMedications, hl7MessageServerConfig, hl7PatientData, hl7PatientMessageData, out strMessage))
            {
                sbErrorMessages.AppendLine("Failed to update medications info: " + strMessage);
            }

            if (!UpdateHl7Data(dataSetDataSelected.Tables["AllergiesInfo"], allergiesInfoTable, bAllFields, hl7PatientData.ClinicalAllergies, hl7MessageServerConfig, hl7PatientData, hl7PatientMessageData, out strMessage))
            {
                sbErrorMessages.AppendLine("Failed to update allergy info: " + strMessage);
            }

            if (!UpdateHl7Data(dataSetDataSelected.Tables["FamilyMedicalInfo"], familyMedicalInfoTable, bAllFields, hl7PatientData.ClinicalFamilyHistory, hl7MessageServerConfig, hl7PatientData, hl7PatientMessageData, out strMessage))
            {
                sbErrorMessages.AppendLine("Failed to update family medical info: " + strMessage);
            }

            // Vital signs pass null for segList. Rows marked as new here can therefore only copy
            // field values into the existing height and weight segment; they can never add a
            // segment.
            if (!UpdateHl7Data(dataSetDataSelected.Tables["VitalSignsInfo"], vitalSignsInfoTable, bAllFields, null, hl7MessageServerConfig, hl7PatientData, hl7PatientMessageData, out strMessage))
            {
                sbErrorMessages.AppendLine("Failed to update vital info: " + strMessage);
            }

            if (!UpdateHl7Data(dataSetDataSelected.Tables["ImmunizationsInfo"], immunizationsInfoTable, bAllFields, hl7PatientData.ClinicalImmunizations, hl7MessageServerConfig, hl7PatientData, hl7PatientMessageData, out strMessage))
            {
                sbErrorMessages.AppendLine("Failed to update immunization info: " + strMessage);
            }

            if (!UpdateHl7Data(dataSetDataSelected.Tables["MedicalConditionsInfo"], medicalConditionsInfoTable, bAllFields, hl7PatientData.ClinicalProblems, hl7MessageServerConfig, hl7PatientData, hl7PatientMessageData, out strMessage))
            {
                sbErrorMessages.AppendLine("Failed to update medical conditions info: " + strMessage);
            }

            if (!UpdateHl7Data(dataSetDataSelected.Tables["SocialHistoryInfo"], socialHistoryInfoTable, bAllFields, hl7PatientData.SocialHistory, hl7MessageServerConfig, hl7PatientData, hl7PatientMessageData, out strMessage))
            {
                sbErrorMessages.AppendLine("Failed to update social history info: " + strMessage);
            }

            if (!UpdateHl7Data(dataSetDataSelected.Tables["HospitalizationsInfo"], hospitalizationsInfoTable, bAllFields, hl7PatientData.ClinicalHospitalizations, hl7MessageServerConfig, hl7PatientData, hl7PatientMessageData, out strMessage))
            {
                sbErrorMessages.AppendLine("Failed to update hospitalization info: " + strMessage);
            }

            if (!UpdateHl7Data(dataSetDataSelected.Tables["SurgicalHistoryInfo"], surgicalHistoryInfoTable, bAllFields, hl7PatientData.ClinicalPastSurgeries, hl7MessageServerConfig, hl7PatientData, hl7PatientMessageData, out strMessage))
            {
                sbErrorMessages.AppendLine("Failed to update surgical history info: " + strMessage);
            }

            if (!UpdateHl7Data(dataSetDataSelected.Tables["ConsentFormsInfo"], consentFormsInfoTable, bAllFields, hl7PatientData.ConsentForms, hl7MessageServerConfig, hl7PatientData, hl7PatientMessageData, out strMessage))
            {
                sbErrorMessages.AppendLine("Failed to update patient consent forms: " + strMessage);
            }

            // Save runs even when some areas reported errors. Whatever UpdateHl7Data applied
            // before catching an exception is kept and saved with the rest.
            hl7PatientData.Save();


            // Runs after Save and reads the clinical counts from the database, so the counts
            // include the entries this import just saved.
            insertNoneIndicatedNKDANNMAIfNeeded(nPatientID);

            // Consent forms are stored as documents apart from Save. If one of them fails, the
            // documents created in this call are deleted and the exception leaves ImportData, so
            // the queued message is not removed.
            saveConsentForms(hl7PatientData, nPatientID);

            // The processed-message row records the server, the patient and the patient's
            // MyJaltaLio link id. The message text exactly as it was received is then uploaded to
            // that row's storage slot.
            Int32 nMyJaltaLioPatientId = Client.Patients.GetMyJaltaLioIdById(nPatientID);
            Int32 nId = Client.HL7MessageServerProcessedMessages.Insert(hl7MessageServerId, nPatientID, nMyJaltaLioPatientId);
            Int32 nProcessedMessagesStorageId = Client.HL7MessageServerProcessedMessages.GetStorageIdById(nId);

            // Store the message as it was received
            Client.Storage.UploadString(nProcessedMessagesStorageId, strADTMessage);

            // The queued message is removed only after the record and the processed copy are
            // stored. An exception anywhere above leaves the message in the queue, so it can be
            // imported again.
            Client.HL7MessageServerQueueMessages.DeleteByMessageServerIdAndQueueMessageId(hl7MessageServerId, nHL7QueuedMessageId);

            // Passes the practice id from the server config and the patient's linked id, which is
            // 0 or less when the patient has no MyJaltaLio link.
            Client.MyJaltaLio.UpdatePatientSyncInfo(hl7MessageServerConfig.MyJaltaLioPracticeId, nMyJaltaLioPatientId);

            Client.Triggers.PatientEdited(nPatientID);

            // The result is empty when every area was applied without an exception; otherwise it
            // has one line per failed area.
            return sbErrorMessages.ToString();
        }
        #endregion
        #region Private implementation

        /// <summary>
        /// Builds one ADT message by putting a hand-made MSH and EVN header in front of the body
        /// from GetHL7Message. The GUID is upper-cased and used as the message control id. The
        /// timestamp comes from the server clock as 14 digits, from year down to seconds. Returns
        /// false, leaving strADTMessage unchanged, when the provider uses its own outgoing folder
        /// and that folder is blank or missing on disk.
        /// </summary>
        private bool createADTMessage(Int32 hl7MessageServerId, string strEventCode, Int32 nPatientId, ref string strADTMessage, bool bSaveFile, bool bHL7SendADTBeforeDFT, bool bHL7ValidateADT, Int32 nProviderId, Dictionary<string, object> parameters)
        {
            HL7ADTData hl7PatientData = new HL7ADTData(nPatientId, Client);
            initializeHL7Variables(parameters, hl7PatientData);

            string strGUID = System.Guid.NewGuid().ToString().ToUpper();
            string strTimeStamp = Client.JaltaLioClock.GetServerDateTime().ToString("yyyyMMddHHmmss");
            string strOutgoingFolder = "";

            // Only providers set not to use the default folder are checked. A missing provider
            // row, or one that uses the default, skips both checks and the message is built.
            DataRow drProvider = Client.Providers.GetById(nProviderId);
            if (drProvider != null && !Convert.ToBoolean(drProvider["HL7OutgoingFolderDefault"]))
            {
                strOutgoingFolder = drProvider["HL7OutgoingFolder"].ToString();
                if (strOutgoingFolder.Length == 0)
                {
                    return false;
                }
                if (!Directory.Exists(strOutgoingFolder))
                {
                    return false;
                }
            }

            HL7MessageServerConfig hl7MessageServerConfig = new HL7MessageServerConfig();
            HL7Data.loadHL7MessageServersConfig(ref hl7MessageServerConfig, hl7MessageServerId, Client);

            // GetHL7Message is called with its extra arguments set to empty and false. Its result
            // becomes the body that follows the two header segments.
            string strMessage = hl7PatientData.GetHL7Message(hl7MessageServerConfig, false, "", false, false);
            // The fields follow HL7 MSH order: encoding characters, sending application, sending
            // facility from getFacilityHeader, then receiving application and facility from the
            // two values set by initializeHL7Variables. These are followed by the timestamp, an
            // empty security field, message type ADT^event, the GUID as control id, processing id
            // P and version 2.3.1. Segments end with CR LF, and a null header value concatenates
            // as an empty field.
            strMessage = "MSH|^~\\&|JaltaLio^JaltaLio^GUID|" + hl7PatientData.Patient.getFacilityHeader(nPatientId, -1) + "|" + hl7PatientData._strHL7ExternalInterface + "|" + hl7PatientData._strHL7PracticeInfo + "|" + strTimeStamp + "||ADT^" + strEventCode + "|" + strGUID + "|P|2.3.1\r\n" +
                         "EVN|" + strEventCode + "|" + strTimeStamp + "^S||01\r\n" + strMessage;

            strADTMessage = strMessage;
            return true;
        }

        /// <summary>
        /// Returns default(T) when the dictionary is null, lacks the key, or holds null under it:
        /// null for string, 0 for int and false for bool. Otherwise Convert.ChangeType converts the
        /// stored object, so the string "42" becomes 42 for int. A value that cannot be converted
        /// makes ChangeType throw instead of falling back to the default.
        /// </summary>
        private T GetValue<T>(Dictionary<string, object> parameters, string key)
        {
            if (parameters != null && parameters.ContainsKey(key) && parameters[key] != null)
            {
                return (T)Convert.ChangeType(parameters[key], typeof(T));
            }
            else
            {
                return default(T);
            }
        }

        /// <summary>
        /// Copies the caller-side settings onto the data object by fixed key, and an absent key
        /// leaves the type's default value. loadHL7MessageServersConfigs is called in the middle:
        /// after the user and patient ids are set and before the storage location ids and HL7
        /// header values.
        /// </summary>
        private void initializeHL7Variables(Dictionary<string, object> parameters, HL7Data hL7Data)
        {
            hL7Data._SystemInformationComputerName = GetValue<string>(parameters, "_SystemInformationComputerName");
            hL7Data._SystemInformationUserName = GetValue<string>(parameters, "_SystemInformationUserName");
            hL7Data._MySQLServer = GetValue<string>(parameters, "_MySQLServer");
            hL7Data._nUserID = GetValue<int>(parameters, "_nUserID");
            hL7Data._nPatientId = GetValue<int>(parameters, "_nPatientId");

            hL7Data.loadHL7MessageServersConfigs();

            hL7Data._nDefaultDocumentStorageLocationId = GetValue<int>(parameters, "_nDefaultDocumentStorageLocationId");
            hL7Data._nDefaultMetaDataStorageLocationId = GetValue<int>(parameters, "_nDefaultMetaDataStorageLocationId");

            hL7Data._strHL7ExternalInterface = GetValue<string>(parameters, "_strHL7ExternalInterface");
            hL7Data._strHL7PracticeInfo = GetValue<string>(parameters, "_strHL7PracticeInfo");
            hL7Data._bAwardPointsForInsuranceInvoices = GetValue<bool>(parameters, "_bAwardPointsForInsuranceInvoices");
            hL7Data._strCultureCode = GetValue<string>(parameters, "_strCultureCode");
        }

        #region Show
        /// <summary>
        /// Fills one table with the single-segment parts of the patient record, each passed with
        /// iRow -1 and tab index 0. Tab index 0 must be the PatientInfo tab in dataTableTabs,
        /// because excludeFieldName looks up the key from the index. The prefixes become the
        /// FieldName prefix, and excludeFieldName also compares against them.
        /// </summary>
        private DataTable ShowHL7PatientInfo(bool bAllFields, HL7MessageServerConfig hl7MessageServerConfig, HL7ADTData hl7PatientData, HL7ADTData hl7PatientMessageData, DataTable dataTableTabs, DataTable dataTableRegistrationFields, bool bTagAsString = true)
        {
            DataTable dataTable = GetDataTableImportStructure(bTagAsString);
            ShowHL7Fields(hl7PatientData.Patient, hl7PatientMessageData.Patient, bAllFields, 0, "", -1, dataTableTabs, dataTableRegistrationFields, ref dataTable);
            // Only service type 9 lists race segments. Other service types never show races, and
            // so they never import them.
            if (hl7MessageServerConfig.servicetype == 9)
            {
                ShowHL7PatientRaces(bAllFields, hl7PatientData, hl7PatientMessageData, dataTableTabs, dataTableRegistrationFields, ref dataTable);
            }
            ShowHL7Fields(hl7PatientData.PatientPersonalInfo, hl7PatientMessageData.PatientPersonalInfo, bAllFields, 0, "", -1, dataTableTabs, dataTableRegistrationFields, ref dataTable);
            ShowHL7Fields(hl7PatientData.PatientPresentAddress, hl7PatientMessageData.PatientPresentAddress, bAllFields, 0, "", -1, dataTableTabs, dataTableRegistrationFields, ref dataTable);
            ShowHL7Fields(hl7PatientData.PatientEmployerAddress, hl7PatientMessageData.PatientEmployerAddress, bAllFields, 0, "Employer Address", -1, dataTableTabs, dataTableRegistrationFields, ref dataTable);

            // Validate Relationship "Other Relationship value", because other CWs uses  that value  for relationship page 1 and other value for relationship page 2 so using the same code 

            if (hl7MessageServerConfig.servicetype == 9 && hl7PatientData.PatientEmergencyContact.RelationShip.Value.ToString() == "Other Relationship" && hl7PatientMessageData.PatientEmergencyContact.RelationShip.Value.ToString() == "Other")
            {
                // Rewriting the message value makes the two values compare equal, so ShowHL7Fields
                // does not list the relationship as a change. A later import of this field also
                // copies "Other Relationship" instead of "Other".
                hl7PatientMessageData.PatientEmergencyContact.RelationShip.Value = "Other Relationship";
            }
            ShowHL7Fields(hl7PatientData.PatientEmergencyContact, hl7PatientMessageData.PatientEmergencyContact, bAllFields, 0, "Emergency Contact", -1, dataTableTabs, dataTableRegistrationFields, ref dataTable);
            ShowHL7Fields(hl7PatientData.PatientResponsibleParty, hl7PatientMessageData.PatientResponsibleParty, bAllFields, 0, "Responsible Party", -1, dataTableTabs, dataTableRegistrationFields, ref dataTable);

            return dataTable;
        }
        /// <summary>
        /// Uses the same two-pass pairing as the other list areas. Races in the record are matched
        /// to message races by RaceId, RaceValue and Description, and races found only in the
        /// message are added in the second pass. nTabIndex stays 0, so these rows are judged by the
        /// PatientInfo rules in excludeFieldName.
        /// </summary>
        private void ShowHL7PatientRaces(bool bAllFields, HL7ADTData hl7PatientData, HL7ADTData hl7PatientMessageData, DataTable dataTableTabs, DataTable dataTableRegistrationFields, ref DataTable dataTable)
        {
            int nTabIndex = 0;

            // PatientRace
            foreach (HL7Segment hl7Segment in hl7PatientData.PatientRaces)
            {
                HL7PatientRaceSegment hl7PatientRaceSegmentMessage;
                HL7PatientRaceSegment hl7PatientRaceSegmentData = (HL7PatientRaceSegment)hl7Segment;
                hl7PatientRaceSegmentMessage = hl7PatientMessageData.PatientRaces.Find(Convert.ToInt32(hl7PatientRaceSegmentData.RaceId.Value), hl7PatientRaceSegmentData.RaceValue.Value.ToString(), hl7PatientRaceSegmentData.Description.Value.ToString());

                // Both branches make the same call. ShowHL7Fields itself produces comparison rows
                // when the message race was found and record-only rows when it is null.
                if (hl7PatientRaceSegmentMessage != null)
                {
                    ShowHL7Fields(hl7PatientRaceSegmentData, hl7PatientRaceSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }
                else
                {
                    ShowHL7Fields(hl7PatientRaceSegmentData, hl7PatientRaceSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }
            }
            // Now the ones in the Message that are not in the Data
            foreach (HL7Segment hl7Segment in hl7PatientMessageData.PatientRaces)
            {
                HL7PatientRaceSegment hl7PatientRaceSegmentMessage = (HL7PatientRaceSegment)hl7Segment;
                HL7PatientRaceSegment hl7PatientRaceSegmentData;
                hl7PatientRaceSegmentData = hl7PatientData.PatientRaces.Find(Convert.ToInt32(hl7PatientRaceSegmentMessage.RaceId.Value), hl7PatientRaceSegmentMessage.RaceValue.Value.ToString(), hl7PatientRaceSegmentMessage.Description.Value.ToString());

                // Races present in both lists were already listed by the first loop. Only message
                // races with no record counterpart are added here, as message-only rows.
                if (hl7PatientRaceSegmentData == null)
                {
                    ShowHL7Fields(hl7PatientRaceSegmentData, hl7PatientRaceSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }
            }
        }
        /// <summary>
        /// The single consent segment is compared once. Family members are then paired by date of
        /// birth with FindByDOB in both directions: first record members, then message members that
        /// have no record match.
        /// </summary>
        private void ShowHL7ConsentInfo(bool bAllFields, HL7ADTData hl7PatientData, HL7ADTData hl7PatientMessageData, DataTable dataTableTabs, DataTable dataTableRegistrationFields, ref DataTable dataTable)
        {
            HL7PatientFamilySegment hl7PatientFamilySegmentMessage;
            HL7PatientFamilySegment hl7PatientFamilySegmentData;
            // GetTabIndexByKey returns 0 when the key is missing. excludeFieldName would then
            // treat these fields as belonging to whichever tab has index 0.
            int nTabIndex = GetTabIndexByKey(dataTableTabs, "ConsentInfo");

            // Consent
            ShowHL7Fields(hl7PatientData.PatientConsent, hl7PatientMessageData.PatientConsent, bAllFields, nTabIndex, "", -1, dataTableTabs, dataTableRegistrationFields, ref dataTable);

            // Now the ones in the Data
            foreach (HL7Segment hl7Segment in hl7PatientData.PatientFamily)
            {
                hl7PatientFamilySegmentData = (HL7PatientFamilySegment)hl7Segment;
                hl7PatientFamilySegmentMessage = hl7PatientMessageData.PatientFamily.FindByDOB(hl7PatientFamilySegmentData.dtDOB);

                if (hl7PatientFamilySegmentMessage != null)
                {
                    ShowHL7Fields(hl7PatientFamilySegmentData, hl7PatientFamilySegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }
                else
                {
                    ShowHL7Fields(hl7PatientFamilySegmentData, hl7PatientFamilySegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }
            }
            // Now the ones in the Message that are not in the Data
            foreach (HL7Segment hl7Segment in hl7PatientMessageData.PatientFamily)
            {
                hl7PatientFamilySegmentMessage = (HL7PatientFamilySegment)hl7Segment;
                hl7PatientFamilySegmentData = hl7PatientData.PatientFamily.FindByDOB(hl7PatientFamilySegmentMessage.dtDOB);

                if (hl7PatientFamilySegmentData == null)
                {
                    ShowHL7Fields(hl7PatientFamilySegmentData, hl7PatientFamilySegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }
            }
        }
        /// <summary>
        /// Insurances are paired by ExternalId together with the record segment's Id through
        /// FindByExternalID. The (int) casts on ExternalId.Value need the boxed value to be an int;
        /// any other boxed type throws InvalidCastException.
        /// </summary>
        private void ShowHL7InsuranceInfo(bool bAllFields, HL7ADTData hl7PatientData, HL7ADTData hl7PatientMessageData, DataTable dataTableTabs, DataTable dataTableRegistrationFields, ref DataTable dataTable)
        {
            // Insurances
            HL7PatientInsuranceSegment hl7PatientInsuranceSegmentMessage;
            HL7PatientInsuranceSegment hl7PatientInsuranceSegmentData;
            int nTabIndex = GetTabIndexByKey(dataTableTabs, "Insurance");
            foreach (HL7Segment hl7Segment in hl7PatientData.PatientInsurances)
            {
                hl7PatientInsuranceSegmentData = (HL7PatientInsuranceSegment)hl7Segment;
                hl7PatientInsuranceSegmentMessage = hl7PatientMessageData.PatientInsurances.FindByExternalID((int)hl7PatientInsuranceSegmentData.ExternalId.Value, hl7PatientInsuranceSegmentData.Id);
                if (hl7PatientInsuranceSegmentMessage != null)
                {
                    ShowHL7Fields(hl7PatientInsuranceSegmentData, hl7PatientInsuranceSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }
                else
                {
                    ShowHL7Fields(hl7PatientInsuranceSegmentData, hl7PatientInsuranceSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }
            }
            // Now the ones in the Message that are not in the Data
            foreach (HL7Segment hl7Segment in hl7PatientMessageData.PatientInsurances)
            {
                hl7PatientInsuranceSegmentMessage = (HL7PatientInsuranceSegment)hl7Segment;
                hl7PatientInsuranceSegmentData = hl7PatientData.PatientInsurances.FindByExternalID((int)hl7PatientInsuranceSegmentMessage.ExternalId.Value, hl7PatientInsuranceSegmentMessage.Id);

                if (hl7PatientInsuranceSegmentData == null)
                {
                    ShowHL7Fields(hl7PatientInsuranceSegmentData, hl7PatientInsuranceSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }
            }
        }
        /// <summary>
        /// A record medication is only considered when its ExternalId or CMedicationId is above 0.
        /// An entry with neither id never appears, not even as a record-only row. The second pass
        /// lists message medications with no record counterpart as new rows.
        /// </summary>
        private void ShowHL7MedicationsInfo(bool bAllFields, HL7ADTData hl7PatientData, HL7ADTData hl7PatientMessageData, DataTable dataTableTabs, DataTable dataTableRegistrationFields, ref DataTable dataTable)
        {
            HL7ClinicalMedicationSegment hl7ClinicalMedicationSegmentMessage;
            HL7ClinicalMedicationSegment hl7ClinicalMedicationSegmentData;
            int nTabIndex = GetTabIndexByKey(dataTableTabs, "Medications");
            foreach (HL7Segment hl7Segment in hl7PatientData.ClinicalMedications)
            {
                hl7ClinicalMedicationSegmentData = (HL7ClinicalMedicationSegment)hl7Segment;

                if ((int)hl7ClinicalMedicationSegmentData.ExternalId.Value > 0 || (int)hl7ClinicalMedicationSegmentData.CMedicationId.Value > 0)
                {
                    hl7ClinicalMedicationSegmentMessage = hl7PatientMessageData.ClinicalMedications.FindByExternalID((int)hl7ClinicalMedicationSegmentData.ExternalId.Value, (int)hl7ClinicalMedicationSegmentData.CMedicationId.Value);
                    if (hl7ClinicalMedicationSegmentMessage != null)
                    {
                        ShowHL7Fields(hl7ClinicalMedicationSegmentData, hl7ClinicalMedicationSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                    }
                    else
                    {
                        ShowHL7Fields(hl7ClinicalMedicationSegmentData, hl7ClinicalMedicationSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                    }
                }
            }
            // Now the ones in the Message that are not in the Data
            foreach (HL7Segment hl7Segment in hl7PatientMessageData.ClinicalMedications)
            {
                hl7ClinicalMedicationSegmentMessage = (HL7ClinicalMedicationSegment)hl7Segment;

                hl7ClinicalMedicationSegmentData = hl7PatientData.ClinicalMedications.FindByExternalID((int)hl7ClinicalMedicationSegmentMessage.ExternalId.Value, (int)hl7ClinicalMedicationSegmentMessage.CMedicationId.Value);

                if (hl7ClinicalMedicationSegmentData == null)
                {
                    ShowHL7Fields(hl7ClinicalMedicationSegmentData, hl7ClinicalMedicationSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }
            }
        }
        /// <summary>
        /// Follows the same rules as medications, keyed by ExternalID and CAllergyId. A record
        /// allergy with neither id above 0 is never listed.
        /// </summary>
        private void ShowHL7AllergiesInfo(bool bAllFields, HL7ADTData hl7PatientData, HL7ADTData hl7PatientMessageData, DataTable dataTableTabs, DataTable dataTableRegistrationFields, ref DataTable dataTable)
        {
            HL7ClinicalAllergiesSegment hl7ClinicalAllergiesSegmentMessage;
            HL7ClinicalAllergiesSegment hl7ClinicalAllergiesSegmentData;
            int nTabIndex = GetTabIndexByKey(dataTableTabs, "Allergies");
            foreach (HL7Segment hl7Segment in hl7PatientData.ClinicalAllergies)
            {
                hl7ClinicalAllergiesSegmentData = (HL7ClinicalAllergiesSegment)hl7Segment;

                if ((int)hl7ClinicalAllergiesSegmentData.ExternalID.Value > 0 || (int)hl7ClinicalAllergiesSegmentData.CAllergyId.Value > 0)
                {
                    hl7ClinicalAllergiesSegmentMessage = hl7PatientMessageData.ClinicalAllergies.FindByExternalID((int)hl7ClinicalAllergiesSegmentData.ExternalID.Value, (int)hl7ClinicalAllergiesSegmentData.CAllergyId.Value);
                    if (hl7ClinicalAllergiesSegmentMessage != null)
                    {
                        ShowHL7Fields(hl7ClinicalAllergiesSegmentData, hl7ClinicalAllergiesSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                    }
                    else
                    {
                        ShowHL7Fields(hl7ClinicalAllergiesSegmentData, hl7ClinicalAllergiesSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                    }
                }
            }
            // Now the ones in the Message that are not in the Data
            foreach (HL7Segment hl7Segment in hl7PatientMessageData.ClinicalAllergies)
            {
                hl7ClinicalAllergiesSegmentMessage = (HL7ClinicalAllergiesSegment)hl7Segment;

                hl7ClinicalAllergiesSegmentData = hl7PatientData.ClinicalAllergies.FindByExternalID((int)hl7ClinicalAllergiesSegmentMessage.ExternalID.Value, (int)hl7ClinicalAllergiesSegmentMessage.CAllergyId.Value);

                if (hl7ClinicalAllergiesSegmentData == null)
                {
                    ShowHL7Fields(hl7ClinicalAllergiesSegmentData, hl7ClinicalAllergiesSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }
            }
        }
        /// <summary>
        /// Family history is paired by description text and relationship text, not by id. An
        /// unmatched record entry is listed only when it has a relationship and
        /// FamilyHistoryDescriptionDisabled is 0. Entries with a disabled description, or without a
        /// relationship, therefore never show up to be struck out.
        /// </summary>
        private void ShowHL7FamMedInfo(bool bAllFields, HL7ADTData hl7PatientData, HL7ADTData hl7PatientMessageData, DataTable dataTableTabs, DataTable dataTableRegistrationFields, ref DataTable dataTable)
        {
            HL7ClinicalFamilyHistorySegment hl7ClinicalFamilyHistorySegmentMessage;
            HL7ClinicalFamilyHistorySegment hl7ClinicalFamilyHistorySegmentData;
            int nTabIndex = GetTabIndexByKey(dataTableTabs, "FamilyMedicalHistory");
            foreach (HL7Segment hl7Segment in hl7PatientData.ClinicalFamilyHistory)
            {
                hl7ClinicalFamilyHistorySegmentData = (HL7ClinicalFamilyHistorySegment)hl7Segment;
                hl7ClinicalFamilyHistorySegmentMessage = hl7PatientMessageData.ClinicalFamilyHistory.FindByDescriptionAndRelationship(hl7ClinicalFamilyHistorySegmentData.FamilyHistoryDescription.Value.ToString(), hl7ClinicalFamilyHistorySegmentData.Relationship.Value.ToString());

                if (hl7ClinicalFamilyHistorySegmentMessage != null)
                {
                    ShowHL7Fields(hl7ClinicalFamilyHistorySegmentData, hl7ClinicalFamilyHistorySegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }
                else if (hl7ClinicalFamilyHistorySegmentData.Relationship.Value.ToString()!="" && Convert.ToInt32(hl7ClinicalFamilyHistorySegmentData.FamilyHistoryDescriptionDisabled.Value) ==0)
                {
                    ShowHL7Fields(hl7ClinicalFamilyHistorySegmentData, hl7ClinicalFamilyHistorySegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }
            }
            // Now the ones in the Message that are not in the Data
            foreach (HL7Segment hl7Segment in hl7PatientMessageData.ClinicalFamilyHistory)
            {
                hl7ClinicalFamilyHistorySegmentMessage = (HL7ClinicalFamilyHistorySegment)hl7Segment;
                hl7ClinicalFamilyHistorySegmentData = hl7PatientData.ClinicalFamilyHistory.FindByDescriptionAndRelationship(hl7ClinicalFamilyHistorySegmentMessage.FamilyHistoryDescription.Value.ToString(), hl7ClinicalFamilyHistorySegmentMessage.Relationship.Value.ToString());

                // Only show if there really isn't a hl7 data and the family history description actually exists!
                if (hl7ClinicalFamilyHistorySegmentData == null && (Client.FamilyHistoryDescription.GetFamilyHistoryDescriptionIdByDescription(hl7ClinicalFamilyHistorySegmentMessage.FamilyHistoryDescription.Value.ToString()) > 0))
                {
                    ShowHL7Fields(hl7ClinicalFamilyHistorySegmentData, hl7ClinicalFamilyHistorySegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }
            }
        }
        /// <summary>
        /// Height and weight are one segment on each side and are compared once with iRow -1. No
        /// row here ever stands for a whole new or removed segment.
        /// </summary>
        private void ShowHL7VitalSigns(bool bAllFields, HL7ADTData hl7PatientData, HL7ADTData hl7PatientMessageData, DataTable dataTableTabs, DataTable dataTableRegistrationFields, ref DataTable dataTable)
        {
            Int32 nTabIndex = GetTabIndexByKey(dataTableTabs, "VitalSigns");

            ShowHL7Fields(hl7PatientData.HeightWeight, hl7PatientMessageData.HeightWeight, bAllFields, nTabIndex, "", -1, dataTableTabs, dataTableRegistrationFields, ref dataTable);
        }
        /// <summary>
        /// Links ids first, then pairs immunizations by ExternalID alone. For example, take a
        /// message entry with CImmunizationId 12 and ExternalID 900, and a record entry 12 with
        /// ExternalID 0. The record is set to 900 in the database and in memory, and
        /// FindByExternalID(900) below then pairs them. The break means one message entry links at
        /// most one record entry.
        /// </summary>
        private void ShowHL7Immunizations(bool bAllFields, HL7ADTData hl7PatientData, HL7ADTData hl7PatientMessageData, DataTable dataTableTabs, DataTable dataTableRegistrationFields, ref DataTable dataTable)
        {
            HL7ClinicalImmunizationSegment hl7ClinicalImmunizationSegmentMessage;
            HL7ClinicalImmunizationSegment hl7ClinicalImmunizationSegmentData;
            int nTabIndex = GetTabIndexByKey(dataTableTabs, "Immunizations");

            // Copy the message's ExternalID onto records with the same CImmunizationId that have no ExternalID yet
            foreach (HL7ClinicalImmunizationSegment hl7ClinicalImmunizationSegment in hl7PatientMessageData.ClinicalImmunizations)
            {
                if ((int)hl7ClinicalImmunizationSegment.CImmunizationId.Value > 0 &&
                    (int)hl7ClinicalImmunizationSegment.ExternalID.Value > 0 )
                {
                    foreach (HL7ClinicalImmunizationSegment hl7EpicImmunizationSegment in hl7PatientData.ClinicalImmunizations)
                    {
                        if ((int)hl7EpicImmunizationSegment.ExternalID.Value == 0 &&
                            (int)hl7EpicImmunizationSegment.CImmunizationId.Value == (int)hl7ClinicalImmunizationSegment.CImmunizationId.Value)
                        {
                            Client.ClinicalImmunizations.UpdateExternalId((int)hl7EpicImmunizationSegment.CImmunizationId.Value, (int)hl7ClinicalImmunizationSegment.ExternalID.Value);
                            hl7EpicImmunizationSegment.ExternalID.Value = hl7ClinicalImmunizationSegment.ExternalID.Value;
                            break;
                        }
                    }
                }
            }

            foreach (HL7Segment hl7Segment in hl7PatientData.ClinicalImmunizations)
            {
                hl7ClinicalImmunizationSegmentData = (HL7ClinicalImmunizationSegment)hl7Segment;

                if ((int)hl7ClinicalImmunizationSegmentData.ExternalID.Value > 0 || (int)hl7ClinicalImmunizationSegmentData.CImmunizationId.Value > 0)
                {
                    // Matching uses ExternalID alone, which is why the linking pass must run
                    // first. Without it, a record entry known only by CImmunizationId would not
                    // find its message counterpart.
                    hl7ClinicalImmunizationSegmentMessage = hl7PatientMessageData.ClinicalImmunizations.FindByExternalID((int)hl7ClinicalImmunizationSegmentData.ExternalID.Value);
                    if (hl7ClinicalImmunizationSegmentMessage != null)
                    {
                        ShowHL7Fields(hl7ClinicalImmunizationSegmentData, hl7ClinicalImmunizationSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                    }
                    else
                    {
                        ShowHL7Fields(hl7ClinicalImmunizationSegmentData, hl7ClinicalImmunizationSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                    }
                }
            }
            // Now the ones in the Message that are not in the Data
            foreach (HL7Segment hl7Segment in hl7PatientMessageData.ClinicalImmunizations)
            {
                hl7ClinicalImmunizationSegmentMessage = (HL7ClinicalImmunizationSegment)hl7Segment;

                hl7ClinicalImmunizationSegmentData = hl7PatientData.ClinicalImmunizations.FindByExternalID((int)hl7ClinicalImmunizationSegmentMessage.ExternalID.Value);
                if (hl7ClinicalImmunizationSegmentData == null)
                {
                    ShowHL7Fields(hl7ClinicalImmunizationSegmentData, hl7ClinicalImmunizationSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }

            }
        }

        /// <summary>
        /// Problems are paired by ExternalId plus CProblemId. An unmatched record problem is listed
        /// only when its ExternalId is not 0, so problems known only locally are never offered for
        /// removal.
        /// </summary>
        private void ShowHL7MedicalConditions(bool bAllFields, HL7ADTData hl7PatientData, HL7ADTData hl7PatientMessageData, DataTable dataTableTabs, DataTable dataTableRegistrationFields, ref DataTable dataTable)
        {
            HL7ClinicalProblemsSegment hl7ClinicalProblemsSegmentMessage;
            HL7ClinicalProblemsSegment hl7ClinicalProblemsSegmentData;
            int nTabIndex = GetTabIndexByKey(dataTableTabs, "MedicalConditions");
            foreach (HL7Segment hl7Segment in hl7PatientData.ClinicalProblems)
            {
                hl7ClinicalProblemsSegmentData = (HL7ClinicalProblemsSegment)hl7Segment;

                hl7ClinicalProblemsSegmentMessage = hl7PatientMessageData.ClinicalProblems.FindByExternalID((int)hl7ClinicalProblemsSegmentData.ExternalId.Value, (int)hl7ClinicalProblemsSegmentData.CProblemId.Value);
                if (hl7ClinicalProblemsSegmentMessage != null)
                {
                    ShowHL7Fields(hl7ClinicalProblemsSegmentData, hl7ClinicalProblemsSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }
                else if ((int)hl7ClinicalProblemsSegmentData.ExternalId.Value != 0)
                {
                    ShowHL7Fields(hl7ClinicalProblemsSegmentData, hl7ClinicalProblemsSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }
            }
            // Now the ones in the Message that are not in the Data
            foreach (HL7Segment hl7Segment in hl7PatientMessageData.ClinicalProblems)
            {
                hl7ClinicalProblemsSegmentMessage = (HL7ClinicalProblemsSegment)hl7Segment;
                hl7ClinicalProblemsSegmentData = hl7PatientData.ClinicalProblems.FindByExternalID((int)hl7ClinicalProblemsSegmentMessage.ExternalId.Value, (int)hl7ClinicalProblemsSegmentMessage.CProblemId.Value);

                if (hl7ClinicalProblemsSegmentData == null)
                {
                    // A message-only problem has its CProblemId cleared and its EntryDate set to
                    // today's server date before it is displayed. The import appends this same
                    // message object to the record's list, so these are the values that get saved.
                    hl7ClinicalProblemsSegmentMessage.CProblemId.Value = 0;
                    hl7ClinicalProblemsSegmentMessage.EntryDate.Value = Client.JaltaLioClock.GetServerDateTime().Date;
                    ShowHL7Fields(hl7ClinicalProblemsSegmentData, hl7ClinicalProblemsSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }
            }
        }
        /// <summary>
        /// Social history is paired by ClinicalSocialHistoryId and MyJaltaLioId. Every record entry
        /// is listed, whether or not it has a match.
        /// </summary>
        private void ShowHL7SocialHistory(bool bAllFields, HL7ADTData hl7PatientData, HL7ADTData hl7PatientMessageData, DataTable dataTableTabs, DataTable dataTableRegistrationFields, ref DataTable dataTable)
        {
            HL7ClinicalSocialHistorySegment hl7ClinicalSocialHistorySegmentMessage;
            HL7ClinicalSocialHistorySegment hl7ClinicalSocialHistorySegmentData;
            int nTabIndex = GetTabIndexByKey(dataTableTabs, "SocialHistory");
            foreach (HL7Segment hl7Segment in hl7PatientData.SocialHistory)
            {
                hl7ClinicalSocialHistorySegmentData = (HL7ClinicalSocialHistorySegment)hl7Segment;
                hl7ClinicalSocialHistorySegmentMessage = hl7PatientMessageData.SocialHistory.Find((int)hl7ClinicalSocialHistorySegmentData.ClinicalSocialHistoryId.Value, (int)hl7ClinicalSocialHistorySegmentData.MyJaltaLioId.Value);

                if (hl7ClinicalSocialHistorySegmentMessage != null)
                {
                    ShowHL7Fields(hl7ClinicalSocialHistorySegmentData, hl7ClinicalSocialHistorySegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }
                else
                {
                    ShowHL7Fields(hl7ClinicalSocialHistorySegmentData, hl7ClinicalSocialHistorySegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }
            }
            // Now the ones in the Message that are not in the Data
            foreach (HL7Segment hl7Segment in hl7PatientMessageData.SocialHistory)
            {
                hl7ClinicalSocialHistorySegmentMessage = (HL7ClinicalSocialHistorySegment)hl7Segment;

                hl7ClinicalSocialHistorySegmentData = hl7PatientData.SocialHistory.Find((int)hl7ClinicalSocialHistorySegmentMessage.ClinicalSocialHistoryId.Value, (int)hl7ClinicalSocialHistorySegmentMessage.MyJaltaLioId.Value);
                if (hl7ClinicalSocialHistorySegmentData == null)
                {
                    ShowHL7Fields(hl7ClinicalSocialHistorySegmentData, hl7ClinicalSocialHistorySegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }
            }
        }
        /// <summary>
        /// Links ExternalIDs the same way ShowHL7Immunizations does, strips the time of day from
        /// the record's dates, and then pairs entries by ExternalID alone.
        /// </summary>
        private void ShowHL7Hospitalizations(bool bAllFields, HL7ADTData hl7PatientData, HL7ADTData hl7PatientMessageData, DataTable dataTableTabs, DataTable dataTableRegistrationFields, ref DataTable dataTable)
        {
            HL7ClinicalHospitalizationsSegment hl7ClinicalHospitalizationsSegmentMessage;
            HL7ClinicalHospitalizationsSegment hl7ClinicalHospitalizationsSegmentData;
            int nTabIndex = GetTabIndexByKey(dataTableTabs, "Hospitalizations");

            // Copy the message's ExternalID onto records with the same CHospitalizationId that have no ExternalID yet
            foreach (HL7ClinicalHospitalizationsSegment hl7ClinicalHospitalizationsSegment in hl7PatientMessageData.ClinicalHospitalizations)
            {
                if ((int)hl7ClinicalHospitalizationsSegment.CHospitalizationId.Value > 0 &&
                    (int)hl7ClinicalHospitalizationsSegment.ExternalID.Value > 0 )
                {
                    foreach (HL7ClinicalHospitalizationsSegment hl7EpicHospitalizationsSegment in hl7PatientData.ClinicalHospitalizations)
                    {
                        if ((int)hl7EpicHospitalizationsSegment.ExternalID.Value == 0 &&
                            (int)hl7EpicHospitalizationsSegment.CHospitalizationId.Value == (int)hl7ClinicalHospitalizationsSegment.CHospitalizationId.Value)
                        {
                            Client.ClinicalHospitalizations.UpdateExternalId((int)hl7EpicHospitalizationsSegment.CHospitalizationId.Value, (int)hl7ClinicalHospitalizationsSegment.ExternalID.Value);
                            hl7EpicHospitalizationsSegment.ExternalID.Value = hl7ClinicalHospitalizationsSegment.ExternalID.Value;
                            break;
                        }
                    }
                }
            }

            // A lot of facilities also report the time on their hospitalization/visit dates, and they need to be shown without the time.
            foreach (HL7ClinicalHospitalizationsSegment hl7ClinicalHospitalizationsSegment in hl7PatientData.ClinicalHospitalizations)
            {
                // Only the record side is truncated; the message dates keep any time part.
                // StartDate and EndDate are both hidden on the Hospitalizations tab by
                // excludeFieldName. The casts throw if a date value is not a DateTime.
                hl7ClinicalHospitalizationsSegment.StartDate.Value = new DateTime(((DateTime)hl7ClinicalHospitalizationsSegment.StartDate.Value).Year,
                                                                                 ((DateTime)hl7ClinicalHospitalizationsSegment.StartDate.Value).Month,
                                                                                 ((DateTime)hl7ClinicalHospitalizationsSegment.StartDate.Value).Day);

                hl7ClinicalHospitalizationsSegment.EndDate.Value = new DateTime(((DateTime)hl7ClinicalHospitalizationsSegment.EndDate.Value).Year,
                                                                                 ((DateTime)hl7ClinicalHospitalizationsSegment.EndDate.Value).Month,
                                                                                 ((DateTime)hl7ClinicalHospitalizationsSegment.EndDate.Value).Day);
            }

            foreach (HL7Segment hl7Segment in hl7PatientData.ClinicalHospitalizations)
            {
                hl7ClinicalHospitalizationsSegmentData = (HL7ClinicalHospitalizationsSegment)hl7Segment;

                if ((int)hl7ClinicalHospitalizationsSegmentData.ExternalID.Value > 0 || (int)hl7ClinicalHospitalizationsSegmentData.CHospitalizationId.Value > 0)
                {
                    hl7ClinicalHospitalizationsSegmentMessage = hl7PatientMessageData.ClinicalHospitalizations.FindByExternalID((int)hl7ClinicalHospitalizationsSegmentData.ExternalID.Value);
                    if (hl7ClinicalHospitalizationsSegmentMessage != null)
                    {
                        ShowHL7Fields(hl7ClinicalHospitalizationsSegmentData, hl7ClinicalHospitalizationsSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                    }
                    else
                    {
                        ShowHL7Fields(hl7ClinicalHospitalizationsSegmentData, hl7ClinicalHospitalizationsSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                    }
                }
            }
            // Now the ones in the Message that are not in the Data
            foreach (HL7Segment hl7Segment in hl7PatientMessageData.ClinicalHospitalizations)
            {
                hl7ClinicalHospitalizationsSegmentMessage = (HL7ClinicalHospitalizationsSegment)hl7Segment;

                hl7ClinicalHospitalizationsSegmentData = hl7PatientData.ClinicalHospitalizations.FindByExternalID((int)hl7ClinicalHospitalizationsSegmentMessage.ExternalID.Value);
                if (hl7ClinicalHospitalizationsSegmentData == null)
                {
                    ShowHL7Fields(hl7ClinicalHospitalizationsSegmentData, hl7ClinicalHospitalizationsSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }

            }
        }
        /// <summary>
        /// Uses the same linking and pairing as hospitalizations, keyed by CPastSurgeryId and
        /// ExternalId. Only StartDate is truncated, and unlike for hospitalizations it is not
        /// hidden on this tab.
        /// </summary>
        private void ShowHL7SurgicalHistory(bool bAllFields, HL7ADTData hl7PatientData, HL7ADTData hl7PatientMessageData, DataTable dataTableTabs, DataTable dataTableRegistrationFields, ref DataTable dataTable)
        {
            HL7ClinicalPastSurgeriesSegment hl7ClinicalPastSurgeriesSegmentMessage;
            HL7ClinicalPastSurgeriesSegment hl7ClinicalPastSurgeriesSegmentData;
            int nTabIndex = GetTabIndexByKey(dataTableTabs, "SurgicalHistory");

            // Copy the message's ExternalId onto records with the same CPastSurgeryId that have no ExternalId yet
            foreach (HL7ClinicalPastSurgeriesSegment hl7ClinicalPastSurgeriesSegmentOfMessage in hl7PatientMessageData.ClinicalPastSurgeries)
            {
                if ((int)hl7ClinicalPastSurgeriesSegmentOfMessage.CPastSurgeryId.Value > 0 &&
                    (int)hl7ClinicalPastSurgeriesSegmentOfMessage.ExternalId.Value > 0 )
                {
                    foreach (HL7ClinicalPastSurgeriesSegment hl7ClinicalPastSurgeriesSegmentOfData in hl7PatientData.ClinicalPastSurgeries)
                    {
                        if ( (int)hl7ClinicalPastSurgeriesSegmentOfData.ExternalId.Value == 0 &&
                             (int)hl7ClinicalPastSurgeriesSegmentOfData.CPastSurgeryId.Value == (int)hl7ClinicalPastSurgeriesSegmentOfMessage.CPastSurgeryId.Value)
                        {
                            Client.ClinicalPastSurgeries.UpdateExternalId((int)hl7ClinicalPastSurgeriesSegmentOfData.CPastSurgeryId.Value, (int)hl7ClinicalPastSurgeriesSegmentOfMessage.ExternalId.Value);
                            hl7ClinicalPastSurgeriesSegmentOfData.ExternalId.Value = hl7ClinicalPastSurgeriesSegmentOfMessage.ExternalId.Value;
                            break;
                        }
                    }
                }
            }

            foreach (HL7ClinicalPastSurgeriesSegment hl7ClinicalPastSurgeriesSegment in hl7PatientData.ClinicalPastSurgeries)
            {
                hl7ClinicalPastSurgeriesSegment.StartDate.Value = new DateTime(((DateTime)hl7ClinicalPastSurgeriesSegment.StartDate.Value).Year,
                                                                                 ((DateTime)hl7ClinicalPastSurgeriesSegment.StartDate.Value).Month,
                                                                                 ((DateTime)hl7ClinicalPastSurgeriesSegment.StartDate.Value).Day);
            }

            foreach (HL7Segment hl7Segment in hl7PatientData.ClinicalPastSurgeries)
            {
                hl7ClinicalPastSurgeriesSegmentData = (HL7ClinicalPastSurgeriesSegment)hl7Segment;

                if ((int)hl7ClinicalPastSurgeriesSegmentData.ExternalId.Value > 0 || (int)hl7ClinicalPastSurgeriesSegmentData.CPastSurgeryId.Value > 0)
                {
                    hl7ClinicalPastSurgeriesSegmentMessage = hl7PatientMessageData.ClinicalPastSurgeries.FindByExternalID((int)hl7ClinicalPastSurgeriesSegmentData.ExternalId.Value);
                    if (hl7ClinicalPastSurgeriesSegmentMessage != null)
                    {
                        ShowHL7Fields(hl7ClinicalPastSurgeriesSegmentData, hl7ClinicalPastSurgeriesSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                    }
                    else
                    {
                        ShowHL7Fields(hl7ClinicalPastSurgeriesSegmentData, hl7ClinicalPastSurgeriesSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                    }
                }
            }
            // Now the ones in the Message that are not in the Data
            foreach (HL7Segment hl7Segment in hl7PatientMessageData.ClinicalPastSurgeries)
            {
                hl7ClinicalPastSurgeriesSegmentMessage = (HL7ClinicalPastSurgeriesSegment)hl7Segment;

                hl7ClinicalPastSurgeriesSegmentData = hl7PatientData.ClinicalPastSurgeries.FindByExternalID((int)hl7ClinicalPastSurgeriesSegmentMessage.ExternalId.Value);
                if (hl7ClinicalPastSurgeriesSegmentData == null)
                {
                    ShowHL7Fields(hl7ClinicalPastSurgeriesSegmentData, hl7ClinicalPastSurgeriesSegmentMessage, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }

            }
        }
        /// <summary>
        /// Lists only message forms that have no record form with the same name and signing date,
        /// as message-only rows. Forms already in the record are never shown, so an import can add
        /// consent forms but not change or remove them.
        /// </summary>
        private void ShowHL7ConsentForms(bool bAllFields, HL7ADTData hl7PatientData, HL7ADTData hl7PatientMessageData, DataTable dataTableTabs, DataTable dataTableRegistrationFields, ref DataTable dataTable)
        {
            HL7PatientConsentFormsSegment hl7PatientConsentForm;
            int nTabIndex = GetTabIndexByKey(dataTableTabs, "ConsentForms");

            foreach (HL7PatientConsentFormsSegment hl7b in hl7PatientMessageData.ConsentForms)
            {
                hl7PatientConsentForm = hl7PatientData.ConsentForms.FindMPNFormByFormAndDateSigned(hl7b.FormName.Value.ToString(), hl7b.DateSigned);

                if (hl7PatientConsentForm == null)
                {
                    ShowHL7Fields(hl7PatientConsentForm, hl7b, bAllFields, nTabIndex, "", 0, dataTableTabs, dataTableRegistrationFields, ref dataTable);
                }
             }
        }
        /// <summary>
        /// Hides fields that the registration setup marks as not displayed. A row with this table
        /// name and an empty FieldName hides every field of the table. Otherwise a row whose
        /// FieldName is the field name wrapped in pipes, such as '|Phone|', hides just that field.
        /// </summary>
        private bool excludeFieldNameMPNNotDisplayed(DataTable dataTableRegistrationFields, string strTableName, string strFieldName)
        {
            bool bExclude = false;

            string strExpression = string.Format("TableName = '{0}' AND FieldName = ''", strTableName);
            DataRow[] dataRows = dataTableRegistrationFields.Select(strExpression);

            bExclude = (dataRows.Length > 0);

            if (!bExclude)
            {
                strExpression = string.Format("TableName = '{0}' AND FieldName = '|{1}|'", strTableName, strFieldName);
                dataRows = dataTableRegistrationFields.Select(strExpression);
                bExclude = (dataRows.Length > 0);
            }

            return bExclude;
        }
        /// <summary>
        /// Decides which fields never become rows. Names in the first case list are hidden on every
        /// tab. The others are hidden only on the tabs named for them, found by turning nTabIndex
        /// back into its key. Matching is case-sensitive, which is why both PatientId and
        /// PatientID, and ExternalId and ExternalID, are listed. Several hidden id fields are still
        /// copied during import by the service-type-9 block of UpdateHl7Data.
        /// </summary>
        private bool excludeFieldName(DataTable dataTableTabs, int nTabIndex, string strName, string strPrefix)
        {
            bool bExclude = false;

            switch (strName)
            {
                case "CreateDate":
                case "DeathDate":
                case "DeathDateDefined":
                case "MxRegisterId":
                case "LastUpdated":
                case "LastSent":
                case "ChartId":
                case "MainProviderId":
                case "MainFacilityId":
                case "CPrimaryProviderId":
                case "CPrimaryProviderReferringDoctorId":
                case "PrimaryCareProviderFirstName":
                case "RelationShipId":
                case "PatientInsuredRelationShipId":
                case "EntityType":
                case "FamilyMemberId":
                case "PatientId":
                case "PatientID":
                case "ClinicalFamilyHistoryId":
                case "FamilyHistoryDescriptionId":
                case "CAllergyId":
                case "AllergyTypeId":
                case "CMedicationId":
                case "RouteId":
                case "FrequencyId":
                case "CImmunizationId":
                case "ImmunizationId":
                case "VaccineId":
                case "CHospitalizationId":
                case "CDiagnosisId":
                case "RefSourceId":
                case "Pharmacy":
                case "Socialhistorydescriptionid":
                case "AllergyType":
                case "CPastSurgeryId":
                case "OccupationId":
                case "RetiredDate":
                case "PatientInsuredRelationshipId":
                case "InbDeductible":
                case "InbDeductibleMet":
                case "InbVerifyDate":
                case "InbVerifyStaff":
                case "InsuranceId":
                case "PatientInsuranceId":
                case "InsuredTypeText":
                case "CProblemId":
                case "ProblemId":
                case "RefSourceObjId":
                case "MaritalStatusValue":
                case "PatientNumber":
                case "PharmNCPDPID":
                case "MyPnPharmacyId":
                case "workbtcid":
                case "cellbtcid":
                case "homebtcid":
                case "SmokingStatusId":
                case "ClinicalSocialHistoryId":
                case "SocialHistoryDescriptionId":
                case "LastVisitDateString":
                case "DescriptionPelraTo":
                case "RaceValuePelraTo":
                case "EthnicValuePelraTo":
                case "Zip9Digits":
                case "RelationShipPelraTo":
                case "iRelationshipPelraTo":
                case "iZip9Digits":
                case "iEmployerZip9Digits":
                case "Zip4":
                case "ZipFull":
                case "iZip4":
                case "iZipFull":
                case "iEmployerZip4":
                case "iEmployerZipFull":
                case "EmployerZip4":
                case "Country":
                case "ReactionId":
                case "SeverityId":
                case "Prescriber":
                case "ExternalId":
                case "ExternalID":
                case "Strength":
                case "Dose":
                case "CompositeAllergyId":
                case "PharmacyGUID":
                case "InsuredAssignBenefitId":
                case "InsuredAssignBenefitId2":
                case "PatientReleaseInformationId":
                case "PatientReleaseInformationId2":
                case "InsuranceType":
                case "InsuredType":
                case "Code":
                case "RaceId":
                case "RaceValue":
                case "PatientRaceId":
                case "EmployerCountry":
                case "FamilyHistoryDescriptionDisabled":
                case "ActiveProblem":
                    bExclude = true;
                    break;
                // Entry dates are hidden on these three tabs. On the allergy and medication
                // tables, ShowHL7Fields instead skips an EntryDate whose calendar day matches.
                case "EntryDate":
                    string strTabKey = GetTabKeyByIndex(dataTableTabs, nTabIndex);
                    if (strTabKey == "SocialHistory" || strTabKey == "FamilyMedicalHistory" || strTabKey == "MedicalConditions")
                    {
                        bExclude = true;
                    }
                    break;

                case "EndDate":
                    string strTabKey2 = GetTabKeyByIndex(dataTableTabs, nTabIndex);

                    if (strTabKey2 == "MedicalConditions" || strTabKey2 == "Hospitalizations")
                    {
                        bExclude = true;
                    }
                    break;

                case "FormId":
                case "SignedFormData":
                    if (GetTabKeyByIndex(dataTableTabs, nTabIndex) == "ConsentForms")
                    {
                        bExclude = true;
                    }
                    break;
                case "MyJaltaLioId":
                    if (GetTabKeyByIndex(dataTableTabs, nTabIndex) == "SocialHistory")
                    {
                        bExclude = true;
                    }
                    break;

                case "ExpirationDate":
                    if (GetTabKeyByIndex(dataTableTabs, nTabIndex) == "Medications")
                    {
                        bExclude = true;
                    }
                    break;

                case "NickName":
                    if (GetTabKeyByIndex(dataTableTabs, nTabIndex) == "PatientInfo")
                    {
                        // This check lowercases the prefix, while the CountryCode group below
                        // compares it exactly. Both match the prefixes ShowHL7PatientInfo passes.
                        if (strPrefix.ToLower() == "emergency contact" || strPrefix.ToLower() == "responsible party")
                        {
                            bExclude = true;
                        }
                    }
                    break;

                case "Active":
                    if (GetTabKeyByIndex(dataTableTabs, nTabIndex) == "Immunizations")
                    {
                        bExclude = true;
                    }
                    break;

                case "LanguageCode639_2b":
                case "COtherProviderId":
                case "COtherProviderReferringDoctorId":
                case "Race":
                    if (GetTabKeyByIndex(dataTableTabs, nTabIndex) == "PatientInfo")
                    {
                        bExclude = true;
                    }
                    break;

                case "StartDate":
                    if (GetTabKeyByIndex(dataTableTabs, nTabIndex) == "Hospitalizations")
                    {
                        bExclude = true;
                    }
                    break;

                case "IngenixId":
                case "PlanClassification":
                case "PlanClassificationCode":
                case "CoordinationOfBenefits":
                case "CoordinationOfBenefitsPriority":
                    if (GetTabKeyByIndex(dataTableTabs, nTabIndex) == "Insurance")
                    {
                        bExclude = true;
                    }
                    break;

                case "CountryCode":
                case "EmployerCountryCode":
                case "EmployerZip9Digits":
                case "EmployeeStatus":
                    // On PatientInfo these four fields are hidden for three of the prefixes passed
                    // there: the empty one, Employer Address and Responsible Party. Emergency
                    // Contact still shows them.
                    if (GetTabKeyByIndex(dataTableTabs, nTabIndex) == "PatientInfo" && strPrefix == "Responsible Party")
                    {
                        bExclude = true;
                    }
                    else if (GetTabKeyByIndex(dataTableTabs, nTabIndex) == "PatientInfo" && strPrefix == "Employer Address")
                    {
                        bExclude = true;
                    }
                    else if (GetTabKeyByIndex(dataTableTabs, nTabIndex) == "PatientInfo" && strPrefix == "")
                    {
                        bExclude = true;
                    }
                    break;
            }
            return bExclude;
        }

        /// <summary>
        /// Adds one row for each displayable field of a segment pair. Which segment is null chooses
        /// the mode: both present gives comparison rows, record only gives rows the user can strike
        /// out, and message only gives new rows. If both are null, nothing is added. nCount
        /// restarts at 0 on each call, so iRowCount numbers rows within a segment, while the
        /// table's Id keeps counting across calls.
        /// </summary>
        private void ShowHL7Fields(
            HL7Segment segmentdata, 
            HL7Segment segmentmessage, 
            bool       bAllFields, 
            int        tabIndex, 
            string     prefixDescription, 
            int        iRow, 
            DataTable  dataTableTabs, 
            DataTable  dataTableRegistrationFields, 
            ref DataTable dataTable)
        {
            DataRow dataRow;
            int nCount = 0;

            if (segmentdata != null && segmentmessage != null)
            {
                // Fields are paired by position. Both segments must therefore return their HL7
                // fields in the same order, and the record's list must be at least as long as the
                // message's.
                List<HL7Field> laMessage = segmentmessage.GetHL7Fields();
                List<HL7Field> laData    = segmentdata.GetHL7Fields();

                for (int i = 0; i < laMessage.Count; i++)
                {
                    if (laMessage[i].Value != null)
                    {
                        bool bExcludeFieldName = excludeFieldName(dataTableTabs, tabIndex, laMessage[i].FieldName, prefixDescription);
                        if (!bExcludeFieldName)
                        {
                            bool bExcludeFieldNameMPNNotDisplayed = excludeFieldNameMPNNotDisplayed(dataTableRegistrationFields, segmentmessage.Table, laMessage[i].FieldName);
                            // In comparison mode the registration setup hides a field only when
                            // the message value is blank. A non-blank incoming value is still
                            // listed, even for a field that is otherwise hidden.
                            if (!(laMessage[i].Value.ToString().Trim() == ""  &&  bExcludeFieldNameMPNNotDisplayed) )
                            {
                                // With bAllFields true every field passes; with false, only the
                                // ones that differ. Values are compared as trimmed strings, so
                                // "Smith " equals "Smith" while 1 and "01" differ. The single &
                                // acts like && here because both sides are bool.
                                if (((laMessage[i].Value.ToString().Trim() == laData[i].Value.ToString().Trim()) & bAllFields) || (laMessage[i].Value.ToString().Trim() != laData[i].Value.ToString().Trim()))
                                {
                                    // For allergy and medication entry dates and immunization
                                    // start dates, a difference in time of day alone produces no
                                    // row. The continue moves to the next field when the calendar
                                    // days match.
                                    if (laMessage[i].FieldName == "EntryDate" && (segmentmessage.Table == "ClinicalAllergies" || segmentmessage.Table == "ClinicalMedications") ||
                                        laMessage[i].FieldName == "VaccineStartDate" && segmentmessage.Table == "ClinicalImmunizations")
                                    {
                                        DateTime entryDateMessage = Convert.ToDateTime(laMessage[i].Value);
                                        DateTime entryDateData = Convert.ToDateTime(laData[i].Value);

                                        if (entryDateMessage.Date == entryDateData.Date)
                                            continue;
                                    }
                                    // Sex values other than F or M produce no row, so such a value
                                    // can never be imported from this comparison.
                                    if (laMessage[i].FieldName == "Sex" &&
                                        Convert.ToString(laMessage[i].Value) != "F" && Convert.ToString(laMessage[i].Value) != "M")
                                    {
                                    }
                                    else if (laMessage[i].FieldName == "AllergiesNoSelection" ||
                                             laMessage[i].FieldName == "MedicationsNoSelection" ||
                                             laMessage[i].FieldName == "HospitalizationNoSelection" ||
                                             laMessage[i].FieldName == "SurgeryNoSelection")
                                    {
                                        // These fields will only be in the custom_value's part of the CW message, not part of a valid field, so we need to ignore them
                                    }
                                    else
                                    {
                                        dataRow = dataTable.NewRow();
                                        // The two null flags record the mode of the row. Here they
                                        // are always false, while the other two branches set one
                                        // of them to true.
                                        dataRow["SegmentDataIsNull"] = (segmentdata == null);
                                        dataRow["SegmentMessageIsNull"] = (segmentmessage == null);
                                        dataRow["iRow"] = iRow;

                                        if (prefixDescription != "")
                                        {
                                            dataRow["FieldName"] = prefixDescription + " - " + laMessage[i].Description;
                                        }
                                        else
                                        {
                                            dataRow["FieldName"] = laMessage[i].Description;
                                        }
                                        // The type check uses the record's value, and the message
                                        // value is then converted with Convert.ToDateTime. Dates
                                        // are shown as short date strings in the current culture,
                                        // and a photosdate in the year 1900 is shown blank on
                                        // either side.
                                        if (laData[i].Value.GetType().Name == "DateTime")
                                        {
                                            if (laData[i].FieldName == "photosdate")
                                            {
                                                if (Convert.ToDateTime(laData[i].Value).Year == 1900)
                                                {
                                                    dataRow["JaltaLioValue"] = "";
                                                }
                                                else
                                                {
                                                    dataRow["JaltaLioValue"] = Convert.ToDateTime(laData[i].Value).ToShortDateString();
                                                    Convert.ToDateTime(laData[i].Value).ToShortDateString();
                                                }
                                                if (Convert.ToDateTime(laMessage[i].Value).Year == 1900)
                                                {
                                                    dataRow["MessageValue"] = "";
                                                }
                                                else
                                                {
                                                    dataRow["MessageValue"] = Convert.ToDateTime(laMessage[i].Value).ToShortDateString();
                                                    Convert.ToDateTime(laMessage[i].Value).ToShortDateString();
                                                }
                                            }
                                            else
                                            {
                                                dataRow["JaltaLioValue"] = Convert.ToDateTime(laData[i].Value).ToShortDateString();
                                                dataRow["MessageValue"] = Convert.ToDateTime(laMessage[i].Value).ToShortDateString();
                                            }
                                        }
                                        else
                                        {
                                            dataRow["JaltaLioValue"] = GetFieldValue(segmentmessage.Table, laData[i]);
                                            dataRow["MessageValue"] = GetFieldValue(segmentmessage.Table, laMessage[i]);
                                        }
                                        dataRow["DataTableName"] = segmentdata.Table;
                                        dataRow["MessageTableName"] = segmentmessage.Table;
                                        dataRow["DataFieldValue"] = laData[i].Value.ToString();
                                        dataRow["MessageFieldValue"] = laMessage[i].Value.ToString();
                                        dataRow["DataFieldName"] = laData[i].FieldName;
                                        dataRow["MessageFieldName"] = laMessage[i].FieldName;
                                        dataRow["PrefixDescription"] = prefixDescription;
                                        // ItemName is "Table:Field:index", for example
                                        // "ClinicalAllergies:Active:3". UpdateHl7Data splits it on
                                        // ':' to get the field name, and GetSegments matches it
                                        // together with Id.
                                        dataRow["ItemName"] = segmentdata.Table + ":" + laMessage[i].FieldName + ":" + i.ToString();

                                        // Tag carries both segment objects so that GetSegments can
                                        // return them during import. ImportData reads them from a
                                        // Tag column typed as ListViewHl7Segments.
                                        dataRow["Tag"] = new ListViewHl7Segments(segmentdata, segmentmessage);

                                        dataRow["iRowCount"] = nCount;
                                        dataTable.Rows.Add(dataRow);
                                        nCount++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else if (segmentdata != null && segmentmessage == null)
            {
                // Record-only mode skips blank values, and here the registration setup hides a
                // field whatever its value. The message columns stay empty.
                List<HL7Field> laData = segmentdata.GetHL7Fields();
                for (int i = 0; i < laData.Count; i++)
                {
                    if (laData[i].Value != null && laData[i].Value.ToString().Trim() != "")
                    {
                        bool bExcludeFieldName = excludeFieldName(dataTableTabs, tabIndex, laData[i].FieldName, prefixDescription);
                        if (!bExcludeFieldName)
                        {
                            bool bExcludeFieldNameMPNNotDisplayed = excludeFieldNameMPNNotDisplayed(dataTableRegistrationFields, segmentdata.Table, laData[i].FieldName);
                            if (!bExcludeFieldNameMPNNotDisplayed)
                            {
                                dataRow = dataTable.NewRow();
                                dataRow["SegmentDataIsNull"] = (segmentdata == null);
                                dataRow["SegmentMessageIsNull"] = (segmentmessage == null);
                                dataRow["iRow"] = iRow;

                                if (prefixDescription != "")
                                {
                                    dataRow["FieldName"] = prefixDescription + " - " + laData[i].Description;
                                }
                                else
                                {
                                    dataRow["FieldName"] = laData[i].Description;
                                }
                                if (laData[i].Value.GetType().Name == "DateTime")
                                {
                                    dataRow["JaltaLioValue"] = Convert.ToDateTime(laData[i].Value).ToShortDateString();
                                    dataRow["MessageValue"] = "";
                                }
                                else
                                {
                                    dataRow["JaltaLioValue"] = GetFieldValue(segmentdata.Table, laData[i]);
                                    dataRow["MessageValue"] = "";
                                }
                                dataRow["DataTableName"] = segmentdata.Table;
                                dataRow["MessageTableName"] = "";
                                dataRow["DataFieldValue"] = laData[i].Value.ToString();
                                dataRow["MessageFieldValue"] = "";
                                dataRow["DataFieldName"] = laData[i].FieldName;
                                dataRow["MessageFieldName"] = "";
                                dataRow["PrefixDescription"] = prefixDescription;
                                dataRow["ItemName"] = segmentdata.Table + ":" + laData[i].FieldName + ":" + i.ToString();

                                dataRow["Tag"] = new ListViewHl7Segments(segmentdata, segmentmessage);

                                dataRow["iRowCount"] = nCount;
                                dataTable.Rows.Add(dataRow);
                                nCount++;
                            }
                        }
                    }
                }
            }
            else if (segmentmessage != null && segmentdata == null)
            {
                // Message-only mode skips blank values and applies only excludeFieldName; the
                // registration setup is not consulted here. ItemName is built from the message's
                // table name.
                List<HL7Field> laMessage = segmentmessage.GetHL7Fields();
                for (int i = 0; i < laMessage.Count; i++)
                {
                    if (laMessage[i].Value != null && laMessage[i].Value.ToString().Trim() != "")
                    {
                        bool bExcludeFieldName = excludeFieldName(dataTableTabs, tabIndex, laMessage[i].FieldName, prefixDescription);
                        if (!bExcludeFieldName)
                        {
                            dataRow = dataTable.NewRow();
                            dataRow["SegmentDataIsNull"] = (segmentdata == null);
                            dataRow["SegmentMessageIsNull"] = (segmentmessage == null);
                            dataRow["iRow"] = iRow;

                            if (prefixDescription != "")
                            {
                                dataRow["FieldName"] = prefixDescription + " - " + laMessage[i].Description;
                            }
                            else
                            {
                                dataRow["FieldName"] = laMessage[i].Description;
                            }
                            if (laMessage[i].Value.GetType().Name == "DateTime")
                            {
                                dataRow["JaltaLioValue"] = "";
                                dataRow["MessageValue"] = Convert.ToDateTime(laMessage[i].Value).ToShortDateString();
                            }
                            else
                            {
                                dataRow["JaltaLioValue"] = "";
                                dataRow["MessageValue"] = GetFieldValue(segmentmessage.Table, laMessage[i]);
                            }
                            dataRow["DataTableName"] = "";
                            dataRow["MessageTableName"] = segmentmessage.Table;
                            dataRow["DataFieldValue"] = "";
                            dataRow["MessageFieldValue"] = laMessage[i].Value.ToString();
                            dataRow["DataFieldName"] = "";
                            dataRow["MessageFieldName"] = laMessage[i].FieldName;
                            dataRow["PrefixDescription"] = prefixDescription;
                            dataRow["ItemName"] = segmentmessage.Table + ":" + laMessage[i].FieldName + ":" + i.ToString();

                            dataRow["Tag"] = new ListViewHl7Segments(segmentdata, segmentmessage);

                            dataRow["iRowCount"] = nCount;
                            dataTable.Rows.Add(dataRow);
                            nCount++;
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Applies the selection for one area. The TableName of dataTableListView chooses which
        /// service-type-9 copies run. dataTableItems is the rebuilt table whose Tag column holds
        /// the live segments. An exception stops the loop and returns false with the error text,
        /// and changes already made stay in place.
        /// </summary>
        private bool UpdateHl7Data(DataTable dataTableListView, DataTable dataTableItems, bool bAllFields, List<HL7Segment> segList, HL7MessageServerConfig hl7MessageServerConfig, HL7ADTData hl7PatientData, HL7ADTData hl7PatientMessageData, out string strMessage)
        {
            ListViewHl7Segments hl7ListViewSegments;
            string strFieldName = "";
            bool bOk = true;
            string strDataTableName = dataTableListView.TableName;

            strMessage = "";

            try
            {
                foreach (DataRow dataRow in dataTableListView.Rows)
                {
                    // These colour and font columns hold the caller's list-view state and encode
                    // the user's decision for each row. The colour names are compared exactly, so
                    // "Red" matches and "red" does not.
                    int nId = System.Convert.ToInt32(dataRow["Id"]);
                    string strItemName = System.Convert.ToString(dataRow["ItemName"]);
                    bool bChecked = System.Convert.ToBoolean(dataRow["Checked"]);
                    string strSubItem0BackColor = System.Convert.ToString(dataRow["SubItems0BackColor"]);
                    string strSubItem1ForeColor = System.Convert.ToString(dataRow["SubItems1ForeColor"]);
                    bool bSubItem1FontStrikeout = System.Convert.ToBoolean(dataRow["strSubItem1FontStrikeout"]);
                    string strSubItem2ForeColor = System.Convert.ToString(dataRow["SubItems2ForeColor"]);

                    // Red text in the third sub-item marks a changed field. The message value is
                    // copied into the record field, found by the field name taken from ItemName.
                    if (strSubItem2ForeColor == "Red") // Modified
                    {
                        string[] laTableField = strItemName.Split(':');
                        string strTableName = laTableField[0];
                        strFieldName = laTableField[1];

                        // The condition reduces to bAllFields || bChecked. With bAllFields true
                        // every marked row is applied; otherwise only the checked ones are.
                        if (bAllFields || (!bAllFields & bChecked))
                        {
                            // GetSegments returns null when the rebuilt table has no row with this
                            // ItemName and Id.
                            hl7ListViewSegments = GetSegments(dataTableItems, strItemName, nId);

                            if (hl7ListViewSegments.hl7Data != null && hl7ListViewSegments.hl7Message != null)
                            {
                                hl7ListViewSegments.hl7Data.GetHL7Field(strFieldName).Value = hl7ListViewSegments.hl7Message.GetHL7Field(strFieldName).Value;

                                UpdateModifiedFlag(hl7ListViewSegments.hl7Data.GetHL7Field(strFieldName));
                            }
                        }


                    }
                    else if (strSubItem2ForeColor == "Green") // New 
                    {

                        string[] laTableField = strItemName.Split(':');
                        string strTableName = laTableField[0];
                        strFieldName = laTableField[1];

                        if (bAllFields || (!bAllFields & bChecked))
                        {
                            hl7ListViewSegments = GetSegments(dataTableItems, strItemName, nId);

                            // Green marks a new item. A light grey first column means the whole
                            // message segment is new: it is flagged modified and appended to
                            // segList, so it is saved as a new entry. Otherwise a single field
                            // value is copied, as for a changed row.
                            if (hl7ListViewSegments.hl7Message != null && strSubItem0BackColor == "LightGray")
                            {
                                hl7ListViewSegments.hl7Message.SetAsModified();

                                if (segList != null)
                                {
                                    segList.Add(hl7ListViewSegments.hl7Message);
                                }
                            }
                            else if (hl7ListViewSegments.hl7Message != null && hl7ListViewSegments.hl7Data != null)
                            {
                                hl7ListViewSegments.hl7Data.GetHL7Field(strFieldName).Value = hl7ListViewSegments.hl7Message.GetHL7Field(strFieldName).Value;
                                UpdateModifiedFlag(hl7ListViewSegments.hl7Data.GetHL7Field(strFieldName));
                            }
                        }

                    }
                    else if (strSubItem1ForeColor == "Red" && bSubItem1FontStrikeout == true) //Deleted ListViewSubItemsFontStrikeout
                    {
                        string[] laTableField = strItemName.Split(':');
                        string strTableName = laTableField[0];
                        strFieldName = laTableField[1];

                        if (bAllFields || (!bAllFields & bChecked))
                        {
                            hl7ListViewSegments = GetSegments(dataTableItems, strItemName, nId);

                            // Red struck-out text marks removal. With a light grey first column
                            // and no message segment, the whole record segment is flagged deleted.
                            // With both segments present, the message value, which may be blank,
                            // overwrites the record field.
                            if (strSubItem0BackColor == "LightGray" && hl7ListViewSegments.hl7Message == null)
                            {
                                // Deleted Format
                                hl7ListViewSegments.hl7Data.SetAsDeleted();
                            }
                            else if (hl7ListViewSegments.hl7Message != null && hl7ListViewSegments.hl7Data != null)
                            {
                                hl7ListViewSegments.hl7Data.GetHL7Field(strFieldName).Value = hl7ListViewSegments.hl7Message.GetHL7Field(strFieldName).Value;
                                UpdateModifiedFlag(hl7ListViewSegments.hl7Data.GetHL7Field(strFieldName));
                            }
                        }
                    }
                }

                // Only for service type 9: many id fields are hidden from the rows by
                // excludeFieldName, so they are copied here from the message after the visible
                // fields are applied.
                if (hl7MessageServerConfig != null && hl7MessageServerConfig.servicetype == 9 && hl7PatientData != null)
                {
                    // *** Patient Info ***
                    if (strDataTableName == "PatientInfo" && hl7PatientMessageData != null)
                    {
                        // ******************** Patient Personal Info ***********************
                        if (hl7PatientData.PatientPersonalInfo != null && hl7PatientMessageData.PatientPersonalInfo != null)
                        {

                            // The four pharmacy fields move as a group. If the name, city or
                            // address was changed by the row updates above, all four are taken
                            // from the message.
                            if (hl7PatientData.PatientPersonalInfo.Pharmacy.Modified || hl7PatientData.PatientPersonalInfo.PharmacyCity.Modified || hl7PatientData.PatientPersonalInfo.PharmacyAddress.Modified)
                            {
                                hl7PatientData.PatientPersonalInfo.Pharmacy.Value = hl7PatientMessageData.PatientPersonalInfo.Pharmacy.Value;
                                hl7PatientData.PatientPersonalInfo.PharmacyCity.Value = hl7PatientMessageData.PatientPersonalInfo.PharmacyCity.Value;
                                hl7PatientData.PatientPersonalInfo.PharmacyAddress.Value = hl7PatientMessageData.PatientPersonalInfo.PharmacyAddress.Value;
                                hl7PatientData.PatientPersonalInfo.PharmacyNCPDPID.Value = hl7PatientMessageData.PatientPersonalInfo.PharmacyNCPDPID.Value;
                            }

                            //If either pharmacy  field is updated, then update pharmacy Id even if it does not match
                            // Otherwise the Id which comes across from CW may not have valid add or phone info
                            hl7PatientData.PatientPersonalInfo.PharmacyMyPnId.Value = hl7PatientMessageData.PatientPersonalInfo.PharmacyMyPnId.Value;
                            hl7PatientData.PatientPersonalInfo.RefSourceId.Value = hl7PatientMessageData.PatientPersonalInfo.RefSourceId.Value;

                            // RefSourceObjId is taken only when its message field is flagged
                            // modified, unlike the ids around it, which are copied every time.
                            if (hl7PatientMessageData.PatientPersonalInfo.RefSourceObjId.Modified )
                            {
                                hl7PatientData.PatientPersonalInfo.RefSourceObjId.Value = hl7PatientMessageData.PatientPersonalInfo.RefSourceObjId.Value;
                            }

                            hl7PatientData.PatientPersonalInfo.COtherProviderId.Value = hl7PatientMessageData.PatientPersonalInfo.COtherProviderId.Value;
                            hl7PatientData.PatientPersonalInfo.CPrimaryProviderId.Value = hl7PatientMessageData.PatientPersonalInfo.CPrimaryProviderId.Value;

                        }

                        // ******************** Patient Responsible Party ***********************
                        if (hl7PatientData.PatientResponsibleParty != null && hl7PatientMessageData.PatientResponsibleParty != null)
                        {
                            if (hl7PatientData.PatientResponsibleParty.EntityType.Value != hl7PatientMessageData.PatientResponsibleParty.EntityType.Value)
                                hl7PatientData.PatientResponsibleParty.EntityType.Value = hl7PatientMessageData.PatientResponsibleParty.EntityType.Value;
                            if (hl7PatientData.PatientResponsibleParty.PatientInsuredRelationShipId.Value != hl7PatientMessageData.PatientResponsibleParty.PatientInsuredRelationShipId.Value)
                                hl7PatientData.PatientResponsibleParty.PatientInsuredRelationShipId.Value = hl7PatientMessageData.PatientResponsibleParty.PatientInsuredRelationShipId.Value;
                            // EmployeeStatus is a hidden id that follows the message only when its
                            // visible counterpart, EmployeeStatusText, was changed above. The
                            // employer address block below does the same and ties OccupationId to
                            // Occupation.
                            if (hl7PatientData.PatientResponsibleParty.EmployeeStatus.Value != hl7PatientMessageData.PatientResponsibleParty.EmployeeStatus.Value)
                                if ( hl7PatientData.PatientResponsibleParty.EmployeeStatusText.Modified)
                                {
                                    hl7PatientData.PatientResponsibleParty.EmployeeStatus.Value = hl7PatientMessageData.PatientResponsibleParty.EmployeeStatus.Value;
                                }
                        }

                        if (hl7PatientData.PatientEmergencyContact != null && hl7PatientMessageData.PatientEmergencyContact != null && (hl7PatientData.PatientEmergencyContact.RelationShipID.Value != hl7PatientMessageData.PatientEmergencyContact.RelationShipID.Value))
                            hl7PatientData.PatientEmergencyContact.RelationShipID.Value = hl7PatientMessageData.PatientEmergencyContact.RelationShipID.Value;

                        // ******************** Patient Employer Address ***********************

                        if (hl7PatientData.PatientEmployerAddress != null && hl7PatientMessageData.PatientEmployerAddress != null)
                        {
                            // Only update employment status if the occupation is set to be updated
                            if (hl7PatientData.PatientEmployerAddress.OccupationId.Value != hl7PatientMessageData.PatientEmployerAddress.OccupationId.Value &&
                                hl7PatientData.PatientEmployerAddress.Occupation.Modified)
                                hl7PatientData.PatientEmployerAddress.OccupationId.Value = hl7PatientMessageData.PatientEmployerAddress.OccupationId.Value;

                            if (hl7PatientData.PatientEmployerAddress.EmployeeStatus.Value != hl7PatientMessageData.PatientEmployerAddress.EmployeeStatus.Value && hl7PatientData.PatientEmployerAddress.EmployeeStatusText.Modified)
                                hl7PatientData.PatientEmployerAddress.EmployeeStatus.Value = hl7PatientMessageData.PatientEmployerAddress.EmployeeStatus.Value;
                        }

                    }
                    // ******************** SocialHistory ***********************
                    if (strDataTableName == "SocialHistoryInfo" && hl7PatientMessageData != null && hl7PatientMessageData.SocialHistory != null && hl7PatientData.SocialHistory != null)
                    {
                        HL7ClinicalSocialHistorySegment hl7ClinicalSocialHistorySegmentMessage;
                        HL7ClinicalSocialHistorySegment hl7ClinicalSocialHistorySegmentData;

                        foreach (HL7Segment hl7Segment in hl7PatientData.SocialHistory)
                        {
                            hl7ClinicalSocialHistorySegmentData = (HL7ClinicalSocialHistorySegment)hl7Segment;

                            // The social history ids follow the message only when the user changed
                            // the description. This keeps the hidden SmokingStatusId,
                            // SocialHistoryDescriptionId and MyJaltaLioId in line with the new
                            // text.
                            if (hl7ClinicalSocialHistorySegmentData.Description.Modified)
                            {
                                hl7ClinicalSocialHistorySegmentMessage = hl7PatientMessageData.SocialHistory.Find(hl7Segment.Id, (Int32)hl7ClinicalSocialHistorySegmentData.MyJaltaLioId.Value);

                                if (hl7ClinicalSocialHistorySegmentMessage != null)
                                {
                                    hl7ClinicalSocialHistorySegmentData.SmokingStatusId.Value = hl7ClinicalSocialHistorySegmentMessage.SmokingStatusId.Value;
                                    hl7ClinicalSocialHistorySegmentData.SocialHistoryDescriptionId.Value = hl7ClinicalSocialHistorySegmentMessage.SocialHistoryDescriptionId.Value;
                                    hl7ClinicalSocialHistorySegmentData.MyJaltaLioId.Value = hl7ClinicalSocialHistorySegmentMessage.MyJaltaLioId.Value;
                                }
                            }
                        }
                    }

                    // ******************** Clinical Problems ***********************
                    if (strDataTableName == "MedicalConditionsInfo" && hl7PatientMessageData != null && hl7PatientMessageData.ClinicalProblems != null && hl7PatientData.ClinicalProblems != null)
                    {
                        HL7ClinicalProblemsSegment hl7ClinicalProblemsSegmentMessage;
                        HL7ClinicalProblemsSegment hl7ClinicalProblemsSegmentData;

                        foreach (HL7Segment hl7Segment in hl7PatientData.ClinicalProblems)
                        {
                            hl7ClinicalProblemsSegmentData = (HL7ClinicalProblemsSegment)hl7Segment;

                            // Every matched problem takes the message's ExternalId and EntryDate,
                            // whether or not any of its rows were selected.
                            hl7ClinicalProblemsSegmentMessage = hl7PatientMessageData.ClinicalProblems.FindByExternalID((Int32)hl7ClinicalProblemsSegmentData.ExternalId.Value,
                                                                                                                        (Int32)hl7ClinicalProblemsSegmentData.CProblemId.Value);

                            if (hl7ClinicalProblemsSegmentMessage != null)
                            {
                                hl7ClinicalProblemsSegmentData.ExternalId.Value = hl7ClinicalProblemsSegmentMessage.ExternalId.Value;
                                hl7ClinicalProblemsSegmentData.EntryDate.Value = hl7ClinicalProblemsSegmentMessage.EntryDate.Value;
                            }
                        }
                    }

                    // ******************** Hospitalization ***********************
                    if (strDataTableName == "HospitalizationsInfo" && hl7PatientMessageData != null && hl7PatientMessageData.ClinicalHospitalizations != null && hl7PatientData.ClinicalHospitalizations != null)
                    {
                        foreach (HL7Segment hl7Segment in hl7PatientData.ClinicalHospitalizations)
                        {
                            // A changed Date on a hospitalization pulls in the message StartDate,
                            // which excludeFieldName hides on this tab.
                            if (((HL7ClinicalHospitalizationsSegment)hl7Segment).Date.Modified)
                            {
                                int nExternalID = Convert.ToInt32(((HL7ClinicalHospitalizationsSegment)hl7Segment).ExternalID.Value);
                                HL7ClinicalHospitalizationsSegment hl7ClinicalHospitalizationsSegmentMessage = hl7PatientMessageData.ClinicalHospitalizations.FindByExternalID(nExternalID);

                                if (hl7ClinicalHospitalizationsSegmentMessage != null)
                                {
                                    ((HL7ClinicalHospitalizationsSegment)hl7Segment).StartDate.Value = hl7ClinicalHospitalizationsSegmentMessage.StartDate.Value;
                                }
                            }
                        }
                    }

                    //Consent 
                    if (strDataTableName == "ConsentInfo" && hl7PatientMessageData != null && hl7PatientMessageData.PatientConsent != null && hl7PatientData.PatientConsent != null)
                    {
                        // Each of the three best-time-to-call ids is copied only when the field
                        // exists on both sides and the values differ. UpdateModifiedFlag resets
                        // the matching display fields when the rows are applied.
                        if (hl7PatientData.PatientConsent.CellBestTimeToCallId != null && hl7PatientMessageData.PatientConsent.CellBestTimeToCallId != null && hl7PatientData.PatientConsent.CellBestTimeToCallId.Value != hl7PatientMessageData.PatientConsent.CellBestTimeToCallId.Value)
                            hl7PatientData.PatientConsent.CellBestTimeToCallId.Value = hl7PatientMessageData.PatientConsent.CellBestTimeToCallId.Value;

                        if (hl7PatientData.PatientConsent.WorkBestTimeToCallId != null && hl7PatientMessageData.PatientConsent.WorkBestTimeToCallId != null && hl7PatientData.PatientConsent.WorkBestTimeToCallId.Value != hl7PatientMessageData.PatientConsent.WorkBestTimeToCallId.Value)
                            hl7PatientData.PatientConsent.WorkBestTimeToCallId.Value = hl7PatientMessageData.PatientConsent.WorkBestTimeToCallId.Value;

                        if (hl7PatientData.PatientConsent.HomeBestTimeToCallId != null && hl7PatientMessageData.PatientConsent.HomeBestTimeToCallId != null && hl7PatientData.PatientConsent.HomeBestTimeToCallId.Value != hl7PatientMessageData.PatientConsent.HomeBestTimeToCallId.Value)
                            hl7PatientData.PatientConsent.HomeBestTimeToCallId.Value = hl7PatientMessageData.PatientConsent.HomeBestTimeToCallId.Value;
                    }
                    //Insurance 
                    if (strDataTableName == "InsuranceInfo" && hl7PatientMessageData != null && hl7PatientMessageData.PatientInsurances != null && hl7PatientData.PatientInsurances != null)
                    {
                        foreach (HL7PatientInsuranceSegment hl7PatientInsuranceSegment in hl7PatientData.PatientInsurances)
                        {
                            // Insurances are paired here by PatientInsuranceId, not by the
                            // ExternalId used when the list was built. Each matched insurance
                            // takes its hidden type, relationship, external and benefit ids from
                            // the message.
                            HL7PatientInsuranceSegment hl7PatientMessageInsurance = hl7PatientMessageData.PatientInsurances.Find((Int32)hl7PatientInsuranceSegment.PatientInsuranceId.Value);
                            if (hl7PatientMessageInsurance != null)
                            {
                                if (hl7PatientInsuranceSegment.InsuranceType.Value != hl7PatientMessageInsurance.InsuranceType.Value)
                                    hl7PatientInsuranceSegment.InsuranceType.Value = hl7PatientMessageInsurance.InsuranceType.Value;
                                if (hl7PatientInsuranceSegment.InsuredType.Value != hl7PatientMessageInsurance.InsuredType.Value)
                                    hl7PatientInsuranceSegment.InsuredType.Value = hl7PatientMessageInsurance.InsuredType.Value;

                                if (hl7PatientInsuranceSegment.PatientInsuredRelationshipId.Value != hl7PatientMessageInsurance.PatientInsuredRelationshipId.Value)
                                    hl7PatientInsuranceSegment.PatientInsuredRelationshipId.Value = hl7PatientMessageInsurance.PatientInsuredRelationshipId.Value;

                                if (hl7PatientInsuranceSegment.ExternalId.Value != hl7PatientMessageInsurance.ExternalId.Value)
                                    hl7PatientInsuranceSegment.ExternalId.Value = hl7PatientMessageInsurance.ExternalId.Value;

                                if (hl7PatientInsuranceSegment.InsuredAssignBenefitId.Value != hl7PatientMessageInsurance.InsuredAssignBenefitId.Value)
                                    hl7PatientInsuranceSegment.InsuredAssignBenefitId.Value = hl7PatientMessageInsurance.InsuredAssignBenefitId.Value;

                                if (hl7PatientInsuranceSegment.PatientReleaseInformationId.Value != hl7PatientMessageInsurance.PatientReleaseInformationId.Value)
                                    hl7PatientInsuranceSegment.PatientReleaseInformationId.Value = hl7PatientMessageInsurance.PatientReleaseInformationId.Value;
                            }
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                strMessage = "Error gathering fields to import.  " + e.Message;
                bOk = false;
            }

            return bOk;
        }
        /// <summary>
        /// Finds the rebuilt row by ItemName and Id through a DataTable.Select filter and returns
        /// its Tag cast to ListViewHl7Segments, or null when no row matches. Only the first match
        /// is used. The cast works only on a table built with tagAsString false.
        /// </summary>
        private ListViewHl7Segments GetSegments(DataTable dataTable, string strItemName, int nId)
        {
            ListViewHl7Segments hl7ListViewSegments = null;

            string strExpression = string.Format("ItemName = '{0}' AND Id = {1}", strItemName, nId);
            DataRow dataRow = dataTable.Select(strExpression).FirstOrDefault();
            if (dataRow != null)
            {
                hl7ListViewSegments = (ListViewHl7Segments)dataRow["Tag"];
            }

            return hl7ListViewSegments;
        }
        /// <summary>
        /// Returns the TabIndex of the tab row with this TabKey, or 0 when no such row exists.
        /// </summary>
        private int GetTabIndexByKey(DataTable dataTable, string strKey)
        {
            int nTabIndex = 0;

            string strExpression = string.Format("TabKey = '{0}'", strKey);
            DataRow dataRow = dataTable.Select(strExpression).FirstOrDefault();
            if (dataRow != null)
            {
                nTabIndex = System.Convert.ToInt32(dataRow["TabIndex"]);
            }

            return nTabIndex;
        }
        /// <summary>
        /// Does the reverse of GetTabIndexByKey. It returns an empty string when no tab has the
        /// index, and then excludeFieldName applies only its list of names hidden on every tab.
        /// </summary>
        private string GetTabKeyByIndex(DataTable dataTable, int nTabIndex)
        {
            string strKey = "";

            string strExpression = string.Format("TabIndex = {0}", nTabIndex);
            DataRow dataRow = dataTable.Select(strExpression).FirstOrDefault();
            if (dataRow != null)
            {
                strKey = System.Convert.ToString(dataRow["TabKey"]);
            }

            return strKey;
        }
        /// <summary>
        /// After a best-time-to-call field is copied, it is flagged not modified again, so it does
        /// not count as a change on its own. The matching ids are copied in the ConsentInfo block
        /// of UpdateHl7Data.
        /// </summary>
        private void UpdateModifiedFlag(HL7Field hField)
        {
            if (hField.FieldName == "workbesttimetocall")
            {
                hField.SetAsNotModified();
            }
            if (hField.FieldName == "cellbesttimetocall")
            {
                hField.SetAsNotModified();
            }

            if (hField.FieldName == "homebesttimetocall")
            {
                hField.SetAsNotModified();
            }
        }
        /// <summary>
        /// Turns a field value into display text. The medication LongTerm flag and the allergy
        /// Active and Medication flags map "0" to No and anything else to Yes, so "2" reads Yes.
        /// For other fields, "true" and "false" in any case become Yes and No, and any other value
        /// passes through as ToString.
        /// </summary>
        private string GetFieldValue(string strTable, HL7Field hl7Field)
        {
            string strValue = "";

            if (strTable == "ClinicalMedications" && hl7Field.FieldName == "LongTerm" ||
                strTable == "ClinicalAllergies" && (hl7Field.FieldName == "Active" || hl7Field.FieldName == "Medication"))
            {
                if (hl7Field.Value.ToString() == "0")
                {
                    strValue = "No";
                }
                else
                {
                    strValue = "Yes";
                }
            }

            else if (hl7Field.Value.ToString().ToLower() == "true")
            {
                strValue = "Yes";
            }

            else if (hl7Field.Value.ToString().ToLower() == "false")
            {
                strValue = "No";
            }
            else
            {
                strValue = hl7Field.Value.ToString();
            }

            return strValue;
        }

        /// <summary>
        /// Defines the row layout shared by every comparison table. Id auto-increments from 1 in
        /// steps of 1 in each table, and GetSegments looks rows up by it. ShowHL7Fields leaves
        /// Checked unset for the caller to fill in.
        /// </summary>
        private DataTable GetDataTableImportStructure(bool bTagAsString = true)
        {
            DataTable dataTable = new DataTable();

            DataColumn dcId = new DataColumn();
            dcId.DataType = typeof(int);
            dcId.ColumnName = "Id";
            dcId.AutoIncrement = true;
            dcId.AutoIncrementSeed = 1;
            dcId.AutoIncrementStep = 1;
            dataTable.Columns.Add(dcId);

            dataTable.Columns.Add("SegmentDataIsNull", typeof(bool));
            dataTable.Columns.Add("SegmentMessageIsNull", typeof(bool));
            dataTable.Columns.Add("iRow", typeof(int));
            dataTable.Columns.Add("iRowCount", typeof(int));
            dataTable.Columns.Add("FieldName", typeof(string));
            dataTable.Columns.Add("JaltaLioValue", typeof(string));
            dataTable.Columns.Add("MessageValue", typeof(string));
            dataTable.Columns.Add("DataTableName", typeof(string));
            dataTable.Columns.Add("MessageTableName", typeof(string));
            dataTable.Columns.Add("DataFieldValue", typeof(string));
            dataTable.Columns.Add("MessageFieldValue", typeof(string));
            dataTable.Columns.Add("DataFieldName", typeof(string));
            dataTable.Columns.Add("MessageFieldName", typeof(string));
            dataTable.Columns.Add("PrefixDescription", typeof(string));
            dataTable.Columns.Add("ItemName", typeof(string));
            dataTable.Columns.Add("Checked", typeof(bool));

            if (bTagAsString)
            {
                dataTable.Columns.Add("Tag");
            }
            else
            {
                dataTable.Columns.Add("Tag", typeof(ListViewHl7Segments));
            }

            return dataTable;
        }
        /// <summary>
        /// Adds "None Indicated" style entries for clinical areas that are still empty after the
        /// import, and switches existing ones on or off. Column 1 of the rows from
        /// GetClinicalCounts is read by position. Rows 0 to 7 hold the counts named in the comments
        /// below, and rows 8, 9 and 10 are read together with medications, medication allergies and
        /// non-medication allergies.
        /// </summary>
        private void insertNoneIndicatedNKDANNMAIfNeeded(int nPatientId)
        {
            DataTable dataTable = Client.Patients.GetClinicalCounts(nPatientId);
            if (dataTable != null)
            {
                if (dataTable.Rows.Count > 0)
                {
                    // Medications
                    if (Convert.ToInt32(dataTable.Rows[0][1]) <= 0)
                    {
                        // Medications and both allergy areas below follow one rule. A count of 0
                        // or less inserts the placeholder. A count above 1, with the paired row
                        // above 0, calls UpdateNoneIndicatedActive with false. A count of exactly
                        // 1, with the paired row at 0, calls it with true. For example, count 3
                        // with paired value 1 gives false, count 1 with 0 gives true, and count 1
                        // with 1 changes nothing.
                        Client.ClinicalMedications.InsertInfo(nPatientId, Client.JaltaLioClock.GetServerDateTime(), true, "None Indicated", "", "", "", 0, 0, false, "", "");
                    }
                    else if (Convert.ToInt32(dataTable.Rows[0][1]) > 1)
                    {
                        if (Convert.ToInt32(dataTable.Rows[8][1]) > 0)
                        {
                            Client.ClinicalMedications.UpdateNoneIndicatedActive(nPatientId, false);
                        }
                    }
                    else if (Convert.ToInt32(dataTable.Rows[8][1]) == 0)
                    {
                        Client.ClinicalMedications.UpdateNoneIndicatedActive(nPatientId, true);
                    }

                    // Medication Allergies
                    if (Convert.ToInt32(dataTable.Rows[1][1]) <= 0)
                    {
                        Client.ClinicalAllergies.Insert(nPatientId, Client.JaltaLioClock.GetServerDateTime(), "No Known Drug Allergies (NKDA)", "", "", true, "", "", false, 0, "");
                    }
                    else if (Convert.ToInt32(dataTable.Rows[1][1]) > 1)
                    {
                        if (Convert.ToInt32(dataTable.Rows[9][1]) > 0)
                        {
                            Client.ClinicalAllergies.UpdateNoneIndicatedActive(nPatientId, false, "No Known Drug Allergies (NKDA)");
                        }
                    }
                    else if (Convert.ToInt32(dataTable.Rows[9][1]) == 0)
                    {
                        Client.ClinicalAllergies.UpdateNoneIndicatedActive(nPatientId, true, "No Known Drug Allergies (NKDA)");
                    }

                    // Non-Medication Allergies
                    if (Convert.ToInt32(dataTable.Rows[2][1]) <= 0)
                    {
                        Client.ClinicalAllergies.Insert(nPatientId, Client.JaltaLioClock.GetServerDateTime(), "No Non-Medication Allergies (NNMA)", "", "", true, "", "", false, 0, "");
                    }
                    else if (Convert.ToInt32(dataTable.Rows[2][1]) > 1)
                    {
                        if (Convert.ToInt32(dataTable.Rows[10][1]) > 0)
                        {
                            Client.ClinicalAllergies.UpdateNoneIndicatedActive(nPatientId, false, "No Non-Medication Allergies (NNMA)");
                        }
                    }
                    else if (Convert.ToInt32(dataTable.Rows[10][1]) == 0)
                    {
                        Client.ClinicalAllergies.UpdateNoneIndicatedActive(nPatientId, true, "No Non-Medication Allergies (NNMA)");
                    }

                    // Problems
                    if (Convert.ToInt32(dataTable.Rows[3][1]) <= 0)
                    {
                        // Problems, family history, social history, hospitalizations and surgeries
                        // get a placeholder only when their count is 0 or less. Their placeholders
                        // are never switched off here when real entries exist.
                        Client.ClinicalProblems.Insert(nPatientId,
                                                                Client.JaltaLioClock.GetServerDateTime(),
                                                                0,
                                                                "None Indicated",
                                                                true,
                                                                Client.JaltaLioClock.GetServerDateTime(),
                                                                "",
                                                                "",
                                                                0,
                                                                Client.JaltaLioClock.GetServerDateTime(),
                                                                0,
                                                                0,
                                                                Client.JaltaLioClock.GetServerDateTime(),
                                                                Client.JaltaLioClock.GetServerDateTime(),
                                                                Client.JaltaLioClock.GetServerDateTime(),
                                                                Client.JaltaLioClock.GetServerDateTime(),
                                                                Client.JaltaLioClock.GetServerDateTime(),
                                                                Client.JaltaLioClock.GetServerDateTime(),
                                                                Client.JaltaLioClock.GetServerDateTime(),
                                                                Client.JaltaLioClock.GetServerDateTime(),
                                                                0.0,
                                                                0.0,
                                                                Client.JaltaLioClock.GetServerDateTime(),
                                                                Client.JaltaLioClock.GetServerDateTime(),
                                                                Client.JaltaLioClock.GetServerDateTime(),
                                                                Client.JaltaLioClock.GetServerDateTime(),
                                                                Client.JaltaLioClock.GetServerDateTime(),
                                                                Client.JaltaLioClock.GetServerDateTime(),
                                                                0,
                                                                0);
                    }

                    // Family History
                    if (Convert.ToInt32(dataTable.Rows[4][1]) <= 0)
                    {
                        Client.ClinicalFamilyHistory.Insert(nPatientId, Client.JaltaLioClock.GetServerDateTime(), 0, "", "None Indicated");
                    }

                    // Social History
                    if (Convert.ToInt32(dataTable.Rows[5][1]) <=0)
                    {
                        Client.ClinicalSocialHistory.Insert(nPatientId, Client.JaltaLioClock.GetServerDateTime(), 0, 0, "None Indicated");
                    }

                    // Hospitalizations
                    if (Convert.ToInt32(dataTable.Rows[6][1]) <= 0)
                    {
                        Client.ClinicalHospitalizations.Insert(nPatientId, "None Indicated", false, "", "", "", "", "", "", "", "", Client.JaltaLioClock.GetServerDateTime(),
                                                                Client.JaltaLioClock.GetServerDateTime(), "None Indicated", "");
                    }

                    // Surgical History
                    if (Convert.ToInt32(dataTable.Rows[7][1]) <= 0)
                    {
                        Client.ClinicalPastSurgeries.Insert(nPatientId, "None Indicated", false, "", "", "", "", "", "", "", "", Client.JaltaLioClock.GetServerDateTime(),
                                                             Client.JaltaLioClock.GetServerDateTime(), "None Indicated", "");
                    }

                }

                // The counts table is disposed here once its rows have been read.
                dataTable.Dispose();
                dataTable = null;
            }
        }
        /// <summary>
        /// Saves each consent form segment whose FormName or DateSigned is flagged modified. The
        /// ids that are returned are collected, so if any form throws, the documents created
        /// earlier in this call are deleted. The exception is then rethrown with throw, which keeps
        /// its original stack.
        /// </summary>
        private void saveConsentForms(HL7ADTData hl7PatientData, int nPatientId)
        {
            List<int> forms = new List<int>();

            try
            {
                foreach (HL7PatientConsentFormsSegment hForm in hl7PatientData.ConsentForms)
                {
                    // Make sure the form is being saved to the right patient!
                    if ((int)hForm.PatientId.Value != nPatientId)
                    {
                        hForm.PatientId.Value = nPatientId;
                    }

                    // Only save consent forms that are new or changed rather than always inserting another copy
                    if (hForm.FormName.Modified || hForm.DateSigned.Modified)
                    {
                        int nClinicalDocumentsStorageId = saveConsentForm(hForm);
                        forms.Add(nClinicalDocumentsStorageId);
                    }
                }
            }
            catch (Exception)
            {
                foreach (int id in forms)
                {
                    Client.ClinicalDocuments.Delete(id, true);
                }
                throw;
            }
        }
        /// <summary>
        /// Stores one signed consent form as a clinical document. SignedForm holds base64 text that
        /// decodes to UTF-8 HTML, which is converted to RTF and uploaded as ASCII bytes to the
        /// storage slot that insertDocument reports through nStorageId. Nothing is stored and 0 is
        /// returned when the form is empty or FormId has no template. Any error is rethrown wrapped
        /// with the form name, with the original as InnerException.
        /// </summary>
        private int saveConsentForm(HL7PatientConsentFormsSegment hForm)
        {
            int nClinicalDocumentsStorageId = 0;

            try
            {
                string buffer = hForm.SignedForm.Value.ToString();
                byte[] recordBuffer = null;

                if (buffer.Length > 0)
                {
                    // Convert.FromBase64String throws FormatException on text that is not valid
                    // base64, and the catch below then wraps it.
                    recordBuffer = Convert.FromBase64String(buffer);
                }

                // Try to fetch the form by ID, as NAME is not consistently reliable...
                int documentTemplateId = 0;
                // The template is looked up by FormId. Its documenttemplateid then supplies the
                // document type, tab and name used for the new document.
                DataRow drDocumentTemplateItem = Client.DocumentTemplates.GetById((int)hForm.FormId.Value);
                if (drDocumentTemplateItem != null)
                {
                    documentTemplateId = System.Convert.ToInt32(drDocumentTemplateItem["objecttype"]);
                    documentTemplateId = System.Convert.ToInt32(drDocumentTemplateItem["documenttemplateid"]);
                }

                if (documentTemplateId > 0 && recordBuffer != null)
                {
                    string htmlDocument = new UTF8Encoding().GetString(recordBuffer, 0, Convert.ToInt32(recordBuffer.Length));
                    string rtfDocument = FullTextControl.ConvertHTMLToRTF(Client, htmlDocument);

                    int nStorageId = 0;
                    // The document takes its date from the form's DateSigned and also gets the
                    // current server time and the logged-in user. The id that comes back is what
                    // saveConsentForms keeps in order to delete the document if a later form
                    // fails.
                    nClinicalDocumentsStorageId = HL7Data.insertDocument(Client, (int)hForm.PatientId.Value, Client.DocumentTemplates.GetDocumentTypeById(documentTemplateId), Client.DocumentTemplates.GetTabValueById(documentTemplateId),
                        Client.DocumentTemplates.GetTemplateNameById(documentTemplateId), Convert.ToDateTime(hForm.DateSigned.Value), Client.JaltaLioClock.GetServerDateTime(), Client.LoggedUserId, 0, out nStorageId, "", 0, (int)hForm.FormId.Value, 0, 0, false, false, "");

                    byte[] contentsAsBytes = System.Text.Encoding.ASCII.GetBytes(rtfDocument);
                    Client.Storage.Upload(nStorageId, contentsAsBytes);
                }
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Processing the consent '{0}' triggered the following error: {1}", hForm.FormName.Value, e.Message), e);
            }

            return nClinicalDocumentsStorageId;
        }

        #endregion
    }
}
