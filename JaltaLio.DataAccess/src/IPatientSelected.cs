/*
 * Declares one read returning a DataRow for a patient id.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    //! \cond
    public interface IPatientSelected : IDataAccessObject
    //! \endcond
    {
        DataRow GetByPatientId(int nPatientId);
    }
}
