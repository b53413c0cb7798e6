/*
 * Declares gift card lookups by charge detail id, certificate string and row id. It also covers
 * balance and availability queries, moving a card to a patient, listing every card, adding funds
 * and a warning query for deleting a patient.
 */
using System;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IGiftCards : IDataAccessObject
    {
        int GetIdByPatientChargeDetailId(int nPatientChargeDetailId);
        int GetIdByMoneyGiftCertificateId(string strMoneyGiftCerticateId);
        DataRow GetById(int nPatientMoneyGiftCertificateId);
        /// <summary>
        /// Finds the card by certificate string but takes the tracing patient parameter from
        /// nPatientId.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientId, "nPatientId")]
        void UpdatePatientId(string strMoneyGiftCertificateId, int nPatientId, int nHistoryAction);
        /// <summary>
        /// Gives the balance for a bill id; GetAvailableBalanceById gives it for a single card id.
        /// </summary>
        double GetBalanceByPatientBillId(int nPatientBillId);
        bool AreThereAvailableByPatientId(int nPatientId);
        DataTable GetAvailableByPatientId(int nPatientId);
        DataSet GetByMoneyGiftCertificateIdAndPatientId(string strMoneyGiftCertificateId, int nPatientId);
        DataRow GetByIdForPayment(int nPatientMoneyGiftCertificateId);
        DataTable GetAllGiftCards();
        /// <summary>
        /// Finds the card by certificate string and takes the patient, date, amount, an
        /// award-points flag and computer and user names. It returns an int.
        /// </summary>
        int AddFundsByMoneyGiftCardCertificateId
        (
            string strMoneyGiftCardCertificateId,
            int nPatientId,
            DateTime dtDate,
            double dFundsAmount,
            bool bAwardPointsForInsuranceInvoices,
            string strComputerName,
            string strComputerUserName
        );
        double GetAvailableBalanceById(int nPatientMoneyGiftCertificateId);
        DataTable GetForDeletePatientWarning(int nPatientId);        
    }
}
