/*
 * Reads and writes user report settings through Client. Insert posts one setting for a report name
 * and object, and the update sends an object type, id and value by PUT, both on the UserReports
 * route. Each write then clears the UserReports name when a cache client is set.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;



namespace JaltaLio.DataAccess.Web
{
    public class UserReports : DataAccessObject, IUserReports
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("UserReports");
        }

        public int Insert(int nReportType, string strReportName, int nObjectId, int nObjectType, bool bValue)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("nReportType", nReportType);
            args.Add("strReportName", strReportName);
            args.Add("nObjectId", nObjectId);
            args.Add("nObjectType", nObjectType);
            args.Add("bValue", bValue);
            // Held until the clear has run, then returned.
            var _result = this.Client.Execute<int>("UserReports", "POST", args);

            this.Client.CacheClient?.ClearCache("UserReports");

            return _result;
        }

        /// <summary>
        /// Sends no report name or type, only the object type, object id and value. The value is an
        /// int here, though Insert takes a bool.
        /// </summary>
        public void UpdateAllUserReportValuesByObjectId(int nObjectType, int nObjectId, int nObjectValue)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("nObjectType", nObjectType);
            args.Add("nObjectId", nObjectId);
            args.Add("nObjectValue", nObjectValue);
            this.Client.Execute("UserReports", "PUT", args);

            this.Client.CacheClient?.ClearCache("UserReports");
        }
    }
}
