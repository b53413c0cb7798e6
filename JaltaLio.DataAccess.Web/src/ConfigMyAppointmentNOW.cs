/*
 * Reads and writes a cached configuration. Get goes through GetDataSetByName, and every write
 * first calls the service and then clears the "ConfigMyAppointmentNOW" cache entry, which is the
 * same name Get reads by. The null-conditional skips the clearing when Client.CacheClient is null.
 * If a service call throws, the clearing after it is never reached.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web;
using JaltaLio.Tracing;
using JaltaLio.DataAccess.Web.Common;
using System.Runtime.CompilerServices;



#pragma warning disable CS1591

namespace JaltaLio.DataAccess.Web
{
	public class ConfigMyAppointmentNOW : DataAccessObject, IConfigMyAppointmentNOW, IDataAccessCacheObject
	{
		public DataSet Get ()
		{
			// The name passed here is the cache entry that every write below clears.
			return Client.GetDataSetByName("ConfigMyAppointmentNOW"); 			
		} // End Get 


		public int Insert (int nDaysOfTheWeek, int nTimesOfDay)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "nDaysOfTheWeek", nDaysOfTheWeek },
				{ "nTimesOfDay", nTimesOfDay }
			};

			// The result is held in rv so the cache can be cleared before it is returned.
			int rv = Client.Execute<int>("ConfigMyAppointmentNOW", "POST", parameters, default(WebExecuteType));

			Client.CacheClient?.ClearCache("ConfigMyAppointmentNOW");

			return rv;
		} // End Insert 


		/// <summary>
		/// Every setting is sent on each call. Day-of-week and time-of-day values are not part of
		/// this call; UpdateDayTime sends those.
		/// </summary>
		public void Update (int nTemplateId, string strUrl, string strUrlLabel, string strTextNowMessge, bool bEnabledEmail, bool bEnabledTextPage, int nScheduleBufferInHours, bool bEnabledOnlineBooking)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "nTemplateId", nTemplateId },
				{ "strUrl", strUrl },
				{ "strUrlLabel", strUrlLabel },
				{ "strTextNowMessge", strTextNowMessge },
				{ "bEnabledEmail", bEnabledEmail },
				{ "bEnabledTextPage", bEnabledTextPage },
				{ "nScheduleBufferInHours", nScheduleBufferInHours },
				{ "bEnabledOnlineBooking", bEnabledOnlineBooking }
			};

			Client.Execute("ConfigMyAppointmentNOW", "PUT", parameters);

			Client.CacheClient?.ClearCache("ConfigMyAppointmentNOW");
		} // End Update 


		public void UpdateDayTime (int dayOfWeek, int timeOfDay)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "dayOfWeek", dayOfWeek },
				{ "timeOfDay", timeOfDay }
			};

			Client.Execute("ConfigMyAppointmentNOW/UpdateDayTime", "PUT", parameters);

			Client.CacheClient?.ClearCache("ConfigMyAppointmentNOW");
		}


		/// <summary>
		/// Sends no parameters, only the route and the PUT verb, yet still clears the cache
		/// afterwards.
		/// </summary>
		public void UpdateLastSynced()
		{
			Client.Execute("ConfigMyAppointmentNOW/UpdateLastSynced", "PUT");
			Client.CacheClient?.ClearCache("ConfigMyAppointmentNOW");
		}

	}	// End ConfigMyAppointmentNOW class
} // End JaltaLio namespace
