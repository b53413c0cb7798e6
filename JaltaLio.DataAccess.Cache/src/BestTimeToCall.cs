/*
 * Extension methods on IBestTimeToCall that read cached rows to build a combo list of enabled
 * labels and to map between ids and labels. The helpers fall back to an empty string or 0 when
 * nothing matches.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    /// <summary>
    /// Active Record Pattern to handle BestTimeToCall Cache DataAccess
    /// </summary>
    public static class BestTimeToCall
    {
        public static DataSet GetForComboBox(this IBestTimeToCall obj)
        {
            return obj.GetCacheDataRows().Where(row => !Convert.ToBoolean(row["Disabled"])).OrderBy(row => row["OrderNum"]).ThenBy(row => row["Label"]).Select(row => new { Value = Convert.ToInt32(row["BestTimeToCallId"]), Text = Convert.ToString(row["Label"]) }).ToDataSet();
        }

        public static DataRow GetById(this IBestTimeToCall obj, int id)
        {
            DataTable dtBestTimeToCall = obj.GetCacheDataTable();
            if (dtBestTimeToCall != null && dtBestTimeToCall.Rows.Count > 0)
            {
                // Rows.Find needs a primary key on the cached table, and it also returns disabled
                // rows.
                return dtBestTimeToCall.Rows.Find(id);
            }
            return null;
        }

        public static string GetLabelById(this IBestTimeToCall obj, int id)
        {
            DataRow row = obj.GetById(id);
            if (row != null)
                return Convert.ToString(row["Label"]);
            return "";
        }

        public static DataRow GetByLabel(this IBestTimeToCall obj, string strLabel)
        {
            string strLabelAux = strLabel;
            // The label must not be null. A trailing "s" is removed, so "Mornings" also matches a
            // cached "Morning".
            if (strLabelAux.EndsWith("s"))
                strLabelAux = strLabelAux.Substring(0, strLabelAux.Length - 1);

            // Either the given label or its trimmed form matches, and the comparison is
            // case-sensitive. Disabled rows are included, and the first match in cache order wins.
            return obj.GetCacheDataRows().Where(row => Convert.ToString(row["Label"]) == strLabel || Convert.ToString(row["Label"]) == strLabelAux).FirstOrDefault();
        }

        public static int GetIdByLabel(this IBestTimeToCall obj, string strLabel)
        {
            DataRow row = obj.GetByLabel(strLabel);
            if (row != null)
                return Convert.ToInt32(row["BestTimeToCallId"]);
            return 0;
        }
    }
}
