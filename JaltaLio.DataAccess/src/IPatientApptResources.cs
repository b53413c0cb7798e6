/*
 * Exposes one query that returns a DataSet of appointment resources for an appointment id.
 */
#region referenced namespaces

using System.Data;
using JaltaLio.Tracing;

#endregion

namespace JaltaLio.DataAccess
{
    public interface IPatientApptResources : IDataAccessObject
    {
        #region Selects

        DataSet GetByApptId(int nApptId);

        #endregion
    }
}
