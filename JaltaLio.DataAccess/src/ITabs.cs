/*
 * Declares insert and update of tabs, each with a name, a disabled flag and an external id.
 */
namespace JaltaLio.DataAccess
{
    public interface ITabs : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strTabName, bool bDisabled, string strExternalId);

        void Update(int nTabID, string strTabName, bool bDisabled, string strExternalId);
    }
}
