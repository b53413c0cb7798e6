/*
 * Declares lookup of a key value's storage id by user key id and key name.
 */
namespace JaltaLio.DataAccess
{
    public interface IUserKeyValuesPivotTables : IDataAccessObject
    {
        int GetKeyValueStorageIdByUserIdAndKeyName(int nUserKeyId, string strKeyName);
    }
}
