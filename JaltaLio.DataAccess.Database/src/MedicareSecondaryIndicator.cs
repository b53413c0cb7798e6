/*
 * Loads the MedicareSecondaryIndicator table by name, without the {SharedTablesPrefix} placeholder
 * the shared tables use.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class MedicareSecondaryIndicator : DataAccessObject, IMedicareSecondaryIndicator
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("MedicareSecondaryIndicator");
        }
    }
}
