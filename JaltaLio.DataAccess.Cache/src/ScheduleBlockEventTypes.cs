/*
 * Reads the event type ids linked to one schedule block from cached link rows.
 */
namespace JaltaLio.DataAccess.Cache
{
	using JaltaLio.DataAccess.Database;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using static JaltaLio.DataAccess.Cache.DataAccessCacheObject;

	public static class ScheduleBlockEventTypes
	{
		/// <summary>
		/// Gives an empty list when the block has no links. It applies no enabled check.
		/// </summary>
		public static List<int> GetEventTypeIdByScheduleBlockId(this IScheduleBlockEventTypes obj, int nScheduleBlockId)
		{
			return (from row in obj.GetCacheDataRows() where (Convert.ToInt32(row["ScheduleBlockId"]) == nScheduleBlockId) select Convert.ToInt32(row["EventTypeId"])).ToList();
		}
	}
}
