/*
 * Provides gratuity data for bill payments through two DataSet reads, one by bill id for adding
 * and one by payment id for editing. The update receives the gratuity rows as a DataTable.
 */
#region referenced namespaces

using System.Data;
using JaltaLio.Tracing;

#endregion

namespace JaltaLio.DataAccess
{
    public interface IPatientBillPaymentGratuity : IDataAccessObject
    {
        #region Selects

        /// <summary>
        /// Gets items to Insert like providers
        /// </summary>
        DataSet GetToAddByPatientBillId(int nPatientBillId);

        DataSet GetToEditByPatientBillPaymentId(int nPatientBillPaymentId);

        #endregion

        #region Insert/Update

        /// <summary>
        /// Update
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillPaymentId, "nPatientBillPaymentId")]
        void Update(int nPatientBillPaymentId, DataTable dtGratuityDetails);

        #endregion
    }
}
