/*
 * Reads schedule blocks and sends their inserts, updates and deletes to the web service, and each
 * write is followed by clearing this entity's cache. A block carries a name, date range, times of
 * day, slot color, recurrence pattern fields and four flags. Unlike Schedule, its facility and
 * resource links are not sent here. ScheduleBlockFacilities and ScheduleBlockApptResources post
 * those with a block id. Delete and DeleteItems both send the DELETE verb, the second to a
 * /DeleteItems route. Migrate sends no arguments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	public class ScheduleBlock : DataAccessObject,IScheduleBlock
	{
		public DataSet Get()
		{
			var dataSet = Client.GetDataSetByName(GetType().Name);

			return dataSet;
		}

		public int Insert(
			Nullable<System.DateTime>	dtStartDate, 
			Nullable<System.DateTime>	dtEndDate, 
			String strName, 
			System.DateTime dtStartTime, 
			System.DateTime dtEndTime, 
			String strTimeSlotColor, 
			System.Int32 nPatternfrequency, 
			System.Int32 nPatterntype, 
			System.Int32 nPatterndaysofweek, 
			System.Int32 nPatterndayofmonth, 
			System.Int32 nPatternmonthofyear, 
			System.Int32 nPatternoccurrenceinmonth, 
			System.Int32 nPatterninterval, 
			bool bInMyAppointmentNow, 
			bool bOverrideAllowed, 
			bool bAllApptResources, 
			bool bAllFacilities)
		{
			// The nullable start and end dates may be null, and strName and strTimeSlotColor are
			// placed in the dictionary as given.
			Dictionary<String, Object> args = new Dictionary<String, Object>() 
			{
				
				{"dtStartDate", dtStartDate},
				{"dtEndDate", dtEndDate},
				{"strName", strName},
				{"dtStartTime", dtStartTime},
				{"dtEndTime", dtEndTime},
				{"strTimeSlotColor", strTimeSlotColor},
				{"nPatternfrequency", nPatternfrequency},
				{"nPatterntype", nPatterntype},
				{"nPatterndaysofweek", nPatterndaysofweek},
				{"nPatterndayofmonth", nPatterndayofmonth},
				{"nPatternmonthofyear", nPatternmonthofyear},
				{"nPatternoccurrenceinmonth", nPatternoccurrenceinmonth},
				{"nPatterninterval", nPatterninterval},
				{"bInMyAppointmentNow", bInMyAppointmentNow},
				{"bOverrideAllowed", bOverrideAllowed},
				{"bAllApptResources", bAllApptResources},
				{"bAllFacilities", bAllFacilities}
			};

			// Execute<int> converts the service reply into the new block's id, which is returned
			// only after the cache is cleared.
			var id = Client.Execute<int>(Client.GetEntityNameFromType(GetType()), "POST", args, WebExecuteType.Post);

			Client.CacheClient?.ClearCache(Client.GetEntityNameFromType(GetType()));
			return id;
		}

		public void Update(
			System.Int32 nScheduleBlockId, 
			Nullable<System.DateTime>	dtStartDate, 
			Nullable<System.DateTime>	dtEndDate, 
			String strName, 
			System.DateTime dtStartTime, 
			System.DateTime dtEndTime, 
			String strTimeSlotColor, 
			System.Int32 nPatternfrequency, 
			System.Int32 nPatterntype, 
			System.Int32 nPatterndaysofweek, 
			System.Int32 nPatterndayofmonth, 
			System.Int32 nPatternmonthofyear, 
			System.Int32 nPatternoccurrenceinmonth, 
			System.Int32 nPatterninterval, 
			bool bInMyAppointmentNow, 
			bool bOverrideAllowed, 
			bool bAllApptResources, 
			bool bAllFacilities)
		{

			// Carries every key Insert sends plus nScheduleBlockId, which selects the block to
			// update.
			Dictionary<String, Object> args = new Dictionary<String, Object>() 
			{
				
				{"dtStartDate", dtStartDate},
				{"dtEndDate", dtEndDate},
				{"strName", strName},
				{"dtStartTime", dtStartTime},
				{"dtEndTime", dtEndTime},
				{"strTimeSlotColor", strTimeSlotColor},
				{"nPatternfrequency", nPatternfrequency},
				{"nPatterntype", nPatterntype},
				{"nPatterndaysofweek", nPatterndaysofweek},
				{"nPatterndayofmonth", nPatterndayofmonth},
				{"nPatternmonthofyear", nPatternmonthofyear},
				{"nPatternoccurrenceinmonth", nPatternoccurrenceinmonth},
				{"nPatterninterval", nPatterninterval},
				{"bInMyAppointmentNow", bInMyAppointmentNow},
				{"bOverrideAllowed", bOverrideAllowed},
				
				{"nScheduleBlockId", nScheduleBlockId},
				{"bAllApptResources", bAllApptResources},
				{"bAllFacilities", bAllFacilities}
			};

			Client.Execute(Client.GetEntityNameFromType(GetType()), "PUT", args, WebExecuteType.Post);

			Client.CacheClient?.ClearCache(Client.GetEntityNameFromType(GetType()));
		}


		public void Delete(System.Int32 nScheduleBlockId)
		{
			Dictionary<String, Object> args = new Dictionary<String, Object>()
			{			
				{"nScheduleBlockId", nScheduleBlockId}
			};

			// The HTTP verb is DELETE while the transfer kind stays WebExecuteType.Post, as in the
			// other writes of this class.
			Client.Execute(Client.GetEntityNameFromType(GetType()), "DELETE", args, WebExecuteType.Post);

			Client.CacheClient?.ClearCache(Client.GetEntityNameFromType(GetType()));

		}
		public void DeleteItems(System.Int32 nScheduleBlockId)
		{
			Dictionary<String, Object> args = new Dictionary<String, Object>()
			{			
				{"nScheduleBlockId", nScheduleBlockId}
			};

			// Targets the /DeleteItems route with the same block id. Only this entity's cache is
			// cleared, not the caches of the ScheduleBlock link classes.
			Client.Execute(Client.GetEntityNameFromType(GetType()) + "/DeleteItems", "DELETE", args, WebExecuteType.Post);

			Client.CacheClient?.ClearCache(Client.GetEntityNameFromType(GetType()));
		}
		public void Migrate()
		{
			 // Passes null instead of an argument dictionary, so no block id is sent, and the
			 // whole entity cache is cleared afterwards.
			 Client.Execute(Client.GetEntityNameFromType(GetType()) + "/Migrate", "PUT", null, WebExecuteType.Post);

		Client.CacheClient?.ClearCache(Client.GetEntityNameFromType(GetType()));
		}
}
}
