/*
 * Declares the data-access contract for a patient's hospitalization records: a list-view read, an
 * ordered read by patient, a single-row read, insert, full update, an update of the start date
 * only, and delete. Write members carry tracing attributes that name the patient and
 * hospitalization id arguments.
 */
using dataSQL = System.Data.SqlClient;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IClinicalHospitalizations : IDataAccessObject
    {
        DataSet GetByPatientForListView(int nPatientId);
        /// <summary>
        /// The default of true for bOrderByDesc is bound at the call site from this interface, so a
        /// caller typed by the interface gets it whatever default an implementation declares.
        /// </summary>
        DataSet GetByPatientId(int nPatientId, bool bOrderByDesc = true);
        DataRow GetById(int nHospitalizationId);
        [TracingParameterSet(TracingParameter.CurrentClinicalHospitalizationId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, string strType, bool bMultiCare, string strName, string strAddress, string strCity, string strState, string strZipCode, string strOther, string strPhone, string strFax, System.DateTime dtStart, System.DateTime dtEnd, string strReason, string strComment);
        /// <summary>
        /// Update lists the fields in Insert's order and adds nHospitalizationId last. dtStart and
        /// dtEnd are adjacent DateTime arguments, so the compiler does not catch a swap.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalHospitalizationId, "nHospitalizationId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nPatientId, string strType, bool bMultiCare, string strName, string strAddress, string strCity, string strState, string strZipCode, string strOther, string strPhone, string strFax, System.DateTime dtStart, System.DateTime dtEnd, string strReason, string strComment, int nHospitalizationId);
        /// <summary>
        /// Changes only the start date and needs no patient id.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalHospitalizationId, "nHospitalizationId")]
        void UpdateStartDate(int nHospitalizationId, System.DateTime dtStartDate);
        [TracingParameterReplace(TracingParameter.CurrentClinicalHospitalizationId, "nHospitalizationId")]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nHospitalizationId);
    }
}
