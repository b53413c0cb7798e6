/*
 * Posts one pairing of an appointment change id with an office appointment id to the bare
 * controller route, returning nothing.
 */
using System;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Web
{
    public class OfficeApptExceptionsChanges: DataAccessObject, IOfficeApptExceptionsChanges
    {
        public void Insert(Int32 nApptChangeId, Int32 nOfficeApptId)
        {
            Dictionary<String, Object> parameters = new Dictionary<String, Object>() { { "nApptChangeId", nApptChangeId }, { "nOfficeApptId", nOfficeApptId }};
            this.Client.Execute("OfficeApptExceptionsChanges", "POST", parameters);
        }
    }
}
