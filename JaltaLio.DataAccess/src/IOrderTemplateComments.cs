/*
 * Declares inserting a comment under an order template and updating it by comment id, each with a
 * name, detail and disabled flag.
 */
namespace JaltaLio.DataAccess
{
    public interface IOrderTemplateComments : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nOrderTemplateId, string strCommentName, string strCommentDetail, bool bDisabled);
        void Update(int nCommentId, string strCommentName, string strCommentDetail, bool bDisabled);
    }
}
