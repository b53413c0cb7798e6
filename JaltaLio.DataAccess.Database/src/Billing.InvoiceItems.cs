/*
 * Serves invoice-side billing operations through the shared Client data gateway. It offers a paged
 * catalog search that merges products, services and sales packages into one result, a list of a
 * patient's prepaid items still to be redeemed, user and provider lookups, and the add, edit and
 * remove operations on invoice lines. The catalog search builds one SQL text, narrows it by string
 * replacement on fixed marker clauses, and only then binds the parameters. Each invoice mutation
 * validates or normalizes its arguments, delegates the write to a Client component, and answers
 * with GetInvoiceItemsTotals for the same invoice, so callers get totals read after the change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public partial class Billing : DataAccessObject, IBilling
    {
        #region Private

        /// <summary>
        /// Returns one page of catalog rows that share a single column set (ItemType, Id, Name,
        /// Category, TypeInt, Type, Manufacturer, SKU, Price, ItemsNumber,
        /// AssociatedWithCoverWell), so callers read products, services and packages the same way.
        /// itemType narrows the result to one kind by prefix, and categories narrows it by category
        /// name. locationId and providerId pick the service fee, and startIndex and limit page the
        /// result after it is sorted by Name. itemType and categories must not be null, because
        /// both are dereferenced.
        /// </summary>
        private DataSet GetItemsQuery(String nameFilter, String itemType, List<String> categories, int locationId, int providerId, int startIndex, int limit, Boolean includePrepaidPackages)
        {
            // The WHERE 1=1, 2=2, 3=3 and 4=4 clauses are markers, and each text occurs once, so
            // the Replace calls below append conditions to exactly one branch: the outer result,
            // products, services or packages. Products are kept when not disabled and named like
            // ?Name, minus the product named ?CoverWellName. Services take a positive location fee
            // when one joins, else the procedure's own fee: with no match IFNULL gives 0, 0 <= 0
            // holds, and Proc.FeeToPatient is used. Location fee rows match the given facility or
            // -1, and the given provider or -1.
            String query = @"
                        SELECT * FROM
                        (
                          SELECT
                            'Product' AS ItemType,
                            Prod.ProductId AS Id,
                            Prod.ProductName AS Name,
                            IFNULL(Cat.Name, '') AS Category,
                            -1 AS TypeInt,
                            IFNULL(SystemList.SystemListLabel, '') AS Type,
                            IFNULL(Recipients.RecipientOrganization, '') AS Manufacturer,
                            Prod.BarcodeID AS SKU,
                            Prod.ClientCost AS Price,
                            0 AS ItemsNumber,
                            0 AS AssociatedWithCoverWell
                          FROM Products AS Prod
                          LEFT JOIN ProductCategories AS Cat ON(Cat.ProductCategoryId = Prod.ProductCategoryId)
                          LEFT JOIN SystemList ON(SystemList.SystemListId = Prod.ProductType AND SystemList.SystemListGroupId = 1 /*Product Type*/)
                          LEFT JOIN Recipients ON(Recipients.RecipientId = Prod.ManufacturerId)
                          WHERE 2=2 
                            AND Prod.Disabled = 0 
                            AND Prod.ProductName LIKE ?Name 
                            AND Prod.ProductName != ?CoverWellName
                          UNION ALL
                          SELECT
                            'Service' AS ItemType,
                            Proc.ProcedureId AS Id,
                            Proc.Name AS Name,
                            IFNULL(Cat.Name, '') AS Category,
                            -1 AS TypeInt,
                            '' AS Type,
                            '' AS Manufacturer,
                            '' AS SKU,
                            IF(IFNULL(FeesByLoc.FeeToPatient, 0) <= 0, Proc.FeeToPatient, IFNULL(FeesByLoc.FeeToPatient, 0)) AS Price,
                            0 AS ItemsNumber,
                            0 AS AssociatedWithCoverWell
                          FROM Procedures AS Proc
                          LEFT JOIN ProcedureCategories AS Cat ON(Cat.ProcedureCategoryId = Proc.ProcedureCategoryId)
                          LEFT JOIN
                          (
                            SELECT ProcfeelocID, ProcedureID, ProviderID, ServiceFacilityID, FeeToPatient 
                            FROM ProcedureFeesByLocation 
                            WHERE FeeToPatient > 0 
                                AND (ServiceFacilityId = ?ServiceFacilityId OR ServiceFacilityId = -1) 
                                AND (ProviderId = ?ProviderId OR ProviderId = -1) 
                            ORDER BY ProcedureID, ProviderID DESC, ServiceFacilityID DESC
                          ) AS FeesByLoc ON(FeesByLoc.ProcedureId = Proc.ProcedureId)
                          WHERE 3=3 
                            AND Proc.Disabled = 0 
                            AND Proc.Name LIKE ?Name 
                          GROUP BY Proc.ProcedureId
                          UNION ALL
                          SELECT
                            'Package' AS ItemType,
                            SalesPackages.SalesPackageId AS Id,
                            SalesPackages.SalesPackageName AS Name,
                            '' AS Category,
                            IFNULL(GROUP_CONCAT(DISTINCT SalesPackagesTypes.type SEPARATOR ','), -1) AS TypeInt,
                            IFNULL(GROUP_CONCAT(DISTINCT ELT(FIELD(SalesPackagesTypes.type, 0, 1, 2, 6),'Immediate Sale','Prepaid Packages', 'Surgery', 'Membership')), '') AS Type,
                            '' AS Manufacturer,
                            '' AS SKU,
                            SalesPackages.TotalCost AS Price,
                            COUNT(DISTINCT SalesPackageDetails.SalesPackageDetailId) AS ItemsNumber,
                            0 AS AssociatedWithCoverWell
                          FROM SalesPackages
                            INNER JOIN SalesPackageDetails ON SalesPackages.SalesPackageId = SalesPackageDetails.SalesPackageId
                            INNER JOIN SalesPackagesTypes ON SalesPackages.SalesPackageId = SalesPackagesTypes.SalesPackagesId
                            WHERE 4=4
                            AND SalesPackages.Disabled = 0
                            AND (SalesPackages.StartDate IS NULL OR SalesPackages.StartDate <= CURRENT_DATE)
                            AND (SalesPackages.EndDate IS NULL OR SalesPackages.EndDate >= CURRENT_DATE)
                            AND SalesPackages.SalesPackageName LIKE ?Name
                            GROUP BY SalesPackageDetails.SalesPackageId
                            HAVING TypeInt IN('0', '1', '0,1')
                        ) AS Items
                        WHERE 1=1 
                        ORDER BY Name 
                        LIMIT ?StartIndex, ?Limit
                        ";

            // From this client version on, products and services report their own
            // AssociatedWithCoverWell value instead of a constant 0. The package ItemsNumber here
            // counts distinct detail rows. Any edit to the anchors or the HAVING text must
            // be made in both query strings.
            if (Client.Versions.IsVersionOrMajor("222.1"))
            {
                // Packages come only from rows with at least one detail and one type row, because
                // both joins are inner. COUNT(DISTINCT) keeps ItemsNumber equal to the detail
                // count even though the type join repeats each detail. TypeInt is the comma-joined
                // distinct type values, so a package of types 0 and 1 yields text such as '0,1',
                // and the HAVING clause keeps only the listed texts. A package also needs a date
                // window containing today, where a NULL start or end leaves that side open.
                query = @"
                        SELECT * FROM
                        (
                          SELECT
                            'Product' AS ItemType,
                            Prod.ProductId AS Id,
                            Prod.ProductName AS Name,
                            IFNULL(Cat.Name, '') AS Category,
                            -1 AS TypeInt,
                            IFNULL(SystemList.SystemListLabel, '') AS Type,
                            IFNULL(Recipients.RecipientOrganization, '') AS Manufacturer,
                            Prod.BarcodeID AS SKU,
                            Prod.ClientCost AS Price,
                            0 AS ItemsNumber,
                            Prod.AssociatedWithCoverWell
                          FROM Products AS Prod
                          LEFT JOIN ProductCategories AS Cat ON(Cat.ProductCategoryId = Prod.ProductCategoryId)
                          LEFT JOIN SystemList ON(SystemList.SystemListId = Prod.ProductType AND SystemList.SystemListGroupId = 1 /*Product Type*/)
                          LEFT JOIN Recipients ON(Recipients.RecipientId = Prod.ManufacturerId)
                          WHERE 2=2 
                            AND Prod.Disabled = 0 
                            AND Prod.ProductName LIKE ?Name 
                            AND Prod.ProductName != ?CoverWellName
                          UNION ALL
                          SELECT
                            'Service' AS ItemType,
                            Proc.ProcedureId AS Id,
                            Proc.Name AS Name,
                            IFNULL(Cat.Name, '') AS Category,
                            -1 AS TypeInt,
                            '' AS Type,
                            '' AS Manufacturer,
                            '' AS SKU,
                            IF(IFNULL(FeesByLoc.FeeToPatient, 0) <= 0, Proc.FeeToPatient, IFNULL(FeesByLoc.FeeToPatient, 0)) AS Price,
                            0 AS ItemsNumber,
                            Proc.AssociatedWithCoverWell
                          FROM Procedures AS Proc
                          LEFT JOIN ProcedureCategories AS Cat ON(Cat.ProcedureCategoryId = Proc.ProcedureCategoryId)
                          LEFT JOIN
                          (
                            SELECT ProcfeelocID, ProcedureID, ProviderID, ServiceFacilityID, FeeToPatient 
                            FROM ProcedureFeesByLocation 
                            WHERE FeeToPatient > 0 
                                AND (ServiceFacilityId = ?ServiceFacilityId OR ServiceFacilityId = -1) 
                                AND (ProviderId = ?ProviderId OR ProviderId = -1) 
                            ORDER BY ProcedureID, ProviderID DESC, ServiceFacilityID DESC
                          ) AS FeesByLoc ON(FeesByLoc.ProcedureId = Proc.ProcedureId)
                          WHERE 3=3 
                            AND Proc.Disabled = 0 
                            AND Proc.Name LIKE ?Name 
                          GROUP BY Proc.ProcedureId
                          UNION ALL
                          SELECT
                            'Package' AS ItemType,
                            SalesPackages.SalesPackageId AS Id,
                            SalesPackages.SalesPackageName AS Name,
                            '' AS Category,
                            IFNULL(GROUP_CONCAT(DISTINCT SalesPackagesTypes.type SEPARATOR ','), -1) AS TypeInt,
                            IFNULL(GROUP_CONCAT(DISTINCT ELT(FIELD(SalesPackagesTypes.type, 0, 1, 2, 6),'Immediate Sale','Prepaid Packages', 'Surgery', 'Membership')), '') AS Type,
                            '' AS Manufacturer,
                            '' AS SKU,
                            SalesPackages.TotalCost AS Price,
                            COUNT(DISTINCT SalesPackageDetails.SalesPackageDetailId) AS ItemsNumber,
                            0 AS AssociatedWithCoverWell
                          FROM SalesPackages
                            INNER JOIN SalesPackageDetails ON SalesPackages.SalesPackageId = SalesPackageDetails.SalesPackageId
                            INNER JOIN SalesPackagesTypes ON SalesPackages.SalesPackageId = SalesPackagesTypes.SalesPackagesId
                            WHERE 4=4
                            AND SalesPackages.Disabled = 0
                            AND (SalesPackages.StartDate IS NULL OR SalesPackages.StartDate <= CURRENT_DATE)
                            AND (SalesPackages.EndDate IS NULL OR SalesPackages.EndDate >= CURRENT_DATE)
                            AND SalesPackages.SalesPackageName LIKE ?Name
                            GROUP BY SalesPackageDetails.SalesPackageId
                            HAVING TypeInt IN('0', '1', '0,1')
                        ) AS Items
                        WHERE 1=1 
                        ORDER BY Name 
                        LIMIT ?StartIndex, ?Limit
                        ";
            }

            // Each check lowercases the value and tests its prefix, so 'Products' or 'SERVICE'
            // both match. A value matching none of the three, such as an empty string, leaves the
            // outer filter off, and all three kinds are returned.
            if (itemType.ToLower().StartsWith("product"))
            {
                query = query.Replace("WHERE 1=1", "WHERE 1=1 AND ItemType = 'Product'");
            }
            if (itemType.ToLower().StartsWith("service"))
            {
                query = query.Replace("WHERE 1=1", "WHERE 1=1 AND ItemType = 'Service'");
            }
            if (itemType.ToLower().StartsWith("package"))
            {
                query = query.Replace("WHERE 1=1", "WHERE 1=1 AND ItemType = 'Package'");
            }
            // With prepaid packages excluded, only packages whose type text is exactly '0' remain,
            // so a package typed '0,1' is dropped as well. This Replace has an effect only if the
            // HAVING text in the chosen query matches character for character.
            if (!includePrepaidPackages)
            {
                query = query.Replace("HAVING TypeInt IN('0', '1', '0,1')", "HAVING TypeInt IN('0')");
            }
            // The name filter is wrapped in % on both sides, so an empty or null nameFilter
            // becomes '%%' and matches every name; a % or _ inside the filter still acts as a LIKE
            // wildcard. ?StartIndex is the row offset and ?Limit the row count: startIndex 20 with
            // limit 10 returns rows 21 to 30 of the Name-sorted result.
            Dictionary<String, Object> sqlParams = new Dictionary<String, Object>
            {
                { "?Name", "%" + nameFilter + "%" },
                { "?ServiceFacilityId", locationId },
                { "?ProviderId", providerId },
                { "?StartIndex", startIndex },
                { "?Limit", limit },
                { "?CoverWellName", "CoverWell by InjectSure Protection" }
            };

            // An empty category list adds no category condition at all, so every category passes
            // rather than none.
            if (categories.Count > 0)
            {
                // Products and services test their own category. IFNULL turns an uncategorized
                // item into '', so such an item passes only if '' is in the list.
                query = query.Replace("WHERE 2=2", "WHERE 2=2 AND IFNULL(Cat.Name, '') IN(??Categories)");
                query = query.Replace("WHERE 3=3", "WHERE 3=3 AND IFNULL(Cat.Name, '') IN(??Categories)");

                // Packages have no category of their own, so this subquery keeps a package when at
                // least one of its procedure or product details belongs to a listed category. The
                // charge type parameters make each detail join only the table its ChargeTypeId
                // names, so a procedure id is never looked up as a product id.
                String query2 = @"SalesPackages.SalesPackageId IN(
                        SELECT sp.SalesPackageId
                        FROM SalesPackages AS sp
                        INNER JOIN SalesPackageDetails AS spd ON(spd.SalesPackageId = sp.SalesPackageId)
                        LEFT JOIN Procedures ON(Procedures.ProcedureId = spd.ProcedureProductId AND spd.ChargeTypeId = ?ChargeTypeProcedure)
                        LEFT JOIN ProcedureCategories ON(ProcedureCategories.ProcedureCategoryId = Procedures.ProcedureCategoryId)
                        LEFT JOIN Products ON(Products.ProductId = spd.Procedureproductid AND spd.ChargeTypeId = ?ChargeTypeProduct)
                        LEFT JOIN ProductCategories ON(ProductCategories.ProductCategoryId = Products.ProductCategoryId)
                        WHERE spd.ChargeTypeId IN(?ChargeTypeProcedure, ?ChargeTypeProduct)
	                        AND(IFNULL(ProcedureCategories.Name, '') IN(??Categories) OR IFNULL(ProductCategories.Name, '') IN(??Categories))
                        GROUP BY sp.SalesPackageId
                    )";
                // The subquery is wrapped in parentheses and joined with AND, so it adds to the
                // existing package conditions instead of replacing them.
                query = query.Replace("WHERE 4=4", "WHERE 4=4 AND (" + query2 + ")");

                // These parameters are added only in this branch, because only the category text
                // refers to them.
                sqlParams.Add("??Categories", categories);
                sqlParams.Add("?ChargeTypeProcedure", ChargeTypes.Procedure);
                sqlParams.Add("?ChargeTypeProduct", ChargeTypes.Product);
            }

            return Client.GetDataSet(query, sqlParams, 30);
        }

        #endregion

        /// <summary>
        /// Builds the list of a patient's prepaid items that are not yet fully redeemed, merging
        /// two result tables into one list sorted by description. An unknown patient throws
        /// BadRequestException with code InvalidId before any item data is read.
        /// </summary>
        public BillingPatientPrepaidItemsResponse GetPatientPrepaidItems(BillingGetPatientPrepaidItemsRequest request)
        {
            if (!Client.Patients.Exists2(request.PatientId))
            {
                throw new BadRequestException("InvalidId", String.Format("Patient Id {0} not found", request.PatientId));
            }

            BillingPatientPrepaidItemsResponse response = new BillingPatientPrepaidItemsResponse();

            // Only the tables named Table1 and Table2 are read. Looking up a missing table name
            // returns null, and the checks below skip that table.
            DataSet unreceived = Client.PatientBills.GetUnreceivedItemsWithFilter(request.PatientId, request.InvoiceId, request.ItemType, request.Categories, 0, request.Name, true, true);
            if (unreceived != null && unreceived.Tables.Count > 0)
            {
                // Table1 rows are not tied to a particular invoice line, so InvoiceItemId and
                // InvoiceId stay 0. Remaining comes from TotalRemaining, and
                // PartiallyRedeemEnabled is set true.
                if (unreceived.Tables["Table1"] != null && unreceived.Tables["Table1"].Rows.Count > 0)
                {
                    foreach (DataRow row in unreceived.Tables["Table1"].Rows)
                    {
                        int chargeTypeId = Convert.ToInt32(row["ChargeTypeId"]);
                        String description = Convert.ToString(row["Description"]);
                        BillingPatientPrepaidItem item = new BillingPatientPrepaidItem
                        {
                            InvoiceItemId = 0,
                            ItemType = GetInvoiceItemChargeType(chargeTypeId, description),
                            ItemId = Convert.ToInt32(row["procedureproductid"]),
                            Description = description,
                            Purchased = Math.Round(Convert.ToDouble(row["purchased"]), 2),
                            Remaining = Math.Round(Convert.ToDouble(row["TotalRemaining"]), 2),
                            InvoiceId = 0,
                            PartiallyRedeemEnabled = true
                        };
                        response.PatientPrepaidItems.Add(item);
                    }
                }
                // Each Table2 row points at a specific charge detail and invoice, and those ids
                // are carried over. Remaining comes from Quantity, and PartiallyRedeemEnabled is
                // set false.
                if (unreceived.Tables["Table2"] != null && unreceived.Tables["Table2"].Rows.Count > 0)
                {
                    foreach (DataRow row in unreceived.Tables["Table2"].Rows)
                    {
                        int chargeTypeId = Convert.ToInt32(row["ChargeTypeId"]);
                        String description = Convert.ToString(row["Description"]);
                        BillingPatientPrepaidItem item = new BillingPatientPrepaidItem
                        {
                            InvoiceItemId = Convert.ToInt32(row["Patientchargedetailid"]),
                            ItemType = GetInvoiceItemChargeType(chargeTypeId, description),
                            ItemId = Convert.ToInt32(row["procedureproductid"]),
                            Description = description,
                            Purchased = Math.Round(Convert.ToDouble(row["purchased"]), 2),
                            Remaining = Math.Round(Convert.ToDouble(row["Quantity"]), 2),
                            InvoiceId = Convert.ToInt32(row["Patientbillquoteid"]),
                            PartiallyRedeemEnabled = false
                        };
                        response.PatientPrepaidItems.Add(item);
                    }
                }
            }

            // The sort runs over both sources together, so Table1 and Table2 items interleave by
            // description. OrderBy is stable, so items with equal descriptions keep Table1 entries
            // before Table2 entries.
            response.PatientPrepaidItems = response.PatientPrepaidItems.OrderBy(i => i.Description).ToList();

            return response;
        }

        /// <summary>
        /// Returns two separate lists: income users, each tied to a ProviderId, and all users that
        /// are not disabled. Each list is assigned only when its query returns at least one row;
        /// otherwise it keeps whatever the response object was created with.
        /// </summary>
        public BillingUsersResponse GetUsers(string practiceMembershipUserName)
        {
            BillingUsersResponse response = new BillingUsersResponse();

            DataSet incomeUsers = Client.Providers.GetIncomeUsers();
            if (incomeUsers != null && incomeUsers.Tables.Count > 0 && incomeUsers.Tables[0].Rows.Count > 0)
            {
                response.IncomeUsers = incomeUsers.Tables[0].Rows.Cast<DataRow>().Select(r => new BillingIncomeUser
                {
                    UserId = Convert.ToInt32(r["UserId"]),
                    Provider = Convert.ToString(r["Provider"]),
                    ProviderId = Convert.ToInt32(r["ProviderId"]),
                    FirstName = Convert.ToString(r["FirstName"]),
                    LastName = Convert.ToString(r["LastName"])
                }).ToList();
            }

            DataSet users = Client.Users.GetNotDisabled();
            if (users != null && users.Tables.Count > 0 && users.Tables[0].Rows.Count > 0)
            {
                response.Users = users.Tables[0].Rows.Cast<DataRow>().Select(r => new BillingUser
                {
                    Id = Convert.ToInt32(r["UserId"]),
                    Name = Convert.ToString(r["Name"]),
                    FirstName = Convert.ToString(r["FirstName"]),
                    LastName = Convert.ToString(r["LastName"])
                }).ToList();
            }

            return response;
        }

        /// <summary>
        /// Maps each non-disabled provider row to a BillingProvider, including its linked UserId.
        /// With no rows the Providers list is left as constructed, and a DBNull ProviderId or
        /// UserId makes Convert.ToInt32 throw.
        /// </summary>
        public BillingProvidersResponse GetProviders(string practiceMembershipUserName)
        {
            BillingProvidersResponse response = new BillingProvidersResponse();

            DataSet providers = Client.Providers.GetNotDisabled();
            if (providers != null && providers.Tables.Count > 0 && providers.Tables[0].Rows.Count > 0)
            {
                response.Providers = providers.Tables[0].Rows.Cast<DataRow>().Select(r => new BillingProvider
                {
                    Id = Convert.ToInt32(r["ProviderId"]),
                    Provider = Convert.ToString(r["Provider"]),
                    FirstName = Convert.ToString(r["FirstName"]),
                    LastName = Convert.ToString(r["LastName"]),
                    UserId = Convert.ToInt32(r["UserId"])
                }).ToList();
            }

            return response;
        }
        
        /// <summary>
        /// Adds a product line to the invoice and returns the recomputed totals. Optional arguments
        /// are normalized because the insert takes plain values: a missing or pre-1900 end date
        /// becomes 1 January 1900, and a missing or negative income user, facility or seller id
        /// becomes 0.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse AddInvoiceProduct(string practiceMembershipUserName, string user, int invoiceId, int productId, DateTime startDate, DateTime? endDate, double quantity, double price, int? incomeUserId, int? incomeFacilityId, int? sellerUserId)
        {
            // DateTime.MinValue, whose year is 1, is replaced the same way as null.
            if (endDate == null || endDate.Value.Year < 1900)
            {
                endDate = new DateTime(1900, 1, 1);
            }
            if (incomeUserId == null || incomeUserId < 0)
            {
                incomeUserId = 0;
            }
            if (incomeFacilityId == null || incomeFacilityId < 0)
            {
                incomeFacilityId = 0;
            }
            if (sellerUserId == null || sellerUserId < 0)
            {
                sellerUserId = 0;
            }

            // The insert runs before the totals are read, so the returned totals already include
            // the new line.
            Client.PatientChargeDetail.InsertInvoiceProduct(invoiceId, productId, startDate, endDate.Value, quantity, price, incomeUserId.Value, incomeFacilityId.Value, sellerUserId.Value, false, "", "", true);
            return GetInvoiceItemsTotals(invoiceId);
        }

        /// <summary>
        /// Adds a service line with the same end date and id normalization as AddInvoiceProduct.
        /// hoursEach is passed to the procedure insert unchanged.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse AddInvoiceService(string practiceMembershipUserName, string user, int invoiceId, int serviceId, DateTime startDate, DateTime? endDate, double quantity, double hoursEach, double price, int? incomeUserId, int? incomeFacilityId, int? sellerUserId)
        {
            if (endDate == null || endDate.Value.Year < 1900)
            {
                endDate = new DateTime(1900, 1, 1);
            }
            if (incomeUserId == null || incomeUserId < 0)
            {
                incomeUserId = 0;
            }
            if (incomeFacilityId == null || incomeFacilityId < 0)
            {
                incomeFacilityId = 0;
            }
            if (sellerUserId == null || sellerUserId < 0)
            {
                sellerUserId = 0;
            }

            Client.PatientChargeDetail.InsertInvoiceProcedure(invoiceId, serviceId, startDate, endDate.Value, quantity, hoursEach, price, incomeUserId.Value, incomeFacilityId.Value, sellerUserId.Value, false, "", "", true);
            return GetInvoiceItemsTotals(invoiceId);
        }

        /// <summary>
        /// Adds a sales package to an existing invoice, dated with the invoice's BillDate rather
        /// than today. The invoice must exist, then the package, and a package whose type list
        /// contains 1 is refused when the invoice's InvoiceType is 0. Each failure throws a plain
        /// Exception before anything is written.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse AddInvoicePackage(string practiceMembershipUserName, string user, int invoiceId, int packageId, List<BillingInvoiceItemsPackage> itemsList)
        {
            DataRow invoice = Client.PatientBills.GetById(invoiceId);
            if (invoice == null)
            {
                throw new Exception("Invoice not found");
            }
            // BillDate is read before the package checks, so a DBNull or non-date BillDate fails
            // with a conversion exception even when the package is valid.
            DateTime invoiceDate = Convert.ToDateTime(invoice["BillDate"]);

            if (!Client.SalesPackages.ExistsById(packageId))
            {
                throw new Exception("Package not found");
            }
            // Contains tests membership, so a package typed both 0 and 1 also counts as isSurgery.
            bool isSurgery = Client.SalesPackagesTypes.GetTypesBySalesPackagesId(packageId).Contains(1);
            int invoiceType = Convert.ToInt32(invoice["InvoiceType"]);
            if (isSurgery && invoiceType == 0)
            {
                throw new Exception("Package type not supported on this invoice type.");
            }

            // itemsList is forwarded unchanged together with the package id and the invoice date.
            Client.PatientBills.AddSalesPackage(invoiceId, invoiceDate, packageId, false, "", "", 1, true, itemsList);
            return GetInvoiceItemsTotals(invoiceId);
        }

        /// <summary>
        /// Sets the service date, seller and provider of each listed package item, then
        /// recalculates the invoice fees. Only the invoice's existence is checked up front. An
        /// empty list skips the loop but still runs the recalculation and returns totals.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse EditInvoicePackage(string practiceMembershipUserName, string user, int invoiceId, List<BillingInvoiceItemsPackage> itemsList)
        {
            if (!Client.PatientBills.ExistsById(invoiceId))
            {
                throw new Exception("Invoice not found");
            }

            foreach (BillingInvoiceItemsPackage item in itemsList)
            {
                Client.PatientChargeDetail.UpdatePackageDateSellerProviderByInvoiceIdSalesPackageId(item.Id, item.ServiceDate, item.SellerId, item.ProviderId);
            }

            // UPDATE FEES (just in case some package date was modified)
            Client.PatientBills.Calculate(invoiceId, true, true, true, true, false, false, false, false, false, true, true, false, "", "");

            return GetInvoiceItemsTotals(invoiceId);
        }

        /// <summary>
        /// Deletes the package group first and then reads the totals. The invoice counts as missing
        /// when the returned invoice Id is 0 or less, so that exception is raised only after the
        /// delete call has run.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse RemoveInvoicePackage(string practiceMembershipUserName, string user, int invoiceId, int packageId, int packageGroupId, string computerName, string computerUserName)
        {
            Client.PatientChargeDetail.DeleteInvoiceSalesPackage(invoiceId, packageId, packageGroupId, false, false, computerName, computerUserName, true);
            
            BillingInvoiceItemsTotalsResponse response = GetInvoiceItemsTotals(invoiceId);
            if (response.Invoice.Id <= 0)
            {
                throw new Exception("Invoice not found");
            }

            return response;
        }

        /// <summary>
        /// Changes the dates and price of an existing fee line. Only the end date is normalized: a
        /// missing or pre-1900 value becomes 1 January 1900.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse EditInvoiceFee(string practiceMembershipUserName, string user, int invoiceId, int id, DateTime startDate, DateTime? endDate, double price)
        {
            if (endDate == null || endDate.Value.Year < 1900)
            {
                endDate = new DateTime(1900, 1, 1);
            }

            Client.PatientChargeDetail.UpdateInvoiceFee(id, invoiceId, startDate, endDate.Value, price, false, "", "");
            return GetInvoiceItemsTotals(invoiceId);
        }

        /// <summary>
        /// Keeps the positional signature by packing its arguments into a
        /// BillingEditInvoiceProductRequest with empty user and computer fields. Both entry points
        /// then share the normalization and update in EditInvoiceProduct2.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse EditInvoiceProduct(string practiceMembershipUserName, string user, int invoiceId, int id, DateTime startDate, DateTime? endDate, double quantity, double price, int? incomeUserId, int? incomeFacilityId, int? sellerUserId)
        {
            BillingEditInvoiceProductRequest request = new BillingEditInvoiceProductRequest
            {
                RequestPracticeMembershipUserName = "",
                RequestUser = "",

                InvoiceId = invoiceId,
                Id = id,
                StartDate = startDate,
                EndDate = endDate,
                Quantity = quantity,
                Price = price,
                IncomeUserId = incomeUserId,
                IncomeFacilityId = incomeFacilityId,
                SellerUserId = sellerUserId,

                ComputerName = "",
                ComputerUserName = ""
            };

            return EditInvoiceProduct2(request);
        }

        /// <summary>
        /// Normalizes the request's optional fields by writing the defaults back into the request
        /// object itself. It then updates the product line, passing the request's computer name and
        /// user through, and returns the totals read after the update.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse EditInvoiceProduct2(BillingEditInvoiceProductRequest request)
        {
            // The rules match the add methods: a null or pre-1900 end date becomes 1 January 1900,
            // and a null or negative id becomes 0.
            if (request.EndDate == null || request.EndDate.Value.Year < 1900)
            {
                request.EndDate = new DateTime(1900, 1, 1);
            }
            if (request.IncomeUserId == null || request.IncomeUserId < 0)
            {
                request.IncomeUserId = 0;
            }
            if (request.IncomeFacilityId == null || request.IncomeFacilityId < 0)
            {
                request.IncomeFacilityId = 0;
            }
            if (request.SellerUserId == null || request.SellerUserId < 0)
            {
                request.SellerUserId = 0;
            }

            Client.PatientChargeDetail.UpdateInvoiceProduct(request.Id, request.InvoiceId, request.StartDate, request.EndDate.Value, request.Quantity, request.Price, request.IncomeUserId.Value, request.IncomeFacilityId.Value, request.SellerUserId.Value, false, request.ComputerName, request.ComputerUserName);
            return GetInvoiceItemsTotals(request.InvoiceId);
        }

        /// <summary>
        /// Edits a service line with the same normalization as EditInvoiceProduct2, applied to its
        /// own arguments. hoursEach is passed through unchanged.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse EditInvoiceService(string practiceMembershipUserName, string user, int invoiceId, int id, DateTime startDate, DateTime? endDate, double quantity, double hoursEach, double price, int? incomeUserId, int? incomeFacilityId, int? sellerUserId)
        {
            if (endDate == null || endDate.Value.Year < 1900)
            {
                endDate = new DateTime(1900, 1, 1);
            }
            if (incomeUserId == null || incomeUserId < 0)
            {
                incomeUserId = 0;
            }
            if (incomeFacilityId == null || incomeFacilityId < 0)
            {
                incomeFacilityId = 0;
            }
            if (sellerUserId == null || sellerUserId < 0)
            {
                sellerUserId = 0;
            }

            Client.PatientChargeDetail.UpdateInvoiceProcedure(id, invoiceId, startDate, endDate.Value, quantity, hoursEach, price, incomeUserId.Value, incomeFacilityId.Value, sellerUserId.Value, false, true, false, "", "");
            return GetInvoiceItemsTotals(invoiceId);
        }

        /// <summary>
        /// Deletes one invoice line after confirming that it exists, belongs to invoiceId and sits
        /// on a bill, and returns the totals for invoiceId. Each failed check throws a plain
        /// Exception before the delete.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse RemoveInvoiceItem(string practiceMembershipUserName, string user, int invoiceId, int id, string computerName, string computerUserName)
        {
            DataRow chargeRow = Client.PatientChargeDetail.GetPatientBillQuoteIdDataRowById(id);
            if (chargeRow == null)
            {
                throw new Exception("Item not found");
            }
            int chargeInvoiceId = Convert.ToInt32(chargeRow["PatientBillQuoteId"]);
            int chargeInvoiceFlag = Convert.ToInt32(chargeRow["BillQuoteFlag"]);
            // The ownership check runs before the flag check, so a line from another record
            // reports the invoice mismatch even when its flag is also wrong.
            if (invoiceId != chargeInvoiceId)
            {
                throw new Exception("Item does not belong to the invoice");
            }
            // Matching ids are not enough on their own: a line whose PatientBillQuoteId equals
            // invoiceId but whose BillQuoteFlag is not BillQuoteFlags.Bill is still refused.
            if (chargeInvoiceFlag != BillQuoteFlags.Bill)
            {
                throw new Exception("Item does not belong to an invoice");
            }

            // The delete call takes a list of ids, so the single id is wrapped in a one-element
            // list.
            Client.PatientChargeDetail.DeleteInvoiceItems(new List<int> { id }, false, computerName, computerUserName, false, true);
            return GetInvoiceItemsTotals(invoiceId);
        }
    }
}
