/*
 * Contract for inserting and updating cacheable appointment flow statuses. Insert is tagged to set
 * the current flow-status trace value, and Update binds nApptFlowStatusID to it.
 */
namespace JaltaLio.DataAccess
{
	public interface IApptFlowStatuses : IDataAccessObject, IDataAccessCacheObject 
	{
		[Tracing.TracingParameterSet(Tracing.TracingParameter.CurrentApptFlowStatuseId)]
		int Insert(string strApptFlowStatus, int nOrderNum, bool bDisabled);

		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentApptFlowStatuseId, "nApptFlowStatusID")]
		void Update(int nApptFlowStatusID, string strApptFlowStatus, int nOrderNum, bool bDisabled);
	}
}
