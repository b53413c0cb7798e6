using System.Data;
using MySql.Data.MySqlClient;
using System.Collections.Generic;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Summary description for PromotionalDiscountVendors.
    /// </summary>
    public class PromotionalDiscountVendors : DataAccessObject, IPromotionalDiscountVendors
    {
	    #region Public Functions

	    /// <summary>
	    /// Get all records in PromotionalDiscountVendors table.
		/// </summary>
		/// <returns>DataSet</returns>
		public DataSet Get()
	    {
		    // Reads the whole table through the client's by-name lookup rather than a SQL string,
		    // so any caching the client applies to named tables applies here.
		    return Client.GetDataSetByName("PromotionalDiscountVendors");
	    }

		/// <summary>
		/// Insert records in PromotionalDiscountVendors table.
		/// </summary>
		/// <param name="nPromotionalDiscountId"></param>
		/// <param name="nVendorId"></param>
		/// <returns>int</returns>
		public int Insert(int nPromotionalDiscountId, int nVendorId)
		{
			const string strSql = "INSERT INTO PromotionalDiscountVendors (promotionaldiscountid, vendorid) VALUES (?promotionaldiscountid, ?vendorid)";
			var dicParams        = new Dictionary<string, object>()
				                     {
										 { "?promotionaldiscountid", nPromotionalDiscountId },
										 { "?vendorid", nVendorId }
				                     };

			// Returns whatever Client.Execute reports for the insert; the pair is written as
			// given, with no check here that either id exists or that the pair is new.
			return Client.Execute(strSql, dicParams);
		}
		#endregion
	}
}
