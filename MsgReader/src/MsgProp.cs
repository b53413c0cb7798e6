/*
 * Holds numeric property IDs and type codes, and turns chosen pairs of them into fixed name
 * strings. A name is the "__substg1.0_" prefix, then the ID as four hex digits, then the type code
 * as four hex digits. Every public member is a static read-only property. Fourteen of them pass
 * one ID and one type code to PrpStrString, and two return a stored name unchanged. There is no
 * mutable instance state and no required call order, because each getter rebuilds its string on
 * every access. Despite names such as PR_BodyText or PR_Subject, every getter returns a name,
 * never the content stored under it.
 */
using System;

namespace MsgReader
{
    /// <summary>
    /// Every member that does work is static, and the constructor sets nothing. Creating an
    /// instance therefore adds nothing to calling the properties through the type name.
    /// </summary>
    public class MsgProp
    {
        /// <summary>
        /// MV_FLAG is 0x1000, the same number as PR_BODY below. A type code and an ID go into
        /// different four-digit halves of a name built by PrpStrString, so equal values in the two
        /// groups produce different names. For example, 0x1000 as an ID gives "1000xxxx", while as
        /// a type it would give "xxxx1000".
        /// </summary>
        private const int MV_FLAG = 0x1000;
        /// <summary>
        /// Type codes form the last four hex digits of a generated name. Only PT_UNICODE_STRING
        /// (001F), PT_BINARY (0102) and PT_OBJECT (000D) are passed to PrpStrString by the getters
        /// in this class.
        /// </summary>
        private const int PT_UNSPECIFIED = 0x0000;
        private const int PT_NULL = 0x0001;
        private const int PT_SHORT = 0x0002;
        private const int PT_INT = 0x0003;
        private const int PT_FLOAT = 0x0004;
        private const int PT_DOUBLE = 0x0005;
        private const int PT_CURRENCY = 0x0006;
        private const int PT_APPTIME = 0x0007;
        private const int PT_ERROR = 0x000A;
        private const int PT_BOOLEAN = 0x000B;
        private const int PT_OBJECT = 0x000D;
        private const int PT_INT8BYTE = 0x0014;
        /// <summary>
        /// The 8-bit string code 001E differs from PT_UNICODE_STRING 001F only in its last digit. A
        /// name built with one never equals a name built with the other, and every string getter
        /// below asks for the 001F form. The subject, for instance, gives "__substg1.0_0037001F",
        /// not "__substg1.0_0037001E".
        /// </summary>
        private const int PT_STRING = 0x001E;/*8-bit*/
        private const int PT_UNICODE_STRING = 0x001F;
        private const int PT_SYSTIME = 0x0040;
        private const int PT_CLSID = 0x0048;
        private const int PT_BINARY = 0x0102;

        /// <summary>
        /// This is the twelve-character prefix that all fourteen composed names start with, so each
        /// finished name is 12 + 4 + 4 = 20 characters long. It is a static field rather than a
        /// const, and PrpStrString reads it afresh each time it is called through a getter.
        /// </summary>
        private static string T_SUBSTG = "__substg1.0_";
        /// <summary>
        /// PR_PropVersion returns this name exactly as stored, with no ID or type suffix appended.
        /// </summary>
        private static string T_PRP_VER = "__properties_version1.0";
        /// <summary>
        /// PR_AttachVersion returns this name unchanged; it never goes through PrpStrString.
        /// </summary>
        private static string T_ATTACH = "__attach_version1.0";

