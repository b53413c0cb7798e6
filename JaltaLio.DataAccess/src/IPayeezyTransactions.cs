/*
 * Declares a card transaction record. Insert stores the request time, masked card type and number,
 * and amount, and returns the int id that GetById, Update and UpdatePatientBill take. None of
 * these members carries a tracing attribute.
 */
using System;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the <c>Payeezy Transactions</c> DAO interface
	/// </summary>
	public interface IPayeezyTransactions : IDataAccessObject
	{
		#region Public methods

		#region Select Methods
		DataRow GetById(int nPayeezyTransactionId);
		#endregion

		#region Insert Methods
		int Insert(DateTime dtRequest, string strRequestCreditCardType, string strRequestCreditCardNumberMasked, double dRequestAmount);
		#endregion

		#region Update Methods
		/// <summary>
		/// Every response value, the amount included, is passed as a string, unlike dRequestAmount
		/// on Insert; nCreditCardId is the only int besides the id. All 20 arguments are
		/// positional.
		/// </summary>
		void Update(int nPayeezyTransactionId, string strMethod, string strAmount, string strCurrency, string strAVS, string strCVV2, string strCreditCardType, string strCreditCardNumberMasked, string strTransactionStatus, string strValidationStatus, string strTransactionType, string strTransactionId, string strBankResponseCode, string strBankResponseMessage, string strGatewayResponseCode, string strGatewayResponseMessage, string strCorrelationId, string strTransactionTag, int nCreditCardId, string strErrors);
		/// <summary>
		/// Links the transaction to both a bill and a bill payment in one call.
		/// </summary>
		void UpdatePatientBill(int nPayeezyTransactionId, int nPatientBillId, int nPatientBillPaymentId);
		#endregion

		#endregion
	}
}
