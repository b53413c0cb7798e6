/*
 * Keeps dated notes about users, with Get served from the "UserNotes" data set held by Client.
 * Each write records who acted through Client.LoggedUserId and then refreshes the data set cache
 * and clears the shared cache, so Get sees the change.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database {
  public class UserNotes : DataAccessObject, IUserNotes, IDataAccessCacheObject {
    public DataSet Get() {
      return Client.GetDataSetByName("UserNotes");
    }

    /// <summary>
    /// The note is filed under nUserId, while CreatedUserId is always the logged-in user.
    /// </summary>
    public int Insert(int nUserId, DateTime dtNote, string strNotes) {
      string strSql = @"INSERT INTO UserNotes (UserId, NoteDate, Notes, CreatedUserId) VALUES (?userid, ?notedt, ?notes, ?createduserid);";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> {
                { "?userid", nUserId },
                { "?notedt", dtNote },
                { "?notes", strNotes },
                { "?createduserid", Client.LoggedUserId }
            };

      int nReturnValue = Client.Execute(strSql, dictParameters);

      Client.DataSetCaching.Update("UserNotes");
      Client.CacheClient?.ClearCache("UserNotes");

      return nReturnValue;
    }

    public void Update(int nUserNoteId, DateTime dtNote, string strNotes) {
      // Only the date and text change; the creator and deletion fields are left as they are.
      string strSql = @"UPDATE UserNotes SET NoteDate = ?notedt, Notes = ?notes WHERE UserNoteId = ?usernoteid;";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> {
                { "?notedt", dtNote },
                { "?notes", strNotes },
                { "?usernoteid", nUserNoteId }
            };
      Client.Execute(strSql, dictParameters);

      Client.DataSetCaching.Update("UserNotes");
      Client.CacheClient?.ClearCache("UserNotes");
    }

    public void Delete(int nUserNoteId) {
      // Deletion is soft: the row stays and is marked with the deleting user and the database
      // server's current time from NOW().
      string strSql = @"UPDATE UserNotes SET DeletedUserId = ?deleteduserid, DeletedDate = NOW() WHERE UserNoteId = ?usernoteid;";

      Dictionary<string, object> dictParameters = new Dictionary<string, object> {
                { "?deleteduserid", Client.LoggedUserId },
                { "?usernoteid", nUserNoteId }
            };

      Client.Execute(strSql, dictParameters);

      Client.DataSetCaching.Update("UserNotes");
      Client.CacheClient?.ClearCache("UserNotes");
    }
  }
}
