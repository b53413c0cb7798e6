namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Screen section ids; the values are sparse codes rather than an order, so do not renumber
    /// them.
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
        Rx_Orders_Orders_Requisitions = 2100
    }
}
