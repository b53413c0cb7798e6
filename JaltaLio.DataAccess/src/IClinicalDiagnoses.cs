/*
 * Defines the data-access contract for a patient's clinical diagnoses: DataSet reads shaped for
 * list views, combo boxes and tree views, lookups by diagnosis code, and writes. Inserts come in
 * several forms: a single entry returning an int, a batch from a DataTable, parallel arrays, and
 * fixed up-to-date or none-indicated entries. Update variants change a whole entry, its active
 * flag, or those fixed entries. Every code lookup pairs the code with an ICD version, so callers
 * must supply both.
 */
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IClinicalDiagnoses : IDataAccessObject
    {
        DataSet GetByPatientForListView(int nPatientId);
        DataSet GetInfoByPatientForListView(int nPatientId);
        DataSet GetByPatientAndDiagCodesForListView(int nPatientId);
        DataSet GetByPatientSelectForListView(int nPatientId);
        DataSet GetByPatientForComboBox(int nPatientId);
        DataSet GetByPatientForTreeView(int nPatientId);
        DataSet GetByPatientId(int nPatientId);
        DataSet GetCurrentByPatientId(int nPatientId);
        DataSet GetByPatientIdandDateForComboBoxs(int nPatientId, DateTime dtEntryDate);
        DataRow GetById(int nCDiagnosisID);
        DataSet GetClinicalDiagnosesAndProceduresForListViews(int nPatientId);
        /// <summary>
        /// Needs both the code and the ICD version, so the same code string under different
        /// versions is looked up separately.
        /// </summary>
        int GetIdByPatientIdAndDiagCode(int nPatientId, string strDiagCode, int nDiagCodeIcdVersion);
        /// <summary>
        /// Returns a bool for a patient, code and ICD version; InsertAndValidateIfAdded accepts the
        /// same three values for each entry.
        /// </summary>
        bool IsAlreadyAddedByPatientId(int nPatientId, string strDiagCode, int nIcdVersion);
        /// <summary>
        /// Returns a count for one code and ICD version; no date argument is passed.
        /// </summary>
        int GetCountByPatientIdAndCurrentDate(int nPatientId, string strDiagCode, int IcdVersion);

        /// <summary>
        /// Single-entry insert returning an int; diagCodeIcdVersion is the last argument, after
        /// nHealthStatusId.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalDiagnosisId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, DateTime dtEntry, string strDiagCode, string strDescription, bool bIsDefault, DateTime dtEnd, bool bLongTerm, bool bactive, string strComments, int nHealthStatusId, int diagCodeIcdVersion);

        /// <summary>
        /// Batch form. Codes and descriptions come from the dtDiagnoses rows, while the date,
        /// flags, comments and health status are passed once for the whole table. It returns
        /// nothing.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalDiagnosisId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Insert(int nPatientId, DateTime dtEntry, DataTable dtDiagnoses, bool bIsDefault, DateTime dtEnd, bool bLongTerm, bool bactive, string strComments, int nHealthStatusId);

        /// <summary>
        /// The three arrays carry a code, a description and an ICD version for each entry; keep
        /// them the same length and in the same order.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalDiagnosisId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void InsertAndValidateIfAdded(int nPatientId, string[] strDiagCode, string[] strDescription, int[] diagCodeIcdVersion);

        [TracingParameterSet(TracingParameter.CurrentClinicalDiagnosisId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void InsertUpToDate(int nPatientId);

        [TracingParameterSet(TracingParameter.CurrentClinicalDiagnosisId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void InsertNoneIndicated(int nPatientId);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        [TracingParameterReplace(TracingParameter.CurrentClinicalDiagnosisId, "nCDiagnosisID")]
        void UpdateActive(int nPatientId, int nCDiagnosisID, bool bActive);

        /// <summary>
        /// Takes only the patient id, unlike UpdateActive, which targets one record by
        /// nCDiagnosisID.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateUpToDateActive(int nPatientId);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateNoneIndicated(int nPatientId, int nCDiagnosisID, DateTime dtEntry);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        [TracingParameterReplace(TracingParameter.CurrentClinicalDiagnosisId, "nCDiagnosisID")]
        void UpdateUpToDate(int nPatientId, int nCDiagnosisID, DateTime dtEntry);

        /// <summary>
        /// Full update; unlike the single-entry Insert, it takes no ICD version argument.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        [TracingParameterReplace(TracingParameter.CurrentClinicalDiagnosisId, "nCDiagnosisID")]
        void Update(int nPatientId, int nCDiagnosisID, DateTime dtEntry, string strDiagCode, string strDescription,
            bool bIsDefault, DateTime dtEnd, bool bLongTerm, bool bActive, string strComments, int nHealthStatusId);

        /// <summary>
        /// Sets the active flag by patient id alone, with no record id.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdateNoneIndicatedActive(int nPatientId, bool bActive);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        [TracingParameterReplace(TracingParameter.CurrentClinicalDiagnosisId, "nCDiagnosisID")]
        void Delete(int nPatientId, int nCDiagnosisID);

        /// <summary>
        /// Three-argument overload that returns a DataTable and carries no tracing attributes. A
        /// call with exactly these three arguments binds here rather than to the void DataTable
        /// overload, which needs all nine.
        /// </summary>
        DataTable Insert(int nPatientId, DateTime dtEntry, DataTable dtDiagnoses);
    }
}
