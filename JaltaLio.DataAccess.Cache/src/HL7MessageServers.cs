/*
 * Extension methods over IHL7MessageServers that read cached server rows from
 * DataAccessCacheObject and shape them for list views, combo boxes and lookups by id or service
 * type. Most queries skip rows whose Disabled flag is set, but the id and count lookups by service
 * type include them. The two UpdateUpdate methods read the cached row through GetById and call the
 * matching update method on obj only when a passed value differs from the cached one. Lookups that
 * find nothing return null, 0 or false instead of throwing.
 */
using System;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess.Database;

namespace JaltaLio.DataAccess.Cache
{
    public static class HL7MessageServers
    {
        /// <summary>
        /// Rows are sorted by ServiceName, and getHL7MessageServerType turns the numeric
        /// ServiceType into a label. TotalMessages and TotalErrors are passed on as strings, and
        /// disabled rows are kept so the list can show them.
        /// </summary>
        public static DataSet GetForListView(this IHL7MessageServers obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).OrderBy(row => row["ServiceName"])
                .Select(row => new
                {
                    HL7MessageServerID = Convert.ToInt32(row["HL7MessageServerID"]),
                    ServiceName = Convert.ToString(row["ServiceName"]),
                    ServiceType = getHL7MessageServerType(Convert.ToInt32(row["ServiceType"])),
                    TotalMessages = Convert.ToString(row["TotalMessages"]),
                    totalErrors = Convert.ToString(row["TotalErrors"]),
                    Disabled = Convert.ToBoolean(row["Disabled"])
                }).ToDataSet();
        }

