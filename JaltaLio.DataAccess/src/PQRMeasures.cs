/*
 * Numbers quality measures 1 to 12 in the order of their codes, with no zero member, so a
 * default-initialized field holds 0, which matches no measure. The a and b suffixes split one code
 * into two entries; for example, 0027 becomes 3 and 4.
 */
namespace JaltaLio.DataAccess
{
    public enum PQRMeasures
    {
        NQF_0013_Hyper_tension_Blood_Pressure_Management = 1,
        NQF_0024_Weight_Assessment_and_Counseling_for_Children_and_Adolescents = 2,
        NQF_0027_a_Tobacco_User = 3,
        NQF_0027_b_Tobbaco_Cessation_Counseling = 4,
        NQF_0028_a_Preventive_Care_And_Screening_Pairs_Tobacco_Use_Assessment = 5,
        NQF_0028_b_Preventive_Care_And_Screening_Pairs_Tobacco_Cessation_Intervention = 6,
        NQF_0031_Breast_Cancer_Screening = 7,
        NQF_0032_Cervical_Cancer_Screening = 8,
        NQF_0038_Childhood_Immunization_Status = 9,
        NQF_0041_Preventive_Care_and_Screening_Influenza_Immunization_for_patients_50_Years_Old = 10,
        NQF_0421_a_Adult_Weight_Screening_and_Follow_up_65_years_and_Older = 11,
        NQF_0421_b_Adult_Weight_Screening_and_Follow_up_Between_18_and_64_Years_Old = 12
    }
}
