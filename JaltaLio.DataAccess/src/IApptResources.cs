/*
 * Contract for cacheable appointment resources. It covers inserting and updating a resource's
 * details, a bulk call over a list of resource ids, and a DataSet lookup of optional ids for a
 * day, time, duration and facility. InsertDetail sets the current resource trace value, and Update
 * binds nApptResourceId to it.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess
{
	public interface IApptResources : IDataAccessObject, IDataAccessCacheObject
	{
		[Tracing.TracingParameterSet(Tracing.TracingParameter.CurrentApptResourceId)]
		int InsertDetail(string strName, string strDescription, int nResourceType, 
			string strExternalID, string strEmail, string strColor, bool bDisabled, 
			int nOrderNum, string strScheduleBackgroundColor, int nServiceFacilityId);


		/// <summary>
		/// Both the new and the previous service facility ids are passed, so the caller must know
		/// the facility the resource had before this edit.
		/// </summary>
		[Tracing.TracingParameterReplace(Tracing.TracingParameter.CurrentApptResourceId, "nApptResourceId")]
		void Update(int nApptResourceId, string strName, string strDescription, int nResourceType, 
			string strExternalID, string strEmail, string strColor, bool bDisabled,
			int nOrderNum, string strScheduleBackgroundColor, int nServiceFacilityId, int nOldServiceFacilityId);

		void UpdateMyAppointmentNOW(List<int> nResourceIds);

		DataSet GetOptionalIds(int nEventTypeId, System.DateTime dtDay, System.DateTime dtTime, int nDuration, int nServiceFacilityId,
			bool bProcessRoom, bool bProcessEquipment);
	}
}
