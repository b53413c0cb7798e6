/*
 * Read-only access to the PromotionalDiscountFacilities data set by name. PromotionalDiscounts
 * clears this name on updates, item deletes and inserts where bAllFacilities is false.
 */
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    public class PromotionalDiscountFacilities : DataAccessObject, IPromotionalDiscountFacilities
    {
        public PromotionalDiscountFacilities()
        {
        }

        #region IPromotionalDiscountFacilities implementation

        public DataSet Get()
        {
            return Client.GetDataSetByName("PromotionalDiscountFacilities");
        }

        #endregion
    }
}
