/*
 * Stores which providers a message server is limited to. Insert adds one server and provider pair
 * and returns its new id. Delete takes only the server id, so it cannot target a single provider.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IHL7MessageServerLimitByProviders : IDataAccessObject, IDataAccessCacheObject
    {
        /// <summary>
        /// The Set attribute names one tracing parameter, and the Replace attribute names another
        /// together with an argument name.
        /// </summary>
        [TracingParameterSetAttribute(TracingParameter.CurrentHL7MessageServerLimitByProviderId)]
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "hl7messageserverid")]
        int Insert(int hl7messageserverid, int Providerid);
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "hl7messageserverid")]
        void Delete(int hl7messageserverid);
    }
}
