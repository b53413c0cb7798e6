/*
 * Reads and writes coordinator records through the inherited Client. Get fetches the
 * "Coordinators" data set by name, while Insert, Update and UpdateNotes copy every parameter into
 * a dictionary under its own name and send it with POST or PUT. After each write returns, the
 * cache entry named "Coordinators" is cleared; this is the same name Get asks for, so the write
 * and the clear must stay in that order. The only state the methods share is Client and that name
 * string.
 */
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web.Common;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class Coordinators : DataAccessObject, ICoordinators
    {
        /// <summary>
        /// Returns whatever Client.GetDataSetByName yields for the name "Coordinators"; no
        /// arguments are sent.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("Coordinators");
        }

        /// <summary>
        /// Posts all nineteen fields as a new coordinator and returns the integer the call yields.
        /// The caller gets that value only after the cache has been cleared.
        /// </summary>
        public int Insert(
            string strSuffix,
            string strTitle,
            string strFirstName,
            string strMiddle,
            string strLastName,
            string strEmail,
            string strExternalId,
            bool bDisabled,
            int nCoordinatorUserId,
            string strAddress,
            string strCity,
            string strState,
            string strZip,
            string strZip4,
            string strPhone,
            string strAltWkPhone,
            string strHomePhone,
            string strCellPhone,
            string strFax)
        {
            var args = new Dictionary<string, object>
            {
                ["strSuffix"] = strSuffix,
                ["strTitle"] = strTitle,
                ["strFirstName"] = strFirstName,
                ["strMiddle"] = strMiddle,
                ["strLastName"] = strLastName,
                ["strEmail"] = strEmail,
                ["strExternalId"] = strExternalId,
                ["bDisabled"] = bDisabled,
                ["nCoordinatorUserId"] = nCoordinatorUserId,
                ["strAddress"] = strAddress,
                ["strCity"] = strCity,
                ["strState"] = strState,
                ["strZip"] = strZip,
                ["strZip4"] = strZip4,
                ["strPhone"] = strPhone,
                ["strAltWkPhone"] = strAltWkPhone,
                ["strHomePhone"] = strHomePhone,
                ["strCellPhone"] = strCellPhone,
                ["strFax"] = strFax
            };

            // If Execute throws, the next line is never reached, so the cache is cleared only when
            // the write returns normally.
            int returnValue = Client.Execute<int>("Coordinators", "POST", args);
            // The null-conditional call skips clearing when no CacheClient is set. When one is
            // present, the "Coordinators" entry is dropped, so a copy cached under that name
            // before the insert is not kept.
            Client.CacheClient?.ClearCache("Coordinators");
            return returnValue;
        }

        /// <summary>
        /// Sends nCoordinatorID plus the same nineteen fields Insert takes, via PUT to the same
        /// route, and returns nothing.
        /// </summary>
        public void Update(
            int nCoordinatorID,
            string strSuffix,
            string strTitle,
            string strFirstName,
            string strMiddle,
            string strLastName,
            string strEmail,
            string strExternalId,
            bool bDisabled,
            int nCoordinatorUserId,
            string strAddress,
            string strCity,
            string strState,
            string strZip,
            string strZip4,
            string strPhone,
            string strAltWkPhone,
            string strHomePhone,
            string strCellPhone,
            string strFax)
        {
            // The id goes in as the first entry alongside the record fields, and every key matches
            // its parameter name exactly.
            var args = new Dictionary<string, object>
            {
                ["nCoordinatorID"] = nCoordinatorID,
                ["strSuffix"] = strSuffix,
                ["strTitle"] = strTitle,
                ["strFirstName"] = strFirstName,
                ["strMiddle"] = strMiddle,
                ["strLastName"] = strLastName,
                ["strEmail"] = strEmail,
                ["strExternalId"] = strExternalId,
                ["bDisabled"] = bDisabled,
                ["nCoordinatorUserId"] = nCoordinatorUserId,
                ["strAddress"] = strAddress,
                ["strCity"] = strCity,
                ["strState"] = strState,
                ["strZip"] = strZip,
                ["strZip4"] = strZip4,
                ["strPhone"] = strPhone,
                ["strAltWkPhone"] = strAltWkPhone,
                ["strHomePhone"] = strHomePhone,
                ["strCellPhone"] = strCellPhone,
                ["strFax"] = strFax
            };

            Client.Execute("Coordinators", "PUT", args);
            Client.CacheClient?.ClearCache("Coordinators");
        }

        /// <summary>
        /// Same as Update but adds strNotes and targets the "Coordinators/Notes" route. It still
        /// clears the "Coordinators" entry, because that is the name Get reads by, not the route
        /// written to.
        /// </summary>
        public void UpdateNotes(
            int nCoordinatorID,
            string strSuffix,
            string strTitle,
            string strFirstName,
            string strMiddle,
            string strLastName,
            string strEmail,
            string strExternalId,
            bool bDisabled,
            int nCoordinatorUserId,
            string strAddress,
            string strCity,
            string strState,
            string strZip,
            string strZip4,
            string strPhone,
            string strAltWkPhone,
            string strHomePhone,
            string strCellPhone,
            string strFax,
            string strNotes)
        {
            var args = new Dictionary<string, object>
            {
                ["nCoordinatorID"] = nCoordinatorID,
                ["strSuffix"] = strSuffix,
                ["strTitle"] = strTitle,
                ["strFirstName"] = strFirstName,
                ["strMiddle"] = strMiddle,
                ["strLastName"] = strLastName,
                ["strEmail"] = strEmail,
                ["strExternalId"] = strExternalId,
                ["bDisabled"] = bDisabled,
                ["nCoordinatorUserId"] = nCoordinatorUserId,
                ["strAddress"] = strAddress,
                ["strCity"] = strCity,
                ["strState"] = strState,
                ["strZip"] = strZip,
                ["strZip4"] = strZip4,
                ["strPhone"] = strPhone,
                ["strAltWkPhone"] = strAltWkPhone,
                ["strHomePhone"] = strHomePhone,
                ["strCellPhone"] = strCellPhone,
                ["strFax"] = strFax,
                ["strNotes"] = strNotes
            };

            Client.Execute("Coordinators/Notes", "PUT", args);
            Client.CacheClient?.ClearCache("Coordinators");
        }
    }
}
