/*
 * Reads GoToMeeting user data through the inherited Client. It returns a practice-wide count from
 * a typed Execute call with null parameters, and a single row for one user id. Neither method
 * touches the cache.
 */
using System.Collections.Generic;
using System.Data;

using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class UsersGoToMeeting : DataAccessObject, IUsersGoToMeeting
    {
        public int GetCountByPractice()
        {
            return Client.Execute<int>("UsersGoToMeeting/GetCountByPractice", "GET", null);
        }

        public DataRow GetByUserId(int nUserId)
        {
            Dictionary<string, object> htParameters = new Dictionary<string, object>();
            htParameters["nUserId"] = nUserId;

            return Client.GetDataRow("UsersGoToMeeting/GetByUserId", "GET", htParameters);
        }
    }
}
