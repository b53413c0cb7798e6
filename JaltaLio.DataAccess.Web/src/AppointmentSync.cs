/*
 * Wraps the AppointmentSync routes of Client, pairing patient and office appointment IDs and, for
 * most calls, a user ID. Each method builds a nameof-keyed dictionary and passes it to
 * Client.Execute. None of these methods clears a cache, and there is no Get.
 */
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class AppointmentSync : DataAccessObject, IAppointmentSync
    {
        /// <summary>
        /// Sends only the two appointment IDs with PUT; no user ID is passed here, unlike
        /// UpdateLastSync.
        /// </summary>
        public void UpdateLastModified(int nPatientAppointmentId, int nOfficeAppointmentId)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nPatientAppointmentId), nPatientAppointmentId },
                { nameof(nOfficeAppointmentId), nOfficeAppointmentId }
            };

            Client.Execute("AppointmentSync/UpdateLastModified", "PUT", parameters);
        }

        /// <summary>
        /// Same appointment pair as UpdateLastModified plus nApptUserId, sent to the
        /// "UpdateLastSync" route.
        /// </summary>
        public void UpdateLastSync(int nApptUserId, int nPatientAppointmentId, int nOfficeAppointmentId)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nApptUserId), nApptUserId },
                { nameof(nPatientAppointmentId), nPatientAppointmentId },
                { nameof(nOfficeAppointmentId), nOfficeAppointmentId }
            };

            Client.Execute("AppointmentSync/UpdateLastSync", "PUT", parameters);
        }

        public void Delete(int nApptUserId, int nPatientAppointmentId, int nOfficeAppointmentId)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nApptUserId), nApptUserId },
                { nameof(nPatientAppointmentId), nPatientAppointmentId },
                { nameof(nOfficeAppointmentId), nOfficeAppointmentId }
            };

            Client.Execute("AppointmentSync", "DELETE", parameters);
        }

        /// <summary>
        /// Passes only the user ID, so the scope of the delete is set by the receiving side.
        /// </summary>
        public void DeleteByUserId(int nUserId)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nUserId), nUserId }
            };

            Client.Execute("AppointmentSync/DeleteByUserId", "DELETE", parameters);
        }

        /// <summary>
        /// The two lists travel as list values under their parameter names, and the call uses PUT
        /// rather than DELETE.
        /// </summary>
        public void DeleteByUserIdAndLists(int nUserId, List<int> lstPatientAppointmentsIds, List<int> lstOfficeAppointmentsIds)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nUserId), nUserId },
                { nameof(lstPatientAppointmentsIds), lstPatientAppointmentsIds },
                { nameof(lstOfficeAppointmentsIds), lstOfficeAppointmentsIds }
            };

            Client.Execute("AppointmentSync/DeleteByUserIdAndLists", "PUT", parameters);
        }

        public int GetCountByUserId(int nUserId)
        {
            var parameters = new Dictionary<string, object>
            {
                { nameof(nUserId), nUserId }
            };

            // Returns the int from Execute<int> for the given user ID.
            return Client.Execute<int>("AppointmentSync/GetCountByUserId", "GET", parameters);
        }
    }
}
