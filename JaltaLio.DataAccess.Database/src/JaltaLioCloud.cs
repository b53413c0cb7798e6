/*
 * Reads and writes the JaltaLioCloud settings row with Id 1 through the inherited Client. Reads
 * either use the data set that Client holds under the name "JaltaLioCloud" (Get) or query the
 * table directly (GetById, GetMembershipUserNameById, GetForMergeTags, GetLastAuditLogId). Insert
 * creates the row, and each per-field updater then overwrites one or a few of its columns. An
 * UPDATE that finds no Id 1 row changes nothing, so Insert has to have run before any updater has
 * an effect. Reset copies service URLs from another table's row into this one. Clear zeroes the
 * counters, license and offline fields here and blanks credentials and remote ids held in many
 * other tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Repository for the single settings row of JaltaLioCloud. Every writer below targets Id 1, and
    /// each one refreshes the "JaltaLioCloud" data set cache and clears the shared cache afterwards
    /// so readers don't keep stale values.
    /// </summary>
    public class JaltaLioCloud : DataAccessObject, IJaltaLioCloud
    {
        /// <summary>
        /// Returns the data set Client holds under the name "JaltaLioCloud", which is the name
        /// every writer in this class passes to DataSetCaching.Update. GetById, by contrast,
        /// queries the table on each call.
        /// </summary>
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("JaltaLioCloud");
        }

        /// <summary>
        /// The id defaults to 1, the only row the writers change. Passing another id reads a row
        /// that nothing in this class updates.
        /// </summary>
        public DataRow GetById(int id = 1)
        {
            string spGetById = @"SELECT * 
                            FROM JaltaLioCloud
                            WHERE Id = ?Id";
            // The key "?Id" has to match the placeholder in the SQL text exactly, so renaming one
            // means renaming the other.
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?Id", id }
            };
            return this.Client.GetDataRow(spGetById, parameters);
        }

        /// <summary>
        /// Selects only the MembershipUserName column and returns it as a string through GetValue,
        /// instead of the whole row that GetById returns.
        /// </summary>
        public string GetMembershipUserNameById(int id = 1)
        {
            string spGetById = @"SELECT MembershipUserName 
                            FROM JaltaLioCloud
                            WHERE Id = ?Id";
            Dictionary<string, object> parameters = new Dictionary<string, object>()
            {
                { "?Id", id }
            };
            return this.Client.GetValue<string>(spGetById, parameters);
        }

        /// <summary>
        /// Reads only the reminder application URL, which is the column UpdateReminderService
        /// writes.
        /// </summary>
        public DataRow GetForMergeTags()
        {
            //#HELP I don't want to add quotes to the jaltaliocloud.Id, because of the Id 1, the string "1" will not be equal to Id.
            string spGetForMergeTags = @"SELECT ReminderServiceApplicationUrl FROM JaltaLioCloud WHERE Id = 1";
            // No parameter dictionary is passed, because the id is written into the SQL text as a
            // literal.
            return this.Client.GetDataRow(spGetForMergeTags);
        }

        /// <summary>
        /// Creates the settings row with only its Id set to 1. Every other column takes whatever
        /// value the table assigns on insert.
        /// </summary>
        public int Insert()
        {
            string spJaltaLioCloudInsert = @"INSERT INTO jaltaliocloud(Id) VALUES(1)";
            // The count from Execute is held while both cache steps run and is then returned
            // unchanged.
            int result = this.Client.Execute(spJaltaLioCloudInsert);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            // CacheClient can be null. The null-conditional call then skips the clear, while the
            // DataSetCaching.Update on the line above still runs.
            var cacheClient = this.Client.CacheClient;
            cacheClient?.ClearCache("JaltaLioCloud");
            return result;
        }

        /// <summary>
        /// Writes both membership credentials and the offline-mode flag in one statement, so all
        /// three change together. UpdateUserNameAndPassword is the variant that leaves
        /// EnabledOfflineMode untouched.
        /// </summary>
        public void Update(string username, string password, bool enabledofflinemode)
        {
            string spJaltaLioCloudUpdateInfo = "UPDATE jaltaliocloud SET MembershipUserName = ?MembershipUserName, MembershipPassword = ?MembershipPassword, EnabledOfflineMode=?EnabledOfflineMode WHERE Id = 1";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                    {"?MembershipUserName", username},
                    {"?MembershipPassword", password},
                    {"?EnabledOfflineMode", enabledofflinemode }
            };
            // The cache steps run only after Execute returns. If Execute throws, neither the data
            // set refresh nor the cache clear happens.
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        public void UpdateUserNameAndPassword(string username, string password)
        {
            string spJaltaLioCloudUpdateInfo = "UPDATE jaltaliocloud SET MembershipUserName = ?MembershipUserName, MembershipPassword = ?MembershipPassword WHERE Id = 1";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                    {"?MembershipUserName", username},
                    {"?MembershipPassword", password}
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        /// <summary>
        /// Sets the NewCrop driver URL and the facility id in one statement. Reset can later
        /// overwrite the URL from the Urls row, and Clear sets PrescribeServiceFacilityId back to
        /// 0.
        /// </summary>
        public void UpdatePrescribeService(string newCropDriverUrl, int facilityId)
        {
            string spJaltaLioCloudUpdateInfo = "UPDATE jaltaliocloud SET PrescribeServiceUrlNewCropDriver = ?PrescribeServiceUrlNewCropDriver, PrescribeServiceFacilityId = ?PrescribeServiceFacilityId WHERE Id = 1";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                    { "?PrescribeServiceUrlNewCropDriver", newCropDriverUrl },
                    { "?PrescribeServiceFacilityId", facilityId }
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        /// <summary>
        /// Writes a single URL column. The same column is in the list Reset copies from the Urls
        /// row, so the next Reset replaces a value set here.
        /// </summary>
        public void UpdateMyCdaService(string url)
        {
            string spJaltaLioCloudUpdateInfo = "UPDATE jaltaliocloud SET MyJaltaLioCdaServiceUrl = ?MyJaltaLioCdaServiceUrl WHERE Id = 1";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                    {"?MyJaltaLioCdaServiceUrl", url}
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        /// <summary>
        /// Follows the same single-column pattern as UpdateMyCdaService, here for
        /// DirectMessageServiceUrl, which Reset also overwrites.
        /// </summary>
        public void UpdateDirectMessageService(string url)
        {
            string spJaltaLioCloudUpdateInfo = "UPDATE jaltaliocloud SET DirectMessageServiceUrl = ?DirectMessageServiceUrl WHERE Id = 1";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                    {"?DirectMessageServiceUrl", url}
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        public void UpdatePatientEducationService(string url)
        {
            string spJaltaLioCloudUpdateInfo = "UPDATE jaltaliocloud SET MyJaltaLioPatientEducationServiceUrl = ?MyJaltaLioPatientEducationServiceUrl WHERE Id = 1";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?MyJaltaLioPatientEducationServiceUrl", url}
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        /// <summary>
        /// RampApplicationUrl is another column that Reset overwrites from the Urls row.
        /// </summary>
        public void UpdateRAMPApplicationUrl(string url)
        {
            string spJaltaLioCloudUpdateInfo = "UPDATE jaltaliocloud SET RampApplicationUrl = ?RampApplicationUrl WHERE Id = 1";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                    {"?RampApplicationUrl", url}
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        /// <summary>
        /// The value written here is what GetForMergeTags reads back.
        /// </summary>
        public void UpdateReminderService( string applicationUrl)
        {
            string spJaltaLioCloudUpdateInfo = "UPDATE jaltaliocloud SET ReminderServiceApplicationUrl = ?ReminderServiceApplicationUrl WHERE Id = 1";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?ReminderServiceApplicationUrl", applicationUrl}
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        public void UpdateLabWeb(string url)
        {
            string spJaltaLioCloudUpdateInfo = "UPDATE jaltaliocloud SET labWebUrl = ?labWebUrl WHERE Id = 1";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?labWebUrl", url}
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        /// <summary>
        /// The AppointmentNow service URL and hub URL are separate columns. Each has its own
        /// updater, and both are in Reset's list.
        /// </summary>
        public void UpdateMyAppointmentNowService(string url)
        {
            string spJaltaLioCloudUpdateInfo = "UPDATE jaltaliocloud SET MyJaltaLioMyAppointmentNowServiceUrl = ?MyJaltaLioMyAppointmentNowServiceUrl WHERE Id = 1";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                    { "?MyJaltaLioMyAppointmentNowServiceUrl", url}
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        public void UpdateMyAppointmentNowHubUrl(string url)
        {
            string spJaltaLioCloudUpdateInfo = "UPDATE jaltaliocloud SET MyJaltaLioMyAppointmentNowHubUrl = ?MyJaltaLioMyAppointmentNowHubUrl WHERE Id = 1";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                    { "?MyJaltaLioMyAppointmentNowHubUrl", url}
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        /// <summary>
        /// The column and parameter name repeats "MyJaltaLio" twice. It must stay exactly as
        /// spelled in the Reset list for Reset to copy it.
        /// </summary>
        public void UpdateMyJaltaLioSyncService(string url)
        {
            string spJaltaLioCloudUpdateInfo = "UPDATE jaltaliocloud SET MyJaltaLioMyJaltaLioSyncServiceUrl = ?MyJaltaLioMyJaltaLioSyncServiceUrl WHERE Id = 1";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                    { "?MyJaltaLioMyJaltaLioSyncServiceUrl", url}
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        /// <summary>
        /// Stores the id that GetLastAuditLogId reads back. Clear sets this column to 0, which is
        /// also what GetLastAuditLogId returns when row 1 is missing.
        /// </summary>
        public void UpdateLastAuditLogId(int nLastAuditLogId)
        {
            string spJaltaLioCloudUpdateInfo = "UPDATE jaltaliocloud SET MyJaltaLioCdaServiceLastAuditLogId = ?MyJaltaLioCdaServiceLastAuditLogId WHERE Id = 1";
            var parameters = new Dictionary<string, object>
            {
                { "?MyJaltaLioCdaServiceLastAuditLogId", nLastAuditLogId }
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        /// <summary>
        /// Saving a key also overwrites PracticesServiceLicenseOffStartDate with the same fixed
        /// date text that Clear writes. Any date stored earlier through UpdateLicenseOffStartDate
        /// is therefore replaced.
        /// </summary>
        public void UpdateLicenseInformation(string licenseKey)
        {
            string spJaltaLioCloudUpdateInfo = "UPDATE jaltaliocloud SET PracticesServiceLicenseKey = ?PracticesServiceLicenseKey, PracticesServiceLicenseOffStartDate = ?PracticesServiceLicenseOffStartDate WHERE Id = 1";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                    {"?PracticesServiceLicenseKey", licenseKey},
                    {"?PracticesServiceLicenseOffStartDate", "2000-01-01"}
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        /// <summary>
        /// Takes a DateTime, so the value is bound as a date rather than as the text literal that
        /// UpdateLicenseInformation and Clear use for the same column.
        /// </summary>
        public void UpdateLicenseOffStartDate(DateTime startDate)
        {
            string spJaltaLioCloudUpdateInfo = "UPDATE jaltaliocloud SET PracticesServiceLicenseOffStartDate = ?PracticesServiceLicenseOffStartDate WHERE Id = 1";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                    {"?PracticesServiceLicenseOffStartDate", startDate}
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        /// <summary>
        /// Clear sets DefaultCareCreditAccountId back to 0.
        /// </summary>
        public void UpdateDefaultCareCreditAccountId(int careCreditAccountId)
        {
            string spJaltaLioCloudUpdateInfo = @"UPDATE JaltaLioCloud SET DefaultCareCreditAccountId = ?DefaultCareCreditAccountId WHERE Id = 1";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                    {"?DefaultCareCreditAccountId", careCreditAccountId}
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        public void UpdateNewLookNowServiceUrl(string strUrl)
        {
            string spJaltaLioCloudUpdateInfo = @"UPDATE jaltaliocloud SET NewLookNowServiceUrl = ?NewLookNowServiceUrl WHERE Id = 1";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                    {"?NewLookNowServiceUrl", strUrl}
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        public void UpdateMyJaltaLioMyAppointmentNowLastUploadDate(DateTime dtLastUpdatedDate)
        {
            // The placeholder is named after the parameter rather than the column. The dictionary
            // key below has to match "?dtLastUpdatedDate" exactly.
            string spJaltaLioCloudUpdateInfo = @"UPDATE jaltaliocloud SET MyJaltaLioMyAppointmentNowLastUploadDate = ?dtLastUpdatedDate;";
            var parameters = new Dictionary<string, object>
            {
                { "?dtLastUpdatedDate", dtLastUpdatedDate }
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        /// <summary>
        /// Stores the reminder confirmation id. Clear resets it to 0.
        /// </summary>
        public void UpdateLastConfirmationId(int nLastConfirmationId)
        {
            string spJaltaLioCloudUpdateInfo = "UPDATE jaltaliocloud SET ReminderServiceLastConfirmationId = ?ReminderServiceLastConfirmationId WHERE Id = 1";
            var parameters = new Dictionary<string, object>
            {
                { "?ReminderServiceLastConfirmationId", nLastConfirmationId }
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        /// <summary>
        /// Stores the refer-to-friend id. Clear resets it to 0, as it does the confirmation id.
        /// </summary>
        public void UpdateLastReferToFriendId(int nLastReferToFriendId)
        {
            string spJaltaLioCloudUpdateInfo = "UPDATE jaltaliocloud SET ReminderServiceLastReferToFriendId = ?ReminderServiceLastReferToFriendId WHERE Id = 1";
            Dictionary<string, object> parameters = new Dictionary<string, object> {
                    {"?ReminderServiceLastReferToFriendId", nLastReferToFriendId}
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        // Advanced functionality for client using Booker
        public void UpdateBookerService(string url)
        {
            // BookerServiceUrl is in Reset's list, and Clear separately sets patients.BookerId to
            // 0.
            string spJaltaLioCloudUpdateInfo = "UPDATE jaltaliocloud SET BookerServiceUrl = ?BookerServiceUrl WHERE Id = 1";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                    {"?BookerServiceUrl", url}
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        // Advanced functionality for client using CPL lab
        public void UpdateCPLLabsService(string url)
        {
            string spJaltaLioCloudUpdateInfo = "UPDATE jaltaliocloud SET CPLLabsServiceUrl = ?CPLLabsServiceUrl WHERE Id = 1";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                    {"?CPLLabsServiceUrl", url}
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        // Advanced functionality for client using LabCorp lab
        public void UpdateLabCorpLabsService(string url)
        {
            string spJaltaLioCloudUpdateInfo = "UPDATE jaltaliocloud SET LabCorpLabsServiceUrl = ?LabCorpLabsServiceUrl WHERE Id = 1";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                    {"?LabCorpLabsServiceUrl", url}
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        // Advanced functionality for client using LabTech lab
        public void UpdateLabTechLabsService(string url)
        {
            string spJaltaLioCloudUpdateInfo = "UPDATE jaltaliocloud SET LabTechLabsServiceUrl = ?LabTechLabsServiceUrl WHERE Id = 1";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                    {"?LabTechLabsServiceUrl", url}
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        // Advanced functionality for client using BioRef lab
        public void UpdateBioRefLabsService(string url)
        {
            // Like the CPL, LabCorp and LabTech updaters above it, this writes one URL column that
            // Reset also copies from the Urls row.
            string spJaltaLioCloudUpdateInfo = "UPDATE jaltaliocloud SET BioRefLabsServiceUrl = ?BioRefLabsServiceUrl WHERE Id = 1";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                    {"?BioRefLabsServiceUrl", url}
            };
            this.Client.Execute(spJaltaLioCloudUpdateInfo, parameters);
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }

        #region Deletion of Multi-Account-Profies
        //*We will pull the URLs from the {practicesPrefix}Urls table to overwrite the JaltaLioCloud URls values.
        public void Reset()
        {
            // Get Urls
            string strGetUrls = "SELECT * FROM {PracticesPrefix}Urls WHERE Urls.Id = 1";
            // The Urls row is the source of every value written below. When it is missing, the
            // method throws before JaltaLioCloud is touched.
            DataRow drUrls = Client.GetDataRow(strGetUrls);
            if (drUrls is null)
                throw new Exception("There is no information on the Jaltalio_Practices.Urls table.");

            // All Url column names
            List<string> strUrlCloumnNames = new List<string>() {
                "PrescribeServiceUrl",
                "PrescribeServiceUrlNewCropDriver",
                "ListsServiceUrl",
                "RampServiceUrl",
                "MyJaltaLioMessageServiceUrl",
                "DirectMessageServiceUrl",
                "MyJaltaLioCdaServiceUrl",
                "MyJaltaLioPatientEducationServiceUrl",
                "RampApplicationUrl",
                "SmsServiceUrl",
                "calendarServiceUrl",
                "ReminderServiceUrl",
                "practicesServiceUrl",
                "labWebUrl",
                "ReminderServiceApplicationUrl",
                "hl7ServiceUrl",
                "PayerServiceUrl",
                "CareCreditServiceUrl",
                "MyJaltaLioMyAppointmentNowServiceUrl",
                "MyJaltaLioMyJaltaLioSyncServiceUrl",
                "MyJaltaLioMyAppointmentNowHubUrl",
                "NewLookNowServiceUrl",
                "BookerServiceUrl",
                "CPLLabsServiceUrl",
                "LabCorpLabsServiceUrl",
                "LabTechLabsServiceUrl",
                "BioRefLabsServiceUrl",
                "CherryServiceUrl",
            };

            // Row 1 is fetched only so its Table's column list can decide which of the 28 listed
            // names get copied. Its values are not used.
            DataRow dr = GetById(1);
            StringBuilder sbRequeryString = new StringBuilder();
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            // Each name that is a column of JaltaLioCloud must also exist in the Urls row, because
            // drUrls[item] looks it up by name and a DataRow throws for an unknown column.
            foreach (var item in strUrlCloumnNames)
            {
                if (dr.Table.Columns.Contains(item))
                {
                    // A separator goes before every entry except the first, so the clause ends
                    // without a comma. For example, if only labWebUrl and BookerServiceUrl exist,
                    // it becomes "JaltaLioCloud.labWebUrl = ?labWebUrl,
                    // JaltaLioCloud.BookerServiceUrl = ?BookerServiceUrl".
                    if(sbRequeryString.Length > 0)
                    {
                        sbRequeryString.Append(", ");
                    }
                    sbRequeryString.Append(string.Format("JaltaLioCloud.{0} = ?{0}", item));
                    // Convert.ToString turns a DBNull URL into an empty string, so a NULL in the
                    // Urls row is written here as empty text, not as NULL.
                    parameters.Add("?" + item, Convert.ToString(drUrls[item]));
                }
            }

            // If none of the listed names is a column of JaltaLioCloud, no statement runs and both
            // caches are left as they were.
            if(sbRequeryString.Length > 0)
            {
                // Only names from the fixed list are spliced into the SQL text. The values are
                // bound as parameters.
                string strLocation = @"
                UPDATE JaltaLioCloud SET 
                    " + sbRequeryString.ToString() + @"
                WHERE JaltaLioCloud.Id = 1
                ";
                Client.Execute(strLocation, parameters);

                // Update App cache
                Client.DataSetCaching.Update("JaltaLioCloud");
                Client.CacheClient?.ClearCache("JaltaLioCloud");
            }
        }

        public void Clear()
        {
            // Sends one batch of statements. The first statement resets counters, license and
            // offline fields on row 1 to zeros, empty strings or a fixed date. Most of the
            // statements after it have no WHERE clause, so they change every row of their table,
            // blanking stored logins and passwords and zeroing remote ids on patients,
            // appointments and other records. No URL column of JaltaLioCloud is touched; Reset
            // handles those.
            string strLocation = @"
                UPDATE JaltaLioCloud SET 
                    JaltaLioCloud.PrescribeServiceEnabled = 0, 
                    JaltaLioCloud.PrescribeServiceFacilityId = 0, 
                    JaltaLioCloud.MyJaltaLioCdaServiceLastAuditLogId = 0, 
                    JaltaLioCloud.ReminderServiceLastConfirmationId = 0, 
                    JaltaLioCloud.ReminderServiceLastReferToFriendId = 0, 
                    JaltaLioCloud.PracticesServiceLicenseKey = '', 
                    JaltaLioCloud.PracticesServiceLicenseOffStartDate = '2000-01-01', 
                    JaltaLioCloud.EnabledOfflineMode = 0, 
                    JaltaLioCloud.DefaultCareCreditAccountId = 0, 
                    JaltaLioCloud.MyJaltaLioMyAppointmentNowLastUploadDate = '2000-01-01'
                WHERE JaltaLioCloud.Id = 1;

                UPDATE apptresources SET SyncToMyApptNow = 0;
                UPDATE clinicalsocialhistory SET MyJaltaLioId = 0;
                UPDATE documenttemplates SET UploadedToMyJaltaLio = 0, LastUploadToMyJaltaLio = '2000-01-01';
                UPDATE globalsettings SET SMTPUserName = '', SMTPPort = 0, SMTPServer = '', SMTPEnableSsl = 0, SMTPPassword = '';
                UPDATE globalsettings SET MyFaxUser = '', MyFaxPassword = '', MyFaxBillingCode = '', MyFaxFrom = '', MyFaxCoverPage = '', MyFaxEnabled = 0;
                UPDATE hl7messageservers SET Username = '', password = '', MyJaltaLioPracticeId = 0, MyJaltaLioLastPatientsDownload = '2000-01-01';
                UPDATE hl7messageservers SET ModernizingMedicinePracticeId = '', ModernizingMedicineMacAddress = '', ModernizingMedicinePassword = '';
                UPDATE Hl7MessageServers SET PracticeInfo = '';
                UPDATE patientappointments SET MyAppointmentNowId = 0;
                UPDATE patients SET MyJaltaLioId = 0;
                UPDATE patients SET BookerId = 0;
                UPDATE users SET topsuserid = '', topspassword = '', topspracticecode = '';
                UPDATE users SET DravaRenUsername = '', DravaRenPassword = '';
                UPDATE users SET ModernizingMedicineUser = '', ModernizingMedicinePassword = '';
                UPDATE users SET RampUserId = '', RampPassword = '';
                UPDATE users SET DirectMessageEmail = '';
                UPDATE users SET SMTPUser = '', SMTPPassword = '';
                UPDATE GlobalSettings SET useawardprocedurepoints =0, useawardproductspoints =0, useawardorpoints =0, useawardanesthesiapoints =0, useawardassistantpoints =0, useawardrecoverypoints =0 WHERE globalsettingsid = 1;
                UPDATE BirthdayEmails SET Disabled = 1 WHERE id = 1;
                UPDATE globalsettings SET EmailFrom = '', EmailDisplayName = 0 WHERE globalsettingsid=1;
                UPDATE GlobalSettings SET DefaultTextReminderActionApptConfirmId = 0, TextNowAutoResponseMessage = '', DefaultFacilityId = 0 where globalsettingsid =1;
                UPDATE hl7messageservers SET ModernizingMedicineServer = '', ModernizingMedicinePort = 0, ModernizingMedicineResponseHL7MessageServerId = 0;
                UPDATE users SET GoogleAddress = '', CalendarName = '';
                ";

            // The whole batch goes through a single Execute call with no parameters, since every
            // value in it is a literal.
            this.Client.Execute(strLocation);
            // Only the JaltaLioCloud caches are refreshed here. The other tables changed by the
            // batch get no cache update in this method.
            this.Client.DataSetCaching.Update("JaltaLioCloud");
            this.Client.CacheClient?.ClearCache("JaltaLioCloud");
        }
        #endregion

        /// <summary>
        /// Returns 0 when row 1 is missing, the same value Clear stores. A NULL in the column would
        /// make Convert.ToInt32 throw, because DBNull cannot be converted to an int.
        /// </summary>
        public int GetLastAuditLogId()
        {
            DataRow dr = this.GetById(1);
            if (dr != null)
                return Convert.ToInt32(dr["MyJaltaLioCdaServiceLastAuditLogId"]);
            return 0;
        }
    }
}
