/*
 * Wraps the TimeClockSesions web resources for sessions tied to a time-clock user, a facility and
 * a computer name. Each method builds a parameter dictionary and calls the inherited Client. Lists
 * and single rows come through GetDataSet or GetDataRow, flags and new ids through Execute<bool>
 * or Execute<int>, and updates and deletes through the void Execute. Key spelling differs between
 * methods, for example nTimeClockSesionId against TimeClockSesionId and UserId against
 * nTimeClockUserId, so each dictionary's keys must be kept as they are rather than copied from a
 * neighbouring method.
 */
using JaltaLio.DataAccess.Web.Common;
using System;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    ///
    /// </summary>
    /// <seealso cref="JaltaLio.DataAccess.Web.ITimeClockSesions" />
    public class TimeClockSesions : DataAccessObject, ITimeClockSesions
    {


        /// <summary>
        ///
        /// </summary>
        /// <param name="nTimeClockUserId"></param>
        /// <param name="nFacilityId"></param>
        /// <param name="bAnyDate"></param>
        /// <param name="dt1"></param>
        /// <param name="dt2"></param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">The client has not been set in Initialize.</exception>
        public new DataSet GetForListView(int nTimeClockUserId, int nFacilityId, bool bAnyDate, DateTime dt1, DateTime dt2)
        {
            // dt1 and dt2 are sent on every call whatever bAnyDate holds. This code neither checks
            // their order nor drops them when the flag is true.
            var parameters = new Dictionary<string, object> {
                { "nTimeClockUserId", nTimeClockUserId },
                { "nFacilityId", nFacilityId },
                { "bAnyDate", bAnyDate },
                { "dt1", dt1 },
                { "dt2", dt2 }
            };
            return Client.GetDataSet("TimeClockSesions/GetForListView", "GET", parameters);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="nTimeClockSesionId"></param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">The client has not been set in Initialize.</exception>
        public new DataRow GetById(int nTimeClockSesionId)
        {
            var parameters = new Dictionary<string, object> {
                { "nTimeClockSesionId", nTimeClockSesionId }
            };
            // GET on the bare path with one n-prefixed id key yields a single DataRow. Insert,
            // Update and Delete share this path and differ only by verb and keys.
            return Client.GetDataRow("TimeClockSesions", "GET", parameters);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="Computer"></param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">The client has not been set in Initialize.</exception>
        public new DataSet GetByComputer(string Computer)
        {
            // The key is the unprefixed "Computer", the same spelling used by
            // GetUserLastSessionStillOpenOnSystem, Insert and InsertInfo.
            var parameters = new Dictionary<string, object> {
                { "Computer", Computer }
            };
            return Client.GetDataSet("TimeClockSesions/GetByComputer", "GET", parameters);
        }

        /// <summary>
        ///
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">The client has not been set in Initialize.</exception>
        public new DataSet GetByUserId()
        {
            // The dictionary is empty, so no user id goes out from here and the method takes no
            // argument to narrow the result.
            var parameters = new Dictionary<string, object>();
            return Client.GetDataSet("TimeClockSesions/GetByUserId", "GET", parameters);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="nTimeClockUserId"></param>
        /// <param name="Computer"></param>
        /// <returns></returns>
        public new bool GetUserLastSessionStillOpenOnSystem(int nTimeClockUserId, String Computer)
        {
            var parameters = new Dictionary<string, object> {
                { "nTimeClockUserId", nTimeClockUserId },
                { "Computer", Computer }
            };
            // Execute<bool> returns the flag directly; the user id and computer name are its only
            // inputs.
            return Client.Execute<bool>("TimeClockSesions/GetUserLastSessionStillOpenOnSystem", "GET", parameters);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="nTimeClockSesionId"></param>
        /// <returns></returns>
        public new bool HasPaid(int nTimeClockSesionId)
        {
            var parameters = new Dictionary<string, object> {
                { "nTimeClockSesionId", nTimeClockSesionId }
            };
            // HasPaid uses the n-prefixed session key, while Update, Delete and
            // UpdateStopTimeAndWorkedTime send TimeClockSesionId without the prefix.
            return Client.Execute<bool>("TimeClockSesions/HasPaid", "GET", parameters);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="StartTime"></param>
        /// <param name="StopTime"></param>
        /// <param name="WorkedTime"></param>
        /// <param name="ServiceFacilityId"></param>
        /// <param name="UserId"></param>
        /// <param name="Computer"></param>
        /// <returns></returns>
        public new int Insert(DateTime StartTime, DateTime StopTime, int WorkedTime, int ServiceFacilityId, int UserId, string Computer)
        {
            // Nothing here derives WorkedTime from StartTime and StopTime, so the caller supplies
            // all three values and is responsible for keeping them consistent.
            var parameters = new Dictionary<string, object> {
                { "StartTime", StartTime },
                { "StopTime", StopTime },
                { "WorkedTime", WorkedTime },
                { "ServiceFacilityId", ServiceFacilityId },
                { "UserId", UserId },
                { "Computer", Computer }
            };
            // POST on the bare path returns the int that Execute<int> yields.
            return Client.Execute<int>("TimeClockSesions", "POST", parameters);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="ServiceFacilityId"></param>
        /// <param name="UserId"></param>
        /// <param name="Computer"></param>
        /// <returns></returns>
        /// <exception cref="System.InvalidOperationException">The client has not been set in Initialize.</exception>
        public new int InsertInfo(int ServiceFacilityId, int UserId, string Computer)
        {
            var parameters = new Dictionary<string, object> {
                { "ServiceFacilityId", ServiceFacilityId },
                { "UserId", UserId },
                { "Computer", Computer }
            };
            // InsertInfo sends no times at all, only facility, user and computer, on its own
            // sub-path, and it too returns an int from Execute<int>.
            return Client.Execute<int>("TimeClockSesions/InsertInfo", "POST", parameters);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="TimeClockSesionId"></param>
        /// <param name="StartTime"></param>
        /// <param name="StopTime"></param>
        /// <param name="WorkedTime"></param>
        /// <param name="ServiceFacilityId"></param>
        /// <param name="UserId"></param>
        public new void Update(int TimeClockSesionId, DateTime StartTime, DateTime StopTime, int WorkedTime, int ServiceFacilityId, int UserId)
        {
            // The session id comes first in the signature but is added last to the dictionary.
            // Computer is not among these keys, so this method never sends it.
            var parameters = new Dictionary<string, object> {
                { "StartTime", StartTime },
                { "StopTime", StopTime },
                { "WorkedTime", WorkedTime },
                { "ServiceFacilityId", ServiceFacilityId },
                { "UserId", UserId },
                { "TimeClockSesionId", TimeClockSesionId }
            };
            Client.Execute("TimeClockSesions", "PUT", parameters);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="nTimeClockSesionId"></param>
        /// <param name="nWorkedMins"></param>
        /// <param name="nTimeClockUserId"></param>
        /// <param name="nFacilityId"></param>
        public new void UpdateTotalPay(int nTimeClockSesionId, int nWorkedMins, int nTimeClockUserId, int nFacilityId)
        {
            // The worked minutes go out with the session, user and facility ids but with no rate,
            // so no pay figure is computed in this method.
            var parameters = new Dictionary<string, object> {
                { "nTimeClockSesionId", nTimeClockSesionId },
                { "nWorkedMins", nWorkedMins },
                { "nTimeClockUserId", nTimeClockUserId },
                { "nFacilityId", nFacilityId }
            };
            // PUT to the UpdateTotalPay sub-path with no return value.
            Client.Execute("TimeClockSesions/UpdateTotalPay", "PUT", parameters);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="TimeClockSesionId"></param>
        public new void UpdateStopTimeAndWorkedTime(int TimeClockSesionId)
        {
            var parameters = new Dictionary<string, object> {
                { "TimeClockSesionId", TimeClockSesionId }
            };
            // Only the session id is sent. No stop time or worked time is computed or passed from
            // this side.
            Client.Execute("TimeClockSesions/UpdateStopTimeAndWorkedTime", "PUT", parameters);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="nTimeClockSesionId"></param>
        /// <param name="dNewPayRate"></param>
        public new void UpdateNewPayRate(int nTimeClockSesionId, double dNewPayRate)
        {
            var parameters = new Dictionary<string, object> {
                { "nTimeClockSesionId", nTimeClockSesionId },
                { "dNewPayRate", dNewPayRate }
            };
            // dNewPayRate is a double tied to one session id, while TimeClockPayRates sets a rate
            // per user and facility pair.
            Client.Execute("TimeClockSesions/UpdateNewPayRate", "PUT", parameters);
        }

        /// <summary>
        ///
        /// </summary>
        /// <param name="TimeClockSesionId"></param>
        public new void Delete(int TimeClockSesionId)
        {
            var parameters = new Dictionary<string, object> {
                { "TimeClockSesionId", TimeClockSesionId }
            };
            // DELETE on the bare path with the unprefixed TimeClockSesionId key; nothing is
            // returned.
            Client.Execute("TimeClockSesions", "DELETE", parameters);
        }



    }

}
