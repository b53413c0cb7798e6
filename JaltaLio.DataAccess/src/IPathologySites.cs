/*
 * Declares insert and update of pathology sites with a disabled flag, and delete by id.
 */
namespace JaltaLio.DataAccess
{
    public interface IPathologySites : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strPathologySite, bool bDisabled);
        void Update(int nPathologySiteId, string strPathologySite, bool bDisabled);
        void Delete(int nPathologySiteId);
    }
}
