/*
 * Declares linking an event type to an appointment resource for autobooking, and removing that
 * link.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IEventTypeAutobook : IDataAccessObject, IDataAccessCacheObject
    {
        /// <summary>
        /// Insert sets the autobook tracing parameter and names both ids by string. Delete is keyed
        /// by the same pair of ids, not by the link's own id.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentEventTypeAutobookId)]
        [TracingParameterReplace(TracingParameter.CurrentEventTypeId, "nEventTypeId")]
        [TracingParameterReplace(TracingParameter.CurrentApptResourceId, "nApptResourceId")]
        int Insert(
            int nEventTypeId,
            int nApptResourceId
        );

        [TracingParameterReplace(TracingParameter.CurrentEventTypeId, "nEventTypeId")]
        [TracingParameterReplace(TracingParameter.CurrentApptResourceId, "nApptResourceId")]
        void Delete(
            int nEventTypeId,
            int nApptResourceId
        );
    }
}
