/*
 * Adds no members of its own; DBScripts inherits its Client from DataAccessObject.
 */
namespace JaltaLio.DataAccess.Web
{
    public class DBScripts: DataAccessObject, IDBScripts
    {
    }
}
