/*
 * Reads the document-type list by the name DocumentTypes, creates types with a POST that yields an
 * int, and rewrites them by id with a PUT. Both writes hand a name-keyed dictionary to the
 * inherited Client. After the request returns, they clear the DocumentTypes key, the same string
 * Get reads by.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class DocumentTypes : DataAccessObject, IDocumentTypes
    {
        #region IDataAccessObject Implementation

        public DataSet Get()
        {
            return this.Client.GetDataSetByName("DocumentTypes");
        }

        /// <summary>
        /// Parameter order and dictionary order differ: bReadOnlyAtCompletion is the second-to-last
        /// parameter but follows bReadOnlyAtCreation in the dictionary. Entries are found by key,
        /// so a positional caller must follow the parameter list. Adjacent bools swapped at a call
        /// site still compile.
        /// </summary>
        public int Insert(string strDocumentTypeName, string strDocumentTypeDesc, int nDocumentType, string strFileType, string strExtension, int nDocumentStorageLocationId, int nMetaDataStorageLocationId, bool bReadOnlyAtCreation, bool bOpenInExternalApp, bool bAutoPreview, string strRowColor, bool bDisabled, bool bReadOnlyAtCompletion, int nDocumentRetentionRuleId)
        {
            var dic = new Dictionary<string, object>
            {
                { "strDocumentTypeName", strDocumentTypeName},
                { "strDocumentTypeDesc", strDocumentTypeDesc},
                { "nDocumentType", nDocumentType},
                { "strFileType", strFileType},
                { "strExtension", strExtension},
                { "nDocumentStorageLocationId", nDocumentStorageLocationId},
                { "nMetaDataStorageLocationId", nMetaDataStorageLocationId},
                { "bReadOnlyAtCreation", bReadOnlyAtCreation},
                { "bReadOnlyAtCompletion", bReadOnlyAtCompletion},
                { "bOpenInExternalApp", bOpenInExternalApp},
                { "bAutoPreview", bAutoPreview},
                { "strRowColor", strRowColor},
                { "bDisabled", bDisabled},
                { "nDocumentRetentionRuleId", nDocumentRetentionRuleId}
            };

            var result = this.Client.Execute<int>(@"DocumentTypes", "POST", dic);

            this.Client.CacheClient?.ClearCache("DocumentTypes");

            return result;
        }

        /// <summary>
        /// Takes the same fields as Insert, with nDocumentTypeID first. The id key is added last in
        /// the dictionary, which changes no lookup by key.
        /// </summary>
        public void Update(int nDocumentTypeID, string strDocumentTypeName, string strDocumentTypeDesc, int nDocumentType, string strFileType, string strExtension, int nDocumentStorageLocationId, int nMetaDataStorageLocationId, bool bReadOnlyAtCreation, bool bOpenInExternalApp, bool bAutoPreview, string strRowColor, bool bDisabled, bool bReadOnlyAtCompletion, int nDocumentRetentionRuleId)
        {
            var dic = new Dictionary<string, object>
            {
                { "strDocumentTypeName", strDocumentTypeName},
                { "strDocumentTypeDesc", strDocumentTypeDesc},
                { "nDocumentType", nDocumentType},
                { "strFileType", strFileType},
                { "strExtension", strExtension},
                { "nDocumentStorageLocationId", nDocumentStorageLocationId},
                { "nMetaDataStorageLocationId", nMetaDataStorageLocationId},
                { "bReadOnlyAtCreation", bReadOnlyAtCreation},
                { "bReadOnlyAtCompletion", bReadOnlyAtCompletion},
                { "bOpenInExternalApp", bOpenInExternalApp},
                { "bAutoPreview", bAutoPreview},
                { "strRowColor", strRowColor},
                { "bDisabled", bDisabled},
                { "nDocumentRetentionRuleId", nDocumentRetentionRuleId},
                { "nDocumentTypeID", nDocumentTypeID}
            };

            this.Client.Execute("DocumentTypes", "PUT", dic);

            // Runs only if Execute returned without throwing, and is skipped when CacheClient is
            // null.
            this.Client.CacheClient?.ClearCache("DocumentTypes");
        }

        #endregion
    }
}
