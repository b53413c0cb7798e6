/*
 * Charges, refunds and voids card and terminal payments on patient bills by reading stored
 * records, calling Client.PayrixInterface, and reporting the outcome. Methods that start from a
 * bill read its ProviderId and IncomeFacilityId so getMerchant can resolve the merchant. Methods
 * that start from a bill payment follow its PayrixTransactionId to the stored transaction row,
 * which supplies the reference of the original charge. Every amount is turned into whole cents
 * before any interface call. A PayrixException becomes a false result with a message, while a
 * missing record throws a plain Exception that reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{

    /// <summary>
    /// Data access for card payments, refunds, voids and terminal payments on patient bills. Each
    /// operation has a bool overload with out parameters and a DataRow overload that packs those
    /// results into columns Result, payrixTransactionId and errors.
    /// </summary>
    public class Payrix :

        DataAccessObject,

        IPayrix

    {

        /// <summary>
        /// The bill supplies the patient, provider and income facility. If the bill is missing,
        /// this throws before any charge is attempted, so no DataRow comes back.
        /// </summary>
        public DataRow CreatePayment(
            int patientBillId,
            double paymentAmount
        )
        {

            int payrixTransactionId = 0;
            string errors = "";

            DataRow rowPatientBill = Client.PatientBills.GetById(patientBillId);
            if (rowPatientBill == null)
            {
                throw new Exception(string.Format("PatientBill {0} not found", patientBillId));
            }

            int patientId = Convert.ToInt32(rowPatientBill["PatientId"]);
            int providerId = Convert.ToInt32(rowPatientBill["ProviderId"]);
            int facilityId = Convert.ToInt32(rowPatientBill["IncomeFacilityId"]);

            bool b = CreatePayment(providerId, facilityId, patientId, patientBillId, paymentAmount, out payrixTransactionId, out errors);

            return (new
            {
                Result = b,
                payrixTransactionId,
                errors

            }).ToDataRow();

        }

        /// <summary>
        /// The merchant and card token are looked up before the try block. A missing mapping, a
        /// deleted merchant or a missing token therefore throws out of this method instead of
        /// returning false.
        /// </summary>
        public bool CreatePayment(
            int providerId,
            int facilityId,
            int patientId,
            int patientBillId,
            double paymentAmount,
            out int payrixTransactionId,
            out string errors
        )
        {

            string merchant = getMerchant(providerId, facilityId);
            string creditCardToken = getCreditCardToken(patientId);

            // Cents are rounded with Math.Round's default midpoint-to-even rule, so 0.125 becomes
            // 12.5 and then 12, while 19.99 * 100, which lands a hair below 1999 in double
            // arithmetic, still becomes 1999. Convert.ToInt32 throws OverflowException for amounts
            // above about 21,474,836.47.
            int amount = Convert.ToInt32(Math.Round(paymentAmount * 100, 0));

            try
            {
                payrixTransactionId = Client.PayrixInterface.CreatePayment(
                    merchant,
                    creditCardToken,
                    amount,
                    patientBillId
                );
                errors = "";
                return true;
            }
            catch (PayrixException ex)
            {
                // A value of -1 marks a failed call in the out parameter. In the DataRow overload
                // it appears next to Result = false.
                payrixTransactionId = -1;
                errors = ex.Message;
                return false;
            }

        }

        public DataRow CreateRefund(
            int patientBillPaymentId,
            double refundAmount
        )
        {

            int payrixTransactionId = 0;
            string errors = "";

            bool b = CreateRefund(patientBillPaymentId, refundAmount, out payrixTransactionId, out errors);

            return (new
            {
                Result = b,
                payrixTransactionId,
                errors

            }).ToDataRow();

        }

        /// <summary>
        /// Refunds the charge recorded on a bill payment. Either a refund or, failing that, a
        /// reverse for the same amount counts as success. Only when both are rejected does this
        /// return false.
        /// </summary>
        public bool CreateRefund(
            int patientBillPaymentId,
            double refundAmount,
            out int refundPayrixTransactionId,
            out string errors
        )
        {

            DataRow rowPatientBillPayment = Client.PatientBillPayments.GetById(patientBillPaymentId);
            if (rowPatientBillPayment == null)
            {
                throw new Exception("Patient bill payment not found");
            }

            int patientBillId = Convert.ToInt32(rowPatientBillPayment["PatientBillId"]);
            // This is the id of the local transaction row for the original charge, not the
            // external reference. The external reference is read from that row's ResponseId.
            int payrixTransactionId = Convert.ToInt32(rowPatientBillPayment["PayrixTransactionId"]);

            DataRow rowPayrixTransaction = Client.PayrixTransactions.GetById(payrixTransactionId);
            if (rowPayrixTransaction == null)
            {
                throw new Exception("Payrix transaction not found");
            }
            // The ResponseId of the original transaction is the reference handed to both
            // CreateRefund and CreateReverse, whatever the local variable is called.
            string terminalId = Convert.ToString(rowPayrixTransaction["ResponseId"]);

            int amount = Convert.ToInt32(Math.Round(refundAmount * 100, 0));

            try
            {
                refundPayrixTransactionId = Client.PayrixInterface.CreateRefund(
                    terminalId,
                    amount,
                    patientBillId,
                    patientBillPaymentId
                );
                errors = "";
                return true;
            }
            catch (PayrixException ex1)
            {
                // The fallback reverse uses the same reference and amount. When it also fails,
                // both messages are joined with ". " so the caller sees why each attempt was
                // rejected.
                try
                {
                    refundPayrixTransactionId = Client.PayrixInterface.CreateReverse(
                        terminalId,
                        amount,
                        patientBillId,
                        patientBillPaymentId
                    );
                    errors = "";
                    return true;
                }
                catch (PayrixException ex2)
                {
                    refundPayrixTransactionId = -1;
                    errors = ex1.Message + ". " + ex2.Message;
                    return false;
                }
            }

        }

        public DataRow CreateVoid(
            int patientBillPaymentId,
            double voidAmount
        )
        {

            int payrixTransactionId = 0;
            string errors = "";

            bool b = CreateVoid(patientBillPaymentId, voidAmount, out payrixTransactionId, out errors);

            return (new
            {
                Result = b,
                payrixTransactionId,
                errors

            }).ToDataRow();

        }

        /// <summary>
        /// Tries a reverse first and a refund second, the opposite order to CreateRefund. Unlike
        /// CreateRefund, success is decided afterwards from the id itself rather than inside the
        /// try blocks.
        /// </summary>
        public bool CreateVoid(
            int patientBillPaymentId,
            double voidAmount,
            out int voidPayrixTransactionId,
            out string errors
        )
        {

            DataRow rowPatientBillPayment = Client.PatientBillPayments.GetById(patientBillPaymentId);
            if (rowPatientBillPayment == null)
            {
                throw new Exception("Patient bill payment not found");
            }

            int patientBillId = Convert.ToInt32(rowPatientBillPayment["PatientBillId"]);
            int payrixTransactionId = Convert.ToInt32(rowPatientBillPayment["PayrixTransactionId"]);

            DataRow rowPayrixTransaction = Client.PayrixTransactions.GetById(payrixTransactionId);
            if (rowPayrixTransaction == null)
            {
                throw new Exception("Payrix transaction not found");
            }
            string terminalId = Convert.ToString(rowPayrixTransaction["ResponseId"]);

            int amount = Convert.ToInt32(Math.Round(voidAmount * 100, 0));

            try
            {
                // The id comes from the interface call and is not checked here. The check after
                // the catch blocks decides whether it is stored.
                voidPayrixTransactionId = Client.PayrixInterface.CreateReverse(
                    terminalId,
                    amount,
                    patientBillId,
                    patientBillPaymentId
                );
                errors = "";
            }
            catch (PayrixException ex1)
            {
                try
                {
                    voidPayrixTransactionId = Client.PayrixInterface.CreateRefund(
                        terminalId,
                        amount,
                        patientBillId,
                        patientBillPaymentId
                    );
                    errors = "";
                }
                catch (PayrixException ex2)
                {
                    voidPayrixTransactionId = -1;
                    errors = ex1.Message + ". " + ex2.Message;
                }
            }

            // Only a positive id is written to the payment row through
            // UpdatePayrixVoidTransactionId. A failed void therefore leaves the row unchanged. An
            // id of 0 returned without an exception also yields false, with errors left empty.
            if (voidPayrixTransactionId > 0)
            {
                Client.PatientBillPayments.UpdatePayrixVoidTransactionId(
                    patientBillPaymentId,
                    voidPayrixTransactionId
                );
                return true;
            }
            return false;

        }

        /// <summary>
        /// Resolves the bill's merchant the same way as CreatePayment and returns that merchant's
        /// terminals as a DataTable. A missing bill or mapping throws.
        /// </summary>
        public DataTable GetTerminals(int patientBillId)
        {

            DataRow rowPatientBill = Client.PatientBills.GetById(patientBillId);
            if (rowPatientBill == null)
            {
                throw new Exception(string.Format("PatientBill {0} not found", patientBillId));
            }

            int providerId = Convert.ToInt32(rowPatientBill["ProviderId"]);
            int facilityId = Convert.ToInt32(rowPatientBill["IncomeFacilityId"]);

            string merchant = getMerchant(providerId, facilityId);

            List<PayrixInterface.Terminal> terminals = Client.PayrixInterface.GetTerminals(merchant);

            return terminals.ToDataTable();

        }

        /// <summary>
        /// Looks up provider and facility from the bill, then delegates. Callers that already know
        /// both values can call the five-argument overload and skip the bill lookup.
        /// </summary>
        public DataRow CreateTerminalPayment(
            int patientBillId,
            string terminal,
            double paymentAmount
        )
        {

            DataRow rowPatientBill = Client.PatientBills.GetById(patientBillId);
            if (rowPatientBill == null)
            {
                throw new Exception(string.Format("PatientBill {0} not found", patientBillId));
            }

            int providerId = Convert.ToInt32(rowPatientBill["ProviderId"]);
            int facilityId = Convert.ToInt32(rowPatientBill["IncomeFacilityId"]);

            return CreateTerminalPayment(patientBillId, terminal, paymentAmount, providerId, facilityId);

        }

        public DataRow CreateTerminalPayment(
            int patientBillId,
            string terminal,
            double paymentAmount,
            int providerId,
            int facilityId
        )
        {

            int payrixTransactionId = 0;
            string errors = "";

            bool b = CreateTerminalPayment(providerId, facilityId, terminal, patientBillId, paymentAmount, out payrixTransactionId, out errors);

            return (new
            {
                Result = b,
                payrixTransactionId,
                errors

            }).ToDataRow();

        }

        /// <summary>
        /// Unlike CreatePayment, no stored card token is used. The terminal string passed in
        /// identifies the device that takes the card.
        /// </summary>
        public bool CreateTerminalPayment(
            int providerId,
            int facilityId,
            string terminal,
            int patientBillId,
            double paymentAmount,
            out int payrixTransactionId,
            out string errors
        )
        {

            string merchant = getMerchant(providerId, facilityId);

            int amount = Convert.ToInt32(Math.Round(paymentAmount * 100, 0));

            try
            {
                payrixTransactionId = Client.PayrixInterface.CreateTerminalPayment(
                    merchant,
                    terminal,
                    amount,
                    patientBillId
                );
                errors = "";
                return true;
            }
            catch (PayrixException ex)
            {
                payrixTransactionId = -1;
                errors = ex.Message;
                return false;
            }

        }

        /// <summary>
        /// The transaction row is read once here for its ResponseId and again inside the bool
        /// overload after the status call. A missing row throws here, before any status request.
        /// </summary>
        public DataRow GetTerminalPayment(
            int payrixTransactionId
        )
        {

            DataRow rowPayrixTransaction = Client.PayrixTransactions.GetById(payrixTransactionId);
            if (rowPayrixTransaction == null)
            {
                throw new Exception("Payrix transaction not found");
            }
            string terminalPaymentTransactionId = Convert.ToString(rowPayrixTransaction["ResponseId"]);

            int status = 0;
            int approved = 0;
            int signature = 0;
            int tip = 0;
            string errors = "";

            bool b = GetTerminalPayment(payrixTransactionId, terminalPaymentTransactionId, out status, out approved, out signature, out tip, out errors);

            // Approved and tip come back in cents and are scaled to currency here, so an approved
            // value of 1999 is returned as 19.99. The status code is reported both raw and through
            // GetStatusDescription.
            return (new
            {
                Result = b,
                payrixTransactionId,
                status,
                statusDescription = Client.PayrixInterface.GetStatusDescription(status),
                approved = Convert.ToDouble(approved) / 100,
                tip = Convert.ToDouble(tip) / 100,
                signature,
                errors

            }).ToDataRow();

        }

        /// <summary>
        /// The interface call's return value is ignored. Status, approved, signature and tip are
        /// all read from the stored PayrixTransactions row after the call finishes, so they reflect
        /// whatever that row holds at that moment.
        /// </summary>
        public bool GetTerminalPayment(
            int payrixTransactionId,
            string terminalPaymentTransactionId,
            out int status,
            out int approved,
            out int signature,
            out int tip,
            out string errors
        )
        {

            try
            {

                Client.PayrixInterface.GetTerminalPayment(
                    payrixTransactionId,
                    terminalPaymentTransactionId
                );

                DataRow rowPayrixTransaction = Client.PayrixTransactions.GetById(payrixTransactionId);
                if (rowPayrixTransaction == null)
                {
                    // This throws a plain Exception inside the try block. The catch handles only
                    // PayrixException, so a missing row still propagates to the caller instead of
                    // producing false.
                    throw new Exception("Payrix transaction not found");
                }

                status = Convert.ToInt32(rowPayrixTransaction["ResponseStatus"]);
                approved = Convert.ToInt32(rowPayrixTransaction["ResponseApproved"]);
                signature = Convert.ToInt32(rowPayrixTransaction["ResponseSignature"]);
                tip = Convert.ToInt32(rowPayrixTransaction["ResponseTip"]);
                errors = "";

                return true;

            }
            catch (PayrixException ex)
            {
                // On failure every numeric out value is zeroed. The DataRow overload then reports
                // 0 amounts together with the error message.
                status = 0;
                approved = 0;
                signature = 0;
                tip = 0;
                errors = ex.Message;
                return false;
            }

        }

        public DataRow CreateTerminalVoid(
            int patientBillPaymentId,
            double voidAmount
        )
        {

            int payrixTransactionId = 0;
            string errors = "";

            bool b = CreateTerminalVoid(patientBillPaymentId, voidAmount, out payrixTransactionId, out errors);

            return (new
            {
                Result = b,
                payrixTransactionId,
                errors

            }).ToDataRow();

        }

        /// <summary>
        /// Voids a terminal payment using the merchant and terminal saved on the original
        /// transaction row rather than calling getMerchant, so the current merchant mapping has no
        /// effect. There is a single reverse attempt with no refund fallback.
        /// </summary>
        public bool CreateTerminalVoid(
            int patientBillPaymentId,
            double voidAmount,
            out int voidPayrixTransactionId,
            out string errors
        )
        {

            DataRow rowPatientBillPayment = Client.PatientBillPayments.GetById(patientBillPaymentId);
            if (rowPatientBillPayment == null)
            {
                throw new Exception("Patient bill payment not found");
            }

            int patientBillId = Convert.ToInt32(rowPatientBillPayment["PatientBillId"]);
            int payrixTransactionId = Convert.ToInt32(rowPatientBillPayment["PayrixTransactionId"]);

            DataRow rowPayrixTransaction = Client.PayrixTransactions.GetById(payrixTransactionId);
            if (rowPayrixTransaction == null)
            {
                throw new Exception("Payrix transaction not found");
            }
            string terminalPaymentTransactionId = Convert.ToString(rowPayrixTransaction["ResponseId"]);
            string merchant = Convert.ToString(rowPayrixTransaction["RequestMerchant"]);
            string terminal = Convert.ToString(rowPayrixTransaction["RequestTerminal"]);

            int amount = Convert.ToInt32(Math.Round(voidAmount * 100, 0));

            try
            {
                voidPayrixTransactionId = Client.PayrixInterface.CreateTerminalReverse(
                    merchant,
                    terminal,
                    terminalPaymentTransactionId,
                    amount,
                    patientBillId,
                    patientBillPaymentId
                );
                errors = "";
            }
            catch (PayrixException ex)
            {
                voidPayrixTransactionId = -1;
                errors = ex.Message;
            }

            // As in CreateVoid, the new id is persisted only when positive, and the method's
            // result depends solely on that check.
            if (voidPayrixTransactionId > 0)
            {
                Client.PatientBillPayments.UpdatePayrixVoidTransactionId(
                    patientBillPaymentId,
                    voidPayrixTransactionId
                );
                return true;
            }
            return false;

        }

        public DataRow CreateTerminalRefund(
            int patientBillPaymentId,
            double refundAmount
        )
        {

            int payrixTransactionId = 0;
            string errors = "";

            bool b = CreateTerminalRefund(patientBillPaymentId, refundAmount, out payrixTransactionId, out errors);

            return (new
            {
                Result = b,
                payrixTransactionId,
                errors

            }).ToDataRow();

        }

        /// <summary>
        /// Refunds a terminal payment using the transaction's ResponseTxn value rather than its
        /// ResponseId. If the refund is rejected, a reverse is tried with the same value and
        /// amount.
        /// </summary>
        public bool CreateTerminalRefund(
            int patientBillPaymentId,
            double refundAmount,
            out int refundPayrixTransactionId,
            out string errors
        )
        {

            DataRow rowPatientBillPayment = Client.PatientBillPayments.GetById(patientBillPaymentId);
            if (rowPatientBillPayment == null)
            {
                throw new Exception("Patient bill payment not found");
            }

            int patientBillId = Convert.ToInt32(rowPatientBillPayment["PatientBillId"]);
            int payrixTransactionId = Convert.ToInt32(rowPatientBillPayment["PayrixTransactionId"]);

            DataRow rowPayrixTransaction = Client.PayrixTransactions.GetById(payrixTransactionId);
            if (rowPayrixTransaction == null)
            {
                throw new Exception("Payrix transaction not found");
            }
            string terminalPaymentTransactionId = Convert.ToString(rowPayrixTransaction["ResponseId"]);

            string terminalTransactionPaymentTxn = Convert.ToString(rowPayrixTransaction["ResponseTxn"]);

            int amount = Convert.ToInt32(Math.Round(refundAmount * 100, 0));

            // When ResponseTxn has not been stored yet, it is fetched through
            // GetTerminalPaymentTxn. A null result becomes an empty string, so the refund and
            // reverse calls still run and any rejection is reported through errors.
            if (string.IsNullOrEmpty(terminalTransactionPaymentTxn))
            {
                string terminalTransactionPaymentTxn2;
                Client.PayrixInterface.GetTerminalPaymentTxn(payrixTransactionId, terminalPaymentTransactionId, out terminalTransactionPaymentTxn2);
                terminalTransactionPaymentTxn = terminalTransactionPaymentTxn2;
                if (terminalTransactionPaymentTxn == null)
                {
                    terminalTransactionPaymentTxn = "";
                }
            }

            try
            {
                refundPayrixTransactionId = Client.PayrixInterface.CreateRefund(
                    terminalTransactionPaymentTxn,
                    amount,
                    patientBillId,
                    patientBillPaymentId
                );
                errors = "";
                return true;
            }
            catch (PayrixException)
            {
                try
                {
                    refundPayrixTransactionId = Client.PayrixInterface.CreateReverse(
                        terminalTransactionPaymentTxn,
                        amount,
                        patientBillId,
                        patientBillPaymentId
                    );
                    errors = "";
                    return true;
                }
                catch (PayrixException ex2)
                {
                    refundPayrixTransactionId = -1;
                    errors = ex2.Message;
                    return false;
                }
            }

        }

        /// <summary>
        /// Resolves a merchant in two steps: first a mapping id for the Payrix platform from
        /// provider and facility, then the merchant row it points to. Any failure throws rather
        /// than returning null. The MerchantId string is checked before the Deleted flag, so a row
        /// with both problems reports the missing id.
        /// </summary>
        public string getMerchant(
            int providerId,
            int facilityId
        )
        {

            int merchantId = Client.MerchantsMapping.GetMerchantIdByPlatformProviderIdAndFacilityId(
                MerchantsMappingPlatform.Payrix,
                providerId,
                facilityId
            );
            // A mapping id of zero or below is treated as no mapping for this provider and
            // facility pair.
            if (merchantId <= 0)
            {
                throw new Exception("Payrix merchant mapping not found");
            }

            DataRow rowMerchant = Client.PayrixMerchants.GetMerchantIdById(merchantId);
            if (rowMerchant == null)
            {
                throw new Exception("Payrix merchant not found");
            }

            string merchant = Convert.ToString(rowMerchant["MerchantId"]);
            bool deleted = Convert.ToBoolean(rowMerchant["Deleted"]);

            if (string.IsNullOrEmpty(merchant))
            {
                throw new Exception("Payrix merchant id missing");
            }

            if (deleted)
            {
                throw new Exception("Payrix merchant deleted");
            }

            return merchant;

        }

        /// <summary>
        /// Each patient's token comes from a single PayrixCreditCards row fetched by patient id. A
        /// missing row and an empty token throw different messages, so the two cases can be told
        /// apart.
        /// </summary>
        private string getCreditCardToken(
            int patientId
        )
        {

            DataRow rowPayrixCreditCard = Client.PayrixCreditCards.Get(patientId);
            if (rowPayrixCreditCard == null)
            {
                throw new Exception("Payrix credit card token not found");
            }

            string token = Convert.ToString(rowPayrixCreditCard["Token"]);

            if (string.IsNullOrEmpty(token))
            {
                throw new Exception("Payrix credit card token  missing");
            }

            return token;

        }

    }

}