        /// <summary>
        /// Only enabled servers are returned, in cache order, since no sort is applied.
        /// </summary>
        public static DataSet GetForComboBox(this IHL7MessageServers obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => !Convert.ToBoolean(row["Disabled"]))
                .Select(row => new
                {
                    HL7MessageServerID = Convert.ToInt32(row["HL7MessageServerID"]),
                    ServiceName = Convert.ToString(row["ServiceName"])
                }).ToDataSet();
        }

        public static DataTable GetConfigs(this IHL7MessageServers obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => !Convert.ToBoolean(row["Disabled"])).ToDataTable();
        }

        /// <summary>
        /// Rows.Find searches by the table's primary key and gives null when no row has that key. A
        /// missing or empty cached table also gives null.
        /// </summary>
        public static DataRow GetById(this IHL7MessageServers obj, int nId)
        {
            var dtResult = DataAccessCacheObject.GetCacheDataTable(obj);

            if (dtResult != null && dtResult.Rows.Count > 0)
                return dtResult.Rows.Find(nId);

            return null;
        }

        /// <summary>
        /// Returns the first enabled row whose ServiceType equals nServiceType, or null if none
        /// does. The lowercase column name still matches because DataRow lookups by column name
        /// ignore case.
        /// </summary>
        public static DataRow GetByServiceType(this IHL7MessageServers obj, int nServiceType)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => !Convert.ToBoolean(row["Disabled"]) && (Convert.ToInt32(row["servicetype"]) == nServiceType)).FirstOrDefault();
        }

        /// <summary>
        /// Unlike GetByServiceType, this also searches disabled rows. FirstOrDefault yields 0 when
        /// no row has the type.
        /// </summary>
        public static int GetIdByServiceType(this IHL7MessageServers obj, int nServiceType)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToInt32(row["servicetype"]) == nServiceType).Select(row => Convert.ToInt32(row["hl7messageserverid"])).FirstOrDefault();
        }

        /// <summary>
        /// Searches enabled rows only and returns 0 when none of them has the service type.
        /// </summary>
        public static int GetMyJaltaLioPracticeIdByServiceType(this IHL7MessageServers obj, int nServiceType)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => !Convert.ToBoolean(row["disabled"]) && (Convert.ToInt32(row["servicetype"]) == nServiceType)).Select(row => Convert.ToInt32(row["myjaltaliopracticeid"])).FirstOrDefault();
        }
        /// <summary>
        /// True when at least one enabled row of type ServiceType.MyPrinoRix has all four sync
        /// dates with a year strictly above 2000. A row with three later dates and one date in 2000
        /// does not count.
        /// </summary>
        public static bool hasPracticeSpecificInformationBeenSynchedWithMyJaltaLio(this IHL7MessageServers obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => (Convert.ToInt32(row["servicetype"]) == (int)ServiceType.MyPrinoRix) && !Convert.ToBoolean(row["Disabled"])
                && (Convert.ToDateTime(row["RegistrationFieldInfoLastSynched"]).Year > 2000
                && Convert.ToDateTime(row["FamilyHistoryDescriptionsLastSynched"]).Year > 2000
                && Convert.ToDateTime(row["SocialHistoryDescriptionsLastSynched"]).Year > 2000
                && Convert.ToDateTime(row["ConsentFormsLastSynched"]).Year > 2000)).Count() > 0;

        }

        /// <summary>
        /// Counts rows of the service type, disabled ones included, other than the row with id
        /// nHL7MessageServerId. For example, with servers 1, 2 and 3 all of type 9, passing type 9
        /// and id 2 gives 2, and passing an id not in the cache gives 3.
        /// </summary>
        public static int GetCountByServiceType(this IHL7MessageServers obj, int nServiceType, int nHL7MessageServerId)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => Convert.ToInt32(row["ServiceType"]) == nServiceType && !(Convert.ToInt32(row["HL7MessageServerId"]) == nHL7MessageServerId)).Count();
        }

        /// <summary>
        /// Returns 0 both when the id is not cached and when its TotalErrors is DBNull.
        /// </summary>
        public static int GetTotalErrorsById(this IHL7MessageServers obj, int nId)
        {
            var dtRow = GetById(obj, nId);

            if (dtRow != null && dtRow["TotalErrors"] != DBNull.Value)
                return Convert.ToInt32(dtRow["TotalErrors"]);

            return 0;
        }

        /// <summary>
        /// Nothing happens when the id is not cached. Convert.ToString turns a DBNull column into
        /// an empty string, so a stored null equals an empty argument. It differs from a null
        /// argument, however, and that triggers an update.
        /// </summary>
        public static void UpdateUpdateInviteInfoIfNeeded(this IHL7MessageServers obj, int nHL7MessageServerid, int nTemplateIdInvite, int nTemplateIdNotification, int nTemplateIdClinSumNotification, string strUrlInviteLabel, string strNewUrlInvite)
        {
            var dtRow = GetById(obj, nHL7MessageServerid);

            if (dtRow != null)
            {
                if (Convert.ToInt32(dtRow["TemplateIdInvite"]) != nTemplateIdInvite
                    || Convert.ToInt32(dtRow["TemplateIdNotification"]) != nTemplateIdNotification
                    || Convert.ToInt32(dtRow["TemplateIdClinSumNotification"]) != nTemplateIdClinSumNotification
                    || Convert.ToString(dtRow["UrlInviteLabel"]) != strUrlInviteLabel
                    || Convert.ToString(dtRow["NewUrlInvite"]) != strNewUrlInvite)
                {
                    // Reached when at least one of the five values differs, and then all five are
                    // written together.
                    obj.UpdateInviteInfo(nHL7MessageServerid, nTemplateIdInvite, nTemplateIdNotification, nTemplateIdClinSumNotification, strUrlInviteLabel, strNewUrlInvite);
                }
            }
        }

        /// <summary>
        /// Same pattern for the four HTML template ids: there is no call when the id is not cached
        /// or when every id already matches.
        /// </summary>
        public static void UpdateUpdateHtmlTemplatesIfNeeded(this IHL7MessageServers obj, int nHL7MessageServerid, int nHtmlTemplateIdGrantAccess, int nHtmlTemplateIdPatientRepresentative, int nHtmlTemplateIdUsernameRetrieval, int nHtmlTemplateIdResetPassword)
        {
            var dtRow = GetById(obj, nHL7MessageServerid);

            if (dtRow != null)
            {
                if (Convert.ToInt32(dtRow["HtmlTemplateIdGrantAccess"]) != nHtmlTemplateIdGrantAccess
                    || Convert.ToInt32(dtRow["HtmlTemplateIdPatientRepresentative"]) != nHtmlTemplateIdPatientRepresentative
                    || Convert.ToInt32(dtRow["HtmlTemplateIdUsernameRetrieval"]) != nHtmlTemplateIdUsernameRetrieval
                    || Convert.ToInt32(dtRow["HtmlTemplateIdResetPassword"]) != nHtmlTemplateIdResetPassword)
                {
                    obj.UpdateHtmlTemplates(nHL7MessageServerid, nHtmlTemplateIdGrantAccess, nHtmlTemplateIdPatientRepresentative, nHtmlTemplateIdUsernameRetrieval, nHtmlTemplateIdResetPassword);
                }
            }
        }

        /// <summary>
        /// Maps the stored ServiceType number to its display label for the list view. Numbers 0
        /// through 13 have fixed labels, and any other value becomes "&lt;Undefined&gt;".
        /// </summary>
        private static string getHL7MessageServerType(int type)
        {
            string type_str = "";

            switch (type)
            {
                case 0:
                    type_str = "<None Selected>";
                    break;
                case 1:
                    type_str = "JaltaLio to File Directory";
                    break;
                case 2:
                    type_str = "JaltaLio to MLLP";
                    break;
                case 3:
                    type_str = "JaltaLio to MedTask";
                    break;
                case 4:
                    type_str = "JaltaLio to Collaborate MD";
                    break;
                case 5:
                    type_str = "JaltaLio to MxRegister";
                    break;
                case 6:
                    type_str = "File Directory to JaltaLio";
                    break;
                case 7:
                    type_str = "MLLP to JaltaLio";
                    break;  
                case 8:
                    type_str = "MxRegister HL7 to JaltaLio";
                    break;
                case 9:
                    type_str = "JaltaLio to MyJaltaLio";
                    break;
                case 10:
                    type_str = "JaltaLio to PelraTo";
                    break;  
                case 11:
                    type_str = "PelraTo to JaltaLio";
                    break;
                case 12:
                    type_str = "JaltaLio to Compass";
                    break;
                case 13:
                    type_str = "Compass to JaltaLio";
                    break;
                default:
                    type_str = "<Undefined>";
                    break;
            }

            return type_str;
        }

        /// <summary>
        /// Returns the EnabledNewMyJaltaLio flag of the first enabled row with the service type, or
        /// false when none matches.
        /// </summary>
        public static bool GetEnabledNewMyJaltaLioByServiceType(this IHL7MessageServers obj, int nServiceType)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => !Convert.ToBoolean(row["Disabled"]) && (Convert.ToInt32(row["servicetype"]) == nServiceType))
                .Select(row => Convert.ToBoolean(row["EnabledNewMyJaltaLio"])).FirstOrDefault();
        }
    }
}
