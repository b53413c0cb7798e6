/*
 * Declares ordered categories within an order template: insert at an order number, update, move up
 * or down, and delete by template id and category id.
 */
namespace JaltaLio.DataAccess
{
    public interface IOrderTemplate_Loinc_Categories : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nOrderTemplateID, string strCategoryName, int nOrderNum);
        void Update(int nOrderTemplateID, int nOrderNum);
        void UpdateMoveUp(int nOrderTemplateID, int nCategoryID, int nOrderNum);
        void UpdateMoveDown(int nOrderTemplateID, int nCategoryID, int nOrderNum);
        void Delete(int nOrderTemplateID, int nCategoryID);
    }
}
