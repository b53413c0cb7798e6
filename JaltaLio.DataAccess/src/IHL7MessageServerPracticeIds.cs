/*
 * Maps a practice id string to each pair of message server and provider. Insert and Update take
 * the same three values, and Delete takes the server and provider ids, so that pair acts as the
 * key. Update takes no separate row id.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IHL7MessageServerPracticeIds : IDataAccessObject, IDataAccessCacheObject
    {
        [TracingParameterSetAttribute(TracingParameter.CurrentHL7MessageServerPracticeId)]
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "nHL7MessageServerId")]
        int Insert(int nHL7MessageServerId, int nProviderId, string strPracticeId);
        [TracingParameterSetAttribute(TracingParameter.CurrentHL7MessageServerPracticeId)]
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "nHL7MessageServerId")]
        void Update(int nHL7MessageServerId, int nProviderId, string strPracticeId);
        /// <summary>
        /// Needs only the server and provider pair, not the practice string.
        /// </summary>
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "nHL7MessageServerId")]
        void Delete(int nHL7MessageServerId, int nProviderId);
    }
}
