/*
 * Handles patient document views for a user through Client, each view carrying an order number.
 * Each write sends the same three keyed values, user patient id, view id and order number, on a
 * route and verb that depend on the action. It then clears the UserPatientDocumentViews name when
 * a cache client is set. Get reads by that same name, and each write is followed by its clear.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class UserPatientDocumentViews : DataAccessObject, IUserPatientDocumentViews
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("UserPatientDocumentViews");
        }

        /// <summary>
        /// The order number is part of the delete request along with both ids.
        /// </summary>
        public void Delete(int nUserPatientId, int nPatientDocumentViewId, int nOrderNum)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("nUserPatientId", nUserPatientId);
            args.Add("nPatientDocumentViewId", nPatientDocumentViewId);
            args.Add("nOrderNum", nOrderNum);
            this.Client.Execute("UserPatientDocumentViews", "DELETE", args);

            this.Client.CacheClient?.ClearCache("UserPatientDocumentViews");
        }

        public int Insert(int nUserPatientId, int nPatientDocumentViewId, int nOrderNum)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("nUserPatientId", nUserPatientId);
            args.Add("nPatientDocumentViewId", nPatientDocumentViewId);
            args.Add("nOrderNum", nOrderNum);
            // The returned int is kept so the clear runs before returning. An exception from
            // Execute skips the clear.
            var _result = this.Client.Execute<int>("UserPatientDocumentViews", "POST", args);

            this.Client.CacheClient?.ClearCache("UserPatientDocumentViews");

            return _result;
        }

        /// <summary>
        /// MoveUp and MoveDown send the same three values by PUT on their own routes. No reordering
        /// is computed in this class; it only passes the current values along.
        /// </summary>
        public void MoveUp(int nUserPatientId, int nPatientDocumentViewId, int nOrderNum)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("nUserPatientId", nUserPatientId);
            args.Add("nPatientDocumentViewId", nPatientDocumentViewId);
            args.Add("nOrderNum", nOrderNum);
            this.Client.Execute("UserPatientDocumentViews/MoveUp", "PUT", args);

            this.Client.CacheClient?.ClearCache("UserPatientDocumentViews");
        }

        /// <summary>
        /// Mirrors MoveUp, differing only in the route name.
        /// </summary>
        public void MoveDown(int nUserPatientId, int nPatientDocumentViewId, int nOrderNum)
        {
            Dictionary<string, object> args = new Dictionary<string, object>();
            args.Add("nUserPatientId", nUserPatientId);
            args.Add("nPatientDocumentViewId", nPatientDocumentViewId);
            args.Add("nOrderNum", nOrderNum);
            this.Client.Execute("UserPatientDocumentViews/MoveDown", "PUT", args);

            this.Client.CacheClient?.ClearCache("UserPatientDocumentViews");
        }
    }
}
