/*
 * Declares reading change history by appointment id and inserting change rows stamped with
 * computer name and user name. Two insert variants also carry an occurrence-deleted flag or a
 * series-deleted flag, each with its date.
 */
using System;

namespace JaltaLio.DataAccess
{
    public interface IOfficeAppointmentChanges : IDataAccessObject
    {
        System.Data.DataSet GetByApptId(int nApptId);
        int Insert(int nApptId, string strComputerName, string strUserName);
        int InsertOccurrenceDeleted(int nApptId, string strComputerName, string strUserName, bool bOccurrenceDeleted, DateTime dtOccurrenceDeletedDate);
        int InsertSeriesDeleted(int nApptId, string strComputerName, string strUserName, bool bSeriesDeleted, DateTime dtSeriesDeletedDate);
    }
}
