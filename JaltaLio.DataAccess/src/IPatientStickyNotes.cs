/*
 * Declares per-patient sticky notes held as a single string that can be read, written with Update,
 * or deleted. Both writes name nPatientId for tracing.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    //! \cond
    public interface IPatientStickyNotes : IDataAccessObject
    //! \endcond
    {

        string GetStickyNotesByPatientId(int nPatientId);


        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Update(int nPatientId, string strStickyNotes);


        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void Delete(int nPatientId);
    }
}
