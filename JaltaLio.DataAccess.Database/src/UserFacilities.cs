/*
 * Links users to service facilities and answers whether the logged-in user is linked to a
 * patient's facility. Reads go through the data set that Client keeps under the name
 * "UserFacilities", so every write refreshes that entry and clears the shared cache to keep later
 * Get calls current.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database {
  public class UserFacilities : DataAccessObject, IUserFacilities, IDataAccessCacheObject {
    public DataSet Get() {
      return Client.GetDataSetByName("UserFacilities");
    }

    /// <summary>
    /// The first argument is bound as UserId.
    /// </summary>
    public void Insert(int nUserFacilitiesID, int nServiceFacilityID) {
      string strSql = @"INSERT INTO UserFacilities (UserId, ServiceFacilityId) VALUES (?userid,?servicefacilityid)";

      Dictionary<string, object> dictParameters = new Dictionary<string, object>();
      dictParameters.Add("?userid", nUserFacilitiesID);
      dictParameters.Add("?servicefacilityid", nServiceFacilityID);

      Client.Execute(strSql, dictParameters);

      // The data set cache is refreshed first; the shared cache is cleared only when Client has a
      // cache client, since the null-conditional skips the call otherwise.
      Client.DataSetCaching.Update("UserFacilities");
      Client.CacheClient?.ClearCache("UserFacilities");
    }

    public void Delete(int nUserFacilitiesID, int nServiceFacilityID) {
      string strSql = @"DELETE FROM UserFacilities WHERE UserId=?userid AND ServiceFacilityId=?servicefacilityid";

      Dictionary<string, object> dictParameters = new Dictionary<string, object>();
      dictParameters.Add("?userid", nUserFacilitiesID);
      dictParameters.Add("?servicefacilityid", nServiceFacilityID);

      Client.Execute(strSql, dictParameters);
      Client.DataSetCaching.Update("UserFacilities");
      Client.CacheClient?.ClearCache("UserFacilities");
    }

    /// <summary>
    /// Uses the patient's main facility, or the global default facility when that id is below 1;
    /// for example 0 falls back to DefaultFacilityId. The user counts as in the facility when at
    /// least one link row exists.
    /// </summary>
    public bool IsUserInPatientFacility(DataRow drPatientPersonalInfo, DataRow drGlobalSettings) {
      Int32 nObjectId = Convert.ToInt32(drPatientPersonalInfo["MainFacilityId"]);
      if (nObjectId < 1) {
        nObjectId = Convert.ToInt32(drGlobalSettings["DefaultFacilityId"]);
      }

      string strSql = @"SELECT COUNT(ServiceFacilityId) FROM UserFacilities WHERE UserId = ?nUserId AND ServiceFacilityId = ?nPatientFacilityId";

      var dItemValues = new Dictionary<string, object> {
                        { "?nUserId", Client.LoggedUserId },
                        { "?nPatientFacilityId", nObjectId }
                    };

      return (Client.GetValue<Int32>(strSql, dItemValues) > 0);
    }
  }
}
