/*
 * Defines the data-access contract for bill payments: cash payments, insurance payments,
 * write-offs and refunds. Each of these mostly follows a GetTo… read that returns a DataSet for
 * the edit view, then a write that often returns a DataRow. Write-off updates receive both
 * dOldAmount and dNewAmount rather than a single amount. Every payment, write-off and refund write
 * except the one-argument Delete takes bAwardPointsForInsuranceInvoices. The cash-payment and
 * refund writes also take strMachineName, strComputerName and strComputerUserName. Money values
 * are doubles throughout, and detail, credit and gratuity rows travel as DataTables.
 */
#region referenced namespaces

using System;
using System.Data;
using JaltaLio.Tracing;

#endregion
namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Write operations are grouped as add/update/delete triples. For payments these are Insert,
    /// Update and the DataRow Delete. Insurance payments use UpdateInsurancePayment, which takes a
    /// bAddingPayment flag. Write-offs have InsertWriteOff, UpdateWriteOff or
    /// UpdateInsuranceWriteOff, and DeleteWriteOff. Refunds have InsertRefund or
    /// InsertWriteOffRefund, UpdateRefund and DeleteRefund. Insert takes
    /// nPatientMoneyGiftCertificateId and three gift-card bools, while Update names its card
    /// parameter nGiftCardId and takes one bool.
    /// </summary>
    public interface IPatientBillPayments : IDataAccessObject
    {
        #region Selects

        /// <summary>
        /// Returns the int gift card id for a payment id.
        /// </summary>
        int GetGiftCardIdById(int nPatientBillPaymentId);

        /// <summary>
        /// HasPatientBillGiftCardBeenUsed keys by bill id and HasGiftCardBeenUsed by gift
        /// certificate id. Both also take nPaymentMethodId.
        /// </summary>
        bool HasPatientBillGiftCardBeenUsed(int nPatientBillId, int nPaymentMethodId);

        bool HasGiftCardBeenUsed(int nPatientMoneyGiftCertificateId, int nPaymentMethodId);

        /// <summary>
        /// Takes both a bill id and a payment id and returns an int payment id.
        /// </summary>
        int GetPatientBillLastInsurancePaymentId(int nPatientBillId, int nPatientBillPaymentId);

        /// <summary>
        /// DataRow is also the return type of Insert, Update, UpdateInsurancePayment, the
        /// five-argument Delete, InsertRefund, UpdateRefund and DeleteRefund. Callers of those
        /// writes receive a row, while InsertWriteOff and InsertWriteOffRefund return an int.
        /// </summary>
        DataRow GetById(int nPatientBillPaymentId);

        /// <summary>
        /// Returns whether any payment exists for the bill id.
        /// </summary>
        bool HasPatientBillPayments(int nPatientBillId);

        #endregion

        #region Insert/Update

        /// <summary>
        /// Tracing attributes link parameters by name strings, including
        /// "nPatientBillPaymentIdRefund" for the refund methods, so each string must match its
        /// parameter exactly. TracingParameterSetAttribute appears on Insert, InsertWriteOff,
        /// InsertRefund and InsertWriteOffRefund. It also marks GetToInsertInsurancePayment,
        /// GetToUpdateInsurancePayment and GetToInsertRefund, even though those return DataSets.
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillPaymentId, "nPatientBillPaymentId")]
        void UpdatePatientInsuranceId(int nPatientBillPaymentId, int nPatientInsuranceId);

        /// <summary>
        /// Return Data to create the insert View
        /// List of types, methods, etc
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        DataSet GetToInsert(int nPatientBillId, int nPatientId, int nPaymentBatchCheckId);
        /// <summary>
        /// Insert
        /// </summary>
        /// <returns>PatientBillPaymentId</returns>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        [TracingParameterSetAttribute(TracingParameter.CurrentPatientBillPaymentId)]
        DataRow Insert(int nPaymentProcessingId, int nPatientBillId, DateTime dtPaymentDate, int nPaymentTypeId, int nPaymentMethodId, string strPaymentMethod, double dAmount, 
            string strComments, int nPatientMoneyGiftCertificateId, int nBatchCheckId, int nPatientInsuranceId, double dChangeGiven, 
            double dUnearnedIncome, int nCCPayment, string strCCPaymentId, string strCCPaymentOrderId, string strCCPaymentEmployeeId, int nPayeezyTransactionId, 
            int nPayrixTransactionId, DataTable dtCreditsToApply, string strMachineName, bool bIncreaseGiftCardBalance,
            bool bDecreaseGiftCardAmount, bool bIncreaseGiftCardAmount, DataTable dtPatientBillPaymentDetails,
            bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName,
            bool bPatientMembershipPlanSetAutoPay, double dGratuity, DataTable dtGratuityDetails,
            string strCareCreditTransactionId, int nCherryJaltaLioId, string strPaymentStatus
            );
        /// <summary>
        /// Return Data to create the insert View for Insurance Payments
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        [TracingParameterSetAttribute(TracingParameter.CurrentPatientBillPaymentId)]
        DataSet GetToInsertInsurancePayment(int nPatientBillId, int nCurrentBatchCheckIdOpened);
        /// <summary>
        /// GetToUpdateInsurancePayment
        /// </summary>
        [TracingParameterSetAttribute(TracingParameter.CurrentPatientBillPaymentId)]
        DataSet GetToUpdateInsurancePayment(int nPatientBillPaymentId);
        /// <summary>
        /// UpdatePayeezyVoidTransactionId
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillPaymentId, "nPatientBillPaymentId")]
        void UpdatePayeezyVoidTransactionId(int nPatientBillPaymentId, int nPayeezyVoidTransactionId);
        /// <summary>
        /// Get CherryPayments that still in processing in processing table
        /// </summary>
        DataSet GetCherryPaymentsInProcessing();
        /// <summary>
        /// Return Data to update a Payment
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillPaymentId, "nPatientBillPaymentId")]
        DataSet GetToUpdate(int nPatientBillPaymentId, int nPatientId);
        /// <summary>
        /// Update
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillPaymentId, "nPatientBillPaymentId")]
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        DataRow Update(int nPatientBillPaymentId, DateTime dtPaymentDate, int nPaymentTypeId, int nPaymentMethodId, string strPaymentMethod, double dAmount, 
            string strComments, int nGiftCardId, int nBatchCheckId, int nPatientInsuranceId, int nCCPayment,
            string strCCPaymentId, string strCCPaymentOrderId, string strCCPaymentEmployeeId, int nPayeezyTransactionId,
            int nPayrixTransactionId, DataTable dtCreditsToApply, string strMachineName, bool bIncreaseGiftCardAmount,
            DataTable dtPatientBillPaymentDetails, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName,
            bool bPatientMembershipPlanSetAutoPay, double dChangeGiven, double dUnearnedIncome, double dGratuity, DataTable dtGratuityDetails,
            string strCareCreditTransactionId, int nCherryJaltaLioId, string strPaymentStatus
            );

        /// <summary>
        /// Update InsurancePayment
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillPaymentId, "nPatientBillPaymentId")]
        DataRow UpdateInsurancePayment(int nPatientBillPaymentId, bool bAddingPayment, DateTime dtPaymentDate, DateTime dtCheckDate, string strCheckNumber,
            double dAmount, int nPatientInsuranceId, int nPaymentMethodId, DataTable dtPatientBillPaymentDetails,
            bool? bUpdatePatientBillAsBillToPatient, bool bWasOKClicked, int nCurrentBatchCheckIdOpened,
            bool bAwardPointsForInsuranceInvoices);

        /// <summary>
        /// Delete
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillPaymentId, "nPatientBillPaymentId")]
        DataRow Delete(int nPatientBillPaymentId, string strMachineName, bool bAwardPointsForInsuranceInvoices, 
                              string strComputerName, string strComputerUserName);

        /// <summary>
        /// Delete
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillPaymentId, "nPatientBillPaymentId")]
        void Delete(int nPatientBillPaymentId);
        /// <summary>
        /// GetToInsert
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillPaymentId, "nPatientBillPaymentId")]
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        DataSet GetToInsertUpdateInsuranceWriteOff(int nPatientBillPaymentId, int nPatientBillId, int nPatientId);
        /// <summary>
        /// InsertWriteOff
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        [TracingParameterSetAttribute(TracingParameter.CurrentPatientBillPaymentId)]
        int InsertWriteOff(int nPatientBillId, DateTime dtPaymentDate, double dAmount, string strComments,
            bool bWithDetail, bool bUpdateInvoiceItemsDiscount, int nPatientId, bool bAwardPointsForInsuranceInvoices, DataTable dtWriteOffDetails);
        /// <summary>
        /// UpdateWriteOff
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillPaymentId, "nPatientBillPaymentId")]
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        void UpdateWriteOff(int nPatientBillPaymentId, int nPatientBillId, DateTime dtPaymentDate, double dOldAmount, double dNewAmount,
            string strComments, int nPatientId, bool bAwardPointsForInsuranceInvoices);

        /// <summary>
        /// UpdateInsuranceWriteOff
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillPaymentId, "nPatientBillPaymentId")]
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        void UpdateInsuranceWriteOff(int nPatientBillPaymentId, int nPatientBillId, int nPatientId, DateTime dtPaymentDate, double dOldAmount, double dNewAmount,
            bool bAwardPointsForInsuranceInvoices, DataTable dtWriteOffDetails);
        /// <summary>
        /// DeleteWriteOff
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillPaymentId, "nPatientBillPaymentId")]
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        void DeleteWriteOff(int nPatientBillPaymentId, int nPatientBillId, DateTime dtPaymentDate, double dAmount, string strComments, int nPatientId,
            bool bAwardPointsForInsuranceInvoices);
        /// <summary>
        /// GetToInsertRefund
        /// </summary>
        [TracingParameterSetAttribute(TracingParameter.CurrentPatientBillPaymentId)]
        DataSet GetToInsertRefund(int nPatientBillPaymentId, int nPatientBillId);
        /// <summary>
        /// InsertRefund
        /// </summary>
        [TracingParameterSetAttribute(TracingParameter.CurrentPatientBillPaymentId)]
        DataRow InsertRefund(int nPatientBillId, int nPatientBillPaymentId, int nRefundMethodId, string strRefundMethod, DateTime dtDate, double dAmount,
            string strComments, bool bRefundCreditAmount, int nCCRefund, string strCCRefundId, string strCCRefundOrderId, string strCCRefundEmployeeId, int nPayeezyRefundTransactionId,
            int nPayrixRefundTransactionId, int nGiftCardId, DataTable dtRefundItems, bool bRefundFromTrade, string strMachineName, string strComputerName, string strComputerUserName,
            bool bAwardPointsForInsuranceInvoices, string strCareCreditTransactionId);
        /// <summary>
        /// InsertWriteOffRefund
        /// </summary>
        [TracingParameterSetAttribute(TracingParameter.CurrentPatientBillPaymentId)]
        int InsertWriteOffRefund(int nPatientBillPaymentId, int nPatientBillId, int nPatientId, DateTime dtDate, double dAmount, 
            bool bAwardPointsForInsuranceInvoices);
        /// <summary>
        /// GetToUpdateRefund
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillPaymentId, "nPatientBillPaymentIdRefund")]
        DataSet GetToUpdateRefund(int nPatientBillPaymentIdRefund);
        /// <summary>
        /// UpdateRefund
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillPaymentId, "nPatientBillPaymentIdRefund")]
        DataRow UpdateRefund(int nPatientBillPaymentIdRefund, int nRefundMethodId, string strRefundMethod, DateTime dtDate, double dAmount, string strComments,
            bool bRefundCreditAmount, int nGiftCardId, int nBatchCheckId, DataTable dtRefundItems, string strMachineName, string strComputerName, string strComputerUserName,
            bool bAwardPointsForInsuranceInvoices, string strCareCreditTransactionId);

        /// <summary>
        /// DeleteRefund
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillPaymentId, "nPatientBillPaymentIdRefund")]
        DataRow DeleteRefund(int nPatientBillPaymentIdRefund, bool bAwardPointsForInsuranceInvoices, string strMachineName,
            string strComputerName, string strComputerUserName);

        #endregion

        #region Other

        /// <summary>
        /// Returns a double for the patient id.
        /// </summary>
        double GetPatientLifetimeByPatientId(int nPatientId);

        /// <summary>
        /// The parameter is spelled nPatientbillPaymentId with a lowercase b, and named-argument
        /// calls must use that spelling.
        /// </summary>
        int GetPatientBillIdById(int nPatientbillPaymentId);

        /// <summary>
        /// GetDataToAddInvoiceRefundAfterTrade is keyed by bill id and traced through
        /// "nPatientBillId". The update counterpart below is keyed by the refund payment id and
        /// traced through "nPatientBillPaymentIdRefund".
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        DataRow GetDataToAddInvoiceRefundAfterTrade(int nPatientBillId);

        [TracingParameterReplaceAttribute(TracingParameter.CurrentPatientBillPaymentId, "nPatientBillPaymentIdRefund")]
        DataRow GetDataToUpdateInvoiceRefundAfterTrade(int nPatientBillPaymentIdRefund);

        #endregion
    }
}
