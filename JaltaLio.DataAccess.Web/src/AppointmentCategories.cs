/*
 * Reads and writes appointment categories through the shared Client. Get fetches a data set by the
 * name "AppointmentCategories". Insert and Update send their fields to that same route and then
 * clear named cache entries. Clearing runs only after the request returns, and is skipped whenever
 * Client has no CacheClient.
 */
using System;
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess.Web.Common;
namespace JaltaLio.DataAccess.Web
{
   public class AppointmentCategories : DataAccessObject, IAppointmentCategories
   {
      		/// <summary>
		/// Interface to method: Get()
		/// </summary>
		public DataSet Get() 
		{
			return Client.GetDataSetByName(
				"AppointmentCategories"
				);
		}
		/// <summary>
		/// Interface to method: Insert(System.String Name,System.Boolean Disabled)
		/// </summary>
		public int Insert(System.String Name,System.Boolean Disabled) 
		{
			Dictionary<string, object> hashWebRequestParams = new Dictionary<string, object>
			{
				{ "Name", Name },
				{ "Disabled", Disabled }
			};

			// Insert returns the int that Execute produces. Because the cache is cleared only
			// after this call returns, an exception thrown here leaves the cache untouched.
			int result = Client.Execute<int>("AppointmentCategories", "POST", hashWebRequestParams, WebExecuteType.Default
			);

			var cacheClient = Client.CacheClient;

			cacheClient?.ClearCache("AppointmentCategories");

			return result;
		}

		/// <summary>
		/// Interface to method: Update(System.Int32 AppointmentCategoryId,System.String Name,System.Boolean Disabled)
		/// </summary>
		public void Update(System.Int32 AppointmentCategoryId,System.String Name,System.Boolean Disabled) 
		{
			// Example: an id of 7, Name "Follow-up" and Disabled false become three entries sent
			// with PUT to the same route.
			Dictionary<string, object> hashWebRequestParams = new Dictionary<string, object>
			{
				{ "AppointmentCategoryId", AppointmentCategoryId },
				{ "Name", Name },
				{ "Disabled", Disabled }
			};

			Client.Execute("AppointmentCategories", "PUT", hashWebRequestParams, WebExecuteType.Default
			);

			// Update also clears the "EventType" entry, which Insert does not. Each line reads
			// CacheClient afresh and does nothing when it is null.
			Client.CacheClient?.ClearCache("AppointmentCategories");
			Client.CacheClient?.ClearCache("EventType");
		}
   }
}
