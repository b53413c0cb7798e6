/*
 * Declares simulation records keyed by integer id. It covers lookups of a row, a name, a session
 * id and the latest history id, insertion with parent, session and order, several targeted
 * updates, and deletion.
 */
using System.Data;

namespace JaltaLio.Tracing
{
    public interface ISimulations : ITracingObject
    {
        DataSet GetAll();

        DataRow GetById(int nId);
        string GetNameById(int nId);

        int GetLastSimulationHistoryById(int nId);

        int GetSessionIdById(int nId);

        int Insert(string strName, int nParentId, int nSessionId, int nOrder);

        void Update(int nId, string strName);
        void UpdateBySessionId(int nSessionId, string strName);
        void UpdateSimulationHistoryIdById(int nSimulationHistoryId);
        void UpdateParentIdById(int nSimulationId, int nParentId);
        void UpdateOrder(int nId, int nOrder);

        void Delete(int nId);
    }
}
