/*
 * Declares the session contract: date-range and name lookups that return ADO.NET DataSet or
 * DataTable results, an Insert returning an int, and updates addressed by integer id.
 */
using System;
using System.Data;

namespace JaltaLio.Tracing
{
    public interface ISessions : ITracingObject
    { 
        DataSet GetByRangeDate(DateTime dtStartDate, DateTime dtEndDate, string strMachineName, string strApplicationName, string strUserName, bool bDateRange, bool bShowWithSessionName = false);

        DataTable GetUsersNames();
        DataTable GetMachineNames();
        DataSet GetNames();
        string GetNameById(int nId);

        int Insert();

        void Update(int nId, string strName);

        void UpdateAsCompleted(int nId);
    }
}
