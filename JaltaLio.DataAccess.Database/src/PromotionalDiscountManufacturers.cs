/*
 * Holds the links between promotional discounts and manufacturers: Get returns the table's data
 * set by name, and Insert stores one discount–manufacturer pair.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Manages data of the PromotionalDiscountManufacturers database table.
    /// </summary>
    public class PromotionalDiscountManufacturers : DataAccessObject, IPromotionalDiscountManufacturers
    {
        /// <summary>
        /// Returns the data table of PromotionalDiscountManufacturers.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("PromotionalDiscountManufacturers");
        }

        /// <summary>
        /// Inserts one discount–manufacturer row and returns what Client.Execute returns; it makes
        /// no duplicate check and no cache call.
        /// </summary>
        public int Insert(int nPromotionalDiscountId, int nManufacturerId)
        {
            const string query = "INSERT INTO PromotionalDiscountManufacturers (promotionaldiscountid, manufacturerid) VALUES (?promotionaldiscountid, ?manufacturerid)";
            System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>
            {
                { "?promotionaldiscountid", nPromotionalDiscountId },
                { "?manufacturerid", nManufacturerId }
            };
            return Client.Execute(query, values);
        }
    }
}
