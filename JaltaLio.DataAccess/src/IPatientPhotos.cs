/*
 * Declares data access for a patient's photo, keyed by patient id: an existence check, a
 * storage-id read, insert and delete. The two writes name nPatientId in their tracing attributes.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public partial interface IPatientPhotos : IDataAccessObject
    {
        bool ExistsByPatientId(int nPatientId);

        int GetStorageIdByPatientId(int nPatientId);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void InsertByPatientId(int nPatientId);

        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void DeleteByPatientId(int nPatientId);
    }
}
