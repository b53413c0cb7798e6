/*
 * Extension methods that read and write per-user setting blobs held in a cached table, keyed by
 * user id, setting type and object id. The two read methods accept SettingData either as Base64
 * text or as a raw byte array and always hand back bytes. UpdateByUserId writes through: it calls
 * obj.Update to persist the data, then adds or changes the cached row, which it always stores as
 * Base64 text.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;

namespace JaltaLio.DataAccess.Cache
{
    public static class UserSettings
    {
        /// <summary>
        /// Returns null when no cached row matches all three keys; when several match, only the
        /// first in cache order is used.
        /// </summary>
        public static byte[] GetSettingData(this IUserSettings obj, Int32 nUserId, Int32 nSettingType, Int32 nObjectId)
        {
            DataRow drSetting = obj.GetCacheDataRows()
                            .Where(row => Convert.ToInt32(row["UserId"]) == nUserId &&
                                          Convert.ToInt32(row["SettingType"]) == nSettingType &&
                                          Convert.ToInt32(row["ObjectId"]) == nObjectId)
                            .FirstOrDefault();
            if (drSetting == null) return null;
            // Rows added by UpdateByUserId hold Base64 strings while other rows may hold byte
            // arrays, so the type test decides whether to decode or cast.
            if (drSetting["SettingData"] is string)
                return Convert.FromBase64String(Convert.ToString(drSetting["SettingData"]));
            else
                return (byte[])drSetting["SettingData"];
        }

        /// <summary>
        /// Returns one row per matching object id for this user and setting type, with SettingData
        /// decoded the same way as in GetSettingData.
        /// </summary>
        public static DataSet GetByUserId(this IUserSettings obj, Int32 nUserId, Int32 nSettingType)
        {
            return obj.GetCacheDataRows()
                .Where(row => Convert.ToInt32(row["UserId"]) == nUserId &&
                              Convert.ToInt32(row["SettingType"]) == nSettingType)
                .Select(row => new
                {
                    ObjectId = Convert.ToInt32(row["ObjectId"]),
                    SettingData = (row["SettingData"] is string ? Convert.FromBase64String(row["SettingData"].ToString()) : (byte[])row["SettingData"])
                })
                .ToDataSet();
        }
        /// <summary>
        /// On a cache miss the data is persisted and a new cached row is added; on a hit the cache
        /// and store change only when the new Base64 text differs from the cached value.
        /// </summary>
        public static void UpdateByUserId(this IUserSettings obj, Int32 nUserId, Int32 nSettingType, Int32 nObjectId, byte[] bufferSettingData)
        {
            DataRow drSetting = obj.GetCacheDataRows()
                            .Where(row => Convert.ToInt32(row["UserId"]) == nUserId &&
                                          Convert.ToInt32(row["SettingType"]) == nSettingType &&
                                          Convert.ToInt32(row["ObjectId"]) == nObjectId)
                            .FirstOrDefault();
            if (drSetting == null)
            {
                // Update runs before the row is built because its return value becomes the new
                // row's id.
                int id = obj.Update(nUserId, nSettingType, nObjectId, bufferSettingData);
                drSetting = obj.GetCacheDataTable().NewRow();
                drSetting["id"] = id;
                drSetting["userid"] = nUserId;
                drSetting["settingtype"] = nSettingType;
                // Stored as Base64 text, which is why the readers test for a string value.
                drSetting["settingdata"] = Convert.ToBase64String(bufferSettingData);
                drSetting["objectid"] = nObjectId;
                obj.GetCacheDataTable().Rows.Add(drSetting);
            }
            else if (drSetting["SettingData"].ToString() != Convert.ToBase64String(bufferSettingData))
            {
                // A byte-array value's ToString gives its type name, which never equals Base64
                // text, so such rows always take this branch and are rewritten as Base64.
                drSetting["SettingData"] = Convert.ToBase64String(bufferSettingData);
                obj.Update(nUserId, nSettingType, nObjectId, bufferSettingData);
            }
        }

    }
}
