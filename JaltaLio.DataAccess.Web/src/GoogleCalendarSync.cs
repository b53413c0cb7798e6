/*
 * Reads, adds and removes a user's calendar-sync entries, using the user id, program and process
 * type as the values sent.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class GoogleCalendarSync: DataAccessObject, IGoogleCalendarSync
    {
        public DataRow GetByUserId(Int32 nUserId)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nUserId", nUserId }};
            return this.Client.GetDataRow("GoogleCalendarSync/GetByUserId", "GET", parameters);
        }

        public Int32 Insert(Int32 nUserId, GoogleCalendarSyncProgram eProgram, String strComputer, GoogleCalendarSyncProcessType eProcessType)
        {
            // The enums go into the dictionary as enum values, and how they are written into the
            // request is left to the client.
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nUserId", nUserId }, { "eProgram", eProgram }, { "strComputer", strComputer }, { "eProcessType", eProcessType }};
            return this.Client.Execute<Int32>("GoogleCalendarSync/Insert", "POST", parameters);
        }

        /// <summary>
        /// Identifies the entry by user, program and process type only, without the computer name
        /// Insert sends, and uses PUT rather than DELETE.
        /// </summary>
        public void Delete(Int32 nUserId, GoogleCalendarSyncProgram eProgram, GoogleCalendarSyncProcessType eProcessType)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nUserId", nUserId }, { "eProgram", eProgram }, { "eProcessType", eProcessType }};
            this.Client.Execute("GoogleCalendarSync/Delete", "PUT", parameters);
        }
    }
}
