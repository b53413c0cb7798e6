#region using...

using System;
using System.Data;

#endregion using...

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    /// Contains all extensions related to the Staff object
    /// </summary>
    public static class Staff
    {
        #region Get...

        /// <summary>
        /// Retrieve a Staff by ID
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static DataRow GetById
        (
            this IStaff obj,
            int id
        )
        {
            // Rows.Find requires a primary key on the cached staff table; an unknown id gives
            // null.
            DataTable dt = obj.GetCacheDataTable();
            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows.Find(id);

            return null;
        }

        /// <summary>
        /// Retrieve a Staff Name by Id
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string GetNameById
        (
            this IStaff obj,
            int id
        )
        {
            DataRow dr = obj.GetById(id);
            if (dr != null)
                return Convert.ToString(dr["staffname"]);

            // An unknown staff id gives an empty name rather than null.
            return "";
        }
        #endregion Get...
    };
};
