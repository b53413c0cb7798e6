/*
 * Reads and writes per-user key/value settings through a cached table. Each typed GetKeyValue
 * overload calls the private user-and-key lookup, then converts the text and falls back to the
 * caller's default when that fails. UpdateByKeyName keeps the cached row and the database in step,
 * adding a new cached row with the id that the database call returns. Reads match key names
 * case-sensitively, while the update ignores case.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class UserKeyValues
    {
        /// <summary>
        /// UserId is not part of the filter, so this returns the value from the first row with that
        /// exact key name among all cached users, or null.
        /// </summary>
        public static string GetByKeyName(this IUserKeyValues obj, string strKeyName)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => Convert.ToString(row["KeyName"]) == strKeyName)
                .Select(row => Convert.ToString(row["KeyValue"]))
                .FirstOrDefault();
        }

        static string GetByUserIdAndKeyName(IUserKeyValues obj, int nUserId, string strKeyName)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => Convert.ToInt32(row["UserId"]) == nUserId && Convert.ToString(row["KeyName"]) == strKeyName)
                .Select(row => Convert.ToString(row["KeyValue"]))
                .FirstOrDefault();
        }

        public static string GetKeyValue(this IUserKeyValues obj, int nUserId, string strKeyName, string strDefaultValue)
        {
            string strKeyValue = GetByUserIdAndKeyName(obj, nUserId, strKeyName);
            // An empty stored value is treated like a missing one, so the default is returned.
            if (!String.IsNullOrEmpty(strKeyValue)) return strKeyValue;

            return strDefaultValue;
        }

        public static int GetKeyValue(this IUserKeyValues obj, int nUserId, string strKeyName, int nDefaultValue)
        {
            string strKeyValue = GetByUserIdAndKeyName(obj, nUserId, strKeyName);
            // Convert.ToInt32 returns 0 for a null string, so a missing key yields 0. The default
            // is returned only when the stored text fails to parse, such as "abc" or a number
            // beyond int range.
            try
            {
                return Convert.ToInt32(strKeyValue);
            }
            catch
            {
                return nDefaultValue;
            }
        }

        public static bool GetKeyValue(this IUserKeyValues obj, int nUserId, string strKeyName, bool bDefaultValue)
        {
            string strKeyValue = GetByUserIdAndKeyName(obj, nUserId, strKeyName);
            try
            {
                // Convert.ToBoolean accepts only "True" or "False", ignoring case, so the stored
                // "0" and "1" are mapped to those first. A null value converts to false rather
                // than to the default.
                if(strKeyValue == "0")
                {
                    strKeyValue = "False";
                }

                if (strKeyValue == "1")
                {
                    strKeyValue = "True";
                }

                return Convert.ToBoolean(strKeyValue);
            }
            catch
            {
                return bDefaultValue;
            }
        }

        public static DateTime GetKeyValue(this IUserKeyValues obj, int nUserId, string strKeyName, DateTime dtDefaultValue)
        {
            string strKeyValue = GetByUserIdAndKeyName(obj, nUserId, strKeyName);
            try
            {
                // A missing key gives DateTime.MinValue, because Convert.ToDateTime returns that
                // for a null string. Only unparseable text falls back to the default.
                return Convert.ToDateTime(strKeyValue);
            }
            catch
            {
                return dtDefaultValue;
            }
        }

        public static void UpdateByKeyName(this IUserKeyValues obj, int nUserId, string strKeyName, string strKeyValue)
        {
            // Should we just pull directly from the database? Because this is cached, we don't really know if another page has changed the key value
            DataRow row = DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(rowUserKeyValue => Convert.ToInt32(rowUserKeyValue["UserId"]) == nUserId && Convert.ToString(rowUserKeyValue["KeyName"]).ToLower() == strKeyName.ToLower()).FirstOrDefault();

            // With no cached row, the database call runs first because its return value supplies
            // UserKeyValueId for the new cache row. Any other columns keep their defaults.
            if (row == null)
            {
                // Insert to database to get KeyValueId
                int nKeyValueId = obj.UpdateByUserIdAndKeyName(nUserId, strKeyName, strKeyValue);

                // Insert into cache
                row = DataAccessCacheObject.GetCacheDataTable(obj).NewRow();
                row["UserKeyValueId"] = nKeyValueId;
                row["UserId"] = nUserId;
                row["KeyName"] = strKeyName;
                row["KeyValue"] = strKeyValue;
                DataAccessCacheObject.GetCacheDataTable(obj).Rows.Add(row);
            }
            else
            {
                // Update cache row
                if (row["KeyValue"].ToString() != strKeyValue)
                {
                    row["KeyValue"] = strKeyValue;

                    // Update server/database
                    obj.UpdateByUserIdAndKeyName(nUserId, strKeyName, strKeyValue);
                }
            }
        }
    }
}
