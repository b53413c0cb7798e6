/*
 * Manages quick-pick code entries under procedure categories. Get reads them by name through
 * GetDataSetByName. Insert, Copy and Delete each send their parameters, including the caller's
 * machine name, to the service and then clear the "ConfigProcedureCategoryQuickPick" cache entry
 * that Get reads by. Both Insert and Copy keep the returned int until the cache is cleared.
 */
using System.Collections.Generic;
using System.Data;
using JaltaLio.DataAccess.Web;
using JaltaLio.Tracing;
using JaltaLio.DataAccess.Web.Common;
using System.Runtime.CompilerServices;



#pragma warning disable CS1591

namespace JaltaLio.DataAccess.Web
{
	public class ConfigProcedureCategoryQuickPick : DataAccessObject, IConfigProcedureCategoryQuickPick, IDataAccessCacheObject
	{
		public DataSet Get ()
		{
			return Client.GetDataSetByName("ConfigProcedureCategoryQuickPick"); 			
		} // End Get 


		/// <summary>
		/// Forwards the code text, its descriptions, the parent id and the machine name exactly as
		/// given.
		/// </summary>
		public int Insert (int procedureCategoryId, int systemCodeTypeId, string code, string codeDescription, string codeShortDescription, int parentId, string strMachineName)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "procedureCategoryId", procedureCategoryId },
				{ "systemCodeTypeId", systemCodeTypeId },
				{ "code", code },
				{ "codeDescription", codeDescription },
				{ "codeShortDescription", codeShortDescription },
				{ "parentId", parentId },
				{ "strMachineName", strMachineName }
			};

			int rv = Client.Execute<int>("ConfigProcedureCategoryQuickPick", "POST", parameters, default(WebExecuteType));

			Client.CacheClient?.ClearCache("ConfigProcedureCategoryQuickPick");

			return rv;
		} // End Insert 


		/// <summary>
		/// Sends the source and target category ids with maxId to the "Copy" sub-route by POST. The
		/// returned int comes from the service, not from this method.
		/// </summary>
		public int Copy (int procedureCategoryIdFrom, int procedureCategoryIdTo, int maxId, string strMachineName)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "procedureCategoryIdFrom", procedureCategoryIdFrom },
				{ "procedureCategoryIdTo", procedureCategoryIdTo },
				{ "maxId", maxId },
				{ "strMachineName", strMachineName }
			};

			int rv = Client.Execute<int>("ConfigProcedureCategoryQuickPick/Copy", "POST", parameters, default(WebExecuteType));

			Client.CacheClient?.ClearCache("ConfigProcedureCategoryQuickPick");

			return rv;
		} // End Copy 


		/// <summary>
		/// Deletes by id alone, plus the machine name, and then clears the same cache entry as the
		/// writes above.
		/// </summary>
		public void Delete (int id, string strMachineName)
		{
			Dictionary<string, object> parameters = new Dictionary<string, object> ()
			{
				{ "id", id },
				{ "strMachineName", strMachineName }
			};

			Client.Execute("ConfigProcedureCategoryQuickPick", "DELETE", parameters);

			Client.CacheClient?.ClearCache("ConfigProcedureCategoryQuickPick");
		} // End Delete 

	}	// End ConfigProcedureCategoryQuickPick class
} // End JaltaLio namespace
