/*
 * Fetches reconciliation rows for list views as a DataSet. It posts the date range, facility id
 * and user id as four named parameters to the GetForListViews resource of the shared Client.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class FinancialReconciliations : DataAccessObject, IFinancialReconciliations
    {
        public DataSet GetForListViews(DateTime dtFrom, DateTime dtTo, int nFacilityId, int nUserId)
        {
            var parameters = new Dictionary<string, object>
            {
                { "dtFrom", dtFrom },
                { "dtTo", dtTo },
                { "nFacilityId", nFacilityId },
                { "nUserId", nUserId }
            };

            return Client.GetDataSet("FinancialReconciliations/GetForListViews", HttpMethods.POST, parameters);
        }
    }
}
