using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data access for the ordered test list inside each order-template category; OrderNum gives
    /// each row's position within its category.
    /// </summary>
    public interface IOrderTemplate_Loincs : IDataAccessObject
    {
        // Methods
        DataSet Get();
        int Insert(int nCategoryID, int nLoincId, int nOrderNum);
        void Update(int nCategoryID, int nOrderNum);
        /// <summary>
        /// Swaps the row at nOrderNum with the one just above it, nOrderNum - 1, in the same
        /// category.
        /// </summary>
        void UpdateMoveUp(int nCategoryID, int nLoincId, int nOrderNum);
        void UpdateMoveDown(int nCategoryID, int nLoincId, int nOrderNum);
        void Delete(int nCategoryID, int nLoincId);
        /// <summary>
        /// Removes every test row of one category, for example before the category itself is
        /// deleted.
        /// </summary>
        void DeleteDeleteByCategoryId(int nCategoryID);
    }
}
