/*
 * Queries scheduling data through fixed ScheduleManagement routes rather than the derived entity
 * name, and it clears no cache. GetSchedule fetches a data set for one appointment resource,
 * service facility and day with the GET verb. The two conflict methods post the same eight
 * arguments, including a list of resource ids, and each returns a data table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.Tracing;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web 
{
	public class ScheduleManagement : DataAccessObject, IScheduleManagement
	{
		public DataSet GetSchedule(int nApptResourceId, int nServiceFacilityId, DateTime dtDay)
		{
			Dictionary<String, Object> args = new Dictionary<String, Object>()
			{
				{ "nApptResourceId", nApptResourceId },
				{ "nServiceFacilityId", nServiceFacilityId },
				{ "dtDay", dtDay }
			};

			// The route is a literal string, so renaming this class leaves the route unchanged.
			var dataSet = Client.GetDataSet("ScheduleManagement/GetSchedule", "GET", args);

			return dataSet;
		}


		public DataTable GetConflictsMobile(Int32 nPatientAppointmentId, Int32 nOfficeAppointmentId, List<int> nApptResourceIds, Int32 nServiceFacilityId, Int32 nApptTypeId, DateTime dtDay, DateTime dtTime, Int32 nDuration)
		{
			Dictionary<String, Object> args = new Dictionary<String, Object>()
			{
				{"nPatientAppointmentId", nPatientAppointmentId},{"nOfficeAppointmentId", nOfficeAppointmentId},{"nApptResourceIds", nApptResourceIds},{"nServiceFacilityId", nServiceFacilityId},{"nApptTypeId", nApptTypeId},{"dtDay", dtDay},{"dtTime", dtTime},{"nDuration", nDuration}
			};

			// The appointment ids, resource id list, facility, type, day, time and duration all go
			// in one POST, and the result comes back as a single table.
			var dt = Client.GetDataTable("ScheduleManagement/GetConflictsMobile", "POST", args);

			return dt;
		}

		public DataTable GetConflictsMobile2(Int32 nPatientAppointmentId, Int32 nOfficeAppointmentId, List<int> nApptResourceIds, Int32 nServiceFacilityId, Int32 nApptTypeId, DateTime dtDay, DateTime dtTime, Int32 nDuration)
		{
			Dictionary<String, Object> args = new Dictionary<String, Object>()
			{
				{"nPatientAppointmentId", nPatientAppointmentId},{"nOfficeAppointmentId", nOfficeAppointmentId},{"nApptResourceIds", nApptResourceIds},{"nServiceFacilityId", nServiceFacilityId},{"nApptTypeId", nApptTypeId},{"dtDay", dtDay},{"dtTime", dtTime},{"nDuration", nDuration}
			};

			// Sends exactly the same argument keys and values as GetConflictsMobile. The two
			// methods differ only in the route suffix.
			var dt = Client.GetDataTable("ScheduleManagement/GetConflictsMobile2", "POST", args);

			return dt;
		}
	}
}
