/*
 * Reads and conditionally rewrites the cloud service settings, which are kept as one cached row.
 * Every method starts from GetById, which finds the row in the table returned by
 * obj.GetCacheDataTable. The getters turn a missing row into 0 or an empty string. Each update
 * method reads one or more fields, compares them with its arguments, and only then calls the
 * matching write method on obj. The comparison always uses the cached copy. A missing row never
 * throws, but a DBNull in a numeric or boolean field makes Convert throw.
 */
using JaltaLio.DataAccess;
using System;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    /// Extension methods for the single row of cloud service settings. Each UpdateXIfNeeded writes
    /// only when the cached value differs. If there is no settings row, it does nothing.
    /// </summary>
    public static class JaltaLioCloud
    {
        /// <summary>
        /// Id defaults to 1, the single settings row. Needs a primary key on the table.
        /// </summary>
        public static DataRow GetById(this IJaltaLioCloud obj, int id = 1)
        {
            DataTable table = obj.GetCacheDataTable();

            // A missing table and an empty one both return null before Find is tried, so callers
            // get the same result as for an id with no row.
            if ((table != null) && (table.Rows.Count > 0))
            {
                // Find matches on the primary key value. An id with no matching row gives null,
                // and every method below treats that as having no settings.
                return table.Rows.Find(id);
            }

            return null;
        }

        /// <summary>
        /// Returns 0 when there is no settings row.
        /// </summary>
        public static int GetLastAuditLogId(this IJaltaLioCloud obj)
        {
            DataRow Row = obj.GetById();

            if (Row != null)
            {
                // A DBNull in this column makes Convert.ToInt32 throw instead of returning 0, so
                // the 0 fallback covers only a missing row.
                return Convert.ToInt32(Row["MyJaltaLioCdaServiceLastAuditLogId"]);
            }

            return 0;
        }

        public static int GetDefaultCareCreditAccountId(this IJaltaLioCloud obj)
        {
            DataRow Row = obj.GetById();

            if (Row != null)
            {
                // As with the audit log id, 0 is the fallback only when the row is missing, not
                // when this field is null.
                return Convert.ToInt32(Row["DefaultCareCreditAccountId"]);
            }

            return 0;
        }

        /// <summary>
        /// Returns an empty string when there is no settings row.
        /// </summary>
        public static string GetMembershipUserName(this IJaltaLioCloud obj)
        {
            DataRow Row = obj.GetById();

            if (Row != null)
            {
                // ToString on a DBNull field gives an empty string, so a null user name looks the
                // same to callers as a missing row.
                return Row["MembershipUserName"].ToString();
            }

            return "";
        }

        /// <summary>
        /// Any one of the three fields differing rewrites all three together.
        /// </summary>
        public static void UpdateIfNeeded(this IJaltaLioCloud obj, string username, string password, bool enabledofflinemode)
        {
            DataRow row = obj.GetById();

            if (row != null)
            {
                // Strings compare ordinally and case-sensitively, so changing only the letter case
                // of the user name still causes a write. A DBNull user name or password converts
                // to an empty string, so passing "" for it counts as unchanged. A DBNull offline
                // flag makes Convert.ToBoolean throw.
                if (
                        (Convert.ToString(row["MembershipUserName"]) != username) ||
                        (Convert.ToString(row["MembershipPassword"]) != password) ||
                        (Convert.ToBoolean(row["EnabledOfflineMode"]) != enabledofflinemode)
                   )
                {
                    // This one call writes all three values, even when only one of them differed.
                    obj.Update(username, password, enabledofflinemode);
                }
            }
        }

        public static void UpdateUserNameAndPasswordIfNeeded(this IJaltaLioCloud obj, string username, string password)
        {
            DataRow row = obj.GetById();

            if (row != null)
            {
                // Same rule as UpdateIfNeeded, but the offline flag is neither read nor written.
                if (
                        (Convert.ToString(row["MembershipUserName"]) != username) ||
                        (Convert.ToString(row["MembershipPassword"]) != password)
                   )
                {
                    obj.UpdateUserNameAndPassword(username, password);
                }
            }
        }

        public static void UpdatePrescribeServiceIfNeeded(this IJaltaLioCloud obj, string newCropDriverUrl, int facilityId)
        {
            DataRow row = obj.GetById();

            if (row != null)
            {
                // Example: a stored facility id of 12, an unchanged URL and facilityId 12 skip the
                // write. Passing 13 writes both the URL and the id.
                if (
                        (Convert.ToString(row["PrescribeServiceUrlNewCropDriver"]) != newCropDriverUrl) ||
                        (Convert.ToInt32(row["PrescribeServiceFacilityId"]) != facilityId)
                   )
                {
                    obj.UpdatePrescribeService(newCropDriverUrl, facilityId);
                }
            }
        }

        public static void UpdateMyCdaServiceIfNeeded(this IJaltaLioCloud obj, string url)
        {
            DataRow row = obj.GetById();

            if (row != null)
            {
                // Convert.ToString maps a DBNull URL to an empty string, so passing an empty url
                // against a null column makes no write, and any other value does.
                if (Convert.ToString(row["MyJaltaLioCdaServiceUrl"]) != url)
                {
                    obj.UpdateMyCdaService(url);
                }
            }
        }

        public static void UpdateDirectMessageServiceIfNeeded(this IJaltaLioCloud obj, string url)
        {
            DataRow row = obj.GetById();

            if (row != null)
            {
                if (Convert.ToString(row["DirectMessageServiceUrl"]) != url)
                {
                    obj.UpdateDirectMessageService(url);
                }
            }
        }

        public static void UpdatePatientEducationServiceIfNeeded(this IJaltaLioCloud obj, string url)
        {
            DataRow row = obj.GetById();

            if (row != null)
            {
                if (Convert.ToString(row["MyJaltaLioPatientEducationServiceUrl"]) != url)
                {
                    obj.UpdatePatientEducationService(url);
                }
            }
        }

        public static void UpdateRAMPApplicationUrlIfNeeded(this IJaltaLioCloud obj, string url)
        {
            DataRow row = obj.GetById();

            if (row != null)
            {
                // Like the other URL checks, this comparison is exact, so adding or removing a
                // trailing slash counts as a change.
                if (Convert.ToString(row["RampApplicationUrl"]) != url)
                {
                    obj.UpdateRAMPApplicationUrl(url);
                }
            }
        }

        public static void UpdateReminderServiceIfNeeded(this IJaltaLioCloud obj, string applicationUrl)
        {
            DataRow row = obj.GetById();

            if (row != null)
            {
                if (Convert.ToString(row["ReminderServiceApplicationUrl"]) != applicationUrl)
                {
                    obj.UpdateReminderService(applicationUrl);
                }
            }
        }

        public static void UpdateLabWebIfNeeded(this IJaltaLioCloud obj, string url)
        {
            DataRow row = obj.GetById();

            if (row != null)
            {
                if (Convert.ToString(row["labWebUrl"]) != url)
                {
                    obj.UpdateLabWeb(url);
                }
            }
        }

        public static void UpdateMyAppointmentNowServiceIfNeeded(this IJaltaLioCloud obj, string url)
        {
            DataRow row = obj.GetById();

            if (row != null)
            {
                if (Convert.ToString(row["MyJaltaLioMyAppointmentNowServiceUrl"]) != url)
                {
                    obj.UpdateMyAppointmentNowService(url);
                }
            }
        }

        public static void UpdateMyAppointmentNowHubUrlIfNeeded(this IJaltaLioCloud obj, string url)
        {
            DataRow row = obj.GetById();

            if (row != null)
            {
                if (Convert.ToString(row["MyJaltaLioMyAppointmentNowHubUrl"]) != url)
                {
                    obj.UpdateMyAppointmentNowHubUrl(url);
                }
            }
        }

        public static void UpdateMyJaltaLioSyncServiceIfNeeded(this IJaltaLioCloud obj, string url)
        {
            DataRow row = obj.GetById();

            if (row != null)
            {
                if (Convert.ToString(row["MyJaltaLioMyJaltaLioSyncServiceUrl"]) != url)
                {
                    obj.UpdateMyJaltaLioSyncService(url);
                }
            }
        }

        /// <summary>
        /// Skipping unchanged ids avoids a write each time the audit log position is polled.
        /// </summary>
        public static void UpdateLastAuditLogIdIfNeeded(this IJaltaLioCloud obj, int nLastAuditLogId)
        {
            DataRow row = obj.GetById();

            if (row != null)
            {
                // Example: a cached id of 500 with nLastAuditLogId 500 skips the write, and 501
                // writes. A lower id also differs and is written, so the stored position can move
                // backwards.
                if (Convert.ToInt32(row["MyJaltaLioCdaServiceLastAuditLogId"]) != nLastAuditLogId)
                {
                    obj.UpdateLastAuditLogId(nLastAuditLogId);
                }
            }
        }

        public static void UpdateLicenseInformationIfNeeded(this IJaltaLioCloud obj, string licenseKey)
        {
            DataRow row = obj.GetById();

            if (row != null)
            {
                // The key is compared exactly as given, with no trimming, so leading or trailing
                // spaces make it differ.
                if (Convert.ToString(row["PracticesServiceLicenseKey"]) != licenseKey)
                {
                    obj.UpdateLicenseInformation(licenseKey);
                }
            }
        }

        /// <summary>
        /// A null stored date always counts as changed. Otherwise the date is compared exactly,
        /// including the time part.
        /// </summary>
        public static void UpdateLicenseOffStartDateIfNeeded(this IJaltaLioCloud obj, DateTime startDate)
        {
            DataRow row = obj.GetById();

            if (row != null)
            {
                // The flag starts true, so a DBNull column and a differing date both lead to a
                // write. Only an exact match clears it.
                bool blnUpdate = true;

                // The DBNull test runs first and && short-circuits, so Convert.ToDateTime never
                // sees DBNull. DateTime equality compares ticks only, so equal ticks with a
                // different Kind count as equal. The same day at midnight and at 09:00 do not.
                if ((row["PracticesServiceLicenseOffStartDate"] != DBNull.Value) && (Convert.ToDateTime(row["PracticesServiceLicenseOffStartDate"]) == startDate))
                {
                    blnUpdate = false;
                }

                if (blnUpdate)
                {
                    obj.UpdateLicenseOffStartDate(startDate);
                }
            }
        }

        public static void UpdateDefaultCareCreditAccountIdIfNeeded(this IJaltaLioCloud obj, int careCreditAccountId)
        {
            DataRow row = obj.GetById();

            if (row != null)
            {
                // If the stored id is 0, passing 0 makes no write. A DBNull here throws before any
                // comparison.
                if (Convert.ToInt32(row["DefaultCareCreditAccountId"]) != careCreditAccountId)
                {
                    obj.UpdateDefaultCareCreditAccountId(careCreditAccountId);
                }
            }
        }

        public static void UpdateNewLookNowServiceUrlIfNeeded(this IJaltaLioCloud obj, string strUrl)
        {
            DataRow row = obj.GetById();

            if (row != null)
            {
                if (Convert.ToString(row["NewLookNowServiceUrl"]) != strUrl)
                {
                    obj.UpdateNewLookNowServiceUrl(strUrl);
                }
            }
        }

        public static void UpdateBookerServiceIfNeeded(this IJaltaLioCloud obj, string url)
        {
            DataRow row = obj.GetById();

            if (row != null)
            {
                if (Convert.ToString(row["BookerServiceUrl"]) != url)
                {
                    obj.UpdateBookerService(url);
                }
            }
        }

        public static void UpdateCPLLabsServiceIfNeeded(this IJaltaLioCloud obj, string url)
        {
            DataRow row = obj.GetById();

            if (row != null)
            {
                if (Convert.ToString(row["CPLLabsServiceUrl"]) != url)
                {
                    obj.UpdateCPLLabsService(url);
                }
            }
        }

        public static void UpdateLabCorpLabsServiceIfNeeded(this IJaltaLioCloud obj, string url)
        {
            DataRow row = obj.GetById();

            if (row != null)
            {
                if (Convert.ToString(row["LabCorpLabsServiceUrl"]) != url)
                {
                    obj.UpdateLabCorpLabsService(url);
                }
            }
        }

        public static void UpdateLabTechLabsServiceIfNeeded(this IJaltaLioCloud obj, string url)
        {
            DataRow row = obj.GetById();

            if (row != null)
            {
                if (Convert.ToString(row["LabTechLabsServiceUrl"]) != url)
                {
                    obj.UpdateLabTechLabsService(url);
                }
            }
        }

        public static void UpdatBioRefLabsServiceIfNeeded(this IJaltaLioCloud obj, string url)
        {
            DataRow row = obj.GetById();

            if (row != null)
            {
                // Like the other single-URL methods, this writes only the BioRef lab URL and
                // leaves every other field alone.
                if (Convert.ToString(row["BioRefLabsServiceUrl"]) != url)
                {
                    obj.UpdateBioRefLabsService(url);
                }
            }
        }
    }
}
