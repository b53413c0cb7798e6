/*
 * Keeps the per-appointment date exceptions that adjust a recurring series, one row per date, with
 * an AdditionalDate flag telling excluded dates (false) from added dates (true).
 * OfficeAppointments.Update clears them with Delete and rewrites them with Insert, and
 * GetAllDataById reads them back through the listview query. Both readers return rows newest date
 * first; one yields two columns in a DataSet, the other all columns in a DataTable.
 */
namespace JaltaLio.DataAccess.Database
{
    using System;
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// OfficeApptExeptions Data Access Class
    /// </summary>
    public class OfficeApptExceptions : DataAccessObject, IOfficeApptExceptions
    {
        /// <summary>
        /// Insert method.  
        /// </summary>
        /// <param name="nOfficeApptId">Office Appt Id</param>
        /// <param name="bAdditionalDate">additional date</param>
        /// <param name="dtException">exception date</param>
        public int Insert(int nOfficeApptId, bool bAdditionalDate, DateTime dtException, bool bOccurrenceDeleted = false, string strComputerName = "", string strUserName = "")
        {
            // Only the date part is stored, so any time of day in dtException is dropped.
            string strSql = "INSERT INTO OfficeApptExceptions (OfficeApptId, AdditionalDate, ExceptionDate) VALUES (?officeapptid,?additionaldate,?dtexception)";
            Dictionary<string, object> dParams = new Dictionary<string, object>
            {
                { "?officeapptid", nOfficeApptId },
                { "?additionaldate", bAdditionalDate },
                { "?dtexception", dtException.Date }
            };
            int iResult = Client.Execute(strSql, dParams);

            // Each insert refreshes the parent appointment's sync stamp, so a batch of N dates
            // refreshes it N times.
            Client.AppointmentSync.UpdateLastModified(0, nOfficeApptId);

            // With bOccurrenceDeleted set, the change log also records that the occurrence on
            // dtException was deleted, using the given machine and user names.
            if (bOccurrenceDeleted)
            {
                Client.OfficeAppointmentChanges.InsertOccurrenceDeleted(nOfficeApptId, strComputerName, strUserName, true, dtException);
            }

            return iResult;
        }

        /// <summary>
        /// Delete method.  
        /// </summary>
        /// <param name="nOfficeApptId">Office Appt Id</param>
        public void Delete(int nOfficeApptId)
        {
            // Removes every excluded and added date of the appointment at once. Unlike Insert, it
            // leaves the sync stamp alone.
            string strSql = "DELETE FROM OfficeApptExceptions WHERE OfficeApptId=?officeapptid";
            Dictionary<string, object> dParams = new Dictionary<string, object> { { "?officeapptid", nOfficeApptId } };
            Client.Execute(strSql, dParams);
        }

        /// <summary>
        /// GetByOfficeApptId method for listview.
        /// </summary>
        /// <param name="nOfficeApptId">Office Appt Id</param>
        /// <param name="bAdditionalDate">Additional Date</param>
        /// <returns></returns>
        public DataSet GetByOfficeApptIdForListview(int nOfficeApptId, bool bAdditionalDate)
        {
            string strSql = "SELECT officeapptexceptionid, exceptiondate " +
                " FROM OfficeApptExceptions" +
                " WHERE OfficeApptId=?officeapptid AND AdditionalDate=?additionaldate ORDER BY ExceptionDate DESC";

            Dictionary<string, object> dParams = new Dictionary<string, object>
            {
                { "?officeapptid", nOfficeApptId },
                { "?additionaldate", bAdditionalDate }
            };

            return Client.GetDataSet(strSql, dParams);
        }

        /// <summary>
        /// GetByOfficeApptId method by additional date.
        /// </summary>
        /// <param name="nOfficeApptId">Office Appt Id</param>
        /// <param name="bAdditionalDate">Additional Date</param>
        /// <returns></returns>
        public DataTable GetByOfficeApptIdAdittionalDate(int nOfficeApptId, bool bAdditionalDate)
        {
            string strSql = "SELECT * FROM OfficeApptExceptions WHERE OfficeApptId=?officeapptid AND AdditionalDate=?additionaldate ORDER BY ExceptionDate DESC";

            Dictionary<string, object> dParams = new Dictionary<string, object>
            {
                { "?officeapptid", nOfficeApptId },
                { "?additionaldate", bAdditionalDate }
            };

            return Client.GetDataTable(strSql, dParams);
        }
    }
}
