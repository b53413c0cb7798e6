/*
 * Declares saving a photo search, which returns an int id, and deleting one by nPhotoSearchId
 * under the cache contract; there is no update.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
	/// <summary>
	/// Implementation of the <c>Photo Search</c> DAO interface
	/// </summary>
	public interface IPhotoSearches: IDataAccessObject, IDataAccessCacheObject
	{
		#region Public methods

		#region Insert Methods
		/// <summary>
		/// The range bounds such as AgeFrom and AgeTo are strings, not numbers. Eight Tag strings
		/// and eight int Operator values share the 1 to 8 numbering. All 38 arguments are
		/// positional.
		/// </summary>
		int Insert(string Name, bool Before, bool After, bool BeforeAfter, bool Medical, bool Office, bool Internet, string AgeFrom, string AgeTo, string HeightFrom, string HeightTo, string WeightFrom, string WeightTo, string BmiFrom, string BmiTo, string BsaFrom, string BsaTo, string BodyFatFrom, string BodyFatTo, bool Female, bool Male, string Race, string Tag1, string Tag2, string Tag3, string Tag4, string Tag5, string Tag6, string Tag7, string Tag8, int Operator1, int Operator2, int Operator3, int Operator4, int Operator5, int Operator6, int Operator7, int Operator8);
		#endregion

		#region Update Methods
		#endregion

		#region Delete Methods
		void Delete(int nPhotoSearchId);
		#endregion

		#endregion
	}
}
