using System.Collections.Generic;
using System.Data;
using JaltaLio.Log;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database {
    /// <summary>Class providing data access operations for LabCorpFacilities.</summary>
    public class LabCorpFacilities : DataAccessObject, ILabCorpFacilities {

        /// <summary>
        /// Gets the Lab Corp Facilities.
        /// </summary>
        /// <returns></returns>
        public DataSet Get() {
            return Client.GetDataSetByName("LabCorpFacilities");
        }

        /// <summary>
        /// Inserts the specified Lab Corp Facility.
        /// </summary>
        /// <param name="strFacility">The Lab Corp Facility.</param>
        /// <returns></returns>
        public int Insert(string strFacility) {
            var sSql = @"INSERT INTO LabCorpFacilities ( Facility ) VALUES ( ?Facility )";
            var parms = new Dictionary<string, object> { { "?Facility", strFacility } };
            var iRet = Client.Execute(sSql, parms);
            // The cached data set and the cache client are both refreshed after every write so
            // later Get calls see the change; CacheClient may be null.
            Client.DataSetCaching.Update("LabCorpFacilities");
            Client.CacheClient?.ClearCache("LabCorpFacilities");
            return iRet;
        }

        /// <summary>
        /// Updates the specified Lab Corp Facility.
        /// </summary>
        /// <param name="nLabCorpFacilityId">Lab Corp Facility</param>
        /// <param name="strFacility">Lab Corp Facility</param>
        public void Update(int nLabCorpFacilityId, string strFacility) {
            var sSql = @"UPDATE LabCorpFacilities SET Facility = ?Facility WHERE LabCorpFacilityId = ?LabCorpFacilityId";
            var parms = new Dictionary<string, object> { { "?LabCorpFacilityId", nLabCorpFacilityId }, { "?Facility", strFacility } };
            Client.Execute(sSql, parms);
            Client.DataSetCaching.Update("LabCorpFacilities");
            Client.CacheClient?.ClearCache("LabCorpFacilities");
        }

        /// <summary>
        /// Deletes the specified Lab Corp Facility.
        /// </summary>
        /// <param name="nLabCorpFacilityId">Lab Corp Facility</param>
        public void Delete(int nLabCorpFacilityId) {
            // The caches are refreshed after the delete as well, even when no row matched the id.
            var sSql = @"DELETE FROM LabCorpFacilities WHERE LabCorpFacilityId = ?LabCorpFacilityId";
            var parms = new Dictionary<string, object> { { "?LabCorpFacilityId", nLabCorpFacilityId } };
            Client.Execute(sSql, parms);
            Client.DataSetCaching.Update("LabCorpFacilities");
            Client.CacheClient?.ClearCache("LabCorpFacilities");
        }
    }
}
