/*
 * Defines the data-access contract for a patient's clinical allergy records. Reads return a
 * DataSet by patient or a DataRow by nCAllergyID. Several Insert overloads return an int, Update
 * variants are keyed by patient id plus nCAllergyID, and Delete takes a restore flag. Besides full
 * entries, dedicated methods insert the NNMA, NKDA and up-to-date records from only a patient id,
 * and update them with an entry date. The overloads that take the clinical reminder arguments
 * carry them alongside the allergy fields in one call.
 */
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IClinicalAllergies : IDataAccessObject
    {
        /// <summary>
        /// bGetDataForMainWindowIcons defaults to false. C# compiles default values into each
        /// caller, so changing the default needs every caller rebuilt.
        /// </summary>
        DataSet GetByPatientForListView(int nPatientId, bool bGetDataForMainWindowIcons = false);
        DataSet GetNotUpToDateByPatientId(int nPatientId);
        /// <summary>
        /// A call with only a patient id gets bOnlyActive as true, so callers must pass false
        /// explicitly for the other behaviour.
        /// </summary>
        DataSet GetByPatientId(int nPatientId, bool bOnlyActive = true);
        DataRow GetById(int nCAllergyID);

        /// <summary>
        /// This is the basic overload: eleven arguments ending in strLexiId. A twelfth string
        /// argument selects the overload taking strDrugDBTypeId instead, because the compiler
        /// resolves the call by argument count and types.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalAllergyId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, DateTime dtEntryDate, string strAllergy, string strDrugClass, string strReaction, bool bActive, string strSeverity, string strComments, bool bMedication, int nCompositeAllergyID, string strLexiId);

        /// <summary>
        /// Extends the basic overload with six clinical reminder arguments, the same set that
        /// Update takes, in the same order.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalAllergyId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, DateTime dtEntryDate, string strAllergy, string strDrugClass, string strReaction, bool bActive, string strSeverity, string strComments, bool bMedication, int nCompositeAllergyID, string strLexiId,
            bool bClinicalReminderChanged, int nPatientClinicalReminderId, DateTime dateClinicalReminderDueDate, int nClinicalReminderUserId, string strClinicalReminderSummary, string strStatus);

        /// <summary>
        /// The NNMA, NKDA and up-to-date inserts need only the patient id and each return an int,
        /// like the full Insert. Each has a matching Update method that takes the record id and an
        /// entry date.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalAllergyId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int InsertNNMA(int nPatientId);

        [TracingParameterSet(TracingParameter.CurrentClinicalAllergyId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int InsertNKDA(int nPatientId);

        [TracingParameterSet(TracingParameter.CurrentClinicalAllergyId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int InsertUpToDate(int nPatientId);

        /// <summary>
        /// Update always takes the clinical reminder set, and no shorter Update overload exists, so
        /// callers with no reminder changes still pass all six arguments.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        [TracingParameterReplace(TracingParameter.CurrentClinicalAllergyId, "nCAllergyID")]
        void Update(int nPatientId, int nCAllergyID, DateTime dtEntryDate, string strAllergy, string strDrugClass, string strReaction, bool bActive, string strSeverity, string strComments, bool bMedication, int nCompositeAllergyID, string strLexiId,
            bool bClinicalReminderChanged, int nPatientClinicalReminderId, DateTime dateClinicalReminderDueDate, int nClinicalReminderUserId, string strClinicalReminderSummary, string strStatus);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        [TracingParameterReplace(TracingParameter.CurrentClinicalAllergyId, "nCAllergyID")]
        void UpdateNKDA(int nPatientId, int nCAllergyID, DateTime dtEntryDate);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        [TracingParameterReplace(TracingParameter.CurrentClinicalAllergyId, "nCAllergyID")]
        void UpdateNNMA(int nPatientId, int nCAllergyID, DateTime dtEntryDate);

        /// <summary>
        /// Takes only the active flag for one record, so the other allergy fields are not resent.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        [TracingParameterReplace(TracingParameter.CurrentClinicalAllergyId, "nCAllergyID")]
        void UpdateActive(int nPatientId, int nCAllergyID, bool bActive);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateUpToDate(int nPatientId, int nCAllergyID, DateTime dtEntryDate);

        /// <summary>
        /// bRestore defaults to false, so a two-argument call takes the non-restore path; pass true
        /// for the other one.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        [TracingParameterReplace(TracingParameter.CurrentClinicalAllergyId, "nCAllergyID")]
        void Delete(int nPatientId, int nCAllergyID, bool bRestore = false);

        /// <summary>
        /// Matches the eleven-argument overload plus strDrugDBTypeId as the final argument, so a
        /// call with exactly twelve arguments binds here.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalAllergyId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, DateTime dtEntryDate, string strAllergy, string strDrugClass, string strReaction, bool bActive, string strSeverity, string strComments, bool bMedication, int nCompositeAllergyID, string strLexiId, string strDrugDBTypeId);

        /// <summary>
        /// This eighteen-argument form puts the clinical reminder set first and then
        /// strDrugDBTypeId. The drug database type therefore comes after strStatus, not directly
        /// after strLexiId as in the twelve-argument form.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalAllergyId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, DateTime dtEntryDate, string strAllergy, string strDrugClass, string strReaction, bool bActive, string strSeverity, string strComments, bool bMedication, int nCompositeAllergyID, string strLexiId,
            bool bClinicalReminderChanged, int nPatientClinicalReminderId, DateTime dateClinicalReminderDueDate, int nClinicalReminderUserId, string strClinicalReminderSummary, string strStatus, string strDrugDBTypeId);
    }
}
