/*
 * Declares the data-access contract for patient charge detail rows, which are the line items of
 * invoices and quotes. It covers gift cards, procedures, products, charge-type costs, insurance
 * procedures, receiving, trades and forfeits, plus reads that return ADO.NET DataRow, DataSet or
 * DataTable results. Invoice-side writes end with bAwardPointsForInsuranceInvoices,
 * strComputerName and strComputerUserName. Quote-side writes end with only the computer name and
 * user, so one implementation serves both flows with slightly different tails. Tracing attributes
 * name a parameter by string, and the compiler does not tie that string to the parameter, so
 * renaming a parameter means updating the attribute text too.
 */
using JaltaLio.Tracing;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Extends IDataAccessObject, so implementations are handed out wherever that base contract is
    /// expected. Methods keyed by nPatientBillQuoteId always take nBillQuoteFlag alongside it,
    /// because that one id is read together with the flag.
    /// </summary>
    public interface IPatientChargeDetail : IDataAccessObject
    {
        /// <summary>
        /// The replace attribute traces nPatientBillId, the invoice the gift card is added to.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientBillQuoteId, "nPatientBillId")]
        void InsertGiftCard(int nPatientBillId, DateTime dtDate, string strGiftCardId, double dGiftCardAmount, int nGiftCardPatientIdFor, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        /// <summary>
        /// Unlike InsertGiftCard, this method takes bCalculateInvoice, so the caller chooses
        /// whether the update is followed by invoice calculation.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientChargeDetailId, "nPatientChargeDetailId")]
        void UpdateGiftCard(int nPatientChargeDetailId, string strGiftCardId, double dTotalPrice, int nPatientIdFor, bool bCalculateInvoice, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        [TracingParameterReplace(TracingParameter.CurrentPatientBillQuoteId, "nPatientBillId")]
        void DeleteInvoiceItems(List<int> lstPatientChargeDetails, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        /// <summary>
        /// Identifies the sales package by both nSalesPackageId and nGroupedSalesPackageId.
        /// bExcludeTradedItems lets the caller keep traded items out of the deletion.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientBillQuoteId, "nPatientBillId")]
        void DeleteInvoiceSalesPackage(int nPatientBillId, int nSalesPackageId, int nGroupedSalesPackageId, bool bExcludeTradedItems, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        DataRow GetById(int nPatientChargeDetailId);

        /// <summary>
        /// Returns a single int diagnosis code for one detail row. GetDiagCodesByPatientBillQuoteId
        /// returns the codes for a whole bill or quote.
        /// </summary>
        int GetDiagCodeById(int nPatientChargeDetailId);

        DataRow GetPromotionalDiscountsFieldsById(int nPatientChargeDetailId);
        
        /// <summary>
        /// Works for either a bill or a quote, selected by nBillQuoteFlag.
        /// </summary>
        DataSet GetModifiersByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag);

        /// <summary>
        /// Records a received date, a quantity and a provider against one detail row. The quantity
        /// is a double, so fractional amounts can be passed.
        /// </summary>
        void PartialReceive(int nPatientChargeDetailId, DateTime dtReceivedDate, double dReceivedQuantity, int nProviderId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        /// <summary>
        /// Takes the same arguments as PartialReceive plus a leading nNewPatientBillId, so the
        /// caller must already have that second bill's id before calling.
        /// </summary>
        void ReceiveQuantityExceeded(int nNewPatientBillId, int nPatientChargeDetailId, DateTime dtReceivedDate, double dReceivedQuantity, int nProviderId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        /// <summary>
        /// Accepts its ids as a DataTable, whereas ClearReceivedByIds takes two plain int lists:
        /// one of grouped sales packages and one of charge details.
        /// </summary>
        void UpdateReceivedByIds(DataTable dtIds, DateTime dtReceivedDate, int nPatientBillId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        void ClearReceivedByIds(List<int> lstGroupedSalesPackagesIds, List<int> lstPatientChargeDetailIds, int nPatientBillId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        /// <summary>
        /// Traces CurrentPatientBillId rather than the CurrentPatientBillQuoteId used by the other
        /// invoice inserts. Procedures and diagnoses arrive as two DataTables applied over one
        /// start/end date range.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientBillId, "nPatientBillId")]
        void InsertInsuranceInvoiceProceduresAndDiagnoses(int nPatientBillId, DataTable dtProcedures, DataTable dtDiagnoses, DateTime dtStartDate, DateTime dtEndDate, bool bApplyInvoiceUnearnedIncomeToProcedures, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        /// <summary>
        /// Carries the same procedure fields as IPatientChargeProcedures.Update: code, description,
        /// four modifiers, diagnosis code, units, price and short description. It adds start/end
        /// dates and a diagnoses table.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientChargeDetailId, "nPatientChargeDetailId")]
        void UpdateInsuranceInvoiceProcedure(int nPatientChargeDetailId, string strProcCode, string strDescription, string strModifier1, string strModifier2, string strModifier3, string strModifier4, int nDiagCode, double dUnits, double dPrice, DateTime dtStart, DateTime dtEnd, string strShortDescription, DataTable dtDiagnoses, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        /// <summary>
        /// Returns a list of ints rather than a bool, so callers test for an empty list. The single
        /// nProcedureProductId is read together with nChargeTypeId.
        /// </summary>
        List<int> IsItemAlreadyPaidAndNotReceivedOnAnotherInvoice(int nChargeTypeId, int nProcedureProductId, int nPatientBillId);

        /// <summary>
        /// Returns the new row's id as an int and is marked TracingParameterSet for
        /// CurrentPatientChargeDetailId, which InsertInvoiceProduct is not. bCalculateInvoice lets
        /// batch callers defer invoice calculation.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentPatientChargeDetailId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientBillQuoteId, "nPatientBillId")]
        int InsertInvoiceProcedure(int nPatientBillId, int nProcedureId, double dQuantity, double dExpNumHours, double dPriceEach, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, int nDiagCode, int nIncomeUserId, int nIncomeFacilityId, DateTime dtStart, DateTime dtEnd, int nSellerUserId, string strManualDescription, bool bUpdateAsFixed, DataTable dtNewRelatedDiagnosis, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, bool bCalculateInvoice, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        /// <summary>
        /// Adds the three sales package ids and bFeesChanged to the insert's arguments and drops
        /// bCalculateInvoice. nSellerUserId comes before the dates here, but after them in
        /// InsertInvoiceProcedure.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientChargeDetailId, "nPatientChargeDetailId")]
        void UpdateInvoiceProcedure(int nPatientChargeDetailId, int nProcedureId, double dQuantity, double dExpNumHours, double dPriceEach, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, int nDiagCode, int nIncomeUserId, int nIncomeFacilityId, int nSellerUserId, DateTime dtStart, DateTime dtEnd, string strManualDescription, int nSalesPackageId, int nSalesPackageDetailId, int nGroupedSalesPackageId, bool bUpdateAsFixed, bool bFeesChanged, DataTable dtNewRelatedDiagnosis, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        /// <summary>
        /// Returns a DataRow rather than a bool. nCurrentPatientChargeDetailId identifies an
        /// existing line, and both a facility and a default facility are passed for the check.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientBillQuoteId, "nPatientBillId")]
        DataRow CanProductBeAddedToInvoice(int nProductId, int nPatientBillId, int nFacilityId, int nDefaultFacilityId, double dQuantity, int nCurrentPatientChargeDetailId);

        /// <summary>
        /// Consignment stock is passed as bIsConsignment plus a list of inventory-by-consignment
        /// ids, while the update method takes a single nInventoryByConsignmentId.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientBillQuoteId, "nPatientBillId")]
        int InsertInvoiceProduct(int nPatientBillId, int nProductId, double dQuantity, double dPriceEach, double dCost, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, int nIncomeUserId, int nIncomeFacilityId, DateTime dtStart, DateTime dtEnd, int nSellerUserId, string strManualDescription, bool bIsConsignment, List<int> lstInventoryByConsignmentIds, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, bool bCalculateInvoice, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        [TracingParameterReplace(TracingParameter.CurrentPatientChargeDetailId, "nPatientChargeDetailId")]
        void UpdateInvoiceProduct(int nPatientChargeDetailId, int nProductId, double dQuantity, double dPriceEach, double dCost, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, int nIncomeUserId, int nIncomeFacilityId, int nSellerUserId, DateTime dtStart, DateTime dtEnd, string strManualDescription,
            int nSalesPackageId, int nSalesPackageDetailId, int nGroupedSalesPackageId, int nInventoryByConsignmentId, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        /// <summary>
        /// The attribute names "nPatientBill", matching this method's parameter, not the
        /// "nPatientBillId" spelling used by its sibling methods. Unlike InsertCostQuoteItem it
        /// takes no flag, because it only targets invoices.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentPatientChargeDetailId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientBillQuoteId, "nPatientBill")]
        int InsertInvoiceCostByChargeType(int nPatientBill, int nChargeType, double dTotalPrice, double dTotalDiscount, double dTotalFee,
            bool bTax1, bool bTax2, DateTime dtStart, DateTime dtEnd, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        /// <summary>
        /// Despite the plural wording it answers one yes/no question for a single bill or quote
        /// chosen by id and flag.
        /// </summary>
        bool InsuranceInvoicesHasProcedures(int nPatientBillQuoteId, int nBillQuoteFlag);

        DataSet GetInvoiceItemsByPatientBillId(int nPatientBillId);

        /// <summary>
        /// Updates only dates, totals, taxes and discounts of an existing line.
        /// UpdateQuoteCostsById is its quote-side counterpart and takes no dates.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientChargeDetailId, "nPatientChargeDetailId")]
        void UpdateForInvoice(int nPatientChargeDetailId, DateTime dtStartDate, DateTime dtEndDate, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        /// <summary>
        /// bCalculateQuote is the quote-side equivalent of bCalculateInvoice.
        /// bDeletePatientDiscountsSkipped decides what happens to skip entries for the deleted
        /// lines.
        /// </summary>
        void DeleteQuoteItemsByIds(List<int> nPatientChargeDetailIds, bool bDeletePatientDiscountsSkipped, bool bCalculateQuote, string strComputerName, string strComputerUserName);

        void DeleteQuoteSalesPackage(int nPatientQuoteId, int nSalesPackageId, int nGroupedSalesPackageId, string strComputerName, string strComputerUserName);

        /// <summary>
        /// The source is named by id plus nBillQuoteFlag, and the int result is the id of the copy.
        /// This method takes no computer name or user.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientBillQuoteId, "nPatientBillQuoteId")]
        int CopyQuoteFromQuote(int nPatientBillQuoteId, int nBillQuoteFlag, string strQuoteName, DateTime dtQuote, int nQuoteTypeMembership);

        /// <summary>
        /// Unlike InsertInvoiceProcedure, the quote insert takes the sales package ids directly and
        /// has no dates or diagnosis code.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientBillQuoteId, "nPatientQuoteId")]
        int InsertQuoteProcedure(int nPatientQuoteId, int nProcedureId, double dQuantity, double dExpNumHours, double dPriceEach, double dTotalPrice,
            double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, string strManualDescription,
            int nSalesPackageId, int nSalesPackageDetailId, int nGroupedSalesPackageId, int nIncomeUserId,
            int nIncomeFacilityId, int nSellerUserId, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, string strComputerName, string strComputerUserName);

        [TracingParameterReplace(TracingParameter.CurrentPatientChargeDetailId, "nPatientChargeDetailId")]
        void UpdateQuoteProcedure(int nPatientChargeDetailId, int nProcedureId, double dQuantity, double dExpNumHours, double dPriceEach, double dTotalPrice, double dTotalDiscount, double dTotalFee,
            bool bTax1, bool bTax2, string strManualDescription, int nSalesPackageId, int nSalesPackageDetailId, int nGroupedSalesPackageId,
             int nIncomeUserId, int nIncomeFacilityId, int nSellerUserId, bool bUpdateAsFixed, bool bFeesChanged, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, string strComputerName, string strComputerUserName);

        [TracingParameterReplace(TracingParameter.CurrentPatientBillQuoteId, "nPatientQuoteId")]
        int InsertQuoteProduct(int nPatientQuoteId, int nProductId, double dQuantity, double dPriceEach, double dCost, double dTotalPrice, double dTotalDiscount, double dTotalFee,
            bool bTax1, bool bTax2, string strManualDescription, int nSalesPackageId, int nSalesPackageDetailId, int nGroupedSalesPackageId,
            int nIncomeUserId, int nIncomeFacilityId, int nSellerUserId, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, string strComputerName, string strComputerUserName);

        [TracingParameterReplace(TracingParameter.CurrentPatientChargeDetailId, "nPatientChargeDetailId")]
        void UpdateQuoteProduct(int nPatientChargeDetailId, int nProductId, double dQuantity, double dPriceEach, double dCost, double dTotalPrice, double dTotalDiscount, double dTotalFee,
            bool bTax1, bool bTax2, string strManualDescription, int nSalesPackageId, int nSalesPackageDetailId, int nGroupedSalesPackageId,
            int nIncomeUserId, int nIncomeFacilityId, int nSellerUserId, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, string strComputerName, string strComputerUserName);

        /// <summary>
        /// Takes nBillQuoteFlag and is marked TracingParameterSet for CurrentPatientChargeDetailId.
        /// Its int return is the new row's id.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentPatientChargeDetailId)]
        [TracingParameterReplace(TracingParameter.CurrentPatientBillQuoteId, "nPatientBillQuoteId")]
        int InsertCostQuoteItem(int nPatientBillQuoteId, int nBillQuoteFlag, int nChargeType,
            double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, string strComputerName, string strComputerUserName);

        DataSet GetQuoteItemsForSalesPackages(int nPatientBillQuoteId, int nBillQuoteFlag);

        [TracingParameterReplace(TracingParameter.CurrentPatientChargeDetailId, "nPatientChargeDetailId")]
        void UpdateQuoteCostsById(int nPatientChargeDetailId, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, string strComputerName, string strComputerUserName);

        /// <summary>
        /// Has the same signature as GetPaymentDetails2ForListView, so the only way to choose
        /// between them is the method name.
        /// </summary>
        DataSet GetPaymentDetailsForListView(int nPatientBillQuoteId, int nBillQuoteFlag, int nPatientBillPaymentId);

        DataSet GetPaymentDetails2ForListView(int nPatientBillQuoteId, int nBillQuoteFlag, int nPatientBillPaymentId);

        List<int> GetDiagCodesByPatientBillQuoteId(int nPatientBillQuoteId, int nBillQuoteFlag);

        /// <summary>
        /// Takes InsertInvoiceProcedure's arguments, prefixed by nPatientMembershipPlanId and
        /// nPatientChargeDetailIdTraded and without bCalculateInvoice. Tracing is keyed to the
        /// traded line instead of the bill.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientChargeDetailIdTraded, "nPatientChargeDetailIdTraded")]
        int TradeInvoiceProcedure(int nPatientMembershipPlanId, int nPatientChargeDetailIdTraded, int nPatientBillId, int nProcedureId, double dQuantity, double dExpNumHours, double dPriceEach, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, int nDiagCode, int nIncomeUserId, int nIncomeFacilityId, DateTime dtStart, DateTime dtEnd, int nSellerUserId, string strManualDescription, bool bUpdateAsFixed, DataTable dtNewRelatedDiagnosis, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        /// <summary>
        /// Follows the same pattern as TradeInvoiceProcedure applied to InsertInvoiceProduct's
        /// arguments, keeping the consignment flag and id list.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientChargeDetailIdTraded, "nPatientChargeDetailIdTraded")]
        int TradeInvoiceProduct(int nPatientMembershipPlanId, int nPatientChargeDetailIdTraded, int nPatientBillId, int nProductId, double dQuantity, double dPriceEach, double dCost, double dTotalPrice, double dTotalDiscount, double dTotalFee, bool bTax1, bool bTax2, int nIncomeUserId, int nIncomeFacilityId, DateTime dtStart, DateTime dtEnd, int nSellerUserId, string strManualDescription, bool bIsConsignment, List<int> lstInventoryByConsignmentIds, DataTable dtDiscounts, List<int> lstBillQuoteDiscountsToSkip, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        /// <summary>
        /// bUserEntry and dtDate record how and when the line was forfeited. UndoForfeitById takes
        /// no date.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentPatientChargeDetailId, "nPatientChargeDetailId")]
        void ForfeitById(int nPatientChargeDetailId, bool bUserEntry, DateTime dtDate, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        [TracingParameterReplace(TracingParameter.CurrentPatientChargeDetailId, "nPatientChargeDetailId")]
        void UndoForfeitById(int nPatientChargeDetailId, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName);

        /// <summary>
        /// Unlike the other updates it carries no tracing attribute and no computer name or user
        /// arguments.
        /// </summary>
        void updateIncomeUserById(int nPatientChargeDetailId, int nProviderId);
    }
}
