/*
 * Stores and routes HL7 messages between practices and partner applications, and reads and writes
 * each practice's settings for every partner. CreateMessage parses the header, resolves the sender
 * and receiver practices, inserts a message row and uploads the text to storage. The read methods
 * query rows first and then fetch each text from storage using the row's Id and CreateDate, so a
 * row and its file must agree on both. Responses reuse their message's CreateDate in their own
 * file path. GetConfig and UpdateConfig turn the practice's link rows with each partner into a
 * Config and back, and most public methods act for the practice whose membership user name is
 * logged on the Client.
 */
using Newtonsoft.Json;

using System;
using System.Data;
using System.Linq;

using System.Collections.Generic;

using JaltaLio.Tracing;

using JaltaLio.HL7;
using JaltaLio.HL7.Default.Incoming;

using JaltaLio.Storage;

namespace JaltaLio.DataAccess.Database
{
    public partial class HL7 : DataAccessObject, IHL7
    {
        #region config
        /// <summary>
        /// One practice's HL7 settings, as GetConfig reads them and UpdateConfig saves them. For
        /// each partner there is an enabled flag, a pair of application ids and a pair of facility
        /// ids. When a partner practice or its link row is missing, the query's IFNULL defaults
        /// turn the flag into false and the ids into empty strings.
        /// </summary>
        public class Config
        {
            /// <summary>
            /// Computed in the GetConfig query as the inverse of the practice row's Disabled
            /// column.
            /// </summary>
            public bool Enabled { get; set; }
            /// <summary>
            /// For each partner, the Enabled, FacilityId and ThirdPartyFacilityId values come from
            /// the practice's link row with that partner. The two ApplicationId values come from
            /// the partner's own practice row, through its AppId and ThirdPartyAppId columns.
            /// </summary>
            public bool TouchMDEnabled { get; set; }
            public string TouchMDApplicationId { get; set; }
            public string TouchMDFacilityId { get; set; }
            public string TouchMDThirdPartyApplicationId { get; set; }
            public string TouchMDThirdPartyFacilityId { get; set; }
            public bool CompassEnabled { get; set; }
            public string CompassApplicationId { get; set; }
            public string CompassFacilityId { get; set; }
            public string CompassThirdPartyApplicationId { get; set; }
            public string CompassThirdPartyFacilityId { get; set; }
            public bool PelraToEnabled { get; set; }
            public string PelraToApplicationId { get; set; }
            public string PelraToFacilityId { get; set; }
            public string PelraToThirdPartyApplicationId { get; set; }
            public string PelraToThirdPartyFacilityId { get; set; }
            /// <summary>
            /// PelraTo is the only partner whose link row is saved with this flag taken from the
            /// Config; the other partners' link rows are written with the default false.
            /// </summary>
            public bool PelraToSaveDFTToChargeCapture { get; set; }
            /// <summary>
            /// GetConfig fills this with the practice's enabled provider mappings only. Provider
            /// rows are saved separately, through UpdatePracticeThirdPartyProvidersPelraTo.
            /// </summary>
            public PracticeThirdPartyProvider[] PelraToProviders { get; set; }
            public bool DravaRenEnabled { get; set; }
            public string DravaRenApplicationId { get; set; }
            public string DravaRenFacilityId { get; set; }
            public string DravaRenThirdPartyApplicationId { get; set; }
            public string DravaRenThirdPartyFacilityId { get; set; }
        }

        /// <summary>
        /// One provider-to-PelraTo facility mapping row.
        /// </summary>
        public class PracticeThirdPartyProvider
        {
            /// <summary>
            /// Id is the mapping row's key. PracticeId is the practice, and ThirdPartyPracticeId is
            /// the PelraTo practice row that the mapping belongs to.
            /// </summary>
            public int Id { get; set; }
            public int PracticeId { get; set; }
            public int ThirdPartyPracticeId { get; set; }
            public int ProviderId { get; set; }
            public string FacilityId { get; set; }
            public string ThirdPartyFacilityId { get; set; }
            /// <summary>
            /// GetPelraToProviders and both routing lookups skip disabled rows, but the provider
            /// upsert still finds them. Sending a provider again with Disabled false therefore
            /// re-enables its existing row instead of adding another.
            /// </summary>
            public bool Disabled { get; set; }
        }




