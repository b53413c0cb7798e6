namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Response status of a Payrix terminal transaction, numbered as PayrixInterface's status
    /// names (0 Pending, 1 Approved).
    /// </summary>
    public enum PayrixTransactionStatus
    {
        Paused = 0,
        Success = 1
    }

    /// <summary>
    /// PatientBillPayments.CCPayment of a payment taken on the Payrix terminal (2), the one
    /// kind that is refunded through the terminal.
    /// </summary>
    public enum PCCommentStatus
    {
        PaxChargePAYRIX = 2
    }

    /// <summary>
    /// Text put before the notes of a terminal payment.
    /// </summary>
    public static class PayrixTransactionComment
    {
        public const string PaxCharge = "PaxCharge";
    }
}
