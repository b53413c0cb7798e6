/*
 * Declares linking an event type to a service facility and removing that link. Insert sets the
 * link's tracing parameter, and Delete is keyed by the same id pair.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IEventTypeServiceFacilities : IDataAccessObject, IDataAccessCacheObject
    {
        [TracingParameterSet(TracingParameter.CurrentEventTypeServiceFacilityId)]
        [TracingParameterReplace(TracingParameter.CurrentEventTypeId, "nEventTypeId")]
        [TracingParameterReplace(TracingParameter.CurrentServiceFacilityId, "nServiceFacilityId")]
        int Insert(
            int nEventTypeId,
            int nServiceFacilityId
        );

        /// <summary>
        /// Both attributes name their parameters by string, so renaming either parameter means
        /// updating the attribute as well.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentEventTypeId, "nEventTypeId")]
        [TracingParameterReplace(TracingParameter.CurrentServiceFacilityId, "nServiceFacilityId")]
        void Delete(
            int nEventTypeId,
            int nServiceFacilityId
        );        
    }
}
