using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace JaltaLio.DataAccess.Database
{
    public class PNUsers : DataAccessObject, IPNUsers
    {
        /// <summary>
        /// The rights granted to the named user of the signed-in practice, directly or through a
        /// role; an unknown user has none. The practice argument is the one already signed in.
        /// </summary>
        public List<string> GetUserRightNames(string membershipUserName, string user)
        {
            DataRow drUser = Client.Users.GetByUsername(user);
            if (drUser == null) return new List<string>();
            return Client.AccessRights.GetByUserId(Convert.ToInt32(drUser["UserId"])).ToList();
        }
    }
}
