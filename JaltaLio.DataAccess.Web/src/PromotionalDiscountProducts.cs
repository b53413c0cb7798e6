/*
 * Read-only access to the PromotionalDiscountProducts data set by name. PromotionalDiscounts
 * clears it on updates, item deletes and inserts where bAllProducts is false.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class PromotionalDiscountProducts : DataAccessObject, IPromotionalDiscountProducts
    {
        public PromotionalDiscountProducts()
        {
        }

        #region IPromotionalDiscountProducts implementation

        public DataSet Get()
        {
            return Client.GetDataSetByName("PromotionalDiscountProducts");
        }

        #endregion
    }
}