        /// <summary>
        /// Reports whether the logged membership user holds the HL7Service role, as answered by the
        /// practices client.
        /// </summary>
        public bool HasHL7Role()
        {
            return Client.Practices.hasRole("HL7Service", Client.LoggedPracticeMembershipUserName);
        }
        /// <summary>
        /// Validates both ends of an incoming message, stores it and returns the new message id.
        /// The sender is always the logged practice. The receiver is resolved from the header as
        /// traced below, and exactly one of the two must be a third party. The row is inserted
        /// before the file is uploaded, so an upload failure leaves a row whose text cannot be
        /// read; GetMessages deals with that case.
        /// </summary>
        public int CreateMessage(string strMessageText)
        {
            DefaultMessage message = new DefaultMessage();
            // Parse fills Header from the raw text. The sending and receiving application and
            // facility are the only parts used for routing.
            message.Parse(strMessageText);

            string senderApplication = message.Header.SendingApplication;
            string senderFacility = message.Header.SendingFacility;
            string receiverApplication = message.Header.RecevingApplication;
            string receiverFacility = message.Header.RecevingFacility;

            // This lookup also returns disabled practices, so a disabled sender gets its own error
            // instead of "not found".
            DataRow senderPractice = GetPracticeByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            if (senderPractice == null)
                throw new Exception("Sender practice not found");
            if (Convert.ToBoolean(senderPractice["Disabled"]))
                throw new Exception("Sender practice is disabled");
            // A third-party practice must have a ThirdPartyAppId, because the receiving
            // application in a header is matched against that column.
            if (Convert.ToBoolean(senderPractice["ThirdParty"]) && string.IsNullOrEmpty(Convert.ToString(senderPractice["ThirdPartyAppId"])))
                throw new Exception("Sender practice is a third party but it does not have an id");

            // Default receiver: the third-party practice whose ThirdPartyAppId equals the header's
            // receiving application. This is the answer when an ordinary practice sends to a
            // partner.
            DataRow receiverPractice = GetPracticeByThirdPartyId(receiverApplication);
            // A partner sending in: the link row with this partner and with ThirdPartyFacilityId
            // equal to the sending facility names the receiving practice. Example: the partner
            // sends from facility F, and link row (partner, F) has PracticeId 7, so practice 7
            // receives. If nothing matches and the sender is not PelraTo, the receiver stays the
            // app-id lookup, which can only find a third party, so every path then ends in one of
            // the exceptions below.
            if (Convert.ToBoolean(senderPractice["ThirdParty"])) //Third Party ID validations
            {
                DataRow receiverPracticeThirdParty = GetPracticeThirdPartyByThirdPartyId(Convert.ToInt32(senderPractice["Id"]), senderFacility);
                if (receiverPracticeThirdParty != null)
                    receiverPractice = GetPracticeById(Convert.ToInt32(receiverPracticeThirdParty["PracticeId"]));

                //Special rule for PelraTo
                else if (Convert.ToString(senderPractice["Name"]) == practicePelraTo)
                {
                    // For PelraTo the facility pair selects a provider mapping instead. The
                    // sending facility is used as the partner facility and the receiving facility
                    // as the practice's own.
                    DataRow providerThirdParty = GetPracticeThirdPartyProvidersByFacilityId(Convert.ToInt32(senderPractice["Id"]), senderFacility, receiverFacility);
                    if (providerThirdParty != null)
                        receiverPractice = GetPracticeById(Convert.ToInt32(providerThirdParty["PracticeId"]));
                }
            }
            // These receiver checks mirror the sender checks. A null here means that neither the
            // app id nor any facility mapping matched.
            if (receiverPractice == null)
                throw new Exception("Receiver practice not found");
            if (Convert.ToBoolean(receiverPractice["Disabled"]))
                throw new Exception("Receiver practice is disabled");
            if (Convert.ToBoolean(receiverPractice["ThirdParty"]) && string.IsNullOrEmpty(Convert.ToString(receiverPractice["ThirdPartyAppId"])))
                throw new Exception("Receiver practice is a third party but it does not have an id");


            // Outbound to a partner: the partner's link row for the receiving facility must belong
            // to the sender, so a practice can only send under its own facility id. Example:
            // practice 7 sends with receiving facility F. The link row (partner,
            // ThirdPartyFacilityId F) must have PracticeId 7; otherwise "not match" is thrown.
            if (Convert.ToBoolean(receiverPractice["ThirdParty"]))
            {
                DataRow receiverPracticeThirdParty = null;

                DataRow receiverPracticeByThirdParty = GetPracticeThirdPartyByThirdPartyId(Convert.ToInt32(receiverPractice["Id"]), receiverFacility);
                if (receiverPracticeByThirdParty != null)
                    receiverPracticeThirdParty = GetPracticeById(Convert.ToInt32(receiverPracticeByThirdParty["PracticeId"]));

                //Special rule for PelraTo
                else if (Convert.ToString(receiverPractice["Name"]) == practicePelraTo)
                {
                    // PelraTo fallback: the sender's provider mapping with this partner for the
                    // receiving facility. The query already filters on the sender's id, so the
                    // match check below passes whenever that practice row is found.
                    DataRow receiverFacilityProviders = GetPracticeThirdPartyProvidersByPracticeId(Convert.ToInt32(senderPractice["Id"]), Convert.ToInt32(receiverPractice["Id"]), receiverFacility);
                    if (receiverFacilityProviders == null)
                        throw new Exception("Receiver practice id is incorrect (not exists)");

                    DataRow providerPractice = GetPracticeById(Convert.ToInt32(receiverFacilityProviders["PracticeId"]));
                    receiverPracticeThirdParty = providerPractice;
                }
                else
                    throw new Exception("Receiver practice id is incorrect (not exists)");

                if (receiverPracticeThirdParty == null)
                    throw new Exception("Receiver practice id is incorrect (not found)");

                if (Convert.ToInt32(receiverPracticeThirdParty["Id"]) != Convert.ToInt32(senderPractice["Id"]))
                    throw new Exception("Receiver practice id is incorrect (not match)");
            }

            // Exactly one side must be a third party. Practice to partner and partner to practice
            // are allowed; partner to partner and practice to practice are refused.
            if (Convert.ToBoolean(senderPractice["ThirdParty"]) && Convert.ToBoolean(receiverPractice["ThirdParty"]))
                throw new Exception("Sender and receiver practices are third parties");

            if (!Convert.ToBoolean(senderPractice["ThirdParty"]) && !Convert.ToBoolean(receiverPractice["ThirdParty"]))
                throw new Exception("Sender and receiver practices are not third parties");


            DateTime dtMessageTicks = DateTime.Now;
            // Drops the sub-second part, e.g. 10:15:30.7 becomes 10:15:30. The same value goes
            // into the row and into the file path, and readers rebuild the path from the row's
            // CreateDate, so both must land on the same day.
            dtMessageTicks = dtMessageTicks.AddTicks(-(dtMessageTicks.Ticks % TimeSpan.TicksPerSecond));

            // The row is written first because its id becomes the file name.
            int nMessageId = InsertMessage(dtMessageTicks, Convert.ToInt32(senderPractice["Id"]), Convert.ToInt32(receiverPractice["Id"]));
            Client.ReadOnly = true;
            // PelraTo text with no \n is normalised: \r\n first becomes \r so that it is not
            // doubled, then every \r becomes \r\n.
            if (Convert.ToString(senderPractice["Name"]) == practicePelraTo && !strMessageText.Contains("\n")) // PelraTo sometimes has one \r not \n, so adding here as long as it works for all integrations
            {
                strMessageText = strMessageText.Replace("\r\n", "\r");
                strMessageText = strMessageText.Replace("\r", "\r\n");
            }
            // The upload uses the message prefix, the truncated time and the possibly rewritten
            // text.
            CreateMessageFile(nMessageId, dtMessageTicks, strMessageText);
            return nMessageId;
        }
        /// <summary>
        /// Returns up to 500 messages addressed to the logged practice with Id above
        /// nLastMessageId, in Id order, each with its text read from storage. An unreadable text
        /// comes back as the error string. When that message was created in the current or an
        /// adjacent minute, the loop stops at it instead, so it and every later message are
        /// returned again on the next call that passes the last Id received.
        /// </summary>
        public DataTable GetMessages(int nLastMessageId)
        {
            // The empty Text column exists only so that Clone below gives an Id, CreateDate, Text
            // schema.
            string strQuery =
           @"SELECT Id, CreateDate, '' AS `Text` FROM HL7.Messages WHERE Id > ?LastMessageId AND ReceiverPracticeId = ?PracticeId ORDER BY Id LIMIT 500";
            int nLoggedPracticeId = GetPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
               {"?LastMessageId", nLastMessageId}, {"?PracticeId", nLoggedPracticeId}
            };

