/*
 * Declares listing a user's right names, scoped by a membership user name.
 */
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
    public interface IPNUsers : IDataAccessObject
    {
        List<string> GetUserRightNames(string membershipUserName, string user);
    }
}
