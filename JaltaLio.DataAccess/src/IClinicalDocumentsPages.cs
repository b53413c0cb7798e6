/*
 * Declares the data-access contract for pages of clinical documents. Reads return a DataSet or a
 * DataRow, the count methods mirror the paged reads, and the writes insert, copy, delete and
 * undelete pages. Each paged read has a count method that takes the same filters, so a caller can
 * size a pager before it fetches a page. Write members carry JaltaLio.Tracing attributes: each
 * names a tracing parameter and, for Replace, the argument that supplies it.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IClinicalDocumentsPages : IDataAccessObject
    {
        DataSet GetByIds(List<int> nIds);
        DataSet GetByClinicalDocumentId(int nCDocumentId, bool bShowDeleted);
        /// <summary>
        /// CountByPatientId takes the same first five filters but no ordering, paging or
        /// bSortForTabPhotos, so it can size this paged read; with a count of 45 and an nPageSize
        /// of 20, a caller needs three pages.
        /// </summary>
        DataSet GetByPatientId(int nPatientId, bool bUseAnd, string strDocTypes, string strTabValues, bool bShowDeleted, bool bOrderByProcedure, int nPage, int nPageSize, bool bSortForTabPhotos);
        /// <summary>
        /// The filters come in groups: seven bool masks, a race string, six From/To int ranges,
        /// then twelve string filters, each followed by its own bool flag. CountBySearch repeats
        /// every group in the same order but drops bOrderByProcedure, nPage and nPageSize, so a
        /// change to one signature must be copied to the other.
        /// </summary>
        DataSet GetBySearch(bool bUseAnd, string strDocTypes, string strTabValues,
                            bool bShowDeleted, bool bOrderByProcedure, int nPage, int nPageSize,
                            //masks             
                            bool bBefore, bool bAfter, bool bMedical, bool bOffice, bool bInternet, bool bFemale, bool bMale,
                            string strRace,
                            int nAgeFrom, int nAgeTo, int nHeightFrom, int nHeightTo, int nWeightFrom, int nWeightTo, int nBmiFrom, int nBmiTo, int nBsaFrom, int nBsaTo, int nBodyFatFrom, int nBodyFatTo,

                            string strProcedure, bool bProcedureAnd, string strSurgery, bool bSurgeryAnd, string strLaser, bool bLaserAnd, string strInjectable, bool bInjectableAnd, string strTag1, bool bTag1And, string strTag2, bool bTag2And, string strTag3, bool bTag3And, string strTag4, bool bTag4And, string strTag5, bool bTag5And, string strTag6, bool bTag6And, string strTag7, bool bTag7And, string strTag8, bool bTag8And);
        DataRow GetById(int nId);
        int GetClinicalDocumentIdById(int nId);
        int GetPageStorageId(int nId);
        int CountByPatientId(int nPatientId, bool bUseAnd, string strDocTypes, string strTabValues, bool bShowDeleted);
        int CountBySearch(bool bUseAnd, string strDocTypes, string strTabValues, 
                            bool bShowDeleted, 
                            //masks             
                                bool bBefore, bool bAfter, bool bMedical, bool bOffice, bool bInternet, bool bFemale, bool bMale,
                                string strRace,
                                int nAgeFrom, int nAgeTo, int nHeightFrom, int nHeightTo, int nWeightFrom, int nWeightTo, int nBmiFrom, int nBmiTo, int nBsaFrom, int nBsaTo, int nBodyFatFrom, int nBodyFatTo,

                                string strProcedure, bool bProcedureAnd, string strSurgery, bool bSurgeryAnd, string strLaser, bool bLaserAnd, string strInjectable, bool bInjectableAnd, string strTag1, bool bTag1And, string strTag2, bool bTag2And, string strTag3, bool bTag3And, string strTag4, bool bTag4And, string strTag5, bool bTag5And, string strTag6, bool bTag6And, string strTag7, bool bTag7And, string strTag8, bool bTag8And);
        /// <summary>
        /// Takes a list of page ids and answers with a single bool for the whole list, not one per
        /// id.
        /// </summary>
        bool HaveSamePatientIdByIds(List<int> nIds);

        /// <summary>
        /// Insert returns an int and is the only member here marked TracingParameterSet; Delete and
        /// Undelete use TracingParameterReplace, naming their nId argument.
        /// </summary>
        [TracingParameterSet(TracingParameter.CurrentClinicalDocumentsPageId)]
        int Insert(int nCDocumentId, int nPageNumber, System.DateTime dtCreatedDateTime, string strExtension);
        /// <summary>
        /// Takes a source and a target clinical document id, not page ids, so callers pass
        /// document-level keys.
        /// </summary>
        void Copy(int nCDocumentIdFrom, int nCDocumentIdTo);
        /// <summary>
        /// Delete is paired with Undelete, and the list and count queries carry a bShowDeleted
        /// flag.
        /// </summary>
        [TracingParameterReplace(TracingParameter.CurrentClinicalDocumentsPageId, "nId")]
        void Delete(int nId);
        [TracingParameterReplace(TracingParameter.CurrentClinicalDocumentsPageId, "nId")]
        void Undelete(int nId);
    }
}
