/*
 * Reads the named, cached list of chief-complaint locations and inserts new ones. After each
 * insert it refreshes that cached data set and clears any cache-client entry.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ChiefComplaintLocation : DataAccessObject, IChiefComplaintLocation
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ChiefComplaintLocation");
        }


        /// <summary>
        /// Returns Client.Execute's result. The caches are touched only after the insert completes,
        /// so an insert that throws leaves them as they were.
        /// </summary>
        public int Insert(string strLocation, bool bDisable)
        {
            string strSQL = "INSERT INTO ChiefComplaintLocation (Location,Disabled) " +
                            "VALUES (?strLocation, ?bDisable)";
            var parameters = new Dictionary<string, object>
             {
                 { "?strLocation", strLocation },
                { "?bDisable", bDisable }
             };
            int insertId = Client.Execute(strSQL, parameters);

            Client.DataSetCaching.Update("ChiefComplaintLocation");
            Client.CacheClient?.ClearCache("ChiefComplaintLocation");

            return insertId;
        }
    }
}
