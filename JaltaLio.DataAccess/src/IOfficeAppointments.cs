/*
 * Declares office appointment storage. It covers insert and update with a recurrence pattern and a
 * list of resource ids, deleting one appointment or a series, and reads by id or by date range.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
    public interface IOfficeAppointments : IDataAccessObject
    {
        /// <summary>
        /// Recurrence is passed as separate range and pattern integers beside start, duration and
        /// end. Only Insert takes an external appointment id and a creating system name.
        /// </summary>
        int Insert(string strExternalApptId, DateTime dtAppt, int nApptDuration, string strReason, string strCreateSystem, string strComments, string strFacility, int nEventTypeId, bool bRecurring, DateTime dtStart, int nDuration, DateTime dtEnd, int nRangeMaxOccurrences, int nRangeLimit, int nPatternFrequency, int nPatternInterval, int nPatternDaysOfWeek, int nPatternDayOfMonth, int nPatternMonthOfYear, int nPatternOccurrenceOfDayInMonth, int nPatternType, List<int> lApptResourceIds, string strComputerName, string strUserName);
        /// <summary>
        /// Unlike Insert, Update also takes lists of exception dates and additional dates, so one
        /// call can set both beside the pattern.
        /// </summary>
        void Update(int nApptId, DateTime dtAppt, int nApptDuration, string strReason, string strComments, string strFacility, int nEventTypeId, bool bRecurring, DateTime dtStart, int nDuration, DateTime dtEnd, int nRangeMaxOccurrences, int nRangeLimit, int nPatternFrequency, int nPatternInterval, int nPatternDaysOfWeek, int nPatternDayOfMonth, int nPatternMonthOfYear, int nPatternOccurrenceOfDayInMonth, int nPatternType, List<int> lApptResourceIds, List<DateTime> lExceptionDates, List<DateTime> lAdditionalDates, string strComputerName, string strUserName);
        void Delete(int nApptId);
        /// <summary>
        /// Takes an end date for the series. The computer name and user name default to empty
        /// strings when omitted.
        /// </summary>
        void DeleteSeries(int nApptId, DateTime endDate, string strComputerName = "", string strUserName = "");
        System.Data.DataSet GetAllDataById(int nApptId);
        System.Data.DataSet GetByRange(DateTime dtStart, DateTime dtEnd);
    }
}
