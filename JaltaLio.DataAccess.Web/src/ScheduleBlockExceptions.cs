/*
 * Reads schedule block exceptions and posts one exception date for a given block, returning the id
 * the service sends back. This entity's cache is cleared only if that call returns without
 * throwing, and only when a cache client exists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.Tracing;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web 
{
	public class ScheduleBlockExceptions : DataAccessObject,IScheduleBlockExceptions
	{
		public DataSet Get()
		{
			var dataSet = Client.GetDataSetByName(GetType().Name);

			return dataSet;
		}
		
		public int Insert(int nScheduleBlockId, System.DateTime dtException)
		{
			Dictionary<String, Object> args = new Dictionary<String, Object>() 
			{
				
				{"nScheduleBlockId", nScheduleBlockId},
				{"dtException", dtException}
			};

			var id = Client.Execute<int>(Client.GetEntityNameFromType(GetType()), "POST", args, WebExecuteType.Post);

			Client.CacheClient?.ClearCache(Client.GetEntityNameFromType(GetType()));
			return id;
		}
  	}
}
