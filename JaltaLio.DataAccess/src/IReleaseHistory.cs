/*
 * Declares recording a release along with its documents table, and reading a patient's releases
 * for a list view.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IReleaseHistory : IDataAccessObject
    {
        /// <summary>
        /// bInsertClinicalAuditTrail defaults to false, so callers that omit it pass false.
        /// </summary>
        int Insert(int nPatientId, string strReleaseMethod, string strName, string strEmail, string strPhone, string strFax, string strOrganization, string strAddress, int nProviderId, string strCCR, DataTable dtDocuments, bool bInsertClinicalAuditTrail = false);
        DataSet GetByPatientForListView(int nPatientId);
    }
}
