/*
 * Fetches the promotional discount manufacturer list as a DataSet, by name, through the inherited
 * Client.
 */
using System.Data;
using JaltaLio.DataAccess.Web.Common;

namespace JaltaLio.DataAccess.Web
{
    /// <summary>
    /// Read-only list of discount manufacturers. PromotionalDiscounts clears its cache.
    /// </summary>
    public class PromotionalDiscountManufacturers : DataAccessObject, IPromotionalDiscountManufacturers
    {
        public PromotionalDiscountManufacturers()
        {
        }

        #region IPromotionalDiscountManufacturers implementation

        public DataSet Get()
        {
            // PromotionalDiscounts passes this same string to ClearCache after its writes, so keep
            // the two in step when renaming.
            return Client.GetDataSetByName("PromotionalDiscountManufacturers");
        }

        #endregion
    }
}
