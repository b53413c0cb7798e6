/*
 * Declares storage for per-user calendar sync entries: look one up by user, add one for a program,
 * computer and process type, or remove it by user, program and process type.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IGoogleCalendarSync : IDataAccessObject
    {
        DataRow GetByUserId(int nUserId);
        int Insert(int nUserId, GoogleCalendarSyncProgram eProgram, string strComputer, GoogleCalendarSyncProcessType eProcessType);
        void Delete(int nUserId, GoogleCalendarSyncProgram eProgram, GoogleCalendarSyncProcessType eProcessType);
    }
}
