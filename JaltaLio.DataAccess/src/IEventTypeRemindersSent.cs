/*
 * Extends IDataAccessObject with one query that returns a DataTable and two checks that return
 * bool.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IEventTypeRemindersSent : IDataAccessObject
    {
        DataTable GetSentErrorsToUpdate();
        /// <summary>
        /// The -1 default for nSentType is declared here, so any call made through this interface
        /// that omits the argument passes -1, whatever default an implementation declares.
        /// </summary>
        bool WasAlreadySent(int nPatientAppointmentId, int nEventTypeReminderId, int nSentType = -1);
        bool WasReminderAlreadySent(int nPatientId, int nSentType, int nPatientAppointmentId, int nEventTypeId, int nEventTypeReminderId);
    }
}