            DataTable dataTable = Client.GetDataTable(strQuery, parameters);

            // Clone copies the columns but no rows. Rows are added one at a time so that the loop
            // can stop early.
            DataTable dtMessages = dataTable.Clone();
            if (dataTable.Rows.Count > 0)
            {
                foreach (DataRow dr in dataTable.Rows)
                {
                    int nId = Convert.ToInt32(dr["Id"]);
                    DateTime CreateDate = Convert.ToDateTime(dr["CreateDate"]);
                    // bReturnError true makes GetFileText return its "An error occurred" text
                    // instead of throwing, which the check below relies on.
                    string strContent = GetMessageText(nId, CreateDate, 0, true);
                    if (strContent.StartsWith("An error occurred"))
                    {
                        
                        //Identify if Save Tran is running so JIT time can be synched
                        if (CreateDate.Minute == DateTime.Now.Minute)
                            break;
                        // Only the minute-of-hour values are compared. Created at minute 15 and
                        // read at minute 14 or 16 stops the loop; created at 15 and read at 18
                        // adds the error text as the content.
                        if (Math.Abs(CreateDate.Minute - DateTime.Now.Minute) == 1)
                            break;
                        // Covers the hour wrap: created at minute 59 and read at minute 0 or 1,
                        // which the one-minute check above does not catch.
                        if (CreateDate.Minute == 59)
                        {
                            if (DateTime.Now.Minute == 0 || DateTime.Now.Minute == 1)
                                break;
                        }
                    }
                    // Values must follow the Id, CreateDate, Text column order of the cloned
                    // table.
                    dtMessages.Rows.Add(nId, CreateDate, strContent);
                }
            }
            return dtMessages;
        }
        /// <summary>
        /// Returns messages sent to the logged practice by one partner, named by its
        /// ThirdPartyAppId, with Id above nLastMessageId. Texts are read with the throwing variant,
        /// so a single unreadable file fails the whole call.
        /// </summary>
        public DataSet GetMessagesByThirdParty(int nLastMessageId, string strThirdPartyId)
        {
            string strQuery =
           @"SELECT Id, CreateDate FROM HL7.Messages WHERE Id > ?LastMessageId AND ReceiverPracticeId = ?PracticeId AND SenderPracticeId = ?SenderPracticeId ORDER BY Id;";
            int nLoggedPracticeId = GetPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            int nSenderPracticeId = GetPracticeIdByThirdPartyId(strThirdPartyId);
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?LastMessageId", nLastMessageId}, {"?PracticeId", nLoggedPracticeId}, {"?SenderPracticeId", nSenderPracticeId}
            };
            
