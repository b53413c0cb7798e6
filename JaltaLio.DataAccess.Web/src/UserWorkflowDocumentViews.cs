/*
 * Wraps the UserWorkflowDocumentViews web resource. Get reads it as a named DataSet. Insert, the
 * two move calls and Delete each send the same three keyed values to a route with a secure call.
 * After each write returns, it clears the cache entry under the same name that Get passes to
 * GetDataSetByName. A call that throws skips that step and leaves the cache as it was. When
 * CacheClient is null, the clear is skipped.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    public class UserWorkflowDocumentViews : DataAccessObject, IUserWorkflowDocumentViews
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("UserWorkflowDocumentViews");
        }

        /// <summary>
        /// Returns the int that the POST call gives back, handing it on only after the cache has
        /// been cleared.
        /// </summary>
        public int Insert(int nUserWorkflowID, int nWorkflowDocumentViewID, int nOrderNum)
        {
            Dictionary<string, object> lstProperties = new Dictionary<string, object>();
            lstProperties.Add("nUserWorkflowID", nUserWorkflowID);
            lstProperties.Add("nWorkflowDocumentViewID", nWorkflowDocumentViewID);
            lstProperties.Add("nOrderNum", nOrderNum);

            int nRow = this.Client.Execute<int>("UserWorkflowDocumentViews", HttpMethods.POST, lstProperties, WebExecuteType.Secure);
            this.Client.CacheClient?.ClearCache("UserWorkflowDocumentViews");

            return nRow;
        }

        /// <summary>
        /// Move up and move down differ only in their route, so the order change is decided by
        /// whatever serves those routes. Both send all three identifying values unchanged.
        /// </summary>
        public void UpdateMoveUp(int nUserWorkflowID, int nWorkflowDocumentViewID, int nOrderNum)
        {
            Dictionary<string, object> lstProperties = new Dictionary<string, object>();
            lstProperties.Add("nUserWorkflowID", nUserWorkflowID);
            lstProperties.Add("nWorkflowDocumentViewID", nWorkflowDocumentViewID);
            lstProperties.Add("nOrderNum", nOrderNum);

            this.Client.Execute("UserWorkflowDocumentViews/UpdateMoveUp", HttpMethods.PUT, lstProperties, WebExecuteType.Secure);
            this.Client.CacheClient?.ClearCache("UserWorkflowDocumentViews");
        }

        public void UpdateMoveDown(int nUserWorkflowID, int nWorkflowDocumentViewID, int nOrderNum)
        {
            Dictionary<string, object> lstProperties = new Dictionary<string, object>();
            lstProperties.Add("nUserWorkflowID", nUserWorkflowID);
            lstProperties.Add("nWorkflowDocumentViewID", nWorkflowDocumentViewID);
            lstProperties.Add("nOrderNum", nOrderNum);

            this.Client.Execute("UserWorkflowDocumentViews/UpdateMoveDown", HttpMethods.PUT, lstProperties, WebExecuteType.Secure);
            this.Client.CacheClient?.ClearCache("UserWorkflowDocumentViews");
        }

        /// <summary>
        /// Delete also sends the order number, using the DELETE verb on the base route rather than
        /// a sub-route.
        /// </summary>
        public void Delete(int nUserWorkflowID, int nWorkflowDocumentViewID, int nOrderNum)
        {
            Dictionary<string, object> lstProperties = new Dictionary<string, object>();
            lstProperties.Add("nUserWorkflowID", nUserWorkflowID);
            lstProperties.Add("nWorkflowDocumentViewID", nWorkflowDocumentViewID);
            lstProperties.Add("nOrderNum", nOrderNum);

            this.Client.Execute("UserWorkflowDocumentViews", HttpMethods.DELETE, lstProperties, WebExecuteType.Secure);
            this.Client.CacheClient?.ClearCache("UserWorkflowDocumentViews");
        }
    }
}
