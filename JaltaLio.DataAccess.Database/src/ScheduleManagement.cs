/*
 * Decides whether recurring schedules, schedule blocks and office appointments fall on a given
 * day, and collects booking conflicts for a proposed appointment time. Rows from DataSets fetched
 * through Client are parsed by the DataRow overloads, which pass typed pattern fields to the
 * parameter-heavy GetSchedule; that overload checks resource and facility membership and then
 * calls IsInDate, which tests the date range, exception and additional dates, any occurrence limit
 * and the daily, weekly, monthly or yearly pattern. The GetConflicts overloads either fetch all
 * five data sources for one day or take them as arguments, then run the schedule, block,
 * patient-appointment, office-appointment and online-appointment checks, which all append Conflict
 * entries to one list passed by ref. GetScheduleBlocksOverlaps uses GetNextDate to walk two
 * patterns forward in step and find a date they share, and the static helpers at the end filter
 * candidate slots by day-of-week and time-of-day flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

using System.Collections.Immutable;
using System.Linq;
using Newtonsoft.Json;

namespace JaltaLio.DataAccess.Database
{
	/// <summary>
	/// Declares no fields of its own. Every method works only on its arguments and on what the
	/// Client calls return, so no state is carried from one call to the next.
	/// </summary>
	public class ScheduleManagement : DataAccessObject, IScheduleManagement
	{

		/// <summary>
		/// Fetches schedules for one resource and one facility over the calendar day that contains
		/// dtDay, keeps the first row whose pattern applies to that day, and returns a new DataSet
		/// built from that row. If no row applies, the DataSet is returned with nothing added to
		/// it.
		/// </summary>
		public DataSet GetSchedule(int nApptResourceId, int nServiceFacilityId, DateTime dtDay)
		{
			ArrayList listApptResourceId = new ArrayList { nApptResourceId };
			ArrayList listServiceFacilityIds = new ArrayList { nServiceFacilityId };
			// Drops the time of day. A dtDay at 14:30 becomes midnight of the same day, and
			// dtDayOnlyEnd is midnight of the following day.
			DateTime dtDayOnly = new DateTime(dtDay.Year, dtDay.Month, dtDay.Day, 0, 0, 0);
			DateTime dtDayOnlyEnd = dtDayOnly.Date.AddDays(1);

			DataSet dataSetSchedule = Client.Schedule.GetByRange(dtDayOnly, dtDayOnlyEnd, listApptResourceId, listServiceFacilityIds);
			// The range query can return schedules whose recurrence does not fall on dtDay, so the
			// rows are filtered again here with the full pattern test.
			GetSchedule(nApptResourceId, nServiceFacilityId, dtDay, dataSetSchedule, out DataRow dataRowSchedule);

			DataSet dataSet = new DataSet();
			if (dataRowSchedule != null)
			{
				// Only the single matched row is passed on, under the name Schedule.
				dataSet.AddDataTables(dataRowSchedule, "Schedule");

			}
			return dataSet;
		}

		/// <summary>
		/// Scans Tables[0] in row order and stops at the first row that applies, so when several
		/// schedules match, row order decides which one wins. When nothing matches, the out row
		/// stays null and the result is false.
		/// </summary>
		public bool GetSchedule(int nApptResourceId, int nServiceFacilityId, DateTime dtDay, DataSet dataSetSchedule, out DataRow dataRowSchedule)
		{

			dataRowSchedule = null;
			foreach (DataRow row in dataSetSchedule.Tables[0].Rows)
			{
				if (GetSchedule(nApptResourceId, nServiceFacilityId, dtDay, row))
				{
					dataRowSchedule = row;
					return true;
				}
			}
			return false;

		}

		/// <summary>
		/// Reads the recurrence and membership columns of one schedule row and delegates to the
		/// full GetSchedule. Only StartDate and EndDate may be null. The other columns are
		/// converted directly, and Convert throws InvalidCastException on DBNull. No occurrence
		/// limit, exception dates or additional dates are applied to schedules.
		/// </summary>
		public bool GetSchedule(int nApptResourceId,
		int nServiceFacilityId,
		DateTime dtDay,
		DataRow dataRowSchedule)
		{

			DateTime? dtStartDate = dataRowSchedule.IsNull("StartDate") == false ? Convert.ToDateTime(dataRowSchedule["StartDate"]) : null;
			DateTime? dtEndDate = dataRowSchedule.IsNull("EndDate") == false ? Convert.ToDateTime(dataRowSchedule["EndDate"]) : null;

			RecurrencePatternFrequency nPatternFrequency = (RecurrencePatternFrequency)Convert.ToInt32(dataRowSchedule["PatternFrequency"]);
			RecurrencePatternType nPatternType = (RecurrencePatternType)Convert.ToInt32(dataRowSchedule["PatternType"]);
			RecurrencePatternDaysOfWeek nPatternDaysOfWeek = (RecurrencePatternDaysOfWeek)Convert.ToInt32(dataRowSchedule["PatternDaysOfWeek"]);
			int nPatternDayOfMonth = Convert.ToInt32(dataRowSchedule["PatternDayOfMonth"]);
			int nPatternMonthOfYear = Convert.ToInt32(dataRowSchedule["PatternMonthOfYear"]);
			RecurrencePatternOccurrenceOfDayInMonth nPatternOccurrenceInMonth = (RecurrencePatternOccurrenceOfDayInMonth)Convert.ToInt32(dataRowSchedule["PatternOccurrenceInMonth"]);
			int nPatternInterval = Convert.ToInt32(dataRowSchedule["PatternInterval"]);


			Boolean bAllApptResources = Convert.ToBoolean(dataRowSchedule["AllApptResources"]);
			String strApptResourceIds = Convert.ToString(dataRowSchedule["ApptResourceIds"]);
			Boolean bAllFacilities = Convert.ToBoolean(dataRowSchedule["AllFacilities"]);
			String strFacilityIds = Convert.ToString(dataRowSchedule["FacilityIds"]);
			Convert.ToBoolean(dataRowSchedule["Closed"]);

			// This is a direct cast rather than Convert.ToDateTime, so the column must already
			// hold a DateTime value.
			DateTime dtStartTime = (DateTime)dataRowSchedule["StartTime"];
			DateTime dtEndTime = (DateTime)dataRowSchedule["EndTime"];

			// Only times of day are compared. A 09:00–17:00 row passes, but a row with equal
			// times, or one that crosses midnight such as 22:00–02:00, never applies on any day.
			if (dtStartTime.TimeOfDay >= dtEndTime.TimeOfDay)
			{
				return (false);
			}
			// An interval of zero or less is treated as 1 (every day, week or month). This also
			// keeps the modulo operations in IsInDate from dividing by zero.
			if (nPatternInterval <= 0)
			{
				nPatternInterval = 1;
			}

			// NoLimit with 0 maximum occurrences means IsInDate skips occurrence counting. The
			// null lists mean no exception or additional dates.
			return GetSchedule(nApptResourceId, nServiceFacilityId, dtDay, dtStartDate, dtEndDate, RecurrenceRangeLimit.NoLimit, 0, nPatternFrequency, nPatternType, nPatternDaysOfWeek, nPatternDayOfMonth, nPatternMonthOfYear, nPatternOccurrenceInMonth, nPatternInterval, bAllApptResources, strApptResourceIds, bAllFacilities, strFacilityIds, null, null);

		}

		/// <summary>
		/// Applies resource and facility membership before the date test. Each list is a
		/// comma-separated id string, wrapped in commas on both sides so that only whole ids match.
		/// With ApptResourceIds "3,12,7", resource 12 finds ",12," inside ",3,12,7,", while
		/// resource 1 does not match even though "12" contains the digit 1.
		/// </summary>
		public bool GetSchedule(int nApptResourceId,
		int nServiceFacilityId,
		DateTime dtDay,
		DateTime? dtStartDate,
		DateTime? dtEndDate,
		RecurrenceRangeLimit nRangeLimit,
		int nRangeMaxOccurrences,
		RecurrencePatternFrequency nPatternFrequency,
		RecurrencePatternType nPatternType,
		RecurrencePatternDaysOfWeek nPatternDaysOfWeek,
		int nPatternDayOfMonth,
		int nPatternMonthOfYear,
		RecurrencePatternOccurrenceOfDayInMonth nPatternOccurrenceInMonth,
		int nPatternInterval,
		bool bAllApptResources,
		string strApptResourceIds,
		bool bAllFacilities,
		string strFacilityIds,
		List<DateTime> dtExceptionDates,
		List<DateTime> dtAdditionalDates)
		{

			if (bAllApptResources == false &&
			(("," + strApptResourceIds + ",").Contains("," + nApptResourceId.ToString() + ",") == false))
			{
				return (false);
			}
			// The facility test is skipped when nServiceFacilityId is 0 or negative, so callers
			// pass 0 to accept any facility. The resource test has no such bypass.
			if (bAllFacilities == false &&
			(("," + strFacilityIds + ",").Contains("," + nServiceFacilityId.ToString() + ",") == false) &&
			(nServiceFacilityId > 0))
			{
				return (false);
			}

			return IsInDate(dtDay, dtStartDate, dtEndDate, nRangeLimit, nRangeMaxOccurrences, nPatternFrequency, nPatternType, nPatternDaysOfWeek, nPatternDayOfMonth, nPatternMonthOfYear, nPatternOccurrenceInMonth, nPatternInterval, dtExceptionDates, dtAdditionalDates);
		}


		/// <summary>
		/// Tests whether dtDay is an occurrence of a recurrence. The order is: start and end
		/// bounds, then exception dates, then additional dates, then the occurrence-count limit,
		/// then the pattern itself. Any frequency or pattern type not handled below yields false. A
		/// non-1 interval needs a start date to count from; without one an exception is thrown.
		/// </summary>
		public bool IsInDate(
		DateTime dtDay,
		DateTime? dtStartDate,
		DateTime? dtEndDate,
		RecurrenceRangeLimit nRangeLimit,
		int nRangeMaxOccurrences,
		RecurrencePatternFrequency nPatternFrequency,
		RecurrencePatternType nPatternType,
		RecurrencePatternDaysOfWeek nPatternDaysOfWeek,
		int nPatternDayOfMonth,
		int nPatternMonthOfYear,
		RecurrencePatternOccurrenceOfDayInMonth nPatternOccurrenceInMonth,
		int nPatternInterval,
		List<DateTime> dtExceptionDates,
		List<DateTime> dtAdditionalDates)
		{
			// The bounds compare Date only, so both ends are inclusive and times of day are
			// ignored.
			if (dtStartDate != null)
			{


				if (dtStartDate.Value.Date > dtDay.Date)
				{
					return (false);
				}
			}
			if (dtEndDate != null)
			{
				if (dtEndDate.Value.Date < dtDay.Date)
				{
					return (false);
				}
			}

			// Exception dates are matched by full DateTime equality, so a listed date matches only
			// when dtDay carries the same time of day.
			if ((dtExceptionDates != null) && (dtExceptionDates.Contains(dtDay)))
			{
				return (false);
			}


			// An additional date makes the day match whatever the pattern says, but only when a
			// start date exists and is not after dtDay. Otherwise evaluation falls through to the
			// normal pattern tests.
			if ((dtAdditionalDates != null) && (dtAdditionalDates.Contains(dtDay)))
			{
				if (dtStartDate != null)
				{
					if (dtStartDate.Value.Date <= dtDay.Date)
					{
						return (true);
					}
				}
			}


			// Only LimitByNumberOfOccurrences changes the outcome here. The date of the Nth
			// occurrence is found by walking forward from the start, and any later day is
			// rejected. GetOcurrenceEndDate throws when the start date is null.
			if (nRangeLimit == RecurrenceRangeLimit.LimitByNumberOfOccurrences)
			{
				DateTime dtOccurrenceEndDate = GetOcurrenceEndDate(dtStartDate, nRangeMaxOccurrences, nPatternFrequency, nPatternType, nPatternDaysOfWeek, nPatternDayOfMonth, nPatternMonthOfYear, nPatternOccurrenceInMonth, nPatternInterval);
				if (dtDay.Date > dtOccurrenceEndDate.Date)
				{
					return (false);
				}
			}


			// Daily patterns come in three forms: every day (stepped by the interval), every
			// weekday, or an explicit set of day flags. The interval is applied only in the
			// every-day form.
			if (nPatternFrequency == RecurrencePatternFrequency.Daily)
			{
				if (nPatternDaysOfWeek == RecurrencePatternDaysOfWeek.All)
				{
					if (nPatternInterval == 1)
					{
						// With an interval of 1, every day inside the bounds matches, and no start
						// date is needed.
						return (true);
					}
					if (dtStartDate == null)
					{
						throw new Exception("Invalid pattern found, StartDate is null and PatternInterval is different from 1");
					}

					// Counts whole days since the start date. With interval 3, offsets 0, 3 and 6
					// match, while offset 4 gives 4 % 3 = 1 and fails. Days before the start were
					// rejected above, so the offset is never negative here.
					if (((dtDay.Date - dtStartDate.Value.Date).Days) % nPatternInterval == 0)
					{
						return (true);
					}
				}
				else if (nPatternDaysOfWeek == RecurrencePatternDaysOfWeek.AllWeekdays)
				{
					// Monday to Friday match. The interval is not consulted in this branch.
					if ((ToRecurrencePatternDaysOfWeek(dtDay.DayOfWeek) & (RecurrencePatternDaysOfWeek.Monday | RecurrencePatternDaysOfWeek.Tuesday | RecurrencePatternDaysOfWeek.Wednesday | RecurrencePatternDaysOfWeek.Thursday | RecurrencePatternDaysOfWeek.Friday)) != 0)
					{
						return (true);
					}
				}
				else
				{
					// Matches when dtDay's single day flag is among the pattern's flags. The
					// interval is not consulted here either.
					if (((ToRecurrencePatternDaysOfWeek(dtDay.DayOfWeek) & nPatternDaysOfWeek)) != 0)
					{
						return (true);
					}
				}
			}
			// weekly
			else if (nPatternFrequency == RecurrencePatternFrequency.Weekly)
			{
				// The day must be one of the pattern's days. Weeks are counted in blocks of seven
				// days from the start date, not by calendar week. With a Wednesday start and
				// interval 2, offsets 0–6 are week 0 and match, 7–13 are week 1 and fail, and
				// 14–20 are week 2 and match.
				if (((ToRecurrencePatternDaysOfWeek(dtDay.DayOfWeek) & nPatternDaysOfWeek)) != 0)
				{
					if (nPatternInterval == 1)
					{
						return (true);
					}
					if (dtStartDate == null)
					{
						throw new Exception("Invalid pattern found, StartDate is null and PatternInterval is different from 1");
					}
					if (((dtDay.Date - dtStartDate.Value.Date).Days / 7) % nPatternInterval == 0)

					{
						return (true);
					}
				}
			}
			// monthly
			else if (nPatternFrequency == RecurrencePatternFrequency.Monthly)
			{
				// An explicit monthly pattern matches only on that exact day number. Months
				// without that day (for example day 31 in a 30-day month) never match.
				if (nPatternType == RecurrencePatternType.Explicit)
				{
					if (dtDay.Day == nPatternDayOfMonth)
					{
						if (nPatternInterval == 1)
						{
							return (true);
						}
						if (dtStartDate == null)
						{
							throw new Exception("Invalid pattern found, StartDate is null and PatternInterval is different from 1");
						}
						// GetMonthDiff counts calendar months and ignores the day, so with
						// interval 2 the months 0, 2, 4… after the start month match.
						if ((GetMonthDiff(dtStartDate.Value.Date, dtDay.Date) % nPatternInterval) == 0)
						{
							return (true);
						}
					}
				}
				else if (nPatternType == RecurrencePatternType.Calculated)
				{
					// A calculated monthly pattern, such as "the second Tuesday", is resolved for
					// dtDay's own month and compared by date.
					if (nPatternInterval == 1)
					{
						DateTime dtMonthlyOccurrence = GetMonthlyOccurrence(dtDay.Year, dtDay.Month, nPatternDaysOfWeek, nPatternOccurrenceInMonth);
						return (dtDay.Date == dtMonthlyOccurrence.Date);
					}
					if (dtStartDate == null)
					{
						throw new Exception("Invalid pattern found, StartDate is null and PatternInterval is different from 1");
					}
					// The month step is tested first, and the occurrence is computed only for
					// months that are on the interval.
					if ((GetMonthDiff(dtStartDate.Value.Date, dtDay.Date) % nPatternInterval) == 0)
					{
						DateTime dtMonthlyOccurrence = GetMonthlyOccurrence(dtDay.Year, dtDay.Month, nPatternDaysOfWeek, nPatternOccurrenceInMonth);
						if (dtDay.Date == dtMonthlyOccurrence.Date)
						{
							return (true);
						}
					}


				}
			}
			//  yearly
			else if (nPatternFrequency == RecurrencePatternFrequency.Yearly)
			{
				// yearly
				if (nPatternType == RecurrencePatternType.Explicit)
				{
					// Explicit yearly patterns match a fixed month and day. The interval and the
					// start date play no part apart from the bounds above.
					if (dtDay.Month == nPatternMonthOfYear)
					{
						if (dtDay.Day == nPatternDayOfMonth)
						{
							return (true);
						}
					}
				}
				else if (nPatternType == RecurrencePatternType.Calculated)
				{
					// Calculated yearly patterns resolve the weekday occurrence inside
					// nPatternMonthOfYear of dtDay's year. No interval is applied.
					DateTime dtMonthlyOccurrence = GetMonthlyOccurrence(dtDay.Year, nPatternMonthOfYear, nPatternDaysOfWeek, nPatternOccurrenceInMonth);
					if (dtDay.Date == dtMonthlyOccurrence.Date)
					{
						return (true);
					}

				}
			}
			return (false);
		}

		/// <summary>
		/// Maps a System.DayOfWeek to its single flag. The default branch returns an empty flag
		/// set, which matches no pattern.
		/// </summary>
		public RecurrencePatternDaysOfWeek ToRecurrencePatternDaysOfWeek(DayOfWeek dayOfWeek)
		{
			switch (dayOfWeek)
			{
				case DayOfWeek.Sunday:
					return (RecurrencePatternDaysOfWeek.Sunday);
				case DayOfWeek.Monday:
					return (RecurrencePatternDaysOfWeek.Monday);
				case DayOfWeek.Tuesday:
					return (RecurrencePatternDaysOfWeek.Tuesday);
				case DayOfWeek.Wednesday:
					return (RecurrencePatternDaysOfWeek.Wednesday);
				case DayOfWeek.Thursday:
					return (RecurrencePatternDaysOfWeek.Thursday);
				case DayOfWeek.Friday:
					return (RecurrencePatternDaysOfWeek.Friday);
				case DayOfWeek.Saturday:
					return (RecurrencePatternDaysOfWeek.Saturday);
				default:
					return (0);
			}
		}

		/// <summary>
		/// Rebuilds pattern flags from the integer bitmask stored on office appointment rows. Bits
		/// 1, 2 and 4 map to All, AllWeekdays and AllWeekendDays, and bits 8 to 512 map to Monday
		/// through Sunday. For example, 8 | 32 = 40 yields Monday | Wednesday. Schedule and block
		/// rows are cast straight to the enum and do not go through this method.
		/// </summary>
		public RecurrencePatternDaysOfWeek ToRecurrencePatternDaysOfWeek(int nPatternDaysOfWeek)
		{
			RecurrencePatternDaysOfWeek recurrencePatternDaysOfWeek = 0;
			if ((nPatternDaysOfWeek & 1) == 1)
			{
				recurrencePatternDaysOfWeek |= RecurrencePatternDaysOfWeek.All;
			}
			if ((nPatternDaysOfWeek & 2) == 2)
			{
				recurrencePatternDaysOfWeek |= RecurrencePatternDaysOfWeek.AllWeekdays;
			}
			if ((nPatternDaysOfWeek & 4) == 4)
			{
				recurrencePatternDaysOfWeek |= RecurrencePatternDaysOfWeek.AllWeekendDays;
			}

			if ((nPatternDaysOfWeek & 8) == 8)
			{
				recurrencePatternDaysOfWeek |= RecurrencePatternDaysOfWeek.Monday;
			}
			if ((nPatternDaysOfWeek & (8 * 2)) == (8 * 2))
			{
				recurrencePatternDaysOfWeek |= RecurrencePatternDaysOfWeek.Tuesday;
			}
			if ((nPatternDaysOfWeek & (8 * 4)) == (8 * 4))
			{
				recurrencePatternDaysOfWeek |= RecurrencePatternDaysOfWeek.Wednesday;
			}
			if ((nPatternDaysOfWeek & (8 * 8)) == (8 * 8))
			{
				recurrencePatternDaysOfWeek |= RecurrencePatternDaysOfWeek.Thursday;
			}
			if ((nPatternDaysOfWeek & (8 * 16)) == (8 * 16))
			{
				recurrencePatternDaysOfWeek |= RecurrencePatternDaysOfWeek.Friday;
			}
			if ((nPatternDaysOfWeek & (8 * 32)) == (8 * 32))
			{
				recurrencePatternDaysOfWeek |= RecurrencePatternDaysOfWeek.Saturday;
			}
			if ((nPatternDaysOfWeek & (8 * 64)) == (8 * 64))
			{

				recurrencePatternDaysOfWeek |= RecurrencePatternDaysOfWeek.Sunday;
			}
			return recurrencePatternDaysOfWeek;
		}

		/// <summary>
		/// Splits a comma-separated list and parses each non-empty piece with DateTime.Parse, which
		/// uses the current culture. An empty string gives an empty list, and an unparseable piece
		/// throws FormatException.
		/// </summary>
		public List<DateTime> ToDateList(String strDates)
		{
			List<DateTime> datesList = new List<DateTime>();
			foreach (String strDate in strDates.Split(','))
			{
				if (strDate.Length > 0)
				{
					datesList.Add(DateTime.Parse(strDate));
				}
			}
			return (datesList);
		}

		/// <summary>
		/// Same splitting rules as ToDateList, but each piece is parsed with Int32.Parse. Empty
		/// pieces, such as the one from a trailing comma, are skipped.
		/// </summary>
		public List<int> ToIntList(String strInts)
		{
			List<int> intList = new List<int>();
			foreach (String strInt in strInts.Split(','))
			{
				if (strInt.Length > 0)
				{
					intList.Add(Int32.Parse(strInt));
				}
			}


			return (intList);
		}


		/// <summary>
		/// A null list means no restriction, so the other list itself is returned as the same
		/// instance, and two nulls give null. Otherwise the result keeps list1's order and any
		/// duplicates it holds, and includes only values also present in list2.
		/// </summary>
		public List<int> MakeIntersection(List<int> list1, List<int> list2)
		{
			List<int> list;

			if (list1 == null)
			{
				return list2;
			}
			if (list2 == null)
			{
				return list1;
			}
			list = new List<int>();



			foreach (int i in list1)
			{
				if (list2.Contains(i))
				{
					list.Add(i);
				}
			}

			return list;
		}

		/// <summary>
		/// Counts month boundaries crossed, ignoring the day. The last day of one month to the
		/// first of the next gives 1, and the result is negative when dtDay is in an earlier month.
		/// </summary>
		public int GetMonthDiff(DateTime dtStartDate, DateTime dtDay)
		{
			int nDiffYear;
			int nMonthDiff;
			nDiffYear = dtDay.Year - dtStartDate.Year;
			nMonthDiff = dtDay.Month - dtStartDate.Month;

			return (nDiffYear * 12 + nMonthDiff);
		}

		/// <summary>
		/// Finds the Nth day in a month whose flag overlaps nPatternDaysOfWeek, or the last such
		/// day. The occurrence value is 1-based, and 0 throws.
		/// </summary>
		public DateTime GetMonthlyOccurrence(int year, int month,
		RecurrencePatternDaysOfWeek nPatternDaysOfWeek,
		RecurrencePatternOccurrenceOfDayInMonth nPatternOccurrenceInMonth)
		{

			if (nPatternOccurrenceInMonth == 0)
			{
				throw new System.Exception("Invalid pattern found, PatternOccurrenceInMonth is invalid");
			}
			else if (nPatternOccurrenceInMonth == RecurrencePatternOccurrenceOfDayInMonth.Last)
			{
				// Starts at the first day of the next month and steps backward. The counter begins
				// at -1, so the loop ends on the first matching day found, which is the month's
				// last match. With mask Friday, the result is the month's last Friday.
				int nCounter = -1;
				DateTime dt = new DateTime(year, month, 1).AddMonths(1);
				while (nCounter < 0)
				{
					dt = dt.AddDays(-1);
					if ((ToRecurrencePatternDaysOfWeek(dt.DayOfWeek) & nPatternDaysOfWeek) != 0)
					{
						nCounter++;
					}
				}
				return (dt);
			}
			else
			{
				int nCounter = -1;
				// The counter starts at -1 and the walk starts the day before the 1st, so the loop
				// stops after exactly the occurrence value's number of matches. Value 2 with mask
				// Tuesday moves the counter to 0 on the first Tuesday and to 1 on the second, then
				// stops there.
				int nOccurrence = (int)nPatternOccurrenceInMonth - 1;
				DateTime dt = new DateTime(year, month, 1).AddDays(-1);
				while (nCounter < nOccurrence)
				{
					dt = dt.AddDays(+1);
					if ((ToRecurrencePatternDaysOfWeek(dt.DayOfWeek) & nPatternDaysOfWeek) != 0)
					{
						nCounter++;
					}

				}
				return (dt);
			}

		}
		/// <summary>
		/// Walks forward one day at a time from the start date, counting the days that the pattern
		/// (without bounds, exceptions or extra dates) accepts. It returns the day of the Nth
		/// occurrence, keeping the start's time of day. For daily-all with interval 2 and 3
		/// occurrences, the counts happen at offsets 0, 2 and 4, so the result is start + 4 days. A
		/// maximum of 0 or less returns the start unchanged.
		/// </summary>
		public DateTime GetOcurrenceEndDate(
		DateTime? dtStartDate,
		int nRangeMaxOccurrences,
		RecurrencePatternFrequency nPatternFrequency,
		RecurrencePatternType nPatternType,
		RecurrencePatternDaysOfWeek nPatternDaysOfWeek,
		int nPatternDayOfMonth,
		int nPatternMonthOfYear,
		RecurrencePatternOccurrenceOfDayInMonth nPatternOccurrenceInMonth,
		int nPatternInterval)
		{

			// This throws for any null start, whatever the interval. IsInDate reaches here only
			// for occurrence-limited ranges.
			if (dtStartDate == null)
			{
				throw new Exception("Invalid pattern found, StartDate is null and PatternInterval is different from 1");
			}
			int nCounter = 0;
			DateTime dt = dtStartDate.Value;
			while (nCounter < nRangeMaxOccurrences)
			{

				if (IsInDate(dt, dtStartDate, null, RecurrenceRangeLimit.NoLimit, 0, nPatternFrequency, nPatternType, nPatternDaysOfWeek, nPatternDayOfMonth, nPatternMonthOfYear, nPatternOccurrenceInMonth, nPatternInterval, null, null))
				{
					nCounter++;
				}
				// The day is advanced only while more occurrences are needed, so the returned date
				// is the final occurrence itself rather than the day after it.
				if (nCounter < nRangeMaxOccurrences)
				{
					dt = dt.AddDays(1);
				}
			}
			return dt;
		}

		/// <summary>
		/// Returns the first block row whose pattern applies to dtDay and whose time window
		/// contains dtDay's time of day. The start is inclusive and the end exclusive: with a
		/// 12:00–13:00 block, 12:59 matches and 13:00 does not. The ref outputs are written only on
		/// a match and are left untouched when false is returned.
		/// </summary>
		public bool GetScheduleBlock(int nApptResourceId,
		int nServiceFacilityId,
		DateTime dtDay,
		DataSet dataSetScheduleBlocks,
		ref int scheduleBlockId,
		ref string strColor,
		ref string strBlockText
		)
		{

			foreach (DataRow row in dataSetScheduleBlocks.Tables[0].Rows)
			{
				if (GetScheduleBlock(nApptResourceId, nServiceFacilityId, dtDay, row))
				{
					DateTime dtStart = Convert.ToDateTime(row["StartTime"]);
					DateTime dtEnd = Convert.ToDateTime(row["EndTime"]);
					if (dtDay.TimeOfDay >= dtStart.TimeOfDay && dtDay.TimeOfDay < dtEnd.TimeOfDay)
					{
						scheduleBlockId = Convert.ToInt32(row["Id"]);
						strBlockText = row["Name"].ToString();
						strColor = row["TimeSlotColor"].ToString();
						return true;
					}
				}
			}
			return false;
		}


		/// <summary>
		/// Parses one schedule block row the same way GetSchedule does for schedules. It also reads
		/// the block's ExceptionDate list and passes LimitByDate. IsInDate gives special handling
		/// only to LimitByNumberOfOccurrences, so here the block's EndDate alone bounds the series.
		/// </summary>
		public bool GetScheduleBlock(int nApptResourceId,
		int nServiceFacilityId,
		DateTime dtDay,
		DataRow dataRowScheduleBlock)
		{

			DateTime? dtStartDate = dataRowScheduleBlock.IsNull("StartDate") == false ? Convert.ToDateTime(dataRowScheduleBlock["StartDate"]) : null;
			DateTime? dtEndDate = dataRowScheduleBlock.IsNull("EndDate") == false ? Convert.ToDateTime(dataRowScheduleBlock["EndDate"]) : null;
			RecurrencePatternFrequency nPatternFrequency = (RecurrencePatternFrequency)Convert.ToInt32(dataRowScheduleBlock["PatternFrequency"]);
			RecurrencePatternType nPatternType = (RecurrencePatternType)Convert.ToInt32(dataRowScheduleBlock["PatternType"]);
			RecurrencePatternDaysOfWeek nPatternDaysOfWeek = (RecurrencePatternDaysOfWeek)Convert.ToInt32(dataRowScheduleBlock["PatternDaysOfWeek"]);
			int nPatternDayOfMonth = Convert.ToInt32(dataRowScheduleBlock["PatternDayOfMonth"]);
			int nPatternMonthOfYear = Convert.ToInt32(dataRowScheduleBlock["PatternMonthOfYear"]);
			RecurrencePatternOccurrenceOfDayInMonth nPatternOccurrenceInMonth = (RecurrencePatternOccurrenceOfDayInMonth)Convert.ToInt32(dataRowScheduleBlock["PatternOccurrenceInMonth"]);
			int nPatternInterval = Convert.ToInt32(dataRowScheduleBlock["PatternInterval"]);


			Boolean bAllApptResources = Convert.ToBoolean(dataRowScheduleBlock["AllApptResources"]);
			String strApptResourceIds = Convert.ToString(dataRowScheduleBlock["ApptResourceIds"]);
			Boolean bAllFacilities = Convert.ToBoolean(dataRowScheduleBlock["AllFacilities"]);
			String strFacilityIds = Convert.ToString(dataRowScheduleBlock["FacilityIds"]);

			DateTime dtStartTime = Convert.ToDateTime(dataRowScheduleBlock["StartTime"]);
			DateTime dtEndTime = Convert.ToDateTime(dataRowScheduleBlock["EndTime"]);
			String strExceptionDates = Convert.ToString(dataRowScheduleBlock["ExceptionDate"]);

			// Empty pieces are dropped before parsing. Each remaining piece goes through
			// DateTime.Parse and throws FormatException if it is malformed.
			List<DateTime> dtExceptionDates = strExceptionDates
			.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
			.Select(date => DateTime.Parse(date))
			.ToList();

			if (dtStartTime.TimeOfDay >= dtEndTime.TimeOfDay)
			{
				return (false);
			}

			// The comparison uses dtDay.Date, so a listed exception applies whatever time dtDay
			// carries. This differs from the exact-match exception test in IsInDate.
			if (dtExceptionDates.Contains(dtDay.Date))
			{
				return (false);
			}
			if (nPatternInterval <= 0)
			{
				nPatternInterval = 1;
			}

			return GetSchedule(nApptResourceId, nServiceFacilityId, dtDay, dtStartDate, dtEndDate, RecurrenceRangeLimit.LimitByDate, 0, nPatternFrequency, nPatternType, nPatternDaysOfWeek, nPatternDayOfMonth, nPatternMonthOfYear, nPatternOccurrenceInMonth, nPatternInterval, bAllApptResources, strApptResourceIds, bAllFacilities, strFacilityIds, null, null);
		}

		/// <summary>
		/// Returns a new empty ArrayList on every call.
		/// </summary>
		public ArrayList GetScheduleTimeOffs()
		{
			ArrayList timeOffs = new ArrayList();

			return timeOffs;
		}

		/// <summary>
		/// Returns true only when the inner span lies wholly within the container, with both ends
		/// inclusive. An empty or inverted span on either side gives false. With a 09:00–17:00
		/// container, 16:30–17:00 fits and 16:30–17:15 does not.
		/// </summary>
		public bool IsFullyInside(TimeSpan dtContainerStart, TimeSpan dtContainerEnd,
		TimeSpan dtStart, TimeSpan dtEnd)
		{
			// sanity check
			if (dtStart >= dtEnd)
			{
				return false;
			}

			// sanity check
			if (dtContainerStart >= dtContainerEnd)
			{
				return false;
			}

			if ((dtContainerStart <= dtStart && dtEnd <= dtContainerEnd))
			{
				return true;
			}


			return false;
		}


		/// <summary>
		/// Returns true for any overlap. Spans that merely touch do not count: 09:00–10:00 against
		/// 10:00–10:30 fails every test below. The sanity checks in IsFullyInside do not gate the
		/// later tests, so a zero-length span such as 09:30–09:30 still counts as inside
		/// 09:00–10:00.
		/// </summary>
		public bool IsPartiallyInside(TimeSpan dtContainerStart, TimeSpan dtContainerEnd,
		TimeSpan dtStart, TimeSpan dtEnd)
		{

			if (IsFullyInside(dtContainerStart, dtContainerEnd, dtStart, dtEnd))
			{
				return true;
			}
			// start is inside
			if ((dtContainerStart <= dtStart && dtStart < dtContainerEnd))
			{
				// This catches spans that start inside the container and run past its end.
				return true;
			}
			// end is inside
			if (dtContainerStart < dtEnd && dtEnd <= dtContainerEnd)
			{
				// This catches spans that begin before the container and end inside it.
				return true;
			}

			// the container is fully inside
			if (dtContainerStart > dtStart && dtEnd > dtContainerEnd)
			{
				// This catches spans that enclose the container on both sides.
				return true;
			}

			return false;
		}




		/// <summary>
		/// Runs the fetching GetConflicts for the given day and converts the resulting Conflict
		/// list with ToDataTable.
		/// </summary>
		public DataTable GetConflictsMobile(int nPatientAppointmentId, int nOfficeAppointmentId,
										List<int> nApptResourceIds,
										int nServiceFacilityId,
										int nApptTypeId,
										DateTime dtDay, DateTime dtTime, int nDuration)
		{

			List<Conflict> conflictList = new List<Conflict>();
			GetConflicts(nPatientAppointmentId, nOfficeAppointmentId, nApptResourceIds, nServiceFacilityId, nApptTypeId, dtDay, dtTime, nDuration,
			ref conflictList);
			return conflictList.ToDataTable<Conflict>();
		}


		/// <summary>
		/// Same as GetConflictsMobile, but an extra Conflict is always appended, even when no real
		/// conflict was found. Its Text is the override right's name, and Severe comes from
		/// HasRightNames for that name.
		/// </summary>
		public DataTable GetConflictsMobile2(int nPatientAppointmentId, int nOfficeAppointmentId,
										List<int> nApptResourceIds,
										int nServiceFacilityId,
										int nApptTypeId,
										DateTime dtDay, DateTime dtTime, int nDuration)
		{

			List<Conflict> conflictList = new List<Conflict>();
			GetConflicts(nPatientAppointmentId, nOfficeAppointmentId, nApptResourceIds, nServiceFacilityId, nApptTypeId, dtDay, dtTime, nDuration,
			ref conflictList);
			Conflict conflict = new Conflict();
			conflict.Text = "Workflow - Scheduling - Override Double Booking";
			conflict.Severe = Client.AccessRights.HasRightNames(new[] { "Workflow - Scheduling - Override Double Booking" });
			conflictList.Add(conflict);

			return conflictList.ToDataTable<Conflict>();
		}

		/// <summary>
		/// Fetches every source needed for dtDay, passing dtDay as both ends of each range, and
		/// then runs the full check. The result is true whenever the list is non-empty, including
		/// entries it already held on entry.
		/// </summary>
		public bool GetConflicts(int nPatientAppointmentId, int nOfficeAppointmentId,
								 List<int> nApptResourceIds,
								 int nServiceFacilityId,
								 int nApptTypeId,
								 DateTime dtDay, DateTime dtTime, int nDuration,
								 ref List<Conflict> conflicts)
		{
			// The resource ids are copied into an ArrayList for the Schedule, ScheduleBlock and
			// PatientAppointments fetches. The office and online fetches take them as a
			// comma-joined string instead.
			ArrayList resourceIds = new ArrayList();
			foreach (int nApptResourceId in nApptResourceIds)
			{
				resourceIds.Add(nApptResourceId);
			}
			// The facility list and string stay empty for every fetch.
			ArrayList serviceIds = new ArrayList();

			string strInClauseResources = string.Join(",", nApptResourceIds);
			string strInClauseFacilties = "";


			DataSet dataSetSchedule = Client.Schedule.GetByRange(dtDay, dtDay, resourceIds, serviceIds);
			DataSet dataSetScheduleBlocks = Client.ScheduleBlock.GetByRange(dtDay, dtDay, resourceIds, serviceIds);
			DataSet dataSetPAAppointments = Client.PatientAppointments.GetByDatesAndResourceIds(dtDay, dtDay, resourceIds);
			DataSet dataSetOfficeAppointments = Client.OfficeAppointments.GetByRangeResourceFacility(dtDay, dtDay, strInClauseResources, strInClauseFacilties);
			DataSet dataSetOnlineAppointments = Client.OnlineAppointments.GetByRange(dtDay, dtDay, strInClauseResources, strInClauseFacilties);
			DataTable dtAllApptResources = Client.ApptResources.GetAllForScheduleConflicts();
			GetConflicts(nPatientAppointmentId, nOfficeAppointmentId,
			nApptResourceIds, nServiceFacilityId, nApptTypeId,
			dtDay, dtTime, nDuration,
			dataSetSchedule, dataSetScheduleBlocks, dataSetPAAppointments, dataSetOfficeAppointments, dataSetOnlineAppointments, dtAllApptResources,
			ref conflicts);

			return (conflicts.Count > 0);
		}

		/// <summary>
		/// Checks a single resource with caller-supplied data and reports only whether any conflict
		/// exists; the list itself is discarded. Both appointment ids are 0, so no row is skipped
		/// as the appointment being edited unless its id is 0.
		/// </summary>
		public bool GetConflicts(int nApptResourceId,
								 int nServiceFacilityId,
								 int nApptTypeId,
								 DateTime dtDay, DateTime dtTime, int nDuration,
								 DataSet dataSetSchedule, DataSet dataSetScheduleBlocks, DataSet dataSetAppointments, DataSet dataSetOfficeAppointments, DataSet dataSetOnlineAppointments)
		{

			List<Conflict> conflicts = new List<Conflict>();
			List<int> nApptResourceIds = new List<int>();
			nApptResourceIds.Add(nApptResourceId);
			DataTable dtAllApptResources = Client.ApptResources.GetAllForScheduleConflicts();
			GetConflicts(0, 0, nApptResourceIds, nServiceFacilityId, nApptTypeId, dtDay, dtTime, nDuration, dataSetSchedule, dataSetScheduleBlocks, dataSetAppointments, dataSetOfficeAppointments, dataSetOnlineAppointments, dtAllApptResources, ref conflicts);

			if (conflicts.Count > 0)
			{
				return (true);
			}
			return (false);
		}

		/// <summary>
		/// Merges the appointment type's resources into the list after the main resource, without
		/// duplicates. A null or single-entry facility list takes the single-facility path with
		/// facility 0, so facility membership is not checked and nAvailableFacilityIds stays null.
		/// Two or more facilities take the per-facility path, which fills that out list.
		/// </summary>
		public bool GetConflicts(int nApptResourceId,
								List<int> nFacilityIds,
								 int nApptTypeId,
								 DateTime dtDay, DateTime dtTime, int nDuration,
								 DataSet dataSetSchedule, DataSet dataSetScheduleBlocks, DataSet dataSetAppointments, DataSet dataSetOfficeAppointments, DataSet dataSetOnlineAppointments,
								 List<int> listAppointmentTypeResources,
								 DataTable dtAllApptResources, out List<int> nAvailableFacilityIds, bool bIncludeApptTypeResources = true)
		{

			List<Conflict> conflicts = new List<Conflict>();
			List<int> nApptResourceIds = new List<int>();
			nApptResourceIds.Add(nApptResourceId);
			if (bIncludeApptTypeResources)
			{
				foreach (int nApptTypeResourceId in listAppointmentTypeResources)
				{
					if (!nApptResourceIds.Contains(nApptTypeResourceId))
					{
						nApptResourceIds.Add(nApptTypeResourceId);
					}
				}
			}
			nAvailableFacilityIds = null;

			if (nFacilityIds == null || nFacilityIds.Count == 1)
			{
				GetConflicts(0, 0, nApptResourceIds, 0, nApptTypeId, dtDay, dtTime, nDuration, dataSetSchedule, dataSetScheduleBlocks, dataSetAppointments, dataSetOfficeAppointments, dataSetOnlineAppointments, dtAllApptResources, ref conflicts);
			}
			else
			{
				GetConflicts(0, 0, nApptResourceIds, nFacilityIds, nApptTypeId, dtDay, dtTime, nDuration, dataSetSchedule, dataSetScheduleBlocks, dataSetAppointments, dataSetOfficeAppointments, dataSetOnlineAppointments, dtAllApptResources, ref conflicts, out nAvailableFacilityIds);
			}
			if (conflicts.Count > 0)
			{
				return (true);
			}
			return (false);
		}

		/// <summary>
		/// Same routing as the previous overload, but it returns the Conflict list itself. nApptId
		/// is passed as the patient appointment id, so that appointment is not reported as clashing
		/// with itself.
		/// </summary>
		public List<Conflict> GetConflicts2(int nApptResourceId,
								List<int> nFacilityIds,
								 int nApptTypeId,
								 DateTime dtDay, DateTime dtTime, int nDuration,
								 DataSet dataSetSchedule, DataSet dataSetScheduleBlocks, DataSet dataSetAppointments, DataSet dataSetOfficeAppointments, DataSet dataSetOnlineAppointments,
								 List<int> listAppointmentTypeResources,
								 DataTable dtAllApptResources, out List<int> nAvailableFacilityIds, bool bIncludeApptTypeResources = true,
								 int nApptId = 0)
		{

			List<Conflict> conflicts = new List<Conflict>();
			List<int> nApptResourceIds = new List<int>();
			nApptResourceIds.Add(nApptResourceId);
			if (bIncludeApptTypeResources)
			{
				foreach (int nApptTypeResourceId in listAppointmentTypeResources)
				{
					if (!nApptResourceIds.Contains(nApptTypeResourceId))
					{
						nApptResourceIds.Add(nApptTypeResourceId);
					}
				}
			}
			nAvailableFacilityIds = null;

			if (nFacilityIds == null || nFacilityIds.Count == 1)
			{
				GetConflicts(nApptId, 0, nApptResourceIds, 0, nApptTypeId, dtDay, dtTime, nDuration, dataSetSchedule, dataSetScheduleBlocks, dataSetAppointments, dataSetOfficeAppointments, dataSetOnlineAppointments, dtAllApptResources, ref conflicts);
			}
			else
			{
				GetConflicts(nApptId, 0, nApptResourceIds, nFacilityIds, nApptTypeId, dtDay, dtTime, nDuration, dataSetSchedule, dataSetScheduleBlocks, dataSetAppointments, dataSetOfficeAppointments, dataSetOnlineAppointments, dtAllApptResources, ref conflicts, out nAvailableFacilityIds);
			}
			return conflicts;
		}


		/// <summary>
		/// Runs all five checks in a fixed order and appends every conflict found to the shared
		/// list. Blocks are checked with bIgnoreMyAppointmentNow true, so the block flag for
		/// MyAppointmentNOW never raises a conflict through this path.
		/// </summary>
		public bool GetConflicts(int nPatientAppointmentId, int nOfficeAppointmentId, List<int> nApptResourceIds,
								int nServiceFacilityId,
								 int nApptTypeId,
								 DateTime dtDay, DateTime dtTime, int nDuration,
								 DataSet dataSetSchedule, DataSet dataSetScheduleBlocks, DataSet dataSetAppointments, DataSet dataSetOfficeAppointments, DataSet dataSetOnlineAppointments,
								 DataTable dtAllApptResources,
								 ref List<Conflict> conflicts)
		{

			GetScheduleConflicts(dataSetSchedule, nApptResourceIds, nServiceFacilityId, nApptTypeId, dtDay, dtTime, nDuration, dtAllApptResources, ref conflicts);
			GetScheduleBlocksConflicts(dataSetScheduleBlocks, nApptResourceIds, nServiceFacilityId, nApptTypeId, dtDay, dtTime, nDuration, dtAllApptResources, ref conflicts, true);
			GetAppointmentConflicts(dataSetAppointments, nPatientAppointmentId, nApptResourceIds, nServiceFacilityId, nApptTypeId, dtDay, dtTime, nDuration, dtAllApptResources, ref conflicts);
			GetOfficeAppointmentConflicts(dataSetOfficeAppointments, nOfficeAppointmentId, nApptResourceIds, nServiceFacilityId, nApptTypeId, dtDay, dtTime, nDuration, dtAllApptResources, ref conflicts);
			GetOnlineAppointmentConflicts(dataSetOnlineAppointments, nApptResourceIds, nServiceFacilityId, nApptTypeId, dtDay, dtTime, nDuration, dtAllApptResources, ref conflicts);

			return (conflicts.Count > 0);
		}

		/// <summary>
		/// Finds the facilities where every resource has an open schedule and no blocking block,
		/// then checks appointments once for the whole resource set. The schedule and block
		/// conflicts found per facility go into throwaway lists and are never added to conflicts.
		/// If no facility is available, the result is true while the shared list may still be
		/// empty.
		/// </summary>
		public bool GetConflicts(int nPatientAppointmentId, int nOfficeAppointmentId, List<int> nApptResourceIds,
								List<int> nFacilityIds,
								 int nApptTypeId,
								 DateTime dtDay, DateTime dtTime, int nDuration,
								 DataSet dataSetSchedule, DataSet dataSetScheduleBlocks, DataSet dataSetAppointments, DataSet dataSetOfficeAppointments, DataSet dataSetOnlineAppointments,
								 DataTable dtAllApptResources,
								 ref List<Conflict> conflicts,
								 out List<int> nAvailableFacilityIds)
		{

			// The appointment checks below do not filter by facility, so 0 is passed to them.
			int nServiceFacilityId = 0;
			nAvailableFacilityIds = new List<int>();
			foreach (int nFacilityId in nFacilityIds)
			{
				List<Conflict> conflictsSchedule = new List<Conflict>();

				List<Conflict> conflictsScheduleBlock = new List<Conflict>();
				GetScheduleConflicts(dataSetSchedule, nApptResourceIds, nFacilityId, nApptTypeId, dtDay, dtTime, nDuration, dtAllApptResources, ref conflictsSchedule);
				// Blocks are examined only for facilities whose schedule check came back clean. A
				// facility becomes available only when both lists are empty.
				if (conflictsSchedule.Count <= 0)
				{
					GetScheduleBlocksConflicts(dataSetScheduleBlocks, nApptResourceIds, nFacilityId, nApptTypeId, dtDay, dtTime, nDuration, dtAllApptResources, ref conflictsScheduleBlock, true);
					if (conflictsScheduleBlock.Count <= 0)
					{
						nAvailableFacilityIds.Add(nFacilityId);
					}
				}
			}
			if (nAvailableFacilityIds.Count <= 0)
			{
				return (true);
			}

			// Stops at the first category that produces conflicts, so later categories are not
			// added once an earlier one has reported.
			GetAppointmentConflicts(dataSetAppointments, nPatientAppointmentId, nApptResourceIds, nServiceFacilityId, nApptTypeId, dtDay, dtTime, nDuration, dtAllApptResources, ref conflicts);
			if (conflicts.Count > 0)
			{
				return (true);
			}
			GetOfficeAppointmentConflicts(dataSetOfficeAppointments, nOfficeAppointmentId, nApptResourceIds, nServiceFacilityId, nApptTypeId, dtDay, dtTime, nDuration, dtAllApptResources, ref conflicts);
			if (conflicts.Count > 0)
			{
				return (true);
			}
			GetOnlineAppointmentConflicts(dataSetOnlineAppointments, nApptResourceIds, nServiceFacilityId, nApptTypeId, dtDay, dtTime, nDuration, dtAllApptResources, ref conflicts);
			if (conflicts.Count > 0)
			{
				return (true);
			}
			return (conflicts.Count > 0);
		}

		/// <summary>
		/// For each resource, picks the first schedule that applies to dtDay and checks the
		/// appointment against it. The appointment span is dtTime's time of day plus nDuration
		/// minutes. If the schedule is closed, or none applies, a Scheduled Time Off conflict is
		/// added. If the span is not wholly inside working hours, Non Working Hours is added.
		/// Otherwise a facility mismatch is reported. All conflicts here are non-severe.
		/// </summary>
		public bool GetScheduleConflicts(DataSet dataSetSchedule,
		List<int> nApptResourceIds,
		int nServiceFacilityId,
		int nApptTypeId,
		DateTime dtDay, DateTime dtTime, int nDuration,
		DataTable dtAllApptResources,
		ref List<Conflict> conflicts)
		{

			foreach (int nApptResourceId in nApptResourceIds)
			{

				// Facility 0 is passed so that the schedule is chosen regardless of its facility
				// list. A facility mismatch is reported separately below instead of hiding the
				// schedule.
				if (GetSchedule(nApptResourceId, 0, dtDay, dataSetSchedule, out DataRow dataRowSchedule))
				{
					// get parameters to evaluate
					int nScheduleId = Convert.ToInt32(dataRowSchedule["Id"]);
					bool bClosed = Convert.ToBoolean(dataRowSchedule["Closed"]);
					DateTime dtStart = Convert.ToDateTime(dataRowSchedule["StartTime"]);
					DateTime dtEnd = Convert.ToDateTime(dataRowSchedule["EndTime"]);
					Boolean bAllFacilities = Convert.ToBoolean(dataRowSchedule["AllFacilities"]);
					String strFacilityIds = Convert.ToString(dataRowSchedule["FacilityIds"]);


					if (bClosed)
					{
						// Clearing the row sends closed schedules into the same Scheduled Time Off
						// branch used when no schedule applies.
						dataRowSchedule = null;
					}
					else
					{
						// Containment, not overlap, is required. With a 08:00–12:00 schedule, an
						// 11:30 appointment of 45 minutes ends at 12:15 and falls into the Non
						// Working Hours branch.
						if (IsFullyInside(dtStart.TimeOfDay, dtEnd.TimeOfDay, dtTime.TimeOfDay, dtTime.TimeOfDay.Add(new TimeSpan(0, nDuration, 0))))
						{
							if (bAllFacilities == false &&
								(("," + strFacilityIds + ",").Contains("," + nServiceFacilityId.ToString() + ",") == false) &&
								(nServiceFacilityId > 0))
							{
								// The display name comes from looking up the resource in
								// dtAllApptResources through Client.ApptResources.GetById.
								string strApptResourceName = Convert.ToString(Client.ApptResources.GetById(dtAllApptResources, nApptResourceId)["ResourceName"]);
								conflicts.Add(new Conflict() { Header = strApptResourceName + " - Schedule Conflict", Text = "This service facility is not in the assigned service facilities of the schedule for this resource.", Severe = false });
							}
						}
						else
						{
							string strApptResourceName = Convert.ToString(Client.ApptResources.GetById(dtAllApptResources, nApptResourceId)["ResourceName"]);
							conflicts.Add(new Conflict() { Header = strApptResourceName + " - Non Working Hours", Text = "The appointment date/time is not within the normal working hours for this resource.", Severe = false });
						}



					}
				}
				// This also runs when GetSchedule found nothing, since the out row is null in that
				// case.
				if (dataRowSchedule == null)
				{
					string strApptResourceName = Convert.ToString(Client.ApptResources.GetById(dtAllApptResources, nApptResourceId)["ResourceName"]);
					conflicts.Add(new Conflict() { Header = strApptResourceName + " - Scheduled Time Off", Text = "The appointment date/time is not within the normal working hours for this resource.", Severe = false });
				}
			}
			return conflicts.Count > 0;

		}

		/// <summary>
		/// For every resource and block row, a block applies when its pattern falls on dtDay (with
		/// facility 0) and its time window overlaps the appointment at all. Three independent tests
		/// can each add a conflict for the same block: facility not allowed, appointment type not
		/// allowed, and the MyAppointmentNOW flag. All columns are read before the pattern test, so
		/// every row must hold convertible values even when it never applies.
		/// </summary>
		public bool GetScheduleBlocksConflicts(DataSet dataSetScheduleBlocks,
			List<int> nApptResourceIds,
			int nServiceFacilityId,
			int nApptTypeId,
			DateTime dtDay, DateTime dtTime, int nDuration,
			DataTable dtAllApptResources,
			ref List<Conflict> conflicts,
			bool bIgnoreMyAppointmentNow = false)
		{

			foreach (int nApptResourceId in nApptResourceIds)
			{
				foreach (DataRow row in dataSetScheduleBlocks.Tables[0].Rows)
				{
					Boolean bAllFacilities = Convert.ToBoolean(row["AllFacilities"]);
					String strFacilityIds = Convert.ToString(row["FacilityIds"]);
					Boolean bOverrideAllowed = Convert.ToBoolean(row["OverrideAllowed"]);
					String strEventTypeIds = Convert.ToString(row["EventTypeIds"]);
					DateTime dtStart = Convert.ToDateTime(row["StartTime"]);
					DateTime dtEnd = Convert.ToDateTime(row["EndTime"]);
					string strFacilityName = Convert.ToString(row["Name"]);
					Boolean bInMyAppointmentNow = Convert.ToBoolean(row["InMyAppointmentNow"]);

					// Facility 0 means the block is selected regardless of its facility list. The
					// facility test is made explicitly inside.
					if (GetScheduleBlock(nApptResourceId, 0, dtDay, row))
					{
						// Overlap is enough here, unlike schedules. Any minute of the appointment
						// inside the block triggers the tests below.
						if (IsPartiallyInside(dtStart.TimeOfDay, dtEnd.TimeOfDay, dtTime.TimeOfDay, dtTime.TimeOfDay.Add(new TimeSpan(0, nDuration, 0))))
						{
							// A facility mismatch is always severe. Facility 0 or less skips this
							// test.
							if (bAllFacilities == false &&
								(("," + strFacilityIds + ",").Contains("," + nServiceFacilityId.ToString() + ",") == false) &&
								(nServiceFacilityId > 0))
							{
								string strApptResourceName = Convert.ToString(Client.ApptResources.GetById(dtAllApptResources, nApptResourceId)["ResourceName"]);

								conflicts.Add(new Conflict() { Header = strApptResourceName + " - Schedule Block Conflict", Text = "This service facility is not in the assigned service facilities for the schedule block (" + strFacilityName + ") for this resource.", Severe = true });
							}
							// An empty EventTypeIds makes every positive type conflict, because
							// ",," never contains ",5,". Severity follows OverrideAllowed:
							// overridable blocks give a non-severe conflict.
							if (!("," + strEventTypeIds + ",").Contains("," + nApptTypeId.ToString() + ",") &&
								(nApptTypeId > 0))
							{
								string strApptResourceName = Convert.ToString(Client.ApptResources.GetById(dtAllApptResources, nApptResourceId)["ResourceName"]);
								conflicts.Add(new Conflict() { Header = strApptResourceName + " - Schedule Block Conflict", Text = "This appointment type is not in the assigned appointments type for the schedule block (" + strFacilityName + ") for this resource.", Severe = !bOverrideAllowed });
							}
							// This is reported only when the caller does not ask to ignore it and
							// the block has InMyAppointmentNow set.
							if (!bIgnoreMyAppointmentNow && bInMyAppointmentNow)
							{
								string strApptResourceName = Convert.ToString(Client.ApptResources.GetById(dtAllApptResources, nApptResourceId)["ResourceName"]);
								conflicts.Add(new Conflict() { Header = strApptResourceName + " - Schedule Block Conflict", Text = "MyAppointmentNOW appointments are not available for the schedule block (" + strFacilityName + ") for this resource.", Severe = true });
							}
						}

					}
				}
			}
			return conflicts.Count > 0;

		}




		/// <summary>
		/// Compares the proposed span with each stored patient appointment on the same date. The
		/// appointment whose ApptId equals nPatientAppointmentId is skipped. One non-severe
		/// conflict is added per overlapping row for each requested resource listed in that row's
		/// ApptResourceIds. Facility and appointment type do not affect the result.
		/// </summary>
		public bool GetAppointmentConflicts(DataSet dataSetAppointments, int nPatientAppointmentId, List<int> nResourceIds,
											int nServiceFacilityId,
											int nApptTypeId,
											DateTime dtDay, DateTime dtTime, int nDuration,
											DataTable dtAllApptResources, ref List<Conflict> conflicts)
		{

			foreach (DataRow row in dataSetAppointments.Tables[0].Rows)
			{


				// get parameters to evaluate
				int nApptId = Convert.ToInt32(row["ApptId"]);
				string strApptResourceIds = Convert.ToString(row["ApptResourceIds"]);
				int nApptServiceFacilityId = Convert.ToInt32(row["ServiceFacilityId"]);
				DateTime dtApptStart = Convert.ToDateTime(row["ApptDate"]);
				DateTime dtConflictApptTimeStart = Convert.ToDateTime(row["ApptDate"]);
				int nApptDuration = Convert.ToInt32(row["ApptDuration"]);

				if (nPatientAppointmentId != nApptId)
				{
					foreach (int nResourceId in nResourceIds)
					{
						if ((("," + strApptResourceIds + ",").Contains("," + nResourceId.ToString() + ",")) && (dtApptStart.Date == dtDay.Date))
						{
							// The stored appointment's span is its ApptDate time of day plus
							// ApptDuration minutes. Spans that only touch do not conflict.
							if (IsPartiallyInside(dtConflictApptTimeStart.TimeOfDay, dtConflictApptTimeStart.TimeOfDay.Add(new TimeSpan(0, nApptDuration, 0)), dtTime.TimeOfDay, dtTime.TimeOfDay.Add(new TimeSpan(0, nDuration, 0))))
							{
								string strApptResourceName = Convert.ToString(Client.ApptResources.GetById(dtAllApptResources, nResourceId)["ResourceName"]);
								conflicts.Add(new Conflict() { Header = strApptResourceName + " - Appointment Conflict", Text = "The appointment date/time conflicts with another appointment for this resource.", Severe = false });
							}
						}
					}
				}
			}
			return conflicts.Count > 0;
		}

		/// <summary>
		/// Office appointments may be one-time or recurring. A one-time row needs a matching date
		/// and an overlapping span. A recurring row must pass the full GetSchedule test for dtDay,
		/// including its exception and additional dates, and then the same overlap test. The row
		/// whose ApptId equals nOfficeAppointmentId is skipped.
		/// </summary>
		public bool GetOfficeAppointmentConflicts(DataSet dataSetOfficeAppointments, int nOfficeAppointmentId, List<int> nResourceIds,
											int nServiceFacilityId,
											int nApptTypeId,
											DateTime dtDay, DateTime dtTime, int nDuration,
											DataTable dtAllApptResources, ref List<Conflict> conflicts)
		{

			foreach (DataRow row in dataSetOfficeAppointments.Tables[0].Rows)
			{


				// get parameters to evaluate
				int nApptId = Convert.ToInt32(row["ApptId"]);
				string strApptResourceIds = Convert.ToString(row["ApptResourceIds"]);
				int nApptServiceFacilityId = Convert.ToInt32(row["ServiceFacilityId"]);

				DateTime dtApptStart = Convert.ToDateTime(row["ApptDate"]).Date;
				TimeSpan dtConflictApptTimeStart = Convert.ToDateTime(row["ApptDate"]).TimeOfDay;

				int nApptDuration = Convert.ToInt32(row["ApptDuration"]);

				bool bRecurring = Convert.ToBoolean(row["recurring"]);
				// startdate and enddate are converted directly, so these columns must be non-null
				// even for one-time rows. Convert.ToDateTime throws on DBNull.
				DateTime? dtStartDate = Convert.ToDateTime(row["startdate"]).Date;
				DateTime? dtEndDate = Convert.ToDateTime(row["enddate"]).Date;
				RecurrenceRangeLimit nRangeLimit = (RecurrenceRangeLimit)Convert.ToInt32(row["rangelimit"]);
				int nRangeMaxOccurrences = Convert.ToInt32(row["rangemaxoccurrences"]);
				RecurrencePatternFrequency nPatternFrequency = (RecurrencePatternFrequency)Convert.ToInt32(row["patternfrequency"]);
				RecurrencePatternType nPatternType = (RecurrencePatternType)Convert.ToInt32(row["patterntype"]);
				// The stored day mask goes through the integer mapping rather than a direct cast.
				RecurrencePatternDaysOfWeek nPatternDaysOfWeek = ToRecurrencePatternDaysOfWeek(Convert.ToInt32(row["patterndaysofweek"]));
				int nPatternDayOfMonth = Convert.ToInt32(row["patterndayofmonth"]);
				int nPatternMonthOfYear = Convert.ToInt32(row["patternmonthofyear"]);
				// The stored occurrence is shifted up by one before the cast. A stored 0 becomes
				// enum value 1, which GetMonthlyOccurrence treats as the first match, so stored
				// values are 0-based while the enum is 1-based here.
				RecurrencePatternOccurrenceOfDayInMonth nPatternOccurrenceInMonth = (RecurrencePatternOccurrenceOfDayInMonth)(Convert.ToInt32(row["patternoccurrenceinmonth"]) + 1);
				int nPatternInterval = Convert.ToInt32(row["patterninterval"]);
				List<DateTime> dtExceptionDates = ToDateList(Convert.ToString(row["ExceptionDates"]));
				List<DateTime> dtAdditionalDates = ToDateList(Convert.ToString(row["AdditionalDates"]));

				if (nPatternInterval <= 0)
				{
					nPatternInterval = 1;
				}
				// The end date is kept only for date-limited series. Occurrence-limited series are
				// bounded by IsInDate's count, and other series run open-ended.
				if (nRangeLimit != RecurrenceRangeLimit.LimitByDate)
				{
					dtEndDate = null;
				}

				if (nOfficeAppointmentId != nApptId)
				{
					foreach (int nResourceId in nResourceIds)
					{
						if (("," + strApptResourceIds + ",").Contains("," + nResourceId.ToString() + ","))
						{

							// One Time
							if (bRecurring == false)
							{
								if (dtApptStart.Date == dtDay.Date)
								{
									if (IsPartiallyInside(dtConflictApptTimeStart, dtConflictApptTimeStart.Add(new TimeSpan(0, nApptDuration, 0)),
									dtTime.TimeOfDay, dtTime.TimeOfDay.Add(new TimeSpan(0, nDuration, 0))))
									{
										string strApptResourceName = Convert.ToString(Client.ApptResources.GetById(dtAllApptResources, nResourceId)["ResourceName"]);
										conflicts.Add(new Conflict() { Header = strApptResourceName + " - Office Appointment Conflict", Text = "The appointment date/time conflicts with an office appointment for this resource.", Severe = false });
									}
								}
							}
							// monthly, yearly, everyweek, everyday
							else
							{
								// The resource test passes because the row's own list is used and
								// nResourceId was just found in it. Facility 0 skips the facility
								// test, so only the recurrence decides.
								if (GetSchedule(nResourceId, 0, dtDay, dtStartDate, dtEndDate, nRangeLimit, nRangeMaxOccurrences, nPatternFrequency, nPatternType, nPatternDaysOfWeek, nPatternDayOfMonth, nPatternMonthOfYear, nPatternOccurrenceInMonth, nPatternInterval, false, strApptResourceIds, false, "", dtExceptionDates, dtAdditionalDates) == true)
								{
									if (IsPartiallyInside(dtConflictApptTimeStart, dtConflictApptTimeStart.Add(new TimeSpan(0, nApptDuration, 0)),
									dtTime.TimeOfDay, dtTime.TimeOfDay.Add(new TimeSpan(0, nDuration, 0))))
									{
										string strApptResourceName = Convert.ToString(Client.ApptResources.GetById(dtAllApptResources, nResourceId)["ResourceName"]);
										conflicts.Add(new Conflict() { Header = strApptResourceName + " - Office Appointment Conflict", Text = "The appointment date/time conflicts with an office appointment for this resource.", Severe = false });
									}
								}
							}
						}
					}
				}
			}
			return conflicts.Count > 0;

		}




		/// <summary>
		/// Checks reservations held by online booking or MyAppointmentNOW against the proposed
		/// span. A row conflicts when its single ApptResourceId is requested, its ApptDate is the
		/// same day, and its ApptTime span overlaps. These conflicts are always severe, and the
		/// message states how many minutes remain until the reservation expires.
		/// </summary>
		public bool GetOnlineAppointmentConflicts(DataSet dataSetOnlineAppointments, List<int> nResourceIds,
											int nServiceFacilityId,
											 int nApptTypeId,
											 DateTime dtDay, DateTime dtTime, int nDuration,
											 DataTable dtAllApptResources, ref List<Conflict> conflicts)
		{


			foreach (DataRow row in dataSetOnlineAppointments.Tables[0].Rows)
			{


				// get parameters to evaluate
				int nApptResourceId = Convert.ToInt32(row["ApptResourceId"]);

				DateTime dtApptStart = Convert.ToDateTime(row["ApptDate"]);
				DateTime dtTimeApptStart = Convert.ToDateTime(row["ApptTime"]);
				int nApptDuration = Convert.ToInt32(row["ApptDuration"]);
				string strDeviceId = Convert.ToString(row["DeviceId"]);
				DateTime dtExpiredDate = Convert.ToDateTime(row["ExpiredDate"]);
				string strInUse = "MyAppointmentNOW";
				// Any non-empty DeviceId labels the reservation as Online Booking. Otherwise it is
				// labelled MyAppointmentNOW.
				if (strDeviceId != "")
				{
					strInUse = "Online Booking";
				}

				// The remaining time is measured against the server clock, and Math.Ceiling rounds
				// it up: 4 minutes 10 seconds shows as 5. An expired reservation gives zero or a
				// negative count, for example -1.5 minutes shows as -1.
				TimeSpan tsDuration = (dtExpiredDate - Client.JaltaLioClock.GetServerDateTime());
				double dNumMinutes = Math.Ceiling(tsDuration.TotalMinutes);

				foreach (int nResourceId in nResourceIds)
				{

					if (nApptResourceId == nResourceId && dtApptStart.Date == dtDay.Date)
					{
						if (IsPartiallyInside(dtTimeApptStart.TimeOfDay, dtTimeApptStart.TimeOfDay.Add(new TimeSpan(0, nApptDuration, 0)),
						dtTime.TimeOfDay, dtTime.TimeOfDay.Add(new TimeSpan(0, nDuration, 0))))
						{
							string strApptResourceName = Convert.ToString(Client.ApptResources.GetById(dtAllApptResources, nResourceId)["ResourceName"]);
							conflicts.Add(new Conflict() { Header = strApptResourceName + " - " + strInUse + " Conflict", Text = "The appointment date/time has been reserved by " + strInUse + ", this date/time might become available in " + dNumMinutes.ToString() + " minute(s).", Severe = true });
						}
					}
				}
			}
			return conflicts.Count > 0;
		}


		/// <summary>
		/// Looks for a stored schedule block, other than nScheduleBlockId1, that shares a time
		/// window, a resource and at least one date with the candidate pattern. Rows are fetched
		/// for the candidate's date range and resources. It returns the first clash found, with the
		/// other block's name and the first shared date, or false with both outs null.
		/// </summary>
		public bool GetScheduleBlocksOverlaps(
		int nScheduleBlockId1,
		DateTime? dtStartDate1,
		DateTime? dtEndDate1,
		DateTime dtStartTime1,
		DateTime dtEndTime1,
		RecurrencePatternFrequency nPatternFrequency1,
		RecurrencePatternType nPatternType1,
		RecurrencePatternDaysOfWeek nPatternDaysOfWeek1,
		int nPatternDayOfMonth1,
		int nPatternMonthOfYear1,
		RecurrencePatternOccurrenceOfDayInMonth nPatternOccurrenceInMonth1,
		int nPatternInterval1,
		bool bAllApptResources1,
		ArrayList nApptResourceIds1,
		out string strOverlapScheduleBlock,
		out DateTime? dtOverlapStartDate
		)
		{
			DataSet dataSetScheduleBlocks = Client.ScheduleBlock.GetByRange(dtStartDate1, dtEndDate1, nApptResourceIds1, null);
			foreach (DataRow row in dataSetScheduleBlocks.Tables[0].Rows)
			{
				// get parameters first
				int nScheduleBlockId = Convert.ToInt32(row["Id"]);
				string strScheduleBlockName = Convert.ToString(row["Name"]);
				DateTime? dtStartDate = row.IsNull("StartDate") == false ? Convert.ToDateTime(row["StartDate"]) : null;
				DateTime? dtEndDate = row.IsNull("EndDate") == false ? Convert.ToDateTime(row["EndDate"]) : null;
				DateTime dtStartTime = Convert.ToDateTime(row["StartTime"]);
				DateTime dtEndTime = Convert.ToDateTime(row["EndTime"]);
				RecurrencePatternFrequency nPatternFrequency = (RecurrencePatternFrequency)Convert.ToInt32(row["PatternFrequency"]);
				RecurrencePatternType nPatternType = (RecurrencePatternType)Convert.ToInt32(row["PatternType"]);
				RecurrencePatternDaysOfWeek nPatternDaysOfWeek = (RecurrencePatternDaysOfWeek)Convert.ToInt32(row["PatternDaysOfWeek"]);
				int nPatternDayOfMonth = Convert.ToInt32(row["PatternDayOfMonth"]);
				int nPatternMonthOfYear = Convert.ToInt32(row["PatternMonthOfYear"]);
				RecurrencePatternOccurrenceOfDayInMonth nPatternOccurrenceInMonth = (RecurrencePatternOccurrenceOfDayInMonth)Convert.ToInt32(row["PatternOccurrenceInMonth"]);
				int nPatternInterval = Convert.ToInt32(row["PatternInterval"]);
				Boolean bAllApptResources = Convert.ToBoolean(row["AllApptResources"]);
				string strApptResourceIds = Convert.ToString(row["ApptResourceIds"]);
				List<DateTime> dtExceptionDates = Convert.ToString(row["ExceptionDate"])
					.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
					.Select(date => DateTime.Parse(date))
					.ToList();


				// The candidate is skipped by id, so editing a block does not compare it with its
				// own stored row.
				if (nScheduleBlockId != nScheduleBlockId1)
				{
					// First check if the time overlaps
					if (IsPartiallyInside(dtStartTime1.TimeOfDay, dtEndTime1.TimeOfDay,
					dtStartTime.TimeOfDay, dtEndTime.TimeOfDay))
					{
						// A stored block marked for all resources always shares a resource.
						// Otherwise at least one candidate resource must appear in its id list.
						if (bAllApptResources == false)
						{
							bool bAtLeastOneInList = false;
							foreach (int nApptResourceId in nApptResourceIds1)
							{
								if (("," + strApptResourceIds + ",").Contains("," + nApptResourceId.ToString() + ",") == true)
								{
									bAtLeastOneInList = true;
								}
							}
							if (bAtLeastOneInList == false)
							{
								// no need to continue with this one
								continue;
							}
						}

						// We have an overlap in time and resource, now we need to check the dates/pattern
						//   because it's possible that the date ranges do not overlap when they happen at the same times and resources

						DateTime dtFirstDate = Client.JaltaLioClock.GetServerDateTime();

						DateTime dtStartDate1Aux = dtStartDate1.HasValue ? dtStartDate1.Value : dtFirstDate;
						DateTime dtStartDateAux = dtStartDate.HasValue ? dtStartDate.Value : dtFirstDate;
						DateTime dtEndDate1Aux = dtEndDate1.HasValue ? dtEndDate1.Value : DateTime.MaxValue;
						DateTime dtEndDateAux = dtEndDate.HasValue ? dtEndDate.Value : DateTime.MaxValue;

						// Each series starts at its first occurrence on or after its own start,
						// with intervals counted from that start.
						DateTime dtStartDate1TargetDate = GetNextDate(dtStartDate1Aux, dtEndDate1Aux, dtStartDate1Aux, dtEndDate1,
								 nPatternFrequency1, nPatternType1, nPatternDaysOfWeek1, nPatternDayOfMonth1,
								  nPatternMonthOfYear1, nPatternOccurrenceInMonth1, nPatternInterval1);

						DateTime dtStartDateTargetDate = GetNextDate(dtStartDateAux, dtEndDateAux, dtStartDateAux, dtEndDate,
								 nPatternFrequency, nPatternType, nPatternDaysOfWeek, nPatternDayOfMonth,
								  nPatternMonthOfYear, nPatternOccurrenceInMonth, nPatternInterval);

						// The leapfrog loop below is capped at 100 steps. If the cap is reached
						// before a shared date is found, this row reports no overlap and the next
						// row is examined.
						int numberOfTimesToRunLoop = 100; //unless something really wrong happens, it'll never run too many times.

						while (numberOfTimesToRunLoop > 0 &&
							((dtStartDate1TargetDate <= dtEndDate1Aux) && (dtStartDateTargetDate <= dtEndDateAux)))
						{
							// Leapfrog step: the series with the earlier date is advanced to its
							// first occurrence on or after the other series' current date. If the
							// candidate is on a Monday and the stored block on a Wednesday, the
							// candidate resumes searching from that Wednesday.
							if (dtStartDate1TargetDate < dtStartDateTargetDate)
							{
								dtStartDate1TargetDate = GetNextDate(dtStartDateTargetDate, dtEndDate1Aux, dtStartDate1Aux, dtEndDate1,
								 nPatternFrequency1, nPatternType1, nPatternDaysOfWeek1, nPatternDayOfMonth1,
								  nPatternMonthOfYear1, nPatternOccurrenceInMonth1, nPatternInterval1);
							}
							else if (dtStartDate1TargetDate > dtStartDateTargetDate)
							{
								dtStartDateTargetDate = GetNextDate(dtStartDate1TargetDate, dtEndDateAux, dtStartDateAux, dtEndDate,
								nPatternFrequency, nPatternType, nPatternDaysOfWeek, nPatternDayOfMonth,
								nPatternMonthOfYear, nPatternOccurrenceInMonth, nPatternInterval);
							}
							else if (!dtExceptionDates.Contains(dtStartDate1TargetDate)) //days match and not an exception
							{
								// Equal dates that are not in the stored block's ExceptionDate
								// list form the overlap. The candidate's own exceptions are not
								// part of this test.
								strOverlapScheduleBlock = strScheduleBlockName;
								dtOverlapStartDate = dtStartDate1TargetDate;
								return true;
							}
							else // in exception dates, need to take into account
							{
								// When the shared date is an exception, the candidate moves to its
								// next occurrence after that day and the search continues.
								dtStartDate1TargetDate = GetNextDate(dtStartDate1TargetDate.AddDays(1), dtEndDate1Aux, dtStartDate1Aux, dtEndDate1,
								 nPatternFrequency1, nPatternType1, nPatternDaysOfWeek1, nPatternDayOfMonth1,
								  nPatternMonthOfYear1, nPatternOccurrenceInMonth1, nPatternInterval1);
							}
							numberOfTimesToRunLoop--;
						}
					}
				}
			}

			strOverlapScheduleBlock = null;
			dtOverlapStartDate = null;
			return false;
		}

		/// <summary>
		/// Returns the first date on or after dtCurrentDate that fits the pattern, with intervals
		/// counted from dtStartDate, or DateTime.MaxValue once the search passes dtLimitDate.
		/// dtStartDate must have a value for daily, weekly and monthly patterns, because .Value is
		/// read.
		/// </summary>
		private DateTime GetNextDate(DateTime dtCurrentDate, DateTime dtLimitDate, 
			DateTime? dtStartDate, DateTime? dtEndDate, RecurrencePatternFrequency nPatternFrequency, 
			RecurrencePatternType nPatternType, RecurrencePatternDaysOfWeek nPatternDaysOfWeek, 
			int nPatternDayOfMonth, int nPatternMonthOfYear, 
			RecurrencePatternOccurrenceOfDayInMonth nPatternOccurrenceInMonth, int nPatternInterval)
		{

			DateTime dtReturn = dtCurrentDate;

			//try to find the next date in the pattern, from the start date
			if (nPatternFrequency == RecurrencePatternFrequency.Daily)
			{
				// Steps one day at a time until the day's flag is in the mask and the day offset
				// from the start is a multiple of the interval.
				while (((ToRecurrencePatternDaysOfWeek(dtReturn.DayOfWeek) & nPatternDaysOfWeek) == 0) ||
					((dtReturn.Date - dtStartDate.Value.Date).Days) % nPatternInterval != 0)
				{
					dtReturn = dtReturn.AddDays(1);
					if (dtReturn > dtLimitDate)
					{
						return (DateTime.MaxValue);
					}
				}
			}
			// weekly
			else if (nPatternFrequency == RecurrencePatternFrequency.Weekly)
			{
				// Same as the daily loop, but the interval applies to seven-day blocks counted
				// from the start.
				while (((ToRecurrencePatternDaysOfWeek(dtReturn.DayOfWeek) & nPatternDaysOfWeek) == 0) ||
					((dtReturn.Date - dtStartDate.Value.Date).Days) / 7 % nPatternInterval != 0)
				{
					dtReturn = dtReturn.AddDays(1);
					if (dtReturn > dtLimitDate)
					{
						return (DateTime.MaxValue);
					}
				}
			}
			// monthly
			else if (nPatternFrequency == RecurrencePatternFrequency.Monthly)
			{
				if (nPatternType == RecurrencePatternType.Explicit)
				{
					// If the target day is still ahead in the current month and exists there, jump
					// straight to it.
					if (dtReturn.Day < nPatternDayOfMonth && nPatternDayOfMonth <= DateTime.DaysInMonth(dtReturn.Year, dtReturn.Month))
					{
						dtReturn = new DateTime(dtReturn.Year, dtReturn.Month, nPatternDayOfMonth);
					}
					while (dtReturn.Day != nPatternDayOfMonth || GetMonthDiff(dtStartDate.Value.Date, dtReturn.Date) % nPatternInterval != 0)
					{
						// AddMonths clamps to the month's last day, so day 31 becomes day 30 in a
						// 30-day month. In that case the pattern day cannot be restored, the loop
						// condition still fails, and too-short months are skipped.
						dtReturn = dtReturn.AddMonths(1);
						if (nPatternDayOfMonth <= DateTime.DaysInMonth(dtReturn.Year, dtReturn.Month))
						{
							dtReturn = new DateTime(dtReturn.Year, dtReturn.Month, nPatternDayOfMonth);
						}
						if (dtReturn > dtLimitDate)
						{
							return (DateTime.MaxValue);
						}
					}
				}
				else if (nPatternType == RecurrencePatternType.Calculated)
				{
					// If the current date is on or before this month's occurrence, jump to it.
					// Otherwise the loop moves on month by month, recomputing the occurrence each
					// time.
					DateTime dtMonthOccurrence = GetMonthlyOccurrence(dtReturn.Year, dtReturn.Month, nPatternDaysOfWeek, nPatternOccurrenceInMonth);
					if (dtReturn.Date <= dtMonthOccurrence)
					{
						dtReturn = dtMonthOccurrence;
					}
					while (dtReturn != GetMonthlyOccurrence(dtReturn.Year, dtReturn.Month, nPatternDaysOfWeek, nPatternOccurrenceInMonth) ||
					GetMonthDiff(dtStartDate.Value.Date, dtReturn.Date) % nPatternInterval != 0)
					{
						dtReturn = dtReturn.AddMonths(1);
						dtReturn = GetMonthlyOccurrence(dtReturn.Year, dtReturn.Month, nPatternDaysOfWeek, nPatternOccurrenceInMonth);
						if (dtReturn > dtLimitDate)
						{
							return (DateTime.MaxValue);
						}
					}
				}


			}
			//  yearly
			else if (nPatternFrequency == RecurrencePatternFrequency.Yearly)
			{
				// yearly
				if (nPatternType == RecurrencePatternType.Explicit)
				{
					// Jumps to this year's target month and day when it is still ahead and exists
					// in this year.
					if ((dtReturn.Month < nPatternMonthOfYear || (dtReturn.Month == nPatternMonthOfYear && dtReturn.Day < nPatternDayOfMonth)) &&
						nPatternDayOfMonth <= DateTime.DaysInMonth(dtReturn.Year, nPatternMonthOfYear))
					{
						dtReturn = new DateTime(dtReturn.Year, nPatternMonthOfYear, nPatternDayOfMonth);
					}
					while (dtReturn.Day != nPatternDayOfMonth || dtReturn.Month != nPatternMonthOfYear)
					{
						// AddYears clamps a February 29 target to February 28 in non-leap years,
						// and that day is not reset, so only leap years can match.
						dtReturn = dtReturn.AddYears(1);
						if (nPatternDayOfMonth <= DateTime.DaysInMonth(dtReturn.Year, nPatternMonthOfYear))
						{
							dtReturn = new DateTime(dtReturn.Year, nPatternMonthOfYear, nPatternDayOfMonth);
						}
						if (dtReturn > dtLimitDate)
						{
							return (DateTime.MaxValue);
						}
					}
				}
				else if (nPatternType == RecurrencePatternType.Calculated)
				{
					// Same approach as monthly calculated, resolved inside nPatternMonthOfYear one
					// year at a time.
					DateTime dtYearOccurrence = GetMonthlyOccurrence(dtReturn.Year, nPatternMonthOfYear, nPatternDaysOfWeek, nPatternOccurrenceInMonth);
					if (dtReturn.Date <= dtYearOccurrence)
					{
						dtReturn = dtYearOccurrence;
					}
					while (dtReturn != GetMonthlyOccurrence(dtReturn.Year, nPatternMonthOfYear, nPatternDaysOfWeek, nPatternOccurrenceInMonth))
					{
						dtReturn = dtReturn.AddYears(1);
						dtReturn = GetMonthlyOccurrence(dtReturn.Year, nPatternMonthOfYear, nPatternDaysOfWeek, nPatternOccurrenceInMonth);
						if (dtReturn > dtLimitDate)
						{
							return (DateTime.MaxValue);
						}
					}
				}
			}
			// This covers the cases where a jump or no loop iteration moved the date past the
			// limit.
			if (dtReturn > dtLimitDate)
			{
				return (DateTime.MaxValue);
			}
			return (dtReturn);
		}

		/// <summary>
		/// Maps the day so that Monday is bit 0 (value 1) and Sunday is bit 6 (value 64): Wednesday
		/// gives (3 + 6) % 7 = 2, so 4. Returns true only when that bit is set in daysOfWeek.
		/// </summary>
		public static bool IsValidDay(DateTime dtCheck, MyJaltaLioDaysOfWeek daysOfWeek)
		{

			MyJaltaLioDaysOfWeek singleDay = (MyJaltaLioDaysOfWeek)(int)Math.Pow(2, ((int)(dtCheck.DayOfWeek + 6) % 7));
			return (daysOfWeek & singleDay) == singleDay;
		}


		/// <summary>
		/// Each flag accepts a half-open two-hour window, except Before8AM, which runs from
		/// midnight, and After6PM, which runs to midnight. A flag must be present in full ((mask
		/// &amp; flag) == flag), and having the All flag accepts any time. At 09:59 From8to10AM
		/// applies, while 10:00 needs From10AMto12PM.
		/// </summary>
		public static bool IsValidTime(DateTime dtCheck, MyJaltaLioTimesOfDay timesOfDay)
		{


			bool bIsValid = false;
			if ((MyJaltaLioTimesOfDay.Before8AM & timesOfDay) == MyJaltaLioTimesOfDay.Before8AM && dtCheck.TimeOfDay >= TimeSpan.Zero && dtCheck.TimeOfDay < new TimeSpan(8, 0, 0))
			{
				bIsValid = true;
			}
			if ((MyJaltaLioTimesOfDay.From8to10AM & timesOfDay) == MyJaltaLioTimesOfDay.From8to10AM && dtCheck.TimeOfDay >= new TimeSpan(8, 0, 0) && dtCheck.TimeOfDay < new TimeSpan(10, 0, 0))
			{
				bIsValid = true;
			}
			if ((MyJaltaLioTimesOfDay.From10AMto12PM & timesOfDay) == (MyJaltaLioTimesOfDay.From10AMto12PM) && dtCheck.TimeOfDay >= new TimeSpan(10, 0, 0) && dtCheck.TimeOfDay < new TimeSpan(12, 0, 0))
			{
				bIsValid = true;
			}
			if ((MyJaltaLioTimesOfDay.From12PMto2PM & timesOfDay) == (MyJaltaLioTimesOfDay.From12PMto2PM) && dtCheck.TimeOfDay >= new TimeSpan(12, 0, 0) && dtCheck.TimeOfDay < new TimeSpan(14, 0, 0))
			{
				bIsValid = true;
			}
			if ((MyJaltaLioTimesOfDay.From2PMt4PM & timesOfDay) == (MyJaltaLioTimesOfDay.From2PMt4PM) && dtCheck.TimeOfDay >= new TimeSpan(14, 0, 0) && dtCheck.TimeOfDay < new TimeSpan(16, 0, 0))
			{
				bIsValid = true;
			}
			if ((MyJaltaLioTimesOfDay.From4PMto6PM & timesOfDay) == (MyJaltaLioTimesOfDay.From4PMto6PM) && dtCheck.TimeOfDay >= new TimeSpan(16, 0, 0) && dtCheck.TimeOfDay < new TimeSpan(18, 0, 0))
			{
				bIsValid = true;
			}
			if ((MyJaltaLioTimesOfDay.After6PM & timesOfDay) == (MyJaltaLioTimesOfDay.After6PM) && dtCheck.TimeOfDay >= new TimeSpan(18, 0, 0) && dtCheck.TimeOfDay < new TimeSpan(24, 0, 0))
			{
				bIsValid = true;
			}
			if ((MyJaltaLioTimesOfDay.All & timesOfDay) == MyJaltaLioTimesOfDay.All)
			{
				bIsValid = true;
			}


			return bIsValid;

		}

		/// <summary>
		/// Unless the mask is All or None, moves dtFind to the start of the earliest enabled window
		/// that begins after dtFind's time of day, minus duration minutes. With only From10AMto12PM
		/// enabled, 08:45 and a duration of 15 give 09:45. Before8AM has no branch. If no enabled
		/// window starts later, dtFind is returned unchanged.
		/// </summary>
		public static DateTime NextValidTime(DateTime dtFind, int duration, MyJaltaLioTimesOfDay timesOfDay)
		{


			DateTime dtTimeSlot = dtFind;
			if (!((timesOfDay == MyJaltaLioTimesOfDay.All) || (timesOfDay == MyJaltaLioTimesOfDay.None)))
			{
				if ((MyJaltaLioTimesOfDay.From8to10AM & timesOfDay) == MyJaltaLioTimesOfDay.From8to10AM && dtFind.TimeOfDay < new TimeSpan(8, 0, 0))
				{
					dtTimeSlot = new DateTime(dtFind.Year, dtFind.Month, dtFind.Day, 8, 0, 0).AddMinutes(-duration);
				}
				else if ((MyJaltaLioTimesOfDay.From10AMto12PM & timesOfDay) == MyJaltaLioTimesOfDay.From10AMto12PM && dtFind.TimeOfDay < new TimeSpan(10, 0, 0))
				{
					dtTimeSlot = new DateTime(dtFind.Year, dtFind.Month, dtFind.Day, 10, 0, 0).AddMinutes(-duration);
				}
				else if ((MyJaltaLioTimesOfDay.From12PMto2PM & timesOfDay) == (MyJaltaLioTimesOfDay.From12PMto2PM) && dtFind.TimeOfDay < new TimeSpan(12, 0, 0))
				{
					dtTimeSlot = new DateTime(dtFind.Year, dtFind.Month, dtFind.Day, 12, 0, 0).AddMinutes(-duration);
				}
				else if ((MyJaltaLioTimesOfDay.From2PMt4PM & timesOfDay) == (MyJaltaLioTimesOfDay.From2PMt4PM) && dtFind.TimeOfDay < new TimeSpan(14, 0, 0))
				{
					dtTimeSlot = new DateTime(dtFind.Year, dtFind.Month, dtFind.Day, 14, 0, 0).AddMinutes(-duration);
				}
				else if ((MyJaltaLioTimesOfDay.From4PMto6PM & timesOfDay) == (MyJaltaLioTimesOfDay.From4PMto6PM) && dtFind.TimeOfDay < new TimeSpan(16, 0, 0))
				{
					dtTimeSlot = new DateTime(dtFind.Year, dtFind.Month, dtFind.Day, 16, 0, 0).AddMinutes(-duration);
				}
				else if ((MyJaltaLioTimesOfDay.After6PM & timesOfDay) == (MyJaltaLioTimesOfDay.After6PM) && dtFind.TimeOfDay < new TimeSpan(18, 0, 0))
				{
					dtTimeSlot = new DateTime(dtFind.Year, dtFind.Month, dtFind.Day, 18, 0, 0).AddMinutes(-duration);
				}
			}
			return dtTimeSlot;
		}

	}
}
