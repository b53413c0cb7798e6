namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Fixed labels and statuses written by the payment integrations.
    /// </summary>
    public static class ApplicationConstants
    {
        public static class PaymentType
        {
            public const string PAYMENT_TYPE_PAYMENT = "Payment";
        }

        public static class PatientBillPayments
        {
            public const string PaymentCashierNameWalnut = "Walnut";
        }

        public static class WalnutBill
        {
            /// <summary>
            /// Bill statuses as Walnut sends them and Walnut.Bills.BillStatus stores them, spelled as JaltaLio.DataAccess's WalnutBillStatuses
            /// (a new bill starts as INCOMPLETE).
            /// </summary>
            public static class Status
            {
                public const string Incomplete = "INCOMPLETE";
                public const string Processing = "PROCESSING";
                public const string Confirming = "CONFIRMING";
                public const string Completed = "COMPLETED";
                public const string PartiallyRefunded = "PARTIALLY_REFUNDED";
                public const string Refunded = "REFUNDED";
                public const string Cancelled = "CANCELED";
            }
        }
    }
}
