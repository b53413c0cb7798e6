/*
 * Pushes two DataTables to the "Ramp" resource in one PUT.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;

namespace JaltaLio.DataAccess.Web
{
    public class Ramp : DataAccessObject, IRamp
    {
        #region IRamp Members

        public void SyncSettings(DataTable dataTableRefSources, DataTable dataTableProceduresOfInterests)
        {
            // Both tables are sent together under their own keys. Nothing is returned and no cache
            // is cleared.
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"dataTableRefSources", dataTableRefSources},
                {"dataTableProceduresOfInterests", dataTableProceduresOfInterests}
            };
            Client.Execute("Ramp", "PUT", data, WebExecuteType.NoFaultException);
        }
        #endregion
    }
}
