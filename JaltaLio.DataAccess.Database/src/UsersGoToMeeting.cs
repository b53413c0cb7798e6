/*
 * Stores, per practice and user, a record in UsersGoToMeeting holding an invitation key, an access
 * token with its expiry, and a GoToMeetingUserStatus. UpdateKey writes Invited and UpdateToken
 * writes Enrolled. DisableByGroup moves a practice's Invited and Enrolled rows to
 * DisabledPractice, and EnableByGroup moves them back. Most methods scope to
 * Client.LoggedPracticeId, while GetByKey, GetByUserIdAndPracticeId, UpdateToken,
 * GetByTokenExpirationDate and the group methods match by key, by explicit practice id, by expiry
 * or by membership user name. The group methods call GoToMeetingInterface to remove or add
 * licenses before changing any status.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class UsersGoToMeeting : DataAccessObject, IUsersGoToMeeting
    {
        /// <summary>
        /// Counts the logged practice's users in every status, disabled ones included.
        /// </summary>
        public int GetCountByPractice()
        {
            string strQuery = "SELECT COUNT(*) FROM {PracticesPrefix}UsersGoToMeeting WHERE PracticeId = ?PracticeId";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?PracticeId"] = Client.LoggedPracticeId;

            return Client.GetValue<int>(strQuery, dictParameters);
        }

        public DataRow GetByKey(string strKey)
        {
            // The key is matched across all practices, with no PracticeId filter; KEY is a
            // reserved word in MySQL, hence the backticks.
            string strQuery = "SELECT * FROM {PracticesPrefix}UsersGoToMeeting WHERE `Key` = ?Key";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?Key"] = strKey;

            return Client.GetDataRow(strQuery, dictParameters);
        }

        public DataRow GetByUserId(int nUserId)
        {
            string strQuery = "SELECT * FROM {PracticesPrefix}UsersGoToMeeting WHERE PracticeId = ?PracticeId AND UserId = ?UserId";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?PracticeId"] = Client.LoggedPracticeId;
            dictParameters["?UserId"] = nUserId;

            return Client.GetDataRow(strQuery, dictParameters);
        }

        public DataRow GetByUserIdAndPracticeId(int nUserId, int nPracticeId)
        {
            string strQuery = "SELECT * FROM {PracticesPrefix}UsersGoToMeeting WHERE PracticeId = ?PracticeId AND UserId = ?UserId";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?PracticeId"] = nPracticeId;
            dictParameters["?UserId"] = nUserId;

            return Client.GetDataRow(strQuery, dictParameters);
        }

        /// <summary>
        /// Returns an empty string when the logged practice has no row for the user, so a missing
        /// row and an empty key look the same to callers.
        /// </summary>
        public string GetKeyByUserId(int nUserId)
        {
            string strKey = "";

            DataRow drUserGoToMeeting = GetByUserId(nUserId);

            if (drUserGoToMeeting != null)
            {
                strKey = Convert.ToString(drUserGoToMeeting["Key"]);
            }

            return strKey;
        }

        public void UpdateKey(int nUserId, string strKey)
        {
            // REPLACE INTO deletes any row that clashes on a primary or unique key before
            // inserting. Re-inviting therefore resets Status to Invited, and columns not listed
            // here, such as Token and TokenExpirationDate, return to their defaults.
            string strQuery = "REPLACE INTO {PracticesPrefix}UsersGoToMeeting (PracticeId, UserId, `Key`, `Status`) VALUES (?PracticeId, ?UserId, ?Key, ?Status)";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?PracticeId"] = Client.LoggedPracticeId;
            dictParameters["?UserId"] = nUserId;
            dictParameters["?Key"] = strKey;
            dictParameters["?Status"] = (int)GoToMeetingUserStatus.Invited;

            Client.Execute(strQuery, dictParameters);
        }

        /// <summary>
        /// Takes the practice id as an argument rather than from Client.LoggedPracticeId, and
        /// saving a token marks the user Enrolled.
        /// </summary>
        public void UpdateToken(int nPracticeId, int nUserId, string strToken, DateTime dtTokenExpirationDate)
        {
            string strQuery = "UPDATE {PracticesPrefix}UsersGoToMeeting SET Token = ?Token, TokenExpirationDate = ?TokenExpirationDate, `Status` = ?Status WHERE PracticeId = ?PracticeId AND UserId = ?UserId";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?Token"] = strToken;
            dictParameters["?TokenExpirationDate"] = dtTokenExpirationDate;
            dictParameters["?Status"] = (int)GoToMeetingUserStatus.Enrolled;
            dictParameters["?PracticeId"] = nPracticeId;
            dictParameters["?UserId"] = nUserId;

            Client.Execute(strQuery, dictParameters);
        }

        public void UpdateStatus(int nUserId, GoToMeetingUserStatus status)
        {
            string strQuery = "UPDATE {PracticesPrefix}UsersGoToMeeting SET `Status` = ?Status WHERE PracticeId = ?PracticeId AND UserId = ?UserId";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?Status"] = (int)status;
            dictParameters["?PracticeId"] = Client.LoggedPracticeId;
            dictParameters["?UserId"] = nUserId;

            Client.Execute(strQuery, dictParameters);
        }

        /// <summary>
        /// Looks up the practice by membership user name and requires a non-empty practice-level
        /// GoToMeetingKey; when no row matches, nothing changes remotely or in the table.
        /// </summary>
        public void DisableByGroup(string strPracticeMembershipUserName)
        {
            string strQuery = @"SELECT Practices.PracticeId, PracticeThirdParties.GoToMeetingKey
                        FROM {PracticesPrefix}Practices 
                        INNER JOIN {PracticesPrefix}PracticeThirdParties ON Practices.PracticeId = PracticeThirdParties.PracticeId
                        WHERE Practices.MembershipUserName = ?MembershipUserName AND
                              PracticeThirdParties.GoToMeetingKey != ''";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?MembershipUserName"] = strPracticeMembershipUserName;

            DataRow drGoToMeeting = Client.GetDataRow(strQuery, dictParameters);

            if (drGoToMeeting != null)
            {
                int nPracticeId = Convert.ToInt32(drGoToMeeting["PracticeId"]);
                string strGoToMeetingKey = Convert.ToString(drGoToMeeting["GoToMeetingKey"]);

                GoToMeetingInterface goToMeetingInterface = new GoToMeetingInterface(Client);
                // The practice's licenses are removed by group key first. Then the practice's
                // Invited and Enrolled users become DisabledPractice while users in other statuses
                // keep theirs, so EnableByGroup later restores only the users disabled here.
                goToMeetingInterface.RemoveLicenseByGroup(strGoToMeetingKey);

                strQuery = "UPDATE {PracticesPrefix}UsersGoToMeeting SET `Status` = ?StatusDisabledPractice WHERE PracticeId = ?PracticeId AND `Status` IN (?StatusInvited,?StatusEnrolled)";

                dictParameters = new Dictionary<string, object>();
                dictParameters["?PracticeId"] = nPracticeId;
                dictParameters["?StatusDisabledPractice"] = GoToMeetingUserStatus.DisabledPractice;
                dictParameters["?StatusInvited"] = GoToMeetingUserStatus.Invited;
                dictParameters["?StatusEnrolled"] = GoToMeetingUserStatus.Enrolled;

                Client.Execute(strQuery, dictParameters);
            }
        }

        /// <summary>
        /// Selects the practice's users now in DisabledPractice; when there are none, it returns
        /// without calling the interface or updating.
        /// </summary>
        public void EnableByGroup(string strPracticeMembershipUserName)
        {
            string strQuery = @"SELECT Practices.PracticeId, UsersGoToMeeting.Key
                        FROM {PracticesPrefix}Practices
                        INNER JOIN {PracticesPrefix}UsersGoToMeeting ON Practices.PracticeId = UsersGoToMeeting.PracticeId
                        WHERE Practices.MembershipUserName = ?MembershipUserName AND
                              UsersGoToMeeting.`Status` = ?StatusDisabledPractice";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?MembershipUserName"] = strPracticeMembershipUserName;
            dictParameters["?StatusDisabledPractice"] = GoToMeetingUserStatus.DisabledPractice;

            DataTable dtUsers = Client.GetDataTable(strQuery, dictParameters);

            if (dtUsers != null && dtUsers.Rows.Count > 0)
            {
                GoToMeetingInterface goToMeetingInterface = new GoToMeetingInterface(Client);
                
                foreach (DataRow dr in dtUsers.Rows)
                {
                    string strKey = Convert.ToString(dr["Key"]);

                    // Users without a stored key get no license call but are still restored by the
                    // status update below.
                    if (!String.IsNullOrEmpty(strKey))
                    {
                        goToMeetingInterface.AddLicenseByUser(strKey);
                    }
                }

                // Every row comes from one membership user name, and the practice id for the
                // update is read from the first row.
                int nPracticeId = Convert.ToInt32(dtUsers.Rows[0]["PracticeId"]);

                // Each restored user returns to Enrolled if it holds a non-empty token and to
                // Invited otherwise, which reverses the disable step.
                strQuery = "UPDATE {PracticesPrefix}UsersGoToMeeting SET `Status` = IF(Token != '', ?StatusEnrolled,  ?StatusInvited) WHERE PracticeId = ?PracticeId AND `Status` = ?StatusDisabledPractice";

                dictParameters = new Dictionary<string, object>();
                dictParameters["?PracticeId"] = nPracticeId;
                dictParameters["?StatusInvited"] = GoToMeetingUserStatus.Invited;
                dictParameters["?StatusEnrolled"] = GoToMeetingUserStatus.Enrolled;
                dictParameters["?StatusDisabledPractice"] = GoToMeetingUserStatus.DisabledPractice;

                Client.Execute(strQuery, dictParameters);
            }
        }

        public DataTable GetByTokenExpirationDate(int nDays)
        {
            // Finds Enrolled users with a token whose expiry is at or before now plus nDays, which
            // includes tokens already expired. For example, nDays = 7 returns every token expiring
            // within the next week or earlier. The results are not filtered by practice.
            string strQuery = "SELECT * FROM {PracticesPrefix}UsersGoToMeeting WHERE tokenexpirationdate <= DATE_ADD(NOW(), INTERVAL ?nDays DAY) AND Token != '' AND `Status` = ?StatusEnrolled";

            Dictionary<string, object> dictParameters = new Dictionary<string, object>();
            dictParameters["?nDays"] = nDays;
            dictParameters["?StatusEnrolled"] = GoToMeetingUserStatus.Enrolled;

            return Client.GetDataTable(strQuery, dictParameters);
        }
    }
}
