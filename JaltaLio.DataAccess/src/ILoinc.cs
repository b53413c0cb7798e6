/*
 * Searches LOINC codes by number prefix, by name prefix or by category, and returns the number for
 * an id.
 */
using System.Data;

namespace JaltaLio.DataAccess
{
    public interface ILoinc : IDataAccessObject
    {
        DataSet GetByNumForListView(string strLoincNumberStartsWith);
        DataSet GetByNameForListView(string strCommonNameStartsWith);
        DataSet GetByCategoryForListView(int nCategoryID);
        string GetNumById(int nLoincId);
    }
}
