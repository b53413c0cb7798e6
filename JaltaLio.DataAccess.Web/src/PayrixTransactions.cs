/*
 * Declares no members of its own; it only combines DataAccessObject with IPayrixTransactions.
 */
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PayrixTransactions : DataAccessObject, IPayrixTransactions
    {
    }
}
