/*
 * Records, reads, edits and prepares refunds of payments against patient invoices, using the
 * Client data services for storage and the Payrix services for card charges. Adding and editing
 * both take caller input through the same private helpers: overpayment validation, credit
 * allocation, payment-method id resolution and overpayment split. Reading, editing and refunding
 * all classify a stored payment row back into a BillingPaymentMethods key through the private
 * GetPayment. Card-in-hand payments take three calls: RequestPayrixCardInHandPayment starts a
 * terminal charge and returns a transaction id, GetPayrixCardInHandPaymentStatus polls it, and
 * AddInvoicePayment records it. Every rejected request is signalled by throwing a plain Exception
 * whose message describes the reason.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public partial class Billing : DataAccessObject, IBilling
    {
        /// <summary>
        /// Checks an overpayment amount and action against the payment method, throwing on the
        /// first rule broken. A zero overpayment passes whatever the action string is. A positive
        /// one needs an action from BillingOverPaymentActions.Values and a method that allows
        /// overpayment. Cash has no further limit on the action. Check and CreditCard allow only
        /// Credit or Gratuity. The two Payrix methods allow only Gratuity. Both AddInvoicePayment
        /// and EditPayment call this before touching any stored data.
        /// </summary>
        private void ValidateOverPayment(string method, double overPaymentAmount, string overPaymentAction)
        {
            // A negative amount is rejected even when the action is empty.
            if (overPaymentAmount < 0)
            {
                throw new Exception("Overpayment amount must not be a negative value");
            }
            else if (overPaymentAmount > 0 && !BillingOverPaymentActions.Values.Contains(overPaymentAction))
            {
                throw new Exception("Overpayment action not supported");
            }

            // Only Cash, Check, PayrixCardInHand, CreditCard and PayrixCardOnFile may carry an
            // overpayment. Credit, WriteOff, Other and any other key are rejected here when the
            // amount is positive.
            if (overPaymentAmount > 0 && method != BillingPaymentMethods.Cash &&
                method != BillingPaymentMethods.Check &&
                method != BillingPaymentMethods.PayrixCardInHand &&
                method != BillingPaymentMethods.CreditCard &&
                method != BillingPaymentMethods.PayrixCardOnFile)
            {
                throw new Exception("Overpayment not supported for this payment method");
            }
            else if (overPaymentAmount > 0 && (
                (method == BillingPaymentMethods.Check || method == BillingPaymentMethods.CreditCard) &&
                (overPaymentAction != BillingOverPaymentActions.Credit && overPaymentAction != BillingOverPaymentActions.Gratuity)))
            {
                // For Check or CreditCard, GiveChange is refused, so only Credit or Gratuity gets
                // this far.
                throw new Exception("Overpayment action not supported for this payment method");
            }
            else if (overPaymentAmount > 0 && (
                (method == BillingPaymentMethods.PayrixCardInHand || method == BillingPaymentMethods.PayrixCardOnFile) &&
                (overPaymentAction != BillingOverPaymentActions.Gratuity)))
            {
                // Card charges through Payrix may only turn the excess into gratuity. Cash is not
                // limited by any branch, so it can use any supported action, GiveChange included.
                throw new Exception("Overpayment action not supported for this payment method");
            }
        }

        /// <summary>
        /// Splits a payment amount across the patient's credit rows in the order the query returns
        /// them, taking as much as each row holds until the amount is used up. Each output row
        /// gives the bill the credit came from, the amount drawn from it and the patient. It
        /// returns null when the patient has no credit rows. If the rows hold less than the amount,
        /// every row is used in full and the shortfall is left unassigned.
        /// </summary>
        private DataTable GetCreditsToApply(int nPatientId, int nPatientBillId, double amount)
        {
            DataTable dtCreditAmounts = null;
            // The credit rows are looked up for this patient and passed the current bill id.
            DataSet dsCredits = Client.PatientCreditDetail.GetByPatientId(nPatientId, -1, nPatientBillId);
            if (dsCredits != null && dsCredits.Tables.Count > 0 && dsCredits.Tables[0].Rows.Count > 0)
            {
                double amountToApply = amount;

                dtCreditAmounts = new DataTable();
                // These three columns form the credits table that PatientBillPayments.Insert and
                // Update take alongside the payment.
                dtCreditAmounts.Columns.AddRange(new DataColumn[] { new DataColumn("PatientBillId", typeof(int)), new DataColumn("CreditAmount", typeof(double)), new DataColumn("PatientId", typeof(int)) });

                foreach (DataRow row in dsCredits.Tables[0].Rows)
                {
                    int nPatientBillIdFor = Convert.ToInt32(row["PatientBillId"]);
                    double dForAmount = Convert.ToDouble(row["Amount"]);
                    int nPatientIdFor = Convert.ToInt32(row["PatientId"]);

                    double dCreditAmount = 0;
                    // Each row gives the smaller of its own amount and what is still owed. For
                    // example, with 50 to apply and rows of 30 and 40, the first row gives 30 and
                    // leaves 20. The second row holds 40, which is at least 20, so it gives 20 and
                    // leaves 0.
                    if (dForAmount >= amountToApply)
                    {
                        dCreditAmount = amountToApply;
                    }
                    else
                    {
                        dCreditAmount = dForAmount;
                    }

                    dtCreditAmounts.Rows.Add(new object[] { nPatientBillIdFor, dCreditAmount, nPatientIdFor });

                    amountToApply -= dCreditAmount;

                    // The loop stops once nothing remains, so rows after that point get no entry
                    // in the table. A row whose amount is 0 still adds a zero entry and leaves the
                    // remainder unchanged.
                    if (amountToApply <= 0)
                    {
                        break;
                    }
                }
            }

            // Callers pass this value straight on as the credits table, so a patient with no
            // credit rows yields null rather than an empty table.
            return dtCreditAmounts;
        }

        /// <summary>
        /// Resolves the stored label (returned through the out parameter) and the PaymentMethods id
        /// for a method key. Other stores the caller's sub-method label. CreditCard and
        /// PayrixCardInHand both store the CreditCard label. PayrixCardOnFile stores its own label.
        /// Every other key, such as Cash, Check, Credit or WriteOff, stores the key string
        /// unchanged. For example, Other with sub-method X yields label X.
        /// </summary>
        private int GetPaymentMethodId(string method, string subMethod, int nPaymentMethodCreditCardId, out string strPaymentMethod)
        {
            strPaymentMethod = method;
            if (strPaymentMethod == BillingPaymentMethods.Other)
            {
                strPaymentMethod = subMethod;
            }
            else if (strPaymentMethod == BillingPaymentMethods.CreditCard)
            {
                strPaymentMethod = BillingPaymentMethods.GetLabel(BillingPaymentMethods.CreditCard);
            }
            else if (strPaymentMethod == BillingPaymentMethods.PayrixCardInHand)
            {
                // A card-in-hand payment is saved under the plain credit-card label.
                // GetPayment(DataRow) later tells it apart from a typed card payment by its PC
                // comment value, not by this label.
                strPaymentMethod = BillingPaymentMethods.GetLabel(BillingPaymentMethods.CreditCard);
            }
            else if (strPaymentMethod == BillingPaymentMethods.PayrixCardOnFile)
            {
                strPaymentMethod = BillingPaymentMethods.GetLabel(BillingPaymentMethods.PayrixCardOnFile);
            }

            int nPaymentMethodId = 0;
            // For CreditCard, the id already found by GetCreditCardId(subMethod) is used as is.
            // The label is not looked up again.
            if (method == BillingPaymentMethods.CreditCard)
            {
                nPaymentMethodId = nPaymentMethodCreditCardId;
            }
            else
            {
                // For every other key the id comes from a lookup by label. The third argument is
                // true only when the method is Other.
                nPaymentMethodId = Client.PaymentMethods.GetIdOrCreateByLabel(strPaymentMethod, strPaymentMethod, method == BillingPaymentMethods.Other ? true : false);
            }

            return nPaymentMethodId;
        }

        /// <summary>
        /// Turns a validated overpayment into exactly one of three outputs: change given, unearned
        /// income (stored as credit), or gratuity. All outputs start at zero or null, so a zero
        /// amount, or an action that matches none of the three branches, leaves them that way.
        /// Gratuity also produces a one-row details table that gives the whole amount to the
        /// invoice provider.
        /// </summary>
        private void GetOverPayment(double overPaymentAmount, string overPaymentAction, int nProviderId, out double dChangeGiven, out double dUnearnedIncome, out double dGratuity, out DataTable dtGratuityDetails)
        {
            dChangeGiven = 0;
            dUnearnedIncome = 0;
            dGratuity = 0;
            dtGratuityDetails = null;
            if (overPaymentAmount > 0)
            {
                if (overPaymentAction == BillingOverPaymentActions.GiveChange)
                {
                    dChangeGiven = overPaymentAmount;
                }
                else if (overPaymentAction == BillingOverPaymentActions.Credit)
                {
                    dUnearnedIncome = overPaymentAmount;
                }
                else if (overPaymentAction == BillingOverPaymentActions.Gratuity)
                {
                    dGratuity = overPaymentAmount;
                    dtGratuityDetails = new DataTable();
                    dtGratuityDetails.Columns.AddRange(new DataColumn[] { new DataColumn("ProviderId", typeof(int)), new DataColumn("Amount", typeof(double)) });
                    // The provider id comes from the caller. AddInvoicePayment and EditPayment
                    // both reject a gratuity when the invoice provider id is 0 or less, so this
                    // row always has a positive provider.
                    dtGratuityDetails.Rows.Add(new object[] { nProviderId, dGratuity });
                }
            }
        }

        // Payment Added Query Params:
        // -> PatientBillId - Invoice Id
        // -> PatientId
        // -> PaymentDate
        // -> Method - CreditCard, Check, Cash, etc.
        // -> SubMethod - Cash, Check, Credit Card Name, etc.
        // -> Amount
        // -> OverPaymentAmount
        // -> OverPaymentAction - GiveChange, Credits, Gratuity
        // -> Notes
        // -> MachineName
        // -> ComputerName
        // -> ComputerUserName
        // -> PayrixTransactionId

        public BillingAddInvoicePaymentResponse AddInvoicePayment(string practiceMembershipUserName, string user, int invoiceId, int patientId, string method, string subMethod, DateTime paymentDate, double amount, double overPaymentAmount, string overPaymentAction, string notes, string machineName, string computerName, string computerUserName, int payrixTransactionId)
        {
            // Null arguments are turned into empty strings so the Contains checks, the comparisons
            // and IsNullOrEmpty below all work on a non-null value.
            method = method ?? "";
            subMethod = subMethod ?? "";
            overPaymentAction = overPaymentAction ?? "";
            notes = notes ?? "";

            //validate parameters
            if (!BillingPaymentMethods.Values.Contains(method))
            {
                throw new Exception("Payment method not supported");
            }
            // A new payment must be strictly positive. EditPayment only rejects negatives, so an
            // edit can set an amount of 0.
            if (amount <= 0)
            {
                throw new Exception("Amount must be greater than 0");
            }
            if (method == BillingPaymentMethods.CreditCard && string.IsNullOrEmpty(subMethod))
            {
                throw new Exception("Credit card payment method is missing");
            }
            else if (method == BillingPaymentMethods.Other && string.IsNullOrEmpty(subMethod))
            {
                throw new Exception("Other payment method is missing");
            }
            else if (method == BillingPaymentMethods.PayrixCardInHand && payrixTransactionId <= 0)
            {
                // A card-in-hand payment records a charge that already happened on a terminal, so
                // the caller must supply its transaction id. For PayrixCardOnFile the id is
                // instead produced by the charge made further down, which overwrites this
                // parameter.
                throw new Exception("Payrix transaction id must be greater than 0");
            }

            //validate over payment
            ValidateOverPayment(method, overPaymentAmount, overPaymentAction);

            //validate credits
            if (method == BillingPaymentMethods.Credit)
            {
                // The credit balance is rounded to two decimals before the comparison. For
                // example, a balance of 25.004 becomes 25.00, so a payment of 25.00 is accepted
                // and a payment of 25.01 is rejected.
                if (amount > Math.Round(Client.PatientCreditDetail.GetCreditBalance(patientId), 2))
                {
                    throw new Exception("Payment amount exceeds the patient credit balance");
                }
            }

            //validate payrix card on file
            if (method == BillingPaymentMethods.PayrixCardOnFile)
            {
                // A card-on-file payment is refused early when no Payrix card is stored for the
                // patient, before any invoice checks or charge.
                if (Client.PayrixCreditCards.Get(patientId) == null)
                {
                    throw new Exception("Payrix card on file not found");
                }
            }

            //validate payment method for credit card: if Credit Card selected, get the correct CreditCardPaymentMethodId
            int nPaymentMethodCreditCardId = 0;
            if (method == BillingPaymentMethods.CreditCard)
            {
                // The sub-method is a card label, as listed by GetPayment for editing. A result of
                // 0 or less means no credit-card payment method has that label.
                nPaymentMethodCreditCardId = Client.PaymentMethods.GetCreditCardId(subMethod);
                if (nPaymentMethodCreditCardId <= 0)
                {
                    throw new Exception("Credit card payment method not found");
                }
            }
            //validate payment method for other: if Other selected, validate payment method id
            else if (method == BillingPaymentMethods.Other)
            {
                // The Other sub-method must name an existing Other payment method. Only the
                // existence check happens here; GetPaymentMethodId resolves the id later.
                if (!Client.PaymentMethods.ExistsOther(subMethod))
                {
                    throw new Exception("Other payment method not found");
                }
            }

            //validate invoice
            DataRow drInvoice = Client.PatientBills.GetById(invoiceId);
            // The invoice is loaded after every argument check. Its patient, type, provider and
            // income facility drive the checks below and the Payrix charge.
            if (drInvoice == null)
            {
                throw new Exception("Invoice not found");
            }
            int nPatientBillId = Convert.ToInt32(drInvoice["PatientBillId"]);
            int nInvoicePatientId = Convert.ToInt32(drInvoice["PatientId"]);
            int nInvoiceType = Convert.ToInt32(drInvoice["InvoiceType"]);
            int nInvoiceProviderId = Convert.ToInt32(drInvoice["ProviderId"]);
            int invoiceIncomeFacilityId = Convert.ToInt32(drInvoice["IncomeFacilityId"]);
            // The invoice must belong to the same patient as the payment. Only the Bill,
            // SalesPackage and Service invoice types are accepted.
            if (nInvoicePatientId != patientId)
            {
                throw new Exception("Invoice does not belong to patient");
            }
            else if (nInvoiceType != InvoiceTypes.Bill &&
                    nInvoiceType != InvoiceTypes.SalesPackage &&
                    nInvoiceType != InvoiceTypes.Service)
            {
                throw new Exception("Invoice type not supported");
            }
            else if (overPaymentAmount > 0 && overPaymentAction == BillingOverPaymentActions.Gratuity &&
                nInvoiceProviderId <= 0)
            {
                // A gratuity is assigned to the invoice provider, so the payment is refused when
                // the invoice has no positive provider id.
                throw new Exception("Invoice provider is missing");
            }

            // Over Payment
            double dChangeGiven = 0;
            double dUnearnedIncome = 0;
            double gratuity = 0;
            DataTable dtGratuityDetails = null;

            //Set PCComments
            int nPcComment = 0;
            // Card-in-hand payments are tagged with the PaxChargePAYRIX PC comment.
            // GetPayment(DataRow) relies on this tag to classify them again later.
            if (method == BillingPaymentMethods.PayrixCardInHand)
            {
                nPcComment = (int)PCCommentStatus.PaxChargePAYRIX;
                // With P standing for the PaxCharge comment, empty notes become P and notes "hi"
                // become "P: hi". EditPayment keeps the same form.
                notes = string.IsNullOrEmpty(notes) ? PayrixTransactionComment.PaxCharge : $"{PayrixTransactionComment.PaxCharge}: {notes}";
            }

            // Add Payment ACTION
            int nPaymentTypeId = Client.PaymentTypes.GetIdOrCreateByLabel("Payment");
            string strPaymentMethod;
            // The method id and label are resolved for every method, WriteOff included, although
            // the write-off insert below uses neither.
            int nPaymentMethodId = GetPaymentMethodId(method, subMethod, nPaymentMethodCreditCardId, out strPaymentMethod);
            // This only turns the already validated overpayment into the change, credit or
            // gratuity values that are saved with the payment.
            GetOverPayment(overPaymentAmount, overPaymentAction, nInvoiceProviderId, out dChangeGiven, out dUnearnedIncome, out gratuity, out dtGratuityDetails);

            //Get the credits to apply
            DataTable dtCredits = null;
            if (method == BillingPaymentMethods.Credit)
            {
                // Credits are drawn from the patient's credit rows only for the Credit method. For
                // every other method dtCredits stays null.
                dtCredits = GetCreditsToApply(patientId, nPatientBillId, amount);
            }

            // Make the Payrix Payment for the PayrixCardOnFile Method
            if (method == BillingPaymentMethods.PayrixCardOnFile)
            {
                string error;
                // The card on file is charged only after every validation has passed and before
                // anything is written. The charge covers the amount plus any gratuity. For
                // example, 80 with a 10 gratuity charges 90. The transaction id returned here
                // replaces the caller's payrixTransactionId and is stored with the payment.
                if (!Client.Payrix.CreatePayment(nInvoiceProviderId, invoiceIncomeFacilityId, patientId, nPatientBillId, amount + gratuity, out payrixTransactionId, out error))
                {
                    string errorMessage = "Payrix card on file payment error: ";
                    if (!string.IsNullOrEmpty(error))
                    {
                        errorMessage += error;
                    }
                    else
                    {
                        errorMessage += "Payment failed";
                    }
                    // The error text from Payrix is appended when present; otherwise a generic
                    // message is used.
                    throw new Exception(errorMessage);
                }
            }

            //add payment
            int nPatientBillPaymentId = 0;
            if (method == BillingPaymentMethods.WriteOff)
            {
                // A write-off is stored by its own insert, which takes only the bill, date,
                // amount, notes and patient. The method id, overpayment values and credits are not
                // passed.
                nPatientBillPaymentId = Client.PatientBillPayments.InsertWriteOff(nPatientBillId, paymentDate, amount, notes, false, false, patientId, false, null);
            }
            else
            {
                // Every other method goes through the general insert. It carries the resolved
                // method id and label, the change and unearned-income split, the PC comment, the
                // Payrix transaction id, the credits table, the machine and computer details, and
                // the gratuity with its provider details table.
                nPatientBillPaymentId = Client.PatientBillPayments.Insert(0, nPatientBillId, patientId, nInvoiceType,
                        paymentDate, nPaymentTypeId, nPaymentMethodId, strPaymentMethod,
                        amount, notes, 0, 0, 0,
                        dChangeGiven, dUnearnedIncome, nPcComment,
                        "", "", "", 0,
                        payrixTransactionId, dtCredits, machineName,
                        false, false, false, null,
                        false, computerName, computerUserName, false,
                        gratuity, dtGratuityDetails, "", 0, "",
                        0);
            }

            //get amount due after insert transaction
            DataRow drPatientBill = Client.PatientBills.GetForBillingPaymentAppliedById(nPatientBillId).Tables[0].Rows[0];
            // The balance due and the total gratuity are read back from the bill after the insert,
            // so the response reflects the newly stored payment. Both are rounded to two decimals.
            double dBalanceDue = Math.Round(Convert.ToDouble(drPatientBill["BalanceDue"]), 2);
            double totalGratuity = Math.Round(Convert.ToDouble(drPatientBill["Gratuity"]), 2);

            // Set up the response
            BillingAddInvoicePaymentResponse response = new BillingAddInvoicePaymentResponse() {
                Payment = new BillingPayment()
                {
                    Id = nPatientBillPaymentId
                },
                Invoice = new BillingPaymentInvoice()
                {
                    Id = nPatientBillId,
                    BalanceDue = dBalanceDue,
                    TotalGratuity = totalGratuity
                }
            };


            //get invoice providers
            DataSet dsProviders = Client.PatientBillPaymentGratuity.GetToAddByPatientBillId(nPatientBillId);
            // Each provider row for the bill is listed in the response. Nothing is added when the
            // query returns no table or no rows.
            if(dsProviders != null && dsProviders.Tables.Count > 0 && dsProviders.Tables[0].Rows.Count > 0)
            {
                foreach(DataRow drProvider in dsProviders.Tables[0].Rows)
                {
                    response.Invoice.Providers.Add(new BillingProvider()
                    {
                        Id = Convert.ToInt32(drProvider["ProviderId"]),
                        Provider = Convert.ToString(drProvider["Provider"])
                    });
                }
            }

            return response;
        }

        /// <summary>
        /// Maps a stored payment row back to a BillingPaymentMethods key, then fills the rest of
        /// the payment data. The checks run in a fixed order and the first match wins. Cash, Check,
        /// Credit and Write-Off are matched by label. Card on file is matched by its label together
        /// with a positive transaction id. Card in hand is matched by PC comment. After that come
        /// the credit-card flag and the Other flag. A row matching none of these leaves MethodKey
        /// unset and every other field at its default.
        /// </summary>
        private BillingPaymentData GetPayment(DataRow drPayment)
        {
            BillingPaymentData payment = new BillingPaymentData();
            // The label is lower-cased, and each literal below is lower-cased too, so the label
            // comparisons ignore case.
            string paymentMethod = Convert.ToString(drPayment["PaymentMethod"]).ToLower();
            bool isCreditCardPaymentMethod = Convert.ToBoolean(drPayment["CreditCardPaymentMethod"]);
            bool isOtherPaymentMethod = Convert.ToBoolean(drPayment["OtherPaymentMethod"]);
            int nPCCommentId = Convert.ToInt32(drPayment["CCPayment"]);
            int payrixTransactionId = Convert.ToInt32(drPayment["PayrixTransactionId"]);
            if (paymentMethod == "Cash".ToLower())
            {
                payment.MethodKey = BillingPaymentMethods.Cash;
            }
            else if (paymentMethod == "Check".ToLower())
            {
                payment.MethodKey = BillingPaymentMethods.Check;
            }
            else if (paymentMethod == "Credit".ToLower())
            {
                payment.MethodKey = BillingPaymentMethods.Credit;
            }
            else if (paymentMethod == "Write-Off".ToLower())
            {
                payment.MethodKey = BillingPaymentMethods.WriteOff;
            }
            else if (
                // Added the 0<payrixTransactionId cause there might be transactions with PaymentMethod=SecurePayNOW that were not done with Payrix payments
                (paymentMethod == BillingPaymentMethods.GetLabel(BillingPaymentMethods.PayrixCardOnFile).ToLower() && payrixTransactionId > 0)
            )
            {
                payment.MethodKey = BillingPaymentMethods.PayrixCardOnFile;
            }
            else if (nPCCommentId == (int)PCCommentStatus.PaxChargePAYRIX)
            {
                // The PC comment check comes before the credit-card flag check. A card-in-hand
                // payment, which GetPaymentMethodId stores under the credit-card label, is
                // therefore classified as card in hand even if its row also carries the
                // credit-card flag.
                payment.MethodKey = BillingPaymentMethods.PayrixCardInHand;
            }
            else if (isCreditCardPaymentMethod)
            {
                // The stored label, in its original case, becomes the sub-method, matching the
                // card labels that GetPayment offers for editing.
                payment.MethodKey = BillingPaymentMethods.CreditCard;
                payment.SubMethod = Convert.ToString(drPayment["PaymentMethod"]);
            }
            else if (isOtherPaymentMethod)
            {
                payment.MethodKey = BillingPaymentMethods.Other;
                payment.SubMethod = Convert.ToString(drPayment["PaymentMethod"]);
            }

            // The remaining fields are only read when a method was recognised. Callers check for
            // an empty MethodKey to reject rows that could not be classified.
            if (!string.IsNullOrEmpty(payment.MethodKey))
            {
                payment.Id = Convert.ToInt32(drPayment["PatientBillPaymentId"]);
                payment.MethodLabel = BillingPaymentMethods.GetLabel(payment.MethodKey);
                payment.PaymentDate = Convert.ToDateTime(drPayment["PaymentDate"]);
                // The amount, change given, unearned income (exposed as Credit), gratuity and
                // refund amount are all rounded to two decimals.
                payment.Amount = Math.Round(Convert.ToDouble(drPayment["Amount"]), 2);
                payment.ChangeGiven = Math.Round(Convert.ToDouble(drPayment["ChangeGiven"]), 2);
                payment.Credit = Math.Round(Convert.ToDouble(drPayment["UnearnedIncome"]), 2);
                payment.Gratuity = Math.Round(Convert.ToDouble(drPayment["Gratuity"]), 2);
                payment.Notes = Convert.ToString(drPayment["Comments"]);
                payment.PayrixTransactionId = payrixTransactionId;
                // The terminal is looked up only for a positive transaction id. With no
                // transaction the terminal is an empty string.
                payment.PayrixTerminal = payment.PayrixTransactionId > 0 ? Client.PayrixTransactions.GetRequestTerminalById(payment.PayrixTransactionId) : "";
                payment.Refund = Convert.ToBoolean(drPayment["Refund"]);
                payment.RefundAmount = Math.Round(Convert.ToDouble(drPayment["RefundAmount"]), 2);
            }

            return payment;
        }

        /// <summary>
        /// Returns one payment for display or editing. When includePaymentMethodsForEdit is set, it
        /// also lists the methods the payment may be switched to. A missing payment, a refund row
        /// or an unrecognised method makes it throw.
        /// </summary>
        public BillingPaymentResponse GetPayment(string practiceMembershipUserName, string user, int paymentId, bool includePaymentMethodsForEdit)
        {
            BillingPaymentResponse response = new BillingPaymentResponse();

            //validate payment
            DataRow drPayment = Client.PatientBillPayments.GetByIdForBilling(paymentId);
            if (drPayment == null)
            {
                throw new Exception("Payment not found");
            }
            // The patient id is read here so the patient's credit balance can be offered as a
            // payment method below.
            int nPatientId = Convert.ToInt32(drPayment["PatientId"]);

            response.Payment = GetPayment(drPayment);
            if (response.Payment.Credit > 0)
            {
                // The unearned-income part of an overpayment is taken off the shown amount. For
                // example, an amount of 120 with a credit of 20 is shown as 100.
                response.Payment.Amount -= response.Payment.Credit;
            }
            // The payment row is classified before the refund check, so a refund row still throws
            // here even though GetPayment(DataRow) filled it in.
            if (response.Payment.Refund)
            {
                throw new Exception("It is a refund");
            }
            if (string.IsNullOrEmpty(response.Payment.MethodKey))
            {
                throw new Exception("Payment method not supported");
            }

            //get payment methods
            if (includePaymentMethodsForEdit && response.Payment.MethodKey != BillingPaymentMethods.PayrixCardInHand && response.Payment.MethodKey != BillingPaymentMethods.PayrixCardOnFile && response.Payment.MethodKey != BillingPaymentMethods.WriteOff)
            {
                //credit
                double dCreditAvailable = Math.Round(Client.PatientCreditDetail.GetCreditBalance(nPatientId), 2);
                // Methods are not listed for card-in-hand, card-on-file or write-off payments,
                // because EditPayment only updates the comments or the write-off for those. Credit
                // is offered only when the rounded patient balance is positive, and the balance is
                // passed on as the available amount.
                if (dCreditAvailable > 0)
                {
                    response.PaymentMethods.Add(new BillingPaymentMethod()
                    {
                        Key = BillingPaymentMethods.Credit,
                        Enabled = true,
                        AvailableAmount = dCreditAvailable
                    });
                }

                //credit card
                DataSet dsCreditCards = Client.PaymentMethods.GetCreditCards();
                // Credit Card is offered only when at least one credit-card method exists. Each
                // card label becomes a sub-method.
                if(dsCreditCards != null && dsCreditCards.Tables.Count > 0 && dsCreditCards.Tables[0].Rows.Count > 0)
                {
                    BillingPaymentMethod paymentMethod = new BillingPaymentMethod()
                    {
                        Key = BillingPaymentMethods.CreditCard,
                        Enabled = true,
                        SubPaymentMethods = new List<BillingSubPaymentMethod>()
                    };
                    // The label serves as both key and label. EditPayment resolves the sub-method
                    // it gets back through GetCreditCardId(subMethod).
                    foreach (DataRow drCreditCard in dsCreditCards.Tables[0].Rows)
                    {
                        paymentMethod.SubPaymentMethods.Add(new BillingSubPaymentMethod()
                        {
                            Key = Convert.ToString(drCreditCard["Label"]),
                            Label = Convert.ToString(drCreditCard["Label"])
                        });
                    }
                    response.PaymentMethods.Add(paymentMethod);
                }

                //cash
                response.PaymentMethods.Add(new BillingPaymentMethod()
                {
                    Key = BillingPaymentMethods.Cash,
                    Enabled = true
                });

                //check
                response.PaymentMethods.Add(new BillingPaymentMethod()
                {
                    Key = BillingPaymentMethods.Check,
                    Enabled = true
                });

                //other
                DataSet dsOthers = Client.PaymentMethods.GetOthers();
                // Other is offered only when at least one Other method exists. Its labels are what
                // EditPayment later checks with ExistsOther.
                if(dsOthers != null && dsOthers.Tables.Count > 0 && dsOthers.Tables[0].Rows.Count > 0)
                {
                    BillingPaymentMethod paymentMethod = new BillingPaymentMethod()
                    {
                        Key = BillingPaymentMethods.Other,
                        Enabled = true,
                        SubPaymentMethods = new List<BillingSubPaymentMethod>()
                    };
                    foreach (DataRow drOther in dsOthers.Tables[0].Rows)
                    {
                        paymentMethod.SubPaymentMethods.Add(new BillingSubPaymentMethod()
                        {
                            Key = Convert.ToString(drOther["Label"]),
                            Label = Convert.ToString(drOther["Label"])
                        });
                    }
                    response.PaymentMethods.Add(paymentMethod);
                }
            }

            return response;
        }

        /// <summary>
        /// Starts a card-in-hand charge on a Payrix terminal for an invoice and returns the new
        /// transaction id. That id is what GetPayrixCardInHandPaymentStatus polls and what
        /// AddInvoicePayment requires for the card-in-hand method. Nothing is written to the
        /// payments table here.
        /// </summary>
        public BillingPayrixCardInHandPaymentRequestResponse RequestPayrixCardInHandPayment(string practiceMembershipUserName, string user, int invoiceId, int patientId, string terminal, double amount)
        {
            // The terminal and a positive amount are checked before any data is read.
            if (string.IsNullOrEmpty(terminal))
            {
                throw new Exception("Terminal not provided");
            }
            if (amount <= 0)
            {
                throw new Exception("Amount must be greater than 0");
            }

            //validate invoice
            DataRow drInvoice = Client.PatientBills.GetById(invoiceId);
            if (drInvoice == null)
            {
                throw new Exception("Invoice not found");
            }
            // The same ownership and invoice-type rules as in AddInvoicePayment apply. The
            // provider and income facility are passed on to the terminal charge.
            int nPatientBillId = Convert.ToInt32(drInvoice["PatientBillId"]);
            int nInvoicePatientId = Convert.ToInt32(drInvoice["PatientId"]);
            int nInvoiceType = Convert.ToInt32(drInvoice["InvoiceType"]);
            int nInvoiceProviderId = Convert.ToInt32(drInvoice["ProviderId"]);
            int invoiceIncomeFacilityId = Convert.ToInt32(drInvoice["IncomeFacilityId"]);
            if (nInvoicePatientId != patientId)
            {
                throw new Exception("Invoice does not belong to patient");
            }
            else if (nInvoiceType != InvoiceTypes.Bill &&
                    nInvoiceType != InvoiceTypes.SalesPackage &&
                    nInvoiceType != InvoiceTypes.Service)
            {
                throw new Exception("Invoice type not supported");
            }

            // The practice must have the Payrix role for card-in-hand payments before any terminal
            // request is made.
            if (!Client.Practices.HasCreditCardNowPayrixRole())
            {
                throw new Exception("CreditCardNOW Payrix is not enabled");
            }

            try
            {
                // Both a missing response and a false Result are turned into exceptions inside the
                // try.
                DataRow drPayrixResponse = Client.Payrix.CreateTerminalPayment(nPatientBillId, terminal, amount, nInvoiceProviderId, invoiceIncomeFacilityId);
                if(drPayrixResponse == null)
                {
                    throw new Exception("Payment failed, response not retrieved");
                }

                bool payrixResponseResult = Convert.ToBoolean(drPayrixResponse["Result"]);
                // The transaction id is read before Result is checked, so a failed response row
                // must still contain this column.
                int payrixTransactionId = Convert.ToInt32(drPayrixResponse["PayrixTransactionId"]);
                string payrixResponseErrors = Convert.ToString(drPayrixResponse["Errors"]);

                if (!payrixResponseResult)
                {
                    throw new Exception("Payment failed, error: " + payrixResponseErrors);
                }
                else
                {
                    return new BillingPayrixCardInHandPaymentRequestResponse(payrixTransactionId);
                }
            }
            catch(Exception ex)
            {
                // Every exception raised in the try, including the two thrown inside it, is
                // rethrown as a new Exception. Its message is the original message after the
                // "Payment failed, error: " prefix.
                throw new Exception("Payment failed, error: " + ex.Message);
            }
        }

        /// <summary>
        /// Reports the state of a terminal charge for polling. Only an invalid id and the "not
        /// found" case are thrown. Any other lookup failure is returned as an Error status with the
        /// exception message as the details.
        /// </summary>
        public BillingPayrixCardInHandPaymentStatusResponse GetPayrixCardInHandPaymentStatus(string practiceMembershipUserName, string user, int payrixTransactionId)
        {
            if (payrixTransactionId <= 0)
            {
                throw new Exception("Payrix transaction id must be greater than 0");
            }

            BillingPayrixCardInHandPaymentStatusResponse response = new BillingPayrixCardInHandPaymentStatusResponse();

            DataRow resultRow = null;
            try
            {
                resultRow = Client.Payrix.GetTerminalPayment(payrixTransactionId);
            }
            catch (Exception ex)
            {
                // The message is compared in lower case, so "not found" is recognised in any
                // casing and rethrown with its original text.
                if (ex.Message.ToLower() == "payrix transaction not found")
                {
                    throw new Exception(ex.Message);
                }

                response.Response.Status = BillingPayrixCardInHandPaymentStatus.Value.Error;
                response.Response.StatusDetails = ex.Message;
                return response;
            }

            // The status, approved amount and tip are read only after a successful lookup. The
            // result flag is tested first, so a false Result gives Failed whatever the status is.
            bool result = Convert.ToBoolean(resultRow["Result"]);
            int status = Convert.ToInt32(resultRow["Status"]);
            string statusDescription = Convert.ToString(resultRow["StatusDescription"]);
            double approved = Convert.ToDouble(resultRow["Approved"]);
            double tip = Convert.ToDouble(resultRow["Tip"]);
            string errors = Convert.ToString(resultRow["Errors"]);

            if (!result)
            {
                response.Response.Status = BillingPayrixCardInHandPaymentStatus.Value.Failed;
                response.Response.StatusDetails = errors;
            }
            else if (status == (int)PayrixTransactionStatus.Paused)
            {
                // A Paused transaction is reported as InProgress with no details, so the caller
                // can poll again.
                response.Response.Status = BillingPayrixCardInHandPaymentStatus.Value.InProgress;
            }
            else if (status != (int)PayrixTransactionStatus.Success)
            {
                response.Response.Status = BillingPayrixCardInHandPaymentStatus.Value.Denied;
                // Any other status that is not Success is Denied, with details built as status and
                // description joined by a hyphen. For example, status 7 with description D gives
                // "7-D".
                response.Response.StatusDetails = $"{status}-{statusDescription}";
            }
            else
            {
                // Only a successful transaction reports the approved amount and the tip.
                response.Response.Status = BillingPayrixCardInHandPaymentStatus.Value.Success;
                response.Response.Approved = approved;
                response.Response.Tip = tip;
            }

            return response;
        }

        // +OnEditPayment Query Params:
        // -> paymentId
        // -> method
        // -> subMethod
        // -> paymentDate
        // -> amount
        // -> overPaymentAmount
        // -> overPaymentAction
        // -> notes
        // -> machineName

        public void EditPayment(string practiceMembershipUserName, string user, int paymentId, string method, string subMethod, DateTime paymentDate, double amount, double overPaymentAmount, string overPaymentAction, string notes, string machineName)
        {
            // Null arguments are turned into empty strings, as in AddInvoicePayment.
            method = method ?? "";
            subMethod = subMethod ?? "";
            overPaymentAction = overPaymentAction ?? "";
            notes = notes ?? "";

            //validate parameters
            if (!BillingPaymentMethods.Values.Contains(method))
            {
                throw new Exception("Payment method not supported");
            }
            // Unlike a new payment, an edited amount may be 0. Nothing here checks the
            // card-in-hand transaction id.
            if (amount < 0)
            {
                throw new Exception("Amount cannot be negative");
            }
            if (method == BillingPaymentMethods.CreditCard && string.IsNullOrEmpty(subMethod))
            {
                throw new Exception("Credit card payment method is missing");
            }
            else if (method == BillingPaymentMethods.Other && string.IsNullOrEmpty(subMethod))
            {
                throw new Exception("Other payment method is missing");
            }

            //validate over payment
            ValidateOverPayment(method, overPaymentAmount, overPaymentAction);

            //validate payment
            DataRow drPayment = Client.PatientBillPayments.GetByIdForBilling(paymentId);
            // The payment row supplies the bill, patient, invoice provider, invoice type, stored
            // amount and status flags that every later check uses.
            if (drPayment == null)
            {
                throw new Exception("Payment not found");
            }
            int nPatientBillId = Convert.ToInt32(drPayment["PatientBillId"]);
            int nPatientId = Convert.ToInt32(drPayment["PatientId"]);
            int nInvoiceProviderId = Convert.ToInt32(drPayment["InvoiceProviderId"]);
            int invoiceType = Convert.ToInt32(drPayment["InvoiceType"]);
            double dPaymentAmount = Convert.ToDouble(drPayment["Amount"]);
            bool refund = Convert.ToBoolean(drPayment["Refund"]);
            bool insurancePayment = Convert.ToBoolean(drPayment["InsurancePayment"]);
            // A payment whose deleted user id is positive counts as deleted and cannot be edited.
            // Refund rows and insurance payments are refused as well.
            bool isDeleted = Convert.ToInt32(drPayment["DeletedUserId"]) > 0;

            if (invoiceType != InvoiceTypes.Bill &&
                    invoiceType != InvoiceTypes.SalesPackage &&
                    invoiceType != InvoiceTypes.Service)
            {
                throw new Exception("Invoice type not supported");
            }

            if (refund)
            {
                throw new Exception("It is a refund");
            }
            if (insurancePayment)
            {
                throw new Exception("It is an insurance payment");
            }
            if(isDeleted)
            {
                throw new Exception("Payment is deleted");
            }

            // The stored payment is classified first. What the edit may change depends on the
            // current method, not on the requested method.
            BillingPaymentData payment = GetPayment(drPayment);
            if (string.IsNullOrEmpty(payment.MethodKey))
            {
                throw new Exception("Payment method not supported to be edited");
            }

            //validate edit payment methods
            if (payment.MethodKey == BillingPaymentMethods.PayrixCardInHand)
            {
                // For card-in-hand payments only the notes change, and they keep the PaxCharge
                // prefix. Notes equal to P are kept, empty notes become P, and anything else gets
                // a single "P: " prefix.
                if (notes != PayrixTransactionComment.PaxCharge)
                {
                    if (string.IsNullOrEmpty(notes))
                    {
                        notes = PayrixTransactionComment.PaxCharge;
                    }
                    else
                    {
                        // Every "P: " already in the text is stripped before the prefix is added
                        // again, so "P: hi" stays "P: hi" and is not doubled.
                        notes = notes.Replace($"{PayrixTransactionComment.PaxCharge}: ", "");
                        notes = $"{PayrixTransactionComment.PaxCharge}: {notes}";
                    }
                }

                // The method, date, amount and overpayment arguments are not applied to
                // card-in-hand or card-on-file payments; only the comments are updated.
                Client.PatientBillPayments.UpdateComments(paymentId, notes);
            }
            else if (payment.MethodKey == BillingPaymentMethods.PayrixCardOnFile)
            {
                Client.PatientBillPayments.UpdateComments(paymentId, notes);
            }
            else if (payment.MethodKey == BillingPaymentMethods.WriteOff)
            {
                // A write-off keeps its method. Both the stored amount and the new amount are
                // passed, together with the new date and notes.
                Client.PatientBillPayments.UpdateWriteOff(paymentId, nPatientBillId, paymentDate, dPaymentAmount, amount, notes, nPatientId, false);
            }
            else if (payment.MethodKey == BillingPaymentMethods.Credit ||
                payment.MethodKey == BillingPaymentMethods.CreditCard ||
                payment.MethodKey == BillingPaymentMethods.Cash ||
                payment.MethodKey == BillingPaymentMethods.Check ||
                payment.MethodKey == BillingPaymentMethods.Other)
            {
                // Payments made with Credit, CreditCard, Cash, Check or Other can be switched only
                // among these same five methods. Asking to move to a Payrix method or to WriteOff
                // throws.
                if (method == BillingPaymentMethods.Credit ||
                method == BillingPaymentMethods.CreditCard ||
                method == BillingPaymentMethods.Cash ||
                method == BillingPaymentMethods.Check ||
                method == BillingPaymentMethods.Other)
                {
                    //validate credits
                    DataTable dtCredits = null;
                    if (method == BillingPaymentMethods.Credit)
                    {
                        double dPatientCreditAvailable = Math.Round(Client.PatientCreditDetail.GetCreditBalance(nPatientId), 2);
                        // When the payment is already a Credit payment, its own rounded amount is
                        // added back to the balance so that saving it again does not fail for lack
                        // of credit. For example, with a balance of 10 and a current credit
                        // payment of 40, a new amount of 45 is allowed and 55 is not.
                        if (payment.MethodKey == BillingPaymentMethods.Credit)
                        {
                            dPatientCreditAvailable += payment.Amount;
                        }
                        if (amount > dPatientCreditAvailable)
                        {
                            throw new Exception("Payment amount exceeds the patient credit balance");
                        }

                        // The credits are reallocated for the new amount using the same greedy
                        // split as a new payment.
                        dtCredits = GetCreditsToApply(nPatientId, nPatientBillId, amount);
                    }

                    //validate payment method for credit card: if Credit Card selected, get the correct CreditCardPaymentMethodId
                    int nPaymentMethodCreditCardId = 0;
                    if (method == BillingPaymentMethods.CreditCard)
                    {
                        nPaymentMethodCreditCardId = Client.PaymentMethods.GetCreditCardId(subMethod);
                        if (nPaymentMethodCreditCardId <= 0)
                        {
                            throw new Exception("Credit card payment method not found");
                        }
                    }
                    //validate payment method for other: if Other selected, validate payment method id
                    else if (method == BillingPaymentMethods.Other)
                    {
                        if (!Client.PaymentMethods.ExistsOther(subMethod))
                        {
                            throw new Exception("Other payment method not found");
                        }
                    }

                    // Update Payment ACTION
                    int nPaymentTypeId = Client.PaymentTypes.GetIdOrCreateByLabel("Payment");
                    string strPaymentMethod;
                    int nPaymentMethodId = GetPaymentMethodId(method, subMethod, nPaymentMethodCreditCardId, out strPaymentMethod);
                    // The gratuity provider comes from the payment row's invoice provider id. This
                    // check runs after the method id is resolved.
                    if (overPaymentAmount > 0 && overPaymentAction == BillingOverPaymentActions.Gratuity && nInvoiceProviderId <= 0)
                    {
                        throw new Exception("Invoice provider is missing");
                    }
                    double dChangeGiven = 0;
                    double dUnearnedIncome = 0;
                    double gratuity = 0;
                    DataTable dtGratuityDetails = null;
                    GetOverPayment(overPaymentAmount, overPaymentAction, nInvoiceProviderId, out dChangeGiven, out dUnearnedIncome, out gratuity, out dtGratuityDetails);

                    // The general update replaces the date, type, method id and label, amount,
                    // notes, credits table and overpayment split. The overpayment is recalculated
                    // from the new arguments.
                    Client.PatientBillPayments.Update(paymentId, paymentDate, nPaymentTypeId, nPaymentMethodId, strPaymentMethod,
                        amount, notes, 0, 0, 0, 0,
                        "", "", "", 0, 0,
                        dtCredits, machineName, false,
                        null, false, "", "", false,
                        dChangeGiven, dUnearnedIncome, gratuity, dtGratuityDetails,
                        "", 0, "");
                }
                else
                {
                    throw new Exception("Payment method not supported");
                }
            }
            else
            {
                throw new Exception("Payment method not supported to be edited");
            }
        }

        // +GetPaymentDataForRefund Query Params:
        // -> paymentId

        public BillingPaymentDataForRefundResponse GetPaymentDataForRefund(string practiceMembershipUserName, string user, int paymentId)
        {
            // GetPaymentForRefund runs all the refund checks and throws before any refund data is
            // built.
            BillingPaymentData payment;
            GetPaymentForRefund(paymentId, out payment, out DataRow drPayment, out double remainingPaymentAmount);

            int nInvoiceId = Convert.ToInt32(drPayment["PatientBillId"]);
            int nPatientId = Convert.ToInt32(drPayment["PatientId"]);
            // The row's credit-card flag, or a card-on-file payment, asks GetRefundMethods to
            // include the Payrix credit card.
            bool isCreditCard = Convert.ToBoolean(drPayment["CreditCardPaymentMethod"]);

            BillingPaymentDataForRefundResponse response = new BillingPaymentDataForRefundResponse();
            response.Payment.Id = payment.Id;
            response.Payment.MethodKey = payment.MethodKey;
            response.Payment.MethodLabel = payment.MethodLabel;
            response.Payment.SubMethod = payment.SubMethod;
            response.Payment.PaymentDate = payment.PaymentDate;
            response.Payment.Amount = payment.Amount;
            response.Payment.RefundAmount = payment.RefundAmount;

            //get the list of methods for refund
            bool includePayrixCreditCard = isCreditCard || payment.MethodKey == BillingPaymentMethods.PayrixCardOnFile;
            // Each method returned is kept only if IsRefundMethodValid accepts its label and
            // flags, and each keeps its stored id.
            DataSet dsRefundMethods = Client.PaymentMethods.GetRefundMethods(includePayrixCreditCard);
            if (dsRefundMethods != null && dsRefundMethods.Tables.Count > 0 && dsRefundMethods.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow drRefundMethod in dsRefundMethods.Tables[0].Rows)
                {
                    int nRefundMethodId = Convert.ToInt32(drRefundMethod["PaymentMethodId"]);
                    string strRefundMethod = Convert.ToString(drRefundMethod["Label"]);
                    bool refundMethodIsCreditCard = Convert.ToBoolean(drRefundMethod["CreditCardPaymentMethod"]);
                    bool refundMethodIsOther = Convert.ToBoolean(drRefundMethod["OtherPaymentMethod"]);

                    if (IsRefundMethodValid(strRefundMethod, refundMethodIsCreditCard, refundMethodIsOther))
                    {
                        response.RefundMethods.Add(new BillingRefundMethod()
                        {
                            Id = nRefundMethodId,
                            Label = strRefundMethod
                        });
                    }
                }
            }

            // We display the option "Credit Card" if the payment "PayrixCardInHand"
            // was made before the current server date.
            if (payment.MethodKey == BillingPaymentMethods.PayrixCardInHand)
            {
                bool displayCreditCardOption = false;

                // Only the date parts are compared, so a card-in-hand payment made today on the
                // server clock falls into the branch that removes the Credit Card option.
                if (Client.JaltaLioClock.GetServerDateTime().Date > payment.PaymentDate.Date)
                {
                    displayCreditCardOption = true;
                }

                string pmtMethodCreditCard = "Credit Card";
                if (displayCreditCardOption)
                {
                    // The Credit Card option is added only when a method with that label is found
                    // with a positive id.
                    int refundMethodCreditCardId = Client.PaymentMethods.GetIdByLabel(pmtMethodCreditCard, pmtMethodCreditCard, true, false, false);
                    if (refundMethodCreditCardId > 0)
                    {
                        var refundMethodCreditCard = new BillingRefundMethod()
                        {
                            Id = refundMethodCreditCardId,
                            Label = pmtMethodCreditCard
                        };
                        // A method already in the list is not added twice. The list is re-sorted
                        // by label only after an addition.
                        if (!response.RefundMethods.Exists(r => r.Id == refundMethodCreditCard.Id))
                        {
                            response.RefundMethods.Add(refundMethodCreditCard);
                            response.RefundMethods.Sort((x, y) => x.Label.CompareTo(y.Label));
                        }
                    }
                }
                else
                {
                    // We should remove the existing "Credit Card" option.
                    int index = response.RefundMethods.FindIndex(r => r.Label == pmtMethodCreditCard);
                    if (index >= 0)
                    {
                        // FindIndex locates only the first entry with that label, so only that
                        // entry is removed.
                        response.RefundMethods.RemoveAt(index);
                    }
                }
            }
            // We add the option "SecurePayNOW" for a "PayrixCardOnFile" payment
            // when SecurePayNOW is enabled and the patient has a card on file.
            else if (payment.MethodKey == BillingPaymentMethods.PayrixCardOnFile &&
                Client.Practices.HasCreditCardSecurePayNowRole() &&
                Client.Practices.HasCreditCardSecurePayNowPayrixRole() &&
                Client.PayrixCreditCards.Get(nPatientId) != null)
            {
                // The card-on-file label is used both to find the method id and as the option's
                // label.
                string refundMethodSecurePayNow = BillingPaymentMethods.GetLabel(BillingPaymentMethods.PayrixCardOnFile);
                int refundMethodPayrixCardOnFileId = Client.PaymentMethods.GetIdByLabel(refundMethodSecurePayNow, refundMethodSecurePayNow, false, false, false);
                if (refundMethodPayrixCardOnFileId > 0)
                {
                    var refundMethodSecurePayNOW = new BillingRefundMethod()
                    {
                        Id = refundMethodPayrixCardOnFileId,
                        Label = refundMethodSecurePayNow
                    };
                    // The same de-duplication and re-sorting by label applies as for the Credit
                    // Card option.
                    if (!response.RefundMethods.Exists(r => r.Id == refundMethodSecurePayNOW.Id))
                    {
                        response.RefundMethods.Add(refundMethodSecurePayNOW);
                        response.RefundMethods.Sort((x, y) => x.Label.CompareTo(y.Label));
                    }
                }
            }

            //list of items to refund
            //this list is for invoice items related to charges or bills:
            //regular charges, supplies, procedures, charge bills.
            DataSet dsItems = Client.PatientChargeDetail.GetItemsToRefundForListView(nInvoiceId, BillQuoteFlags.Bill, paymentId);
            // The items come from the invoice's bill charge details for this payment. Quantity,
            // total fee and tax are rounded to two decimals.
            if (dsItems != null && dsItems.Tables.Count > 0 && dsItems.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow drItem in dsItems.Tables[0].Rows)
                {
                    int chargeTypeId = Convert.ToInt32(drItem["ChargeTypeId"]);
                    string Description = Convert.ToString(drItem["Description"]);

                    response.Items.Add(new BillingInvoiceItemForRefund()
                    {
                        Id = Convert.ToInt32(drItem["PatientChargeDetailId"]),
                        ItemType = GetInvoiceItemChargeType(chargeTypeId, Description),
                        Description = Description,
                        Quantity = Math.Round(Convert.ToDouble(drItem["Quantity"]), 2),
                        TotalFee = Math.Round(Convert.ToDouble(drItem["TotalAmount"]), 2),
                        TotalTaxAmount = Math.Round(Convert.ToDouble(drItem["TaxAmount"]), 2)
                    });
                }
            }

            return response;
        }

        /// <summary>
        /// Loads a payment and throws unless it can be refunded. The invoice type must be
        /// supported, the row must not be a refund, an insurance payment or deleted, some amount
        /// must remain, and the method must be recognised. On success it returns the classified
        /// payment, the raw row and the remaining amount.
        /// </summary>
        private void GetPaymentForRefund(int paymentId, out BillingPaymentData payment, out DataRow drPayment, out double remainingPaymentAmount)
        {
            //validate payment
            drPayment = Client.PatientBillPayments.GetByIdForBilling(paymentId);
            if (drPayment == null)
            {
                throw new Exception("Payment not found");
            }

            int invoiceType = Convert.ToInt32(drPayment["InvoiceType"]);
            bool refund = Convert.ToBoolean(drPayment["Refund"]);
            bool insurancePayment = Convert.ToBoolean(drPayment["InsurancePayment"]);
            bool isDeleted = Convert.ToInt32(drPayment["DeletedUserId"]) > 0;
            double amount = Convert.ToDouble(drPayment["Amount"]);
            double refundAmount = Convert.ToDouble(drPayment["RefundAmount"]);
            // The remaining amount is the payment amount minus what has already been refunded,
            // rounded to two decimals. For example, 100 with 40 refunded leaves 60, while 100 with
            // 100 refunded leaves 0.
            remainingPaymentAmount = Math.Round(amount - refundAmount, 2);
            int nPCCommentId = Convert.ToInt32(drPayment["CCPayment"]);

            if (invoiceType != InvoiceTypes.Bill &&
                    invoiceType != InvoiceTypes.SalesPackage &&
                    invoiceType != InvoiceTypes.Service)
            {
                throw new Exception("Invoice type not supported");
            }
            if (refund)
            {
                throw new Exception("It is a refund");
            }
            if (insurancePayment)
            {
                throw new Exception("It is an insurance payment");
            }
            if (isDeleted)
            {
                throw new Exception("Payment is deleted");
            }
            // Zero or a negative remainder means the payment has been fully refunded. This check
            // comes before the method is classified.
            if (remainingPaymentAmount <= 0)
            {
                throw new Exception("Payment already refunded");
            }

            // Refund data depends on the classified method, just as in editing, so an unrecognised
            // row is refused here.
            payment = GetPayment(drPayment);
            if (string.IsNullOrEmpty(payment.MethodKey))
            {
                throw new Exception("Payment method not supported to be refunded");
            }

            //validate refund payment methods
            if (payment.MethodKey != BillingPaymentMethods.Credit &&
                payment.MethodKey != BillingPaymentMethods.CreditCard &&
                payment.MethodKey != BillingPaymentMethods.Cash &&
                payment.MethodKey != BillingPaymentMethods.Check &&
                payment.MethodKey != BillingPaymentMethods.Other &&
                payment.MethodKey != BillingPaymentMethods.PayrixCardInHand &&
                payment.MethodKey != BillingPaymentMethods.WriteOff &&
                payment.MethodKey != BillingPaymentMethods.PayrixCardOnFile)
            {
                throw new Exception("Payment method not supported to be refunded");
            }
        }

        /// <summary>
        /// Decides whether a stored payment method may be offered as a refund method. Any method
        /// flagged as credit card or Other is accepted. Otherwise its label must exactly equal the
        /// label of Cash, Check, Credit, WriteOff, CreditCard or PayrixCardOnFile.
        /// </summary>
        private bool IsRefundMethodValid(string refundMethod, bool isCreditCard, bool isOther)
        {
            if (isCreditCard || isOther)
            {
                return true;
            }
            else
            {
                // The comparison is exact and case-sensitive. There is no separate card-in-hand
                // label, because GetPaymentMethodId stores card-in-hand payments under the
                // CreditCard label.
                if (refundMethod == BillingPaymentMethods.GetLabel(BillingPaymentMethods.Cash) ||
                    refundMethod == BillingPaymentMethods.GetLabel(BillingPaymentMethods.Check) ||
                    refundMethod == BillingPaymentMethods.GetLabel(BillingPaymentMethods.Credit) ||
                    refundMethod == BillingPaymentMethods.GetLabel(BillingPaymentMethods.WriteOff) ||
                    refundMethod == BillingPaymentMethods.GetLabel(BillingPaymentMethods.CreditCard) ||
                    refundMethod == BillingPaymentMethods.GetLabel(BillingPaymentMethods.PayrixCardOnFile))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
