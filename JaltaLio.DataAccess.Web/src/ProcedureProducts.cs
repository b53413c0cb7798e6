/*
 * Lists, adds, changes and removes procedure products on the "ProcedureProducts" route, using
 * POST, PUT and DELETE for the writes. After each write it clears the "ProcedureProducts" name on
 * Client.CacheClient when a cache client exists.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;


namespace JaltaLio.DataAccess.Web
{
	public class ProcedureProducts: DataAccessObject, IProcedureProducts
	{
		
#region Methods
		public DataSet Get()
		{
			return Client.GetDataSetByName("ProcedureProducts");
		}		
		
		/// <summary>
		/// Sends the procedure id, the product id and nQuantity as a double, then returns the int
		/// reply after the cache clear.
		/// </summary>
		public int Insert(int nProcedureId, int productid, double nQuantity)
		{
			var args = new Dictionary<string, object>();
            args.Add("nProcedureId", nProcedureId);
            args.Add("productid", productid);
            args.Add("nQuantity", nQuantity);
			int ret =  Client.Execute<int>("ProcedureProducts", "POST", args);
			
			Client.CacheClient?.ClearCache("ProcedureProducts");
			
			return ret;
		}		
		
		/// <summary>
		/// Update and Delete address a row by nProcedureProductId, not by the procedure id that
		/// Insert sends.
		/// </summary>
		public void Update(int nProcedureProductId, int productid, double nQuantity)
		{
			var args = new Dictionary<string, object>();
            args.Add("nProcedureProductId", nProcedureProductId);
            args.Add("productid", productid);
            args.Add("nQuantity", nQuantity);
			Client.Execute("ProcedureProducts", "PUT", args);
			
			Client.CacheClient?.ClearCache("ProcedureProducts");
			
		}		
		
		public void Delete(int nProcedureProductId)
		{
			var args = new Dictionary<string, object>();
            args.Add("nProcedureProductId", nProcedureProductId);
			Client.Execute("ProcedureProducts", "DELETE", args);
			
			Client.CacheClient?.ClearCache("ProcedureProducts");
			
		}		

#endregion
	} // class
} // namespace
