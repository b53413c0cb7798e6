/*
 * Declares a cached data-access contract for one settings record. Insert returns an int. The many
 * Update methods each write one setting or a small group of settings. Most of them take a service
 * or application URL. Others take credentials, license data, a facility id, an account id,
 * last-processed ids and last-upload dates. The caller needs no particular order of calls, because
 * each setter has its own parameters.
 */
using System;

namespace JaltaLio.DataAccess
{
    public partial interface IJaltaLioCloud : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert();

        /// <summary>
        /// Writes the credentials and the offline-mode flag in one call. UpdateUserNameAndPassword
        /// below writes the credentials without touching the flag.
        /// </summary>
        void Update(string username, string password, bool enabledofflinemode);
        void UpdateUserNameAndPassword(string username, string password);
        /// <summary>
        /// This is the one service setter that also takes a facility id besides the URL.
        /// </summary>
        void UpdatePrescribeService(string newCropDriverUrl, int facilityId);
        void UpdateMyCdaService(string url);
        void UpdateDirectMessageService(string url);
        void UpdatePatientEducationService(string url);
        void UpdateRAMPApplicationUrl(string url);
        void UpdateReminderService(string applicationUrl);
        void UpdateLabWeb(string url);
        void UpdateMyAppointmentNowService(string url);
        void UpdateMyAppointmentNowHubUrl(string url);
        void UpdateMyJaltaLioSyncService(string url);
        /// <summary>
        /// UpdateLastAuditLogId, UpdateLastConfirmationId and UpdateLastReferToFriendId each take
        /// an int. UpdateMyJaltaLioMyAppointmentNowLastUploadDate takes a DateTime.
        /// </summary>
        void UpdateLastAuditLogId(int nLastAuditLogId);
        void UpdateLicenseInformation(string licenseKey);
        void UpdateLicenseOffStartDate(DateTime startDate);
        void UpdateDefaultCareCreditAccountId(int careCreditAccountId);

        void UpdateNewLookNowServiceUrl(string strUrl);

        void UpdateMyJaltaLioMyAppointmentNowLastUploadDate(DateTime dtLastUpdatedDate);

        void UpdateLastConfirmationId(int nLastConfirmationId);

        void UpdateLastReferToFriendId(int nLastReferToFriendId);

        void UpdateBookerService(string url);

        /// <summary>
        /// Each lab service has its own setter, and each one takes only a URL string.
        /// </summary>
        void UpdateCPLLabsService(string url);
        void UpdateLabCorpLabsService(string url);
        void UpdateLabTechLabsService(string url);
        void UpdateBioRefLabsService(string url);
    }
}