        /// <summary>
        /// IDs form the first four hex digits of a generated name. X4 formatting pads small values
        /// with leading zeros, so PR_SUBJECT 0x0037 becomes "0037" and PR_ACKNOWLEDGEMENT_MODE
        /// 0x0001 becomes "0001". Values absent from the sequence, such as 0x001C, 0x001D and
        /// 0x006A through 0x006F, have no constant here.
        /// </summary>
        private const int PR_ACKNOWLEDGEMENT_MODE = 0x0001;
        private const int PR_ALTERNATE_RECIPIENT_ALLOWED = 0x0002;
        private const int PR_AUTHORIZING_USERS = 0x0003;
        private const int PR_AUTO_FORWARD_COMMENT = 0x0004;
        private const int PR_AUTO_FORWARDED = 0x0005;
        private const int PR_CONTENT_CONFIDENTIALITY_ALGORITHM_ID = 0x0006;
        private const int PR_CONTENT_CORRELATOR = 0x0007;
        private const int PR_CONTENT_IDENTIFIER = 0x0008;
        private const int PR_CONTENT_LENGTH = 0x0009;
        private const int PR_CONTENT_RETURN_REQUESTED = 0x000A;
        private const int PR_CONVERSATION_KEY = 0x000B;
        private const int PR_CONVERSION_EITS = 0x000C;
        private const int PR_CONVERSION_WITH_LOSS_PROHIBITED = 0x000D;
        private const int PR_CONVERTED_EITS = 0x000E;
        private const int PR_DEFERRED_DELIVERY_TIME = 0x000F;
        private const int PR_DELIVER_TIME = 0x0010;
        private const int PR_DISCARD_REASON = 0x0011;
        private const int PR_DISCLOSURE_OF_RECIPIENTS = 0x0012;
        private const int PR_DL_EXPANSION_HISTORY = 0x0013;
        private const int PR_DL_EXPANSION_PROHIBITED = 0x0014;
        private const int PR_EXPIRY_TIME = 0x0015;
        private const int PR_IMPLICIT_CONVERSION_PROHIBITED = 0x0016;
        private const int PR_IMPORTANCE = 0x0017;
        private const int PR_IPM_ID = 0x0018;
        private const int PR_LATEST_DELIVERY_TIME = 0x0019;
        private const int PR_MESSAGE_CLASS = 0x001A;
        private const int PR_MESSAGE_DELIVERY_ID = 0x001B;
        private const int PR_MESSAGE_SECURITY_LABEL = 0x001E;
        private const int PR_OBSOLETED_IPMS = 0x001F;
        private const int PR_ORIGINALLY_INTENDED_RECIPIENT_NAME = 0x0020;
        private const int PR_ORIGINAL_EITS = 0x0021;
        private const int PR_ORIGINATOR_CERTIFICATE = 0x0022;
        private const int PR_ORIGINATOR_DELIVERY_REPORT_REQUESTED = 0x0023;
        private const int PR_ORIGINATOR_RETURN_ADDRESS = 0x0024;
        private const int PR_PARENT_KEY = 0x0025;
        private const int PR_PRIORITY = 0x0026;
        private const int PR_ORIGIN_CHECK = 0x0027;
        private const int PR_PROOF_OF_SUBMISSION_REQUESTED = 0x0028;
        private const int PR_READ_RECEIPT_REQUESTED = 0x0029;
        private const int PR_RECEIPT_TIME = 0x002A;
        private const int PR_RECIPIENT_REASSIGNMENT_PROHIBITED = 0x002B;
        private const int PR_REDIRECTION_HISTORY = 0x002C;
        private const int PR_RELATED_IPMS = 0x002D;
        private const int PR_ORIGINAL_SENSITIVITY = 0x002E;
        private const int PR_LANGUAGES = 0x002F;
        private const int PR_REPLY_TIME = 0x0030;
        private const int PR_REPORT_TAG = 0x0031;
        private const int PR_REPORT_TIME = 0x0032;
        private const int PR_RETURNED_IPM = 0x0033;
        private const int PR_SECURITY = 0x0034;
        private const int PR_INCOMPLETE_COPY = 0x0035;
        private const int PR_SENSITIVITY = 0x0036;
        private const int PR_SUBJECT = 0x0037;
        private const int PR_SUBJECT_IPM = 0x0038;
        private const int PR_CLIENT_SUBMIT_TIME = 0x0039;
        private const int PR_REPORT_NAME = 0x003A;
        private const int PR_SENT_REPRESENTING_SEARCH_KEY = 0x003B;
        private const int PR_X400_CONTENT_TYPE = 0x003C;
        private const int PR_SUBJECT_PREFIX = 0x003D;
        private const int PR_NON_RECEIPT_REASON = 0x003E;
        private const int PR_RECEIVED_BY_ENTRYID = 0x003F;
        private const int PR_RECEIVED_BY_NAME = 0x0040;
        private const int PR_SENT_REPRESENTING_ENTRYID = 0x0041;
        private const int PR_SENT_REPRESENTING_NAME = 0x0042;
        private const int PR_RCVD_REPRESENTING_ENTRYID = 0x0043;
        private const int PR_RCVD_REPRESENTING_NAME = 0x0044;
        private const int PR_REPORT_ENTRYID = 0x0045;
        private const int PR_READ_RECEIPT_ENTRYID = 0x0046;
        private const int PR_MESSAGE_SUBMISSION_ID = 0x0047;
        private const int PR_PROVIDER_SUBMIT_TIME = 0x0048;
        private const int PR_ORIGINAL_SUBJECT = 0x0049;
        private const int PR_DISC_VAL = 0x004A;
        private const int PR_ORIG_MESSAGE_CLASS = 0x004B;
        private const int PR_ORIGINAL_AUTHOR_ENTRYID = 0x004C;
        private const int PR_ORIGINAL_AUTHOR_NAME = 0x004D;
        private const int PR_ORIGINAL_SUBMIT_TIME = 0x004E;
        private const int PR_REPLY_RECIPIENT_ENTRIES = 0x004F;
        private const int PR_REPLY_RECIPIENT_NAMES = 0x0050;
        private const int PR_RECEIVED_BY_SEARCH_KEY = 0x0051;
        private const int PR_RCVD_REPRESENTING_SEARCH_KEY = 0x0052;
        private const int PR_READ_RECEIPT_SEARCH_KEY = 0x0053;
        private const int PR_REPORT_SEARCH_KEY = 0x0054;
        private const int PR_ORIGINAL_DELIVERY_TIME = 0x0055;
        private const int PR_ORIGINAL_AUTHOR_SEARCH_KEY = 0x0056;
        private const int PR_MESSAGE_TO_ME = 0x0057;
        private const int PR_MESSAGE_CC_ME = 0x0058;
        private const int PR_MESSAGE_RECIP_ME = 0x0059;
        private const int PR_ORIGINAL_SENDER_NAME = 0x005A;
        private const int PR_ORIGINAL_SENDER_ENTRYID = 0x005B;
        private const int PR_ORIGINAL_SENDER_SEARCH_KEY = 0x005C;
        private const int PR_ORIGINAL_SENT_REPRESENTING_NAME = 0x005D;
        private const int PR_ORIGINAL_SENT_REPRESENTING_ENTRYID = 0x005E;
        private const int PR_ORIGINAL_SENT_REPRESENTING_SEARCH_KEY = 0x005F;
        private const int PR_START_DATE = 0x0060;
        private const int PR_END_DATE = 0x0061;
        private const int PR_OWNER_APPT_ID = 0x0062;
        private const int PR_RESPONSE_REQUESTED = 0x0063;
        private const int PR_SENT_REPRESENTING_ADDRTYPE = 0x0064;
        private const int PR_SENT_REPRESENTING_EMAIL_ADDRESS = 0x0065;
        private const int PR_ORIGINAL_SENDER_ADDRTYPE = 0x0066;
        private const int PR_ORIGINAL_SENDER_EMAIL_ADDRESS = 0x0067;
        private const int PR_ORIGINAL_SENT_REPRESENTING_ADDRTYPE = 0x0068;
        private const int PR_ORIGINAL_SENT_REPRESENTING_EMAIL_ADDRESS = 0x0069;
        private const int PR_CONVERSATION_TOPIC = 0x0070;
        private const int PR_CONVERSATION_INDEX = 0x0071;
        private const int PR_ORIGINAL_DISPLAY_BCC = 0x0072;
        private const int PR_ORIGINAL_DISPLAY_CC = 0x0073;
        private const int PR_ORIGINAL_DISPLAY_TO = 0x0074;
        private const int PR_RECEIVED_BY_ADDRTYPE = 0x0075;
        private const int PR_RECEIVED_BY_EMAIL_ADDRESS = 0x0076;
        private const int PR_RCVD_REPRESENTING_ADDRTYPE = 0x0077;
        private const int PR_RCVD_REPRESENTING_EMAIL_ADDRESS = 0x0078;
        private const int PR_ORIGINAL_AUTHOR_ADDRTYPE = 0x0079;
        private const int PR_ORIGINAL_AUTHOR_EMAIL_ADDRESS = 0x007A;
        private const int PR_ORIGINALLY_INTENDED_RECIP_ADDRTYPE = 0x007B;
        private const int PR_ORIGINALLY_INTENDED_RECIP_EMAIL_ADDRESS = 0x007C;
        /// <summary>
        /// PR_TRANSPORT_MESSAGE_HEADERS 0x007D feeds PR_Header, which pairs it with the Unicode
        /// string type to give "__substg1.0_007D001F".
        /// </summary>
        private const int PR_TRANSPORT_MESSAGE_HEADERS = 0x007D;
        private const int PR_DELEGATION = 0x007E;
        private const int PR_TNEF_CORRELATION_KEY = 0x007F;

