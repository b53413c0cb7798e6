/*
 * Declares inserting and updating document statuses, each made of status text and a disabled flag.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IDocumentStatuses : IDataAccessObject, IDataAccessCacheObject
    {
        [TracingParameterSet(TracingParameter.CurrentDocumentStatuseId)]
        int Insert(
            string strDocumentStatus,
            bool bDisabled
        );
        /// <summary>
        /// The attribute refers to nDocumentStatusID by name, so the string and the parameter must
        /// stay in step.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentDocumentStatuseId, "nDocumentStatusID")]
        void Update(
            int nDocumentStatusID,
            string strDocumentStatus,
            bool bDisabled
        );
    }
}
