/*
 * Holds the links between promotional discounts and product categories: Get returns the table's
 * data set by name, and Insert stores one discount–category pair.
 */
using JaltaLio.DataAccess;
using System.Collections.Generic;
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Manages data of the PromotionalDiscountProductCategories database table.
    /// </summary>
    public class PromotionalDiscountProductCategories : DataAccessObject, IPromotionalDiscountProductCategories
    {
        /// <summary>
        /// Returns the data table of PromotionalDiscountProductCategories.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("PromotionalDiscountProductCategories");
        }

        /// <summary>
        /// Inserts one row and returns Client.Execute's result. The column and placeholder names
        /// are capitalized here, and the dictionary keys must match that spelling. It makes no
        /// duplicate check.
        /// </summary>
        public int Insert(int nPromotionalDiscountId, int nProductCategoryId)
        {
            const string query = "INSERT INTO PromotionalDiscountProductCategories (PromotionalDiscountId, ProductCategoryId) VALUES (?PromotionalDiscountId, ?ProductCategoryId)";
            Dictionary<string, object> values = new Dictionary<string, object>
            {
                { "?PromotionalDiscountId", nPromotionalDiscountId },
                { "?ProductCategoryId", nProductCategoryId }
            };
            return Client.Execute(query, values);
        }
    }
}
