/*
 * Declares links between packages and document templates: insert one link, delete one, or delete
 * by package id.
 */
namespace JaltaLio.DataAccess
{
    public interface IPackageDocumentTemplates : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nPackageID, int nDocumentTemplateID);
        void Delete(int nPackageID, int nDocumentTemplateID);
        void DeleteByPackageId(int nPackageID);
    }
}
