/*
 * Declares reads and writes of lab results per patient: a list view, a per-patient grid, a single
 * row by id, and an id lookup by requisition string.
 */
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface ILabResults : IDataAccessObject
    {
        DataSet GetForListView();
        DataSet GetByPatientForUltraGrid(int nPatientId);
        DataRow GetById(int nLabResultId);
        /// <summary>
        /// Returns an int id rather than a row.
        /// </summary>
        int GetByRequisition(string strRequisition);

        /// <summary>
        /// Seventeen values, ending with iRead and iDeletedFromTaskList as ints. Update has no
        /// parameters for these two.
        /// </summary>
        int Insert(int nPatientId, string strSpecimen, string strRequisition,
            DateTime dtCollected, DateTime dtReceived, DateTime dtReported, string strOrderPhysician,
            string strLaboratory, int nLaboratoryId, int nPlaceofServiceId, int nSpecimenTypeId,
            int nSpecimenRejectionReasonId, int nSpecimenConditionId, int nOrderPhysicianId, string strNotes, int iRead, int iDeletedFromTaskList);

        /// <summary>
        /// Takes the result id, then the same first fifteen values as Insert, in the same order.
        /// </summary>
        void Update(int nLabResultId, int nPatientId, string strSpecimen, string strRequisition, 
            DateTime dtCollected, DateTime dtReceived, DateTime dtReported, string strOrderPhysician,
            string strLaboratory, int nLaboratoryId, int nPlaceofServiceId, int nSpecimenTypeId, int nSpecimenRejectionReasonId,
            int nSpecimenConditionId, int nOrderPhysicianId, string strNotes);

        void UpdateAsViewed(int nLabResultId);

        /// <summary>
        /// Takes the patient id as well as the result id.
        /// </summary>
        void Delete(int nLabResultId, int nPatientId);
    }
}
