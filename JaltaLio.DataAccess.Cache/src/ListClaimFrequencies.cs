/*
 * Provides cached claim frequencies for a combo box, as single rows by id, and as a code found by
 * id; GetCodeByIdCache builds on GetById.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class ListClaimFrequencies
    {
        public static DataSet GetForComboBox(this IListClaimFrequencies obj, int nSelectedId = 0)
        {
            // Disabled rows are left out unless their ClaimFrequencyId equals nSelectedId, which
            // lets a caller keep a chosen disabled entry listed; with the default 0 only enabled
            // rows appear, unless a row has id 0.
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => Convert.ToBoolean(row["Disabled"]) == false || Convert.ToInt32(row["ClaimFrequencyId"]) == nSelectedId)
                .OrderBy(row => row["Description"])
                .Select(row => new
                {
                    ClaimFrequencyId = Convert.ToInt32(row["ClaimFrequencyId"]),
                    Description = Convert.ToString(row["Description"]),
                })
                .ToDataSet();
        }
        public static DataRow GetById(this IListClaimFrequencies obj, int id)
        {
            // Primary-key lookup through Rows.Find; a null or empty table gives null.
            DataTable dtClaimFrequencies = DataAccessCacheObject.GetCacheDataTable(obj);
            if ((dtClaimFrequencies != null) && (dtClaimFrequencies.Rows.Count > 0))
            {
                return dtClaimFrequencies.Rows.Find(id);
            }
            return null;
        }
        /// <summary>
        /// Returns an empty string when the id is unknown.
        /// </summary>
        public static string GetCodeByIdCache(this IListClaimFrequencies obj, int id)
        {
            DataRow row = GetById(obj, id);
            if (row != null)
            {
                return Convert.ToString(row["Code"]);
            }
            return "";
        }
    }
}
