/*
 * Keeps the received log for incoming HL7 messages: it lists processed and failed entries for a
 * day range, counts them, marks entries as viewed, and runs the import. Run starts from the
 * highest MessageId already logged and pages through Client.HL7.GetMessages until a page comes
 * back empty. For each message it parses the header for sending application and type, then hands
 * the message to the handler of every enabled integration whose application id and type match.
 * Each message that gets past header parsing is logged through Insert, and the cursor moves to its
 * id.
 */
using System;
using System.Collections.Generic;
using System.Data;

using JaltaLio.HL7;



namespace JaltaLio.DataAccess.Database
    {
    public class Received : DataAccessObject, IReceived
        {
        public DataSet GetMessagesProcessed(DateTime dtStart, DateTime dtEnd)
            {
            // DATE() on both sides compares calendar days, so time of day is ignored and both ends
            // are inclusive. A start and end on the same day at any times match that whole day.
            // The result is newest first, capped at 2000 rows, and its message column is always an
            // empty string.
            string strSql =
                        "SELECT " +
                        "   messageid, processeddate, '' as message " +
                        "FROM received " +
                        "WHERE processed = 1 " +
                        "AND DATE(processeddate) BETWEEN DATE(?DateStart) AND DATE(?DateEnd) " +
                        "ORDER BY processeddate DESC LIMIT 2000;";

            var parameters = new Dictionary<string, Object>();
            parameters.Add("?DateStart", dtStart.Date);
            parameters.Add("?DateEnd", dtEnd.Date);

            return Client.GetDataSet(strSql, parameters);
            }

        public DataSet GetMessagesErrors(DateTime dtStart, DateTime dtEnd)
            {
            // Same window and cap as the processed list, but for failed rows. Viewed rows are
            // included here, unlike in the error count.
            string strSql =
                        "SELECT " +
                        "   messageid, processeddate, error, '' as message, viewed " +
                        "FROM received " +
                        "WHERE processed = 0 " +
                        "AND DATE(processeddate) BETWEEN DATE(?DateStart) AND DATE(?DateEnd) " +
                        "ORDER BY processeddate DESC LIMIT 2000;";

            var parameters = new Dictionary<string, Object>();
            parameters.Add("?DateStart", dtStart.Date);
            parameters.Add("?DateEnd", dtEnd.Date);

            return Client.GetDataSet(strSql, parameters);
            }

        public DataRow GetMessagesCount()
            {
            // Counts over the whole table with no date limit. Errors counts only failures not yet
            // viewed. SUM over an empty table gives null, so IFNULL turns both counts to 0.
            string strSql = @"SELECT
                            IFNULL(SUM(IF(processed = 1, 1, 0)), 0) AS processed,
                            IFNULL(SUM(IF(processed = 0 and viewed = 0, 1, 0)), 0) as errors
                        FROM received;";

            return Client.GetDataRow(strSql);
            }

        public void UpdateAsViewed(DateTime dtStart, DateTime dtEnd)
            {
            // Only rows still unviewed in the day range change, and processed rows are flagged as
            // well as failures. The error count in GetMessagesCount drops by the failures marked
            // here.
            string strSql = "UPDATE Received SET Viewed = 1 WHERE Viewed = 0 AND (DATE(processeddate) BETWEEN DATE(?DateStart) AND DATE(?DateEnd));";

            var parameters = new Dictionary<string, Object>();
            parameters.Add("?DateStart", dtStart.Date);
            parameters.Add("?DateEnd", dtEnd.Date);

            Client.Execute(strSql, parameters);
            }

        public void Run()
            {
            // The configuration is read once and used for every message in this run.
            var oConfig = Client.HL7.GetConfig();

            // Let's find the last processed message id
            var nMessageIdFrom = GetLastMessageId();

            // Continue until we are done with all recevied messages
            while (true)
                {


                // Each page is requested from the id of the last message handled. The loop's only
                // exit is an empty page.
                var dt = Client.HL7.GetMessages(nMessageIdFrom);
                if (dt.Rows.Count == 0)
                    break;

                // Let's go through each message
                foreach (DataRow dr in dt.Rows)
                    {
                    // Get the message id
                    var intMessageId = Convert.ToInt32(dr["Id"]);

                    // Extract Text
                    var message = dr["Text"].ToString();

                    // The cast of -1 is kept only on the error-text path. Enum.TryParse overwrites
                    // it, and a failed parse leaves the enum's zero value instead.
                    var receiverType = (ReceiverType)(-1);

                    // Check if we have any issues
                    if (message.StartsWith("An error occurred"))
                        {
                        // Error text is logged as unprocessed with no patient. The cursor is moved
                        // here because continue skips the update at the end of the loop.
                        Insert(intMessageId, receiverType, false, 0, 0, message);
                        nMessageIdFrom = intMessageId;
                        // Move to the next message
                        continue;
                        }

                    // First message is default message
                    var dm = new JaltaLio.HL7.Default.Incoming.DefaultMessage();
                    // Header parsing sits before the try, so an exception here leaves Run without
                    // a log row for this message.
                    dm.Parse(message);
                    var sendingApplicationId = dm.Header.SendingApplication;

                    // A type string matching no ReceiverType member leaves processMessage false.
                    // The message is then logged as unprocessed with an empty error.
                    var processMessage = Enum.TryParse(dm.Header.MessageType, out receiverType);

                    // Process Messages
                    try
                        {
                        // These defaults are what gets logged when no handler matches:
                        // unprocessed, patient 0, empty error. nApptId is never changed, so it is
                        // always logged as 0.
                        bool bProcessed = false;
                        int nPatientId = 0;
                        int nApptId = 0;
                        bool isExpired = false;
                        var strError = "";

                        // The integration blocks are separate ifs, not else-ifs. If two configs
                        // share an application id, more than one handler runs and the last one's
                        // outputs are logged.
                        if (processMessage)
                            {
                            // Process Compass Messages
                            if (oConfig.CompassEnabled && sendingApplicationId == oConfig.CompassThirdPartyApplicationId)
                                {
                                if (receiverType == ReceiverType.ADT)
                                    {
                                    var patientMessage = new JaltaLio.HL7.Compass.Incoming.PatientMessage();
                                    patientMessage.Parse(message);

                                    // Process
                                    Client.HL7Compass.PatientReceived(oConfig, intMessageId, patientMessage, out nPatientId, out isExpired, out strError);
                                    // An expired message is logged as not processed, together with
                                    // the handler's error text and patient id.
                                    bProcessed = !isExpired;
                                    }
                                else if (receiverType == ReceiverType.ZBA)
                                    {
                                    var balancesMessage = new JaltaLio.HL7.Compass.Incoming.BalancesMessage();
                                    balancesMessage.Parse(message);

                                    // Process
                                    Client.HL7Compass.BalancesReceived(oConfig, intMessageId, balancesMessage, out isExpired, out strError);
                                    // Balance and insurance handlers return no patient, so
                                    // nPatientId stays 0 for these types.
                                    bProcessed = !isExpired;
                                    }
                                else if (receiverType == ReceiverType.ZIN)
                                    {
                                    var insuranceMessage = new JaltaLio.HL7.Compass.Incoming.InsurancesMessage();
                                    insuranceMessage.Parse(message);

                                    // Process
                                    Client.HL7Compass.InsuranceReceived(oConfig, intMessageId, insuranceMessage, out isExpired, out strError);
                                    bProcessed = !isExpired;
                                    }
                                }

                            // Process PelraTo Messages 
                            if (oConfig.PelraToEnabled && sendingApplicationId == oConfig.PelraToThirdPartyApplicationId && receiverType == ReceiverType.DFT)
                                {
                                var invoiceMessage = new JaltaLio.HL7.PelraTo.Incoming.InvoiceMessage();
                                invoiceMessage.Parse(message);

                                // Process
                                Client.HL7PelraTo.InvoiceReceived(oConfig, intMessageId, invoiceMessage, out nPatientId, out isExpired, out strError);
                                bProcessed = !isExpired;
                                }

                            // Touch MD
                            if (oConfig.TouchMDEnabled && sendingApplicationId == oConfig.TouchMDThirdPartyApplicationId && receiverType == ReceiverType.MDM)
                                {
                                // Let's first parse the message received
                                var documentMessage = new JaltaLio.HL7.TouchMD.Incoming.DocumentMessage();
                                // TouchMD and DravaRen handlers return no expiry or error, so
                                // these messages are always logged as processed with an empty
                                // error unless an exception is thrown.
                                documentMessage.Parse(message);

                                // Lets process the Touch MD - Document
                                Client.HL7TouchMD.DocumentReceived(oConfig, documentMessage, out nPatientId);

                                // Set this to processed
                                bProcessed = true;
                                }

                            // DravaRen Messages
                            if (oConfig.DravaRenEnabled && sendingApplicationId == oConfig.DravaRenThirdPartyApplicationId)
                                {
                                if (receiverType == ReceiverType.ADT)
                                    {
                                    var patient = new JaltaLio.HL7.DravaRen.Incoming.PatientMessage();
                                    patient.Parse(message);

                                    // Process
                                    Client.HL7DravaRen.PatientReceived(oConfig, patient, out nPatientId);

                                    // Set bProcessed to true
                                    bProcessed = true;
                                    }
                                else if (receiverType == ReceiverType.MDM)
                                    {
                                    var patient = new JaltaLio.HL7.DravaRen.Incoming.DocumentMessage();
                                    patient.Parse(message);

                                    // Process
                                    Client.HL7DravaRen.DocumentReceived(oConfig, patient, out nPatientId);

                                    // Set bProcessed to true
                                    bProcessed = true;
                                    }
                                }
                            }

                        // Log the message that was received
                        Insert(intMessageId, receiverType, bProcessed, nPatientId, nApptId, strError);
                        }
                    catch (Exception err)
                        {
                        // err.ToString() stores the message and stack trace. The patient id is
                        // logged as 0 even if a handler had already set one.
                        Insert(intMessageId, receiverType, false, 0, 0, err.ToString());
                        }

                    // The cursor advances past failures too, so a failed message is not retried in
                    // this run. The next Run resumes from the highest logged MessageId.
                    nMessageIdFrom = intMessageId;
                    }
                }
            }


        private int GetLastMessageId()
            {
            string strSql = "SELECT MAX(MessageId) FROM received";

            return Client.GetValue<int>(strSql);
            }

        private void Insert(int nMessageId, ReceiverType ReceiveType, bool bProcessed, int nPatientId, int nApptId, string strError)
            {
            // NOW() stamps ProcessedDate at insert time, and that column is what the day-range
            // queries and UpdateAsViewed filter on.
            string strSql =
                "INSERT INTO Received (MessageId, Type, Processed, ProcessedDate, PatientId, PatientAppointmentId, Error) " +
                "VALUES (?MessageId, ?Type, ?Processed, NOW(), ?PatientId, ?PatientAppointmentId, ?Error)";

            var parameters = new Dictionary<string, Object>();
            parameters.Add("?MessageId", nMessageId);
            parameters.Add("?Type", ReceiveType);
            parameters.Add("?Processed", bProcessed);
            parameters.Add("?PatientId", nPatientId);
            parameters.Add("?PatientAppointmentId", nApptId);
            parameters.Add("?Error", strError);

            Client.Execute(strSql, parameters);
            }
        }
    }
