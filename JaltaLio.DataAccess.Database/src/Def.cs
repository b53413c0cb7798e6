namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Definitions the HL7 segments share with the patient screens.
    /// </summary>
    public static class Def
    {
        /// <summary>
        /// PatientConsent.PreferredContactMethod, as the waiting list and Ramp leads spell it out
        /// (0 cell, 1 work, 2 home, 3 email).
        /// </summary>
        public enum ContactMethodPreferred
        {
            Cell = 0,
            Work = 1,
            Home = 2,
            Email = 3
        }
    }
}
