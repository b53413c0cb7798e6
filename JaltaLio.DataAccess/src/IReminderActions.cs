/*
 * Declares building a token string from appointment, provider, patient and facility details, and
 * reading confirmation and refer-to-friend rows starting from a given last id.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IReminderActions : IDataAccessObject
    {
        string CreateToken(int AppointmentId, DateTime AppointmentDate, DateTime AppointmentDateLocal, string Provider, string ProviderEmail, string PatientEmail, string Facility, string Subject, int Duration);
        DataSet GetConfirmations(int lastConfirmationId);
        DataSet GetReferToFriends(int lastReferToFriendId);
    }
}
