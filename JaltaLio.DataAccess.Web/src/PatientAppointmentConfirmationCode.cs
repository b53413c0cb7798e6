/*
 * Declares no members of its own beyond what DataAccessObject supplies.
 */
namespace JaltaLio.DataAccess.Web
{
    public class PatientAppointmentConfirmationCode : DataAccessObject, IPatientAppointmentConfirmationCode
    {
    }
}
