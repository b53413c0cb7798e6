/*
 * Wraps the remote endpoints for clinical document pages. Each method packs its arguments into a
 * dictionary keyed by name and hands it to the Client inherited from DataAccessObject, together
 * with a route under ClinicalDocumentsPages and an HTTP verb. Reads return whatever DataSet,
 * DataRow, int or bool that Client produces, and writes return nothing or the new page id. No
 * method here calls another or keeps anything between calls. The paired Get and Count methods for
 * patient and search filters send the same filter keys, and each Get side adds paging and ordering
 * keys.
 */
using System;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Every method returns only when its Client call returns, since none returns a Task. No method
    /// catches exceptions, so any failure raised by Client reaches the caller unchanged.
    /// </summary>
    public class ClinicalDocumentsPages : DataAccessObject, IClinicalDocumentsPages
    {
        #region Methods

        #region Get

        /// <summary>
        /// Query the document pages by an array of page ids
        /// </summary>
        /// <param name="nIds">A list of the details and image Ids</param>
        /// <returns>Details and images of the clinical documents pages</returns>
        public DataSet GetByIds(List<int> nIds)
        {
            // The list goes into the dictionary as given, and nothing here checks it for null,
            // empty or repeated ids, so the endpoint decides those cases.
            var parameters = new Dictionary<string, object>
            {
                { "nIds", nIds }
            };

            // This id list is sent with POST, as in HaveSamePatientIdByIds, while the single-id
            // lookups below use GET.
            return Client.GetDataSet("ClinicalDocumentsPages/GetByIds", HttpMethods.POST, parameters);
        }

        /// <summary>
        /// Query the document pages by a ClinicalDocumentId
        /// </summary>
        /// <param name="nCDocumentId">The Clinical Document Id</param>
        /// <returns>Details and images of the clinical documents pages</returns>
        public DataSet GetByClinicalDocumentId(int nCDocumentId, bool bShowDeleted)
        {
            // bShowDeleted is passed through unchanged, so which pages come back for either value
            // is decided by the endpoint and not by this method.
            var parameters = new Dictionary<string, object>
            {
                { "nCDocumentId", nCDocumentId },
                { "bShowDeleted", bShowDeleted }
            };

            return Client.GetDataSet("ClinicalDocumentsPages/GetByClinicalDocumentId", HttpMethods.GET, parameters);
        }

        /// <summary>
        /// Query the document pages by a patient id using filters for the main window or tabs.
        /// </summary>
        /// <param name="nPatientId">The patient Id</param>
        /// <param name="bUseAnd">A boolean for using And when more than one doc type</param>
        /// <param name="strDocTypes">A string that holds all acceptable doc types</param>
        /// <param name="strTabValues">A string that holds all acceptable tab types</param>
        /// <param name="bShowDeleted">Whether to show the deleted items or not</param>
        /// <returns>The filtered results</returns>
        public DataSet GetByPatientId(int nPatientId, bool bUseAnd, string strDocTypes, string strTabValues,
                bool bShowDeleted, bool bOrderByProcedure, int nPage, int nPageSize, bool bSortForTabPhotos)
        {
            // strDocTypes and strTabValues are sent as one string each and are not split here, so
            // any separator inside them must already be in the form the endpoint reads. nPage and
            // nPageSize are not checked, so zero or negative values reach the endpoint as they
            // are.
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "bUseAnd", bUseAnd },
                { "strDocTypes", strDocTypes },
                { "strTabValues", strTabValues },
                { "bShowDeleted", bShowDeleted },
                { "bOrderByProcedure", bOrderByProcedure },
                { "nPage", nPage },
                { "nPageSize", nPageSize},
                { "bSortForTabPhotos", bSortForTabPhotos }
            };

            // Only the first five keys are shared with CountByPatientId. The ordering, paging and
            // tab-photo sort keys exist only here, so a change to a filter key has to be made in
            // both methods.
            return Client.GetDataSet("ClinicalDocumentsPages/GetByPatientId", HttpMethods.GET, parameters); ;
        }

        /// <summary>
        /// Query the document pages by a filter from the search window.
        /// </summary>
        /// <param name="bUseAnd">A boolean for using And when more than one doc type</param>
        /// <param name="strDocTypes">A string that holds all acceptable doc types</param>
        /// <param name="strTabValues">A string that holds all acceptable tab types</param>
        /// <param name="bShowDeleted">Whether to show the deleted items or not</param>
        /// <returns>The filtered results</returns>
        public DataSet GetBySearch(bool bUseAnd,
                 string strDocTypes,
                 string strTabValues,
                 bool bShowDeleted,
                 bool bOrderByProcedure,
                 int nPage, int nPageSize,
                 bool bBefore,
                 bool bAfter,
                 bool bMedical,
                 bool bOffice,
                 bool bInternet,
                 bool bFemale,
                 bool bMale,
                 string strRace,
                 int nAgeFrom,
                 int nAgeTo,
                 int nHeightFrom,
                 int nHeightTo,
                 int nWeightFrom,
                 int nWeightTo,
                 int nBmiFrom,
                 int nBmiTo,
                 int nBsaFrom,
                 int nBsaTo,
                 int nBodyFatFrom,
                 int nBodyFatTo,
                 string strProcedure,
                 bool bProcedureAnd,
                 string strSurgery,
                 bool bSurgeryAnd,
                 string strLaser,
                 bool bLaserAnd,
                 string strInjectable,
                 bool bInjectableAnd,
                 string strTag1, bool bTag1And,
                 string strTag2, bool bTag2And,
                 string strTag3, bool bTag3And,
                 string strTag4, bool bTag4And,
                 string strTag5, bool bTag5And,
                 string strTag6, bool bTag6And,
                 string strTag7, bool bTag7And,
                 string strTag8, bool bTag8And)
        {
            // Each criterion travels as plain values keyed by its parameter name. Ranges go as
            // From and To ints. Procedure, surgery, laser, injectable and the eight tag slots each
            // go as a string with its own And flag.
            var parameters = new Dictionary<string, object>
            {
                { "bUseAnd", bUseAnd },
                { "strDocTypes", strDocTypes },
                { "strTabValues", strTabValues },
                { "bShowDeleted", bShowDeleted },
                { "bOrderByProcedure", bOrderByProcedure },
                { "nPage", nPage },
                { "nPageSize", nPageSize },
                { "bBefore", bBefore },
                { "bAfter",  bAfter },
                { "bMedical", bMedical },
                { "bOffice", bOffice },
                { "bInternet", bInternet },
                { "bFemale", bFemale },
                { "bMale", bMale },
                { "strRace", strRace },
                { "nAgeFrom", nAgeFrom },
                { "nAgeTo", nAgeTo },
                { "nHeightFrom", nHeightFrom },
                { "nHeightTo", nHeightTo },
                { "nWeightFrom", nWeightFrom },
                { "nWeightTo", nWeightTo },
                { "nBmiFrom", nBmiFrom },
                { "nBmiTo", nBmiTo },
                { "nBsaFrom", nBsaFrom },
                { "nBsaTo", nBsaTo },
                { "nBodyFatFrom", nBodyFatFrom },
                { "nBodyFatTo", nBodyFatTo },
                { "strProcedure", strProcedure },
                { "bProcedureAnd", bProcedureAnd },
                { "strSurgery", strSurgery },
                { "bSurgeryAnd", bSurgeryAnd },
                { "strLaser", strLaser },
                { "bLaserAnd", bLaserAnd },
                { "strInjectable", strInjectable },
                { "bInjectableAnd", bInjectableAnd },
                { "strTag1", strTag1 },
                { "bTag1And", bTag1And },
                { "strTag2", strTag2 },
                { "bTag2And", bTag2And },
                { "strTag3", strTag3 },
                { "bTag3And", bTag3And },
                { "strTag4", strTag4 },
                { "bTag4And", bTag4And },
                { "strTag5", strTag5 },
                { "bTag5And", bTag5And },
                { "strTag6", strTag6 },
                { "bTag6And", bTag6And },
                { "strTag7", strTag7 },
                { "bTag7And", bTag7And },
                { "strTag8", strTag8 },
                { "bTag8And", bTag8And }
            };

            // CountBySearch sends the same keys except bOrderByProcedure, nPage and nPageSize. A
            // new search criterion therefore has to be added to both dictionaries, or the two
            // requests will describe different filters.
            return Client.GetDataSet("ClinicalDocumentsPages/GetBySearch", HttpMethods.GET, parameters); 
        }
        /// <summary>
        /// Query the document pages by id.
        /// </summary>
        /// <param name="nId">The Id</param>
        /// <returns>The returned result</returns>
        public DataRow GetById(int nId)
        {
            // Takes a single page id under the key nId, unlike GetByIds, which takes a list.
            var parameters = new Dictionary<string, object>
            {
                { "nId", nId }
            };

            // Whatever comes back for an id with no matching page is decided by Client.GetDataRow
            // and the endpoint, because this method adds no check of its own.
            return Client.GetDataRow("ClinicalDocumentsPages/GetById", HttpMethods.GET, parameters);

        }

        public int GetClinicalDocumentIdById(int nId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nId", nId }
            };

            // Passes WebExecuteType.GetOne, the mode this class uses for every scalar read, and
            // returns the int exactly as the Client produces it.
            return Client.Execute<int>("ClinicalDocumentsPages/GetClinicalDocumentIdById",
                HttpMethods.GET, parameters, WebExecuteType.GetOne);
        }

        public int GetPageStorageId(int nId)
        {
            // Uses the same nId key as GetById and GetClinicalDocumentIdById, so all three address
            // a page by its own id and not by document id.
            var parameters = new Dictionary<string, object>
            {
                { "nId", nId }
            };

            return Client.Execute<int>("ClinicalDocumentsPages/GetPageStorageId",
                HttpMethods.GET, parameters, WebExecuteType.GetOne);
        }

        /// <summary>
        /// Takes only the five filter arguments of GetByPatientId. It has no paging or ordering
        /// inputs, so the same call returns the same count whichever page a caller is showing.
        /// </summary>
        public int CountByPatientId(int nPatientId, bool bUseAnd, string strDocTypes, string strTabValues,
                bool bShowDeleted)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nPatientId", nPatientId },
                { "bUseAnd", bUseAnd },
                { "strDocTypes", strDocTypes },
                { "strTabValues", strTabValues },
                { "bShowDeleted", bShowDeleted }
            };

            // Returns one int through Execute with GetOne, where GetByPatientId returns a DataSet
            // of rows.
            return Client.Execute<int>("ClinicalDocumentsPages/CountByPatientId",
                HttpMethods.GET, parameters, WebExecuteType.GetOne);
        }

        /// <summary>
        /// Takes the criteria of GetBySearch minus bOrderByProcedure, nPage and nPageSize, and
        /// returns one int where GetBySearch returns a DataSet.
        /// </summary>
        public int CountBySearch(bool bUseAnd,
                 string strDocTypes,
                 string strTabValues,
                 bool bShowDeleted,
                 bool bBefore,
                 bool bAfter,
                 bool bMedical,
                 bool bOffice,
                 bool bInternet,
                 bool bFemale,
                 bool bMale,
                 string strRace,
                 int nAgeFrom,
                 int nAgeTo,
                 int nHeightFrom,
                 int nHeightTo,
                 int nWeightFrom,
                 int nWeightTo,
                 int nBmiFrom,
                 int nBmiTo,
                 int nBsaFrom,
                 int nBsaTo,
                 int nBodyFatFrom,
                 int nBodyFatTo,
                 string strProcedure,
                 bool bProcedureAnd,
                 string strSurgery,
                 bool bSurgeryAnd,
                 string strLaser,
                 bool bLaserAnd,
                 string strInjectable,
                 bool bInjectableAnd,
                 string strTag1, bool bTag1And,
                 string strTag2, bool bTag2And,
                 string strTag3, bool bTag3And,
                 string strTag4, bool bTag4And,
                 string strTag5, bool bTag5And,
                 string strTag6, bool bTag6And,
                 string strTag7, bool bTag7And,
                 string strTag8, bool bTag8And)
        {
            // These key strings must match those in GetBySearch character for character. A typo
            // here sends a differently named value than the one the search sends.
            var parameters = new Dictionary<string, object>
            {
                { "bUseAnd", bUseAnd },
                { "strDocTypes", strDocTypes },
                { "strTabValues", strTabValues },
                { "bShowDeleted", bShowDeleted },
                { "bBefore", bBefore },
                { "bAfter",  bAfter },
                { "bMedical", bMedical },
                { "bOffice", bOffice },
                { "bInternet", bInternet },
                { "bFemale", bFemale },
                { "bMale", bMale },
                { "strRace", strRace },
                { "nAgeFrom", nAgeFrom },
                { "nAgeTo", nAgeTo },
                { "nHeightFrom", nHeightFrom },
                { "nHeightTo", nHeightTo },
                { "nWeightFrom", nWeightFrom },
                { "nWeightTo", nWeightTo },
                { "nBmiFrom", nBmiFrom },
                { "nBmiTo", nBmiTo },
                { "nBsaFrom", nBsaFrom },
                { "nBsaTo", nBsaTo },
                { "nBodyFatFrom", nBodyFatFrom },
                { "nBodyFatTo", nBodyFatTo },
                { "strProcedure", strProcedure },
                { "bProcedureAnd", bProcedureAnd },
                { "strSurgery", strSurgery },
                { "bSurgeryAnd", bSurgeryAnd },
                { "strLaser", strLaser },
                { "bLaserAnd", bLaserAnd },
                { "strInjectable", strInjectable },
                { "bInjectableAnd", bInjectableAnd },
                { "strTag1", strTag1 },
                { "bTag1And", bTag1And },
                { "strTag2", strTag2 },
                { "bTag2And", bTag2And },
                { "strTag3", strTag3 },
                { "bTag3And", bTag3And },
                { "strTag4", strTag4 },
                { "bTag4And", bTag4And },
                { "strTag5", strTag5 },
                { "bTag5And", bTag5And },
                { "strTag6", strTag6 },
                { "bTag6And", bTag6And },
                { "strTag7", strTag7 },
                { "bTag7And", bTag7And },
                { "strTag8", strTag8 },
                { "bTag8And", bTag8And }
            };

            // Sent as GET like the search itself, so both requests reach their endpoints the same
            // way.
            return Client.Execute<int>("ClinicalDocumentsPages/CountBySearch",
                HttpMethods.GET, parameters, WebExecuteType.GetOne);
        }

        /// <summary>
        /// Takes a list of page ids and returns one bool from the endpoint.
        /// </summary>
        public bool HaveSamePatientIdByIds(List<int> nIds)
        {
            // A null or empty list is put into the dictionary unchanged, so the result for that
            // case depends on the endpoint.
            var parameters = new Dictionary<string, object>
            {
                { "nIds", nIds }
            };

            return Client.Execute<bool>("ClinicalDocumentsPages/HaveSamePatientIdByIds", 
                HttpMethods.POST, parameters, WebExecuteType.GetOne);
        }
        /// <summary>
        /// Inserts a new page in the clinical documents pages database table.
        /// </summary>
        /// <param name="nCDocumentId">The Clinical Document Id</param>
        /// <param name="nPageNumber">The pages order</param>
        /// <param name="dtCreatedDateTime">The date and time the page created</param>
        /// <returns>The page Id</returns>
        public int Insert(int nCDocumentId, int nPageNumber, DateTime dtCreatedDateTime, string strExtension)
        {
            // nPageNumber and strExtension are sent as given. Nothing here checks the number
            // against existing pages, so gaps or repeats in page order are left to the caller and
            // the endpoint.
            var parameters = new Dictionary<string, object>
            {
                { "nCDocumentId", nCDocumentId },
                { "nPageNumber", nPageNumber },
                { "dtCreatedDateTime", dtCreatedDateTime },
                { "strExtension", strExtension }
            };

            // Posts to the bare ClinicalDocumentsPages route, the same route Delete uses with
            // DELETE, so only the verb separates the two. Unlike the scalar reads above, no
            // WebExecuteType is passed.
            return Client.Execute<int>("ClinicalDocumentsPages", HttpMethods.POST, parameters);
        }
        #endregion

        #region Copy

        /// <summary>
        /// Copy all pages of a clinical document to another clinical document
        /// </summary>
        /// <param name="nCDocumentIdFrom">The Clinical Document Id from</param>
        /// <param name="nCDocumentIdTo">The Clinical Document Id to</param>
        public void Copy(int nCDocumentIdFrom, int nCDocumentIdTo)
        {
            // For example, Copy(12, 30) sends nCDocumentIdFrom 12 and nCDocumentIdTo 30. Swapping
            // the arguments swaps which id goes under each key.
            var parameters = new Dictionary<string, object>
            {
                { "nCDocumentIdFrom", nCDocumentIdFrom },
                { "nCDocumentIdTo", nCDocumentIdTo }
            };

            // Returns nothing, so the caller gets no count or ids of the copied pages from this
            // call.
            Client.Execute("ClinicalDocumentsPages/Copy", HttpMethods.POST, parameters);
        }
        #endregion

        #region Delete
        /// <summary>
        /// Deletes the page from database permanently
        /// </summary>
        /// <param name="nId">The Page Id</param>
        public void Delete(int nId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nId", nId }
            };

            // Takes only the page id. Unlike ClinicalDocuments.Delete, there is no bPermanently
            // key to send.
            Client.Execute("ClinicalDocumentsPages", HttpMethods.DELETE, parameters);
        }

        /// <summary>
        /// Sends the page id to the Undelete sub-route with POST. ClinicalDocuments.Undelete uses
        /// PUT instead and carries a bUndeleteAllPages flag, which this page-level call lacks.
        /// </summary>
        public void Undelete(int nId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "nId", nId }
            };

            // Delete and Undelete use different verbs and routes, so changing either route or verb
            // affects only that one call.
            Client.Execute("ClinicalDocumentsPages/Undelete", HttpMethods.POST, parameters);
        }
        #endregion

        #endregion
    }
}
