using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Client for the per-document edit log; entries are only read and inserted, and the class has
    /// no update method.
    /// </summary>
    public class ClinicalDocumentsHistory : DataAccessObject, IClinicalDocumentsHistory
    {
        #region Methods

        #region Get

        /// <summary>
        /// Query the logs history data for a given document.
        /// </summary>
        /// <param name="nCDocumentId">The Document Id</param>
        /// <returns>The logs for that document</returns>
        public DataSet GetByClinicalDocumentId(int nCDocumentId)
        {
            // Only the document Id is sent; all log rows for that document come back.
            var parameters = new Dictionary<string, object>
            {
                { "nCDocumentId", nCDocumentId }
            };

            // Returns a DataSet shaped by the service.
            return Client.GetDataSet("ClinicalDocumentsHistory/GetByClinicalDocumentId",
                HttpMethods.GET, parameters);
        }
        #endregion

        #region Insert

        /// <summary>
        /// Inserts a new row in the loogs history database table on a document edit.
        /// </summary>
        /// <param name="nCDocumentId">The Document Id</param>
        /// <param name="dtEditedDateTime">The date and time when the document changed</param>
        /// <returns>The new created ClinicalDocumentHistory Id</returns>
        public int Insert(int nCDocumentId, DateTime dtEditedDateTime)
        {
            // The edit time is supplied by the caller, not stamped by the client.
            var parameters = new Dictionary<string, object>
            {
                { "nCDocumentId", nCDocumentId },
                { "dtEditedDateTime", dtEditedDateTime }
            };

            // Unlike most scalar calls here, this omits WebExecuteType, so how the int is read
            // depends on Client's default for Execute<int>.
            return Client.Execute<int>("ClinicalDocumentsHistory", HttpMethods.POST, parameters);
        }
        #endregion

        #region Updates

        //We do not have any Update on this table so no method here
        #endregion

        public int GetBeforeEditFileStorageId(int nId)
        {
            // nId is the history entry's Id, not a document Id.
            var parameters = new Dictionary<string, object>
            {
                { "nId", nId }
            };

            // Gives the storage Id of the file as it was before the edit, so the earlier version
            // can be opened.
            return Client.Execute<int>("ClinicalDocumentsHistory/GetBeforeEditFileStorageId",
                HttpMethods.GET, parameters, WebExecuteType.GetOne);
        }

        public int GetNewVersionFileStorageId(int nId)
        {
            // Same history entry Id as GetBeforeEditFileStorageId.
            var parameters = new Dictionary<string, object>
            {
                { "nId", nId }
            };

            // Gives the storage Id of the file written by the edit; together with the before value
            // it brackets one change.
            return Client.Execute<int>("ClinicalDocumentsHistory/GetNewVersionFileStorageId",
                HttpMethods.GET, parameters, WebExecuteType.GetOne);
        }
        #endregion
    }
}
