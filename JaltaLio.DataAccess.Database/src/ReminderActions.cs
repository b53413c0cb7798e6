/*
 * Manages appointment reminder data in the Reminder schema for the practice tied to the logged-in
 * membership user. CreateToken returns one token per practice and appointment, creating it on
 * first use. The two Get methods read confirmations and refer-to-friend records whose id is above
 * one the caller already holds. The three age-based deletes purge rows for all practices, while
 * DeleteTokenByAppointmentId removes one appointment's tokens within the caller's practice.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Collections.Generic;
using JaltaLio.DataAccess.Database.Common;
using System.Web;
using JaltaLio.Log;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database
{
    public class ReminderActions : DataAccessObject, IReminderActions
    {
        /// <summary>
        /// When a token already exists for this practice and appointment it is returned as is, and
        /// the new appointment details are not stored; otherwise a token row is inserted and its id
        /// returned.
        /// </summary>
        public string CreateToken(int AppointmentId, DateTime AppointmentDate, DateTime AppointmentDateLocal,
            string Provider, string ProviderEmail, string PatientEmail,
            string Facility, string Subject, int Duration)
        {
            int nPracticeId = this.GetPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);

            // Switches the client to writable before the lookup and possible insert; the flag
            // stays false after this method returns.
            Client.ReadOnly = false;

            string TokenId = GetTokenIdByPracticeIdAndAppointmentId(nPracticeId, AppointmentId);

            if (string.IsNullOrEmpty(TokenId))
            {
                // A Guid without hyphens gives a 32-character hex token.
                TokenId = Guid.NewGuid().ToString().Replace("-", "");

                // DateTime.MinValue means no local date was given, so AppointmentDate is stored in
                // its place. Otherwise ToLocalTime keeps a Local-kind value and treats Utc or
                // Unspecified as UTC, shifting it to the server's time zone.
                if (AppointmentDateLocal != DateTime.MinValue)
                {
                    AppointmentDateLocal = AppointmentDateLocal.ToLocalTime();    
                }
                else
                {
                    AppointmentDateLocal = AppointmentDate;
                }

                string strSQL = "INSERT INTO Reminder.Tokens (PracticeId, AppointmentId, AppointmentDate, Provider, ProviderEmail, PatientEmail, Facility, Subject, Duration, TokenId, CreateDate, AppointmentDateLocal) \r\n                VALUES (?PracticeId, ?AppointmentId, ?AppointmentDate, ?Provider, ?ProviderEmail, ?PatientEmail, ?Facility, ?Subject, ?Duration, ?TokenId, NOW(), ?AppointmentDateLocal)";

                var args = new Dictionary<string, object>()
                {
                    { "?PracticeId", nPracticeId },
                    { "?AppointmentId", AppointmentId },
                    { "?AppointmentDate", AppointmentDate },
                    { "?Provider", Provider },
                    { "?ProviderEmail", ProviderEmail },
                    { "?PatientEmail", PatientEmail },
                    { "?Facility", Facility },
                    { "?Subject", Subject },
                    { "?Duration", Duration },
                    { "?TokenId", TokenId },
                    { "?AppointmentDateLocal", AppointmentDateLocal }
                };

                Client.Execute(strSQL, args);
            }

            return TokenId;
        }

        /// <summary>
        /// Get the records where the id is higher than lastConfirmationId
        /// </summary>
        public DataSet GetConfirmations(int lastConfirmationId)
        {
            int nPracticeId = this.GetPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);

            // The join on t.Id = c.TokenId means the returned TokenId is the numeric Tokens row
            // id, not the hex token string. Rows sort by token row id rather than confirmation id,
            // so the highest c.Id is not necessarily in the last row.
            string strSQL = "SELECT c.Id, c.TokenId, t.AppointmentId \r\n                        FROM Reminder.Confirmations AS c \r\n                        INNER JOIN Reminder.Tokens AS t ON(t.Id = c.TokenId) \r\n                        WHERE t.PracticeId = ?PracticeId AND c.Id > ?lastConfirmationId \r\n                        ORDER BY t.Id";

            var args = new Dictionary<string, object>()
            {
                { "?PracticeId", nPracticeId },
                { "?lastConfirmationId", lastConfirmationId }
            };

            return Client.GetDataSet(strSQL, args);
        }

        /// <summary>
        /// Get the records where the id is higher than lastReferToFriendId
        /// </summary>
        public DataSet GetReferToFriends(int lastReferToFriendId)
        {
            int nPracticeId = this.GetPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);

            // Here TokenId is the token string from Tokens, unlike GetConfirmations, and
            // CreateDate is the query time from NOW() rather than a stored value.
            string strSQL = "SELECT r.Id, t.TokenId, t.AppointmentId, r.EmailContent, r.EmailTo, r.FriendName, NOW() AS CreateDate\r\n                        FROM Reminder.ReferToFriends AS r\r\n                        INNER JOIN Reminder.Tokens AS t ON(t.Id = r.TokenId)\r\n                        WHERE t.PracticeId = ?PracticeId AND r.Id > ?lastReferToFriendId\r\n                        ORDER BY t.Id";

            var args = new Dictionary<string, object>()
            {
                { "?PracticeId", nPracticeId },
                { "?lastReferToFriendId", lastReferToFriendId }
            };

            return Client.GetDataSet(strSQL, args);
        }

        /// <summary>
        /// Removes tokens of every practice whose AppointmentDate is more than nDays days back;
        /// DATEDIFF counts whole dates, so with nDays 30 a token 31 days back is removed and one 30
        /// days back is kept. The 1800-second timeout gives large deletes room to finish.
        /// </summary>
        public void DeleteTokensOlderThan(int nDays)
        {
            string strSQL = "DELETE FROM reminder.tokens WHERE DATEDIFF(Now(), AppointmentDate) > ?Days";

            var args = new Dictionary<string, object>()
            {
                { "?Days", nDays }
            };

            Client.Execute(strSQL, args, commandTimeout: 1800);
        }

        /// <summary>
        /// Same day-count rule on each confirmation's own CreateDate, independent of its token's
        /// age.
        /// </summary>
        public void DeleteConfirmationsOlderThan(int nDays)
        {
            string strSQL = "DELETE FROM reminder.confirmations WHERE DATEDIFF(Now(), CreateDate) > ?Days";

            var args = new Dictionary<string, object>()
            {
                { "?Days", nDays }
            };

            Client.Execute(strSQL, args, commandTimeout: 1800);
        }

        /// <summary>
        /// Same rule applied to refer-to-friend rows by their own CreateDate.
        /// </summary>
        public void DeleteReferToFriendsOlderThan(int nDays)
        {
            string strSQL = "DELETE FROM reminder.refertofriends WHERE DATEDIFF(Now(), CreateDate) > ?Days";

            var args = new Dictionary<string, object>()
            {
                { "?Days", nDays }
            };

            Client.Execute(strSQL, args, commandTimeout: 1800);
        }

        /// <summary>
        /// Only practices with disabled = 0 match, so a disabled practice's user name resolves to
        /// no row.
        /// </summary>
        private int GetPracticeIdByMembershipUserName(string membershipUserName)
        {
            string strSQL = "SELECT Id FROM Reminder.Practices WHERE MembershipUserName = ?membershipUserName AND disabled = 0";

            var args = new Dictionary<string, object>()
            {
                { "?membershipUserName", membershipUserName }
            };

            return Client.GetValue<int>(strSQL, args);
        }

        /// <summary>
        /// A null or empty result is what makes CreateToken create a new token.
        /// </summary>
        private string GetTokenIdByPracticeIdAndAppointmentId(int nPracticeId, int nAppointmentId)
        {
            string strSQL =
                "SELECT TokenId FROM Reminder.Tokens WHERE PracticeId = ?practiceId AND AppointmentId = ?appointmentId";

            var args = new Dictionary<string, object>()
            {
                {"?practiceId", nPracticeId},
                {"?appointmentId", nAppointmentId }
            };

            return Client.GetValue<string>(strSQL, args);
        }

        /// <summary>
        /// The practice filter leaves other practices' tokens with the same appointment id
        /// untouched.
        /// </summary>
        public void DeleteTokenByAppointmentId(int nAppointmentId)
        {
            int nPracticeId = this.GetPracticeIdByMembershipUserName(Client.LoggedPracticeMembershipUserName);

            string strSQL = "DELETE FROM Reminder.Tokens WHERE PracticeId = ?practiceId AND AppointmentId = ?appointmentId";

            var args = new Dictionary<string, object>()
            {
                { "?practiceId", nPracticeId },
                { "?appointmentId", nAppointmentId }
            };

            Client.Execute(strSQL, args);
        }
    }
}
