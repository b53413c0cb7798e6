/*
 * Declares the contract for MyJaltaLio patients and appointments. It covers patient insert, update
 * and sync, listing appointments, finding and locking available times, deleting online
 * appointments, and a telehealth check. Most calls take a MyJaltaLioPatient, and InsertPatient,
 * SyncPatient and LockApptTime return one. InsertAppointment instead takes practice, patient and
 * appointment ids directly.
 */
using System;

namespace JaltaLio.DataAccess
{
    public interface IMyJaltaLio : IDataAccessObject
    {
        MyJaltaLioPatient InsertPatient(MyJaltaLioPatient patient);
        void UpdatePatient(MyJaltaLioPatient patient);
        MyJaltaLioPatient SyncPatient(MyJaltaLioPatient patient);
        System.Data.DataSet GetAppointments(MyJaltaLioPatient patient);
        MyJaltaLioAvailableApptTimesResponse GetAvailableApptTimes(MyJaltaLioPatient patient, MyJaltaLioAvailableApptTimesRequest request);
        MyJaltaLioPatient LockApptTime(MyJaltaLioPatient patient, MyJaltaLioAppointmentTime request);
        void DeleteOnlineAppointments(MyJaltaLioPatient patient);
        void InsertAppointment(int nMyJaltaLioPracticeId, int nMyJaltaLioPatientId, int nMyJaltaLioAppointmentId, int nAppointmentId, DateTime dtApptDateTime, int nServiceFacilityId, int nApptResourceId, int nEventTypeId, string strComments, string strReason);
        void IsValidForTelehealth(int nMyJaltaLioPracticeId, int nEventTypeId, int nApptResourceId);
    }
}
