/*
 * Writes and reads the e-prescribing pharmacy copy through the shared Client inherited from
 * DataAccessObject, and keeps no state of its own between calls. Insert upserts one pharmacy under
 * its PharmacyGuid. The two guid lookups return that pharmacy either as a combo-box-shaped DataSet
 * or as a full DataRow. GetPharmacyGuidByPharmacyNCPDP maps an NCPDP number to a guid, so callers
 * can then use the guid lookups. GetByLastPharmacyGuid walks every stored guid page by page,
 * feeding each page's last guid back in as the next cursor.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Pharmacy directory copied from the e-prescribing service, keyed by PharmacyGuid. Unlike
    /// Pharmacies, no caches are refreshed here.
    /// </summary>
    public class PharmaciesFromPrescribeService : DataAccessObject, IPharmaciesFromPrescribeService
    {
        /// <summary>
        /// REPLACE deletes any row with the same unique key and inserts a fresh one. Columns not
        /// listed fall back to their defaults, and the affected-row count can be 2 for a replaced
        /// row.
        /// </summary>
        public int Insert(
            string strPharmacyGuid, int? nPharmacyId, string strStatus, string strNCPDP, string strStore, string strStoreName, string strAddress1, string strAddress2,
            string strTelephone1, string strTelephone2, string strFax, string strPhoneAlt1, string strPhoneAlt2, string strPhoneAlt3, string strPhoneAlt4,
            string strPhoneAlt5, string strCity, int? nStateId, string strZip, DateTime? dtTouchDate, string strStateAbbr, int? nTypeId, int? nDetailTypeId)
        {
            const string cQuery = "\r\n                    REPLACE PharmaciesFromPrescribeService (\r\n                        PharmacyGuid, Pharmacy_ID, Pharmacy_Status, Pharmacy_NCPDP, Pharmacy_Store, Pharmacy_StoreName, Pharmacy_Address1, Pharmacy_Address2,\r\n                        Pharmacy_Telephone1, Pharmacy_Telephone2, Pharmacy_Fax, Pharmacy_PhoneAlt1, Pharmacy_PhoneAlt2, Pharmacy_PhoneAlt3, Pharmacy_PhoneAlt4,\r\n                        Pharmacy_PhoneAlt5, Pharmacy_City, Pharmacy_StateID, Pharmacy_Zip, Pharmacy_TouchDate, Pharmacy_StateAbbr, Pharmacy_TypeID, Pharmacy_DetailTypeID)\r\n                    VALUES (\r\n                        ?pharmacyGuid, ?pharmacy_ID, ?pharmacy_Status, ?pharmacy_NCPDP, ?pharmacy_Store, ?pharmacy_StoreName, ?pharmacy_Address1, ?pharmacy_Address2,\r\n                        ?pharmacy_Telephone1, ?pharmacy_Telephone2, ?pharmacy_Fax, ?pharmacy_PhoneAlt1, ?pharmacy_PhoneAlt2, ?pharmacy_PhoneAlt3, ?pharmacy_PhoneAlt4,\r\n                        ?pharmacy_PhoneAlt5, ?pharmacy_City, ?pharmacy_StateID, ?pharmacy_Zip, ?pharmacy_TouchDate, ?pharmacy_StateAbbr, ?pharmacy_TypeID, ?pharmacy_DetailTypeID)";
            // A nullable argument without a value boxes to a null reference in this dictionary, so
            // Client receives null rather than 0 or a default date for those columns. Each key
            // must match its placeholder in the query text exactly.
            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?pharmacyGuid", strPharmacyGuid },
                { "?pharmacy_ID", nPharmacyId },
                { "?pharmacy_Status", strStatus },
                { "?pharmacy_NCPDP", strNCPDP },
                { "?pharmacy_Store", strStore },
                { "?pharmacy_StoreName", strStoreName },
                { "?pharmacy_Address1", strAddress1 },
                { "?pharmacy_Address2", strAddress2 },
                { "?pharmacy_Telephone1", strTelephone1 },
                { "?pharmacy_Telephone2", strTelephone2 },
                { "?pharmacy_Fax", strFax },
                { "?pharmacy_PhoneAlt1", strPhoneAlt1 },
                { "?pharmacy_PhoneAlt2", strPhoneAlt2 },
                { "?pharmacy_PhoneAlt3", strPhoneAlt3 },
                { "?pharmacy_PhoneAlt4", strPhoneAlt4 },
                { "?pharmacy_PhoneAlt5", strPhoneAlt5 },
                { "?pharmacy_City", strCity },
                { "?pharmacy_StateID", nStateId },
                { "?pharmacy_Zip", strZip },
                { "?pharmacy_TouchDate", dtTouchDate },
                { "?pharmacy_StateAbbr", strStateAbbr },
                { "?pharmacy_TypeID", nTypeId },
                { "?pharmacy_DetailTypeID", nDetailTypeId }
            };

            return Client.Execute(cQuery, cParameters);
        }
        /// <summary>
        /// The result is a DataSet rather than a row so it can be bound directly as a list.
        /// Address, city, phone and fax are turned into empty strings by IFNULL, but
        /// Pharmacy_StoreName is not wrapped and can come back as DBNull.
        /// </summary>
        public DataSet GetByPharmacyGuidForComboBox(string strPharmacyGuid)
        {
            const string strQuery =
                @"SELECT 
                PharmacyGuid,                 
                Pharmacy_StoreName,
                IFNULL(pharmacy_address1, '') AS Address,
                IFNULL(pharmacy_city, '') AS City,
                IFNULL(pharmacy_telephone1, '') AS Phone,
                IFNULL(pharmacy_fax, '') AS Fax
                        FROM PharmaciesFromPrescribeService 
                        WHERE PharmacyGuid = ?pharmacyGuid;";

            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?pharmacyGuid", strPharmacyGuid }
            };

            return Client.GetDataSet(strQuery, cParameters);
        }
        /// <summary>
        /// SELECT * ties the returned columns to the table's current layout, so callers must read
        /// fields by column name, such as Pharmacy_StoreName or Pharmacy_NCPDP.
        /// </summary>
        public DataRow GetByPharmacyGuid(string strPharmacyGuid)
        {
            const string cQuery =
                @"SELECT
                        *
                        FROM PharmaciesFromPrescribeService 
                        WHERE PharmacyGuid = ?pharmacyGuid;";

            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?pharmacyGuid", strPharmacyGuid }
            };

            return Client.GetDataRow(cQuery, cParameters);
        }
        /// <summary>
        /// Never returns null: a missing match gives an empty string. Callers cannot tell "not
        /// found" from an empty stored guid.
        /// </summary>
        public string GetPharmacyGuidByPharmacyNCPDP(string strPharmacyNCPDP)
        {
            const string cQuery =
                @"SELECT PharmacyGuid FROM PharmaciesFromPrescribeService WHERE Pharmacy_NCPDP = ?pharmacyNCPDP;";

            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?pharmacyNCPDP", strPharmacyNCPDP },
            };

            // The query has no ORDER BY, so if several rows share one NCPDP number, which guid
            // comes back is not fixed.
            string strPharmacyGuid = Client.GetValue<string>(cQuery, cParameters);
            return strPharmacyGuid ?? "";
        }
        /// <summary>
        /// Keyset paging by guid in string order. Pass the last guid of the previous page to get
        /// the next maxItems guids, and an empty array means the end. For example, pages of 500
        /// repeat until fewer than 500 come back.
        /// </summary>
        public string[] GetByLastPharmacyGuid(string strLastPharmacyGuid, int maxItems)
        {
            // The list starts empty and is filled only from a non-null result with at least one
            // table, so a missing result also produces an empty array. The caller reads an empty
            // array as the end of paging.
            var pharmacyGuids = new List<string>();

            // Each page starts strictly after the cursor, so the cursor's own guid is never
            // returned twice. For example, if a page ends with guid G, the next call passes G and
            // gets only guids that sort above G. Both the filter and the ORDER BY use the same
            // column, which keeps the pages in one consistent order.
            const string cQuery =
                @"SELECT PharmacyGuid FROM PharmaciesFromPrescribeService WHERE PharmacyGuid > ?nLastId ORDER BY PharmacyGuid LIMIT ?maxItems";
            // maxItems goes straight into LIMIT. Passing 0 returns no rows, and the empty array
            // that results looks the same as reaching the end.
            Dictionary<string, object> cParameters = new Dictionary<string, object>
            {
                { "?nLastId", strLastPharmacyGuid },
                { "?maxItems", maxItems }
            };

            DataSet cDataSet = Client.GetDataSet(cQuery, cParameters);
            if (cDataSet != null && cDataSet.Tables.Count>0)
            {
                foreach (DataRow dataRow in cDataSet.Tables[0].Rows)
                {
                    // Convert.ToString turns a DBNull guid into an empty string, so the array
                    // never holds null. If such an entry were the last one on a page, it would be
                    // passed back as the next cursor.
                    pharmacyGuids.Add(Convert.ToString(dataRow["PharmacyGuid"]));
                }
            }

            return pharmacyGuids.ToArray();
        }
    }
}
