/*
 * Loads the whole shared ListUmlsValueSets table as a DataSet through the Client's by-name lookup.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ListUmlsValueSets : DataAccessObject, IListUmlsValueSets
    {
        public DataSet Get()
        {
            return this.Client.GetDataSetByName("{SharedTablesPrefix}ListUmlsValueSets");
        }
    }
}
