/*
 * Declares recording a status for a payment type on a named machine, returning an int, and reading
 * that status back by the same pair of keys.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the <c>Payment Processing Management</c> DAO interface
	/// </summary>
	public interface IPaymentProcessingMgmt : IDataAccessObject
	{
		#region Public methods

		#region Select Methods
		#endregion

		#region Insert Methods
		int Insert(int nNewStatus, int nPaymentType, string strMachineName);
		#endregion

		#region Update Methods
		/// <summary>
		/// Sits in the Update region but only reads, keyed by nPaymentType and strMachineName.
		/// </summary>
		int GetStatusByPaymentType(int nPaymentType, string strMachineName);
		#endregion

		#region Delete Methods
		#endregion

		#endregion
	}
}
