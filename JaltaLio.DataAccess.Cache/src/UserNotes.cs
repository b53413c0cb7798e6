/*
 * Reads a user's notes from cache for display. GetByUserId inner-joins notes to Users on
 * CreatedUserId, so a note whose creator is missing from the Users cache is dropped. It keeps the
 * user's notes whose DeletedUserId is 0, newest first. Each NoteDate becomes "MM-dd-yyyy - First
 * Last", falling back to Username when first and last names are both empty. GetById is a
 * primary-key lookup on the cached table.
 */
using System;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Cache
{
    public static class UserNotes
    {
        public static DataSet GetByUserId(this IUserNotes obj, int nUserId)
        {
            var query = DataAccessCacheObject.GetCacheDataRows(obj)
                .Join(DataAccessCacheObject.GetCacheDataRows(obj.Client.Users),
                        row => { return Convert.ToInt32(row["CreatedUserId"]); },
                        rowUsers => { return Convert.ToInt32(rowUsers["UserId"]); },
                        (row, rowUsers) => { return new { row, rowUsers }; })
                        .Where(a => Convert.ToInt32(a.row["UserId"]) == nUserId
                            && Convert.ToInt32(a.row["DeletedUserId"]) == 0)
                        .OrderByDescending(a => a.row["NoteDate"]).Select(a => new { 
                            UserNoteId = Convert.ToString(a.row["UserNoteId"]), 
                            NoteDate = string.Format("{0} - {1}", Convert.ToDateTime(a.row["NoteDate"]).ToString("MM-dd-yyyy"), Convert.ToString(a.rowUsers["FirstName"]) + Convert.ToString(a.rowUsers["LastName"]) == "" ? Convert.ToString(a.rowUsers["Username"]) : string.Format("{0} {1}", Convert.ToString(a.rowUsers["FirstName"]), Convert.ToString(a.rowUsers["LastName"]))), 
                            Notes = Convert.ToString(a.row["Notes"]) });
            // An empty DataSet comes back when nothing matches; no null is returned here.
            return query.ToDataSet();
        }

        public static DataRow GetById(this IUserNotes obj, int id)
        {
            DataTable dtblCache = DataAccessCacheObject.GetCacheDataTable(obj);
            if (dtblCache != null && dtblCache.Rows.Count > 0)
            {
                // Rows.Find needs a primary key on the cached table. It returns null when no row
                // has this id.
                return dtblCache.Rows.Find(id);
            }

            return null;
        }
    }
}
