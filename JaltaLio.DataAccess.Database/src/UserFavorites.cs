/*
 * Keeps the logged-in user's list of favorite ids. Insert replaces the whole list by deleting the
 * user's rows and then adding one row per id, and GetFavoriteIdByUserId reads them back sorted by
 * FavoriteId.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database {
  public class UserFavorites : DataAccessObject, IUserFavorites {
    /// <summary>
    /// An empty list leaves the user with no favorites, since the delete still runs.
    /// </summary>
    public void Insert(List<int> nFavoriteIds) {
      // The delete must come first so that ids left out of the new list are removed.
      delete(Client.LoggedUserId);
      foreach (int nFavoriteId in nFavoriteIds) {
        insert(Client.LoggedUserId, nFavoriteId);
      }
    }

    public DataSet GetFavoriteIdByUserId() {
      string strSql = @"SELECT * FROM UserFavorites WHERE UserId = ?userid ORDER BY FavoriteId;";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?userid", Client.LoggedUserId } };
      return Client.GetDataSet(strSql, dictParameters);
    }

    int insert(int nUserId, int nFavoriteId) {
      string strSql = @"INSERT INTO UserFavorites (UserId, FavoriteId) VALUES (?userid, ?favoriteid);";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?userid", nUserId }, { "?favoriteid", nFavoriteId } };
      return Client.Execute(strSql, dictParameters);
    }

    void delete(int nUserId) {
      string strSql = @"DELETE FROM UserFavorites WHERE UserId = ?userid;";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?userid", nUserId } };
      Client.Execute(strSql, dictParameters);
    }
  }
}
