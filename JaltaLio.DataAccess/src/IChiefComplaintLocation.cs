/*
 * Defines the cached data-access contract for chief complaint locations, whose Insert takes
 * location text and a disable flag and returns an int.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IChiefComplaintLocation : IDataAccessObject, IDataAccessCacheObject
    {
        [TracingParameterSet(TracingParameter.CurrentChiefComplaintLocationId)]
        int Insert(string strLocation, bool bDisable);
    }
}
