/*
 * Declares the data access for registration field settings. Exists, Insert and Update share the
 * same three int keys: field, visibility and system type.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    //! \cond
    public interface IPatientRegistrationFields : IDataAccessObject
    //! \endcond
    {
        DataSet GetAll();

        int Insert(int nField, int nVisibility, int nSystemType, bool bValue);

        void Update(int nField, int nVisibility, int nSystemType, bool bValue);

        bool Exists(int nField, int nVisibility, int nSystemType);

    }
}
