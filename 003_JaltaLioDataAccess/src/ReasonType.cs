namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Origin of a reason entry: desktop client or web.
    /// </summary>
    public enum ReasonType
    {
        Desktop = 0,
        Web = 1
    }
}
