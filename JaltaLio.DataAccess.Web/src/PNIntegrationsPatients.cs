using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Web version of <see cref="IPNIntegrationsPatients"/>
    /// </summary>
    public class PNIntegrationsPatients : DataAccessObject, IPNIntegrationsPatients
    {
    }
}
