/*
 * Reads and changes the problem list through the "Problems" route and its "InsertIfNotExists"
 * sub-route. Get fetches the list by name. Insert, InsertIfNotExists, Update and Delete send their
 * arguments with POST, PUT or DELETE, then call ClearCache on Client.CacheClient with the same
 * "Problems" string that Get passes to GetDataSetByName. The clear is null-conditional, so it does
 * nothing when no cache client is set. It runs only after the request returns, so a request that
 * throws leaves the cache untouched.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;


namespace JaltaLio.DataAccess.Web
{
	public class Problems: DataAccessObject, IProblems
	{
		
#region Methods
		public DataSet Get()
		{
			return Client.GetDataSetByName("Problems");
		}		
		
		/// <summary>
		/// Sends eleven fields under their parameter names. Keys such as "nRemindeUserId" and
		/// "RemindedTime" are spelled as written, and editing a key string changes what the route
		/// receives.
		/// </summary>
		public int Insert(string strProblem, string strICD9, string strSnomed, string strLOINC, bool bDisabled, bool bClinicalReminder, int nRemindeUserId, int RemindedTime, int RemindedInterval, bool bSyncToMPN, int nDiagCodeIcdVersion)
		{
			var args = new Dictionary<string, object>();
            args.Add("strProblem", strProblem);
            args.Add("strICD9", strICD9);
            args.Add("strSnomed", strSnomed);
            args.Add("strLOINC", strLOINC);
            args.Add("bDisabled", bDisabled);
            args.Add("bClinicalReminder", bClinicalReminder);
            args.Add("nRemindeUserId", nRemindeUserId);
            args.Add("RemindedTime", RemindedTime);
            args.Add("RemindedInterval", RemindedInterval);
            args.Add("bSyncToMPN", bSyncToMPN);
            args.Add("nDiagCodeIcdVersion", nDiagCodeIcdVersion);
			// The reply is held in ret so the cache can be cleared before the value is returned.
			int ret =  Client.Execute<int>("Problems", "POST", args);
			
			Client.CacheClient?.ClearCache("Problems");
			
			return ret;
		}		
		
		/// <summary>
		/// Sends only the problem text with POST to its own sub-route and passes the int reply
		/// straight back after clearing the cache.
		/// </summary>
		public int InsertIfNotExists(string strProblem)
		{
			var args = new Dictionary<string, object>();
            args.Add("strProblem", strProblem);
			int ret =  Client.Execute<int>("Problems/InsertIfNotExists", "POST", args);
			
			Client.CacheClient?.ClearCache("Problems");
			
			return ret;
		}		
		
		/// <summary>
		/// Sends the same eleven fields as Insert plus nProblemID, with PUT to the bare "Problems"
		/// route. The verb alone tells this call apart from Insert and Delete.
		/// </summary>
		public void Update(int nProblemID, string strProblem, string strICD9, string strSnomed, string strLOINC, bool bDisabled, bool bClinicalReminder, int nRemindeUserId, int RemindedTime, int RemindedInterval, bool bSyncToMPN, int nDiagCodeIcdVersion)
		{
			var args = new Dictionary<string, object>();
            args.Add("nProblemID", nProblemID);
            args.Add("strProblem", strProblem);
            args.Add("strICD9", strICD9);
            args.Add("strSnomed", strSnomed);
            args.Add("strLOINC", strLOINC);
            args.Add("bDisabled", bDisabled);
            args.Add("bClinicalReminder", bClinicalReminder);
            args.Add("nRemindeUserId", nRemindeUserId);
            args.Add("RemindedTime", RemindedTime);
            args.Add("RemindedInterval", RemindedInterval);
            args.Add("bSyncToMPN", bSyncToMPN);
            args.Add("nDiagCodeIcdVersion", nDiagCodeIcdVersion);
			Client.Execute("Problems", "PUT", args);
			
			Client.CacheClient?.ClearCache("Problems");
			
		}		
		
		/// <summary>
		/// Sends only the id with DELETE, then clears the cache the same way.
		/// </summary>
		public void Delete(int nProblemId)
		{
			var args = new Dictionary<string, object>();
            args.Add("nProblemId", nProblemId);
			Client.Execute("Problems", "DELETE", args);
			
			Client.CacheClient?.ClearCache("Problems");
			
		}		

#endregion
	} // class
} // namespace
