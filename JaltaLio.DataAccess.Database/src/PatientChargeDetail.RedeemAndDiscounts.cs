/*
 * Lists, updates and prices patient charge lines tied to a bill or quote. It returns the lines on
 * an invoice that can still be marked received and the lines whose received mark can be undone. It
 * adds refunded products back into inventory and recomputes stored discounts from insurance
 * payments. It also reads insurance, operating-room and tax charge data, removes extra generated
 * cost rows, and picks an operating-room or anesthesia discount from a facility's scheme. Each
 * method binds "?"-named parameters in a dictionary and sends fixed SQL text through Client. The
 * methods here keep no state of their own. The refund path goes from updateItemRefundsInventory to
 * getItemsRefundsUpdateInventory, then calls updateItemInventory once per returned row.
 */
using JaltaLio.DataAccess.Database.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public partial class PatientChargeDetail : DataAccessObject, IPatientChargeDetail

    {
        /// <summary>
        /// Returns the bill lines on one invoice that are not yet received and not attached to a
        /// payment. Traded, refund-trade and forfeit lines are left out, as is any line that some
        /// refund row points at. Each row carries the line id, its description, quantity, a charge
        /// type label and a resolved provider id. By default only procedure and product lines are
        /// returned.
        /// </summary>
        public DataSet GetAvailableToRedeemOnInvoice(int nInvoiceId, bool onlyProceduresAndProducts = true)
        {
            // A negative invoice id is replaced by 0 before it is bound, so the query always
            // receives a non-negative id.
            if (nInvoiceId < 0)
            {
                nInvoiceId = 0;
            }

            // The flag and charge type constants are bound as parameters. The same ?ChargeTypes
            // names serve both the ChargeType label CASE and the WHERE filter, so this one
            // dictionary covers the query whether or not the filter is stripped below.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?InvoiceId", nInvoiceId },
                { "?BillFlag", BillQuoteFlags.Bill },
                { "?ChargeTypesProcedure", ChargeTypes.Procedure },
                { "?ChargeTypesProduct", ChargeTypes.Product },
                { "?ChargeTypesMembership", ChargeTypes.Membership },
            };

            // The provider column is resolved per line. On InvoiceType 0, a procedure or product
            // with an IncomeUserId above 0 takes the enabled provider of that user, and any other
            // line takes the bill's provider. On types 1, 2 and 6, a forfeit line takes the income
            // user's provider only when its linked original is not received. A received
            // non-membership line takes ReceivedProviderId. An unreceived procedure or product
            // with an income user takes that user's provider. Example: on type 0, a product with
            // IncomeUserId 7 whose provider row is disabled gets a NULL join, so ProviderId comes
            // back as 0.
            string SQL = @"
                        SELECT
	                        PatientChargeDetail.patientchargedetailid,
	                        IFNULL(vpatientchargedetaildescriptions.description, '') AS Description, 
	                        PatientChargeDetail.Quantity,
                            CASE
                                WHEN PatientChargeDetail.ChargeTypeId = ?ChargeTypesProcedure THEN 'Service'
                                WHEN PatientChargeDetail.ChargeTypeId = ?ChargeTypesProduct THEN 'Product'
                                ELSE IFNULL(vPatientChargeDetailDescriptions.Description, '')
                            END AS ChargeType,
                            IFNULL(providers.providerId,0) AS ProviderId
                        FROM PatientBills
                        INNER JOIN PatientChargeDetail ON(PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = ?BillFlag)
                        LEFT JOIN vpatientchargedetaildescriptions ON(PatientChargeDetail.patientchargedetailid = vpatientchargedetaildescriptions.patientchargedetailid)
                        LEFT JOIN PatientChargeDetail AS OriginalPatientChargeDetail ON(OriginalPatientChargeDetail.PatientChargeDetailId = IF(PatientChargeDetail.ForFeitItem = 1, PatientChargeDetail.ForFeitItemId, IF(PatientChargeDetail.ForfeitedItem = 1, PatientChargeDetail.ForfeitedItemId, 0)))
                        LEFT JOIN Providers AS ProvidersByIncomeUserId ON(ProvidersByIncomeUserId.UserId = PatientChargeDetail.IncomeUserId AND ProvidersByIncomeUserId.UserId > 0 AND PatientChargeDetail.IncomeUserId > 0 AND ProvidersByIncomeUserId.Disabled = 0)
                        LEFT JOIN providers ON(providers.ProviderId =
	                        IFNULL(
		                        CASE
			                        WHEN PatientBills.InvoiceType = 0 THEN
				                        CASE
					                        WHEN (PatientChargeDetail.ChargeTypeId = ?ChargeTypesProcedure /*Procedure*/ OR PatientChargeDetail.ChargeTypeId = ?ChargeTypesProduct /*Product*/) AND PatientChargeDetail.IncomeUserId > 0 THEN ProvidersByIncomeUserId.ProviderId
					                        ELSE PatientBills.ProviderId
				                        END
			                        WHEN PatientBills.InvoiceType = 1 OR PatientBills.InvoiceType = 2 OR PatientBills.InvoiceType = 6 THEN
				                        CASE
					                        WHEN PatientChargeDetail.ForfeitItem = 1 OR PatientChargeDetail.ForfeitedItem = 1 THEN IF(OriginalPatientChargeDetail.Received = 0 AND PatientChargeDetail.IncomeUserId > 0, ProvidersByIncomeUserId.ProviderId, PatientBills.ProviderId)
					                        WHEN PatientChargeDetail.Received = 1 AND PatientChargeDetail.ChargeTypeId != ?ChargeTypesMembership /*Membership*/ THEN PatientChargeDetail.ReceivedProviderId
					                        WHEN PatientChargeDetail.Received = 0 AND (PatientChargeDetail.ChargeTypeId = ?ChargeTypesProcedure /*Procedure*/ OR PatientChargeDetail.ChargeTypeId = ?ChargeTypesProduct /*Product*/) AND PatientChargeDetail.IncomeUserId > 0 THEN ProvidersByIncomeUserId.ProviderId
					                        ELSE PatientBills.ProviderId
				                        END
			                        ELSE PatientBills.ProviderId
		                        END
	                        , 0)
                        )
                        WHERE 
	                        PatientBills.PatientBillId = ?InvoiceId AND
                            (IFNULL(PatientChargeDetail.Traded, 0) = 0) AND
                            (IFNULL(PatientChargeDetail.RefundTrade, 0) = 0) AND
                            (IFNULL(PatientChargeDetail.ForfeitedItem, 0) = 0) AND
                            (IFNULL(PatientChargeDetail.ForfeitItem, 0) = 0) AND
                            (IFNULL(PatientChargeDetail.Forfeited, 0) = 0) AND
	                        (PatientChargeDetail.Received = 0) AND
	                        (PatientChargeDetail.PatientBillPaymentId = 0) AND
	                        (PatientChargeDetail.ChargeTypeId = ?ChargeTypesProcedure OR PatientChargeDetail.ChargeTypeId = ?ChargeTypesProduct) AND
                            IF((SELECT COUNT(RefundItems.PatientChargeDetailId) AS COUNT FROM PatientChargeDetail AS RefundItems WHERE RefundItems.PatientBillPaymentId != 0 AND RefundItems.PatientBillPaymentIdDetail = patientchargedetail.patientchargedetailid) > 0, 1, 0) = 0;";

            // Memberships and other charge types are let through by deleting the charge type
            // condition from the SQL text; their ChargeType label then falls back to the
            // description.
            if (!onlyProceduresAndProducts)
            {
                // The search string must match the SQL text character for character, including the
                // trailing AND. If the query text is edited and they drift apart, Replace changes
                // nothing and the filter silently stays in place.
                SQL = SQL.Replace("(PatientChargeDetail.ChargeTypeId = ?ChargeTypesProcedure OR PatientChargeDetail.ChargeTypeId = ?ChargeTypesProduct) AND",
                    string.Empty);
            }

            return this.Client.GetDataSet(SQL, parameters);
        }

        /// <summary>
        /// Selects only the ids of bill lines on the invoice that are already marked received and
        /// not attached to a payment. Traded, refund-trade and forfeit lines are excluded, as are
        /// lines that a refund row points at. This is the same filter as
        /// GetAvailableToRedeemOnInvoice with Received flipped to 1 and with no charge type limit.
        /// The id is bound as given, with no clamping.
        /// </summary>
        public DataSet GetToUndoRedeemOnInvoice(int nPatientBillId)
        {
            string strSQL;
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?InvoiceId", nPatientBillId },
                { "?BillFlag", BillQuoteFlags.Bill }
            };

            // The final IF(COUNT(...) > 0, 1, 0) = 0 keeps a line only when no row with a non-zero
            // PatientBillPaymentId names it in PatientBillPaymentIdDetail.
            strSQL = @"
                        SELECT
	                        PatientChargeDetail.patientchargedetailid 
                        FROM PatientBills
                        INNER JOIN PatientChargeDetail ON(PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId AND PatientChargeDetail.BillQuoteFlag = ?BillFlag)
                        LEFT JOIN PatientChargeDetail AS OriginalPatientChargeDetail ON(OriginalPatientChargeDetail.PatientChargeDetailId = IF(PatientChargeDetail.ForFeitItem = 1, PatientChargeDetail.ForFeitItemId, IF(PatientChargeDetail.ForfeitedItem = 1, PatientChargeDetail.ForfeitedItemId, 0)))
                        WHERE 
	                        PatientBills.PatientBillId = ?InvoiceId AND
                            IFNULL(PatientChargeDetail.Traded, 0) = 0 AND
                            IFNULL(PatientChargeDetail.RefundTrade, 0) = 0 AND
                            IFNULL(PatientChargeDetail.ForfeitedItem, 0) = 0 AND
                            IFNULL(PatientChargeDetail.ForfeitItem, 0) = 0 AND
                            IFNULL(PatientChargeDetail.Forfeited, 0) = 0 AND
	                        PatientChargeDetail.Received = 1 AND
	                        PatientChargeDetail.PatientBillPaymentId = 0 AND
                            IF((SELECT COUNT(RefundItems.PatientChargeDetailId) AS COUNT FROM PatientChargeDetail AS RefundItems WHERE RefundItems.PatientBillPaymentId != 0 AND RefundItems.PatientBillPaymentIdDetail = patientchargedetail.patientchargedetailid) > 0, 1, 0) = 0;";

            return this.Client.GetDataSet(strSQL, parameters);
        }

        /// <summary>
        /// Finds the refund rows that point at the given charge line and are product lines flagged
        /// AddBackInventory. Only rows whose refunded line's UpdatedInInventory equals
        /// bRefundedItemUpdatedInInventory are included. Each row is passed to updateItemInventory
        /// with bRefund set to true, and bReduceInventory is passed through unchanged. When nothing
        /// matches, no inventory call is made.
        /// </summary>
        public void updateItemRefundsInventory(int nPatientChargeDetailId, bool bRefundedItemUpdatedInInventory, bool bReduceInventory, string strComputerName, string strComputerUserName)
        {
            DataTable dtItemsRefundsUpdateInventory;
            int nRefundedItemPatientChargeDetailId = 0;
            int nProcedureProductId = 0;
            int nIncomeFacilityId = 0;
            double dQuantity = 0.00;
            int nInventoryByConsignmentId = 0;
            // The flag narrows the rows by the refunded line's UpdatedInInventory state, not by
            // the refund row's own state.
            dtItemsRefundsUpdateInventory = getItemsRefundsUpdateInventory(nPatientChargeDetailId, bRefundedItemUpdatedInInventory);
            if ((dtItemsRefundsUpdateInventory != null) && (dtItemsRefundsUpdateInventory.Rows.Count > 0))
            {
                foreach (DataRow row in dtItemsRefundsUpdateInventory.Rows)
                {
                    nRefundedItemPatientChargeDetailId = Convert.ToInt32(row["PatientChargeDetailId"]);
                    nProcedureProductId = Convert.ToInt32(row["ProcedureProductId"]);
                    nIncomeFacilityId = Convert.ToInt32(row["IncomeFacilityId"]);
                    dQuantity = Convert.ToDouble(row["Quantity"]);
                    nInventoryByConsignmentId = Convert.ToInt32(row["InventoryByConsignmentId"]);
                    // The adjustment reason id for "Refund" is requested again for every row
                    // rather than once before the loop.
                    int nAdjId = this.Client.AdjOnHandReasons.InsertIfNeeded("Refund", true, false);
                    // The quantity moved is the refund row's own quantity. The reference id is the
                    // refund row's id, not the id of the line it refunds.
                    updateItemInventory(bReduceInventory,
                        dQuantity,                      // dQty - quantity manipulated  (typically one of the following: PatientChargeDetail quantity, Refund quantity or difference between Refund quantity and pCharge quantity)
                        nIncomeFacilityId,              // nFacilityId
                        nProcedureProductId,            // nProcedureProductId
                        nAdjId,                         // nAdjReasonId
                        nInventoryByConsignmentId,      // nInventoryByConsignmentId
                        nRefundedItemPatientChargeDetailId,  // nId - patientchargedetail reference: receiving (typically) - inserting inventory qty; distributed (otherwise) - updating inventory qty
                        true,                           // bRefund
                        strComputerName,                // strComputerName
                        strComputerUserName             // strComputerUserName
                        );
                }
            }

            // The table is cleared and disposed on every path, including when it came back empty.
            if (dtItemsRefundsUpdateInventory != null)
            {
                dtItemsRefundsUpdateInventory.Clear();
                dtItemsRefundsUpdateInventory.Dispose();
                dtItemsRefundsUpdateInventory = null;
            }
        }

        /// <summary>
        /// Selects refund rows whose PatientBillPaymentIdDetail names the given line, filtered to
        /// bill lines of product type with AddBackInventory = 1. A row is kept only when its
        /// refunded line's UpdatedInInventory equals the flag. Because the charge type is fixed by
        /// the filter, the ORDER BY effectively sorts by ascending line id. GROUP BY on the line id
        /// returns each refund row once.
        /// </summary>
        private DataTable getItemsRefundsUpdateInventory(int nRefundedItemPatientChargeDetailId, bool bRefundedItemUpdatedInInventory)
        {
            string strSQL;
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?BillQuoteFlag", BillQuoteFlags.Bill },
                { "?ChargeTypeId", ChargeTypes.Product },
                { "?PatientBillPaymentIdDetail", nRefundedItemPatientChargeDetailId },
                { "?UpdatedInInventory", bRefundedItemUpdatedInInventory }
            };
            // The inner join also drops refund rows whose PatientBillPaymentIdDetail names no
            // existing line.
            strSQL = @"
                SELECT pcd.PatientChargeDetailId, pcd.ProcedureProductId, pcd.IncomeFacilityId, pcd.Quantity, pcd.InventoryByConsignmentId
                FROM PatientChargeDetail AS pcd
                INNER JOIN PatientChargeDetail AS RefundedItem ON (RefundedItem.PatientChargeDetailId = pcd.PatientBillPaymentIdDetail)
                WHERE pcd.BillQuoteFlag = ?BillQuoteFlag
                    AND pcd.ChargeTypeId = ?ChargeTypeId
                    AND pcd.AddBackInventory = 1
                    AND pcd.PatientBillPaymentIdDetail = ?PatientBillPaymentIdDetail
                    AND RefundedItem.UpdatedInInventory = ?UpdatedInInventory
                GROUP BY pcd.PatientChargeDetailId
                ORDER BY pcd.ChargeTypeId, pcd.PatientChargeDetailId;";
            return Client.GetDataTable(strSQL, parameters);
        }

        /// <summary>
        /// Resets a line to unreceived by setting Received to 0, the date to '1900-01-01' and the
        /// provider to 0. After this the line can meet the Received = 0 condition of
        /// GetAvailableToRedeemOnInvoice again, if its other flags allow. The provider query then
        /// resolves the line through its unreceived branches.
        /// </summary>
        private void clearReceivedById(int nPatientChargeDetailId)
        {
            string strSQL = "UPDATE PatientChargeDetail SET Received = 0, ReceivedDate = '1900-01-01', ReceivedProviderId = 0 WHERE PatientChargeDetailId = ?PatientChargeDetailId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>{
                    { "?PatientChargeDetailId", nPatientChargeDetailId },
                };

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Writes the given value as-is with no validation, so 0 or any other id is stored
        /// unchanged. An unknown line id updates nothing.
        /// </summary>
        public void UpdateReceivedQuantityExceededItemIdById(int nPatientChargeDetailId, int nReceivedQuantityExceededItemId)
        {
            string strSQL = "UPDATE patientchargedetail SET ReceivedQuantityExceededItemId = ?ReceivedQuantityExceededItemId WHERE patientchargedetailid = ?patientchargedetailid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "?ReceivedQuantityExceededItemId", nReceivedQuantityExceededItemId },
                    { "?patientchargedetailid", nPatientChargeDetailId }
                };

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Overwrites DiagCode for one line with whatever value is passed.
        /// </summary>
        private void updateDiagCodeById(int nPatientChargeDetailId, int nDiagCode)
        {
            string strSQL = "UPDATE PatientChargeDetail SET DiagCode = ?DiagCode WHERE PatientChargeDetailId = ?PatientChargeDetailId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>{
                    { "?DiagCode", nDiagCode },
                    { "?PatientChargeDetailId", nPatientChargeDetailId },
                };

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Counts detail rows for one sales package. The inner join leaves out details whose
        /// package row does not exist, and COUNT(*) yields 0 when there are none.
        /// </summary>
        private int CountSalesPackageDetails(int nSalesPackageId)
        {
            string strSQL = @"
                SELECT COUNT(*)
                FROM salespackagedetails
                    INNER JOIN salespackages ON(salespackages.salespackageid = salespackagedetails.salespackageid)
                WHERE salespackagedetails.SalesPackageId = ?nSalesPackageId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>{
                    { "?nSalesPackageId", nSalesPackageId },
                };

            return Client.GetValue<int>(strSQL, parameters);
        }

        /// <summary>
        /// Returns the line ids for one bill or quote and flag. The list is empty, never null, when
        /// the table is null or has no rows.
        /// </summary>
        private List<int> getIdsByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            List<int> lstRes = new List<int>();
            string strSQL = "SELECT Patientchargedetailid FROM patientchargedetail WHERE PatientBillQuoteId = ?PatientBillQuoteId AND BillQuoteFlag = ?BillQuoteFlag;";

            Dictionary<string, object> parameters = new Dictionary<string, object>{
                    { "?PatientBillQuoteId", nPatientBillQuoteId },
                    { "?BillQuoteFlag", nBillQuoteFlag }
                };

            DataTable dtItems = Client.GetDataTable(strSQL, parameters);

            if ((dtItems != null) && (dtItems.Rows.Count > 0))
            {
                // The column is selected as "Patientchargedetailid" but read as
                // "PatientChargeDetailId". DataTable column lookup falls back to a
                // case-insensitive match, so this works. Field<int> throws on a NULL or on a value
                // whose type is not Int32.
                lstRes = dtItems.AsEnumerable().Select(row => row.Field<int>("PatientChargeDetailId")).ToList();
            }

            return lstRes;
        }

        /// <summary>
        /// Sets TotalDiscount to the largest Discount among the line's insurance payment detail
        /// rows that are not refunds and have DeletedUserId = 0, or to 0 when none exist. Example:
        /// two qualifying rows with discounts 10 and 25 store 25, not 35.
        /// </summary>
        private void updateTotalDiscountById(int nPatientChargeDetailId)
        {
            string strSQL = @"
                UPDATE patientchargedetail 
                    SET TotalDiscount = 
                                    (SELECT IFNULL(MAX(PatientBillPaymentDetail.Discount), 0) AS Dscount FROM PatientBillPaymentDetail
                                        INNER JOIN PatientBillPayments ON PatientBillPaymentDetail.PatientBillPaymentId = PatientBillPayments.PatientBillPaymentId
                                    WHERE
                                        PatientBillPaymentDetail.PatientChargeDetailId = ?PatientChargeDetailId AND
                                        PatientBillPayments.InsurancePayment = 1 AND
                                        PatientBillPayments.Refund = 0 AND
                                        PatientBillPayments.DeletedUserId = 0)
                WHERE PatientChargeDetailId = ?PatientChargeDetailId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>{
                    { "?PatientChargeDetailId", nPatientChargeDetailId },
                };

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Returns one row per line on the bill or quote that is not attached to a payment.
        /// MaxAllowed and MaxDiscount are the highest Allowed and Discount values across insurance
        /// payments with deleteduserid &lt;= 0, each 0 when there are none. The Total...,
        /// InsuranceDue and PatientDue columns are constant 0.00, so the result has those columns
        /// without computing them. Modifiers are joined with single spaces, so Modifier1 "25" and
        /// three empty modifiers give "25" followed by three spaces. MySQL CONCAT yields NULL if
        /// any modifier is NULL.
        /// </summary>
        private DataSet getOtherInsurancePaymentItems(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            string strSQL = @"
                SELECT
                    PatientChargeDetail.PatientChargeDetailId,
                    DATE(PatientChargeDetail.StartDate) AS ServiceDate,
                    vpatientchargedetaildescriptions.description AS Description,
                    CONCAT(PatientChargeDetail.Modifier1,' ', PatientChargeDetail.Modifier2,' ', PatientChargeDetail.Modifier3,' ', PatientChargeDetail.Modifier4) AS Modifiers,
                    PatientChargeDetail.Quantity AS Quantity,
                    PatientChargeDetail.TotalPrice,
                    IFNULL(
                        (SELECT IFNULL(MAX(PatientBillPaymentDetail.Allowed), 0) FROM PatientBillPaymentDetail
                        INNER JOIN PatientBillPayments ON (
                            PatientBillPaymentDetail.PatientBillPaymentId = PatientBillPayments.PatientBillPaymentId
                            AND PatientBillPayments.InsurancePayment = 1
                            AND PatientBillPayments.deleteduserid <= 0 )
                        WHERE
                        PatientBillPaymentDetail.PatientChargeDetailId = PatientChargeDetail.patientchargedetailid)
                    , 0 ) AS MaxAllowed,
                    IFNULL(
                        (SELECT IFNULL(MAX(PatientBillPaymentDetail.Discount), 0) FROM PatientBillPaymentDetail
                        INNER JOIN PatientBillPayments ON (
                            PatientBillPaymentDetail.PatientBillPaymentId = PatientBillPayments.PatientBillPaymentId
                            AND PatientBillPayments.InsurancePayment = 1
                            AND PatientBillPayments.deleteduserid <= 0 )
                        WHERE
                        PatientBillPaymentDetail.PatientChargeDetailId = PatientChargeDetail.patientchargedetailid)
                    , 0 ) AS MaxDiscount,
                    0.00 AS TotalAdjustments,
                    0.00 AS TotalDeductible,
                    0.00 AS TotalCopay,
                    0.00 AS TotalCoinsurance,
                    0.00 AS TotalPayment,
                    0.00 AS TotalBalanceDue,
                    0.00 AS InsuranceDue,
                    0.00 AS PatientDue
                FROM
                    PatientChargeDetail
                LEFT JOIN
                    vpatientchargedetaildescriptions ON(patientchargedetail.patientchargedetailid = vpatientchargedetaildescriptions.patientchargedetailid)
                WHERE
                    patientbillquoteid = ?PatientBillId AND
                    billquoteflag = ?billquoteflag AND
                    PatientChargeDetail.PatientBillPaymentId = 0
                ORDER BY chargetypeid, patientchargedetailid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "?PatientBillId", nPatientBillQuoteId },
                    { "?billquoteflag", nBillQuoteFlag }
                };

            return Client.GetDataSet(strSQL, parameters);
        }

        /// <summary>
        /// Totals one line's insurance activity across every payment except nPatientBillPaymentId.
        /// Adjustments sums units times amount over the line's adjustment rows on non-deleted
        /// payments of any kind. The other four columns sum the line's insurance payment detail on
        /// the given bill. With no GROUP BY, the aggregates always form a single row, and IFNULL
        /// turns empty sums into 0. Example: adjustments of 2 x 5.00 and 1 x 3.00 give Adjustments
        /// 13.00.
        /// </summary>
        private DataRow getOtherInsurancePaymentItemTotals(int nPatientBillQuoteId, int nPatientBillPaymentId, int nPatientChargeDetailId)
        {
            string strSQL = @"
                SELECT
                    IFNULL((
                        SELECT IFNULL(SUM(IFNULL((PatientBillPaymentDetailAdjustments.units * PatientBillPaymentDetailAdjustments.amount), 0 )), 0)
                        FROM PatientBillPaymentDetailAdjustments
                        INNER JOIN PatientBillPayments ON PatientBillPaymentDetailAdjustments.PatientBillPaymentId = PatientBillPayments.PatientBillPaymentId
                        WHERE
                            PatientBillPaymentDetailAdjustments.PatientChargeDetailId = ?PatientChargeDetail AND
                            PatientBillPaymentDetailAdjustments.PatientBillPaymentId != ?PatientBillPaymentId AND
                            PatientBillPayments.deleteduserid <= 0
                        ),
                        0) AS Adjustments,
                    IFNULL(SUM(patientbillpaymentdetail.deductible), 0) AS Deductible,
                    IFNULL(SUM(patientbillpaymentdetail.copay), 0) AS Copay,
                    IFNULL(SUM(patientbillpaymentdetail.coinsurance), 0) AS CoInsurance,
                    IFNULL(SUM(patientbillpaymentdetail.payment), 0) AS Payment
                FROM
                    PatientBillPaymentDetail
                INNER JOIN PatientBillPayments ON (
                    PatientBillPaymentDetail.PatientBillPaymentId = PatientBillPayments.PatientBillPaymentId
                    AND PatientBillPayments.InsurancePayment = 1
                    AND PatientBillPayments.deleteduserid <= 0 )
                WHERE
                    PatientBillPaymentDetail.PatientBillId = ?PatientBillId AND
                    PatientBillPaymentDetail.PatientBillPaymentId != ?PatientBillPaymentId AND
                    PatientBillPaymentDetail.PatientChargeDetailId = ?PatientChargeDetail;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
                {
                    { "?PatientBillId", nPatientBillQuoteId },
                    { "?PatientBillPaymentId", nPatientBillPaymentId },
                    { "?PatientChargeDetail", nPatientChargeDetailId }
                };

            return Client.GetDataRow(strSQL, parameters);
        }

        /// <summary>
        /// Returns every line of one charge type on the bill or quote, with the fields needed to
        /// reprice it. There is no filter on payment, trade or forfeit flags.
        /// </summary>
        private DataTable getUpdatePriceItems(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType)
        {
            string strSQL = @"
                SELECT 
                    PatientChargeDetailId, ProcedureProductId, Quantity, Fixed
                FROM patientchargedetail
                WHERE patientbillquoteid = ?patientbillid
                    AND billquoteflag = ?billquoteflag
                        AND chargetypeid = ?chargetypeid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>{
                    { "?patientbillid", nPatientBillQuoteId },
                    { "?billquoteflag", nBillQuoteFlag },
                    { "?chargetypeid", nChargeType },
                };

            return Client.GetDataTable(strSQL, parameters);
        }

        /// <summary>
        /// Overwrites all five price fields of one line with the values given. Nothing here checks
        /// that TotalPrice, TotalDiscount and TotalAmount agree with each other.
        /// </summary>
        private void updatePriceItem(int nPatientChargeDetailId, double dPrice, double dNumHours, double dTotalPrice, double dTotalDiscount, double dTotalAmount)
        {
            string strSQL = "UPDATE patientchargedetail SET PriceEach = ?priceeach, ExpNumHours = ?expnumhours, TotalPrice = ?totalprice, TotalDiscount = ?totaldiscount, TotalAmount = ?totalamount WHERE patientchargedetailid = ?patientchargedetailid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>{
                    { "?patientchargedetailid", nPatientChargeDetailId },
                    { "?priceeach", dPrice },
                    { "?expnumhours", dNumHours },
                    { "?totalprice", dTotalPrice },
                    { "?totaldiscount", dTotalDiscount },
                    { "?totalamount", dTotalAmount }
                };

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Reads the facility's operating-room fee type, discount scheme id and the five
        /// sliding-scale discount columns.
        /// </summary>
        private DataRow getORDiscountsByFacilityId(int nFacilityId)
        {
            string strSQL = @"
                SELECT orfeetype, ordiscountschemeid, ordiscount1, ordiscount2, ordiscount3, ordiscount4, ordiscount5
                FROM servicefacilities 
                WHERE servicefacilityid = ?servicefacilityid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?servicefacilityid", nFacilityId }
            };

            return Client.GetDataRow(strSQL, parameters);
        }

        /// <summary>
        /// Returns the unpaid lines of one charge type that are not traded, refund-traded or
        /// forfeited. hours is expnumhours times quantity, so 1.5 hours with quantity 2 gives 3.
        /// facilitycost is the facility's OR cost for that procedure, or 0 when the facility has no
        /// matching row.
        /// </summary>
        private DataTable getORProcedureCharges(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType, int NFacilityId)
        {
            string strSQL = @"
                SELECT 
                    patientchargedetailid, priceeach, (expnumhours * quantity) As hours, IFNULL(servicefacilityprocedures.orcost, 0) as facilitycost
                FROM patientchargedetail
                LEFT JOIN servicefacilityprocedures ON (patientchargedetail.procedureproductid = servicefacilityprocedures.proceduresubid AND servicefacilityprocedures.servicefacilityid = ?servicefacilityid)
                WHERE billquoteflag = ?billquoteflag AND patientbillquoteid = ?patientbillquoteid AND chargetypeid = ?chargetypeid AND PatientBillPaymentId = 0 AND IFNULL(Traded, 0) = 0 AND IFNULL(RefundTrade, 0) = 0 
                AND IFNULL(Forfeited, 0) = 0 AND IFNULL(ForfeitItem, 0) = 0 AND IFNULL(ForfeitedItem, 0) = 0 
                ORDER BY patientchargedetail.chargetypeid, patientchargedetail.patientchargedetailid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>{
                    { "?servicefacilityid", NFacilityId },
                    { "?billquoteflag", nBillQuoteFlag },
                    { "?patientbillquoteid", nPatientBillQuoteId },
                    { "?chargetypeid", nChargeType },
                };

            return Client.GetDataTable(strSQL, parameters);
        }

        /// <summary>
        /// Reads the tax fields of the unpaid lines of one charge type that were not entered by a
        /// user. This is the same filter deleteDuplicatedCostItems uses, so an id taken from this
        /// row can be passed there as the row to keep.
        /// </summary>
        private DataRow getTaxDetailByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType)
        {
            string strSQL = @"
                SELECT patientchargedetailid, tax1, tax2
                FROM patientchargedetail
                WHERE billquoteflag = ?billquoteflag 
                    AND patientbillquoteid = ?patientbillquoteid 
                    AND chargetypeid = ?chargetypeid 
                    AND NOT UserEntry 
                    AND PatientBillPaymentId = 0;";

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?billquoteflag", nBillQuoteFlag },
                { "?patientbillquoteid", nPatientBillQuoteId },
                { "?chargetypeid", nChargeType }
            };

            return Client.GetDataRow(strSQL, parameters);
        }

        /// <summary>
        /// Deletes every unpaid, non-user-entered line of the given charge type on the bill or
        /// quote except the one id passed in. User-entered lines and lines attached to a payment
        /// are never removed. If the id passed in matches no qualifying row, every qualifying row
        /// is deleted.
        /// </summary>
        private void deleteDuplicatedCostItems(int nPatientChargeDetailId, int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType)
        {
            string strSQL = @"
                    DELETE FROM patientchargedetail
                    WHERE billquoteflag = ?billquoteflag 
                        AND patientbillquoteid = ?patientbillquoteid 
                        AND chargetypeid = ?chargetypeid 
                        AND patientchargedetailid != ?patientchargedetailid 
                        AND NOT UserEntry
                        AND PatientBillPaymentId = 0;";

            Dictionary<string, object> parameters = new Dictionary<string, object>{
                    { "?billquoteflag", nBillQuoteFlag },
                    { "?patientbillquoteid", nPatientBillQuoteId },
                    { "?chargetypeid", nChargeType },
                    { "?patientchargedetailid", nPatientChargeDetailId },
                };

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Picks the operating-room discount for a facility. Scheme 2 takes a flat percentage by
        /// its stored id. Scheme 3 maps the procedure count to a sliding column: 0 gives 0, 1 to 4
        /// give ordiscount1 to ordiscount4, and anything else gives ordiscount5. Any other scheme,
        /// or a missing facility, gives 0. Example: with scheme 3 and 7 procedures, ordiscount5 is
        /// returned.
        /// </summary>
        private double getORSlidingDiscount(int nFacilityId, int nProceduresCount, int orType)
        {
            int nFlatDiscountPctId = 0;
            double dOrDiscount = 0.00;

            // The full facility row is read here because the flat percentage id column is not
            // among the columns selected by getORDiscountsByFacilityId.
            DataRow drFacility = Client.ServiceFacilities.GetById(nFacilityId);

            if (drFacility != null)
            {
                switch (Convert.ToInt32(drFacility["ordiscountschemeid"]))
                {
                    case 2: // Flat Discount %
                        {
                            nFlatDiscountPctId = Convert.ToInt32(drFacility["ordiscountpctid"]);
                            break;
                        }
                    case 3: // Sliding discount scale
                        {
                            // An orType of 1 gets no sliding discount, so the result stays 0.00
                            // under scheme 3.
                            if (orType != 1)
                            {
                                switch (nProceduresCount)
                                {
                                    case 0:
                                        {
                                            dOrDiscount = 0.00;
                                            break;
                                        }
                                    case 1:
                                        {
                                            dOrDiscount = Convert.ToDouble(drFacility["ordiscount1"]);
                                            break;
                                        }
                                    case 2:
                                        {
                                            dOrDiscount = Convert.ToDouble(drFacility["ordiscount2"]);
                                            break;
                                        }
                                    case 3:
                                        {
                                            dOrDiscount = Convert.ToDouble(drFacility["ordiscount3"]);
                                            break;
                                        }
                                    case 4:
                                        {
                                            dOrDiscount = Convert.ToDouble(drFacility["ordiscount4"]);
                                            break;
                                        }

                                    // Besides counts of 5 and above, negative counts also land
                                    // here and take ordiscount5.
                                    default:
                                        {
                                            dOrDiscount = Convert.ToDouble(drFacility["ordiscount5"]);
                                            break;
                                        }
                                }
                            }

                            break;
                        }
                }
            }

            // Only scheme 2 sets a flat id, so the flat discount replaces the result only on that
            // path, and only when the stored id is above 0.
            if (nFlatDiscountPctId > 0)
            {
                dOrDiscount = Client.FlatDiscountPct.GetDiscountById(nFlatDiscountPctId);
            }

            return dOrDiscount;
        }

        /// <summary>
        /// Picks the anesthesia discount with the same rules as getORSlidingDiscount, reading the
        /// anesthesia scheme, percentage id and discount columns. The flat lookup sits inside the
        /// facility check, but with no facility the id stays 0, so the result is 0 either way.
        /// </summary>
        private double getAnesthesiaSlidingDiscount(int nFacilityId, int nProceduresCount, int nAnesthesiaType)
        {
            int nFlatDiscountPctId = 0;
            double dOrDiscount = 0.00;

            DataRow drFacility = Client.ServiceFacilities.GetById(nFacilityId);

            if (drFacility != null)
            {
                switch (Convert.ToInt32(drFacility["anesthesiadiscountschemeid"]))
                {
                    case 2: // Flat Discount %
                        {
                            nFlatDiscountPctId = Convert.ToInt32(drFacility["anesthesiadiscountpctid"]);
                            break;
                        }
                    case 3: // Sliding discount scale
                        {
                            // An anesthesia type of 1 skips the sliding scale and keeps 0.00.
                            if (nAnesthesiaType != 1)
                            {
                                switch (nProceduresCount)
                                {
                                    case 0:
                                        {
                                            dOrDiscount = 0.00;
                                            break;
                                        }
                                    case 1:
                                        {
                                            dOrDiscount = Convert.ToDouble(drFacility["anesthesiadiscount1"]);
                                            break;
                                        }
                                    case 2:
                                        {
                                            dOrDiscount = Convert.ToDouble(drFacility["anesthesiadiscount2"]);
                                            break;
                                        }
                                    case 3:
                                        {
                                            dOrDiscount = Convert.ToDouble(drFacility["anesthesiadiscount3"]);
                                            break;
                                        }
                                    case 4:
                                        {
                                            dOrDiscount = Convert.ToDouble(drFacility["anesthesiadiscount4"]);
                                            break;
                                        }

                                    // Counts of 5 and above, and negative counts, take
                                    // anesthesiadiscount5.
                                    default:
                                        {
                                            dOrDiscount = Convert.ToDouble(drFacility["anesthesiadiscount5"]);
                                            break;
                                        }
                                }
                            }

                            break;
                        }
                }

                // As with the OR discount, a positive flat id can only come from scheme 2, and it
                // replaces the result.
                if (nFlatDiscountPctId > 0)
                {
                    dOrDiscount = Client.FlatDiscountPct.GetDiscountById(nFlatDiscountPctId);
                }
            }

            return dOrDiscount;
        }
    }
}
