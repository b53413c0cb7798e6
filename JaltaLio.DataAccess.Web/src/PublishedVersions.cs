namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// This is the Web Data Access Client version for PublishedVersions
    /// </summary>
    public class PublishedVersions : DataAccessObject, IPublishedVersions
    {
    }
}
