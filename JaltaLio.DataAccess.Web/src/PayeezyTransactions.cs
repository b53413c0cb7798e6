/*
 * Records card payment transactions through the PayeezyTransactions route. Insert stores the
 * request side (time, card type, masked card number and amount) and returns an Int32 id. Update
 * and UpdatePatientBill each take a transaction id as their first argument: Update fills in the
 * gateway and bank response fields, and UpdatePatientBill attaches bill and payment ids. GetById
 * reads one record back as a DataRow. The class keeps no fields, so the caller has to hold on to
 * the transaction id between calls.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Web
{
    public class PayeezyTransactions : DataAccessObject, IPayeezyTransactions
    {
        /// <summary>
        /// Uses the GetById sub-route rather than the bare route and returns a single DataRow.
        /// </summary>
        public DataRow GetById(Int32 nPayeezyTransactionId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPayeezyTransactionId",nPayeezyTransactionId);
            return Client.GetDataRow(@"PayeezyTransactions/GetById", "GET", dict);
        }


        /// <summary>
        /// dRequestAmount is a Double and is sent as given, with no rounding to cents here. The
        /// card number travels only as the caller-supplied masked string.
        /// </summary>
        public Int32 Insert(DateTime dtRequest,String strRequestCreditCardType,String strRequestCreditCardNumberMasked,Double dRequestAmount)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("dtRequest",dtRequest);
            dict.Add("strRequestCreditCardType",strRequestCreditCardType);
            dict.Add("strRequestCreditCardNumberMasked",strRequestCreditCardNumberMasked);
            dict.Add("dRequestAmount",dRequestAmount);
            return Client.Execute<Int32>(@"PayeezyTransactions", "POST", dict, WebExecuteType.Loud);
        }


        /// <summary>
        /// Every response value, the amount included, is passed as a String, unlike the Double used
        /// at insert. strErrors and nCreditCardId are forwarded without being inspected, and the
        /// whole set goes out in one PUT to the bare route.
        /// </summary>
        public void Update(Int32 nPayeezyTransactionId,String strMethod,String strAmount,String strCurrency,String strAVS,String strCVV2,String strCreditCardType,String strCreditCardNumberMasked,String strTransactionStatus,String strValidationStatus,String strTransactionType,String strTransactionId,String strBankResponseCode,String strBankResponseMessage,String strGatewayResponseCode,String strGatewayResponseMessage,String strCorrelationId,String strTransactionTag,Int32 nCreditCardId,String strErrors)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPayeezyTransactionId",nPayeezyTransactionId);
            dict.Add("strMethod",strMethod);
            dict.Add("strAmount",strAmount);
            dict.Add("strCurrency",strCurrency);
            dict.Add("strAVS",strAVS);
            dict.Add("strCVV2",strCVV2);
            dict.Add("strCreditCardType",strCreditCardType);
            dict.Add("strCreditCardNumberMasked",strCreditCardNumberMasked);
            dict.Add("strTransactionStatus",strTransactionStatus);
            dict.Add("strValidationStatus",strValidationStatus);
            dict.Add("strTransactionType",strTransactionType);
            dict.Add("strTransactionId",strTransactionId);
            dict.Add("strBankResponseCode",strBankResponseCode);
            dict.Add("strBankResponseMessage",strBankResponseMessage);
            dict.Add("strGatewayResponseCode",strGatewayResponseCode);
            dict.Add("strGatewayResponseMessage",strGatewayResponseMessage);
            dict.Add("strCorrelationId",strCorrelationId);
            dict.Add("strTransactionTag",strTransactionTag);
            dict.Add("nCreditCardId",nCreditCardId);
            dict.Add("strErrors",strErrors);
            Client.Execute(@"PayeezyTransactions", "PUT", dict);
        }


        /// <summary>
        /// Sends only the transaction id plus bill and payment ids on its own route. This call
        /// therefore carries none of the response fields that Update sends.
        /// </summary>
        public void UpdatePatientBill(Int32 nPayeezyTransactionId,Int32 nPatientBillId,Int32 nPatientBillPaymentId)
        {
            Dictionary<string, Object> dict = new Dictionary<string, Object>();
            dict.Add("nPayeezyTransactionId",nPayeezyTransactionId);
            dict.Add("nPatientBillId",nPatientBillId);
            dict.Add("nPatientBillPaymentId",nPatientBillPaymentId);
            Client.Execute(@"PayeezyTransactions/UpdatePatientBill", "PUT", dict);
        }
    }
}
