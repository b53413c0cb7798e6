/*
 * Declares the data access for a patient's procedures of interest, with one category added or
 * removed per call. It also offers list-view reads, an existence check and a batch Update.
 */
using JaltaLio.Tracing;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    //! \cond
    public interface IPatientProceduresOfInterest2 : IDataAccessObject
    //! \endcond
    {
        [TracingParameterSet(TracingParameter.CurrentPatientProceduresOfInterest2Id)]
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        int Insert(int nPatientId, int nProcedureCategoryId);

        /// <summary>
        /// Deletion is by patient and category id, not by a row id.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId, int nProcedureCategoryId);

        DataSet GetForListView();

        DataSet GetByPatientForListView(int nPatientId);

        DataSet GetByPatientForCheckListView(int nPatientId);

        bool ExistsByPatientAndProcedureCategory(int nPatientId, int nProcedureCategoryId);

        /// <summary>
        /// Update takes the selected and unselected category ids as two lists for one patient, with
        /// computer and user names. It carries no tracing attribute.
        /// </summary>
        void Update(List<int> nProcedureSelectedIds, List<int> nProcedureNotSelectedIds, int nPatientId, string strComputerName, string strUserName);
    }
}
