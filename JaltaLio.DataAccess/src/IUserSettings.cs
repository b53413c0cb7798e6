/*
 * Declares storing a user setting as a byte buffer keyed by setting type and object id.
 */
namespace JaltaLio.DataAccess
{
    using JaltaLio.Tracing;

    public interface IUserSettings : IDataAccessObject, IDataAccessCacheObject
    {
        int Update(int nUserId, int nSettingType, int nObjectId, byte[] bufferSettingData);
    }
}
