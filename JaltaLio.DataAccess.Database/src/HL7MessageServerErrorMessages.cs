/*
 * Gives access to HL7 message server error rows: date-filtered listings, one row by id, an
 * unviewed count and a bulk viewed flag. It also has per-column helpers for the three text columns
 * MessageText, MessageError and ErrorText. For each text column there is a query for ids whose
 * column is non-empty, a reader returning the column as bytes, a clearer that sets it to '', and a
 * storage-id lookup. Because the id queries only match non-empty values, a row cleared by its
 * Delete…ById method no longer shows up in the matching GetAllIdsWith… result.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Text;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data access for HL7 message server error rows; service types 10 and 11 are the PelraTo
    /// servers used in the listings and counts below.
    /// </summary>
    public class HL7MessageServerErrorMessages : DataAccessObject, IHL7MessageServerErrorMessages
    {
        /// <summary>
        /// The formatted date is aliased as createdate, so the ORDER BY names the table to sort on
        /// the raw datetime; sorting by the alias would order the month-first text and mix years.
        /// dtDate.Date drops the time so it can equal DATE(createdate).
        /// </summary>
        public DataSet GetForListView(int hl7messageserverid, DateTime dtDate)
        {
            string strSQL = @"SELECT errormessageid, DATE_FORMAT(createdate,'%m-%d-%Y %h:%i %p') AS createdate, messagetext, messageerror, errortext
                            FROM hl7messageservererrormessages 
                            WHERE hl7messageserverid = ?hl7messageserverid AND DATE(createdate) = ?dtDate ORDER BY hl7messageservererrormessages.createdate DESC;";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>() {
                { "?hl7messageserverid", hl7messageserverid },
                { "?dtDate", dtDate.Date }
            };

            return Client.GetDataSet(strSQL, parameters);
        }

        /// <summary>
        /// Lists errors from enabled PelraTo servers between two days inclusive, oldest first, and
        /// returns at most 100 rows.
        /// </summary>
        public DataSet GetForListView(DateTime dtStart, DateTime dtEnd)
        {
            // Both bounds go through .Date and DATE(), so whole days are matched at each end, and
            // a start later than the end returns no rows. With ascending order and the limit, a
            // range holding 150 errors returns the oldest 100.
            string strSQL = @"SELECT ErrorMsgs.ErrorMessageId, DATE_FORMAT(createdate,'%m-%d-%Y %h:%i %p'), ErrorMsgs.ErrorText, ErrorMsgs.MessageText, ErrorMsgs.Viewed
                            FROM Hl7MessageServerErrorMessages AS ErrorMsgs
                                INNER JOIN Hl7MessageServers AS Servers ON Servers.Hl7MessageServerId = ErrorMsgs.Hl7MessageServerId
                            WHERE Servers.ServiceType IN (10, 11) 
                                AND Servers.Disabled = 0 
                                AND DATE(ErrorMsgs.CreateDate) BETWEEN DATE(?DateStart) AND DATE(?DateEnd)
                            ORDER BY ErrorMsgs.CreateDate ASC
                            LIMIT 100;";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>() {
                { "?DateStart", dtStart.Date },
                { "?DateEnd", dtEnd.Date }
            };

            return Client.GetDataSet(strSQL, parameters);
        }

        public DataRow GetById(int nErrorMessageId)
        {
            // Returns every column of the one row with this id.
            string strSQL = @"SELECT * FROM Hl7MessageServerErrorMessages WHERE ErrorMessageId = ?ErrorMessageId;";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>() {
                { "?ErrorMessageId", nErrorMessageId }
            };

            return Client.GetDataRow(strSQL, parameters);
        }

        /// <summary>
        /// Marks every error from PelraTo servers as viewed, disabled servers included, in one
        /// multi-table update.
        /// </summary>
        public void UpdateAsViewed()
        {
            // The comma join with the WHERE equality acts as an inner join, so only error rows
            // whose server exists and has type 10 or 11 change. Errors belonging to any other
            // server type keep their Viewed value.
            string strSQL = @"UPDATE Hl7MessageServerErrorMessages, Hl7MessageServers SET Hl7MessageServerErrorMessages.Viewed = ?Viewed WHERE Hl7MessageServerErrorMessages.Hl7MessageServerId = Hl7MessageServers.Hl7MessageServerId AND Hl7MessageServers.ServiceType IN (10, 11);";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>() {
                { "?Viewed", true }
            };

            Client.Execute(strSQL, parameters);
        }

        /// <summary>
        /// Counts unviewed errors on enabled PelraTo servers; this is the count that UpdateAsViewed
        /// clears.
        /// </summary>
        public Int32 CountNewPelraToMessages()
        {
            string strSQL = @"SELECT COUNT(ErrorMsgs.ErrorMessageId) AS Total 
                            FROM Hl7MessageServerErrorMessages AS ErrorMsgs 
                                INNER JOIN Hl7MessageServers AS Servers ON Servers.Hl7MessageServerId = ErrorMsgs.Hl7MessageServerId
                            WHERE
                                Servers.ServiceType IN (10, 11) AND Servers.Disabled = 0 AND ErrorMsgs.Viewed = 0;";

            // The query takes no parameters. COUNT yields a number in every case, 0 when no row
            // matches.
            return Client.GetValue<Int32>(strSQL);
        }

        public Int32 GetMessageTextStorageIdById(Int32 nErrorMessageId)
        {
            // Each of the three storage lookups passes the same table and key column and differs
            // only in the storage-id column and the path-like name, one per text column.
            return Client.Storage.GetStorageIdBy("HL7MessageServerErrorMessages", "ErrorMessageId", nErrorMessageId, "MessageTextStorageId", "HL7MessageServerErrorMessages/MessageText", true, "txt");
        }

        public Int32 GetMessageErrorStorageIdById(Int32 nErrorMessageId)
        {
            return Client.Storage.GetStorageIdBy("HL7MessageServerErrorMessages", "ErrorMessageId", nErrorMessageId, "MessageErrorStorageId", "HL7MessageServerErrorMessages/MessageError", true, "txt");
        }

        public Int32 GetErrorTextStorageIdById(Int32 nErrorMessageId)
        {
            return Client.Storage.GetStorageIdBy("HL7MessageServerErrorMessages", "ErrorMessageId", nErrorMessageId, "ErrorTextStorageId", "HL7MessageServerErrorMessages/ErrorText", true, "txt");
        }

        public DataSet GetAllIdsWithMessageText()
        {
            // The != '' test also skips rows where MessageText is NULL, since a comparison with
            // NULL is never true.
            string strSQL = @"SELECT ErrorMessageId FROM Hl7MessageServerErrorMessages WHERE MessageText != ''";

            return Client.GetDataSet(strSQL);
        }

        public DataSet GetAllIdsWithMessageError()
        {
            string strSQL = @"SELECT ErrorMessageId FROM Hl7MessageServerErrorMessages WHERE MessageError != ''";

            return Client.GetDataSet(strSQL);
        }

        public DataSet GetAllIdsWithErrorText()
        {
            string strSQL = @"SELECT ErrorMessageId FROM Hl7MessageServerErrorMessages WHERE ErrorText != ''";

            return Client.GetDataSet(strSQL);
        }

        /// <summary>
        /// Reads the text column and returns it as UTF-8 bytes, so characters outside ASCII are
        /// kept.
        /// </summary>
        public byte[] GetMessageTextById(Int32 nErrorMessageId)
        {
            string strCommand = @"SELECT MessageText FROM Hl7MessageServerErrorMessages WHERE ErrorMessageId = ?nErrorMessageId";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>() {
                { "?nErrorMessageId", nErrorMessageId }
            };

            string strResult = Client.GetValue<string>(strCommand, parameters);

            return Encoding.UTF8.GetBytes(strResult);
        }

        public byte[] GetMessageErrorById(Int32 nErrorMessageId)
        {
            string strCommand = @"SELECT MessageError FROM Hl7MessageServerErrorMessages WHERE ErrorMessageId = ?nErrorMessageId";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>() {
                { "?nErrorMessageId", nErrorMessageId }
            };

            string strResult = Client.GetValue<string>(strCommand, parameters);

            // Encoding.ASCII writes '?' for each character outside ASCII, unlike the UTF-8 reader
            // for MessageText.
            return Encoding.ASCII.GetBytes(strResult);
        }

        public byte[] GetErrorTextById(Int32 nErrorMessageId)
        {
            string strCommand = @"SELECT ErrorText FROM Hl7MessageServerErrorMessages WHERE ErrorMessageId = ?nErrorMessageId";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>() {
                { "?nErrorMessageId", nErrorMessageId }
            };

            string strResult = Client.GetValue<string>(strCommand, parameters);

            // Uses ASCII like GetMessageErrorById, so non-ASCII characters come back as '?'.
            return Encoding.ASCII.GetBytes(strResult);
        }

        public void DeleteMessageTextById(Int32 nErrorMessageId)
        {
            // Clears the column to '' instead of deleting the row, so the row and its other
            // columns stay. The empty value takes it out of GetAllIdsWithMessageText.
            string strCommand = @"UPDATE Hl7MessageServerErrorMessages SET MessageText = '' WHERE ErrorMessageId = ?nErrorMessageId";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>() {
                { "?nErrorMessageId", nErrorMessageId }
            };

            Client.Execute(strCommand, parameters);
        }

        public void DeleteMessageErrorById(Int32 nErrorMessageId)
        {
            // Same clearing as DeleteMessageTextById, for MessageError; the row then drops out of
            // GetAllIdsWithMessageError.
            string strCommand = @"UPDATE Hl7MessageServerErrorMessages SET MessageError = '' WHERE ErrorMessageId = ?nErrorMessageId";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>() {
                { "?nErrorMessageId", nErrorMessageId }
            };

            Client.Execute(strCommand, parameters);
        }

        public void DeleteErrorTextById(Int32 nErrorMessageId)
        {
            // Same clearing for ErrorText; the row then drops out of GetAllIdsWithErrorText.
            string strCommand = @"UPDATE Hl7MessageServerErrorMessages SET ErrorText = '' WHERE ErrorMessageId = ?nErrorMessageId";

            Dictionary<string, Object> parameters = new Dictionary<string, Object>() {
                { "?nErrorMessageId", nErrorMessageId }
            };

            Client.Execute(strCommand, parameters);
        }
    }
}
