/*
 * Lists, adds and removes pairings of a user-facilities id with a service facility id through
 * Client. Get reads a DataSet by the UserFacilities name. Both writes send the same two keyed
 * values and then call ClearCache on that same name when a cache client is set.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;


namespace JaltaLio.DataAccess.Web
{
    public class UserFacilities : DataAccessObject, IUserFacilities
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("UserFacilities");
        }

        /// <summary>
        /// Unlike the other inserts in these classes, the POST result is discarded and nothing is
        /// returned.
        /// </summary>
        public void Insert(int nUserFacilitiesID, int nServiceFacilityID)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("nUserFacilitiesID", nUserFacilitiesID);
            args.Add("nServiceFacilityID", nServiceFacilityID);
            this.Client.Execute("UserFacilities", "POST", args);

            // Runs only after Execute returns, so a thrown exception skips the clear.
            this.Client.CacheClient?.ClearCache("UserFacilities");
        }

        /// <summary>
        /// Removal is sent as DELETE, with the same two arguments as Insert.
        /// </summary>
        public void Delete(int nUserFacilitiesID, int nServiceFacilityID)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("nUserFacilitiesID", nUserFacilitiesID);
            args.Add("nServiceFacilityID", nServiceFacilityID);
            this.Client.Execute("UserFacilities", "DELETE", args);

            this.Client.CacheClient?.ClearCache("UserFacilities");
        }
    }
}
