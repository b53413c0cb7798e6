/*
 * Maintains the OrderTemplateComments table. Get reads the whole table through the client's
 * by-name dataset call. Insert and Update each write one comment row, then refresh the
 * DataSetCaching entry and clear the CacheClient entry under the same table name, in that order.
 * The cache steps run only after the write returns, so if Execute throws neither runs. When no
 * CacheClient is set, the ?. skips the clear.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class OrderTemplateComments : DataAccessObject, IOrderTemplateComments
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("OrderTemplateComments", null, null);
        }

        public int Insert(int nOrderTemplateId, string strCommentName, string strCommentDetail, bool bDisabled)
        {
            string strSQL = "INSERT INTO OrderTemplateComments (OrderTemplateId, CommentName, CommentText, Disabled) VALUES (?ordertemplateid,?commentname,?commentdetail,?disabled)";
            // The insert result is captured before the cache calls and returned unchanged.
            int nId = this.Client.Execute(strSQL, new Dictionary<string, object> { { "?ordertemplateid", nOrderTemplateId }, { "?commentname", strCommentName }, { "?commentdetail", strCommentDetail }, { "?disabled", bDisabled } });

            Client.DataSetCaching.Update("OrderTemplateComments");
            Client.CacheClient?.ClearCache("OrderTemplateComments");

            return nId;
        }

        public void Update(int nCommentId, string strCommentName, string strCommentDetail, bool bDisabled)
        {
            string strSQL = "UPDATE OrderTemplateComments SET CommentName=?Commentname, CommentText=?Commentdetail, Disabled=?disabled WHERE CommentId=?id";
            this.Client.Execute(strSQL, new Dictionary<string, object> { { "?commentname", strCommentName }, { "?commentdetail", strCommentDetail }, { "?disabled", bDisabled }, { "?id", nCommentId } });

            Client.DataSetCaching.Update("OrderTemplateComments");
            Client.CacheClient?.ClearCache("OrderTemplateComments");
        }
    }
}
