/*
 * Wraps the BookerTreatments routes of Client. Insert sends an appointment type ID with a whole
 * DataTable. UpdateDetails and Delete act on a list of IDs in one call. Each write then clears the
 * "BookerTreatments" cache entry, the name Get reads, when CacheClient is not null.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class BookerTreatments : DataAccessObject, IBookerTreatments
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("BookerTreatments");
        }

        /// <summary>
        /// The DataTable is passed as one dictionary value under "dataTable", and the int from
        /// Execute&lt;int&gt; is returned after clearing.
        /// </summary>
        public int Insert(int nApptTypeId, DataTable dataTable)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nApptTypeId), nApptTypeId },
                { nameof(dataTable), dataTable }
            };

            var result = Client.Execute<int>("BookerTreatments", "POST", parameters);

            Client.CacheClient?.ClearCache("BookerTreatments");

            return result;
        }

        /// <summary>
        /// All IDs in nIds are sent together with one nApptTypeId in a single PUT.
        /// </summary>
        public void UpdateDetails(List<int> nIds, int nApptTypeId)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nIds), nIds },
                { nameof(nApptTypeId), nApptTypeId }
            };

            Client.Execute("BookerTreatments/UpdateDetails", "PUT", parameters);

            Client.CacheClient?.ClearCache("BookerTreatments");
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

            Client.Execute("BookerTreatments", "DELETE", parameters);

            Client.CacheClient?.ClearCache("BookerTreatments");
        }
    }
}
