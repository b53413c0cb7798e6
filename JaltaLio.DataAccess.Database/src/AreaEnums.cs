namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// ApptResources.ResourceType: people, rooms and equipment that an appointment books.
    /// </summary>
    public enum ApptResourceType
    {
        Person = 0,
        Room = 1,
        Equipment = 2
    }

    /// <summary>
    /// Tasks.Status, as the task list spells it out (0 Pending, 1 Completed, 2 Cleared).
    /// </summary>
    public enum TaskStatus : byte
    {
        Pending = 0,
        Completed = 1,
        Cleared = 2
    }

    /// <summary>
    /// Discount kinds as they come in, numbered as BillingDiscountTypes and the promotional
    /// discount types number them (0 percent, 1 amount, 2 amount per item); PatientDiscounts.Insert
    /// turns them into the stored PatientDiscountScheme ids (2, 4, 6).
    /// </summary>
    public enum PatientDiscountType
    {
        Percent = 0,
        Amount = 1,
        PerItem = 2
    }

    /// <summary>
    /// Kinds of chart data a CQM query returns; the value tags each row and orders the groups.
    /// </summary>
    public enum CQMClinicalDataType
    {
        DiagnosisActive = 1,
        LaboratoryTestResult = 2,
        MedicationOrder = 3,
        Procedure = 4,
        SmokingStatus = 5,
        VitalSigns = 6
    }

    /// <summary>
    /// HL7MessageServers.ServiceType of the interfaces the code tells apart (9 is the patient
    /// portal server that carries the extra ids, 10 the PelraTo interface). The interface engines
    /// after it take numbers the code uses for no other server.
    /// </summary>
    public enum ServiceType
    {
        MyPrinoRix = 9,
        PelraTo = 10,
        Actions = 14,
        AVA = 15,
        ezCare = 16,
        NewCropHL7Service = 17
    }

    /// <summary>
    /// Which insurance of an invoice a claim is for: the first (PatientInsuranceId) or the second.
    /// </summary>
    public static class InsuranceTypes
    {
        public const int PatientInsurance = 1;
        public const int PatientInsurance2 = 2;
    }
}
