/*
 * Reads cached appointment-cancel reasons. The list-view and combo-box DataSets are ordered by
 * OrderNum then Label, and they hide disabled rows unless bIncludeDisabled is true. The lookups by
 * id or label return null, an empty string or 0 when nothing is found. A template id can be read
 * two ways: by scanning the rows, or through the primary-key lookup in GetById.
 */
using JaltaLio.Common;
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class ReasonApptCancel
    {
        public static DataSet GetForListView(this IReasonApptCancel obj, bool bIncludeDisabled = false)
        {
            // OrderNum is passed to the item as a string, while sorting uses the raw column value.
            return (from row in obj.GetCacheDataRows()
                    where bIncludeDisabled || !Convert.ToBoolean(row["Disabled"])
                    orderby row["OrderNum"], row["Label"]
                    select new OrderedReasonItem<int, string, string, bool>(Convert.ToInt32(row["ReasonApptCancelId"]), Convert.ToString(row["Label"]), Convert.ToString(row["OrderNum"]), Convert.ToBoolean(row["Disabled"]))).ToDataSet();
        }

        public static DataSet GetForComboBox(this IReasonApptCancel obj, bool bIncludeDisabled = false)
        {
            return (from row in obj.GetCacheDataRows()
                    where bIncludeDisabled || !Convert.ToBoolean(row["Disabled"])
                    orderby row["OrderNum"], row["Label"]
                    select new IdNameItem<int, string>(Convert.ToInt32(row["ReasonApptCancelId"]), Convert.ToString(row["Label"]))).ToDataSet();
        }

        /// <summary>
        /// Returns 0 when no row has the id, because FirstOrDefault over ints yields 0. The
        /// ordering only decides which row wins if the id appears more than once.
        /// </summary>
        public static int GetTemplateIdByReasonApptCancelId(this IReasonApptCancel obj, int nReasonApptCancelID)
        {
            return (from row in obj.GetCacheDataRows()
                    where Convert.ToInt32(row["ReasonApptCancelID"]) == nReasonApptCancelID
                    orderby row["OrderNum"], row["Label"]
                    select Convert.ToInt32(row["templateid"])).FirstOrDefault();
        }

        public static DataRow GetById(this IReasonApptCancel obj, int id)
        {
            var dt = obj.GetCacheDataTable();
            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows.Find(id);
            return null;
        }

        /// <summary>
        /// Returns "" rather than null for an unknown id or an empty cache table.
        /// </summary>
        public static string GetLabelById(this IReasonApptCancel obj, int id)
        {
            var dr = obj.GetById(id);
            return (dr != null) ? Convert.ToString(dr["Label"]) : "";
        }

        public static int GetTemplateIdById(this IReasonApptCancel obj, int id)
        {
            var dr = obj.GetById(id);
            return (dr != null) ? Convert.ToInt32(dr["TemplateId"]) : 0;
        }

        public static DataRow GetByLabel(this IReasonApptCancel obj, string strLabel)
        {
            return obj.GetCacheDataRows().Where(row => Convert.ToString(row["Label"]) == strLabel).FirstOrDefault();
        }

        /// <summary>
        /// The label match is exact and case-sensitive; 0 means no such label exists.
        /// </summary>
        public static int GetIdByLabel(this IReasonApptCancel obj, string strLabel)
        {
            var dr = obj.GetByLabel(strLabel);
            return (dr != null) ? Convert.ToInt32(dr["ReasonApptCancelId"]) : 0;
        }
    }
}
