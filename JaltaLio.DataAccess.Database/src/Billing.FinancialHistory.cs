/*
 * Builds a patient's billing financial history: per-category totals plus one page of transaction
 * rows. Inputs are validated and the dates defaulted first. Then one query counts invoices with a
 * balance due, open quotes and paid invoices, and a second query lists the rows of the same three
 * categories as one sorted, paged union. Both queries are built from the same filter fragments and
 * parameter names, so a filter changed in one must be changed in the other. The counts ignore
 * transactionTypes and paging, so they give filtered totals while the lists hold a single page.
 */
using MySql.Data.MySqlClient;
using JaltaLio.Log;
using JaltaLio.OAuthEmails;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace JaltaLio.DataAccess.Database
{
    public partial class Billing : DataAccessObject, IBilling
    {
        /// <summary>
        /// Returns counts and a page of records for one patient, filtered by date range,
        /// facilities, providers and a search term that is either a numeric record id or part of a
        /// provider name.
        /// </summary>
        public BillingPatientFinancialHistoryTransactionsResponse GetBillingPatientFinancialHistoryTransactions(string practiceMembershipUserName, string user, 
            int patientId,
            int page,
            int limit,
            List<string> transactionTypes = null,
            string search = null,
            DateTime? startDate = null,
            DateTime? endDate = null,
            List<int> serviceFacilityIds = null,
            List<int> providerIds = null)
        {
            // The cheap range check runs before the existence lookup, so non-positive ids never
            // reach the database.
            if (patientId <= 0)
                throw new BadRequestException("InvalidPatientId", $"Patient Id {patientId} must be greater than 0");

            // Any id for which Client.Patients.Exists2 returns false is rejected before either
            // query runs.
            if (!Client.Patients.Exists2(patientId))
                throw new BadRequestException("PatientIdNotFound", $"Patient Id {patientId} not found");

            // Pages are zero-based: page 0 is the first page.
            if (page < 0)
                throw new BadRequestException("InvalidPage", $"Page {page} must be greater than or equal 0");

            // A positive limit is required because it is both the page size and the multiplier for
            // the row offset below.
            if (limit <= 0)
                throw new BadRequestException("InvalidLimit", $"Limit {limit} must be greater than 0");

            // Offset into the sorted union. For example, page 2 with limit 25 gives startIndex 50,
            // so rows 51 to 75 are returned.
            var startIndex = page * limit;

            // A missing or pre-1900 start date becomes 1900-01-01, so the BETWEEN has no real
            // lower bound; default(DateTime), year 1, is caught here too.
            if (!startDate.HasValue || startDate.Value.Year < 1900)
                startDate = new DateTime(1900, 01, 01);
            // A missing or pre-1900 end date becomes 2900-01-01, leaving the range open above.
            if (!endDate.HasValue || endDate.Value.Year < 1900)
                endDate = new DateTime(2900, 01, 01);
            var id = 0;
            // TryParse leaves id at 0 when parsing fails. "1234" gives id 1234 and an exact id
            // match. "Smith" or null gives 0, which falls back to a provider-name LIKE. "-5"
            // parses to -5, which is not > 0, so it is searched as "%-5%".
            int.TryParse(search, out id);

            // Filled in two passes: the counts from the first query, then the record lists from
            // the second.
            var response = new BillingPatientFinancialHistoryTransactionsResponse();
            // Count query. {0} filters by facility and {1} by provider. {2} is the invoice search,
            // which names PatientBills columns, and {3} is the quote search, which names
            // PatientQuotes columns, so each goes only into the matching branches. The balance
            // tests > 0 and <= 0 put every non-voided, undeleted invoice in exactly one invoice
            // category. A quote counts as open when it is active and either unexpired or has no
            // expiry (NULL or year 1900). With the joins left outer, a facility or provider filter
            // drops rows that have no matching facility or provider.
            var query = string.Format(@"
                        SELECT * FROM
                        (
		                        SELECT 
                                    'InvoicesWithBalanceDueCount' AS ItemType, 
			                        COUNT(PatientBills.PatientBillId) AS RecordsCount 
		                        FROM 
			                        PatientBills
		                        LEFT JOIN 
			                        ServiceFacilities ON ServiceFacilities.ServiceFacilityId=PatientBills.IncomeFacilityId 
		                        LEFT JOIN 
			                        Providers ON Providers.ProviderId=PatientBills.ProviderId 
		                        WHERE 
			                        PatientBills.PatientId= ?patientId 
                                    AND PatientBills.InvoiceType IN (0, 1, 2)
			                        AND PatientBills.DeletedUserId = 0
			                        AND PatientBills.BillDate BETWEEN ?startDate AND ?endDate
                                    AND PatientBills.BalanceDue > 0
                                    AND PatientBills.Voided = 0
                                    {0}
                                    {1}
                                    {2}
	                        UNION ALL
		                        SELECT
                                    'OpenQuotesCount' AS ItemType, 
	                                COUNT(PatientQuotes.PatientQuoteId) AS RecordsCount 
                                FROM
	                                PatientQuotes
                                LEFT JOIN 
	                                ServiceFacilities ON PatientQuotes.IncomeFacilityId = ServiceFacilities.ServiceFacilityId
                                LEFT JOIN 
	                                Providers ON Providers.ProviderId = PatientQuotes.ProviderId 
                                WHERE
	                                PatientQuotes.PatientId= ?patientId  
                                    AND PatientQuotes.Quotetype IN (0, 1, 2) 
	                                AND PatientQuotes.QuoteActive = 1  
	                                AND (DATE(PatientQuotes.QuoteExpires) >= CURDATE() OR IFNULL(YEAR(PatientQuotes.QuoteExpires), 1900) = 1900)
                                    AND PatientQuotes.QuoteDate BETWEEN ?startDate AND ?endDate
                                    AND deleteduserid = 0
	                                {0}
	                                {1}
	                                {3}
	                        UNION ALL
                                SELECT
                                    'InvoicesPaidCount' AS ItemType, 
			                        COUNT(PatientBills.PatientBillId) AS RecordsCount 
		                        FROM
			                        PatientBills
		                        LEFT JOIN 
			                        ServiceFacilities ON ServiceFacilities.ServiceFacilityId = PatientBills.IncomeFacilityId 
		                        LEFT JOIN 
			                        Providers ON Providers.ProviderId = PatientBills.ProviderId 
		                        WHERE
			                        PatientBills.PatientId= ?patientId
                                    AND PatientBills.InvoiceType IN (0, 1, 2)
			                        AND PatientBills.DeletedUserId = 0 
			                        AND PatientBills.BillDate BETWEEN ?startDate AND ?endDate
                                    AND PatientBills.BalanceDue <= 0
                                    AND PatientBills.Voided = 0
                                    {0}
                                    {1}
                                    {2}
                        ) AS Items
                        ",
                                (serviceFacilityIds != null && serviceFacilityIds.Count > 0 ? "AND ServiceFacilities.ServiceFacilityId IN (??serviceFacilitiesIds)" : ""),
                                (providerIds != null && providerIds.Count > 0 ? "AND Providers.ProviderId IN (??providerIds)" : ""),
                                id > 0 ? "AND PatientBills.PatientBillId = ?search" : !string.IsNullOrEmpty(search) ? "AND Providers.Provider LIKE ?search" : "",
                                id > 0 ? "AND PatientQuotes.PatientQuoteId = ?search" : !string.IsNullOrEmpty(search) ? "AND Providers.Provider LIKE ?search" : "");
            // For an id search ?search holds the raw digits; otherwise it is wrapped for LIKE, so
            // "smi" becomes "%smi%". The double-question-mark keys match the IN (...) tokens and
            // carry the lists themselves. They are added even when null, in which case no fragment
            // refers to them.
            var parameters = new Dictionary<string, object>()
            {
                ["?patientId"] = patientId,
                ["?search"] = id > 0 ? search : $"%{search}%",
                ["?startDate"] = startDate.Value,
                ["?endDate"] = endDate.Value,
                ["??serviceFacilitiesIds"] = serviceFacilityIds,
                ["??providerIds"] = providerIds
            };
            // Each UNION branch is an aggregate without GROUP BY, so the table has one row per
            // category, three in all.
            var dt = Client.GetDataTable(query, parameters);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // These literals must match the ItemType strings in the count SQL exactly; a
                    // mismatch leaves that count at its default.
                    if (Convert.ToString(dr["ItemType"]) == "InvoicesWithBalanceDueCount")
                        response.InvoicesWithBalanceDueCount = Convert.ToInt32(dr["RecordsCount"]);
                    if (Convert.ToString(dr["ItemType"]) == "OpenQuotesCount")
                        response.OpenQuotesCount = Convert.ToInt32(dr["RecordsCount"]);
                    if (Convert.ToString(dr["ItemType"]) == "InvoicesPaidCount")
                        response.InvoicesPaidCount = Convert.ToInt32(dr["RecordsCount"]);
                }
            }
            // List query with the same branches and filters, plus display columns. The WHERE 1=1,
            // 2=2 and 3=3 markers exist so whole branches can be switched off below. ItemTypeOrder
            // puts invoices with a balance due first, then open quotes, then paid invoices, each
            // newest first. LIMIT pages across the whole union, so one page can span categories.
            // IFNULL turns a missing facility or provider into an empty string, which the row loop
            // maps to null.
            query = string.Format(@"
                        SELECT * FROM
                        (
		                        SELECT 
                                    1 AS ItemTypeOrder, 
                                    'InvoicesWithBalanceDue' AS ItemType, 
			                        PatientBills.PatientBillId AS Id,
			                        PatientBills.BillDate AS Date, 
			                        PatientBills.BillName AS Name, 
			                        IFNULL(ServiceFacilities.Name,'') AS ServiceFacilityName, 
			                        IFNULL(servicefacilities.servicefacilityid, '') AS ServiceFacilityId,
			                        IFNULL(servicefacilities.LocationCode, '') AS ServiceFacilityCode,
			                        IFNULL(Providers.Provider,'') AS ProviderName, 
			                        IFNULL(Providers.providerid,'') AS ProviderId, 
			                        PatientBills.BalanceDue
		                        FROM 
			                        PatientBills
		                        LEFT JOIN 
			                        ServiceFacilities ON ServiceFacilities.ServiceFacilityId=PatientBills.IncomeFacilityId 
		                        LEFT JOIN 
			                        Providers ON Providers.ProviderId=PatientBills.ProviderId 
		                        WHERE 1=1
			                        AND PatientBills.PatientId= ?patientId 
                                    AND PatientBills.InvoiceType IN (0, 1, 2)
			                        AND PatientBills.DeletedUserId = 0
			                        AND PatientBills.BillDate BETWEEN ?startDate AND ?endDate
                                    AND PatientBills.BalanceDue > 0
                                    AND PatientBills.Voided = 0
                                    {0}
                                    {1}
                                    {2}
	                        UNION ALL
		                        SELECT
                                    2 AS ItemTypeOrder, 
                                    'OpenQuotes' AS ItemType,
	                                PatientQuotes.PatientQuoteId AS Id,
	                                PatientQuotes.QuoteDate AS Date, 
	                                PatientQuotes.QuoteName AS Name, 
	                                IFNULL(ServiceFacilities.Name,'') AS ServiceFacilityName, 
	                                IFNULL(servicefacilities.servicefacilityid, '') AS ServiceFacilityId,
	                                IFNULL(servicefacilities.LocationCode, '') AS ServiceFacilityCode,
	                                IFNULL(Providers.Provider,'') AS ProviderName, 
	                                IFNULL(Providers.providerid,'') AS ProviderId, 
	                                PatientQuotes.BalanceDue
                                FROM
	                                PatientQuotes
                                LEFT JOIN 
	                                ServiceFacilities ON PatientQuotes.IncomeFacilityId = ServiceFacilities.ServiceFacilityId
                                LEFT JOIN 
	                                Providers ON Providers.ProviderId = PatientQuotes.ProviderId 
                                WHERE 2=2
	                                AND PatientQuotes.PatientId= ?patientId  
                                    AND PatientQuotes.Quotetype IN (0, 1, 2) 
	                                AND PatientQuotes.QuoteActive = 1  
	                                AND (DATE(PatientQuotes.QuoteExpires) >= CURDATE() OR IFNULL(YEAR(PatientQuotes.QuoteExpires), 1900) = 1900)
                                    AND PatientQuotes.QuoteDate BETWEEN ?startDate AND ?endDate
                                    AND deleteduserid = 0
	                                {0}
	                                {1}
	                                {3}
	                        UNION ALL
                                SELECT
                                    3 AS ItemTypeOrder, 
                                    'InvoicesPaid' AS ItemType,
			                        PatientBills.PatientBillId AS Id,
			                        PatientBills.BillDate AS Date, 
			                        PatientBills.BillName AS Name, 
			                        IFNULL(ServiceFacilities.Name,'') AS ServiceFacilityName, 
			                        IFNULL(servicefacilities.servicefacilityid, '') AS ServiceFacilityId,
			                        IFNULL(servicefacilities.LocationCode, '') AS ServiceFacilityCode,
			                        IFNULL(Providers.Provider,'') AS ProviderName, 
			                        IFNULL(Providers.providerid,'') AS ProviderId,
			                        PatientBills.BalanceDue
		                        FROM
			                        PatientBills
		                        LEFT JOIN 
			                        ServiceFacilities ON ServiceFacilities.ServiceFacilityId = PatientBills.IncomeFacilityId 
		                        LEFT JOIN 
			                        Providers ON Providers.ProviderId = PatientBills.ProviderId 
		                        WHERE 3=3
			                        AND PatientBills.PatientId= ?patientId
                                    AND PatientBills.InvoiceType IN (0, 1, 2)
			                        AND PatientBills.DeletedUserId = 0 
			                        AND PatientBills.BillDate BETWEEN ?startDate AND ?endDate
                                    AND PatientBills.BalanceDue <= 0
                                    AND PatientBills.Voided = 0
                                    {0}
                                    {1}
                                    {2}
                        ) AS Items
                        ORDER BY ItemTypeOrder ASC, Date DESC
                        LIMIT ?startIndex, ?limit;",
            (serviceFacilityIds != null && serviceFacilityIds.Count > 0 ? "AND ServiceFacilities.ServiceFacilityId IN (??serviceFacilitiesIds)" : ""),
            (providerIds != null && providerIds.Count > 0 ? "AND Providers.ProviderId IN (??providerIds)" : ""),
            id > 0 ? "AND PatientBills.PatientBillId = ?search" : !string.IsNullOrEmpty(search) ? "AND Providers.Provider LIKE ?search" : "",
            id > 0 ? "AND PatientQuotes.PatientQuoteId = ?search" : !string.IsNullOrEmpty(search) ? "AND Providers.Provider LIKE ?search" : ""
            );

            // A null or empty list means all categories. Otherwise each category not named has its
            // marker made false; for example, ["OpenQuotes"] rewrites 1=1 to 1=0 and 3=3 to 3=0,
            // leaving only quotes. Unknown names match nothing, so a list of only unknown names
            // empties all three lists. This must run after string.Format and relies on each marker
            // appearing once in the text.
            if (transactionTypes != null && transactionTypes.Count > 0)
            {
                if (!transactionTypes.Contains("InvoicesWithBalanceDue"))
                    query = query.Replace("WHERE 1=1", "WHERE 1=0");
                if (!transactionTypes.Contains("OpenQuotes"))
                    query = query.Replace("WHERE 2=2", "WHERE 2=0");
                if (!transactionTypes.Contains("InvoicesPaid"))
                    query = query.Replace("WHERE 3=3", "WHERE 3=0");
            }

            // Same entries as the count query, plus ?startIndex and ?limit for the LIMIT clause.
            parameters = new Dictionary<string, object>()
            {
                ["?patientId"] = patientId,
                ["?startIndex"] = startIndex,
                ["?limit"] = limit,
                ["?search"] = id > 0 ? search : $"%{search}%",
                ["?startDate"] = startDate.Value,
                ["?endDate"] = endDate.Value,
                ["??serviceFacilitiesIds"] = serviceFacilityIds,
                ["??providerIds"] = providerIds
            };

            // Only the first table of the returned set is read.
            var ds = Client.GetDataSet(query, parameters);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Date, Name and Id come straight from non-IFNULL columns and are converted
                    // without a null check.
                    var date = Convert.ToDateTime(dr["Date"]);
                    var name = Convert.ToString(dr["Name"]);
                    // The lowercase "balancedue" still finds BalanceDue because DataRow column
                    // lookup falls back to a case-insensitive match. The value is parsed as a
                    // double from its string form.
                    var balanceDue = Convert.ToDouble(dr["balancedue"] != null ? dr["balancedue"].ToString() : "0");
                    var recordId = Convert.ToInt32(dr["Id"]);
                    // An empty string from IFNULL, as when a bill's ProviderId matches no provider
                    // row, becomes a null ProviderId rather than a conversion error.
                    int? providerId = (dr["ProviderId"] == null || string.IsNullOrEmpty(dr["ProviderId"].ToString())) ? null : Convert.ToInt32(dr["ProviderId"]);
                    var providerName = Convert.ToString(dr["ProviderName"]);
                    var serviceFacilityCode = Convert.ToString(dr["ServiceFacilityCode"]);
                    // The facility id follows the same empty-string-to-null rule as the provider
                    // id.
                    int? serviceFacilityId = (dr["ServiceFacilityId"] == null || string.IsNullOrEmpty(dr["ServiceFacilityId"].ToString())) ? null : Convert.ToInt32(dr["ServiceFacilityId"]);
                    var serviceFacilityName = Convert.ToString(dr["ServiceFacilityName"]);
                    var itemType = Convert.ToString(dr["ItemType"]);

                    // Routes each row to the list for its category. All three cases build the same
                    // record shape, and the ItemType strings must match the literals in the list
                    // SQL.
                    switch (itemType)
                    {
                        case "InvoicesWithBalanceDue":
                            response.InvoicesWithBalanceDue.Add(
                                new BillingPatientFinancialHistoryTransactionTypeRecord()
                                {
                                    ItemType = itemType,
                                    Date = date,
                                    Name = name,
                                    BalanceDue = balanceDue,
                                    Id = recordId,
                                    ProviderId = providerId,
                                    ProviderName = providerName,
                                    ServiceFacilityCode = serviceFacilityCode,
                                    ServiceFacilityId = serviceFacilityId,
                                    ServiceFacilityName = serviceFacilityName
                                });
                            break;
                        case "OpenQuotes":
                            response.OpenQuotes.Add(
                                new BillingPatientFinancialHistoryTransactionTypeRecord()
                                {
                                    ItemType = itemType,
                                    Date = date,
                                    Name = name,
                                    BalanceDue = balanceDue,
                                    Id = recordId,
                                    ProviderId = providerId,
                                    ProviderName = providerName,
                                    ServiceFacilityCode = serviceFacilityCode,
                                    ServiceFacilityId = serviceFacilityId,
                                    ServiceFacilityName = serviceFacilityName
                                });
                            break;
                        case "InvoicesPaid":
                            response.InvoicesPaid.Add(
                                new BillingPatientFinancialHistoryTransactionTypeRecord()
                                {
                                    ItemType = itemType,
                                    Date = date,
                                    Name = name,
                                    BalanceDue = balanceDue,
                                    Id = recordId,
                                    ProviderId = providerId,
                                    ProviderName = providerName,
                                    ServiceFacilityCode = serviceFacilityCode,
                                    ServiceFacilityId = serviceFacilityId,
                                    ServiceFacilityName = serviceFacilityName
                                });
                            break;
                        // The list query only produces the three known ItemType values; any other
                        // value is ignored.
                        default:
                            break;
                    }
                }
            }

            // Counts are filtered totals, while the three lists together hold at most limit rows
            // for the requested page.
            return response;
        }
    }
}
