/*
 * Fetches data from "Booker/..." routes through the shared Client. GetClientId returns a string.
 * The other three methods return a DataTable from GetDataTable, and two of them are scoped by a
 * location id.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;

namespace JaltaLio.DataAccess.Web
{
    public class Booker : DataAccessObject, IBooker
    {
        #region IBooker Members

        public string GetClientId()
        {
            return Client.Execute<string>("Booker/GetClientId", "GET", null, WebExecuteType.NoFaultException);
        }

        public DataTable GetLocations()
        {
            // No parameters, so the data argument is null.
            return Client.GetDataTable("Booker/GetLocations", "GET", null);
        }

        public DataTable GetEmployees(int locationId)
        {
            // Uses the same "locationId" key as GetTreatments.
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"locationId", locationId}
            };
            return Client.GetDataTable("Booker/GetEmployees", "GET", data);
        }

        public DataTable GetTreatments(int locationId)
        {
            Dictionary<string, object> data = new Dictionary<string, object>
            {
                {"locationId", locationId}
            };
            return Client.GetDataTable("Booker/GetTreatments", "GET", data);
        }
        #endregion
    }
}
