using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Looks a zip code up in the shared ZipCodes table for a validation list.
    /// </summary>
    public class ZipCodeValidator : DataAccessObject, IZipCodeValidator
    {
        /// <summary>
        /// One row per city and state the zip code belongs to; an unknown zip code gives no rows.
        /// </summary>
        public DataSet GetForListView(string zipCode)
        {
            string strSql = "SELECT ZipCode, City, State FROM {SharedTablesPrefix}ZipCodes WHERE ZipCode = ?ZipCode ORDER BY City, State";
            return Client.GetDataSet(strSql, new Dictionary<string, object> { { "?ZipCode", zipCode } });
        }
    }
}
