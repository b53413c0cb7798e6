using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public interface IPathologySites : IDataAccessObject
    {
        // Methods
        DataSet Get();
        int Insert(string strPathologySite, bool bDisabled);
        void Update(int nPathologySiteId, string strPathologySite, bool bDisabled);
        /// <summary>
        /// Toggles the site's Disabled flag rather than removing the row.
        /// </summary>
        void Delete(int nPathologySiteId);
    }
}
