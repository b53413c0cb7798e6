/*
 * Reads the sales package totals data set under this class's runtime type name. It also asks the
 * web service to recompute one package's charge totals, then drops this entity's cached data so
 * later reads fetch fresh values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.Tracing;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web 
{
	public class SalesPackageTotals : DataAccessObject,ISalesPackageTotals
	{
		public DataSet Get()
		{
			var dataSet = Client.GetDataSetByName(GetType().Name);

			return dataSet;
		}
		
        public void UpdateSalesPackageChargeTotals(Int32 nSalesPackageId)
        {
			Dictionary<String, Object> args = new Dictionary<String, Object>()
			{
				{"nSalesPackageId", nSalesPackageId}
			};

			// The route is the entity name plus a suffix, and the PUT verb string is passed apart
			// from the Post transfer kind.
			Client.Execute(Client.GetEntityNameFromType(GetType()) + "/UpdateSalesPackageChargeTotals", "PUT", args, WebExecuteType.Post);

			Client.CacheClient?.ClearCache(Client.GetEntityNameFromType(GetType()));
		}
        
  	}
}
