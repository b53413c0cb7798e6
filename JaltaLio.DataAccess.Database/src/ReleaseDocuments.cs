/*
 * Records which clinical documents, or single pages of them, went out with a release, and reads
 * them back as a table shaped for a list view. Insert adds one row per document or page. The query
 * joins those rows to the document, its type and, when a page was chosen, the page row.
 */
using JaltaLio.DataAccess.Database.Common;
using JaltaLio.Log;
using JaltaLio.Tracing;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ReleaseDocuments : DataAccessObject, IReleaseDocuments
    {
        /// <summary>
        /// A DocumentPageId of zero or less marks a whole-document entry; the list query treats it
        /// as a page only when it is positive and matches an existing page row.
        /// </summary>
        public void Insert(int nReleaseHistoryId, int nDocumentId, int nDocumentPageId)
        {
            string strSQL =
                "INSERT INTO ReleaseDocuments (ReleaseHistoryId, DocumentId, DocumentPageId) VALUES (?ReleaseHistoryId, ?DocumentId, ?DocumentPageId)";

            var args = new Dictionary<string, object>()
            {
                {"?ReleaseHistoryId", nReleaseHistoryId},
                {"?DocumentId", nDocumentId},
                {"?DocumentPageId", nDocumentPageId}
            };

            this.Client.Execute(strSQL, args);
        }

        /// <summary>
        /// Leaves out documents whose DeletedUserId is nonzero and orders by newest DocumentDate,
        /// then type name. Tag7 and Tag8 are 0 when no page row matched, since the page join is a
        /// LEFT JOIN.
        /// </summary>
        public DataTable GetForListViewByReleaseHistoryId(int nReleaseHistoryId)
        {
            // Example: a document described as Lab Result whose page id maps to page 3 shows Lab
            // Result (Page 3); with page id 0 it shows Lab Result. rowformat is |sn| for a sticky
            // note plus |fg:color| unless the type color is black or empty, so a red, sticky-noted
            // type gives |sn||fg:red|.
            string strSQL =
            @"
            SELECT
                RelDoc.ReleaseHistoryId,
                RelDoc.DocumentId AS CDocumentId,
                RelDoc.DocumentPageId,
                IF(RelDoc.DocumentPageId > 0 && IFNULL(ClinDocPage.Id, 0) > 0, CONCAT(ClinDoc.Description, ' (Page ', ClinDocPage.PageNumber, ')'), ClinDoc.Description) AS description,
                DocumentTypes.documenttypeName,
                ClinDoc.createddate,
                ClinDoc.documentdate,
                ClinDoc.tabname,
                ClinDoc.taskdesc,
                CONCAT(
                    IF(ClinDoc.HasStickyNote, '|sn|', ''),
                    IF(DocumentTypes.RowColor = 'black' OR DocumentTypes.RowColor = '', '', CONCAT('|fg:', DocumentTypes.RowColor, '|'))
                ) AS rowformat,
                ClinDoc.FileStorageId AS Tag3,
                ClinDoc.Pages AS Tag4,
                ClinDoc.Header AS Tag5,
                ClinDoc.AssignedUserId AS Tag6,
                IFNULL(ClinDocPage.Id, 0) AS Tag7,
                IFNULL(ClinDocPage.PageStorageId, 0) AS Tag8
            FROM ReleaseDocuments AS RelDoc
            INNER JOIN ClinicalDocuments AS ClinDoc ON(ClinDoc.CDocumentId = RelDoc.DocumentId)
            INNER JOIN DocumentTypes ON(DocumentTypes.DocumentTypeId = ClinDoc.DocumentTypeId)
            LEFT JOIN ClinicalDocumentsPages AS ClinDocPage ON(ClinDocPage.Id = RelDoc.DocumentPageId)
            WHERE RelDoc.ReleaseHistoryId = ?ReleaseHistoryId
            AND ClinDoc.DeletedUserId = 0
            ORDER BY ClinDoc.DocumentDate DESC, DocumentTypes.DocumentTypeName
            ";

            var args = new Dictionary<string, object>()
            {
                {"?ReleaseHistoryId", nReleaseHistoryId}
            };

            return Client.GetDataTable(strSQL, args);
        }
    }
}
