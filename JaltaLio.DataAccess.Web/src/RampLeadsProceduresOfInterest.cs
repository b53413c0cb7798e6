/*
 * Declares a data access class with no members of its own beyond its base.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class RampLeadsProceduresOfInterest : DataAccessObject, DataAccess.IRampLeadsProceduresOfInterest
    {
    }
}
