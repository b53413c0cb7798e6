/*
 * Declares insert and update of smoking-status records, extending both IDataAccessObject and
 * IDataAccessCacheObject.
 */
namespace JaltaLio.DataAccess
{
    public interface ISmokingStatus : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strRecode, string strLabel, bool bDisabled, int nSocialHistoryDescriptionId);
        /// <summary>
        /// Unlike Insert, Update takes an external id string and no social history description id.
        /// </summary>
        void Update(int nSmokingStatusId, string strrecode, string strLabel, bool bDisabled, string strExternalId);
    }
}
