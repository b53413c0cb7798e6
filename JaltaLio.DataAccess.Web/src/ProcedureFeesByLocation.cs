/*
 * Lists, adds and removes entries on the "ProcedureFeesByLocation" route, using POST for Insert
 * and DELETE for Delete. Each write is followed by a null-conditional clear of the same name on
 * Client.CacheClient.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;


namespace JaltaLio.DataAccess.Web
{
	public class ProcedureFeesByLocation: DataAccessObject, IProcedureFeesByLocation
	{
		
#region Methods
		public DataSet Get()
		{
			return Client.GetDataSetByName("ProcedureFeesByLocation");
		}		
		
		/// <summary>
		/// The fee and hours go as doubles alongside the procedure, provider and location ids. The
		/// int reply is returned after the cache is cleared.
		/// </summary>
		public int Insert(int nProcedureID, int intProviderID, int intLocationID, double dblFeeToPatient, bool bTax, bool bDisabled, double dblHours)
		{
			var args = new Dictionary<string, object>();
            args.Add("nProcedureID", nProcedureID);
            args.Add("intProviderID", intProviderID);
            args.Add("intLocationID", intLocationID);
            args.Add("dblFeeToPatient", dblFeeToPatient);
            args.Add("bTax", bTax);
            args.Add("bDisabled", bDisabled);
            args.Add("dblHours", dblHours);
			int ret =  Client.Execute<int>("ProcedureFeesByLocation", "POST", args);
			
			Client.CacheClient?.ClearCache("ProcedureFeesByLocation");
			
			return ret;
		}		
		
		/// <summary>
		/// Delete sends only nProcedureID, the same key Insert uses for the procedure.
		/// </summary>
		public void Delete(int nProcedureID)
		{
			var args = new Dictionary<string, object>();
            args.Add("nProcedureID", nProcedureID);
			Client.Execute("ProcedureFeesByLocation", "DELETE", args);
			
			Client.CacheClient?.ClearCache("ProcedureFeesByLocation");
			
		}		

#endregion
	} // class
} // namespace
