/*
 * Extends IDataAccessObject with one parameterless Get that returns a DataSet, and the config and
 * lookup interfaces here inherit it.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface IDataAccessCacheObject : IDataAccessObject
    {
        DataSet Get();
    }
}
