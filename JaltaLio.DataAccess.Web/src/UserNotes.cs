/*
 * Reads, adds, changes and removes user notes through Client. Each write runs its request first
 * and then clears the UserNotes name, the same name Get reads by, when a cache client is set.
 * Insert keys a note by user id, while Update and Delete key it by note id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class UserNotes : DataAccessObject, IUserNotes
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("UserNotes");
        }

        public int Insert(int nUserId, DateTime dtNote, string strNotes)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("nUserId", nUserId);
            args.Add("dtNote", dtNote);
            args.Add("strNotes", strNotes);
            // The new id is held until after the clear, so it is returned only once the clear has
            // run. An exception from Execute skips both.
            var _result = this.Client.Execute<int>("UserNotes", "POST", args);

            this.Client.CacheClient?.ClearCache("UserNotes");

            return _result;
        }

        /// <summary>
        /// The note id, not a user id, is the key here, along with the new date and text.
        /// </summary>
        public void Update(int nUserNoteId, DateTime dtNote, string strNotes)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("nUserNoteId", nUserNoteId);
            args.Add("dtNote", dtNote);
            args.Add("strNotes", strNotes);
            this.Client.Execute("UserNotes", "PUT", args);

            this.Client.CacheClient?.ClearCache("UserNotes");
        }

        public void Delete(int nUserNoteId)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("nUserNoteId", nUserNoteId);
            this.Client.Execute("UserNotes", "DELETE", args);

            this.Client.CacheClient?.ClearCache("UserNotes");
        }
    }
}
