/*
 * Stores one row per user of show/hide flags for appointment views, keyed by the logged-in user's
 * id. Get and Update both call InsertIfNotExists first, so the row is created with starting flags
 * on first use and the UPDATE always has a row to change. Existence is checked with a count query.
 * Every write refreshes the cached dataset by table name.
 */
using JaltaLio.OAuthEmails;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class UserApptViewConfiguration : DataAccessObject, IUserApptViewConfiguration
    {
        public DataSet Get()
        {
            // Makes sure the current user has a row before the cached dataset is read.
            InsertIfNotExists();

            return Client.GetDataSetByName("UserApptViewConfiguration");
        }

        public void InsertIfNotExists()
        {
            // exists() checks the logged-in user and insert receives the same id, so a later call
            // finds the row and does nothing.
            if (!exists())
                insert(Client.LoggedUserId);
        }

        /// <summary>
        /// Overwrites all fourteen flags at once, so callers must pass every flag, not only the
        /// ones that changed.
        /// </summary>
        public void Update(
          bool bShowPatientName, bool bShowApptType, bool bShowFacility, bool bShowProvider, bool bShowReason, bool bShowComments, bool bShowConfirmed, bool bShowConfirmedReason, bool bShowConfirmedDate,
          bool bShowOfficeApptType, bool bShowOfficeFacility, bool bShowOfficeReason, bool bShowOfficeComments, bool bShowNickname)
        {
            // Without this step, an UPDATE for a user with no row would match nothing and the new
            // flags would not be stored.
            InsertIfNotExists();

            string sql = @"UPDATE userapptviewconfiguration SET
                              showPatientName = ?showPatientName,
                              showApptType = ?showApptType,
                              showFacility = ?showFacility,
                              showProvider = ?showProvider,
                              showReason = ?showReason,
                              showComments = ?showComments,
                              showConfirmed = ?showConfirmed,
                              showConfirmedReason = ?showConfirmedReason,
                              showConfirmedDate = ?showConfirmedDate,
                              showOfficeApptType = ?showOfficeApptType,
                              showOfficeFacility = ?showOfficeFacility,
                              showOfficeReason = ?showOfficeReason,
                              showOfficeComments = ?showOfficeComments,
                              showNickname = ?showNickname
                            WHERE UserId = ?userId";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?showPatientName", bShowPatientName);
            parameters.Add("?showApptType", bShowApptType);
            parameters.Add("?showFacility", bShowFacility);
            parameters.Add("?showProvider", bShowProvider);
            parameters.Add("?showReason", bShowReason);
            parameters.Add("?showComments", bShowComments);
            parameters.Add("?showConfirmed", bShowConfirmed);
            parameters.Add("?showConfirmedReason", bShowConfirmedReason);
            parameters.Add("?showConfirmedDate", bShowConfirmedDate);
            parameters.Add("?showOfficeApptType", bShowOfficeApptType);
            parameters.Add("?showOfficeFacility", bShowOfficeFacility);
            parameters.Add("?showOfficeReason", bShowOfficeReason);
            parameters.Add("?showOfficeComments", bShowOfficeComments);
            parameters.Add("?showNickname", bShowNickname);
            parameters.Add("?UserId", Client.LoggedUserId);

            Client.Execute(sql, parameters);

            Client.DataSetCaching.Update("UserApptViewConfiguration");
            Client.CacheClient?.ClearCache("UserApptViewConfiguration");
        }

        /// <summary>
        /// Creates the row for any given user id with seven display flags set to true; the other
        /// flag columns are not set by this statement. Returns whatever Execute returns.
        /// </summary>
        public int insert(int nUserId)
        {
            string sql = "INSERT INTO userapptviewconfiguration (UserId,showpatientname,showfacility,showreason,showcomments,showOfficeReason,showOfficeFacility,showOfficeComments) VALUES (?userid,true,true,true,true,true,true,true)";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?userid", nUserId);

            int result = Client.Execute(sql, parameters);

            Client.DataSetCaching.Update("UserApptViewConfiguration");
            Client.CacheClient?.ClearCache("UserApptViewConfiguration");

            return result;
        }

        private bool exists()
        {
            string sql = "SELECT count(*) FROM userapptviewconfiguration WHERE UserId=?userId";
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add("?userId", Client.LoggedUserId);

            // A count above zero means the row exists; zero means InsertIfNotExists will create
            // one.
            return Client.GetValue<int>(sql, parameters) > 0;
        }
    }
}
