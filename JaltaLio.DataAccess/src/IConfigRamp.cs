/*
 * Exposes a cached configuration whose single Update writes template and pathway settings together
 * with three id lists: procedures of interest, referral sources and referral source items.
 */
using System.Collections.Generic;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IConfigRamp : IDataAccessObject, IDataAccessCacheObject
    {

        void Update
        (

            int nTreatmentPlanId,
            bool bUseDefaultPathway,
            int nCheckInTemplatePackageId,
            int nEmailTemplateId,
            bool bUseProcedureOfInterests,
            string strTextTemplate,
            List<int> lstProceduresOfInterestIds,
            List<int> lstRefSourcesIds,
            List<int> lstRefSourcesItemsIds
        );

    }
}
