/*
 * Declares inserting a result linked to a lead, a lead file and a clinical document, with its
 * rendered date. It also checks whether a result id exists and lists results by range.
 */
using System;

namespace JaltaLio.DataAccess
{
    public interface INewLookNowLeadResults : IDataAccessObject
    {
        int Insert(int nPnNewLookNowLeadId, int nPnNewLookNowLeadFileId, int nNewLookNowLeadResultId, DateTime dtNewLookNowRenderedDate, int nClinicalDocumentId);
        bool ExistsByNewLookNowLeadResultId(int nNewLookNowLeadResultId);
        System.Data.DataSet GetByRangeForListview(int nRange);
    }
}