        //body properties
        private const int PR_BODY = 0x1000;
        /// <summary>
        /// This block continues from PR_BODY 0x1000 on the line above. Because the values are
        /// hexadecimal, 0x1010 follows 0x1009, skipping 0x100A to 0x100F. PR_RTF_COMPRESSED 0x1009
        /// is the one ID in the block paired with PT_BINARY rather than a string type.
        /// </summary>
        private const int PR_REPORT_TEXT = 0x1001;
        private const int PR_ORIGINATOR_AND_DL_EXPANSION_HISTORY = 0x1002;
        private const int PR_REPORTING_DL_NAME = 0x1003;
        private const int PR_REPORTING_MTA_CERTIFICATE = 0x1004;
        private const int PR_RTF_SYNC_BODY_CRC = 0x1006;
        private const int PR_RTF_SYNC_BODY_COUNT = 0x1007;
        private const int PR_RTF_SYNC_BODY_TAG = 0x1008;
        private const int PR_RTF_COMPRESSED = 0x1009;
        private const int PR_RTF_SYNC_PREFIX_COUNT = 0x1010;
        private const int PR_RTF_SYNC_TRAILING_COUNT = 0x1011;
        private const int PR_ORIGINALLY_INTENDED_RECIP_ENTRYID = 0x1012;

        /// <summary>
        /// These IDs start at 0x0C00. The sender IDs 0x0C1A, 0x0C1E and 0x0C1F feed PR_From,
        /// PR_SenderType and PR_SenderEmailAddress.
        /// </summary>
        private const int PR_CONTENT_INTEGRITY_CHECK = 0x0C00;
        private const int PR_EXPLICIT_CONVERSION = 0x0C01;
        private const int PR_IPM_RETURN_REQUESTED = 0x0C02;
        private const int PR_MESSAGE_TOKEN = 0x0C03;
        private const int PR_NDR_REASON_CODE = 0x0C04;
        private const int PR_NDR_DIAG_CODE = 0x0C05;
        private const int PR_NON_RECEIPT_NOTIFICATION_REQUESTED = 0x0C06;
        private const int PR_DELIVERY_POINT = 0x0C07;
        private const int PR_ORIGINATOR_NON_DELIVERY_REPORT_REQUESTED = 0x0C08;
        private const int PR_ORIGINATOR_REQUESTED_ALTERNATE_RECIPIENT = 0x0C09;
        private const int PR_PHYSICAL_DELIVERY_BUREAU_FAX_DELIVERY = 0x0C0A;
        private const int PR_PHYSICAL_DELIVERY_MODE = 0x0C0B;
        private const int PR_PHYSICAL_DELIVERY_REPORT_REQUEST = 0x0C0C;
        private const int PR_PHYSICAL_FORWARDING_ADDRESS = 0x0C0D;
        private const int PR_PHYSICAL_FORWARDING_ADDRESS_REQUESTED = 0x0C0E;
        private const int PR_PHYSICAL_FORWARDING_PROHIBITED = 0x0C0F;
        private const int PR_PHYSICAL_RENDITION_ATTRIBUTES = 0x0C10;
        private const int PR_PROOF_OF_DELIVERY = 0x0C11;
        private const int PR_PROOF_OF_DELIVERY_REQUESTED = 0x0C12;
        private const int PR_RECIPIENT_CERTIFICATE = 0x0C13;
        private const int PR_RECIPIENT_NUMBER_FOR_ADVICE = 0x0C14;
        private const int PR_RECIPIENT_TYPE = 0x0C15;
        private const int PR_REGISTERED_MAIL_TYPE = 0x0C16;
        private const int PR_REPLY_REQUESTED = 0x0C17;
        private const int PR_REQUESTED_DELIVERY_METHOD = 0x0C18;
        private const int PR_SENDER_ENTRYID = 0x0C19;
        private const int PR_SENDER_NAME = 0x0C1A;
        private const int PR_SUPPLEMENTARY_INFO = 0x0C1B;
        private const int PR_TYPE_OF_MTS_USER = 0x0C1C;
        private const int PR_SENDER_SEARCH_KEY = 0x0C1D;
        private const int PR_SENDER_ADDRTYPE = 0x0C1E;
        private const int PR_SENDER_EMAIL_ADDRESS = 0x0C1F;

