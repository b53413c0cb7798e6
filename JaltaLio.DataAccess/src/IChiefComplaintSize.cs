/*
 * Defines the cached data-access contract for chief complaint sizes, whose Insert takes size text
 * and a disable flag and returns an int.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IChiefComplaintSize : IDataAccessObject, IDataAccessCacheObject
    {
        [TracingParameterSet(TracingParameter.CurrentChiefComplaintSizeId)]
        int Insert(string strSize, bool bDisable);
    }
}
