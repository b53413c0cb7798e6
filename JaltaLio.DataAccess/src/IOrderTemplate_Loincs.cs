/*
 * Declares ordered LOINC entries within a category: insert at an order number, update, move up or
 * down, delete one entry, or delete by category id.
 */
namespace JaltaLio.DataAccess
{
    public interface IOrderTemplate_Loincs : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nCategoryID, int nLoincId, int nOrderNum);
        void Update(int nCategoryID, int nOrderNum);
        void UpdateMoveUp(int nCategoryID, int nLoincId, int nOrderNum);
        void UpdateMoveDown(int nCategoryID, int nLoincId, int nOrderNum);
        void Delete(int nCategoryID, int nLoincId);
        void DeleteDeleteByCategoryId(int nCategoryID);
    }
}
