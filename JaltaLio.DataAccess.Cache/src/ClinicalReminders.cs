/*
 * Reads clinical reminders from the in-memory cache and reshapes them for display.
 * GetClinicalReminders and GetForListView both filter cached rows, sort them by Name and flatten
 * each row into a DataSet. The list view also left-joins the client's cached users to add user
 * name fields. GetById looks up a single cached row by primary key.
 */
using System;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Cache
{
    public static class ClinicalReminders
    { 
        public static DataSet GetClinicalReminders(this IClinicalReminders obj)
        {
            // Disabled reminders are dropped here. Row column lookup by name ignores case, so
            // every row that reaches the projection carries "False" in its disabled field.
            return (from row in DataAccessCacheObject.GetCacheDataRows(obj)
                    where
                        !Convert.ToBoolean(row["Disabled"])
                    orderby row["Name"]
                    select new
                    {
                        // AddDateTime and AddDateInterval are converted to int and
                        // RequirePreviousAppt to bool; every other field becomes a string.
                        ClinicalReminderId = Convert.ToString(row["ClinicalReminderId"]),
                        Name = Convert.ToString(row["Name"]),
                        disabled = Convert.ToString(row["disabled"]),
                        UserId = Convert.ToString(row["UserId"]),
                        RemindedTime = Convert.ToString(row["RemindedTime"]),
                        RemindedInterval = Convert.ToString(row["RemindedInterval"]),
                        Summary = Convert.ToString(row["Summary"]),
                        AddDateTime = Convert.ToInt32(row["AddDateTime"]),
                        AddDateInterval = Convert.ToInt32(row["AddDateInterval"]),
                        RequirePreviousAppt = Convert.ToBoolean(row["RequirePreviousAppt"])
                    }).ToDataSet();
        }

        public static DataRow GetById(this IClinicalReminders obj, int id)
        {
            DataTable table = DataAccessCacheObject.GetCacheDataTable(obj);

            // Rows.Find searches by the table's primary key, so the cached table must have one. A
            // missing or empty table returns null without searching, and an unknown id also yields
            // null.
            if (table != null && table.Rows.Count > 0)
            {
                return table.Rows.Find(id);
            }

            return null;
        }

        /// <summary>
        /// When bShowDisabled is true the filter passes every reminder. When it is false, only
        /// reminders not marked Disabled remain.
        /// </summary>
        public static DataSet GetForListView(this IClinicalReminders obj, bool bShowDisabled)
        {

            // Each reminder is matched to a user by integer UserId. DefaultIfEmpty keeps reminders
            // whose user is not in the cache, with rowUsers left null.
            return (from rowClinicalReminders in DataAccessCacheObject.GetCacheDataRows(obj)
                    join rowUsers in DataAccessCacheObject.GetCacheDataRows(obj.Client.Users)
                    on Convert.ToInt32(rowClinicalReminders["UserId"]) equals Convert.ToInt32(rowUsers["UserId"]) 
                    into rowUsersJoin
                    from rowUsers in rowUsersJoin.DefaultIfEmpty()
                    where
                        (bShowDisabled ? bShowDisabled : !Convert.ToBoolean(rowClinicalReminders["Disabled"]))
                    orderby rowClinicalReminders["Name"]
                    select new
                    {
                        // The user name fields fall back to empty strings when no cached user
                        // matched, for example a reminder whose UserId has no row in the users
                        // cache.
                        ClinicalReminderId = Convert.ToString(rowClinicalReminders["ClinicalReminderId"]),
                        Name = Convert.ToString(rowClinicalReminders["Name"]),
                        disabled = Convert.ToString(rowClinicalReminders["disabled"]),
                        UserId = Convert.ToString(rowClinicalReminders["UserId"]),
                        RemindedTime = Convert.ToString(rowClinicalReminders["RemindedTime"]),
                        RemindedInterval = Convert.ToString(rowClinicalReminders["RemindedInterval"]),
                        username = rowUsers == null ? "" : Convert.ToString(rowUsers["username"]),
                        firstname = rowUsers == null ? "" : Convert.ToString(rowUsers["firstname"]),
                        lastname = rowUsers == null ? "" : Convert.ToString(rowUsers["lastname"]),
                    }).ToDataSet();
        }
    }
}
