/*
 * Read-only access to the PromotionalDiscountProductCategories data set by name.
 * PromotionalDiscounts clears this name on updates, item deletes and inserts where
 * bAllProductCategories is false.
 */
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PromotionalDiscountProductCategories : DataAccessObject, IPromotionalDiscountProductCategories
    {
        public PromotionalDiscountProductCategories()
        {
        }

        #region IPromotionalDiscountProductCategories implementation

        public DataSet Get()
        {
            return Client.GetDataSetByName("PromotionalDiscountProductCategories");
        }

        #endregion
    }
}
