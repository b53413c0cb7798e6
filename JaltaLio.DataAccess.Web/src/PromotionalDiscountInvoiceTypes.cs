/*
 * Read-only access to the PromotionalDiscountInvoiceTypes data set by name. PromotionalDiscounts
 * clears this name on updates, item deletes and inserts where bAllInvoiceTypes is false.
 */
using JaltaLio.DataAccess.Web.Common;
using System.Data;

namespace JaltaLio.DataAccess.Web
{
    public class PromotionalDiscountInvoiceTypes : DataAccessObject, IPromotionalDiscountInvoiceTypes
    {
        public PromotionalDiscountInvoiceTypes()
        {
        }

        #region IPromotionalDiscountInvoiceTypes implementation
        public DataSet Get()
        {
            return Client.GetDataSetByName("PromotionalDiscountInvoiceTypes");
        }
        #endregion
    }
}
