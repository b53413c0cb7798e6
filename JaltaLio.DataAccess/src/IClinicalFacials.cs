/*
 * Declares the data-access contract for a patient's facial treatment records: a list-view DataSet
 * by patient, a single DataRow by record id, and insert, update and delete. Write members carry
 * tracing attributes tied to the patient id and the facial record id.
 */
using dataSQL = System.Data.SqlClient;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IClinicalFacials : IDataAccessObject
    {
        DataSet GetByPatientForListView(int nPatientId);
        DataRow GetById(int nCFacialID);
        [TracingParameterSet(TracingParameter.CurrentClinicalFacialId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, System.DateTime dtEntry, string strFacialType, string strSkinType, string strModalities, string strExtractions, string strProducts, string strComments);
        /// <summary>
        /// Update takes the record id second, after nPatientId, while Insert has no record id and
        /// returns an int. The six string fields appear in the same order in both.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalFacialId, "nCFacialID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nPatientId, int nCFacialID, System.DateTime dtEntry, string strFacialType, string strSkinType, string strModalities, string strExtractions, string strProducts, string strComments);
        [TracingParameterReplace(TracingParameter.CurrentClinicalFacialId, "nCFacialID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nCFacialID);
    }
}
