/*
 * Base contract for data-access objects: each one exposes the client it works through.
 */
namespace JaltaLio.DataAccess
{
    public interface IDataAccessObject
    {
        IDataAccessClient Client
        {
            get;
        }
    }
}
