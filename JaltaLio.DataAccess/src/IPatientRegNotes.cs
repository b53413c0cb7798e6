/*
 * Declares a single write that takes a patient id and a notes string.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    //! \cond
    public interface IPatientRegNotes : IDataAccessObject
    //! \endcond
    {
        void UpdateRftNotes(int nPatientId, string strRegNotes);
    }
}
