namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Screen section ids; the values are sparse codes rather than an order, so do not renumber
    /// them. The Stage* members are bit flags combined with | to name the stages a measure's
    /// exclusion applies to; the Section* members name the rule sections a compliance measure
    /// cites, numbered from 9001.
    /// </summary>
    public enum Sections
    {
        None = 0,
        Workflow_Task_List_Clinical_Reminders = 324,
        Patients_Patient_Information = 1000,
        Patients_Patient_Communications_Tasks = 1160,
        Patients_Patient_Communications_Educational_Handouts = 1170,
        Patients_Patient_Communications_Secure_Messaging = 1180,
        Patients_Clinical_Information_Diagnoses = 5020,
        Patients_Clinical_Information_Medications = 5110,
        Patients_Clinical_Information_Allergies = 5160,
        Patients_Clinical_Information_Vital_Signs = 5210,
        Patients_Clinical_Information_Family_History = 5030,
        Patients_Clinical_Information_Social_History = 5220,
        Patients_Clinical_Information_Clinical_Summaries = 5230,
        Patients_Document_Creation = 1400,
        Rx_Orders_Prescription_Writer_Prescription_History = 2010,
        Rx_Orders_Orders_Requisitions = 2100,

        Stage1_Stage2 = 1,
        Stage1_Stage2_2014_CEHRT = 2,
        Stage1_Stage2_2015_CEHRT = 4,
        Stage2_2016 = 8,

        SectionE20 = 9001,
        SectionE24 = 9002,
        SectionE25 = 9003,
        SectionE26 = 9004,
        SectionE28 = 9005,
        SectionEM = 9006,
        Section_16a_Section_17_Section_18 = 9007,
        Section_16a_Section_17b_Section_18 = 9008,
        Section_16a_Section_17b_Section_18_Section_19_34 = 9009,
        Section_16a_Section_17b_Section_18_Section_20 = 9010,
        Section_16a_Section_17c_Section_18_Section_19 = 9011,
        Section_16a_Section_17c_Section_18_Section_20 = 9012,
        Section_16a_Section_17c_Section_18_Section_34a = 9013,
        Section_16a_Section_18_AppixA = 9014,
        Section_16b_Section_18_C2 = 9015,
        Section_16c_Section_17b_Section_18_Section_19 = 9016,
        Section_18_Section_20d = 9017
    }
}
