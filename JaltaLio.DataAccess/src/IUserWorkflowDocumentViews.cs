/*
 * Declares an ordered list of workflow document views per user workflow id, where insert, both
 * moves and delete each take the view id and its order number.
 */
namespace JaltaLio.DataAccess
{
    using System.Data.SqlClient;

    public interface IUserWorkflowDocumentViews : IDataAccessObject, IDataAccessCacheObject
    {
        int Insert(int nUserWorkflowID, int nWorkflowDocumentViewID, int nOrderNum);
        void UpdateMoveUp(int nUserWorkflowID, int nWorkflowDocumentViewID, int nOrderNum);
        void UpdateMoveDown(int nUserWorkflowID, int nWorkflowDocumentViewID, int nOrderNum);
        void Delete(int nUserWorkflowID, int nWorkflowDocumentViewID, int nOrderNum);
    }
}
