/*
 * Declares postpone reasons under the cache contract. Insert returns the int id that Update takes
 * as nPostponeReasonId, with label and disabled flag in the same order.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the <c>Postpone Reason</c> DAO interface
	/// </summary>
	public interface IPostponeReason : IDataAccessObject, IDataAccessCacheObject
	{
		#region Public methods

		#region Select Methods
		#endregion

		#region Insert Methods
		int Insert(string strLabel, bool bDisabled);
		#endregion

		#region Update Methods
		void Update(int nPostponeReasonId, string strLabel, bool bDisabled);
		#endregion

		#region Delete Methods
		#endregion

		#endregion
	}
}
