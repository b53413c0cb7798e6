/*
 * Reminder settings are kept in the EventTypeReminders table, one row per event type and OrderNum
 * position. Get reads them through the client's named data set, while the two queries at the end
 * go straight to the database. Every write first runs its parameterized SQL through Client.Execute
 * and only then refreshes the named data set and the shared cache. That order lets the refresh
 * pick up the change. Update changes one row by Id, and UpdateAll changes one position for all
 * event types at once.
 */
using System.Collections.Generic;
using System.Data;


namespace JaltaLio.DataAccess.Database
{
#pragma warning disable 1591


    /// <summary>
    /// Reminder settings per event type; each write refreshes the "EventTypeReminders" cached data
    /// set and clears the shared cache if one is present.
    /// </summary>
    public class EventTypeReminders : DataAccessObject, IEventTypeReminders
    {
        #region IEventTypeReminders Members

        /// <summary>
        /// The result comes from the data set registered under this name, with no query of its own,
        /// so it is only as fresh as the last refresh done by a write below.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("EventTypeReminders");
        }

        /// <summary>
        /// Only the event type, position and name are written here; the other settings keep the
        /// table's defaults until Update or UpdateAll sets them.
        /// </summary>
        public int Insert(int nEventTypeId, int nOrder, string strName)
        {
            string strSQL = "INSERT INTO EventTypeReminders (EventTypeId, OrderNum, Name) VALUES (?EventTypeId, ?OrderNum, ?Name)";

            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?EventTypeId"] = nEventTypeId;
            dicParameterValues["?OrderNum"] = nOrder;
            dicParameterValues["?Name"] = strName;

            // The value from Execute is kept and returned only after both caches are refreshed, so
            // a caller never gets a result before the cache matches it.
            int nResult = Client.Execute(strSQL, dicParameterValues);

            Client.DataSetCaching.Update("EventTypeReminders");
            // When no shared cache client is configured, only the named data set is refreshed.
            if (Client.CacheClient != null)
            {
                Client.CacheClient.ClearCache("EventTypeReminders");
            }

            return nResult;
        }

        /// <summary>
        /// The int parameters prefixed with e are stored as plain numbers. The row is matched by Id
        /// alone, so only that one reminder changes.
        /// </summary>
        public void Update(int nId, bool bEnabled, bool bSendText, bool bSendEmail, int eTimePriorToSendDaysType, int nTimePriorToSendDaysValue, int nTimePriorToSendHoursValue, int eTimePriorToSendHoursType, int nEmailDocumentTemplateId, int nEmailDocumentTemplatePackageId, string strTextComments)
        {
            string strSQL =
            @"
                UPDATE EventTypeReminders
                SET
                    Enabled = ?Enabled, 
                    SendText = ?SendText, 
                    SendEmail = ?SendEmail, 
                    TimePriorToSendDaysType = ?TimePriorToSendDaysType,
                    TimePriorToSendDaysValue = ?TimePriorToSendDaysValue, 
                    TimePriorToSendHoursValue = ?TimePriorToSendHoursValue, 
                    TimePriorToSendHoursType = ?TimePriorToSendHoursType, 
                    EmailDocumentTemplateId = ?EmailDocumentTemplateId, 
                    EmailDocumentTemplatePackageId = ?EmailDocumentTemplatePackageId,
                    TextComments = ?TextComments 
                WHERE Id = ?Id";

            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?Id"] = nId;
            dicParameterValues["?Enabled"] = bEnabled;
            dicParameterValues["?SendText"] = bSendText;
            dicParameterValues["?SendEmail"] = bSendEmail;
            dicParameterValues["?TimePriorToSendDaysType"] = eTimePriorToSendDaysType;
            dicParameterValues["?TimePriorToSendDaysValue"] = nTimePriorToSendDaysValue;
            dicParameterValues["?TimePriorToSendHoursValue"] = nTimePriorToSendHoursValue;
            dicParameterValues["?TimePriorToSendHoursType"] = eTimePriorToSendHoursType;
            dicParameterValues["?EmailDocumentTemplateId"] = nEmailDocumentTemplateId;
            dicParameterValues["?EmailDocumentTemplatePackageId"] = nEmailDocumentTemplatePackageId;
            dicParameterValues["?TextComments"] = strTextComments;
            Client.Execute(strSQL, dicParameterValues);

            // Past errors for this reminder are cleared only when an email template is set (id
            // above zero); with no template, the recorded errors stay.
            if (nEmailDocumentTemplateId > 0)
            {
                // The named argument picks the reminder-id filter of DeleteErrors, so it is the
                // errors of this reminder, found by its Id, that are removed.
                Client.EventTypeRemindersSent.DeleteErrors(nEventTypeReminderId: nId);
            }
                 
            // Both caches are refreshed after every write so readers of Get() do not see the old
            // reminder list.
            Client.DataSetCaching.Update("EventTypeReminders");
            Client.CacheClient?.ClearCache("EventTypeReminders");
        }

