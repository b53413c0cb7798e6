/*
 * Keeps the identification numbers recorded for insurance plans, each tied to an id-number type, a
 * plan id type, a provider and a facility. Get serves all rows through Client's named-DataSet
 * cache, and GetByInsurancePlanId queries the table directly. Insert, Update and Delete each run
 * their SQL and then refresh the "InsurancePlanIdNumbers" DataSet and clear the optional cache
 * client, in that order.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class InsurancePlanIdNumbers : DataAccessObject, IInsurancePlanIdNumbers, IDataAccessCacheObject 
    {

 #region IDataAccess Members

        public DataSet Get()
        {
            // The result can lag behind the table if rows are changed outside the methods here,
            // because those changes do not refresh the cache.
            return Client.GetDataSetByName("InsurancePlanIdNumbers");
        }        

        public DataRow GetByInsurancePlanId(int nId)
        {
            // Filters by the owning InsurancePlanId, not by the row's own InsurancePlanIdNumberId.
            // A plan can have several rows, and this returns whichever DataRow Client.GetDataRow
            // picks.
            const string sql = @"SELECT * 
                            FROM InsurancePlanIdNumbers
                            WHERE InsurancePlanId = ?nId";
            var parameters = new Dictionary<string, object>
            {
                {"?nId", nId}
            };

            return Client.GetDataRow(sql, parameters);
        }

        /// <summary>
        /// eIdNumberType is passed as a plain int and stored as given. No range check happens here.
        /// </summary>
        public int Insert(int nInsurancePlanId, int eIdNumberType, int nInsurancePlanIdTypeId, string strIdNumber, int nProviderId, int nFacilityId)
        {
            const string sql = "INSERT INTO InsurancePlanIdNumbers (InsurancePlanId, IdNumberType, InsurancePlanIdTypeId, IdNumber, ProviderId, FacilityId) VALUES (?InsurancePlanId, ?IdNumberType, ?InsurancePlanIdTypeId, ?IdNumber, ?ProviderId, ?FacilityId)";
            var parameters = new Dictionary<string, object>
            {
                {"?InsurancePlanId", nInsurancePlanId},
                {"?IdNumberType", eIdNumberType},
                {"?InsurancePlanIdTypeId", nInsurancePlanIdTypeId},
                {"?IdNumber", strIdNumber},
                {"?ProviderId", nProviderId},
                {"?FacilityId", nFacilityId}
            };
            int nResult = Client.Execute(sql, parameters);
            // Cache refresh follows the write. A failed Execute throws before either cache is
            // touched.
            Client.DataSetCaching.Update("InsurancePlanIdNumbers");
            Client.CacheClient?.ClearCache("InsurancePlanIdNumbers");

            return nResult;
        }
        /// <summary>
        /// The row's own id is the fourth argument, not the first. Callers coming from Insert's
        /// parameter order need care, because swapping two ints still compiles.
        /// </summary>
        public void Update(int eIdNumberType, int nInsurancePlanIdTypeId, string strIdNumber, int nInsurancePlanIdNumberId, int nProviderId, int nFacilityId)
        {
            const string sql = @"UPDATE InsurancePlanIdNumbers
 SET IdNumberType = ?IdNumberType, InsurancePlanIdTypeId = ?InsurancePlanIdTypeId, IdNumber = ?IdNumber, ProviderId = ?ProviderId, FacilityId = ?FacilityId 
 WHERE InsurancePlanIdNumberId = ?InsurancePlanIdNumberId";
            var parameters = new Dictionary<string, object>
            {
                {"?IdNumberType", eIdNumberType},
                {"?InsurancePlanIdTypeId", nInsurancePlanIdTypeId},
                {"?IdNumber", strIdNumber},
                {"?InsurancePlanIdNumberId", nInsurancePlanIdNumberId},
                {"?InsurancePlanIdNumberValue", nInsurancePlanIdNumberId},
                {"?ProviderId", nProviderId},
                {"?FacilityId", nFacilityId},
            };
            Client.Execute(sql, parameters);
            Client.DataSetCaching.Update("InsurancePlanIdNumbers");
            Client.CacheClient?.ClearCache("InsurancePlanIdNumbers");
        }
        /// <summary>
        /// Removes one row by its InsurancePlanIdNumberId. An id that matches nothing deletes
        /// nothing, but the caches are still refreshed.
        /// </summary>
        public void Delete(int nInsurancePlanIdNumberId)
        {
            const string sql = "DELETE FROM InsurancePlanIdNumbers WHERE InsurancePlanIdNumberId = ?InsurancePlanIdNumberId";
            var parameters = new Dictionary<string, object> { { "?InsurancePlanIdNumberId", nInsurancePlanIdNumberId } };

            Client.Execute(sql, parameters);
            Client.DataSetCaching.Update("InsurancePlanIdNumbers");
            // The cache client is cleared only when it exists. The DataSetCaching update above
            // runs every time.
            Client.CacheClient?.ClearCache("InsurancePlanIdNumbers");
        }

        #endregion
    }
}
