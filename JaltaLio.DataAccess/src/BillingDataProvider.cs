/*
 * Data-transfer types for a billing module: request objects that carry the requesting user,
 * membership user name and computer identity; response wrappers whose constructors pre-create
 * nested objects and lists; and row types for patients, invoices, items, payments and financial
 * history. Most response constructors fill collections with empty lists, so consumers can iterate
 * them without null checks unless a caller later assigns null. BillingInvoiceTypes holds the
 * string keys for invoice types and maps each one to a number and a display label. Two types
 * compute values on read: BillingInvoiceTotals derives Subtotal and Total from stored totals, and
 * GroupedSalePackageInformationDto aggregates a sequence of invoice items.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    /// <summary>
    /// The constructor creates Patient but leaves Appointment null, so code reading Appointment
    /// must handle null until a caller assigns one.
    /// </summary>
    public class BillingPatientResponse
    {
        public BillingPatient Patient { get; set; }
        public BillingAppointment Appointment { get; set; }

        public BillingPatientResponse()
        {
            Patient = new BillingPatient();
        }
    }

    /// <summary>
    /// The constructor installs a BillingPatientCardOnFile whose strings start empty and whose
    /// expiration is null, so an unfilled response reads as "no card" rather than throwing on
    /// access.
    /// </summary>
    public class BillingPatientCardOnFileResponse
    {
        public BillingPatientCardOnFile PatientCardOnFile { get; set; }

        public BillingPatientCardOnFileResponse()
        {
            PatientCardOnFile = new BillingPatientCardOnFile();
        }
    }

    /// <summary>
    /// Both parts are pre-created, so an empty Appointments list is what a response with no
    /// appointments looks like, not a null list.
    /// </summary>
    public class BillingPatientAppointmentsResponse
    {
        public BillingPatient Patient { get; set; }
        public List<BillingAppointment> Appointments { get; set; }

        public BillingPatientAppointmentsResponse()
        {
            Patient = new BillingPatient();
            Appointments = new List<BillingAppointment>();
        }
    }

    /// <summary>
    /// Invoice and Patient both start as default instances, so an unset response has zero ids and
    /// null names rather than null objects.
    /// </summary>
    public class BillingAddInvoiceResponse
    {
        public BillingInvoice Invoice { get; set; }
        public BillingPatient Patient { get; set; }

        public BillingAddInvoiceResponse()
        {
            Invoice = new BillingInvoice();
            Patient = new BillingPatient();
        }
    }

    /// <summary>
    /// Keys are matched exactly and case-sensitively by the two switches below. The key strings do
    /// not always match the constant names: Insurance_Professional holds "InsuranceProfessional".
    /// Callers should compare against the constants, not against the names.
    /// </summary>
    public static class BillingInvoiceTypes
    {
        public const string ImmediateSale = "ImmediateSale";
        public const string PrepaidPackages = "PrepaidPackages";
        public const string Surgery = "Surgery";
        public const string GiftCard = "GiftCard";
        public const string Insurance_Professional = "InsuranceProfessional";
        public const string Insurance_Institutional = "InsuranceInstitutional";
        public const string Membership = "Membership";

        /// <summary>
        /// Maps each of the seven keys to 0 through 6 in the order they are declared; for example,
        /// "Surgery" gives 2 and "Membership" gives 6. A null, unknown or differently cased key
        /// falls through to default and throws a plain Exception, so any input coming from outside
        /// should be validated first or the exception caught.
        /// </summary>
        public static int GetInvoiceTypeNumber(string invoiceTypeKey)
        {
            switch (invoiceTypeKey)
            {
                case ImmediateSale:
                    return 0;
                case PrepaidPackages:
                    return 1;
                case Surgery:
                    return 2;
                case GiftCard:
                    return 3;
                case Insurance_Professional:
                    return 4;
                case Insurance_Institutional:
                    return 5;
                case Membership:
                    return 6;
                default:
                    throw new Exception("Invoice type not supported");
            }
        }

        /// <summary>
        /// Uses the same seven keys and the same throwing default as GetInvoiceTypeNumber; for
        /// example, "InsuranceInstitutional" gives "Institutional (Insurance)". A new invoice type
        /// has to be added to both switches, or one method will reject a key the other accepts.
        /// </summary>
        public static string GetInvoiceTypeLabel(string invoiceTypeKey)
        {
            switch (invoiceTypeKey)
            {
                case ImmediateSale:
                    return "Immediate Sale";
                case PrepaidPackages:
                    return "Prepaid Packages";
                case Surgery:
                    return "Surgery";
                case GiftCard:
                    return "Gift Card";
                case Insurance_Professional:
                    return "Professional (Insurance)";
                case Insurance_Institutional:
                    return "Institutional (Insurance)";
                case Membership:
                    return "Membership";
                default:
                    throw new Exception("Invoice type not supported");
            }
        }
    }

    /// <summary>
    /// A fresh instance reports not open with an empty computer name, so the default state means no
    /// computer holds the invoice.
    /// </summary>
    public class BillingInvoiceOpenedOnComputerResponse
    {
        public bool IsOpen { get; set; }
        public string ComputersName { get; set; }

        public BillingInvoiceOpenedOnComputerResponse()
        {
            IsOpen = false;
            ComputersName = string.Empty;
        }
    }
    /// <summary>
    /// There is no constructor, so Message stays null and OpenedOnAnotherComputer stays null until
    /// set. Because that flag is nullable, null is a third state distinct from false.
    /// </summary>
    public class BillingSaveInvoiceComputerByIdResponse
    {
        public bool Status { get; set; }
        public bool? OpenedOnAnotherComputer { get; set; }
        public string Message { get; set; }
    }

    public class BillingItemCategoriesResponse
    {
        public List<string> ItemCategories { get; set; }
        public BillingItemCategoriesResponse()
        {
            ItemCategories = new List<string>();
        }
    }

    /// <summary>
    /// Categories and the string filters have no defaults, so they are null unless the caller sets
    /// them. InvoiceId is the only nullable number here.
    /// </summary>
    public class BillingGetItemsRequest
    {
        public string RequestPracticeMembershipUserName { get; set; }
        public string RequestUser { get; set; }
        public string NameFilter { get; set; }
        public string ItemType { get; set; }
        public List<string> Categories { get; set; }
        public int LocationId { get; set; }
        public int ProviderId { get; set; }
        public int Page { get; set; }
        public int Limit { get; set; }
        public int? InvoiceId { get; set; }
        public bool IncludePrepaidPackages { get; set; }
    }

    /// <summary>
    /// TotalItems and Items are set independently; nothing here keeps TotalItems equal to
    /// Items.Count.
    /// </summary>
    public class BillingItemsResponse
    {
        public int TotalItems { get; set; }
        public List<BillingItem> Items { get; set; }

        public BillingItemsResponse()
        {
            this.Items = new List<BillingItem>();
        }
    }

    /// <summary>
    /// EndDate and the three user or facility ids are nullable here, while the matching fields on
    /// BillingInvoiceItem are not, so a null has to be resolved somewhere before it reaches that
    /// type.
    /// </summary>
    public class BillingEditInvoiceProductRequest
    {
        public string RequestPracticeMembershipUserName { get; set; }
        public string RequestUser { get; set; }
        public int InvoiceId { get; set; }
        public int Id { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public double Quantity { get; set; }
        public double Price { get; set; }
        public int? IncomeUserId { get; set; }
        public int? IncomeFacilityId { get; set; }
        public int? SellerUserId { get; set; }
        public string ComputerName { get; set; }
        public string ComputerUserName { get; set; }
    }

    /// <summary>
    /// As with BillingItemsResponse, TotalItems is not tied to the length of Items.
    /// </summary>
    public class BillingInvoiceItemsAvailableToRedeem
    {
        public int TotalItems { get; set; }
        public List<BillingInvoiceItemAvailableToRedeem> Items { get; set; }

        public BillingInvoiceItemsAvailableToRedeem()
        {
            this.Items = new List<BillingInvoiceItemAvailableToRedeem>();
        }
    }

    /// <summary>
    /// All four parts are pre-created, so an invoice with no packages or prepaid items yields empty
    /// lists rather than nulls.
    /// </summary>
    public class BillingInvoiceItemsTotalsResponse
    {
        public BillingInvoiceTotals Invoice { get; set; }
        public List<BillingInvoiceItem> AllInvoiceItems { get; set; }
        public List<GroupedSalePackageInformationDto> Packages { get; set; }
        public List<BillingInvoicePrepaidItem> PrepaidItems { get; set; }

        public BillingInvoiceItemsTotalsResponse()
        {
            Invoice = new BillingInvoiceTotals();
            AllInvoiceItems = new List<BillingInvoiceItem>();
            Packages = new List<GroupedSalePackageInformationDto>();
            PrepaidItems = new List<BillingInvoicePrepaidItem>();
        }
    }

    /// <summary>
    /// UndoInvoiceItemsRedeemed is the only field that separates this request from
    /// BillingUndoInvoiceItemsRedeemedRequest; the two otherwise carry the same fields.
    /// </summary>
    public class BillingUnlockInvoiceRequest
    {
        public string PracticeMembershipUserName { get; set; }
        public string User { get; set; }
        public int Id { get; set; }
        public string ComputerName { get; set; }
        public string ComputerUserName { get; set; }
        public bool UndoInvoiceItemsRedeemed { get; set; }
    }

    public class BillingUndoInvoiceItemsRedeemedRequest
    {
        public string PracticeMembershipUserName { get; set; }
        public string User { get; set; }
        public int Id { get; set; }
        public string ComputerName { get; set; }
        public string ComputerUserName { get; set; }
    }

    /// <summary>
    /// There is no constructor, so InvoiceCopy is null until assigned.
    /// </summary>
    public class BillingInvoiceCopyResponse
    {
        public BillingInvoiceCopy InvoiceCopy { get; set; }
    }

    /// <summary>
    /// Income users and users are kept in separate lists of different types; both start empty.
    /// </summary>
    public class BillingUsersResponse
    {
        public List<BillingIncomeUser> IncomeUsers { get; set; }
        public List<BillingUser> Users { get; set; }

        public BillingUsersResponse()
        {
            IncomeUsers = new List<BillingIncomeUser>();
            Users = new List<BillingUser>();
        }
    }

    public class BillingProvidersResponse
    {
        public List<BillingProvider> Providers { get; set; }

        public BillingProvidersResponse()
        {
            Providers = new List<BillingProvider>();
        }
    }

    public class BillingDiscountReasonsResponse
    {
        public List<BillingDiscountReason> DiscountReasons { get; set; }
        public BillingDiscountReasonsResponse()
        {
            DiscountReasons = new List<BillingDiscountReason>();
        }
    }

    public class BillingPaymentMethodsResponse
    {
        public List<BillingPaymentMethod> PaymentMethods { get; set; }

        public BillingPaymentMethodsResponse()
        {
            PaymentMethods = new List<BillingPaymentMethod>();
        }
    }

    public class BillingAddInvoicePaymentResponse
    {
        public BillingPayment Payment { get; set; }
        public BillingPaymentInvoice Invoice { get; set; }

        public BillingAddInvoicePaymentResponse()
        {
            Payment = new BillingPayment();
            Invoice = new BillingPaymentInvoice();
        }
    }

    public class BillingPaymentResponse
    {
        public BillingPaymentData Payment { get; set; }
        public List<BillingPaymentMethod> PaymentMethods { get; set; }

        public BillingPaymentResponse()
        {
            Payment = new BillingPaymentData();
            PaymentMethods = new List<BillingPaymentMethod>();
        }
    }

    /// <summary>
    /// There is no parameterless constructor, so every instance is built from a transaction id that
    /// is handed straight to the result object's constructor.
    /// </summary>
    public class BillingPayrixCardInHandPaymentRequestResponse
    {
        public BillingPayrixCardInHandPaymentRequestResult Response { get; set; }

        public BillingPayrixCardInHandPaymentRequestResponse(int payrixTransactionId)
        {

            Response = new BillingPayrixCardInHandPaymentRequestResult(payrixTransactionId);
        }
    }

    public class BillingPayrixCardInHandPaymentStatusResponse
    {
        public BillingPayrixCardInHandPaymentStatus Response { get; set; }

        public BillingPayrixCardInHandPaymentStatusResponse()
        {
            Response = new BillingPayrixCardInHandPaymentStatus();
        }
    }

    /// <summary>
    /// The payment, refund methods and refundable items all start non-null, so an empty response
    /// still has the full shape.
    /// </summary>
    public class BillingPaymentDataForRefundResponse
    {
        public BillingPaymentDataForRefund Payment { get; set; }
        public List<BillingRefundMethod> RefundMethods { get; set; }
        public List<BillingInvoiceItemForRefund> Items { get; set; }

        public BillingPaymentDataForRefundResponse()
        {
            Payment = new BillingPaymentDataForRefund();
            RefundMethods = new List<BillingRefundMethod>();
            Items = new List<BillingInvoiceItemForRefund>();
        }
    }

    public class BillingGetReceiptTokenResponse
    {
        public BillingReceiptToken ReceiptToken { get; set; }

        public BillingGetReceiptTokenResponse()
        {
            ReceiptToken = new BillingReceiptToken();
        }
    }

    /// <summary>
    /// Pairs invoice totals with its payments; Invoice starts as a zeroed BillingInvoiceTotals, so
    /// its computed Total reads 0 until the fields are filled.
    /// </summary>
    public class BillingPaymentsResponse
    {
        public BillingInvoiceTotals Invoice { get; set; }
        public List<BillingPaymentData> Payments { get; set; }

        public BillingPaymentsResponse()
        {
            Invoice = new BillingInvoiceTotals();
            Payments = new List<BillingPaymentData>();
        }
    }

    /// <summary>
    /// Carries a transaction type with lowercase page and limit properties; any name-based mapping
    /// has to use those exact names.
    /// </summary>
    public class BillingPatientFinancialHistoryTransactionType
    {
        public string TransactionType { get; set; }
        public int page { get; set; }
        public int limit { get; set; }
    }

    /// <summary>
    /// Each group has its own count and list, all starting at zero and empty. The counts are plain
    /// properties, set independently of the list lengths.
    /// </summary>
    public class BillingPatientFinancialHistoryTransactionsResponse
    {
        public int InvoicesWithBalanceDueCount { get; set; }
        public List<BillingPatientFinancialHistoryTransactionTypeRecord> InvoicesWithBalanceDue { get; set; }

        public int OpenQuotesCount { get; set; }
        public List<BillingPatientFinancialHistoryTransactionTypeRecord> OpenQuotes { get; set; }

        public int InvoicesPaidCount { get; set; }
        public List<BillingPatientFinancialHistoryTransactionTypeRecord> InvoicesPaid { get; set; }

        public int ConvertedQuotesCount { get; set; }
        public List<BillingPatientFinancialHistoryTransactionTypeRecord> ConvertedQuotes { get; set; }


        public BillingPatientFinancialHistoryTransactionsResponse()
        {
            InvoicesWithBalanceDueCount = 0;
            InvoicesWithBalanceDue = new List<BillingPatientFinancialHistoryTransactionTypeRecord>();
            OpenQuotesCount = 0;
            OpenQuotes = new List<BillingPatientFinancialHistoryTransactionTypeRecord>();
            InvoicesPaidCount = 0;
            InvoicesPaid = new List<BillingPatientFinancialHistoryTransactionTypeRecord>();
            ConvertedQuotesCount = 0;
            ConvertedQuotes = new List<BillingPatientFinancialHistoryTransactionTypeRecord>();
        }
    }

    /// <summary>
    /// Provider, facility, Active and Expires are nullable, so a record can lack any of them;
    /// BalanceDue and Date always hold a value, defaulting to 0 and DateTime.MinValue.
    /// </summary>
    public class BillingPatientFinancialHistoryTransactionTypeRecord
    {
        public string ItemType { get; set; }
        public int Id { get; set; }
        public DateTime Date { get; set; }
        public string Name { get; set; }
        public int? ProviderId { get; set; }
        public string ProviderName { get; set; }
        public int? ServiceFacilityId { get; set; }
        public string ServiceFacilityName { get; set; }
        public string ServiceFacilityCode { get; set; }
        public double BalanceDue { get; set; }
        public bool? Active { get; set; }
        public DateTime? Expires { get; set; }
    }

    /// <summary>
    /// Only the two purchase lists are initialised. PatientSince stays DateTime.MinValue and the
    /// money totals stay 0 until set.
    /// </summary>
    public class BillingGetPatientFinancialHistoryTotalsResponse
    {
        public double BalanceDue { get; set; }
        public double CreditBalance { get; set; }
        public double LifetimeSpend { get; set; }
        public DateTime PatientSince { get; set; }

        public List<ProductPurchase> ProductPurchases { get; set; }
        public List<ServicePurchase> ServicePurchases { get; set; }

        public BillingGetPatientFinancialHistoryTotalsResponse()
        {
            ProductPurchases = new List<ProductPurchase>();
            ServicePurchases = new List<ServicePurchase>();
        }
    }

    public class ProductPurchase
    {
        public string ProductName { get; set; }
        public DateTime LastPurchased { get; set; }
    }

    public class ServicePurchase
    {
        public string ServiceName { get; set; }
        public DateTime LastPurchased { get; set; }
    }

    public class BillingGetInvoiceDetailsResponse
    {
        public BillingInvoiceTotals Invoice { get; set; }
        public List<BillingInvoiceItem> Items { get; set; }
        public List<BillingInvoicePrepaidItem> PrepaidItems { get; set; }
        public List<BillingPaymentTransaction> Payments { get; set; }

        public BillingGetInvoiceDetailsResponse()
        {
            Invoice = new BillingInvoiceTotals();
            Items = new List<BillingInvoiceItem>();
            PrepaidItems = new List<BillingInvoicePrepaidItem>();
            Payments = new List<BillingPaymentTransaction>();

        }
    }

    /// <summary>
    /// Refund is a flag on the transaction, so refunds and payments share one list in
    /// BillingGetInvoiceDetailsResponse.
    /// </summary>
    public class BillingPaymentTransaction
    {
        public int Id { get; set; }
        public DateTime PaymentDate { get; set; }
        public string PaymentType { get; set; }
        public string PaymentMethod { get; set; }
        public double Amount { get; set; }
        public string Notes { get; set; }
        public bool Refund { get; set; }
    }

    /// <summary>
    /// The constructor sets PhotoDownloadUrl to an empty string rather than null and both validity
    /// flags to false. DateOfBirth defaults to DateTime.MinValue when never set.
    /// </summary>
    public class BillingPatient
    {
        public int Id { get; set; }
        public int PhotoStorageId { get; set; }
        public string PhotoDownloadUrl { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName { get; set; }
        public DateTime DateOfBirth { get; set; }
        public int Age { get; set; }
        public string Sex { get; set; }
        public bool Transgender { get; set; }
        public string CellPhone { get; set; }
        public bool CellPhoneValid { get; set; }
        public string HomePhone { get; set; }
        public string Email { get; set; }
        public bool EmailValid { get; set; }
        public string ReferallSource { get; set; }
        public int ScheduledAppointments { get; set; }

        public BillingPatient()
        {
            PhotoDownloadUrl = "";
            CellPhoneValid = false;
            EmailValid = false;
        }
    }

    /// <summary>
    /// Every string starts empty and ExpirationDate starts null, which a consumer sees as no card
    /// on file.
    /// </summary>
    public class BillingPatientCardOnFile
    {
        public int PatientId { get; set; }
        public string ThirdParty { get; set; }
        public string CardType { get; set; }
        public string Last4 { get; set; }
        public DateTime? ExpirationDate { get; set; }
        public string NameOnCard { get; set; }

        public BillingPatientCardOnFile()
        {
            PatientId = 0;
            ThirdParty = "";
            CardType = "";
            Last4 = "";
            ExpirationDate = null;
            NameOnCard = "";
        }
    }

    /// <summary>
    /// Unlike BillingPatientResponse, this type creates both Patient and Appointment, so neither is
    /// null on a new instance.
    /// </summary>
    public class BillingScheduledPatient
    {
        public BillingPatient Patient { get; set; }
        public BillingAppointment Appointment { get; set;}

        public BillingScheduledPatient() {
            Patient = new BillingPatient();
            Appointment = new BillingAppointment();
        }
    }

    public class BillingInvoice
    {
        public int Id { get; set; }
        public DateTime InvoiceDate { get; set; }
        public string Name { get; set; }
        public int InvoiceTypeId { get; set; }
        public string InvoiceType { get; set; }
        public int LocationId { get; set; }
        public string Location { get; set; }
        public int ProductLocationId { get; set; }
        public string ProductLocation { get; set; }
        public int ProviderId { get; set; }
        public string Provider { get; set; }
        public int SellerUserId { get; set; }
        public string SellerUser { get; set; }
    }

    public class BillingInvoiceItemAvailableToRedeem
    {
        public int Id { get; set; }
        public double Quantity { get; set; }
        public string Description { get; set; }
        public string ItemType { get; set; }
    }

    /// <summary>
    /// Stores TotalCost, TotalDiscount and TotalTax, and derives Subtotal and Total from them on
    /// every read; both results are rounded to two decimals.
    /// </summary>
    public class BillingInvoiceTotals
    {
        public int Id { get; set; }
        public DateTime InvoiceDate { get; set; }
        public string Name { get; set; }
        public int InvoiceTypeId { get; set; }
        public string InvoiceType { get; set; }
        public int LocationId { get; set; }
        public string Location { get; set; }
        public string LocationCode { get; set; }
        public int ProductLocationId { get; set; }
        public string ProductLocation { get; set; }
        public int ProviderId { get; set; }
        public string Provider { get; set; }
        public int SellerUserId { get; set; }
        public string SellerUser { get; set; }
        public double TotalCost { get; set; }
        /// <summary>
        /// Adds the discount back and takes the tax out of TotalCost. For example, TotalCost 108,
        /// TotalDiscount 10 and TotalTax 8 give 108 + 10 - 8 = 110.
        /// </summary>
        public double Subtotal
        {
            get
            {
                return Math.Round(TotalCost + TotalDiscount - TotalTax, 2);
            }
        }
        public double TotalDiscount { get; set; }
        public double TotalTax { get; set; }
        /// <summary>
        /// Reverses the Subtotal step: with the numbers above, 110 - 10 + 8 = 108. So Total comes
        /// back to TotalCost, up to the two rounding steps.
        /// </summary>
        public double Total
        {
            get
            {
                return Math.Round(Subtotal - TotalDiscount + TotalTax, 2);
            }
        }
        public double TotalPaid { get; set; }
        public double BalanceDue { get; set; }
        public double UnearnedIncome { get; set; }
        public double TotalGratuity { get; set; }
        public double Adjustments { get; set; }
        public string Notes { get; set; }
        public bool Locked { get; set; }
        public bool HasPrepaidItems { get; set; }
    }

    /// <summary>
    /// Row type for one invoice line. The two tax rates, labels and amounts are separate fields,
    /// and TotalTaxAmount is stored rather than computed from them.
    /// </summary>
    public class BillingInvoiceItem
    {
        public int Id { get; set; }
        public string ItemType { get; set; }
        public int ItemId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public double Quantity { get; set; }
        public string Description { get; set; }
        public int IncomeUserId { get; set; }
        public string IncomeUser { get; set; }
        public int IncomeFacilityId { get; set; }
        public string IncomeFacility { get; set; }
        public int SellerUserId { get; set; }
        public string SellerUser { get; set; }
        public double Price { get; set; }
        public double TotalPrice { get; set; }
        public double TotalDiscount { get; set; }
        public double TotalFee { get; set; }
        public bool Tax1 { get; set; }
        public string Tax1Label { get; set; }
        public double Tax1Rate { get; set; }
        public double Tax1Amount { get; set; }
        public bool Tax2 { get; set; }
        public string Tax2Label { get; set; }
        public double Tax2Rate { get; set; }
        public double Tax2Amount { get; set; }
        public double TotalTaxAmount { get; set; }
        public bool Refund { get; set; }
        public bool Traded { get; set; }
        public bool RefundTrade { get; set; }
        public bool Forfeited { get; set; }
        public bool ForfeitItem { get; set; }
        public bool ForfeitedItem { get; set; }
        public int SalesPackageId { get; set; }
        public int GroupedSaledPackageId { get; set; }
        public string SalesPackageName { get; set; }
        public bool IsCoverWellProduct { get; set; }
        public bool Redeemed { get; set; }
        public DateTime RedeemedDate { get; set; }
        public int RedeemedProviderId { get; set; }
        public string RedeemedProvider { get; set; }
        public bool RedeemedInAnotherInvoice { get; set; }
        public bool CanEdit { get; set; }
        public List<BillingInvoiceItemDiscount> Discounts { get; set; }
        /// <summary>
        /// CanEdit starts false, so an item is locked unless a caller sets it true; this default
        /// feeds GroupedSalePackageInformationDto.CanEdit. Discounts starts as an empty list.
        /// </summary>
        public BillingInvoiceItem()
        {
            CanEdit = false;
            Discounts = new List<BillingInvoiceItemDiscount>();
        }
    }

    /// <summary>
    /// Aggregates the items of one grouped sale package. Every property is computed when it is
    /// read, so a deferred query passed in is enumerated again on each access.
    /// </summary>
    public class GroupedSalePackageInformationDto
    {
        /// <summary>
        /// The id and name properties read the first item. They need at least one item: on an empty
        /// sequence, FirstOrDefault returns null and reading the property throws
        /// NullReferenceException.
        /// </summary>
        public int GroupId => PackageItems.FirstOrDefault().GroupedSaledPackageId;
        public int Id => PackageItems.FirstOrDefault().SalesPackageId;
        public string Name => PackageItems.FirstOrDefault().SalesPackageName;
        /// <summary>
        /// Count and the sums below work on an empty sequence, giving 0 without throwing.
        /// </summary>
        public int ItemsNumber => PackageItems.Count();
        /// <summary>
        /// Each total is a plain sum over the items, with no rounding; for example, item prices 50
        /// and 30.5 give 80.5.
        /// </summary>
        public double TotalPrice => PackageItems.Sum(x => x.TotalPrice);
        public double TotalDiscount => PackageItems.Sum(x => x.TotalDiscount);
        public double TotalFee => PackageItems.Sum(x => x.TotalFee);
        public double Tax1Amount => PackageItems.Sum(x => x.Tax1Amount);
        public double Tax2Amount => PackageItems.Sum(x => x.Tax2Amount);
        public double TotalTaxAmount => PackageItems.Sum(x => x.TotalTaxAmount);

        /// <summary>
        /// True unless some item of type "Service" or "Product" has CanEdit false; items of any
        /// other type are ignored. For example, a Service with CanEdit true plus a Product with
        /// CanEdit false gives false, and an empty sequence gives true.
        /// </summary>
        public bool CanEdit => !PackageItems.Where(x => (x.ItemType == "Service" || x.ItemType == "Product") && !x.CanEdit).Any();

        /// <summary>
        /// Set only through the constructor, which stores the sequence it is given as is.
        /// </summary>
        public IEnumerable<BillingInvoiceItem> PackageItems { get; private set;}

        public GroupedSalePackageInformationDto(IEnumerable<BillingInvoiceItem> packageItems)
        {
            PackageItems = packageItems;
        }
    }

    /// <summary>
    /// A discount applied to one invoice item, held in BillingInvoiceItem.Discounts. Value and
    /// Amount are separate doubles.
    /// </summary>
    public class BillingInvoiceItemDiscount
    {
        public int Id { get; set; }
        public string Type { get; set; }
        public double Value { get; set; }
        public int ReasonId { get; set; }
        public string Reason { get; set; }
        public string Note { get; set; }
        public double Amount { get; set; }
    }

    /// <summary>
    /// Subset of invoice item fields sent with BillingPaymentDataForRefundResponse for choosing
    /// what to refund.
    /// </summary>
    public class BillingInvoiceItemForRefund
    {
        public int Id { get; set; }
        public string ItemType { get; set; }
        public string Description { get; set; }
        public double Quantity { get; set; }
        public double TotalFee { get; set; }
        public double TotalTaxAmount { get; set; }
    }

    /// <summary>
    /// Quantity and Amount are both carried, and Return is a separate flag, so each refunded line
    /// states its own amount.
    /// </summary>
    public class BillingRefundItem
    {
        public int Id { get; set; }
        public double Quantity { get; set; }
        public double Amount { get; set; }
        public bool Return { get; set; }
    }

    public class BillingInvoiceCopy
    {
        public int Id { get; set; }
        public DateTime InvoiceDate { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Id and text of a discount reason; BillingInvoiceItemDiscount refers to one by ReasonId and
    /// Reason.
    /// </summary>
    public class BillingDiscountReason
    {
        public int Id { get; set; }
        public string Reason { get; set; }
    }
}
