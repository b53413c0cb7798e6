/*
 * Returns every enabled cached incoming lab result structure row as a DataTable, dropping rows
 * whose Disabled flag is set.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class IncomingLabResultsStructure
    {
        public static DataTable GetAll(this IIncomingLabResultsStructure obj)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => !Convert.ToBoolean(row["Disabled"])).ToDataTable();
        }
    }
}
