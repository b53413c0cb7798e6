/*
 * Exposes one Sync call that takes a whole ConfigurationSyncInputDto request.
 */
using JaltaLio.DataAccess.ConfigurationSync;

namespace JaltaLio.DataAccess
{
    public interface IConfigurationSync : IDataAccessObject
    {
        void Sync(ConfigurationSyncInputDto request);
    }

}
