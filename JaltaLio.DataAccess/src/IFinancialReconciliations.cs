/*
 * Declares one query of reconciliation list data by date range, facility id and user id.
 */
using System;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IFinancialReconciliations : IDataAccessObject
    {
        DataSet GetForListViews(DateTime dtFrom, DateTime dtTo, int nFacilityId, int nUserId);
    }
}
