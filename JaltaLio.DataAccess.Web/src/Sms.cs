/*
 * Calls the "Sms/..." routes of the shared Client. Three getters return phone numbers as strings.
 * Two send methods POST a recipient and body. The DataSet readers go through GetDataSet, and one
 * method logs page-limit counts. No state is kept between calls.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;

namespace JaltaLio.DataAccess.Web
{
    public class Sms : DataAccessObject, ISms
    {
        #region ISms Members

        public string GetPhoneNumbers()
        {
            return Client.Execute<string>("Sms/GetPhoneNumbers", "GET", null, WebExecuteType.NoFaultException);
        }

        public string GetMarketingPhoneNumber()
        {
            return Client.Execute<string>("Sms/GetMarketingPhoneNumber", "GET", null, WebExecuteType.NoFaultException);
        }

        public string GetCorrespondencePhoneNumber()
        {
            return Client.Execute<string>("Sms/GetCorrespondencePhoneNumber", "GET", null, WebExecuteType.NoFaultException);
        }

        public void SendCorrespondenceMessage(string to, string body)
        {
            // Same "to" and "body" keys as SendMarketingMessage. Only the route decides which kind
            // of message is sent.
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"to", to},
                {"body", body}
            };

            Client.Execute("Sms/SendCorrespondenceMessage", "POST", data, WebExecuteType.NoFaultException);
        }

        public void SendMarketingMessage(string to, string body)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"to", to},
                {"body", body}
            };

            Client.Execute("Sms/SendMarketingMessage", "POST", data, WebExecuteType.NoFaultException);
        }

        public DataSet GetCreateMarketingMessagePreviousInfo(DateTime date, List<int> lstPatientIds)
        {
            // Uses POST rather than GET so that the patient id list can go in the dictionary.
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"date", date},
                {"lstPatientIds", lstPatientIds}
            };
            return Client.GetDataSet("Sms/GetCreateMarketingMessagePreviousInfo", "POST", data);
        }

        public DataSet GetPracticeStatus(DateTime date, SmsMessagesPurpose messagesPurpose, bool incomingMessages)
        {
            // The SmsMessagesPurpose enum value and the incomingMessages flag go into the
            // dictionary as given.
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"date", date},
                {"messagesPurpose", messagesPurpose},
                {"incomingMessages", incomingMessages}
            };
            return Client.GetDataSet("Sms/GetPracticeStatus", "GET", data);
        }

        public DataSet GetMergesTagsAverages(List<int> lstPatientIds)
        {
            // Like GetCreateMarketingMessagePreviousInfo, this POSTs a patient id list, but here
            // without a date.
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"lstPatientIds", lstPatientIds}
            };
            return Client.GetDataSet("Sms/GetMergesTagsAverages", "POST", data);
        }

        public void InsertMessagePageAdditionalLog(int nCurrentMessagePageLimit, int nCurrentMessagePageLimitMaximum, int nCurrentMessagePageSent, string strComputerName, string strComputerUserName)
        {
            // Sends the current limit, the maximum limit and the sent count, together with the
            // computer and user names. Nothing here checks that the sent count stays within either
            // limit.
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"nCurrentMessagePageLimit", nCurrentMessagePageLimit},
                {"nCurrentMessagePageLimitMaximum", nCurrentMessagePageLimitMaximum},
                {"nCurrentMessagePageSent", nCurrentMessagePageSent},
                {"strComputerName", strComputerName},
                {"strComputerUserName", strComputerUserName}
            };
            Client.Execute("Sms/InsertMessagePageAdditionalLog", "POST", data, WebExecuteType.NoFaultException);
        }
        #endregion
    }
}