        /// <summary>
        /// These IDs start at 0x0E00. PR_DISPLAY_BCC, PR_DISPLAY_CC and PR_DISPLAY_TO are 0x0E02,
        /// 0x0E03 and 0x0E04, in that order, and feed PR_Bcc, PR_Cc and PR_To. Swapping any two
        /// would silently swap the returned names.
        /// </summary>
        private const int PR_CURRENT_VERSION = 0x0E00;
        private const int PR_DELETE_AFTER_SUBMIT = 0x0E01;
        private const int PR_DISPLAY_BCC = 0x0E02;
        private const int PR_DISPLAY_CC = 0x0E03;
        private const int PR_DISPLAY_TO = 0x0E04;
        private const int PR_PARENT_DISPLAY = 0x0E05;
        private const int PR_MESSAGE_DELIVERY_TIME = 0x0E06;
        private const int PR_MESSAGE_FLAGS = 0x0E07;
        private const int PR_MESSAGE_SIZE = 0x0E08;
        private const int PR_PARENT_ENTRYID = 0x0E09;
        private const int PR_SENTMAIL_ENTRYID = 0x0E0A;
        private const int PR_CORRELATE = 0x0E0C;
        private const int PR_CORRELATE_MTSID = 0x0E0D;
        private const int PR_DISCRETE_VALUES = 0x0E0E;
        private const int PR_RESPONSIBILITY = 0x0E0F;
        private const int PR_SPOOLER_STATUS = 0x0E10;
        private const int PR_TRANSPORT_STATUS = 0x0E11;
        private const int PR_MESSAGE_RECIPIENTS = 0x0E12;
        private const int PR_MESSAGE_ATTACHMENTS = 0x0E13;
        private const int PR_SUBMIT_FLAGS = 0x0E14;
        private const int PR_RECIPIENT_STATUS = 0x0E15;
        private const int PR_TRANSPORT_KEY = 0x0E16;
        private const int PR_MSG_STATUS = 0x0E17;
        private const int PR_MESSAGE_DOWNLOAD_TIME = 0x0E18;
        private const int PR_CREATION_VERSION = 0x0E19;
        private const int PR_MODIFY_VERSION = 0x0E1A;
        private const int PR_HASATTACH = 0x0E1B;
        private const int PR_BODY_CRC = 0x0E1C;
        private const int PR_NORMALIZED_SUBJECT = 0x0E1D;
        private const int PR_RTF_IN_SYNC = 0x0E1F;
        private const int PR_ATTACH_SIZE = 0x0E20;
        private const int PR_ATTACH_NUM = 0x0E21;
        private const int PR_PREPROCESS = 0x0E22;
        private const int PR_ORIGINATING_MTA_CERTIFICATE = 0x0E25;
        private const int PR_PROOF_OF_SUBMISSION = 0x0E26;

        /// <summary>
        /// This group counts downward from 0x0FFF to 0x0FF4, just below the 0x1000 where the body
        /// block starts.
        /// </summary>
        private const int PR_ENTRYID = 0x0FFF;
        private const int PR_OBJECT_TYPE = 0x0FFE;
        private const int PR_ICON = 0x0FFD;
        private const int PR_MINI_ICON = 0x0FFC;
        private const int PR_STORE_ENTRYID = 0x0FFB;
        private const int PR_STORE_RECORD_KEY = 0x0FFA;
        private const int PR_RECORD_KEY = 0x0FF9;
        private const int PR_MAPPING_SIGNATURE = 0x0FF8;
        private const int PR_ACCESS_LEVEL = 0x0FF7;
        private const int PR_INSTANCE_KEY = 0x0FF6;
        private const int PR_ROW_TYPE = 0x0FF5;
        private const int PR_ACCESS = 0x0FF4;

        /// <summary>
        /// These IDs run from 0x3000 to 0x300D. Like every ID here, they fit in the four hex digits
        /// that X4 formatting produces.
        /// </summary>
        private const int PR_ROWID = 0x3000;
        private const int PR_DISPLAY_NAME = 0x3001;
        private const int PR_ADDRTYPE = 0x3002;
        private const int PR_EMAIL_ADDRESS = 0x3003;
        private const int PR_COMMENT = 0x3004;
        private const int PR_DEPTH = 0x3005;
        private const int PR_PROVIDER_DISPLAY = 0x3006;
        private const int PR_CREATION_TIME = 0x3007;
        private const int PR_LAST_MODIFICATION_TIME = 0x3008;
        private const int PR_RESOURCE_FLAGS = 0x3009;
        private const int PR_PROVIDER_DLL_NAME = 0x300A;
        private const int PR_SEARCH_KEY = 0x300B;
        private const int PR_PROVIDER_UID = 0x300C;
        private const int PR_PROVIDER_ORDINAL = 0x300D;

