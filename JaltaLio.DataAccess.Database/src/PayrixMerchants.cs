/*
 * Manages a practice's Payrix merchant records, which are soft deleted through a Deleted flag
 * rather than removed. Add checks the practice and asks the Payrix interface for the merchant's
 * name, then uses every stored row for that merchant id to insert a new row, revive a deleted one,
 * or reject the request. Each write path (insert, UpdateDeleted, UpdateDeletedAndName) ends by
 * calling BookingServiceUpdateHasMerchant, which works out which service facilities of the
 * logged-in practice have a live merchant mapping and sends that to the booking service. The read
 * methods return counts, single rows or DataSets for lists and combo boxes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public class PayrixMerchants : DataAccessObject, IPayrixMerchants
    {
        #region SELECTS

        /// <summary>
        /// Counts every row for the practice, including rows flagged as deleted.
        /// </summary>
        public int GetCountByPracticeId(int nPracticesAppPracticeId)
        {
            string strQuery = @"SELECT Count(*) FROM {PracticesPrefix}PayrixMerchants WHERE PracticesAppPracticeId = ?PracticesAppPracticeId";

            Dictionary<string, object> diPars = new Dictionary<string, object> { { "?PracticesAppPracticeId", nPracticesAppPracticeId } };

            return Client.GetValue<int>(strQuery, diPars);
        }

        /// <summary>
        /// Returns every column of the row with the given Id.
        /// </summary>
        public DataRow GetMerchantIdById(int nId)
        {
            string strQuery =
            @"SELECT * FROM {PracticesPrefix}PayrixMerchants WHERE Id = ?Id";

            Dictionary<string, object> diPars = new Dictionary<string, object>() { { "?Id", nId } };

            return Client.GetDataRow(strQuery, diPars);
        }

        /// <summary>
        /// Lists the practice's non-deleted merchants with all columns, in the order picked by the
        /// sort arguments.
        /// </summary>
        public DataSet GetData(int nPracticesAppPracticeId, int nSortColumnIndex = 0, bool orderAscending = true)
        {
            string strFilter = "";

            string strSort = "MerchantId";
            // Index 0 or 1 sorts by MerchantId, 2 by CreatedDate, and any other index keeps the
            // MerchantId default; for example, index 2 with orderAscending false gives ORDER BY
            // CreatedDate DESC.
            switch (nSortColumnIndex)
            {
                case 0:
                    strSort = "MerchantId";
                    break;
                case 1:
                    strSort = "MerchantId";
                    break;
                case 2:
                    strSort = "CreatedDate";
                    break;
            }
            if (!orderAscending)
                strSort += " DESC";

            // string.Format needs the doubled braces so that the output keeps the literal
            // {PracticesPrefix} token that the other queries use.
            string strQuery = string.Format(
                        @"SELECT * 
                            FROM {{PracticesPrefix}}PayrixMerchants 
                            WHERE PracticesAppPracticeId = {0} AND NOT Deleted                                
                            {1}
                            ORDER BY {2}", nPracticesAppPracticeId, strFilter, strSort);

            return Client.GetDataSet(strQuery);
        }

        #endregion SELECTS        
        #region INSERTS
        /// <summary>
        /// Returns null on success, or a user-facing message saying why the merchant was not added;
        /// the checks run in order, so a missing practice is reported before an unknown merchant
        /// id.
        /// </summary>
        public string Add(int nPracticesAppPracticeId, string strMerchantId)
        {
            //Validations
            int nPracticeId = Client.Practices.GetIdByPracticesAppPracticeId(nPracticesAppPracticeId);
            if (nPracticeId <= 0) return "Practice not found";

            // A null or empty name from Payrix is taken to mean the merchant id does not exist
            // there.
            string strName = Client.PayrixInterface.GetEntityName(strMerchantId);
            if (string.IsNullOrEmpty(strName)) return "Merchant id not found";

            // Every stored row for this merchant id decides the outcome below, whether it is
            // deleted or not and whichever practice it belongs to.
            DataTable dt = getByMerchantId(strMerchantId);
            if (dt == null || dt.Rows.Count == 0)
            {
                // The merchant id has no stored row yet, so a new row is created.
                insert(nPracticesAppPracticeId, nPracticeId, strMerchantId, strName);
            }
            else
            {
                //Same merchant and same practice (not deleted)
                DataRow[] arDr = dt.Select(string.Format("Deleted = 0 AND PracticesAppPracticeId = {0}", nPracticesAppPracticeId));
                // The Select filter uses DataTable expression syntax and runs in memory on the
                // rows just read, not as SQL; a live row in this practice blocks the add.
                if (arDr.Length > 0) return "A record with the same merchant id already exists with this practice";

                //Same merchant and another practice (not deleted)
                arDr = dt.Select(string.Format("Deleted = 0 AND PracticesAppPracticeId <> {0}", nPracticesAppPracticeId));
                // A live row under another practice wins; its PracticeId is used to look up that
                // practice's name for the message.
                if (arDr.Length > 0)
                {
                    int practiceId = Convert.ToInt32(arDr.FirstOrDefault()["PracticeId"]);
                    string practiceName = Client.Practices.GetNameById(practiceId);
                    return "The merchant id belongs to practice '" + practiceName + "'";
                }

                //Same merchant and same practice (deleted)
                arDr = dt.Select(string.Format("Deleted = 1 AND PracticesAppPracticeId = {0}", nPracticesAppPracticeId));
                // A deleted row in this same practice is revived, and its name is refreshed from
                // Payrix, instead of adding a second row.
                if (arDr.Length > 0)
                {
                    int nId = Convert.ToInt32(arDr.FirstOrDefault()["Id"]);
                    UpdateDeletedAndName(nId, strName, false);
                }
                else
                {
                    //Same merchant and another practice (deleted)
                    arDr = dt.Select(string.Format("Deleted = 1 AND PracticesAppPracticeId <> {0}", nPracticesAppPracticeId));
                    // Otherwise, when deleted rows of other practices match, a new row is inserted
                    // for this practice and those old rows stay deleted.
                    if (arDr.Length > 0)
                    {
                        insert(nPracticesAppPracticeId, nPracticeId, strMerchantId, strName);
                    }
                }
            }

            return null;
        }

        #endregion INSERTS
        #region UPDATES
        /// <summary>
        /// Sets or clears the soft-delete flag, then refreshes the booking service's facility
        /// flags.
        /// </summary>
        public void UpdateDeleted(int nId, bool bDeleted)
        {
            string strQuery =
            @"UPDATE {PracticesPrefix}PayrixMerchants SET
                            Deleted = ?Deleted
                          WHERE Id = ?Id";

            Dictionary<string, object> diPars = new Dictionary<string, object>()
            {
                {"?Id", nId},
                {"?Deleted", bDeleted}
            };

            Client.Execute(strQuery, diPars);

            BookingServiceUpdateHasMerchant();
        }

        /// <summary>
        /// Works like UpdateDeleted but also rewrites the stored Name; Add calls it with bDeleted
        /// false to revive a row.
        /// </summary>
        public void UpdateDeletedAndName(int nId, string strName, bool bDeleted)
        {
            string strQuery =
            @"UPDATE {PracticesPrefix}PayrixMerchants SET
                            Name = ?Name,
                            Deleted = ?Deleted
                          WHERE Id = ?Id";

            Dictionary<string, object> diPars = new Dictionary<string, object>()
            {
                {"?Id", nId},
                {"?Name", strName},
                {"?Deleted", bDeleted}
            };

            Client.Execute(strQuery, diPars);

            BookingServiceUpdateHasMerchant();
        }
        #endregion UPDATES
        #region Others

        /// <summary>
        /// Fetches only the columns that Add filters on and reads: Id, the two practice ids and
        /// Deleted.
        /// </summary>
        private DataTable getByMerchantId(string strMerchantId)
        {
            string strQuery =
                @"
                SELECT Id, PracticesAppPracticeId, PracticeId, Deleted
                FROM {PracticesPrefix}PayrixMerchants 
                WHERE MerchantId = ?MerchantId";

            Dictionary<string, object> diPars = new Dictionary<string, object>() { { "?MerchantId", strMerchantId } };

            return Client.GetDataTable(strQuery, diPars);
        }
        /// <summary>
        /// A new row always starts as not deleted, with CreatedDate set by the database's NOW().
        /// </summary>
        private void insert(int nPracticesAppPracticeId, int nPracticeId, string strMerchantId, string strName)
        {
            string strQuery =
                @"INSERT INTO {PracticesPrefix}PayrixMerchants (PracticesAppPracticeId, PracticeId, MerchantId, Name, CreatedDate, Deleted)
                          VALUES (?PracticesAppPracticeId, ?PracticeId, ?MerchantId, ?Name, NOW(), 0);";

            var diPars = new Dictionary<string, object>()
            {
                {"?PracticesAppPracticeId", nPracticesAppPracticeId},
                {"?PracticeId", nPracticeId},
                {"?MerchantId", strMerchantId},
                {"?Name", strName}
            };

            Client.Execute(strQuery, diPars);

            BookingServiceUpdateHasMerchant();
        }
        /// <summary>
        /// Each option shows "MerchantId - Name", so merchant M1 named Clinic gives "M1 - Clinic";
        /// only live rows of the logged-in practice are listed, and the row id is the value.
        /// </summary>
        public DataSet GetForComboBox()
        {
            string strQuery =
                @"SELECT id, CONCAT(PayrixMerchants.MerchantId, ' - ', PayrixMerchants.Name) AS MerchantId
                            FROM {PracticesPrefix}PayrixMerchants 
                            WHERE PracticeId = ?PracticeId
                                AND !Deleted;";

            Dictionary<string, object> diPars = new Dictionary<string, object>() { { "?PracticeId", Client.LoggedPracticeId } };

            return Client.GetDataSet(strQuery, diPars);
        }

        /// <summary>
        /// Reads the row's PracticeId, not its PracticesAppPracticeId.
        /// </summary>
        public int GetPracticeIdById(int nId)
        {
            string strQuery =
                @"SELECT PracticeId FROM {PracticesPrefix}PayrixMerchants WHERE Id = ?Id";

            Dictionary<string, object> diPars = new Dictionary<string, object> { { "?Id", nId } };

            return Client.GetValue<int>(strQuery, diPars);
        }

        /// <summary>
        /// Uses the logged-in practice (Client.LoggedPracticeId), not the practice of whichever row
        /// was just changed.
        /// </summary>
        public void BookingServiceUpdateHasMerchant()
        {
            // Collects the facility ids mapped to live Payrix merchants of that practice, so a
            // deleted merchant no longer counts for its facilities.
            string strQuery =
                @"SELECT DISTINCT MerchantsMapping.FacilityId
                            FROM {PracticesPrefix}MerchantsMapping
                            INNER JOIN {PracticesPrefix}PayrixMerchants ON PayrixMerchants.Id = MerchantsMapping.MerchantId
                            WHERE MerchantsMapping.PracticeId = ?PracticeId
                              AND !PayrixMerchants.Deleted
                              AND MerchantsMapping.Platform = ?PlatformPayrix
                            ORDER BY MerchantsMapping.FacilityId;";

            Dictionary<string, object> diPars = new Dictionary<string, object>() 
            {
                { "?PracticeId", Client.LoggedPracticeId },
                { "?PlatformPayrix", MerchantsMappingPlatform.Payrix }
            };

            DataSet ds = Client.GetDataSet(strQuery, diPars);

            // If no mapping remains, bIsEnabled stays false and the list sent stays empty.
            bool bIsEnabled = false;
            List<int> lnMerchants = null;

            // Do we need to send the merchants?
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                // Yes
                bIsEnabled = true;
                lnMerchants = ds.Tables[0].AsEnumerable().Select(r => Convert.ToInt32(r["FacilityId"])).Distinct().ToList();
            }

            List<object> liMerchants = new List<object>();
            if (bIsEnabled)
            {
                // Yes > let's obtain all from the service facilities
                bool bAllSelected = lnMerchants.Contains(0);
                // Facility id 0 in the mappings means every facility counts as having a merchant;
                // for example, mappings {0} flag all facilities, while {3, 5} against facilities
                // 1, 3, 5 and 7 flag only 3 and 5.
                DataSet ds2 = Client.ServiceFacilities.Get();
                if (ds2 != null && ds2.Tables.Count > 0)
                {
                    foreach (DataRow dr in ds2.Tables[0].Rows)
                    {
                        var nFacilityId = Convert.ToInt32(dr["servicefacilityid"]);
                        // One entry is added per service facility row, with or without a merchant,
                        // so the full facility list is sent.
                        var oMerchant = new
                        {
                            FacilityId = nFacilityId,
                            HaveMerchant = bAllSelected || lnMerchants.Contains(nFacilityId)
                        };
                        liMerchants.Add(oMerchant);
                    }
                }
            }
            // The request is sent even when disabled, with an empty list, so the booking service
            // is told when no mapping remains.
            Client.BookingServiceInterface.UpdateHasMerchantRequest(Client.LoggedPracticeMembershipUserName, bIsEnabled, liMerchants);
        }
        #endregion Others
    }
}
