/*
 * Reads and writes rows of the DocumentTypes table through the inherited Client, with values bound
 * to ?-prefixed placeholders from a dictionary. Get returns the whole table as a named data set,
 * while the other lookups query the table directly by id or by lower-cased type name. Insert and
 * Update run their statement first, then refresh the DocumentTypes data set and clear any cache
 * entry of that name, so later calls to Get see the change.
 */
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class DocumentTypes : DataAccessObject, IDocumentTypes
    {
        /// <summary>
        /// Fetches by data set name rather than by SQL, so what it returns depends on the refresh
        /// that Insert and Update perform after each write.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("DocumentTypes");
        }
        public DataRow GetById(int nId)
        {
            // Selects every column of the single row whose id is bound to ?Id.
            string strSQL = @"SELECT * 
                            FROM DocumentTypes
                            WHERE DocumentTypeId = ?Id";
            Dictionary<string, object> Parameters = new Dictionary<string, object>()
            {
                {"?Id", nId }
            };
            return Client.GetDataRow(strSQL, Parameters);
        }
        public int GetIdByDocumentTypeName(string strDocumentTypeName)
        {
            string strSQL = @"SELECT documenttypeid 
                            FROM DocumentTypes
                            WHERE DocumentTypeName = ?DocumentTypeName";
            // The name is lower-cased before binding, so "Lab Report" is sent as "lab report"; a
            // match therefore needs stored names in lower case or a column that compares without
            // case. A null name throws NullReferenceException at ToLower before any query runs.
            Dictionary<string, object> Parameters = new Dictionary<string, object>()
            {
                {"?DocumentTypeName", strDocumentTypeName.ToLower() }
            };
            return Client.GetValue<int>(strSQL, Parameters);
        }
        public DataRow GetToInsertClinicalDocumentByName(string strDocumentTypeName)
        {
            // Returns only the id, the two storage location ids and the extension, found by
            // lower-cased name in the same way as GetIdByDocumentTypeName.
            string strSQL = @"SELECT documenttypeid, documentstoragelocationid, metadatastoragelocationid, extension
                            FROM DocumentTypes
                            WHERE DocumentTypeName = ?DocumentTypeName";
            Dictionary<string, object> Parameters = new Dictionary<string, object>()
            {
                {"?DocumentTypeName", strDocumentTypeName.ToLower() }
            };
            return Client.GetDataRow(strSQL, Parameters);
        }
        public string GetExtensionById(int nDocumentTypeId)
        {
            // The placeholder here is ?nDocumentTypeId, and the dictionary key repeats that
            // spelling.
            string strSql = "SELECT Extension FROM DocumentTypes WHERE DocumentTypeId = ?nDocumentTypeId";
            Dictionary<string, object> Parameters = new Dictionary<string, object>
            {
                { "?nDocumentTypeId", nDocumentTypeId }
            };
            return Client.GetValue<string>(strSql, Parameters);
        }
        public int Insert(string strDocumentTypeName, string strDocumentTypeDesc, int nDocumentType, string strFileType, string strExtension, int nDocumentStorageLocationId, int nMetaDataStorageLocationId, bool bReadOnlyAtCreation, bool bOpenInExternalApp, bool bAutoPreview, string strRowColor, bool bDisabled, bool bReadOnlyAtCompletion, int nDocumentRetentionRuleId)
        {
            // The column list puts ReadOnlyAtCompletion right after ReadOnlyAtCreation, while in
            // the argument list bReadOnlyAtCompletion follows bDisabled. Each value reaches its
            // column through its placeholder key, not through argument position. The name is
            // stored as given, without the lower-casing that the name lookups apply.
            string strSQL = @"INSERT INTO DocumentTypes (DocumentTypeName, DocumentTypeDesc, DocumentType, FileType, Extension, DocumentStorageLocationId, MetaDataStorageLocationId, ReadOnlyAtCreation, ReadOnlyAtCompletion, OpenInExternalApp, AutoPreview, RowColor, Disabled, DocumentRetentionRuleId) VALUES (?documenttypename,?documenttypedesc,?documenttype,?filetype,?extension,?documentstoragelocationid,?metadatastoragelocationid,?readonlyatcreation,?readonlyatcompletion,?openinexternalapp,?autopreview,?rowcolor,?disabled,?documentretentionruleid)";
            Dictionary<string, object> Parameters = new Dictionary<string, object>()
            {
                {"?documenttypename", strDocumentTypeName}, {"?documenttypedesc", strDocumentTypeDesc}, {"?documenttype", nDocumentType}, {"?filetype", strFileType},{"?extension", strExtension}, {"?documentstoragelocationid", nDocumentStorageLocationId}, {"?metadatastoragelocationid", nMetaDataStorageLocationId}, {"?readonlyatcreation", bReadOnlyAtCreation}, {"?readonlyatcompletion", bReadOnlyAtCompletion}, {"?openinexternalapp", bOpenInExternalApp},{"?autopreview", bAutoPreview},{"?rowcolor", strRowColor},{"?disabled", bDisabled},{"?documentretentionruleid", nDocumentRetentionRuleId}
            };
            // The int that Execute returns is passed back to the caller as the new type's id.
            int nDocumentTypeID = Client.Execute(strSQL, Parameters, 30);
            // The refresh runs only after the insert, so the reloaded data set includes the new
            // row; when CacheClient is null, the ?. skips the clearing.
            Client.DataSetCaching.Update("DocumentTypes");
            Client.CacheClient?.ClearCache("DocumentTypes");
            return nDocumentTypeID;
        }
        public void Update(int nDocumentTypeID, string strDocumentTypeName, string strDocumentTypeDesc, int nDocumentType, string strFileType, string strExtension, int nDocumentStorageLocationId, int nMetaDataStorageLocationId, bool bReadOnlyAtCreation, bool bOpenInExternalApp, bool bAutoPreview, string strRowColor, bool bDisabled, bool bReadOnlyAtCompletion, int nDocumentRetentionRuleId)
        {
            // Every column is overwritten from the arguments, so a caller changing one field must
            // pass the current values of all the others; the row is chosen by ?documenttypeid.
            string strSQL = @"UPDATE DocumentTypes SET DocumentTypeName=?documenttypename, DocumentTypeDesc=?documenttypedesc, DocumentType=?documenttype, FileType=?filetype, Extension=?extension, DocumentStorageLocationId=?documentstoragelocationid, MetaDataStorageLocationId=?metadatastoragelocationid, ReadOnlyAtCreation=?readonlyatcreation, ReadOnlyAtCompletion=?readonlyatcompletion, OpenInExternalApp=?openinexternalapp, AutoPreview=?autopreview, RowColor=?rowcolor, Disabled=?disabled, DocumentRetentionRuleId=?documentretentionruleid WHERE DocumentTypeID=?documenttypeid";
            Dictionary<string, object> Parameters = new Dictionary<string, object>()
            {
                {"?documenttypename", strDocumentTypeName}, {"?documenttypedesc", strDocumentTypeDesc}, {"?documenttype", nDocumentType}, {"?filetype", strFileType}, {"?extension", strExtension}, {"?documentstoragelocationid", nDocumentStorageLocationId}, {"?metadatastoragelocationid", nMetaDataStorageLocationId}, {"?readonlyatcreation", bReadOnlyAtCreation}, {"?readonlyatcompletion", bReadOnlyAtCompletion}, {"?openinexternalapp", bOpenInExternalApp}, {"?autopreview", bAutoPreview}, {"?rowcolor", strRowColor}, {"?disabled", bDisabled}, {"?documentretentionruleid", nDocumentRetentionRuleId}, {"?documenttypeid", nDocumentTypeID}
            };
            Client.Execute(strSQL, Parameters, 30);
            // Same order as in Insert: the data set is refreshed after the write, then the cache
            // is cleared if there is a client.
            Client.DataSetCaching.Update("DocumentTypes");
            Client.CacheClient?.ClearCache("DocumentTypes");
        }}
}
