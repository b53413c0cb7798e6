/*
 * Reads block-to-resource link data and posts a block id with an untyped ArrayList of resources,
 * then clears this entity's cache. The list's element type is not checked here, so whatever it
 * holds is passed on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using JaltaLio.Tracing;
using JaltaLio.DataAccess.Web.Common;


namespace JaltaLio.DataAccess.Web
{
	public class ScheduleBlockApptResources : DataAccessObject,IScheduleBlockApptResources
	{
		public DataSet Get()
		{
			var dataSet = Client.GetDataSetByName(GetType().Name);

			return dataSet;
		}


		public void Insert(int nScheduleBlockId, ArrayList lstResources)
		{
			Dictionary<String, Object> args = new Dictionary<string, object>()
			{
				{"nScheduleBlockId", nScheduleBlockId},
				{"lstResources", lstResources}
			};
			Client.Execute(Client.GetEntityNameFromType(GetType()), "POST", args, WebExecuteType.Post);

			Client.CacheClient?.ClearCache(Client.GetEntityNameFromType(GetType()));
		}
  	}
}
