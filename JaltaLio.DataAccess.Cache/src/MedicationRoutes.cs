/*
 * Looks up medication routes in a cached table. It finds a row by primary key, builds a "mnemonic:
 * name" label from that row, and searches mnemonic and name back to an id.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class MedicationRoutes
    {
        /// <summary>
        /// DataRowCollection.Find searches the table's primary key, so the cached table needs one.
        /// A null or empty table returns null without calling Find.
        /// </summary>
        public static DataRow GetByIdCache(this IMedicationRoutes obj, int nId)
        {
            DataTable dt = obj.GetCacheDataTable();

            if (dt != null && dt.Rows.Count > 0)
                return dt.Rows.Find(nId);

            return null;
        }

        public static string GetMemonicAndNameById(this IMedicationRoutes obj, int nId)
        {
            DataRow rowMedicationRoutes = obj.GetByIdCache(nId);

            if (rowMedicationRoutes != null)
                return String.Format("{0}: {1}", Convert.ToString(rowMedicationRoutes["Mnemonic"]), Convert.ToString(rowMedicationRoutes["Name"]));

            return String.Empty;
        }

        /// <summary>
        /// Both strings must match exactly and case-sensitively. With no match, FirstOrDefault
        /// yields 0, which callers cannot tell apart from a real id of 0.
        /// </summary>
        public static int GetIdByMemonicAndName(this IMedicationRoutes obj, string strMnemonic, string strName)
        {
            return (from row in obj.GetCacheDataRows()
                    where Convert.ToString(row["Name"]) == strName && Convert.ToString(row["Mnemonic"]) == strMnemonic
                    select Convert.ToInt32(row["MedicationRouteId"])).FirstOrDefault();
        }
    }
}
