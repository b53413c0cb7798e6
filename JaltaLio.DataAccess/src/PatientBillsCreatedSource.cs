namespace JaltaLio.DataAccess
{
    /// <summary>
    /// The values are stored codes; keep the numbers.
    /// </summary>
    public enum PatientBillsCreatedSource
    {
        None = 0,
        Insert = 1,
        InsertFromBilling = 2,
        PN_Billing_Service = 3
    }
}
