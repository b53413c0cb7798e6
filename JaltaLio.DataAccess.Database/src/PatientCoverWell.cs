/*
 * Assembles an invoice's billing snapshot and sends it to the CoverWell service, then records each
 * send attempt in the patientbillcoverwell table. SendData collects the data in order: practice
 * identity, invoice totals with write-offs, the patient's address, name, email and phone,
 * procedure and product lines, the CoverWell charge line, and payments. It then posts the payload
 * and passes the result row to Insert. IsSentByPatientBillId reads that same table to tell whether
 * a bill has a successful send. ValidateRequerimentsToLock checks that a patient has either a
 * valid email or a long enough cell number.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using JaltaLio;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// NB: For section classes, DO NOT instantiate this. Instantiate instead dbClient.[section], for example: PNDatabaseClient.Patients
    /// </summary>
    public class PatientCoverWell:DataAccessObject, IPatientCoverWell
    {
        /// <summary>
        /// Sends with the CoverWell key of the appSetting "CoverWellApiKey".
        /// </summary>
        public void SendData(int nBillId, string strEvent) => SendData(nBillId, strEvent, System.Configuration.ConfigurationManager.AppSettings["CoverWellApiKey"]);

        /// <summary>
        /// Builds the payload step by step. Later lookups use payload.Patient_Id, so the invoice
        /// row has to be read first.
        /// </summary>
        public void SendData(int nBillId, string strEvent, string CoverWellApiKey)
        {
            CoverWellPayload payload = new CoverWellPayload();
            // A new GUID for each call. It is also written to the log row, which ties the log
            // entry to the payload that was sent.
            payload.Guid = System.Guid.NewGuid().ToString();
            // The "s" format gives a sortable UTC time such as 2020-01-31T14:05:00, with no offset
            // suffix.
            payload.TimeStamp = System.DateTime.UtcNow.ToString("s");
            payload.Event = strEvent;

            payload.Business_Id = this.Client.LoggedPracticeMembershipUserName;
            payload.Business_Name = this.Client.Practices.GetDisplayName();
            payload.Business_CoverWellPercent = this.Client.Products.GetCoverWellPercentCharge();

            System.Data.DataRow drInvoice = this.Client.PatientBills.GetInformationCoverWellById(nBillId);
            // Created even when no invoice row is found, so that the write-off addition below
            // always has an object to work on.
            payload.Invoice_Totals = new CoverWellInvoiceTotals();

            if(drInvoice != null)
            {
                payload.Patient_Id = Convert.ToInt32(drInvoice["PatientId"]);
                payload.Invoice_Id = Convert.ToInt32(drInvoice["PatientBillId"]);
                payload.Invoice_Date = Convert.ToDateTime(drInvoice["BillDate"]).ToString("yyyy-MM-dd");
                payload.Invoice_Totals.TotalCost = Convert.ToDouble(drInvoice["TotalCost"]);
                payload.Invoice_Totals.TotalPaid = Convert.ToDouble(drInvoice["TotalPaid"]);
                payload.Invoice_Totals.BalanceDue = Convert.ToDouble(drInvoice["BalanceDue"]);                
            }

            double totalWriteOffs = this.Client.PatientBillPayments.GetPatientBillWriteOffsSum(nBillId);

            // TotalPaid reports payments plus write-offs. For example, 80 paid and 20 written off
            // is reported as 100.
            payload.Invoice_Totals.TotalPaid += totalWriteOffs;

            System.Data.DataRow drPatientAddress = this.Client.PatientPresentAddress.GetByPatientId(payload.Patient_Id, false);

            if(drPatientAddress != null)
            {
                payload.Billing_Street = Convert.ToString(drPatientAddress["Address"]);
                payload.Billing_City = Convert.ToString(drPatientAddress["City"]);
                payload.Billing_State = Convert.ToString(drPatientAddress["State"]);
                payload.Billing_Zip_Code = Convert.ToString(drPatientAddress["Zip"]);
                payload.Billing_Country = Convert.ToString(drPatientAddress["Country"]);
            }

            // Only an empty string gets the default. Convert.ToString on a DBNull column gives "",
            // so a blank stored country is replaced.
            if (payload.Billing_Country == "")
                payload.Billing_Country = "United States";

            System.Data.DataRow drPatient = this.Client.Patients.GetByPatientId(payload.Patient_Id, true);

            if (drPatient != null)
            {
                payload.First_Name = Convert.ToString(drPatient["firstname"]);
                payload.Last_Name = Convert.ToString(drPatient["lastname"]);
                payload.Birthdate = Convert.ToDateTime(drPatient["dob"]).ToString("yyyy-MM-dd");
            }

            System.Data.DataRow drInfo = this.Client.PatientPersonalInfo.GetEmailAndSexByPatientId(payload.Patient_Id);

            if (drInfo != null)
            {
                payload.Email = Convert.ToString(drInfo["email"]);
            }

            payload.Phone = this.Client.PatientPresentAddress.GetPatientCellNumberWithoutPlus(payload.Patient_Id);

            System.Data.DataTable dtbProcedures = this.Client.PatientChargeDetail.GetItemsForCoverWell(nBillId, ChargeTypes.Procedure);

            if(dtbProcedures != null && dtbProcedures.Rows.Count > 0)
            {
                payload.Procedure_Info = new List<CoverWellProcedureInfo>();

                foreach(System.Data.DataRow dr in dtbProcedures.Rows)
                {
                    CoverWellProcedureInfo procedureInfo = new CoverWellProcedureInfo();
                    procedureInfo.Procedure_Id = Convert.ToInt32(dr["ProcedureProductid"]);
                    procedureInfo.ProcedureName = Convert.ToString(dr["ProcedureProductName"]);
                    procedureInfo.Quantity = Convert.ToDouble(dr["Quantity"]);
                    procedureInfo.ChargeAmt = Convert.ToDouble(dr["ChargeAmt"]);
                    procedureInfo.DiscountAmt = Convert.ToDouble(dr["DiscountAmt"]);
                    procedureInfo.NetAmt = Convert.ToDouble(dr["NetAmt"]);
                    procedureInfo.TaxAmt = Convert.ToDouble(dr["TaxAmt"]);
                    procedureInfo.Seller = Convert.ToString(dr["Seller"]);
                    procedureInfo.Provider = Convert.ToString(dr["Provider"]);
                    procedureInfo.Received = Convert.ToString(dr["Received"]);

                    // The received date is only formatted for items flagged "Y". Any other value
                    // leaves ReceivedDate unset.
                    if(procedureInfo.Received == "Y")
                        procedureInfo.ReceivedDate = Convert.ToDateTime(dr["ReceivedDate"]).ToString("yyyy-MM-dd");

                    payload.Procedure_Info.Add(procedureInfo);
                }
            }

            System.Data.DataTable dtbProducts = this.Client.PatientChargeDetail.GetItemsForCoverWell(nBillId, ChargeTypes.Product);

            // The product list, like the procedure and payment lists, is only created when there
            // are rows. Otherwise it stays at its default.
            if (dtbProducts != null && dtbProducts.Rows.Count > 0)
            {
                payload.Product_Info = new List<CoverWellProductInfo>();

                foreach (System.Data.DataRow dr in dtbProducts.Rows)
                {
                    CoverWellProductInfo productInfo = new CoverWellProductInfo();
                    productInfo.Product_Id = Convert.ToInt32(dr["ProcedureProductid"]);
                    productInfo.ProductName = Convert.ToString(dr["ProcedureProductName"]);
                    productInfo.Quantity = Convert.ToDouble(dr["Quantity"]);
                    productInfo.ChargeAmt = Convert.ToDouble(dr["ChargeAmt"]);
                    productInfo.DiscountAmt = Convert.ToDouble(dr["DiscountAmt"]);
                    productInfo.NetAmt = Convert.ToDouble(dr["NetAmt"]);
                    productInfo.TaxAmt = Convert.ToDouble(dr["TaxAmt"]);
                    productInfo.Seller = Convert.ToString(dr["Seller"]);
                    productInfo.Provider = Convert.ToString(dr["Provider"]);
                    productInfo.Received = Convert.ToString(dr["Received"]);

                    if (productInfo.Received == "Y")
                        productInfo.ReceivedDate = Convert.ToDateTime(dr["ReceivedDate"]).ToString("yyyy-MM-dd");

                    payload.Product_Info.Add(productInfo);
                }
            }

            System.Data.DataRow drCoverWellProduct = this.Client.Products.GetCoverWellProduct();
            // Finds this bill's charge line for the CoverWell product by that product's id. The
            // line is then loaded by its charge detail id.
            int patientChargeDetailId = this.Client.PatientChargeDetail.GetCoverWellProductId(nBillId, Convert.ToInt32(drCoverWellProduct["ProductId"]));

            System.Data.DataRow drCoverWellCharge = this.Client.PatientChargeDetail.GetById(patientChargeDetailId);

            // With no matching charge line, CoverWell_Charge is left unset.
            if (drCoverWellCharge != null)
            {
                payload.CoverWell_Charge = new CoverWellCharge();
                payload.CoverWell_Charge.ChargeAmt = Convert.ToDouble(drCoverWellCharge["Totalamount"]);
                payload.CoverWell_Charge.TaxAmt = Convert.ToDouble(drCoverWellCharge["Taxamount"]);
            }

            System.Data.DataTable dtbPayments = this.Client.PatientBillPayments.GetForCoverWell(nBillId);

            if(dtbPayments != null && dtbPayments.Rows.Count > 0)
            {
                payload.Payment_Info = new List<CoverWellPaymentInfo>();

                foreach (System.Data.DataRow dr in dtbPayments.Rows)
                {
                    CoverWellPaymentInfo paymentInfo = new CoverWellPaymentInfo();
                    paymentInfo.PaymentAmt = Convert.ToDouble(dr["PaymentAmt"]);
                    paymentInfo.PaymentDate = Convert.ToDateTime(dr["PaymentDate"]).ToString("yyyy-MM-dd");
                    paymentInfo.PaymentMethod = Convert.ToString(dr["PaymentMethod"]);
                    paymentInfo.PaymentType = Convert.ToString(dr["PaymentType"]);
                    payload.Payment_Info.Add(paymentInfo);
                }
            }


            CoverWellInterface oCoverWell = new CoverWellInterface(CoverWellApiKey);
            // The returned row holds both the outcome and the raw payload and response text.
            // Nothing is logged when no row is returned.
            System.Data.DataRow drResult = oCoverWell.SendData(payload);

            if (drResult != null)
            {
                string strCoverWellId = Convert.ToString(drResult["eventId"]);
                bool bSuccess = Convert.ToBoolean(drResult["Success"]);
                string strErrorMessage = Convert.ToString(drResult["ErrorMessage"]);
                string strPayload = Convert.ToString(drResult["payloadJson"]);
                string strResponse = Convert.ToString(drResult["responseString"]);

                this.Insert(nBillId, strCoverWellId, bSuccess, strErrorMessage, strPayload, strResponse, strEvent, payload.Guid);
            }
        }

        /// <summary>
        /// Writes one log row for each send attempt. The creation time comes from the database's
        /// NOW(), and the backticks quote the column named event.
        /// </summary>
        public void Insert(int nBillId, string strCoverWellId, bool bSuccess, string strErrorMessage, string strPayload, string strResponse, string strEvent, string strGuid)
        {
            string query = "INSERT INTO patientbillcoverwell (patientbillid, coverwellid, createddate, success, errormessage, payload, response, `event`, guid)"
                           + " VALUES (?nBillId, ?strCoverWellId, NOW(), ?bSuccess, ?strErrorMessage, ?strPayload, ?strResponse, ?strEvent, ?strGuid)";

            // When the service gave no event id, the coverwellid column gets NOW() instead of the
            // empty string. The ?strCoverWellId parameter is still passed, but this query does not
            // use it.
            if(strCoverWellId == "")
                query = "INSERT INTO patientbillcoverwell (patientbillid, coverwellid, createddate, success, errormessage, payload, response, `event`, guid)"
                           + " VALUES (?nBillId, NOW(), NOW(), ?bSuccess, ?strErrorMessage, ?strPayload, ?strResponse, ?strEvent, ?strGuid)"; 

            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                {"?nBillId", nBillId},
                {"?strCoverWellId", strCoverWellId},
                {"?bSuccess", bSuccess},
                {"?strErrorMessage", strErrorMessage},
                {"?strPayload", strPayload},
                {"?strResponse", strResponse},
                {"?strEvent", strEvent},
                {"?strGuid", strGuid},
            };

            this.Client.Execute(query, parameters);
        }

        /// <summary>
        /// Returns true when the patient has a valid email or a cell number of at least 12
        /// characters. Only one of the two is needed.
        /// </summary>
        public bool ValidateRequerimentsToLock(int nPatientId)
        {
            bool bValidateEmail = false;
            bool bValidateMobilePhone = false;

            string strEmail = this.Client.PatientPersonalInfo.GetEmailByPatientId(nPatientId);

            if(Email.IsValidEmail(strEmail))            
                bValidateEmail = true;            

            string strCellPhone = this.Client.PatientPresentAddress.GetPatientCellNumber(nPatientId);

            // Goes by length only. For example, a 10-character number fails this check, but any
            // 12-character string passes.
            if (strCellPhone.Length >= 12)
                bValidateMobilePhone = true;

            if ((bValidateEmail || bValidateMobilePhone))
                return true;
            else
                return false;
        }

        /// <summary>
        /// A bill counts as sent only when at least one of its log rows has success set. Failed
        /// attempts alone return false.
        /// </summary>
        public bool IsSentByPatientBillId(int nPatientBillId)
        {
            string strQuery = "SELECT COUNT(PatientBillId) AS c FROM PatientBillCoverWell WHERE PatientBillId=?patientbillid AND Success;";

            Dictionary<string, object> dictionaryParameters = new Dictionary<string, Object>()
            {
                { "?patientbillid", nPatientBillId }
            };

            return this.Client.GetValue<Int32>(strQuery, dictionaryParameters) > 0;
        }

    }
}