        /// <summary>
        /// Rows are matched by OrderNum and not by Id, so every event type's reminder at that
        /// position gets the same settings. For example, nOrderNum 2 sets every second reminder and
        /// creates any missing one named 'Second Reminder'. The CASE has no ELSE, so a position
        /// outside 1 to 3 gets a NULL Name. Unlike Update, this method clears no recorded errors.
        /// </summary>
        public void UpdateAll(int nOrderNum, bool bEnabled, bool bSendText, bool bSendEmail, int eTimePriorToSendDaysType, int nTimePriorToSendDaysValue, int nTimePriorToSendHoursValue, int eTimePriorToSendHoursType, int nEmailDocumentTemplateId, int nEmailDocumentTemplatePackageId, string strTextComments)
        {
            // Two statements run in one call. The INSERT first creates the reminder at this
            // OrderNum for every EventType that lacks one, so the UPDATE below then reaches every
            // event type, not only those that already had the row. Swapping the order would leave
            // new rows with default settings.
            string strSQL =
            @"
                INSERT INTO EventTypeReminders (EventTypeId, OrderNum, Name)
                SELECT EventTypeId, ?OrderNum,
                  CASE ?OrderNum
                    WHEN 1 THEN 'First Reminder'
                    WHEN 2 THEN 'Second Reminder'
                    WHEN 3 THEN 'Third Reminder'
                  END
                FROM EventType
                WHERE (SELECT COUNT(*) FROM EventTypeReminders WHERE EventTypeReminders.EventTypeId = EventType.EventTypeId AND EventTypeReminders.OrderNum = ?OrderNum) = 0;

                UPDATE EventTypeReminders
                SET
                    Enabled = ?Enabled, 
                    SendText = ?SendText, 
                    SendEmail = ?SendEmail, 
                    TimePriorToSendDaysType = ?TimePriorToSendDaysType,
                    TimePriorToSendDaysValue = ?TimePriorToSendDaysValue, 
                    TimePriorToSendHoursValue = ?TimePriorToSendHoursValue, 
                    TimePriorToSendHoursType = ?TimePriorToSendHoursType, 
                    EmailDocumentTemplateId = ?EmailDocumentTemplateId, 
                    EmailDocumentTemplatePackageId = ?EmailDocumentTemplatePackageId,
                    TextComments = ?TextComments 
                WHERE OrderNum = ?OrderNum";

            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?Enabled"] = bEnabled;
            dicParameterValues["?SendText"] = bSendText;
            dicParameterValues["?SendEmail"] = bSendEmail;
            dicParameterValues["?TimePriorToSendDaysType"] = eTimePriorToSendDaysType;
            dicParameterValues["?TimePriorToSendDaysValue"] = nTimePriorToSendDaysValue;
            dicParameterValues["?TimePriorToSendHoursValue"] = nTimePriorToSendHoursValue;
            dicParameterValues["?TimePriorToSendHoursType"] = eTimePriorToSendHoursType;
            dicParameterValues["?EmailDocumentTemplateId"] = nEmailDocumentTemplateId;
            dicParameterValues["?EmailDocumentTemplatePackageId"] = nEmailDocumentTemplatePackageId;
            dicParameterValues["?TextComments"] = strTextComments;
            // The single ?OrderNum entry fills all three places where that placeholder appears, in
            // both the INSERT and the UPDATE.
            dicParameterValues["?OrderNum"] = nOrderNum;

            Client.Execute(strSQL, dicParameterValues);

            Client.DataSetCaching.Update("EventTypeReminders");
            Client.CacheClient?.ClearCache("EventTypeReminders");
        }
        
        /// <summary>
        /// The dictionary key must match the placeholder ?nEventTypeId exactly, even though the
        /// column is named EventTypeId.
        /// </summary>
        public DataTable GetEnableWhereEventTypeId(int nEventTypeId)
        {
            // Only enabled, non-deleted reminders are returned, in send order by OrderNum.
            string strSQL = "select * from EventTypeReminders where EventTypeId = ?nEventTypeId and Enabled = 1 and Deleted=0 order by OrderNum";

            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?nEventTypeId"] = nEventTypeId;

            // The query goes straight to the database, so it sees changes even before the named
            // data set is refreshed.
            return Client.GetDataTable(strSQL, dicParameterValues);
        }

        public int GetCountByEventTypeId(int nEventTypeId)
        {
            // Deleted rows are not counted, but disabled ones are.
            string strSQL = "select Count(*) as count from EventTypeReminders where EventTypeId = ?nEventTypeId and Deleted=0";

            Dictionary<string, object> dicParameterValues = new Dictionary<string, object>();
            dicParameterValues["?nEventTypeId"] = nEventTypeId;

            // COUNT(*) always yields one row, so an event type with no reminders returns 0.
            return Client.GetValue<int>(strSQL, dicParameterValues);
        }

        #endregion
    }
#pragma warning restore 1591
}
