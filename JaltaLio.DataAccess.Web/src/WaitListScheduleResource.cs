/*
 * Adds no members of its own to DataAccessObject for IWaitListScheduleResource.
 */
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class WaitListScheduleResource : DataAccessObject, IWaitListScheduleResource
    {
    }
}
