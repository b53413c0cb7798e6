/*
 * Declares insert and update for procedure category records on top of the base data access and
 * cache interfaces. Update takes the same fields as Insert, with a leading id added.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IProcedureCategories : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strName, bool bDisabled, int CreationTriggerId, int TreatmentPlanId, bool ProcedureOfInterest, int nCheckInTemplatePackageId);
        void Update(int nProcedureCategoryId, string strName, bool bDisabled, int CreationTriggerId, int TreatmentPlanId, bool ProcedureOfInterest, int nCheckInTemplatePackageId);
    }
}
