/*
 * Declares insert and update of order template locations. Update takes the location id and the
 * template id followed by the same fields as Insert.
 */
namespace JaltaLio.DataAccess
{
    public interface IOrderTemplateLocations : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nOrderTemplateId, string strName, string strCity, string strLocation, string strAddress, string strPhone, string strFax, bool bDisabled);
        void Update(int nLocationId, int nOrderTemplateId, string strName, string strCity, string strLocation, string strAddress, string strPhone, string strFax, bool bDisabled);
    }
}
