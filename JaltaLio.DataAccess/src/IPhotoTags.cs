/*
 * Declares photo tags under the cache contract. Update takes Insert's fields plus nPhotoTagId,
 * while UpdateDisabled changes only bDisabled.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the <c>Photo Tags</c> DAO interface
	/// </summary>
	public interface IPhotoTags : IDataAccessObject, IDataAccessCacheObject
	{
		#region Public methods

		#region Insert Methods
		int Insert(string strName, bool bDisabled, string strDescription);
		#endregion

		#region Update Methods
		void Update(int nPhotoTagId, string strName, bool bDisabled, string strDescription);
		void UpdateDisabled(int nPhotoTagId, bool bDisabled);
		#endregion

		#region Delete Methods
		#endregion

		#endregion
	}
}
