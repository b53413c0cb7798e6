/*
 * Loads the discount scheme rows through the client's by-name loader, using the shared-table
 * prefix.
 */
namespace JaltaLio.DataAccess.Database
{
    using System.Data;

    public class DiscountScheme : DataAccessObject, IDiscountScheme
    {
        #region Functions

        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}DiscountScheme");
        }
        #endregion
    }
}
