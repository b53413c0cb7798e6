/*
 * Exposes a single enrollment call that takes a patient id and returns a DataSet.
 */
#region referenced namespaces

using System.Data;

#endregion

namespace JaltaLio.DataAccess
{
    public interface IPatientAspire : IDataAccessObject
    {
        #region Public methods

        DataSet Enroll(int nPatientId);
        #endregion
    }
}
