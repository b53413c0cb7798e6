/*
 * Keeps patient charge detail rows in step with bills, payments, trades and stock, mostly through
 * parameterised SQL run by Client. Trading a line marks the old row as traded and writes a negated
 * refund row that points back to it. When the line is a product that had already changed stock,
 * the quantity is added back through the inventory helpers. The income user, seller and income
 * facility are only written into rows whose value is still below 1, so values already set are
 * kept. The inventory helpers change InventoryByLocation first and then set the row's
 * UpdatedInInventory flag, so the flag shows whether that row has already moved stock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database {
    public partial class PatientChargeDetail : DataAccessObject, IPatientChargeDetail {


        #region Public Functions

        /// <summary>
        /// Trades one charge line for another on the bill nPatientBillId. It marks the old row as
        /// traded by the new one, fills in missing income and seller fields on the new row when the
        /// bill is locked, posts a refund that reverses the old row, and then may put the old row's
        /// quantity back into stock.
        /// </summary>
        public void TradeById(int nPatientBillId, int nInvoiceType, int nPatientChargeDetailIdTraded, int nPatientChargeDetailIdNew,
            string strComputerName, string strComputerUserName) {

            // The traded link is written before the refund is inserted. The refund below reads its
            // values from the traded row, not from this link.
            UpdateTradedById(nPatientChargeDetailIdTraded, nPatientChargeDetailIdNew);

            // Only a locked bill has its income user, seller and income facility filled in here.
            // Each of these calls is limited to the new detail row and only touches fields that
            // are still below 1.
            if (Convert.ToBoolean(Client.PatientBills.GetFieldsValuesById(nPatientBillId, "Locked")["Locked"])) {
                setIncomeGenerator(nPatientBillId, BillQuoteFlags.Bill, nPatientChargeDetailIdNew);
                setSellerUserId(nPatientBillId, BillQuoteFlags.Bill, nPatientChargeDetailIdNew);
                setIncomeFacilityId(nPatientBillId, BillQuoteFlags.Bill, nPatientChargeDetailIdNew);
            }

            // These defaults stay in place if the traded row is not found. In that case the refund
            // is still inserted, with zero amounts and quantity.
            int nChargeTypeId = 0, nProcedureProductId = 0, nExpNumHours = 0, nInventoryByConsignmentId = 0,
                nIncomeUserId = 0, nIncomeFacilityId = 0, nSellerUserId = 0;
            double dQuantity = 0, dTotalDiscount = 0, dTotalAmount = 0, dTaxAmount1 = 0, dTaxAmount2 = 0, dTaxAmount = 0;
            bool bTax1 = false, bTax2 = false, bUpdatedInInventory = false;

            string strDescription = "";

            DataRow drTradedValues = GetById(nPatientChargeDetailIdTraded);
            if (drTradedValues != null) {
                nChargeTypeId = Convert.ToInt32(drTradedValues["ChargeTypeId"]);
                nProcedureProductId = Convert.ToInt32(drTradedValues["ProcedureProductId"]);
                // The "Trade: " prefix marks the refund line's description. For example, "Implant"
                // becomes "Trade: Implant".
                strDescription = "Trade: " + Convert.ToString(drTradedValues["Description"]);
                dQuantity = Convert.ToDouble(drTradedValues["Quantity"]);
                nExpNumHours = Convert.ToInt32(drTradedValues["Expnumhours"]);
                dTotalDiscount = Convert.ToDouble(drTradedValues["TotalDiscount"]);
                dTotalAmount = Convert.ToDouble(drTradedValues["TotalAmount"]);
                bTax1 = Convert.ToBoolean(drTradedValues["Tax1"]);
                bTax2 = Convert.ToBoolean(drTradedValues["Tax2"]);
                dTaxAmount1 = Convert.ToDouble(drTradedValues["TaxAmount1"]);
                dTaxAmount2 = Convert.ToDouble(drTradedValues["TaxAmount2"]);
                dTaxAmount = Convert.ToDouble(drTradedValues["TaxAmount"]);
                nIncomeUserId = Convert.ToInt32(drTradedValues["IncomeUserId"]);
                nIncomeFacilityId = Convert.ToInt32(drTradedValues["IncomeFacilityId"]);
                nSellerUserId = Convert.ToInt32(drTradedValues["SellerUserId"]);
                nInventoryByConsignmentId = Convert.ToInt32(drTradedValues["InventoryByConsignmentId"]);
                bUpdatedInInventory = Convert.ToBoolean(drTradedValues["UpdatedInInventory"]);
            }

            // The gross price is the amount plus both taxes. For example, TotalAmount 100 +
            // TaxAmount1 5 + TaxAmount2 3 = 108, so the refund is written with -108 for both its
            // price arguments.
            double dTotalPrice = dTotalAmount + dTaxAmount1 + dTaxAmount2;
            DateTime currentDate = Client.JaltaLioClock.GetServerDateTime();

            // Each quantity, money and tax value is negated so the refund row cancels the traded
            // row on the bill. Both the traded id and the consignment id are passed so the refund
            // can be traced back to the original.
            int nPatientChargeDetailIdRefund = this.InsertRefund(nPatientBillId, BillQuoteFlags.Bill, nPatientChargeDetailIdTraded,
                                            nChargeTypeId, nProcedureProductId,
                                            -dQuantity, -dTotalPrice, -dTotalDiscount,
                                            -dTotalPrice, nExpNumHours, nIncomeUserId, nIncomeFacilityId,
                                            currentDate, bTax1, bTax2, -dTaxAmount1, -dTaxAmount2, -dTaxAmount, nSellerUserId, strDescription,
                                            0, true, nPatientChargeDetailIdTraded, nInventoryByConsignmentId,
                                            true, ChargeTypes.Product);

            bool bAddBackInventory = false;
            // Stock is restored only when all of these hold: the row is a product, the invoice is
            // an accounting estimate or a cash receipt, and the original sale had already reduced
            // inventory. Otherwise nothing is given back that was never taken.
            if (nChargeTypeId == ChargeTypes.Product && (nInvoiceType == PatientBills.AccountingEstimate || nInvoiceType == PatientBills.CashReceipt) && bUpdatedInInventory) {
                bAddBackInventory = true;
            }
            if (bAddBackInventory) {
                // Looks up the "Trade" adjustment reason, creating it if needed, so that the stock
                // change is recorded under that reason.
                int nAdjutmentReasonId = Client.AdjOnHandReasons.InsertIfNeeded("Trade", true, false);
                // Passing -dQuantity with reduceInventory true negates it twice. A traded quantity
                // of 2 becomes +2, so stock at the income facility goes up by 2. The refund row,
                // not the traded row, is then flagged UpdatedInInventory.
                updateItemInventory(true, -dQuantity, nIncomeFacilityId, nProcedureProductId, nAdjutmentReasonId,
                    nInventoryByConsignmentId, nPatientChargeDetailIdRefund, true, strComputerName, strComputerUserName);
            }
        }

        /// <summary>
        /// Returns every row of the given charge type for one bill or quote, ordered by
        /// PatientChargeDetailId. Unlike the id list below, it includes rows tied to a payment, so
        /// callers can tell them apart by PatientBillPaymentId.
        /// </summary>
        public DataSet GetProcedureProductItemsByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType) {
            string strSQL = @"SELECT ProcedureProductId, Quantity, Cost, PatientBillPaymentId, IncomeUserId, AddBackInventory, SellerUserId FROM PatientChargeDetail " +
                "WHERE PatientBillQuoteId = ?PatientBillQuoteId AND BillQuoteFlag = ?BillQuoteFlag " +
                "AND ChargeTypeId = ?ChargeTypeId ORDER BY PatientChargeDetailId;";

            Dictionary<string, object> prms =
                new Dictionary<string, object> { { "?PatientBillQuoteId", nPatientBillQuoteId }, { "?BillQuoteFlag", nBillQuoteFlag }, { "?ChargeTypeId", nChargeType } };
            DataSet ds = this.Client.GetDataSet(strSQL, prms);
            return ds;
        }

        /// <summary>
        /// Returns the product or procedure ids of rows that are not tied to any payment
        /// (PatientBillPaymentId = 0). If nothing matches, the list is empty rather than null.
        /// </summary>
        public List<int> GetProcedureProductIdsByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType) {
            List<int> listProcedureProductId = new List<int>();

            string sql = @"SELECT ProcedureProductId FROM PatientChargeDetail " +
                "WHERE PatientBillQuoteId = ?PatientBillQuoteId AND BillQuoteFlag = ?BillQuoteFlag " +
                "AND ChargeTypeId = ?ChargeTypeId AND PatientBillPaymentId = 0;";

            Dictionary<string, object> prms =
                new Dictionary<string, object> { { "?PatientBillQuoteId", nPatientBillQuoteId }, { "?BillQuoteFlag", nBillQuoteFlag }, { "?ChargeTypeId", nChargeType } };

            DataTable dt = this.Client.GetDataTable(sql, prms);
            if (dt != null && dt.Rows.Count > 0) {
                listProcedureProductId = dt.AsEnumerable().Select(row => row.Field<int>("ProcedureProductId")).ToList();
            }

            return listProcedureProductId;
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Reads the given comma-separated columns of one row. The column list is pasted into the
        /// SQL text because column names cannot be bound as parameters; only the id is a parameter.
        /// Returns whatever Client.GetDataRow gives when no row matches, and every caller here
        /// checks for null.
        /// </summary>
        private DataRow getFieldValuesById(string strFields, int nPatientChargeDetailId) {
            string sql = "SELECT ?Fields FROM PatientChargeDetail WHERE PatientChargeDetailId = ?PatientChargeDetailId;";
            sql = sql.Replace("?Fields", strFields);
            Dictionary<string, object> prms = new Dictionary<string, object>() { { "?PatientChargeDetailId", nPatientChargeDetailId } };
            return Client.GetDataRow(sql, prms);
        }

        /// <summary>
        /// In spite of the alias "count", this adds up Quantity across the matching rows. For
        /// example, rows with quantities 2 and 3 give 5.
        /// </summary>
        private int countByPatientBillQuoteIdAndChageType(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType) {
            int ret = 0;
            string sql = "SELECT SUM(Quantity) AS count FROM PatientChargeDetail WHERE PatientBillQuoteId = ?patientbillquoteid AND BillQuoteFlag = ?billquoteflag AND ChargeTypeId = ?chargetypeid;";
            Dictionary<string, object> prms = new Dictionary<string, object>() { { "?patientbillquoteid", nPatientBillQuoteId }, { "?billquoteflag", nBillQuoteFlag }, { "?chargetypeid", nChargeType } };
            DataRow dr = Client.GetDataRow(sql, prms);
            if (dr != null) {
                try {
                    // SUM gives NULL when no rows match. Convert.ToInt32 then throws on DBNull,
                    // and the catch leaves the result at 0. Fractional sums are rounded by
                    // Convert.ToInt32.
                    ret = Convert.ToInt32(dr[0]);
                } catch {
                }
            }
            return ret;
        }

        /// <summary>
        /// Sets the diagnosis code on every row of the bill or quote with the given procedure code,
        /// flag and charge type, not on just one row.
        /// </summary>
        private void updateDiagCodeByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeTypeId, string strProcCode, int nDiagCode) {
            string sql = "UPDATE PatientChargeDetail SET diagcode = ?diagcode WHERE patientbillquoteid = ?patientbillquoteid AND proccode = ?procode AND BillQuoteFlag = ?BillQuoteFlag AND ChargeTypeId = ?ChargeTypeId";
            Dictionary<string, object> prms = new Dictionary<string, object>() { { "?diagcode", nDiagCode }, { "?patientbillquoteid", nPatientBillQuoteId }, 
                        { "?procode", strProcCode }, { "?BillQuoteFlag", nBillQuoteFlag }, { "?ChargeTypeId", nChargeTypeId } };
            Client.Execute(sql, prms);
        }

        /// <summary>
        /// Both the id and the bill/quote flag must match, so a row under the other flag does not
        /// yield its parent id.
        /// </summary>
        private int getPatientBillQuoteIdById(int nPatientChargeDetailId, int nBillQuoteFlag) {
            string sql = "SELECT PatientBillQuoteId FROM PatientChargeDetail WHERE PatientChargeDetailId = ?PatientChargeDetailId AND BillQuoteFlag = ?BillQuoteFlag;";
            Dictionary<string, object> prms = new Dictionary<string, object>() { { "?PatientChargeDetailId", nPatientChargeDetailId }, { "?BillQuoteFlag", nBillQuoteFlag } };


            return Client.GetValue<int>(sql, prms);
        }

        /// <summary>
        /// Marks the not-yet-received lines of a bill or quote as received on dtInvoiceDate. This
        /// happens only for invoice types 0 and 3 and for the two named invoice types; any other
        /// type leaves the rows unchanged.
        /// </summary>
        public void setAsReceived(int nPatientBillQuoteId, int nBillQuoteFlag, int nInvoiceType, DateTime dtInvoiceDate) {
            switch (nInvoiceType) {
                case 0:
                case 3:
                case PatientBills.PaymentsRefundsAdjustments:
                case PatientBills.ReversingEntries:
                    // Rows that were traded away or are trade refunds are skipped. IFNULL counts a
                    // NULL flag as 0, and "NOT Received" keeps the first received date on rows
                    // already marked.
                    string sql = @"UPDATE PatientChargeDetail SET Received = 1, ReceivedDate = ?ReceivedDate WHERE PatientBillQuoteId = ?PatientBillQuoteId AND BillQuoteFlag = ?BillQuoteFlag AND NOT Received AND IFNULL(Traded, 0) = 0 AND IFNULL(RefundTrade, 0) = 0;";
                    Dictionary<string, object> prms = new Dictionary<string, object>() { { "?ReceivedDate", dtInvoiceDate }, { "?PatientBillQuoteId", nPatientBillQuoteId }, { "?BillQuoteFlag", nBillQuoteFlag } };
                    Client.Execute(sql, prms);
                    break;                
            }
        }

        /// <summary>
        /// Clears the income user and income facility so they can be filled in again.
        /// </summary>
        public void resetIncomeGenerator(int nPatientBillQuoteId, int nBillQuoteFlag, int nInvoiceType) {
            string sql = "";
            Dictionary<string, object> prms = new Dictionary<string, object>();
            // For payment, refund and adjustment invoices and for reversing entries, every row of
            // the bill is cleared. For other invoice types, only the OR fee, anesthesia, assistant
            // and recovery rows are cleared.
            if (nInvoiceType == PatientBills.PaymentsRefundsAdjustments || nInvoiceType == PatientBills.ReversingEntries) {

                sql = @"UPDATE PatientChargeDetail SET IncomeUserId = 0, IncomeFacilityId = 0 
                            WHERE PatientBillQuoteId = ?PatientBillQuoteId AND BillQuoteFlag = ?BillQuoteFlag;";
                prms = new Dictionary<string, object>() { { "?PatientBillQuoteId", nPatientBillQuoteId },
                    { "?BillQuoteFlag", nBillQuoteFlag } };

            }else {

                sql = @"UPDATE PatientChargeDetail SET IncomeUserId = 0, IncomeFacilityId = 0
                            WHERE PatientBillQuoteId = ?PatientBillQuoteId AND BillQuoteFlag = ?BillQuoteFlag
                                AND ChargeTypeId IN (?ORFee, ?Anesthesia, ?Assistant, ?Recovery);";
                prms = new Dictionary<string, object>() { { "?PatientBillQuoteId", nPatientBillQuoteId },
                    { "?BillQuoteFlag", nBillQuoteFlag }, { "?ORFee", ChargeTypes.ORFee },
                    { "?Anesthesia", ChargeTypes.Anesthesia }, { "?Assistant", ChargeTypes.Assistant },
                    { "?Recovery", ChargeTypes.Recovery }};
            }            

            Client.Execute(sql, prms);
        }

        /// <summary>
        /// Fills in IncomeUserId for rows that have none, first from the bill's provider and then
        /// from the default provider in GlobalSettings row 1. The second statement only reaches
        /// rows that the first one still left below 1.
        /// </summary>
        public void setIncomeGenerator(int nPatientBillQuoteId, int nBillQuoteFlag, int nPatientChargeDetailId = 0) {

            string sql = @"
                UPDATE PatientChargeDetail SET 
                    IncomeUserId = (
                        SELECT Providers.UserId
                        FROM Providers, PatientBills
                        WHERE PatientBills.PatientBillId = PatientChargeDetail.PatientBillQuoteId
                            AND Providers.ProviderId = PatientBills.ProviderId)
                WHERE IncomeUserId < 1
                    AND PatientBillQuoteId = ?PatientBillQuoteId
                    AND BillQuoteFlag = ?BillQuoteFlag
                    ?PatientChargeDetailId;

                UPDATE PatientChargeDetail SET
                    IncomeUserId = (
                        SELECT Providers.UserId
                        FROM Providers, GlobalSettings
                        WHERE Providers.ProviderId = GlobalSettings.DefaultProviderId
                            AND GlobalSettings.GlobalSettingsId = 1)
                WHERE IncomeUserId < 1
                    AND PatientBillQuoteId = ?PatientBillQuoteId
                    AND BillQuoteFlag = ?BillQuoteFlag
                    ?PatientChargeDetailId;";

            // string.Replace swaps the placeholder in both statements. The text put in still
            // contains "?PatientChargeDetailId", but now as a real parameter. With an id of 0 it
            // is removed, and the whole bill or quote is updated.
            if (nPatientChargeDetailId > 0)
                sql = sql.Replace("?PatientChargeDetailId", "AND PatientChargeDetailId = ?PatientChargeDetailId");
            else
                sql = sql.Replace("?PatientChargeDetailId", "");

            Dictionary<string, object> prms = new Dictionary<string, object>() { { "?PatientBillQuoteId", nPatientBillQuoteId },
                { "?BillQuoteFlag", nBillQuoteFlag } };
            // This is true only when an id above 0 was given, because only then does the
            // placeholder text remain in the SQL as a parameter to bind.
            if (sql.Contains("?PatientChargeDetailId"))
                prms.Add("?PatientChargeDetailId", nPatientChargeDetailId);

            Client.Execute(sql, prms);
        }

        /// <summary>
        /// Overwrites the seller of one detail row whether or not a seller is already set, unlike
        /// setSellerUserId, which only fills blanks.
        /// </summary>
        public void UpdateSellerId(int sellerId, int patientChargeDetailId) {

            string sql = @"
                        UPDATE PatientChargeDetail 
                            SET SellerUserId = ?userid
                        WHERE PatientChargeDetailId = ?PatientChargeDetailId";

            Dictionary<string, object> prms = new Dictionary<string, object>() { { "?PatientChargeDetailId", patientChargeDetailId }, { "?userid", sellerId } };

            Client.Execute(sql, prms);
        }


        /// <summary>
        /// Copies the seller of the bill onto its detail rows whose SellerUserId is below 1. If
        /// nPatientChargeDetailId is above 0, only that row is touched.
        /// </summary>
        private void setSellerUserId(int nPatientBillQuoteId, int nBillQuoteFlag, int nPatientChargeDetailId = 0) {
            // Get userid from existing bill
            int nUserId = Client.PatientBills.GetSellerIdById(nPatientBillQuoteId);

            // Update patientchargedetail for blank userid
            string sql = @"UPDATE PatientChargeDetail SET SellerUserId = ?userid WHERE SellerUserId < 1 AND PatientBillQuoteId = ?PatientBillQuoteId AND BillQuoteFlag = ?BillQuoteFlag ?PatientChargeDetailId";
            if (nPatientChargeDetailId > 0)
                sql = sql.Replace("?PatientChargeDetailId", "AND PatientChargeDetailId = ?PatientChargeDetailId");
            else
                sql = sql.Replace("?PatientChargeDetailId", "");
            Dictionary<string, object> prms = new Dictionary<string, object>() { { "?userid", nUserId },
                { "?PatientBillQuoteId", nPatientBillQuoteId }, { "?BillQuoteFlag", nBillQuoteFlag } };
            if (sql.Contains("?PatientChargeDetailId"))
                prms.Add("?PatientChargeDetailId", nPatientChargeDetailId);

            Client.Execute(sql, prms);
        }

        /// <summary>
        /// Takes the facility for each row from the vPatientChargeDetailLocations view, joined on
        /// the detail id, and writes it only where IncomeFacilityId is still below 1.
        /// </summary>
        private void setIncomeFacilityId(int nPatientBillQuoteId, int nBillQuoteFlag, int nPatientChargeDetailId = 0) {
            // Update patientchargedetail for blank incomefacilityid using Locations field
            string sql = @"
                UPDATE PatientChargeDetail, vPatientChargeDetailLocations 
                    SET PatientChargeDetail.IncomeFacilityId = vPatientChargeDetailLocations.FacilityId
                WHERE PatientChargeDetail.PatientChargeDetailId = vPatientChargeDetailLocations.PatientChargeDetailId
                    AND IncomeFacilityId < 1
                    AND PatientBillQuoteId = ?PatientBillQuoteId
                    AND BillQuoteFlag = ?BillQuoteFlag
                    ?PatientChargeDetailId";
            if (nPatientChargeDetailId > 0)
                sql = sql.Replace("?PatientChargeDetailId", "AND PatientChargeDetail.PatientChargeDetailId = ?PatientChargeDetailId");
            else
                sql = sql.Replace("?PatientChargeDetailId", "");
            Dictionary<string, object> prms = new Dictionary<string, object>() { { "?PatientBillQuoteId", nPatientBillQuoteId },
                { "?BillQuoteFlag", nBillQuoteFlag } };
            if (sql.Contains("?PatientChargeDetailId"))
                prms.Add("?PatientChargeDetailId", nPatientChargeDetailId);

            Client.Execute(sql, prms);
        }

        /// <summary>
        /// Lists the refund lines of one payment that add stock back. It returns the refunded
        /// product and the refund quantity, while the charge type is checked on the original row,
        /// not on the refund row.
        /// </summary>
        private DataTable getRefundItems(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeTypeId, int nPatientBillPaymentId) {

            #region SQL

            string sql = @"
                SELECT 
                    RefundedItem.ProcedureProductId AS ProductId, 
                    RefundItem.Quantity AS RefundQuantity 
                FROM 
                    PatientChargeDetail AS RefundItem 
                    INNER JOIN PatientChargeDetail AS RefundedItem ON (RefundedItem.PatientChargeDetailId = RefundItem.PatientBillPaymentIdDetail) 
                WHERE 
                    RefundItem.PatientBillPaymentId = ?PatientBillPaymentId 
                    AND RefundItem.PatientBillQuoteId = ?PatientBillQuoteId 
                    AND RefundItem.BillQuoteFlag = ?BillQuoteFlag 
                    AND RefundItem.Quantity != 0 
                    AND RefundItem.AddBackInventory = ?AddBackInventory 
                    AND RefundedItem.ChargeTypeId = ?ChargeTypeId;";
            #endregion

            Dictionary<string, object> prms = new Dictionary<string, object>() { { "?PatientBillPaymentId", nPatientBillPaymentId },
                { "?PatientBillQuoteId", nPatientBillQuoteId }, { "?BillQuoteFlag", nBillQuoteFlag },{ "?AddBackInventory", true },
                { "?ChargeTypeId", nChargeTypeId } };
            return Client.GetDataTable(sql, prms);
        }

        /// <summary>
        /// Removes every detail row of the bill or quote that is linked to the given payment,
        /// whatever its charge type.
        /// </summary>
        private void deleteRefundItems(int nPatientBillQuoteId, int nBillQuoteFlag, int nPatientBillPaymentId) {
            string sql = "DELETE FROM PatientChargeDetail WHERE PatientBillQuoteId = ?PatientBillQuoteId AND BillQuoteFlag = ?BillQuoteFlag AND PatientBillPaymentId = ?PatientBillPaymentId;";
            Dictionary<string, object> prms = new Dictionary<string, object>() { { "?PatientBillQuoteId", nPatientBillQuoteId },
                { "?BillQuoteFlag", nBillQuoteFlag }, { "?PatientBillPaymentId", nPatientBillPaymentId } };
            Client.Execute(sql, prms);
        }

        /// <summary>
        /// If the given row is an OR fee or anesthesia line that was not entered by a user
        /// (userentry = 0), this clears the matching cost and discount columns on every procedure
        /// row of the same bill and flag. For any other row, the derived table is empty and no row
        /// is updated.
        /// </summary>
        private void UpdateORAnesthesiaCostDiscountbyId(int nPatientChargeDetailId, int nBillQuoteFlag) {

            string sql = @"
                UPDATE patientchargedetail
                INNER JOIN (SELECT patientbillquoteid, chargetypeid FROM patientchargedetail 
                                WHERE patientchargedetailid = ?patientchargedetailid AND userentry = 0 
                                        AND (chargetypeid = ?chargetypeorfee OR chargetypeid = ?chargetypeanesthesia)
                            ) CurrentDetail
                            ON CurrentDetail.patientbillquoteid = patientchargedetail.patientbillquoteid AND patientchargedetail.chargetypeid = ?chargetypeprocedure
                                AND patientchargedetail.billquoteflag = ?billquoteflag
                SET patientchargedetail.ORCost = IF(CurrentDetail.chargetypeid = ?chargetypeorfee, 0, patientchargedetail.ORCost), 
                    patientchargedetail.ORDiscount = IF(CurrentDetail.chargetypeid = ?chargetypeorfee, 0, patientchargedetail.ORDiscount),
                    patientchargedetail.AnesthesiaCost = IF(CurrentDetail.chargetypeid = ?chargetypeanesthesia, 0, patientchargedetail.AnesthesiaCost), 
                    patientchargedetail.AnesthesiaDiscount = IF(CurrentDetail.chargetypeid = ?chargetypeanesthesia, 0, patientchargedetail.AnesthesiaDiscount);";

            Dictionary<string, object> prms = new Dictionary<string, object>() 
            { { "?patientchargedetailid", nPatientChargeDetailId }, { "?chargetypeorfee", ChargeTypes.ORFee },
              { "?chargetypeanesthesia", ChargeTypes.Anesthesia }, { "?chargetypeprocedure", ChargeTypes.Procedure },
              { "?billquoteflag", nBillQuoteFlag }};

            Client.Execute(sql, prms);
        }

        /// <summary>
        /// Deletes one row by id and leaves related rows, such as refunds that point to it, as they
        /// are.
        /// </summary>
        private void Delete(int nPatientChargeDetailId) {
            string sql = "DELETE FROM patientchargedetail WHERE patientchargedetailid = ?patientchargedetailid;";
            Dictionary<string, object> prms = new Dictionary<string, object>() { { "?patientchargedetailid", nPatientChargeDetailId } };
            Client.Execute(sql, prms);
        }
        #endregion

        #region Inventory Functions

        /// <summary>
        /// True only for a product row with a product id above 0 that has not yet moved stock. This
        /// keeps a row from taking stock twice.
        /// </summary>
        private bool NeedUpdateInventoryReceivingItem(int nPatientCahrgeDetailId) {
            bool bNeed = false;
            DataRow dr = getFieldValuesById("Received, ProcedureProductId, ChargeTypeId, UpdatedInInventory", nPatientCahrgeDetailId);
            if (dr != null) {
                bool bReceived = Convert.ToBoolean(dr["Received"]);
                int nProductId = Convert.ToInt32(dr["ProcedureProductId"]);
                int nChargeTypeId = Convert.ToInt32(dr["ChargeTypeId"]);
                bool bUpdatedInInventory = Convert.ToBoolean(dr["UpdatedInInventory"]);

                if (nChargeTypeId == ChargeTypes.Product && nProductId > 0 && !bUpdatedInInventory) {
                    bNeed = true;
                }
            }
            return bNeed;
        }

        /// <summary>
        /// This is the opposite of the check above: true only for a product row that has already
        /// moved stock, so its change can be undone once.
        /// </summary>
        private bool NeedUpdateInventoryClearingReceivedItem(int nPatientCahrgeDetailId) {
            bool bNeed = false;
            DataRow dr = getFieldValuesById("Received, ProcedureProductId, ChargeTypeId, UpdatedInInventory", nPatientCahrgeDetailId);
            if (dr != null) {
                bool bReceived = Convert.ToBoolean(dr["Received"]);
                int nProductId = Convert.ToInt32(dr["ProcedureProductId"]);
                int nChargeTypeId = Convert.ToInt32(dr["ChargeTypeId"]);
                bool bUpdatedInInventory = Convert.ToBoolean(dr["UpdatedInInventory"]);

                if (nChargeTypeId == ChargeTypes.Product && nProductId > 0 && bUpdatedInInventory) {
                    bNeed = true;
                }
            }
            return bNeed;
        }

        /// <summary>
        /// Loads product, income facility, quantity and consignment from the row and passes them to
        /// updateItemInventory. If the row is missing, neither the stock nor the flag changes.
        /// </summary>
        private void UpdateItemInventory(int nPatientChargeDetailId, bool reduceInventory, int nAdjutmentReasonId, bool bItemUpdatedInInventoryValue,
            string strComputerName, string strComputerUserName) {
            DataRow dr = getFieldValuesById("ProcedureProductId, Incomefacilityid, Quantity, InventoryByConsignmentId", nPatientChargeDetailId);
            if (dr != null) {
                int nProductId = Convert.ToInt32(dr["ProcedureProductId"]);
                int nFacilityId = Convert.ToInt32(dr["Incomefacilityid"]);
                double dQuantity = Convert.ToDouble(dr["Quantity"]);
                int nInventoryConsignmentId = Convert.ToInt32(dr["InventoryByConsignmentId"]);
                updateItemInventory(reduceInventory, dQuantity, nFacilityId, nProductId, nAdjutmentReasonId,
                    nInventoryConsignmentId, nPatientChargeDetailId, bItemUpdatedInInventoryValue, strComputerName,
                    strComputerUserName);

            }
        }

        /// <summary>
        /// Changes the stock at nFacilityId for nProductId by dQuantity. With reduceInventory set,
        /// the sign is flipped, so 3 becomes -3. The stock is updated before the row's
        /// UpdatedInInventory flag is set to bItemUpdatedInInventoryValue.
        /// </summary>
        private void updateItemInventory(bool reduceInventory, double dQuantity, int nFacilityId, int nProductId,
            int nAdjutmentReasonId, int nInventoryConsignmentId, int nPatientChargeDetailId, bool bItemUpdatedInInventoryValue,
            string strComputerName, string strComputerUserName) {

            // Increase or decrease inventory item
            if (reduceInventory)
                dQuantity = -dQuantity;
            Client.InventoryByLocation.UpdateQuantity(nFacilityId, nProductId, dQuantity, nAdjutmentReasonId, strComputerName, strComputerUserName);

            // Update UpdatedInInventory flag in Patient Charge Detail
            updateUpdatedInInventory(nPatientChargeDetailId, bItemUpdatedInInventoryValue);
        }

        private void updateUpdatedInInventory(int nPatientChargeDetailId, bool bValue) {
            string sql = "UPDATE PatientChargeDetail SET UpdatedInInventory = ?UpdatedInInventory WHERE PatientChargeDetailId = ?PatientChargeDetailId;";
            Dictionary<string, object> prms = new Dictionary<string, object>() { { "?UpdatedInInventory", bValue }, { "?PatientChargeDetailId", nPatientChargeDetailId } };
            Client.Execute(sql, prms);
        }

        /// <summary>
        /// Returns the ids of a bill's or quote's rows, leaving out the product, OR fee, anesthesia
        /// and recovery rows whose matching bUse flag is false.
        /// </summary>
        private List<int> getIdsByPatientBillQuoteIdAndChargeTypes(int nPatientBillQuoteId, int nBillQuoteFlag,
            int nChargeTypeProduct, int nChargeTypeORFee, int nChargeTypeAnesthesia, int nChargeTypeRecovery,
            bool bUseProductFees, bool bUseORFees, bool bUseAnesthesiaFees, bool bUseRecoveryFees) {

            List<int> listIds = new List<int>();

            #region SQL

            string sql = @"
                SELECT PatientChargeDetailId
                FROM PatientChargeDetail
                WHERE PatientBillQuoteId = ?PatientBillQuoteId
                    AND BillQuoteFlag = ?billquoteflag
                    AND ChargeTypeId NOT IN (?chargetypeid1, ?chargetypeid2, ?chargetypeid3, ?chargetypeid4);";

            #endregion

            #region Params

            Dictionary<string, object> prms = new Dictionary<string, object>() 
            { { "?PatientBillQuoteId", nPatientBillQuoteId }, { "?billquoteflag", nBillQuoteFlag }, 
            { "?chargetypeid1", bUseProductFees ? -1 : nChargeTypeProduct },
            { "?chargetypeid2", bUseORFees ? -1 : nChargeTypeORFee },
            { "?chargetypeid3", bUseAnesthesiaFees ? -1 : nChargeTypeAnesthesia},
            { "?chargetypeid4", bUseRecoveryFees ? -1 : nChargeTypeRecovery} };

            #endregion
            var dt = Client.GetDataTable(sql, prms);
            if (dt != null && dt.Rows.Count > 0) { 
                listIds = dt.AsEnumerable().Select(row => row.Field<int>("PatientChargeDetailId")).ToList();
            }
            return listIds;
        }

        /// <summary>
        /// Copies one detail row into the given bill or quote with a new start date, using INSERT
        /// ... SELECT. Columns not in the list, such as the received, traded and inventory flags,
        /// take their table defaults in the new row. The return value is whatever Client.Execute
        /// gives back.
        /// </summary>
        private int copyById(int nPatientChargeDetailId, int nPatientBillQuoteId, int nBillQuoteFlag, DateTime dtStart) {
            string sql = @"
                INSERT INTO PatientChargeDetail
                    (PatientBillQuoteId, ProcedureProductId, Quantity, Cost,
                    TaxAmount, PriceEach, TotalPrice, TotalDiscount, TotalAmount,
                    ExpNumHours, DiagCode, PackageId, BillQuoteFlag, ChargeTypeId,
                    UserEntry, Tax1, Tax2, TaxAmount1, TaxAmount2, salespackageid, salespackagedetailid, InmediateSale, 
                    TaxTypeId1, TaxTypeId2, StartDate, groupedsalespackageid, Description, ORCost, ORDiscount, AnesthesiaCost, AnesthesiaDiscount,
                    IncomeUserId, IncomeFacilityId, SellerUserId)
                SELECT
                    ?PatientBillQuoteId, ProcedureProductId, Quantity, Cost,
                    TaxAmount, PriceEach, TotalPrice, TotalDiscount, TotalAmount,
                    ExpNumHours, DiagCode, PackageId, ?billquoteflag, ChargeTypeId,
                    UserEntry, Tax1, Tax2, TaxAmount1, TaxAmount2, salespackageid, salespackagedetailid, InmediateSale,
                    TaxTypeId1, TaxTypeId2, ?StartDate, groupedsalespackageid, Description, ORCost, ORDiscount, AnesthesiaCost, AnesthesiaDiscount,
                    IncomeUserId, IncomeFacilityId, SellerUserId
                FROM PatientChargeDetail
                WHERE PatientChargeDetailId = ?patientchargedetail;";

            Dictionary<string, object> prms = new Dictionary<string, object>() {
                { "?PatientBillQuoteId", nPatientBillQuoteId },
                { "?billquoteflag", nBillQuoteFlag }, { "?patientchargedetail", nPatientChargeDetailId },
            { "?StartDate", dtStart }};
            return Client.Execute(sql, prms);
        }

        /// <summary>
        /// Marks one row as received on the given date and records the provider who received it.
        /// </summary>
        private void updateReceivedById(int nPatientCahrgeDetailId, DateTime dtReceivedDate, int nProviderId) {
            string sql = "UPDATE PatientChargeDetail SET Received = 1, ReceivedDate = ?ReceivedDate, ReceivedProviderId = ?ReceivedProviderId WHERE PatientChargeDetailId = ?PatientChargeDetailId;";
            Dictionary<string, object> prms = new Dictionary<string, object>() { { "?ReceivedDate", dtReceivedDate }, 
                { "?ReceivedProviderId", nProviderId }, { "?PatientChargeDetailId", nPatientCahrgeDetailId } };
            Client.Execute(sql, prms);
        }

        /// <summary>
        /// Converts the provider id into that provider's user id and stores it as the row's income
        /// user, replacing any value already there.
        /// </summary>
        public void updateIncomeUserById(int nPatientCahrgeDetailId, int nProviderId) {
            int nUserId = Client.Providers.GetUserIdById(nProviderId);
            string sql = "UPDATE PatientChargeDetail SET IncomeUserId = ?IncomeUserId WHERE PatientChargeDetailId = ?PatientChargeDetailId;";
            Dictionary<string, object> prms = new Dictionary<string, object>() { { "?IncomeUserId", nUserId }, 
                { "?PatientChargeDetailId", nPatientCahrgeDetailId } };
            Client.Execute(sql, prms);
        }

        #endregion
    }
}
