/*
 * Declares inserting a named right with an int value for an object given by type and id, setting
 * one value across an object's rights, and deleting by role id.
 */
namespace JaltaLio.DataAccess
{
    using JaltaLio.Tracing;

    public interface IAccessRights : IDataAccessObject, IDataAccessCacheObject
    {
        [TracingParameterSet(TracingParameter.CurrentAccessRightsId)]
        int Insert(int nObjectType, int nObjectId, string strRightName, int nRightValue);

        void UpdateAllRightValuesByObjectId(int nObjectType, int nObjectId, int nRightValue);

        [TracingParameterReplace(TracingParameter.CurrentRoleId, "nRoleId")]
        void DeleteByRoleId(int nRoleId);
    }
}
