/*
 * Reads and writes rows of the OrderTemplateProfiles table through the inherited Client. Insert,
 * Update and Disable each run a parameterized command. After that, each one refreshes the named
 * dataset "OrderTemplateProfiles" and clears the same key in the optional cache client, so that
 * Get, which reads by that name, sees the change. GetByServiceId queries the table directly and
 * returns only rows that are not disabled. Rows are never deleted here; Disable only sets the
 * flag.
 */
using JaltaLio.DataAccess.Database.Common;
using System.Collections.Generic;
using System.Data;
namespace JaltaLio.DataAccess.Database
{
    public class OrderTemplateProfiles : DataAccessObject, IOrderTemplateProfiles
    {
        #region public methods

        /// <summary>
        /// Returns the dataset that the Client holds under this name rather than running a query,
        /// so its freshness depends on the cache refresh done by every write method below.
        /// </summary>
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("OrderTemplateProfiles");
        }

        public int Insert(int nServiceId, string strCode, string strName, int nType)
        {
            // New profiles always start enabled, because Disabled is bound to false instead of
            // being taken from the caller.
            string strCommand = "INSERT INTO OrderTemplateProfiles (ServiceId, Code, Name, Disabled, Type) VALUES (?serviceid,?code,?name,?disabled,?type)";
            Dictionary<string, object> saParameters = new Dictionary<string, object>()
                                                  {
                                                      { "?serviceid", nServiceId },
                                                      { "?code", strCode },
                                                      { "?name", strName },
                                                      { "?disabled", false },
                                                      { "?type", nType }

                                                  };

            // The value Execute returns is passed back to the caller unchanged.
            int intId = this.Client.Execute(strCommand, saParameters);
            // The refresh must follow the write; run before it, the cache would reload the old
            // rows. The ?. skips clearing when CacheClient is null.
            this.Client.DataSetCaching.Update("OrderTemplateProfiles");
            this.Client.CacheClient?.ClearCache("OrderTemplateProfiles");
            return intId;
        }

        public void Update(int nId, int nServiceId, string strCode, string strName)
        {
            // Type and Disabled are not touched, so a disabled profile stays disabled after an
            // update.
            string strCommand = "UPDATE OrderTemplateProfiles SET Code=?code, Name=?name, ServiceId=?serviceid WHERE id=?id";
            Dictionary<string, object> saParameters = new Dictionary<string, object>()
                                                  {
                                                      { "?code", strCode },
                                                      { "?name", strName },
                                                      { "?id", nId },
                                                      { "?serviceid", nServiceId }

                                                  };

            this.Client.Execute(strCommand, saParameters);
            this.Client.DataSetCaching.Update("OrderTemplateProfiles");
            this.Client.CacheClient?.ClearCache("OrderTemplateProfiles");
        }

        public void Disable(int nId)
        {
            // Disabling is the only way to retire a profile; the row stays and only its flag
            // changes.
            string strCommand = "UPDATE OrderTemplateProfiles SET Disabled=?disabled WHERE id=?id";
            Dictionary<string, object> saParameters = new Dictionary<string, object>()
                                                  {
                                                      { "?disabled", true },
                                                      { "?id", nId }
                                                  };
            this.Client.Execute(strCommand, saParameters);
            this.Client.DataSetCaching.Update("OrderTemplateProfiles");
            this.Client.CacheClient?.ClearCache("OrderTemplateProfiles");
        }

        /// <see cref="IOrderTemplateProfiles.GetByServiceId(int)" />
        public DataSet GetByServiceId(int nServiceId)
        {
            // Rows with Disabled set are excluded, so a profile passed to Disable no longer
            // appears for its service.
            string strCommand = "SELECT id, ServiceId, Code, Name, Type, Disabled FROM ordertemplateprofiles WHERE (ServiceId=?ServiceId) AND (Disabled=0)";
            Dictionary<string, object> saParameters = new Dictionary<string, object>()
                                                  {
                                                      { "?ServiceId", nServiceId }
                                                  };
            return this.Client.GetDataSet(strCommand, saParameters);
        }
        #endregion
    }
}
