using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    /// <summary>
    /// Resources an event type uses. bRequired marks a resource the type must have.
    /// </summary>
    public interface IEventTypeResources : IDataAccessObject, IDataAccessCacheObject
    {
        /// <summary>
        /// Traces the new id together with the event type and resource ids.
        /// </summary>
        [TracingParameterSet(TracingParameter.EventTypeResourceId)]
        [TracingParameterReplace(TracingParameter.EventTypeId, "nEventTypeId")]
        [TracingParameterReplace(TracingParameter.ApptResourceId, "nApptResourceId")]
        int Insert(
            int nEventTypeId,
            int nApptResourceId
        );

        [TracingParameterReplace(TracingParameter.EventTypeId, "nEventTypeId")]
        [TracingParameterReplace(TracingParameter.ApptResourceId, "nApptResourceId")]
        void Delete(
            int nEventTypeId,
            int nApptResourceId
        );

        /// <summary>
        /// Changes only the required flag of an existing pair.
        /// </summary>
        [TracingParameterReplace(TracingParameter.EventTypeId, "nEventTypeId")]
        [TracingParameterReplace(TracingParameter.ApptResourceId, "nApptResourceId")]
        void UpdateRequired(
            int nEventTypeId,
            int nApptResourceId,
            bool bRequired
        );
    }
}
