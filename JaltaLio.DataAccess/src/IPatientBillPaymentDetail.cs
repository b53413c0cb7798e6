/*
 * Reads and writes payment detail rows keyed by a bill payment id. It returns the details as a
 * DataSet, returns a payment and a procedure total as doubles, and offers two updates that receive
 * the detail rows as a DataTable.
 */
#region referenced namespaces

using System.Data;
using JaltaLio.Tracing;

#endregion

namespace JaltaLio.DataAccess
{
    public interface IPatientBillPaymentDetail : IDataAccessObject
    {
        #region Selects

        DataSet GetByPatientBillPaymentId(int nPatientBillPaymentId);

        double GetPaymentByPatientBillPaymentId(int nPatientBillPaymentId,
                                                       int nPatientChargeDetailId);

        double GetTotalPatientPaymentsToProcedure(int nPatientChargeDetailId);

        #endregion

        #region Insert/Update

        /// <summary>
        /// This Version1 update takes one more argument than UpdateByPatientBillPaymentId,
        /// nPatientInsuranceId. Both updates link tracing parameters by the strings
        /// "nPatientBillPaymentId" and "nPatientBillId", which must match the parameter names
        /// exactly.
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillPaymentId, "nPatientBillPaymentId")]
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        void UpdateByPatientBillPaymentIdVersion1(int nPatientBillPaymentId, int nPatientBillId, DataTable dtPatientBillPaymentDetails, int nPatientInsuranceId);

        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillPaymentId, "nPatientBillPaymentId")]
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        void UpdateByPatientBillPaymentId(int nPatientBillPaymentId,
                                                 int nPatientBillId,
                                                 DataTable dtPatientBillPaymentDetails);

        #endregion
    }
}
