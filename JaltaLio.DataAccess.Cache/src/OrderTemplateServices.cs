/*
 * Builds order template service data for a list view and a combo box from the cached service rows.
 * GetForListView left-joins each service to the cached Users rows through RemindedUserId. It
 * filters by template and disabled state and flattens the result into a DataSet. It then makes a
 * second pass over that DataSet to fill the Reminder text for clinical reminders. GetForComboBox
 * reads only the service cache and returns enabled services as id/name pairs.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    /// Required extension methods to check/fullfil cached data requests.
    /// </summary>
    public static class OrderTemplateServices
    {
        public static DataSet GetForListView(this IOrderTemplateServices obj, int nOrderTemplateId, bool bShowDisabled)
        {
            // The inner Where plus DefaultIfEmpty makes a left outer join: a service with no
            // matching user still yields one row with rowUsers null. A service whose
            // RemindedUserId matches several user rows yields one row per match.
            var getData = (from rowOrderTemplateServices in obj.GetCacheDataRows()
                           from rowUsers in obj.Client.Users.GetCacheDataRows().Where(rowUsers => Convert.ToInt32(rowOrderTemplateServices["RemindedUserId"]) == Convert.ToInt32(rowUsers["UserId"])).DefaultIfEmpty() // https://stackoverflow.com/a/5265624
                           where (bShowDisabled || !Convert.ToBoolean(rowOrderTemplateServices["Disabled"])) && Convert.ToInt32(rowOrderTemplateServices["OrderTemplateID"]) == nOrderTemplateId
                           orderby rowOrderTemplateServices["ServiceName"], rowOrderTemplateServices["ServiceDetails"]
                           select new
                           {
                               serviceid = Convert.ToInt32(rowOrderTemplateServices["serviceid"]),
                               servicename = Convert.ToString(rowOrderTemplateServices["servicename"]),
                               servicedetails = Convert.ToString(rowOrderTemplateServices["servicedetails"]),
                               disabled = Convert.ToBoolean(rowOrderTemplateServices["disabled"]) ? "yes" : "no",
                               reminder = "",
                               ClinicalReminder = Convert.ToBoolean(rowOrderTemplateServices["ClinicalReminder"]),
                               firstname = rowUsers == null ? "" : Convert.ToString(rowUsers["firstname"]),
                               lastname = rowUsers == null ? "" : Convert.ToString(rowUsers["lastname"]),
                               username = rowUsers == null ? "" : Convert.ToString(rowUsers["username"]),
                               RemindedTime = Convert.ToString(rowOrderTemplateServices["RemindedTime"]),
                               RemindedInterval = Convert.ToInt32(rowOrderTemplateServices["RemindedInterval"]),
                               resulttimeunits = Convert.ToInt32(rowOrderTemplateServices["resulttimeunits"]),
                               resulttimetype = Convert.ToInt32(rowOrderTemplateServices["resulttimetype"]),
                               loincid = Convert.ToInt32(rowOrderTemplateServices["loincid"]),
                               Instructions = Convert.ToString(rowOrderTemplateServices["Instructions"]),
                               Indications = Convert.ToString(rowOrderTemplateServices["Indications"]),
                               RemindedUserId = Convert.ToInt32(rowOrderTemplateServices["RemindedUserId"]),
                               ClinicalRem = Convert.ToBoolean(rowOrderTemplateServices["ClinicalReminder"]),
                               RemindedTimeParse = Convert.ToString(rowOrderTemplateServices["RemindedTime"]),
                               RemindedIntervalParse = Convert.ToInt32(rowOrderTemplateServices["RemindedInterval"])
                           }).ToDataSet();

            // The null and table-count guard keeps the loop from indexing Tables[0] when no table
            // was produced.
            if (getData != null && getData.Tables.Count > 0)
            {
                foreach (DataRow row in getData.Tables[0].Rows)
                {
                    if (Convert.ToBoolean(row["ClinicalReminder"]))
                    {
                        // Trim removes the joining space when one name part is empty. For example,
                        // first name "A" with an empty last name gives "A", and both empty give
                        // "".
                        string strBuilder = (Convert.ToString(row["firstname"]) + ' ' + Convert.ToString(row["lastname"])).Trim();
                        if (strBuilder.Length < 1)
                        {
                            // When there is no first or last name, the user name is used. For a
                            // service with no matching user it is also empty.
                            strBuilder = Convert.ToString(row["username"]).Trim();
                        }

                        // With a name, the text reads "Name, after 3". With no name at all, it
                        // starts with a capital: "After 3".
                        if (strBuilder.Length > 0)
                        {
                            strBuilder += ", after " + Convert.ToString(row["RemindedTime"]);
                        }
                        else
                        {
                            strBuilder += "After " + Convert.ToString(row["RemindedTime"]);
                        }

                        // Maps the interval code to a unit: 0 gives Days, 1 Months and 2 Years.
                        // Any other code adds no unit. For example, no name, RemindedTime "2" and
                        // interval 0 give "After 2 Days".
                        switch (Convert.ToInt32(row["RemindedInterval"]))
                        {
                            case 0: strBuilder += " Days"; break;
                            case 1: strBuilder += " Months"; break;
                            case 2: strBuilder += " Years"; break;
                        }

                        // Writes into the "reminder" column created by the projection. The name
                        // lookup ignores case, so "Reminder" finds it.
                        row["Reminder"] = strBuilder;
                    }
                }
            }

            return getData;
        }

        /// <summary>
        /// Gets a list of non-disabled order template services by order template id given
        /// </summary>
        /// <returns>List of order template services</returns>
        public static DataSet GetForComboBoxByOrderTemplateId(this IOrderTemplateServices obj, int nOrderTemplateId)
        {
            // Disabled services are always excluded here, unlike GetForListView. The service id is
            // exposed as "id" so the combo box reads id/name pairs.
            return (from row in obj.GetCacheDataRows()
                    where !Convert.ToBoolean(row["disabled"]) && Convert.ToInt32(row["OrderTemplateID"]) == nOrderTemplateId
                    orderby row["ServiceName"]
                    select new
                    {
                        id = Convert.ToInt32(row["serviceid"]),
                        name = Convert.ToString(row["ServiceName"])
                    }).ToDataSet();
        }
    }
}
