/*
 * Declares links between event types and appointment resources. Insert, delete and a required flag
 * are keyed by the event type and resource pair, and there is an existence check for that pair.
 * Lookups return int lists by event type, or by event type and resource type, and further queries
 * work by service facility. A booking update rounds out the set.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IEventTypeResources : IDataAccessObject, IDataAccessCacheObject
    {
        [TracingParameterSet(TracingParameter.CurrentEventTypeResourceId)]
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

        /// <summary>
        /// Changes only the required flag of an existing pair.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentEventTypeId, "nEventTypeId")]
        [TracingParameterReplace(TracingParameter.CurrentApptResourceId, "nApptResourceId")]
        void UpdateRequired(
            int nEventTypeId,
            int nApptResourceId,
            bool bRequired
        );
        /// <summary>
        /// Checks whether a pair exists, using the same key as Insert and Delete.
        /// </summary>
        bool Exists(int nEventTypeId, int nApptResourceId);
        List<int> GetByEventTypeId(int nEventTypeId);
        /// <summary>
        /// ResourceType is passed as an int.
        /// </summary>
        List<int> GetByEventTypeIdAndTypeId(int EventTypeId, int ResourceType);
        DataSet GetByEventTypeIdAndServiceFacilityId(int nEventTypeId, int nServiceFacilityId);
        /// <summary>
        /// nEventTypeId defaults to 0 when the caller leaves it out.
        /// </summary>
        void BookingUpdate(int nEventTypeId = 0);
        DataTable GetInfoByEventTypeId(int nEventTypeId);
        /// <summary>
        /// Takes only a facility id.
        /// </summary>
        DataTable GetNotInFacility(int nServiceFacilityId);
    }
}
