namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Unit of TimePriorToSendValue of a scheduled email (BirthdayEmails.TimePriorToSendType).
    /// </summary>
    public enum TimePriorToSendType
    {
        Days = 0
    }
}
