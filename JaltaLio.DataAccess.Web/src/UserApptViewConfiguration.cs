/*
 * Holds the on/off switches that control what appointment views display. InsertIfNotExists calls
 * its route with no values. Update sends all fourteen flags in one PUT. Both clear the
 * UserApptViewConfiguration cache so the next Get reloads.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;
using System.Net.Http;
using JaltaLio.Tracing;


namespace JaltaLio.DataAccess.Web
{
    public class UserApptViewConfiguration : DataAccessObject, IUserApptViewConfiguration
    {
        public System.Data.DataSet Get()
		{
			return Client.GetDataSetByName("UserApptViewConfiguration");
		}

		/// <summary>
		/// No values are sent, so the route alone decides which row is affected. The cache is
		/// cleared after every successful call, whether or not anything changed on the server.
		/// </summary>
		public void InsertIfNotExists()
        {
            Client.Execute("UserApptViewConfiguration/InsertIfNotExists", "PUT");
            Client.CacheClient?.ClearCache("UserApptViewConfiguration");
        }

        public void Update(bool bShowPatientName, bool bShowApptType, bool bShowFacility, bool bShowProvider, bool bShowReason, bool bShowComments, bool bShowConfirmed, bool bShowConfirmedReason, bool bShowConfirmedDate, bool bShowOfficeApptType, bool bShowOfficeFacility, bool bShowOfficeReason, bool bShowOfficeComments, bool bShowNickname)
        {
            // No key identifies a row, and every flag is always sent; there is no way to send only
            // the switches that changed.
            var parameters = new Dictionary<string, object> {
				{"bShowPatientName", bShowPatientName},
				{"bShowApptType", bShowApptType},
				{"bShowFacility", bShowFacility},
				{"bShowProvider", bShowProvider},
				{"bShowReason", bShowReason},
				{"bShowComments", bShowComments},
				{"bShowConfirmed", bShowConfirmed},
				{"bShowConfirmedReason", bShowConfirmedReason},
				{"bShowConfirmedDate", bShowConfirmedDate},
				{"bShowOfficeApptType", bShowOfficeApptType},
				{"bShowOfficeFacility", bShowOfficeFacility},
				{"bShowOfficeReason", bShowOfficeReason},
				{"bShowOfficeComments", bShowOfficeComments},
				{"bShowNickname", bShowNickname}
			};

            Client.Execute("UserApptViewConfiguration", "PUT", parameters);

            Client.CacheClient?.ClearCache("UserApptViewConfiguration");
        }
    }
}
