/*
 * Sends two parameterless PUTs, to Logins/LogOutConcurrences and to Logins/LogOut; neither returns
 * a value.
 */
namespace JaltaLio.DataAccess.Web
{
    public class Logins: DataAccessObject, ILogins
    {
        public void LogOutConcurrences()
        {
            this.Client.Execute("Logins/LogOutConcurrences", "PUT");
        }

        public void LogOut()
        {
            this.Client.Execute("Logins/LogOut", "PUT");
        }
    }
}