        /// <summary>
        /// These IDs run from 0x3301 to 0x330A. The "A" in 0x330A comes out uppercase under X4
        /// formatting, as "330A".
        /// </summary>
        private const int PR_FORM_VERSION = 0x3301;
        private const int PR_FORM_CLSID = 0x3302;
        private const int PR_FORM_CONTACT_NAME = 0x3303;
        private const int PR_FORM_CATEGORY = 0x3304;
        private const int PR_FORM_CATEGORY_SUB = 0x3305;
        private const int PR_FORM_HOST_MAP = 0x3306;
        private const int PR_FORM_HIDDEN = 0x3307;
        private const int PR_FORM_DESIGNER_NAME = 0x3308;
        private const int PR_FORM_DESIGNER_GUID = 0x3309;
        private const int PR_FORM_MESSAGE_BEHAVIOR = 0x330A;

        /// <summary>
        /// This group is not contiguous. It jumps from 0x3415 to 0x35DF, and 0x35E1 has no
        /// constant.
        /// </summary>
        private const int PR_DEFAULT_STORE = 0x3400;
        private const int PR_STORE_SUPPORT_MASK = 0x340D;
        private const int PR_STORE_STATE = 0x340E;
        private const int PR_IPM_SUBTREE_SEARCH_KEY = 0x3410;
        private const int PR_IPM_OUTBOX_SEARCH_KEY = 0x3411;
        private const int PR_IPM_WASTEBASKET_SEARCH_KEY = 0x3412;
        private const int PR_IPM_SENTMAIL_SEARCH_KEY = 0x3413;
        private const int PR_MDB_PROVIDER = 0x3414;
        private const int PR_RECEIVE_FOLDER_SETTINGS = 0x3415;
        private const int PR_VALID_FOLDER_MASK = 0x35DF;
        private const int PR_IPM_SUBTREE_ENTRYID = 0x35E0;
        private const int PR_IPM_OUTBOX_ENTRYID = 0x35E2;
        private const int PR_IPM_WASTEBASKET_ENTRYID = 0x35E3;
        private const int PR_IPM_SENTMAIL_ENTRYID = 0x35E4;
        private const int PR_VIEWS_ENTRYID = 0x35E5;
        private const int PR_COMMON_VIEWS_ENTRYID = 0x35E6;
        private const int PR_FINDER_ENTRYID = 0x35E7;

        /// <summary>
        /// These IDs run from 0x3600 to 0x3617. The values 0x3606 and 0x3608 have no constant.
        /// </summary>
        private const int PR_CONTAINER_FLAGS = 0x3600;
        private const int PR_FOLDER_TYPE = 0x3601;
        private const int PR_CONTENT_COUNT = 0x3602;
        private const int PR_CONTENT_UNREAD = 0x3603;
        private const int PR_CREATE_TEMPLATES = 0x3604;
        private const int PR_DETAILS_TABLE = 0x3605;
        private const int PR_SEARCH = 0x3607;
        private const int PR_SELECTABLE = 0x3609;
        private const int PR_SUBFOLDERS = 0x360A;
        private const int PR_STATUS = 0x360B;
        private const int PR_ANR = 0x360C;
        private const int PR_CONTENTS_SORT_ORDER = 0x360D;
        private const int PR_CONTAINER_HIERARCHY = 0x360E;
        private const int PR_CONTAINER_CONTENTS = 0x360F;
        private const int PR_FOLDER_ASSOCIATED_CONTENTS = 0x3610;
        private const int PR_DEF_CREATE_DL = 0x3611;
        private const int PR_DEF_CREATE_MAILUSER = 0x3612;
        private const int PR_CONTAINER_CLASS = 0x3613;
        private const int PR_CONTAINER_MODIFY_VERSION = 0x3614;
        private const int PR_AB_PROVIDER_ID = 0x3615;
        private const int PR_DEFAULT_VIEW_ENTRYID = 0x3616;
        private const int PR_ASSOC_CONTENT_COUNT = 0x3617;

        /// <summary>
        /// Attachment IDs start at 0x3700. Of these, 0x3701, 0x3707 and 0x3712 feed
        /// PR_AttachedStorageObj and PR_AttachedBinObj, PR_AttachedFileName, and PR_AttachedCID.
        /// </summary>
        private const int PR_ATTACHMENT_X400_PARAMETERS = 0x3700;
        private const int PR_ATTACH_DATA_OBJ = 0x3701;
        /// <summary>
        /// PR_ATTACH_DATA_BIN has the same value, 0x3701, as PR_ATTACH_DATA_OBJ. Names built from
        /// either ID are identical for a given type code, so only the type suffix separates the
        /// object form "3701000D" from the binary form "37010102".
        /// </summary>
        private const int PR_ATTACH_DATA_BIN = 0x3701;
        private const int PR_ATTACH_ENCODING = 0x3702;
        private const int PR_ATTACH_EXTENSION = 0x3703;
        private const int PR_ATTACH_FILENAME = 0x3704;
        private const int PR_ATTACH_METHOD = 0x3705;
        private const int PR_ATTACH_LONG_FILENAME = 0x3707;
        private const int PR_ATTACH_PATHNAME = 0x3708;
        private const int PR_ATTACH_RENDERING = 0x3709;
        private const int PR_ATTACH_TAG = 0x370A;
        private const int PR_RENDERING_POSITION = 0x370B;
        private const int PR_ATTACH_TRANSPORT_NAME = 0x370C;
        private const int PR_ATTACH_LONG_PATHNAME = 0x370D;
        private const int PR_ATTACH_MIME_TAG = 0x370E;
        private const int PR_ATTACH_ADDITIONAL_INFO = 0x370F;
        private const int PR_ATTACH_CID = 0x3712;

