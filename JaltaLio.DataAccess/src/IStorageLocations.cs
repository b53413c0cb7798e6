/*
 * Declares insert and update of storage locations, each with a name, server directory, mirror
 * directory and disabled flag.
 */
namespace JaltaLio.DataAccess
{
    using System.Data.SqlClient;
    using JaltaLio.Tracing;

    public interface IStorageLocations : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strStorageLocationName, string strServerDirectory, string strMirrorDirectory, bool bDisabled);
        void Update(int nStorageLocationID, string strStorageLocationName, string strServerDirectory, string strMirrorDirectory, bool bDisabled);
    }
}
