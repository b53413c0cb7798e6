/*
 * Holds the links between promotional discounts and individual products: Get returns the table's
 * data set by name, and Insert stores one discount–product pair.
 */
using JaltaLio.DataAccess;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Manages data of the PromotionalDiscountProducts database table.
    /// </summary>
    public class PromotionalDiscountProducts : DataAccessObject, IPromotionalDiscountProducts
    {
        /// <summary>
        /// Returns the data table of PromotionalDiscountProducts.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("PromotionalDiscountProducts");
        }

        /// <summary>
        /// Inserts one discount–product row and returns Client.Execute's result as is; calling it
        /// twice with the same ids makes no check for an existing row, and it makes no cache call.
        /// </summary>
        public int Insert(int nPromotionalDiscountId, int nProductId)
        {
            const string query = "INSERT INTO PromotionalDiscountProducts (promotionaldiscountid, productid) VALUES (?promotionaldiscountid, ?productid)";
            System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>
            {
                { "?promotionaldiscountid", nPromotionalDiscountId },
                { "?productid", nProductId }
            };
            return Client.Execute(query, values);
        }
    }
}
