/*
 * Categories of clinical patient data, numbered 0 to 5 from Diagnosis.
 */
namespace JaltaLio.DataAccess
{
    public enum Patient_Data
    {
        Diagnosis = 0,
        Procedures = 1,
        VitalSigns = 2,
        Medications = 3,
        LabResults = 4,
        SocialHistory = 5
    }
}
