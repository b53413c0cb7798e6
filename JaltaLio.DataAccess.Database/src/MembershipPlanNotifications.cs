/*
 * Keeps the per-plan notification settings in the MembershipPlanNotifications table through the
 * inherited Client, using parameterized SQL with ?-prefixed named placeholders. Reads either fetch
 * the whole named dataset or one row matched on plan id and OrderNum. Row writes go through the
 * private Insert and Update helpers, which run one statement each and leave the caches alone. The
 * public methods loop over rows, calling a helper for each, and only then refresh the
 * "MembershipPlanNotifications" dataset and clear the remote cache. UpdateAllByOrderNum runs its
 * own statement instead of a helper.
 */
namespace JaltaLio.DataAccess.Database
{
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// Stores reminder and confirmation notification settings for each membership plan, keyed by
    /// plan and OrderNum. Every public write refreshes the cached dataset and clears the remote
    /// cache so that readers see the change.
    /// </summary>
    public class MembershipPlanNotifications : DataAccessObject, IMembershipPlanNotifications
    {
        /// <summary>
        /// Returns the dataset under the same name that every write method passes to
        /// DataSetCaching.Update and ClearCache.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("MembershipPlanNotifications");
        }

        /// <summary>
        /// Looks up a single notification by the pair that identifies it within a plan. For plans
        /// seeded by InsertDefaultToMembershipPlan, OrderNum 1 gives the reminder and OrderNum 2
        /// gives the confirmation.
        /// </summary>
        public DataRow GetByMembershipPlanIdAndOrderNum(int nMembershipPlanId, int nOrderNum)
        {
            string strQuery = @"SELECT * FROM MembershipPlanNotifications WHERE MembershipPlanId = ?MembershipPlanId AND OrderNum = ?OrderNum";

            // Each key must match its placeholder in the query exactly, including the leading
            // question mark.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?MembershipPlanId", nMembershipPlanId },
                { "?OrderNum", nOrderNum }
            };

