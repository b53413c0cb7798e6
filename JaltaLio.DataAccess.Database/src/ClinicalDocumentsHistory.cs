/*
 * Builds a clinical document's revision history and records edits. GetByClinicalDocumentId merges
 * the document's creation, each logged edit and its deletion into one list. Edit rows are numbered
 * in date order, and the list is returned newest first. Insert logs an edit by the logged-in user.
 * The two storage getters hand file lookups for a history row to Client.Storage. They use the
 * BeforeEditFileStorageId and NewVersionFileStorageId columns, which this insert does not set.
 */
using System;
using System.Data;

using IO = System.IO;



using JaltaLio.Log;

namespace JaltaLio.DataAccess.Database
{
  public class ClinicalDocumentsHistory : DataAccessObject, IClinicalDocumentsHistory
  {
    public DataSet GetByClinicalDocumentId(int nCDocumentId)
    {
      // Unions three sources. The first is a deletion row with Id 0 and Tag1 0. The second is one
      // row per history entry, with Tag1 set to its new-version storage id. The third is a
      // creation row with Id 0, whose Tag1 is the earliest edit's before-edit storage id. The
      // inner rows are sorted by date ascending. The maximal LIMIT makes MySQL keep that ORDER BY
      // inside the derived table, so @rowHistory, reset to 0 by the cross join, counts in date
      // order. Rows whose Tag1 is 0 get the label 'Deleted' instead of a number. For example,
      // creation, two edits and a deletion yield 1, 2, 3 and Deleted, output in reverse order.
      string sqlCommand = @"SELECT DocumentHistory.Id,
                            DocumentHistory.RevisionNumber,
                            DocumentHistory.RevisionDate,
                            DocumentHistory.CreatedBy,
                            DocumentHistory.Tag1
                        FROM (
                            SELECT History.Id,
                                IF(History.Tag1 = 0, 'Deleted', (@rowHistory := @rowHistory + 1)) AS RevisionNumber,
                                History.RevisionDate,
                                History.CreatedBy,
                                History.Tag1
                            FROM (

                                (SELECT 0 AS Id,
                                    ClinicalDocuments.DeletedDate AS RevisionDate,
                                    CONCAT(Users.FirstName, ' ', Users.LastName) AS CreatedBy,
                                    0 AS Tag1
                                FROM ClinicalDocuments
                                INNER JOIN Users ON(ClinicalDocuments.DeletedUserId = Users.UserId)
                                WHERE ClinicalDocuments.CDocumentId = ?CDocumentId)

                                UNION ALL

                                (SELECT ClinicalDocumentsHistory.Id,
                                    ClinicalDocumentsHistory.EditDate AS RevisionDate,
                                    CONCAT(Users.FirstName, ' ', Users.LastName) AS CreatedBy,
                                    ClinicalDocumentsHistory.newVersionFileStorageId AS Tag1
                                FROM ClinicalDocumentsHistory
                                INNER JOIN Users ON(ClinicalDocumentsHistory.EditUserId = Users.UserId)
                                WHERE ClinicalDocumentId = ?CDocumentId)

                                UNION ALL
    
                                (SELECT 0 AS Id,
                                    ClinicalDocuments.CreatedDate AS RevisionDate,
                                    CONCAT(Users.FirstName, ' ', Users.LastName) AS CreatedBy,
                                    (SELECT beforeEditFileStorageId FROM ClinicalDocumentsHistory WHERE ClinicalDocumentId = ?CDocumentId
                                    ORDER BY ClinicalDocumentsHistory.EditDate ASC LIMIT 1) AS Tag1
                                FROM ClinicalDocuments
                                INNER JOIN Users ON(ClinicalDocuments.CreatedUserId = Users.UserId)
                                WHERE ClinicalDocuments.CDocumentId = ?CDocumentId)

                                ORDER BY RevisionDate ASC LIMIT 18446744073709551615) AS History

                                CROSS JOIN (SELECT @rowHistory := 0) AS Revisions
                            ) AS DocumentHistory
                        ORDER BY DocumentHistory.RevisionDate DESC;";
      // The same ?CDocumentId parameter feeds all four places it appears in the query.
      var parameters = new System.Collections.Generic.Dictionary<string, object>
      {
        { "?CDocumentId", nCDocumentId }
      };
      return Client.GetDataSet(sqlCommand, parameters);
    }

    public int Insert(int nCDocumentId, DateTime dtEditedDateTime)
    {
      // EditDate comes from the caller, but EditUserId comes from Client.LoggedUserId, so the edit
      // is always attributed to the current session's user.
      string sqlCommand = "INSERT INTO ClinicalDocumentsHistory (ClinicalDocumentId, EditDate, EditUserId) VALUES (?CDocumentId, ?EditedDateTime, ?EditUserId);";
      var parameters = new System.Collections.Generic.Dictionary<string, object>
      {
        { "?CDocumentId", nCDocumentId },
        { "?EditedDateTime", dtEditedDateTime },
        { "?EditUserId", Client.LoggedUserId }
      };
      return Client.Execute(sqlCommand, parameters);
    }

    public int GetBeforeEditFileStorageId(int nId)
    {
      // Only the column name and storage folder differ from GetNewVersionFileStorageId. Both pass
      // the table, the Id key column and the row Id, the false flag and the pdf extension.
      return Client.Storage.GetStorageIdBy("ClinicalDocumentsHistory", "Id", nId, "BeforeEditFileStorageId", "ClinicalDocumentsHistory/Before", false, "pdf");
    }

    public int GetNewVersionFileStorageId(int nId)
    {
      return Client.Storage.GetStorageIdBy("ClinicalDocumentsHistory", "Id", nId, "NewVersionFileStorageId", "ClinicalDocumentsHistory/NewVersion", false, "pdf");
    }
  }
}
