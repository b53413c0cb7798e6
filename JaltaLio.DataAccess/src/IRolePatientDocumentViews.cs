/*
 * Declares the ordered links between roles and patient document views; every member takes the role
 * id, the view id and the order number.
 */
using JaltaLio.DataAccess;

namespace JaltaLio.DataAccess
{
	public interface IRolePatientDocumentViews : IDataAccessObject ,IDataAccessCacheObject
	{
	   int Insert(int nRoleID, int nPatientDocumentViewID, int nOrderNum);
	   void UpdateMoveUp(int nRoleID, int nPatientDocumentViewID, int nOrderNum);
	   void UpdateMoveDown(int nRoleID, int nPatientDocumentViewID, int nOrderNum);
	   void Delete(int nRoleID, int nPatientDocumentViewID, int nOrderNum);
	}
}
