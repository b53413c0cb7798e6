/*
 * Reads and writes user setting records through the inherited Client. Get fetches the whole
 * UserSettings data set with a null parameter dictionary. Update sends the user id, setting type,
 * object id and raw setting bytes with PUT and returns Client's int result. Neither method clears
 * a cache entry.
 */
using System.Collections.Generic;
using System.Data;

using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class UserSettings : DataAccessObject, IUserSettings
    {
        public DataSet Get()
        {
            return Client.GetDataSet("UserSettings", "GET", null);
        }

        public int Update(int nUserId, int nSettingType, int nObjectId, byte[] bufferSettingData)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nUserId"] = nUserId;
            htParameters["nSettingType"] = nSettingType;
            htParameters["nObjectId"] = nObjectId;
            htParameters["bufferSettingData"] = bufferSettingData;

            return Client.Execute<int>("UserSettings", "PUT", htParameters);
        }
    }
}
