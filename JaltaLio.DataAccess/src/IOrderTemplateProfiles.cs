/*
 * Declares profiles tied to a service id: insert with a type, update without a type, disable by
 * id, and read by service id.
 */
namespace JaltaLio.DataAccess
{
    public interface IOrderTemplateProfiles : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nServiceId, string strCode, string strName, int nType);
        void Update(int nId, int nServiceId, string strCode, string strName);
        void Disable(int nId);
        System.Data.DataSet GetByServiceId(int nServiceId);
    }
}
