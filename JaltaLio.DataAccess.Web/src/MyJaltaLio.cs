/*
 * Passes patient records, appointment lookups and booking requests between this program and the
 * MyJaltaLio service. Seven of the nine calls send the whole MyJaltaLioPatient object under a
 * "patient" entry, and all nine use POST, reads included, so the full object goes with the request
 * rather than a single id. InsertPatient, SyncPatient and LockApptTime return a MyJaltaLioPatient
 * from the reply; the others return nothing, a DataSet or a response object.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class MyJaltaLio: DataAccessObject, IMyJaltaLio
    {
        public MyJaltaLioPatient InsertPatient(MyJaltaLioPatient patient)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "patient", patient }};
            // Returns the MyJaltaLioPatient from the reply; the argument object is not modified
            // here.
            return this.Client.Execute<MyJaltaLioPatient>("MyJaltaLio/InsertPatient", "POST", parameters);
        }

        public void UpdatePatient(MyJaltaLioPatient patient)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "patient", patient }};
            // Same "patient" entry as InsertPatient, but no reply value is returned.
            this.Client.Execute("MyJaltaLio/UpdatePatient", "POST", parameters);
        }

        public MyJaltaLioPatient SyncPatient(MyJaltaLioPatient patient)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "patient", patient }};
            return this.Client.Execute<MyJaltaLioPatient>("MyJaltaLio/SyncPatient", "POST", parameters);
        }

        public DataSet GetAppointments(MyJaltaLioPatient patient)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "patient", patient }};
            // A read sent as POST with the whole patient object; GetDataSet turns the reply into a
            // DataSet.
            return this.Client.GetDataSet("MyJaltaLio/GetAppointments", "POST", parameters);
        }

        public MyJaltaLioAvailableApptTimesResponse GetAvailableApptTimes(MyJaltaLioPatient patient, MyJaltaLioAvailableApptTimesRequest request)
        {
            // Sends two objects as separate entries named "patient" and "request".
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "patient", patient }, { "request", request }};
            return this.Client.Execute<MyJaltaLioAvailableApptTimesResponse>("MyJaltaLio/GetAvailableApptTimes", "POST", parameters);
        }

        public MyJaltaLioPatient LockApptTime(MyJaltaLioPatient patient, MyJaltaLioAppointmentTime request)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "patient", patient }, { "request", request }};
            // The chosen MyJaltaLioAppointmentTime goes under "request", and a patient object
            // comes back.
            return this.Client.Execute<MyJaltaLioPatient>("MyJaltaLio/LockApptTime", "POST", parameters);
        }

        public void DeleteOnlineAppointments(MyJaltaLioPatient patient)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "patient", patient }};
            this.Client.Execute("MyJaltaLio/DeleteOnlineAppointments", "POST", parameters);
        }

        /// <summary>
        /// Links a local appointment id to the MyJaltaLio ids so both systems refer to the same
        /// visit.
        /// </summary>
        public void InsertAppointment(Int32 nMyJaltaLioPracticeId, Int32 nMyJaltaLioPatientId, Int32 nMyJaltaLioAppointmentId, Int32 nAppointmentId, DateTime dtApptDateTime, Int32 nServiceFacilityId, Int32 nApptResourceId, Int32 nEventTypeId, String strComments, String strReason)
        {
            // Ten values mixing MyJaltaLio ids with local ids such as nAppointmentId,
            // nServiceFacilityId and nApptResourceId; dtApptDateTime is sent as a DateTime value.
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nMyJaltaLioPracticeId", nMyJaltaLioPracticeId }, { "nMyJaltaLioPatientId", nMyJaltaLioPatientId }, { "nMyJaltaLioAppointmentId", nMyJaltaLioAppointmentId }, { "nAppointmentId", nAppointmentId }, { "dtApptDateTime", dtApptDateTime }, { "nServiceFacilityId", nServiceFacilityId }, { "nApptResourceId", nApptResourceId }, { "nEventTypeId", nEventTypeId }, { "strComments", strComments }, { "strReason", strReason }};
            this.Client.Execute("MyJaltaLio/InsertAppointment", "POST", parameters);
        }

        public void IsValidForTelehealth(Int32 nMyJaltaLioPracticeId, Int32 nEventTypeId, Int32 nApptResourceId)
        {
            // Sends three ids and returns nothing, so no result of the check comes back to the
            // caller as a value.
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nMyJaltaLioPracticeId", nMyJaltaLioPracticeId }, { "nEventTypeId", nEventTypeId }, { "nApptResourceId", nApptResourceId }};
            this.Client.Execute("MyJaltaLio/IsValidForTelehealth", "POST", parameters);
        }
    }
}
