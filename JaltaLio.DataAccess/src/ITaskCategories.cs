/*
 * Declares insert and update of task categories by name and disabled flag.
 */
namespace JaltaLio.DataAccess
{
    public interface ITaskCategories : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strCategoryName, bool bDisabled);
        void Update(int nTaskCategoryID, string strCategoryName, bool bDisabled);
    }
}
