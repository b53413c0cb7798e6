/*
 * Declares appointment resource groups, where each insert or update takes a group name and the
 * full list of resource ids.
 */
namespace JaltaLio.DataAccess
{
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using JaltaLio.Tracing;

    public interface IUserApptResourceGroups : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strGroupName, List<int> lApptResourceIds);
        void Update(int nApptResourceGroupId, string strGroupName, List<int> lApptResourceIds);
        void Delete(int nApptResourceGroupId);
    }
}
