/*
 * Declares a practice lookup and running a query, both scoped by a membership user name.
 */
namespace JaltaLio.DataAccess
{
    public interface IPNExports : IDataAccessObject
    {
        PracticeExport GetPractice(string membershipUserName, string practiceName);
        System.Data.DataTable RunQuery(string membershipUserName, string query);
    }
}
