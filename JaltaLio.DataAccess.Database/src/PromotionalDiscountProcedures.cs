/*
 * Holds the links between promotional discounts and procedures: Get returns the table's data set
 * by name, and Insert stores one discount–procedure pair.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Manages data of the PromotionalDiscountProcedures database table.
    /// </summary>
    public class PromotionalDiscountProcedures : DataAccessObject, IPromotionalDiscountProcedures
    {
        /// <summary>
        /// Returns the data table of PromotionalDiscountProcedures.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("PromotionalDiscountProcedures");
        }

        /// <summary>
        /// Inserts one discount–procedure row and returns Client.Execute's result; it makes no
        /// duplicate check and no cache call.
        /// </summary>
        public int Insert(int nPromotionalDiscountId, int nProcedureId)
        {
            const string query = "INSERT INTO PromotionalDiscountProcedures (promotionaldiscountid, procedureid) VALUES (?promotionaldiscountid, ?procedureid)";
            System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>
            {
                { "?promotionaldiscountid", nPromotionalDiscountId },
                { "?procedureid", nProcedureId }
            };
            return Client.Execute(query, values);
        }
    }
}
