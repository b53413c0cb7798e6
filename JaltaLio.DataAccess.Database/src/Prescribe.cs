/*
 * Serves electronic prescribing for the practice whose membership user name is in
 * Client.LoggedPracticeMembershipUserName. It turns caller-supplied DataSets into entity objects,
 * upserts prescribers, staff users, locations and prescriber-location links in the
 * prescribeservice schema, and forwards patient and prescription calls to Client.NewCrop.
 * Registration writes the prescribers, the staff user and the location first, because the link row
 * and the remote registration need their ids. Helpers tied to the logged-in practice look up its
 * PracticeId with a fresh query on each call, and drug and allergy queries read either the FDB
 * tables or the default tables depending on the practice's NewCropDBType. Search methods grow
 * their WHERE clauses by string replacement, splice in an ORDER BY that isSafeOrderBy has checked,
 * page 25 rows at a time, and return DataTable or DataRow objects built by reflection over the
 * entity types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Reflection;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Every database and remote call below goes through the Client member, which is not declared
    /// in this class. Client supplies Execute, GetValue, GetDataRow, GetDataTable, the logged-in
    /// practice's membership user name and the NewCrop client. The public methods take or return
    /// DataSet, DataTable and DataRow, so callers never see the entity classes.
    /// </summary>
    public class Prescribe : DataAccessObject, IPrescribe, IDataAccessObject
    {
        /// <summary>
        /// Overwrites all nine address and contact columns of the logged-in practice in one
        /// statement. There is no IFNULL guard here, unlike updateJaltaLioInfo154, so each column
        /// is assigned from its argument whatever that argument holds.
        /// </summary>
        public void UpdatePractice(string strAddress, string strApt, string strCity, string strState, string strZip, string strZip4, string strCountry, string strPhone, string strFax)
        {
            // The UPDATE is keyed only by this id, not by the user name. The id comes from a
            // separate query that runs before the update.
            int nPracticeId = getPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            string strScript = @"UPDATE prescribeservice.practices 
                                SET Address = ?Address, Apt = ?Apt, City = ?City, State = ?State, Zip = ?Zip, Zip4 = ?Zip4, Country = ?Country, Phone = ?Phone, Fax = ?Fax 
                                WHERE PracticeId = ?PracticeId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?Address", strAddress },
                { "?Apt", strApt },
                { "?City", strCity },
                { "?State", strState },
                { "?Zip", strZip },
                { "?Zip4", strZip4 },
                { "?Country", strCountry },
                { "?Phone", strPhone },
                { "?Fax", strFax },
                { "?PracticeId", nPracticeId },
            };
            Client.Execute(strScript, parameters);
        }

        /// <summary>
        /// Entry point for registration. Each of the five named tables (LicensedPrescriber,
        /// SupervisingPrescriber, MidLevelPrescriber, StaffUser, Location) is read from its first
        /// row only. A missing or empty table leaves that entity null.
        /// bReturnStatusAsFaultException picks the validating path in
        /// addOrUpdatePrescriberLocation, and the outcome comes back as one DataRow.
        /// </summary>
        public DataRow RegisterPrescriberLocation(DataSet dataSetPrescriberLocationScript, bool bReturnStatusAsFaultException)
        {
            Prescriber prescriber = null;
            // DataSet.Tables[name] returns null for a table that is not in the set, and the null
            // check relies on that. Rows after the first are ignored.
            DataTable dataTableLicChgdPrscr = dataSetPrescriberLocationScript.Tables["LicensedPrescriber"];
            if (dataTableLicChgdPrscr != null && dataTableLicChgdPrscr.Rows.Count > 0)
            {
                DataRow dataRow = dataTableLicChgdPrscr.Rows[0];
                // mapToPrescriber checks each column with columnExists, so the caller's table may
                // carry only the fields it has. Absent fields get the mapper's defaults.
                prescriber = mapToPrescriber(dataRow);
            }

            Prescriber supervisingPrescriber = null;
            // The supervising prescriber is mapped the same way and upserted with the others, but
            // GetPrescriber never picks it as the prescriber for the link.
            DataTable dataTableSPPRESCRBR = dataSetPrescriberLocationScript.Tables["SupervisingPrescriber"];
            if (dataTableSPPRESCRBR != null && dataTableSPPRESCRBR.Rows.Count > 0)
            {
                DataRow dataRow = dataTableSPPRESCRBR.Rows[0];
                supervisingPrescriber = mapToPrescriber(dataRow);
            }

            Prescriber midLevelPrescriber = null;
            // The mid-level prescriber stands in for the licensed one when the LicensedPrescriber
            // table is missing or empty (see GetPrescriber).
            DataTable dataTableMidLevelPrescriber = dataSetPrescriberLocationScript.Tables["MidLevelPrescriber"];
            if (dataTableMidLevelPrescriber != null && dataTableMidLevelPrescriber.Rows.Count > 0)
            {
                DataRow dataRow = dataTableMidLevelPrescriber.Rows[0];
                midLevelPrescriber = mapToPrescriber(dataRow);
            }

            StaffUser staffUser = null;
            // The staff user is optional all the way through: a null here only skips
            // addOrUpdateStaffUser.
            DataTable dataTableStaffUser = dataSetPrescriberLocationScript.Tables["StaffUser"];
            if (dataTableStaffUser != null && dataTableStaffUser.Rows.Count > 0)
            {
                DataRow dataRow = dataTableStaffUser.Rows[0];
                staffUser = mapToStaffUser(dataRow);
            }

            // The Location table is required in practice. addOrUpdatePrescriberLocation writes to
            // location.PracticeId and reads location.LocationId without a null check.
            Location location = null;
            DataTable dataTableLocation = dataSetPrescriberLocationScript.Tables["Location"];
            if (dataTableLocation != null && dataTableLocation.Rows.Count > 0)
            {
                DataRow dataRow = dataTableLocation.Rows[0];
                location = mapToLocation(dataRow);
            }

            // All database writes and the optional remote registration happen inside this call.
            // The returned object carries only the warning or error text set on the validating
            // path.
            RegisterPrescriberLocationResult registerPrescriberLocationResult = addOrUpdatePrescriberLocation(prescriber, supervisingPrescriber, midLevelPrescriber, staffUser, location, bReturnStatusAsFaultException);
            // classToDataRow builds a one-row DataTable whose columns mirror the public properties
            // of RegisterPrescriberLocationResult, so the caller reads Warning, Error and their
            // messages by column name.
            return classToDataRow<RegisterPrescriberLocationResult>(registerPrescriberLocationResult);
        }

        /// <summary>
        /// Builds the patient context for a new prescription from the caller's DataSet and asks
        /// Client.NewCrop for the script text. The patient comes from the first row of the Patient
        /// table. The three list tables are mapped in full, one object per row.
        /// </summary>
        public string GetNewPrescriptionNewCropScript(int nLicensedPrescriberId, int nSupervisingPrescriberId, int nMidLevelPrescriberId, int nLocationId, int nStaffUserId, DataSet dataSetNewPrescriptionInfo, string strPharmacyNCPDP)
        {
            Patient patient = null;
            DataTable dataTablePatient = dataSetNewPrescriptionInfo.Tables["Patient"];
            if (dataTablePatient != null && dataTablePatient.Rows.Count > 0)
            {
                DataRow dataRow = dataTablePatient.Rows[0];
                patient = MapToPatient(dataRow);
            }

            // A missing PatientAllergies table gives null. A table that exists but has no rows
            // gives an empty array from MapToPatientAllergies. These two cases reach
            // Client.NewCrop differently. The same rule holds for the free-text allergy and
            // medication tables below.
            PatientAllergy[] patientAllergies = null;
            DataTable dataTablePatientAllergies = dataSetNewPrescriptionInfo.Tables["PatientAllergies"];
            if (dataTablePatientAllergies != null)
            {
                patientAllergies = MapToPatientAllergies(dataTablePatientAllergies);
            }

            PatientFreeTextAllergy[] patientFreeTextAllergies = null;
            DataTable dataTableFreeTextPatientAllergies = dataSetNewPrescriptionInfo.Tables["PatientFreeTextAllergies"];
            if (dataTableFreeTextPatientAllergies != null)
            {
                patientFreeTextAllergies = MapToPatientFreeTextAllergies(dataTableFreeTextPatientAllergies);
            }

            PatientMedication[] patientMedications = null;
            DataTable dataTablePatientMedications = dataSetNewPrescriptionInfo.Tables["PatientMedications"];
            if (dataTablePatientMedications != null)
            {
                patientMedications = MapToPatientMedications(dataTablePatientMedications);
            }

            // This call passes nStaffUserId before nLocationId, which is not the order of this
            // method's own parameters. Any edit to either signature must keep the positions
            // aligned.
            return Client.NewCrop.GetNewPrescriptionScript(nLicensedPrescriberId, nSupervisingPrescriberId, nMidLevelPrescriberId, nStaffUserId, nLocationId, patient, patientAllergies, patientFreeTextAllergies, patientMedications, strPharmacyNCPDP);
        }

        /// <summary>
        /// Uses the same DataSet layout and mapping rules as GetNewPrescriptionNewCropScript, but
        /// has no staff user or supervising prescriber. strRefillRequestId names the refill request
        /// the generated script answers.
        /// </summary>
        public string GetRefillResponseNewCropScript(int nLicensedPrescriberId, int nMidLevelPrescriberId, int nLocationId, DataSet dataSetRefillResponseInfo, string strRefillRequestId)
        {
            Patient patient = null;
            DataTable dataTablePatient = dataSetRefillResponseInfo.Tables["Patient"];
            if (dataTablePatient != null && dataTablePatient.Rows.Count > 0)
            {
                DataRow dataRow = dataTablePatient.Rows[0];
                patient = MapToPatient(dataRow);
            }

            PatientAllergy[] patientAllergies = null;
            DataTable dataTablePatientAllergies = dataSetRefillResponseInfo.Tables["PatientAllergies"];
            if (dataTablePatientAllergies != null)
            {
                patientAllergies = MapToPatientAllergies(dataTablePatientAllergies);
            }

            PatientFreeTextAllergy[] patientFreeTextAllergies = null;
            DataTable dataTableFreeTextPatientAllergies = dataSetRefillResponseInfo.Tables["PatientFreeTextAllergies"];
            if (dataTableFreeTextPatientAllergies != null)
            {
                patientFreeTextAllergies = MapToPatientFreeTextAllergies(dataTableFreeTextPatientAllergies);
            }

            PatientMedication[] patientMedications = null;
            DataTable dataTablePatientMedications = dataSetRefillResponseInfo.Tables["PatientMedications"];
            if (dataTablePatientMedications != null)
            {
                patientMedications = MapToPatientMedications(dataTablePatientMedications);
            }

            return Client.NewCrop.GetRefillResponseScript(nLicensedPrescriberId, nMidLevelPrescriberId, nLocationId, patient, patientAllergies, patientFreeTextAllergies, patientMedications, strRefillRequestId);
        }

        /// <summary>
        /// Thin wrapper. getPharmacies runs the filtered, paged query (25 rows per page, nPage
        /// counted from 0), and ClassCollectionToDataTable turns the Pharmacy array into a table
        /// with one column per Pharmacy property.
        /// </summary>
        public DataTable SearchPharmacies(string strStatus, string strNCPDP, string strStoreName, string strAddress1, string strAddress2, string strTelephone, string strFax, string strCity, string strZip, string strStateAbbr, int? nTypeID, int? nDetailTypeID, string strOrderBy, int nPage)
        {
            Pharmacy[] pharmacies = getPharmacies(strStatus, strNCPDP, strStoreName, strAddress1, strAddress2, strTelephone, strFax, strCity, strZip, strStateAbbr, nTypeID, nDetailTypeID, strOrderBy, nPage);
            return ClassCollectionToDataTable(pharmacies);
        }

        /// <summary>
        /// Same pattern for allergies. getAllergies picks the FDB or default allergy table, matches
        /// the description and concept type as substrings, and returns page nPage of 25 rows.
        /// </summary>
        public DataTable SearchAllergies(string strDescription, string strConceptType, string strStatus, string strOrderBy, int nPage)
        {
            Allergy[] allergies = getAllergies(strDescription, strConceptType, strStatus, strOrderBy, nPage);
            return ClassCollectionToDataTable(allergies);
        }

        /// <summary>
        /// The practice's NewCropDBType chooses the source. Only the exact value "F" leads to
        /// getMedicationsFDB; any other value, or none, leads to getMedications. Both return
        /// Medication objects of the same shape, so the resulting table has the same columns either
        /// way.
        /// </summary>
        public DataTable SearchMedications(string strName, bool bNameStartsWith, string strRoute, string strDosage, string strStatus, string strOrderBy, int nPage)
        {
            var medications = GetPracticeDrugDBType() == DrugDatabaseType.MULTUM ?
            getMedications(strName, bNameStartsWith, strRoute, strDosage, strStatus, strOrderBy, nPage)
            : getMedicationsFDB(strName, bNameStartsWith, strRoute, strDosage, strStatus, strOrderBy, nPage);

            return ClassCollectionToDataTable(medications);
        }

        /// <summary>
        /// nPageSize goes straight into LIMIT and caps the row count. No offset is applied, so only
        /// the first block of matches can be fetched, whatever its size.
        /// </summary>
        public DataTable SearchMedicationsInfo(string strName, string strStatus, int nPageSize)
        {
            MedicationInfo[] medicationsInfo = getMedicationsInfo(strName, strStatus, nPageSize);
            return ClassCollectionToDataTable(medicationsInfo);
        }

        /// <summary>
        /// Accepts 1 to 25 guids. A null, empty or oversized array throws ArgumentNullException
        /// before any query runs; for the last two the message states the reason.
        /// </summary>
        public DataTable GetPharmaciesByGuid(string[] pharmacyGuids)
        {
            if (pharmacyGuids == null)
            {
                throw new ArgumentNullException("pharmacyGuids");
            }
            else if (pharmacyGuids.Length < 1)
            {
                throw new ArgumentNullException("The array is empty", "pharmacyGuids");
            }
            else if (pharmacyGuids.Length > 25)
            {
                throw new ArgumentNullException("The array has more than 25 elements", "pharmacyGuids");
            }

            string strScript = @"
                SELECT 
                    PharmacyGuid, Pharmacy_ID, Pharmacy_Status, Pharmacy_NCPDP, Pharmacy_Store, Pharmacy_StoreName, Pharmacy_Address1, Pharmacy_Address2, 
                    Pharmacy_Telephone1, Pharmacy_Telephone2, Pharmacy_Fax, Pharmacy_PhoneAlt1, Pharmacy_PhoneAlt2, Pharmacy_PhoneAlt3, Pharmacy_PhoneAlt4, Pharmacy_PhoneAlt5, 
                    Pharmacy_City, Pharmacy_StateID, Pharmacy_Zip, Pharmacy_TouchDate, Pharmacy_StateAbbr, Pharmacy_TypeID, Pharmacy_DetailTypeID 
                FROM prescribeservice.pharmacies
                WHERE PharmacyGuid IN(??pharmacyGuids)";

            // The whole array is bound to the ??pharmacyGuids placeholder inside IN(...).
            // Client.GetDataTable does the expansion into a list; the guids are never concatenated
            // into the SQL text here.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "??pharmacyGuids", pharmacyGuids }
            };

            DataTable dataTable = Client.GetDataTable(strScript, parameters);
            // The rows go through MapToPharmacies and back into a DataTable, so the returned
            // columns carry the Pharmacy property names (Guid, StoreName, ...) rather than the
            // Pharmacy_ column names of the table.
            Pharmacy[] pharmacies = MapToPharmacies(dataTable);
            return ClassCollectionToDataTable(pharmacies);
        }

        /// <summary>
        /// Matches Pharmacy_NCPDP exactly, unlike the prefix LIKE used by getPharmacies. Only a
        /// null argument is rejected; an empty string is sent to the query as it is.
        /// </summary>
        public DataRow GetPharmacyByNCPDP(string strPharmacyNCPDP)
        {
            if (strPharmacyNCPDP == null)
            {
                throw new ArgumentNullException("pharmacyNCPDP");
            }

            string strScript = @"
                SELECT 
                    PharmacyGuid, Pharmacy_ID, Pharmacy_Status, Pharmacy_NCPDP, Pharmacy_Store, Pharmacy_StoreName, Pharmacy_Address1, Pharmacy_Address2, 
                    Pharmacy_Telephone1, Pharmacy_Telephone2, Pharmacy_Fax, Pharmacy_PhoneAlt1, Pharmacy_PhoneAlt2, Pharmacy_PhoneAlt3, Pharmacy_PhoneAlt4, Pharmacy_PhoneAlt5, 
                    Pharmacy_City, Pharmacy_StateID, Pharmacy_Zip, Pharmacy_TouchDate, Pharmacy_StateAbbr, Pharmacy_TypeID, Pharmacy_DetailTypeID 
                FROM prescribeservice.pharmacies
                WHERE Pharmacy_NCPDP = ?pharmacyNCPDP";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?pharmacyNCPDP", strPharmacyNCPDP }
            };

            // Only the single row that GetDataRow returns is used, even if several pharmacies
            // share the NCPDP. MapToPharmacy casts PharmacyGuid directly, so that column must not
            // be null.
            DataRow dataRow = Client.GetDataRow(strScript, parameters);
            Pharmacy pharmacy = MapToPharmacy(dataRow);
            return classToDataRow(pharmacy);
        }

        /// <summary>
        /// Applies the same 1-to-25 guard as GetPharmaciesByGuid. The table name is spliced in with
        /// string.Format from getAllergyTable, which costs one extra query for the practice's drug
        /// database type; the ids stay bound as a parameter.
        /// </summary>
        public DataTable GetAllergiesByld(int[] allergyIds)
        {
            if (allergyIds == null)
            {
                throw new ArgumentNullException("allergiesIds");
            }
            else if (allergyIds.Length < 1)
            {
                throw new ArgumentNullException("The array is empty", "allergiesIds");
            }
            else if (allergyIds.Length > 25)
            {
                throw new ArgumentNullException("The array has more than 25 elements", "allergiesIds");
            }

            string strScript = string.Format(@"
                SELECT 
                    CompositeAllergyID, Source, ConceptID, ConceptType, Description, Status, TouchDate
                FROM {0}
                WHERE CompositeAllergyID IN(??allergyIds)", getAllergyTable());

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "??allergyIds", allergyIds }
            };

            DataTable dataTable = Client.GetDataTable(strScript, parameters);
            Allergy[] allergies = MapToAllergies(dataTable);
            return ClassCollectionToDataTable(allergies);
        }

        /// <summary>
        /// Applies the same 1-to-25 guard. The ids are looked up in whichever medication table
        /// matches the practice's drug database type, and rows are returned through Medication so
        /// that both sources give identical columns.
        /// </summary>
        public DataTable GetMedicationsById(int[] medicationIds)
        {
            if (medicationIds == null)
            {
                throw new ArgumentNullException("medicationIds");
            }
            else if (medicationIds.Length < 1)
            {
                throw new ArgumentNullException("The array is empty", "medicationIds");
            }
            else if (medicationIds.Length > 25)
            {
                throw new ArgumentNullException("The array has more than 25 elements", "medicationIds");
            }

            DrugDatabaseType dbType = GetPracticeDrugDBType();
            string strScript = "";
            // The FDB query renames each FDB column to the name that MapToMedication reads, and
            // fills the columns with no FDB counterpart (DrugNameActive,
            // GenericDeaGenericNamedCode, TheraputicCategory, NDC) with empty strings. One mapper
            // then serves both branches. The ids are matched against MEDID here and against DrugID
            // in the other branch.
            if(dbType == DrugDatabaseType.FDB)
            {
                strScript = @"
                SELECT 
                    MEDID AS DrugID, GCN_SEQNO AS DrugSubID1, MED_NAME_ID AS DrugNameID, MED_NAME AS DrugName, '' AS DrugNameActive,
                    ROUTED_MED_ID AS DrugRouteID, ROUTED_DOSAGE_FORM_MED_ID AS DrugDosageFormID,
                    MED_STRENGTH AS Strength, MED_STRENGTH_UOM AS StrengthUOM, MED_ROUTE_DESC AS Route, MED_DOSAGE_FORM_DESC AS DosageForm,
                    GenericDrugName AS GenericName, DosageFormOverride, MED_REF_DEA_CD AS DeaClassCode,
                    MED_REF_DEA_CD_DESC AS DeaClassDescription, MED_REF_MULTI_SOURCE_CD AS DeaMultiSourceCode,
                    MED_REF_MULTI_SOURCE_CD_DESC AS DeaMultiSourceDescription, MED_REF_GEN_DRUG_NAME_CD AS DeaGenericNamedCode,
                    MED_REF_GEN_DRUG_NAME_CD_DESC AS DeaGenericNamedDescription, MED_REF_FED_LEGEND_IND AS DeaLegendCode,
                    MED_REF_FED_LEGEND_IND_DESC AS DeaLegendDescription, '' AS GenericDeaGenericNamedCode,
                    '' AS TheraputicCategory, DrugInfo, GenericDrugNameOverride, FormularyDrugID, Manufacturer, Status,
                    TouchDate, DrugTypeID, '' AS NDC
                FROM prescribeservice.medicationsfdb
                WHERE MEDID IN (??medicationIds)";
            }
            else
            {
                strScript = @"
                SELECT 
                    DrugID, DrugSubID1, DrugNameID, DrugName, DrugNameActive, DrugRouteID, DrugDosageFormID, 
                    Strength, StrengthUOM, Route, DosageForm, GenericName, DosageFormOverride, DeaClassCode, 
                    DeaClassDescription, DeaMultiSourceCode, DeaMultiSourceDescription, DeaGenericNamedCode, 
                    DeaGenericNamedDescription, DeaLegendCode, DeaLegendDescription, GenericDeaGenericNamedCode, 
                    TheraputicCategory, DrugInfo, GenericDrugNameOverride, FormularyDrugID, Manufacturer, Status, 
                    TouchDate, DrugTypeID, NDC
                FROM prescribeservice.medications
                WHERE DrugID IN (??medicationIds)";
            }

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "??medicationIds", medicationIds }
            };

            DataTable dataTable = Client.GetDataTable(strScript, parameters);
            Medication[] medications = MapToMedications(dataTable);
            return ClassCollectionToDataTable(medications);
        }

        public string GetMedicationNDCById(int DrugID)
        {
            // Always reads prescribeservice.medications, whatever the practice's drug database
            // type, and returns the NDC of the row whose DrugID matches.
            string strScript = @"SELECT NDC FROM prescribeservice.medications WHERE DrugID = ?DrugID";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?DrugID", DrugID }
            };

            return Client.GetValue<string>(strScript, parameters);
        }

        public DateTime GetNewCropDateTime() { return Client.NewCrop.GetDateTime(); }

        /// <summary>
        /// Daily prescription report for dtDate, fetched from Client.NewCrop. Nothing is read from
        /// the local database.
        /// </summary>
        public DataTable GetPrescriptions(DateTime dtDate)
        {
            Prescription[] prescriptions = Client.NewCrop.GetDailyScriptReportV3(dtDate);
            return ClassCollectionToDataTable(prescriptions);
        }

        /// <summary>
        /// Medication history for one patient between dtStart and dtEnd, flattened into one row per
        /// PrescriptionDetail with one column per property.
        /// </summary>
        public DataTable GetPrescriptionDetails(int nPatientId, DateTime dtStart, DateTime dtEnd)
        {
            PrescriptionDetail[] prescriptionsDetail = Client.NewCrop.GetPatientFullMedicationHistory6(nPatientId, dtStart, dtEnd);
            return ClassCollectionToDataTable(prescriptionsDetail);
        }

        /// <summary>
        /// Coded allergy history for the patient from Client.NewCrop. GetPatientFreeTextAllergies
        /// below covers the free-form entries separately.
        /// </summary>
        public DataTable GetPatientAllergies(int nPatientId)
        {
            PatientAllergy[] patientAllergyHistory = Client.NewCrop.GetPatientAllergyHistoryV4(nPatientId);
            return ClassCollectionToDataTable(patientAllergyHistory);
        }

        public DataTable GetPatientFreeTextAllergies(int nPatientId)
        {
            PatientFreeTextAllergy[] patientFreeTextAllergyHistory = Client.NewCrop.GetPatientFreeFormAllergyHistory(nPatientId);
            return ClassCollectionToDataTable(patientFreeTextAllergyHistory);
        }

        /// <summary>
        /// Takes no filter: every request that GetAllRenewalRequestDetailV4 returns becomes one
        /// row.
        /// </summary>
        public DataTable GetRefillRequests()
        {
            RefillRequest[] refillRequests = Client.NewCrop.GetAllRenewalRequestDetailV4();
            return ClassCollectionToDataTable(refillRequests);
        }

        /// <summary>
        /// Returns null rather than an empty row when Client.NewCrop reports no status, so callers
        /// must check for null before reading columns.
        /// </summary>
        public DataRow GetRefillRequestStatus(string strRefillRequestId)
        {
            RefillRequestStatus refillRequestStatus = Client.NewCrop.GetRenewalResponseStatus(strRefillRequestId);
            if (refillRequestStatus != null)
            {
                return this.classToDataRow(refillRequestStatus);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Runs registration in a fixed order: prescribers, staff user, location, the
        /// prescriber-location link, then the remote registration. The link needs the prescriber id
        /// and the location id, so the upserts must come first; addOrUpdateLocation fills
        /// location.LocationId. The remote call runs only when the link is created now or an
        /// existing link still lacks an active registration for some network.
        /// </summary>
        private RegisterPrescriberLocationResult addOrUpdatePrescriberLocation(Prescriber licensedPrescriber, Prescriber supervisingPrescriber, Prescriber midLevelPrescriber, StaffUser staffUser, Location location, bool returnStatusAsFaultException)
        {
            RegisterPrescriberLocationResult registerPrescriberLocationResult = new RegisterPrescriberLocationResult();

            // Validating path. Each prescriber present goes through updateAndValidatePrescriber,
            // and each call replaces registerPrescriberLocationResult. When several prescribers
            // are given, the result returned is that of the last one present in the order
            // licensed, supervising, mid-level. The Error flag does not stop the steps that
            // follow; it only travels back to the caller.
            if (returnStatusAsFaultException)
            {
                // Passing by ref lets updateAndValidatePrescriber swap in the copy reloaded from
                // the database. GetPrescriber and RegisterLicensedPrescriberV2 below then see its
                // stored PrescriberId and Status.
                if (licensedPrescriber != null)
                    registerPrescriberLocationResult = updateAndValidatePrescriber(ref licensedPrescriber);

                if (supervisingPrescriber != null)
                    registerPrescriberLocationResult = updateAndValidatePrescriber(ref supervisingPrescriber);

                if (midLevelPrescriber != null)
                    registerPrescriberLocationResult = updateAndValidatePrescriber(ref midLevelPrescriber);
            }
            else
            {
                // Non-validating path. These are plain upserts with no status checks, and the
                // result stays the empty object created above.
                if (licensedPrescriber != null)
                    addOrUpdatePrescriber(licensedPrescriber);

                if (supervisingPrescriber != null)
                    addOrUpdatePrescriber(supervisingPrescriber);

                if (midLevelPrescriber != null)
                    addOrUpdatePrescriber(midLevelPrescriber);
            }

            // The staff user is optional, but the location is not: addOrUpdateLocation runs
            // unconditionally.
            if (staffUser != null)
                addOrUpdateStaffUser(staffUser);

            addOrUpdateLocation(location);

            // Set to true when a link is created now, or when an existing link still needs a
            // network registration. It is false only when the link exists and every network
            // already has an active row.
            bool bForceCallNewCropService = false;
            // GetPrescriber chooses the licensed prescriber, otherwise the mid-level one. If both
            // are null it throws ArgumentException, and by then the prescriber, staff user and
            // location writes above have already run.
            int nPrescriberId = GetPrescriber(licensedPrescriber, supervisingPrescriber, midLevelPrescriber).PrescriberId;
            int nLocationId = location.LocationId;
            // A value above 0 counts as an existing link for this prescriber, this location and
            // the logged-in practice.
            int nPrescriberLocationId = getPrescriberLocationId(nPrescriberId, nLocationId);
            if (nPrescriberLocationId > 0)
            {
                // An existing link triggers the remote call only when at least one network lacks
                // an active 'A' row for it (see needPrescriberLocationNetworkRegistration).
                if (needPrescriberLocationNetworkRegistration(nPrescriberLocationId))
                {
                    bForceCallNewCropService = true;
                }
            }
            else
            {
                // The value returned by Client.Execute for the insert is taken as the new link id
                // and passed on to the remote registration.
                nPrescriberLocationId = addPrescriberLocation(nPrescriberId, nLocationId);
                bForceCallNewCropService = true;
            }

            if (bForceCallNewCropService)
            {
                // All three prescribers and the location are forwarded, even though only one
                // prescriber was used to build the link id.
                Client.NewCrop.RegisterLicensedPrescriberV2(licensedPrescriber, supervisingPrescriber, midLevelPrescriber, location, nPrescriberLocationId);
            }

            return registerPrescriberLocationResult;
        }

        /// <summary>
        /// Priority is licensed first, then mid-level. Example: licensed null, supervising set and
        /// mid-level null throws, because the supervising prescriber is never a candidate.
        /// </summary>
        internal Prescriber GetPrescriber(Prescriber licensedPrescriber, Prescriber supervisingPrescriber, Prescriber midLevelPrescriber)
        {
            Prescriber prescriber = null;

            if (licensedPrescriber != null)
            {
                prescriber = licensedPrescriber;
            }
            else
            {
                if (midLevelPrescriber != null)
                {
                    prescriber = midLevelPrescriber;
                }
            }

            if (prescriber == null)
            {
                throw new ArgumentException("Prescriber info is missing. Make sure LicensedPrescriber or MidLevelPrescriber were provided");
            }

            return prescriber;
        }

        /// <summary>
        /// Will check to see if prescriber exists
        /// If not it will try to add it
        /// If it already exists it will chck the status
        /// </summary>
        private RegisterPrescriberLocationResult updateAndValidatePrescriber(ref Prescriber prescriber)
        {
            // -1 is only a starting value; it is overwritten before any message uses it.
            int nExpirationDateNumDays = -1;
            RegisterPrescriberLocationResult registerPrescriberLocationResult = new RegisterPrescriberLocationResult();
            // PracticeId must be set before getPrescriberId runs, because both of its lookups are
            // limited to this practice.
            prescriber.PracticeId = getPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            int nPrescriberId = getPrescriberId(prescriber);
            // An existing prescriber is refreshed, reloaded and judged by its stored status. A new
            // prescriber is validated and inserted with status Call. The only outcome that sets
            // neither Error nor Warning is an existing prescriber whose stored status is
            // Confirmed.
            if (nPrescriberId > 0)
            {
                // The id is copied onto the caller's object so that updateJaltaLioInfo can key its
                // UPDATE by it.
                prescriber.PrescriberId = nPrescriberId;
                // Credentials and the JaltaLio id are refreshed before the status check, even when
                // the prescriber turns out to be blocked.
                updateJaltaLioInfo(prescriber);

                // Status and ExpirationDate come from the database copy, not from the caller's
                // input, so the input cannot change the proofing status this check sees.
                Prescriber prescriberFromDb = getPrescriberById(nPrescriberId);
                if (prescriberFromDb.Status != IdentityProofingStatus.Confirmed)
                {
                    // A warning needs three things: the status is Requested, Call or Filled, an
                    // expiration date is stored, and that date (date part only) is after today.
                    // Any other non-Confirmed status, a null expiration, or an expiration of today
                    // or earlier falls to the error branch.
                    if ((prescriberFromDb.Status == IdentityProofingStatus.Requested || prescriberFromDb.Status == IdentityProofingStatus.Call || prescriberFromDb.Status == IdentityProofingStatus.Filled)
                        && prescriberFromDb.ExpirationDate != null && prescriberFromDb.ExpirationDate.Value.Date > DateTime.Now.Date)
                    {
                        // Both sides are truncated to dates before subtracting, so the time of day
                        // does not matter. Example: expiration on the 20th and today the 10th
                        // gives TotalDays 10, and the message says 10 days.
                        nExpirationDateNumDays = (int)((prescriberFromDb.ExpirationDate.Value.Date - DateTime.Now.Date).TotalDays);
                        if (nExpirationDateNumDays >= 0)
                        {
                            registerPrescriberLocationResult.Warning = true;
                            registerPrescriberLocationResult.WarningMessage = string.Format("This provider needs to go through identity proofing in the next {0} days in order to continue prescribing. Please complete the email you received or contact JaltaLio support at 1-800-555-0100 x2 (Status='{1}')", nExpirationDateNumDays, getPrescriberStatusString(prescriberFromDb.Status));
                        }
                        else
                        {
                            registerPrescriberLocationResult.Error = true;
                            registerPrescriberLocationResult.ErrorMessage = string.Format("This provider needs to go through identity proofing before they can continue prescribing. Please contact JaltaLio support at 1-800-555-0100 x2. (Status = '{0}')", getPrescriberStatusString(prescriberFromDb.Status));
                        }
                    }
                    else
                    {
                        registerPrescriberLocationResult.Error = true;
                        registerPrescriberLocationResult.ErrorMessage = string.Format("This provider needs to go through identity proofing before they can continue prescribing. Please contact JaltaLio support at 1-800-555-0100 x2. (Status = '{0}')", getPrescriberStatusString(prescriberFromDb.Status));
                    }
                }

                // The ref assignment replaces the caller's object with the database copy, so
                // fields the caller sent but the table does not hold are gone for the rest of the
                // registration.
                prescriber = prescriberFromDb;
            }
            else
            {
                // The license record is prepared here but inserted only when the prescriber insert
                // yields an id and the license number is not blank.
                PrescriberLicense prescriberLicense = new PrescriberLicense();
                prescriberLicense.License = prescriber.LicenseNumber;

                // All three checks must pass before the insert. The NPI must have the right format
                // and check digit, or be "NONE". No enabled prescriber in any practice may share
                // the NPI; isDuplicateNPINumber returns that prescriber's name when one does. No
                // enabled prescriber may share the trimmed DEA number.
                if (isValildNpiNumber(prescriber.NpiNumber, true) && string.IsNullOrEmpty(isDuplicateNPINumber(prescriber.PracticeId, prescriber.PrescriberId, prescriber.NpiNumber))  && !isDuplicateDEANumber(prescriber.PrescriberId, prescriber.DeaNumber))
                {
                    // New prescribers start as Call with no expiration date. A later run for the
                    // same prescriber therefore takes the existing-prescriber error branch until
                    // the stored status changes.
                    prescriber.Status = IdentityProofingStatus.Call;

                    prescriber.CreateDate = DateTime.Now;
                    prescriber.ExpirationDate = null;
                    addPrescriber(prescriber);
                    // addPrescriber fills PrescriberId from Client.Execute, and the follow-up rows
                    // are written only when that id is positive.
                    if (prescriber.PrescriberId > 0)
                    {
                        if (prescriber.LicenseNumber != null && prescriber.LicenseNumber.Trim().Length > 0)
                        {
                            prescriberLicense.PrescriberId = prescriber.PrescriberId;

                            addPrescriberLicense(prescriberLicense);
                        }
                        // The change snapshot runs after the license insert, so the license rows
                        // it copies include the one just added.
                        addPrescribersChanges(prescriber);
                    }
                    // The message reports Call when the insert path ran and NotFound when
                    // validation rejected the prescriber. In both cases the Error flag set below
                    // marks the result as blocking.
                    registerPrescriberLocationResult.ErrorMessage = string.Format("This provider needs to go through identity proofing before they can continue prescribing. Please contact JaltaLio support at 1-800-555-0100 x2. (Status = '{0}')", getPrescriberStatusString(IdentityProofingStatus.Call));
                }
                else
                {
                    registerPrescriberLocationResult.ErrorMessage = string.Format("This provider needs to go through identity proofing before they can continue prescribing. Please contact JaltaLio support at 1-800-555-0100 x2. (Status = '{0}')", getPrescriberStatusString(IdentityProofingStatus.NotFound));
                }

                registerPrescriberLocationResult.Error = true;

                
            }

            return registerPrescriberLocationResult;
        }

        /// <summary>
        /// This will check the database to see if the JaltaLioId or NPI number exist
        /// If it exists it will update it at the database
        /// If it doesn't exists it will insert it to the database
        /// At the end it will have the prescriberId
        /// </summary>
        private void addOrUpdatePrescriber(Prescriber prescriber)
        {
            // Uses the same practice scoping and lookup as updateAndValidatePrescriber but checks
            // no status. The id from getPrescriberId is written onto the object, and 0 or less
            // means no match.
            prescriber.PracticeId = getPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            prescriber.PrescriberId = getPrescriberId(prescriber);

            if (prescriber.PrescriberId > 0)
            {
                // An existing row gets the full refresh in updateJaltaLioInfo154, which also
                // rewrites names, NPI and practice, not only credentials.
                updateJaltaLioInfo154(prescriber);
            }
            else
            {
                // addPrescriber writes the value from Client.Execute back into
                // prescriber.PrescriberId, so the caller sees the new id after this returns.
                addPrescriber(prescriber);
            }

        }

        /// <summary>
        /// Looks up the link for one prescriber and one location within the logged-in practice.
        /// GetValue&lt;int&gt; converts the query result, and the only caller treats anything above
        /// 0 as found.
        /// </summary>
        private int getPrescriberLocationId(int nPrescriberId, int nLocationId)
        {
            int nPracticeId = getPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            string strScript = "SELECT * FROM prescribeservice.prescriberlocations WHERE PrescriberId = ?PrescriberId AND LocationId = ?LocationId AND PracticeId = ?PracticeId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PrescriberId", nPrescriberId },
                { "?LocationId", nLocationId },
                { "?PracticeId", nPracticeId }
            };
            return Client.GetValue<int>(strScript, parameters);
        }

        /// <summary>
        /// Inserts the link for the logged-in practice and returns the value from Client.Execute,
        /// which addOrUpdatePrescriberLocation uses as the link id.
        /// </summary>
        private int addPrescriberLocation(int nPrescriberId, int nLocationId)
        {
            int nPracticeId = getPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            string strScript = "INSERT INTO prescribeservice.prescriberlocations (PrescriberId, LocationId, PracticeId) values(?PrescriberId, ?LocationId, ?PracticeId)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PrescriberId", nPrescriberId },
                { "?LocationId", nLocationId },
                { "?PracticeId", nPracticeId }
            };
            return Client.Execute(strScript, parameters);
        }

        /// <summary>
        /// This will check the database to see if the JaltaLioId or NPI number exist
        /// If it exists it will return the Id
        /// </summary>
        private int getPrescriberId(Prescriber prescriber)
        {
            // Lookup order matters. The JaltaLio id is tried first. The NPI is tried only when that
            // finds nothing, and then only for rows whose JaltaLioId is 0, so an NPI never captures
            // a prescriber already linked to another JaltaLio id.
            int nPrescriberId = 0;

            // First it will check JaltaLioId Number
            nPrescriberId = getPrescriberIdByJaltaLioId(prescriber.JaltaLioId, prescriber.PracticeId);
            // A result of 0 or less means the JaltaLioId matched nothing. A blank NPI or the
            // literal "NONE" skips the NPI lookup, so such prescribers can only be found by
            // JaltaLioId.
            if (nPrescriberId <= 0)
            {
                // Then it will check NpiNumber
                if (prescriber.NpiNumber.Trim() != "" && prescriber.NpiNumber.Trim() != "NONE")
                {
                    nPrescriberId = getPrescriberIdByNpi(prescriber.NpiNumber, prescriber.PracticeId);
                }
            }

            return nPrescriberId;
        }

        /// <summary>
        /// Updates only the credential pair, the DEA active flag and JaltaLioId; names, NPI and
        /// license keep their stored values. setCredentials runs first, so whichever credential
        /// field is missing is filled from the other before the write.
        /// </summary>
        private void updateJaltaLioInfo(Prescriber prescriber)
        {
            setCredentials(ref prescriber);

            string strScript = "UPDATE prescribeservice.prescribers SET FreeFormCredentials = ?FreeFormCredentials, Credential = ?Credential, DeaActive = ?DeaActive, JaltaLioId = ?JaltaLioId WHERE PrescriberId = ?PrescriberId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?FreeFormCredentials", prescriber.FreeFormCredentials },
                { "?Credential", prescriber.Credential },
                { "?DeaActive", prescriber.DeaActive },
                { "?JaltaLioId", prescriber.JaltaLioId },
                { "?PrescriberId", prescriber.PrescriberId }
            };
            Client.Execute(strScript, parameters);
        }

        /// <summary>
        /// Returns null when no row matches. updateAndValidatePrescriber reads Status from the
        /// result straight away, relying on the id it has just found.
        /// </summary>
        private Prescriber getPrescriberById(int nPrescriberId)
        {
            Prescriber prescriber = null;
            string strScript = "SELECT PrescriberId, LastName, FirstName, Middle, DeaNumber, DeaActive, DeaExpirationDate, NpiNumber, Upin, LicenseState, LicenseNumber, FreeFormCredentials, JaltaLioId, JaltaLioIdOverride, PracticeId, DOB, Email, Credential, PracticeAddress, PracticePhone, PracticeFax, PracticeEmail, PracticeWebsite, PracticeCity, PracticeState, PracticeZip, ExpirationDate, Status, Disabled FROM prescribeservice.prescribers WHERE PrescriberId = ?PrescriberId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PrescriberId", nPrescriberId }
            };
            DataRow dataRow = Client.GetDataRow(strScript, parameters);
            if (dataRow != null)
            {
                prescriber = mapToPrescriber(dataRow);
            }
            return prescriber;
        }

        /// <summary>
        /// Returns null without querying when nJaltaLioId is 0 or negative. That keeps the rows
        /// stored with JaltaLioId 0, the ones getPrescriberIdByNpi can match, out of this lookup.
        /// </summary>
        internal Prescriber GetPrescriber(int nJaltaLioId, int nPracticeId)
        {
            Prescriber prescriber = null;

            if (nJaltaLioId > 0)
            {
                string strScript = "SELECT PrescriberId, LastName, FirstName, Middle, DeaNumber, DeaActive, DeaExpirationDate, NpiNumber, Upin, LicenseState, LicenseNumber, FreeFormCredentials, JaltaLioId, JaltaLioIdOverride, PracticeId, DOB, Email, Credential, PracticeAddress, PracticePhone, PracticeFax, PracticeEmail, PracticeWebsite, PracticeCity, PracticeState, PracticeZip, ExpirationDate, Status, Disabled FROM prescribeservice.prescribers WHERE JaltaLioId = ?JaltaLioId AND PracticeId = ?PracticeId";
                Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "?JaltaLioId", nJaltaLioId },
                    { "?PracticeId", nPracticeId }
                };
                DataRow dataRow = Client.GetDataRow(strScript, parameters);
                if (dataRow != null)
                {
                    prescriber = mapToPrescriber(dataRow);
                }
            }

            return prescriber;
        }

        /// <summary>
        /// Returns true for "NONE" when bAllowNone is set. Otherwise the NPI must be ten
        /// characters, start with 1 or 2, contain only digits, and end with the right check digit.
        /// </summary>
        private bool isValildNpiNumber(string npi, bool bAllowNone)
        {
            if (bAllowNone && npi == "NONE")
                return true;

            if (npi.Length != 10)
                return false;

            // Check if the NPI is made of 10 digits starting with 1 or 2
            if (!System.Text.RegularExpressions.Regex.IsMatch(npi, "^[12][0-9]{9}$"))
            {
                return false;
            }

            // The sum starts at 24, the Luhn share of the 80840 prefix that NPI check digits are
            // computed with. The loop covers the first nine digits and doubles those at even
            // indexes (0, 2, 4, 6, 8). Worked example, 1234567893: the doubled values 2, 6, 10, 14
            // and 18 add 2+6+1+5+9=23, the others add 2+4+6+8=20, and the total is 24+43=67.
            int sum = 24;
            for (int i = 0; i < 9; i++)
            {
                var digit = npi[i] - '0';
                if (i % 2 == 0)
                {
                    digit *= 2;
                }
                // Adds the tens and units digits of a doubled value, which is at most 18; for
                // example 14 contributes 1+4.
                sum += digit / 10;
                sum += (digit % 10);
            }
            // For the example, (10 - 67 % 10) % 10 = 3, which matches the final digit 3. The outer
            // % 10 turns a remainder of 0 into check digit 0 rather than 10.
            var checkingDigit = (10 - (sum % 10)) % 10;
            var checkingDigitFromNpi = npi[9] - '0';

            return checkingDigit == checkingDigitFromNpi;
        }

        /// <summary>
        /// Returns the name of an enabled prescriber with the same NPI, other than nPrescriberId,
        /// in the form "First, Middle, Last" with empty parts for nulls. Callers treat null or
        /// empty as no duplicate. The WHERE clause has no practice condition, so a match in any
        /// practice counts, and stored "NONE" values never match.
        /// </summary>
        private string isDuplicateNPINumber(int nPracticeId, int nPrescriberId, string strNPINumber)
        {
            string strScript = @"SELECT CONCAT(IFNULL(FirstName,''), ', ', IFNULL(Middle,''), ', ', IFNULL(LastName,'')) AS PrescriberName
                                  FROM prescribeservice.prescribers 
                                  WHERE NpiNumber = ?NpiNumber 
                                    AND PrescriberId !=?PrescriberId 
                                    AND NpiNumber != 'NONE' 
                                    AND disabled = 0 ";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PracticeId", nPracticeId },
                { "?PrescriberId", nPrescriberId },
                { "?NpiNumber", strNPINumber }
            };

            return Client.GetValue<string>(strScript, parameters);
        }

        /// <summary>
        /// A null DEA becomes empty, and both sides are trimmed before comparing, so " AB123 " and
        /// "AB123" are equal. Disabled prescribers and nPrescriberId itself are excluded, and the
        /// search spans all practices.
        /// </summary>
        private bool isDuplicateDEANumber(int nPrescriberId, string strDeaNumber)
        {
            strDeaNumber = strDeaNumber == null ? "" : strDeaNumber.Trim();
            string strScript = @"SELECT Count(*) As RowCount
                        FROM prescribeservice.Prescribers
                        WHERE TRIM(IFNULL(DeaNumber,'')) = ?DeaNumber
                        AND PrescriberId !=?PrescriberId
                        AND Disabled = 0";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PrescriberId", nPrescriberId },
                { "?DeaNumber", strDeaNumber }
            };

            return Client.GetValue<int>(strScript, parameters) > 0;
        }

        /// <summary>
        /// Inserts every column from the object after setCredentials has filled the credential
        /// pair. The value returned by Client.Execute becomes PrescriberId, which
        /// updateAndValidatePrescriber checks for being above 0.
        /// </summary>
        private void addPrescriber(Prescriber prescriber)
        {
            setCredentials(ref prescriber);

            string strScript = "INSERT INTO prescribeservice.prescribers(LastName, FirstName, Middle, DeaNumber, DeaActive, DeaExpirationDate, NpiNumber, Upin, LicenseState, LicenseNumber, FreeFormCredentials, JaltaLioId, JaltaLioIdOverride, PracticeId, DOB, Email, Credential, PracticeAddress, PracticePhone, PracticeFax, PracticeEmail, PracticeWebsite, PracticeCity, PracticeState, PracticeZip, ExpirationDate, Status, Disabled) values(?LastName, ?FirstName, ?Middle, ?DeaNumber, ?DeaActive, ?DeaExpirationDate, ?NpiNumber, ?Upin, ?LicenseState, ?LicenseNumber, ?FreeFormCredentials, ?JaltaLioId, ?JaltaLioIdOverride, ?PracticeId, ?DOB, ?Email, ?Credential, ?PracticeAddress, ?PracticePhone, ?PracticeFax, ?PracticeEmail, ?PracticeWebsite, ?PracticeCity, ?PracticeState, ?PracticeZip, ?ExpirationDate, ?Status, ?Disabled)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?LastName", prescriber.LastName },
                { "?FirstName", prescriber.FirstName },
                { "?Middle", prescriber.Middle },
                { "?DeaNumber", prescriber.DeaNumber },
                { "?DeaActive", prescriber.DeaActive },
                { "?DeaExpirationDate", prescriber.DeaExpirationDate },
                { "?NpiNumber", prescriber.NpiNumber },
                { "?Upin", prescriber.Upin },
                { "?LicenseState", prescriber.LicenseState },
                { "?LicenseNumber", prescriber.LicenseNumber },
                { "?FreeFormCredentials", prescriber.FreeFormCredentials },
                { "?JaltaLioId", prescriber.JaltaLioId },
                { "?JaltaLioIdOverride", prescriber.JaltaLioIdOverride },
                { "?PracticeId", prescriber.PracticeId },
                { "?DOB", prescriber.DOB },
                { "?Email", prescriber.Email },
                { "?Credential", prescriber.Credential },
                { "?PracticeAddress", prescriber.PracticeAddress },
                { "?PracticePhone", prescriber.PracticePhone },
                { "?PracticeFax", prescriber.PracticeFax },
                { "?PracticeEmail", prescriber.PracticeEmail },
                { "?PracticeWebsite", prescriber.PracticeWebsite },
                { "?PracticeCity", prescriber.PracticeCity },
                { "?PracticeState", prescriber.PracticeState },
                { "?PracticeZip", prescriber.PracticeZip },
                { "?ExpirationDate", prescriber.ExpirationDate },
                { "?Status", prescriber.Status },
                { "?Disabled", prescriber.Disabled }
            };
            prescriber.PrescriberId = Client.Execute(strScript, parameters);
        }

        /// <summary>
        /// Full refresh used by the non-validating path. IFNULL keeps the stored DeaNumber and
        /// LicenseNumber when the incoming value is null. Every other listed column, names and NPI
        /// included, is overwritten even with null. Status, ExpirationDate and Disabled are left
        /// alone.
        /// </summary>
        private void updateJaltaLioInfo154(Prescriber prescriber)
        {
            setCredentials(ref prescriber);

            string strScript = "UPDATE prescribeservice.prescribers SET LastName = ?LastName, FirstName = ?FirstName, Middle = ?Middle, DeaNumber = IFNULL(?DeaNumber, DeaNumber), DeaActive = ?DeaActive, NpiNumber = ?NpiNumber, LicenseNumber = IFNULL(?LicenseNumber, LicenseNumber), FreeFormCredentials = ?FreeFormCredentials, Credential = ?Credential, PracticeId = ?PracticeId, JaltaLioId = ?JaltaLioId  WHERE PrescriberId = ?PrescriberId";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                { "?LastName", prescriber.LastName },
                { "?FirstName", prescriber.FirstName },
                { "?Middle", prescriber.Middle },
                { "?DeaNumber", prescriber.DeaNumber },
                { "?DeaActive", prescriber.DeaActive },
                { "?NpiNumber", prescriber.NpiNumber },
                { "?LicenseNumber", prescriber.LicenseNumber },
                { "?FreeFormCredentials", prescriber.FreeFormCredentials },
                { "?Credential", prescriber.Credential },
                { "?PracticeId", prescriber.PracticeId },
                { "?JaltaLioId", prescriber.JaltaLioId },
                { "?PrescriberId", prescriber.PrescriberId }
            };
            Client.Execute(strScript, parameters);
        }

        /// <summary>
        /// Scoped to the practice: the same JaltaLioId in another practice belongs to a different
        /// prescriber row.
        /// </summary>
        private int getPrescriberIdByJaltaLioId(int nJaltaLioId, int nPracticeId)
        {
            string strScript = "SELECT PrescriberId FROM prescribeservice.prescribers WHERE JaltaLioId = ?JaltaLioId AND PracticeId = ?PracticeId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?JaltaLioId", nJaltaLioId },
                { "?PracticeId", nPracticeId }
            };
            return Client.GetValue<int>(strScript, parameters);
        }

        private int getPrescriberIdByNpi(string strNpiNumber, int nPracticeId)
        {
            // Restricted to JaltaLioId = 0, which pairs with getPrescriberId: only prescribers not
            // yet tied to a JaltaLio id can be matched by NPI.
            string strScript = "SELECT PrescriberId FROM prescribeservice.prescribers WHERE NpiNumber=?NpiNumber AND JaltaLioId = 0 AND PracticeId = ?PracticeId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?NpiNumber", strNpiNumber },
                { "?PracticeId", nPracticeId }
            };
            return Client.GetValue<int>(strScript, parameters);
        }

        /// <summary>
        /// Keeps Credential (a providercredentials id) and FreeFormCredentials (its initials) in
        /// step. Example: Credential 3 with empty text receives the initials stored for id 3;
        /// Credential 0 with text "MD" receives the id found by those initials. When both are
        /// already set, neither changes.
        /// </summary>
        private void setCredentials(ref Prescriber prescriber)
        {
            if (prescriber.Credential > 0)
            {
                if ((prescriber.FreeFormCredentials == null) || (prescriber.FreeFormCredentials == ""))
                {
                    prescriber.FreeFormCredentials = getInitialById(prescriber.Credential);
                }
            }

            if ((prescriber.FreeFormCredentials != null) && (prescriber.FreeFormCredentials.Length > 0))
            {
                if (prescriber.Credential == 0)
                {
                    // getByInitial returns an object even when no row matches, so the null check
                    // never filters. In that case the object's id is whatever ProviderCredential's
                    // constructor leaves.
                    ProviderCredential providerCredential = getByInitial(prescriber.FreeFormCredentials);
                    if (providerCredential != null)
                    {
                        prescriber.Credential = providerCredential.ProviderCredentialId;
                    }
                }
            }
        }

        /// <summary>
        /// Reads only the columns the row's table has, so it works on full database rows and on
        /// partial tables from callers alike. A missing string column becomes null, a missing int
        /// 0, a missing DeaExpirationDate the current time, and a missing Status enum value 0.
        /// PrescriberId, DeaActive, DeaExpirationDate, JaltaLioId and PracticeId are cast directly
        /// when present, so those columns must hold non-null values of exactly that type.
        /// </summary>
        private Prescriber mapToPrescriber(DataRow dataRow)
        {
            return new Prescriber
            {
                PrescriberId = columnExists(dataRow, "PrescriberId") ? (int)dataRow["PrescriberId"] : 0,
                LastName = columnExists(dataRow, "LastName") && !dataRow.IsNull("LastName") ? (string)dataRow["LastName"] : null,
                FirstName = columnExists(dataRow, "FirstName") && !dataRow.IsNull("FirstName") ? (string)dataRow["FirstName"] : null,
                Middle = columnExists(dataRow, "Middle") && !dataRow.IsNull("Middle") ? (string)dataRow["Middle"] : null,
                DeaNumber = columnExists(dataRow, "DeaNumber") && !dataRow.IsNull("DeaNumber") ? (string)dataRow["DeaNumber"] : null,
                DeaActive = columnExists(dataRow, "DeaActive") ? (bool)dataRow["DeaActive"] : false,
                DeaExpirationDate = columnExists(dataRow, "DeaExpirationDate") ? (DateTime)dataRow["DeaExpirationDate"] : DateTime.Now,
                NpiNumber = columnExists(dataRow, "NpiNumber") && !dataRow.IsNull("NpiNumber") ? (string)dataRow["NpiNumber"] : null,
                Upin = columnExists(dataRow, "Upin") && !dataRow.IsNull("Upin") ? (string)dataRow["Upin"] : null,
                LicenseState = columnExists(dataRow, "LicenseState") && !dataRow.IsNull("LicenseState") ? (string)dataRow["LicenseState"] : null,
                LicenseNumber = columnExists(dataRow, "LicenseNumber") && !dataRow.IsNull("LicenseNumber") ? (string)dataRow["LicenseNumber"] : null,
                FreeFormCredentials = columnExists(dataRow, "FreeFormCredentials") && !dataRow.IsNull("FreeFormCredentials") ? (string)dataRow["FreeFormCredentials"] : null,
                JaltaLioId = columnExists(dataRow, "JaltaLioId") ? (int)dataRow["JaltaLioId"] : 0,
                JaltaLioIdOverride = columnExists(dataRow, "JaltaLioIdOverride") && !dataRow.IsNull("JaltaLioIdOverride") ? (string)dataRow["JaltaLioIdOverride"] : null,
                PracticeId = columnExists(dataRow, "PracticeId") ? (int)dataRow["PracticeId"] : 0,
                Email = columnExists(dataRow, "Email") && !dataRow.IsNull("Email") ? (string)dataRow["Email"] : null,
                Credential = columnExists(dataRow, "Credential") && !dataRow.IsNull("Credential") ? Convert.ToInt32(dataRow["Credential"]) : 0,
                PracticeAddress = columnExists(dataRow, "PracticeAddress") && !dataRow.IsNull("PracticeAddress") ? (string)dataRow["PracticeAddress"] : null,
                PracticePhone = columnExists(dataRow, "PracticePhone") && !dataRow.IsNull("PracticePhone") ? (string)dataRow["PracticePhone"] : null,
                PracticeFax = columnExists(dataRow, "PracticeFax") && !dataRow.IsNull("PracticeFax") ? (string)dataRow["PracticeFax"] : null,
                PracticeEmail = columnExists(dataRow, "PracticeEmail") && !dataRow.IsNull("PracticeEmail") ? (string)dataRow["PracticeEmail"] : null,
                PracticeWebsite = columnExists(dataRow, "PracticeWebsite") && !dataRow.IsNull("PracticeWebsite") ? (string)dataRow["PracticeWebsite"] : null,
                PracticeCity = columnExists(dataRow, "PracticeCity") && !dataRow.IsNull("PracticeCity") ? (string)dataRow["PracticeCity"] : null,
                PracticeState = columnExists(dataRow, "PracticeState") && !dataRow.IsNull("PracticeState") ? (string)dataRow["PracticeState"] : null,
                PracticeZip = columnExists(dataRow, "PracticeZip") && !dataRow.IsNull("PracticeZip") ? (string)dataRow["PracticeZip"] : null,
                DOB = !columnExists(dataRow, "DOB") || dataRow.IsNull("DOB") ? null : Convert.ToDateTime(dataRow["DOB"]),
                ExpirationDate = !columnExists(dataRow, "ExpirationDate") || dataRow.IsNull("ExpirationDate") ? null : Convert.ToDateTime(dataRow["ExpirationDate"]),
                Status = (IdentityProofingStatus)(!columnExists(dataRow, "Status") ? 0 : Convert.ToInt32(dataRow["Status"])),
                Disabled = (columnExists(dataRow, "Disabled") && Convert.ToBoolean(dataRow["Disabled"]))
            };
        }

        /// <summary>
        /// Supplies the status text placed inside the registration messages. Any value without a
        /// case, for instance (IdentityProofingStatus)99, gives "Unknown".
        /// </summary>
        private static string getPrescriberStatusString(IdentityProofingStatus prescriberStatus)
        {
            string strPrescriberStatus;
            switch (prescriberStatus)
            {
                case IdentityProofingStatus.Empty:
                    strPrescriberStatus = "Empty";
                    break;
                case IdentityProofingStatus.Requested:
                    strPrescriberStatus = "Identity Proofing Requested";
                    break;
                case IdentityProofingStatus.Filled:
                    strPrescriberStatus = "Identity Proofing Filled";
                    break;
                case IdentityProofingStatus.Confirmed:
                    strPrescriberStatus = "Identity Proofing Confirmed";
                    break;
                case IdentityProofingStatus.Disabled:
                    strPrescriberStatus = "Disabled";
                    break;
                case IdentityProofingStatus.NotFound:
                    strPrescriberStatus = "NotFound";
                    break;
                case IdentityProofingStatus.Call:
                    strPrescriberStatus = "Call Prescriber for Identity Proofing";
                    break;
                default: // it should never happen
                    strPrescriberStatus = "Unknown";
                    break;
            }
            return strPrescriberStatus;
        }

        /// <summary>
        /// Reverse lookup from the override string to the numeric JaltaLioId, within the logged-in
        /// practice only.
        /// </summary>
        internal int GetPrescriberJaltaLioId(string jaltaLioIdOverride)
        {
            int nPracticeId = getPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            string strScript = "SELECT JaltaLioId FROM prescribeservice.prescribers WHERE JaltaLioIdOverride = ?JaltaLioIdOverride AND PracticeId = ?PracticeId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?JaltaLioIdOverride", jaltaLioIdOverride },
                { "?PracticeId", nPracticeId }
            };
            return Client.GetValue<int>(strScript, parameters);
        }

        /// <summary>
        /// Staff users and locations are keyed by (JaltaLioId, PracticeId) inside the logged-in
        /// practice. An update rewrites only the fields listed in its SQL. The JaltaLio override is
        /// set only on insert.
        /// </summary>
        private void addOrUpdateStaffUser(StaffUser staffUser)
        {
            // Both PracticeId and StaffUserId on the passed object are overwritten, so the caller
            // sees the stored id once this returns.
            staffUser.PracticeId = getPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            staffUser.StaffUserId = getStaffUserId(staffUser.JaltaLioId, staffUser.PracticeId);
            if (staffUser.StaffUserId > 0)
            {
                updateStaffUser(staffUser);
            }
            else
            {
                addStaffUser(staffUser);
            }
        }

        /// <summary>
        /// Keyed by (JaltaLioId, PracticeId). A result of 0 or less sends the caller to the insert.
        /// </summary>
        private int getStaffUserId(int nJaltaLioId, int nPracticeId)
        {
            string strScript = "SELECT StaffUserId FROM prescribeservice.staffusers WHERE JaltaLioId = ?JaltaLioId AND PracticeId = ?PracticeId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?JaltaLioId", nJaltaLioId },
                { "?PracticeId", nPracticeId }
            };
            return Client.GetValue<int>(strScript, parameters);
        }

        /// <summary>
        /// Only the two name columns change; JaltaLioIdOverride keeps the value it was inserted
        /// with.
        /// </summary>
        private void updateStaffUser(StaffUser staffUser)
        {
            string strScript = "UPDATE prescribeservice.StaffUsers SET LastName = ?LastName, FirstName = ?FirstName WHERE StaffUserId = ?StaffUserId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?LastName", staffUser.LastName },
                { "?FirstName", staffUser.FirstName },
                { "?StaffUserId", staffUser.StaffUserId }
            };
            Client.Execute(strScript, parameters);
        }

        /// <summary>
        /// The value from Client.Execute is stored as StaffUserId. addOrUpdateStaffUser relies on
        /// this so the object carries an id in both branches.
        /// </summary>
        private void addStaffUser(StaffUser staffUser)
        {
            string strScript = "INSERT INTO prescribeservice.StaffUsers(LastName, FirstName, JaltaLioId, JaltaLioIdOverride, PracticeId) values(?LastName, ?FirstName, ?JaltaLioId, ?JaltaLioIdOverride, ?PracticeId)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?LastName", staffUser.LastName },
                { "?FirstName", staffUser.FirstName },
                { "?JaltaLioId", staffUser.JaltaLioId },
                { "?JaltaLioIdOverride", staffUser.JaltaLioIdOverride },
                { "?PracticeId", staffUser.PracticeId }
            };
            staffUser.StaffUserId = Client.Execute(strScript, parameters);
        }

        /// <summary>
        /// Takes the practice id as an argument instead of resolving the logged-in practice, and
        /// returns null when no staff user matches.
        /// </summary>
        internal StaffUser GetStaffUser(int jaltaLioId, int practiceId)
        {
            StaffUser staffUser = null;

            string strScript = "SELECT StaffUserId, LastName, FirstName, JaltaLioId, JaltaLioIdOverride, PracticeId FROM prescribeservice.staffusers WHERE JaltaLioId = ?JaltaLioId AND PracticeId = ?PracticeId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?JaltaLioId", jaltaLioId },
                { "?PracticeId", practiceId }
            };

            DataRow dataRow = Client.GetDataRow(strScript, parameters);
            if (dataRow != null)
            {
                staffUser = mapToStaffUser(dataRow);
            }

            return staffUser;
        }

        /// <summary>
        /// Missing columns default to null or 0. StaffUserId, JaltaLioId and PracticeId are cast to
        /// int directly when present, so they must be non-null ints.
        /// </summary>
        private StaffUser mapToStaffUser(DataRow dataRow)
        {
            return new StaffUser
            {
                StaffUserId = columnExists(dataRow, "StaffUserId") ? (int)dataRow["StaffUserId"] : 0,
                LastName = columnExists(dataRow, "LastName") && !dataRow.IsNull("LastName") ? (string)dataRow["LastName"] : null,
                FirstName = columnExists(dataRow, "FirstName") && !dataRow.IsNull("FirstName") ? (string)dataRow["FirstName"] : null,
                JaltaLioId = columnExists(dataRow, "JaltaLioId") ? (int)dataRow["JaltaLioId"] : 0,
                JaltaLioIdOverride = columnExists(dataRow, "JaltaLioIdOverride") && !dataRow.IsNull("JaltaLioIdOverride") ? (string)dataRow["JaltaLioIdOverride"] : null,
                PracticeId = columnExists(dataRow, "PracticeId") ? (int)dataRow["PracticeId"] : 0
            };
        }

        /// <summary>
        /// Sets location.LocationId in both branches, and addOrUpdatePrescriberLocation reads it
        /// right after. PracticeId is overwritten with the logged-in practice, whatever the
        /// caller's table held.
        /// </summary>
        private void addOrUpdateLocation(Location location)
        {
            location.PracticeId = getPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            location.LocationId = getLocationId(location.JaltaLioId, location.PracticeId);
            if (location.LocationId > 0)
            {
                updateLocation(location);
            }
            else
            {
                addLocation(location);
            }
        }

        /// <summary>
        /// Keyed by (JaltaLioId, PracticeId) like staff users; 0 or less means no location yet.
        /// </summary>
        private int getLocationId(int nJaltaLioId, int nPracticeId)
        {
            string strScript = "SELECT LocationId FROM prescribeservice.locations WHERE JaltaLioId = ?JaltaLioId AND PracticeId = ?PracticeId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?JaltaLioId", nJaltaLioId },
                { "?PracticeId", nPracticeId }
            };
            return Client.GetValue<int>(strScript, parameters);
        }

        /// <summary>
        /// Rewrites the nine name, address and contact columns. JaltaLioId, JaltaLioIdOverride and
        /// PracticeId keep their inserted values.
        /// </summary>
        private void updateLocation(Location location)
        {
            string strScript = "UPDATE prescribeservice.locations SET Name = ?Name, Address = ?Address, City = ?City, State = ?State, Zip = ?Zip, Zip4 = ?Zip4, Country = ?Country, Phone = ?Phone, Fax = ?Fax WHERE LocationId = ?LocationId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?Name", location.Name },
                { "?Address", location.Address },
                { "?City", location.City },
                { "?State", location.State },
                { "?Zip", location.Zip },
                { "?Zip4", location.Zip4 },
                { "?Country", location.Country },
                { "?Phone", location.Phone },
                { "?Fax", location.Fax },
                { "?LocationId", location.LocationId },
            };
            Client.Execute(strScript, parameters);
        }

        /// <summary>
        /// The value returned by Client.Execute becomes LocationId, which the link insert then
        /// uses.
        /// </summary>
        private void addLocation(Location location)
        {
            string strScript = "INSERT INTO prescribeservice.locations(Name, Address, City, State, Zip, Zip4, Country, Phone, Fax, JaltaLioId, JaltaLioIdOverride, PracticeId) values(?Name, ?Address, ?City, ?State, ?Zip, ?Zip4, ?Country, ?Phone, ?Fax, ?JaltaLioId, ?JaltaLioIdOverride, ?PracticeId)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?Name", location.Name },
                { "?Address", location.Address },
                { "?City", location.City },
                { "?State", location.State },
                { "?Zip", location.Zip },
                { "?Zip4", location.Zip4 },
                { "?Country", location.Country },
                { "?Phone", location.Phone },
                { "?Fax", location.Fax },
                { "?JaltaLioId", location.JaltaLioId },
                { "?JaltaLioIdOverride", location.JaltaLioIdOverride },
                { "?PracticeId", location.PracticeId },
            };
            location.LocationId = Client.Execute(strScript, parameters);
        }

        /// <summary>
        /// Takes an explicit practice id and returns null when no location matches.
        /// </summary>
        internal Location GetLocation(int jaltaLioId, int practiceId)
        {
            Location location = null;

            string strScript = "SELECT LocationId, Name, Address, City, State, Zip, Zip4, Country, Phone, Fax, JaltaLioId, JaltaLioIdOverride, PracticeId FROM prescribeservice.locations WHERE JaltaLioId = ?JaltaLioId AND PracticeId = ?PracticeId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?JaltaLioId", jaltaLioId },
                { "?PracticeId", practiceId }
            };

            DataRow dataRow = Client.GetDataRow(strScript, parameters);
            if (dataRow != null)
            {
                location = mapToLocation(dataRow);
            }

            return location;
        }

        /// <summary>
        /// Same defaults as the other mappers: a missing string column gives null and a missing int
        /// 0. LocationId, JaltaLioId and PracticeId are cast to int directly when present.
        /// </summary>
        private Location mapToLocation(DataRow dataRow)
        {
            return new Location
            {
                LocationId = columnExists(dataRow, "LocationId") ? (int)dataRow["LocationId"] : 0,
                Name = columnExists(dataRow, "Name") && !dataRow.IsNull("Name") ? (string)dataRow["Name"] : null,
                Address = columnExists(dataRow, "Address") && !dataRow.IsNull("Address") ? (string)dataRow["Address"] : null,
                City = columnExists(dataRow, "City") && !dataRow.IsNull("City") ? (string)dataRow["City"] : null,
                State = columnExists(dataRow, "State") && !dataRow.IsNull("State") ? (string)dataRow["State"] : null,
                Zip = columnExists(dataRow, "Zip") && !dataRow.IsNull("Zip") ? (string)dataRow["Zip"] : null,
                Zip4 = columnExists(dataRow, "Zip4") && !dataRow.IsNull("Zip4") ? (string)dataRow["Zip4"] : null,
                Country = columnExists(dataRow, "Country") && !dataRow.IsNull("Country") ? (string)dataRow["Country"] : null,
                Phone = columnExists(dataRow, "Phone") && !dataRow.IsNull("Phone") ? (string)dataRow["Phone"] : null,
                Fax = columnExists(dataRow, "Fax") && !dataRow.IsNull("Fax") ? (string)dataRow["Fax"] : null,
                JaltaLioId = columnExists(dataRow, "JaltaLioId") ? (int)dataRow["JaltaLioId"] : 0,
                JaltaLioIdOverride = columnExists(dataRow, "JaltaLioIdOverride") && !dataRow.IsNull("JaltaLioIdOverride") ? (string)dataRow["JaltaLioIdOverride"] : null,
                PracticeId = columnExists(dataRow, "PracticeId") ? (int)dataRow["PracticeId"] : 0
            };
        }

        /// <summary>
        /// Exact name match inside the given practice. The query has no ORDER BY, so when two
        /// locations share a name, the query text does not decide which JaltaLioId comes back.
        /// </summary>
        internal int GetLocationJaltaLioIdByName(string strName, int practiceId)
        {
            string strScript = "SELECT JaltaLioId FROM prescribeservice.locations WHERE Name = ?Name AND PracticeId = ?PracticeId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?Name", strName },
                { "?PracticeId", practiceId }
            };
            return Client.GetValue<int>(strScript, parameters);
        }

        /// <summary>
        /// Reverse lookup from the override string to JaltaLioId within the logged-in practice, the
        /// location counterpart of GetPrescriberJaltaLioId.
        /// </summary>
        internal int GetLocationJaltaLioId(string strJaltaLioIdOverride)
        {
            int nPracticeId = getPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            string strScript = "SELECT JaltaLioId FROM prescribeservice.locations WHERE JaltaLioIdOverride = ?JaltaLioIdOverride AND PracticeId = ?PracticeId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?JaltaLioIdOverride", strJaltaLioIdOverride },
                { "?PracticeId", nPracticeId }
            };
            return Client.GetValue<int>(strScript, parameters);
        }

        /// <summary>
        /// Counts the networks that have no active registration for this link. The LEFT JOIN keeps
        /// every Networks row and attaches a PrescriberLocationNetworks row only when it belongs to
        /// this link and has RegistrationStatus 'A'. Unmatched rows have a NULL id and are counted.
        /// Example: three networks, two of them active for the link, gives 1, so the method returns
        /// true. The link and status filters must stay in the ON clause, because in WHERE they
        /// would drop the unmatched rows.
        /// </summary>
        private bool needPrescriberLocationNetworkRegistration(int nPrescriberLocationId)
        {
            string strScript = @" SELECT COUNT(*) 
                                    FROM prescribeservice.Networks 
	                                    LEFT JOIN prescribeservice.PrescriberLocationNetworks ON(Networks.NetworkId = PrescriberLocationNetworks.NetworkId 
		                                    AND PrescriberLocationNetworks.PrescriberLocationId = ?PrescriberLocationId
		                                    AND PrescriberLocationNetworks.RegistrationStatus = 'A')
		                            WHERE PrescriberLocationNetworks.PrescriberLocationNetworkId IS NULL;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PrescriberLocationId", nPrescriberLocationId }
            };
            return Client.GetValue<int>(strScript, parameters) > 0;
        }

        /// <summary>
        /// Keyed by (PrescriberLocationId, NetworkId), and the passed object gets its
        /// PrescriberLocationNetworkId in both branches. Storing RegistrationStatus 'A' here is
        /// what stops needPrescriberLocationNetworkRegistration from counting that network.
        /// </summary>
        internal void AddOrUpdatePrescriberLocationNetwork(PrescriberLocationNetwork prescriberLocationNetwork)
        {
            prescriberLocationNetwork.PrescriberLocationNetworkId = getPrescriberLocationNetworkId(prescriberLocationNetwork.PrescriberLocationId, prescriberLocationNetwork.NetworkId);
            if (prescriberLocationNetwork.PrescriberLocationNetworkId > 0)
            {
                updatePrescriberLocationNetwork(prescriberLocationNetwork);
            }
            else
            {
                addPrescriberLocationNetwork(prescriberLocationNetwork);
            }
        }

        private int getPrescriberLocationNetworkId(int nPrescriberLocationId, int nNetworkId)
        {
            string strScript = "SELECT PrescriberLocationNetworkId FROM prescribeservice.PrescriberLocationNetworks WHERE PrescriberLocationId = ?PrescriberLocationId AND NetworkId = ?NetworkId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PrescriberLocationId", nPrescriberLocationId },
                { "?NetworkId", nNetworkId }
            };
            return Client.GetValue<int>(strScript, parameters);
        }

        private void updatePrescriberLocationNetwork(PrescriberLocationNetwork prescriberLocationNetwork)
        {
            // Rewrites every column, the two key columns included. They receive the same values
            // the lookup just matched on, so the row stays under its key.
            string strScript = "UPDATE prescribeservice.prescriberlocationnetworks SET PrescriberLocationId = ?PrescriberLocationId, NetworkId = ?NetworkId, RegistrationStatus = ?RegistrationStatus, StartDateTime = ?StartDateTime, StopDateTime = ?StopDateTime WHERE PrescriberLocationNetworkId = ?PrescriberLocationNetworkId;";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PrescriberLocationId", prescriberLocationNetwork.PrescriberLocationId },
                { "?NetworkId", prescriberLocationNetwork.NetworkId },
                { "?RegistrationStatus", prescriberLocationNetwork.RegistrationStatus },
                { "?StartDateTime", prescriberLocationNetwork.StartDateTime },
                { "?StopDateTime", prescriberLocationNetwork.StopDateTime },
                { "?PrescriberLocationNetworkId", prescriberLocationNetwork.PrescriberLocationNetworkId }
            };
            Client.Execute(strScript, parameters);
        }

        private void addPrescriberLocationNetwork(PrescriberLocationNetwork prescriberLocationNetwork)
        {
            string strScript = "INSERT INTO prescribeservice.PrescriberLocationNetworks(PrescriberLocationId, NetworkId, RegistrationStatus, StartDateTime, StopDateTime) values(?PrescriberLocationId, ?NetworkId, ?RegistrationStatus, ?StartDateTime, ?StopDateTime)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PrescriberLocationId", prescriberLocationNetwork.PrescriberLocationId },
                { "?NetworkId", prescriberLocationNetwork.NetworkId },
                { "?RegistrationStatus", prescriberLocationNetwork.RegistrationStatus },
                { "?StartDateTime", prescriberLocationNetwork.StartDateTime },
                { "?StopDateTime", prescriberLocationNetwork.StopDateTime }
            };
            // The value from Client.Execute becomes PrescriberLocationNetworkId, so callers see an
            // id after either branch.
            prescriberLocationNetwork.PrescriberLocationNetworkId = Client.Execute(strScript, parameters);
        }

        private void addPrescriberLicense(PrescriberLicense prescriberLicense)
        {
            // One row per license number. The value from Client.Execute is kept as the license
            // record's Id.
            string strScript = "INSERT INTO prescribeservice.prescriberlicenses(PrescriberId, License) values(?PrescriberId, ?License)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PrescriberId", prescriberLicense.PrescriberId },
                { "?License", prescriberLicense.License }
            };
            prescriberLicense.Id = Client.Execute(strScript, parameters);
        }

        /// <summary>
        /// Copies every current license row of the prescriber into the change table under the given
        /// change id, in one INSERT ... SELECT. A prescriber with no licenses gets no rows.
        /// </summary>
        private void addPrescriberLicensesChanges(int PrescriberId, int PrescriberChangeId)
        {
            string strScript = @"INSERT INTO prescribeservice.prescriberlicenseschanges (PrescriberChangesId, PrescriberId, License)
                                    SELECT ?PrescriberChangesId, PrescriberId, License FROM prescribeservice.prescriberlicenses p where prescriberid = ?PrescriberId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PrescriberId", PrescriberId },
                { "?PrescriberChangesId", PrescriberChangeId }
            };
            Client.Execute(strScript, parameters);
        }

        /// <summary>
        /// The prescriber row has to be snapshotted first, because its return value is the change
        /// id that the board certification and license copies are tagged with.
        /// </summary>
        private void addPrescribersChanges( Prescriber prescriber)
        {
            int nPrescriberChangeId = addPrescriberChanges(prescriber);
            addPrescriberBoardCertificationsChanges(prescriber.PrescriberId, nPrescriberChangeId);
            addPrescriberLicensesChanges(prescriber.PrescriberId, nPrescriberChangeId);
        }
        private int addPrescriberChanges(Prescriber prescriber)
        {
            // Same columns as addPrescriber plus PrescriberId, User and CreateDate.
            // updateAndValidatePrescriber sets CreateDate just before the insert that precedes
            // this snapshot.
            string strScript = "INSERT INTO prescribeservice.prescriberschanges(PrescriberId,LastName, FirstName, Middle, DeaNumber, DeaActive, DeaExpirationDate, NpiNumber, Upin, LicenseState, LicenseNumber, FreeFormCredentials, JaltaLioId, JaltaLioIdOverride, PracticeId, DOB, Email, Credential, PracticeAddress, PracticePhone, PracticeFax, PracticeEmail, PracticeWebsite, PracticeCity, PracticeState, PracticeZip, ExpirationDate, Status, Disabled, User, CreateDate) values(?PrescriberId, ?LastName, ?FirstName, ?Middle, ?DeaNumber, ?DeaActive, ?DeaExpirationDate, ?NpiNumber, ?Upin, ?LicenseState, ?LicenseNumber, ?FreeFormCredentials, ?JaltaLioId, ?JaltaLioIdOverride, ?PracticeId, ?DOB, ?Email, ?Credential, ?PracticeAddress, ?PracticePhone, ?PracticeFax, ?PracticeEmail, ?PracticeWebsite, ?PracticeCity, ?PracticeState, ?PracticeZip, ?ExpirationDate, ?Status, ?Disabled, ?User, ?CreateDate)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PrescriberId", prescriber.PrescriberId },
                { "?LastName", prescriber.LastName },
                { "?FirstName", prescriber.FirstName },
                { "?Middle", prescriber.Middle },
                { "?DeaNumber", prescriber.DeaNumber },
                { "?DeaActive", prescriber.DeaActive },
                { "?DeaExpirationDate", prescriber.DeaExpirationDate },
                { "?NpiNumber", prescriber.NpiNumber },
                { "?Upin", prescriber.Upin },
                { "?LicenseState", prescriber.LicenseState },
                { "?LicenseNumber", prescriber.LicenseNumber },
                { "?FreeFormCredentials", prescriber.FreeFormCredentials },
                { "?JaltaLioId", prescriber.JaltaLioId },
                { "?JaltaLioIdOverride", prescriber.JaltaLioIdOverride },
                { "?PracticeId", prescriber.PracticeId },
                { "?DOB", prescriber.DOB },
                { "?Email", prescriber.Email },
                { "?Credential", prescriber.Credential },
                { "?PracticeAddress", prescriber.PracticeAddress },
                { "?PracticePhone", prescriber.PracticePhone },
                { "?PracticeFax", prescriber.PracticeFax },
                { "?PracticeEmail", prescriber.PracticeEmail },
                { "?PracticeWebsite", prescriber.PracticeWebsite },
                { "?PracticeCity", prescriber.PracticeCity },
                { "?PracticeState", prescriber.PracticeState },
                { "?PracticeZip", prescriber.PracticeZip },
                { "?ExpirationDate", prescriber.ExpirationDate },
                { "?Status", prescriber.Status },
                { "?Disabled", prescriber.Disabled },
                { "?User", prescriber.User },
                { "?CreateDate", prescriber.CreateDate }
            };
            // The value returned by Client.Execute is used as the change id by
            // addPrescribersChanges.
            return Client.Execute(strScript, parameters);
        }
        /// <summary>
        /// Returns the initials for one provider credential id. setCredentials uses them to fill an
        /// empty FreeFormCredentials.
        /// </summary>
        private string getInitialById(int nProviderCredentialId)
        {
            string strScript = "SELECT initials FROM prescribeservice.providercredentials WHERE providerCredentialId = ?ProviderCredentialId ORDER BY Initials";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?ProviderCredentialId", nProviderCredentialId }
            };
            return Client.GetValue<string>(strScript, parameters);
        }

        private ProviderCredential getByInitial(string initial)
        {
            ProviderCredential providerCredential = new ProviderCredential();
            // The description column is built as "initials - description" by CONCAT. Only the
            // single row that GetDataRow returns is read.
            string strScript = "SELECT providerCredentialId, CONCAT(initials, ' - ', description) AS description  FROM prescribeservice.providercredentials WHERE initials = ?initials";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?initials", initial } 
            };
            DataRow dataRow = Client.GetDataRow(strScript, parameters);
            if (dataRow != null)
            {
                providerCredential.ProviderCredentialId = Convert.ToInt32(dataRow["providerCredentialId"]);
                providerCredential.Description = dataRow.IsNull("description") ? null : System.Convert.ToString(dataRow["description"]);
            }

            return providerCredential;
        }


        /// <summary>
        /// Returns null when no practice has this membership user name; otherwise mapToPractice
        /// reads the row.
        /// </summary>
        internal Practice GetLoggedPracticeByMembershipUsername(string membershipUsername)
        {
            Practice practice = null;

            string strScript = "SELECT PracticeId, Name, MembershipUserName, NewCropAccountName, NewCropAccountId, NewCropSiteId, Disabled, Address, Apt, City, State, Zip, Zip4, Country, Phone, Fax, NewCropLicensing FROM prescribeservice.practices WHERE MembershipUserName = ?MembershipUserName";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?MembershipUserName", membershipUsername }
            };
            DataRow dataRow = Client.GetDataRow(strScript, parameters);
            if (dataRow != null)
            {
                practice = mapToPractice(dataRow);
            }

            return practice;
        }

        /// <summary>
        /// Keyed by membership user name rather than PracticeId. GetPracticeDrugDBType reads this
        /// column, and only "F" switches the practice's drug and allergy queries to the FDB tables.
        /// </summary>
        public void UpdatePracticeNewCropDBType(string strNewCropDBType)
        {
            string strScript = @"UPDATE prescribeservice.practices SET NewCropDBType = ?NewCropDBType WHERE MembershipUserName = ?MembershipUserName";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?NewCropDBType", strNewCropDBType },
                { "?MembershipUserName", Client.LoggedPracticeMembershipUserName }
            };

            Client.Execute(strScript, parameters);
        }

        /// <summary>
        /// The first seven fields are cast directly, so those columns must be non-null with
        /// matching types; the address fields accept null. The query selects MembershipUserName
        /// while this reads "MembershipUsername", and DataRow column lookup by name falls back to a
        /// case-insensitive match, so the read still finds the column.
        /// </summary>
        private Practice mapToPractice(DataRow dataRow)
        {
            return new Practice
            {
                PracticeId = (int)dataRow["PracticeId"],
                Name = (string)dataRow["Name"],
                MembershipUsername = (string)dataRow["MembershipUsername"],
                NewCropAccountName = (string)dataRow["NewCropAccountName"],
                NewCropAccountId = (string)dataRow["NewCropAccountId"],
                NewCropSiteId = (string)dataRow["NewCropSiteId"],
                NewCropLicensing = (int)dataRow["NewCropLicensing"],
                Address = dataRow.IsNull("Address") ? null : (string)dataRow["Address"],
                Apt = dataRow.IsNull("Apt") ? null : (string)dataRow["Apt"],
                City = dataRow.IsNull("City") ? null : (string)dataRow["City"],
                State = dataRow.IsNull("State") ? null : (string)dataRow["State"],
                Zip = dataRow.IsNull("Zip") ? null : (string)dataRow["Zip"],
                Zip4 = dataRow.IsNull("Zip4") ? null : (string)dataRow["Zip4"],
                Country = dataRow.IsNull("Country") ? null : (string)dataRow["Country"],
                Phone = dataRow.IsNull("Phone") ? null : (string)dataRow["Phone"],
                Fax = dataRow.IsNull("Fax") ? null : (string)dataRow["Fax"]
            };
        }

        internal int AddNewCropScriptLog(int nPracticeId, int nPrescriberId, int nLocationId, string strScript)
        {
            // EntryDate comes from the database's NOW(), not from the application clock.
            string strInsertScript = "INSERT INTO prescribeservice.newcropscriptslog(EntryDate, PracticeId, PrescriberId, LocationId, Script) values(NOW(), ?PracticeId, ?PrescriberId, ?LocationId, ?Script)";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PracticeId", nPracticeId },
                { "?PrescriberId", nPrescriberId },
                { "?LocationId", nLocationId },
                { "?Script", strScript }
            };
            // The returned value is the id that UpdateNewCropScriptLog expects, so a log entry is
            // added first and then marked with that id when an error occurs.
            return Client.Execute(strInsertScript, parameters);
        }

        /// <summary>
        /// Always sets Error to true. This method only records a failure on an entry that
        /// AddNewCropScriptLog created.
        /// </summary>
        internal void UpdateNewCropScriptLog(int id, string errorMessage, string errorException)
        {
            string strInsertScript = "UPDATE prescribeservice.newcropscriptslog SET Error = ?Error, ErrorMessage = ?ErrorMessage, ErrorException = ?ErrorException WHERE Id = ?Id";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?Error", true },
                { "?ErrorMessage", errorMessage },
                { "?ErrorException", errorException },
                { "?Id", id }
            };
            Client.Execute(strInsertScript, parameters);
        }

        private void addPrescriberBoardCertificationsChanges(int PrescriberId, int PrescriberChangeId)
        {
            // Copies the prescriber's current board certification rows under the change id, in the
            // same INSERT ... SELECT shape as the license copy.
            string strScript = @"INSERT INTO prescribeservice.prescriberboardcertificationschanges (PrescriberChangesId, PrescriberId, BoardCertificationId)
                                    SELECT ?PrescriberChangesId, PrescriberId, BoardCertificationId FROM prescribeservice.prescriberboardcertifications p where prescriberid = ?PrescriberId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?PrescriberId", PrescriberId },
                { "?PrescriberChangesId", PrescriberChangeId }
            };
            Client.Execute(strScript, parameters);
        }

        private Medication[] getMedications(string strName, bool bNameStartsWith, string strRoute, string strDosage, string strStatus, string strOrderBy, int nPage)
        {
            // Two result sets joined by UNION ALL. The first returns full medication rows. The
            // second returns one DISTINCT row per (DrugName, GenericName) pair with DrugName
            // copied into DrugInfo and GenericDrugNameOverride and every other column NULL.
            // MapToMedication turns the NULL DrugID of those rows into 0, which marks them as
            // name-level entries. Both parts count toward the 25-row page.
            string strScript = @"
                SELECT 
                    DrugID, DrugSubID1, DrugNameID, DrugName, DrugNameActive, DrugRouteID, DrugDosageFormID, 
                    Strength, StrengthUOM, Route, DosageForm, GenericName, DosageFormOverride, DeaClassCode, 
                    DeaClassDescription, DeaMultiSourceCode, DeaMultiSourceDescription, DeaGenericNamedCode, 
                    DeaGenericNamedDescription, DeaLegendCode, DeaLegendDescription, GenericDeaGenericNamedCode, 
                    TheraputicCategory, DrugInfo, GenericDrugNameOverride, FormularyDrugID, Manufacturer, Status, 
                    TouchDate, DrugTypeID, NDC
                FROM prescribeservice.medications
                WHERE 1=1 
                    
                UNION ALL
                    
                SELECT DISTINCT
                    NULL, NULL, NULL, DrugName, NULL, NULL, NULL, 
                    NULL, NULL, NULL, NULL, GenericName, NULL, NULL, 
                    NULL, NULL, NULL, NULL, 
                    NULL, NULL, NULL, NULL, 
                    NULL, DrugName, DrugName, NULL, NULL, NULL, 
                    NULL, NULL, NULL
                FROM prescribeservice.medications
                WHERE 1=1 

                ORDER BY ?orderBy
                LIMIT ?pageStart, ?pageSize
                ";

            // string.Replace swaps every "WHERE", so each filter lands in both halves of the
            // UNION. Each later filter is put in front of the earlier ones. Example with name and
            // route: "WHERE (DrugName LIKE ?name ...) AND 1=1" becomes "WHERE Route LIKE ?route
            // AND (DrugName LIKE ?name ...) AND 1=1". The "1=1" keeps the clause valid when no
            // filter is added.
            if (!string.IsNullOrEmpty(strName))
            {
                strScript = strScript.Replace("WHERE", "WHERE (DrugName LIKE ?name OR GenericName LIKE ?name OR DrugInfo LIKE ?name OR GenericDrugNameOverride LIKE ?name) AND");
            }
            if (!string.IsNullOrEmpty(strRoute))
            {
                strScript = strScript.Replace("WHERE", "WHERE Route LIKE ?route AND");
            }
            if (!string.IsNullOrEmpty(strDosage))
            {
                strScript = strScript.Replace("WHERE", "WHERE DosageForm LIKE ?dosage AND");
            }
            if (!string.IsNullOrEmpty(strStatus))
            {
                // The status filter applies to the source rows of both halves; the name-level rows
                // themselves carry a NULL Status.
                strScript = strScript.Replace("WHERE", "WHERE Status = ?status AND");
            }
            // ORDER BY cannot take a bound column name, so the text is spliced into the SQL.
            // isSafeOrderBy accepts only identifiers with an optional ASC or DESC, and anything it
            // rejects, or an empty value, falls back to DrugInfo.
            if (string.IsNullOrEmpty(strOrderBy) || !isSafeOrderBy(strOrderBy))
            {
                strOrderBy = "DrugInfo";
            }
            strScript = strScript.Replace("?orderBy", strOrderBy);

            // Every parameter is supplied even when its filter was not added. bNameStartsWith
            // chooses a prefix pattern ("amox%") over a contains pattern ("%amox%"). Page 0 starts
            // at row 0, and page 3 starts at row 75.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?name", bNameStartsWith ? (strName + "%"): ("%" + strName + "%") },
                { "?route", "%" + strRoute + "%" },
                { "?dosage", "%" + strDosage + "%" },
                { "?status", strStatus },
                { "?pageStart", nPage * 25 },
                { "?pageSize", 25 }
            };

            DataTable dataTable = Client.GetDataTable(strScript, parameters);
            return MapToMedications(dataTable);
        }

        /// <summary>
        /// Name lookup that returns only DrugID and DrugInfo. As in getMedications, the second half
        /// of the UNION adds one DISTINCT name-only row per drug name with a NULL DrugID, which
        /// maps to 0.
        /// </summary>
        private MedicationInfo[] getMedicationsInfo(string strName, string strStatus, int nPageSize)
        {
            DrugDatabaseType drugDatabaseType = GetPracticeDrugDBType();
            string strScript = "";
            // FDB aliases MEDID and MED_NAME to the names MapToMedicationInfo reads.
            if(drugDatabaseType == DrugDatabaseType.FDB)
            {
                strScript = @"
                SELECT 
                    MEDID AS DrugID, DrugInfo, DrugTypeID
                FROM medicationsfdb
                WHERE 1=1 
                    
                UNION ALL
                    
                SELECT DISTINCT
                    NULL, MED_NAME AS DrugInfo, '' as DrugTypeID
                FROM medicationsfdb
                WHERE 2=2 

                ORDER BY DrugInfo
                LIMIT ?pageSize
                ";
            }
            else
            {
                strScript = @"
                SELECT 
                    DrugID, DrugInfo, DrugTypeID
                FROM prescribeservice.medications
                WHERE 1=1 
                    
                UNION ALL
                    
                SELECT DISTINCT
                    NULL, DrugName AS DrugInfo, '' AS DrugTypeID
                FROM prescribeservice.medications
                WHERE 2=2 

                ORDER BY DrugInfo
                LIMIT ?pageSize
                ";
            }

            // This replacement targets only "WHERE 1=1", the first half, matching DrugInfo. The
            // next one targets only "WHERE 2=2", the second half. Different markers let the two
            // halves use different columns for the same ?name pattern.
            if (!string.IsNullOrEmpty(strName))
            {
                strScript = strScript.Replace("WHERE 1=1", "WHERE DrugInfo LIKE ?name AND 1=1");
            }

            if (!string.IsNullOrEmpty(strName))
            {
                strScript = strScript.Replace("WHERE 2=2", "WHERE DrugName LIKE ?name AND 2=2");
            }

            // The status filter replaces every "WHERE", so it reaches both halves, and it runs
            // after the name filters so they are not disturbed.
            if (!string.IsNullOrEmpty(strStatus))
            {
                strScript = strScript.Replace("WHERE", "WHERE Status = ?status AND");
            }

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?name", strName + "%" },
                { "?status", strStatus },
                { "?pageSize", nPageSize }
            };

            DataTable dataTable = Client.GetDataTable(strScript, parameters);
            return MapToMedicationsInfo(dataTable);
        }

        /// <summary>
        /// One Medication per row, in row order. An empty table gives an empty array.
        /// </summary>
        private Medication[] MapToMedications(DataTable dataTable)
        {
            List<Medication> medications = new List<Medication>();

            foreach (DataRow dataRow in dataTable.Rows)
            {
                Medication medication = MapToMedication(dataRow);
                medications.Add(medication);
            }

            return medications.ToArray();
        }

        /// <summary>
        /// Columns are read without columnExists, so the table must carry all of these names; both
        /// medication query shapes provide them. Each non-null value must already have the type of
        /// its cast, and a NULL DrugID becomes 0, which is how the name-level rows from the
        /// searches appear.
        /// </summary>
        private Medication MapToMedication(DataRow dataRow)
        {
            return new Medication
            {
                DrugID = dataRow.IsNull("DrugID") ? 0 : (int)dataRow["DrugID"],
                DrugSubID1 = dataRow.IsNull("DrugSubID1") ? null : (int?)dataRow["DrugSubID1"],
                DrugNameID = dataRow.IsNull("DrugNameID") ? null : (int?)dataRow["DrugNameID"],
                DrugName = dataRow.IsNull("DrugName") ? null : (string)dataRow["DrugName"],
                DrugNameActive = dataRow.IsNull("DrugNameActive") ? null : (string)dataRow["DrugNameActive"],
                DrugRouteID = dataRow.IsNull("DrugRouteID") ? null : (int?)dataRow["DrugRouteID"],
                DrugDosageFormID = dataRow.IsNull("DrugDosageFormID") ? null : (int?)dataRow["DrugDosageFormID"],
                Strength = dataRow.IsNull("Strength") ? null : (string)dataRow["Strength"],
                StrengthUOM = dataRow.IsNull("StrengthUOM") ? null : (string)dataRow["StrengthUOM"],
                Route = dataRow.IsNull("Route") ? null : (string)dataRow["Route"],
                DosageForm = dataRow.IsNull("DosageForm") ? null : (string)dataRow["DosageForm"],
                GenericName = dataRow.IsNull("GenericName") ? null : (string)dataRow["GenericName"],
                DosageFormOverride = dataRow.IsNull("DosageFormOverride") ? null : (string)dataRow["DosageFormOverride"],
                DeaClassCode = dataRow.IsNull("DeaClassCode") ? null : (string)dataRow["DeaClassCode"],
                DeaClassDescription = dataRow.IsNull("DeaClassDescription") ? null : (string)dataRow["DeaClassDescription"],
                DeaMultiSourceCode = dataRow.IsNull("DeaMultiSourceCode") ? null : (string)dataRow["DeaMultiSourceCode"],
                DeaMultiSourceDescription = dataRow.IsNull("DeaMultiSourceDescription") ? null : (string)dataRow["DeaMultiSourceDescription"],
                DeaGenericNamedCode = dataRow.IsNull("DeaGenericNamedCode") ? null : (string)dataRow["DeaGenericNamedCode"],
                DeaGenericNamedDescription = dataRow.IsNull("DeaGenericNamedDescription") ? null : (string)dataRow["DeaGenericNamedDescription"],
                DeaLegendCode = dataRow.IsNull("DeaLegendCode") ? null : (string)dataRow["DeaLegendCode"],
                DeaLegendDescription = dataRow.IsNull("DeaLegendDescription") ? null : (string)dataRow["DeaLegendDescription"],
                GenericDeaGenericNamedCode = dataRow.IsNull("GenericDeaGenericNamedCode") ? null : (string)dataRow["GenericDeaGenericNamedCode"],
                TheraputicCategory = dataRow.IsNull("TheraputicCategory") ? null : (string)dataRow["TheraputicCategory"],
                DrugInfo = dataRow.IsNull("DrugInfo") ? null : (string)dataRow["DrugInfo"],
                GenericDrugNameOverride = dataRow.IsNull("GenericDrugNameOverride") ? null : (string)dataRow["GenericDrugNameOverride"],
                FormularyDrugID = dataRow.IsNull("FormularyDrugID") ? null : (int?)dataRow["FormularyDrugID"],
                Manufacturer = dataRow.IsNull("Manufacturer") ? null : (string)dataRow["Manufacturer"],
                Status = dataRow.IsNull("Status") ? null : (string)dataRow["Status"],
                TouchDate = dataRow.IsNull("TouchDate") ? null : (string)dataRow["TouchDate"],
                DrugTypeID = dataRow.IsNull("DrugTypeID") ? null : (string)dataRow["DrugTypeID"],
                NDC = dataRow.IsNull("NDC") ? null : (string)dataRow["NDC"]
            };
        }

        /// <summary>
        /// One MedicationInfo per row of the getMedicationsInfo result.
        /// </summary>
        private MedicationInfo[] MapToMedicationsInfo(DataTable dataTable)
        {
            List<MedicationInfo> medications = new List<MedicationInfo>();

            foreach (DataRow dataRow in dataTable.Rows)
            {
                MedicationInfo medication = MapToMedicationInfo(dataRow);
                medications.Add(medication);
            }

            return medications.ToArray();
        }

        /// <summary>
        /// Only DrugID (NULL becomes 0) and DrugInfo are copied.
        /// </summary>
        private MedicationInfo MapToMedicationInfo(DataRow dataRow)
        {
            return new MedicationInfo
            {
                DrugID = dataRow.IsNull("DrugID") ? 0 : (int)dataRow["DrugID"],
                DrugInfo = dataRow.IsNull("DrugInfo") ? null : (string)dataRow["DrugInfo"]
            };
        }

        /// <summary>
        /// Mirror of getMedications over prescribeservice.medicationsfdb. FDB columns are aliased
        /// to the default names so MapToMedication and the DrugInfo fallback sort work unchanged.
        /// The filters use the FDB source columns (MED_NAME, MED_ROUTE_DESC, MED_DOSAGE_FORM_DESC,
        /// GenericDrugName), because aliases cannot appear in a WHERE clause.
        /// </summary>
        private Medication[] getMedicationsFDB(string strName, bool bNameStartsWith, string strRoute, string strDosage, string strStatus, string strOrderBy, int nPage)
        {
            string strScript = @"
                SELECT 
                    MEDID AS DrugID, GCN_SEQNO AS DrugSubID1, MED_NAME_ID AS DrugNameID, MED_NAME AS DrugName, '' AS DrugNameActive,
                    ROUTED_MED_ID AS DrugRouteID, ROUTED_DOSAGE_FORM_MED_ID AS DrugDosageFormID,
                    MED_STRENGTH AS Strength, MED_STRENGTH_UOM AS StrengthUOM, MED_ROUTE_DESC AS Route, MED_DOSAGE_FORM_DESC AS DosageForm,
                    GenericDrugName AS GenericName, DosageFormOverride, MED_REF_DEA_CD AS DeaClassCode,
                    MED_REF_DEA_CD_DESC AS DeaClassDescription, MED_REF_MULTI_SOURCE_CD AS DeaMultiSourceCode,
                    MED_REF_MULTI_SOURCE_CD_DESC AS DeaMultiSourceDescription, MED_REF_GEN_DRUG_NAME_CD AS DeaGenericNamedCode,
                    MED_REF_GEN_DRUG_NAME_CD_DESC AS DeaGenericNamedDescription, MED_REF_FED_LEGEND_IND AS DeaLegendCode,
                    MED_REF_FED_LEGEND_IND_DESC AS DeaLegendDescription, '' AS GenericDeaGenericNamedCode,
                    '' AS TheraputicCategory, DrugInfo, GenericDrugNameOverride, FormularyDrugID, Manufacturer, Status,
                    TouchDate, DrugTypeID, '' AS NDC
                FROM prescribeservice.medicationsfdb
                WHERE 1=1 
                    
                UNION ALL
                    
                SELECT DISTINCT
                    NULL, NULL, NULL, MED_NAME AS DrugName, NULL, NULL, NULL, 
                    NULL, NULL, NULL, NULL, GenericDrugName AS GenericName, NULL, NULL, 
                    NULL, NULL, NULL, NULL, 
                    NULL, NULL, NULL, NULL, 
                    NULL, MED_NAME AS DrugName, MED_NAME AS DrugName, NULL, NULL, NULL, 
                    NULL, NULL, NULL
                FROM prescribeservice.medicationsfdb
                WHERE 1=1 

                ORDER BY ?orderBy
                LIMIT ?pageStart, ?pageSize
                ";

            // Same string.Replace scheme as getMedications: each filter reaches both halves of the
            // UNION and is put in front of the filters added before it.
            if (!string.IsNullOrEmpty(strName))
            {
                strScript = strScript.Replace("WHERE", "WHERE (MED_NAME LIKE ?name OR GenericDrugName LIKE ?name OR DrugInfo LIKE ?name OR GenericDrugNameOverride LIKE ?name) AND");
            }
            if (!string.IsNullOrEmpty(strRoute))
            {
                strScript = strScript.Replace("WHERE", "WHERE MED_ROUTE_DESC LIKE ?route AND");
            }
            if (!string.IsNullOrEmpty(strDosage))
            {
                strScript = strScript.Replace("WHERE", "WHERE MED_DOSAGE_FORM_DESC LIKE ?dosage AND");
            }
            if (!string.IsNullOrEmpty(strStatus))
            {
                strScript = strScript.Replace("WHERE", "WHERE Status = ?status AND");
            }
            // Unvalidated or empty sort text falls back to DrugInfo, just as in getMedications.
            if (string.IsNullOrEmpty(strOrderBy) || !isSafeOrderBy(strOrderBy))
            {
                strOrderBy = "DrugInfo";
            }
            strScript = strScript.Replace("?orderBy", strOrderBy);

            // The parameters, patterns and paging match getMedications, 25 rows per page starting
            // at nPage * 25.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?name", bNameStartsWith ? (strName + "%"): ("%" + strName + "%") },
                { "?route", "%" + strRoute + "%" },
                { "?dosage", "%" + strDosage + "%" },
                { "?status", strStatus },
                { "?pageStart", nPage * 25 },
                { "?pageSize", 25 }
            };

            DataTable dataTable = Client.GetDataTable(strScript, parameters);
            return MapToMedications(dataTable);
        }

        private Pharmacy[] getPharmacies(string strStatus, string strNCPDP, string strStoreName, string strAddress1, string strAddress2, string strTelephone, string strFax, string strCity, string strZip, string strStateAbbr, int? nTypeID, int? nDetailTypeID, string strOrderBy, int nPage)
        {
            // There is a single SELECT, so each Replace below has exactly one "WHERE" to extend.
            string strScript = @"
                SELECT 
                    PharmacyGuid, Pharmacy_ID, Pharmacy_Status, Pharmacy_NCPDP, Pharmacy_Store, Pharmacy_StoreName, Pharmacy_Address1, Pharmacy_Address2, 
                    Pharmacy_Telephone1, Pharmacy_Telephone2, Pharmacy_Fax, Pharmacy_PhoneAlt1, Pharmacy_PhoneAlt2, Pharmacy_PhoneAlt3, Pharmacy_PhoneAlt4, Pharmacy_PhoneAlt5, 
                    Pharmacy_City, Pharmacy_StateID, Pharmacy_Zip, Pharmacy_TouchDate, Pharmacy_StateAbbr, Pharmacy_TypeID, Pharmacy_DetailTypeID 
                FROM prescribeservice.pharmacies
                WHERE 1=1 
                ORDER BY ?orderBy
                LIMIT ?pageStart, ?pageSize
                ";

            // The status and state abbreviation filters compare exactly; the text filters below
            // use prefix LIKE, so a zip of "941" matches "94103".
            if (!string.IsNullOrEmpty(strStatus))
            {
                strScript = strScript.Replace("WHERE", "WHERE Pharmacy_Status = ?status AND");
            }
            if (!string.IsNullOrEmpty(strNCPDP))
            {
                strScript = strScript.Replace("WHERE", "WHERE Pharmacy_NCPDP LIKE ?NCPDP AND");
            }
            if (!string.IsNullOrEmpty(strStoreName))
            {
                strScript = strScript.Replace("WHERE", "WHERE Pharmacy_StoreName LIKE ?storeName AND");
            }
            if (!string.IsNullOrEmpty(strAddress1))
            {
                strScript = strScript.Replace("WHERE", "WHERE Pharmacy_Address1 LIKE ?address1 AND");
            }
            if (!string.IsNullOrEmpty(strAddress2))
            {
                strScript = strScript.Replace("WHERE", "WHERE Pharmacy_Address2 LIKE ?address2 AND");
            }
            // One telephone value is matched as a prefix against both phone columns.
            if (!string.IsNullOrEmpty(strTelephone))
            {
                strScript = strScript.Replace("WHERE", "WHERE (Pharmacy_Telephone1 LIKE ?telephone OR Pharmacy_Telephone2 LIKE ?telephone) AND");
            }
            if (!string.IsNullOrEmpty(strFax))
            {
                strScript = strScript.Replace("WHERE", "WHERE Pharmacy_Fax LIKE ?fax AND");
            }
            if (!string.IsNullOrEmpty(strCity))
            {
                strScript = strScript.Replace("WHERE", "WHERE Pharmacy_City LIKE ?city AND");
            }
            if (!string.IsNullOrEmpty(strZip))
            {
                strScript = strScript.Replace("WHERE", "WHERE Pharmacy_Zip LIKE ?zip AND");
            }
            if (!string.IsNullOrEmpty(strStateAbbr))
            {
                strScript = strScript.Replace("WHERE", "WHERE Pharmacy_StateAbbr = ?stateAbbr AND");
            }
            // The type filters are added only for non-null ids; 0 is still a real filter value.
            if (nTypeID != null)
            {
                strScript = strScript.Replace("WHERE", "WHERE Pharmacy_TypeID = ?typeID AND");
            }
            if (nDetailTypeID != null)
            {
                strScript = strScript.Replace("WHERE", "WHERE Pharmacy_DetailTypeID = ?detailTypeID AND");
            }
            // When the sort text is missing or rejected by isSafeOrderBy, results sort by store
            // name.
            if (string.IsNullOrEmpty(strOrderBy) || !isSafeOrderBy(strOrderBy))
            {
                strOrderBy = "Pharmacy_StoreName";
            }
            strScript = strScript.Replace("?orderBy", strOrderBy);

            // Every text pattern is the value followed by "%", so a filter only ever adds a prefix
            // match. Page n starts at row n * 25.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?status", strStatus },
                { "?NCPDP", strNCPDP + "%" },
                { "?storeName", strStoreName + "%" },
                { "?address1", strAddress1 + "%" },
                { "?address2", strAddress2 + "%" },
                { "?telephone", strTelephone + "%" },
                { "?fax", strFax + "%" },
                { "?city", strCity + "%" },
                { "?zip", strZip + "%" },
                { "?stateAbbr", strStateAbbr },
                { "?typeID", nTypeID },
                { "?detailTypeID", nDetailTypeID },
                { "?pageStart", nPage * 25 },
                { "?pageSize", 25 }
            };

            DataTable dataTable = Client.GetDataTable(strScript, parameters);
            return MapToPharmacies(dataTable);
        }

        /// <summary>
        /// One Pharmacy per row. GetPharmaciesByGuid and getPharmacies both use this mapper, so
        /// they return the same columns.
        /// </summary>
        private Pharmacy[] MapToPharmacies(DataTable dataTable)
        {
            List<Pharmacy> pharmacies = new List<Pharmacy>();

            foreach (DataRow dataRow in dataTable.Rows)
            {
                Pharmacy pharmacy = MapToPharmacy(dataRow);
                pharmacies.Add(pharmacy);
            }

            return pharmacies.ToArray();
        }

        /// <summary>
        /// PharmacyGuid is cast without a null check and must be present. The other columns accept
        /// NULL, which becomes a null property.
        /// </summary>
        private Pharmacy MapToPharmacy(DataRow dataRow)
        {
            return new Pharmacy
            {
                Guid = (string)dataRow["PharmacyGuid"],
                ID = dataRow.IsNull("Pharmacy_ID") ? null : (int?)dataRow["Pharmacy_ID"],
                Status = dataRow.IsNull("Pharmacy_Status") ? null : (string)dataRow["Pharmacy_Status"],
                NCPDP = dataRow.IsNull("Pharmacy_NCPDP") ? null : (string)dataRow["Pharmacy_NCPDP"],
                Store = dataRow.IsNull("Pharmacy_Store") ? null : (string)dataRow["Pharmacy_Store"],
                StoreName = dataRow.IsNull("Pharmacy_StoreName") ? null : (string)dataRow["Pharmacy_StoreName"],
                Address1 = dataRow.IsNull("Pharmacy_Address1") ? null : (string)dataRow["Pharmacy_Address1"],
                Address2 = dataRow.IsNull("Pharmacy_Address2") ? null : (string)dataRow["Pharmacy_Address2"],
                Telephone1 = dataRow.IsNull("Pharmacy_Telephone1") ? null : (string)dataRow["Pharmacy_Telephone1"],
                Telephone2 = dataRow.IsNull("Pharmacy_Telephone2") ? null : (string)dataRow["Pharmacy_Telephone2"],
                Fax = dataRow.IsNull("Pharmacy_Fax") ? null : (string)dataRow["Pharmacy_Fax"],
                PhoneAlt1 = dataRow.IsNull("Pharmacy_PhoneAlt1") ? null : (string)dataRow["Pharmacy_PhoneAlt1"],
                PhoneAlt2 = dataRow.IsNull("Pharmacy_PhoneAlt2") ? null : (string)dataRow["Pharmacy_PhoneAlt2"],
                PhoneAlt3 = dataRow.IsNull("Pharmacy_PhoneAlt3") ? null : (string)dataRow["Pharmacy_PhoneAlt3"],
                PhoneAlt4 = dataRow.IsNull("Pharmacy_PhoneAlt4") ? null : (string)dataRow["Pharmacy_PhoneAlt4"],
                PhoneAlt5 = dataRow.IsNull("Pharmacy_PhoneAlt5") ? null : (string)dataRow["Pharmacy_PhoneAlt5"],
                City = dataRow.IsNull("Pharmacy_City") ? null : (string)dataRow["Pharmacy_City"],
                StateID = dataRow.IsNull("Pharmacy_StateID") ? null : (int?)dataRow["Pharmacy_StateID"],
                Zip = dataRow.IsNull("Pharmacy_Zip") ? null : (string)dataRow["Pharmacy_Zip"],
                TouchDate = dataRow.IsNull("Pharmacy_TouchDate") ? null : (DateTime?)dataRow["Pharmacy_TouchDate"],
                StateAbbr = dataRow.IsNull("Pharmacy_StateAbbr") ? null : (string)dataRow["Pharmacy_StateAbbr"],
                TypeID = dataRow.IsNull("Pharmacy_TypeID") ? null : (int?)dataRow["Pharmacy_TypeID"],
                DetailTypeID = dataRow.IsNull("Pharmacy_DetailTypeID") ? null : (int?)dataRow["Pharmacy_DetailTypeID"]
            };
        }

        private Allergy[] getAllergies(string strDescription, string strConceptType, string strStatus, string strOrderBy, int nPage)
        {
            // The table name comes from getAllergyTable through string.Format, while the values
            // are bound as parameters.
            string strScript = string.Format(@"
                SELECT 
                    CompositeAllergyID, Source, ConceptID, ConceptType, Description, Status, TouchDate
                FROM {0}
                WHERE 1=1 
                ORDER BY ?orderBy 
                LIMIT ?pageStart, ?pageSize", getAllergyTable());

            // Description and concept type use contains patterns ("%pen%"). Status compares
            // exactly. Each filter is placed in front of the earlier ones by replacing the single
            // "WHERE".
            if (!string.IsNullOrEmpty(strDescription))
            {
                strScript = strScript.Replace("WHERE", "WHERE Description LIKE ?description AND");
            }
            if (!string.IsNullOrEmpty(strConceptType))
            {
                strScript = strScript.Replace("WHERE", "WHERE ConceptType LIKE ?conceptType AND");
            }
            if (!string.IsNullOrEmpty(strStatus))
            {
                strScript = strScript.Replace("WHERE", "WHERE Status = ?status AND");
            }
            // Missing or rejected sort text falls back to Description.
            if (string.IsNullOrEmpty(strOrderBy) || !isSafeOrderBy(strOrderBy))
            {
                strOrderBy = "Description";
            }
            strScript = strScript.Replace("?orderBy", strOrderBy);

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?description", "%" + strDescription + "%" },
                { "?conceptType", "%" + strConceptType + "%" },
                { "?status", strStatus },
                { "?pageStart", nPage * 25 },
                { "?pageSize", 25 }
            };

            DataTable dataTable = Client.GetDataTable(strScript, parameters);
            return MapToAllergies(dataTable);
        }

        /// <summary>
        /// One Allergy per row, used by both the search and the lookup by id.
        /// </summary>
        private Allergy[] MapToAllergies(DataTable dataTable)
        {
            List<Allergy> allergies = new List<Allergy>();

            foreach (DataRow dataRow in dataTable.Rows)
            {
                Allergy allergy = MapToAllergy(dataRow);
                allergies.Add(allergy);
            }

            return allergies.ToArray();
        }

        /// <summary>
        /// CompositeAllergyID is cast directly and must be a non-null int; the other columns map
        /// NULL to null.
        /// </summary>
        private Allergy MapToAllergy(DataRow dataRow)
        {
            return new Allergy
            {
                CompositeAllergyId = (int)dataRow["CompositeAllergyID"],
                Source = dataRow.IsNull("Source") ? null : (string)dataRow["Source"],
                ConceptId = dataRow.IsNull("ConceptID") ? null : (string)dataRow["ConceptID"],
                ConceptType = dataRow.IsNull("ConceptType") ? null : (string)dataRow["ConceptType"],
                Description = dataRow.IsNull("Description") ? null : (string)dataRow["Description"],
                Status = dataRow.IsNull("Status") ? null : (string)dataRow["Status"],
                TouchDate = dataRow.IsNull("TouchDate") ? null : (DateTime?)dataRow["TouchDate"]
            };
        }

        /// <summary>
        /// Every field is optional in the caller's table. A missing DateOfBirth column becomes the
        /// current time, and a missing JaltaLioId 0. DateOfBirth and JaltaLioId go through Convert,
        /// so any convertible type is accepted.
        /// </summary>
        private Patient MapToPatient(DataRow dataRow)
        {
            return new Patient
            {
                LastName = !columnExists(dataRow, "LastName") || dataRow.IsNull("LastName") ? null : (string)dataRow["LastName"],
                FirstName = !columnExists(dataRow, "FirstName") || dataRow.IsNull("FirstName") ? null : (string)dataRow["FirstName"],
                Middle = !columnExists(dataRow, "Middle") || dataRow.IsNull("Middle") ? null : (string)dataRow["Middle"],
                PatientNumber = !columnExists(dataRow, "PatientNumber") || dataRow.IsNull("PatientNumber") ? null : (string)dataRow["PatientNumber"],
                Memo = !columnExists(dataRow, "Memo") || dataRow.IsNull("Memo") ? null : (string)dataRow["Memo"],
                Address = !columnExists(dataRow, "Address") || dataRow.IsNull("Address") ? null : (string)dataRow["Address"],
                Apt = !columnExists(dataRow, "Apt") || dataRow.IsNull("Apt") ? null : (string)dataRow["Apt"],
                City = !columnExists(dataRow, "City") || dataRow.IsNull("City") ? null : (string)dataRow["City"],
                State = !columnExists(dataRow, "State") || dataRow.IsNull("State") ? null : (string)dataRow["State"],
                Zip = !columnExists(dataRow, "Zip") || dataRow.IsNull("Zip") ? null : (string)dataRow["Zip"],
                Zip4 = !columnExists(dataRow, "Zip4") || dataRow.IsNull("Zip4") ? null : (string)dataRow["Zip4"],
                Country = !columnExists(dataRow, "Country") || dataRow.IsNull("Country") ? null : (string)dataRow["Country"],
                HomePhone = !columnExists(dataRow, "HomePhone") || dataRow.IsNull("HomePhone") ? null : (string)dataRow["HomePhone"],
                WorkPhone = !columnExists(dataRow, "WorkPhone") || dataRow.IsNull("WorkPhone") ? null : (string)dataRow["WorkPhone"],
                CellPhone = !columnExists(dataRow, "CellPhone") || dataRow.IsNull("CellPhone") ? null : (string)dataRow["CellPhone"],
                Email = !columnExists(dataRow, "Email") || dataRow.IsNull("Email") ? null : (string)dataRow["Email"],
                DateOfBirth = !columnExists(dataRow, "DateOfBirth") ? DateTime.Now : Convert.ToDateTime(dataRow["DateOfBirth"]),
                Gender = !columnExists(dataRow, "Gender") || dataRow.IsNull("Gender") ? null : (string)dataRow["Gender"],
                Height = !columnExists(dataRow, "Height") || dataRow.IsNull("Height") ? null : (string)dataRow["Height"],
                HeightUnits = !columnExists(dataRow, "HeightUnits") || dataRow.IsNull("HeightUnits") ? null : (string)dataRow["HeightUnits"],
                Weight = !columnExists(dataRow, "Weight") || dataRow.IsNull("Weight") ? null : (string)dataRow["Weight"],
                WeightUnits = !columnExists(dataRow, "WeightUnits") || dataRow.IsNull("WeightUnits") ? null : (string)dataRow["WeightUnits"],
                JaltaLioId = !columnExists(dataRow, "JaltaLioId") ? 0 : Convert.ToInt32(dataRow["JaltaLioId"])
            };
        }

        /// <summary>
        /// Maps every row. An empty table gives an empty array, which callers forward as is.
        /// </summary>
        private PatientAllergy[] MapToPatientAllergies(DataTable dataTable)
        {
            List<PatientAllergy> patientAllergies = new List<PatientAllergy>();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                PatientAllergy patientAllergy = MapToPatientAllergy(dataRow);
                patientAllergies.Add(patientAllergy);
            }
            return patientAllergies.ToArray();
        }

        /// <summary>
        /// EntryDate defaults to the current time when the column is missing or null. AllergyId is
        /// cast to int directly, while ConceptId goes through Convert.ToInt32.
        /// </summary>
        private PatientAllergy MapToPatientAllergy(DataRow dataRow)
        {
            PatientAllergy patientAllergy = new PatientAllergy();
            patientAllergy.AllergyId = !columnExists(dataRow, "AllergyId") ? 0 : (int)dataRow["AllergyId"];
            patientAllergy.Allergy = !columnExists(dataRow, "Allergy") || dataRow.IsNull("Allergy") ? null : (string)dataRow["Allergy"];
            patientAllergy.EntryDate = !columnExists(dataRow, "EntryDate") || dataRow.IsNull("EntryDate") ? DateTime.Now : Convert.ToDateTime(dataRow["EntryDate"]);
            patientAllergy.ConceptType = !columnExists(dataRow, "ConceptType") || dataRow.IsNull("ConceptType") ? null : (string)dataRow["ConceptType"];
            patientAllergy.ConceptId = !columnExists(dataRow, "ConceptId") ? 0 : Convert.ToInt32(dataRow["ConceptId"]);
            patientAllergy.Severity = !columnExists(dataRow, "Severity") || dataRow.IsNull("Severity") ? null : (string)dataRow["Severity"];
            patientAllergy.Comment = !columnExists(dataRow, "Comment") || dataRow.IsNull("Comment") ? null : (string)dataRow["Comment"];
            patientAllergy.JaltaLioId = !columnExists(dataRow, "JaltaLioId") ? 0 : Convert.ToInt32(dataRow["JaltaLioId"]);
            // When DBTypeId is missing or null, a coded allergy (AllergyId above 0) gets "M" and
            // an uncoded one gets null. Example: AllergyId 42 and no DBTypeId column gives "M";
            // AllergyId 0 gives null.
            patientAllergy.DBTypeId = !columnExists(dataRow, "DBTypeId") || dataRow.IsNull("DBTypeId") ? patientAllergy.AllergyId > 0 ? "M" : null : (string)dataRow["DBTypeId"];
            return patientAllergy;
        }

        private PatientFreeTextAllergy[] MapToPatientFreeTextAllergies(DataTable dataTable)
        {
            List<PatientFreeTextAllergy> patientFreeTextAllergies = new List<PatientFreeTextAllergy>();

            foreach (DataRow dataRow in dataTable.Rows)
            {
                PatientFreeTextAllergy freeFormAllergyHistory = MapToPatientFreeTextAllergy(dataRow);
                patientFreeTextAllergies.Add(freeFormAllergyHistory);
            }

            return patientFreeTextAllergies.ToArray();
        }

        /// <summary>
        /// Free-text allergies carry no coded id, only text, severity, comment and JaltaLioId,
        /// which is cast to int when present.
        /// </summary>
        private PatientFreeTextAllergy MapToPatientFreeTextAllergy(DataRow dataRow)
        {
            return new PatientFreeTextAllergy
            {
                Allergy = !columnExists(dataRow, "Allergy") || dataRow.IsNull("Allergy") ? null : (string)dataRow["Allergy"],
                Severity = !columnExists(dataRow, "Severity") || dataRow.IsNull("Severity") ? null : (string)dataRow["Severity"],
                Comment = !columnExists(dataRow, "Comment") || dataRow.IsNull("Comment") ? null : (string)dataRow["Comment"],
                JaltaLioId = !columnExists(dataRow, "JaltaLioId") ? 0 : (int)dataRow["JaltaLioId"]
            };
        }

        /// <summary>
        /// Maps every row of the caller's medication table in order.
        /// </summary>
        private PatientMedication[] MapToPatientMedications(DataTable dataTable)
        {
            List<PatientMedication> patientMedications = new List<PatientMedication>();

            foreach (DataRow dataRow in dataTable.Rows)
            {
                PatientMedication patientMedication =  MapToPatientMedication(dataRow);
                patientMedications.Add(patientMedication);
            }

            return patientMedications.ToArray();
        }

        /// <summary>
        /// PrescribedDate defaults to the current time. RefillCount, DrugId and JaltaLioId are cast
        /// to int directly when their columns exist.
        /// </summary>
        private PatientMedication MapToPatientMedication(DataRow dataRow)
        {
            PatientMedication patientMedication = new PatientMedication();
            patientMedication.PrescriptionGuid = !columnExists(dataRow, "PrescriptionGuid") || dataRow.IsNull("PrescriptionGuid") ? null : (string)dataRow["PrescriptionGuid"];
            patientMedication.PrescribedDate = !columnExists(dataRow, "PrescribedDate") || dataRow.IsNull("PrescribedDate") ? DateTime.Now : Convert.ToDateTime(dataRow["PrescribedDate"]);
            patientMedication.PrescriberName = !columnExists(dataRow, "PrescriberName") || dataRow.IsNull("PrescriberName") ? null : (string)dataRow["PrescriberName"];
            patientMedication.Dispense = !columnExists(dataRow, "Dispense") || dataRow.IsNull("Dispense") ? null : (string)dataRow["Dispense"];
            patientMedication.AdditionalInstructions = !columnExists(dataRow, "AdditionalInstructions") || dataRow.IsNull("AdditionalInstructions") ? null : (string)dataRow["AdditionalInstructions"];
            patientMedication.RefillCount = !columnExists(dataRow, "RefillCount") ? 0 : (int)dataRow["RefillCount"];
            patientMedication.DrugId = !columnExists(dataRow, "DrugId") ? 0 : (int)dataRow["DrugId"];
            patientMedication.DrugName = !columnExists(dataRow, "DrugName") || dataRow.IsNull("DrugName") ? null : (string)dataRow["DrugName"];
            patientMedication.JaltaLioId = !columnExists(dataRow, "JaltaLioId") ? 0 : (int)dataRow["JaltaLioId"];
            // The same fallback as allergies: a DrugId above 0 gives "M" when no DBTypeId is
            // supplied.
            patientMedication.DBTypeId = !columnExists(dataRow, "DBTypeId") || dataRow.IsNull("DBTypeId") ? patientMedication.DrugId > 0 ? "M" : null : (string)dataRow["DBTypeId"];

            // Runs after AdditionalInstructions is read, so the Instructions column fills it only
            // when AdditionalInstructions is missing, null or empty.
            if (string.IsNullOrEmpty(patientMedication.AdditionalInstructions))
            {
                patientMedication.AdditionalInstructions = !columnExists(dataRow, "Instructions") || dataRow.IsNull("Instructions") ? null : (string)dataRow["Instructions"];
            }

            return patientMedication;
        }

        /// <summary>
        /// Runs one query per call. A single registration calls it once per prescriber, once for
        /// the staff user, once for the location and once for the link lookup or insert.
        /// </summary>
        private int getPracticeIdByMembershipUserName(string strMembershipUserName)
        {
            string strScript = "SELECT PracticeId FROM prescribeservice.Practices WHERE MembershipUserName = ?membershipusername";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?membershipusername", strMembershipUserName }
            }; 
            return Client.GetValue<int>(strScript, parameters);
        }

        /// <summary>
        /// Lets the mappers accept caller-built tables that leave columns out.
        /// </summary>
        private bool columnExists(DataRow dataRow, string strColumnName)
        {
            return dataRow.Table.Columns.Contains(strColumnName);
        }

        /// <summary>
        /// Accepts a comma-separated list of identifiers, each optionally dotted and optionally
        /// followed by ASC or DESC in any case, with surrounding spaces allowed. "DrugName desc,
        /// Route" passes. Text with quotes, semicolons, parentheses or other symbols fails, and the
        /// callers then use their default sort column.
        /// </summary>
        private static bool isSafeOrderBy(string strOrderBy)
        {
            return System.Text.RegularExpressions.Regex.IsMatch(strOrderBy,
                @"^\s*[A-Za-z_][A-Za-z0-9_.]*(\s+(ASC|DESC))?\s*(,\s*[A-Za-z_][A-Za-z0-9_.]*(\s+(ASC|DESC))?\s*)*$",
                System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Builds a one-row table from any object. Properties whose type name contains "Nullable"
        /// become string columns, and the rest keep their own type. A null object gives an empty
        /// table with only the name set.
        /// </summary>
        public DataTable ClassToDataTable(object classObject, string strTableName)
        {
            var dt = new DataTable();
            dt.TableName = strTableName;
            if (classObject != null)
            {
                foreach (var info in classObject.GetType().GetProperties())
                {
                    if (info.PropertyType.Name.Contains("Nullable"))
                    {
                        dt.Columns.Add(new DataColumn(info.Name, typeof(string)));
                    }
                    else
                    {
                        dt.Columns.Add(new DataColumn(info.Name, info.PropertyType));
                    }
                }
                var row = dt.NewRow();
                foreach (var info in classObject.GetType().GetProperties())
                {
                    // Values are read through the runtime type's properties, the same ones used to
                    // build the columns, so every column gets a value.
                    row[info.Name] = classObject.GetType().GetProperty(info.Name).GetValue(classObject, null);
                }
                dt.Rows.Add(row);
            }
            return dt;
        }

        /// <summary>
        /// Column types unwrap Nullable&lt;T&gt; to T, unlike the string columns of
        /// ClassToDataTable. Each item becomes one row with values in property order. A null list
        /// gives a table with no columns; an empty list gives the columns and no rows. Columns come
        /// from the static type T, so properties found only on subclasses of the items are left
        /// out.
        /// </summary>
        public DataTable ClassCollectionToDataTable<T>(IEnumerable<T> list, string strTableName = "")
        {
            var dt = new DataTable();
            dt.TableName = strTableName;
            if (list != null)
            {
                PropertyInfo[] measureProperties = typeof(T).GetProperties();
                foreach (PropertyInfo pi in measureProperties)
                {
                    dt.Columns.Add(new DataColumn(pi.Name, Nullable.GetUnderlyingType(pi.PropertyType) ?? pi.PropertyType));
                }
                foreach (T item in list)
                {
                    object[] itemProperties = new object[measureProperties.Length];
                    for (int i = 0; i < measureProperties.Length; i++)
                        itemProperties[i] = measureProperties[i].GetValue(item);
                    dt.Rows.Add(itemProperties);
                }
            }
            return dt;
        }

        /// <summary>
        /// Builds a throwaway one-row table with the same column rules as
        /// ClassCollectionToDataTable and returns its only row. row.Table therefore still gives the
        /// caller the columns.
        /// </summary>
        private DataRow classToDataRow<T>(T entity)
        {
            PropertyInfo[] propertyInfos = typeof(T).GetProperties();

            DataTable dataTable = new DataTable();

            foreach (PropertyInfo propertyInfo in propertyInfos)
            {
                dataTable.Columns.Add(new DataColumn(propertyInfo.Name, Nullable.GetUnderlyingType(propertyInfo.PropertyType) ?? propertyInfo.PropertyType));
            }

            object[] itemValues = new object[propertyInfos.Length];
            for (int i = 0; i < propertyInfos.Length; i++)
                itemValues[i] = propertyInfos[i].GetValue(entity);
            dataTable.Rows.Add(itemValues);

            return dataTable.Rows[0];
        }

        /// <summary>
        /// Queried afresh on every call. Only the exact string "F" gives FDB, so null, no matching
        /// row or any other value, lowercase "f" included, gives MULTUM.
        /// </summary>
        public DrugDatabaseType GetPracticeDrugDBType()
        {
            string strScript =  @"SELECT NewCropDBType FROM prescribeservice.Practices WHERE MembershipUserName = ?membershipusername";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?membershipusername", Client.LoggedPracticeMembershipUserName }
            };

            if (Client.GetValue<string>(strScript, parameters) == "F")
            {
                return DrugDatabaseType.FDB;
            }

            return DrugDatabaseType.MULTUM;
        }

        /// <summary>
        /// Picks the allergy table for the practice's drug database type, which costs one query
        /// each time. The result is spliced into SQL text, so it must remain one of these two fixed
        /// names.
        /// </summary>
        private string getAllergyTable()
        {
            if (GetPracticeDrugDBType() == DrugDatabaseType.FDB)
            {
                return ("prescribeservice.allergiesfdb");
            }
            else
            {
                return ("prescribeservice.allergies");
            }
        }
    }
}
