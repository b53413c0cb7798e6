/*
 * Holds the links between promotional discounts and facilities: Get returns the table's data set
 * by name, and Insert adds one discount–facility pair.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Manages data of the PromotionalDiscountFacilities database table.
    /// </summary>
    public class PromotionalDiscountFacilities : DataAccessObject, IPromotionalDiscountFacilities
    {
        /// <summary>
        /// Returns the data table of PromotionalDiscountFacilities.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("PromotionalDiscountFacilities");
        }

        /// <summary>
        /// Inserts a single discount–facility row and returns Client.Execute's result directly; no
        /// duplicate check or cache call is made here.
        /// </summary>
        public int Insert(int nPromotionalDiscountId, int nFacilityId)
        {
            const string query = "INSERT INTO PromotionalDiscountFacilities (promotionaldiscountid, facilityid) VALUES (?promotionaldiscountid, ?facilityid)";
            System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>
            {
                { "?promotionaldiscountid", nPromotionalDiscountId },
                { "?facilityid", nFacilityId }
            };
            return Client.Execute(query, values);
        }
    }
}
