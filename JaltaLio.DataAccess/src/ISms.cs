/*
 * Declares SMS operations: reading practice phone numbers as strings, sending marketing or
 * correspondence messages to a number, and reporting queries returned as DataSets and filtered by
 * date, patient ids or message purpose.
 */
namespace JaltaLio.DataAccess {
    using System;
    using System.Collections.Generic;
    using System.Data;

    public interface ISms : IDataAccessObject {
        string GetPhoneNumbers();
        string GetMarketingPhoneNumber();
        string GetCorrespondencePhoneNumber();
        void SendMarketingMessage(string to, string body);
        void SendCorrespondenceMessage(string to, string body);
        DataSet GetCreateMarketingMessagePreviousInfo(DateTime date, List<int> lstPatientIds);
        DataSet GetPracticeStatus(DateTime date, SmsMessagesPurpose messagesPurpose, bool incomingMessages);
        DataSet GetMergesTagsAverages(List<int> lstPatientIds);
        /// <summary>
        /// The page-limit counters, computer name and user name are all supplied by the caller.
        /// </summary>
        void InsertMessagePageAdditionalLog(int nCurrentMessagePageLimit,
            int nCurrentMessagePageLimitMaximum, int nCurrentMessagePageSent,
            string strComputerName, string strComputerUserName);
    }
}
