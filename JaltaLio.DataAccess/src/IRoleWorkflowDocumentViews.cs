/*
 * Declares the ordered links between roles and workflow document views; every member takes the
 * role id, the view id and the order number.
 */
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess
{
	public interface IRoleWorkflowDocumentViews : IDataAccessObject ,IDataAccessCacheObject
	{
	   int Insert(int nRoleID, int nWorkflowDocumentViewID, int nOrderNum);
	   void UpdateMoveUp(int nRoleID, int nWorkflowDocumentViewID, int nOrderNum);
	   void UpdateMoveDown(int nRoleID, int nWorkflowDocumentViewID, int nOrderNum);
	   void Delete(int nRoleID, int nWorkflowDocumentViewID, int nOrderNum);
	}
}
