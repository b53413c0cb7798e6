#region using...

using System;
using System.Data;
using System.Linq;

#endregion using...

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    ///Contains all extensions related to the SmokingStatus object
    /// </summary>
    public static class SmokingStatus
    {
        #region Get...

        /// <summary>
        /// Load the smoking statuses for a ComboBox
        /// </summary>
        /// <returns></returns>
        public static DataSet GetForComboBox
        (
            this ISmokingStatus obj,
            int nSocialHistoryDescriptionId
        )
        {
            // Only enabled statuses of the given description are offered, sorted by label.
            var q = from row in obj.GetCacheDataRows()
                    where Convert.ToBoolean(row["Disabled"]) == false && Convert.ToInt32(row["SocialHistoryDescriptionId"]) == nSocialHistoryDescriptionId
                    orderby row["label"]
                    select new
                    {
                        id = Convert.ToInt32(row["smokingstatusid"]),
                        label = Convert.ToString(row["label"])
                    };

            return q.ToDataSet();
        }

        /// <summary>
        /// Load the smoking statuses for a ListView
        /// </summary>
        /// <returns></returns>
        public static DataSet GetForListView
        (
            this ISmokingStatus obj,
            int nSocialHistoryDescriptionId
        )
        {
            var q = from row in obj.GetCacheDataRows()
                    where Convert.ToInt32(row["SocialHistoryDescriptionId"]) == nSocialHistoryDescriptionId
                    orderby row["label"]
                    select new
                    {
                        // The list view keeps disabled rows so they can be shown and re-enabled,
                        // marked "yes"/"no". The label is prefixed with the recode. Example:
                        // recode "A" and label "Never" give "A Never"; an empty recode leaves a
                        // leading space.
                        id = Convert.ToInt32(row["smokingstatusid"]),
                        label = string.Format("{0} {1}", Convert.ToString(row["recode"]), Convert.ToString(row["label"])),
                        disabled = Convert.ToBoolean(row["disabled"]) ? "yes" : "no"
                    };

            return q.ToDataSet();
        }

        /// <summary>
        /// Retrieve a SmokingStatus by ID
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static DataRow GetByIdCache
        (
            this ISmokingStatus obj,
            int id
        )
        {
            // Rows.Find needs the cached table to have a primary key and throws if it does not. An
            // unknown id gives null.
            DataTable dt = obj.GetCacheDataTable();
            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows.Find(id);

            return null;
        }

        /// <summary>
        /// Retrieve a SmokingStatus Label by Id
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string GetLabelById
        (
            this ISmokingStatus obj,
            int id
        )
        {
            DataRow dr = obj.GetByIdCache(id);
            if (dr != null)
                return Convert.ToString(dr["label"]);

            // A missing status gives an empty string, not null, so callers can display the result
            // directly.
            return "";
        }
        #endregion Get...
    }
}
