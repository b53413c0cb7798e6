/*
 * Reads laboratory rows from the client's data cache and shapes them for list views and combo
 * boxes, or finds single rows by id or by name. Each method fetches rows through
 * DataAccessCacheObject on every call and keeps no state of its own, so results follow whatever
 * the cache holds at that moment. GetForComboBox also reads the cached laboratory places of
 * service through obj.Client and pairs each laboratory with them. GetIdByLaboratory and
 * CheckIfExists build on the name lookups below them.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class Laboratories
    {
        /// <summary>
        /// Lists every laboratory, disabled ones included, sorted by name, with the disabled flag
        /// turned into the text "yes" or "no".
        /// </summary>
        public static DataSet GetForListView(this ILaboratories obj)
        {
            // The sort reads "Laboratory" while the projection reads "laboratory"; DataRow column
            // lookups fall back to case-insensitive matching, so both reach the same column.
            return DataAccessCacheObject.GetCacheDataRows(obj).OrderBy(row => row["Laboratory"]).Select(row => new
            {
                laboratoryid = Convert.ToInt32(row["laboratoryid"]),
                laboratory = Convert.ToString(row["laboratory"]),
                disabled = Convert.ToBoolean(row["disabled"]) ? "yes" : "no",
            }).ToDataSet();
        }
        public static DataSet GetForComboBox(this ILaboratories obj)
        {
            // Left-joins each laboratory to its places of service, since DefaultIfEmpty yields one
            // null partner for a laboratory with none, and drops disabled laboratories after the
            // join. The value joins both ids, so laboratory 5 with places 3 and 7 gives two
            // entries "5-3" and "5-7" under the same label, while one with no places gives "5-0".
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .SelectMany(rowLaboratories => DataAccessCacheObject.GetCacheDataRows(obj.Client.LaboratoryPlacesOfService)
                    .Where(rowLaboratoryPlacesOfService => Convert.ToInt32(rowLaboratories["LaboratoryId"]) == Convert.ToInt32(rowLaboratoryPlacesOfService["LaboratoryId"])).DefaultIfEmpty()
                    , (rowLaboratories, rowLaboratoryPlacesOfService) => new
                    {
                        rowLaboratories = rowLaboratories,
                        rowLaboratoryPlacesOfService = rowLaboratoryPlacesOfService,
                    })
                .Where(a => Convert.ToBoolean(a.rowLaboratories["Disabled"]) == false)
                .OrderBy(a => a.rowLaboratories["Laboratory"])
                .Select(a => new
                {
                    LaboratoryId = string.Format("{0}-{1}", Convert.ToInt32(a.rowLaboratories["LaboratoryId"]), a.rowLaboratoryPlacesOfService == null ? 0 : Convert.ToInt32(a.rowLaboratoryPlacesOfService["LaboratoryPlaceOfServiceId"])),
                    Laboratory = Convert.ToString(a.rowLaboratories["Laboratory"]),
                })
                .ToDataSet();
        }
        /// <summary>
        /// Rows.Find searches by the cached table's primary key; a null or empty table returns null
        /// without searching.
        /// </summary>
        public static DataRow GetById(this ILaboratories obj, int id)
        {
            DataTable dtLaboratories = DataAccessCacheObject.GetCacheDataTable(obj);
            if((dtLaboratories != null) && (dtLaboratories.Rows.Count > 0))
            {
                return dtLaboratories.Rows.Find(id);
            }
            return null;
        }
        /// <summary>
        /// Returns 0 when no laboratory has that exact name.
        /// </summary>
        public static int GetIdByLaboratory(this ILaboratories obj, string strLabName)
        {
            DataRow row = GetByLaboratory(obj, strLabName);
            if (row != null)
            {
                return Convert.ToInt32(row["laboratoryid"]);
            }
            return 0;
        }
        public static DataRow GetByLaboratory(this ILaboratories obj, string strLabName)
        {
            // Compares names exactly, case included, and returns the first match in cache order,
            // or null.
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToString(row["laboratory"]) == strLabName).FirstOrDefault();
        }
        /// <summary>
        /// True only when some other laboratory already uses this name.
        /// </summary>
        public static bool CheckIfExists(this ILaboratories obj, string strLabName, int nLaboratoryId)
        {
            if (GetByLaboratoryAndLaboratoryId(obj, strLabName, nLaboratoryId) != null) return true;
            return false;
        }
        public static DataRow GetByLaboratoryAndLaboratoryId(this ILaboratories obj, string strLabName, int nLaboratoryId)
        {
            // Rows whose id equals nLaboratoryId are skipped, so the laboratory with that id is
            // never reported as a duplicate of itself.
            return DataAccessCacheObject.GetCacheDataRows(obj).Where(row => Convert.ToString(row["laboratory"]) == strLabName && Convert.ToInt32(row["laboratoryid"]) != nLaboratoryId).FirstOrDefault();
        }
    }
}
