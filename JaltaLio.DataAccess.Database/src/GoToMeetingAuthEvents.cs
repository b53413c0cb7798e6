/*
 * Records attempts to authorize an external meeting account in a shared auth-events table, whose
 * name carries the {SharedTablesPrefix} token in every query. Insert starts an attempt with a code
 * and a creation time. UpdateSuccess or UpdateError then closes that attempt by id, storing tokens
 * or an error message. GetLastAuth reads the newest completed attempt, and Delete purges old
 * processed rows.
 */
using JaltaLio.DataAccess;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class GoToMeetingAuthEvents : DataAccessObject, IGoToMeetingAuthEvents
    {
        /// <summary>
        /// Only rows with Completed = 1 qualify, and ordering by Id descending puts the most recent
        /// success first. UpdateError does not set Completed, so a failed attempt is never returned
        /// here.
        /// </summary>
        public DataRow GetLastAuth()
        {
            string query = "SELECT * FROM {SharedTablesPrefix}GoToMeetingAuthEvents WHERE Completed = 1 ORDER BY Id DESC;";

            return Client.GetDataRow(query);
        }

        public int Insert(string code)
        {
            string query = "INSERT INTO {SharedTablesPrefix}GoToMeetingAuthEvents (CreatedDate, Code) VALUES (NOW(), ?code)";
            Dictionary<string, object> dic = new Dictionary<string, object>()
            {
                { "?code", code }
            };

            return Client.Execute(query, dic);
        }

        /// <summary>
        /// Sets Completed and CompletedDate together with the tokens and account details, which is
        /// what makes the row visible to GetLastAuth.
        /// </summary>
        public void UpdateSuccess(int id, string accessToken, string refreshToken, Int32 expiresIn, string accountKey, string email, string organizerKey)
        {
            string query = "UPDATE {SharedTablesPrefix}GoToMeetingAuthEvents SET Completed = 1, CompletedDate = NOW(), AccessToken = ?accessToken, RefreshToken = ?refreshToken, ExpiresIn = ?expiresIn, AccountKey = ?accountKey, Email = ?email, OrganizerKey = ?organizerKey WHERE Id = ?id";
            Dictionary<string, object> dic = new Dictionary<string, object>()
            {
                { "?accessToken", accessToken },
                { "?refreshToken", refreshToken },
                { "?expiresIn", expiresIn },
                { "?accountKey", accountKey },
                { "?email", email },
                { "?organizerKey", organizerKey },
                { "?id", id }
            };

            Client.Execute(query, dic);
        }

        public void UpdateError(int id, string errorMessage)
        {
            string query = "UPDATE {SharedTablesPrefix}GoToMeetingAuthEvents SET Error = 1, ErrorDate = NOW(), ErrorMessage = ?errorMessage  WHERE Id = ?id";
            Dictionary<string, object> dic = new Dictionary<string, object>()
            {
                { "?errorMessage", errorMessage },
                { "?id", id }
            };

            Client.Execute(query, dic);
        }

        /// <summary>
        /// Removes rows flagged Processed that were created more than 15 days ago. For example, a
        /// processed row created 16 days back is deleted, while one from 14 days back is kept.
        /// </summary>
        public void Delete()
        {
            string query = "DELETE FROM {SharedTablesPrefix}GoToMeetingAuthEvents WHERE Processed = 1 AND CreatedDate < DATE_ADD(NOW(), INTERVAL -15 DAY)";           

            Client.Execute(query);
        }
    }
}
