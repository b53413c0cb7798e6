namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Origin of a reason entry: desktop client or web, or the appointment reasons.
    /// </summary>
    public enum ReasonType
    {
        Desktop = 0,
        Web = 1,
        Appointment = 2
    }
}
