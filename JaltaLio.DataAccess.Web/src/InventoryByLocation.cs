/*
 * Reads and updates stock per location through the inherited Client. Each method packs its
 * arguments into a dictionary and calls a route under InventoryByLocation. Reads return DataSets
 * or a warning string, and the three updates return nothing. The class is not a cache object, and
 * no method here clears a cache after writing.
 */
using System.Data;
using System.Collections.Generic;
using JaltaLio.Tracing;
using JaltaLio.DataAccess;
using JaltaLio.DataAccess.Web;

using TimeZoneConverter;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
	public class InventoryByLocation : DataAccessObject, IInventoryByLocation, IDataAccessObject
	{
		#region IInventoryByLocation Methods
		/// <summary>
		/// Only the product id is sent; the list view rows come back as a DataSet.
		/// </summary>
		public DataSet GetProductForListView(int nProductID)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nProductID", nProductID);

			DataSet retVal = Client.GetDataSet("InventoryByLocation/GetProductForListView", "GET", prms);
			return retVal;
		}

		/// <summary>
		/// All five filters are always sent, including zero ids and a false bShowDisabled; nothing
		/// here drops or defaults a filter.
		/// </summary>
		public DataSet GetByLocationAndType(int nLocationId,int nTypeId,int nManufacturerId,int nCategoryId,bool bShowDisabled)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nLocationId", nLocationId);
			prms.Add("nTypeId", nTypeId);
			prms.Add("nManufacturerId", nManufacturerId);
			prms.Add("nCategoryId", nCategoryId);
			prms.Add("bShowDisabled", bShowDisabled);

			DataSet retVal = Client.GetDataSet("InventoryByLocation/GetByLocationAndType", "GET", prms);
			return retVal;
		}

		public string GetWarningsBySalesPackageId(int nSalePackageId,int nPatientBillId,int nDefaultFacilityId,int nChargeTypeProduct)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nSalePackageId", nSalePackageId);
			prms.Add("nPatientBillId", nPatientBillId);
			prms.Add("nDefaultFacilityId", nDefaultFacilityId);
			prms.Add("nChargeTypeProduct", nChargeTypeProduct);

			// A GET through Execute<string> rather than GetDataSet; the string is returned as
			// Client gives it.
			string retVal = Client.Execute<string>("InventoryByLocation/GetWarningsBySalesPackageId", "GET", prms);
			return retVal;
		}

		/// <summary>
		/// dOnHandNew and dOnOrderNew are double?; a null value is stored in the dictionary as null
		/// rather than left out, so both keys are always present.
		/// </summary>
		public void Update(int ServiceFacilityId,int ProductId,double dLowStockWarning,double? dOnHandNew,double? dOnOrderNew,int AdjOnHandId,string strComputerName,string strUserName)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("ServiceFacilityId", ServiceFacilityId);
			prms.Add("ProductId", ProductId);
			prms.Add("dLowStockWarning", dLowStockWarning);
			prms.Add("dOnHandNew", dOnHandNew);
			prms.Add("dOnOrderNew", dOnOrderNew);
			prms.Add("AdjOnHandId", AdjOnHandId);
			prms.Add("strComputerName", strComputerName);
			prms.Add("strUserName", strUserName);

			Client.Execute("InventoryByLocation/Update", "PUT", prms);
		}

		/// <summary>
		/// Each of the six lists is added whole under its own key; nothing here checks that they
		/// are non-null or of equal length before the PUT.
		/// </summary>
		public void UpdateAdjust
			(
			int nServiceFacilityId,
			List<int> lstProductId,
			List<double> lstOnHandNew,
			List<double> lstOnOrderNew,
			List<int> lstAdjOnHandId,
			List<bool> lstUpdateOnHand,
			List<bool> lstUpdateOnOrder,
			string strComputerName,
			string strUserName
			)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nServiceFacilityId", nServiceFacilityId);
			prms.Add("lstProductId", lstProductId);
			prms.Add("lstOnHandNew", lstOnHandNew);
			prms.Add("lstOnOrderNew", lstOnOrderNew);
			prms.Add("lstAdjOnHandId", lstAdjOnHandId);
			prms.Add("lstUpdateOnHand", lstUpdateOnHand);
			prms.Add("lstUpdateOnOrder", lstUpdateOnOrder);
			prms.Add("strComputerName", strComputerName);
			prms.Add("strUserName", strUserName);

			Client.Execute("InventoryByLocation/UpdateAdjust", "PUT", prms);
		}

		/// <summary>
		/// Sends the facility, the product id list and the computer and user names with PUT; the
		/// route name is used exactly as UpdateRecive.
		/// </summary>
		public void UpdateRecive(int nServiceFacilityId, List<int> lstProductId, string strComputerName, string strUserName)
		{			
			Dictionary<string, object> prms = new Dictionary< string, object >();
			prms.Add("nServiceFacilityId", nServiceFacilityId);
			prms.Add("lstProductId", lstProductId);
			prms.Add("strComputerName", strComputerName);
			prms.Add("strUserName", strUserName);

			Client.Execute("InventoryByLocation/UpdateRecive", "PUT", prms);
		}
		#endregion
	}
}
