/*
 * Handles adjustment rows attached to a bill payment and a charge detail. Insert,
 * GetByPatientBillPaymentId, GetTotal and HasByPatientBillPaymentId take that id pair. Update,
 * Delete and GetById take the single adjustment id instead. Amounts and units are doubles, each
 * row carries a claim adjustment reason id, and GetTotal and the presence check return a double
 * and a bool.
 */
#region referenced namespaces

using System.Data;

#endregion

namespace JaltaLio.DataAccess
{
    public interface IPatientBillPaymentDetailAdjustments : IDataAccessObject
    {
        #region Selects

        /// <summary>
        /// Gets all
        /// </summary>
        DataSet GetByPatientBillPaymentId(int nPatientBillPaymentID,
                                                 int nPatientChargeDetailId);

        #endregion

        #region Insert/Update
        /// <summary>
        /// Insert
        /// </summary>
        int Insert(int nPatientBillPaymentID,
                          int nPatientChargeDetailId,
                          double dUnits,
                          double dAmount, 
                          int nClaimAdjustmentReasonId);

        /// <summary>
        /// Update
        /// </summary>
        void Update(int nPatientBillPaymentDetailAdjustmentId,
                           double dUnits,
                           double dAmount, 
                           int nClaimAdjustmentReasonId);

        /// <summary>
        /// Deletes the row(s) given by Id
        /// </summary>
        void Delete(int nPatientBillPaymentDetailAdjustmentId);

        #endregion   

        #region Other methods

        DataRow GetById(int nPatientBillPaymentDetailAdjustmentId);

        double GetTotal(int nPatientBillPaymentID, int nPatientChargeDetailId);

        bool HasByPatientBillPaymentId(int nPatientBillPaymentID, int nPatientChargeDetailId);
        #endregion
    }
}
