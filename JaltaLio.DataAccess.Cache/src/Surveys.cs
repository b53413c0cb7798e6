/*
 * Supplies surveys from the cache as an Id/Label data set for list views, and as single rows by
 * primary key.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class Surveys
    {
        /// <summary>
        /// Deleted surveys are dropped, and the rest are sorted by the raw SurveyTitle value before
        /// being projected.
        /// </summary>
        public static DataSet GetForListView(this ISurveys obj)
        {
            return DataAccessCacheObject
                .GetCacheDataRows(obj)
                .Where(row => (Convert.ToBoolean(row["Deleted"]) == false))
                .OrderBy(row => row["SurveyTitle"])
                .Select(row => new
                {
                    Id = Convert.ToInt32(row["surveyid"]),
                    Label = Convert.ToString(row["surveytitle"])
                })
                .ToDataSet();
        }

        /// <summary>
        /// Returns null when the cached table is missing or empty, or the key is unknown. Rows.Find
        /// relies on the table's primary key.
        /// </summary>
        public static DataRow GetById(this ISurveys obj, Int32 id)
        {
            DataTable dataTable = DataAccessCacheObject.GetCacheDataTable(obj);
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                return dataTable.Rows.Find(id);
            }
            else
            {
                return null;
            }
        }
    }
}
