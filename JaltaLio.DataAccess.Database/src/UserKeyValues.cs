/*
 * Reads and writes named string settings per user, one row per user and key name.
 * UpdateByUserIdAndKeyName works as an upsert: it looks up the row id for the user and key, then
 * updates that row or inserts a new one, and refreshes the "UserKeyValues" caches afterwards. The
 * read methods all filter by the logged-in user, while the write methods take the user id as an
 * argument. GetKeyValue turns a missing or unusable value into the caller's default.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database {
  public class UserKeyValues : DataAccessObject, IUserKeyValues, IDataAccessCacheObject {
    public DataSet Get() {
      string strSql = @"SELECT userkeyvalueid, userid, keyname, keyvalue FROM UserKeyValues WHERE UserId=?userid;";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?userid", Client.LoggedUserId } };
      return Client.GetDataSet(strSql, dictParameters);
    }

    /// <summary>
    /// Returns the existing row id when an update happens, or the result of insert when a new row
    /// is made. Any id above zero from exists counts as a match.
    /// </summary>
    public int UpdateByUserIdAndKeyName(int nUserKeyId, string strKeyName, string strKeyValue) {
      int nReturnValue = exists(nUserKeyId, strKeyName);
      if (nReturnValue > 0) {
        update(nUserKeyId, strKeyName, strKeyValue);
      } else {
        nReturnValue = insert(nUserKeyId, strKeyName, strKeyValue);
      }

      Client.DataSetCaching.Update("UserKeyValues");
      Client.CacheClient?.ClearCache("UserKeyValues");

      return nReturnValue;
    }

    /// <summary>
    /// A positive row id selects the update by UserKeyValueId, in which case the user id and key
    /// name are not used; any other id inserts a new row.
    /// </summary>
    public void UpdateOrInsert(int nUserKeyValueId, int nUserId, string strKeyName, string strKeyValue) {
      if (nUserKeyValueId > 0) {
        update(nUserKeyValueId, strKeyValue);
      } else {
        insert(nUserId, strKeyName, strKeyValue);
      }
    }

    int insert(int nUserId, string strKeyName, string strKeyValue) {
      string strSql = @"INSERT INTO UserKeyValues (UserId, KeyName, KeyValue) VALUES (?UserId, ?KeyName, ?KeyValue);";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?UserId", nUserId }, { "?KeyName", strKeyName }, { "?KeyValue", strKeyValue } };
      return Client.Execute(strSql, dictParameters);
    }

    /// <summary>
    /// This overload matches rows on user and key name; the two-argument overload below matches on
    /// the row id.
    /// </summary>
    void update(int nUserId, string strKeyName, string strKeyValue) {
      string strSql = @"UPDATE UserKeyValues SET KeyValue = ?KeyValue WHERE UserId = ?UserId AND KeyName = ?KeyName;";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?KeyValue", strKeyValue }, { "?UserId", nUserId }, { "?KeyName", strKeyName } };
      Client.Execute(strSql, dictParameters);
    }

    void update(int nUserKeyValueId, string strKeyValue) {
      string strSql = @"UPDATE UserKeyValues SET KeyValue = ?KeyValue WHERE UserKeyValueId = ?UserKeyValueId;";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?KeyValue", strKeyValue }, { "?UserKeyValueId", nUserKeyValueId } };
      Client.Execute(strSql, dictParameters);
    }

    int exists(int nUserId, string strKeyName) {
      string strSql = @"SELECT UserKeyValueId FROM UserKeyValues WHERE UserId=?userid AND KeyName = ?keyname;";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?userid", nUserId }, { "?keyname", strKeyName } };
      return Client.GetValue<int>(strSql, dictParameters);
    }

    public string GetByUserIdAndKeyName(string strKeyName) {
      string strSql = @"SELECT KeyValue FROM UserKeyValues WHERE UserId=?userid AND KeyName = ?keyname;";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?userid", Client.LoggedUserId }, { "?keyname", strKeyName } };
      return Client.GetValue<string>(strSql, dictParameters);
    }

    /// <summary>
    /// Builds one numbered placeholder per key name; for example ("A", "B") gives
    /// "?KeyName0,?KeyName1" inside IN(...), each bound to its own value.
    /// </summary>
    public DataTable GetByUserIdAndKeyName(params string[] arKeyNames) {
      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?UserId", Client.LoggedUserId } };
      List<string> lstKeyParameters = new List<string>();
      for (int i = 0; i < arKeyNames.Length; i++) {
        lstKeyParameters.Add("?KeyName" + i);
        dictParameters.Add("?KeyName" + i, arKeyNames[i]);
      }

      // With no key names the list becomes a single empty string literal, so the IN clause is
      // still valid SQL.
      string strKeys = lstKeyParameters.Count > 0 ? string.Join(",", lstKeyParameters) : "''";
      string strSql = @"SELECT UserKeyValueId, KeyName, KeyValue FROM UserKeyValues WHERE UserId = ?UserId AND KeyName IN(?KeyNames)".Replace("?KeyNames", strKeys);

      return Client.GetDataTable(strSql, dictParameters, true);
    }

    public string GetKeyValue(string strKeyName, string strDefaultValue) {
      string strKeyValue = GetByUserIdAndKeyName(strKeyName);
      // A null or empty stored value falls back to the default.
      if (!String.IsNullOrEmpty(strKeyValue)) return strKeyValue;

      return strDefaultValue;
    }

    public int GetKeyValue(string strKeyName, int nDefaultValue) {
      string strKeyValue = GetByUserIdAndKeyName(strKeyName);

      // Any conversion failure, such as non-numeric text or a number too large for Int32, is
      // caught and returns the default.
      try {
        return Convert.ToInt32(strKeyValue);
      } catch {
        return nDefaultValue;
      }
    }
  }
}
