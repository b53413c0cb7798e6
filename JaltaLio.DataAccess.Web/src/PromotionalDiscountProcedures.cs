/*
 * Read-only access to the PromotionalDiscountProcedures data set by name. PromotionalDiscounts
 * clears this name on updates, item deletes and inserts where bAllProcedures is false.
 */
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PromotionalDiscountProcedures : DataAccessObject, IPromotionalDiscountProcedures
    {
        public PromotionalDiscountProcedures()
        {
        }

        #region IPromotionalDiscountProcedures implementation

        public DataSet Get()
        {
            return Client.GetDataSetByName("PromotionalDiscountProcedures");
        }

        #endregion
    }
}
