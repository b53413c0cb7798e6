/*
 * Provides the HL7 v2 text handling shared by derived message classes, working in two directions.
 * The static helpers take raw file content, split it into messages with getMessages, pick segments
 * out of a message with getHL7Segment, and cut segments into '|' fields and '^' components to read
 * patient name, id, birth date and the message timestamp. On the building side, the get*Line
 * methods emit segment templates whose values are {Table.Field} tags. Derived classes add
 * HL7Segment objects to the instance list, then pass the joined template to replaceFields, which
 * swaps each tag for the matching field value. Server settings come from the database through the
 * two config loaders, and insertDocument stores a clinical document row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Abstract, so a concrete message class must derive from it. The base Save and GetHL7Message
    /// do nothing useful by themselves.
    /// </summary>
    public abstract class HL7Data
    {
        /// <summary>
        /// Separator characters used by the static parsers. The builders use the string fields
        /// further down, so the two sets must hold the same characters for parsing and building to
        /// agree.
        /// </summary>
        private static char FIELD_SEPARATOR = '|';
        private static char FIELD_SEPARATOR_REPEATING = '~';
        private static char SUB_COMPONENT_SEPARATOR = '^'; 

        /// <summary>
        /// Database access used by the config loader, by getMSHLine and getEVNLine for the server
        /// clock, and by derived classes. Only the two-argument constructor sets it.
        /// </summary>
        public DataAccessClient _dataAccessClient;
        public string _SystemInformationComputerName;
        public string _SystemInformationUserName;
        /// <summary>
        /// Fallback host copied into a config's ManualSyncHost when that column is empty, so it has
        /// to be set before loadHL7MessageServersConfigs runs.
        /// </summary>
        public string _MySQLServer;

        public int _nUserID;
        public int _nPatientId;
        public int _nDefaultDocumentStorageLocationId;
        public int _nDefaultMetaDataStorageLocationId;
        public bool _bAwardPointsForInsuranceInvoices;
        public string _strCultureCode;

        /// <summary>
        /// Server config given to the two-argument constructor. The parameterless constructor
        /// leaves it null.
        /// </summary>
        protected HL7MessageServerConfig hl7MessageServer;

        /// <summary>
        /// Filled by loadHL7MessageServersConfigs, which swaps in a new list on every call rather
        /// than clearing this one.
        /// </summary>
        public List<HL7MessageServerConfig> hl7MessageServersConfigs = new List<HL7MessageServerConfig>();
        protected HL7MessageServerConfig hl7MessageServerTempGetMessage;
        public string _strHL7ExternalInterface = "External";
        public string _strHL7PracticeInfo = "Practice";

        /// <summary>
        /// Every built segment line ends with a fixed CR LF pair. The parsers split on
        /// Environment.NewLine instead, which matches this only where the platform newline is also
        /// CR LF.
        /// </summary>
        protected string lineSeparator = "\r\n";
        /// <summary>
        /// String forms of the separators, used by the get*Line builders and kept protected so
        /// derived classes build with the same characters.
        /// </summary>
        protected string separator = "|";
        protected string subSeparator = "^";
        protected string repeatingSeparator = "~";

        /// <summary>
        /// Segments owned by this message, in the order they were added. replaceFields looks up tag
        /// values here.
        /// </summary>
        private List<HL7Segment> hl7Segments;
        /// <summary>
        /// Shared across all instances and threads. It stays null until getHL7Segment first has to
        /// split content that has no line breaks.
        /// </summary>
        private static List<string> _lstSegments = null;
        /// <summary>
        /// Leaves _dataAccessClient and hl7MessageServer null. A caller using this constructor must
        /// set _dataAccessClient before calling any method that reads the server clock or the
        /// database.
        /// </summary>
        public HL7Data()
        {
            hl7Segments = new List<HL7Segment>();
        }

        /// <summary>
        /// Keeps the given client and server config, and starts with an empty segment list.
        /// </summary>
        public HL7Data(HL7MessageServerConfig hl7MessageServer, DataAccessClient dataAccessClient)
        {
            _dataAccessClient = dataAccessClient;
            this.hl7MessageServer = hl7MessageServer;
            hl7Segments = new List<HL7Segment>();
        }

        /// <summary>
        /// Clears and refills the shared list. "NTE" is added twice, which only repeats the same
        /// boundary check.
        /// </summary>
        private static void fillSegmentsList()
        {
            // Creates the shared list on first use. Later calls reuse the same list object.
            if (_lstSegments == null)
            {
                _lstSegments = new List<string>();
            }
            // Clearing first means a repeated call rebuilds the same contents instead of appending
            // another copy of every tag.
            _lstSegments.Clear();
            _lstSegments.Add(SEGMENTS.MESSAGE_HEADER);
            _lstSegments.Add(SEGMENTS.PATIENT_IDENTIFICATION);
            _lstSegments.Add(SEGMENTS.ADDITIONAL_PATIENT_DEMOGRAPHICS);
            _lstSegments.Add(SEGMENTS.COMMENTS);
            _lstSegments.Add(SEGMENTS.COMMON_ORDER);
            _lstSegments.Add(SEGMENTS.OBSERVATION_REQUEST);
            _lstSegments.Add(SEGMENTS.OBSERVATION_RESULT);
            _lstSegments.Add(SEGMENTS.OBSERVATION_RESULT_COMMENTS);
            _lstSegments.Add(SEGMENTS.ENCAPSULATED_DATA_FORMAT);
            _lstSegments.Add(SEGMENTS.ACKNOWLEDGEMENT);
            _lstSegments.Add(SEGMENTS.PLACE_OF_SERVICE);
            _lstSegments.Add(SEGMENTS.PATIENT_VISIT);
            _lstSegments.Add(SEGMENTS.INSURANCE_INFORMATION);
            _lstSegments.Add(SEGMENTS.GUARANTOR_INFORMATION);
            _lstSegments.Add(SEGMENTS.DIAGNOSIS_INFORMATION);
            _lstSegments.Add(SEGMENTS.NEXT_OF_KIM_INFORMATION);
            _lstSegments.Add(SEGMENTS.PATIENT_ALLERGY_INFORMATION);
            _lstSegments.Add(SEGMENTS.PHARMACY_ADMINISTRATION);
            _lstSegments.Add(SEGMENTS.PHARMACY_ROUTE);
            _lstSegments.Add(SEGMENTS.EVENT_TYPE);
            _lstSegments.Add(SEGMENTS.CHARGE_INFORMATION);
            _lstSegments.Add(SEGMENTS.RESOURCE_GROUP);
            _lstSegments.Add(SEGMENTS.SCHEDULE_ACTIVITY_INFORMATION);
        }

        /// <summary>
        /// Splits raw content that may hold several HL7 messages into one string per message. Empty
        /// content gives an empty list. The result keeps each message's original text, including
        /// its MSH line, so the static readers below can be run on each entry.
        /// </summary>
        public static List<string> getMessages(string strFileContent)
        {
            List<string> lstMessages = new List<string>();

            if (strFileContent != string.Empty)
            {
                // When the content has line breaks, a message starts at each line beginning
                // "MSH|". Every later line is appended to the current message, and lines before
                // the first header are dropped. Each line keeps its Environment.NewLine ending, so
                // a message always ends with a line break here.
                if (strFileContent.Contains(Environment.NewLine) == true)
                {
                    // Regex.Split is given Environment.NewLine as the pattern. Content that ends
                    // with a line break yields a final empty element, and that element adds one
                    // more line break to the last message.
                    string[] lines = Regex.Split(strFileContent, Environment.NewLine);
                    foreach (string strLine in lines)
                    {
                        // The test needs the '|' right after "MSH", so a line that only starts
                        // with the letters MSH does not open a new message.
                        if (strLine.StartsWith(SEGMENTS.MESSAGE_HEADER + FIELD_SEPARATOR))
                        {
                            lstMessages.Add(strLine + Environment.NewLine);
                        }
                        else
                        {
                            // Lines seen before any header have no message to join and are
                            // skipped.
                            if (lstMessages.Count > 0)
                            {
                                lstMessages[lstMessages.Count - 1] = lstMessages[lstMessages.Count - 1] + strLine + Environment.NewLine;
                            }
                        }
                    }
                }
                else
                {
                    string strContent = strFileContent;

                    // Content without line breaks is cut into messages at each "MSH|". Each
                    // message runs up to the next "MSH|" found at least 4 characters past its own
                    // start, or to the end of the content. For example, "MSH|a|PID|xMSH|b" gives
                    // "MSH|a|PID|x" and "MSH|b". Any text before the first "MSH|" is dropped.
                    while (strContent != string.Empty)
                    {
                        // Finds where the next message begins. When no header is left, whatever
                        // text remains is discarded.
                        int iStart = strContent.IndexOf(SEGMENTS.MESSAGE_HEADER + FIELD_SEPARATOR);
                        if (iStart < 0)
                        {
                            break;
                        }

                        int iLen = -1;
                        // The value 4 is the length of "MSH|", so the search for the next header
                        // starts past the current one and cannot find it again.
                        int iMSHLen = Convert.ToInt32(4);

                        int iEnd = strContent.IndexOf(SEGMENTS.MESSAGE_HEADER + FIELD_SEPARATOR, iStart + iMSHLen);
                        // A following header sets the length to reach just up to it. Otherwise the
                        // length stays negative and the fallback below takes the rest of the
                        // content.
                        if (iEnd >= 0)
                        {
                            iLen = iEnd - iStart;
                        }
                        if (iLen < 0)
                        {
                            iLen = strContent.Length;
                        }

                        // The message text starts at its own header and runs up to the next
                        // header, or to the end.
                        string strMessage = strContent.Substring(iStart, iLen);
                        lstMessages.Add(strMessage);

                        // Drops the leading text and the message just taken, so the next pass
                        // starts at the following "MSH|".
                        strContent = strContent.Remove(0, iStart + strMessage.Length);
                    }
                }
            }

            // Each entry starts with "MSH|". In the line-based branch each entry also ends with a
            // line break.
            return lstMessages;
        }

        /// <summary>
        /// Returns -1 for any value that Convert.ToInt32 rejects, so -1 is ambiguous with a real id
        /// of -1.
        /// </summary>
        private static int GetIntField(string strNum)
        {
            // Starts from -1 so that both a failed conversion and the catch branch give the same
            // sentinel.
            int nNum = -1;
            try
            {
                // Convert.ToInt32 on a string is culture-aware and rejects text such as "12A" or
                // an empty string. Those fall to the catch and return -1, while "123" returns 123.
                nNum = Convert.ToInt32(strNum);
            }
            catch
            {
                nNum = -1;
            }
            return nNum;
        }

        /// <summary>
        /// Overload for callers that do not need the patient id or the found flag.
        /// </summary>
        public static void getPatientInfo(string strMessage, ref string strFirstName, ref string strLastName, ref DateTime dtDob)
        {
            // Gives the overload below a local slot for the id, so the parsed id is discarded.
            int iPatientID = -1;
            getPatientInfo(strMessage, ref strFirstName, ref strLastName, ref dtDob, ref iPatientID);
        }

        /// <summary>
        /// Reads the first PID segment only. The outputs are reset before parsing: empty names,
        /// birth date 1900-01-01 and patient id -1. Returns true only when a non-empty PID segment
        /// was found. Any parsing failure is rethrown wrapped with the message "Get patient info
        /// error".
        /// </summary>
        public static bool getPatientInfo(string strMessage, ref string strFirstName, ref string strLastName, ref DateTime dtDob, ref int iPatientID)
        {
            // False covers empty input, a message without a PID segment, and a PID segment that is
            // empty.
            bool bResult = false;

            try
            {
                strFirstName = string.Empty;
                strLastName = string.Empty;
                // The defaults are set inside the try, so a caller sees them even when no PID is
                // found.
                dtDob = new DateTime(1900, 1, 1);
                iPatientID = -1;
                // An empty message skips all parsing and keeps the defaults set above.
                if (strMessage != string.Empty)
                {
                    // Gets every PID segment in the message, in order of appearance.
                    List<string> lstPatientIdentifications = getHL7Segment(strMessage, SEGMENTS.PATIENT_IDENTIFICATION);
                    if (lstPatientIdentifications.Count > 0)
                    {
                        //Just process the first PID segment
                        string strPatientIdentification = lstPatientIdentifications[0];
                        if (strPatientIdentification != string.Empty)
                        {
                            // PID fields are read by split index, which here equals the HL7 field
                            // number. In "PID|1|123||x|DOE^JOHN||19800215" index 2 is "123", index
                            // 5 is "DOE^JOHN" and index 7 is the birth date.
                            string strPatientName = getHL7Field(strPatientIdentification, FIELDS.PATIENT_IDENTIFICATION.PATIENT_NAME);
                            // A patient id that is not a whole number is returned as -1.
                            iPatientID = GetIntField(getHL7Field(strPatientIdentification, FIELDS.PATIENT_IDENTIFICATION.PATIENT_ID));
                            // The name is split on '^'. With "DOE^JOHN", FIRST_NAME (index 1)
                            // gives "JOHN" and LAST_NAME (index 0) gives "DOE".
                            strFirstName = GetHL7SubComponent(strPatientName, SUB_COMPONENTS.PATIENT_NAME.FIRST_NAME);
                            strLastName = GetHL7SubComponent(strPatientName, SUB_COMPONENTS.PATIENT_NAME.LAST_NAME);
                            // getHL7Field trims the value, so surrounding spaces do not break the
                            // 8-character length test.
                            string strDOB = getHL7Field(strPatientIdentification, FIELDS.PATIENT_IDENTIFICATION.DATE_OF_BIRTH);
                            if (strDOB != string.Empty)
                            {
                                // Only an 8-character "yyyyMMdd" birth date is parsed. Any other
                                // length keeps the 1900-01-01 default, while an invalid
                                // 8-character date throws and is rethrown wrapped.
                                if (strDOB.Length == 8)
                                {
                                    // ParseExact with the invariant culture accepts exactly eight
                                    // digits in year, month, day order, and nothing else.
                                    dtDob = DateTime.ParseExact(strDOB, "yyyyMMdd", CultureInfo.InvariantCulture);
                                }
                            }
                            // Set whenever a non-empty PID was found, even when the name and birth
                            // date came out empty.
                            bResult = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Keeps the original exception as InnerException, so the caller can still reach
                // the parse error details.
                throw new Exception("Get patient info error: " + ex.Message, ex);
            }

            return bResult;
        }

        /// <summary>
        /// Reads the message timestamp from the first MSH segment. When there is no header or no
        /// usable value, it returns a fixed fallback date.
        /// </summary>
        public static DateTime getPatientLastUpdated(string strMessage)
        {
            //Default time to check for RAD updates if the MSH segment hasn't the been updated
            DateTime dtLastUpdated = new DateTime(2000, 1, 1);

            try
            {
                if (strMessage != string.Empty)
                {
                    // Headers are matched on "MSH|", so a message with several headers yields
                    // several entries, and only the first is read.
                    List<string> lstMessageHeaders = getHL7Segment(strMessage, SEGMENTS.MESSAGE_HEADER);

                    if (lstMessageHeaders.Count > 0)
                    {
                        //Just process the first MSH segment
                        string strMessageHeader = lstMessageHeaders[0];
                        if (strMessageHeader != string.Empty)
                        {
                            // Splitting an MSH line puts "MSH" at index 0 and the encoding
                            // characters at index 1. Because MSH-1 is the separator itself, HL7
                            // field MSH-7 lands at index 6.
                            int iDateTimeOfMessageIndex = FIELDS.MESSAGE_HEADER.DATETIME_OF_MESSAGE;

                            string strDateTimeOfMessage = getHL7Field(strMessageHeader, iDateTimeOfMessageIndex);
                            if (strDateTimeOfMessage != string.Empty)
                            {
                                // Only a 14-character "yyyyMMddHHmmss" value replaces the
                                // 2000-01-01 default. A shorter timestamp, such as one without
                                // seconds, is ignored.
                                if (strDateTimeOfMessage.Length == 14)
                                {
                                    // Any 14-character value that is not a valid date, such as one
                                    // containing letters, throws here and is rethrown wrapped
                                    // below.
                                    dtLastUpdated = DateTime.ParseExact(strDateTimeOfMessage, "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Wraps the error with a fixed prefix and keeps the original as InnerException.
                throw new Exception("Get patient last updated: " + ex.Message, ex);
            }

            return dtLastUpdated;
        }

        /// <summary>
        /// Returns 0 for null, empty or unparsable input, so 0 cannot be told apart from a real
        /// zero.
        /// </summary>
        public static int intParse(string strValue)
        {
            // Returns 0 for null and for empty input before parsing is tried.
            if ((strValue == null) || (strValue.Length == 0))
            {
                return 0;
            }

            int iValue = 0;
            try
            {
                // int.Parse uses the current culture. It accepts surrounding spaces, so " 12 "
                // gives 12, but "1.5" or a value past the Int32 range throws and is swallowed,
                // leaving 0.
                iValue = int.Parse(strValue);
            }
            catch (Exception) { }

            return iValue;
        }

        /// <summary>
        /// Creates the tab first if it is missing, and tells the insert whether the tab is new.
        /// Returns the new document id, or -1 when the database row carries an error text.
        /// Exceptions from the insert or the tracing call are swallowed. In that case the id
        /// already read is returned, or -1 if none was read. nStorageId is 0 unless a row came
        /// back.
        /// </summary>
        public static int insertDocument(DataAccessClient dataAccessClient, int nPatientId, string strDocType, string strTabName, string strDescription,
            DateTime dtCreated, DateTime dtDocument, int nUserId, int nExternalDocId, out int nStorageId, string strExternalId2 = "",
            int nPrescriptionDetailId = 0, int nDocumentTemplateId = 0, int nApptId = 0, int nActionType = 0, bool bAllRecordsIncluded = false, bool bTransitionOfCare = false, string strGmailEmailId = "")
        {
            // -1 is what the caller gets when no row comes back or when the first conversion below
            // fails.
            int nCDocumentId = -1;
            bool bIsNewTab = false;
            nStorageId = 0;

            //Create the tab if it doesn't exist
            if (dataAccessClient.Tabs.GetIdByName(strTabName) <= 0)
            {
                dataAccessClient.Tabs.Insert(strTabName, false, "");
                bIsNewTab = true;
            }

            try
            {
                // Arguments are passed by position. dtDocument is sent in the receipt-date slot,
                // as the inline comment shows, and the order must match the parameter list of
                // ClinicalDocuments.Insert.
                DataRow dr = dataAccessClient.ClinicalDocuments.Insert
                    (nPatientId,              //iPatientId,
                    strDocType,               //strDocType,
                    strTabName,               //strTabName,
                    strDescription,           //strDescription,
                    dtDocument,               //dtReceipt,
                    nExternalDocId,           //nExternalDocId,
                    strExternalId2,           //strExternalId2
                    nPrescriptionDetailId,    //nPrescriptionDetailId
                    nDocumentTemplateId,      //nDocumentTemplateId
                    nApptId,                  //nApptId
                    nActionType,              //nActionType
                    bAllRecordsIncluded,      //(0-1) For Document of Type Medical Release
                    bTransitionOfCare,        //(0,1) For Document of Type Medical Release
                    bIsNewTab);               //bIsNewTab
                // A null row skips the id reads, so nStorageId stays 0 and -1 is returned.
                if (dr != null)
                {
                    // The ids are read before the error check, so nStorageId is already set even
                    // when -1 is returned.
                    nCDocumentId = Convert.ToInt32(dr["CDocumentId"]);
                    nStorageId = Convert.ToInt32(dr["StorageId"]);
                    // Any non-empty text in the Error column turns the result into -1 and skips
                    // the tracing call.
                    if (dr["Error"].ToString() != "")
                    {
                        return -1;
                    }
                }

                // Records the new document id on the tracing client when one is attached. When no
                // row came back, the recorded value is -1.
                if (dataAccessClient.TracingClient != null)
                {
                    dataAccessClient.TracingClient.SetParameter(JaltaLio.Tracing.TracingParameter.CurrentClinicalDocumentId, nCDocumentId);
                }
            }
            catch (Exception)
            {
            }

            return nCDocumentId;
        }

        /// <summary>
        /// Replaces the whole list with one config per active server row. A null table leaves the
        /// list empty. Every listed column must exist, and DBNull in a numeric or boolean column
        /// throws from Convert.
        /// </summary>
        public void loadHL7MessageServersConfigs()
        {
            // A new list object replaces the old one. A caller still holding the old list keeps
            // its old contents.
            hl7MessageServersConfigs = new List<HL7MessageServerConfig>();

            // Only rows returned by GetActiveServers become configs. A null table is skipped
            // without error.
            DataTable dt = _dataAccessClient.HL7MessageServers.GetActiveServers();
            if (dt != null)
            {
                // One config per row, added in the order the table returns them.
                foreach (DataRow dr in dt.Rows)
                {
                    HL7MessageServerConfig hl7MessageServerConfig = new HL7MessageServerConfig();
                    // Convert.ToInt32 on a column value throws when that value is DBNull, and the
                    // exception leaves the method, so configs added before that row stay in the
                    // list.
                    hl7MessageServerConfig.hl7messageserverid = Convert.ToInt32(dr["hl7messageserverid"]);
                    hl7MessageServerConfig.servicename = Convert.ToString(dr["servicename"]);
                    hl7MessageServerConfig.servicetype = Convert.ToInt32(dr["servicetype"]);
                    hl7MessageServerConfig.MessageType = Convert.ToInt32(dr["MessageType"]);
                    hl7MessageServerConfig.externalinfo = Convert.ToString(dr["externalinfo"]);
                    hl7MessageServerConfig.practiceinfo = Convert.ToString(dr["practiceinfo"]);
                    hl7MessageServerConfig.launchcode = Convert.ToString(dr["launchcode"]);
                    // Convert.ToBoolean turns a nonzero number into true and accepts the strings
                    // "True" and "False". Other text throws.
                    hl7MessageServerConfig.UseADT = Convert.ToBoolean(dr["UseADT"]);
                    hl7MessageServerConfig.UseSCH = Convert.ToBoolean(dr["UseSCH"]);
                    hl7MessageServerConfig.UseZZZ = Convert.ToBoolean(dr["UseZZZ"]);
                    hl7MessageServerConfig.UseDFT = Convert.ToBoolean(dr["UseDFT"]);
                    hl7MessageServerConfig.UseORM = Convert.ToBoolean(dr["UseORM"]);
                    hl7MessageServerConfig.UseORB = Convert.ToBoolean(dr["UseORB"]);
                    hl7MessageServerConfig.UseVXU = Convert.ToBoolean(dr["UseVXU"]);
                    hl7MessageServerConfig.UseREF = Convert.ToBoolean(dr["UseREF"]);
                    hl7MessageServerConfig.UseMDM = Convert.ToBoolean(dr["UseMDM"]);
                    hl7MessageServerConfig.UseQBP = Convert.ToBoolean(dr["UseQBP"]);
                    hl7MessageServerConfig.SaveChargesToChargeCapture = Convert.ToBoolean(dr["SaveChargesToChargeCapture"]);
                    hl7MessageServerConfig.SendChargeType = Convert.ToBoolean(dr["SendChargeType"]);
                    hl7MessageServerConfig.ExportEmail = Convert.ToBoolean(dr["ExportEmail"]);
                    hl7MessageServerConfig.IgnoreReferringDoctors = Convert.ToBoolean(dr["IgnoreReferringDoctors"]);
                    hl7MessageServerConfig.SendADTBeforeDFT = Convert.ToBoolean(dr["SendADTBeforeDFT"]);
                    hl7MessageServerConfig.CollaborateMDInsurance = Convert.ToBoolean(dr["CollaborateMDInsurance"]);
                    hl7MessageServerConfig.ProcessPV1 = Convert.ToBoolean(dr["ProcessPV1"]);
                    hl7MessageServerConfig.UsingXlink = Convert.ToBoolean(dr["UsingXlink"]);
                    hl7MessageServerConfig.HL7Certification = Convert.ToBoolean(dr["HL7Certification"]);
                    hl7MessageServerConfig.ADTPatientCreate = Convert.ToString(dr["ADTPatientCreate"]);
                    hl7MessageServerConfig.ADTPatientModify = Convert.ToString(dr["ADTPatientModify"]);
                    hl7MessageServerConfig.Username = Convert.ToString(dr["Username"]);
                    // The stored password is decrypted while loading, so the config holds plain
                    // text.
                    hl7MessageServerConfig.Password = JaltaLio.Cryptography.Crypto.DecryptString(Convert.ToString(dr["Password"]));
                    hl7MessageServerConfig.HostAddress = Convert.ToString(dr["HostAddress"]);
                    // HostPort needs an integer-convertible value, unlike the port handled with
                    // TryParse further down, which tolerates bad text.
                    hl7MessageServerConfig.HostPort = Convert.ToInt32(dr["HostPort"]);
                    hl7MessageServerConfig.Directory = Convert.ToString(dr["Directory"]);
                    hl7MessageServerConfig.Domain = Convert.ToString(dr["Domain"]);
                    hl7MessageServerConfig.DefaultUserId = Convert.ToInt32(dr["DefaultUserId"]);
                    hl7MessageServerConfig.QueueMessages = Convert.ToInt32(dr["QueueMessages"]);
                    hl7MessageServerConfig.PollingTime = Convert.ToInt32(dr["PollingTime"]);
                    hl7MessageServerConfig.OnlySendWithButton = Convert.ToBoolean(dr["OnlySendWithButton"]);
                    hl7MessageServerConfig.MMLDocumentTemplateId = Convert.ToInt32(dr["MMLDocumentTemplateId"]);
                    hl7MessageServerConfig.MMLTreatmentPlanId = Convert.ToInt32(dr["MMLTreatmentPlanId"]);
                    hl7MessageServerConfig.TouchMDImageTemplateId = Convert.ToInt32(dr["TouchMDImageTemplateId"]);
                    hl7MessageServerConfig.TouchMDPdfTemplateId = Convert.ToInt32(dr["TouchMDPdfTemplateId"]);
                    hl7MessageServerConfig.TouchMDTreatmentPlanId = Convert.ToInt32(dr["TouchMDTreatmentPlanId"]); ;
                    hl7MessageServerConfig.ResponseHL7MessageServerId = Convert.ToInt32(dr["ResponseHL7MessageServerId"]);
                    hl7MessageServerConfig.PingTime = Convert.ToInt32(dr["PingTime"]);
                    hl7MessageServerConfig.UrlInvite = Convert.ToString(dr["UrlInvite"]);
                    hl7MessageServerConfig.UrlInviteLabel = Convert.ToString(dr["UrlInviteLabel"]);
                    hl7MessageServerConfig.TemplateIdInvite = Convert.ToInt32(dr["TemplateIdInvite"]);
                    hl7MessageServerConfig.TemplateIdNotification = Convert.ToInt32(dr["TemplateIdNotification"]);
                    hl7MessageServerConfig.TemplateIdClinSumNotification = Convert.ToInt32(dr["TemplateIdClinSumNotification"]);
                    hl7MessageServerConfig.ManualSyncPort = Convert.ToInt32(dr["ManualSyncPort"]);
                    hl7MessageServerConfig.ManualSyncHost = Convert.ToString(dr["ManualSyncHost"]);
                    hl7MessageServerConfig.ModernizingMedicineServer = Convert.ToString(dr["ModernizingMedicineServer"]);
                    // Needs to be declared before TryParse can write to it as an out argument. Its
                    // starting value is never read.
                    Int32 nValue = 0;
                    // The port is set only when the column parses as an integer; otherwise the
                    // config keeps its default value.
                    if (Int32.TryParse(Convert.ToString(dr["ModernizingMedicinePort"]), out nValue))
                        hl7MessageServerConfig.ModernizingMedicinePort = nValue;
                    hl7MessageServerConfig.ModernizingMedicinePracticeId = Convert.ToString(dr["ModernizingMedicinePracticeId"]);
                    hl7MessageServerConfig.ModernizingMedicineMacAddress = Convert.ToString(dr["ModernizingMedicineMacAddress"]);
                    hl7MessageServerConfig.ModernizingMedicinePassword = Convert.ToString(dr["ModernizingMedicinePassword"]);
                    hl7MessageServerConfig.ModernizingMedicineResponseHL7MessageServerId = Convert.ToInt32(dr["ModernizingMedicineResponseHL7MessageServerId"]);
                    // Last column read. Any later column added to the table has to be mapped here
                    // and in loadHL7MessageServersConfig, or the two loaders will drift apart.
                    hl7MessageServerConfig.MyJaltaLioPracticeId = Convert.ToInt32(dr["MyJaltaLioPracticeId"]);

                    // An empty manual sync host falls back to _MySQLServer, so _MySQLServer must
                    // be set before loading.
                    if (hl7MessageServerConfig.ManualSyncHost.Length == 0)
                    {
                        // Applied after every column is read, so the fallback wins only when the
                        // stored host converted to an empty string, which includes DBNull.
                        hl7MessageServerConfig.ManualSyncHost = _MySQLServer;
                    }
                    // Each config is added after the fallback is applied, so every entry in the
                    // list already has its final host.
                    hl7MessageServersConfigs.Add(hl7MessageServerConfig);
                }
            }
        }

        /// <summary>
        /// Always replaces the caller's reference. When no row matches the id, the result is a
        /// fresh default config. Unlike the list loader, an empty ManualSyncHost is not replaced
        /// here.
        /// </summary>
        public static void loadHL7MessageServersConfig(ref HL7MessageServerConfig hl7MessageServerConfig, int hl7MessageServerId, DataAccessClient dataAccessClient)
        {
            // The fresh object is assigned before the lookup, so the caller's old reference is
            // dropped even if GetById throws.
            hl7MessageServerConfig = new HL7MessageServerConfig();

            // Looks up the server by id without any active filter, so an inactive server can also
            // be loaded here.
            DataRow dr = dataAccessClient.HL7MessageServers.GetById(hl7MessageServerId);
            if (dr != null)
            {
                // Same column mapping and same Convert rules as the list loader. A DBNull in a
                // numeric or boolean column throws out of this method.
                hl7MessageServerConfig.hl7messageserverid = Convert.ToInt32(dr["hl7messageserverid"]);
                hl7MessageServerConfig.servicename = Convert.ToString(dr["servicename"]);
                hl7MessageServerConfig.servicetype = Convert.ToInt32(dr["servicetype"]);
                hl7MessageServerConfig.MessageType = Convert.ToInt32(dr["MessageType"]);
                hl7MessageServerConfig.externalinfo = Convert.ToString(dr["externalinfo"]);
                hl7MessageServerConfig.practiceinfo = Convert.ToString(dr["practiceinfo"]);
                hl7MessageServerConfig.launchcode = Convert.ToString(dr["launchcode"]);
                hl7MessageServerConfig.UseADT = Convert.ToBoolean(dr["UseADT"]);
                hl7MessageServerConfig.UseSCH = Convert.ToBoolean(dr["UseSCH"]);
                hl7MessageServerConfig.UseZZZ = Convert.ToBoolean(dr["UseZZZ"]);
                hl7MessageServerConfig.UseDFT = Convert.ToBoolean(dr["UseDFT"]);
                hl7MessageServerConfig.UseORM = Convert.ToBoolean(dr["UseORM"]);
                hl7MessageServerConfig.UseORB = Convert.ToBoolean(dr["UseORB"]);
                hl7MessageServerConfig.UseVXU = Convert.ToBoolean(dr["UseVXU"]);
                hl7MessageServerConfig.UseREF = Convert.ToBoolean(dr["UseREF"]);
                hl7MessageServerConfig.UseMDM = Convert.ToBoolean(dr["UseMDM"]);
                hl7MessageServerConfig.UseQBP = Convert.ToBoolean(dr["UseQBP"]);
                hl7MessageServerConfig.SaveChargesToChargeCapture = Convert.ToBoolean(dr["SaveChargesToChargeCapture"]);
                hl7MessageServerConfig.SendChargeType = Convert.ToBoolean(dr["SendChargeType"]);
                hl7MessageServerConfig.ExportEmail = Convert.ToBoolean(dr["ExportEmail"]);
                hl7MessageServerConfig.IgnoreReferringDoctors = Convert.ToBoolean(dr["IgnoreReferringDoctors"]);
                hl7MessageServerConfig.SendADTBeforeDFT = Convert.ToBoolean(dr["SendADTBeforeDFT"]);
                hl7MessageServerConfig.CollaborateMDInsurance = Convert.ToBoolean(dr["CollaborateMDInsurance"]);
                hl7MessageServerConfig.ProcessPV1 = Convert.ToBoolean(dr["ProcessPV1"]);
                hl7MessageServerConfig.UsingXlink = Convert.ToBoolean(dr["UsingXlink"]);
                hl7MessageServerConfig.HL7Certification = Convert.ToBoolean(dr["HL7Certification"]);
                hl7MessageServerConfig.ADTPatientCreate = Convert.ToString(dr["ADTPatientCreate"]);
                hl7MessageServerConfig.ADTPatientModify = Convert.ToString(dr["ADTPatientModify"]);
                hl7MessageServerConfig.Username = Convert.ToString(dr["Username"]);
                // The password is decrypted on load here as well, so both loaders hand out a
                // plain-text value.
                hl7MessageServerConfig.Password = JaltaLio.Cryptography.Crypto.DecryptString(Convert.ToString(dr["Password"]));
                hl7MessageServerConfig.HostAddress = Convert.ToString(dr["HostAddress"]);
                hl7MessageServerConfig.HostPort = Convert.ToInt32(dr["HostPort"]);
                hl7MessageServerConfig.Directory = Convert.ToString(dr["Directory"]);
                hl7MessageServerConfig.Domain = Convert.ToString(dr["Domain"]);
                hl7MessageServerConfig.DefaultUserId = Convert.ToInt32(dr["DefaultUserId"]);
                hl7MessageServerConfig.QueueMessages = Convert.ToInt32(dr["QueueMessages"]);
                hl7MessageServerConfig.PollingTime = Convert.ToInt32(dr["PollingTime"]);
                hl7MessageServerConfig.OnlySendWithButton = Convert.ToBoolean(dr["OnlySendWithButton"]);
                hl7MessageServerConfig.MMLDocumentTemplateId = Convert.ToInt32(dr["MMLDocumentTemplateId"]);
                hl7MessageServerConfig.MMLTreatmentPlanId = Convert.ToInt32(dr["MMLTreatmentPlanId"]);
                hl7MessageServerConfig.TouchMDImageTemplateId = Convert.ToInt32(dr["TouchMDImageTemplateId"]);
                hl7MessageServerConfig.TouchMDPdfTemplateId = Convert.ToInt32(dr["TouchMDPdfTemplateId"]);
                hl7MessageServerConfig.TouchMDTreatmentPlanId = Convert.ToInt32(dr["TouchMDTreatmentPlanId"]); ;
                hl7MessageServerConfig.ResponseHL7MessageServerId = Convert.ToInt32(dr["ResponseHL7MessageServerId"]);
                hl7MessageServerConfig.PingTime = Convert.ToInt32(dr["PingTime"]);
                hl7MessageServerConfig.UrlInvite = Convert.ToString(dr["UrlInvite"]);
                hl7MessageServerConfig.UrlInviteLabel = Convert.ToString(dr["UrlInviteLabel"]);
                hl7MessageServerConfig.TemplateIdInvite = Convert.ToInt32(dr["TemplateIdInvite"]);
                hl7MessageServerConfig.TemplateIdNotification = Convert.ToInt32(dr["TemplateIdNotification"]);
                hl7MessageServerConfig.TemplateIdClinSumNotification = Convert.ToInt32(dr["TemplateIdClinSumNotification"]);
                hl7MessageServerConfig.ManualSyncPort = Convert.ToInt32(dr["ManualSyncPort"]);
                hl7MessageServerConfig.ManualSyncHost = Convert.ToString(dr["ManualSyncHost"]);
                hl7MessageServerConfig.ModernizingMedicineServer = Convert.ToString(dr["ModernizingMedicineServer"]);
                Int32 nValue = 0;
                // Port text that does not parse leaves the config's own default in place, as in
                // the list loader.
                if (Int32.TryParse(Convert.ToString(dr["ModernizingMedicinePort"]), out nValue))
                    hl7MessageServerConfig.ModernizingMedicinePort = nValue;
                hl7MessageServerConfig.ModernizingMedicinePracticeId = Convert.ToString(dr["ModernizingMedicinePracticeId"]);
                hl7MessageServerConfig.ModernizingMedicineMacAddress = Convert.ToString(dr["ModernizingMedicineMacAddress"]);
                hl7MessageServerConfig.ModernizingMedicinePassword = Convert.ToString(dr["ModernizingMedicinePassword"]);
                hl7MessageServerConfig.ModernizingMedicineResponseHL7MessageServerId =
                    Convert.ToInt32(dr["ModernizingMedicineResponseHL7MessageServerId"]);
                // Last column read by this loader. Keep it in step with the list loader when
                // columns change.
                hl7MessageServerConfig.MyJaltaLioPracticeId = Convert.ToInt32(dr["MyJaltaLioPracticeId"]);
            }
        }

        /// <summary>
        /// Returns every occurrence of the named segment, in message order, so repeating segments
        /// such as OBX each get their own entry. An empty message or an absent tag gives an empty
        /// list.
        /// </summary>
        private static List<string> getHL7Segment(string strMessageContent, string strSegment)
        {
            List<string> lstSegments = new List<string>();

            if (strMessageContent != string.Empty)
            {
                // With line breaks, only whole lines beginning with the segment name and '|'
                // match, so "PID|" never matches a "PID1" line.
                if (strMessageContent.Contains(Environment.NewLine) == true)
                {
                    // Each line is tested on its own, and the line break is not kept in the
                    // returned segment text.
                    string[] lines = Regex.Split(strMessageContent, Environment.NewLine);
                    foreach (string strLine in lines)
                    {
                        if (strLine.StartsWith(strSegment + FIELD_SEPARATOR))
                        {
                            lstSegments.Add(strLine);
                        }
                    }
                }
                else
                {
                    // Quick presence check. Content without the tag returns before the shared
                    // boundary list is built.
                    if (strMessageContent.Contains(strSegment + FIELD_SEPARATOR) == true)
                    {
                        // The list of segment boundaries is built once, on first use, and is
                        // shared by every caller through the static field.
                        if (_lstSegments == null)
                        {
                            fillSegmentsList();
                        }

                        // Works on a copy of the reference. The caller's string is unchanged,
                        // since the loop only reassigns the local.
                        string strContent = strMessageContent;

                        // Without line breaks, a segment ends at whichever known segment tag from
                        // _lstSegments appears first after it, at least 4 characters past its
                        // start. If none appears, it runs to the end. For example,
                        // "PID|1|x^yPV1|1" split for PID gives "PID|1|x^y". A segment tag missing
                        // from _lstSegments does not end a segment, so its text stays inside the
                        // preceding one.
                        while (strContent != string.Empty)
                        {
                            // Repeated searches find each occurrence in turn, because every pass
                            // removes what it has already taken.
                            int iStart = strContent.IndexOf(strSegment + FIELD_SEPARATOR);
                            if (iStart < 0)
                            {
                                break;
                            }

                            int iLen = -1;
                            // The value 4 is the three-letter tag plus its '|', so every boundary
                            // search starts past the current segment's own tag.
                            int iSegmentLen = Convert.ToInt32(4);

                            // Tries each known tag and keeps the nearest one found. The same tag
                            // can be the boundary, so consecutive PID segments split apart, and a
                            // listed tag that appears twice still gives a single smallest
                            // distance.
                            foreach (string strNextSegment in _lstSegments)
                            {
                                int iEnd = strContent.IndexOf(strNextSegment + FIELD_SEPARATOR, iStart + iSegmentLen);
                                // The distance is worked out before the found check. A negative
                                // iEnd gives a meaningless value here, and the condition below
                                // ignores it.
                                int iNextSegmentLen = iEnd - iStart;
                                if (iEnd >= 0)
                                {
                                    // Keeps the nearest boundary. For "PID|1|xOBX|1|yPV1|2" the
                                    // candidates are at OBX and PV1, and the OBX one wins.
                                    if ((iLen < 0) || (iNextSegmentLen < iLen))
                                    {
                                        iLen = iNextSegmentLen;
                                    }
                                }
                            }
                            if (iLen < 0)
                            {
                                // With no later known tag, the segment is taken to run to the end
                                // of the remaining content.
                                iLen = strContent.Length;
                            }

                            string strSegmentLine = strContent.Substring(iStart, iLen);
                            lstSegments.Add(strSegmentLine);

                            // Drops everything up to the end of the taken segment, so the next
                            // pass starts after it.
                            strContent = strContent.Remove(0, iStart + strSegmentLine.Length);
                        }
                    }
                }
            }

            return lstSegments;
        }

        /// <summary>
        /// Splits the segment on '|' and trims the result. Index 0 is the segment name itself. An
        /// index past the end, or a segment with no '|', gives an empty string rather than an
        /// exception.
        /// </summary>
        private static string getHL7Field(string strSegmentContent, int iFieldIndex)
        {
            // An empty result is also what comes back for an empty segment and for a segment
            // without any '|'.
            string strField = string.Empty;

            if ((strSegmentContent != string.Empty) && (strSegmentContent.IndexOf(FIELD_SEPARATOR) >= 0))
            {
                // Split keeps empty fields, so "PID|1||x" gives index 2 as an empty string and
                // index 3 as "x", which keeps field positions stable.
                string[] fields = strSegmentContent.Split(FIELD_SEPARATOR);
                // An index at or past the field count gives an empty string. A negative index is
                // not checked here.
                if (iFieldIndex < fields.Length)
                {
                    strField = fields[iFieldIndex];
                }
            }

            // Trims spaces around the field, so padded values compare and measure as trimmed text.
            return strField.Trim();
        }

        /// <summary>
        /// Only the first repetition (before '~') is used. A field without '^' is returned whole
        /// whatever index is asked for, so "DOE^JOHN" with index 1 gives "JOHN", while "DOE" with
        /// index 1 gives "DOE". An index past the last '^' component gives an empty string.
        /// </summary>
        private static string GetHL7SubComponent(string strFieldContent, int iSubComponentIndex)
        {
            // An empty field gives an empty string whatever index is asked for.
            string strSubComponent = string.Empty;

            if (strFieldContent != string.Empty)
            {
                // Keeps only the text before the first '~'. "DOE^JOHN~ROE^JANE" is treated as
                // "DOE^JOHN".
                if (strFieldContent.IndexOf(FIELD_SEPARATOR_REPEATING) >= 0)
                {
                    string[] fields = strFieldContent.Split(FIELD_SEPARATOR_REPEATING);
                    if (fields.Length > 0)
                    {
                        strFieldContent = fields[0];
                    }
                }

                // Components are split on '^' only. Any '&' sub-components stay inside the
                // returned component text.
                if (strFieldContent.IndexOf(SUB_COMPONENT_SEPARATOR) >= 0)
                {
                    string[] subComponents = strFieldContent.Split(SUB_COMPONENT_SEPARATOR);
                    // "DOE^JOHN" with index 2 has only two parts, so the result stays empty.
                    if (iSubComponentIndex < subComponents.Length)
                    {
                        strSubComponent = subComponents[iSubComponentIndex];
                    }
                }
                else
                {
                    // A field without '^' is treated as a single whole value for every index.
                    strSubComponent = strFieldContent;
                }
            }

            return strSubComponent;
        }

        /// <summary>
        /// Message type codes as they appear in the first component of the MSH message type field.
        /// </summary>
        private static class MESSAGES_TYPE
        {
            public static string OBSERVATION_RESULTS = "ORU";
            public static string ACKNOWLEDGEMENT_MESSAGE = "ACK";
            public static string ADMISSION_DISCHARGE_TRANSFER = "ADT";
            public static string SCHEDULING_INFORMATION_UNSOLICITED = "SIU";
            public static string ZIN = "ZIN";
        }

        /// <summary>
        /// Three-character segment tags. Every lookup adds '|' to the tag, so a tag only matches as
        /// a segment name followed by a field.
        /// </summary>
        private static class SEGMENTS
        {
            public static string MESSAGE_HEADER = "MSH";
            public static string PATIENT_IDENTIFICATION = "PID";
            public static string ADDITIONAL_PATIENT_DEMOGRAPHICS = "PD1";
            /// <summary>
            /// COMMENTS and OBSERVATION_RESULT_COMMENTS both hold "NTE", which is why that tag
            /// appears twice in the boundary list.
            /// </summary>
            public static string COMMENTS = "NTE";
            public static string COMMON_ORDER = "ORC";
            public static string OBSERVATION_REQUEST = "OBR";
            public static string OBSERVATION_RESULT = "OBX";
            public static string OBSERVATION_RESULT_COMMENTS = "NTE";
            public static string ENCAPSULATED_DATA_FORMAT = "ZEF";
            public static string ACKNOWLEDGEMENT = "MSA";
            public static string PLACE_OF_SERVICE = "ZPS";
            public static string PATIENT_VISIT = "PV1";
            public static string INSURANCE_INFORMATION = "IN1";
            public static string GUARANTOR_INFORMATION = "GT1";
            public static string DIAGNOSIS_INFORMATION = "DG1";
            public static string NEXT_OF_KIM_INFORMATION = "NK1";
            public static string PATIENT_ALLERGY_INFORMATION = "AL1";
            public static string PHARMACY_ADMINISTRATION = "RXA";
            public static string PHARMACY_ROUTE = "RXR";
            public static string EVENT_TYPE = "EVN";
            public static string CHARGE_INFORMATION = "FT1";
            public static string RESOURCE_GROUP = "RGS";
            public static string SCHEDULE_ACTIVITY_INFORMATION = "SCH";
        }

        /// <summary>
        /// Indexes into the array that getHL7Field gets by splitting a segment on '|', where index
        /// 0 is the segment name.
        /// </summary>
        private static class FIELDS
        {
            /// <summary>
            /// Each index is one less than the HL7 MSH field number, because MSH-1 is the '|'
            /// itself and is never a split element. DATETIME_OF_MESSAGE is 6 for MSH-7.
            /// </summary>
            public static class MESSAGE_HEADER
            {
                public static int SEGMENT_TYPE_ID = 0;
                public static int ENCODING_CHARACTERS = 1;
                public static int SENDING_APPLICATION = 2;
                public static int SENDING_FACILITY = 3;
                public static int RECEIVIG_APPLICATION = 4;
                public static int RECEIVIG_FACILITY = 5;
                public static int DATETIME_OF_MESSAGE = 6;
                public static int SECURITY = 7;
                public static int MESSAGE_TYPE = 8;
                public static int MESSAGE_CONTROL_ID = 9;
                public static int PROCESSING_ID = 10;
                public static int VERSION_ID = 11;
                public static int SEQUENCE_NUMBER = 12;
                public static int CONTINUATION_POINTER = 13;
                public static int ACCEPT_ACKNOWLEDGMENT_TYPE = 14;
                public static int APPLICATION_ACKNOWLEDGMENT_TYPE = 15;
                public static int COUNTRY_CODE = 16;
                public static int CHARACTER_SET = 17;
                public static int PRINCIPAL_LANGUAGE_OF_MESSAGE = 18;
                public static int ALTERNATE_CHARACTER_SET_HANDLING_SCHEME = 19;
            }

            /// <summary>
            /// For PID the index equals the HL7 field number, since index 0 is the "PID" name and
            /// PID-1 follows it.
            /// </summary>
            public static class PATIENT_IDENTIFICATION
            {
                public static int SEGMENT_TYPE_ID = 0;
                public static int SEQUENCE_NUMBER = 1;
                public static int PATIENT_ID = 2;
                public static int PATIENT_IDENTIFIER_LIST = 3;
                public static int ALTERNATE_PATIENT_ID = 4;
                public static int PATIENT_NAME = 5;
                public static int MOTHER_MAIDEN_NAME = 6;
                public static int DATE_OF_BIRTH = 7;
            }
        }

        /// <summary>
        /// Indexes into the parts of a field split on '^', as used by GetHL7SubComponent.
        /// </summary>
        private static class SUB_COMPONENTS
        {
            public static class MESSAGE_TYPE
            {
                public static int TYPE = 0;
                public static int EVENT_CODE = 1;
            }

            /// <summary>
            /// The name field lists the family name first, so LAST_NAME is 0 and FIRST_NAME is 1.
            /// </summary>
            public static class PATIENT_NAME
            {
                public static int LAST_NAME = 0;
                public static int FIRST_NAME = 1;
                public static int MIDDLE_NAME = 2;
                public static int SUFFIX = 3;
            }
        }

        /// <summary>
        /// Segments are kept in the order they are added. GetHL7Segment returns the first one whose
        /// table matches.
        /// </summary>
        protected HL7Segment addSegment(HL7Segment hl7Segment)
        {
            // Duplicates are allowed. Adding the same segment twice puts it in the list twice.
            hl7Segments.Add(hl7Segment);
            return hl7Segment;
        }
        /// <summary>
        /// List.Remove drops only the first matching entry and does nothing when the segment is
        /// absent. The same object is returned either way.
        /// </summary>
        protected HL7Segment removeSegment(HL7Segment hl7Segment)
        {
            hl7Segments.Remove(hl7Segment);
            return hl7Segment;
        }
        /// <summary>
        /// Appends each segment in the given order and returns the caller's own list, not a copy.
        /// </summary>
        protected List<HL7Segment> addSegments(List<HL7Segment> segments)
        {
            foreach (HL7Segment hl7Segment in segments)
            {
                hl7Segments.Add(hl7Segment);
            }
            return segments;
        }
        /// <summary>
        /// Returns the live list, so changes by the caller affect this object.
        /// </summary>
        public List<HL7Segment> GetHL7Segments()
        {
            return this.hl7Segments;
        }
        /// <summary>
        /// Returns null when no segment has the table name, and GetHL7Field then returns null as
        /// well.
        /// </summary>
        public HL7Segment GetHL7Segment(string table)
        {
            // Stays null when the list is empty or no table name matches.
            HL7Segment returnSegment = null;
            foreach (HL7Segment hl7Segment in hl7Segments)
            {
                // The comparison is ordinal and case-sensitive, so a tag's table name has to match
                // the segment's Table exactly.
                if (hl7Segment.Table == table)
                {
                    returnSegment = hl7Segment;
                    break;
                }
            }

            return returnSegment;
        }
        /// <summary>
        /// Finds the segment first and then the field. A missing segment returns null without
        /// calling the segment's own lookup.
        /// </summary>
        public HL7Field GetHL7Field(string tableName, string fieldName)
        {
            HL7Field hl7Field = null;
            HL7Segment hl7Segment = GetHL7Segment(tableName);
            if (hl7Segment != null)
            {
                hl7Field = hl7Segment.GetHL7Field(fieldName);
            }
            return hl7Field;
        }
        /// <summary>
        /// Base versions do nothing or return an empty message; derived classes supply the real
        /// behaviour.
        /// </summary>
        public virtual void Save()
        {
        }

        /// <summary>
        /// The base version returns an empty string. Callers get a real message only from a derived
        /// class.
        /// </summary>
        public virtual string GetHL7Message(HL7MessageServerConfig hl7MessageServer, bool bNewPatient)
        {
            return "";
        }

        /// <summary>
        /// Overload that takes the flag later written into the CON segment by getCONLine. The base
        /// version returns an empty string.
        /// </summary>
        public virtual string GetHL7Message(HL7MessageServerConfig hl7MessageServer, bool bNewPatient, bool bDoNotRequireEmailAuthentication)
        {
            return "";
        }

        /// <summary>
        /// Marks every segment in the list. Segments added afterwards keep their own state.
        /// </summary>
        public void SetAsModified()
        {
            foreach (HL7Segment hl7Segment in hl7Segments)
            {
                hl7Segment.SetAsModified();
            }
        }

        /// <summary>
        /// Clears the modified state on every segment currently in the list.
        /// </summary>
        public void SetAsNotModified()
        {
            foreach (HL7Segment hl7Segment in hl7Segments)
            {
                hl7Segment.SetAsNotModified();
            }
        }

        /// <summary>
        /// Without a default segment, every tag is looked up by table name among this object's
        /// segments.
        /// </summary>
        protected string replaceFields(string message)
        {
            return replaceFields(message, null);
        }

        /// <summary>
        /// Replaces every {Table.Field} or {Table.Field:format} tag in the template with the value
        /// of the matching HL7Field. A tag whose table is hl7DefaultSegment's table is read from
        /// that segment; any other tag is looked up among this object's segments. For example,
        /// "{Patients.DOB:yyyyMMdd}" becomes String.Format("{0:yyyyMMdd}", value), which gives
        /// "19800215".
        /// </summary>
        protected string replaceFields(string message, HL7Segment hl7DefaultSegment)
        {
            //I've build a hl7 document as an template document.
            //I put the values in the places tags of fields, for example:
            //MSH|{number of fields.table.field}|...|{PatientDemographic.FirstName}|...|
            //is a tag
            //
            //Format for tags can be separated for the second value
            //{number of fields.table.field:format}

            const char StartTagChar = '{';
            // The tag syntax is {Table.Field} or {Table.Field:format}. Changing any of these
            // characters changes what counts as a tag in every template.
            const char EndTagChar = '}';
            const char FormatChar = ':';
            const char TableFieldChar = '.';
            string strTag = "";
            string tableName = "";
            string fieldName = "";
            string tagFormat = "";
            string format = "";
            int iTagStart = 0;
            int iTagEnd = 0;

            // iTagStart only moves forward, so each pass looks at text after the last handled tag.
            while (iTagStart < message.Length)
            {
                // Finds the next '{' at or after the current position. None left ends the loop.
                iTagStart = message.IndexOf(StartTagChar, iTagStart);
                if (iTagStart < 0)
                {
                    break;
                }

                // The closing brace is searched from the opening one, so a tag is all text up to
                // the first '}' after it.
                iTagEnd = message.IndexOf(EndTagChar, iTagStart);
                // Takes the text between the braces. For "{Patients.DOB:yyyyMMdd}" it yields
                // "Patients.DOB:yyyyMMdd".
                strTag = message.Substring(iTagStart + 1, iTagEnd - iTagStart - 1);

                //check for format inside the tag
                if (strTag.Contains(FormatChar) == false)
                {
                    tableName = strTag;
                    tagFormat = "";
                    format = "{0}";
                }
                else
                {
                    // Only the text before the second ':' is used as the format; anything after it
                    // is ignored.
                    string[] splittedTag = strTag.Split(FormatChar);
                    tableName = splittedTag[0];
                    tagFormat = splittedTag[1];
                    // "Patients.DOB:yyyyMMdd" gives tableName "Patients.DOB" and format
                    // "{0:yyyyMMdd}". The table and field are split apart in the next step.
                    format = "{0:" + tagFormat + "}";
                }

                //Look for fieldname inside the tag
                if (tableName.Contains(TableFieldChar) == true)
                {
                    // Only the first two parts of the tag are used, so "Table.Field.Extra" reads
                    // Field from Table.
                    string[] splittedTag = tableName.Split(TableFieldChar);
                    // "PatientInsurance.iDob" gives table "PatientInsurance" and field "iDob", and
                    // these are matched against Table and GetHL7Field.
                    tableName = splittedTag[0];
                    fieldName = splittedTag[1];
                }
                HL7Field hl7Field = null;
                // The default segment is checked first, so a per-row segment such as one allergy
                // or one insurance can fill its tags even when the object's list also holds a
                // segment with the same table.
                if ((hl7DefaultSegment != null) && (hl7DefaultSegment.Table == tableName))
                {
                    hl7Field = hl7DefaultSegment.GetHL7Field(fieldName);
                }
                else
                {
                    hl7Field = this.GetHL7Field(tableName, fieldName);
                }
                if (hl7Field != null)
                {
                    string strFieldValue = "";
                    // A field that exists but holds null still removes its tag, leaving an empty
                    // value in the segment.
                    if (hl7Field.Value != null)
                    {
                        // A format containing "bInt" writes a boolean as 1 or 0 instead of True or
                        // False, so "{PatientConsent.cell:bInt}" gives "1" for true.
                        if (format.IndexOf("bInt") != -1)
                        {
                            // Convert.ToBoolean accepts a bool, a number (nonzero is true) or
                            // "True"/"False" text. Other text throws out of replaceFields.
                            strFieldValue = string.Format("{0}", Convert.ToBoolean(hl7Field.Value) ? 1 : 0);
                        }
                        else
                        {
                            // String.Format uses the current culture. An explicit format such as
                            // yyyyMMdd gives fixed digits, but a plain {0} on a date or decimal
                            // follows the thread's culture settings.
                            strFieldValue = string.Format(format, hl7Field.Value);
                        }
                    }

                    // Removes the whole tag including both braces, then inserts the value at the
                    // same position.
                    message = message.Remove(iTagStart, iTagEnd - iTagStart + 1);
                    message = message.Insert(iTagStart, strFieldValue);
                    // Scanning resumes after the inserted value. A value that itself contains '{'
                    // is therefore never read as a new tag.
                    iTagStart += strFieldValue.Length;
                }
                else
                {
                    // A tag with no matching field is left in the text as written. Scanning
                    // resumes at its closing brace, so the next '{' after it is still found.
                    iTagStart = iTagEnd;
                }
            }

            // Tags whose field was not found are still in the returned text, braces included.
            return message;
        }

        protected string getMSHLine(HL7MessageServerConfig hl7MessageServer, string messageType, string messageSubtype)
        {
            // Delegates with an empty practice id, which then flows through the timestamped
            // overload.
            return getMSHLine(hl7MessageServer, messageType, messageSubtype, string.Empty);
        }

        protected string getMSHLine(HL7MessageServerConfig hl7MessageServer, string messageType, string messageSubtype, string strPracticeId)
        {
            // Uses the server clock rather than the local clock, so timestamps agree across
            // workstations.
            DateTime dtTimeStamp = _dataAccessClient.JaltaLioClock.GetServerDateTime();

            // The practice id is passed along, but the final overload builds the line without
            // using it.
            return getMSHLine(hl7MessageServer, messageType, messageSubtype, strPracticeId, dtTimeStamp);
        }

        /// <summary>
        /// Builds the MSH line with a new upper-case GUID as the control id on every call, so two
        /// calls never share an id. The ServiceFacilities tags are left for replaceFields to fill.
        /// </summary>
        protected string getMSHLine(HL7MessageServerConfig hl7MessageServer, string messageType, string messageSubtype, string strPracticeId, DateTime dtTimeStamp)
        {
            // A new GUID string in upper case for MSH-10. Each call makes a different id, so two
            // messages never share one.
            string MessageControlID = System.Guid.NewGuid().ToString().ToUpper();
            // The timestamp is written to the second with no time zone offset, as a 14-character
            // value that getPatientLastUpdated can read back.
            string sDate = dtTimeStamp.ToString("yyyyMMddHHmmss");

            StringBuilder sbMSH = new StringBuilder();
            // Each Append writes one field and its trailing separator, so the order of the calls
            // sets the HL7 field numbers.
            sbMSH.Append("MSH" + separator);
            // The MSH encoding characters are written literally; they must stay in the order
            // component, repetition, escape, sub-component, matching subSeparator and
            // repeatingSeparator above.
            sbMSH.Append("^~\\&" + separator);  // ENCODING CHARACTERS
            // MSH-3 sending application, written as three '^' components.
            sbMSH.Append("JaltaLio" + subSeparator + "JaltaLio" + subSeparator + "GUID" + separator);
            // MSH-4 sending facility. The tags are filled by replaceFields from a
            // ServiceFacilities segment supplied by the caller.
            sbMSH.Append("{ServiceFacilities.Name}" + subSeparator + "{ServiceFacilities.ServiceFacilityId}" + separator);
            // MSH-5 and MSH-6 are written as configured, with no escaping, so a '|' or '^' in
            // either setting would shift the fields that follow.
            sbMSH.Append(hl7MessageServer.externalinfo + separator);
            sbMSH.Append(hl7MessageServer.practiceinfo + separator);
            // MSH-7, the message time read back by getPatientLastUpdated.
            sbMSH.Append(sDate + separator);
            sbMSH.Append(separator);    // SECURTY
            // MSH-9 as type^event, for example "ADT" and "A08" give "ADT^A08".
            sbMSH.Append(messageType + subSeparator + messageSubtype + separator);
            sbMSH.Append(MessageControlID + separator);  // MESSAGE CONTROL ID
            sbMSH.Append("P" + separator);  // PROCESSING ID
            // MSH-12 is the last field written, with no separator after it, before the line break.
            sbMSH.Append(getMessageTypeString(hl7MessageServer.MessageType));   // VERSION ID
            sbMSH.Append(this.lineSeparator);
            return sbMSH.ToString();
        }

        /// <summary>
        /// Message types other than the two listed fall back to version "2.3".
        /// </summary>
        private string getMessageTypeString(int messageType)
        {
            // The default covers any stored MessageType value not matched by a case below.
            string messageTypeString = "2.3";
            // The stored integer is cast to the enum. A value with no matching member falls
            // through and keeps "2.3".
            switch ((HL7MessageServerConfig.MESSAGE_TYPE)messageType)
            {
                case HL7MessageServerConfig.MESSAGE_TYPE.TwoDotThree:
                    messageTypeString = "2.3";
                    break;
                case HL7MessageServerConfig.MESSAGE_TYPE.TwoDotSix:
                    messageTypeString = "2.6";
                    break;
            }

            return messageTypeString;
        }

        protected string getEVNLine(HL7MessageServerConfig hl7MessageServer, string messageType, string messageSubtype)
        {
            // Reads the server clock, so this needs _dataAccessClient like getMSHLine.
            DateTime dtTimeStamp = _dataAccessClient.JaltaLioClock.GetServerDateTime();
            string MessageControlID = System.Guid.NewGuid().ToString().ToUpper();
            string sDate = dtTimeStamp.ToString("yyyyMMddHHmmss");

            StringBuilder sbEVN = new StringBuilder();
            sbEVN.Append("EVN" + separator);
            // EVN-1 carries the event subtype passed in. The messageType argument is not written
            // into this line.
            sbEVN.Append(messageSubtype + separator);
            // EVN-2 is the server timestamp with an "S" component after it.
            sbEVN.Append(sDate + subSeparator + "S" + separator);  
            sbEVN.Append(separator);    
            // The literal "01" is the last field, with no separator before the line break.
            sbEVN.Append("01");
            sbEVN.Append(this.lineSeparator);
            return sbEVN.ToString();
        }

        /// <summary>
        /// Which identifiers fill PID-2 and PID-3 depends on the server: the chart id when Xlink is
        /// used, the Mx register id for service type 9, and the patient number otherwise. Xlink
        /// takes precedence even when the service type is 9.
        /// </summary>
        protected string getPIDLine(HL7MessageServerConfig hl7MessageServer)
        {
            // Builds the PID template for replaceFields. Its tags read from the Patients,
            // PatientPersonalInfo and PatientPresentAddress tables, plus Races and Ethnics for
            // service type 9.
            StringBuilder sbPID = new StringBuilder();
            sbPID.Append("PID" + separator);
            sbPID.Append("1" + separator); //SEQ
            // With UsingXlink set, PID-2 holds the chart id and PID-3 stays empty. The branch
            // below writes two fields as well, keeping PID-4 onward in the same place.
            if (hl7MessageServer.UsingXlink)
            {
                sbPID.Append("{PatientPersonalInfo.ChartId}" + separator);
                sbPID.Append(separator);
            }
            else if (hl7MessageServer.servicetype == 9)
            {
                sbPID.Append("{Patients.MxRegisterId}" + separator);
                sbPID.Append("{Patients.PatientId}" + separator);
            }
            else
            {
                sbPID.Append("{PatientPersonalInfo.PatientNumber}" + separator);
                sbPID.Append("{Patients.PatientId}" + separator);
            }
            // PID-4 is left empty in every branch.
            sbPID.Append(separator);
            // PID-5 as last^first^middle^title.
            sbPID.Append("{Patients.LastName}" + subSeparator + "{Patients.FirstName}" + subSeparator + "{PatientPersonalInfo.MiddleInitial}" + subSeparator + "{PatientPersonalInfo.Title}" + separator);
            sbPID.Append(separator);    //05 - PID NAME
            // PID-7 birth date, formatted with a fixed pattern so it does not depend on the
            // culture.
            sbPID.Append("{Patients.DOB:yyyyMMdd}" + separator);  //07
            sbPID.Append("{PatientPersonalInfo.Sex}" + separator);  //08
            sbPID.Append(separator);    //09
            if (hl7MessageServer.servicetype == 9)
            {
                // PID-10 for type 9 as value^description^coding system. Other types leave it
                // empty.
                sbPID.Append("{Races.RaceValue}" + subSeparator + "{Races.Description}" + subSeparator + "HL70005" + separator);  //10
            }
            else
            {
                sbPID.Append(separator);    //10
            }
            // PID-11 address as street^apt^city^state^zip.
            sbPID.Append("{PatientPresentAddress.Address}" + subSeparator + "{PatientPresentAddress.Apt}" + subSeparator +
                "{PatientPresentAddress.City}" + subSeparator +
                "{PatientPresentAddress.State}" + subSeparator + "{PatientPresentAddress.Zip}" + separator);  //11
            sbPID.Append(separator);    //12
            // Service type 9 writes home phone, cell and email as '^'-separated pairs with HP, CP
            // and Internet codes. Other types write only the home phone, adding the email when
            // ExportEmail is set.
            if (hl7MessageServer.servicetype == 9)
            {
                // Each of these three appends ends with '^' and none adds '|', so all three pairs
                // share PID-13.
                sbPID.Append("{PatientPresentAddress.HomePhone}" + subSeparator + "HP" + subSeparator);  //13
                sbPID.Append("{PatientPresentAddress.Cell}" + subSeparator + "CP" + subSeparator);  //13
                sbPID.Append("{PatientPersonalInfo.Email}" + subSeparator + "Internet" + subSeparator);  //13
            }
            else
            {
                // PID-13 for other types carries the home phone with a "Home" label.
                sbPID.Append("{PatientPresentAddress.HomePhone}" + subSeparator + "Home");
                if (hl7MessageServer.ExportEmail)
                {
                    // Two separators put the email in the fourth component of PID-13.
                    sbPID.Append(subSeparator + subSeparator + "{PatientPersonalInfo.Email}");
                }
            }
            sbPID.Append(separator);
            // PID-14 is the cell phone with a "Cell" label, written for every service type.
            sbPID.Append("{PatientPresentAddress.Cell}" + subSeparator + "Cell");  //14
            sbPID.Append(separator);
            if (hl7MessageServer.servicetype == 9)
            {
                // PID-15 language is filled only for type 9. The separator is written either way,
                // so field positions stay the same.
                sbPID.Append("{PatientPersonalInfo.Language}");  //15
            }
            sbPID.Append(separator);    //15
            // PID-16 marital status for every type.
            sbPID.Append("{PatientPersonalInfo.MaritalStatus}");  //16
            sbPID.Append(separator);
            if (hl7MessageServer.servicetype == 9)
            {
                // PID-17 religion only for type 9, followed by an empty PID-18.
                sbPID.Append("{PatientPersonalInfo.Religion}");  //17
            }
            sbPID.Append(separator);    //17
            sbPID.Append(separator);    //18
            // PID-19 SSN with no separator after it, so for other types the segment ends here.
            sbPID.Append("{PatientPersonalInfo.SSN}");  //19
            // Fields 20 to 34 are written only for service type 9. Other types end the segment at
            // the SSN.
            if (hl7MessageServer.servicetype == 9)
            {
                sbPID.Append(separator);    //20
                sbPID.Append(separator);    //21
                sbPID.Append(separator);    //22
                // PID-22 ethnicity as value^description^coding system.
                sbPID.Append("{Ethnics.EthnicValue}" + subSeparator + "{Ethnics.Description}" + subSeparator + "HL70189" + separator);    //23
                sbPID.Append(separator);    //24
                sbPID.Append(separator);    //25
                sbPID.Append(separator);    //26
                sbPID.Append(separator);    //27
                sbPID.Append(separator);    //28
                sbPID.Append(separator);    //29
                // PID-29 death date and PID-30 death indicator, each filled from a Patients field.
                sbPID.Append("{Patients.DeathDateNullable:yyyyMMdd}" + separator);  //30
                sbPID.Append("{Patients.DeathDateDefined}" + separator);  //31
                sbPID.Append("N" + separator);                  //32
                sbPID.Append(separator);                                        //33
                // PID-33 last update time to the second, ending the segment.
                sbPID.Append("{Patients.LastUpdated:yyyyMMddHHmmss}");                           //34
            }
            sbPID.Append(this.lineSeparator);
            return sbPID.ToString();
        }

        /// <summary>
        /// PID layout that puts the patient id in PID-2 and MyJaltaLioId in PID-3, and packs extra
        /// personal, pharmacy, referral and history-flag data into '^' components of the later
        /// fields.
        /// </summary>
        protected string getPIDLineMyPNOW(HL7MessageServerConfig hl7MessageServer)
        {
            StringBuilder sbPID = new StringBuilder();
            sbPID.Append("PID" + separator);
            sbPID.Append("1" + separator); //SEQ
            sbPID.Append("{Patients.PatientId}" + separator);
            sbPID.Append("{Patients.MyJaltaLioId}" + separator);
            sbPID.Append(separator);
            sbPID.Append("{Patients.LastName}" + subSeparator + "{Patients.FirstName}" + subSeparator + "{PatientPersonalInfo.MiddleInitial}" + separator);
            sbPID.Append(separator);    //05 - PID NAME
            sbPID.Append("{Patients.DOB:yyyyMMdd}" + separator);  //07
            sbPID.Append("{PatientPersonalInfo.Sex}" + separator);  //08
            // PID-9 holds title^former last name^nickname in this layout.
            sbPID.Append("{PatientPersonalInfo.Title}" + subSeparator + "{PatientPersonalInfo.FormerLastName}" + subSeparator + "{PatientPersonalInfo.NickName}" + separator);
            sbPID.Append("{PatientPersonalInfo.Race}" + separator);  //10
            sbPID.Append("{PatientPresentAddress.Address}" + subSeparator + "{PatientPresentAddress.Apt}" + subSeparator +
                "{PatientPresentAddress.City}" + subSeparator +
                "{PatientPresentAddress.State}" + subSeparator + "{PatientPresentAddress.Zip}" + separator);  //11
            sbPID.Append(separator);    //12
            // PID-13 pairs the home phone with the email. PID-14 below pairs the cell with the
            // carrier name.
            sbPID.Append("{PatientPresentAddress.HomePhone}" + subSeparator + "{PatientPersonalInfo.Email}" + separator);
            sbPID.Append("{PatientPresentAddress.Cell}" + subSeparator + "{PatientPresentAddress.CarrierName}" + separator);  //14
            // Language is paired with the interpreter flag in one field, and religion is paired
            // with church two fields later.
            sbPID.Append("{PatientPersonalInfo.Language}" + subSeparator + "{PatientPersonalInfo.RequireInterpreter}" + separator);  //15
            sbPID.Append("{PatientPersonalInfo.MaritalStatus}" + separator);  //16
            sbPID.Append("{PatientPersonalInfo.Religion}" + subSeparator + "{PatientPersonalInfo.Church}" + separator);  //17
            sbPID.Append(separator);    //18
            sbPID.Append("{PatientPersonalInfo.SSN}" + separator);  //19
            sbPID.Append(separator);    //20
            sbPID.Append(separator);    //21
            sbPID.Append("{PatientPersonalInfo.Ethnicity}" + separator);    //23
            sbPID.Append(separator);    //24
            sbPID.Append(separator);    //25
            sbPID.Append(separator);    //26
            // All pharmacy details go into one field as ten '^' components. Their order is the
            // contract with whatever reads this field.
            sbPID.Append("{PatientPersonalInfo.PharmName}" + subSeparator + "{PatientPersonalInfo.Pharmacy}" + subSeparator + "{PatientPersonalInfo.PharmAddress}" + subSeparator + "{PatientPersonalInfo.PharmCity}" + subSeparator + "{PatientPersonalInfo.PharmState}" + subSeparator + "{PatientPersonalInfo.PharmZip}" + subSeparator + "{PatientPersonalInfo.PharmPhone}" + subSeparator + "{PatientPersonalInfo.PharmNCPDPID}" + subSeparator + "{PatientPersonalInfo.MyPnPharmacyId}" + subSeparator + "{PatientPersonalInfo.PharmFax}" + separator);    //28
            sbPID.Append("{PatientPersonalInfo.ReferralSource}" + subSeparator + "{PatientPersonalInfo.RefSourceDetail}" + subSeparator + "{PatientPersonalInfo.RefSourceId}" + subSeparator + "{PatientPersonalInfo.RefSourceObjId}" + separator);    //29
            // Referring and primary care providers, with their doctor ids, share one field.
            sbPID.Append("{PatientPersonalInfo.ReferringProvider}" + subSeparator + "{PatientPersonalInfo.PrimaryCareProvider}" + subSeparator + "{PatientPersonalInfo.COtherProviderReferringDoctorId}" + subSeparator + "{PatientPersonalInfo.CPrimaryProviderReferringDoctorId}" + separator);    //30
            // The four NoSelection flags fill the last four fields in a fixed order.
            sbPID.Append("{Patients.AllergiesNoSelection}" + separator);    //31
            sbPID.Append("{Patients.MedicationsNoSelection}" + separator);    //32
            sbPID.Append("{Patients.HospitalizationNoSelection}" + separator);    //33
            sbPID.Append("{Patients.SurgeryNoSelection}" + separator);    //34
            sbPID.Append(this.lineSeparator);
            return sbPID.ToString();
        }

        /// <summary>
        /// PID layout used when HL7Certification is set, with a fixed assigning authority and MR
        /// identifier type on the patient id.
        /// </summary>
        protected string getPIDLineCertification(HL7MessageServerConfig hl7MessageServer)
        {
            // The field layout is fixed and does not vary by service type.
            StringBuilder sbPID = new StringBuilder();
            sbPID.Append("PID" + separator);
            sbPID.Append("1" + separator); //SEQ
            sbPID.Append("{PatientPersonalInfo.PatientNumber}" + separator);
            // PID-3 as a composite id: patient id, two empty components, a fixed assigning
            // authority, then "MR" as the identifier type.
            sbPID.Append("{Patients.PatientId}" + subSeparator + subSeparator + subSeparator + "MPI&2.16.840.1.113883.19.3.2.1&ISO" + subSeparator + "MR" + separator);
            sbPID.Append(separator);
            // Names here are read from PatientPersonalInfo, not from the Patients table used by
            // getPIDLine.
            sbPID.Append("{PatientPersonalInfo.LastName}" + subSeparator + "{PatientPersonalInfo.FirstName}" + subSeparator + "{PatientPersonalInfo.MiddleInitial}" + separator);
            sbPID.Append(separator);    //05 - PID NAME
            sbPID.Append("{Patients.DOB:yyyyMMdd}" + separator);  //07
            sbPID.Append("{PatientPersonalInfo.Sex}" + separator);  //08
            sbPID.Append(separator);    //09
            sbPID.Append("{PatientPersonalInfo.Race}" + subSeparator + "HL70005" + separator);  //10
            // PID-11 leaves the apt component empty and puts a fixed "M" in the seventh component.
            sbPID.Append("{PatientPresentAddress.Address}" + subSeparator + subSeparator + "{PatientPresentAddress.City}" + subSeparator + "{PatientPresentAddress.State}" + subSeparator + "{PatientPresentAddress.Zip}" + subSeparator + subSeparator + "M" + separator);  //11
            sbPID.Append(separator);    //12
            // Phone fields put the carrier in the second component and the number in the sixth,
            // with four '^' between them.
            sbPID.Append(subSeparator + "{PatientPresentAddress.Carrier}" + subSeparator + subSeparator + subSeparator + subSeparator + "{PatientPresentAddress.HomePhone}" + separator);
            sbPID.Append(subSeparator + "{PatientPresentAddress.Carrier}" + subSeparator + subSeparator + subSeparator + subSeparator + "{PatientPresentAddress.Cell}" + separator);  //13
            sbPID.Append(separator);
            sbPID.Append("{PatientPersonalInfo.MaritalStatus}" + separator);  //16
            sbPID.Append(separator);    //17
            sbPID.Append(separator);    //18
            sbPID.Append("{PatientPersonalInfo.SSN}" + separator);  //19
            sbPID.Append(separator);    //20
            sbPID.Append(separator);    //21
            // Ethnicity with its coding system ends the segment with no separator after it.
            sbPID.Append("{PatientPersonalInfo.Ethnicity}" + subSeparator + "HL70189");    //23
            sbPID.Append(this.lineSeparator);
            return sbPID.ToString();
        }

        /// <summary>
        /// Chooses which NK1 layout getNK1Line builds. The numeric values are explicit, so keep
        /// them stable if the enum is stored or cast.
        /// </summary>
        public enum NKLineType
        {
            EmergencyContact = 0,
            EmployerAddress = 1,
            PatientFamilyMember = 2
        }

        /// <summary>
        /// Each NKLineType produces one NK1 line. An enum value outside the three listed gives an
        /// empty string.
        /// </summary>
        protected string getNK1Line(HL7MessageServerConfig hl7MessageServer, NKLineType nklineType)
        {
            // Stays empty unless a branch below appends to it.
            StringBuilder sbNK1 = new StringBuilder();
            if (nklineType == NKLineType.EmergencyContact)
            {
                sbNK1.Append("NK1" + separator);
                sbNK1.Append("1" + separator);
                // NK1-2 as last^first^middle^nickname from the emergency contact table.
                sbNK1.Append("{PatientEmergencyContact.LastName}" + subSeparator + "{PatientEmergencyContact.FirstName}" + subSeparator + "{PatientEmergencyContact.MiddleInitial}" + subSeparator + "{PatientEmergencyContact.NickName}" + separator);  //02
                sbNK1.Append("{PatientEmergencyContact.RelationShip}" + separator);  //03
                // The address ends with two extra '^' before the '|', leaving two empty trailing
                // components.
                sbNK1.Append("{PatientEmergencyContact.Address}" + subSeparator + "{PatientEmergencyContact.Apt}" + subSeparator +
                    "{PatientEmergencyContact.City}" + subSeparator +
                    "{PatientEmergencyContact.State}" + subSeparator + "{PatientEmergencyContact.Zip}" + subSeparator + subSeparator + separator);  //04
                sbNK1.Append("{PatientEmergencyContact.HomePhone}" + separator);  //05
                // NK1-6 holds the cell phone in the first component and the work phone in the
                // third.
                sbNK1.Append("{PatientEmergencyContact.CellPhone}" + subSeparator + subSeparator + "{PatientEmergencyContact.WorkPhone}" + separator);  //06
                // NK1-7 contact role written as a fixed code and text, ending the line with no
                // separator.
                sbNK1.Append("EC" + subSeparator + "EMERGENCY CONTACT");         //07
                sbNK1.Append(this.lineSeparator);
            }
            else if (nklineType == NKLineType.EmployerAddress)
            {

                sbNK1.Append("NK1" + separator);
                sbNK1.Append("1" + separator); //SEQ
                // NK1-2 carries the employer name and NK1-3 is empty, since there is no
                // relationship for an employer.
                sbNK1.Append("{PatientEmployerAddress.Employer}" + separator);  //02
                sbNK1.Append(separator);    //03
                sbNK1.Append("{PatientEmployerAddress.Address}" + subSeparator + subSeparator +
                    "{PatientEmployerAddress.City}" + subSeparator +
                    "{PatientEmployerAddress.State}" + subSeparator + "{PatientEmployerAddress.Zip}" + subSeparator + subSeparator + separator);  //04
                sbNK1.Append("{PatientEmployerAddress.Phone}" + subSeparator + "{PatientEmployerAddress.Ext}" + subSeparator + "{PatientEmployerAddress.Fax}" + separator);  //05
                sbNK1.Append(separator);    //06
                // NK1-7 role code, followed by empty NK1-8 and NK1-9 so occupation lands in
                // NK1-10.
                sbNK1.Append("EM" + subSeparator + "EMPLOYER");         //07
                sbNK1.Append(separator);    //08
                sbNK1.Append(separator);    //09
                sbNK1.Append("{PatientEmployerAddress.Occupation}" + subSeparator + "{PatientEmployerAddress.OccupationId}" + separator);  //10
                // NK1-11 employment status, with a separator after it before the line break.
                sbNK1.Append("{PatientEmployerAddress.EmployeeStatus}" + separator);  //11 Employment Status    
                sbNK1.Append(this.lineSeparator);
            }
            else if (nklineType == NKLineType.PatientFamilyMember)
            {
                sbNK1.Append("NK1" + separator);
                // {SeqId} is left for the caller's field set to fill, so repeated family member
                // lines can carry their own sequence numbers.
                sbNK1.Append("{SeqId}" + separator); //SEQ
                // The family member's name goes into the second '^' component of NK1-2, between
                // two separators.
                sbNK1.Append(subSeparator + "{PatientFamily.FamilyMember}" + subSeparator + separator);  //02
                sbNK1.Append("{PatientFamily.Relationship}" + separator);  //03
                sbNK1.Append(separator);    //04
                sbNK1.Append(separator);    //05
                sbNK1.Append(separator);    //06
                sbNK1.Append("FM" + subSeparator + "FAMILY MEMBER" + separator);         //07
                // Birth date, comments and release flag follow the role field. The release flag
                // uses bInt, so it is written as 1 or 0.
                sbNK1.Append("{PatientFamily.DOB:yyyyMMdd}" + separator);         //07
                sbNK1.Append(separator);         //07
                sbNK1.Append("{PatientFamily.Comments}" + separator);         //07
                sbNK1.Append("{PatientFamily.ReleaseResults:bInt}" + separator);         //07
                sbNK1.Append(this.lineSeparator);
            }

            return sbNK1.ToString();
        }

        /// <summary>
        /// Builds the PV1 template. The hl7ADTData argument is not read by this method.
        /// </summary>
        protected string getPV1Line(HL7MessageServerConfig hl7MessageServer, HL7ADTData hl7ADTData)
        {
            StringBuilder sbPV1 = new StringBuilder();
            sbPV1.Append("PV1" + separator);
            sbPV1.Append("1" + separator);
            // PV1-2 is a fixed "O" for every visit written here.
            sbPV1.Append("O" + separator);
            // With Xlink, PV1-3 carries the place of service code; otherwise it carries the
            // facility id and name.
            if (hl7MessageServer.UsingXlink)
            {
                // With UsingXlink set, PV1-3 is the place of service code. Otherwise it is
                // facility id^name, read from the same ServiceFacilities table as the MSH tags.
                sbPV1.Append("{ListPlaceOfServices.Code}" + separator);
            }
            else
            {
                sbPV1.Append("{ServiceFacilities.ServiceFacilityId}" + subSeparator + "{ServiceFacilities.Name}" + separator);
            }
            // The three separators leave PV1-4 to PV1-6 empty, so the provider lands in PV1-7.
            sbPV1.Append(separator);
            sbPV1.Append(separator);
            sbPV1.Append(separator);
            // PV1-7 as NPI^last^first^middle, two empty components, then the UPIN and a "UPIN"
            // label in the seventh and eighth.
            sbPV1.Append("{Providers.Npi}" + subSeparator + "{Providers.LastName}" + subSeparator + "{Providers.FirstName}" + subSeparator + "{Providers.Middle}" + subSeparator + subSeparator + subSeparator + "{Providers.Upin}" + subSeparator + "UPIN" + separator);
            // PV1-8 holds the referring doctor's NPI and ends the segment.
            sbPV1.Append("{ReferringDoctors.Npi}");
            sbPV1.Append(this.lineSeparator);
            return sbPV1.ToString();
        }

        /// <summary>
        /// Builds one AL1 template per allergy. {SeqId} and the ClinicalAllergies tags are filled
        /// per row, typically through a default segment passed to replaceFields.
        /// </summary>
        protected string getAL1Line(HL7MessageServerConfig hl7MessageServer)
        {
            StringBuilder sbAL1 = new StringBuilder();
            sbAL1.Append("AL1" + separator);
            sbAL1.Append("{SeqId}" + separator);
            // Type 9 writes ids, dates and coding details for each allergy. Other types write only
            // type, description, severity and reaction.
            if (hl7MessageServer.servicetype == 9)
            {
                sbAL1.Append("{ClinicalAllergies.Allergy}" + separator);
                sbAL1.Append("{ClinicalAllergies.EntryDate:yyyyMMdd}" + separator);
                sbAL1.Append("{ClinicalAllergies.Active}" + separator);
                sbAL1.Append("{ClinicalAllergies.CAllergyId}" + separator);
                sbAL1.Append("{ClinicalAllergies.ExternalId}" + separator);
                sbAL1.Append("{ClinicalAllergies.SeverityId}" + separator);
                sbAL1.Append("{ClinicalAllergies.ReactionId}" + separator);
                sbAL1.Append("{ClinicalAllergies.Medication}" + separator);
                sbAL1.Append("{ClinicalAllergies.Comments}" + separator);
                sbAL1.Append("{ClinicalAllergies.CompositeAllergyId}" + separator);
                sbAL1.Append("{ClinicalAllergies.DrugDBTypeId}" + separator);
            }
            else
            {
                sbAL1.Append("{ClinicalAllergies.AllergyType}" + separator);  //05 - AL1 Allergy Type Row 1
                sbAL1.Append("{ClinicalAllergies.Allergy}" + separator); //06 - AL1 Allergy Description Row 1
                sbAL1.Append("{ClinicalAllergies.Severity}" + separator);  //07 - AL1 Severity Row 1
                sbAL1.Append("{ClinicalAllergies.Reaction}" + separator);  //08 - AL1 Reaction Row 1
            }
            sbAL1.Append(this.lineSeparator);
            return sbAL1.ToString();
        }

        /// <summary>
        /// Builds the GT1 template from the responsible party table. The hl7ADTData argument is not
        /// read here.
        /// </summary>
        protected string getGT1Line(HL7MessageServerConfig hl7MessageServer, HL7ADTData hl7ADTData)
        {

            StringBuilder sbGT1 = new StringBuilder();
            sbGT1.Append("GT1" + separator);
            sbGT1.Append("1" + separator); //SEQ
            // The guarantor id is the patient id with a literal "G" appended, so patient 42 gives
            // "42G".
            sbGT1.Append("{Patients.PatientId}G" + separator);
            sbGT1.Append("{PatientRespParty.LastName}" + subSeparator + "{PatientRespParty.FirstName}" + subSeparator + "{PatientRespParty.MiddleInitial}" + separator);
            sbGT1.Append("{PatientRespParty.NickName}" + separator);    //05 - GT1 NAME
            sbGT1.Append("{PatientRespParty.Address}" + subSeparator + "{PatientRespParty.Apt}" + subSeparator +
                "{PatientRespParty.City}" + subSeparator +
                "{PatientRespParty.State}" + subSeparator + "{PatientRespParty.Zip}" + subSeparator + subSeparator + separator);  //06
            sbGT1.Append("{PatientRespParty.HomePhone}" + subSeparator + "Home" + separator);  //07
            // The cell component layout differs from the home phone, putting the "Cell" label in
            // the third component.
            sbGT1.Append("{PatientRespParty.Cell}" + subSeparator + subSeparator + "Cell" + separator);  //08
            sbGT1.Append("{PatientRespParty.DOB:yyyyMMdd}" + separator);  //09
            sbGT1.Append("{PatientRespParty.Sex}" + separator);  //10
            sbGT1.Append(separator);    //11 - Guarantor Type
            // Uses a literal '^' instead of subSeparator. The result is the same only while
            // subSeparator is "^".
            sbGT1.Append("{PatientRespParty.PatientInsuredRelationShipId}^{PatientRespParty.RelationShip}" + separator);  //12
            sbGT1.Append("{PatientRespParty.SSN}" + separator);  //13
            sbGT1.Append(separator);    //14 - Date Time Begin - Responsible Party
            sbGT1.Append("{PatientRespParty.RetiredDate:yyyyMMdd}" + separator);  //15
            sbGT1.Append(separator);    //16 - Date Time Employment Start
            sbGT1.Append("{PatientRespParty.Employer}" + separator);    //17 // Employer Name
            // The sixth component is a literal pair of double quotes, which HL7 v2 uses as an
            // explicit null value.
            sbGT1.Append("{PatientRespParty.EmployerAddress}" + subSeparator + subSeparator + "{PatientRespParty.EmployerCity}" + subSeparator + "{PatientRespParty.EmployerState}" + subSeparator + "{PatientRespParty.EmployerZip}" + subSeparator + "\"\"" + subSeparator + separator);    //19 - Employment Address
            sbGT1.Append("{PatientRespParty.EmployerPhone}" + subSeparator + "{PatientRespParty.Ext1}" + subSeparator + "{PatientRespParty.EmployerFax}" + separator);    //20 - Employer Phone No.
            sbGT1.Append("{PatientRespParty.Occupation}" + separator);  //21 - Empployee Id No.
            sbGT1.Append("{PatientRespParty.EmployeeStatus}" + separator);    //22 - Employee Status
            // Entity type is the last filled field, followed by one empty field before the line
            // break.
            sbGT1.Append("{PatientRespParty.EntityType}" + separator);  //53 - Entity Identifier Code
            sbGT1.Append(separator);    //55 - Guarantor Organization Name
            sbGT1.Append(this.lineSeparator);
            return sbGT1.ToString();
        }

        /// <summary>
        /// The hl7ADTData and nPatientInsurance parameters are not read here. The line depends only
        /// on the service type, and fields 65 to 68 are added only for type 9.
        /// </summary>
        protected string getIN1Line(HL7MessageServerConfig hl7MessageServer, HL7ADTData hl7ADTData = null, int nPatientInsurance = -1)
        {
            StringBuilder sbIN1 = new StringBuilder();
            sbIN1.Append("IN1" + separator);
            // {SeqId} lets each insurance row carry its own set number when the template is filled
            // per insurance.
            sbIN1.Append("{SeqId}" + separator);   //01
            sbIN1.Append(separator);    //02
            // IN1-3 pairs the external id with the internal insurance id as two components.
            sbIN1.Append("{PatientInsurance.ExternalId}" + subSeparator + "{PatientInsurance.PatientInsuranceId}" + separator);  //03 - Insurance Company ID
            sbIN1.Append("{PatientInsurance.Company}" + separator);  //04 - Insurance Company Name
            sbIN1.Append("{PatientInsurance.Address}" + subSeparator + subSeparator +
                "{PatientInsurance.City}" + subSeparator +
                "{PatientInsurance.State}" + subSeparator + "{PatientInsurance.Zip}" + separator);  //05
            sbIN1.Append(separator);    //06
            // The phone is written twice, first in component 1 and again after the fax in
            // component 7, with the extension last.
            sbIN1.Append("{PatientInsurance.Phone}" + subSeparator + subSeparator + subSeparator + subSeparator + subSeparator + "{PatientInsurance.Fax}" + subSeparator + "{PatientInsurance.Phone}" + subSeparator + "{PatientInsurance.Extension}" + separator);  //07 - Insurance Company Phone
            sbIN1.Append("{PatientInsurance.InsGroup}" + separator);  //08 - Group Number
            sbIN1.Append("{PatientInsurance.GroupName}" + separator); //09
            sbIN1.Append(separator);    //10
            sbIN1.Append(separator);    //11
            // Effective and expiry dates use the yyyyMMdd pattern, so they do not depend on
            // culture.
            sbIN1.Append("{PatientInsurance.EffectiveDt:yyyyMMdd}" + separator);  //12
            sbIN1.Append("{PatientInsurance.ExpiresDt:yyyyMMdd}" + separator);  //13
            sbIN1.Append(separator);    //14
            sbIN1.Append("{PatientInsurance.InsuranceTypeText}" + separator);  //15 - Select
            // Insured person's name as last^first^middle, followed by
            // type^relationship^relationship id in the next field.
            sbIN1.Append("{PatientInsurance.iLastname}" + subSeparator + "{PatientInsurance.iFirstname}" + subSeparator + "{PatientInsurance.iMiddleInitial}" + separator);  //16
            sbIN1.Append("{PatientInsurance.InsuredTypeText}" + subSeparator + "{PatientInsurance.iRelationship}" + subSeparator + "{PatientInsurance.PatientInsuredRelationshipId}" + separator);  //17 - Select
            sbIN1.Append("{PatientInsurance.iDob:yyyyMMdd}" + separator);  //18
            sbIN1.Append("{PatientInsurance.iAddress}" + subSeparator + "{PatientInsurance.iApt}" + subSeparator +
                "{PatientInsurance.iCity}" + subSeparator +
                "{PatientInsurance.iState}" + subSeparator + "{PatientInsurance.iZip}" + separator);  //19
            // The runs of separators from here down step over empty fields. Adding or removing one
            // shifts every later field, so edit them together.
            sbIN1.Append(separator + separator + separator);  //19 - Insured Address
            sbIN1.Append(separator + separator + separator);    //22 - Insured Relationship to Patient
            sbIN1.Append(separator + separator + separator);    //24 - Plan Effective Date (of patient's primary health plan)
            sbIN1.Append(separator + separator + separator);    //25 - Plan Expiration Date
            sbIN1.Append(separator + separator + separator);    //26 - Plan Expiration Date
            // Financial class code and policy number each take one field between the empty runs.
            sbIN1.Append("{PatientInsurance.Code}" + separator);  //27 - Financial Class Code
            sbIN1.Append("{PatientInsurance.Policy}" + separator);    //36 - Policy Number
            sbIN1.Append(separator + separator + separator); //37 - Policy Type Code
            sbIN1.Append(separator + separator);    //45 - Employer Information Data
            // Employee status text and sex each take one field, followed by the insured's employer
            // address.
            sbIN1.Append("{PatientInsurance.EmployeeStatusText}" + separator);  //50 - Employee Status
            sbIN1.Append("{PatientInsurance.Sex}" + separator);  //52 - Patient's Sex
            sbIN1.Append("{PatientInsurance.iEmployerAddress}" + subSeparator + subSeparator + "{PatientInsurance.iEmployerCity}" + subSeparator + "{PatientInsurance.iEmployerState}" + subSeparator + "{PatientInsurance.iEmployerZip}" + separator);  //53 - Patient's Employer Address
            sbIN1.Append(separator + separator + separator);    //60 - Tax ID Number of Insured's Employer
            sbIN1.Append(separator + separator);    //63 - Signature Text Code
            // Only type 9 adds notes and the two benefit and release ids at the end. Other types
            // stop after the empty run above.
            if (hl7MessageServer.servicetype == 9)
            {
                sbIN1.Append("{PatientInsurance.Notes}" + separator);       //65 - Insurance Reference Prospective Notes
                sbIN1.Append("{PatientInsurance.InsuredAssignBenefitId2}" + separator);       //66 - Assign Benefits 
                sbIN1.Append("{PatientInsurance.PatientReleaseInformationId2}" + separator);       //68 - Release Information Code
            }
            sbIN1.Append(this.lineSeparator);
            return sbIN1.ToString();
        }

        /// <summary>
        /// Builds the IN2 template, which is mostly empty fields. Only the SSN, employer,
        /// occupation and phone data are filled.
        /// </summary>
        protected string getIN2Line(HL7MessageServerConfig hl7MessageServer)
        {
            StringBuilder sbIN2 = new StringBuilder();
            sbIN2.Append("IN2" + separator);
            sbIN2.Append("{SeqId}" + separator);   //SEQ
            sbIN2.Append(separator);    //01
            sbIN2.Append("{PatientInsurance.iSsn}" + separator);  //02
            sbIN2.Append("{PatientInsurance.iEmployer}" + separator);  //02
            // Each run of separators skips a block of empty fields. The count decides where
            // iOccupation and the phones land, so keep the totals when editing.
            sbIN2.Append(separator + separator + separator + separator);     //03 - Date of Plan Effective
            sbIN2.Append(separator + separator + separator + separator);    //04 - Date of Plan Expiration
            sbIN2.Append(separator + separator + separator + separator);    //36 - Patient's Date of Birth
            sbIN2.Append(separator + separator + separator + separator);    //33 - Patient's Name
            sbIN2.Append(separator + separator + separator + separator);    //33 - Patient's Name
            sbIN2.Append(separator + separator + separator + separator);    //33 - Patient's Name
            sbIN2.Append(separator + separator + separator + separator);    //33 - Patient's Name
            sbIN2.Append(separator + separator + separator + separator);    //33 - Patient's Name
            sbIN2.Append(separator + separator + separator + separator);    //33 - Patient's Name
            sbIN2.Append(separator + separator);    //33 - Patient's Name
            sbIN2.Append("{PatientInsurance.iOccupation}" + separator);  //50 - Employee Status
            sbIN2.Append(separator + separator + separator + separator);    //33 - Patient's Name
            sbIN2.Append(separator + separator + separator + separator);    //33 - Patient's Name
            sbIN2.Append(separator + separator + separator + separator);    //33 - Patient's Name
            sbIN2.Append(separator + separator + separator + separator);    //33 - Patient's Name
            // Home and cell phone share one field as two components, and the employer phone,
            // extension and fax share the next.
            sbIN2.Append("{PatientInsurance.iHomePhone}" + subSeparator + "{PatientInsurance.iCell}" + separator);  //33 - Patient's Name
            sbIN2.Append("{PatientInsurance.iEmployerPhone}" + subSeparator + "{PatientInsurance.iExt1}" + subSeparator + "{PatientInsurance.iEmployerFax}" + separator);  //33 - Patient's Name
            sbIN2.Append(separator + separator + separator + separator);    //33 - Patient's Name
            sbIN2.Append(separator + separator + separator + separator);    //33 - Patient's Name
            sbIN2.Append(this.lineSeparator);
            return sbIN2.ToString();
        }

        /// <summary>
        /// Consent flags are written as 1 or 0 through the bInt format. The last field comes from
        /// the argument rather than a tag, so it is fixed before replaceFields runs.
        /// </summary>
        protected string getCONLine(HL7MessageServerConfig hl7MessageServer, bool bDoNotRequireEmailAuthentication)
        {
            // Builds the CON template, mostly from PatientConsent tags.
            StringBuilder sbCON = new StringBuilder();
            sbCON.Append("CON" + separator);
            sbCON.Append("1" + separator);   //01
            // The first field is a fixed "1", then the preferred contact method, then four-part
            // groups for work, cell and home contact consent.
            sbCON.Append("{PatientConsent.preferredcontactmethod}" + separator);    //02
            sbCON.Append("{PatientConsent.work:bInt}" + subSeparator + "{PatientConsent.workvoicemail:bInt}" + subSeparator +
                        "{PatientConsent.workmessage:bInt}" + subSeparator + "{PatientConsent.workbesttimetocall}" + separator);
            sbCON.Append("{PatientConsent.cell:bInt}" + subSeparator + "{PatientConsent.cellvoicemail:bInt}" + subSeparator +
                        "{PatientConsent.cellmessage:bInt}" + subSeparator + "{PatientConsent.cellbesttimetocall}" + separator);
            sbCON.Append("{PatientConsent.home:bInt}" + subSeparator + "{PatientConsent.homevoicemail:bInt}" + subSeparator +
                        "{PatientConsent.homemessage:bInt}" + subSeparator + "{PatientConsent.homebesttimetocall}" + separator);
            // Each channel group has its own flags joined by '^', and the best-time-to-call values
            // are written as they are.
            sbCON.Append("{PatientConsent.email:bInt}" + subSeparator + "{PatientConsent.emailreminder:bInt}" + subSeparator +
                        "{PatientConsent.emailotherinfo:bInt}" + subSeparator + "{PatientConsent.emailmarketing:bInt}" + separator);
            sbCON.Append("{PatientConsent.textpage:bInt}" + subSeparator + "{PatientConsent.textpagereminder:bInt}" + subSeparator +
                        "{PatientConsent.textpagemarketing:bInt}" + subSeparator + "{PatientConsent.TextMedicalAndScheduling:bInt}" + separator);
            sbCON.Append("{PatientConsent.photosmedical:bInt}" + subSeparator + "{PatientConsent.photosoffice:bInt}" + subSeparator +
                        "{PatientConsent.photosinternet:bInt}" + separator);
            // The flag is written as 1 or 0 here, before any replaceFields call.
            sbCON.Append(string.Format("{0}", bDoNotRequireEmailAuthentication ? 1 : 0) + separator);
            sbCON.Append(this.lineSeparator);
            return sbCON.ToString();
        }

        /// <summary>
        /// Writes three vital sign values, height in feet, height in inches and weight, as
        /// consecutive fields.
        /// </summary>
        protected string getMHWLine(HL7MessageServerConfig hl7MessageServer)
        {
            StringBuilder sbMHW = new StringBuilder();
            sbMHW.Append("MHW" + separator);
            sbMHW.Append("{ClinicalVitalSigns.HeightFeet}" + separator);
            sbMHW.Append("{ClinicalVitalSigns.HeightInches}" + separator);
            sbMHW.Append("{ClinicalVitalSigns.Weight}");
            sbMHW.Append(this.lineSeparator);
            return sbMHW.ToString();
        }

        /// <summary>
        /// Builds one DG1 template per problem. {SeqId} and the ClinicalProblems tags are filled
        /// per row.
        /// </summary>
        protected string getDG1Line(HL7MessageServerConfig hl7MessageServer)
        {
            StringBuilder sbDG1 = new StringBuilder();
            // Service type 9 writes problem ids and the entry date. Other types write coding "I9",
            // problem text with comments, and the entry and end dates.
            if (hl7MessageServer.servicetype == 9)
            {
                sbDG1.Append("DG1" + separator);
                sbDG1.Append("{SeqId}" + separator); //SEQ
                sbDG1.Append("{ClinicalProblems.ProblemId}" + separator);
                sbDG1.Append("{ClinicalProblems.Comments}" + separator);
                sbDG1.Append("{ClinicalProblems.CProblemId}" + separator);
                sbDG1.Append("{ClinicalProblems.ExternalId}" + separator);
                sbDG1.Append("{ClinicalProblems.EntryDate:yyyyMMdd}" + separator);  //04
            }
            else
            {
                sbDG1.Append("DG1" + separator);
                sbDG1.Append("{SeqId}" + separator); //SEQ
                sbDG1.Append("I9" + separator);    //02
                sbDG1.Append(separator);    //03
                // For other types, problem text and comments share one field as two components,
                // and entry date^end date fill the next.
                sbDG1.Append("{ClinicalProblems.Problem}" + subSeparator + "{ClinicalProblems.Comments}" + separator); //04
                sbDG1.Append("{ClinicalProblems.EntryDate:yyyyMMdd}" + subSeparator + "{ClinicalProblems.EndDate:yyyyMMdd}" + subSeparator + separator);  //04
                sbDG1.Append("{ClinicalProblems.CProblemId}" + separator);
                sbDG1.Append("{ClinicalProblems.ExternalId}" + separator);
            }
            sbDG1.Append(this.lineSeparator);
            return sbDG1.ToString();
        }

        /// <summary>
        /// One MDH template per hospitalization. All of its values are tags filled per row, ending
        /// with the record ids.
        /// </summary>
        protected string getMDHLine(HL7MessageServerConfig hl7MessageServer)
        {
            StringBuilder sbMDH = new StringBuilder();
            sbMDH.Append("MDH" + separator);
            sbMDH.Append("{SeqId}" + separator); //SEQ
            sbMDH.Append("{ClinicalHospitalizations.Name}" + separator);
            sbMDH.Append("{ClinicalHospitalizations.Type}" + separator);
            sbMDH.Append("{ClinicalHospitalizations.City}" + separator);
            sbMDH.Append("{ClinicalHospitalizations.State}" + separator);
            sbMDH.Append("{ClinicalHospitalizations.StartDate:yyyyMMdd}" + separator);
            sbMDH.Append("{ClinicalHospitalizations.EndDate:yyyyMMdd}" + separator);
            sbMDH.Append("{ClinicalHospitalizations.Reason}" + separator);
            sbMDH.Append("{ClinicalHospitalizations.Comment}" + separator);
            sbMDH.Append("{ClinicalHospitalizations.CHospitalizationId}" + separator);
            sbMDH.Append("{ClinicalHospitalizations.ExternalID}");
            sbMDH.Append(this.lineSeparator);
            return sbMDH.ToString();
        }

        /// <summary>
        /// One MDS template per past surgery, built the same way as getMDHLine.
        /// </summary>
        protected string getMDSLine(HL7MessageServerConfig hl7MessageServer)
        {
            StringBuilder sbMDS = new StringBuilder();
            sbMDS.Append("MDS" + separator);
            sbMDS.Append("{SeqId}" + separator); //SEQ
            sbMDS.Append("{ClinicalPastSurgeries.Name}" + separator);
            sbMDS.Append("{ClinicalPastSurgeries.City}" + separator);
            sbMDS.Append("{ClinicalPastSurgeries.State}" + separator);
            sbMDS.Append("{ClinicalPastSurgeries.StartDate:yyyyMMdd}" + separator);
            sbMDS.Append("{ClinicalPastSurgeries.Reason}" + separator);
            sbMDS.Append("{ClinicalPastSurgeries.Comment}" + separator);
            sbMDS.Append("{ClinicalPastSurgeries.CPastSurgeryId}" + separator);
            sbMDS.Append("{ClinicalPastSurgeries.ExternalId}");
            sbMDS.Append(this.lineSeparator);
            return sbMDS.ToString();
        }

        /// <summary>
        /// One FMH template per family history entry, with the description, relationship, disabled
        /// flag and description id.
        /// </summary>
        protected string getFMHLine(HL7MessageServerConfig hl7MessageServer)
        {
            StringBuilder sbFMH = new StringBuilder();
            sbFMH.Append("FMH" + separator);
            sbFMH.Append("{SeqId}" + separator); //SEQ
            sbFMH.Append("{ClinicalFamilyHistory.FamilyHistoryDescription}" + separator);
            sbFMH.Append("{ClinicalFamilyHistory.Relationship}" + separator);
            sbFMH.Append("{ClinicalFamilyHistory.FamilyHistoryDescriptionDisabled}" + separator);
            sbFMH.Append("{ClinicalFamilyHistory.FamilyHistoryDescriptionId}");
            sbFMH.Append(this.lineSeparator);
            return sbFMH.ToString();
        }

        /// <summary>
        /// One VAC template per immunization. Type 9 adds the internal and external ids at the end.
        /// </summary>
        protected string getVACLine(HL7MessageServerConfig hl7MessageServer)
        {
            StringBuilder sbVAC = new StringBuilder();
            sbVAC.Append("VAC" + separator);
            sbVAC.Append("{SeqId}" + separator); //SEQ
            sbVAC.Append("{ClinicalImmunizations.VaccineName}" + separator);
            sbVAC.Append("{ClinicalImmunizations.VaccineStartDate:yyyyMMdd}" + separator);
            if (hl7MessageServer.servicetype == 9)
            {
                sbVAC.Append("{ClinicalImmunizations.CImmunizationId}" + separator);
                sbVAC.Append("{ClinicalImmunizations.ExternalId}" + separator);
            }
            sbVAC.Append(this.lineSeparator);
            return sbVAC.ToString();
        }

        /// <summary>
        /// One MED template per medication. Type 9 adds the external, internal, drug and drug
        /// database ids after the prescriber.
        /// </summary>
        protected string getMEDLine(HL7MessageServerConfig hl7MessageServer)
        {
            StringBuilder sbMED = new StringBuilder();
            sbMED.Append("MED" + separator);
            sbMED.Append("{SeqId}" + separator); //SEQ
            sbMED.Append("{ClinicalMedications.LongTerm}" + separator);
            sbMED.Append("{ClinicalMedications.EntryDate:yyyyMMdd}" + separator);
            sbMED.Append("{ClinicalMedications.ExpirationDate:yyyyMMdd}" + separator);
            sbMED.Append("{ClinicalMedications.MedName}" + separator);
            sbMED.Append("{ClinicalMedications.StrengthText}" + separator);
            sbMED.Append("{ClinicalMedications.DoseText}" + separator);
            sbMED.Append("{ClinicalMedications.RouteText}" + separator);
            sbMED.Append("{ClinicalMedications.FrequencyText}" + separator);
            sbMED.Append("{ClinicalMedications.Prescriber}" + separator);
            if (hl7MessageServer.servicetype == 9)
            {
                sbMED.Append("{ClinicalMedications.ExternalId}" + separator);
                sbMED.Append("{ClinicalMedications.CMedicationId}" + separator);
                sbMED.Append("{ClinicalMedications.DrugId}" + separator);
                sbMED.Append("{ClinicalMedications.DrugDBTypeId}" + separator);
            }
            sbMED.Append(this.lineSeparator);
            return sbMED.ToString();
        }

        /// <summary>
        /// One ZSH template per social history entry. Its table name is lower case, and
        /// replaceFields matches it case-sensitively against the segment's Table.
        /// </summary>
        protected string getZSHLine(HL7MessageServerConfig hl7MessageServer)
        {
            StringBuilder sbZSH = new StringBuilder();
            sbZSH.Append("ZSH" + separator);
            sbZSH.Append("{SeqId}" + separator); //SEQ
            sbZSH.Append("{clinicalsocialhistory.ClinicalSocialHistoryId}" + separator);
            sbZSH.Append("{clinicalsocialhistory.MyJaltaLioId}" + separator);
            sbZSH.Append("{clinicalsocialhistory.SocialHistoryDescriptionId}" + separator);
            sbZSH.Append("{clinicalsocialhistory.SmokingStatusId}" + separator);
            sbZSH.Append(this.lineSeparator);
            return sbZSH.ToString();
        }

        /// <summary>
        /// One ZPR template per race entry, with value^description in the field after the sequence
        /// number.
        /// </summary>
        protected string getZPRLine(HL7MessageServerConfig hl7MessageServer)
        {
            StringBuilder sbZPR = new StringBuilder();
            sbZPR.Append("ZPR" + separator);
            sbZPR.Append("{SeqId}" + separator); //SEQ
            sbZPR.Append("{PatientRaces.RaceValue}" + subSeparator + "{PatientRaces.Description}" + separator);  //09
            sbZPR.Append(this.lineSeparator);
            return sbZPR.ToString();
        }
    }
}
