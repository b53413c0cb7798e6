using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Data access for order-template categories; OrderNum orders categories within one order
    /// template.
    /// </summary>
    public interface IOrderTemplate_Loinc_Categories : IDataAccessObject
    {
        // Methods
        DataSet Get();
        int Insert(int nOrderTemplateID, string strCategoryName, int nOrderNum);
        /// <summary>
        /// Closes the gap left after the category at nOrderNum is removed, by shifting every later
        /// category in the template back by one.
        /// </summary>
        void Update(int nOrderTemplateID, int nOrderNum);
        void UpdateMoveUp(int nOrderTemplateID, int nCategoryID, int nOrderNum);
        void UpdateMoveDown(int nOrderTemplateID, int nCategoryID, int nOrderNum);
        /// <summary>
        /// Removes only the category row; its test rows are removed separately, through
        /// IOrderTemplate_Loincs.DeleteDeleteByCategoryId.
        /// </summary>
        void Delete(int nOrderTemplateID, int nCategoryID);
    }
}
