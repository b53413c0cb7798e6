/*
 * Decides whether an office appointment, one-off or recurring, falls on a given calendar day, and
 * whether it is booked to a given resource. Callers fill the public fields, using the set* methods
 * to turn stored integer codes into the recurrence enums, and then call hasScheduleAppointment
 * once per day. On its first recurring call, that method copies the occurrence start and duration
 * into the appointment fields and may push the range end out. It then checks the explicit added
 * and removed dates, and dispatches on PatternFrequency to a daily, weekly, monthly or yearly
 * test. The last day asked and its answer are cached, and hasResource loads the event-type colours
 * through the DataAccessClient once before it scans the resource list.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class OfficeAppointment
    {
        /// <summary>
        /// Plain appointment data. On the first recurring hasScheduleAppointment call,
        /// _dtApptStartTime and _nApptDuration are overwritten from the occurrence fields, so after
        /// that they describe the series.
        /// </summary>
        public int _nOfficeAppointmentId;
        public DateTime _dtApptStartTime;
        public int _nApptDuration;
        public string _strReason;
        public string _strComments;
        public string _strFacility;
        public int _nEventTypeId;
        public string _strEventType;
        public string _strCategory;
        public bool _bRecurring;
        public int _nDeletedUserId;
        public int _nServiceFacilityId;
        public string _strLocationCode;

        /// <summary>
        /// Recurrence definition. _dtRangeStartDate anchors every pattern walk, because interval
        /// counting and occurrence counting both start from it. _dtRangeStartDate and
        /// _dtRangeEndDate together bound the days that can match at all.
        /// </summary>
        public DateTime _dtOccurrenceStartTime;
        public int _nOccurrenceDuration;
        public DateTime _dtOccurrenceEndTime;
        public DateTime _dtRangeStartDate;
        public DateTime _dtRangeEndDate;
        /// <summary>
        /// Read only when RangeLimit is LimitByNumberOfOccurrences; each of the four frequency
        /// tests has its own way of counting against it.
        /// </summary>
        public int _nRangeMaxOccurrences;
        public RecurrenceRangeLimit RangeLimit;
        public RecurrencePatternFrequency PatternFrequency;
        /// <summary>
        /// A value of 0 is treated as 1 by the daily, weekly and monthly tests, which write the 1
        /// back into this field. The yearly test ignores the interval.
        /// </summary>
        public int _nPatternInterval;
        public RecurrencePatternDaysOfWeek PatternDaysOfWeek;
        /// <summary>
        /// Matched against DateTime.Day by the explicit monthly and yearly patterns.
        /// _nPatternMonthOfYear is 1-based like DateTime.Month and is read only by the yearly test.
        /// </summary>
        public int _nPatternDayOfMonth;
        public int _nPatternMonthOfYear;
        public RecurrencePatternOccurrenceOfDayInMonth PatternOccurrenceOfDayInMonth;
        public RecurrencePatternType PatternType;
        /// <summary>
        /// Hold boxed DateTime values, and only their Date part is compared. If a day is in both
        /// lists, the added date wins because it is checked first. An element that is not a
        /// DateTime throws InvalidCastException in the lookups.
        /// </summary>
        public ArrayList _arrayRemoveDates = new ArrayList();
        public ArrayList _arrayAdditionalDates = new ArrayList();
        /// <summary>
        /// Resource ids matched by hasResource. Duplicates do no harm because the scan stops at the
        /// first hit.
        /// </summary>
        public List<int> _arrayResources = new List<int>();
        /// <summary>
        /// Start empty and are filled from the event-type row by the first hasResource call.
        /// </summary>
        public string _strBackgroundColor = "";
        public string _strTextColor = "";

        /// <summary>
        /// One-entry cache for hasScheduleAppointment: the last day asked and the answer given for
        /// it. It starts at a fixed early day so that ordinary queries miss it.
        /// </summary>
        private DateTime _dtLast = new DateTime(1900, 1, 1);
        private bool _bLastResult;
        /// <summary>
        /// _bLoadedExceptions guards the one-time recurring setup in hasScheduleAppointment, and
        /// _bResourcesLoaded guards the one-time colour lookup in hasResource. Nothing here resets
        /// either flag, so changing recurrence fields after the first query keeps both the earlier
        /// setup and the cached answer.
        /// </summary>
        private bool _bLoadedExceptions;
        private bool _bResourcesLoaded;

        /// <summary>
        /// Used only by hasResource, to read the event-type row.
        /// </summary>
        private DataAccessClient _dataAccessClient;

        public OfficeAppointment(DataAccessClient dataAccessClient)
        {
            _dataAccessClient = dataAccessClient;
        }

        /// <summary>
        /// Codes 0 and 1 map to Calculated and Explicit. Any other code leaves PatternType
        /// unchanged.
        /// </summary>
        public void setPatternType(int nPatternType)
        {
            switch (nPatternType)
            {
                case 0: { PatternType = RecurrencePatternType.Calculated; break; }
                case 1: { PatternType = RecurrencePatternType.Explicit; break; }
            }
        }
        /// <summary>
        /// Codes 0, 1 and 2 map to NoLimit, LimitByNumberOfOccurrences and LimitByDate. Any other
        /// code leaves RangeLimit as it was.
        /// </summary>
        public void setRangeLimit(int nRangeLimit)
        {
            switch (nRangeLimit)
            {
                case 0: { RangeLimit = RecurrenceRangeLimit.NoLimit; break; }
                case 1: { RangeLimit = RecurrenceRangeLimit.LimitByNumberOfOccurrences; break; }
                case 2: { RangeLimit = RecurrenceRangeLimit.LimitByDate; break; }
            }
        }
        /// <summary>
        /// Codes 0 to 3 map to Daily, Weekly, Monthly and Yearly. Unknown codes keep the current
        /// value.
        /// </summary>
        public void setPatternFrequency(int nPatternFrequency)
        {
            switch (nPatternFrequency)
            {
                case 0: { PatternFrequency = RecurrencePatternFrequency.Daily; break; }
                case 1: { PatternFrequency = RecurrencePatternFrequency.Weekly; break; }
                case 2: { PatternFrequency = RecurrencePatternFrequency.Monthly; break; }
                case 3: { PatternFrequency = RecurrencePatternFrequency.Yearly; break; }
            }
        }
        //1:'First Occurrence. 2:'Second Occurrence. 3:'Third Occurrence. 4:'Fourth Occurrence. 5:'Last Occurrence.
        public void setPatternOccurrenceOfDayInMonth(int nPatternOccurrenceOfDayInMonth)
        {
            // Codes 0 to 4 map to First through Last. Other codes leave the current value
            // unchanged.
            switch (nPatternOccurrenceOfDayInMonth)
            {
                case 0: { PatternOccurrenceOfDayInMonth = RecurrencePatternOccurrenceOfDayInMonth.First; break; }
                case 1: { PatternOccurrenceOfDayInMonth = RecurrencePatternOccurrenceOfDayInMonth.Second; break; }
                case 2: { PatternOccurrenceOfDayInMonth = RecurrencePatternOccurrenceOfDayInMonth.Third; break; }
                case 3: { PatternOccurrenceOfDayInMonth = RecurrencePatternOccurrenceOfDayInMonth.Fourth; break; }
                case 4: { PatternOccurrenceOfDayInMonth = RecurrencePatternOccurrenceOfDayInMonth.Last; break; }
            }
        }
        /// <summary>
        /// Builds the day flags from a bit mask. Bit 1 adds all seven days, bit 2 the weekdays and
        /// bit 4 the weekend days, and bits 8 through 512 add one day each, Monday to Sunday. Bits
        /// are ORed together, so 2|4 also sets all seven day flags. For example, 8|32 = 40 gives
        /// Monday and Wednesday. The result replaces the old value, and a mask of 0 gives an empty
        /// set.
        /// </summary>
        public void setPatternDaysOfWeek(int nPatternDaysOfWeek)
        {
            RecurrencePatternDaysOfWeek nconverted = 0;
            if ((nPatternDaysOfWeek & 1) == 1)
                nconverted |= RecurrencePatternDaysOfWeek.Monday | RecurrencePatternDaysOfWeek.Tuesday | RecurrencePatternDaysOfWeek.Wednesday | RecurrencePatternDaysOfWeek.Thursday | RecurrencePatternDaysOfWeek.Friday | RecurrencePatternDaysOfWeek.Saturday | RecurrencePatternDaysOfWeek.Sunday;
            if ((nPatternDaysOfWeek & 2) == 2)
                nconverted |= RecurrencePatternDaysOfWeek.Monday | RecurrencePatternDaysOfWeek.Tuesday | RecurrencePatternDaysOfWeek.Wednesday | RecurrencePatternDaysOfWeek.Thursday | RecurrencePatternDaysOfWeek.Friday;
            if ((nPatternDaysOfWeek & 4) == 4)
                nconverted |= RecurrencePatternDaysOfWeek.Sunday | RecurrencePatternDaysOfWeek.Saturday;
            if ((nPatternDaysOfWeek & 8) == 8)
                nconverted |= RecurrencePatternDaysOfWeek.Monday;
            if ((nPatternDaysOfWeek & 16) == 16)
                nconverted |= RecurrencePatternDaysOfWeek.Tuesday;
            if ((nPatternDaysOfWeek & 32) == 32)
                nconverted |= RecurrencePatternDaysOfWeek.Wednesday;
            if ((nPatternDaysOfWeek & 64) == 64)
                nconverted |= RecurrencePatternDaysOfWeek.Thursday;
            if ((nPatternDaysOfWeek & 128) == 128)
                nconverted |= RecurrencePatternDaysOfWeek.Friday;
            if ((nPatternDaysOfWeek & 256) == 256)
                nconverted |= RecurrencePatternDaysOfWeek.Saturday;
            if ((nPatternDaysOfWeek & 512) == 512)
                nconverted |= RecurrencePatternDaysOfWeek.Sunday;
            PatternDaysOfWeek = nconverted;
        }

        /// <summary>
        /// Time of day is ignored throughout, because only Date parts are compared.
        /// </summary>
        public bool hasScheduleAppointment(DateTime dtCompare)
        {
            // A non-recurring appointment matches only the day of _dtApptStartTime, with no range
            // check, no exception lists and no cache.
            if (!_bRecurring)
            {
                if (dtCompare.Date == _dtApptStartTime.Date)
                    return true;
                return false;
            }

            // Runs once per instance. After it runs, the start and duration fields hold the
            // occurrence values. For by-count ranges, the occurrence counters in the frequency
            // tests do the limiting.
            if (!_bLoadedExceptions)
            {
                _dtApptStartTime = this._dtOccurrenceStartTime;
                _nApptDuration = this._nOccurrenceDuration;

                if (this.RangeLimit == RecurrenceRangeLimit.NoLimit)
                {
                    this._dtRangeEndDate = this._dtRangeEndDate.AddYears(100); //an arbitrary number, like 100 years from now
                }
                else if (this.RangeLimit == RecurrenceRangeLimit.LimitByNumberOfOccurrences)
                {
                    this._dtRangeEndDate = this._dtRangeEndDate.AddYears(100); //_nRangeMaxOccurrences limits the occurrences, so push the end date 100 years ahead to make it work
                }
                this._bLoadedExceptions = true;
            }


            // Days outside the range return false without touching the cache. Added dates outside
            // the range are not honoured, because that lookup sits inside this check.
            bool bResult = false;
            if ((dtCompare.Date >= this._dtRangeStartDate.Date) && (dtCompare.Date <= this._dtRangeEndDate.Date))
            {
                // The cache compares days only, so two queries for different times on the same day
                // share one answer.
                if (dtCompare.Date == _dtLast.Date)
                    return _bLastResult;

                // Explicit additions and removals override the pattern, and their results are
                // cached just like computed answers.
                if (this.hasAdditionalDate(dtCompare))
                {
                    _dtLast = dtCompare;
                    _bLastResult = true;
                    return true;
                }

                if (this.hasRemovedDate(dtCompare))
                {
                    _dtLast = dtCompare;
                    _bLastResult = false;
                    return false;
                }

                // A PatternFrequency outside these four cases leaves bResult false.
                switch (this.PatternFrequency)
                {
                    case RecurrencePatternFrequency.Daily:
                        {
                            bResult = hasDailyScheduleAppointment(dtCompare);
                            break;
                        }
                    case RecurrencePatternFrequency.Weekly:
                        {
                            bResult = hasWeeklyScheduleAppointment(dtCompare);
                            break;
                        }
                    case RecurrencePatternFrequency.Monthly:
                        {
                            bResult = hasMonthlyScheduleAppointment(dtCompare);
                            break;
                        }
                    case RecurrencePatternFrequency.Yearly:
                        {
                            bResult = hasYearlyScheduleAppointment(dtCompare);
                            break;
                        }
                }

                // Only in-range answers reach the cache.
                _dtLast = dtCompare;
                _bLastResult = bResult;
            }
            return bResult;
        }

        /// <summary>
        /// Handles only the two day sets All and AllWeekdays, compared by equality. Any other
        /// PatternDaysOfWeek value returns false.
        /// </summary>
        private bool hasDailyScheduleAppointment(DateTime dtCompare)
        {
            if (_nPatternInterval == 0)
                _nPatternInterval = 1;

            if (this.PatternDaysOfWeek == RecurrencePatternDaysOfWeek.All)
            {
                if (this.RangeLimit == RecurrenceRangeLimit.LimitByNumberOfOccurrences)
                {
                    // Gives a 1-based occurrence number from the range start. For example, with the start
                    // on the 1st, an interval of 2 and a limit of 3, the 7th gives 6/2+1 = 4,
                    // which is over 3, so it cannot match.
                    int nCompare = (dtCompare - _dtRangeStartDate.Date).Days;
                    nCompare = nCompare / _nPatternInterval + 1;
                    if (nCompare > _nRangeMaxOccurrences)
                        return false;
                }

                // Midnight of the range start, so the difference below counts whole calendar days.
                // With the start on the 1st and an interval of 3, the 4th gives 3 % 3 = 0 and
                // matches, while the 5th gives 1 and does not.
                DateTime dtStartDailyOffset = new DateTime(_dtRangeStartDate.Year, _dtRangeStartDate.Month, _dtRangeStartDate.Day);

                double dIntervalCheck = (dtCompare - dtStartDailyOffset).Days % _nPatternInterval;
                if (dIntervalCheck == 0)
                    return true;

                return false;
            }
            if (this.PatternDaysOfWeek == RecurrencePatternDaysOfWeek.AllWeekdays)
            {
                // For by-count ranges, walks from the range start to the day before dtCompare,
                // counting weekdays. Once the count reaches the limit, the occurrences are used
                // up. With a limit of 5 and a Monday start, the Friday still matches as the fifth.
                // Checking the next Monday, the walk reaches 5 on Friday and returns false.
                if (this.RangeLimit == RecurrenceRangeLimit.LimitByNumberOfOccurrences)
                {
                    DateTime dtTemp = _dtRangeStartDate.Date;
                    int nTemp = 0;
                    while (dtTemp < dtCompare.Date)
                    {
                        if ((dtTemp.DayOfWeek == DayOfWeek.Monday) ||
                            (dtTemp.DayOfWeek == DayOfWeek.Tuesday) ||
                            (dtTemp.DayOfWeek == DayOfWeek.Wednesday) ||
                            (dtTemp.DayOfWeek == DayOfWeek.Thursday) ||
                            (dtTemp.DayOfWeek == DayOfWeek.Friday))
                            nTemp++;

                        if (nTemp >= _nRangeMaxOccurrences)
                            return false;

                        dtTemp = dtTemp.AddDays(1);
                    }
                }

                if ((dtCompare.DayOfWeek == DayOfWeek.Monday) ||
                    (dtCompare.DayOfWeek == DayOfWeek.Tuesday) ||
                    (dtCompare.DayOfWeek == DayOfWeek.Wednesday) ||
                    (dtCompare.DayOfWeek == DayOfWeek.Thursday) ||
                    (dtCompare.DayOfWeek == DayOfWeek.Friday))
                    return true;
                else
                    return false;
            }

            return false;
        }

        /// <summary>
        /// Tests the composite sets All, AllWeekdays and AllWeekendDays as whole groups first, then
        /// falls back to the single flag for the day. The weekly test and the calculated monthly
        /// date both use it.
        /// </summary>
        private bool ifInPatternDaysOfWeek(DayOfWeek dayOfWeek)
        {
            if ((this.PatternDaysOfWeek & RecurrencePatternDaysOfWeek.All) == RecurrencePatternDaysOfWeek.All) return true;

            if ((this.PatternDaysOfWeek & RecurrencePatternDaysOfWeek.AllWeekdays) == RecurrencePatternDaysOfWeek.AllWeekdays)
                if (dayOfWeek == DayOfWeek.Monday ||
                    dayOfWeek == DayOfWeek.Tuesday ||
                    dayOfWeek == DayOfWeek.Wednesday ||
                    dayOfWeek == DayOfWeek.Thursday ||
                    dayOfWeek == DayOfWeek.Friday)
                    return true;


            if ((this.PatternDaysOfWeek & RecurrencePatternDaysOfWeek.AllWeekendDays) == RecurrencePatternDaysOfWeek.AllWeekendDays)
                if (dayOfWeek == DayOfWeek.Sunday || dayOfWeek == DayOfWeek.Saturday)
                    return true;


            switch (dayOfWeek)
            {
                case DayOfWeek.Sunday:
                    return (this.PatternDaysOfWeek & RecurrencePatternDaysOfWeek.Sunday) == RecurrencePatternDaysOfWeek.Sunday;
                case DayOfWeek.Monday:
                    return (this.PatternDaysOfWeek & RecurrencePatternDaysOfWeek.Monday) == RecurrencePatternDaysOfWeek.Monday;
                case DayOfWeek.Tuesday:
                    return (this.PatternDaysOfWeek & RecurrencePatternDaysOfWeek.Tuesday) == RecurrencePatternDaysOfWeek.Tuesday;
                case DayOfWeek.Wednesday:
                    return (this.PatternDaysOfWeek & RecurrencePatternDaysOfWeek.Wednesday) == RecurrencePatternDaysOfWeek.Wednesday;
                case DayOfWeek.Thursday:
                    return (this.PatternDaysOfWeek & RecurrencePatternDaysOfWeek.Thursday) == RecurrencePatternDaysOfWeek.Thursday;
                case DayOfWeek.Friday:
                    return (this.PatternDaysOfWeek & RecurrencePatternDaysOfWeek.Friday) == RecurrencePatternDaysOfWeek.Friday;
                case DayOfWeek.Saturday:
                    return (this.PatternDaysOfWeek & RecurrencePatternDaysOfWeek.Saturday) == RecurrencePatternDaysOfWeek.Saturday;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Walks day by day from the range start to dtCompare, so each uncached call costs one step
        /// per elapsed day. Weeks begin on Sunday. Each Sunday after the start advances a week
        /// counter that wraps at _nPatternInterval, and only weeks where the counter is 0 are
        /// active. With an interval of 2 and a Wednesday start, that first week is active, the next
        /// Sunday sets the counter to 1 and skips that week, and the Sunday after wraps it back to
        /// 0.
        /// </summary>
        private bool hasWeeklyScheduleAppointment(DateTime dtCompare)
        {
            if (_nPatternInterval == 0)
                _nPatternInterval = 1;

            DateTime dtCount = _dtRangeStartDate.Date;
            int nCount = 0, nInterval = 0;
            while (dtCount <= dtCompare.Date)
            {
                if (dtCount.DayOfWeek == DayOfWeek.Sunday && dtCount.Date != _dtRangeStartDate.Date)
                {
                    nInterval++;
                    if (nInterval == _nPatternInterval) nInterval = 0;
                }

                if (nInterval == 0)
                {
                    // Checked before the day test, so once the active pattern days have used up
                    // the limit, no later active day can match, dtCompare included.
                    if (this.RangeLimit == RecurrenceRangeLimit.LimitByNumberOfOccurrences)
                        if (nCount >= this._nRangeMaxOccurrences)
                            return false;

                    if (this.ifInPatternDaysOfWeek(dtCount.DayOfWeek))
                    {
                        nCount++;

                        if (dtCount.Date == dtCompare.Date)
                            return true;
                    }
                }

                dtCount = dtCount.AddDays(1);
            }
            return false;
        }

        /// <summary>
        /// Returns the Nth day of dtCompare's month that falls in PatternDaysOfWeek, where N comes
        /// from PatternOccurrenceOfDayInMonth. Last has no early break, so the loop runs to the end
        /// of the month and keeps the final match. If the month has fewer matches than N, the last
        /// match found is returned, and with no match at all the 1st of the month is returned.
        /// Example: for Second Tuesday in a month starting on a Thursday, the Tuesdays are the 6th
        /// and the 13th, so the result is the 13th.
        /// </summary>
        DateTime getCalculatedMonthlyDate(DateTime dtCompare)
        {
            int nCount = 0;
            DateTime dt = new DateTime(dtCompare.Year, dtCompare.Month, 1);
            DateTime dtCalculatedDate = new DateTime(dtCompare.Year, dtCompare.Month, 1);
            while (dt.Month == dtCompare.Month)
            {
                if (ifInPatternDaysOfWeek(dt.DayOfWeek))
                {
                    dtCalculatedDate = dt;
                    nCount++;
                    if (
                            (this.PatternOccurrenceOfDayInMonth == RecurrencePatternOccurrenceOfDayInMonth.First && nCount == 1) ||
                            (this.PatternOccurrenceOfDayInMonth == RecurrencePatternOccurrenceOfDayInMonth.Second && nCount == 2) ||
                            (this.PatternOccurrenceOfDayInMonth == RecurrencePatternOccurrenceOfDayInMonth.Third && nCount == 3) ||
                            (this.PatternOccurrenceOfDayInMonth == RecurrencePatternOccurrenceOfDayInMonth.Fourth && nCount == 4)
                       )
                    {
                        break;
                    }
                }
                dt = dt.AddDays(1);
            }
            return dtCalculatedDate;
        }

        private bool hasMonthlyScheduleAppointment(DateTime dtCompare)
        {
            // Explicit means day _nPatternDayOfMonth of every _nPatternInterval-th month. A month
            // is counted on each 1st after the start, and the count wraps at the interval. With a
            // January start, an interval of 3 and day 15, January, April and July are active. A
            // day number larger than a month's length never matches in that month, but the month
            // still counts toward the interval.
            if (this.PatternType == RecurrencePatternType.Explicit) //Day X
            {
                if (_nPatternInterval == 0)
                    _nPatternInterval = 1;

                DateTime dtCount = _dtRangeStartDate.Date;
                int nCount = 0, nInterval = 0;

                // Cheap rejection, so the day walk runs only for days that carry the right day
                // number.
                if (dtCompare.Day != _nPatternDayOfMonth) return false;

                while (dtCount <= dtCompare.Date)
                {
                    if (dtCount.Day == 1 && dtCount.Date != _dtRangeStartDate.Date)
                    {
                        nInterval++;
                        if (nInterval == _nPatternInterval) nInterval = 0;
                    }

                    if (nInterval == 0)
                    {
                        if (this.RangeLimit == RecurrenceRangeLimit.LimitByNumberOfOccurrences)
                            if (nCount >= this._nRangeMaxOccurrences)
                                return false;

                        if (dtCount.Day == _nPatternDayOfMonth)
                        {
                            nCount++;

                            if (dtCount.Date == dtCompare.Date)
                                return true;
                        }
                    }
                    dtCount = dtCount.AddDays(1);
                }
            }
            else if (this.PatternType == RecurrencePatternType.Calculated) //The X day of Y month
            {
                // Calculated means the day chosen by getCalculatedMonthlyDate, in every
                // _nPatternInterval-th month. A day matches when its Day equals the target
                // computed for its own month.
                if (_nPatternInterval == 0)
                    _nPatternInterval = 1;

                // Seeds the target for the starting month, so the first active month needs no
                // recomputation.
                DateTime dtCalculatedDate = getCalculatedMonthlyDate(_dtRangeStartDate.Date);

                DateTime dtCount = _dtRangeStartDate.Date;
                int nCount = 0, nInterval = 0;

                while (dtCount <= dtCompare.Date)
                {
                    if (dtCount.Day == 1 && dtCount.Date != _dtRangeStartDate.Date)
                    {
                        nInterval++;
                        if (nInterval == _nPatternInterval) nInterval = 0;
                    }

                    if (nInterval == 0)
                    {
                        // The target is recomputed only when the walk enters a new active month.
                        // Skipped months never have their target computed.
                        if (dtCalculatedDate.Month != dtCount.Month || dtCalculatedDate.Year != dtCount.Year)
                            dtCalculatedDate = getCalculatedMonthlyDate(dtCount);

                        if (this.RangeLimit == RecurrenceRangeLimit.LimitByNumberOfOccurrences)
                            if (nCount >= this._nRangeMaxOccurrences)
                                return false;

                        if (dtCount.Day == dtCalculatedDate.Day)
                        {
                            nCount++;

                            if (dtCount.Date == dtCompare.Date)
                                return true;
                        }
                    }

                    dtCount = dtCount.AddDays(1);
                }

            }

            return false;
        }

        private bool hasYearlyScheduleAppointment(DateTime dtCompare)
        {
            // No interval and no walk. For by-count ranges, the elapsed years are taken as whole
            // 365-day blocks since the range start. For example, 800 days gives 2, which rejects
            // any day when the limit is 2.
            TimeSpan tsTemp = dtCompare - _dtRangeStartDate;
            if (this.RangeLimit == RecurrenceRangeLimit.LimitByNumberOfOccurrences)
                if ((int)(tsTemp.TotalDays / 365) >= _nRangeMaxOccurrences)
                    return false;

            // The month must equal _nPatternMonthOfYear. The day is then either the fixed day
            // number or the calculated Nth matching weekday of that month.
            if (dtCompare.Month == _nPatternMonthOfYear)
            {
                if (this.PatternType == RecurrencePatternType.Explicit) //Pattern_Day_Of_Week
                {
                    if (dtCompare.Day == this._nPatternDayOfMonth) //it is in recurring date
                    {
                        return true;
                    }
                }
                else if (this.PatternType == RecurrencePatternType.Calculated)
                {
                    DateTime dtCalculatedDate = getCalculatedMonthlyDate(dtCompare);
                    if (dtCompare.Day == dtCalculatedDate.Day)
                    {
                        return true;
                    }

                }

            }
            return false;
        }

        /// <summary>
        /// Linear scan comparing calendar days only. It runs before the pattern test on every
        /// uncached in-range query.
        /// </summary>
        public bool hasAdditionalDate(DateTime dtCheck)
        {
            for (int nCount = 0; nCount < _arrayAdditionalDates.Count; nCount++)
            {
                if (((DateTime)_arrayAdditionalDates[nCount]).Date == dtCheck.Date) return true;
            }
            return false;
        }
        public bool hasRemovedDate(DateTime dtCheck)
        {
            for (int nCount = 0; nCount < _arrayRemoveDates.Count; nCount++)
            {
                if (((DateTime)_arrayRemoveDates[nCount]).Date == dtCheck.Date) return true;
            }
            return false;
        }
        /// <summary>
        /// The first call loads the event type's background and text colours when _nEventTypeId is
        /// positive, whether or not the id is then found. Later calls only scan the list. A missing
        /// event-type row leaves both colours empty and is not tried again.
        /// </summary>
        public bool hasResource(int nApptResourceId)
        {
            if (!_bResourcesLoaded)
            {
				if (_nEventTypeId > 0) {
					DataRow eventType = _dataAccessClient.EventType.GetById(_nEventTypeId);
					if (eventType != null)
					{
						_strBackgroundColor = Convert.ToString(eventType["backgroundcolor"]);
						_strTextColor = Convert.ToString(eventType["textcolor"]);
					}
				}

                _bResourcesLoaded = true;
            }

            for (int nCount = 0; nCount < _arrayResources.Count; nCount++)
            {
                if (nApptResourceId == _arrayResources[nCount])
                {
                    return true;
                }
            }

            return false;
        }
    }
}
