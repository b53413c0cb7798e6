/*
 * Lists, adds and changes procedure categories through the single "ProcedureCategories" route.
 * Reads go through GetDataSetByName, Insert uses POST and Update uses PUT. Both writes send their
 * fields under the parameter names and then clear the "ProcedureCategories" name on
 * Client.CacheClient. The clear is skipped when no cache client is set or when the request throws.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;


namespace JaltaLio.DataAccess.Web
{
	public class ProcedureCategories: DataAccessObject, IProcedureCategories
	{
		
#region Methods
		public DataSet Get()
		{
			return Client.GetDataSetByName("ProcedureCategories");
		}		
		
		/// <summary>
		/// Sends six fields and returns the int reply only after the cache clear.
		/// </summary>
		public int Insert(string strName, bool bDisabled, int CreationTriggerId, int TreatmentPlanId, bool ProcedureOfInterest, int nCheckInTemplatePackageId)
		{
			var args = new Dictionary<string, object>();
            args.Add("strName", strName);
            args.Add("bDisabled", bDisabled);
            args.Add("CreationTriggerId", CreationTriggerId);
            args.Add("TreatmentPlanId", TreatmentPlanId);
            args.Add("ProcedureOfInterest", ProcedureOfInterest);
            args.Add("nCheckInTemplatePackageId", nCheckInTemplatePackageId);
			int ret =  Client.Execute<int>("ProcedureCategories", "POST", args);
			
			Client.CacheClient?.ClearCache("ProcedureCategories");
			
			return ret;
		}		
		
		/// <summary>
		/// Sends the same six fields as Insert plus nProcedureCategoryId, which identifies the
		/// category to change, and returns nothing.
		/// </summary>
		public void Update(int nProcedureCategoryId, string strName, bool bDisabled, int CreationTriggerId, int TreatmentPlanId, bool ProcedureOfInterest, int nCheckInTemplatePackageId)
		{
			var args = new Dictionary<string, object>();
            args.Add("nProcedureCategoryId", nProcedureCategoryId);
            args.Add("strName", strName);
            args.Add("bDisabled", bDisabled);
            args.Add("CreationTriggerId", CreationTriggerId);
            args.Add("TreatmentPlanId", TreatmentPlanId);
            args.Add("ProcedureOfInterest", ProcedureOfInterest);
            args.Add("nCheckInTemplatePackageId", nCheckInTemplatePackageId);
			Client.Execute("ProcedureCategories", "PUT", args);
			
			Client.CacheClient?.ClearCache("ProcedureCategories");
			
		}		

#endregion
	} // class
} // namespace
