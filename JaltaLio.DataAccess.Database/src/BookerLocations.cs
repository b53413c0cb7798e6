/*
 * Keeps a local table of external locations and maps them to a service facility. The bulk Insert
 * walks an incoming table, updating rows whose LocationId already exists and inserting the rest.
 * It then assigns every touched row to one service facility through UpdateDetails. The single-row
 * Insert and Update do not refresh caches, while the bulk Insert, UpdateDetails and Delete do.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Data;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// BookerLocations columns:
    /// [Id] [int] NOT NULL,
    /// [LocationId] [int] NOT NULL,
    /// [LocationName] [varchar](100) NOT NULL,
    /// [ServiceFacilityId] [int] NULL
    /// </summary>
    public class BookerLocations : DataAccessObject, IBookerLocations
    {
        #region Public Members

        public DataSet Get()
        {
            return Client.GetDataSetByName("BookerLocations");
        }

        /// <summary>
        /// Adds one location with no service facility and returns Client.Execute's value, which the
        /// bulk Insert keeps as that row's id.
        /// </summary>
        public int Insert(int nLocationId, string strLocationName)
        {
            string strSql = "INSERT INTO BookerLocations (LocationId, LocationName) VALUES (?nLocationId, ?strLocationName)";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?nLocationId", nLocationId },
                { "?strLocationName", strLocationName }
            };

            //Get the ID to return
            return Client.Execute(strSql, parameters);
        }

        public void Update(int nId, int nLocationId, string strLocationName)
        {
            string strSql = "UPDATE BookerLocations SET LocationId = ?nLocationId, LocationName = ?strLocationName WHERE Id = ?nId";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?nLocationId", nLocationId },
                { "?strLocationName", strLocationName },
                { "?nId", nId }
            };

            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Sets the same ServiceFacilityId on every listed Id. The whole list is passed under the
        /// "??nId" key for the IN clause.
        /// </summary>
        public void UpdateDetails(List<int> nIds, int nServiceFacilityId)
        {
            string strSql = "UPDATE BookerLocations SET ServiceFacilityId = ?nServiceFacilityId WHERE Id in (??nId)";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?nServiceFacilityId", nServiceFacilityId },
                { "??nId", nIds }
            };

            Client.Execute(strSql, parameters);
            Client.DataSetCaching.Update("BookerLocations");
            Client.CacheClient?.ClearCache("BookerLocations");
        }

        public void Delete(List<int> nIds)
        {
            string strSql = "DELETE FROM BookerLocations WHERE Id in (??nId)";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "??nId", nIds }
            };

            Client.Execute(strSql, parameters);
            Client.DataSetCaching.Update("BookerLocations");
            Client.CacheClient?.ClearCache("BookerLocations");
        }

        /// <summary>
        /// Looks up by the external LocationId, not the local Id, and returns Client.GetValue's int
        /// result.
        /// </summary>
        public int GetServiceFacilityIdByLocationId(int bookerId)
        {
            string strSql = "SELECT ServiceFacilityId FROM BookerLocations WHERE LocationId = ?bookerId";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?bookerId", bookerId }
            };

            return Client.GetValue<int>(strSql, parameters);
        }

        /// <summary>
        /// The bulk Insert uses this to choose between update and insert: a result above 0 is
        /// treated as an existing row.
        /// </summary>
        public int GetIdByLocationId(int nLocationId)
        {
            string strSql = "SELECT Id FROM BookerLocations WHERE LocationId = ?LocationId";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?LocationId", nLocationId }
            };

            return Client.GetValue<int>(strSql, parameters);
        }

        /// <summary>
        /// Bulk insert locations from the Booker API
        /// </summary>
        /// <param name="nServiceFacilityId"></param>
        /// <param name="dataTable"></param>
        public int Insert(int nServiceFacilityId, DataTable dataTable)
        {
            // After the loop, nId holds the last processed row's id and is what the method
            // returns. With an empty table it stays 0.
            int nId = 0;
            List<int> nIds = new List<int>();
            //Add or update all rows in the table
            foreach (DataRow row in dataTable.Rows)
            {
                // Each row's ID column is the external location id and BusinessName is its name.
                // Convert.ToInt32 throws if ID is DBNull.
                nId = Client.BookerLocations.GetIdByLocationId(Convert.ToInt32(row["ID"]));
                if (nId > 0)
                {
                    Client.BookerLocations.Update(nId, Convert.ToInt32(row["ID"]), Convert.ToString(row["BusinessName"]));
                }
                else
                {
                    nId = Client.BookerLocations.Insert(Convert.ToInt32(row["ID"]), Convert.ToString(row["BusinessName"]));
                }
                nIds.Add(nId);
            }

            //Finally, update the table with the selected location
            if (nIds.Count > 0)
            {
                // This step is skipped for an empty table, so no UPDATE with an empty IN list is
                // sent.
                Client.BookerLocations.UpdateDetails(nIds, nServiceFacilityId);
            }

            // Caches are refreshed here because the per-row Insert and Update calls above do not
            // refresh them.
            Client.DataSetCaching.Update("BookerLocations");
            Client.CacheClient?.ClearCache("BookerLocations");
            return nId;
        }

        /// <summary>
        /// Pull in all Booker Location data
        /// </summary>
        /// <returns></returns>
        public List<int> GetLocationIds()
        {
            string strSql = "select LocationId from BookerLocations";

            // Returns every stored external LocationId.
            return Client.GetList<int>(strSql);
        }

        #endregion Public Members
    }
}
