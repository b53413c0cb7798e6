/*
 * Wraps the BookerEmployees routes of Client. Insert sends an appointment resource ID with a whole
 * DataTable. UpdateDetails and Delete act on a list of IDs in one call. Each write then clears the
 * "BookerEmployees" cache entry, the name Get reads, if CacheClient is set.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class BookerEmployees : DataAccessObject, IBookerEmployees
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("BookerEmployees");
        }

        /// <summary>
        /// The DataTable is passed as one dictionary value under "dataTable", and the int from
        /// Execute&lt;int&gt; is returned after clearing.
        /// </summary>
        public int Insert(int nApptResourceId, DataTable dataTable)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nApptResourceId), nApptResourceId },
                { nameof(dataTable), dataTable }
            };

            var result = Client.Execute<int>("BookerEmployees", "POST", parameters);

            Client.CacheClient?.ClearCache("BookerEmployees");

            return result;
        }

        /// <summary>
        /// All IDs in nIds are sent together with one nApptResourceId in a single PUT.
        /// </summary>
        public void UpdateDetails(List<int> nIds, int nApptResourceId)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nIds), nIds },
                { nameof(nApptResourceId), nApptResourceId }
            };

            Client.Execute("BookerEmployees/UpdateDetails", "PUT", parameters);

            Client.CacheClient?.ClearCache("BookerEmployees");
        }

        /// <summary>
        /// Deletes by the ID list alone, and the cache is cleared only after Execute returns.
        /// </summary>
        public void Delete(List<int> nIds)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nIds), nIds }
            };

            Client.Execute("BookerEmployees", "DELETE", parameters);

            Client.CacheClient?.ClearCache("BookerEmployees");
        }
    }
}
