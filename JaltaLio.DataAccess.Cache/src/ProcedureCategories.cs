/*
 * Extension methods over the IProcedureCategories cache that filter and reshape cached category
 * rows for lookups, list views and combo boxes. Scans go through GetCacheDataRows, while GetById
 * uses the primary key of GetCacheDataTable, and GetTreatmentPlanIdById builds on it. The id
 * getters wrap the matching row getters and turn a missing row into 0.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Cache
{
    public static class ProcedureCategories
    {
        public static int GetIdByExternalId(this IProcedureCategories obj, string strExternalId)
        {
            DataRow row = obj.GetByExternalId(strExternalId);
            // Returns 0 when no cached row has this external id.
            return (row == null) ? 0 : Convert.ToInt32(row["procedurecategoryid"]);
        }

        public static DataRow GetByExternalId(this IProcedureCategories obj, string strExternalId)
        {
            var query = from row in obj.GetCacheDataRows()
                        where Convert.ToString(row["externalid"]) == strExternalId
                        select row;
            return query.FirstOrDefault();
        }

        public static int GetIdByName(this IProcedureCategories obj, string strName)
        {
            DataRow row = obj.GetByName(strName);
            return (row == null) ? 0 : Convert.ToInt32(row["procedurecategoryid"]);
        }

        public static DataRow GetByName(this IProcedureCategories obj, string strName)
        {
            var query = from row in obj.GetCacheDataRows()
                        where Convert.ToString(row["name"]) == strName
                        select row;
            return query.FirstOrDefault();
        }

        public static DataSet GetForListView(this IProcedureCategories obj, bool bShowDisabled, bool bOnlyProcedureOfInterest=false)
        {
            return (from row in obj.GetCacheDataRows()
                where ((bShowDisabled || !Convert.ToBoolean(row["disabled"])) && (!bOnlyProcedureOfInterest || Convert.ToBoolean(row["ProcedureOfInterest"])))
                orderby (row["Name"])
                select new
                {
                    procedurecategoryid = Convert.ToInt32(row["procedurecategoryid"]),
                    name = Convert.ToString(row["name"]),
                    proceduerofinterest = Convert.ToBoolean(row["ProcedureOfInterest"]),
                    disabled = Convert.ToBoolean(row["Disabled"])
                }).ToDataSet();
        }

        public static DataSet GetForRampListView(this IProcedureCategories obj)
        {
            return (from row in obj.GetCacheDataRows()
                where (Convert.ToBoolean(row["ProcedureOfInterest"]) && (!Convert.ToBoolean(row["Disabled"]) || Convert.ToBoolean(row["SyncToRamp"]))) 
                orderby (row["Name"])
                select new
                {
                    procedurecategoryid = Convert.ToInt32(row["procedurecategoryid"]),
                    name = Convert.ToString(row["name"]),
                    synctoramp = Convert.ToBoolean(row["synctoramp"])
                }).ToDataSet();
        }


        public static DataSet GetForComboBox(this IProcedureCategories obj)
        {
            return (from row in obj.GetCacheDataRows()
                where (!Convert.ToBoolean(row["disabled"]))
                orderby (row["Name"])
                select new
                {
                    id = Convert.ToInt32(row["procedurecategoryid"]),
                    name = Convert.ToString(row["name"]),
                }).ToDataSet();
        }

        public static DataSet GetForComboBoxWithDisabled(this IProcedureCategories obj, int nProcedureCategoryId)
        {
            return (from row in obj.GetCacheDataRows()
                where (!Convert.ToBoolean(row["disabled"]) || Convert.ToInt32(row["procedurecategoryid"]) == nProcedureCategoryId)
                orderby (row["Name"])
                select new
                {
                    id = Convert.ToInt32(row["procedurecategoryid"]),
                    name = Convert.ToString(row["name"]),
                }).ToDataSet();
        }
        public static DataTable GetByIds(this IProcedureCategories obj, List<int> nProcedureCategoryIds)
        {
            return (from row in obj.GetCacheDataRows()
                where (nProcedureCategoryIds.Contains(Convert.ToInt32(row["ProcedureCategoryId"])))
                select new
                {
                    id = Convert.ToInt32(row["ProcedureCategoryId"]),
                    name = Convert.ToString(row["Name"])
                }).ToDataTable();
        }

        public static DataRow GetById(this IProcedureCategories obj, int id)
        {
            DataTable cacheDataTable = obj.GetCacheDataTable();
            // Rows.Find needs a primary key on the cached table; an absent or empty table yields
            // null.
            return (cacheDataTable != null && cacheDataTable.Rows.Count > 0) ? cacheDataTable.Rows.Find(id) : null;
        }

        public static int GetTreatmentPlanIdById(this IProcedureCategories obj, int id)
        {
            var row = obj.GetById(id);
            // Returns 0 when the id has no cached row.
            return (row == null) ? 0 : Convert.ToInt32(row["TreatmentPlanId"]);
        }

    }
}
