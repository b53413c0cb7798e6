/*
 * Stores and reads per-facility cost rows in the ORCost table, where each row holds forty cost
 * values keyed on ServiceFacilityId. Reads either fetch the whole table by the dataset name
 * "ORCost" or fetch one row with a parameterized query. Both writes bind the forty values as named
 * parameters. After the statement runs, each write refreshes the named "ORCost" dataset cache and
 * then clears the "ORCost" entry of the optional cache client.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Database
{
    public class ORCost : DataAccessObject, IORCost
    {
        public DataSet Get()
        {
            // Looks the data up by the name "ORCost" through Client instead of building SQL here,
            // so no facility filter applies.
            return Client.GetDataSetByName("ORCost");
        }

        public DataRow GetByServiceFacilityId(int nServiceFacilityId)
        {
            // The facility id is bound as a parameter rather than pasted into the SQL text, and
            // the dictionary key matches this placeholder.
            string strQuery = "SELECT * FROM ORCost WHERE ServiceFacilityId = ?ServiceFacilityId";
            Dictionary<string, object> parameters = new Dictionary<string, object> { { "?ServiceFacilityId", nServiceFacilityId } };
            return Client.GetDataRow(strQuery, parameters);
        }

        /// <summary>
        /// Takes the facility id and forty values, one per quarter hour from 0:15 through 10:00.
        /// For each hour h from 0 to 9 the list has dHhM15, dHhM30 and dHhM45, then the full hour
        /// d(h+1), so dH0M45 is followed by dH1 and the list ends with dH10.
        /// </summary>
        public int Insert(int nServiceFacilityId, double dH0M15, double dH0M30, double dH0M45, double dH1, double dH1M15, double dH1M30, double dH1M45, double dH2, double dH2M15, double dH2M30, double dH2M45, double dH3, double dH3M15, double dH3M30, double dH3M45, double dH4, double dH4M15, double dH4M30, double dH4M45, double dH5, double dH5M15, double dH5M30, double dH5M45, double dH6, double dH6M15, double dH6M30, double dH6M45, double dH7, double dH7M15, double dH7M30, double dH7M45, double dH8, double dH8M15, double dH8M30, double dH8M45, double dH9, double dH9M15, double dH9M30, double dH9M45, double dH10)
        {
            // The column list and the VALUES list are positional, so both must keep the same 41
            // entries in the same order; the lowercase placeholders are spelled the same as the
            // dictionary keys below.
            string strQuery = "INSERT INTO ORCost (ServiceFacilityId, Hr0Min15, Hr0Min30, Hr0Min45, Hour1, Hr1Min15, Hr1Min30, Hr1Min45, Hour2, Hr2Min15, Hr2Min30, Hr2Min45, Hour3, " +
                "Hr3Min15, Hr3Min30, Hr3Min45, Hour4, Hr4Min15, Hr4Min30, Hr4Min45, Hour5, Hr5Min15, Hr5Min30, Hr5Min45, Hour6, Hr6Min15, Hr6Min30, Hr6Min45, Hour7, Hr7Min15, " +
                "Hr7Min30, Hr7Min45, Hour8, Hr8Min15, Hr8Min30, Hr8Min45, Hour9, Hr9Min15, Hr9Min30, Hr9Min45, Hour10) " +
                "VALUES (?servicefacilityid,?hr0min15,?hr0min30,?hr0min45,?hour1,?hr1min15,?hr1min30,?hr1min45,?hour2,?hr2min15,?hr2min30,?hr2min45,?hour3,?hr3min15,?hr3min30,?hr3min45,?hour4,?hr4min15,?hr4min30,?hr4min45,"
                + "?hour5,?hr5min15,?hr5min30,?hr5min45,?hour6,?hr6min15,?hr6min30,?hr6min45,?hour7,?hr7min15,?hr7min30,?hr7min45,?hour8,?hr8min15,?hr8min30,?hr8min45,?hour9,?hr9min15,?hr9min30,?hr9min45,?hour10)";
            // Keys follow the query's pattern: for example, dH3M30 is bound to ?hr3min30 and so
            // lands in column Hr3Min30.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?servicefacilityid", nServiceFacilityId }, { "?hr0min15", dH0M15 }, { "?hr0min30", dH0M30 }, { "?hr0min45", dH0M45 }, { "?hour1", dH1 }, { "?hr1min15", dH1M15 }, { "?hr1min30", dH1M30 }, { "?hr1min45", dH1M45 },
                { "?hour2", dH2 }, { "?hr2min15", dH2M15 }, { "?hr2min30", dH2M30 }, { "?hr2min45", dH2M45 }, { "?hour3", dH3 }, { "?hr3min15", dH3M15 }, { "?hr3min30", dH3M30 }, { "?hr3min45", dH3M45 },
                { "?hour4", dH4 }, { "?hr4min15", dH4M15 }, { "?hr4min30", dH4M30 }, { "?hr4min45", dH4M45 }, { "?hour5", dH5 }, { "?hr5min15", dH5M15 }, { "?hr5min30", dH5M30 }, { "?hr5min45", dH5M45 },
                { "?hour6", dH6 }, { "?hr6min15", dH6M15 }, { "?hr6min30", dH6M30 }, { "?hr6min45", dH6M45 }, { "?hour7", dH7 }, { "?hr7min15", dH7M15 }, { "?hr7min30", dH7M30 }, { "?hr7min45", dH7M45 },
                { "?hour8", dH8 }, { "?hr8min15", dH8M15 }, { "?hr8min30", dH8M30 }, { "?hr8min45", dH8M45 }, { "?hour9", dH9 }, { "?hr9min15", dH9M15 }, { "?hr9min30", dH9M30 }, { "?hr9min45", dH9M45 }, { "?hour10", dH10 }
            };
            // Both cache steps come only after the row has been written; nResult is whatever
            // Client.Execute reports and is returned unchanged.
            int nResult = Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("ORCost");
            // The null-conditional call skips clearing when CacheClient is null, but the dataset
            // cache above is updated in either case.
            Client.CacheClient?.ClearCache("ORCost");
            return nResult;
        }
        /// <summary>
        /// Overwrites all forty values of the row whose ServiceFacilityId matches, with the same
        /// parameter order and meaning as Insert. If no row has that id, the UPDATE changes nothing
        /// and creates no row, and because the Execute result is discarded the caller cannot tell.
        /// </summary>
        public void Update(int nServiceFacilityId, double dH0M15, double dH0M30, double dH0M45, double dH1, double dH1M15, double dH1M30, double dH1M45, double dH2, double dH2M15, double dH2M30, double dH2M45, double dH3, double dH3M15, double dH3M30, double dH3M45, double dH4, double dH4M15, double dH4M30, double dH4M45, double dH5, double dH5M15, double dH5M30, double dH5M45, double dH6, double dH6M15, double dH6M30, double dH6M45, double dH7, double dH7M15, double dH7M30, double dH7M45, double dH8, double dH8M15, double dH8M30, double dH8M45, double dH9, double dH9M15, double dH9M30, double dH9M45, double dH10)
        {
            // The facility id appears only in the WHERE clause, which is why it is the last key in
            // the dictionary below.
            string strQuery = "UPDATE ORCost SET Hr0Min15=?hr0min15, Hr0Min30=?hr0min30, Hr0Min45=?hr0min45, Hour1=?hour1, Hr1Min15=?hr1min15, Hr1Min30=?hr1min30, Hr1Min45=?hr1min45, Hour2=?hour2, Hr2Min15=?hr2min15, Hr2Min30=?hr2min30, Hr2Min45=?hr2min45, Hour3=?hour3,"
                + " Hr3Min15=?hr3min15, Hr3Min30=?hr3min30, Hr3Min45=?hr3min45, Hour4=?hour4, Hr4Min15=?hr4min15, Hr4Min30=?hr4min30, Hr4Min45=?hr4min45, Hour5=?hour5, Hr5Min15=?hr5min15, Hr5Min30=?hr5min30, Hr5Min45=?hr5min45, Hour6=?hour6, Hr6Min15=?hr6min15, Hr6Min30=?hr6min30, Hr6Min45=?hr6min45, Hour7=?hour7, "
                + "Hr7Min15=?hr7min15, Hr7Min30=?hr7min30, Hr7Min45=?hr7min45, Hour8=?hour8, Hr8Min15=?hr8min15, Hr8Min30=?hr8min30, Hr8Min45=?hr8min45, Hour9=?hour9, Hr9Min15=?hr9min15, Hr9Min30=?hr9min30, Hr9Min45=?hr9min45, Hour10=?hour10 WHERE ServiceFacilityId=?servicefacilityid";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?hr0min15", dH0M15 }, { "?hr0min30", dH0M30 }, { "?hr0min45", dH0M45 }, { "?hour1", dH1 }, { "?hr1min15", dH1M15 }, { "?hr1min30", dH1M30 }, { "?hr1min45", dH1M45 }, { "?hour2", dH2 },
                { "?hr2min15", dH2M15 }, { "?hr2min30", dH2M30 }, { "?hr2min45", dH2M45 }, { "?hour3", dH3 }, { "?hr3min15", dH3M15 }, { "?hr3min30", dH3M30 }, { "?hr3min45", dH3M45 },
                { "?hour4", dH4 }, { "?hr4min15", dH4M15 }, { "?hr4min30", dH4M30 }, { "?hr4min45", dH4M45 }, { "?hour5", dH5 }, { "?hr5min15", dH5M15 }, { "?hr5min30", dH5M30 }, { "?hr5min45", dH5M45 },
                { "?hour6", dH6 }, { "?hr6min15", dH6M15 }, { "?hr6min30", dH6M30 }, { "?hr6min45", dH6M45 }, { "?hour7", dH7 }, { "?hr7min15", dH7M15 }, { "?hr7min30", dH7M30 }, { "?hr7min45", dH7M45 },
                { "?hour8", dH8 }, { "?hr8min15", dH8M15 }, { "?hr8min30", dH8M30 }, { "?hr8min45", dH8M45 }, { "?hour9", dH9 }, { "?hr9min15", dH9M15 }, { "?hr9min30", dH9M30 }, { "?hr9min45", dH9M45 },
                { "?hour10", dH10 }, { "?servicefacilityid", nServiceFacilityId }
            };
            Client.Execute(strQuery, parameters);
            // These are the same cache steps as Insert, run after the UPDATE.
            Client.DataSetCaching.Update("ORCost");
            Client.CacheClient?.ClearCache("ORCost");
        }
    }
}
