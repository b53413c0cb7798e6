/*
 * Uses the shared TelnyxEvents table as a queue of raw event payloads. Insert adds a row with
 * Processed = 0, and GetPending reads every such row. A handled row is then closed with
 * UpdateAsProcessed or UpdateAsError. Delete purges rows that are processed and were created more
 * than 15 days ago.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class TelnyxEvents : DataAccessObject, ITelnyxEvents
    {
        public DataTable GetPending()
        {
            return Client.GetDataTable("SELECT * FROM {SharedTablesPrefix}TelnyxEvents WHERE Processed = 0;", null, null, true);
        }

        public int Insert(string content)
        {
            // ProcessedDate is set to NOW() even on insert, so only the Processed flag, not the
            // date, marks a row as pending.
            return Client.Execute("INSERT INTO {SharedTablesPrefix}TelnyxEvents (Content, CreatedDate, Processed, ProcessedDate) VALUES (?Content, NOW(), 0, NOW())", new System.Collections.Generic.Dictionary<string, object>() { { "?content", content } }, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }

        public void UpdateAsProcessed(int id)
        {
            Client.Execute("UPDATE {SharedTablesPrefix}TelnyxEvents SET Processed = 1, ProcessedDate = NOW() WHERE Id = ?id", new System.Collections.Generic.Dictionary<string, object>() { { "?id", id } }, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }

        public void UpdateAsError(int id, string errorMessage)
        {
            // Error rows are also marked Processed, so GetPending never returns them again.
            Client.Execute("UPDATE {SharedTablesPrefix}TelnyxEvents SET Processed = 1, ProcessedDate = NOW(), Error = 1, ErrorMessage = ?errorMessage  WHERE Id = ?id", new System.Collections.Generic.Dictionary<string, object>() { { "?id", id }, { "?errorMessage", errorMessage } }, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }

        public void Delete()
        {
            // Passes 1800 where the other calls pass DEFAULT_TIMEOUT. For example, a processed row
            // created 16 days ago is removed, while an unprocessed row of any age stays.
            Client.Execute("DELETE FROM {SharedTablesPrefix}TelnyxEvents WHERE Processed = 1 AND CreatedDate < DATE_ADD(NOW(), INTERVAL -15 DAY)", null, 1800, false, null, true);
        }
    }
}
