/*
 * Declares photo procedures under the cache contract. Insert returns an int id, Update changes
 * only the name, and UpdateDisabled sets the flag on its own.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the <c>Patient Procedures</c> DAO interface
	/// </summary>
	public interface IPhotoProcedures : IDataAccessObject, IDataAccessCacheObject
	{
		#region Public methods

		#region Insert Methods
		int Insert(string strName, bool bDisabled);
		#endregion

		#region Update Methods
		void Update(int nPhotoProcedureId, string strName);
		void UpdateDisabled(int nPhotoProcedureId, bool bDisabled);
		#endregion

		#region Delete Methods
		#endregion

		#endregion
	}
}
