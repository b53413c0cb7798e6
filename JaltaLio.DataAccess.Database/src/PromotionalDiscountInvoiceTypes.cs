/*
 * Holds the links between promotional discounts and invoice types: Get returns the table's data
 * set by name, and Insert adds one discount and invoice-type pair per call.
 */
using JaltaLio.DataAccess;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace JaltaLio.DataAccess.Database
{
    /// <summary>
    /// Manages data of the PromotionalDiscountInvoiceTypes database table.
    /// </summary>
    public class PromotionalDiscountInvoiceTypes : DataAccessObject, IPromotionalDiscountInvoiceTypes
    {
        /// <summary>
        /// Returns the data table of PromotionalDiscountInvoiceTypes.
        /// </summary>
        public DataSet Get()
        {
            return Client.GetDataSetByName("PromotionalDiscountInvoiceTypes");
        }

        /// <summary>
        /// Writes one row from the two ids and hands back Client.Execute's result unchanged; it
        /// checks for no existing pair and makes no cache calls.
        /// </summary>
        public int Insert(int nPromotionalDiscountId, int nInvoiceTypeId)
        {
            const string query = "INSERT INTO PromotionalDiscountInvoiceTypes (promotionaldiscountid, invoicetypeid) VALUES (?promotionaldiscountid, ?invoicetypeid)";
            System.Collections.Generic.Dictionary<string, object> values = new System.Collections.Generic.Dictionary<string, object>
            {
                { "?promotionaldiscountid", nPromotionalDiscountId },
                { "?invoicetypeid", nInvoiceTypeId }
            };
            return Client.Execute(query, values);
        }
    }
}
