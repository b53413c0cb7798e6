/*
 * Reads block-to-event-type link data and posts a block id with an untyped ArrayList of event
 * types, then clears this entity's cache. Nothing here checks the list's contents or length before
 * sending.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using JaltaLio.Tracing;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web 
{
	public class ScheduleBlockEventTypes : DataAccessObject,IScheduleBlockEventTypes
	{
		public DataSet Get()
		{
			var dataSet = Client.GetDataSetByName(GetType().Name);

			return dataSet;
		}

		public void Insert(int nScheduleBlockId, ArrayList lstEventTypes)
		{
			Dictionary<String, Object> args = new Dictionary<string, object>()
			{
				{"nScheduleBlockId", nScheduleBlockId},
				{"lstEventTypes", lstEventTypes}
			};
			Client.Execute(Client.GetEntityNameFromType(GetType()), "POST", args, WebExecuteType.Post);

			Client.CacheClient?.ClearCache(Client.GetEntityNameFromType(GetType()));
		}
  	}
}
