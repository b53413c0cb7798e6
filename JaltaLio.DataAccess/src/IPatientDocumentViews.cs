/*
 * Declares the contract for saved patient document views, each with a tab name, colour, document
 * types, an and/or flag, tab values and a photos flag. It also implements IDataAccessCacheObject.
 */
namespace JaltaLio.DataAccess
{
    public interface IPatientDocumentViews : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strViewName, string strTabName, string strTabColor, string strDocTypes, bool bAndOr, string strTabValues, bool bPhotos);

        void Update(int nPatientDocumentViewID, string strViewName, string strTabName, string strTabColor, string strDocTypes, bool bAndOr, string strTabValues, bool bPhotos);
    }
}
