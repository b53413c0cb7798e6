namespace JaltaLio.Definitions
{
    /// <summary>
    /// Stored values of treatment plan steps (PatientTPSteps).
    /// </summary>
    public static class ENUM
    {
        /// <summary>
        /// PatientTPSteps.Status: a step is scheduled with 1, a skipped step gets 3, and cleared
        /// steps stay, like completed ones (2), out of the mark-as-skipped update.
        /// </summary>
        public enum TPSTEP_STATUS
        {
            TPSTEP_STATUS_SCHEDULED = 1,
            TPSTEP_STATUS_SKIPPED = 3,
            TPSTEP_STATUS_CLEARED = 5
        }

        /// <summary>
        /// PatientTPSteps.AutomaticallyPerformed; 0 is a step performed by hand.
        /// </summary>
        public enum STEPSTATUS_AUTOCOMPLETED
        {
            YES = 1
        }
    }
}
