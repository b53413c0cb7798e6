/*
 * Declares one update of a key value by user key id and key name.
 */
namespace JaltaLio.DataAccess
{
    public interface IUserKeyValues : IDataAccessObject, IDataAccessCacheObject
    {
        int UpdateByUserIdAndKeyName(int nUserKeyId, string strKeyName, string strKeyValue);
    }
}
