namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Only value 3 is defined besides None; keep that number, since it is a stored code.
    /// </summary>
    public enum PatientBillsCreatedSource
    {
        None = 0,
        PN_Billing_Service = 3
    }
}
