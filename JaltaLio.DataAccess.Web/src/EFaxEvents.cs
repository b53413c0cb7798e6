using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Web version of <see cref="IEFaxEvents"/>
    /// </summary>
    public class EFaxEvents : DataAccessObject, IEFaxEvents
    {
    }
}
