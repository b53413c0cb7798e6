/*
 * Declares only an update of a pharmacy by nPharmacyId under the cache contract, taking name,
 * city, address, phone and fax strings.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the <c>Pharmacies</c> DAO interface
	/// </summary>
	public interface IPharmacies : IDataAccessObject, IDataAccessCacheObject
	{
		#region Public methods

		#region Select Methods
		#endregion

		#region Insert Methods
		#endregion

		#region Update Methods
		void Update(int nPharmacyId, string strName, string strCity, string strAddress, string strPhone, string strFax);
		#endregion

		#region Delete Methods
		#endregion

		#endregion
	}
}
