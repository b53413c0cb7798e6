/*
 * Links a message server to referral sources and their items. Insert adds one source and item pair
 * for a server and returns its id. Delete takes only the server id.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IHL7MessageServerReferralSources : IDataAccessObject, IDataAccessCacheObject
    {
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "hl7messageserverid")]
        int Insert(int hl7messageserverid, int RefSourceId, int RefSourceItemId);
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "hl7messageserverid")]
        void Delete(int hl7messageserverid);
    }
}
