/*
 * Declares create and update for workflow document views. Insert returns an int, and Update takes
 * an id plus the same six fields in the same order.
 */
using JaltaLio.Tracing;

namespace JaltaLio.DataAccess
{
    public interface IWorkflowDocumentViews : IDataAccessObject, IDataAccessCacheObject
	{
        #region "methods"

        int Insert(string strViewName, string strTabName, string strTabColor, string strSavedSearch, string strWorkflows, bool bDisabled);
        void Update(int nWorkflowDocumentViewID, string strViewName, string strTabName, string strTabColor, string strSavedSearch, string strWorkflows, bool bDisabled);

        #endregion
    }
}
