/*
 * Carries patient data and has no behavior. It holds a practice id, the JaltaLio and MyJaltaLio
 * ids, name, birth date, email and cell phone. It also holds flags for matching and for patient
 * creation, an UnMatchedField string, an HL7Message string, and an Error flag with its
 * ErrorMessage.
 */
using System;
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess
{
    public class MyJaltaLioPatient
    {
        public int PracticeId { get; set; }
        public int JaltaLioId { get; set; }
        public int MyJaltaLioId { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public DateTime DateOfBirth { get; set; }
        public string Email { get; set; }
        public string CellPhone { get; set; }
        public bool ThreeMatchCriteria { get; set; }
        public bool IsThreeMatchMessage { get; set; }
        public bool PerfectMatchRequired { get; set; }
        public string UnMatchedField { get; set; }
        public bool PatientCreationEnabled { get; set; }
        public string HL7Message { get; set; }
        public bool DoNotRequireEmailAuthentication { get; set; }
        public bool Error { get; set; }
        public string ErrorMessage { get; set; }
    }
}
