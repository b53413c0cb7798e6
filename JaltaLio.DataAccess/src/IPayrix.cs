/*
 * Declares payment calls that return a DataRow: payment, refund and void, each with a terminal
 * variant. GetTerminals returns a DataTable for a bill, and GetTerminalPayment returns a row for a
 * transaction id.
 */
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the PayrixBuy DAO interface
	/// </summary>
	public interface IPayrix : IDataAccessObject
	{
		#region Public methods

		#region Select Methods
		#endregion

		#region Insert Methods
		#endregion

		#region Update Methods
		#endregion

		#region Delete Methods
		#endregion

		#region Payrix Core

		/// <summary>
		/// Payments are keyed by patientBillId, while refunds and voids below take
		/// patientBillPaymentId, an existing payment. Every amount is a double.
		/// </summary>
		DataRow CreatePayment(int patientBillId, double paymentAmount);

		DataRow CreateRefund(int patientBillPaymentId, double refundAmount);

		DataRow CreateVoid(int patientBillPaymentId, double voidAmount);

		#endregion

		#region Payrix Terminal

		DataTable GetTerminals(int patientBillId);

		/// <summary>
		/// terminal is passed as a string, alongside the bill id and amount.
		/// </summary>
		DataRow CreateTerminalPayment(int patientBillId, string terminal, double paymentAmount);

		DataRow GetTerminalPayment(int payrixTransactionId);

		DataRow CreateTerminalRefund(int patientBillPaymentId, double refundAmount);

		DataRow CreateTerminalVoid(int patientBillPaymentId, double voidAmount);

		#endregion

		#endregion
	}
}
