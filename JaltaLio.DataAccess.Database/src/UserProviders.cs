/*
 * Links users to providers and answers whether the logged-in user is linked to a patient's
 * provider. Get reads the data set Client keeps under "UserProviders", so Insert and Delete
 * refresh that entry and clear the shared cache after each statement.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database {
  public class UserProviders : DataAccessObject, IUserProviders, IDataAccessCacheObject {

    public DataSet Get() {
      return Client.GetDataSetByName("UserProviders");
    }

    /// <summary>
    /// The first argument is bound as UserId; the result of Client.Execute is returned unchanged.
    /// </summary>
    public int Insert(int nUserProviderId, int nProviderId) {
      string strSql = @"INSERT INTO UserProviders (UserId, ProviderId) VALUES (?userid, ?providerid);";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?userid", nUserProviderId }, { "?providerid", nProviderId } };
      int nReturnValue = Client.Execute(strSql, dictParameters);

      Client.DataSetCaching.Update("UserProviders");
      Client.CacheClient?.ClearCache("UserProviders");
      return nReturnValue;
    }

    public void Delete(int nUserProviderId, int nProviderId) {
      string strSql = @"DELETE FROM UserProviders WHERE UserId = ?userid AND ProviderId = ?providerid;";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> { { "?userid", nUserProviderId }, { "?providerid", nProviderId } };
      Client.Execute(strSql, dictParameters);

      Client.DataSetCaching.Update("UserProviders");
      Client.CacheClient?.ClearCache("UserProviders");
    }

    /// <summary>
    /// Uses the patient's main provider, or the global default provider when that id is below 1;
    /// for example 0 falls back to DefaultProviderId. The check is true when at least one matching
    /// link row exists for the logged-in user.
    /// </summary>
    public bool IsUserPatientProvider(DataRow drPatientPersonalInfo, DataRow drGlobalSettings) {
      Int32 nObjectId = Convert.ToInt32(drPatientPersonalInfo["MainProviderId"]);
      if (nObjectId < 1) {
        nObjectId = Convert.ToInt32(drGlobalSettings["DefaultProviderId"]);
      }

      string strSql = @"SELECT COUNT(ProviderId) FROM UserProviders WHERE UserId = ?nUserId AND ProviderId = ?nPatientProviderId";

      var dItemValues = new Dictionary<string, object> {
                        { "?nUserId", Client.LoggedUserId },
                        { "?nPatientProviderId", nObjectId }
                    };

      return (Client.GetValue<Int32>(strSql, dItemValues) > 0);
    }
  }
}
