/*
 * Handles billing invoices for a patient. It loads the patient and their appointments, creates,
 * edits, retypes, copies, locks, unlocks, deletes and parks invoices, tracks which computers have
 * an invoice open, and counts the product, service and sales package catalog. Most public methods
 * validate their input first, then call Client subsystems such as Patients, PatientBills,
 * PatientChargeDetail and Storage, and map the returned DataSet rows into response objects by
 * column name. Shorter signatures forward to an overload with extra optional arguments or a
 * request object, so the behaviour lives in that overload. The catalog count builds its SQL by
 * replacing marker predicates such as WHERE 2=2 with extra filters before binding parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess.Database.Common;

namespace JaltaLio.DataAccess.Database
{
    public partial class Billing : DataAccessObject, IBilling, IDataAccessObject
    {
        /// <summary>
        /// Rejects an unknown patient id before any data is read. It then fills the patient block
        /// from the first billing-data row and adds one BillingAppointment per appointment row.
        /// When either query returns no rows, that part of the response is simply not filled and no
        /// error is raised.
        /// </summary>
        public BillingPatientAppointmentsResponse GetPatientAppointments(string practiceMembershipUserName, DateTime appointmentDate, int patientId, bool showAll)
        {
            if (!Client.Patients.Exists2(patientId))
            {
                throw new BadRequestException("InvalidId", string.Format("Patient Id {0} not found", patientId));
            }

            var response = new BillingPatientAppointmentsResponse();
            DataSet ds = Client.Patients.GetDataForBilling(patientId);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                DataRow row = ds.Tables[0].Rows[0];
                response.Patient.Id = Convert.ToInt32(row["PatientId"]);
                response.Patient.PhotoStorageId = Convert.ToInt32(row["PatientPhotoStorageId"]);
                response.Patient.FirstName = Convert.ToString(row["PatientFirstName"]);
                response.Patient.LastName = Convert.ToString(row["PatientLastName"]);
                response.Patient.FullName = Convert.ToString(row["PatientFullName"]);
                response.Patient.DateOfBirth = Convert.ToDateTime(row["PatientDob"]);
                response.Patient.Age = Convert.ToInt32(row["PatientAge"]);
                response.Patient.Sex = Convert.ToString(row["PatientSex"]);
                response.Patient.Transgender = Convert.ToBoolean(row["PatientTransgender"]);
                response.Patient.CellPhone = Convert.ToString(row["PatientCellPhone"]);
                // The validity flags are derived from the same raw column text that is returned,
                // so a stored number or address comes back even when its flag is false.
                response.Patient.CellPhoneValid = Sms.IsValidCellPhone(Convert.ToString(row["PatientCellPhone"]));
                response.Patient.HomePhone = Convert.ToString(row["PatientHomePhone"]);
                response.Patient.Email = Convert.ToString(row["PatientEmail"]);
                response.Patient.EmailValid = Email.IsValidEmail(Convert.ToString(row["PatientEmail"]));
                response.Patient.ReferallSource = Convert.ToString(row["PatientReferralSource"]);
            }

            // A thumbnail URL is requested only for a positive storage id, here 64 by 64 with a
            // last argument of 10; any other id leaves PhotoDownloadUrl unset.
            if (response.Patient.PhotoStorageId > 0)
            {
                response.Patient.PhotoDownloadUrl = Client.Storage.GetPresignedThumbnailUrl(response.Patient.PhotoStorageId, 64, 64, 10);
            }

            // Both flags simply follow showAll: true asks GetByPatient for canceled and referenced
            // appointments as well, and false asks for neither.
            bool includeCanceled = showAll ? true : false;
            bool includeReferences = showAll ? true : false;
            DataSet dsAppointments = Client.PatientAppointments.GetByPatient(appointmentDate, patientId, includeCanceled, includeReferences);
            if (dsAppointments != null && dsAppointments.Tables.Count > 0 && dsAppointments.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow row in dsAppointments.Tables[0].Rows)
                {
                    var appointment = new BillingAppointment
                    {
                        Id = Convert.ToInt32(row["PatApptId"]),
                        ApptDateTime = Convert.ToDateTime(row["PatApptDate"]),
                        CategoryId = Convert.ToInt32(row["PatApptCategoryId"]),
                        Category = Convert.ToString(row["PatApptCategory"]),
                        TypeId = Convert.ToInt32(row["PatApptEventTypeId"]),
                        Type = Convert.ToString(row["PatApptEventTypeName"]),
                        LocationId = Convert.ToInt32(row["PatApptServiceFacilityId"]),
                        LocationCode = Convert.ToString(row["PatApptServiceFacilityLocationCode"]),
                        LocationName = Convert.ToString(row["PatApptServiceFacilityName"]),
                        Provider = Convert.ToString(row["PatApptProvider"]),
                        TreatmentPathwayId = Convert.ToInt32(row["PatApptPatientTreatmentPlanId"]),
                        Status = Convert.ToString(row["PatApptStatus"])
                    };
                    response.Appointments.Add(appointment);
                }
            }
            return response;
        }

        /// <summary>
        /// Forwards with invoiceType, invoiceName and providerId at their defaults, so the invoice
        /// gets the ImmediateSale type number, a null name and provider id 0.
        /// </summary>
        public BillingAddInvoiceResponse AddInvoice(string practiceMembershipUserName, string user, int patientId, DateTime invoiceDate, int locationId, string provider, bool setAsOpenedOnComputer, string computerName)
            => AddInvoice2(practiceMembershipUserName, user, patientId, invoiceDate, locationId, provider, setAsOpenedOnComputer, computerName);

        /// <summary>
        /// Creates an invoice and returns the patient block plus the invoice as stored. The steps
        /// run in order: validate, read the patient, insert the bill, optionally register the
        /// computer, then re-read the totals row.
        /// </summary>
        public BillingAddInvoiceResponse AddInvoice2(string practiceMembershipUserName, string user, int patientId, DateTime invoiceDate, int locationId, string provider, bool setAsOpenedOnComputer, string computerName, string invoiceType = null, string invoiceName = null, int providerId = 0)
        {
            // Validation runs before anything is written: positive id, then an existing patient,
            // then a computer name, which is needed only when setAsOpenedOnComputer is true. Each
            // failure throws BadRequestException with its own code.
            if (patientId <= 0)
            {
                throw new BadRequestException("InvalidPatientId", "Patient Id must be greater than 0");
            }

            if (!Client.Patients.Exists2(patientId))
            {
                throw new BadRequestException("InvalidPatientId", string.Format("Patient Id {0} not found", patientId));
            }
            if (setAsOpenedOnComputer && string.IsNullOrEmpty(computerName))
            {
                throw new BadRequestException("ComputerNameNotProvided", "Computer name not provided");
            }

            // The type number defaults to that of ImmediateSale. A non-empty invoiceType must
            // equal ImmediateSale or PrepaidPackages exactly, case included; "immediatesale", for
            // example, throws.
            int invoiceTypeNumber = BillingInvoiceTypes.GetInvoiceTypeNumber("ImmediateSale");
            if (!string.IsNullOrEmpty(invoiceType))
            {
                if (invoiceType != "ImmediateSale" && invoiceType != "PrepaidPackages")
                {
                    throw new Exception("Invoice type not supported");
                }
                invoiceTypeNumber = BillingInvoiceTypes.GetInvoiceTypeNumber(invoiceType);
            }

            var response = new BillingAddInvoiceResponse();
            // Unlike GetPatientAppointments, this assigns a newly built BillingPatient from the
            // first row instead of setting fields one by one.
            DataSet ds = Client.Patients.GetDataForBilling(patientId);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                DataRow row = ds.Tables[0].Rows[0];
                response.Patient = new BillingPatient
                {
                    Id = Convert.ToInt32(row["PatientId"]),
                    PhotoStorageId = Convert.ToInt32(row["PatientPhotoStorageId"]),
                    FirstName = Convert.ToString(row["PatientFirstName"]),
                    LastName = Convert.ToString(row["PatientLastName"]),
                    FullName = Convert.ToString(row["PatientFullName"]),
                    DateOfBirth = Convert.ToDateTime(row["PatientDob"]),
                    Age = Convert.ToInt32(row["PatientAge"]),
                    Sex = Convert.ToString(row["PatientSex"]),
                    Transgender = Convert.ToBoolean(row["PatientTransgender"]),
                    CellPhone = Convert.ToString(row["PatientCellPhone"]),
                    CellPhoneValid = Sms.IsValidCellPhone(Convert.ToString(row["PatientCellPhone"])),
                    HomePhone = Convert.ToString(row["PatientHomePhone"]),
                    Email = Convert.ToString(row["PatientEmail"]),
                    EmailValid = Email.IsValidEmail(Convert.ToString(row["PatientEmail"])),
                    ReferallSource = Convert.ToString(row["PatientReferralSource"])
                };
            }

            if (response.Patient.PhotoStorageId > 0)
            {
                // Requests the same 64 by 64 thumbnail as GetPatientAppointments, but with 60 as
                // the last argument instead of 10.
                response.Patient.PhotoDownloadUrl = Client.Storage.GetPresignedThumbnailUrl(response.Patient.PhotoStorageId, 64, 64, 60);
            }
            // The bill is inserted before the computer registration and the totals read, because
            // both of those steps need the new id it returns.
            int newInvoiceId = Client.PatientBills.InsertFromBilling(patientId, invoiceDate, invoiceTypeNumber, locationId, provider, invoiceName, providerId);

            if (setAsOpenedOnComputer)
            {
                // Registers the new invoice as open on computerName, which makes it visible to
                // IsInvoiceOpenOnAnyComputer and IsInvoiceOpenOnAnotherComputer.
                Client.PatientBills.AddComputerToOpenedOnComputers(newInvoiceId, computerName);
            }

            // The response invoice is read back from the stored totals row rather than built from
            // the arguments. This way it carries the row's names, such as Location,
            // ProductLocation, Provider and SellerUser, alongside their ids.
            DataRow rowData = Client.PatientBills.GetTotalsById(newInvoiceId).Tables[0].Rows[0];
            response.Invoice = new BillingInvoice
            {
                Id = Convert.ToInt32(rowData["PatientBillId"]),
                InvoiceDate = Convert.ToDateTime(rowData["BillDate"]),
                Name = Convert.ToString(rowData["BillName"]),
                InvoiceTypeId = Convert.ToInt32(rowData["InvoiceTypeId"]),
                InvoiceType = Convert.ToString(rowData["InvoiceType"]),
                LocationId = Convert.ToInt32(rowData["LocationId"]),
                Location = Convert.ToString(rowData["Location"]),
                ProductLocationId = Convert.ToInt32(rowData["ProductLocationId"]),
                ProductLocation = Convert.ToString(rowData["ProductLocation"]),
                ProviderId = Convert.ToInt32(rowData["ProviderId"]),
                Provider = Convert.ToString(rowData["Provider"]),
                SellerUserId = Convert.ToInt32(rowData["SellerUserId"]),
                SellerUser = Convert.ToString(rowData["SellerUser"])
            };

            return response;
        }

        /// <summary>
        /// Treats a totals result whose invoice Id is zero or less as not found and throws a plain
        /// Exception; otherwise it returns that result unchanged.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse GetInvoice(string practiceMembershipUserName, int id)
        {
            BillingInvoiceItemsTotalsResponse response = GetInvoiceItemsTotals(id);
            if (response.Invoice.Id <= 0)
            {
                throw new Exception("Invoice not found");
            }
            return response;
        }

        /// <summary>
        /// Forwards with invoiceType left null, so the stored invoice type is kept.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse EditInvoice(string practiceMembershipUserName, string user, int id, DateTime invoiceDate, string name, int providerId, int sellerUserId, string computerName, string computerUserName)
            => EditInvoice2(practiceMembershipUserName, user, id, invoiceDate, name, providerId, sellerUserId, computerName, computerUserName);

        /// <summary>
        /// Edits only the name, date, provider, seller and optionally the type of an existing
        /// invoice, then returns freshly read totals. PatientBills.Update takes the full column
        /// set, so all other columns are first read from the stored bill and passed back as they
        /// are.
        /// </summary>
        public BillingInvoiceItemsTotalsResponse EditInvoice2(string practiceMembershipUserName, string user, int id, DateTime invoiceDate, string name, int providerId, int sellerUserId, string computerName, string computerUserName, string invoiceType = null)
        {
            DataRow drBill = Client.PatientBills.GetById(id);
            if (drBill == null)
            {
                throw new Exception("Invoice not found");
            }

            // These values come from the current bill row so that Update writes them back with
            // their current values; only the method's arguments replace stored data.
            DateTime billDate = Convert.ToDateTime(drBill["BillDate"]);
            int treatmentPathwayId1 = Convert.ToInt32(drBill["PatientTreatmentPlanId1"]);
            string comment = Convert.ToString(drBill["Comments"]);
            int productLocationId = Convert.ToInt32(drBill["ProductFacilityId"]);
            int procedureLocationId = Convert.ToInt32(drBill["ProcFacilityId"]);
            int anesthesiologsitId = Convert.ToInt32(drBill["AnesthesiologistId"]);
            int recoveryLocationId = Convert.ToInt32(drBill["RecoveryFacilityId"]);
            int nurseId = Convert.ToInt32(drBill["NurseId"]);
            int recoveryNights = Convert.ToInt32(drBill["RecoveryFacilityNights"]);
            double deposit = Convert.ToDouble(drBill["Deposit"]);
            int invoiceTypeId = Convert.ToInt32(drBill["InvoiceType"]);
            int locationId = Convert.ToInt32(drBill["IncomeFacilityId"]);
            int enAccountId1 = Convert.ToInt32(drBill["ENSAccountId"]);
            int patientInsuranceId1 = Convert.ToInt32(drBill["PatientInsuranceId"]);
            int patientInsuranceId2 = Convert.ToInt32(drBill["PatientInsuranceId2"]);
            DateTime admissionDate = Convert.ToDateTime(drBill["AdmissionDate"]);
            int enAccountId2 = Convert.ToInt32(drBill["ENSAccountId2"]);
            int claimFrequency1Id = Convert.ToInt32(drBill["ClaimFrequencyId1"]);
            int claimFrequency2Id = Convert.ToInt32(drBill["ClaimFrequencyId2"]);
            // These fallbacks, a fixed year-1900 date and amount 0, are used when the projected
            // income columns are NULL.
            DateTime projectedIncomeDate = new DateTime(1900, 1, 1);
            double projectedIncomeAmount = 0;
            // Keeps the stored type separately because invoiceTypeId may be overwritten below, and
            // both the package check and the regeneration test compare against it.
            int currentInvoiceType = Convert.ToInt32(drBill["InvoiceType"]);

            // An empty or null invoiceType keeps the stored type. Otherwise the same two names as
            // in AddInvoice2 are the only ones accepted.
            if (!string.IsNullOrEmpty(invoiceType))
            {
                if (invoiceType != "ImmediateSale" && invoiceType != "PrepaidPackages")
                {
                    throw new Exception("Invoice type not supported");
                }
                invoiceTypeId = BillingInvoiceTypes.GetInvoiceTypeNumber(invoiceType);

                // Blocks a switch only from stored type 1 to type 0, and only while the bill has
                // sales packages of the prepaid package type. For example, current 1 and new 0
                // with such a package throws, while current 1 and new 1, or current 0 and new 1,
                // passes.
                if (invoiceTypeId != currentInvoiceType && invoiceTypeId == 0 && currentInvoiceType == 1 && Client.PatientChargeDetail.HasSalesPackagePrepaidPackageType(id, BillQuoteFlags.Bill))
                {
                    throw new Exception("Package type(s) on invoice not supported on new invoice type");
                }
            }

            if (!drBill.IsNull("ProjectedIncomeDate"))
            {
                projectedIncomeDate = Convert.ToDateTime(drBill["ProjectedIncomeDate"]);
            }

            if (!drBill.IsNull("ProjectedIncomeAmount"))
            {
                projectedIncomeAmount = Convert.ToDouble(drBill["ProjectedIncomeAmount"]);
            }

            // noTaxReset is never set to true in this method, so Update always receives false for
            // it.
            bool noTaxReset = false;
            bool regenMonthlyCharges = false;

            // Monthly charges are regenerated when the calendar day of the invoice date changes or
            // the type number changes. Only the Date parts are compared, so moving the time within
            // the same day does not count.
            if (billDate.Date != invoiceDate.Date || invoiceTypeId != currentInvoiceType ||
                locationId != locationId || productLocationId != productLocationId)
            {
                regenMonthlyCharges = true;
            }

            // The arguments are positional and must match Update's order exactly. The editable
            // values name, invoiceDate, providerId, invoiceTypeId and sellerUserId sit among the
            // values carried over from the row.
            Client.PatientBills.Update(id, name, invoiceDate, treatmentPathwayId1, comment, providerId, productLocationId, procedureLocationId, anesthesiologsitId, recoveryLocationId,
                        nurseId, recoveryNights, deposit, invoiceTypeId, locationId, enAccountId1, patientInsuranceId1,
                        patientInsuranceId2, admissionDate, enAccountId2, claimFrequency1Id, claimFrequency2Id, sellerUserId,
                        projectedIncomeDate, projectedIncomeAmount, regenMonthlyCharges, noTaxReset,
                        computerName, computerUserName);

            // The totals are re-read after the update, so the response shows what was actually
            // stored.
            return GetInvoiceItemsTotals(id);
        }

        /// <summary>
        /// Changes only the type, with the same supported-name list and package rule as
        /// EditInvoice2. Here invoiceType is required: null or empty fails the supported-type check
        /// and throws.
        /// </summary>
        public void EditInvoiceType(string practiceMembershipUserName, string user, int invoiceId, string invoiceType)
        {
            DataRow drBill = Client.PatientBills.GetById(invoiceId);
            if (drBill == null)
            {
                throw new Exception("Invoice not found");
            }

            if (invoiceType != "ImmediateSale" && invoiceType != "PrepaidPackages")
            {
                throw new Exception("Invoice type not supported");
            }
            int newInvoiceTypeId = BillingInvoiceTypes.GetInvoiceTypeNumber(invoiceType);
            int currentInvoiceType = Convert.ToInt32(drBill["InvoiceType"]);

            if (newInvoiceTypeId != currentInvoiceType && newInvoiceTypeId == 0 && currentInvoiceType == 1 && Client.PatientChargeDetail.HasSalesPackagePrepaidPackageType(invoiceId, BillQuoteFlags.Bill))
            {
                throw new Exception("Package type(s) on invoice not supported on new invoice type");
            }

            Client.PatientBills.UpdateInvoiceType(invoiceId, newInvoiceTypeId);
        }

        /// <summary>
        /// Creates a new bill named after the source invoice, stamped with the server clock, with
        /// the requested type and the listed item ids. It returns the new id, date and name.
        /// </summary>
        public BillingInvoiceCopyResponse CopyInvoice(string practiceMembershipUserName, string user, int id, int newInvoiceType, List<int> itemsIdsToCopy)
        {
            DataRow drBill = Client.PatientBills.GetById(id);
            if (drBill == null)
            {
                throw new Exception("Invoice not found");
            }

            string billName = Convert.ToString(drBill["BillName"]);
            int billType = Convert.ToInt32(drBill["InvoiceType"]);
            // Only source invoices whose stored type is 0, 1 or 2 can be copied. The copy's own
            // type is whatever newInvoiceType is passed.
            if (billType != 0 && billType != 1 && billType != 2)
            {
                throw new Exception("Invoice type not supported");
            }

            DateTime invoiceDate = Client.JaltaLioClock.GetServerDateTime();
            // A source bill named Consult yields Copy of Consult, and an empty name yields just
            // the prefix.
            string newInvoiceName = "Copy of " + billName;
            int newInvoiceId = Client.PatientBills.InsertFromBill(newInvoiceName, Client.JaltaLioClock.GetServerDateTime(), id, BillQuoteFlags.Bill, newInvoiceType, itemsIdsToCopy, true);

            // The response is built from local values rather than re-read from the database.
            return new BillingInvoiceCopyResponse
            {
                InvoiceCopy = new BillingInvoiceCopy
                {
                    Id = newInvoiceId,
                    InvoiceDate = invoiceDate,
                    Name = newInvoiceName
                }
            };
        }

        /// <summary>
        /// Locks an invoice after checking, in order, that the bill exists, that it has a location
        /// and a provider, and that it has items. The database then decides whether this computer
        /// may lock it, and only after that does the lock process run and prepaid items get
        /// redeemed.
        /// </summary>
        public void LockInvoice(string practiceMembershipUserName, string user, int id, string computerName, string computerUserName)
        {
            DataRow drBill = Client.PatientBills.GetById(id);
            if (drBill == null)
            {
                throw new Exception("Invoice not found");
            }

            int patientId = Convert.ToInt32(drBill["PatientId"]);
            DateTime date = Convert.ToDateTime(drBill["BillDate"]);
            int type = Convert.ToInt32(drBill["InvoiceType"]);
            int incomeFacilityId = Convert.ToInt32(drBill["IncomeFacilityId"]);
            int productFacilityId = Convert.ToInt32(drBill["ProductFacilityId"]);
            int providerId = Convert.ToInt32(drBill["ProviderId"]);

            // A missing location or provider, stored as zero or less, stops the lock before any
            // item queries are run.
            if (incomeFacilityId <= 0)
            {
                throw new Exception("Location is missing");
            }
            if (providerId <= 0)
            {
                throw new Exception("Provider is missing");
            }

            // All three item queries run before the type test. Type 6 needs no items, while any
            // other type needs at least one product, service or prepaid item.
            bool hasProducts = Client.PatientChargeDetail.HasProductItems(id, BillQuoteFlags.Bill);
            bool hasServices = Client.PatientChargeDetail.HasProcedureItems(id, BillQuoteFlags.Bill);
            bool hasPrepaidItems = Client.PatientBillsPrepaidItems.InvoiceHasPrepaidItems(id);
            if (type != 6 && !hasProducts && !hasServices && !hasPrepaidItems)
            {
                throw new Exception("At least one service or product must be added");
            }
            // CanBeLockedById answers with a Result flag and a Message. When the flag is false,
            // the message is appended to the exception text, and nothing has been changed.
            DataRow dr = Client.PatientBills.CanBeLockedById(id, computerName);
            bool result = Convert.ToBoolean(dr["Result"]);
            if (!result)
            {
                throw new Exception("Invoice cannot be locked: " + Convert.ToString(dr["Message"]));
            }
            // Redeeming prepaid items comes after the lock process. UnlockInvoice2 with
            // UndoInvoiceItemsRedeemed set is the step that reverses it.
            Client.PatientBills.LockInvoiceProcess(patientId, id, type, date, false, computerName, computerUserName, false, false, true);
            Client.PatientBills.RedeemPrePaidItems(id, computerName, computerUserName);
        }

        /// <summary>
        /// Always asks UnlockInvoice2 to undo redeemed items as well, so unlocking through this
        /// signature also reverses the redemption done by LockInvoice.
        /// </summary>
        public void UnlockInvoice(string practiceMembershipUserName, string user, int id, string computerName, string computerUserName)
        {
            var request = new BillingUnlockInvoiceRequest
            {
                PracticeMembershipUserName = "",
                User = "",
                Id = id,
                ComputerName = computerName,
                ComputerUserName = computerUserName,
                UndoInvoiceItemsRedeemed = true
            };

            UnlockInvoice2(request);
        }

        /// <summary>
        /// Unlocks first and only then undoes redeemed items, mirroring LockInvoice, which locks
        /// before redeeming. Nothing is undone when UndoInvoiceItemsRedeemed is false.
        /// </summary>
        public void UnlockInvoice2(BillingUnlockInvoiceRequest request)
        {
            Client.PatientBills.UnlockById(request.Id, false, request.ComputerName, request.ComputerUserName, false);
            if (request.UndoInvoiceItemsRedeemed)
            {
                var undoInvoiceItemsRedeemedReq = new BillingUndoInvoiceItemsRedeemedRequest
                {
                    PracticeMembershipUserName = "",
                    User = "",
                    Id = request.Id,
                    ComputerName = request.ComputerName,
                    ComputerUserName = request.ComputerUserName
                };
                UndoInvoiceItemsRedeemed(undoInvoiceItemsRedeemedReq);
            }
        }

        /// <summary>
        /// A thin wrapper that passes the id and computer details straight to
        /// PatientBills.UndoItemsRedeemed.
        /// </summary>
        public void UndoInvoiceItemsRedeemed(BillingUndoInvoiceItemsRedeemedRequest request)
        {
            Client.PatientBills.UndoItemsRedeemed(request.Id, request.ComputerName, request.ComputerUserName);
        }

        /// <summary>
        /// The quote is created from the invoice before the invoice is deleted, because the copy
        /// reads from the bill that the delete removes.
        /// </summary>
        public void SaveInvoiceForLater(string practiceMembershipUserName, string user, int id, string computerName, string computerUserName)
        {
            Client.PatientQuotes.InsertFromInvoice(id);
            Client.PatientBills.DeleteById(id, false, computerName, computerUserName);
        }

        /// <summary>
        /// No existence check is done here; the id and computer details go straight to DeleteById
        /// with the same false flag used by SaveInvoiceForLater.
        /// </summary>
        public void DeleteInvoice(string practiceMembershipUserName, string user, int id, string computerName, string computerUserName)
        {
            Client.PatientBills.DeleteById(id, false, computerName, computerUserName);
        }

        /// <summary>
        /// Checks the computer name before the invoice's existence, the reverse of the two methods
        /// below, so a blank name is reported first here.
        /// </summary>
        public void CloseInvoiceOnComputer(string practiceMembershipUserName, string user, int id, string computerName)
        {
            if (string.IsNullOrEmpty(computerName))
            {
                throw new BadRequestException("ComputerNameNotProvided", "Computer name not provided");
            }

            if (!Client.PatientBills.ExistsById(id))
            {
                throw new Exception("Invoice not found");
            }

            Client.PatientBills.ClosePatientBillOnComputer(id, computerName);
        }

        /// <summary>
        /// Clears every open registration held by the given computer name in one call; no invoice
        /// id is involved.
        /// </summary>
        public void CloseAllOpenedInvoicesOnComputer(string practiceMembershipUserName, string user, string computerName)
        {
            if (string.IsNullOrEmpty(computerName))
            {
                throw new BadRequestException("ComputerNameNotProvided", "Computer name not provided");
            }
            Client.PatientBills.CloseAllOpenInvoicesOnComputer(computerName);
        }

        /// <summary>
        /// Returns IsOpen true with the raw computers string when any registration exists.
        /// Otherwise the response is returned exactly as constructed.
        /// </summary>
        public BillingInvoiceOpenedOnComputerResponse IsInvoiceOpenOnAnyComputer(string practiceMembershipUserName, string user, int invoiceId)
        {
            if (!Client.PatientBills.ExistsById(invoiceId))
            {
                throw new Exception("Invoice not found");
            }

            var response = new BillingInvoiceOpenedOnComputerResponse();

            string computers = Client.PatientBills.GetOpenedOnComputersById(invoiceId);
            if (!string.IsNullOrEmpty(computers))
            {
                response.IsOpen = true;
                response.ComputersName = computers;
            }
            return response;
        }

        public BillingInvoiceOpenedOnComputerResponse IsInvoiceOpenOnAnotherComputer(string practiceMembershipUserName, string user, int invoiceId, string computerName)
        {
            if (!Client.PatientBills.ExistsById(invoiceId))
            {
                throw new Exception("Invoice not found");
            }

            if (string.IsNullOrEmpty(computerName))
            {
                throw new BadRequestException("ComputerNameNotProvided", "Computer name not provided");
            }

            var response = new BillingInvoiceOpenedOnComputerResponse();

            var computers = new List<string>();
            // The name is upper-cased before the comparison. Matching computers are joined with a
            // semicolon and a space, so FRONT1 and FRONT2 give "FRONT1; FRONT2".
            if (Client.PatientBills.IsPatientBillOpenedOnAnotherComputer(invoiceId, computerName.ToUpper(), out computers))
            {
                response.IsOpen = true;
                response.ComputersName = string.Join("; ", computers);
            }
            return response;
        }

        /// <summary>
        /// Registers the invoice as open on this computer, after checking that the invoice exists
        /// and that a computer name was given.
        /// </summary>
        public void OpenInvoiceOnComputer(string practiceMembershipUserName, string user, int invoiceId, string computerName)
        {
            var response = new BillingSaveInvoiceComputerByIdResponse();

            if (!Client.PatientBills.ExistsById(invoiceId))
            {
                throw new Exception("Invoice not found");
            }

            if (string.IsNullOrEmpty(computerName))
            {
                throw new BadRequestException("ComputerNameNotProvided", "Computer name not provided");
            }

            // The registration call itself reports, through OpenedOnAnotherComputer, whether
            // another computer already has the invoice. When it does, the method throws with the
            // returned WarningMessage.
            DataRow dr = Client.PatientBills.AddComputerToOpenedOnComputers(invoiceId, computerName);
            bool openedOnAnotherComputer = Convert.ToBoolean(dr["OpenedOnAnotherComputer"]);
            if (openedOnAnotherComputer)
            {
                throw new Exception("Invoice cannot be updated as open: " + Convert.ToString(dr["WarningMessage"]));
            }
        }

        /// <summary>
        /// Returns the category names of enabled product and procedure categories together, sorted
        /// by name. With no rows, ItemCategories is left as the response constructs it.
        /// </summary>
        public BillingItemCategoriesResponse GetItemCategories(string practiceMembershipUserName)
        {
            var response = new BillingItemCategoriesResponse();
            DataSet ds = GetItemCategoriesQuery();
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                // UNION in the query already merges equal names, and Distinct again guarantees
                // that each name appears once in the list.
                response.ItemCategories = ds.Tables[0].AsEnumerable().Select(r => Convert.ToString(r["Name"])).Distinct().ToList();
            }
            return response;
        }

        /// <summary>
        /// Both halves keep only categories with Disabled = 0. A name used in both tables, such as
        /// one product category and one procedure category called Skin, comes back as a single row.
        /// </summary>
        private DataSet GetItemCategoriesQuery()
        {
            string sql = @"SELECT DISTINCT(name) AS Name 
                          FROM ProductCategories
                          WHERE Disabled = 0
                          UNION
                          SELECT DISTINCT(name) AS Name 
                          FROM ProcedureCategories
                          WHERE Disabled = 0
                          ORDER BY Name";

            return Client.GetDataSet(query: sql);
        }

        /// <summary>
        /// Forwards with invoiceId null.
        /// </summary>
        public BillingItemsResponse GetItems(string practiceMembershipUserName, string nameFilter, string itemType, List<string> categories, int locationId, int providerId, int page, int limit)
            => GetItems2(practiceMembershipUserName, nameFilter, itemType, categories, locationId, providerId, page, limit, null);

        /// <summary>
        /// Wraps the arguments in a request with blank request user fields and
        /// IncludePrepaidPackages set to true, so prepaid packages are always counted through this
        /// path.
        /// </summary>
        public BillingItemsResponse GetItems2(string practiceMembershipUserName, string nameFilter, string itemType, List<string> categories, int locationId, int providerId, int page, int limit, int? invoiceId = null)
        {
            var request = new BillingGetItemsRequest
            {
                RequestPracticeMembershipUserName = "",
                RequestUser = "",
                NameFilter = nameFilter,
                ItemType = itemType,
                Categories = categories,
                LocationId = locationId,
                ProviderId = providerId,
                Page = page,
                Limit = limit,
                InvoiceId = invoiceId,
                IncludePrepaidPackages = true
            };

            return GetItems3(request);
        }

        /// <summary>
        /// Fills TotalItems from the count query over the same filters, then loads one page of
        /// rows. This lets a caller compute the page count from TotalItems and Limit.
        /// </summary>
        public BillingItemsResponse GetItems3(BillingGetItemsRequest request)
        {
            var response = new BillingItemsResponse();
            response.TotalItems = GetTotalItemsQuery(request.NameFilter, request.ItemType, request.Categories, request.LocationId, request.ProviderId, request.IncludePrepaidPackages);

            // The first row of the page is Page times Limit. Page 0 starts at row 0, and page 2
            // with limit 25 starts at row 50.
            int rowIndex = request.Page * request.Limit;
            DataSet ds = GetItemsQuery(request.NameFilter, request.ItemType, request.Categories, request.LocationId, request.ProviderId, rowIndex, request.Limit, request.IncludePrepaidPackages);
            if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    var item = new BillingItem
                    {
                        ItemType = Convert.ToString(row["ItemType"]),
                        Id = Convert.ToInt32(row["Id"]),
                        Name = Convert.ToString(row["Name"]),
                        Category = Convert.ToString(row["Category"]),
                        Type = Convert.ToString(row["Type"]),
                        Manufacturer = Convert.ToString(row["Manufacturer"]),
                        SKU = Convert.ToString(row["SKU"]),
                        Price = Convert.ToDouble(row["Price"]),
                        ItemsNumber = Convert.ToInt32(row["ItemsNumber"]),
                        AssociatedWithCoverWell = Convert.ToBoolean(row["AssociatedWithCoverWell"]),
                    };
                    response.Items.Add(item);
                }
            }
            return response;
        }

        /// <summary>
        /// Counts catalog items matching the filters as one integer: products, plus services, plus
        /// sales packages. itemType, categories and includePrepaidPackages reshape the SQL text
        /// before it runs.
        /// </summary>
        private int GetTotalItemsQuery(string nameFilter, string itemType, List<string> categories, int locationId, int providerId, bool includePrepaidPackages)
        {
            // Each branch returns rows of TotalItems, and the outer SUM adds them. Products give
            // one COUNT row. Services are grouped by ProcedureId, so each matching procedure gives
            // a row of 1. Packages are grouped per package inside and then counted with COUNT(*).
            // So 10 products, 4 services and 3 packages give 17. The WHERE n=n predicates are
            // markers for the replacements below.
            string sql = @"
                        SELECT SUM(TotalItems) AS TotalItems FROM
                        (
                          SELECT COUNT(Prod.ProductId) AS TotalItems,
                          'Product' AS ItemType
                          FROM Products AS Prod
                          LEFT JOIN ProductCategories AS Cat ON(Cat.ProductCategoryId = Prod.ProductCategoryId)
                          LEFT JOIN SystemList ON(SystemList.SystemListId = Prod.ProductType AND SystemList.SystemListGroupId = 1 /*Product Type*/)
                          LEFT JOIN Recipients ON(Recipients.RecipientId = Prod.ManufacturerId)
                          WHERE 2=2 
                          AND Prod.Disabled = 0 
                          AND Prod.ProductName LIKE ?Name
                          UNION ALL
                          SELECT COUNT(DISTINCT Proc.ProcedureId) AS TotalItems,
                          'Service' AS ItemType
                          FROM Procedures AS Proc
                          LEFT JOIN ProcedureCategories AS Cat ON(Cat.ProcedureCategoryId = Proc.ProcedureCategoryId)
                          LEFT JOIN
                          (
                            SELECT ProcfeelocID, ProcedureID, ProviderID, ServiceFacilityID, FeeToPatient 
                            FROM ProcedureFeesByLocation 
                            WHERE FeeToPatient > 0 
                                AND (ServiceFacilityId = ?ServiceFacilityId OR ServiceFacilityId = -1) 
                                AND (ProviderId = 0 OR ProviderId = -1) 
                            ORDER BY ProcedureID, ProviderID DESC, ServiceFacilityID DESC
                          ) AS FeesByLoc ON(FeesByLoc.ProcedureId = Proc.ProcedureId)
                          WHERE 3=3 
                            AND Proc.Disabled = 0 
                            AND Proc.Name LIKE ?Name 
                          GROUP BY Proc.ProcedureId
                          UNION ALL
                          SELECT COUNT(*) AS TotalItems,
                          'Package' AS ItemType
                           FROM
                          (
                            SELECT COUNT(SalesPackages.SalesPackageId) AS TotalItems,
                            IFNULL(GROUP_CONCAT(DISTINCT SalesPackagesTypes.type SEPARATOR ','), -1) AS TypeInt
                            FROM SalesPackages 
                            INNER JOIN SalesPackageDetails ON SalesPackages.SalesPackageId = SalesPackageDetails.SalesPackageId
                            INNER JOIN SalesPackagesTypes ON SalesPackages.SalesPackageId = SalesPackagesTypes.SalesPackagesId 
                            WHERE 4=4
                                AND SalesPackages.Disabled = 0
                                AND (SalesPackages.StartDate IS NULL OR SalesPackages.StartDate <= CURRENT_DATE)
                                AND (SalesPackages.EndDate IS NULL OR SalesPackages.EndDate >= CURRENT_DATE)
                                AND SalesPackages.SalesPackageName LIKE ?Name
                            GROUP BY SalesPackageDetails.SalesPackageId
                            HAVING TypeInt IN('0', '1', '0,1')
                          ) AS Packages
                        ) AS Items
                        WHERE 1=1";

            // The lower-cased prefixes are mutually exclusive, so at most one filter is added. For
            // example, "Products" keeps only the Product branch, and a value matching none of the
            // prefixes counts all three branches.
            if (itemType.ToLower().StartsWith("product"))
            {
                sql = sql.Replace("WHERE 1=1", "WHERE 1=1 AND ItemType = 'Product'");
            }

            if (itemType.ToLower().StartsWith("service"))
            {
                sql = sql.Replace("WHERE 1=1", "WHERE 1=1 AND ItemType = 'Service'");
            }

            if (itemType.ToLower().StartsWith("package"))
            {
                sql = sql.Replace("WHERE 1=1", "WHERE 1=1 AND ItemType = 'Package'");
            }

            // By default, packages whose distinct type list is '0', '1' or '0,1' are counted.
            // Without prepaid packages, only packages whose list is exactly '0' remain.
            if (!includePrepaidPackages)
            {
                sql = sql.Replace("HAVING TypeInt IN('0', '1', '0,1')", "HAVING TypeInt IN('0')");
            }

            // The name filter is wrapped in wildcards for LIKE, so "cream" becomes "%cream%" and
            // an empty filter becomes "%%", which matches any non-null name. ?ServiceFacilityId
            // limits which fee rows are joined, to those for locationId or -1.
            var parameters = new Dictionary<string, object>
            {
                { "?Name", "%" + nameFilter + "%" },
                { "?ServiceFacilityId", locationId },
                { "?ProviderId", providerId }
            };

            // With an empty list, no category condition is added. Otherwise products and services
            // must have a category in the list, where an uncategorized item counts as the empty
            // name '', and the list is bound once as ??Categories for every IN clause.
            if (categories.Count > 0)
            {
                sql = sql.Replace("WHERE 2=2", "WHERE 2=2 AND IFNULL(Cat.Name, '') IN(??Categories)");
                sql = sql.Replace("WHERE 3=3", "WHERE 3=3 AND IFNULL(Cat.Name, '') IN(??Categories)");
                // A package qualifies when at least one of its detail lines is a procedure or a
                // product whose category is in the list. The charge type parameters make sure each
                // detail id is joined only to the table it belongs to.
                string sqlForPackages = @"SalesPackages.SalesPackageId IN(
                        SELECT sp.SalesPackageId
                        FROM SalesPackages AS sp
                        INNER JOIN SalesPackageDetails AS spd ON(spd.SalesPackageId = sp.SalesPackageId)
                        LEFT JOIN Procedures ON(Procedures.ProcedureId = spd.ProcedureProductId AND spd.ChargeTypeId = ?ChargeTypeProcedure)
                        LEFT JOIN ProcedureCategories ON(ProcedureCategories.ProcedureCategoryId = Procedures.ProcedureCategoryId)
                        LEFT JOIN Products ON(Products.ProductId = spd.Procedureproductid AND spd.ChargeTypeId = ?ChargeTypeProduct)
                        LEFT JOIN ProductCategories ON(ProductCategories.ProductCategoryId = Products.ProductCategoryId)
                        WHERE spd.ChargeTypeId IN(?ChargeTypeProcedure, ?ChargeTypeProduct)
	                        AND(IFNULL(ProcedureCategories.Name, '') IN(??Categories) OR IFNULL(ProductCategories.Name, '') IN(??Categories))
                        GROUP BY sp.SalesPackageId
                    )";
                sql = sql.Replace("WHERE 4=4", "WHERE 4=4 AND (" + sqlForPackages + ")");
                parameters.Add("??Categories", categories);
                parameters.Add("?ChargeTypeProcedure", ChargeTypes.Procedure);
                parameters.Add("?ChargeTypeProduct", ChargeTypes.Product);
            }
            // Runs the assembled SQL with the parameters and returns the summed count as an int.
            return Client.GetValue<int>(query: sql, parameters: parameters);
        }
    }
}
