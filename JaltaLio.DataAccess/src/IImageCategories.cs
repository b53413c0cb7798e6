/*
 * Stores named image categories that can be disabled. Insert returns the new id, Update rewrites
 * the name and flag for an existing id, and no delete is declared.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IImageCategories : IDataAccessObject, IDataAccessCacheObject
    {
        [TracingParameterSetAttribute(TracingParameter.CurrentImageCategorieId)]
        int Insert(string strName, bool bDisabled);
        [TracingParameterReplaceAttribute(TracingParameter.CurrentImageCategorieId, "nImageCategoryId")]
        void Update(int nImageCategoryId, string strName, bool bDisabled);
    }
}
