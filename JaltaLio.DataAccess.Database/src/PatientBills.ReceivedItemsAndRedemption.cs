/*
 * Reads and updates the receiving state of a patient's billed items, and applies or reverses
 * prepaid-item redemptions. GetUnreceivedItemsWithFilter builds up to two tables of locked-bill
 * charge lines still awaiting receipt, and narrows its SQL by splicing optional filters in after a
 * marker condition. SetReceivedItems spreads a requested quantity across the open charge lines
 * returned by GetUnreceivedItems, receiving each line fully or partly. RedeemPrePaidItems and
 * UndoItemsRedeemed mark or clear received lines that are linked through prepaid-item detail
 * records. The write paths call Calculate on the bills whose lines were fully received or cleared,
 * so bill totals follow the changed lines, and the remaining methods are single-row lookups and
 * thin wrappers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public partial class PatientBills : DataAccessObject, IPatientBills
    {
        /// <summary>
        /// Returns a DataSet with up to two tables, each added only when its include flag is set.
        /// Table1 holds product lines on locked invoice types 1 and 6, grouped per product. Table2
        /// holds individual unreceived lines: procedure lines on types 1, 2 and 6, and product
        /// lines on type 2. nPatientBillId is used only in the prepaid-item joins, not to choose
        /// which bills are read.
        /// </summary>
        public DataSet GetUnreceivedItemsWithFilter(int nPatientId, int nPatientBillId, string itemType = null,
            List<string> categories = null, int procedureProductId = 0, string name = "", bool includeTable1 = true,
            bool includeTable2 = true)
        {
            var dataSet = new DataSet();

            if (includeTable1)
            {
                // The ToLower comparison makes 'Product' and 'PRODUCT' equal to 'product'. This
                // table holds products only, so it is skipped for any other non-empty item type.
                if (string.IsNullOrEmpty(itemType) || (!string.IsNullOrEmpty(itemType) && itemType.ToLower() == "product"))
                {
                    // Inner query q keeps the patient's unforfeited product bill lines with
                    // positive quantity on locked type 1/6 bills. It counts a line's quantity as
                    // itemspurchased only when FIND_IN_SET finds the line's bill among the
                    // pbToReceive bill ids, and it attaches the quantity already placed on bill
                    // nPatientBillId as prepaid items not yet received. The middle query groups
                    // per product, where TotalRemaining is the unreceived quantity minus that
                    // prepaid quantity: 5 unreceived with 2 already added gives 3, and the outer
                    // WHERE drops any result of 0 or less. billIdChargeDetailIdQty entries read
                    // bill id, charge detail id, then line quantity less prepaid quantity, joined
                    // by '-'.
                    var query = @"SELECT * FROM 
                                (
                                    SELECT 
                                        Description1 AS Description, q.procedureproductid, ChargeTypeId, 
                                        SUM(itemspurchased) AS purchased, 
                                        SUM(CASE WHEN isReceived = 0 THEN itemspurchased ELSE 0 END) AS remaining, 
                                        SUM(PrepaidItemAddedOnInvoiceQuantity) AS PrepaidItemAddedOnInvoiceTotalQuantity, 
                                        ((SUM(CASE WHEN isReceived = 0 THEN itemspurchased ELSE 0 END)) - (SUM(PrepaidItemAddedOnInvoiceQuantity))) AS TotalRemaining, 
                                        0 AS InvoiceType,
                                        GROUP_CONCAT(DISTINCT(patientbillquoteid)) AS PatientBillIds,
                                        GROUP_CONCAT(DISTINCT(Patientchargedetailid)) AS ChargeDetailsIds,
                                        GROUP_CONCAT(DISTINCT(IF(isReceived = 0, patientbillquoteid, null))) AS RemainingBillIds,
                                        GROUP_CONCAT(DISTINCT(IF(isReceived = 0, Patientchargedetailid, null))) AS RemainingChargeDetailIds,
                                        GROUP_CONCAT(DISTINCT(IF(isReceived = 0, CONCAT(Patientchargedetailid, '-', patientbillquoteid), null))) AS RemainingBillChargeDetailIds,
                                        GROUP_CONCAT(DISTINCT(IF(isReceived = 0, CONCAT(Patientchargedetailid, '-', (Quantity - PrepaidItemAddedOnInvoiceQuantity)), null))) AS qtyPerChargeDetailId,
                                        GROUP_CONCAT(DISTINCT(IF(isReceived = 0, CONCAT(patientbillquoteid, '-', Patientchargedetailid, '-', (Quantity - PrepaidItemAddedOnInvoiceQuantity)), null))) AS billIdChargeDetailIdQty
                                    FROM
                                    (
                                        SELECT 
                                            vChargeDetaildesc.description AS Description1, p.received as isReceived,
                                            (
                                                CASE 
                                                    WHEN FIND_IN_SET(CAST(p.Patientbillquoteid AS CHAR), IFNULL(pbToReceive.BillsToReceive,'')) > 0 THEN p.Quantity 
                                                    ELSE 0 
                                                END
                                            ) AS itemspurchased, 
                                            p.*, 
                                            IFNULL(PrepaidItemsAddedOnInvoice.Quantity, 0) AS PrepaidItemAddedOnInvoiceQuantity 
                                        FROM patientchargedetail AS p
                                        INNER JOIN patientbills ON(patientbills.patientbillid = p.Patientbillquoteid)
                                        LEFT JOIN products ON(p.chargetypeid = ?chargetypeidproduct AND p.Procedureproductid = products.productid)
                                        LEFT JOIN vpatientchargedetaildescriptions AS vChargeDetaildesc ON(p.patientchargedetailid = vChargeDetaildesc.patientchargedetailid)
                                        LEFT JOIN ProductCategories ON(ProductCategories.productcategoryid = products.productcategoryid)
                                        INNER JOIN 
                                        (
                                            SELECT GROUP_CONCAT(pb.patientbillid) AS BillsToReceive
                                            FROM patientchargedetail pcd
                                            INNER JOIN patientbills pb ON(pb.patientbillid = pcd.patientbillquoteid)
                                            WHERE pb.patientid = ?nPatientId AND pcd.billquoteflag = ?billflag AND pcd.received = 0 AND pcd.quantity > 0 AND IFNULL(pcd.forfeited, 0) = 0
                                                AND pb.locked = 1 AND pb.invoicetype IN (1, 6)
                                            GROUP BY pb.patientbillid
                                        ) AS pbToReceive ON 1=1
                                        LEFT JOIN
                                        (
                                            SELECT 
                                                PatientBillsPrepaidItems.ItemType, PatientBillsPrepaidItems.ItemId, 
                                                PatientBillsPrepaidItemsDetails.PatientChargeDetailId, 
                                                SUM(PatientBillsPrepaidItemsDetails.Quantity) AS Quantity 
                                            FROM PatientBillsPrepaidItems 
                                            INNER JOIN PatientBillsPrepaidItemsDetails ON(PatientBillsPrepaidItemsDetails.PatientBillsPrepaiditemId = PatientBillsPrepaidItems.Id) 
                                            WHERE PatientBillsPrepaidItems.PatientBillId = ?PatientBillId AND 
                                                PatientBillsPrepaidItemsDetails.ReceivedPatientChargeDetailId = 0 
                                            GROUP BY PatientBillsPrepaidItemsDetails.PatientChargeDetailId 
                                        ) AS PrepaidItemsAddedOnInvoice /*and not received yet*/ ON(PrepaidItemsAddedOnInvoice.PatientChargeDetailId = p.PatientChargeDetailId) 
                                        WHERE patientbills.patientId = ?nPatientId AND patientbills.locked = 1 AND patientbills.invoicetype IN(1, 6)
                                            AND p.chargetypeid = ?chargetypeidproduct AND p.billquoteflag = ?billflag AND IFNULL(p.forfeited, 0) = 0 AND p.quantity > 0 
                                            AND 2=2
                                    ) AS q 
                                    WHERE q.itemspurchased > 0 
                                    GROUP BY q.procedureproductid 
                                ) AS der 
                                WHERE TotalRemaining > 0";

                    var parameters = new Dictionary<string, object>
                    {
                        {"?nPatientId", nPatientId},
                        {"?chargetypeidproduct", ChargeTypes.Product},
                        {"?billflag", BillQuoteFlags.Bill},
                        {"?PatientBillId", nPatientBillId}
                    };

                    // Each optional filter replaces the always-true 'AND 2=2' with itself plus the
                    // new condition, so the marker survives for the next filter and every chosen
                    // filter is ANDed together. A null or empty list adds no category filter, so
                    // every category passes.
                    if (categories != null && categories.Count > 0)
                    {
                        query = query.Replace("AND 2=2", "AND 2=2 AND IFNULL(ProductCategories.Name, '') IN(??Categories)");
                        parameters.Add("??Categories", categories);
                    }

                    // Zero or a negative id means no product filter.
                    if (procedureProductId > 0)
                    {
                        query = query.Replace("AND 2=2", "AND 2=2 AND p.ProcedureProductId = ?ProcedureProductId");
                        parameters.Add("?ProcedureProductId", procedureProductId);
                    }

                    // The name is wrapped in '%' so it can match anywhere in the description, e.g.
                    // 'gel' matches 'Hair gel kit'.
                    if (!string.IsNullOrEmpty(name))
                    {
                        query = query.Replace("AND 2=2", "AND 2=2 AND vChargeDetaildesc.description LIKE ?ItemName");
                        parameters.Add("?ItemName", "%" + name + "%");
                    }

                    // When the item-type check above fails, no Table1 is added at all, so callers
                    // need to look it up by name rather than assume it exists.
                    dataSet.AddDataTables(Client.GetDataTable(query, parameters), "Table1");
                }
            }

            if (includeTable2)
            {
                // Returns one row per unreceived charge line rather than grouped totals. A row is
                // kept only when no PatientBillsPrepaidItems row of bill nPatientBillId was
                // joined, because the LEFT JOIN matches only that bill and IFNULL(Id, 0) = 0 keeps
                // the rest. GROUP BY PatientChargeDetailId folds any duplicate joined rows back
                // into one. Product lines on type 2 invoices get their bill id appended, so bill
                // 812 gives 'Serum (SRG-812)'. 'AND 1=1' is the splice marker for the filters
                // below.
                var query2 = @"  SELECT 
                                    (
                                        CASE 
                                            WHEN patientbills.invoicetype = 2 AND p.ChargeTypeId = ?chargetypeidproduct THEN CONCAT(vChargeDetaildesc.description, ' (', 'SRG-', p.Patientbillquoteid, ')')
                                            ELSE vChargeDetaildesc.description 
                                        END
                                    ) AS Description,
                                    p.procedureproductid, p.chargetypeid AS ChargeTypeId, p.received AS isReceived, 
                                    p.Quantity AS Purchased, 
                                    patientbills.invoicetype, 
                                    p.* 
                                FROM patientchargedetail as p
                                INNER JOIN patientbills ON(patientbills.patientbillid = p.Patientbillquoteid)
                                LEFT JOIN procedures ON(p.chargetypeid = ?chargetypeidprocedure AND p.Procedureproductid = procedures.procedureid)
                                LEFT JOIN products ON(p.chargetypeid = ?chargetypeidproduct AND p.Procedureproductid = products.productid)
                                LEFT JOIN vpatientchargedetaildescriptions AS vChargeDetaildesc ON(p.patientchargedetailid = vChargeDetaildesc.patientchargedetailid)
                                LEFT JOIN ProcedureCategories ON(procedures.procedurecategoryid = ProcedureCategories.procedurecategoryid)
                                LEFT JOIN ProductCategories ON(ProductCategories.productcategoryid = products.productcategoryid)
                                LEFT JOIN PatientBillsPrepaidItemsDetails ON(PatientBillsPrepaidItemsDetails.PatientChargeDetailId = p.PatientChargeDetailId) 
                                LEFT JOIN PatientBillsPrepaidItems ON(PatientBillsPrepaidItems.Id = PatientBillsPrepaidItemsDetails.PatientBillsPrepaiditemId AND PatientBillsPrepaidItems.PatientBillId = ?PatientBillId)
                                WHERE p.billquoteflag = ?billflag AND patientbills.locked = 1 AND patientbills.patientId = ?nPatientId
                                    AND p.received = 0 AND p.Quantity > 0 AND IFNULL(p.forfeited, 0) = 0 
                                    AND (
                                            (p.chargetypeid = ?chargetypeidprocedure AND patientbills.invoicetype in (1, 2, 6)) OR 
                                            (p.chargetypeid = ?chargetypeidproduct AND patientbills.invoicetype = 2)
                                        )
                                    AND IFNULL(PatientBillsPrepaidItems.Id, 0) = 0
                                    AND 1=1
                                GROUP BY p.PatientChargeDetailId
                                ORDER BY Description";


                var parameters2 = new Dictionary<string, object>
                {
                    {"?nPatientId", nPatientId},
                    {"?chargetypeidprocedure", ChargeTypes.Procedure},
                    {"?chargetypeidproduct", ChargeTypes.Product},
                    {"?billflag", BillQuoteFlags.Bill},
                    {"?PatientBillId", nPatientBillId}
                };

                // Here the item type only narrows Table2 by charge type: 'service' keeps
                // procedures and 'product' keeps products. Any other value appends 'AND 1=0',
                // which keeps the SQL valid but returns no rows.
                if (!string.IsNullOrEmpty(itemType))
                {
                    if (itemType.ToLower() == "service")
                    {
                        query2 = query2.Replace("AND 1=1", "AND 1=1 AND p.chargetypeid = ?chargetypeidprocedure");
                    }
                    else if (itemType.ToLower() == "product")
                    {
                        query2 = query2.Replace("AND 1=1", "AND 1=1 AND p.chargetypeid = ?chargetypeidproduct");
                    }
                    else
                    {
                        query2 = query2.Replace("AND 1=1", "AND 1=1 AND 1=0");
                    }
                }

                // A row passes when either its service category or its product category is in
                // the single ??Categories list.
                if (categories != null && categories.Count > 0)
                {
                    query2 = query2.Replace("AND 1=1", "AND 1=1 AND (IFNULL(ProcedureCategories.Name, '') IN(??Categories) OR IFNULL(ProductCategories.Name, '') IN(??Categories))");
                    parameters2.Add("??Categories", categories);
                }

                // Same substring match as Table1, applied to each charge line's own description.
                if (!string.IsNullOrEmpty(name))
                {
                    query2 = query2.Replace("AND 1=1", "AND 1=1 AND vChargeDetaildesc.description LIKE ?ItemName");
                    parameters2.Add("?ItemName", "%" + name + "%");
                }

                dataSet.AddDataTables(Client.GetDataTable(query2, parameters2), "Table2");
            }

            return dataSet;
        }

        /// <summary>
        /// Receives items against the patient's open charge lines. Each input row gives a product
        /// id, charge type and quantity, plus ComputerName, UserName and provider. The method finds
        /// the rows of GetUnreceivedItems with the same product id and charge type and walks their
        /// billIdChargeDetailIdQty list in order, taking quantity from each charge line until the
        /// request is used up. A line whose whole quantity is covered is marked received and its
        /// bill recalculated, while a line that is only partly covered gets PartialReceive for the
        /// covered amount.
        /// </summary>
        public void SetReceivedItems(int nPatientId, DataTable table)
        {
            // This is fetched once before the loop, so every input row is matched against the same
            // snapshot, even after earlier rows have received lines.
            DataSet dsUnreceivedServices = GetUnreceivedItems(nPatientId);

            foreach (DataRow row in table.Rows)
            {
                // A row lacking product id, charge type or quantity stops processing with
                // ArgumentException at that row.
                if (row == null || row.IsNull("procedureProductID") || row.IsNull("chargeType") || row.IsNull("quantity"))
                {
                    throw new ArgumentException("Missing parameters");
                }

                int procProductId = Convert.ToInt32(row["procedureProductID"]);
                int chargeType = Convert.ToInt32(row["chargeType"]);
                double quantity = Convert.ToDouble(row["quantity"]);

                // Convert.ToString turns a DBNull into an empty string, so a missing ComputerName
                // or UserName does not throw here.
                string ComputerName = Convert.ToString(row["ComputerName"]);
                string UserName = Convert.ToString(row["UserName"]);
                int provider = Convert.ToInt32(row["provider"]);

                // Matching needs both product id and charge type, because ProcedureProductId
                // refers to a procedure or a product depending on the charge type.
                var unreceivedServices = dsUnreceivedServices.Tables[0].AsEnumerable().Where(unreceivedRow => Convert.ToInt32(unreceivedRow["procedureproductid"]) == procProductId && Convert.ToInt32(unreceivedRow["ChargeTypeId"]) == chargeType).ToList();

                foreach (DataRow rowService in unreceivedServices)
                {
                    string billIdChargeDetailIdQty = Convert.ToString(rowService["billIdChargeDetailIdQty"]);
                    // The receive date comes from the server clock and is read once per matching
                    // unreceived row.
                    DateTime serverDate = Client.JaltaLioClock.GetServerDateTime();

                    var billIdQtyList = billIdChargeDetailIdQty.Split(',');
                    if (billIdQtyList.Length > 0)
                    {
                        var quantityPerRecord = quantity;
                        var updateRecords = new List<List<int>>();
                        var updateQty = new List<List<double>>();
                        foreach (var billIdQty in billIdQtyList)
                        {
                            var billIdQtySplit = billIdQty.Split('-');
                            // Entries with fewer than three '-' separated fields are skipped. The
                            // fields are read in order as bill id, charge detail id, quantity and
                            // provider.
                            if (billIdQtySplit.Length >= 3)
                            {
                                var billId = Convert.ToInt32(billIdQtySplit[0]);
                                var chargeDetailId = Convert.ToInt32(billIdQtySplit[1]);
                                var qty = Convert.ToDouble(billIdQtySplit[2]);
                                // The provider parsed here replaces the value from the input row,
                                // and the last value parsed is the one the update loop below
                                // passes for every record.
                                provider = Convert.ToInt32(billIdQtySplit[3]);

                                var qtyBuffer = qty - quantityPerRecord;
                                var qtyToReceive = quantityPerRecord;
                                if (qtyBuffer < 0)
                                {
                                    quantityPerRecord -= qty;
                                    qtyToReceive = qty;
                                }
                                else
                                {
                                    quantityPerRecord = 0d;
                                }

                                // Each record is [bill id, charge detail id, full flag], and the
                                // flag is 1 when the amount taken covers the line's whole
                                // quantity.
                                updateRecords.Add(new List<int>
                                {
                                    billId,
                                    chargeDetailId,
                                    qtyToReceive >= qty ? 1 : 0
                                });

                                // This list is kept in step with updateRecords by index, so the
                                // update loop can find the amount for the same record.
                                updateQty.Add( new List<double>
                                {
                                    qtyToReceive
                                });

                                // The exact comparison with 0 works because the else branch sets
                                // the remainder to 0d once a line absorbs the rest.
                                if (quantityPerRecord == 0) break;
                            }
                        }

                        var index = 0;
                        foreach (var rec in updateRecords)
                        {
                            // A fully covered line is marked received on its own bill and that
                            // bill is recalculated at once. A partly covered line gets
                            // PartialReceive for only the covered quantity, with no recalculation
                            // here.
                            if (rec[2] == 1)
                            {
                                Client.PatientChargeDetail.UpdateReceivedById(rec[1], serverDate, rec[0], provider, ComputerName, UserName);
                                Calculate(rec[0], false, false, false, false, false, false, false, false, false, true, true, false, ComputerName, UserName);
                            }
                            else
                            {
                                Client.PatientChargeDetail.PartialReceive(rec[1], serverDate, updateQty[index][0], provider, false, ComputerName, UserName);
                            }
                            index++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The token is requested for the logged-in practice and user, so the result depends on the
        /// current session as well as on the bill.
        /// </summary>
        public string GetReceiptToken(int nPatientBillId)
        {
            return Client.PaymentRequestInterface.GetReceiptToken(Client.LoggedPracticeId, Client.LoggedUserId, nPatientBillId);
        }

        /// <summary>
        /// A multiplier of zero or less is treated as 1, and promotional discounts are always
        /// requested.
        /// </summary>
        public void AddSalesPackageWithMultiplier(int nPatientBillId, DateTime dtStartDate, int nSalePackageId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName, int multiplier)
        {
            if (multiplier <= 0)
            {
                AddSalesPackage(nPatientBillId, dtStartDate, nSalePackageId, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName, 1, true, null);
            }
            else
            {
                AddSalesPackage(nPatientBillId, dtStartDate, nSalePackageId, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName, multiplier, true, null);
            }
        }

        /// <summary>
        /// Adds the package once, with a multiplier of 1, and leaves the choice of promotional
        /// discounts to the caller.
        /// </summary>
        public void AddSalesPackage(int nPatientBillId, DateTime dtStartDate, int nSalePackageId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName, bool bAddPromotionalDiscounts)
        {
            AddSalesPackage(nPatientBillId, dtStartDate, nSalePackageId, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName, 1, bAddPromotionalDiscounts, null);
        }

        /// <summary>
        /// Returns only the bill's patient, date and money totals (TotalCost, TotalPaid,
        /// BalanceDue) for one bill id.
        /// </summary>
        public DataRow GetInformationCoverWellById(int nPatientBillId)
        {
            var strQuery = @"SELECT PatientBills.PatientBillId,
                            PatientBills.PatientId,
                            PatientBills.BillDate,
                            PatientBills.TotalCost,
	                        PatientBills.TotalPaid,
	                        PatientBills.BalanceDue
                        FROM PatientBills
                        WHERE PatientBillId = ?nPatientBillId";

            var parameters = new Dictionary<string, object>
            {
                {"?nPatientBillId", nPatientBillId}
            };
            var dataRow = Client.GetDataRow(strQuery, parameters);
            return dataRow;
        }

        public DataRow GetBillDateDataRowById(int nPatientBillId)
        {
            var query = "SELECT BillDate FROM PatientBills WHERE PatientBillId = ?PatientBillId;";
            var parameters = new Dictionary<string, object>()
            {
                {
                    "?PatientBillId",
                    nPatientBillId
                }
            };
            return Client.GetDataRow(query, parameters);
        }

        /// <summary>
        /// Combines one bill with its patient's name, birth date and contact details, returning a
        /// missing email, cell or home phone as an empty string. Because of the inner join, a bill
        /// whose patient row is missing returns no row.
        /// </summary>
        public DataSet GetForWalnult(int nPatientBillId)
        {
            var strQuery = @"SELECT pt.PatientId AS PatientId, pt.LastName AS PatientLastName, pt.FirstName AS PatientFirstName, pt.Dob AS PatientDob, 
                            IFNULL(ppi.Email, '') AS PatientEmail, IFNULL(ppa.Cell, '') AS PatientCell, IFNULL(ppa.HomePhone, '') AS PatientHomePhone, 
                            pb.PatientBillId AS PatientBillId, pb.BillName AS InvoiceName, pb.BillDate AS InvoiceDate, pb.BalanceDue AS InvoiceBalanceDue, pb.IncomeFacilityId AS InvoiceIncomeFacilityId
                        FROM PatientBills AS pb 
                        INNER JOIN Patients AS pt ON(pt.PatientId = pb.PatientId)
                        LEFT JOIN PatientPersonalInfo AS ppi ON(ppi.PatientId = pt.PatientId)
                        LEFT JOIN PatientPresentAddress AS ppa ON(ppa.PatientId = pt.PatientId)
                        WHERE pb.PatientBillId = ?PatientBillId";

            var parameters = new Dictionary<string, object>
            {
                {"?PatientBillId", nPatientBillId}
            };
            var dataSet = Client.GetDataSet(strQuery, parameters, 30);
            return dataSet;
        }

        /// <summary>
        /// Applies pending prepaid redemptions for the bill, where each detail row names a charge
        /// line on the prepaid invoice and the quantity to redeem. Nothing happens unless the
        /// result holds a non-empty PatientBillsPrepaidItemsDetails table.
        /// </summary>
        public void RedeemPrePaidItems(int patientBillId, string computerName, string computerUserName)
        {
            var patientBillsPrepaiditemsDetails = Client.PatientBillsPrepaidItemsDetails.GetToRedeemByPatientBillId(patientBillId);
            if (patientBillsPrepaiditemsDetails != null && patientBillsPrepaiditemsDetails.Tables.Count > 0 &&
                patientBillsPrepaiditemsDetails.Tables.Contains("PatientBillsPrepaidItemsDetails") && patientBillsPrepaiditemsDetails.Tables["PatientBillsPrepaidItemsDetails"].Rows.Count > 0)
            {
                var billIdsUpdated = new List<int>();

                foreach (DataRow row in patientBillsPrepaiditemsDetails.Tables["PatientBillsPrepaidItemsDetails"].Rows)
                {
                    var patientBillsPrepaidItemDetailId = Convert.ToInt32(row["PatientBillsPrepaidItemsDetailsId"]);
                    var patientChargeDetailId = Convert.ToInt32(row["PatientChargeDetailId"]);
                    var quantity = Convert.ToDouble(row["Quantity"]);
                    var redeemDate = Convert.ToDateTime(row["RedeemDate"]);
                    var providerId = Convert.ToInt32(row["ProviderId"]);
                    var sellerId = Convert.ToInt32(row["SellerId"]);
                    var receivedPatientChargeDetailId = 0;

                    // The seller from the redemption is written onto the charge line before the
                    // line is received.
                    Client.PatientChargeDetail.UpdateSellerId(sellerId, patientChargeDetailId);

                    var dataRowQuantityApplied = Client.PatientChargeDetail.GetPatientBillQuantityById(patientChargeDetailId);
                    var charchedQuantity = Convert.ToDouble(dataRowQuantityApplied["Quantity"]);
                    var chargedPatientBillId = Convert.ToInt32(dataRowQuantityApplied["PatientBillQuoteId"]);

                    // A redeemed quantity above 0 and below the charged quantity splits the line,
                    // and PartialReceive hands back the received part's id through its out
                    // parameter. Any other quantity, such as 3 of 3 or 4 of 3, receives the whole
                    // line on patientBillId instead.
                    if (quantity > 0 && quantity < charchedQuantity)
                    {
                        Client.PatientChargeDetail.PartialReceive(patientChargeDetailId, redeemDate, quantity, providerId, false, computerName, computerUserName, out receivedPatientChargeDetailId);
                    }
                    else
                    {
                        Client.PatientChargeDetail.UpdateReceivedById(patientChargeDetailId, redeemDate, patientBillId, providerId, computerName, computerUserName);
                        receivedPatientChargeDetailId = patientChargeDetailId;
                        // Each charged bill is recorded once, so it is recalculated only once even
                        // when several of its lines are redeemed.
                        if (!billIdsUpdated.Contains(chargedPatientBillId))
                        {
                            billIdsUpdated.Add(chargedPatientBillId);
                        }
                    }

                    // Linking the detail to the received line marks it as redeemed.
                    // GetUnreceivedItemsWithFilter treats only details whose
                    // ReceivedPatientChargeDetailId is 0 as still pending, and UndoItemsRedeemed
                    // resets it to 0.
                    Client.PatientBillsPrepaidItemsDetails.UpdateReceivedPatientChargeDetailIdById(patientBillsPrepaidItemDetailId, receivedPatientChargeDetailId);
                }

                //re-calculate the prepaid invoices affected
                foreach (var billIdUpdated in billIdsUpdated)
                {
                    Client.PatientBills.Calculate(billIdUpdated, false, false, false, false, false, false, false, false, false, true, true, false, computerName, computerUserName);
                }
            }
        }

        /// <summary>
        /// Reverses redemptions tied to an invoice in two passes. The first pass clears lines
        /// received on this invoice itself, and the second clears lines received on other bills
        /// through its prepaid-item details. Only invoice types 0 and 1 are accepted, and an
        /// unknown bill or any other type throws before anything changes.
        /// </summary>
        public void UndoItemsRedeemed(int patientBillId, string computerName, string computerUserName)
        {
            var billRow = Client.PatientBills.GetInvoiceTypeByIdDataRow(patientBillId);

            if (billRow == null)
            {
                throw new Exception("Invoice not found");
            }

            var invoiceType = Convert.ToInt32(billRow["InvoiceType"]);

            if (invoiceType != 0 && invoiceType != 1)
            {
                throw new Exception("Invoice type not supported");
            }

            //contains all the ids updated in the invoices
            var billIdsUpdated = new List<int>();

            //get the pcd ids updated in this same invoice
            var undoRedeemedPatientChargeDetailsInvoice = Client.PatientChargeDetail.GetToUndoRedeemOnInvoice(patientBillId);
            if (undoRedeemedPatientChargeDetailsInvoice != null && undoRedeemedPatientChargeDetailsInvoice.Tables.Count > 0 && 
                undoRedeemedPatientChargeDetailsInvoice.Tables[0].Rows.Count > 0)
            {
                var patientChargeDetailIds = new List<int>();
                foreach (DataRow row in undoRedeemedPatientChargeDetailsInvoice.Tables[0].Rows)
                {
                    patientChargeDetailIds.Add(Convert.ToInt32(row["patientchargedetailid"]));
                }
                // All of this invoice's lines are cleared in one call, and the invoice is then
                // queued for recalculation.
                Client.PatientChargeDetail.ClearReceivedByIds(patientChargeDetailIds, patientBillId, false, computerName, computerUserName, true);
                billIdsUpdated.Add(patientBillId);
            }

            //get the pcd ids linked to the received
            var undoRedeemedPatientChargeDetails = Client.PatientBillsPrepaidItemsDetails.GetTiedToReceivedPatientBillByPatientBillId(patientBillId);
            if (undoRedeemedPatientChargeDetails != null && undoRedeemedPatientChargeDetails.Tables.Count > 0 &&
                undoRedeemedPatientChargeDetails.Tables.Contains("PatientBillsPrepaidItemsDetails") && undoRedeemedPatientChargeDetails.Tables["PatientBillsPrepaidItemsDetails"].Rows.Count > 0)
            {
                foreach (DataRow row in undoRedeemedPatientChargeDetails.Tables["PatientBillsPrepaidItemsDetails"].Rows)
                {
                    var patientBillsPrepaidItemsDetailsId = Convert.ToInt32(row["Id"]);
                    var undoReceivedPatientChargeDetailId = Convert.ToInt32(row["ReceivedPatientChargeDetailId"]);
                    var receivedPatientBillId = Convert.ToInt32(row["ReceivedPatientBillId"]);

                    // Each received line is cleared on the bill it was received on. The detail
                    // link is then reset to 0, so the prepaid item counts as not yet received
                    // again.
                    Client.PatientChargeDetail.ClearReceivedByIds(new List<int> { undoReceivedPatientChargeDetailId }, receivedPatientBillId, false, computerName, computerUserName, false);
                    Client.PatientBillsPrepaidItemsDetails.UpdateReceivedPatientChargeDetailIdById(patientBillsPrepaidItemsDetailsId, 0);

                    // A bill is queued only once, even when several details point to it or it is
                    // the invoice already added above.
                    if (!billIdsUpdated.Contains(receivedPatientBillId))
                    {
                        billIdsUpdated.Add(receivedPatientBillId);
                    }

                }
            }

            if (billIdsUpdated.Count > 0)
            {
                foreach (var billIdUpdated in billIdsUpdated)
                {
                    Client.PatientBills.Calculate(billIdUpdated, false, false, false, false, false, false, false, false, false, true, true, false, computerName, computerUserName);
                }
            }
        }
    }
}
