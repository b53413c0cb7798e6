namespace JaltaLio.DataAccess.Database
{
    using Amazon.Runtime;

    /// <summary>
    /// Adds no members of its own. Its behaviour comes from DataAccessObject and ILog.
    /// </summary>
    public class Log : DataAccessObject, ILog
    {
    }
}
