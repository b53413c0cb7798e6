/*
 * Reads the appointment-resource links of schedule blocks from cached rows. One method returns
 * sorted resource details for one block, the other the block ids tied to a set of resources, which
 * GetByRange uses for filtering.
 */
namespace JaltaLio.DataAccess.Cache
{
	using JaltaLio.DataAccess.Database;
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using static JaltaLio.DataAccess.Cache.DataAccessCacheObject;

	public static class ScheduleBlockApptResources
	{
		/// <summary>
		/// An inner join with the resource cache drops links to resources missing from it, and no
		/// Disabled check is made. Rows sort by OrderNum, then ResourceName.
		/// </summary>
		public static DataSet GetByScheduleBlockId(this IScheduleBlockApptResources obj, int nScheduleBlockId)
		{
			return (from row in obj.GetCacheDataRows()
					join rowApptResources in obj.Client.ApptResources.GetCacheDataRows() on Convert.ToInt32(row["apptresourceid"]) equals Convert.ToInt32(rowApptResources["apptresourceid"])
					where (Convert.ToInt32(row["scheduleblockid"]) == nScheduleBlockId)
					orderby rowApptResources["OrderNum"], rowApptResources["ResourceName"]
					select new
					{
						apptresourceid = Convert.ToInt32(rowApptResources["apptresourceid"]),
						resourcename = Convert.ToString(rowApptResources["resourcename"])
					}).ToDataSet();

		}

		/// <summary>
		/// Returns null, not an empty list, for null or empty input, so callers must check first. A
		/// block linked to several requested resources appears once per link.
		/// </summary>
		public static List<int> GetScheduleBlockIdsByApptResourceIds(this IScheduleBlockApptResources obj, List<int> nApptResourceIds)
		{
			if (nApptResourceIds == null || nApptResourceIds.Count == 0)
			{
				return null;
			}

			return (from row in obj.GetCacheDataRows()
					where (nApptResourceIds.Contains(Convert.ToInt32(row["ApptResourceId"])))
					select Convert.ToInt32(row["ScheduleBlockId"])).ToList();
		}
	}
}
