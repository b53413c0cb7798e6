/*
 * Reads sales package type data through the shared Client. InsertTypes posts a package id with an
 * untyped ArrayList and then clears this entity's cache. ValidateSalesPackageTypes posts a package
 * id with a proposed list of type ids and returns the service's string reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using JaltaLio.Tracing;
using JaltaLio.DataAccess.Web.Common;


namespace JaltaLio.DataAccess.Web 
{
	public class SalesPackagesTypes : DataAccessObject, ISalesPackagesTypes
	{
		public DataSet Get()
		{
			var dataSet = Client.GetDataSetByName(GetType().Name);

			return dataSet;
		}


		public void InsertTypes(int nSalesPackageId, ArrayList aList)
		{
			Dictionary<String, Object> args = new Dictionary<string, object>()
			{
				{"nSalesPackageId", nSalesPackageId},
				{"aList", aList}
			};
			Client.Execute(Client.GetEntityNameFromType(GetType()) + "/InsertTypes", "POST", args, WebExecuteType.Post);

			Client.CacheClient?.ClearCache(Client.GetEntityNameFromType(GetType()));
		}

		public string ValidateSalesPackageTypes(int nSalesPackageId, List<int>listNewSalesPackageTypesIds)
		{
			Dictionary<String, Object> args = new Dictionary<string, object>()
			{
				{"nSalesPackageId", nSalesPackageId},
				{ "listNewSalesPackageTypesIds", listNewSalesPackageTypesIds}
			};

			// This method clears no cache and returns whatever string Execute<string> yields from
			// the reply.
			return Client.Execute<string>(Client.GetEntityNameFromType(GetType()) + "/ValidateSalesPackageTypes", "POST", args, WebExecuteType.Post);
		}
  	}
}
