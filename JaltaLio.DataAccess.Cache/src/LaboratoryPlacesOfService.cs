/*
 * Serves the cached places of service of laboratories: a name-sorted list for one laboratory, and
 * lookups by id or by full address, re-reading the cache on each call.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class LaboratoryPlacesOfService
    {
        public static DataSet GetForListView(this ILaboratoryPlacesOfService obj, int nLaboratoryId)
        {
            // Keeps only rows whose LaboratoryId equals nLaboratoryId, disabled ones included, and
            // shows Disabled as "yes" or "no"; Zip is not part of the output.
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToInt32(row["LaboratoryId"]) == nLaboratoryId).OrderBy(row => row["Name"]).Select(row => new
            {
                LaboratoryPlaceOfServiceId = Convert.ToInt32(row["LaboratoryPlaceOfServiceId"]),
                Name = Convert.ToString(row["Name"]),
                Address = Convert.ToString(row["Address"]),
                City = Convert.ToString(row["City"]),
                State = Convert.ToString(row["State"]),
                Disabled = Convert.ToBoolean(row["Disabled"]) ? "yes" : "no",
            }).ToDataSet();
        }
        public static DataRow GetById(this ILaboratoryPlacesOfService obj, int id)
        {
            // Rows.Find depends on the cached table having a primary key; a null or empty table
            // returns null.
            DataTable dtLaboratories = DataAccessCacheObject.GetCacheDataTable(obj);
            if ((dtLaboratories != null) && (dtLaboratories.Rows.Count > 0))
            {
                return dtLaboratories.Rows.Find(id);
            }
            return null;
        }
        /// <summary>
        /// Returns 0 when no place matches all four fields.
        /// </summary>
        public static int GetIdByAddress(this ILaboratoryPlacesOfService obj, string address, string city, string state, string zip)
        {
            DataRow row = GetByAddress(obj, address, city, state, zip);
            if (row != null)
            {
                return Convert.ToInt32(row["LaboratoryPlaceOfServiceId"]);
            }
            return 0;
        }
        public static DataRow GetByAddress(this ILaboratoryPlacesOfService obj, string address, string city, string state, string zip)
        {
            // All four values must equal the row's text exactly; Convert.ToString turns a DBNull
            // field into an empty string, so an unset field matches only an empty argument.
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToString(row["Address"]) == address && Convert.ToString(row["City"]) == city && Convert.ToString(row["State"]) == state && Convert.ToString(row["Zip"]) == zip).FirstOrDefault();
        }
    }
}
