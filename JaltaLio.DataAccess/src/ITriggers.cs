namespace JaltaLio.DataAccess
{
    using System.Data.SqlClient;
    using JaltaLio.Tracing;
    using System.IO;

    /// <summary>
    /// Event hooks called after patient, appointment, master-file and charge changes. Each call
    /// reports one event for the ids it is given.
    /// </summary>
    public interface ITriggers : IDataAccessObject
    {
        /// <summary>
        /// Patient was created.
        /// </summary>
        void PatientCreated(int nPatientId);

        /// <summary>
        /// Patient was edited.
        /// </summary>
        void PatientEdited(int nPatientId);

        /// <summary>
        /// Patient was deleted.
        /// </summary>
        void PatientDeleted(int nPatientId);

        /// <summary>
        /// Patient was undeleted.
        /// </summary>
        void PatientUndeleted(int nPatientId);

        /// <summary>
        /// Appointment was created.
        /// </summary>
        void AppointmentCreated(int nPatientId, int nApptId);

        /// <summary>
        /// Appointment was edited.
        /// </summary>
        void AppointmentEdited(int nPatientId, int nApptId);

        /// <summary>
        /// Appointment was deleted.
        /// </summary>
        void AppointmentDeleted(int nPatientId, int nApptId);

        /// <summary>
        /// Appointment was undeleted.
        /// </summary>
        void AppointmentUndeleted(int nPatientId, int nApptId);

        /// <summary>
        /// Appointment was confirmed.
        /// </summary>
        void AppointmentConfirmed(int nPatientId, int nApptId);

        /// <summary>
        /// Appointment clear confirm
        /// </summary>
        void AppointmentClearConfirm(int nPatientId, int nApptId);

        /// <summary>
        /// Appointment was checked in.
        /// </summary>
        void AppointmentCheckedIn(int nPatientId, int nApptId);

        /// <summary>
        /// Appointment was checked out.
        /// </summary>
        void AppointmentCheckedOut(int nPatientId, int nApptId);

        /// <summary>
        /// Appointment clear checked in.
        /// </summary>
        void AppointmentClearCheckedIn(int nPatientId, int nApptId);

        /// <summary>
        /// Appointment clear checked out.
        /// </summary>
        void AppointmentClearCheckedOut(int nPatientId, int nApptId);

        /// <summary>
        /// Appointment was cancelled.
        /// </summary>
        void AppointmentCancelled(int nPatientId, int nApptId);

        /// <summary>
        /// Appointment clear cancelled.
        /// </summary>
        void AppointmentClearCancel(int nPatientId, int nApptId);

        /// <summary>
        /// Appointment was a no-show.
        /// </summary>
        void AppointmentNoShow(int nPatientId, int nApptId);

        /// <summary>
        /// Appointment clear no-show.
        /// </summary>
        void AppointmentClearNoShow(int nPatientId, int nApptId);

        /// <summary>
        /// Master File values were edited. Let TouchMD know.
        /// </summary>
        void MasterFileEditedTouchMD();

        /// <summary>
        /// Master File values were edited. Let DravaRen know.
        /// </summary>
        void MasterFileEditedDravaRen();

        /// <summary>
        /// Charge was created.
        /// </summary>
        void ChargeCreated(int nPatientId, int nPatientChargeId);
    }
}
