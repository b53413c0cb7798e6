/*
 * Keeps an audit history of products. Insert copies the current products row into ProductChanges,
 * stamped with computer, OS user, logged user and time. It then records the per-location inventory
 * for that change and updates the last on-hand and on-order figures. GetByProductId returns the
 * product's change rows and its inventory-by-location change rows as two tables of one DataSet.
 */
using System.Collections.Generic;
using System.Data;


namespace JaltaLio.DataAccess.Database
{
	public class ProductChanges : DataAccessObject, IProductChanges
	{
		public DataSet GetByProductId(int nProductId)
		{
			// The display name is "First Last", with nulls treated as empty strings; under 3
			// characters it falls back to UserName. Both names null give " " (length 1), so
			// UserName is used; "Al" with a null last name gives "Al " (length 3), which is kept.
			var strSQL = "SELECT " + "ProdChanges.*, IF(LENGTH(CONCAT(IFNULL(Users.FirstName, ''), ' ', IFNULL(Users.LastName, ''))) < 3, IFNULL(Users.UserName, ''), CONCAT(IFNULL(Users.FirstName, ''), ' ', IFNULL(Users.LastName, ''))) AS UserName " + "FROM ProductChanges AS ProdChanges "
            + "LEFT JOIN Users ON(Users.UserId = ProdChanges.UserId) "
            + "WHERE " + "ProdChanges.ProductId = ?ProductId "
            + "ORDER BY " + "ProdChanges.ChangeTime";
			Dictionary<string, object> aParams = new Dictionary<string, object> { { "?ProductId", nProductId } };

			DataSet ds = new DataSet();
			ds.AddDataTables(Client.GetDataSet(strSQL, aParams), "ProductChanges");
			ds.AddDataTables(Client.InventoryByLocationChanges.GetByProductId(nProductId), 
				"InventoryByLocationChanges");

			return ds;
		}

		public int Insert(int nProductId, int nCreated, string strComputerName, string strUserName)
		{
			// INSERT ... SELECT copies the product's columns as they stand now; if no product has
			// that id, no row is written. The userId column takes Client.LoggedUserId through the
			// ?sUserName parameter.
			var strSQL = "Insert INTO ProductChanges " + "(productid, producttype, manufacturerid, productname, style, `desc`, disabled, clientcost, avgcost, lastcost, onhand, onorder, autoreorderlevel, autoreorderquantity, lowstockwarning, requireslotnumber, requiresserialnumber, unitlabel, vendorid1, vendorid2, productcategoryid, autoreduceinventory, awardpoints, redeempoints, Catalog, Purchaseunits, Purchaseunitlabel, Salesunits, Salesunitlabel, DefaultInvLocation, LowstockwarningtypeID, AutoreordertypeID, BarcodeID, Barcodetoprint, expirationdate, GlCode, DefaultTaxProduct, DefaultExpiration, ExternalID, QuickBooksID, DefaultTaxProduct2, ExternalId2, computer, osuser, changetime, userId, created) " + "Select productid, producttype, manufacturerid, productname, style, `desc`, disabled, clientcost, avgcost, lastcost, onhand, onorder, autoreorderlevel, autoreorderquantity, lowstockwarning, requireslotnumber, requiresserialnumber, unitlabel, vendorid1, vendorid2, productcategoryid, autoreduceinventory, awardpoints, redeempoints, Catalog, Purchaseunits, Purchaseunitlabel, Salesunits, Salesunitlabel, DefaultInvLocation, LowstockwarningtypeID, AutoreordertypeID, BarcodeID, Barcodetoprint, expirationdate, GlCode, DefaultTaxProduct, DefaultExpiration, ExternalID, QuickBooksID, DefaultTaxProduct2, ExternalId2, ?computer, ?osuser, NOW(), ?sUserName, ?created " + "From products Where " + "ProductID = ?productid";
			Dictionary<string, object> aParams = new Dictionary<string, object> {
                { "?computer", strComputerName }, { "?osuser", strUserName }, { "?sUserName", Client.LoggedUserId }, { "?productid", nProductId }, { "?created", nCreated }
            };

			// The value Execute returns is used as the change id, so this call has to run before
			// the inventory snapshot that links to it.
			var nProductChangeId = Client.Execute(strSQL, aParams);
			Client.InventoryByLocationChanges.Insert(nProductId, nProductChangeId);
			Client.InventoryByLocation.UpdateLastOnHandAndOnOrder(nProductId);

			return nProductChangeId;
		}
	}
}
