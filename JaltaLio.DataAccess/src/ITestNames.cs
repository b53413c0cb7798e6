/*
 * Declares test name reads as DataSets, plus insert and update carrying a name, a disabled flag
 * and a strSnomed string.
 */
namespace JaltaLio.DataAccess
{
    using System.Data;

    public interface ITestNames : IDataAccessObject
    {
        DataSet GetForListView();

        DataSet GetForListViews();

        int Insert(string strTestName, bool disabled, string strSnomed);
        void Update(int TestNameId, string strTestName, bool disabled, string strSnomed);
    }
}
