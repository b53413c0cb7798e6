/*
 * Declares dated user notes: insert for a user, then update or delete by note id.
 */
namespace JaltaLio.DataAccess
{
    using System;
    using System.Data.SqlClient;
    using JaltaLio.Tracing;

    public interface IUserNotes : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nUserId, DateTime dtNote, string strNotes);
        void Update(int nUserNoteId, DateTime dtNote, string strNotes);
        void Delete(int nUserNoteId);
    }
}
