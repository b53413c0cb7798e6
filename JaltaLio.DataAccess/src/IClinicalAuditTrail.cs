/*
 * Defines the data-access contract for clinical audit trail entries. Insert records an action type
 * for a patient against one record id, or a list of them, in a table. GetForListView reads entries
 * back by the same patient, table and record ids.
 */
using JaltaLio.Tracing;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IClinicalAuditTrail : IDataAccessObject
    {
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "PatientId")]
        void Insert(int nPatientId, int nTableId, int nRecordId, int nActionType, string strComments = "");

        /// <summary>
        /// This is the list form of Insert. strComments defaults to an empty string in both
        /// overloads, so the comment is optional either way.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "PatientId")]
        void Insert(int nPatientId, int nTableId, List<int> lstRecordId, int nActionType, string strComments = "");
        DataSet GetForListView(int nPatientId, int nTableId, int nRecordId);
    }
}
