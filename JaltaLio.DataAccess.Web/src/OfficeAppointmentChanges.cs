/*
 * Records and reads change rows for an office appointment, each insert tagging the appointment id
 * with the computer and user name. Insert posts to the bare controller route, while the occurrence
 * and series variants add a deleted flag and date on their own routes; all three return the
 * server's Int32 reply.
 */
using System;
using System.Data;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    public class OfficeAppointmentChanges: DataAccessObject, IOfficeAppointmentChanges
    {
        public DataSet GetByApptId(Int32 nApptId)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nApptId", nApptId }};
            // Returns the DataSet the route gives for one appointment id.
            return this.Client.GetDataSet("OfficeAppointmentChanges/GetByApptId", "GET", parameters);
        }

        public Int32 Insert(Int32 nApptId, String strComputerName, String strUserName)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nApptId", nApptId }, { "strComputerName", strComputerName }, { "strUserName", strUserName }};
            return this.Client.Execute<Int32>("OfficeAppointmentChanges", "POST", parameters);
        }

        public Int32 InsertOccurrenceDeleted(Int32 nApptId, String strComputerName, String strUserName, Boolean bOccurrenceDeleted, DateTime dtOccurrenceDeletedDate)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nApptId", nApptId }, { "strComputerName", strComputerName }, { "strUserName", strUserName }, { "bOccurrenceDeleted", bOccurrenceDeleted }, { "dtOccurrenceDeletedDate", dtOccurrenceDeletedDate }};
            // The flag and date travel as a pair; the date is sent as given even when
            // bOccurrenceDeleted is false.
            return this.Client.Execute<Int32>("OfficeAppointmentChanges/InsertOccurrenceDeleted", "POST", parameters);
        }

        public Int32 InsertSeriesDeleted(Int32 nApptId, String strComputerName, String strUserName, Boolean bSeriesDeleted, DateTime dtSeriesDeletedDate)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nApptId", nApptId }, { "strComputerName", strComputerName }, { "strUserName", strUserName }, { "bSeriesDeleted", bSeriesDeleted }, { "dtSeriesDeletedDate", dtSeriesDeletedDate }};
            // Mirrors InsertOccurrenceDeleted with series-level flag and date keys.
            return this.Client.Execute<Int32>("OfficeAppointmentChanges/InsertSeriesDeleted", "POST", parameters);
        }
    }
}
