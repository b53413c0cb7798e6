/*
 * Reads and writes the PatientChargeDetail table, which holds the line items of a bill or quote. A
 * line belongs to a bill or quote through the pair PatientBillQuoteId and BillQuoteFlag. Each
 * method builds a SQL statement with named parameters in a dictionary and runs it through Client,
 * using Execute, GetValue, GetDataRow, GetDataTable or GetDataSet. The write paths for gift cards,
 * refunds and deletions also call other Client stores: gift cards, clinical products, payment
 * detail and discounts. Most of them end by passing the bill to PatientBills.Calculate. Clinical
 * product quantities are changed only when the bill lock log says the bill has been locked.
 */
using JaltaLio.Cda;
using JaltaLio.DataAccess;
using JaltaLio.Identity.MySql;
using JaltaLio.Log;
using JaltaLio.Tracing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public partial class PatientChargeDetail : DataAccessObject, IPatientChargeDetail
    {
        /// <summary>
        /// Copies a patient's clinical procedures into charge lines of the given bill or quote, one
        /// line per procedure, each with quantity 1. Only procedures with DeletedUserId 0 and an
        /// EntryDate inside the date range are copied; both end days of the range are included.
        /// </summary>
        public void CopyFromClinicalProcedures(int nPatientId, DateTime dtStart, DateTime dtEnd, int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeTypeId)
        {
            // The new lines take their codes, modifiers and descriptions from the procedure,
            // Diagcode is written as the literal 1 and StartDate takes the procedure's EntryDate.
            // Columns not listed, such as the price columns, are left to the table's defaults.
            string strSql = @"INSERT INTO PatientChargeDetail (PatientBillQuoteId, Quantity, ProcCode, Description, Modifier1, Modifier2, Modifier3, Modifier4, Diagcode, BillQuoteFlag, ChargeTypeId, StartDate, ShortDescription) 
                            SELECT ?nPatientBillQuoteId, 1, ClinicalProcedures.ProcCode, ClinicalProcedures.Description, ClinicalProcedures.Modifier1, ClinicalProcedures.Modifier2, ClinicalProcedures.Modifier3, ClinicalProcedures.Modifier4, 
                                    1, ?BillQuoteFlag, ?ChargeTypeId, EntryDate, ClinicalProcedures.ShortDescription 
                            FROM ClinicalProcedures WHERE PatientId = ?patientid AND EntryDate >= ?datestart AND EntryDate < ?dateend AND DeletedUserId = 0;";

            // Both inputs lose their time of day. ?dateend becomes midnight of the day after
            // dtEnd, so EntryDate < ?dateend still takes entries made late on dtEnd's day. For
            // example, a start at 3 pm and an end at 9 am two days later become midnight of the
            // start day and midnight three days after it, which covers all three days.
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?nPatientBillQuoteId", nPatientBillQuoteId },
                { "?patientid", nPatientId },
                { "?datestart", dtStart.Date },
                { "?dateend", dtEnd.Date.AddDays(1) },
                { "?BillQuoteFlag", nBillQuoteFlag },
                { "?ChargeTypeId", nChargeTypeId }
            };

            // The INSERT ... SELECT runs as a single statement, so when no procedures match,
            // nothing is inserted and no error is raised.
            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Applies diagnosis codes by procedure code to the lines of one bill or quote. A null or
        /// empty table does nothing. Each row must have a ProcCode column and a DiagCode column,
        /// and DiagCode must convert to an int or Convert.ToInt32 throws.
        /// </summary>
        public void UpdateDiagCodeByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeTypeId, DataTable dtDiagCodes)
        {
            if (dtDiagCodes != null && dtDiagCodes.Rows.Count > 0)
            {
                foreach (DataRow row in dtDiagCodes.Rows)
                {
                    // Each row makes its own call to the private helper with its ProcCode read as
                    // a string and its DiagCode read as an int, so rows are applied one at a time
                    // in table order.
                    updateDiagCodeByPatientBillQuoteId(nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeId, Convert.ToString(row["ProcCode"]), Convert.ToInt32(row["DiagCode"]));
                }
            }
        }

        /// <summary>
        /// Inserts the gift card line through the five-argument overload and then recalculates the
        /// bill. The insert must come first so that the calculation sees the new line.
        /// </summary>
        public void InsertGiftCard(int nPatientBillId, DateTime dtDate, string strGiftCardId, double dGiftCardAmount, int nGiftCardPatientIdFor, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            Client.PatientChargeDetail.InsertGiftCard(nPatientBillId, dtDate, strGiftCardId, dGiftCardAmount, nGiftCardPatientIdFor);
            // The booleans are positional. Positions two to ten are false and the next two are
            // true, so the four recalculation flags that DeleteInvoiceItems passes by name in the
            // same first positions are all off here.
            Client.PatientBills.Calculate(nPatientBillId, false, false, false, false, false,false,false,false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
        }

        public void InsertGiftCard(int nPatientBillId, DateTime dtDate, string strGiftCardId, double dGiftCardAmount, int nGiftCardPatientIdFor)
        {
            // Builds one product-type charge line on the bill, with quantity 1. Price, total price
            // and total amount all equal the card amount; there is no discount, neither tax flag
            // is set, income user and facility are -1, and UserEntry is 1.
            string strSql = @"
                INSERT INTO PatientChargeDetail 
                    (PatientBillQuoteId, ProcedureProductId, Quantity, PriceEach, TotalPrice, TotalDiscount, TotalAmount, tax1, tax2, 
                    IncomeUserId, IncomeFacilityId, BillQuoteFlag, ChargeTypeId, UserEntry, StartDate) 
                VALUES 
                    (?patientbillid, ?procedureproductid, ?qty, ?priceeach, ?totalprice, ?totaldiscount, ?totalamount, ?tax1, ?tax2, 
                    ?incomeuserid, ?incomefacilityid, ?billquoteflag, ?chargetypeid, 1, ?StartDate);";

            // The product id is fetched from Products.GetIdForGiftCard on every call.
            // BillQuoteFlag and ChargeTypeId are fixed to Bill and Product, so a gift card line
            // always sits on a bill, never on a quote.
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?patientbillid", nPatientBillId },
                { "?ProcedureProductId", Client.Products.GetIdForGiftCard() },
                { "?qty", 1 },
                { "?priceeach", dGiftCardAmount },
                { "?totalprice", dGiftCardAmount },
                { "?totaldiscount", 0 },
                { "?totalamount", dGiftCardAmount },
                { "?tax1", false },
                { "?tax2", false },
                { "?incomeuserid", -1 },
                { "?incomefacilityid", -1 },
                { "?billquoteflag", BillQuoteFlags.Bill },
                { "?chargetypeid", ChargeTypes.Product },
                { "?StartDate", dtDate }
            };

            // The integer that Execute returns is taken as the id of the new row, and it links the
            // gift card record to this charge line in the next call.
            int nRowId = Client.Execute(strSql, parameters);

            // The bill's patient is looked up separately from nGiftCardPatientIdFor, so the
            // patient on the bill and the patient passed for the card can differ. The card amount
            // is passed in both amount arguments.
            Client.GiftCards.Insert(nGiftCardPatientIdFor, strGiftCardId, dGiftCardAmount, dGiftCardAmount, Client.LoggedUserId, Client.PatientBills.GetPatientIdById(nPatientBillId), nPatientBillId, nRowId, 0);

            // Runs after the insert so that the new line is among the rows the helper touches.
            UpdateGiftCardIncomeFacilityId(nPatientBillId, BillQuoteFlags.Bill, -1);
        }

        /// <summary>
        /// Rewrites an existing gift card line with a new amount, then updates the linked gift card
        /// record as an edit, resets the income facility and, if asked, recalculates the bill.
        /// BillQuoteFlag, ChargeTypeId and StartDate are not changed, so the line stays on its
        /// bill.
        /// </summary>
        public void UpdateGiftCard(int nPatientChargeDetailId, string strGiftCardId, double dTotalPrice, int nPatientIdFor, bool bCalculateInvoice, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            string strSql = @"
                UPDATE PatientChargeDetail SET
                    ProcedureProductId = ?procedureproductid, 
                    Quantity = ?qty, 
                    PriceEach = ?priceeach, 
                    TotalPrice = ?totalprice, 
                    TotalDiscount = ?totaldiscount, 
                    TotalAmount = ?totalamount, 
                    tax1 = ?tax1, 
                    tax2 = ?tax2, 
                    IncomeUserId = ?incomeuserid, 
                    IncomeFacilityId = ?incomefacilityid, 
                    UserEntry = 1
                WHERE PatientChargeDetailId = ?patientchargedetailId;";

            // The amounts mirror InsertGiftCard: price, total price and total amount all equal
            // dTotalPrice, with quantity 1, no discount and no tax.
            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?ProcedureProductId", Client.Products.GetIdForGiftCard() },
                { "?qty", 1 },
                { "?priceeach", dTotalPrice },
                { "?totalprice", dTotalPrice },
                { "?totaldiscount", 0 },
                { "?totalamount", dTotalPrice },
                { "?tax1", false },
                { "?tax2", false },
                { "?incomeuserid", -1 },
                { "?incomefacilityid", -1 },
                { "?patientchargedetailId", nPatientChargeDetailId }
            };

            Client.Execute(strSql, parameters);

            // The bill id is read back from the charge line with the Bill flag after the update.
            // It is then used both for the gift card update and for the final recalculation.
            int nPatientBillId = getPatientBillQuoteIdById(nPatientChargeDetailId, BillQuoteFlags.Bill);

            // nPaymentMethodId holds whatever GiftCards.GetIdByPatientChargeDetailId returns for
            // this line, and it is passed as the first argument of GiftCards.Update.
            int nPaymentMethodId = Client.GiftCards.GetIdByPatientChargeDetailId(nPatientChargeDetailId);

            // The gift card payment method is looked up by its label on every call, not cached.
            int nPaymentMethodIdForGiftCards = Client.PaymentMethods.GetIdByLabel("Gift Card", "Gift Card", false, false, true);

            // The Edited history action is cast to int because GiftCards.Update takes an int.
            Client.GiftCards.Update(nPaymentMethodId, nPatientBillId, dTotalPrice, nPatientIdFor, strGiftCardId, nPaymentMethodIdForGiftCards, Client.LoggedUserId, (int)GiftCardHistoryAction.Edited);

            UpdateGiftCardIncomeFacilityId(nPatientBillId, BillQuoteFlags.Bill, -1);

            // When bCalculateInvoice is false the bill's totals are not recalculated here, so the
            // caller must recalculate them later. The positional flags match the ones in
            // InsertGiftCard.
            if (bCalculateInvoice) { Client.PatientBills.Calculate(nPatientBillId, false, false,false,false,false,false,false, false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName); }
        }

        /// <summary>
        /// Lists, as strings, the gift certificate ids of the gift cards that are not deleted and
        /// are linked to charge lines of one bill. The inner join on PatientBills means
        /// nPatientBillQuoteId is matched as a bill id, whatever nBillQuoteFlag is.
        /// </summary>
        public List<string> GetGiftCardsByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            string strSql = @"
                SELECT 
                    CAST(gc.PatientMoneyGiftCertificateId AS CHAR(10)) AS PatientMoneyGiftCertificateId
                FROM PatientChargeDetail AS pcd 
                    INNER JOIN PatientBills AS pb ON (pb.PatientBillId = pcd.PatientBillQuoteId) 
                    INNER JOIN GiftCards AS gc ON (gc.PatientChargeDetailId = pcd.PatientChargeDetailId) 
                WHERE 
                    pb.PatientBillId = ?PatientBillId 
                    AND pcd.BillQuoteFlag = ?BillFlag 
                    AND gc.DeletedUserId = 0;";

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?PatientBillId", nPatientBillQuoteId },
                { "?BillFlag", nBillQuoteFlag }
            };

            // The id is cast to CHAR in SQL so that Field<string> can read it without a cast
            // error. A bill with no gift cards gives an empty list.
            List<string> lsPatientGiftCards = Client.GetDataTable(strSql, parameters).AsEnumerable().Select(row => row.Field<string>("PatientMoneyGiftCertificateId")).ToList();

            if (lsPatientGiftCards == null)
            {
                lsPatientGiftCards = new List<string>();
            }

            return lsPatientGiftCards;
        }

        /// <summary>
        /// Clears Received on every line of the bill or quote and sets ReceivedDate to a fixed
        /// value, not NULL.
        /// </summary>
        public void SetAsUnreceived(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            string strSql = "UPDATE PatientChargeDetail SET Received = 0, ReceivedDate = '1900-01-01' WHERE PatientBillQuoteId = ?PatientBillQuoteId AND BillQuoteFlag = ?BillQuoteFlag;";

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?PatientBillQuoteId", nPatientBillQuoteId },
                { "?BillQuoteFlag", nBillQuoteFlag }
            };

            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Runs four private helpers in order. The income generator is reset first, using the
        /// invoice type, and only then set. Seller and income facility follow, and each set call
        /// passes 0.
        /// </summary>
        public void SetLockInfo(int nPatientBillQuoteId, int nBillQuoteFlag, int nInvoiceType, DateTime dtInvoiceDate)
        {
            resetIncomeGenerator(nPatientBillQuoteId, nBillQuoteFlag, nInvoiceType);
            setIncomeGenerator(nPatientBillQuoteId, nBillQuoteFlag, 0);
            setSellerUserId(nPatientBillQuoteId, nBillQuoteFlag, 0);
            setIncomeFacilityId(nPatientBillQuoteId, nBillQuoteFlag, 0);
        }

        public double GetTotalDiscountByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            // IFNULL makes a bill or quote with no lines return 0, so GetValue<double> never
            // receives NULL.
            string strSql = "SELECT IFNULL(SUM(TotalDiscount), 0) AS Discount FROM PatientChargeDetail WHERE PatientChargeDetail.BillQuoteFlag = ?BillQuoteFlag AND PatientChargeDetail.PatientBillQuoteId = ?PatientBillQuoteId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?PatientBillQuoteId", nPatientBillQuoteId },
                { "?BillQuoteFlag", nBillQuoteFlag }
            };

            return Client.GetValue<double>(strSql, parameters);
        }

        /// <summary>
        /// Returns the id, procedure code and first modifier of each line of the bill or quote,
        /// using the default timeout of DataAccessObject.
        /// </summary>
        public DataSet GetProcedureCodesByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            string strSql = "SELECT PatientChargeDetailId, ProcCode, Modifier1 FROM PatientChargeDetail WHERE PatientBillQuoteId = ?patientbillquoteid AND BillQuoteFlag = ?BillQuoteFlag;";

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?patientbillquoteid", nPatientBillQuoteId },
                { "?BillQuoteFlag", nBillQuoteFlag }
            };

            return Client.GetDataSet(strSql, parameters, DataAccessObject.DEFAULT_TIMEOUT);
        }

        /// <summary>
        /// Inserts a refund line that is already marked as received. When inventory is to be added
        /// back on a locked bill, it also adjusts the quantity recorded for the matching clinical
        /// product. The id of the new row is returned on every path.
        /// </summary>
        public int InsertRefund(int nPatientBillQuoteId, int nBillQuoteFlag, int nPatientChargeDetailId, int nChargeTypeId, int nProcedureProductId, double dQuantity, double dTotalPrice, double dTotalDiscount, double dTotalFee, int nExpnumhours,
                int nIncomeUserId, int nIncomeFacilityId, DateTime dtStart, bool bTax1, bool bTax2, double dTaxAmount1, double dTaxAmount2, double dTaxAmount, int nSellerUserId,
                string strManualDescription, int nPatientBillPaymentId, bool bAddBackInventory, int nPatientBillPaymentIdDetail, int nInvenotryByConsignmentId, bool? bRefundTrade, int nChargeTypeProduct)
        {
            // The received date is the same as the start date, and Received is written as the
            // literal 1 in the statement.
            DateTime dtReceivedDate = dtStart;

            string strSql = @"
                INSERT INTO PatientChargeDetail 
                    (PatientBillQuoteId, ProcedureProductId, Quantity, TaxAmount, TotalPrice, TotalDiscount, TotalAmount, Expnumhours, 
                    IncomeUserId, IncomeFacilityId, BillQuoteFlag, ChargeTypeId, Tax1, Tax2, TaxAmount1, TaxAmount2, SellerUserID,
                    StartDate, Description, PatientBillPaymentId, AddBackInventory, PatientBillPaymentIdDetail, Received, ReceivedDate, InventoryByConsignmentId,
                    RefundTrade)
                VALUES 
                    (?patientbillid, ?productid,  ?qty, ?TaxAmount, ?totalprice, ?TotalDiscount, ?totalamount, ?Expnumhours, 
                    ?incomeuserid, ?incomefacilityid, ?billquoteflag, ?chargetypeid, ?Tax1, ?Tax2, ?TaxAmount1, ?TaxAmount2, ?nSellerUserID,
                    ?StartDate, ?Description, ?PatientBillPaymentId, ?AddBackInventory, ?PatientBillPaymentIdDetail, 1, ?ReceivedDate, ?InventoryByConsignmentId,
                    ?RefundTrade);";

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?patientbillid", nPatientBillQuoteId },
                { "?productid", nProcedureProductId },
                { "?qty", dQuantity },
                { "?totalprice", dTotalPrice },
                { "?TotalDiscount", dTotalDiscount },
                { "?totalamount", dTotalFee },
                { "?Expnumhours", nExpnumhours },
                { "?incomeuserid", nIncomeUserId },
                { "?incomefacilityid", nIncomeFacilityId },
                { "?billquoteflag", nBillQuoteFlag },
                { "?chargetypeid", nChargeTypeId },
                { "?Tax1", bTax1 },
                { "?Tax2", bTax2 },
                { "?TaxAmount1", dTaxAmount1 },
                { "?TaxAmount2", dTaxAmount2 },
                { "?TaxAmount", dTaxAmount },
                { "?nSellerUserID", nSellerUserId },
                { "?StartDate", dtStart },
                { "?Description", strManualDescription },
                { "?PatientBillPaymentId", nPatientBillPaymentId },
                { "?AddBackInventory", bAddBackInventory },
                { "?PatientBillPaymentIdDetail", nPatientBillPaymentIdDetail },
                { "?InventoryByConsignmentId", nInvenotryByConsignmentId },
                { "?ReceivedDate", dtReceivedDate },
                { "?RefundTrade", bRefundTrade }
            };

            int nRowId = Client.Execute(strSql, parameters);

            // A zero quantity skips the clinical product step, because it would leave the recorded
            // amount unchanged.
            if (bAddBackInventory && dQuantity != 0)
            {
                // Clinical product quantities are only changed for bills that have been locked.
                bool bHasPatientBillBeenLocked = Client.PatientBillsLocksLog.HasPatientBillBeenLocked(nPatientBillQuoteId);

                if (bHasPatientBillBeenLocked)
                {
                    // These fields are read from nPatientChargeDetailId, the charge line passed
                    // in, not from the refund row just inserted.
                    DataRow drFieldsValues = getFieldValuesById("ProcedureProductId, ChargeTypeId", nPatientChargeDetailId);

                    if (drFieldsValues != null && Convert.ToInt32(drFieldsValues["ChargeTypeId"]) == nChargeTypeProduct)
                    {
                        // These defaults are used when the bill row is not found, and the lookup
                        // below still runs with them.
                        int nPatientId = 0;
                        DateTime dtDateUsed = new DateTime(1900, 01, 01);

                        DataRow drPatientBill = Client.PatientBills.GetFieldsValuesById(nPatientBillQuoteId, "patientid, billdate");

                        if (drPatientBill != null)
                        {
                            nPatientId = Convert.ToInt32(drPatientBill["PatientId"]);
                            dtDateUsed = Convert.ToDateTime(drPatientBill["BillDate"]);
                        }

                        // The final false makes this lookup skip deleted entries; DeleteRefund
                        // passes true to find them.
                        int nClinicalProductId = Client.ClinicalProducts.GetIdByProductIdAndDateUsed(nPatientId, dtDateUsed, Convert.ToInt32(drFieldsValues["ProcedureProductId"]), false);

                        if (nClinicalProductId > 0)//imported product was found
                        {
                            double dRecordedAmount = 0;
                            DataRow drClinicalProduct = Client.ClinicalProducts.GetById(nClinicalProductId);

                            if (drClinicalProduct != null)
                            {
                                dRecordedAmount = Convert.ToDouble(drClinicalProduct["qty"]);
                            }

                            // dQuantity is added to the recorded amount. For example, a recorded 3
                            // with a quantity of -1 gives 2, which is kept, while a quantity of -3
                            // gives 0, which leads to the delete branch.
                            double dUpdatedAmount = dRecordedAmount + dQuantity;

                            if (dUpdatedAmount <= 0)//full refund and used product was deleted
                            {
                                // The quantity is set to 0 before the delete, so the deleted entry
                                // keeps a zero quantity. DeleteRefund later adds the amount back
                                // onto it.
                                Client.ClinicalProducts.UpdateQuantity(nClinicalProductId, nPatientId, 0);
                                Client.ClinicalProducts.Delete(nPatientId, nClinicalProductId);
                                // Returns early with the same id as the normal path.
                                return nRowId;
                            }
                            else//partial refund
                            {
                                Client.ClinicalProducts.UpdateQuantity(nClinicalProductId, nPatientId, dUpdatedAmount);
                            }
                        }
                    }
                }
            }

            return nRowId;
        }

        /// <summary>
        /// Reverses the clinical product changes made by the refund items of one payment when the
        /// bill is locked, then deletes those refund items. The delete runs even when the bill is
        /// not locked or there are no items.
        /// </summary>
        public void DeleteRefund(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeTypeId, int nPatientBillPaymentId)
        {
            bool bHasPatientBillBeenLocked = Client.PatientBillsLocksLog.HasPatientBillBeenLocked(nPatientBillQuoteId);

            if (bHasPatientBillBeenLocked)
            {
                // Each row must have a RefundQuantity column and a ProductId column.
                DataTable oDataTable = getRefundItems(nPatientBillQuoteId, nBillQuoteFlag, nChargeTypeId, nPatientBillPaymentId);

                if (oDataTable != null && oDataTable.Rows.Count > 0)
                {
                    int nPatientId = 0;
                    // These defaults are used when the bill row is not found, and they are shared
                    // by every item below.
                    DateTime dtDateUsed = new DateTime(1900, 01, 01);

                    DataRow drPatientBill = Client.PatientBills.GetFieldsValuesById(nPatientBillQuoteId, "patientid, billdate");

                    if (drPatientBill != null)
                    {
                        nPatientId = Convert.ToInt32(drPatientBill["PatientId"]);
                        dtDateUsed = Convert.ToDateTime(drPatientBill["BillDate"]);
                    }

                    foreach (DataRow drGiftCard in oDataTable.Rows)
                    {
                        double dRefundQuantity = Convert.ToDouble(drGiftCard["RefundQuantity"]);
                        bool bClinicalProductIsDeleted = false;

                        int nClinicalProductId = Client.ClinicalProducts.GetIdByProductIdAndDateUsed(nPatientId, dtDateUsed, Convert.ToInt32(drGiftCard["ProductId"]), false);

                        // If no entry is found, the search is repeated among deleted entries,
                        // which covers products that InsertRefund deleted after a full refund.
                        if (nClinicalProductId <= 0)
                        {
                            nClinicalProductId = Client.ClinicalProducts.GetIdByProductIdAndDateUsed(nPatientId, dtDateUsed, Convert.ToInt32(drGiftCard["ProductId"]), true);
                            bClinicalProductIsDeleted = true;
                        }

                        if (nClinicalProductId > 0)
                        {
                            double dRecordedAmount = 0;
                            DataRow drClinicalProduct = Client.ClinicalProducts.GetById(nClinicalProductId);

                            if (drClinicalProduct != null)
                            {
                                dRecordedAmount = Convert.ToDouble(drClinicalProduct["qty"]);
                            }

                            // Subtracts the refund quantity, the opposite of InsertRefund. For
                            // example, a deleted entry left at 0 with a RefundQuantity of -3 goes
                            // back to 3 and is then undeleted.
                            double dUpdatedAmount = dRecordedAmount + (dRefundQuantity * -1);
                            Client.ClinicalProducts.UpdateQuantity(nClinicalProductId, nPatientId, dUpdatedAmount);

                            // The undelete runs after the quantity is restored, so the entry comes
                            // back with its old amount.
                            if (bClinicalProductIsDeleted)//restore to previous state
                            {
                                Client.ClinicalProducts.UpdateUndoDelete(nClinicalProductId, nPatientId);
                            }
                        }
                    }

                    // Empties and frees the table before the refund rows are deleted.
                    oDataTable.Clear();
                    oDataTable.Dispose();
                    oDataTable = null;
                }
            }

            deleteRefundItems(nPatientBillQuoteId, nBillQuoteFlag, nPatientBillPaymentId);
        }

        /// <summary>
        /// Marks a line as traded by the logged user at the database's current time and points it
        /// at the new line. The traded line is then passed to updateReceivedById with the server
        /// time and 0.
        /// </summary>
        public void UpdateTradedById(int nPatientChargeDetailIdTraded, int nPatientChargeDetailIdNew)
        {
            string strSql = "UPDATE PatientChargeDetail SET Traded = ?Traded, TradedDate = NOW(), TradedUserId = ?TradedUserId, TradedForItemId = ?TradedForItemId WHERE PatientChargeDetailId = ?PatientChargeDetailIdTraded;";

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?Traded", true },
                { "?TradedUserId", Client.LoggedUserId },
                { "?TradedForItemId", nPatientChargeDetailIdNew },
                { "?PatientChargeDetailIdTraded", nPatientChargeDetailIdTraded }
            };

            Client.Execute(strSql, parameters);

            updateReceivedById(nPatientChargeDetailIdTraded, Client.JaltaLioClock.GetServerDateTime(), 0);
        }

        public void UpdatePatientMembershipPlanIdById(int nPatientChargeDetailId, int nPatientMembershipPlanId)
        {
            // Sets the membership plan link of one line; no other column is changed.
            string strSql = "UPDATE PatientChargeDetail SET PatientMembershipPlanId = ?PatientMembershipPlanId WHERE PatientChargeDetailId = ?PatientChargeDetailId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?PatientMembershipPlanId", nPatientMembershipPlanId },
                { "?PatientChargeDetailId", nPatientChargeDetailId }
            };

            Client.Execute(strSql, parameters);
        }

        /// <summary>
        /// Deletes each listed line with its dependent data. Discounts and OR or anesthesia cost
        /// discounts are handled first. For a product line on a locked bill whose flag matches
        /// nBillQuoteFlag, the matching clinical product is deleted. Inventory is added back only
        /// for lines already updated in inventory on invoice types 1 or 2.
        /// </summary>
        public void Delete(List<int> nPatientChargeDetailIds, int nBillQuoteFlag, int nChargeTypeORFee, int nChargeTypeAnesthesia, int nChargeTypeProcedure, int nChargeTypeProduct, int nPatientId, int nGiftCardHistoryAction, string strComputerName, string strComputerUserName)
        {
            // The adjustment reason is created if needed once, before the loop, and shared by
            // every line.
            int nReasonID = Client.AdjOnHandReasons.InsertIfNeeded("Removed from Invoice", true, false);

            foreach (int nPatientChargeDetailId in nPatientChargeDetailIds)
            {
                Client.PatientDiscounts.DeleteByPatientChargeDetailId(nPatientChargeDetailId);
                UpdateORAnesthesiaCostDiscountbyId(nPatientChargeDetailId, nBillQuoteFlag);

                // These defaults make the add-back condition below fail when the row is not found
                // or its flag does not match.
                int nTmpPatientChargeDetailBillQuoteFlag = -1;
                int nTmpPatientBillQuoteId = 0;
                int nProductId = 0;
                int nChargeTypeId = -1;
                bool bUpdatedInInventory = false;
                int nInvoiceType = -1;

                DataRow drFieldsValues = getFieldValuesById("BillQuoteFlag, PatientBillQuoteId, ProcedureProductId, ChargeTypeId, UpdatedInInventory", nPatientChargeDetailId);

                if (drFieldsValues != null)
                {
                    nTmpPatientChargeDetailBillQuoteFlag = Convert.ToInt32(drFieldsValues["BillQuoteFlag"]);
                    nProductId = Convert.ToInt32(drFieldsValues["ProcedureProductId"]);
                    nChargeTypeId = Convert.ToInt32(drFieldsValues["ChargeTypeId"]);
                    bUpdatedInInventory = Convert.ToBoolean(drFieldsValues["UpdatedInInventory"]);

                    // When the flag does not match, nTmpPatientBillQuoteId stays 0, which also
                    // blocks the inventory add-back below.
                    if (nTmpPatientChargeDetailBillQuoteFlag == nBillQuoteFlag)
                    {
                        nTmpPatientBillQuoteId = Convert.ToInt32(drFieldsValues["PatientBillQuoteId"]);

                        if (nChargeTypeId == nChargeTypeProduct)
                        {
                            bool bHasPatientBillBeenLocked = Client.PatientBillsLocksLog.HasPatientBillBeenLocked(nTmpPatientBillQuoteId);

                            if (bHasPatientBillBeenLocked)
                            {
                                int nTmpPatientId = 0;
                                DateTime dtTmpDateUsed = new DateTime(1900, 01, 01);

                                DataRow drTmpPatientBill = Client.PatientBills.GetFieldsValuesById(nTmpPatientBillQuoteId, "patientid, billdate, invoicetype");

                                if (drTmpPatientBill != null)
                                {
                                    nTmpPatientId = Convert.ToInt32(drTmpPatientBill["PatientId"]);
                                    dtTmpDateUsed = Convert.ToDateTime(drTmpPatientBill["BillDate"]);
                                    // The invoice type is only read here, on locked product bills;
                                    // otherwise it is fetched below when it is needed.
                                    nInvoiceType = Convert.ToInt32(drTmpPatientBill["InvoiceType"]);
                                }

                                int nClinicalProductId = Client.ClinicalProducts.GetIdByProductIdAndDateUsed(nTmpPatientId, dtTmpDateUsed, nProductId, false);

                                if (nClinicalProductId > 0)
                                {
                                    Client.ClinicalProducts.Delete(nTmpPatientId, nClinicalProductId);//to keep accurate bill and inventory record
                                }
                            }
                        }
                    }
                }

                bool bAddBackInventory = false;

                if (nTmpPatientChargeDetailBillQuoteFlag == nBillQuoteFlag
                    && nTmpPatientBillQuoteId > 0
                    && nProductId > 0
                    && nChargeTypeId == nChargeTypeProduct
                    && bUpdatedInInventory)
                {
                    // -1 means the invoice type has not been read yet for this line.
                    if (nInvoiceType <= -1)
                    {
                        nInvoiceType = Client.PatientBills.GetInvoiceTypeById(nTmpPatientBillQuoteId);
                    }

                    if (nInvoiceType == 1 || nInvoiceType == 2)
                    {
                        bAddBackInventory = true;
                    }
                }

                if (bAddBackInventory)
                {
                    // Must run before Delete below, because it works from the charge line id.
                    UpdateItemInventory(nPatientChargeDetailId, false, nReasonID, false, strComputerName, strComputerUserName);
                }

                // Rows that depend on the line are removed before the line itself, and the gift
                // card linked to the line is removed last.
                Client.PatientChargeDetailSkipPatientDiscounts.DeleteByPatientChargeDetailId(nPatientChargeDetailId);
                Client.PatientBillPaymentDetail.DeleteByPatientChargeDetailId(nPatientChargeDetailId);
                Delete(nPatientChargeDetailId);
                Client.GiftCards.Delete(0, nPatientChargeDetailId, Client.LoggedUserId, nPatientId, nGiftCardHistoryAction);
            }
        }

        /// <summary>
        /// Deletes the items with CoverWell recalculation on and without the extra inventory
        /// add-back.
        /// </summary>
        public void DeleteInvoiceItems(List<int> lstPatientChargeDetails, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            DeleteInvoiceItems(lstPatientChargeDetails, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName, false, false);
        }

        /// <summary>
        /// Deletes invoice lines one by one, then runs the CoverWell recalculation and
        /// PatientBills.Calculate once. The bill id and invoice type are overwritten for each item,
        /// so the final calls use the bill of the last item processed. An empty list does nothing.
        /// </summary>
        public void DeleteInvoiceItems(List<int> lstPatientChargeDetails, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName, bool bAvoidCoverWellCalculation, bool bReduceFromInventoryIfNeeded)
        {
            if (lstPatientChargeDetails.Count > 0)
            {
                int nPatientBillQuoteId = 0;
                int nInvoiceType = 0;

                bool bRecalculateMembership = false;
                bool bRecalculateSalesPackage = false;
                bool bRecalulateProducts = false;

                bool bRecalculateGiftCards = false;

                foreach (int nPatientChargeDetailId in lstPatientChargeDetails)
                {
                    Client.PatientDiscounts.DeleteByPatientChargeDetailId(nPatientChargeDetailId);
                    Client.PatientChargeDetail.UpdateORAnesthesiaCostDiscountbyId(nPatientChargeDetailId, BillQuoteFlags.Bill);

                    // Each line and its bill are read in full. The bill's patient, date and
                    // invoice type drive the branches below.
                    DataRow drData = Client.PatientChargeDetail.GetById(nPatientChargeDetailId);

                    nPatientBillQuoteId = Convert.ToInt32(drData["PatientBillQuoteId"]);
                    int nProductId = Convert.ToInt32(drData["ProcedureProductId"]);
                    int nChargeTypeId = Convert.ToInt32(drData["ChargeTypeId"]);
                    bool bUpdatedInInventory = Convert.ToBoolean(drData["UpdatedInInventory"]);
                    double dTotalAmount = Convert.ToDouble(drData["TotalAmount"]);
                    string strProcCode = Convert.ToString(drData["ProcCode"]);
                    string strDescription = Convert.ToString(drData["Description"]);

                    DataRow drRow = Client.PatientBills.GetById(nPatientBillQuoteId);

                    int nTmpPatientId = Convert.ToInt32(drRow["PatientId"]);
                    DateTime dtTmpDateUsed = Convert.ToDateTime(drRow["BillDate"]);
                    nInvoiceType = Convert.ToInt32(drRow["InvoiceType"]);

                    // Product lines adjust clinical products and inventory; procedure lines set
                    // the recalculation flags and may log a claim entry; other charge types only
                    // reach the shared deletes.
                    if (nChargeTypeId == ChargeTypes.Product)
                    {
                        bool bHasPatientBillBeenLocked = Client.PatientBillsLocksLog.HasPatientBillBeenLocked(nPatientBillQuoteId);

                        if (bHasPatientBillBeenLocked)
                        {
                            int nClinicalProductId = Client.ClinicalProducts.GetIdByProductIdAndDateUsed(nTmpPatientId, dtTmpDateUsed, nProductId, false);

                            if (nClinicalProductId > 0)
                            {
                                Client.ClinicalProducts.Delete(nTmpPatientId, nClinicalProductId);//to keep accurate bill and inventory record
                            }
                        }

                        bool bAddBackInventory = false;

                        if (nProductId > 0 && bUpdatedInInventory)
                        {
                            // bReduceFromInventoryIfNeeded extends the add-back to invoice types
                            // other than 1 and 2, but still only for lines with a product id that
                            // were already updated in inventory.
                            if (nInvoiceType == 1 || nInvoiceType == 2 || bReduceFromInventoryIfNeeded)
                            {
                                bAddBackInventory = true;
                            }
                        }

                        if (bAddBackInventory)
                        {
                            // Unlike Delete, the reason is looked up for each product line that is
                            // added back.
                            int nReasonID = Client.AdjOnHandReasons.InsertIfNeeded("Removed from Invoice", true, false);

                            Client.PatientChargeDetail.UpdateItemInventory(nPatientChargeDetailId, false, nReasonID, false, strComputerName, strComputerUserName);
                        }
                    }
                    else if (nChargeTypeId == ChargeTypes.Procedure)
                    {
                        // Removing any procedure turns on all four recalculations, which are
                        // passed by position to the final Calculate.
                        bRecalculateMembership = true;
                        bRecalculateSalesPackage = true;
                        bRecalulateProducts = true;
                        bRecalculateGiftCards = true;

                        // On invoice types 4 and 5 the removal is logged with the line's total
                        // amount and the trimmed text of ProcCode and Description. For example, an
                        // empty ProcCode with the description "Exam" gives "Exam".
                        if (nInvoiceType == 4 || nInvoiceType == 5)
                        {
                            Client.PatientBillsClaimProcessing.Insert(nPatientBillQuoteId, 0, dTotalAmount, "Success", 0, "", "", "Remove Procedure", (strProcCode + " " + strDescription).Trim());
                        }
                    }

                    Client.PatientChargeDetailSkipPatientDiscounts.DeleteByPatientChargeDetailId(nPatientChargeDetailId);
                    Client.PatientBillPaymentDetail.DeleteByPatientChargeDetailId(nPatientChargeDetailId);
                    Client.PatientChargeDetail.Delete(nPatientChargeDetailId);
                    // The gift card history action is passed as the literal 3 rather than taken
                    // from a parameter as in Delete.
                    Client.GiftCards.Delete(0, nPatientChargeDetailId, Client.LoggedUserId, nTmpPatientId, 3);
                }

                if (!bAvoidCoverWellCalculation)
                {
                    // Runs before Calculate, and it still runs when the items were on several
                    // bills, using only the last bill.
                    RecalculateCoverWell(nPatientBillQuoteId, nInvoiceType, Actions.DeleteItem, null, null, 0, 0, 0, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
                }

                // Only skipped if every item had a bill id of 0.
                if (nPatientBillQuoteId > 0)
                {
                    Client.PatientBills.Calculate(nPatientBillQuoteId, bRecalculateMembership, bRecalculateSalesPackage, bRecalulateProducts, bRecalculateGiftCards, false, false, false,
                        false, false, true, true, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName);
                }
            }
        }

        public void DeleteInvoiceSalesPackage(int nPatientBillId, int nSalesPackageId, int nGroupedSalesPackageId, bool bExcludeTradedItems, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            DeleteInvoiceSalesPackage(nPatientBillId, nSalesPackageId, nGroupedSalesPackageId, bExcludeTradedItems, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName, false);
        }

        public void DeleteInvoiceSalesPackage(int nPatientBillId, int nSalesPackageId, int nGroupedSalesPackageId, bool bExcludeTradedItems, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName, bool bReduceFromInventoryIfNeeded)
        {
            // Collects the ids of the bill's lines that belong to the sales package or grouped
            // package, leaving traded items out if asked. The ids are then deleted through
            // DeleteInvoiceItems with CoverWell recalculation on.
            List<int> lstChargesToRemove = GetIdsWithSalesPackages(nPatientBillId, BillQuoteFlags.Bill, nSalesPackageId, nGroupedSalesPackageId, bExcludeTradedItems);
            if (lstChargesToRemove.Count > 0)
            {
                Client.PatientChargeDetail.DeleteInvoiceItems(lstChargesToRemove, bAwardPointsForInsuranceInvoices, strComputerName, strComputerUserName, false, bReduceFromInventoryIfNeeded);
            }
        }

        public DataRow GetById(int nPatientChargeDetailId)
        {
            // Returns every column of one line; DeleteInvoiceItems reads several of them by name.
            string strSql = "SELECT * FROM PatientChargeDetail WHERE patientchargedetailid = ?patientchargedetailid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?patientchargedetailid", nPatientChargeDetailId }
            };

            return Client.GetDataRow(strSql, parameters);
        }

        public DataRow GetPatientBillQuoteIdDataRowById(int nPatientChargeDetailId)
        {
            // Returns only the pair that names the line's bill or quote.
            string strSql = "SELECT PatientBillQuoteId, BillQuoteFlag FROM PatientChargeDetail WHERE PatientChargeDetailId = ?PatientChargeDetailId";

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?PatientChargeDetailId", nPatientChargeDetailId }
            };

            return Client.GetDataRow(strSql, parameters);
        }

        public int GetProcedureProductIdById(int nPatientChargeDetailId)
        {
            string strSql = "SELECT Procedureproductid FROM PatientChargeDetail WHERE patientchargedetailid = ?patientchargedetailid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?patientchargedetailid", nPatientChargeDetailId }
            };
            return Client.GetValue<int>(strSql, parameters);
        }

        public DataRow GetInsuranceProcedureById(int nPatientChargeDetailId)
        {
            // Returns the code, description and total amount of one line.
            string strSql = "SELECT ProcCode, Description, TotalAmount FROM PatientChargeDetail WHERE patientchargedetailid = ?patientchargedetailid;";

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?patientchargedetailid", nPatientChargeDetailId }
            };

            return Client.GetDataRow(strSql, parameters);
        }

        public int GetDiagCodeById(int nPatientChargeDetailId)
        {
            // Reads Diagcode as an int, the type that UpdateDiagCodeByPatientBillQuoteId writes.
            string strSql = "SELECT Diagcode FROM PatientChargeDetail WHERE PatientChargeDetailId = ?PatientChargeDetailId;";

            Dictionary<string, object> parameters = new Dictionary<string, object>() {
                { "?PatientChargeDetailId", nPatientChargeDetailId }
            };

            return Client.GetValue<int>(strSql, parameters);
        }
    }
}
