/*
 * Stores the sliding commission bands for a commission id, where each row holds a percent and the
 * start and end of the range it applies to. All four methods share the one table, which is keyed
 * only by UserCommissionId, so a commission's bands are always added, copied, removed or read as a
 * group. Each call runs one statement through Client, and nothing here touches any cache.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database {
  public class UserCommissionSliding : DataAccessObject, IUserCommissionSliding {
    /// <summary>
    /// Adds one band; the commission id passed in is returned as given, not read back from the
    /// database.
    /// </summary>
    public int Insert(int nUserCommissionId, double dPercent, double dSlidingStart, double dSlidingEnd) {
      string strSql = @"INSERT INTO UserCommissionSliding (UserCommissionId, Percent, SlidingStart, SlidingEnd) VALUES (?UserCommissionId, ?Percent, ?SlidingStart, ?SlidingEnd);";

      Dictionary<string, object> dictParameters = new Dictionary<string, object>(){
        {"?UserCommissionId",  nUserCommissionId},
        {"?Percent", dPercent},
        {"?SlidingStart", dSlidingStart},
        {"?SlidingEnd", dSlidingEnd}
      };

      Client.Execute(strSql, dictParameters);
      return nUserCommissionId;
    }

    /// <summary>
    /// Copies every band of the original commission to the new id in one INSERT ... SELECT, keeping
    /// percent, start and end; if the original has no bands, nothing is inserted and the new id is
    /// still returned.
    /// </summary>
    public int InsertHistory(int nOriginalUserCommissionId, int nUserCommissionId) {
      string strSql = @"INSERT INTO UserCommissionSliding(UserCommissionId, Percent, SlidingStart, SlidingEnd) 
                            SELECT ?UserCommissionId, Percent, SlidingStart, SlidingEnd FROM UserCommissionSliding
                                WHERE UserCommissionID = ?OriginalUserCommissionId;";

      Dictionary<string, object> dictParameters = new Dictionary<string, object>(){
        {"?UserCommissionId",  nUserCommissionId},
        {"?OriginalUserCommissionId", nOriginalUserCommissionId}
      };

      Client.Execute(strSql, dictParameters);
      return nUserCommissionId;
    }

    /// <summary>
    /// Removes all bands of the commission at once.
    /// </summary>
    public void Delete(int nUserCommissionId) {
      string strSql = @"DELETE FROM UserCommissionSliding WHERE UserCommissionId = ?UserCommissionId;";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?UserCommissionId", nUserCommissionId } };
      Client.Execute(strSql, dictParameters);
    }

    /// <summary>
    /// Rows come back sorted by SlidingStart, so the bands arrive in ascending range order.
    /// </summary>
    public DataSet GetByUserCommissionId(int nUserCommissionId) {
      string strSql = @"SELECT UserCommissionId, Percent, SlidingStart, SlidingEnd FROM UserCommissionSliding WHERE UserCommissionId = ?UserCommissionId ORDER BY SlidingStart;";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?UserCommissionId", nUserCommissionId } };
      return Client.GetDataSet(strSql, dictParameters);
    }
  }
}
