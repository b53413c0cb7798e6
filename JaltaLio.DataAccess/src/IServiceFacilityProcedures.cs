/*
 * Declares the per-facility procedure cost rows with OR, anesthesia and assistant cost doubles;
 * Insert is keyed by facility and procedure sub id and returns nothing, while Update and Delete
 * take the row's own id.
 */
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess
{
    public interface IServiceFacilityProcedures : IDataAccessObject, IDataAccessCacheObject
    {
        void Insert(int nServiceFacilityID, int nProcedureSubID, double dORCost, double dAnesthesiaCost, double dAssistantCost);
        void Update(int nServiceFacilityProcedureID, int nProcedureSubID, double dORCost, double dAnesthesiaCost, double dAssistantCost);
        void Delete(int nServiceFacilityProcedureID);
    }
}