            // Take(50) runs after the query, so every matching row is read from the database, but
            // only the first 50 in Id order get their text fetched.
            return Client.GetDataTable(strQuery, parameters).AsEnumerable().Take(50).ToArray()
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["Id"]),
                    Text = GetMessageText(Convert.ToInt32(row["Id"]), Convert.ToDateTime(row["CreateDate"]))
                }).ToArray()
                .ToDataSet();
        }

        /// <summary>
        /// Records the logged practice's reply to a message it received. The response row is
        /// inserted with empty text because the text goes to storage. The file path uses the
        /// original message's CreateDate, which lets GetResponses rebuild it from the join. The
        /// message is marked processed last, so a second reply is refused, while a failed upload
        /// leaves the message unprocessed.
        /// </summary>
        public void CreateResponse(int nMessageId, string strResponseText)
        {
            DataRow senderPractice = GetPracticeByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            if (senderPractice == null)
                throw new Exception("Sender practice not found");
            if (Convert.ToBoolean(senderPractice["Disabled"]))
                throw new Exception("Sender practice is disabled");
            if (Convert.ToBoolean(senderPractice["ThirdParty"]) && string.IsNullOrEmpty(Convert.ToString(senderPractice["ThirdPartyAppId"])))
                throw new Exception("Sender practice is a third party but it does not have an id");

            DataRow message = GetMessageById(nMessageId);
            if (message == null)
                throw new Exception("Message not found");
            // Only the receiver of a message may answer it.
            if (Convert.ToInt32(message["ReceiverPracticeId"]) != Convert.ToInt32(senderPractice["Id"]))
                throw new Exception("Message belongs to other practice");
            if (Convert.ToBoolean(message["Processed"]))
                throw new Exception("Message was already processed");

            int nMessageResponseId = InsertMessageResponse(nMessageId, "");
            CreateResponseFile(nMessageResponseId, Convert.ToDateTime(message["CreateDate"]), strResponseText);
            UpdateMessageProcessed(Convert.ToInt32(message["Id"]), true);

        }

        /// <summary>
        /// Returns replies to messages that the logged practice sent, with response Id above
        /// nLastMessageResponseId, keeping the first 50 in response Id order. Each text path is
        /// built from the response Id and the message's CreateDate, matching CreateResponse.
        /// </summary>
        public DataSet GetResponses(int nLastMessageResponseId)
        {
            string strQuery =
           @"SELECT MessageResponses.Id, 
                                 MessageResponses.MessageId, 
                                 Messages.CreateDate 
                          FROM HL7.Messages Messages
                          INNER JOIN HL7.MessageResponses MessageResponses ON Messages.Id = MessageResponses.MessageId
                          WHERE MessageResponses.Id > ?LastMessageResponseId
                            AND Messages.SenderPracticeId = ?PracticeId 
                          ORDER BY MessageResponses.Id;";
            int nLoggedPracticeId = GetPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?LastMessageResponseId", nLastMessageResponseId}, {"?PracticeId", nLoggedPracticeId}
            };


            return Client.GetDataTable(strQuery, parameters).AsEnumerable().Take(50).ToArray()
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["Id"]),
                    MessageId = Convert.ToInt32(row["MessageId"]),
                    ResponseText = GetResponseText(Convert.ToInt32(row["Id"]), Convert.ToDateTime(row["CreateDate"]))
                }).ToArray()
                .ToDataSet();
        }
        /// <summary>
        /// Works like GetResponses, limited to messages that the logged practice sent to one
        /// partner named by its ThirdPartyAppId.
        /// </summary>
        public DataSet GetResponsesByThirdParty(int nLastMessageResponseId, string strThirdPartyId)
        {
            string strQuery =
           @"SELECT MessageResponses.Id, 
                                 MessageResponses.MessageId, 
                                 Messages.CreateDate 
                          FROM HL7.Messages Messages
                          INNER JOIN HL7.MessageResponses MessageResponses ON Messages.Id = MessageResponses.MessageId
                          WHERE MessageResponses.Id > ?LastMessageResponseId
                            AND Messages.SenderPracticeId = ?SenderPracticeId
                            AND Messages.ReceiverPracticeId = ?ReceiverPracticeId
                          ORDER BY MessageResponses.Id;";
            int nLoggedPracticeId = GetPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            int nReceiverPracticeId = GetPracticeIdByThirdPartyId(strThirdPartyId);
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?LastMessageResponseId", nLastMessageResponseId}, {"?SenderPracticeId", nLoggedPracticeId}, {"?ReceiverPracticeId", nReceiverPracticeId}
            };

            return Client.GetDataTable(strQuery, parameters).AsEnumerable().Take(50).ToArray()
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["Id"]),
                    MessageId = Convert.ToInt32(row["MessageId"]),
                    ResponseText = GetResponseText(Convert.ToInt32(row["Id"]), Convert.ToDateTime(row["CreateDate"]))
                }).ToArray()
                .ToDataSet();
        }

        /// <summary>
        /// Returns the ThirdPartyFacilityId stored on the logged practice's link row with the
        /// Compass practice. GetPelraToId and GetTouchMDId do the same for their partners.
        /// </summary>
        public string GetCompassId()
        {
            int nLoggedPracticeId = GetPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            int nThirdPartyPracticeId = GetPracticeIdByName(practiceCompass);
            return GetPracticeThirdPartyFacilityIdByPracticeId(nLoggedPracticeId, nThirdPartyPracticeId);
        }
        public string GetPelraToId()
        {
            int nLoggedPracticeId = GetPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            int nThirdPartyPracticeId = GetPracticeIdByName(practicePelraTo);
            return GetPracticeThirdPartyFacilityIdByPracticeId(nLoggedPracticeId, nThirdPartyPracticeId);
        }
        /// <summary>
        /// Splits the link row's ThirdPartyFacilityIds on ';' into a table with one column, Id. For
        /// example, "A;B" gives two rows, A and B. When the value is empty, the returned table has
        /// no columns and no rows.
        /// </summary>
        public DataTable GetPelraToIds() //multiple providers version
        {
            DataTable dataTable = new DataTable();
            int nLoggedPracticeId = GetPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            int nThirdPartyPracticeId = GetPracticeIdByName(practicePelraTo);
            string strThirdPartyFacilityIds = GetPracticeThirdPartyFacilityIdsByPracticeId(nLoggedPracticeId, nThirdPartyPracticeId);
            if (!String.IsNullOrEmpty(strThirdPartyFacilityIds))
                dataTable = strThirdPartyFacilityIds.Split(';').Select(Id => new { Id }).ToDataTable();
            return dataTable; //don't remove from scm side or it will break scm
        }
        public string GetTouchMDId()
        {
            int nLoggedPracticeId = GetPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            int nThirdPartyPracticeId = GetPracticeIdByName(practiceTouchMD);
            return GetPracticeThirdPartyFacilityIdByPracticeId(nLoggedPracticeId, nThirdPartyPracticeId);
        }

        /// <summary>
        /// Returns the partner's own ThirdPartyAppId, with the partner found by its fixed practice
        /// name. The two methods below do the same for PelraTo and TouchMD.
        /// </summary>
        public string GetThirdPartyCompassId()
        {
            return GetPracticeThirdPartyAppIdByName(practiceCompass);
        }
        public string GetThirdPartyPelraToId()
        {
            return GetPracticeThirdPartyAppIdByName(practicePelraTo);
        }
        public string GetThirdPartyTouchMDId()
        {
            return GetPracticeThirdPartyAppIdByName(practiceTouchMD);
        }

        public bool IsPracticeEnabled()
        {
            return IsPracticeEnabled(Client.LoggedPracticeMembershipUserName);
        }
        /// <summary>
        /// Reads the Disabled column for the practice and returns its inverse.
        /// </summary>
        private bool IsPracticeEnabled(string strMembershipUserName)
        {
            string strQuery =
            @"
                SELECT Disabled FROM HL7.Practices WHERE MembershipUserName = ?MembershipUserName
            ";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?MembershipUserName", strMembershipUserName}
            };

            return !Client.GetValue<bool>(strQuery, parameters);
        }

        public Config GetConfig()
        {
            return GetConfig(Client.LoggedPracticeMembershipUserName);
        }
        /// <summary>
        /// Builds a Config from the batch query, asked for this single user name. It throws when
        /// there is no practice row for that name.
        /// </summary>
        private Config GetConfig(string strPracticeMembershipUserName)
        {
            var dt = GetConfig(new string[] { strPracticeMembershipUserName });
            if (dt.Rows.Count <= 0)
            {
                throw new Exception("Practice not found");
            }
            // The GROUP BY in the query gives one row per user name, so the first row is the only
            // one.
            DataRow row = dt.Rows[0];

            Config config = new Config
            {
                Enabled = Convert.ToBoolean(row["Enabled"]),
                TouchMDEnabled = Convert.ToBoolean(row["TouchMDEnabled"]),
                TouchMDApplicationId = Convert.ToString(row["TouchMDApplicationId"]),
                TouchMDFacilityId = Convert.ToString(row["TouchMDFacilityId"]),
                TouchMDThirdPartyApplicationId = Convert.ToString(row["TouchMDThirdPartyApplicationId"]),
                TouchMDThirdPartyFacilityId = Convert.ToString(row["TouchMDThirdPartyFacilityId"]),
                CompassEnabled = Convert.ToBoolean(row["CompassEnabled"]),
                CompassApplicationId = Convert.ToString(row["CompassApplicationId"]),
                CompassFacilityId = Convert.ToString(row["CompassFacilityId"]),
                CompassThirdPartyApplicationId = Convert.ToString(row["CompassThirdPartyApplicationId"]),
                CompassThirdPartyFacilityId = Convert.ToString(row["CompassThirdPartyFacilityId"]),
                PelraToEnabled = Convert.ToBoolean(row["PelraToEnabled"]),
                PelraToApplicationId = Convert.ToString(row["PelraToApplicationId"]),
                PelraToFacilityId = Convert.ToString(row["PelraToFacilityId"]),
                PelraToThirdPartyApplicationId = Convert.ToString(row["PelraToThirdPartyApplicationId"]),
                PelraToThirdPartyFacilityId = Convert.ToString(row["PelraToThirdPartyFacilityId"]),
                PelraToSaveDFTToChargeCapture = Convert.ToBoolean(row["PelraToSaveDFTToChargeCapture"]),
                DravaRenEnabled = Convert.ToBoolean(row["DravaRenEnabled"]),
                DravaRenApplicationId = Convert.ToString(row["DravaRenApplicationId"]),
                DravaRenFacilityId = Convert.ToString(row["DravaRenFacilityId"]),
                DravaRenThirdPartyApplicationId = Convert.ToString(row["DravaRenThirdPartyApplicationId"]),
                DravaRenThirdPartyFacilityId = Convert.ToString(row["DravaRenThirdPartyFacilityId"]),
            };
            // PracticeId comes from the same row and, together with the PelraTo id, keys the
            // provider lookup.
            int nPracticeId = Convert.ToInt32(row["PracticeId"]);
            // 0 when the PelraTo partner row is missing, which gives an empty provider list.
            int nPelraToPracticeId = Convert.ToInt32(row["PelraToPracticeId"]); //0 = null

            config.PelraToProviders = GetPelraToProviders(nPracticeId, nPelraToPracticeId);

            return config;
        }
        /// <summary>
        /// Returns one row per requested user name, with every partner's settings as columns. Each
        /// partner practice row is joined by its fixed Name, and the practice's link row is joined
        /// on (PracticeId, partner Id). IFNULL turns a missing partner or link into 0 or '', so the
        /// Convert calls in GetConfig get no DBNull for those columns.
        /// </summary>
        private DataTable GetConfig(string[] strPracticesMembershipUserNames)
        {
            string strQuery =
            @"
                        SELECT
                          Practices.Id AS PracticeId,
                          Practices.MembershipUserName AS PracticeMembershipUserName,

                          IF(Practices.Disabled = 0, 1, 0) AS Enabled,

                          IFNULL(PracticeThirdPartyTouchMD.Enabled, 0) AS TouchMDEnabled,
                          IFNULL(PracticeThirdPartyTouchMD.FacilityId, '') AS TouchMDFacilityId,
                          IFNULL(PracticeThirdPartyTouchMD.ThirdPartyFacilityId, '') AS TouchMDThirdPartyFacilityId,
                          IFNULL(PracticeTouchMD.AppId, '') AS TouchMDApplicationId,
                          IFNULL(PracticeTouchMD.ThirdPartyAppId, '') AS TouchMDThirdPartyApplicationId,

                          IFNULL(PracticeThirdPartyCompass.Enabled, 0) AS CompassEnabled,
                          IFNULL(PracticeThirdPartyCompass.FacilityId, '') AS CompassFacilityId,
                          IFNULL(PracticeThirdPartyCompass.ThirdPartyFacilityId, '') AS CompassThirdPartyFacilityId,
                          IFNULL(PracticeCompass.AppId, '') AS CompassApplicationId,
                          IFNULL(PracticeCompass.ThirdPartyAppId, '') AS CompassThirdPartyApplicationId,

                          IFNULL(PracticePelraTo.Id, 0) AS PelraToPracticeId,
                          IFNULL(PracticeThirdPartyPelraTo.Enabled, 0) AS PelraToEnabled,
                          IFNULL(PracticeThirdPartyPelraTo.FacilityId, '') AS PelraToFacilityId,
                          IFNULL(PracticeThirdPartyPelraTo.ThirdPartyFacilityId, '') AS PelraToThirdPartyFacilityId,
                          IFNULL(PracticeThirdPartyPelraTo.SaveDFTToChargeCapture, 0) AS PelraToSaveDFTToChargeCapture,
                          IFNULL(PracticePelraTo.AppId, '') AS PelraToApplicationId,
                          IFNULL(PracticePelraTo.ThirdPartyAppId, '') AS PelraToThirdPartyApplicationId,

                          IFNULL(PracticeThirdPartyDravaRen.Enabled, 0) AS DravaRenEnabled,
                          IFNULL(PracticeThirdPartyDravaRen.FacilityId, '') AS DravaRenFacilityId,
                          IFNULL(PracticeThirdPartyDravaRen.ThirdPartyFacilityId, '') AS DravaRenThirdPartyFacilityId,
                          IFNULL(PracticeDravaRen.AppId, '') AS DravaRenApplicationId,
                          IFNULL(PracticeDravaRen.ThirdPartyAppId, '') AS DravaRenThirdPartyApplicationId

                        FROM HL7.Practices AS Practices

                        LEFT JOIN HL7.Practices AS PracticeTouchMD    ON(PracticeTouchMD.Name    = 'JaltaLio_TouchMD')
                        LEFT JOIN HL7.Practices AS PracticeCompass    ON(PracticeCompass.Name    = 'JaltaLio_Compass')
                        LEFT JOIN HL7.Practices AS PracticePelraTo     ON(PracticePelraTo.Name     = 'JaltaLio_PelraTo')
                        LEFT JOIN HL7.Practices AS PracticeDravaRen ON(PracticeDravaRen.Name = 'JaltaLio_MML')

                        LEFT JOIN HL7.PracticeThirdParties AS PracticeThirdPartyTouchMD    ON(PracticeThirdPartyTouchMD.PracticeId    = Practices.Id AND PracticeThirdPartyTouchMD.ThirdPartyPracticeId    = PracticeTouchMD.Id)
                        LEFT JOIN HL7.PracticeThirdParties AS PracticeThirdPartyCompass    ON(PracticeThirdPartyCompass.PracticeId    = Practices.Id AND PracticeThirdPartyCompass.ThirdPartyPracticeId    = PracticeCompass.Id)
                        LEFT JOIN HL7.PracticeThirdParties AS PracticeThirdPartyPelraTo     ON(PracticeThirdPartyPelraTo.PracticeId     = Practices.Id AND PracticeThirdPartyPelraTo.ThirdPartyPracticeId     = PracticePelraTo.Id)
                        LEFT JOIN HL7.PracticeThirdParties AS PracticeThirdPartyDravaRen ON(PracticeThirdPartyDravaRen.PracticeId = Practices.Id AND PracticeThirdPartyDravaRen.ThirdPartyPracticeId = PracticeDravaRen.Id)

                        WHERE
                          Practices.MembershipUserName IN(??PracticesMembershipUserNames)
                        GROUP BY
                          Practices.MembershipUserName";
            // The whole array is passed as the value for the IN list.
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"??PracticesMembershipUserNames", strPracticesMembershipUserNames}
            };
            
            return Client.GetDataTable(strQuery, parameters);
        }

        /// <summary>
        /// Saves the four partners' settings for the logged practice in the order TouchMD, Compass,
        /// PelraTo, DravaRen. Each step validates its own values and then upserts its link row, so
        /// an exception in a later partner leaves the earlier ones already saved.
        /// </summary>
        public void UpdateConfig(Config config)
        {
            int nPracticeId = GetPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);

            //
            // TouchMD
            //
            UpdateConfigTouchMD(nPracticeId, config.TouchMDEnabled, config.TouchMDApplicationId, config.TouchMDFacilityId, config.TouchMDThirdPartyApplicationId, config.TouchMDThirdPartyFacilityId);

            //
            // Compass
            //
            UpdateConfigCompass(nPracticeId, config.CompassEnabled, config.CompassApplicationId, config.CompassFacilityId, config.CompassThirdPartyApplicationId, config.CompassThirdPartyFacilityId);

            //
            // PelraTo
            //
            UpdateConfigPelraTo(nPracticeId, config.PelraToEnabled, config.PelraToApplicationId, config.PelraToFacilityId, config.PelraToThirdPartyApplicationId, config.PelraToThirdPartyFacilityId, config.PelraToSaveDFTToChargeCapture);

            //
            // DravaRen
            //
            UpdateConfigDravaRen(nPracticeId, config.DravaRenEnabled, config.DravaRenApplicationId, config.DravaRenFacilityId, config.DravaRenThirdPartyApplicationId, config.DravaRenThirdPartyFacilityId);
        }

        /// <summary>
        /// Enabling TouchMD needs both ids to be non-empty and neither already held by another
        /// practice for TouchMD. If any test fails, TouchMD is saved as disabled with both ids
        /// cleared, and no error is raised. Disabling always clears both ids. Example: enabled with
        /// FacilityId X while another practice uses X is stored as disabled, '' and ''.
        /// </summary>
        private void UpdateConfigTouchMD(int nPracticeId, bool TouchMDEnabled, string TouchMDApplicationId, string TouchMDFacilityId, string TouchMDThirdPartyApplicationId, string TouchMDThirdPartyFacilityId)
        {
            if (TouchMDEnabled)
            {
                // Short-circuit evaluation means the two availability queries run only when both
                // ids are non-empty.
                if (TouchMDFacilityId == "" || TouchMDThirdPartyFacilityId == "" || !IsPracticeThirdPartyFacilityAvailable(practiceTouchMD, nPracticeId, TouchMDFacilityId) || !IsPracticeThirdPartyAvailable(practiceTouchMD, nPracticeId, TouchMDThirdPartyFacilityId))
                {
                    TouchMDEnabled = false;
                    TouchMDFacilityId = "";
                    TouchMDThirdPartyFacilityId = "";
                }
            }
            else
            {
                TouchMDFacilityId = "";
                TouchMDThirdPartyFacilityId = "";
            }
            // ThirdPartyFacilityIds is written as empty on every save made through this path.
            AddOrUpdateTouchMD(nPracticeId, TouchMDEnabled, TouchMDFacilityId, TouchMDThirdPartyFacilityId, "" );
        }
        /// <summary>
        /// Writes only when the TouchMD practice row exists; otherwise nothing is saved for
        /// TouchMD.
        /// </summary>
        private void AddOrUpdateTouchMD(int nPracticeId, bool bEnabled, string strFacilityId, string strThirdPartyFacilityId, string strThirdPartyFacilityIds)
        {
            int nTouchMDId = GetPracticeIdByName(practiceTouchMD);

            if (nTouchMDId > 0)
                AddOrUpdatePracticeThirdParty(nPracticeId, nTouchMDId, bEnabled, strFacilityId, strThirdPartyFacilityId, strThirdPartyFacilityIds);
        }
        /// <summary>
        /// Applies the same validation as UpdateConfigTouchMD, against the Compass partner.
        /// </summary>
        private void UpdateConfigCompass(int nPracticeId, bool CompassEnabled, string CompassApplicationId, string CompassFacilityId, string CompassThirdPartyApplicationId, string CompassThirdPartyFacilityId)
        {
            if (CompassEnabled)
            {
                if (CompassFacilityId == "" || CompassThirdPartyFacilityId == "" || !IsPracticeThirdPartyFacilityAvailable(practiceCompass, nPracticeId, CompassFacilityId) || !IsPracticeThirdPartyAvailable(practiceCompass, nPracticeId, CompassThirdPartyFacilityId))
                {
                    CompassEnabled = false;
                    CompassFacilityId = "";
                    CompassThirdPartyFacilityId = "";
                }
            }
            else
            {
                CompassFacilityId = "";
                CompassThirdPartyFacilityId = "";
            }
            AddOrUpdateCompass(nPracticeId, CompassEnabled, CompassFacilityId, CompassThirdPartyFacilityId, "");
        }
        /// <summary>
        /// Writes only when the Compass practice row exists.
        /// </summary>
        private void AddOrUpdateCompass(int nPracticeId, bool bEnabled, string strFacilityId, string strThirdPartyFacilityId, string strThirdPartyFacilityIds)
        {
            int nCompassId = GetPracticeIdByName(practiceCompass);

            if (nCompassId > 0)
                AddOrUpdatePracticeThirdParty(nPracticeId, nCompassId, bEnabled, strFacilityId, strThirdPartyFacilityId, strThirdPartyFacilityIds);
        }
        /// <summary>
        /// Same rules for PelraTo; the charge-capture flag is saved whether or not PelraTo ends up
        /// enabled.
        /// </summary>
        private void UpdateConfigPelraTo(int nPracticeId, bool PelraToEnabled, string PelraToApplicationId, string PelraToFacilityId, string PelraToThirdPartyApplicationId, string PelraToThirdPartyFacilityId, bool PelraToSaveDFTToChargeCapture)
        {
            if (PelraToEnabled)
            {
                if (PelraToFacilityId == "" || PelraToThirdPartyFacilityId == "" || !IsPracticeThirdPartyFacilityAvailable(practicePelraTo, nPracticeId, PelraToFacilityId) || !IsPracticeThirdPartyAvailable(practicePelraTo, nPracticeId, PelraToThirdPartyFacilityId))
                {
                    PelraToEnabled = false;
                    PelraToFacilityId = "";
                    PelraToThirdPartyFacilityId = "";
                }
            }
            else
            {
                PelraToFacilityId = "";
                PelraToThirdPartyFacilityId = "";
            }
            // The charge-capture flag is passed through unchanged, while the ids may have been
            // cleared above.
            AddOrUpdatePelraTo(nPracticeId, PelraToEnabled, PelraToFacilityId, PelraToThirdPartyFacilityId, "", PelraToSaveDFTToChargeCapture);
        }
        /// <summary>
        /// Writes only when the PelraTo practice row exists, and is the only caller that passes the
        /// charge-capture flag on.
        /// </summary>
        private void AddOrUpdatePelraTo(int nPracticeId, bool bEnabled, string strFacilityId, string strThirdPartyFacilityId, string strThirdPartyFacilityIds, bool saveDFTToChargeCapture)
        {
            int nPelraToId = GetPracticeIdByName(practicePelraTo);

            if (nPelraToId > 0)
                AddOrUpdatePracticeThirdParty(nPracticeId, nPelraToId, bEnabled, strFacilityId, strThirdPartyFacilityId, strThirdPartyFacilityIds, saveDFTToChargeCapture);
        }
        /// <summary>
        /// Same rules for DravaRen.
        /// </summary>
        private void UpdateConfigDravaRen(int nPracticeId, bool DravaRenEnabled, string DravaRenApplicationId, string DravaRenFacilityId, string DravaRenThirdPartyApplicationId, string DravaRenThirdPartyFacilityId)
        {
            if (DravaRenEnabled)
            {
                if (DravaRenFacilityId == "" || DravaRenThirdPartyFacilityId == "" || !IsPracticeThirdPartyFacilityAvailable(practiceDravaRen, nPracticeId, DravaRenFacilityId) || !IsPracticeThirdPartyAvailable(practiceDravaRen, nPracticeId, DravaRenThirdPartyFacilityId))
                {
                    DravaRenEnabled = false;
                    DravaRenFacilityId = "";
                    DravaRenThirdPartyFacilityId = "";
                }
            }
            else
            {
                DravaRenFacilityId = "";
                DravaRenThirdPartyFacilityId = "";
            }            
            AddOrUpdateDravaRen(nPracticeId, DravaRenEnabled, DravaRenFacilityId, DravaRenThirdPartyFacilityId, "");
        }
        /// <summary>
        /// Writes only when the DravaRen practice row exists.
        /// </summary>
        private void AddOrUpdateDravaRen(int nPracticeId, bool bEnabled, string strFacilityId, string strThirdPartyFacilityId, string strThirdPartyFacilityIds)
        {
            int nDravaRenId = GetPracticeIdByName(practiceDravaRen);

            if (nDravaRenId > 0)
                AddOrUpdatePracticeThirdParty(nPracticeId, nDravaRenId, bEnabled, strFacilityId, strThirdPartyFacilityId, strThirdPartyFacilityIds);
        }

        /// <summary>
        /// Upserts each given provider mapping for the logged practice under PelraTo, keyed by
        /// provider id. Providers missing from the array are left as they are. A mapping is turned
        /// off by sending it with Disabled true.
        /// </summary>
        public void UpdatePracticeThirdPartyProvidersPelraTo(PracticeThirdPartyProvider[] PelraToProviders)
        {
            int nPracticeId = GetPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);

            int nThirdPartyPracticeId = GetPracticeIdByName(practicePelraTo);

            foreach (PracticeThirdPartyProvider PelraToProvider in PelraToProviders)
            {
                AddOrUpdatePracticeThirdPartyProviders(nPracticeId, nThirdPartyPracticeId, PelraToProvider.ProviderId, PelraToProvider.FacilityId, PelraToProvider.ThirdPartyFacilityId, PelraToProvider.Disabled);
            }
        }
        #endregion

        #region storage
        /// <summary>
        /// Lists the messages that the logged practice sent to one partner within a date range, up
        /// to 2000 rows, each with only the first 80 characters of its text. Messages with Id above
        /// the partner's LastMessageId are left out.
        /// </summary>
        public DataSet GetSentMessagesByThirdParty(DateTime dtStartDate, DateTime dtEndDate, string strThirdPartyId)
        {
            string strQuery =
           @"SELECT Id, 
                                 CreateDate 
                          FROM HL7.Messages 
                          WHERE (CreateDate >= ?StartDate && CreateDate <= ?EndDate)
                            AND SenderPracticeId = ?SenderPracticeId 
                            AND ReceiverPracticeId = ?ReceiverPracticeId 
                            AND Id <= ?LastMessageId 
                          ORDER BY Id;";

            int nSenderPracticeId = GetPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            int nReceiverPracticeId = GetPracticeIdByThirdPartyId(strThirdPartyId);
            int nLastMessageId = GetPracticeLastMessageIdByPracticeId(nReceiverPracticeId);

            // Moves the end to the last second of its day, e.g. an end of 14:30 on day D becomes
            // 23:59:59 on D. The start is cut to midnight in the parameters below.
            dtEndDate = dtEndDate.Date.Add(new TimeSpan(23, 59, 59));

            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?StartDate", dtStartDate.Date}, {"?EndDate", dtEndDate}, {"?SenderPracticeId", nSenderPracticeId}, {"?ReceiverPracticeId", nReceiverPracticeId}, {"?LastMessageId", nLastMessageId}
            };


            return Client.GetDataTable(strQuery, parameters, null, null).AsEnumerable().Take(2000).ToArray()
                            .Select(row => new
                            {
                                Id = Convert.ToInt32(row["Id"]),
                                CreateDate = Convert.ToDateTime(row["CreateDate"]),
                                Text = GetMessageText(Convert.ToInt32(row["Id"]), Convert.ToDateTime(row["CreateDate"]), 80)
                            }).ToArray()
                            .ToDataSet();
        }
        /// <summary>
        /// Returns the Id and full text of one message sent by the logged practice. A message of
        /// another practice is reported as not found.
        /// </summary>
        public DataRow GetMessage(int nMessageId)
        {
            string strQuery =
            @"SELECT Id, CreateDate FROM HL7.Messages WHERE Id = ?MessageId AND SenderPracticeId = ?PracticeId";
            int nLoggedPracticeId = GetPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?MessageId", nMessageId}, {"?PracticeId", nLoggedPracticeId}
            };
            
            DataRow message = Client.GetDataRow(strQuery, parameters);
            if (message == null)
                throw new Exception("Message not found");

            return new
            {
                Id = Convert.ToInt32(message["Id"]),
                Text = GetMessageText(Convert.ToInt32(message["Id"]), Convert.ToDateTime(message["CreateDate"]))
            }.ToDataRow();
        }

        /// <summary>
        /// Works the same way for a message received by the logged practice.
        /// </summary>
        public DataRow GetMessageReceived(int nMessageId)
        {
            string strQuery =
           @"SELECT Id, CreateDate FROM HL7.Messages WHERE Id = ?MessageId AND ReceiverPracticeId = ?PracticeId";
            int nLoggedPracticeId = GetPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"?MessageId", nMessageId}, {"?PracticeId", nLoggedPracticeId}
            };

            DataRow message = Client.GetDataRow(strQuery, parameters);
            if (message == null)
                throw new Exception("Message not found");

            return new
            {
                Id = Convert.ToInt32(message["Id"]),
                Text = GetMessageText(Convert.ToInt32(message["Id"]), Convert.ToDateTime(message["CreateDate"]))
            }.ToDataRow();
        }

        /// <summary>
        /// Ids that do not belong to messages received by the logged practice are dropped without
        /// an error. At most 2000 rows are returned, each text cut to 80 characters.
        /// </summary>
        public DataSet GetMessagesReceived(int[] MessageIds)
        {
            string strQuery =
            @"SELECT Id, CreateDate FROM HL7.Messages WHERE ReceiverPracticeId = ?PracticeId AND Id IN (??MessageIds) ORDER BY Id";
            int nLoggedPracticeId = GetPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                {"??MessageIds", MessageIds}, {"?PracticeId", nLoggedPracticeId}
            };
            
            return Client.GetDataTable(strQuery, parameters).AsEnumerable().Take(2000).ToArray()
                         .Select(row => new
                         {
                             Id = Convert.ToInt32(row["Id"]),
                             Text = GetMessageText(Convert.ToInt32(row["Id"]), Convert.ToDateTime(row["CreateDate"]), 80)
                         }).ToArray()
                         .ToDataSet();
        }
        #endregion Storage

        #region storage2

        /// <summary>
        /// Messages and responses share one storage folder and path shape and differ only by
        /// prefix, so a message and a response with the same id and day do not collide.
        /// </summary>
        public void CreateMessageFile(int nId, DateTime dtDate, string strContent)
        {
            CreateFile(nId, dtDate, strContent, prefixMessagesKey);
        }
        public void CreateResponseFile(int nId, DateTime dtDate, string strContent)
        {
            CreateFile(nId, dtDate, strContent, prefixResponsesKey);
        }
        /// <summary>
        /// Uploads the text as UTF-8 to the HL7 storage folder at prefix, then the date as
        /// year/month/day, then "/id.txt". For example, message 42 goes under its day's folder as
        /// 42.txt. Any failure is rethrown as a plain Exception that carries only the inner
        /// message.
        /// </summary>
        private void CreateFile(int nId, DateTime dtDate, string strContent, string prefixKey)
        {
            try
            {
                string strPath = string.Format("{0}{1:yyyy/MM/dd}/{2}.txt", prefixKey, dtDate, nId);

                UploadRequest uploadRequest = new UploadRequest();
                uploadRequest.StorageFolder = StorageFolder.HL7;
                uploadRequest.Path = strPath;
                uploadRequest.Bytes = System.Text.Encoding.UTF8.GetBytes(strContent);

                Client.StorageClient.Upload(uploadRequest);
            }
            catch (Exception e)
            {
                throw new Exception("An error occurred while trying to create the message file. Error: " + e.Message);
            }
        }

        /// <summary>
        /// nMaxChars 0 returns the whole text, and bReturnError true turns a read failure into a
        /// returned error string.
        /// </summary>
        public string GetMessageText(int nId, DateTime dtCreatedDate, int nMaxChars = 0, bool bReturnError = false)
        {
            return GetFileText(nId, dtCreatedDate, prefixMessagesKey, nMaxChars, bReturnError);
        }
        /// <summary>
        /// Always throws on a read failure and never truncates.
        /// </summary>
        public string GetResponseText(int nId, DateTime dtCreatedDate)
        {
            return GetFileText(nId, dtCreatedDate, prefixResponsesKey);
        }
        /// <summary>
        /// Rebuilds the path exactly as CreateFile does from the id, date and prefix, so the two
        /// formats must stay identical.
        /// </summary>
        private string GetFileText(int nId, DateTime dtCreatedDate, string prefixKey, int nMaxChars = 0, bool bReturnError = false)
        {
            try
            {
                DownloadRequest downloadRequest = new DownloadRequest();
                downloadRequest.StorageFolder = StorageFolder.HL7;
                downloadRequest.Path = string.Format("{0}{1:yyyy/MM/dd}/{2}.txt", prefixKey, dtCreatedDate, nId);

                DownloadResponse downloadResponse;

                downloadResponse = Client.StorageClient.Download(downloadRequest);

                string strText;
                strText = System.Text.Encoding.UTF8.GetString(downloadResponse.Bytes);
                // Cuts the text to at most nMaxChars: 80 of a 200-character text, or all 50 of a
                // 50-character one.
                if (nMaxChars > 0)
                    strText = strText.Substring(0, Math.Min(nMaxChars, strText.Length));

                return strText;
            }
            catch (Exception e)
            {
                // GetMessages detects failures by the "An error occurred" start of this text, so
                // that wording must keep its opening.
                string strError = string.Format("An error occurred while trying to get the message text (Id: {0}). Error: {1}", nId, e.Message);

                if (bReturnError)
                    return strError;
                else
                    throw new Exception(strError);
            }
        }
        #endregion storage
    }
}
