/*
 * Answers order template queries from the cached template table. Depending on the method, it
 * returns filtered projections as a DataSet, the cached rows themselves as a DataTable, or a
 * single DataRow. GetIdByDisplayName builds on GetByDisplayName and turns a missing row into -1.
 * GetById relies on the cached table's primary key.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    /// Required extension methods to check/fullfil cached data requests.
    /// </summary>
    public static class OrderTemplates
    {
        public static DataSet GetForListView(this IOrderTemplates obj, bool _bCblPathIntegration, bool _bLabCorpIntegration, bool _bDPathIntegration, bool _bCPLEnabled, bool _bLabTechEnabled, bool _bBioRefEnabled)
        {
            // Each interface code from 1 to 6 is shown only when its matching flag is true. Rows
            // with any other interface value always pass. For example, with every flag false, only
            // rows whose interface is outside 1–6 remain.
            return (from row in obj.GetCacheDataRows()
                    where (Convert.ToInt32(row["interface"]) != 1 || _bCblPathIntegration != false)
                        && (Convert.ToInt32(row["interface"]) != 2 || _bLabCorpIntegration != false)
                        && (Convert.ToInt32(row["interface"]) != 3 || _bDPathIntegration != false)
                        && (Convert.ToInt32(row["interface"]) != 5 || _bLabTechEnabled != false)
                        && (Convert.ToInt32(row["interface"]) != 6 || _bBioRefEnabled != false)
                        && (Convert.ToInt32(row["interface"]) != 4 || _bCPLEnabled != false)
                    orderby row["TemplateName"]
                    select new
                    {
                        ordertemplateid = Convert.ToInt32(row["ordertemplateid"]),
                        templatename = Convert.ToString(row["templatename"]),
                        templatetype = Convert.ToInt32(row["templatetype"]) == 0 ? "Order Template" : Convert.ToInt32(row["templatetype"]) == 1 ? "Requisition Template" : "",
                        displayname = Convert.ToString(row["displayname"]),
                        ordertype = Convert.ToInt32(row["ordertype"]) == 1 ? "Lab" : Convert.ToInt32(row["ordertype"]) == 2 ? "Radiology" : "",
                        disabled = Convert.ToBoolean(row["disabled"])
                    }).ToDataSet();
        }

        /// <summary>
        /// Gets a list of all order templates
        /// </summary>
        /// <returns>List of order templates</returns>
        public static DataSet GetForComboBox(this IOrderTemplates obj)
        {
            // No Disabled filter is applied here, so disabled templates appear in the combo box
            // list as well.
            return (from row in obj.GetCacheDataRows()
                    orderby row["TemplateName"]
                    select new
                    {
                        id = Convert.ToInt32(row["ordertemplateid"]),
                        name = Convert.ToString(row["templatename"])
                    }).ToDataSet();
        }

        /// <summary>
        /// Gets non-disabled order templates as list
        /// </summary>
        /// <returns>DataTable containing order template information</returns>
        public static DataTable GetAll(this IOrderTemplates obj)
        {
            // Selects the cached DataRow objects themselves rather than a projection, so the table
            // keeps every cached column.
            return (from row in obj.GetCacheDataRows()
                    where !Convert.ToBoolean(row["Disabled"])
                    orderby row["TemplateName"]
                    select row).ToDataTable();
        }

        public static DataRow GetById(this IOrderTemplates obj, int id)
        {
            DataTable cTable = obj.GetCacheDataTable();
            if (cTable != null && cTable.Rows.Count > 0)
            {
                // Rows.Find searches by the table's primary key. It returns null when no row has
                // that key, and it throws if the cached table has no primary key defined.
                return cTable.Rows.Find(id);
            }

            return null;
        }

        /// <summary>
        /// Returns the template id for a display name, or -1 when no cached row matches.
        /// </summary>
        public static int GetIdByDisplayName(this IOrderTemplates obj, string strTemplateName)
        {
            DataRow row = obj.GetByDisplayName(strTemplateName);
            if (row != null)
            {
                return Convert.ToInt32(row["ordertemplateid"]);
            }

            return -1;
        }

        public static DataRow GetByDisplayName(this IOrderTemplates obj, string strTemplateName)
        {
            // Matching is an exact, case-sensitive string comparison, and the first match in cache
            // order wins. A null DisplayName reads as an empty string.
            return (from row in obj.GetCacheDataRows()
                 where Convert.ToString(row["DisplayName"]) == strTemplateName
                 select row).FirstOrDefault();
        }
    }
}
