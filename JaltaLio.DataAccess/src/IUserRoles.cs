/*
 * Declares granting and removing a role for a user role id.
 */
namespace JaltaLio.DataAccess
{
    using System.Data.SqlClient;
    using JaltaLio.Tracing;

    public interface IUserRoles : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nUserRoleID, int nRoleID);
        void Delete(int nUserRoleID, int nRoleID);
    }
}
