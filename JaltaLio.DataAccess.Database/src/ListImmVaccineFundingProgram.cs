/*
 * Returns the whole ListImmVaccineFundingProgram table by its prefixed name through the inherited
 * Client.
 */
using System.Data;

namespace JaltaLio.DataAccess.Database
{
    public class ListImmVaccineFundingProgram : DataAccessObject, IListImmVaccineFundingProgram
    {
        public DataSet Get()
        {
            return Client.GetDataSetByName("{SharedTablesPrefix}ListImmVaccineFundingProgram");
        }
    }
}
