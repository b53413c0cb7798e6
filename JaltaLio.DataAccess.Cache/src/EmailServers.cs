/*
 * Reads per-user email server settings from the cache by scanning for the first row whose UserId
 * matches. Each getter goes through GetByIdCache and returns a default when the user has no row:
 * Microsoft for the server type, and an empty string for the account and the token.
 */
using System;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Cache
{
    public static class EmailServers
    {
        /// <summary>
        /// The match is a linear scan on the UserId column, not a primary-key Find, and any later
        /// row for the same user is ignored.
        /// </summary>
        public static DataRow GetByIdCache(this IEmailServers obj, Int32 nUserId)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => Convert.ToInt32(row["UserId"]) == nUserId).FirstOrDefault();
        }

        public static EmailServerType GetEmailServerTypeCache(this IEmailServers obj, Int32 nUserId)
        {
            DataRow row = obj.GetByIdCache(nUserId);
            if(row != null)
            {
                // The stored integer is cast straight to the enum, so values outside its defined
                // members pass through unchanged.
                return (EmailServerType)Convert.ToInt32(row["EmailServerType"]);
            }
            return EmailServerType.Microsoft;
        }

        public static string GetAccountCache(this IEmailServers obj, Int32 nUserId)
        {
            DataRow row = obj.GetByIdCache(nUserId);
            if(row != null)
            {
                return Convert.ToString(row["Account"]);
            }
            return "";
        }

        public static string GetJsonTokenCache(this IEmailServers obj, Int32 nUserId)
        {
            DataRow row = obj.GetByIdCache(nUserId);
            if (row != null)
            {
                return Convert.ToString(row["JsonToken"]);
            }
            return "";
        }
    }
}
