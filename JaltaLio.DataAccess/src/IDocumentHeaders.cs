/*
 * Declares a lookup of a document header's storage id, plus inserting and updating a header's name
 * and disabled flag.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IDocumentHeaders : IDataAccessObject, IDataAccessCacheObject
    {
        int GetStorageIdById(int nDocumentHeaderId);

        [TracingParameterSet(TracingParameter.CurrentDocumentHeaderId)]
        int Insert(
            string strDocName,
            bool bDisabled
        );

        /// <summary>
        /// Update takes nIndex rather than a header id and, unlike Insert, carries no tracing
        /// attribute.
        /// </summary>
        void Update(
            string strDocName,
            bool bDisabled,
            int nIndex
        );
    }
}
