/*
 * Reads and writes patient charge rows and their procedure lines through the Client inherited from
 * DataAccessObject, which runs each parameterized SQL statement with the default timeout. Charges
 * are soft-deleted by stamping DeletedUserId and DeletedDate. The list, count and external-id
 * queries skip rows whose DeletedUserId is not zero, while GetById returns any row. A charge is
 * treated as unsent while its SentDate falls in year 2000 or earlier; UpdateSent, SendChargeToPM
 * and UpdateMarkAsSent set SentDate to NOW(). Copy reads a charge with GetById, passes its fields
 * to Insert and re-inserts each of its procedure rows under the id Insert returns.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    
    /// <summary>
    /// Most methods build one SQL statement with ?name placeholders and fill a dictionary whose
    /// keys match those placeholders before handing both to Client, so renaming a placeholder in
    /// the SQL means renaming its dictionary key too. Several methods call back through
    /// Client.PatientCharges instead of calling this instance directly.
    /// </summary>
    public class PatientCharges : DataAccessObject, IPatientCharges
    {
        /// <summary>
        /// It gets a Dataset which contains Charges Not Sent
        /// </summary>
        /// <param name="bLimitProviders"></param>
        /// <param name="bLimitFacilities"></param>
        /// <returns>Dataset</returns>
        public DataSet GetUnsentCharges(bool bLimitProviders, bool bLimitFacilities)
        {
            // Both filters default to empty strings, so the query text below is unchanged when
            // neither limit is requested.
            string strLimitProviders = "";
            string strLimitFacilities = "";

            if (bLimitProviders)
            {
                // Keeps only patients whose main provider is linked to the logged-in user in
                // UserProviders; the filter is on the patient's MainProviderID, not on the
                // charge's own ProviderId.
                strLimitProviders = " AND PatientPersonalInfo.MainProviderID IN " +
                                    "(SELECT ProviderID FROM UserProviders WHERE UserID=?currentuserid) ";
            }
            if (bLimitFacilities)
            {
                // Keeps only patients whose main facility is linked to the logged-in user in
                // UserFacilities; it tests MainFacilityID on the patient, not the charge's
                // ProcFacilityId, and uses its own placeholder name ?currentuserid2.
                strLimitFacilities = " AND PatientPersonalInfo.MainFacilityID IN " +
                                     "(SELECT ServiceFacilityID FROM UserFacilities WHERE UserID=?currentuserid2) ";
            }

            // The three inner-joined tables are wrapped in parentheses because MySQL gives JOIN
            // higher precedence than the comma, so without them the LEFT JOIN ON clauses could not
            // refer to PatientCharges. The LEFT JOINs keep charges that have no facility or
            // provider, and IFNULL turns the missing name into ''. The blank tmpSpace column and
            // the unaliased "LastName, FirstName" column fix the column positions callers see.
            // Only charges whose SentDate year is 2000 or earlier, on non-deleted patients, are
            // returned.
            string strQuery = "SELECT PatientCharges.PatientChargeId, '' AS tmpSpace, " +
                              "PatientCharges.ChargeDate, CONCAT(Patients.LastName, ', ', Patients.FirstName), " +
                              "Patients.DOB, PatientCharges.ChargeName, IFNULL(ServiceFacilities.Name,'') AS facility, " +
                              "IFNULL(Providers.Provider,'') AS provider, PatientCharges.DiagCode1, PatientCharges.DiagCode2, " +
                              "PatientCharges.SentDate FROM (PatientCharges, Patients, PatientPersonalInfo) " +
                              "LEFT JOIN ServiceFacilities ON ServiceFacilities.ServiceFacilityId=PatientCharges.ProcFacilityId " +
                              "LEFT JOIN Providers ON Providers.ProviderId=PatientCharges.ProviderId " +
                              "WHERE Patients.PatientId=PatientCharges.PatientId " +
                              "AND PatientCharges.DeletedUserId=0 " +
                              "AND Patients.DeletedUserId=0 AND YEAR(PatientCharges.SentDate) <= 2000 " +
                              "AND PatientPersonalInfo.PatientId=Patients.PatientId " + strLimitProviders + strLimitFacilities +
                              " ORDER BY PatientCharges.ChargeDate, PatientCharges.ChargeName, ServiceFacilities.Name;";

            // Both keys are always bound, even when the matching clause was not appended, and both
            // carry the same LoggedUserId because each clause refers to its own placeholder name.
            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                    {
                                                        { "?currentuserid", Client.LoggedUserId },
                                                        { "?currentuserid2", Client.LoggedUserId }
                                                    };

            // The result is ordered by charge date, then charge name, then facility name, so the
            // oldest unsent charges come first.
            return Client.GetDataSet(strQuery, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// It gets a Dataset which contains Patient Charges And PatientChargeId, chargeDate, chargeName, FacilityName,
        /// ProviderName, SentDate for the provided PatientId.
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <returns>Dataset</returns>
        public DataSet GetByPatientId(int nPatientId)
        {
            // The sentdate column uses the same year-2000 test as GetUnsentCharges: a later
            // SentDate is formatted as mm/dd/yyyy, anything else becomes '', so unsent charges
            // show a blank. Rows are sorted newest charge date first, then by name and facility,
            // and full ties put the higher PatientChargeId first. Soft-deleted charges are
            // excluded.
            string strQuery = "SELECT PatientCharges.PatientChargeId, PatientCharges.ChargeDate, " +
                              "PatientCharges.ChargeName, IFNULL(ServiceFacilities.Name,'') AS facility, " +
                              "IFNULL(Providers.Provider,'') AS provider, " +
                              "IF(YEAR(PatientCharges.SentDate) > 2000, " +
                              "DATE_FORMAT(PatientCharges.SentDate,'%m/%d/%Y'),'') AS sentdate FROM PatientCharges " +
                              "LEFT JOIN ServiceFacilities ON ServiceFacilities.ServiceFacilityId=PatientCharges.ProcFacilityId " +
                              "LEFT JOIN Providers ON Providers.ProviderId=PatientCharges.ProviderId " +
                              "WHERE PatientId=?patientid AND DeletedUserId=0 " +
                              "ORDER BY PatientCharges.ChargeDate DESC, PatientCharges.ChargeName, ServiceFacilities.Name, PatientCharges.PatientChargeId DESC;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                    {
                                                        { "?patientid", nPatientId }
                                                    };

            return Client.GetDataSet(strQuery, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// It is used to Insert a Patient Charge, Returns the Max/Last PatientChargeID for the provided PatientId.
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="strChargeName"></param>
        /// <param name="dtCharge"></param>
        /// <param name="nProcFacilityId"></param>
        /// <param name="nProviderId"></param>
        /// <param name="strDiagCode1"></param>
        /// <param name="strDiagCode2"></param>
        /// <param name="strDiagCode3"></param>
        /// <param name="strDiagCode4"></param>
        /// <param name="strDiagCode5"></param>
        /// <param name="strDiagCode6"></param>
        /// <param name="strDiagCode7"></param>
        /// <param name="strDiagCode8"></param>
        /// <param name="nChargeType"></param>
        /// <param name="nPatientType"></param>
        /// <param name="nUserPatientChargesId"></param>
        /// <param name="nPlaceOfServiceId"></param>
        /// <param name="nDiagCode1IcdVersion"></param>
        /// <param name="nDiagCode2IcdVersion"></param>
        /// <param name="nDiagCode3IcdVersion"></param>
        /// <param name="nDiagCode4IcdVersion"></param>
        /// <param name="nDiagCode5IcdVersion"></param>
        /// <param name="nDiagCode6IcdVersion"></param>
        /// <param name="nDiagCode7IcdVersion"></param>
        /// <param name="nDiagCode8IcdVersion"></param>
        /// <param name="strDiagCode1Description"></param>
        /// <param name="strDiagCode2Description"></param>
        /// <param name="strDiagCode3Description"></param>
        /// <param name="strDiagCode4Description"></param>
        /// <param name="strDiagCode5Description"></param>
        /// <param name="strDiagCode6Description"></param>
        /// <param name="strDiagCode7Description"></param>
        /// <param name="strDiagCode8Description"></param>
        /// <returns>Max/Last PatientChargeID</returns>
        public int Insert(int nPatientId, string strChargeName, DateTime dtCharge, int nProcFacilityId, int nProviderId,
                           string strDiagCode1, string strDiagCode2, string strDiagCode3, string strDiagCode4,
                           string strDiagCode5, string strDiagCode6, string strDiagCode7, string strDiagCode8,
                           int nChargeType, int nPatientType, int nUserPatientChargesId, int nPlaceOfServiceId,
                           int nDiagCode1IcdVersion, int nDiagCode2IcdVersion, int nDiagCode3IcdVersion,
                           int nDiagCode4IcdVersion, int nDiagCode5IcdVersion, int nDiagCode6IcdVersion,
                           int nDiagCode7IcdVersion, int nDiagCode8IcdVersion, string strDiagCode1Description,
                           string strDiagCode2Description, string strDiagCode3Description, string strDiagCode4Description,
                           string strDiagCode5Description, string strDiagCode6Description, string strDiagCode7Description,
                           string strDiagCode8Description)
        {
            // createdate is filled by the database's NOW(), not by the caller, and the UserID
            // column receives nUserPatientChargesId. Columns not listed here, such as SentDate,
            // DeletedUserId and ExternalId2, take whatever the table supplies on insert. The 34
            // value placeholders line up one-to-one with the dictionary keys below.
            string strQuery = "INSERT INTO PatientCharges " +
                              "(PatientId, ChargeName, ChargeDate, ProcFacilityId, ProviderId, DiagCode1, DiagCode2, DiagCode3, DiagCode4, DiagCode5, DiagCode6, DiagCode7, DiagCode8, ChargeType, PatientType, UserID, createdate, PlaceOfServiceId, " +
                              "diagCode1IcdVersion, diagCode2IcdVersion, diagCode3IcdVersion, diagCode4IcdVersion, diagCode5IcdVersion, diagCode6IcdVersion, diagCode7IcdVersion, diagCode8IcdVersion, " +
                              "diagCode1Description, diagCode2Description, diagCode3Description, diagCode4Description, diagCode5Description, diagCode6Description, diagCode7Description, diagCode8Description) " +
                              "VALUES " +
                              "(?patientid, ?chargename, ?chargedate, ?procfacilityid, ?providerid, ?diagcode1, ?diagcode2, ?diagcode3, ?diagcode4, ?diagcode5, ?diagcode6, ?diagcode7, ?diagcode8, ?chargetype, ?patienttype, ?userid, NOW(), ?PlaceOfServiceId, " +
                              "?diagCode1IcdVersion, ?diagCode2IcdVersion, ?diagCode3IcdVersion, ?diagCode4IcdVersion, ?diagCode5IcdVersion, ?diagCode6IcdVersion, ?diagCode7IcdVersion, ?diagCode8IcdVersion, " +
                              "?diagCode1Description, ?diagCode2Description, ?diagCode3Description, ?diagCode4Description, ?diagCode5Description, ?diagCode6Description, ?diagCode7Description, ?diagCode8Description);";

            // Each key must match its placeholder in the VALUES list exactly; a key that is
            // missing would leave that placeholder without a value.
            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                    {
                                                        { "?patientid", nPatientId },
                                                        { "?chargename", strChargeName },
                                                        { "?chargedate", dtCharge },
                                                        { "?procfacilityid", nProcFacilityId },
                                                        { "?providerid", nProviderId },
                                                        { "?diagcode1", strDiagCode1 },
                                                        { "?diagcode2", strDiagCode2 },
                                                        { "?diagcode3", strDiagCode3 },
                                                        { "?diagcode4", strDiagCode4 },
                                                        { "?diagcode5", strDiagCode5 },
                                                        { "?diagcode6", strDiagCode6 },
                                                        { "?diagcode7", strDiagCode7 },
                                                        { "?diagcode8", strDiagCode8 },
                                                        { "?chargetype", nChargeType },
                                                        { "?patienttype", nPatientType },
                                                        { "?userid", nUserPatientChargesId },
                                                        { "?PlaceOfServiceId", nPlaceOfServiceId },
                                                        { "?diagCode1IcdVersion", nDiagCode1IcdVersion },
                                                        { "?diagCode2IcdVersion", nDiagCode2IcdVersion },
                                                        { "?diagCode3IcdVersion", nDiagCode3IcdVersion },
                                                        { "?diagCode4IcdVersion", nDiagCode4IcdVersion },
                                                        { "?diagCode5IcdVersion", nDiagCode5IcdVersion },
                                                        { "?diagCode6IcdVersion", nDiagCode6IcdVersion },
                                                        { "?diagCode7IcdVersion", nDiagCode7IcdVersion },
                                                        { "?diagCode8IcdVersion", nDiagCode8IcdVersion },
                                                        { "?diagCode1Description", strDiagCode1Description },
                                                        { "?diagCode2Description", strDiagCode2Description },
                                                        { "?diagCode3Description", strDiagCode3Description },
                                                        { "?diagCode4Description", strDiagCode4Description },
                                                        { "?diagCode5Description", strDiagCode5Description },
                                                        { "?diagCode6Description", strDiagCode6Description },
                                                        { "?diagCode7Description", strDiagCode7Description },
                                                        { "?diagCode8Description", strDiagCode8Description }
                                                    };

            // Returns what Client.Execute yields when its fourth argument is false; Copy treats
            // this value as the new charge's id and attaches the copied procedures to it, while
            // the update methods call the three-argument form and ignore the result.
            return Client.Execute(strQuery, parameters, DataAccessObject.DEFAULT_TIMEOUT, false);
        }

        /// <summary>
        /// It updates the patientCharge whole details
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="nPatientChargeId"></param>
        /// <param name="strChargeName"></param>
        /// <param name="dtCharge"></param>
        /// <param name="nProcFacilityId"></param>
        /// <param name="nProviderId"></param>
        /// <param name="nChargeType"></param>
        /// <param name="nPatientType"></param>
        /// <param name="nPlaceOfServiceId"></param>
        public void Update(int nPatientId, int nPatientChargeId, string strChargeName, DateTime dtCharge,
                            int nProcFacilityId, int nProviderId, int nChargeType, int nPatientType, int nPlaceOfServiceId)
        {
            // The patient's other provider id is looked up on every update and written to
            // PatientReferringProvider, so the charge's referring provider is refreshed from the
            // patient record rather than from the caller; nPatientId is used only for this lookup.
            int nOtherProviderId = Client.PatientPersonalInfo.GetOtherProviderIdByPatientId(nPatientId);
            // Diagnosis codes, their ICD versions and descriptions are not touched here;
            // UpdateDiagnosis changes them one slot at a time. The row is chosen by
            // PatientChargeId alone.
            string strQuery = "UPDATE PatientCharges SET ChargeName=?chargename, ChargeDate=?chargedate, " +
                         "ProcFacilityId=?procfacilityid, ProviderId=?providerid, ChargeType=?chargetype, " +
                         "PatientType=?patienttype, PatientReferringProvider=?nOtherProviderId, PlaceOfServiceId=?PlaceOfServiceId WHERE PatientChargeId=?patientChargeid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                    {
                                                        { "?chargename", strChargeName },
                                                        { "?chargedate", dtCharge },
                                                        { "?procfacilityid", nProcFacilityId },
                                                        { "?providerid", nProviderId },
                                                        { "?chargetype", nChargeType },
                                                        { "?patienttype", nPatientType },
                                                        { "?nOtherProviderId", nOtherProviderId },
                                                        { "?PlaceOfServiceId", nPlaceOfServiceId },
                                                        { "?patientchargeid", nPatientChargeId }
                                                    };

            Client.Execute(strQuery, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// It updates the diagnosis in PatientCharges
        /// </summary>
        /// <param name="nPatientChargeId"></param>
        /// <param name="nDiagIndex"></param>
        /// <param name="strDiagCode"></param>
        /// <param name="strDescription"></param>
        /// <param name="nIcdVersion"></param>
        public void UpdateDiagnosis(int nPatientChargeId, int nDiagIndex, string strDiagCode, string strDescription, int nIcdVersion)
        {
            // SQL parameters can only carry values, not column names, so the three ...Field tokens
            // are text placeholders that are swapped for real column names before the statement
            // runs; the code, version, description and id still travel as bound parameters.
            string strQuery = "UPDATE PatientCharges SET ?diagcodeField = ?diagcode, ?IcdVersionField = ?IcdVersion, ?DescriptionField = ?Description WHERE PatientChargeId = ?PatientChargeId;";
            // For nDiagIndex = 3 the three columns become diagcode3, diagCode3IcdVersion and
            // diagCode3Description; Insert only lists slots 1 through 8.
            string strDiagCodeField = "diagcode" + nDiagIndex;
            string strIcdVersionField = "diagCode" + nDiagIndex + "IcdVersion";
            string strDescriptionField = "diagCode" + nDiagIndex + "Description";

            // The field tokens share prefixes with value parameters ("?diagcodeField" starts with
            // "?diagcode", "?IcdVersionField" with "?IcdVersion"), so they are replaced before
            // execution; afterwards each remaining ? token in the text matches exactly one
            // dictionary key.
            strQuery = strQuery.Replace("?diagcodeField", strDiagCodeField);
            strQuery = strQuery.Replace("?IcdVersionField", strIcdVersionField);
            strQuery = strQuery.Replace("?DescriptionField", strDescriptionField);
            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                    {
                                                        { "?diagcode", strDiagCode },
                                                        { "?IcdVersion", nIcdVersion },
                                                        { "?Description", strDescription },
                                                        { "?PatientChargeId", nPatientChargeId }
                                                    };

            Client.Execute(strQuery, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// It updates the patient charges with the set the sent date and the Insurance Company
        /// so basically the charge is "Charge Created"
        /// It does not change the PM types, we check on Triggers to updated if it is required or not
        /// </summary>
        /// <param name="nPatientChargeId"></param>
        /// <param name="nPatientId"></param>
        public void UpdateSent(int nPatientChargeId, int nPatientId)
        {
            // The company of the patient's MedicalPrimary insurance is read as text and stored on
            // the charge, so later changes to the patient's insurance do not change what the
            // charge records as sent.
            string strInsurance = Client.PatientInsurance.GetCompanyByPatientIdAndType(nPatientId, Enums.InsuranceType.MedicalPrimary);
            // SentDate and SentInsurance are written in one statement, so this path never leaves a
            // charge with a new sent date but no insurance.
            UpdateSentDateAndInsurance(nPatientChargeId, strInsurance);

            // The ChargeCreated hook runs after the row already has its SentDate and
            // SentInsurance, and it receives both the patient id and the charge id.
            Client.Triggers.ChargeCreated(nPatientId, nPatientChargeId);
        }

        /// <summary>
        /// It marks the patient charges as sent
        /// </summary>
        /// <param name="lstPatientChargeIds"></param>
        public void UpdateMarkAsSent(List<int> lstPatientChargeIds)
        {
            // The ids are joined as text, e.g. [5, 9, 12] becomes "5,9,12" and the clause reads IN
            // (5,9,12); because the list holds ints, the text contains only digits, minus signs
            // and commas.
            string strPatientChargeIds = String.Join(",", lstPatientChargeIds);
            // All listed charges get the same NOW() in one statement. Unlike UpdateSent, this sets
            // no SentInsurance and does not call Triggers.ChargeCreated; it only flags MarkAsSent.
            string strQuery = "UPDATE PatientCharges SET SentDate = NOW(), MarkAsSent = ?MarkAsSent WHERE PatientChargeId in (" + strPatientChargeIds + ");";

            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                    {
                                                        { "?MarkAsSent", true }
                                                    };

            Client.Execute(strQuery, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// It updates the patientCharge PrintedDate to Now time
        /// </summary>
        /// <param name="nPatientChargeId"></param>
        public void UpdatePrintedDate(int nPatientChargeId)
        {
            // Only printeddate changes; SentDate is left as it is, so printing does not move a
            // charge out of the unsent list.
            string strQuery = "UPDATE PatientCharges SET printeddate = NOW()  WHERE PatientChargeId = ?patientChargeid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                    {
                                                        { "?patientChargeid", nPatientChargeId }
                                                    };

            Client.Execute(strQuery, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// It updates the patientCharge SentInsurance
        /// </summary>
        /// <param name="nPatientChargeId"></param>
        /// <param name="strInsurance"></param>
        public void UpdateSentInsurance(int nPatientChargeId, string strInsurance)
        {
            // Only SentInsurance changes; SentDate is left alone, so the year-2000 sent test gives
            // the same answer as before.
            string strQuery = "UPDATE PatientCharges SET SentInsurance = ?strInsurance  WHERE PatientChargeId = ?patientChargeid;";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                    {
                                                        { "?strInsurance", strInsurance },
                                                        { "?patientChargeid", nPatientChargeId }
                                                    };

            Client.Execute(strQuery, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// It deletes the patientcharge
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="nPatientChargeId"></param>
        public void Delete(int nPatientId, int nPatientChargeId)
        {
            // Soft delete: the row stays in the table, but its nonzero DeletedUserId hides it from
            // GetUnsentCharges, GetByPatientId, CountByPatientId and
            // GetIdByPatientIdAndExternalId2. The deleting user is taken from Client.LoggedUserId,
            // and the charge's procedure rows are not changed here.
            string strQuery = "UPDATE PatientCharges SET DeletedUserId = ?userid, DeletedDate = NOW() WHERE PatientChargeId = ?patientchargeid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
                                        {
                                            { "?userid", Client.LoggedUserId },
                                            { "?patientchargeid", nPatientChargeId }
                                        };

            Client.Execute(strQuery, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// It gets a DataRow which contaisn all patient charge details for the provided PatientChargeId
        /// </summary>
        /// <param name="nPatientChargeId"></param>
        /// <returns>DataRow</returns>
        public DataRow GetById(int nPatientChargeId)
        {
            // No DeletedUserId filter is applied, so soft-deleted charges are returned too.
            // GetPatientIdById and Copy read columns from this row by name.
            string strQuery = "SELECT * FROM PatientCharges WHERE PatientChargeId = ?patientchargeid";

            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                    {
                                                        { "?patientchargeid", nPatientChargeId }
                                                    };

            // Callers in this class treat a null result as "no such charge".
            return Client.GetDataRow(strQuery, parameters);
        }

        /// <summary>
        /// It gets a DataSet which contains PatientCharge and PatientChargeProcedure Details for the provided PatientChargeId
        /// </summary>
        /// <param name="nPatientChargeId"></param>
        /// <returns>Dataset</returns>
        public DataSet GetForSelectionById(int nPatientChargeId)
        {
            // Both tables are keyed by PatientChargeId: the charge row is added under the name
            // "PatientCharges" and its list-view procedures under "PatientChargeProcedures".
            DataSet dsRequired = new DataSet();
            dsRequired.AddDataTables(Client.PatientCharges.GetById(nPatientChargeId), "PatientCharges");
            dsRequired.AddDataTables(Client.PatientChargeProcedures.GetByPatientChargeIdForListView(nPatientChargeId), "PatientChargeProcedures");

            return dsRequired;
        }

        /// <summary>
        /// It Gets the Details of Patient and returns its PatientId for the provided PatientChargeId
        /// </summary>
        /// <param name="nPatientChargeId"></param>
        /// <returns>PatientId</returns>
        public int GetPatientIdById(int nPatientChargeId)
        {
            int nPatientId = 0;

            // Returns 0 when no row exists for the id; SendChargeToPM passes that 0 on to
            // UpdateSent as the patient id.
            DataRow drCharge = Client.PatientCharges.GetById(nPatientChargeId);
            if (drCharge != null)
            {
                nPatientId = Convert.ToInt32(drCharge["patientid"]);
            }

            return nPatientId;
        }

        /// <summary>
        /// It Counts the Number Of Charges for the provided PatientId 
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <returns>Number Of Charges</returns>
        public int CountByPatientId(int nPatientId)
        {
            // Soft-deleted charges are left out of the count, so a patient whose charges are all
            // deleted counts as 0.
            string strQuery = "SELECT COUNT(patientchargeid) FROM PatientCharges WHERE PatientId = ?patientid AND DeletedUserId = 0;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                    {
                                                        { "?patientid", nPatientId }
                                                    };

            return Client.GetValue<int>(strQuery, parameters);
        }

        /// <summary>
        /// It fetches the PatientChargeid for the provided PatientId and ExternalId
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="strExternalId2"></param>
        /// <returns>PatientChargeId</returns>
        public int GetIdByPatientIdAndExternalId2(int nPatientId, string strExternalId2)
        {
            // Soft-deleted charges never match, and the query itself does not limit the result to
            // one row when several charges share the same ExternalId2.
            string strQuery = "SELECT PatientChargeId FROM PatientCharges WHERE PatientId = ?patientid AND ExternalId2 = ?externalid2 AND DeletedUserId = 0;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                    {
                                                        { "?patientid", nPatientId },
                                                        { "?externalid2", strExternalId2 }
                                                    };

            return Client.GetValue<int>(strQuery, parameters);
        }

        /// <summary>
        /// It updates the ExternalId2 for the provided PatientChargeId
        /// </summary>
        /// <param name="nPatientChargeId"></param>
        /// <param name="strExternalId2"></param>
        public void UpdateExternalId2(int nPatientChargeId, string strExternalId2)
        {
            // The row is chosen by PatientChargeId alone, so the new ExternalId2 is written even
            // if the charge is soft-deleted.
            string strQuery = "UPDATE PatientCharges SET ExternalId2 = ?externalid2 WHERE PatientChargeId = ?patientchargeid;";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                    {
                                                        { "?externalid2", strExternalId2 },
                                                        { "?patientchargeid", nPatientChargeId }
                                                    };

            Client.Execute(strQuery, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }
        
        /// <summary>
        /// It is used to Copy the current PatientCharge i.e, to create duplicate PatientCharge with provided PatientChargeId and Creation Date
        /// Returns the Max/Last PatientChargeId.
        /// </summary>
        /// <param name="nPatientChargeId"></param>
        /// <param name="dtCreateDate"></param>
        /// <returns>Max/Last PatientChargeId</returns>
        public int Copy(int nPatientChargeId, DateTime dtCreateDate)
        {
            // These defaults are what gets inserted when GetById finds no row: Insert still runs,
            // with patient id 0, empty codes and zero ids.
            string strChargeName = "";
            string strDiagCode1 = "";
            string strDiagCode2 = "";
            string strDiagCode3 = "";
            string strDiagCode4 = "";
            string strDiagCode5 = "";
            string strDiagCode6 = "";
            string strDiagCode7 = "";
            string strDiagCode8 = "";
            string strDiagCode1Description = "";
            string strDiagCode2Description = "";
            string strDiagCode3Description = "";
            string strDiagCode4Description = "";
            string strDiagCode5Description = "";
            string strDiagCode6Description = "";
            string strDiagCode7Description = "";
            string strDiagCode8Description = "";
            int nDiagCode1ICDVersion = 0;
            int nDiagCode2ICDVersion = 0;
            int nDiagCode3ICDVersion = 0;
            int nDiagCode4ICDVersion = 0;
            int nDiagCode5ICDVersion = 0;
            int nDiagCode6ICDVersion = 0;
            int nDiagCode7ICDVersion = 0;
            int nDiagCode8ICDVersion = 0;
            int nProcFacilityId = 0;
            int nProviderId = 0;
            int nChargeType = 0;
            int nPatientType = 0;
            int nPlaceOfServiceId = 0;
            int nPatientId = 0;

            // The source row is read through Client.PatientCharges, and soft-deleted charges can
            // be copied because GetById does not filter them.
            DataRow drCharge = Client.PatientCharges.GetById(nPatientChargeId);
            if (drCharge != null)
            {
                // Convert.ToInt32 throws on DBNull, so these integer columns must hold values,
                // while DBNull.ToString() yields "" for the text columns.
                nPatientId = Convert.ToInt32(drCharge["patientid"]);
                strChargeName = drCharge["chargename"].ToString();
                nProcFacilityId = Convert.ToInt32(drCharge["procfacilityid"]);
                nProviderId = Convert.ToInt32(drCharge["providerid"]);
                strDiagCode1 = drCharge["diagcode1"].ToString();
                strDiagCode2 = drCharge["diagcode2"].ToString();
                strDiagCode3 = drCharge["diagcode3"].ToString();
                strDiagCode4 = drCharge["diagcode4"].ToString();
                strDiagCode5 = drCharge["diagcode5"].ToString();
                strDiagCode6 = drCharge["diagcode6"].ToString();
                strDiagCode7 = drCharge["diagcode7"].ToString();
                strDiagCode8 = drCharge["diagcode8"].ToString();
                nChargeType = Convert.ToInt32(drCharge["chargetype"]);
                nPatientType = Convert.ToInt32(drCharge["PatientType"]);
                nPlaceOfServiceId = Convert.ToInt32(drCharge["PlaceOfServiceId"]);
                strDiagCode1Description = drCharge["DiagCode1Description"].ToString();
                strDiagCode2Description = drCharge["DiagCode2Description"].ToString();
                strDiagCode3Description = drCharge["DiagCode3Description"].ToString();
                strDiagCode4Description = drCharge["DiagCode4Description"].ToString();
                strDiagCode5Description = drCharge["DiagCode5Description"].ToString();
                strDiagCode6Description = drCharge["DiagCode6Description"].ToString();
                strDiagCode7Description = drCharge["DiagCode7Description"].ToString();
                strDiagCode8Description = drCharge["DiagCode8Description"].ToString();
                nDiagCode1ICDVersion = Convert.ToInt32(drCharge["DiagCode1IcdVersion"]);
                nDiagCode2ICDVersion = Convert.ToInt32(drCharge["DiagCode2IcdVersion"]);
                nDiagCode3ICDVersion = Convert.ToInt32(drCharge["DiagCode3IcdVersion"]);
                nDiagCode4ICDVersion = Convert.ToInt32(drCharge["DiagCode4IcdVersion"]);
                nDiagCode5ICDVersion = Convert.ToInt32(drCharge["DiagCode5IcdVersion"]);
                nDiagCode6ICDVersion = Convert.ToInt32(drCharge["DiagCode6IcdVersion"]);
                nDiagCode7ICDVersion = Convert.ToInt32(drCharge["DiagCode7IcdVersion"]);
                nDiagCode8ICDVersion = Convert.ToInt32(drCharge["DiagCode8IcdVersion"]);
            }

            // The copy takes dtCreateDate as its ChargeDate and the logged-in user as UserID.
            // SentDate, printed date, ExternalId2 and PatientReferringProvider are not carried
            // over, so the copy starts with whatever the table supplies for them.
            int nNewPatientChargeId = Client.PatientCharges.Insert(nPatientId, strChargeName, dtCreateDate, nProcFacilityId, nProviderId, strDiagCode1, strDiagCode2,
                                                                   strDiagCode3, strDiagCode4, strDiagCode5, strDiagCode6, strDiagCode7, strDiagCode8, nChargeType, nPatientType,
                                                                   Client.LoggedUserId, nPlaceOfServiceId, nDiagCode1ICDVersion, nDiagCode2ICDVersion, nDiagCode3ICDVersion,
                                                                   nDiagCode4ICDVersion, nDiagCode5ICDVersion, nDiagCode6ICDVersion, nDiagCode7ICDVersion, nDiagCode8ICDVersion,
                                                                   strDiagCode1Description, strDiagCode2Description, strDiagCode3Description, strDiagCode4Description, strDiagCode5Description,
                                                                   strDiagCode6Description, strDiagCode7Description, strDiagCode8Description);

            // Procedures are read from the source charge id, not from the new one, and an empty or
            // missing result copies none.
            DataSet dsProcedures = Client.PatientChargeProcedures.GetByPatientChargeId(nPatientChargeId);
            if (dsProcedures != null && dsProcedures.Tables.Count > 0 && dsProcedures.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow drProcedure in dsProcedures.Tables[0].Rows)
                {
                    string strProcCode = drProcedure["proccode"].ToString();
                    string strDescription = drProcedure["description"].ToString();
                    string strModifier1 = drProcedure["modifier1"].ToString();
                    string strModifier2 = drProcedure["modifier2"].ToString();
                    string strModifier3 = drProcedure["modifier3"].ToString();
                    string strModifier4 = drProcedure["modifier4"].ToString();
                    // The diagnosis index is copied as it is; the copied procedure points at the
                    // same numbered slot, which Insert filled with the same code.
                    int nDiagIndex = Convert.ToInt32(drProcedure["diagnosis"]);
                    double dbUnits = Convert.ToDouble(drProcedure["units"]);
                    double dbPrice = Convert.ToDouble(drProcedure["price"]);
                    bool bIsCopay = Convert.ToBoolean(drProcedure["iscopay"]);
                    // Reassigning nPlaceOfServiceId no longer affects the charge, which was
                    // inserted above; each copied procedure keeps its own PlaceOfServiceId.
                    nPlaceOfServiceId = Convert.ToInt32(drProcedure["PlaceOfServiceId"]);

                    // Each procedure is re-created under nNewPatientChargeId, with an empty string
                    // in the slot after bIsCopay instead of a value from the source row.
                    Client.PatientChargeProcedures.Insert(nNewPatientChargeId, strProcCode, strDescription, strModifier1, strModifier2, strModifier3, strModifier4, nDiagIndex, dbUnits, dbPrice, bIsCopay, "", nPlaceOfServiceId);
                }
            }

            // The id returned by Insert is passed back to the caller after every procedure has
            // been copied.
            return nNewPatientChargeId;
        }

        /// <summary>
        /// It marks each provided patient charge as sent with the patient's primary medical insurance
        /// </summary>
        /// <param name="lstPatientChargeId"></param>
        public void SendChargeToPM(List<int> lstPatientChargeId)
        {
            // Each id is handled on its own, with several queries per charge and no shared
            // transaction visible here; an empty list does nothing.
            foreach (int nPatientChargeId in lstPatientChargeId)
            {
                // An id with no row yields patient 0, and UpdateSent then looks up insurance for
                // patient 0.
                int nPatientId = GetPatientIdById(nPatientChargeId);
                Client.PatientCharges.UpdateSent(nPatientChargeId, nPatientId);
            }
        }

        /// <summary>
        /// It Updates the SentDate And SentInsurance for the provided PatientChargeId
        /// </summary>
        /// <param name="nPatientChargeId"></param>
        /// <param name="strInsurance"></param>
        private void UpdateSentDateAndInsurance(int nPatientChargeId, string strInsurance)
        {
            // Called by UpdateSent: it sets the sent time with the database's NOW() and stores the
            // insurance text in one statement for one charge.
            string strQuery = "UPDATE PatientCharges SET SentDate = NOW(), SentInsurance = ?strInsurance WHERE PatientChargeId = ?nPatientChargeId";
            Dictionary<string, object> parameters = new Dictionary<string, object>
                                                    {
                                                        { "?strInsurance", strInsurance },
                                                        { "?nPatientChargeId", nPatientChargeId }
                                                    };

            Client.Execute(strQuery, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }
    }
}
