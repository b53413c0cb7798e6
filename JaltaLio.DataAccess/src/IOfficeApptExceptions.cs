/*
 * Declares inserting a date for an office appointment, flagged as an additional date or not, and
 * reading dates back filtered by that flag. The deleted flag defaults to false and the names
 * default to empty strings.
 */
using System;

namespace JaltaLio.DataAccess
{
    public interface IOfficeApptExceptions : IDataAccessObject
    {
        int Insert(int nOfficeApptId, bool bAdditionalDate, DateTime dtException, bool bOccurrenceDeleted = false, string strComputerName = "", string strUserName = "");
        System.Data.DataTable GetByOfficeApptIdAdittionalDate(int nOfficeApptId, bool bAdditionalDate);
    }
}
