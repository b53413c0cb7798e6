/*
 * Declares insert and update of pathology types with a disabled flag, and delete by id.
 */
namespace JaltaLio.DataAccess
{
    public interface IPathologyTypes : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strPathologyType, bool bDisabled);
        void Update(int nPathologyTypeId, string strPathologyType, bool bDisabled);
        void Delete(int nPathologyTypeId);
    }
}
