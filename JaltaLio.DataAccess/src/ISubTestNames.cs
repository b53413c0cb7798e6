/*
 * Declares sub-test name list reads plus insert and update, each carrying a name, a disabled flag
 * and a strLoinc string.
 */
namespace JaltaLio.DataAccess
{
    using System.Data;

    public interface ISubTestNames : IDataAccessObject
    {
        DataSet GetForListView();

        int Insert(string strSubTestName, bool disabled, string strLoinc);
        void Update(int SubTestNameId, string strSubTestName, bool disabled, string strLoinc);
    }
}
