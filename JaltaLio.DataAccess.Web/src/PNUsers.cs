using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;


namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Web version of <see cref="IPNUsers"/>
    /// </summary>
    public class PNUsers : DataAccessObject, IPNUsers
    {
        /// <summary>
        /// Retrieves a list of right names for a user
        /// </summary>
        /// <param name="membershipUserName">User membership name</param>
        /// <param name="user">Username</param>
        /// <returns>A list of right names</returns>
        public List<string> GetUserRightNames(string membershipUserName, string user)
        {
            // The keys must match the parameter names the remote action expects, since the service
            // binds arguments by name.
            var requestDictionary = new Dictionary<string, object>
            {
                { "membershipUserName", membershipUserName}, { "user", user }
            };
            // The action name must match the server endpoint. The result is passed straight back
            // to the caller without any local filtering.
            var response = Client.Execute<List<string>>(WebUrl.Action("GetUserRightNames"), HttpMethods.POST, requestDictionary);
            return response;
        }
    }
}
