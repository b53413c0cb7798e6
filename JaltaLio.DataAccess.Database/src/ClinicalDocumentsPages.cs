/*
 * Reads and writes the page rows of clinical documents, each joined to its document, type and
 * patient so that filters can use those columns. Every read appends a WHERE part to the shared
 * Select text, and GetByPatientId and GetBySearch share the filter, order and limit helpers with
 * their Count twins, which wrap the same WHERE in count so that a total and its paged rows agree.
 * Pages are soft-deleted by writing the deleting user's id to DeletedUserId, with 0 meaning live,
 * while DeleteByClinicalDocumentIdAndPage removes rows outright. Page images live in storage and
 * are reached through PageStorageId, which is made on first request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// The pages of clinical documents (ClinicalDocumentsPages: Id, CDocumentId, PageNumber,
    /// CreatedDateTime, Extension, PageStorageId, DeletedUserId). A page is soft-deleted like its
    /// document, so the reads take a flag for deleted pages.
    /// </summary>
    public class ClinicalDocumentsPages : DataAccessObject, IClinicalDocumentsPages
    {
        /// <summary>
        /// The inner join drops pages whose document row is gone, while the left joins keep pages
        /// whose document has no type or patient rows. Patients and PatientPersonalInfo are joined
        /// only so searchWhere can test DOB and Sex.
        /// </summary>
        private const string Select = @"SELECT ClinicalDocumentsPages.*, ClinicalDocuments.PatientId, ClinicalDocuments.Description,
                    ClinicalDocuments.DocumentDate, ClinicalDocuments.TabName, DocumentTypes.DocumentTypeName
                FROM ClinicalDocumentsPages
                    INNER JOIN ClinicalDocuments ON (ClinicalDocuments.CDocumentId = ClinicalDocumentsPages.CDocumentId)
                    LEFT JOIN DocumentTypes ON (DocumentTypes.DocumentTypeId = ClinicalDocuments.DocumentTypeId)
                    LEFT JOIN Patients ON (Patients.PatientId = ClinicalDocuments.PatientId)
                    LEFT JOIN PatientPersonalInfo ON (PatientPersonalInfo.PatientId = ClinicalDocuments.PatientId)";

        public DataSet GetByIds(List<int> nIds)
        {
            // An empty or null list returns a DataSet with no tables, not one with an empty table,
            // and never reaches the database.
            if (nIds == null || nIds.Count == 0) return new DataSet();
            // The ??Ids name is bound to the whole list, unlike the single-value ?-prefixed names.
            return Client.GetDataSet(Select + " WHERE ClinicalDocumentsPages.Id IN (??Ids) ORDER BY ClinicalDocumentsPages.Id",
                new Dictionary<string, object> { { "??Ids", nIds } });
        }

        public DataSet GetByClinicalDocumentId(int nCDocumentId, bool bShowDeleted = false)
        {
            // Unlike filter, only the page's own DeletedUserId is tested here; the document's
            // deletion state is not checked.
            return Client.GetDataSet(Select + " WHERE ClinicalDocumentsPages.CDocumentId = ?CDocumentId" +
                (bShowDeleted ? "" : " AND ClinicalDocumentsPages.DeletedUserId = 0") + " ORDER BY ClinicalDocumentsPages.PageNumber",
                new Dictionary<string, object> { { "?CDocumentId", nCDocumentId } });
        }

        /// <summary>
        /// nPage counts from 1; a page size of 0 or less returns every row.
        /// </summary>
        public DataSet GetByPatientId(int nPatientId, bool bUseAnd, string strDocTypes, string strTabValues, bool bShowDeleted, bool bOrderByProcedure, int nPage, int nPageSize, bool bSortForTabPhotos)
        {
            var parameters = new Dictionary<string, object> { { "?PatientId", nPatientId } };
            // filter both returns the conditions and adds their list parameters to the same
            // dictionary, so it must run before the query is sent.
            string strWhere = " WHERE ClinicalDocuments.PatientId = ?PatientId" + filter(parameters, bUseAnd, strDocTypes, strTabValues, bShowDeleted);
            // Tab-photo sorting uses the same by-document order as procedure sorting.
            return Client.GetDataSet(Select + strWhere + order(bOrderByProcedure || bSortForTabPhotos) + limit(parameters, nPage, nPageSize), parameters);
        }

        public int CountByPatientId(int nPatientId, bool bUseAnd, string strDocTypes, string strTabValues, bool bShowDeleted)
        {
            var parameters = new Dictionary<string, object> { { "?PatientId", nPatientId } };
            // The WHERE is built exactly as in GetByPatientId, so the count matches the unpaged
            // row total.
            string strWhere = " WHERE ClinicalDocuments.PatientId = ?PatientId" + filter(parameters, bUseAnd, strDocTypes, strTabValues, bShowDeleted);
            return Client.GetValue<int>(count(strWhere), parameters);
        }

        /// <summary>
        /// Pages of all patients, by document type and tab, patient sex and age. The photo masks,
        /// race, body measures, treatments and tags name data the practice schema does not hold for
        /// pages, so they do not narrow the result.
        /// </summary>
        public DataSet GetBySearch(bool bUseAnd, string strDocTypes, string strTabValues,
                            bool bShowDeleted, bool bOrderByProcedure, int nPage, int nPageSize,
                            bool bBefore, bool bAfter, bool bMedical, bool bOffice, bool bInternet, bool bFemale, bool bMale,
                            string strRace,
                            int nAgeFrom, int nAgeTo, int nHeightFrom, int nHeightTo, int nWeightFrom, int nWeightTo, int nBmiFrom, int nBmiTo, int nBsaFrom, int nBsaTo, int nBodyFatFrom, int nBodyFatTo,
                            string strProcedure, bool bProcedureAnd, string strSurgery, bool bSurgeryAnd, string strLaser, bool bLaserAnd, string strInjectable, bool bInjectableAnd, string strTag1, bool bTag1And, string strTag2, bool bTag2And, string strTag3, bool bTag3And, string strTag4, bool bTag4And, string strTag5, bool bTag5And, string strTag6, bool bTag6And, string strTag7, bool bTag7And, string strTag8, bool bTag8And)
        {
            var parameters = new Dictionary<string, object>();
            // The photo, race, measure, treatment and tag arguments are not passed on, so they
            // change neither the rows nor the count.
            string strWhere = searchWhere(parameters, bUseAnd, strDocTypes, strTabValues, bShowDeleted, bFemale, bMale, nAgeFrom, nAgeTo);
            return Client.GetDataSet(Select + strWhere + order(bOrderByProcedure) + limit(parameters, nPage, nPageSize), parameters);
        }

        public int CountBySearch(bool bUseAnd, string strDocTypes, string strTabValues,
                            bool bShowDeleted,
                            bool bBefore, bool bAfter, bool bMedical, bool bOffice, bool bInternet, bool bFemale, bool bMale,
                            string strRace,
                            int nAgeFrom, int nAgeTo, int nHeightFrom, int nHeightTo, int nWeightFrom, int nWeightTo, int nBmiFrom, int nBmiTo, int nBsaFrom, int nBsaTo, int nBodyFatFrom, int nBodyFatTo,
                            string strProcedure, bool bProcedureAnd, string strSurgery, bool bSurgeryAnd, string strLaser, bool bLaserAnd, string strInjectable, bool bInjectableAnd, string strTag1, bool bTag1And, string strTag2, bool bTag2And, string strTag3, bool bTag3And, string strTag4, bool bTag4And, string strTag5, bool bTag5And, string strTag6, bool bTag6And, string strTag7, bool bTag7And, string strTag8, bool bTag8And)
        {
            var parameters = new Dictionary<string, object>();
            // No order or limit is added here, so the count covers every match, not one page.
            string strWhere = searchWhere(parameters, bUseAnd, strDocTypes, strTabValues, bShowDeleted, bFemale, bMale, nAgeFrom, nAgeTo);
            return Client.GetValue<int>(count(strWhere), parameters);
        }

        public DataRow GetById(int nId)
        {
            return Client.GetDataRow(Select + " WHERE ClinicalDocumentsPages.Id = ?Id", new Dictionary<string, object> { { "?Id", nId } });
        }

        public int GetClinicalDocumentIdById(int nId)
        {
            // Deleted pages are still found, since DeletedUserId is not tested.
            return Client.GetValue<int>("SELECT CDocumentId FROM ClinicalDocumentsPages WHERE Id = ?Id", new Dictionary<string, object> { { "?Id", nId } });
        }

        public int GetIdByClinicalDocumentIdAndPage(int nCDocumentId, int nPageNumber)
        {
            return Client.GetValue<int>("SELECT Id FROM ClinicalDocumentsPages WHERE CDocumentId = ?CDocumentId AND PageNumber = ?PageNumber",
                new Dictionary<string, object> { { "?CDocumentId", nCDocumentId }, { "?PageNumber", nPageNumber } });
        }

        /// <summary>
        /// The storage id of the page image; made on first use, with the page's extension.
        /// </summary>
        public int GetPageStorageId(int nId)
        {
            // The extension is read first because storage needs it when it creates a new entry.
            string strExtension = Client.GetValue<string>("SELECT Extension FROM ClinicalDocumentsPages WHERE Id = ?Id", new Dictionary<string, object> { { "?Id", nId } });
            return Client.Storage.GetStorageIdBy("ClinicalDocumentsPages", "Id", nId, "PageStorageId", "ClinicalDocumentsPages/Page", true, strExtension);
        }

        /// <summary>
        /// True when every page id given belongs to the same patient (an empty list counts as one).
        /// </summary>
        public bool HaveSamePatientIdByIds(List<int> nIds)
        {
            if (nIds == null || nIds.Count == 0) return true;
            // Ids that match no row add no patient, so a list of unknown ids gives a count of 0
            // and returns true; two patients give 2 and return false.
            return Client.GetValue<int>(@"SELECT COUNT(DISTINCT ClinicalDocuments.PatientId) FROM ClinicalDocumentsPages
                    INNER JOIN ClinicalDocuments ON (ClinicalDocuments.CDocumentId = ClinicalDocumentsPages.CDocumentId)
                WHERE ClinicalDocumentsPages.Id IN (??Ids)", new Dictionary<string, object> { { "??Ids", nIds } }) <= 1;
        }

        [TracingParameterSet(TracingParameter.CurrentClinicalDocumentsPageId)]
        public int Insert(int nCDocumentId, int nPageNumber, DateTime dtCreatedDateTime, string strExtension)
        {
            // A new page starts live with no image; PageStorageId 0 is filled in later by
            // GetPageStorageId.
            return Client.Execute(@"INSERT INTO ClinicalDocumentsPages (CDocumentId, PageNumber, CreatedDateTime, Extension, PageStorageId, DeletedUserId)
                VALUES (?CDocumentId, ?PageNumber, ?CreatedDateTime, ?Extension, 0, 0)",
                new Dictionary<string, object> { { "?CDocumentId", nCDocumentId }, { "?PageNumber", nPageNumber }, { "?CreatedDateTime", dtCreatedDateTime }, { "?Extension", strExtension } });
        }

        public void UpdateExtensionById(int nId, string strExtension)
        {
            Client.Execute("UPDATE ClinicalDocumentsPages SET Extension = ?Extension WHERE Id = ?Id",
                new Dictionary<string, object> { { "?Id", nId }, { "?Extension", strExtension } });
        }

        /// <summary>
        /// Gives the target document a page row for each live page of the source, pointing at a
        /// copy of the page image.
        /// </summary>
        public void Copy(int nCDocumentIdFrom, int nCDocumentIdTo)
        {
            // Only live pages of the source are copied; soft-deleted pages are skipped.
            foreach (DataRow drPage in GetByClinicalDocumentId(nCDocumentIdFrom, false).Tables[0].Rows)
            {
                // Insert's return value is used as the new page's id.
                int nNewId = Insert(nCDocumentIdTo, Convert.ToInt32(drPage["PageNumber"]), Convert.ToDateTime(drPage["CreatedDateTime"]), Convert.ToString(drPage["Extension"]));
                // A source page with no stored image keeps the new page at PageStorageId 0, so no
                // empty storage entry is made for it.
                if (Convert.ToInt32(drPage["PageStorageId"]) > 0)
                {
                    // GetPageStorageId makes the target's storage entry, and the source image is
                    // then copied into it.
                    Client.Storage.Copy(Convert.ToInt32(drPage["PageStorageId"]), GetPageStorageId(nNewId));
                }
            }
        }

        [TracingParameterReplace(TracingParameter.CurrentClinicalDocumentsPageId, "nId")]
        public void Delete(int nId)
        {
            // Recording the logged-in user both marks the page deleted and notes who did it, since
            // any nonzero value hides the page from the default reads.
            Client.Execute("UPDATE ClinicalDocumentsPages SET DeletedUserId = ?UserId WHERE Id = ?Id",
                new Dictionary<string, object> { { "?Id", nId }, { "?UserId", Client.LoggedUserId } });
        }

        [TracingParameterReplace(TracingParameter.CurrentClinicalDocumentsPageId, "nId")]
        public void Undelete(int nId)
        {
            Client.Execute("UPDATE ClinicalDocumentsPages SET DeletedUserId = 0 WHERE Id = ?Id", new Dictionary<string, object> { { "?Id", nId } });
        }

        public void UndeleteByClinicalDocument(int nCDocumentId)
        {
            // This restores every page of the document, including pages that were deleted one by
            // one.
            Client.Execute("UPDATE ClinicalDocumentsPages SET DeletedUserId = 0 WHERE CDocumentId = ?CDocumentId",
                new Dictionary<string, object> { { "?CDocumentId", nCDocumentId } });
        }

        /// <summary>
        /// Removes the pages past the document's page count, so the pages 1 to nPages stay.
        /// </summary>
        public void DeleteByClinicalDocumentIdAndPage(int nCDocumentId, int nPages)
        {
            // This is a hard delete, whatever the DeletedUserId, and leaves stored images alone;
            // with nPages 3, pages 4 and up go, and nPages 0 removes every page.
            Client.Execute("DELETE FROM ClinicalDocumentsPages WHERE CDocumentId = ?CDocumentId AND PageNumber > ?Pages",
                new Dictionary<string, object> { { "?CDocumentId", nCDocumentId }, { "?Pages", nPages } });
        }

        /// <summary>
        /// Document types and tabs are comma lists of names; with bUseAnd a page must match both
        /// lists given, otherwise either.
        /// </summary>
        private static string filter(Dictionary<string, object> parameters, bool bUseAnd, string strDocTypes, string strTabValues, bool bShowDeleted)
        {
            var lstConditions = new List<string>();
            // split drops blanks, so an empty or null list adds no condition at all.
            string[] arDocTypes = split(strDocTypes), arTabValues = split(strTabValues);
            if (arDocTypes.Length > 0)
            {
                parameters["??DocTypes"] = arDocTypes;
                lstConditions.Add("DocumentTypes.DocumentTypeName IN (??DocTypes)");
            }
            if (arTabValues.Length > 0)
            {
                parameters["??TabValues"] = arTabValues;
                lstConditions.Add("ClinicalDocuments.TabName IN (??TabValues)");
            }
            // With deleted rows hidden, both the page and its document must be live.
            string strWhere = bShowDeleted ? "" : " AND ClinicalDocumentsPages.DeletedUserId = 0 AND ClinicalDocuments.DeletedUserId = 0";
            if (lstConditions.Count > 0)
            {
                // Example: tabs "Photos" and type "Consent" with bUseAnd false give " AND
                // (DocumentTypes.DocumentTypeName IN (??DocTypes) OR ClinicalDocuments.TabName IN
                // (??TabValues))"; with one list only, the join word does not matter.
                strWhere += " AND (" + string.Join(bUseAnd ? " AND " : " OR ", lstConditions) + ")";
            }
            return strWhere;
        }

        private static string searchWhere(Dictionary<string, object> parameters, bool bUseAnd, string strDocTypes, string strTabValues, bool bShowDeleted, bool bFemale, bool bMale, int nAgeFrom, int nAgeTo)
        {
            // WHERE 1 = 1 gives filter's leading " AND" something to attach to, since search has
            // no patient condition.
            string strWhere = " WHERE 1 = 1" + filter(parameters, bUseAnd, strDocTypes, strTabValues, bShowDeleted);
            // Both flags set, or both clear, means no sex filter; only one of them narrows to that
            // sex by the first letter of Sex.
            if (bFemale != bMale)
            {
                parameters["?Sex"] = bFemale ? "F" : "M";
                strWhere += " AND LEFT(PatientPersonalInfo.Sex, 1) = ?Sex";
            }
            // An age bound of 0 or less is off; ages are whole years, so DOB one day short of a
            // 40th birthday counts as 39.
            if (nAgeFrom > 0)
            {
                parameters["?AgeFrom"] = nAgeFrom;
                strWhere += " AND TIMESTAMPDIFF(YEAR, Patients.DOB, CURDATE()) >= ?AgeFrom";
            }
            if (nAgeTo > 0)
            {
                parameters["?AgeTo"] = nAgeTo;
                strWhere += " AND TIMESTAMPDIFF(YEAR, Patients.DOB, CURDATE()) <= ?AgeTo";
            }
            return strWhere;
        }

        private static string[] split(string strList)
        {
            // Example: " a, ,b " gives ["a", "b"]; null behaves like an empty string and gives an
            // empty array.
            return (strList ?? "").Split(',').Select(s => s.Trim()).Where(s => s.Length > 0).ToArray();
        }

        private static string order(bool bByDocument)
        {
            // By-document order groups each document's pages together by description; the default
            // puts the newest document dates first, pages ascending within each.
            return bByDocument
                ? " ORDER BY ClinicalDocuments.Description, ClinicalDocumentsPages.CDocumentId, ClinicalDocumentsPages.PageNumber"
                : " ORDER BY ClinicalDocuments.DocumentDate DESC, ClinicalDocumentsPages.CDocumentId DESC, ClinicalDocumentsPages.PageNumber";
        }

        private static string limit(Dictionary<string, object> parameters, int nPage, int nPageSize)
        {
            // A page size of 0 or less adds no LIMIT and no parameters, so the whole result comes
            // back.
            if (nPageSize <= 0) return "";
            // Pages count from 1: page 3 of size 20 gives offset 40, and page 0 or below is read
            // as page 1, offset 0.
            parameters["?Offset"] = Math.Max(nPage - 1, 0) * nPageSize;
            parameters["?PageSize"] = nPageSize;
            return " LIMIT ?Offset, ?PageSize";
        }

        private static string count(string strWhere)
        {
            // The full Select with its joins is wrapped so the count sees the same rows as the
            // listing, join duplicates included.
            return "SELECT COUNT(*) FROM (" + Select + strWhere + ") AS Pages";
        }
    }
}