            return Client.GetDataRow(strQuery, parameters);
        }

        /// <summary>
        /// Seeds two disabled notifications for a new plan. OrderNum 1 is a reminder one day before
        /// the charge and OrderNum 2 is a confirmation sent immediately. Both have zero template
        /// ids and empty comments.
        /// </summary>
        public void InsertDefaultToMembershipPlan(int nMembershipPlanId)
        {
            // The arguments follow Insert's positional order: plan id, OrderNum, name, Enabled,
            // SendText, SendEmail, send type, send value, template id, template package id,
            // comments. Here the type is Days with a value of 1.
            Insert(nMembershipPlanId, 1,
                   "Pre-charge Reminder",
                   false, false, false,
                   MembershipPlanNotificationsTimePriorToSendDaysType.TimePriorToSendDaysType.Days, 1,
                   0, 0, "");

            // An Immediately type is paired with a value of 0, because no lead time applies.
            Insert(nMembershipPlanId, 2,
                   "Post-payment Confirmation",
                   false, false, false,
                   MembershipPlanNotificationsTimePriorToSendDaysType.TimePriorToSendDaysType.Immediately, 0,
                   0, 0, "");

            // The dataset cache is refreshed after all inserts so that it is rebuilt once instead
            // of once per row. The remote cache may be absent, hence the null-conditional call.
            Client.DataSetCaching.Update("MembershipPlanNotifications");
            Client.CacheClient?.ClearCache("MembershipPlanNotifications");
        }

        /// <summary>
        /// Copies every row of the given table to the plan. The table must have all the listed
        /// columns, and a DBNull in a numeric or boolean column makes Convert throw. An empty table
        /// inserts nothing, but the caches are still refreshed.
        /// </summary>
        public void InsertByMembershipPlanId(int nMembershipPlanId, DataTable dtNotifications)
        {
            // Values are read by column name. Any Id column in the table is ignored, since the
            // INSERT statement does not list Id.
            foreach (DataRow row in dtNotifications.Rows)
            {
                // OrderNum is copied unchanged, so copying one plan's table to another keeps the
                // same order numbers.
                int    nOrderNum                        = System.Convert.ToInt32(row["OrderNum"]);
                // Convert.ToString turns a DBNull into an empty string. Name and TextComments
                // therefore tolerate nulls, while the numeric and boolean columns throw on them.
                string strName                          = System.Convert.ToString(row["Name"]);
                // Convert.ToBoolean accepts a bool, a number (nonzero is true) or the strings
                // "True" and "False".
                bool   bEnabled                         = System.Convert.ToBoolean(row["Enabled"]);
                bool   bSendText                        = System.Convert.ToBoolean(row["SendText"]);
                bool   bSendEmail                       = System.Convert.ToBoolean(row["SendEmail"]);
                // The stored integer is cast to the enum without any range check.
                MembershipPlanNotificationsTimePriorToSendDaysType.TimePriorToSendDaysType eTimePriorToSendDaysType = (MembershipPlanNotificationsTimePriorToSendDaysType.TimePriorToSendDaysType)System.Convert.ToInt32(row["TimePriorToSendDaysType"]);
                int    nTimePriorToSendDaysValue        = System.Convert.ToInt32(row["TimePriorToSendDaysValue"]);
                int    nEmailDocumentTemplateId         = System.Convert.ToInt32(row["EmailDocumentTemplateId"]);
                int    nEmailDocumentTemplatePackageId  = System.Convert.ToInt32(row["EmailDocumentTemplatePackageId"]);
                string strTextComments                  = System.Convert.ToString(row["TextComments"]);

                // The target plan id replaces whatever plan the source rows came from.
                Insert(
                    nMembershipPlanId, nOrderNum,
                    strName,
                    bEnabled, bSendText, bSendEmail,
                    eTimePriorToSendDaysType, nTimePriorToSendDaysValue,
                    nEmailDocumentTemplateId, nEmailDocumentTemplatePackageId, strTextComments);
            }

            // This refresh runs only after the loop finishes. If a conversion throws partway
            // through, the rows already inserted stay in the table and the caches are not
            // refreshed.
            Client.DataSetCaching.Update("MembershipPlanNotifications");
            Client.CacheClient?.ClearCache("MembershipPlanNotifications");
        }

        /// <summary>
        /// Writes a single row without touching the caches. The public callers refresh the caches
        /// once at the end.
        /// </summary>
        private void Insert(int nMembershipPlanId, int nOrderNum,
            string strName,
            bool bEnabled, bool bSendText, bool bSendEmail,
            MembershipPlanNotificationsTimePriorToSendDaysType.TimePriorToSendDaysType eTimePriorToSendDaysType, int nTimePriorToSendDaysValue,
            int nEmailDocumentTemplateId, int nEmailDocumentTemplatePackageId, string strTextComments)
        {
            // The column list and the VALUES placeholders are in the same order. Id is omitted
            // from both.
            string strQuery = @"INSERT INTO MembershipPlanNotifications 
                            (MembershipPlanId, OrderNum, Name, Enabled, SendText, SendEmail, TimePriorToSendDaysType, TimePriorToSendDaysValue, EmailDocumentTemplateId, EmailDocumentTemplatePackageId, TextComments) VALUES 
                            (?MembershipPlanId, ?OrderNum, ?Name, ?Enabled, ?SendText, ?SendEmail, ?TimePriorToSendDaysType, ?TimePriorToSendDaysValue, ?EmailDocumentTemplateId, ?EmailDocumentTemplatePackageId, ?TextComments)";

            Dictionary <string, object> parameters = new Dictionary<string, object>
            {
                { "?MembershipPlanId",                  nMembershipPlanId },
                { "?OrderNum",                          nOrderNum },
                { "?Name",                              strName },
                { "?Enabled",                           bEnabled },
                { "?SendText",                          bSendText },
                { "?SendEmail",                         bSendEmail },
                { "?TimePriorToSendDaysType",           eTimePriorToSendDaysType },
                { "?TimePriorToSendDaysValue",          nTimePriorToSendDaysValue },
                { "?EmailDocumentTemplateId",           nEmailDocumentTemplateId },
                { "?EmailDocumentTemplatePackageId",    nEmailDocumentTemplatePackageId },
                { "?TextComments",                      strTextComments }
            };

            // One statement runs per call, so inserting n rows makes n round trips before the
            // caller's single cache refresh.
            Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// Updates rows by their Id column. Name and OrderNum are not changed, so a notification's
        /// identity stays fixed.
        /// </summary>
        public void UpdateByMembershipPlanId(int nMembershipPlanId, DataTable dtNotifications)
        {
            // Each row is matched to the table only by its Id column.
            foreach (DataRow row in dtNotifications.Rows)
            {
                // Every row must carry a non-null Id that converts to an int, or Convert throws
                // and the loop stops.
                int    nId                              = System.Convert.ToInt32(row["Id"]);
                bool   bEnabled                         = System.Convert.ToBoolean(row["Enabled"]);
                bool   bSendText                        = System.Convert.ToBoolean(row["SendText"]);
                bool   bSendEmail                       = System.Convert.ToBoolean(row["SendEmail"]);
                MembershipPlanNotificationsTimePriorToSendDaysType.TimePriorToSendDaysType eTimePriorToSendDaysType = (MembershipPlanNotificationsTimePriorToSendDaysType.TimePriorToSendDaysType)System.Convert.ToInt32(row["TimePriorToSendDaysType"]);
                int    nTimePriorToSendDaysValue        = System.Convert.ToInt32(row["TimePriorToSendDaysValue"]);
                int    nEmailDocumentTemplateId         = System.Convert.ToInt32(row["EmailDocumentTemplateId"]);
                int    nEmailDocumentTemplatePackageId  = System.Convert.ToInt32(row["EmailDocumentTemplatePackageId"]);
                string strTextComments                  = System.Convert.ToString(row["TextComments"]);

                // Only the Id and the editable settings are passed. Name and OrderNum are not read
                // from the row at all.
                Update(
                    nId,
                    bEnabled, bSendText, bSendEmail,
                    eTimePriorToSendDaysType, nTimePriorToSendDaysValue,
                    nEmailDocumentTemplateId, nEmailDocumentTemplatePackageId, strTextComments);
            }

            // Runs once after every row has been updated. As with the insert path, an exception
            // thrown mid-loop skips it.
            Client.DataSetCaching.Update("MembershipPlanNotifications");
            Client.CacheClient?.ClearCache("MembershipPlanNotifications");
        }

        /// <summary>
        /// The update counterpart of Insert: it changes one row by Id and leaves the cache refresh
        /// to the public caller.
        /// </summary>
        private void Update(int nId,
            bool bEnabled, bool bSendText, bool bSendEmail,
            MembershipPlanNotificationsTimePriorToSendDaysType.TimePriorToSendDaysType eTimePriorToSendDaysType, int nTimePriorToSendDaysValue,
            int nEmailDocumentTemplateId, int nEmailDocumentTemplatePackageId, string strTextComments)
        {
            // If no row has the given Id, the statement changes nothing and no error is raised
            // here.
            string strQuery = @"UPDATE MembershipPlanNotifications SET Enabled = ?Enabled, SendText = ?SendText, SendEmail = ?SendEmail, 
                            TimePriorToSendDaysType = ?TimePriorToSendDaysType, TimePriorToSendDaysValue = ?TimePriorToSendDaysValue, 
                            EmailDocumentTemplateId = ?EmailDocumentTemplateId, EmailDocumentTemplatePackageId = ?EmailDocumentTemplatePackageId, 
                            TextComments = ?TextComments WHERE Id = ?Id";
            
            // Entries are bound by name, so listing ?Id last does not have to match where it
            // appears in the SQL.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?Enabled",                           bEnabled },
                { "?SendText",                          bSendText },
                { "?SendEmail",                         bSendEmail },
                { "?TimePriorToSendDaysType",           eTimePriorToSendDaysType },
                { "?TimePriorToSendDaysValue",          nTimePriorToSendDaysValue },
                { "?EmailDocumentTemplateId",           nEmailDocumentTemplateId },
                { "?EmailDocumentTemplatePackageId",    nEmailDocumentTemplatePackageId },
                { "?TextComments",                      strTextComments },
                { "?Id",                                nId }
            };

            Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// Applies the same settings to the notification with this OrderNum across every membership
        /// plan, not just one plan.
        /// </summary>
        public void UpdateAllByOrderNum(int nOrderNum,
            bool bEnabled, bool bSendText, bool bSendEmail,
            MembershipPlanNotificationsTimePriorToSendDaysType.TimePriorToSendDaysType eTimePriorToSendDaysType, int nTimePriorToSendDaysValue,
            int nEmailDocumentTemplateId, int nEmailDocumentTemplatePackageId, string strTextComments)
        {
            // The WHERE clause filters only on OrderNum. For example, OrderNum 1 rewrites the
            // reminder row of every plan seeded with the defaults.
            string strQuery = @"UPDATE MembershipPlanNotifications SET Enabled = ?Enabled, SendText = ?SendText, SendEmail = ?SendEmail, 
                            TimePriorToSendDaysType = ?TimePriorToSendDaysType, TimePriorToSendDaysValue = ?TimePriorToSendDaysValue, 
                            EmailDocumentTemplateId = ?EmailDocumentTemplateId, EmailDocumentTemplatePackageId = ?EmailDocumentTemplatePackageId, 
                            TextComments = ?TextComments WHERE OrderNum = ?OrderNum";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?Enabled",                           bEnabled },
                { "?SendText",                          bSendText },
                { "?SendEmail",                         bSendEmail },
                { "?TimePriorToSendDaysType",           eTimePriorToSendDaysType },
                { "?TimePriorToSendDaysValue",          nTimePriorToSendDaysValue },
                { "?EmailDocumentTemplateId",           nEmailDocumentTemplateId },
                { "?EmailDocumentTemplatePackageId",    nEmailDocumentTemplatePackageId },
                { "?TextComments",                      strTextComments },
                { "?OrderNum",                          nOrderNum }
            };

            // A single statement covers every matching plan, so the caches are refreshed just once
            // afterwards.
            Client.Execute(strQuery, parameters);

            Client.DataSetCaching.Update("MembershipPlanNotifications");
            Client.CacheClient?.ClearCache("MembershipPlanNotifications");
        }
    }
}
