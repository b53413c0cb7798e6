/*
 * Defines the data-access contract for the edit history of a clinical document. Insert records an
 * edit time against a document id and returns an int, and history rows are read by document id.
 * Two getters take nId and return the file storage ids from before an edit and of the new version.
 */
using JaltaLio.Tracing;
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IClinicalDocumentsHistory : IDataAccessObject
    {
        DataSet GetByClinicalDocumentId(int nCDocumentId);

        int Insert(int nCDocumentId, DateTime dtEditedDateTime);
        int GetBeforeEditFileStorageId(int nId);
        int GetNewVersionFileStorageId(int nId);
    }
}
