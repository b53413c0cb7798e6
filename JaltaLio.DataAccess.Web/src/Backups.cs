/*
 * Declares the Backups data access type with no members of its own.
 */
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class Backups : DataAccessObject, IBackups
    {
    }
}