        /// <summary>
        /// This is the largest block, running from 0x3900 through 0x3A64. Its top value still fits
        /// the four-digit ID field of a generated name.
        /// </summary>
        private const int PR_DISPLAY_TYPE = 0x3900;
        private const int PR_TEMPLATEID = 0x3902;
        private const int PR_PRIMARY_CAPABILITY = 0x3904;
        private const int PR_7BIT_DISPLAY_NAME = 0x39FF;
        private const int PR_ACCOUNT = 0x3A00;
        private const int PR_ALTERNATE_RECIPIENT = 0x3A01;
        private const int PR_CALLBACK_TELEPHONE_NUMBER = 0x3A02;
        private const int PR_CONVERSION_PROHIBITED = 0x3A03;
        private const int PR_DISCLOSE_RECIPIENTS = 0x3A04;
        private const int PR_GENERATION = 0x3A05;
        private const int PR_GIVEN_NAME = 0x3A06;
        private const int PR_GOVERNMENT_ID_NUMBER = 0x3A07;
        private const int PR_BUSINESS_TELEPHONE_NUMBER = 0x3A08;
        private const int PR_HOME_TELEPHONE_NUMBER = 0x3A09;
        private const int PR_INITIALS = 0x3A0A;
        private const int PR_KEYWORD = 0x3A0B;
        private const int PR_LANGUAGE = 0x3A0C;
        private const int PR_LOCATION = 0x3A0D;
        private const int PR_MAIL_PERMISSION = 0x3A0E;
        private const int PR_MHS_COMMON_NAME = 0x3A0F;
        private const int PR_ORGANIZATIONAL_ID_NUMBER = 0x3A10;
        private const int PR_SURNAME = 0x3A11;
        private const int PR_ORIGINAL_ENTRYID = 0x3A12;
        private const int PR_ORIGINAL_DISPLAY_NAME = 0x3A13;
        private const int PR_ORIGINAL_SEARCH_KEY = 0x3A14;
        private const int PR_POSTAL_ADDRESS = 0x3A15;
        private const int PR_COMPANY_NAME = 0x3A16;
        private const int PR_TITLE = 0x3A17;
        private const int PR_DEPARTMENT_NAME = 0x3A18;
        private const int PR_OFFICE_LOCATION = 0x3A19;
        private const int PR_PRIMARY_TELEPHONE_NUMBER = 0x3A1A;
        private const int PR_BUSINESS2_TELEPHONE_NUMBER = 0x3A1B;
        private const int PR_MOBILE_TELEPHONE_NUMBER = 0x3A1C;
        private const int PR_RADIO_TELEPHONE_NUMBER = 0x3A1D;
        private const int PR_CAR_TELEPHONE_NUMBER = 0x3A1E;
        private const int PR_OTHER_TELEPHONE_NUMBER = 0x3A1F;
        private const int PR_TRANSMITABLE_DISPLAY_NAME = 0x3A20;
        private const int PR_PAGER_TELEPHONE_NUMBER = 0x3A21;
        private const int PR_USER_CERTIFICATE = 0x3A22;
        private const int PR_PRIMARY_FAX_NUMBER = 0x3A23;
        private const int PR_BUSINESS_FAX_NUMBER = 0x3A24;
        private const int PR_HOME_FAX_NUMBER = 0x3A25;
        private const int PR_COUNTRY = 0x3A26;
        private const int PR_LOCALITY = 0x3A27;
        private const int PR_STATE_OR_PROVINCE = 0x3A28;
        private const int PR_STREET_ADDRESS = 0x3A29;
        private const int PR_POSTAL_CODE = 0x3A2A;
        private const int PR_POST_OFFICE_BOX = 0x3A2B;
        private const int PR_TELEX_NUMBER = 0x3A2C;
        private const int PR_ISDN_NUMBER = 0x3A2D;
        private const int PR_ASSISTANT_TELEPHONE_NUMBER = 0x3A2E;
        private const int PR_HOME2_TELEPHONE_NUMBER = 0x3A2F;
        private const int PR_ASSISTANT = 0x3A30;
        private const int PR_SEND_RICH_INFO = 0x3A40;
        private const int PR_WEDDING_ANNIVERSARY = 0x3A41;
        private const int PR_BIRTHDAY = 0x3A42;
        private const int PR_HOBBIES = 0x3A43;
        private const int PR_MIDDLE_NAME = 0x3A44;
        private const int PR_DISPLAY_NAME_PREFIX = 0x3A45;
        private const int PR_PROFESSION = 0x3A46;
        private const int PR_PREFERRED_BY_NAME = 0x3A47;
        private const int PR_SPOUSE_NAME = 0x3A48;
        private const int PR_COMPUTER_NETWORK_NAME = 0x3A49;
        private const int PR_CUSTOMER_ID = 0x3A4A;
        private const int PR_TTYTDD_PHONE_NUMBER = 0x3A4B;
        private const int PR_FTP_SITE = 0x3A4C;
        private const int PR_GENDER = 0x3A4D;
        private const int PR_MANAGER_NAME = 0x3A4E;
        private const int PR_NICKNAME = 0x3A4F;
        private const int PR_PERSONAL_HOME_PAGE = 0x3A50;
        private const int PR_BUSINESS_HOME_PAGE = 0x3A51;
        private const int PR_CONTACT_VERSION = 0x3A52;
        private const int PR_CONTACT_ENTRYIDS = 0x3A53;
        private const int PR_CONTACT_ADDRTYPES = 0x3A54;
        private const int PR_CONTACT_DEFAULT_ADDRESS_INDEX = 0x3A55;
        private const int PR_CONTACT_EMAIL_ADDRESSES = 0x3A56;
        private const int PR_COMPANY_MAIN_PHONE_NUMBER = 0x3A57;
        private const int PR_CHILDRENS_NAMES = 0x3A58;
        private const int PR_HOME_ADDRESS_CITY = 0x3A59;
        private const int PR_HOME_ADDRESS_COUNTRY = 0x3A5A;
        private const int PR_HOME_ADDRESS_POSTAL_CODE = 0x3A5B;
        private const int PR_HOME_ADDRESS_STATE_OR_PROVINCE = 0x3A5C;
        private const int PR_HOME_ADDRESS_STREET = 0x3A5D;
        private const int PR_HOME_ADDRESS_POST_OFFICE_BOX = 0x3A5E;
        private const int PR_OTHER_ADDRESS_CITY = 0x3A5F;
        private const int PR_OTHER_ADDRESS_COUNTRY = 0x3A60;
        private const int PR_OTHER_ADDRESS_POSTAL_CODE = 0x3A61;
        private const int PR_OTHER_ADDRESS_STATE_OR_PROVINCE = 0x3A62;
        private const int PR_OTHER_ADDRESS_STREET = 0x3A63;
        private const int PR_OTHER_ADDRESS_POST_OFFICE_BOX = 0x3A64;

