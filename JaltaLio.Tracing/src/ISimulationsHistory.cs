/*
 * Declares history entries for simulation runs: range and per-simulation queries, a session
 * lookup, insertion with a process count, and completion or error updates.
 */
using System;
using System.Data;

namespace JaltaLio.Tracing
{
    public interface ISimulationsHistory : ITracingObject
    {
        DataSet GetByRangeDate(DateTime dtStartDate, DateTime dtEndDate, bool bDateRange);
        DataSet GetBySimulationId(int simulationId);
        
        int GetSessionIdById(int nId);

        int Insert(int nSimulationId, int nNumberOfProcesses);

        void UpdateAsCompleted(int nId);
        void UpdateAsError(int nId, string strError, string strErrorDetail);
    }
}
