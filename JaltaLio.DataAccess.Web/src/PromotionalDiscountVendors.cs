/*
 * Read-only access to the PromotionalDiscountVendors data set by name. PromotionalDiscounts clears
 * it on updates, item deletes and inserts where bAllVendors is false.
 */
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PromotionalDiscountVendors : DataAccessObject, IPromotionalDiscountVendors
    {
        public PromotionalDiscountVendors()
        {
        }

        #region IPromotionalDiscountVendors implementation

        public DataSet Get()
        {
            return Client.GetDataSetByName("PromotionalDiscountVendors");
        }

        #endregion
    }
}
