/*
 * Wraps the BookerLocations routes of Client. Insert sends a service facility ID with a whole
 * DataTable. UpdateDetails and Delete act on a list of IDs in one call. Each write then clears the
 * "BookerLocations" cache entry, the name Get reads, when CacheClient is not null.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class BookerLocations : DataAccessObject, IBookerLocations
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("BookerLocations");
        }

        /// <summary>
        /// The DataTable is passed as one dictionary value under "dataTable", and the int from
        /// Execute&lt;int&gt; is returned after clearing.
        /// </summary>
        public int Insert(int nServiceFacilityId, DataTable dataTable)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nServiceFacilityId), nServiceFacilityId },
                { nameof(dataTable), dataTable }
            };

            var result = Client.Execute<int>("BookerLocations", "POST", parameters);

            Client.CacheClient?.ClearCache("BookerLocations");

            return result;
        }

        /// <summary>
        /// All IDs in nIds are sent together with one nServiceFacilityId in a single PUT.
        /// </summary>
        public void UpdateDetails(List<int> nIds, int nServiceFacilityId)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nIds), nIds },
                { nameof(nServiceFacilityId), nServiceFacilityId }
            };

            Client.Execute("BookerLocations/UpdateDetails", "PUT", parameters);

            Client.CacheClient?.ClearCache("BookerLocations");
        }

        /// <summary>
        /// Deletes by the ID list alone, and if Execute throws the cache is left as it was.
        /// </summary>
        public void Delete(List<int> nIds)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nIds), nIds }
            };

            Client.Execute("BookerLocations", "DELETE", parameters);

            Client.CacheClient?.ClearCache("BookerLocations");
        }
    }
}
