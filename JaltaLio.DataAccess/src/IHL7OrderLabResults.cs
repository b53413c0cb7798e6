/*
 * Handles lab result rows built from HL7. Two methods turn raw HL7 lines into a result row, each
 * taking two chart-id flags. There is also a lookup by result id and a task-list removal that
 * returns a bool.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IHL7OrderLabResults : IDataAccessObject
    {
        bool DeleteFromTaskListIfExists(int nLabResultsId);

        DataSet GetByLabResultsId(int nLabResultsId);

        DataRow ProcessHl7Messages(string[] strHl7Lines, bool bInternalChartId, bool bMedSoftChartId);

        DataRow ProcessCPLHl7Messages(string[] strHl7Lines, bool bInternalChartId, bool bMedSoftChartId);
    }
}
