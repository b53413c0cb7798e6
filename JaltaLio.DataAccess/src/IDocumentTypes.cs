/*
 * Declares inserting and updating document types. Each type carries a name, description, type
 * code, file type and extension, and storage location ids for the document and for its metadata.
 * It also holds read-only-at-creation and read-only-at-completion flags, external-app and
 * auto-preview flags, a row colour, a disabled flag and a retention rule id.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IDocumentTypes : IDataAccessObject, IDataAccessCacheObject
    {
        [TracingParameterSet(TracingParameter.CurrentDocumentTypeId)]
        int Insert(
            string strDocumentTypeName,
            string strDocumentTypeDesc,
            int nDocumentType,
            string strFileType,
            string strExtension,
            int nDocumentStorageLocationId,
            int nMetaDataStorageLocationId,
            bool bReadOnlyAtCreation,
            bool bOpenInExternalApp,
            bool bAutoPreview,
            string strRowColor,
            bool bDisabled,
            bool bReadOnlyAtCompletion,
            int nDocumentRetentionRuleId
        );
        /// <summary>
        /// Update repeats Insert's fields in the same order after the id, so a new field must be
        /// added to both in the same place. Several neighbouring parameters share a type, which
        /// means swapped arguments still compile.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentDocumentTypeId, "nDocumentTypeID")]
        void Update(
            int nDocumentTypeID,
            string strDocumentTypeName,
            string strDocumentTypeDesc,
            int nDocumentType,
            string strFileType,
            string strExtension,
            int nDocumentStorageLocationId,
            int nMetaDataStorageLocationId,
            bool bReadOnlyAtCreation,
            bool bOpenInExternalApp,
            bool bAutoPreview,
            string strRowColor,
            bool bDisabled,
            bool bReadOnlyAtCompletion,
            int nDocumentRetentionRuleId
        );
    }
}
