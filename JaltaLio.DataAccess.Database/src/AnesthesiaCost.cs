/*
 * Stores anesthesia cost rows keyed by service facility. Each row holds forty cost values in
 * quarter-hour steps from 15 minutes to 10 hours. Get returns the whole table through the client's
 * named data set, and GetByServiceFacilityId reads one row with a parameterized query. Insert and
 * Update build SQL with one named placeholder per column plus a dictionary binding each
 * placeholder to an argument. After executing, both refresh the "AnesthesiaCost" data set cache
 * and clear that key on the optional cache client, so later reads see the write.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Database methods for manipulating the AnesthesiaCost table.
    /// </summary>
    public class AnesthesiaCost : DataAccessObject, IAnesthesiaCost
    {
        /// <summary>
        /// Loads all of the AnesthesiaCost records into a DataSet.
        /// </summary>
        /// <strongpreturns>DataSet containing all AnesthesiaCost records.</strongpreturns>
        public DataSet Get()
        {
            // The table name passed here is the same key that Insert and Update refresh and clear
            // after writing, so renaming it in one place without the others would leave Get
            // serving stale data.
            return Client.GetDataSetByName("AnesthesiaCost");
        }

        /// <summary>
        /// Retrieves anesthesiacost by ServiceFacilityId
        /// </summary>
        /// <param name="nServiceFacilityId">serviceFacilityId</param>
        /// <strongpreturns>DataRow containing the results.</strongpreturns>
        public DataRow GetByServiceFacilityId(int nServiceFacilityId)
        {
            // The row is chosen by ServiceFacilityId rather than by the table's own key, and
            // SELECT * returns every cost column, so callers read values by column name such as
            // "Hr2Min45" or "Hour10".
            string strSelect = "SELECT * FROM AnesthesiaCost WHERE ServiceFacilityId = ?ServiceFacilityId";

            // The dictionary key must match the placeholder text exactly, including the leading
            // question mark, for the facility id to be bound into the WHERE clause.
            var parameters = new Dictionary<string, object>
            {
                { "?ServiceFacilityId", nServiceFacilityId }
            };

            // Only a single DataRow is handed back, so a caller gets one facility's full set of
            // forty cost values at once rather than a table.
            return Client.GetDataRow(strSelect, parameters);
        }

        /// <summary>
        /// Inserts a new record in the AnesthesiaCost table.
        /// </summary>
        /// <strongpreturns>The new record's primary key ID.</strongpreturns>
        public int Insert(int nServiceFacilityId, double dH0M15, double dH0M30,
                            double dH0M45, double dH1, double dH1M15,
                            double dH1M30, double dH1M45, double dH2,
                            double dH2M15, double dH2M30, double dH2M45,
                            double dH3, double dH3M15, double dH3M30,
                            double dH3M45, double dH4, double dH4M15,
                            double dH4M30, double dH4M45, double dH5,
                            double dH5M15, double dH5M30, double dH5M45,
                            double dH6, double dH6M15, double dH6M30,
                            double dH6M45, double dH7, double dH7M15,
                            double dH7M30, double dH7M45, double dH8,
                            double dH8M15, double dH8M30, double dH8M45,
                            double dH9, double dH9M15, double dH9M30,
                            double dH9M45, double dH10)
        {
            // The column list and the VALUES list are paired by position, so they must stay in the
            // same order: for example the sixth column after ServiceFacilityId, Hr1Min30, takes
            // the sixth placeholder, ?hr1min30. Ten hours split into quarters gives 3 values
            // before Hour1, 4 per hour for hours 1 through 9, and Hour10 alone, for 40 cost
            // columns in total.
            string strSave = @"INSERT INTO AnesthesiaCost (ServiceFacilityId,
                                Hr0Min15, Hr0Min30, Hr0Min45,
                                Hour1, Hr1Min15, Hr1Min30, Hr1Min45,
                                Hour2, Hr2Min15, Hr2Min30, Hr2Min45,
                                Hour3, Hr3Min15, Hr3Min30, Hr3Min45,
                                Hour4, Hr4Min15, Hr4Min30, Hr4Min45,
                                Hour5, Hr5Min15, Hr5Min30, Hr5Min45,
                                Hour6, Hr6Min15, Hr6Min30, Hr6Min45,
                                Hour7, Hr7Min15, Hr7Min30, Hr7Min45,
                                Hour8, Hr8Min15, Hr8Min30, Hr8Min45,
                                Hour9, Hr9Min15, Hr9Min30, Hr9Min45,
                                Hour10) VALUES (
                                ?servicefacilityid, ?hr0min15, ?hr0min30, ?hr0min45,
                                ?hour1, ?hr1min15, ?hr1min30, ?hr1min45,
                                ?hour2, ?hr2min15, ?hr2min30, ?hr2min45,
                                ?hour3, ?hr3min15, ?hr3min30, ?hr3min45,
                                ?hour4, ?hr4min15, ?hr4min30, ?hr4min45,
                                ?hour5, ?hr5min15, ?hr5min30, ?hr5min45,
                                ?hour6, ?hr6min15, ?hr6min30, ?hr6min45,
                                ?hour7, ?hr7min15, ?hr7min30, ?hr7min45,
                                ?hour8, ?hr8min15, ?hr8min30, ?hr8min45,
                                ?hour9, ?hr9min15, ?hr9min30, ?hr9min45,
                                ?hour10 )";

            // Each argument maps to its placeholder by a fixed naming rule: dHxMy becomes ?hrxminy
            // and dHx becomes ?hourx, so dH2M45 binds ?hr2min45 and fills Hr2Min45. A duplicate
            // key in this initializer throws ArgumentException when the dictionary is built,
            // because collection initializers call Add.
            var strParams = new Dictionary<string, object>
            {
                { "?servicefacilityid",   nServiceFacilityId },
                { "?hr0min15", dH0M15},
                { "?hr0min30", dH0M30},
                { "?hr0min45", dH0M45},
                { "?hour1", dH1},
                { "?hr1min15", dH1M15},
                { "?hr1min30", dH1M30},
                { "?hr1min45", dH1M45},
                { "?hour2", dH2},
                { "?hr2min15", dH2M15},
                { "?hr2min30", dH2M30},
                { "?hr2min45", dH2M45},
                { "?hour3", dH3},
                { "?hr3min15", dH3M15},
                { "?hr3min30", dH3M30},
                { "?hr3min45", dH3M45},
                { "?hour4", dH4},
                { "?hr4min15", dH4M15},
                { "?hr4min30", dH4M30},
                { "?hr4min45", dH4M45},
                { "?hour5", dH5},
                { "?hr5min15", dH5M15},
                { "?hr5min30", dH5M30},
                { "?hr5min45", dH5M45},
                { "?hour6", dH6},
                { "?hr6min15", dH6M15},
                { "?hr6min30", dH6M30},
                { "?hr6min45", dH6M45},
                { "?hour7", dH7},
                { "?hr7min15", dH7M15},
                { "?hr7min30", dH7M30},
                { "?hr7min45", dH7M45},
                { "?hour8", dH8},
                { "?hr8min15", dH8M15},
                { "?hr8min30", dH8M30},
                { "?hr8min45", dH8M45},
                { "?hour9", dH9},
                { "?hr9min15", dH9M15},
                { "?hr9min30", dH9M30},
                { "?hr9min45", dH9M45},
                { "?hour10", dH10}
            };

            // The value Execute returns is passed straight back to the caller as the new record's
            // primary key id.
            var nNewID = Client.Execute(strSave, strParams);
            // The cache refresh runs only after Execute, so the cached data set is rebuilt from a
            // table that already contains the new row; if Execute throws, neither cache step runs.
            Client.DataSetCaching.Update("AnesthesiaCost");
            // The null-conditional call skips clearing when no cache client is configured, while
            // the data set cache above is always refreshed.
            Client.CacheClient?.ClearCache("AnesthesiaCost");
            // The id is returned only after both cache steps have finished, so a caller that uses
            // it to call Get right away reads the refreshed data.
            return nNewID;
        }

        /// <summary>
        /// Updates an existing record in the AnesthesiaCost table.
        /// </summary>
        /// <param name="nServiceFacilityId">id of service facility</param>
        /// <param name="dH0M15">h0m15</param>
        /// <param name="dH0M30">h0m30</param>
        /// <param name="dH0M45">h0m45</param>
        /// <param name="dH1">h1</param>
        /// <param name="dH1M15">h1m15</param>
        /// <param name="dH1M30">h1m30</param>
        /// <param name="dH1M45">h1m45</param>
        /// <param name="dH2">h2</param>
        /// <param name="dH2M15">h2m15</param>
        /// <param name="dH2M30">h2m30</param>
        /// <param name="dH2M45">h2m45</param>
        /// <param name="dH3">h3</param>
        /// <param name="dH3M15">h3m15</param>
        /// <param name="dH3M30">h3m30</param>
        /// <param name="dH3M45">h3m45</param>
        /// <param name="dH4">h4</param>
        /// <param name="dH4M15">h4m15</param>
        /// <param name="dH4M30">h4m30</param>
        /// <param name="dH4M45">h4m45</param>
        /// <param name="dH5">h5</param>
        /// <param name="dH5M15">h5m15</param>
        /// <param name="dH5M30">h5m30</param>
        /// <param name="dH5M45">h5m45</param>
        /// <param name="dH6">h6</param>
        /// <param name="dH6M15">h6m15</param>
        /// <param name="dH6M30">h6m30</param>
        /// <param name="dH6M45">h6m45</param>
        /// <param name="dH7">h7</param>
        /// <param name="dH7M15">h7m15</param>
        /// <param name="dH7M30">h7m30</param>
        /// <param name="dH7M45">h7m45</param>
        /// <param name="dH8">h8</param>
        /// <param name="dH8M15">h8m15</param>
        /// <param name="dH8M30">h8m30</param>
        /// <param name="dH8M45">h8m45</param>
        /// <param name="dH9">h9</param>
        /// <param name="dH9M15">h9m15</param>
        /// <param name="dH9M30">h9m30</param>
        /// <param name="dH9M45">h9m45</param>
        /// <param name="dH10">h10</param>        
        public void Update(int nServiceFacilityId, double dH0M15, double dH0M30,
                             double dH0M45, double dH1, double dH1M15,
                             double dH1M30, double dH1M45, double dH2,
                             double dH2M15, double dH2M30, double dH2M45,
                             double dH3, double dH3M15, double dH3M30,
                             double dH3M45, double dH4, double dH4M15,
                             double dH4M30, double dH4M45, double dH5,
                             double dH5M15, double dH5M30, double dH5M45,
                             double dH6, double dH6M15, double dH6M30,
                             double dH6M45, double dH7, double dH7M15,
                             double dH7M30, double dH7M45, double dH8,
                             double dH8M15, double dH8M30, double dH8M45,
                             double dH9, double dH9M15, double dH9M30,
                             double dH9M45, double dH10)
        {
            // Every one of the forty cost columns is overwritten on each call, so a caller
            // changing a single value must still pass the current values for all the others, or
            // those columns are replaced. The WHERE clause matches on ServiceFacilityId, so the
            // update applies to every row carrying that facility id.
            string strSave = @"UPDATE AnesthesiaCost SET
	                            Hr0Min15=?hr0min15,
	                            Hr0Min30=?hr0min30,
	                            Hr0Min45=?hr0min45,
	                            Hour1=?hour1, 
	                            Hr1Min15=?hr1min15,
                                Hr1Min30=?hr1min30, 
	                            Hr1Min45=?hr1min45, 
	                            Hour2=?hour2, 
	                            Hr2Min15=?hr2min15,
                                Hr2Min30=?hr2min30,
	                            Hr2Min45=?hr2min45, 
	                            Hour3=?hour3, 
	                            Hr3Min15=?hr3min15,
                                Hr3Min30=?hr3min30,
	                            Hr3Min45=?hr3min45,
	                            Hour4=?hour4, 
	                            Hr4Min15=?hr4min15,
                                Hr4Min30=?hr4min30, 
	                            Hr4Min45=?hr4min45, 
	                            Hour5=?hour5, 
	                            Hr5Min15=?hr5min15,
                                Hr5Min30=?hr5min30,
	                            Hr5Min45=?hr5min45, 
	                            Hour6=?hour6, 
	                            Hr6Min15=?hr6min15,
                                Hr6Min30=?hr6min30, 
	                            Hr6Min45=?hr6min45,
	                            Hour7=?hour7, 
	                            Hr7Min15=?hr7min15,
                                Hr7Min30=?hr7min30, 
	                            Hr7Min45=?hr7min45,
	                            Hour8=?hour8, 
	                            Hr8Min15=?hr8min15,
                                Hr8Min30=?hr8min30, 
	                            Hr8Min45=?hr8min45,
	                            Hour9=?hour9, 
	                            Hr9Min15=?hr9min15,
                                Hr9Min30=?hr9min30,
	                            Hr9Min45=?hr9min45,
	                            Hour10=?hour10
                                WHERE ServiceFacilityId=?servicefacilityid";

            // The facility id is bound last, and it feeds only the WHERE clause, not a SET column;
            // the SQL still uses the same lowercase placeholder names as Insert, so the same
            // argument-to-column mapping holds here.
            var strParams = new Dictionary<string, object>
            {
                { "?hr0min15", dH0M15},
                { "?hr0min30", dH0M30},
                { "?hr0min45", dH0M45},
                { "?hour1", dH1},
                { "?hr1min15", dH1M15},
                { "?hr1min30", dH1M30},
                { "?hr1min45", dH1M45},
                { "?hour2", dH2},
                { "?hr2min15", dH2M15},
                { "?hr2min30", dH2M30},
                { "?hr2min45", dH2M45},
                { "?hour3", dH3},
                { "?hr3min15", dH3M15},
                { "?hr3min30", dH3M30},
                { "?hr3min45", dH3M45},
                { "?hour4", dH4},
                { "?hr4min15", dH4M15},
                { "?hr4min30", dH4M30},
                { "?hr4min45", dH4M45},
                { "?hour5", dH5},
                { "?hr5min15", dH5M15},
                { "?hr5min30", dH5M30},
                { "?hr5min45", dH5M45},
                { "?hour6", dH6},
                { "?hr6min15", dH6M15},
                { "?hr6min30", dH6M30},
                { "?hr6min45", dH6M45},
                { "?hour7", dH7},
                { "?hr7min15", dH7M15},
                { "?hr7min30", dH7M30},
                { "?hr7min45", dH7M45},
                { "?hour8", dH8},
                { "?hr8min15", dH8M15},
                { "?hr8min30", dH8M30},
                { "?hr8min45", dH8M45},
                { "?hour9", dH9},
                { "?hr9min15", dH9M15},
                { "?hr9min30", dH9M30},
                { "?hr9min45", dH9M45},
                { "?hour10", dH10},
                { "?servicefacilityid", nServiceFacilityId }
            };

            // The result of Execute is discarded, so Update does not report to its caller whether
            // any row matched the facility id.
            Client.Execute(strSave, strParams);
            // Refreshing the named data set here keeps Get consistent with the values just
            // written, in the same order used by Insert.
            Client.DataSetCaching.Update("AnesthesiaCost");
            // The shared cache entry is cleared only when a cache client exists, mirroring Insert,
            // so both write paths leave the caches in the same state.
            Client.CacheClient?.ClearCache("AnesthesiaCost");
        }
    }
}
