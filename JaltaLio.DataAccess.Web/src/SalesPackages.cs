/*
 * Sends sales package reads and writes to a web service through the shared Client. Each write
 * packs its parameters into a name-keyed dictionary, calls a route built from the entity name, and
 * then clears cached data so later reads refetch. Inserts return the id the service sends back,
 * and Delete returns the row it sends back. Cache clearing runs only after the call returns, so a
 * thrown call leaves the cache as it was. When CacheClient is null the clear is skipped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using JaltaLio.Tracing;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	public class SalesPackages : DataAccessObject,ISalesPackages
	{
		public DataSet Get()
		{
			// Unlike the write methods, this looks data up by GetType().Name, so a subclass would
			// read under its own type name.
			var dataSet = Client.GetDataSetByName(GetType().Name);

			return dataSet;
		}

		public int Insert(String strPackageName, System.Int32 nIncomeFacilityId)
		{
			Dictionary<String, Object> args = new Dictionary<String, Object>() 
			{
				
				{"strPackageName", strPackageName},
				{"nIncomeFacilityId", nIncomeFacilityId}
			};

			// Execute<int> turns the service reply into the returned id, and the verb string POST
			// travels apart from the Post transfer kind.
			var id = Client.Execute<int>(Client.GetEntityNameFromType(GetType()), "POST", args, WebExecuteType.Post);

			Client.CacheClient?.ClearCache(Client.GetEntityNameFromType(GetType()));

			return id;
		}

		public int InsertFromSalesPackage(String strPackageName, System.Int32 nSalesPackageId)
		{
			Dictionary<String, Object> args = new Dictionary<String, Object>()
			{

				{"strPackageName", strPackageName},
				{"nSalesPackageId", nSalesPackageId}
			};

			// Posts an existing package id with the new name to the /InsertFromSalesPackage route
			// and returns an id in the same way as Insert.
			var id = Client.Execute<int>(Client.GetEntityNameFromType(GetType()) +"/InsertFromSalesPackage", "POST", args, WebExecuteType.Post);

			Client.CacheClient?.ClearCache(Client.GetEntityNameFromType(GetType()));

			return id;
		}

		public void Update(System.Int32 nSalesPackageId, 
			String strPackageName, 
			String strComments, 
			System.Int32 nProviderProcedureId, 
			System.Int32 nProductLocationId, 
			System.Int32 nORLocationId, 
			System.Int32 nAnesthesiologistId, 
			System.Int32 nRecoveryLocationId, 
			System.Int32 nAssistantId, 
			System.Int32 nRecoveryFacilityNights, 
			System.Int32 nIncomeFacilityId, 
			System.Nullable<System.DateTime>	dtStartDate, 
			System.Nullable<System.DateTime>	dtEndDate, 
			bool bAllowTrades, 
			bool bDisabled)
		{

			// Keys are looked up by name, so their order here, which differs from the parameter
			// order, does not matter. The nullable start and end dates go in as given, null
			// included.
			Dictionary<String, Object> args = new Dictionary<String, Object>() 
			{
				
				{"strPackageName", strPackageName},
				{"strComments", strComments},
				{"nProviderProcedureId", nProviderProcedureId},
				
				{"nORLocationId", nORLocationId},
				{"nProductLocationId", nProductLocationId},
				{"nAnesthesiologistId", nAnesthesiologistId},
				{"nRecoveryLocationId", nRecoveryLocationId},
				{"nAssistantId", nAssistantId},
				{"nRecoveryFacilityNights", nRecoveryFacilityNights},
				{"nIncomeFacilityId", nIncomeFacilityId},
				{"bDisabled", bDisabled},
				{"dtStartDate", dtStartDate},
				{"dtEndDate", dtEndDate},
				{"bAllowTrades", bAllowTrades},
				
				{"nSalesPackageId", nSalesPackageId}
			};

			Client.Execute(Client.GetEntityNameFromType(GetType()), "PUT", args, WebExecuteType.Post);

			Client.CacheClient?.ClearCache(Client.GetEntityNameFromType(GetType()));
			
		}

		
		public void UpdateTotals(int nSalesPackageId)
		{
			Dictionary<String, Object> args = new Dictionary<String, Object>()
			{

				{"nSalesPackageId", nSalesPackageId}
			};

			Client.Execute(Client.GetEntityNameFromType(GetType())+"/UpdateTotals", "PUT", args, WebExecuteType.Post);

			// These two caches are named by literal strings rather than the derived entity name,
			// so renaming this class does not change which caches are cleared.
			Client.CacheClient?.ClearCache("MembershipPlans");
			Client.CacheClient?.ClearCache("SalesPackages");
		}

		public void UpdateTotalsWithProcedureProduct(int nChargeType, int nProcedureProductId, double dCost, double dPrice, int nChargeTypeProcedure, int nChargeTypeProduct, int nChargeTypeORFee, int nChargeTypeAnesthesia, int nChargeTypeAssistant, int nChargeTypeRecovery)
		{
			Dictionary<String, Object> args = new Dictionary<String, Object>()
			{
				{"nChargeType",nChargeType},{"nProcedureProductId",nProcedureProductId},{"dCost",dCost},{"dPrice",dPrice},{"nChargeTypeProcedure",nChargeTypeProcedure},{"nChargeTypeProduct",nChargeTypeProduct},{"nChargeTypeORFee",nChargeTypeORFee},{"nChargeTypeAnesthesia",nChargeTypeAnesthesia},{"nChargeTypeAssistant",nChargeTypeAssistant},{"nChargeTypeRecovery",nChargeTypeRecovery}
			};

			// Posts the charge type codes, cost and price as named values to the totals route,
			// then clears the same two caches as UpdateTotals.
			Client.Execute(Client.GetEntityNameFromType(GetType()) + "/UpdateTotalsWithProcedureProduct", "PUT", args, WebExecuteType.Post);

			Client.CacheClient?.ClearCache("MembershipPlans");
			Client.CacheClient?.ClearCache("SalesPackages");
		}

		public DataRow Delete(Int32 nSalesPackageId)
		{
			Dictionary<String, Object> args = new Dictionary<String, Object>()
			{
				{"nSalesPackageId",nSalesPackageId}
			};

			// GetDataRow is called with the DELETE verb, and the cache is cleared before the row
			// is handed back.
			var dataRow = Client.GetDataRow(Client.GetEntityNameFromType(GetType()), "DELETE", args);

			Client.CacheClient?.ClearCache(Client.GetEntityNameFromType(GetType()));
			return dataRow;
	    
		    
		}
		
  	}
}