        /// <summary>
        /// These IDs run from 0x3D00 to 0x3D12. The value 0x3D03 has no constant.
        /// </summary>
        private const int PR_STORE_PROVIDERS = 0x3D00;
        private const int PR_AB_PROVIDERS = 0x3D01;
        private const int PR_TRANSPORT_PROVIDERS = 0x3D02;
        private const int PR_DEFAULT_PROFILE = 0x3D04;
        private const int PR_AB_SEARCH_PATH = 0x3D05;
        private const int PR_AB_DEFAULT_DIR = 0x3D06;
        private const int PR_AB_DEFAULT_PAB = 0x3D07;
        private const int PR_FILTERING_HOOKS = 0x3D08;
        private const int PR_SERVICE_NAME = 0x3D09;
        private const int PR_SERVICE_DLL_NAME = 0x3D0A;
        private const int PR_SERVICE_ENTRY_NAME = 0x3D0B;
        private const int PR_SERVICE_UID = 0x3D0C;
        private const int PR_SERVICE_EXTRA_UIDS = 0x3D0D;
        private const int PR_SERVICES = 0x3D0E;
        private const int PR_SERVICE_SUPPORT_FILES = 0x3D0F;
        private const int PR_SERVICE_DELETE_FILES = 0x3D10;
        private const int PR_AB_SEARCH_PATH_UPDATE = 0x3D11;
        private const int PR_PROFILE_NAME = 0x3D12;

        /// <summary>
        /// These IDs run from 0x3E00 to 0x3E0D with no gaps.
        /// </summary>
        private const int PR_IDENTITY_DISPLAY = 0x3E00;
        private const int PR_IDENTITY_ENTRYID = 0x3E01;
        private const int PR_RESOURCE_METHODS = 0x3E02;
        private const int PR_RESOURCE_TYPE = 0x3E03;
        private const int PR_STATUS_CODE = 0x3E04;
        private const int PR_IDENTITY_SEARCH_KEY = 0x3E05;
        private const int PR_OWN_STORE_ENTRYID = 0x3E06;
        private const int PR_RESOURCE_PATH = 0x3E07;
        private const int PR_STATUS_STRING = 0x3E08;
        private const int PR_X400_DEFERRED_DELIVERY_CANCEL = 0x3E09;
        private const int PR_HEADER_FOLDER_ENTRYID = 0x3E0A;
        private const int PR_REMOTE_PROGRESS = 0x3E0B;
        private const int PR_REMOTE_PROGRESS_TEXT = 0x3E0C;
        private const int PR_REMOTE_VALIDATE_OK = 0x3E0D;

        /// <summary>
        /// These IDs run from 0x3F00 to 0x3F08 with no gaps.
        /// </summary>
        private const int PR_CONTROL_FLAGS = 0x3F00;
        private const int PR_CONTROL_STRUCTURE = 0x3F01;
        private const int PR_CONTROL_TYPE = 0x3F02;
        private const int PR_DELTAX = 0x3F03;
        private const int PR_DELTAY = 0x3F04;
        private const int PR_XPOS = 0x3F05;
        private const int PR_YPOS = 0x3F06;
        private const int PR_CONTROL_ID = 0x3F07;
        private const int PR_INITIAL_DETAILS_PANE = 0x3F08;

        /// <summary>
        /// These two bounds span 0x67F0 through 0x67FF, which is sixteen values if both ends are
        /// counted. At 0x67FF, the upper bound is also the largest value among all the constants in
        /// this class.
        /// </summary>
        private const int PROP_ID_SECURE_MIN = 0x67F0;
        private const int PROP_ID_SECURE_MAX = 0x67FF;

        /// <summary>
        /// A parameterless constructor with no body. Nothing is initialised per instance, since all
        /// fields are static or const.
        /// </summary>
        public MsgProp() { }

