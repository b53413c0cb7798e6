/*
 * Sends OfficeAppointments requests through the inherited Client, covering a create, an update,
 * two kinds of delete and two reads. Each method builds a parameter dictionary and passes it with
 * a route based on "OfficeAppointments", sometimes with a suffix. None of these methods touches
 * CacheClient, so reads here go through GetDataSet, not the cached GetDataSetByName path other
 * classes use. The recurrence values (range, pattern and date lists) are sent as given, with no
 * checks on this side.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web {
    /// <summary>
    /// Holds no state; each method is an independent request.
    /// </summary>
    public class OfficeAppointments : DataAccessObject, IOfficeAppointments {
        /// <summary>
        /// Takes the appointment details, recurrence settings, a resource id list and the names of
        /// the calling computer and user. Returns the int from the POST.
        /// </summary>
        public int Insert(string strExternalApptId, DateTime dtAppt, int nApptDuration,
                          string strReason, string strCreateSystem, string strComments, string strFacility,
                          int nEventTypeId, bool bRecurring, DateTime dtStart, int nDuration, DateTime dtEnd,
                          int nRangeMaxOccurrences, int nRangeLimit, int nPatternFrequency, int nPatternInterval,
                          int nPatternDaysOfWeek, int nPatternDayOfMonth, int nPatternMonthOfYear,
                          int nPatternOccurrenceOfDayInMonth, int nPatternType,
                          List<int> lApptResourceIds, string strComputerName, string strUserName) {
            // lApptResourceIds is stored as the List object itself, so a null list becomes a null
            // entry and an empty list is sent empty.
            var parameters = new Dictionary<string, object> { { "strExternalApptId", strExternalApptId },
                                                               { "dtAppt", dtAppt },
                                                               { "nApptDuration", nApptDuration },
                                                               { "strReason", strReason },
                                                               { "strCreateSystem", strCreateSystem },
                                                               { "strComments", strComments },
                                                               { "strFacility", strFacility },
                                                               { "nEventTypeId", nEventTypeId },
                                                               { "bRecurring", bRecurring },
                                                               { "dtStart", dtStart },
                                                               { "nDuration", nDuration },
                                                               { "dtEnd", dtEnd },
                                                               { "nRangeMaxOccurrences", nRangeMaxOccurrences },
                                                               { "nRangeLimit", nRangeLimit },
                                                               { "nPatternFrequency", nPatternFrequency },
                                                               { "nPatternInterval", nPatternInterval },
                                                               { "nPatternDaysOfWeek", nPatternDaysOfWeek },
                                                               { "nPatternDayOfMonth", nPatternDayOfMonth },
                                                               { "nPatternMonthOfYear", nPatternMonthOfYear },
                                                               { "nPatternOccurrenceOfDayInMonth", nPatternOccurrenceOfDayInMonth },
                                                               { "nPatternType", nPatternType },
                                                               { "lApptResourceIds", lApptResourceIds },
                                                               { "strComputerName", strComputerName },
                                                               { "strUserName", strUserName }
            };

            // Unlike Nurses or Occupation, no cache is cleared after this insert.
            return Client.Execute<int>($"{nameof(OfficeAppointments)}", HttpMethods.POST, parameters);
        }

        /// <summary>
        /// Identified by nApptId. Compared with Insert, it drops strExternalApptId and
        /// strCreateSystem and adds lExceptionDates and lAdditionalDates.
        /// </summary>
        public void Update(int nApptId, DateTime dtAppt, int nApptDuration,
                          string strReason, string strComments, string strFacility,
                          int nEventTypeId, bool bRecurring, DateTime dtStart, int nDuration, DateTime dtEnd,
                          int nRangeMaxOccurrences, int nRangeLimit, int nPatternFrequency, int nPatternInterval,
                          int nPatternDaysOfWeek, int nPatternDayOfMonth, int nPatternMonthOfYear,
                          int nPatternOccurrenceOfDayInMonth, int nPatternType, List<int> lApptResourceIds,
                          List<DateTime> lExceptionDates, List<DateTime> lAdditionalDates, string strComputerName, string strUserName) {
            // Keys mirror the parameter names. The two extra date lists are passed as
            // List<DateTime> objects under their own keys.
            var parameters = new Dictionary<string, object> { { "nApptId", nApptId },
                                                               { "dtAppt", dtAppt },
                                                               { "nApptDuration", nApptDuration },
                                                               { "strReason", strReason },
                                                               { "strComments", strComments },
                                                               { "strFacility", strFacility },
                                                               { "nEventTypeId", nEventTypeId },
                                                               { "bRecurring", bRecurring },
                                                               { "dtStart", dtStart },
                                                               { "nDuration", nDuration },
                                                               { "dtEnd", dtEnd },
                                                               { "nRangeMaxOccurrences", nRangeMaxOccurrences },
                                                               { "nRangeLimit", nRangeLimit },
                                                               { "nPatternFrequency", nPatternFrequency },
                                                               { "nPatternInterval", nPatternInterval },
                                                               { "nPatternDaysOfWeek", nPatternDaysOfWeek },
                                                               { "nPatternDayOfMonth", nPatternDayOfMonth },
                                                               { "nPatternMonthOfYear", nPatternMonthOfYear },
                                                               { "nPatternOccurrenceOfDayInMonth", nPatternOccurrenceOfDayInMonth },
                                                               { "nPatternType", nPatternType },
                                                               { "lApptResourceIds", lApptResourceIds },
                                                               { "lExceptionDates", lExceptionDates },
                                                               { "lAdditionalDates", lAdditionalDates },
                                                               { "strComputerName", strComputerName },
                                                               { "strUserName", strUserName }
            };

            // Goes to the plain "OfficeAppointments" route with PUT and discards any reply.
            Client.Execute($"{nameof(OfficeAppointments)}", HttpMethods.PUT, parameters);
        }

        /// <summary>
        /// Sends only nApptId with DELETE to the base route. DeleteSeries is the variant that also
        /// carries an end date and the caller's names.
        /// </summary>
        public void Delete(int nApptId) {
            // The trailing comma leaves a single entry in the dictionary.
            var parameters = new Dictionary<string, object> { { "nApptId", nApptId },
            };

            Client.Execute($"{nameof(OfficeAppointments)}", HttpMethods.DELETE, parameters);
        }

        /// <summary>
        /// The computer and user names default to empty strings, so callers that omit them still
        /// send both keys.
        /// </summary>
        public void DeleteSeries(int nApptId, DateTime endDate, string strComputerName = "", string strUserName = "") {
            var parameters = new Dictionary<string, object> { { "nApptId", nApptId },
                                                               { "endDate", endDate },
                                                               { "strComputerName", strComputerName},
                                                               { "strUserName", strUserName }
            };

            // Uses the "OfficeAppointments/DeleteSeries" sub-route, which separates it from Delete
            // because both use HTTP DELETE.
            Client.Execute($"{nameof(OfficeAppointments)}/DeleteSeries", HttpMethods.DELETE, parameters);
        }

        /// <summary>
        /// Fetches the data for one appointment id as a DataSet.
        /// </summary>
        public DataSet GetAllDataById(int nApptId) {
            var parameters = new Dictionary<string, object> { { "nApptId", nApptId },
            };

            // GET on the same base route that Insert, Update and Delete use; only the HTTP method
            // tells this read apart from them.
            return Client.GetDataSet($"{nameof(OfficeAppointments)}", HttpMethods.GET, parameters);
        }

        /// <summary>
        /// Both bounds are passed as DateTime values. Nothing here checks that dtStart is not after
        /// dtEnd.
        /// </summary>
        public DataSet GetByRange(DateTime dtStart, DateTime dtEnd) {
            var parameters = new Dictionary<string, object> { { "dtStart", dtStart },
                                                               { "dtEnd", dtEnd },
            };

            // Sends the range to the "OfficeAppointments/GetByRange" sub-route and returns the
            // DataSet as received.
            return Client.GetDataSet($"{nameof(OfficeAppointments)}/GetByRange", HttpMethods.GET, parameters);
        }
    }
}
