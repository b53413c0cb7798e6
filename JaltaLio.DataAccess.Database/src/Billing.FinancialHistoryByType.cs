/*
 * Builds a patient's financial history through Client queries: a record count per category, paged
 * item lists, and summary totals. The transaction-type method checks that the patient exists and
 * normalizes the filters. It then runs one UNION ALL count query, plus one paged query for each
 * requested category, and collects those tables in a DataSet. Every row is then mapped into a
 * record and placed in the matching response list. The totals method combines balances, first bill
 * date and lifetime spend from other Client accessors with two private helpers that list the most
 * recently purchased distinct products and procedures.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public partial class Billing : DataAccessObject, IBilling
    {
        /// <summary>
        /// Counts are computed for all four categories whatever transactionTypes holds, but item
        /// lists are fetched only for categories named in transactionTypes, each with its own page
        /// and limit. Counts and item queries use the same date, facility, provider and search
        /// conditions, so each count equals the number of rows its category could page through.
        /// </summary>
        public BillingPatientFinancialHistoryTransactionsResponse GetPatientFinancialHistoryTransactionsByTransactionTypes(
                int patientId,
                List<BillingPatientFinancialHistoryTransactionType> transactionTypes,
                string search = null,
                DateTime? startDate = null,
                DateTime? endDate = null,
                List<int> serviceFacilityIds = null,
                List<int> providerIds = null)
        {
            // An unknown patient is rejected before any query runs. The error code here differs
            // from the one GetPatientFinancialHistoryTotals uses for the same case.
            if (!Client.Patients.Exists2(patientId))
            {
                throw new BadRequestException("PatientIdNotFound", $"Patient Id {patientId} not found");
            }

            // A null list becomes an empty one so the Find calls below work. With no entries, only
            // the four counts are filled and no item query runs.
            if (transactionTypes == null)
            {
                transactionTypes = new List<BillingPatientFinancialHistoryTransactionType>();
            }

            // Null becomes empty so int.TryParse and string.IsNullOrEmpty treat both cases alike
            // and no search clause is added. The ?search parameter is still bound, as "%%".
            if (search == null)
            {
                search = "";
            }

            // if no date parameters provided, set the range to lifetime
            if (!startDate.HasValue || startDate.Value.Year < 1900)
            {
                // A start date before 1900, such as DateTime.MinValue (year 1), is treated like a
                // missing one and becomes 1900-01-01, the lower bound of every BETWEEN range
                // below.
                startDate = new DateTime(1900, 01, 01);
            }
            if (!endDate.HasValue || endDate.Value.Year < 1900)
            {
                // The same rule applies to the upper bound: a missing or pre-1900 end date becomes
                // 2900-01-01.
                endDate = new DateTime(2900, 01, 01);
            }

            // TryParse leaves searchInt at 0 when the text is not an integer, and searchInt
            // decides how every query matches the search text.
            int searchInt = 0;
            // A positive number switches each query to an exact Id match; any other non-empty text
            // becomes a provider-name LIKE. "1042" gives Id = "1042", "lee" gives LIKE "%lee%",
            // and "0" or "-7" are not positive, so they fall to LIKE "%0%" and LIKE "%-7%".
            int.TryParse(search, out searchInt);

            // container object that will be returned to the client
            BillingPatientFinancialHistoryTransactionsResponse response = new BillingPatientFinancialHistoryTransactionsResponse();

            // get total records for each transaction type
            string sql = $@"
                        SELECT * FROM
                        (
		                        SELECT 
                                    'InvoicesWithBalanceDue' AS transactionType, 
			                        COUNT(PatientBills.PatientBillId) AS RecordsCount 
		                        FROM PatientBills
		                        LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId=PatientBills.IncomeFacilityId) 
		                        LEFT JOIN Providers ON(Providers.ProviderId=PatientBills.ProviderId) 
		                        WHERE 
			                        PatientBills.PatientId = ?patientId 
                                    AND PatientBills.InvoiceType IN(0, 1, 2)
			                        AND PatientBills.DeletedUserId = 0
			                        AND PatientBills.BillDate BETWEEN ?startDate AND ?endDate
                                    AND PatientBills.BalanceDue > 0
                                    AND PatientBills.Voided = 0
                                    {(serviceFacilityIds != null && serviceFacilityIds.Count > 0 ? "AND ServiceFacilities.ServiceFacilityId IN (??serviceFacilitiesIds)" : "")}
                                    {(providerIds != null && providerIds.Count > 0 ? "AND Providers.ProviderId IN (??providerIds)" : "")}
                                    {(searchInt > 0 ? "AND PatientBills.PatientBillId = ?search" : !string.IsNullOrEmpty(search) ? "AND Providers.Provider LIKE ?search" : "")}
	                        UNION ALL
		                        SELECT
                                    'OpenQuotes' AS transactionType, 
	                                COUNT(PatientQuotes.PatientQuoteId) AS RecordsCount 
                                FROM PatientQuotes
                                LEFT JOIN ServiceFacilities ON(PatientQuotes.IncomeFacilityId = ServiceFacilities.ServiceFacilityId)
                                LEFT JOIN Providers ON(Providers.ProviderId = PatientQuotes.ProviderId) 
                                WHERE
	                                PatientQuotes.PatientId = ?patientId  
                                    AND PatientQuotes.Quotetype IN(0, 1, 2) 
	                                AND PatientQuotes.QuoteActive = 1  
	                                AND (DATE(PatientQuotes.QuoteExpires) >= CURDATE() OR IFNULL(YEAR(PatientQuotes.QuoteExpires), 1900) = 1900)
                                    AND PatientQuotes.QuoteDate BETWEEN ?startDate AND ?endDate
                                    AND PatientQuotes.DeletedUserId = 0
	                                {(serviceFacilityIds != null && serviceFacilityIds.Count > 0 ? "AND ServiceFacilities.ServiceFacilityId IN (??serviceFacilitiesIds)" : "")}
	                                {(providerIds != null && providerIds.Count > 0 ? "AND Providers.ProviderId IN (??providerIds)" : "")}
	                                {(searchInt > 0 ? "AND PatientQuotes.PatientQuoteId = ?search" : !string.IsNullOrEmpty(search) ? "AND Providers.Provider LIKE ?search" : "")}
	                        UNION ALL
                                SELECT
                                    'InvoicesPaid' AS transactionType, 
			                        COUNT(PatientBills.PatientBillId) AS RecordsCount 
		                        FROM PatientBills
		                        LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientBills.IncomeFacilityId) 
		                        LEFT JOIN Providers ON(Providers.ProviderId = PatientBills.ProviderId) 
		                        WHERE
			                        PatientBills.PatientId = ?patientId
                                    AND PatientBills.InvoiceType IN(0, 1, 2)
			                        AND PatientBills.DeletedUserId = 0 
			                        AND PatientBills.BillDate BETWEEN ?startDate AND ?endDate
                                    AND PatientBills.BalanceDue <= 0
                                    AND PatientBills.Voided = 0
                                    {(serviceFacilityIds != null && serviceFacilityIds.Count > 0 ? "AND ServiceFacilities.ServiceFacilityId IN (??serviceFacilitiesIds)" : "")}
                                    {(providerIds != null && providerIds.Count > 0 ? "AND Providers.ProviderId IN (??providerIds)" : "")}
                                    {(searchInt > 0 ? "AND PatientBills.PatientBillId = ?search" : !string.IsNullOrEmpty(search) ? "AND Providers.Provider LIKE ?search" : "")}
	                        UNION ALL
		                        SELECT
                                    'ConvertedQuotes' AS transactionType, 
	                                COUNT(DISTINCT PatientQuotes.PatientQuoteId) AS RecordsCount 
                                FROM PatientQuotes
                                LEFT JOIN ServiceFacilities ON(PatientQuotes.IncomeFacilityId = ServiceFacilities.ServiceFacilityId)
                                LEFT JOIN Providers ON(Providers.ProviderId = PatientQuotes.ProviderId) 
                                INNER JOIN PatientBills ON(PatientBills.PatientQuoteId = PatientQuotes.PatientQuoteId)
                                WHERE
	                                PatientQuotes.PatientId = ?patientId  
                                    AND PatientQuotes.Quotetype IN(0, 1, 2) 
                                    AND PatientQuotes.QuoteDate BETWEEN ?startDate AND ?endDate
                                    AND PatientQuotes.DeletedUserId = 0
	                                {(serviceFacilityIds != null && serviceFacilityIds.Count > 0 ? "AND ServiceFacilities.ServiceFacilityId IN (??serviceFacilitiesIds)" : "")}
	                                {(providerIds != null && providerIds.Count > 0 ? "AND Providers.ProviderId IN (??providerIds)" : "")}
	                                {(searchInt > 0 ? "AND PatientQuotes.PatientQuoteId = ?search" : !string.IsNullOrEmpty(search) ? "AND Providers.Provider LIKE ?search" : "")}
                        ) AS Items
                        ";

            // These parameters serve the count query and, through copies, all four item queries.
            // ?search carries the raw text for an Id match and wraps it in % for the LIKE form.
            // Both id lists are bound under their double-question-mark names even when null or
            // empty; in that case the IN clauses that use them are left out of the SQL.
            var parameters = new Dictionary<string, object>() {
                { "?patientId", patientId },
                { "?search", searchInt > 0 ? search : "%" + search + "%" },
                { "?startDate", startDate.Value },
                { "?endDate", endDate.Value },
                { "??serviceFacilitiesIds", serviceFacilityIds },
                { "??providerIds", providerIds },
            };

            // The count query unions four aggregates, one per category, each tagged in
            // transactionType. COUNT without GROUP BY returns a row even when it is zero, so a
            // normal result has four rows. ConvertedQuotes uses COUNT DISTINCT because the inner
            // join repeats a quote once for every PatientBills row that references it.
            DataTable results = Client.GetDataTable(sql, parameters);
            // With a null or empty result the four counts keep whatever the response constructor
            // set. Rows are matched by their tag, not their position, so row order does not
            // matter.
            if (results != null && results.Rows.Count > 0)
            {
                foreach (DataRow row in results.Rows)
                {
                    if (Convert.ToString(row["transactionType"]) == "InvoicesWithBalanceDue")
                    {
                        // Convert.ToInt32 narrows the COUNT value; for the single patient filtered
                        // here, the value would have to exceed int range to throw.
                        response.InvoicesWithBalanceDueCount = Convert.ToInt32(row["RecordsCount"]);
                    }
                    if (Convert.ToString(row["transactionType"]) == "OpenQuotes")
                    {
                        response.OpenQuotesCount = Convert.ToInt32(row["RecordsCount"]);
                    }
                    if (Convert.ToString(row["transactionType"]) == "InvoicesPaid")
                    {
                        response.InvoicesPaidCount = Convert.ToInt32(row["RecordsCount"]);
                    }
                    if (Convert.ToString(row["transactionType"]) == "ConvertedQuotes")
                    {
                        response.ConvertedQuotesCount = Convert.ToInt32(row["RecordsCount"]);
                    }
                }
            }

            // Holds one table per requested category. The name passed with each table is what the
            // final loop compares against dt.TableName to decide which response list gets its
            // rows.
            DataSet ds = new DataSet();

            // get the items for each transaction
            // invoices with balance due
            var invoicesWithBalanceDue = transactionTypes.Find(l => l.TransactionType == "InvoicesWithBalanceDue");
            // Find returns only the first entry with this TransactionType, so duplicate entries in
            // the request are ignored; the same holds for the other three categories.
            if (invoicesWithBalanceDue != null)
            {
                // Uses the same conditions as the InvoicesWithBalanceDue count. Its columns match
                // the other three item queries so one loop can read them all: IFNULL turns a
                // provider or facility missing from the LEFT JOINs into 0 or '', and Active and
                // Expires are NULL because bills have neither. LIMIT takes an offset, then a row
                // count.
                string sql2 = @"SELECT 
			                        'InvoicesWithBalanceDue' AS ItemType, 
			                        PatientBills.PatientBillId AS Id,
			                        PatientBills.BillDate AS Date, 
			                        PatientBills.BillName AS Name, 
                                    IFNULL(Providers.providerid, 0) AS ProviderId, 
			                        IFNULL(Providers.Provider, '') AS ProviderName,
                                    IFNULL(servicefacilities.servicefacilityid, 0) AS ServiceFacilityId,
			                        IFNULL(ServiceFacilities.Name, '') AS ServiceFacilityName, 
			                        IFNULL(servicefacilities.LocationCode, '') AS ServiceFacilityCode, 
			                        PatientBills.BalanceDue,
                                    NULL AS Active,
                                    NULL AS Expires
		                        FROM PatientBills
		                        LEFT JOIN ServiceFacilities ON ServiceFacilities.ServiceFacilityId=PatientBills.IncomeFacilityId 
		                        LEFT JOIN Providers ON Providers.ProviderId=PatientBills.ProviderId 
		                        WHERE 1=1
			                        AND PatientBills.PatientId = ?patientId 
                                    AND PatientBills.InvoiceType IN(0, 1, 2)
			                        AND PatientBills.DeletedUserId = 0
			                        AND PatientBills.BillDate BETWEEN ?startDate AND ?endDate
                                    AND PatientBills.BalanceDue > 0
                                    AND PatientBills.Voided = 0
                                ORDER BY Date DESC
                                LIMIT ?startIndex, ?limit";

                // Each optional filter replaces the "WHERE 1=1" anchor with itself plus one
                // condition, so the anchor survives for the next replacement. The anchor appears
                // once in the query, so each Replace adds exactly one condition. Later
                // replacements land nearer the anchor, which changes nothing because all
                // conditions are joined by AND.
                if (serviceFacilityIds != null && serviceFacilityIds.Count > 0)
                {
                    sql2 = sql2.Replace("WHERE 1=1", "WHERE 1=1 AND ServiceFacilities.ServiceFacilityId IN (??serviceFacilitiesIds)");
                }
                if (providerIds != null && providerIds.Count > 0)
                {
                    sql2 = sql2.Replace("WHERE 1=1", "WHERE 1=1 AND Providers.ProviderId IN (??providerIds)");
                }
                // The Id match and the name match exclude each other, as in the count query, so a
                // category's count and its pages always agree.
                if (searchInt > 0)
                {
                    sql2 = sql2.Replace("WHERE 1=1", "WHERE 1=1 AND PatientBills.PatientBillId = ?search");
                }
                else if (!string.IsNullOrEmpty(search))
                {
                    sql2 = sql2.Replace("WHERE 1=1", "WHERE 1=1 AND Providers.Provider LIKE ?search");
                }

                // Copying keeps the shared dictionary free of paging keys. Reusing it would make
                // Add throw in the next block, because ?startIndex would already exist.
                Dictionary<string, object> parameters2 = new Dictionary<string, object>(parameters);
                // page is a zero-based multiplier: page 2 with limit 25 gives offset 50, so rows
                // 51 to 75 of the date-descending order come back.
                int startIndex = invoicesWithBalanceDue.page * invoicesWithBalanceDue.limit;
                parameters2.Add("?startIndex", startIndex);
                parameters2.Add("?limit", invoicesWithBalanceDue.limit);

                // The table is stored under the category name that the final loop uses to route
                // its rows into response.InvoicesWithBalanceDue.
                ds.AddDataTables(Client.GetDataTable(sql2, parameters2), "InvoicesWithBalanceDue");
            }

            // open quotes
            var openQuotes = transactionTypes.Find(l => l.TransactionType == "OpenQuotes");
            if (openQuotes != null)
            {
                // An open quote is active, not deleted, and either expires today or later or has
                // no usable expiry. A NULL expiry becomes year 1900 through IFNULL and counts as
                // open, and the Expires column reports such placeholder dates as NULL. DATE()
                // drops the time, so a quote expiring later today still passes the CURDATE() test.
                string sql2 = @"SELECT
	                                'OpenQuotes' AS ItemType,
	                                PatientQuotes.PatientQuoteId AS Id,
	                                PatientQuotes.QuoteDate AS Date, 
	                                PatientQuotes.QuoteName AS Name, 
	                                IFNULL(Providers.providerid, 0) AS ProviderId, 
	                                IFNULL(Providers.Provider, '') AS ProviderName, 
                                    IFNULL(servicefacilities.servicefacilityid, 0) AS ServiceFacilityId,
	                                IFNULL(ServiceFacilities.Name, '') AS ServiceFacilityName, 
	                                IFNULL(servicefacilities.LocationCode, '') AS ServiceFacilityCode,
	                                PatientQuotes.BalanceDue,
                                    PatientQuotes.QuoteActive AS Active,
                                    IF(YEAR(IFNULL(PatientQuotes.QuoteExpires, '1900-01-01')) = 1900, NULL, PatientQuotes.QuoteExpires) AS Expires
                                FROM PatientQuotes
                                LEFT JOIN ServiceFacilities ON(PatientQuotes.IncomeFacilityId = ServiceFacilities.ServiceFacilityId)
                                LEFT JOIN Providers ON(Providers.ProviderId = PatientQuotes.ProviderId)
                                WHERE 1=1
	                                AND PatientQuotes.PatientId = ?patientId 
                                    AND PatientQuotes.Quotetype IN (0, 1, 2) 
	                                AND PatientQuotes.QuoteActive = 1  
	                                AND (DATE(PatientQuotes.QuoteExpires) >= CURDATE() OR IFNULL(YEAR(PatientQuotes.QuoteExpires), 1900) = 1900)
                                    AND PatientQuotes.QuoteDate BETWEEN ?startDate AND ?endDate
                                    AND PatientQuotes.DeletedUserId = 0
                                ORDER BY Date DESC
                                LIMIT ?startIndex, ?limit";

                // Filters are added with the same anchor replacement as for invoices with balance
                // due, with the same Id-or-name choice for the search.
                if (serviceFacilityIds != null && serviceFacilityIds.Count > 0)
                {
                    sql2 = sql2.Replace("WHERE 1=1", "WHERE 1=1 AND ServiceFacilities.ServiceFacilityId IN(??serviceFacilitiesIds)");
                }
                if (providerIds != null && providerIds.Count > 0)
                {
                    sql2 = sql2.Replace("WHERE 1=1", "WHERE 1=1 AND Providers.ProviderId IN(??providerIds)");
                }
                if (searchInt > 0)
                {
                    sql2 = sql2.Replace("WHERE 1=1", "WHERE 1=1 AND PatientQuotes.PatientQuoteId = ?search");
                }
                else if (!string.IsNullOrEmpty(search))
                {
                    sql2 = sql2.Replace("WHERE 1=1", "WHERE 1=1 AND Providers.Provider LIKE ?search");
                }

                // Copied for the same reason as above: this block adds its own ?startIndex and
                // ?limit.
                Dictionary<string, object> parameters2 = new Dictionary<string, object>(parameters);
                // For example, page 0 with limit 10 gives offset 0 and the ten newest open quotes.
                int startIndex = openQuotes.page * openQuotes.limit;
                parameters2.Add("?startIndex", startIndex);
                parameters2.Add("?limit", openQuotes.limit);

                ds.AddDataTables(Client.GetDataTable(sql2, parameters2), "OpenQuotes");
            }

            // invoices paid
            var invoicesPaid = transactionTypes.Find(l => l.TransactionType == "InvoicesPaid");
            if (invoicesPaid != null)
            {
                // Paid invoices are the complement of invoices with balance due under the same
                // filters. BalanceDue <= 0 means an invoice with a credit, that is a negative
                // balance, is listed here too.
                string sql2 = @"SELECT
			                        'InvoicesPaid' AS ItemType,
			                        PatientBills.PatientBillId AS Id,
			                        PatientBills.BillDate AS Date, 
			                        PatientBills.BillName AS Name, 
			                        IFNULL(Providers.providerid, 0) AS ProviderId,
			                        IFNULL(Providers.Provider, '') AS ProviderName, 
			                        IFNULL(servicefacilities.servicefacilityid, 0) AS ServiceFacilityId,
			                        IFNULL(ServiceFacilities.Name, '') AS ServiceFacilityName, 
			                        IFNULL(servicefacilities.LocationCode, '') AS ServiceFacilityCode,
			                        PatientBills.BalanceDue,
                                    NULL AS Active,
                                    NULL AS Expires
		                        FROM PatientBills
		                        LEFT JOIN ServiceFacilities ON(ServiceFacilities.ServiceFacilityId = PatientBills.IncomeFacilityId) 
		                        LEFT JOIN Providers ON(Providers.ProviderId = PatientBills.ProviderId) 
		                        WHERE 1=1
			                        AND PatientBills.PatientId = ?patientId
                                    AND PatientBills.InvoiceType IN (0, 1, 2)
			                        AND PatientBills.DeletedUserId = 0 
			                        AND PatientBills.BillDate BETWEEN ?startDate AND ?endDate
                                    AND PatientBills.BalanceDue <= 0
                                    AND PatientBills.Voided = 0
                                ORDER BY Date DESC
                                LIMIT ?startIndex, ?limit";

                if (serviceFacilityIds != null && serviceFacilityIds.Count > 0)
                {
                    sql2 = sql2.Replace("WHERE 1=1", "WHERE 1=1 AND ServiceFacilities.ServiceFacilityId IN (??serviceFacilitiesIds)");
                }
                if (providerIds != null && providerIds.Count > 0)
                {
                    sql2 = sql2.Replace("WHERE 1=1", "WHERE 1=1 AND Providers.ProviderId IN (??providerIds)");
                }
                if (searchInt > 0)
                {
                    sql2 = sql2.Replace("WHERE 1=1", "WHERE 1=1 AND PatientBills.PatientBillId = ?search");
                }
                else if (!string.IsNullOrEmpty(search))
                {
                    sql2 = sql2.Replace("WHERE 1=1", "WHERE 1=1 AND Providers.Provider LIKE ?search");
                }

                Dictionary<string, object> parameters2 = new Dictionary<string, object>(parameters);
                // Same zero-based paging: page 1 with limit 20 returns rows 21 to 40.
                int startIndex = invoicesPaid.page * invoicesPaid.limit;
                parameters2.Add("?startIndex", startIndex);
                parameters2.Add("?limit", invoicesPaid.limit);

                ds.AddDataTables(Client.GetDataTable(sql2, parameters2), "InvoicesPaid");
            }

            // converted quotes
            var convertedQuotes = transactionTypes.Find(l => l.TransactionType == "ConvertedQuotes");
            if (convertedQuotes != null)
            {
                // A converted quote is one that at least one PatientBills row references through
                // the inner join; unlike open quotes, its active flag and expiry are ignored.
                // GROUP BY on the quote Id collapses the repeats that several bills would cause,
                // so a page holds distinct quotes and matches the COUNT DISTINCT above.
                string sql2 = @"SELECT
	                                'ConvertedQuotes' AS ItemType,
	                                PatientQuotes.PatientQuoteId AS Id,
	                                PatientQuotes.QuoteDate AS Date, 
	                                PatientQuotes.QuoteName AS Name, 
	                                IFNULL(Providers.providerid, 0) AS ProviderId, 
	                                IFNULL(Providers.Provider, '') AS ProviderName, 
	                                IFNULL(servicefacilities.servicefacilityid, 0) AS ServiceFacilityId,
	                                IFNULL(ServiceFacilities.Name, '') AS ServiceFacilityName, 
	                                IFNULL(servicefacilities.LocationCode, '') AS ServiceFacilityCode,
	                                PatientQuotes.BalanceDue,
                                    PatientQuotes.QuoteActive AS Active,
                                    IF(YEAR(IFNULL(PatientQuotes.QuoteExpires, '1900-01-01')) = 1900, NULL, PatientQuotes.QuoteExpires) AS Expires
                                FROM PatientQuotes
                                LEFT JOIN ServiceFacilities ON(PatientQuotes.IncomeFacilityId = ServiceFacilities.ServiceFacilityId)
                                LEFT JOIN Providers ON(Providers.ProviderId = PatientQuotes.ProviderId)
                                INNER JOIN PatientBills ON(PatientBills.PatientQuoteId = PatientQuotes.PatientQuoteId)
                                WHERE 1=1
	                                AND PatientQuotes.PatientId = ?patientId 
                                    AND PatientQuotes.Quotetype IN (0, 1, 2) 
                                    AND PatientQuotes.QuoteDate BETWEEN ?startDate AND ?endDate
                                    AND PatientQuotes.DeletedUserId = 0
                                GROUP BY PatientQuotes.PatientQuoteId
                                ORDER BY Date DESC
                                LIMIT ?startIndex, ?limit";

                // Filters are built the same way as in the other three item queries, so a quote is
                // searched by its own Id or by provider name.
                if (serviceFacilityIds != null && serviceFacilityIds.Count > 0)
                {
                    sql2 = sql2.Replace("WHERE 1=1", "WHERE 1=1 AND ServiceFacilities.ServiceFacilityId IN(??serviceFacilitiesIds)");
                }
                if (providerIds != null && providerIds.Count > 0)
                {
                    sql2 = sql2.Replace("WHERE 1=1", "WHERE 1=1 AND Providers.ProviderId IN(??providerIds)");
                }
                if (searchInt > 0)
                {
                    sql2 = sql2.Replace("WHERE 1=1", "WHERE 1=1 AND PatientQuotes.PatientQuoteId = ?search");
                }
                else if (!string.IsNullOrEmpty(search))
                {
                    sql2 = sql2.Replace("WHERE 1=1", "WHERE 1=1 AND Providers.Provider LIKE ?search");
                }

                Dictionary<string, object> parameters2 = new Dictionary<string, object>(parameters);
                // Same zero-based paging as the other categories, using this entry's own page and
                // limit.
                int startIndex = convertedQuotes.page * convertedQuotes.limit;
                parameters2.Add("?startIndex", startIndex);
                parameters2.Add("?limit", convertedQuotes.limit);

                ds.AddDataTables(Client.GetDataTable(sql2, parameters2), "ConvertedQuotes");
            }

            // Tables are read in the order they were added: balance due, open quotes, paid,
            // converted. Within each table, rows keep the date-descending order from SQL because
            // records are appended in sequence.
            foreach (DataTable dt in ds.Tables)
            {
                foreach (DataRow row in dt.Rows)
                {
                    var itemType = Convert.ToString(row["ItemType"]);
                    var id = Convert.ToInt32(row["Id"]);
                    // Date is never NULL-checked: it comes from BillDate or QuoteDate, and
                    // Convert.ToDateTime would throw on DBNull.
                    var date = Convert.ToDateTime(row["Date"]);
                    var name = Convert.ToString(row["Name"]);
                    var providerId = Convert.ToInt32(row["ProviderId"]);
                    var providerName = Convert.ToString(row["ProviderName"]);
                    var serviceFacilityId = Convert.ToInt32(row["ServiceFacilityId"]);
                    var serviceFacilityName = Convert.ToString(row["ServiceFacilityName"]);
                    var serviceFacilityCode = Convert.ToString(row["ServiceFacilityCode"]);
                    // "balancedue" differs in case from the BalanceDue column; DataTable lookup
                    // falls back to a case-insensitive match, so the column is still found. The
                    // value is rounded to two decimals, so 19.999 becomes 20.
                    var balanceDue = Math.Round(Convert.ToDouble(row["balancedue"]), 2);
                    // DBNull is tested first because Convert.ToBoolean and Convert.ToDateTime
                    // throw on it. Invoices always give null for both fields; quotes carry
                    // QuoteActive, and Expires is null for quotes with no real expiry date.
                    bool? active = row["Active"] == DBNull.Value ? null : Convert.ToBoolean(row["Active"]);
                    DateTime? expires = row["Expires"] == DBNull.Value ? null : Convert.ToDateTime(row["Expires"]);

                    // create transaction record
                    BillingPatientFinancialHistoryTransactionTypeRecord transactionTypeRecord = new BillingPatientFinancialHistoryTransactionTypeRecord()
                    {
                        ItemType = itemType,
                        Id = id,
                        Date = date,
                        Name = name,
                        ProviderId = providerId,
                        ProviderName = providerName,
                        ServiceFacilityId = serviceFacilityId,
                        ServiceFacilityName = serviceFacilityName,
                        ServiceFacilityCode = serviceFacilityCode,
                        BalanceDue = balanceDue,
                        Active = active,
                        Expires = expires
                    };

                    // add transaction record to appropriate transaction type collection
                    if (dt.TableName == "InvoicesWithBalanceDue")
                    {
                        // The table name decides which list a record joins; the ItemType column
                        // holds the same text but is only copied into the record.
                        response.InvoicesWithBalanceDue.Add(transactionTypeRecord);
                    }
                    else if (dt.TableName == "OpenQuotes")
                    {
                        response.OpenQuotes.Add(transactionTypeRecord);
                    }
                    else if (dt.TableName == "InvoicesPaid")
                    {
                        response.InvoicesPaid.Add(transactionTypeRecord);
                    }
                    else if (dt.TableName == "ConvertedQuotes")
                    {
                        response.ConvertedQuotes.Add(transactionTypeRecord);
                    }
                }
            }

            // The response holds all four counts and, only for requested categories, one page of
            // records each.
            return response;
        }

        /// <summary>
        /// Summary totals for a patient. limitForRecentItemsPurchases caps each of the two purchase
        /// lists separately, so up to twice that many purchase entries can come back in total.
        /// </summary>
        public BillingGetPatientFinancialHistoryTotalsResponse GetPatientFinancialHistoryTotals(string practiceMembershipUserName, string user, int patientId, int limitForRecentItemsPurchases)
        {
            // make sure patient id exists
            if (!Client.Patients.Exists2(patientId))
            {
                // Same existence check as the transaction method, with a different error code.
                throw new BadRequestException("InvalidId", $"Patient Id { patientId } not found");
            }

            BillingGetPatientFinancialHistoryTotalsResponse response = new BillingGetPatientFinancialHistoryTotalsResponse();

            // balance and credit
            DataRow dr = Client.PatientBills.GetPatientBalancesByPatientId(patientId, false, false);
            // PatientSince comes from the earliest bill date, while the two balances come from the
            // row returned by GetPatientBalancesByPatientId.
            response.PatientSince = Client.PatientBills.GetEarliestBillDateByPtientId(patientId);
            // Balances are rounded to two decimals, so 150.456 becomes 150.46. The row must
            // contain both TotalBalance and CreditBalance columns.
            response.BalanceDue = Math.Round(Convert.ToDouble(dr["TotalBalance"]), 2);
            response.CreditBalance = Math.Round(Convert.ToDouble(dr["CreditBalance"]), 2);

            // lifetime
            response.LifetimeSpend = Math.Round(Client.PatientBillPayments.GetPatientLifetimeByPatientId(patientId), 2);

            // recent product items purchased
            DataSet productPurchases = GetLastProductsPurchasedByPatientId(patientId, limitForRecentItemsPurchases);
            // A null set, a set with no tables, or an empty first table leaves ProductPurchases as
            // it was created. Otherwise each row adds one product with its latest charge date.
            if (productPurchases != null && productPurchases.Tables.Count > 0 && productPurchases.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow row in productPurchases.Tables[0].Rows)
                {
                    response.ProductPurchases.Add(new ProductPurchase()
                    {
                        ProductName = Convert.ToString(row["productname"]),
                        LastPurchased = Convert.ToDateTime(row["LastPurchased"])
                    });
                }
            }

            // recent services/procedures purchased
            DataSet servicesPurchases = GetLastProceduresPurchasedByPatientId(patientId, limitForRecentItemsPurchases);
            // Same handling for procedures, except the name is read from the "name" column that
            // the procedures helper selects.
            if (servicesPurchases != null && servicesPurchases.Tables.Count > 0 && servicesPurchases.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow row in servicesPurchases.Tables[0].Rows)
                {
                    response.ServicePurchases.Add(new ServicePurchase()
                    {
                        ServiceName = Convert.ToString(row["name"]),
                        LastPurchased = Convert.ToDateTime(row["LastPurchased"])
                    });
                }
            }


            // Figures are only read here, never written.
            return response;
        }

        #region Helper Methods

        // return last # 
        private DataSet GetLastProductsPurchasedByPatientId(int patientId, int limit)
        {
            // Returns up to limit distinct product names charged on the patient's bills, each with
            // its latest charge StartDate, newest first. A charge counts only if it is a product
            // charge flagged as a bill, its bill is neither deleted nor voided and has TotalPaid
            // above zero, PatientBillPaymentId is 0, and no trade, refund-trade or forfeit flag is
            // set (NULL counts as unset). A product bought three times yields one row with its
            // most recent date.
            string sql = $@"SELECT p.productname, MAX(pcd.StartDate) as LastPurchased
                                FROM PatientChargeDetail pcd
                                INNER JOIN Products p
                                ON p.productid=pcd.procedureproductid
                                INNER JOIN PatientBills pb
                                ON pcd.patientbillquoteid=pb.patientbillid
                                WHERE pcd.chargetypeid=?chargetypeproduct
                                AND pb.patientID=?patientid
                                AND pb.deleteduserid=0
                                AND pcd.BillQuoteFlag = ?billflag
                                AND pb.voided=0
                                AND pcd.PatientBillPaymentId=0
                                AND IFNULL(pcd.Traded, 0) = 0
                                AND IFNULL(pcd.RefundTrade, 0) = 0
                                AND IFNULL(pcd.Forfeited, 0) = 0
                                AND IFNULL(pcd.ForfeitItem, 0) = 0
                                AND IFNULL(pcd.ForfeitedItem, 0) = 0
                                AND pb.TotalPaid > 0
                                GROUP BY p.productname
                                ORDER BY LastPurchased DESC
                                LIMIT ?limit";

            // The charge type and bill flag are bound as parameters, not written into the SQL.
            // Apart from the joined table, the charge type is the only difference from the
            // procedures helper.
            var parameters = new Dictionary<string, object>() {
                { "?patientid", patientId },
                { "?billflag", BillQuoteFlags.Bill },
                { "?chargetypeproduct", ChargeTypes.Product },
                { "?limit", limit },
            };

            // The caller reads only the first table of the returned set.
            return Client.GetDataSet(sql, parameters);
        }

        // return last #
        private DataSet GetLastProceduresPurchasedByPatientId(int patientId, int limit)
        {
            // Applies the same rules as the product helper but joins Procedures on
            // procedureproductid and filters on the procedure charge type. Grouping by p.name
            // merges procedures that share a name into one row carrying their latest date.
            string sql = $@"SELECT p.name, MAX(pcd.StartDate) as LastPurchased
                                FROM PatientChargeDetail pcd
                                INNER JOIN Procedures p
                                ON p.procedureid=pcd.procedureproductid
                                INNER JOIN PatientBills pb
                                ON pcd.patientbillquoteid=pb.patientbillid
                                WHERE pcd.chargetypeid=?chargetypeprocedure
                                AND pb.patientID=?patientid
                                AND pb.deleteduserid=0
                                AND pcd.BillQuoteFlag = ?billflag
                                AND pb.voided=0
                                AND pcd.PatientBillPaymentId=0
                                AND IFNULL(pcd.Traded, 0) = 0
                                AND IFNULL(pcd.RefundTrade, 0) = 0
                                AND IFNULL(pcd.Forfeited, 0) = 0
                                AND IFNULL(pcd.ForfeitItem, 0) = 0
                                AND IFNULL(pcd.ForfeitedItem, 0) = 0
                                AND pb.TotalPaid > 0
                                GROUP BY p.name
                                ORDER BY LastPurchased DESC
                                LIMIT ?limit";

            // The limit is passed through unchanged, so it sets how many distinct procedure names
            // come back.
            var parameters = new Dictionary<string, object>() {
                { "?patientid", patientId },
                { "?billflag", BillQuoteFlags.Bill },
                { "?chargetypeprocedure", ChargeTypes.Procedure },
                { "?limit", limit },
            };

            // The result's first table holds the name and LastPurchased columns that
            // GetPatientFinancialHistoryTotals reads.
            return Client.GetDataSet(sql, parameters);
        }
        #endregion Helper Methods
    }
}
