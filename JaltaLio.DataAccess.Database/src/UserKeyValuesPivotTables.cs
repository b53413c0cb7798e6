/*
 * Manages per-user, per-key rows whose values live in storage or as base64 text.
 * GetKeyValueStorageIdByUserIdAndKeyName finds the row for a user and key, creates it when none is
 * found, and then asks Client.Storage for the storage id linked to that row through its
 * KeyValueStorageId column. The other methods read rows by Id, decode the stored value from
 * base64, or clear it.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database {
  public class UserKeyValuesPivotTables : DataAccessObject, IUserKeyValuesPivotTables {
    public int GetKeyValueStorageIdByUserIdAndKeyName(int nUserKeyId, string strKeyName) {
      int nReturnValue = getIdByUserId(nUserKeyId, strKeyName);
      // A result of zero or less is taken as no row, and the insert result is then used as the row
      // id.
      if (nReturnValue <= 0) {
        nReturnValue = insert(nUserKeyId, strKeyName);
      }

      // The same Id column and row id drive the storage lookup, whether the row was found or just
      // created.
      return GetKeyValueStorageIdById(nReturnValue);
    }

    public DataSet GetAllIds() {
      string strSql = "SELECT Id FROM UserKeyValuesPivotTables";

      return Client.GetDataSet(strSql);
    }

    public DataRow GetById(int Id) {
      string strSql = "SELECT * FROM UserKeyValuesPivotTables WHERE Id = ?Id";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?Id", Id } };
      return Client.GetDataRow(strSql, dictParameters);
    }

    public int GetKeyValueStorageIdById(int Id) {
      return Client.Storage.GetStorageIdBy("UserKeyValuesPivotTables", "Id", Id, "KeyValueStorageId", "UserKeyValuesPivotTables");
    }

    public byte[] GetKeyValueById(int Id) {
      string strSql = "SELECT KeyValue FROM UserKeyValuesPivotTables WHERE Id = ?Id";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?Id", Id } };

      // The KeyValue column holds base64 text, which is decoded here into the raw bytes.
      return Convert.FromBase64String(Client.GetValue<string>(strSql, dictParameters));
    }

    public void DeleteKeyValueById(int Id) {
      // Only the value is cleared; the row and its Id remain, so later lookups by user and key
      // still find it.
      string strSql = "UPDATE UserKeyValuesPivotTables SET KeyValue = NULL WHERE Id = ?Id";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?Id", Id } };
      Client.Execute(strSql, dictParameters);
    }

    int insert(int nUserId, string strKeyName) {
      string strSql = @"INSERT INTO UserKeyValuesPivotTables (UserId, KeyName) VALUES (?UserId, ?KeyName);";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?UserId", nUserId }, { "?KeyName", strKeyName } };
      return Client.Execute(strSql, dictParameters);
    }

    int getIdByUserId(int nUserId, string strKeyName) {
      string strSql = @"SELECT id FROM UserKeyValuesPivotTables WHERE UserId = ?userid AND KeyName = ?key;";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?userid", nUserId }, { "?key", strKeyName } };
      return Client.GetValue<int>(strSql, dictParameters);
    }
  }
}
