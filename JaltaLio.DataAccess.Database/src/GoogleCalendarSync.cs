using System.Collections.Generic;


namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data access for google calendar sync
    /// </summary>
    public class GoogleCalendarSync : DataAccessObject, IGoogleCalendarSync
    {
        #region IGoogleCalendarSync Members
        /// <summary>
        /// Get data for requested user
        /// </summary>
        /// <param name="nUserId">Id of the user</param>
        /// <returns>Selected row</returns>
        public System.Data.DataRow GetByUserId(int nUserId)
        {
            const string strSql = "SELECT * FROM GoogleCalendarSync WHERE UserId = ?UserId";
            Dictionary<string, object> pParameters = new Dictionary<string, object>() {
                { "?UserId", nUserId }
            };

            // A user can hold several records, one per program and process type, so this returns
            // only one of the matching rows.
            return Client.GetDataRow(strSql, pParameters);
        }

        /// <summary>
        /// Inserts Record to the GoogleCalendarSync table on the database.
        /// </summary>
        /// <param name="nUserId">Id of the user</param>
        /// <param name="eProgram">Name of the program</param>
        /// <param name="strComputer">Name of the computer via which sync was accomplished</param>
        /// <param name="eProcesType">Type of process was done on google sync</param>
        /// <returns>Number of affected rows</returns>
        public int Insert(int nUserId, GoogleCalendarSyncProgram eProgram, string strComputer, GoogleCalendarSyncProcessType eProcesType)
        {
            // Clears any earlier record for the same user, program and process type, so a new
            // insert replaces that record instead of adding a duplicate. The delete and the insert
            // run as two separate statements, so another writer could add a record between them.
            Delete(nUserId, eProgram, eProcesType);

            const string strSql = "INSERT INTO GoogleCalendarSync (UserId, Program, Computer, ProcessType, StartDateTime, LoggedUserId) VALUES(?UserId, ?Program, ?Computer, ?ProcessType, ?StartDateTime, ?LoggedUserId)";
            Dictionary<string, object> pParameters = new Dictionary<string, object>() {
                { "?UserId", nUserId },
                { "?Program", eProgram },
                { "?Computer", strComputer },
                { "?ProcessType", eProcesType},
                { "?StartDateTime", Client.JaltaLioClock.GetServerDateTime() },
                { "?LoggedUserId", Client.LoggedUserId }
            };

            return Client.Execute(strSql, pParameters);
        }

        /// <summary>
        /// Deletes record from the GoogleCalendarSync table on the database.
        /// </summary>
        /// <param name="nUserId">Id of the user</param>
        /// <param name="eProgram">Name of the program</param>
        /// <param name="eProcessType">Type of process was done on google sync</param>
        public void Delete(int nUserId, GoogleCalendarSyncProgram eProgram, GoogleCalendarSyncProcessType eProcessType)
        {
            // Computer is not part of the match, so a record for the same user, program and
            // process type is removed whatever computer wrote it.
            const string strSql = "DELETE FROM GoogleCalendarSync WHERE UserId = ?UserId AND Program = ?Program AND ProcessType = ?ProcessType";
            Dictionary<string, object> pParameters = new Dictionary<string, object>() {
                { "?UserId", nUserId },
                { "?Program", eProgram },
                { "?ProcessType", eProcessType}
            };

            Client.Execute(strSql, pParameters);
        }
        #endregion
    }
}
