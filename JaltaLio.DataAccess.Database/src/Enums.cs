namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Stored numbers that are passed on as plain ints.
    /// </summary>
    public static class Enums
    {
        /// <summary>
        /// PatientInsurance.InsuranceType: 0 is the primary medical insurance, 1 the secondary
        /// (the patient list joins them that way).
        /// </summary>
        public static class InsuranceType
        {
            public const int MedicalPrimary = 0;
        }
    }
}
