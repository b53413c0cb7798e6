/*
 * Assigns a number to each record table. TableNone is 1000 rather than 0 because 0 is
 * TablePatients, so the default value of a Tables field means patients, not none. Numbers run 0 to
 * 47 except 32, which no member uses.
 */
namespace JaltaLio.DataAccess
{
    public enum Tables
    {
        /// <summary>
        /// Listed first but valued 1000; source order does not affect values, and Enum.GetValues
        /// lists it last because it sorts by value.
        /// </summary>
        TableNone = 1000,
        TablePatients = 0,
        TableClinicalVitalSigns = 1,
        TableClinicalAllergies = 2,
        TableClinicalLipoMeasurements = 3,
        TableClinicalTissueExpanders = 4,
        TableClinicalFillVolumeRecords = 5,
        TableClinicalDiagnoses = 6,
        TableClinicalProcedures = 7,
        TableClinicalChiefComplaints = 8,
        TableClinicalPrescriptionDetails = 9,
        TableClinicalInjectables = 10,
        TableClinicalInjectableLots = 11,
        TableClinicalInjectionSites = 12,
        TableClinicalLaserTreatments = 13,
        TableClinicalLaserTreatmentAreas = 14,
        TableClinicalProblems = 15,
        TableClinicalMassages = 16,
        TableTasks = 17,
        TableClinicalOtherProviders = 18,
        TableClinicalDocuments = 19,
        TableClinicalImplants = 20,
        TableClinicalFacials = 21,
        TableClinicalMicroderms = 22,
        TableClinicalPeels = 23,
        TableClinicalWaxings = 24,
        TablePatientPrintouts = 25,
        TablePatientHandouts = 26,
        TablePatientNotes = 27,
        TablePatientCommunications = 28,
        TablePatientTreatmentPlans = 29,
        TableClinicalSurgeries = 30,
        TableClinicalProducts = 31,
        TableClinicalMedications = 33,
        TableClinicalHospitalizations = 34,
        TableClinicalImmunizations = 35,
        TablePendingPrescriptionMessages = 36,
        TableClinicalPastSurgeries = 37,
        TableOrderServices = 38,
        TableClinicalFamilyHistory = 39,
        TableClinicalSocialHistory = 40,

        TableClinicalPathology = 41,

        TableLabsResults = 42,
        TableLabTestsResults = 43,

        TablePrescriptions = 44,

        TableClinicalDocumentAmendments = 45,

        GoogleAdditFields = 46,
        TableClinicalVitaminsSupplements = 47
    }
}
