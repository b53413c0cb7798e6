/*
 * Read-only access to the UserApptResourceGroupResources dataset. UserApptResourceGroups clears
 * this cache whenever a group is inserted, updated or deleted.
 */
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;
using System.Net.Http;
using JaltaLio.Tracing;


namespace JaltaLio.DataAccess.Web
{
    public class UserApptResourceGroupResources : DataAccessObject, IUserApptResourceGroupResources
    {
        public System.Data.DataSet Get()
        {
            return Client.GetDataSetByName("UserApptResourceGroupResources");
        }
    }
}
