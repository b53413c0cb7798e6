/*
 * Finds the first cached row whose Cpt_Code, converted to string, equals strCPTCode exactly
 * (case-sensitive), or null if none.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class Cpt
    {
        public static DataRow GetByCTPCodeCache(this ICpt obj, string strCPTCode)
        {
            var row = DataAccessCacheObject.GetCacheDataRows(obj).Where(r => Convert.ToString(r["Cpt_Code"]) == strCPTCode).FirstOrDefault();

            return row;
        }
    }
}
