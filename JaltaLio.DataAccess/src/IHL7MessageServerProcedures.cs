/*
 * Links a message server to procedures, each row carrying a consent template, a consent package
 * and a treatment plan id. Insert adds one link and returns its id. Delete takes only the server
 * id, so it cannot target one link.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IHL7MessageServerProcedures : IDataAccessObject, IDataAccessCacheObject
    {
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "nHL7MessageServerId")]
        int Insert(int hl7messageserverid, int procedureid, int consentdocumenttemplateid, int consentpackageid, int treatmentplanid);
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7MessageServerId, "nHL7MessageServerId")]
        void Delete(int hl7messageserverid);
    }
}
