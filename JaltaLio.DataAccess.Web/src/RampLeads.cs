/*
 * Reads and changes incoming leads through the inherited Client. Polling calls report whether new
 * leads exist and return the last new id. Grid and list queries return leads filtered by date and
 * status. The PUT calls reopen, mark as new, dismiss or accept leads. Calls that need no input
 * pass null instead of a parameter dictionary, and nothing here clears a cache.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class RampLeads : DataAccessObject, DataAccess.IRampLeads
    {
        /// <summary>
        /// Returns the bool from Execute&lt;bool&gt; with no parameters. GetLastNewId below works
        /// the same way for an int.
        /// </summary>
        public bool AreThereNew()
        {
            return Client.Execute<bool>("RampLeads/AreThereNew", "GET", null);
        }

        public int GetLastNewId()
        {
            return Client.Execute<int>("RampLeads/GetLastNewId", "GET", null);
        }

        /// <summary>
        /// Filters by the range dtStartDate to dtEndDate plus three flags, one each for new,
        /// accepted and dismissed leads. Each flag is sent as given.
        /// </summary>
        public DataSet GetForUltraGrid(DateTime dtStartDate, DateTime dtEndDate, bool bIncludeNew, bool bIncludeAccept, bool bIncludeDismissed)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("dtStartDate", dtStartDate);
            parameters.Add("dtEndDate", dtEndDate);
            parameters.Add("bIncludeNew", bIncludeNew);
            parameters.Add("bIncludeAccept", bIncludeAccept);
            parameters.Add("bIncludeDismissed", bIncludeDismissed);

            return Client.GetDataSet("RampLeads/GetForUltraGrid", "GET", parameters);
        }

        public DataSet GetPatientsToAcceptLeadById(int nId)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nId", nId);

            return Client.GetDataSet("RampLeads/GetPatientsToAcceptLeadById", "GET", parameters);
        }

        public DataTable GetForRamp()
        {

            return Client.GetDataTable("RampLeads/GetForRamp", "GET", null);
        }

        /// <summary>
        /// The computer name travels with the id, just as in
        /// UpdateAsNotOpenedByLoggedUserAndComputer, which takes the same two values.
        /// </summary>
        public DataRow SelectById(int nId, string strComputer)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nId", nId);
            parameters.Add("strComputer", strComputer);

            return Client.GetDataRow("RampLeads/SelectById", "GET", parameters);
        }

        public void UpdateAsNotOpenedByLoggedUserAndComputer(int nId, string strComputer)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nId", nId);
            parameters.Add("strComputer", strComputer);

            Client.Execute("RampLeads/UpdateAsNotOpenedByLoggedUserAndComputer", "PUT", parameters);
        }

        /// <summary>
        /// The whole int array goes as one value under "nIds", so a single PUT covers every listed
        /// id. Dismiss below does the same.
        /// </summary>
        public void MarkAsNew(int[] nIds)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nIds", nIds);

            Client.Execute("RampLeads/MarkAsNew", "PUT", parameters);
        }

        public void Dismiss(int[] nIds)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nIds", nIds);

            Client.Execute("RampLeads/Dismiss", "PUT", parameters);
        }

        /// <summary>
        /// Accepts a lead under the given computer and user names, with no patient id.
        /// </summary>
        public void AcceptById(int nId, string strComputerName, string strUserName)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nId", nId);
            parameters.Add("strComputerName", strComputerName);
            parameters.Add("strUserName", strUserName);

            Client.Execute("RampLeads/AcceptById", "PUT", parameters);
        }

        /// <summary>
        /// Same as AcceptById plus nPatientId, sent in one PUT to the AcceptAndMerge route.
        /// </summary>
        public void AcceptAndMerge(int nId, int nPatientId, string strComputerName, string strUserName)
        {
            var parameters = new Dictionary<string, object>();
            parameters.Add("nId", nId);
            parameters.Add("nPatientId", nPatientId);
            parameters.Add("strComputerName", strComputerName);
            parameters.Add("strUserName", strUserName);

            Client.Execute("RampLeads/AcceptAndMerge", "PUT", parameters);
        }
    }
}
