/*
 * Declares flat discount percentages stored as doubles with a disabled flag. It covers insert,
 * update by id and a lookup of the discount for an id.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IFlatDiscountPct : IDataAccessObject, IDataAccessCacheObject
    {
        [TracingParameterSet(TracingParameter.CurrentFlatDiscountPctId)]
        int Insert(
            double dDiscountPct,
            bool bDisabled
        );
        [TracingParameterReplace(TracingParameter.CurrentFlatDiscountPctId, "nFlatDiscountPctId")]
        void Update(
            int nFlatDiscountPctId,
            double dDiscountPct,
            bool bDisabled
        );
        double GetDiscountById(int id);
    }
}
