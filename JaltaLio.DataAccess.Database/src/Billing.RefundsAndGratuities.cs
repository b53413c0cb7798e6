/*
 * Handles the refund and gratuity side of billing: it refunds an invoice payment, lists an
 * invoice's payments with its totals, splits already-collected gratuity among providers for an
 * invoice or a single payment, and delivers receipts by token or text message. Every public method
 * validates its inputs, reads rows through the Client data services and reports any failed check
 * by throwing a plain Exception with a message, never by a return code. In AddRefund, the payment
 * is loaded through GetPaymentForRefund and the refund method row is validated. A Payrix processor
 * refund may then be requested, and only after that does InsertRefund record the refund. Both
 * gratuity methods refuse any new split whose rounded total differs from the gratuity already
 * stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public partial class Billing : DataAccessObject, IBilling
    {
        /// <summary>
        /// Write-off payments are refunded in full through a separate insert. Every other payment
        /// is refunded for the given amount, which must not exceed the payment's remaining amount,
        /// and a processor refund is requested first when the method and payment call for it.
        /// </summary>
        public void AddRefund(string practiceMembershipUserName, string user, int paymentId, DateTime refundDate, int refundMethodId, double amount, string notes, List<BillingRefundItem> items, string machineName, string computerName, string computerUserName)
        {
            // Null text arguments become empty strings, so InsertRefund always receives non-null
            // notes and machine details.
            if (notes == null)
            {
                notes = "";
            }

            if (machineName == null)
            {
                machineName = "";
            }

            if (computerName == null)
            {
                computerName = "";
            }

            if (computerUserName == null)
            {
                computerUserName = "";
            }

            if (paymentId <= 0)
            {
                throw new Exception("Payment id must be greater than 0");
            }

            BillingPaymentData payment;
            DataRow paymentRow;
            double paymentRemainingAmount;

            // GetPaymentForRefund fills three outputs: the payment model, its raw row and the
            // amount still refundable. The remaining amount is the upper bound checked below.
            this.GetPaymentForRefund(paymentId, out payment, out paymentRow, out paymentRemainingAmount);

            int patientId = Convert.ToInt32(paymentRow["PatientId"]);
            int invoiceId = Convert.ToInt32(paymentRow["PatientBillId"]);
            // CCPayment is compared against 2 in the Credit Card branch to decide whether a
            // terminal refund is attempted.
            int paymentCreditCardPayment = Convert.ToInt32(paymentRow["CCPayment"]);
            // Any RefundAmount above 0 blocks a terminal refund below.
            double refundAmount = Convert.ToDouble(paymentRow["RefundAmount"]);

            // A write-off refunds the whole payment.Amount and returns early, so refundMethodId,
            // amount, notes and items are neither validated nor used on this path.
            if (payment.MethodKey == "Write-Off")
            {
                Client.PatientBillPayments.InsertWriteOffRefund(paymentId, invoiceId, patientId, refundDate, payment.Amount, false);
                return;
            }
            else
            {
                // The checks run in order and the first failure wins. With 50 remaining, an amount
                // of 60 throws and an amount of exactly 50 passes, because the comparison is
                // strictly greater-than.
                if (refundMethodId <= 0)
                {
                    throw new Exception("Refund method is missing");
                }
                else if (amount <= 0)
                {
                    throw new Exception("Amount must be greater than 0");
                }
                else if (amount > paymentRemainingAmount)
                {
                    throw new Exception("Refund amount should not be greater than remaining payment amount");
                }
            }

            // The refund method row supplies the label and the flags that every later branch
            // depends on.
            DataRow paymentMethod = Client.PaymentMethods.GetById(refundMethodId);

            if (paymentMethod == null)
            {
                throw new Exception("Refund method not found");
            }

            string refundMethod = Convert.ToString(paymentMethod["Label"]);
            bool refundMethodIsCreditCard = Convert.ToBoolean(paymentMethod["CreditCardPaymentMethod"]);
            bool refundMethodIsOther = Convert.ToBoolean(paymentMethod["OtherPaymentMethod"]);
            bool refundMethodIsRefundOnly = Convert.ToBoolean(paymentMethod["RefundPaymentMethod"]);
            bool refundMethodIsDisabled = Convert.ToBoolean(paymentMethod["Disabled"]);

            // The label and the credit-card and other flags go to IsRefundMethodValid first.
            if (!this.IsRefundMethodValid(refundMethod, refundMethodIsCreditCard, refundMethodIsOther))
            {
                throw new Exception("Refund method not supported");
            }
            else if (!refundMethodIsRefundOnly && refundMethod != "SecurePayNOW")
            {
                throw new Exception("The method is not a refund method");
            }
            else if (refundMethodIsDisabled)
            {
                throw new Exception("Refund method is disabled");
            }

            // Both stay 0 unless a processor branch below sets them; both are passed to
            // InsertRefund.
            int ccRefund = 0;
            int payrixTransactionId = 0;

            // For "Credit Card", the terminal is called only when the practice has the
            // CreditCardNOW Payrix role and CCPayment is 2. Otherwise the refund is only recorded,
            // with ccRefund left at 0.
            if (refundMethod == "Credit Card")
            {
                if (Client.Practices.HasCreditCardNowPayrixRole() && paymentCreditCardPayment == 2)
                {
                    if (refundAmount > 0)
                    {
                        throw new Exception("Unable to refund this payment via CreditCardNOW. Please try another refund method. Message: The payment has a refund already");
                    }

                    // The payment date must be strictly earlier than the server's current date. A
                    // payment taken on day D cannot be refunded here on day D but can be on day
                    // D+1.
                    if (payment.PaymentDate.Date >= Client.JaltaLioClock.GetServerDateTime().Date)
                    {
                        throw new Exception("Unable to refund this payment via CreditCardNOW. Please try another refund method. Message: The payment date must precede the current date");
                    }

                    // A null row or a false Result both stop the refund before anything is
                    // recorded; a false Result reports the processor's Errors text.
                    DataRow voidResult = Client.Payrix.CreateTerminalRefund(paymentId, amount);

                    if (voidResult == null)
                    {
                        throw new Exception("Void failed, record not found.");
                    }

                    bool voidResultResult = Convert.ToBoolean(voidResult["Result"]);
                    string voidResultErrors = Convert.ToString(voidResult["Errors"]);

                    if (!voidResultResult)
                    {
                        throw new Exception("Unable to refund this payment via CreditCardNOW. Please try another refund method. Error: " + voidResultErrors);
                    }

                    ccRefund = 1; // terminal refund
                }
            }
            else if (refundMethod == "SecurePayNOW")
            {
                // A SecurePayNOW refund needs a PayrixCardOnFile payment, a positive Payrix
                // transaction id and the SecurePayNOW role, checked in that order.
                if (payment.MethodKey != "PayrixCardOnFile")
                {
                    throw new Exception("Unable to refund this payment via SecurePayNOW. Please try another refund method. Message: The payment was not a Payrix SecurePayNOW payment");
                }
                else if (payment.PayrixTransactionId <= 0)
                {
                    throw new Exception("Unable to refund this payment via SecurePayNOW. Please try another refund method. Message: Payrix transaction not found");
                }
                else if (!Client.Practices.HasCreditCardSecurePayNowPayrixRole())
                {
                    throw new Exception("Unable to refund this payment via SecurePayNOW. Please try another refund method. Message: Payrix SecurePayNOW is not enabled");
                }

                DataRow securePayNowRefund = Client.Payrix.CreateRefund(paymentId, amount);

                // The new transaction id is read before Result is checked, but it reaches
                // InsertRefund only when Result is true, because a false Result throws.
                payrixTransactionId = Convert.ToInt32(securePayNowRefund["PayrixTransactionId"]);

                string securePayNowRefundErrors = Convert.ToString(securePayNowRefund["Errors"]);
                bool securePayNowRefundResult = Convert.ToBoolean(securePayNowRefund["Result"]);

                if (!securePayNowRefundResult)
                {
                    throw new Exception("Unable to refund this payment via SecurePayNOW. Please try another refund method. Error: " + securePayNowRefundErrors);
                }
            }

            // Always 0 here; passed through to InsertRefund.
            int giftCardReferenceNumber = 0;

            // Each item becomes one row of Id, Quantity, Amount, Return and a fifth value of 0, so
            // the value order must match the schema's column order. A null items list throws when
            // enumerated.
            DataTable refundItemsDataTableSchema = Client.PatientBillPayments.GetRefundItemsDataTableSchema();

            foreach (BillingRefundItem refundItem in items)
            {
                refundItemsDataTableSchema.Rows.Add(refundItem.Id, refundItem.Quantity, refundItem.Amount, refundItem.Return, 0);
            }

            // By this point any processor refund has already been requested; the Refunded flag of
            // the returned row decides whether the call succeeds.
            DataRow insertRefundResult = Client.PatientBillPayments.InsertRefund(invoiceId, paymentId, refundMethodId, refundMethod, refundDate, amount, notes, false, ccRefund, "", "", "", giftCardReferenceNumber, payrixTransactionId, 0, refundItemsDataTableSchema, false, machineName, computerName, computerUserName, false, "");

            if (!Convert.ToBoolean(insertRefundResult["Refunded"]))
            {
                // A non-empty Message is appended, for example "Refund not applied. " followed by
                // the returned text.
                string exceptionErrorMessage = "Refund not applied";
                string resultMessage = Convert.ToString(insertRefundResult["Message"]);
                if (resultMessage != "")
                {
                    exceptionErrorMessage += ". " + resultMessage;
                }
                throw new Exception(exceptionErrorMessage);
            }
        }

        /// <summary>
        /// Maps the Procedure id to "Service" and the Product id to "Product"; any other id passes
        /// the given description back unchanged.
        /// </summary>
        private string GetInvoiceItemChargeType(int chargeTypeId, string description)
        {
            if (chargeTypeId == ChargeTypes.Procedure)
            {
                return "Service";
            }
            else if (chargeTypeId == ChargeTypes.Product)
            {
                return "Product";
            }
            else
            {
                return description;
            }
        }

        /// <summary>
        /// Inverse of the mapping above and case-insensitive, so "SERVICE" yields Procedure.
        /// Unsupported text throws, showing the lowercased value, and a null itemType throws at
        /// ToLower.
        /// </summary>
        private int GetInvoiceItemChargeTypeId(string itemType)
        {
            itemType = itemType.ToLower();
            if (itemType == "service")
            {
                return ChargeTypes.Procedure;
            }
            else if (itemType == "product")
            {
                return ChargeTypes.Product;
            }
            else
            {
                throw new Exception("Item type '" + itemType + "' not supported");
            }
        }

        /// <summary>
        /// Builds the invoice totals from the first row of the first table, rounding every money
        /// value to 2 places; CreditBalance is exposed as UnearnedIncome and Gratuity as
        /// TotalGratuity.
        /// </summary>
        public BillingPaymentsResponse GetInvoicePayments(string practiceMembershipUserName, string user, int invoiceId)
        {
            BillingPaymentsResponse response = new BillingPaymentsResponse();

            DataSet invoiceTotals = Client.PatientBills.GetTotalsById(invoiceId);

            if (invoiceTotals != null && invoiceTotals.Tables.Count > 0 && invoiceTotals.Tables[0].Rows.Count > 0)
            {
                DataRow invoiceRow = invoiceTotals.Tables[0].Rows[0];

                response.Invoice = new BillingInvoiceTotals
                {
                    Id = Convert.ToInt32(invoiceRow["PatientBillId"]),
                    InvoiceDate = Convert.ToDateTime(invoiceRow["BillDate"]),
                    Name = Convert.ToString(invoiceRow["BillName"]),
                    InvoiceTypeId = Convert.ToInt32(invoiceRow["InvoiceTypeId"]),
                    InvoiceType = Convert.ToString(invoiceRow["InvoiceType"]),
                    LocationId = Convert.ToInt32(invoiceRow["LocationId"]),
                    Location = Convert.ToString(invoiceRow["Location"]),
                    ProductLocationId = Convert.ToInt32(invoiceRow["ProductLocationId"]),
                    ProductLocation = Convert.ToString(invoiceRow["ProductLocation"]),
                    ProviderId = Convert.ToInt32(invoiceRow["ProviderId"]),
                    Provider = Convert.ToString(invoiceRow["Provider"]),
                    SellerUserId = Convert.ToInt32(invoiceRow["SellerUserId"]),
                    SellerUser = Convert.ToString(invoiceRow["SellerUser"]),
                    TotalCost = Math.Round(Convert.ToDouble(invoiceRow["TotalCost"]), 2),
                    TotalDiscount = Math.Round(Convert.ToDouble(invoiceRow["TotalDiscount"]), 2),
                    TotalTax = Math.Round(Convert.ToDouble(invoiceRow["TotalTax"]), 2),
                    TotalPaid = Math.Round(Convert.ToDouble(invoiceRow["TotalPaid"]), 2),
                    BalanceDue = Math.Round(Convert.ToDouble(invoiceRow["BalanceDue"]), 2),
                    UnearnedIncome = Math.Round(Convert.ToDouble(invoiceRow["CreditBalance"]), 2),
                    TotalGratuity = Math.Round(Convert.ToDouble(invoiceRow["Gratuity"]), 2)
                };
            }

            // An Id of 0 or less is treated as the invoice not being found.
            if (response.Invoice.Id <= 0)
            {
                throw new Exception("Invoice not found");
            }

            DataSet patientBillPayments = Client.PatientBillPayments.GetByPatientBillIdForBilling(invoiceId);

            if (patientBillPayments != null && patientBillPayments.Tables.Count > 0 && patientBillPayments.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow paymentRow in patientBillPayments.Tables[0].Rows)
                {
                    // GetPayment maps each row; kept payments stay in the order the rows come
                    // back.
                    BillingPaymentData payment = this.GetPayment(paymentRow);
                    if (!string.IsNullOrEmpty(payment.MethodKey)) //Not deleted
                    {
                        response.Payments.Add(payment);
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Redistributes the gratuity already stored on an invoice's payments among providers. The
        /// new split must total the same amount and is written as fresh allocation rows per payment
        /// and provider.
        /// </summary>
        public void AssignInvoiceGratuity(string practiceMembershipUserName, string user, int invoiceId, int patientId, List<BillingProvidersGratuity> providersGratuity)
        {
            if (providersGratuity == null || providersGratuity.Count <= 0)
            {
                throw new Exception("Providers gratuity not provided");
            }

            // Find returns the first offending entry, so a single bad provider id rejects the
            // whole list; a repeated provider id is not rejected.
            BillingProvidersGratuity invalidProviderId = providersGratuity.Find(g => g.ProviderId <= 0);

            if (invalidProviderId != null)
            {
                throw new Exception("All provider ids must be greater than 0");
            }

            BillingProvidersGratuity invalidGratuityAmount = providersGratuity.Find(g => g.Gratuity <= 0);

            if (invalidGratuityAmount != null)
            {
                throw new Exception("All gratuities must be greater than 0");
            }

            // Both totals are rounded to 2 places before comparing. For example, 12.50 + 7.50 =
            // 20.00 must equal a stored sum of 20.00.
            double newTotalGratuity = Math.Round(providersGratuity.Sum(g => g.Gratuity), 2);

            DataRow invoice = Client.PatientBills.GetById(invoiceId);

            if(invoice == null)
            {
                throw new Exception("Invoice not found");
            }

            int patientBillId = Convert.ToInt32(invoice["PatientBillId"]);

            // The invoice must belong to the given patient, or nothing is changed.
            if (Convert.ToInt32(invoice["PatientId"]) != patientId)
            {
                throw new Exception("Invoice does not belong to patient");
            }

            DataSet invoiceGratuity = Client.PatientBillPayments.GetWithGratuityByPatientBillId(patientBillId);

            if (invoiceGratuity == null || invoiceGratuity.Tables.Count <= 0 || invoiceGratuity.Tables[0].Rows.Count <= 0)
            {
                throw new Exception("Gratuity was not previously allocated");
            }

            // Compute with an empty filter sums the Gratuity column over every returned payment
            // row.
            double previouslyAllocatedGratuity = Math.Round(Convert.ToDouble(invoiceGratuity.Tables[0].Compute("SUM(Gratuity)", "")), 2);

            if (newTotalGratuity != previouslyAllocatedGratuity)
            {
                throw new Exception("Previously allocated gratuity does not match with the total gratuity");
            }

            // Existing allocations are deleted first, so the inserts below make up the complete
            // new split.
            Client.PatientBillPaymentGratuity.DeleteByPatientBillId(patientBillId);

            // Greedy fill: providers in list order draw on each payment's GratuityToReallocate in
            // row order. With payments A 15 and B 5 and providers P1 12 and P2 8, P1 takes 12 from
            // A, leaving 3, and P2 takes 3 from A and 5 from B.
            foreach (BillingProvidersGratuity g in providersGratuity)
            {
                double newGratuityAmountToAssign = Math.Round(g.Gratuity, 2);

                foreach (DataRow invoiceGratuityRow in invoiceGratuity.Tables[0].Rows)
                {
                    int patientBillPaymentId = Convert.ToInt32(invoiceGratuityRow["PatientBillPaymentId"]);
                    double gratuityToReallocate = Math.Round(Convert.ToDouble(invoiceGratuityRow["GratuityToReallocate"]), 2);

                    if (gratuityToReallocate > 0)
                    {
                        double allocate;
                        // The allocation is the smaller of what the provider still needs and what
                        // this payment still holds.
                        if (newGratuityAmountToAssign > gratuityToReallocate)
                        {
                            allocate = gratuityToReallocate;
                        }
                        else
                        {
                            allocate = newGratuityAmountToAssign;
                        }

                        Client.PatientBillPaymentGratuity.Insert(patientBillPaymentId, g.ProviderId, allocate);
                        newGratuityAmountToAssign -= allocate;
                        // The decremented value is written back into the in-memory row, so later
                        // providers see only what remains on this payment.
                        invoiceGratuityRow["GratuityToReallocate"] = gratuityToReallocate - allocate;

                        // Stops scanning payments once this provider's share is fully placed.
                        if (newGratuityAmountToAssign <= 0)
                        {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the gratuity split of a single payment. The submitted total must equal the
        /// stored Gratuity after rounding both to 2 places, as in the invoice-level
        /// version.
        /// </summary>
        public void AssignPaymentGratuity(string practiceMembershipUserName, string user, int paymentId, List<BillingProvidersGratuity> providersGratuity)
        {
            // The payment is loaded before the list is validated, so a missing payment is reported
            // ahead of any problem in the list.
            DataRow patientBillPayment = Client.PatientBillPayments.GetGratuityDatarowById(paymentId);

            if (patientBillPayment == null)
            {
                throw new Exception("Payment not found");
            }

            if (providersGratuity == null || providersGratuity.Count <= 0)
            {
                throw new Exception("Providers gratuity not provided");
            }

            BillingProvidersGratuity invalidProviderId = providersGratuity.Find(g => g.ProviderId <= 0);

            if (invalidProviderId != null)
            {
                throw new Exception("All provider ids must be greater than 0");
            }

            BillingProvidersGratuity invalidGratuityAmount = providersGratuity.Find(g => g.Gratuity <= 0);

            if (invalidGratuityAmount != null)
            {
                throw new Exception("All gratuities must be greater than 0");
            }

            if (Math.Round(Convert.ToDouble(patientBillPayment["Gratuity"]), 2) != Math.Round(providersGratuity.Sum(i => i.Gratuity), 2))
            {
                throw new Exception("Previously allocated gratuity does not match with the total gratuity");
            }

            // Rows of ProviderId and unrounded Amount are handed to Update, which receives the
            // whole split for this payment at once.
            DataTable gratuityTable = new DataTable();

            gratuityTable.Columns.AddRange(new DataColumn[] {
                new DataColumn("ProviderId", typeof(int)),
                new DataColumn("Amount", typeof(double))
            });

            foreach (BillingProvidersGratuity providerGratuity in providersGratuity)
            {
                if (providerGratuity.ProviderId > 0 && providerGratuity.Gratuity > 0)
                {
                    gratuityTable.Rows.Add(providerGratuity.ProviderId, providerGratuity.Gratuity);
                }
            }

            Client.PatientBillPaymentGratuity.Update(paymentId, gratuityTable);
        }

        /// <summary>
        /// Only returns the token after confirming that the invoice belongs to the patient; the
        /// token is requested by the PatientBillId read from the invoice row.
        /// </summary>
        public BillingGetReceiptTokenResponse GetReceiptToken(string practiceMembershipUserName, string user, int invoiceId, int patientId)
        {
            DataRow invoice = Client.PatientBills.GetById(invoiceId);
            if (invoice == null)
            {
                throw new Exception("Invoice not found");
            }

            int patientBillId = Convert.ToInt32(invoice["PatientBillId"]);

            if (Convert.ToInt32(invoice["PatientId"]) != patientId)
            {
                throw new Exception("Invoice does not belong to patient");
            }

            string receiptToken = Client.PatientBills.GetReceiptToken(patientBillId);

            return new BillingGetReceiptTokenResponse
            {
                ReceiptToken = new BillingReceiptToken
                {
                    Token = receiptToken
                }
            };
        }

        public void SendReceiptByText(string practiceMembershipUserName, string user, int invoiceId, int patientId, string cellPhoneTo, bool addCellPhoneIntl, string subject, string message, string patientCommunicationText)
        {
            // Any failure, validation included, resurfaces as a new Exception whose message
            // carries the prefix set in the catch below.
            try
            {
                if (string.IsNullOrEmpty(cellPhoneTo))
                {
                    throw new Exception("Cell phone number not provided");
                }

                if (string.IsNullOrEmpty(subject))
                {
                    throw new Exception("Subject not provided");
                }

                if (string.IsNullOrEmpty(message))
                {
                    throw new Exception("Message not provided");
                }

                // Empty communication text is allowed and becomes "" so the Replace calls below do
                // not fail on null.
                if (string.IsNullOrEmpty(patientCommunicationText))
                {
                    patientCommunicationText = "";
                }

                DataRow invoice = Client.PatientBills.GetById(invoiceId);
                if (invoice == null)
                {
                    throw new Exception("Invoice not found");
                }

                int patientBillId = Convert.ToInt32(invoice["PatientBillId"]);
                int invoicePatientId = Convert.ToInt32(invoice["PatientId"]);
                int incomeFacilityId = Convert.ToInt32(invoice["IncomeFacilityId"]);
                if (invoicePatientId != patientId)
                {
                    throw new Exception("Invoice does not belong to patient");
                }

                // The prefix is the patient's stored international code, or the default country
                // code when that is empty. A code of 44 and a number N give "+44N".
                if (addCellPhoneIntl)
                {
                    string patientCellIntl = Client.PatientPresentAddress.GetPatientCellIntl(invoicePatientId);
                    if (patientCellIntl.Length == 0)
                    {
                        patientCellIntl = Client.Cultures.GetDefaultCountryPhoneCode();
                    }
                    cellPhoneTo = "+" + patientCellIntl + cellPhoneTo;
                }

                string practiceDisplayName = Client.Practices.GetDisplayName();
                string invoiceLocation = Client.ServiceFacilities.GetNameById(incomeFacilityId);
                // The same two placeholders are filled in the subject, the message and the
                // communication text.
                subject = subject.Replace("[PracticeDisplayName]", practiceDisplayName).Replace("[InvoiceLocation]", invoiceLocation);
                message = message.Replace("[PracticeDisplayName]", practiceDisplayName).Replace("[InvoiceLocation]", invoiceLocation);
                patientCommunicationText = patientCommunicationText.Replace("[PracticeDisplayName]", practiceDisplayName).Replace("[InvoiceLocation]", invoiceLocation);

                // The SMS is sent before anything is recorded, and its messageId links the
                // communication record to the sent message.
                int smsMessageId = Convert.ToInt32(Client.Sms.SendCorrespondenceMessage(cellPhoneTo, message, true)["messageId"]);

                string systemLabel = "Text";
                // The communication method is looked up by the label "Text", and the communication
                // type by "Information" in the CommunicationType system list group.
                int communicationMethodId = Client.ListCommunicationMethods.GetIdByDescription(systemLabel);
                int information = Client.SystemList.GetIdBySystemListGroupIdAndSystemListLabel(SystemListGroup.CommunicationType, "Information");
                // The record is stamped with server time and tied to the invoice as a
                // PatientServiceBill related object.
                Client.PatientCommunications.Insert(patientId, Client.JaltaLioClock.GetServerDateTime(), patientCommunicationText, communicationMethodId, systemLabel, information, subject, 0, 0, PatientCommunicationsRelatedToObjectType.PatientServiceBill, patientBillId, smsMessageId);
            }
            catch (Exception ex)
            {
                throw new Exception("Send receipt by text error: " + ex.Message);
            }
        }
    }
}
