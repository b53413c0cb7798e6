/*
 * Declares the data-access contract for a patient's family-history entries. It offers list-view
 * and info DataSets by patient, a DataRow by entry id, insert, full update, an update of the entry
 * date only, and delete. Write members carry tracing attributes that name the patient and entry id
 * arguments.
 */
using dataSQL = System.Data.SqlClient;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IClinicalFamilyHistory : IDataAccessObject
    {
        DataSet GetByPatientForListView(int nPatientId);
        DataSet GetInfoByPatientId(int nPatientId);
        DataRow GetById(int nFamilyHistory);
        [TracingParameterSet(TracingParameter.CurrentClinicalFamilyHistoryId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, System.DateTime dtEntry, int nFamilyHistoryDescriptionId, string strRelationship, string strComments);
        /// <summary>
        /// Unlike Insert, Update puts dtEntry last, after the strings, so arguments cannot be
        /// carried over from an Insert call in the same order.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalFamilyHistoryId, "nFamilyHistoryId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nPatientId, int nFamilyHistoryId, int nFamilyHistoryDescriptionId, string strRelationship, string strComments, System.DateTime dtEntry);
        /// <summary>
        /// Changes only the date and is keyed by the entry id alone, with no patient argument, so
        /// its tracing attribute replaces only the entry id.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalFamilyHistoryId, "nFamilyHistoryId")]
        void UpdateEntryDate(int nFamilyHistoryId, System.DateTime dtDate);
        [TracingParameterReplace(TracingParameter.CurrentClinicalFamilyHistoryId, "nClinicalfamilyhistoryid")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nClinicalfamilyhistoryid);
    }
}
