/*
 * Exposes one read that returns a DataSet of history rows for a bill payment id.
 */
#region referenced namespaces

using System.Data;

#endregion

namespace JaltaLio.DataAccess
{
    public interface IPatientBillPaymentsHistory : IDataAccessObject
    {
        #region Selects

        DataSet GetByPatientBillPaymentId(int nPatientBillPaymentId);

        #endregion
    }
}
