/*
 * Forwards calendar user and appointment work to a remote service instead of a local store. Each
 * method packs its arguments into a string-keyed dictionary whose keys repeat the parameter names.
 * It then hands that dictionary to the inherited Client together with WebUrl.Action called with
 * the method's own name. The single-user reads and the two bool checks go out as GET, while
 * AddUpdateUser and the three appointment batch calls go out as POST. The class keeps no fields of
 * its own, so the calls can come in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Web version of <see cref="CalendarSync"/>
    /// </summary>
    public class Calendar : DataAccessObject, ICalendar
    {
        /// <summary>
        /// Implementation of <see cref="ICalendar.IsActiveUser(int)"/> in web context
        /// </summary>
        public bool IsActiveUser(int UserId)
        {
            // The key text, not the C# parameter name, is what goes into the request, so renaming
            // the string here changes what is sent.
            var requestDictionary = new Dictionary<string, object>
            {
                { "UserId", UserId }
            };
            // Execute<bool> turns the reply into a bool, and that value is returned without
            // further checks.
            return Client.Execute<bool>(WebUrl.Action("IsActiveUser"), HttpMethods.GET, requestDictionary);
        }

        /// <summary>
        /// Implementation of <see cref="ICalendar.AddUpdateUser"/> in web context
        /// </summary>
        public void AddUpdateUser(int UserId, string CalendarName, string GoogleAddress, string TimeZoneInfoId, bool Disabled, bool GoogleTimeZoneAsUserTimeZoneInfoId)
        {
            // All six arguments, including both bool flags, go into one dictionary; nothing is
            // validated or defaulted here, and a null string is stored as a null value.
            var requestDictionary = new Dictionary<string, object>
            {
                { "UserId", UserId },
                { "CalendarName", CalendarName },
                { "GoogleAddress", GoogleAddress},
                { "TimeZoneInfoId", TimeZoneInfoId },
                { "Disabled", Disabled },
                { "GoogleTimeZoneAsUserTimeZoneInfoId", GoogleTimeZoneAsUserTimeZoneInfoId }
            };
            // The untyped Execute overload is used because AddUpdateUser returns nothing, so any
            // reply from the call is not read.
            Client.Execute(WebUrl.Action("AddUpdateUser"), HttpMethods.POST, requestDictionary);
        }

        /// <summary>
        /// Implementation of <see cref="ICalendar.GetAppointments(int)"/> in web context
        /// </summary>
        public DataSet GetAppointments(int UserId)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "UserId", UserId }
            };
            // GetDataSet is used because the reply is tabular, and the DataSet it yields is
            // returned unchanged.
            return Client.GetDataSet(WebUrl.Action("GetAppointments"), HttpMethods.GET, requestDictionary);
        }


        /// <summary>
        /// Implementation of <see cref="ICalendar.SyncAppointments"/> in web context
        /// </summary>
        public DataSet SyncAppointments(DataSet dsAppointments)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "dsAppointments", dsAppointments }
            };

            // The whole caller-supplied DataSet goes under the key "dsAppointments", and the
            // method returns whatever DataSet GetDataSet yields without inspecting it.
            return Client.GetDataSet(WebUrl.Action("SyncAppointments"), HttpMethods.POST, requestDictionary);
        }

        /// <summary>
        /// Implementation of <see cref="ICalendar.ClearAppointments"/> in web context
        /// </summary>
        public bool ClearAppointments(int UserId)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "UserId", UserId }
            };
            // This has the same verb and return shape as IsActiveUser; only the action name
            // differs.
            return Client.Execute<bool>(WebUrl.Action("ClearAppointments"), HttpMethods.GET, requestDictionary);
        }

        /// <summary>
        /// Web version of <see cref="CalendarSync.RemoveAppointments"/>
        /// </summary>
        public DataSet RemoveAppointments(int UserId, DataTable dtAppointmentsToRemove)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "UserId", UserId },
                { "dtAppointmentsToRemove", dtAppointmentsToRemove }
            };
            // Both the user id and the table of rows go out here, whereas DeleteAppointments below
            // sends a table with no user id.
            return Client.GetDataSet(WebUrl.Action("RemoveAppointments"), HttpMethods.POST, requestDictionary);
        }

        /// <summary>
        /// Web version of <see cref="CalendarSync.DeleteAppointments"/>
        /// </summary>
        public DataSet DeleteAppointments(DataTable dtAppointments)
        {
            var requestDictionary = new Dictionary<string, object>
            {
                { "dtAppointments", dtAppointments }
            };
            return Client.GetDataSet(WebUrl.Action("DeleteAppointments"), HttpMethods.POST, requestDictionary);
        }
    }
}
