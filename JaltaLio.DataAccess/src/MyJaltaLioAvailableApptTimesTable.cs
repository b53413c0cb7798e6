/*
 * Defines the data shapes for looking up open appointment times. The request gives a date range, a
 * resource, a facility and an appointment type by id, day-of-week and time-of-day filters, a page,
 * a page size and a buffer in hours. The response holds one page of entries, an error flag with
 * its message, and a ResultsFinished flag. Each entry gives a slot's date and time, the facility,
 * resource and type by id and by name, a duration and a credit card flag.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess
{
    public class MyJaltaLioAvailableApptTimesRequest
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public int AppointmentResourceId { get; set; }
        public int ServiceFacilityId { get; set; }
        public int AppointmentTypeId { get; set; }
        public MyJaltaLioDaysOfWeek DaysOfWeek { get; set; }
        public MyJaltaLioTimesOfDay TimesOfDay { get; set; }
        public int Page { get; set; }
        public int PageSize { get; set; }
        public int BufferInHours { get; set; }
    }

    public class MyJaltaLioAvailableApptTimesResponse
    {
        public bool Error { get; set; }
        public string ErrorMessage { get; set; }
        public List<MyJaltaLioAppointmentTime> AppointmentTimes { get; set; } //just the results for 1 page.
        public bool ResultsFinished { get; set; }
    }

    public class MyJaltaLioAppointmentTime
    {
        public DateTime DateAndTime { get; set; }
        public int ServiceFacilityId { get; set; }
        public string ServiceFacilityName { get; set; }
        public int AppointmentResourceId { get; set; }
        public string AppointmentResourceName { get; set; }
        public int AppointmentTypeId { get; set; }
        public string AppointmentTypeName { get; set; }
        public int AppointmentDuration { get; set; }
        public bool CreditCard { get; set; }
    }
}
