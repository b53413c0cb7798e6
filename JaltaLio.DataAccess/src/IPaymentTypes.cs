/*
 * Declares insert and update for payment types under the cache contract. Both take the same fields
 * in the same order, with SendHL7 and CodeHL7 named without the usual b and str prefixes.
 */
using System;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the <c>Payment Type</c> DAO interface
	/// </summary>
	public interface IPaymentTypes : IDataAccessObject, IDataAccessCacheObject
	{
		#region Public methods

		#region Insert Methods
		int Insert(string strLabel, int nOrderNum, bool bDisabled, bool SendHL7, string CodeHL7);
		#endregion

		#region Update Methods
		void Update(int nPaymentTypeId, string strLabel, int nOrderNum, bool bDisabled, bool SendHL7, string CodeHL7);
		#endregion

		#endregion
	}
}
