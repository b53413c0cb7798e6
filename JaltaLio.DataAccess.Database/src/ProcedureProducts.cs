/*
 * Manages the products linked to a procedure, each link row holding a product id and a quantity.
 * Reads join the link rows to Products for name and cost columns and hide rows whose DeletedUserId
 * is non-zero, which is how Delete marks a row instead of removing it. Each write refreshes the
 * "ProcedureProducts" dataset cache and clears the cache client, when present, under the same name
 * Get reads by.
 */
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ProcedureProducts : DataAccessObject, IProcedureProducts
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("ProcedureProducts");
        }

        public DataTable GetProductsByProcedureId(int nProcedureId)
        {
            // The inner join drops links whose product has no Products row, and DeletedUserId = 0
            // hides soft-deleted links.
            var strQuery = @"SELECT ProcedureProducts.ProductId, ProcedureProducts.Quantity, Products.ProductName, Products.ClientCost, Products.DefaultTaxProduct, Products.DefaultTaxProduct2, Products.LastCost 
                            FROM ProcedureProducts 
                        INNER JOIN Products ON(ProcedureProducts.ProductId = Products.ProductId) 
                        WHERE ProcedureProducts.ProcedureId = ?nProcedureId AND ProcedureProducts.DeletedUserId = 0";
            var parametes = new Dictionary<string, object>
            {
                { "?nProcedureId", nProcedureId }
            };
            return Client.GetDataTable(strQuery, parametes);
        }

        /// <summary>
        /// New rows are keyed by procedure id; DeletedUserId is not set here, so the table default
        /// decides whether the row shows in GetProductsByProcedureId.
        /// </summary>
        public int Insert(int nProcedureId, int productid, double nQuantity)
        {
            string strQuery = @"INSERT INTO ProcedureProducts (Procedureid, ProductId, quantity) VALUES (?procedureid, ?productid, ?quantity)";
            var dictionaryParameters = new Dictionary<string, object>() { { "?procedureid", nProcedureId },
                                                                        { "?productid", productid },
                                                                        { "?quantity", nQuantity }
                                                                      };
            var result = Client.Execute(strQuery, dictionaryParameters);
            Client.DataSetCaching.Update("ProcedureProducts");
            Client.CacheClient?.ClearCache("ProcedureProducts");
            return result;
        }

        /// <summary>
        /// Targets a single link row by procedureproductid, not by procedure id, and replaces both
        /// its product and its quantity.
        /// </summary>
        public void Update(int nProcedureProductId, int productid, double nQuantity)
        {
            var strQuery = "UPDATE ProcedureProducts SET  ProductId = ?productid , quantity = ?nQuantity WHERE procedureproductid = ?nProcedureProductId ";
            
            var parameters = new Dictionary<string, object>
            {
                { "?productid", productid },
                { "?nQuantity", nQuantity },
                { "?nProcedureProductId", nProcedureProductId }
            };
            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("ProcedureProducts");
            Client.CacheClient?.ClearCache("ProcedureProducts");
        }

        public void Delete(int nProcedureProductId)
        {
            // Soft delete: stores the logged-in user's id, so the row leaves
            // GetProductsByProcedureId results only while that id is non-zero.
            string strQuery = "Update ProcedureProducts SET DeletedUserId = ?nDeletedUserId WHERE procedureproductid = ?nProcedureProductId ";
            var parameters = new Dictionary<string, object>
            {
            { "?nProcedureProductId", nProcedureProductId },
            {"?nDeletedUserId", Client.LoggedUserId }
            };
            Client.Execute(strQuery, parameters);
            Client.DataSetCaching.Update("ProcedureProducts");
            Client.CacheClient?.ClearCache("ProcedureProducts");
        }
    }
}
