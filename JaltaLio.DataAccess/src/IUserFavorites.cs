/*
 * Declares saving a list of favorite ids and reading them back as a DataSet.
 */
namespace JaltaLio.DataAccess
{
    using System.Collections.Generic;
    using System.Data;

    public interface IUserFavorites : IDataAccessObject
    {
        void Insert(List<int> nFavoriteIds);
        DataSet GetFavoriteIdByUserId();
    }
}
