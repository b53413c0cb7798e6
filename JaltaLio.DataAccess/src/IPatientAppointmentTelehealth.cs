/*
 * Declares reading and starting telehealth for a patient appointment, each returning a single
 * DataRow.
 */
namespace JaltaLio.DataAccess
{
    public interface IPatientAppointmentTelehealth : IDataAccessObject
    {
        System.Data.DataRow GetByPatientAppointmentId(int nPatientAppointmentId);
        System.Data.DataRow StartByPatientAppointmentId(int nPatientAppointmentId);
    }
}
