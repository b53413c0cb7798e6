/*
 * Wraps the billing operations of a web API. Each public method either packs its arguments into an
 * anonymous object or takes a request object, turns it into a dictionary with the inherited
 * GenerateDictionaryFromSource, and passes that dictionary to the inherited Client.Execute
 * together with a route string and an HTTP verb. Typed methods return Execute's result unchanged.
 * Void methods either call the untyped Execute or request a typed result and drop it. The class
 * keeps no state of its own, so calls share only the inherited Client. The anonymous property
 * names, not the C# parameter names or the method names, decide the keys and routes that are sent.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// There are no fields here, so nothing ties one call to another inside this class. Every
    /// method reaches the server only through the inherited Client and
    /// GenerateDictionaryFromSource.
    /// </summary>
    public class Billing : DataAccessObject, IBilling
    {
        /// <summary>
        /// This is the smallest payload shape, carrying only the practice membership user name.
        /// GetItemCategories, GetUsers, GetProviders and GetDiscountReasons send the same one-key
        /// dictionary, each to its own route.
        /// </summary>
        public BillingLocationsResponse GetLocations(string practiceMembershipUserName)
        {
            // This uses base. rather than this.; Billing overrides nothing here, so both forms
            // reach the same inherited method. If that method were made virtual and overridden in
            // a subclass, only the this. calls elsewhere would pick up the override.
            var data = base.GenerateDictionaryFromSource(new
            {
                practiceMembershipUserName = practiceMembershipUserName
            });

            // The dictionary is built before the call, so if GenerateDictionaryFromSource throws,
            // Client.Execute is never reached. There is no try block anywhere in this class, so
            // any exception from Execute goes straight to the caller.
            var response = Client.Execute<BillingLocationsResponse>("Billing/GetLocations", "POST", data);
            return response;
        }

        /// <summary>
        /// All eight arguments are sent on every call, including the page and limit values when
        /// includeAllOtherPatients is false. Nothing here checks or defaults paging, so a zero or
        /// negative page or limit is passed on unchanged.
        /// </summary>
        public BillingPatientsResponse GetPatients(string practiceMembershipUserName, DateTime appointmentDate, int appointmentLocationId, bool showAll, string searchPatientFilter, bool includeAllOtherPatients, int allOtherPatientsPage, int allOtherPatientsLimit)
        {
            // The property names in this object, not the parameter names, are what
            // GenerateDictionaryFromSource receives. Renaming a property changes the request even
            // when the method signature stays the same.
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                appointmentDate = appointmentDate,
                appointmentLocationId = appointmentLocationId,
                showAll = showAll,
                searchPatientFilter = searchPatientFilter,
                includeAllOtherPatients = includeAllOtherPatients,
                allOtherPatientsPage = allOtherPatientsPage,
                allOtherPatientsLimit = allOtherPatientsLimit
            };
            // appointmentDate goes in as a DateTime, not a preformatted string. How it is
            // formatted, and whether its Kind matters, is left to GenerateDictionaryFromSource and
            // Client.
            var response = Client.Execute<BillingPatientsResponse>("Billing/GetPatients", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Takes the same date, location and showAll arguments as GetPatients, plus one patientId,
        /// but sends no search text or paging keys. The result is a single-patient response type
        /// rather than a list type.
        /// </summary>
        public BillingPatientResponse GetPatient(string practiceMembershipUserName, DateTime appointmentDate, int appointmentLocationId, bool showAll, int patientId)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                appointmentDate = appointmentDate,
                appointmentLocationId = appointmentLocationId,
                showAll = showAll,
                patientId = patientId
            };
            var response = Client.Execute<BillingPatientResponse>("Billing/GetPatient", "POST", this.GenerateDictionaryFromSource(data));
            return response;

        }

        /// <summary>
        /// This is the read call of three card-on-file methods; the Get, Set and Remove calls all
        /// return BillingPatientCardOnFileResponse. This one and RemovePatientCardOnFile send
        /// exactly the same three keys.
        /// </summary>
        public BillingPatientCardOnFileResponse GetPatientCardOnFile(string practiceMembershipUserName, string user, int patientId)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                patientId = patientId
            };
            var response = Client.Execute<BillingPatientCardOnFileResponse>("Billing/GetPatientCardOnFile", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Each card field goes out as its own string key alongside user and patientId. Nothing
        /// here checks the card number, expiry format, CVV length or postal code, so null or empty
        /// strings pass through unchanged.
        /// </summary>
        public BillingPatientCardOnFileResponse SetPatientCardOnFile(string practiceMembershipUserName, string user, int patientId, string cardType, string cardNumber, string expiration, string cvv, string nameOnCard, string postalCode, string email)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                patientId = patientId,
                cardType = cardType,
                cardNumber = cardNumber,
                expiration = expiration,
                cvv = cvv,
                nameOnCard = nameOnCard,
                postalCode = postalCode,
                email = email
            };
            var response = Client.Execute<BillingPatientCardOnFileResponse>("Billing/SetPatientCardOnFile", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// The payload matches GetPatientCardOnFile key for key, and only the route string tells
        /// the two apart. A wrong route here would compile and run without any sign.
        /// </summary>
        public BillingPatientCardOnFileResponse RemovePatientCardOnFile(string practiceMembershipUserName, string user, int patientId)
        {
            var data = base.GenerateDictionaryFromSource(new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                patientId = patientId
            });

            var response = Client.Execute<BillingPatientCardOnFileResponse>("Billing/RemovePatientCardOnFile", "POST", data);
            return response;
        }

        /// <summary>
        /// Selects by patientId and appointmentDate, with no location id, which differs from
        /// GetPatient. showAll is passed through as given.
        /// </summary>
        public BillingPatientAppointmentsResponse GetPatientAppointments(string practiceMembershipUserName, DateTime appointmentDate, int patientId, bool showAll)
        {
            var data = base.GenerateDictionaryFromSource(new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                appointmentDate = appointmentDate,
                patientId = patientId,
                showAll = showAll
            });

            var response = Client.Execute<BillingPatientAppointmentsResponse>("Billing/GetPatientAppointments", "POST", data);
            return response;
        }

        /// <summary>
        /// Sends eight required values and no invoice type, invoice name or provider id.
        /// AddInvoice2 sends these same keys plus those three, to its own route.
        /// </summary>
        public BillingAddInvoiceResponse AddInvoice(string practiceMembershipUserName, string user, int patientId, DateTime invoiceDate, int locationId, string provider, bool setAsOpenedOnComputer, string computerName)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                patientId = patientId,
                invoiceDate = invoiceDate,
                locationId = locationId,
                provider = provider,
                setAsOpenedOnComputer = setAsOpenedOnComputer,
                computerName = computerName
            };
            var response = Client.Execute<BillingAddInvoiceResponse>("Billing/AddInvoice", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// The defaults are filled in by C# at the call site, so a caller that omits them still
        /// sends invoiceType and invoiceName as null and providerId as 0. The keys are never left
        /// out, because the anonymous object always has those properties.
        /// </summary>
        public BillingAddInvoiceResponse AddInvoice2(string practiceMembershipUserName, string user, int patientId, DateTime invoiceDate, int locationId, string provider, bool setAsOpenedOnComputer, string computerName, string invoiceType = null, string invoiceName = null, int providerId = 0)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                patientId = patientId,
                invoiceDate = invoiceDate,
                locationId = locationId,
                provider = provider,
                setAsOpenedOnComputer = setAsOpenedOnComputer,
                computerName = computerName,
                invoiceType = invoiceType,
                invoiceName = invoiceName,
                providerId = providerId
            };
            var response = Client.Execute<BillingAddInvoiceResponse>("Billing/AddInvoice2", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Only the practice name and the invoice id go out, with no user key, unlike most invoice
        /// calls below. The result is the same items-and-totals type that the item and discount
        /// edit methods return.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse GetInvoice(string practiceMembershipUserName, int id)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                id = id
            };
            var response = Client.Execute<BillingInvoiceItemsTotalsResponse>("Billing/GetInvoice", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Every header field is sent together on each call, so a caller that changes only the name
        /// must still pass the current date, provider id, seller id and computer values. Each value
        /// goes out exactly as given.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse EditInvoice(string practiceMembershipUserName, string user, int id, DateTime invoiceDate, string name, int providerId, int sellerUserId, string computerName, string computerUserName)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                id = id,
                invoiceDate = invoiceDate,
                name = name,
                providerId = providerId,
                sellerUserId = sellerUserId,
                computerName = computerName,
                computerUserName = computerUserName
            };
            var response = Client.Execute<BillingInvoiceItemsTotalsResponse>("Billing/EditInvoice", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Sends the same nine keys as EditInvoice plus invoiceType, to EditInvoice2. Leaving
        /// invoiceType at its default sends a null value rather than dropping the key.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse EditInvoice2(string practiceMembershipUserName, string user, int id, DateTime invoiceDate, string name, int providerId, int sellerUserId, string computerName, string computerUserName, string invoiceType = null)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                id = id,
                invoiceDate = invoiceDate,
                name = name,
                providerId = providerId,
                sellerUserId = sellerUserId,
                computerName = computerName,
                computerUserName = computerUserName,
                invoiceType = invoiceType
            };
            var response = Client.Execute<BillingInvoiceItemsTotalsResponse>("Billing/EditInvoice2", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Client.Execute is called with BillingInvoiceItemsTotalsResponse as the type, but the
        /// result is dropped. A caller that needs the updated invoice must make another call such
        /// as GetInvoice.
        /// </summary>
        public void EditInvoiceType(string practiceMembershipUserName, string user, int invoiceId, string invoiceType)
        {
            // This method sends the invoice under the key invoiceId, whereas EditInvoice and
            // EditInvoice2 send it under the key id.
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId,
                invoiceType = invoiceType
            };

            Client.Execute<BillingInvoiceItemsTotalsResponse>("Billing/EditInvoiceType", "POST", this.GenerateDictionaryFromSource(data));
        }

        /// <summary>
        /// newInvoiceType is an int here, while EditInvoiceType and EditInvoice2 take the invoice
        /// type as a string. itemsIdsToCopy is handed over as the list itself, so a null list goes
        /// in as null and an empty list as an empty list.
        /// </summary>
        public BillingInvoiceCopyResponse CopyInvoice(string practiceMembershipUserName, string user, int id, int newInvoiceType, List<int> itemsIdsToCopy)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                id = id,
                newInvoiceType = newInvoiceType,
                itemsIdsToCopy = itemsIdsToCopy
            };

            var response = Client.Execute<BillingInvoiceCopyResponse>("Billing/CopyInvoice", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// LockInvoice, UnlockInvoice, SaveInvoiceForLater and DeleteInvoice build the same five
        /// keys from the same five parameters. Only the route string decides which operation the
        /// server is asked for.
        /// </summary>
        public void LockInvoice(string practiceMembershipUserName, string user, int id, string computerName, string computerUserName)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                id = id,
                computerName = computerName,
                computerUserName = computerUserName
            };
            // Uses the untyped Execute, so no reply body is read or returned. The caller learns of
            // a failure only if Client.Execute throws.
            Client.Execute("Billing/LockInvoice", "POST", this.GenerateDictionaryFromSource(data));
        }

        public void UnlockInvoice(string practiceMembershipUserName, string user, int id, string computerName, string computerUserName)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                id = id,
                computerName = computerName,
                computerUserName = computerUserName
            };
            Client.Execute("Billing/UnlockInvoice", "POST", this.GenerateDictionaryFromSource(data));
        }

        /// <summary>
        /// The request is unpacked into the same five lowercase keys LockInvoice sends, instead of
        /// being passed whole as in UnlockInvoice2. A null request throws NullReferenceException on
        /// the first property read, before any call is made.
        /// </summary>
        public void UndoInvoiceItemsRedeemed(BillingUndoInvoiceItemsRedeemedRequest request)
        {
            var data = new
            {
                practiceMembershipUserName = request.PracticeMembershipUserName,
                user = request.User,
                id = request.Id,
                computerName = request.ComputerName,
                computerUserName = request.ComputerUserName
            };

            Client.Execute("Billing/UndoInvoiceItemsRedeemed", "POST", this.GenerateDictionaryFromSource(data));
        }

        /// <summary>
        /// Sends the same payload as LockInvoice and UnlockInvoice, differing only in route, and
        /// returns nothing to the caller.
        /// </summary>
        public void SaveInvoiceForLater(string practiceMembershipUserName, string user, int id, string computerName, string computerUserName)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                id = id,
                computerName = computerName,
                computerUserName = computerUserName
            };
            Client.Execute("Billing/SaveInvoiceForLater", "POST", this.GenerateDictionaryFromSource(data));
        }

        /// <summary>
        /// Sends the same payload as the lock and save calls, so a copied method that kept the
        /// wrong route would still compile and run. Nothing is returned; a failure shows only as an
        /// exception from Client.Execute.
        /// </summary>
        public void DeleteInvoice(string practiceMembershipUserName, string user, int id, string computerName, string computerUserName)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                id = id,
                computerName = computerName,
                computerUserName = computerUserName
            };
            Client.Execute("Billing/DeleteInvoice", "POST", this.GenerateDictionaryFromSource(data));
        }

        /// <summary>
        /// The invoiceId parameter goes out under the key id, and no computer name is sent. That
        /// missing key is the only payload difference from IsInvoiceOpenOnAnotherComputer, whose
        /// route also differs.
        /// </summary>
        public BillingInvoiceOpenedOnComputerResponse IsInvoiceOpenOnAnyComputer(string practiceMembershipUserName, string user, int invoiceId)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                id = invoiceId
            };
            var response = Client.Execute<BillingInvoiceOpenedOnComputerResponse>("Billing/IsInvoiceOpenOnAnyComputer", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Posts to Billing/GetInvoiceOnComputer, not to a route named after the method. It adds
        /// computerName to the three keys IsInvoiceOpenOnAnyComputer sends, with the invoice again
        /// under the key id.
        /// </summary>
        public BillingInvoiceOpenedOnComputerResponse IsInvoiceOpenOnAnotherComputer(string practiceMembershipUserName, string user, int invoiceId, string computerName)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                id = invoiceId,
                computerName = computerName
            };
            var response = Client.Execute<BillingInvoiceOpenedOnComputerResponse>("Billing/GetInvoiceOnComputer", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// OpenInvoiceOnComputer and CloseInvoiceOnComputer send the same four keys. Open requests
        /// a BillingSaveInvoiceComputerByIdResponse and discards it, while close uses the untyped
        /// Execute.
        /// </summary>
        public void OpenInvoiceOnComputer(string practiceMembershipUserName, string user, int invoiceId, string computerName)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                id = invoiceId,
                computerName = computerName
            };
            Client.Execute<BillingSaveInvoiceComputerByIdResponse>("Billing/OpenInvoiceOnComputer", "POST", this.GenerateDictionaryFromSource(data));
        }

        /// <summary>
        /// This parameter is named id, where OpenInvoiceOnComputer names it invoiceId, but both go
        /// out under the key id.
        /// </summary>
        public void CloseInvoiceOnComputer(string practiceMembershipUserName, string user, int id, string computerName)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                id = id,
                computerName = computerName
            };
            Client.Execute("Billing/CloseInvoiceOnComputer", "POST", this.GenerateDictionaryFromSource(data));
        }

        /// <summary>
        /// No invoice id is sent. The computer name is the only selector besides the practice and
        /// user keys.
        /// </summary>
        public void CloseAllOpenedInvoicesOnComputer(string practiceMembershipUserName, string user, string computerName)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                computerName = computerName
            };
            Client.Execute("Billing/CloseAllOpenedInvoicesOnComputer", "POST", this.GenerateDictionaryFromSource(data));
        }

        public BillingItemCategoriesResponse GetItemCategories(string practiceMembershipUserName)
        {
            var data = base.GenerateDictionaryFromSource(new
            {
                practiceMembershipUserName = practiceMembershipUserName
            });

            var response = Client.Execute<BillingItemCategoriesResponse>("Billing/GetItemCategories", "POST", data);
            return response;
        }

        /// <summary>
        /// Sends the catalog filters and paging together; categories is the list itself, so null
        /// and empty lists reach the server as they are. Nothing here checks page, limit,
        /// locationId or providerId.
        /// </summary>
        public BillingItemsResponse GetItems(string practiceMembershipUserName, string nameFilter, string itemType, List<string> categories, int locationId, int providerId, int page, int limit)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                nameFilter = nameFilter,
                itemType = itemType,
                categories = categories,
                locationId = locationId,
                providerId = providerId,
                page = page,
                limit = limit
            };
            var response = Client.Execute<BillingItemsResponse>("Billing/GetItems", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Adds a nullable invoiceId to GetItems' eight keys and posts to its own route. Passing
        /// null still sends the invoiceId key, with a null value, because the anonymous object
        /// always carries that property.
        /// </summary>
        public BillingItemsResponse GetItems2(string practiceMembershipUserName, string nameFilter, string itemType, List<string> categories, int locationId, int providerId, int page, int limit, int? invoiceId)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                nameFilter = nameFilter,
                itemType = itemType,
                categories = categories,
                locationId = locationId,
                providerId = providerId,
                page = page,
                limit = limit,
                invoiceId = invoiceId
            };
            var response = Client.Execute<BillingItemsResponse>("Billing/GetItems2", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        public BillingUsersResponse GetUsers(string practiceMembershipUserName)
        {
            var data = base.GenerateDictionaryFromSource(new
            {
                practiceMembershipUserName = practiceMembershipUserName
            });

            var response = Client.Execute<BillingUsersResponse>("Billing/GetUsers", "POST", data);
            return response;
        }

        public BillingProvidersResponse GetProviders(string practiceMembershipUserName)
        {
            var data = base.GenerateDictionaryFromSource(new
            {
                practiceMembershipUserName = practiceMembershipUserName
            });

            var response = Client.Execute<BillingProvidersResponse>("Billing/GetProviders", "POST", data);
            return response;
        }

        /// <summary>
        /// endDate and the three income and seller ids are nullable, so null goes out for any of
        /// them. quantity and price are doubles, so no rounding to currency happens in this method;
        /// a price such as 19.99 is passed on as the nearest double.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse AddInvoiceProduct(string practiceMembershipUserName, string user, int invoiceId, int productId, DateTime startDate, DateTime? endDate, double quantity, double price, int? incomeUserId, int? incomeFacilityId, int? sellerUserId)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId,
                productId = productId,
                startDate = startDate,
                endDate = endDate,
                quantity = quantity,
                price = price,
                incomeUserId = incomeUserId,
                incomeFacilityId = incomeFacilityId,
                sellerUserId = sellerUserId
            };
            var response = Client.Execute<BillingInvoiceItemsTotalsResponse>("Billing/AddInvoiceProduct", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Mirrors AddInvoiceProduct, with serviceId in place of productId and an extra hoursEach
        /// double. All twelve keys are sent on every call, including the nullable ones.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse AddInvoiceService(string practiceMembershipUserName, string user, int invoiceId, int serviceId, DateTime startDate, DateTime? endDate, double quantity, double hoursEach, double price, int? incomeUserId, int? incomeFacilityId, int? sellerUserId)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId,
                serviceId = serviceId,
                startDate = startDate,
                endDate = endDate,
                quantity = quantity,
                hoursEach = hoursEach,
                price = price,
                incomeUserId = incomeUserId,
                incomeFacilityId = incomeFacilityId,
                sellerUserId = sellerUserId
            };
            var response = Client.Execute<BillingInvoiceItemsTotalsResponse>("Billing/AddInvoiceService", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// The parameter itemsList goes out under the key itemList, without the s, because the
        /// anonymous property name sets the key. Renaming the property would change what is sent.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse AddInvoicePackage(string practiceMembershipUserName, string user, int invoiceId, int packageId, List<BillingInvoiceItemsPackage> itemsList)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId,
                packageId = packageId,
                itemList = itemsList
            };
            var response = Client.Execute<BillingInvoiceItemsTotalsResponse>("Billing/AddInvoicePackage", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Sends no packageId, only the invoice and the item list, under the same itemList key
        /// AddInvoicePackage uses.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse EditInvoicePackage(string practiceMembershipUserName, string user, int invoiceId, List<BillingInvoiceItemsPackage> itemsList)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId,
                itemList = itemsList
            };
            var response = Client.Execute<BillingInvoiceItemsTotalsResponse>("Billing/EditInvoicePackage", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Fee edits send start and end dates and a price, but no quantity, hours, income or seller
        /// ids, unlike product and service edits. The item is sent as id, next to invoiceId.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse EditInvoiceFee(string practiceMembershipUserName, string user, int invoiceId, int id, DateTime startDate, DateTime? endDate, double price)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId,
                id = id,
                startDate = startDate,
                endDate = endDate,
                price = price
            };
            var response = Client.Execute<BillingInvoiceItemsTotalsResponse>("Billing/EditInvoiceFee", "POST", this.GenerateDictionaryFromSource(data));
            return response;

        }

        /// <summary>
        /// Uses AddInvoiceProduct's keys, with id for the existing item in place of productId.
        /// EditInvoiceProduct2 at the end of the class sends a request object to its own route
        /// instead.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse EditInvoiceProduct(string practiceMembershipUserName, string user, int invoiceId, int id, DateTime startDate, DateTime? endDate, double quantity, double price, int? incomeUserId, int? incomeFacilityId, int? sellerUserId)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId,
                id = id,
                startDate = startDate,
                endDate = endDate,
                quantity = quantity,
                price = price,
                incomeUserId = incomeUserId,
                incomeFacilityId = incomeFacilityId,
                sellerUserId = sellerUserId
            };
            var response = Client.Execute<BillingInvoiceItemsTotalsResponse>("Billing/EditInvoiceProduct", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// The service counterpart of EditInvoiceProduct, adding hoursEach; the item is picked by
        /// id together with invoiceId. Every nullable value is sent even when null.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse EditInvoiceService(string practiceMembershipUserName, string user, int invoiceId, int id, DateTime startDate, DateTime? endDate, double quantity, double hoursEach, double price, int? incomeUserId, int? incomeFacilityId, int? sellerUserId)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId,
                id = id,
                startDate = startDate,
                endDate = endDate,
                quantity = quantity,
                hoursEach = hoursEach,
                price = price,
                incomeUserId = incomeUserId,
                incomeFacilityId = incomeFacilityId,
                sellerUserId = sellerUserId
            };
            var response = Client.Execute<BillingInvoiceItemsTotalsResponse>("Billing/EditInvoiceService", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Carries computerName and computerUserName like the lock calls, but returns the
        /// items-and-totals type rather than nothing.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse RemoveInvoiceItem(string practiceMembershipUserName, string user, int invoiceId, int id, string computerName, string computerUserName)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId,
                id = id,
                computerName = computerName,
                computerUserName = computerUserName
            };
            var response = Client.Execute<BillingInvoiceItemsTotalsResponse>("Billing/RemoveInvoiceItem", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Wraps the request under a single key named request, instead of passing it directly as
        /// UnlockInvoice2 does. The dictionary is therefore built from an object whose one property
        /// holds the whole request, and a null request is not caught here.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse AddInvoicePrepaidItem(BillingAddInvoicePrepaidItemRequest request)
        {
            var data = new
            {
                request = request,
            };

            var response = Client.Execute<BillingInvoiceItemsTotalsResponse>("Billing/AddInvoicePrepaidItem", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Uses the same single-key request wrapper as AddInvoicePrepaidItem, but calls the untyped
        /// Execute and returns nothing.
        /// </summary>
        public void RemoveInvoicePrepaidItem(BillingRemoveInvoicePrepaidItemRequest request)
        {
            var data = new
            {
                request = request,
            };

            Client.Execute("Billing/RemoveInvoicePrepaidItem", "POST", this.GenerateDictionaryFromSource(data));
        }

        /// <summary>
        /// Also wraps the request under one request key, and returns the items-and-totals type, as
        /// the add call does.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse UpdateInvoicePrepaidItem(BillingUpdateInvoicePrepaidItemRequest request)
        {
            var data = new
            {
                request = request,
            };

            var response = Client.Execute<BillingInvoiceItemsTotalsResponse>("Billing/UpdateInvoicePrepaidItem", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        public BillingDiscountReasonsResponse GetDiscountReasons(string practiceMembershipUserName)
        {
            var data = base.GenerateDictionaryFromSource(new
            {
                practiceMembershipUserName = practiceMembershipUserName
            });
            var response = Client.Execute<BillingDiscountReasonsResponse>("Billing/GetDiscountReasons", "POST", data);
            return response;
        }

        /// <summary>
        /// Applies one discountType, value, reason and note to every item id in ids in a single
        /// call. value is sent as a plain double whatever the discountType, and an empty or null
        /// ids list goes out unchanged.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse AddInvoiceItemsDiscounts(string practiceMembershipUserName, string user, int invoiceId, string discountType, double value, int discountReasonId, string note, List<int> ids)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId,
                discountType = discountType,
                value = value,
                discountReasonId = discountReasonId,
                note = note,
                ids = ids
            };
            var response = Client.Execute<BillingInvoiceItemsTotalsResponse>("Billing/AddInvoiceItemsDiscounts", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Picks one discount by itemId and id together, where AddInvoiceItemsDiscounts took a list
        /// of item ids. The type, value, reason and note are all sent again in full.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse EditInvoiceItemDiscount(string practiceMembershipUserName, string user, int invoiceId, int itemId, int id, string discountType, double value, int discountReasonId, string note)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId,
                itemId = itemId,
                id = id,
                discountType = discountType,
                value = value,
                discountReasonId = discountReasonId,
                note = note
            };
            var response = Client.Execute<BillingInvoiceItemsTotalsResponse>("Billing/EditInvoiceItemDiscount", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Sends the same invoiceId, itemId and id triple as EditInvoiceItemDiscount, without any
        /// discount fields.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse RemoveInvoiceItemDiscount(string practiceMembershipUserName, string user, int invoiceId, int itemId, int id)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId,
                itemId = itemId,
                id = id
            };
            var response = Client.Execute<BillingInvoiceItemsTotalsResponse>("Billing/RemoveInvoiceItemDiscount", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Posts to Billing/GetShoppingCartItems rather than to a route matching the method name.
        /// The response type also lacks the Response suffix that the other types here carry.
        /// </summary>
        public BillingInvoiceItemsAvailableToRedeem GetInvoiceItemsToRedeem(string practiceMembershipUserName, string user, int invoiceId)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId
            };
            var response = Client.Execute<BillingInvoiceItemsAvailableToRedeem>("Billing/GetShoppingCartItems", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Sends both invoiceId and patientId. Nothing here validates either id, so a zero goes out
        /// as zero.
        /// </summary>
        public BillingPaymentMethodsResponse GetPaymentMethods(string practiceMembershipUserName, string user, int invoiceId, int patientId)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId,
                patientId = patientId
            };
            var response = Client.Execute<BillingPaymentMethodsResponse>("Billing/GetPaymentMethods", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Sends fifteen keys in one call. payrixTransactionId is a plain int, so a caller with no
        /// terminal transaction must still pass a number, and 0 goes out as 0 rather than as a
        /// missing key.
        /// </summary>
        public BillingAddInvoicePaymentResponse AddInvoicePayment(string practiceMembershipUserName, string user, int invoiceId, int patientId, string method, string subMethod, DateTime paymentDate, double amount, double overPaymentAmount, string overPaymentAction, string notes, string machineName, string computerName, string computerUserName, int payrixTransactionId)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId,
                patientId = patientId,
                method = method,
                subMethod = subMethod,
                paymentDate = paymentDate,
                amount = amount,
                overPaymentAmount = overPaymentAmount,
                overPaymentAction = overPaymentAction,
                notes = notes,
                machineName = machineName,
                computerName = computerName,
                computerUserName = computerUserName,
                payrixTransactionId = payrixTransactionId
            };
            var response = Client.Execute<BillingAddInvoicePaymentResponse>("Billing/AddInvoicePayment", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// includePaymentMethodsForEdit goes out as a flag only. What extra data the response holds
        /// for it depends on the server's reply.
        /// </summary>
        public BillingPaymentResponse GetPayment(string practiceMembershipUserName, string user, int paymentId, bool includePaymentMethodsForEdit)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                paymentId = paymentId,
                includePaymentMethodsForEdit = includePaymentMethodsForEdit
            };
            var response = Client.Execute<BillingPaymentResponse>("Billing/GetPayment", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Sends the terminal and amount along with the invoice and patient ids, and returns its
        /// own response type. It does not take a payrixTransactionId, which
        /// GetPayrixCardInHandPaymentStatus and AddInvoicePayment both send as an int key.
        /// </summary>
        public BillingPayrixCardInHandPaymentRequestResponse RequestPayrixCardInHandPayment(string practiceMembershipUserName, string user, int invoiceId, int patientId, string terminal, double amount)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId,
                patientId = patientId,
                terminal = terminal,
                amount = amount
            };
            var response = Client.Execute<BillingPayrixCardInHandPaymentRequestResponse>("Billing/RequestPayrixCardInHandPayment", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Sends only the transaction id besides the practice and user keys. Each call makes one
        /// request, so any polling until a final status is up to the caller.
        /// </summary>
        public BillingPayrixCardInHandPaymentStatusResponse GetPayrixCardInHandPaymentStatus(string practiceMembershipUserName, string user, int payrixTransactionId)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                payrixTransactionId = payrixTransactionId
            };
            var response = Client.Execute<BillingPayrixCardInHandPaymentStatusResponse>("Billing/GetPayrixCardInHandPaymentStatus", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Like AddInvoicePayment but selected by paymentId, with no invoice, patient, computer or
        /// transaction keys. The typed result is dropped, so the caller gets no confirmation beyond
        /// the absence of an exception.
        /// </summary>
        public void EditPayment(string practiceMembershipUserName, string user, int paymentId, string method, string subMethod, DateTime paymentDate, double amount, double overPaymentAmount, string overPaymentAction, string notes, string machineName)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                paymentId = paymentId,
                method = method,
                subMethod = subMethod,
                paymentDate = paymentDate,
                amount = amount,
                overPaymentAmount = overPaymentAmount,
                overPaymentAction = overPaymentAction,
                notes = notes,
                machineName = machineName
            };
            Client.Execute<BillingAddInvoicePaymentResponse>("Billing/EditPayment", "POST", this.GenerateDictionaryFromSource(data));
        }

        /// <summary>
        /// Posts to Billing/GetPaymentForRefund, a route that does not match the method name.
        /// </summary>
        public BillingPaymentDataForRefundResponse GetPaymentDataForRefund(string practiceMembershipUserName, string user, int paymentId)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                paymentId = paymentId
            };
            var response = Client.Execute<BillingPaymentDataForRefundResponse>("Billing/GetPaymentForRefund", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// items is sent as the list itself, and amount as a separate double; nothing here compares
        /// the two. The typed result is requested and then discarded.
        /// </summary>
        public void AddRefund(string practiceMembershipUserName, string user, int paymentId, DateTime refundDate, int refundMethodId, double amount, string notes, List<BillingRefundItem> items, string machineName, string computerName, string computerUserName)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                paymentId = paymentId,
                refundDate = refundDate,
                refundMethodId = refundMethodId,
                amount = amount,
                notes = notes,
                items = items,
                machineName = machineName,
                computerName = computerName,
                computerUserName = computerUserName
            };
            Client.Execute<BillingPaymentDataForRefundResponse>("Billing/AddRefund", "POST", this.GenerateDictionaryFromSource(data));
        }

        /// <summary>
        /// Sends the practice, user and invoice id, and returns the payments response as received.
        /// </summary>
        public BillingPaymentsResponse GetInvoicePayments(string practiceMembershipUserName, string user, int invoiceId)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId
            };
            var response = Client.Execute<BillingPaymentsResponse>("Billing/GetInvoicePayments", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// This method sends invoiceId and patientId, while AssignPaymentGratuity selects by
        /// patientBillId alone. Both send the providersGratuity list unchanged and return nothing.
        /// </summary>
        public void AssignInvoiceGratuity(string practiceMembershipUserName, string user, int invoiceId, int patientId, List<BillingProvidersGratuity> providersGratuity)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId,
                patientId = patientId,
                providersGratuity = providersGratuity
            };
            Client.Execute("Billing/AssignInvoiceGratuity", "POST", this.GenerateDictionaryFromSource(data));
        }

        public void AssignPaymentGratuity(string practiceMembershipUserName, string user, int patientBillId, List<BillingProvidersGratuity> providersGratuity)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                patientBillId = patientBillId,
                providersGratuity = providersGratuity
            };
            Client.Execute("Billing/AssignPaymentGratuity", "POST", this.GenerateDictionaryFromSource(data));
        }

        /// <summary>
        /// Uses the same four keys as GetPaymentMethods, differing only in route and response type.
        /// </summary>
        public BillingGetReceiptTokenResponse GetReceiptToken(string practiceMembershipUserName, string user, int invoiceId, int patientId)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId,
                patientId = patientId
            };
            var response = Client.Execute<BillingGetReceiptTokenResponse>("Billing/GetReceiptToken", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// addCellPhoneIntl is a separate bool from cellPhoneTo, and this method adds no prefix
        /// itself. The number is sent exactly as passed, alongside subject, message and
        /// patientCommunicationText.
        /// </summary>
        public void SendReceiptByText(string practiceMembershipUserName, string user, int invoiceId, int patientId, string cellPhoneTo, bool addCellPhoneIntl, string subject, string message, string patientCommunicationText)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId,
                patientId = patientId,
                cellPhoneTo = cellPhoneTo,
                addCellPhoneIntl = addCellPhoneIntl,
                subject = subject,
                message = message,
                patientCommunicationText = patientCommunicationText
            };
            Client.Execute("Billing/SendReceiptByText", "POST", this.GenerateDictionaryFromSource(data));
        }

        /// <summary>
        /// Two plural parameters go out under singular keys: serviceFacilityIds as
        /// serviceFacilityId and providerIds as providerId. Any optional filter left at its default
        /// still sends its key, with a null value.
        /// </summary>
        public BillingPatientFinancialHistoryTransactionsResponse GetBillingPatientFinancialHistoryTransactions(string practiceMembershipUserName, string user, int patientId, int page, int limit, List<string> transactionTypes = null, string search = null, DateTime? startDate = null, DateTime? endDate = null, List<int> serviceFacilityIds = null, List<int> providerIds = null)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                patientId = patientId,
                page = page,
                limit = limit,
                transactionTypes = transactionTypes,
                search = search,
                startDate = startDate,
                endDate = endDate,
                serviceFacilityId = serviceFacilityIds,
                providerId = providerIds
            };
            var response = Client.Execute<BillingPatientFinancialHistoryTransactionsResponse>("Billing/GetBillingPatientFinancialHistoryTransactions", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Takes typed BillingPatientFinancialHistoryTransactionType values instead of strings, and
        /// sends no page or limit keys. It uses the same singular facility and provider keys as the
        /// method above.
        /// </summary>
        public BillingPatientFinancialHistoryTransactionsResponse GetPatientFinancialHistoryTransactionsByTransactionTypes(string practiceMembershipUserName, string user, int patientId, List<BillingPatientFinancialHistoryTransactionType> transactionTypes, string search = null, DateTime? startDate = null, DateTime? endDate = null, List<int> serviceFacilityIds = null, List<int> providerIds = null)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                patientId = patientId,
                transactionTypes = transactionTypes,
                search = search,
                startDate = startDate,
                endDate = endDate,
                serviceFacilityId = serviceFacilityIds,
                providerId = providerIds
            };
            var response = Client.Execute<BillingPatientFinancialHistoryTransactionsResponse>("Billing/GetPatientFinancialHistoryTransactionsByTransactionTypes", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// limitForRecentItemsPurchases is passed on unchecked, so zero or a negative number
        /// reaches the server as given.
        /// </summary>
        public BillingGetPatientFinancialHistoryTotalsResponse GetPatientFinancialHistoryTotals(string practiceMembershipUserName, string user, int patientId, int limitForRecentItemsPurchases)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                patientId = patientId,
                limitForRecentItemsPurchases = limitForRecentItemsPurchases
            };
            var response = Client.Execute<BillingGetPatientFinancialHistoryTotalsResponse>("Billing/GetPatientFinancialHistoryTotals", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Sends the practice, user and invoice id, and returns the details response as received.
        /// </summary>
        public BillingGetInvoiceDetailsResponse GetInvoiceDetails(string practiceMembershipUserName, string user, int invoiceId)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId
            };
            var response = Client.Execute<BillingGetInvoiceDetailsResponse>("Billing/GetInvoiceDetails", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Posts to Billing/GetInvoiceGratuity. The response type name lacks the Billing prefix
        /// that most types here use.
        /// </summary>
        public GetInvoiceGratuityByProviderResponse GetInvoiceGratuityByProvider(string practiceMembershipUserName, string user, int invoiceId)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId
            };
            var response = Client.Execute<GetInvoiceGratuityByProviderResponse>("Billing/GetInvoiceGratuity", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// GetQuoteDetails and ConvertQuoteToInvoice send the same three keys, so only the route
        /// and the response type tell them apart.
        /// </summary>
        public BillingGetQuoteDetailsResponse GetQuoteDetails(string practiceMembershipUserName, string user, int quoteId)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                quoteId = quoteId
            };
            var response = Client.Execute<BillingGetQuoteDetailsResponse>("Billing/GetQuoteDetails", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        public BillingQuoteToInvoiceResponse ConvertQuoteToInvoice(string practiceMembershipUserName, string user, int quoteId)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                quoteId = quoteId
            };
            var response = Client.Execute<BillingQuoteToInvoiceResponse>("Billing/ConvertQuoteToInvoice", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// This is the only GET in the class. The request is wrapped under a single request key, as
        /// in the prepaid-item methods, and how that nested value is carried by a GET is left to
        /// Client.Execute.
        /// </summary>
        public BillingPatientPrepaidItemsResponse GetPatientPrepaidItems(BillingGetPatientPrepaidItemsRequest request)
        {
            var data = new
            {
                request = request,
            };

            var response = Client.Execute<BillingPatientPrepaidItemsResponse>("Billing/GetPatientPrepaidItems", "GET", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// This is the only DELETE here. computerUserName uses an inferred member name, so the key
        /// comes from the parameter name, and renaming the parameter changes the key.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse RemoveInvoicePackage(string practiceMembershipUserName, string user, int invoiceId, int packageId, int packageGroupId, string computerName, string computerUserName)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                invoiceId = invoiceId,
                packageId = packageId,
                packageGroupId = packageGroupId,
                computerName = computerName,
                computerUserName
            };
            var response = Client.Execute<BillingInvoiceItemsTotalsResponse>("Billing/RemoveInvoicePackage", "DELETE", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Sends the practice, user and package id, and returns the package items response as
        /// received.
        /// </summary>
        public BillingPackageItemsResponse GetPackageItems(string practiceMembershipUserName, string user, int packageId)
        {
            var data = new
            {
                practiceMembershipUserName = practiceMembershipUserName,
                user = user,
                packageId = packageId
            };
            var response = Client.Execute<BillingPackageItemsResponse>("Billing/GetPackageItems", "POST", this.GenerateDictionaryFromSource(data));
            return response;
        }

        /// <summary>
        /// Requests a bool result and drops it, so the caller cannot see a false outcome. The
        /// request is wrapped under a single request key.
        /// </summary>
        public void AddInvoiceItemsToWallet(BillingAddInvoiceItemsToWalletRequest request)
        {
            var data = new
            {
                request = request,
            };
            Client.Execute<bool>("Billing/AddInvoiceItemsToWallet", "POST", this.GenerateDictionaryFromSource(data));
        }

        /// <summary>
        /// The request-object forms post the request's properties as the dictionary, under the
        /// route named after the method.
        /// </summary>
        public void UnlockInvoice2(BillingUnlockInvoiceRequest request)
        {
            // This differs from the wrapped form used by AddInvoicePrepaidItem and
            // GetPatientPrepaidItems. Renaming a property on BillingUnlockInvoiceRequest changes
            // what is sent, whereas UnlockInvoice's keys are fixed in its anonymous object.
            Client.Execute("Billing/UnlockInvoice2", "POST", this.GenerateDictionaryFromSource(request));
        }

        /// <summary>
        /// The request-object counterpart of GetItems and GetItems2, posting to its own route and
        /// returning the same BillingItemsResponse type.
        /// </summary>
        public BillingItemsResponse GetItems3(BillingGetItemsRequest request)
        {
            return Client.Execute<BillingItemsResponse>("Billing/GetItems3", "POST", this.GenerateDictionaryFromSource(request));
        }

        /// <summary>
        /// The request-object counterpart of EditInvoiceProduct, posting to its own route and
        /// returning the same items-and-totals type.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse EditInvoiceProduct2(BillingEditInvoiceProductRequest request)
        {
            return Client.Execute<BillingInvoiceItemsTotalsResponse>("Billing/EditInvoiceProduct2", "POST", this.GenerateDictionaryFromSource(request));
        }
    }
}
