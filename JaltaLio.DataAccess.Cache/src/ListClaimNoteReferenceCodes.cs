/*
 * Supplies cached claim note reference codes as a combo-box set sorted by description, and as
 * single rows by primary key.
 */
using System;
using System.Linq;
using System.Data;

namespace JaltaLio.DataAccess.Cache
{
    public static class ListClaimNoteReferenceCodes
    {
        public static DataSet GetForComboBox(this IListClaimNoteReferenceCodes obj, int nSelectedId = 0)
        {
            // A disabled code stays in the list only when its id matches nSelectedId; otherwise
            // only enabled codes show.
            return DataAccessCacheObject.GetCacheDataRows(obj)
                .Where(row => Convert.ToBoolean(row["Disabled"]) == false || Convert.ToInt32(row["ClaimNoteReferenceCodeId"]) == nSelectedId)
                .OrderBy(row => row["Description"])
                .Select(row => new
                {
                    ClaimNoteReferenceCodeId = Convert.ToInt32(row["ClaimNoteReferenceCodeId"]),
                    Description = Convert.ToString(row["Description"]),
                })
                .ToDataSet();
        }
        public static DataRow GetById(this IListClaimNoteReferenceCodes obj, int id)
        {
            // A null or empty cached table returns null before Rows.Find is tried.
            DataTable dtClaimNoteReferenceCodes = DataAccessCacheObject.GetCacheDataTable(obj);
            if ((dtClaimNoteReferenceCodes != null) && (dtClaimNoteReferenceCodes.Rows.Count > 0))
            {
                return dtClaimNoteReferenceCodes.Rows.Find(id);
            }
            return null;
        }
    }
}
