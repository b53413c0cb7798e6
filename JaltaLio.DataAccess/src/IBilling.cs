/*
 * Declares the billing service contract. Every call that does not take a single request object
 * takes the practice membership user name first, and most also take the acting user. It spans
 * locations, patients, invoice lifecycle, catalog items, line items, discounts, payments, refunds,
 * gratuity, receipts, quotes, prepaid items and wallet. Calls that change invoice lines return a
 * BillingInvoiceItemsTotalsResponse rather than nothing. Numbered variants such as AddInvoice2 or
 * GetItems3 sit beside the older signature and either add parameters or move them into one request
 * object.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
	public interface IBilling : IDataAccessObject
	{
		BillingLocationsResponse GetLocations(string practiceMembershipUserName);
		/// <summary>
		/// The page and limit arguments are named for the other-patients portion of the result,
		/// which includeAllOtherPatients requests alongside the date, location and text filter.
		/// </summary>
		BillingPatientsResponse GetPatients(string practiceMembershipUserName, DateTime appointmentDate, int appointmentLocationId, bool showAll, string searchPatientFilter, bool includeAllOtherPatients, int allOtherPatientsPage, int allOtherPatientsLimit);
		BillingPatientResponse GetPatient(string practiceMembershipUserName, DateTime appointmentDate, int appointmentLocationId, bool showAll, int patientId);
		BillingPatientCardOnFileResponse GetPatientCardOnFile(string practiceMembershipUserName, string user, int patientId);
		/// <summary>
		/// Card number, expiration, cvv, name on card and postal code are all passed as strings.
		/// The get, set and remove card-on-file calls share one response type.
		/// </summary>
		BillingPatientCardOnFileResponse SetPatientCardOnFile(string practiceMembershipUserName, string user, int patientId, string cardType, string cardNumber, string expiration, string cvv, string nameOnCard, string postalCode, string email);
		BillingPatientCardOnFileResponse RemovePatientCardOnFile(string practiceMembershipUserName, string user, int patientId);
		BillingPatientAppointmentsResponse GetPatientAppointments(string practiceMembershipUserName, DateTime appointmentDate, int patientId, bool showAll);
		BillingAddInvoiceResponse AddInvoice(string practiceMembershipUserName, string user, int patientId, DateTime invoiceDate, int locationId, string provider, bool setAsOpenedOnComputer, string computerName);
		/// <summary>
		/// Repeats AddInvoice's parameters and adds invoiceType, invoiceName and providerId with
		/// defaults of null, null and 0. A call that omits them compiles as if those values were
		/// passed.
		/// </summary>
		BillingAddInvoiceResponse AddInvoice2(string practiceMembershipUserName, string user, int patientId, DateTime invoiceDate, int locationId, string provider, bool setAsOpenedOnComputer, string computerName, string invoiceType = null, string invoiceName = null, int providerId = 0);
		BillingInvoiceItemsTotalsResponse GetInvoice(string practiceMembershipUserName, int id);
		BillingInvoiceItemsTotalsResponse EditInvoice(string practiceMembershipUserName, string user, int id, DateTime invoiceDate, string name, int providerId, int sellerUserId, string computerName, string computerUserName);
		/// <summary>
		/// Adds an optional invoiceType defaulting to null. EditInvoiceType below changes only the
		/// type and returns nothing.
		/// </summary>
		BillingInvoiceItemsTotalsResponse EditInvoice2(string practiceMembershipUserName, string user, int id, DateTime invoiceDate, string name, int providerId, int sellerUserId, string computerName, string computerUserName, string invoiceType = null);
		void EditInvoiceType(string practiceMembershipUserName, string user, int id, string invoiceType);
		/// <summary>
		/// Unlike the string invoiceType taken elsewhere, the new invoice type here is an int,
		/// passed with the list of item ids to copy.
		/// </summary>
		BillingInvoiceCopyResponse CopyInvoice(string practiceMembershipUserName, string user, int id, int newInvoiceType, List<int> itemsIdsToCopy);
		/// <summary>
		/// Lock, unlock, save-for-later and delete all take the computer name and computer user
		/// name beside the user. UnlockInvoice2 takes one request object instead.
		/// </summary>
		void LockInvoice(string practiceMembershipUserName, string user, int id, string computerName, string computerUserName);
		void UnlockInvoice(string practiceMembershipUserName, string user, int id, string computerName, string computerUserName);
		void UnlockInvoice2(BillingUnlockInvoiceRequest request);
		void UndoInvoiceItemsRedeemed(BillingUndoInvoiceItemsRedeemedRequest request);
		void SaveInvoiceForLater(string practiceMembershipUserName, string user, int id, string computerName, string computerUserName);
		void DeleteInvoice(string practiceMembershipUserName, string user, int id, string computerName, string computerUserName);
		void CloseInvoiceOnComputer(string practiceMembershipUserName, string user, int id, string computerName);
		void CloseAllOpenedInvoicesOnComputer(string practiceMembershipUserName, string user, string computerName);
		BillingInvoiceOpenedOnComputerResponse IsInvoiceOpenOnAnyComputer(string practiceMembershipUserName, string user, int invoiceId);
		/// <summary>
		/// Differs from the any-computer query only by its computerName argument, which the open
		/// and close calls around it also take.
		/// </summary>
		BillingInvoiceOpenedOnComputerResponse IsInvoiceOpenOnAnotherComputer(string practiceMembershipUserName, string user, int invoiceId, string computerName);
		void OpenInvoiceOnComputer(string practiceMembershipUserName, string user, int invoiceId, string computerName);

		BillingItemCategoriesResponse GetItemCategories(string practiceMembershipUserName);
		BillingItemsResponse GetItems(string practiceMembershipUserName, string nameFilter, string itemType, List<string> categories, int locationId, int providerId, int page, int limit);
		/// <summary>
		/// GetItems2 adds a nullable invoiceId. GetItems3 moves every filter into
		/// BillingGetItemsRequest, while the first two take page and limit directly.
		/// </summary>
		BillingItemsResponse GetItems2(string practiceMembershipUserName, string nameFilter, string itemType, List<string> categories, int locationId, int providerId, int page, int limit, int? invoiceId);
		BillingItemsResponse GetItems3(BillingGetItemsRequest request);
		BillingUsersResponse GetUsers(string practiceMembershipUserName);
		BillingProvidersResponse GetProviders(string practiceMembershipUserName);
		BillingInvoiceItemsTotalsResponse AddInvoiceProduct(string practiceMembershipUserName, string user, int invoiceId, int productId, DateTime startDate, DateTime? endDate, double quantity, double price, int? incomeUserId, int? incomeFacilityId, int? sellerUserId);
		/// <summary>
		/// Service lines take hoursEach beside quantity, which product lines lack. The nullable
		/// income user, income facility and seller ids may be passed as null.
		/// </summary>
		BillingInvoiceItemsTotalsResponse AddInvoiceService(string practiceMembershipUserName, string user, int invoiceId, int serviceId, DateTime startDate, DateTime? endDate, double quantity, double hoursEach, double price, int? incomeUserId, int? incomeFacilityId, int? sellerUserId);
		/// <summary>
		/// Package add and edit take a list of BillingInvoiceItemsPackage entries rather than a
		/// single quantity and price.
		/// </summary>
		BillingInvoiceItemsTotalsResponse AddInvoicePackage(string practiceMembershipUserName, string user, int invoiceId, int packageId, List<BillingInvoiceItemsPackage> itemsList);
		BillingInvoiceItemsTotalsResponse EditInvoicePackage(string practiceMembershipUserName, string user, int invoiceId, List<BillingInvoiceItemsPackage> itemsList);
		/// <summary>
		/// A fee edit takes only the dates and price, with no quantity or income assignments.
		/// </summary>
		BillingInvoiceItemsTotalsResponse EditInvoiceFee(string practiceMembershipUserName, string user, int invoiceId, int id, DateTime startDate, DateTime? endDate, double price);
		BillingInvoiceItemsTotalsResponse EditInvoiceProduct(string practiceMembershipUserName, string user, int invoiceId, int id, DateTime startDate, DateTime? endDate, double quantity, double price, int? incomeUserId, int? incomeFacilityId, int? sellerUserId);
		BillingInvoiceItemsTotalsResponse EditInvoiceProduct2(BillingEditInvoiceProductRequest request);
		BillingInvoiceItemsTotalsResponse EditInvoiceService(string practiceMembershipUserName, string user, int invoiceId, int id, DateTime startDate, DateTime? endDate, double quantity, double hoursEach, double price, int? incomeUserId, int? incomeFacilityId, int? sellerUserId);
		BillingInvoiceItemsTotalsResponse RemoveInvoiceItem(string practiceMembershipUserName, string user, int invoiceId, int id, string computerName, string computerUserName);
		BillingInvoiceItemsTotalsResponse AddInvoicePrepaidItem(BillingAddInvoicePrepaidItemRequest request);
		void RemoveInvoicePrepaidItem(BillingRemoveInvoicePrepaidItemRequest request);
		BillingInvoiceItemsTotalsResponse UpdateInvoicePrepaidItem(BillingUpdateInvoicePrepaidItemRequest request);
		BillingDiscountReasonsResponse GetDiscountReasons(string practiceMembershipUserName);
		/// <summary>
		/// One discount, described by discountType with a numeric value, a reason id and a note, is
		/// given with a list of item ids. The edit and remove calls then address one discount by
		/// item id and discount id.
		/// </summary>
		BillingInvoiceItemsTotalsResponse AddInvoiceItemsDiscounts(string practiceMembershipUserName, string user, int invoiceId, string discountType, double value, int discountReasonId, string note, List<int> ids);
		BillingInvoiceItemsTotalsResponse EditInvoiceItemDiscount(string practiceMembershipUserName, string user, int invoiceId, int itemId, int id, string discountType, double value, int discountReasonId, string note);
		BillingInvoiceItemsTotalsResponse RemoveInvoiceItemDiscount(string practiceMembershipUserName, string user, int invoiceId, int itemId, int id);
		BillingInvoiceItemsAvailableToRedeem GetInvoiceItemsToRedeem(string practiceMembershipUserName, string user, int invoiceId);
		BillingPaymentMethodsResponse GetPaymentMethods(string practiceMembershipUserName, string user, int invoiceId, int patientId);
		/// <summary>
		/// Takes amount and overPaymentAmount with an overPaymentAction. It also takes a
		/// transaction id of the same kind the card-in-hand status query below is keyed by.
		/// </summary>
		BillingAddInvoicePaymentResponse AddInvoicePayment(string practiceMembershipUserName, string user, int invoiceId, int patientId, string method, string subMethod, DateTime paymentDate, double amount, double overPaymentAmount, string overPaymentAction, string notes, string machineName, string computerName, string computerUserName, int payrixTransactionId);
		BillingPaymentResponse GetPayment(string practiceMembershipUserName, string user, int paymentId, bool includePaymentMethodsForEdit);
		/// <summary>
		/// Card-in-hand payment is a request naming a terminal and an amount, followed by status
		/// queries keyed by a transaction id.
		/// </summary>
		BillingPayrixCardInHandPaymentRequestResponse RequestPayrixCardInHandPayment(string practiceMembershipUserName, string user, int invoiceId, int patientId, string terminal, double amount);
		BillingPayrixCardInHandPaymentStatusResponse GetPayrixCardInHandPaymentStatus(string practiceMembershipUserName, string user, int payrixTransactionId);
		/// <summary>
		/// Unlike AddInvoicePayment, an edit takes no computer name, computer user name or
		/// transaction id.
		/// </summary>
		void EditPayment(string practiceMembershipUserName, string user, int paymentId, string method, string subMethod, DateTime paymentDate, double amount, double overPaymentAmount, string overPaymentAction, string notes, string machineName);
		BillingPaymentDataForRefundResponse GetPaymentDataForRefund(string practiceMembershipUserName, string user, int paymentId);
		/// <summary>
		/// Refunds name a payment id, a refund method id, an amount and a list of BillingRefundItem
		/// entries. The data read just above is fetched by the same payment id.
		/// </summary>
		void AddRefund(string practiceMembershipUserName, string user, int paymentId, DateTime refundDate, int refundMethodId, double amount, string notes, List<BillingRefundItem> items, string machineName, string computerName, string computerUserName);
		BillingPaymentsResponse GetInvoicePayments(string practiceMembershipUserName, string user, int invoiceId);
		/// <summary>
		/// Gratuity is split across providers by a list, and is assigned either per invoice with
		/// its patient or per patient bill id.
		/// </summary>
		void AssignInvoiceGratuity(string practiceMembershipUserName, string user, int invoiceId, int patientId, List<BillingProvidersGratuity> providersGratuity);
		void AssignPaymentGratuity(string practiceMembershipUserName, string user, int patientBillId, List<BillingProvidersGratuity> providersGratuity);
		BillingGetReceiptTokenResponse GetReceiptToken(string practiceMembershipUserName, string user, int invoiceId, int patientId);
		void SendReceiptByText(string practiceMembershipUserName, string user, int invoiceId, int patientId, string cellPhoneTo, bool addCellPhoneIntl, string subject, string message, string patientCommunicationText);
		/// <summary>
		/// Only patientId, page and limit are required. The type, search, date, facility and
		/// provider filters default to null, so omitted filters are passed as null.
		/// </summary>
		BillingPatientFinancialHistoryTransactionsResponse GetBillingPatientFinancialHistoryTransactions(string practiceMembershipUserName, string user, int patientId, int page, int limit, List<string> transactionTypes = null, string search = null, DateTime? startDate = null, DateTime? endDate = null, List<int> serviceFacilityId = null, List<int> providerId = null);
		BillingGetPatientFinancialHistoryTotalsResponse GetPatientFinancialHistoryTotals(string practiceMembershipUserName, string user, int patientId, int limitForRecentItemsPurchases);
		BillingGetInvoiceDetailsResponse GetInvoiceDetails(string practiceMembershipUserName, string user, int invoiceId);
		GetInvoiceGratuityByProviderResponse GetInvoiceGratuityByProvider(string practiceMembershipUserName, string user, int invoiceId);
		BillingGetQuoteDetailsResponse GetQuoteDetails(string practiceMembershipUserName, string user, int quoteId);
		/// <summary>
		/// Turns a quote id into an invoice response. GetQuoteDetails above reads the same quote id
		/// first if its contents are needed.
		/// </summary>
		BillingQuoteToInvoiceResponse ConvertQuoteToInvoice(string practiceMembershipUserName, string user, int quoteId);
		/// <summary>
		/// Removing a package takes both packageId and packageGroupId, plus the computer name and
		/// computer user name.
		/// </summary>
		BillingInvoiceItemsTotalsResponse RemoveInvoicePackage(string practiceMembershipUserName, string user, int invoiceId, int packageId, int packageGroupId, string computerName, string computerUserName);
		BillingPatientPrepaidItemsResponse GetPatientPrepaidItems(BillingGetPatientPrepaidItemsRequest request);
		BillingPackageItemsResponse GetPackageItems(string practiceMembershipUserName, string user, int packageId);
		void AddInvoiceItemsToWallet(BillingAddInvoiceItemsToWalletRequest request);
	}
}
