/*
 * Lists the quality measures the data layer can name, each tied to an integer code from 1 to 19,
 * with None at 0 standing for no measure.
 */
namespace JaltaLio.DataAccess
{
    /// <summary>
    /// CMS quality measures. The enum value is an internal code, and the measure number appears
    /// only in the name.
    /// </summary>
    public enum Measures
    {
        None = 0,
        CMS_0165_Controlling_High_Blood_Pressure = 1,
        CMS_156v3_Use_of_High_Risk_Medications_in_the_Elderly = 2,
        CMS_68v4_Documentation_of_Current_Medications_in_the_Medical_Record = 3,
        CMS_166v4_Use_of_Imaging_Studies_for_Low_Back_Pain = 4,
        CMS_125v3_Breast_Cancer_Screening = 5,
        /// <summary>
        /// The two CMS_69 members share one measure number but are separate codes, split only by
        /// the age band in their names.
        /// </summary>
        CMS_69_Preventive_Care_and_Screening_BMI_Screening_and_Follow_up_Adults_18_64 = 6,
        CMS_69_Preventive_Care_and_Screening_BMI_Screening_and_Follow_up_Adults_65_and_Older = 7,
        CMS_130v3_Colorectal_Cancer_Screening = 8,
        CMS_124v3_Cervical_Cancer_Screening = 9,
        CMS_138v3_Preventive_Care_and_Screening_Tobacco_Use_Screening_and_Cessation_Intervention = 10,
        /// <summary>
        /// From here to the end the names carry no measure number.
        /// </summary>
        InfluenzaVaccination = 11,
        PainAssessmentAndFollowUp = 12,
        PneumococcalVaccination = 13,
        FunctionalStatusAssessment_51_64 = 14,
        FunctionalStatusAssessment_65 = 15,
        FunctionalStatusAssessment_Over64 = 16,
        PreventiveCareAndScreening = 17,
        ScreeningForDepressionAndFollowUpPlan_Over12 = 18,
        PatientSafetyAllMedicationsReviewed = 19
    }
}