        //PR string
        public static string PR_To
        {
            // PR_To builds its name from PR_DISPLAY_TO 0x0E04 and type 0x001F, giving
            // "__substg1.0_0E04001F" on every call.
            get
            {
                return PrpStrString(T_SUBSTG, PR_DISPLAY_TO, PT_UNICODE_STRING);
            }
        }
        public static string PR_From
        {
            // PR_From pairs PR_SENDER_NAME 0x0C1A with the Unicode string type, giving
            // "__substg1.0_0C1A001F".
            get
            {
                return PrpStrString(T_SUBSTG, PR_SENDER_NAME, PT_UNICODE_STRING);
            }
        }
        public static string PR_SenderType
        {
            // PR_SenderType pairs PR_SENDER_ADDRTYPE 0x0C1E with type 001F, giving
            // "__substg1.0_0C1E001F".
            get
            {
                return PrpStrString(T_SUBSTG, PR_SENDER_ADDRTYPE, PT_UNICODE_STRING);
            }
        }
        public static string PR_SenderEmailAddress
        {
            // PR_SenderEmailAddress pairs PR_SENDER_EMAIL_ADDRESS 0x0C1F with type 001F, giving
            // "__substg1.0_0C1F001F". It differs from PR_SenderType only in the final digit of the
            // ID half.
            get
            {
                return PrpStrString(T_SUBSTG, PR_SENDER_EMAIL_ADDRESS, PT_UNICODE_STRING);
            }
        }

        public static string PR_Cc
        {
            // PR_Cc uses PR_DISPLAY_CC 0x0E03, giving "__substg1.0_0E03001F".
            get
            {
                return PrpStrString(T_SUBSTG, PR_DISPLAY_CC, PT_UNICODE_STRING);
            }
        }
        public static string PR_Bcc
        {
            // PR_Bcc uses PR_DISPLAY_BCC 0x0E02, giving "__substg1.0_0E02001F".
            get
            {
                return PrpStrString(T_SUBSTG, PR_DISPLAY_BCC, PT_UNICODE_STRING);
            }
        }
        public static string PR_Subject
        {
            // PR_Subject uses PR_SUBJECT 0x0037. X4 pads it with leading zeros, giving
            // "__substg1.0_0037001F".
            get
            {
                return PrpStrString(T_SUBSTG, PR_SUBJECT, PT_UNICODE_STRING);
            }
        }


        public static string PR_BodyText
        {
            // PR_BodyText uses PR_BODY 0x1000 with the Unicode string type, giving
            // "__substg1.0_1000001F". The property returns this name, not the body text.
            get
            {
                return PrpStrString(T_SUBSTG, PR_BODY, PT_UNICODE_STRING);
            }
        }
        public static string PR_CompressedRtfBody
        {
            // PR_CompressedRtfBody is the only property whose ID, 0x1009, is paired with
            // PT_BINARY. That gives "__substg1.0_10090102", so a lookup by this name expects bytes
            // rather than text.
            get
            {
                return PrpStrString(T_SUBSTG, PR_RTF_COMPRESSED, PT_BINARY);
            }
        }



        public static string PR_Header
        {
            // PR_Header gives "__substg1.0_007D001F". The ID is padded from 0x7D to the four
            // digits "007D".
            get
            {
                return PrpStrString(T_SUBSTG, PR_TRANSPORT_MESSAGE_HEADERS, PT_UNICODE_STRING);
            }
        }

        public static string PR_PropVersion
        {
            // PR_PropVersion returns the stored name directly, so its result has no eight-digit
            // hex suffix.
            get
            {
                return T_PRP_VER;
            }
        }
        public static string PR_AttachedFileName
        {
            // PR_AttachedFileName uses PR_ATTACH_LONG_FILENAME 0x3707 rather than
            // PR_ATTACH_FILENAME 0x3704, giving "__substg1.0_3707001F".
            get
            {
                return PrpStrString(T_SUBSTG, PR_ATTACH_LONG_FILENAME, PT_UNICODE_STRING);
            }
        }
        public static string PR_AttachedStorageObj
        {
            // PR_AttachedStorageObj pairs ID 0x3701 with PT_OBJECT 0x000D, giving
            // "__substg1.0_3701000D". This is the object-typed counterpart of PR_AttachedBinObj.
            get
            {
                return PrpStrString(T_SUBSTG, PR_ATTACH_DATA_OBJ, PT_OBJECT);
            }
        }
        public static string PR_AttachedBinObj
        {
            // PR_AttachedBinObj uses the same ID, 0x3701, as PR_AttachedStorageObj, but with
            // PT_BINARY 0x0102, giving "__substg1.0_37010102". The two names differ only in the
            // type half.
            get
            {
                return PrpStrString(T_SUBSTG, PR_ATTACH_DATA_OBJ, PT_BINARY);
            }
        }
        public static string PR_AttachedCID
        {
            // PR_AttachedCID uses PR_ATTACH_CID 0x3712 with type 001F, giving
            // "__substg1.0_3712001F".
            get
            {
                return PrpStrString(T_SUBSTG, PR_ATTACH_CID, PT_UNICODE_STRING);
            }
        }

        /// <summary>
        /// Concatenates the prefix, the ID and the type code, each number rendered by X4 as
        /// uppercase hex padded to at least four digits. Every constant passed in here is at most
        /// 0x67FF, so each part is exactly four characters long. A value above 0xFFFF would produce
        /// more digits and a longer name. Reassigning the Type parameter only changes the local
        /// copy of the reference; the caller's string is not affected.
        /// </summary>
        private static string PrpStrString(string Type, int PR_ID, int PR_T)
        {
            // Trace for PR_To: "__substg1.0_" + 0x0E04.ToString("X4") gives "0E04", and
            // 0x001F.ToString("X4") gives "001F", yielding "__substg1.0_0E04001F". Uppercase
            // digits come from the capital X in the format string; lowercase x would give "0e04"
            // instead.
            Type = Type + PR_ID.ToString("X4") + PR_T.ToString("X4");
            return Type;
        }

        public static string PR_AttachVersion
        {
            // PR_AttachVersion returns the stored attachment name as it is, with no ID or type
            // digits appended.
            get
            {
                return T_ATTACH;
            }
        }
    }
}
