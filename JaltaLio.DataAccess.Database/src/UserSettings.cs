/*
 * Reads and upserts per-user setting blobs in the UserSettings table, each keyed by the triple of
 * user id, setting type and object id. Update looks up the row id for that triple through
 * existSetting and then either overwrites SettingData in place or inserts a new row. Both write
 * paths then refresh the DataSetCaching entry named UserSettings and clear that key on CacheClient
 * when one is set, so later reads through Client see the new data.
 */
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class UserSettings : DataAccessObject, IUserSettings
    {
        /// <summary>
        /// Takes no user id: it filters on Client.LoggedUserId, so it returns only the logged-in
        /// user's rows whatever ids were passed to Update.
        /// </summary>
        public DataSet Get()
        {
            string strQuery = "SELECT userid, settingtype, settingdata, objectid, id FROM UserSettings WHERE UserId=?userid;";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?userid"] = Client.LoggedUserId;

            return Client.GetDataSet(strQuery, dictParameters);
        }

        /// <summary>
        /// The return value depends on the path taken: when the triple already exists it is the
        /// existing row id from existSetting, otherwise it is what Client.Execute reports for the
        /// INSERT.
        /// </summary>
        public int Update(int nUserId, int nSettingType, int nObjectId, byte[] bufferSettingData)
        {
            int nResult = existSetting(nUserId, nSettingType, nObjectId);

            // Any positive id counts as an existing row; zero or less sends the call down the
            // insert path.
            if (nResult > 0)
            {
                update(nUserId, nSettingType, nObjectId, bufferSettingData);
            }
            else
            {
                nResult = insert(nUserId, nSettingType, nObjectId, bufferSettingData);
            }

            return nResult;
        }

        private void update(int nUserId, int nSettingType, int nObjectId, byte[] bufferSettingData)
        {
            string strQuery = "UPDATE UserSettings SET SettingData = ?SettingData WHERE UserId = ?UserId AND SettingType = ?SettingType AND ObjectId = ?ObjectId;";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?SettingData"] = bufferSettingData;
            dictParameters["?UserId"] = nUserId;
            dictParameters["?SettingType"] = nSettingType;
            dictParameters["?ObjectId"] = nObjectId;

            Client.Execute(strQuery, dictParameters);
            Client.DataSetCaching.Update("UserSettings");
            Client.CacheClient?.ClearCache("UserSettings");
        }

        private int insert(int nUserId, int nSettingType, int nObjectId, byte[] bufferSettingData)
        {
            string strQuery = "INSERT INTO UserSettings (UserId, SettingType, ObjectId, SettingData) VALUES (?UserId, ?SettingType, ?ObjectId, ?SettingData);";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?UserId"] = nUserId;
            dictParameters["?SettingType"] = nSettingType;
            dictParameters["?ObjectId"] = nObjectId;
            dictParameters["?SettingData"] = bufferSettingData;

            int nResult = Client.Execute(strQuery, dictParameters);
            Client.DataSetCaching.Update("UserSettings");
            Client.CacheClient?.ClearCache("UserSettings");

            return nResult;
        }

        /// <summary>
        /// Matches on all three key columns together, so the same setting type for a different
        /// object id is a separate row.
        /// </summary>
        private int existSetting(int nUserId, int nSettingType, int nObjectId)
        {
            string strQuery = "SELECT id FROM UserSettings WHERE UserId = ?userid AND SettingType = ?settingtype AND ObjectId = ?objectid;";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?userid"] = nUserId;
            dictParameters["?settingtype"] = nSettingType;
            dictParameters["?objectid"] = nObjectId;

            return Client.GetValue<int>(strQuery, dictParameters);
        }
    }
}
