/*
 * Lists the measure items of several reporting programs as separate enums, one per program year
 * and stage, each starting with None at 0. Items numbers 26 measures, Items_2014_Stage_1 also has
 * 26 in its own order, and Items_2014_Stage_2 has 31. The two 2015 enums keep the 2014 Stage 2
 * number for each measure they share and leave the rest out. Their values therefore have gaps, and
 * a number means the same measure across those three enums.
 */
namespace JaltaLio.DataAccess
{
    /// <summary>
    /// A name here can carry a different value than in the stage enums; Drug_Interaction_Check is 7
    /// here but 3 in Items_2014_Stage_1. Convert between these enums by name, not by casting the
    /// number.
    /// </summary>
    public enum Items
    {
        None = 0,
        CPOE = 1,
        Generate_And_Transmit_eRx = 2,
        Clinical_Quality_Measures = 3,
        Clinical_Decision_Support = 4,
        Electronic_Copy_of_Patient_Health_Information = 5, 
        Clinical_Summaries = 6,
        Drug_Interaction_Check = 7,
        Record_Demographics = 8,
        Up_To_Date_Problem_List = 9,
        Active_Medication_List = 10,
        Active_Medication_Allergy_List = 11,
        Vitals_BMI_Growth_Charts = 12,
        Record_Smoking_Status = 13,
        Electronic_Exchange_of_Clinical_Information = 14,
        Protect_Electronic_Health_Information = 15,
        Drug_Formulary_Checks = 16,
        Incorporate_Lab_Test_Results = 17, 
        Patient_Lists = 18,
        Clinical_Reminder_65_years_or_older = 19, 
        Clinical_Reminder_5_years_or_younger = 20, 
        Timely_Access = 21,
        Patient_Specific_Education = 22,
        Medication_Reconciliation = 23,
        Transition_of_Care_Summary = 24,
        Immunization_Registries_Data_Submission = 25,
        Syndromic_Surveillance_Data_Submission = 26
    }

    /// <summary>
    /// Has the same 26-value count as Items but a different order. Record_Demographics is 8 in
    /// both, while Clinical_Summaries is 6 in Items and 16 here.
    /// </summary>
    public enum Items_2014_Stage_1
    {
        None = 0,
        CPOE_for_Medication_Orders = 1,
        CPOE_for_Medication_Orders_Alternative_Stage_1 = 2,
        Drug_Interaction_Check = 3,
        Maintain_Problem_List = 4,
        ePrescribing_eRx = 5,
        Active_Medication_List = 6,
        Medication_Allergy_List = 7,
        Record_Demographics = 8,
        Record_Vital_Signs = 9,
        Record_Vital_Signs_Alternative_Stage_1 = 10,
        Record_Vital_Signs_Blood_Pressure_Out_of_Scope = 11,
        Record_Vital_Signs_Height_and_Weight_out_of_Scope = 12,
        Record_Smoking_Status = 13,
        Clinical_Decision_Support_Rule = 14,
        Patient_Electronic_Access = 15,
        Clinical_Summaries = 16, 
        Protect_Electronic_Health_Information = 17,
        Drug_Formulary_Checks = 18,
        Clinical_Lab_Test_Results = 19, 
        Patient_Lists = 20,
        Patient_Reminders = 21, 
        Patient_Specific_Educational_Resources = 22,
        Medication_Reconciliation = 23,
        Transition_of_Care_Summary = 24,
        Immunization_Registries_Data_Submission = 25,
        Syndromic_Surveillance_Data_Submission = 26        
    }

    /// <summary>
    /// Numbers 1 to 31 with no gaps; the 2015 enums below reuse these exact values for the members
    /// they carry.
    /// </summary>
    public enum Items_2014_Stage_2
    {
        None = 0,
        CPOE_for_Medication_Orders = 1,
        CPOE_for_Laboratory_Orders = 2,
        CPOE_for_Radiology_Orders = 3,
        ePrescribing_eRx = 4,
        Record_Demographics = 5,
        Record_Vital_Signs = 6,
        Record_Vital_Signs_Blood_Pressure_Out_of_Scope = 7,
        Record_Vital_Signs_Height_and_Weight_out_of_Scope = 8,
        Record_Smoking_Status = 9,
        Clinical_Decision_Support_Rule_Measure_1 = 10,
        Clinical_Decision_Support_Rule_Measure_2 = 11,
        Patient_Electronic_Access_Measure_1 = 12,
        Patient_Electronic_Access_Measure_2 = 13,
        Clinical_Summaries = 14, 
        Protect_Electronic_Health_Information = 15,
        Clinical_Lab_Test_Results = 16, 
        Patient_Lists = 17,
        Preventive_Care = 18, 
        Patient_Specific_Educational_Resources = 19,
        Medication_Reconciliation = 20,
        Summary_of_Care_Measure_1 = 21,
        Summary_of_Care_Measure_2 = 22,
        Summary_of_Care_Measure_3 = 23,
        Immunization_Registries_Data_Submission = 24,
        Use_Secure_Electronic_Messaging = 25,
        Syndromic_Surveillance_Data_Submission = 26,
        Electronic_Notes = 27, 
        Imaging_Results = 28,
        Family_Health_History = 29,
        Report_Cancer_Cases = 30,
        Report_Specific_Cases = 31
    }

    /// <summary>
    /// Holds only 16 measures plus None, at the same numbers as Items_2014_Stage_2. Values such as
    /// 5 to 9 or 14 are undefined here, and Enum.IsDefined returns false for them.
    /// </summary>
    public enum Items_2015_Stage_1
    {
        None = 0,
        CPOE_for_Medication_Orders = 1,
        CPOE_for_Laboratory_Orders = 2,
        CPOE_for_Radiology_Orders = 3,
        ePrescribing_eRx = 4,
        Clinical_Decision_Support_Rule_Measure_1 = 10,
        Clinical_Decision_Support_Rule_Measure_2 = 11,
        Patient_Electronic_Access_Measure_1 = 12,
        Patient_Electronic_Access_Measure_2 = 13,
        Protect_Electronic_Health_Information = 15,
        Patient_Specific_Educational_Resources = 19,
        Medication_Reconciliation = 20,
        Summary_of_Care_Measure_2 = 22,
        Immunization_Registries_Data_Submission = 24,
        Use_Secure_Electronic_Messaging = 25,
        Syndromic_Surveillance_Data_Submission = 26,
        Report_Specific_Cases = 31
    }

    /// <summary>
    /// Has the same values as Items_2015_Stage_1 but different spelling, such as
    /// CPOE_For_Medication_Orders and EPrescribing_ERx. Enum.Parse is case sensitive by default, so
    /// a name stored from one of these two enums may not parse in the other.
    /// </summary>
    public enum Items_2015_Stage_2
    {
        None = 0,
        CPOE_For_Medication_Orders = 1,
        CPOE_For_Laboratory_Orders = 2,
        CPOE_For_Radiology_Orders = 3,
        EPrescribing_ERx = 4,
        Clinical_Decision_Support_Rule_Measure_1 = 10,
        Clinical_Decision_Support_Rule_Measure_2 = 11,
        Patient_Electronic_Access_Measure_1 = 12,
        Patient_Electronic_Access_Measure_2 = 13,
        Protect_Electronic_Health_Information = 15,
        Patient_Specific_Educational_Resources = 19,
        Medication_Reconciliation = 20, 
        Summary_of_Care_Measure_2 = 22,
        Immunization_Registries_Data_Submission = 24,
        Use_Secure_Electronic_Messaging = 25,
        Syndromic_Surveillance_Data_Submission = 26,
        Report_Specific_Cases = 31
    }
}
