/*
 * Reads and writes rows of the AdjOnHandReasons table through the inherited Client. Get returns
 * the whole table by name, and GetIdByDescription looks up an ID by exact description.
 * InsertIfNeeded combines that lookup with Insert, so a description is added only when no ID for
 * it is found. Insert and Update both refresh the DataSetCaching entry and clear the optional
 * cache client under the same name Get reads by, so later reads of the table see the write.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;

namespace JaltaLio.DataAccess.Database
{
    public class AdjOnHandReasons : DataAccessObject, IAdjOnHandReasons
    {
        /// <summary>
        /// Retrieves the set of adjustment "on-hand" reasons.
        /// </summary>
        /// <returns>A dataset containing a table of the adjustment on-hand reasons.</returns>
        public DataSet Get()
        {
            return this.Client.GetDataSetByName(nameof(AdjOnHandReasons));
        }

        /// <summary>
        /// Matches the description exactly through a bound parameter; InsertIfNeeded treats any
        /// result below 1 as no match.
        /// </summary>
        public int GetIdByDescription(string strDescription)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT AdjonhandID ");
            sb.Append("FROM AdjOnHandReasons ");
            sb.Append("WHERE Description = ?Description");

            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?Description", strDescription }
            };

            return Client.GetValue<int>(sb.ToString(), param);
        }

        public int Insert(string strReason, bool bInvoicing, bool bAdjustments, bool bDisabled)
        {
            string qry = "INSERT INTO AdjOnHandReasons (Description, Invoicing, Adjustments, Disabled) VALUES (?reason, ?Invoicing, ?Adjustments, ?Disabled)";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?reason", strReason },
                { "?Invoicing", bInvoicing }, 
                { "?Adjustments", bAdjustments }, 
                { "?Disabled", bDisabled }
            };
            int nResult = Client.Execute(qry, param);
            // Refreshing the cached data set and then clearing the cache client keeps Get in line
            // with the new row; the null-conditional call skips the second step when no cache
            // client is set.
            this.Client.DataSetCaching.Update(nameof(AdjOnHandReasons));
            this.Client.CacheClient?.ClearCache(nameof(AdjOnHandReasons));
            return nResult;
        }

        /// <summary>
        /// New reasons are always inserted with Disabled false. When the description exists, the
        /// value returned is its ID; otherwise it is whatever Insert returns, which is the result
        /// of Client.Execute.
        /// </summary>
        public int InsertIfNeeded(string strReason, bool bInvoicing, bool bAdjustments)
        {
            int adjonhandId = this.GetIdByDescription(strReason);
            if (adjonhandId < 1)
            {
                adjonhandId = this.Insert(strReason, bInvoicing, bAdjustments, false);
            }

            return adjonhandId;
        }

        /// <summary>
        /// Overwrites every column of the row with the given ID, then invalidates the caches the
        /// same way Insert does; the method does not report how many rows changed.
        /// </summary>
        public void Update(int nAdjOnHandID, string strDescription, bool bInvoicing, bool bAdjustments, bool bDisabled)
        {
            string qry = "UPDATE AdjOnHandReasons SET Description = ?description, Invoicing = ?Invoicing, Adjustments = ?Adjustments, Disabled = ?Disabled WHERE Adjonhandid=?adjonhandid";
            Dictionary<string, object> param = new Dictionary<string, object>
            {
                { "?description", strDescription },
                { "?Invoicing", bInvoicing },
                { "?Adjustments", bAdjustments },
                { "?Disabled", bDisabled },
                { "?adjonhandid", nAdjOnHandID }
            };
            Client.Execute(qry, param);
            this.Client.DataSetCaching.Update(nameof(AdjOnHandReasons));
            this.Client.CacheClient?.ClearCache(nameof(AdjOnHandReasons));
        }
    }
}
