/*
 * Answers schedule block queries from cached rows reached through GetCacheDataTable and
 * GetCacheDataRows. GetById looks up one cached row by key. The ArrayList overload of GetByRange
 * only converts its arguments and hands them to the List overload. That overload filters blocks by
 * date overlap, resources and facilities. It then builds comma-separated summaries per block of
 * enabled resources, enabled facilities, enabled event types and exception dates from the related
 * caches, and left-joins them onto the filtered blocks to give one row per block.
 */
namespace JaltaLio.DataAccess.Cache
{
	using JaltaLio.DataAccess.Database;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using static JaltaLio.DataAccess.Cache.DataAccessCacheObject;

	public static class ScheduleBlock
	{
		/// <summary>
		/// Returns null when the cached table is missing or has no rows. Otherwise Rows.Find does a
		/// primary-key lookup, which needs a primary key set on the cached table and also yields
		/// null when no row has that id.
		/// </summary>
		public static DataRow GetById(this IScheduleBlock obj, int id)
		{
			DataTable dataTable = obj.GetCacheDataTable();

			if(dataTable != null &&
			   dataTable.Rows.Count > 0)
			{
				return dataTable.Rows.Find(id);
			}

			return null;
		}

		/// <summary>
		/// Each ArrayList element must be a boxed int, or Cast&lt;int&gt; throws
		/// InvalidCastException. A null list stays null and so means no filter in the List
		/// overload.
		/// </summary>
		public static DataSet GetByRange(this IScheduleBlock obj, DateTime? dtStartDate, DateTime? dtEndDate, ArrayList lstResourceIds, ArrayList lstFacilityIds)
		{
			List<int> nResourceIds = lstResourceIds == null ? null : lstResourceIds.Cast<int>().ToList();
			List<int> nFacilityIds = lstFacilityIds == null ? null : lstFacilityIds.Cast<int>().ToList();

			return obj.GetByRange(dtStartDate, dtEndDate, nResourceIds, nFacilityIds);
		}

