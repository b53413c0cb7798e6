using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Web version of CareCreditLog
    /// </summary>
    public class CareCreditLog : DataAccessObject, ICareCreditLog
    {
        /// <summary>
        /// Implementation of <see cref="ICareCreditLog.GetForUltraGrid(DateTime, DateTime)"/> in web context
        /// </summary>
        /// <param name="dtStartDate">Start Date</param>
        /// <param name="dtEndDate">End Date</param>
        /// <returns>A DataTable of care credit log rows</returns>
        public DataTable GetForUltraGrid(DateTime dtStartDate, DateTime dtEndDate)
        {
            // Both dates are sent as they are with a GET request. Any handling of the range is
            // left to the service.
            var requestDictionary = new Dictionary<string, object>
            {
                { "dtStartDate", dtStartDate }, { "dtEndDate", dtEndDate }
            };
            // Returns a DataTable, not a DataSet.
            return Client.GetDataTable(WebUrl.Action("GetForUltraGrid"), HttpMethods.GET, requestDictionary);
        }
    }
}
