namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Claim result text stored on the invoice (PatientBills.ClaimResult, ClaimResult2).
    /// </summary>
    public static class ClaimResults
    {
        public const string Printed = "Printed";
    }

    /// <summary>
    /// PatientBillsClaimProcessing.Result.
    /// </summary>
    public static class ClaimStatuses
    {
        public const string Success = "Success";
    }

    /// <summary>
    /// PatientBillsClaimProcessing.Action of a claim that was sent.
    /// </summary>
    public static class ClaimMethods
    {
        public const string Print = "Print";
    }
}
