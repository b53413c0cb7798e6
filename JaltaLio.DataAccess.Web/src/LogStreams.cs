/*
 * Reads and writes log stream records for a log group by sending named arguments to web routes
 * through the inherited Client. Each method builds its own argument dictionary, so the methods
 * share no state and need no set call order. The lookup uses GET and returns a DataRow, while
 * insert, update and delete go through Execute with POST, PUT and DELETE and return nothing.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Log stream records per log group, read and written through the "LogStreams" routes.
    /// </summary>
    public class LogStreams: DataAccessObject, ILogStreams
    {
        public DataRow GetByGroup(string strLogGroup)
        {
            // Argument keys repeat the parameter names, str prefix included, so renaming a key
            // changes what the route receives.
            var args = new Dictionary<string, object>
            {
                { "strLogGroup", strLogGroup }
            };
            return this.Client.GetDataRow("LogStreams/GetByGroup", HttpMethods.GET, args);
        }

        public void Insert(string strLogGroup, string strStreamName)
        {
            var args = new Dictionary<string, object>
            {
                { "strLogGroup", strLogGroup },
                { "strStreamName", strStreamName }
            };
            this.Client.Execute("LogStreams", HttpMethods.POST, args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        public void Update(string strLogGroup, string strStreamName, string strSequenceToken)
        {
            var args = new Dictionary<string, object>
            {
                { "strLogGroup", strLogGroup },
                { "strStreamName", strStreamName },
                { "strSequenceToken", strSequenceToken }
            };
            // Uses the same route as Insert, so only the PUT verb and the added sequence token
            // tell an update apart.
            this.Client.Execute("LogStreams", HttpMethods.PUT, args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }

        public void DeleteByGroup(string strLogGroup)
        {
            var args = new Dictionary<string, object>
            {
                { "strLogGroup", strLogGroup }
            };
            // Sends only the group, with no stream name, on its own DeleteByGroup route rather
            // than the base route.
            this.Client.Execute("LogStreams/DeleteByGroup", HttpMethods.DELETE, args, WebExecuteType.INSERT_OR_UPDATE_OR_DELETE);
        }
    }
}
