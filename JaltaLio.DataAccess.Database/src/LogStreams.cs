/*
 * Stores log group and stream names, with a sequence token, in the LogStreams table, scoped to the
 * logged session through Client.LoggedToken. Reads, updates and deletes by group all filter on the
 * session token, so one session never touches another session's rows. Insert first calls
 * DeleteOld, which purges rows older than one day for all sessions.
 */
namespace JaltaLio.DataAccess.Database
{
    using System.Collections.Generic;
    using System.Data;

    public class LogStreams : DataAccessObject, ILogStreams
    {
        /// <summary>
        /// Returns this session's row for the group; the query filters on both the group and
        /// Client.LoggedToken.
        /// </summary>
        public DataRow GetByGroup(string strLogGroup)
        {
            string strQuery         = "SELECT * FROM {PracticesPrefix}LogStreams WHERE `Group` = ?Group AND SessionToken = ?SessionToken";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?Group", strLogGroup },
                { "?SessionToken", Client.LoggedToken }
            };

            return Client.GetDataRow(strQuery, parameters);
        }

        public void Insert(string strLogGroup, string strStreamName)
        {
            // Purges every session's rows older than a day, so each insert also cleans up the
            // table.
            DeleteOld();

            // Created is set to UTC_TIMESTAMP(), the same clock DeleteOld compares against.
            string strQuery         = "INSERT INTO {PracticesPrefix}LogStreams (`Group`, Stream, SessionToken, Created) VALUES (?Group, ?Stream, ?SessionToken, UTC_TIMESTAMP())";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?Group", strLogGroup },
                { "?Stream", strStreamName },
                { "?SessionToken", Client.LoggedToken }
            };

            Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// Stores the sequence token on the row matching group, stream and session; if no row
        /// matches, nothing changes.
        /// </summary>
        public void Update(string strLogGroup, string strStreamName, string strSequenceToken)
        {
            string strQuery         = "UPDATE {PracticesPrefix}LogStreams SET SequenceToken = ?SequenceToken WHERE `Group` = ?Group AND Stream = ?Stream AND SessionToken = ?SessionToken";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?Group", strLogGroup },
                { "?Stream", strStreamName },
                { "?SessionToken", Client.LoggedToken },
                { "?SequenceToken", strSequenceToken }
            };

            Client.Execute(strQuery, parameters);
        }

        public void DeleteByGroup(string strLogGroup)
        {
            string strQuery = "DELETE FROM {PracticesPrefix}LogStreams WHERE `Group` = ?Group AND SessionToken = ?SessionToken";
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "?Group", strLogGroup },
                { "?SessionToken", Client.LoggedToken }
            };

            Client.Execute(strQuery, parameters);
        }

        /// <summary>
        /// Has no session filter, so it removes stale rows from every session, keeping those
        /// created within the last 24 hours.
        /// </summary>
        public void DeleteOld()
        {
            string strQuery = "DELETE FROM {PracticesPrefix}LogStreams WHERE Created < DATE_ADD(UTC_TIMESTAMP(), INTERVAL -1 DAY)";
            Client.Execute(strQuery);
        }
    }
}
