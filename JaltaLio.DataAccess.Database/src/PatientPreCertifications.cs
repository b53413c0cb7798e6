/*
 * Reads and writes pre-certification rows in the PatientPreCertifications table through the shared
 * Client, which supplies the logged-in user, parameterized execution and the sibling data objects
 * this class calls. Creation starts in the public Insert: it gathers the provider, facility,
 * insurance phone, place of service and imported diagnoses from other objects, flattens up to
 * eight diagnoses into numbered slot values, writes the row, and can then import procedures
 * against the new id. Later edits go through Update for the header fields and UpdateDiagnosis for
 * one numbered slot at a time. Deletion only marks the row; the per-patient listing queries filter
 * marked rows out, while the lookups by id still return them. The read methods return raw DataRow
 * or DataSet results, and GetDiagnosesListById turns the eight stored slots back into Diagnosis
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using MySql.Data.MySqlClient;
using static JaltaLio.DataAccess.Database.ICD9cm;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Each record keeps its diagnoses in eight fixed column groups rather than in a child table.
    /// Each group holds a code, an ICD version and a description, numbered 1 to 8. Every method
    /// here that writes or reads diagnoses therefore works in terms of those slot numbers, and a
    /// slot with no diagnosis is stored as an empty code, version 0 and an empty description.
    /// </summary>
    public class PatientPreCertifications : DataAccessObject, IPatientPreCertifications
    {
        /// <summary>
        /// Insert a pre-certification and all its related diagnosis into the database
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="strName"></param>
        /// <param name="dtDate"></param>
        /// <param name="nStatus"></param>
        /// <param name="bInPatient"></param>
        /// <param name="bOBS23hrs"></param>
        /// <param name="bOutPatient"></param>
        /// <param name="strInsurance"></param>
        /// <param name="strReason"></param>
        /// <param name="strLengthTime"></param>
        /// <param name="strPreviousAttempts"></param>
        /// <param name="strComments"></param>
        /// <param name="nPatientInsuranceId"></param>
        /// <param name="nPatientTreatmentPlanid"></param>
        /// <param name="bImportDiagnosis"></param>
        /// <param name="bImportProcedures"></param>
        /// <param name="dtImportStartDate"></param>
        /// <param name="dtImportEndDate"></param>
        /// <returns></returns>
        public int Insert(int nPatientId, string strName, DateTime dtDate, int nStatus, bool bInPatient, bool bOBS23hrs, bool bOutPatient, string strInsurance, string strReason, string strLengthTime, string strPreviousAttempts, string strComments, int nPatientInsuranceId, int nPatientTreatmentPlanid, bool bImportDiagnosis, bool bImportProcedures, DateTime dtImportStartDate, DateTime dtImportEndDate) 
        {
            // Stays 0 unless a treatment plan row is found, and this 0 is then stored as the
            // record's ProcProviderID.
            int nPatientProviderId = 0;
            // Stays 0 when no plan is given or found. The 0 is still passed to the
            // place-of-service lookup and stored as procfacilityid.
            int nFacilityId = 0;
            // An id of 0 or below means no treatment plan is linked, so the plan lookup is skipped
            // entirely.
            if (nPatientTreatmentPlanid > 0)
            {
                DataRow drTreatment = this.Client.PatientTreatmentPlans.GetById(nPatientTreatmentPlanid);
                // A plan id with no row leaves both ids at 0 instead of failing the insert.
                if (drTreatment != null)
                {
                    // The plan supplies the provider and the procedure facility, so at creation a
                    // caller sets them only by choosing a plan. Update can change them later.
                    nPatientProviderId = Convert.ToInt32(drTreatment["providerid"]);
                    nFacilityId = Convert.ToInt32(drTreatment["procfacilityid"]);
                }
            }

            // An empty string, not null, is stored as the phone when no insurance id is given.
            string strInsurancePhone = "";
            if (nPatientInsuranceId > 0)
                strInsurancePhone = this.Client.PatientInsurance.GetPhoneById(nPatientInsuranceId);

            // This lookup also runs when nFacilityId is 0. Whatever it returns for 0 is stored as
            // PlaceOfServiceID.
            int nPlaceOfServiceId = this.Client.ServiceFacilities.GetPlaceOfServiceIdById(nFacilityId);

            // Starts empty so that the slot loop and the procedure import both still work when
            // diagnosis import is off.
            List<Diagnosis> arrDiagnoses = new List<Diagnosis>();
            // The same start and end dates are later used for the procedure import, so both
            // imports cover the same window.
            if (bImportDiagnosis)
                arrDiagnoses = this.Client.ClinicalDiagnoses.GetToImport(nPatientId, dtImportStartDate, dtImportEndDate);

            // These defaults are what an unfilled slot is stored as: an empty code here, version 0
            // and an empty description below.
            string strDxCode1 = "";
            string strDxCode2 = "";
            string strDxCode3 = "";
            string strDxCode4 = "";
            string strDxCode5 = "";
            string strDxCode6 = "";
            string strDxCode7 = "";
            string strDxCode8 = "";

            int nIcdVersion1 = 0;
            int nIcdVersion2 = 0;
            int nIcdVersion3 = 0;
            int nIcdVersion4 = 0;
            int nIcdVersion5 = 0;
            int nIcdVersion6 = 0;
            int nIcdVersion7 = 0;
            int nIcdVersion8 = 0;

            string strDescription1 = "";
            string strDescription2 = "";
            string strDescription3 = "";
            string strDescription4 = "";
            string strDescription5 = "";
            string strDescription6 = "";
            string strDescription7 = "";
            string strDescription8 = "";

            // Maps list position to slot number, so index 0 fills slot 1. With three diagnoses,
            // slots 1 to 3 are filled and slots 4 to 8 keep their defaults. With ten diagnoses,
            // the switch has no case for 9 or 10, so the last two are not stored in the row,
            // although they are still passed to the procedure import below.
            for (int i = 0; i < arrDiagnoses.Count; i++)
            {
                // i + 1 turns the zero-based list index into the one-based slot number used in the
                // column names.
                switch (i + 1)
                {
                    case 1:
                        strDxCode1 = arrDiagnoses[i].Code;
                        nIcdVersion1 = arrDiagnoses[i].IcdVersion;
                        strDescription1 = arrDiagnoses[i].Description;
                        break;
                    case 2:
                        strDxCode2 = arrDiagnoses[i].Code;
                        nIcdVersion2 = arrDiagnoses[i].IcdVersion;
                        strDescription2 = arrDiagnoses[i].Description;
                        break;
                    case 3:
                        strDxCode3 = arrDiagnoses[i].Code;
                        nIcdVersion3 = arrDiagnoses[i].IcdVersion;
                        strDescription3 = arrDiagnoses[i].Description;
                        break;
                    case 4:
                        strDxCode4 = arrDiagnoses[i].Code;
                        nIcdVersion4 = arrDiagnoses[i].IcdVersion;
                        strDescription4 = arrDiagnoses[i].Description;
                        break;
                    case 5:
                        strDxCode5 = arrDiagnoses[i].Code;
                        nIcdVersion5 = arrDiagnoses[i].IcdVersion;
                        strDescription5 = arrDiagnoses[i].Description;
                        break;
                    case 6:
                        strDxCode6 = arrDiagnoses[i].Code;
                        nIcdVersion6 = arrDiagnoses[i].IcdVersion;
                        strDescription6 = arrDiagnoses[i].Description;
                        break;
                    case 7:
                        strDxCode7 = arrDiagnoses[i].Code;
                        nIcdVersion7 = arrDiagnoses[i].IcdVersion;
                        strDescription7 = arrDiagnoses[i].Description;
                        break;
                    case 8:
                        strDxCode8 = arrDiagnoses[i].Code;
                        nIcdVersion8 = arrDiagnoses[i].IcdVersion;
                        strDescription8 = arrDiagnoses[i].Description;
                        break;
                }
            }

            // The named arguments match the flattened parameter list of the overload below, one
            // code, version and description per slot. The int that comes back is used as the new
            // record's id, both for the procedure import and as this method's return value.
            int nPreCertId = this.Client.PatientPreCertifications.Insert(
                                    nPatientId: nPatientId,
                                    strName: strName,
                                    dtDate: dtDate,
                                    intStatus: nStatus,
                                    intFacility: nFacilityId,
                                    bInpatient: bInPatient, 
                                    bOBS23hrs: bOBS23hrs,
                                    bOutPatient: bOutPatient,
                                    strInsurance: strInsurance,
                                    strPhone: strInsurancePhone,
                                    strReason: strReason, 
                                    strLengthTime: strLengthTime, 
                                    strPreviousAttempts: strPreviousAttempts,                                        
                                    strComments: strComments,
                                    strDiagCode1: strDxCode1,
                                    strDiagCode2: strDxCode2, 
                                    strDiagCode3: strDxCode3, 
                                    strDiagCode4: strDxCode4, 
                                    strDiagCode5: strDxCode5, 
                                    strDiagCode6: strDxCode6, 
                                    strDiagCode7: strDxCode7, 
                                    strDiagCode8: strDxCode8,
                                    nPatientInsuranceId: nPatientInsuranceId,
                                    nPlaceOfServiceId: nPlaceOfServiceId,
                                    nProviderID: nPatientProviderId,
                                    nPatientTreatmentPlanid: nPatientTreatmentPlanid,
                                    nDiagCode1IcdVersion: nIcdVersion1,
                                    nDiagCode2IcdVersion: nIcdVersion2,
                                    nDiagCode3IcdVersion: nIcdVersion3,
                                    nDiagCode4IcdVersion: nIcdVersion4,
                                    nDiagCode5IcdVersion: nIcdVersion5,
                                    nDiagCode6IcdVersion: nIcdVersion6,
                                    nDiagCode7IcdVersion: nIcdVersion7,
                                    nDiagCode8IcdVersion: nIcdVersion8,
                                    strDiagCode1Description: strDescription1,
                                    strDiagCode2Description: strDescription2,
                                    strDiagCode3Description: strDescription3,
                                    strDiagCode4Description: strDescription4,
                                    strDiagCode5Description: strDescription5,
                                    strDiagCode6Description: strDescription6,
                                    strDiagCode7Description: strDescription7,
                                    strDiagCode8Description: strDescription8
                                );

            // Runs only after the row exists, because the new id links the imported procedures to
            // it. It receives the whole diagnosis list, including any entries past the eighth
            // slot. When diagnosis import was off, it receives the empty list.
            if (bImportProcedures)
                this.Client.PatientPreCertificationProcedures.InsertFromClinicalProcedures(
                    nPreCertId,
                    nPatientId,
                    dtImportStartDate,
                    dtImportEndDate,
                    arrDiagnoses
                );

            // The id is returned whether or not procedures were imported.
            return nPreCertId;
        }

        /// <summary>
        /// Inserts a pre-certification and its diagnosis
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <param name="strName"></param>
        /// <param name="dtDate"></param>
        /// <param name="intStatus"></param>
        /// <param name="intFacility"></param>
        /// <param name="bInpatient"></param>
        /// <param name="bOBS23hrs"></param>
        /// <param name="bOutPatient"></param>
        /// <param name="strInsurance"></param>
        /// <param name="strPhone"></param>
        /// <param name="strReason"></param>
        /// <param name="strLengthTime"></param>
        /// <param name="strPreviousAttempts"></param>
        /// <param name="strComments"></param>
        /// <param name="strDiagCode1"></param>
        /// <param name="strDiagCode2"></param>
        /// <param name="strDiagCode3"></param>
        /// <param name="strDiagCode4"></param>
        /// <param name="strDiagCode5"></param>
        /// <param name="strDiagCode6"></param>
        /// <param name="strDiagCode7"></param>
        /// <param name="strDiagCode8"></param>
        /// <param name="nPatientInsuranceId"></param>
        /// <param name="nPlaceOfServiceId"></param>
        /// <param name="nProviderID"></param>
        /// <param name="nPatientTreatmentPlanid"></param>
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
        /// <returns></returns>
        private int Insert(int nPatientId, string strName, DateTime dtDate, int intStatus,int intFacility,
            bool bInpatient, bool bOBS23hrs, bool bOutPatient, string strInsurance,string strPhone, 
            string strReason, string strLengthTime, string strPreviousAttempts, string strComments, 
            string strDiagCode1, string strDiagCode2, string strDiagCode3, string strDiagCode4, string strDiagCode5, 
            string strDiagCode6, string strDiagCode7, string strDiagCode8,
            int nPatientInsuranceId, int nPlaceOfServiceId, int nProviderID, int nPatientTreatmentPlanid,
            int nDiagCode1IcdVersion, int nDiagCode2IcdVersion, int nDiagCode3IcdVersion, int nDiagCode4IcdVersion, int nDiagCode5IcdVersion,
            int nDiagCode6IcdVersion, int nDiagCode7IcdVersion, int nDiagCode8IcdVersion,
            string strDiagCode1Description, string strDiagCode2Description, string strDiagCode3Description, string strDiagCode4Description, 
            string strDiagCode5Description, string strDiagCode6Description, string strDiagCode7Description, string strDiagCode8Description) 
        {
            // ?dtDate appears twice in VALUES, so the pre-certification date is also written as
            // createddate, and createduserid comes from the logged-in user. The insurance text
            // goes to the insuranceid column, while the numeric patient insurance id goes to
            // InsuranceID1. Authorization and ReferralNumber are not written here; only Update
            // sets them.
            string query = @"INSERT INTO PatientPreCertifications 
                        ( patientid, precertificationname, precertificationdate, createduserid, createddate, certstatus, procfacilityid, inpatient, obs23hrs, outpatient, insuranceid, phonenumber, reason, lengthtime, previousattempts, comments, diagcode1, diagcode2, diagcode3, diagcode4, diagcode5, diagcode6, diagcode7, diagcode8, InsuranceID1, PlaceOfServiceID, ProcProviderID, PatientTreatmentPlanid, 
                            diagCode1IcdVersion, diagCode2IcdVersion, diagCode3IcdVersion, diagCode4IcdVersion, diagCode5IcdVersion, diagCode6IcdVersion, diagCode7IcdVersion, diagCode8IcdVersion, 
                            diagCode1Description, diagCode2Description, diagCode3Description, diagCode4Description, diagCode5Description, diagCode6Description, diagCode7Description, diagCode8Description ) 
                        VALUES
                        ( ?intPatientId, ?strName, ?dtDate, ?userId,?dtDate, ?intStatus,?intFacility, ?bInpatient, ?bOBS23hrs, ?bOutPatient, ?strInsurance, ?strPhone, ?strReason, ?strLengthTime, ?strPreviousAttempts, ?strComments,?strDiagCode1,?strDiagCode2,?strDiagCode3,?strDiagCode4,?strDiagCode5,?strDiagCode6,?strDiagCode7,?strDiagCode8,?nPatientInsuranceId, ?nPlaceOfServiceId, ?nProviderID, ?nPatientTreatmentPlanid, 
                            ?diagCode1IcdVersion, ?diagCode2IcdVersion, ?diagCode3IcdVersion, ?diagCode4IcdVersion, ?diagCode5IcdVersion, ?diagCode6IcdVersion, ?diagCode7IcdVersion, ?diagCode8IcdVersion, 
                            ?diagCode1Description, ?diagCode2Description, ?diagCode3Description, ?diagCode4Description, ?diagCode5Description, ?diagCode6Description, ?diagCode7Description, ?diagCode8Description )";

            // Each ?name in the VALUES list is filled from the key of the same text here. When a
            // column is added or renamed, keep the placeholders and the keys in step.
            Dictionary<string, object> dParams = new Dictionary<string, object>() 
            {
                { "?intPatientId", nPatientId },
                { "?strName", strName },
                { "?dtDate", dtDate },
                { "?userId", this.Client.LoggedUserId },
                { "?intStatus", intStatus },
                { "?intFacility", intFacility },
                { "?bInpatient", bInpatient },
                { "?bOBS23hrs", bOBS23hrs },
                { "?bOutPatient", bOutPatient },
                { "?strInsurance", strInsurance },
                { "?strPhone", strPhone },
                { "?strReason", strReason },
                { "?strLengthTime", strLengthTime },
                { "?strPreviousAttempts", strPreviousAttempts },
                { "?strComments", strComments },
                { "?strDiagCode1", strDiagCode1 },
                { "?strDiagCode2", strDiagCode2 },
                { "?strDiagCode3", strDiagCode3 },
                { "?strDiagCode4", strDiagCode4 },
                { "?strDiagCode5", strDiagCode5 },
                { "?strDiagCode6", strDiagCode6 },
                { "?strDiagCode7", strDiagCode7 },
                { "?strDiagCode8", strDiagCode8 },
                { "?nPatientInsuranceId", nPatientInsuranceId },
                { "?nPlaceOfServiceId", nPlaceOfServiceId },
                { "?nProviderID", nProviderID },
                { "?nPatientTreatmentPlanid", nPatientTreatmentPlanid },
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

            // Its int result is what the public Insert treats as the new pre-certification id.
            return this.Client.Execute(query, dParams);
        }

        /// <summary>
        /// Updates the pre-certifications information
        /// </summary>
        /// <param name="nPreCertificationID"></param>
        /// <param name="nPatientId"></param>
        /// <param name="strName"></param>
        /// <param name="dtDate"></param>
        /// <param name="intStatus"></param>
        /// <param name="intFacility"></param>
        /// <param name="bInpatient"></param>
        /// <param name="bOBS23hrs"></param>
        /// <param name="bOutPatient"></param>
        /// <param name="strInsurance"></param>
        /// <param name="strPhone"></param>
        /// <param name="strReason"></param>
        /// <param name="strLengthTime"></param>
        /// <param name="strPreviousAttempts"></param>
        /// <param name="strComments"></param>
        /// <param name="nProviderID"></param>
        /// <param name="strAuthorization"></param>
        /// <param name="strReferralNumber"></param>
        /// <param name="nPatientTreatmentPlanid"></param>
        public void Update(int nPreCertificationID, int nPatientId, string strName, DateTime dtDate, int intStatus, int intFacility,
            bool bInpatient, bool bOBS23hrs, bool bOutPatient, string strInsurance, string strPhone, string strReason, string strLengthTime,
            string strPreviousAttempts, string strComments, int nProviderID, string strAuthorization, string strReferralNumber, int nPatientTreatmentPlanid)
        {
            // completeduserid and completedddate are overwritten on every call with the current
            // user and dtDate, so they reflect the latest save. The patientid column, the creation
            // columns and the diagnosis slots are not in the SET list; diagnosis slots change only
            // through UpdateDiagnosis.
            string query = @"UPDATE PatientPreCertifications SET precertificationname=?strName, completeduserid=?userId, completedddate=?dtDate, certstatus=?intStatus, 
                            procfacilityid=?intFacility, inpatient=?bInpatient, obs23hrs=?bOBS23hrs, outpatient=?bOutPatient, insuranceid=?strInsurance, phonenumber=?strPhone, 
                            reason=?strReason, lengthtime=?strLengthTime, previousattempts=?strPreviousAttempts, comments=?strComments, ProcProviderID = ?nProviderID, 
                            Authorization = ?strAuthorization, ReferralNumber = ?ReferralNumber, PatientTreatmentPlanid = ?PatientTreatmentPlanid 
                        WHERE patientprecertificationid=?nPreCertificationID";

            // Keys must match the placeholders in the query text, not the C# parameter names. For
            // example, strReferralNumber is bound as ?ReferralNumber and nPatientTreatmentPlanid
            // as ?PatientTreatmentPlanid.
            Dictionary<string, object> dParams = new Dictionary<string, object>() 
            {
                { "?nPreCertificationID", nPreCertificationID },
                { "?strName", strName },
                { "?dtDate", dtDate },
                { "?userId", this.Client.LoggedUserId },
                { "?intStatus", intStatus },
                { "?intFacility", intFacility },
                { "?bInpatient", bInpatient },
                { "?bOBS23hrs", bOBS23hrs },
                { "?bOutPatient", bOutPatient },
                { "?strInsurance", strInsurance },
                { "?strPhone", strPhone },
                { "?strReason", strReason },
                { "?strLengthTime", strLengthTime },
                { "?strPreviousAttempts", strPreviousAttempts },
                { "?strComments", strComments },
                { "?nProviderID", nProviderID },
                { "?strAuthorization", strAuthorization },
                { "?ReferralNumber", strReferralNumber },
                { "?PatientTreatmentPlanid", nPatientTreatmentPlanid }
            };

            // Nothing from Execute is passed back, so a caller cannot tell from this method
            // whether a row matched nPreCertificationID.
            this.Client.Execute(query, dParams);
        }

        /// <summary>
        /// Updates a diagnosis field related to the given precertification id
        /// </summary>
        /// <param name="nPatientPreCertificationId"></param>
        /// <param name="nDiagIndex"></param>
        /// <param name="strDiagCode"></param>
        /// <param name="strDescription"></param>
        /// <param name="nIcdVersion"></param>
        public void UpdateDiagnosis(int nPatientPreCertificationId, int nDiagIndex, string strDiagCode, string strDescription, int nIcdVersion)
        {
            // Column names cannot be bound as SQL parameters, so the slot number is built into the
            // names as text. nDiagIndex 3 gives diagcode3, diagCode3IcdVersion and
            // diagCode3Description. Only 1 to 8 match the slot columns that Insert writes.
            string strDiagCodeFieldName = "diagcode" + nDiagIndex.ToString();
            string strIcdVersionFiledName = "diagCode" + nDiagIndex.ToString() + "IcdVersion";
            string strDescriptionFiledName = "diagCode" + nDiagIndex.ToString() + "Description";

            // The three ...Field markers are text swapped out below and are never bound. Only
            // ?diagcode, ?IcdVersion, ?Description and ?PatientPreCertificationId are bound as
            // parameters.
            string query = "UPDATE PatientPreCertifications SET ?diagcodeField = ?diagcode, ?IcdVersionField = ?IcdVersion, ?DescriptionField = ?Description WHERE PatientPreCertificationId = ?PatientPreCertificationId";
            // Replace matches the whole ?diagcodeField token, so the ?diagcode value marker, which
            // shares its prefix, is left in place for binding.
            query = query.Replace("?diagcodeField", strDiagCodeFieldName);
            query = query.Replace("?IcdVersionField", strIcdVersionFiledName);
            query = query.Replace("?DescriptionField", strDescriptionFiledName);
            
            Dictionary<string, object> dParams = new Dictionary<string, object>() 
            {
                { "?diagcode", strDiagCode },
                { "?IcdVersion", nIcdVersion },
                { "?Description", strDescription },
                { "?PatientPreCertificationId", nPatientPreCertificationId }
            };

            // Only the one slot is written; the other seven slots and the header fields keep their
            // stored values.
            this.Client.Execute(query, dParams);
        }

        /// <summary>
        /// Mark precertification as deleted
        /// </summary>
        /// <param name="nPreCertificationId"></param>
        /// <param name="nPatientId"></param>

        public void Delete(int nPreCertificationId, int nPatientId)
        {            
            // Marks the row instead of removing it, stamping it with the logged-in user and the
            // database server's NOW(). Both the record id and the patient id must match, so a pair
            // that does not belong together updates nothing. GetByPatientId and
            // GetByPatientForComboBox skip rows whose deleteduserid is not 0, while GetById,
            // GetAllById and GetDiagnosis do not filter and still return marked rows.
            string query = "UPDATE PatientPreCertifications SET DeletedUserid = ?userid, DeletedDate = NOW() WHERE PatientPrecertificationId = ?precertificationid AND PatientId = ?patientid";

            Dictionary<string, object> dParams = new Dictionary<string, object>() 
            {
                { "?userid", this.Client.LoggedUserId },
                { "?precertificationid", nPreCertificationId },
                { "?patientid", nPatientId }
            };

            this.Client.Execute(query, dParams);
        }

        /// <summary>
        /// Unlinks the precertifications from the given treatment pathway
        /// </summary>
        /// <param name="nPatientTreatmentPlanId"></param>
        public void DeleteByTreatmentPathway(int nPatientTreatmentPlanId)
        {            
            // Clears the link rather than deleting anything. Every pre-certification pointing at
            // the plan, for any patient, gets its facility, provider and plan id set to 0, the
            // same values Insert stores when no plan is given. These rows stay visible in the
            // patient lists.
            string query = @"UPDATE PatientPreCertifications SET procfacilityid=0, ProcProviderID=0, PatientTreatmentPlanid=0 WHERE PatientTreatmentPlanid=?nPatientTreatmentPlanid";

            Dictionary<string, object> dParams = new Dictionary<string, object>() 
            {
                { "?nPatientTreatmentPlanid", nPatientTreatmentPlanId }
            };

            this.Client.Execute(query, dParams);
        }

        /// <summary>
        /// GetAllById
        /// </summary>
        /// <param name="nPatientPreCertificationId"> </param>
        /// <returns>PreCertifications selected by ID</returns>
        public DataRow GetAllById(int nPatientPreCertificationId)
        {
            // SELECT * is used because callers such as GetDiagnosesListById need the IcdVersion
            // and Description slot columns, which GetById does not select.
            string strQuery = @"SELECT * FROM PatientPreCertifications WHERE patientprecertificationid=?patientprecertificationid";
            Dictionary<string, object> paramValues = new Dictionary<string, object>()
            {
                {"?patientprecertificationid", nPatientPreCertificationId}
            };

            return this.Client.GetDataRow(strQuery, paramValues);
        }

        /// <summary>
        /// GetById
        /// </summary>
        /// <param name="nPatientPreCertificationId"> </param>
        /// <returns>PreCertifications selected by ID</returns>
        public DataRow GetById(int nPatientPreCertificationId)
        {
            // Returns a fixed subset of columns. It includes the eight diagnosis codes but not
            // their versions or descriptions, and it includes Authorization but not ReferralNumber
            // or the created, completed and deleted columns. GetForSelectionById puts this row
            // into its result set, so a column that its consumers need has to be added here.
            string strQuery = @"
                SELECT 
                    patientprecertificationid, 
                    precertificationname, 
                    precertificationdate, 
                    certstatus, 
                    procfacilityid, 
                    inpatient, 
                    obs23hrs, 
                    outpatient, 
                    insuranceid, 
                    phonenumber, 
                    reason, 
                    lengthtime, 
                    previousattempts, 
                    comments, 
                    diagcode1, 
                    diagcode2, 
                    diagcode3, 
                    diagcode4, 
                    diagcode5, 
                    diagcode6, 
                    diagcode7, 
                    diagcode8, 
                    EnsAccountID, 
                    InsuranceID2, 
                    PlaceOfServiceID, 
                    InsuranceID1, 
                    ProcProviderID, 
                    CertificationTypeCode, 
                    ReleaseInfoCode, 
                    Authorization, 
                    PatientTreatmentPlanid
                FROM PatientPreCertifications 
                WHERE patientprecertificationid=?patientprecertificationid";
            Dictionary<string, object> paramValues = new Dictionary<string, object>()
            {
                {"?patientprecertificationid", nPatientPreCertificationId}
            };

            return this.Client.GetDataRow(strQuery, paramValues);
        }

        /// <summary>
        /// GetByPatientForListView
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <returns>All dataset Precertification by patient</returns>
        public DataSet GetByPatientForListView(int nPatientId)
        {
            // Delegates to GetByPatientId, so the list view gets the status as text and the linked
            // bill ids in Tag1.
            return this.GetByPatientId(nPatientId);
        }

        /// <summary>
        /// GetByPatientForComboBox
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <returns>All dataset Precertification by patient</returns>
        public DataSet GetByPatientForComboBox(int nPatientId)
        {
            // Builds one label per row. With an empty Authorization the label reads MM/DD/YYYY -
            // name (status); otherwise it reads MM/DD/YYYY - name - Auth #value (status). For
            // example, status 1 with authorization A1 gives "... - Auth #A1 (Approved)". Status
            // codes outside 0 to 3 give empty parentheses.
            string strQuery = 
                @"
                SELECT 
	                patientprecertificationid, 
	                IF(LENGTH(Authorization) = 0,
		                CONCAT(
			                DATE_FORMAT(precertificationdate,  '%m/%d/%Y'), 
			                ' - ',  
			                precertificationname, 
			                ' (',  
			                CASE certstatus
				                WHEN 0 THEN 'Open'
				                WHEN 1 THEN 'Approved'
				                WHEN 2 THEN 'Denied'
				                WHEN 3 THEN 'Not Required'
				                ELSE ''
			                END, 
			                ')'),
		                CONCAT(
			                DATE_FORMAT(precertificationdate, '%m/%d/%Y'), 
			                ' - ',  
			                precertificationname, 
			                ' - Auth #', 
			                Authorization, 
			                ' (', 
			                CASE certstatus
				                WHEN 0 THEN 'Open'
				                WHEN 1 THEN 'Approved'
				                WHEN 2 THEN 'Denied'
				                WHEN 3 THEN 'Not Required'
				                ELSE ''
			                END, 
			                ')')
	                ) AS Description
                FROM patientprecertifications 
                WHERE patientid= ?patientid 
                  AND deleteduserid = 0 
                ORDER BY PrecertificationDate DESC, PrecertificationName";

            Dictionary<string, object> paramValues = new Dictionary<string, object>()
            {
                {"?patientid", nPatientId}
            };

            // Rows marked deleted are left out. The newest date comes first, with ties ordered by
            // name, so the first entry is the latest pre-certification.
            return this.Client.GetDataSet(strQuery, paramValues);
        }

        /// <summary>
        /// GetByPatientId
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <returns>All dataset Precertifications by Patient</returns>
        public DataSet GetByPatientId(int nPatientId)
        {
            // The LEFT JOIN keeps pre-certifications that have no bills, and GROUP BY collapses
            // each record's bill matches back into one row. GROUP_CONCAT lists the linked bill ids
            // in ascending order, comma separated, in Tag1: bills 12 and 7 give "7,12". With no
            // bills it yields NULL, which IFNULL turns into an empty string. CertStatus comes back
            // as text, so the numeric status code is not in this result.
            string strQuery = @"
                        SELECT
                            PtPreCert.PatientPreCertificationId,
                            PtPreCert.PreCertificationDate,
                            PtPreCert.PreCertificationName,
                            PtPreCert.InsuranceId,
                            CASE PtPreCert.CertStatus
                            WHEN 0 THEN 'Open'
                            WHEN 1 THEN 'Approved'
                            WHEN 2 THEN 'Denied'
                            WHEN 3 THEN 'Not Required'
                            ELSE ''
                            END AS CertStatus,
                            PtPreCert.Authorization,
                            IFNULL(GROUP_CONCAT(PatientBills.PatientBillId ORDER BY PatientBills.PatientBillId SEPARATOR ','), '') AS Tag1
                        FROM PatientPreCertifications AS PtPreCert
                        LEFT JOIN PatientBills ON(PatientBills.PatientPreCertificationId = PtPreCert.PatientPreCertificationId)
                        WHERE PtPreCert.PatientId = ?patientid
                            AND PtPreCert.DeletedUserId = 0
                        GROUP BY
                            PtPreCert.PatientPreCertificationId
                        ORDER BY
                            PtPreCert.PreCertificationDate Desc, PtPreCert.PreCertificationName";

            Dictionary<string, object> paramValues = new Dictionary<string, object>()
            {
                {"?patientid", nPatientId}
            };

            // The row order matters to GetIdByPatientId, which uses only the first row.
            return this.Client.GetDataSet(strQuery, paramValues);
        }

        /// <summary>
        /// Gets the diagnosis(es) of the given Precertification ID
        /// </summary>
        /// <param name="nPatientPreCertificationId"></param>
        /// <returns></returns>
        public DataRow GetDiagnosis(int nPatientPreCertificationId)
        {
            string strQuery = @"SELECT 
                                diagcode1, diagcode2, diagcode3, diagcode4, 
                                diagcode5, diagcode6, diagcode7, diagcode8, 
                                diagCode1IcdVersion, diagCode2IcdVersion, diagCode3IcdVersion, diagCode4IcdVersion, 
                                diagCode5IcdVersion, diagCode6IcdVersion, diagCode7IcdVersion, diagCode8IcdVersion, 
                                diagCode1Description, diagCode2Description, diagCode3Description, diagCode4Description, 
                                diagCode5Description, diagCode6Description, diagCode7Description, diagCode8Description 
                            FROM PatientPreCertifications WHERE PatientPreCertificationId = ?PatientPreCertificationId";

            Dictionary<string, object> paramValues = new Dictionary<string, object>()
            {
                {"?PatientPreCertificationId", nPatientPreCertificationId}
            };

            // Returns the raw slot columns as one row and, unlike the listing queries, does not
            // skip rows marked deleted.
            return this.Client.GetDataRow(strQuery, paramValues);
        }

        /// <summary>
        /// GetIdByPatientId
        /// </summary>
        /// <param name="nPatientId"></param>
        /// <returns>Rescovery PreCertificationId by patient</returns>
        public int GetIdByPatientId(int nPatientId)
        {
 	        // Reuses GetByPatientId, so the result follows its filter and order: the non-deleted
 	        // record with the latest PreCertificationDate, with ties broken by name.
 	        DataSet dsData = this.GetByPatientId(nPatientId);
            // The loop returns on its first iteration, so only the first row is ever read.
            if (dsData != null)
                if (dsData.Tables.Count > 0)
                    foreach (DataRow row in dsData.Tables[0].Rows)
                        return Convert.ToInt32(row["patientprecertificationid"]);
            // 0 is returned when no data set or table comes back, or when the patient has no
            // non-deleted pre-certification.
            return 0;
        }

        /// <summary>
        /// Gets all the data needed to show precertification in dialog
        /// </summary>
        /// <param name="nPreCertificationId"></param>
        /// <param name="nPatientId"></param>
        /// <returns></returns>
        public DataSet GetForSelectionById(int nPreCertificationId, int nPatientId)
        {
            // Bundles four results under fixed table names, and those names are how each table is
            // found in the returned set. The first entry comes from the single row that GetById
            // returns. The next two are lists for the same pre-certification. The last is the
            // patient's treatment plans.
            DataSet dsData = new DataSet();
            dsData.AddDataTables(this.Client.PatientPreCertifications.GetById(nPreCertificationId), "PatientPreCertifications");
            dsData.AddDataTables(this.Client.PatientPreCertificationProcedures.GetByPatientPreCertificationIdForListView(nPreCertificationId), "PatientPreCertificationProcedures");
            dsData.AddDataTables(this.Client.PatientPreCertificationCommunications.GetByPreCertificationId(nPreCertificationId), "PatientPreCertificationCommunications");
            // This table is keyed by patient, not by pre-certification, so nPatientId must be the
            // patient who owns nPreCertificationId for the plan choices to match.
            dsData.AddDataTables(this.Client.PatientTreatmentPlans.GetPatientIdForComboBox(nPatientId), "PatientTreatmentPlans");
            return dsData;
        }
        
        /// <summary>
        /// Gets the diagnosis(es) of the given Precertification ID
        /// </summary>
        /// <param name="nPreCertificationId"></param>
        /// <returns></returns>
        public List<Diagnosis> GetDiagnosesListById(int nPreCertificationId)
        {
            // Uses GetAllById rather than GetById because only the full row contains the
            // IcdVersion and Description columns.
            DataRow drPreCert = this.Client.PatientPreCertifications.GetAllById(nPreCertificationId);

            // Convert.ToString turns a database NULL into an empty string, so a missing code reads
            // as "" just like a slot that Insert left empty.
            string strDx1 = Convert.ToString(drPreCert["DiagCode1"]);
            string strDx2 = Convert.ToString(drPreCert["DiagCode2"]);
            string strDx3 = Convert.ToString(drPreCert["DiagCode3"]);
            string strDx4 = Convert.ToString(drPreCert["DiagCode4"]);
            string strDx5 = Convert.ToString(drPreCert["DiagCode5"]);
            string strDx6 = Convert.ToString(drPreCert["DiagCode6"]);
            string strDx7 = Convert.ToString(drPreCert["DiagCode7"]);
            string strDx8 = Convert.ToString(drPreCert["DiagCode8"]);
            
            string strDx1Desc = Convert.ToString(drPreCert["DiagCode1Description"]);
            string strDx2Desc = Convert.ToString(drPreCert["DiagCode2Description"]);
            string strDx3Desc = Convert.ToString(drPreCert["DiagCode3Description"]);
            string strDx4Desc = Convert.ToString(drPreCert["DiagCode4Description"]);
            string strDx5Desc = Convert.ToString(drPreCert["DiagCode5Description"]);
            string strDx6Desc = Convert.ToString(drPreCert["DiagCode6Description"]);
            string strDx7Desc = Convert.ToString(drPreCert["DiagCode7Description"]);
            string strDx8Desc = Convert.ToString(drPreCert["DiagCode8Description"]);

            // Convert.ToInt32 needs a value in each version column. Slots that Insert leaves empty
            // are stored with 0, which converts to 0.
            int nDx1IcdVersion = Convert.ToInt32(drPreCert["DiagCode1IcdVersion"]);
            int nDx2IcdVersion = Convert.ToInt32(drPreCert["DiagCode2IcdVersion"]);
            int nDx3IcdVersion = Convert.ToInt32(drPreCert["DiagCode3IcdVersion"]);
            int nDx4IcdVersion = Convert.ToInt32(drPreCert["DiagCode4IcdVersion"]);
            int nDx5IcdVersion = Convert.ToInt32(drPreCert["DiagCode5IcdVersion"]);
            int nDx6IcdVersion = Convert.ToInt32(drPreCert["DiagCode6IcdVersion"]);
            int nDx7IcdVersion = Convert.ToInt32(drPreCert["DiagCode7IcdVersion"]);
            int nDx8IcdVersion = Convert.ToInt32(drPreCert["DiagCode8IcdVersion"]);

            List<Diagnosis> arrDaignoses = new List<Diagnosis>();
            // Always holds exactly eight entries in slot order, empty slots included, so list
            // index 0 is slot 1. Callers that want only filled slots have to skip the entries with
            // empty codes themselves.
            arrDaignoses.AddRange(new Diagnosis[]
            {
                new Diagnosis(strDx1, strDx1Desc, nDx1IcdVersion),
                new Diagnosis(strDx2, strDx2Desc, nDx2IcdVersion),
                new Diagnosis(strDx3, strDx3Desc, nDx3IcdVersion),
                new Diagnosis(strDx4, strDx4Desc, nDx4IcdVersion),
                new Diagnosis(strDx5, strDx5Desc, nDx5IcdVersion),
                new Diagnosis(strDx6, strDx6Desc, nDx6IcdVersion),
                new Diagnosis(strDx7, strDx7Desc, nDx7IcdVersion),
                new Diagnosis(strDx8, strDx8Desc, nDx8IcdVersion)
            });

            return arrDaignoses;
        }
    }
}
