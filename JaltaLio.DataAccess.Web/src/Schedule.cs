/*
 * Reads schedules and sends schedule inserts and updates to the web service. Each write carries a
 * date range, times of day, recurrence pattern fields, two flags and two id lists for facilities
 * and appointment resources. After a write it clears three caches: this entity's own and the
 * ScheduleApptResources and ScheduleFacilities caches, whose literal names match the read-only
 * classes of those names. Insert returns the id from the service, and Update returns nothing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.Tracing;
using JaltaLio.DataAccess.Web.Common;


namespace JaltaLio.DataAccess.Web
{
	public class Schedule : DataAccessObject,ISchedule
	{
		public DataSet Get()
		{
			var dataSet = Client.GetDataSetByName(GetType().Name);

			return dataSet;
		}


		/// <summary>
		/// dtStartDate and dtEndDate may be null, while the two times of day are required DateTime
		/// values. The facility and resource id lists are put into the dictionary as given, null
		/// included.
		/// </summary>
		public int Insert(
			Nullable<System.DateTime>	dtStartDate, 
			Nullable<System.DateTime>	dtEndDate, 
			bool bClosed, 
			System.DateTime dtStartTime, 
			System.DateTime dtEndTime, 
			System.Int32 nPatternfrequency, 
			System.Int32 nPatterntype, 
			System.Int32 nPatterndaysofweek, 
			System.Int32 nPatterndayofmonth, 
			System.Int32 nPatternmonthofyear, 
			System.Int32 nPatternoccurrenceinmonth, 
			System.Int32 nPatterninterval, 
			bool bAllApptResources, 
			bool bAllFacilities, 
			List<int> lScheduleFacilityIds,
			List<int> lScheduleApptResourceIds)
		{
			Dictionary<String, Object> args = new Dictionary<String, Object>() 
			{
				
				{"dtStartDate", dtStartDate},
				{"dtEndDate", dtEndDate},
				{"bClosed", bClosed},
				{"dtStartTime", dtStartTime},
				{"dtEndTime", dtEndTime},
				{"nPatternfrequency", nPatternfrequency},
				{"nPatterntype", nPatterntype},
				{"nPatterndaysofweek", nPatterndaysofweek},
				{"nPatterndayofmonth", nPatterndayofmonth},
				{"nPatternmonthofyear", nPatternmonthofyear},
				{"nPatternoccurrenceinmonth", nPatternoccurrenceinmonth},
				{"nPatterninterval", nPatterninterval},
				{"bAllApptResources", bAllApptResources},
				{"bAllFacilities", bAllFacilities},
				{"lScheduleFacilityIds", lScheduleFacilityIds},
				{"lScheduleApptResourceIds", lScheduleApptResourceIds}
			};

			var id = Client.Execute<int>(Client.GetEntityNameFromType(GetType()), "POST", args, WebExecuteType.Post);

			// The two related caches are cleared too because this write also sends the facility
			// and resource id lists. All three clears run only if Execute returns without
			// throwing.
			Client.CacheClient?.ClearCache(Client.GetEntityNameFromType(GetType()));
			Client.CacheClient?.ClearCache("ScheduleApptResources");
			Client.CacheClient?.ClearCache("ScheduleFacilities");
			return id;
		}

		public void Update(System.Int32 nId, 
			Nullable<System.DateTime>	dtStartDate, 
			Nullable<System.DateTime>	dtEndDate, 
			bool bClosed, 
			System.DateTime dtStartTime, 
			System.DateTime dtEndTime, 
			System.Int32 nPatternfrequency, 
			System.Int32 nPatterntype, 
			System.Int32 nPatterndaysofweek, 
			System.Int32 nPatterndayofmonth, 
			System.Int32 nPatternmonthofyear, 
			System.Int32 nPatternoccurrenceinmonth, 
			System.Int32 nPatterninterval, 
			bool bAllApptResources, 
			bool bAllFacilities,
			List<int> lScheduleFacilityIds, 
			List<int> lScheduleApptResourceIds)
		{

			// Carries every key Insert sends plus nId, which names the schedule to change.
			Dictionary<String, Object> args = new Dictionary<String, Object>() 
			{
				{"nId", nId},
				{"dtStartDate", dtStartDate},
				{"dtEndDate", dtEndDate},
				{"bClosed", bClosed},
				{"dtStartTime", dtStartTime},
				{"dtEndTime", dtEndTime},
				{"nPatternfrequency", nPatternfrequency},
				{"nPatterntype", nPatterntype},
				{"nPatterndaysofweek", nPatterndaysofweek},
				{"nPatterndayofmonth", nPatterndayofmonth},
				{"nPatternmonthofyear", nPatternmonthofyear},
				{"nPatternoccurrenceinmonth", nPatternoccurrenceinmonth},
				{"nPatterninterval", nPatterninterval},
				{"bAllApptResources", bAllApptResources},
				{"bAllFacilities", bAllFacilities},
				{"lScheduleFacilityIds", lScheduleFacilityIds},
				{"lScheduleApptResourceIds", lScheduleApptResourceIds}
			};

			Client.Execute(Client.GetEntityNameFromType(GetType()), "PUT", args, WebExecuteType.Post);

			// Same three caches as Insert, cleared in the same order after the PUT returns.
			Client.CacheClient?.ClearCache(Client.GetEntityNameFromType(GetType()));
			Client.CacheClient?.ClearCache("ScheduleApptResources");
			Client.CacheClient?.ClearCache("ScheduleFacilities");
		}
  	}
}
