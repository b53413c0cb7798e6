/*
 * Declares access to HL7 error records: list the unprocessed ones for a chosen credential, read
 * one error's full text, and mark a list of them processed.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IHL7Errors : IDataAccessObject
    {
        [TracingParameterReplaceAttribute(TracingParameter.CurrentHL7ErrorId, "nMsgId")]
        void UpdateProcessed(List<int> lstMsgId);
        DataSet GetUnProcessed(int nSeletedCredential);
        string GetErrorTextFullByMsgId(int nMsgId);
    }
}
