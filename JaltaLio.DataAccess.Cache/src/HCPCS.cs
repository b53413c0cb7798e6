/*
 * Finds the first cached HCPCS row whose Hcpcs_Code exactly and case-sensitively equals the given
 * code, or returns null.
 */
using System;
using System.Data;
using System.Linq;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess.Cache
{
    public static class HCPCS
    {
        public static DataRow GetByCodeCache(this IHCPCS obj, String strCode)
        {
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => Convert.ToString(row["Hcpcs_Code"]) == strCode).FirstOrDefault();
        }
    }
}
