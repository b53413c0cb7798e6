/*
 * Reads line items from the PatientChargeDetail table, mostly selected by a bill or quote id
 * together with a BillQuoteFlag value, and returns them as a single row, a scalar, a boolean or a
 * DataSet. Each method builds SQL text with ?-named placeholders and fills a Dictionary whose keys
 * match those placeholders. It then hands both to Client, which runs the statement. Some methods
 * first ask other Client services (PatientBills, PatientInsurance, PatientBillPayments, Versions)
 * for values that change the query's ordering, joins or parameters. Every method except
 * CopyFromQuote only runs SELECT statements. CopyFromQuote copies quote items into an invoice and
 * then copies discounts through the old-to-new id map it builds in its loop.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public partial class PatientChargeDetail: DataAccessObject, IPatientChargeDetail, IDataAccessObject
    {
        /// <summary>
        /// This reports whether any other charge detail row points at this one through
        /// PatientBillPaymentIdDetail. Refund items link back to the sold item through that column.
        /// </summary>
        public bool isPatientChargeDetailTiedToOtherItems(int nPatientChargeDetailId)
        {
            // The result starts as false, so it stays false when no row comes back or when the
            // count is zero.
            bool bResult = false;
            // The count covers every row whose PatientBillPaymentIdDetail equals the given id. If
            // two rows point at item 42, the count is 2, and any count above 0 gives true.
            const string SQL = "SELECT COUNT(PatientChargeDetailId) FROM PatientChargeDetail WHERE PatientBillPaymentIdDetail = ?PatientChargeDetailId";
            // The dictionary key must match the placeholder spelling in the SQL text, including
            // the leading question mark.
            var sqlParameters = new Dictionary<string, object>(1)
            {
                { "?PatientChargeDetailId", nPatientChargeDetailId }
            };
            // GetDataRow is called with two null trailing arguments. The null check below covers
            // the case where no row is returned.
            var dr = Client.GetDataRow(SQL, sqlParameters, null, null);
            if (dr != null)
            {
                try
                {
                    // A value that cannot be converted is swallowed, so the method then returns
                    // false just as it does when no row comes back.
                    if (Convert.ToInt32(dr[0]) > 0)
                        bResult = true;
                }
                catch
                { }
            }
            // Only a readable count above zero sets true, so a true result always means at least
            // one referencing row was counted.
            return bResult;
        }

        public DataRow GetPromotionalDiscountsFieldsById(int nPatientChargeDetailId)
        {
            // These are the fields needed to work out promotional discounts for a single item. The
            // result holds no row when the id is not found.
            const string SQL = "SELECT ChargeTypeId, ProcedureProductId, Quantity, TotalPrice, IncomeFacilityId FROM PatientChargeDetail WHERE patientchargedetailid = ?patientchargedetailid;";
            var sqlParameters = new Dictionary<string, object>(1)
            {
                { "?patientchargedetailid", nPatientChargeDetailId }
            };
            // The row's columns come in the order selected: ChargeTypeId, ProcedureProductId,
            // Quantity, TotalPrice, IncomeFacilityId. Any caller that reads by index depends on
            // that order.
            return Client.GetDataRow(SQL, sqlParameters, null, null);
        }

        public double GetTotalAmountById(int nPatientChargeDetailId)
        {
            // Only the stored TotalAmount of one item is read, with no joins, so discounts and tax
            // are whatever that column already holds.
            const string SQL = "SELECT TotalAmount FROM PatientChargeDetail WHERE patientchargedetailid = ?patientchargedetailid;";
            var sqlParameters = new Dictionary<string, object>(1)
            {
                { "?patientchargedetailid", nPatientChargeDetailId }
            };
            // GetValue<double> converts the single selected column of the first row into the
            // return value.
            return Client.GetValue<double>(SQL, sqlParameters, null, null);
        }
        

        public double GetTotalCostByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            // InternalUse rows are left out of the sum. IFNULL makes a quote with no matching rows
            // return 0 instead of NULL. The left joins add no filtering.
            const string sqlCommand = @"
                SELECT 
                    IFNULL(SUM(PatientChargeDetail.TotalPrice), 0) AS TotalPrice
                FROM PatientChargeDetail
                    LEFT JOIN BillingPrice ON(PatientChargeDetail.ProcCode = BillingPrice.CptHcpcs_code)
                    LEFT JOIN vpatientchargedetailtotalpaid ON(PatientChargeDetail.PatientChargeDetailId = vpatientchargedetailtotalpaid.PatientChargeDetailId)
                WHERE PatientBillQuoteId = ?patientbillid
                    AND BillQuoteFlag = ?billquoteflag
                    AND NOT IFNULL(InternalUse, FALSE);";
            // The quote id is bound under the name ?patientbillid, which is the placeholder the
            // WHERE clause uses for PatientBillQuoteId.
            var sqlParameters = new Dictionary<string, object>(2)
            {
                { "?patientbillid", nPatientBillQuoteId },
                { "?billquoteflag", nBillQuoteFlag }
            };
            // For three rows priced 100, 50 and 30, where the 30 row is marked InternalUse, the
            // sum is 150.
            return Client.GetValue<double>(sqlCommand, sqlParameters, null, null);
        }

        public DataSet GetModifiersByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            // The first selected column is the constant 0, so each row starts with a 0 before the
            // four modifiers, ProcCode and TotalAmount. Positional readers must skip it. The same
            // InternalUse filter as the cost total applies here.
            const string sqlCommandWithoutOrder = @"
                SELECT 0, PatientChargeDetail.Modifier1, PatientChargeDetail.Modifier2,
                    PatientChargeDetail.Modifier3, PatientChargeDetail.Modifier4,
                    PatientChargeDetail.ProcCode, PatientChargeDetail.TotalAmount
                FROM PatientChargeDetail
                    LEFT JOIN BillingPrice ON(PatientChargeDetail.ProcCode = BillingPrice.CptHcpcs_code)
                    LEFT JOIN vpatientchargedetailtotalpaid ON(PatientChargeDetail.PatientChargeDetailId = vpatientchargedetailtotalpaid.PatientChargeDetailId)
                WHERE PatientBillQuoteId = ?patientbillid
                    AND BillQuoteFlag = ?billquoteflag
                    AND NOT IFNULL(InternalUse, FALSE)";
            // The base text has no trailing semicolon, so an ORDER BY clause can be appended to
            // it.
            string sqlCommand = sqlCommandWithoutOrder;
            // Only Expense invoices get an ordering. Choosing it costs an extra query for the
            // invoice type; other types come back in whatever order the database returns.
            if (Client.PatientBills.GetInvoiceTypeById(nPatientBillQuoteId) == InvoiceTypes.Expense)
                sqlCommand += @" ORDER BY totalprice DESC, chargetypeid, PatientChargeDetail.patientchargedetailid";
            var sqlParameters = new Dictionary<string, object>(2)
            {
                { "?patientbillid", nPatientBillQuoteId },
                { "?billquoteflag", nBillQuoteFlag }
            };
            // The same two parameters as the cost total are bound, so both methods select the same
            // set of rows.
            return Client.GetDataSet(sqlCommand, sqlParameters);
        }

        /// <summary>
        /// Returns one display row per item on the bill or quote. The CASE labels procedure and
        /// product rows as 'Service' and 'Product', and other charge types fall back to the
        /// description text. Rows that are refunds (PatientBillPaymentId above 0) or refund trades
        /// have tax removed from TotalAmount, and their TotalPrice is rebuilt from it. With
        /// TotalAmount 110, tax 10 and discount 5, TotalPrice becomes 105 and TotalAmount becomes
        /// 100. All other rows return their stored values unchanged.
        /// </summary>
        public DataSet GetTotalsByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            // IncomeUser comes from a provider picked per invoice type. For InvoiceType 0,
            // procedure and product rows with an IncomeUserId use that user's enabled provider,
            // and other rows use the bill's provider. For types 1, 2 and 6, forfeit rows use the
            // income user's provider only while the original item is unreceived. Received
            // non-membership rows use ReceivedProviderId, and unreceived procedures and products
            // with an income user use that user's provider. Every other case uses the bill's
            // provider. A missing provider id becomes 0, which matches no provider, so IncomeUser
            // is ''.
            const string sqlCommand = @"SELECT Pcd.PatientChargeDetailId, Pcd.ProcedureProductId, 
                            CASE
                                WHEN Pcd.ChargeTypeId = ?ChargeTypeProcedure THEN 'Service'
                                WHEN Pcd.ChargeTypeId = ?ChargeTypeProduct THEN 'Product'
                                ELSE IFNULL(vPatientChargeDetailDescriptions.Description, '')
                            END AS ChargeType,
                            Pcd.salespackageid,
                            Pcd.GroupedSalesPackageId,
                            IFNULL(SlP.salespackagename, '') as SalesPackageName,
                            Pcd.StartDate, Pcd.EndDate,
                            Pcd.Quantity, IFNULL(vPatientChargeDetailDescriptions.Description, '') AS Description, 
                            Pcd.IncomeUserId, IFNULL(providers.provider, '') AS IncomeUser,
                            Pcd.IncomeFacilityId, IFNULL(IncomeFacilities.Name, '') AS IncomeFacility,
                            Pcd.SellerUserId, IFNULL(IF(CONCAT(SellerUsers.FirstName, ' ', SellerUsers.LastName) != ' ', CONCAT(SellerUsers.FirstName, ' ', SellerUsers.LastName), SellerUsers.UserName), '') AS SellerUser,
                            Pcd.PriceEach, 
                            IF(Pcd.PatientBillPaymentId > 0 OR IFNULL(Pcd.RefundTrade, 0) = 1, Pcd.TotalAmount - Pcd.TaxAmount + Pcd.TotalDiscount, Pcd.TotalPrice) AS TotalPrice, 
                            Pcd.TotalDiscount, 
                            IF(Pcd.PatientBillPaymentId > 0 OR IFNULL(Pcd.RefundTrade, 0) = 1, Pcd.TotalAmount - Pcd.TaxAmount, Pcd.TotalAmount) AS TotalAmount, 
                            Pcd.TaxAmount, 
                            Pcd.Tax1, IFNULL(TaxType1.Label, '') AS Tax1Label, IFNULL(TaxType1.Value, 0) AS Tax1Rate, Pcd.TaxAmount1, 
                            Pcd.Tax2, IFNULL(TaxType2.Label, '') AS Tax2Label, IFNULL(TaxType2.Value, 0) AS Tax2Rate, Pcd.TaxAmount2,
                            Pcd.PatientBillPaymentId,IFNULL(pcd.Traded, 0) AS Traded,IFNULL(pcd.RefundTrade, 0) AS RefundTrade, IFNULL(pcd.Forfeited, 0) AS Forfeited,
                            IFNULL(pcd.ForfeitItem, 0) AS ForfeitItem,IFNULL(pcd.ForfeitedItem, 0) AS ForfeitedItem,
                            IF(Pcd.Description = ?CoverwellProduct, 1, 0) AS IsCoverWellProduct,
                            Pcd.Received AS Redeemed,
                            Pcd.ReceivedDate AS RedeemedDate,
                            Pcd.ReceivedProviderId AS RedeemedProviderId,
                            IFNULL(ReceivedProviders.Provider, '') AS RedeemedProvider,
                            IF(Pcd.Received = 1 AND IFNULL(PatientBillsPrepaidItemsDetails.ReceivedPatientChargeDetailId, 0) > 0, 1, 0) AS RedeemedInAnotherInvoice
                        FROM PatientChargeDetail AS Pcd 
                        INNER JOIN PatientBills ON(Pcd.PatientBillQuoteId = PatientBills.PatientBillId)
                        LEFT JOIN salespackages as SlP on (Pcd.salespackageid = SlP.salespackageid)
                        LEFT JOIN vPatientChargeDetailDescriptions ON(Pcd.PatientChargeDetailId = vPatientChargeDetailDescriptions.PatientChargeDetailId)
                        LEFT JOIN PatientChargeDetail AS OriginalPatientChargeDetail ON(OriginalPatientChargeDetail.PatientChargeDetailId = IF(Pcd.ForFeitItem = 1, Pcd.ForFeitItemId, IF(Pcd.ForfeitedItem = 1, Pcd.ForfeitedItemId, 0)))
                        LEFT JOIN Providers AS ProvidersByIncomeUserId ON(ProvidersByIncomeUserId.UserId = Pcd.IncomeUserId AND ProvidersByIncomeUserId.UserId > 0 AND Pcd.IncomeUserId > 0 AND ProvidersByIncomeUserId.Disabled = 0)
                        LEFT JOIN providers ON(providers.ProviderId =
                          IFNULL(
                            CASE
                              WHEN PatientBills.InvoiceType = 0 THEN
                                CASE
                                  WHEN (Pcd.ChargeTypeId = 5 /*Procedure*/ OR Pcd.ChargeTypeId = 6 /*Product*/) AND Pcd.IncomeUserId > 0 THEN ProvidersByIncomeUserId.ProviderId
                                  ELSE PatientBills.ProviderId
                                END
                              WHEN PatientBills.InvoiceType = 1 OR PatientBills.InvoiceType = 2 OR PatientBills.InvoiceType = 6 THEN
                                CASE
                                  WHEN Pcd.ForfeitItem = 1 OR Pcd.ForfeitedItem = 1 THEN IF(OriginalPatientChargeDetail.Received = 0 AND Pcd.IncomeUserId > 0, ProvidersByIncomeUserId.ProviderId, PatientBills.ProviderId)
                                  WHEN Pcd.Received = 1 AND Pcd.ChargeTypeId != 40 /*Membership*/ THEN Pcd.ReceivedProviderId
                                  WHEN Pcd.Received = 0 AND (Pcd.ChargeTypeId = 5 /*Procedure*/ OR Pcd.ChargeTypeId = 6 /*Product*/) AND Pcd.IncomeUserId > 0 THEN ProvidersByIncomeUserId.ProviderId
                                  ELSE PatientBills.ProviderId
                              END
                              ELSE PatientBills.ProviderId
                            END
                          , 0)
                        )
                        LEFT JOIN ServiceFacilities AS IncomeFacilities ON(IncomeFacilities.ServiceFacilityId = Pcd.IncomeFacilityId)
                        LEFT JOIN Users AS SellerUsers ON(SellerUsers.UserId = Pcd.SellerUserId)
                        LEFT JOIN TaxTypes AS TaxType1 ON(TaxType1.TaxTypeId = Pcd.TaxTypeId1) 
                        LEFT JOIN TaxTypes AS TaxType2 ON(TaxType2.TaxTypeId = Pcd.TaxTypeId2) 
                        LEFT JOIN Providers AS ReceivedProviders ON(ReceivedProviders.ProviderId = Pcd.ReceivedProviderId)
                        LEFT JOIN PatientBillsPrepaidItemsDetails ON(PatientBillsPrepaidItemsDetails.ReceivedPatientChargeDetailId = Pcd.PatientChargeDetailId)
                        WHERE Pcd.PatientBillQuoteId = ?PatientBillQuoteId AND Pcd.BillQuoteFlag = ?BillQuoteFlag
                        GROUP BY Pcd.PatientChargeDetailId";
            // The CoverWell description text compared in the query depends on the version check,
            // so the IsCoverWellProduct flag only matches rows whose Description equals the text
            // chosen here.
            var sqlParameters = new Dictionary<string, object>(5)
            {
                { "?PatientBillQuoteId", nPatientBillQuoteId },
                { "?BillQuoteFlag", nBillQuoteFlag },
                { "?ChargeTypeProcedure", ChargeTypes.Procedure },
                { "?ChargeTypeProduct", ChargeTypes.Product },
                { "?CoverwellProduct", Client.Versions.IsVersionOrMajor("222.1") ? "CoverWell by InjectSure Protection" : "CoverWell by InjectSure" }
            };
            // GROUP BY on the item id keeps one row per item even when the prepaid-items join
            // finds several matches. RedeemedInAnotherInvoice is 1 only for a received item that
            // such a join row points at.
            return Client.GetDataSet(sqlCommand, sqlParameters);
        }

        /// <summary>
        /// This overload takes the invoice type from the caller instead of looking it up, which
        /// saves a query. Expense invoices are ordered by highest price first.
        /// </summary>
        public DataSet GetTotalsByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, int nInvoiceType)
        {
            // Unlike the three-argument method, this one returns only the item id, the amount paid
            // so far and the price. A missing paid total becomes 0, so an unpaid 120 item gives
            // totalpaid 0 and TotalPrice 120.
            const string sqlCommandWithoutOrder = @"
                SELECT 
                    PatientChargeDetail.PatientChargeDetailId AS PatientChargeDetailId,
                    IFNULL(vpatientchargedetailtotalpaid.TotalPaid, 0) AS totalpaid,
                    PatientChargeDetail.TotalPrice AS TotalPrice
                FROM PatientChargeDetail
                    LEFT JOIN BillingPrice ON(PatientChargeDetail.ProcCode = BillingPrice.CptHcpcs_code)
                    LEFT JOIN vpatientchargedetailtotalpaid ON(PatientChargeDetail.PatientChargeDetailId = vpatientchargedetailtotalpaid.PatientChargeDetailId)
                WHERE PatientBillQuoteId = ?patientbillid
                    AND BillQuoteFlag = ?billquoteflag
                    AND NOT IFNULL(InternalUse, FALSE)";
            // The base text has no trailing semicolon, which lets the ORDER BY clause be appended.
            string sqlCommand = sqlCommandWithoutOrder;

            // The invoice type comes from the caller here, so passing a wrong value silently
            // changes only the row order and not which rows come back.
            if (nInvoiceType == InvoiceTypes.Expense)
                sqlCommand += @" ORDER BY totalprice DESC, chargetypeid, patientchargedetailid";
            var sqlParameters = new Dictionary<string, object>(2)
            {
                { "?patientbillid", nPatientBillQuoteId },
                { "?billquoteflag", nBillQuoteFlag }
            };
            // The InternalUse rows are left out, just as in the cost total, so the prices here add
            // up to that total.
            return Client.GetDataSet(sqlCommand, sqlParameters);
        }

        public DataSet GetByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, int nInvoiceType)
        {
            // The string is a plain const rather than an interpolated string, so
            // {SharedTablesPrefix} is passed to Client as literal text. The constant 0 and the
            // unaliased paid-total column get names chosen by the database. BillingPrice values
            // default to 0 or '' when an item's ProcCode has no price entry.
            const string sqlCommandWithoutOrder = @"
                SELECT 
                    0, PatientChargeDetail.Modifier1, PatientChargeDetail.Modifier2,
                    PatientChargeDetail.Modifier3, PatientChargeDetail.Modifier4,
                    PatientChargeDetail.ProcCode, PatientChargeDetail.TotalAmount, PatientChargeDetail.Quantity,
                    PatientChargeDetail.DiagCode, 
                    PatientChargeDetail.StartDate, PatientChargeDetail.EndDate, IFNULL(vpatientchargedetailtotalpaid.TotalPaid, 0),
                    PatientChargeDetail.TotalPrice AS TotalPrice,
                    PatientChargeDetail.PatientChargeDetailId AS PatientChargeDetailId,
                    IFNULL(ListPlaceOfServices.Code, '') AS PlaceOfService,
                    PatientChargeDetail.Description,
                    IFNULL(BillingPrice.BillingPriceId, 0) AS BillingPriceId,
                    IFNULL(BillingPrice.NDCCode, '') AS NDCCode,
                    IFNULL(BillingPrice.UnitOfMeasureId, 0) AS UnitOfMeasureId,
                    PatientChargeDetail.ShortDescription
                FROM PatientChargeDetail
                    LEFT JOIN BillingPrice ON(PatientChargeDetail.ProcCode = BillingPrice.CptHcpcs_code)
                    LEFT JOIN vpatientchargedetailtotalpaid ON(PatientChargeDetail.PatientChargeDetailId = vpatientchargedetailtotalpaid.PatientChargeDetailId)
                    LEFT JOIN {SharedTablesPrefix}ListPlaceOfServices ON(PatientChargeDetail.PlaceOfServiceId = ListPlaceOfServices.PlaceOfServiceId)
                WHERE PatientBillQuoteId = ?patientbillid
                    AND BillQuoteFlag = ?billquoteflag
                    AND NOT IFNULL(InternalUse, FALSE)";
            string sqlCommand = sqlCommandWithoutOrder;
            // The ORDER BY is appended after the WHERE clause, so the base text must not end with
            // a semicolon.
            if (nInvoiceType == InvoiceTypes.Expense)
                sqlCommand += @" ORDER BY totalprice DESC, chargetypeid, patientchargedetailid";
            // Only the bill id and flag are bound. The invoice type is used in C# to choose the
            // ordering and is never sent to the database.
            var sqlParameters = new Dictionary<string, object>(2)
            {
                { "?patientbillid", nPatientBillQuoteId },
                { "?billquoteflag", nBillQuoteFlag }
            };
            // The result holds every non-internal item with its paid total, place-of-service code
            // and billing price details.
            return Client.GetDataSet(sqlCommand, sqlParameters);
        }

        /// <summary>
        /// Two lookups run before the main query. The insurance count decides how Allowed is
        /// computed, and the last insurance payment id limits the plain patientbillpaymentdetail
        /// join to that one payment.
        /// </summary>
        public DataSet GetByPatientBillQuoteIdAndChargeTypes(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeTypeProcedure, int nChargeTypeProduct, int nPatientId)
        {
            // This count is bound as ?nPatientInsurancesCount, and the SQL compares it with 1 to
            // choose between the two ways of computing Allowed.
            int nPatientInsurancesCount = Client.PatientInsurance.GetCountByPatientId(nPatientId);
            // This id is bound as ?nPatientBillPaymentId. The plain patientbillpaymentdetail join
            // then matches only detail rows of that one payment, which keeps it from multiplying
            // item rows.
            int LastInsurancePatientBillPaymentId = Client.PatientBillPayments.GetLastInsurancePatientBillPaymentId(nPatientBillQuoteId);

            // With more than one insurance, Allowed is the highest allowed amount across insurance
            // payments that are not deleted and not refunds. Otherwise it comes from the last
            // insurance payment only. Adjustments sums units times amount over non-deleted
            // payments, so 2 units of 15 give 30. The remaining column is totalprice minus total
            // paid, so 200 minus 150 leaves 50. Rows with a nonzero PatientBillPaymentId get a
            // "(Refunded) " prefix on their description. The inner join on descriptions drops
            // items that have no description row.
            const string sqlCommand = @"
                SELECT chargetypeid, quantity, CONCAT(IF(PatientChargeDetail.PatientBillPaymentId, '(Refunded) ', ''), vPatientChargeDetailDescriptions.description), IFNULL(procedurecategories.name, ''), IFNULL(products.style, ''), priceeach, totaldiscount, totalprice - totaldiscount,
                    IFNULL(procedures.cptcode, ''), IFNULL(diagcode, 0), diagcode1, diagcode2, diagcode3, diagcode4, diagcode5, diagcode6, diagcode7, diagcode8,
                    userentry, recoveryfacilitynights, quantity * priceeach, IFNULL(procedures.laymansterms,''), 
                    CASE WHEN ?nPatientInsurancesCount > 1 THEN
                        (SELECT
                            IFNULL(MAX(IFNULL(PatientBillPaymentDetail.Allowed, 0)), 0) AS MaxAllowed
                        FROM PatientBillPaymentDetail
                        INNER JOIN PatientBillPayments ON(
                            PatientBillPaymentDetail.PatientBillPaymentId = PatientBillPayments.PatientBillPaymentId
                            AND PatientBillPayments.InsurancePayment = 1
                            AND PatientBillPayments.deleteduserid <= 0
                            AND PatientBillPayments.Refund = 0 )
                        WHERE PatientBillPaymentDetail.PatientChargeDetailId = PatientChargeDetail.PatientChargeDetailId)                        
                    ELSE
                        IFNULL(patientbillpaymentdetail.allowed, 0)
                    END As Allowed, 
                    IFNULL(
                        (
                        SELECT
                            IFNULL(SUM(IFNULL((PatientBillPaymentDetailAdjustments.units * PatientBillPaymentDetailAdjustments.amount), 0 )), 0) AS Ajustment
                        FROM PatientBillPaymentDetailAdjustments
                        INNER JOIN patientbillpayments ON (
                            PatientBillPaymentDetailAdjustments.patientbillpaymentid = patientbillpayments.patientbillpaymentid
                            AND patientbillpayments.deleteduserid = 0 )
                        WHERE
                            PatientBillPaymentDetailAdjustments.patientchargedetailid = patientchargedetail.patientchargedetailid
                        ), 0) AS Adjustments,
                    IFNULL(vpatientchargedetailtotalpaid.totalpaid, 0), 
                    (patientchargedetail.totalprice - IFNULL(vpatientchargedetailtotalpaid.totalpaid, 0)) AS remaining, PatientChargeDetail.patientchargedetailid,
                    IFNULL(vPatientDiscountComments.Comments, ''),
                    IFNULL(vPatientDiscountReasons.Reasons, ''), PatientChargeDetail.procedureproductid, IFNULL(products.dontprint, 0) AS dontprint,
                    IFNULL(vPatientDiscountReasonsWithAmount.Reasons, ''),
                    received, receiveddate, IFNULL(providers.provider, '') AS receivedprovider
                FROM PatientChargeDetail
                    INNER JOIN vPatientChargeDetailDescriptions ON(PatientChargeDetail.patientchargedetailid = vPatientChargeDetailDescriptions.patientchargedetailid)
                    LEFT JOIN vpatientchargedetailtotalpaid ON(PatientChargeDetail.patientchargedetailid = vpatientchargedetailtotalpaid.patientchargedetailid)
                    LEFT JOIN patientbillpaymentdetail ON(patientchargedetail.patientchargedetailid = patientbillpaymentdetail.patientchargedetailid 
                        AND patientbillpaymentdetail.PatientBillPaymentId = ?nPatientBillPaymentId)
                    LEFT JOIN procedures ON(PatientChargeDetail.procedureproductid = procedures.procedureid AND PatientChargeDetail.chargetypeid = ?chargetypeprocedures)
                    LEFT JOIN procedurecategories ON(procedures.procedurecategoryid = procedurecategories.procedurecategoryid)
                    LEFT JOIN products ON(PatientChargeDetail.procedureproductid = products.productid AND PatientChargeDetail.chargetypeid = ?chargetypeproducts)
                    INNER JOIN patientbills ON(PatientChargeDetail.patientbillquoteid = patientbills.patientbillid)
                    LEFT JOIN vPatientDiscountComments ON(PatientChargeDetail.PatientChargeDetailId = vPatientDiscountComments.PatientChargeDetailId)
                    LEFT JOIN vPatientDiscountReasons ON(PatientChargeDetail.PatientChargeDetailId = vPatientDiscountReasons.PatientChargeDetailId)
                    LEFT JOIN vPatientDiscountReasonsWithAmount ON(PatientChargeDetail.PatientChargeDetailId = vPatientDiscountReasonsWithAmount.PatientChargeDetailId)
                    LEFT JOIN providers ON (providers.providerid = PatientChargeDetail.receivedproviderid)
                WHERE patientbillquoteid = ?patientbillquoteid
                    AND billquoteflag = ?billquoteflag
                ORDER BY chargetypeid, PatientChargeDetail.patientchargedetailid;";
            // Both charge type ids come from the caller. The procedures and products joins match
            // only when chargetypeid equals those values, so category, style and CPT code stay ''
            // for other charge types.
            var sqlParameters = new Dictionary<string, object>(6)
            {
                { "?patientbillquoteid", nPatientBillQuoteId },
                { "?billquoteflag", nBillQuoteFlag },
                { "?nPatientBillPaymentId", LastInsurancePatientBillPaymentId },
                { "?chargetypeprocedures", nChargeTypeProcedure },
                { "?chargetypeproducts", nChargeTypeProduct },
                { "?nPatientInsurancesCount", nPatientInsurancesCount }
            };
            // Rows are ordered by charge type and then item id, so items of one type stay
            // together.
            return Client.GetDataSet(sqlCommand, sqlParameters);
        }

        /// <summary>
        /// Reward points use only original sale rows. Refund rows (PatientBillPaymentId not 0),
        /// memberships, and traded, refund-trade and forfeit rows are all excluded. Refund items
        /// are found through refund payments that are not deleted and whose rows point back via
        /// PatientBillPaymentIdDetail. Their summed quantity and amount have the sign flipped, so
        /// refund rows summing to -2 give a RefundQuantity of 2. With no refunds, both values are
        /// 0.
        /// </summary>
        public DataSet GetByPatientBillForAwardPoints(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            // The refund joins can yield several rows per sold item, one per matching refund item.
            // GROUP BY folds them back into one row, and SUM skips the NULLs from non-matching
            // refunds. For a sold item with one refund row of quantity -1 and amount -50, the
            // result is RefundQuantity 1 and RefundAmount 50.
            const string sqlCommand = @"
                 SELECT 
                    PatientChargeDetail.PatientChargeDetailId, 
                    PatientChargeDetail.ChargeTypeId, 
                    PatientChargeDetail.ProcedureProductId, 
                    PatientChargeDetail.Quantity, 
                    PatientChargeDetail.TotalAmount AS TotalAmount, 
                    PatientChargeDetail.TaxAmount AS TaxAmount, 
                    IFNULL((SUM(RefundItem.Quantity) * -1), 0) AS RefundQuantity, 
                    IFNULL((SUM(RefundItem.TotalAmount) * -1), 0) AS RefundAmount
                FROM PatientChargeDetail 
                    INNER JOIN PatientBills ON(PatientChargeDetail.PatientBillQuoteId = PatientBills.PatientBillId) 
                    LEFT JOIN PatientBillPayments AS Refunds ON (Refunds.PatientBillId = PatientBills.PatientBillId AND Refunds.Refund = 1 AND Refunds.DeletedUserId = 0) 
                    LEFT JOIN PatientChargeDetail AS RefundItem ON (RefundItem.PatientBillPaymentIdDetail = PatientChargeDetail.PatientChargeDetailId AND RefundItem.PatientBillPaymentId = Refunds.PatientBillPaymentId) 
                WHERE 
                    PatientChargeDetail.PatientBillQuoteId = ?PatientBillQuoteId AND 
                    PatientChargeDetail.BillQuoteFlag = ?BillQuoteFlag AND 
                    PatientChargeDetail.PatientBillPaymentId = 0 AND 
                    PatientChargeDetail.ChargeTypeId != ?ChargeTypeMembership AND 
                    IFNULL(PatientChargeDetail.Traded, 0) = 0 AND 
                    IFNULL(PatientChargeDetail.RefundTrade, 0) = 0 AND 
                    IFNULL(PatientChargeDetail.ForfeitItem, 0) = 0 AND 
                    IFNULL(PatientChargeDetail.ForfeitedItem, 0) = 0 
                GROUP BY 
                    PatientChargeDetail.PatientChargeDetailId 
                ORDER BY 
                    PatientChargeDetail.ChargeTypeId, PatientChargeDetail.PatientChargeDetailId";
            // The membership charge type comes from the ChargeTypes constants, not from the
            // caller.
            var sqlParameters = new Dictionary<string, object>(3)
            {
                { "?ChargeTypeMembership", ChargeTypes.Membership },
                { "?PatientBillQuoteId", nPatientBillQuoteId },
                { "?BillQuoteFlag", nBillQuoteFlag }
            };
            return Client.GetDataSet(sqlCommand, sqlParameters);
        }

        /// <summary>
        /// This total adds tax to each amount and excludes refund rows and memberships. Unlike the
        /// item list above, it does not exclude traded or forfeit rows.
        /// </summary>
        public double GetTotalByPatientBillForAwardPoints(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            // Tax is added row by row before summing, so rows of 100 with 8 tax and 50 with 4 tax
            // give 162.
            const string sqlCommand = @"
                SELECT 
                    SUM(PatientChargeDetail.TotalAmount + PatientChargeDetail.TaxAmount)
                FROM PatientChargeDetail 
                WHERE 
                    PatientChargeDetail.PatientBillQuoteId = ?PatientBillQuoteId AND 
                    PatientChargeDetail.BillQuoteFlag = ?BillQuoteFlag AND 
                    PatientChargeDetail.PatientBillPaymentId = 0 AND 
                    PatientChargeDetail.ChargeTypeId != ?ChargeTypeMembership
                ";
            var sqlParameters = new Dictionary<string, object>(3)
            {
                { "?ChargeTypeMembership", ChargeTypes.Membership },
                {"?PatientBillQuoteId",nPatientBillQuoteId },
                {"?BillQuoteFlag",nBillQuoteFlag }
            };
            // The single summed column is read through GetValue<double>.
            return Client.GetValue<double>(sqlCommand, sqlParameters, null, null);
        }

        /// <summary>
        /// Only product rows with a real product id that are marked received are counted, so
        /// unreceived products and other charge types give false.
        /// </summary>
        public bool HasReceivedProducts(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            // COUNT(*) always returns one row, so the scalar read below always has a value to
            // convert.
            const string sqlCommand = @"
                SELECT COUNT(*) AS count
                FROM PatientChargeDetail 
                WHERE 
                    PatientBillQuoteId = ?PatientBillQuoteId 
                    AND BillQuoteFlag = ?BillQuoteFlag 
                    AND ProcedureProductId > 0 
                    AND ChargeTypeId = ?ChargeTypeProducts 
                    AND Received = 1;";
            var sqlParameters = new Dictionary<string, object>(3)
            {
                { "?PatientBillQuoteId", nPatientBillQuoteId },
                { "?BillQuoteFlag", nBillQuoteFlag },
                { "?ChargeTypeProducts", ChargeTypes.Product }
            };
            // One matching received product is enough for true, and zero matches gives false.
            return Client.GetValue<int>(sqlCommand, sqlParameters, null, null) > 0;
        }

        public DataSet GetByPatientBillQuoteIdForUpdateTotals(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            // Traded and RefundTrade default to 0 and Description defaults to empty, so callers
            // can read these columns without null checks.
            const string sqlCommand = @"SELECT pcd.PatientChargeDetailId, pcd.TotalPrice, pcd.TotalDiscount, pcd.ChargeTypeId, pcd.UserEntry, IFNULL(pcd.Traded, 0) AS Traded, IFNULL(pcd.RefundTrade, 0) AS RefundTrade, IFNULL(vDes.Description, '') AS Description 
                            FROM PatientChargeDetail AS pcd
                            LEFT JOIN vPatientChargeDetailDescriptions AS vDes ON(pcd.PatientChargeDetailId = vDes.PatientChargeDetailId) 
                            WHERE PatientBillQuoteId = ?PatientBillQuoteId AND BillQuoteFlag = ?BillQuoteFlag;";
            // Both parameters are bound under names that match the placeholders, so every item of
            // the bill or quote comes back, including InternalUse rows.
            var sqlParameters = new Dictionary<string, object>(2)
            {
                { "?PatientBillQuoteId", nPatientBillQuoteId },
                { "?BillQuoteFlag", nBillQuoteFlag }
            };
            return Client.GetDataSet(sqlCommand, sqlParameters);
        }

        public DataSet GetLastItemsAdded(int nPatientBillQuoteId, int nBillQuoteFlag, int nNumberOfItems)
        {
            // LIMIT is written into the text as an integer rather than bound as a parameter. The
            // highest ids come first, so the newest rows are returned when ids grow with each
            // insert.
            string sqlCommand = @"SELECT PatientChargeDetailId, ChargeTypeId, Quantity, TotalPrice, SalesPackageDetailId FROM PatientChargeDetail WHERE PatientBillQuoteId = ?PatientBillQuoteId AND BillQuoteFlag = ?BillQuoteFlag ORDER BY PatientChargeDetailId DESC LIMIT ?Limit;";
            // The replacement puts the integer's digits straight into the text, so a value of 5
            // yields LIMIT 5. No other part of the string contains ?Limit.
            sqlCommand = sqlCommand.Replace("?Limit", nNumberOfItems.ToString());
            // Only the bill id and flag go into the dictionary, because the limit is already part
            // of the text.
            var sqlParameters = new Dictionary<string, object>(2)
            {
                { "?PatientBillQuoteId", nPatientBillQuoteId },
                { "?billquoteflag", nBillQuoteFlag }
            };
            // With LIMIT 5 on a bill holding 8 items, only the 5 highest ids come back.
            return Client.GetDataSet(sqlCommand, sqlParameters);
        }

        /// <summary>
        /// The copy runs in order. Each selected quote item is copied, its old id is mapped to the
        /// new id, and that item's own discounts are copied. Only after the loop do the remaining
        /// discounts get copied through the old-to-new map. CopyByOldIds needs the full map, so it
        /// must stay after the loop. An item id returned twice by the id query would make
        /// Dictionary.Add throw.
        /// </summary>
        public void CopyFromQuote(int nPatientBillId, int nBillFlag, int nPatientQuoteId, int nQuoteFlag, DateTime dtStart, bool bUseProductFees, bool bUseORFees, bool bUseAnesthesiaFees, bool bUseRecoveryFees, int nChargeTypeProduct, int nChargeTypeORFee, int nChargeTypeAnesthesia, int nChargeTypeRecovery)
        {
            // The map starts empty for each call, so ids from an earlier copy never leak into this
            // one.
            Dictionary<int, int> duplicated = new Dictionary<int, int>();
            // The four bUse flags and their matching charge type ids go to the id query, which
            // decides which quote items are copied.
            foreach (var itemId in getIdsByPatientBillQuoteIdAndChargeTypes(nPatientQuoteId, nQuoteFlag, nChargeTypeProduct, nChargeTypeORFee, nChargeTypeAnesthesia, nChargeTypeRecovery, bUseProductFees, bUseORFees, bUseAnesthesiaFees, bUseRecoveryFees))
            {
                // copyById returns the id of the newly inserted invoice item, created under
                // nPatientBillId and nBillFlag with dtStart as the start date.
                int i = copyById(itemId, nPatientBillId, nBillFlag, dtStart);
                // The key is the quote item id and the value is the new invoice item id, which
                // lets later discount copies be re-pointed at the copies.
                duplicated.Add(itemId, i);

                // The discounts tied directly to the quote item are copied onto the new item right
                // away, using the old and new ids.
                Client.PatientDiscounts.CopyByPatientChargeDetailId(itemId, i);
            }

            // This lists the discount ids of the whole quote, not only those of the items copied
            // in the loop.
            var oldIds = Client.PatientDiscounts.GetIdsByPatientBillQuoteId(nPatientQuoteId, nQuoteFlag);
            // The map lets each remaining discount be attached to the copy of its item. If a quote
            // item was never copied, the map has no key for it.
            Client.PatientDiscounts.CopyByOldIds(nPatientBillId, nBillFlag, oldIds, duplicated);
        }
    }
}
