/*
 * Declares the data-access contract for a patient's massage records: a list-view DataSet, a
 * DataRow by record id, and insert, update and delete. Write members carry tracing attributes that
 * name the patient and massage id arguments.
 */
using dataSQL = System.Data.SqlClient;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IClinicalMassages : IDataAccessObject
    {
        DataSet GetByPatientForListView(int nPatientId);
        DataRow GetById(int nCMassageID);

        [TracingParameterSet(TracingParameter.CurrentClinicalMassageId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, System.DateTime dtEntry, bool bRecentSurgery, bool bRecentInjury, string strMassageFrequency, string strAreasOfFocus, string strMassageType, string strAromaTherapy, string strMusicPreference, string strComments);

        /// <summary>
        /// Update places nCMassageID after nPatientId; apart from that, dtEntry, the two bools and
        /// the six strings follow Insert's order.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalMassageId, "nCMassageID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nPatientId, int nCMassageID, System.DateTime dtEntry, bool bRecentSurgery, bool bRecentInjury, string strMassageFrequency, string strAreasOfFocus, string strMassageType, string strAromaTherapy, string strMusicPreference, string strComments);

        [TracingParameterReplace(TracingParameter.CurrentClinicalMassageId, "nCMassageID")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nCMassageID);
    }
}
