/*
 * Wraps each patient charge-detail operation (invoice lines, quote lines, gift cards, receiving,
 * trading and forfeiting) as a call on the inherited Client. Every method follows the same path:
 * it copies its arguments into a new string-keyed dictionary, then passes that dictionary to
 * Client along with a route string under "PatientChargeDetail" and an HTTP verb string. Which
 * Client member is called sets the result shape: plain Execute returns nothing, Execute<T> returns
 * an int, bool or List<int>, and GetDataRow or GetDataSet return ADO.NET objects. The class holds
 * no fields of its own, and no method reads another's result, so the shown code needs no call
 * order.
 */
using System;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

using System.Web;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Each public method builds a fresh dictionary, so calls share no state except the Client
    /// object from DataAccessObject. No argument is validated, converted or defaulted here. Zero
    /// ids, empty strings, null lists and null DataTables all go into the dictionary exactly as the
    /// caller gave them, and the receiving route decides what they mean.
    /// </summary>
    public class PatientChargeDetail : DataAccessObject, DataAccess.IPatientChargeDetail
    {
        /// <summary>
        /// Records a gift card against a bill by sending the bill id, the date, the card id, the
        /// amount, the id of the patient the card is for, the insurance-points flag, and the
        /// computer and user strings. Every parameter becomes one dictionary entry under a key that
        /// spells the parameter name. The call returns void, so the caller gets back no identifier
        /// for whatever the route creates.
        /// </summary>
        public void InsertGiftCard(int nPatientBillId, DateTime dtDate, string strGiftCardId, double dGiftCardAmount, int nGiftCardPatientIdFor, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            // The keys are string literals and are separate from the C# parameter names. Renaming
            // a parameter does not change what is sent, but editing a key string changes the
            // contract with the route, so keep each key spelled exactly as it is. Adding the same
            // key twice in one initializer would throw when the dictionary is built, because
            // collection initializers call Add.
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientBillId", nPatientBillId },
                {"dtDate", dtDate },
                {"strGiftCardId", strGiftCardId },
                {"dGiftCardAmount", dGiftCardAmount },
                {"nGiftCardPatientIdFor", nGiftCardPatientIdFor },
                {"bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName },
            };
            // Uses the non-generic Execute with the "POST" verb string and reads no value back, so
            // the method has no result to check.
            this.Client.Execute("PatientChargeDetail/InsertGiftCard", "POST", requestData);
        }
        /// <summary>
        /// Changes an existing gift-card line. Unlike InsertGiftCard, it is keyed by the
        /// charge-detail id rather than the bill id, and it sends dTotalPrice instead of an amount
        /// key. bCalculateInvoice goes through untouched, so the caller decides whether that flag
        /// is set on this update. The request goes out with the "PUT" verb.
        /// </summary>
        public void UpdateGiftCard(int nPatientChargeDetailId, string strGiftCardId, double dTotalPrice, int nPatientIdFor, bool bCalculateInvoice, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientChargeDetailId", nPatientChargeDetailId },
                {"strGiftCardId", strGiftCardId },
                {"dTotalPrice", dTotalPrice },
                {"nPatientIdFor", nPatientIdFor },
                {"bCalculateInvoice", bCalculateInvoice },
                {"bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            this.Client.Execute("PatientChargeDetail/UpdateGiftCard", "PUT", requestData);
        }
        /// <summary>
        /// Removes several invoice lines in one call. The whole List&lt;int&gt; is stored as one
        /// dictionary value under "lstPatientChargeDetails" rather than being expanded into
        /// separate keys. An empty or null list is sent exactly as given, since nothing here checks
        /// its count.
        /// </summary>
        public void DeleteInvoiceItems(List<int> lstPatientChargeDetails, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                 {"lstPatientChargeDetails", lstPatientChargeDetails },
                 {"bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                 {"strComputerName", strComputerName },
                 {"strComputerUserName", strComputerUserName }
            };
            // Sends the "DELETE" verb with a full dictionary payload, the same as the other calls.
            // The ids travel in the dictionary rather than in the route string.
            this.Client.Execute("PatientChargeDetail/DeleteInvoiceItems", "DELETE", requestData);
        }
        /// <summary>
        /// Removes a sales package from an invoice, identified by three ids together: the bill, the
        /// package and the grouped package. bExcludeTradedItems and the insurance-points flag are
        /// passed through. The quote-side counterpart, DeleteQuoteSalesPackage, sends neither flag.
        /// </summary>
        public void DeleteInvoiceSalesPackage(int nPatientBillId, int nSalesPackageId, int nGroupedSalesPackageId, bool bExcludeTradedItems, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientBillId", nPatientBillId },
                {"nSalesPackageId", nSalesPackageId },
                {"nGroupedSalesPackageId", nGroupedSalesPackageId },
                {"bExcludeTradedItems", bExcludeTradedItems },
                {"bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            this.Client.Execute("PatientChargeDetail/DeleteInvoiceSalesPackage", "DELETE", requestData);
        }

        /// <summary>
        /// Reads one charge-detail row. For example, GetById(42) builds {"nPatientChargeDetailId":
        /// 42} and passes it with "GET". Unlike every other method here, the route is the bare
        /// "PatientChargeDetail" with no action segment, so this route string is the one to keep in
        /// step with the server if routes change.
        /// </summary>
        public DataRow GetById(int nPatientChargeDetailId)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientChargeDetailId", nPatientChargeDetailId },
            };
            // GetDataRow returns a single DataRow, so callers read the result by column name.
            // Whether it can be null when no row matches depends on Client and is not settled
            // here.
            return this.Client.GetDataRow("PatientChargeDetail", "GET", requestData);
        }
        /// <summary>
        /// Returns the int that Execute&lt;int&gt; yields for this route. It takes the same
        /// single-key payload as GetById but uses a different route and result type.
        /// </summary>
        public int GetDiagCodeById(int nPatientChargeDetailId)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientChargeDetailId", nPatientChargeDetailId }
            };
            return this.Client.Execute<int>("PatientChargeDetail/GetDiagCodeById", "GET", requestData);
        }
        /// <summary>
        /// Has the same one-key payload as GetById but a dedicated route, and returns a DataRow
        /// holding only what that route supplies.
        /// </summary>
        public DataRow GetPromotionalDiscountsFieldsById(int nPatientChargeDetailId)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientChargeDetailId", nPatientChargeDetailId }
            };
            return this.Client.GetDataRow("PatientChargeDetail/GetPromotionalDiscountsFieldsById", "GET", requestData);
        }
        /// <summary>
        /// This is the first of several reads that pair nPatientBillQuoteId with nBillQuoteFlag.
        /// The method forwards both values without interpreting the flag, so the caller must pass
        /// the flag that matches the id it supplies. The result is a whole DataSet, which may hold
        /// several tables.
        /// </summary>
        public DataSet GetModifiersByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
             {"nPatientBillQuoteId", nPatientBillQuoteId },
             {"nBillQuoteFlag", nBillQuoteFlag }
            };
            return this.Client.GetDataSet("PatientChargeDetail/GetModifiersByPatientBillQuoteId", "GET", requestData);
        }
        /// <summary>
        /// Records that part of a line's quantity has been received, sending the received date, the
        /// quantity as a double, the provider id, the points flag and the audit strings. The
        /// quantity is not compared with anything here: a zero, negative or oversized value reaches
        /// the route unchanged.
        /// </summary>
        public void PartialReceive(int nPatientChargeDetailId, DateTime dtReceivedDate, double dReceivedQuantity, int nProviderId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientChargeDetailId", nPatientChargeDetailId },
                {"dtReceivedDate", dtReceivedDate },
                {"dReceivedQuantity", dReceivedQuantity },
                {"nProviderId", nProviderId },
                {"bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            this.Client.Execute("PatientChargeDetail/PartialReceive", "POST", requestData);
        }
        /// <summary>
        /// Carries the same seven entries as PartialReceive plus nNewPatientBillId. It is added
        /// last in the initializer, but the dictionary is keyed by name, so readers that look
        /// entries up by key are unaffected by that position. The request goes with "POST" to its
        /// own route.
        /// </summary>
        public void ReceiveQuantityExceeded(int nNewPatientBillId, int nPatientChargeDetailId, DateTime dtReceivedDate, double dReceivedQuantity, int nProviderId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientChargeDetailId", nPatientChargeDetailId },
                {"dtReceivedDate", dtReceivedDate },
                {"dReceivedQuantity", dReceivedQuantity },
                {"nProviderId", nProviderId },
                {"bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName },
                {"nNewPatientBillId", nNewPatientBillId }
            };
            this.Client.Execute("PatientChargeDetail/ReceiveQuantityExceeded", "POST", requestData);
        }

        /// <summary>
        /// Marks lines as received on a bill. The ids arrive as a DataTable placed under "dtIds"
        /// without any conversion or schema check. ClearReceivedByIds, the reverse call, instead
        /// takes two separate int lists, so the two methods are not symmetric in their inputs.
        /// </summary>
        public void UpdateReceivedByIds(DataTable dtIds, DateTime dtReceivedDate, int nPatientBillId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"dtIds", dtIds },
                {"dtReceivedDate", dtReceivedDate },
                {"nPatientBillId", nPatientBillId },
                {"bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            this.Client.Execute("PatientChargeDetail/UpdateReceivedByIds", "PUT", requestData);
        }
        /// <summary>
        /// Undoes received state for two kinds of ids at once: grouped sales packages and
        /// individual charge details, each sent as its own list. Either list can be empty or null
        /// and is forwarded as given. The bill id travels with them.
        /// </summary>
        public void ClearReceivedByIds(List<int> lstGroupedSalesPackagesIds, List<int> lstPatientChargeDetailIds, int nPatientBillId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"lstGroupedSalesPackagesIds", lstGroupedSalesPackagesIds },
                {"lstPatientChargeDetailIds", lstPatientChargeDetailIds },
                {"nPatientBillId", nPatientBillId },
                {"bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            this.Client.Execute("PatientChargeDetail/ClearReceivedByIds", "PUT", requestData);
        }


        /// <summary>
        /// Sends procedures and diagnoses for an insurance invoice together, as two DataTables in
        /// one request, with a start and end date. The dates are not ordered or compared here, so
        /// an end before the start is passed on unchanged. bApplyInvoiceUnearnedIncomeToProcedures
        /// is one of the flags forwarded.
        /// </summary>
        public void InsertInsuranceInvoiceProceduresAndDiagnoses(int nPatientBillId, DataTable dtProcedures, DataTable dtDiagnoses, DateTime dtStartDate, DateTime dtEndDate, bool bApplyInvoiceUnearnedIncomeToProcedures, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientBillId", nPatientBillId },
                {"dtProcedures", dtProcedures },
                {"dtDiagnoses", dtDiagnoses },
                {"dtStartDate", dtStartDate },
                {"dtEndDate", dtEndDate },
                {"bApplyInvoiceUnearnedIncomeToProcedures", bApplyInvoiceUnearnedIncomeToProcedures },
                {"bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            // Because both tables go in one Execute call, the caller supplies procedures and
            // diagnoses together rather than through separate requests.
            this.Client.Execute("PatientChargeDetail/InsertInsuranceInvoiceProceduresAndDiagnoses", "POST", requestData);
        }
        /// <summary>
        /// Rewrites one insurance procedure line. The four modifiers are sent as four separate
        /// string keys, "strModifier1" to "strModifier4", rather than as a collection, so a null or
        /// empty modifier keeps its slot under its own key. The related diagnoses go as a
        /// DataTable, while nDiagCode is a separate int.
        /// </summary>
        public void UpdateInsuranceInvoiceProcedure(int nPatientChargeDetailId, string strProcCode, string strDescription, string strModifier1, string strModifier2, string strModifier3, string strModifier4, int nDiagCode, double dUnits, double dPrice, DateTime dtStart, DateTime dtEnd, string strShortDescription, DataTable dtDiagnoses, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientChargeDetailId", nPatientChargeDetailId },
                {"strProcCode", strProcCode },
                {"strDescription", strDescription },
                {"strModifier1", strModifier1 },
                {"strModifier2", strModifier2 },
                {"strModifier3", strModifier3 },
                {"strModifier4", strModifier4 },
                {"nDiagCode", nDiagCode },
                {"dUnits", dUnits },
                {"dPrice", dPrice },
                {"dtStart", dtStart },
                {"dtEnd", dtEnd },
                {"strShortDescription", strShortDescription },
                {"dtDiagnoses", dtDiagnoses },
                {"bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            // Uses "PUT", matching the other update calls on the invoice side.
            this.Client.Execute("PatientChargeDetail/UpdateInsuranceInvoiceProcedure", "PUT", requestData);
        }
        /// <summary>
        /// Although the name reads as a yes/no question, the method returns the List&lt;int&gt;
        /// that the route yields, not a bool. Callers therefore inspect the list, for example its
        /// count, rather than testing a flag. The check is scoped by charge type,
        /// procedure-or-product id and the current bill id.
        /// </summary>
        public List<int> IsItemAlreadyPaidAndNotReceivedOnAnotherInvoice(int nChargeTypeId, int nProcedureProductId, int nPatientBillId)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nChargeTypeId", nChargeTypeId },
                {"nProcedureProductId", nProcedureProductId },
                {"nPatientBillId", nPatientBillId }
            };
            // Execute<List<int>> passes on whatever list Client returns, with no null-to-empty
            // substitution done here.
            return this.Client.Execute<List<int>>("PatientChargeDetail/IsItemAlreadyPaidAndNotReceivedOnAnotherInvoice", "GET", requestData);
        }
        /// <summary>
        /// Adds a procedure line to an invoice and returns the int the route answers with. Its 25
        /// parameters map one-to-one onto 25 keys. Nothing here derives one amount from another:
        /// with dQuantity 2 and dPriceEach 50, dTotalPrice is sent as whatever the caller passed,
        /// not computed as 100, and dTotalDiscount and dTotalFee are likewise taken as given.
        /// </summary>
        public int InsertInvoiceProcedure(int nPatientBillId, int nProcedureId, double dQuantity, double dExpNumHours,
           double dPriceEach, double dTotalPrice, double dTotalDiscount, double dTotalFee,
           bool bTax1, bool bTax2, int nDiagCode, int nIncomeUserId, int nIncomeFacilityId,
           DateTime dtStart, DateTime dtEnd, int nSellerUserId, string strManualDescription, bool bUpdateAsFixed,
           DataTable dtNewRelatedDiagnosis, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, bool bCalculateInvoice, bool bAwardPointsForInsuranceInvoices,
           string strComputerName, string strComputerUserName)
        {
            // The discount inputs come in two forms: dtDiscounts as a DataTable, and
            // lstBillQuoteDiscountsToSkip as a list of ids. Both are forwarded side by side, and
            // the route receives both.
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientBillId", nPatientBillId },
                {"nProcedureId", nProcedureId },
                {"dQuantity", dQuantity },
                {"dExpNumHours", dExpNumHours },
                {"dPriceEach", dPriceEach },
                {"dTotalPrice", dTotalPrice },
                {"dTotalDiscount", dTotalDiscount },
                {"dTotalFee", dTotalFee },
                {"bTax1", bTax1 },
                {"bTax2", bTax2 },
                {"nDiagCode", nDiagCode },
                {"nIncomeUserId", nIncomeUserId },
                {"nIncomeFacilityId", nIncomeFacilityId },
                {"dtStart", dtStart },
                {"dtEnd", dtEnd },
                {"nSellerUserId", nSellerUserId },
                {"strManualDescription", strManualDescription },
                {"bUpdateAsFixed", bUpdateAsFixed },
                {"dtNewRelatedDiagnosis", dtNewRelatedDiagnosis },
                {"dtDiscounts", dtDiscounts },
                {"lstBillQuoteDiscountsToSkip", lstBillQuoteDiscountsToSkip },
                {"bCalculateInvoice", bCalculateInvoice },
                {"bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            // Execute<int> returns the route's integer directly to the caller. Unlike the update
            // method, this insert also carries bCalculateInvoice.
            return this.Client.Execute<int>("PatientChargeDetail/InsertInvoiceProcedure", "POST", requestData);
        }

        /// <summary>
        /// Updates an existing procedure line, identified by nPatientChargeDetailId rather than a
        /// bill id. It adds the three sales-package ids and bFeesChanged, which the insert does not
        /// send, and drops bCalculateInvoice. nSellerUserId sits before the dates in the key list
        /// here, while the insert has it after them, which does not matter for keyed lookup.
        /// </summary>
        public void UpdateInvoiceProcedure(int nPatientChargeDetailId, int nProcedureId, double dQuantity, double dExpNumHours,
            double dPriceEach, double dTotalPrice, double dTotalDiscount, double dTotalFee,
            bool bTax1, bool bTax2, int nDiagCode, int nIncomeUserId, int nIncomeFacilityId, int nSellerUserId,
            DateTime dtStart, DateTime dtEnd, string strManualDescription, int nSalesPackageId,
            int nSalesPackageDetailId, int nGroupedSalesPackageId, bool bUpdateAsFixed, bool bFeesChanged, DataTable dtNewRelatedDiagnosis,
            DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientChargeDetailId", nPatientChargeDetailId },
                {"nProcedureId", nProcedureId },
                {"dQuantity", dQuantity },
                {"dExpNumHours", dExpNumHours },
                {"dPriceEach", dPriceEach },
                {"dTotalPrice", dTotalPrice },
                {"dTotalDiscount", dTotalDiscount },
                {"dTotalFee", dTotalFee },
                {"bTax1", bTax1 },
                {"bTax2", bTax2 },
                {"nDiagCode", nDiagCode },
                {"nIncomeUserId", nIncomeUserId },
                {"nIncomeFacilityId", nIncomeFacilityId },
                {"nSellerUserId", nSellerUserId },
                {"dtStart", dtStart },
                {"dtEnd", dtEnd },
                {"strManualDescription", strManualDescription },
                {"nSalesPackageId", nSalesPackageId },
                {"nSalesPackageDetailId", nSalesPackageDetailId },
                {"nGroupedSalesPackageId", nGroupedSalesPackageId },
                {"bUpdateAsFixed", bUpdateAsFixed },
                {"bFeesChanged", bFeesChanged },
                {"dtNewRelatedDiagnosis", dtNewRelatedDiagnosis },
                {"dtDiscounts", dtDiscounts },
                {"lstBillQuoteDiscountsToSkip", lstBillQuoteDiscountsToSkip },
                {"bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            // Returns void, unlike InsertInvoiceProcedure, so an update gives the caller no value
            // to inspect.
            this.Client.Execute("PatientChargeDetail/UpdateInvoiceProcedure", "PUT", requestData);
        }
        /// <summary>
        /// Asks the route whether a product may go on an invoice. The answer comes back as a
        /// DataRow, not a bool, so the caller reads columns from it. Both nFacilityId and
        /// nDefaultFacilityId are sent, along with the quantity and nCurrentPatientChargeDetailId,
        /// and the method does not pick between the two facility ids.
        /// </summary>
        public DataRow CanProductBeAddedToInvoice(int nProductId, int nPatientBillId, int nFacilityId, int nDefaultFacilityId, double dQuantity, int nCurrentPatientChargeDetailId)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nProductId", nProductId },
                {"nPatientBillId", nPatientBillId },
                {"nFacilityId", nFacilityId },
                {"nDefaultFacilityId", nDefaultFacilityId },
                {"dQuantity", dQuantity },
                {"nCurrentPatientChargeDetailId", nCurrentPatientChargeDetailId }
            };
            return this.Client.GetDataRow("PatientChargeDetail/CanProductBeAddedToInvoice", "GET", requestData);
        }
        /// <summary>
        /// Adds a product line and returns the route's int. Compared with InsertInvoiceProcedure,
        /// it adds dCost, bIsConsignment and lstInventoryByConsignmentIds, and it has no diagnosis
        /// code, related-diagnosis table, hours or bUpdateAsFixed. bIsConsignment and the
        /// consignment list are sent independently, so nothing here enforces that they agree.
        /// </summary>
        public int InsertInvoiceProduct(int nPatientBillId, int nProductId, double dQuantity, double dPriceEach, double dCost,
         double dTotalPrice, double dTotalDiscount, double dTotalFee,
         bool bTax1, bool bTax2, int nIncomeUserId, int nIncomeFacilityId,
         DateTime dtStart, DateTime dtEnd, int nSellerUserId, string strManualDescription, bool bIsConsignment,
         List<int> lstInventoryByConsignmentIds, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, bool bCalculateInvoice, bool bAwardPointsForInsuranceInvoices,
         string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientBillId", nPatientBillId },
                {"nProductId", nProductId },
                {"dQuantity", dQuantity },
                {"dPriceEach", dPriceEach },
                {"dCost", dCost },
                {"dTotalPrice", dTotalPrice },
                {"dTotalDiscount", dTotalDiscount },
                {"dTotalFee", dTotalFee },
                {"bTax1", bTax1 },
                {"bTax2", bTax2 },
                {"nIncomeUserId", nIncomeUserId },
                {"nIncomeFacilityId", nIncomeFacilityId },
                {"dtStart", dtStart },
                {"dtEnd", dtEnd },
                {"nSellerUserId", nSellerUserId },
                {"strManualDescription", strManualDescription },
                {"bIsConsignment", bIsConsignment },
                {"lstInventoryByConsignmentIds", lstInventoryByConsignmentIds },
                {"dtDiscounts", dtDiscounts },
                {"lstBillQuoteDiscountsToSkip", lstBillQuoteDiscountsToSkip },
                {"bCalculateInvoice", bCalculateInvoice },
                {"bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            // Like the other inserts, it uses "POST" and returns the int from Execute<int> without
            // inspecting it.
            return this.Client.Execute<int>("PatientChargeDetail/InsertInvoiceProduct", "POST", requestData);
        }

        /// <summary>
        /// Updates a product line by its charge-detail id. Here consignment is a single int,
        /// nInventoryByConsignmentId, whereas InsertInvoiceProduct and TradeInvoiceProduct send a
        /// list of consignment ids. The sales-package ids and the discount inputs are forwarded as
        /// in the other updates.
        /// </summary>
        public void UpdateInvoiceProduct(int nPatientChargeDetailId, int nProductId, double dQuantity, double dPriceEach, double dCost,
            double dTotalPrice, double dTotalDiscount, double dTotalFee,
            bool bTax1, bool bTax2, int nIncomeUserId, int nIncomeFacilityId, int nSellerUserId, DateTime dtStart, DateTime dtEnd, string strManualDescription,
            int nSalesPackageId, int nSalesPackageDetailId, int nGroupedSalesPackageId, int nInventoryByConsignmentId, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip,
            bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientChargeDetailId", nPatientChargeDetailId },
                {"nProductId", nProductId },
                {"dQuantity", dQuantity },
                {"dPriceEach", dPriceEach },
                {"dCost", dCost },
                {"dTotalPrice", dTotalPrice },
                {"dTotalDiscount", dTotalDiscount },
                {"dTotalFee", dTotalFee },
                {"bTax1", bTax1 },
                {"bTax2", bTax2 },
                {"nIncomeUserId", nIncomeUserId },
                {"nIncomeFacilityId", nIncomeFacilityId },
                {"nSellerUserId", nSellerUserId },
                {"dtStart", dtStart },
                {"dtEnd", dtEnd },
                {"strManualDescription", strManualDescription },
                {"nSalesPackageId", nSalesPackageId },
                {"nSalesPackageDetailId", nSalesPackageDetailId },
                {"nGroupedSalesPackageId", nGroupedSalesPackageId },
                {"nInventoryByConsignmentId", nInventoryByConsignmentId },
                {"dtDiscounts", dtDiscounts },
                {"lstBillQuoteDiscountsToSkip", lstBillQuoteDiscountsToSkip },
                {"bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            // Sends "PUT" and returns nothing.
            this.Client.Execute("PatientChargeDetail/UpdateInvoiceProduct", "PUT", requestData);
        }
        /// <summary>
        /// Adds a cost line that has no procedure or product, identified only by a charge type. Its
        /// keys are "nPatientBill" and "nChargeType" without the "Id" suffix used elsewhere in this
        /// class, so the route must expect exactly these spellings. The amounts, tax flags, dates
        /// and discounts pass through unchanged.
        /// </summary>
        public int InsertInvoiceCostByChargeType(int nPatientBill, int nChargeType, double dTotalPrice, double dTotalDiscount, double dTotalFee,
          bool bTax1, bool bTax2, DateTime dtStart, DateTime dtEnd, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, bool bAwardPointsForInsuranceInvoices,
          string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientBill", nPatientBill },
                {"nChargeType", nChargeType },
                {"dTotalPrice", dTotalPrice },
                {"dTotalDiscount", dTotalDiscount },
                {"dTotalFee", dTotalFee },
                {"bTax1", bTax1 },
                {"bTax2", bTax2 },
                {"dtStart", dtStart },
                {"dtEnd", dtEnd },
                {"dtDiscounts", dtDiscounts },
                {"lstBillQuoteDiscountsToSkip", lstBillQuoteDiscountsToSkip },
                {"bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            // Returns the route's int through Execute<int>, the same as the other inserts.
            return this.Client.Execute<int>("PatientChargeDetail/InsertInvoiceCostByChargeType", "POST", requestData);
        }

        /// <summary>
        /// A yes/no read scoped by the quote-or-bill id and its flag. Execute&lt;bool&gt; hands the
        /// route's bool straight back to the caller.
        /// </summary>
        public bool InsuranceInvoicesHasProcedures(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientBillQuoteId", nPatientBillQuoteId },
                {"nBillQuoteFlag", nBillQuoteFlag }
            };
            return this.Client.Execute<bool>("PatientChargeDetail/InsuranceInvoicesHasProcedures", "GET", requestData);
        }

        /// <summary>
        /// Reads all items of one invoice as a DataSet. It takes a plain bill id with no
        /// accompanying flag, unlike the quote-aware reads that pair nPatientBillQuoteId with
        /// nBillQuoteFlag.
        /// </summary>
        public DataSet GetInvoiceItemsByPatientBillId(int nPatientBillId)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientBillId", nPatientBillId }
            };
            // The DataSet may hold several tables, and their layout is set by the route rather
            // than by this method.
            return this.Client.GetDataSet("PatientChargeDetail/GetInvoiceItemsByPatientBillId", "GET", requestData);
        }

        /// <summary>
        /// Rewrites only the dates, amounts, tax flags and discounts of an existing invoice line.
        /// Unlike the date keys in the insert and update methods, these date keys are "dtStartDate"
        /// and "dtEndDate" rather than "dtStart" and "dtEnd". No procedure, product or seller
        /// fields are sent.
        /// </summary>
        public void UpdateForInvoice(int nPatientChargeDetailId, DateTime dtStartDate, DateTime dtEndDate, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, DataTable dtDiscounts,
      List<int> lstBillQuoteDiscountsToSkip, bool bAwardPointsForInsuranceInvoices,
      string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientChargeDetailId", nPatientChargeDetailId },
                {"dtStartDate", dtStartDate },
                {"dtEndDate", dtEndDate },
                {"dTotalPrice", dTotalPrice },
                {"dTotalDiscount", dTotalDiscount },
                {"dTotalFee", dTotalFee },
                {"bTax1", bTax1 },
                {"bTax2", bTax2 },
                {"dtDiscounts", dtDiscounts },
                {"lstBillQuoteDiscountsToSkip", lstBillQuoteDiscountsToSkip },
                {"bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            // Sends "PUT" and reads nothing back.
            this.Client.Execute("PatientChargeDetail/UpdateForInvoice", "PUT", requestData);
        }

        /// <summary>
        /// Deletes quote lines in bulk under the key "nPatientChargeDetailIds", with an n prefix
        /// although the value is a list. It sends bDeletePatientDiscountsSkipped and
        /// bCalculateQuote, and has no insurance-points flag, unlike the invoice-side deletes.
        /// </summary>
        public void DeleteQuoteItemsByIds(List<int> nPatientChargeDetailIds, bool bDeletePatientDiscountsSkipped, bool bCalculateQuote, string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientChargeDetailIds", nPatientChargeDetailIds },
                {"bDeletePatientDiscountsSkipped", bDeletePatientDiscountsSkipped },
                {"bCalculateQuote", bCalculateQuote },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            // Uses "DELETE", with the id list carried inside the dictionary payload.
            this.Client.Execute("PatientChargeDetail/DeleteQuoteItemsByIds", "DELETE", requestData);
        }

        /// <summary>
        /// The quote counterpart of DeleteInvoiceSalesPackage. It is keyed by nPatientQuoteId and
        /// omits both the exclude-traded and insurance-points flags, sending only the three ids and
        /// the audit strings.
        /// </summary>
        public void DeleteQuoteSalesPackage(int nPatientQuoteId, int nSalesPackageId, int nGroupedSalesPackageId, string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                 {"nPatientQuoteId", nPatientQuoteId },
                 {"nSalesPackageId", nSalesPackageId },
                 {"nGroupedSalesPackageId", nGroupedSalesPackageId },
                 {"strComputerName", strComputerName },
                 {"strComputerUserName", strComputerUserName }
            };
            this.Client.Execute("PatientChargeDetail/DeleteQuoteSalesPackage", "DELETE", requestData);
        }

        /// <summary>
        /// Copies an existing quote or bill, selected by the id-and-flag pair, under a new name and
        /// date. nQuoteTypeMembership is forwarded as an int. No computer or user strings are sent,
        /// and the route's int result is returned.
        /// </summary>
        public int CopyQuoteFromQuote(int nPatientBillQuoteId, int nBillQuoteFlag, string strQuoteName, DateTime dtQuote, int nQuoteTypeMembership)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientBillQuoteId", nPatientBillQuoteId },
                {"nBillQuoteFlag", nBillQuoteFlag },
                {"strQuoteName", strQuoteName },
                {"dtQuote", dtQuote },
                {"nQuoteTypeMembership", nQuoteTypeMembership }
            };
            // This copy is sent with "POST" through Execute<int>.
            return this.Client.Execute<int>("PatientChargeDetail/CopyQuoteFromQuote", "POST", requestData);
        }

        /// <summary>
        /// The quote counterpart of InsertInvoiceProcedure. It is keyed by nPatientQuoteId and
        /// carries the three sales-package ids. It has no diagnosis code, related-diagnosis table,
        /// dates, bUpdateAsFixed, bCalculateInvoice or insurance-points flag, and it returns the
        /// route's int.
        /// </summary>
        public int InsertQuoteProcedure(int nPatientQuoteId, int nProcedureId, double dQuantity, double dExpNumHours,
           double dPriceEach, double dTotalPrice, double dTotalDiscount, double dTotalFee,
           bool bTax1, bool bTax2, string strManualDescription,
           int nSalesPackageId, int nSalesPackageDetailId, int nGroupedSalesPackageId,
           int nIncomeUserId, int nIncomeFacilityId, int nSellerUserId, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip,
           string strComputerName, string strComputerUserName)
        {
            // The amounts are forwarded as given here too, so the caller must supply consistent
            // quantity, price, discount and fee totals.
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientQuoteId", nPatientQuoteId },
                {"nProcedureId", nProcedureId },
                {"dQuantity", dQuantity },
                {"dExpNumHours", dExpNumHours },
                {"dPriceEach", dPriceEach },
                {"dTotalPrice", dTotalPrice },
                {"dTotalDiscount", dTotalDiscount },
                {"dTotalFee", dTotalFee },
                {"bTax1", bTax1 },
                {"bTax2", bTax2 },
                {"strManualDescription", strManualDescription },
                {"nSalesPackageId", nSalesPackageId },
                {"nSalesPackageDetailId", nSalesPackageDetailId },
                {"nGroupedSalesPackageId", nGroupedSalesPackageId },
                {"nIncomeUserId", nIncomeUserId },
                {"nIncomeFacilityId", nIncomeFacilityId },
                {"nSellerUserId", nSellerUserId },
                {"dtDiscounts", dtDiscounts },
                {"lstBillQuoteDiscountsToSkip", lstBillQuoteDiscountsToSkip },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            return this.Client.Execute<int>("PatientChargeDetail/InsertQuoteProcedure", "POST", requestData);
        }

        /// <summary>
        /// Updates a quote procedure line by its charge-detail id, adding bUpdateAsFixed and
        /// bFeesChanged to the insert's fields.
        /// </summary>
        public void UpdateQuoteProcedure(int nPatientChargeDetailId, int nProcedureId, double dQuantity, double dExpNumHours,
            double dPriceEach, double dTotalPrice, double dTotalDiscount, double dTotalFee,
            bool bTax1, bool bTax2, string strManualDescription,
           int nSalesPackageId, int nSalesPackageDetailId, int nGroupedSalesPackageId,
           int nIncomeUserId, int nIncomeFacilityId, int nSellerUserId,
            bool bUpdateAsFixed, bool bFeesChanged, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip,
            string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientChargeDetailId", nPatientChargeDetailId },
                {"nProcedureId", nProcedureId },
                {"dQuantity", dQuantity },
                {"dExpNumHours", dExpNumHours },
                {"dPriceEach", dPriceEach },
                {"dTotalPrice", dTotalPrice },
                {"dTotalDiscount", dTotalDiscount },
                {"dTotalFee", dTotalFee },
                {"bTax1", bTax1 },
                {"bTax2", bTax2 },
                {"strManualDescription", strManualDescription },
                {"nSalesPackageId", nSalesPackageId },
                {"nSalesPackageDetailId", nSalesPackageDetailId },
                {"nGroupedSalesPackageId", nGroupedSalesPackageId },
                {"nIncomeUserId", nIncomeUserId },
                {"nIncomeFacilityId", nIncomeFacilityId },
                {"nSellerUserId", nSellerUserId },
                {"bUpdateAsFixed", bUpdateAsFixed },
                {"bFeesChanged", bFeesChanged },
                {"dtDiscounts", dtDiscounts },
                {"lstBillQuoteDiscountsToSkip", lstBillQuoteDiscountsToSkip },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            // Sends "POST" even though it is an update. The invoice-side update methods and
            // UpdateQuoteCostsById use "PUT", and the verb string is part of what Client receives.
            this.Client.Execute("PatientChargeDetail/UpdateQuoteProcedure", "POST", requestData);
        }

        /// <summary>
        /// The quote counterpart of InsertInvoiceProduct. It adds the sales-package ids and drops
        /// the consignment fields, dates, bCalculateInvoice and the points flag. The route's int is
        /// returned.
        /// </summary>
        public int InsertQuoteProduct(int nPatientQuoteId, int nProductId, double dQuantity, double dPriceEach, double dCost,
           double dTotalPrice, double dTotalDiscount, double dTotalFee,
           bool bTax1, bool bTax2, string strManualDescription,
           int nSalesPackageId, int nSalesPackageDetailId, int nGroupedSalesPackageId,
           int nIncomeUserId, int nIncomeFacilityId, int nSellerUserId, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip,
           string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientQuoteId", nPatientQuoteId },
                {"nProductId", nProductId },
                {"dQuantity", dQuantity },
                {"dPriceEach", dPriceEach },
                {"dCost", dCost },
                {"dTotalPrice", dTotalPrice },
                {"dTotalDiscount", dTotalDiscount },
                {"dTotalFee", dTotalFee },
                {"bTax1", bTax1 },
                {"bTax2", bTax2 },
                {"strManualDescription", strManualDescription },
                {"nSalesPackageId", nSalesPackageId },
                {"nSalesPackageDetailId", nSalesPackageDetailId },
                {"nGroupedSalesPackageId", nGroupedSalesPackageId },
                {"nIncomeUserId", nIncomeUserId },
                {"nIncomeFacilityId", nIncomeFacilityId },
                {"nSellerUserId", nSellerUserId },
                {"dtDiscounts", dtDiscounts },
                {"lstBillQuoteDiscountsToSkip", lstBillQuoteDiscountsToSkip },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            return this.Client.Execute<int>("PatientChargeDetail/InsertQuoteProduct", "POST", requestData);
        }

        /// <summary>
        /// Updates a quote product line by its charge-detail id. Its keys are the insert's keys
        /// with nPatientChargeDetailId in place of nPatientQuoteId.
        /// </summary>
        public void UpdateQuoteProduct(int nPatientChargeDetailId, int nProductId, double dQuantity, double dPriceEach,
            double dCost, double dTotalPrice, double dTotalDiscount, double dTotalFee,
            bool bTax1, bool bTax2, string strManualDescription,
            int nSalesPackageId, int nSalesPackageDetailId, int nGroupedSalesPackageId,
            int nIncomeUserId, int nIncomeFacilityId, int nSellerUserId, DataTable dtDiscounts,
            List<int> lstBillQuoteDiscountsToSkip, string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientChargeDetailId", nPatientChargeDetailId },
                {"nProductId", nProductId },
                {"dQuantity", dQuantity },
                {"dPriceEach", dPriceEach },
                {"dCost", dCost },
                {"dTotalPrice", dTotalPrice },
                {"dTotalDiscount", dTotalDiscount },
                {"dTotalFee", dTotalFee },
                {"bTax1", bTax1 },
                {"bTax2", bTax2 },
                {"strManualDescription", strManualDescription },
                {"nSalesPackageId", nSalesPackageId },
                {"nSalesPackageDetailId", nSalesPackageDetailId },
                {"nGroupedSalesPackageId", nGroupedSalesPackageId },
                {"nIncomeUserId", nIncomeUserId },
                {"nIncomeFacilityId", nIncomeFacilityId },
                {"nSellerUserId", nSellerUserId },
                {"dtDiscounts", dtDiscounts },
                {"lstBillQuoteDiscountsToSkip", lstBillQuoteDiscountsToSkip },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            // Also sent with "POST", matching UpdateQuoteProcedure rather than the "PUT" used by
            // UpdateQuoteCostsById.
            this.Client.Execute("PatientChargeDetail/UpdateQuoteProduct", "POST", requestData);
        }

        /// <summary>
        /// Adds a charge-type cost line to a quote or bill, chosen by the id-and-flag pair.
        /// InsertInvoiceCostByChargeType takes a single bill id and sends start and end dates,
        /// which this method has no parameters for.
        /// </summary>
        public int InsertCostQuoteItem(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType, double dTotalPrice,
           double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip,
           string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientBillQuoteId", nPatientBillQuoteId },
                {"nBillQuoteFlag", nBillQuoteFlag },
                {"nChargeType", nChargeType },
                {"dTotalPrice", dTotalPrice },
                {"dTotalDiscount", dTotalDiscount },
                {"dTotalFee", dTotalFee },
                {"bTax1", bTax1 },
                {"bTax2", bTax2 },
                {"dtDiscounts", dtDiscounts },
                {"lstBillQuoteDiscountsToSkip", lstBillQuoteDiscountsToSkip },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            return this.Client.Execute<int>("PatientChargeDetail/InsertCostQuoteItem", "POST", requestData);
        }
        /// <summary>
        /// Reads the quote-or-bill items as a DataSet, scoped by the same id-and-flag pair as the
        /// other quote reads.
        /// </summary>
        public DataSet GetQuoteItemsForSalesPackages(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientBillQuoteId", nPatientBillQuoteId },
                {"nBillQuoteFlag", nBillQuoteFlag }
            };
            return this.Client.GetDataSet("PatientChargeDetail/GetQuoteItemsForSalesPackages", "GET", requestData);
        }

        /// <summary>
        /// Rewrites the amounts, tax flags and discounts of one quote cost line, keyed by its
        /// charge-detail id. It sends "PUT", unlike the quote procedure and product updates, which
        /// send "POST".
        /// </summary>
        public void UpdateQuoteCostsById(int nPatientChargeDetailId, double dTotalPrice,
            double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip,
            string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientChargeDetailId", nPatientChargeDetailId },
                {"dTotalPrice", dTotalPrice },
                {"dTotalDiscount", dTotalDiscount },
                {"dTotalFee", dTotalFee },
                {"bTax1", bTax1 },
                {"bTax2", bTax2 },
                {"dtDiscounts", dtDiscounts },
                {"lstBillQuoteDiscountsToSkip", lstBillQuoteDiscountsToSkip },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            this.Client.Execute("PatientChargeDetail/UpdateQuoteCostsById", "PUT", requestData);
        }

        /// <summary>
        /// Reads payment details scoped by a quote-or-bill id, its flag and a payment id.
        /// </summary>
        public DataSet GetPaymentDetailsForListView(int nPatientBillQuoteId, int nBillQuoteFlag, int nPatientBillPaymentId)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientBillQuoteId", nPatientBillQuoteId },
                {"nBillQuoteFlag", nBillQuoteFlag },
                {"nPatientBillPaymentId", nPatientBillPaymentId }
            };
            return this.Client.GetDataSet("PatientChargeDetail/GetPaymentDetailsForListView", "GET", requestData);
        }

        /// <summary>
        /// Builds the same three-key payload as GetPaymentDetailsForListView but targets a separate
        /// route, so the two differ only in the DataSet the server returns.
        /// </summary>
        public DataSet GetPaymentDetails2ForListView(int nPatientBillQuoteId, int nBillQuoteFlag, int nPatientBillPaymentId)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientBillQuoteId", nPatientBillQuoteId },
                {"nBillQuoteFlag", nBillQuoteFlag },
                {"nPatientBillPaymentId", nPatientBillPaymentId }
            };
            return this.Client.GetDataSet("PatientChargeDetail/GetPaymentDetails2ForListView", "GET", requestData);
        }
        /// <summary>
        /// Returns the List&lt;int&gt; of diagnosis codes that the route yields for the id-and-flag
        /// pair. Whatever Client returns is passed straight back.
        /// </summary>
        public List<int> GetDiagCodesByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientBillQuoteId", nPatientBillQuoteId },
                {"nBillQuoteFlag", nBillQuoteFlag }
            };
            return this.Client.Execute<List<int>>("PatientChargeDetail/GetDiagCodesByPatientBillQuoteId", "GET", requestData);
        }

        /// <summary>
        /// Trades an existing invoice line under a membership plan. It sends
        /// nPatientMembershipPlanId and nPatientChargeDetailIdTraded plus the same procedure fields
        /// as InsertInvoiceProcedure, without bCalculateInvoice. It uses "PUT" yet returns an int
        /// through Execute&lt;int&gt;, so the caller gets a value back from this update-verb call.
        /// </summary>
        public int TradeInvoiceProcedure(int nPatientMembershipPlanId, int nPatientChargeDetailIdTraded,
          int nPatientBillId, int nProcedureId,
          double dQuantity, double dExpNumHours,
          double dPriceEach, double dTotalPrice, double dTotalDiscount, double dTotalFee,
          bool bTax1, bool bTax2, int nDiagCode, int nIncomeUserId, int nIncomeFacilityId,
          DateTime dtStart, DateTime dtEnd, int nSellerUserId, string strManualDescription, bool bUpdateAsFixed,
          DataTable dtNewRelatedDiagnosis, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, bool bAwardPointsForInsuranceInvoices,
          string strComputerName, string strComputerUserName)
        {
            // Both the traded line's id and the target bill id are sent, so the route receives
            // both the line being traded and the invoice it belongs to.
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientMembershipPlanId", nPatientMembershipPlanId },
                {"nPatientChargeDetailIdTraded", nPatientChargeDetailIdTraded },
                {"nPatientBillId", nPatientBillId},
                {"nProcedureId",nProcedureId },
                {"dQuantity", dQuantity },
                {"dExpNumHours", dExpNumHours },
                {"dPriceEach", dPriceEach },
                {"dTotalPrice", dTotalPrice },
                {"dTotalDiscount", dTotalDiscount },
                {"dTotalFee", dTotalFee },
                {"bTax1", bTax1 },
                {"bTax2", bTax2 },
                {"nDiagCode", nDiagCode },
                {"nIncomeUserId", nIncomeUserId },
                {"nIncomeFacilityId", nIncomeFacilityId },
                {"dtStart", dtStart },
                {"dtEnd", dtEnd },
                {"nSellerUserId", nSellerUserId },
                {"strManualDescription", strManualDescription },
                {"bUpdateAsFixed", bUpdateAsFixed },
                {"dtNewRelatedDiagnosis", dtNewRelatedDiagnosis },
                {"dtDiscounts", dtDiscounts },
                {"lstBillQuoteDiscountsToSkip", lstBillQuoteDiscountsToSkip },
                {"bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            return this.Client.Execute<int>("PatientChargeDetail/TradeInvoiceProcedure", "PUT", requestData);
        }
        /// <summary>
        /// The product version of TradeInvoiceProcedure. It carries the membership plan id, the
        /// traded line id and the product fields of InsertInvoiceProduct, including the consignment
        /// list, without bCalculateInvoice. It sends "PUT" and returns the route's int.
        /// </summary>
        public int TradeInvoiceProduct(int nPatientMembershipPlanId, int nPatientChargeDetailIdTraded,
          int nPatientBillId, int nProductId,
          double dQuantity, double dPriceEach, double dCost,
          double dTotalPrice, double dTotalDiscount, double dTotalFee,
          bool bTax1, bool bTax2, int nIncomeUserId, int nIncomeFacilityId,
          DateTime dtStart, DateTime dtEnd, int nSellerUserId, string strManualDescription, bool bIsConsignment,
          List<int> lstInventoryByConsignmentIds, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, bool bAwardPointsForInsuranceInvoices,
          string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"nPatientMembershipPlanId", nPatientMembershipPlanId },
                {"nPatientChargeDetailIdTraded", nPatientChargeDetailIdTraded },
                {"nPatientBillId", nPatientBillId },
                {"nProductId", nProductId },
                {"dQuantity", dQuantity },
                {"dPriceEach", dPriceEach },
                {"dCost", dCost },
                {"dTotalPrice", dTotalPrice },
                {"dTotalDiscount", dTotalDiscount },
                {"dTotalFee", dTotalFee },
                {"bTax1", bTax1 },
                {"bTax2", bTax2 },
                {"nIncomeUserId", nIncomeUserId },
                {"nIncomeFacilityId", nIncomeFacilityId },
                {"dtStart", dtStart },
                {"dtEnd", dtEnd },
                {"nSellerUserId", nSellerUserId },
                {"strManualDescription", strManualDescription },
                {"bIsConsignment", bIsConsignment },
                {"lstInventoryByConsignmentIds", lstInventoryByConsignmentIds },
                {"dtDiscounts", dtDiscounts },
                {"lstBillQuoteDiscountsToSkip", lstBillQuoteDiscountsToSkip },
                {"bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            return this.Client.Execute<int>("PatientChargeDetail/TradeInvoiceProduct", "PUT", requestData);
        }
        /// <summary>
        /// Forfeits one charge-detail line on a given date, with bUserEntry forwarded. Every key in
        /// this dictionary starts with "?", unlike the methods above. The route must therefore look
        /// these entries up with the "?" prefix, and dropping or adding the prefix changes the
        /// request.
        /// </summary>
        public void ForfeitById(int nPatientChargeDetailId, bool bUserEntry, DateTime dtDate, bool bAwardPointsForInsuranceInvoices,
                                string strComputerName, string strComputerUserName)
        {
            // The leading "?" is part of each key string itself, not something added by this
            // method.
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"?nPatientChargeDetailId", nPatientChargeDetailId },
                {"?bUserEntry", bUserEntry },
                {"?dtDate", dtDate },
                {"?bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                {"?strComputerName", strComputerName },
                {"?strComputerUserName", strComputerUserName }
            };
            this.Client.Execute("PatientChargeDetail/ForfeitById", "PUT", requestData);
        }
        /// <summary>
        /// The reverse of ForfeitById. Its keys carry the same "?" prefix, and it sends only the
        /// line id, the points flag and the audit strings, with no date or bUserEntry.
        /// </summary>
        public void UndoForfeitById(int nPatientChargeDetailId, bool bAwardPointsForInsuranceInvoices,
                                string strComputerName, string strComputerUserName)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"?nPatientChargeDetailId", nPatientChargeDetailId },
                {"?bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                {"?strComputerName", strComputerName },
                {"?strComputerUserName", strComputerUserName }
            };
            this.Client.Execute("PatientChargeDetail/UndoForfeitById", "PUT", requestData);
        }
        /// <summary>
        /// Sets the provider on one line, using the "?"-prefixed keys like the forfeit methods. The
        /// method name and route segment begin in lowercase, and the route string must keep that
        /// spelling. No computer or user strings are sent, and the trailing comma in the
        /// initializer is legal C#.
        /// </summary>
        public void updateIncomeUserById(int nPatientChargeDetailId, int nProviderId)
        {
            Dictionary<string, object> requestData = new Dictionary<string, object>
            {
                {"?nPatientChargeDetailId", nPatientChargeDetailId },
                {"?nProviderId", nProviderId },
            };
            // Sends "PUT" with only two entries and reads no value back.
            this.Client.Execute("PatientChargeDetail/updateIncomeUserById", "PUT", requestData);
        }
    }
}
