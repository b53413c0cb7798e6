/*
 * Exposes a cached configuration whose only write sets a URL, a user and a password together.
 */
namespace JaltaLio.DataAccess
{
    public interface IConfigOptumCodeService : IDataAccessObject, IDataAccessCacheObject
    {

        void Update(        
            string url,
            string user,
            string password
        );

    }
}
