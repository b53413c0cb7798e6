/*
 * Declares order templates. Insert takes only name, display name and type, while Update sets the
 * other settings, such as the document template, interface, order type and disabled flag.
 */
namespace JaltaLio.DataAccess
{
    public interface IOrderTemplates : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(string strTemplateName, string strDisplayName, int nTemplateType);
        void Update(int nOrderTemplateID, string strTemplateName, string strDisplayName, int nTemplateType, bool bSelectDiags, string strServiceColumn1Name, string strServiceColumn2Name, int nDocumentTemplateID, bool bDisabled, int nInteface, int nOrderType);
    }
}
