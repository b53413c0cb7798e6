/*
 * Declares an integration contract scoped by membership user name, and for patient calls also by
 * third-party id. It covers a practice lookup, the highest patient id, patients within a start and
 * end id, one patient or one patient appointment, and updating a patient from a PatientIn.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
    public interface IPNIntegrations : IDataAccessObject
    {
        Practice GetPractice(string membershipUserName, string practiceName);
        int GetMaxPatientId(string membershipUserName);
        List<PatientOut> GetPatients(string membershipUserName, string thirdPartyId, int startPatientId, int endPatientId);
        PatientOut GetPatient(string membershipUserName, string thirdPartyId, int patientId);
        PatientOut GetPatientAppoinment(string membershipUserName, string thirdPartyId, int patientId, int appointmentId);
        void UpdatePatient(string membershipUserName, string thirdPartyId, PatientIn patient);
    }
}
