/*
 * Reads social history descriptions from the cache by primary key, as combo box and list view
 * data, and joined with their smoking statuses. GetById is the lookup behind the comment and label
 * helpers, which return "" for an unknown id. The list view and GetWithDetails both read the
 * SmokingStatus cache through obj.Client and keep only statuses that are not disabled. The list
 * view folds those statuses into one text column per description, while GetWithDetails returns one
 * row per description and status pair.
 */
#region using...

using System;
using System.Data;
using System.Linq;

#endregion using...

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    /// Contains all extensions related to the SocialHistoryDescriptions object
    /// </summary>
    public static class SocialHistoryDescriptions
    {
        #region Get...

        /// <summary>
        /// Retrieve a SocialHistoryDescriptions by ID
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static DataRow GetById
        (
            this ISocialHistoryDescriptions obj,
            int id
        )
        {
            DataTable dt = obj.GetCacheDataTable();
            // Rows.Find uses the table's primary key and gives null for an unknown id; a missing
            // or empty table also gives null.
            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows.Find(id);

            return null;
        }

        /// <summary>
        /// Retrieve a SocialHistoryDescriptions Comments by Id
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string GetCommentsById
        (
            this ISocialHistoryDescriptions obj,
            int id
        )
        {
            DataRow dr = obj.GetById(id);
            if (dr != null)
                return Convert.ToString(dr["comments"]);

            return "";
        }

        /// <summary>
        /// Retrieve a SocialHistoryDescriptions Label by Id
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static string GetLabelById
        (
            this ISocialHistoryDescriptions obj,
            int id
        )
        {
            DataRow dr = obj.GetById(id);
            if (dr != null)
                return Convert.ToString(dr["label"]);

            return "";
        }

        /// <summary>
        /// Load the socialHistoryDescriptions for a ComboBox
        /// </summary>
        /// <returns></returns>
        public static DataSet GetForComboBox
        (
            this ISocialHistoryDescriptions obj
        )
        {
            // Only enabled descriptions reach the combo box. The list view below keeps disabled
            // ones and shows the flag instead.
            var q = from row in obj.GetCacheDataRows()
                    where Convert.ToBoolean(row["disabled"]) == false
                    orderby row["label"]
                    select new
                    {
                        id = Convert.ToInt32(row["socialhistorydescriptionid"]),
                        label = Convert.ToString(row["label"])
                    };

            return q.ToDataSet();
        }

        /// <summary>
        /// Load the socialHistoryDescriptions for a ListView
        /// </summary>
        /// <returns></returns>
        public static DataSet GetForListView
        (
            this ISocialHistoryDescriptions obj
        )
        {
            var q = from socialHistoryDescriptions in obj.GetCacheDataRows()
                    orderby Convert.ToString(socialHistoryDescriptions["label"])
                    select new
                    {
                        SocialHistoryDescriptionId = Convert.ToInt32(socialHistoryDescriptions["socialhistorydescriptionid"]),
                        Label = Convert.ToString(socialHistoryDescriptions["label"]),
                        Comments = Convert.ToString(socialHistoryDescriptions["comments"]),
                        Disabled = Convert.ToBoolean(socialHistoryDescriptions["disabled"]),
                        IsSmokingStatus = Convert.ToBoolean(socialHistoryDescriptions["IsSmokingStatus"]),
                        SmokingStatus = string.Join(", ", obj.Client.SmokingStatus.GetCacheDataRows().Where(row => Convert.ToBoolean(row["disabled"]) == false && Convert.ToInt32(row["SocialHistoryDescriptionId"]) == Convert.ToInt32(socialHistoryDescriptions["socialhistorydescriptionid"])).Select(row => row == null ? "" : (Convert.ToString(row["recode"]) + " " + Convert.ToString(row["label"])).Trim()))
                    };

            return q.ToDataSet();
        }

		/// <summary>
		/// Load the enabled socialHistoryDescriptions with their enabled smoking statuses
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static DataTable GetWithDetails
		(
			this ISocialHistoryDescriptions obj
		)
		{
			// A group join on an anonymous key of id plus Disabled = false, so only enabled
			// statuses of the same description match. Both key types need identical property names
			// and types for the equality to compile. DefaultIfEmpty then keeps a description with
			// no enabled status as a single row whose status is null.
			var q = from socialHistoryDescriptions in obj.GetCacheDataRows()
							join smokingStatusJoin in obj.Client.SmokingStatus.GetCacheDataRows() on new { SocialHistoryDescriptionId = Convert.ToInt32(socialHistoryDescriptions["SocialHistoryDescriptionId"]), Disabled = false } equals new { SocialHistoryDescriptionId = Convert.ToInt32(smokingStatusJoin["SocialHistoryDescriptionId"]), Disabled = Convert.ToBoolean(smokingStatusJoin["Disabled"])} into tmpSocialHistoryDescriptions
							from smokingStatus in tmpSocialHistoryDescriptions.DefaultIfEmpty()

							where
							Convert.ToBoolean(socialHistoryDescriptions["Disabled"]) == false

							orderby
							socialHistoryDescriptions["Label"],
							(smokingStatus != null ? smokingStatus["Label"] : "")

							select new
							{
								SocialHistoryDescriptionId = Convert.ToInt32(socialHistoryDescriptions["SocialHistoryDescriptionId"]),
								Label = Convert.ToString(socialHistoryDescriptions["Label"]),
								Comments = Convert.ToString(socialHistoryDescriptions["Comments"]),
								SmokingStatusId = (smokingStatus != null ? Convert.ToInt32(smokingStatus["SmokingStatusId"]) : 0),
								SmokingStatus = (smokingStatus != null ? Convert.ToString(smokingStatus["Label"]) : ""),
								Recode = (smokingStatus != null ? Convert.ToString(smokingStatus["Recode"]) : "")
							};

			return q.ToDataSet().Tables [0];
		}

        #endregion Get...
    };
};
