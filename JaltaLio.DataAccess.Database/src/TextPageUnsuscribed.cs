/*
 * Keeps opt-out records keyed by sender and receiver in the shared TextPageUnsuscribed table. A
 * record can be read as a full row or as just its Unsuscribed flag. Writes use REPLACE INTO, which
 * deletes and reinserts a row that conflicts on a unique key instead of updating it in place.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class TextPageUnsuscribed : DataAccessObject, ITextPageUnsuscribed
    {
        public System.Data.DataRow GetBySenderAndReceiver(string sender, string receiver)
        {
            return Client.GetDataRow("SELECT * FROM {SharedTablesPrefix}TextPageUnsuscribed WHERE Sender = ?sender AND Receiver = ?receiver", new Dictionary<string, object> { { "?sender", sender }, { "?receiver", receiver } }, null, true);
        }

        public bool GetUnsuscribedBySenderAndReceiver(string sender, string receiver)
        {
            return Client.GetValue<bool>("SELECT Unsuscribed FROM {SharedTablesPrefix}TextPageUnsuscribed WHERE Sender = ?sender AND Receiver = ?receiver", new Dictionary<string, object> { { "?sender", sender }, { "?receiver", receiver } }, null, true);
        }

        /// <summary>
        /// This overload always writes Invalid as false.
        /// </summary>
        public void Update(string sender, string receiver, bool unsuscribed)
        {
            Update(sender, receiver, unsuscribed, false);
        }

        public void Update(string sender, string receiver, bool unsuscribed, bool invalid)
        {
            // UnsubscribedDate is set to NOW() on every write, including writes that set
            // Unsuscribed to false. Because REPLACE reinserts the row, columns not in this list
            // are not carried over from a replaced row.
            Client.Execute("REPLACE INTO {SharedTablesPrefix}TextPageUnsuscribed (Sender, Receiver, Unsuscribed, UnsubscribedDate, Invalid) VALUES (?sender, ?receiver, ?unsuscribed, NOW(), ?invalid)", new Dictionary<string, object> { { "?sender", sender }, { "?receiver", receiver }, { "?unsuscribed", unsuscribed }, { "?invalid",invalid} }, DataAccessObject.DEFAULT_TIMEOUT, false, null, true);
        }
    }
}
