/*
 * Reads and maintains a per-practice table that maps a payment platform merchant to a provider, a
 * facility, both, or neither, with 0 acting as "any". Lookups find the most specific mapping for a
 * provider and facility pair, list mappings with provider and facility names filled in from
 * separate lookups, or list Cherry mappings. Writes insert, update and delete rows. Most methods
 * scope to Client.LoggedPracticeId, while overloads taking nPracticeId target a given practice.
 * Writes that may touch Payrix mappings are followed by
 * Client.PayrixMerchants.BookingServiceUpdateHasMerchant.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public class MerchantsMapping : DataAccessObject, IMerchantsMapping
    {
        /// <summary>
        /// Resolves against the logged-in practice.
        /// </summary>
        public int GetMerchantIdByPlatformProviderIdAndFacilityId(MerchantsMappingPlatform ePlatform, int nProviderId, int nFacilityId)
        {
            return GetMerchantIdByPlatformProviderIdAndFacilityId(ePlatform, nProviderId, nFacilityId, Client.LoggedPracticeId);
        }

        public int GetMerchantIdByPlatformProviderIdAndFacilityId(MerchantsMappingPlatform ePlatform, int nProviderId, int nFacilityId, int nPracticeId)
        {
            // The CASE ranks each candidate: exact provider and facility is 1, the provider with
            // facility 0 is 2, the facility with provider 0 is 3, and the 0/0 catch-all is 4. The
            // WHERE keeps only these four shapes, so ELSE 5 never reaches the result. For provider
            // 7 and facility 3 with rows (7,3), (7,0) and (0,0), the ranks are 1, 2 and 4, and the
            // (7,3) merchant sorts first. The CareCredit IF drops CareCredit rows whose joined
            // service is deleted or missing, because a NULL Deleted fails the comparison.
            string strSQL = @"
                SELECT M.MerchantId,
                    CASE
                        WHEN M.ProviderId = ?ProviderId AND M.FacilityId = ?FacilityId THEN 1
                        WHEN M.ProviderId = ?ProviderId AND M.FacilityId = 0 THEN 2
                        WHEN M.FacilityId = ?FacilityId AND M.ProviderId = 0 THEN 3
                        WHEN M.ProviderId = 0 AND M.FacilityId = 0 THEN 4
                        ELSE 5
                    END AS OrderNumber
                FROM {PracticesPrefix}MerchantsMapping M
                LEFT JOIN {PracticesPrefix}PayrixMerchants P ON P.Id = M.MerchantId AND !P.Deleted AND M.Platform = ?PlatformPayrix
                LEFT JOIN carecredit.services CCS ON CCS.Id = M.MerchantId AND M.Platform = ?PlatformCareCredit
                WHERE 1=1
                    AND M.PracticeId = ?PracticeId
                    AND M.Platform = ?Platform
                    AND IF(M.Platform = ?PlatformCareCredit, CCS.Deleted = 0, 1=1)
                    AND (
                            (M.ProviderId = ?ProviderId AND M.FacilityId = ?FacilityId) OR
                            (M.ProviderId = ?ProviderId AND M.FacilityId = 0) OR
                            (M.FacilityId = ?FacilityId AND M.ProviderId = 0) OR
                            (M.ProviderId = 0 AND M.FacilityId = 0)
                    )
                ORDER BY OrderNumber";

            // PlatformPayrix and PlatformCareCredit are fixed so each join only matches rows of
            // its own platform, while ?Platform chooses which platform is searched.
            var dicParams = new Dictionary<string, object>() {
                { "?PracticeId", nPracticeId },
                { "?Platform", ePlatform },
                { "?PlatformPayrix", MerchantsMappingPlatform.Payrix },
                { "?PlatformCareCredit", MerchantsMappingPlatform.CareCredit },
                { "?ProviderId", nProviderId},
                { "?FacilityId", nFacilityId }
            };

            return Client.GetValue<int>(strSQL, dicParams);
        }

        public DataSet GetForListView(bool bIsPayrixEnabled, bool bIsCareCreditEnabled)
        {
            // Each UNION branch returns one platform's mappings. Provider and ServiceFacilityName
            // are blank placeholders, filled below from Tag1 (provider id) and Tag2 (facility id).
            // Tag3 carries the platform merchant's own id and Tag4 the platform value. The
            // CareCredit branch finds the practice by membership user name in
            // carecredit.practices, and only if that practice is enabled. The outer ORDER BY runs
            // while Provider and ServiceFacilityName are still empty, so rows come back ordered by
            // Platform alone.
            string strSQL = @"SELECT * FROM 
                        (
                          SELECT MerchantsMapping.Id,
                                 'Payrix' AS Platform,
                                 '' AS Provider,
                                 '' AS ServiceFacilityName,
                                 CONCAT(PayrixMerchants.MerchantId, ' - ', PayrixMerchants.Name) AS MerchantId,
                                 MerchantsMapping.ProviderId AS Tag1,
                                 MerchantsMapping.FacilityId AS Tag2,
                                 PayrixMerchants.Id AS Tag3,
                                 Platform AS Tag4
                          FROM {PracticesPrefix}MerchantsMapping
                              INNER JOIN {PracticesPrefix}PayrixMerchants ON payrixmerchants.Id = MerchantsMapping.MerchantId
                          WHERE 1=1
                            AND MerchantsMapping.Platform = ?PlatformPayrix
                            AND MerchantsMapping.PracticeId = ?PracticeId
                            AND PayrixMerchants.PracticeId = ?PracticeId
                            AND !PayrixMerchants.Deleted
                         
                          UNION ALL

                          SELECT MerchantsMapping.Id,
                                 'CareCredit' AS Platform,
                                 '' AS Provider,
                                 '' AS ServiceFacilityName,
                                 CONCAT(CCS.MerchantNumber, ' - ', CCS.PracticeCode) AS MerchantId,
                                 MerchantsMapping.ProviderId AS Tag1,
                                 MerchantsMapping.FacilityId AS Tag2,
                                 CCS.Id AS Tag3,
                                 Platform AS Tag4
                          FROM {PracticesPrefix}MerchantsMapping
                              INNER JOIN carecredit.practices CCP ON CCP.MembershipUserName = ?PracticeMembershipUserName AND CCP.Enable = 1
                              INNER JOIN carecredit.services CCS ON CCS.Id = MerchantsMapping.MerchantId AND CCP.Id = CCS.PracticeId
                          WHERE 2=2
                            AND MerchantsMapping.Platform = ?PlatformCareCredit
                            AND MerchantsMapping.PracticeId = ?PracticeId
                            AND !CCS.Deleted
                        ) AS Platforms
                        ORDER BY Platform, Provider, ServiceFacilityName";

            // The 1=1 and 2=2 markers appear once each, one per branch. Turning a marker into a
            // false condition keeps the UNION valid but makes that branch return no rows.
            if (!bIsPayrixEnabled)
            {
                strSQL = strSQL.Replace("1=1", "1=0");
            }

            if (!bIsCareCreditEnabled)
            {
                strSQL = strSQL.Replace("2=2", "2=0");
            }

            var dicParams = new Dictionary<string, object>() {
                { "?PlatformPayrix", MerchantsMappingPlatform.Payrix },
                { "?PlatformCareCredit", MerchantsMappingPlatform.CareCredit },
                { "?PracticeId", Client.LoggedPracticeId },
                { "?PracticeMembershipUserName", Client.LoggedPracticeMembershipUserName }
            };
            
            // The id lists keep duplicates and zeros exactly as the rows hold them.
            var dsFull = Client.GetDataSet(strSQL, dicParams);
            var lstProviderIds = dsFull.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row["Tag1"])).ToList();
            var lstFacilityIds = dsFull.Tables[0].AsEnumerable().Select(row => Convert.ToInt32(row["Tag2"])).ToList();

            // Names are fetched in one call for all providers rather than one per row. Each
            // returned provider is written into every mapping row whose Tag1 matches, so a
            // provider shared by several mappings is copied to all of them. Rows whose id finds no
            // match, such as the 0 wildcard, keep the empty string.
            if (lstProviderIds.Count > 0)
            {
                var dsProviders = Client.Providers.GetByIds(lstProviderIds);

                if (dsProviders.Tables.Count > 0 && dsProviders.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow providerRow in dsProviders.Tables[0].Rows)
                    {
                        int nProviderId = Convert.ToInt32(providerRow["ProviderId"]);
                        string strProvider = Convert.ToString(providerRow["Provider"]);

                        // DataTable.Select takes a filter expression such as Tag1=7, built from
                        // the int id.
                        foreach (DataRow mappingRow in dsFull.Tables[0].Select($@"Tag1={nProviderId}"))
                        {
                            mappingRow["Provider"] = strProvider;
                        }
                    }
                }
            }

            // Facilities are filled in the same way, matching Tag2 against ServiceFacilityId and
            // copying Name.
            if (lstFacilityIds.Count > 0)
            {
                var dsFacilities = Client.ServiceFacilities.GetByIds(lstFacilityIds);

                if (dsFacilities.Tables.Count > 0 && dsFacilities.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow facilityRow in dsFacilities.Tables[0].Rows)
                    {
                        int nServiceFacilityId = Convert.ToInt32(facilityRow["ServiceFacilityId"]);
                        string strServiceFacility = Convert.ToString(facilityRow["Name"]);

                        foreach (DataRow mappingRow in dsFull.Tables[0].Select($@"Tag2={nServiceFacilityId}"))
                        {
                            mappingRow["ServiceFacilityName"] = strServiceFacility;
                        }
                    }
                }
            }

            return dsFull;
        }

        public DataTable GetForCherry()
        {
            // Returns the logged practice's Cherry mappings only when both the Cherry practice and
            // its API key link to this practice are not deleted. IFNULL counts a NULL Deleted as
            // not deleted. Rows are sorted by Cherry practice name.
            string strSQL = @"SELECT 
                            mm.Id AS MerchantsMappingId, cp.CherryPracticeName, mm.ProviderId, mm.FacilityId 
                        FROM {PracticesPrefix}MerchantsMapping AS mm 
                        INNER JOIN {PracticesPrefix}CherryPractices AS cp ON(cp.Id = mm.MerchantId) 
                        INNER JOIN {PracticesPrefix}CherryJaltaLioPractices AS cpnp ON(cpnp.CherryApiKeyId = cp.CherryApiKeyId)
                        WHERE mm.Platform = ?PlatformCherry 
                            AND mm.PracticeId = ?PracticeId 
                            AND cp.PracticeId = ?PracticeId 
                            AND IFNULL(cp.Deleted, 0) = 0 
                            AND cpnp.PracticeId = ?PracticeId 
                            AND IFNULL(cpnp.Deleted, 0) = 0
                        ORDER BY 
                            cp.CherryPracticeName";

            var dicParams = new Dictionary<string, object>() {
                { "?PlatformCherry", MerchantsMappingPlatform.Cherry },
                { "?PracticeId", Client.LoggedPracticeId }
            };

            return Client.GetDataTable(strSQL, dicParams);
        }

        /// <summary>
        /// True when a mapping for this merchant, platform and practice has an Id above zero.
        /// Provider and facility are not considered.
        /// </summary>
        public bool Exists(int nMerchantId, MerchantsMappingPlatform ePlatform, int nPracticeId)
        {
            string strSQL = "SELECT Id FROM {PracticesPrefix}MerchantsMapping WHERE MerchantId = ?MerchantId AND Platform = ?Platform AND PracticeId = ?PracticeId";
            var dicParams = new Dictionary<string, object>() {
                { "?MerchantId", nMerchantId },
                { "?Platform", ePlatform },
                { "?PracticeId", nPracticeId }
            };

            if (Client.GetValue<int>(strSQL, dicParams) > 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Inserts for the logged-in practice.
        /// </summary>
        public int Insert(int nMerchantId, MerchantsMappingPlatform ePlatform, int nFacilityId, int nProviderId)
        {
            return Insert(nMerchantId, ePlatform, nFacilityId, nProviderId, Client.LoggedPracticeId);
        }

        /// <summary>
        /// Returns whatever Client.Execute reports for the insert. No duplicate check is made here.
        /// </summary>
        public int Insert(int nMerchantId, MerchantsMappingPlatform ePlatform, int nFacilityId, int nProviderId, int nPracticeId)
        {
            string strSQL = "INSERT INTO {PracticesPrefix}MerchantsMapping (MerchantId, Platform, FacilityId, ProviderId, PracticeId) VALUES (?MerchantId, ?Platform, ?FacilityId, ?ProviderId, ?PracticeId);";
            var dicParams = new Dictionary<string, object>() {
                { "?MerchantId", nMerchantId },
                { "?Platform", ePlatform },
                { "?FacilityId", nFacilityId },
                { "?ProviderId", nProviderId },
                { "?PracticeId", nPracticeId }
            };

            int nRet = Client.Execute(strSQL, dicParams);

            // Only Payrix inserts trigger the booking service update.
            if (ePlatform == MerchantsMappingPlatform.Payrix)
            {
                Client.PayrixMerchants.BookingServiceUpdateHasMerchant();
            }

            return nRet;
        }

        public void Update(int nId, int nMerchantId, MerchantsMappingPlatform ePlatform, int nFacilityId, int nProviderId)
        {
            // The PracticeId condition limits the update to the logged-in practice, so an Id
            // belonging to another practice changes nothing.
            string strSQL = "UPDATE {PracticesPrefix}MerchantsMapping SET MerchantId=?MerchantId, Platform=?Platform, FacilityId=?FacilityId, ProviderId=?ProviderId WHERE Id = ?Id AND PracticeId = ?PracticeId;";
            var dicParams = new Dictionary<string, object>() {
                { "?MerchantId", nMerchantId },
                { "?Platform", ePlatform },
                { "?FacilityId", nFacilityId },
                { "?ProviderId", nProviderId },
                { "?PracticeId", Client.LoggedPracticeId },
                { "?Id", nId }
            };

            int nRet = Client.Execute(strSQL, dicParams);

            // The check uses the platform being written, not the row's previous platform.
            if (ePlatform == MerchantsMappingPlatform.Payrix)
            {
                Client.PayrixMerchants.BookingServiceUpdateHasMerchant();
            }
        }

        /// <summary>
        /// Changes only provider and facility. The row's platform is not read here, so the Payrix
        /// update runs after every call.
        /// </summary>
        public void UpdateFaciltyAndProvider(int nId, int nFacilityId, int nProviderId)
        {
            string strSQL = "UPDATE {PracticesPrefix}MerchantsMapping SET FacilityId = ?FacilityId, ProviderId = ?ProviderId WHERE Id = ?Id AND PracticeId = ?PracticeId;";
            var dicParams = new Dictionary<string, object>() {
                { "?FacilityId", nFacilityId },
                { "?ProviderId", nProviderId },
                { "?PracticeId", Client.LoggedPracticeId },
                { "?Id", nId }
            };

            int nRet = Client.Execute(strSQL, dicParams);

            Client.PayrixMerchants.BookingServiceUpdateHasMerchant();
        }

        public void Delete(List<int> lstIds)
        {
            // The PracticeId condition leaves Ids of other practices untouched. The deleted rows'
            // platforms are not read, so the Payrix update runs unconditionally.
            string strSQL = "DELETE FROM {PracticesPrefix}MerchantsMapping WHERE Id IN(??Ids) AND PracticeId = ?PracticeId";

            var dicParams = new Dictionary<string, object>()
            {
                { "??Ids", lstIds },
                { "?PracticeId", Client.LoggedPracticeId }
            };

            int nRet = Client.Execute(strSQL, dicParams);

            Client.PayrixMerchants.BookingServiceUpdateHasMerchant();
        }

        public void DeleteByPracticeIdAndPlatformAndNoMerchantIds(int nPracticeId, MerchantsMappingPlatform ePlatform, List<int> lstNoMerchantIds)
        {
            // Removes every mapping of this practice and platform whose merchant is not in
            // lstNoMerchantIds. For example, with mappings for merchants 4, 5 and 9 and a list of
            // [4, 9], only the mapping for 5 is deleted.
            string strSQL = "DELETE FROM {PracticesPrefix}MerchantsMapping WHERE PracticeId = ?PracticeId AND Platform = ?Platform AND MerchantId NOT IN(??NoIds)";
            var dicParams = new Dictionary<string, object>()
            {
                { "?PracticeId", nPracticeId },
                { "?Platform", ePlatform },
                { "??NoIds", lstNoMerchantIds }
            };

            int nRet = Client.Execute(strSQL, dicParams);

            if (ePlatform == MerchantsMappingPlatform.Payrix)
            {
                Client.PayrixMerchants.BookingServiceUpdateHasMerchant();
            }
        }

        public void DeleteForCherry(int nCherryApiKeyId, int nPracticeId)
        {
            // Deletes Cherry mappings whose merchant is a non-deleted Cherry practice under this
            // API key and practice. Mappings that point at already-deleted Cherry practices stay.
            // No booking update follows, since only Payrix triggers it.
            string strSQL = @"DELETE FROM {PracticesPrefix}MerchantsMapping WHERE PracticeId = ?PracticeId AND Platform = ?Platform AND MerchantId IN(
                            SELECT Id FROM {PracticesPrefix}CherryPractices WHERE CherryApiKeyId = ?CherryApiKeyId AND PracticeId = ?PracticeId AND IFNULL(Deleted, 0) = 0
                        )";
            var dicParams = new Dictionary<string, object>() {
                { "?CherryApiKeyId", nCherryApiKeyId },
                { "?PracticeId", nPracticeId },
                { "?Platform", MerchantsMappingPlatform.Cherry }
            };

            int nRet = Client.Execute(strSQL, dicParams);
        }
    }
}
