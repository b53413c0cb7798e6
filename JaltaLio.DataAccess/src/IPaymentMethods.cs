/*
 * Declares insert and update for payment methods on IDataAccessObject and IDataAccessCacheObject.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the <c>Payment Method</c> DAO interface
	/// </summary>
	public interface IPaymentMethods : IDataAccessObject, IDataAccessCacheObject
	{
		#region Public methods

		#region Insert Methods
		/// <summary>
		/// Returns the id that Update takes as nPaymentMethodId; the remaining fields follow in the
		/// same order in both methods.
		/// </summary>
		int Insert(string strLabel, int nOrderNum, bool bDisabled, bool bIsCreditCard, bool bIsOther, bool bIsRefund);
		#endregion

		#region Update Methods
		void Update(int nPaymentMethodId, string strLabel, int nOrderNum, bool bDisabled, bool bIsCreditCard, bool bIsOther, bool bIsRefund);
		#endregion

		#endregion
	}
}
