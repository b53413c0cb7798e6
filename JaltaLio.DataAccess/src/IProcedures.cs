/*
 * Declares procedure data access on the base data access and cache interfaces. Insert and Update
 * carry the same fourteen fields, with Update adding the procedure id first. The two single-flag
 * setters each take one procedure id and one bool.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IProcedures : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nProcedureCategoryId, string strName, string strCode, bool bPerformed, string strLaymansTerms, bool bTax, bool bDisabled, int nConsentTemplateId, double dblFeeToPatient, double dblExpNumHours, double dblAwardPoints, double dblRedeemPoints, string strGlCode, bool bTax2);
        void Update(int nProcedureId, int nProcedureCategoryId, string strName, string strCode, bool bPerformed, string strLaymansTerms, bool bTax, bool bDisabled, int nConsentTemplateId, double dblFeeToPatient, double dblExpNumHours, double dblAwardPoints, double dblRedeemPoints, string strGlCode, bool bTax2);
        void UpdateIncludeAwardPoints(int nProcedureId, bool bIncludeAwardPoints);
        void UpdateAllowManualDescription(int nProcedureId, bool bAllowManualDescription);
        /// <summary>
        /// Unlike the single-procedure setters, this takes a list of procedure ids and one value
        /// that is passed for all of them.
        /// </summary>
        void UpdateAssociatedWithCoverWell(List<int> listProcedures, bool value);
    }
}
