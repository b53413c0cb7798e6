/*
 * Adds no members of its own. Everything it offers comes from DataAccessObject.
 */
using JaltaLio.DataAccess.Web.Common;
using System.ServiceModel;

namespace JaltaLio.DataAccess.Web
{
    public class BookerSync : DataAccessObject, IBookerSync
    {

    }
}
