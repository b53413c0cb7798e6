using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public interface IPathologyTypes : IDataAccessObject
    {
        // Methods
        DataSet Get();
        int Insert(string strPathologyType, bool bDisabled);
        void Update(int nPathologyTypeId, string strPathologyType, bool bDisabled);
        /// <summary>
        /// Toggles the type's Disabled flag rather than removing the row.
        /// </summary>
        void Delete(int nPathologyTypeId);
    }
}
