/*
 * Declares two parameterless logout operations.
 */
namespace JaltaLio.DataAccess
{
    public interface ILogins : IDataAccessObject
    {
        void LogOutConcurrences();
        void LogOut();
    }
}
