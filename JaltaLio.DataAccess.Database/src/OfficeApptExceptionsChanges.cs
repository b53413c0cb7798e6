/*
 * Copies every OfficeApptExceptions row of one appointment into OfficeApptExceptionsChanges,
 * stamped with a given change id, so the exception dates are kept alongside a change record.
 */
using MySql.Data.MySqlClient;
using JaltaLio.Tracing;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    public class OfficeApptExceptionsChanges : DataAccessObject, IOfficeApptExceptionsChanges
    {
        public void Insert(int nApptChangeId, int nOfficeApptId)
        {
            // Copies additionaldate and exceptiondate as they are now; if no rows match, nothing
            // is inserted.
            string strQuery = @"INSERT INTO OfficeApptExceptionsChanges (apptchangeid, officeapptid, additionaldate, exceptiondate)
                            SELECT ?apptchangeid, officeapptid, additionaldate, exceptiondate
                            FROM OfficeApptExceptions
                            WHERE OfficeApptId = ?officeapptid;";
            var m_idParam = new Dictionary<string, object>
            {
                {"?apptchangeid", nApptChangeId},
                {"?officeapptid", nOfficeApptId }
            };
            Client.Execute(strQuery, m_idParam);
        }
    }
}
