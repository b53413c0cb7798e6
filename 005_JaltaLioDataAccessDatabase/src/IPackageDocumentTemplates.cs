using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Links document templates to packages, one row per package and template pair.
    /// </summary>
    public interface IPackageDocumentTemplates : IDataAccessObject
    {
        // Methods
        DataSet Get();
        int Insert(int nPackageID, int nDocumentTemplateID);
        void Delete(int nPackageID, int nDocumentTemplateID);
        /// <summary>
        /// Removes every document-template link of one package.
        /// </summary>
        void DeleteByPackageId(int nPackageID);
    }
}