		/// <summary>
		/// A null or empty id list turns that filter off. The linked ids and enabled-id lists are
		/// fetched once up front, so the per-row checks below are only list Contains calls.
		/// </summary>
		public static DataSet GetByRange(this IScheduleBlock obj, DateTime? dtStartDate, DateTime? dtEndDate, List<int> nApptResourceIds, List<int> nFacilityIds)
		{
			// The resource helper returns null for a null or empty list. The where clause tests
			// the input list first and short-circuits, so Contains is only reached when a filter
			// was given.
			List<int> nApptResourceScheduleIds = obj.Client.ScheduleBlockApptResources.GetScheduleBlockIdsByApptResourceIds(nApptResourceIds);
			List<int> nFacilityScheduleIds = obj.Client.ScheduleBlockFacilities.GetScheduleBlockIdsByFacilityIds(nFacilityIds);
			List<int> nFacilityIdsEnabled = obj.Client.ServiceFacilities.GetIdsNonDisabled();
			List<int> nEventTypeIdsEnabled = obj.Client.EventType.GetIdsNonDisabled();

			// A block passes when its span overlaps the range: block end >= range start and range
			// end plus one day >= block start. A missing block EndDate counts as open-ended and a
			// missing StartDate as MinValue. A missing range end becomes one day before MaxValue's
			// date, because AddDays(1) on MaxValue would throw. The added day makes the end date
			// inclusive: for a range ending at midnight of day D, a block starting at 09:00 on D
			// still passes. The resource test passes with no resources requested, an all-resources
			// block, or a linked block; facilities work the same way.
			DataTable queryResult = (from rowScheduleBlock in obj.GetCacheDataRows()

									 where (Convert.ToDateTime(rowScheduleBlock["EndDate"] == DBNull.Value ? DateTime.MaxValue : rowScheduleBlock["EndDate"])) >= (dtStartDate == null ? DateTime.MinValue : dtStartDate) &&
										   (Convert.ToDateTime((dtEndDate == null ? new DateTime(9999,12,30): dtEndDate))).AddDays(1) >= (Convert.ToDateTime(rowScheduleBlock["StartDate"] == DBNull.Value ? DateTime.MinValue : rowScheduleBlock["StartDate"])) &&
										   ((nApptResourceIds == null || nApptResourceIds.Count == 0) || Convert.ToBoolean(rowScheduleBlock["AllApptResources"]) || nApptResourceScheduleIds.Contains(Convert.ToInt32(rowScheduleBlock["Id"]))) &&
										   ((nFacilityIds == null || nFacilityIds.Count == 0) || Convert.ToBoolean(rowScheduleBlock["AllFacilities"]) || nFacilityScheduleIds.Contains(Convert.ToInt32(rowScheduleBlock["Id"])))
									 select new
									 {
										 // StartDate and EndDate stay raw objects, so DBNull
										 // survives. The int, bool and DateTime conversions throw
										 // on DBNull.
										 Id = Convert.ToInt32(rowScheduleBlock["Id"]),
										 StartDate = rowScheduleBlock["StartDate"],
										 EndDate = rowScheduleBlock["EndDate"],
										 Name = Convert.ToString(rowScheduleBlock["Name"]),
										 StartTime = Convert.ToDateTime(rowScheduleBlock["StartTime"]),
										 EndTime = Convert.ToDateTime(rowScheduleBlock["EndTime"]),
										 TimeSlotColor = Convert.ToString(rowScheduleBlock["TimeSlotColor"]),
										 PatternFrequency = Convert.ToInt32(rowScheduleBlock["PatternFrequency"]),
										 PatternType = Convert.ToInt32(rowScheduleBlock["PatternType"]),
										 PatternDaysOfWeek = Convert.ToInt32(rowScheduleBlock["PatternDaysOfWeek"]),
										 PatternDayOfMonth = Convert.ToInt32(rowScheduleBlock["PatternDayOfMonth"]),
										 PatternMonthOfYear = Convert.ToInt32(rowScheduleBlock["PatternMonthOfYear"]),
										 PatternOccurrenceInMonth = Convert.ToInt32(rowScheduleBlock["PatternOccurrenceInMonth"]),
										 PatternInterval = Convert.ToInt32(rowScheduleBlock["PatternInterval"]),
										 AllApptResources = Convert.ToBoolean(rowScheduleBlock["AllApptResources"]),
										 AllFacilities = Convert.ToBoolean(rowScheduleBlock["AllFacilities"]),
										 OverrideAllowed = Convert.ToBoolean(rowScheduleBlock["OverrideAllowed"]),
										 InMyAppointmentNow = Convert.ToBoolean(rowScheduleBlock["InMyAppointmentNow"])
									 }).ToDataTable();

			// Pairs every link row with every resource row and keeps matching ids whose resource
			// is not disabled. This acts as an inner join that drops disabled resources, and the
			// cost grows with the product of both row counts.
			var blockApptResSubQuery = (from rowScheduleBlockApptResources in obj.Client.ScheduleBlockApptResources.GetCacheDataRows()
										from rowApptResources in obj.Client.ApptResources.GetCacheDataRows()
										where (Convert.ToInt32(rowScheduleBlockApptResources["ApptResourceId"]) == Convert.ToInt32(rowApptResources["ApptResourceId"])) && 
											  (Convert.ToBoolean(rowApptResources["Disabled"]) == false)
										select new
										{
											rowScheduleBlockApptResources,
											rowApptResources
										}).GroupBy(a => Convert.ToInt32(a.rowScheduleBlockApptResources["ScheduleBlockId"]), a => new
										{
											ApptResources = a.rowApptResources
										});

			// Concatenated resources per schedule block
			var blockApptRes = from g in blockApptResSubQuery
							   select new
							   {
								   // Distinct drops repeats within a block. For example, resources
								   // 4 and 7 linked to block 12 give ApptResourceIds "4,7" and
								   // their two names in Resource.
								   ScheduleBlockId = g.Key,
								   ApptResourceIds = string.Join(",", g.Select(q => q.ApptResources == null ? "" : q.ApptResources["ApptResourceId"]).Distinct()),
								   Resource = string.Join(",", g.Select(q => q.ApptResources == null ? "" : q.ApptResources["ResourceName"]).Distinct())
							   };

			// Convert to data table
			DataTable dataTableScheduleBlockApptResources = blockApptRes.ToDataTable();

			// Only links to non-disabled facilities count, so a block whose facilities are all
			// disabled gets no row here and ends with an empty FacilityIds.
			var blockFacSubQuery = (from rowScheduleBlockFacilities in (from rowScheduleBlockFacilities in obj.Client.ScheduleBlockFacilities.GetCacheDataRows() where (nFacilityIdsEnabled.Contains(Convert.ToInt32(rowScheduleBlockFacilities["FacilityId"]))) select rowScheduleBlockFacilities)
									group new { ServiceFacilities = rowScheduleBlockFacilities } by Convert.ToInt32(rowScheduleBlockFacilities["ScheduleBlockId"]) into g
									select new
									{
										ScheduleBlockId = g.Key,
										FacilityIds = string.Join(",", g.Select(q => q.ServiceFacilities == null ? "" : q.ServiceFacilities["FacilityId"]).Distinct())
									});

			DataTable dataTableScheduleBlockFacilities = blockFacSubQuery.ToDataTable();

			// Built the same way as the facility summary, keeping only non-disabled event types.
			var blockEvtSubQuery = (from rowScheduleBlockEventTypes in (from rowScheduleBlockEventTypes in obj.Client.ScheduleBlockEventTypes.GetCacheDataRows() where (nEventTypeIdsEnabled.Contains(Convert.ToInt32(rowScheduleBlockEventTypes["EventTypeId"]))) select rowScheduleBlockEventTypes)
									group new { EventTypes = rowScheduleBlockEventTypes } by Convert.ToInt32(rowScheduleBlockEventTypes["ScheduleBlockId"]) into g
									select new
									{
										ScheduleBlockId = g.Key,
										EventTypeIds = string.Join(",", g.Select(q => q.EventTypes == null ? "" : q.EventTypes["EventTypeId"]).Distinct())
									});

			DataTable dataTableScheduleBlockEventTypes = blockEvtSubQuery.ToDataTable();

			// Exceptions are not filtered. Distinct exception values are joined in their default
			// string form, which for DateTime values follows the current culture.
			var blockExceptionSubQuery = (from rowScheduleBlockExceptions in obj.Client.ScheduleBlockExceptions.GetCacheDataRows()
										  group new { Exceptions = rowScheduleBlockExceptions } by Convert.ToInt32(rowScheduleBlockExceptions["ScheduleBlockId"]) into g
										  select new
										  {
											  ScheduleBlockId = g.Key,
											  ExceptionDate = string.Join(",", g.Select(q => q.Exceptions == null ? "" : q.Exceptions["ExceptionDate"]).Distinct())
										  });

			DataTable dataTableScheduleBlockExceptions = blockExceptionSubQuery.ToDataTable();

			// Each DefaultIfEmpty makes a left outer join, so a block without a summary row gets
			// null there and an empty string below. Every summary table was grouped by
			// ScheduleBlockId and so holds at most one row per block. The chained joins therefore
			// give one output row per filtered block instead of multiplying rows. Each lookup
			// scans its whole table for every block.
			var blockFull = (from rowScheduleBlock in queryResult.AsEnumerable()
							 from rowScheduleBlockApptResources in dataTableScheduleBlockApptResources.AsEnumerable().Where(rowScheduleBlockApptResources => Convert.ToInt32(rowScheduleBlock["Id"]) == Convert.ToInt32(rowScheduleBlockApptResources["ScheduleBlockId"])).DefaultIfEmpty()
							 from rowScheduleBlockFacilities in dataTableScheduleBlockFacilities.AsEnumerable().Where(rowScheduleBlockFacilities => Convert.ToInt32(rowScheduleBlock["Id"]) == Convert.ToInt32(rowScheduleBlockFacilities["ScheduleBlockId"])).DefaultIfEmpty()
							 from rowScheduleBlockEventTypes in dataTableScheduleBlockEventTypes.AsEnumerable().Where(rowScheduleBlockEventTypes => Convert.ToInt32(rowScheduleBlock["Id"]) == Convert.ToInt32(rowScheduleBlockEventTypes["ScheduleBlockId"])).DefaultIfEmpty()
							 from rowScheduleBlockExceptions in dataTableScheduleBlockExceptions.AsEnumerable().Where(rowScheduleBlockExceptions => Convert.ToInt32(rowScheduleBlock["Id"]) == Convert.ToInt32(rowScheduleBlockExceptions["ScheduleBlockId"])).DefaultIfEmpty()

							 select new
							 {
								 // The summary columns come from the joined rows.
								 // AllApptResourceIds can be empty even when AllApptResources is
								 // true, whenever no enabled resource is linked.
								 Id = Convert.ToInt32(rowScheduleBlock["Id"]),
								 StartDate = rowScheduleBlock["StartDate"],
								 EndDate = rowScheduleBlock["EndDate"],
								 Name = Convert.ToString(rowScheduleBlock["Name"]),
								 StartTime = Convert.ToDateTime(rowScheduleBlock["StartTime"]),
								 EndTime = Convert.ToDateTime(rowScheduleBlock["EndTime"]),
								 TimeSlotColor = Convert.ToString(rowScheduleBlock["TimeSlotColor"]),
								 PatternFrequency = Convert.ToInt32(rowScheduleBlock["PatternFrequency"]),
								 PatternType = Convert.ToInt32(rowScheduleBlock["PatternType"]),
								 PatternDaysOfWeek = Convert.ToInt32(rowScheduleBlock["PatternDaysOfWeek"]),
								 PatternDayOfMonth = Convert.ToInt32(rowScheduleBlock["PatternDayOfMonth"]),
								 PatternMonthOfYear = Convert.ToInt32(rowScheduleBlock["PatternMonthOfYear"]),
								 PatternOccurrenceInMonth = Convert.ToInt32(rowScheduleBlock["PatternOccurrenceInMonth"]),
								 PatternInterval = Convert.ToInt32(rowScheduleBlock["PatternInterval"]),
								 AllApptResources = Convert.ToBoolean(rowScheduleBlock["AllApptResources"]),
								 AllApptResourceIds = rowScheduleBlockApptResources == null ? "" : Convert.ToString(rowScheduleBlockApptResources["ApptResourceIds"]),
								 AllFacilities = Convert.ToBoolean(rowScheduleBlock["AllFacilities"]),
								 FacilityIds = rowScheduleBlockFacilities == null ? "" : Convert.ToString(rowScheduleBlockFacilities["FacilityIds"]),
								 OverrideAllowed = Convert.ToBoolean(rowScheduleBlock["OverrideAllowed"]),
								 EventTypeIds = rowScheduleBlockEventTypes == null ? "" : Convert.ToString(rowScheduleBlockEventTypes["EventTypeIds"]),
								 InMyAppointmentNow = Convert.ToBoolean(rowScheduleBlock["InMyAppointmentNow"]),
								 Resource = rowScheduleBlockApptResources == null ? "" : Convert.ToString(rowScheduleBlockApptResources["Resource"]),
								 Exceptions = rowScheduleBlockExceptions == null ? "" : Convert.ToString(rowScheduleBlockExceptions["ExceptionDate"])
							 }).ToDataSet();

			return blockFull;
		}
	}
}
