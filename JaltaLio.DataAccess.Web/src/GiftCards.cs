/*
 * Looks up and changes gift card records through the inherited Client. Each method sends a route
 * under "GiftCards" with a dictionary keyed by its parameter names. Single values come back typed
 * from Execute<int>, Execute<double> or Execute<bool>. Single rows come from GetDataRow, and lists
 * come from GetDataTable or GetDataSet. A card is named either by a string certificate id or by an
 * int nPatientMoneyGiftCertificateId, and GetIdByMoneyGiftCertificateId returns an int for a given
 * string id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class GiftCards : DataAccessObject, IGiftCards
    {
        /// <summary>
        /// Sends the charge detail id with GET and reads the reply back as an int through
        /// Execute&lt;int&gt;.
        /// </summary>
        public int GetIdByPatientChargeDetailId(int nPatientChargeDetailId)
        {
            var inputs = new Dictionary<string, object>
            {
                {"nPatientChargeDetailId", nPatientChargeDetailId }
            };
            return Client.Execute<int>("GiftCards/GetIdByPatientChargeDetailId", "GET", inputs);
        }
        public int GetIdByMoneyGiftCertificateId(string strMoneyGiftCerticateId)
        {
            var inputs = new Dictionary<string, object>
            {
                {"strMoneyGiftCerticateId", strMoneyGiftCerticateId }
            };
            return Client.Execute<int>("GiftCards/GetIdByMoneyGiftCertificateId", "GET", inputs);
        }
        public DataRow GetById(int nPatientMoneyGiftCertificateId)
        {
            var inputs = new Dictionary<string, object>
            {
                {"nPatientMoneyGiftCertificateId", nPatientMoneyGiftCertificateId }
            };
            return Client.GetDataRow("GiftCards/GetById", "GET", inputs);
        }
        /// <summary>
        /// The new patient id and nHistoryAction go in the same PUT, so the owner change and its
        /// history action value arrive in one request.
        /// </summary>
        public void UpdatePatientId(string strMoneyGiftCertificateId, int nPatientId, int nHistoryAction)
        {
            var inputs = new Dictionary<string, object>
            {
                {"strMoneyGiftCertificateId", strMoneyGiftCertificateId },
                {"nPatientId", nPatientId },
                {"nHistoryAction", nHistoryAction }
            };
            Client.Execute("GiftCards/UpdatePatientId", "PUT", inputs);
        }
        public double GetBalanceByPatientBillId(int nPatientBillId)
        {
            var inputs = new Dictionary<string, object>
            {
                {"nPatientBillId", nPatientBillId }
            };
            return Client.Execute<double>("GiftCards/GetBalanceByPatientBillId", "GET", inputs);
        }
        /// <summary>
        /// Returns only a flag. GetAvailableByPatientId sends the same key to a sibling route and
        /// returns the rows themselves as a DataTable.
        /// </summary>
        public bool AreThereAvailableByPatientId(int nPatientId)
        {
            var inputs = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId }
            };
            return Client.Execute<bool>("GiftCards/AreThereAvailableByPatientId", "GET", inputs);
        }
        public DataTable GetAvailableByPatientId(int nPatientId)
        {
            var inputs = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId }
            };
            return Client.GetDataTable("GiftCards/GetAvailableByPatientId", "GET", inputs);
        }
        /// <summary>
        /// The string certificate id and the patient id are sent together in one GET, so the
        /// service receives both values for this lookup.
        /// </summary>
        public DataSet GetByMoneyGiftCertificateIdAndPatientId(string strMoneyGiftCertificateId, int nPatientId)
        {
            var inputs = new Dictionary<string, object>
            {
                {"strMoneyGiftCertificateId", strMoneyGiftCertificateId },
                {"nPatientId", nPatientId }
            };
            return Client.GetDataSet("GiftCards/GetByMoneyGiftCertificateIdAndPatientId", "GET", inputs);
        }
        /// <summary>
        /// Takes the same input and key as GetById but calls a separate route, so the returned row
        /// can have different columns.
        /// </summary>
        public DataRow GetByIdForPayment(int nPatientMoneyGiftCertificateId)
        {
            var inputs = new Dictionary<string, object>
            {
                {"nPatientMoneyGiftCertificateId", nPatientMoneyGiftCertificateId }
            };
            return Client.GetDataRow("GiftCards/GetByIdForPayment", "GET", inputs);
        }
        /// <summary>
        /// This is the only method here that builds no input dictionary; it calls GetDataTable with
        /// just the route and the verb.
        /// </summary>
        public DataTable GetAllGiftCards()
        {
            return Client.GetDataTable("GiftCards/GetAllGiftCards", "GET");
        }
        /// <summary>
        /// All seven arguments, including the computer name and computer user name, are sent in one
        /// POST. Execute&lt;int&gt; reads back an int result.
        /// </summary>
        public int AddFundsByMoneyGiftCardCertificateId(string strMoneyGiftCardCertificateId, int nPatientId,
            DateTime dtDate, double dFundsAmount, bool bAwardPointsForInsuranceInvoices, string strComputerName, string strComputerUserName)
        {
            var inputs = new Dictionary<string, object>
            {
                {"strMoneyGiftCardCertificateId", strMoneyGiftCardCertificateId },
                {"nPatientId", nPatientId },
                {"dtDate", dtDate },
                {"dFundsAmount", dFundsAmount },
                {"bAwardPointsForInsuranceInvoices", bAwardPointsForInsuranceInvoices },
                {"strComputerName", strComputerName },
                {"strComputerUserName", strComputerUserName }
            };
            return Client.Execute<int>("GiftCards/AddFundsByMoneyGiftCardCertificateId", "POST", inputs);
        }
        /// <summary>
        /// Execute&lt;double&gt; returns the balance as a double, so callers get a binary
        /// floating-point value and not a decimal.
        /// </summary>
        public double GetAvailableBalanceById(int nPatientMoneyGiftCertificateId)
        {
            var inputs = new Dictionary<string, object>
            {
                {"nPatientMoneyGiftCertificateId", nPatientMoneyGiftCertificateId }
            };
            return Client.Execute<double>("GiftCards/GetAvailableBalanceById", "GET", inputs);
        }
        /// <summary>
        /// Sends the patient id with GET and returns a DataTable from the
        /// "GetForDeletePatientWarning" route.
        /// </summary>
        public DataTable GetForDeletePatientWarning(int nPatientId)
        {
            var inputs = new Dictionary<string, object>
            {
                {"nPatientId", nPatientId }
            };
            return Client.GetDataTable("GiftCards/GetForDeletePatientWarning", "GET", inputs);
        }
    }
}
